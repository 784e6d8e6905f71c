using System;


namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Represents PIMS DISABLE table (see PIMS Documentation)
    /// </summary>
    class PimsTableDISABLE : PimsTableStandard
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Model"> </param>
        /// <param name="Data">Array of string elements - FLATFILE data</param>
        public PimsTableDISABLE(PimsModel Model, Array Data) : base(Model, "DISABLE", Data) { }
        /// <summary>
        /// Empty constructor
        /// </summary>
        protected PimsTableDISABLE() : base() { }

        /// <summary>
        /// Replicate table with different name
        /// </summary>
        /// <param name="replicaName">Name of the replica</param>
        /// <returns>replica of this table</returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // The clone has to be assigned before the base call, which fills it and returns it
            // under the new name.
            m_Clone = new PimsTableDISABLE();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Analysis of the row tag. Only if is set Model.ExtendedTags==false
        /// </summary>
        /// <param name="pRow">given row, which tag (name) has to be analysed</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            if (!this.Model.Settings.ExtendedTags)
            {
                // A name longer than three characters is split into three characters for the
                // material and the rest for the plant. A shorter name is kept whole as the
                // material.
                if (pRow.Name.Length > 3)
                {
                    pRow.Field.Add(pRow.Name.Substring(0, 3));
                    pRow.Field.Add(pRow.Name.Substring(3));
                }
                else
                    pRow.Field.Add(pRow.Name);
            }
            // This runs even when extended tags are on, so Field[0] must already come from the
            // base parse in that case. The plant is set only when a second field exists.
            pRow.Material.Value = pRow.Field[0];
            if (pRow.Field.Count > 1) pRow.Plant.Value = pRow.Field[1];
        }

    }
}
