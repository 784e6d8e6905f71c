/*
 * Parses the tags of the NCRDCUTS table. Each row becomes a user tag and a material. A column is
 * one of three kinds: a system keyword column typed from the map that LoadSystemKeys fills, a
 * column whose name ends in the RDENSITY or CUTSTARTPOINT keyword and yields a quality, or
 * otherwise a user column. In short-tag mode (ExtendedTags off) the fields are cut from the names
 * here.
 */
using System;
using System.Collections;


namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableNCRDCUTS : PimsTableStandard
    {
        public PimsTableNCRDCUTS(PimsModel Model, Array Data)
            : base(Model, "NCRDCUTS", Data)
        {
            return;
        } // PimsTableNCRDCUTS

        protected PimsTableNCRDCUTS()
            : base()
        {
            return;
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // copy over any reconstruction information
            m_Clone = new PimsTableNCRDCUTS();
            return base.ReplicateTable(replicaName);
        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            if (!MainModel.Settings.ExtendedTags)
            {
                // Names over three characters split after the third, e.g. 'ABCDEF' into 'ABC' and
                // 'DEF'; shorter rows get no fields here and so no tags below.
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
            if (systemColumnKeys.ContainsKey(pCol.Name))
            {
                if (!MainModel.Settings.ExtendedTags)
                {
                    pCol.Field.Add(pCol.Name);
                }

                pCol.SystemKey.Value = pCol.Field[0];
                // The column type code is the SysKeys value that LoadSystemKeys stored for that
                // keyword.
                pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.Field[0]];
            }
            else
            {
                if (pCol.Name.EndsWith(m_ParentModel.Keys[(int)PIMSPAMColTypes.RDENSITY]))
                {
                    pCol.ColumnTypeCode = (int)PIMSPAMColTypes.RDENSITY;
                }

                // Both suffix tests run, so a name ending in both keywords ends up typed
                // CUTSTARTPOINT.
                if (pCol.Name.EndsWith(m_ParentModel.Keys[(int)PIMSPAMColTypes.CUTSTARTPOINT]))
                {
                    pCol.ColumnTypeCode = (int)PIMSPAMColTypes.CUTSTARTPOINT;
                }

                // A code still at -1 means neither suffix matched, and the column becomes a user
                // column instead.
                if (pCol.ColumnTypeCode != -1)
                {
                    if (!MainModel.Settings.ExtendedTags)
                    {
                        // The last three characters are split off as the keyword suffix and the
                        // rest becomes the quality, e.g. 'ABCDxyz' gives quality 'ABCD'; names of
                        // three characters or fewer stay whole.
                        if (pCol.Name.Length > 3)
                        {
                            pCol.Field.Add(pCol.Name.Substring(0, pCol.Name.Length - 3));
                            pCol.Field.Add(pCol.Name.Substring(pCol.Name.Length - 3, 3));
                        }
                        else
                        {
                            pCol.Field.Add(pCol.Name);
                        }
                    }
                    pCol.Quality.Add(pCol.Field[0]);
                }
                else
                {
                    if (!MainModel.Settings.ExtendedTags)
                    {
                        pCol.Field.Add(pCol.Name);
                    }
                    pCol.User.Add(pCol.Name);
                }
            }
        }

        public override void LoadSystemKeys()
        {
            // this table has different keywords depending on the solver
            // set the appropriate keywords and create a table of system keys
            ArrayList temp = new ArrayList();

            temp.Add((int)SysKeys.rDensc);
            temp.Add((int)SysKeys.rHvyNc);
            temp.Add((int)SysKeys.rBP91);
            temp.Add((int)SysKeys.rBP93);
            temp.Add((int)SysKeys.rBP95);

            foreach (int i in temp)
            {
                systemColumnKeys.Add(m_ParentModel.Keys[i], i);
            }
        }
    } // PimsTableNCRDCUTS
}
