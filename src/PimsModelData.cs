/*
 * Fills in missing blend property values by running blending correlations over two tables, PGUESS
 * and BLNXXX. The PGUESS pass walks correlations grouped by their Order value. Within each order
 * it also runs the ABMLMap copies between paired properties. The BLNXXX pass evaluates index
 * correlations and then derives companion columns through one-argument property calculators and
 * quality indexes. Both correlation passes create a pXLP instance when none is live, use it to
 * look up and calculate each correlation row by row, and destroy it afterwards only if they
 * created it. Inputs are read from table cells and adjusted by Scale and Offset, while outputs
 * pass through Gain and Bias and are written only into cells that still hold 999 or RMISS, with
 * problems added as messages to PimsSession.Singleton.PimsMessages.
 */
using System;
using System.Collections;
using System.ServiceModel;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// A class which holds all the relevent information to re-create a model.
    /// </summary>
    public partial class PimsModel : PimsGlobalObject
    {
        #region Member Variables and Members
        /// <summary>
        /// Runs non-index correlations against every PGUESS row, one Order value at a time from
        /// lowest to highest, so outputs written at one order can serve as inputs at a later one.
        /// Each order's ABMLMap copies run right after its correlations. Example: orders 2, 5 and 3
        /// give passes 2, 3, 4 and 5, and pass 4 runs only map tags whose Order is 4.
        /// </summary>
        public void ABMLFillPguess()
        {
            // With no correlations defined the method returns before any XLP instance is created.
            if (this.Tags.ABMLCorrTagList.Count == 0)
            {
                return;
            }
            // Records whether this call created pXLP, so an instance the model already holds stays
            // alive at the end while one made here is destroyed.
            bool bDelInstance = false;
            if (this.pXLP == null || this.pXLP.Ptr == IntPtr.Zero) //only creates the XLP when needed, destroys after completion
            {
                bDelInstance = true;
                this.pXLP = new XLPManager(ModelName);
            }

            PimsTableColumn col = null;
            PimsTable table = this.PGUESS;
            // The seeds 1000 and 0 are replaced by real Order values as they are found; an Order
            // above 1000 is still covered because the loop runs from the minimum up to the
            // maximum.
            int i, nMaxOrder = 0, nMinOrder = 1000;
            foreach (PimsABMLCorrelation corr in this.Tags.ABMLCorrTagList)
            {
                if (corr.Order > nMaxOrder)
                {
                    nMaxOrder = corr.Order;
                }
                if (corr.Order < nMinOrder)
                {
                    nMinOrder = corr.Order;
                }
            }
            for (int nDex = nMinOrder; nDex <= nMaxOrder; nDex++)
            {
                foreach (PimsABMLCorrelation corr in this.Tags.ABMLCorrTagList)
                {
                    string strID;
                    strID = corr.Name.ToUpper();

                    // Only correlations of the current order whose End is not 1 and that are not
                    // index correlations are evaluated here; index correlations are handled by
                    // ABMLUpdBlnxxx.
                    if (corr.Order == nDex && corr.End != 1 && !corr.IsIndexCorrelation)
                    {
                        //Create instance if CARBOB or X_ type.  Every row has to be set independently
                        int iBml = 0;
                        XLPBMLCorrelation bml = null;
                        // A negative index leaves bml null, which later sends the row to the
                        // user-correlation path or to no calculation at all.
                        iBml = pXLP.GetBMLCorrelationIndex(strID);
                        if (iBml >= 0)
                        {
                            bml = pXLP.MakeAddBMLCorrelationInstance(iBml);
                        }

                        bool bOut;
                        bOut = false;

                        // Each PGUESS row is handled on its own: absent output columns are
                        // created, absent input columns are counted, and the correlation runs only
                        // when some output cell of the row holds 999 or -999.
                        foreach (PimsTableRow row in table.Rows)
                        {
                            for (i = 0; i < corr.nOutProps; i++)
                            {
                                if (corr.OutProps[i] != null)
                                {
                                    col = PGUESS.Columns[corr.OutProps[i]];
                                    if (col == null)
                                    {
                                        table.AddColumn(corr.OutProps[i]);
                                    }
                                }
                            }
                            i = 0;
                            // Counts input columns missing from the table; the result is the same
                            // for every row but is recomputed per row.
                            int nParmMiss = 0;
                            for (i = 0; i < corr.nInProps; i++)
                            {
                                if (corr.InProps[i] != null)
                                {
                                    col = table.Columns[corr.InProps[i]];
                                    if (col == null)
                                    {
                                        nParmMiss++;
                                    }
                                }
                            }
                            if (nParmMiss > 0)
                            {
                                // For EPA and the three CARB names a missing input only raises
                                // warning IDS_W633 and the row is still processed, so these
                                // correlations can run with some inputs absent.
                                if (strID == "EPA" || strID == "CARB" || strID == "CARB3" || strID == "CARB3M")
                                {
                                    PimsMessage msg2 = new PimsMessage("IDS_W633", new string[] { "ABML", "BLNPROP", "ASSAY" }, "", "", new string[] { corr.Name, nParmMiss.ToString() });
                                    PimsSession.Singleton.PimsMessages.Add(msg2);
                                }
                                else
                                {
                                    // For any other correlation the missing column names are
                                    // joined with trailing spaces into error IDS_E632, e.g. "RVP
                                    // T50 " when two inputs are absent.
                                    string strMissParm = "";
                                    i = 0;
                                    for (i = 0; i < corr.nInProps; i++)
                                    {
                                        if (corr.InProps[i] != null)
                                        {
                                            col = table.Columns[corr.InProps[i]];
                                            if (col == null)
                                            {
                                                strMissParm += corr.InProps[i] + " ";
                                            }
                                        }
                                    }

                                    PimsMessage msg2 = new PimsMessage("IDS_E632", new string[] { "ABML", "BLNPROP", "ASSAY" }, "", "", new string[] { corr.Name, nParmMiss.ToString(), strMissParm });
                                    PimsSession.Singleton.PimsMessages.Add(msg2);
                                    bOut = true;
                                    // This break leaves the row loop, so after one IDS_E632 error
                                    // the remaining rows of this correlation are skipped for the
                                    // current order.
                                    break;
                                }
                            }
                            // bOut is reused: from here it marks whether any output cell needs
                            // filling, and later whether an input cell is RMISS.
                            bOut = false;
                            i = 0;
                            for (i = 0; i < corr.nOutProps; i++)
                            {
                                if (corr.OutProps[i] != null)
                                {
                                    col = table.Columns[corr.OutProps[i]];
                                    if (col != null)
                                    {
                                        // Because of Math.Abs, both 999 and -999 in an output cell
                                        // trigger a calculation.
                                        if (Math.Abs(row[col]) == 999)
                                        {
                                            bOut = true;
                                        }
                                    }
                                }
                            }
                            if (bOut)
                            {
                                bOut = false;
                                // Builds the input vector in InProps order. Slots for null names
                                // or absent columns stay 0. An input of exactly 999 becomes RMISS
                                // quietly, while an RMISS input sets bOut so the row is reported
                                // instead of calculated.
                                double[] dTemp = new double[corr.nInProps];
                                i = 0;
                                for (i = 0; i < corr.nInProps; i++)
                                {
                                    if (corr.InProps[i] != null)
                                    {
                                        col = table.Columns[corr.InProps[i]];
                                        if (col != null)
                                        {
                                            if (row[col] == 999 || row[col] == PimsConstants.RMISS)
                                            {
                                                dTemp[i] = PimsConstants.RMISS;
                                                if (row[col] == PimsConstants.RMISS)
                                                {
                                                    bOut = true;
                                                }
                                            }
                                            else
                                            {
                                                dTemp[i] = row[col];
                                            }
                                        }
                                    }
                                }
                                int nCorrect = 0;
                                // nCorrect is half the input count rounded down; with seven inputs
                                // it is 3, so the three values from GetCarbobInputValue land in
                                // dTemp[4], dTemp[5] and dTemp[6].
                                nCorrect = (int)Math.Floor(1d * corr.nInProps / 2d);
                                double[] dTemp1 = new double[nCorrect];
                                //If CARBOB correlation CA_CRVP,CA_CT_10BLEND,CA_CT_50BLEND,CA_CT_90BLEND,CA_CD_86_BLEND,CA_CD_68F_BLEND
                                if (this.GetCarbobInputValue(corr.Name.ToUpper(), ref dTemp1))
                                {
                                    for (i = 0; i < nCorrect; i++)
                                    {
                                        dTemp[nCorrect + 1 + i] = dTemp1[i];
                                    }
                                }
                                // IDS_E623 names the correlation and the row whose input was
                                // RMISS; nothing is written for that row.
                                if (bOut)
                                {
                                    PimsMessage msg = new PimsMessage("IDS_E623", new string[] { "ABML" }, "", "", new string[] { corr.Name, row.Name });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                }
                                else
                                {
                                    i = 0;
                                    // Scale and Offset convert each present input, e.g. 50 with
                                    // Scale 0.1 and Offset 2 becomes 7; values of 999, -999 and
                                    // RMISS pass through unchanged.
                                    for (i = 0; i < corr.nInProps; i++)
                                    {
                                        if (corr.InProps[i] != null
                                            && Math.Abs(dTemp[i]) != 999
                                            && dTemp[i] != PimsConstants.RMISS)
                                        {
                                            dTemp[i] = dTemp[i] * corr.Scale[i] + corr.Offset[i];
                                        }
                                    }
                                    int iRc = 0;
                                    double[] dOutput = new double[corr.nOutProps];
                                    //If X__ type correlation
                                    if (bml == null && corr.nCorrUser > 0)
                                    {
                                        if (corr.nCorrUser == 1 && corr.nOutProps == 1)//Local Correlation
                                        {//Input values are normalized with scalefactor and offset. Fills in pguess as composition property yield
                                            // The scaled inputs become, in order, the arguments of
                                            // PCExpression, and its result is the single output.
                                            System.Collections.ArrayList argList = new System.Collections.ArrayList();
                                            for (i = 0; i < corr.nInProps; i++)
                                            {
                                                argList.Add(dTemp[i]);
                                            }
                                            dOutput[0] = GetPropCalcResult(corr.OutProps[0], corr.PCExpression, argList);

                                        }
                                        else if (corr.nCorrUser == 2 && corr.nOutProps == 1)
                                        {//Index
                                            InterpolationResult err = InterpolationResult.ERROR_NONE;

                                            // An index whose QualityName equals the first input is
                                            // evaluated forward (reverse 0), and one whose Name
                                            // equals it in reverse. Interpolation errors are
                                            // reported for the row, but the value returned by
                                            // CalcFromIndex is still used.
                                            foreach (PimsQualityIndex index in this.Tags.QualityIndexList)
                                            {
                                                if (index.QualityName == corr.InProps[0])
                                                {
                                                    dOutput[0] = CalcFromIndex(index.Name, dTemp[0], 0, out err);
                                                    if (err != InterpolationResult.ERROR_NONE)
                                                    {
                                                        CalcFromIndexMessage(index.Name, dTemp[0], row.Name, err);
                                                    }

                                                    break;
                                                }
                                                else if (index.Name == corr.InProps[0])
                                                {
                                                    dOutput[0] = CalcFromIndex(index.QualityName, dTemp[0], 1, out err); //Reverse = 1
                                                    if (err != InterpolationResult.ERROR_NONE)
                                                    {
                                                        CalcFromIndexMessage(index.QualityName, dTemp[0], row.Name, err);
                                                    }

                                                    break;
                                                }
                                            }
                                        }
                                        iRc = 0;

                                    }
                                    else if (bml == null)
                                    {
                                        // With neither a BML instance nor a user correlation, iRc
                                        // of -1 suppresses any output for the row, and no message
                                        // is added.
                                        iRc = -1;
                                    }
                                    else//Standard ABML Carbob correlation
                                    {
                                        // Inputs are loaded into the instance, then each
                                        // coefficient with a name and a non-RMISS value is applied
                                        // by its position. MONOTONE sets the monotone option
                                        // instead, and SKIP_GEN is not sent at all.
                                        iRc = bml.SetBMLInputProperties(dTemp.Length, dTemp);
                                        i = 0;
                                        for (i = 0; i < corr.nCoeffs; i++)
                                        {
                                            if (corr.Coeffs[i] != null
                                                && corr.CoeffValues[i] != PimsConstants.RMISS)
                                            {
                                                if (corr.Coeffs[i] != "MONOTONE"
                                                    && corr.Coeffs[i] != "SKIP_GEN")
                                                {
                                                    bml.SetBMLCoefficient(i, corr.CoeffValues[i]);
                                                }
                                                else if (corr.Coeffs[i] == "MONOTONE")
                                                {
                                                    bml.SetBMLMonotoneOption(corr.CoeffValues[i]);
                                                }
                                            }
                                        }
                                        // A nonzero return from BMLCalculate adds error IDS_E624
                                        // and leaves the row unchanged.
                                        iRc = bml.BMLCalculate();
                                        if (iRc == 0)
                                        {
                                            dOutput = bml.GetBMLOutputPropertyValues(dOutput.Length);
                                        }
                                        else
                                        {
                                            PimsMessage msg1 = new PimsMessage("IDS_E624", new string[] { "ABML" }, "", "", new string[] { corr.Name, row.Name });
                                            PimsSession.Singleton.PimsMessages.Add(msg1);
                                        }
                                    }
                                    // Gain and Bias adjust each output, e.g. 90 with Gain 1.1 and
                                    // Bias -2 gives 97. The result is stored only where the cell
                                    // holds exactly 999, so a -999 cell that triggered the
                                    // calculation keeps its value.
                                    if (iRc == 0)
                                    {
                                        i = 0;
                                        for (i = 0; i < corr.nOutProps; i++)
                                        {
                                            if (corr.OutProps[i] != null)
                                            {
                                                dOutput[i] = dOutput[i] * corr.Gain[i] + corr.Bias[i];
                                                col = PGUESS.Columns[corr.OutProps[i]];
                                                if (col != null && row[col] == 999) //Only fill if property not already there
                                                {
                                                    row[col] = dOutput[i];
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // ABMLMap tags of the current order copy values between InProp and OutProp for
                // their listed blend rows, in whichever direction has a value, before the next
                // order runs.
                foreach (PimsABMLMap corr in this.Tags.ABMLMapTagList)
                {
                    if (corr.Order == nDex)
                    {
                        col = PGUESS.Columns[corr.InProp];
                        if (col != null)
                        {
                            // The factor is the InProp ScaleFactor divided by the OutProp
                            // ScaleFactor, with a zero or unknown factor treated as 1. With
                            // factors 10 and 100 it is 0.1, so an InProp value of 50 gives an
                            // OutProp value of 5, and an OutProp value of 5 maps back to 50.
                            double scale = 1.0;
                            PimsQuality tag = Tags.Qualities(corr.InProp);
                            if (tag != null && tag.ScaleFactor != 0)
                            {
                                scale *= tag.ScaleFactor;
                            }
                            tag = Tags.Qualities(corr.OutProp);
                            if (tag != null && tag.ScaleFactor != 0)
                            {
                                scale /= tag.ScaleFactor;
                            }
                            for (i = 0; i < corr.Blends.Count; i++)
                            {
                                PimsTableRow row = table.Rows[corr.Blends[i]];
                                if (row != null)
                                {
                                    // Blend names without a row are skipped. A value is copied
                                    // only into a cell that is RMISS or 999, and only from a cell
                                    // that is neither, so existing values are never replaced.
                                    PimsTableColumn col2 = table.AddColumn(corr.OutProp);
                                    if (row[col2] == PimsConstants.RMISS || row[col2] == 999)
                                    {
                                        if (row[col] != PimsConstants.RMISS && row[col] != 999)
                                        {
                                            row[col2] = row[col] * scale;
                                        }
                                    }
                                    else
                                    {
                                        if (row[col] == PimsConstants.RMISS || row[col] == 999)
                                        {
                                            if (row[col2] != PimsConstants.RMISS && row[col2] != 999)
                                            {
                                                row[col] = row[col2] / scale;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //Map target ABML property to lower indexed equivalent property for blends missing 
            foreach (PimsABMLMap corr in this.Tags.ABMLMapTagList)
            {
                // After all orders, every mapped blend whose InProp is still RMISS gets 0.001; a
                // cell holding 999 is left as it is.
                for (int nMap = 0; nMap < corr.Blends.Count; nMap++)
                {
                    PimsTableRow row = table.Rows[corr.Blends[nMap]];
                    if (row != null)
                    {
                        col = table.AddColumn(corr.InProp);
                        if (row[col] == PimsConstants.RMISS)
                        {
                            row[col] = 0.001;                      //To allow both prop(0.001) and temp property being same(eg:RVP) by blendstock on fly calcs
                        }
                    }
                }
            }
            // Only an instance created at the top of this call is destroyed, and pXLP is cleared
            // so a later call builds a new one.
            if (bDelInstance)
            {
                pXLP.DestroyXLP();
                pXLP = null;
            }
        }
        /// <summary>
        /// Supplies extra inputs for six named correlations. For each of the first nCorrect InProps
        /// (half the input count, rounded down) that CETOPROP has as a key, the mapped value is
        /// copied into dTemp at the same position, and other entries are left untouched. It returns
        /// true for these names even when no key matched, and false for any other name without
        /// changing dTemp.
        /// </summary>
        bool GetCarbobInputValue(string strCorrName, ref double[] dTemp)
        {
            //If CARBOB correlation CA_CRVP,CA_CT_10BLEND,CA_CT_50BLEND,CA_CT_90BLEND,CA_CD_86_BLEND,CA_CD_68F_BLEND
            if (strCorrName == "CRVP"
                    || strCorrName == "CT10BLEND"
                    || strCorrName == "CT50BLEND"
                    || strCorrName == "CT90BLEND"
                    || strCorrName == "CD86ONE90BLEND"
                    || strCorrName == "CD86FROMPERCENTOFF")
            {
                PimsABMLCorrelation corr = Tags.ABMLCorrs(strCorrName);
                int nCorrect = (int)Math.Floor(1d * corr.nInProps / 2d);
                int n = 0;
                for (n = 0; n < nCorrect; n++)
                {
                    if (CETOPROP.ContainsKey(corr.InProps[n]))
                    {
                        dTemp[n] = CETOPROP[corr.InProps[n]];
                    }
                }
                return true;

            }
            return false;
        }
        /// <summary>
        /// Returns true only when the correlation name begins with "GNDX" (case-sensitive
        /// comparison under englishCulture) and the blend is not the BlendName of any RFG tag;
        /// correlations with any other name are never skipped.
        /// </summary>
        public bool ABMLSkipIndex(string sBlend, string sABMLCorr)
        {
            if (!sABMLCorr.StartsWith("GNDX", false, englishCulture))
            {
                return false;
            }
            foreach (PimsRFG tag in Tags.RFGTagList)
            {
                if (sBlend == tag.BlendName)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Decides whether an input may be absent. For EPA, inputs at a position below 4 are
        /// optional; for CRVP and the CT/CD blend names listed, only the last input is. Names are
        /// compared exactly, and a correlation that is not found gives false.
        /// </summary>
        public bool ABMLOptionalInput(string sABMLCorr, string sInProp)
        {
            PimsABMLCorrelation corr = Tags.ABMLCorrs(sABMLCorr);
            if (corr != null)
            {
                int n = corr.InProps.IndexOf(sInProp);
                if (sABMLCorr == "EPA" && n < 4)
                {
                    return true;
                }
                if (sABMLCorr == "CT10BLEND" || sABMLCorr == "CT50BLEND" || sABMLCorr == "CT90BLEND" || sABMLCorr == "CD86ONE90BLEND" || sABMLCorr == "CD86FROMPERCENTOFF" || sABMLCorr == "CRVP")
                {
                    if (n == corr.nInProps - 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Scans ABMLSUBF rows whose Field[2] equals the PGUESS row name. It returns true as soon
        /// as some correlation has that row's Field[1] among its outputs and strInProp among its
        /// inputs.
        /// </summary>
        public bool IsABMLSubIndexPreserve(string strInProp, string rowPguess)
        {
            foreach (PimsTableRow row in ABMLSUBF.Rows.RowList)
            {
                if (row.Field[2] == rowPguess) //We are on Pguess Row
                {
                    foreach (PimsABMLCorrelation corr in this.Tags.ABMLCorrTagList)
                    {
                        if (corr.OutProps.Contains(row.Field[1])
                            && corr.InProps.Contains(strInProp))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Derives a name that Tags.Qualities does not yet know, differing from sOld in letter case
        /// and, as a last resort, in its leading letter. The case of the whole string is flipped
        /// first: "Rvp" becomes "rvp", while "rvp" becomes "RVP".
        /// </summary>
        public string ABMLNewTag(string sOld)
        {
            PimsQuality found;
            string sNT;
            int i = 0;
            sNT = sOld.ToLower();
            if (sNT == sOld) //If it was already lowercase then use uppercase
            {
                sNT = sOld.ToUpper();
            }
            found = Tags.Qualities(sNT);
            if (found == null)
            {
                return sNT;
            }
            // Next the first three characters are lowered one at a time, testing after each.
            // Replace acts on every occurrence, so lowering "A" in "ABA" gives "aBa". Pairs at
            // offsets 0 and 1 are then lowered the same way. These Substring calls expect a name
            // of at least three characters.
            for (i = 0; (found != null && i < 3); i++)
            {
                sNT = sNT.Replace(sNT.Substring(i, 1), sNT.Substring(i, 1).ToLower());
                found = Tags.Qualities(sNT);
            }
            if (found == null)
            {
                return sNT;
            }
            for (i = 0; (found != null && i < 2); i++)
            {
                sNT = sNT.Replace(sNT.Substring(i, 2), sNT.Substring(i, 2).ToLower());
                found = Tags.Qualities(sNT);
            }
            if (found == null)
            {
                return sNT;
            }
            // Finally the first character is replaced by A through Z, then a onward, until a free
            // name is found. Because Replace swaps every occurrence of the old first character,
            // matching letters elsewhere change too: "Abc" at code 66 becomes "Bbc".
            i = 65;
            while (found != null)
            {
                sNT = sNT.Replace(sNT.Substring(0, 1), Convert.ToString(Convert.ToChar(i)));
                found = Tags.Qualities(sNT);
                i++;
                if (i == 91)
                {
                    i = 97; //After Z start with a
                }
            }
            return sNT;
        }
        /// <summary>
        /// Evaluates index correlations over BLNXXX rows through the XLP, skipping GNDXF and
        /// GBLNVAL names and names without a BML in the XLP. Up to two passes run per correlation.
        /// Pass 0 uses the correlation whose XLP index equals the instance's blend index, when that
        /// index is positive and such a correlation exists. Pass 1 uses the correlation itself and
        /// writes only into cells still holding 999 or RMISS.
        /// </summary>
        public void ABMLUpdBlnxxx()
        {
            if (this.Tags.ABMLCorrTagList.Count == 0)
            {
                return;
            }
            bool bDelInstance = false;
            if (this.pXLP == null || this.pXLP.Ptr == IntPtr.Zero) //only creates the XLP when needed, destroys after completion
            {
                bDelInstance = true;
                this.pXLP = new XLPManager(ModelName);
            }

            PimsTableColumn col = null;
            // Index correlations read and write BLNXXX; PGUESS is used only as a fallback source
            // for RMISS inputs.
            PimsTable table = this.GetTable("BLNXXX");
            for (int n = 0; n < this.Tags.ABMLCorrTagList.Count; n++)
            {
                PimsABMLCorrelation corrTagCom = this.Tags.ABMLCorrTagList[n];
                // corrTagCom is the correlation actually evaluated in each pass, and corrTag keeps
                // the iterated one so pass 1 can return to it.
                PimsABMLCorrelation corrTag = corrTagCom; // By default BlendComp or this properties

                if (corrTag.IsIndexCorrelation
                    && !corrTag.Name.ToUpper().StartsWith("GNDXF", false, englishCulture) //Skip TGNLE correlations
                    && !corrTag.Name.ToUpper().StartsWith("GBLNVAL", false, englishCulture)) //Skip GBLNVAL correlations
                {
                    int iBml = 0;
                    iBml = pXLP.GetBMLCorrelationIndex(corrTag.Name.ToUpper());
                    XLPBMLCorrelation bml = null;
                    if (iBml >= 0)
                    {
                        bml = pXLP.MakeAddBMLCorrelationInstance(iBml);
                    }
                    if (bml == null)
                    {
                        continue;
                    }
                    // RON from blend comp is being calculated from octane property of blendstock instead of RONINT
                    // That was a problem previoulsy as well and data was removed or zero via xls or xlp calulations
                    // Fixed by going throuh corrTag by default and comp only if dependent comp correlation properties
                    // are empty
                    for (int iCorrType = 0; iCorrType < 2; iCorrType++)
                    {
                        if (iCorrType == 0)
                        {
                            bool boverride = false;
                            int nCorrTagIndex = bml.GetBMLCorrelationBlendIndex();
                            if (nCorrTagIndex > 0)
                            {
                                foreach (PimsABMLCorrelation corr in this.Tags.ABMLCorrTagList)
                                {
                                    int tmpIndex = pXLP.GetBMLCorrelationIndex(corr.Name.ToUpper());
                                    if (tmpIndex == nCorrTagIndex)
                                    {
                                        corrTagCom = corr;
                                        bml = pXLP.MakeAddBMLCorrelationInstance(nCorrTagIndex);
                                        boverride = true;
                                        break;
                                    }
                                }
                            }
                            // Without a matching blend-index correlation, pass 0 does nothing and
                            // only pass 1 runs.
                            if (!boverride)
                                continue;
                        }
                        else if (iCorrType == 1)
                        {
                            corrTagCom = corrTag;
                            // A new instance is taken for pass 1 because pass 0 may have replaced
                            // bml with the blend-index instance.
                            bml = pXLP.MakeAddBMLCorrelationInstance(iBml);
                        }
                        for (int i = 0; i < corrTagCom.nOutProps; i++)
                        {
                            if (corrTagCom.OutProps[i] != null)
                            {
                                col = table.Columns[corrTagCom.OutProps[i]];
                                if (col == null)
                                {
                                    table.AddColumn(corrTagCom.OutProps[i]);
                                }
                            }
                        }

                        foreach (PimsTableRow row in table.Rows.RowList)
                        {
                            // Rows whose first field equals Keys[23] or Keys[22] are never
                            // calculated.
                            if (row.Field[0] != Keys[23] && row.Field[0] != Keys[22]) //Gmlblmx/Nomvol
                            {
                                bool bNoOut = false;
                                double[] dTemp = new double[corrTagCom.nInProps];
                                int i = 0;
                                for (i = 0; i < corrTagCom.nInProps; i++)
                                {
                                    if (corrTagCom.InProps[i] != null)
                                    {
                                        col = table.Columns[corrTagCom.InProps[i]];
                                        if (col != null)
                                        {
                                            // An input of 999 is passed as RMISS. An RMISS input
                                            // is taken from the PGUESS cell with the same row and
                                            // column names when that cell is not RMISS; otherwise
                                            // the row is marked as having no output.
                                            if (row[col] == PimsConstants.RMISS || row[col] == 999)
                                            {
                                                dTemp[i] = PimsConstants.RMISS;
                                                if (row[col] == PimsConstants.RMISS)
                                                {
                                                    PimsTableRow prRw = PGUESS.Rows[row.Name];
                                                    PimsTableColumn prCol = PGUESS.Columns[col.Name];
                                                    if (prRw != null && prCol != null && prRw[prCol] != PimsConstants.RMISS)
                                                    {
                                                        dTemp[i] = prRw[prCol];
                                                    }
                                                    else
                                                    {
                                                        bNoOut = true;
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                dTemp[i] = row[col];
                                            }
                                        }
                                        else
                                        {
                                            bNoOut = true;
                                            break; // missing input so stop here
                                        }
                                    }
                                }
                                // A break on a missing column leaves i below nInProps, so such a
                                // row is skipped outright; only rows whose input columns all exist
                                // reach this point.
                                if (i >= corrTagCom.nInProps)
                                {
                                    if (bNoOut)
                                    {
                                        //Do not initialize output props to 15: Will overwrite other values e.g. Octanes are
                                        //being set to 15 even though XLINPUT sets RONINT,EST,MOT
                                        if (iCorrType == 0)
                                        {
                                            // In pass 0, output cells of 999 or -999 in a row
                                            // lacking an input become RMISS, which lets pass 1
                                            // write into them; in pass 1 such a row is left
                                            // unchanged.
                                            i = 0;
                                            for (i = 0; i < corrTagCom.nOutProps; i++)
                                            {
                                                if (corrTagCom.OutProps[i] != null)
                                                {
                                                    col = table.Columns[corrTagCom.OutProps[i]];
                                                    if (col != null)
                                                    {
                                                        if (Math.Abs(row[col]) == 999)
                                                        {
                                                            row[col] = PimsConstants.RMISS;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        i = 0;
                                        // Scale, Offset and coefficients are applied exactly as in
                                        // ABMLFillPguess.
                                        for (i = 0; i < corrTagCom.nInProps; i++)
                                        {
                                            if (corrTagCom.InProps[i] != null
                                                && Math.Abs(dTemp[i]) != 999
                                                && dTemp[i] != PimsConstants.RMISS)
                                            {
                                                dTemp[i] = dTemp[i] * corrTagCom.Scale[i] + corrTagCom.Offset[i];
                                            }
                                        }
                                        int iRc = bml.SetBMLInputProperties(dTemp.Length, dTemp);
                                        i = 0;
                                        for (i = 0; i < corrTagCom.nCoeffs; i++)
                                        {
                                            if (corrTagCom.Coeffs[i] != null
                                                && corrTagCom.CoeffValues[i] != PimsConstants.RMISS)
                                            {
                                                if (corrTagCom.Coeffs[i] != "MONOTONE"
                                                    && corrTagCom.Coeffs[i] != "SKIP_GEN")
                                                {
                                                    bml.SetBMLCoefficient(i, corrTagCom.CoeffValues[i]);
                                                }
                                                else if (corrTagCom.Coeffs[i] == "MONOTONE")
                                                {
                                                    bml.SetBMLMonotoneOption(corrTagCom.CoeffValues[i]);
                                                }
                                            }
                                        }
                                        iRc = bml.BMLCalculate();
                                        if (iRc == 0)
                                        {
                                            // The output array is sized from the instance's output
                                            // count, but only the first nOutProps values are used.
                                            // Each is adjusted by Gain and Bias and stored only in
                                            // a cell holding 999 or RMISS.
                                            double[] dOutput = new double[bml.GetBMLOutputPropertyCount()];
                                            dOutput = bml.GetBMLOutputPropertyValues(dOutput.Length);
                                            i = 0;
                                            for (i = 0; i < corrTagCom.nOutProps; i++)
                                            {
                                                if (corrTagCom.OutProps[i] != null)
                                                {
                                                    dOutput[i] = dOutput[i] * corrTagCom.Gain[i] + corrTagCom.Bias[i];
                                                    col = table.Columns[corrTagCom.OutProps[i]];
                                                    if (col != null)
                                                    {
                                                        if (row[col] == 999 || row[col] == PimsConstants.RMISS)
                                                        {
                                                            row[col] = dOutput[i];
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A failed calculation reports IDS_E624 for this row,
                                            // and the remaining rows are still processed.
                                            PimsMessage msg = new PimsMessage("IDS_E624", new string[] { "ABML" }, "", "", new string[] { corrTagCom.Name, row.Name });
                                            PimsSession.Singleton.PimsMessages.Add(msg);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (bDelInstance)
            {
                pXLP.DestroyXLP();
                pXLP = null;
            }
        }
        /// <summary>
        /// Derives companion columns in BLNXXX from existing ones, handling only the first column
        /// of each run sharing the same Field[0]. A one-argument property calculator with that name
        /// fills its argument column through CalcFromProp. Otherwise a quality index with that name
        /// fills its QualityName column through reverse interpolation.
        /// </summary>
        public void FillBlnxxxPrp()
        {//Fill all individual properties, fills in index to non-index quality and property to index from yield/compusrcorr
            InterpolationResult rc = InterpolationResult.ERROR_NONE;

            PimsTable table = this.GetTable("BLNXXX");
            string dotTag = "";
            // The bound is re-read each pass, so any column appended to ColumnList during the loop
            // is visited as well.
            for (int i = 0; i < table.Columns.ColumnList.Count; i++)
            {
                PimsTableColumn outCol = (PimsTableColumn)table.Columns.ColumnList[i];
                // dotTag holds the previous handled tag, so only consecutive repeats are skipped;
                // a tag that reappears after a different one is processed again.
                if (outCol.Field[0] != dotTag)
                {
                    dotTag = outCol.Field[0];
                    bool bSearch = false;
                    foreach (PimsPropertyCalculator calc in this.Tags.PropCalcTagList)
                    {
                        if (calc.Name == dotTag && calc.NArgs == 1)
                        {
                            PimsTableColumn propCol = table.AddColumn(calc.StrArgs[0]);
                            // Only rows with an entry in the source column are visited. A target
                            // cell is written when the source is not RMISS and the target is RMISS
                            // or has magnitude 1e10.
                            foreach (PimsTableRow row in outCol.SparseRowEntries)
                            {
                                if (row[outCol] != PimsConstants.RMISS)
                                {
                                    if (row[propCol] == PimsConstants.RMISS || Math.Abs(row[propCol]) == 1e10)
                                    {
                                        row[propCol] = CalcFromProp(calc.Name, row[outCol], -1, row.Name);
                                    }
                                }
                            }
                            bSearch = true;
                            break;
                        }
                    }
                    // Quality indexes are consulted only when no one-argument calculator matched
                    // the tag.
                    if (!bSearch)
                    {
                        foreach (PimsQualityIndex index in this.Tags.QualityIndexList) //Check for quality 
                        {
                            if (index.Name == dotTag)
                            {
                                PimsTableColumn qual = table.AddColumn(index.QualityName);
                                foreach (PimsTableRow row in outCol.SparseRowEntries)
                                {
                                    if (row[outCol] != PimsConstants.RMISS)
                                    {
                                        if (row[qual] == PimsConstants.RMISS || Math.Abs(row[qual]) == 1e10)
                                        {
                                            // The value from reverse interpolation is stored
                                            // before the error check, so it is kept even when an
                                            // error message is added.
                                            row[qual] = CalcFromIndex(index.QualityName, row[outCol], 1, out rc);
                                            if (rc != InterpolationResult.ERROR_NONE)
                                            {
                                                CalcFromIndexMessage(index.QualityName, row[outCol], row.Name, rc);
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
