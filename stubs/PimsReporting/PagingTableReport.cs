// Stand-in for the reporting library's paged text report (PimsReporting assembly): lays report
// tables out into pages of fixed-position columns.
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    public class PagingTableReport
    {
        private readonly int m_LinesPerPage;

        public PagingTableReport(int linesPerPage = 60)
        {
            m_LinesPerPage = linesPerPage;
        }

        /// <summary>
        /// Splits every table into pages of at most the page length in rows, repeating the leading
        /// heading rows (AsHead) at the top of each page, and gives each page a fixed-position
        /// layout: each column is as wide as its longest text and starts one blank after the
        /// previous one, the first at position 1. The source list is left unchanged.
        /// </summary>
        public TableDataList FormatTableList(TableDataList list)
        {
            TableDataList pages = new TableDataList();
            foreach (TableData table in list)
            {
                int headCount = 0;
                while (headCount < table.Rows.Count && table.Rows[headCount].AsHead)
                {
                    headCount++;
                }
                int bodyPerPage = Math.Max(1, m_LinesPerPage - headCount);
                int next = headCount;
                do
                {
                    List<TableRow> rows = new List<TableRow>();
                    for (int i = 0; i < headCount; i++)
                    {
                        rows.Add(table.Rows[i]);
                    }
                    for (int i = 0; i < bodyPerPage && next < table.Rows.Count; i++)
                    {
                        rows.Add(table.Rows[next++]);
                    }
                    pages.AddTable(MakePage(table, rows));
                }
                while (next < table.Rows.Count);
            }
            pages.IsFormatedNeeded = false;
            return pages;
        }

        private static FixPositionTableData MakePage(TableData table, List<TableRow> rows)
        {
            int columns = 0;
            foreach (TableRow row in rows)
            {
                columns = Math.Max(columns, row.Cells.Count);
            }
            FixPositionColumnSpec[] specs = new FixPositionColumnSpec[columns];
            int start = 1;
            for (int c = 0; c < columns; c++)
            {
                int width = 1;
                foreach (TableRow row in rows)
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
            page.Title = table.Title;
            page.Anchor = table.Anchor;
            page.AppendedTitle = table.AppendedTitle;
            foreach (TableRow row in rows)
            {
                page.Rows.Add(row.CopyRow());
            }
            return page;
        }
    }
}
