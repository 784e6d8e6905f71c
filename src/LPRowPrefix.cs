namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Codes of LP row name prefixes used by the DEMAND table, indices into
    /// Const.LPRowPrefixTable.
    /// </summary>
    public static class LPRowPrefix
    {
        public const int owing = 302;
    }
}
