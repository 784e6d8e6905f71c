/*
 * Pairs a named global object with one PimsMaterial. Clone copies the name, description, plant tag
 * and table references and calls the material's own Clone, so the copy does not share the material
 * with the source.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsAltCrdTag: PimsGlobalObject
	{
		protected PimsMaterial pMaterial;

		#region INITIALIZATION

		public PimsAltCrdTag (string name, PimsMaterial pStr):base(name)
		{
			
			this.pMaterial = pStr;
		}

		public PimsAltCrdTag Clone()
		{
			// Needs a non-null material; a null one throws NullReferenceException here.
			PimsAltCrdTag aTag = new PimsAltCrdTag(this.Name, this.pMaterial.Clone());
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
