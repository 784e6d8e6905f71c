// Stand-in for the library extensions' row kinds (ManagedLib.Extensions, ManagedLIB assembly): the
// equation type code put in XLPEquation.Type; 2 is equality, as in PimsTableROWS.cs.
namespace ManagedLib.Extensions
{
    public enum ROWTYPE
    {
        E = 2
    }
}
