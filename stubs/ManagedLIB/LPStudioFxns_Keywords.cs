// Stand-in for the LP-studio keyword codes (namespace ManagedLIB, ManagedLIB assembly) used by
// PimsTableNONLIN.cs: indices into the model's LP column prefix table that NONLIN also takes as
// row type codes, so they differ from the SysKeys codes.
namespace ManagedLIB
{
    public enum LPStudioFxns_Keywords
    {
        bHardMinPool = 211,
        bHardMaxPool = 212,
    }
}
