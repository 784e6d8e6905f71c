namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Column type codes of the NCRDCUTS quality columns, indices into PimsModel.Keys. A column
    /// name ends with the key; PimsSCDModel reads code 23 as the lower and 22 as the upper limit.
    /// </summary>
    public enum PIMSPAMColTypes
    {
        CUTSTARTPOINT = 22,
        RDENSITY = 23,
    }
}
