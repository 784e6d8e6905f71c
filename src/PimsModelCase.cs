namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// What a case of a global model changes in one of its submodels: the submodel case to use
    /// (ModelCaseNumber, 0 for none) and the submodel tables the case changes.
    /// </summary>
    public class PimsModelCase
    {
        private PimsModel m_Model;
        private int m_ModelCaseNumber;
        private ModifiedTablesCollection m_ModelTables = new ModifiedTablesCollection();

        public PimsModelCase(PimsModel model)
        {
            m_Model = model;
        }

        public PimsModel Model
        {
            get { return m_Model; }
        }

        public int ModelCaseNumber
        {
            get { return m_ModelCaseNumber; }
            set { m_ModelCaseNumber = value; }
        }

        public ModifiedTablesCollection ModelTables
        {
            get { return m_ModelTables; }
        }

        /// <summary>
        /// Adds the table to ModelTables under its own name, replacing an earlier one of that name.
        /// </summary>
        public void Add(PimsTable table)
        {
            ModifiedTables mTable = new ModifiedTables();
            mTable.TableName = table.TableName;
            mTable.Table = table;
            m_ModelTables.Add(mTable);
        }
    }
}
