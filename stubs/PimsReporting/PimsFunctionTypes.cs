// Stand-in for the reporting library's function type codes (PimsReporting assembly). src passes
// XDGNQUAL as the nonlinearity type of the quality-index interpolation (PimsTableBLNSPEC.cs), so
// the value only has to differ from the other nonlinearity types given to MakeNonLinearityFast
// (10 for table lookups, XLPPenaltyCodes.X_PENALTY_TYPE_EQUALTO_PW_NONLIN for NONLIN curves).
namespace PimsReporting
{
    public enum PimsFunctionTypes : short
    {
        XDGNQUAL = 11
    }
}
