namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Values of PimsModel.iSCDModelOption: 0 by default, 2 for the closed form model
    /// (IsScdClosedFormExtModel).
    /// </summary>
    public enum SCDModelOptionTypes
    {
        PMO_RUN_STANDALONE_DETERMINISTIC = 1,
    }
}
