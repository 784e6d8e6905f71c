/*
 * Reads the MARKETS table, where each row defines a market. Without extended tags, each row and
 * column name becomes its single field. Each row's first field is copied to User, and
 * AddGlobalTags registers one market per row under that field, using the row text as its
 * description.
 */
using System;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableMARKETS : PimsTableStandard
    {
        public PimsTableMARKETS(PimsModel Model, System.Array Data)
            : base(Model, "MARKETS", Data)
        {}

        protected PimsTableMARKETS() : base() { }

        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableMARKETS();
            return base.ReplicateTable(replicaName);
        }

		public override void ParseRowColTags()
		{
			base.ParseRowColTags();

			if (!Model.Settings.ExtendedTags)
            {
				foreach (PimsTableRow r in this.Rows)
                {
					r.Field.Add(r.Name);
				}

				foreach (PimsTableColumn r in this.Columns)
                {
					r.Field.Add(r.Name);
				}
			}

			foreach (PimsTableRow r in this.Rows)
			{
				r.User.Value = r.Field[0];
			}
		}

		/// <summary>
		/// Relies on ParseRowColTags having filled Field[0] for every row.
		/// </summary>
		protected override void AddGlobalTags()
		{
			foreach (PimsTableRow r in this.Rows)
            {
				PimsMarket newMarket = Model.Tags.AddMarket(r.Field[0], this);
				newMarket.Description = r.Text;
			}
		}
	}
}
