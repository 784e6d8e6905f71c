using System;

using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Crude allocation table. Its row and column tags become user tags.
    /// </summary>
    public class PimsTableCRDALLOC : PimsTableStandard
    {
        public PimsTableCRDALLOC(PimsModel Model, Array Data)
            : base(Model, "CRDALLOC", Data)
        {
        }

        /// <summary>
        /// Protected constructor used to instantiate a new object. Can be used by subclasses to implement clone functionality.
        /// </summary>
        protected PimsTableCRDALLOC()
        {
        }

        /// <summary>
        /// Creates and returns a copy of the current PimsTableDate object.
        /// </summary>
        /// <param name="replicaName">The tag to be prefixed to row/column tags of the new table object being created.</param>
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableCRDALLOC();
            return base.ReplicateTable(replicaName);
        }


        /// <summary>
        ///  Adds tags to the row / column objects in the table.
        /// </summary>
        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            if ( MainModel.Settings.ExtendedTags )
            {
                foreach ( PimsTableRow row in Rows )
                {
                    row.User.Add(row.Field[0]);
                }
                foreach ( PimsTableColumn col in Columns )
                {
                    for ( int i = 0; i < col.Field.Count; i++ )
                    {
                        col.User.Add(col.Field[i]);
                    }
                }
            }
            else
            {
                foreach ( PimsTableRow row in Rows )
                {
                    // Without extended tags, the user tag of a row is the first three characters
                    // of its name, or the whole name if it is shorter.
                    row.Field.Add(row.Name.Substring(0, Math.Min(row.Name.Length, 3)));
                    row.User.Add(row.Field[0]);
                }
                foreach ( PimsTableColumn col in Columns )
                {
                    col.Field.Add(col.Name);
                    col.User.Add(col.Name);
                }
            }
        }
    }
}
