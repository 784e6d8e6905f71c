// Stand-in for the reporting library's cell alignment (PimsReporting assembly): the alignment a
// report table asks for its data cells (PimsTable.DataCellAlignment / DataCellPosAlignment).
namespace PimsReporting
{
    public enum CellAlignment
    {
        Left,
        Centered
    }
}
