/*
 * Reads RATIO rows and columns into tags and checks them. Row names are taken from an extended-tag
 * first field or parsed by position: a leading PDSTBLD, BAGAMT or BAGFXD key text, or else a
 * four-character prefix, is followed by a three-character material and, depending on PimsMode,
 * single characters for plan, period and plant. Validate checks those Period and Plant tags
 * against the main model, rejects single-entry columns and, in a global model without KeepLocalOn,
 * removes PDSTBLD and BAGAMT rows that have entries but no Utility tag.
 */
using System;
using System.Collections;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData {
    /// <summary>
    /// Represents a PIMS table to specify flow ratios between different regions (for multiregional modelling).
    /// </summary>
    [functionAttribute("Reading RATIO table", "Parsing RATIO table", "Error processing RATIO table", "Done processing RATIO table", "PerfRATIO")]
    internal class PimsTableRATIO : PimsTableStandard {
        /// <summary>
        /// Constructor for RATIO table
        /// </summary>
        /// <param name="Model">Ancestor model, handing the table</param>
        /// <param name="Data">Table represented as 2-dimensional sorted array</param>
        public PimsTableRATIO(PimsModel Model, System.Array Data)
            : base(Model, "RATIO", Data) {
        }
        protected PimsTableRATIO() { }
        public override PimsTable ReplicateTable(string replicaName) {
            this.m_Clone = new PimsTableRATIO();
            return base.ReplicateTable(replicaName);
        }
        /// <summary>
        /// Load system keys
        /// </summary>
        public override void LoadSystemKeys() {
            // Maps the model's text for each of the three row keys to its ModelKeyValues code;
            // ParseRowTag matches row names and first fields against these texts.
            ArrayList systemkeylist = new ArrayList();
            systemkeylist.Add((int)ModelKeyValues.PDSTBLD);// PDSTBLD
            systemkeylist.Add((int)ModelKeyValues.BAGAMT);// bag
            systemkeylist.Add((int)ModelKeyValues.BAGFXD);// bagfxd
            foreach (int i in systemkeylist)
                systemRowKeys.Add(m_ParentModel.Keys[i], i);
        }
        /// <summary>
        /// Finds tags
        /// </summary>
        /// <param name="pRow"></param>
        public override void ParseRowTag(PimsTableRow pRow) {
            base.ParseRowTag(pRow);
            // With extended tags the first field is looked up as a system key; a field that is no
            // key leaves RowTypeCode unchanged.
            if (Model.Settings.ExtendedTags) {
                pRow.SystemKey.Value = pRow.Field[0];
                object rkeyCode = systemRowKeys[pRow.SystemKey.Value];
                if (rkeyCode != null) {
                    pRow.RowTypeCode = (int)rkeyCode;
                }
            }
            else {
                string armName = pRow.Name;
                // Without extended tags each key text is tried as a case-sensitive prefix of the
                // name and the first match ends the search; in SPOP and RTPSPOP modes the key text
                // SELL is skipped when this model's name matches the main model's. On a match the
                // three characters after the key become the second field and the material.
                foreach (String s in systemRowKeys.Keys) {
                    if (!((MainModel.Settings.PimsMode == (int)PimsModes.SPOPMode || MainModel.Settings.PimsMode == (int)PimsModes.RTPSPOPMode) && Model.Name == MainModel.Name && s == "SELL")) {
                        if (armName.StartsWith(s, false, this.m_ParentModel.englishCulture)) {
                            pRow.Field.Add(s);
                            pRow.SystemKey.Value = s;
                            pRow.RowTypeCode = (int)systemRowKeys[s];
                            string periodicname = pRow.Name.Substring(s.Length);
                            switch (pRow.RowTypeCode) {
                                case (int)ModelKeyValues.BAGAMT:
                                case (int)ModelKeyValues.PDSTBLD:
                                case (int)ModelKeyValues.BAGFXD:
                                    pRow.Field.Add(periodicname.Substring(0, 3));
                                    pRow.Material.Add(pRow.Field[1]);
                                    break;
                            }
                            break;
                        }
                    }
                }
                // No key matched: the name splits into a four-character prefix and a
                // three-character material, so "ABCDXYZ" gives ABCD and XYZ; this needs at least
                // seven characters.
                if (pRow.RowTypeCode == -1) {
                    pRow.Field.Add(pRow.Name.Substring(0, 4));
                    pRow.Field.Add(pRow.Name.Substring(4, 3));
                    pRow.Material.Add(pRow.Field[1]);
                }
                // Trailing single characters carry mode tags by position. In RTP mode an
                // eight-character name gives position 7 as period. In SPOP mode, for the main
                // model only, a BAGFXD row of seven or more characters gives position 6 as plan
                // (User) and an eight-character name gives position 7 as plant.
                switch (this.MainModel.Settings.PimsMode) {
                    case (int)PimsModes.RTPMode:
                        if (pRow.Name.Length == 8) {
                            string periodpart = pRow.Name.Substring(7, 1);
                            pRow.Field.Add(periodpart);
                            pRow.Period.Add(periodpart);
                        }
                        break;
                    case (int)PimsModes.SPOPMode:
                        if (Model.Name == MainModel.Name) {
                            if (pRow.RowTypeCode == (int)ModelKeyValues.BAGFXD && pRow.Name.Length >= 7) {
                                string planpart = pRow.Name.Substring(6, 1);
                                pRow.Field.Add(planpart);
                                pRow.User.Add(planpart);
                            }
                            if (pRow.Name.Length == 8) {
                                string plantpart = pRow.Name.Substring(7, 1);
                                pRow.Field.Add(plantpart);
                                pRow.Plant.Add(plantpart);
                            }
                        }
                        break;
                    // In RTPSPOP mode the main model reads position 6 as plan for BAGFXD rows of
                    // eight or more characters, position 7 as period for any name of eight or more
                    // and position 8 as plant for nine-character names; other models read only a
                    // period from position 7 of an eight-character name.
                    case (int)PimsModes.RTPSPOPMode:
                        if (Model.Name == MainModel.Name) {
                            if (pRow.RowTypeCode==(int)ModelKeyValues.BAGFXD && pRow.Name.Length >= 8) {
                                string planpart = pRow.Name.Substring(6, 1);
                                pRow.Field.Add(planpart);
                                pRow.User.Add(planpart);
                            }
                            if (pRow.Name.Length >= 8) {
                                string periodpart = pRow.Name.Substring(7, 1);
                                pRow.Field.Add(periodpart);
                                pRow.Period.Add(periodpart);
                            }
                            if (pRow.Name.Length == 9) {
                                string plantpart = pRow.Name.Substring(8, 1);
                                pRow.Field.Add(plantpart);
                                pRow.Plant.Add(plantpart);
                            }
                        } else {
                            if (pRow.Name.Length == 8) {
                                string periodpart = pRow.Name.Substring(7, 1);
                                pRow.Field.Add(periodpart);
                                pRow.Period.Add(periodpart);
                            }
                        }
                        break;
                     }
               }
       
        }
        /// <summary>
        /// Finds tags
        /// </summary>
        /// <param name="pCol"></param>
        public override void ParseColumnTag(PimsTableColumn pCol) {
            base.ParseColumnTag(pCol);
            // The name becomes a field only without extended tags, but is stored as the User tag
            // either way.
            if (!Model.Settings.ExtendedTags)
                pCol.Field.Add(pCol.Name);
            pCol.User.Add(pCol.Name);
        }
        /// <summary>
        /// Validate
        /// </summary>
        /// <returns></returns>
        public override bool Validate() {
            bool result = base.Validate();

            // Counts, per column, the rows whose value differs from 1.0e30; exactly one such row
            // raises IDS_E628, while none or two or more pass.
            foreach (PimsTableColumn col in this.Columns) {
                int count = 0;
                foreach (PimsTableRow row in this.Rows) {
                    if (row[col] != 1.0e30)
                        count++;
                }
                if (count == 1) {
                    PimsMessage pm = new PimsMessage("IDS_E628", new string[] { this.TableName }, "", "", new string[] { col.Name });
                    PimsSession.Singleton.PimsMessages.Add(pm);
                    result = false;
                }
            }

            // In periodic or global models a period tag other than "." must name a main-model
            // period; a "." period is rejected unless this model is global, and a missing period
            // tag passes. A plant tag must name a known model.
            if (MainModel.IsPeriodic || Model.IsGlobal) {
                foreach (PimsTableRow row in Rows) {
                    if (row.Period.Value != null && row.Period.Value != ".") {
                        PimsPeriod period = MainModel.Tags.Periods(row.Period.Value);
                        if (period == null) {
                            result = false;
                            PimsMessage pm = new PimsMessage("IDS_E645", new string[] { this.TableName }, row.Name, "", new string[] { row.Period, "ROW", "RATIO", row.Name, "RATIO" });
                            PimsSession.Singleton.PimsMessages.Add(pm);
                        }
                    }
                    else {
                        if (!Model.IsGlobal && row.Period.Value == ".") {
                            result = false;
                            PimsMessage pm = new PimsMessage("IDS_E645", new string[] { this.TableName }, row.Name, "", new string[] { row.Period, "ROW", "RATIO", row.Name, "RATIO" });
                            PimsSession.Singleton.PimsMessages.Add(pm);
                        }
                    }
                    if (row.Plant.Value != null) {
                        PimsModel plant = MainModel.Tags.Models(row.Plant.Value);
                        if (plant == null) {
                            result = false;
                            PimsMessage pm = new PimsMessage("IDS_E644", new string[] { this.TableName }, row.Name, "", new string[] { row.Plant, "ROW", "RATIO", row.Name, "RATIO" });
                            PimsSession.Singleton.PimsMessages.Add(pm);
                        }
                    }
                }
            }

            // onefound starts true and turns false after the first IDS_W649, so only the first
            // offending row is reported and fails the result; later PDSTBLD or BAGAMT rows with an
            // entry and no Utility tag are deleted silently.
            if (MainModel.IsGlobal && !this.MainModel.Settings.KeepLocalOn) {
                bool onefound = true;
                foreach (PimsTableRow row in Rows) {
                    if (row.RowTypeCode == (int)ModelKeyValues.PDSTBLD || row.RowTypeCode == (int)ModelKeyValues.BAGAMT) {
                        foreach (PimsTableColumn cl in row.SparseColumnEntries)
                            if (row[cl] != PimsTable.EMPTYVAL && row.Utility.Value == null) {
                                row.MarkRowForDelete = true;
                                if (!onefound)
                                    break;
                                PimsMessage pm = new PimsMessage("IDS_W649", new string[] { this.TableName }, row.Name, cl.Name, new string[] { this.TableName });
                                PimsSession.Singleton.PimsMessages.Add(pm);
                                result = false;
                                onefound = false;
                                break;
                            }
                    }
                }
                this.ClearDeletedRows();

            }
            return result;
        }
    }
}
