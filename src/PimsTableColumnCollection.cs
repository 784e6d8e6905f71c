/*
 * Holds table columns in insertion order in an ArrayList and by column name in a Hashtable. Every
 * add, remove and clear touches both, so lookups and ordered enumeration agree. ToList and
 * ToDictionary copy those stores into generic collections, while ColumnList and ColumnHashtable
 * hand out the live stores themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    [Serializable]
    public class PimsTableColumnCollection : IEnumerable
    {
        private ArrayList colList;
        private Hashtable colHashTable;

        public PimsTableColumnCollection()
        {
            colList = new ArrayList();
            colHashTable = new Hashtable();
        }

        /// <summary>
        /// Column names must be unique and non-null, since Hashtable.Add throws on a duplicate or
        /// null key.
        /// </summary>
        public void Add(PimsTableColumn colToAdd)
        {
            colList.Add(colToAdd);
            colHashTable.Add(colToAdd.Name, colToAdd);
        }

        /// <summary>
        /// Returns the live list, not a copy, so changing it directly bypasses the name table.
        /// </summary>
        public ArrayList ColumnList
        {
            get { return colList; }
        }

        public Hashtable ColumnHashtable
        {
            get { return colHashTable; }
        }

        public void Clear()
        {
            colHashTable.Clear();
            colList.Clear();
        }

        /// <summary>
        /// Yields null for an unknown name rather than throwing.
        /// </summary>
        public PimsTableColumn this[string colName]
        {
            get { return (PimsTableColumn)colHashTable[colName]; }
        }

        public void RemoveColumn(PimsTableColumn pCol)
        {
            // Only a column registered under its name is dropped from both stores, but the
            // column's own Remove runs either way.
            if (colHashTable.ContainsKey(pCol.Name))
            {
                colHashTable.Remove(pCol.Name);
                colList.Remove(pCol);
            }

            pCol.Remove();

        }

        public List<PimsTableColumn> ToList()
        {
            if (colList != null)
            {
                List<PimsTableColumn> colList1 = new List<PimsTableColumn>();
                foreach (var col in colList)
                {
                    colList1.Add((PimsTableColumn)col);
                }

                return colList1;
            }
            return null;
        }

        public Dictionary<string, PimsTableColumn> ToDictionary()
        {
            if (colHashTable != null)
            {
                Dictionary<string, PimsTableColumn> colHashTable1 = new Dictionary<string, PimsTableColumn>();
                foreach (var hashKey in colHashTable.Keys)
                {
                    // Values that are not columns are skipped.
                    if (colHashTable[hashKey] is PimsTableColumn)
                    {
                        PimsTableColumn col = (PimsTableColumn)colHashTable[hashKey];
                        colHashTable1.Add((string)hashKey, col);
                    }
                }

                return colHashTable1;
            }
            return null;
        }

        #region IEnumerable Members

        /// <summary>
        /// Enumerates in insertion order.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return colList.GetEnumerator();
        }

        #endregion
    }
}
