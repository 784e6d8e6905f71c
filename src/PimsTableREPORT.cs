/*
 * Turns REPORT rows into message-reporting settings on the session. Columns whose name, or first
 * field under extended tags, matches one of six system key texts get that key as SystemKey, and
 * SetupPimsSession uses those keys on message code rows such as W084 to lower errors, raise,
 * suppress or delete warnings, or set a warning's count. A row named DEFAULT sets the session's
 * default count instead.
 */
using System;
using System.Collections;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData {
    /// <summary>
    /// Represents a PIMS table to specify reporting thresholds (for debugging purposes).
    /// </summary>
    [functionAttribute("Reading REPORT table", "Parsing REPORT table", "Error processing REPORT table", "Done processing REPORT table", "PerfReport")]
    public class PimsTableREPORT : PimsTableStandard {
        /// <summary>
        /// Constructor for REPORT table
        /// </summary>
        /// <param name="Model">ancestor PIMS model</param>
        /// <param name="Data">Table in 2 dimensional sorted array representation</param>
        public PimsTableREPORT(PimsModel Model, System.Array Data)
            : base(Model, "REPORT", Data) {
        }
        protected PimsTableREPORT() { }
        public override PimsTable ReplicateTable(string replicaName) {
            this.m_Clone = new PimsTableREPORT();
            return base.ReplicateTable(replicaName);
        }
        /// <summary>
        /// Load system keys
        /// </summary>
        public override void LoadSystemKeys() {
            // Registers the six column keys under their model text, for ParseColumnTag to match.
            System.Collections.ArrayList systemkeylist = new System.Collections.ArrayList();
            systemkeylist.Add((int)ModelKeyValues.WARTRU); // PWOP
            systemkeylist.Add((int)ModelKeyValues.WARSUP); // PWSUP
            systemkeylist.Add((int)ModelKeyValues.ERTRU);  // PEOP
            systemkeylist.Add((int)ModelKeyValues.WARMIN); // PWMIN
            systemkeylist.Add((int)ModelKeyValues.WARDEL); // PWERR
            systemkeylist.Add((int)ModelKeyValues.DFWARN); // DEFWRN
            foreach (int i in systemkeylist)
                systemColumnKeys.Add(m_ParentModel.Keys[i], i);
        }
        /// <summary>
        /// Finds tags
        /// </summary>
        /// <param name="pRow"></param>
        public override void ParseRowTag(PimsTableRow pRow) {
            base.ParseRowTag(pRow);

            if (!MainModel.Settings.ExtendedTags) {
                pRow.Field.Add(pRow.Name);
            }
        }
        /// <summary>
        /// Finds tags
        /// </summary>
        /// <param name="pCol"></param>
        public override void ParseColumnTag(PimsTableColumn pCol) {
            // Under extended tags Field[0] from the base parse is matched; without them the name
            // is matched and added as a field in both branches, so the early return only skips the
            // second add.
            base.ParseColumnTag(pCol);
            //Find columns that contain system key codes
            if (MainModel.Settings.ExtendedTags) {         //New style
                if (systemColumnKeys.ContainsKey(pCol.Field[0])) {
                    pCol.SystemKey.Value = pCol.Field[0];
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                    return;
                }
            }
            else {
                if (systemColumnKeys.ContainsKey(pCol.Name)) {
                    pCol.Field.Add(pCol.Name);
                    pCol.SystemKey.Value = pCol.Name;
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                    return;
                }
                pCol.Field.Add(pCol.Name);

            }

        }
        #region PIMS status message
        /// <summary>
        /// Setup PimsSession from REPORT table
        /// </summary>
        public override bool SetupPimsSession() {
            // The session default count is reset from settings first, so only a DEFAULT row here
            // can override it. result turns true when a message row applies ERTRU, WARMIN, WARSUP
            // or WARDEL; DFWARN alone leaves it false.
            bool result = false;
            PimsSession.Singleton.DefaultCounter = Model.Settings.DefaultMaxWarn;
            foreach (PimsTableRow row in Rows) {
                // Message rows have four characters, W or E followed by a three-character number
                // such as W084; other rows, DEFAULT among them, fall through to the check below.
                if (row.Name.Length == 4) {
                    if (row.Name.Substring(0, 1) == "W" || row.Name.Substring(0, 1) == "E") {
                        if (Model.isNumber(row.Name.Substring(1, 3))) {
                            foreach (PimsTableColumn col in row.SparseColumnEntries) {
                                if (col.SystemKey.Value != null) {
                                    // E rows react only to ERTRU, W rows to WARMIN, WARSUP, WARDEL
                                    // and DFWARN; other pairings are ignored.
                                    if (row.Name.Substring(0, 1) == "E" && col.SystemKey.Value == Model.Keys[(int)ModelKeyValues.ERTRU]) {
                                        PimsSession.Singleton.ErrorDown(row.Name);
                                        result = true;
                                    }
                                    else if (row.Name.Substring(0, 1) == "W") {
                                        if (col.SystemKey.Value == Model.Keys[(int)ModelKeyValues.WARMIN]) {
                                            PimsSession.Singleton.WarnUp(row.Name);
                                            result = true;
                                        }
                                        else if (col.SystemKey.Value == Model.Keys[(int)ModelKeyValues.WARSUP]) {
                                            PimsSession.Singleton.WarnSup(row.Name);
                                            PimsWarningCounter counter = PimsSession.Singleton.PimsMessages.GetCounter(row.Name);
                                            counter.SetDefaultCount(0);
                                            result = true;
                                        }
                                        else if (col.SystemKey.Value == Model.Keys[(int)ModelKeyValues.WARDEL]) {
                                            PimsSession.Singleton.WarnDel(row.Name);
                                            result = true;
                                        }
                                        else if (col.SystemKey.Value == Model.Keys[(int)ModelKeyValues.DFWARN]) {
                                            PimsWarningCounter counter = PimsSession.Singleton.PimsMessages.GetCounter(row.Name);
                                            // A counter already at zero, as after WARSUP, stays
                                            // zero; otherwise the cell value, truncated to int,
                                            // becomes its count, so the result depends on the
                                            // order of the row's sparse column entries.
                                            if (counter.DefaultCount != 0)
                                                counter.SetDefaultCount((int)row[col]);
                                        }
                                    }
                                }
                            }
                            // Message rows skip the DEFAULT check.
                            continue;
                        }
                    }
                }
                // A DEFAULT row with a non-empty, non-zero DFWARN value replaces the session
                // default count; a value of 25 makes it 25.
                if (row.Name == "DEFAULT" && row[Model.Keys[(int)ModelKeyValues.DFWARN]] != PimsTable.EMPTYVAL && row[Model.Keys[(int)ModelKeyValues.DFWARN]] != 0) {
                    PimsSession.Singleton.DefaultCounter = (int)row[Model.Keys[(int)ModelKeyValues.DFWARN]];
                }
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Generate REPORT
        /// </summary>
        /// <returns></returns>
        public override bool Generate() {
            return base.Generate();
        }
    }
}
