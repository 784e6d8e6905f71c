using System;

using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Crude blend table. Its row and column tags become material tags.
    /// </summary>
    public class PimsTableCRDBLEND : PimsTableStandard
    {
        public PimsTableCRDBLEND(PimsModel Model, Array Data)
            : base(Model, "CRDBLEND", Data)
        {
        }

        /// <summary>
        /// Protected constructor used to instantiate a new object. Can be used by subclasses to implement clone functionality.
        /// </summary>
        protected PimsTableCRDBLEND()
        {
        }

        /// <summary>
        /// Creates and returns a copy of the current PimsTableDate object.
        /// </summary>
        /// <param name="replicaName">The tag to be prefixed to row/column tags of the new table object being created.</param>
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableCRDBLEND();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Add the tags after parsing row and column objects.
        /// </summary>
        public override void ParseRowColTags()
        {
            base.ParseRowColTags();

            if ( MainModel.Settings.ExtendedTags )
            {
                foreach ( PimsTableRow row in Rows )
                {
                    // With extended tags, only the row's first field becomes a material tag, but
                    // every field of a column does.
                    row.Material.Add(row.Field[0]);
                }
                foreach ( PimsTableColumn col in Columns )
                {
                    for ( int i = 0; i < col.Field.Count; i++ )
                    {
                        col.Material.Add(col.Field[i]);
                    }
                }
            }
            else
            {
                foreach ( PimsTableRow row in Rows )
                {
                    row.Field.Add(row.Name);
                    row.Material.Add(row.Field[0]);
                }
                foreach ( PimsTableColumn col in Columns )
                {
                    col.Field.Add(col.Name);
                    col.Material.Add(col.Name);
                }
            }
        }


        /// <summary>
        /// Defines behavor that verifies if a given materialTag affects the columns of the table.
        /// If so the materialTag is allowed to remain, Otherwise it is cleared.
        /// Example: CRDBLEND verifies materialTagName against columns.
        /// </summary>
        /// <param name="materialTag">Material Tag to be disabled in current table.</param>
        public override void DisableMaterial(String materialTag)
        {

            // Only columns are checked, so a material that appears only in row tags is never
            // disabled here.
            foreach ( PimsTableColumn c in Columns )
            {
                if ( c.Material.Contains(materialTag) )
                {
                    // The disabled set is checked first so that a column is added only once. A
                    // warning is still issued on every call.
                    if ( disabledColCollection[c.Name] == null )
                    {
                        disabledColCollection.Add(c);
                    }
                    PimsMessage msg = new PimsMessage("IDS_W023_1", new string[] { this.TableName },
                        "", c.Name, new String[] { materialTag, c.Name, this.TableName });
                    PimsSession.Singleton.PimsMessages.Add(msg);
                }
            }
        }
    }
}
