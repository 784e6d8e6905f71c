namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Positions in PimsTag.TagMap: purchase/sale use, blend use, and pool (submodel) use.
    /// </summary>
    public enum PimsMarkers
    {
        Typ = 0,
        Blend = 1,
        Pool = 2,
    }
}
