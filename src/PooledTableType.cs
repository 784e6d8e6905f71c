namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Position of the submodel use in PimsTag.TagMap (the same slot as PimsMarkers.Pool).
    /// </summary>
    public enum PooledTableType
    {
        Submodel = PimsMarkers.Pool,
    }
}
