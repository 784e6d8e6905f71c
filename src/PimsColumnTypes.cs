namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Column type codes of the BOUNDS table, indices into PimsModel.Keys; PC_UNKNOWN is the
    /// ColumnTypeCode of a column that matched no key.
    /// </summary>
    public enum PimsColumnTypes
    {
        PC_UNKNOWN = -1,
        PC_FIX = 11,
        PC_FREE = 13,
        PC_MAX = 22,
        PC_MIN = 23,
    }
}
