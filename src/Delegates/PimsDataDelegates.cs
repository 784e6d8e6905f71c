/*
 * Defines the delegate types used around long-running model operations. The completion callbacks
 * carry the result, a canceled flag and an error message, and the work delegates receive a
 * CancellationToken. The notification delegates match the COM message-event interfaces, and their
 * 2 variants add an out cancel flag.
 */
using System.Threading;
namespace Belnelia.SupplyChain.PIMS.PimsModelData.Delegates
{
    /// <summary>
    /// LoadDataEndedDelegate and LoadCasesEndedDelegate have identical signatures but are distinct
    /// types, so a variable of one cannot hold the other unless the target is wrapped in a new
    /// delegate.
    /// </summary>
    public delegate void LoadDataEndedDelegate(int[] nCases, bool bLoadError, bool bCanceled, string errorMessage);
    public delegate void LoadCasesEndedDelegate(int[] nCases, bool bLoadError, bool bCanceled, string errorMessage);
    public delegate void ValidateModelEndedDelegate(string[] newTables, bool bValidateError, bool bCanceled, string errorMessage);
    public delegate void ValidateModelCase(PimsModel model, CancellationToken cancelToken);
    public delegate void GenerateModelEndedDelegate(bool bGenerateError, bool bCanceled, string errorMessage);
    public delegate void ValidateCaseModifications(PimsCase pCase, CancellationToken cancelToken);
    public delegate void GenerateModel(PimsModel model, string[] strModelGen, int nSolution, CancellationToken cancelToken);
    public delegate void AddNewLineDelegate();
    public delegate void AddNewLine2Delegate(out bool bCancel);
    public delegate void NotifyMessageDelegate(int status, string strMessage);
    public delegate void NotifyMessage2Delegate(int status, string strMessage, out bool bCancel);
    public delegate void NotifyErrorAssistantDelegate(string strErrorCode, string strErrorMsg, int nTableCount,
                                 string strTableArray, string strErrorRow, string strErrorCol,
                                 string strCurModel, int nCurModelType);
    public delegate void NotifyErrorAssistant2Delegate(string strErrorCode, string strErrorMsg, int nTableCount,
                             string strTableArray, string strErrorRow, string strErrorCol,
                             string strCurModel, int nCurModelType, out bool bCancel);
    public delegate void ProcessCasesEndedDelegate(string[] newTables, int[] nGeneratedCases, bool bProcessError, bool bCanceled, string errorMessage);
    /// <summary>
    /// The result string comes back through the out parameter rather than a return value, so every
    /// target must assign processedMessage.
    /// </summary>
    public delegate void AddExtendedTagsToMessageDelegate(PimsMessage msg, out string processedMessage);
}
