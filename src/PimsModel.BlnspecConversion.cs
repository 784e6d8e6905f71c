/*
 * Converts blending specification rows into another property space and moves the converted values
 * into a second table under new row names. ConvertPropBlnspec handles one row of a BLNSPEC-style
 * table. It first tries a matching property calculator, whose expression maps each cell, and falls
 * back to a quality index, whose point table is interpolated. ConvertPropGBlnspec walks every X or
 * N row of a GBLNSPEC-style table and finds the model for each column through GBLNMIX before doing
 * the same conversion column by column. Both methods overwrite pBlnspec cells in place, merge them
 * into pZBlnspec, remove the row named like the source row from pZBlnspec, and post warnings to
 * PimsSession.Singleton.PimsMessages.
 */
using System;
using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Represents model data with hierarchical nested models and global settings.
    /// </summary>
    public partial class PimsModel : PimsGlobalObject
    {
        /// <summary>
        /// Convert properties in a blending specification table to the correct space.  Also, adds units to
        /// blending specification properties which are to be suppressed.  Optionally adds a grid warning
        /// about out of range units in all existing properties.
        /// </summary>
        /// <param name="strOld">old property record</param>
        /// <param name="strName">name of the property without the record prefix.</param>
        /// <param name="pBlnspec">The table with the values to be converted</param>
        /// <param name="pZBlnspec">The new table to contain the converted values</param>
        /// <param name="modelName">the optional name of the nested model</param>
        /// <param name="bFullValidate">does full validation and display of an out of range message</param>
        /// <returns>flag whether the unit is initialized</returns>
        public bool ConvertPropBlnspec(string strOld, string strName, PimsTable pBlnspec, ref PimsTable pZBlnspec, string modelName, bool bFullValidate)
        {
            // Returned to the caller; it becomes true only once a calculator or quality index has
            // converted the row and written it into pZBlnspec.
            bool bInitialized = false;
            double dOldValue = 0.0;
            double dNewValue = 0.0;
            string strTable = pBlnspec.TableName;
            string strNew = "";
            // Starts as this model and is replaced by a nested model when modelName is given;
            // every calculator and quality index lookup below reads currModel's Tags.
            PimsModel currModel = this;
            PimsMessage pMess = null;
            // Looked up by strOld and used without a null check, so strOld must name a row that
            // exists in pBlnspec.
            PimsTableRow rBlnspec = pBlnspec.Rows[strOld];
            PimsTableRow rZBlnspec;

            // first check if the name is defined in a ABML correlation
            if (modelName == null)
            {
                // The correlation check runs only for the main model (modelName null) and searches
                // this model's ABML correlation list.
                bool bCorrelFound = false;
                foreach (PimsABMLCorrelation cor in Tags.ABMLCorrTagList)
                {
                    // Index correlations are ignored, so a name that is only an index correlation
                    // output still gets converted.
                    if (!cor.IsIndexCorrelation)
                    {
                        // Scans the first nOutProps entries of OutProps. The break below leaves
                        // only this inner loop, and the check after it leaves the outer loop.
                        for (int n = 0; n < cor.nOutProps; n++)
                        {
                            if (cor.OutProps[n] == strName)
                            {
                                bCorrelFound = true;
                                break;
                            }
                        }
                        if (bCorrelFound)
                            break;
                    }
                }
                // A name produced by a correlation is left alone: neither table is touched and
                // false is returned.
                if (bCorrelFound)
                {
                    //dealing really with a correlation - not a blending property
                    return bInitialized;
                }
            }
            else
            {
                // For a nested model the correlation check is skipped entirely, and its
                // calculators and quality indexes are searched instead.
                currModel = Tags.Models(modelName);
            }

            // Set once a calculator has converted the row, so that the quality index fallback
            // below is skipped.
            bool bNotProperty = false;
            //have to have a default values for suppressed property
            foreach (PimsPropertyCalculator prop in currModel.Tags.PropCalcTagList)
            {
                // A calculator matches when it takes at most one argument, is not suppressed and
                // its first argument is this property name.
                if (prop.NArgs <= 1 && !prop.PropertySuppressed && prop.StrArgs[0] == strName)
                {
                    //check for an usage of a unit specific property
                    foreach (PimsPropertyCalculator propTest in currModel.Tags.PropCalcTagList)
                    {
                        if (propTest != prop)
                        {
                            // With full validation, a second unsuppressed single-argument
                            // calculator on the same name is an error (IDS_E693). The method
                            // returns before this calculator converts any cell.
                            if ((propTest.NArgs == 1) && !propTest.PropertySuppressed && propTest.StrArgs[0] == strName && bFullValidate)
                            {
                                pMess = new PimsMessage("IDS_E693", new string[] { "BLNSPEC" }, rBlnspec.Name, "", new string[] { rBlnspec.Name });
                                PimsSession.Singleton.PimsMessages.Add(pMess);
                                return bInitialized;
                            }
                        }
                    }

                    bNotProperty = true;


                    // Copy fields back to BLNSPEC
                    foreach (PimsTableColumn col in pBlnspec.Columns)
                    {
                        // Cells holding 1e30 are skipped, so they are neither converted nor range
                        // checked.
                        if (rBlnspec[col] != 1e30)
                        {
                            dOldValue = rBlnspec[col];
                            // Range check against the first start and end range; a bound of 1e30
                            // disables that side. Example: start 0, end 100 and a cell of 120 post
                            // W195 with "120.0000". The value is still converted, because this is
                            // only a warning.
                            if ((prop.StartRanges[0] != 1e30 && dOldValue < prop.StartRanges[0] || prop.EndRanges[0] != 1e30 && dOldValue > prop.EndRanges[0]) && bFullValidate)
                            {
                                pMess = new PimsMessage("IDS_W195", new string[] { }, rBlnspec.Name, col.Name,
                                                            new string[] { strName, dOldValue.ToString("F4"), strTable });
                                PimsSession.Singleton.PimsMessages.Add(pMess);
                            }
                            // The original cell value is passed as the single argument of the
                            // property expression.
                            ArrayList argVal = new ArrayList();
                            argVal.Add(dOldValue);
                            dNewValue = GetPropCalcResult(strName, prop.PropertyExpression, argVal);
                            // The converted value replaces the source cell in pBlnspec, so
                            // everything copied into pZBlnspec below is already in the new space.
                            rBlnspec[col] = dNewValue;
                        }
                    }

                    // set the the z string field correctly
                    if (prop.PropertyInversion)
                    {
                        // An inverting property swaps the X/N prefix. Example: Field[0] "X" with
                        // prop.Name "RVP" gives "NRVP". A prefix other than X or N leaves strNew
                        // empty before the suffixes are added.
                        if (rBlnspec.Field[0] == "X")
                            strNew = "N" + prop.Name;
                        else if (rBlnspec.Field[0] == "N")
                            strNew = "X" + prop.Name;
                    }
                    else
                    {
                        // Without inversion the original prefix is kept, e.g. "X" with "RVP" gives
                        // "XRVP".
                        strNew = rBlnspec.Field[0] + prop.Name;
                    }
                    // Non-null Field[2] and Field[3] are appended, e.g. "XRVP" with Field[2] "1"
                    // becomes "XRVP1".
                    if (rBlnspec.Field[2] != null)
                        strNew += rBlnspec.Field[2];
                    if (rBlnspec.Field[3] != null)
                        strNew += rBlnspec.Field[3];

                    // Copy fields to zBlnspec
                    rZBlnspec = pZBlnspec.Rows[strNew];
                    // A new target row takes every converted source value for cells that still
                    // hold 1e30, whatever the validation mode.
                    if (rZBlnspec == null)
                    {
                        rZBlnspec = pZBlnspec.AddRow(strNew);
                        foreach (PimsTableColumn col in pZBlnspec.Columns)
                        {
                            // Columns are matched by name, and oldCol is used without a null
                            // check, so every pZBlnspec column must also exist in pBlnspec.
                            var oldCol = pBlnspec.Columns[col.Name];
                            if (rZBlnspec[col] == 1e30 && rBlnspec[oldCol] != 1e30)
                                rZBlnspec[col] = rBlnspec[oldCol];
                        }
                        // The prefix field is the first character of strNew, so strNew must not be
                        // empty here or Substring throws.
                        rZBlnspec.Field[0] = strNew.Substring(0, 1);
                        rZBlnspec.Field[1] = prop.Name;
                    }
                    else
                    {
                        // When the target row already exists, full validation fills only its 1e30
                        // cells, so the first value written stays. Without full validation, every
                        // non-1e30 source value overwrites the target cell.
                        foreach (PimsTableColumn col in pZBlnspec.Columns)
                        {
                            var oldCol = pBlnspec.Columns[col.Name];
                            if (rZBlnspec[col] == 1e30 || !bFullValidate)
                            {
                                if (rBlnspec[oldCol] != 1e30)
                                {
                                    rZBlnspec[col] = rBlnspec[oldCol];
                                }
                            }
                        }
                    }
                    // Delete the row
                    PimsTableRow row = pZBlnspec.Rows[rBlnspec.Name];
                    // The row named like the source row is removed from pZBlnspec only if it
                    // exists there.
                    if (row != null)
                    {
                        pZBlnspec.RemoveRow(row);
                    }

                    bInitialized = true;

                    if (bFullValidate)
                    {
                        // IDS_W610 reports the rename from strOld to strNew for this table.
                        pMess = new PimsMessage("IDS_W610", new string[] { strTable }, rBlnspec.Name, "",
                                                    new string[] { strOld, strNew, strTable });
                        PimsSession.Singleton.PimsMessages.Add(pMess);
                    }
                    // The converted property is registered on this model's Tags, even when
                    // currModel is a nested model.
                    Tags.AddQuality(prop.Name, BLNSPEC);

                }// done with a property calc case
            }
            // Quality index conversion is tried only when no calculator converted the row.
            if (!bNotProperty)
            {
                foreach (PimsQualityIndex prop in currModel.Tags.QualityIndexList)
                {
                    if (prop.QualityName == strName)
                    {
                        // A quality index needs at least two points to interpolate. A match with
                        // one point or fewer ends the whole search, so later entries with the same
                        // name are not examined.
                        if (prop.NValues <= 1)
                            break;

                        bNotProperty = true;

                        // Copy fields back to BLNSPEC
                        foreach (PimsTableColumn col in pBlnspec.Columns)
                        {
                            if (rBlnspec[col] != 1e30)
                            {
                                dOldValue = rBlnspec[col];
                                double dSlope = 0.0;
                                // Interpolates the cell over the first NValues points; the slope
                                // output is not used.
                                InterpolationResult result = Interpolate(prop.Xvalues, prop.Yvalues, prop.NValues,
                                                                              dOldValue, out dNewValue, out dSlope);
                                // A failed interpolation only posts W195. dNewValue is still
                                // written back as whatever Interpolate returned.
                                if (result != InterpolationResult.Success && bFullValidate)
                                {
                                    pMess = new PimsMessage("IDS_W195", new string[] { }, rBlnspec.Name, col.Name,
                                         new string[] { strName, dOldValue.ToString("F4"), strTable });
                                    PimsSession.Singleton.PimsMessages.Add(pMess);
                                }

                                rBlnspec[col] = dNewValue;
                            }
                        }

                        // set the the z string field correctly
                        if (prop.Xvalues[0] > prop.Xvalues[1] && prop.Yvalues[0] < prop.Yvalues[1] ||
                             prop.Xvalues[0] < prop.Xvalues[1] && prop.Yvalues[0] > prop.Yvalues[1])
                        {
                            // The first two points decide direction. If x rises while y falls, or
                            // the reverse, the mapping is decreasing and the X/N prefix is
                            // swapped. Example: x 10 to 20 with y 5 to 3 turns an X row into "N"
                            // plus the name.
                            if (rBlnspec.Field[0] == "X")
                                strNew = "N" + prop.Name;
                            else if (rBlnspec.Field[0] == "N")
                                strNew = "X" + prop.Name;
                        }
                        else
                        {
                            // For an increasing mapping the prefix is kept.
                            strNew = rBlnspec.Field[0] + prop.Name;
                        }
                        // Here the nested model name is appended instead of Field[2] and Field[3];
                        // for the main model nothing is appended.
                        if (modelName != null)
                            strNew += modelName;

                        // Copy fields to zBlnspec
                        rZBlnspec = pZBlnspec.Rows[strNew];
                        // In this branch the fill rules are reversed compared with the calculator
                        // branch. A new row is overwritten by every non-1e30 source value unless
                        // full validation is on; an existing row only has its 1e30 cells filled.
                        if (rZBlnspec == null)
                        {
                            rZBlnspec = pZBlnspec.AddRow(strNew);
                            foreach (PimsTableColumn col in pZBlnspec.Columns)
                            {
                                var oldCol = pBlnspec.Columns[col.Name];
                                if (rZBlnspec[col] == 1e30 || !bFullValidate)
                                {
                                    if (rBlnspec[oldCol] != 1e30)
                                        rZBlnspec[col] = rBlnspec[oldCol];
                                }
                            }
                            // As in the calculator branch, strNew must be non-empty for Substring
                            // to succeed.
                            rZBlnspec.Field[0] = strNew.Substring(0, 1);
                            rZBlnspec.Field[1] = prop.Name;
                        }
                        else
                        {
                            foreach (PimsTableColumn col in pZBlnspec.Columns)
                            {
                                var oldCol = pBlnspec.Columns[col.Name];
                                if (rZBlnspec[col] == 1e30 && rBlnspec[oldCol] != 1e30)
                                    rZBlnspec[col] = rBlnspec[oldCol];
                            }
                        }
                        // Delete the row
                        PimsTableRow row = pZBlnspec.Rows[rBlnspec.Name];
                        // The target row named like the source row is dropped when present.
                        if (row != null)
                        {
                            pZBlnspec.RemoveRow(row);
                        }

                        // Marks success so the caller sees the row as initialized.
                        bInitialized = true;

                        if (bFullValidate)
                        {
                            pMess = new PimsMessage("IDS_W610", new string[] { strTable }, rBlnspec.Name, "",
                                    new string[] { strOld, strNew, strTable });
                            PimsSession.Singleton.PimsMessages.Add(pMess);
                        }

                        // Registration again goes to this model's Tags rather than currModel's.
                        Tags.AddQuality(prop.Name, BLNSPEC);

                    }
                }
            }

            // False when no calculator or quality index matched, or when the correlation or
            // duplicate-calculator checks ended the method early.
            return bInitialized;
        }

        /// <summary>
        /// Convert properties in a property blending specification table to the correct space. Also, adds units to
        /// blending specification properties which are to be suppressed. Optionally but always adds a grid warning
        /// about out of range units in all existing properties.
        /// We determine this is a property names in GBLNMIX, this does not check which recipe it is connected to, 
        /// naming conventions better be followed.
        /// </summary>
        /// <param name="pBlnspec">The table with the values to be converted</param>
        /// <param name="pZBlnspec">The new table to contain the converted values</param>
        /// <param name="bFullValidate">does full validation and display of an out of range message</param>
        /// <returns>flag whether the unit is initialized</returns>
        public bool ConvertPropGBlnspec(PimsTable pBlnspec, ref PimsTable pZBlnspec, bool bFullValidate)
        {
            // True once any row of the table has been converted into pZBlnspec.
            bool bInitialized = false;
            // GBLNMIX is used to map each GBLNSPEC column name to a nested model; the table is
            // used without a null check.
            var GBLNMIX = GetTable("GBLNMIX");   // gblqty cannot be tapped because only gblmixn
            // Fixed table name used only in the posted messages.
            string strTable = "GBLNSPEC";
            foreach (PimsTableRow rBlnspec in pBlnspec.Rows)
            {
                // Only rows whose names start with X or N are converted. The comparison is
                // case-sensitive and uses the English culture.
                if (rBlnspec.Name.StartsWith("X", false, englishCulture) || rBlnspec.Name.StartsWith("N", false, englishCulture))
                {
                    string strOld = rBlnspec.Name;
                    // The property name comes from the row's second field rather than from the row
                    // name.
                    string strName = rBlnspec.Field[1];
                    string strNew = "";
                    double dOldValue;
                    double dNewValue;
                    PimsMessage pMess = null;

                    // The first converted column names and creates the target row. Later columns
                    // of the same row reuse that strNew and only fill empty cells.
                    bool bProcessed = false;
                    // Set when any column was converted, so the row is removed from pZBlnspec once
                    // after all columns.
                    bool bNotProperty = false;
                    //have to have a default values for suppressed property
                    string modelname = "";
                    // modelname is declared outside this loop. Once a column sets it, later
                    // columns whose GBLNMIX entries give no model name reuse the previous one.
                    foreach (PimsTableColumn column in pBlnspec.Columns)
                    {
                        // Cells holding 1e30 are skipped.
                        if (rBlnspec[column] != 1e30)
                        {
                            var GBLname = column.Name; // e.g. premix of blend i,  GBLNSPEC name of the column e.g.: Xoct1
                            // A column with no same-named column in GBLNMIX stays unconverted.
                            var GBLcolumn = GBLNMIX.Columns[GBLname];
                            if (GBLcolumn != null)
                            {
                                // The first GBLNMIX row of exactly four characters names the model
                                // by its fourth character; e.g. "Fgn3" gives "3". With
                                // ExtendedTags on, nothing is taken from these rows.
                                foreach (PimsTableRow row in GBLcolumn.SparseRowEntries)
                                {
                                    // GBLMIXN x, n, m names e.g. Xoct1, Fggoline, Fgn3
                                    if (!MainModel.Settings.ExtendedTags)
                                    {
                                        if (row.Name.Length == 4)
                                        {
                                            modelname = row.Name.Substring(3, 1);  // GBLNSPEC name and modelname are the same
                                            break;
                                        }
                                    }
                                }

                                // Without a model name the column is left unconverted.
                                if (modelname != "")
                                {
                                    // The nested model is used without a null check, so the name
                                    // must resolve to a model.
                                    PimsModel currModelx = Tags.Models(modelname);
                                    bool bFound = false;
                                    foreach (PimsPropertyCalculator prop in currModelx.Tags.PropCalcTagList)
                                    {
                                        //x get the name (on the row units or property names) XN row names e.g.: xgasppmwtsox 
                                        if (prop.NArgs <= 1 && !prop.PropertySuppressed && prop.StrArgs[0] == strName)
                                        {
                                            bFound = true;
                                            bNotProperty = true;

                                            // there is a header property record associated with this X or N property record of the GBLNSPEC table.
                                            // Copy fields back to GBLNSPEC
                                            dOldValue = rBlnspec[column];
                                            // Here the scalar StartRange and EndRange bound the
                                            // check; a bound of 1e30 disables that side, and an
                                            // out-of-range value is still converted.
                                            if ((prop.StartRange != 1e30 && dOldValue < prop.StartRange || prop.EndRange != 1e30 && dOldValue > prop.EndRange) && bFullValidate)
                                            {
                                                pMess = new PimsMessage("IDS_W195", new string[] { }, rBlnspec.Name, column.Name,
                                                                            new string[] { strName, dOldValue.ToString("F4"), strTable });
                                                PimsSession.Singleton.PimsMessages.Add(pMess);
                                            }
                                            ArrayList argVal = new ArrayList();
                                            argVal.Add(dOldValue);
                                            // The single original value is passed to the
                                            // expression, and the result overwrites the source
                                            // cell.
                                            dNewValue = GetPropCalcResult(strName, prop.PropertyExpression, argVal);
                                            rBlnspec[column] = dNewValue;

                                            // set the the z string field correctly
                                            if (!bProcessed)
                                            {
                                                // An inverting property swaps the prefix and appends
                                                // nothing. Otherwise Field[2] is appended, e.g. "X",
                                                // "OCT" and "1" give "XOCT1".
                                                if (prop.PropertyInversion)
                                                {
                                                    if (rBlnspec.Field[0] == "X")
                                                        strNew = "N" + prop.Name;
                                                    else if (rBlnspec.Field[0] == "N")
                                                        strNew = "X" + prop.Name;
                                                }
                                                else
                                                {
                                                    strNew = rBlnspec.Field[0] + prop.Name + rBlnspec.Field[2];
                                                }
                                                PimsTableRow rZBlnspec = pZBlnspec.Rows[strNew];
                                                // The target column is looked up by the same name
                                                // and must exist in pZBlnspec.
                                                PimsTableColumn zcol = pZBlnspec.Columns[column.Name];
                                                if (rZBlnspec == null)
                                                {
                                                    rZBlnspec = pZBlnspec.AddRow(strNew);
                                                }
                                                // Full validation fills only a 1e30 target cell;
                                                // otherwise the converted value overwrites it. The
                                                // 1e30 test on the source reads the already
                                                // converted value.
                                                if (rZBlnspec[zcol] == 1e30 || !bFullValidate)
                                                {
                                                    if (rBlnspec[column] != 1e30)
                                                        rZBlnspec[zcol] = rBlnspec[column];
                                                }
                                                // strNew must be non-empty here for Substring to
                                                // succeed.
                                                rZBlnspec.Field[0] = strNew.Substring(0, 1);
                                                rZBlnspec.Field[1] = prop.Name;

                                                //found prop in this row, don't look has no valu continue to next row
                                                bProcessed = true;
                                                // Marks this row as handled for later columns and
                                                // the whole call as successful.
                                                bInitialized = true;

                                                if (bFullValidate)
                                                {
                                                    pMess = new PimsMessage("IDS_W610", new string[] { strTable }, rBlnspec.Name, "",
                                                                                new string[] { strOld, strNew, strTable });
                                                    PimsSession.Singleton.PimsMessages.Add(pMess);
                                                }
                                            }
                                            else
                                            {
                                                // Later columns write into the row named by the
                                                // first converted column, even if their own model or
                                                // property differs. Only 1e30 cells are filled, in
                                                // either validation mode, and the row is used
                                                // without a null check.
                                                PimsTableRow rZBlnspec = pZBlnspec.Rows[strNew];
                                                PimsTableColumn zcol = pZBlnspec.Columns[column.Name];
                                                if (rZBlnspec[zcol] == 1e30 && rBlnspec[column] != 1e30)
                                                    rZBlnspec[zcol] = rBlnspec[column];
                                            }
                                            // Only the first matching calculator converts a given
                                            // column.
                                            break;
                                        }
                                    }
                                    // A column that no calculator matched falls back to the
                                    // model's quality indexes.
                                    if (!bFound)
                                    {
                                        foreach (PimsQualityIndex prop in currModelx.Tags.QualityIndexList)
                                        {
                                            if (prop.QualityName == strName)
                                            {
                                                // Fewer than two points cannot be interpolated, so
                                                // this ends the search for this column.
                                                if (prop.NValues <= 1)
                                                    break;
                                                
                                                bFound = true;
                                                bNotProperty = true;

                                                // there is a header property record associated with this X or N property record of the GBLNSPEC table.
                                                // Copy fields back to GBLNSPEC
                                                dOldValue = rBlnspec[column];
                                                double dSlope = 0.0;
                                                // The slope from Interpolate is not used; a failed
                                                // interpolation only warns, and the returned value
                                                // is still stored.
                                                InterpolationResult result = Interpolate(prop.Xvalues, prop.Yvalues, prop.NValues,
                                                                                              dOldValue, out dNewValue, out dSlope);
                                                if (result != InterpolationResult.Success && bFullValidate)
                                                {
                                                    pMess = new PimsMessage("IDS_W195", new string[] { }, rBlnspec.Name, column.Name,
                                                         new string[] { strName, dOldValue.ToString("F4"), strTable });
                                                    PimsSession.Singleton.PimsMessages.Add(pMess);
                                                }
                                                
                                                rBlnspec[column] = dNewValue;

                                                // set the the z string field correctly
                                                if (!bProcessed) 
                                                {
                                                    // The first two points decide the direction: a
                                                    // decreasing mapping swaps X and N without a suffix,
                                                    // and an increasing one keeps the prefix and appends
                                                    // Field[2].
                                                    if (prop.Xvalues[0] > prop.Xvalues[1] && prop.Yvalues[0] < prop.Yvalues[1] ||
                                                         prop.Xvalues[0] < prop.Xvalues[1] && prop.Yvalues[0] > prop.Yvalues[1])
                                                    {
                                                        if (rBlnspec.Field[0] == "X")
                                                            strNew = "N" + prop.Name;
                                                        else if (rBlnspec.Field[0] == "N")
                                                            strNew = "X" + prop.Name;
                                                    }
                                                    else
                                                    {
                                                        strNew = rBlnspec.Field[0] + prop.Name + rBlnspec.Field[2];
                                                    }
                                                    PimsTableRow rZBlnspec = pZBlnspec.Rows[strNew];
                                                    PimsTableColumn zcol = pZBlnspec.Columns[column.Name];
                                                    if (rZBlnspec == null)
                                                    {
                                                        rZBlnspec = pZBlnspec.AddRow(strNew);
                                                    }
                                                    if (rZBlnspec[zcol] == 1e30 || !bFullValidate)
                                                    {
                                                        if (rBlnspec[column] != 1e30)
                                                            rZBlnspec[zcol] = rBlnspec[column];
                                                    }
                                                    // strNew must be non-empty for Substring to succeed.
                                                    rZBlnspec.Field[0] = strNew.Substring(0, 1);
                                                    rZBlnspec.Field[1] = prop.Name;

                                                    //found prop in this row, don't look has no value continue to next row
                                                    bProcessed = true;
                                                    bInitialized = true;

                                                    if (bFullValidate)
                                                    {
                                                        pMess = new PimsMessage("IDS_W610", new string[] { strTable }, rBlnspec.Name, "",
                                                                         new string[] { strOld, strNew, strTable });
                                                        PimsSession.Singleton.PimsMessages.Add(pMess);
                                                    }
                                                }
                                                else
                                                {
                                                    // copy the value into the already converted row
                                                    PimsTableRow rZBlnspec = pZBlnspec.Rows[strNew];
                                                    PimsTableColumn zcol = pZBlnspec.Columns[column.Name];
                                                    // Only fills a target cell that still holds 1e30, so
                                                    // earlier values are kept.
                                                    if (rZBlnspec[zcol] == 1e30 && rBlnspec[column] != 1e30)
                                                        rZBlnspec[zcol] = rBlnspec[column];
                                                }
                                                // Only the first quality index with this name
                                                // converts the column.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // only do this once for the entire row, the method removes a row rather than an entry.
                    if (bNotProperty)
                    {
                        // Delete the row
                        PimsTableRow row = pZBlnspec.Rows[rBlnspec.Name];
                        // RemoveRow receives the lookup result without a null check, so pZBlnspec
                        // must hold a row named like each converted source row.
                        pZBlnspec.RemoveRow(row);
                    }
                }
            }

            // False when no X or N row had a column that converted.
            return bInitialized;
        }
    }
}
