// Stand-in for the library extensions' fixed column and row names (ManagedLib.Extensions,
// ManagedLIB assembly): the MIN/MAX columns and the MINOBJ objective row (PimsTableDEMALLOC.cs;
// the same literals appear in PimsTableBuySell.cs).
namespace ManagedLib.Extensions
{
    public static class FC
    {
        public const string MIN = "MIN";
        public const string MAX = "MAX";
        public const string MINOBJ = "MINOBJ";
    }
}
