namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Codes used when editing a case.
    /// </summary>
    public static class CaseConstants
    {
        /// <summary>
        /// Bound type passed to the case manager's AddVarBoundEdit: -1 lower, 0 fixed, +1 upper,
        /// the codes of XMAX1SensitivityTypes.
        /// </summary>
        public static class CaseOperations
        {
            public const short MINVAR = (short)XMAX1SensitivityTypes.MIN;
            public const short FREEZEVAR = (short)XMAX1SensitivityTypes.FIXED;
            public const short MAXVAR = (short)XMAX1SensitivityTypes.MAX;
        }
    }
}
