namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Row key codes of the BLNSPEC table, indices into PimsModel.Keys: the special rows read by
    /// name (TYPE, AREA, PHASE, ...) and the N (minimum), P and X (maximum) specification rows.
    /// RFGINDEX is the INDEX column of the RFG table.
    /// </summary>
    public enum KeyCode
    {
        RFGINDEX = 17,
        N = 25,
        P = 27,
        TYPE = 38,
        X = 47,
        CTYPE = 50,
        AREA_KEY = 51,
        COUNTRY = 52,
        PHASE = 53,
        YIELD = 54,
        BASEPRPY = 132,
    }
}
