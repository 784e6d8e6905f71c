using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Belnelia.SupplyChain.PIMS.ManagedLIB;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer;
using Belnelia.SupplyChain.PIMS.PimsModelData.Utility;
using BelneLia.Psc.PimsModelContainer;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Data
{
    /// <summary>
    /// Holds one opened model for the AO model data server: loads it from the model file and its
    /// spreadsheets, loads case tables, answers the queries on the loaded model, and runs the
    /// per-case validation, generation and case stacking. Messages go to NotifyMessage with
    /// status 2 for errors and 1 for warnings.
    /// </summary>
    public class ModelDataHelper
    {
        #region Members
        private User m_User;
        private string m_ModelName = "";
        private string m_ModelFile = "";

        private PimsModel m_Model = null;
        private PimsModelFile m_ModelFileReader = null;
        private PimsModel m_SelectedModel = null;
        private int m_SelectedCase = 0;

        private bool m_bErrorReported = false;

        // Write times of the model file and of every table workbook at the last load.
        private Dictionary<string, DateTime> m_LoadedFileTimes = new Dictionary<string, DateTime>();

        // Cases as they stood before a LoadCases run, so a cancelled run can be undone.
        private List<PimsCase> m_CasesBeforeLoad = null;

        // Session messages already handed to the client.
        private HashSet<PimsMessage> m_ReportedMessages = new HashSet<PimsMessage>();

        // Matrices of the cases stacked on a generated parent, by case number.
        private Dictionary<int, XLPManager> m_CaseXLPs = new Dictionary<int, XLPManager>();
        #endregion

        #region Events
        public event Delegates.NotifyMessageDelegate NotifyMessage;
        public event Delegates.AddNewLineDelegate AddNewLine;
        public event Delegates.NotifyErrorAssistantDelegate NotifyErrorAssistant;
        #endregion

        #region Constructors
        public ModelDataHelper(User userType)
        {
            m_User = userType;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The loaded main model, null until a load has run.
        /// </summary>
        public PimsModel Model
        {
            get { return m_Model; }
        }

        /// <summary>
        /// Kept on the model, so a validator that sets PimsModel.IsValidated is seen here. Setting
        /// it after a validation hands the validation messages to the client.
        /// </summary>
        public bool BeenValidated
        {
            get { return m_Model != null && m_Model.IsValidated; }
            set
            {
                if (m_Model != null)
                {
                    m_Model.IsValidated = value;
                    if (value)
                    {
                        ReportSessionMessages(m_Model);
                    }
                }
            }
        }

        /// <summary>
        /// Setting it after a generation hands the generation messages to the client.
        /// </summary>
        public bool BeenGenerated
        {
            set
            {
                if (value && m_Model != null)
                {
                    ReportSessionMessages(m_Model);
                }
            }
        }
        #endregion

        #region Messages
        private void OnNotifyMessage(int status, string strMessage)
        {
            if (status == 2)
            {
                m_bErrorReported = true;
            }
            if (NotifyMessage != null)
            {
                NotifyMessage(status, strMessage);
            }
        }

        private void OnAddNewLine()
        {
            if (AddNewLine != null)
            {
                AddNewLine();
            }
        }

        /// <summary>
        /// Sends the session messages not yet sent (left by loading, validation or generation)
        /// to the client: each one through NotifyMessage and to the error assistant.
        /// </summary>
        private void ReportSessionMessages(PimsModel model)
        {
            bool bAny = false;
            foreach (PimsMessage msg in PimsSession.Singleton.PimsMessages)
            {
                if (msg.IsDeleted || msg.IsSuppressed || !m_ReportedMessages.Add(msg))
                {
                    continue;
                }
                bAny = true;
                int status = msg.IsError ? 2 : 1;
                if (msg.MessageColor == (int)PimsMessage.MessageType.ERROR_TO_WARNING)
                {
                    status = 1;
                }
                else if (msg.MessageColor == (int)PimsMessage.MessageType.WARNING_TO_ERROR)
                {
                    status = 2;
                }
                OnNotifyMessage(status, msg.ToString());
                if (NotifyErrorAssistant != null)
                {
                    NotifyErrorAssistant(msg.MessageID, msg.ToString(), msg.MessageTable.Length,
                                         string.Join(",", msg.MessageTable), msg.MessageRow, msg.MessageCol,
                                         model.ModelName, (int)model.ModelType);
                }
            }
            if (bAny)
            {
                OnAddNewLine();
            }
        }
        #endregion

        #region Open and load
        /// <summary>
        /// Remembers the model; nothing is loaded until LoadData or a step that needs the model.
        /// The path is kept with backslashes, the separator the model file reader splits on.
        /// </summary>
        public void OpenModel(string mdlName, string mdlFullPath)
        {
            m_ModelName = mdlName;
            m_ModelFile = mdlFullPath.Replace('/', '\\');
            DropModel();
        }

        public void LoadData(bool bReloadAll, bool bReport, bool bMatrixCompare, CancellationToken ct,
                             out int[] number, out bool bLoadError)
        {
            m_bErrorReported = false;
            // Without a full reload an unchanged model is kept as loaded.
            if (bReloadAll || m_Model == null || FilesChangedSinceLoad())
            {
                ModelLoadSequence(bReloadAll, bReport, ct);
            }
            if (m_Model != null)
            {
                m_Model.DoMatrixCompare = bMatrixCompare;
            }
            number = GetCaseNumbers();
            bLoadError = m_bErrorReported || m_Model == null;
        }

        /// <summary>
        /// Reads the model file and every enabled table sheet into a new main model, then builds
        /// the submodels and keeps copies of the loaded tables and cases for later restores.
        /// Returns false when loading reported an error. The new model replaces the current one
        /// only when the sequence runs to its end.
        /// </summary>
        public bool ModelLoadSequence(bool bReloadAll, bool bReport, CancellationToken ct)
        {
            DateTime start = DateTime.Now;
            m_bErrorReported = false;
            ct.ThrowIfCancellationRequested();

            PimsModelFile pmf = new PimsModelFile(m_ModelFile);
            PimsModel model = new PimsModel();
            model.ModelName = m_ModelName;
            model.FullModelPath = pmf.ModelDir;
            model.MainModel = model;
            model.User = m_User;
            model.pLib = new ConnectToLib();

            PimsSession.Singleton.ResetCounters(model);
            PimsSession.Singleton.PimsMessages.Clear();

            pmf.Model = model;
            if (!pmf.ReadModelFile(OnNotifyMessage))
            {
                OnNotifyMessage(2, AOResources.SIServersNotSupported);
                return false;
            }
            model.ModelType = model.Settings.ModelType;

            Dictionary<string, DateTime> fileTimes = new Dictionary<string, DateTime>();
            fileTimes[m_ModelFile] = File.GetLastWriteTime(m_ModelFile);

            bool useDatabase = pmf.UseInputDatabase;
            foreach (PimsModelTableFile tableFile in pmf.TableList.Values)
            {
                string tableName = tableFile.TableName;
                if (useDatabase)
                {
                    // No database reader exists for the input database; its tables are reported
                    // as not processed.
                    OnNotifyMessage(2, string.Format(AOResources.ErrorProcessingDatabaseTable, tableName));
                    continue;
                }
                foreach (KeyValuePair<string, PimsTableSheetList> spreadSheet in tableFile.SpreadSheets)
                {
                    string fullPath = SheetDataReader.GetFullPath(pmf.ModelDir, spreadSheet.Key);
                    fileTimes[fullPath] = spreadSheet.Value.LastWriteTime;
                    foreach (KeyValuePair<string, bool> sheet in spreadSheet.Value.Sheets)
                    {
                        if (!sheet.Value)
                        {
                            continue;
                        }
                        ct.ThrowIfCancellationRequested();
                        OnNotifyMessage(0, string.Format(AOResources.LoadingTable, tableName));
                        LoadTableSheet(model, tableFile, spreadSheet.Key, fullPath, sheet.Key);
                    }
                }
            }

            ct.ThrowIfCancellationRequested();
            model.ProcessSubmodels(false);

            model.OriginalTables.Clear();
            foreach (PimsTable table in model.Tables)
            {
                model.OriginalTables.Add(table.ReplicateTable(table.TableName));
            }
            if (bReport)
            {
                model.OpenLogFiles();
                model.LogTableKeys();
                model.LogTableTags();
                model.CloseLogFiles();
            }

            // Messages raised while loading (for example by SUBMODS) are handed on now.
            m_ReportedMessages.Clear();
            ReportSessionMessages(model);

            DestroyMatrices();
            m_Model = model;
            m_SelectedModel = model;
            m_SelectedCase = 0;
            m_ModelFileReader = pmf;
            m_LoadedFileTimes = fileTimes;

            OnNotifyMessage(0, string.Format(AOResources.ModelLoadedTime, m_ModelFile,
                                             (DateTime.Now - start).ToString()));
            return !m_bErrorReported;
        }

        /// <summary>
        /// Loads one sheet: CASE sheets through LoadTableCASE, all others merged into the model
        /// table of that name.
        /// </summary>
        private void LoadTableSheet(PimsModel model, PimsModelTableFile tableFile, string file, string fullPath, string sheetName)
        {
            string tableName = tableFile.TableName;
            object[,] data = ReadTableSheet(tableName, file, fullPath, sheetName);
            if (data == null)
            {
                return;
            }

            if (tableName == "CASE")
            {
                model.LoadTableCASE(file, sheetName, data, OnNotifyMessage);
                return;
            }

            try
            {
                model.LoadTable(tableName, data);
            }
            catch (InvalidCastException ex)
            {
                OnNotifyMessage(2, string.Format(AOResources.TableLoadingError, tableName, file, sheetName));
                if (ex.InnerException != null)
                {
                    foreach (DictionaryEntry entry in ex.InnerException.Data)
                    {
                        OnNotifyMessage(2, entry.Value.ToString());
                    }
                }
            }

            PimsTable table = model.Tables[tableName];
            if (table != null)
            {
                table.ImportAction = tableFile.ImportAction;
            }
            if (!model.LoadedTables.Contains(tableName))
            {
                model.LoadedTables.Add(tableName);
            }
        }

        /// <summary>
        /// Reads one sheet of a table. A sheet that cannot be read is reported; null is returned
        /// for it and for an empty sheet.
        /// </summary>
        private object[,] ReadTableSheet(string tableName, string file, string fullPath, string sheetName)
        {
            object[,] data;
            try
            {
                data = SheetDataReader.ReadSheet(fullPath, sheetName);
            }
            catch (Exception ex)
            {
                OnNotifyMessage(2, string.Format(AOResources.TableLoadingError, tableName, file, sheetName) + " " + ex.Message);
                return null;
            }
            if (data == null)
            {
                OnNotifyMessage(2, string.Format(AOResources.TableLoadingError, tableName, file, sheetName));
                return null;
            }
            return data.GetLength(0) == 0 ? null : data;
        }

        /// <summary>
        /// True when the model file or a table workbook was written after the last load.
        /// </summary>
        private bool FilesChangedSinceLoad()
        {
            foreach (KeyValuePair<string, DateTime> file in m_LoadedFileTimes)
            {
                if (File.Exists(file.Key) && File.GetLastWriteTime(file.Key) != file.Value)
                {
                    return true;
                }
            }
            return false;
        }

        public void OnLoadDataCancelled()
        {
            // The model under construction is never made current, so the model loaded before
            // (if any) stays in place; only the session messages of the run are dropped.
            PimsSession.Singleton.PimsMessages.Clear();
        }

        private int[] GetCaseNumbers()
        {
            if (m_Model == null)
            {
                return new int[0];
            }
            return m_Model.Cases.Select(c => c.CaseNumber).ToArray();
        }

        #endregion

        #region Cases
        /// <summary>
        /// Loads CASE sheets into the loaded model. A setting file, when given, is applied first;
        /// bReloadAll drops the cases loaded before. The out array lists the model's cases.
        /// </summary>
        public void LoadCases(bool bReloadAll, bool markDupRowsColsAsErrors, string strSetFile,
                              string[] strCaseFiles, string[] strCaseSheets, CancellationToken ct,
                              out int[] cases, out bool bLoadError)
        {
            if (m_Model == null)
            {
                ModelLoadSequence(false, false, ct);
            }
            m_bErrorReported = false;
            cases = GetCaseNumbers();
            if (m_Model == null)
            {
                bLoadError = true;
                return;
            }

            PimsModel model = m_Model;
            m_CasesBeforeLoad = new List<PimsCase>(model.Cases);

            model.Settings.MarkDuplicateRowsColsAsTableLoadErrors = markDupRowsColsAsErrors;

            if (!string.IsNullOrEmpty(strSetFile))
            {
                ApplySettingFile(model, strSetFile);
            }

            if (bReloadAll)
            {
                foreach (PimsCase pCase in model.Cases)
                {
                    model.Tags.RemoveCase(pCase.CaseNumber);
                }
                model.Cases.Clear();
            }

            string modelDir = model.FullModelPath;
            int nFiles = strCaseFiles == null ? 0 : strCaseFiles.Length;
            for (int i = 0; i < nFiles; i++)
            {
                ct.ThrowIfCancellationRequested();
                string file = strCaseFiles[i].Replace('/', '\\');
                string sheet = (strCaseSheets != null && i < strCaseSheets.Length) ? strCaseSheets[i] : "";
                OnNotifyMessage(0, string.Format(AOResources.LoadingTable, "CASE"));

                object[,] data = ReadTableSheet("CASE", file, SheetDataReader.GetFullPath(modelDir, file), sheet);
                if (data != null)
                {
                    model.LoadTableCASE(file, sheet, data, OnNotifyMessage);
                }
            }

            m_CasesBeforeLoad = null;

            cases = GetCaseNumbers();
            bLoadError = m_bErrorReported;
        }

        /// <summary>
        /// Applies the Settings (and other non-table sections) of a case setting file, an XML
        /// file in the layout of the model file, to the loaded model.
        /// </summary>
        private void ApplySettingFile(PimsModel model, string strSetFile)
        {
            string path = SheetDataReader.GetFullPath(model.FullModelPath, strSetFile.Replace('/', '\\'));
            if (!File.Exists(path))
            {
                OnNotifyMessage(2, string.Format(AOResources.ErrorInCaseSetting, strSetFile));
                return;
            }
            try
            {
                XDocument doc = XDocument.Load(path);
                PimsModelFile settingFile = new PimsModelFile(path);
                settingFile.Model = model;
                settingFile.ReadModelFile(OnNotifyMessage, doc, new List<string>());
                model.ModelType = model.Settings.ModelType;
            }
            catch (Exception)
            {
                OnNotifyMessage(2, string.Format(AOResources.ErrorLoadingSetting, strSetFile));
            }
        }

        /// <summary>
        /// Puts the cases back as they were before the cancelled run: cases added by it are
        /// removed and the earlier ones are rebuilt from their saved copies.
        /// </summary>
        public void OnLoadCasesCancelled()
        {
            if (m_Model == null || m_CasesBeforeLoad == null)
            {
                return;
            }
            foreach (PimsCase pCase in m_Model.Cases)
            {
                m_Model.Tags.RemoveCase(pCase.CaseNumber);
            }
            m_Model.Cases.Clear();
            foreach (PimsCase pCase in m_CasesBeforeLoad)
            {
                m_Model.Cases.Add(pCase);
                m_Model.Tags.CaseTagHash[pCase.CaseNumber] = pCase;
                m_Model.Tags.CaseTagList.Add(pCase);
                m_Model.RestoreCase(pCase);
            }
            m_CasesBeforeLoad = null;
        }
        #endregion

        #region Basic model information
        /// <summary>
        /// One entry per case in the per-case arrays; the case settings are flattened into the
        /// setting arrays, settingOffset[i] being the index of case i's first setting. tableXML
        /// holds one Table element per model table, in the model file layout.
        /// </summary>
        public void GetBasicModelInfo(out string modelName, out string[] title, out int[] number,
                                      out int[] loadSol, out int[] loadXlp, out int[] saveSol, out int[] saveXlp,
                                      out int[] modifies, out string[] period, out int[] generate,
                                      out int[] generateKeyword, out int[] fbrKeyword, out int[] expertKeyword,
                                      out int[] settingOffset, out string[] settingName, out string[] settingText,
                                      out double[] settingValue, out string[] tableXML)
        {
            modelName = m_ModelName;
            List<PimsCase> cases = m_Model == null ? new List<PimsCase>() : m_Model.Cases.ToList();
            int n = cases.Count;

            title = new string[n];
            number = new int[n];
            loadSol = new int[n];
            loadXlp = new int[n];
            saveSol = new int[n];
            saveXlp = new int[n];
            modifies = new int[n];
            period = new string[n];
            generate = new int[n];
            generateKeyword = new int[n];
            fbrKeyword = new int[n];
            expertKeyword = new int[n];
            settingOffset = new int[n];

            List<string> names = new List<string>();
            List<string> texts = new List<string>();
            List<double> values = new List<double>();

            for (int i = 0; i < n; i++)
            {
                PimsCase pCase = cases[i];
                title[i] = pCase.Title;
                number[i] = pCase.CaseNumber;
                loadSol[i] = pCase.LoadSol;
                loadXlp[i] = pCase.LoadXlp;
                saveSol[i] = pCase.SaveSol;
                saveXlp[i] = pCase.SaveXlp;
                modifies[i] = pCase.Modifies;
                period[i] = pCase.Period ?? "";
                generate[i] = pCase.Generate ? 1 : 0;
                generateKeyword[i] = pCase.GenerateKey ? 1 : 0;
                fbrKeyword[i] = pCase.FBR ? 1 : 0;
                expertKeyword[i] = pCase.Expert ? 1 : 0;

                settingOffset[i] = names.Count;
                foreach (KeyValuePair<PimsSetting, string> setting in pCase.CaseSettings)
                {
                    double value;
                    names.Add(setting.Key.SettingName);
                    texts.Add(setting.Value);
                    values.Add(double.TryParse(setting.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0);
                }
            }

            settingName = names.ToArray();
            settingText = texts.ToArray();
            settingValue = values.ToArray();

            List<string> xmlTables = new List<string>();
            if (m_ModelFileReader != null)
            {
                foreach (XElement xmlTable in m_ModelFileReader.GetXDocument().Root.Element("Tables").Elements("Table"))
                {
                    xmlTables.Add(xmlTable.ToString(SaveOptions.DisableFormatting));
                }
            }
            tableXML = xmlTables.ToArray();
        }
        #endregion

        #region Validation and generation
        /// <summary>
        /// Brings the model back to its loaded state, so it can be validated again.
        /// </summary>
        public void ClearValidatedModel()
        {
            if (m_Model == null)
            {
                return;
            }
            DestroyMatrices();
            m_Model.RestoreModel();
            m_Model.IsValidated = false;
            m_ReportedMessages.Clear();
        }

        /// <summary>
        /// Hands the validation messages to the client and returns the tables validation added
        /// to the model (the internal tables built from the input tables that hold data).
        /// </summary>
        public string[] GetNewTablesFromValidateModel()
        {
            if (m_Model == null)
            {
                return new string[0];
            }
            ReportSessionMessages(m_Model);
            List<string> tables = new List<string>();
            foreach (object table in m_Model.NewInternalTables)
            {
                string name = table is PimsTable ? ((PimsTable)table).TableName : table.ToString();
                if (!tables.Contains(name))
                {
                    tables.Add(name);
                }
            }
            foreach (PimsTable table in m_Model.Tables)
            {
                if (table.Rows.RowList.Count > 0 && !m_Model.OriginalTables.Contains(table.TableName)
                    && !tables.Contains(table.TableName))
                {
                    tables.Add(table.TableName);
                }
            }
            return tables.ToArray();
        }

        public void OnValidateModelCancelled()
        {
            ClearValidatedModel();
        }

        public void OnGenerateModelCancelled()
        {
            DestroyMatrices();
        }

        /// <summary>
        /// Runs the cases in the order given. Case 0 is the base model. A case that needs its own
        /// generation (or whose parent chain has none) is validated and generated in full; any
        /// other case is validated in its own context and stacked on the matrix of its parent
        /// through its case manager. strResults returns the tables validation added and nErrors
        /// the cases that got a matrix.
        /// </summary>
        public void ProcessCases(int[] nCases, string[] strModelGen, int nSolution, bool bValidateOnly,
                                 bool bGenerate, bool bSolve,
                                 Delegates.ValidateModelCase validateModel,
                                 Delegates.ValidateCaseModifications validateCaseModifications,
                                 Delegates.GenerateModel generateModel,
                                 CancellationToken ct, out string[] strResults, out int[] nErrors,
                                 bool bApplyPenalties)
        {
            strResults = new string[0];
            nErrors = new int[0];
            if (m_Model == null)
            {
                ModelLoadSequence(false, false, ct);
                if (m_Model == null)
                {
                    return;
                }
            }

            PimsModel model = m_Model;
            model.ApplyPenaltyBreakers = bApplyPenalties;
            List<int> generatedCases = new List<int>();
            List<string> newTables = new List<string>();
            int lastCase = 0;

            foreach (int caseNumber in nCases)
            {
                ct.ThrowIfCancellationRequested();

                if (caseNumber == 0)
                {
                    OnNotifyMessage(0, AOResources.ProcessingBaseCase);
                    ClearValidatedModel();
                    model.m_CurrentCase = 0;
                    validateModel(model, ct);
                    model.IsValidated = true;
                    AddNewTables(newTables);
                    if (!bValidateOnly && bGenerate)
                    {
                        generateModel(model, strModelGen, nSolution, ct);
                        BeenGenerated = true;
                        m_CaseXLPs[0] = model.pXLP;
                        generatedCases.Add(0);
                    }
                    lastCase = 0;
                    continue;
                }

                PimsCase pCase = model.Cases.GetCaseByNumber(caseNumber);
                OnNotifyMessage(0, string.Format(AOResources.ProcessingCase, caseNumber));
                if (pCase == null)
                {
                    OnNotifyMessage(2, string.Format(AOResources.ErrorInXLPCaseStackingParentDoesNotExist, caseNumber));
                    continue;
                }

                // Each case starts from the model as loaded; the generated matrices stay.
                model.RestoreModel();
                model.FixTags(lastCase, pCase);
                model.RestoreCase(pCase);
                model.m_CurrentCase = caseNumber;
                validateCaseModifications(pCase, ct);
                AddNewTables(newTables);
                lastCase = caseNumber;

                if (bValidateOnly || !bGenerate)
                {
                    continue;
                }

                // Every case the case MODIFIES must exist.
                int missingCase = 0;
                for (PimsCase c = pCase; missingCase == 0 && c.Modifies > 0; c = model.Tags.Cases(c.Modifies))
                {
                    if (model.Tags.Cases(c.Modifies) == null)
                    {
                        missingCase = c.Modifies;
                    }
                }
                if (missingCase > 0)
                {
                    OnNotifyMessage(2, string.Format(AOResources.ErrorInXLPCaseStackingParentDoesNotExist, missingCase));
                    continue;
                }

                // A case that needs its own matrix, or whose parent has none yet, is generated in
                // full; its matrix is kept for the cases stacked on it.
                int parentNumber = model.GetParentCaseNumber(pCase);
                XLPManager parentXLP;
                if (parentNumber == caseNumber || !m_CaseXLPs.TryGetValue(parentNumber, out parentXLP))
                {
                    model.pXLP = null;
                    generateModel(model, strModelGen, nSolution, ct);
                    ReportSessionMessages(model);
                    m_CaseXLPs[caseNumber] = model.pXLP;
                    generatedCases.Add(caseNumber);
                    continue;
                }

                if (StackCase(model, pCase, parentNumber, parentXLP, bApplyPenalties))
                {
                    generatedCases.Add(caseNumber);
                }
            }

            strResults = newTables.ToArray();
            nErrors = generatedCases.ToArray();
        }

        /// <summary>
        /// Applies the case's table changes to the parent matrix: each modified table records its
        /// edits in the case manager, which then gives the case matrix.
        /// </summary>
        private bool StackCase(PimsModel model, PimsCase pCase, int parentNumber, XLPManager parentXLP, bool bApplyPenalties)
        {
            PimsCase parentCase = parentNumber > 0 ? model.Cases.GetCaseByNumber(parentNumber)
                                                   : new PimsCase(model, 0, model.ModelName);
            // Tables look up the base matrix objects through the model's manager, and the case
            // manager records its edits against that matrix.
            model.pXLP = parentXLP;
            PimsModelProcessor.SetObjectiveRows(model, parentXLP);

            // The case carries the changes of the cases it MODIFIES down to the parent, oldest
            // first, so a later case's entry wins.
            List<PimsCase> chain = new List<PimsCase>();
            for (PimsCase c = pCase; c != null && c.CaseNumber != parentNumber; c = c.Modifies > 0 ? model.Tags.Cases(c.Modifies) : null)
            {
                chain.Insert(0, c);
            }

            bool bOk = true;
            List<string> errMsgs = new List<string>();
            List<string> warMsgs = new List<string>();
            foreach (PimsCase c in chain)
            {
                foreach (ModifiedTables tbl in c.Tables)
                {
                    if (!tbl.Table.Modify(pCase, parentCase, errMsgs, warMsgs))
                    {
                        bOk = false;
                    }
                }
                foreach (PimsModelCase modelCase in c.ModelCases)
                {
                    foreach (ModifiedTables tbl in modelCase.ModelTables)
                    {
                        if (!tbl.Table.Modify(pCase, parentCase, errMsgs, warMsgs))
                        {
                            bOk = false;
                        }
                    }
                }
            }
            if (bApplyPenalties)
            {
                model.AddAutomaticPenalties();
            }

            foreach (string msg in warMsgs)
            {
                OnNotifyMessage(1, msg);
            }
            foreach (string msg in errMsgs)
            {
                OnNotifyMessage(2, msg);
            }
            if (!bOk)
            {
                OnNotifyMessage(2, string.Format(AOResources.ErrorInXLPCaseStackingParent, parentNumber));
                return false;
            }

            m_CaseXLPs[pCase.CaseNumber] = pCase.CaseMgr.ApplyEdits();
            return true;
        }

        private void AddNewTables(List<string> newTables)
        {
            foreach (string table in GetNewTablesFromValidateModel())
            {
                if (!newTables.Contains(table))
                {
                    newTables.Add(table);
                }
            }
        }

        public void OnProcessCasesCancelled()
        {
            if (m_Model == null)
            {
                return;
            }
            ClearValidatedModel();
            m_Model.m_CurrentCase = 0;
        }

        /// <summary>
        /// Writes the exception to the model's exception log (0 validation, 1 generation, other
        /// values case stacking) and returns the log path, or an empty string without a model.
        /// </summary>
        public string WriteExceptionLog(int nMethod, Exception ex)
        {
            string strLog = "";
            if (m_Model != null)
            {
                m_Model.WriteExceptionLog(nMethod, ex, ref strLog);
            }
            return strLog;
        }

        /// <summary>
        /// Destroys the generated matrices: the model's own and those of the cases.
        /// </summary>
        private void DestroyMatrices()
        {
            HashSet<XLPManager> matrices = new HashSet<XLPManager>(m_CaseXLPs.Values.Where(x => x != null));
            if (m_Model != null && m_Model.pXLP != null)
            {
                matrices.Add(m_Model.pXLP);
            }
            foreach (XLPManager xlp in matrices)
            {
                xlp.DestroyXLP();
            }
            m_CaseXLPs.Clear();
            if (m_Model != null)
            {
                m_Model.pXLP = null;
                foreach (PimsModel subModel in m_Model.Tags.ModelTagList)
                {
                    subModel.pXLP = null;
                }
            }
        }

        private void DropModel()
        {
            DestroyMatrices();
            m_Model = null;
            m_SelectedModel = null;
            m_SelectedCase = 0;
            m_ModelFileReader = null;
            m_LoadedFileTimes.Clear();
        }
        #endregion

        #region Queries
        private PimsModel CurrentModel
        {
            get { return m_SelectedModel != null ? m_SelectedModel : m_Model; }
        }

        private PimsTable FindTable(string tableName, int nCase)
        {
            PimsModel model = CurrentModel;
            if (model == null)
            {
                return null;
            }
            return model.GetTable(tableName, nCase);
        }

        /// <summary>
        /// The table of the case as a grid of strings: row 0 the column names (ROWNAME and TEXT
        /// first), then one row per table row; empty numeric cells are blank.
        /// </summary>
        public void GetTableData(string table, int nCase, out string[][] arr, out int nRow, out int nCol)
        {
            arr = null;
            nRow = 0;
            nCol = 0;
            PimsTable pTable = FindTable(table, nCase);
            if (pTable == null)
            {
                return;
            }
            Array data = pTable.GetDataArray();
            nRow = data.GetLength(0);
            nCol = data.GetLength(1);
            arr = new string[nRow][];
            for (int i = 0; i < nRow; i++)
            {
                arr[i] = new string[nCol];
                for (int j = 0; j < nCol; j++)
                {
                    arr[i][j] = CellText(data.GetValue(i, j));
                }
            }
        }

        private static string CellText(object value)
        {
            if (value == null)
            {
                return "";
            }
            if (value is double)
            {
                double d = (double)value;
                return (d == PimsTable.EMPTYVAL) ? "" : d.ToString("R", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// strData names the list: MATERIALS, QUALITIES, UTILITIES, CAPACITIES, PERIODS, TABLES,
        /// SUBMODELS or CASES (case-insensitive); any other name gives an empty list.
        /// </summary>
        public void GetModelListData(string strData, out string[] list, out int n)
        {
            List<string> items = new List<string>();
            PimsModel model = CurrentModel;
            if (model != null && strData != null)
            {
                switch (strData.ToUpperInvariant())
                {
                    case "MATERIALS":
                        items.AddRange(model.Tags.MaterialList.Select(t => t.Name));
                        break;
                    case "QUALITIES":
                        items.AddRange(model.Tags.QualityList.Select(t => t.Name));
                        break;
                    case "UTILITIES":
                        items.AddRange(model.Tags.UtilityList.Select(t => t.Name));
                        break;
                    case "CAPACITIES":
                        items.AddRange(model.Tags.CapacityList.Select(t => t.Name));
                        break;
                    case "PERIODS":
                        items.AddRange(model.Tags.PeriodTagList.Select(t => t.PeriodName));
                        break;
                    case "TABLES":
                        foreach (PimsTable table in model.Tables)
                        {
                            items.Add(table.TableName);
                        }
                        break;
                    case "SUBMODELS":
                        foreach (PimsTable table in model.Submodels)
                        {
                            items.Add(table.TableName);
                        }
                        break;
                    case "CASES":
                        items.AddRange(model.MainModel.Cases.Select(c => c.CaseNumber.ToString(CultureInfo.InvariantCulture)));
                        break;
                }
            }
            list = items.ToArray();
            n = list.Length;
        }

        /// <summary>
        /// Unloads the model: its matrices (and SCD model) are destroyed and the model dropped;
        /// the model file stays open for a new load.
        /// </summary>
        public void DestroyXLPObject()
        {
            if (m_Model != null)
            {
                m_Model.DestroySCD();
            }
            DropModel();
        }

        /// <summary>
        /// Selects the main model or one of its models (by tag or model name) for the queries.
        /// </summary>
        public void SetSelectedModel(string modelName)
        {
            if (m_Model == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(modelName) || modelName == m_Model.ModelName || modelName == m_Model.Name)
            {
                m_SelectedModel = m_Model;
                return;
            }
            foreach (PimsModel model in m_Model.Tags.ModelTagList)
            {
                if (model.Name == modelName || model.ModelName == modelName)
                {
                    m_SelectedModel = model;
                    return;
                }
            }
        }

        /// <summary>
        /// Selects the case whose tables the table queries return; 0 is the base model.
        /// </summary>
        public void SetSelectedCase(int caseNumber)
        {
            m_SelectedCase = caseNumber;
        }

        public void GetRowTableReferences(string row, out string[] refs, out bool extendedTags)
        {
            refs = new string[0];
            extendedTags = false;
            PimsModel model = CurrentModel;
            if (model == null)
            {
                return;
            }
            extendedTags = model.Settings.ExtendedTags;
            RowTableReference reference;
            if (model.RowTableReferences.TryGetValue(row, out reference))
            {
                refs = References(reference.ReferenceTableNames);
            }
        }

        public void GetModelCasesInfo(out int[] caseNumbers, out string[] caseNames)
        {
            List<PimsCase> cases = m_Model == null ? new List<PimsCase>() : m_Model.Cases.ToList();
            caseNumbers = cases.Select(c => c.CaseNumber).ToArray();
            caseNames = cases.Select(c => c.Title).ToArray();
        }

        public void GetModelTablesInfo(out string[] tableNames)
        {
            int n;
            GetModelListData("TABLES", out tableNames, out n);
        }

        public void GetModelTableColumnsInfo(string table, out string[] colNames, out int[] colElementCounts)
        {
            List<string> names = new List<string>();
            List<int> counts = new List<int>();
            PimsTable pTable = FindTable(table, m_SelectedCase);
            if (pTable != null)
            {
                foreach (PimsTableColumn column in pTable.Columns)
                {
                    names.Add(column.Name);
                    counts.Add(column.ElemCount);
                }
            }
            colNames = names.ToArray();
            colElementCounts = counts.ToArray();
        }

        public void GetModelTableData(string table, out DataTable dt)
        {
            dt = null;
            PimsTable pTable = FindTable(table, m_SelectedCase);
            if (pTable != null)
            {
                dt = pTable.ExposeAsDataView().Table;
            }
        }

        public void GetMaterialsTableReferences(out string[] names, out string[][] refs)
        {
            TagReferences(CurrentModel == null ? new List<PimsMaterial>() : CurrentModel.Tags.MaterialList, out names, out refs);
        }

        public void GetQualitiesTableReferences(out string[] names, out string[][] refs)
        {
            TagReferences(CurrentModel == null ? new List<PimsQuality>() : CurrentModel.Tags.QualityList, out names, out refs);
        }

        public void GetUtilitiesTableReferences(out string[] names, out string[][] refs)
        {
            TagReferences(CurrentModel == null ? new List<PimsUtility>() : CurrentModel.Tags.UtilityList, out names, out refs);
        }

        public void GetCapacitiesTableReferences(out string[] names, out string[][] refs)
        {
            TagReferences(CurrentModel == null ? new List<PimsCapacity>() : CurrentModel.Tags.CapacityList, out names, out refs);
        }

        /// <summary>
        /// Each submodel with the tables that name it as a row or a column (SUBMODS among them).
        /// </summary>
        public void GetSubModelsTableReferences(out string[] names, out string[][] refs)
        {
            List<string> subNames = new List<string>();
            List<string[]> subRefs = new List<string[]>();
            PimsModel model = CurrentModel;
            if (model != null)
            {
                foreach (PimsTable sub in model.Submodels)
                {
                    List<string> tables = new List<string>();
                    foreach (PimsTable table in model.Tables)
                    {
                        if (table.Rows[sub.TableName] != null || table.Columns[sub.TableName] != null)
                        {
                            tables.Add(table.TableName);
                        }
                    }
                    subNames.Add(sub.TableName);
                    subRefs.Add(tables.ToArray());
                }
            }
            names = subNames.ToArray();
            refs = subRefs.ToArray();
        }

        /// <summary>
        /// Each tag with the tables that reference it.
        /// </summary>
        private static void TagReferences(IEnumerable<PimsGlobalObject> tags, out string[] names, out string[][] refs)
        {
            names = tags.Select(t => t.Name).ToArray();
            refs = tags.Select(t => References(t.TableReferenceList)).ToArray();
        }

        private static string[] References(IEnumerable tableReferenceList)
        {
            return tableReferenceList.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        public PimsModel GetPimsModelObject()
        {
            return m_Model;
        }

        public void SetPimsModelObject(PimsModel model)
        {
            DestroyMatrices();
            m_Model = model;
            m_SelectedModel = model;
            m_SelectedCase = 0;
        }
        #endregion
    }
}
