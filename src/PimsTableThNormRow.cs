/*
 * Wraps one data row of a table and reads or writes typed cells of its underlying XDataRow by
 * column name. GetDateTimeValue joins a Date column and a Time column into one DateTime. TextValue
 * reads string cells, with an upper-case name fallback. SetTextValue writes only into string-typed
 * columns. Name is the row index as text, and Text is a separate string kept only in this object,
 * starting empty.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    using System;

    public class PimsTableThNormRow : PimsTableRow
    {
        protected string text;

        public PimsTableThNormRow(PimsTable parTable, XDataRow pXDataRow, int rowIdx) : base(parTable, pXDataRow, rowIdx)
        {
            this.text = "";
        }

        /// <summary>
        /// Returns false only when neither a DateTime-typed Date cell nor a DateTime-typed Time
        /// cell holds a value; mergedDT is then the current time. With both, the date cell's time
        /// of day is subtracted and the time cell's is added, so a Date of some day at 08:15 and a
        /// Time at 14:30 give that day at 14:30. With only one, that cell is returned unchanged.
        /// </summary>
        public bool GetDateTimeValue(out DateTime mergedDT)
        {
            mergedDT = DateTime.Now;
            bool hasDate = false;
            bool hasTime = false;
            DateTime dateValue = DateTime.Now;
            DateTime timeValue = DateTime.Now;
            if ((base.xRow.ParentTable.Columns["Date"] != null) && (base.xRow.ParentTable.Columns["Date"].ColumnType == typeof(DateTime)))
            {
                object dateCell = base.xRow["Date"];
                if (dateCell != null)
                {
                    dateValue = (DateTime) dateCell;
                    hasDate = true;
                }
            }
            if ((base.xRow.ParentTable.Columns["Time"] != null) && (base.xRow.ParentTable.Columns["Time"].ColumnType == typeof(DateTime)))
            {
                object timeCell = base.xRow["Time"];
                if (timeCell != null)
                {
                    timeValue = (DateTime) timeCell;
                    hasTime = true;
                }
            }
            if (!hasDate && !hasTime)
            {
                return false;
            }
            if (hasDate)
            {
                mergedDT = dateValue;
                if (hasTime)
                {
                    // This steps back to midnight of the date first; without it, the time parts
                    // would be added onto the date's own time of day.
                    mergedDT = mergedDT.AddHours(-dateValue.Hour);
                    mergedDT = mergedDT.AddMinutes(-dateValue.Minute);
                    mergedDT = mergedDT.AddSeconds(-dateValue.Second);
                    mergedDT = mergedDT.AddMilliseconds(-dateValue.Millisecond);
                    mergedDT = mergedDT.AddHours(timeValue.Hour);
                    mergedDT = mergedDT.AddMinutes(timeValue.Minute);
                    mergedDT = mergedDT.AddSeconds(timeValue.Second);
                    mergedDT = mergedDT.AddMilliseconds(timeValue.Millisecond);
                }
            }
            else
            {
                mergedDT = timeValue;
            }
            return true;
        }

        /// <summary>
        /// Writes sval and returns true only if the column exists and is typed string; any other
        /// column is left untouched and false is returned.
        /// </summary>
        public bool SetTextValue(string colname, string sval)
        {
            if (base.xRow.ParentTable.Columns[colname] == null)
            {
                return false;
            }
            if (base.xRow.ParentTable.Columns[colname].ColumnType == typeof(string))
            {
                base.xRow[colname] = sval;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads a string cell, returning an empty string for a missing column or for a null or
        /// non-string value.
        /// </summary>
        public string TextValue(string colname)
        {
            object value;
            if (base.xRow.ParentTable.Columns[colname] == null)
            {
                // When the exact name is absent, a column matches if its name in upper case equals
                // colname, so the caller must pass upper case: "DATE" finds a column named "Date",
                // but "date" finds nothing.
                foreach (XDataColumn column in base.xRow.ParentTable.Columns.ColList)
                {
                    if (column.Name.ToUpper() == colname)
                    {
                        value = base.xRow[column.Name];
                        if ((value != null) && (value is string))
                        {
                            return (string) value;
                        }
                        return "";
                    }
                }
                return "";
            }
            value = base.xRow[colname];
            if ((value != null) && (value is string))
            {
                return (string) value;
            }
            return "";
        }

        public override string Name
        {
            get
            {
                // Rows are named by their position, not by any cell value.
                return base.rowIndex.ToString();
            }
        }

        public override string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }
    }
}
