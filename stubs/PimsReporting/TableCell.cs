// Stand-in for the reporting library's report cell (PimsReporting assembly): one text cell of a
// report table row.
namespace PimsReporting
{
    public class TableCell
    {
        public string Text { get; set; }

        /// <summary>Copies this cell's content into <paramref name="target"/>.</summary>
        public void CopyCell(TableCell target)
        {
            target.Text = Text;
        }
    }
}
