namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Key indices used by the GROUPS table: the GROUP column key, and the BLNSPEC row codes of the
    /// specifications a group takes (the N and X rows, see PimsGroup.AddSpec).
    /// </summary>
    public enum RowType
    {
        GROUP = 15,
        Min = KeyCode.N,
        BStMin = KeyCode.X,
    }
}
