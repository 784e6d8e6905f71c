/*
 * Models a named additive with a volume conversion, a dilution factor and a list of
 * PimsAdditiveQuality entries, and makes deep copies of itself. Clone builds a new object from the
 * name, then copies the scalars, the strings and each quality through PimsAdditiveQuality.Clone,
 * so the copy shares no list with the source.
 */
using System;
using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsAdditive : PimsGlobalObject
	{
		private string additiveName;
		private double volumeConversion;
		private double dilutionFactor;
		/// <summary>
		/// Holds PimsAdditiveQuality objects only; Clone casts every element to that type, so any
		/// other element type makes it throw InvalidCastException.
		/// </summary>
		private ArrayList additiveQualities;

		public PimsAdditive(string name) :base(name)
		{
			this.additiveQualities = new ArrayList();
			this.additiveName = name;
			this.volumeConversion = 0.042;
			this.dilutionFactor = 1.0;
			

		}

		/// <summary>
		/// Returns PimsAdditive and so hides the serialization-based Clone of PimsGlobalObject,
		/// which still runs when called through ICloneable or a PimsGlobalObject reference.
		/// </summary>
		public PimsAdditive Clone()
		{
			PimsAdditive pAdd = new PimsAdditive(this.Name);
			pAdd.DilutionFactor = this.DilutionFactor;
			pAdd.VolumeConversion = this.VolumeConversion;
			if (this.Description != null)
			{
				pAdd.Description = String.Copy(this.Description);
			}
			if (this.PlantTag != null)
			{
				pAdd.PlantTag = String.Copy(this.PlantTag);
			}
			if (this.AdditiveQualities != null)
			{
				foreach (PimsAdditiveQuality pQuality in this.AdditiveQualities)
				{
					pAdd.AdditiveQualities.Add(pQuality.Clone());
				}
			}
			if (this.TableReferenceList != null)
			{
				foreach (string strTable in this.TableReferenceList)
				{
					pAdd.TableReferenceList.Add(String.Copy(strTable));
				}
			}
			return (pAdd);
		}

		public override string ToString()
		{
			return base.ToString();
		}

		#region INTERFACE

		public ArrayList AdditiveQualities
		{
			get
			{
				return (this.additiveQualities);
			}
		}

		public double VolumeConversion
		{
			get
			{
				return (this.volumeConversion);
			}
			set
			{
				this.volumeConversion = value;
			}
		}
	
		public double DilutionFactor
		{
			get
			{
				return (this.dilutionFactor);
			}
			set
			{
				this.dilutionFactor = value;
			}
		}
		#endregion


	}
}
