/*
 * Builds the error summary table from the session's message stack, then reshapes its rendered
 * output for HTML and for fixed-position text. Suppressed messages and those with ID W753 are
 * filtered out first, so the row count passed to the XDataTable matches the rows written. Each
 * kept message becomes one row of code, message text, row, column and table. These rows are then
 * copied into this table's columns and rows. Both output adjusters keep only cells 2 to 6 of each
 * rendered row.
 */
using System;
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.PimsModelData;
using PimsReporting;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses {
    public class PimsRptTableErrorSummary : PimsTable {
        /// <summary>
        /// Uses the parameterless base constructor, so the name and the empty row and column
        /// collections are set here before BuildTable fills them.
        /// </summary>
        public PimsRptTableErrorSummary() {
            m_TableName = "Error Summary";
            tableRowCollection = new PimsTableRowCollection();
            tableColCollection = new PimsTableColumnCollection();
            hasTextCol = true;
            isValidated = false;
            isGenerated = false;
            isModified = false;
            StartEmpty = false;
            try {
                ValidationReportGroupOrder = "00000";
                BuildTable();
            } catch {
                throw;
            }
        }

        private void BuildTable() {
            int numRows = 0;
            int numCols = 5;
            List<PimsMessage> filteredMessages = new List<PimsMessage>();
            foreach (PimsMessage pmsg in PimsSession.Singleton.MessageStack) {
                if (pmsg.IsSuppressed || pmsg.MessageID == "W753") {
                    // suppressed message does not go into the validation report
                    // W753 should not go into validation report either.
                    continue;
                }

                numRows++;
                filteredMessages.Add(pmsg);
            }

            XDataTable xTable = new XDataTable("Error Summary", numRows, numCols);
            xTable.AddColumn("Code", typeof(string));
            xTable.AddColumn("Message", typeof(string));
            xTable.AddColumn("Row", typeof(string));
            xTable.AddColumn("Col", typeof(string));
            xTable.AddColumn("Table", typeof(string));

            for (int i = 0; i < numRows; i++) {
                // Row names are Error0, Error1 and so on, in stack order of the kept messages.
                XDataRow xrow = xTable.AddRow("Error" + i.ToString());
                xrow["Code"] = filteredMessages[i].MessageID;
                if (filteredMessages[i].MessageRow != "DEFAULT") {
                    xrow["Row"] = filteredMessages[i].MessageRow;
                } else {
                    xrow["Row"] = "";
                }
                if (filteredMessages[i].MessageCol != "DEFAULT") {
                    xrow["Col"] = filteredMessages[i].MessageCol; ;
                } else {
                    xrow["Col"] = "";
                }
                // Only the first entry of MessageTable is shown; an empty array gives a blank
                // cell.
                if (filteredMessages[i].MessageTable.Length != 0) {
                    xrow["Table"] = filteredMessages[i].MessageTable[0];
                } else {
                    xrow["Table"] = "";
                }

                // The message text is everything after the first period of the formatted message.
                // For example, abc. def gives " def" with its leading space kept. With no period,
                // IndexOf returns -1 and the whole string is kept.
                string s = filteredMessages[i].ToString();
                int index = s.IndexOf(".");
                xrow["Message"] = s.Substring(index + 1);
            }

            int j = 0;
            foreach (XDataColumn xcol in xTable.Columns) {
                PimsTableColumn col = new PimsTableColumn(this, xcol, j);
                Columns.Add( col);
                j++;
            }

            // A row whose construction throws is skipped without consuming an index.
            int k = 0;
            foreach (XDataRow xrow in xTable.Rows) {            
                try {
                    PimsTableRow row = new PimsTableRow(this, xrow, k);
                    Rows.Add(row);
                    k++;
                } catch (Exception ex) {
                    string msg = ex.ToString();
                }
                
            }
        }

        /// <summary>
        /// Returns a new list in which each row keeps only cells 2 to 6 and its header flag. Cells
        /// 0 and 1 are dropped, and every row needs at least seven cells or the indexer fails.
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

        /// <summary>
        /// Applies the same reshaping for text output, using five fixed positions. Each spec starts
        /// one place after the sum of the previous pair: 8 + 84 = 92, so the next starts at 93.
        /// </summary>
        public override TableDataList AdjustTextDataList(TableDataList list) {
            TableDataList tableWithLimitedCol = new TableDataList();
            foreach (TableData tableData in list) {
                FixPositionColumnSpec[] colSpecs = {
                        new FixPositionColumnSpec(1,6),
                        new FixPositionColumnSpec(8,84),
                        new FixPositionColumnSpec(93,10),
                        new FixPositionColumnSpec(104,10),
                        new FixPositionColumnSpec(115,10)
                };
                FixPositionTableData noErrorCodeTable = new FixPositionTableData(colSpecs);
                noErrorCodeTable.Anchor = tableData.Anchor;
                noErrorCodeTable.Title = tableData.Title;
                noErrorCodeTable.AppendedTitle = tableData.AppendedTitle;
                //for this pad a phoney rowheader
                TableRow blankRow = tableData.AddRow(1);
                foreach (TableCell cell in tableData[0].Cells) {
                    TableCell bCell = blankRow.AddCell();
                    cell.CopyCell(bCell);
                    bCell.Text = "";
                }
                //end pad

                foreach (TableRow row in tableData.Rows) {
                    // Unlike the HTML version, this copy does not carry over the header flag.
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
                }
                tableWithLimitedCol.AddTable(noErrorCodeTable);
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
