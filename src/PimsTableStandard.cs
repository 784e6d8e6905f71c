/*
 * Loads a table from a two-dimensional object array whose first row holds column names and whose
 * first column holds row names, with an optional TEXT column second. The constructor loads system
 * keys first, then either the data or a default structure. LoadTable fills the underlying data
 * table, gathers every failed cell conversion into one InvalidCastException, then builds the row
 * and column wrappers and parses their tags. With extended tags each name is split on ':' into
 * fields. ClearEmptyRows removes rows that hold no value in any column.
 */
using System;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableStandard : PimsTable
    {
        public PimsTableStandard(PimsModel Model, string PimsTableName, Array Data)
            : base(Model, PimsTableName)
        {
            // The virtual call runs the subclass override before the subclass constructor body, so
            // overrides may only use state already set by the base.
            LoadSystemKeys();
            if (Data != null)
            {
                LoadTable(Data);
            }
            else
                this.DefaultTableConstruct();
        }

        protected PimsTableStandard()
            : base()
        { }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // Subclasses set m_Clone to their own type first; a plain instance is made only when
            // they did not.
            if (m_Clone == null)
                m_Clone = new PimsTableStandard();
            return base.ReplicateTable(replicaName);

        }

        public override void LoadTable(Array Data)
        {
            base.LoadTable(Data);
            // The data must be a two-dimensional object array or this cast throws.
            Object[,] InputData = (Object[,])Data;

            int ncol = InputData.GetLength(1);
            int nrow = InputData.GetLength(0);

            int cstep = 1;

            bool CastError = false;
            int ErrCount = 0;


            System.Exception Excps = new System.Exception();
            // These two string columns come first, so the wrapper loop below starts at index 2 to
            // skip them.
            this.AddStringColumn("ROWNAME");
            this.AddStringColumn("TEXT");

            hasTextCol = true;
            // When the second header cell is "TEXT", data starts at column 2, otherwise at column 1.
            // The table column for input column j is recorded in colPos[j] when its column is added.
            if (InputData[0, 1] != null && InputData[0, 1].ToString() == "TEXT")
            {
                cstep = 2;
            }

            //First Load the columns..

            int[] colPos = new int[ncol];
            // Input columns with a null header are skipped and their colPos entry stays 0; the
            // others are added as double columns.
            for (int j = cstep; j < ncol; j++)
            {
                if (InputData[0, j] != null)
                {
                    colPos[j] = this.m_XTableData.Columns.Count;
                    this.m_XTableData.AddColumn(InputData[0, j].ToString(), typeof(double));
                }

            }
            // Row 0 is the header; rows with a null first cell are skipped.
            for (int i = 1; i < nrow; i++)
            {
                if (InputData[i, 0] != null)
                {
                    XDataRow NewRow = this.m_XTableData.AddRow(InputData[i, 0].ToString());

                    // Null cells under a non-null leading header become "", so reading TEXT below
                    // cannot fail on null.
                    for (int k = 0; k < cstep; k++)
                    {
                        if (InputData[0, k] != null && InputData[i, k] == null)
                        {
                            InputData[i, k] = "";
                        }
                    }

                    NewRow["ROWNAME"] = InputData[i, 0].ToString();
                    if (cstep == 2)
                        NewRow["TEXT"] = InputData[i, 1].ToString();
                    else
                        NewRow["TEXT"] = "";

                    for (int j = cstep; j < ncol; j++)
                    {
                        // Cells that begin with "*" are treated as comments and left empty;
                        // an empty string fails conversion below, and that throw is
                        // caught as a cast error.
                        if (InputData[0, j] != null && InputData[i, j] != null && !InputData[i, j].ToString().StartsWith("*"))
                        {
                            try
                            {
                                // Date cells become OLE Automation date numbers so they convert to
                                // double.
                                if (InputData[i, j].GetType().Equals(typeof(DateTime)))
                                {
                                    DateTime DtTemp = (DateTime)InputData[i, j];
                                    InputData[i, j] = DtTemp.ToOADate();
                                }
                                if (m_XTableData.Columns.ColList[colPos[j]].ColumnType == typeof(double))
                                    NewRow[m_XTableData.Columns.ColList[colPos[j]].Name] = Convert.ToDouble(InputData[i, j]);
                                else if (m_XTableData.Columns.ColList[colPos[j]].ColumnType == typeof(DateTime))
                                    NewRow[m_XTableData.Columns.ColList[colPos[j]].Name] = Convert.ToDateTime(InputData[i, j]);
                                else
                                    NewRow[m_XTableData.Columns.ColList[colPos[j]].Name] = Convert.ToString(InputData[i, j]);
                            }
                            catch
                            {
                                // Each failure is stored in Excps.Data under a running count 1, 2,
                                // ..., and loading goes on, so every bad cell is reported
                                // together.
                                CastError = true;
                                string strDesc = "Invalid calculation in " + m_XTableData.TableName + ". Check entry at row " + NewRow.Name + ", column " + m_XTableData.Columns.ColList[colPos[j]].Name + ".";
                                ErrCount++;
                                Excps.Data.Add(ErrCount, strDesc);
                            }
                        }
                    }
                }

            }
            // Throwing here, with all failures as the inner exception, leaves the wrapper columns
            // and rows unbuilt.
            if (CastError)
                throw new System.InvalidCastException("Load Table", Excps);


            // Now build the columns of the table redundant table..
            for (int j = 2; j < this.m_XTableData.Columns.Count; j++)
            {
                XDataColumn UnderLyingColumn = m_XTableData.Columns.ColList[j];
                PimsTableColumn NewColumn = new PimsTableColumn(this, UnderLyingColumn, j);
                UnderLyingColumn.PimsCol = NewColumn;
                this.tableColCollection.Add(NewColumn);
            }

            //Now Build the rows of the Table redundant class..        
            for (int i = 0; i < m_XTableData.Rows.Count; i++)
            {
                XDataRow UnderLyingRow = m_XTableData.Rows.RowList[i];
                PimsTableRow NewRow = new PimsTableRow(this, UnderLyingRow, i);
                UnderLyingRow.PimsRow = NewRow;
                this.tableRowCollection.Add(NewRow);
            }
            hasTextCol = true;
            // Tags are parsed only after both wrapper collections exist.
            this.ParseRowColTags();
        }
        public override void ParseRowColTags()
        {
            // Tags are cleared first, then columns are parsed before rows.
            this.ClearRowColTags();
            foreach (PimsTableColumn Col in this.Columns)
            {
                this.ParseColumnTag(Col);
            }
            foreach (PimsTableRow Row in this.Rows)
            {
                this.ParseRowTag(Row);
            }
        }
        public override void ParseRowTag(PimsTableRow pRow)
        {
            pRow.ClearTags();
            if (MainModel.Settings.ExtendedTags)
            {
                // "A:B:C" gives fields A, B and C; without extended tags the fields stay cleared
                // for subclasses to fill.
                string[] tempSplit = pRow.Name.Split(':');
                pRow.Field.LoadSet(tempSplit);
                
            }
        }
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            pCol.ClearTags();
            if (MainModel.Settings.ExtendedTags)
            {
                string[] tempSplit = pCol.Name.Split(':');
                pCol.Field.LoadSet(tempSplit);               
            }
        }
        /// <summary>
        /// Clears Empty Rows from actual rows collection. - This helps in scenario where SCALE table is edited
        /// and empty/deleted rows are to be removed from collection - and other tables which might
        /// do Table specific validation can go on...otherwise blank rows will introduce errors
        /// in these other table specific validations...
        /// </summary>
        public void ClearEmptyRows()
        {
            foreach (PimsTableRow Row in Rows)
            {
                // A row counts as empty only if every column is EMPTYVAL; with no columns every
                // row is marked and removed.
                bool bRowIsEmpty = true;
                foreach (PimsTableColumn Col in Columns)
                {
                    if (Row[Col] != EMPTYVAL)
                    {
                        bRowIsEmpty = false;
                        break;
                    }
                }
                Row.MarkRowForDelete = bRowIsEmpty;
            }
            ClearDeletedRows();
        }
    }
}
