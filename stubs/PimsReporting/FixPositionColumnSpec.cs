// Stand-in for the reporting library's fixed-position column layout (PimsReporting assembly):
// where a column starts on a text line (1-based) and how many characters it takes.
namespace PimsReporting
{
    public class FixPositionColumnSpec
    {
        public FixPositionColumnSpec(int startPos, int columnWidth)
        {
            StartPos = startPos;
            ColumnWidth = columnWidth;
        }

        public int StartPos { get; set; }

        public int ColumnWidth { get; set; }
    }
}
