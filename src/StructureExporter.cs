namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Sort orders for PimsSxTerm.CompType. The default 0 sorts by the term's string form.
    /// </summary>
    public static class StructureExporter
    {
        public const int SORT_BY_COL = 1;
    }
}
