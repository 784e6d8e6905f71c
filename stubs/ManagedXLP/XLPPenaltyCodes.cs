// Stand-in for the nonlinearity type codes of the maker's ManagedXLP matrix library. The value only
// has to differ from the other codes given to MakeNonLinearityFast (10 table, 11 quality index).
namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    public enum XLPPenaltyCodes : short
    {
        /// <summary>Piecewise-linear curve y = f(x) (NONLIN table).</summary>
        X_PENALTY_TYPE_EQUALTO_PW_NONLIN = 12
    }
}
