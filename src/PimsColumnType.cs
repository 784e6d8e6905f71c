namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Column key codes of the SUPPLY table, indices into PimsModel.Keys; RV and SUPP are also
    /// the prefixes of the supply variable names.
    /// </summary>
    public enum PimsColumnType
    {
        COST = 7,
        IPRICE = 18,
        RV = 244,
        SUPP = 245,
    }
}
