namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Key codes of the GBLNSPEC table, indices into PimsModel.Keys: the X and N specification
    /// rows and the SCALE column. NOINDEX is the RowTypeCode of a row that matched no key.
    /// </summary>
    public static class TABLEIDEQPROD
    {
        public const int NOINDEX = -1;
        public const int N = 25;
        public const int X = 47;
        public const int SCALE = 68;
    }
}
