/*
 * Describes one quality of an additive: its levels, the blend names it applies to, and a total
 * susceptibility that starts at 0. Clone deep-copies both lists, cloning each level and copying
 * each blend string, so edits to the copy leave the source untouched.
 */
using System;
using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsAdditiveQuality
	{
		private string qualityName;
		private double totalSuscep;
		/// <summary>
		/// Elements must be PimsAdditiveLevel and string respectively, because Clone casts them to
		/// those types in its foreach loops.
		/// </summary>
		private ArrayList additiveLevels;
		private ArrayList additiveBlends;

		public PimsAdditiveQuality(string name)
		{
			this.additiveLevels = new ArrayList();
			this.additiveBlends = new ArrayList();
			this.qualityName = name;
			this.totalSuscep = 0.0;

		}

		public PimsAdditiveQuality Clone()
		{
			PimsAdditiveQuality pQuality = new PimsAdditiveQuality(this.Name);
			pQuality.TotalSuscep = this.TotalSuscep;
			if (this.AdditiveLevels != null)
			{
				foreach (PimsAdditiveLevel pLevel in this.AdditiveLevels)
				{
					pQuality.AdditiveLevels.Add(pLevel.Clone());
				}
			}
			if (this.AdditiveBlends != null)
			{
				foreach (string strBlend in this.AdditiveBlends)
				{
					pQuality.AdditiveBlends.Add(String.Copy(strBlend));
				}
			}
			return (pQuality);
		}

		#region INTERFACE

		public ArrayList AdditiveLevels
		{
			get 
			{
				return (this.additiveLevels);
			}
		}
	
		public ArrayList AdditiveBlends
		{
			get
			{
				return (this.additiveBlends);
			}
		}
		
		public string Name
		{
			get
			{
				return (this.qualityName);
			}
		}
		
		public double TotalSuscep
		{
			get
			{
				return (this.totalSuscep);
			}
			set
			{
				this.totalSuscep = value;
			}
		}
		#endregion
	}
}
