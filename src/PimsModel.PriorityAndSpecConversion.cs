using System;
using System.Drawing;
using System.Collections;
using System.Linq;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using PimsReporting;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// The PimsModel class primarily contains only the collection of the input tables.
    /// The remainder of the class consists of functions to apply to this data.
    /// The functions also provide a substantial amount of data checking.
    /// </summary>
    public partial class PimsModel : PimsGlobalObject
    {
        #region Old Utilities

        /// <summary>
        /// Adds a storage element to the row specified by rowName with the value of dVal.
        /// The PimsSxTerm is the storage class that is used to hold this utility data.
        /// </summary>
        /// <param name="rowName">Name of the PimsSxTerm.</param>
        /// <param name="colName">Column header field that corresponds to the current value being plugged into the dVal parameter.</param>
        /// <param name="dVal">Term that is being written to the PimsSxTerm and the eventual row table on the PIMSTable class object.</param>
        /// <param name="sxArray">Array that holds all of the relevant information to be eventually written out into a pims db.</param>
        private void sxAdder(string rowName, string colName, double dVal, System.Collections.ArrayList sxArray)
        {
            // Each call records one pending term. Nothing reaches the ROWS table until
            // addSXArray2Rows runs over the list.
            PimsSxTerm aSX = new PimsSxTerm(rowName);
            aSX.SXColname = colName;
            aSX.SXVal = dVal;
            sxArray.Add(aSX);
        }

        /// <summary>
        /// Takes the temporary storage used for a given coordinate location and
        /// writes it to the ROWS table within the PimsModel class.
        /// </summary>
        /// <param name="sxArray">The container that is holding all of the values that are being plugged in.</param>
        private void addSXArray2Rows(System.Collections.ArrayList sxArray)
        {
            PimsTable ROWS = this.ROWS;

            foreach (PimsSxTerm pimsSx in sxArray)
            {
                string rnam = pimsSx.Name;
                string colnam = pimsSx.SXColname;
                double v = pimsSx.SXVal;
                // Zero terms and the -1e+30 marker are dropped so that they never create a row or
                // column in ROWS. A value of 1e+30 is not filtered here.
                if ((v != 0.0) && (v != -1e+30))
                {
                    // AddRow and AddColumn are used for both new and existing names, so repeated
                    // row/column pairs write to the same cell and the later value wins.
                    PimsTableRow newRow = ROWS.AddRow(rnam);
                    PimsTableColumn newNam = ROWS.AddColumn(colnam);
                    newRow[newNam] = v;
                }
            }
        }

        /// <summary>
        /// This function writes the object container for the shadow price related information out in a separate sheet
        /// for auditing purposes.
        /// </summary>
        /// <param name="sxArray">The shadow price temporary container.</param>
        private void dumpSXArray(System.Collections.ArrayList sxArray)
        {
            int kdx = 0;
            int cdx = 0;
            string sheetname = "!SXDump";
            IExcelWriter wex = GetExcelWriter(sheetname);
            ((IReportWriter)wex).OpenReportFile(this.FullModelPath + sheetname);
            wex.WriteSingleCell(kdx, cdx++, "Row", ExcelCellAlignment.xlCenter);
            wex.WriteSingleCell(kdx, cdx++, "Column", ExcelCellAlignment.xlCenter);
            wex.WriteSingleCell(kdx, cdx++, "Value", ExcelCellAlignment.xlCenter);
            foreach (PimsSxTerm pimsSx in sxArray)
            {
                kdx++;
                // Row 0 holds the header, so at most 1000 terms are written. Any further entries
                // in the list are left out of the sheet.
                if (kdx > 1000) { break; };
                string rnam = pimsSx.Name;
                string colnam = pimsSx.SXColname;
                double v = pimsSx.SXVal;
                wex.WriteSingleCell(kdx, 0, rnam, ExcelCellAlignment.xlCenter);
                wex.WriteSingleCell(kdx, 1, colnam, ExcelCellAlignment.xlCenter);
                wex.WriteSingleCell(kdx, 2, v, 4);
            }
            ((IReportWriter)wex).CloseReportFile();
            // The writer is closed before it is disposed, so the file is complete before the
            // writer's resources are released.
            wex.Dispose();
        }

        /// <summary>
        /// This function plugs in potentially two extra pieces of value extraction.  The first piece
        /// sets a penalty for moving a valuable material from one less valuable point to a more valuable
        /// point.  It also uses an age proxy to reward flow that does
        /// not have enough mass sitting around in a given tank...  The other piece of the strategy is to build
        /// a tank residence set of constraints that enables the flushing rate to be measured.
        /// </summary>
        public void AddPimsSX()
        {
            // Variable definition
            XLPVariable aAVarObj, aBVarObj;
            XLPEquation aAEqnObj, aBEqnObj;

            PimsTableThirdNorm STATTANK = (PimsTableThirdNorm)this.GetTable("STATTANK");
            PimsTableThirdNorm SEQUENCE = (PimsTableThirdNorm)this.GetTable("SEQUENCE");

            double Trans = this.Settings.SXTransferPenalty;
            double Pen = this.Settings.SXPenalty;
            // Row name of aggregation point
            PimsTableColumn PINVSX = this.PINV.Columns["SXStatic"];
            PimsTableColumn RateMax = this.PINV.Columns["RATEMAX"];
            foreach (PimsTableRow pimsRow in this.PINV.Rows)
            {
                // PeriodContext is cleared before each inventory row so that no period from the
                // previous material leaks into name building.
                this.PeriodContext = null;

                // A value of 1e+30 in OPEN is read as "not given" and replaced by zero.
                double gw = pimsRow["OPEN"];
                if (gw == 1e+30) { gw = 0.0; }
                int ldx = 0;
                PimsPeriod prePeriod = null;
                // Run through the different periods, although in non-periodic, it is the default=single PRD1 tag
                foreach (PimsPeriod aPeriod in Tags.PeriodTagList)
                {
                    this.PeriodContext = aPeriod;
                    double als = 0.0;
                    double bls = 0.0;

                    // Check to see if inventory for this material exists across all destination nodes
                    aAEqnObj = pXLP.MakeAddReturnEquation(this.nameConcat("Etnv", pimsRow.Field[0], aPeriod.PeriodName));

                    // Every term below is built only when an INVT column exists for this material
                    // and period. Periods without one add nothing except the empty Etnv equation.
                    aAVarObj = pXLP.FindVariableObject(this.nameConcat("INVT", pimsRow.Field[0], aPeriod.PeriodName));
                    if (aAVarObj != null)
                    {
                        als = aAVarObj.LowerBnd;
                        bls = aAVarObj.UpperBnd;

                        // In the first period that has inventory, the equation holds only the
                        // current INVT. In later periods the previous period's INVT is added too,
                        // so the row sums two consecutive inventories.
                        if (prePeriod == null)
                        {
                            pXLP.NewXLPLinearNonZero(aAEqnObj, aAVarObj, 1.0);
                            aAEqnObj.RHS = 0.0;
                        }
                        else
                        {
                            pXLP.NewXLPLinearNonZero(aAEqnObj, aAVarObj, 1.0);
                            aAVarObj = pXLP.FindVariableObject(this.nameConcat("INVT", pimsRow.Field[0], prePeriod.PeriodName));
                            pXLP.NewXLPLinearNonZero(aAEqnObj, aAVarObj, 1.0);
                            // The bounds are summed to match. For example, INVT bounds of 0..100
                            // now and 0..50 before give the summing variable bounds of 0..150.
                            als += aAVarObj.LowerBnd;
                            bls += aAVarObj.UpperBnd;
                        }

                        // This variable takes the equation's own name and a -1 coefficient, so it
                        // equals the INVT sum within the summed bounds.
                        aAVarObj = pXLP.MakeAddReturnVariable(aAEqnObj.Name);
                        pXLP.NewXLPLinearNonZero(aAEqnObj, aAVarObj, -1.0);
                        aAVarObj.LowerBnd = als;
                        aAVarObj.UpperBnd = bls;

                        // Add the tracking variables for bld flow tracking
                        aAVarObj = pXLP.MakeAddReturnVariable(this.nameConcat("Edoi", pimsRow.Field[0], aPeriod.PeriodName));
                        pXLP.NewXLPLinearNonZero(aAEqnObj, aAVarObj, -1.0);
                        aBVarObj = pXLP.MakeAddReturnVariable(this.nameConcat("Edui", pimsRow.Field[0], aPeriod.PeriodName));
                        pXLP.NewXLPLinearNonZero(aAEqnObj, aBVarObj, 1.0);


                        // Add the penalty equation
                        aBEqnObj = pXLP.MakeAddReturnEquation(this.nameConcat("Epenrow", aPeriod.PeriodName));
                        // Both deviations are charged the transfer penalty per unit of period
                        // length. For example, a penalty of 10 over a 30-day period gives a
                        // coefficient of about -0.333 on each.
                        pXLP.NewXLPLinearNonZero(aBEqnObj, aAVarObj, -1.0 * Trans / aPeriod.Length);
                        pXLP.NewXLPLinearNonZero(aBEqnObj, aBVarObj, -1.0 * Trans / aPeriod.Length);

                        // Add the flow penalty equation
                        aAEqnObj = pXLP.MakeAddReturnEquation(this.nameConcat("Eflo", pimsRow.Field[0], aPeriod.PeriodName));
                        // The flow row counts both deviations at 2/L and Epin at -1/L. Together
                        // with the Eflo variable at -1, this ties the flow measure to the
                        // deviations scaled by period length.
                        pXLP.NewXLPLinearNonZero(aAEqnObj, aAVarObj, 2.0 / aPeriod.Length);
                        pXLP.NewXLPLinearNonZero(aAEqnObj, aBVarObj, 2.0 / aPeriod.Length);

                        aAVarObj = pXLP.MakeAddReturnVariable(this.nameConcat("Epin", pimsRow.Field[0], aPeriod.PeriodName));
                        pXLP.NewXLPLinearNonZero(aAEqnObj, aAVarObj, -1.0 / aPeriod.Length);
                        // Epin is charged the general penalty per unit of period length in the
                        // same shared penalty row.
                        pXLP.NewXLPLinearNonZero(aBEqnObj, aAVarObj, -1.0 * Pen / aPeriod.Length);

                        // This Eflo variable has the same name as its equation. The 0..100000
                        // bounds keep the flow measure non-negative and finite.
                        aAVarObj = pXLP.MakeAddReturnVariable(this.nameConcat("Eflo", pimsRow.Field[0], aPeriod.PeriodName));
                        pXLP.NewXLPLinearNonZero(aAEqnObj, aAVarObj, -1.0);
                        aAVarObj.LowerBnd = 0.0;
                        aAVarObj.UpperBnd = 100000.0;

                        PimsMaterial aMat = Tags.Materials(pimsRow.Field[0]);
                        // ldx counts only the periods in which inventory was found, so the balance
                        // equation index can lag the period index when some periods have none.
                        pXLP.UpdateEflo(aAEqnObj, aMat.GetBalanceEqn(this, ldx));

                        // If time tracking variables are specified, add a tracking equation
                        if ((PINVSX != null) && (pimsRow[PINVSX] != 1e+30))  // check for time trackers being active
                        {   // doing time tracking here
                            // Add the tracking variables for bld flow tracking
                            aAEqnObj = pXLP.MakeAddReturnEquation(this.nameConcat("Etim", pimsRow.Field[0], aPeriod.PeriodName));
                            aAVarObj = pXLP.MakeAddReturnVariable(this.nameConcat("Etim", pimsRow.Field[0], aPeriod.PeriodName));
                            // Etim is bounded to 0..1 and enters with -L, so it acts as a fraction
                            // of the period length.
                            pXLP.NewXLPLinearNonZero(aAEqnObj, aAVarObj, -aPeriod.Length);

                            aAVarObj.LowerBnd = 0.0;
                            aAVarObj.UpperBnd = 1.0;

                            aAVarObj = pXLP.MakeAddReturnVariable(this.nameConcat("Epit", pimsRow.Field[0], aPeriod.PeriodName));
                            pXLP.NewXLPLinearNonZero(aAEqnObj, aAVarObj, -1.0);

                            // The residence rate falls back in this order: RATEMAX, then half of
                            // MAX, then 1. For example, with no RATEMAX and a MAX of 400, the rate
                            // is 200.
                            double tyz = 1e+30;
                            if ((RateMax != null) && (pimsRow[RateMax] != 1e+30))
                                tyz = pimsRow[RateMax];
                            if ((tyz == 1e+30) && (pimsRow.MAX != 1e+30))
                                tyz = pimsRow.MAX / 2.0;
                            if (tyz == 1e+30)
                                tyz = 1.0;
                            // The Epit penalty grows with the rate chosen above and is spread over
                            // the period length.
                            pXLP.NewXLPLinearNonZero(aBEqnObj, aAVarObj, -1.0 * Pen * tyz / aPeriod.Length);


                            // Now find the slice coefficients for coupling
                            if (STATTANK != null)
                                foreach (PimsTableThNormRow pimsTwoRow in STATTANK.Rows)
                                {
                                    string v1 = pimsTwoRow.TextValue("TimeSlice");
                                    string v2 = pimsTwoRow.TextValue("StaticTank");
                                    // Only STATTANK rows that name a time slice and point at this
                                    // inventory row add coupling terms. Each adds its slice
                                    // variable at +L.
                                    if ((v1 == "") || (v2 != pimsRow.Name)) { continue; }
                                    aAVarObj = pXLP.MakeAddReturnVariable(nameConcat(v1, aPeriod.PeriodName));
                                    pXLP.NewXLPLinearNonZero(aAEqnObj, aAVarObj, aPeriod.Length);
                                }
                        } // end if time tracking

                        // prePeriod and ldx advance only when inventory was found, so "previous"
                        // means the last period that had an INVT column, not simply the preceding
                        // period.
                        ldx++;
                        prePeriod = aPeriod;
                    }// end if == null
                } // end for period
            } // end for foreach pimsRow

            // The context is cleared at the end so that later name building is not tied to the
            // last period.
            this.periodContext = null;
        } // end AddPimsSX


        /// <summary>
        /// Consider the non-periodic case first.  Blend components are ranked in priority and for
        /// any components that have the same rank, the maximum amount above which the component should lose priority
        /// is defaulted to 1000 (if the user does not supply that value explicitly.)  If there are ties in rank, the case
        /// where one variable has max < other variables with the same, they are then discarded from the setgroup.  Instead
        /// of this, a new setgroup is formed that contains only the models with the highest rank.  This new
        /// setgroup is then set on equality over the defined range of quantity values.  If this process
        /// results in setgroups that are being equated, the setgroups are then broken into just the columns
        /// before and after the equality break point.
        /// Add variables to inforce priorities...this function used to call for the sets to be added, now you
        /// simply add all purchase and sale variables no matter what...  --Jan 2007
        /// Use output from PRIORITY/SETOUT, consolidate columns of sales and purchases
        /// If a blended material has just 2 fungible codes (2 different grades of one material for example), Create 3 rows for it:
        /// Put material name (say 6R)in column GROUP 1 column PRIORITY 99.  (this always needed to avoid error of having sum of sales of 6 <= ..?).
        /// Put code1 (6R-COM) in row GROUP 2,  normalpriority in row PRIORITY,  1000 in column MAX.
        /// Put code2 (6R-SPE) in row GROUP 3,  normalpriority in row PRIORITY,  1000 in column MAX.
        /// tack on an additional extra column = TYPE (to prevent BUY, SELL swapping issues :=0 for BUY, 1 for SELL, 3 for UTILBUY, 4 for UTILSEL)
        /// Proceed as below, make sure columns for code1, code2 are created in output
        /// These codes, when in output, have the values set in column code1.xxxx == column 6R.xxxx,  etc in a new table Z<table>
        /// note that coupling constraints are generated into what was table BLENDS later in this function - so can't use table23 there.  Separate it from this function!
        /// Find Coupled1, CoupledDualmax1
        /// Coupled1   = <N-rows> + DINT3        (and others) (can have for all cases always?)
        /// CoupledDualmax1 = <Nrows> + <double max of DINT3>.  but take possible conflict with other dint needs into account for N.  if ok, use N else <Nrows> + 10max.
        /// N<N-row>:DINT3@Major =  <Coupled1> - 10max * <GINT3>       (if N unused, use CoupledDualmax1 instead + 10 max LINT3
        /// NEWBLN2    = <Coupled1> + 10max * <lint2>
        /// etc
        /// oner's unequal:   sum coef 1 = 1
        /// oner's lower bound: GINT2
        ///	and
        /// oner's upper bound: LINT2
        /// Right hand side becomes GINT2 and LINT2
        /// </summary>
        public void BldPriority()
        {
            // A global model builds no priority structure. Local models carry it.
            if (this.IsGlobal == true) { return; }
            string varName;
            string eqnName;

            PimsTable ROWS = this.ROWS;
            PimsTable MIP = this.MIP;

            // Add a holding table
            PimsTable holdingTable = CreateCustomTable("TEMP");
            holdingTable.AddColumn("GROUP"); holdingTable.AddColumn("PRIORITY"); holdingTable.AddColumn("MAX"); holdingTable.AddColumn("TYPE");

            // Collect up the material names for the priority selection
            ArrayList pList = new ArrayList();
            // Buy and sell tables when processed at the global level may be the same table as the
            // individual columns are duplicated off into the subtables.  In this instance, the global DB might
            // only show BUY_PRD1_4000Bbls, but global problems need to have all of the blend components
            // in the MIP table reference bounds so that blend constraints can be built on ROWS.
            // Therefore, the idea of a global priority optimization problem is dead from the inception of the idea.
            // Instead, the part that works is the idea of running the global at model #1 then sweeping everything down except
            // the optimal blend qualities on DINT.  Then on to model #2 and blend model #2 and sweep down.
            if ((!this.MainModel.IsGlobal) || this.IsGlobal)
            {
                pList.Add("BUY");
                pList.Add("SELL");
            }
            pList.Add("UTILBUY");
            pList.Add("UTILSEL");

            Int32 groupIdx = 0;
            Int32 tIdx = 0;
            // collect column objects with the same definition 12.10 problems need higher priority than 18.10 one
            foreach (string pName in pList)
            {
                // tIdx follows the list position. With all four tables, BUY=1, SELL=2, UTILBUY=3
                // and UTILSEL=4. Without BUY and SELL, UTILBUY=1 and UTILSEL=2. Later code treats
                // TYPE 1 and 3 as purchases.
                tIdx++;
                PimsTable aPt = this.GetTable(pName);
                if (aPt == null) { continue; }

                PimsTableColumn aPc = aPt.Columns["PRIORITY"];
                if (aPc == null) { continue; }

                // Check to see if a priority table has been specified
                bool pFound = false;
                foreach (PimsTableRow aPr in aPt.Rows)
                {
                    // A table is used only when at least one row has a PRIORITY value. A PRIORITY
                    // column filled only with 1e+30 counts as absent.
                    if (aPr[aPc] == 1e+30) { continue; }
                    pFound = true;
                }

                // next priority table if there is nothing to do...
                if (pFound == false) { continue; }

                foreach (PimsTableColumn f2tc in aPt.Columns)
                {
                    // Only MAX columns that carry a period field are copied into the holding
                    // table. The plain MAX column already exists there.
                    if (f2tc.Field[0] != "MAX" || f2tc.Field[1] == null) { continue; } // only want MAX:PRDi columns
                    holdingTable.AddColumn(f2tc.Name);
                }

                foreach (PimsTableRow aPr in aPt.Rows)
                {
                    if (aPr[aPc] == 1e+30) { continue; }
                    string pmatname = aPr.Name;
                    // A name that is already present from an earlier table is skipped, so the
                    // first table in list order owns it.
                    if (holdingTable.Rows[pmatname] != null) { continue; }

                    // verify that material name exists in blend table if at model level, whereas one in a local model does not have to exist in the global.
                    string pmatgroup = pmatname;
                    // Tables whose names start with "U" are the utility tables. Their names
                    // resolve through utility tags instead of material tags.
                    if (pName.Substring(0, 1) == "U")
                    {
                        PimsAltUTag futag = Tags.AltUtlTags(pmatname);
                        if (futag != null)
                        {  // pmatname is alt
                            // An alternate code is grouped under its generic utility, so every
                            // code of one utility shares a row and a GROUP.
                            pmatgroup = futag.Utility.Name;  // group with generic name so can sort out bubbles
                        }
                        else
                        {
                            PimsUtility futil = Tags.Utilities(pmatname);
                            if (futil.AltTagList.Count == 0)
                            {
                                // A utility that is neither an alternate code nor has alternate
                                // codes cannot form a priority group. It is reported and skipped.
                                PimsMessage fuMsg = new PimsMessage("IDS_E670", new string[] { pName }, aPr.Name, "", new string[] { pmatname, pName });
                                PimsSession.Singleton.PimsMessages.Add(fuMsg);
                                continue;
                            }
                        }
                    }
                    else
                    {
                        PimsMaterial fpmatname = Tags.Materials(pmatname);
                        PimsAltTag fatag = Tags.AltMatTags(pmatname);
                        // An alternate material tag is grouped under its generic material unless
                        // both the alternate and the generic are crude.
                        if (fatag != null && (!fatag.Material.IsCrude || !fpmatname.IsCrude))
                        {  // pmatname is alt
                            pmatgroup = fatag.Material.Name;  // group with generic name so can sort out bubbles
                        }
                        else if (fpmatname.AltTagList.Count == 0)
                        {
                            PimsMessage MatMsg = new PimsMessage("IDS_E670", new string[] { }, aPr.Name, "", new string[] { pmatname, pName });
                            PimsSession.Singleton.PimsMessages.Add(MatMsg);
                            continue;
                        }
                    }
                    // GROUP numbers increase across all tables, so no two materials share a group,
                    // even across BUY and SELL.
                    groupIdx++;
                    // The generic name is the group's row. Its alternate codes below are added
                    // with the same GROUP and TYPE.
                    PimsTableRow aHrm = holdingTable.AddRow(pmatgroup);
                    aHrm.Text = pName;
                    aHrm["GROUP"] = groupIdx;
                    aHrm["TYPE"] = tIdx;
                    // collect alternate codes for this material/utility
                    if (pName.Substring(0, 1) == "U")
                    {      // utilities
                        PimsUtility udefn = Tags.Utilities(pmatgroup);
                        foreach (string us in udefn.AltTagList)
                        {
                            PimsTableRow sHrm = holdingTable.AddRow(us);
                            sHrm.Text = pName;
                            sHrm["GROUP"] = aHrm["GROUP"];
                            sHrm["TYPE"] = tIdx;
                        }
                    }
                    else
                    {     // bubbles
                        PimsMaterial bdefn = Tags.Materials(pmatgroup);
                        foreach (string s in bdefn.AltTagList)
                        {
                            PimsTableRow sHrm = holdingTable.AddRow(s);
                            sHrm.Text = pName;
                            sHrm["GROUP"] = aHrm["GROUP"];
                            sHrm["TYPE"] = tIdx;
                        }
                    }
                } // end foreach pTmpRow

                // If altcodes need to be added to priority table, must be added after material from above.  use two loops.
                foreach (PimsTableRow aRow in aPt.Rows)
                {
                    PimsTableRow holdingRow = holdingTable.Rows[aRow.Name];
                    if (holdingRow == null || holdingRow.Text != pName) { continue; }

                    holdingRow["PRIORITY"] = aRow[aPc];
                    holdingRow["MAX"] = aRow["MAX"];
                    // check for extended column types
                    foreach (PimsTableColumn f2tc in aPt.Columns)
                    {
                        // Only period-tagged MAX columns are copied per row. Other extended
                        // columns are ignored.
                        if (f2tc.Field[0] != Keys[22]) { continue; }
                        holdingRow[f2tc.Name] = aRow[f2tc.Name]; // period tags on MAX get copied
                    }
                }

                // If priority is not defined, set it to 99, which is lowest-allowed priority
                foreach (PimsTableRow dRow in holdingTable.Rows)
                {
                    // A missing priority defaults to 99, the lowest allowed, with a warning.
                    // Anything above 99 is clamped to 99, also with a warning.
                    if (dRow["PRIORITY"] == 1e+30)
                    {
                        dRow["PRIORITY"] = 99.0;
                        PimsMessage ftmp = new PimsMessage("IDS_W678", new string[] { pName }, "", "", new string[] { dRow.Name, pName });
                        PimsSession.Singleton.PimsMessages.Add(ftmp);
                    }
                    else if (dRow["PRIORITY"] > 99.0)
                    {
                        dRow["PRIORITY"] = 99.0;
                        PimsMessage ftmp = new PimsMessage("IDS_W679", new string[] { pName }, "", "", new string[] { dRow.Name, pName });
                        PimsSession.Singleton.PimsMessages.Add(ftmp);
                    }
                }
            } // end foreach pName

            // With no prioritised rows in any table, no PRIORITY table or constraints are built.
            if (holdingTable.Rows.RowList.Count == 0) { return; }

            // now sort by priority (lowest to highest)
            PimsTable pTbl = this.CreateCustomTable("PRIORITY");

            // Add all columns (always needed for code id and maxholding for code varying over periods)
            foreach (PimsTableColumn horizTbCol in holdingTable.Columns) { pTbl.AddColumn(horizTbCol.Name); }

            // parse priority and laundr period tags, codeset tag
            ParsePriorityColumnTags();

            double bestP = 1e+30;
            PimsTableRow bestRow = null;
            bool gLoop = false;
            while (!gLoop)
            {
                gLoop = true;
                bestP = 1e+30;
                bestRow = null;
                // run through all rows nd find the smallest
                foreach (PimsTableRow aRow in holdingTable.Rows)
                {
                    // The sort key is GROUP*100 + PRIORITY. This holds only while priorities stay
                    // under 100, which the clamp to 99 ensures. For example, group 2 at priority 5
                    // gives 205.
                    double pr = aRow["GROUP"] * 100.0 + aRow["PRIORITY"];
                    if (pr < bestP)
                    {
                        gLoop = false;
                        bestP = pr;
                        bestRow = aRow;
                    }
                } // end for foreach Row

                if (bestRow != null)
                {
                    PimsTableRow aRow = pTbl.AddRow(bestRow);
                    aRow.Text = bestRow.Text;
                    foreach (PimsTableColumn oColArr in pTbl.Columns)
                    {
                        aRow[oColArr] = bestRow[oColArr.Name];
                    }
                    // This is a selection sort that consumes the holding table. A used row's key
                    // becomes at least 1e+30 and never beats bestP again, so the loop ends once
                    // every row has been copied.
                    bestRow["PRIORITY"] = 1e+30; // makes this row look at the end of the loop next time - so it will be 'removed' from consideration
                } // end if bestrow

            } // end for gLoop

            // check for only Tables ending in seq type = 1 or 3
            // works when the priority columns are simple (non-extended naming convention)...so if g1:PRD1 not found
            double gprev = -1.0e30;
            bool error = false;
            foreach (PimsTableRow aRow in pTbl.Rows)
            {
                double aCode = aRow["GROUP"] * 100.0 + aRow["PRIORITY"];
                // Within the sorted list, each key must rise strictly. Two codes with the same
                // priority in one group fail here, except rows at 99.
                if (aCode <= gprev && aRow["PRIORITY"] != 99.0)  // not 99.0, which is automatically given a pass
                {                                                  // change to fail:
                    PimsMessage ftmp = new PimsMessage("IDS_E671", new string[] { }, "", "", new string[] { aRow.Name, aRow.Text });
                    PimsSession.Singleton.PimsMessages.Add(ftmp);
                    error = true;
                }
                gprev = aCode;
            }
            // On an ordering error, no binary or constraint is built, so a partial priority
            // structure is never left behind.
            if (error) { return; } // check this into priority problems don't get inconsistant between model solves

            PimsTableRow ncRow = null;
            // make sure the last entry in each row has PRIORITY=99, id alert if it does not.
            foreach (PimsTableRow aRow in pTbl.Rows)
            {
                bool fTest = false;
                int pidx = aRow.Index;
                // Index is treated as one past the row's own position in RowList, so RowList[pidx]
                // is the following row. When it equals the count, this is the last row.
                if (pidx == pTbl.RowNameTable.Count) { fTest = true; }    // end row - reached to be sure it gets processed
                else
                {
                    ncRow = (PimsTableRow)pTbl.Rows.RowList[pidx];
                    if (aRow["GROUP"] != ncRow["GROUP"]) { fTest = true; }
                }
                if (fTest)
                {
                    // The last row of every group is forced to 99, so it gets no DINT binary and
                    // serves only to close the group. That row must carry a MAX, otherwise an
                    // error is raised.
                    aRow["PRIORITY"] = 99.0; // all groups end with prirority 99 so that they are not taken into the final setout names - only there for grouping sets
                    if (aRow.MAX == 1e+30)
                    {
                        PimsMessage ftmp = new PimsMessage("IDS_E672", new string[] { }, "", "", new string[] { aRow.Name, aRow.Text });
                        PimsSession.Singleton.PimsMessages.Add(ftmp);
                        error = true;
                    }
                }
            }
            if (error) { return; }

            // Add the forcing variable column to the mip table
            PimsTableColumn xColArr = MIP.AddColumn("BV");
            foreach (PimsTableRow aRow in pTbl.Rows)
            {
                // Rows at 99 get no binary. Only rows below 99 get a DINT variable declared as 0/1
                // in MIP.
                if (aRow["PRIORITY"] >= 99.0) { continue; }     // forces one way else the constraint fails (LHS to big leaving RHS to small)

                varName = this.nameConcat("DINT", aRow.Name);
                PimsTableRow PIMStmp = MIP.AddRow(varName);
                PIMStmp[xColArr] = 1.0;		// fix DINT to be 0 or 1  as always
            }

            // Check for extended column types
            // currently only MAX is rewrapped in model... -- probably could be other quantities
            bool haveMaxPeriod = false;

            // Period-specific MAX columns are honoured only for PPIMS models or for sub-models of
            // an XPIMS main model. Elsewhere a single pass builds period-free names.
            if (this.ModelType == PimsModelType.PPIMS || ((this.MainModel.ModelType == PimsModelType.XPIMS) && (this != this.MainModel)))
                foreach (PimsTableColumn tc_pTbl in pTbl.Columns)
                {
                    if (haveMaxPeriod) { break; }
                    if (tc_pTbl.Field[0] != Keys[22]) { continue; }  // turned on in XLP parser
                    if (tc_pTbl.Field[1] == null) { continue; }
                    // only process if period has a unique named column
                    foreach (PimsTableRow tr_pTbl in pTbl.Rows)
                        if (tr_pTbl[tc_pTbl] != 1e+30) { haveMaxPeriod = true; break; }
                }

            foreach (PimsPeriod aPeriod in Tags.PeriodTagList)
            {
                string piname = "";
                if (haveMaxPeriod)
                {
                    piname = aPeriod.Name;
                    this.periodContext = aPeriod;
                }

                // blend column may not be multipled by period, make sure only generated once (when period specific if appropriate)
                foreach (PimsTableRow aRow in pTbl.Rows)
                {
                    string sbname = "SELL";
                    // TYPE 1 or 3 maps to the PURC column prefix. Every other TYPE maps to SELL.
                    if (aRow["TYPE"] == 1.0 || aRow["TYPE"] == 3.0) { sbname = "PURC"; }

                    varName = nameConcat(sbname, aRow.Name, piname); // substantive column
                    ROWS.AddColumn(varName);

                    // Skip over where this group is for forcing out the DINT if a single gasoline is 100%, 0% or whatever
                    if (aRow["PRIORITY"] >= 99.0) { continue; }    // no forcer columns for 99.0 priorities
                    sbname = "DINT";
                    varName = nameConcat(sbname, aRow.Name, piname);
                    ROWS.AddColumn(varName);
                }

                foreach (PimsTableRow aRow in pTbl.Rows)
                {
                    // Check to see if lower bound badge tag has been relaxed
                    string cbname = "GINT";
                    // only need lower bound badge for cases where group is not forced, otherwise automatically all or nothing as !GINT will always be true for code groups other than the first
                    if (aRow["PRIORITY"] < 99.0)
                    {
                        varName = this.nameConcat(cbname, aRow.Name, piname);
                        ROWS.AddRow(varName); // makes sense to only add one, go through list of upper bounds
                    }

                    // Check to see if upper bound badge tag has been relaxed
                    cbname = "LINT";
                    // Do not forget first entry in list!!!
                    if (aRow.Index < pTbl.Rows.RowList.Count)
                    {
                        ncRow = (PimsTableRow)pTbl.Rows.RowList[aRow.Index];
                        varName = nameConcat(cbname, ncRow.Name, piname);
                        ROWS.AddRow(varName);
                    }
                }

                // Write out the blend blending definition for the lower and upper bounds of sales/purchases
                string caninrow = "";
                foreach (PimsTableRow aRow in pTbl.Rows)
                {
                    if (aRow.Index < pTbl.Rows.RowList.Count)
                    {
                        ncRow = (PimsTableRow)pTbl.Rows.RowList[aRow.Index];
                    }
                    else { ncRow = null; }

                    double lbbadge = aRow.MAX;
                    // A missing MAX defaults to 1000 for both the lower badge here and the upper
                    // badge below.
                    if (lbbadge == 1e+30) { lbbadge = 1000.0; }

                    varName = nameConcat("GINT", aRow.Name, piname);
                    string lname = "SELL";
                    if (aRow["TYPE"] == 1.0 || aRow["TYPE"] == 3.0) { lname = "PURC"; }
                    string sname = nameConcat(lname, aRow.Name, piname);

                    if (aRow["PRIORITY"] < 99.0)
                    {
                        caninrow = nameConcat("DINT", aRow.Name, piname);
                        // GINT holds the quantity minus MAX times DINT. If DINT is 0 the quantity
                        // is free of this term, and if DINT is 1 the quantity is measured against
                        // MAX.
                        ROWS[varName, caninrow] = -1.0 * lbbadge;
                        ROWS[varName, sname] = 1.0;
                    }
                    // skip for last element in list
                    if (ncRow != null)
                    {
                        varName = nameConcat("LINT", ncRow.Name, piname);
                        lname = "SELL";
                        if (ncRow["TYPE"] == 1.0 || ncRow["TYPE"] == 3.0) { lname = "PURC"; }
                        sname = nameConcat(lname, ncRow.Name, piname);
                        // The next row's LINT is tied to the current DINT only when both rows are
                        // in the same group with non-decreasing priority. caninrow still names the
                        // last DINT built, which can come from an earlier row.
                        if (ncRow["GROUP"] == aRow["GROUP"] && ncRow["PRIORITY"] >= aRow["PRIORITY"])
                        {
                            // just sell, last 2 of last group = 1.0
                            double ubbadge = ncRow.MAX;
                            if (ubbadge == 1e+30) { ubbadge = 1000.0; }

                            ROWS[varName, sname] = 1.0;
                            ROWS[varName, caninrow] = -1.0 * ubbadge; // -1000 * DINT1 >= LINT2 - SELL2  at least for HVGO   / not fully clear why yet...
                        }
                    } // skip if ncRow.Pointer == NULL
                } // for aRow

                // Without period-specific MAX values, one pass with empty period names covers
                // every period.
                if (!haveMaxPeriod) { break; }  // no need to go through loop if no tags are being re-applied and substituted into the rows.
            } // foreach aPeriod

            this.periodContext = null;
        } // end BldPriority()

        //!< Simply moves the portion of the name that is critical for priority setting to the ColumnTag class on the PimsTableColumn.
        public void ParsePriorityColumnTags()
        {
            PimsTable pTbl = this.GetTable("PRIORITY");
            // In extended mode, names are split on ':', so a column such as MAX:PRD1 yields the
            // tag and the period as separate fields.
            if (this.Settings.ExtendedTags == true) // Column Tag mechanism to break into predefined fields was removed in 5.06.
            {
                // extended naming convention allows MAX:PRD1 for maximum constraint on variable within priority-level grouping
                foreach (PimsTableColumn aTCol in pTbl.Columns)
                {
                    string[] tstr = aTCol.Name.Split(':');
                    aTCol.Field.LoadSet(tstr);
                    if (aTCol.Field[0] == Keys[22])
                    { // MAX tag
                        aTCol.ColumnTypeCode = 22;
                        aTCol.SystemKey.Value = aTCol.Field[0]; // tag name
                        if (aTCol.Field.Count > 1) { aTCol.Period.Value = aTCol.Field[1]; }
                    }
                }
            }
            else
            {
                // simple naming convention allows MAXPRD1 for maximum constraint on variable within priority-level grouping
                foreach (PimsTableColumn aTCol in pTbl.Columns)
                {
                    // A column named exactly as the MAX key keeps one field and has no period.
                    if (aTCol.Name == Keys[22])
                    {
                        aTCol.Field.Add(aTCol.Name);
                        aTCol.SystemKey.Value = aTCol.Name;
                        aTCol.ColumnTypeCode = 22;
                    }
                    else
                    {
                        string aName = aTCol.Name;
                        // In simple mode, a name that starts with the MAX key takes everything
                        // after its first three characters as the period.
                        if (aName.StartsWith(Keys[22], false, this.englishCulture))
                        {
                            aTCol.Field.Add(Keys[22]);
                            aTCol.SystemKey.Value = Keys[22];
                            aTCol.ColumnTypeCode = 22;
                            aTCol.Period.Value = aTCol.Name.Substring(3);
                            aTCol.Field[1] = aTCol.Period.Value;
                        }
                    }
                    // Columns with no recognised type keep their whole name as their only field.
                    if (aTCol.ColumnTypeCode == -1) { aTCol.Field.Add(aTCol.Name); }
                }
            }

            // Identify the MAX
            pTbl.AddSystemColumnKey(Keys[22], 22);

            // Run period functions
            pTbl.ProcessPeriodicity();
        } // end ParsePriorityColumnTags


        /* each blending component code is treated as a property.  Instead of BLEND being the only property,
           now things like the specific gravity can be determined by drumming in more pressure onto the mixing
           problem */
        /// <summary>
        /// This member function helps to ensure compatibility with the original XLP class structure.  With the introduction
        /// of the new naming convention, the formula pie has become redundant.  Therefore, whenever an ingredient is specified
        /// as part of the formula recipie/spec pie, this class member ensures that the legacy data gets transferred into the
        /// correct table... which is the blend formula table/section.
        /// </summary>
        public void ConvertFormulatoSpec()
        {
            // An empty BLENDS table means there is nothing to convert.
            if (this.BLENDS.Rows.RowList.Count == 0) { return; }
            PimsTable BLNMIX = this.BLNMIX, BLNSPEC = this.BLNSPEC, BLENDS = this.BLENDS, PGUESS = this.PGUESS, PINV = this.PINV,
                PSPAN = this.PSPAN;

            ArrayList newSpec = new ArrayList();
            PimsTableColumn bSpc = BLENDS.Columns["SPEC"];
            PimsTableColumn bFrm = BLENDS.Columns["FORM"];
            foreach (PimsTableRow aRow in BLENDS.Rows)
            {
                // Only formula blends are candidates. One becomes a specification blend as soon as
                // any of its BLNMIX components is itself marked SPEC in BLENDS.
                if (aRow[bFrm] == 1e+30) { continue; }
                PimsTableRow aBRow = BLNMIX.Rows[aRow.Name];
                if (aBRow == null) { continue; }  // if no blending components for this blend exist, this will trigger
                foreach (PimsTableColumn alnmx in BLNMIX.Columns)
                {
                    if (aBRow[alnmx] == 1e+30) { continue; }
                    PimsTableRow aBRow2 = BLENDS.Rows[alnmx.Name];
                    if (aBRow2 == null) { continue; }  // if no matching blend names in BLENDS table for materials/bubbles in column
                    if (aBRow2[bSpc] == 1e+30) { continue; } // blend somehow not specified at all, skip over
                    // have one to convert
                    newSpec.Add(aRow.Name);
                    // FORM is cleared and SPEC is set to 1. The blend is recorded once, because
                    // the loop breaks after the first qualifying component.
                    aRow[bFrm] = 1e+30;
                    aRow[bSpc] = 1.0;
                    PimsMaterial aPim = Tags.Materials(aRow.Name);
                    if (aPim == null) { break; }
                    aPim.BlendType = BlendType.Specification;
                    break;
                }
            }

            double zcut = .001;
            // Tabulate specification components for this blend array
            foreach (string s in newSpec)
            {
                PimsTableColumn aCol = BLNSPEC.AddColumn(s);
                PimsTableColumn aCol2 = BLNMIX.Columns[s];
                if (aCol2 == null) { continue; }
                foreach (PimsTableRow aRow in BLNMIX.Rows)
                {
                    if (aRow[aCol2] == 1e+30) { continue; }
                    // Once a specification is found, fill out the ingredient column
                    // Create an entry for quality index based on the current Quality
                    PimsQuality qIndex = Tags.AddQuality(aRow.Name, BLNMIX);
                    // Each new quality is set by weight or by volume to match the model's basis.
                    qIndex.WeightQuality = !Settings.VolumeBasis;
                    PimsTableRow dRow = BLNSPEC.AddRow(nameConcat("N", aRow.Name));
                    BLNSPEC.ParseRowTag(dRow);
                    // Each component fraction becomes a percentage less 0.001, written to a row
                    // named N plus the component. For example, 0.25 becomes 24.999.
                    dRow[aCol] = aRow[aCol2] * 100.0 - zcut;
                }
            }
            // Tabulate iteration guesses for blending components to use in the prior functions
            foreach (string s in newSpec)
            {
                PimsTableRow dRow = BLNMIX.Rows[s];  // grab blend table for each with specs
                if (dRow == null) { continue; }
                foreach (PimsTableColumn dCol in BLNMIX.Columns)
                {     // find components of that blend table (eg SA, etc)
                    if (dRow[dCol] == 1e+30) { continue; }
                    PimsTableColumn bCol = BLNSPEC.Columns[dCol.Name];
                    if (bCol == null) { continue; }
                    PimsTableRow wRow = PGUESS.AddRow(s);  // add the row to PGUESS for this blend name (eg 'IndA')
                    PGUESS.ParseRowTag(wRow);
                    foreach (PimsTableRow sRow in BLNSPEC.Rows)
                    {
                        if (sRow[bCol] == 1e+30) { continue; }
                        if (sRow.Quality.Value == null) { continue; }      // sg, etc
                        // Additive qualities and rows without a quality get no guesses.
                        if (Tags.Additives(sRow.Quality.Value) != null) { continue; }
                        // add column to columns list for PGUESS table, set rol value
                        PimsTableColumn dCol2 = PGUESS.AddColumn((string)sRow.Quality);
                        if (wRow[dCol2] == 1e+30)
                        {
                            // A quality guess of 999 is written only where PGUESS has no value
                            // yet, so guesses supplied by the user are kept.
                            wRow[dCol2] = 999.0;
                        }
                        PGUESS.ParseColumnTag(dCol2);
                    }
                }
            }

            // On gasoline blend pools with final RON and then segregated butane blends, RON when listed in PG list, PINV product with
            // BLNR1 causes it to get multiplied by butane blend, to make it unrealisticly high without taking exchange into account.
            // This needs to be done only if the BLNR1 hack is valid: and in volume basis this is not the case for weight qualities
            if (HaveTable("BLENDS") && (this.Settings.RECINVSP != 0) && (IsPeriodic == true))
            {
                foreach (PimsTableRow aRow in PGUESS.Rows)
                {                           // if it has a tail name (period), not inv
                    // Period-tagged guess rows and rows that already carry SPG are skipped. Only
                    // untagged rows of specification blends held in PINV are checked for weight
                    // qualities.
                    if (aRow.Period.Value != null) { continue; }
                    if (aRow["SPG"] != 1e+30) { continue; }
                    PimsTableRow fRow = PINV.Rows[aRow.Name];     // grab PINV row corresponding to pguess row
                    if (fRow == null) { continue; }
                    PimsMaterial feed = Tags.Materials(aRow.Name);
                    if (feed == null || feed.BlendType != BlendType.Specification) { continue; }

                    foreach (PimsTableColumn aCol in PGUESS.Columns)
                        if (aCol.Name != "SPG" && aRow[aCol] != 1e+30)
                        {
                            PimsQuality aQ = Tags.Qualities(aCol.Name);
                            if (aQ == null || aQ.WeightQuality == false) { continue; }
                            PimsMessage ftmp = new PimsMessage("IDS_W077", new string[] { "BLNMIX", "BLNSPEC", "BLNPROP" }, aRow.Name, aCol.Name, new string[] { aRow.Name });
                            PimsSession.Singleton.PimsMessages.Add(ftmp);
                        }
                } // end foreach aRow

                // rundown blends, make sure all found here are either output g/l or mass, or warning given as above
                bool blnp = false;
                ArrayList bln_arr = new ArrayList();
                if (PINV != null)
                    foreach (PimsTableRow fpRow in PINV.Rows)
                    {
                        PimsMaterial dpb = Tags.Materials(fpRow.Name);
                        if (dpb != null && dpb.BlendType == BlendType.Specification)
                        {
                            blnp = true;
                            bln_arr.Add(dpb.Name);
                        }
                    }

                if (blnp)
                {  // if there are blend stocks with specifications, with potential recursion issues...
                    // With RECINVSP 2, every PSPAN row that references such a blend stock is an
                    // error. Every quality that is not an output quality needs a recursion guess,
                    // otherwise it is also an error.
                    if (this.Settings.RECINVSP == 2 && IsPeriodic == true)
                    {   // in this case, it throws an E on each ocurrence until PSPAN is taken out or tag =0 is set
                        if (PSPAN != null)
                        {
                            foreach (PimsTableRow f2pRow in PSPAN.Rows)
                            {
                                if (bln_arr.Contains(f2pRow.Field[1]))
                                {
                                    PimsMessage ftmp = new PimsMessage("IDS_E238_1", new string[] { "PSPAN" }, "", "", new string[] { });
                                    PimsSession.Singleton.PimsMessages.Add(ftmp);
                                }
                            }
                        }
                        if (BLNSPEC != null)
                        {
                            foreach (string bstr in bln_arr)
                            {
                                PimsMaterial bmat = Tags.Materials(bstr);
                                PimsTableColumn bcol = BLNSPEC.Columns[bstr];

                                // A stock that is neither recursed nor used as a component in
                                // BLNSPEC needs no guesses.
                                if (!bmat.IsRecursed && bcol == null) { continue; }  // means that feed never gets used as a blend component, don't worry.
                                if (!bmat.IsRecursed)
                                {
                                    PimsMessage ftmp = new PimsMessage("IDS_E239_1", new string[] { "PGUESS", "PINV" }, "", "", new string[] { bstr });
                                    PimsSession.Singleton.PimsMessages.Add(ftmp);
                                    continue;
                                }
                                // rundown PG blend tables, and find set qualities
                                foreach (PimsTableRow bpRow in BLNSPEC.Rows)
                                {
                                    if (bpRow[bcol] == 1e+30) { continue; }
                                    if (bpRow.Quality.Value == null) { continue; }
                                    PimsQuality aqual = Tags.Qualities(bpRow.Quality.Value);
                                    if (aqual != null && aqual.AbmlOutputQuality) { continue; }

                                    PimsRecursion r = GetRecursion((string)bpRow.Quality, bstr);
                                    if (r == null)
                                    {  // means no PG has been specified
                                        PimsMessage ftmp = new PimsMessage("IDS_E239_2", new string[] { "PGUESS", "PINV" }, bpRow.Name, bcol.Name, new string[] { bpRow.Field[1], bcol.Name });
                                        PimsSession.Singleton.PimsMessages.Add(ftmp);
                                    }
                                }
                            }
                        }
                    }
                    // With RECINVSP 1, missing guesses for output qualities are copied from the
                    // specification values. One warning is given per blend, not one per quality.
                    if (this.Settings.RECINVSP == 1 && IsPeriodic == true && BLNSPEC != null)
                    {   // fill in missing guesses of output qualities from the blend specifications
                        foreach (string gstr in bln_arr)
                        {
                            PimsMaterial gmat = Tags.Materials(gstr);
                            PimsTableColumn gcol = BLNSPEC.Columns[gstr];
                            if (gcol == null) { continue; }
                            bool firstMsg = true;
                            foreach (PimsTableRow gsRow in BLNSPEC.Rows)
                            {
                                if (gsRow[gcol] == 1e+30) { continue; }
                                if (gsRow.Quality.Value == null) { continue; }
                                PimsQuality gqual = Tags.Qualities((string)gsRow.Quality);
                                if (gqual == null || !gqual.AbmlOutputQuality) { continue; }
                                if (GetRecursion((string)gsRow.Quality, gstr) != null) { continue; }

                                PimsTableRow gRow = PGUESS.AddRow(gstr);
                                PGUESS.ParseRowTag(gRow);
                                PimsTableColumn gqCol = PGUESS.AddColumn((string)gsRow.Quality);
                                // An existing guess is never overwritten.
                                if (gRow[gqCol] == 1e+30)
                                {
                                    gRow[gqCol] = gsRow[gcol];
                                }
                                PGUESS.ParseColumnTag(gqCol);
                                if (firstMsg)
                                {
                                    firstMsg = false;
                                    PimsMessage ftmp = new PimsMessage("IDS_W169", new string[] { "BLNSPEC", "BLEND" }, gsRow.Name, gcol.Name, new string[] { gcol.Name });
                                    PimsSession.Singleton.PimsMessages.Add(ftmp);
                                }
                            }
                        }
                    }
                }
            }
            // Remove lagging entries from the blend properties
            foreach (PimsTableColumn qbCol in BLNSPEC.Columns)
            {
                PimsMaterial aPim = Tags.Materials(qbCol.Name);
                if (aPim == null || aPim.BlendType == BlendType.Specification) { continue; }

                foreach (PimsTableRow qsRow in BLNSPEC.Rows)
                {
                    if (qsRow[qbCol] == 1e+30) { continue; }
                    qsRow[qbCol] = 1e+30;
                    PimsMessage ftmp = new PimsMessage("IDS_W090", new string[] { "BLNSPEC" }, qsRow.Name, qbCol.Name, new string[] { qbCol.Name });
                    PimsSession.Singleton.PimsMessages.Add(ftmp);
                }
            }
        } // end ConvertFormulatoSpec()

        /// <summary>
        /// Tracking the movement of a given blend through a series of period extended pools is such a complex problem...
        /// Here, for a quality specification, just create a linear approximation that the user must supply, i.e. 
        /// in a non-snytehic environment there is a set ratio of blend component to blend quality (e.g. cat reformate to RON)
        /// a linear approximation reduces the solver time, (that has to be paid for before or after the blend problem)
        /// An alternative approach is to iterate, but this can be time consuming.  Other alternatives could be to price
        /// the blends, such that pricing the blend at the market price for the product would allow the logistics model
        /// to work a bit more if downgrading the homogeneity in the pipeline (if crossover penalties are not to the point
        /// where spec grades are backed out drastically) would have been profitable.
        /// </summary>
        public void ConvertPropToIndexSpec()
        {
            bool gteq = false;
            bool gaz = false;
            string xstring = "";
            PimsTable aBSPEC = null;
            PimsTable ZBSPEC = null;

            // ModelType 0 handles only the plain BLNSPEC table.
            if (this.ModelType == 0)
            {
                xstring = "BLNSPEC";
                aBSPEC = this.GetTable(xstring);
                if (aBSPEC == null) { return; }
                ZBSPEC = aBSPEC.ReplicateTable("ZBLNSPEC");
                // Pass one - find the row names and elements to process
                foreach (PimsTableRow aRow in aBSPEC.Rows)
                {
                    // Only rows whose names start with X or N are passed for conversion. All other
                    // rows are carried over through the replica.
                    if (!aRow.Name.StartsWith("X", false, this.englishCulture) &&
                        !aRow.Name.StartsWith("N", false, this.englishCulture)) { continue; }
                    gteq = ConvertPropBlnspec(aRow.Name, aRow.Field[1], aBSPEC, ref ZBSPEC, null, true);
                    if (gteq) { gaz = true; }
                }

                // After search, write out the new blend specification elements
                if (gaz)
                {
                    // The table is rebuilt from the replica only when at least one row converted.
                    // The replica is removed in every case.
                    aBSPEC.Clear();
                    foreach (PimsTableRow qsRow in ZBSPEC.Rows)
                    {
                        PimsTableRow qsRow2 = aBSPEC.AddRow(qsRow.Name, qsRow.Text);
                        foreach (PimsTableColumn qbCol in ZBSPEC.Columns)
                        {
                            PimsTableColumn qbCol2 = aBSPEC.AddColumn(qbCol.Name);
                            qsRow2[qbCol2] = qsRow[qbCol];
                        }
                    }
                }
                RemoveTable(ZBSPEC);
                return;
            }

            if (this.ModelType == PimsModelType.PPIMS)
            {   // repeat for blend and periodic blend tables
                // For PPIMS, the same conversion runs on BLNSPEC and then on PBLNSPEC. Either
                // table may be absent.
                for (int i = 0; i < 2; i++)
                {
                    gteq = false;
                    gaz = false;
                    if (i == 0) { xstring = "BLNSPEC"; }
                    else if (i == 1) { xstring = "PBLNSPEC"; }
                    aBSPEC = GetTable(xstring);
                    if (aBSPEC != null)
                    {
                        ZBSPEC = aBSPEC.ReplicateTable("ZBLNSPEC");
                        foreach (PimsTableRow aRow in aBSPEC.Rows)
                        {
                            if (!aRow.Name.StartsWith("X", false, this.englishCulture) &&
                                !aRow.Name.StartsWith("N", false, this.englishCulture)) { continue; }
                            gteq = ConvertPropBlnspec(aRow.Name, aRow.Field[1], aBSPEC, ref ZBSPEC, null, true);
                            if (gteq) { gaz = true; }
                        }

                        if (gaz)
                        {
                            aBSPEC.Clear();
                            foreach (PimsTableRow qsRow in ZBSPEC.Rows)
                            {
                                PimsTableRow qsRow2 = aBSPEC.AddRow(qsRow.Name, qsRow.Text);
                                foreach (PimsTableColumn qbCol in ZBSPEC.Columns)
                                {
                                    PimsTableColumn qbCol2 = aBSPEC.AddColumn(qbCol.Name);
                                    qsRow2[qbCol2] = qsRow[qbCol];
                                }
                            }
                        }
                        RemoveTable(ZBSPEC);
                    } // end if not null aBSPEC
                }
                return;
            }

            if (this.ModelType == PimsModelType.MPIMS || this.ModelType == PimsModelType.XPIMS)
            {   // repeat for global/local tables
                for (int i = 0; i < 2; i++)
                {
                    gteq = false;
                    gaz = false;
                    if (i == 0)
                    {
                        xstring = "GBLNSPEC";
                        aBSPEC = GetTable(xstring);
                        if (aBSPEC == null) { continue; }
                        ZBSPEC = aBSPEC.ReplicateTable("ZBLNSPEC");
                        // The global table is converted as a whole in a single call.
                        gaz = ConvertPropGBlnspec(aBSPEC, ref ZBSPEC, true);
                    }
                    else if (i == 1)
                    {
                        xstring = "BLNSPEC";
                        aBSPEC = GetTable(xstring);
                        if (aBSPEC == null) { continue; }
                        ZBSPEC = aBSPEC.ReplicateTable("ZBLNSPEC");
                        foreach (PimsModel aModel in MainModel.Tags.ModelTagList)
                        {
                            string plantName = aModel.Name;
                            foreach (PimsTableRow aRow in aBSPEC.Rows)
                            {
                                // Local rows are converted plant by plant, so each row is handled
                                // only under its own plant name.
                                if ((string)aRow.Plant != plantName) { continue; }
                                if (!aRow.Name.StartsWith("X", false, this.englishCulture) &&
                                    !aRow.Name.StartsWith("N", false, this.englishCulture)) { continue; }
                                gteq = ConvertPropBlnspec(aRow.Name, aRow.Field[1], aBSPEC, ref ZBSPEC, plantName, true);
                                if (gteq) { gaz = true; }
                            }
                        }
                    }

                    if (gaz)
                    {
                        aBSPEC.Clear();
                        foreach (PimsTableRow qsRow in ZBSPEC.Rows)
                        {
                            PimsTableRow qsRow2 = aBSPEC.AddRow(qsRow.Name, qsRow.Text);
                            foreach (PimsTableColumn qbCol in ZBSPEC.Columns)
                            {
                                PimsTableColumn qbCol2 = aBSPEC.AddColumn(qbCol.Name);
                                qsRow2[qbCol2] = qsRow[qbCol];
                            }
                        }
                    }
                    RemoveTable(ZBSPEC);
                } // end global or local loop
            } // end global/local if check

        } // end ConvertPropToIndexSpec
        #endregion
    }
}
