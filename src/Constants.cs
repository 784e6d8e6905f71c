namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Value constants used by the property calculations.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// An empty table cell, PimsTable.EMPTYVAL.
        /// </summary>
        public static readonly double UNDEFINED = PimsTable.EMPTYVAL;
    }
}
