// Stand-in for the reporting library's paged text report (PimsReporting assembly): lays report
// tables out as fixed-position columns, one page per table.
using System;

namespace PimsReporting
{
    public class PagingTableReport
    {
        /// <summary>
        /// Gives each table a fixed-position layout: each column is as wide as its longest text and
        /// starts one blank after the previous one, the first at position 1. The source list is left
        /// unchanged.
        /// </summary>
        public TableDataList FormatTableList(TableDataList list)
        {
            TableDataList pages = new TableDataList();
            foreach (TableData table in list)
            {
                int columns = 0;
                foreach (TableRow row in table.Rows)
                {
                    columns = Math.Max(columns, row.Cells.Count);
                }
                FixPositionColumnSpec[] specs = new FixPositionColumnSpec[columns];
                int start = 1;
                for (int c = 0; c < columns; c++)
                {
                    int width = 1;
                    foreach (TableRow row in table.Rows)
                    {
                        if (c < row.Cells.Count && row.Cells[c].Text != null)
                        {
                            width = Math.Max(width, row.Cells[c].Text.Length);
                        }
                    }
                    specs[c] = new FixPositionColumnSpec(start, width);
                    start += width + 1;
                }
                FixPositionTableData page = new FixPositionTableData(specs);
                table.CopyInto(page);
                pages.AddTable(page);
            }
            return pages;
        }
    }
}
