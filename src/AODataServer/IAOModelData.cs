using System.Net.Security;
using System.ServiceModel;
using System.Data;
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer
{

    // NOTE: If you change the interface name "IAOModelData" here, you must also update the reference to "IAOModelData" in App.config.
    // NOTE: PIMS AO Model Data WCF Binding Security must be in sync with client bindings: NetNamedPipeBinding
	[ServiceContract(
        Namespace = "http://belnelia.com/SupplyChain/PIMS/AO/ModelData",
        CallbackContract = typeof(IAOModelDataCallback),
        ProtectionLevel = ProtectionLevel.None,
        SessionMode = SessionMode.Required)]
	public interface IAOModelData
	{
        /// <summary>
        /// Connect to PimsAO ModelData WCF Service.
        /// </summary>
        /// <param name="hostGuid">Host Guid passed by the client.</param>
        /// <param name="serverGuid">WCF server Guid returned to the client.</param>
        /// <returns>Returns true on success operation or false on error.</returns>
		[OperationContract(IsInitiating = true, IsTerminating = false)]
		bool Connect(string hostGuid, out string serverGuid);

        /// <summary>
        /// Disconnect from PimsAO ModelData WCF Service.
        /// </summary>
        /// <param name="hostGuid">Host Guid passed by the client.</param>
        [OperationContract(IsInitiating = false, IsTerminating = true, IsOneWay = true)]
		void Disconnect(string hostGuid);

        /// <summary>
        /// Keep alive notification for PimsAO ModelData WCF service.
        /// </summary>
		[OperationContract(IsInitiating = false)]
		void KeepAlive();

        /// <summary>
        /// Open specified PIMS model asynchronously.
        /// </summary>
        /// <param name="inModelName">Model name.</param>
        /// <param name="inFullModelPath">Full path to model file.</param>
		[OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
		void OpenModel(string inModelName, string inFullModelPath);

        /// <summary>
        /// NOT USED ANYMORE.
        /// </summary>
		[OperationContract(IsInitiating = false)]
		void CloseModel();

        /// <summary>
        /// Load PIMS model database table values asynchronously.
        /// </summary>
        /// <param name="bReloadAll">Whether to reload all elements.</param>
        /// <param name="bReport">Whether to enable report during load.</param>
        /// <param name="bMatrixCompare">Unused.</param>
		[OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
		void LoadDataAsync(bool bReloadAll, bool bReport, bool bMatrixCompare);

        /// <summary>
        /// Load PIMS model cases asynchronously.
        /// </summary>
        /// <param name="bReloadAll">Whether to reload all elements.</param>
        /// <param name="settingMarkDuplicateRowsColsAsErrors">Whether to mark duplicate rows/cols as errors.</param>
        /// <param name="strSetFile">Case setting file name.</param>
        /// <param name="strCaseFiles">Array of case file names.</param>
        /// <param name="strCaseSheets">Array of case sheet names.</param>
		[OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void LoadCasesAsync(bool bReloadAll, bool settingMarkDuplicateRowsColsAsErrors, string strSetFile, string[] strCaseFiles, string[] strCaseSheets);

        /// <summary>
        /// Get model basic information.
        /// </summary>
        /// <param name="modelName">Model name.</param>
        /// <param name="title">Array of case titles.</param>
        /// <param name="number">Array of case numbers.</param>
        /// <param name="loadSol">Array of Load case enable (just solution).</param>
        /// <param name="loadXlp">Array of Load case along with XLP enable.</param>
        /// <param name="saveSol">Array of Save enable (after solution).</param>
        /// <param name="saveXlp">Array of Save enable (with XLP).</param>
        /// <param name="modifies">Array of modifies.</param>
        /// <param name="period">Array of case periods.</param>
        /// <param name="generate">Array of xdata generations.</param>
        /// <param name="generateKeyword">Array of enabled generate keywords.</param>
        /// <param name="fbrKeyword">Array of fbr keywords.</param>
        /// <param name="expertKeyword">Array of enabled expert keywords.</param>
        /// <param name="settingOffset">Array of offset to 1st setting in each case.</param>
        /// <param name="settingName">Array of setting names.</param>
        /// <param name="settingText">Array of setting texts.</param>
        /// <param name="settingValue">Array of setting values.</param>
        /// <param name="tableXML">Array of model tables info in xml format.</param>
		[OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetBasicModelInfo(
			out string modelName,
			out string[] title,
			out Int32[] number,
			out Int32[] loadSol,
			out Int32[] loadXlp,
			out Int32[] saveSol,
			out Int32[] saveXlp,
			out Int32[] modifies,
			out string[] period,
			out Int32[] generate,
			out Int32[] generateKeyword,
			out Int32[] fbrKeyword,
			out Int32[] expertKeyword,
			out Int32[] settingOffset,
			out string[] settingName,
			out string[] settingText,
			out double[] settingValue,
			out string[] tableXML);

        /// <summary>
        /// Validate PIMS model asynchronously.
        /// </summary>
        /// <param name="bCreateLog">Whether to create log of errors.</param>
        /// <param name="bShowLog">Whether to show log of errors.</param>
        /// <param name="strLogName">Name of log file.</param>
		[OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
		void ValidateModelAsync(bool bCreateLog, bool bShowLog, string strLogName);

        /// <summary>
        /// Scale, convert and solve cases of PIMS model.
        /// </summary>
        /// <param name="strModelGen">Unused.</param>
        /// <param name="nSolution">Solution number.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GenerateModelAsync(string[] strModelGen, Int32 nSolution);

        /// <summary>
        /// Process PIMS model cases.
        /// </summary>
        /// <param name="nCases">Array of cases.</param>
        /// <param name="strModelGen">Array of MODEL keyword data generate new LP.</param>
        /// <param name="nSolution">Solution number.</param>
        /// <param name="bValidateOnly">Just check the cases for errors.</param>
        /// <param name="bGenerate">Generate new LP file Part-I.</param>
        /// <param name="bSolve">Solve LP file Part-II.</param>
        /// <param name="bApplyPenalties">Unused.</param>
		[OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void ProcessCasesAsync(Int32[] nCases, string[] strModelGen, Int32 nSolution, bool bValidateOnly, bool bGenerate, bool bSolve, bool bApplyPenalties);

        /// <summary>
        /// Get table data.
        /// </summary>
        /// <param name="strTableName">Table name.</param>
        /// <param name="nCase">Case number.</param>
        /// <param name="strArray">Array of table data strings.</param>
        /// <param name="nRow">Table data row count.</param>
        /// <param name="nCol">Table data column count.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetTableData(string strTableName, Int32 nCase, out string[][] strArray, out Int32 nRow, out Int32 nCol);

        /// <summary>
        /// Get list of data values.
        /// </summary>
        /// <param name="strData">Data string.</param>
        /// <param name="strList">List of data strings.</param>
        /// <param name="nData">List data count.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetModelListData(string strData, out string[] strList, out Int32 nData);

        /// <summary>
        /// Unload currently loaded PIMS model.
        /// </summary>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void DestroyXLPObject();

        /// <summary>
        /// Set the current PIMS model from list of loaded PImsModel objects.
        /// </summary>
        /// <param name="modelName">Model name to be set as current.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void SetSelectedModel(string modelName);

        /// <summary>
        /// Set the current case from list of loaded cases in PimsModel object.
        /// </summary>
        /// <param name="caseNumber">Case number to be set as current.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void SetSelectedCase(int caseNumber);

        /// <summary>
        /// Get the information about all cases of the current model.
        /// </summary>
        /// <param name="caseNumbers">Array of case numbers corresponding to valid cases.</param>
        /// <param name="caseNames">Array of case names corresponding to valid cases.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetModelCasesInfo(out int[] caseNumbers, out string[] caseNames);

        /// <summary>
        /// Get all table names of the current model.
        /// </summary>
        /// <param name="tableNames">Array of table names.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetModelTablesInfo(out string[] tableNames);

        /// <summary>
        /// Get list of column names of the specified table in the current model.
        /// </summary>
        /// <param name="tableName">Table name.</param>
        /// <param name="columnNames">Array of column names.</param>
        /// <param name="columnElementCounts">Array of count of elements in the corresponding columns of the table.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetModelTableColumnsInfo(string tableName, out string[] columnNames, out int[] columnElementCounts);

        /// <summary>
        /// Get data of the requested table in the current model.
        /// </summary>
        /// <param name="tableName">Table name.</param>
        /// <param name="dataTable">DataTable containing the requested data.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetModelTableData(String tableName, out System.Data.DataTable dataTable);

        /// <summary>
        /// Get array of TableRefs of the specified row in the current model.
        /// </summary>
        /// <param name="rowName">Row name.</param>
        /// <param name="tableReferences">Array of column names to which the row is referenced.</param>
        /// <param name="extendedTags">Whether the column names are in Extended Tags format.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetRowTableReferences(string rowName, out string[] tableReferences, out bool extendedTags);

        /// <summary>
        /// Get list of material names and tablerefs of the current model.
        /// </summary>
        /// <param name="materialNames">Array of material names.</param>
        /// <param name="matlTableRefs">Array of tablerefs as array of material element's columns in material area.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetMaterialsTableReferences(out string[] materialNames, out string[][] matlTableRefs);

        /// <summary>
        /// Get list of quality names and tablerefs of the current model.
        /// </summary>
        /// <param name="qualityNames">Array of quality names.</param>
        /// <param name="qualTableRefs">Array of tablerefs as array of quality element's columns in material area.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetQualitiesTableReferences(out string[] qualityNames, out string[][] qualTableRefs);

        /// <summary>
        /// Get list of sub model names and tablerefs of the current model.
        /// </summary>
        /// <param name="subModelNames">Array of sub model names.</param>
        /// <param name="submdlTableRefs">Array of tablerefs as array of sub model element's columns in Submodels Sets sheet.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetSubModelsTableReferences(out string[] subModelNames, out string[][] submdlTableRefs);

        /// <summary>
        /// Get list of utility names and tablerefs of the current model.
        /// </summary>
        /// <param name="utilityNames">Array of utility names.</param>
        /// <param name="utilTableRefs">Array of tablerefs as array of utility element's columns in Blend Properties sheet.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetUtilitiesTableReferences(out string[] utilityNames, out string[][] utilTableRefs);

        /// <summary>
        /// Get list of capacity names and tablerefs of the current model.
        /// </summary>
        /// <param name="capacityNames">Array of capacity names.</param>
        /// <param name="capacityTableRefs">Array of tablerefs as array of capacity element's columns in material area.</param>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void GetCapacitiesTableReferences(out string[] capacityNames, out string[][] capacityTableRefs);

        /// <summary>
        /// Cancel the currently executing task.
        /// </summary>
        [OperationContract(IsInitiating = false)]
        [FaultContract(typeof(ApplicationException))]
        void CancelCurrentTask();
    }
}
