// Stand-in for the Triplex row-type codes of the maker's ManagedXLP matrix library; same codes as
// XLPEquation.Type.
namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    public static class Triplex
    {
        public enum XLPEQUTYPE
        {
            EXACT = 2,
            LESS = 3
        }
    }
}
