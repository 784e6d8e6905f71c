/*
 * Computes lower and upper bounds for ABML correlation properties and range limits for property
 * calculators, and writes them into shared table rows. ABMLFillMinMax adds a min row and a max row
 * to BLNXXX and handles the correlations in ascending Order. Bounds written for one pass's outputs
 * can therefore serve as inputs to a later pass. Those bounds come from column data, fixed
 * constants, a calculation run at the bound values, or type defaults from GetABMLPropMin and
 * GetABMLPropMax. ABMLAdjustMinMax separately clamps POOLPROP QMIN and QMAX for CARBOB's last
 * input, and SetPropCalcRanges derives calculator ranges through GetPropCalcResult or BLNXXX data
 * and checks them against BLNSPEC. In BLNXXX, a cell holding 1E+30 or 999.0 is treated as unset,
 * and most writes only fill unset cells.
 */
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public partial class PimsModel : PimsGlobalObject
    {
        /// <summary>
        /// Fills the BLNXXX min and max rows for the input and output columns of every ABML
        /// correlation that has a positive Order. The results depend on Tags.ABMLCorrTagList and on
        /// whatever data and bounds BLNXXX already holds.
        /// </summary>
        public void ABMLFillMinMax()
        {
            // With no correlations, the method returns before it touches pXLP or adds any row to
            // the table.
            if (Tags.ABMLCorrTagList.Count == 0)
            {
                return;
            }
            // The method uses the model's XLP manager when one is live. Otherwise it creates a
            // temporary one for ModelName, which is destroyed and cleared at the end, so pXLP is
            // left as it was found.
            bool createdXlp = false;
            if (pXLP == null || pXLP.Ptr == IntPtr.Zero)
            {
                createdXlp = true;
                pXLP = new XLPManager(ModelName);
            }
            // The result is dereferenced directly, so BLNXXX has to exist. Every bound below is
            // read from and written to this table.
            PimsTable xXXTable = GetTable("BLNXXX");
            // minRow is added under Keys[23] and maxRow under Keys[22]. Every bound this method
            // writes goes into one of these two rows.
            PimsTableRow minRow = xXXTable.AddRow(Keys[23]);
            PimsTableRow maxRow = xXXTable.AddRow(Keys[22]);
            PimsTableColumn inputColumn = null;
            PimsTableColumn targetColumn = null;
            double extremeValue = 0.0;
            // searchLimit seeds the first-pass scans: the min scan starts at 1E+10 and the max
            // scan at -1E+10. A column with no usable value therefore leaves its bound cell unset.
            double searchLimit = 10000000000.0;
            // minOrder becomes the smallest positive Order, starting from 1000, and maxOrder the
            // largest. Correlations with Order zero or below are never processed. If no Order is
            // positive, minOrder stays above maxOrder and the pass loop never runs.
            int maxOrder = 0;
            int minOrder = 1000;
            foreach (PimsABMLCorrelation abmlCorrTag in Tags.ABMLCorrTagList)
            {
                if (abmlCorrTag.Order > maxOrder)
                {
                    maxOrder = abmlCorrTag.Order;
                }
                if (abmlCorrTag.Order > 0 && abmlCorrTag.Order < minOrder)
                {
                    minOrder = abmlCorrTag.Order;
                }
            }
            // Passes go up in Order so that bounds written for a correlation's outputs are already
            // in minRow and maxRow when a correlation in a later pass reads them as its inputs.
            int passOrder = minOrder;
            // Each pass handles every correlation whose Order equals passOrder. Orders that no
            // correlation uses just produce a pass that does nothing.
            while (passOrder <= maxOrder)
            {
                foreach (PimsABMLCorrelation abmlCorrTag2 in Tags.ABMLCorrTagList)
                {
                    if (abmlCorrTag2.Order != passOrder)
                    {
                        continue;
                    }
                    // Names are compared upper-cased, so every branch matches regardless of case
                    // except the CARBOB2 slack test, which reads Name directly.
                    string corrName = abmlCorrTag2.Name.ToUpper();
                    // EPA, CARB, CARB3 and CARB3M get no bounds at all from this method.
                    if (!(corrName == "EPA") && !(corrName == "CARB") && !(corrName == "CARB3") && !(corrName == "CARB3M"))
                    {
                        // A negative index means no built-in correlation of this name exists.
                        // xLPBMLCorrelation then stays null, and later steps fall back to property
                        // type 20 or, for GNDXR names, to the user calculation paths.
                        int bMLCorrelationIndex = pXLP.GetBMLCorrelationIndex(corrName);
                        XLPBMLCorrelation xLPBMLCorrelation = null;
                        if (bMLCorrelationIndex >= 0)
                        {
                            xLPBMLCorrelation = pXLP.MakeAddBMLCorrelationInstance(bMLCorrelationIndex);
                        }
                        // Input columns are seeded from data only for correlations in the first
                        // pass. Correlations in later passes rely on bounds already present in the
                        // rows, for example outputs written in an earlier pass.
                        if (passOrder == minOrder)
                        {
                            // Each named input gets data-based bounds only where its cell is
                            // unset. Cells that are already filled are kept and are not scanned.
                            for (int i = 0; i < abmlCorrTag2.nInProps; i++)
                            {
                                if (abmlCorrTag2.InProps[i] == null)
                                {
                                    continue;
                                }
                                // Inputs here are obtained with AddColumn, while the other
                                // branches look columns up through Columns[...] and skip when that
                                // gives null.
                                inputColumn = xXXTable.AddColumn(abmlCorrTag2.InProps[i]);
                                // The min seed is the smallest value in the column's sparse rows,
                                // skipping 1E+30 and 999.0. Example: values 3, 999 and 7 give 3.
                                // If every value is skipped, the scan stays at 1E+10 and the cell
                                // keeps its old value.
                                if (minRow[inputColumn] == 1E+30 || minRow[inputColumn] == 999.0)
                                {
                                    extremeValue = searchLimit;
                                    IEnumerator sparseRowEntries = inputColumn.SparseRowEntries.GetEnumerator();
                                    while (sparseRowEntries.MoveNext())
                                    {
                                        PimsTableRow dataRow = (PimsTableRow)sparseRowEntries.Current;
                                        if (dataRow[inputColumn] != 1E+30 && dataRow[inputColumn] != 999.0 && extremeValue > dataRow[inputColumn])
                                        {
                                            extremeValue = dataRow[inputColumn];
                                        }
                                    }
                                    // Values at or above 1E+10 can never win the min scan, so only
                                    // a real value found below the limit is written.
                                    if (extremeValue < searchLimit)
                                    {
                                        minRow[inputColumn] = extremeValue;
                                    }
                                }
                                // The max seed mirrors the min scan, and values at or below -1E+10
                                // can never win. With values 3, 999 and 7 it gives 7.
                                if (maxRow[inputColumn] == 1E+30 || maxRow[inputColumn] == 999.0)
                                {
                                    extremeValue = 0.0 - searchLimit;
                                    IEnumerator sparseRowEntries = inputColumn.SparseRowEntries.GetEnumerator();
                                    while (sparseRowEntries.MoveNext())
                                    {
                                        PimsTableRow dataRow = (PimsTableRow)sparseRowEntries.Current;
                                        if (dataRow[inputColumn] != 1E+30 && dataRow[inputColumn] != 999.0 && extremeValue < dataRow[inputColumn])
                                        {
                                            extremeValue = dataRow[inputColumn];
                                        }
                                    }
                                    if (extremeValue > 0.0 - searchLimit)
                                    {
                                        maxRow[inputColumn] = extremeValue;
                                    }
                                }
                                // An empty or inverted D86FROMPERCENTOFF input range is reset to 0
                                // to 100, even though these cells are already filled. Example: a
                                // column with the single value 50 gives min 50 and max 50, which
                                // triggers the reset.
                                if (corrName == "D86FROMPERCENTOFF" && maxRow[inputColumn] <= minRow[inputColumn])
                                {
                                    minRow[inputColumn] = 0.0;
                                    maxRow[inputColumn] = 100.0;
                                }
                            }
                        }
                        // CARBOB pairs each output i with input i, and the output takes the data
                        // range of that input column.
                        if (corrName == "CARBOB")
                        {
                            for (int i = 0; i < abmlCorrTag2.nOutProps; i++)
                            {
                                // The input at the same index must also be named. Otherwise the
                                // pair is skipped and the output gets no range here.
                                if (abmlCorrTag2.OutProps[i] == null || abmlCorrTag2.InProps[i] == null)
                                {
                                    continue;
                                }
                                // The output column is created if needed, while the input column
                                // is only looked up, so a pair whose input column is absent is
                                // skipped.
                                targetColumn = xXXTable.AddColumn(abmlCorrTag2.OutProps[i]);
                                inputColumn = xXXTable.Columns[abmlCorrTag2.InProps[i]];
                                if (inputColumn != null && targetColumn != null)
                                {
                                    // colMin and colMax start at ±1E+30, so the Abs tests below
                                    // can tell whether any value was found. Besides 1E+30 and
                                    // 999.0, the scan ignores -1E+10 for the min and 1E+10 for the
                                    // max. Example: values 2, 5 and 1E+10 give colMin 2 and colMax
                                    // 5.
                                    double colMin = 1E+30;
                                    double colMax = -1E+30;
                                    IEnumerator sparseRowEntries = inputColumn.SparseRowEntries.GetEnumerator();
                                    while (sparseRowEntries.MoveNext())
                                    {
                                        PimsTableRow dataRow = (PimsTableRow)sparseRowEntries.Current;
                                        if (dataRow[inputColumn] != 1E+30 && dataRow[inputColumn] != 999.0)
                                        {
                                            if (dataRow[inputColumn] < colMin && dataRow[inputColumn] != -1E+10)
                                            {
                                                colMin = dataRow[inputColumn];
                                            }
                                            if (dataRow[inputColumn] > colMax && dataRow[inputColumn] != 10000000000.0)
                                            {
                                                colMax = dataRow[inputColumn];
                                            }
                                        }
                                    }
                                    // A found range is copied only into target cells that are
                                    // still unset. A result of ±999 is rejected by the same Abs
                                    // test.
                                    if (Math.Abs(colMin) != 1E+30 && Math.Abs(colMin) != 999.0 && (minRow[targetColumn] == 1E+30 || minRow[targetColumn] == 999.0))
                                    {
                                        minRow[targetColumn] = colMin;
                                    }
                                    if (Math.Abs(colMax) != 1E+30 && Math.Abs(colMax) != 999.0 && (maxRow[targetColumn] == 1E+30 || maxRow[targetColumn] == 999.0))
                                    {
                                        maxRow[targetColumn] = colMax;
                                    }
                                }
                            }
                        }
                        else if (corrName == "CARBOB2" || corrName == "CARBOB3" || corrName == "RBOB")
                        {
                            // Fixed layout for CARBOB2, CARBOB3 and RBOB. Outputs 0 to 4 copy the
                            // data ranges of inputs 0 to 4, output 5 gets 0 to 40, and output 6
                            // copies input 5. CARBOB2 and CARBOB3 then give output 7 the range 0
                            // to 40 and have output 8 copy input 6. For RBOB, output 7 copies
                            // input 6.
                            int outIndex = 0;
                            // This is the same range copy as the CARBOB branch, but it covers
                            // exactly five pairs whatever nOutProps is. A null output skips its
                            // pair.
                            for (outIndex = 0; outIndex < 5; outIndex++)
                            {
                                if (abmlCorrTag2.OutProps[outIndex] == null)
                                {
                                    continue;
                                }
                                targetColumn = xXXTable.AddColumn(abmlCorrTag2.OutProps[outIndex]);
                                inputColumn = xXXTable.Columns[abmlCorrTag2.InProps[outIndex]];
                                if (targetColumn != null && inputColumn != null)
                                {
                                    double colMin = 1E+30;
                                    double colMax = -1E+30;
                                    IEnumerator sparseRowEntries = inputColumn.SparseRowEntries.GetEnumerator();
                                    while (sparseRowEntries.MoveNext())
                                    {
                                        PimsTableRow dataRow = (PimsTableRow)sparseRowEntries.Current;
                                        if (dataRow[inputColumn] != 1E+30 && dataRow[inputColumn] != 999.0)
                                        {
                                            if (dataRow[inputColumn] < colMin && dataRow[inputColumn] != -1E+10)
                                            {
                                                colMin = dataRow[inputColumn];
                                            }
                                            if (dataRow[inputColumn] > colMax && dataRow[inputColumn] != 10000000000.0)
                                            {
                                                colMax = dataRow[inputColumn];
                                            }
                                        }
                                    }
                                    // As in the CARBOB branch, only unset target cells take the
                                    // found range.
                                    if (Math.Abs(colMin) != 1E+30 && Math.Abs(colMin) != 999.0 && (minRow[targetColumn] == 1E+30 || minRow[targetColumn] == 999.0))
                                    {
                                        minRow[targetColumn] = colMin;
                                    }
                                    if (Math.Abs(colMax) != 1E+30 && Math.Abs(colMax) != 999.0 && (maxRow[targetColumn] == 1E+30 || maxRow[targetColumn] == 999.0))
                                    {
                                        maxRow[targetColumn] = colMax;
                                    }
                                }
                            }
                            // After the loop, outIndex is 5. inIndex keeps the input index (5) that is
                            // shared by the next range-copied output.
                            int inIndex = outIndex;
                            // Output 5 has no paired input. It only receives the fixed 0 to 40
                            // range, and only in cells that are still unset.
                            targetColumn = xXXTable.AddColumn(abmlCorrTag2.OutProps[outIndex]);
                            if (targetColumn != null)
                            {
                                // Each end is filled only if unset, so a bound that is already
                                // present survives even if it lies outside 0 to 40.
                                if (minRow[targetColumn] == 1E+30 || minRow[targetColumn] == 999.0)
                                {
                                    minRow[targetColumn] = 0.0;
                                }
                                if (maxRow[targetColumn] == 1E+30 || maxRow[targetColumn] == 999.0)
                                {
                                    maxRow[targetColumn] = 40.0;
                                }
                            }
                            // The output after the 0 to 40 slot reuses input inIndex, which is still
                            // 5, so two outputs share one input position.
                            outIndex++;
                            targetColumn = xXXTable.AddColumn(abmlCorrTag2.OutProps[outIndex]);
                            inputColumn = xXXTable.Columns[abmlCorrTag2.InProps[inIndex]];
                            if (targetColumn != null && inputColumn != null)
                            {
                                double colMin = 1E+30;
                                double colMax = -1E+30;
                                IEnumerator sparseRowEntries = inputColumn.SparseRowEntries.GetEnumerator();
                                while (sparseRowEntries.MoveNext())
                                {
                                    PimsTableRow dataRow = (PimsTableRow)sparseRowEntries.Current;
                                    if (dataRow[inputColumn] != 1E+30 && dataRow[inputColumn] != 999.0)
                                    {
                                        if (dataRow[inputColumn] < colMin && dataRow[inputColumn] != -1E+10)
                                        {
                                            colMin = dataRow[inputColumn];
                                        }
                                        if (dataRow[inputColumn] > colMax && dataRow[inputColumn] != 10000000000.0)
                                        {
                                            colMax = dataRow[inputColumn];
                                        }
                                    }
                                }
                                if (Math.Abs(colMin) != 1E+30 && Math.Abs(colMin) != 999.0 && (minRow[targetColumn] == 1E+30 || minRow[targetColumn] == 999.0))
                                {
                                    minRow[targetColumn] = colMin;
                                }
                                if (Math.Abs(colMax) != 1E+30 && Math.Abs(colMax) != 999.0 && (maxRow[targetColumn] == 1E+30 || maxRow[targetColumn] == 999.0))
                                {
                                    maxRow[targetColumn] = colMax;
                                }
                            }
                            outIndex++;
                            // Only CARBOB2 and CARBOB3 have this second 0 to 40 output. It moves
                            // their last copied output to index 8, while RBOB's stays at 7.
                            if (corrName == "CARBOB2" || corrName == "CARBOB3")
                            {
                                targetColumn = xXXTable.AddColumn(abmlCorrTag2.OutProps[outIndex]);
                                if (targetColumn != null)
                                {
                                    if (minRow[targetColumn] == 1E+30 || minRow[targetColumn] == 999.0)
                                    {
                                        minRow[targetColumn] = 0.0;
                                    }
                                    if (maxRow[targetColumn] == 1E+30 || maxRow[targetColumn] == 999.0)
                                    {
                                        maxRow[targetColumn] = 40.0;
                                    }
                                }
                                outIndex++;
                            }
                            // The final output maps to input inIndex + 1, which is 6, whichever of
                            // the three names is being processed.
                            inIndex++;
                            // For CARBOB2 and CARBOB3 this is output 8, and for RBOB it is output
                            // 7.
                            targetColumn = xXXTable.AddColumn(abmlCorrTag2.OutProps[outIndex]);
                            inputColumn = xXXTable.Columns[abmlCorrTag2.InProps[inIndex]];
                            if (targetColumn != null && inputColumn != null)
                            {
                                double colMin = 1E+30;
                                double colMax = -1E+30;
                                IEnumerator sparseRowEntries = inputColumn.SparseRowEntries.GetEnumerator();
                                while (sparseRowEntries.MoveNext())
                                {
                                    PimsTableRow dataRow = (PimsTableRow)sparseRowEntries.Current;
                                    if (dataRow[inputColumn] != 1E+30 && dataRow[inputColumn] != 999.0)
                                    {
                                        if (dataRow[inputColumn] < colMin && dataRow[inputColumn] != -1E+10)
                                        {
                                            colMin = dataRow[inputColumn];
                                        }
                                        if (dataRow[inputColumn] > colMax && dataRow[inputColumn] != 10000000000.0)
                                        {
                                            colMax = dataRow[inputColumn];
                                        }
                                    }
                                }
                                if (Math.Abs(colMin) != 1E+30 && Math.Abs(colMin) != 999.0 && (minRow[targetColumn] == 1E+30 || minRow[targetColumn] == 999.0))
                                {
                                    minRow[targetColumn] = colMin;
                                }
                                if (Math.Abs(colMax) != 1E+30 && Math.Abs(colMax) != 999.0 && (maxRow[targetColumn] == 1E+30 || maxRow[targetColumn] == 999.0))
                                {
                                    maxRow[targetColumn] = colMax;
                                }
                            }
                            // The slack test checks Name with exact case, not the upper-cased
                            // corrName. The last nSlacks inputs get a minimum of 0 and a maximum
                            // chosen by their position among the slacks.
                            if (abmlCorrTag2.Name == "CARBOB2" && abmlCorrTag2.nSlacks > 0)
                            {
                                int slackPosition = 0;
                                // Example: with nInProps 20 and nSlacks 3, the slacks are inputs
                                // 17, 18 and 19, which get maxima 100, 220 and 330 when those
                                // cells are unset.
                                int slackInIndex = abmlCorrTag2.nInProps - abmlCorrTag2.nSlacks;
                                while (slackInIndex < abmlCorrTag2.nInProps)
                                {
                                    if (abmlCorrTag2.InProps[slackInIndex] != null)
                                    {
                                        targetColumn = xXXTable.AddColumn(abmlCorrTag2.InProps[slackInIndex]);
                                        if (targetColumn != null)
                                        {
                                            // A slack's minimum of 0 is only written when the cell
                                            // is unset.
                                            if (minRow[targetColumn] == 1E+30 || minRow[targetColumn] == 999.0)
                                            {
                                                minRow[targetColumn] = 0.0;
                                            }
                                            if (maxRow[targetColumn] == 1E+30 || maxRow[targetColumn] == 999.0)
                                            {
                                                // Positions 0 to 6 have fixed maxima. An eighth or
                                                // later slack keeps whatever max cell it already
                                                // had.
                                                switch (slackPosition)
                                                {
                                                    case 0:
                                                        maxRow[targetColumn] = 100.0;
                                                        break;
                                                    case 1:
                                                        maxRow[targetColumn] = 220.0;
                                                        break;
                                                    case 2:
                                                        maxRow[targetColumn] = 330.0;
                                                        break;
                                                    case 3:
                                                        maxRow[targetColumn] = 50.0;
                                                        break;
                                                    case 4:
                                                        maxRow[targetColumn] = 10.0;
                                                        break;
                                                    case 5:
                                                        maxRow[targetColumn] = 10.0;
                                                        break;
                                                    case 6:
                                                        maxRow[targetColumn] = 100.0;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                    // slackPosition also advances for a null input, so each
                                    // maximum stays tied to its slot rather than to the number of
                                    // named slacks.
                                    slackPosition++;
                                    checked
                                    {
                                        slackInIndex++;
                                        continue;
                                    }
                                }
                            }
                        }
                        else if (corrName == "DON" || corrName == "DRIVEABILITYINDEX" || corrName == "D86ONE90BLEND" || corrName == "D86FROMPERCENTOFF" || corrName == "RVP" || corrName.StartsWith("GNDXR", false, englishCulture))
                        {
                            // These correlations are evaluated at the bounds themselves: the min
                            // row's inputs produce the min row's outputs, and the max row's inputs
                            // produce the max row's outputs. First, inputs whose column is missing
                            // from BLNXXX are counted.
                            int missingInCount = 0;
                            for (int i = 0; i < abmlCorrTag2.nInProps; i++)
                            {
                                if (abmlCorrTag2.InProps[i] != null)
                                {
                                    inputColumn = xXXTable.Columns[abmlCorrTag2.InProps[i]];
                                    if (inputColumn == null)
                                    {
                                        missingInCount++;
                                    }
                                }
                            }
                            // Missing inputs are reported but do not stop the calculation. Their
                            // slots later carry Offset.
                            if (missingInCount > 0)
                            {
                                string missingInNames = "";
                                for (int i = 0; i < abmlCorrTag2.nInProps; i++)
                                {
                                    if (abmlCorrTag2.InProps[i] != null)
                                    {
                                        inputColumn = xXXTable.Columns[abmlCorrTag2.InProps[i]];
                                        if (inputColumn == null)
                                        {
                                            missingInNames = missingInNames + abmlCorrTag2.InProps[i] + " ";
                                        }
                                    }
                                }
                                // The message arguments are the correlation name, the missing
                                // count and the names, each followed by a space. Example: missing
                                // inputs A and B give "2" and "A B ".
                                PimsMessage missingInputsMessage = new PimsMessage("IDS_E632", new string[3] { "ABML", "BLNPROP", "ASSAY" }, "", "", new string[3] { abmlCorrTag2.Name, missingInCount.ToString(), missingInNames });
                                PimsSession.Singleton.PimsMessages.Add(missingInputsMessage);
                            }
                            // j = 0 evaluates with minRow and j = 1 with maxRow. Each bound is
                            // handled on its own, so one can succeed while the other falls back or
                            // fails.
                            for (int j = 0; j < 2; j++)
                            {
                                PimsTableRow boundRow = null;
                                if (j == 0)
                                {
                                    boundRow = minRow;
                                }
                                else if (j == 1)
                                {
                                    boundRow = maxRow;
                                }
                                bool hasUnsetInput = false;
                                // Slots for null or missing inputs stay 0.0. A 999.0 cell is
                                // passed on as 1E+30, but only a 1E+30 cell marks the input unset,
                                // so a 999.0 input still lets the calculation run.
                                double[] inValues = new double[abmlCorrTag2.nInProps];
                                for (int i = 0; i < abmlCorrTag2.nInProps; i++)
                                {
                                    if (abmlCorrTag2.InProps[i] == null)
                                    {
                                        continue;
                                    }
                                    inputColumn = xXXTable.Columns[abmlCorrTag2.InProps[i]];
                                    if (inputColumn != null)
                                    {
                                        if (boundRow[inputColumn] == 999.0 || boundRow[inputColumn] == 1E+30)
                                        {
                                            inValues[i] = 1E+30;
                                            if (boundRow[inputColumn] == 1E+30)
                                            {
                                                hasUnsetInput = true;
                                            }
                                        }
                                        else
                                        {
                                            inValues[i] = boundRow[inputColumn];
                                        }
                                    }
                                }
                                // With an unset input, no calculation is tried for this bound. The
                                // outputs instead get the default for their property type, and
                                // only in the row for the current bound.
                                if (hasUnsetInput)
                                {
                                    for (int k = 0; k < abmlCorrTag2.nOutProps; k++)
                                    {
                                        if (abmlCorrTag2.OutProps[k] != null)
                                        {
                                            targetColumn = xXXTable.Columns[abmlCorrTag2.OutProps[k]];
                                            if (targetColumn != null)
                                            {
                                                // Type 20 is used unless a built-in correlation with
                                                // nCorrUser 0 reports the output's type. It reaches
                                                // the ±1E+10 fallbacks of GetABMLPropMin and
                                                // GetABMLPropMax.
                                                int propType = 20;
                                                if (abmlCorrTag2.nCorrUser == 0 && xLPBMLCorrelation != null)
                                                {
                                                    propType = xLPBMLCorrelation.GetBMLOutputPropertyType(k);
                                                }
                                                // j decides which row is filled, so a fallback on
                                                // the min side leaves the max cells alone.
                                                if (j == 0 && (minRow[targetColumn] == 1E+30 || minRow[targetColumn] == 999.0))
                                                {
                                                    minRow[targetColumn] = GetABMLPropMin(propType);
                                                }
                                                if (j == 1 && (maxRow[targetColumn] == 1E+30 || maxRow[targetColumn] == 999.0))
                                                {
                                                    maxRow[targetColumn] = GetABMLPropMax(propType);
                                                }
                                            }
                                        }
                                    }
                                    continue;
                                }
                                // Usable inputs are mapped through Scale and Offset before the
                                // calculation. Example: 10 with Scale 1.8 and Offset 32 becomes
                                // 50. Slots holding 1E+30 stay as they are, and a missing input's
                                // 0.0 becomes Offset[i].
                                for (int i = 0; i < abmlCorrTag2.nInProps; i++)
                                {
                                    if (abmlCorrTag2.InProps[i] != null && Math.Abs(inValues[i]) != 999.0 && inValues[i] != 1E+30)
                                    {
                                        inValues[i] = inValues[i] * abmlCorrTag2.Scale[i] + abmlCorrTag2.Offset[i];
                                    }
                                }
                                int status = 0;
                                double[] outValues = new double[abmlCorrTag2.nOutProps];
                                // Without a built-in correlation, a GNDXR name uses the user
                                // definitions. nCorrUser 1 evaluates PCExpression through
                                // GetPropCalcResult, and nCorrUser 2 interpolates through a
                                // quality index. Other combinations leave outValues at zero.
                                if (xLPBMLCorrelation == null && corrName.StartsWith("GNDXR", false, englishCulture))
                                {
                                    if (abmlCorrTag2.nCorrUser == 1 && abmlCorrTag2.nOutProps == 1)
                                    {
                                        ArrayList calcArgs = new ArrayList();
                                        for (int l = 0; l < abmlCorrTag2.nInProps; l++)
                                        {
                                            calcArgs.Add(inValues[l]);
                                        }
                                        // Every slot, scaled or still 1E+30, is passed in order as
                                        // an argument of the expression.
                                        outValues[0] = GetPropCalcResult(abmlCorrTag2.OutProps[0], abmlCorrTag2.PCExpression, calcArgs);
                                    }
                                    else if (abmlCorrTag2.nCorrUser == 2 && abmlCorrTag2.nOutProps == 1)
                                    {
                                        InterpolationResult result;
                                        // The loop stops at the first index whose QualityName or
                                        // Name equals the first input. A QualityName match calls
                                        // CalcFromIndex with 0 and a Name match calls it with 1. A
                                        // result other than OK is reported with the bound row's
                                        // name.
                                        foreach (PimsQualityIndex qualityIndex in Tags.QualityIndexList)
                                        {
                                            if (qualityIndex.QualityName == abmlCorrTag2.InProps[0])
                                            {
                                                outValues[0] = CalcFromIndex(qualityIndex.Name, inValues[0], 0, out result);
                                                if (result != InterpolationResult.EInterpolationResultOK)
                                                {
                                                    CalcFromIndexMessage(qualityIndex.Name, inValues[0], boundRow.Name, result);
                                                }
                                                break;
                                            }
                                            if (qualityIndex.Name == abmlCorrTag2.InProps[0])
                                            {
                                                outValues[0] = CalcFromIndex(qualityIndex.QualityName, inValues[0], 1, out result);
                                                if (result != InterpolationResult.EInterpolationResultOK)
                                                {
                                                    CalcFromIndexMessage(qualityIndex.QualityName, inValues[0], boundRow.Name, result);
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    // status is reset to 0, so GNDXR results always reach the
                                    // output loop, even when no index matched and outValues[0] is
                                    // still 0.
                                    status = 0;
                                }
                                else
                                {
                                    // Inputs, coefficients and the monotone option are all sent
                                    // before BMLCalculate runs. Its status replaces the one from
                                    // SetBMLInputProperties, so only the calculation status
                                    // decides what follows.
                                    status = xLPBMLCorrelation.SetBMLInputProperties(inValues.Length, inValues);
                                    for (int l = 0; l < abmlCorrTag2.nCoeffs; l++)
                                    {
                                        // Coefficients with a null name or a 1E+30 value are not
                                        // sent. MONOTONE sets the option instead of a coefficient,
                                        // and SKIP_GEN is passed over. Every other name is set by
                                        // its position l.
                                        if (abmlCorrTag2.Coeffs[l] != null && abmlCorrTag2.CoeffValues[l] != 1E+30)
                                        {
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
                                    status = xLPBMLCorrelation.BMLCalculate();
                                    if (status == 0)
                                    {
                                        // On success, the returned array replaces the local
                                        // outValues, requested at nOutProps entries.
                                        outValues = xLPBMLCorrelation.GetBMLOutputPropertyValues(outValues.Length);
                                    }
                                    else
                                    {
                                        // A failed calculation is reported with the correlation
                                        // and bound row names.
                                        PimsMessage calcFailedMessage = new PimsMessage("IDS_E624", new string[1] { "ABML" }, "", "", new string[2] { abmlCorrTag2.Name, boundRow.Name });
                                        PimsSession.Singleton.PimsMessages.Add(calcFailedMessage);
                                    }
                                }
                                // After a failure nothing is written for this bound, but the other
                                // bound is still tried.
                                if (status != 0)
                                {
                                    continue;
                                }
                                // Outputs go through Gain and Bias, and magnitudes below 0.0001
                                // are snapped to 0. Example: a raw 2.0 with Gain 1.5 and Bias 0.5
                                // gives 3.5, while a result of 0.00005 becomes 0.
                                for (int m = 0; m < abmlCorrTag2.nOutProps; m++)
                                {
                                    if (abmlCorrTag2.OutProps[m] != null)
                                    {
                                        outValues[m] = outValues[m] * abmlCorrTag2.Gain[m] + abmlCorrTag2.Bias[m];
                                        if (Math.Abs(outValues[m]) < 0.0001)
                                        {
                                            outValues[m] = 0.0;
                                        }
                                        targetColumn = xXXTable.Columns[abmlCorrTag2.OutProps[m]];
                                        // Only an existing output column takes the value, and only
                                        // when the result is not 1E+30 and the cell is still
                                        // unset.
                                        if (targetColumn != null && outValues[m] != 1E+30 && (boundRow[targetColumn] == 999.0 || boundRow[targetColumn] == 1E+30))
                                        {
                                            boundRow[targetColumn] = outValues[m];
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any other correlation gets no data-based bounds here. Outputs whose
                            // column exists receive type defaults, and those are ±1E+10 when no
                            // built-in type is available.
                            for (int m = 0; m < abmlCorrTag2.nOutProps; m++)
                            {
                                if (abmlCorrTag2.OutProps[m] == null)
                                {
                                    continue;
                                }
                                // Outputs are only looked up here. For non-index correlations, the
                                // step after this branch creates any missing column.
                                targetColumn = xXXTable.Columns[abmlCorrTag2.OutProps[m]];
                                if (targetColumn != null)
                                {
                                    int propType = 20;
                                    if (abmlCorrTag2.nCorrUser == 0 && xLPBMLCorrelation != null)
                                    {
                                        propType = xLPBMLCorrelation.GetBMLOutputPropertyType(m);
                                    }
                                    if (minRow[targetColumn] == 1E+30 || minRow[targetColumn] == 999.0)
                                    {
                                        minRow[targetColumn] = GetABMLPropMin(propType);
                                    }
                                    if (maxRow[targetColumn] == 1E+30 || maxRow[targetColumn] == 999.0)
                                    {
                                        maxRow[targetColumn] = GetABMLPropMax(propType);
                                    }
                                }
                            }
                        }
                        // For non-index correlations, every named output column is created with
                        // AddColumn, even when the branch above found none. Only built-in
                        // correlations, meaning nCorrUser 0 with an engine instance, also get type
                        // defaults here; the others get just the column.
                        if (!abmlCorrTag2.IsIndexCorrelation)
                        {
                            for (int m = 0; m < abmlCorrTag2.nOutProps; m++)
                            {
                                if (abmlCorrTag2.OutProps[m] != null)
                                {
                                    targetColumn = xXXTable.AddColumn(abmlCorrTag2.OutProps[m]);
                                    int propType = 20;
                                    if (abmlCorrTag2.nCorrUser == 0 && xLPBMLCorrelation != null)
                                    {
                                        propType = xLPBMLCorrelation.GetBMLOutputPropertyType(m);
                                        if (minRow[targetColumn] == 1E+30 || minRow[targetColumn] == 999.0)
                                        {
                                            minRow[targetColumn] = GetABMLPropMin(propType);
                                        }
                                        if (maxRow[targetColumn] == 1E+30 || maxRow[targetColumn] == 999.0)
                                        {
                                            maxRow[targetColumn] = GetABMLPropMax(propType);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                checked
                {
                    // checked makes an Order at int.MaxValue throw OverflowException instead of
                    // wrapping to a negative pass number that would keep the loop going.
                    passOrder++;
                }
            }
            // Only an XLP manager created by this call is destroyed.
            if (createdXlp)
            {
                pXLP.DestroyXLP();
                pXLP = null;
            }
        }

        /// <summary>
        /// Handles every CARBOB correlation by tightening the POOLPROP QMIN and QMAX of the pool
        /// rows tied to its last input property. Each change is reported as IDS_W638 with the old
        /// and new values. Other names, CARBOB2 included, are ignored.
        /// </summary>
        public void ABMLAdjustMinMax()
        {
            if (Tags.ABMLCorrTagList.Count == 0)
            {
                return;
            }
            PimsTable pOOLPROPTable = GetTable("POOLPROP");
            PimsTableColumn qminColumn = pOOLPROPTable.Columns["QMIN"];
            PimsTableColumn qmaxColumn = pOOLPROPTable.Columns["QMAX"];
            // If POOLPROP or either of its QMIN and QMAX columns is missing, nothing is adjusted.
            if (pOOLPROPTable == null || qminColumn == null || qmaxColumn == null)
            {
                return;
            }
            // If several CARBOB correlations share a last input, the same rows are checked again.
            // Values already clamped no longer meet either test, so they raise no second message.
            foreach (PimsABMLCorrelation abmlCorrTag in Tags.ABMLCorrTagList)
            {
                string corrName = abmlCorrTag.Name.ToUpper();
                // The last input slot must be named, or the correlation is skipped.
                if (!(corrName == "CARBOB") || abmlCorrTag.InProps[abmlCorrTag.nInProps - 1] == null)
                {
                    continue;
                }
                string lastInProp = abmlCorrTag.InProps[abmlCorrTag.nInProps - 1];
                checked
                {
                    IEnumerator enumerator = pOOLPROPTable.Rows.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        PimsTableRow poolRow = (PimsTableRow)enumerator.Current;
                        // A pool row matches when characters 1 to 3 of its name equal the input
                        // name, so a row QABCD matches input ABC. Row names need at least four
                        // characters for Substring(1, 3), and an input name that is not three
                        // characters long never matches.
                        if (poolRow.Name.Substring(1, 3) != lastInProp)
                        {
                            continue;
                        }
                        // Only a QMIN of exactly -1E+30 is raised to 4. Any other QMIN, even one
                        // below 4, is left alone. The old and new values are turned into strings
                        // around the write for the message.
                        if (poolRow[qminColumn] == -1E+30)
                        {
                            string oldMin = poolRow[qminColumn].ToString();
                            poolRow[qminColumn] = 4.0;
                            string newMin = poolRow[qminColumn].ToString();
                            PimsMessage minMessage = new PimsMessage("IDS_W638", new string[1] { "ABML" }, "", "", new string[5] { "MIN", lastInProp, oldMin, newMin, abmlCorrTag.Name });
                            PimsSession.Singleton.PimsMessages.Add(minMessage);
                        }
                        // QMAX is clamped whenever it is above 10, so a value such as 12 becomes
                        // 10.
                        if (poolRow[qmaxColumn] > 10.0)
                        {
                            string oldMax = poolRow[qmaxColumn].ToString();
                            poolRow[qmaxColumn] = 10.0;
                            string newMax = poolRow[qmaxColumn].ToString();
                            PimsMessage maxMessage = new PimsMessage("IDS_W638", new string[1] { "ABML" }, "", "", new string[5] { "MAX", lastInProp, oldMax, newMax, abmlCorrTag.Name });
                            PimsSession.Singleton.PimsMessages.Add(maxMessage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a property type code to a default lower bound. Codes 0 to 19 have fixed values. Any
        /// other code, such as the 20 used when no engine type is known, falls to -1E+10, the same
        /// as code 19. Together with GetABMLPropMax, code 3 gives -100 to 100.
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
        /// Upper-bound counterpart of GetABMLPropMin, with the same codes. Code 19 and any unknown
        /// code give 1E+10. Example: code 0 gives 600, so its full default range is 10 to 600.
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
        /// Evaluates propExpression for propName through pLib, passing the ArrayList items in order
        /// as a double array. rValue starts at 0.0 and is filled through the ref argument, so the
        /// return value is whatever pLib leaves there.
        /// </summary>
        public double GetPropCalcResult(string propName, string propExpression, ArrayList dArgs)
        {
            double[] argValues = new double[dArgs.Count];
            checked
            {
                for (int i = 0; i < dArgs.Count; i++)
                {
                    // Each boxed item is stored in the matching slot of the double array through
                    // Array.SetValue.
                    argValues.SetValue(RuntimeHelpers.GetObjectValue(dArgs[i]), i);
                }
                double rValue = 0.0;
                pLib.GetPropertyValue(propName, propExpression, argValues, ref rValue);
                return rValue;
            }
        }

        /// <summary>
        /// Fills StartRange and EndRange for each property calculator whose StartRange is still
        /// 1E+30, then checks those ranges against the calculator's BLNSPEC rows. doMsg only
        /// decides whether warnings are posted; the stored values are the same either way.
        /// </summary>
        public void SetPropCalcRanges(bool doMsg)
        {
            if (Tags.PropCalcTagList.Count == 0)
            {
                return;
            }
            double rangeStart = 0.0;
            double rangeEnd = 0.0;
            double argStart = 0.0;
            double argEnd = 0.0;
            double argValue = 0.0;
            double propValue = 0.0;
            bool allArgsRanged = true;
            // startArgs and endArgs are reused for every calculator as the argument lists handed
            // to GetPropCalcResult.
            ArrayList startArgs = new ArrayList();
            ArrayList endArgs = new ArrayList();
            PimsTable bLNXXXTable = GetTable("BLNXXX");
            foreach (PimsPropertyCalculator propCalcTag in Tags.PropCalcTagList)
            {
                // A calculator that already has a StartRange is left untouched, EndRange included.
                if (propCalcTag.StartRange != 1E+30)
                {
                    continue;
                }
                // Per-calculator state is reset so that no range or argument carries over from the
                // previous calculator.
                allArgsRanged = true;
                rangeStart = 1E+30;
                rangeEnd = 1E+30;
                argStart = 1E+30;
                argEnd = 1E+30;
                startArgs.Clear();
                endArgs.Clear();
                // If every argument already has a start range, the expression is evaluated at the
                // start arguments and at the end arguments. The first argument without one stops
                // the collection, and the data scan is tried instead. With zero arguments, both
                // evaluations get empty lists.
                for (int i = 0; i < propCalcTag.NArgs; i++)
                {
                    if (propCalcTag.StartRanges[i] == 1E+30)
                    {
                        allArgsRanged = false;
                        break;
                    }
                    startArgs.Add(propCalcTag.StartRanges[i]);
                    endArgs.Add(propCalcTag.EndRanges[i]);
                }
                if (allArgsRanged)
                {
                    // The start result always becomes StartRange and the end result EndRange, so a
                    // decreasing expression leaves StartRange above EndRange.
                    rangeStart = GetPropCalcResult(propCalcTag.Name, propCalcTag.PropertyExpression, startArgs);
                    rangeEnd = GetPropCalcResult(propCalcTag.Name, propCalcTag.PropertyExpression, endArgs);
                }
                else if (propCalcTag.NArgs == 1 && bLNXXXTable.Rows.RowList.Count > 0 && bLNXXXTable.Columns.ColumnList.Count > 0)
                {
                    // The data scan needs exactly one argument and a BLNXXX with rows and columns.
                    // A calculator without its own column there is skipped entirely, with no range
                    // stored and no message.
                    PimsTableColumn calcColumn = bLNXXXTable.Columns[propCalcTag.Name];
                    if (calcColumn == null)
                    {
                        continue;
                    }
                    for (int i = 0; i < propCalcTag.NArgs; i++)
                    {
                        // A missing argument column is skipped, so the range stays 1E+30 and is
                        // handled below as unset.
                        PimsTableColumn argColumn = bLNXXXTable.Columns[propCalcTag.StrArgs[i]];
                        if (argColumn == null)
                        {
                            continue;
                        }
                        // The scan keeps the largest and smallest computed values in the
                        // calculator's column, along with the argument values beside them, and
                        // skips rows whose argument is 1E+30. The first usable row sets both ends.
                        // Example: values 5, 8 and 3 give end 8 and start 3. A new maximum skips
                        // the min test, which cannot matter because it is above the current start.
                        IEnumerator sparseRowEntries = calcColumn.SparseRowEntries.GetEnumerator();
                        while (sparseRowEntries.MoveNext())
                        {
                            PimsTableRow dataRow = (PimsTableRow)sparseRowEntries.Current;
                            propValue = dataRow[calcColumn];
                            argValue = dataRow[argColumn];
                            if (!(argValue == 1E+30))
                            {
                                if (rangeEnd == 1E+30)
                                {
                                    rangeEnd = propValue;
                                    argEnd = argValue;
                                }
                                else if (propValue > rangeEnd)
                                {
                                    rangeEnd = propValue;
                                    argEnd = argValue;
                                    continue;
                                }
                                if (rangeStart == 1E+30)
                                {
                                    rangeStart = propValue;
                                    argStart = argValue;
                                }
                                else if (propValue < rangeStart)
                                {
                                    rangeStart = propValue;
                                    argStart = argValue;
                                }
                            }
                        }
                        // The argument values found at the smallest and largest results become
                        // that argument's StartRanges and EndRanges. They stay 1E+30 when no
                        // usable row was found.
                        propCalcTag.StartRanges[i] = argStart;
                        propCalcTag.EndRanges[i] = argEnd;
                    }
                }
                // The range is stored here, before the BLNSPEC widening below, so it reflects only
                // the expression or the data.
                propCalcTag.StartRange = rangeStart;
                propCalcTag.EndRange = rangeEnd;
                string specRowName = "";
                // Every value in the calculator's N and X rows of BLNSPEC widens the local
                // rangeStart and rangeEnd. The stored range is not changed by this.
                for (int j = 0; j < 2; j++)
                {
                    if (j == 0)
                    {
                        specRowName = "N" + propCalcTag.Name;
                    }
                    else
                    {
                        specRowName = "X" + propCalcTag.Name;
                    }
                    // A missing N or X row is skipped.
                    PimsTableRow specRow = BLNSPEC.Rows[specRowName];
                    if (specRow == null)
                    {
                        continue;
                    }
                    IEnumerator sparseColumnEntries = specRow.SparseColumnEntries.GetEnumerator();
                    while (sparseColumnEntries.MoveNext())
                    {
                        PimsTableColumn specColumn = (PimsTableColumn)sparseColumnEntries.Current;
                        propValue = specRow[specColumn];
                        // If the stored range is unset, the first spec value seeds both locals,
                        // just as the first data row did in the scan.
                        if (rangeEnd == 1E+30)
                        {
                            rangeEnd = propValue;
                        }
                        else if (propValue > rangeEnd)
                        {
                            rangeEnd = propValue;
                            continue;
                        }
                        if (rangeStart == 1E+30)
                        {
                            rangeStart = propValue;
                        }
                        else if (propValue < rangeStart)
                        {
                            rangeStart = propValue;
                        }
                    }
                }
                // If both ends are still unset, neither the expression nor the data produced a
                // range. An RVI calculator on the single argument RVP is then evaluated at
                // arguments 1 and 100 and stored. Any other calculator stays unset, and IDS_W614
                // names it when doMsg is set.
                if (propCalcTag.StartRange == 1E+30 && propCalcTag.EndRange == 1E+30)
                {
                    // The name and argument comparisons are exact and case-sensitive.
                    if (propCalcTag.Name == "RVI" && propCalcTag.NArgs == 1 && propCalcTag.StrArgs[0] == "RVP")
                    {
                        startArgs.Clear();
                        startArgs.Add(1);
                        rangeStart = GetPropCalcResult(propCalcTag.Name, propCalcTag.PropertyExpression, startArgs);
                        propCalcTag.StartRange = rangeStart;
                        endArgs.Clear();
                        endArgs.Add(100);
                        rangeEnd = GetPropCalcResult(propCalcTag.Name, propCalcTag.PropertyExpression, endArgs);
                        propCalcTag.EndRange = rangeEnd;
                        if (doMsg)
                        {
                            PimsMessage rviMessage = new PimsMessage("IDS_W613", new string[0], "", "", new string[0]);
                            PimsSession.Singleton.PimsMessages.Add(rviMessage);
                        }
                    }
                    else if (doMsg)
                    {
                        PimsMessage noRangeMessage = new PimsMessage("IDS_W614", new string[0], "", "", new string[1] { propCalcTag.Name });
                        PimsSession.Singleton.PimsMessages.Add(noRangeMessage);
                    }
                }
                else if (doMsg)
                {
                    // With a stored range, IDS_W615 and IDS_W616 report a BLNSPEC value outside
                    // it. The message gives the widened value first and the stored one second, and
                    // the stored range itself is not widened.
                    if (propCalcTag.StartRange != rangeStart)
                    {
                        PimsMessage startMessage = new PimsMessage("IDS_W615", new string[0], "", "", new string[3]
                        {
                            propCalcTag.Name,
                            rangeStart.ToString(),
                            propCalcTag.StartRange.ToString()
                        });
                        PimsSession.Singleton.PimsMessages.Add(startMessage);
                    }
                    if (propCalcTag.EndRange != rangeEnd)
                    {
                        PimsMessage endMessage = new PimsMessage("IDS_W616", new string[0], "", "", new string[3]
                        {
                            propCalcTag.Name,
                            rangeEnd.ToString(),
                            propCalcTag.EndRange.ToString()
                        });
                        PimsSession.Singleton.PimsMessages.Add(endMessage);
                    }
                }
            }
        }
    }
}
