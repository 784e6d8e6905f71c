using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Manages PIMS table DEPOTS
    /// </summary>
    public class PimsTableDEPOTS : PimsTableStandard
    {
        /// <summary>
        /// Constructor called with a PIMS model and the table data
        /// </summary>
        /// <param name="Model">PIMS model being read/written</param>
        /// <param name="Data">Table data being read or being written out</param>
        public PimsTableDEPOTS(PimsModel Model, Array Data) : base(Model, "DEPOTS", Data)
        {
        }
        /// <summary>
        /// Constructor called to create replica
        /// </summary>
        protected PimsTableDEPOTS() : base()
        {
        }
        /// <summary>
        /// Replicate table
        /// </summary>
        /// <param name="replicaName">Name of replica table</param>
        /// <returns>A copy of the table</returns>
        public override PimsTable ReplicateTable(String replicaName)
        {
            // The clone is set before the base copy runs, so the copy made by the base is a
            // PimsTableDEPOTS and not a plain table.
            m_Clone = new PimsTableDEPOTS();
            return base.ReplicateTable(replicaName);
        }
        /// <summary>
        /// Creates tags for table data
        /// </summary>
       public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            if (MainModel.Settings.ExtendedTags == false)
            {
                // Extended tags are not set
                foreach (PimsTableRow tableRow in Rows)
                {
                    tableRow.Field.Add(tableRow.Name);
                }
            }
            foreach (PimsTableRow tableRow in Rows)
            {
                // Field[0] must exist here; without extended tags it was just appended from the
                // row name, so a row with no earlier fields gets its name as its tag.
                tableRow.User.Value = tableRow.Field[0];
            }
        }
        /// <summary>
        /// Adds  globally referenced tags 
        /// </summary>
        protected override void AddGlobalTags()
        {
            foreach (PimsTableRow tableRow in Rows)
            {
                // Depots are keyed by the first field, the derived tag, not by the row name that
                // Validate checks.
                PimsDepot pimsTag = Model.Tags.AddDepot(tableRow.Field[0], this);
                pimsTag.Description = tableRow.Text;
            }
        }
        /// <summary>
        /// Validates table data
        /// </summary>
        /// <returns>True if table is correctly specified</returns>
        public override bool Validate()
        {
            // Base validation runs first, and the model-name check still runs after it fails, so
            // every clash is reported.
            bool isValid = base.Validate();
            // Confirm the names don't conflict with any model name
            foreach (PimsTableRow tableRow in Rows)
            {
                PimsModel tagModel = Model.Tags.Models(tableRow.Name);
                if (tagModel != null)
                {
                    // Wrong Model Name
                    isValid = false;
                    PimsMessage message = new PimsMessage("IDS_E061", new String[] { TableName }, tableRow.Name, "", new String[] { tableRow.Name });
                    PimsSession.Singleton.PimsMessages.Add(message);
                    // A clashing row is only marked here; removing it inside the loop would change
                    // Rows while it is being enumerated.
                    tableRow.MarkRowForDelete = true;
                }
            }
            // Marked rows are dropped even when the table is reported invalid.
            ClearDeletedRows();
            return isValid;
        }
    }
}
