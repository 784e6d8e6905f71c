/*
 * Checks the MARKTGRP table, whose row User tags must not clash with other tags and whose column
 * User tags must name registered markets. Parsing copies the row name's field into User and splits
 * each column name into Material and User parts. Validate drops rows without a User tag and
 * reports rows whose tag clashes with a material, a group or a PLANTGRP row. It deletes columns
 * whose User tag is not a known market.
 */
using System;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableMARKTGRP : PimsTableStandard
    {
        public PimsTableMARKTGRP(PimsModel Model, System.Array Data)
            : base(Model, "MARKTGRP", Data)
        {}

        protected PimsTableMARKTGRP() : base() { }

        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableMARKTGRP();
            return base.ReplicateTable(replicaName);
        }

		public override void ParseRowTag(PimsTableRow pRow)
		{
			base.ParseRowTag(pRow);

            if (!Model.Settings.ExtendedTags)
				pRow.Field.Add(pRow.Name);
			pRow.User.Add(pRow.Field[0]);
		}

		public override void ParseColumnTag(PimsTableColumn pCol)
		{
			base.ParseColumnTag(pCol);

			if (Model.Settings.ExtendedTags)
            {
				pCol.Material.Add(pCol.Field[0]);
				pCol.User.Add(pCol.Field[1]);
			}
			else
			{
				// A column name longer than three characters splits into its first three
				// characters as Material and the rest as User, so ABCDE gives ABC and DE. Shorter
				// names get neither.
				if(pCol.Name.Length > 3)
				{
					pCol.Field.Add(pCol.Name.Substring(0, 3));
					pCol.Field.Add(pCol.Name.Substring(3));
					pCol.Material.Add(pCol.Field[0]);
					pCol.User.Add(pCol.Field[1]);
				}
			}
		}

		public override bool Validate()
		{
			bool ret = base.Validate();

			foreach (PimsTableRow r in this.Rows)
			{
				if (r.User.Value == null || r.User.Value == "")
				{
					r.MarkRowForDelete = true;
					continue;
				}

				// The clash checks run in order: materials, then groups, then PLANTGRP rows, the
				// last only when that table exists. A clashing row is reported but not deleted,
				// and its column checks are skipped.
				if ((Model.Tags.Materials(r.User.Value)) != null)
				{
					ret = false;
					PimsMessage msg = new PimsMessage("IDS_E643", new string[] { this.TableName }, r.Name, "",
						new string[] { r.User.Value, this.TableName, "Stream Tags" });
					PimsSession.Singleton.PimsMessages.Add(msg);
					continue;
				}
				else if((Model.Tags.Groups(r.User.Value)) != null)
				{
					ret = false;
					PimsMessage msg = new PimsMessage("IDS_E643", new string[] { this.TableName }, r.Name, "",
						new string[] { r.User.Value, this.TableName, "Group Tags" });
					PimsSession.Singleton.PimsMessages.Add(msg);
					continue;
				}
                else if(Model.GetTable("PLANTGRP") != null)
                {
                    PimsTableRow plantGrp = Model.PLANTGRP.Rows[r.User.Value];
                    if (plantGrp != null)
                    {
                        ret = false;
                        PimsMessage msg = new PimsMessage("IDS_E643", new string[] { this.TableName }, r.Name, "",
                            new string[] { r.User.Value, this.TableName, "Group Tag in PLANTGRP" });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        continue;
                    }
                }

				// Marking a column deletes it for every row, not just this one, once
				// ClearDeletedRowsAndColumns runs.
				foreach (PimsTableColumn c in r.SparseColumnEntries)
				{
					PimsMarket mkt = null;
					if (c.User.Value != null)
						mkt = Model.Tags.Markets(c.User.Value);
					if (mkt == null)
					{
						ret = false;
						PimsMessage msg = new PimsMessage("IDS_W709", new string[] { this.TableName}, 
                            r.Name, c.Name, new string[] { c.User.Value, r.Name, this.TableName});
						PimsSession.Singleton.PimsMessages.Add(msg);
						c.MarkColForDelete = true;
					}
				}
			}

			ClearDeletedRowsAndColumns();
			return ret;
		}
	}
}
