// Stand-in for the library's matrix codes (ManagedLIB assembly, modLibrary module): the variable
// kinds put in XLPVariable.VarType and the row kinds put in XLPEquation.Type (PimsTableMIP.cs).
// Row kinds use the equation type codes of the rest of the code (PimsTableROWS.cs: 2 = equality,
// 3 = less-or-equal, 4 = greater-or-equal, 5 = free); a variable kind of 0 is continuous.
namespace Belnelia.SupplyChain.PIMS.ManagedLIB
{
    public static class modLibrary
    {
        public enum MPSVariableType
        {
            Integer = 1,
            Binary = 2
        }

        public enum RowType
        {
            Less_Than_Or_Equal = 3,
            Greater_Than_Or_Equal = 4
        }
    }
}
