namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Value constants for table cells.
    /// </summary>
    public static class PimsConstants
    {
        /// <summary>
        /// An empty table cell, PimsTable.EMPTYVAL.
        /// </summary>
        public static readonly double NO_VALUE = PimsTable.EMPTYVAL;

        /// <summary>
        /// A missing value, PimsTable.EMPTYVAL.
        /// </summary>
        public static readonly double RMISS = PimsTable.EMPTYVAL;
    }
}
