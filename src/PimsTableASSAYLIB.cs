using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	/// Assay-library table: every row names an assay table, and building this table turns the
	/// matching tables into PimsTableASSAYS.
	/// </summary>
	public class PimsTableASSAYLIB : PimsTableStandard
	{

		public PimsTableASSAYLIB(PimsModel Model, System.Array Data)
            : base(Model,"ASSAYLIB", Data)
		{
			// Global tags must be added first so that ReevaluateAssayTables can see the assay
			// table names.
			AddGlobalTags();

			// Backwards compatiblity scheme:
			//		At this point in time, PimsTable is constructed prior to PimsModelData.TagRegistry being
			//		populated with the globalTags (those is, completed loading the ASSAYS).
			//		There is a TagRegistry reference inside PimsModel, so the PimsModel can be constructed,
			//		but it is still missing its assay based tags.
			//
			//		This will iterate through all the tables and reconstruct them as PimsTableASSAYS if their
			//		name appears in the PimsModelData.Tags.AssayTableList.
			//
			ReevaluateAssayTables();
		}

        protected PimsTableASSAYLIB()
        { }
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableASSAYLIB();
            return base.ReplicateTable(replicaName);
        }
		public override void ParseRowTag(PimsTableRow pRow)
		{
            // Extended tags already have the parsed tags.
            if (!MainModel.Settings.ExtendedTags)
            {
                pRow.Field.Add(pRow.Name);
            }
			pRow.User.Value	 = pRow.Field[0];
		}

		public override void ParseColumnTag(PimsTableColumn pCol)
		{
            // Extended tags already have the parsed tags.
            if (!MainModel.Settings.ExtendedTags)
            {
                pCol.Field.Add(pCol.Name);
            }

			// Every tag of the column name is copied into the user set.
			foreach (String aField in pCol.Field)
				pCol.User.Add(aField);
		}

        public override void LoadSystemKeys()
        {
            //overriden to avoid processing of system key for ASSAYLIB
        }

		#region AddGlobalTags() <- implementation

        protected override void AddGlobalTags()
        {
            // Keeps AssayTableList free of duplicates even when several rows share a name.
            foreach (PimsTableRow pRow in this.Rows)
            {
                // AssayTableList contains only unique elements. So add those rows not existing
                // in the list.
                if (!m_ParentModel.Tags.AssayTableList.Contains(pRow.Field.Value))
                    m_ParentModel.Tags.AssayTableList.Add(pRow.Field.Value);

            }
        }
		#endregion

        private void ReevaluateAssayTables()
        {
            // Matches are collected first because replacing tables while enumerating
            // m_ParentModel.Tables would invalidate that enumeration.
            PimsTableCollection matchedTables = new PimsTableCollection();
            foreach (PimsTable pTable in m_ParentModel.Tables)
            {
                if (m_ParentModel.Tags.AssayTableList.Contains(pTable.TableName))
                {
                    matchedTables.Add(pTable);
                }
            }
            foreach (PimsTable pTable in matchedTables)
            {
                // The table named ASSAYS is left in place. Any other match is removed and rebuilt
                // from its own data array, which puts it at the end of the collection.
                if (pTable.TableName != "ASSAYS")
                {
                    m_ParentModel.Tables.Remove(pTable);

                    m_ParentModel.Tables.Add(new PimsTableASSAYS(m_ParentModel,pTable.TableName, pTable.GetDataArray()));
                }
            }
        }

	}
}
