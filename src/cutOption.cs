namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// CRDCUTS cut types read by the swing cut gradients: the cuts with swing up and down edges
    /// (4, and 34 after relabelling) and the DBAL dropline cuts (9).
    /// </summary>
    public enum cutOption
    {
        PROD = 4,
        DROPLINE = 9,
        PRODUCTO = 34,
    }
}
