using System;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData {
    /// <summary>
    /// Represents a PIMS table to specify parameters useful for the preview of blend properties (RFG and property reports)
    /// </summary>
    [functionAttribute("Reading RFG table", "Parsing RFG table", "Error processing RFG table", "Done processing RFG table", "")]
    public class PimsTableRFG : PimsTableStandard {
        /// <summary>
        /// Constructor for the RFG table
        /// </summary>
        /// <param name="Model">Model that it is in</param>
        /// <param name="Data">Table as sorted 2-dimensional array</param>
        public PimsTableRFG(PimsModel Model, System.Array Data)
            : base(Model, "RFG", Data) {
        }
        /// <summary>
        /// Parameterless constructor used only by ReplicateTable.
        /// </summary>
        protected PimsTableRFG() { }
        public override PimsTable ReplicateTable(string replicaName) {
            this.m_Clone = new PimsTableRFG();
            return base.ReplicateTable(replicaName);
        }
        /// <summary>
        /// Load system keys
        /// </summary>
        public override void LoadSystemKeys() {
            // Columns named by these keys get a type code. Every other column is kept as a plain
            // tag.
            System.Collections.ArrayList systemkeylist = new System.Collections.ArrayList();
            systemkeylist.Add((int)ModelKeyValues.EMISSION);// EMISSION
            systemkeylist.Add((int)ModelKeyValues.EMISREACT);// EMISREACT
            systemkeylist.Add((int)ModelKeyValues.RFBDSTK);// RFBDSTK
            systemkeylist.Add((int)ModelKeyValues.RFBDMDT);// RFBDMDT
            systemkeylist.Add((int)ModelKeyValues.RFBLGSTK);// RFBLGSTK
            systemkeylist.Add((int)ModelKeyValues.RFBLGRMT);// RFBLGRMT
            systemkeylist.Add((int)ModelKeyValues.RFBLGPMT);// RFBLGPMT
            systemkeylist.Add((int)ModelKeyValues.RFBLGMT);// RFBLGMT
            foreach (int i in systemkeylist)
                systemColumnKeys.Add(m_ParentModel.Keys[i], i);
        }
        /// <summary>
        /// Finds tags
        /// </summary>
        /// <param name="pRow"></param>
        public override void ParseRowTag(PimsTableRow pRow) {
            base.ParseRowTag(pRow);
            // Without extended tags the whole row name is the single field.
            if (!MainModel.Settings.ExtendedTags) {
                pRow.Field.Add(pRow.Name);
            }
        }
        /// <summary>
        /// Finds tags
        /// </summary>
        /// <param name="pCol"></param>
        public override void ParseColumnTag(PimsTableColumn pCol) {
            base.ParseColumnTag(pCol);
            // Extended tags are matched on the first parsed field, legacy tags on the raw column
            // name.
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
        /// <summary>
        /// Generate RFG
        /// </summary>
        /// <returns></returns>
        public override bool Generate() {
            return base.Generate();
        }
    }
}
