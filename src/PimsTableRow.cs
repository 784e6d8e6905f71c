using System;
using System.Collections.Generic;
using System.Diagnostics;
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
	[DebuggerDisplay("Name={Name}, Text={Text}")]
    public class PimsTableRow : PimsTableRowColFields, System.Collections.IEnumerable
    {
        /// <summary>
        /// Position of this row in the parent table, fixed at construction.
        /// </summary>
        protected int rowIndex;
        protected Boolean rowTrashed;
        /// <summary>
        /// -1 means the row type has not been parsed yet; ClearTags resets it.
        /// </summary>
        protected int rowTypeCode = -1;
        protected Dictionary<String, PimsTableRow> periodicityTable = null;
        protected XDataRow xRow;
        protected List<XLPVariable> relatedXLPVariableCollection = null;
        protected List<XLPEquation> relatedXLPEquationCollection = null;


		public PimsTableRow(PimsTable parTable, XDataRow pXDataRow, int rowIdx)
			:base(parTable)
		{
			xRow = pXDataRow;
			rowIndex = rowIdx;
			periodicityTable = null;
			rowTrashed = false;
            // Tables named with "_copy" do not register their rows, so replicas do not add
            // duplicate references to the model.
            if (!parTable.TableName.Contains("_copy"))
            {
                // Only submodel tables and the ROWS table record which table each row name came
                // from; see RowTableReference.
                if (parTable is PimsTableSubmodel || parTable.TableName == "ROWS")
                {
                    parTable.Model.AddRowTableReference(this.Name, parTable.TableName);
                }
            }
        }

        /// <summary>
        /// Removes the underlying data row only; this wrapper stays in the table's collections.
        /// </summary>
        public virtual void Remove()
        {
            xRow.Remove();
        }

        /// <summary>
        /// This method sets the tags back to its initial state. Call this method to reparse the tags.
        /// </summary>
        public override void ClearTags()
        {
            base.ClearTags();
            rowTypeCode = -1;
        }

		public int Index
		{
			get { return rowIndex; }
		}

		public XDataRow XTableRow
		{
			get{ return xRow;}
		}

		/// <summary>
		/// Only a deletion flag; nothing is removed when it is set.
		/// </summary>
		public Boolean MarkRowForDelete
		{
			get { return rowTrashed; }
			set { rowTrashed = value; }
		}
        /// <summary>
        /// removes the column with specified colName from the tableRow Object.
        /// </summary>
        /// <param name="colName"></param>
        public void RemoveColumnEntry(String colName)
        {
            this.XTableRow.RemoveColumn(colName);
        }

		// intrinsic table rows can be access directly
		// Examples:   Rows["PRODUCT"]...
		//             Rows["MAX"]...
		public double MAX
		{
			get { return this["MAX"]; }
		}
		public double MIN
		{
			get { return this["MIN"]; }
		}
		public double FIX
		{
			get { return this["FIX"]; }
		}

        /// <summary>
        /// Fetches the value Corresponding to the PimsTableColumn object pcol in the current tableRow
        /// </summary>
        /// <param name="pcol">PimsTableColumn object</param>
        /// <returns>Returns 1e+30 if the pcol object is null</returns>
        public double this[PimsTableColumn pcol]
		{
			get
			{
                // A null column reads as 1e+30 and a write to a null column is ignored.
                if (pcol == null)
                    return 1e+30;
                return this[pcol.Name];
			}
            set
            {
                if(pcol != null)
                    this[pcol.Name] = value;
            }
		}

        public int RowTypeCode
        {
            get { return rowTypeCode; }
            set { rowTypeCode = value; }
        }

		public Dictionary<String, PimsTableRow> Periodicity
		{
			get { return periodicityTable; }
			set { periodicityTable = value; }
		}	

		//--------------------------------------------------------------
		// Properties for XDataRow
		//--------------------------------------------------------------
		public override String Name
		{
			get { return xRow.Name; }
			set { xRow.Name = value; }
		}

        public void RemoveRowName()
        {
            xRow.RemoveRowName();
        }

        /// <summary>
        /// The description is kept in the "TEXT" column. A missing cell reads as an empty string; a
        /// cell that is not a string throws on the cast.
        /// </summary>
        public virtual String Text
        {
            get 
            {
                 Object textObj = xRow["TEXT"];
                 if (textObj != null)
                    return (String )textObj ;
                else
                    return "";
            }
            set
            {
                // Text is written only when the row already has a "TEXT" entry, so setting it
                // never creates the cell.
                if(xRow.ColCollection.ContainsKey("TEXT"))
                    xRow["TEXT"] = value;
            }
        }

		public virtual int ElemCount
		{
			get { return xRow.ColCollection.Count; }
		}
        /// <summary>
        /// Gets/Sets the value for the given column in this row. 
        /// If periods are active, the value in the current period context is used.
        /// </summary>
        /// <param name="colName"></param>
        /// <returns>The value of double</returns>
        public virtual double this[String colName]
		{
			get
			{
                // Check if periods are active and period context is available
                if (this.parentTable.Model.PeriodsActive && this.parentTable.Model.PeriodContext != null)
                {
                    return this[colName, parentTable.Model.PeriodContext.Name];
                }
                else
                {
                    // Periods not active, just return the raw value
                Object valObj = xRow[colName];
                // A value that is missing or not a double reads as 1e+30.
                if (valObj != null && valObj is Double)
                    return (Double)valObj;
                else
                    return 1e+30;
            }
            }
			set
			{
                // Check if periods are active and period context is available
                if (this.parentTable.Model.PeriodsActive && this.parentTable.Model.PeriodContext != null)
                {
                    this[colName, parentTable.Model.PeriodContext.Name] = value;
                }
                else
                {
                    // Guard against vectors, if it is a vector, only allow double.
                    if(xRow.ParentTable.Columns[colName] != null && xRow.ParentTable.Columns[colName].ColumnType == typeof(double))
                    {
				xRow[colName] = value;
            }
            }
			}
		}

        /// <summary>
        /// Gets / Sets the values for the given column and periodicity in the current object.
        /// if the property does not have periodicity then the value of the column in the current object is retrieved
        /// or if the value of the column is not defined for a periodicity then the value of the column in the current 
        /// object is retrieved.
        /// </summary>
        /// <param name="colName"></param>
        /// <param name="perSpecifier"></param>
        /// <returns>The value for the current column with the given periodicity or 1e+30 if value is not defined</returns>
        public virtual double this[String colName, String perSpecifier]
        {
            get
            {
                Object valObj = null;
                // An exact column match uses that column's own periodicity map; otherwise the
                // prefix loop further down is used.
                PimsTableColumn myCol = this.parentTable.Columns[colName];
                if (myCol != null)
                {
                    if (myCol.Periodicity == null)
                    {
                        valObj = xRow[colName];
                    }
                    else if (myCol.Periodicity != null)
                    {
                        PimsTableColumn pimsCol=null;
						myCol.Periodicity.TryGetValue(perSpecifier, out pimsCol);
						if (pimsCol != null)
						{
							// A period cell that is missing or holds 1e+30 falls back to the base
							// column. For example, if "COST1" is empty, "COST" is used.
							valObj = xRow[pimsCol.Name];
							if (valObj == null)
							{
								valObj = xRow[colName];
							}
							else if (valObj is double && ((double)valObj) == 1e+30)
							{
								valObj = xRow[colName];
							}
						}
						else
						{
							valObj = xRow[colName];
						}
                    }
                }
                else
                {
                    // Prefix fallback: the first column whose name starts with colName and has
                    // periodicity decides the result. If it has no entry for the specifier, the
                    // result is 1e+30, and no other column is tried.
                    foreach (PimsTableColumn col in parentTable.Columns)
                    {
                        if (col.Name.StartsWith(colName) && col.Periodicity != null)
                        {
                            PimsTableColumn pimsCol = null;
                            col.Periodicity.TryGetValue(perSpecifier, out pimsCol);
                            if (pimsCol != null)
                            {
                                valObj = xRow[pimsCol.Name];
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
            // Unlike the getter, a write never falls back on a 1e+30 period value. It goes to the
            // period column when one is mapped, and to the base column otherwise.
            set
			{
				PimsTableColumn myCol = this.parentTable.Columns[colName];
				// Periodic writes skip the double-type check that the single-argument setter
				// applies.
				if (myCol != null)
                {
			        if (myCol.Periodicity == null)
			        {
                        xRow[colName] = value;
                    }
                    else
                    {
						PimsTableColumn pimsCol=null;
						myCol.Periodicity.TryGetValue(perSpecifier, out pimsCol);
						if (pimsCol != null)
						{
							xRow[pimsCol.Name] = value;
						}
						else
						{
							xRow[colName] = value;
						}
					}
				}
                else
                {
                    // With no exact column, the value goes to the period column of the first
                    // matching prefix column. If that column has no entry for the specifier, the
                    // write is dropped.
                    foreach (PimsTableColumn col in parentTable.Columns)
                    {
                        if (col.Name.StartsWith(colName) && col.Periodicity != null)
                        {
                            PimsTableColumn pimsCol = null;
                            col.Periodicity.TryGetValue(perSpecifier, out pimsCol);
                            if (pimsCol != null)
                            {
                                xRow[pimsCol.Name] = value;
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
			}
        }

        public List<XLPVariable> XLPVarCollection
        {
            get
            {
                // Created on first access so callers can add to it directly; never returns null.
                if (relatedXLPVariableCollection == null)
                    relatedXLPVariableCollection = new List<XLPVariable>();
                return relatedXLPVariableCollection;
            }
        }

        public List<XLPEquation> XLPEqnCollection
        {
            get
            {
                if(this.relatedXLPEquationCollection == null)
                    relatedXLPEquationCollection = new List<XLPEquation>();
                return relatedXLPEquationCollection;
            }
        }
        
        /// <summary>
        /// Slot 0 of the related-variable list. The first set creates the list, and later sets
        /// overwrite slot 0.
        /// </summary>
        public XLPVariable XLPVar
        {
            set
            {
                if (relatedXLPVariableCollection == null)
                {
                    relatedXLPVariableCollection = new List<XLPVariable>();
                    relatedXLPVariableCollection.Add(value);
                }
                else if (relatedXLPVariableCollection.Count == 0)
                {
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
                // Same slot-0 scheme as XLPVar, applied to equations.
                if (this.relatedXLPEquationCollection == null)
                {
                    relatedXLPEquationCollection = new List<XLPEquation>();
                    relatedXLPEquationCollection.Add(value);
                }
                else if (relatedXLPEquationCollection.Count == 0)
                {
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


		#region IEnumerable Members
		/// <summary>
		/// Yields SparseRowColumnEntry items for the stored cells of this row, and null for cells
		/// that are not doubles.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator() 
		{
			System.Collections.IEnumerator iEnum = new SparseRowEnumerator(this);
			iEnum.Reset();
			return (iEnum);

		}

		#endregion

        /// <summary>
        /// Holds one shared enumerator, so each GetEnumerator call returns the same instance.
        /// </summary>
        class SparseRowColumnOnlyEnumerable : System.Collections.IEnumerable
        {
            private System.Collections.IEnumerator iEnum = null;
            public SparseRowColumnOnlyEnumerable(PimsTableRow pRow)
            {
                iEnum = new SparseRowColumnOnlyEnumerator(pRow);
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
        /// Lists the columns of the cells stored in this row, whatever the cell holds.
        /// </summary>
        public System.Collections.IEnumerable SparseColumnEntries
        {
            get
            {
                return (new SparseRowColumnOnlyEnumerable(this));
            }
        }

        #endregion

    }
    /// <summary>
    /// This Class is used by the sparse table enumerator of a pimsRow object.
    /// When a sparse collection is enumerated this class is used to encapulate
    /// the pimsColumn/Value  pair.
    /// </summary>
    public class SparseRowColumnEntry
    {
        PimsTableColumn tableColumn;
        double doubleValue ;


        public SparseRowColumnEntry(PimsTableColumn pCol, double dValue)
        {
            tableColumn = pCol;
            doubleValue = dValue;
        }

        public PimsTableColumn Column
        {
            get
            {
                return ( tableColumn );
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

    public class SparseRowEnumerator : System.Collections.IEnumerator
    {
        private PimsTableRow pimsRow;
        private System.Collections.IEnumerator sparseColCollectionEnumerator;

        public SparseRowEnumerator(PimsTableRow pRow)
        {
            pimsRow = pRow;
            sparseColCollectionEnumerator = pRow.XTableRow.ColCollection.GetEnumerator();
        }

        #region IEnumerator Members

        public void Reset()
        {
            // Reset moves past the first two stored cells of the row, so they never appear in the
            // enumeration. The stored collection must keep those two entries first.
            sparseColCollectionEnumerator.Reset();
            //skip the first two entries
            sparseColCollectionEnumerator.MoveNext();
            sparseColCollectionEnumerator.MoveNext();
        }

        public bool MoveNext()
        {
            return sparseColCollectionEnumerator.MoveNext();
        }

        public object Current
        {
            get
            {
                KeyValuePair <String, XDataRowEntry> curr = (KeyValuePair <String, XDataRowEntry>)sparseColCollectionEnumerator.Current;
                PimsTableColumn pCol = curr.Value.XColumn.PimsCol;
                // Non-double cells come back as null and do not end the enumeration.
                if (curr.Value.ObjectValue is double)
                {
                    return (new SparseRowColumnEntry(pCol, (double)curr.Value.ObjectValue));
                }
                else
                {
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
    /// Yields the column of each stored cell after the first two, whatever the cell holds.
    /// </summary>
    public class SparseRowColumnOnlyEnumerator : System.Collections.IEnumerator
    {
        private PimsTableRow pimsRow;
        private System.Collections.IEnumerator sparseColCollectionEnumerator;

        public SparseRowColumnOnlyEnumerator(PimsTableRow pRow)
        {
            pimsRow = pRow;
            sparseColCollectionEnumerator = pRow.XTableRow.ColCollection.GetEnumerator();
        }

        #region IEnumerator Members

        public void Reset()
        {
            // The first two entries are skipped the same way as in SparseRowEnumerator.
            sparseColCollectionEnumerator.Reset();
            //skip the first two entries
            sparseColCollectionEnumerator.MoveNext();
            sparseColCollectionEnumerator.MoveNext();
        }

        public bool MoveNext()
        {
            return sparseColCollectionEnumerator.MoveNext();
        }

        public object Current
        {
            get
            {
                KeyValuePair<String, XDataRowEntry> curr = (KeyValuePair<String, XDataRowEntry>)sparseColCollectionEnumerator.Current;
                return curr.Value.XColumn.PimsCol;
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
