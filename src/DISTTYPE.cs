namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Assay row key codes of the crude distillation data, indices into PimsModel.Keys. The same
    /// rows are told apart by their key in PimsSCDModel (E, L, G and CCAP rows carry a unit
    /// suffix in the third field, P rows in the fourth).
    /// </summary>
    public enum DISTTYPE
    {
        QUALITY = 5,
        MASSIN = 8,
        VALUE = 10,
        PROP = 14,
        YLD_VOL = 19,
        FRACTIONBASIS = 27,
        KINPROP = 39,
        MEAN = 41,
        YIELD_POOL = 49,
    }
}
