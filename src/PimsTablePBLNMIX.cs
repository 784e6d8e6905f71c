/*
 * In periodic models, rewrites the PBLNMIX table so that rows naming a group are replaced by one
 * row per member material, and rows naming neither a material nor a group are reported and
 * dropped. Validate rebuilds the rows from a replica of the original table, then removes columns
 * whose names are materials or groups and clears empty rows. Rows carry their name as the
 * material, and columns their field 0 as the user tag.
 */
using System;
using ManagedLIB;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    internal class PimsTablePBLNMIX : PimsTableStandard
    {
        public PimsTablePBLNMIX(PimsModel Model, Array Data)
            : base(Model, "PBLNMIX", Data)
        {
            return;
        } // PimsTablePBLNMIX

        protected PimsTablePBLNMIX()
            : base()
        {
            return;
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // copy over any reconstruction information
            m_Clone = new PimsTablePBLNMIX();
            return base.ReplicateTable(replicaName);
        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            // The row name is added as a field in both tag modes.
            pRow.Field.Add(pRow.Name);
            pRow.Material.Add(pRow.Field[0]);
        } // ParseRowTag

        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);
            if (!MainModel.Settings.ExtendedTags)
            {
                pCol.Field.Add(pCol.Name);
            }
            pCol.User.Value = pCol.Field[0];
        } // ParseColumnTag

        public override bool Validate()
        {
            PimsTable pTable;
            bool noError;

            // Non-periodic models skip this validation, including the base checks, and pass.
            if (!m_ParentModel.MainModel.IsPeriodic)
            {
                return true;
            }

            noError = base.Validate();

            /* If the columns are empty then there is no problem */
            if (Rows.RowList.Count == 0)
            {
                return noError;
            }

            /* Deal with GROUPS vs. MATERIALS */
            int deadCount = 0;

            // The original rows live on in the replica and this table's rows are cleared, so the
            // loop reads from the replica and writes back through AddRow.
            pTable = ReplicateTable("PBLNMIXORG");
            ClearTableRows(); // Remove the data from this table

            foreach (PimsTableRow pRow in pTable.Rows)
            {
                // Material rows already used by a group expansion are marked for deletion in the
                // replica and skipped here.
                if (!pRow.MarkRowForDelete)
                {
                    /* Either the row is a material or a group */
                    PimsMaterial pMat = m_ParentModel.Tags.Materials((string)pRow.Material);
                    if (pMat == null)
                    {
                        PimsGroup pGrp = m_ParentModel.Tags.Groups((string)pRow.Material);
                        if (pGrp == null)
                        {
                            // A name that is neither a material nor a group raises IDS_W604, makes
                            // the result false and is counted as dead.
                            PimsMessage message = new PimsMessage("IDS_W604", new string[] { TableName, "BLNMIX", "GROUPS" }, pRow.Name, "", new String[] { pRow.Name } );

                            PimsSession.Singleton.PimsMessages.Add(message);
                            noError = false;
                            ++deadCount;
                        }
                        else
                        {
                            foreach (PimsMaterial member in pGrp.MemberList)
                            {
                                PimsTableRow pNewRow;

                                String memName = member.Name;
                                String memDesc = String.Format(PimsTableStrings.MemberOf, pGrp.Name);
                                // If the replica also has a row for the member, that row is used
                                // as the base and marked so the outer loop does not add it again.
                                PimsTableRow pOldRow = pTable.Rows[memName];

                                if (pOldRow == null)
                                {
                                    pNewRow = AddRow(memName, memDesc);
                                }
                                else
                                {
                                    /* Found a material row that matches this group */
                                    pNewRow = AddRow(pOldRow);
                                    pOldRow.MarkRowForDelete = true;
                                }

                                /* Add the group data to the individuals */
                                foreach (PimsTableColumn pCol in pTable.Columns)
                                {
                                    // Group values are written after the member row is added, so
                                    // each non-empty group value replaces the member's own;
                                    // EMPTYVAL cells leave it as it was.
                                    if (pRow[pCol] != PimsTable.EMPTYVAL)
                                    {
                                        pNewRow[pCol] = pRow[pCol];
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        AddRow(pRow);
                    }
                }
            }

            /* Ignore periods that are being deleted */
            if (deadCount == pTable.Rows.RowList.Count)
            {
                // When every original row was dead, the table is rejected with false.
                return(false);
            }

            /* Remove any invalid MATERIAL columns */
            foreach (PimsTableColumn pCol in Columns)
            {
                // Both material and group names count, and ClearDeletedColumns then drops the
                // marked columns.
                PimsMaterial pMat = m_ParentModel.Tags.Materials(pCol.Name);
                if (pMat != null)
                {
                    pCol.MarkColForDelete = true;
                }
                else
                {
                    PimsGroup pGrp = m_ParentModel.Tags.Groups(pCol.Name);
                    if (pGrp != null)
                    {
                        pCol.MarkColForDelete = true;
                    }
                }
            }

            ClearDeletedColumns();
            ClearEmptyRows();       // In case some ROWS were originally NIL, they will now be....

            return noError;
        } // Validate
    } // PimsTablePBLNMIX
}
