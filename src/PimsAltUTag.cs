/*
 * Ties a named global object to one PimsUtility rather than a material. Clone builds the new tag
 * around a clone of that utility and copies description, plant tag and table references, so the
 * two share no list.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsAltUTag:PimsGlobalObject
	{
		protected PimsUtility pUtility;

		#region INITIALIZATION

		public PimsAltUTag (string name, PimsUtility pUtl):base(name)
		{
			
			this.pUtility = pUtl;
		}

		public PimsAltUTag Clone()
		{
			// A null utility makes this call throw NullReferenceException.
			PimsAltUTag aTag = new PimsAltUTag(this.Name, this.pUtility.Clone());
			if (this.Description != null)
			{
				aTag.Description = String.Copy(this.Description);
			}
			if (this.PlantTag != null)
			{
				aTag.PlantTag = String.Copy(this.PlantTag);
			}
			if (this.TableReferenceList != null)
			{
				foreach (string strTable in this.TableReferenceList)
				{
					aTag.TableReferenceList.Add(String.Copy(strTable));
				}
			}
			return (aTag);
		}

		#endregion

		#region INTERFACE

		public PimsUtility Utility
		{
			get
			{
				return (this.pUtility);
			}
		}
		
		#endregion
	}
}
