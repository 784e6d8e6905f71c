// Stand-in for the SCD message kinds (SCDManagedWrapper assembly, SCDVisualization.SCDModel): the
// status passed to the NotifyMessage delegate (PimsSCDModel.PrepareSCD). Error is 2, the error code
// of the project's own messages (PimsMessage, NotifyMessage(2, "*** ERROR ...")).
namespace SCDVisualization.SCDModel
{
    public static class MessageType
    {
        public const int Error = 2;
    }
}
