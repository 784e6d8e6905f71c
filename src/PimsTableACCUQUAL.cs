using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	///	Implementation of the aggregate qualities table.
	/// </summary>
    class PimsTableACCUQUAL : PimsTableStandard
	{
        public PimsTableACCUQUAL(PimsModel Model,System.Array Data)
            : base(Model,"ACCUQUAL", Data)
		{
		}

        protected PimsTableACCUQUAL()
        { }

        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableACCUQUAL();
            return base.ReplicateTable(replicaName);
        }
			
		public override void ParseRowTag(PimsTableRow pRow)
		{
		    base.ParseRowTag(pRow);

            // Extended tags already have the parsed tags.
            if (!MainModel.Settings.ExtendedTags)
            {
                // Without extended tags, a leading "Q" or "A" becomes tag 0 and the rest of the
                // name becomes the next tag. Any other first letter is not recorded.
                if (pRow.Name.Substring(0, 1) == "Q" || pRow.Name.Substring(0, 1) == "A")
                {
                    pRow.Field.Add(pRow.Name.Substring(0, 1));
                }
                pRow.Field.Add(pRow.Name.Substring(1));
            }

			// Assumes at least two tags. A row name without a leading Q or A leaves only one tag,
			// so Field[1] reads null. An empty name already fails in Substring.
			pRow.Quality.Value = pRow.Field[1];
		}

		public override void ParseColumnTag(PimsTableColumn pCol)
		{
			base.ParseColumnTag(pCol);

            if (!MainModel.Settings.ExtendedTags)
            {
                pCol.Field.Add(pCol.Name);
            }

			pCol.User.Value = pCol.Field[0];
		}

        public override bool Validate()
        {
            // Non-periodic models skip validation entirely and always pass.
            if (!this.m_ParentModel.MainModel.IsPeriodic)
                return true;
            bool result = base.Validate();

            // Empty rows are cleared only when the table has rows; the result of the base
            // validation is returned either way.
            if (Rows.RowList.Count == 0)
                return result;
            else
                ClearEmptyRows();

            return result;
        }
	}
}
