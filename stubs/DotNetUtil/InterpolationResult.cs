// Stand-in for the utility library's interpolation result (DotNetUtil assembly). MathLib.Interpolate
// returns it, and the library's callers read it without importing the utility namespace, so it sits in
// the enclosing Belnelia.SupplyChain.PIMS namespace. The callers spell success several ways; all are 0.
namespace Belnelia.SupplyChain.PIMS
{
    public enum InterpolationResult
    {
        Success = 0,
        OK = 0,
        None = 0,
        ERROR_NONE = 0,
        EInterpolationResultOK = 0,
        RT_OK = 0,
        Exact = 0,
        LessThanMin = 1,
        GreaterThanMax = 2,
        LowerBndFlip = 3
    }
}
