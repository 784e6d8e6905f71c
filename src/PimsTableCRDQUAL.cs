/*
 * Interprets the CRDQUAL table, where each row names a material and optionally a period, and each
 * column names a quality. Names are split here unless extended tags already supplied the fields.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableCRDQUAL : PimsTableStandard
    {
        #region constructors
        public PimsTableCRDQUAL(PimsModel Model, Array Data) : base (Model, "CRDQUAL", Data) { }
        protected PimsTableCRDQUAL() : base() { }
        #endregion
        #region public methods
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableCRDQUAL();
            return base.ReplicateTable(replicaName);
        }
        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            if (MainModel.Settings.ExtendedTags)
            {
                foreach (PimsTableRow r in this.Rows)
                {
                    r.Material.Add(r.Field[0]);
                    // The period is optional; a row with one field has only a material.
                    if (r.Field.Count > 1)
                        r.Period.Add(r.Field[1]);
                }
                foreach (PimsTableColumn c in this.Columns)
                    c.Quality.Add (c.Field[0]);
            }
            else
            {
                foreach (PimsTableRow r in this.Rows)
                {
                    // "ABC" gives material "ABC" and no period; "ABC1" gives material "ABC" and
                    // period "1".
                    if (r.Name.Length == 3)
                    {
                        r.Field.Add (r.Name);
                    }
                    else if (r.Name.Length > 3)
                    {
                        r.Field.Add (r.Name.Substring (0,3));
                        r.Field.Add(r.Name.Substring (3));
                        r.Period.Add (r.Field[1]);
                    }
                    // Covers both branches above; names shorter than three characters get no
                    // fields and no material.
                    if (r.Name.Length >= 3)
                        r.Material.Add (r.Field[0]);
                }
                foreach (PimsTableColumn c in this.Columns)
                {
                    c.Field.Add(c.Name);
                    c.Quality.Add (c.Field[0]);
                }
            }
        }
        #endregion
    }
}
