using System;
using System.Collections;
using System.Diagnostics;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// PIMS Instance of PimsTable
    /// </summary>
    public class PimsTableSWING : PimsTableStandard
    {
        /// <summary>
        /// PIMS Table custructor
        /// </summary>
        /// <param name="Model">PimsModel this table belongs to</param>
        /// <param name="Data">Data to be stored in this table</param>
        public PimsTableSWING(PimsModel Model, Array Data)
            : base(Model, "SWING", Data)
        {
            
        }
        /// <summary>
        /// make a new PimsTableSWING, only to be used by the ReplicateTable function
        /// </summary>
        protected PimsTableSWING()
        {
            // no other parameters necessary, no default construction necessary, this constructor is not to be exposed
        }

        /// <summary>
        /// called to duplicate this table
        /// </summary>
        /// <param name="replicaName">name of the new duplicate table</param>
        /// <returns>a new PimsTableSWING named replicaName</returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // The fresh instance is left in m_Clone so the base ReplicateTable fills this subclass
            // type instead of a plain base instance; the base takes and clears it.
            m_Clone = new PimsTableSWING();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// validate this SWING table - swing factors exist between -1.0 and 1.0, AND within a stream...whew
        /// </summary>
        /// <returns>true if valid, false if not</returns>
        public override bool Validate()
        {
            bool returnBool = base.Validate();

            // With no columns there is nothing to check beyond the base validation.
            if (Columns.ColumnList.Count == 0)
                return returnBool;

            // The checks run over the model's SWING table, and the conflict message carries this
            // table's name.
            PimsTable SwingTable = m_ParentModel.SWING;

            foreach (PimsTableColumn pCol in SwingTable.Columns)
            {
                foreach (PimsTableRow pRow in SwingTable.Rows)
                {
                    double data = pRow[pCol];
                    // 1e+30 marks an empty cell; such cells are skipped by both the range check
                    // and the conflict check.
                    if (data != 1e+30)
                    {
                        // Factors must lie in [-1, 1] inclusive; out-of-range values are reported
                        // and not checked for stream conflicts.
                        if (data < -1 || data > 1)
                        {
                            returnBool = false;
                            PimsMessage pMsg = new PimsMessage("IDS_E342", new string[] { SwingTable.TableName }, "", "", new string[] { SwingTable.TableName, data.ToString(), pRow.Name, pCol.Name });
                            PimsSession.Singleton.PimsMessages.Add(pMsg);
                        }
                        else if (data > 0)
                        {
                            //this is where the gross error will be logged - when a later row of the same column
                            //shares one of the stream names, report it
                            string rowName1 = pRow.Field[0];
                            string rowName2 = pRow.Field[1];
                            foreach (PimsTableRow pRow2 in SwingTable.Rows)
                            {
                                // Only later rows are compared, so each conflicting pair is
                                // reported once from its earlier row and never against itself.
                                if (pRow2[pCol] != 1e+30 && pRow2[pCol] > 0 && pRow2.Index > pRow.Index)
                                {
                                    // A conflict is a later positive factor whose first stream
                                    // equals this row's second stream, or whose second stream
                                    // equals this row's first stream, so the two factors chain
                                    // through one stream.
                                    if (pRow2.Field[0] == rowName2 || pRow2.Field[1] == rowName1)  //logic for reporting messages is one name = one swing factor
                                    {
                                        string reportRowName = rowName1;
                                        // The name reported is the row's second stream when its
                                        // second field matches rowName2, otherwise its first
                                        // stream.
                                        if (pRow.Field[1] == rowName2)
                                        {
                                            reportRowName = rowName2;
                                        }
                                        returnBool = false;
                                        PimsMessage pMsg = new PimsMessage("IDS_E480", new string[] { TableName }, pRow.Name, pCol.Name, new string[] { reportRowName, pCol.Name });
                                        PimsSession.Singleton.PimsMessages.Add(pMsg);
                                    }
                                }
                            }

                        }

                    }
                }
            }
            return returnBool;

        }

       /// <summary>
       /// parse a row's tag into stream1 & stream2
       /// </summary>
       /// <param name="pRow">row to parse, duh</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);

            // With extended tags the base parse has already filled Field, so at least two fields
            // must exist here.
            if (MainModel.Settings.ExtendedTags)
            {
                // parse the two streams from the row name
                pRow.Material.Add(pRow.Field[0]);
                pRow.Material.Add(pRow.Field[1]);
            }
            else
            {
                // parse the two streams from the row name
                if (pRow.Name.Length > 3)
                {
                    pRow.Field.Add(pRow.Name.Substring(0, 3));
                    pRow.Field.Add(pRow.Name.Substring(3));
                    pRow.Material.Add(pRow.Field[0]);
                    pRow.Material.Add(pRow.Field[1]);
                }
            }
        }

        /// <summary>
        /// add the tags to the column - user is column name
        /// </summary>
        /// <param name="pCol">guess</param>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);

            if (MainModel.Settings.ExtendedTags)
            {

                for (int i = 0; i < pCol.Field.Count; i++)
                {
                    pCol.User.Add(pCol.Field[i]);
                }
            }
            else
            {
                //there is no tag separation on swing factors - the user tag is the column name
                pCol.Field.Add(pCol.Name);
                pCol.User.Add(pCol.Name);
            }

        }
    }

   

    /// <summary>
    /// this is just extra space in the PimsTable file description
    /// </summary>
    public class PimsTableTagFields
    {
        private ArrayList fldArrayList;

        /// <summary>
        /// default constructor
        /// </summary>
        public PimsTableTagFields()
        {
            fldArrayList = new ArrayList(3);
        }

        /// <summary>
        /// construct using string[] flds
        /// </summary>
        /// <param name="flds">init strings</param>
        public PimsTableTagFields(string[] flds)
            : this()
        {
            SetTagFields(flds);
        }

        /// <summary>
        /// construct using ArrayList of strings
        /// </summary>
        /// <param name="flds">string tags</param>
        public PimsTableTagFields(ArrayList flds)
            : this()
        {
            SetTagFields(flds);
        }

        /// <summary>
        /// return the entire string list
        /// </summary>
        public ArrayList TagFieldList
        {
            get
            {
                return fldArrayList;
            }
        }

        /// <summary>
        /// return the string at index
        /// </summary>
        /// <param name="fldIdx">index</param>
        /// <returns>the string at index</returns>
        public string this[int fldIdx]
        {
            get
            {
                return (string)fldArrayList[fldIdx];
            }

            set
            {
                fldArrayList[fldIdx] = value;
            }
        }

        /// <summary>
        /// get count of strings (should be 3)
        /// </summary>
        public int Count
        {
            get
            {
                return fldArrayList.Count;
            }
        }

        /// <summary>
        /// set the strings
        /// </summary>
        /// <param name="flds">array of strings</param>
        public void SetTagFields(string[] flds)
        {
            fldArrayList.Clear();
            foreach (string fld in flds)
            {
                fldArrayList.Add(fld);
            }
        }

        /// <summary>
        /// set the strings
        /// </summary>
        /// <param name="flds">ArrayList of strings</param>
        public void SetTagFields(ArrayList flds)
        {
            fldArrayList.Clear();
            foreach (string fld in flds)
            {
                fldArrayList.Add(fld);
            }
        }

    }


    /// <summary>
    /// PIMS Instance of PimsTable
    /// </summary>
    internal class PimsTableTESTRUN : PimsTableStandard
    {
        /// <summary>
        /// PIMS Table constructor
        /// </summary>
        /// <param name="Model">PimsModel this table belongs to</param>
        /// <param name="Data">Data to be stored in this table</param>
        public PimsTableTESTRUN(PimsModel Model, Array Data)
            : base(Model, "TESTRUN", Data)
        {

        }
        /// <summary>
        /// make a new PimsTableTESTRUN, only to be used by the ReplicateTable function
        /// </summary>
        protected PimsTableTESTRUN()
        {
            // no other parameters necessary, no default construction necessary, this constructor is not to be exposed
        }

        /// <summary>
        /// called to duplicate this table
        /// </summary>
        /// <param name="replicaName">name of the new duplicate table</param>
        /// <returns>a new PimsTableTESTRUN named replicaName</returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableTESTRUN();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// override the row tagging function to include tags
        /// </summary>
        /// <param name="pRow">the row to parse for tags</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);

            // check for system/well key
            if (systemRowKeys.ContainsKey(pRow.Name))
            {
                if (!MainModel.Settings.ExtendedTags)
                {
                    // Without extended tags Field is still empty here, so the name is added to
                    // make Field[0] usable below.
                    pRow.Field.Add(pRow.Name);
                }
                pRow.SystemKey.Value = pRow.Field[0];
                // The key lookup uses Field[0], which must match the name found in systemRowKeys
                // or the cast fails on a missing entry.
                pRow.RowTypeCode = (int)systemRowKeys[pRow.Field[0]];
                
            }
            else
            {                  
                // extract field 1: stream
                if (!MainModel.Settings.ExtendedTags)
                {
                    if (pRow.Name.Length > 3)
                    {
                        pRow.Field.Add(pRow.Name.Substring(0, 3));
                        pRow.Field.Add(pRow.Name.Substring(3));
                    }
                }
                // Rows with fewer than two fields, such as short names without extended tags, get
                // no user or material tag.
                if (pRow.Field.Count > 1)
                {
                    pRow.User.Add(pRow.Field[0]);  //user name is stream name
                    pRow.Material.Add(pRow.Field[1]); // new split architecture - material name is the stream
                }
            }
        }

        /// <summary>
        /// override the column tagging to include tags
        /// </summary>
        /// <param name="pCol">column to parse tags from</param>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);

            // check for system keys first
            if (systemColumnKeys.ContainsKey(pCol.Name))
            {
                if (!MainModel.Settings.ExtendedTags)
                {
                    pCol.Field.Add(pCol.Name);
                }
                pCol.SystemKey.Value = pCol.Field[0];
                pCol.ColumnTypeCode =(int)systemColumnKeys[pCol.Field[0]];
                
            }
            else
            {
                // check for pqm
                if (pCol.Name.EndsWith(m_ParentModel.Keys[23]))
                {
                    pCol.ColumnTypeCode = 23;
                }
                if (pCol.Name.EndsWith(m_ParentModel.Keys[22]))
                {
                    pCol.ColumnTypeCode = 22;
                }


                // if either of those (pqm or qm) check them out, grab tags
                if (pCol.ColumnTypeCode != -1)
                {

                    // extract field 0: name and field 1: type (qm/pqm)
                    if (!MainModel.Settings.ExtendedTags)
                    {
                        // The suffix is taken as the last three characters, e.g. "SULPQM" gives
                        // "SUL" and "PQM". Names of three characters or fewer keep the whole name
                        // as the single field.
                        if (pCol.Name.Length > 3)
                        {
                            pCol.Field.Add(pCol.Name.Substring(0, pCol.Name.Length - 3));
                            pCol.Field.Add(pCol.Name.Substring(pCol.Name.Length - 3, 3));
                        }
                        else
                        {
                            pCol.Field.Add(pCol.Name);
                        }
                    }
                    pCol.User.Add(pCol.Field[0]);  //user name is quality name? - fill material name in import: material name is quality name
                }
                else // no tags to extract, this is a stream code column
                {
                    if (!MainModel.Settings.ExtendedTags)
                    {
                        pCol.Field.Add(pCol.Name);
                    }
                    // Any column that is neither a system key nor a quality column is treated as a
                    // stream column and tagged with its own name as the quality.
                    pCol.Quality.Add(pCol.Name);
                }
            }
        }

        /// <summary>
        /// load system keys for this table type
        /// </summary>
        public override void LoadSystemKeys()
        {
            // Keys 112 to 119 become system column keys and 110 and 111 system row keys for this
            // table type. Hashtable.Add throws if two of these keys resolve to the same name.
            ArrayList addCols = new ArrayList();

            addCols.Add(112); // make the other system columns relevent for testrun
            addCols.Add(113);
            addCols.Add(114);
            addCols.Add(115);
            addCols.Add(116);
            addCols.Add(117);
            addCols.Add(118);
            addCols.Add(119);

            foreach (int key in addCols)
            {
                systemColumnKeys.Add(m_ParentModel.Keys[key], key);
            }

            
            addCols.Clear();
            addCols.Add(110);
            addCols.Add(111);

            foreach (int key in addCols)
            {
                systemRowKeys.Add(m_ParentModel.Keys[key], key);
            }

        }
    }

    /// <summary>
    /// PIMS Instance of PimsTable
    /// </summary>
    public class PimsTableThirdNorm : PimsTable
    {
        /// <summary>
        /// PIMS Table constructor
        /// </summary>
        /// <param name="Model">PimsModel this table belongs to</param>
        /// <param name="Data">Data to be stored in this table</param>
        public PimsTableThirdNorm(PimsModel Model, string PimsTableName, Array Data)
            : base(Model, PimsTableName)
        {
            // System keys are loaded before LoadTable so tag parsing inside it can see them.
            LoadSystemKeys();
            if (Data != null)
            {
                LoadTable(Data);
            }
            else
            {
                DefaultTableConstruct();
            }
            
        }

        /// <summary>
        /// This constructor will replace the old PimsTable constructor for Activity Models
        /// by creating a new "empty" PimsTableThirdNorm 
        /// </summary>
        /// <param name="Model">parent PimsModel</param>
        /// <param name="PimsTableName">name of new table</param>
        public PimsTableThirdNorm(PimsModel Model, string PimsTableName)
            : base(Model, PimsTableName)
        {
            DefaultTableConstruct();
        }


        /// <summary>
        /// make a new PimsTableThirdNorm, only to be used by the ReplicateTable function
        /// </summary>
        protected PimsTableThirdNorm()
        {
            // no other parameters necessary, no default construction necessary, this constructor is not to be exposed

        }


        /// <summary>
        ///  Load the input table, and then create the row and column objects
        /// </summary>
        /// <param name="Data">Input data to be loaded</param>
        public override void LoadTable(Array Data)
        {
            // load the table into the data set
            base.LoadTable(Data);



            // array will be column[text name][0] column[row][col]
            object[,] localDataCopy = (object[,])Data;
            // Row 0 of the input holds column names and column 0 holds row names; data starts at
            // [1,1].
            int numRows = localDataCopy.GetLength(0);
            int numColumns = localDataCopy.GetLength(1);

            int[] dataColIndex = new int[numColumns];

            // build the columns
            int tableColCount = -1;
            for (int i = 0; i < numColumns; i ++)
            {
                dataColIndex[i] = -1;
                // only columns with a name in the first row
                if (localDataCopy[0, i] != null)
                {
                    // A column's type is taken from the first named row with a non-null value:
                    // double and DateTime keep their type, anything else becomes string. Named
                    // columns with no such value get no table column and are dropped.
                    for (int j = 1; j < numRows; j ++)
                    {
                        // look until we find a row with a name and a non-null value in this column
                        if (localDataCopy[j, 0] != null && localDataCopy[j, i] != null)
                        {
                            tableColCount++;
                            // dataColIndex maps each input column to its table column, or -1 when
                            // none was made, so the row pass below can skip dropped columns.
                            dataColIndex[i] = tableColCount;
                            if (localDataCopy[j, i].GetType() == typeof(double))
                            {
                                m_XTableData.AddColumn(localDataCopy[0, i].ToString(), typeof(double));
                            }
                            else if (localDataCopy[j, i].GetType() == typeof(System.DateTime))
                            {
                                m_XTableData.AddColumn(localDataCopy[0, i].ToString(), typeof(System.DateTime));
                            }
                            else
                            {
                                // strings
                                m_XTableData.AddColumn(localDataCopy[0, i].ToString(), typeof(string));
                            }
                            // this data column created, exit the loop
                            break;
                        }
                    }
                }
            }

            // build the rows
            for (int i = 1; i < numRows; i++)
            {

                // look for non-null input row name
                if (localDataCopy[i, 0] != null)
                {
                    // Rows are named by their input row number, so skipped unnamed rows leave gaps
                    // such as "1", "3".
                    XDataRow newRow = m_XTableData.AddRow(i.ToString());

                    // loop through data columns
                    for (int j = 0; j < numColumns; j++)
                    {
                        // look for columns we made earlier
                        if (dataColIndex[j] >= 0)
                        {
                            // found an index for a column we made, find the index in the table
                            tableColCount = dataColIndex[j];
                            if (m_XTableData.Columns.ColList[tableColCount].ColumnType == typeof(double))
                            {
                                if (localDataCopy[i, j] != null)
                                {
                                    // Null cells are left unset. A non-null value that cannot
                                    // convert to the column's type throws here.
                                    newRow[m_XTableData.Columns.ColList[tableColCount].Name] = Convert.ToDouble(localDataCopy[i, j]);
                                }
                            }
                            else if (m_XTableData.Columns.ColList[tableColCount].ColumnType == typeof(System.DateTime))
                            {
                                if (localDataCopy[i, j] != null)
                                {
                                    newRow[m_XTableData.Columns.ColList[tableColCount].Name] = Convert.ToDateTime(localDataCopy[i, j]);
                                }
                            }
                            else
                            {
                                if (localDataCopy[i, j] != null)
                                {
                                    newRow[m_XTableData.Columns.ColList[tableColCount].Name] = Convert.ToString(localDataCopy[i, j]);
                                }
                            }
                        }

                    }
                }
            }

            // create the wrapper PIMS Table columns/rows

            for (int j = 0; j < m_XTableData.Columns.Count; j++)
            {
                XDataColumn xCol = m_XTableData.Columns.ColList[j];
                // Wrappers here are numbered from 0, while ReplicateTable and AddRow number from
                // 1.
                PimsTableColumn newPcol = new PimsTableColumn(this, xCol, j);
                xCol.PimsCol = newPcol;
                tableColCollection.Add(newPcol);
            }
            for (int j = 0; j < m_XTableData.Rows.Count; j++)
            {
                XDataRow xRow = m_XTableData.Rows.RowList[j];
                PimsTableRow newProw = new PimsTableThNormRow(this, xRow, j);
                xRow.PimsRow = newProw;
                tableRowCollection.Add(newProw);
            }

            // need to do this because there's no tag processing really
            hasTextCol = false;

            ParseRowColTags();

        }

        /// <summary>
        /// create a replicated PimsTable with a new table name n, with the full column/row collections
        /// </summary>
        /// <param name="replicaName">name of the replicated table</param>
        /// <returns>a pims table which is an exact replica of this one except it's named differently</returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            PimsTableThirdNorm returnTable;
            // A subclass may leave its own instance in m_Clone; it is taken once and cleared so a
            // later replicate does not reuse it.
            if (m_Clone == null)
            {
                returnTable = new PimsTableThirdNorm();
            }
            else
            {
                returnTable = (PimsTableThirdNorm)m_Clone;
                m_Clone = null;
            }

            returnTable.m_ParentModel = m_ParentModel;
            returnTable.m_TableName = replicaName;
            returnTable.m_MainModel = MainModel;


            // The data and key tables are copied so edits to the replica do not reach this table.
            returnTable.m_XTableData = m_XTableData.Copy();
            returnTable.systemColumnKeys = (Hashtable)systemColumnKeys.Clone();
            returnTable.systemRowKeys = (Hashtable)systemRowKeys.Clone();
            returnTable.hasTextCol = hasTextCol;


            // new and empty (will be filled by overhead)
            returnTable.tableRowCollection = new PimsTableRowCollection();
            returnTable.tableColCollection = new PimsTableColumnCollection();
            returnTable.disabledRowCollection = new PimsTableRowCollection();
            returnTable.disabledColCollection = new PimsTableColumnCollection();


            //iterate through the columns and rows and add their proper row/col
            for (int j = 0; j < returnTable.m_XTableData.Columns.Count; j++)
            {
                XDataColumn xCol = returnTable.m_XTableData.Columns.ColList[j];
                PimsTableColumn newPcol = new PimsTableColumn(returnTable, xCol, j + 1);
                xCol.PimsCol = newPcol;
                returnTable.tableColCollection.Add(newPcol);
            }
            for (int j = 0; j < returnTable.m_XTableData.Rows.Count; j++)
            {
                XDataRow xRow = returnTable.m_XTableData.Rows.RowList[j];
                PimsTableRow newProw = new PimsTableThNormRow(returnTable, xRow, j + 1);
                xRow.PimsRow = newProw;
                returnTable.tableRowCollection.Add(newProw);
            }

            returnTable.ParseRowColTags();

            return returnTable;

        }

        /// <summary>
        /// Give this table default properties
        /// </summary>
        protected override void DefaultTableConstruct()
        {
            // just set initial settings as designated in constructor
            hasTextCol = false;


        }

        /// <summary>
        /// Add a new numeric column to this table
        /// </summary>
        /// <param name="colname">new column name</param>
        /// <returns>the created PimsTableColumn</returns>
        public PimsTableColumn AddNumericColumn(string colname)
        {
            return AddColumn(colname, typeof(double));
        }

        /// <summary>
        /// Add a new row to this table
        /// </summary>
        /// <returns>the created PimsTableRow</returns>
        public PimsTableThNormRow AddRow()
        {
            // New row names follow the count, e.g. a table with 5 rows names the new row "6".
            // If that name is already taken, the next free number is used instead.
            int newRowNo = m_XTableData.Rows.Count+1;
            while (m_XTableData.Rows[newRowNo.ToString()] != null)
            {
                newRowNo++;
            }
            XDataRow newXRow = m_XTableData.AddRow(newRowNo.ToString());
            PimsTableThNormRow newRow = new PimsTableThNormRow(this,newXRow,newRowNo);
            newXRow.PimsRow = newRow;
            tableRowCollection.Add(newRow);
            return newRow;
        }

        public PimsTableThNormRow AddRow(PimsTableThNormRow srcRow)
        {
            PimsTableThNormRow outputRow = AddRow();
            // Values are copied by column name, so srcRow must come from a table with the same
            // columns. DateTime cells are copied as DateTime values.
            foreach (PimsTableColumn col in Columns)
            {
                if (col.ColumnDataType == typeof(double))
                {
                    AddData(outputRow, col.Name, srcRow[col.Name]);
                }
                else if (col.ColumnDataType == typeof(string))
                {
                    AddData(outputRow, col.Name, srcRow.TextValue(col.Name));
                }
                else if (col.ColumnDataType == typeof(System.DateTime))
                {
                    object dateValue = srcRow.XTableRow[col.Name];
                    if (dateValue is System.DateTime)
                    {
                        AddData(outputRow, col.Name, (System.DateTime)dateValue);
                    }
                }
            }
            return outputRow;
        }
     

        /// <summary>
        /// Add data to this Table - double
        /// </summary>
        /// <param name="pRow">row of this table to add data to</param>
        /// <param name="colname">name of column to add data to</param>
        /// <param name="doubledata">double data value</param>
        public bool AddData(PimsTableThNormRow pRow, string colname, double doubledata)
        {
            XDataColumn thisCol = m_XTableData.Columns[colname];

            // All AddData overloads return false without writing when the column is missing or of
            // another type.
            if (thisCol == null)
            {
                return false;
            }
            
            if (thisCol.ColumnType != typeof(double))
            {
                return false;
            }

            // add the data
            thisCol.ParentTable[pRow.Name, colname] = doubledata;

            return true;

        }
        /// <summary>
        /// Add data to this Table - 
        /// </summary>
        /// <param name="pRow">row of this table to add data to</param>
        /// <param name="colname">name of column to add data to</param>
        /// <param name="dateTime">DateTime data value</param>
        public bool AddData(PimsTableThNormRow pRow, string colname, System.DateTime dateTime)
        {
            XDataColumn thisCol = m_XTableData.Columns[colname];

            if (thisCol == null)
            {
                return false;
            }

            if (thisCol.ColumnType != typeof(System.DateTime))
            {
                return false;
            }

            // add the data
            thisCol.ParentTable[pRow.Name, colname] = dateTime;

            return true;

        }

        /// <summary>
        /// Add data to this Table - string valued column - if the user is trying to have a number
        /// stored as a string, the system treats it as such (number is converted into 
        /// a string). Getting the data out later will be complicated.
        /// </summary>
        /// <param name="pRow">row of this table to add data to</param>
        /// <param name="colname">name of column to add data to</param>
        /// <param name="textdata">string data value</param>
        public bool AddData(PimsTableThNormRow pRow, string colname, string textdata)
        {
            XDataColumn thisCol = m_XTableData.Columns[colname];

            if (thisCol == null)
            {
                return false;
            }

            if (thisCol.ColumnType != typeof(string))
            {
                return false;
            }

            // add the data
            thisCol.ParentTable[pRow.Name, colname] = textdata;

            return true;
        }


        /// <summary>
        ///  use the messages to make a pims session
        /// </summary>
        /// <returns>guess</returns>
        public override bool SetupPimsSession()
        {
            Boolean returnBool = false;

            // Only the MSGSUP table supplies suppressed messages; every other table returns false.
            if (TableName != "MSGSUP")
            {
                return false;
            }

            foreach (PimsTableThNormRow row in Rows)
            {
                string thisMessageCode = row.TextValue("ROWNAMES");

                // Only codes of at least four characters starting with "W" are considered.
                if (thisMessageCode.Length < 4)
                {
                    continue;
                }
                else if (thisMessageCode.Substring(0, 1) != "W")
                {
                    continue;
                }
                else
                {
                    // digit 2 could be a '.'

                    //strip out '.'
                    if (thisMessageCode.Substring(1, 1) == ".")
                    {
                        thisMessageCode = thisMessageCode.Substring(0, 1) + thisMessageCode.Substring(2);
                    }

                    // After that the code must be exactly "W" plus three characters that
                    // Model.isNumber accepts, e.g. "W123"; longer codes are ignored.
                    if (thisMessageCode.Length == 4)
                    {
                        // it is 'Wxxx' name, so add it to the session
                        if (Model.isNumber(thisMessageCode.Substring(1, 3)))
                        {
                            PimsSession.Singleton.AddSuppressedMessage(thisMessageCode, row.TextValue("TEXT"));
                            returnBool = true;
                        }

                    }
                }
            }

            // True only when at least one message was suppressed.
            return returnBool;
        }
    }

}
