namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Bound type passed to the case manager's AddVarBoundEdit: -1 lower, 0 fixed, +1 upper.
    /// </summary>
    public enum XMAX1SensitivityTypes
    {
        MIN = -1,
        FIXED = 0,
        MAX = 1,
    }
}
