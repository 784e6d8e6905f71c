/*
 * Interprets the CRDTANKS table, where each row is a tank identified by a user value and each
 * column names a material. AddGlobalTags registers every column material in the model's tag
 * registry.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableCRDTANKS : PimsTableStandard
    {
        /// <summary>
        /// Number of leading characters of a row name kept as the tank tag when extended tags are
        /// off.
        /// </summary>
        private const int TankTagWidth = 3;

        #region constructors
        public PimsTableCRDTANKS(PimsModel Model, Array Data) : base (Model, "CRDTANKS", Data) { }
        protected PimsTableCRDTANKS() : base() { }
        #endregion
        #region public methods
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableCRDTANKS();
            return base.ReplicateTable(replicaName);
        }
        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            if (MainModel.Settings.ExtendedTags)
            {
                foreach (PimsTableRow r in this.Rows)
                {
                    r.User.Add(r.Field[0]);
                }
                foreach (PimsTableColumn c in this.Columns)
                {
                    // Every column field becomes a material, not only the first.
                    for (int i = 0; i < c.Field.Count; i++)
                        c.Material.Add (c.Field[i]);
                }
            }
            else
            {
                foreach (PimsTableRow r in this.Rows)
                {
                    // Math.Min keeps short names whole: "AB" stays "AB", while "ABCDE" becomes
                    // "ABC".
                    r.Field.Add(r.Name.Substring(0, Math.Min(r.Name.Length, TankTagWidth)));
                    r.User.Add (r.Field[0]);
                }
                foreach (PimsTableColumn c in this.Columns)
                {
                    c.Field.Add(c.Name);
                    c.Material.Add (c.Name);
                }
            }
        }
        protected override void AddGlobalTags()
        {
            // The registry's return value is not used, so no descriptions are set here.
            foreach (PimsTableColumn c in this.Columns)
                foreach (string v in c.Material)
                    m_ParentModel.Tags.AddMaterial (v, this, Model.Settings.FIXBAL || MainModel.Settings.FIXBAL);
        }
        #endregion
    }
}
