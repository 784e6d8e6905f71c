/*
 * Ties a named global object to one PimsMaterial and copies itself field by field. Clone passes a
 * clone of the material to the new tag, then copies the description, plant tag and every table
 * reference string.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsAltTag:PimsGlobalObject
	{
		protected PimsMaterial pMaterial;

		#region INITIALIZATION

		public PimsAltTag (string name, PimsMaterial pStr):base(name)
		{
			
			this.pMaterial = pStr;
		}

		public PimsAltTag Clone()
		{
			// Dereferences pMaterial, so cloning a tag built with a null material throws.
			PimsAltTag aTag = new PimsAltTag(this.Name, this.pMaterial.Clone());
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

		public PimsMaterial Material
		{
			get
			{
				return (this.pMaterial);
			}
		}
		
		#endregion
	}
}
