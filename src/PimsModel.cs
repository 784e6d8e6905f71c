/*
 * Holds one planning model's state: its settings, working and original table collections, submodel
 * tables, cases, tag lists and solver-side case collections, and restores that state between runs.
 * Every constructor builds the table, submodel and key-table objects and then calls Initialize,
 * which creates the remaining lists and resets the halt flags. LoadTable moves any TEXT column to
 * position 1, then merges incoming rows into an existing table of the same name. GetTable resolves
 * a name against the current case of MainModel before falling back to the model's own tables.
 * RestoreModel clears run-time state, rebuilds working tables and cases from their originals, and
 * destroys the per-case XLP collections, repeating the table and case restore for each submodel of
 * a global model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Belnelia.SupplyChain.PIMS.ManagedLIB;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData;
using Belnelia.SupplyChain.PIMS.PimsModelData.Collections;
using BelneLia.Psc.PimsModelContainer;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// PimsModel
    /// </summary>
    [Serializable]
    public partial class PimsModel : PimsGlobalObject
    {
        #region Members
        // String members.
        private string m_ModelName = "NONAME";
        /// <summary>
        /// OpenLogFiles joins this directly to m_ModelName with no separator, so it must end in its
        /// own directory separator, or be empty for a path relative to the working directory.
        /// </summary>
        private string m_FullModelPath = "";

        // Model class members.
        private PimsModelType m_ModelType;
        /// <summary>
        /// Only the parameterless constructor sets the model type and creates these settings
        /// objects, m_DbInfoInput and m_ProgSettings. The tag-based constructors leave them null
        /// until the property setters assign them, and FixBal, ImproveLocal and SmallestNzPCC read
        /// m_Settings directly.
        /// </summary>
        private PimsModelSettings m_Settings;
        private PimsModelSettings m_OrigSettings;
        private PimsDbInfoInputDatabase m_DbInfoInput;
        private PimsProgramSettings m_ProgSettings;
        /// <summary>
        /// Working tables for the current run. LoadTable merges into this collection, and
        /// RestoreTables refills it with replicas of m_TablesOriginal.
        /// </summary>
        private PimsTableCollection m_Tables;
        /// <summary>
        /// Holds the submodel-type tables of m_Tables. LoadTable adds to both collections, while
        /// RestoreTables empties this one and rebuilds it through ProcessSubmodels(true).
        /// </summary>
        private PimsSubmodelCollection m_Submodels;

        // Utility and supporting members.
        private Const m_keyTable;
        /// <summary>
        /// Emptied by CleanUp, and exposed read-only through FreeColumns.
        /// </summary>
        private ArrayList m_FreeColumns;

        /// <summary>
        /// The two trust-region lists and the gravity-row list are emptied by CleanUp, which also
        /// resets TR_ExcludeAll and TR_Overwrite to false.
        /// </summary>
        private ArrayList m_TrustRegionInclude;
        private ArrayList m_TrustRegionExclude;
        private ArrayList m_ExcludeGravityRows;

        // Actives
        private ArrayList m_NewInternalTables;
        private ArrayList m_LoadedTables;

        // Flags.
        private bool m_ReportModel = true;
        private bool bIsGoable = true;
        private bool m_ExcludeAll = false;
        private bool m_TrustRegionOverwrite = false;
        private bool m_DoValidationReport = false;
        private bool m_ShowValidationReport = false;
        private bool m_DoMatrixCompare = false;
        /// <summary>
        /// When nonzero, GetTable falls back to Tags.Cases(CaseModel) if MainModel has no case with
        /// the requested number.
        /// </summary>
        private int m_nCaseModel = 0;

        // External classes and collections.
        protected PimsModel m_MainModel = null;

        private bool ifDistillation = false;
        private bool ifBlending = false;
        private bool ifAlternate;

        private bool isValidated = false;

        /// <summary>
        /// Emptied by CleanUp at the start of each restore.
        /// </summary>
        public List<Tuple<string, int, double>> m_lWgtVolConverted = new List<Tuple<string, int, double>>();
        public string ValidationReportName = "Validation";

        // Periodicity members
        protected bool periodsActive = false;
        protected PimsPeriod periodContext = null;

        // Files and streams.
        private bool reloadCaseTable = false;
        /// <summary>
        /// Created together by OpenLogFiles and closed together by CloseLogFiles; the writer is
        /// closed before the stream under it.
        /// </summary>
        private FileStream logStrmFile;
        private StreamWriter logStrm;

        // SCD and Optimization library members.
        private PimsSCDModel scdModel;
        public Belnelia.SupplyChain.PIMS.ManagedXLP.XLPManager pXLP = null;
        public List<XLPEquation> ObjEqns = null;
        public List<XLPVariable> TempboundVars;
        public List<CompSet> ComplementSets;
        public ArrayList sxArray;
        private DataTable m_modelNonDefSetting;
        public ConnectToLib pLib = null;
        /// <summary>
        /// Created empty in Initialize and cleared by CleanUp. m_CurveVars follows the same life
        /// cycle.
        /// </summary>
        public List<XLPEquation> m_CurveEqns = null;


        private List<XLPVariable> m_CurveVars = null;

        //
        private PimsCaseCollection m_Cases;
        /// <summary>
        /// GetTable(name) reads MainModel's m_CurrentCase rather than this field, so for a submodel
        /// the case context comes from the main model.
        /// </summary>
        public int m_CurrentCase = 0;
        public List<int> m_SelectedCases = null;

        // The collection of cases for this run.
        public int m_nSolution = 0;
        /// <summary>
        /// Keyed by case number. RestoreModel creates the dictionary if it is null, destroys every
        /// collection in it, then empties it.
        /// </summary>
        public Dictionary<int, XLPCaseCollection> caseCollections;

        // The error and halt execution flags.
        public bool m_bErrorGenerate = false;       // Bad case "Finishing"
        public bool m_bHaltExecution = false;

        // The list of tables as entered in the MPS file.
        private PimsTableCollection m_TablesOriginal = null;

        // Off-Diagonal Dictionary
        private Dictionary<string, double> m_CEtoProp = null;

        // Row Scaling Dictionary
        private Dictionary<string, double> m_RowScaling = null;

        // Constraint Table References
        private Dictionary<string, RowTableReference> m_RowTableReferences = null;

        private bool m_bExceptionThrown = false;

        // MIQP
        public char[] usePoolChar = new char[4] { 'F', 'F', 'F', 'F' };

        public bool m_bExternalModels = false;
        public bool m_WarnLstCreated = false;

        //
        private Dictionary<String, String> m_crudeAliases = null;
        /// <summary>
        /// A fixed en-US culture, independent of the culture of the running thread.
        /// </summary>
        public CultureInfo englishCulture = new CultureInfo("en-US");

        public System.Collections.ArrayList tableModified = new System.Collections.ArrayList();
        /// <summary>
        /// CleanUp empties this list and the next two, but leaves tableModified untouched.
        /// </summary>
        public System.Collections.ArrayList disableTagList = new System.Collections.ArrayList();
        public System.Collections.ArrayList disableSubmodList = new System.Collections.ArrayList();
        public System.Collections.ArrayList transferAddRecurse = new System.Collections.ArrayList();

        // Opt Basis Save settings
        public int iSCDModelOption = 0;
        public BelneLia.Psc.PimsModelContainer.User User;

        public bool ApplyPenaltyBreakers;

        /// <summary>
        /// CleanUp does not empty these marginal and penalty lists, so their contents outlive a
        /// RestoreModel call.
        /// </summary>
        public List<string> CAPSExceedingMarginal = new List<string>();
        public List<string> PROCLIMExceedingMarginal = new List<string>();
        public List<string> PURCSELLExceedingMarginal = new List<string>();
        public List<string> BLENDExceedingMarginal = new List<string>();
        public List<string> BlendSpecPenalties = new List<string>();

        /// <summary>
        /// CleanUp empties each of these six lists, and the two hybrid lists below.
        /// </summary>
        public List<string> m_1crude_1pool = new List<string>();
        public List<string> m_1crude_1pool_Aa = new List<string>();
        public List<string> m_1crude_1pool_Pp = new List<string>();
        public List<string> m_1crude_1pool_Pa = new List<string>();
        public List<string> m_1crude_1pool_Cut = new List<string>();
        public List<string> m_1crude_1pool_Rprp = new List<string>();

        public List<string> HybridQualities = new List<string>();
        public List<string> HybridQualMaterials = new List<string>();

        public string strCurrentSheet = "";
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public PimsModel(string modelTag)
           : base(modelTag)
        {
            // Dynamic collections.
            m_Tables = new PimsTableCollection();
            m_Submodels = new PimsSubmodelCollection();
            m_keyTable = new Const();

            // Initialize runs last in every constructor and leaves m_Tables, m_Submodels and
            // m_keyTable as the constructor built them.
            Initialize();
        }

        public PimsModel()
           : base("")
        {
            // This constructor passes an empty tag and is the only one that sets the type to PIMS
            // and creates the settings objects. It also hands m_Settings to the tag collection;
            // the Settings setter does not update m_Tags.PimsSettings, so the tags keep this first
            // instance.
            m_ModelType = PimsModelType.PIMS;
            m_Settings = new PimsModelSettings();
            m_OrigSettings = new PimsModelSettings();
            m_DbInfoInput = new PimsDbInfoInputDatabase();
            m_ProgSettings = new PimsProgramSettings();

            // Dynamic collections.
            m_Tables = new PimsTableCollection();
            m_Submodels = new PimsSubmodelCollection();
            m_keyTable = new Const();

            // Tag collections
            m_Tags.PimsSettings = m_Settings;

            Initialize();
        }

        public PimsModel(string modelTag, string modelName)
           : base(modelTag)
        {
            // The model type here keeps the enum's default value, and the settings objects stay
            // null.
            m_ModelName = modelName;

            // Dynamic collections.
            m_Tables = new PimsTableCollection();
            m_Submodels = new PimsSubmodelCollection();
            m_keyTable = new Const();

            Initialize();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Creates the utility lists, the curve lists, the case collection, the original-table
        /// collection and the row-reference dictionary, and resets the run flags. Calling it again
        /// replaces these collections with new empty ones.
        /// </summary>
        private void Initialize()
        {
            // Initialize all utility members.
            m_FreeColumns = new ArrayList();
            m_TrustRegionInclude = new ArrayList();
            m_TrustRegionExclude = new ArrayList();
            m_ExcludeGravityRows = new ArrayList();
            m_NewInternalTables = new ArrayList();
            m_LoadedTables = new ArrayList();

            // Initialize all flags.
            m_DoValidationReport = false;

            // Start up the collections.
            m_CurveEqns = new List<XLPEquation>();
            m_CurveVars = new List<XLPVariable>();
            m_Cases = new PimsCaseCollection();

            // Start up the collections.
            m_TablesOriginal = new PimsTableCollection();
            m_RowTableReferences = new Dictionary<string, RowTableReference>();

            // Halts
            m_bErrorGenerate = false;
            m_bHaltExecution = false;

            bIsGoable = true;

            m_bExceptionThrown = false;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Null until assigned. GetTable and IsPeriodic dereference it, so it must be set before
        /// either is used.
        /// </summary>
        public PimsModel MainModel
        {
            get
            {
                return m_MainModel;
            }
            set
            {
                m_MainModel = value;
            }
        }

        // Singular cases collection and navigation.
        public PimsCaseCollection Cases
        {
            get
            {
                return m_Cases;
            }
        }

        public int CurrentCase
        {
            get
            {
                return m_CurrentCase;
            }
            set
            {
                m_CurrentCase = value;
            }
        }

        public PimsSCDModel SCDModel
        {
            get
            {
                return scdModel;
            }
        }
        #endregion

        #region Restore Model
        /// <summary>
        /// Empties run-time lists and calls Clear on every capacity, group, material, utility and
        /// recursion tag, then recurses into each model in ModelTagList. Tables, cases and
        /// qualities are left alone; RestoreModel handles them separately.
        /// </summary>
        public void CleanUp()
        {
            if (ObjEqns != null)
                ObjEqns.Clear();

            if (m_CurveEqns != null)
                m_CurveEqns.Clear();

            if (m_lWgtVolConverted != null)
                m_lWgtVolConverted.Clear();

            foreach (PimsCapacity cap in Tags.CapacityList)
            {
                cap.Clear();
            }

            foreach (PimsGroup curGroup in Tags.GroupTagList)
            {
                curGroup.Clear();
            }

            foreach (PimsMaterial matl in Tags.MaterialList)
            {
                matl.Clear();
            }

            // Utility nodes
            foreach (PimsUtility utility in Tags.UtilityList)
            {
                utility.Clear();
            }

            if (TempboundVars != null)
                TempboundVars.Clear();

            if (m_CurveVars != null)
                m_CurveVars.Clear();

            if (ComplementSets != null)
                ComplementSets.Clear();

            foreach (PimsRecursion recur in Tags.RecursionTagList)
            {
                recur.Clear();
            }

            // Each submodel's CleanUp also walks its own ModelTagList, so the clear reaches every
            // nested level.
            foreach (PimsModel subModel in Tags.ModelTagList)
                subModel.CleanUp();

            if (FreeColumns.Count > 0)
                FreeColumns.Clear();

            // m_crudeAliases is never created in this class, so the null check is needed before
            // clearing it.
            if (m_crudeAliases != null && m_crudeAliases.Count > 0)
                m_crudeAliases.Clear();

            if (TR_Exclude.Count > 0)
                TR_Exclude.Clear();
            if (TR_Include.Count > 0)
                TR_Include.Clear();
            if (ExcludeGravityRows.Count > 0)
                ExcludeGravityRows.Clear();
            TR_ExcludeAll = false;
            TR_Overwrite = false;

            if (disableTagList.Count > 0) disableTagList.Clear();
            if (disableSubmodList.Count > 0) disableSubmodList.Clear();
            if (transferAddRecurse.Count > 0) transferAddRecurse.Clear();

            if (m_1crude_1pool.Count > 0) m_1crude_1pool.Clear();
            if (m_1crude_1pool_Aa.Count > 0) m_1crude_1pool_Aa.Clear();
            if (m_1crude_1pool_Pp.Count > 0) m_1crude_1pool_Pp.Clear();
            if (m_1crude_1pool_Pa.Count > 0) m_1crude_1pool_Pa.Clear();
            if (m_1crude_1pool_Cut.Count > 0) m_1crude_1pool_Cut.Clear();
            if (m_1crude_1pool_Rprp.Count > 0) m_1crude_1pool_Rprp.Clear();

            if (HybridQualities.Count > 0) HybridQualities.Clear();
            if (HybridQualMaterials.Count > 0) HybridQualMaterials.Clear();
        }

        /// <summary>
        /// The steps run in order: clear run-time state and tags, reset the halt flags, rebuild
        /// tables and then cases from their originals, drop internal tables, clear qualities, and
        /// destroy the solver case collections. A global model then repeats the table and case
        /// steps on each submodel.
        /// </summary>
        public void RestoreModel()
        {
            // CleanUp walks Tags' capacity, group, material, utility, recursion and model lists,
            // so it runs before Tags.Clear.
            CleanUp();
            Tags.Clear();
            m_bErrorGenerate = false;
            m_bHaltExecution = false;

            RestoreTables();
            RestoreCases();

            NewInternalTables.Clear();

            // Qualities are cleared after tables and cases are restored, which CleanUp does not
            // do.
            foreach (PimsQuality qly in Tags.QualityList)
            {
                qly.Clear();
            }

            // On the first restore no case collections exist yet. An empty dictionary lets the
            // loop below run without a null check.
            if (caseCollections == null)
                caseCollections = new Dictionary<int, XLPCaseCollection>();

            foreach (int collectionCaseNumber in caseCollections.Keys)
            {
                XLPCaseCollection collection = caseCollections[collectionCaseNumber];

                // Only XLP objects whose native pointer is nonzero are destroyed. This skips
                // objects that were never created or were already released, and the collection
                // itself is destroyed afterwards in either case.
                if (collection.BaseXLP != null && collection.BaseXLP.Ptr != System.IntPtr.Zero)
                    collection.BaseXLP.DestroyXLP();

                if (collection.LinearXLP != null && collection.LinearXLP.Ptr != System.IntPtr.Zero)
                    collection.LinearXLP.DestroyXLP();

                collection.DestroyCollection();
            }

            // Entries are removed only after enumeration ends, because a Dictionary cannot be
            // modified inside its own foreach.
            caseCollections.Clear();

            // For MPIMS and XPIMS models each submodel gets the same cleanup, tag clear, flag
            // reset, table and case restore and quality clear, but has no case collections of its
            // own to destroy here.
            if (IsGlobal)
            {
                foreach (PimsModel subModel in Tags.ModelTagList)
                {
                    subModel.CleanUp();
                    subModel.Tags.Clear();
                    subModel.m_bErrorGenerate = false;
                    subModel.m_bHaltExecution = false;

                    subModel.RestoreTables();
                    subModel.RestoreCases();

                    subModel.NewInternalTables.Clear();

                    foreach (PimsQuality qly in subModel.Tags.QualityList)
                    {
                        qly.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Restores the Table Content and Submodel List.
        /// </summary>
        public void RestoreTables()
        {
            // Each original table is replicated under its own name, so edits made during a run
            // touch only the working copies and OriginalTables stays intact for the next restore.
            Tables.Clear();

            foreach (PimsTable tbl in OriginalTables)
            {
                Tables.Add(tbl.ReplicateTable(tbl.TableName));
            }

            // Submodels is emptied and rebuilt only after Tables holds the fresh replicas.
            Submodels.Clear();
            ProcessSubmodels(true);
        }

        public void RestoreCases()
        {
            // Restores every case in this model's own case collection.
            foreach (PimsCase pCase in Cases)
                RestoreCase(pCase);
        }

        public void RestoreCase(PimsCase pCase)
        {
            // The case's cache is dropped before its tables are replaced, so later lookups see the
            // restored data.
            pCase.ClearCache();
            pCase.Tables.Clear();

            // Working case tables become fresh replicas of the case's OriginalTables, each keeping
            // its table name.
            foreach (ModifiedTables tbl in pCase.OriginalTables)
            {
                ModifiedTables newTbl = new ModifiedTables();
                newTbl.TableName = tbl.TableName;
                newTbl.Table = tbl.Table.ReplicateTable(tbl.TableName);
                pCase.Tables.Add(newTbl);
            }

            pCase.ModelCases.Clear();

            // Each original model case is rebuilt with the same ModelCaseNumber and replicated
            // ModelTables. It points at the same Model object rather than a copy.
            foreach (PimsModelCase modelCase in pCase.OriginalModelCases)
            {
                PimsModelCase newMCase = new PimsModelCase(modelCase.Model);
                newMCase.ModelCaseNumber = modelCase.ModelCaseNumber;
                foreach (ModifiedTables tbl in modelCase.ModelTables)
                {
                    ModifiedTables newTbl = new ModifiedTables();
                    newTbl.TableName = tbl.TableName;
                    newTbl.Table = tbl.Table.ReplicateTable(tbl.TableName);
                    newMCase.ModelTables.Add(newTbl);
                }
                pCase.ModelCases.Add(newMCase);
            }
        }

        /// <summary>
        /// Restore case regularization status if switched back from previous case
        /// </summary>
        /// <param name="nLastCase"> last case case number </param>
        /// <param name="pCase"> current case case number </param>
        public void FixTags(int nLastCase, PimsCase pCase)
        {
            // If the last case was already created and regularized.
            if (nLastCase > 0 && nLastCase != pCase.CaseNumber)
            {
                // Tags are rebuilt only when a previous case exists and differs from the new one.
                // For example, moving from case 3 to case 5 rebuilds them, while a last case of 0,
                // or of 5 again, changes nothing.
                ClearTags();
                AddTags();

                PimsCase lastCase = Tags.Cases(nLastCase);
                // The quality purge applies only when the last case was not Expert and swing-cut
                // gradients were on in that case's model or its main model.
                if (!lastCase.Expert)
                {
                    // if last case wasn't Expert
                    if (lastCase.PimsModel.Settings.SwingCutGradientsOn || lastCase.PimsModel.MainModel.Settings.SwingCutGradientsOn)
                    {
                        // Matches are collected first and removed afterwards, so Tags.QualityList
                        // is not changed while it is being enumerated.
                        List<PimsQuality> removList = new List<PimsQuality>();

                        // Only qualities referenced by ASSAYLIB alone are removed. A quality whose
                        // references are exactly {"ASSAYLIB"} goes, while one that also appears in
                        // another table stays.
                        foreach (PimsQuality qual in Tags.QualityList)
                            if (qual.TableReferenceList.Count == 1 && qual.TableReferenceList.Contains("ASSAYLIB"))
                                removList.Add(qual);

                        if (removList.Count > 0)
                        {
                            foreach (PimsQuality qual in removList)
                                Tags.RemoveQuality(qual.Name);
                        }
                        removList.Clear();
                    }
                }
            }
        }
        #endregion Restore Model

        #region Global Properties

        public bool ReportModel
        {
            get
            {
                return m_ReportModel;
            }
            set
            {
                m_ReportModel = value;
            }
        }

        public bool IsValidated
        {
            get
            {
                return isValidated;
            }
            set
            {
                isValidated = value;
            }
        }

        public int CaseModel
        {
            get
            {
                return m_nCaseModel;
            }
            set
            {
                m_nCaseModel = value;
            }
        }

        public bool DoValidationReport
        {
            get { return m_DoValidationReport; }
            set { m_DoValidationReport = value; }
        }
        public bool ShowValidationReport
        {
            get { return m_ShowValidationReport; }
            set { m_ShowValidationReport = value; }
        }

        public bool DoMatrixCompare
        {
            get { return m_DoMatrixCompare; }
            set { m_DoMatrixCompare = value; }
        }

        public bool OpenLogFiles()
        {
            // CloseLogFiles also recurses into every submodel, so opening this model's log closes
            // the submodels' logs as well.
            CloseLogFiles();

            // With path "C:\Models\" and name "REFINERY" this gives "C:\Models\REFINERY.mglog".
            string logFile = m_FullModelPath + m_ModelName + ".mglog";

            // FileMode.Create truncates an existing log of the same name. Any I/O exception
            // propagates, so the method returns true only when both objects were created.
            logStrmFile = new FileStream(logFile, FileMode.Create);
            logStrm = new StreamWriter(logStrmFile);

            return true;
        }

        public bool CloseLogFiles()
        {
            // Both objects are closed when the writer exists. The fields keep their references
            // afterwards, and the call is repeated for every model in ModelTagList.
            if (logStrm != null)
            {
                logStrm.Close();
                logStrmFile.Close();
            }

            foreach (PimsModel mdl in Tags.ModelTagList)
            {
                mdl.CloseLogFiles();
            }

            return true;
        }

        public bool ReloadCaseTable
        {
            get
            {
                return reloadCaseTable;
            }
            set
            {
                reloadCaseTable = value;
            }
        }

        /// <summary>
        /// Name of the model.
        /// </summary>
        public string ModelName
        {
            get
            {
                return m_ModelName;
            }
            set
            {
                m_ModelName = value;
            }
        }

        /// <summary>
        /// Full path to the model.
        /// </summary>
        public string FullModelPath
        {
            get
            {
                return m_FullModelPath;
            }
            set
            {
                m_FullModelPath = value;
            }
        }

        /// <summary>
        /// Returns the global type of the model.
        /// </summary>
        public PimsModelType ModelType
        {
            get
            {
                return m_ModelType;
            }
            set
            {
                m_ModelType = value;
            }
        }

        /// <summary>
        /// Settings for the model.
        /// </summary>
        public PimsModelSettings Settings
        {
            get
            {
                return m_Settings;
            }
            set
            {
                m_Settings = value;
            }
        }

        public PimsModelSettings OrigSettings
        {
            get
            {
                return m_OrigSettings;
            }
            set
            {
                m_OrigSettings = value;
            }
        }

        /// <summary>
        /// Retrieves the database interface settings for the model.
        /// </summary>
        public PimsDbInfoInputDatabase DbInfoInput
        {
            get
            {
                return m_DbInfoInput;
            }
            set
            {
                m_DbInfoInput = value;
            }
        }

        /// <summary>
        /// Retrieves the program-level settings for the model
        /// </summary>
        public PimsProgramSettings ProgramSettings
        {
            get
            {
                return m_ProgSettings;
            }
            set
            {
                m_ProgSettings = value;
            }
        }

        /// <summary>
        /// Returns the colletion of tables, in string structured ("Array") form, that is associated with the model.
        /// This collection includes all model file tables as well as the multiple layers of additional case tables.
        /// When a table is created during model generation it will be located in this particular collection.
        /// </summary>
        public PimsTableCollection Tables
        {
            get
            {
                return m_Tables;
            }
            set
            {
                m_Tables = value;
            }
        }

        /// <summary>
        /// Collection of submodel tables associated with the model.
        /// </summary>
        public PimsSubmodelCollection Submodels
        {
            get
            {
                return m_Submodels;
            }
            set
            {
                m_Submodels = value;
            }
        }

        /// <summary>
        /// A string array list of all columns that are identified as free.
        /// This include columns from tables that are free as a result of additional table settings, or are free by default from the Submodel indicators.
        /// </summary>
        public ArrayList FreeColumns
        {
            get
            {
                return m_FreeColumns;
            }
        }

        public ArrayList ExcludeGravityRows
        {
            get
            {
                return m_ExcludeGravityRows;
            }
        }

        #endregion

        #region Run-Time Global Properties.
        public ArrayList NewInternalTables
        {
            get
            {
                return m_NewInternalTables;
            }
        }

        public ArrayList LoadedTables
        {
            get
            {
                return m_LoadedTables;
            }
        }

        public PimsTableCollection OriginalTables
        {
            get
            {
                return m_TablesOriginal;
            }
            set { m_TablesOriginal = value; }
        }

        public Dictionary<string, double> CETOPROP
        {
           get { return m_CEtoProp; }
           set { m_CEtoProp = value; }
        }

        public Dictionary<string, double> ROWSCALING
        {
            get { return m_RowScaling; }
            set { m_RowScaling = value; }
        }

        public Dictionary<string, RowTableReference> RowTableReferences
        {
            get { return m_RowTableReferences; }
        }

        public void AddRowTableReference(string rowName, string tableName)
        {
            RowTableReference rr;
            if (!m_RowTableReferences.TryGetValue(rowName, out rr))
            {
                rr = new RowTableReference(rowName);
                m_RowTableReferences.Add(rowName, rr);
            }
            if (!rr.ReferenceTableNames.Contains(tableName))
                rr.ReferenceTableNames.Add(tableName);
        }

        public ArrayList TR_Include
        {
            get
            {
                return m_TrustRegionInclude;
            }
        }

        public ArrayList TR_Exclude
        {
            get
            {
                return m_TrustRegionExclude;
            }
        }

        public bool TR_ExcludeAll
        {
            get
            {
                return m_ExcludeAll;
            }
            set
            {
                m_ExcludeAll = value;
            }
        }

        public bool TR_Overwrite
        {
            get
            {
                return m_TrustRegionOverwrite;
            }
            set
            {
                m_TrustRegionOverwrite = value;
            }
        }


        public bool IsGlobal
        {
            get
            {
                // Derived from ModelType on each read: true only for MPIMS and XPIMS.
                return (ModelType == PimsModelType.MPIMS || ModelType == PimsModelType.XPIMS);
            }
        }

        public bool IsPeriodic
        {
            get
            {
                // True when this model is PPIMS or its main model is XPIMS, so MainModel must be
                // set even for a model whose own type is PPIMS.
                return (ModelType == PimsModelType.PPIMS || MainModel.ModelType == PimsModelType.XPIMS);
            }
        }

        public bool PeriodsActive
        {
            get { return periodsActive; }
            set { periodsActive = value; }
        }
        public PimsPeriod PeriodContext
        {
            get { return periodContext; }
            set
            {
                periodContext = value;
            }
        }

        public bool IfDistillation
        {
            get { return ifDistillation; }
            set { ifDistillation = value; }
        }

        public bool IfBlending
        {
            get { return ifBlending; }
            set { ifBlending = value; }
        }

        /// <summary>
        /// Returns SetCaseBalance setting.
        /// </summary>
        public bool FixBal
        {
            get
            {
                // Reads and writes go straight through to m_Settings.FIXBAL, so they need
                // m_Settings to be non-null.
                return m_Settings.FIXBAL;
            }
            set
            {
                m_Settings.FIXBAL = value;
            }
        }

        /// <summary>
        /// Returns SetImproveLocal setting.
        /// </summary>
        public bool ImproveLocal
        {
            get
            {
                return m_Settings.IMPROVELOCAL;
            }
            set
            {
                m_Settings.IMPROVELOCAL = value;
            }
        }

        public bool UseTempBounds
        {
            get
            {
                // Fixed at true; no setting affects it.
                return true;
            }
        }

        public double SmallestNzPCC
        {
            get
            {
                // A stored value of 0.0 is replaced by 1e-08 only when global-optimality proving
                // and MS are both on and MS_RandomVar is not 1. For example, 0.0 with MS_RandomVar
                // 2 reads as 1e-08, while 0.0 with MS_RandomVar 1 reads as 0.0. The setter stores
                // the raw value, so a read can differ from what was written.
                if (m_Settings.SMALLESTNZPCC == 0.0 && Settings.GO_ProveGlobalOptimalityOn && Settings.MS_On && Settings.MS_RandomVar != 1)
                {
                    return 1e-08;
                }

                return m_Settings.SMALLESTNZPCC;
            }
            set
            {
                m_Settings.SMALLESTNZPCC = value;
            }
        }

        public bool IfAlternate
        {
            get { return ifAlternate; }
            set { ifAlternate = value; }
        }
        #endregion

        #region Key Table
        public Const KeyTable
        {
            get
            {
                return m_keyTable;
            }
            set
            {
                m_keyTable = value;
            }
        }

        public Dictionary<int, string> Keys
        {
            get
            {
                // Returns the dictionary of whichever Const object is currently assigned through
                // KeyTable.
                return m_keyTable.KeysTable;
            }
        }
        #endregion

        #region Table Methods
        /// <summary>
        /// Looks the name up case-aware through GetTable and returns null when nothing is found. A
        /// plain table is wrapped in a new PimsTableSubmodel built from its data array, with both
        /// Replace flags copied; that wrapper is not added to Tables or Submodels. SetAttributes
        /// runs on the result either way.
        /// </summary>
        public PimsTableSubmodel GetSubmodelTable(string name)
        {
            PimsTableSubmodel st = null;
            PimsTable table = GetTable(name);

            if (table != null)
            {
                if (!(table is PimsTableSubmodel))
                {
                    st = new PimsTableSubmodel(this, table.TableName, table.GetDataArray());
                    st.Replace = table.Replace;
                    st.ReplaceAll = table.ReplaceAll;
                }
                else
                    st = (PimsTableSubmodel)table;

                st.SetAttributes();
            }

            return st;
        }

        public PimsTable GetTable(string name)
        {
            // The case number always comes from MainModel, so this overload needs MainModel set.
            return GetTable(name, MainModel.m_CurrentCase);
        }

        public PimsTable GetTable(string name, int CaseNumber)
        {
            // Resolution order: MainModel's case with this number, then the case given by
            // CaseModel, then this model's own table, otherwise null. For example, if case 2
            // exists, GetTableCase(this, name, true) answers; if it does not and CaseModel is 4,
            // case 4 answers.
            PimsCase altCase = MainModel.m_Cases.GetCaseByNumber(CaseNumber);

            if (altCase == null && CaseModel > 0)
            {
                altCase = Tags.Cases(CaseModel);
            }

            if (altCase == null && m_Tables.Contains(name))
            {
                return m_Tables[name];
            }
            else if (altCase == null)
            {
                return null;
            }

            return altCase.GetTableCase(this, name, true);
        }

        public PimsTable GetCreateTable(string name)
        {
            // Only this model's own tables are searched, without case resolution. A missing name
            // gets a new table from the factory with null data, which is added to Tables.
            if (m_Tables.Contains(name))
                return m_Tables[name];

            PimsTable table = PimsTableFactory.CreatePimsTable(this, name, null);
            Tables.Add(table);
            return table;
        }

        /// <summary>
        /// Retrieves the specified submodel.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public PimsTableSubmodel GetSubmodel(string name)
        {
            // Searches only m_Submodels, with no case lookup, and returns null for an unknown
            // name.
            if (m_Submodels.Contains(name))
            {
                return m_Submodels[name];
            }
            return null;
        }

        public void LoadTable(string name, System.Array data)
        {
            // Any TEXT column is moved to index 1 before the factory builds the table from the
            // array.
            SwapTextColumn(ref data);

            PimsTable origTable = Tables[name];
            PimsTable newTable = PimsTableFactory.CreatePimsTable(this, name, data);

            if (origTable != null)
            {
                // Have to test the horiontal orientation of the data add.
                PimsTableRow origRow;
                foreach (PimsTableRow row in newTable.Rows)
                {
                    // Merging keeps existing data. For each incoming row, AddRow supplies the row
                    // to write into, AddColumn supplies each column, and an incoming value is
                    // copied only into a cell that still holds 1e+30. For example, an existing 5.0
                    // stays 5.0 even if the new data has 7.0, while a 1e+30 cell takes the 7.0.
                    origRow = origTable.AddRow(row);
                    foreach (PimsTableColumn col in row.SparseColumnEntries)
                    {
                        PimsTableColumn column = origTable.AddColumn(col.Name);
                        if (origRow[column] == 1e+30)
                            origRow[column] = row[col];
                    }
                }
            }
            else
                origTable = newTable;

            // The merged or new table is placed in m_Tables, and also in m_Submodels when it is a
            // submodel table.
            m_Tables.Add(origTable);

            if (origTable is PimsTableSubmodel)
            {
                m_Submodels.Add(origTable);
            }
        }

        /// <summary>
        /// Expects a two-dimensional array whose row 0 holds string headers. Finds the first header
        /// equal to "TEXT" and, if it is not at index 1, swaps that column with column 1 in the
        /// header row and in every data row.
        /// </summary>
        private void SwapTextColumn(ref System.Array data)
        {
            int textColIndex = -1;
            for (int colIndex = 0; colIndex < data.GetLength(1); colIndex++)
            {
                if ((string)data.GetValue(0, colIndex) == "TEXT")
                {
                    textColIndex = colIndex;
                    break;
                }
            }

            // It is in the wrong column
            if (textColIndex >= 0 && textColIndex != 1)
            {
                // Replace the headers.
                string text = (string)data.GetValue(0, 1);
                data.SetValue((string)data.GetValue(0, textColIndex), 0, 1);
                data.SetValue(text, 0, textColIndex);

                // Replace the columnar entries.
                for (int rowIndex = 1; rowIndex < data.GetLength(0); rowIndex++)
                {
                    text = "";
                    double dVal = 1e+30;
                    // The cell in column 1 may be a double, a DateTime or a string, and each
                    // branch keeps that type when moving it. The TEXT cell is cast to string, so
                    // it must hold a string or null.
                    if (data.GetValue(rowIndex, 1) != null)
                    {
                        object val = data.GetValue(rowIndex, 1);
                        if (val.GetType() == typeof(System.Double))
                        {
                            dVal = (double)data.GetValue(rowIndex, 1);
                            if (data.GetValue(rowIndex, textColIndex) != null)
                            {
                                data.SetValue((string)data.GetValue(rowIndex, textColIndex), rowIndex, 1);
                            }
                            else
                            {
                                data.SetValue(null, rowIndex, 1);
                            }
                            data.SetValue(dVal, rowIndex, textColIndex);
                        }
                        else if (val.GetType() == typeof(System.DateTime))
                        {
                            DateTime dateVal = (DateTime)data.GetValue(rowIndex, 1);
                            if (data.GetValue(rowIndex, textColIndex) != null)
                            {
                                data.SetValue((string)data.GetValue(rowIndex, textColIndex), rowIndex, 1);
                            }
                            else
                            {
                                data.SetValue(null, rowIndex, 1);
                            }
                            data.SetValue(dateVal, rowIndex, textColIndex);
                        }
                        else
                        {
                            text = (string)data.GetValue(rowIndex, 1);
                            if (data.GetValue(rowIndex, textColIndex) != null)
                            {
                                data.SetValue((string)data.GetValue(rowIndex, textColIndex), rowIndex, 1);
                            }
                            else
                            {
                                data.SetValue(null, rowIndex, 1);
                            }
                            data.SetValue(text, rowIndex, textColIndex);
                        }
                    }
                    else
                    {
                        // When column 1 is empty, the text moves to column 1 and the TEXT column's
                        // old position is set to null.
                        if (data.GetValue(rowIndex, textColIndex) != null)
                        {
                            data.SetValue((string)data.GetValue(rowIndex, textColIndex), rowIndex, 1);
                        }
                        else
                        {
                            data.SetValue(null, rowIndex, 1);
                        }
                        data.SetValue(null, rowIndex, textColIndex);
                    }
                }
            }
        }
        #endregion
    }
}
