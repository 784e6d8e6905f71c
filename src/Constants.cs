namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Value constants used by the property calculations.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// An empty table cell, the same value as PimsTable.EMPTYVAL.
        /// </summary>
        public const double UNDEFINED = 1e30;
    }
}
