// Stand-in for the utility library's system column codes (DotNetUtil assembly): the key-table
// indices of the Quality and Material system columns that PimsTableBLNPROP.LoadSystemKeys
// registers (m_ParentModel.Keys[(int)...]).
namespace DotNetUtil
{
    public enum SystemColumnPosition
    {
        Quality = 0,
        Material = 1
    }
}
