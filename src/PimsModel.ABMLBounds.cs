using Belnelia.SupplyChain.PIMS.ManagedXLP;
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public partial class PimsModel : PimsGlobalObject
    {
        /// <summary>
        /// Fills empty lower (row Keys[23]) and upper (row Keys[22]) bounds in the BLNXXX table for
        /// the properties each blend correlation reads and writes. A cell counts as empty when it
        /// holds 1E+30 or 999, and a filled cell is never overwritten, so values entered by the
        /// planner always win over anything derived here.
        /// </summary>
        public void ABMLFillMinMax()
        {
            if (Tags.ABMLCorrTagList.Count == 0)
            {
                return;
            }
            bool flag = false;
            // When no XLP instance is live, one is created just for this call and destroyed at the
            // end. An instance that already existed is left alive, and the flag records which of
            // the two cases applies.
            if (pXLP == null || pXLP.Ptr == IntPtr.Zero)
            {
                flag = true;
                pXLP = new XLPManager(ModelName);
            }
            PimsTable xXXTable = GetTable("BLNXXX");
            // AddRow is used rather than a lookup, so both bound rows exist afterwards even if the
            // table did not have them before.
            PimsTableRow pimsTableRow = xXXTable.AddRow(Keys[23]);
            PimsTableRow pimsTableRow2 = xXXTable.AddRow(Keys[22]);
            PimsTableColumn pimsTableColumn = null;
            PimsTableColumn pimsTableColumn2 = null;
            double num = 0.0;
            // 1E+10 is the start value for the minimum search, so any real table entry below it
            // replaces it. Its negative is the start value for the maximum search.
            double num2 = 10000000000.0;
            int order = 0;
            int num3 = 1000;
            // Finds the lowest positive Order and the highest Order. Correlations are then
            // processed in ascending Order, so outputs bounded by an earlier correlation already
            // hold values when a later correlation reads them as inputs. Order 0 is never visited
            // unless every Order is 0 or above 1000.
            foreach (PimsABMLCorrelation abmlCorrTag in Tags.ABMLCorrTagList)
            {
                if (abmlCorrTag.Order > order)
                {
                    order = abmlCorrTag.Order;
                }
                if (abmlCorrTag.Order > 0 && abmlCorrTag.Order < num3)
                {
                    num3 = abmlCorrTag.Order;
                }
            }
            int num4 = num3;
            // Each pass handles every correlation whose Order equals num4. Orders that no
            // correlation uses just produce a pass that does nothing.
            while (num4 <= order)
            {
                foreach (PimsABMLCorrelation abmlCorrTag2 in Tags.ABMLCorrTagList)
                {
                    if (abmlCorrTag2.Order != num4)
                    {
                        continue;
                    }
                    string text = abmlCorrTag2.Name.ToUpper();
                    // These four correlation names are skipped entirely and get no bounds here.
                    if (!(text == "EPA") && !(text == "CARB") && !(text == "CARB3") && !(text == "CARB3M"))
                    {
                        int bMLCorrelationIndex = pXLP.GetBMLCorrelationIndex(text);
                        XLPBMLCorrelation xLPBMLCorrelation = null;
                        // A negative index means the XLP library does not know this correlation.
                        // xLPBMLCorrelation stays null in that case, and the output property type
                        // then falls back to 20.
                        if (bMLCorrelationIndex >= 0)
                        {
                            xLPBMLCorrelation = pXLP.MakeAddBMLCorrelationInstance(bMLCorrelationIndex);
                        }
                        // Only correlations at the lowest Order have their input bounds taken from
                        // the data. Inputs of later correlations are expected to be outputs that
                        // earlier passes have already bounded.
                        if (num4 == num3)
                        {
                            for (int i = 0; i < abmlCorrTag2.nInProps; i++)
                            {
                                if (abmlCorrTag2.InProps[i] == null)
                                {
                                    continue;
                                }
                                pimsTableColumn = xXXTable.AddColumn(abmlCorrTag2.InProps[i]);
                                // An empty lower bound becomes the smallest real value found in
                                // that column across all rows. If the column has no real values,
                                // the bound stays empty.
                                if (pimsTableRow[pimsTableColumn] == 1E+30 || pimsTableRow[pimsTableColumn] == 999.0)
                                {
                                    num = num2;
                                    IEnumerator sparseRowEntries = pimsTableColumn.SparseRowEntries.GetEnumerator();
                                    while (sparseRowEntries.MoveNext())
                                    {
                                        PimsTableRow current = (PimsTableRow)sparseRowEntries.Current;
                                        if (current[pimsTableColumn] != 1E+30 && current[pimsTableColumn] != 999.0 && num > current[pimsTableColumn])
                                        {
                                            num = current[pimsTableColumn];
                                        }
                                    }
                                    if (num < num2)
                                    {
                                        pimsTableRow[pimsTableColumn] = num;
                                    }
                                }
                                // An empty upper bound becomes the largest real value found in the
                                // column, which mirrors the lower-bound search above.
                                if (pimsTableRow2[pimsTableColumn] == 1E+30 || pimsTableRow2[pimsTableColumn] == 999.0)
                                {
                                    num = 0.0 - num2;
                                    IEnumerator sparseRowEntries = pimsTableColumn.SparseRowEntries.GetEnumerator();
                                    while (sparseRowEntries.MoveNext())
                                    {
                                        PimsTableRow current2 = (PimsTableRow)sparseRowEntries.Current;
                                        if (current2[pimsTableColumn] != 1E+30 && current2[pimsTableColumn] != 999.0 && num < current2[pimsTableColumn])
                                        {
                                            num = current2[pimsTableColumn];
                                        }
                                    }
                                    if (num > 0.0 - num2)
                                    {
                                        pimsTableRow2[pimsTableColumn] = num;
                                    }
                                }
                                // For D86FROMPERCENTOFF, a range that is inverted or has zero
                                // width is replaced by the full span 0 to 100. Example: min 40 and
                                // max 40 becomes min 0 and max 100.
                                if (text == "D86FROMPERCENTOFF" && pimsTableRow2[pimsTableColumn] <= pimsTableRow[pimsTableColumn])
                                {
                                    pimsTableRow[pimsTableColumn] = 0.0;
                                    pimsTableRow2[pimsTableColumn] = 100.0;
                                }
                            }
                        }
                        // For CARBOB, output i takes its bounds from the data range of input i,
                        // which assumes the inputs and outputs are listed in matching positions.
                        // Values of exactly -1E+10 are left out of the minimum and values of
                        // exactly 1E+10 are left out of the maximum.
                        if (text == "CARBOB")
                        {
                            for (int i = 0; i < abmlCorrTag2.nOutProps; i++)
                            {
                                if (abmlCorrTag2.OutProps[i] == null || abmlCorrTag2.InProps[i] == null)
                                {
                                    continue;
                                }
                                pimsTableColumn2 = xXXTable.AddColumn(abmlCorrTag2.OutProps[i]);
                                pimsTableColumn = xXXTable.Columns[abmlCorrTag2.InProps[i]];
                                if (pimsTableColumn != null && pimsTableColumn2 != null)
                                {
                                    double num5 = 1E+30;
                                    double num6 = -1E+30;
                                    IEnumerator sparseRowEntries = pimsTableColumn.SparseRowEntries.GetEnumerator();
                                    while (sparseRowEntries.MoveNext())
                                    {
                                        PimsTableRow current3 = (PimsTableRow)sparseRowEntries.Current;
                                        if (current3[pimsTableColumn] != 1E+30 && current3[pimsTableColumn] != 999.0)
                                        {
                                            if (current3[pimsTableColumn] < num5 && current3[pimsTableColumn] != -1E+10)
                                            {
                                                num5 = current3[pimsTableColumn];
                                            }
                                            if (current3[pimsTableColumn] > num6 && current3[pimsTableColumn] != 10000000000.0)
                                            {
                                                num6 = current3[pimsTableColumn];
                                            }
                                        }
                                    }
                                    // The data minimum is copied only when a real value was found
                                    // and the target bound is still empty.
                                    if (Math.Abs(num5) != 1E+30 && Math.Abs(num5) != 999.0 && (pimsTableRow[pimsTableColumn2] == 1E+30 || pimsTableRow[pimsTableColumn2] == 999.0))
                                    {
                                        pimsTableRow[pimsTableColumn2] = num5;
                                    }
                                    if (Math.Abs(num6) != 1E+30 && Math.Abs(num6) != 999.0 && (pimsTableRow2[pimsTableColumn2] == 1E+30 || pimsTableRow2[pimsTableColumn2] == 999.0))
                                    {
                                        pimsTableRow2[pimsTableColumn2] = num6;
                                    }
                                }
                            }
                        }
                        else if (text == "CARBOB2" || text == "CARBOB3" || text == "RBOB")
                        {
                            // CARBOB2, CARBOB3 and RBOB use a fixed layout. Outputs 0 to 4 map to
                            // inputs 0 to 4. Output 5 gets the default range 0 to 40. Output 6
                            // reuses the range of input 5. CARBOB2 and CARBOB3 then add output 7
                            // with range 0 to 40. The next output takes the range of input 6. This
                            // layout relies on OutProps holding at least 8 entries and InProps at
                            // least 7.
                            int num7 = 0;
                            for (num7 = 0; num7 < 5; num7++)
                            {
                                if (abmlCorrTag2.OutProps[num7] == null)
                                {
                                    continue;
                                }
                                pimsTableColumn2 = xXXTable.AddColumn(abmlCorrTag2.OutProps[num7]);
                                pimsTableColumn = xXXTable.Columns[abmlCorrTag2.InProps[num7]];
                                if (pimsTableColumn2 != null && pimsTableColumn != null)
                                {
                                    double num8 = 1E+30;
                                    double num9 = -1E+30;
                                    IEnumerator sparseRowEntries = pimsTableColumn.SparseRowEntries.GetEnumerator();
                                    while (sparseRowEntries.MoveNext())
                                    {
                                        PimsTableRow current4 = (PimsTableRow)sparseRowEntries.Current;
                                        if (current4[pimsTableColumn] != 1E+30 && current4[pimsTableColumn] != 999.0)
                                        {
                                            if (current4[pimsTableColumn] < num8 && current4[pimsTableColumn] != -1E+10)
                                            {
                                                num8 = current4[pimsTableColumn];
                                            }
                                            if (current4[pimsTableColumn] > num9 && current4[pimsTableColumn] != 10000000000.0)
                                            {
                                                num9 = current4[pimsTableColumn];
                                            }
                                        }
                                    }
                                    if (Math.Abs(num8) != 1E+30 && Math.Abs(num8) != 999.0 && (pimsTableRow[pimsTableColumn2] == 1E+30 || pimsTableRow[pimsTableColumn2] == 999.0))
                                    {
                                        pimsTableRow[pimsTableColumn2] = num8;
                                    }
                                    if (Math.Abs(num9) != 1E+30 && Math.Abs(num9) != 999.0 && (pimsTableRow2[pimsTableColumn2] == 1E+30 || pimsTableRow2[pimsTableColumn2] == 999.0))
                                    {
                                        pimsTableRow2[pimsTableColumn2] = num9;
                                    }
                                }
                            }
                            // After the loop, num7 is 5. num10 keeps the input index (5) that is
                            // shared by the next range-copied output.
                            int num10 = num7;
                            pimsTableColumn2 = xXXTable.AddColumn(abmlCorrTag2.OutProps[num7]);
                            if (pimsTableColumn2 != null)
                            {
                                if (pimsTableRow[pimsTableColumn2] == 1E+30 || pimsTableRow[pimsTableColumn2] == 999.0)
                                {
                                    pimsTableRow[pimsTableColumn2] = 0.0;
                                }
                                if (pimsTableRow2[pimsTableColumn2] == 1E+30 || pimsTableRow2[pimsTableColumn2] == 999.0)
                                {
                                    pimsTableRow2[pimsTableColumn2] = 40.0;
                                }
                            }
                            // The output after the 0 to 40 slot reuses input num10, which is still
                            // 5, so two outputs share one input position.
                            num7++;
                            pimsTableColumn2 = xXXTable.AddColumn(abmlCorrTag2.OutProps[num7]);
                            pimsTableColumn = xXXTable.Columns[abmlCorrTag2.InProps[num10]];
                            if (pimsTableColumn2 != null && pimsTableColumn != null)
                            {
                                double num11 = 1E+30;
                                double num12 = -1E+30;
                                IEnumerator sparseRowEntries = pimsTableColumn.SparseRowEntries.GetEnumerator();
                                while (sparseRowEntries.MoveNext())
                                {
                                    PimsTableRow current5 = (PimsTableRow)sparseRowEntries.Current;
                                    if (current5[pimsTableColumn] != 1E+30 && current5[pimsTableColumn] != 999.0)
                                    {
                                        if (current5[pimsTableColumn] < num11 && current5[pimsTableColumn] != -1E+10)
                                        {
                                            num11 = current5[pimsTableColumn];
                                        }
                                        if (current5[pimsTableColumn] > num12 && current5[pimsTableColumn] != 10000000000.0)
                                        {
                                            num12 = current5[pimsTableColumn];
                                        }
                                    }
                                }
                                if (Math.Abs(num11) != 1E+30 && Math.Abs(num11) != 999.0 && (pimsTableRow[pimsTableColumn2] == 1E+30 || pimsTableRow[pimsTableColumn2] == 999.0))
                                {
                                    pimsTableRow[pimsTableColumn2] = num11;
                                }
                                if (Math.Abs(num12) != 1E+30 && Math.Abs(num12) != 999.0 && (pimsTableRow2[pimsTableColumn2] == 1E+30 || pimsTableRow2[pimsTableColumn2] == 999.0))
                                {
                                    pimsTableRow2[pimsTableColumn2] = num12;
                                }
                            }
                            num7++;
                            if (text == "CARBOB2" || text == "CARBOB3")
                            {
                                pimsTableColumn2 = xXXTable.AddColumn(abmlCorrTag2.OutProps[num7]);
                                if (pimsTableColumn2 != null)
                                {
                                    if (pimsTableRow[pimsTableColumn2] == 1E+30 || pimsTableRow[pimsTableColumn2] == 999.0)
                                    {
                                        pimsTableRow[pimsTableColumn2] = 0.0;
                                    }
                                    if (pimsTableRow2[pimsTableColumn2] == 1E+30 || pimsTableRow2[pimsTableColumn2] == 999.0)
                                    {
                                        pimsTableRow2[pimsTableColumn2] = 40.0;
                                    }
                                }
                                num7++;
                            }
                            // The final output maps to input num10 + 1, which is 6, whichever of
                            // the three names is being processed.
                            num10++;
                            pimsTableColumn2 = xXXTable.AddColumn(abmlCorrTag2.OutProps[num7]);
                            pimsTableColumn = xXXTable.Columns[abmlCorrTag2.InProps[num10]];
                            if (pimsTableColumn2 != null && pimsTableColumn != null)
                            {
                                double num13 = 1E+30;
                                double num14 = -1E+30;
                                IEnumerator sparseRowEntries = pimsTableColumn.SparseRowEntries.GetEnumerator();
                                while (sparseRowEntries.MoveNext())
                                {
                                    PimsTableRow current6 = (PimsTableRow)sparseRowEntries.Current;
                                    if (current6[pimsTableColumn] != 1E+30 && current6[pimsTableColumn] != 999.0)
                                    {
                                        if (current6[pimsTableColumn] < num13 && current6[pimsTableColumn] != -1E+10)
                                        {
                                            num13 = current6[pimsTableColumn];
                                        }
                                        if (current6[pimsTableColumn] > num14 && current6[pimsTableColumn] != 10000000000.0)
                                        {
                                            num14 = current6[pimsTableColumn];
                                        }
                                    }
                                }
                                if (Math.Abs(num13) != 1E+30 && Math.Abs(num13) != 999.0 && (pimsTableRow[pimsTableColumn2] == 1E+30 || pimsTableRow[pimsTableColumn2] == 999.0))
                                {
                                    pimsTableRow[pimsTableColumn2] = num13;
                                }
                                if (Math.Abs(num14) != 1E+30 && Math.Abs(num14) != 999.0 && (pimsTableRow2[pimsTableColumn2] == 1E+30 || pimsTableRow2[pimsTableColumn2] == 999.0))
                                {
                                    pimsTableRow2[pimsTableColumn2] = num14;
                                }
                            }
                            // Only the exact name CARBOB2 is matched here, case-sensitively,
                            // unlike the upper-cased text used elsewhere. The last nSlacks inputs
                            // are slack properties, and each gets lower bound 0 plus a fixed upper
                            // bound chosen by its position among the slacks. Slack positions from
                            // 7 onward get no upper bound at all.
                            if (abmlCorrTag2.Name == "CARBOB2" && abmlCorrTag2.nSlacks > 0)
                            {
                                int num15 = 0;
                                int num16 = abmlCorrTag2.nInProps - abmlCorrTag2.nSlacks;
                                while (num16 < abmlCorrTag2.nInProps)
                                {
                                    if (abmlCorrTag2.InProps[num16] != null)
                                    {
                                        pimsTableColumn2 = xXXTable.AddColumn(abmlCorrTag2.InProps[num16]);
                                        if (pimsTableColumn2 != null)
                                        {
                                            if (pimsTableRow[pimsTableColumn2] == 1E+30 || pimsTableRow[pimsTableColumn2] == 999.0)
                                            {
                                                pimsTableRow[pimsTableColumn2] = 0.0;
                                            }
                                            if (pimsTableRow2[pimsTableColumn2] == 1E+30 || pimsTableRow2[pimsTableColumn2] == 999.0)
                                            {
                                                switch (num15)
                                                {
                                                    case 0:
                                                        pimsTableRow2[pimsTableColumn2] = 100.0;
                                                        break;
                                                    case 1:
                                                        pimsTableRow2[pimsTableColumn2] = 220.0;
                                                        break;
                                                    case 2:
                                                        pimsTableRow2[pimsTableColumn2] = 330.0;
                                                        break;
                                                    case 3:
                                                        pimsTableRow2[pimsTableColumn2] = 50.0;
                                                        break;
                                                    case 4:
                                                        pimsTableRow2[pimsTableColumn2] = 10.0;
                                                        break;
                                                    case 5:
                                                        pimsTableRow2[pimsTableColumn2] = 10.0;
                                                        break;
                                                    case 6:
                                                        pimsTableRow2[pimsTableColumn2] = 100.0;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                    num15++;
                                    // The checked block makes the increment throw on overflow. It
                                    // has no other effect on the loop.
                                    checked
                                    {
                                        num16++;
                                        continue;
                                    }
                                }
                            }
                        }
                        else if (text == "DON" || text == "DRIVEABILITYINDEX" || text == "D86ONE90BLEND" || text == "D86FROMPERCENTOFF" || text == "RVP" || text.StartsWith("GNDXR", false, englishCulture))
                        {
                            // The named calculated correlations derive output bounds by evaluating
                            // the correlation itself at the input bounds. First, every input that
                            // has no BLNXXX column is counted and reported in one message.
                            int num17 = 0;
                            for (int i = 0; i < abmlCorrTag2.nInProps; i++)
                            {
                                if (abmlCorrTag2.InProps[i] != null)
                                {
                                    pimsTableColumn = xXXTable.Columns[abmlCorrTag2.InProps[i]];
                                    if (pimsTableColumn == null)
                                    {
                                        num17++;
                                    }
                                }
                            }
                            if (num17 > 0)
                            {
                                string text2 = "";
                                for (int i = 0; i < abmlCorrTag2.nInProps; i++)
                                {
                                    if (abmlCorrTag2.InProps[i] != null)
                                    {
                                        pimsTableColumn = xXXTable.Columns[abmlCorrTag2.InProps[i]];
                                        if (pimsTableColumn == null)
                                        {
                                            text2 = text2 + abmlCorrTag2.InProps[i] + " ";
                                        }
                                    }
                                }
                                PimsMessage value = new PimsMessage("IDS_E632", new string[3] { "ABML", "BLNPROP", "ASSAY" }, "", "", new string[3] { abmlCorrTag2.Name, num17.ToString(), text2 });
                                PimsSession.Singleton.PimsMessages.Add(value);
                            }
                            // Pass 0 evaluates the correlation at the input lower bounds and
                            // writes output lower bounds. Pass 1 does the same with the upper
                            // bounds.
                            for (int j = 0; j < 2; j++)
                            {
                                PimsTableRow pimsTableRow3 = null;
                                if (j == 0)
                                {
                                    pimsTableRow3 = pimsTableRow;
                                }
                                else if (j == 1)
                                {
                                    pimsTableRow3 = pimsTableRow2;
                                }
                                bool flag2 = false;
                                double[] array = new double[abmlCorrTag2.nInProps];
                                for (int i = 0; i < abmlCorrTag2.nInProps; i++)
                                {
                                    if (abmlCorrTag2.InProps[i] == null)
                                    {
                                        continue;
                                    }
                                    pimsTableColumn = xXXTable.Columns[abmlCorrTag2.InProps[i]];
                                    if (pimsTableColumn != null)
                                    {
                                        // An input holding 999 is passed on as 1E+30. Only an
                                        // input holding a true 1E+30 makes the evaluation
                                        // impossible, and then the outputs fall back to the
                                        // defaults for their property type.
                                        if (pimsTableRow3[pimsTableColumn] == 999.0 || pimsTableRow3[pimsTableColumn] == 1E+30)
                                        {
                                            array[i] = 1E+30;
                                            if (pimsTableRow3[pimsTableColumn] == 1E+30)
                                            {
                                                flag2 = true;
                                            }
                                        }
                                        else
                                        {
                                            array[i] = pimsTableRow3[pimsTableColumn];
                                        }
                                    }
                                }
                                if (flag2)
                                {
                                    // When the evaluation is impossible, only the bound for the
                                    // current pass is filled. Pass 0 writes minimums and pass 1
                                    // writes maximums.
                                    for (int k = 0; k < abmlCorrTag2.nOutProps; k++)
                                    {
                                        if (abmlCorrTag2.OutProps[k] != null)
                                        {
                                            pimsTableColumn2 = xXXTable.Columns[abmlCorrTag2.OutProps[k]];
                                            if (pimsTableColumn2 != null)
                                            {
                                                int num18 = 20;
                                                if (abmlCorrTag2.nCorrUser == 0 && xLPBMLCorrelation != null)
                                                {
                                                    num18 = xLPBMLCorrelation.GetBMLOutputPropertyType(k);
                                                }
                                                if (j == 0 && (pimsTableRow[pimsTableColumn2] == 1E+30 || pimsTableRow[pimsTableColumn2] == 999.0))
                                                {
                                                    pimsTableRow[pimsTableColumn2] = GetABMLPropMin(num18);
                                                }
                                                if (j == 1 && (pimsTableRow2[pimsTableColumn2] == 1E+30 || pimsTableRow2[pimsTableColumn2] == 999.0))
                                                {
                                                    pimsTableRow2[pimsTableColumn2] = GetABMLPropMax(num18);
                                                }
                                            }
                                        }
                                    }
                                    continue;
                                }
                                // Inputs are converted with value * Scale + Offset before
                                // evaluation. Example: 5 with scale 2 and offset 1 gives 11.
                                // Inputs marked as empty are passed through unchanged.
                                for (int i = 0; i < abmlCorrTag2.nInProps; i++)
                                {
                                    if (abmlCorrTag2.InProps[i] != null && Math.Abs(array[i]) != 999.0 && array[i] != 1E+30)
                                    {
                                        array[i] = array[i] * abmlCorrTag2.Scale[i] + abmlCorrTag2.Offset[i];
                                    }
                                }
                                int num19 = 0;
                                double[] array2 = new double[abmlCorrTag2.nOutProps];
                                // GNDXR correlations that XLP does not know are evaluated locally.
                                // Mode 1 evaluates the user expression. Mode 2 converts through
                                // the matching quality index, in either direction depending on
                                // whether the input is the quality name or the index name.
                                if (xLPBMLCorrelation == null && text.StartsWith("GNDXR", false, englishCulture))
                                {
                                    if (abmlCorrTag2.nCorrUser == 1 && abmlCorrTag2.nOutProps == 1)
                                    {
                                        ArrayList arrayList = new ArrayList();
                                        for (int l = 0; l < abmlCorrTag2.nInProps; l++)
                                        {
                                            arrayList.Add(array[l]);
                                        }
                                        array2[0] = GetPropCalcResult(abmlCorrTag2.OutProps[0], abmlCorrTag2.PCExpression, arrayList);
                                    }
                                    else if (abmlCorrTag2.nCorrUser == 2 && abmlCorrTag2.nOutProps == 1)
                                    {
                                        InterpolationResult result;
                                        foreach (PimsQualityIndex qualityIndex in Tags.QualityIndexList)
                                        {
                                            if (qualityIndex.QualityName == abmlCorrTag2.InProps[0])
                                            {
                                                array2[0] = CalcFromIndex(qualityIndex.Name, array[0], 0, out result);
                                                if (result != InterpolationResult.EInterpolationResultOK)
                                                {
                                                    CalcFromIndexMessage(qualityIndex.Name, array[0], pimsTableRow3.Name, result);
                                                }
                                                break;
                                            }
                                            if (qualityIndex.Name == abmlCorrTag2.InProps[0])
                                            {
                                                array2[0] = CalcFromIndex(qualityIndex.QualityName, array[0], 1, out result);
                                                if (result != InterpolationResult.EInterpolationResultOK)
                                                {
                                                    CalcFromIndexMessage(qualityIndex.QualityName, array[0], pimsTableRow3.Name, result);
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    // The local path always reports success. An output that was
                                    // not computed therefore stays 0 and is written as the bound.
                                    num19 = 0;
                                }
                                else
                                {
                                    // This branch dereferences xLPBMLCorrelation, so it assumes
                                    // any correlation that does not start with GNDXR was found in
                                    // XLP.
                                    num19 = xLPBMLCorrelation.SetBMLInputProperties(array.Length, array);
                                    for (int l = 0; l < abmlCorrTag2.nCoeffs; l++)
                                    {
                                        if (abmlCorrTag2.Coeffs[l] != null && abmlCorrTag2.CoeffValues[l] != 1E+30)
                                        {
                                            // MONOTONE sets an option instead of a coefficient,
                                            // SKIP_GEN is ignored, and a coefficient value of
                                            // 1E+30 is treated as unset.
                                            if (abmlCorrTag2.Coeffs[l] != "MONOTONE" && abmlCorrTag2.Coeffs[l] != "SKIP_GEN")
                                            {
                                                xLPBMLCorrelation.SetBMLCoefficient(l, abmlCorrTag2.CoeffValues[l]);
                                            }
                                            else if (abmlCorrTag2.Coeffs[l] == "MONOTONE")
                                            {
                                                xLPBMLCorrelation.SetBMLMonotoneOption(abmlCorrTag2.CoeffValues[l]);
                                            }
                                        }
                                    }
                                    // The status from BMLCalculate replaces the status from
                                    // setting the inputs. On a nonzero status, a message is
                                    // reported and this pass writes nothing.
                                    num19 = xLPBMLCorrelation.BMLCalculate();
                                    if (num19 == 0)
                                    {
                                        array2 = xLPBMLCorrelation.GetBMLOutputPropertyValues(array2.Length);
                                    }
                                    else
                                    {
                                        PimsMessage value2 = new PimsMessage("IDS_E624", new string[1] { "ABML" }, "", "", new string[2] { abmlCorrTag2.Name, pimsTableRow3.Name });
                                        PimsSession.Singleton.PimsMessages.Add(value2);
                                    }
                                }
                                if (num19 != 0)
                                {
                                    continue;
                                }
                                for (int m = 0; m < abmlCorrTag2.nOutProps; m++)
                                {
                                    if (abmlCorrTag2.OutProps[m] != null)
                                    {
                                        // Outputs are converted with value * Gain + Bias. Results
                                        // with a magnitude below 1E-4 are snapped to exactly 0 so
                                        // that rounding noise does not end up as a bound.
                                        array2[m] = array2[m] * abmlCorrTag2.Gain[m] + abmlCorrTag2.Bias[m];
                                        if (Math.Abs(array2[m]) < 0.0001)
                                        {
                                            array2[m] = 0.0;
                                        }
                                        pimsTableColumn2 = xXXTable.Columns[abmlCorrTag2.OutProps[m]];
                                        if (pimsTableColumn2 != null && array2[m] != 1E+30 && (pimsTableRow3[pimsTableColumn2] == 999.0 || pimsTableRow3[pimsTableColumn2] == 1E+30))
                                        {
                                            pimsTableRow3[pimsTableColumn2] = array2[m];
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any other correlation only gets default ranges by output property
                            // type, using type 20 when no XLP type is available.
                            for (int m = 0; m < abmlCorrTag2.nOutProps; m++)
                            {
                                if (abmlCorrTag2.OutProps[m] == null)
                                {
                                    continue;
                                }
                                pimsTableColumn2 = xXXTable.Columns[abmlCorrTag2.OutProps[m]];
                                if (pimsTableColumn2 != null)
                                {
                                    int num20 = 20;
                                    if (abmlCorrTag2.nCorrUser == 0 && xLPBMLCorrelation != null)
                                    {
                                        num20 = xLPBMLCorrelation.GetBMLOutputPropertyType(m);
                                    }
                                    if (pimsTableRow[pimsTableColumn2] == 1E+30 || pimsTableRow[pimsTableColumn2] == 999.0)
                                    {
                                        pimsTableRow[pimsTableColumn2] = GetABMLPropMin(num20);
                                    }
                                    if (pimsTableRow2[pimsTableColumn2] == 1E+30 || pimsTableRow2[pimsTableColumn2] == 999.0)
                                    {
                                        pimsTableRow2[pimsTableColumn2] = GetABMLPropMax(num20);
                                    }
                                }
                            }
                        }
                        // Outputs of non-index correlations are added as columns and given
                        // defaults. Defaults are applied only when the type comes from XLP,
                        // meaning nCorrUser is 0 and the correlation was found.
                        if (!abmlCorrTag2.IsIndexCorrelation)
                        {
                            for (int m = 0; m < abmlCorrTag2.nOutProps; m++)
                            {
                                if (abmlCorrTag2.OutProps[m] != null)
                                {
                                    pimsTableColumn2 = xXXTable.AddColumn(abmlCorrTag2.OutProps[m]);
                                    int iCnt = 20;
                                    if (abmlCorrTag2.nCorrUser == 0 && xLPBMLCorrelation != null)
                                    {
                                        iCnt = xLPBMLCorrelation.GetBMLOutputPropertyType(m);
                                        if (pimsTableRow[pimsTableColumn2] == 1E+30 || pimsTableRow[pimsTableColumn2] == 999.0)
                                        {
                                            pimsTableRow[pimsTableColumn2] = GetABMLPropMin(iCnt);
                                        }
                                        if (pimsTableRow2[pimsTableColumn2] == 1E+30 || pimsTableRow2[pimsTableColumn2] == 999.0)
                                        {
                                            pimsTableRow2[pimsTableColumn2] = GetABMLPropMax(iCnt);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                checked
                {
                    num4++;
                }
            }
            // Only an XLP instance created at the top of this method is destroyed here.
            if (flag)
            {
                pXLP.DestroyXLP();
                pXLP = null;
            }
        }

        /// <summary>
        /// For CARBOB, POOLPROP rows whose name, from its second character through the fourth,
        /// equals the last input property have their QMIN raised from -1E+30 to 4 and their QMAX
        /// capped at 10. Each change is reported with the old and new values.
        /// </summary>
        public void ABMLAdjustMinMax()
        {
            if (Tags.ABMLCorrTagList.Count == 0)
            {
                return;
            }
            // pOOLPROPTable is dereferenced before its null check, so the check only has an effect
            // on the two columns.
            PimsTable pOOLPROPTable = GetTable("POOLPROP");
            PimsTableColumn pimsTableColumn = pOOLPROPTable.Columns["QMIN"];
            PimsTableColumn pimsTableColumn2 = pOOLPROPTable.Columns["QMAX"];
            if (pOOLPROPTable == null || pimsTableColumn == null || pimsTableColumn2 == null)
            {
                return;
            }
            foreach (PimsABMLCorrelation abmlCorrTag in Tags.ABMLCorrTagList)
            {
                string text = abmlCorrTag.Name.ToUpper();
                if (!(text == "CARBOB") || abmlCorrTag.InProps[abmlCorrTag.nInProps - 1] == null)
                {
                    continue;
                }
                string text2 = abmlCorrTag.InProps[abmlCorrTag.nInProps - 1];
                checked
                {
                    IEnumerator enumerator = pOOLPROPTable.Rows.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        PimsTableRow pimsTableRow = (PimsTableRow)enumerator.Current;
                        // Substring(1, 3) throws for row names shorter than 4 characters. The
                        // checked block covers overflow only and does not guard against this.
                        if (pimsTableRow.Name.Substring(1, 3) != text2)
                        {
                            continue;
                        }
                        if (pimsTableRow[pimsTableColumn] == -1E+30)
                        {
                            string text3 = pimsTableRow[pimsTableColumn].ToString();
                            pimsTableRow[pimsTableColumn] = 4.0;
                            string text4 = pimsTableRow[pimsTableColumn].ToString();
                            PimsMessage value = new PimsMessage("IDS_W638", new string[1] { "ABML" }, "", "", new string[5] { "MIN", text2, text3, text4, abmlCorrTag.Name });
                            PimsSession.Singleton.PimsMessages.Add(value);
                        }
                        if (pimsTableRow[pimsTableColumn2] > 10.0)
                        {
                            string text5 = pimsTableRow[pimsTableColumn2].ToString();
                            pimsTableRow[pimsTableColumn2] = 10.0;
                            string text6 = pimsTableRow[pimsTableColumn2].ToString();
                            PimsMessage value2 = new PimsMessage("IDS_W638", new string[1] { "ABML" }, "", "", new string[5] { "MAX", text2, text5, text6, abmlCorrTag.Name });
                            PimsSession.Singleton.PimsMessages.Add(value2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the default lower bound for an output property type code. Type 19, and any code
        /// not listed, including the fallback type 20, gives -1E+10, which is effectively
        /// unbounded.
        /// </summary>
        public double GetABMLPropMin(int iCnt)
        {
            double result = -10000000000.0;
            switch (iCnt)
            {
                case 0:
                    result = 10.0;
                    break;
                case 1:
                    result = 50.0;
                    break;
                case 2:
                    result = 0.1;
                    break;
                case 3:
                    result = -100.0;
                    break;
                case 4:
                    result = 1.0;
                    break;
                case 5:
                    result = 0.3;
                    break;
                case 6:
                    result = 30.0;
                    break;
                case 7:
                    result = 0.0;
                    break;
                case 8:
                    result = 50.0;
                    break;
                case 9:
                    result = -50.0;
                    break;
                case 10:
                    result = 65.0;
                    break;
                case 11:
                    result = 70.0;
                    break;
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    result = 0.0;
                    break;
                case 17:
                    result = 500.0;
                    break;
                case 18:
                    result = 0.0;
                    break;
                case 19:
                    result = -10000000000.0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns the default upper bound for an output property type code, paired with
        /// GetABMLPropMin. Type 19, and any code not listed, gives 1E+10.
        /// </summary>
        public double GetABMLPropMax(int iCnt)
        {
            double result = 10000000000.0;
            switch (iCnt)
            {
                case 0:
                    result = 600.0;
                    break;
                case 1:
                    result = 700.0;
                    break;
                case 2:
                    result = 20.0;
                    break;
                case 3:
                    result = 100.0;
                    break;
                case 4:
                    result = 10000.0;
                    break;
                case 5:
                    result = 1.3;
                    break;
                case 6:
                    result = 70.0;
                    break;
                case 7:
                    result = 20.0;
                    break;
                case 8:
                    result = 200.0;
                    break;
                case 9:
                    result = 50.0;
                    break;
                case 10:
                    result = 135.0;
                    break;
                case 11:
                    result = 170.0;
                    break;
                case 12:
                    result = 19.0;
                    break;
                case 13:
                    result = 16.0;
                    break;
                case 14:
                    result = 35.0;
                    break;
                case 15:
                    result = 40000.0;
                    break;
                case 16:
                    result = 100.0;
                    break;
                case 17:
                    result = 2000.0;
                    break;
                case 18:
                    result = 100.0;
                    break;
                case 19:
                    result = 10000000000.0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Evaluates a user property expression from its arguments. Each element must unbox to
        /// double, because Array.SetValue on a double[] throws for other types such as a boxed int.
        /// </summary>
        public double GetPropCalcResult(string propName, string propExpression, ArrayList dArgs)
        {
            double[] array = new double[dArgs.Count];
            checked
            {
                for (int i = 0; i < dArgs.Count; i++)
                {
                    array.SetValue(RuntimeHelpers.GetObjectValue(dArgs[i]), i);
                }
                double rValue = 0.0;
                // A failed evaluation leaves rValue at 0, because the return status is not
                // checked.
                pLib.GetPropertyValue(propName, propExpression, array, ref rValue);
                return rValue;
            }
        }

        /// <summary>
        /// Derives the start and end range for each property calculation whose StartRange is still
        /// unset (1E+30). The range comes from the argument ranges, or from BLNXXX data when there
        /// is a single argument, and is then widened to cover the N and X spec rows in BLNSPEC.
        /// Warnings are issued only when doMsg is true.
        /// </summary>
        public void SetPropCalcRanges(bool doMsg)
        {
            if (Tags.PropCalcTagList.Count == 0)
            {
                return;
            }
            double num = 0.0;
            double num2 = 0.0;
            double num3 = 0.0;
            double num4 = 0.0;
            double num5 = 0.0;
            double num6 = 0.0;
            bool flag = true;
            ArrayList arrayList = new ArrayList();
            ArrayList arrayList2 = new ArrayList();
            PimsTable bLNXXXTable = GetTable("BLNXXX");
            foreach (PimsPropertyCalculator propCalcTag in Tags.PropCalcTagList)
            {
                // Calculations that already have a range are skipped, so calling this method again
                // does not move ranges that are already set.
                if (propCalcTag.StartRange != 1E+30)
                {
                    continue;
                }
                flag = true;
                num = 1E+30;
                num2 = 1E+30;
                num3 = 1E+30;
                num4 = 1E+30;
                arrayList.Clear();
                arrayList2.Clear();
                for (int i = 0; i < propCalcTag.NArgs; i++)
                {
                    if (propCalcTag.StartRanges[i] == 1E+30)
                    {
                        flag = false;
                        break;
                    }
                    arrayList.Add(propCalcTag.StartRanges[i]);
                    arrayList2.Add(propCalcTag.EndRanges[i]);
                }
                // When every argument has a start range, the calculation is evaluated at the
                // vector of start ranges and at the vector of end ranges. Nothing sorts these, so
                // a decreasing expression yields start > end.
                if (flag)
                {
                    num = GetPropCalcResult(propCalcTag.Name, propCalcTag.PropertyExpression, arrayList);
                    num2 = GetPropCalcResult(propCalcTag.Name, propCalcTag.PropertyExpression, arrayList2);
                }
                else if (propCalcTag.NArgs == 1 && bLNXXXTable.Rows.RowList.Count > 0 && bLNXXXTable.Columns.ColumnList.Count > 0)
                {
                    PimsTableColumn pimsTableColumn = bLNXXXTable.Columns[propCalcTag.Name];
                    if (pimsTableColumn == null)
                    {
                        continue;
                    }
                    for (int i = 0; i < propCalcTag.NArgs; i++)
                    {
                        PimsTableColumn pimsTableColumn2 = bLNXXXTable.Columns[propCalcTag.StrArgs[i]];
                        if (pimsTableColumn2 == null)
                        {
                            continue;
                        }
                        IEnumerator sparseRowEntries = pimsTableColumn.SparseRowEntries.GetEnumerator();
                        while (sparseRowEntries.MoveNext())
                        {
                            PimsTableRow current = (PimsTableRow)sparseRowEntries.Current;
                            num6 = current[pimsTableColumn];
                            num5 = current[pimsTableColumn2];
                            if (!(num5 == 1E+30))
                            {
                                // Because of this else-if chain, a row that sets a new maximum
                                // skips the minimum test. The very first value, however, seeds
                                // both.
                                if (num2 == 1E+30)
                                {
                                    num2 = num6;
                                    num4 = num5;
                                }
                                else if (num6 > num2)
                                {
                                    num2 = num6;
                                    num4 = num5;
                                    continue;
                                }
                                if (num == 1E+30)
                                {
                                    num = num6;
                                    num3 = num5;
                                }
                                else if (num6 < num)
                                {
                                    num = num6;
                                    num3 = num5;
                                }
                            }
                        }
                        // The argument ranges are overwritten, even with 1E+30 if no row had a set
                        // argument value.
                        propCalcTag.StartRanges[i] = num3;
                        propCalcTag.EndRanges[i] = num4;
                    }
                }
                // The range derived from the data is stored before widening. The spec scan below
                // changes only the locals, and the differences are then reported.
                propCalcTag.StartRange = num;
                propCalcTag.EndRange = num2;
                string text = "";
                for (int j = 0; j < 2; j++)
                {
                    if (j == 0)
                    {
                        text = "N" + propCalcTag.Name;
                    }
                    else
                    {
                        text = "X" + propCalcTag.Name;
                    }
                    PimsTableRow pimsTableRow = BLNSPEC.Rows[text];
                    if (pimsTableRow == null)
                    {
                        continue;
                    }
                    // Every entry in the spec rows widens the range. The same else-if pattern
                    // applies, so a value above the current maximum is never also tested as a
                    // minimum.
                    IEnumerator sparseColumnEntries = pimsTableRow.SparseColumnEntries.GetEnumerator();
                    while (sparseColumnEntries.MoveNext())
                    {
                        PimsTableColumn current2 = (PimsTableColumn)sparseColumnEntries.Current;
                        num6 = pimsTableRow[current2];
                        if (num2 == 1E+30)
                        {
                            num2 = num6;
                        }
                        else if (num6 > num2)
                        {
                            num2 = num6;
                            continue;
                        }
                        if (num == 1E+30)
                        {
                            num = num6;
                        }
                        else if (num6 < num)
                        {
                            num = num6;
                        }
                    }
                }
                // When no range could be derived, RVI computed from RVP is given a range by
                // evaluating it at RVP 1 and 100, which are boxed ints. Any other calculation only
                // receives a warning.
                if (propCalcTag.StartRange == 1E+30 && propCalcTag.EndRange == 1E+30)
                {
                    if (propCalcTag.Name == "RVI" && propCalcTag.NArgs == 1 && propCalcTag.StrArgs[0] == "RVP")
                    {
                        arrayList.Clear();
                        arrayList.Add(1);
                        num = GetPropCalcResult(propCalcTag.Name, propCalcTag.PropertyExpression, arrayList);
                        propCalcTag.StartRange = num;
                        arrayList2.Clear();
                        arrayList2.Add(100);
                        num2 = GetPropCalcResult(propCalcTag.Name, propCalcTag.PropertyExpression, arrayList2);
                        propCalcTag.EndRange = num2;
                        if (doMsg)
                        {
                            PimsMessage value3 = new PimsMessage("IDS_W613", new string[0], "", "", new string[0]);
                            PimsSession.Singleton.PimsMessages.Add(value3);
                        }
                    }
                    else if (doMsg)
                    {
                        PimsMessage value4 = new PimsMessage("IDS_W614", new string[0], "", "", new string[1] { propCalcTag.Name });
                        PimsSession.Singleton.PimsMessages.Add(value4);
                    }
                }
                else if (doMsg)
                {
                    // Warns when the spec values reach beyond the range derived from the data. The
                    // stored range is not changed.
                    if (propCalcTag.StartRange != num)
                    {
                        PimsMessage value = new PimsMessage("IDS_W615", new string[0], "", "", new string[3]
                        {
                            propCalcTag.Name,
                            num.ToString(),
                            propCalcTag.StartRange.ToString()
                        });
                        PimsSession.Singleton.PimsMessages.Add(value);
                    }
                    if (propCalcTag.EndRange != num2)
                    {
                        PimsMessage value2 = new PimsMessage("IDS_W616", new string[0], "", "", new string[3]
                        {
                            propCalcTag.Name,
                            num2.ToString(),
                            propCalcTag.EndRange.ToString()
                        });
                        PimsSession.Singleton.PimsMessages.Add(value2);
                    }
                }
            }
        }
    }
}
