/*
 * In periodic models, reshapes PBLNPER so that its columns are exactly the model's periods. The
 * original table is copied to a replica, this table is cleared and given one column per period,
 * and each row is rebuilt by reading the replica's value under the same period name. Rows carry
 * field 0 as a user tag and columns field 0 as a period.
 */
using System;
using ManagedLIB;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    internal class PimsTablePBLNPER : PimsTableStandard
    {
        public PimsTablePBLNPER(PimsModel Model, Array Data)
            : base(Model, "PBLNPER", Data)
        {
            return;
        } // PimsTablePBLNPER

        protected PimsTablePBLNPER()
            : base()
        {
            return;
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // copy over any reconstruction information
            m_Clone = new PimsTablePBLNPER();
            return base.ReplicateTable(replicaName);
        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            if (!MainModel.Settings.ExtendedTags)
            {
                pRow.Field.Add(pRow.Name);
            }
            pRow.User.Value = pRow.Field[0];
        } // ParseRowTag

        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);
            if (!MainModel.Settings.ExtendedTags)
            {
                pCol.Field.Add(pCol.Name);
            }
            pCol.Period.Value = pCol.Field[0];
        } // ParseColumnTag

        public override bool Validate()
        {
            PimsTable pTable;
            bool noError;

            if (!m_ParentModel.MainModel.IsPeriodic)
            {
                // Non-periodic models skip validation entirely and pass.
                return true;
            }

            noError = base.Validate();

            /* If the columns are empty then there is no problem */
            if (Rows.RowList.Count == 0)
            {
                return noError;
            }

            /* Expand Columns of Periods to Individual Periods */

            int deadCount = 0;
            pTable = ReplicateTable("PBLNPERORG");
            Clear(); // basically clear out the columns and replace them with the periods.

            foreach (PimsPeriod period in m_ParentModel.Tags.PeriodTagList)
            {
                // Columns are added in the order of the model's period list, whatever order the
                // original used.
                AddColumn(period.Name);
            }

            /* Remove Invalid or Individual Periods */
            foreach (PimsTableColumn pCol in pTable.Columns)
            {
                // An original column with no matching period raises IDS_W606, makes the result
                // false and is counted; its data is not carried over.
                if (Columns[pCol.Name] == null)
                {
                    PimsMessage message = new PimsMessage("IDS_W606", new string[] {TableName, "PERIODS" }, "", 
                        pCol.Name, new string[] {pCol.Name} );
                    PimsSession.Singleton.PimsMessages.Add(message);
                    noError = false;
                    ++deadCount;
                }
            }

            /* Ignore periods that are being deleted */
            if (deadCount == pTable.Columns.ColumnList.Count)
            {
                // If no original column names a period, false is returned and no rows are rebuilt.
                return (false);
            }

            foreach (PimsTableRow pRow in pTable.Rows)
            {
                PimsTableRow pNewRow = AddRow(pRow.Name, pRow.Text);
                foreach (PimsTableColumn pCol in Columns)
                {
                    // Values are looked up by column name in the replica, so each period keeps the
                    // value of its original column.
                    pNewRow[pCol] = pRow[pCol.Name];
                }
            }

            // Rows whose rebuilt values all came out empty are then dropped.
            ClearEmptyRows();

            return noError;
        } // Validate
    } // PimsTablePBLNPER
}
