namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Names of the blending tables read with the global blend specifications. Each value is the
    /// table name itself, taken from TableNames where that names the table.
    /// </summary>
    public static class TABLENAME
    {
        public const string BLNMIX = TableNames.BLNMIX;
        public const string BLNSPEC = TableNames.BLNSPEC;
        public const string BLNXXX = "BLNXXX";
        public const string GBLNMIX = TableNames.GBLNMIX;
        public const string GBLNPER = TableNames.GBLNPER;
        public const string GBLNSPEC = TableNames.GBLNSPEC;
        public const string GROUPS = TableNames.GROUPS;
        public const string SCALE = TableNames.SCALE;
        public const string WSPECS = TableNames.WSPECS;
        public const string ZBLNSPEC = "ZBLNSPEC";
        public const string ZGBLNSPEC = "ZGBLNSPEC";
    }
}
