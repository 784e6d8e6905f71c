/*
 * Builds the utility disposition map, with the same layout as the stream map but one row per
 * utility. Each row holds the utility's alternate tag, its description, signs for its Typ, Pool
 * and Blend markers, and one column per submodel marking consumption (+), production (-) or both
 * (*). MakePimsRptTableUtilityDisp fills a DataTable, and BuildTable copies it into this table's
 * columns and rows, with the utility name as each row's name. When printed, MakeVerticalTextText
 * formats the pages through the saved PagingTableReport and stacks every header from CHEK onward
 * into four one-character rows. m_bHtmlData chooses between the fixed-header, centered layout and
 * the base or left-aligned one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Belnelia.SupplyChain.PIMS.PimsModelData.Util;
using PimsReporting;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses
{
    public class PimsRptTableUtilityDisp : PimsTable
    {
        /// <summary>
        /// Starts as true, so the fixed header lengths and centered cells apply unless IsHtmlData
        /// is set to false before the report reads them.
        /// </summary>
        private bool m_bHtmlData = true;
        /// <summary>
        /// Built on the first read in HTML mode and returned again on later reads.
        /// </summary>
        private Dictionary<int, int> m_FixedColumnHeaderLength;
        /// <summary>
        /// Saved by the constructor so that MakeVerticalTextText can format the page list before
        /// turning its headers vertical.
        /// </summary>
        private PagingTableReport m_pimsReport;

        public PimsRptTableUtilityDisp(PimsModel pimsModel, PagingTableReport pimsReport)
            : base(pimsModel, "Utility Disposition Map")
        {
            try
            {
                m_pimsReport = pimsReport;
                ValidationReportGroupOrder = "92000";
                MakePimsRptTableUtilityDisp(pimsModel);
            }
            catch
            {
                throw;
            }
        }

        void MakePimsRptTableUtilityDisp(PimsModel pimsModel)
        {
            var dataTable = new DataTable("Stream Disposition map");

            // Utility names go into the column headed STREAM, which TableRowNameHeader also
            // returns, so the layout matches the stream map.
            dataTable.Columns.Add(new DataColumn("STREAM", typeof(string)));
            dataTable.Columns.Add(new DataColumn("ALT", typeof(string)));
            dataTable.Columns.Add(new DataColumn("TEXT", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CHEK", typeof(string)));
            dataTable.Columns.Add(new DataColumn("P/S", typeof(string)));
            dataTable.Columns.Add(new DataColumn("BLND", typeof(string)));

            foreach (PimsTable submodel in pimsModel.Submodels)
            {
                // Submodel TableNames become column names, so a name already in the table makes
                // Add throw, and the constructor rethrows the exception.
                dataTable.Columns.Add(new DataColumn(submodel.TableName, typeof(string)));
            }

            foreach (var u in pimsModel.Tags.UtilityList)
            {
                var dataRow = dataTable.NewRow();

                var strUtlName = u.Name == null ? "" : u.Name;
                var strUtlDescription = u.Description == null ? "" : u.Description;
                // AltUtlTags may return null, in which case ALT is set to an empty string; a null
                // name or description becomes an empty string in STREAM or TEXT.
                var utlAltTag = pimsModel.Tags.AltUtlTags(u.Name);

                dataRow["STREAM"] = strUtlName;

                if (utlAltTag != null)
                {
                    dataRow["ALT"] = utlAltTag.Utility.Name;
                }
                else
                {
                    dataRow["ALT"] = "";
                }

                dataRow["TEXT"] = strUtlDescription;

                var TypeStr = "";
                // For the Typ marker, Consumed gives +, Produced gives -, and any other value
                // leaves CHEK blank.
                if (u.TagMap[(int)PimsMarkers.Typ] == MaterialUsage.Consumed)
                {
                    TypeStr = "+";
                }
                else if (u.TagMap[(int)PimsMarkers.Typ] == MaterialUsage.Produced)
                {
                    TypeStr = "-";
                }

                dataRow["CHEK"] = TypeStr;

                var PSStr = "";
                if (u.TagMap[(int)PimsMarkers.Pool] == MaterialUsage.Consumed)
                {
                    PSStr = "+";
                }
                else if (u.TagMap[(int)PimsMarkers.Pool] == MaterialUsage.Produced)
                {
                    PSStr = "-";
                }
                else if (u.TagMap[(int)PimsMarkers.Pool] == (MaterialUsage.Produced | MaterialUsage.Consumed))
                {
                    PSStr = "*";
                }

                dataRow["P/S"] = PSStr;

                var BLNDStr = "";
                // Blend checks only Consumed and Produced on their own, so a combined value gives
                // a blank BLND.
                if (u.TagMap[(int)PimsMarkers.Blend] == MaterialUsage.Consumed)
                {
                    BLNDStr = "+";
                }
                else if (u.TagMap[(int)PimsMarkers.Blend] == MaterialUsage.Produced)
                {
                    BLNDStr = "-";
                }

                dataRow["BLND"] = BLNDStr;

                var DispStr = "";
                foreach (PimsTable submodel in pimsModel.Submodels)
                {
                    // Testing both lists first lets a utility in both show * rather than +; a
                    // submodel that neither consumes nor produces the utility gives a blank cell.
                    if (u.Consumed.Contains(submodel.TableName) && u.Produced.Contains(submodel.TableName))
                    {
                        DispStr = "*";
                    }
                    else if (u.Consumed.Contains(submodel.TableName))
                    {
                        DispStr = "+";
                    }
                    else if (u.Produced.Contains(submodel.TableName))
                    {
                        DispStr = "-";
                    }
                    else
                    {
                        DispStr = "";
                    }
                    dataRow[submodel.TableName] = DispStr;
                }
                dataTable.Rows.Add(dataRow);
            }

            BuildTable(dataTable);
        }

        void BuildTable(DataTable dataTable)
        {
            var xTable = new XDataTable(TableName, dataTable.Rows.Count, dataTable.Columns.Count);

            foreach (DataColumn dataColumn in dataTable.Columns)
            {
                // STREAM becomes the row name passed to AddRow and is therefore not added as a
                // data column.
                if (dataColumn.ColumnName == "STREAM")
                {
                    continue;
                }
                xTable.AddColumn(dataColumn.ColumnName, typeof(string));
            }

            foreach (DataRow dataRow in dataTable.Rows)
            {
                var XRow = xTable.AddRow(dataRow["STREAM"].ToString());
                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    XRow[dataColumn.ColumnName] = dataRow[dataColumn.ColumnName];
                }
            }

            var i = 0;
            foreach (var xColumn in xTable.Columns)
            {
                var column = new PimsTableColumn(this, xColumn, i);
                Columns.Add(column);

                i++;
            }

            // j counts only the rows that were added, so a row whose construction throws is
            // dropped without leaving a gap in the indices.
            var j = 0;
            foreach (var xRow in xTable.Rows)
            {
                try
                {
                    var row = new PimsTableRow(this, xRow, j);
                    Rows.Add(row);
                    j++;
                }
                catch (Exception ex)
                {
                    string sEx = ex.ToString();
                }
            }
        }

        #region Base Class Overrides
        public override string TableRowNameHeader
        {
            get
            {
                return "STREAM";
            }
        }

        public override int ColumnPerPage
        {
            get
            {
                // Column count plus one, so every column falls on a single page: 5 fixed columns
                // and 2 submodels give 7 columns and a value of 8.
                return Columns.ToList().Count + 1;
            }
        }

        public override bool IsVertical
        {
            get
            {
                return true;
            }
        }

        public override int TextColPosition
        {
            get
            {
                return 2;
            }
        }

        public override int? VerticalColPosition
        {
            get
            {
                // Vertical headers start at column 3, where MakeVerticalTextText begins writing
                // stacked characters.
                return 3;
            }
        }

        public override bool HasFixedColumnHeaderLength
        {
            get
            {
                // HTML mode always fixes header lengths; otherwise the base class answers.
                if (m_bHtmlData)
                {
                    return true;
                }

                return base.HasFixedColumnHeaderLength;
            }
        }

        public override Dictionary<int, int> FixedColumnHeaderLength
        {
            get
            {
                if (m_bHtmlData)
                {
                    if (m_FixedColumnHeaderLength == null)
                    {
                        m_FixedColumnHeaderLength = new Dictionary<int, int>();
                        // Positions 0 and 1 get a header length of 50.
                        m_FixedColumnHeaderLength.Add(0, 50);
                        m_FixedColumnHeaderLength.Add(1, 50);
                    }
                    return m_FixedColumnHeaderLength;
                }

                return base.FixedColumnHeaderLength;
            }
        }

        public override CellAlignment? DataCellAlignment
        {
            get
            {
                if (m_bHtmlData)
                {
                    // Centered for HTML output, otherwise left-aligned without consulting the base
                    // class.
                    return CellAlignment.Centered;
                }

                return CellAlignment.Left;
            }
        }
        #endregion

        #region PimsModelData Interface
        public bool IsHtmlData
        {
            set
            {
                m_bHtmlData = value;
            }
            get
            {
                return m_bHtmlData;
            }
        }
        #endregion

        #region Child class specific methods
        public override TableDataList MakeVerticalTextText(TableDataList list)
        {
            // Formatting happens here first; list is then used only for its header row and
            // first-row cell count, and vList receives every change.
            list = m_pimsReport.FormatTableList(list);

            list.IsFormatedNeeded = false; // Because still it is vertical text

            var vList = (TableDataList)list.Clone();

            var td0 = list[0];
            var firstRow = td0[0];
            // The first page's first row sets colLen, which both loops below use for every page.
            var colLen = firstRow.Cells.Count;

            foreach (TableData newTd in vList)
            {
                // Three blank rows are added at position 0 on each page, so with the header row,
                // which is then read at index 3, each page has four rows for the four header
                // characters.
                TableRow newTr0 = newTd.AddRow(0);
                TableRow newTr1 = newTd.AddRow(0);
                TableRow newTr2 = newTd.AddRow(0);
                var oldTr3 = newTd[3]; //  Which row has text

                for (var i = 0; i < colLen; i++)
                {
                    TableCell newTc0 = newTr0.AddCell();
                    TableCell newTc1 = newTr1.AddCell();
                    TableCell newTc2 = newTr2.AddCell();

                    var oldTc = oldTr3[i];

                    // The new cells copy the header cell's formatting and then lose its text,
                    // leaving room for one character each.
                    oldTc.CopyCell(newTc0);
                    oldTc.CopyCell(newTc1);
                    oldTc.CopyCell(newTc2);
                    newTc0.Text = ""; // First
                    newTc1.Text = ""; // Second
                    newTc2.Text = ""; // Third
                }
            }

            var vertLists = new List<Quart<string>>();
            foreach (TableData td in list)
            {
                var bBeginIndex = false;
                var tr0 = td.Rows[0];
                // Entries are collected from the CHEK cell onward, CHEK included, on every page;
                // the ALT and TEXT headers before it are skipped.
                for (var k = 0; k < tr0.Cells.Count; k++)
                {
                    var cellText = tr0[k].Text;
                    if (cellText == "CHEK")
                    {
                        bBeginIndex = true;
                    }

                    // Short names are padded with leading spaces to 4 characters, so " P/S"; longer
                    // names are cut to 4 characters.
                    if (bBeginIndex)
                    {
                        if (cellText.Length < 4)
                        {
                            cellText = cellText.PadLeft(4);
                        }

                        if (cellText.Length > 4)
                        {
                            cellText = cellText.Substring(0, 4);
                        }

                        // An empty header was padded to four spaces above, so its Quart holds four
                        // blanks.
                        var quart = new Quart<string>(cellText[0].ToString(), cellText[1].ToString(),
                            cellText[2].ToString(), cellText[3].ToString());
                        vertLists.Add(quart);
                    }
                }
            }

            foreach (TableData td in vList)
            {
                var tr0 = td[0];
                var tr1 = td[1];
                var tr2 = td[2];
                var tr3 = td[3];
                // The header characters are matched by offset, with column 3 taking vertLists[0],
                // the CHEK entry from the first page, so the mapping relies on CHEK sitting at
                // column 3.
                for (var k = 3; k < colLen; k++)
                {
                    TableCell tc0 = tr0[k];
                    TableCell tc1 = tr1[k];
                    TableCell tc2 = tr2[k];
                    TableCell tc3 = tr3[k];
                    var vc = vertLists[k - 3];
                    // One character per row from the top: "BLND" puts B in row 0, L in row 1, N in
                    // row 2 and D in row 3.
                    tc0.Text = vc.First;
                    tc1.Text = vc.Second;
                    tc2.Text = vc.Third;
                    tc3.Text = vc.Fourth;

                    if (td is FixPositionTableData)
                    {
                        var newData = (FixPositionTableData)td;
                        FixPositionColumnSpec columnSpec = newData.GetColumnSpec(k);
                        // Fixed-position pages keep column 3's start and give every later header
                        // column width 1, starting two past the previous one, which was already
                        // placed in the prior pass: 40, then 42, then 44.
                        if (k == 3)
                        {
                            columnSpec.StartPos = columnSpec.StartPos; // This is mandatory for the first column
                            columnSpec.ColumnWidth = 1;
                        }
                        else
                        {
                            FixPositionColumnSpec prevColumnSpec = newData.GetColumnSpec(k - 1);
                            columnSpec.StartPos = prevColumnSpec.StartPos + 1 + 1;
                            columnSpec.ColumnWidth = 1;
                        }
                    }
                }
            }

            return vList;
        }
        #endregion

        #region Derived class specific properties
        public override bool IsToValidationReport
        {
            get
            {
                return true;
            }
        }
        #endregion

    }
}
