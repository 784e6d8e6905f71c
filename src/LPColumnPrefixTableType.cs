namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Codes of the SUPPLY variable name prefixes, indices into Const.LPColumnPrefixTable:
    /// LP_PURG for group rows (the same prefix GSUPPLY uses for groups), LP_PURC for materials.
    /// </summary>
    public enum LPColumnPrefixTableType
    {
        LP_PURG = 203,
        LP_PURC = 208,
    }
}
