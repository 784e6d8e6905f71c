/*
 * Interprets a crude distillation table whose name is passed in by the caller. Each row tag is
 * classified against eight system row keys. For metal, overflow, yield and crude barrel rows, the
 * tag's suffix is stored as a User, Utility or Material value. Columns carry only user values.
 * AddGlobalTags registers the materials of crude barrel rows as crudes. Validate requires CRDCUTS
 * rows, assay rows from ASSAYLIB or ASSAYS, and at least one enabled crude barrel entry in every
 * column; a column without one has its submodel put on the disable list.
 */
using System;
using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableCRDDISTL : PimsTableStandard
    {
        /// <summary>
        /// Each code indexes m_ParentModel.Keys to get a row key's text; the switches in
        /// ParseRowTag branch on these values.
        /// </summary>
        private const int MetalCode = 35;
        private const int OverflowCode = 40;
        private const int CrudeQuantityPctCode = 57;
        private const int AssayPropertiesCode = 58;
        private const int CrudeQuantityBblCode = 59;
        private const int PcYieldCode = 60;
        private const int ByProdYieldCode = 61;
        private const int AssayLibraryCode = 120;

        #region constructors
        public PimsTableCRDDISTL(PimsModel Model, string tableName, Array Data) : base (Model, tableName, Data) { }
        protected PimsTableCRDDISTL() : base() { }
        #endregion
        #region public methods
        public override PimsTable ReplicateTable(string replicaName)
        {
            // Only this class keeps an m_Clone that is already set; a new instance is made only
            // when none exists.
            if (m_Clone == null)
                m_Clone = new PimsTableCRDDISTL();
            return base.ReplicateTable(replicaName);
        }
        public override void ParseRowTag (PimsTableRow pRow)
        {
            base.ParseRowTag (pRow);
            if (MainModel.Settings.ExtendedTags)
            {
                // With extended tags Field[0] is taken as the key, and a row whose key is absent
                // from systemRowKeys keeps the type code it had.
                pRow.SystemKey.Value = pRow.Field[0];
                object dataCode = systemRowKeys[pRow.SystemKey.Value];
                if (dataCode != null)
                {
                    pRow.RowTypeCode = (int)dataCode;
                    // Codes 57, 58 and 120 get a type code but no extra value.
                    switch ((int)dataCode)
                    {
                        case MetalCode:
                            if (pRow.Field.Count > 1)
                                pRow.User.Add (pRow.Field[1]);
                            break;
                        case ByProdYieldCode:
                        case OverflowCode:
                        case PcYieldCode:
                            // Like the metal case, a value is added only when a second field is present.
                            if (pRow.Field.Count > 1)
                                pRow.Utility.Add (pRow.Field[1]);
                            break;
                        case CrudeQuantityBblCode:
                            if (pRow.Field.Count > 1)
                                pRow.Material.Add (pRow.Field[1]);
                            break;
                    }
                }
            }
            else if (systemRowKeys.ContainsKey (pRow.Name))
            {
                // An exact name match stores just the key, with no suffix value.
                pRow.Field.Add (pRow.Name);
                pRow.SystemKey.Value = pRow.Name;
                pRow.RowTypeCode = (int)systemRowKeys [pRow.SystemKey.Value];
            }
            else
            {
                string tag = pRow.Name;
                // Prefix scan: the first key that starts the row name is split off and the
                // remainder becomes Field[1].
                foreach (string key in systemRowKeys.Keys)
                {
                    if (tag.StartsWith (key, false, m_ParentModel.englishCulture))
                    {
                        // Parse prefix (key) and suffix (value)
                        pRow.Field.Add (key);
                        pRow.SystemKey.Value = key;
                        pRow.RowTypeCode = (int)systemRowKeys [key];
                        string rowValue = pRow.Name.Substring (key.Length);
                        // A name "KEYAB" matching a metal key "KEY" gives Field ["KEY", "AB"] and
                        // User "AB". For a crude barrel key the same "AB" goes to Material
                        // instead. The percent, assay property and assay library codes add nothing
                        // after the key.
                        switch (pRow.RowTypeCode)
                        {
                            case MetalCode:
                                pRow.Field.Add (rowValue);
                                pRow.User.Add (pRow.Field[1]);
                                break;
                            case ByProdYieldCode:
                            case PcYieldCode:
                            case OverflowCode:
                                pRow.Field.Add (rowValue);
                                pRow.Utility.Add (pRow.Field[1]);
                                break;
                            case CrudeQuantityBblCode:
                                pRow.Field.Add (rowValue);
                                pRow.Material.Add (pRow.Field[1]);
                                break;
                        }
                        break;
                    }
                }
                // -1 here means no prefix matched, so the whole name is the only field.
                if (pRow.RowTypeCode == -1)
                    //Didn't determine more specific; no need for value code
                    pRow.Field.Add(pRow.Name);
            }
        }
        public override void ParseColumnTag (PimsTableColumn pCol)
        {
            base.ParseColumnTag (pCol);
            if (MainModel.Settings.ExtendedTags)
            {
                // Every column field is a user value, since columns have no system keys.
                for (int i = 0; i < pCol.Field.Count; i++)
                    pCol.User.Add (pCol.Field[i]);
            }
            else
            {
                pCol.Field.Add (pCol.Name);
                pCol.User.Add (pCol.Name);
            }
        }
        #endregion
        #region protected methods
        protected override void AddGlobalTags()
        {
            foreach (PimsTableRow r in this.Rows)
            {
                // Only crude barrel rows supply materials; every material returned is flagged as a
                // crude, and its description is filled from the row text if empty.
                if (r.RowTypeCode == CrudeQuantityBblCode)
                    foreach (string v in r.Material)
                    {
                        PimsMaterial crude = m_ParentModel.Tags.AddMaterial(v, this, Model.Settings.FIXBAL || MainModel.Settings.FIXBAL);
                        if (crude != null)
                        {
                            if (crude.Description == string.Empty)
                                crude.Description = r.Text;
                            crude.IsCrude = true;
                        }
                    }
            }
        }
        public override void LoadSystemKeys()
        {
            // Each of the eight codes becomes a key in systemRowKeys, with the key text from
            // m_ParentModel.Keys mapping back to its code.
            ArrayList dataCodes = new ArrayList ();
            dataCodes.Add(CrudeQuantityPctCode);
            dataCodes.Add(AssayPropertiesCode);
            dataCodes.Add(AssayLibraryCode);
            dataCodes.Add(CrudeQuantityBblCode);
            dataCodes.Add(PcYieldCode);
            dataCodes.Add(ByProdYieldCode);
            dataCodes.Add(OverflowCode);
            dataCodes.Add(MetalCode);
            foreach (int dataCode in dataCodes)
                systemRowKeys.Add(m_ParentModel.Keys[dataCode], dataCode);
        }
        public override bool Validate ()
        {
            // A table that already passed validation returns true without repeating the checks or
            // messages.
            if (IsValidated())
                return true;
            bool proceed = base.Validate();
            // With no columns, the base result is returned and the other tables are not checked.
            if (this.Columns.ColumnList.Count == 0)
                return proceed;
            PimsTable tmpTable = m_ParentModel.CRDCUTS;
            PimsTable subTable = m_ParentModel.SUBMODS;
            // An empty CRDCUTS fails validation with IDS_E265 naming CRDCUTS.
            if (tmpTable.Rows.RowList.Count == 0)
            {
                proceed = false;
                PimsMessage tmpMsg = new PimsMessage("IDS_E265",new string[]{}, "", "", new string[]{"CRDCUTS"});
                PimsSession.Singleton.PimsMessages.Add(tmpMsg);
            }
            tmpTable = m_ParentModel.ASSAYLIB;
            PimsTable assayTable = m_ParentModel.ASSAYS;
            // Rows in either ASSAYLIB or ASSAYS are enough; only when both are empty is IDS_E265
            // raised, naming ASSAYS.
            if (tmpTable.Rows.RowList.Count == 0 && assayTable.Rows.RowList.Count == 0)
            {
                proceed = false;
                PimsMessage tmpMsg = new PimsMessage("IDS_E265",new string[]{}, "", "", new string[]{"ASSAYS"});
                PimsSession.Singleton.PimsMessages.Add(tmpMsg);
            }
            foreach (PimsTableColumn c in this.Columns)
            {
                int nCutOpts = 0;
                // Counts the column's crude barrel rows whose material is not in disableTagList;
                // rows of other types are ignored.
                foreach (PimsTableRow assayCut in c.SparseRowEntries)
                    if (assayCut.RowTypeCode == CrudeQuantityBblCode && !m_ParentModel.disableTagList.Contains(assayCut.Material.Value))
                        nCutOpts++;
                if (nCutOpts == 0)
                {
                    proceed = false;
                    PimsMessage tmpMsg = new PimsMessage ("IDS_W647", new string[] {TableName}, "", c.Name, new string[] {m_ParentModel.nameConcat(new string[] {"S", c.Name})});
                    PimsSession.Singleton.PimsMessages.Add (tmpMsg);
                    // The disable list gets "S" joined with the column name, or just the column
                    // name under extended tags.
                    string submodName = m_ParentModel.nameConcat(new string[] {"S", c.Name});
                    if (m_ParentModel.Settings.ExtendedTags)
                        submodName = c.Name;
                    m_ParentModel.disableSubmodList.Add(submodName);
                }
            }
            // Later checks still run after a failure, so every message is queued before the
            // combined result is returned.
            return proceed;
        }
        #endregion
    }
}
