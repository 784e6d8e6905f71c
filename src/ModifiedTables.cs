namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// A table that a case changes, held under the name it replaces in the model.
    /// </summary>
    public class ModifiedTables
    {
        private string m_TableName;
        private PimsTable m_Table;

        public string TableName
        {
            get { return m_TableName; }
            set { m_TableName = value; }
        }

        public PimsTable Table
        {
            get { return m_Table; }
            set { m_Table = value; }
        }
    }
}
