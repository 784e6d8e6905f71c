namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Row and column key codes of the NONLIN, NCRDROWS and NCRDCUTS tables, indices into
    /// PimsModel.Keys. The balance and capacity rows share the codes of the submodel rows (CCAP,
    /// UBAL, VBAL, WBAL, E); the values are distinct because NONLIN switches on them.
    /// </summary>
    public enum SysKeys
    {
        rCCAP = 5,
        rE = 10,
        rUBAL = 40,
        rVBAL = 42,
        rWBAL = 45,
        rProcFlow = 180,
        rPurcin = 181,
        rLevel = 182,
        rMakegas = 183,
        rUnitUtil = 184,
        rMinObj = 185,
        rComponent = 186,
        rObjFn = 187,
        rSpgf = 188,
        rDensc = 189,
        rHvyNc = 190,
        rBP91 = 191,
        rBP93 = 192,
        rBP95 = 193,
    }
}
