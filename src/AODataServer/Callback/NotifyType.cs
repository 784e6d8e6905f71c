/*
 * Lists the notification kinds: keep-alive, message, error, new line, and one completion signal
 * for each long-running operation.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer.Callback
{
    public enum NotifyType
    {
        KeepAlive,
        NotifyMessage,
        NotifyError,
        AddNewLine,
        LoadDataEnded,
        LoadCasesEnded,
        ValidateModelEnded,
        GenerateModelEnded,
        ProcessCasesEnded
    }
}
