namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Codes of LP column name prefixes used by the DEMAND table, indices into
    /// Const.LPColumnPrefixTable. Constants, because the code indexes the table without a cast.
    /// </summary>
    public static class LPColumnPrefix
    {
        public const int infMarketAllocation = 209;
        public const int sellAt = 213;
    }
}
