namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Key codes of the PBLNSPEC table, indices into PimsModel.Keys. Constants, because the code
    /// indexes Keys and labels switch cases with them directly.
    /// </summary>
    public static class PIMSKey
    {
        public const int SCAL2INTER = 68;
        public const int INITINVENTORY = 79;
        public const int PROPERTY = 240;
        public const int NOORDERSPEC = 241;
        public const int BLENDNAME = 242;
        public const int INVENTORYUNIT = 243;
    }
}
