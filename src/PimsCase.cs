using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// One case of table CASE: the tables and submodel cases it changes, the case it MODIFIES,
    /// its keywords and settings, and the matrix edits and penalties recorded while it is applied.
    /// A table the case changes is seen through GetTableCase as the table it changes (the model's
    /// own, or the one of the MODIFIES case) with the case's entries merged in.
    /// </summary>
    public class PimsCase
    {
        /// <summary>
        /// A penalty put on a variable while a case is applied, with the tags it belongs to.
        /// </summary>
        public class PenaltyFields
        {
            /// <summary>
            /// The kind of entry that carries the penalty.
            /// </summary>
            public enum VType
            {
                PURC,
                SELL,
                DEMAND,
                SUPPLY,
                CAPS,
                PROCLIM1,
                PROCLIM2,
                NOPENALTY
            }

            private double m_Factor;
            private VType m_Type;
            private string m_Material;
            private string m_Capacity;
            private string m_User;
            private string m_Quality;
            private string m_Period;
            private string m_Plant;

            public PenaltyFields(double factor, VType type, string material, string capacity, string user,
                string quality, string period, string plant)
            {
                m_Factor = factor;
                m_Type = type;
                m_Material = material;
                m_Capacity = capacity;
                m_User = user;
                m_Quality = quality;
                m_Period = period;
                m_Plant = plant;
            }
        }

        #region Members
        private PimsModel m_PimsModel;
        private int m_CaseNumber;
        private string m_Title;
        private int m_Modifies;
        private string m_Period;
        private bool m_Generate;
        private bool m_GenerateKey;
        private bool m_Expert;
        private bool m_FBR;
        private bool m_FixbalUpdate;
        private bool m_SettingUpdate;
        private double m_MinOBJFN;
        private int m_LoadSol;
        private int m_LoadXlp;
        private int m_SaveSol;
        private int m_SaveXlp;

        private ModifiedTablesCollection m_Tables = new ModifiedTablesCollection();
        private PimsModelCasesCollection m_ModelCases = new PimsModelCasesCollection();
        private List<ModifiedTables> m_OriginalTables = new List<ModifiedTables>();
        private List<PimsModelCase> m_OriginalModelCases = new List<PimsModelCase>();
        private Dictionary<PimsSetting, string> m_CaseSettings = new Dictionary<PimsSetting, string>();
        private Dictionary<string, PenaltyFields> m_PenaltyUpdate = new Dictionary<string, PenaltyFields>();

        // Merged tables handed out by GetTableCase, one per model and table name.
        private List<PimsTable> m_Cache = new List<PimsTable>();

        private XLPCaseManager m_CaseMgr;
        private XLPManager m_CaseMgrBase;
        #endregion

        public PimsCase(PimsModel model, int caseNumber, string title)
        {
            m_PimsModel = model;
            m_CaseNumber = caseNumber;
            m_Title = title;
        }

        #region Properties
        /// <summary>
        /// The model whose table CASE holds this case.
        /// </summary>
        public PimsModel PimsModel
        {
            get { return m_PimsModel; }
        }

        public int CaseNumber
        {
            get { return m_CaseNumber; }
        }

        public string Title
        {
            get { return m_Title; }
        }

        /// <summary>
        /// Number of the case this case changes further, 0 when it changes the model itself.
        /// </summary>
        public int Modifies
        {
            get { return m_Modifies; }
            set { m_Modifies = value; }
        }

        public string Period
        {
            get { return m_Period; }
            set { m_Period = value; }
        }

        /// <summary>
        /// True when the matrix is generated for this case rather than edited.
        /// </summary>
        public bool Generate
        {
            get { return m_Generate; }
            set { m_Generate = value; }
        }

        /// <summary>
        /// The GENERATE keyword was given.
        /// </summary>
        public bool GenerateKey
        {
            get { return m_GenerateKey; }
            set { m_GenerateKey = value; }
        }

        public bool Expert
        {
            get { return m_Expert; }
            set { m_Expert = value; }
        }

        public bool FBR
        {
            get { return m_FBR; }
            set { m_FBR = value; }
        }

        /// <summary>
        /// A FIXBAL setting is changed by the case.
        /// </summary>
        public bool FixbalUpdate
        {
            get { return m_FixbalUpdate; }
            set { m_FixbalUpdate = value; }
        }

        /// <summary>
        /// A setting that needs a new matrix is changed by the case.
        /// </summary>
        public bool SettingUpdate
        {
            get { return m_SettingUpdate; }
            set { m_SettingUpdate = value; }
        }

        public double MinOBJFN
        {
            get { return m_MinOBJFN; }
            set { m_MinOBJFN = value; }
        }

        public int LoadSol
        {
            get { return m_LoadSol; }
            set { m_LoadSol = value; }
        }

        public int LoadXlp
        {
            get { return m_LoadXlp; }
            set { m_LoadXlp = value; }
        }

        public int SaveSol
        {
            get { return m_SaveSol; }
            set { m_SaveSol = value; }
        }

        public int SaveXlp
        {
            get { return m_SaveXlp; }
            set { m_SaveXlp = value; }
        }

        /// <summary>
        /// The tables the case changes in its own model.
        /// </summary>
        public ModifiedTablesCollection Tables
        {
            get { return m_Tables; }
            set { m_Tables = value; }
        }

        /// <summary>
        /// What the case changes in the submodels of a global model.
        /// </summary>
        public PimsModelCasesCollection ModelCases
        {
            get { return m_ModelCases; }
            set { m_ModelCases = value; }
        }

        /// <summary>
        /// Copies of Tables as loaded, which RestoreCase copies back.
        /// </summary>
        public IEnumerable<ModifiedTables> OriginalTables
        {
            get { return m_OriginalTables; }
        }

        /// <summary>
        /// Copies of ModelCases as loaded, which RestoreCase copies back.
        /// </summary>
        public IEnumerable<PimsModelCase> OriginalModelCases
        {
            get { return m_OriginalModelCases; }
        }

        public Dictionary<PimsSetting, string> CaseSettings
        {
            get { return m_CaseSettings; }
        }

        /// <summary>
        /// Penalties put on variables while the case is applied, keyed by variable name.
        /// </summary>
        public Dictionary<string, PenaltyFields> PenaltyUpdate
        {
            get { return m_PenaltyUpdate; }
        }

        /// <summary>
        /// Records the matrix edits of the case against the current matrix of the case's model.
        /// It is made when first asked for, and made again once that model has a new matrix.
        /// </summary>
        public XLPCaseManager CaseMgr
        {
            get
            {
                if (m_CaseMgr == null || m_CaseMgrBase != m_PimsModel.pXLP)
                {
                    m_CaseMgrBase = m_PimsModel.pXLP;
                    m_CaseMgr = new XLPCaseManager(m_CaseMgrBase);
                }
                return m_CaseMgr;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Takes the tables and model cases that loading built into the case. Entries of a table
        /// name or submodel the case already has are replaced.
        /// </summary>
        public void AddTables(ModifiedTablesCollection tables, PimsModelCasesCollection modelCases)
        {
            if (tables != m_Tables)
            {
                foreach (ModifiedTables table in tables)
                    m_Tables.Add(table);
            }
            if (modelCases != m_ModelCases)
            {
                foreach (PimsModelCase modelCase in modelCases)
                    m_ModelCases.Add(modelCase);
            }
            ClearCache();
        }

        /// <summary>
        /// Whether the case needs a new matrix: GENERATEON, the GENERATE keyword, or a FIXBAL or
        /// matrix setting changed by the case. Both loaders call this once the case's data is in,
        /// so the loaded tables are also copied here for RestoreCase, and merged tables made
        /// before are dropped.
        /// </summary>
        public bool GenerateCase()
        {
            m_OriginalTables.Clear();
            foreach (ModifiedTables table in m_Tables)
                m_OriginalTables.Add(CopyOf(table));

            m_OriginalModelCases.Clear();
            foreach (PimsModelCase modelCase in m_ModelCases)
            {
                PimsModelCase copy = new PimsModelCase(modelCase.Model);
                copy.ModelCaseNumber = modelCase.ModelCaseNumber;
                foreach (ModifiedTables table in modelCase.ModelTables)
                    copy.ModelTables.Add(CopyOf(table));
                m_OriginalModelCases.Add(copy);
            }

            ClearCache();
            return m_Generate || m_GenerateKey || m_FixbalUpdate || m_SettingUpdate;
        }

        /// <summary>
        /// Drops the merged tables, so that GetTableCase builds them again.
        /// </summary>
        public void ClearCache()
        {
            m_Cache.Clear();
        }

        /// <summary>
        /// The merged table GetTableCase keeps for the model and table name, null when there is none.
        /// </summary>
        public PimsTable GetTableCache(string name, PimsModel model)
        {
            foreach (PimsTable table in m_Cache)
            {
                if (table.Model == model && table.TableName == name)
                    return table;
            }
            return null;
        }

        /// <summary>
        /// The table the model sees in this case. The table it changes comes from, in this order:
        /// the submodel case named for the model in this case, the case this case MODIFIES, the
        /// submodel's own case (CaseModel), and else the model's table. If the case changes the
        /// table, its entries are merged into a copy of that table (REPLACE blanks the rest of each
        /// row it gives, REPLACEALL takes the case's table alone, EMPTY blanks a cell); otherwise
        /// that table itself is returned. With useCache the merged table is kept and reused.
        /// </summary>
        public PimsTable GetTableCase(PimsModel model, string name, bool useCache)
        {
            PimsTable merged;
            if (useCache)
            {
                merged = GetTableCache(name, model);
                if (merged != null)
                    return merged;
            }

            PimsTable baseTable = GetBaseTable(model, name, useCache);
            PimsTable change = GetChangedTable(model, name);
            if (change == null)
                return baseTable;

            if (change.ReplaceAll)
                merged = Utilities.ReplaceEMPTYKEY(change);
            else
            {
                merged = Utilities.ModifyPimsTable(baseTable, change, model.ModelType);
                if (change.Replace && baseTable != null && merged != null)
                {
                    foreach (PimsTableRow changeRow in change.Rows)
                    {
                        PimsTableRow row = merged.Rows[changeRow.Name];
                        foreach (PimsTableColumn col in merged.Columns)
                        {
                            if (!(changeRow.XTableRow[col.Name] is double))
                                row.XTableRow[col.Name] = PimsTable.EMPTYVAL;
                        }
                    }
                }
            }

            if (useCache && merged != null)
                m_Cache.Add(merged);
            return merged;
        }

        private PimsTable GetBaseTable(PimsModel model, string name, bool useCache)
        {
            PimsModelCase modelCase = m_ModelCases == null ? null : m_ModelCases[model];
            if (modelCase != null && modelCase.ModelCaseNumber > 0)
            {
                PimsCase subCase = model.Tags.Cases(modelCase.ModelCaseNumber);
                if (subCase != null && subCase != this && subCase.PimsModel == model)
                    return subCase.GetTableCase(model, name, useCache);
            }

            if (m_Modifies > 0)
            {
                PimsCase parent = m_PimsModel.Cases.GetCaseByNumber(m_Modifies);
                if (parent != null && parent != this)
                    return parent.GetTableCase(model, name, useCache);
            }

            if (model != m_PimsModel && model.CaseModel > 0)
            {
                PimsCase subCase = model.Tags.Cases(model.CaseModel);
                if (subCase != null && subCase.PimsModel == model)
                    return subCase.GetTableCase(model, name, useCache);
            }

            return model.Tables[name];
        }

        // The case's own table for the model: the one of its model case, else one of Tables that
        // belongs to the model.
        private PimsTable GetChangedTable(PimsModel model, string name)
        {
            ModifiedTables entry = null;
            PimsModelCase modelCase = m_ModelCases == null ? null : m_ModelCases[model];
            if (modelCase != null)
                entry = modelCase.ModelTables[name];
            if (entry == null && m_Tables != null)
            {
                entry = m_Tables[name];
                if (entry != null && entry.Table.Model != model)
                    entry = null;
            }
            return entry == null ? null : entry.Table;
        }

        private static ModifiedTables CopyOf(ModifiedTables table)
        {
            ModifiedTables copy = new ModifiedTables();
            copy.TableName = table.TableName;
            copy.Table = table.Table.ReplicateTable(table.TableName);
            return copy;
        }
        #endregion
    }
}
