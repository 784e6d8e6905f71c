/*
 * Keeps one named table of a model: an XDataTable holds the cells, and parallel collections of
 * PimsTableRow and PimsTableColumn wrappers give named, tag-aware access, each wrapper linked both
 * ways with its data row or column. Rows and columns enter through AddRow and AddColumn, which
 * create the data entry, wrap it, register it and call the overridable tag-parsing hooks. Most
 * table-specific behaviour (validate, generate, modify, tag parsing) lives in virtual methods for
 * subclasses to override. In periodic models a root row or column maps period specifiers to
 * period-specific entries, and lookups follow the model's PeriodContext. Disabling runs in two
 * steps: the Disable methods collect entries and post warnings, and FilterDisabled later drops
 * them from the live collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

using ManagedLIB;

using BelneLia.Psc.PimsModelContainer;
using PimsReporting;


namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    //---------------------------------------------------------------

    [DebuggerDisplay("Name={TableName}, RowCount={Rows.RowList.Count}")]
    public class PimsTable
    {
        /// <summary>
        /// Owning model; supplies nameConcat, Keys, PeriodContext and the PeriodsActive flag that
        /// row lookup and AddColumn depend on.
        /// </summary>
        protected PimsModel m_ParentModel; //owner PimsModel
        /// <summary>
        /// Set by the constructor to the owner's MainModel, or to the owner itself when that is
        /// null; the IsPeriodic checks read this model, not the owner.
        /// </summary>
        protected PimsModel m_MainModel; // P-PIMS model, in which this Tabel eihter resides in or is a copy of
        protected string m_TableName; //Name of this table
        /// <summary>
        /// Cell storage; column 0 is ROWNAME and column 1 is TEXT when DefaultTableConstruct ran,
        /// and these two get no wrapper objects.
        /// </summary>
        protected XDataTable m_XTableData; //actual tabular data
        protected int m_TableType;
        protected bool m_IsUpdateable; //indicates whether the PIMS Model is updateable

        /* Cogen - Start */
        protected PimsTableRowCollection tableRowCollection;
        /// <summary>
        /// Live wrapper collections (rows above, columns here), indexed by name; their name
        /// indexers yield null for an absent name, which AddRow, AddColumn and the deletion code
        /// test for.
        /// </summary>
        protected PimsTableColumnCollection tableColCollection;
        /* Cogen - End */

        protected PimsTableRowCollection disabledRowCollection;
        /// <summary>
        /// Entries flagged by DisableUtility or DisableMaterial; they stay in the live collections
        /// until FilterDisabled removes them.
        /// </summary>
        protected PimsTableColumnCollection disabledColCollection;

        /// <summary>
        /// Maps a system column key name to its integer type code; the code is matched against
        /// ColumnTypeCode when grouping periodic columns, and the names drive AddDefaultColumns and
        /// ApplyPeriodSpecifier.
        /// </summary>
        protected Hashtable systemColumnKeys;
        /// <summary>
        /// Same mapping for rows; its codes are matched against RowTypeCode in
        /// ProcessSysKeyRowPeriodicity.
        /// </summary>
        protected Hashtable systemRowKeys;
        protected ArrayList sortedSystemRowKeys;

        /// <summary>
        /// Names that IsModifiable answers true for; ReplicateTable gives each replica its own
        /// copy.
        /// </summary>
        protected StringCollection modifySet;
        /// <summary>
        /// When a subclass sets this before calling ReplicateTable, that object is filled in
        /// instead of a new base PimsTable, and the field is reset to null so it is used for one
        /// replica only.
        /// </summary>
        protected PimsTable m_Clone;  //reference to original PimsTable clone is processed
        /// <summary>
        /// Set by Modify to the table version the case modifies; read through the orgTable
        /// property.
        /// </summary>
        protected PimsTable m_OrgTable;  //reference to original PimsTable for Modify Case

        /* Cogen - Start */
        protected bool hasTextCol;
        /// <summary>
        /// Raised by Validate, Generate and a successful Modify respectively; only isValidated has
        /// a reader in this class.
        /// </summary>
        protected bool isValidated;
        protected bool isGenerated;
        protected bool isModified;

        /// <summary>
        /// Plain flags exposed as Replace and ReplaceAll and carried over by ReplicateTable.
        /// </summary>
        private bool m_Replace;
        private bool m_ReplaceAll;

        private DataImportAction m_ImportAction = DataImportAction.FULL;

        /// <summary>
        /// Builds an empty table: no data columns exist until DefaultTableConstruct or AddColumn
        /// runs, and every collection and key table starts empty.
        /// </summary>
        public PimsTable(PimsModel model, string pimsTableName)
        {
            m_ParentModel = model;
            // A model with no MainModel is itself the main model, so m_MainModel is never left
            // null here.
            if (model.MainModel == null)
                m_MainModel = model;
            else
                m_MainModel = model.MainModel;
            m_TableName = pimsTableName;

            m_XTableData = new XDataTable(pimsTableName);

            /* Cogen - Start */
            tableRowCollection = new PimsTableRowCollection();
            tableColCollection = new PimsTableColumnCollection();

            disabledRowCollection = new PimsTableRowCollection();
            disabledColCollection = new PimsTableColumnCollection();
            /* Cogen - End */

            systemColumnKeys = new Hashtable();
            systemRowKeys = new Hashtable();
            sortedSystemRowKeys = new ArrayList();

            modifySet = new StringCollection();

            /* Cogen - Start */
            hasTextCol = true;
            isValidated = false;
            isGenerated = false;
            isModified = false;
            startEmpty = false;
            /* Cogen - End */
        }

        /// <summary>
        /// Leaves every field unset; ReplicateTable is the path that assigns them all before the
        /// object is used.
        /// </summary>
        protected PimsTable()
        {
        }

        //virtual methods


        public virtual bool ValidateDuringLoad(int nCase)
        {
            // Base tables accept every case during load.
            return true;
        }

        // deletePeriodicRows, deletePeriodColumns added to normalize some of the DBase5 table data
        // Sometimes the columns/rows were created with period specifiers like Month1, Month2 ...
        // but for non-Periodic cases, these are not expected
        public virtual bool DeletePeriodicRows()
        {
            // if it's periodic, return
            if (m_MainModel.IsPeriodic)
                return true;

            // Collects period-free names that have no row yet, each at most once, so several
            // period variants of one name produce a single new row.
            ArrayList rowList = new ArrayList();

            // Rows are only flagged here; removal is deferred to ClearDeletedRows after the loop
            // so the collection is not changed while being enumerated.
            foreach (PimsTableRow rowIter in Rows)
            {
                // if this row is marked for periodicity
                if (rowIter.Period.Value != null)
                {
                    // delete this periodic row
                    rowIter.MarkRowForDelete = true;

                    // consider the row as Month1SHOA, then the PeriodlessName is SHOA
                    // There will eventually be more than one Month1SHOA, but only want one SHOA
                    // rowList checks to make sure we don't accidentally add SHOA too many times
                    int nFields = rowIter.Field.Count;
                    // The name is rebuilt from every field except the last, joined by nameConcat;
                    // with fields F1, F2, F3 only F1 and F2 take part.
                    string rowName = "";
                    for (int i = 0; i < nFields - 1; i++)
                        rowName = m_ParentModel.nameConcat(rowName, rowIter.Field[i]);

                    // An existing row under the stripped name is kept as it is and receives no
                    // copied values.
                    PimsTableRow acqRow = Rows[rowName];
                    if (acqRow == null && !rowList.Contains(rowName))
                        rowList.Add(rowName);
                }
            }

            // rowList now contains a list of rows with a period specifier stripped off
            // so add rows at these acquired locations in case they don't exist, all
            // periodicity copes will revert to this row
            foreach (string addRowName in rowList)
            {
                // AddRow returns an already present row, so a name added twice still gives one
                // row.
                PimsTableRow addRow = AddRow(addRowName);

                // this is a temporary row for copying stuff
                // we are free to move things around as we please
                // find a row with as the prefix and move when you do
                foreach (PimsTableRow checkRow in Rows)
                {
                    // Only the first row in collection order whose name begins with the stripped
                    // name supplies values, then the search stops; the new row is excluded by
                    // reference so it cannot match itself.
                    if (checkRow != addRow && checkRow.Name.StartsWith(addRowName))
                    {
                        foreach (PimsTableColumn col in Columns)
                            addRow[col] = checkRow[col];

                        // One warning per folded row names the source row and the row its values
                        // went to.
                        PimsMessage aMsg =
                            new PimsMessage("IDS_W910", new[] { TableName }, checkRow.Name, "",
                                        new[] { "Row", checkRow.Name, TableName, "Row", addRow.Name });
                        PimsSession.Singleton.PimsMessages.Add(aMsg);
                        break;
                    }
                }
            }

            // Flagged rows go only after their values were copied; the tags are then rebuilt
            // because the row set changed.
            ClearDeletedRows();
            ParseRowColTags();

            return true;
        }

        /// <summary>
        /// Column counterpart of DeletePeriodicRows: in non-periodic models each period-tagged
        /// column is flagged, its period-free name (all fields but the last) is added if missing,
        /// and the first prefix-matching column's values are copied into it.
        /// </summary>
        public virtual bool DeletePeriodicColumns()
        {
            // if it's periodic, return
            if (m_MainModel.IsPeriodic)
                return true;

            // Holds each missing period-free column name once, however many period variants share
            // it.
            ArrayList colList = new ArrayList();

            foreach (PimsTableColumn colIter in Columns)
            {
                // if this column is marked for periodicity
                if (colIter.Period.Value != null)
                {
                    // delete this periodic column
                    colIter.MarkColForDelete = true;

                    // consider the row as Month1SHOA, then the PeriodlessName is SHOA
                    // There will eventually be more than one Month1SHOA, but only want one SHOA
                    // colList checks to make sure we don't accidentally add SHOA too many times
                    int nFields = colIter.Field.Count;
                    string colName = "";
                    for (int i = 0; i < nFields - 1; i++)
                        colName = m_ParentModel.nameConcat(colName, colIter.Field[i]);

                    // An existing period-free column blocks the add, so its values are never
                    // overwritten from a periodic one.
                    PimsTableColumn acqCol = Columns[colName];
                    if (acqCol == null && !colList.Contains(colName))
                        colList.Add(colName);
                }
            }

            // colList now contains a list of columns with a period specifier stripped off
            // so add columns at these acquired locations in case they don't exist, all
            // periodicity copes will revert to this column
            foreach (string addColName in colList)
            {
                // AddColumn returns an existing column of that name instead of adding a duplicate.
                PimsTableColumn addCol = AddColumn(addColName);

                // this is a temporary column for copying stuff
                // we are free to move things around as we please
                // find a column with as the prefix and move when you do
                foreach (PimsTableColumn checkCol in Columns)
                {
                    // Values come from the first column in collection order whose name starts with
                    // the new name; the loop breaks after that single copy.
                    if (checkCol != addCol && checkCol.Name.StartsWith(addColName))
                    {
                        foreach (PimsTableRow row in Rows)
                            addCol[row] = checkCol[row];

                        PimsMessage aMsg =
                            new PimsMessage("IDS_W910", new[] { TableName }, "", checkCol.Name,
                                        new[] { "Column", checkCol.Name, TableName, "Column", addCol.Name });
                        PimsSession.Singleton.PimsMessages.Add(aMsg);
                        break;
                    }
                }
            }

            // Flagged columns are dropped only after the copy loop, then tags are rebuilt for the
            // changed column set.
            ClearDeletedColumns();
            ParseRowColTags();

            return true;
        }

        //Individual table-specific Validate routine
        public virtual bool Validate()
        {
            // Set before any check, so it reads true even when this validation fails.
            isValidated = true;

            // basic pims table validation
            bool bTableValid = true;

            // can't have a row named blank
            foreach (PimsTableRow row in Rows)
            {
                // Every row named "_" is reported, not just the first, and each clears the result.
                if (row.Name == "_")
                {
                    bTableValid = false;
                    PimsMessage aMsg =
                        new PimsMessage("IDS_E710", new[] { TableName }, row.Name, "", new[] { row.Name, TableName });

                    PimsSession.Singleton.PimsMessages.Add(aMsg);
                }
            }

            // convert periodic to non periodic style columns, if non-periodic
            DeletePeriodicColumns();

            // convert periodic to non periodic style rows, if non-periodic
            DeletePeriodicRows();

            // The result reflects only the row-name check; both normalization calls always return
            // true and do not affect it.
            return bTableValid;
        }

        //Individual table-specific Generate routine
        public virtual bool Generate()
        {
            // The base version only resets derived collections and always succeeds.
            isGenerated = true;

            //Added to clear the collection to enhance Report memory usage.  Linq queries look 
            //at all collections so that you can select any variable and get the records.  
            //If you don't clear the collection, you keep getting huge result sets added to an
            //already large expression.
            foreach (PimsTableColumn column in Columns)
            {
                column.XLPVarCollection.Clear();
                column.XLPEqnCollection.Clear();
            }
            foreach (PimsTableRow row in Rows)
            {
                row.XLPEqnCollection.Clear();
                row.XLPVarCollection.Clear();
            }

            // Subclasses that build equations extend this; the base clears and returns.
            return true;
        }
        /* Cogen - Start */
        private bool startEmpty;
        /// <summary>
        /// Plain flag, false from the constructor; nothing in this class reads it.
        /// </summary>
        public bool StartEmpty
        {
            get { return startEmpty; }
            set { startEmpty = value; }
        }
        /* Cogen - End */

        //Individual table-specific ReApplyBounds routine
        public virtual bool ReApplyBounds(PimsCase pimsCase)
        {
            // Base tables report that no bounds were reapplied.
            return false;
        }
        /* Cogen - Start */
        public bool IsModifiable(string str)
        {
            // Answers false when modifySet is null or lacks the exact string.
            if (modifySet != null)
            {
                if (modifySet.Contains(str))
                    return true;
            }

            return false;
        }

        //Individual table-specific Modify routine
        //
        public virtual bool Modify(PimsCase pimsCase, PimsCase currentCase, List<string> errMsgs, List<string> warMsgs)
        {
            // Picks the table this case modifies: the main model's table of the same name by
            // default, or that table in the case named by Modifies when it exists with a positive
            // case number.
            String s;
            PimsTable orgTable = pimsCase.PimsModel.MainModel.Tables[TableName];
            // Modifies of zero or less means the case is based on the main model directly.
            if (pimsCase.Modifies > 0)
            {
                PimsCase c = pimsCase.PimsModel.MainModel.Tags.Cases(pimsCase.Modifies);
                if (c != null && c.CaseNumber > 0)
                {
                    orgTable = pimsCase.PimsModel.MainModel.GetTable(TableName, c.CaseNumber);
                }
            }

            // Lookup failure adds one error text and returns false, leaving orgTable and
            // isModified unchanged.
            if (orgTable == null)
            {
                s = Strings.FailedToFindOriginalTable + TableName;
                errMsgs.Add(s);
                return false;
            }

            // Stored for subclasses, which compare against or copy from the original table.
            this.orgTable = orgTable;
            isModified = true;

            return true;
        }

        /// <summary>
        /// Empties the table fully: cell rows, row wrappers, every column wrapper and both disabled
        /// collections.
        /// </summary>
        public virtual void Clear()
        {
            m_XTableData.ClearRows();
            tableRowCollection.Clear();

            // Each column's Remove is called over a copied list rather than the live collection,
            // which is cleared outright afterwards.
            ArrayList colList = new ArrayList();
            foreach (PimsTableColumn pCol in Columns)
                colList.Add(pCol);

            foreach (PimsTableColumn pCol in colList)
                pCol.Remove();

            tableColCollection.Clear();
            disabledRowCollection.Clear();
            disabledColCollection.Clear();
        }

        //virtual method
        public virtual PimsTable ReplicateTableSchemaOnly(string replicaName)
        {
            // Keeps columns, keys, flags and tags of the full replica but empties its cells, row
            // wrappers and disabled rows.
            PimsTable newTable = ReplicateTable(replicaName);

            // reset table's actual content of xdatatable
            newTable.m_XTableData.ClearRows();

            // clear the row collections of the replica
            newTable.tableRowCollection.Clear();
            newTable.disabledRowCollection.Clear();

            return newTable;
        }
        /* Cogen - End */

        public virtual PimsTable ReplicateTable(string replicaName)
        {
            // Produces an independent table under a new name: cells are copied, key tables cloned,
            // and fresh wrappers are built over the copied data so none of them point at this
            // table.
            PimsTable pimsTable;
            if (m_Clone == null)
            {
                // Base replicas are plain PimsTable objects unless a subclass supplied m_Clone.
                pimsTable = new PimsTable();
            }
            else
            {
                pimsTable = m_Clone;
                m_Clone = null;
            }

            // Model links are shared, not copied; the replica belongs to the same parent and main
            // model.
            pimsTable.m_ParentModel = m_ParentModel;
            pimsTable.m_TableName = replicaName;
            pimsTable.m_MainModel = MainModel;
            pimsTable.ValidationReportGroupOrder = ValidationReportGroupOrder;
            pimsTable.m_bToValidationReport = m_bToValidationReport;

            // The wrappers built below wrap the copy's columns and rows, so cell edits through the
            // replica go to the copy.
            pimsTable.m_XTableData = m_XTableData.Copy();

            pimsTable.m_TableType = m_TableType;
            pimsTable.m_IsUpdateable = m_IsUpdateable;

            pimsTable.m_Replace = m_Replace;
            pimsTable.m_ReplaceAll = m_ReplaceAll;

            pimsTable.m_ImportAction = m_ImportAction;

            // Each replica gets its own modify set, so edits to one do not show in the other.
            pimsTable.modifySet = modifySet.Copy();

            // Shallow clones suffice because the key tables hold names and boxed integer codes;
            // adding keys to the replica leaves this table's tables unchanged.
            pimsTable.systemColumnKeys = (Hashtable)systemColumnKeys.Clone();
            pimsTable.systemRowKeys = (Hashtable)systemRowKeys.Clone();
            pimsTable.sortedSystemRowKeys = (ArrayList)sortedSystemRowKeys.Clone();

            /* Cogen - Start */
            pimsTable.hasTextCol = hasTextCol;
            // Skips ROWNAME, and TEXT when present, since those data columns never get wrappers;
            // with a text column the first wrapped data column is at index 2.
            int colStart = (hasTextCol) ? 2 : 1;

            // Disabled collections start empty, so disabling is not carried over to the replica.
            pimsTable.tableRowCollection = new PimsTableRowCollection();
            pimsTable.tableColCollection = new PimsTableColumnCollection();
            pimsTable.disabledRowCollection = new PimsTableRowCollection();
            pimsTable.disabledColCollection = new PimsTableColumnCollection();

            // Wrappers get ordinal iCol + 1; with a text column the first wrapped column (index 2)
            // becomes 3.
            for (int iCol = colStart; iCol < pimsTable.m_XTableData.Columns.Count; ++iCol)
            {
                XDataColumn xdc = pimsTable.m_XTableData.Columns.ColList[iCol];

                PimsTableColumn pimsCol = new PimsTableColumn(pimsTable, xdc, iCol + 1);
                xdc.PimsCol =  pimsCol;

                pimsTable.tableColCollection.Add(pimsCol);
            }

            // Every data row is wrapped, with ordinal iRow + 1, so the first row gets 1.
            for (int iRow = 0; iRow < pimsTable.m_XTableData.Rows.Count; ++iRow)
            {
                XDataRow xdr = pimsTable.m_XTableData.Rows.RowList[iRow];

                PimsTableRow pimsRow = new PimsTableRow(pimsTable, xdr, iRow + 1);
                xdr.PimsRow = pimsRow;

                pimsTable.tableRowCollection.Add(pimsRow);
            }

            // Only tags are rebuilt here; periodicity links are set up by ProcessPeriodicity,
            // which ParseTable calls.
            pimsTable.ParseRowColTags();

            /* Cogen - End */
            return pimsTable;
        }

        /// <summary>
        /// The table version this one was modified from; null until Modify succeeds.
        /// </summary>
        public PimsTable orgTable
        {
            get { return m_OrgTable; }
            set { m_OrgTable = value; }
        }

        #region PIMS Table Constants
        //static values of the empty value, max pool number and X999
        public static double EMPTYVAL
        {
            // Marks an empty cell: lookups that miss return it, ExposeAsDataView uses it as the
            // double default, and the emptiness checks compare against it.
            get { return 1e30; }
        }

        public static double X999
        {
            get { return 999.0; }
        }

        public static int MAXPOOLS
        {
            get { return 36; }
        }
        #endregion


        /* Cogen - Start */
        public string TableName
        {
            get { return m_TableName; }
            set { m_TableName = value; }
        }

        public PimsModel Model
        {
            get { return m_ParentModel; }
        }

        public PimsModel MainModel
        {
            get { return m_MainModel; }
        }

        public XDataTable Data
        {
            get { return m_XTableData; }
        }

        /// <summary>
        /// Builds a new DataTable snapshot on every read, so edits to the view do not reach the
        /// table.
        /// </summary>
        public DataView DataView
        {
            get { return ExposeAsDataView(); }
        }

        public Hashtable RowNameTable
        {
            get { return tableRowCollection.RowHashtable; }
        }

        public PimsTableRowCollection Rows
        {
            get { return tableRowCollection; }
        }

        public PimsTableRowCollection DisabledRows
        {
            get { return disabledRowCollection; }
        }

        public PimsTableColumnCollection DisabledCols
        {
            get { return disabledColCollection; }
        }

        public Hashtable ColumnNameTable
        {
            get { return tableColCollection.ColumnHashtable; }
        }

        public PimsTableColumnCollection Columns
        {
            get { return tableColCollection; }
        }

        public PimsTableRow GetRowByName(string rowName)
        {
            return (tableRowCollection[rowName]);
        }

        public PimsTableColumn GetColumnByName(string colName)
        {
            return (tableColCollection[colName]);
        }

        /// <summary>
        /// The getter resolves the row again by name through SelectRow, so under an active period
        /// the period-specific row is read; a null or unknown row reads as EMPTYVAL. The setter
        /// writes straight to the given row without that resolution.
        /// </summary>
        public virtual double this[PimsTableRow pRow, PimsTableColumn pCol]
        {
            get
            {
                if (pRow == null)
                    return EMPTYVAL;

                PimsTableRow rowPtr = SelectRow(pRow.Name);
                if (rowPtr == null)
                    return EMPTYVAL;

                return rowPtr[pCol];
            }
            set { pRow[pCol] = value; }
        }

        /// <summary>
        /// With periods active and a period context set, lookup goes through the period-specific
        /// overload; otherwise it is a plain name lookup.
        /// </summary>
        protected PimsTableRow SelectRow(string rowName)
        {
            if (Model.PeriodsActive && PeriodContext != null)
                return SelectRow(rowName, PeriodContext.Name);

            return tableRowCollection[rowName];
        }

        /// <summary>
        /// Falls back to the root row when it has no periodicity map or none for this specifier;
        /// for root "X" mapped as {"P2": XP2}, specifier "P2" gives XP2 and "P3" gives X.
        /// </summary>
        protected PimsTableRow SelectRow(string rowName, string perSpecifier)
        {

            PimsTableRow rowPtr = tableRowCollection[rowName];
            if (rowPtr != null)
            {
                if (rowPtr.Periodicity == null)
                    return rowPtr;

                PimsTableRow perRow = null;
                // TryGetValue leaves perRow null when the specifier is absent, which selects the
                // root row below.
                rowPtr.Periodicity.TryGetValue(perSpecifier, out perRow);

                if (perRow != null)
                    return perRow;

                return rowPtr;
            }

            return null;
        }

        /// <summary>
        /// Reads follow the period context via SelectRow and give EMPTYVAL for an unknown row;
        /// writes use the plain name and silently ignore an unknown row.
        /// </summary>
        public virtual double this[string rowName, string colName]
        {
            get
            {
                PimsTableRow pRow = SelectRow(rowName);
                if (pRow == null)
                    return EMPTYVAL;

                PimsTableColumn pCol = tableColCollection[colName];

                return pRow[pCol];
            }

            set
            {
                // No period resolution on write: the value lands on the row with exactly this
                // name.
                PimsTableRow pRow = tableRowCollection[rowName];
                if (pRow == null)
                    return;

                PimsTableColumn pCol = tableColCollection[colName];

                pRow[pCol] = value;
            }
        }

        public bool IsValidated()
        {
            return isValidated;
        }

        /// <summary>
        /// Delegates to the parent model, so every table of a model shares one period context.
        /// </summary>
        public PimsPeriod PeriodContext
        {
            get { return Model.PeriodContext; }
        }

        /* Cogen - End */

        //load table
        public virtual void LoadTable(Array Data)
        {
        }

        //derived based table construction routines

        //basic add routine for table keys
        public virtual void AddSystemColumnKey(string keyName, int keyVal)
        {
            // The first value registered under a name is kept; later calls with the same name
            // change nothing.
            if (systemColumnKeys[keyName] == null)
                systemColumnKeys.Add(keyName, keyVal);
        }


        public PimsTableColumn AddStringColumn(string colname)
        {
            return AddColumn(colname, typeof(string));
        }

        public PimsTableColumn AddColumn(string colname)
        {
            // Plain numeric column, never period-specific.
            return AddColumn(colname, typeof(double), false);
        }
        public PimsTableColumn AddColumn(string colname, bool bDoPeriod)
        {
            return AddColumn(colname, typeof(double), bDoPeriod);
        }
        public PimsTableColumn AddColumn(string colname, Type colType)
        {
            return AddColumn(colname, colType, false);
        }

        /// <summary>
        /// Adds or returns a column. When bDoPeriod is set and periods are active with a context,
        /// the root column is ensured first and the period-specific column is named by
        /// AddPerSpecToRootColumnTag; with the default naming root "MAX" in period "P1" becomes
        /// "MAXP1". A newly created period column is registered in the root's Periodicity map under
        /// its first period tag.
        /// </summary>
        public virtual PimsTableColumn AddColumn(string colname, Type colType, bool bDoPeriod)
        {

            // if this is a period specific column, add 
            // the base column, add AddPerspec to the colname
            string retName = colname;
            PimsTableColumn baseCol = null;
            bool bRoot = false;

            if (bDoPeriod && Model.PeriodsActive && Model.PeriodContext != null)
            {
                // Periods are switched off for the nested call so it takes the plain path and
                // creates or returns the root column instead of recursing into another period
                // column.
                Model.PeriodsActive = false;
                baseCol = AddColumn(colname);
                Model.PeriodsActive = true;

                // Keeps an existing map so earlier period columns stay registered.
                if (baseCol.Periodicity == null)
                    baseCol.Periodicity = new Dictionary<string, PimsTableColumn>();

                retName = AddPerSpecToRootColumnTag(baseCol, Model.PeriodContext);
                bRoot = true;
            }

            // An existing column returns early, before the Periodicity registration, so
            // Dictionary.Add never sees the same period twice.
            PimsTableColumn pimsCol = Columns[retName];

            if (pimsCol != null)
                return pimsCol;

            // The data column is created even for ROWNAME and TEXT; those two get no wrapper, and
            // the method returns null for them.
            XDataColumn xdc = m_XTableData.AddColumn(retName, colType);

            if (retName != "ROWNAME" && retName != "TEXT")
            {
                // Ordinal is one past the current wrapper count, so the first wrapped column gets
                // 1.
                pimsCol = new PimsTableColumn(this, xdc, tableColCollection.ColumnList.Count + 1);
                xdc.PimsCol = pimsCol;

                tableColCollection.Add(pimsCol);
            }

            // Tags must be parsed before the registration below, which reads Period[0] from them.
            if (pimsCol != null)
                ParseColumnTag(pimsCol);


            if (bRoot)
            {
                // Period[0] comes from this column's tags as set by ParseColumnTag; an empty
                // Period list would throw here.
                baseCol.Periodicity.Add(pimsCol.Period[0], pimsCol);
            }

            return pimsCol;
        }

        public PimsTableRow AddRow(string rowname)
        {
            return AddRow(rowname, "");
        }

        /// <summary>
        /// An existing row is returned as it is; its text is not updated from rowtext.
        /// </summary>
        public virtual PimsTableRow AddRow(string rowname, string rowtext)
        {
            PimsTableRow pimsRow = Rows[rowname];
            if (pimsRow != null)
                return pimsRow;

            XDataRow xdr = m_XTableData.AddRow(rowname);

            // ROWNAME and TEXT cells are filled on every new data row, so both columns must
            // already exist in the data table.
            xdr["ROWNAME"] = rowname;
            xdr["TEXT"] = rowtext;

            // Ordinal is one past the current row count, so the first row gets 1.
            pimsRow = new PimsTableRow(this, xdr, tableRowCollection.RowList.Count + 1);
            xdr.PimsRow = pimsRow;

            tableRowCollection.Add(pimsRow);

            if (pimsRow != null)
                ParseRowTag(pimsRow);

            return pimsRow;
        }

        // used by FRPL6 math unit
        public virtual PimsTableRow AddRow(PimsTableRow srcRow)
        {
            // Copies name and text, then every non-empty cell of this table's columns, looked up
            // by column name in the source row; if a row of that name already exists its cells are
            // overwritten only where the source has a value.
            PimsTableRow pimsRow = AddRow(srcRow.Name, srcRow.Text);

            foreach (PimsTableColumn pimsCol in Columns)
            {
                if (srcRow[pimsCol.Name] != EMPTYVAL)
                    pimsRow[pimsCol.Name] = srcRow[pimsCol.Name];
            }

            return pimsRow;
        }


        /* Cogen - End */
        public void RemoveRow(PimsTableRow delRow)
        {
            tableRowCollection.RemoveRow(delRow);
        }

        public void RemoveColumn(PimsTableColumn delCol)
        {
            tableColCollection.RemoveColumn(delCol);
        }

        /// <summary>
        /// Rows are cleared before columns; both steps act only on entries already flagged for
        /// deletion.
        /// </summary>
        public void ClearDeletedRowsAndColumns()
        {
            ClearDeletedRows();
            ClearDeletedColumns();
        }

        /// <summary>
        /// Two passes: flagged rows are gathered first and removed afterwards, so the collection
        /// being removed from is not the one being enumerated.
        /// </summary>
        public void ClearDeletedRows()
        {
            ArrayList rowList = new ArrayList();

            foreach (PimsTableRow rowIter in Rows)
            {
                if (rowIter.MarkRowForDelete)
                    rowList.Add(rowIter);
            }

            foreach (PimsTableRow rowMarked in rowList)
                tableRowCollection.RemoveRow(rowMarked);
        }

        /* Cogen - Start */
        public void ClearTableRows()
        {
            // Flags every row, removes them, then clears both row collections; the data table's
            // rows are not cleared here, unlike in Clear.
            foreach (PimsTableRow aRow in Rows)
                aRow.MarkRowForDelete = true;

            ClearDeletedRows();
            tableRowCollection.Clear();
            disabledRowCollection.Clear();
        }
        /* Cogen - End */

        public void ClearDeletedColumns()
        {
            // Same two-pass removal as ClearDeletedRows, applied to flagged columns.
            ArrayList colList = new ArrayList();

            foreach (PimsTableColumn colIter in Columns)
            {
                if (colIter.MarkColForDelete)
                    colList.Add(colIter);
            }

            foreach (PimsTableColumn colMarked in colList)
                tableColCollection.RemoveColumn(colMarked);
        }

        /// <summary>
        /// A row is removed when every column reads EMPTYVAL; in a table with no wrapped columns
        /// every row counts as empty and is removed.
        /// </summary>
        public void RemoveEmptyRows()
        {
            ArrayList rowList = new ArrayList();
            rowList.Clear();

            foreach (PimsTableRow rowIter in Rows)
            {
                bool bNoValCells = true;
                foreach (PimsTableColumn colIter in Columns)
                {
                    if (rowIter[colIter] != EMPTYVAL)
                    {
                        bNoValCells = false;
                        break;
                    }
                }
                if (bNoValCells)
                    rowList.Add(rowIter);
            }
            foreach (PimsTableRow pimsRow in rowList)
            {
                Rows.RemoveRow(pimsRow);
            }
        }

        /// <summary>
        /// ROWNAME and TEXT become data columns 0 and 1 with no wrappers, which matches the column
        /// offset that ReplicateTable skips.
        /// </summary>
        protected virtual void DefaultTableConstruct()
        {
            AddStringColumn("ROWNAME");
            AddStringColumn("TEXT");
            hasTextCol = true;
        }

        public void FinalizeStructure()
        {
        }

        /* Cogen - End */

        //other methods
        //returns a DataView object from table contents
        public DataView ExposeAsDataView()
        {
            // Copies cells into a disconnected DataTable; a cell missing from an XDataRow takes
            // the column default, EMPTYVAL for doubles, an empty string for text and the time of
            // this call for dates.
            DataTable dTable = new DataTable(TableName);
            DataView retDataView;

            for (int iCol = 0; iCol < m_XTableData.Columns.Count; iCol++)
            {
                XDataColumn xdc = m_XTableData.Columns.ColList[iCol];
                DataColumn dc = new DataColumn(xdc.Name, xdc.ColumnType);

                if (xdc.ColumnType == typeof(double))
                    dc.DefaultValue = EMPTYVAL;
                else if (xdc.ColumnType == typeof(string))
                    dc.DefaultValue = "";
                else if (xdc.ColumnType == typeof(DateTime))
                    dc.DefaultValue = DateTime.Now;

                dTable.Columns.Add(dc);
            }

            for (int iRow = 0; iRow < m_XTableData.Rows.RowList.Count; iRow++)
            {
                DataRow drow = dTable.NewRow();
                XDataRow xdr = m_XTableData.Rows.RowList[iRow];

                // Only columns present in this row's own column collection are copied; the rest
                // keep the defaults set above.
                foreach (string colname in xdr.ColCollection.Keys)
                    drow[colname] = xdr[colname];

                dTable.Rows.Add(drow);
            }

            // Marks the rows unchanged, so the view starts with no pending edits.
            dTable.AcceptChanges();

            retDataView = new DataView(dTable);

            return retDataView;
        }

        /* Cogen - Start */
        public void AddData(string rowname, string colname, double doubledata)
        {
            // Goes through the string indexer, so an unknown row name is ignored and nothing is
            // added.
            this[rowname, colname] = doubledata;
        }

        #region Serviceable Table Junk

        /// <summary>
        /// Returns an (rows + 1) by columns object array with column names in row 0; a table of 3
        /// rows and 4 data columns, ROWNAME and TEXT included, gives a 4 by 4 array.
        /// </summary>
        public virtual Array GetDataArray()
        {
            // first row of the array holds the column names
            int nRows = m_XTableData.Rows.Count;
            int nCols = m_XTableData.Columns.Count;

            object[,] Data = new object[nRows + 1, nCols];

            for (int counter = 0; counter < nCols; counter++)
                Data[0, counter] = m_XTableData.Columns.ColList[counter].Name;


            for (int counter = 0; counter < nRows; counter++)
            {
                XDataRow pRow = m_XTableData.Rows.RowList[counter];

                for (int scounter = 0; scounter < nCols; scounter++)
                {
                    string sColName = m_XTableData.Columns.ColList[scounter].Name;

                    object entry = pRow[sColName];

                    Data[counter + 1, scounter] = entry;
                }
            }

            return Data;
        }

        #endregion


        /// <summary>
        /// Clears tags on every live row and column; disabled-only entries are not touched.
        /// </summary>
        public virtual void ClearRowColTags()
        {
            foreach (PimsTableRow pRow in Rows)
                pRow.ClearTags();
            foreach (PimsTableColumn pCol in Columns)
                pCol.ClearTags();
        }

        /// <summary>
        /// Tags are parsed first because periodicity grouping reads ColumnTypeCode and Period from
        /// them.
        /// </summary>
        public virtual void ParseTable()
        {
            ParseRowColTags();
            ProcessPeriodicity();
        }

        /// <summary>
        /// The base only clears tags; subclasses override this to parse them again after clearing.
        /// </summary>
        public virtual void ParseRowColTags()
        {
            ClearRowColTags();

            // virtual method
        }

        public virtual void ParseRowTag(PimsTableRow pRow)
        {
            //////////////////////////////////////////////////////////
            // virtual method
        }

        public virtual void ParseColumnTag(PimsTableColumn pCol)
        {
            //////////////////////////////////////////////////////////
            // virtual method
        }

        /// <summary>
        /// The base adds only global tags, and that hook is empty here.
        /// </summary>
        public virtual void AddTags()
        {
            AddGlobalTags();
        }

        public virtual string AddPerSpecToRootRowTag(PimsTableRow pRow, PimsPeriod pPer)
        {
            // Default period naming appends the period name: row "ABC" in period "P2" becomes
            // "ABCP2".
            return pRow.Name + pPer.Name;
        }

        public virtual string AddPerSpecToRootColumnTag(PimsTableColumn pCol, PimsPeriod pPer)
        {
            return pCol.Name + pPer.Name;
        }

        public virtual void ProcessPeriodicity()
        {
            // Only columns are grouped here; ProcessSysKeyRowPeriodicity is not called from this
            // method.
            ProcessSysKeyColumnPeriodicity();
        }

        //called if this table is periodic
        //organizes columns based on type in hierarchy

        public virtual void ProcessSysKeyColumnPeriodicity()
        {
            // if this is not a subset of a decent periodic model, then return now
            if (m_ParentModel.ModelType != PimsModelType.PPIMS &&
                m_ParentModel.MainModel.ModelType != PimsModelType.XPIMS)
                return;

            // Runs only when the owning model is PPIMS or the main model is XPIMS. For each system
            // column code it gathers the columns of that type, finds or adds the period-free root,
            // and rebuilds the root's map from period tag to period column.
            PimsTableColumn rootCol;

            List<PimsTableColumn> colList = new List<PimsTableColumn>();
            // Hashtable order is unspecified, but each code is handled independently, so the order
            // does not change the result.
            foreach (int deckey in systemColumnKeys.Values)
            {
                colList.Clear();
                rootCol = null;

                foreach (PimsTableColumn colIter in Columns)
                {
                    if (colIter.ColumnTypeCode == deckey)
                    {
                        colList.Add(colIter);
                        // If several period-free columns share a code, the last one met becomes
                        // the root.
                        if (colIter.Period.Count == 0)
                            rootCol = colIter;
                    }
                }

                // A code with no columns in the table needs no work.
                if (colList.Count == 0) // none are periodic, obviously no problem

                    continue;

                // A lone period-free column has no period variants to link.
                if (colList.Count == 1 && rootCol != null)
                    // not NON-Speciifc ?? might have already deleted it
                    continue;

                if (rootCol == null)
                // we are missing root, but have periodic ones, ADD THIS ROOT
                {
                    // The new root takes its name from the parent model's Keys entry for this
                    // code, and its field, system key and type code are set directly so it groups
                    // with the others.
                    PimsTableColumn pimsCol = AddColumn(m_ParentModel.Keys[deckey]);
                    pimsCol.Field.Add(pimsCol.Name);
                    pimsCol.SystemKey.Value = pimsCol.Field[0];
                    pimsCol.ColumnTypeCode = deckey;
                    rootCol = pimsCol;
                }

                // A fresh map replaces any earlier one; two columns sharing a first period tag
                // would make Add throw.
                rootCol.Periodicity = new Dictionary<string, PimsTableColumn>();

                foreach (PimsTableColumn col in colList)
                {
                    if (col.Period.Count != 0)
                        rootCol.Periodicity.Add(col.Period[0], col);
                }
            }
        }

        /// <summary>
        /// Row counterpart of the column grouping, under the same model-type guard, except that a
        /// missing root is not created: the first matching row is used as root.
        /// </summary>
        public virtual void ProcessSysKeyRowPeriodicity()
        {
            // if this is not a subset of a decent periodic model, then return now
            if (m_ParentModel.ModelType != PimsModelType.PPIMS &&
                m_ParentModel.MainModel.ModelType != PimsModelType.XPIMS)
                return;

            PimsTableRow rootRow;

            List<PimsTableRow> rowList = new List<PimsTableRow>();
            foreach (int rowkey in systemRowKeys.Values)
            {
                rowList.Clear();
                rootRow = null;

                foreach (PimsTableRow colIter in Rows)
                {
                    if (colIter.RowTypeCode == rowkey)
                    {
                        rowList.Add(colIter);

                        if (colIter.Period.Count == 0)
                            rootRow = colIter;
                    }
                }

                if (rowList.Count == 0) // none are periodic, obviously no problem
                    continue;

                if (rowList.Count == 1 && rootRow != null)
                    // not NON-Speciifc ?? might have already deleted it
                    continue;

                if (rootRow == null)
                    // we are missing root, but have periodic ones, ADD THIS ROOT
                    rootRow = rowList[0];

                rootRow.Periodicity = new Dictionary<string, PimsTableRow>();

                foreach (PimsTableRow row in rowList)
                {
                    if (row.Period.Count != 0)
                        rootRow.Periodicity.Add(row.Period[0], row);
                }
            }
        }

        public virtual void LoadSystemKeys()
        {
        }

        protected virtual void AddGlobalTags()
        {
        }

        public virtual void DisableTag(string tagToDisable)
        {
            // virtual method
        }

        /// <summary>
        /// Flags rows and columns tied to a utility tag and posts one warning per flagged entry,
        /// also when the entry was flagged before; the removal happens later in FilterDisabled.
        /// </summary>
        public virtual void DisableUtility(string utilityTag)
        {
            //UTLPROP
            foreach (PimsTableRow pRow in Rows)
            {
                // don't override MIN, MAX in BLNXXX, BLNPROP 
                if (TableName == "BLNXXX" || TableName == "BLNPROP")
                {
                    // For BLNXXX and BLNPROP this skips every row when the tag is MIN or MAX,
                    // since the test depends only on table and tag.
                    if (utilityTag == "MIN" || utilityTag == "MAX")
                        continue;
                }

                // Tag match uses the row's Utility list; the duplicate check keeps each row in the
                // disabled collection once.
                if (pRow.Utility.Contains(utilityTag))
                {
                    if (disabledRowCollection[pRow.Name] == null)
                        disabledRowCollection.Add(pRow);

                    PimsMessage aMsg =
                        new PimsMessage("IDS_W023_5", new[] {TableName}, pRow.Name, "",
                                       new[] {utilityTag, pRow.Name, TableName});

                    PimsSession.Singleton.PimsMessages.Add(aMsg);
                }
            }

            // Submodel tables match columns by name as well and use a stricter rule below.
            bool isSubModelTable = (this is PimsTableSubmodel);

            foreach (PimsTableColumn col in Columns)
            {
                // A column qualifies when its Utility tags contain the tag, or, in a submodel
                // table, when its name equals it.
                if ((isSubModelTable && col.Name == utilityTag) || col.Utility.Contains(utilityTag))
                {
                    // in submodel tables, only disable columns having a utility balance row for this utility
                    if (isSubModelTable)
                    {
                        // In submodel tables a qualifying column is flagged only if one of its
                        // rows with entries carries system key UBAL for this utility; otherwise it
                        // stays enabled.
                        foreach (PimsTableRow row in col.SparseRowEntries)
                        {
                            if (row.SystemKey.Value == "UBAL" && row.Utility.Value == utilityTag)
                            {
                                if (disabledColCollection[col.Name] == null)
                                    disabledColCollection.Add(col);

                                PimsMessage aMsg =
                                    new PimsMessage("IDS_W023_6", new[] {TableName}, "", col.Name,
                                                   new[] {utilityTag, col.Name, TableName});

                                PimsSession.Singleton.PimsMessages.Add(aMsg);
                                break;
                            }
                        }
                        // Submodel columns never fall through to the general flagging below.
                        continue;
                    }

                    if (disabledColCollection[col.Name] == null)
                        disabledColCollection.Add(col);

                    PimsMessage colMsg =
                        new PimsMessage("IDS_W023_6", new[] {TableName}, "", col.Name,
                                       new[] {utilityTag, col.Name, TableName});

                    PimsSession.Singleton.PimsMessages.Add(colMsg);
                }
            }

        }

        //Used to remove rows and columns that have the materialTag

        /* Cogen - Start */
        public virtual void DisableMaterial(string materialTag)
        {
            // Material version of DisableUtility with extra table-specific row and column matches;
            // flagged entries collect in the disabled collections and each one posts a warning.
            bool isSubModelTable = (this is PimsTableSubmodel);

            foreach (PimsTableRow pRow in Rows)
            {
                // don't override MIN, MAX in BLNXXX, BLNPROP 
                if (TableName == "BLNXXX" || TableName == "BLNPROP")
                {
                    if (materialTag == "MIN" || materialTag == "MAX")
                        continue;
                }

                // In PCALC rows match on their second field exactly, not on the Material tags, and
                // a row with fewer than two fields would throw.
                if (TableName == "PCALC")
                {
                    // only invalidate rows in PCALC whose 2nd field are names are not generic materials
                    if (pRow.Field[1] == materialTag)
                    {
                        if (disabledRowCollection[pRow.Name] == null)
                            disabledRowCollection.Add(pRow);

                        PimsMessage aMsg =
                            new PimsMessage("IDS_W023_2", new[] {TableName}, pRow.Name, "",
                                           new[] {materialTag, pRow.Name, TableName});

                        PimsSession.Singleton.PimsMessages.Add(aMsg);
                    }
                }
                else
                {
                    // Other tables match rows through their Material tag list.
                    if (pRow.Material.Contains(materialTag))
                    {
                        if (disabledRowCollection[pRow.Name] == null)
                            disabledRowCollection.Add(pRow);

                        PimsMessage aMsg =
                            new PimsMessage("IDS_W023_2", new[] {TableName}, pRow.Name, "",
                                           new[] {materialTag, pRow.Name, TableName});

                        PimsSession.Singleton.PimsMessages.Add(aMsg);
                    }
                }
            }

            foreach (PimsTableColumn col in Columns)
            {
                // Columns qualify by submodel name, Material tag, the nameConcat of material and
                // plant in a global model, or the column name in CRDMIX.
                if ((isSubModelTable && col.Name == materialTag) ||
                    col.Material.Contains(materialTag) ||
                    (Model.IsGlobal && Model.nameConcat((string)col.Material, (string)col.Plant) == materialTag) ||
                    (TableName == "CRDMIX" && col.Name == materialTag))
                {
                    // in submodel tables, only disable columns having a volume or weight balance row for this material
                    if (isSubModelTable)
                    {
                        // Submodel columns are flagged only when a row with entries is a VBAL or
                        // WBAL balance for this material.
                        foreach (PimsTableRow row in col.SparseRowEntries)
                        {
                            if ((row.SystemKey.Value == "VBAL" || row.SystemKey.Value == "WBAL") &&
                                row.Material.Value == materialTag)
                            {
                                if (disabledColCollection[col.Name] == null)
                                    disabledColCollection.Add(col);

                                PimsMessage aMsg =
                                    new PimsMessage("IDS_W023_1", new[] {TableName}, "", col.Name,
                                                   new[] {materialTag, col.Name, TableName});

                                PimsSession.Singleton.PimsMessages.Add(aMsg);
                                break;
                            }
                        }
                        // Submodel columns skip the general flagging even when no balance row
                        // matched.
                        continue;
                    }

                    if (disabledColCollection[col.Name] == null)
                        disabledColCollection.Add(col);

                    PimsMessage colMsg =
                        new PimsMessage("IDS_W023_1", new[] {TableName}, "", col.Name,
                                       new[] {materialTag, col.Name, TableName});

                    PimsSession.Singleton.PimsMessages.Add(colMsg);
                }
            }
        }
        /* Cogen - End */

        /* Cogen - Start */
        public virtual void DisableQuality(string qualityTag)
        {
        }

        /// <summary>
        /// Removes flagged entries from the live collections; they remain listed in the disabled
        /// collections.
        /// </summary>
        public virtual void FilterDisabled()
        {
            foreach (PimsTableRow prow in disabledRowCollection)
                tableRowCollection.RemoveRow(prow);

            foreach (PimsTableColumn pcol in disabledColCollection)
                tableColCollection.RemoveColumn(pcol);
        }

        public virtual void RestoreDisabled()
        {
        }

        /// <summary>
        /// Adds one plain numeric column per system column key name; names already present are
        /// returned unchanged.
        /// </summary>
        public virtual void AddDefaultColumns()
        {
            foreach (string colStr in systemColumnKeys.Keys)
                AddColumn(colStr);
        }

        //Adds default PIMS columns with period specifiers

        public virtual void AddPeriodicColumns()
        {
            // Does nothing for non-periodic main models; otherwise each system key except REPORT
            // and PENALTY gets a column per period tag. With periods active, key "MAX" and periods
            // P1, P2 give MAX, MAXP1 and MAXP2, the last two linked from MAX.
            if (MainModel.IsPeriodic == false)
                return;

            // The context is changed for each AddColumn call and put back after the loop, so
            // callers see their own context again.
            PimsPeriod tmpPeriod = Model.PeriodContext;

            foreach (string colStr in systemColumnKeys.Keys)
            {
                if (colStr == "REPORT" || colStr == "PENALTY")
                    continue;

                foreach (PimsPeriod period in (MainModel.Tags.PeriodTagList))
                {
                    Model.PeriodContext = period;
                    AddColumn(colStr, true);
                }
            }
            Model.PeriodContext = tmpPeriod;
        }

        //Prints out all the tags under this table
        public virtual void LogTableTags(StreamWriter os)
        {
            // Writes a plain-text listing of every row's and column's tags, one labelled line per
            // non-empty tag list.
            os.Write(os.NewLine);
            os.WriteLine("T A B L E :  " + m_TableName);
            os.WriteLine("- - - - - -");
            os.Write(os.NewLine);

            os.WriteLine(" ROW TAGS ...");
            os.Write(os.NewLine);

            foreach (PimsTableRow row in Rows)
            {
                os.WriteLine("  " + row.Name + " - " + row.Text + " ...");
                os.Write("    Fields ");

                foreach (string fld in row.Field)
                    os.Write(": " + fld);
                os.Write(os.NewLine);

                if (row.SystemKey.Count > 0)
                {
                    os.Write("    System ");
                    foreach (string skey in row.SystemKey)
                        os.Write(": " + skey);
                    os.Write(os.NewLine);
                }

                if (row.Material.Count > 0)
                {
                    os.Write("    Material ");
                    foreach (string matl in row.Material)
                        os.Write(": " + matl);
                    os.Write(os.NewLine);
                }

                if (row.Quality.Count > 0)
                {
                    os.Write("    Quality ");
                    foreach (string qual in row.Quality)
                        os.Write(": " + qual);
                    os.Write(os.NewLine);
                }

                if (row.Utility.Count > 0)
                {
                    os.Write("    Utility ");
                    foreach (string util in row.Utility)
                        os.Write(": " + util);
                    os.Write(os.NewLine);
                }

                if (row.Capacity.Count > 0)
                {
                    os.Write("    Capacity ");
                    foreach (string capa in row.Capacity)
                        os.Write(": " + capa);
                    os.Write(os.NewLine);
                }

                if (row.User.Count > 0)
                {
                    os.Write("    User ");
                    foreach (string user in row.User)
                        os.Write(": " + user);
                    os.Write(os.NewLine);
                }

                if (row.Period.Count > 0)
                {
                    os.Write("    Period ");
                    foreach (string per in row.Period)
                        os.Write(": " + per);
                    os.Write(os.NewLine);
                }

                if (row.Plant.Count > 0)
                {
                    os.Write("    Plant ");
                    foreach (string plant in row.Plant)
                        os.Write(": " + plant);
                    os.Write(os.NewLine);
                }
                os.Write(os.NewLine);
            }

            // The header reports whether any wrapped columns exist; rows have no such header line.
            if (Columns.ColumnList.Count > 0)
            {
                os.WriteLine(" COLUMN TAGS ...");
                os.Write(os.NewLine);
            }
            else
            {
                os.WriteLine(" NO COLUMN TAGS");
                os.Write(os.NewLine);
            }
            foreach (PimsTableColumn col in Columns)
            {
                os.WriteLine("  " + col.Name + " ...");
                os.Write("    Fields ");

                foreach (string fld in col.Field)
                    os.Write(": " + fld);

                os.Write(os.NewLine);

                if (col.SystemKey.Count > 0)
                {
                    os.Write("    System ");
                    foreach (string skey in col.SystemKey)
                        os.Write(": " + skey);
                    os.Write(os.NewLine);
                }

                if (col.Material.Count > 0)
                {
                    os.Write("    Material ");
                    foreach (string matl in col.Material)
                        os.Write(": " + matl);
                    os.Write(os.NewLine);
                }

                if (col.Quality.Count > 0)
                {
                    os.Write("    Quality ");
                    foreach (string qual in col.Quality)
                        os.Write(": " + qual);
                    os.Write(os.NewLine);
                }

                if (col.Utility.Count > 0)
                {
                    os.Write("    Utility ");
                    foreach (string util in col.Utility)
                        os.Write(": " + util);
                    os.Write(os.NewLine);
                }

                if (col.Capacity.Count > 0)
                {
                    os.Write("    Capacity ");
                    foreach (string capa in col.Capacity)
                        os.Write(": " + capa);
                    os.Write(os.NewLine);
                }

                if (col.User.Count > 0)
                {
                    os.Write("    User ");
                    foreach (string user in col.User)
                        os.Write(": " + user);
                    os.Write(os.NewLine);
                }

                if (col.Period.Count > 0)
                {
                    os.Write("    Period ");
                    foreach (string per in col.Period)
                        os.Write(": " + per);
                    os.Write(os.NewLine);
                }

                if (col.Plant.Count > 0)
                {
                    os.Write("    Plant ");
                    foreach (string plant in col.Plant)
                        os.Write(": " + plant);
                    os.Write(os.NewLine);
                }
                os.Write(os.NewLine);
            }
        }

        //Prints out all the keys under this table
        public virtual void LogTableKeys(StreamWriter os)
        {
            // Lists only key names, not their integer codes, for rows and then columns.
            os.Write(os.NewLine);
            os.WriteLine("T A B L E :  " + m_TableName);
            os.WriteLine("- - - - - -");
            os.Write(os.NewLine);

            if (systemRowKeys.Count == 0)
            {
                os.WriteLine(" NO SYSTEM ROW KEYS");
                os.Write(os.NewLine);
            }
            else
            {
                os.WriteLine(" ROW KEYS ...");
                foreach (string rowkey in systemRowKeys.Keys)
                    os.WriteLine("   " + rowkey);
                os.Write(os.NewLine);
            }

            if (systemColumnKeys.Count == 0)
            {
                os.WriteLine(" NO SYSTEM COLUMN KEYS");
                os.Write(os.NewLine);
            }
            else
            {
                os.WriteLine(" COLUMN KEYS ...");
                foreach (string colkey in systemColumnKeys.Keys)
                    os.WriteLine("   " + colkey);
                os.Write(os.NewLine);
            }
        }
        /* Cogen - End */

        public virtual bool SetupPimsSession()
        {
            // Base tables report that no session setup was done.
            return false;
        }
        /* Cogen  - Start */
        public bool Replace
        {
            get { return m_Replace; }
            set { m_Replace = value; }
        }

        public bool ReplaceAll
        {
            get { return m_ReplaceAll; }
            set { m_ReplaceAll = value; }
        }

        // ImportAction - a PimsTable has an ImportAction that is assigned whenever 
        // PimsModel::InitializeTable( ... ) is called
        public DataImportAction ImportAction
        {
            get { return m_ImportAction; }
            set { m_ImportAction = value; }
        }

        //It is used to enhance the scalability for the migration tool.  It creates 
        //a list of the intercept of the columns in the table.  This will be used to 
        //only write out records that are needed when exporting the results.
        public List<PimsTableColumn> ColumnIntercept(PimsTable pimsTable)
        {
            // Returns columns of the given table, never null: all of them when its name equals
            // this table's, otherwise those whose name also exists here, in the given table's
            // order; a null table gives an empty list.
            List<PimsTableColumn> colInterceptList = null;
            if (pimsTable != null)
            {
                //If the table names are the same, just use all of the columns.
                if (TableName == pimsTable.TableName)
                {
                    // Note the objects returned belong to the argument table, not to this one.
                    return pimsTable.Columns.ToList();
                }
                //Otherwise, find the intercept of the columns in the two tables.
                else
                {
                    List<PimsTableColumn> colList1 = Columns.ToList();
                    if (colList1 != null)
                    {
                        foreach (PimsTableColumn col in pimsTable.Columns)
                        {
                            // Names are compared exactly; only the presence of a match in this
                            // table matters.
                            if (colList1.Find(c => c.Name == col.Name) != null)
                            {
                                if (colInterceptList == null)
                                {
                                    colInterceptList = new List<PimsTableColumn>();
                                }
                                colInterceptList.Add(col);
                            }
                        }
                    }
                }
            }
            if (colInterceptList != null)
            {
                return colInterceptList;
            }
            else
            {
                return new List<PimsTableColumn>();
            }
        }

        //Prints the table contents page by page in fixed width text
        public void PrintValidation(StreamWriter validationStrm)
        {
            // Prints ColumnList entries 1 through Count - 1 in pages of fixed-width text. With
            // default widths 8, 20 and 12 a page holds (132 - 6 - 8 - 20) / 12 = 8 columns, and 17
            // printed columns give (17 - 1) / 8 + 1 = 3 pages.
            int nCols = Columns.ColumnList.Count - 1;
            int lineWidth = 132;
            int rowNameWidth = 8;
            int textWidth = 20;
            int colWidth = 12;
            int colsPerPage, nPages;

            // Column width grows to the longest column name, so every name fits in its slot.
            foreach (PimsTableColumn col in Columns)
            {
                if (col.Name.Length > colWidth)
                    colWidth = col.Name.Length;
            }

            // Row name and text widths likewise grow to the longest entry, which reduces columns
            // per page.
            foreach (PimsTableRow row in Rows)
            {
                if (row.Name.Length > rowNameWidth)
                    rowNameWidth = row.Name.Length;
                if (row.Text.Length > textWidth)
                    textWidth = row.Text.Length;
            }

            colsPerPage = (lineWidth - 6 - rowNameWidth - textWidth) / colWidth;
            nPages = (nCols - 1) / colsPerPage + 1;

            for (int page = 0; page < nPages; page++)
            {
                validationStrm.Write(validationStrm.NewLine);
                validationStrm.Write(validationStrm.NewLine);
                validationStrm.Write(validationStrm.NewLine);
                validationStrm.Write("Table " + TableName);
                validationStrm.Write(validationStrm.NewLine);

                StringBuilder header = new StringBuilder(lineWidth);
                // Starts as spaces and uses Insert; the buffer grows, but each piece keeps its
                // intended offset because every later insert lands to its right.
                header.Append(' ', lineWidth);
                header.Insert(rowNameWidth + 4, "TEXT");

                int colPos = 0;
                // Page p covers entries p * colsPerPage + 1 through (p + 1) * colsPerPage, clipped
                // to the last printed entry.
                int firstCol = page * colsPerPage + 1;
                int lastCol = (page + 1) * colsPerPage;
                if (lastCol > nCols)
                    lastCol = nCols;

                for (int iCol = firstCol; iCol <= lastCol; iCol++)
                {
                    PimsTableColumn col = (PimsTableColumn)Columns.ColumnList[iCol];
                    int nameLen = col.Name.Length;
                    // Right-aligns names: with widths 8 and 20, slot 0 and colWidth 12, "MIN"
                    // starts at 8 + 20 + 5 + 12 - 3 = 42 and ends at offset 44.
                    header.Insert(rowNameWidth + textWidth + 6 - 1 + colPos * colWidth + colWidth - nameLen, col.Name);
                    colPos++;
                }

                validationStrm.Write(header.ToString());
                validationStrm.Write(validationStrm.NewLine);

                foreach (PimsTableRow row in Rows)
                {
                    StringBuilder line = new StringBuilder(lineWidth);
                    line.Append(' ', lineWidth);
                    line.Insert(2, row.Name);
                    line.Insert(4 + rowNameWidth, row.Text);

                    colPos = 0;
                    firstCol = page * colsPerPage + 1;
                    lastCol = (page + 1) * colsPerPage;
                    if (lastCol > nCols)
                        lastCol = nCols;

                    for (int iCol = firstCol; iCol <= lastCol; iCol++)
                    {
                        PimsTableColumn col = (PimsTableColumn)Columns.ColumnList[iCol];
                        // Values are printed with four decimals and right-aligned like the
                        // headers; empty cells are left blank.
                        string sVal = row[col].ToString("F4");
                        int valLen = sVal.Length;
                        if (row[col] != EMPTYVAL)
                            line.Insert(rowNameWidth + textWidth + 6 - 1 + colPos * colWidth + colWidth - valLen, sVal);
                        colPos++;
                    }

                    validationStrm.Write(line.ToString());
                    validationStrm.Write(validationStrm.NewLine);
                }
            }
        }

        // PIMS is the only one that uses the validation report.  It ignores
        // system names like Penalty, report, and technology so this section
        // doesn't make much sense for the report.
        public virtual string TableRowNameHeader
        {
            get { return ""; }
        }
        public virtual bool HasTextColumn
        {
            get { return true;}
        }
        public virtual int ColumnPerPage
        {
            get { return 9; }
        }
        public virtual bool IsVertical
        {
            get { return false; }
        }
        public virtual int TextColPosition
        {
            get { return 1; }
        }
        public virtual int? VerticalColPosition
        {
            get { return null; }
        }
        public virtual bool HasFixedColumnHeaderLength
        {
            get { return false; }
        }
        public virtual Dictionary<int, int> FixedColumnHeaderLength
        {
            get { return null; }
        }
        public virtual bool InfeasibleReportScan(TableDataList reportData)
        {
            return false;
        }
        public virtual CellAlignment? DataCellAlignment
        {
            get { return null; }
        }
        public virtual List<KeyValuePair<int, CellAlignment>> DataCellPosAlignment
        {
            get { return null; }
        }


        /// <summary>
        /// These hooks return the list unchanged, so base tables apply no report-specific rework.
        /// </summary>
        public virtual TableDataList MakeVerticalTextText (TableDataList list)
        {
            return list;
        }
        public virtual TableDataList AdjustHtmlDataList (TableDataList list)
        {
            return list;
        }
        public virtual TableDataList AdjustTextDataList(TableDataList list)
        {
            return list;
        }

        /// <summary>
        /// Whether the table goes to the validation report; ReplicateTable copies it with the group
        /// order.
        /// </summary>
        protected bool m_bToValidationReport;
        public virtual bool IsToValidationReport
        {
            get { return m_bToValidationReport; }
            set { m_bToValidationReport = value; }
        }

        protected string m_validationReportGroupOrder = "99999";
        public string ValidationReportGroupOrder
        {
            get { return m_validationReportGroupOrder; }
            set { m_validationReportGroupOrder = value; }
        }
        internal void ApplyCaseBounds(bool bCaseBoundOn)
        {
            // ROW bounds should not be overwritten by Case Bounds
            // i.e. MAXBLUE/MINBLUE ARE SET FROM Row RESTRICTION PAGE
            // on runs where bounds apply, they should be invalidated 
            // because the bound return PRLP will eventually overwrite
            // otherwise unchanged blend bounds, making the validation fail
            if (TableName == "ROWS")
                return;

            // When case bounds are on, every MIN or MAX entry of a row gets its opposite bound
            // filled with a default where missing: a missing partner column is added, and an
            // existing but empty partner cell is set. MAX defaults to 1e10 and MIN to 0. Cells
            // that already hold values are left alone.
            if (bCaseBoundOn)
            {
                // loop over each row
                foreach (PimsTableRow pimsRow in Rows)
                {
                    List<string> missingColumns = new List<string>();
                    List<string> foundColumns = new List<string>();

                    // in sparse entries, find max and min
                    foreach (PimsTableColumn pimsCol in pimsRow.SparseColumnEntries)
                    {
                        // if we find a min or max column
                        if (pimsCol.Field[0] == "MIN" || pimsCol.Field[0] == "MAX")
                        {
                            string periodSpec = "";
                            // The period tag carries over, so a MIN column in a period pairs with
                            // the MAX column of the same period.
                            if (pimsCol.Period.Value != null)
                                periodSpec = (string)pimsCol.Period;

                            string newColName = Model.nameConcat("MIN", periodSpec);

                            // The partner is the opposite bound: a MIN column looks for MAX, and a
                            // MAX column for MIN.
                            if (pimsCol.Field[0] == "MIN")
                                newColName = Model.nameConcat("MAX", periodSpec);

                            PimsTableColumn newColPtr = Columns[newColName];

                            // Partners that exist but hold a value for this row land in neither
                            // list and are left alone.
                            if (newColPtr == null)
                                missingColumns.Add(newColName);
                            else if (pimsRow[newColPtr] == EMPTYVAL)
                                foundColumns.Add(newColName);
                        }
                    }

                    // add new columns and assign them values
                    foreach (string minMaxCol in missingColumns)
                    {
                        // AddColumn returns the column if an earlier row already added it; the
                        // default is written for this row only.
                        PimsTableColumn addCol = AddColumn(minMaxCol);

                        // The bound is decided from the new column's first field, as set by its
                        // tag parsing.
                        if (addCol.Field[0] == "MAX")
                            addCol[pimsRow] = 1e+10;
                        else
                            addCol[pimsRow] = 0.0;
                    }

                    // in case the columns already exist
                    foreach (string minMaxCol in foundColumns)
                    {
                        // For existing columns the bound is decided from the first three letters
                        // of the name instead.
                        if (minMaxCol.Substring(0, 3) == "MAX")
                            pimsRow[minMaxCol] = 1e+10;
                        else
                            pimsRow[minMaxCol] = 0.0;
                    }
                }
            }
        }

        // make sure non periodic cases , i.e. New Crude Cases created with
        // tagsIn don't have periodicity, delete periodized columns
        internal void ApplyPeriodSpecifier(PimsModel pimsModel, string periodTag)
        {
            // Keeps only the given period in this table: an empty or null tag does nothing, and an
            // unknown period also does nothing unless the user is XPIMS.
            if (periodTag == "" || periodTag == null)
                return;

            PimsPeriod pimsPer = pimsModel.Tags.Periods(periodTag);

            if (pimsPer == null)
            {
                if (pimsModel.User != User.XPIMS)
                    return;
            }

            // System key columns, or every column of a submodel table, are collected here to be
            // moved onto a period-specific name.
            PimsTableColumnCollection remColumns = new PimsTableColumnCollection();

            // in reverse order that the colum names are spit out, look for per spec = 0
            // and mark all per spec = 1 for delete
            foreach (PimsTableColumn pimsCol in Columns)
            {
                // cols named as is
                if (systemColumnKeys.ContainsKey(pimsCol.Name) || this is PimsTableSubmodel)
                {
                    remColumns.Add(pimsCol);
                }
                else if (pimsCol.Period.Value != null)
                {
                    // Period columns for any other period are flagged; those for this period are
                    // kept.
                    if (pimsCol.Period.Value != periodTag)
                        pimsCol.MarkColForDelete = true;
                }
            }

            // Each collected column's values move to a column named by nameConcat of its name and
            // the tag; the loop runs over the separate list, so adding columns does not disturb
            // it.
            foreach (PimsTableColumn pimsCol in remColumns)
            {
                // If that column already exists AddColumn returns it, and the copied values
                // overwrite its cells.
                PimsTableColumn newCol = AddColumn(pimsModel.nameConcat(pimsCol.Name, periodTag));

                // move old values to new col
                foreach (PimsTableRow pimsRow in pimsCol.SparseRowEntries)
                {
                    newCol[pimsRow] = pimsCol[pimsRow];
                }

                pimsCol.MarkColForDelete = true;
            }
            // Flagged columns, both moved and foreign-period ones, are removed in one pass.
            ClearDeletedColumns();
        }

        public virtual void SetTransferredQualities()
        {
        }
    }
    /* Cogen - End */
}
