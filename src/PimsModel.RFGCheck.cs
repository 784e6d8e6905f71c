/*
 * Validates RFG blend tags against the PGUESS and BLNSPEC tables and adds messages to the session
 * message list. The only table write here replaces an out-of-bounds PGUESS value of exactly 0 with
 * 0.001. For each RFG tag whose blend is a known material, it first reports fuel-type pairings
 * that lack the matching ABML correlation tags, then walks the tag's input properties. Each
 * property's PGUESS start value and its BLNSPEC N and X limits are compared with the tag's bounds
 * divided by its scale. Values are first converted through CalcFromProp or CalcFromIndex when the
 * RFG table marks the property as calculated or indexed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.Psc.PimsModelContainer;
using Belnelia.SupplyChain.PIMS.ManagedLIB;
using DotNetUtil;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public partial class PimsModel : PimsGlobalObject
    {
        /// <summary>
        /// Check RFG blend data
        /// </summary>
        public void ChkRFG()
        {
            // tmpCol and tmpRBOB hold keys built by nameConcat from property, blend and period. A
            // combination shared by several RFG tags is therefore checked only once by the PGUESS
            // bound check and once by the BLNSPEC limit check during one call.
            List<string> tmpCol = new List<string>();
            List<string> tmpRBOB = new List<string>();
            InterpolationResult indexResult = 0;
            double oldvalue;
            double oldvalue1;
            string fieldName = string.Empty;
            // Each notify flag lets its fuel-type pairing message go out at most once per call,
            // however many tags would trigger it.
            bool bRFG_RBOB_Notify = false;
            bool bRFG_CARB_Notify = false;
            bool bCARBOB_CARB3_Notify = false;

            PimsTable pguessTable = PGUESS;
            PimsTable blnspecTable = BLNSPEC;
            PimsTable rfgTable = RFG;
            // Tags whose blend is not a known material are skipped without any message.
            foreach (PimsRFG pimsRFG in Tags.RFGTagList)
            {
                PimsMaterial material = Tags.Materials(pimsRFG.BlendName);
                if (material == null)
                {
                    continue;
                }

                string period = pimsRFG.Period;
                PimsTableColumn pimsTableColumn = null;
                // The period-qualified PGUESS row is preferred and the plain blend row is the
                // fallback. A missing row is reported, but the property loop still runs; the
                // PGUESS bound check is then skipped, while the BLNSPEC limit check still runs.
                PimsTableRow pimsTableRow = pguessTable.Rows[nameConcat(new string[] {pimsRFG.BlendName, period})];
                if (pimsTableRow == null)
                {
                    pimsTableRow = pguessTable.Rows[pimsRFG.BlendName];
                }

                PimsTableRow blnspecRow = null;
                // The BLNSPEC column for the blend is looked up once per tag and reused by the
                // limit check further down. When it is missing, that check finds nothing to
                // compare.
                PimsTableColumn blnspecColumn = blnspecTable.Columns[pimsRFG.BlendName];
                if (pimsTableRow == null)
                {
                    PimsMessage pimsMessage = new PimsMessage("IDS_E262_1", new string[] {"PGUESS"}, "", "",
                        new string[] {pimsRFG.BlendName});
                    PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                }

                // Check for valid FuelType-FeatureTag combination
                if (!bRFG_RBOB_Notify)
                {
                    if (pimsRFG.FuelType >= 1 && pimsRFG.FuelType <= 2)
                    {
                        foreach (PimsRFG tmpRFG in Tags.RFGTagList)
                        {
                            if (tmpRFG.FuelType == 11)
                            {
                                if (Tags.ABMLMapTagList.Count == 0 || !Tags.ABMLCorrTagHash.ContainsKey("EPA"))
                                {
                                    PimsMessage pimsMessage = new PimsMessage("IDS_E682", new string[] {"BLNSPEC"}, "", "",
                                        new string[] {"RFG/CONV", "RBOB"});
                                    PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                                    bRFG_RBOB_Notify = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Same test for fuel type 3 paired with fuel type 10, requiring a CARB correlation
                // tag.
                if (!bRFG_CARB_Notify)
                {
                    if (pimsRFG.FuelType == 3)
                    {
                        foreach (PimsRFG tmpRFG in Tags.RFGTagList)
                        {
                            if (tmpRFG.FuelType == 10)
                            {
                                if (Tags.ABMLMapTagList.Count == 0 || !Tags.ABMLCorrTagHash.ContainsKey("CARB"))
                                {
                                    PimsMessage pimsMessage = new PimsMessage("IDS_E682", new string[] {"BLNSPEC"}, "", "",
                                        new string[] {"CARB2", "CARBOB-CARB2"});
                                    PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                                    bRFG_CARB_Notify = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Same test for fuel types 4 to 5 paired with any of 6 to 9, requiring a CARB3
                // correlation tag.
                if (!bCARBOB_CARB3_Notify)
                {
                    if (pimsRFG.FuelType >= 4 && pimsRFG.FuelType <= 5)
                    {
                        foreach (PimsRFG tmpRFG in Tags.RFGTagList)
                        {
                            if (tmpRFG.FuelType >= 6 && tmpRFG.FuelType <= 9)
                            {
                                if (Tags.ABMLMapTagList.Count == 0 || !Tags.ABMLCorrTagHash.ContainsKey("CARB3"))
                                {
                                    PimsMessage pimsMessage = new PimsMessage("IDS_E682", new string[] {"BLNSPEC"}, "", "",
                                        new string[] {"CARB3", "CARBOB-CARB3"});
                                    PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                                    bCARBOB_CARB3_Notify = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Properties, OrigProperties, LowerBounds, UpperBounds and Scale are all read at
                // the same index j for one property.
                for (int j = 0; j < pimsRFG.NumInProps; j++)
                {
                    string s = pimsRFG.Properties[j]; // PGUESS property.text

                    // Exception
                    if ((s == "") || (s.ToUpper() == "VOC") || (s.ToUpper() == "NOX") || (s.ToUpper() == "TOX") ||
                        (s.ToUpper() == "EXB") || (s.ToUpper() == "EXT") || (s.ToUpper() == "CNX") ||
                        (s.ToUpper() == "THC") || (s.ToUpper() == "POT"))
                    {
                        // Blank names and the listed names, compared case-insensitively through
                        // ToUpper, get no checks at all.
                        continue;
                    }

                    pimsTableColumn = pguessTable.Columns[s];
                    bool realProp;
                    bool indexProp;
                    PimsTableRow rfgRow;
                    // A missing column or row, or a cell holding 1e30, counts as no start value.
                    // For a period-qualified tag the plain blend row is tried next, and that
                    // reassignment of pimsTableRow stays in effect for the remaining properties of
                    // this tag.
                    if ((pimsTableColumn == null) || (pimsTableRow == null) ||
                        (pimsTableRow[pimsTableColumn] == 1e30))
                    {
                        if (period.Length > 0)
                        {
                            pimsTableRow = pguessTable.Rows[pimsRFG.BlendName];
                        }

                        if ((pimsTableColumn == null) || (pimsTableRow == null) ||
                            (pimsTableRow[pimsTableColumn] == 1e30))
                        {
                            // Message choice by fuel type: 2 or below, or 11, gives IDS_E262_2.
                            // Types 3, 10, 12, 13 or 14 give IDS_E261_1. Every other type gives
                            // IDS_E261_2.
                            if ((pimsRFG.FuelType <= 2) || (pimsRFG.FuelType == 11))
                            {
                                PimsMessage pimsMessage = new PimsMessage("IDS_E262_2", new string[] {"PGUESS"}, pimsRFG.BlendName, s,
                                    new string[] {pimsRFG.BlendName, s});
                                PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                            }
                            else if ((pimsRFG.FuelType == 3) || (pimsRFG.FuelType == 10) || (pimsRFG.FuelType == 12) ||
                                     (pimsRFG.FuelType == 13) || (pimsRFG.FuelType == 14))
                            {
                                PimsMessage pimsMessage = new PimsMessage("IDS_E261_1", new string[] {"PGUESS"}, pimsRFG.BlendName, s,
                                    new string[] {pimsRFG.BlendName, s});
                                PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                            }
                            else
                            {
                                PimsMessage pimsMessage = new PimsMessage("IDS_E261_2", new string[] {"PGUESS"}, pimsRFG.BlendName, s,
                                    new string[] {pimsRFG.BlendName, s});
                                PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                            }
                        }
                    }

                    // realProp and indexProp are reset for each property. They are set only from
                    // an RFG row whose Text is the property name, whose Name is the tag's original
                    // property name, and whose Keys[127] cell does not hold 1e30.
                    realProp = false;
                    indexProp = false;
                    rfgRow = null;
                    // The scan does not stop at a match. If several rows match, rfgRow ends as the
                    // last one, while a true realProp or indexProp set by an earlier row is kept.
                    foreach (PimsTableRow r in rfgTable.Rows.RowList)
                    {
                        if ((r.Text == s) && (pimsRFG.OrigProperties[j] == r.Name))
                        {
                            rfgRow = r;
                            PimsTableColumn rfgColumn = rfgTable.Columns[Keys[127]];
                            if ((rfgRow != null) && (rfgColumn != null) && (rfgRow[rfgColumn] != 1e30))
                            {
                                // A property with a property-calculator tag of the same name is
                                // converted through CalcFromProp. Only otherwise is the INDEX
                                // table searched, so realProp takes precedence over indexProp.
                                foreach (PimsPropertyCalculator pc in Tags.PropCalcTagList)
                                {
                                    if (pc.Name == rfgRow.Text)
                                    {
                                        realProp = true;
                                        break;
                                    }
                                }

                                if (!realProp)
                                {
                                    // INDEX rows are matched by Name against the RFG row's Text,
                                    // which is the property name.
                                    foreach (PimsTableRow tmpRow in INDEX.Rows.RowList)
                                    {
                                        if (tmpRow.Name == rfgRow.Text)
                                        {
                                            indexProp = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The PGUESS bound check runs once per property, blend and period key, and
                    // only when both a row and a column exist. The key is recorded before
                    // checking, so a later tag with the same key is skipped even if this one
                    // raised nothing.
                    if (!(tmpCol.Contains(nameConcat(new string[] {s, pimsRFG.BlendName, period}))) && pimsTableRow != null &&
                        pimsTableColumn != null)
                    {
                        tmpCol.Add(nameConcat(new string[] {s, pimsRFG.BlendName, period}));
                        // oldvalue1 keeps the raw PGUESS value, so the upper-bound check converts
                        // again from it rather than from the value already converted for the
                        // lower-bound check.
                        oldvalue = Convert.ToDouble(pimsTableRow[pimsTableColumn]);
                        oldvalue1 = oldvalue;

                        if (realProp)
                        {
                            oldvalue = CalcFromProp(s, oldvalue, 0, pimsRFG.BlendName);
                        }
                        else if (indexProp)
                        {
                            // The first quality index that matches by QualityName converts with 0
                            // as third argument, and one that matches by Name converts with 1.
                            // Either way CalcFromIndex is keyed by QualityName, and any result
                            // other than None is reported against the PGUESS row.
                            foreach (PimsQualityIndex qIndex in Tags.QualityIndexList)
                            {
                                if (qIndex.QualityName == s)
                                {
                                    oldvalue = CalcFromIndex(qIndex.QualityName, oldvalue, 0, out indexResult);
                                    if (indexResult != InterpolationResult.None)
                                    {
                                        CalcFromIndexMessage(qIndex.QualityName, oldvalue, pimsTableRow.Name, indexResult);
                                    }

                                    break;
                                }
                                else if (qIndex.Name == s)
                                {
                                    oldvalue = CalcFromIndex(qIndex.QualityName, oldvalue, 1, out indexResult);
                                    if (indexResult != InterpolationResult.None)
                                    {
                                        CalcFromIndexMessage(qIndex.QualityName, oldvalue, pimsTableRow.Name, indexResult);
                                    }

                                    break;
                                }
                            }
                        }

                        // Bounds are divided by the property's scale before comparing: with a
                        // lower bound of 7 and a scale of 10, the converted value must reach 0.7.
                        // An out-of-range cell holding exactly 0 is raised to 0.001 before the
                        // warning, so the message shows 0.0010.
                        if (oldvalue < (pimsRFG.LowerBounds[j] / pimsRFG.Scale[j]))
                        {
                            if (Equals(pimsTableRow[pimsTableColumn], 0d))
                            {
                                pimsTableRow[pimsTableColumn] = 0.001;
                            }

                            PimsMessage pimsMessage = new PimsMessage("IDS_W038", new string[] {"PGUESS"}, pimsTableRow.Name, s,
                                new string[] {s, pimsTableRow.Name, pimsTableRow[pimsTableColumn].ToString("F4")});
                            PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                        }

                        // The upper bound can be widened. For the property at index 5, a Keys[52]
                        // row in BLNSPEC (period-qualified first, then plain) holding 2 in the
                        // blend column lifts it to 100.
                        double upperbound = pimsRFG.UpperBounds[j];
                        PimsTableRow tmpRow1 = null;
                        if (pimsRFG.Period.Length > 0)
                        {
                            tmpRow1 = blnspecTable.Rows[nameConcat(new string[] {Keys[52], pimsRFG.Period})];
                        }

                        if (tmpRow1 == null)
                        {
                            tmpRow1 = blnspecTable.Rows[Keys[52]];
                        }

                        PimsTableColumn blnspecCol = blnspecTable.Columns[pimsRFG.BlendName];

                        if ((j == 5) && (tmpRow1 != null) && (blnspecCol != null) && (tmpRow1[blnspecCol] == 2))
                        {
                            upperbound = 100;
                        }

                        // Conversion restarts from the raw value, so a 0.001 written above does
                        // not feed into this comparison.
                        oldvalue = oldvalue1;

                        if (realProp)
                        {
                            oldvalue = CalcFromProp(s, oldvalue, 0, pimsRFG.BlendName);
                        }
                        else if (indexProp)
                        {
                            foreach (PimsQualityIndex qIndex in Tags.QualityIndexList)
                            {
                                if (qIndex.QualityName == s)
                                {
                                    oldvalue = CalcFromIndex(qIndex.QualityName, oldvalue, 0, out indexResult);
                                    if (indexResult != InterpolationResult.None)
                                    {
                                        CalcFromIndexMessage(qIndex.QualityName, oldvalue, pimsTableRow.Name, indexResult);
                                    }

                                    break;
                                }
                                else if (qIndex.Name == s)
                                {
                                    oldvalue = CalcFromIndex(qIndex.QualityName, oldvalue, 1, out indexResult);
                                    if (indexResult != InterpolationResult.None)
                                    {
                                        CalcFromIndexMessage(qIndex.QualityName, oldvalue, pimsTableRow.Name, indexResult);
                                    }

                                    break;
                                }
                            }
                        }

                        // Same zero adjustment and IDS_W038 warning as the lower-bound case,
                        // compared against the possibly widened upper bound.
                        if (oldvalue > (upperbound / pimsRFG.Scale[j]))
                        {
                            if (Equals(pimsTableRow[pimsTableColumn], 0d))
                            {
                                pimsTableRow[pimsTableColumn] = 0.001;
                            }

                            PimsMessage pimsMessage = new PimsMessage("IDS_W038", new string[] {"PGUESS"}, pimsTableRow.Name, s,
                                new string[] {s, pimsTableRow.Name, pimsTableRow[pimsTableColumn].ToString("F4")});
                            PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                        }
                    }

                    // The BLNSPEC limit check runs once per key through tmpRBOB, whether or not
                    // PGUESS had a row or column. k is 0 for N rows, reported as MIN, and 1 for X
                    // rows, reported as MAX. mintmp is both the tolerance for out-of-bound limits
                    // and the width below which a recursion's bounds are treated as fixed.
                    if (!(tmpRBOB.Contains(nameConcat(new string[] {s, pimsRFG.BlendName, period}))))
                    {
                        tmpRBOB.Add(nameConcat(new string[] {s, pimsRFG.BlendName, period}));
                        double mintmp = 0.0001;
                        for (int k = 0; k < 2; k++)
                        {
                            // relaxChecked and minMaxViolation live for one k pass. i is the
                            // position of period1 in the period list and indexes the recursion
                            // bounds, so it must advance on every path, including each continue.
                            bool relaxChecked = false;
                            bool minMaxViolation = false;
                            int i = 0;
                            foreach (PimsPeriod period1 in Tags.PeriodTagList)
                            {
                                // A period-qualified tag is checked only in its own period; an
                                // unqualified tag is checked in every period.
                                if ((period.Length > 0) && (period1.PeriodName != period))
                                {
                                    i++;
                                    continue;
                                }

                                // When the recursion's upper and lower bounds for this period
                                // differ by less than mintmp, for example 5.00005 and 5.0, the
                                // period is skipped.
                                PimsRecursion recursion = GetRecursion(s, pimsRFG.BlendName);
                                if ((recursion != null) && (recursion.LowerBounds.Count > i) &&
                                    (recursion.UpperBounds.Count > i) &&
                                    (Convert.ToDouble(recursion.UpperBounds[i]) -
                                     Convert.ToDouble(recursion.LowerBounds[i]) < mintmp))
                                {
                                    i++;
                                    continue;
                                }

                                blnspecRow = null;
                                if (k == 0)
                                {
                                    fieldName = "N";
                                }
                                else
                                {
                                    fieldName = "X";
                                }
                                
                                // A period-specific N or X row is preferred. Finding one sets
                                // relaxChecked, which stays set for the rest of this k pass and
                                // selects the period-qualified message variants.
                                if (period1.PeriodName.Length > 0)
                                {
                                    blnspecRow = blnspecTable.Rows[nameConcat(new string[] {fieldName, s, period1.PeriodName})];
                                }  
                                
                                if (blnspecRow == null)
                                {
                                    blnspecRow = blnspecTable.Rows[nameConcat(new string[] {fieldName, s})];
                                }
                                else
                                {
                                    relaxChecked = true;
                                }

                                // Once a violation has been found while only plain rows were in
                                // use, later periods that also fall back to a plain row are
                                // skipped. This keeps the same row from being reported once per
                                // period.
                                if (relaxChecked == false && minMaxViolation)
                                {
                                    i++;
                                    continue;
                                }

                                PimsTableRow relaxRow = null;
                                if (blnspecRow != null && blnspecColumn != null && blnspecRow[blnspecColumn] != 1E+30)
                                {
                                    // A value of -1000 is skipped only in an N row; 1E+30 is
                                    // skipped in both N and X rows.
                                    if (k == 0 && blnspecRow[blnspecColumn] == -1000)
                                    {
                                        i++;
                                        continue;
                                    }

                                    // The BLNSPEC limit goes through the same conversion as the
                                    // PGUESS value, with index messages reported against the blend
                                    // column name.
                                    oldvalue = blnspecRow[blnspecColumn];

                                    if (realProp)
                                    {
                                        oldvalue = CalcFromProp(s, oldvalue, 0, pimsRFG.BlendName);
                                    }
                                    else if (indexProp)
                                    {
                                        foreach (PimsQualityIndex qIndex in Tags.QualityIndexList)
                                        {
                                            if (qIndex.QualityName == s)
                                            {
                                                oldvalue = CalcFromIndex(qIndex.QualityName, oldvalue, 0,
                                                    out indexResult);
                                                if (indexResult != InterpolationResult.None)
                                                {
                                                    CalcFromIndexMessage(qIndex.QualityName, oldvalue, blnspecColumn.Name,
                                                        indexResult);
                                                }

                                                break;
                                            }
                                            else if (qIndex.Name == s)
                                            {
                                                oldvalue = CalcFromIndex(qIndex.QualityName, oldvalue, 1,
                                                    out indexResult);
                                                if (indexResult != InterpolationResult.None)
                                                {
                                                    CalcFromIndexMessage(qIndex.QualityName, oldvalue, blnspecColumn.Name,
                                                        indexResult);
                                                }

                                                break;
                                            }
                                        }
                                    }

                                    // The tolerance widens the band. With bounds 7 to 10 and a
                                    // scale of 1, a limit of 6.99995 passes while 6.9998 is
                                    // flagged. The unmodified UpperBounds entry is used here, not
                                    // the value widened for property 5.
                                    if ((oldvalue < (pimsRFG.LowerBounds[j] / pimsRFG.Scale[j] - mintmp)) ||
                                        (oldvalue > (pimsRFG.UpperBounds[j] / pimsRFG.Scale[j] + mintmp)))
                                    {
                                        PimsMessage pimsMessage;
                                        relaxRow = null;
                                        if (pimsRFG.Period.Length > 0)
                                        {
                                            relaxRow = blnspecTable.Rows[nameConcat(new string[] {Keys[52], pimsRFG.Period})];
                                        }

                                        if (relaxRow == null)
                                        {
                                            relaxRow = blnspecTable.Rows[Keys[52]];
                                        }

                                        // skipPropChk true means the violation is reported. It
                                        // turns false, suppressing the report, only when the
                                        // Keys[52] row holds 2 for the blend and either the
                                        // property or its RFG row name is RVP.
                                        bool skipPropChk = true;
                                        if (relaxRow != null && relaxRow[blnspecColumn] == 2)
                                        {
                                            if (s == "RVP") // bypass value check
                                            {
                                                skipPropChk = false;
                                            }
                                            else if (rfgRow != null && rfgRow.Name == "RVP") // bypass value check
                                            {
                                                skipPropChk = false;
                                            }
                                        }

                                        if (skipPropChk)
                                        {
                                            bool propRelax = false;

                                            // A RELAX cell in the RFG row that is neither 1e+30
                                            // nor 0 marks the property as relaxed, which turns an
                                            // enforced error into a warning.
                                            if ((rfgRow != null) && (RFG[rfgRow.Name, "RELAX"] != 1e+30) &&
                                                (RFG[rfgRow.Name, "RELAX"] != 0))
                                            {
                                                propRelax = true;
                                            }

                                            fieldName = "MAX";
                                            if (k == 0)
                                            {
                                                fieldName = "MIN";
                                            }

                                            // Setting minMaxViolation here, before any message, is
                                            // what makes later plain-row periods in this k pass
                                            // skip.
                                            minMaxViolation = true;
                                            // When either this model's or the main model's
                                            // settings enforce regulatory bounds and the property
                                            // is not relaxed, an IDS_E690 error is raised and the
                                            // warning is skipped. Otherwise an IDS_W699 warning is
                                            // raised. The _2 variants add the period name and
                                            // require both a period name and relaxChecked.
                                            if (Settings.EnforceRegulatoryBounds ||
                                                MainModel.Settings.EnforceRegulatoryBounds)
                                            {
                                                if (!propRelax)
                                                {
                                                    if (period1.PeriodName.Length > 0 & relaxChecked == true)
                                                    {
                                                        pimsMessage = new PimsMessage("IDS_E690_2", new string[] {"BLNSPEC"},
                                                            blnspecRow.Name, blnspecColumn.Name,
                                                            new string[] {fieldName, s, blnspecColumn.Name, period1.PeriodName});
                                                        PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                                                    }
                                                    else
                                                    {
                                                        pimsMessage = new PimsMessage("IDS_E690_1", new string[] {"BLNSPEC"}, blnspecRow.Name, blnspecColumn.Name,
                                                                new string[] { fieldName, s, blnspecColumn.Name });
                                                        PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                                                    }
                                                    i++;
                                                    continue;
                                                }
                                            }

                                            if (period1.PeriodName.Length > 0 & relaxChecked == true)
                                            {
                                                pimsMessage = new PimsMessage("IDS_W699_2", new string[] {"BLNSPEC"},
                                                    blnspecRow.Name, blnspecColumn.Name,
                                                    new string[] {fieldName, s, blnspecColumn.Name, period1.PeriodName});
                                                PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                                            }
                                            else
                                            {
                                                pimsMessage = new PimsMessage("IDS_W699_1", new string[] {"BLNSPEC"}, blnspecRow.Name, blnspecColumn.Name,
                                                        new string[] { fieldName, s, blnspecColumn.Name });
                                                PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                                            }
                                        }
                                    }
                                }

                                // Normal advance of the period position, matching the increments
                                // on each skip path above.
                                i++;
                            }
                        }
                    }
                }
            }
        }

    }
}
