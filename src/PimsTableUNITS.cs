/*
 * Describes the UNITS table. It registers which column headers are system keys and maps row and
 * column headers to tag fields. During validation it clears a VTW entry for any row that BLNPROP
 * already gives an SPG value. LoadSystemKeys must fill systemColumnKeys before ParseRowColTags
 * runs, because ParseRowColTags looks headers up there to set each column's SystemKey and
 * ColumnTypeCode.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    using Belnelia.SupplyChain.PIMS.ManagedXLP;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    public class PimsTableUNITS : PimsTableStandard
    {
        public PimsTableUNITS(PimsModel Model, Array Data) : base(Model, "UNITS", Data)
        {
        }

        protected PimsTableUNITS()
        {
        }

        /// <summary>
        /// Maps the model key text at each of four indices to that index, so a header equal to one
        /// of those key strings can later be turned back into its index as the column type code.
        /// </summary>
        public override void LoadSystemKeys()
        {
            ArrayList list = new ArrayList();
            list.Add(2);
            list.Add(3);
            list.Add(0x3e9);
            list.Add(0x43);
            foreach (int num in list)
            {
                this.systemColumnKeys.Add(base.m_ParentModel.Keys[num], num);
            }
        }

        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            // With extended tags the fields were already split from the header, so only their
            // first entry is used; otherwise each header name becomes the single field.
            if (base.MainModel.Settings.ExtendedTags)
            {
                foreach (PimsTableRow row in base.Rows)
                {
                    row.Material.Value = row.Field[0];
                }
                foreach (PimsTableColumn column in base.Columns)
                {
                    if (this.systemColumnKeys.ContainsKey(column.Field[0]))
                    {
                        column.SystemKey.Value = column.Field[0];
                        column.ColumnTypeCode = (int) this.systemColumnKeys[column.SystemKey.Value];
                    }
                }
            }
            else
            {
                foreach (PimsTableRow row in base.Rows)
                {
                    row.Field.Add(row.Name);
                    row.Material.Value = row.Field[0];
                }
                foreach (PimsTableColumn column in base.Columns)
                {
                    if (this.systemColumnKeys.ContainsKey(column.Name))
                    {
                        column.Field.Add(column.Name);
                        column.SystemKey.Value = column.Name;
                        column.ColumnTypeCode = (int) this.systemColumnKeys[column.SystemKey.Value];
                    }
                    else
                    {
                        // Non-key columns still get their name as a field, so later code can read
                        // Field[0] for every column.
                        column.Field.Add(column.Name);
                    }
                }
            }
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // The protected parameterless constructor supplies the empty instance stored in
            // m_Clone before the base replication runs.
            this.m_Clone = new PimsTableUNITS();
            return base.ReplicateTable(replicaName);
        }

        public override bool Validate()
        {
            bool flag = base.Validate();
            PimsTableColumn col = base.Columns["VTW"];
            PimsTableColumn spgCol = base.m_ParentModel.BLNPROP.Columns["SPG"];
            if ((col != null) && (spgCol != null))
            {
                foreach (PimsTableRow row in base.Rows)
                {
                    PimsTableRow blnpropRow = base.m_ParentModel.BLNPROP.Rows[row.Name];
                    // A row conflicts only when BLNPROP has a row of the same name with a
                    // non-empty SPG and this row's VTW is non-empty. The VTW value is then
                    // cleared, the result becomes false and a W618 warning naming the row and
                    // column is queued, while the remaining rows are still checked.
                    if ((blnpropRow != null) && ((blnpropRow[spgCol] != PimsTable.EMPTYVAL) && (row[col] != PimsTable.EMPTYVAL)))
                    {
                        row[col] = PimsTable.EMPTYVAL;
                        flag = false;
                        PimsMessage item = new PimsMessage("IDS_W618", new string[] { base.TableName, "BLNPROP" }, row.Name, col.Name, new string[] { row.Name });
                        PimsSession.Singleton.PimsMessages.Add(item);
                    }
                }
            }
            return flag;
        }
    }
}
