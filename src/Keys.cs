namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Row and column key codes of the CAPS table, indices into PimsModel.Keys.
    /// </summary>
    public static class Keys
    {
        /// <summary>The row key every CAPS row is given.</summary>
        public enum RowTypes
        {
            ctMCR = 248,
        }

        /// <summary>CAPS columns: the MIN, MAX, FIX and PENALTY columns and the CAP column.</summary>
        public enum ColumnTypes
        {
            ctPCT = 11,
            ctUCA = 22,
            ctDCA = 23,
            ctRCT = 56,
            ctCAP = 249,
        }
    }
}
