// Stand-in for the library extensions' table names (ManagedLib.Extensions, ManagedLIB assembly)
// used by PimsTableDEMALLOC.cs. Each value is the name itself, except SPG_T, the specific-gravity
// quality "SPG".
namespace ManagedLib.Extensions
{
    public static class TableConstants
    {
        public const string DEMALLOC = "DEMALLOC";
        public const string DEMALLOCX = "DEMALLOCX";
        public const string DEMAND = "DEMAND";
        public const string VPNOT = "VPNOT";
        public const string SELL = "SELL";
        public const string SPG_T = "SPG";
        public const string EXXX = "EXXX";
        public const string SZZZ = "SZZZ";
    }
}
