/*
 * Collects static helpers for PimsTable data plus two small entry types for XDataTable.
 * ReplaceEMPTYKEY and ModifyPimsTable both rebuild a table cell by cell, skipping disabled rows
 * and columns and turning -1e30 into 1e30. ModifyPimsTable layers a modification table over a base
 * table and then runs the table's periodicity, tag-parsing and tag steps. XDataRowEntry and
 * XDataColEntry are the two halves of one XDataTable cell.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    class Utilities
    {
        /// <summary>
        /// A missing attribute reads as an empty string, so callers cannot tell an absent attribute
        /// from an empty one.
        /// </summary>
        public static string XmlGetAttribute(XmlAttribute a)
        {
            if (a == null)
                return string.Empty;
            return a.Value;
        }

        internal static PimsTable ReplaceEMPTYKEY(PimsTable orgTable)
        {
            // Starts from ReplicateTable of the original and then adds every row, even one whose
            // cells are all skipped, so row names survive while disabled cells do not.
            PimsTable modifiedTable = orgTable.ReplicateTable(orgTable.TableName);
            foreach (PimsTableRow row in orgTable.Rows)
            {
                PimsTableRow newRow = modifiedTable.AddRow(row.Name, row.Text);
                foreach (PimsTableColumn col in row.SparseColumnEntries)
                {
                    // A cell is copied only when neither its row nor its column is in the original
                    // table's disabled lists.
                    if (orgTable.DisabledRows[row.Name] == null && orgTable.DisabledCols[col.Name] == null)
                    {
                        PimsTableColumn newCol = modifiedTable.AddColumn(col.Name);
                        // Exact comparison with -1e30; every other value is copied unchanged.
                        if (row[col] == (double)-1e30)
                        {
                            newRow[newCol] = (double)1e30;
                        }
                        else
                        {
                            newRow[newCol] = row[col];
                        }
                    }
                }
            }
            return modifiedTable;
        }
        // returns the modified table but leaves the baseTable alone
        internal static PimsTable ModifyPimsTable(PimsTable baseTable, PimsTable modifications, PimsModelType modelType)
        {
            if (modifications == null)
                return baseTable;


            #region Model Specific New Model Specific - MPIMS Monthly Periodicity Modification
            // For PIMS and MPIMS models, rows and columns of the modifications that carry a period
            // are deleted from the modifications object itself, so the caller's table is changed
            // even if the merge later fails.
            if (modelType == PimsModelType.PIMS || modelType == PimsModelType.MPIMS)
            {
                foreach (PimsTableRow modRow in modifications.Rows)
                    if (modRow.Period.Value != null)
                        modRow.MarkRowForDelete = true;
                foreach (PimsTableColumn modCol in modifications.Columns)
                    if (modCol.Period.Value != null)
                        modCol.MarkColForDelete = true;
                modifications.ClearDeletedRowsAndColumns();
            }
            #endregion

            #region baseTable == null AddTags() modifications
            // With no base table, the trimmed modifications object itself is returned, not a copy.
            if (baseTable == null)
            {
                modifications.AddTags();
                return modifications;
            }
            #endregion 
            PimsTable newTable = baseTable.ReplicateTable(baseTable.TableName);

            #region Loop through modifications with try
            try
            {
                foreach (PimsTableRow modRow in modifications.Rows)
                {
                    PimsTableRow newRow = newTable.AddRow(modRow.Name, modRow.Text);

                    // AddRow already receives modRow.Text; this reassignment happens only for
                    // non-empty text, so an empty text never blanks an existing row text.
                    if (modRow.Text != "")
                    {
                        newRow.Text = modRow.Text;
                    }
                    foreach (PimsTableColumn modCol in modRow.SparseColumnEntries)
                    {
                        // Disabled rows and columns are judged by the base table, not by the
                        // modifications.
                        if (baseTable.DisabledRows[modRow.Name] == null && baseTable.DisabledCols[modCol.Name] == null)
                        {
                            PimsTableColumn newCol = newTable.AddColumn(modCol.Name);
                            if (modRow[modCol] == (double)-1e30)
                            {
                                newRow[newCol] = (double)1e30;
                            }
                            else
                            {
                                newRow[newCol] = modRow[modCol];
                            }
                        }
                    }
                }
                // These three steps run once, after all cells are merged, and in this order.
                newTable.ProcessPeriodicity();
                newTable.ParseRowColTags();
                newTable.AddTags();

            #endregion

                return newTable;
            }
            catch (Exception e)
            {
                // Any failure during merging or the final steps is shown in a message box, and the
                // method returns null instead of throwing, so callers must check for null.
                MessageBox.Show(e.Message, Strings.ErrorModifyingTable, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }
    }

    /// <summary>
    /// Row-side half of one XDataTable cell: it sits in a row's dictionary, points to its column,
    /// and holds a value that XDataTable's indexer updates together with the paired XDataColEntry.
    /// </summary>
    public class XDataRowEntry
    {
        XDataColumn xCol;
        object objectValue;

        public XDataRowEntry(XDataColumn col, object objectval)
        {
            xCol = col;
            this.objectValue = objectval;
        }

        public XDataColumn XColumn
        {
            get { return xCol; }
        }

        public object ObjectValue
        {
            get { return objectValue; }
            set { objectValue = value; }
        }
    }

    /// <summary>
    /// Column-side half of a cell: it sits in a column's dictionary and points back to its row.
    /// </summary>
    public class XDataColEntry
    {
        XDataRow xRow;
        object objectValue;

        public XDataColEntry(XDataRow row, object objectval)
        {
            xRow = row;
            this.objectValue = objectval;
        }

        public XDataRow XRow
        {
            get { return xRow; }
        }

        public object ObjectValue
        {
            get { return objectValue; }
            set { objectValue = value; }
        }
    }
}
