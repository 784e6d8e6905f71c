/*
 * Parses NLPROP tags so that both rows and columns carry a quality, and registers the row
 * qualities in the model's global tag dictionary with this table as their source.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    internal class PimsTableNLPROP : PimsTableStandard
    {
        public PimsTableNLPROP(PimsModel Model, Array Data)
            : base(Model, "NLPROP", Data)
        {
            return;
        } // PimsTableNLPROP

        protected PimsTableNLPROP()
            : base()
        {
            return;
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // copy over any reconstruction information
            m_Clone = new PimsTableNLPROP();
            return base.ReplicateTable(replicaName);
        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            // In short-tag mode the whole name is the only field.
            if (!MainModel.Settings.ExtendedTags)
            {
                pRow.Field.Add(pRow.Name);
            }
            // A row holds a single quality set from field 0, whereas a column appends its quality
            // to a list.
            pRow.Quality.Value = pRow.Field[0];
        }
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);
            if (!MainModel.Settings.ExtendedTags)
            {
                pCol.Field.Add(pCol.Name);
            }
            pCol.Quality.Add(pCol.Field[0]);
        }

        /// <summary>
        /// Only row qualities are registered here; column qualities are not added to the
        /// dictionary.
        /// </summary>
        protected override void AddGlobalTags()
        {
            // define the properties in the tag dictionary
            foreach (PimsTableRow pRow in Rows)
            {
                foreach (string prop in pRow.Quality)
                {
                    m_ParentModel.Tags.AddQuality(prop, this);
                }
            }
        }
    } // PimsTableNLPROP
}
