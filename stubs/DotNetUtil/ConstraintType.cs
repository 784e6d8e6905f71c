// Stand-in for the utility library's bound kinds (DotNetUtil assembly, BelneLia.Util): the bound
// codes passed to CaseMgr.AddVarBoundEdit (PimsTableGSUPPLY.cs). Other callers pass -1 for a lower,
// +1 for an upper and 0 for a fixed bound (PimsTableCAPS.cs, PimsTableBuySell.cs).
namespace BelneLia.Util
{
    public enum ConstraintType
    {
        Lower = -1,
        Fixed = 0,
        Upper = 1
    }
}
