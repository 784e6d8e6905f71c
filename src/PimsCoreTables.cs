namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Core tables, compared by name through ToString(), so each member name is the table name.
    /// </summary>
    public enum PimsCoreTables
    {
        DISABLE,
        SWING,
        NEWCUT,
        UNITS,
        BLNPROP,
        BLNXXX,
        PCALC,
        CRDBLEND,
        CRDCUTS,
        CRDDISTL,
        BUY,
        SELL,
    }
}
