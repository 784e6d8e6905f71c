using System;
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	
	// This table class supports the access syntax
	//	Rows["rowName"].Field  
    //	Columns["colName"].Field
    //	For example:
    //		Rows["PRODCOST"].Field  is the row field "PRODCOST"
    //		Columns["MODES"].Field  is the column field "MODES"
    //
    // This table class also supports access through name as in
    //	Row["rowname"]["colname"] or
    //  Column["colname"]["rowname"]
    //  For example:
    //      Row["PRODCOST"]["DIESLBR"] is the value at row "PRODCOST" and column "DIESEL LBR"
    //      Column["MODES"]["#DIST"] is the value at coumn "MODES" and row "#DIST"
	[System.Diagnostics.DebuggerDisplay("Name={Name}")]
    public class PimsTableColumn : PimsTableRowColFields, System.Collections.IEnumerable
    {
        /// <summary>
        /// Position of this column in the parent table, fixed at construction; nothing here updates
        /// it after removals.
        /// </summary>
        protected int colIndex;
        protected Boolean colTrashed;
        /// <summary>
        /// -1 means the column type has not been parsed yet; ClearTags puts it back to -1 so the
        /// next parse assigns it again.
        /// </summary>
        protected int colTypeCode = -1;
        /// <summary>
        /// Maps a period specifier to the column that holds this column's value for that period;
        /// null means the column has no periodic variants.
        /// </summary>
        protected Dictionary<String, PimsTableColumn> periodicityTable = null;
        public XDataColumn xCol;
        protected List<XLPVariable> relatedXLPVariableCollection = null;
        protected List<XLPEquation> relatedXLPEquationCollection = null;

        public PimsTableColumn(PimsTable parTable, XDataColumn pXDataColumn, int colIdx)
            : base(parTable)
        {
            xCol = pXDataColumn ;
            colIndex = colIdx;
            periodicityTable = null;
            colTrashed = false;
        }

        /// <summary>
        /// Removes the underlying data column; this wrapper is not taken out of the parent table's
        /// collections here.
        /// </summary>
        public virtual void Remove()
        {
            xCol.Remove();
        }

        /// <summary>
        /// This method sets the tags back to its initial state. Call this method to reparse the tags.
        /// </summary>
        public override void ClearTags()
        {
            base.ClearTags();
            colTypeCode = -1;
        }

        public int Index
        {
            get { return colIndex; }
        }

        public XDataColumn XTableColumn
        {
            get { return xCol; }
        }

        /// <summary>
        /// Only a flag for later deletion; setting it removes nothing by itself.
        /// </summary>
        public Boolean MarkColForDelete
        {
            get { return colTrashed; }
            set { colTrashed = value; }
        }
        /// <summary>
        /// removes the row with specified rowName from the column in the tableColumn Object.
        /// </summary>
        /// <param name="rowName"></param>
        public void RemoveRowEntry(String rowName)
        {
            this.XTableColumn.RemoveRow(rowName);
        }

		/// <summary>
		/// Returns the value for the given row in this column.
		/// If periods are active, the value in the current period context is returned.
		/// </summary>
		/// <param name="rowName"></param>
		/// <returns> 1e+30 if the row is not found, otherwise value of double </returns>
		public double this[String rowName]
		{
			get
			{
                // With periods active and a period context set, every read goes through the
                // periodic lookup, so callers get the current period's value and not the base
                // cell.
                if (this.parentTable.Model.PeriodsActive && this.parentTable.Model.PeriodContext != null)
                {
                    return this[rowName, parentTable.Model.PeriodContext.Name];
                }
                else
                {
                    // Any value that is missing or not a double, such as a text cell, reads as
                    // 1e+30, the marker this layer uses for "no value".
                    Object valObj = this.xCol[rowName];
                    if (valObj != null && valObj is Double)
                        return (double)valObj;
                    else
                        return 1e+30;
                }
			}
			set
			{
				// The setter always writes the base cell and ignores any active period context,
				// unlike the getter.
				this.xCol[rowName] = value;
			}
		}

        /// <summary>
        /// Fetches the value of the current object at the given row and periodicity specifier
        /// if no periodicity then the value of the given row is fetched
        /// </summary>
        /// <param name="rowName">String representing the name of the row</param>
        /// <param name="perSpecifier">String representing the periodicity specifier</param>
        /// <returns>The value of the given row in the given periodicity or 1e+30 if entry is not found</returns>
        public virtual double this[String rowName, String perSpecifier]
        {
            get
            {
                        Object valObj = null;
                        // An exact row name match uses that row's own periodicity map; otherwise
                        // the loop further down falls back to a prefix match.
                        PimsTableRow myRow = this.parentTable.Rows[rowName];
                        if (myRow != null)
                        {
                            if (myRow.Periodicity == null)
                            {
                                valObj = xCol[rowName];
                            }
                            else if (myRow.Periodicity != null)
                            {
                                PimsTableRow m = null;
                                myRow.Periodicity.TryGetValue(perSpecifier, out m);
                                if (m != null)
                                {
                                    // A period cell that is missing or holds 1e+30 falls back to
                                    // the base row. For example, if "FEED1" is empty, "FEED" is
                                    // read instead.
                                    valObj = xCol[m.Name];
                                    if (valObj == null)
                                    {
                                        valObj = xCol[rowName];
                                    }
                                    else if (valObj is double && ((double)valObj) == 1e+30)
						            {
							            valObj = xCol[rowName];
						            }
                                }
                                else
                                {
                                    valObj = xCol[rowName];
                                }
                            }
                        }
                        else
                        {
                            // Fallback when no row has this exact name: the first row whose name
                            // starts with rowName and has periodicity settles the result. If that
                            // row has no entry for the specifier, the result is 1e+30, and no
                            // later rows are tried.
                            foreach (PimsTableRow row in parentTable.Rows)
                            {
                                if (row.Name.StartsWith(rowName) && row.Periodicity != null)
                                {
                                    // validate that the column has the right periodicity
                                        PimsTableRow m = null;
                                        row.Periodicity.TryGetValue(perSpecifier, out m);
                                        if (m != null)
                                        {
                                            valObj = xCol[m.Name];
                                             break;
                                        }
                                        else
                                         {
                                            valObj = null;
                                            break;
                                        }
                                 }
                            }
                        }
                if (valObj != null && valObj is Double)
                    return (double)valObj;
                else
                    return 1e+30;
            }
        }
        /// <summary>
        /// Fetches the value in this column at the specfied row
        /// </summary>
        /// <param name="prow">Row object</param>
        /// <returns>Returns 1e+30 if the row object is null</returns>
        public double this[PimsTableRow prow]
        {
            get
            {
                // A null row reads as 1e+30 and a write to a null row is ignored, so callers need
                // no null check.
                if (prow == null)
                    return 1e+30;
                return this[prow.Name];
            }
            set
            {
                if (prow != null)
                    this[prow.Name] = value;
            }
        }

        public int ColumnTypeCode
        {
            // -1 until the column type is assigned; reset by ClearTags.
            get { return colTypeCode; }
            set { colTypeCode = value; }
        }


        /// <summary>
        /// Get/Set the Periodicity table for this PimsColumn
        /// </summary>
        public Dictionary<String, PimsTableColumn> Periodicity
        {
            get { return periodicityTable; }
            set { periodicityTable = value; }
        }

        //--------------------------------------------------------------
        // Properties for XDataColumn
        //--------------------------------------------------------------
        public override String Name
        {
            get { return xCol.Name; }
            set { xCol.Name = value; }
        }

        public virtual int ElemCount
        {
            get { return xCol.RowCollection.Count; }
        }

        public virtual Type ColumnDataType
        {
            get { return xCol.ColumnType; }
        }

        public XLPVariable XLPVar
        {
            set
            {
                // The single-item properties use slot 0 of the related-variable list. The first
                // set creates the list if needed and adds to it, and later sets replace slot 0
                // without adding.
                if (relatedXLPVariableCollection == null || relatedXLPVariableCollection.Count == 0)
                {
                    if (relatedXLPVariableCollection == null) relatedXLPVariableCollection = new List<XLPVariable>();
                    relatedXLPVariableCollection.Add(value);
                }
                else
                {
                    relatedXLPVariableCollection[0] = value;
                }
            }
            get 
            {
                // Returns null while the list was never created or is still empty.
                if (relatedXLPVariableCollection == null || relatedXLPVariableCollection.Count == 0)
                    return null;
                else
                    return relatedXLPVariableCollection[0];
            }
        }

        public XLPEquation XLPEqn
        {
            set
            {
                // Same slot-0 scheme as XLPVar, applied to the related equations.
                if (relatedXLPEquationCollection == null || relatedXLPEquationCollection.Count == 0)
                {
                    if (relatedXLPEquationCollection == null) relatedXLPEquationCollection = new List<XLPEquation>();
                    relatedXLPEquationCollection.Add(value);
                }
                else
                {
                    relatedXLPEquationCollection[0] = value;
                }
            }
            get
            {
                if (relatedXLPEquationCollection == null || relatedXLPEquationCollection.Count == 0)
                    return null;
                else
                    return relatedXLPEquationCollection[0];
            }
        }

        public List<XLPVariable> XLPVarCollection
        {
            get
            {
                // Creates the list on first access, so this never returns null.
                if (relatedXLPVariableCollection == null)
                    relatedXLPVariableCollection = new List<XLPVariable>(); 
                return relatedXLPVariableCollection;
            }
        }

        public List<XLPEquation> XLPEqnCollection
        {
            get 
            {
                if (relatedXLPEquationCollection == null)
                    relatedXLPEquationCollection = new List<XLPEquation>();
                return relatedXLPEquationCollection; 
            }
        }

        /// <summary>
        /// Wraps one enumerator created at construction. Every GetEnumerator call returns that same
        /// instance, so a second pass without Reset yields nothing.
        /// </summary>
        class SparseColumnRowOnlyEnumerable : System.Collections.IEnumerable
            {
                private System.Collections.IEnumerator iEnum = null;
                public SparseColumnRowOnlyEnumerable(PimsTableColumn pCol)
                {
                    iEnum = new SparseColRowOnlyEnumerator(pCol);
                    iEnum.Reset();
                }

                #region IEnumerable Members

                public System.Collections.IEnumerator GetEnumerator()
                {
                    return (iEnum);
                }

                #endregion
            }

            #region IEnumerable Members

            /// <summary>
            /// Yields one SparseColumnRowEntry per filled cell. A cell that does not hold a double
            /// yields null, so callers must skip null items.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator()
            {
                System.Collections.IEnumerator iEnum = new SparseColEnumerator(this);
                iEnum.Reset();
                return (iEnum);
            }

            #endregion
            /// <summary>
            /// Lists the rows that have a cell in this column, whatever the cell holds.
            /// </summary>
            public System.Collections.IEnumerable SparseRowEntries
            {
                get
                {
                    return (new SparseColumnRowOnlyEnumerable(this));
                }
            }   
    }

    /// <summary>
    /// This Class is used by the sparse table enumerator of a pimsColumn object.
    /// When a sparse collection is enumerated this class is used to encapulate
    /// the pimsRow/Value  pair.
    /// </summary>
    public class SparseColumnRowEntry
    {
        PimsTableRow tableRow;
        double doubleValue ;


        public SparseColumnRowEntry(PimsTableRow pRow, double dValue)
        {
            tableRow = pRow;
            doubleValue = dValue;
        }

        public PimsTableRow Row
        {
            get
            {
                return ( tableRow );
            }
        }

        public double Value
        {
            get
            {
                return ( doubleValue );
            }
        }
    }

    /// <summary>
    /// Walks only the cells actually stored in the column's row collection, not every row of the
    /// table.
    /// </summary>
    public class SparseColEnumerator : System.Collections.IEnumerator
    {
        private PimsTableColumn pimsCol;
        private System.Collections.IEnumerator sparseRowCollectionEnumerator;

        public SparseColEnumerator(PimsTableColumn pCol)
        {
            pimsCol = pCol;
            sparseRowCollectionEnumerator = pCol.XTableColumn.RowCollection.GetEnumerator();
        }

        #region IEnumerator Members

        public void Reset()
        {
            sparseRowCollectionEnumerator.Reset();
        }

        public bool MoveNext()
        {
            return sparseRowCollectionEnumerator.MoveNext();
        }

        public object Current
        {
            get
            {
                // The row collection is enumerated as name/entry pairs; the entry links back to
                // its data row and from there to the PimsTableRow.
                KeyValuePair <String, XDataColEntry> curr = (KeyValuePair<String,XDataColEntry>)sparseRowCollectionEnumerator.Current;
                PimsTableRow pRow = curr.Value.XRow.PimsRow;
                if (curr.Value.ObjectValue is double)
                {
                    return (new SparseColumnRowEntry(pRow, (double)curr.Value.ObjectValue));
                }
                else
                {
                    // Non-double cells come back as null and do not stop the enumeration.
                    return null;
                }
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
    /// <summary>
    /// Same walk as SparseColEnumerator, but yields the PimsTableRow for every stored cell,
    /// whatever its value type.
    /// </summary>
    public class SparseColRowOnlyEnumerator : System.Collections.IEnumerator
    {
        private PimsTableColumn pimsCol;
        private System.Collections.IEnumerator sparseRowCollectionEnumerator;

        public SparseColRowOnlyEnumerator(PimsTableColumn pCol)
        {
            pimsCol = pCol;
            sparseRowCollectionEnumerator = pCol.XTableColumn.RowCollection.GetEnumerator();
        }

        #region IEnumerator Members

        public void Reset()
        {
            sparseRowCollectionEnumerator.Reset();
        }

        public bool MoveNext()
        {
            return sparseRowCollectionEnumerator.MoveNext();
        }

        public object Current
        {
            get
            {
                KeyValuePair<String, XDataColEntry> curr = (KeyValuePair<String, XDataColEntry>)sparseRowCollectionEnumerator.Current;
                return curr.Value.XRow.PimsRow;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
