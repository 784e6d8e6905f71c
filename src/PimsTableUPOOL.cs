/*
 * Describes the UPOOL table, whose columns name pool materials and whose rows are either
 * three-character material names or quality rows marked by one model key. AddGlobalTags registers
 * each column material as a submodel material in the model's tag list. ParseRowColTags fills each
 * row's and column's Field, Material and Quality, taking them from the pre-split extended tags or
 * from the raw header names. The table has no system keys.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    using System;

    public class PimsTableUPOOL : PimsTableStandard
    {
        public PimsTableUPOOL(PimsModel Model, Array Data) : base(Model, "UPOOL", Data)
        {
        }

        protected PimsTableUPOOL()
        {
        }

        protected override void AddGlobalTags()
        {
            foreach (PimsTableColumn column in base.Columns)
            {
                foreach (string str in column.Material)
                {
                    // Fixed balance is requested when either this table's model or the main model
                    // has FIXBAL set; a null result skips the material.
                    PimsMaterial material = base.m_ParentModel.Tags.AddMaterial(str, this, base.Model.Settings.FIXBAL || base.MainModel.Settings.FIXBAL);
                    if (material != null)
                    {
                        material.TagType = MaterialType.Submodel;
                        if (material.Description == string.Empty)
                        {
                            // An existing description is kept; only an empty one gets the POOL
                            // prefix.
                            material.Description = "POOL " + material.Name;
                        }
                    }
                }
            }
        }

        public override void LoadSystemKeys()
        {
        }

        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            if (base.MainModel.Settings.ExtendedTags)
            {
                foreach (PimsTableRow row in base.Rows)
                {
                    // A single field is a material. A row whose first field is the quality key
                    // takes its second field as the quality. Other rows get neither.
                    if (row.Field.Count == 1)
                    {
                        row.Material.Value = (string) row.Field;
                    }
                    else if (row.Field[0] == base.m_ParentModel.Keys[0x20])
                    {
                        row.Quality.Value = row.Field[1];
                    }
                }
                foreach (PimsTableColumn column in base.Columns)
                {
                    column.Material.Value = column.Field.Value;
                }
            }
            else
            {
                foreach (PimsTableRow row in base.Rows)
                {
                    // Without extended tags the shape of the name decides. A name of exactly three
                    // characters becomes a material. A name starting with the quality key,
                    // compared using the model's English culture, keeps everything after its first
                    // character as the quality. Names that fit neither get no fields.
                    if (row.Name.Length == 3)
                    {
                        row.Field.Add(row.Name);
                        row.Material.Add(row.Name);
                    }
                    else if (row.Name.StartsWith(base.m_ParentModel.Keys[0x20], false, base.m_ParentModel.englishCulture))
                    {
                        row.Field.Add(base.m_ParentModel.Keys[0x20]);
                        row.Field.Add(row.Name.Substring(1));
                        row.Quality.Add(row.Field[1]);
                    }
                }
                foreach (PimsTableColumn column in base.Columns)
                {
                    column.Field.Add(column.Name);
                    column.Material.Value = column.Field.Value;
                }
            }
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            this.m_Clone = new PimsTableUPOOL();
            return base.ReplicateTable(replicaName);
        }
    }
}
