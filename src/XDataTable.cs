/*
 * Implements a sparse two-dimensional table of object values keyed by row and column names.
 * XDataTable owns an XDataRowCollection and an XDataColCollection. Each collection keeps a
 * dictionary for lookup by name and a list for index order and enumeration. A cell exists only
 * while it holds a value other than null or 1e30, and it is stored twice: as an XDataRowEntry in
 * the row's dictionary and as an XDataColEntry in the column's dictionary. Writes go through the
 * table's two-name indexer, which keeps both halves in step; a row or column must be added to the
 * table before its cells can be set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// One row of an XDataTable, holding only the cells currently set for it.
    /// </summary>
    public class XDataRow
    {
        /// <summary>
        /// Keyed by column name; it contains entries only for cells that currently have a value.
        /// </summary>
        Dictionary<string, XDataRowEntry> xColCollection;
        string rowName;
        XDataTable parentTable;
        PimsTableRow pimsRow;

        public XDataRow(string name, XDataTable parTable)
        {
            this.parentTable = parTable;
            this.rowName = name;
            // Uses the table's initial column capacity as a size hint, since a row holds at most
            // one entry per column; zero or negative gives the default dictionary size.
            if (parTable.InitialColCapacity > 0)
            {
                this.xColCollection = new Dictionary<string, XDataRowEntry>(parTable.InitialColCapacity);
            }
            else
            {
                this.xColCollection = new Dictionary<string, XDataRowEntry>();
            }
        }

        public string Name
        {
            get { return rowName; }
            set { rowName = value; }
        }

        /// <summary>
        /// Only this field changes, while the row collection still keys the row under its old name.
        /// Afterwards Remove and the indexer setter look up an empty name and no longer reach this
        /// row, unless a row named "" exists.
        /// </summary>
        public void RemoveRowName()
        {
            rowName = "";
        }

        public XDataTable ParentTable
        {
            get { return this.parentTable; }
        }

        public PimsTableRow PimsRow
        {
            get { return pimsRow; }
            set { pimsRow = value; }
        }
        
        /// <summary>
        /// Goes through the parent so that the row's entries are also removed from every column.
        /// </summary>
        public void Remove()
        {
            this.parentTable.RemoveRow(this.rowName);
        }

        /// <summary>
        /// Clears only this row's side; columns keep their entries that point at this row.
        /// </summary>
        public void ClearColumns()
        {
            this.xColCollection.Clear();

        }

        /// <summary>
        /// Drops this row's entry from each column where it has a cell; the row's own dictionary is
        /// left as is.
        /// </summary>
        public void RemoveRowFromColumns()
        {
            foreach (XDataRowEntry col in this.xColCollection.Values)
            {
                col.XColumn.RemoveRow(this.rowName);
            }
        }

        /// <summary>
        /// Called by XDataColumn.RemoveColFromRows when a column is dropped, and touches only this
        /// row's dictionary.
        /// </summary>
        public void RemoveColumn(string colName)
        {
            this.xColCollection.Remove(colName);
        }

        public object this[string colName]
        {
            get
            {
                // A missing entry reads as null, which is also how a cell set to null or 1e30
                // reads back, since those values delete the entry.
                if (this.xColCollection.ContainsKey(colName))
                {
                    return this.xColCollection[colName].ObjectValue;
                }
                return null;
            }
            // Sets the entry - with add if not there, update if there
            set
            {
                // Delegates to the table so that both halves of the cell are updated; if this row
                // or the column is not registered under these names, the write is ignored.
                this.parentTable[this.rowName, colName] = value;
            }
        }
        public Dictionary<string, XDataRowEntry> ColCollection
        {
            get { return this.xColCollection; }
        }


    }


    /// <summary>
    /// One column of an XDataTable: the cells set in it, keyed by row name, plus a declared element
    /// type.
    /// </summary>
    public class XDataColumn
    {
        /// <summary>
        /// Public and also exposed through RowCollection; writing to it directly bypasses the
        /// paired row-side entry.
        /// </summary>
        public Dictionary<string, XDataColEntry> xRowCollection;
        string colName;
        XDataTable parentTable;
        /// <summary>
        /// Recorded and carried over by XDataTable.Copy, but writes do not check values against it,
        /// so any object can be stored in the column.
        /// </summary>
        Type columnType;
        PimsTableColumn pimsCol;
        public XDataColumn(string name, XDataTable parTable, Type colType)
        {
            this.parentTable = parTable;
            this.colName = name;
            if (parTable.InitialRowCapacity > 0)
            {
                this.xRowCollection = new Dictionary<string,XDataColEntry>(parTable.InitialRowCapacity);
            }
            else
            {
                this.xRowCollection = new Dictionary<string,XDataColEntry>();
            }
            this.columnType = colType;
        }

        /// <summary>
        /// A column created without a type defaults to double.
        /// </summary>
        public XDataColumn(string name, XDataTable parTable)
            : this(name, parTable, typeof(double))
        {

        }

        public string Name
        {
            get { return colName; }
            set { colName = value; }
        }

        public XDataTable ParentTable
        {
            get { return this.parentTable; }
        }

        public PimsTableColumn PimsCol
        {
            get { return this.pimsCol; }
            set { this.pimsCol = value; }
        }
        
        public void Remove()
        {
            this.parentTable.RemoveColumn(this.colName);
        }

        public void ClearRows()
        {
            this.xRowCollection.Clear();
            
        }

        /// <summary>
        /// Mirror of XDataRow.RemoveRowFromColumns for the column side; this column's own
        /// dictionary is left as is.
        /// </summary>
        public void RemoveColFromRows()
        {
            foreach (XDataColEntry col in xRowCollection.Values)
            {
                col.XRow.RemoveColumn(this.colName);
            }
        }

        public void RemoveRow(string rowName)
        {
            this.xRowCollection.Remove(rowName);
        }

        public Type ColumnType
        {
            get { return this.columnType; }
        }
        public object this[string rowName]
        {
            get
            {
                if (this.xRowCollection.ContainsKey(rowName))
                {
                    return this.xRowCollection[rowName].ObjectValue;
                }
                return null;
            }
            // Sets the entry - with add if not there, update if there
            set
            {
                this.parentTable[rowName, colName] = value;
            }
        }
        public Dictionary<string, XDataColEntry> RowCollection
        {
            get {return this.xRowCollection;}
        }
    }

    /// <summary>
    /// Keeps rows in a dictionary for lookup by name and in a list that fixes both index order and
    /// enumeration order.
    /// </summary>
    public class XDataRowCollection : IEnumerable<XDataRow>
    {

        Dictionary<string, XDataRow> rowDictCollection;
        List<XDataRow> rowArrayList;

        /// <summary>
        /// Passing -1 falls through to default-sized containers.
        /// </summary>
        public XDataRowCollection()
            : this(-1)
        {        }


        public XDataRowCollection(int initCap)
        {
            if (initCap > 0)
            {
                this.rowDictCollection = new Dictionary<string, XDataRow>(initCap);
                this.rowArrayList = new List<XDataRow>(initCap);
            }
            else
            {
                this.rowDictCollection = new Dictionary<string, XDataRow>();
                this.rowArrayList = new List<XDataRow>() ;
            }
        }

        /// <summary>
        /// Unlike the column Add, a duplicate name is not rejected: the dictionary entry is
        /// replaced while the list gains a second item, so Count and enumeration include both rows
        /// but only the newer one is found by name.
        /// </summary>
        public void Add(string rowName, XDataRow pRow)
        {
            this.rowDictCollection[rowName] = pRow;
            this.rowArrayList.Add(pRow);
        }

        public int Count
        {
            get { return this.rowArrayList.Count;  }
        }

        public List<XDataRow> RowList
        {
            get { return this.rowArrayList; }
        }

        /// <summary>
        /// Drops the rows but not their entries in the columns; XDataTable.ClearRows clears the
        /// column side as well.
        /// </summary>
        public void Clear()
        {
            this.rowArrayList.Clear();
            this.rowDictCollection.Clear();
        }

        public void ClearColumns()
        {
            foreach (XDataRow row in this.rowArrayList)
            {
                row.ClearColumns();
            }
        }

        /// <summary>
        /// An unknown name is ignored. The row is unhooked from its columns before it leaves both
        /// containers, and List.Remove drops only the first occurrence of that row object.
        /// </summary>
        public void RemoveRow(string rowName)
        {
            if (this.rowDictCollection.ContainsKey(rowName))
            {
                XDataRow row = this.rowDictCollection[rowName];
                row.RemoveRowFromColumns();
                this.rowDictCollection.Remove(rowName);
                this.rowArrayList.Remove(row);
            }
        }
        #region IEnumerable<XDataRow> Members

        /// <summary>
        /// Enumerates the list directly, so adding or removing rows during enumeration makes List
        /// throw InvalidOperationException.
        /// </summary>
        public IEnumerator<XDataRow> GetEnumerator()
        {
            foreach (XDataRow row in this.rowArrayList)
            {
                yield return row;
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (XDataRow row in this.rowArrayList)
            {
                yield return row;
            }
        }

        #endregion

        public XDataRow this[int idx]
        {
            get 
            {
                if (idx >=0 && idx < this.rowArrayList.Count)
                {
                    return this.rowArrayList[idx];
                }
                // An out-of-range index raises IndexOutOfRangeException with a message from
                // Strings rather than the list's own exception.
                throw new IndexOutOfRangeException(Strings.IndexOutOfRange);
            }
        }

        public XDataRow this[string rowName]
        {
            get
            {
                if (this.rowDictCollection.ContainsKey(rowName))
                {
                    return this.rowDictCollection[rowName];
                }
                // An unknown name gives null instead of throwing.
                return null;
            }
        }

    }


    /// <summary>
    /// Column counterpart of XDataRowCollection, using the same dictionary-plus-list layout.
    /// </summary>
    public class XDataColCollection : IEnumerable<XDataColumn>
    {

        Dictionary<string, XDataColumn> colDictCollection;
        List<XDataColumn> colArrayList;

        public XDataColCollection()
            : this(-1)
        {
        }


        public XDataColCollection(int initCap)
        {
            if (initCap > 0)
            {
                this.colDictCollection = new Dictionary<string, XDataColumn>(initCap);
                this.colArrayList = new List<XDataColumn>(initCap);
            }
            else
            {
                this.colDictCollection = new Dictionary<string, XDataColumn>();
                this.colArrayList = new List<XDataColumn>();
            }
        }

        public int Count
        {
            get { return this.colArrayList.Count; }
        }

        public void Add(string colName, XDataColumn pCol)
        {
            // A name already present is ignored and the passed column is not registered, so the
            // existing column stays.
            if (!this.colDictCollection.ContainsKey(colName))
            {
                this.colDictCollection[colName] = pCol;
                this.colArrayList.Add(pCol);
            }
        }

        public void Insert(string colName, XDataColumn pCol, int idx)
        {
            // No duplicate check: an existing name is repointed to the new column while the old
            // column stays in the list, so both are enumerated. idx may run from 0 to Count, and
            // List.Insert throws ArgumentOutOfRangeException outside that range.
            this.colDictCollection[colName] = pCol;
            this.colArrayList.Insert(idx, pCol);
        }

        public List<XDataColumn> ColList
        {
            get { return this.colArrayList; }
        }

        public void Clear()
        {
            this.colArrayList.Clear();
            this.colDictCollection.Clear();
        }

        public void RemoveCol(string colName)
        {
            // An unknown name throws KeyNotFoundException from the dictionary, unlike row removal,
            // which ignores it.
            XDataColumn col = this.colDictCollection[colName];
            col.RemoveColFromRows();
            this.colDictCollection.Remove(colName);
            this.colArrayList.Remove(col);
        }

        /// <summary>
        /// Clears the rows but leaves the columns intact
        /// </summary>
        public void ClearRows()
        {
            // Columns stay registered, and rows keep their own column entries.
            foreach (XDataColumn col in this.colArrayList)
            {
                col.ClearRows();
            }
        }
        public XDataColumn this[int idx]
        {
            get
            {
                if (idx >= 0 && idx < this.colArrayList.Count)
                {
                    return this.colArrayList[idx];
                }
                // The message includes the bad index, for example "Index out of range : 7".
                throw new IndexOutOfRangeException("Index out of range : " + idx);
            }
        }
        #region IEnumerable<XDataColumn> Members

        public IEnumerator<XDataColumn> GetEnumerator()
        {
            foreach (XDataColumn col in this.colArrayList)
            {
                yield return col;
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (XDataColumn col in this.colArrayList)
            {
                yield return col;
            }
        }

        #endregion
        public XDataColumn this[string colName]
        {
            get
            {
                if (this.colDictCollection.ContainsKey(colName))
                {
                    return this.colDictCollection[colName];
                }
                return null;
            }
        }
    }
    /// <summary>
    /// Owns the row and column collections and is the place where both halves of a cell are written
    /// together.
    /// </summary>
    public class XDataTable
    {
        string tableName;
        protected XDataRowCollection rowCollection;
        protected XDataColCollection colCollection;
        /// <summary>
        /// Initial capacities are handed to each new row and column dictionary; zero or less means
        /// default sizing.
        /// </summary>
        protected int initRowCapacity;
        protected int initColCapacity;

        public XDataTable(string tabName)
            : this(tabName, -1, -1)
        {

        }
        /// <summary>
        /// rowCap sizes the row collection and each column's dictionary, and colCap sizes the
        /// column collection and each row's dictionary, because a column holds at most one entry
        /// per row and a row at most one per column.
        /// </summary>
        public XDataTable(string tabName, int rowCap, int colCap)
        {
            this.tableName = tabName;
            this.initColCapacity = colCap;
            this.initRowCapacity = rowCap;
            if (rowCap > 0)
            {
                this.rowCollection = new XDataRowCollection(rowCap);
            }
            else
            {
                this.rowCollection = new XDataRowCollection();
            }
            if ( colCap > 0 )
            {
                this. colCollection = new XDataColCollection(colCap);
            }
            else
            {
                this.colCollection = new XDataColCollection();
            }
        }

        public string TableName
        {
            get { return this.tableName; }
            set { this.tableName = value; }
        }

        public int InitialColCapacity
        {
            get { return this.initColCapacity; }
        }
        
        public int InitialRowCapacity
        {
            get { return this.initRowCapacity; }
        }

        public XDataColCollection Columns
        {
            get { return this.colCollection; }
        }

        public XDataRowCollection Rows
        {
            get { return this.rowCollection; }
        }

        /// <summary>
        /// Remove all ref to the rows but effectively empties out the columns
        /// </summary>
        public void ClearRows()
        {
            // Both steps are needed; clearing only the row collection would leave every column
            // holding entries that point to the dropped rows.
            this.rowCollection.Clear();
            this.colCollection.ClearRows();
        }

        public void RemoveRow(string rowName)
        {
            this.rowCollection.RemoveRow(rowName);
        }

        public void RemoveColumn(string colName)
        {
            this.colCollection.RemoveCol(colName);
        }

        /// <summary>
        /// Remove all the columns and all ref to them from the rows
        /// </summary>
        public void ClearColumns()
        {
            // The column-side counterpart of ClearRows: rows lose their entries pointing at the
            // dropped columns.
            this.colCollection.Clear();
            this.rowCollection.ClearColumns();
        }

        public void Clear()
        {
            // Empties both collections without clearing the per-row and per-column dictionaries,
            // so row or column objects still held by callers keep their entries.
            this.rowCollection.Clear();
            this.colCollection.Clear();
        }

        public XDataTable Copy()
        {
            // The copy keeps the same initial capacities.
            XDataTable thisCopyTable = new XDataTable(tableName, this.initRowCapacity, this.initColCapacity);
            // Columns are added first because the cell setter ignores writes whose column is not
            // yet in the table.
            foreach (XDataColumn col in this.Columns.ColList)
            {
                thisCopyTable.AddColumn(col.Name, col.ColumnType);
            }
            foreach (XDataRow row in this.Rows.RowList)
            {
                XDataRow thisCopyRow = thisCopyTable.AddRow(row.Name);
                foreach (KeyValuePair<string, XDataRowEntry> rowEntryKVP in row.ColCollection)
                {
                    // Values are copied by reference, so a mutable object stored in a cell is
                    // shared between the original and the copy.
                    thisCopyRow[rowEntryKVP.Key] = rowEntryKVP.Value.ObjectValue;
                }
            }
            return thisCopyTable;
        }

        /// <summary>
        /// Returns the cell's ObjectValue, like the row and column indexers.
        /// </summary>
        public object this[string rowName, string colName]
        {
            get
            {
                // Reads only the row side; an unknown row or column name gives null.
                XDataRow row = this.rowCollection[rowName];
                
                if (row == null)
                {
                    return null;
                }
                if ( row.ColCollection.ContainsKey(colName))
                {       
                    return row.ColCollection[ colName].ObjectValue;
                }
                return null;
            }
            // Sets the entry - with add if not there, update if there
            set
            {
                XDataRow row = this.rowCollection[rowName];
                XDataColumn col = this.colCollection[colName];
                // A write to an unknown row or column is dropped silently.
                if (row != null && col != null)
                {
                    XDataRowEntry rowEntry;
                    XDataColEntry colEntry;

                    // null and exactly 1e30 both mean an empty cell and remove the entry from the
                    // row and the column, while -1e30 or any other double is stored. For example,
                    // setting 1e30 on a filled cell makes the getter return null afterwards.
                    if (value == null || (value is double && (double)value == 1e30))
                    {
                        if (row.ColCollection.TryGetValue(colName, out rowEntry))
                        {
                            row.ColCollection.Remove(colName);
                        }
                        if (col.RowCollection.TryGetValue(rowName, out colEntry))
                        {
                            col.RowCollection.Remove(rowName);
                        }
                    }
                    else
                    {
                        // An existing entry is updated in place on each side; otherwise a new pair
                        // is created, each entry pointing to the other side's object.
                        if (row.ColCollection.TryGetValue(colName, out rowEntry))
                        {
                            rowEntry.ObjectValue = value;
                        }
                        else
                        {
                            row.ColCollection[colName] = new XDataRowEntry(col, value);
                        }
                        if (col.RowCollection.TryGetValue(rowName, out colEntry))
                        {
                            colEntry.ObjectValue = value;
                        }
                        else
                        {
                            col.RowCollection[rowName] = new XDataColEntry(row, value);
                        }
                    }
                }
            }
        }

        public XDataRow AddRow(string rowName)
        {
            // Duplicate names follow XDataRowCollection.Add: the new row takes over lookup by name
            // and the old one stays in the list.
            XDataRow row = new XDataRow(rowName, this);
            this.rowCollection.Add(rowName, row);
            return row;
        }

        public XDataColumn AddColumn(string colName, Type colType)
        {
            // If the name is already taken, the collection keeps the old column but this new,
            // unregistered column is still returned; writes through its indexer go via the table
            // and land in the registered column.
            XDataColumn col = new XDataColumn(colName, this, colType);
            this.colCollection.Add(colName, col);
            return col;
        }

        public XDataColumn InsertColumn(string colName, Type colType, int idx)
        {
            // Replaces any same-named column in lookups by name; see XDataColCollection.Insert for
            // the allowed index range.
            XDataColumn col = new XDataColumn(colName, this, colType);
            this.colCollection.Insert(colName, col, idx);
            return col;
        }

        public XDataColumn AddColumn(string colName)
        {
            // Same as the typed overload, with double as the column type.
            XDataColumn col = new XDataColumn(colName, this);
            this.colCollection.Add(colName, col);
            return col;
        }

    }
}
