namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Key codes of the inverse-quality recursion (PimsRecursion), indices into PimsModel.Keys:
    /// the quality name and the prefix of its equation.
    /// </summary>
    public enum StringCode
    {
        eQInverse = 246,
        eQInverseEquation = 247,
    }
}
