// Stand-in for the utility library's yes/no flag (DotNetUtil assembly). Its one use
// (PimsTableBLNPROP.GetRecursedValue) skips PGUESS cells of magnitude Yes: PGUESS cells of +-999
// are flags to be filled (PimsTablePGUESS.cs, PimsTable.X999; "999 in PGUESS marks a guess to
// take from SCD", PimsModel.GenScdAndCrudeTanks.cs), so Yes carries that flag value.
namespace DotNetUtil
{
    public enum BooleanYN
    {
        Yes = 999
    }
}
