/*
 * Holds table rows in insertion order in an ArrayList and by row name in a Hashtable, keeping both
 * in step on add, remove and clear so ordered iteration and name lookup see the same rows.
 */
using System.Collections;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableRowCollection : IEnumerable
    {
        private ArrayList rowList;
        private Hashtable rowHashTable;

        public PimsTableRowCollection()
        {
            rowList = new ArrayList();
            rowHashTable = new Hashtable();
        }

        /// <summary>
        /// Row names must be unique and non-null because Hashtable.Add rejects duplicate or null
        /// keys.
        /// </summary>
        public void Add(PimsTableRow rowToAdd)
        {
            rowList.Add(rowToAdd);
            rowHashTable.Add(rowToAdd.Name, rowToAdd);
        }

        public ArrayList RowList
        {
            get { return rowList; }
        }

        public Hashtable RowHashtable
        {
            get { return rowHashTable; }
        }

        public void Clear()
        {
            rowHashTable.Clear();
            rowList.Clear();
        }

        public PimsTableRow this[string rowName]
        {
            // An unknown name gives null.
            get { return (PimsTableRow)rowHashTable[rowName]; }

        }

        public void RemoveRow(PimsTableRow pRow)
        {
            // Rows not registered under their name stay untouched in the stores, yet pRow.Remove
            // is still called.
            if (rowHashTable.ContainsKey(pRow.Name))
            {
                rowHashTable.Remove(pRow.Name);
                rowList.Remove(pRow);
            }

            pRow.Remove();

        }

        public List<PimsTableRow> ToList()
        {
            // Always returns a list, empty when there are no rows.
            List<PimsTableRow> rowList1 = new List<PimsTableRow>();
            if (rowList != null)
            {
                foreach (var row in rowList)
                {
                    rowList1.Add((PimsTableRow)row);
                }
            }
            return rowList1;
        }
        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return rowList.GetEnumerator();
        }

        #endregion
    }
}
