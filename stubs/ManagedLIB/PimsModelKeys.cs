// Stand-in for the library extensions' key codes (ManagedLib.Extensions, ManagedLIB assembly) used
// by PimsTableDEMALLOC.cs: indices into the model key table (MIN/MAX/FIX/PRICE columns, RANGEU
// rows) and into its LP column and row prefix tables (DMNDPERGZ, DMARX, MTBLEQ).
namespace ManagedLib.Extensions
{
    public enum PimsModelKeys
    {
        DMARFIXL = 11,
        DMARMAXL = 22,
        DMARMINL = 23,
        PRICE = 29,
        RANGEU = 131,
        DMARX = 210,
        DMNDPERGZ = 214,
        MTBLEQ = 303,
    }
}
