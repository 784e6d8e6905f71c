// Stand-in for the reporting library's fixed-position table (PimsReporting assembly): a report
// table for text output whose columns sit at the given character positions.
namespace PimsReporting
{
    public class FixPositionTableData : TableData
    {
        private readonly FixPositionColumnSpec[] m_ColumnSpecs;

        public FixPositionTableData(FixPositionColumnSpec[] columnSpecs)
        {
            m_ColumnSpecs = columnSpecs;
        }

        /// <summary>The layout of column <paramref name="index"/>; changes to it apply to the table.</summary>
        public FixPositionColumnSpec GetColumnSpec(int index)
        {
            return m_ColumnSpecs[index];
        }

        internal override TableData CloneData()
        {
            FixPositionColumnSpec[] specs = new FixPositionColumnSpec[m_ColumnSpecs.Length];
            for (int i = 0; i < specs.Length; i++)
            {
                specs[i] = new FixPositionColumnSpec(m_ColumnSpecs[i].StartPos, m_ColumnSpecs[i].ColumnWidth);
            }
            FixPositionTableData copy = new FixPositionTableData(specs);
            CopyInto(copy);
            return copy;
        }
    }
}
