/*
 * Parses NEWCUT tags for the whole table at once, after the base pass: every row gives two
 * materials and every column gives user tags.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableNEWCUT : PimsTableStandard
    {
        public PimsTableNEWCUT(PimsModel Model, Array Data)
            : base(Model, "NEWCUT", Data)
        {
            return;
        } // PimsTableNEWCUT

        protected PimsTableNEWCUT()
            : base()
        {
            return;
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // copy over any reconstruction information
            m_Clone = new PimsTableNEWCUT();
            return base.ReplicateTable(replicaName);
        }

        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            if (MainModel.Settings.ExtendedTags)
            {
                // Extended tags must supply at least two fields per row, both recorded as
                // materials, and every column field becomes a user tag.
                foreach (PimsTableRow pRow in Rows)
                {
                    pRow.Material.Add(pRow.Field[0]);
                    pRow.Material.Add(pRow.Field[1]);
                }
                foreach (PimsTableColumn pCol in Columns)
                {
                    for (int i = 0; i < pCol.Field.Count; ++i)
                    {
                        pCol.User.Add(pCol.Field[i]);
                    }
                }
            }
            else
            {
                foreach (PimsTableRow pRow in Rows)
                {
                    // Rows of three characters or fewer receive no fields or materials; longer
                    // ones split after the third character, e.g. 'ABCDEF' into materials 'ABC' and
                    // 'DEF'.
                    if (pRow.Name.Length > 3)
                    {
                        pRow.Field.Add(pRow.Name.Substring(0, 3));
                        pRow.Field.Add(pRow.Name.Substring(3));
                        pRow.Material.Add(pRow.Field[0]);
                        pRow.Material.Add(pRow.Field[1]);
                    }
                }
                // Each column's whole name serves as its only field and its user tag.
                foreach (PimsTableColumn pCol in Columns)
                {
                    pCol.Field.Add(pCol.Name);
                    pCol.User.Add(pCol.Name);
                }
            }
        }
    } // PimsTableNEWCUT
}
