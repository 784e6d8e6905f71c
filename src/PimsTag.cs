using System;
using System.Collections;
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	#region DOCUMENTATION
	// This structure is used in various material blend lists. A@ TAG represents a
	// LIST of MATERIALS, like a table of crudes. It is like a TABLE, 
	// but only has one dimension. Another difference is that it refers not
	// to an activity in the model, but to a PURCHASE, SALE, or PRODUCT. An
	// example of a TAG is 'ARABHEAVY' which is a PURCHASE activity of which
	// there may be many in a data file.
	// 
	// All A@ TAGS have a name (Name), an alphanumeric
	// description (Description), and a plant tag (PlantTag). Our tags will have an
	// array of string names. A tag will also have an array of tags. An example is
	// ('@HIGHA', '@LOWA'). This will indicate that a pointer to a '@HIGHA' or
	// '@LOWA' tag may be found in the pimsTagList pointer array. Although not
	// implemented here, we believe it prudent to allow the tags located in the
	// pimsTagList to be automatically initialized using a model generator.
	#endregion


	[Serializable()]
	public class PimsTag:PimsGlobalObject
	{
		/// <summary>
		/// Lazily built balance equations; null means they have not been generated yet.
		/// </summary>
		protected ArrayList altTagList; //list of PimsMaterial
		protected List<XLPEquation> BalEqns = null;
		protected short materialBalanceType;
		protected MaterialUsage[] tagMap;//this array is of size maxMaterialUsage
		protected ArrayList consumedList;
		protected ArrayList producedList;
		protected MaterialType tagType;

		#region INITIALIZATION

		public PimsTag(string name):base(name)
		{
			
			this.altTagList = new ArrayList();
			this.consumedList = new ArrayList();
			this.producedList = new ArrayList();
			// 3 stands for yes and 2 for no.
			this.materialBalanceType = 3; // 3 is yes and 2 is no
			// Holds four entries, which PrintMap assumes are all set.
			tagMap = new MaterialUsage[4];
			
		}
		#endregion

		#region INTERFACE
		
		public ArrayList AltTagList
		{
			get
			{
				return (this.altTagList);
			}
		}

		public ArrayList Consumed
		{
			get
			{
				return (this.consumedList);
			}
		}
	
		public ArrayList Produced
		{
			get
			{
				return (this.producedList);
			}
		}

		public short MaterialBalanceType
		{
			get
			{
				return (this.materialBalanceType);
			}
			set
			{
				this.materialBalanceType = value;
			}
		}

		public MaterialUsage[] TagMap
		{
			get
			{
				return (this.tagMap);
			}
		}
		
		public MaterialType TagType
		{
			get
			{
				return (this.tagType);
			}
			set
			{
				// The setter ORs the value in, so flags build up and cannot be cleared through
				// this property.
				this.tagType |= value;
			}
		}

		public string PrintMap()
		{
			string strMap = "";

			foreach (MaterialUsage mu in this.tagMap)
				strMap = strMap + "{" + mu.ToString() + "}, ";

			return (strMap);

		}

		// Balance Specific

		public bool NeedGeneration
		{
			get
			{
				return (this.BalEqns == null);
			}
		}
		#endregion
	}
}
