/*
 * Keeps PimsTable objects in an ordered ArrayList and also indexes them by TableName in a
 * Hashtable, so each mutator updates both to keep one table per name. Validate and Generate walk
 * the collection and delegate to the table each one's Model returns for the same name, clearing
 * the model's PeriodContext after each call. Validate also appends a ROWSORG copy of ROWS, which
 * Generate then skips. Two nested comparers let the list be sorted by numeric report group order
 * or by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData {
	public class PimsTableCollection : IEnumerable {
		/// <summary>
		/// Name-to-table index; its keys must match the TableName of the tables held in list.
		/// </summary>
		protected Hashtable hash;

		protected ArrayList list;

		public PimsTableCollection() {
			list = new ArrayList();
			hash = new Hashtable();
		}

		public bool IsReadOnly {
			get {
				return this.list.IsReadOnly;
			}
		}

		public PimsTable this[int index] {
			get {
				return (PimsTable)list[index];
			}
			// Re-keys the slot under the new table's name; Hashtable.Add throws if another entry
			// already holds that name.
			set {
				PimsTable temp = (PimsTable)list[index];
				hash.Remove(temp.TableName);
				hash.Add(value.TableName,value);

				list[index] = value;
			}
		}

		public List<PimsTable> ToList() {
			List<PimsTable> pimsTableList = new List<PimsTable>();
			if (this.list != null) {
				try {
					foreach (PimsTable table in this.list) {
						pimsTableList.Add(table);
					}
				} catch (System.InvalidCastException) {
					throw;
				}
			}
			return pimsTableList;
		}

		public PimsTable this[string tableName] {
			get {
				return (PimsTable)hash[tableName];
			}
			// The name must already be present: otherwise IndexOf gives -1 and the list assignment
			// throws.
			set {
				PimsTable temp = (PimsTable)hash[tableName];
				int index = list.IndexOf(temp);
				hash[tableName] = value;
				list[index] = value;
			}
		}

		public void RemoveAt(int index) {
			PimsTable temp = (PimsTable)list[index];
			hash.Remove(temp.TableName);
			list.RemoveAt(index);
		}

		/// <summary>
		/// A table whose name is already present is ignored, so Insert never creates a name
		/// duplicate.
		/// </summary>
		public void Insert(int index, PimsTable table) {
			if(!Contains(table.TableName)) {
				hash.Add(table.TableName,table);
				list.Insert(index, table);
			}
		}

		/// <summary>
		/// Removes whichever stored table has this name, not necessarily the same instance; an
		/// unknown name makes hash return null, and list.Remove(null) changes nothing.
		/// </summary>
		public void Remove(PimsTable table) {
			if (table != null) {
				list.Remove(hash[table.TableName]);
				hash.Remove(table.TableName);
			}
		}

		public bool Contains(PimsTable table) {
			return list.Contains(table);
		}

		public bool Contains(string tableName) {
			return hash.ContainsKey(tableName);
		}

		public void Clear() {
			hash.Clear();
			list.Clear();
		}

		public int IndexOf(PimsTable table) {
			return list.IndexOf(table);
		}

		/// <summary>
		/// A duplicate name adds nothing and returns the position of the passed instance, which is
		/// -1 when a different table holds that name.
		/// </summary>
		public int Add(PimsTable table) {
			if(Contains(table.TableName)) return IndexOf(table);
			hash.Add(table.TableName,table);
			return list.Add(table);

		}

		public bool IsFixedSize {
			get {
				return list.IsFixedSize;
			}
		}

		public bool IsSynchronized {
			get {
				return list.IsSynchronized;
			}
		}

		public int Count {
			get {
				return list.Count;
			}
		}

		public void CopyTo(Array array, int index) {
			list.CopyTo(array, index);
		}

		public object SyncRoot {
			get {
				return list.SyncRoot;
			}
		}

		public IEnumerator GetEnumerator() {
			return list.GetEnumerator();
		}

		public void RemoveDisabledTags() {
		}

		/// <summary>
		/// Skips GROUPS and keeps validating after a failure, so the result is false if any table
		/// fails. The ROWSORG copy is added after the loop because adding to the ArrayList while it
		/// is being enumerated would throw. If ROWSORG already exists, Add leaves it unchanged.
		/// </summary>
		public virtual bool Validate() {
			bool retVal = true;
			PimsTable rowTable = null;
			foreach (PimsTable table in this) {
				if (table.TableName == "GROUPS") continue;
				if (table.TableName == "ROWS") {
					rowTable = table.Model.GetTable(table.TableName);
				}
				bool isValid = table.Model.GetTable(table.TableName).Validate();
				table.Model.PeriodContext = null;
				if (!isValid) {
					retVal = false;
				}
			}
			if (rowTable != null) {
				Add(rowTable.ReplicateTable("ROWSORG"));
			}
			return retVal;
		}

		/// <summary>
		/// Skips the listed names, including ROWSORG from Validate. Every other table is generated
		/// even after one fails, and the result is false if any fails.
		/// </summary>
		public virtual bool Generate() {
			bool retVal = true;

			foreach (PimsTable table in this) {
				if (table.TableName == "CRDRCPT"
					|| table.TableName == "BLNSPEX"
					|| table.TableName == "ROWSORG"
					|| table.TableName == "ADDLEV"
					|| table.TableName == "INTERACTORG"
					|| table.TableName == "BLNTARGX"
					|| table.TableName == "PBLNMIXORG"
					|| table.TableName == "PBLNPERORG"
					|| table.TableName == "PCALCORG"
					|| table.TableName == "PSPANORG"
					|| table.TableName == "SUBMODSORG"
					|| table.TableName == "MICROCUTORG"
					|| table.TableName == "VPNOT"
					|| table.TableName == "DEMALLOCX"
					|| table.TableName == "BOUNDS"
					|| table.TableName == "XBOUNDS"
					|| table.TableName == "NONLIN"
					|| table.TableName == "ROWS"
					|| table.TableName == "TRANSFER"
					|| table.TableName == "PINV"
					) {
					continue;
				}
				bool isGenerated = table.Model.GetTable(table.TableName).Generate();
				table.Model.PeriodContext = null;
				if (!isGenerated) {
					retVal = false;
				}
			}
			return retVal;
		}

		// Sort collection by ReportGroupOrder property.
		public void SortByReportGroupOrder() {
			// ArrayList.Sort is unstable, so tables whose orders compare equal may end up in any
			// relative order.
			if (list != null && list.Count > 0) {
				list.Sort(new ReportGroupOrderComparer());
			}
		}

		// Sort collection by TableName.
		public void SortByTableName() {
			if (list != null && list.Count > 0) {
				list.Sort(new TableNameOrderComparer());
			}
		}

		// Sorts in the default way, currently sorting by TableName.
		public void Sort() {
			SortByTableName();
		}

		// Comparer used for sorting PimsTables by reportGroupOrder
		class ReportGroupOrderComparer : IComparer {
			/// <summary>
			/// Compares the orders as integers, so "2" sorts before "10", unlike a string
			/// comparison. If either value fails to parse, the pair counts as equal.
			/// </summary>
			public int Compare(object x, object y) {
				if (x is PimsTable && y is Belnelia.SupplyChain.PIMS.PimsModelData.PimsTable) {
					PimsTable table1 = (PimsTable)x;
					PimsTable table2 = (PimsTable)y;

					int value1, value2;
					if (int.TryParse(table1.ValidationReportGroupOrder, out value1) &&
						int.TryParse(table2.ValidationReportGroupOrder, out value2)) {
						if (value1 > value2)
							return +1;
						else if (value1 < value2)
							return -1;
						else
							return 0;
					}
					return (0);
				}
				throw new InvalidOperationException("Objects are not comparable. They are not of PimsTable.");
			}
		}

		// Comparer used for sorting PimsTables by tableName
		class TableNameOrderComparer : IComparer {
			/// <summary>
			/// A null name on x throws NullReferenceException, which is rethrown; a null name on y
			/// only makes x sort after it, since CompareTo(null) returns 1.
			/// </summary>
			public int Compare(object x, object y) {
				if (x is PimsTable && y is Belnelia.SupplyChain.PIMS.PimsModelData.PimsTable) {
					PimsTable table1 = (PimsTable)x;
					PimsTable table2 = (PimsTable)y;
					int retVal;
					try {
						retVal = table1.TableName.CompareTo(table2.TableName);
					} catch (NullReferenceException)
					{
						throw;
					}
					return retVal;
				}
				throw new InvalidOperationException("Objects are not comparable. They are not of PimsTable.");
			}
		}

	}
}
