// Stand-in for the reporting library's report row (PimsReporting assembly): an ordered list of
// cells, optionally marked as a heading row.
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    public class TableRow
    {
        private readonly List<TableCell> m_Cells = new List<TableCell>();

        public List<TableCell> Cells
        {
            get { return m_Cells; }
        }

        /// <summary>True for a heading row.</summary>
        public bool AsHead { get; set; }

        /// <summary>Cell by position; a missing position throws IndexOutOfRangeException, as the
        /// report scans expect (PimsRptTableBlnOptions).</summary>
        public TableCell this[int index]
        {
            get
            {
                if (index < 0 || index >= m_Cells.Count)
                {
                    throw new IndexOutOfRangeException();
                }
                return m_Cells[index];
            }
        }

        public TableCell AddCell()
        {
            TableCell cell = new TableCell();
            m_Cells.Add(cell);
            return cell;
        }

        internal TableRow CopyRow()
        {
            TableRow copy = new TableRow();
            copy.AsHead = AsHead;
            foreach (TableCell cell in m_Cells)
            {
                cell.CopyCell(copy.AddCell());
            }
            return copy;
        }
    }
}
