/*
 * Reads and rewrites a model table named PGUESS, whose rows name a material (optionally followed
 * by a period) and whose columns name qualities. Parsing splits each row name into material and
 * period, takes each column name as its quality, and hangs the periodic rows of a material off one
 * generic row. Validate edits the cell values and checks them against BLNSPEC, BLNPROP, RFG,
 * INTERACT and the ABML tag lists, then adds a recursion tag for every filled generic cell.
 * Generate walks the blends that have a SPEC entry and writes per-period recursion equations into
 * the model's XLP matrix. Those equations use BLNMIX, BLNXXX and WSPECS together with the
 * recursion tags.
 */
using System;
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Most table behaviour is inherited from PimsTableStandard; this class overrides only the
    /// parsing hooks, global tag registration, validation and equation generation.
    /// </summary>
    public class PimsTablePGUESS : PimsTableStandard
    {
        #region Constructor
        /// <summary>
        /// The table name passed to the base is always "PGUESS". The PGUESSORIG checks in Validate
        /// and Generate therefore only matter for instances whose TableName was set some other way.
        /// </summary>
        public PimsTablePGUESS(PimsModel Model, Array Data)
            : base(Model, "PGUESS", Data)
        {
        }
        /// <summary>
        /// Parameterless constructor used by ReplicateTable to create an empty instance of this
        /// type.
        /// </summary>
        protected PimsTablePGUESS():base()
        {
        }
        #endregion

        #region Replicate Function
        /// <summary>
        /// Sets m_Clone to a new empty PimsTablePGUESS before delegating. The base implementation
        /// receives only the replica name.
        /// </summary>
        public override PimsTable ReplicateTable(string replicaName)
        {
            //Create and fill the Clone
            m_Clone = new PimsTablePGUESS();
            // The base call has to come after m_Clone is assigned, because that is the instance
            // prepared for the replica.
            return base.ReplicateTable(replicaName);
        }
        #endregion

        #region Parsing Events
        /// <summary>
        /// Splits a row's tag into a material and an optional period after the base parsing has
        /// run.
        /// </summary>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            // With extended tags, the fields produced by the base parse are used directly: field 0
            // is the material and field 1, if present, is the period.
            if (MainModel.Settings.ExtendedTags)
            {
                pRow.Material.Add(pRow.Field[0]);
                if (pRow.Field.Count > 1)
                {
                    pRow.Period.Add(pRow.Field[1]);
                }
            }
            else
            {
                // Without extended tags, the name itself is split at a fixed width of three
                // characters.
                if (pRow.Name.Length <= 3)
                {
                    // A name of three characters or fewer is the material alone, so this row gets
                    // no period and counts as generic.
                    pRow.Field.Add(pRow.Name);
                }
                else
                {
                    // For a row whose Field list starts empty, the name "ABC12" gives fields "ABC"
                    // and "12". The material becomes "ABC" and the period "12".
                    pRow.Field.Add(pRow.Name.Substring(0, 3));
                    pRow.Field.Add(pRow.Name.Substring(3));
                    pRow.Period.Add(pRow.Field[1]);
                }
                // Both branches end with field 0 as the material, so Field[0] must exist at this
                // point.
                pRow.Material.Add(pRow.Field[0]);
            }
        }
        /// <summary>
        /// Each column name is taken whole as both its single field and its quality.
        /// </summary>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);
            pCol.Field.Add(pCol.Name);
            pCol.Quality.Add(pCol.Field[0]);
        }
        /// <summary>
        /// Periodicity grouping reads the Material and Period values filled by ParseRowTag, so it
        /// has to follow the base row and column parse.
        /// </summary>
        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            this.ProcessRowTagPeriodicity();
        }
        /// <summary>
        /// Process rows to handle the generic and periodic lists
        /// </summary>
        public void ProcessRowTagPeriodicity()
        {
            // gRow holds the generic row chosen for the material currently being grouped.
            PimsTableRow gRow;
            //List of rows to be consolidated under one index
            List<PimsTableRow> tempList = new List<PimsTableRow>();
            //Maintain list of variables we have already processed
            List<string> retNames = new List<string>();

            // Only consolidate for PPIMS (or INLP version of XPIMS)
            if (m_ParentModel.ModelType != PimsModelType.PPIMS &&
                m_ParentModel.MainModel.ModelType != PimsModelType.XPIMS)
                return;

            //Get unique list of variable names
            foreach (PimsTableRow pRow in this.Rows)
            {
                // Collects the distinct material names in the order their rows first appear.
                if (!retNames.Contains((string)pRow.Material))
                {
                    retNames.Add((string)pRow.Material);
                }
            }
            //Iterate through each unique variable name and get a list of rows associated with it
            foreach (string retName in retNames)
            {
                // tempList and gRow are reset for every material, so rows of one material never
                // leak into another's group.
                tempList.Clear();
                gRow = null;
                foreach (PimsTableRow pRow in this.Rows)
                {
                    // If a material has several rows without a period, gRow ends up as the last
                    // one found.
                    if ((string)pRow.Material == retName)
                    {
                        tempList.Add(pRow);
                        // If it has no periodicity, it's the generic type
                        if (pRow.Period.Count == 0)
                            gRow = pRow;
                    }
                }
                // Skips a material for which no matching row was gathered.
                if (tempList.Count == 0)
                {    // no rows have this material name??
                    continue;
                }
                // A material with only a generic row needs no periodicity dictionary.
                if (tempList.Count == 1 && gRow != null)
                {    // if only one row and it's a generic row, then no need to do anything
                    // A material with one periodic row and no generic row does not take this path.
                    // That row becomes the generic row below and also appears in its own
                    // Periodicity.
                    continue;
                }
                // If it's not Generic, choose the first and make it generic
                if (gRow == null)
                    gRow = tempList[0];
                // Periodicity is a dictionary of (period, pRow) pairs held by the generic row
                gRow.Periodicity = new System.Collections.Generic.Dictionary<string, PimsTableRow>();
                // now add all the periodic rows.
                foreach (PimsTableRow pimsRow in tempList)
                {
                    // Keys are the first period of each periodic row. Dictionary.Add throws if two
                    // rows of the same material share a period. Example: rows ABC, ABC1 and ABC2
                    // give generic ABC with Periodicity {1: ABC1, 2: ABC2}.
                    if (pimsRow.Period.Count != 0)
                        gRow.Periodicity.Add(pimsRow.Period[0], pimsRow);
                }
            }
        }
        /// <summary>
        /// Empty override: this table loads no system keys here.
        /// </summary>
        public override void LoadSystemKeys()
        {
        }
        #endregion

        #region Data Event Methods
        /// <summary>
        /// Registers every column quality with the parent model's tags, naming this table as the
        /// source.
        /// </summary>
        protected override void AddGlobalTags()
        {
            foreach (PimsTableColumn pCol in this.Columns)
                foreach (string Quality in pCol.Quality)
                    m_ParentModel.Tags.AddQuality(Quality, this);
        }
        /// <summary>
        /// Validate Table
        /// </summary>
        /// <returns>valid yes/no</returns>
        public override bool Validate()
        {
            // bProp, interact and bSpec cache parent-model tables; pMsg is reused for each warning
            // posted to the session.
            PimsTable bProp;
            PimsMessage pMsg;
            bool baseValid;
            PimsTable interact;
            PimsTable bSpec;

            // A table named PGUESSORIG is accepted as valid without any checks or edits.
            if (this.TableName == "PGUESSORIG")
                return true;

            //Base Validation
            baseValid = base.Validate();
            // A table with no rows and no columns returns the base result, and none of the edits
            // below run.
            if ((this.Rows.RowList.Count == 0) && (this.Columns.ColumnList.Count == 0))
                return baseValid;

            //replace the pGuess *X999 entries with the average of the BLNSPEC values
            foreach (PimsTableRow pRow in this.Rows)
            {
                // Only rows whose name is also a BLNSPEC column are eligible for X999 replacement.
                // That column supplies the values to average.
                PimsTableColumn wCol = m_ParentModel.BLNSPEC.Columns[pRow.Name];
                if (wCol != null)
                {
                    // A cell qualifies when it is not EMPTYVAL and its absolute value equals X999,
                    // so both +X999 and -X999 are replaced.
                    foreach (PimsTableColumn Col in Columns)
                        if (pRow[Col] != EMPTYVAL && Math.Abs(pRow[Col]) == X999)
                        {
                            // iAvg stays EMPTYVAL until a first matching BLNSPEC value is found.
                            double iAvg = EMPTYVAL;
                            foreach (PimsTableRow bRow in m_ParentModel.BLNSPEC.Rows)
                            {
                                // Takes only BLNSPEC rows whose quality matches the PGUESS
                                // column's quality and that have an entry in the row's blend
                                // column.
                                if (bRow.Quality.Value != null && bRow.Quality.Value == Col.Quality.Value &&
                                    bRow[wCol] != EMPTYVAL)
                                {
                                    // This is a running pairwise average, so later rows weigh
                                    // more: values 10, 20 and 30 give 10, then 15, then 22.5.
                                    if (iAvg == EMPTYVAL)
                                        iAvg = bRow[wCol];
                                    else iAvg = (iAvg + bRow[wCol]) * 0.5;
                                }
                            }
                            // If no BLNSPEC value matched, the X999 entry is left as it is.
                            if (iAvg != EMPTYVAL)
                                pRow[Col] = iAvg;
                        }
                }
            }


            // BILINEAR SETUP WILL NOT TOLERATE ZEROES in PGUESS ANYMORE
            foreach (PimsTableRow pRow in Rows)
                foreach (PimsTableColumn pCol in Columns)
                    if (pRow[pCol] == 0.0)
                    {
                        // An exact zero becomes 0.1 and the method's result turns false, even if
                        // base validation passed.
                        pRow[pCol] = 0.1;
                        baseValid = false;
                        // Warning IDS_W150 gets the row and column names for location and the
                        // column and row names as message arguments.
                        pMsg = new PimsMessage("IDS_W150", new string[0], pRow.Name, pCol.Name, new string[] { pCol.Name, pRow.Name });
                        PimsSession.Singleton.PimsMessages.Add(pMsg);
                    }

            // Columns with numeric names are checked only when an INTERACT table exists. Each such
            // column must be backed by something, or its values are removed.
            if (m_ParentModel.HaveTable("INTERACT"))
                foreach (PimsTableColumn bCol in this.Columns)
                    if (Model.isNumber(bCol.Name))
                    {
                        // A numeric column that BLNPROP has is accepted at once; the searches
                        // below run only when BLNPROP is missing or lacks it.
                        bProp = m_ParentModel.BLNPROP;
                        if (bProp == null || bProp.Columns[bCol.Name] == null)
                        {
                            // Check rfg key for registers
                            bool found = false;
                            // First search: any RFG row whose Text equals the column name.
                            foreach (PimsTableRow pRow in m_ParentModel.RFG.Rows)
                                    if (pRow.Text == bCol.Name)
                                    {
                                        found = true;
                                        break;
                                    }
                            // Check Prop tags for properties targeted in RTO
                            if (!found)
                            {
                                // Second search: the input, then the output, property lists of
                                // every ABML correlation tag. The break after each list leaves the
                                // outer loop as soon as a match is found.
                                foreach (PimsABMLCorrelation corr in m_ParentModel.Tags.ABMLCorrTagList)
                                {
                                    for (int i = 0; i < corr.nInProps; i++)
                                        if (corr.InProps[i] == bCol.Name)
                                        {
                                            found = true; break;
                                        }
                                    if (found) break;
                                    else
                                       for (int i = 0; i < corr.nOutProps; i++)
                                           if (corr.OutProps[i] == bCol.Name)
                                           {
                                               found = true; break;
                                           }
                                    if (found) break;
                                }
                            }
                            // Check other ABMLMap tags
                            if (!found)
                            {
                                // Third search: any ABML map whose input property is this column.
                                foreach (PimsABMLMap map in m_ParentModel.Tags.ABMLMapTagList)
                                {
                                    if (map.InProp == bCol.Name)
                                    {
                                        found = true; break;
                                    }
                                }
                            }
                            // Check register indices
                            if (!found)
                            {
                                // Last search: a column name that parses as an integer above the
                                // INTERACT row count counts as found. Example: with 12 INTERACT
                                // rows, a column named "15" is accepted and "7" is not.
                                int reg;
                                bool int_ref = Int32.TryParse(bCol.Name, out reg);
                                if (int_ref)
                                    if (reg > Model.INTERACT.Rows.RowList.Count)
                                        found = true;
                            }

                            // WARNING MESSAGE AND CLEAR VALUES
                            if (!found)
                            {
                                // When nothing backs the column, every non-empty cell in it is
                                // warned about with IDS_W731 and set to EMPTYVAL.
                                foreach (PimsTableRow pRow in this.Rows)
                                    if (pRow[bCol] != EMPTYVAL)
                                    {
                                        pMsg = new PimsMessage("IDS_W731", new string[] { this.TableName }, pRow.Name, bCol.Name, new string[] { pRow.Name, bCol.Name });
                                        PimsSession.Singleton.PimsMessages.Add(pMsg);
                                        pRow[bCol] = EMPTYVAL;
                                        // Rows with an ElemCount of 2 are only marked at this
                                        // point; they are removed after the loops.
                                        if (pRow.ElemCount == 2)
                                            pRow.MarkRowForDelete = true;
                                    }
                            }
                        }
                    }
            // do the actual delete of all marked rows
            ClearDeletedRows();


            // The row removal above takes effect before this point, so the loop below sees only
            // the remaining rows.
            interact = m_ParentModel.INTERACT;
            bSpec = m_ParentModel.BLNSPEC;
            foreach (PimsTableRow pRow in this.Rows)
            {
                // Only generic rows, those without a period, may create new BLNSPEC entries.
                if (pRow.Period.Value == null)
                {
                    // The row name is matched to a BLNSPEC column in the same way as in the X999
                    // step.
                    PimsTableColumn bCol = bSpec.Columns[pRow.Name];
                    if (bCol != null)
                    {
                        foreach (PimsTableColumn Col in this.Columns)
                        {
                            // Each filled cell needs some source for its quality on that blend; if
                            // none is found, a BLNSPEC row is added.
                            if (pRow[Col] != EMPTYVAL)
                            {
                                // SET PROPERTY IF THERE ISN'T ANOTHER WAY TO SET IT - set NEGs.
                                if (interact == null || interact.Rows[Col.Name] == null)
                                {
                                    // Looks first for the BLNSPEC row built by nameConcat from "N"
                                    // and the quality, then for the one built from "X". Either row
                                    // stops the process if it has an entry in this blend's column.
                                    PimsTableRow spRow = bSpec.Rows[m_ParentModel.nameConcat("N", Col.Quality.Value)];
                                    if (spRow == null || (spRow[bCol] == EMPTYVAL))
                                    {
                                        spRow = bSpec.Rows[m_ParentModel.nameConcat("X", Col.Quality.Value)];
                                        if (spRow == null || spRow[bCol] == EMPTYVAL)
                                        {
                                            // Might not need to do all this work since slack is -1000 for abml and prop isn't so simple
                                            if (Model.Settings.ConvertProp2IndexSpec
                                                || Model.MainModel.Settings.ConvertProp2IndexSpec)
                                            {
                                                // With ConvertProp2IndexSpec set on this model or on
                                                // the main model, a matching property calculator or
                                                // quality index also counts as a source.
                                                bool found = false;
                                                foreach (PimsPropertyCalculator prop in Model.Tags.PropCalcTagList)
                                                {
                                                    // A calculator qualifies only if it has at most one
                                                    // argument, is not suppressed and its first argument
                                                    // is this column's name.
                                                    if (prop.NArgs <= 1 && !prop.PropertySuppressed && prop.StrArgs[0] == Col.Name)
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                                // continue here moves on to the next column of this
                                                // PGUESS row, skipping the BLNSPEC row creation.
                                                if (found) continue;
                                                foreach (PimsQualityIndex qual in Model.Tags.QualityIndexList)
                                                {
                                                    if (qual.Name == Col.Name)
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                                if (found) continue;
                                            }

                                            // Skip figuring these out - hard to provide an estimate anyway. Just give warning.
                                            bool is_abml_qual = false;
                                            // A quality produced by an ABML map for a map whose
                                            // Blends list contains this blend is also skipped.
                                            foreach (PimsABMLMap map in Model.Tags.ABMLMapTagList)
                                                if (map.OutProp == Col.Quality.Value &&
                                                    map.Blends.Contains(bCol.Name))
                                                {
                                                    is_abml_qual = true;
                                                    break;
                                                }
                                            if (is_abml_qual) continue;


                                            // No source was found, so a BLNSPEC row for the
                                            // quality is added with -1000.0 in this blend's
                                            // column, and warning IDS_W098 is posted.
                                            spRow = bSpec.AddRow(m_ParentModel.nameConcat("N", Col.Quality.Value));
                                            spRow[bCol] = -1000.0;
                                            pMsg = new PimsMessage("IDS_W098", new string[] { TableName }, spRow.Name, bCol.Name,
                                                                   new string[] { spRow.Name, bCol.Name });
                                            PimsSession.Singleton.PimsMessages.Add(pMsg);
                                        }
                                    }
                                }
                            }
                        }


                    }
                }
            }


            
            // For a generic row, any cell equal to 1e+30 is copied from the first periodic row
            // with the same field 0 whose cell holds a value other than 1e+30.
            foreach (PimsTableRow pRow in this.Rows)
            {
                    if (pRow.Period.Value == null)
                        foreach (PimsTableColumn Col in this.Columns)
                            if (pRow[Col] == 1e+30)
                                foreach (PimsTableRow pRowS in this.Rows)
                                    if ((pRowS[Col] != 1e+30) && (pRowS.Period.Value != null) &&
                                        (pRowS.Field[0] == pRow.Field[0]))
                                    {
                                        // Example: generic ABC has 1e+30 in a column where ABC1
                                        // has 1e+30 and ABC2 has 4.2; the generic cell becomes
                                        // 4.2. The break keeps the first such periodic row.
                                        pRow[Col] = pRowS[Col];
                                        break;
                                    }
            }


            // add recursion to material level
            foreach (PimsTableRow aRow in this.Rows)
            {
                // Every filled cell of a generic row yields a recursion tag keyed by nameConcat of
                // "Q", the quality and the material.
                foreach (PimsTableColumn Col in aRow.SparseColumnEntries)
                {
                    if (aRow.Period.Value == null)
                    {
                        PimsRecursion newRecursion = m_ParentModel.Tags.AddRecursion(m_ParentModel.nameConcat("Q", Col.Quality.Value, aRow.Material.Value));
                        // The recursion records its pool (the material) and its quality. Its
                        // description is the row text, or a formatted default when the text is
                        // empty.
                        newRecursion.PoolName = aRow.Material.Value;
                        newRecursion.QualityName = Col.Quality.Value;
                        newRecursion.Description = aRow.Text;
                        // auto-gen description
                        if (newRecursion.Description == String.Empty)
                            newRecursion.Description = String.Format(PimsTableStrings.RecursionPool,newRecursion.PoolName);


                        // Both the material and the quality have to exist in the model's tags
                        // before NeedSPG or the recursion list is touched.
                        PimsMaterial SPGMaterial = m_ParentModel.Tags.Materials(aRow.Material.Value);

                        PimsQuality Qual = m_ParentModel.Tags.Qualities(Col.Quality.Value);
                        if (SPGMaterial != null && Qual != null)
                        {
                            // NeedSPG is set when the material's IVol and the quality's type
                            // disagree: IVol above zero with a weight quality, or IVol zero or
                            // below with a non-weight quality.
                            if ((SPGMaterial.IVol > 0 && Qual.WeightQuality) || (SPGMaterial.IVol <= 0 && !Qual.WeightQuality))
                                SPGMaterial.NeedSPG = true;
                            // The containment check means running this loop again does not add the
                            // same recursion object to the material twice.
                            if (!SPGMaterial.RecursionTagList.Contains(newRecursion))
                                SPGMaterial.RecursionTagList.Add(newRecursion);
                        }
                    }
                }

            }
            // The result is the base result, except that it becomes false when any zero was
            // replaced.
            return baseValid;
        }
        #endregion
        #region Gams Generation

        /// <summary>
        /// generate all pool recursive equations
        /// Includes both recursive and bilinear
        /// </summary>
        /// <returns>validity of write</returns>
        public override bool Generate()
        {
            // optBLNXXX_P supplies fixed component coefficients whenever a component has no
            // recursion for the quality.
            PimsTable optBLNXXX_P;
            PimsTable WSPECS;
            PimsTableColumn vFactor;
            int cnt;
            string eqName;
            int nType;
            PimsRecursion recursive;
            XLPVariable xtypevar;
            XLPVariable recursivevar;
            XLPEquation recursiveEquation;

            // PGUESSORIG writes no equations and reports success.
            if (this.TableName == "PGUESSORIG")
                return true;


            optBLNXXX_P = m_ParentModel.GetTable("BLNXXX");

     
            // vFactor is the FACTOR column of WSPECS, used to scale a weight quality from another
            // property.
            WSPECS = m_ParentModel.WSPECS;
            vFactor = WSPECS.Columns["FACTOR"];


            // b   Recursion Pools
            // i.e.  RVBL1_B3_P_O S.T.: Sum(Q1_B1_P_O, Q1_B2_P_O, Q1_B3_P_O) * BLN(Q1_B3) = QVBL3

            //WEIGHT QUALITY EQUATIONS
            //WFBL_i_j   < S .. S > QWBLj_i  = WFBLj_i * BLN(Q_i_j)


            bool baseValid = base.Generate();

            // check if skipped
            if ((this.Rows.RowList.Count == 0) && (this.Columns.ColumnList.Count == 0))
                return baseValid;

            // The blends handled are the rows with an entry in the SPEC column of BLENDS. Without
            // that column, nothing beyond the base generation is written.
            PimsTableColumn bCol = m_ParentModel.BLENDS.Columns["SPEC"];
            if (bCol == null) 
                return baseValid;
         
            foreach (PimsTableRow pRow in bCol.SparseRowEntries)
            {
                PimsMaterial blendMat = m_ParentModel.Tags.Materials(pRow.Name);
                // The material lookup is used as non-null here; blends with no PGUESS row of their
                // own are skipped.
                if (blendMat.IsBlend)
                {
                    PimsTableRow aRow = Rows[blendMat.Name];
                    if (aRow != null)
                    {
                        foreach (PimsTableColumn col in aRow.SparseColumnEntries)
                        {
                            // The quality is looked up by column name. Only qualities that exist
                            // and have a recursion on this blend produce equations.
                            PimsQuality Qual = m_ParentModel.Tags.Qualities(col.Name);
                            if (Qual != null)
                            {
                                PimsRecursion recursiveColumn = m_ParentModel.GetRecursion(Qual.Name, blendMat.Name);
                                if (recursiveColumn != null)
                                {
                                    bool noWideLimit = false;
                                    // When the recursion has no bounds yet, one lower bound, upper
                                    // bound and initial value are appended per period as the loop
                                    // proceeds.
                                    if (recursiveColumn.LowerBounds.Count == 0 && recursiveColumn.UpperBounds.Count == 0)
                                        noWideLimit = true;
                                    // cnt is the period index into the recursion's bounds and
                                    // variables; it advances once per period at the end of the
                                    // loop body.
                                    cnt = 0;
                                    foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                                    {
                                        // PeriodContext is set to the current period for the
                                        // lookups that follow and is cleared only briefly for
                                        // fallback lookups.
                                        m_ParentModel.PeriodContext = pPer;
                                        // use the blend/period row unless its value is missing or 999;
                                        // otherwise fall back to the generic (period-less) blend row
                                        PimsTableRow myRow = Rows[m_ParentModel.nameConcat(aRow.Name, pPer.PeriodName)];
                                        if (myRow == null || myRow[col] == 1e+30 ||
                                            Math.Abs(myRow[col]) == 999.0)
                                            myRow = Rows[blendMat.Name];
                                        // One equation name per quality, blend, period and model.
                                        // The equation itself is created lazily, when its first
                                        // term is added.
                                        eqName = m_ParentModel.nameConcat("R", Qual.Name, blendMat.Name, pPer.PeriodName, m_ParentModel.Name);
                                        recursiveEquation = null;

                                        if (noWideLimit)
                                        {
                                            // Per period, the bounds come from the quality's
                                            // WideMin and WideMax, and the initial value comes
                                            // from the chosen PGUESS row.
                                            recursiveColumn.LowerBounds.Add(Qual.WideMin);
                                            recursiveColumn.UpperBounds.Add(Qual.WideMax);
                                            recursiveColumn.Initials.Add(myRow[col]);
                                        }
                                        // Equal bounds at this period give type 5, otherwise type
                                        // 2. With noWideLimit the entries at cnt are the ones just
                                        // appended, because one is added per period.
                                        if ((double)recursiveColumn.LowerBounds[cnt] == (double)recursiveColumn.UpperBounds[cnt])
                                            nType = 5;
                                        else                                 
                                            nType= 2;

                                        //VOLUME QUALITY EQUATIONS
                                        if (!Qual.WeightQuality)
                                        {
                                            // Volume qualities sum over the components listed in
                                            // the blend's BLNMIX column.
                                            PimsTableColumn bmixCol = m_ParentModel.BLNMIX.Columns[blendMat.Name];
                                            if (bmixCol != null)
                                            {
                                                foreach (PimsTableRow rRow in bmixCol.SparseRowEntries)
                                                {
                                                    // The variable built from "B", component, blend,
                                                    // period and model is the component's share in this
                                                    // blend and period.
                                                    XLPVariable xBLN = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", rRow.Name, blendMat.Name, pPer.PeriodName, m_ParentModel.Name));
                                                    recursive = m_ParentModel.GetRecursion(Qual.Name, rRow.Name);
                                                    // A component without its own recursion for the
                                                    // quality adds a linear term equal to minus its
                                                    // BLNXXX value.
                                                    if (recursive == null)
                                                        if (optBLNXXX_P[rRow.Name, Qual.Name] != PimsTable.EMPTYVAL)
                                                        {
                                                            if (recursiveEquation == null)
                                                            {
                                                                recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                                recursiveEquation.Type = nType;
                                                            }
                                                            m_ParentModel.NewXLPLinearNonZero(recursiveEquation,
                                                                               xBLN,
                                                                               -optBLNXXX_P[rRow.Name, Qual.Name]);
                                                        }
                                                        else // handle columns that don't really vary with period
                                                        {
                                                            // If the period-scoped lookup gave EMPTYVAL, the
                                                            // same BLNXXX lookup is repeated with PeriodContext
                                                            // cleared, then the period is restored.
                                                            m_ParentModel.PeriodContext = null;
                                                            if (optBLNXXX_P[rRow.Name, Qual.Name] != PimsTable.EMPTYVAL)
                                                            {
                                                                if (recursiveEquation == null)
                                                                {
                                                                    recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                                    recursiveEquation.Type = nType;
                                                                }
                                                                m_ParentModel.NewXLPLinearNonZero(recursiveEquation,
                                                                                   xBLN,
                                                                                   -optBLNXXX_P[rRow.Name, Qual.Name]);
                                                            }
                                                            m_ParentModel.PeriodContext = pPer;
                                                        }
                                                    else
                                                    {
                                                        // A component with a recursion contributes B times
                                                        // its quality variable for this period with
                                                        // coefficient -1, a bilinear term.
                                                        recursivevar = recursive.GetXlpVar(m_ParentModel, cnt);
                                                        if (recursiveEquation == null)
                                                        {
                                                            recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                            recursiveEquation.Type = nType;
                                                        }
                                                        m_ParentModel.AddBilinearTerm(recursiveEquation, xBLN, recursivevar, -1.0);
                                                    }
                                                }
                                            }
                                            // Once any component term exists, the blend side is
                                            // added as QVBL times the blend's recursion variable
                                            // with coefficient +1, which closes the balance.
                                            if (recursiveEquation != null)
                                            {
                                                recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                xtypevar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QVBL", blendMat.Name, pPer.PeriodName, m_ParentModel.Name));
                                                recursivevar = recursiveColumn.GetXlpVar(m_ParentModel, cnt);
                                                m_ParentModel.AddBilinearTerm(recursiveEquation, xtypevar, recursivevar, 1.0);
                                                // The QVBL and recursion variables are registered as
                                                // a complementarity pair.
                                                Model.AddComplementaritySet(xtypevar,recursivevar);
                                                // For an ABML output quality the equation type is
                                                // changed to ctFR after its terms are built.
                                                if (Qual.AbmlOutputQuality)
                                                    recursiveEquation.Type = (int)XLPMatrixConst.ctFR;
                                            }
                                            else if (recursiveEquation == null && !Qual.InteractionQuality)
                                            {
                                                // If no component term was written, a
                                                // non-interaction quality that is a PBONUS column
                                                // still gets an equation with only the QVBL term and
                                                // type ctFR.
                                                PimsTable pBonus = m_ParentModel.GetTable("PBONUS");
                                                // do the exception for PBONUS inputs. Not interaction, not abml, not valid.
                                                if (pBonus != null && pBonus.Columns[Qual.Name] != null)
                                                {
                                                    recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                    recursiveEquation.Type = (int)XLPMatrixConst.ctFR; // fix the variable at bounds

                                                    xtypevar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QVBL", blendMat.Name, pPer.PeriodName, m_ParentModel.Name));
                                                    recursivevar = recursiveColumn.GetXlpVar(m_ParentModel, cnt);
                                                    m_ParentModel.AddBilinearTerm(recursiveEquation, xtypevar, recursivevar, 1.0);
                                                    Model.AddComplementaritySet(xtypevar, recursivevar);
                                                }
                                            }               
                                        }
                                            // WEIGHT QUALITY EQUATIONS
                                        else 
                                        {
                                            //multiply GVTW and XVTW by blend rows - bilinear effects
                                            //i.e. = fctr1   SUM(Qi_B1_P_O,fctr2 * Qi_B2_P_O ...
                                            double fctr = 1.0;
                                            // fctr and baseProp default to 1.0 and empty, which
                                            // disables the scaled-property path below.
                                            string baseProp = "";
                                            //scaling factors
                                            PimsTableRow FctrRow;
                                            // A WSPECS row named after the quality column, with
                                            // text and a FACTOR other than 1e+30, names the base
                                            // property and the factor used when a component has no
                                            // recursion of its own.
                                            if (WSPECS != null && vFactor != null)
                                            {
                                                FctrRow = WSPECS.Rows[col.Name];
                                                if (FctrRow != null && FctrRow.Text != null && FctrRow[vFactor] != 1e+30)
                                                {
                                                    baseProp = FctrRow.Text;
                                                    fctr = FctrRow[vFactor];
                                                }
                                            }

                                            PimsTableColumn BMixCol = m_ParentModel.BLNMIX.Columns[blendMat.Name];
                                            if (BMixCol != null)
                                            {
                                                // Weight qualities iterate the same BLNMIX
                                                // components, but each term also involves the
                                                // component's SPG.
                                                foreach (PimsTableRow bRow in BMixCol.SparseRowEntries)
                                                {
                                                    PimsMaterial myMat = m_ParentModel.Tags.Materials(bRow.Name);
                                                    double myVTW;
                                                    // Gas components use the GVTW setting and all others
                                                    // use XVTW.
                                                    if (myMat != null && myMat.IsGas)
                                                        myVTW = m_ParentModel.Settings.GVTW;
                                                    else myVTW = m_ParentModel.Settings.XVTW;
                                                    XLPVariable voltype = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", bRow.Name, blendMat.Name, pPer.PeriodName, m_ParentModel.Name));

                                                    recursive = m_ParentModel.GetRecursion(Qual.Name, myMat.Name);
                                                    // The scaled-property path is used only when the
                                                    // component has no recursion for this quality and a
                                                    // factor other than 1.0 is set.
                                                    if (recursive == null && baseProp != "" && fctr != 1.0)
                                                    {
                                                        recursive = m_ParentModel.GetRecursion(baseProp, myMat.Name);
                                                        // In this path the equation is created before any
                                                        // term is known, so it can exist even when no
                                                        // coefficient is found.
                                                        if (recursiveEquation == null)
                                                        {
                                                            recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                            recursiveEquation.Type = nType;
                                                        }
                                                        if (recursive == null)
                                                        {
                                                            // The fixed coefficient is taken from this quality's
                                                            // BLNXXX value, or else from the base property's
                                                            // value times fctr. Example: fctr 0.5 and a base
                                                            // value of 40 give -20.
                                                            if (optBLNXXX_P[bRow.Name, Qual.Name] != PimsTable.EMPTYVAL)
                                                                m_ParentModel.NewXLPLinearNonZero(recursiveEquation,
                                                                                   voltype,
                                                                                   -optBLNXXX_P[bRow.Name, Qual.Name]);
                                                            else if (optBLNXXX_P[bRow.Name, baseProp] != PimsTable.EMPTYVAL)
                                                                m_ParentModel.NewXLPLinearNonZero(recursiveEquation,
                                                                                   voltype,
                                                                                   -optBLNXXX_P[bRow.Name, baseProp] * fctr);
                                                            // handle columns that don't really vary with period
                                                            else
                                                            {
                                                                // Same fallback as before: both lookups are repeated
                                                                // with PeriodContext cleared, then the period is
                                                                // restored.
                                                                m_ParentModel.PeriodContext = null;
                                                                if (optBLNXXX_P[bRow.Name, Qual.Name] != PimsTable.EMPTYVAL)
                                                                    m_ParentModel.NewXLPLinearNonZero(recursiveEquation,
                                                                                       voltype,
                                                                                       -optBLNXXX_P[bRow.Name, Qual.Name]);
                                                                else if (optBLNXXX_P[bRow.Name, baseProp] != PimsTable.EMPTYVAL)
                                                                    m_ParentModel.NewXLPLinearNonZero(recursiveEquation,
                                                                                       voltype,
                                                                                       -optBLNXXX_P[bRow.Name, baseProp] * fctr);
                                                                m_ParentModel.PeriodContext = pPer;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // If the base property has a recursion, its variable
                                                            // is used in a bilinear term with coefficient -fctr.
                                                            recursivevar = recursive.GetXlpVar(m_ParentModel, cnt);
                                                            m_ParentModel.AddBilinearTerm(recursiveEquation, voltype, recursivevar, -fctr);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Otherwise the term depends on whether the
                                                        // component has a recursion for this quality and one
                                                        // for SPG.
                                                        PimsRecursion spgVar = m_ParentModel.GetRecursion("SPG", myMat.Name);
                                                        // spgCoeff starts as the material's VTW and is
                                                        // replaced by myVTW times the BLNXXX SPG value when
                                                        // one is given. Example: myVTW 2 and an SPG value of
                                                        // 0.5 give 1.0.
                                                        double spgCoeff = myMat.VTW;
                                                        if (optBLNXXX_P[bRow.Name, "SPG"] != PimsTable.EMPTYVAL)
                                                            spgCoeff = myVTW * optBLNXXX_P[bRow.Name, "SPG"];
                                                        // With neither recursion, the term is linear: minus
                                                        // spgCoeff times the BLNXXX quality value.
                                                        if (recursive == null && spgVar == null)
                                                        {
                                                            // constant coeff
                                                            if (optBLNXXX_P[bRow.Name, Qual.Name] != PimsTable.EMPTYVAL)
                                                            {
                                                                if (recursiveEquation == null)
                                                                {
                                                                    recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                                    recursiveEquation.Type = nType;
                                                                }

                                                                m_ParentModel.NewXLPLinearNonZero(recursiveEquation,
                                                                               voltype,
                                                                               -spgCoeff *
                                                                               optBLNXXX_P[bRow.Name, Qual.Name]);
                                                            }
                                                            else
                                                            {
                                                                // The quality value is looked up again with
                                                                // PeriodContext cleared, then the period is
                                                                // restored.
                                                                m_ParentModel.PeriodContext = null;
                                                                if (optBLNXXX_P[bRow.Name, Qual.Name] != PimsTable.EMPTYVAL)
                                                                {
                                                                    if (recursiveEquation == null)
                                                                    {
                                                                        recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                                        recursiveEquation.Type = nType;
                                                                    }

                                                                    m_ParentModel.NewXLPLinearNonZero(recursiveEquation,
                                                                                       voltype,
                                                                                       -spgCoeff *
                                                                                       optBLNXXX_P[bRow.Name, Qual.Name]);
                                                                }
                                                                m_ParentModel.PeriodContext = pPer;
                                                            }

                                                        }
                                                        else if (recursive == null) // spg not null
                                                        {
                                                            // With only an SPG recursion, the term is bilinear
                                                            // in B and the SPG variable, with coefficient minus
                                                            // myVTW times the BLNXXX quality value.
                                                            recursivevar = spgVar.GetXlpVar(m_ParentModel, cnt);
                                                            if (optBLNXXX_P[bRow.Name, Qual.Name] != PimsTable.EMPTYVAL)
                                                            {
                                                                if (recursiveEquation == null)
                                                                {
                                                                    recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                                    recursiveEquation.Type = nType;
                                                                }
                                                                m_ParentModel.AddBilinearTerm(recursiveEquation, voltype, recursivevar, -myVTW *
                                                                                               optBLNXXX_P[bRow.Name, Qual.Name]);
                                                            }
                                                            else
                                                            {
                                                                // Same cleared-period retry for the SPG-only case.
                                                                m_ParentModel.PeriodContext = null;
                                                                if (optBLNXXX_P[bRow.Name, Qual.Name] != PimsTable.EMPTYVAL)
                                                                {
                                                                    if (recursiveEquation == null)
                                                                    {
                                                                        recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                                        recursiveEquation.Type = nType;
                                                                    }
                                                                    m_ParentModel.AddBilinearTerm(recursiveEquation, voltype, recursivevar, -myVTW *
                                                                                                   optBLNXXX_P[bRow.Name, Qual.Name]);
                                                                }

                                                                m_ParentModel.PeriodContext = pPer;
                                                            }
                                                        }
                                                        else if (spgVar == null) // spg is null
                                                        { //avoid a second trilinear
                                                            // With only a quality recursion, the term is
                                                            // bilinear in B and the quality variable, with the
                                                            // fixed spgCoeff as its coefficient.
                                                            if (recursiveEquation == null)
                                                            {
                                                                recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                                recursiveEquation.Type = nType;
                                                            }
                                                            recursivevar = recursive.GetXlpVar(m_ParentModel, cnt);
                                                            m_ParentModel.AddBilinearTerm(recursiveEquation, voltype, recursivevar, -spgCoeff);
                                                        }
                                                        else
                                                        {
                                                            // With both recursions, one trilinear term
                                                            // multiplies B, the quality variable and the SPG
                                                            // variable with coefficient -myVTW.
                                                            if (recursiveEquation == null)
                                                            {
                                                                recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                                recursiveEquation.Type = nType;
                                                            }
                                                            recursivevar = recursive.GetXlpVar(m_ParentModel, cnt);
                                                            XLPVariable SPGvar = spgVar.GetXlpVar(m_ParentModel, cnt);
                                                            m_ParentModel.AddTrilinearTerm(recursiveEquation, voltype, recursivevar, SPGvar, -myVTW);
                                                        }
                                                    }
                                                }
                                            }
                                            // As in the volume case, the blend side is QWBL times
                                            // the blend's recursion variable with coefficient +1,
                                            // and the two form a complementarity pair.
                                            if (recursiveEquation != null)
                                            {
                                                recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                xtypevar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QWBL", blendMat.Name, pPer.PeriodName, m_ParentModel.Name));
                                                recursivevar = recursiveColumn.GetXlpVar(m_ParentModel, cnt);
                                                m_ParentModel.AddBilinearTerm(recursiveEquation, xtypevar, recursivevar, 1.0);
                                                Model.AddComplementaritySet(xtypevar, recursivevar);
                                                if (Qual.AbmlOutputQuality)
                                                    recursiveEquation.Type = (int)XLPMatrixConst.ctFR;
                                            }
                                            else if (recursiveEquation == null && !Qual.InteractionQuality)
                                            {
                                                // Same PBONUS exception as for volume qualities,
                                                // built with the QWBL variable instead.
                                                PimsTable pBonus = m_ParentModel.GetTable("PBONUS");
                                                // do the exception for PBONUS inputs. Not interaction, not abml, not valid.
                                                if (pBonus != null && pBonus.Columns[Qual.Name] != null)
                                                {
                                                    recursiveEquation = m_ParentModel.pXLP.MakeAddReturnEquation(eqName);
                                                    recursiveEquation.Type = (int)XLPMatrixConst.ctFR; // fix the variable at bounds

                                                    xtypevar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QWBL", blendMat.Name, pPer.PeriodName, m_ParentModel.Name));
                                                    recursivevar = recursiveColumn.GetXlpVar(m_ParentModel, cnt);
                                                    m_ParentModel.AddBilinearTerm(recursiveEquation, xtypevar, recursivevar, 1.0);
                                                    Model.AddComplementaritySet(xtypevar, recursivevar);
                                                }
                                            }               
                                        }

                                        // Advancing cnt here keeps the bound and variable index
                                        // matched to the period's position in PeriodTagList.
                                        cnt++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The return value is only the base generation result. Equations written or skipped
            // here do not change it.
            return baseValid;
        }
        #endregion
    }
}
