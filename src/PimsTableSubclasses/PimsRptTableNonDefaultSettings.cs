/*
 * Turns a settings DataTable into a report table and reshapes its rendered output for HTML and for
 * fixed-position text. Each settings row becomes a row named Section, with every column declared
 * as string. The XDataTable's columns and rows are then copied into this table in order. Both
 * output adjusters keep only cells 2 to 6 of each rendered row and drop the rest.
 */
using System;
using System.Linq;
using System.Data;
using Belnelia.SupplyChain.PIMS.PimsModelData;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;
using Belnelia.SupplyChain.PIMS.PimsModelData.Util;
using PimsReporting;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses {
    public class PimsRptTableNonDefaultSettings : PimsTable {
        /// <summary>
        /// Uses the parameterless base constructor, so the name and the empty row and column
        /// collections are set here. The group order is set before BuildTable runs.
        /// </summary>
        public PimsRptTableNonDefaultSettings(DataTable settingsTable) {
            m_TableName = "Non Default Settings";
            tableRowCollection = new PimsTableRowCollection();
            tableColCollection = new PimsTableColumnCollection();
            hasTextCol = true;
            isValidated = false;
            isGenerated = false;
            isModified = false;
            StartEmpty = false;
            try {
                ValidationReportGroupOrder = "10000";
                BuildTable(settingsTable);
            } catch {
                throw;
            }
        }

        private void BuildTable(DataTable dataTable) {
            XDataTable xTable = new XDataTable(TableName, dataTable.Rows.Count, dataTable.Columns.Count);
            foreach (DataColumn dcol in dataTable.Columns) {
                xTable.AddColumn(dcol.ColumnName, typeof(string));
            }

            foreach (DataRow drow in dataTable.Rows) {
                // Every row gets the name Section, so row names do not tell rows apart.
                XDataRow xrow = xTable.AddRow("Section");
                foreach (DataColumn col in dataTable.Columns) {
                    // Values are copied as the source objects, even though each column was
                    // declared as string.
                    xrow[col.ColumnName] = drow[col.ColumnName];
                }
            }

            //columns
            int i = 0;
            foreach (XDataColumn xcol in xTable.Columns) {
                PimsTableColumn col = new PimsTableColumn(this, xcol, i);
                Columns.Add(col);
                i++;
            }

            //rows
            int j = 0;
            // A row whose construction throws is skipped without consuming an index.
            foreach (XDataRow xrow in xTable.Rows) {
                try {
                    PimsTableRow row = new PimsTableRow(this, xrow, j);
                    Rows.Add(row);
                    j++;
                } catch (Exception ex) {
                    string msg = ex.ToString();
                }
            }
        }

        /// <summary>
        /// Builds new tables of five fixed-position columns from cells 2 to 6 of each row. Each
        /// spec starts one place after the sum of the previous pair: 17 + 20 = 37, so the next
        /// starts at 38. The header flag is not carried over.
        /// </summary>
        public override TableDataList AdjustTextDataList(TableDataList list) {
            TableDataList tableWithLimitedCol = new TableDataList();
            foreach (TableData tableData in list) {
                FixPositionColumnSpec[] colSpecs = {
                        new FixPositionColumnSpec(1,15),
                        new FixPositionColumnSpec(17,20),
                        new FixPositionColumnSpec(38,50),
                        new FixPositionColumnSpec(89,20),
                        new FixPositionColumnSpec(110,20)
                };
                FixPositionTableData noHelpCD = new FixPositionTableData(colSpecs);
                noHelpCD.Anchor = tableData.Anchor;
                noHelpCD.Title = tableData.Title;
                noHelpCD.AppendedTitle = tableData.AppendedTitle;
                //for this pad a phoney rowheader
                TableRow blankRow = tableData.AddRow(1);
                foreach (TableCell cell in tableData[0].Cells) {
                    TableCell bCell = blankRow.AddCell();
                    cell.CopyCell(bCell);
                    bCell.Text = "";
                }
                //end pad

                foreach (TableRow row in tableData.Rows) {
                    TableRow wErrorRow = noHelpCD.AddRow();
                    TableCell c2 = row[2];
                    TableCell c3 = row[3];
                    TableCell c4 = row[4];
                    TableCell c5 = row[5];
                    TableCell c6 = row[6];
                    TableCell nc2 = wErrorRow.AddCell();
                    TableCell nc3 = wErrorRow.AddCell();
                    TableCell nc4 = wErrorRow.AddCell();
                    TableCell nc5 = wErrorRow.AddCell();
                    TableCell nc6 = wErrorRow.AddCell();
                    c2.CopyCell(nc2);
                    c3.CopyCell(nc3);
                    c4.CopyCell(nc4);
                    c5.CopyCell(nc5);
                    c6.CopyCell(nc6);
                }
                tableWithLimitedCol.AddTable(noHelpCD);
            }
            return tableWithLimitedCol;
        }

        /// <summary>
        /// Copies cells 2 to 6 and the header flag of each row into a new list. Cells 0 and 1 are
        /// dropped, and a row with fewer than seven cells makes the indexer fail.
        /// </summary>
        public override TableDataList AdjustHtmlDataList(TableDataList list)
        {
            TableDataList tableWithLimitedCol = new TableDataList();
            foreach (TableData tableData in list) {
                TableData noErrorCodeTable = tableWithLimitedCol.AddTable();
                noErrorCodeTable.Anchor = tableData.Anchor;
                noErrorCodeTable.Title = tableData.Title;
                noErrorCodeTable.AppendedTitle = tableData.AppendedTitle;
                foreach (TableRow row in tableData.Rows) {
                    TableRow wErrorRow = noErrorCodeTable.AddRow();
                    TableCell c2 = row[2];
                    TableCell c3 = row[3];
                    TableCell c4 = row[4];
                    TableCell c5 = row[5];
                    TableCell c6 = row[6];
                    TableCell nc2 = wErrorRow.AddCell();
                    TableCell nc3 = wErrorRow.AddCell();
                    TableCell nc4 = wErrorRow.AddCell();
                    TableCell nc5 = wErrorRow.AddCell();
                    TableCell nc6 = wErrorRow.AddCell();
                    c2.CopyCell(nc2);
                    c3.CopyCell(nc3);
                    c4.CopyCell(nc4);
                    c5.CopyCell(nc5);
                    c6.CopyCell(nc6);
                    wErrorRow.AsHead = row.AsHead;
                }
            }
            return tableWithLimitedCol;
        }

        public override bool IsToValidationReport
        {
            get
            {
                return true;
            }
        }
    }  
}
