/*
 * Describes the WSPECS table, whose rows are qualities and whose columns may include one system
 * key. Columns and rows are parsed one at a time, and each takes its field from the header name
 * when extended tags are off.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    using System;
    using System.Collections;

    public class PimsTableWSPECS : PimsTableStandard
    {
        public PimsTableWSPECS(PimsModel Model, Array Data) : base(Model, "WSPECS", Data)
        {
        }

        protected PimsTableWSPECS()
        {
        }

        public override void LoadSystemKeys()
        {
            ArrayList list = new ArrayList();
            list.Add(0x42);
            foreach (int num in list)
            {
                this.systemColumnKeys.Add(base.m_ParentModel.Keys[num], num);
            }
        }

        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);
            if (!base.MainModel.Settings.ExtendedTags)
            {
                pCol.Field.Add(pCol.Name);
            }
            // Only a first field equal to the registered key sets the column's system key and type
            // code.
            if (this.systemColumnKeys.ContainsKey(pCol.Field[0]))
            {
                pCol.SystemKey.Value = pCol.Field[0];
                pCol.ColumnTypeCode = (int) this.systemColumnKeys[pCol.SystemKey.Value];
            }
        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            if (!base.MainModel.Settings.ExtendedTags)
            {
                pRow.Field.Add(pRow.Name);
            }
            // The first field becomes the quality, and the row text is added as a user entry.
            pRow.Quality.Value = pRow.Field[0];
            pRow.User.Add(pRow.Text);
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            this.m_Clone = new PimsTableWSPECS();
            return base.ReplicateTable(replicaName);
        }
    }
}
