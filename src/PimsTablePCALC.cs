/*
 * Parses and validates a table whose row tags name a pair of materials and whose columns name
 * qualities. The table name is passed in, and when it is PCALCB the rows are also matched against
 * the PCALC table. Validate reports rows with equal or missing materials. It then takes the rows
 * in order and looks for cycles through CheckCyclic, and for later rows that share the first
 * material and hold an entry in the same column. These checks compare each row only with rows
 * after it, because rowsDone grows as the outer loop advances.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// PimsTablePCALC PIMS Problem Table (Standard)
    /// </summary>
    public class PimsTablePCALC : PimsTableStandard
    {
        #region Constructors

        /// <summary>
        /// Construct from table name and data array
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="Data"></param>
        public PimsTablePCALC(PimsModel Model, string tableName, System.Array Data)
            :
            base(Model, tableName, Data)
        {
        }

        /// <summary>
        /// Default (Parameterless) constructor
        /// </summary>
        protected PimsTablePCALC()
        {
        }
        #endregion

        #region Overridden Methods

        /// <summary>
        /// Replicate a table
        /// </summary>
        /// <param name="replicaName"></param>
        /// <returns></returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // Seeds m_Clone with a PimsTablePCALC before base replication, through the protected
            // parameterless constructor.
            m_Clone = new PimsTablePCALC();

            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// PimsTablePCALC specific parsing
        /// </summary>
        /// <param name="pRow"></param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // Pairs are parsed as in PBONUS. Extended tags take the first two fields as materials,
            // and short tags split the name after its third character.
            base.ParseRowTag(pRow);
            if (MainModel.Settings.ExtendedTags)
            {
                pRow.Material.Add(pRow.Field[0]);
                pRow.Material.Add(pRow.Field[1]);
            }
            else if (pRow.Name.Length > 3)
            {
                pRow.Field.Add(pRow.Name.Substring(0, 3));
                pRow.Field.Add(pRow.Name.Substring(3));
                pRow.Material.Add(pRow.Field[0]);
                pRow.Material.Add(pRow.Field[1]);
            }
        }

        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);

            if (MainModel.Settings.ExtendedTags)
            {
                // Each column names one quality: the first extended-tag field, or the column name
                // itself with short tags.
                pCol.Quality.Add(pCol.Field[0]);
            }
            else
            {
                pCol.Field.Add(pCol.Name);
                pCol.Quality.Add(pCol.Field[0]);
            }
        }

        /// <summary>
        /// PimsTablePCALC specific validation
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            bool validate = base.Validate();
            if (Rows.RowList.Count == 0 || Columns.ColumnList.Count == 0)
            {
                return validate;
            }

            // Parsing is run here before the row checks read Field[0] and Field[1].
            ParseRowColTags();

            // Check for some fundamental blips, first within the table ...
            List<PimsTableRow> rowDeleteList = new List<PimsTableRow>();
            foreach (PimsTableRow pRow in Rows)
            {
                // A row is reported with IDS_E143 when both materials are the same or either one
                // is missing.
                if ((pRow.Field[0] == pRow.Field[1]) ||
                    (pRow.Field[0] == null) || (pRow.Field[1] == null))
                {
                    validate = false;
                    PimsMessage pM = new PimsMessage("IDS_E143", new string[0], pRow.Name, "", pRow.Field[0], pRow.Field[1]);
                    PimsSession.Singleton.PimsMessages.Add(pM);

                    // Don't try to wreak havoc later in Generate
                    if (pRow.Field[0] == null || pRow.Field[1] == null)
                    {
                        // Only rows with a missing material are removed. Rows naming the same
                        // material twice stay in the table but fail it.
                        rowDeleteList.Add(pRow);
                    }
                }
            }
            foreach (PimsTableRow pRow in rowDeleteList)
            {
                Rows.RemoveRow(pRow);
            }

            // Each row joins rowsDone before its checks, so it is compared only with rows that
            // come later. For rows A then B, the pair is examined while processing A and skipped
            // while processing B.
            ArrayList rowsDone = new System.Collections.ArrayList();
            foreach (PimsTableRow pRow in Rows)
            {
                rowsDone.Add(pRow);
                PimsTableRow pRowBad;
                // rowsToTest starts empty for each starting row; CheckCyclic adds, removes and
                // clears entries in it.
                System.Collections.ArrayList rowsToTest = new System.Collections.ArrayList();
                bool Cyclic = CheckCyclic(pRow, pRow, rowsDone, rowsToTest, out pRowBad);
                if (Cyclic)
                {
                    validate = false;
                    // Every path in CheckCyclic that returns true sets pRowBad, so it is not null
                    // here.
                    PimsMessage pM = new PimsMessage("IDS_E142_1", new string[0], pRow.Name, "", pRow.Field[0], pRow.Field[1], pRowBad.Field[0], pRowBad.Field[1]);
                    PimsSession.Singleton.PimsMessages.Add(pM);
                }
                // RULE 1: No Output Blndng (yet)
                foreach (PimsTableRow pRow2 in Rows)
                {
                    if (!rowsDone.Contains(pRow2))
                    {
                        if (pRow.Field[0] == pRow2.Field[0])
                        {
                            foreach (PimsTableColumn pCol in Columns)
                            {
                                if (pRow[pCol] != PimsTable.EMPTYVAL && pRow2[pCol] != PimsTable.EMPTYVAL)
                                {
                                    validate = false;
                                    PimsMessage pM = new PimsMessage("IDS_E142_2", new string[0], pRow.Name, "", pRow.Field[0], pRow.Field[1], pRow2.Field[0], pRow2.Field[1]);
                                    PimsSession.Singleton.PimsMessages.Add(pM);
                                }
                            }
                        }
                    }
                }

            }

            // Any failure so far ends validation before RemoveEmptyRows and the PCALCB check.
            if (!validate)
            {
                // Get out now ...
                return validate;
            }

            RemoveEmptyRows();

            // 3.7.6.1
            // PCALCB table refers to parameters in PCALC. For every parameter in PCALCB, there must be
            // a corresponding parameter in PCALC
            if (TableName == "PCALCB")
            {
                // Each PCALCB row must match a PCALC row of the same name. With no match, every
                // non-empty entry is emptied and one IDS_W061 names the last column cleared:
                // entries in columns A and C both go, and the warning names C.
                PimsTable pimsPCALC = m_ParentModel.PCALC;
                foreach (PimsTableRow pRow in Rows)
                {
                    bool missingFound = false;
                    string missingColumn = "";
                    // Check for each Column
                    foreach (PimsTableColumn pCol in Columns)
                    {
                        if (pRow[pCol] != PimsTable.EMPTYVAL)
                        {
                            PimsTableRow pRowParameter = pimsPCALC.Rows[pRow.Name];
                            if (pRowParameter == null)
                            {
                                // delete the table entry and send a warning
                                pRow[pCol] = PimsTable.EMPTYVAL;
                                missingColumn = pCol.Name;
                                missingFound = true;
                            }
                        }
                    }
                    if (missingFound)
                    {
                        validate = false;
                        PimsMessage pM = new PimsMessage("IDS_W061", new string[] { TableName }, pRow.Name, missingColumn, pRow.Name, missingColumn);
                        PimsSession.Singleton.PimsMessages.Add(pM);
                    }
                }
            }
            return validate;
        }

        public bool CheckCyclic(PimsTableRow pRow1, PimsTableRow pRowOrg, ArrayList rowsDone, ArrayList rowsToTest,
                                out PimsTableRow pRowBad)
        {
            // Starts the search with an empty rowsExpanded list.
            return CheckCyclic(pRow1, pRowOrg, rowsDone, rowsToTest, new List<PimsTableRow>(), out pRowBad);
        }

        private bool CheckCyclic(PimsTableRow pRow1, PimsTableRow pRowOrg, ArrayList rowsDone, ArrayList rowsToTest,
                                 List<PimsTableRow> rowsExpanded, out PimsTableRow pRowBad)
        {
            pRowBad = null;
            // This is a depth-first search from pRowOrg through rows whose second material equals
            // the current row's first, and rowsExpanded ends it by expanding no row twice.
            // Example: from origin (A,B), row (C,A) is queued, then (B,C); B is the origin's
            // second material and both rows share a populated column, so pRowBad is (B,C).
            if (rowsExpanded.Contains(pRow1))
            {
                return false;
            }
            rowsExpanded.Add(pRow1);
            // A queued row closes the loop when its first material is the origin's second and it
            // shares a populated column with the origin. Clearing rowsToTest then drops the
            // remaining queued work.
            if (rowsToTest.Contains(pRow1))
            {
                rowsToTest.Remove(pRow1);
                if (pRow1.Field[0] == pRowOrg.Field[1])
                {
                    foreach (PimsTableColumn pCol in Columns)
                    {
                        if (pRow1[pCol] != PimsTable.EMPTYVAL && pRowOrg[pCol] != PimsTable.EMPTYVAL)
                        {
                            rowsToTest.Clear();
                            pRowBad = pRow1;
                            return true;
                        }
                    }
                }
            }
            foreach (PimsTableRow pRow2 in Rows)
            {
                if (!rowsDone.Contains(pRow2))
                {
                    // A direct reversal of the current row, (a,b) against (b,a), with a shared
                    // populated column is itself a cycle.
                    if (pRow1.Field[0] == pRow2.Field[1] && pRow1.Field[1] == pRow2.Field[0])
                    {
                        foreach (PimsTableColumn pCol in Columns)
                        {
                            if (pRow1[pCol] != PimsTable.EMPTYVAL && pRow2[pCol] != PimsTable.EMPTYVAL)
                            {
                                pRowBad = pRow2;
                                return true;
                            }
                        }
                    }
                    if (pRow1.Field[0] == pRow2.Field[1])
                    {
                        rowsToTest.Add(pRow2);
                    }
                }
            }
            // Recursion changes rowsToTest, so the loop walks a copy. Rows already expanded return
            // false at once.
            ArrayList rowsToTestCopy = (ArrayList)rowsToTest.Clone();
            foreach (PimsTableRow pR in rowsToTestCopy)
            {
                bool cyclic = CheckCyclic(pR, pRowOrg, rowsDone, rowsToTest, rowsExpanded, out pRowBad);
                if (cyclic)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
