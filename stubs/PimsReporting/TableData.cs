// Stand-in for the reporting library's report table (PimsReporting assembly): a titled list of
// rows; one TableData is one table (or one page of a table) of a report.
using System;
using System.Collections.Generic;

namespace PimsReporting
{
    public class TableData
    {
        private readonly List<TableRow> m_Rows = new List<TableRow>();

        public string Title { get; set; }

        public string Anchor { get; set; }

        public string AppendedTitle { get; set; }

        public List<TableRow> Rows
        {
            get { return m_Rows; }
        }

        /// <summary>Row by position; a missing position throws IndexOutOfRangeException.</summary>
        public TableRow this[int index]
        {
            get
            {
                if (index < 0 || index >= m_Rows.Count)
                {
                    throw new IndexOutOfRangeException();
                }
                return m_Rows[index];
            }
        }

        /// <summary>Appends a new, empty row.</summary>
        public TableRow AddRow()
        {
            return AddRow(m_Rows.Count);
        }

        /// <summary>Inserts a new, empty row at <paramref name="index"/>.</summary>
        public TableRow AddRow(int index)
        {
            TableRow row = new TableRow();
            m_Rows.Insert(index, row);
            return row;
        }

        /// <summary>A deep copy of this table (same type, copied rows and cells).</summary>
        internal virtual TableData CloneData()
        {
            TableData copy = new TableData();
            CopyInto(copy);
            return copy;
        }

        internal void CopyInto(TableData copy)
        {
            copy.Title = Title;
            copy.Anchor = Anchor;
            copy.AppendedTitle = AppendedTitle;
            foreach (TableRow row in m_Rows)
            {
                copy.m_Rows.Add(row.CopyRow());
            }
        }
    }
}
