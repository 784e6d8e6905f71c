namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Status codes passed to NotifyMessage; they match the message colours of PimsMessage
    /// (1 for a warning, 2 for an error).
    /// </summary>
    public static class Message
    {
        public const int Warning = 1;
        public const int Error = 2;
    }
}
