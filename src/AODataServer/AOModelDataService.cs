/*
 * Implements the IAOModelData contract by forwarding to an AOModelAsyncHelper that Connect builds.
 * Connect picks the callback, either the one given to the constructor or the caller's WCF callback
 * channel. It wires the helper's notification delegates to that callback, each wrapped in Send so
 * a failing callback is only traced. Model steps that start work go through Run, which turns any
 * exception into the declared fault; queries and the remaining steps call the helper directly.
 * Operations that use m_Helper need a prior successful Connect; Disconnect clears it, and
 * CancelCurrentTask tolerates its absence.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.ServiceModel;
using Belnelia.SupplyChain.PIMS.PimsModelData.Data;
using BelneLia.Psc.PimsModelContainer;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer
{
    /// <summary>
    /// The PimsAO ModelData WCF service. Connect builds an AOModelAsyncHelper whose notifications go
    /// to the client's callback channel; every other operation is passed on to that helper. One
    /// instance serves the one client of a server process, and background tasks call back while
    /// requests arrive, hence Single with Multiple concurrency.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
                     ConcurrencyMode = ConcurrencyMode.Multiple,
                     UseSynchronizationContext = false)]
    public class AOModelDataService : IAOModelData
    {
        #region Fields

        /// <summary>
        /// Callback given at construction for in-process use; null when WCF supplies the channel.
        /// </summary>
        private readonly IAOModelDataCallback m_InProcessCallback;

        /// <summary>
        /// Null until Connect succeeds and again after Disconnect; every forwarding method except
        /// CancelCurrentTask reads it without a check.
        /// </summary>
        private AOModelAsyncHelper m_Helper;

        #endregion

        #region Constructors

        /// <summary>
        /// Used by WCF: Connect takes the callback channel from the operation context.
        /// </summary>
        public AOModelDataService()
        {
        }

        /// <summary>
        /// In-process use: Connect sends every notification to the given callback.
        /// </summary>
        public AOModelDataService(IAOModelDataCallback callback)
        {
            m_InProcessCallback = callback;
        }

        #endregion

        #region Session

        public bool Connect(string hostGuid, out string serverGuid)
        {
            // A new GUID on every call, set before the try so the caller receives one even when
            // Connect returns false.
            serverGuid = Guid.NewGuid().ToString();
            try
            {
                // OperationContext.Current exists only while a WCF call is being served, so the
                // in-process callback is checked first; any failure getting the channel or
                // building the helper ends in the catch.
                IAOModelDataCallback cb = m_InProcessCallback ?? OperationContext.Current.GetCallbackChannel<IAOModelDataCallback>();

                // The validator and generator are the server's own; the rest report to the client.
                m_Helper = new AOModelAsyncHelper(
                    PimsModelProcessor.ValidateModelCase,
                    PimsModelProcessor.ValidateCaseModifications,
                    PimsModelProcessor.GenerateModel,
                    (status, strMessage) => Send(() => cb.NotifyMessage(status, strMessage)),
                    (code, msg, count, tables, row, col, model, modelType) => Send(() => cb.NotifyErrorAssistant(code, msg, count, tables, row, col, model, modelType)),
                    () => Send(cb.AddNewLine),
                    (cases, error, canceled, message) => Send(() => cb.LoadDataEnded(cases, error, canceled, message)),
                    (cases, error, canceled, message) => Send(() => cb.LoadCasesEnded(cases, error, canceled, message)),
                    (tables, error, canceled, message) => Send(() => cb.ValidateModelEnded(tables, error, canceled, message)),
                    (error, canceled, message) => Send(() => cb.GenerateModelEnded(error, canceled, message)),
                    (tables, cases, error, canceled, message) => Send(() => cb.ProcessCasesEnded(tables, cases, error, canceled, message)),
                    User.XPIMS);
                // A later Connect replaces the helper and, with it, the callback the notifications
                // go to.
                return true;
            }
            catch (Exception ex)
            {
                // On failure m_Helper keeps its previous value, which is null on a first Connect.
                Trace.WriteLine(string.Format("AOModelDataService.Connect failed. {0}", ex));
                return false;
            }
        }

        public void Disconnect(string hostGuid)
        {
            // Only the helper reference is dropped; after this the forwarding operations need a
            // new Connect.
            m_Helper = null;
        }

        /// <summary>
        /// Does nothing; its only effect is the call itself reaching the service.
        /// </summary>
        public void KeepAlive()
        {
        }

        /// <summary>
        /// Also reached from the server's Cancel event, which may fire before Connect.
        /// </summary>
        public void CancelCurrentTask()
        {
            // The null check makes the Cancel event, and calls after Disconnect, do nothing
            // instead of throwing.
            m_Helper?.CancelCurrentTask();
        }

        #endregion

        #region Model steps

        public void OpenModel(string inModelName, string inFullModelPath)
        {
            Run(() => m_Helper.OpenModel(inModelName, inFullModelPath));
        }

        public void CloseModel()
        {
            // Called without Run, so an exception leaves as itself rather than as the declared
            // fault. The same holds for DestroyXLPObject, the selection setters and the queries
            // below.
            m_Helper.CloseModel();
        }

        public void LoadDataAsync(bool bReloadAll, bool bReport, bool bMatrixCompare)
        {
            // Run only covers what the helper throws before it returns; how the load ends is
            // reported later through the LoadDataEnded callback wired in Connect.
            Run(() => m_Helper.LoadDataAsync(bReloadAll, bReport, bMatrixCompare));
        }

        public void LoadCasesAsync(bool bReloadAll, bool settingMarkDuplicateRowsColsAsErrors, string strSetFile, string[] strCaseFiles, string[] strCaseSheets)
        {
            Run(() => m_Helper.LoadCasesAsync(bReloadAll, settingMarkDuplicateRowsColsAsErrors, strSetFile, strCaseFiles, strCaseSheets));
        }

        public void ValidateModelAsync(bool bCreateLog, bool bShowLog, string strLogName)
        {
            Run(() => m_Helper.ValidateModelAsync(bCreateLog, bShowLog, strLogName));
        }

        public void GenerateModelAsync(string[] strModelGen, int nSolution)
        {
            Run(() => m_Helper.GenerateModelAsync(strModelGen, nSolution));
        }

        public void ProcessCasesAsync(int[] nCases, string[] strModelGen, int nSolution, bool bValidateOnly, bool bGenerate, bool bSolve, bool bApplyPenalties)
        {
            Run(() => m_Helper.ProcessCasesAsync(nCases, strModelGen, nSolution, bValidateOnly, bGenerate, bSolve, bApplyPenalties));
        }

        public void DestroyXLPObject()
        {
            m_Helper.DestroyXLPObject();
        }

        public void SetSelectedModel(string modelName)
        {
            m_Helper.SetSelectedModel(modelName);
        }

        public void SetSelectedCase(int caseNumber)
        {
            m_Helper.SetSelectedCase(caseNumber);
        }

        #endregion

        #region Queries

        public void GetBasicModelInfo(out string modelName, out string[] title, out int[] number,
                                      out int[] loadSol, out int[] loadXlp, out int[] saveSol, out int[] saveXlp,
                                      out int[] modifies, out string[] period, out int[] generate,
                                      out int[] generateKeyword, out int[] fbrKeyword, out int[] expertKeyword,
                                      out int[] settingOffset, out string[] settingName, out string[] settingText,
                                      out double[] settingValue, out string[] tableXML)
        {
            // Forwards all eighteen outputs in declaration order; nothing is checked here.
            m_Helper.GetBasicModelInfo(out modelName, out title, out number, out loadSol, out loadXlp, out saveSol,
                                       out saveXlp, out modifies, out period, out generate, out generateKeyword,
                                       out fbrKeyword, out expertKeyword, out settingOffset, out settingName,
                                       out settingText, out settingValue, out tableXML);
        }

        public void GetTableData(string strTableName, int nCase, out string[][] strArray, out int nRow, out int nCol)
        {
            // nCase is passed on unchanged, and nRow and nCol come from the helper rather than
            // from strArray's lengths.
            m_Helper.GetTableData(strTableName, nCase, out strArray, out nRow, out nCol);
        }

        public void GetModelListData(string strData, out string[] strList, out int nData)
        {
            m_Helper.GetModelListData(strData, out strList, out nData);
        }

        public void GetModelCasesInfo(out int[] caseNumbers, out string[] caseNames)
        {
            m_Helper.GetModelCasesInfo(out caseNumbers, out caseNames);
        }

        public void GetModelTablesInfo(out string[] tableNames)
        {
            m_Helper.GetModelTablesInfo(out tableNames);
        }

        public void GetModelTableColumnsInfo(string tableName, out string[] columnNames, out int[] columnElementCounts)
        {
            m_Helper.GetModelTableColumnsInfo(tableName, out columnNames, out columnElementCounts);
        }

        public void GetModelTableData(string tableName, out DataTable dataTable)
        {
            m_Helper.GetModelTableData(tableName, out dataTable);
        }

        public void GetRowTableReferences(string rowName, out string[] tableReferences, out bool extendedTags)
        {
            m_Helper.GetRowTableReferences(rowName, out tableReferences, out extendedTags);
        }

        public void GetMaterialsTableReferences(out string[] materialNames, out string[][] matlTableRefs)
        {
            m_Helper.GetMaterialsTableReferences(out materialNames, out matlTableRefs);
        }

        public void GetQualitiesTableReferences(out string[] qualityNames, out string[][] qualTableRefs)
        {
            m_Helper.GetQualitiesTableReferences(out qualityNames, out qualTableRefs);
        }

        public void GetSubModelsTableReferences(out string[] subModelNames, out string[][] submdlTableRefs)
        {
            m_Helper.GetSubModelsTableReferences(out subModelNames, out submdlTableRefs);
        }

        public void GetUtilitiesTableReferences(out string[] utilityNames, out string[][] utilTableRefs)
        {
            m_Helper.GetUtilitiesTableReferences(out utilityNames, out utilTableRefs);
        }

        public void GetCapacitiesTableReferences(out string[] capacityNames, out string[][] capacityTableRefs)
        {
            m_Helper.GetCapacitiesTableReferences(out capacityNames, out capacityTableRefs);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Runs a step that may throw on the caller's thread and sends the failure to the client as
        /// the fault its contract declares, so the session is not faulted.
        /// </summary>
        private static void Run(Action step)
        {
            try
            {
                step();
            }
            catch (Exception ex)
            {
                // Only the message crosses, as both the detail and the reason. An exception with
                // message "file not found" arrives as FaultException<ApplicationException> with
                // that text in Detail.Message and Reason, while its type and stack stay on the
                // server.
                throw new FaultException<ApplicationException>(new ApplicationException(ex.Message), ex.Message);
            }
        }

        /// <summary>
        /// Notifications come from background tasks; a channel that has gone away must not end
        /// the task before it cleans up.
        /// </summary>
        private static void Send(Action call)
        {
            try
            {
                // Any exception from the callback, such as a closed channel, is caught and traced,
                // so the helper's task continues and later notifications are still attempted.
                call();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("AOModelDataService: callback to the client failed. {0}", ex));
            }
        }

        #endregion
    }
}
