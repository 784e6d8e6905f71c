/*
 * Adds blend property routines to the PimsModel partial class. ABMLSetOrder builds a temporary
 * dependency table from the ABML correlation, ABML map and RFG tags, then gives each correlation
 * and map an evaluation Order and End flag. CalcFromProp, CalcFromIndex and FindRoot convert
 * values through property calculators or quality indexes, and the two UpdateBounds methods use
 * them to carry one variable's bounds and value over to a second variable before applying SCALE
 * limits and optional bound adjustment. LoadNonDefaultSetting parses settings XML into a DataTable
 * through ProcessNodeList. ReadSolutionFilFile reads a binary marginal file into lists of rows
 * whose marginals exceed a threshold. Problems are reported as PimsMessage entries on the session
 * singleton, except in ReadSolutionFilFile, which reports through the delegate it is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Data;

using BelneLia.Psc.PimsModelContainer;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Class to design the Model Data
    /// </summary>
    public partial class PimsModel : PimsGlobalObject
    {
        #region Methods

        /// <summary>
        /// Sets the ABML order.
        /// </summary>
        public void ABMLSetOrder()
        {
            // Does nothing when there are no ABML correlations. Otherwise every correlation, ABML
            // map and RFG gets a row in a temporary table, and every property gets a column; -1
            // marks a row that produces the property and a positive value marks a row that still
            // waits on it. Rows are then released pass by pass as their waits reach zero, and the
            // pass number becomes the Order written back to the tags.
            if (this.Tags.ABMLCorrTagList.Count == 0)
            {
                return;
            }
            // The table is local scratch space; only the Order and End values copied out at the
            // end, the map tags added from ABMLMAP and any messages outlive this call.
            PimsTable tbl = new PimsTable(this, "TEMP");
            // Status holds each row's state: 1 means waiting, 0 means ready to release in the
            // current pass, and -1 means already released.
            PimsTableColumn sts = tbl.AddColumn("Status");
            // IORDER and IEND receive each released row's pass number and end flag, which are
            // later copied into Order and End.
            PimsTableColumn iord = tbl.AddColumn("IORDER");
            PimsTableColumn iend = tbl.AddColumn("IEND");
            PimsTableColumn col = null;
            // Names of every property that some correlation produces; used below to decide which
            // inputs count as dependencies.
            List<string> outPropsList = new List<string>();

            PimsABMLCorrelation corr;
            PimsTableRow newRow;

            // Columns for correlation outputs come first; null slots within nOutProps are skipped.
            foreach (PimsABMLCorrelation t in this.Tags.ABMLCorrTagList)
            {
                for (int i = 0; i < t.nOutProps; i++)
                {
                    if(t.OutProps[i] != null)
                    {
                        tbl.AddColumn(t.OutProps[i]);
                        outPropsList.Add(t.OutProps[i]);
                    }
                }
            }
            // Each ABMLMAP row also creates a map tag: Field[1] is the property it reads, Field[0]
            // the one it writes, and the columns the row has entries in become its blend list.
            foreach (PimsTableRow r in this.ABMLMAP.Rows)
            {
                tbl.AddColumn(r.Field[0]);
                tbl.AddColumn(r.Field[1]);
                PimsABMLMap map = this.Tags.AddABMLMap(r.Name);
                map.InProp = r.Field[1];
                map.OutProp = r.Field[0];
                foreach (PimsTableColumn col1 in r.SparseColumnEntries)
                {
                    map.Blends.Add(col1.Name);
                }
            }
            // RFG input properties get columns too; empty names are skipped.
            foreach (PimsRFG r in this.Tags.RFGTagList)
            {
                for (int i = 0; i < r.NumInProps; i++)
                {
                    if (r.Properties[i] != "")
                    {
                        tbl.AddColumn(r.Properties[i]);
                    }
                }
            }
            // First row group: one row per correlation.
            foreach (PimsABMLCorrelation t in this.Tags.ABMLCorrTagList)
            {
                newRow = tbl.AddRow(t.Name);
                // Index correlations start in state 0 with no input marks, so they are released
                // before the ordering loop and end up with Order 0; their outputs are still marked
                // -1 below.
                if (t.IsIndexCorrelation)
                {
                    newRow[sts] = 0.0;
                }
                else
                {
                    newRow[sts] = 1.0;
                    for (int i1 = 0; i1 < t.nInProps; i1++)
                    {
                        // An input counts as a dependency only when a correlation produces it
                        // directly, or when it is the output of a map whose input a correlation
                        // produces.
                        bool set = false;
                        if (t.InProps[i1] != null)
                        {
                            if (!outPropsList.Contains(t.InProps[i1]))
                            {
                                foreach (PimsABMLMap map in this.Tags.ABMLMapTagList)
                                {
                                    if (t.InProps[i1] == map.OutProp && outPropsList.Contains(map.InProp))
                                    {
                                        set = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                set = true;
                            }
                            if (set)
                            {
                                // An input property with no column is skipped.
                                col = tbl.Columns[t.InProps[i1]];
                                if (col != null)
                                {
                                    // A cell already holding -1 is reported with IDS_E648 rather
                                    // than overwritten.
                                    if (newRow[col] == -1.0)
                                    {
                                        PimsMessage msg = new PimsMessage("IDS_E648", new string[] { "ABML" }, "", "",
                                                                          new string[] { t.InProps[i1], t.Name });
                                        PimsSession.Singleton.PimsMessages.Add(msg);
                                    }
                                    else
                                    {
                                        newRow[col] = 1.0;
                                    }
                                }
                            }
                        }
                    }
                }
                // Outputs are marked -1 for every correlation, index or not; a property the same
                // correlation also reads (cell already 1) raises IDS_E648 instead.
                for (int i2 = 0; i2 < t.nOutProps; i2++)
                {
                    if (t.OutProps[i2] != null)
                    {
                        col = tbl.Columns[t.OutProps[i2]];
                        if (col != null)
                        {
                            if (newRow[col] == 1.0)
                            {
                                PimsMessage msg = new PimsMessage("IDS_E648", new string[] { "ABML" }, "", "",
                                                                  new string[] { t.OutProps[i2], t.Name });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            else
                            {
                                newRow[col] = -1.0;
                            }
                        }
                    }
                }
            }
            // Second row group: one waiting row per map. A map with an empty blend list gets no
            // marks, so it is released on the first pass.
            foreach (PimsABMLMap map in this.Tags.ABMLMapTagList)
            {
                newRow = tbl.AddRow(map.Name);
                newRow[sts] = 1.0;
                if (map.Blends.Count > 0)
                {
                    // The map's input is a dependency only when some correlation produces it.
                    if (outPropsList.Contains(map.InProp))
                    {
                        col = tbl.Columns[map.InProp];
                        if (col != null)
                        {
                            if (newRow[col] == -1.0)
                            {
                                PimsMessage msg = new PimsMessage("IDS_E648", new string[] { "ABMLMAP" }, "", "",
                                                                  new string[] { map.InProp, "ABMLMAP" });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            else
                            {
                                newRow[col] = 1.0;
                            }
                        }
                    }
                    col = tbl.Columns[map.OutProp];
                    if (col != null)
                    {
                        if (newRow[col] == 1.0)
                        {
                            PimsMessage msg = new PimsMessage("IDS_E648", new string[] { "ABMLMAP" }, "", "",
                                                              new string[] { map.OutProp, "ABMLMAP" });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                        else
                        {
                            newRow[col] = -1.0;
                        }
                    }
                }
            }
            // Third row group: RFGs only consume, marking each named input property with 1 and
            // never producing anything.
            foreach (PimsRFG rfg in this.Tags.RFGTagList)
            {
                newRow = tbl.AddRow(rfg.Name);
                newRow[sts] = 1.0;
                for (int i = 0; i < rfg.NumInProps; i++)
                {
                    if (rfg.Properties[i] != "")
                    {
                        col = tbl.Columns[rfg.Properties[i]];
                        if (col != null)
                        {
                            if (newRow[col] == -1.0)
                            {
                                PimsMessage msg = new PimsMessage("IDS_E648", new string[] { "RFG" }, "", "",
                                                                  new string[] { rfg.PropName[i].ToString(), "RFG" });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            else
                            {
                                newRow[col] = 1.0;
                            }
                        }
                    }
                }
            }
            // Turns each consumer mark into a wait count. In every column except Status, the
            // number of -1 producers is written into the positive cells of waiting rows; for
            // example, a property produced by two correlations and read by one RFG leaves that
            // RFG's cell at 2.
            foreach (PimsTableColumn c in tbl.Columns)
            {
                if (c.Name == "Status")
                    continue;
                int zerocounter = 0;
                foreach (PimsTableRow r in c.SparseRowEntries)
                {
                    if (r[c] < 0.0)
                        zerocounter++;
                }
                if (zerocounter > 0)
                {
                    foreach (PimsTableRow r in c.SparseRowEntries)
                    {
                        if (r[sts] == 1.0 && r[c] > 0.0)
                        {
                            r[c] = zerocounter;
                        }
                    }
                }
            }
            // Releases the index correlations before ordering. Each of their -1 producer cells
            // lowers the matching positive counts of waiting rows by one, and the row is then
            // marked released with IORDER and IEND set to 0.
            foreach (PimsTableRow r in tbl.Rows)
            {
                if (r[sts] == 0.0)
                {
                    foreach (PimsTableRow r1 in tbl.Rows)
                    {
                        if (r1[sts] == 1.0)
                        {
                            foreach (PimsTableColumn c in tbl.Columns)
                            {
                                if (r1[c] != 1.0e30 && r1[c] > 0.0 && r[c] < 0.0)
                                {
                                    r1[c] = r1[c] + r[c];
                                }
                            }
                        }
                    }
                    // State -1 keeps the row out of the waiting and ready checks in the loop
                    // below.
                    r[sts] = -1.0;
                    r[iord] = 0.0;
                    r[iend] = 0.0;
                }
            }
            // Each pass first flags as ready any waiting row with no positive cells left, then
            // releases those rows, lowering the counts of waiting rows that consume what they
            // produce. Passes are numbered from 2. Example: if A produces P and B reads P, pass 2
            // releases A and drops B's count from 1 to 0, then pass 3 releases B; A gets Order 2
            // and End 0, B gets Order 3 and End 1.
            bool track = true;
            int order = 2;
            int done = 1;
            // The loop goes on only while a released row saw some row still waiting. Rows caught
            // in a cycle never reach zero, so a pass finds nothing ready, track stays false and
            // those rows stay in state 1.
            while (track)
            {
                track = false;
                foreach (PimsTableRow r in tbl.Rows)
                {
                    bool allZero = true;
                    if (r[sts] == 1.0)
                    {
                        foreach (PimsTableColumn c in tbl.Columns)
                        {
                            // Cells equal to 1.0e30 are not counted as waits.
                            if (c != sts && r[c] != 1.0e30 && r[c] > 0.0)
                            {
                                allZero = false;
                                break;
                            }
                        }
                        if (allZero)
                            r[sts] = 0.0;
                    }
                }
                foreach (PimsTableRow r in tbl.Rows)
                {
                    if (r[sts] == 0.0)
                    {
                        // done drops to 0 when this row lowers any waiting row's count, so IEND is
                        // 1 only for rows whose outputs no still-waiting row reads.
                        done = 1;
                        foreach (PimsTableRow r1 in tbl.Rows)
                        {
                            if (r1[sts] == 1.0)
                            {
                                foreach (PimsTableColumn c in tbl.Columns)
                                {
                                    if (c != sts && r1[c] != 1.0e30 && r1[c] > 0.0 && r[c] < 0.0)
                                    {
                                        r1[c] = r1[c] + r[c];
                                        done = 0;
                                    }
                                }
                                // track is set whenever any row is still waiting when a row is
                                // released, even if no count changed.
                                track = true;
                            }
                        }
                        r[sts] = -1.0;
                        r[iord] = order;
                        r[iend] = done;
                    }
                }
                order++;
            }
            // Copies results back into the tags. maxOrder starts at 2, the first pass number, and
            // correlations still waiting are handled only after the maps.
            int maxOrder = 2;
            foreach (PimsABMLCorrelation corr1 in this.Tags.ABMLCorrTagList)
            {
                newRow = tbl.Rows[corr1.Name];
                // Index correlations copy Order 0 and End 0 here, which never raises maxOrder
                // above its starting value.
                if (newRow[sts] != 1.0)
                {
                    corr1.Order = (int)newRow[iord];
                    corr1.End = (int)newRow[iend];
                    if (corr1.Order > maxOrder)
                        maxOrder = corr1.Order;
                }
            }
            foreach (PimsABMLMap map in this.Tags.ABMLMapTagList)
            {
                newRow = tbl.Rows[map.Name];
                // A map still waiting is placed at the highest order seen so far.
                if (newRow[sts] == 1.0)
                {
                    map.Order = maxOrder;
                }
                else
                {
                    map.Order = (int)newRow[iord];
                }
                if (map.Order > maxOrder)
                    maxOrder = map.Order;
            }
            // rbobEndOrder becomes the highest Order among correlations named CARBOB, CARBOB2 or
            // RBOB, compared without regard to case; it stays 0 if there are none.
            int rbobEndOrder = 0;
            foreach (PimsABMLCorrelation cc in this.Tags.ABMLCorrTagList)
            {
                newRow = tbl.Rows[cc.Name];
                // Correlations still waiting get the largest order found for released correlations
                // and maps; their End is left unchanged.
                if (newRow[sts] == 1.0)
                {
                    cc.Order = maxOrder;
                }
                if (cc.Name.ToUpper() == "CARBOB" || cc.Name.ToUpper() == "CARBOB2" || cc.Name.ToUpper() == "RBOB")
                {
                    rbobEndOrder = Math.Max(cc.Order, rbobEndOrder);
                }
            }
            // Only the first correlation named CARB, CARB3 or CARB3M is moved, to one past
            // rbobEndOrder, and it clears End on any CARBOB or CARBOB2 correlation. With
            // rbobEndOrder 4, for example, that correlation gets Order 5.
            foreach (PimsABMLCorrelation cc in this.Tags.ABMLCorrTagList)
            {
                if (cc.Name.ToUpper() == "CARB" || cc.Name.ToUpper() == "CARB3" || cc.Name.ToUpper() == "CARB3M")
                {
                    cc.Order = rbobEndOrder + 1;
                    maxOrder = Math.Max(cc.Order, maxOrder);
                    foreach (PimsABMLCorrelation cc1 in this.Tags.ABMLCorrTagList)
                    {
                        if (cc1.Name.ToUpper() == "CARBOB" || cc1.Name.ToUpper() == "CARBOB2")
                        {
                            cc1.End = 0;
                        }
                    }
                    break;
                }
            }
            // An EPA correlation is also placed one past rbobEndOrder, and it clears End on RBOB.
            corr = this.Tags.ABMLCorrs("EPA");
            if (corr != null)
            {
                corr.Order = rbobEndOrder + 1;
                maxOrder = Math.Max(corr.Order, maxOrder);
                PimsABMLCorrelation corr1 = this.Tags.ABMLCorrs("RBOB");
                if (corr1 != null)
                {
                    corr1.End = 0;
                }
            }
            // Each sparse value in the BLNSPEC row selected by Keys[38] can clear End on one
            // correlation: 6 or 7 selects CARBOB, 8 to 10 and 12 to 14 select CARBOB2, and 11
            // selects RBOB. Other values change nothing, and a missing row skips this step.
            newRow = this.BLNSPEC.Rows[Keys[38]];
            if (newRow != null)
            {
                foreach (PimsTableColumn c in newRow.SparseColumnEntries)
                {
                    if (newRow[c] == 6.0 || newRow[c] == 7.0)
                    {
                        corr = this.Tags.ABMLCorrs("CARBOB");
                        if (corr != null)
                        {
                            corr.End = 0;
                        }
                    }
                    else if (newRow[c] == 8.0 || newRow[c] == 9.0 || newRow[c] == 10.0)
                    {
                        corr = this.Tags.ABMLCorrs("CARBOB2");
                        if (corr != null)
                        {
                            corr.End = 0;
                        }
                    }
                    else if (newRow[c] == 12.0 || newRow[c] == 13.0 || newRow[c] == 14.0)
                    {
                        corr = this.Tags.ABMLCorrs("CARBOB2");
                        if (corr != null)
                        {
                            corr.End = 0;
                        }
                    }
                    else if (newRow[c] == 11.0)
                    {
                        corr = this.Tags.ABMLCorrs("RBOB");
                        if (corr != null)
                        {
                            corr.End = 0;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Converts xVal with the property calculator named sPropCalc. An inv above 0 evaluates the
        /// calculator's expression at xVal; an inv at or below 0 runs it backwards, bisecting for
        /// the argument whose result equals xVal. An inv of 0 reports out-of-range input, while a
        /// negative inv clamps to the ends of the argument range. The 1.0e30 marker and an unknown
        /// calculator return xVal unchanged.
        /// </summary>
        public double CalcFromProp(string sPropCalc, double xVal, int inv, string gasName)
        {
            if (xVal == 1.0e30)
                return xVal;

            double yVal = xVal;
            double xMin, yMin, xMax, yMax;
            double EPSILON = 1.0e-5;
            int errInd = 0;

            PimsPropertyCalculator PropCalc = this.Tags.PropCalcTagHash[sPropCalc];
            if (PropCalc == null)
                return xVal;

            // The argument range always comes from StartRanges[0] and EndRanges[0]. With
            // PropertyInversion the accepted value range is swapped, so xMin is EndRange and xMax
            // is StartRange.
            if (inv <= 0)
            {
                if (PropCalc.PropertyInversion)
                {
                    xMin = PropCalc.EndRange;
                    xMax = PropCalc.StartRange;
                    yMin = PropCalc.StartRanges[0];
                    yMax = PropCalc.EndRanges[0];
                }
                else
                {
                    xMin = PropCalc.StartRange;
                    xMax = PropCalc.EndRange;
                    yMin = PropCalc.StartRanges[0];
                    yMax = PropCalc.EndRanges[0];
                }
                if (inv == 0)
                {
                    // When xMin is 1.0e30 the range check is skipped. A value outside the range
                    // sets errInd 1, and an argument range starting at 1.0e30 sets errInd 2.
                    if (xMin != 1.0e30 && (xVal < xMin || xVal > xMax))
                    {
                        errInd = 1;
                    }
                    else
                    {
                        if (yMin == 1.0e30)
                        {
                            errInd = 2;
                        }
                        else
                        {
                            yVal = FindRoot(PropCalc.Name, PropCalc.PropertyExpression, yMin, yMax, xVal);
                        }
                    }
                }
                else
                {
                    // A value beyond a range end, or within 1.0e-5 of it, returns the matching end
                    // of the argument range without solving. With PropertyInversion the ends pair
                    // up crosswise, so xMin maps to yMax.
                    if (PropCalc.PropertyInversion)
                    {
                        if (xVal < xMin || Math.Abs(xVal - xMin) <= EPSILON)
                            return yMax;
                        if (xVal > xMax || Math.Abs(xVal - xMax) <= EPSILON)
                            return yMin;
                    }
                    else
                    {
                        if (xVal < xMin || Math.Abs(xVal - xMin) <= EPSILON)
                            return yMin;
                        if (xVal > xMax || Math.Abs(xVal - xMax) <= EPSILON)
                            return yMax;
                    }
                    yVal = FindRoot(PropCalc.Name, PropCalc.PropertyExpression, yMin, yMax, xVal);
                }
            }
            else
            {
                // Forward direction: the expression is evaluated directly, with xVal as its only
                // argument.
                ArrayList argsBlend = new ArrayList();
                argsBlend.Add(xVal);
                yVal = GetPropCalcResult(PropCalc.Name, PropCalc.PropertyExpression, argsBlend);
            }

            // On error, IDS_E639 carries the calculator name, gasName and the error code, and the
            // input value is returned unconverted.
            if (errInd > 0)
            {
                PimsMessage msg
                    = new PimsMessage("IDS_E639",
                                      new string[] { "" }, "", "",
                                      new string[] { PropCalc.Name, gasName, errInd.ToString() });
                PimsSession.Singleton.PimsMessages.Add(msg);
                return xVal;
            }
            return yVal;
        }

        /// <summary>
        /// Interpolates xVal through the first quality index whose QualityName equals sIndex,
        /// forward for inv 0 and inverse for inv 1. If no index matches, or inv is any other value,
        /// xVal comes back unchanged with result 0. The second interpolated output is discarded.
        /// </summary>
        public double CalcFromIndex(string sIndex, double xVal, int inv, out InterpolationResult result)
        {
            double yVal = xVal;
            result = 0;
            double yDummy;
            string strff;

            if (Math.Abs(xVal) < 100)
                strff = xVal.ToString("F4");
            else if (Math.Abs(xVal) < 1000)
                strff = xVal.ToString("F3");
            else if (Math.Abs(xVal) < 10000)
                strff = xVal.ToString("F2");
            else
                strff = xVal.ToString("F1");

            foreach (PimsQualityIndex qi in this.Tags.QualityIndexList)
            {
                if (qi.QualityName == sIndex)
                {
                    if (inv == 0)
                    {
                        result = qi.InterpolateIndex(xVal, out yVal, out yDummy);
                    }
                    else if (inv == 1)
                    {
                        result = qi.InterpolateIndexInverse(xVal, out yVal, out yDummy);
                    }
                    else
                    {
                        break;
                    }
                    break;
                }
            }
            return yVal;
        }

        /// <summary>
        /// Reports an interpolation outcome for material sMat. An out-of-range result logs warning
        /// IDS_W692, and any other result except Success logs error IDS_E692.
        /// </summary>
        public void CalcFromIndexMessage(string sIndex, double xVal, string sMat, InterpolationResult result)
        {
            string strff;
            // The value is printed with fewer decimals as it grows: 12.345678 prints as 12.3457,
            // 567.8 as 567.800, 5000 as 5000.00 and 25000 as 25000.0.
            if (Math.Abs(xVal) < 100)
                strff = xVal.ToString("F4");
            else if (Math.Abs(xVal) < 1000)
                strff = xVal.ToString("F3");
            else if (Math.Abs(xVal) < 10000)
                strff = xVal.ToString("F2");
            else
                strff = xVal.ToString("F1");

            if (result == InterpolationResult.LessThanMin || result == InterpolationResult.GreaterThanMax)
            {
                PimsMessage msg = new PimsMessage("IDS_W692", new string[] { }, "", "",
                                                  new string[] { sIndex, sMat, strff });
                PimsSession.Singleton.PimsMessages.Add(msg);
            }
            else if (result != InterpolationResult.Success)
            {
                PimsMessage msg = new PimsMessage("IDS_E692", new string[] { }, "", "",
                                                  new string[] { sIndex, sMat, strff });
                PimsSession.Singleton.PimsMessages.Add(msg);
            }
        }
        /// <summary>
        /// Bisects the interval from argMin to argMax for an argument at which the named
        /// expression, evaluated through GetPropCalcResult, equals yVal. It returns argMin at once
        /// if the residual there is already within 1.0e-12. Otherwise it returns the last midpoint
        /// tried, stopping when the interval is narrower than delx, the residual is within dely, or
        /// 100 midpoints have been tried.
        /// </summary>
        public double FindRoot(string propCalc, string propExpress, double argMin, double argMax, double yVal)
        {

            double eps1 /* function tolerance */ = 1.0e-12;
            double x /* isolated root */ = argMin;
            double delx /* argument tolerance */, dely /* function tolerance */;
            int jj = 0, jjm1 = 100; /*  jjm1 = last iteration */
            // Tolerances are relative but never below 1.0e-12. For a search from 0 to 2, delx is
            // 1.0e-12, so about 41 halvings are needed, because 2 divided by 2 to the 41st is
            // roughly 9.1e-13.
            delx = Math.Max(eps1 * Math.Min(Math.Abs(argMin), Math.Abs(argMax)), 1.0e-12);
            dely = Math.Max(eps1 * Math.Abs(yVal), 1.0e-12);
            ArrayList args = new ArrayList();
            args.Add(argMin);
            double f1, f0, f2;
            f1 = GetPropCalcResult(propCalc, propExpress, args);
            f0 = f1 - yVal;

            if (Math.Abs(f0) <= eps1)
            {
                x = argMin;
            }
            else
            {
                while ((Math.Abs(argMax - argMin) > delx))
                {
                    jj++;
                    x = argMin + (argMax - argMin) / 2.0;

                    args.Clear();
                    args.Add(x);
                    f2 = GetPropCalcResult(propCalc, propExpress, args);
                    // f0 always holds the residual at the current argMin, so a sign change against
                    // it keeps the lower half, and otherwise the lower end moves up. Example: x*x
                    // with target 2 on 0 to 2 has residual -2 at 0; midpoint 1 gives -1, so argMin
                    // becomes 1; midpoint 1.5 gives 0.25, so argMax becomes 1.5, narrowing toward
                    // 1.41421. If the residual has the same sign across the whole interval, every
                    // step raises argMin and the result ends near argMax.
                    f2 = f2 - yVal;

                    /*	 ... bisect to find approximate root */
                    if (Math.Abs(f2) <= dely)
                    {
                        break;
                    }
                    else if ((f0 * f2) < 0.0)
                    {
                        argMax = x;/* root is between argMin + delta and xmiddle */
                    }
                    else
                    {
                        argMin = x;
                        f0 = f2;
                    }
                    if (jj == jjm1)
                    {
                        break;
                    }
                }
            }
            return x;
        }

        /// <summary>
        /// Derives pVar2's bounds and value from pVar's by running pPropCalc backwards in clamping
        /// mode. It then applies any SCALE row limits, warns when the bounds leave the calculator's
        /// argument range, and, unless tight bounds are on, adjusts the bounds through FixBound and
        /// SetBound.
        /// </summary>
        public void UpdateBoundsPropCalcNonlin(PimsPropertyCalculator pPropCalc, XLPVariable pVar, XLPVariable pVar2, string strMat)
        {
            // Passing -1 as CalcFromProp's inv selects inverse solving with clamping at the range
            // ends, and that mode never raises IDS_E639.
            int errInd = -1;
            // With PropertyInversion the conversion runs in the opposite direction, so pVar's
            // upper bound yields pVar2's lower bound, and vice versa.
            if (pPropCalc.PropertyInversion)
            {
                pVar2.LowerBnd = CalcFromProp(pPropCalc.Name, pVar.UpperBnd, errInd, strMat);
                pVar2.UpperBnd = CalcFromProp(pPropCalc.Name, pVar.LowerBnd, errInd, strMat);
            }
            else
            {
                pVar2.LowerBnd = CalcFromProp(pPropCalc.Name, pVar.LowerBnd, errInd, strMat);
                pVar2.UpperBnd = CalcFromProp(pPropCalc.Name, pVar.UpperBnd, errInd, strMat);
            }
            pVar2.Value = CalcFromProp(pPropCalc.Name, pVar.Value, errInd, strMat);
            double dumMin = 0.0;
            PimsTable tab = SCALE;
            if (HaveTable(tab.TableName))
            {
                // The SCALE row is keyed by the calculator's first string argument. A MIN or MAX
                // that is not 1.0e30 replaces the matching bound outright; the IDS_W046 warnings
                // only note when that replacement tightens the computed bound.
                PimsTableRow r = tab.Rows[pPropCalc.StrArgs[0]];
                if (r != null)
                {
                    if (r.MIN != 1.0e30)
                    {
                        dumMin = r.MIN;
                        if (dumMin > pVar2.LowerBnd)
                        {
                            PimsMessage msg = new PimsMessage("IDS_W046_1", new string[] { }, r.Name, "",
                                                                new string[] {r.Name, dumMin.ToString("F4"),
                                                                            "Property Calculator",
                                                                            pVar2.LowerBnd.ToString("F4") });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                        pVar2.LowerBnd = dumMin;
                    }
                    if (r.MAX != 1.0e30)
                    {
                        dumMin = r.MAX;
                        if (dumMin < pVar2.UpperBnd)
                        {
                            PimsMessage msg = new PimsMessage("IDS_W046_2", new string[] { }, r.Name, "",
                                                                new string[] {r.Name, dumMin.ToString("F4"),
                                                                            "Property Calculator",
                                                                            pVar2.LowerBnd.ToString("F4") });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                        pVar2.UpperBnd = dumMin;
                    }
                }
            }

            // These checks compare the bounds after SCALE with the calculator's first argument
            // range; they only warn and change nothing.
            if (pVar2.LowerBnd < pPropCalc.StartRanges[0])
            {
                PimsMessage msg = new PimsMessage("IDS_W911_1", new string[] { }, "", "",
                                                    new string[] { pVar2.Name, pPropCalc.Name });
                PimsSession.Singleton.PimsMessages.Add(msg);
            }

            if (pVar2.UpperBnd > pPropCalc.EndRanges[0])
            {
                PimsMessage msg = new PimsMessage("IDS_W911_2", new string[] { }, "", "",
                                                    new string[] { pVar2.Name, pPropCalc.Name });
                PimsSession.Singleton.PimsMessages.Add(msg);
            }

            // When tight bounds are off, FixBound judges the pair. If it returns false, each bound
            // goes through SetBound with increment 0.01, with true marking the lower bound; if it
            // returns true, the upper bound is set equal to the lower.
            if (this.MainModel.Settings.TightBoundsOn == false)
            {
                double boundIncrement = 0.01;
                double lBound = pVar2.LowerBnd;
                double uBound = pVar2.UpperBnd;
                bool fixGood = FixBound(lBound, uBound);
                if (!fixGood)
                {
                    lBound = SetBound(lBound, boundIncrement, true);
                    uBound = SetBound(uBound, boundIncrement, false);
                }
                else
                {
                    uBound = lBound;
                }
                pVar2.LowerBnd = lBound;
                pVar2.UpperBnd = uBound;
            }
        }

        /// <summary>
        /// Derives pVar2's bounds and value from pVar's by inverse interpolation through the
        /// quality index named strProp. It then applies SCALE limits from the row of the same name
        /// and the optional bound adjustment.
        /// </summary>
        public void UpdateBoundsIndexNonlin(string strProp, XLPVariable pVar, XLPVariable pVar2)
        {
            InterpolationResult result1 = 0, result2 = 0;
            double propVal = 0.0;
            int inv = 1;

            double valMin = CalcFromIndex(strProp, pVar.LowerBnd, inv, out result1);
            double valMax = CalcFromIndex(strProp, pVar.UpperBnd, inv, out result2);
            // An index can map in either direction, so the smaller converted value always becomes
            // the lower bound. A conversion that reports LowerBndFlip leaves the bound it would
            // have set untouched.
            if (valMin < valMax)
            {
                if (result1 != InterpolationResult.LowerBndFlip)
                    pVar2.LowerBnd = valMin;
                if (result2 != InterpolationResult.LowerBndFlip)
                    pVar2.UpperBnd = valMax;
            }
            else
            {
                if (result1 != InterpolationResult.LowerBndFlip)
                    pVar2.UpperBnd = valMin;
                if (result2 != InterpolationResult.LowerBndFlip)
                    pVar2.LowerBnd = valMax;
            }

            // The current value follows the same rule: a LowerBndFlip result keeps pVar2's
            // existing value, while any other result, out of range or not, is assigned.
            propVal = CalcFromIndex(strProp, pVar.Value, inv, out result1);
            if (result1 != InterpolationResult.LowerBndFlip)
                pVar2.Value = propVal;

            double dumMin = 0.0;
            PimsTable tab = SCALE;
            // SCALE handling matches the property calculator method, except that the row is looked
            // up by strProp and the message names INDEX as the source.
            if (HaveTable(tab.TableName))
            {
                PimsTableRow r = tab.Rows[strProp];
                if (r != null)
                {
                    if (r.MIN != 1.0e30)
                    {
                        dumMin = r.MIN;
                        if (dumMin > pVar2.LowerBnd)
                        {
                            PimsMessage msg = new PimsMessage("IDS_W046_1", new string[] { }, r.Name, "",
                                                                new string[] {r.Name,dumMin.ToString("F4"),
                                                                            "INDEX",
                                                                            pVar2.LowerBnd.ToString("F4") });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                        pVar2.LowerBnd = dumMin;
                    }
                    if (r.MAX != 1.0e30)
                    {
                        dumMin = r.MAX;
                        if (dumMin < pVar2.UpperBnd)
                        {
                            PimsMessage msg = new PimsMessage("IDS_W046_2", new string[] { }, r.Name, "",
                                                                new string[] { r.Name, dumMin.ToString("F4"),
                                                                            "INDEX",
                                                                            pVar2.LowerBnd.ToString("F4") });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                        pVar2.UpperBnd = dumMin;
                    }
                }
            }

            // Same bound adjustment as in UpdateBoundsPropCalcNonlin.
            if (this.MainModel.Settings.TightBoundsOn == false)
            {
                double boundIncrement = 0.01;
                double lBound = pVar2.LowerBnd;
                double uBound = pVar2.UpperBnd;
                bool fixGood = FixBound(lBound, uBound);
                if (!fixGood)
                {
                    lBound = SetBound(lBound, boundIncrement, true);
                    uBound = SetBound(uBound, boundIncrement, false);
                }
                else
                {
                    uBound = lBound;
                }
                pVar2.LowerBnd = lBound;
                pVar2.UpperBnd = uBound;
            }
        }
        /// <summary>
        /// ProcessNodeList
        /// </summary>
        /// <param name="nodelist"></param>
        private void ProcessNodeList(XmlNodeList nodelist)
        {
            // Each node in the list adds one row to m_modelNonDefSetting, so that table must
            // already exist. Section comes from the node's name attribute, Tab from a child's name
            // attribute and Variable from a grandchild's; Value and Default come from the text
            // inside the grandchild's first and second child nodes.
            foreach (XmlNode node in nodelist)
            {
                DataRow dr = m_modelNonDefSetting.NewRow();

                // A missing name attribute or missing child node surfaces as
                // NullReferenceException; the node is then skipped, and its partly filled row is
                // never added.
                try
                {
                    dr["Section"] = node.Attributes["name"].Value;

                    foreach (XmlNode subnode in node.ChildNodes)
                    {
                        dr["Tab"] = subnode.Attributes["name"].Value;

                        foreach (XmlNode subnode1 in subnode.ChildNodes)
                        {
                            dr["Variable"] = subnode1.Attributes["name"].Value;
                            dr["Value"] = subnode1.ChildNodes[0].ChildNodes[0].Value;
                            dr["Default"] = subnode1.ChildNodes[1].ChildNodes[0].Value;
                        }
                    }
                }
                catch (NullReferenceException)
                {
                    continue;
                }

                // A node with no children is still added, with only Section filled.
                m_modelNonDefSetting.Rows.Add(dr);
            }
        }

        /// <summary>
        /// LoadNonDefaultSetting
        /// </summary>
        private void LoadNonDefaultSetting()
        {
            // The settings are read through pLib from PimsModel.pimx in the model folder, and the
            // returned object is treated as XML text.
            string sFileName = FullModelPath + "PimsModel.pimx";
            object nonDefaultSetting = null;

            pLib.GetNonDefaultSettings(sFileName, "ALL", ref nonDefaultSetting);

            // Convert.ToString of null gives an empty string, not null, so an empty result is
            // treated as having no settings to load.
            string sNonDefaultSetting = Convert.ToString(nonDefaultSetting);

            if (!string.IsNullOrEmpty(sNonDefaultSetting))
            {
                // The table is replaced only when there is text to parse; otherwise
                // m_modelNonDefSetting keeps whatever it held before.
                m_modelNonDefSetting = new DataTable("NonDefaultSetting");
                m_modelNonDefSetting.Columns.AddRange(new DataColumn[]{new DataColumn("Section"),  
                                                                       new DataColumn("Tab"),
                                                                       new DataColumn("Variable"),
                                                                       new DataColumn("Value"),
                                                                       new DataColumn("Default") });
                // The text is written into a memory stream and rewound to the start so that
                // XmlReader parses it from the beginning; without the Seek the reader would start
                // at the end.
                MemoryStream ms = new System.IO.MemoryStream();
                StreamWriter sw = new StreamWriter(ms);

                sw.WriteLine(sNonDefaultSetting);
                sw.Flush();
                ms.Seek(0, SeekOrigin.Begin);

                // Whitespace-only text nodes are dropped, so they cannot occupy the positional
                // ChildNodes[0] and ChildNodes[1] slots that ProcessNodeList reads.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreProcessingInstructions = true;
                settings.IgnoreWhitespace = true;
                XmlReader r = XmlReader.Create(ms, settings);
                XmlDocument doc = new XmlDocument();
                doc.Load(r);

                // The document keeps the parsed tree, so the reader and stream are no longer
                // needed after Load.
                if (r != null)
                {
                    r.Close();
                }
                if (ms != null)
                {
                    ms.Close();
                }

                //Process child nodes
                XmlNodeList nodelist = doc.ChildNodes;
                // Only top-level nodes with children are processed, and their child lists go to
                // ProcessNodeList; an XML declaration has no children and is passed over.
                IEnumerator elist = nodelist.GetEnumerator();

                while (elist.MoveNext())
                {
                    if (elist.Current is XmlNode)
                    {
                        XmlNode node = (XmlNode)elist.Current;
                        if (node.HasChildNodes)
                        {
                            XmlNodeList childnodeList = node.ChildNodes;
                            // Process this node
                            ProcessNodeList(childnodeList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the lists of model rows whose marginal values are too large. All five lists,
        /// including BlendSpecPenalties, which nothing here refills, are cleared first, so they end
        /// up empty when penalties on large marginals are off or the file cannot be read.
        /// </summary>
        public void ReadSolutionFilFile(Delegates.NotifyMessageDelegate NotifyMessage)
        {
            CAPSExceedingMarginal.Clear();
            PURCSELLExceedingMarginal.Clear();
            PROCLIMExceedingMarginal.Clear();
            BLENDExceedingMarginal.Clear();
            BlendSpecPenalties.Clear();

            if (MainModel.Settings.PenaltiesOnLargeMarginals)
            {
                // The marginal file for case 0 is used unless a current case is set, in which case
                // that case's file name replaces it.
                string strMarginalFile = PimsFileNameManager.GetMarginalSolutionFilFileName(0);
                string fMarginal = nameConcat(new string[] { MainModel.FullModelPath, strMarginalFile });
                if (MainModel.m_CurrentCase != 0) // Global...
                {
                    strMarginalFile = PimsFileNameManager.GetMarginalSolutionFilFileName(MainModel.m_CurrentCase);
                    fMarginal = nameConcat(new string[] { MainModel.FullModelPath, strMarginalFile });
                }

                // A missing file is reported at level 2 through NotifyMessage and leaves the lists
                // empty and the settings unchanged.
                if (!File.Exists(fMarginal))
                {
                    NotifyMessage(2, string.Format(Strings.ProblemMarginalsFile, strMarginalFile));
                    return;
                }

                try
                {
                    using (FileStream fs = new FileStream(fMarginal, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader br = new BinaryReader(fs))
                        {
                            // The header has a fixed layout. Only the second integer, the row
                            // count, is kept; the other integers, the double and the character
                            // blocks of 2, 16, 5, 29 and 44 are read just to move past them.
                            br.ReadInt32();
                            int nRows = br.ReadInt32();
                            br.ReadInt32();
                            br.ReadInt32();
                            br.ReadDouble();
                            br.ReadChars(2);
                            br.ReadChars(16);
                            br.ReadChars(5);
                            br.ReadChars(29);
                            br.ReadChars(44);
                            // Each row record holds an integer, a 61-character name, an integer
                            // and six doubles, the fifth of which is the marginal. They are read
                            // in this exact order so that the next record starts in the right
                            // place.
                            for (int i = 0; i < nRows; i++)
                            {
                                br.ReadInt32();
                                char[] rowNameChars = br.ReadChars(61);
                                br.ReadInt32();
                                br.ReadDouble();
                                br.ReadDouble();
                                br.ReadDouble();
                                br.ReadDouble();
                                double marginal = br.ReadDouble();
                                br.ReadDouble();
                                string rowName = new string(rowNameChars).Trim();
                                // Only the size of the marginal matters. Rows whose trimmed name
                                // is shorter than 7 characters are ignored because the tags below
                                // read up to position 6.
                                marginal = Math.Abs(marginal);
                                if (marginal > MainModel.Settings.XSLP_FeasibilityObjectiveFactor && rowName.Length >= 7)
                                {
                                    string entry = null;
                                    // tag1 is characters 1 to 3 and tag2 is characters 4 to 6; for
                                    // a row named CCAPABC they are CAP and ABC, and its entry is
                                    // built from C, ABC and the gas name.
                                    string tag1 = rowName.Substring(1, 3);
                                    string tag2 = rowName.Substring(4, 3);
                                    string gasName = "";
                                    // In a global model one character names the gas: position 8
                                    // for names longer than 8, position 7 for names of exactly 8,
                                    // and position 6 for SEL rows and 7-character names. Outside
                                    // global models gasName stays empty.
                                    if (MainModel.IsGlobal)
                                    {
                                        if (rowName.Length > 8 && !rowName.StartsWith("SEL"))
                                        {
                                            gasName = rowName.Substring(8, 1);
                                        }
                                        else if (rowName.Length > 7 && !rowName.StartsWith("SEL"))
                                        {
                                            gasName = rowName.Substring(7, 1);
                                        }
                                        else
                                        {
                                            gasName = rowName.Substring(6, 1);
                                        }
                                    }
                                    // Each recognised prefix sends the row to one list, without
                                    // duplicates: CCAP to the capacity list, and WBAL, VBAL and
                                    // PURC to the purchase and sale list by tag2.
                                    if (rowName.StartsWith("CCAP"))
                                    {
                                        entry = nameConcat(new string[] { "C", tag2, gasName });
                                        if (!CAPSExceedingMarginal.Contains(entry))
                                        {
                                            CAPSExceedingMarginal.Add(entry);
                                        }
                                    }
                                    else if (rowName.StartsWith("WBAL") || rowName.StartsWith("VBAL") || rowName.StartsWith("PURC"))
                                    {
                                        entry = nameConcat(new string[] { tag2, gasName });
                                        if (!PURCSELLExceedingMarginal.Contains(entry))
                                        {
                                            PURCSELLExceedingMarginal.Add(entry);
                                        }
                                    }
                                    else if (rowName.StartsWith("SEL"))
                                    {
                                        // Global SEL rows take characters 3 to 5 as the name,
                                        // while other SEL rows take tag2.
                                        if (MainModel.IsGlobal)
                                        {
                                            entry = nameConcat(new string[] { rowName.Substring(3, 3), gasName });
                                        }
                                        else
                                        {
                                            entry = nameConcat(new string[] { tag2 });
                                        }
                                        if (!PURCSELLExceedingMarginal.Contains(entry))
                                        {
                                            PURCSELLExceedingMarginal.Add(entry);
                                        }
                                    }
                                    else if (rowName.StartsWith("G") || rowName.StartsWith("L"))
                                    {
                                        // For rows beginning with G or L, a tag1 of LIM keeps only
                                        // tag2, so GLIMABC becomes Z with ABC. Any other tag1 is
                                        // kept, so GABCDEF becomes Z with ABC and DEF.
                                        if (tag1 == "LIM")
                                        {
                                            entry = nameConcat(new string[] { "Z", tag2, gasName });
                                            if (!PROCLIMExceedingMarginal.Contains(entry))
                                            {
                                                PROCLIMExceedingMarginal.Add(entry);
                                            }
                                        }
                                        else
                                        {
                                            entry = nameConcat(new string[] { "Z", tag1, tag2, gasName });
                                            if (!PROCLIMExceedingMarginal.Contains(entry))
                                            {
                                                PROCLIMExceedingMarginal.Add(entry);
                                            }
                                        }
                                    }
                                    else if (rowName.StartsWith("X") || rowName.StartsWith("N"))
                                    {
                                        // X and N rows keep their whole first seven characters,
                                        // plus the gas name.
                                        entry = nameConcat(new string[] { rowName.Substring(0, 7), gasName });
                                        if (!BLENDExceedingMarginal.Contains(entry))
                                        {
                                            BLENDExceedingMarginal.Add(entry);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The file is deleted only after every record has been read. Any exception
                    // during reading or deletion reports the same problem at level 2 and returns
                    // before the expansion and fallback steps below.
                    File.Delete(fMarginal);
                }
                catch
                {
                    NotifyMessage(2, string.Format(Strings.ProblemMarginalsFile, strMarginalFile));
                    return;
                }

                // Purchase and sale entries are widened through VPOOL: every other row that shares
                // a column with the entry's row is added too, with the same gas name.
                if (PURCSELLExceedingMarginal.Count > 0)
                {
                    PimsTable VPool = MainModel.VPOOL;
                    List<string> added = new List<string>();

                    foreach (string s in PURCSELLExceedingMarginal)
                    {
                        string gasName = "";

                        if (MainModel.IsGlobal)
                        {
                            // In a global model, the fourth character of an entry picks the gas
                            // model whose VPOOL is used; if that model is not found, the main
                            // model's table is used.
                            VPool = MainModel.VPOOL; //Default to the main model version.
                            if (s.Length > 3)
                            {
                                gasName = s.Substring(3, 1);
                                PimsModel modl = MainModel.Tags.Models(gasName);
                                if (modl != null)
                                {
                                    VPool = modl.VPOOL;
                                }
                            }
                        }
                        if (VPool != null)
                        {
                            // The row is found by the entry's first three characters, so the gas
                            // suffix is not part of the lookup.
                            PimsTableRow r1 = VPool.Rows[s.Substring(0, 3)];
                            if (r1 != null)
                            {
                                foreach (PimsTableColumn c in r1.SparseColumnEntries)
                                {
                                    foreach (PimsTableRow r2 in c.SparseRowEntries)
                                    {
                                        if (r2.Name != r1.Name && !added.Contains(MainModel.nameConcat(new string[] { r2.Name, gasName })))
                                        {
                                            added.Add(MainModel.nameConcat(new string[] { r2.Name, gasName }));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // New names are gathered in added and merged only after the loop, so the list
                    // being enumerated is not changed inside its own foreach.
                    if (added.Count > 0)
                    {
                        foreach (string s in added)
                        {
                            if (!PURCSELLExceedingMarginal.Contains(s))
                            {
                                PURCSELLExceedingMarginal.Add(s);
                            }
                        }
                    }
                }
                // If no row exceeded the threshold, the large-marginal penalty mode is switched
                // off, and the limit, purchase, sale and blending penalties are switched on
                // instead, with a level 1 notice.
                if ((CAPSExceedingMarginal.Count == 0) && (PURCSELLExceedingMarginal.Count == 0) &&
                    (PROCLIMExceedingMarginal.Count == 0) && (BLENDExceedingMarginal.Count == 0))
                {
                    MainModel.Settings.PenaltiesOnLargeMarginals = false;
                    MainModel.Settings.LimitPenaltiesOn = true;
                    MainModel.Settings.PurchasePenaltiesOn = true;
                    MainModel.Settings.SalePenaltiesOn = true;
                    MainModel.Settings.BlendingPenaltiesOn = true;
                    NotifyMessage(1, string.Format(Strings.CannotAddPenaltyStructureMarginal));
                }
            }
        }
        #endregion
    }
}
