namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Gives per-period access to tables for multi-period models.
    /// </summary>
    public interface IPeriodic
    {
        /// <summary>
        /// Get the number of periods.
        /// </summary>
        int GetNumPeriods();

        /// <summary>
        /// Get the named table for the given period.
        /// </summary>
        PimsTable GetPeriodicTable(string name, int per);
    }
}
