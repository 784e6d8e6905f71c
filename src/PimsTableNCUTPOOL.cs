/*
 * Parses NCUTPOOL tags: each row yields a user tag and a material, and each column yields a
 * material.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    internal class PimsTableNCUTPOOL : PimsTableStandard
    {
        public PimsTableNCUTPOOL(PimsModel Model, Array Data)
            : base(Model, "NCUTPOOL", Data)
        {
            return;
        } // PimsTableNCUTPOOL

        protected PimsTableNCUTPOOL()
            : base()
        {
            return;
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // copy over any reconstruction information
            m_Clone = new PimsTableNCUTPOOL(); 
            return base.ReplicateTable(replicaName);
        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            if (!MainModel.Settings.ExtendedTags)
            {
                // Only names longer than three characters are split, into the first three
                // characters (user tag) and the rest (material); shorter rows get no tags.
                if (pRow.Name.Length > 3)
                {
                    pRow.Field.Add(pRow.Name.Substring(0, 3));
                    pRow.Field.Add(pRow.Name.Substring(3)); 
                }
            }

            if (pRow.Field.Count > 1)
            {
                pRow.User.Add(pRow.Field[0]);
                pRow.Material.Add(pRow.Field[1]);
            }
        }

        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);
            // In short-tag mode the whole column name is the single field; in extended mode field
            // 0 must already exist after the base parser.
            if (!MainModel.Settings.ExtendedTags)
            {
                pCol.Field.Add(pCol.Name);
            }
            pCol.Material.Add(pCol.Field[0]);
        }
    } // PimsTableNCUTPOOL

}
