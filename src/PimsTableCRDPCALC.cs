/*
 * Interprets the CRDPCALC table, where each row names a pair of materials and each column names a
 * quality. With extended tags the existing fields are used. Otherwise each row name is split after
 * its third character and each column name is used whole.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableCRDPCALC : PimsTableStandard
    {
        #region constructors
        public PimsTableCRDPCALC(PimsModel Model, Array Data) : base (Model, "CRDPCALC", Data) { }
        protected PimsTableCRDPCALC() : base() { }
        #endregion
        #region public methods
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableCRDPCALC();
            return base.ReplicateTable(replicaName);
        }
        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            if (MainModel.Settings.ExtendedTags)
            {
                foreach (PimsTableRow r in this.Rows)
                {
                    // Assumes each row already has at least two fields.
                    r.Material.Add (r.Field[0]);
                    r.Material.Add (r.Field[1]);
                }
                foreach (PimsTableColumn c in this.Columns)
                    c.Quality.Add(c.Field[0]);
            }
            else
            {
                foreach (PimsTableRow r in this.Rows)
                {
                    // A row "ABCDE" gives the fields "ABC" and "DE", both added as materials;
                    // names of three characters or fewer get no fields or materials.
                    if (r.Name.Length > 3)
                    {
                        r.Field.Add (r.Name.Substring (0, 3));
                        r.Field.Add (r.Name.Substring(3));
                        r.Material.Add (r.Field[0]);
                        r.Material.Add (r.Field[1]);
                    }
                }
                foreach (PimsTableColumn c in this.Columns)
                {
                    c.Field.Add(c.Name);
                    c.Quality.Add(c.Field[0]);
                }
            }
        }
        #endregion
    }
}
