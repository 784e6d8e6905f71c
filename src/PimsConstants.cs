namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Value constants for table cells.
    /// </summary>
    public static class PimsConstants
    {
        /// <summary>
        /// An empty table cell, the same value as PimsTable.EMPTYVAL.
        /// </summary>
        public const double NO_VALUE = 1e30;

        /// <summary>
        /// A missing value, the same value as PimsTable.EMPTYVAL.
        /// </summary>
        public const double RMISS = 1e30;
    }
}
