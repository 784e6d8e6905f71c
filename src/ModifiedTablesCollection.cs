using System.Collections;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// The tables a case (or a model case) changes, one entry per table name, in the order added.
    /// </summary>
    public class ModifiedTablesCollection : IEnumerable<ModifiedTables>
    {
        private List<ModifiedTables> m_List = new List<ModifiedTables>();
        private Dictionary<string, ModifiedTables> m_Hash = new Dictionary<string, ModifiedTables>();

        /// <summary>
        /// Adds the entry. An entry already held under the same table name is replaced in place,
        /// so adding the same entry again changes nothing.
        /// </summary>
        public void Add(ModifiedTables table)
        {
            ModifiedTables old;
            if (m_Hash.TryGetValue(table.TableName, out old))
                m_List[m_List.IndexOf(old)] = table;
            else
                m_List.Add(table);
            m_Hash[table.TableName] = table;
        }

        public bool Contains(string tableName)
        {
            return m_Hash.ContainsKey(tableName);
        }

        /// <summary>
        /// The entry for the table name, or null when there is none.
        /// </summary>
        public ModifiedTables this[string tableName]
        {
            get
            {
                ModifiedTables table;
                m_Hash.TryGetValue(tableName, out table);
                return table;
            }
        }

        public void Clear()
        {
            m_List.Clear();
            m_Hash.Clear();
        }

        public IEnumerator<ModifiedTables> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_List.GetEnumerator();
        }
    }
}
