// Stand-in for the reporting library's table list (PimsReporting assembly): the tables (or pages)
// that make up one report section.
using System;
using System.Collections;
using System.Collections.Generic;

namespace PimsReporting
{
    public class TableDataList : IEnumerable, ICloneable
    {
        private readonly List<TableData> m_Tables = new List<TableData>();

        /// <summary>Set by the report tables once a list is laid out; nothing here reads it.</summary>
        public bool IsFormatedNeeded { get; set; }

        public TableData this[int index]
        {
            get { return m_Tables[index]; }
        }

        /// <summary>Appends a new, empty table.</summary>
        public TableData AddTable()
        {
            TableData table = new TableData();
            m_Tables.Add(table);
            return table;
        }

        public void AddTable(TableData table)
        {
            m_Tables.Add(table);
        }

        /// <summary>A deep copy: changing the copy's tables, rows or cells leaves this list unchanged.</summary>
        public object Clone()
        {
            TableDataList copy = new TableDataList();
            foreach (TableData table in m_Tables)
            {
                copy.m_Tables.Add(table.CloneData());
            }
            return copy;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Tables.GetEnumerator();
        }
    }
}
