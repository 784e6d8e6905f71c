/*
 * Widens each quality's WideMin and WideMax in a fixed sequence of stages, and each stage records
 * the name of its source in WideMinTable or WideMaxTable. The stages draw on the BLNXXX and PINV
 * tables, then MICROCUT and the crude unit assay tables, then the submodels, a PCALC multiplier,
 * ABML correlations, PGUESS, then SCALE, and finally a floor on SPG. Most stages only move a bound
 * outward, but SCALE replaces bounds outright. Stage order matters: the ABML stage evaluates
 * correlations at the bounds that the earlier stages produced, and the SPG floor runs after SCALE.
 * Warnings go to PimsSession.Singleton.PimsMessages.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Belnelia.SupplyChain.PIMS.ManagedLIB;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

#pragma warning disable 618 // So that we can call obsolete methods within this class without getting obsolete annotation

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public partial class PimsModel : PimsGlobalObject
    {
        public void BldWideBounds()
        {

            double nVal;
            string table;
            PimsTable t = null;

            //-----------------------------------------
            // Makes quality wide bounds from tables of quality values
            //-----------------------------------------
            for (int i = 1; i <= 2; i++)
            {
                // The first pass reads BLNXXX and the second reads PINV, and both tables are
                // scanned the same way.
                if (i == 1)
                    t = GetTable("BLNXXX");
                else
                    t = PINV;
                // HaveTable is called on t.TableName only after t is checked, since GetTable
                // returns null when there is no BLNXXX.
                if (t != null && HaveTable(t.TableName))
                {
                    // Only columns named after a known quality count, and only the sparse entries
                    // of each column are read.
                    foreach (PimsTableColumn tc in t.Columns)
                    {
                        PimsQuality q = Tags.Qualities(tc.Name);
                        if (q != null)
                        {
                            foreach (PimsTableRow tr in tc.SparseRowEntries)
                            {
                                nVal = tr[tc];
                                // Each bound only widens. For example, a WideMin of 0.5 and a cell
                                // value of 0.3 give a WideMin of 0.3, with this table's name
                                // recorded as its source.
                                if (nVal < q.WideMin)
                                {
                                    q.WideMin = nVal;
                                    q.WideMinTable = t.TableName;
                                }
                                if (nVal > q.WideMax)
                                {
                                    q.WideMax = nVal;
                                    q.WideMaxTable = t.TableName;
                                }
                            }
                        }
                    }
                }
            }


            //-----------------------------------------
            // Expand MICROCUT and ZASSAY table wide bounds
            //-----------------------------------------
            ArrayList microcutAndCrudeUnitTables = new ArrayList();
            // The list holds MICROCUT plus each crude unit's ZAssay table name. A name with no
            // table gives null from GetTable and is skipped below.
            microcutAndCrudeUnitTables.Add("MICROCUT");
            foreach (PimsCrudeUnit cu in m_Tags.CrudeUnitTagList)
                microcutAndCrudeUnitTables.Add(cu.ZAssay.TableName);
            foreach (string zTableName in microcutAndCrudeUnitTables)
            {
                t = GetTable(zTableName);

                if (t != null)
                {
                    foreach (PimsTableRow tr in t.Rows)
                    {
                        // Only rows whose first field is "I" are used, and their second field
                        // names the quality. Every column of such a row is read, and cells equal
                        // to 1.0E+30 are skipped.
                        if (tr.Field[0] != "I")
                            continue;
                        PimsQuality q = Tags.Qualities(tr.Field[1]);
                        if (q != null)
                        {
                            foreach (PimsTableColumn tc in t.Columns)
                            {
                                nVal = tr[tc];
                                if (nVal != 1.0E+30)
                                {
                                    if (nVal < q.WideMin)
                                    {
                                        q.WideMin = nVal;
                                        q.WideMinTable = t.TableName;
                                    }
                                    if (nVal > q.WideMax)
                                    {
                                        q.WideMax = nVal;
                                        q.WideMaxTable = t.TableName;
                                    }
                                }
                            }
                        }
                    }
                }
            }


            //-----------------------------------------
            // Expand BOUNDS and submodel wide bounds
            //-----------------------------------------
            PimsTable bounds = BOUNDS;
            PimsTableColumn freeColumn = null;
            if (HaveTable(bounds.TableName))
                freeColumn = bounds.Columns["FREE"];

            foreach (PimsTableSubmodel submodel in this.Submodels)
            {
                PimsTableSubmodel submodelTable = GetSubmodelTable(submodel.TableName);
                // Submodels whose table is missing or disabled contribute nothing.
                if (submodelTable == null || submodelTable.IsDisabled)
                    continue;
                foreach (PimsTableRow tr in submodelTable.Rows)
                {
                    // Rows that have no quality name, or whose name is not a known quality, are
                    // skipped.
                    string qName = (string)tr.Quality;
                    if (qName == null)
                        continue;
                    PimsQuality q = Tags.Qualities(qName);
                    if (q == null)
                        continue;

                    // Need ratio for rows used to constrain free streams
                    PimsTableRow ratio = null;
                    // An "R" row is scaled by its RBAL row, whose name is built from the row's
                    // third field. If that RBAL row is missing, the whole row is skipped.
                    if (tr.Field[0] == "R")
                    {
                        table = nameConcat("RBAL", tr.Field[2]);
                        ratio = submodelTable.Rows[table];
                        if (ratio == null)
                            continue;
                    }

                    foreach (PimsTableColumn tc in submodelTable.Columns)
                    {
                        // Columns that IsFreeColumn reports for the submodel-plus-column name are
                        // left out.
                        if (IsFreeColumn(nameConcat(submodelTable.TableName, tc.Name)))
                            continue;
                        nVal = tr[tc];
                        double nRatio = 1.0E+30;
                        if (ratio != null)
                            nRatio = ratio[tc];
                        // An empty value with no usable ratio is skipped. An empty value with a
                        // nonzero ratio counts as 0, so a ratio of 2 gives 0/2 = 0, which can pull
                        // WideMin down to 0.
                        if (nVal == 1.0E+30 && (nRatio == 1.0E+30 || nRatio == 0.0))
                            continue;
                        else if (nVal == 1.0E+30 && nRatio != 1.0E+30 && nRatio != 0)
                            nVal = 0;

                        // Values of 999 and -999 are excluded. With a ratio the value is divided
                        // by it, so -3 over a ratio of -4 gives 0.75. Without a ratio the absolute
                        // value is taken, so -2.5 becomes 2.5. A zero ratio leaves the value
                        // undivided and keeps its sign.
                        if (nVal != 1.0E+30 && nVal != 999.0 && nVal != -999.0)
                        {
                            // Divide by ratio to scale property
                            if (nRatio != 1.0E+30 && nRatio != 0.0)
                                nVal /= nRatio;
                            // minus cannot be a streamflow

                            if (nRatio == 1.0E+30)
                                nVal = System.Math.Abs(nVal);
                            if (nVal < q.WideMin)
                            {
                                q.WideMin = nVal;
                                q.WideMinTable = submodelTable.TableName;
                            }
                            if (nVal > q.WideMax)
                            {
                                q.WideMax = nVal;
                                q.WideMaxTable = submodelTable.TableName;
                            }
                        }
                    }
                }
            }

            // This stage runs only when PCALC has columns.
            if (PCALC.Columns.ColumnList.Count > 0)
            {
                //-----------------------------------------
                // Expand bounds based on PCALC
                //-----------------------------------------
                foreach (PimsQuality q in Tags.QualityList)
                {
                    PimsTableColumn tc = PCALC.Columns[q.Name];
                    if (tc != null)
                    {
                        // The search starts at -1.0E+30 so that any sparse entry in the quality's
                        // PCALC column replaces it.
                        double nMax = -1.0E+30;
                        foreach (PimsTableRow tr in tc.SparseRowEntries)
                        {
                            if (tr[tc] > nMax)
                            {
                                nMax = tr[tc];
                            }
                        }
                        // The largest entry scales WideMax only when it exceeds 1 and WideMax is
                        // not ±1.0E+30. For example, a WideMax of 2.0 and a largest entry of 1.5
                        // give 3.0, and the warning IDS_W764 reports the quality, the new maximum
                        // and the factor.
                        if (nMax > 1 && System.Math.Abs(q.WideMax) != 1.0E+30)
                        {
                            q.WideMax *= nMax;
                            q.WideMaxTable = "PCALC";
                            PimsMessage msg = new PimsMessage("IDS_W764", new string[0], "", "", new string[] { q.Name, q.WideMax.ToString("F4"), nMax.ToString("F4") });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                    }
                }
            }


            //-----------------------------------------
            // Expand bounds on ABML correlation qualities
            //
            // Evaluate the qualities on the ends of the ABML property range
            //   and get the range of those values for that quality
            // The property range is taken from the wide bounds of the 
            //   input property
            //-----------------------------------------
            foreach (PimsABMLCorrelation abmlCorr in Tags.ABMLCorrTagList)
            {

                if (abmlCorr.nInProps == 1 &&
                    abmlCorr.nOutProps == 1 &&
                    abmlCorr.nCorrIndex >= 0)
                {   // Only correlations with a single input property and a corresponding
                    // aggregate blending model are handled.
                    bool bMadeXLP = false;
                    // If there is no XLP manager, or its pointer is zero, a manager is created and
                    // flagged. Only a manager made here is destroyed and cleared below, and one
                    // that already existed is left in place.
                    if (pXLP == null || pXLP.Ptr == IntPtr.Zero)
                    {
                        bMadeXLP = true;
                        pXLP = new XLPManager(ModelName);
                    }
                    XLPBMLCorrelation pBmlMgr = null;
                    pBmlMgr = pXLP.MakeAddBMLCorrelationInstance(abmlCorr.nCorrIndex);


                    // Find the input quality column, and get the wide bounds on that column
                    bool foundInQual = false;
                    bool foundOutQual = false;
                    PimsQuality inQual = null;
                    PimsQuality outQual = null;
                    // The scan stops once both the input and output qualities have been found by
                    // name.
                    foreach (PimsQuality q in Tags.QualityList)
                    {
                        if (q.Name == abmlCorr.InProps[0])
                        {
                            foundInQual = true;
                            inQual = q;
                        }
                        else if (q.Name == abmlCorr.OutProps[0])
                        {
                            foundOutQual = true;
                            outQual = q;
                        }

                        if (foundInQual && foundOutQual) break;
                    }

                    if (foundInQual)
                    {
                        if (foundOutQual)
                        {
                            int rc;
                            // The correlation is evaluated twice, first at the input quality's
                            // WideMin and then at its WideMax, and each output can widen the
                            // output quality's bounds.
                            for (int i = 0; i < 2; i++)
                            {
                                double[] pfBmlOutputValues = new double[abmlCorr.nOutProps];
                                double[] pfInputs = new double[abmlCorr.nInProps];
                                if (i == 0)
                                    pfInputs[0] = inQual.WideMin;
                                else
                                    pfInputs[0] = inQual.WideMax;
                                rc = pBmlMgr.SetBMLInputProperties(pfInputs.Length, pfInputs);

                                // Coefficients with a null name or a value of 1.0E+30 are skipped.
                                // A MONOTONE entry sets the monotone option, SKIP_GEN entries are
                                // ignored, and every other entry sets the coefficient at index j.
                                // They are applied again before each of the two calculations.
                                for (int j = 0; j < abmlCorr.nCoeffs; j++)
                                {
                                    if (abmlCorr.Coeffs[j] != null && abmlCorr.CoeffValues[j] != 1.0E+30)
                                    {
                                        if (abmlCorr.Coeffs[j] != "MONOTONE" && abmlCorr.Coeffs[j] != "SKIP_GEN")
                                            pBmlMgr.SetBMLCoefficient(j, abmlCorr.CoeffValues[j]);
                                        else if (abmlCorr.Coeffs[j] == "MONOTONE")
                                            pBmlMgr.SetBMLMonotoneOption(abmlCorr.CoeffValues[j]);
                                    }
                                }

                                rc = pBmlMgr.BMLCalculate();
                                // An output is read only when BMLCalculate returns 0. Otherwise
                                // that endpoint adds nothing.
                                if (rc == 0)
                                {
                                    pfBmlOutputValues = pBmlMgr.GetBMLOutputPropertyValues(pfBmlOutputValues.Length);
                                    nVal = pfBmlOutputValues[0];
                                    if (nVal < outQual.WideMin)
                                    {
                                        outQual.WideMin = nVal;
                                        outQual.WideMinTable = "ABML";
                                    }
                                    if (nVal > outQual.WideMax)
                                    {
                                        outQual.WideMax = nVal;
                                        outQual.WideMaxTable = "ABML";
                                    }
                                }
                            }

                            if (bMadeXLP)
                            {
                                pXLP.DestroyXLP();
                                pXLP = null;
                            }
                        }
                    }
                }
            }

            //-----------------------------------------
            // Expand Quality Bounds based on PGUESS
            //-----------------------------------------

            foreach (PimsTableColumn tc in PGUESS.Columns)
            {
                PimsQuality q = Tags.Qualities(tc.Name);
                if (q != null)
                {
                    // SPG and ABML slack qualities are not widened from PGUESS.
                    if (q.Name == "SPG")
                        continue;
                    if (q.AbmlSlackQuality == true)
                        continue;
                    // The minimum and maximum start at opposite extremes and ignore entries of 999
                    // and 1.0E+30. The names of the rows holding the extremes are kept for the
                    // warnings.
                    double minv = 1.0E+30;
                    double maxv = -1.0E+30;
                    string nameMin = "";
                    string nameMax = "";
                    foreach (PimsTableRow tr in tc.SparseRowEntries)
                    {
                        if (tr[tc] != 999.0 && tr[tc] != 1.0E+30)
                        {
                            if (tr[tc] < minv)
                            {
                                minv = tr[tc];
                                nameMin = tr.Name;
                            }
                            if (tr[tc] > maxv)
                            {
                                maxv = tr[tc];
                                nameMax = tr.Name;
                            }
                        }
                    }

                    if (minv < q.WideMin)
                    {
                        q.WideMinTable = "PGUESS";
                        // A lower guess pushes WideMin outward in steps rather than to the guess
                        // itself. A positive value gives 0, a value in (-10, 0] gives -10, a value
                        // in (-100, -10] gives -100, and any lower value is doubled, so -250 gives
                        // -500.
                        if (minv > 0.0)
                            q.WideMin = 0.0;
                        else if (minv > -10.0)
                            q.WideMin = -10.0;
                        else if (minv > -100.0)
                            q.WideMin = -100.0;
                        else
                            q.WideMin = 2.0 * minv;
                        string s1 = "Min";
                        string s2 = q.WideMin.ToString("F2");
                        // E2 format is used for ±1.0E+30 because F2 would spell out every digit.
                        if (System.Math.Abs(q.WideMin) == 1.0E+30)
                            s2 = q.WideMin.ToString("E2");
                        PimsMessage msg = new PimsMessage("IDS_W908", new string[0], nameMin, tc.Name, new string[] { s1, q.Name, s2, minv.ToString("F2"), nameMin });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }
                    if (maxv > q.WideMax)
                    {
                        q.WideMaxTable = "PGUESS";
                        if (maxv < 0.0)
                            q.WideMax = 0.0;
                        else if (maxv == 0.0)
                            q.WideMax = 1.0;
                        else
                        {
                            // A positive maximum rounds up to the next power of ten above it. For
                            // 37, log10 is about 1.57, so n is 2 and the result is 100. For
                            // exactly 100 the result is 1000, and for 0.5 it is 1.
                            double n = System.Math.Floor(System.Math.Log10(maxv)) + 1;

                            q.WideMax = System.Math.Pow(10, n);
                        }
                        string s1 = "Max";
                        string s2 = q.WideMax.ToString("F2");
                        if (System.Math.Abs(q.WideMax) == 1.0E+30)
                            s2 = q.WideMax.ToString("E2");
                        // The warning IDS_W908 carries the direction, the quality, the new bound,
                        // the guessed value and the row that held it.
                        PimsMessage msg = new PimsMessage("IDS_W908", new string[0], nameMax, tc.Name, new string[] { s1, q.Name, s2, maxv.ToString("F2"), nameMax });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }
                }
            }




            //-----------------------------------------
            // Expand with SCALE
            //-----------------------------------------
            t = SCALE;
            // SCALE rows named after a quality set the bound outright whenever MIN or MAX is not
            // 1.0E+30, even when this narrows the range.
            if (HaveTable(t.TableName))
            {
                foreach (PimsTableRow tr in t.Rows)
                {
                    PimsQuality q = Tags.Qualities(tr.Name);
                    if (q != null)
                    {
                        if (tr.MIN != 1.0E+30)
                        {
                            nVal = tr.MIN;
                            // A warning is raised only when the SCALE minimum narrows the bound,
                            // and it cites the previous source, or "undetermined" if there was
                            // none. For example, a WideMin of 0.2 from PGUESS and a SCALE MIN of
                            // 0.5 give a warning that names PGUESS and 0.2, and then WideMin
                            // becomes 0.5 with SCALE as its source.
                            if (nVal > q.WideMin)
                            {
                                if (q.WideMinTable == null)
                                    q.WideMinTable = "undetermined";
                                PimsMessage msg = new PimsMessage("IDS_W046_1", new string[0], tr.Name, "", new[]{
                                                                tr.Name, nVal.ToString("F4"), q.WideMinTable, q.WideMin.ToString("F4")});

                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            q.WideMin = nVal;
                            q.WideMinTable = t.TableName;
                        }
                        if (tr.MAX != 1.0E+30)
                        {
                            nVal = tr.MAX;
                            // This mirrors the minimum case: a warning is raised only when the
                            // SCALE maximum is below the current WideMax.
                            if (nVal < q.WideMax)
                            {
                                if (q.WideMaxTable == null)
                                    q.WideMaxTable = "undetermined";
                                PimsMessage msg = new PimsMessage("IDS_W046_2", new string[0], tr.Name, "", new[]{
                                                                tr.Name, nVal.ToString("F4"), q.WideMaxTable, q.WideMax.ToString("F4")});

                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            q.WideMax = nVal;
                            q.WideMaxTable = t.TableName;
                        }
                    }
                }
            }


            //-----------------------------------------
            // Expand SPG lower bound
            //-----------------------------------------
            double lb = 0.05;
            PimsQuality qu = Tags.Qualities("SPG");
            // Because this runs after SCALE, any WideMin for SPG below 0.05, including one set by
            // SCALE, is raised to 0.05.
            if ((qu != null) && (qu.WideMin < lb))
            {
                qu.WideMin = lb;
                qu.WideMinTable = "System Default";
            }
        }
    }
}
