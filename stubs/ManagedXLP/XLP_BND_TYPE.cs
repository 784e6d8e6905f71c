// Stand-in for the bound-type codes of the maker's ManagedXLP matrix library, as given to
// case bound edits (callers pass -1 lower, +1 upper, 0 fix in the same place).
namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    public enum XLP_BND_TYPE : short
    {
        LO_BND = -1,
        FIX_BND = 0,
        UP_BND = 1
    }
}
