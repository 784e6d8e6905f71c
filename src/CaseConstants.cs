namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Codes used when editing a case.
    /// </summary>
    public static class CaseConstants
    {
        /// <summary>
        /// Bound type passed to the case manager's AddVarBoundEdit: -1 lower, 0 fixed, +1 upper,
        /// the same codes the other callers pass as literals.
        /// </summary>
        public static class CaseOperations
        {
            public const short MINVAR = -1;
            public const short FREEZEVAR = 0;
            public const short MAXVAR = 1;
        }
    }
}
