using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	/// This is the base clas for rows and columns of a given table.  The parse tags are 
	/// stored in the string collections of this object.
	/// </summary>
	public abstract class PimsTableRowColFields
	{
		/// <summary>
		/// Holds the parsed name tags in order; for example, Field[0] is the first tag. Derived
		/// parsers index into it directly.
		/// </summary>
		protected StringCollection nameFieldSet;
		protected StringCollection systemSet;
		protected StringCollection materialSet;
		protected StringCollection qualitySet;
		protected StringCollection capacitySet;
		protected StringCollection utilitySet;
		protected StringCollection plantSet;
		protected StringCollection userSet;
		protected StringCollection periodSet;
		protected PimsTable parentTable;

        /// <summary>
        /// -1 until a type code is assigned.
        /// </summary>
        protected int typeCode = -1;

		public PimsTableRowColFields(PimsTable parTable)
		{
            parentTable = parTable;
			nameFieldSet = new StringCollection(); 
			systemSet = new StringCollection(); 
			materialSet = new StringCollection(); 
			qualitySet	= new StringCollection();
			capacitySet	= new StringCollection();
			utilitySet	= new StringCollection(); 
			plantSet	= new StringCollection();
			userSet	= new StringCollection();
			periodSet = new StringCollection();
		}

        public PimsTable ParentTable
        {
            get { return parentTable; }
        }

		/// <summary>
		/// Empties every tag set so the tags can be parsed again; derived classes also reset their
		/// own type code.
		/// </summary>
		public virtual void ClearTags()
		{
			nameFieldSet.Clear();
			systemSet.Clear();
			materialSet.Clear();
			qualitySet.Clear(); 
			capacitySet.Clear();
			utilitySet.Clear(); 
			userSet.Clear(); 
			plantSet.Clear(); 
			periodSet.Clear(); 
		}

		public abstract String Name 
		{
			get; 
			set;
                }

		/// <summary>
		/// Reference to the type code specified in the PimsTableDataInfo.xml
		/// </summary>
		public int TypeCode
		{
			get { return typeCode; }
			set { typeCode = value; }
		}

		// e.g. 'IM.KERO.SUP.MATERIAL.MIN' 
		//		'IM.KERO.SUP.MATERIAL.MIN' has tags:
		//			1st tag      "IM"
		//			2nd tag      "KERO"
		//			3rd tag      "SUP"
		//			4th tag      "MATERIAL"
		//			5th tag      "MIN"				* core table will mark this type as "value tag"

		public StringCollection Field
		{
			get {return nameFieldSet;}
		}

		public StringCollection SystemKey
		{
			get {return systemSet;}
		}

		public StringCollection Material
		{
			get{return materialSet;}
		}

		public StringCollection Quality
		{
			get{return qualitySet;}
		}

		public StringCollection Capacity
		{
			get{return capacitySet;}
		}

		public StringCollection Utility
		{
			get{return utilitySet;}
		}

		public StringCollection Plant
		{
			get {return plantSet;}
		}

		public StringCollection User
		{
			get {return userSet;}
				}

		public StringCollection Period
		{
			get{return periodSet;}
		}
	}
}
