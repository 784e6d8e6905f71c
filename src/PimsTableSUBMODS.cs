/*
 * Holds the SUBMODS table of a PIMS model, building on the standard table's parsing, replication
 * and validation. ParseRowColTags runs after the base parse. It turns each row's first field into
 * that row's user value. It turns each column's first field into either a system key with its type
 * code or a quality, using the map that LoadSystemKeys fills, so that map must be loaded first.
 * Validate adds a four-character limit on row names when extended tags are off.
 */
using System;
using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	/// A table of Submodels via a call to the constructor of the base class.
	/// </summary>
	public class PimsTableSUBMODS : PimsTableStandard
	{
		#region *** PUBLIC API ***
	
		/// <summary>
		/// Passes the fixed name "SUBMODS" and the raw data array to the base constructor.
		/// </summary>
		public PimsTableSUBMODS(PimsModel Model, System.Array Data): base(Model, "SUBMODS", Data)
		{
			
		}

		#endregion

		#region *** NON-PUBLIC API ***

        #region *** Constructors ***

        protected PimsTableSUBMODS()
        {
        }

        #endregion

        #region *** Replicate ***

        public override PimsTable ReplicateTable(string replicaName)
        {
            // Stores a new empty instance of this type in m_Clone before handing the replica name
            // to the base replication, whose result is returned unchanged.
            m_Clone = new PimsTableSUBMODS();
            return base.ReplicateTable(replicaName);
        }

        #endregion

        #region *** UI features ***

        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            
            // Without extended tags, each row and column gets its plain name appended as a field,
            // so the Field[0] reads below rely on a field being present.
            if (!MainModel.Settings.ExtendedTags)
            {
                foreach(PimsTableRow row in Rows)
                {
                    row.Field.Add(row.Name);
                }

                foreach(PimsTableColumn col in Columns)
                {
                    col.Field.Add(col.Name);
                }
            }

            foreach(PimsTableRow row in Rows)
            {
                // Each row's user value is its first field.
                row.User.Value = row.Field[0];
            }

            foreach(PimsTableColumn col in Columns)
            {
                // A first field that matches a loaded system key becomes the column's system key,
                // and the mapped key index becomes its column type code; any other first field is
                // kept as a quality.
                if (systemColumnKeys.ContainsKey(col.Field[0]))
                {
                    col.SystemKey.Value = col.Field[0];
                    col.ColumnTypeCode = (int)systemColumnKeys[col.SystemKey.Value];
                }
                else
                {
                    col.Quality.Add(col.Field[0]);
                }
            }
        }

        #endregion


        #region *** Keys ***

        public override void LoadSystemKeys()
        {
            // Builds a map from the model's key names to their indexes, for the four listed
            // indexes only.
            ArrayList list = new ArrayList();
            list.Add(35);
            list.Add(6);
            list.Add(28);
            list.Add(9);

            foreach (int key in list)
            {
                systemColumnKeys.Add(m_ParentModel.Keys[key], key);
            }
        }

        #endregion

        #region *** Tags ***

        protected override void AddGlobalTags()
        {
            foreach (PimsTableRow row in this.Rows)
            {
            }
        }

        #endregion

        private void ReevaluateSubmodelTables() 
        {
            PimsTableCollection TablesList = new PimsTableCollection();

            foreach (PimsTable table in m_ParentModel.Tables)
            {
                if (m_ParentModel.Submodels.Contains(table.TableName))
                {
                    TablesList.Add(table);
                }
            }

            foreach (PimsTable table in TablesList)
            {
                if (!(table is PimsTableSubmodel))
                {
                    m_ParentModel.Tables.Remove(table);
                    m_ParentModel.Submodels.Remove(table);
                    PimsTableSubmodel newTable = new PimsTableSubmodel(m_ParentModel, table.TableName, table.GetDataArray());
                    newTable.Replace = table.Replace;
                    newTable.ReplaceAll = table.ReplaceAll;
                    m_ParentModel.Tables.Add(newTable);
                    m_ParentModel.Submodels.Add(newTable);
                }
            }
        }
        #region *** Validation ***

        public override bool Validate()
        {
            // Starts from the base result, so a base failure stays false whatever the checks below
            // find.
            bool valid = base.Validate();

            //Do not continue if the table is empty
            if (this.Rows.RowList.Count == 0)
            {
                return valid;
            }

            if (!MainModel.Settings.ExtendedTags)
            {
                foreach(PimsTableRow row in Rows)
                {
                    // Names longer than four characters are rejected. For "ABCDE", the message
                    // gets "BCD" (characters one to three) and "E" (from character four on).
                    if (row.Name.Length > 4)
                    {
                        valid = false;
                        PimsMessage message = new PimsMessage("IDS_E133", new string[] {TableName}, row.Name, "", new string[] {row.Name.Substring(1,3), row.Name.Substring(4)});
                        // Each bad row adds its own message to the session list, so one table can
                        // report several errors.
                        PimsSession.Singleton.PimsMessages.Add(message);
                    }
                }
            }

            return valid;
        }

        #endregion
		#endregion
	}
}
