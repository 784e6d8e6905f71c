namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Names of the blending tables read with the global blend specifications. Each value is the
    /// table name itself.
    /// </summary>
    public static class TABLENAME
    {
        public const string BLNMIX = "BLNMIX";
        public const string BLNSPEC = "BLNSPEC";
        public const string BLNXXX = "BLNXXX";
        public const string GBLNMIX = "GBLNMIX";
        public const string GBLNPER = "GBLNPER";
        public const string GBLNSPEC = "GBLNSPEC";
        public const string GROUPS = "GROUPS";
        public const string SCALE = "SCALE";
        public const string WSPECS = "WSPECS";
        public const string ZBLNSPEC = "ZBLNSPEC";
        public const string ZGBLNSPEC = "ZGBLNSPEC";
    }
}
