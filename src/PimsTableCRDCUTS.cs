/*
 * Interprets the CRDCUTS table, where each row names a material and each column is either the
 * single system column key loaded by LoadSystemKeys or a user-defined column. With extended tags
 * the row and column fields are already split and are only assigned meanings here. Otherwise the
 * names are split here: a column matches a key exactly, matches by prefix with the rest kept as a
 * user value, or is kept whole as a user value. The matching reads systemColumnKeys, so
 * LoadSystemKeys must have filled it before ParseRowColTags runs. AddGlobalTags then registers
 * every row material with the model's tag registry.
 */
using System;
using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableCRDCUTS : PimsTableStandard
    {
        /// <summary>
        /// Index into m_ParentModel.Keys; the key text found there becomes the only entry in
        /// systemColumnKeys.
        /// </summary>
        private const int RealColumnCode = 38;

        #region constructors
        public PimsTableCRDCUTS(PimsModel Model, Array Data) : base (Model, "CRDCUTS", Data) { }
        protected PimsTableCRDCUTS() : base() { }
        #endregion
        #region public methods
        public override PimsTable ReplicateTable(string replicaName)
        {
            // m_Clone is replaced with a new, empty instance of this type on every call, before
            // the base method runs.
            m_Clone = new PimsTableCRDCUTS();
            return base.ReplicateTable(replicaName);
        }
        public override void ParseRowColTags()
        {
            base.ParseRowColTags ();
            if (MainModel.Settings.ExtendedTags)
            {
                foreach (PimsTableRow r in this.Rows)
                    r.Material.Value = r.Field[0];
                foreach (PimsTableColumn c in this.Columns)
                {
                    // Field[0] holds the key. Any further fields become user values; a column with
                    // just one field gets none.
                    if (systemColumnKeys.ContainsKey(c.Field[0]))
                    {
                        c.SystemKey.Value = c.Field[0];
                        c.ColumnTypeCode = (int)systemColumnKeys[c.SystemKey.Value];
                        if (c.Field.Count > 1)
                            for(int i = 1; i < c.Field.Count; i++)
                                c.User.Add(c.Field[i]);
                    }
                    else
                    {
                        // Not a system column, so every field, including Field[0], becomes a user
                        // value.
                        for(int i = 0; i < c.Field.Count; i++)
                            c.User.Add(c.Field[i]);
                    }
                }
            }
            else
            {
                foreach (PimsTableRow r in this.Rows)
                {
                    r.Field.Add(r.Name);
                    r.Material.Value = r.Name;
                }
                foreach (PimsTableColumn c in this.Columns)
                {
                    // An exact match gets only the key in Field and no user value.
                    if (systemColumnKeys.ContainsKey(c.Name))
                    {
                        c.Field.Add(c.Name);
                        c.SystemKey.Value = c.Name;
                        c.ColumnTypeCode = (int)systemColumnKeys[c.SystemKey.Value];
                    }
                    else
                    {
                        // Prefix match: with a key "KEY" and a column "KEY12", Field becomes
                        // ["KEY", "12"], User becomes "12", and the column type comes from the
                        // key.
                        string tag = c.Name;
                        foreach (string key in systemColumnKeys.Keys)
                        {
                            // The second argument, false, makes the comparison case-sensitive
                            // under the model's englishCulture.
                            if (tag.StartsWith (key, false, m_ParentModel.englishCulture))
                            {
                                c.Field.Add(key);
                                c.SystemKey.Value = key;
                                c.ColumnTypeCode = (int)systemColumnKeys[key];
                                c.User.Value = c.Name.Substring (key.Length);
                                // Field[1] takes the suffix; writing past the end of Field grows it.
                                c.Field[1] = c.User.Value;
                                // The first key that matches wins and ends the scan.
                                break;
                            }
                        }
                        // -1 is the type code still held when no exact or prefix match was found.
                        if (c.ColumnTypeCode == -1)
                        {
                            // when not a system column, still has to have a "user" value to allow model generation to number all columns
                            c.Field.Add(c.Name);
                            c.User.Add(c.Name);
                        }
                    }
                }
            }
        }
        public override void LoadSystemKeys()
        {
            ArrayList dataCodes = new ArrayList ();
            // Each listed code is looked up in m_ParentModel.Keys and stored with that key text
            // mapping back to the code.
            dataCodes.Add(RealColumnCode);
            foreach (int dataCode in dataCodes)
                systemColumnKeys.Add(m_ParentModel.Keys[dataCode], dataCode);
        }
        #endregion
        #region protected methods
        protected override void AddGlobalTags()
        {
            foreach (PimsTableRow r in this.Rows)
                foreach (string v in r.Material)
                {
                    // FIXBAL is passed as true if either this table's model or the main model sets
                    // it; the description is filled from the row text only when a material comes
                    // back and its description is still empty.
                    PimsMaterial m = m_ParentModel.Tags.AddMaterial (v, this,  Model.Settings.FIXBAL || MainModel.Settings.FIXBAL);
                    if (m != null && m.Description == string.Empty)
                        m.Description = r.Text;
                }
        }
        #endregion
    }
}
