/*
 * Builds and validates the crude-unit model from the CRDCUTS, CRDPOOLS, CRDDISTL, ASSAYLIB and
 * SWING tables, and treats 1e+30 as an empty cell throughout. ProcessCrudeUnits first checks that
 * CRDPOOLS matches CRDCUTS row for row. It then adds zeroed ATM and VAC rows to CRDDISTL for the
 * crudes named in the assay tables, stores each CRDDISTL column as a crude unit with its charges,
 * utilities, tower numbers and report level, and builds each unit's ordered cut list from CRDCUTS.
 * The four find helpers walk that list by index to locate neighbouring cuts while skipping certain
 * cut types, and they drive the checks on type 4, 5 and -5 cuts. Problems are added as messages to
 * the session and processing carries on; at the end, 5 and -5 cuts get SWING rows against the cut
 * they cross over and are retyped to -1, which all four helpers skip.
 */
using System;
using System.Collections;
using BelneLia.Psc.PimsModelContainer;
using SCDManagedWrapper;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public partial class PimsModel : PimsGlobalObject
    {
        /// <summary>
        /// Walks upward through lower indices from kCut and returns the nearest cut whose type is
        /// neither 5 nor -1; a -5 cut is returned, not skipped. Returns kCut itself when nothing
        /// qualifies, including when kCut is 0, so callers compare the result with kCut. Example:
        /// for types [1, -5, 5] and kCut 2 it returns 1, the -5 cut.
        /// </summary>
        public int findCutAbove(int kCut, PimsCrudeUnit pCrudeUnit)
        {
            for (int k = kCut - 1; k >= 0; k--)
            {
                PimsCrudeCut crudeCutK = (PimsCrudeCut)pCrudeUnit.CrudeCuts[k];
                if ((crudeCutK.CutType != 5) && (crudeCutK.CutType != -1))
                {
                    return k;
                }
            }
            return kCut;
        }

        /// <summary>
        /// Same upward walk as findCutAbove, but it also skips -5 cuts, so only ordinary neighbours
        /// count; the type 4 check uses it. Returns kCut when no such cut lies above.
        /// </summary>
        public int findCutAboveIgnore5up5down(int kCut, PimsCrudeUnit pCrudeUnit)
        {
            for (int k = kCut - 1; k >= 0; k--)
            {
                PimsCrudeCut crudeCutK = (PimsCrudeCut)pCrudeUnit.CrudeCuts[k];
                if ((crudeCutK.CutType != 5) && (crudeCutK.CutType != -5) && (crudeCutK.CutType != -1))
                {
                    return k;
                }
            }
            return kCut;
        }

        /// <summary>
        /// Downward counterpart of findCutAboveIgnore5up5down: it scans higher indices to the end
        /// of CrudeCuts, skips 5, -5 and -1 cuts, and returns kCut when none qualifies, including
        /// when kCut is the last index.
        /// </summary>
        public int findCutBelowIgnore5up5down(int kCut, PimsCrudeUnit pCrudeUnit)
        {
            for (int k = kCut + 1; k < pCrudeUnit.CrudeCuts.Count; k++)
            {
                PimsCrudeCut crudeCutK = (PimsCrudeCut)pCrudeUnit.CrudeCuts[k];
                if ((crudeCutK.CutType != 5) && (crudeCutK.CutType != -5) && (crudeCutK.CutType != -1))
                {
                    return k;
                }
            }
            return kCut;
        }
        /// <summary>
        /// Scans higher indices for the nearest cut whose type is neither -5 nor -1, so a 5 cut can
        /// be returned. It mirrors findCutAbove and finds the cut a -5 cut rests on; it returns
        /// kCut when nothing qualifies.
        /// </summary>
        public int findCutBelow(int kCut, PimsCrudeUnit pCrudeUnit)
        {
            for (int k = kCut + 1; k < pCrudeUnit.CrudeCuts.Count; k++)
            {
                PimsCrudeCut crudeCutK = (PimsCrudeCut)pCrudeUnit.CrudeCuts[k];
                if ((crudeCutK.CutType != -5) && (crudeCutK.CutType != -1))
                {
                    return k;
                }
            }
            return kCut;
        }

        /// <summary>
        /// Stages run in a fixed order, and each relies on what the stage before created; for
        /// example, the cut checks iterate m_Tags.CrudeUnitTagList, which is filled from CRDDISTL
        /// columns. When CRDDISTL is absent or has no columns, only the CRDPOOLS check runs before
        /// the method returns.
        /// </summary>
        public void ProcessCrudeUnits()
        {
            /* Table references */
            PimsTable pimsCRDDISTLTable = CRDDISTL;
            PimsTable pimsCRDCUTSTable = CRDCUTS;
            PimsTable pimsCRDPOOLSTable = CRDPOOLS;
            PimsTable pimsSWINGTable = SWING;

            // Without CRDPOOLS, pool numbers are read from CRDCUTS itself, from the column named
            // after each crude unit.
            if (!HaveTable("CRDPOOLS"))
                pimsCRDPOOLSTable = pimsCRDCUTSTable;
            else
            {
                bool bErr = false;
                // CRDPOOLS must hold exactly the CRDCUTS rows. A count mismatch, or any CRDCUTS
                // row name missing from CRDPOOLS, raises a single IDS_E028; the first missing name
                // stops the scan.
                if (pimsCRDCUTSTable.Rows.RowList.Count != pimsCRDPOOLSTable.Rows.RowList.Count)
                    bErr = true;

                foreach (PimsTableRow CrudeTableRow in pimsCRDCUTSTable.Rows)
                {
                    PimsTableRow PoolTableRow = pimsCRDPOOLSTable.Rows[CrudeTableRow.Name];
                    if (PoolTableRow == null)
                    {
                        bErr = true;
                        break;
                    }
                }


                if (bErr)
                {
                    PimsMessage pimsMessage = new PimsMessage("IDS_E028", new string[] { pimsCRDCUTSTable.TableName, pimsCRDPOOLSTable.TableName }, "", "", new string[] { });
                    PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                }


            }

            if ((!HaveTable("CRDDISTL")) || (pimsCRDDISTLTable.Columns.ColumnList.Count == 0))
                return;

            bool bFoundOne = false;
            // Sets bFoundOne if any row of a column whose first field is TYPE holds 5 or -5. Empty
            // cells are skipped before conversion, and Convert.ToInt32 rounds, so 4.6 counts as 5
            // here.
            foreach (PimsTableColumn crdCutsColumn in pimsCRDCUTSTable.Columns)
            {
                if (crdCutsColumn.Field[0] == "TYPE")
                {
                    foreach (PimsTableRow CrudeTableRow in pimsCRDCUTSTable.Rows)
                    {
                        double Value = CrudeTableRow[crdCutsColumn];
                        if (Value != 1e+30)
                        {
                            int intVal = Convert.ToInt32(Value);
                            if (intVal == 5 || intVal == -5)
                            {
                                bFoundOne = true;
                            }
                        }
                    }
                }
            }
            // When a 5 or -5 cut exists, SWING gets one column per CRDDISTL column name, so the
            // per-unit SWING column lookups further down find a column.
            if (bFoundOne)
            {
                foreach (PimsTableColumn tableColumn in pimsCRDDISTLTable.Columns)
                {
                        pimsSWINGTable.AddColumn(tableColumn.Name);
                }
            }

            /* Check for valid tag numbers */
            foreach (PimsTableColumn crdCutsColumn in pimsCRDCUTSTable.Columns)
            {
                // A CRDCUTS column with a user tag must match a CRDDISTL column. The match uses
                // the tag alone, or the tag and the second user field joined by a colon when
                // ExtendedTags is on; for example, user fields A and 2 look for column A:2. A miss
                // gives only the warning IDS_W013.
                if (crdCutsColumn.User[0] != null)
                {
                    if ((!Settings.ExtendedTags && pimsCRDDISTLTable.Columns[crdCutsColumn.User[0]] == null)
                     || (Settings.ExtendedTags && pimsCRDDISTLTable.Columns[crdCutsColumn.User[0] + ":" + crdCutsColumn.User[1]] == null))
                    {
                        PimsMessage pimsMessage = new PimsMessage("IDS_W013", new string[] { pimsCRDCUTSTable.TableName, pimsCRDDISTLTable.TableName }, "", "", new string[] { crdCutsColumn.Name });
                        PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                    }
                }
            }
            /* Make sure that all Assays have values */
            PimsTable pimsASSAYLIBTable = ASSAYLIB;
            // With no ASSAYLIB, a single ASSAYS row is created holding 1 in a column per crude
            // unit, so every unit reads the ASSAYS table in the loop below.
            if (!HaveTable("ASSAYLIB"))
            {
                PimsTableRow pimsASSAYSRow = pimsASSAYLIBTable.AddRow("ASSAYS");
                foreach (PimsTableColumn tableColumn in pimsCRDDISTLTable.Columns)
                {
                    PimsTableColumn dummyColumn = pimsASSAYLIBTable.AddColumn(tableColumn.Name);
                    pimsASSAYSRow[dummyColumn] = 1;
                }
            }
            foreach (PimsTableColumn bldColumn in pimsCRDDISTLTable.Columns)
            {
                // Compute ATM or VAC Crude blend Names
                string sBldName = bldColumn.Name;
                ArrayList arrayListATM = new ArrayList();
                ArrayList arrayListVAC = new ArrayList();

                // Only an ASSAYLIB column with this unit's name counts; a unit without one gets no
                // ATM or VAC rows.
                PimsTableColumn ASSAYSColumn = pimsASSAYLIBTable.Columns[sBldName];
                if (ASSAYSColumn != null)
                {
                    /* Go through each ASSAYTABLE to find the crudes in it */
                    foreach (PimsTableRow ASSAYSRow in pimsASSAYLIBTable.Rows)
                    {
                        // Each nonempty cell picks an assay table by its row name. In that table,
                        // each row with elements and a UATM or UVAC key adds its second field as a
                        // crude name, and each name is kept once per list.
                        if (ASSAYSRow[ASSAYSColumn] != 1e+30)
                        {
                            /* Get ASSAY table */
                            PimsTable pimsASSAYTable = GetTable(ASSAYSRow.Name);

                            /* If ASSAY table exist, make list of crudes */
                            if (pimsASSAYTable != null)
                                foreach (PimsTableRow pimsASSAYRow in pimsASSAYTable.Rows)
                                    if (pimsASSAYRow.ElemCount != 0)
                                        if (pimsASSAYRow.SystemKey.Value == "UATM")
                                        {
                                            if (!(arrayListATM.Contains(pimsASSAYRow.Field[1])))
                                                arrayListATM.Add(pimsASSAYRow.Field[1]);
                                        }
                                        else if (pimsASSAYRow.SystemKey.Value == "UVAC")
                                            if (!(arrayListVAC.Contains(pimsASSAYRow.Field[1])))
                                                arrayListVAC.Add(pimsASSAYRow.Field[1]);
                        }
                    }

                    /* Pass 1 - Create the rows and zero-out */
                    foreach (string sCrdName in arrayListATM)
                    {
                        // Adds an ATM row for each crude found for this unit, and puts 0 in this
                        // unit's cell only where the cell is still empty, so an existing value is
                        // kept.
                        string sBldRowName = nameConcat("ATM", sCrdName);
                        PimsTableRow pimsBldRow = pimsCRDDISTLTable.AddRow(sBldRowName);
                        if (pimsBldRow[bldColumn] == 1e+30)
                            pimsBldRow[bldColumn] = 0;
                    }

                    // Same as the ATM pass, for VAC rows.
                    foreach (string sCrdName in arrayListVAC)
                    {
                        string sBldRowName = nameConcat("VAC", sCrdName);
                        PimsTableRow pimsBldRow = pimsCRDDISTLTable.AddRow(sBldRowName);
                        if (pimsBldRow[bldColumn] == 1e+30)
                            pimsBldRow[bldColumn] = 0;
                    }
                }
            }


            /* Store the CrudeTags, and their values */
            foreach (PimsTableColumn bldColumn in pimsCRDDISTLTable.Columns)
            {
                // Each CRDDISTL column becomes a crude unit tag object, and each of its nonempty
                // cells is handled according to its row's system key.
                PimsCrudeUnit bldUnitTagListItem = m_Tags.AddCrudeUnit(bldColumn.Name);
                foreach (PimsTableRow bldRow in pimsCRDDISTLTable.Rows)
                {
                    double Value = bldRow[bldColumn];
                    if (Value != 1e+30)
                    {
                        if (bldRow.SystemKey.Value == "EST")
                        {
                            // EST rows are crude charges. The crude must be a known material or be
                            // listed in disableTagList; otherwise IDS_W696 is raised and nothing
                            // is stored.
                            if (m_Tags.MaterialHash.ContainsKey(bldRow.Field[1]) || disableTagList.Contains(bldRow.Field[1]))
                            {
                                PimsCrudeUnitTagValue CrudeCharge = new PimsCrudeUnitTagValue(bldRow.Field[1]);
                                CrudeCharge.TagValue = Value;
                                bldUnitTagListItem.CrudeCharges.Add(CrudeCharge);
                            }
                            else
                            {
                                // Error Message - The crude doesn't exist
                                PimsMessage pimsMessage = new PimsMessage("IDS_W696", new string[] { pimsCRDDISTLTable.TableName }, "", "", new string[] { bldRow.Name, bldRow.Field[1] });
                                PimsSession.Singleton.PimsMessages.Add(pimsMessage);

                            }

                        }
                        else
                            if (bldRow.SystemKey.Value == "ATMTWR")
                        {
                            // Tower numbers are truncated to int and kept only in 1..50; for
                            // example, 2.7 becomes 2, while 0 or 51 is dropped without a message.
                            int intVal = (int)Value;
                            if (intVal >= 1 && intVal <= 50)
                                bldUnitTagListItem.AtmosTowerNumber = intVal;
                        }
                        else
                                if (bldRow.SystemKey.Value == "ATM")
                        {
                            // ATM utility rows need a utility found in UtilityHash; an unknown one
                            // raises IDS_W130 and is not stored.
                            if (m_Tags.UtilityHash.ContainsKey(bldRow.Field[1]))
                            {
                                PimsCrudeUnitTagValue AtmosUtilityAdd = new PimsCrudeUnitTagValue(bldRow.Field[1]);
                                AtmosUtilityAdd.TagValue = Value;
                                bldUnitTagListItem.AtmosUtilities.Add(AtmosUtilityAdd);
                            }
                            else
                            {
                                // Error Message - The utility "has not been defined in table {0}.
                                PimsMessage pimsMessage = new PimsMessage("IDS_W130", new string[] { pimsCRDDISTLTable.TableName }, bldRow.Name, bldColumn.Name, new string[] { bldRow.Field[1], nameConcat("S", bldColumn.Name), pimsCRDDISTLTable.TableName });
                                PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                            }
                        }
                        else
                                    if (bldRow.SystemKey.Value == "VACTWR")
                        {
                            // Same 1..50 rule as ATMTWR, for the vacuum tower.
                            int intVal = (int)Value;
                            if (intVal >= 1 && intVal <= 50)
                                bldUnitTagListItem.VacTowerNumber = intVal;
                        }
                        else
                                        if (bldRow.SystemKey.Value == "VAC")
                        {
                            // VAC utilities follow the same rule as ATM utilities.
                            if (m_Tags.UtilityHash.ContainsKey(bldRow.Field[1]))
                            {
                                PimsCrudeUnitTagValue VacUtilityAdd = new PimsCrudeUnitTagValue(bldRow.Field[1]);
                                VacUtilityAdd.TagValue = Value;
                                bldUnitTagListItem.VacUtilities.Add(VacUtilityAdd);
                            }
                            else
                            {
                                // Error Message - The utility "has not been defined in table {0}.
                                PimsMessage pimsMessage = new PimsMessage("IDS_W130", new string[] { pimsCRDDISTLTable.TableName }, bldRow.Name, bldColumn.Name, new string[] { nameConcat("S", bldRow.Field[1]), bldColumn.Name, pimsCRDDISTLTable.TableName });
                                PimsSession.Singleton.PimsMessages.Add(pimsMessage);

                            }
                        }
                        else
                                            if (bldRow.SystemKey.Value == "REPORT")
                        {
                            // REPORT keeps only values in 0..3 after truncation.
                            int intVal = (int)Value;
                            if (intVal >= 0 && intVal <= 3)
                                bldUnitTagListItem.ReportValue = intVal;
                        }
                    }
                }
            }

            /* Validate, and fill cut information */
            PimsTableColumn TypeColumn = pimsCRDCUTSTable.Columns["TYPE"];

            // For each unit, builds its cut list from the CRDCUTS rows in table order and then
            // validates it. nEDSCount counts type 2 cuts, nReducedCount counts type 3 cuts, and
            // nLastITN holds the highest type in 0..3 seen so far, for the order check.
            foreach (PimsCrudeUnit pimsCrudeUnit in m_Tags.CrudeUnitTagList)
            {
                int nEDSCount = 0, nReducedCount = 0, nLastITN = 0;
                bool bCutsInOrder = true;
                String sCrdName = pimsCrudeUnit.Name;
                // The unit's own TYPE column, whose name is built from TYPE and the unit name,
                // wins; the shared TYPE column is the fallback for each row where that column is
                // missing or empty.
                String sCrdTypeCol = nameConcat("TYPE", sCrdName);
                PimsTableColumn crdTypeCol = pimsCRDCUTSTable.Columns[sCrdTypeCol];
                PimsTableColumn crdPoolCol = pimsCRDPOOLSTable.Columns[sCrdName];

                foreach (PimsTableRow crdRow in pimsCRDCUTSTable.Rows)
                {
                    PimsTableRow crdPoolRow = pimsCRDPOOLSTable.Rows[crdRow.Name];
                    double crdPoolValue = 1e+30;
                    double crdValue = 1e+30;
                    int iCrudePool = 1;

                    if (crdTypeCol != null)
                        crdValue = crdRow[crdTypeCol];
                    if (crdValue == 1e+30 && TypeColumn != null)
                        crdValue = crdRow[TypeColumn];
                    if (crdPoolRow != null && crdPoolCol != null)
                    {
                        crdPoolValue = crdPoolRow[crdPoolCol];
                        // A pool value of 0 counts as empty.
                        if (crdPoolValue == 0)
                            crdPoolValue = 1e+30;
                    }
                    // A row becomes a cut for this unit only when it has both a type and a nonzero
                    // pool value, so a missing pool column or pool row leaves the row out without
                    // a message.
                    if (crdValue != 1e+30 && crdPoolValue != 1e+30)
                    {

                        int crdValueInt = (int)crdValue;
                        PimsCrudeCut pimsCrudeCut;
                        // Accepted types are 0..5, -5 and 9, checked after truncation, so 2.9
                        // counts as 2. Any other type raises IDS_E115_2 and the row is skipped, so
                        // it takes no part in the order or pool checks.
                        if ((crdValueInt >= 0 && crdValueInt <= 5) || (crdValueInt == -5 || (crdValueInt == 9)))
                        {
                            pimsCrudeCut = new PimsCrudeCut(crdRow.Name);
                            pimsCrudeCut.CutType = crdValueInt;
                            pimsCrudeCut.Description = crdRow.Text;
                            pimsCrudeUnit.CrudeCuts.Add(pimsCrudeCut);
                            if (crdValueInt == 2)
                                nEDSCount++;
                            if (crdValueInt == 3)
                                nReducedCount++;
                        }
                        else
                        {
                            PimsMessage pimsMessage = new PimsMessage("IDS_E115_2", new string[] { pimsCRDCUTSTable.TableName }, crdRow.Name, "", new string[] { crdValueInt.ToString(), crdRow.Name, sCrdName });
                            PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                            continue;
                        }

                        // Types 0..3 must not decrease down the list: 1,1,2,3 passes, but 1,3,2
                        // sets bCutsInOrder false. Types 4, 5, -5 and 9 are left out of this
                        // check.
                        if (crdValueInt >= 0 && crdValueInt <= 3)
                        {
                            if (crdValueInt >= nLastITN)
                            {
                                /* Cuts in same order, so far */
                                nLastITN = crdValueInt;
                            }
                            else
                            {
                                /* Not in order */
                                bCutsInOrder = false;
                            }
                        }
                            

                        // Pool numbers must lie in 1..36 after truncation. An out-of-range value
                        // raises IDS_E127 and leaves PoolNumber unset, but the cut stays in the
                        // list.
                        if (crdPoolRow != null && crdPoolCol != null)
                        {
                            crdPoolValue = crdPoolRow[crdPoolCol];
                            if (crdPoolValue == 0)
                                crdPoolValue = 1e+30;
                            if (crdPoolValue != 1e+30)
                            {
                                iCrudePool = (int)crdPoolValue;
                                if (iCrudePool < 1 || iCrudePool > 36)
                                {
                                    PimsMessage pimsMessage = new PimsMessage("IDS_E127", new string[] { pimsCRDPOOLSTable.TableName }, crdPoolRow.Name, crdPoolCol.Name, new string[] { iCrudePool.ToString(), crdPoolRow.Name, sCrdName, pimsCRDPOOLSTable.TableName });
                                    PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                                }
                                else
                                    pimsCrudeCut.PoolNumber = iCrudePool;
                            }
                        }

                    }
                }

                /* Validate the cuts */
                int kCut;
                PimsCrudeCut crudeCutJ = null;
                PimsCrudeCut crudeCutK = null;
                // A type 4 cut needs an ordinary neighbour on each side, ignoring 5 and -5 cuts:
                // either 1 above with 1, 2 or 3 below, or 3 above with 3 below. With 3 above, the
                // cut is retyped to 34 whether or not the check passes. Because this happens
                // inside the loop, a later type 4 cut that finds it as its upper neighbour sees 34
                // and fails. Example: 3,4,3 turns the 4 into 34 and passes, while 2,4,3 raises
                // IDS_E285.
                foreach (PimsCrudeCut pimsCrudeCut in pimsCrudeUnit.CrudeCuts)
                {
                    kCut = pimsCrudeUnit.CrudeCuts.IndexOf(pimsCrudeCut);
                    int CutTypeAbove, CutTypeBelow;
                    if (pimsCrudeCut.CutType == 4)
                    {
                        bool goodCut = false;

                        int kExtCutAbove = findCutAboveIgnore5up5down(kCut, pimsCrudeUnit);
                        int kExtCutBelow = findCutBelowIgnore5up5down(kCut, pimsCrudeUnit);
                        if (kExtCutAbove != kCut && kExtCutBelow != kCut)
                        {
                            crudeCutJ = (PimsCrudeCut)pimsCrudeUnit.CrudeCuts[kExtCutAbove];
                            crudeCutK = (PimsCrudeCut)pimsCrudeUnit.CrudeCuts[kExtCutBelow];

                            CutTypeBelow = crudeCutK.CutType;
                            CutTypeAbove = crudeCutJ.CutType;

                            if (CutTypeAbove == 1)
                            {
                                if (CutTypeBelow == 1 || CutTypeBelow == 2 || CutTypeBelow == 3)
                                    goodCut = true;
                            }
                            else if (CutTypeAbove == 3)
                            {
                                if (CutTypeBelow == 3)
                                    goodCut = true;
                                pimsCrudeCut.CutType = 34;
                            }
                        }
                        if (!goodCut)
                        {
                            PimsMessage pimsMessage = new PimsMessage("IDS_E285", new string[] { pimsCRDCUTSTable.TableName }, "", "", new string[] { pimsCrudeCut.Name, sCrdName });
                            PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                        }
                    }
                }

                // A 5 cut checks the nearest cut above it and a -5 cut the nearest cut below it;
                // that neighbour must be of type 4, 1, 34 or 3. The helper used for 5 skips other
                // 5 cuts but not -5 cuts, so in the types 1,-5,5 the 5 cut meets the -5 and fails.
                // With no neighbour, adjacentCutType stays -1 and the cut fails too.
                foreach (PimsCrudeCut pimsCrudeCut in pimsCrudeUnit.CrudeCuts)
                {
                    if (pimsCrudeCut.CutType == 5 || pimsCrudeCut.CutType == -5)
                    {
                        kCut = pimsCrudeUnit.CrudeCuts.IndexOf(pimsCrudeCut);
                        bool goodCut = true;
                        int kItnCutAbove = findCutAbove(kCut, pimsCrudeUnit);
                        int kItnCutBelow = findCutBelow(kCut, pimsCrudeUnit);
                        PimsCrudeCut adjacentCut;
                        int adjacentCutType = -1;

                        if (pimsCrudeCut.CutType == 5 && kCut != kItnCutAbove)
                        {
                            adjacentCut = (PimsCrudeCut)pimsCrudeUnit.CrudeCuts[kItnCutAbove];
                            adjacentCutType = adjacentCut.CutType;
                        }
                        else if (pimsCrudeCut.CutType == -5 && kCut != kItnCutBelow)
                        {
                            adjacentCut = (PimsCrudeCut)pimsCrudeUnit.CrudeCuts[kItnCutBelow];
                            adjacentCutType = adjacentCut.CutType;
                        }
                        else
                        {
                            goodCut = false;
                        } // there is no valid ITN above

                        if (adjacentCutType != 4 && adjacentCutType != 1 && adjacentCutType != 34 && adjacentCutType != 3)
                        {
                            goodCut = false;
                        } // ITN above has to be ITN, Chopped ITN, dry or wet cemetery

  
                        if (!goodCut)
                        {
                            // Bad Cut
                            PimsMessage pimsMessage = new PimsMessage("IDS_E285", new string[] { pimsCRDCUTSTable.TableName }, "", "", new string[] { pimsCrudeCut.Name, sCrdName });
                            PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                        }
                    }
                }

                /* Done going through CrudeUnits */
                if (nEDSCount == 1)
                {
                    if (!m_Settings.RECURSE)
                    {
                        PimsMessage pimsMessage = new PimsMessage("IDS_E010", new string[] { pimsCRDCUTSTable.TableName }, "", "", new string[] { });
                        PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                    }
                    if (nReducedCount == 0)
                    {
                        PimsMessage pimsMessage = new PimsMessage("IDS_E045", new string[] { pimsCRDCUTSTable.TableName }, "", "", new string[] { sCrdName });
                        PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                    }
                }
                else
                    if (nEDSCount > 1)
                {
                    PimsMessage pimsMessage = new PimsMessage("IDS_E195", new string[] { pimsCRDCUTSTable.TableName }, "", "", new string[] { sCrdName });
                    PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                }
                if (!bCutsInOrder)
                {
                    PimsMessage pimsMessage = new PimsMessage("IDS_E200", new string[] { pimsCRDCUTSTable.TableName }, "", "", new string[] { sCrdName });
                    PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                }
                // Loop through SWING table and report swing entries on 5 and -5 cuts.
                PimsTableColumn pimsSWINGCrdColumn = pimsSWINGTable.Columns[pimsCrudeUnit.Name];

                // A SWING entry whose second field names one of this unit's 5 or -5 cuts raises
                // IDS_E495. This runs before the unit's own SWING rows are added further down.
                if (pimsSWINGCrdColumn != null)
                {
                    foreach (PimsCrudeCut pimsCrudeCut in pimsCrudeUnit.CrudeCuts)
                        if (pimsCrudeCut.CutType == 5 || pimsCrudeCut.CutType == -5)
                        {
                            foreach (PimsTableRow swRow in pimsSWINGTable.Rows)
                                if (swRow[pimsSWINGCrdColumn] != 1e+30)
                                {
                                    if (swRow.Field[1] == pimsCrudeCut.Name)
                                    {
                                        PimsMessage pimsMessage = new PimsMessage("IDS_E495", new string[] { }, "", "", new string[] { "5", pimsCrudeCut.Name, pimsSWINGCrdColumn.Name });
                                        PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                                    }
                                }
                        }
                }

                // Make sure Vacuum Tower Number is defined
                if (nReducedCount > 0 && pimsCrudeUnit.VacTowerNumber == -1)
                {
                    PimsMessage pimsMessage = new PimsMessage("IDS_E150", new string[] { }, "", "", new string[] { pimsCrudeUnit.Name });
                    PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                }
                // Validate cut crossovers.
                // If SWING table exists, check for valid matchup of svalue of ITN cut

                if (HaveTable("SWING"))
                {
                    // Each nonempty SWING cell for this unit pairs the cut named in the first
                    // field, taken as below, with the cut named in the second field, taken as
                    // above. Their types are looked up by name in the unit's cut list.
                    pimsSWINGCrdColumn = pimsSWINGTable.Columns[sCrdName];
                    if (pimsSWINGCrdColumn != null)
                    {
                        foreach (PimsTableRow swRow in pimsSWINGTable.Rows)
                        {
                            if (swRow[pimsSWINGCrdColumn] != 1e+30)
                            {
                                string sCutBelow = swRow.Field[0];
                                string sCutAbove = swRow.Field[1];

                                int nCutTypeBelow = -1;
                                int nCutTypeAbove = -1;

                                foreach (PimsCrudeCut pimsCrudeCut in pimsCrudeUnit.CrudeCuts)
                                {
                                    if (pimsCrudeCut.Name == sCutBelow)
                                        nCutTypeBelow = pimsCrudeCut.CutType;
                                    if (pimsCrudeCut.Name == sCutAbove)
                                        nCutTypeAbove = pimsCrudeCut.CutType;
                                }


                                bool goodSwing = false;
                                // A name that is not a cut of this unit leaves its type at -1, and
                                // the pair is accepted without further checks.
                                if (nCutTypeBelow == -1 || nCutTypeAbove == -1)
                                    goodSwing = true;

                                // Allowed pairs, below to above, are 1 to 1, 3 or 4; 3 to 3, 4 or
                                // 34; 34 to 3 or 4; 4 to 1 or 3; and anything to 34. For example,
                                // 2 below with 1 above matches none and raises IDS_E340. 5 and -5
                                // cuts still carry their types here, so a pair using them fails
                                // unless the other side is 34 or unknown.
                                if (nCutTypeBelow == 1)
                                {
                                    switch (nCutTypeAbove)
                                    {
                                        case 1:
                                        case 3:
                                        case 4:
                                            goodSwing = true;
                                            break;
                                    }
                                    // end case
                                } // end if

                                if (nCutTypeBelow == 3)
                                {
                                    if (nCutTypeAbove == 3 || nCutTypeAbove == 4 || nCutTypeAbove == 34)
                                        goodSwing = true;
                                } // end if

                                if (nCutTypeBelow == 34)
                                {
                                    if (nCutTypeAbove == 3 || nCutTypeAbove == 4)
                                        goodSwing = true;
                                } // end if

                                if (nCutTypeBelow == 4)
                                    switch (nCutTypeAbove)
                                    {
                                        case 1:
                                        case 3:
                                            goodSwing = true;
                                            break;
                                    } // end case

                                if (nCutTypeAbove == 34)
                                    goodSwing = true;
                                if (!goodSwing)
                                {
                                    PimsMessage pimsMessage = new PimsMessage("IDS_E340", new string[] { }, "", "", new string[] { $"{sCutBelow} to ", sCutAbove });
                                    PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                                }
                            }
                        }
                    }
                }

                foreach (PimsCrudeCut pimsCrudeCut in pimsCrudeUnit.CrudeCuts)
                {
                    PimsCrudeCut goodCrudeCut = null;
                    if (pimsCrudeCut.CutType == 5 || pimsCrudeCut.CutType == -5)
                    {
                        kCut = pimsCrudeUnit.CrudeCuts.IndexOf(pimsCrudeCut);
                        // kCut's 5 cut searches upward and a -5 cut downward for the nearest cut
                        // of type 1, 3, 4 or 9. Type 34 is not in that list, so a type 4 cut
                        // retyped to 34 is passed over. kItnCut stays -1 when nothing matches.
                        long kItnCut = -1;
                        if (pimsCrudeCut.CutType == 5)
                        {
                            for (int k = kCut - 1; k >= 0; k--)
                            {
                                goodCrudeCut = (PimsCrudeCut)pimsCrudeUnit.CrudeCuts[k];
                                if (goodCrudeCut.CutType == 1 || goodCrudeCut.CutType == 3 || goodCrudeCut.CutType == 4 || goodCrudeCut.CutType == 9)
                                {
                                    kItnCut = k;
                                    break;
                                }
                            }
                        }
                        else if (pimsCrudeCut.CutType == -5)
                        {
                            for (int k = kCut + 1; k < pimsCrudeUnit.CrudeCuts.Count; k++)
                            {
                                goodCrudeCut = (PimsCrudeCut)pimsCrudeUnit.CrudeCuts[k];
                                if (goodCrudeCut.CutType == 1 || goodCrudeCut.CutType == 3 || goodCrudeCut.CutType == 4 || goodCrudeCut.CutType == 9)
                                {
                                    kItnCut = k;
                                    break;
                                }
                            }
                        }

                        // Check to ensure that there really is an Initial Cut
                        if (kItnCut == -1)
                        {
                            // No matching cut in the search direction raises IDS_E141, and no
                            // SWING row is added.
                            PimsMessage pimsMessage = new PimsMessage("IDS_E141", new string[] { pimsCRDCUTSTable.TableName }, "", "", new string[] { pimsCrudeCut.Name, sCrdName });
                            PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                        }
                        else
                        {
                            // Add an entry to the SWING table for the 5 cut and the cut that it crosses over.
                            string sSWINGTableRowName = nameConcat(pimsCrudeCut.Name, goodCrudeCut.Name);
                            // On a match, a SWING row is named from the 5 cut and the cut found
                            // and gets 1 in this unit's column, and IDS_W761 reports the addition.
                            PimsMessage pimsMessage = new PimsMessage("IDS_W761", new string[] { pimsCRDCUTSTable.TableName }, "", "", new string[] { sSWINGTableRowName, sCrdName });

                            PimsSession.Singleton.PimsMessages.Add(pimsMessage);

                            pimsSWINGTable.AddRow(sSWINGTableRowName);
                            pimsSWINGTable[sSWINGTableRowName, sCrdName] = 1;
                        }
                    }
                }
                // As the last step for the unit, 5 and -5 cuts become -1, so all four find helpers
                // skip them from here on.
                foreach (PimsCrudeCut pimsCrudeCut in pimsCrudeUnit.CrudeCuts)
                {
                    if (pimsCrudeCut.CutType == 5 || pimsCrudeCut.CutType == -5)
                    {
                        pimsCrudeCut.CutType = -1;
                    }
                }
            }
        }   
    }
}
