namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Column key codes of the BUY table, indices into PimsModel.Keys. Constants, because the
    /// code indexes Keys with them without a cast. The names follow the BUY key list, where
    /// VOL, WGT and SPG stand at the codes of MIN, MAX and FIX.
    /// </summary>
    public static class Column
    {
        public const int COST = 7;
        public const int SPG = 11;
        public const int GROUP = 15;
        public const int WGT = 22;
        public const int VOL = 23;
    }
}
