namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Equation type codes (2 equal, 3 less or equal, 4 greater or equal, 5 free).
    /// </summary>
    public enum ConLogic
    {
        eQEqual = 2,
    }
}
