/*
 * Derives a lower and upper bound for each recursed pool quality and records them per period on
 * recursion objects. The method first seeds a scratch submodel named POOLTEMP from PGUESS. It then
 * scans every enabled submodel table and ROWS for type 32 rows that feed those pools, storing each
 * contributor's bound scaled by its balance coefficient, or a marker value. BLNMIX, BLNXXX, PINV
 * and PCALC add more contributors. A repeated pass folds contributor values into a QMIN/QMAX
 * range, resolving pools that depend on other pools once those pools' ranges are known. The ranges
 * are optionally narrowed by PROPRNG, copied into a POOLPROP table with spec limits, and widened
 * by tolerance into lower, upper and initial values.
 */
using System;
using System.Collections;
using System.ServiceModel;
using System.Collections.Generic;
using System.Linq;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Tag List for PIMS Model
    /// </summary>
    public partial class PimsModel : PimsGlobalObject
    {

        /// <summary>
        /// Shares state with the rest of the class through three lists: it reads m_1crude_1pool_Cut
        /// and m_1crude_1pool and appends to m_1crude_1pool_Rprp. POOLTEMP must be complete, with
        /// every pass finished, before POOLPROP and the recursion bounds are derived from it.
        /// Throughout the method 1.0E+30 in a table cell is tested as "no value".
        /// </summary>
        public void BldTightBounds()
        {
            string rowName;
            string colName;
            double newSet;
            // Holds the PCALC coefficient found for a calculated contributor, so that the
            // contributor's range becomes coefficient times the source range plus an offset.
            double oldSet = 0.0;
            // Slack used when comparing the derived minimum and maximum against the quality's spec
            // limits, so values that differ only by rounding raise neither IDS_W700 nor IDS_W701.
            const double C_TOL = 0.0000001;
            // Marker stored in a contributor cell when BLNXXX has a base value but some period
            // entry differs from it. The range pass then folds in the base value and every period
            // value instead of one number. It has to stay distinct from the 999, 998 and -777
            // markers.
            const double C_WRONG = 999.12345;
            PimsTable bounds = BOUNDS;
            PimsTable pguess = PGUESS;
            PimsTable pcalc = PCALC;
            PimsTable pcalcb = PCALCB;
            PimsTable pinv = PINV;
            PimsTable buy = BUY;
            PimsTable cutbound = NCRDCUTS;
            PimsTable blnxxxTable = GetTable("BLNXXX");
            PimsTable blnmixTable = BLNMIX;
            PimsTable proprngTable = PROPRNG;
            PimsTable wspecsTable = WSPECS;
            PimsTable nonlinTable = NONLIN;
            // Keyed by quality name, these two maps hold the lowest derived minimum below the spec
            // minimum and the highest derived maximum above the spec maximum. They are filled only
            // when tight bounds are off and are passed to UpdateQualityBounds at the end.
            Dictionary<string, double> narrowQualMinMap = new Dictionary<string, double>();
            Dictionary<string, double> narrowQualMaxMap = new Dictionary<string, double>();
            // POOLTEMP has one R<quality><pool> row per PGUESS value and one RBAL<pool> row per
            // pool. PGUESS, QMIN, QMAX and COUNT are the fixed columns, and a further column is
            // added for each contributor found later.
            PimsTableSubmodel submodel = new PimsTableSubmodel(this, "POOLTEMP");
            // The scan of submodel tables below skips any submodel flagged disabled.
            submodel.IsDisabled = true;
            submodel.AddColumn("PGUESS");
            submodel.AddColumn("QMIN");
            submodel.AddColumn("QMAX");
            submodel.AddColumn("COUNT");
            // Pools whose PGUESS value is later folded into their derived range.
            ArrayList negativePOOL = new ArrayList();
            // A PINV row is tested first and wins, so only materials without one reach the BUY
            // test. Example: a non-blend material absent from BUY whose alternate tag X has a BUY
            // row adds X, not itself.
            foreach (PimsTableRow pard in pguess.Rows)
            {
                if (null != pinv && HaveTable(pinv.TableName) && null != pinv.Rows[pard.Material])
                {
                    negativePOOL.Add(pard.Material);
                    continue;
                }
                // Materials unknown to the tag list, and blend materials, are never added through
                // BUY.
                PimsMaterial pim1 = m_Tags.Materials(pard.Material);
                if (null != pim1 && false == pim1.IsBlend
                    && HaveTable(buy.TableName))
                {
                    if (null != buy.Rows[pard.Material])
                    {
                        negativePOOL.Add(pard.Material);
                        continue;
                    }
                    else
                    {
                        foreach (string altTag in pim1.AltTagList)
                        {
                            if (null != buy.Rows[altTag])
                            {
                                negativePOOL.Add(altTag);
                            }
                        }
                    }
                }
            }
            // Only PGUESS rows whose parsed name has no second field produce POOLTEMP rows.
            foreach (PimsTableRow pard in pguess.Rows)
            {
                if (null != pard.Field[1])
                {
                    continue;
                }
                // isRBALMade creates exactly one RBAL<pool> row per pool, just before its first
                // quality row. A PGUESS row with no entries creates no rows at all.
                bool isRBALMade = false;
                foreach (PimsTableColumn pic in pard.SparseColumnEntries)
                {
                    if (false == isRBALMade)
                    {
                        isRBALMade = true;
                        rowName = nameConcat("RBAL", pard.Name);
                        submodel.AddRow(rowName);
                    }
                    rowName = nameConcat("R", pic.Name, pard.Name);
                    submodel.AddRow(rowName);
                    // Seeds the guess for this quality. It is used later for negativePOOL
                    // widening, for the POOLPROP PGUESS and to choose PguessInitial999.
                    submodel[rowName, "PGUESS"] = pard[pic];
                }
            }
            PimsTableRow targetrow = null;
            PimsTableRow targetrowbal = null;
            PimsTableRow overrowbal = null;
            PimsTableColumn contributorColumn = null;

            // Tables scanned for contributors: every submodel table name first, then ROWS last.
            ArrayList bldtables = new ArrayList();

            foreach (PimsTableSubmodel subm in Submodels)
            {
                bldtables.Add(subm.TableName);
            }
            bldtables.Add("ROWS");
            foreach (string tableName in bldtables)
            {
                // Stays true for ROWS. A submodel that is not a crude submodel sets it to false,
                // which enables the IDS_W037 balance comparisons further down.
                var iscrudesubmodel = true;
                var thistable = GetTable(tableName);
                if (null != thistable)
                {
                    if (tableName != "ROWS")
                    {
                        // For submodels, the submodel object replaces the plain table so that
                        // IsDisabled and IsCrudeSubmodel can be read. Disabled submodels
                        // contribute nothing.
                        var thissubmodel = GetSubmodelTable(tableName);
                        if (true == thissubmodel.IsDisabled)
                            continue;
                        if (false == thissubmodel.IsCrudeSubmodel)
                            iscrudesubmodel = false;
                        thistable = thissubmodel;
                    }
                    // A table with no columns is skipped completely, including its message checks.
                    int colcount = thistable.Columns.ColumnList.Count;
                    if (0 != colcount)
                    {
                        // ffflag and cutflag are indexed by column position. The row loop below
                        // therefore walks the columns in the same order with its own counter
                        // restarted from -1.
                        bool[] ffflag = new bool[colcount];
                        bool[] cutflag = new bool[colcount];
                        int colnum = -1;
                        foreach (PimsTableColumn pic in thistable.Columns)
                        {
                            colnum++;
                            ffflag[colnum] = false;
                            cutflag[colnum] = false;
                            if (tableName != "ROWS")
                            {
                                // Submodel columns are qualified with the table name before the
                                // free-column test. ROWS columns are used bare and are never
                                // flagged free.
                                colName = nameConcat(thistable.TableName, pic.Name);
                                if (IsFreeColumn(colName))
                                    ffflag[colnum] = true; 
                            }
                            else
                            {
                                colName = pic.Name;
                            }
                            // A column is flagged when NCRDCUTS has a row for it. Without extended
                            // tags the first character of the name is dropped before the lookup,
                            // so a name ABCD is looked up as BCD.
                            if (HaveTable(cutbound.TableName))
                            {
                                string colName2;
                                if (true == m_Settings.ExtendedTags)
                                {
                                    colName2 = colName;
                                }
                                else
                                {
                                    colName2 = colName.Substring(1);
                                }
                                cutflag[colnum] = cutbound.Rows[colName2] != null;
                            }
                        }

                        foreach (PimsTableRow selectedtableRow in thistable.Rows)
                        {
                            // Type 32 rows need both Field[1] (held in crude) and Field[2], the
                            // pool. They must also match a POOLTEMP row of the same name, so only
                            // pool/quality pairs seeded from PGUESS get contributors.
                            if (32 == selectedtableRow.RowTypeCode)  // cruderow
                            {
                                if (null == selectedtableRow.Field[1])
                                    continue;
                                if (null == selectedtableRow.Field[2])
                                    continue;
                                string crude = selectedtableRow.Field[1];
                                PimsTableColumn opidCol = null;
                                // opidCol is the PCALC column for Field[1]. When it exists, a
                                // contributor can be marked -998 if one of its calculated sources
                                // already has a POOLTEMP row.
                                if (HaveTable(pcalc.TableName))
                                {
                                    opidCol = pcalc.Columns[crude];
                                }
                                targetrow = submodel.Rows[selectedtableRow.Name];
                                if (null == targetrow)
                                    continue;
                                // targetrowbal is the POOLTEMP balance row for the pool, and
                                // overrowbal is the balance row of the same name in the scanned
                                // table. If overrowbal is absent, every coefficient below reads as
                                // 1.0E+30.
                                string balRowName = nameConcat("RBAL", selectedtableRow.Field[2]);
                                targetrowbal = submodel.Rows[balRowName];
                                overrowbal = thistable.Rows[balRowName];
                                // Restarts the column counter so that ffflag and cutflag line up
                                // with the columns again.
                                colnum = -1;
                                foreach (PimsTableColumn pic in thistable.Columns)
                                {
                                    colnum++;
                                    colName = nameConcat(thistable.TableName, pic.Name);
                                    double bound = selectedtableRow[pic];
                                    // for one crude one pool cut rows if they are missing then the RBAL is SKIP          
                                    // so don't make the connection
                                    bool cutoff = false;
                                    // Column names listed in m_1crude_1pool_Cut are qualified
                                    // names. Such a column goes on to the general contributor
                                    // handling even when it is the pool's own column.
                                    if (m_1crude_1pool_Cut.Contains(colName))
                                    {
                                        cutoff = true;
                                    }
                                    //if the row bal bound = the bound that we are doing a tight bound on
                                    if (pic.Name == selectedtableRow.Field[2])
                                    {
                                        // This is the pool's own column. Its qualified name
                                        // becomes the quality row's Text, and for columns not in
                                        // the cut list this iteration ends after the name is
                                        // recorded on the balance row.
                                        targetrow.Text = colName;
                                        double balbound = 1.0E+30;  
                                        if (null != overrowbal)
                                        {
                                            balbound = overrowbal[pic];
                                        }
                                        // -999 in the pool's own column raises IDS_W041 unless the
                                        // column is in the cut list.
                                        if (-999.0 == bound && false == cutoff)
                                        {
                                            PimsMessage mes = new PimsMessage(
                                                "IDS_W041",
                                                new string[1] {thistable.TableName},
                                                selectedtableRow.Name,
                                                pic.Name,
                                                new string[3]
                                                    {
                                                        selectedtableRow.Name,
                                                        pic.Name,
                                                        thistable.TableName
                                                    });
                                            PimsSession.Singleton.PimsMessages.Add(mes);
                                        }
                                        //if the pootable bal is set to 0 then no tight bounds can made 
                                        //on the pucrude so user has to suppy tigter bounds on tthe pucrude row
                                        if ((1.0E+30 == balbound || 0.0 >= balbound) && false == cutoff)
                                            continue;
                                        // The qualified name is appended to the balance row Text
                                        // only when the balance coefficient is present and
                                        // positive, and not when it equals the whole current Text.
                                        // Appending a second, different name lengthens the Text,
                                        // which the later length check reports.
                                        if (false == cutoff)
                                        {
                                            //check for min cut and max cut being equal
                                            if (targetrowbal.Text == colName)
                                                continue;
                                            targetrowbal.Text = targetrowbal.Text + colName;
                                            continue;
                                        }
                                    }
                                    // 999 in any other column also raises IDS_W041, but the value
                                    // is still processed.
                                    if (999.0 == bound)
                                    {
                                        PimsMessage mes = new PimsMessage(
                                            "IDS_W041",
                                            new string[1] {thistable.TableName},
                                            selectedtableRow.Name,
                                            pic.Name,
                                            new string[3]
                                                {selectedtableRow.Name, pic.Name, thistable.TableName});
                                        PimsSession.Singleton.PimsMessages.Add(mes);
                                    }
                                    // newSet is the scanned table's balance coefficient for this
                                    // column. When that coefficient is present and nonzero, an
                                    // empty bound is treated as 0 so the contributor is still
                                    // recorded.
                                    newSet = 1.0E+30;
                                    if (null != overrowbal)
                                    {
                                        newSet = overrowbal[pic];
                                    }
                                    if (1.0E+30 != newSet && 0.0 != newSet && 1.0E+30 == bound)
                                    {
                                        bound = 0.0;
                                    }
                                    // The bound is divided by the balance coefficient. Example:
                                    // bound 2.0 with coefficient -0.5 stores -4.0, and the
                                    // POOLTEMP balance row receives 0.5.
                                    if (1.0E+30 != bound)
                                    {
                                        if (0.0 != newSet)
                                        {
                                            bound = bound / newSet;
                                        }
                                        // The contributor column is added before the free and cut
                                        // tests so that the -777 marker has a cell. -777 later
                                        // makes the range pass give the row no range and makes
                                        // Part 2 store a negative COUNT.
                                        contributorColumn = submodel.AddColumn(colName);
                                        if (ffflag[colnum] || cutflag[colnum])
                                        {
                                            //this is a free or cut row so delete it
                                            targetrow[contributorColumn] = -777.0;
                                            continue;
                                        }
                                        // Only a negative balance coefficient carries the bound
                                        // forward. A missing, zero or positive coefficient
                                        // disables the row the same way as a free or cut column.
                                        if (1.0E+30 == newSet || 0.0 <= newSet)
                                        {
                                            targetrow[contributorColumn] = -777.0;
                                            continue;
                                        }
                                        // If the contributor itself has a POOLTEMP row for the
                                        // same quality, its range comes from that row later, so
                                        // -999 is stored instead of a number. The balance
                                        // coefficient is recorded in both cases.
                                        rowName = nameConcat("R", crude, pic.Name);
                                        if (null != submodel.Rows[rowName])
                                        {
                                            targetrow[contributorColumn] = -999.0; // create a WARNING 
                                            targetrowbal[contributorColumn] = -newSet;
                                        }
                                        else
                                        {
                                            targetrow[contributorColumn] = bound;
                                            targetrowbal[contributorColumn] = -newSet;
                                            // If any PCALC row for this contributor has an entry
                                            // in the quality's column and its calculated source
                                            // (Field[1]) has a POOLTEMP row, the marker switches
                                            // to -998. That marker is later resolved from the
                                            // source's range through PCALC and PCALCB.
                                            if (null != opidCol)
                                            {
                                                foreach (PimsTableRow pltr in pcalc.Rows)
                                                {
                                                    if (1.0E+30 == pltr[opidCol])
                                                        continue;
                                                    if (pltr.Field[0] != pic.Name)
                                                        continue;
                                                    rowName = nameConcat("R", crude, pltr.Field[1]);
                                                    if (null != submodel.Rows[rowName])
                                                    {
                                                        targetrow[contributorColumn] = -998.0;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // This is where we check for TBLBNDS calcs on crude rows
                        submodel.ParseRowColTags();
                        // For each type 33 row, any POOLTEMP row for its pool (Field[1]) that has
                        // no row of the same name in this table takes the first negative column of
                        // the type 33 row as a contributor column and raises IDS_W640. If no
                        // column is negative, nothing is reported.
                        foreach (PimsTableRow pard in thistable.Rows)
                        {
                            if (33 == pard.RowTypeCode)
                            {
                                foreach (PimsTableRow spard in submodel.Rows)
                                {
                                    if (spard.Field[2] != pard.Field[1])
                                        continue;
                                    if (null == thistable.Rows[spard.Name])
                                    {
                                        bool tobndsflag = false;
                                        foreach (PimsTableColumn pic in thistable.Columns)
                                        {
                                            if (pard[pic] < 0.0)
                                            {
                                                tobndsflag = true;
                                                colName = nameConcat(thistable.TableName, pic.Name);
                                                submodel.AddColumn(colName);
                                                break;
                                            }
                                        }
                                        if (tobndsflag)
                                        {
                                            PimsMessage mes = new PimsMessage(
                                                "IDS_W640",
                                                new string[1] {thistable.TableName},
                                                "",
                                                "",
                                                new string[2] {spard.Name, thistable.TableName});
                                            PimsSession.Singleton.PimsMessages.Add(mes);
                                        }
                                    }
                                }
                            }
                        }
                        // check for cut rows if submodel tight bound map does not already exist
                        foreach (PimsTableRow pard in thistable.Rows)
                        {
                            // This second pass over type 32 rows only raises messages. It needs
                            // the pool's balance row in this table.
                            if (32 != pard.RowTypeCode)
                                continue;
                            // we only do this on cut type rows
                            rowName = nameConcat("RBAL", pard.Field[2]);
                            overrowbal = thistable.Rows[rowName];
                            if (null == overrowbal)
                                continue;
                            // For SPG rows, each balance entry that is nonzero but has no matching
                            // value in the row raises IDS_W671.
                            if ((string)(pard.Quality) == "SPG")
                            {
                                foreach (PimsTableColumn pic in overrowbal.SparseColumnEntries)
                                {
                                    if (1.0E+30 == pard[pic] && 0.0 != overrowbal[pic])
                                    {
                                        PimsMessage mes = new PimsMessage(
                                            "IDS_W671",
                                            new string[1] { thistable.TableName },
                                            pard.Name,
                                            pic.Name,
                                            new string[3] { pard.Name, pic.Name, thistable.TableName });
                                        PimsSession.Singleton.PimsMessages.Add(mes);
                                    }
                                }
                            }
                            //if one crude input recursed assay exist in one pool only, 
                            //it will be displayed as a warning message in cutmap input which should be discarded and user should
                            //switch the crude input as a recursed or non-recursed assay instead.
                            foreach (PimsTableColumn pic in overrowbal.SparseColumnEntries)
                            {
                                var recursedMaterial = m_Tags.Materials(pic.Name);
                                // IDS_E259 is raised when a recursed material has a balance
                                // coefficient of exactly 1, the row has no value for it, and the
                                // column is the pool itself.
                                if (recursedMaterial != null && recursedMaterial.IsRecursed && 1 == overrowbal[pic])
                                {
                                    if (1.0E+30 == pard[pic] && pic.Name == pard.Field[2])
                                    {
                                        PimsMessage mes = new PimsMessage(
                                            "IDS_E259",
                                            new string[1] { thistable.TableName },
                                            pard.Name,
                                            pic.Name,
                                            new string[2] { (string)pard.Quality, pard.Field[2]});
                                        PimsSession.Singleton.PimsMessages.Add(mes);
                                    }
                                }
                            }
                        }
                        // check that cut row field[1] exist in the nonsparse tight bounds map.
                        // it only need in the one to one submodel
                        if (false == iscrudesubmodel)
                        {
                            // negativebal holds the names of balance rows already reported by the
                            // first comparison. Type 33 rows with those names are then skipped by
                            // the second comparison.
                            PimsTableRow targetrowcut = null;
                            ArrayList negativebal = new ArrayList();
                            // qvbl<--->vbal
                            foreach (PimsTableRow pardCut in thistable.Rows)
                            {
                                // Rows of type 42 or 45 are compared column by column with
                                // RBAL<Field[1]>. When either side is negative and the two differ
                                // by more than 0.0001, IDS_W037 is raised once for the row.
                                // Example: -1.0 against -0.98 differ by 0.02 and are reported.
                                if (42 == pardCut.RowTypeCode || 45 == pardCut.RowTypeCode)
                                {
                                    rowName = nameConcat("RBAL", pardCut.Field[1]);
                                    overrowbal = thistable.Rows[rowName];
                                    if (null == overrowbal)
                                        continue;
                                    foreach (PimsTableColumn pic in pardCut.SparseColumnEntries)
                                    {
                                        if (overrowbal[pic] < 0.0 || pardCut[pic] < 0.0)
                                        {
                                            if (Math.Abs(overrowbal[pic] - pardCut[pic]) > .0001)
                                            {
                                                PimsMessage mes = new PimsMessage(
                                                    "IDS_W037",
                                                    new string[0],
                                                    overrowbal.Name,
                                                    pic.Name,
                                                    new string[3]
                                                        {
                                                            thistable.TableName,
                                                            pardCut.Material,
                                                            pardCut.Name
                                                        });
                                                PimsSession.Singleton.PimsMessages.Add(mes);
                                                negativebal.Add(rowName);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            //qchvbal <-->vvbl/wvbl
                            foreach (PimsTableRow pard in thistable.Rows)
                            {
                                // Type 33 rows are compared the same way against VBAL<Field[1]>,
                                // or against WBAL<Field[1]> when no VBAL row exists. A row with
                                // neither is skipped.
                                if (33 == pard.RowTypeCode)
                                {
                                    if (negativebal.Contains(pard.Name))
                                        continue;
                                    rowName = nameConcat("VBAL", pard.Field[1]);
                                    targetrowcut = thistable.Rows[rowName];
                                    if (null == targetrowcut)
                                    {
                                        rowName = nameConcat("WBAL", pard.Field[1]);
                                        targetrowcut = thistable.Rows[rowName];
                                    }
                                    if (null == targetrowcut)
                                        continue;
                                    foreach (PimsTableColumn pic in pard.SparseColumnEntries)
                                    {
                                        if (targetrowcut[pic] < 0.0 || pard[pic] < 0.0)
                                        {
                                            if (Math.Abs(targetrowcut[pic] - pard[pic]) > .0001)
                                            {
                                                PimsMessage mes = new PimsMessage(
                                                    "IDS_W037",
                                                    new string[1] { thistable.TableName },
                                                    targetrowcut.Name,
                                                    pic.Name,
                                                    new string[3] 
                                                    {
                                                        thistable.TableName,
                                                        pard.Material,
                                                        targetrowcut.Name
                                                    });
                                                PimsSession.Singleton.PimsMessages.Add(mes);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // ParseRowColTags runs again now that every contributor row and column has been added,
            // before the loops below read the Field parts of rows and columns.
            submodel.ParseRowColTags();
            //get one crude one pool list
            parseCols(submodel);

            // Check Quality for length
            foreach (PimsTableRow pard in submodel.Rows)
            {
                // Checks the Text of each non-blend pool's balance row, which holds the appended
                // pool column names. Empty Text gives IDS_E257 unless the material is in
                // HybridQualMaterials. Without extended tags, Text longer than 7 characters gives
                // IDS_E258.
                if ("RBAL" != pard.Field[0])
                    continue;
                PimsMaterial pimatrl = m_Tags.Materials(pard.Field[1]);
                if (null != pimatrl && pimatrl.IsBlend)
                    continue;
                int qualLen = pard.Text.Length;
                if (0 == qualLen)
                {
                    if (HybridQualMaterials.Count == 0 || null == pimatrl || !HybridQualMaterials.Contains(pimatrl.Name))
                    {
                        PimsMessage mes = new PimsMessage("IDS_E257", new string[0], "", "", new string[1] { pard.Field[1] });
                        PimsSession.Singleton.PimsMessages.Add(mes);
                        continue;
                    }
                }
                if (false == Settings.ExtendedTags && qualLen > 7)
                {
                    PimsMessage mes = new PimsMessage("IDS_E258", new string[0], "", "", new string[1] { pard.Field[1] });
                    PimsSession.Singleton.PimsMessages.Add(mes);
                }
            }
            // Each pool found as a BLNMIX column gets Text QVBL<pool>, or QWBL<pool> for weight
            // qualities, and one B<pool><component> column per BLNMIX entry. The value is the
            // BLNXXX entry for that component and quality. A missing entry becomes -999 if the
            // component has its own POOLTEMP row, -998 if a PCALC source of it does, and 0
            // otherwise.
            if (true == (HaveTable(blnmixTable.TableName)))
            {
                foreach (PimsTableRow pard in submodel.Rows)
                {
                    if ("R" != pard.Field[0])
                        continue;
                    string qualName = pard.Field[1];
                    string poolName = pard.Field[2];
                    PimsTableColumn pic = blnmixTable.Columns[poolName];
                    if (null == pic)
                        continue;
                    PimsQuality quality = m_Tags.Qualities(qualName);
                    string balName = "QVBL";
                    if (quality.WeightQuality)
                        balName = "QWBL";
                    pard.Text = nameConcat(balName, poolName);
                    foreach (PimsTableRow mixrow in pic.SparseRowEntries)
                    {
                        string mixqual = mixrow.Name;
                        colName = nameConcat("B", poolName, mixqual);
                        contributorColumn = submodel.AddColumn(colName);
                        // BLNXXX was fetched by name and may be null. In that case every component
                        // counts as missing.
                        newSet = null != blnxxxTable ? blnxxxTable[mixqual, qualName] : 1.0E+30;
                        if (1.0E+30 == newSet)
                        {
                            rowName = nameConcat("R", qualName, mixqual);
                            if (null != submodel.Rows[rowName])
                            {
                                newSet = -999.0; // create a WARNING
                            }
                            else if (HaveTable(pcalc.TableName))
                            {
                                // check for calc and create warning if calc exist
                                PimsTableColumn opidCol = pcalc.Columns[qualName];
                                if (null != opidCol)
                                {
                                    foreach (PimsTableRow pltr in pcalc.Rows)
                                    {
                                        if (pltr.Field[0] != mixqual)
                                            continue;
                                        if (pltr[opidCol] != 1.0E+30)
                                        {
                                            rowName = nameConcat("R", qualName, pltr.Field[1]);
                                            if (null != submodel.Rows[rowName])
                                            {
                                                newSet = -998.0;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // A missing value that matched no marker becomes 0, and 0 is then folded
                        // into the range like any other value.
                        if (1.0E+30 == newSet)
                        {
                            newSet = 0.0;
                        }
                        pard[contributorColumn] = newSet;
                    }
                }
            }
            // A pool with a PINV row gets a PINV contributor for each quality. The value comes
            // from PINV, or from PGUESS for the pool when PINV has none, and the balance row gets
            // coefficient 1.0 in that column. Qualities with neither value are skipped.
            if (null != pinv && 0 < pinv.Columns.ColumnList.Count)
            {
                foreach (PimsTableRow pard in submodel.Rows)
                {
                    if ("R" != pard.Field[0])
                        continue;
                    string qualName = pard.Field[1];
                    string poolName = pard.Field[2];
                    PimsTableRow pic = pinv.Rows[poolName];
                    if (null == pic)
                        continue;
                    newSet = pic[qualName];
                    if (1.0E+30 == newSet)
                    {
                        newSet = pguess[poolName, qualName];
                    }
                    if (1.0E+30 == newSet)
                        continue;
                    contributorColumn = submodel.AddColumn("PINV");
                    pard[contributorColumn] = newSet;
                    rowName = nameConcat("RBAL", poolName);
                    targetrowbal = submodel.AddRow(rowName);
                    targetrowbal[contributorColumn] = 1.0;
                }
            }

            // Part 0 Complete
            // Part 1 Set up Tight Bounds
            submodel.ParseRowColTags();
            //get one crude one pool list
            parseCols(submodel);
            // Any contributor still holding 999 is replaced by the BLNXXX value for its source
            // (the column's Field[1]) and the quality, unless that pair is a transferred quality
            // or BLNXXX has no value.
            if (null != blnxxxTable)
            {
                foreach (PimsTableRow pard in submodel.Rows)
                {
                    if ("R" != pard.Field[0])
                        continue;
                    string qualName = pard.Field[1];
                    PimsTableColumn pic = blnxxxTable.Columns[qualName];
                    if (null == pic)
                        continue;
                    int colnum = 0;
                    foreach (PimsTableColumn selectedtableColumn in pard.SparseColumnEntries)
                    {
                        colnum = selectedtableColumn.Index;
                        // Columns at Index 4 or below are skipped. The four fixed columns were
                        // added to POOLTEMP first, and this keeps them out of the contributor
                        // scan.
                        if (4 >= colnum)
                            continue;
                        if (999.0 == pard[selectedtableColumn])
                        {
                            newSet = null != blnxxxTable ? blnxxxTable[selectedtableColumn.Field[1], pic.Name] : 1.0E+30;
                            if ((1.0E+30 != newSet) && !(Tags.TransferredQualityList.Contains(
                                nameConcat(pic.Name, selectedtableColumn.Field[1]))))
                            {
                                // Any period entry that exists in BLNXXX and that FixBound rejects
                                // against the base value turns the cell into C_WRONG. When every
                                // period entry agrees, the plain base value is stored.
                                bool timeperiod = false;
                                foreach (PimsPeriod pper in Tags.PeriodTagList)
                                {
                                    double pperbnd = blnxxxTable[
                                        nameConcat(selectedtableColumn.Field[1], pper.PeriodName),
                                        pic.Name];
                                    if ((1.0E+30 != pperbnd) && !FixBound(newSet, pperbnd))
                                    {
                                        timeperiod = true;
                                        break;
                                    }
                                }
                                if (timeperiod)
                                    newSet = C_WRONG; // create a WARNING
                                pard[selectedtableColumn] = newSet;
                            }
                        }
                    }
                }
            }
            // Fixed-point passes. A row whose contributors point at other pools can only be
            // bounded once those pools have a QMIN, so passes repeat while any row was set, up to
            // 101 passes.
            int loopcount = 0;
            bool change = true;
            while (change)
            {
                loopcount = loopcount + 1;
                change = false;
                foreach (PimsTableRow selectedtableRow in submodel.Rows)
                {
                    // Rows that already have a QMIN are final and are skipped, as are balance
                    // rows.
                    if (1.0E+30 != selectedtableRow["QMIN"])
                        continue;
                    if ("RBAL" == selectedtableRow.Field[0])
                        continue;
                    // The starting values make the first contributor set both ends of the range.
                    // Resetting newmin to 1.0E+30 and breaking abandons the row for this pass and
                    // leaves QMIN unset.
                    double newmin = 1.0E+30;
                    double newmax = -1.0E+30;
                    string qualName = selectedtableRow.Field[1];
                    string poolName = selectedtableRow.Field[2];
                    rowName = nameConcat("RBAL", poolName);
                    targetrowbal = submodel.Rows[rowName];
                    int colnum = 0;
                    foreach (PimsTableColumn selectedtableColumn in selectedtableRow.SparseColumnEntries)
                    {
                        colnum = selectedtableColumn.Index;
                        if (4 >= colnum)
                            continue;
                        newSet = selectedtableRow[selectedtableColumn];
                        // A contributor whose coefficient in the pool's RBAL row is exactly 0 is
                        // ignored.
                        if ((null != targetrowbal) && (0.0 == targetrowbal[selectedtableColumn]))
                            continue;
                        // If NONLIN has an entry for this row and contributor, the row gets no
                        // range.
                        PimsTableRow pardo = nonlinTable.Rows[selectedtableRow.Name];
                        if (null != pardo)
                        {
                            PimsTableColumn pardoc = nonlinTable.Columns[selectedtableColumn.Name];
                            if ((null != pardoc) && (1.0E+30 != pardo[pardoc]))
                            {
                                newmin = 1.0E+30;
                                break;
                            }
                        }
                        // -777 (a free or cut column, or a coefficient that is not negative) gives
                        // the row no range.
                        if (-777.0 == newSet)
                        {
                            newmin = 1.0E+30;
                            break;
                        }
                        //TightBounds for value with no Cut Map entry=999.0 or with partial Cut Map entry= -999.0
                        if (999.0 == newSet || -999.0 == newSet)
                        {
                            // The source pool is the column's Field[1], and its R<quality><source>
                            // row supplies the range. An unresolved source defers this row to a
                            // later pass, and a missing source row leaves it without a range.
                            // Example: source range 0.7..0.8 merged with a plain contributor of
                            // 0.75 gives 0.7..0.8.
                            rowName = nameConcat("R", qualName, selectedtableColumn.Field[1]);
                            PimsTableRow jrcrdrow = submodel.Rows[rowName];
                            if (null != jrcrdrow)
                            {
                                if (1.0E+30 == jrcrdrow["QMIN"])
                                {
                                    newmin = 1.0E+30;
                                    break;
                                }
                                if (jrcrdrow["QMIN"] < newmin)
                                {
                                    newmin = jrcrdrow["QMIN"];
                                }
                                if (jrcrdrow["QMAX"] > newmax)
                                {
                                    newmax = jrcrdrow["QMAX"];
                                }
                                selectedtableRow[selectedtableColumn] = 999.0;
                            }
                            else
                            {
                                newmin = 1.0E+30;
                                break;
                            }
                        }
                        //TightBounds for Value with Calc on Cut Map Entry=998.0 or with partial Cut Map entry -998.0
                        else if (998.0 == newSet || -998.0 == newSet)
                        {
                            if (null == pcalc)
                            {
                                newmin = 1.0E+30;
                                break;
                            }
                            // Takes the first PCALC row that calculates this contributor with a
                            // coefficient for the quality and whose source already has a range.
                            // The contributor's range is then coefficient*QMIN+offset to
                            // coefficient*QMAX+offset, with the offset from PCALCB or 0. Example:
                            // coefficient 0.5, offset 1.0 and source range 10..20 give 6..11.
                            PimsTableColumn pardc = pcalc.Columns[qualName];
                            PimsTableColumn pardbc = null;
                            PimsTableRow jrcrdrow = null;
                            if (true == HaveTable(pcalcb.TableName))
                            {
                                pardbc = pcalcb.Columns[qualName];
                            }
                            bool sourceRangeFound = false;
                            foreach (PimsTableRow pardrow in pcalc.Rows)
                            {
                                if (pardrow.Field[0] != selectedtableColumn.Field[1])
                                    continue;
                                if (1.0E+30 != pardrow[pardc])
                                {
                                    rowName = nameConcat("R", qualName, pardrow.Field[1]);
                                    jrcrdrow = submodel.Rows[rowName];
                                    if ((null != jrcrdrow) && (1.0E+30 != jrcrdrow["QMIN"]))
                                    {
                                        sourceRangeFound = true;
                                        oldSet = pardrow[pardc];
                                        newSet = 0.0;
                                        if ((null != pardbc) && (1.0E+30 != pardbc[pardrow.Name]))
                                        {
                                            newSet = pardbc[pardrow.Name];
                                        }
                                        break;
                                    }
                                }
                            }
                            if (sourceRangeFound)
                            {
                                if ((oldSet * jrcrdrow["QMIN"] + newSet) < newmin)
                                {
                                    newmin = oldSet * jrcrdrow["QMIN"] + newSet;
                                }
                                if ((oldSet * jrcrdrow["QMAX"] + newSet) > newmax)
                                {
                                    newmax = oldSet * jrcrdrow["QMAX"] + newSet;
                                }
                                selectedtableRow[selectedtableColumn] = 998.0;
                            }
                            else
                            {
                                newmin = 1.0E+30;
                                break;
                            }
                        }
                        else if (C_WRONG == newSet)
                        {
                            // For C_WRONG, the base BLNXXX value and every period value present
                            // are folded in, so the range spans all periods. Example: base 0.80
                            // with period values 0.78 and 0.83 gives 0.78..0.83. The cell is then
                            // rewritten to 999.
                            PimsTableColumn pardc = null != blnxxxTable ? blnxxxTable.Columns[qualName] : null;
                            if (null != pardc)
                            {
                                newSet = blnxxxTable[selectedtableColumn.Field[1], pardc.Name];
                                if ((1.0E+30 != newSet) && !(Tags.TransferredQualityList.Contains(
                                    nameConcat(pardc.Name, selectedtableColumn.Field[1]))))
                                {
                                    if (newSet < newmin)
                                    {
                                        newmin = newSet;
                                    }
                                    if (newSet > newmax)
                                    {
                                        newmax = newSet;
                                    }
                                    foreach (PimsPeriod pper in Tags.PeriodTagList)
                                    {
                                        newSet = blnxxxTable[
                                            nameConcat(selectedtableColumn.Field[1], pper.PeriodName),
                                            pardc.Name];
                                        if (1.0E+30 != newSet)
                                        {
                                            if (newSet < newmin)
                                            {
                                                newmin = newSet;
                                            }
                                            if (newSet > newmax)
                                            {
                                                newmax = newSet;
                                            }
                                        }
                                    }
                                }
                            }
                            selectedtableRow[selectedtableColumn] = 999.0;
                        }
                        else
                        {
                            // Plain numbers, including the scaled bounds stored from type 32 rows,
                            // fold directly into the range.
                            if (newSet < newmin)
                            {
                                newmin = newSet;
                            }
                            if (newSet > newmax)
                            {
                                newmax = newSet;
                            }
                        }
                    }
                    // A resolved row sets change so that another pass runs. Rows that depended on
                    // this one may resolve in that pass.
                    if (1.0E+30 != newmin)
                    {
                        selectedtableRow["QMIN"] = newmin;
                        selectedtableRow["QMAX"] = newmax;
                        change = true;
                    }
                    // For negativePOOL pools the range is widened to include PGUESS unless PGUESS
                    // is 999. Example: range 1.2..1.5 with PGUESS 1.7 becomes 1.2..1.7.
                    if (negativePOOL.Contains(poolName) && 1.0E+30 != newmin)
                    {
                        // Rule check the PGUESS
                        if (selectedtableRow["PGUESS"] < newmin &&
                            999.0 != selectedtableRow["PGUESS"])
                        {
                            newmin = selectedtableRow["PGUESS"];
                        }
                        if (selectedtableRow["PGUESS"] > newmax &&
                            999.0 != selectedtableRow["PGUESS"])
                        {
                            newmax = selectedtableRow["PGUESS"];
                        }
                        selectedtableRow["QMIN"] = newmin;
                        selectedtableRow["QMAX"] = newmax;
                        change = true;
                    }
                }

                if (100 < loopcount)
                    change = false;
            }

            // Part 2 Look for quals with no values
            foreach (PimsTableRow pard in submodel.Rows)
            {
                // Part 2 counts the contributor columns of each quality row. Any -777 makes the
                // count negative and clears QMIN/QMAX. Example: three contributors, one of them
                // -777, give COUNT -3. A count of 0 leads to the PGUESS pinning in POOLPROP.
                if ("R" != (pard.Field[0]))
                    continue;
                int qualcount = 0;
                int colnum = 0;
                bool boundDisabled = false;
                foreach (PimsTableColumn selectedtableColumn in pard.SparseColumnEntries)
                {
                    colnum = selectedtableColumn.Index;
                    if (4 >= colnum)
                        continue;
                    newSet = pard[selectedtableColumn];
                    qualcount++;
                    if (-777.0 == newSet)
                    {
                        boundDisabled = true;
                    }
                }

                if (boundDisabled)
                {
                    qualcount = -qualcount;
                }
                pard["COUNT"] = qualcount;
                if (0 <= qualcount)
                    continue;
                pard["QMIN"] = 1.0E+30;
                pard["QMAX"] = 1.0E+30;
            }

            // With GOBounding, the pool's PROPRNG MIN<quality> and MAX<quality> can only tighten
            // the range. An unset side takes the PROPRNG value, a larger minimum or smaller
            // maximum replaces the derived one, and a looser one raises IDS_W663 or IDS_W664.
            // Crossed limits raise IDS_W662 and are not applied.
            if (m_Settings.GOBounding)
            {
                foreach (PimsTableRow pard in submodel.Rows)
                {
                    if ("R" != pard.Field[0])
                        continue;
                    var propmax = 1.0E+30;
                    var propmin = 1.0E+30;
                    var propqual = pard.Field[1];
                    var propname = pard.Field[2];
                    PimsTableRow propsubmodel = null;
                    if (HaveTable(proprngTable.TableName))
                        propsubmodel = proprngTable.Rows[propname];
                    if (null != propsubmodel)
                    {

                        colName = nameConcat("MIN", propqual);
                        propmin = propsubmodel[colName];

                        colName = nameConcat("MAX", propqual);
                        propmax = propsubmodel[colName];
                    }
                    if (1.0E+30 != propmin && 1.0E+30 != propmax && propmin > propmax)
                    {
                        PimsMessage mess = new PimsMessage("IDS_W662", new string[0], "", "",
                            new string[3] { propmin.ToString("F4"), propmax.ToString("F4"), pard.Name });
                        PimsSession.Singleton.PimsMessages.Add(mess);
                    }
                    else
                    {
                        if (1.0E+30 != propmin)
                        {
                            if (1.0E+30 == pard["QMIN"])
                                pard["QMIN"] = propmin;
                            if (propmin >= pard["QMIN"])
                            {
                                pard["QMIN"] = propmin;
                            }
                            else
                            {
                                PimsMessage mess = new PimsMessage("IDS_W663", new string[0], "", "",
                                    new string[3] { propmin.ToString("F4"), pard["QMIN"].ToString("F4"), pard.Name });
                                PimsSession.Singleton.PimsMessages.Add(mess);
                            }
                        }

                        if (1.0E+30 != propmax)
                        {
                            if (1.0E+30 == pard["QMAX"])
                                pard["QMAX"] = propmax;
                            if (propmax <= pard["QMAX"])
                            {
                                pard["QMAX"] = propmax;
                            }
                            else
                            {
                                PimsMessage mess = new PimsMessage("IDS_W664", new string[0], "", "",
                                    new string[3] { propmax.ToString("F4"), pard["QMAX"].ToString("F4"), pard.Name });
                                PimsSession.Singleton.PimsMessages.Add(mess);
                            }
                        }
                    }
                    // IDS_W665 reports rows still missing a side, or pinned at 0..0. It gives the
                    // quality's wide limits as text, with a limit of magnitude 1.0E+30 shown as
                    // -inf or +inf.
                    PimsQuality tmpquality = Tags.Qualities((string)(pard.Quality));
                    if (tmpquality != null && ((1.0E+30 == pard["QMIN"])
                                                || (1.0E+30 == pard["QMAX"])
                                                || ((0.0 == pard["QMIN"]) && (0.0 == pard["QMAX"]))))
                    {
                        // replace the inf
                        string strmin;
                        string strmax;
                        strmin = tmpquality.WideMin.ToString("F4");
                        strmax = tmpquality.WideMax.ToString("F4");
                        if (Math.Abs(tmpquality.WideMin) == 1.0E+30)
                            strmin = "-inf";
                        if (Math.Abs(tmpquality.WideMax) == 1.0E+30)
                            strmax = "+inf";
                        PimsMessage mess2 = new PimsMessage("IDS_W665", new string[1] { "SUBMODEL" }, "", "",
                                        new string[3] { nameConcat("Q", tmpquality.Name, pard.Material), strmin, strmax });
                        PimsSession.Singleton.PimsMessages.Add(mess2);
                    }
                }
            }
            // POOLTEMP is added to the model tables only now, after every pass, and it is still
            // disabled.
            Tables.Add(submodel);

            //-----------------------------RecursedPoolPropertyBounds-----------------------------------//
            PimsTable poolprop = CreateCustomTable("POOLPROP");
            // Each POOLPROP row holds the POOLTEMP range, the quality's wide limits as MIN/MAX,
            // and RANGE %, the share of the wide interval that the final range covers.
            poolprop.AddColumn("PGUESS");
            poolprop.AddColumn("QMIN");
            poolprop.AddColumn("QMAX");
            poolprop.AddColumn("MIN");
            poolprop.AddColumn("MAX");
            poolprop.AddColumn("RANGE %");
            poolprop.AddColumn("COUNT");

            foreach (PimsTableRow adrow in submodel.Rows)
            {
                // Balance rows are skipped. Every other POOLTEMP row yields one POOLPROP row with
                // the same name, the same Text and the same first three Field parts.
                if ((string)adrow.SystemKey == "RBAL")
                    continue;
                // these rows are not Recursed Pool-Property rows
                var adrowmat = adrow.Name.Substring(4, 3);
                // The three characters after the first four of the row name are tested against
                // m_1crude_1pool, and a matching row is recorded in m_1crude_1pool_Rprp. The row
                // name must be at least seven characters long for this Substring.
                if (m_1crude_1pool.Contains(adrowmat))
                {
                    m_1crude_1pool_Rprp.Add(adrow.Name);
                }
                var mypimsquality = m_Tags.Qualities(adrow.Field[1]);
                PimsTableRow cr_plrow = poolprop.AddRow(adrow.Name, adrow.Text);
                cr_plrow.Field.Add(adrow.Field[0]);
                cr_plrow.Field.Add(adrow.Field[1]);
                cr_plrow.Field.Add(adrow.Field[2]);
                // A 999 PGUESS becomes the midpoint of the derived range, so 0.72..0.78 gives
                // 0.75. The POOLTEMP row still holds 999, which later selects PguessInitial999.
                cr_plrow["PGUESS"] = adrow["PGUESS"];
                if (cr_plrow["PGUESS"] == 999.0)
                    cr_plrow["PGUESS"] = (adrow["QMIN"] + adrow["QMAX"]) / 2.0;
                //Initilize cr_plrow values
                cr_plrow["QMIN"] = adrow["QMIN"];
                cr_plrow["QMAX"] = adrow["QMAX"];
                cr_plrow["COUNT"] = adrow["COUNT"];
                cr_plrow["MIN"] = mypimsquality.WideMin;
                cr_plrow["MAX"] = mypimsquality.WideMax;
                double newrange = 100.0;
                // tmpd is the width of the wide interval, measured before any reset. A width of 0
                // or less resets the quality object to ±1.0E+20, which every later row of that
                // quality also sees, and RANGE % stays 100 for this row.
                double tmpd = mypimsquality.WideMax - mypimsquality.WideMin;
                if (tmpd <= 0.0)
                {
                    mypimsquality.WideMin = -1.0E+20;
                    mypimsquality.WideMax = 1.0E+20;
                    cr_plrow["MIN"] = mypimsquality.WideMin;
                    cr_plrow["MAX"] = mypimsquality.WideMax;
                    PimsMessage pcmess = new PimsMessage("IDS_W773", new string[1] { "BLNPROP" }, "", "",
                        new string[1] { mypimsquality.Name });
                    PimsSession.Singleton.PimsMessages.Add(pcmess);
                }
                // A row with no contributors is pinned to its PGUESS clamped to the wide limits.
                // Example: PGUESS 0.95 with limits 0.6..0.9 gives QMIN = QMAX = 0.9. IDS_W905 is
                // raised unless the pool is in m_1crude_1pool.
                if (cr_plrow["COUNT"] == 0.0)
                {
                    newSet = cr_plrow["PGUESS"];
                    if (newSet < cr_plrow["MIN"])
                    {
                        newSet = cr_plrow["MIN"];
                    }
                    if (newSet > cr_plrow["MAX"])
                    {
                        newSet = cr_plrow["MAX"];
                    }
                    cr_plrow["QMIN"] = newSet;
                    cr_plrow["QMAX"] = newSet;
                    bool pcplflag = false;
                    if (m_1crude_1pool.Contains(cr_plrow.Field[2]))
                        pcplflag = true;
                    if (false == pcplflag)
                    {
                        PimsMessage pcmess = new PimsMessage("IDS_W905", new string[0], "", "",
                                    new string[3] { cr_plrow.Field[1], cr_plrow.Field[2], newSet.ToString("F4") });
                        PimsSession.Singleton.PimsMessages.Add(pcmess);
                    }
                }
                // Unset sides fall back to the wide limits. ABML and interaction qualities are
                // then widened to the full wide interval, and skip-slack qualities are forced to
                // 0..0. Because of this order, skip-slack overrides both.
                if (cr_plrow["QMIN"] == 1.0E+30)
                {
                    cr_plrow["QMIN"] = mypimsquality.WideMin;
                }
                if (cr_plrow["QMAX"] == 1.0E+30)
                {
                    cr_plrow["QMAX"] = mypimsquality.WideMax;
                }
                if (mypimsquality.AbmlQuality || mypimsquality.InteractionQuality)
                {
                    // if qmin of the quality > wide min, use wide min to extend the spec interval
                    if (cr_plrow["MIN"] < cr_plrow["QMIN"])
                        cr_plrow["QMIN"] = cr_plrow["MIN"];
                    if (cr_plrow["MAX"] > cr_plrow["QMAX"])
                        cr_plrow["QMAX"] = cr_plrow["MAX"];
                }
                if (mypimsquality.SkipSlackQuality)
                {
                    cr_plrow["QMIN"] = 0.0;
                    cr_plrow["QMAX"] = 0.0;
                }

                // Example: QMIN 0.72 and QMAX 0.78 within wide limits 0.6..0.9 give 0.06 / 0.3 *
                // 100 = 20.
                if (tmpd > 0.0)
                {
                    newrange = (cr_plrow["QMAX"] - cr_plrow["QMIN"]) / tmpd * 100.0;
                }

                cr_plrow["RANGE %"] = newrange;
                // The recursion is looked up by quality and pool. When the row has a fourth Field
                // part, it is looked up instead by quality+pool and that part, and the collector
                // Text becomes BVBL or BWBL followed by that part. Rows without a recursion only
                // feed POOLPROP.
                var tmpRecursion = GetRecursion(adrow.Field[1], adrow.Field[2]);
                if (null != adrow.Field[3])
                {
                    tmpRecursion = GetRecursion(nameConcat(adrow.Field[1], adrow.Field[2]), adrow.Field[3]);
                    string tmp8BalName = "BVBL";
                    if (mypimsquality.WeightQuality)
                        tmp8BalName = "BWBL";
                    adrow.Text = nameConcat(tmp8BalName, adrow.Field[3]);
                }
                if (null != tmpRecursion)
                {
                    // In PeriodTagList order, each period adds one lower bound, one upper bound
                    // and one initial value to the recursion together. The only exception is the
                    // IDS_E720 case, which adds none of the three.
                    double recursionTolerance = MainModel.Settings.TightBoundsTolerance;
                    tmpRecursion.PoolCollectorColumn = adrow.Text;
                    foreach (PimsPeriod prd in Tags.PeriodTagList)
                    {
                        double newmin;
                        // With tight bounds on, SetBound widens the POOLPROP range using the
                        // configured tolerance. When FixBound treats the pair as one fixed value,
                        // both bounds are set to QMIN instead.
                        if (MainModel.Settings.TightBoundsOn)
                        {
                            if (!FixBound(cr_plrow["QMIN"], cr_plrow["QMAX"]))
                            {
                                newmin = SetBound(cr_plrow["QMIN"], recursionTolerance, true);
                                newSet = SetBound(cr_plrow["QMAX"], recursionTolerance, false);
                            }
                            else
                                newSet = newmin = cr_plrow["QMIN"];

                            tmpRecursion.LowerBounds.Add(newmin);
                            tmpRecursion.UpperBounds.Add(newSet);
                            // The initial value comes from PguessInitial999 when the POOLTEMP
                            // guess was 999. Otherwise it is PGUESS for pool+period, or the bare
                            // pool in a periodic model when that row is missing. It falls back to
                            // the POOLPROP PGUESS when no such row exists or the value is unset or
                            // ±999.
                            if (adrow["PGUESS"] == 999.0)
                                tmpRecursion.Initials.Add(PguessInitial999(tmpRecursion, newmin, newSet));
                            else
                            {
                                PimsTableRow cnpgrow = pguess.Rows[nameConcat(tmpRecursion.PoolName, prd.PeriodName)];
                                //periodic model does not allow period parsing in pguess table name
                                if (IsPeriodic && cnpgrow == null)
                                {
                                    cnpgrow = pguess.Rows[tmpRecursion.PoolName];
                                }
                                var cnpgcol = pguess.Columns[tmpRecursion.QualityName];
                                if ((null != cnpgrow) && (null != cnpgcol) && (1.0E+30 != cnpgrow[cnpgcol]) && (999.0 != Math.Abs(cnpgrow[cnpgcol])))
                                {
                                    // pguess
                                    tmpRecursion.Initials.Add(cnpgrow[cnpgcol]);
                                }
                                else
                                {
                                    //submodel
                                    tmpRecursion.Initials.Add(cr_plrow["PGUESS"]);
                                }
                            }
                        }
                        else
                        {
                            // With tight bounds off, the tolerance is fixed at 0.01 and the range
                            // defaults to the spec limits. A derived value replaces a spec limit
                            // only when it lies outside that limit by more than C_TOL.
                            recursionTolerance = 0.01;
                            newSet = cr_plrow["QMIN"];   // min from cutmap or default
                            double sMax1 = cr_plrow["QMAX"];   // max from cutmap or default
                            double pdqflag = 1.0E+30;
                            // A fixed derived range keeps both bounds only when WSPECS has a
                            // FACTOR for the quality. Otherwise the upper bound is set to the
                            // lower one, and IDS_W702 is raised unless the pool is in
                            // m_1crude_1pool.
                            if (newSet != 1.0E+30 && sMax1 != 1.0E+30 && FixBound(newSet, sMax1))
                            {
                                if (null != wspecsTable && null != wspecsTable.Rows[tmpRecursion.QualityName])
                                {
                                    PimsTableColumn weightcol = wspecsTable.Columns["FACTOR"];
                                    if (null != weightcol)
                                    {
                                        pdqflag = wspecsTable.Rows[tmpRecursion.QualityName][weightcol];
                                    }
                                }
                                if (1.0E+30 == pdqflag)
                                {
                                    sMax1 = newSet;
                                    bool pcplflag = false;
                                    if (m_1crude_1pool.Contains(cr_plrow.Field[2]))
                                        pcplflag = true;
                                    if (false == pcplflag)
                                    {
                                        PimsMessage mes = new PimsMessage(
                                            "IDS_W702",
                                            new string[1] { "POOLPROP" },
                                            cr_plrow.Name,
                                            "QMIN",
                                            new string[4]
                                                {
                                                    cr_plrow.Name,
                                                    cr_plrow.Field[1],
                                                    cr_plrow.Field[2],
                                                    newSet.ToString("F4")
                                                });
                                        PimsSession.Singleton.PimsMessages.Add(mes);
                                    }
                                }
                            }
                            else
                            {
                                // Example: with spec MIN 0.70, a derived QMIN of 0.65 is kept,
                                // raises IDS_W700 and is recorded in narrowQualMinMap if it is the
                                // lowest so far, while a QMIN of 0.72 is replaced by 0.70. SPG
                                // never takes the first branch, so it always gets the spec
                                // minimum.
                                if (newSet < (cr_plrow["MIN"] - C_TOL) && cr_plrow.Field[1] != "SPG")
                                {
                                    // Quality data minimum is lower then spec minimum.
                                    PimsMessage mes = new PimsMessage(
                                        "IDS_W700",
                                        new string[1] { "POOLPROP" },
                                        cr_plrow.Name,
                                        "QMIN",
                                        new string[4]
                                            {
                                                cr_plrow.Field[1],
                                                cr_plrow.Field[2],
                                                cr_plrow["MIN"].ToString("F4"),
                                                newSet.ToString("F4")
                                            });
                                    PimsSession.Singleton.PimsMessages.Add(mes);
                                    if (narrowQualMinMap.ContainsKey(cr_plrow.Field[1]))
                                    {
                                        if (newSet < narrowQualMinMap[cr_plrow.Field[1]])
                                        {
                                            narrowQualMinMap[cr_plrow.Field[1]] = newSet;
                                        }
                                    }
                                    else
                                    {
                                        narrowQualMinMap.Add(cr_plrow.Field[1], newSet);
                                    }
                                }
                                else
                                {
                                    newSet = cr_plrow["MIN"];
                                }
                                // The maximum mirrors the minimum. A value above MAX + C_TOL is
                                // kept, reported with IDS_W701, and recorded as the highest per
                                // quality; otherwise the spec MAX is used.
                                if (sMax1 > (cr_plrow["MAX"] + C_TOL))
                                {
                                    // Max cut is higher then spec maximum.
                                    PimsMessage mes = new PimsMessage(
                                        "IDS_W701",
                                        new string[1] { "POOLPROP" },
                                        cr_plrow.Name,
                                        "QMAX",
                                        new string[4]
                                            {
                                                cr_plrow.Field[1],
                                                cr_plrow.Field[2],
                                                cr_plrow["MAX"].ToString("F4"),
                                                sMax1.ToString("F4")
                                            });
                                    PimsSession.Singleton.PimsMessages.Add(mes);
                                    if (narrowQualMaxMap.ContainsKey(cr_plrow.Field[1]))
                                    {
                                        if (sMax1 > narrowQualMaxMap[cr_plrow.Field[1]])
                                        {
                                            narrowQualMaxMap[cr_plrow.Field[1]] = sMax1;
                                        }
                                    }
                                    else
                                    {
                                        narrowQualMaxMap.Add(cr_plrow.Field[1], sMax1);
                                    }
                                }
                                else
                                {
                                    sMax1 = cr_plrow["MAX"];
                                }
                            }
                            // SetBound widens the pair unless FixBound treats it as fixed. If the
                            // result is still the pair 1.0E+30/-1.0E+30, IDS_E720 is raised and
                            // this period gets no bounds and no initial value.
                            if (false == FixBound(newSet, sMax1))
                            {
                                newmin = SetBound(newSet, recursionTolerance, true);
                                newSet = SetBound(sMax1, recursionTolerance, false);
                            }
                            else
                            {
                                newmin = newSet;
                            }
                            if (newmin == 1.0E+30 && newSet == -1.0E+30)
                            {
                                PimsMessage cbmessage = new PimsMessage(
                                    "IDS_E720",
                                    new string[1] { "" },
                                    "",
                                    "",
                                    new string[2] { tmpRecursion.QualityName, tmpRecursion.PoolName });
                                PimsSession.Singleton.PimsMessages.Add(cbmessage);
                                continue;
                            }

                            tmpRecursion.LowerBounds.Add(newmin);
                            tmpRecursion.UpperBounds.Add(newSet);
                            // The initial value is chosen the same way as with tight bounds on.
                            if (adrow["PGUESS"] == 999)
                                tmpRecursion.Initials.Add(PguessInitial999(tmpRecursion, newmin, newSet));
                            else
                            {
                                PimsTableRow cnpgrow = pguess.Rows[nameConcat(tmpRecursion.PoolName, prd.PeriodName)];
                                //periodic model does not allow period parsing in pguess table name
                                if (IsPeriodic && cnpgrow == null)
                                {
                                    cnpgrow = pguess.Rows[tmpRecursion.PoolName];
                                }
                                var cnpgcol = pguess.Columns[tmpRecursion.QualityName];
                                if ((null != cnpgrow) && (null != cnpgcol) && (1.0E+30 != cnpgrow[cnpgcol]) &&
                                    (999.0 != Math.Abs(cnpgrow[cnpgcol])))
                                {
                                    tmpRecursion.Initials.Add(cnpgrow[cnpgcol]);
                                }
                                else
                                {
                                    tmpRecursion.Initials.Add(cr_plrow["PGUESS"]);
                                }
                            }
                        }
                    }
                }
            }

            // The recorded out-of-spec extremes are applied per quality only after every row and
            // period has been processed.
            UpdateQualityBounds(narrowQualMinMap, narrowQualMaxMap);
        }
    };
};
