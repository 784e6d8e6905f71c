// Stand-in for the row-type constants of the maker's ManagedXLP matrix library, given to case
// row-type edits; same codes as XLPEquation.Type (3 less-or-equal, 4 greater-or-equal, 5 free).
namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    public enum XLPMatrixConst : short
    {
        ctLO = 3,
        ctGO = 4,
        ctFR = 5
    }
}
