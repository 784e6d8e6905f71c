namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Key indices of model sections. RowsSection is the key of the capacity balance rows
    /// (CCAP + capacity name).
    /// </summary>
    public enum DataSection
    {
        RowsSection = SysKeys.rCCAP,
    }
}
