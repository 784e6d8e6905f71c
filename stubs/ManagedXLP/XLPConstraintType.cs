// Stand-in for the constraint-type constants of the maker's ManagedXLP matrix library; assigned
// to XLPEquation.Type without a cast, hence int constants.
namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    public static class XLPConstraintType
    {
        /// <summary>Equality row.</summary>
        public const int E_EQ = 2;
    }
}
