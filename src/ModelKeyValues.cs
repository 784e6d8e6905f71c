namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Key codes of the RATIO rows, RFG and REPORT columns and the PSPAN stock row, indices into
    /// PimsModel.Keys. BAGFXD is the RATIO row type 155 that global models spread over markets.
    /// </summary>
    public enum ModelKeyValues
    {
        BAGFXD = 155,
        PDSTBLD = 220,
        BAGAMT = 221,
        EMISSION = 222,
        EMISREACT = 223,
        RFBDSTK = 224,
        RFBDMDT = 225,
        RFBLGSTK = 226,
        RFBLGRMT = 227,
        RFBLGPMT = 228,
        RFBLGMT = 229,
        WARTRU = 230,
        WARSUP = 231,
        ERTRU = 232,
        WARMIN = 233,
        WARDEL = 234,
        DFWARN = 235,
        BLENDSTOCK = 236,
    }
}
