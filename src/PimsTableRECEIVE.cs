using System;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData {
    /// <summary>
    /// Represents a PIMS table to specify which material are available and where from (including deliveries from other plants).
    /// </summary>
    [functionAttribute("Reading RECEIVE table", "Parsing RECEIVE table", "Error processing RECEIVE table", "Done processing RECEIVE table", "")]
    internal class PimsTableRECEIVE : PimsTableThirdNorm {
        /// <summary>
        /// constructor for the RECEIVE table;
        /// </summary>
        /// <param name="Model">Model to which it belongs</param>
        /// <param name="PimsTableName">Table name</param>
        /// <param name="Data">The table as sorted 2-dimensional array</param>
        public PimsTableRECEIVE(PimsModel Model, string PimsTableName, System.Array Data)
            : base(Model, PimsTableName, Data) {
            // Materials are registered at construction so that other tables can find them before
            // validation.
            AddGlobalTags();
        }
        /// <summary>
        /// Parameterless constructor used only by ReplicateTable.
        /// </summary>
        protected PimsTableRECEIVE() { }
        public override PimsTable ReplicateTable(string replicaName) {
            this.m_Clone = new PimsTableRECEIVE();
            return base.ReplicateTable(replicaName);
        }
        /// <summary>
        /// find tags and classifies
        /// </summary>
        /// <param name="pRow"></param>
        public override void ParseRowTag(PimsTableRow pRow) {
            base.ParseRowTag(pRow);
            PimsTableThNormRow thNormRow = (PimsTableThNormRow)pRow;
            // A row with an empty Code gets no field or material and is skipped when materials are
            // registered.
            if (thNormRow.TextValue("Code").Length > 0) {
                thNormRow.Field.Add(thNormRow.TextValue("Code"));
                thNormRow.Material.Value = thNormRow.Field[0];
            }
        }
        /// <summary>
        /// finds tags
        /// </summary>
        /// <param name="pCol"></param>
        public override void ParseColumnTag(PimsTableColumn pCol) {
            base.ParseColumnTag(pCol);
            //NOOP
        }
        /// <summary>
        /// Parsing of rows and columns to extract tags from them.
        /// </summary>
        public override void ParseRowColTags() {
            // Columns are parsed before rows, then periodicity is worked out from the tags just
            // parsed. Old tags are cleared first so that parsing again does not append fields
            // twice.
            this.ClearRowColTags();
            foreach (PimsTableColumn thiscol in this.Columns) {
                this.ParseColumnTag(thiscol);
            }
            foreach (PimsTableRow thisrow in this.Rows) {
                this.ParseRowTag(thisrow);
            }
            ProcessPeriodicity();
        }      
        /// <summary>
        /// add material
        /// </summary>
        protected override void AddGlobalTags() {
            foreach (PimsTableRow row in Rows) {
                foreach (string matname in row.Material) {
                    this.m_ParentModel.Tags.AddMaterial(matname, this, (this.Model.Settings.FIXBAL || this.MainModel.Settings.FIXBAL));
                }
            }
            //Hunt for Prorated materials in the CrudeMix column and add them.

            PimsTableColumn cmcol = Columns["CrudeMix"];
            // A column named "%X" makes X a material when any row with an entry in it also has a
            // CrudeMix value other than -1.0e30. X may be added once per such row.
            if (cmcol != null) {
                foreach (PimsTableColumn ocol in Columns) {
                    string cname = ocol.Name;
                    if (cname.StartsWith("%", false, m_ParentModel.englishCulture)) {

                        foreach (PimsTableRow row in ocol.SparseRowEntries) {
                            if (row[cmcol] != -1.0e30) {
                                this.m_ParentModel.Tags.AddMaterial(cname.Substring(1), this, (this.Model.Settings.FIXBAL || this.MainModel.Settings.FIXBAL));
                            }
                        }
                    }
                }
            }


        }

    }
}
