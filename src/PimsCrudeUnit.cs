/*
 * Gathers the settings of one crude unit: tower numbers and a report value that start at -1, four
 * lists for charges, atmospheric and vacuum utilities and cuts, and an assay table. The lists are
 * created once here and exposed only through getters, so callers fill and empty them in place.
 */
using System;
using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsCrudeUnit : PimsGlobalObject
	{
		private int atmosTowerNumber;
		private int vacTowerNumber;
		private int reportValue;

		/// <summary>
		/// Element types are given by each comment; nothing here checks them, since ArrayList
		/// accepts any object.
		/// </summary>
		private ArrayList crudeCharges;	//PimsTag
		private ArrayList atmosUtilities;	//PimsCrudeUnitTagValue
		private ArrayList vacUtilities;		//PimsCrudeUnitTagValue 
		private ArrayList crudeCuts;		//PimsCrudeCut

		/// <summary>
		/// Null until set, so readers must check before use.
		/// </summary>
		private PimsTable zAssay;

		public PimsCrudeUnit(string name)
			: base(name)
		{
			this.atmosTowerNumber = -1;
			this.vacTowerNumber = -1;
			this.reportValue = -1;
			this.zAssay = null;

			this.crudeCharges = new ArrayList();
			this.atmosUtilities = new ArrayList();
			this.vacUtilities = new ArrayList();
			this.crudeCuts = new ArrayList();
		}
		#region INTERFACE

		public int AtmosTowerNumber
		{
			get
			{
				return (this.atmosTowerNumber);
			}
			set
			{
				this.atmosTowerNumber = value;
			}
		}
	
		public int VacTowerNumber
		{
			get
			{
				return (this.vacTowerNumber);
			}
			set
			{
				this.vacTowerNumber = value;
			}
		}
		
		public int ReportValue
		{
			get
			{
				return (this.reportValue);
			}
			set
			{
				this.reportValue = value;
			}
		}
		
		public ArrayList CrudeCharges
		{
			get
			{
				return (this.crudeCharges);
			}
		}

		public ArrayList AtmosUtilities
		{
			get
			{
				return (this.atmosUtilities);
			}

		}
	
		public ArrayList VacUtilities
		{
			get
			{
				return (this.vacUtilities);
			}
		}
		
		public ArrayList CrudeCuts
		{
			get
			{
				return (this.crudeCuts);
			}
		}
	
		public PimsTable ZAssay
		{
			get
			{
				return (this.zAssay);
			}
			set
			{
				this.zAssay = value;
			}
		}
		
		#endregion


	}
}
