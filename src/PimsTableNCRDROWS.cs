/*
 * Handles the NCRDROWS table on top of the assay table logic: it supplies six row keywords and
 * parses column names into a user tag and a material. The keyword texts go into both a lookup map
 * and a list kept in descending order.
 */
using System;
using System.Collections;


namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    internal class PimsTableNCRDROWS : PimsTableASSAYS
    {
        public PimsTableNCRDROWS(PimsModel Model, Array Data)
            : base(Model, "NCRDROWS", Data)
        {
            return;
        } // PimsTableNCRDROWS

        protected PimsTableNCRDROWS()
            : base()
        {
            return;
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // copy over any reconstruction information
            m_Clone = new PimsTableNCRDROWS();
            return base.ReplicateTable(replicaName);
        }

        public override void LoadSystemKeys()
        {
            // this table has different keywords depending on the solver
            // set the appropriate keywords and create a table of system keys
            ArrayList temp = new ArrayList();

            temp.Add((int)SysKeys.rCCAP);
            temp.Add((int)SysKeys.rUBAL);
            temp.Add((int)SysKeys.rVBAL);
            temp.Add((int)SysKeys.rWBAL);
            temp.Add((int)SysKeys.rE);
            temp.Add((int)SysKeys.rSpgf);

            foreach(int i in temp)
            {
                systemRowKeys.Add(m_ParentModel.Keys[i], i);
                sortedSystemRowKeys.Add(m_ParentModel.Keys[i]);
            }

            // Sort then Reverse leaves the list in descending order, which puts a keyword ahead of
            // any shorter keyword that is its prefix, e.g. 'EX' before 'E'.
            sortedSystemRowKeys.Sort();
            sortedSystemRowKeys.Reverse();
        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
        }
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            // The base column parser is not called here; in short-tag mode names over three
            // characters split into the first three characters and the rest.
            if (!MainModel.Settings.ExtendedTags)
            {
                if (pCol.Name.Length > 3)
                {
                    pCol.Field.Add(pCol.Name.Substring(0, 3));
                    pCol.Field.Add(pCol.Name.Substring(3));
                }
            }

            if (pCol.Field.Count > 1)
            {
                pCol.User.Add(pCol.Field[0]);
                pCol.Material.Add(pCol.Field[1]);
            }
        }
    } // PimsTableNCRDROWS
}
