using System;
using System.Collections.Generic;
using System.Collections;
using PimsReporting;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	/// Collections of the tags used by a Pims model.
	/// </summary>
	/// 

	[Serializable()]
	public class PimsTagCollections
	{
		//  List that I'll keep the list
		private List<PimsMaterial> materialTagList;
		private List<PimsQuality> qualityTagList;
		private List<PimsQualityIndex> qualityIndexTagList;
		private List<PimsUtility> utilityTagList;
		private List<PimsCapacity> capacityTagList;
		private List<PimsPeriod> periodTagList;
		private List<PimsModel> modelTagList;
		private List<PimsAdditive> additiveTagList;
		private List<PimsExpert> expertTagList;
		private List<PimsCrudeUnit> crudeUnitTagList;
		private List<PimsAltTag> altMatTagList;
		private List<PimsAltCrdTag> altCrdTagList;
		private List<PimsAltUTag> altUtlTagList;
		private List<PimsGroup> groupTagList;
		private List<PimsRecursion> recursionTagList;
		private List<PimsPropertyCalculator> propcalcTagList;
		private List<PimsRFG> rfgTagList;
		private List<PimsABMLCorrelation> abmlCorrTagList;
		private List<PimsABMLMap> abmlMapTagList;
		private List<PimsABMLOption> abmlOptionTagList;
		private List<PimsUserEquationVariables> userEqnVarsTagList;
		private List<PimsUserEquations> userEqnsTagList;
		private List<PimsUserEquationGroups> userEqnGrpsTagList;
		private List<PimsExternalModelBlocks> extModelBlocksTagList;
		private List<PimsExternalModelVariables> extModelVarsTagList;
		private List<PimsMode> modeTagList;
		private List<PimsDepot> depotTagList;
		private List<PimsMarket> marketTagList;
		private List<PimsCase> caseTagList;
		private List<string> disabledTagList;
		private List<string> transferredQualityList;

		// hash tables for operation quickness
		private Dictionary<string, PimsMaterial> materialTagHash;
		private Dictionary<string, PimsQuality> qualityTagHash;
		private Dictionary<string, PimsQualityIndex> qualityIndexTagHash;
		private Dictionary<string, PimsCapacity> capacityTagHash;
		private Dictionary<string, PimsUtility> utilityTagHash;
		private Dictionary<string, PimsPeriod> periodTagHash;
		private Dictionary<string, PimsModel> modelTagHash;
		private Dictionary<string, PimsAdditive> additiveTagHash;
		private Dictionary<string, PimsExpert> expertTagHash;
		private Dictionary<string, PimsCrudeUnit> crudeUnitTagHash;
		private Dictionary<string, PimsAltTag> altMatTagHash;
		private Dictionary<string, PimsAltCrdTag> altCrdTagHash;
		private Dictionary<string, PimsAltUTag> altUtlTagHash;
		private Dictionary<string, PimsGroup> groupTagHash;
		private Dictionary<string, PimsRecursion> recursionTagHash;
		private Dictionary<string, PimsPropertyCalculator> propcalcTagHash;
		private Dictionary<string, PimsRFG> rfgTagHash;
		private Dictionary<string, PimsABMLCorrelation> abmlCorrTagHash;
		private Dictionary<string, PimsABMLMap> abmlMapTagHash;
		private Dictionary<string, PimsABMLOption> abmlOptionTagHash;
		private Dictionary<string, PimsUserEquationVariables> userEqnVarsTagHash;
		private Dictionary<string, PimsUserEquations> userEqnsTagHash;
		private Dictionary<string, PimsUserEquationGroups> userEqnGrpsTagHash;
		private Dictionary<string, PimsExternalModelBlocks> extModelBlocksTagHash;
		private Dictionary<string, PimsExternalModelVariables> extModelVarsTagHash;
		private Dictionary<string, PimsMode> modeTagHash;
		private Dictionary<string, PimsDepot> depotTagHash;
		private Dictionary<string, PimsMarket> marketTagHash;
		private Dictionary<int, PimsCase> caseTagHash;
		private Hashtable disabledTagHash;
		private List<string> assayTableList;
		private PimsModelSettings pSettings;
		private Dictionary<string, string> abmlOffsetTag;

		/// <summary>
		/// Constructor of the class
		/// </summary>
		public PimsTagCollections()
		{
			materialTagList = new List<PimsMaterial>();
			qualityTagList = new List<PimsQuality>();
			qualityIndexTagList = new List<PimsQualityIndex>();
			utilityTagList = new List<PimsUtility>();
			periodTagList = new List<PimsPeriod>();
			capacityTagList = new List<PimsCapacity>();
			modelTagList = new List<PimsModel>();
			additiveTagList = new List<PimsAdditive>();
			expertTagList = new List<PimsExpert>();
			crudeUnitTagList = new List<PimsCrudeUnit>();
			altMatTagList = new List<PimsAltTag>();
			altCrdTagList = new List<PimsAltCrdTag>();
			altUtlTagList = new List<PimsAltUTag>();
			groupTagList = new List<PimsGroup>();
			recursionTagList = new List<PimsRecursion>();
			propcalcTagList = new List<PimsPropertyCalculator>();
			rfgTagList = new List<PimsRFG>();
			abmlCorrTagList = new List<PimsABMLCorrelation>();
			abmlMapTagList = new List<PimsABMLMap>();
			abmlOptionTagList = new List<PimsABMLOption>();
			userEqnVarsTagList = new List<PimsUserEquationVariables>();
			userEqnsTagList = new List<PimsUserEquations>();
			userEqnGrpsTagList = new List<PimsUserEquationGroups>();
			extModelBlocksTagList = new List<PimsExternalModelBlocks>();
			extModelVarsTagList = new List<PimsExternalModelVariables>();
			modeTagList = new List<PimsMode>();
			depotTagList = new List<PimsDepot>();
			marketTagList = new List<PimsMarket>();
			caseTagList = new List<PimsCase>();
			disabledTagList = new List<string>();
			transferredQualityList = new List<string>();
			materialTagHash = new Dictionary<string, PimsMaterial>();
			qualityTagHash = new Dictionary<string, PimsQuality>();
			qualityIndexTagHash = new Dictionary<string, PimsQualityIndex>();
			utilityTagHash = new Dictionary<string, PimsUtility>();
			periodTagHash = new Dictionary<string, PimsPeriod>();
			capacityTagHash = new Dictionary<string, PimsCapacity>();
			modelTagHash = new Dictionary<string, PimsModel>();
			additiveTagHash = new Dictionary<string, PimsAdditive>();
			expertTagHash = new Dictionary<string, PimsExpert>();
			crudeUnitTagHash = new Dictionary<string, PimsCrudeUnit>();
			altMatTagHash = new Dictionary<string, PimsAltTag>();
			altCrdTagHash = new Dictionary<string, PimsAltCrdTag>();
			altUtlTagHash = new Dictionary<string, PimsAltUTag>();
			groupTagHash = new Dictionary<string, PimsGroup>();
			recursionTagHash = new Dictionary<string, PimsRecursion>();
			propcalcTagHash = new Dictionary<string, PimsPropertyCalculator>();
			rfgTagHash = new Dictionary<string, PimsRFG>();
			abmlCorrTagHash = new Dictionary<string, PimsABMLCorrelation>();
			abmlMapTagHash = new Dictionary<string, PimsABMLMap>();
			abmlOptionTagHash = new Dictionary<string, PimsABMLOption>();
			userEqnVarsTagHash = new Dictionary<string, PimsUserEquationVariables>();
			userEqnsTagHash = new Dictionary<string, PimsUserEquations>();
			userEqnGrpsTagHash = new Dictionary<string, PimsUserEquationGroups>();
			extModelBlocksTagHash = new Dictionary<string, PimsExternalModelBlocks>();
			extModelVarsTagHash = new Dictionary<string, PimsExternalModelVariables>();
			modeTagHash = new Dictionary<string, PimsMode>();
			depotTagHash = new Dictionary<string, PimsDepot>();
			marketTagHash = new Dictionary<string, PimsMarket>();
			caseTagHash = new Dictionary<int, PimsCase>();
			disabledTagHash = new Hashtable();
			assayTableList = new List<string>();
			abmlOffsetTag = new Dictionary<string, string>();
		} //PimsTagCollections

		/// <summary>
		/// Clear All the table reference for tagCollections
		/// </summary>
		public void Clear()
		{
			additiveTagList.Clear();
			expertTagList.Clear();
			crudeUnitTagList.Clear();
			altMatTagList.Clear();
			altUtlTagList.Clear();
			altCrdTagList.Clear();
			groupTagList.Clear();
			recursionTagList.Clear();
			rfgTagList.Clear();
			abmlCorrTagList.Clear();
			abmlMapTagList.Clear();
			abmlOptionTagList.Clear();
			disabledTagList.Clear();
			transferredQualityList.Clear();

			additiveTagHash.Clear();
			expertTagHash.Clear();
			crudeUnitTagHash.Clear();
			altMatTagHash.Clear();
			altUtlTagHash.Clear();
			altCrdTagHash.Clear();
			groupTagHash.Clear();
			recursionTagHash.Clear();
			rfgTagHash.Clear();
			abmlCorrTagHash.Clear();
			abmlMapTagHash.Clear();
			abmlOptionTagHash.Clear();
			disabledTagHash.Clear();
		}

		/// <summary>
		/// Get/Set PimsModelSettings Object for the class
		/// </summary>
		public PimsModelSettings PimsSettings
		{
			get { return pSettings; }
			set { pSettings = value; }
		}  // PimsSettings

		/// <summary>
		/// To remove the reference of a particular sheet from the tag list
		/// and users can delete that sheet.
		/// </summary>
		/// <param name="nixTable">Table class object Reference</param>
		public void RemoveTableReference(PimsTable nixTable)
		{
			// nixTable must not be null, since its name is read for every object.
			foreach (PimsMaterial material in this.materialTagList)
			{
				material.TableReferenceList.Remove(nixTable.TableName);
			}

			foreach (PimsQuality quality in this.qualityTagList)
			{
				quality.TableReferenceList.Remove(nixTable.TableName);
			}

			foreach (PimsUtility utility in this.utilityTagList)
			{
				utility.TableReferenceList.Remove(nixTable.TableName);
			}

			foreach (PimsCapacity capacity in this.capacityTagList)
			{
				capacity.TableReferenceList.Remove(nixTable.TableName);
			}

			foreach (PimsPeriod period in this.periodTagList)
			{
				period.TableReferenceList.Remove(nixTable.TableName);
			}

			foreach (PimsModel model in this.modelTagList)
			{
				model.TableReferenceList.Remove(nixTable.TableName);
			}

			foreach (PimsMode mode in this.modeTagList)
			{
				mode.TableReferenceList.Remove(nixTable.TableName);
			}

			foreach (PimsDepot depot in this.depotTagList)
			{
				depot.TableReferenceList.Remove(nixTable.TableName);
			}

			foreach (PimsMarket market in this.marketTagList)
			{
				market.TableReferenceList.Remove(nixTable.TableName);
			}

			foreach (PimsAdditive additive in this.additiveTagList)
			{
				additive.TableReferenceList.Remove(nixTable.TableName);
			}

			foreach (PimsExpert expert in this.expertTagList)
			{
				expert.TableReferenceList.Remove(nixTable.TableName);
			}

			assayTableList.Remove(nixTable.TableName);
		} //RemoveTableReference

		/// <summary>
		/// read only of hash table for materialTag
		/// </summary>
		public List<PimsMaterial> MaterialList
		{
			get { return materialTagList; }
		} //MaterialList

		/// <summary>
		/// read only of hash table for qualityTag
		/// </summary>
		public List<PimsQuality> QualityList
		{
			get { return qualityTagList; }
		} //QualityList

		/// <summary>
		/// read only of hash table for Quality Index Tag
		/// </summary>
		public List<PimsQualityIndex> QualityIndexList
		{
			get { return qualityIndexTagList; }
		} //QualityIndexList

		/// <summary>
		/// read only of hash table for UtilityTag
		/// </summary>
		public List<PimsUtility> UtilityList
		{
			get { return utilityTagList; }
		} //UtilityList

		/// <summary>
		/// read only of hash table for CapacityTag
		/// </summary>
		public List<PimsCapacity> CapacityList
		{
			get { return capacityTagList; }
		} //CapacityList

		/// <summary>
		/// read only of hash table for DisabledTag
		/// </summary>
		public List<string> DisabledTagList
		{
			get { return disabledTagList; }
		} //DisabledTagList

		/// <summary>
		/// read only of hash table for TransferredQuality
		/// </summary>
		public List<string> TransferredQualityList
		{
			get { return transferredQualityList; }
		} //TransferredQualityList

		/// <summary>
		/// read only of hash table for PeriodTag
		/// </summary>
		public List<PimsPeriod> PeriodTagList
		{
			get { return periodTagList; }
		} //PeriodTagList

		/// <summary>
		/// read only of hash table for ModelTag
		/// </summary>
		public List<PimsModel> ModelTagList
		{
			get { return modelTagList; }
		} //ModelTagList

		/// <summary>
		/// read only of hash table for ModeTag
		/// </summary>
		public List<PimsMode> ModeTagList
		{
			get { return modeTagList; }
		} //ModeTagList

		/// <summary>
		/// read only of hash table for DepotTag
		/// </summary>
		public List<PimsDepot> DepotTagList
		{
			get { return depotTagList; }
		} //DepotTagList

		/// <summary>
		/// read only of hash table for MarketTag
		/// </summary>
		public List<PimsMarket> MarketTagList
		{
			get { return marketTagList; }
		} //MarketTagList

		/// <summary>
		/// read only of hash table for CaseTag
		/// </summary>
		public List<PimsCase> CaseTagList
		{
			get { return caseTagList; }
		} //CaseTagList

		/// <summary>
		/// read only of hash table for AdditiveTag
		/// </summary>
		public List<PimsAdditive> AdditiveTagList
		{
			get { return additiveTagList; }
		} //AdditiveTagList

		/// <summary>
		/// read only of hash table for ExpertTag
		/// </summary>
		public List<PimsExpert> ExpertTagList
		{
			get { return expertTagList; }
		} //ExpertTagList

		/// <summary>
		/// read only of hash table for CrudeUnitTag
		/// </summary>
		public List<PimsCrudeUnit> CrudeUnitTagList
		{
			get { return crudeUnitTagList; }
		} //CrudeUnitTagList

		/// <summary>
		/// read only of hash table for AltMatTag
		/// </summary>
		public List<PimsAltTag> AltMatTagList
		{
			get { return altMatTagList; }
		} //AltMatTagList

		/// <summary>
		/// read only of hash table for AltCrdTag
		/// </summary>
		public List<PimsAltCrdTag> AltCrdTagList
		{
			get { return altCrdTagList; }
		} //AltCrdTagList

		/// <summary>
		/// read only of hash table for AltUtlTag
		/// </summary>
		public List<PimsAltUTag> AltUtlTagList
		{
			get { return altUtlTagList; }
		} //AltUtlTagList

		/// <summary>
		/// read only of hash table for GroupTag
		/// </summary>
		public List<PimsGroup> GroupTagList
		{
			get { return groupTagList; }
		} //GroupTagList

		/// <summary>
		/// read only of hash table for RecursionTag
		/// </summary>
		public List<PimsRecursion> RecursionTagList
		{
			get { return recursionTagList; }
		} //RecursionTagList

		/// <summary>
		/// read only of hash table for PropCalcTag
		/// </summary>
		public List<PimsPropertyCalculator> PropCalcTagList
		{
			get { return propcalcTagList; }
		} //PropCalcTagList

		/// <summary>
		/// read only of hash table for RFGTag
		/// </summary>
		public List<PimsRFG> RFGTagList
		{
			get { return rfgTagList; }
		} //RFGTagList

		/// <summary>
		/// read only of hash table for ABMLCorrTag
		/// </summary>
		public List<PimsABMLCorrelation> ABMLCorrTagList
		{
			get { return abmlCorrTagList; }
		} //ABMLCorrTagList

		/// <summary>
		/// read only of hash table for ABMLMapTag
		/// </summary>
		public List<PimsABMLMap> ABMLMapTagList
		{
			get { return abmlMapTagList; }
		} //ABMLMapTagList

		/// <summary>
		/// read only of hash table for ABMLOptionTag
		/// </summary>
		public List<PimsABMLOption> ABMLOptionTagList
		{
			get { return abmlOptionTagList; }
		} //ABMLOptionTagList

		/// <summary>
		/// read only of hash table for Variables
		/// </summary>
		public List<PimsUserEquationVariables> UserEqnVarsTagList
		{
			get { return userEqnVarsTagList; }
		} //UserEqnVarsTagList

		/// <summary>
		/// read only of hash table for Equations
		/// </summary>
		public List<PimsUserEquations> UserEqnsTagList
		{
			get { return userEqnsTagList; }
		} //UserEqnsTagList

		/// <summary>
		/// read only of hash table for Groups
		/// </summary>
		public List<PimsUserEquationGroups> UserEqnGrpsTagList
		{
			get { return userEqnGrpsTagList; }
		} //UserEqnGrpsTagList

		/// <summary>
		/// read only of hash table for ExtModelBlocks
		/// </summary>
		public List<PimsExternalModelBlocks> ExtModelBlocksTagList
		{
			get { return extModelBlocksTagList; }
		} //ExtModelBlocksTagList

		/// <summary>
		/// read only of hash table for ExtModelVars
		/// </summary>
		public List<PimsExternalModelVariables> ExtModelVarsTagList
		{
			get { return extModelVarsTagList; }
		} //ExtModelVarsTagList

		/// <summary>
		/// read only of hash table for MaterialTag
		/// </summary>
		public Dictionary<string, PimsMaterial> MaterialHash
		{
			get { return materialTagHash; }
		} //MaterialHash

		/// <summary>
		/// read only of hash table for qualityTag
		/// </summary>
		public Dictionary<string, PimsQuality> QualityHash
		{
			get { return qualityTagHash; }
		} //QualityHash

		/// <summary>
		/// read only of hash table for Quality Index Tag
		/// </summary>
		public Dictionary<string, PimsQualityIndex> QualityIndexHash
		{
			get { return qualityIndexTagHash; }
		} //QualityIndexHash

		/// <summary>
		/// read only of hash table for UtilityTag
		/// </summary>
		public Dictionary<string, PimsUtility> UtilityHash
		{
			get { return utilityTagHash; }
		} //UtilityHash

		/// <summary>
		/// read only of hash table for CapacityTag
		/// </summary>
		public Dictionary<string, PimsCapacity> CapacityHash
		{
			get { return capacityTagHash; }
		} //CapacityHash

		/// <summary>
		/// read only of hash table for PeriodTag
		/// </summary>
		public Dictionary<string, PimsPeriod> PeriodTagHash
		{
			get { return periodTagHash; }
		} //PeriodTagHash

		/// <summary>
		/// read only of hash table for ModelTag
		/// </summary>
		public Dictionary<string, PimsModel> ModelTagHash
		{
			get { return modelTagHash; }
		} //ModelTagHash

		/// <summary>
		/// read only of hash table for ModeTag
		/// </summary>
		public Dictionary<string, PimsMode> ModeTagHash
		{
			get { return modeTagHash; }
		} //ModeTagHash

		/// <summary>
		/// read only of hash table for DepotTag
		/// </summary>
		public Dictionary<string, PimsDepot> DepotTagHash
		{
			get { return depotTagHash; }
		} //DepotTagHash

		/// <summary>
		/// read only of hash table for MarketTag
		/// </summary>
		public Dictionary<string, PimsMarket> MarketTagHash
		{
			get { return marketTagHash; }
		} //MarketTagHash

		/// <summary>
		/// read only of hash table for CaseTag
		/// </summary>
		public Dictionary<int, PimsCase> CaseTagHash
		{
			get { return caseTagHash; }
		} //CaseTagHash

		/// <summary>
		/// read only of hash table for AdditiveTag
		/// </summary>
		public Dictionary<string, PimsAdditive> AdditiveTagHash
		{
			get { return additiveTagHash; }
		} //AdditiveTagHash

		/// <summary>
		/// read only of hash table for ExpertTag
		/// </summary>
		public Dictionary<string, PimsExpert> ExpertTagHash
		{
			get { return expertTagHash; }
		} //ExpertTagHash

		/// <summary>
		/// read only of hash table for CrudeUnitTag
		/// </summary>
		public Dictionary<string, PimsCrudeUnit> CrudeUnitTagHash
		{
			get { return crudeUnitTagHash; }
		} //CrudeUnitTagHash

		/// <summary>
		/// read only of hash table for AltMatTag
		/// </summary>
		public Dictionary<string, PimsAltTag> AltMatTagHash
		{
			get { return altMatTagHash; }
		} //AltMatTagHash

		/// <summary>
		/// read only of hash table for AltCrdTag
		/// </summary>
		public Dictionary<string, PimsAltCrdTag> AltCrdTagHash
		{
			get { return altCrdTagHash; }
		} //AltCrdTagHash

		/// <summary>
		/// read only of hash table for AltUtlTag
		/// </summary>
		public Dictionary<string, PimsAltUTag> AltUtlTagHash
		{
			get { return altUtlTagHash; }
		} //AltUtlTagHash

		/// <summary>
		/// read only of hash table for GroupTag
		/// </summary>
		public Dictionary<string, PimsGroup> GroupTagHash
		{
			get { return groupTagHash; }
		} //GroupTagHash

		/// <summary>
		/// read only of hash table for RecursionTag
		/// </summary>
		public Dictionary<string, PimsRecursion> RecursionTagHash
		{
			get { return recursionTagHash; }
		} //RecursionTagHash

		/// <summary>
		/// read only of hash table for PropCalcTag
		/// </summary>
		public Dictionary<string, PimsPropertyCalculator> PropCalcTagHash
		{
			get { return propcalcTagHash; }
		} //PropCalcTagHash

		/// <summary>
		/// read only of hash table for RFGTag
		/// </summary>
		public Dictionary<string, PimsRFG> RFGTagHash
		{
			get { return rfgTagHash; }
		} //RFGTagHash

		/// <summary>
		/// read only of hash table for ABMLCorrTag
		/// </summary>
		public Dictionary<string, PimsABMLCorrelation> ABMLCorrTagHash
		{
			get { return abmlCorrTagHash; }
		} //ABMLCorrTagHash

		/// <summary>
		/// read only of hash table for ABMLMapTag
		/// </summary>
		public Dictionary<string, PimsABMLMap> ABMLMapTagHash
		{
			get { return abmlMapTagHash; }
		} //ABMLMapTagHash

		/// <summary>
		/// read only of hash table for ABMLOptionTag
		/// </summary>
		public Dictionary<string, PimsABMLOption> ABMLOptionTagHash
		{
			get { return abmlOptionTagHash; }
		} //ABMLOptionTagHash

		/// <summary>
		/// read only of hash table for Variables
		/// </summary>
		public Dictionary<string, PimsUserEquationVariables> UserEqnVarsTagHash
		{
			get { return userEqnVarsTagHash; }
		} //UserEqnVarsTagHash

		/// <summary>
		/// read only of hash table for Equations
		/// </summary>
		public Dictionary<string, PimsUserEquations> UserEqnsTagHash
		{
			get { return userEqnsTagHash; }
		} //UserEqnsTagHash

		/// <summary>
		/// read only of hash table for Groups
		/// </summary>
		public Dictionary<string, PimsUserEquationGroups> UserEqnGrpsTagHash
		{
			get { return userEqnGrpsTagHash; }
		} //UserEqnGrpsTagHash

		/// <summary>
		/// read only of hash table for ExtModelBlocks
		/// </summary>
		public Dictionary<string, PimsExternalModelBlocks> ExtModelBlocksTagHash
		{
			get { return extModelBlocksTagHash; }
		} //ExtModelBlocksTagHash

		/// <summary>
		/// read only of hash table for ExtModelVars
		/// </summary>
		public Dictionary<string, PimsExternalModelVariables> ExtModelVarsTagHash
		{
			get { return extModelVarsTagHash; }
		} //ExtModelVarsTagHash

		/// <summary>
		/// read only of hash table for DisabledTagHash
		/// </summary>
		public Hashtable DisabledTagHash
		{
			get { return disabledTagHash; }
		} //DisabledTagHash

		/// <summary>
		/// read only of List for Assays Tables
		/// </summary>
		public List<string> AssayTableList
		{
			get { return assayTableList; }
		} //AssayTableList

		/// <summary>
		/// read only of Dictionary for ABML Offset Tags
		/// </summary>
		public Dictionary<string, string> ABMLOffSetTagHash
		{
			get { return abmlOffsetTag; }
		} //ABMLOffSetTagHash

		/// <summary>
		/// To get the particular tag material from TagCollection
		/// </summary>
		/// <param name="matlTag">Material Tag</param>
		/// <returns>PimsMaterialClass Instance</returns>
		public PimsMaterial Materials(string matlTag)
		{
			PimsMaterial matObj = null;
			// All lookup methods return null for an unknown tag rather than throwing; a null tag
			// makes the dictionary throw.
			materialTagHash.TryGetValue(matlTag, out matObj);
			return matObj;
		} //Materials

		/// <summary>
		/// To get the particular tag Quality from TagCollection
		/// </summary>
		/// <param name="qualTag">Quality Tag</param>
		/// <returns>PimsQualityClass Instance</returns>
		public PimsQuality Qualities(string qualTag)
		{
			PimsQuality qualityObj = null;
			qualityTagHash.TryGetValue(qualTag, out qualityObj);
			return qualityObj;
		} //Qualities

		/// <summary>
		/// To get the particular tag Quality Index from TagCollection
		/// </summary>
		/// <param name="qualIndexTag">Quality Tag</param>
		/// <returns>Gets Particular Quality Via Index</returns>
		public PimsQualityIndex QualityIndexes(string qualIndexTag)
		{
			// No initializer is needed because TryGetValue always assigns the out value, null when
			// the tag is missing.
			PimsQualityIndex qualityIndexObj;
			qualityIndexTagHash.TryGetValue(qualIndexTag, out qualityIndexObj);
			return qualityIndexObj;
		} //QualityIndexes

		/// <summary>
		/// To get the particular tag Utility from TagCollection
		/// </summary>
		/// <param name="utilTag">Utility Tag</param>
		/// <returns>PimsUtilityClass Instance</returns>
		public PimsUtility Utilities(string utilTag)
		{
			PimsUtility utilityObj = null;
			utilityTagHash.TryGetValue(utilTag, out utilityObj);
			return utilityObj;
		} //Utilities

		/// <summary>
		/// To get the particular tag Capacity from TagCollection
		/// </summary>
		/// <param name="ccapTag">Capacity Tag</param>
		/// <returns>PimsCapacityClass Instance</returns>
		public PimsCapacity Capacities(string ccapTag)
		{
			PimsCapacity capacityObj = null;
			capacityTagHash.TryGetValue(ccapTag, out capacityObj);
			return capacityObj;
		} //Capacities

		/// <summary>
		/// To get the particular tag Period from TagCollection
		/// </summary>
		/// <param name="perTag">Period Tag</param>
		/// <returns>PimsPeriodClass Instance</returns>
		public PimsPeriod Periods(string perTag)
		{
			PimsPeriod periodObj = null;
			periodTagHash.TryGetValue(perTag, out periodObj);
			return periodObj;
		} //Periods

		/// <summary>
		/// To get the particular tag model from TagCollection
		/// </summary>
		/// <param name="modelTag">Model Tag</param>
		/// <returns>PimsModelClass Instance</returns>
		public PimsModel Models(string modelTag)
		{
			PimsModel modelObj = null;
			modelTagHash.TryGetValue(modelTag, out modelObj);
			return modelObj;
		} //Models

		/// <summary>
		/// To get the particular tag mode from TagCollection
		/// </summary>
		/// <param name="modeTag">Mode Tag</param>
		/// <returns>PimsModeClass Instance</returns>
		public PimsMode Modes(string modeTag)
		{
			PimsMode modeObj = null;
			modeTagHash.TryGetValue(modeTag, out modeObj);
			return modeObj;
		} //Modes

		/// <summary>
		/// To get the particular tag depot from TagCollection
		/// </summary>
		/// <param name="depotTag">Depot Tag</param>
		/// <returns>PimsDepotClass Instance</returns>
		public PimsDepot Depots(string depotTag)
		{
			PimsDepot depotObj = null;
			depotTagHash.TryGetValue(depotTag, out depotObj);
			return depotObj;
		} //Depots

		/// <summary>
		/// To get the particular tag market from TagCollection
		/// </summary>
		/// <param name="marketTag">Market Tag</param>
		/// <returns>PimsMarketClass Instance</returns>
		public PimsMarket Markets(string marketTag)
		{
			PimsMarket marketObj = null;
			marketTagHash.TryGetValue(marketTag, out marketObj);
			return marketObj;
		} //Markets

		/// <summary>
		/// To get the particular Case from TagCollection
		/// </summary>
		/// <param name="nCaseTag">Case Number</param>
		/// <returns>PimsCaseClass Instance</returns>
		public PimsCase Cases(int nCaseTag)
		{
			PimsCase caseObj = null;
			caseTagHash.TryGetValue(nCaseTag, out caseObj);
			return caseObj;
		} //Cases

		/// <summary>
		/// To get the particular tag Additive from TagCollection
		/// </summary>
		/// <param name="additiveTag">Additive Tag</param>
		/// <returns>PimsAdditiveClass Instance</returns>
		public PimsAdditive Additives(string additiveTag)
		{
			PimsAdditive additiveObj = null;
			additiveTagHash.TryGetValue(additiveTag, out additiveObj);
			return additiveObj;
		} //Additives

		/// <summary>
		/// To get the particular tag Expert from TagCollection
		/// </summary>
		/// <param name="expertTag">Expert Tag</param>
		/// <returns>PimsExpertClass Instance</returns>
		public PimsExpert Experts(string expertTag)
		{
			PimsExpert expertObj = null;
			expertTagHash.TryGetValue(expertTag, out expertObj);
			return expertObj;
		} //Experts

		/// <summary>
		/// To get the particular tag CrudeUnit from TagCollection
		/// </summary>
		/// <param name="crudeUnitTag">Crude Unit Tag</param>
		/// <returns>PimsCrudeUnitClass Instance</returns>
		public PimsCrudeUnit CrudeUnits(string crudeUnitTag)
		{
			PimsCrudeUnit crudeUnitObj = null;
			crudeUnitTagHash.TryGetValue(crudeUnitTag, out crudeUnitObj);
			return crudeUnitObj;
		} //CrudeUnits

		/// <summary>
		/// To get the particular tag AltMatTag from TagCollection
		/// </summary>
		/// <param name="altMatTag">Tag</param>
		/// <returns>PimsAltTagClass Instance</returns>
		public PimsAltTag AltMatTags(string altMatTag)
		{
			PimsAltTag altMatTagObj = null;
			altMatTagHash.TryGetValue(altMatTag, out altMatTagObj);
			return altMatTagObj;
		} //AltMatTags

		/// <summary>
		/// To get the particular tag AltCrdTag from TagCollection
		/// </summary>
		/// <param name="altCrdTag">Tag</param>
		/// <returns>PimsAltCrdTagClass Instance</returns>
		public PimsAltCrdTag AltCrdTags(string altCrdTag)
		{
			PimsAltCrdTag altCrdTagObj = null;
			altCrdTagHash.TryGetValue(altCrdTag, out altCrdTagObj);
			return altCrdTagObj;
		} //AltCrdTags

		/// <summary>
		/// To get the particular tag AltUTag from TagCollection
		/// </summary>
		/// <param name="altUtlTag">Tag</param>
		/// <returns>PimsAltUTagClass Instance</returns>
		public PimsAltUTag AltUtlTags(string altUtlTag)
		{
			PimsAltUTag altUtlTagObj = null;
			altUtlTagHash.TryGetValue(altUtlTag, out altUtlTagObj);
			return altUtlTagObj;
		} //AltUtlTags

		/// <summary>
		/// To get the particular tag group from TagCollection
		/// </summary>
		/// <param name="groupTag">Group Tag</param>
		/// <returns>PimsGroupClass Instance</returns>
		public PimsGroup Groups(string groupTag)
		{
			PimsGroup groupObj = null;
			groupTagHash.TryGetValue(groupTag, out groupObj);
			return groupObj;
		} //Groups

		/// <summary>
		/// To access the particular tag recursion to TagCollection.
		/// This exists now just to make Import/Export ease. This function
		/// does the same job as Recursions(recursionTag)
		/// </summary>
		/// <param name="recursionTag">Recursion Tag</param>
		/// <returns>PimsRecursionClass Instance</returns>
		public PimsRecursion GetRecursion(string recursionTag)
		{
			// This public wrapper exists so outside code can reach the private Recursions lookup.
			return Recursions(recursionTag);
		} //GetRecursion

		/// <summary>
		/// To access the particular tag recursion to TagCollection.
		/// </summary>
		/// <param name="recursionTag">Recursion Tag</param>
		/// <returns>PimsRecursionClass Instance</returns>
		private PimsRecursion Recursions(string recursionTag)
		{
			PimsRecursion recursionObj = null;
			recursionTagHash.TryGetValue(recursionTag, out recursionObj);
			return recursionObj;
		} //Recursions

		/// <summary>
		/// To access the particular Tag PropCalc TagCollection
		/// This function has been added for Property Calculator
		/// Import/Export Ease.
		/// </summary>
		/// <param name="propCalcTag">PropCalc Tag</param>
		/// <returns>PimsPropertyCalculatorClass Instance</returns>
		public PimsPropertyCalculator PropCalcs(string propCalcTag)
		{
			PimsPropertyCalculator propcalcObj = null;
			propcalcTagHash.TryGetValue(propCalcTag, out propcalcObj);
			return propcalcObj;
		} //PropCalcs

		/// <summary>
		/// To access the particular Tag RFGTag TagCollection
		/// This function has been added for Property Calculator
		/// Import/Export Ease.
		/// </summary>
		/// <param name="rfgPropTag">RFG Tag</param>
		/// <returns>PimsRFGClass Instance</returns>
		public PimsRFG RFGs(string rfgPropTag)
		{
			PimsRFG retRFG = null;
			rfgTagHash.TryGetValue(rfgPropTag, out retRFG);
			return retRFG;
		} //RFGs

		/// <summary>
		/// To access the particular Tag ABMLTags TagCollection
		/// This function has been added for ABML
		/// Import/Export Ease.
		/// </summary>
		/// <param name="abmlCorrTag">ABML Tags</param>
		/// <returns>PimsABMLCorrelationClass Instance</returns>
		public PimsABMLCorrelation ABMLCorrs(string abmlCorrTag)
		{
			PimsABMLCorrelation retAbmlCorr = null;
			abmlCorrTagHash.TryGetValue(abmlCorrTag, out retAbmlCorr);
			return retAbmlCorr;
		} //ABMLCorrs

		/// <summary>
		/// To access the particular ABMLMap tag TagCollection
		/// This function has been added for ABML Import/Export Ease.
		/// </summary>
		/// <param name="abmlMapTag">ABMLMap Tag</param>
		/// <returns>PimsABMLMapClass Instance</returns>
		public PimsABMLMap ABMLMap(string abmlMapTag)
		{
			PimsABMLMap retAbmlMapTag = null;
			abmlMapTagHash.TryGetValue(abmlMapTag, out retAbmlMapTag);
			return retAbmlMapTag;
		} //ABMLMap

		/// <summary>
		/// To access the particular ABMLOption tag TagCollection
		/// This function has been added for ABML Import/Export Ease.
		/// </summary>
		/// <param name="abmlOptionTag">ABMLOption Tag</param>
		/// <returns>PimsAbmlOption Instance</returns>
		public PimsABMLOption ABMLOption(string abmlOptionTag)
		{
			PimsABMLOption retAbmlOptionTag = null;
			abmlOptionTagHash.TryGetValue(abmlOptionTag, out retAbmlOptionTag);
			return retAbmlOptionTag;
		} //ABMLOption

		/// <summary>
		/// To access the particular Variables tag TagCollection
		/// This function has been added for User Equation Import/Export Ease.
		/// </summary>
		/// <param name="userEqnVarTag">Variables Tag</param>
		/// <returns>PimsUserEquationVariablesClass Instance</returns>
		public PimsUserEquationVariables UserEqnVars(string userEqnVarTag)
		{
			PimsUserEquationVariables userEqnVarObj = null;
			userEqnVarsTagHash.TryGetValue(userEqnVarTag, out userEqnVarObj);
			return userEqnVarObj;
		} //UserEqnVars

		/// <summary>
		/// To access the particular Equations tag TagCollection
		/// This function has been added for User Equation Import/Export Ease.
		/// </summary>
		/// <param name="userEqnTag">Equations Tag</param>
		/// <returns>PimsUserEquationsClass Instance</returns>
		public PimsUserEquations UserEqns(string userEqnTag)
		{
			PimsUserEquations userEqnObj = null;
			userEqnsTagHash.TryGetValue(userEqnTag, out userEqnObj);
			return userEqnObj;
		} //UserEqns

		/// <summary>
		/// To access the particular Groups tag TagCollection
		/// This function has been added for User Equation Import/Export Ease.
		/// </summary>
		/// <param name="userEqnGrpTag">Groups Tag</param>
		/// <returns>PimsUserEquationGroupsClass Instance</returns>
		public PimsUserEquationGroups UserEqnGroups(string userEqnGrpTag)
		{
			PimsUserEquationGroups userEqnGrpObj = null;
			userEqnGrpsTagHash.TryGetValue(userEqnGrpTag, out userEqnGrpObj);
			return userEqnGrpObj;
		} //UserEqnGroups

		/// <summary>
		/// To access the particular Block tag TagCollection
		/// This function has been added for External Model Import/Export Ease.
		/// </summary>
		/// <param name="extModelBlockTag">Block Tag</param>
		/// <returns>PimsExternalModelClass Instance</returns>
		public PimsExternalModelBlocks ExtModelBlocks(string extModelBlockTag)
		{
			PimsExternalModelBlocks extModelBlockObj = null;
			extModelBlocksTagHash.TryGetValue(extModelBlockTag, out extModelBlockObj);
			return extModelBlockObj;
		} //ExtModelBlocks

		/// <summary>
		/// To access the particular Variables tag TagCollection
		/// This function has been added for ExtModel Import/Export Ease.
		/// </summary>
		/// <param name="extModelVarTag">Variables Tag</param>
		/// <returns>PimsExternalModelVariablesClass Instance</returns>
		public PimsExternalModelVariables ExtModelVars(string extModelVarTag)
		{
			PimsExternalModelVariables extModelVarObj = null;
			extModelVarsTagHash.TryGetValue(extModelVarTag, out extModelVarObj);
			return extModelVarObj;
		} //ExtModelVars

		/// <summary>
		/// To return The Offset tag given the input tag.
		/// </summary>
		/// <param name="inTag">Tag That I need to search in the HashTable</param>
		/// <returns>Tag</returns>
		public string ABMLOffsetTags(string inTag)
		{
			string retTag = "";
			// TryGetValue sets retTag to null when the tag is missing, so the empty-string start
			// value is never returned; callers see null for an unknown tag.
			abmlOffsetTag.TryGetValue(inTag, out retTag);
			return retTag;
		} //ABMLOffsetTags

		/// <summary>
		/// To add the particular tag material to TagCollection
		/// That also has the routine to set the InputVolume that is part of the time consuming 
		/// task. Seperating this routine because some of the callers don't need that information
		/// to be retrieved.
		/// </summary>
		/// <param name="matlTag">Material Tag</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <param name="bFixBal">It has to be green row.</param>
		/// <returns>PimsMaterialClass Instance</returns>
		public PimsMaterial AddMaterial(string matlTag, PimsTable pTable, bool bFixBal, PimsModel pModel, PimsTableRow pRow)
		{
			// SetIVol is kept out of the three-argument overload so callers that don't need the
			// input volume skip it; it runs only when the material was accepted, since rejected
			// tags return null.
			PimsMaterial putObj = AddMaterial(matlTag, pTable, bFixBal);
			if (putObj != null)
			{
				putObj.SetIVol(pModel, pRow);
			}
			return putObj;
		} //AddMaterial

		/// <summary>
		/// To add the particular tag material to TagCollection
		/// </summary>
		/// <param name="matlTag">Material Tag</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <param name="bFixBal">It has to be green row.</param>
		/// <returns>PimsMaterialClass Instance</returns>
		public PimsMaterial AddMaterial(string matlTag, PimsTable pTable, bool bFixBal)
		{
			PimsMaterial newObj;
			PimsMessage pMessage;

			// The VBL and WBL checks run before the length check, so these two tags always get
			// their own message even when extended tags are on; nothing is added and the caller
			// gets null.
			if (matlTag == "VBL")
			{
				// The global variant of each message carries the sub-model name as well as the
				// table name, so a global model can point to the sub-model the table belongs to.
				if (pTable.MainModel.IsGlobal)
				{
					pMessage = new PimsMessage("IDS_E275_3", new string[] { pTable.TableName },
											   "", "", new string[] { pTable.TableName, pTable.Model.Name });
				}
				else
				{
					pMessage = new PimsMessage("IDS_E275_1", new string[] { pTable.TableName },
											   "", "", new string[] { pTable.TableName });
				}
				PimsSession.Singleton.PimsMessages.Add(pMessage);
				return null;
			}
			if (matlTag == "WBL")
			{
				if (pTable.MainModel.IsGlobal)
				{
					pMessage = new PimsMessage("IDS_E275_4", new string[] { pTable.TableName },
											   "", "", new string[] { pTable.TableName, pTable.Model.Name });
				}
				else
				{
					pMessage = new PimsMessage("IDS_E275_2", new string[] { pTable.TableName },
											   "", "", new string[] { pTable.TableName });
				}
				PimsSession.Singleton.PimsMessages.Add(pMessage);
				return null;
			}

			// Without extended tags a material tag must be exactly three characters; any other
			// length is reported and null is returned, so callers must handle a null material.
			if ((!pTable.Model.Settings.ExtendedTags) && (matlTag.Length != 3))
			{
				if (pTable.MainModel.IsGlobal)
				{
					pMessage = new PimsMessage("IDS_E744_2", new string[] { pTable.TableName },
											   "", "", new string[] { matlTag , pTable.TableName, pTable.Model.Name});
				}
				else
				{
					pMessage = new PimsMessage("IDS_E744_1", new string[] { pTable.TableName },
											   "", "", new string[] { matlTag , pTable.TableName});
				}
				PimsSession.Singleton.PimsMessages.Add(pMessage);
				return null;
			}

			// The dictionary and the list must always hold the same objects; every add and remove
			// here updates both so lookups by tag and iteration in order agree.
			if (!materialTagHash.TryGetValue(matlTag, out newObj))
			{
				newObj = new PimsMaterial(matlTag);
				if (pTable != null)
				{
					newObj.TableReferenceList.Add(pTable.TableName);
				}
				materialTagHash.Add(matlTag, newObj);
				materialTagList.Add(newObj);
			}
			else if (pTable != null)
			{
				if (!newObj.TableReferenceList.Contains(pTable.TableName))
				{
					newObj.TableReferenceList.Add(pTable.TableName);
				}
			}

			// bFixBal only ever raises the balance type to 2; passing false never resets a type
			// set by an earlier call for the same tag.
			if (bFixBal)
				newObj.MaterialBalanceType = 2;
			return newObj;
		} //AddMaterial

		/// <summary>
		/// To add the  particular table to that material's tagList of TagCollection
		/// </summary>
		/// <param name="matTag">Material Tag</param>
		/// <param name="pTable">Which table referenced this tag</param>
		/// <returns>PimsMaterialClass Instance</returns>
		public PimsMaterial AddMaterialTableReference(string matTag, PimsTable pTable)
		{
			PimsMaterial pObj;
			if (materialTagHash.TryGetValue(matTag, out pObj))
			{
				if (pTable != null)
				{
					if (!pObj.TableReferenceList.Contains(pTable.TableName))
					{
						pObj.TableReferenceList.Add(pTable.TableName);
					}
				}
			}
			// Unlike AddMaterial this never creates a material; an unknown tag returns null and no
			// reference is recorded.
			return pObj;
		} //AddMaterialTableReference

		/// <summary>
		/// To add the particular tag Quality to TagCollection
		/// </summary>
		/// <param name="qualTag">Quality Tag</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <returns>PimsQualityClass Instance</returns>
		public PimsQuality AddQuality(string qualTag, PimsTable pTable)
		{
			PimsQuality qualityObj;

			if (!qualityTagHash.TryGetValue(qualTag, out qualityObj))
			{
				qualityObj = new PimsQuality(qualTag);
				if (pTable != null)
				{
					qualityObj.TableReferenceList.Add(pTable.TableName);
				}
				qualityTagHash.Add(qualTag, qualityObj);
				qualityTagList.Add(qualityObj);
			}
			else if (pTable != null)
			{
				if (!qualityObj.TableReferenceList.Contains(pTable.TableName))
				{
					qualityObj.TableReferenceList.Add(pTable.TableName);
				}
			}

			return qualityObj;
		} //AddQuality

		/// <summary>
		/// To add the particular tag Quality Index to TagCollection
		/// </summary>
		/// <param name="qualIndexTag">Quality Tag</param>
		/// <param name="qname">Quality Name</param>
		/// <param name="nvals">Number of Index</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <returns>PimsQualityIndexClass Instance</returns>
		public PimsQualityIndex AddQualityIndex(string qualIndexTag, string qname,
			int nvals, PimsTable pTable)
		{
			PimsQualityIndex qualityIndexObj;

			// qname and nvals are used only when the index is first created; later calls just add
			// the table reference.
			if (!qualityIndexTagHash.TryGetValue(qualIndexTag, out qualityIndexObj))
			{
				qualityIndexObj = new PimsQualityIndex(qualIndexTag, qname, nvals);
				if (pTable != null)
				{
					qualityIndexObj.TableReferenceList.Add(pTable.TableName);
				}
				qualityIndexTagHash.Add(qualIndexTag, qualityIndexObj);
				qualityIndexTagList.Add(qualityIndexObj);
			}
			else if (pTable != null)
			{
				if (!qualityIndexObj.TableReferenceList.Contains(pTable.TableName))
				{
					qualityIndexObj.TableReferenceList.Add(pTable.TableName);
				}
			}

			return qualityIndexObj;
		} //AddQualityIndex

		/// <summary>
		/// To add the particular tag Utility to TagCollection
		/// </summary>
		/// <param name="utilTag">Utility Tag</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <returns>PimsUtilityClass Instance</returns>
		public PimsUtility AddUtility(string utilTag, PimsTable pTable)
		{
			PimsUtility utilityObj;

			if (!utilityTagHash.TryGetValue(utilTag, out utilityObj))
			{
				utilityObj = new PimsUtility(utilTag);
				if (pTable != null)
				{
					utilityObj.TableReferenceList.Add(pTable.TableName);
				}
				utilityTagHash.Add(utilTag, utilityObj);
				utilityTagList.Add(utilityObj);
			}
			else if (pTable != null)
			{
				if (!utilityObj.TableReferenceList.Contains(pTable.TableName))
				{
					utilityObj.TableReferenceList.Add(pTable.TableName);
				}
			}
			return utilityObj;
		} //AddUtility

		/// <summary>
		/// To add the particular tag period to TagCollection
		/// </summary>
		/// <param name="periodTag">Period Tag</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <returns>PimsPeriodClass Instance</returns>
		public PimsPeriod AddPeriod(string periodTag, PimsTable pTable)
		{
			PimsPeriod periodObj;

			// This goes through the public properties, which return the same objects as the
			// private fields, so it behaves like the other add methods.
			if (!PeriodTagHash.TryGetValue(periodTag, out periodObj))
			{
				periodObj = new PimsPeriod(periodTag);
				if (pTable != null)
				{
					periodObj.TableReferenceList.Add(pTable.TableName);
				}
				PeriodTagHash.Add(periodTag, periodObj);
				PeriodTagList.Add(periodObj);
			}
			else if (pTable != null)
			{
				if (!periodObj.TableReferenceList.Contains(pTable.TableName))
				{
					periodObj.TableReferenceList.Add(pTable.TableName);
				}
			}

			return periodObj;
		} //AddPeriod

		/// <summary>
		///  To add the particular tag model to TagCollection
		/// </summary>
		/// <param name="mainModel">Main Brand Model</param>
		/// <param name="modelTag">Model Tag</param>
		/// <param name="modelName">Model Name</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <returns>PimsModelClass Instance</returns>
		public PimsModel AddModel(PimsModel mainModel, string modelTag, 
			string modelName, PimsTable pTable)
		{
			PimsModel modelObj;

			if (!ModelTagHash.TryGetValue(modelTag, out modelObj))
			{
				modelObj = new PimsModel(modelTag, modelName);
				if (pTable != null)
				{
					modelObj.TableReferenceList.Add(pTable.TableName);
				}
				// A new sub-model gets fresh default settings, and its own tag collection is
				// pointed at those settings so its lookups and material checks use them.
				modelObj.MainModel = mainModel;
				modelObj.Settings = new PimsModelSettings(); // Reference to the Default Settings
				modelObj.OrigSettings = new PimsModelSettings(); // OrigSettings 
				modelObj.Tags.PimsSettings = modelObj.Settings;
				modelObj.DbInfoInput = new PimsDbInfoInputDatabase();
				ModelTagHash.Add(modelTag, modelObj);
				ModelTagList.Add(modelObj);
			}
			else if (pTable != null)
			{
				if (!modelObj.TableReferenceList.Contains(pTable.TableName))
				{
					modelObj.TableReferenceList.Add(pTable.TableName);
				}
			}

			return modelObj;
		} //AddModel

		/// <summary>
		/// To add the particular tag mode to TagCollection
		/// </summary>
		/// <param name="modeTag">Mode Tag</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <returns>PimsModeClass Instance</returns>
		public PimsMode AddMode(string modeTag, PimsTable pTable)
		{
			PimsMode modeObj;

			if (!ModeTagHash.TryGetValue(modeTag, out modeObj))
			{
				modeObj = new PimsMode(modeTag);
				if (pTable != null)
				{
					modeObj.TableReferenceList.Add(pTable.TableName);
				}
				ModeTagHash.Add(modeTag, modeObj);
				ModeTagList.Add(modeObj);
			}
			else if (pTable != null)
			{
				if (!modeObj.TableReferenceList.Contains(pTable.TableName))
				{
					modeObj.TableReferenceList.Add(pTable.TableName);
				}
			}

			return modeObj;
		} //AddMode

		/// <summary>
		/// To add the particular tag depot to TagCollection
		/// </summary>
		/// <param name="depotTag">Depot Tag</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <returns>PimsDepotClass Instance</returns>
		public PimsDepot AddDepot(string depotTag, PimsTable pTable)
		{
			PimsDepot depotObj;

			if (!DepotTagHash.TryGetValue(depotTag, out depotObj))
			{
				depotObj = new PimsDepot(depotTag);
				if (pTable != null)
				{
					depotObj.TableReferenceList.Add(pTable.TableName);
				}
				// A new depot's tag collection is given no settings; code that reads PimsSettings
				// through a depot must allow for null.
				depotObj.Tags.PimsSettings = null;
				DepotTagHash.Add(depotTag, depotObj);
				DepotTagList.Add(depotObj);
			}
			else if (pTable != null)
			{
				if (!depotObj.TableReferenceList.Contains(pTable.TableName))
				{
					depotObj.TableReferenceList.Add(pTable.TableName);
				}
			}

			return depotObj;
		} //AddDepot

		/// <summary>
		/// To add the particular tag market to TagCollection
		/// </summary>
		/// <param name="marketTag">Market Tag</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <returns>PimsMarketClass Instance</returns>
		public PimsMarket AddMarket(string marketTag, PimsTable pTable)
		{
			PimsMarket marketObj;

			if (!MarketTagHash.TryGetValue(marketTag, out marketObj))
			{
				marketObj = new PimsMarket(marketTag);
				if (pTable != null)
				{
					marketObj.TableReferenceList.Add(pTable.TableName);
				}
				MarketTagHash.Add(marketTag, marketObj);
				MarketTagList.Add(marketObj);
			}
			else if (pTable != null)
			{
				if (!marketObj.TableReferenceList.Contains(pTable.TableName))
				{
					marketObj.TableReferenceList.Add(pTable.TableName);
				}
			}

			return marketObj;
		} //AddMarket

		/// <summary>
		/// To add the particular tag Case to TagCollection
		/// </summary>
		/// <param name="caseNum">Case Number</param>
		/// <param name="caseTag">Case Tag</param>
		/// <param name="pModel">Model Class Object</param>
		/// <returns>PimsCaseClass Instance</returns>
		public PimsCase AddCase(int caseNum, string caseTag,
			PimsModel pModel)
		{
			PimsCase caseObj;
			// Cases are keyed by number, not tag; a repeated number returns the first case and its
			// tag stays as it was.
			if (!CaseTagHash.TryGetValue(caseNum, out caseObj))
			{
				caseObj = new PimsCase(pModel, caseNum, caseTag);
				CaseTagHash.Add(caseNum, caseObj);
				CaseTagList.Add(caseObj);
				// The case is also added to the model's own case list, so removing it through
				// RemoveCase alone leaves it in that list.
				pModel.Cases.Add(caseObj);
			}
			return caseObj;
		} //AddCase

		/// <summary>
		/// To add the particular tag Additive to TagCollection
		/// </summary>
		/// <param name="additiveTag">Additive Tag</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <returns>PimsAdditiveClass Instance</returns>
		public PimsAdditive AddAdditive(string additiveTag, PimsTable pTable)
		{
			PimsAdditive additiveObj;

			if (!additiveTagHash.TryGetValue(additiveTag, out additiveObj))
			{
				additiveObj = new PimsAdditive(additiveTag);
				if (pTable != null)
				{
					additiveObj.TableReferenceList.Add(pTable.TableName);
				}
				additiveTagHash.Add(additiveTag, additiveObj);
				additiveTagList.Add(additiveObj);
			}
			else if (pTable != null)
			{
				if (!additiveObj.TableReferenceList.Contains(pTable.TableName))
				{
					additiveObj.TableReferenceList.Add(pTable.TableName);
				}
			}

			return additiveObj;
		} //AddAdditive

		/// <summary>
		/// To add the particular tag Expert to TagCollection
		/// </summary>
		/// <param name="expertTag">Expert Tag</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <returns>PimsExpertClass Instance</returns>
		public PimsExpert AddExpert(string expertTag, PimsTable pTable)
		{
			PimsExpert expertObj;

			if (!expertTagHash.TryGetValue(expertTag, out expertObj))
			{
				expertObj = new PimsExpert(expertTag);
				if (pTable != null)
				{
					expertObj.TableReferenceList.Add(pTable.TableName);
				}
				expertTagHash.Add(expertTag, expertObj);
				expertTagList.Add(expertObj);
			}
			else if (pTable != null)
			{
				if (!expertObj.TableReferenceList.Contains(pTable.TableName))
				{
					expertObj.TableReferenceList.Add(pTable.TableName);
				}
			}
			return expertObj;
		} //AddExpert

		/// <summary>
		/// To add the particular tag CrudeUnit to TagCollection
		/// </summary>
		/// <param name="crudeUnitTag">Crude Unit Tag</param>
		/// <returns>PimsCrudeUnitClass Instance</returns>
		public PimsCrudeUnit AddCrudeUnit(string crudeUnitTag)
		{
			PimsCrudeUnit crudeUnitObj;

			// Crude units, alternate tags, groups, recursions and the other registries without a
			// table argument keep no table references, so RemoveTableReference never needs to
			// touch them.
			if (!crudeUnitTagHash.TryGetValue(crudeUnitTag, out crudeUnitObj))
			{
				crudeUnitObj = new PimsCrudeUnit(crudeUnitTag);
				crudeUnitTagHash.Add(crudeUnitTag, crudeUnitObj);
				crudeUnitTagList.Add(crudeUnitObj);
			}

			return crudeUnitObj;
		} //AddCrudeUnit

		/// <summary>
		/// To add the particular tag altMatTag to TagCollection
		/// </summary>
		/// <param name="altMatTag">Tag</param>
		/// <param name="pStr">Source Material</param>
		/// <returns>PimsAltTagClass Instance</returns>
		public PimsAltTag AddAltMatTag(string altMatTag, PimsMaterial pStr)
		{
			PimsAltTag altMatTagObj;

			// The source material is used only when the tag is new; a repeated tag keeps the
			// material it was first created with.
			if (!altMatTagHash.TryGetValue(altMatTag, out altMatTagObj))
			{
				altMatTagObj = new PimsAltTag(altMatTag, pStr);
				altMatTagHash.Add(altMatTag, altMatTagObj);
				altMatTagList.Add(altMatTagObj);
			}

			return altMatTagObj;
		} //AddAltMatTag

		/// <summary>
		/// To add the particular tag altCrdTag to TagCollection
		/// </summary>
		/// <param name="altCrdTag">Tag</param>
		/// <param name="pStr">Source Material</param>
		/// <returns>PimsAltCrdTagClass Instance</returns>
		public PimsAltCrdTag AddAltCrdTag(string altCrdTag, PimsMaterial pStr)
		{
			PimsAltCrdTag altCrdTagObj;

			if (!altCrdTagHash.TryGetValue(altCrdTag, out altCrdTagObj))
			{
				altCrdTagObj = new PimsAltCrdTag(altCrdTag, pStr);
				altCrdTagHash.Add(altCrdTag, altCrdTagObj);
				altCrdTagList.Add(altCrdTagObj);
			}

			return altCrdTagObj;
		} //AddAltCrdTag

		/// <summary>
		/// To add the particular tag altUtlTag to TagCollection
		/// </summary>
		/// <param name="altUtlTag">Tag</param>
		/// <param name="pUtl">Source Utility</param>
		/// <returns>PimsAltUTagClass Instance</returns>
		public PimsAltUTag AddAltUtlTag(string altUtlTag, PimsUtility pUtl)
		{
			PimsAltUTag altUtlTagObj;

			if (!altUtlTagHash.TryGetValue(altUtlTag, out altUtlTagObj))
			{
				altUtlTagObj = new PimsAltUTag(altUtlTag, pUtl);
				altUtlTagHash.Add(altUtlTag, altUtlTagObj);
				altUtlTagList.Add(altUtlTagObj);
			}

			return altUtlTagObj;
		} //AddAltUtlTag

		/// <summary>
		/// To add the particular tag group to TagCollection
		/// </summary>
		/// <param name="groupTag">Group Tag</param>
		/// <returns>PimsGroupClass Instance</returns>
		public PimsGroup AddGroup(string groupTag)
		{
			PimsGroup groupObj;

			if (!groupTagHash.TryGetValue(groupTag, out groupObj))
			{
				groupObj = new PimsGroup(groupTag);
				groupTagHash.Add(groupTag, groupObj);
				groupTagList.Add(groupObj);
			}

			return groupObj;
		} //AddGroup

		/// <summary>
		/// To add the particular tag recursion to TagCollection
		/// </summary>
		/// <param name="recursionTag">Recursion Tag</param>
		/// <returns>PimsRecursionClass Instance</returns>
		public PimsRecursion AddRecursion(string recursionTag)
		{
			PimsRecursion recursionObj;

			if (!recursionTagHash.TryGetValue(recursionTag, out recursionObj))
			{
				recursionObj = new PimsRecursion(recursionTag);
				recursionTagHash.Add(recursionTag, recursionObj);
				recursionTagList.Add(recursionObj);
			}

			return recursionObj;
		} //AddRecursion

		/// <summary>
		/// To add the particular tag propcalc to TagCollection
		/// </summary>
		/// <param name="propCalcTag">PropCalc Tag</param>
		/// <returns>PimsPropertyCalculator Instance</returns>
		public PimsPropertyCalculator AddPropCalc(string propCalcTag, 
													string expression, 
													bool inversion, 
													string comment, 
													string description, 
													bool suppress, 
													double sRange, 
													double eRange, 
													int nArgs, 
													double[] startRange, 
													double[] endRange, 
													string[] strArgs)
		{
			PimsPropertyCalculator propcalcObj;

			if (!propcalcTagHash.TryGetValue(propCalcTag, out propcalcObj))
			{
				propcalcObj = new PimsPropertyCalculator(propCalcTag, 
														expression, 
														inversion, 
														comment, 
														description, 
														suppress, 
														sRange, 
														eRange, 
														nArgs, 
														startRange, 
														endRange, 
														strArgs);

				propcalcTagHash.Add(propCalcTag, propcalcObj);
				propcalcTagList.Add(propcalcObj);
			}

			return propcalcObj;
		} //AddPropCalc

		/// <summary>
		/// To add the particular tag RFGTag to TagCollection.
		/// The key is the row name, blend name and season together.
		/// </summary>
		/// <param name="rowName">Row Name</param>
		/// <param name="propName">Property Name</param>
		/// <param name="blendName">Blend Name</param>
		/// <param name="season">Season</param>
		/// <param name="period">Period</param>
		/// <returns>PimsRFGClass Instance</returns>
		public PimsRFG AddRFG(string rowName, string propName, string blendName, int season, string period, 
			int nFuelType, int nPropId, int nInProps, int nOutProps, string[] PropNames, string[] OrigPropNames, int nCoeff, 
			double[] dCoeff, double[] dLoBounds, double[] dUpBounds, double[] dScale, double[] dOffset, double[] dPropCalc, double[] dIndex)
		{
			PimsRFG rfgObj;
			// The key joins row name, blend name and season with no separator, so two different
			// triples can give the same key; for example row "AB", blend "C" and row "A", blend
			// "BC" with season 1 both give "ABC1". The first one added wins and later calls return
			// it unchanged.
			string RFGuniqueRowName = rowName + blendName + season;

			// As with the other registries, a tag already present returns the existing object and
			// the new arguments are ignored, not merged.
			if (!rfgTagHash.TryGetValue(RFGuniqueRowName, out rfgObj))
			{
				rfgObj = new PimsRFG(rowName, propName, blendName, season, period, 
									nFuelType, nPropId, nInProps, nOutProps, PropNames,OrigPropNames, 
									nCoeff, dCoeff, dLoBounds, dUpBounds, dScale, dOffset, dPropCalc, dIndex);

				rfgTagHash.Add(RFGuniqueRowName, rfgObj);
				rfgTagList.Add(rfgObj);
			}

			return rfgObj;
		} //AddRFG

		/// <summary>
		/// To add the particular tag ABML Correlation to TagCollection
		/// </summary>
		/// <param name="strName">ABML Tags</param>
		/// <returns>PimsABMLCorrelationClass Instance</returns>
		public PimsABMLCorrelation AddABML(string strName)
		{
			PimsABMLCorrelation abmlCorrObj;

			if (!abmlCorrTagHash.TryGetValue(strName, out abmlCorrObj))
			{
				abmlCorrObj = new PimsABMLCorrelation(strName);
				abmlCorrTagHash.Add(strName, abmlCorrObj);
				abmlCorrTagList.Add(abmlCorrObj);
			}

			return abmlCorrObj;
		} //AddABML

		/// <summary>
		/// To add the particular tag ABML Map to TagCollection
		/// </summary>
		/// <param name="strName">ABMLMap Tags</param>
		/// <returns>PimsABMLMapClass Instance</returns>
		public PimsABMLMap AddABMLMap(string strName)
		{
			PimsABMLMap abmlMapObj;

			if (!abmlMapTagHash.TryGetValue(strName, out abmlMapObj))
			{
				abmlMapObj = new PimsABMLMap(strName);
				abmlMapTagHash.Add(strName, abmlMapObj);
				abmlMapTagList.Add(abmlMapObj);
			}

			return abmlMapObj;
		} //AddABMLMap

		/// <summary>
		/// To add the particular tag ABMLOption to TagCollection
		/// </summary>
		/// <param name="strName">ABMLOption Tags</param>
		/// <returns>PimsABMLOption Instance</returns>
		public PimsABMLOption AddABMLOption(string strName)
		{
			PimsABMLOption abmlOptionObj;

			if (!abmlOptionTagHash.TryGetValue(strName, out abmlOptionObj))
			{
				abmlOptionObj = new PimsABMLOption(strName);
				abmlOptionTagHash.Add(strName, abmlOptionObj);
				abmlOptionTagList.Add(abmlOptionObj);
			}

			return abmlOptionObj;
		} //AddABMLOption

		/// <summary>
		/// To add the particular tag Variables to TagCollection
		/// </summary>
		/// <param name="name">Variable Name</param>
		/// <returns>PimsUserEquationVariablesClass Instance</returns>
		public PimsUserEquationVariables AddUserEqnVar(string name,
			string pimsName, 
			string descrp,
			string type,
			bool IsNew,
			bool IsPeriodic,
			double min,
			double max,
			double minProcess,
			double maxProcess,
			double objfn,
			double initial,
			bool IsIndependent,
			bool IsExpanded,
			double value,
			bool IsBlockControlVar,
            bool IsDisplayFlag)
		{
			PimsUserEquationVariables userEqnVarObj;

			if (!userEqnVarsTagHash.TryGetValue(name, out userEqnVarObj))
			{
				userEqnVarObj = new PimsUserEquationVariables(name,
					pimsName,
					descrp,
					type,
					IsNew,
					IsPeriodic,
					min,
					max,
					minProcess,
					maxProcess,
					objfn,
					initial,
					IsIndependent,
					IsExpanded,
					value,
					IsBlockControlVar,
                    IsDisplayFlag);

				userEqnVarsTagHash.Add(name, userEqnVarObj);
				userEqnVarsTagList.Add(userEqnVarObj);
			}

			return userEqnVarObj;
		}  // AddUserEqnVar

		/// <summary>
		/// To add the particular tag Equations to TagCollection
		/// </summary>
		/// <param name="row">Equation Row</param>
		/// <returns>PimsUserEquationsClass Instance</returns>
		public PimsUserEquations AddUserEqn(string row,
			string parentGroup,
			int index,
			bool IsNew,
			bool IsPeriodic,
			bool IsSuppressed,
			string type,
			string rowDescrp,
			string equation,
			double RHS,
			int nVars,
			string[] strVar)
		{
			PimsUserEquations userEqnObj;

			if (!userEqnsTagHash.TryGetValue(row, out userEqnObj))
			{
				userEqnObj = new PimsUserEquations(row,
					parentGroup,
					index,
					IsNew,
					IsPeriodic,
					IsSuppressed,
					type,
					rowDescrp,
					equation,
					RHS,
					nVars,
					strVar);

				userEqnsTagHash.Add(row, userEqnObj);
				userEqnsTagList.Add(userEqnObj);
			}

			return userEqnObj;
		}  // AddUserEqn

		/// <summary>
		/// To add the particular tag Groups to TagCollection
		/// </summary>
		/// <param name="Name">Group Name</param>
		/// <returns>PimsUserEquationsGroupsClass Instance</returns>
		public PimsUserEquationGroups AddUserEqnGrp(string Name,
			string Descrp,
			bool IsSuppressed)
		{
			PimsUserEquationGroups userEqnGrpObj;

			if (!userEqnGrpsTagHash.TryGetValue(Name, out userEqnGrpObj))
			{
				userEqnGrpObj = new PimsUserEquationGroups(Name,
					Descrp,
					IsSuppressed);

				userEqnGrpsTagHash.Add(Name, userEqnGrpObj);
				userEqnGrpsTagList.Add(userEqnGrpObj);
			}

			return userEqnGrpObj;
		} // AddUserEqnGrp

		/// <summary>
		/// To add the particular tag Block to TagCollection
		/// </summary>
		/// <param name="name">Block Name</param>
		/// <returns>PimsExternalModelClass Instance</returns>
		public PimsExternalModelBlocks AddExtModelBlock(string name, string path, int type, bool suppressed)
		{
			PimsExternalModelBlocks extModelBlockObj;

			if (!extModelBlocksTagHash.TryGetValue(name, out extModelBlockObj))
			{
				extModelBlockObj = new PimsExternalModelBlocks(name, path, type, suppressed);

				extModelBlocksTagHash.Add(name, extModelBlockObj);
				extModelBlocksTagList.Add(extModelBlockObj);
			}

			return extModelBlockObj;
		} //AddExtModelBlock

		/// <summary>
		/// To add the particular tag External Model Vars to TagCollection
		/// </summary>
		/// <param name="name">Variable Name</param>
		/// <returns>PimsExternalModelVariablesClass Instance</returns>
		public PimsExternalModelVariables AddExtModelVar(string type,
			string name,
			string pimsName,
			double min,
			double max,
			double objfn,
			double initial,
			bool IsIndependent,
			bool IsFixed,
			bool IsExpanded,
			double value,
			bool DisplayInternalName,
			int index,
			int spec)
		{
			PimsExternalModelVariables extModelVarObj;

			if (!extModelVarsTagHash.TryGetValue(name, out extModelVarObj))
			{
				extModelVarObj = new PimsExternalModelVariables(type,
					name,
					pimsName,
					min,
					max,
					objfn,
					initial,
					IsIndependent,
					IsFixed,
					IsExpanded,
					value,
					DisplayInternalName,
					index,
					spec);

				extModelVarsTagHash.Add(name, extModelVarObj);
				extModelVarsTagList.Add(extModelVarObj);
			}

			return extModelVarObj;
		} //AddExtModelVar


		/// <summary>
		/// To add the particular tag capacity to TagCollection
		/// </summary>
		/// <param name="ccapTag">Capacity Tag</param>
		/// <param name="pTable">Table which inserted this Tag</param>
		/// <returns>PimsCapacityClass Instance</returns>
		public PimsCapacity AddCapacity(string ccapTag, PimsTable pTable)
		{
			PimsCapacity capacityObj;

			// Capacities follow the same pattern as the other tables: create once with the first
			// table's name, then add each further table name once.
			if (!capacityTagHash.TryGetValue(ccapTag, out capacityObj))
			{
				capacityObj = new PimsCapacity(ccapTag);
				if (pTable != null)
				{
					capacityObj.TableReferenceList.Add(pTable.TableName);
				}
				capacityTagHash.Add(ccapTag, capacityObj);
				capacityTagList.Add(capacityObj);
			}
			else if (pTable != null)
			{
				if (!capacityObj.TableReferenceList.Contains(pTable.TableName))
				{
					capacityObj.TableReferenceList.Add(pTable.TableName);
				}
			}

			return capacityObj;
		} //AddCapacity

		/// <summary>
		/// To add the particular tag disabled to TagCollection
		/// </summary>
		/// <param name="disabledTag">Disabled Tag</param>
		public void AddDisableTag(string disabledTag)
		{
			// The disabled-tag hashtable and list are kept in step; duplicates are ignored so the
			// list holds each tag once.
			if (!disabledTagHash.ContainsKey(disabledTag))
			{
				disabledTagHash.Add(disabledTag, disabledTag);
				disabledTagList.Add(disabledTag);
			}
		} //AddDisableTag

		/// <summary>
		/// To add the Offset Tags
		/// </summary>
		/// <param name="oldTag">old offset tag</param>
		/// <param name="newTag">new offset tag</param>
		public void AddABMLOffSetTag(string oldTag, string newTag)
		{
			// Only the first mapping for an old tag is kept; later calls with the same old tag are
			// ignored.
			if (!ABMLOffSetTagHash.ContainsKey(oldTag))
			{
				ABMLOffSetTagHash.Add(oldTag, newTag);
			}
		} //AddABMLOffSetTag

		/// <summary>
		/// To remove the particular tag material from TagCollection
		/// </summary>
		/// <param name="matlTag">Material Tag</param>
		public void RemoveMaterial(string matlTag)
		{
			PimsMaterial matlObj;

			// The object found by tag is also the one removed from the list, so both collections
			// stay in step; an unknown tag does nothing.
			if (materialTagHash.TryGetValue(matlTag, out matlObj))
			{
				materialTagHash.Remove(matlTag);
				materialTagList.Remove(matlObj);
			}
		} //RemoveMaterial

		/// <summary>
		/// Remove the Materials that are groups.
		/// </summary>
		public void RemoveGroupMaterial()
		{
			// Walking backward lets RemoveAt run inside the loop without shifting the indexes
			// still to be visited.
			int maxCount = materialTagList.Count;
			for (int i = maxCount - 1; i >= 0; i--)
			{
				PimsMaterial matlObj = materialTagList[i];
				if (matlObj != null)
				{
					if (matlObj.IsGroup == true)
					{
						// The hash is keyed by the material's Name here, which only matches if
						// Name equals the tag the material was added under.
						materialTagHash.Remove(matlObj.Name);
						materialTagList.RemoveAt(i);
					}
				}
			}
		} //RemoveGroupMaterial


		/// <summary>
		/// To remove the particular tag Quality from TagCollection
		/// </summary>
		/// <param name="qualTag">Quality Tag</param>
		public void RemoveQuality(string qualTag)
		{
			PimsQuality qualityObj;

			if (qualityTagHash.TryGetValue(qualTag, out qualityObj))
			{
				qualityTagHash.Remove(qualTag);
				qualityTagList.Remove(qualityObj);
			}
		} //RemoveQuality

		/// <summary>
		/// To remove the particular index tag Quality from TagCollection
		/// </summary>
		/// <param name="qualIndexTag">Quality Tag</param>
		public void RemoveQualityIndex(string qualIndexTag)
		{
			PimsQualityIndex qualityObj;

			if (qualityIndexTagHash.TryGetValue(qualIndexTag, out qualityObj))
			{
				qualityIndexTagHash.Remove(qualIndexTag);
				qualityIndexTagList.Remove(qualityObj);
			}
		} //RemoveQualityIndex

		/// <summary>
		/// To remove the particular tag period from TagCollection
		/// </summary>
		/// <param name="periodTag">Period Tag</param>
		public void RemovePeriod(string periodTag)
		{
			PimsPeriod periodObj;

			if (PeriodTagHash.TryGetValue(periodTag, out periodObj))
			{
				PeriodTagHash.Remove(periodTag);
				PeriodTagList.Remove(periodObj);
			}
		} //RemovePeriod

		/// <summary>
		/// To remove the particular tag model from TagCollection
		/// </summary>
		/// <param name="modelTag">Model Tag</param>
		public void RemoveModel(string modelTag)
		{
			PimsModel modelObj;

			if (ModelTagHash.TryGetValue(modelTag, out modelObj))
			{
				ModelTagHash.Remove(modelTag);
				ModelTagList.Remove(modelObj);
			}
		} //RemoveModel

		/// <summary>
		/// To remove the particular tag Mode from TagCollection
		/// </summary>
		/// <param name="modeTag">Mode Tag</param>
		public void RemoveMode(string modeTag)
		{
			PimsMode modeObj;

			if (ModeTagHash.TryGetValue(modeTag, out modeObj))
			{
				ModeTagHash.Remove(modeTag);
				ModeTagList.Remove(modeObj);
			}
		} //RemoveMode

		/// <summary>
		/// To remove the particular tag depot from TagCollection
		/// </summary>
		/// <param name="depotTag">Depot Tag</param>
		public void RemoveDepot(string depotTag)
		{
			PimsDepot depotObj;

			if (DepotTagHash.TryGetValue(depotTag, out depotObj))
			{
				DepotTagHash.Remove(depotTag);
				DepotTagList.Remove(depotObj);
			}
		} //RemoveDepot

		/// <summary>
		/// To remove the particular tag market from TagCollection
		/// </summary>
		/// <param name="marketTag">Market Tag</param>
		public void RemoveMarket(string marketTag)
		{
			PimsMarket marketObj;

			if (MarketTagHash.TryGetValue(marketTag, out marketObj))
			{
				MarketTagHash.Remove(marketTag);
				MarketTagList.Remove(marketObj);
			}
		} //RemoveMarket

		/// <summary>
		/// To remove the particular Case from TagCollection
		/// </summary>
		/// <param name="caseNum">Case Number</param>
		public void RemoveCase(int caseNum)
		{
			PimsCase caseObj;

			// Only this collection is changed; the case stays in its model's Cases list, where
			// AddCase also put it.
			if (CaseTagHash.TryGetValue(caseNum, out caseObj))
			{
				CaseTagHash.Remove(caseNum);
				CaseTagList.Remove(caseObj);
			}
		} //RemoveCase

		/// <summary>
		/// To remove the particular tag additive from TagCollection
		/// </summary>
		/// <param name="additiveTag">Additive Tag</param>
		public void RemoveAdditive(string additiveTag)
		{
			PimsAdditive additiveObj;

			if (additiveTagHash.TryGetValue(additiveTag, out additiveObj))
			{
				additiveTagHash.Remove(additiveTag);
				additiveTagList.Remove(additiveObj);
			}
		} //RemoveAdditive

		/// <summary>
		/// To remove the particular tag expert from TagCollection
		/// </summary>
		/// <param name="expertTag">Expert Tag</param>
		public void RemoveExpert(string expertTag)
		{
			PimsExpert expertObj;

			if (expertTagHash.TryGetValue(expertTag, out expertObj))
			{
				expertTagHash.Remove(expertTag);
				expertTagList.Remove(expertObj);
			}
		} //RemoveExpert

		/// <summary>
		/// To remove the particular tag CrudeUnit from TagCollection
		/// </summary>
		/// <param name="crudeUnitTag">Crude Unit Tag</param>
		public void RemoveCrudeUnit(string crudeUnitTag)
		{
			PimsCrudeUnit crudeUnitObj;

			if (crudeUnitTagHash.TryGetValue(crudeUnitTag, out crudeUnitObj))
			{
				crudeUnitTagHash.Remove(crudeUnitTag);
				crudeUnitTagList.Remove(crudeUnitObj);
			}
		} //RemoveCrudeUnit

		/// <summary>
		/// To remove the particular tag altMatTag from TagCollection
		/// </summary>
		/// <param name="altMatTag">Tag</param>
		public void RemoveAltMatTag(string altMatTag)
		{
			PimsAltTag altMatTagObj;

			if (altMatTagHash.TryGetValue(altMatTag, out altMatTagObj))
			{
				altMatTagHash.Remove(altMatTag);
				altMatTagList.Remove(altMatTagObj);
			}
		} //RemoveAltMatTag

		/// <summary>
		/// To remove the particular tag AltCrdTag from TagCollection
		/// </summary>
		/// <param name="altCrdTag">AltCrdTag Tag</param>
		public void RemoveAltCrdTag(string altCrdTag)
		{
			PimsAltCrdTag altCrdTagObj;

			if (altCrdTagHash.TryGetValue(altCrdTag, out altCrdTagObj))
			{
				altCrdTagHash.Remove(altCrdTag);
				altCrdTagList.Remove(altCrdTagObj);
			}
		} //RemoveAltCrdTag

		/// <summary>
		/// To remove the particular tag AltUtlTag from TagCollection
		/// </summary>
		/// <param name="altUtlTag">Tag</param>
		public void RemoveAltUtlTag(string altUtlTag)
		{
			PimsAltUTag altUtlTagObj;

			if (altUtlTagHash.TryGetValue(altUtlTag, out altUtlTagObj))
			{
				altUtlTagHash.Remove(altUtlTag);
				altUtlTagList.Remove(altUtlTagObj);
			}
		} //RemoveAltUtlTag

		/// <summary>
		/// To remove the particular tag group from TagCollection
		/// </summary>
		/// <param name="groupTag">Group Tag</param>
		public void RemoveGroup(string groupTag)
		{
			PimsGroup groupObj;

			if (groupTagHash.TryGetValue(groupTag, out groupObj))
			{
				groupTagHash.Remove(groupTag);
				groupTagList.Remove(groupObj);
			}
		} //RemoveGroup

		/// <summary>
		/// To remove the particular tag recursion from TagCollection
		/// </summary>
		/// <param name="recursionTag">Recursion Tag</param>
		public void RemoveRecursion(string recursionTag)
		{
			PimsRecursion recursionObj;

			if (recursionTagHash.TryGetValue(recursionTag, out recursionObj))
			{
				recursionTagHash.Remove(recursionTag);
				recursionTagList.Remove(recursionObj);
			}
		} //RemoveRecursion

		/// <summary>
		/// To remove the particular tag capacity from TagCollection
		/// </summary>
		/// <param name="ccapTag">Capacity Tag</param>
		public void RemoveCapacity(string ccapTag)
		{
			PimsCapacity capacityObj;

			if (capacityTagHash.TryGetValue(ccapTag, out capacityObj))
			{
				capacityTagHash.Remove(ccapTag);
				capacityTagList.Remove(capacityObj);
			}
		} //RemoveCapacity

		/// <summary>
		/// To remove the particular tag utility fromTagCollection
		/// </summary>
		/// <param name="utilTag">Utility tag that need to remove</param>
		public void RemoveUtility(string utilTag)
		{
			PimsUtility utilityObj;

			if (utilityTagHash.TryGetValue(utilTag, out utilityObj))
			{
				utilityTagHash.Remove(utilTag);
				utilityTagList.Remove(utilityObj);
			}
		}
	} // PimsTagCollections
} // Belnelia.SupplyChain.PIMS.PimsModelData
