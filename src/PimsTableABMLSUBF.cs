/*
 * Turns ABMLSUBF rows into nonlinear property correlations in the model's XLP problem. Each row
 * name carries a key, an output property and a blend, and each column names a submodel.
 * LoadSystemKeys registers the one row key that ParseRowTag looks for, and ParseRowTag splits
 * matching names into the fields that Generate reads. Validate clears cells whose column names no
 * submodel, or whose row that submodel lacks, and removes certain R rows. For every period,
 * Generate matches each row to the first correlation built for its output property and creates the
 * equation, nonlinearity, coefficients, inputs, and scale and gain links. It shares equations and
 * variables with the rest of the model by name through pXLP, and uses option values recorded by
 * ABMLOPT's Validate.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;


using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// PIMS ABMLSUBF table - represents A-B property mapping table of DSM
    /// </summary>
    public class PimsTableABMLSUBF : PimsTableStandard
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Model"> </param>
        /// <param name="Data">Array of string elements - FLATFILE data</param>
        public PimsTableABMLSUBF(PimsModel Model, Array Data) : base(Model, "ABMLSUBF", Data) { }
       
        /// <summary>
        /// Empty constructor
        /// </summary>
        protected PimsTableABMLSUBF() : base() { }

        /// <summary>
        /// Replicate table with different name
        /// </summary>
        /// <param name="replicaName">Name of the replica</param>
        /// <returns>replica of this table</returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // Setting m_Clone first gives base.ReplicateTable an object of this table type to
            // return as the replica.
            m_Clone = new PimsTableABMLSUBF();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// System dependet row keywords
        /// </summary>
        public override void LoadSystemKeys()
        {
            // Only one key index is registered, so ParseRowTag compares each row name against a
            // single prefix.
            ArrayList keys = new ArrayList();
            keys.Add(32); //COR_

            // Each entry maps the model's key text at that index to the index itself; ParseRowTag
            // compares row names against the key text, not the number.
            foreach (int i in keys)
                systemRowKeys.Add(m_ParentModel.Keys[i], i);
        }

        /// <summary>
        /// Analysis of the row tag. Only if is set Model.ExtendedTags==false
        /// </summary>
        /// <param name="pRow">given row, which tag (name) has to be analysed</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // Fields added below are appended after whatever the base parse adds, and Generate
            // reads them by position as Field[1] and Field[2].
            base.ParseRowTag(pRow);
            if (!MainModel.Settings.ExtendedTags)
            {
                string rowTag = pRow.Name;
                // systemRowKeys holds only the key that LoadSystemKeys registered, so a row name
                // either starts with it or gets no fields from this method.
                foreach (string rowKey in this.systemRowKeys.Keys)
                {
                    // The comparison is case-sensitive (ignoreCase is false) and uses the model's
                    // English culture, so a row whose prefix differs in case does not match.
                    if (rowTag.StartsWith(rowKey, false, m_ParentModel.englishCulture))
                    {
                        // The key itself becomes Field[0]. Positions are zero-based: with a
                        // four-character key and a ten-character row name, Field[1] takes
                        // characters 4 to 6 and Field[2] takes characters 7 to 9, and anything
                        // after that is ignored.
                        pRow.Field.Add(rowKey);
                        // The row name is cut into three fields: the key, three characters after
                        // the key, and the three characters after those. Generate uses Field[1] as
                        // the output property and Field[2] as the blend. Names shorter than the key
                        // plus six characters throw here.
                        string str = pRow.Name.Substring(rowKey.Length, 3);
                        pRow.Field.Add(str);
                        // The blend follows the three property characters.
                        str = pRow.Name.Substring(rowKey.Length + 3, 3);
                        pRow.Field.Add(str);
                        // Only the first matching key is used; the break keeps any later key from
                        // appending a second set of fields.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Analysis of the column tag. Only if is set Model.ExtendedTags==false
        /// </summary>
        /// <param name="pCol">given column, which tag (name) has to be analysed</param>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);
            if (!MainModel.Settings.ExtendedTags)
            {
                // The whole column name is kept as the column's field. Validate looks this name up
                // in m_ParentModel.Submodels, so each column is expected to name a submodel table.
                pCol.Field.Add(pCol.Name);
            }
        }

        /// <summary>
        /// Rules for table adding global tags (like Global.ModelGlobals variables).
        /// <para>Overrides PimsTable method</para>
        /// </summary>
        protected override void AddGlobalTags()
        {
        }

        /// <summary>
        /// Validation method for this table according gamspimslib rules.
        /// <para>Overrides PimsTable method</para>
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // Once the table is marked as validated, the checks, cell clearing and row removal
            // below do not run again, and true is returned whatever the first result was.
            if (this.IsValidated())
                return true;

            // The base result is what this method returns. The submodel checks below only issue
            // warnings and change data; they never set isValid to false.
            bool isValid = base.Validate();
            // no rows appear, no columns appear - nothing to check
            if (this.Rows.RowList.Count == 0)
            {
                // forget all checks
                if (this.Columns.ColumnList.Count == 0) return isValid;
            }

            // Each column is checked against the submodels. A column whose name matches no
            // submodel loses all its entries, with warning IDS_W766. When the submodel exists, any
            // row that the submodel lacks loses its entry in this column, with warning IDS_W767.
            foreach (PimsTableColumn oCol in this.Columns)
            {
                PimsTable submodelTable = m_ParentModel.Submodels[oCol.Name];

                // Rows are collected first and cleared after the loop, so the entries of
                // oCol.SparseRowEntries do not change while they are being enumerated.
                List<PimsTableRow> delRows = new List<PimsTableRow>();

                if (submodelTable == null)
                {
                    // submodel doesn't exist
                    PimsMessage message1 = new PimsMessage("IDS_W766", new String[] { "ABMLSUBF" }, "", "", new String[] { oCol.Name });
                    // The warning goes to the session-wide message list and names the missing
                    // submodel by the column name; checking moves on to the next column.
                    PimsSession.Singleton.PimsMessages.Add(message1);
                    foreach (PimsTableRow oRow in oCol.SparseRowEntries)
                    {
                        delRows.Add(oRow);
                    }
                }
                else
                {
                    // submodel exist
                    foreach (PimsTableRow oRow in oCol.SparseRowEntries)
                    {
                        // The lookup is by row name, so an ABMLSUBF row must carry the same tag as
                        // a row of the submodel table; a null result means that submodel has no
                        // such row.
                        if (submodelTable.Rows[oRow.Name] == null)
                        {
                            // row from ABMLSUBF doesn't exit in the submodel 
                            PimsMessage message1 = new PimsMessage("IDS_W767", new String[] { "ABMLSUBF" }, oRow.Name, "", new String[] { oRow.Name, submodelTable.TableName });
                            PimsSession.Singleton.PimsMessages.Add(message1);
                            delRows.Add(oRow);
                        }
                    }
                }

                foreach (PimsTableRow oRow in delRows)
                {
                    // Only the cell in this column is set to EMPTYVAL. The row stays in the table
                    // and keeps its entries in other columns.
                    oRow[oCol] = PimsTable.EMPTYVAL;
                }                
            }

            // Rows are gathered in this pass and removed in a second pass, so the Rows collection
            // does not change during the foreach.
            List<PimsTableRow> removed = new List<PimsTableRow>();
            foreach (PimsTableRow oRow in this.Rows)
            {
                // The R test is case-sensitive. For example, a row named R-something whose
                // XTableRow holds two columns is removed, while one holding three columns stays.
                if (oRow.Name.StartsWith("R", false, m_ParentModel.englishCulture) 
                    && oRow.XTableRow.ColCollection.Count <= 2)
                {
                    removed.Add(oRow);
                }
            }
            foreach (PimsTableRow oRow in removed)
            {
                // Removal happens after all column checks, so the warnings for cleared cells in
                // these rows have already been added by then.
                this.Rows.RemoveRow(oRow);
            }
            
            return isValid;
        }

        /// <summary>
        /// Builds the XLP structures for each row and each period, using the correlation whose
        /// output property is the row's Field[1], applied to the blend in Field[2]. Equations and
        /// variables are found or created by name in m_ParentModel.pXLP, so any row or table that
        /// produces the same name shares the same object.
        /// </summary>
        public override bool Generate()
        {
            // The base generation result is returned unchanged; nothing below can turn it false.
            bool isGenerated = base.Generate();
            // A table with neither rows nor columns builds nothing beyond what the base does.
            if (this.Rows.RowList.Count == 0 && this.Columns.ColumnList.Count == 0)
                return isGenerated;

            // These locals are declared outside the loops and reused. xlpPropCalcEq first holds
            // the correlation equation and is later reassigned to the scale and gain/bias
            // equations. xlpVarIn still holds the last input variable when the bound updates after
            // the property loop run.
            XLPEquation xlpPropCalcEq = null;
            XLPVariable xlpPCVarOut = null;
            XLPVariable xlpVarOut2 = null;
            XLPVariable xlpVarIn = null;
            PimsRecursion oRec = null;
            XLPSpOrdSet xlpSpOrdSetOut;

            // tempvalue is only scratch storage for the blend-specific scale, offset, gain and
            // bias arrays read below.
            Double[] tempvalue = new Double[0];
            
            // Each row is compared with the correlations in ABMLCorrTagList order. Field[1] is the
            // output property and Field[2] is the blend.
            foreach (PimsTableRow oRow in this.Rows)
            {                                
                foreach (PimsABMLCorrelation corTag in this.m_ParentModel.Tags.ABMLCorrTagList)
                {
                    int j = 0;
                    // j walks the correlation's output properties. When one equals the row's
                    // Field[1], j becomes the output index passed to the nonlinearity makers and
                    // used to read Gain, Bias, BlendGain and BlendBias.
                    for (j = 0; j < corTag.nOutProps; j++)
                    {
                        if (corTag.OutProps[j] == oRow.Field[1])
                        {
                            // The name is upper-cased, and everything from the first plus sign on
                            // is cut off before the index lookup, so a name BASE+1 is looked up as
                            // BASE. The nonlinearity makers and the option matching still use the
                            // full upper-cased name with its suffix.
                            string corName = corTag.Name.ToUpper();
                            //% User specified Type, change to a Blend type

                            if (corName.Contains("+"))
                            {
                                int strposition = corName.IndexOf("+");
                                corName = corName.Remove(strposition);
                            }

                            // calculate the correlation index
                            int correlationIndex = m_ParentModel.pXLP.GetBMLCorrelationIndex(corName);
                            // A correlation is built only when the XLP knows its base name (an
                            // index of zero or more) or it is user-defined (nCorrUser not zero).
                            // Otherwise the search goes on to later output properties and later
                            // correlations.
                            if (correlationIndex >= 0 || corTag.nCorrUser != 0)
                            {
                                // newTag starts as the output property. It changes to ABMLNewTag's
                                // name when the correlation, or this blend, has any gain other
                                // than 1 or any bias other than 0.
                                string newTag = corTag.OutProps[j];

                                // the following code changes the property at the end of a correlation to a new name.

                                // Check for Gain / Bias / BlendGains / BlendBias -
                                // 1) If all are unity/0 then use original prop name
                                // 2) if ANY are Non-Unity, use ABMLNewTag name
                                if (corTag.Gain[j] != 1.0 ||
                                     corTag.Bias[j] != 0.0 ||
                                     (corTag.BlendGain.ContainsKey(oRow.Field[2]) && corTag.BlendGain[oRow.Field[2]][j] != 1.0) ||
                                     (corTag.BlendBias.ContainsKey(oRow.Field[2]) && corTag.BlendBias[oRow.Field[2]][j] != 0.0))
                                {
                                    newTag = m_ParentModel.ABMLNewTag(corTag.OutProps[j]);
                                }

                                // indexOfGroup is the zero-based position of the period in
                                // PeriodTagList and is passed to GetXlpVar; with three periods it
                                // takes 0, 1 and 2 in turn.
                                int indexOfGroup = 0;
                                int periodCount = 0;
                                foreach (PimsPeriod oPeriod in this.m_ParentModel.Tags.PeriodTagList)
                                {
                                    indexOfGroup = periodCount++;
                                    this.m_ParentModel.PeriodContext = oPeriod;

                                    //check for the blend+period XLPequation
                                    xlpPropCalcEq = m_ParentModel.pXLP.
                                        FindEquationObject(
                                        m_ParentModel.nameConcat(new String[] { "Q", corTag.OutProps[j], oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));

                                    // The equation name works as a once-only guard. When an
                                    // equation of that name already exists, for example from an
                                    // earlier row with the same output property and blend, the
                                    // whole build is skipped. Only the gain/bias step after this
                                    // block then runs for the period.
                                    if (xlpPropCalcEq == null)
                                    {
                                        //make the blend+period XlpEquation
                                        xlpPropCalcEq = m_ParentModel.pXLP.
                                            MakeAddReturnEquation(
                                            m_ParentModel.nameConcat(new String[] { "Q", corTag.OutProps[j], oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));
                                        
                                        //make the blend+period PCVariable
                                        oRec = m_ParentModel.GetRecursion(newTag, oRow.Field[2]);
                                        // The output variable comes from the recursion for newTag
                                        // and the blend when one exists, and is otherwise a Q
                                        // variable named from newTag. The equation, however, is
                                        // named from the original output property.
                                        if (oRec != null)
                                            xlpPCVarOut = oRec.GetXlpVar(m_ParentModel, indexOfGroup);
                                        else
                                            xlpPCVarOut = m_ParentModel.pXLP.MakeAddReturnVariable(
                                                m_ParentModel.nameConcat(new String[] { "Q", newTag, oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));
                                      
                                        XLPNonlinearity xlpNonLin = null;
                                        // Only an index above zero takes the built-in correlation
                                        // path. An index of zero passes the check above but falls
                                        // through to the branches chosen by nCorrUser.
                                        if (correlationIndex > 0)  //user specified type not zero
                                        {                                        
                                            xlpNonLin = null;
                                            XLPVariable xlpTargetVar = null;
                                            // if Quality is Tonelation quality - Pool quality results will be forwarded to QVBL/QWBL variables
                                            PimsRecursion oRec2 = m_ParentModel.GetRecursion(corTag.OutProps[j], oRow.Field[2]);
                                            // When a recursion exists for the output property and
                                            // blend, the target is the pool collector variable for
                                            // this period, created if needed. A WRAP nonlinearity
                                            // then takes both the output variable and the target
                                            // variable.
                                            if (oRec2 != null)
                                            {
                                                xlpTargetVar = m_ParentModel.pXLP.MakeAddReturnVariable(
                                                     m_ParentModel.nameConcat(new String[] { oRec2.PoolCollectorColumn, oPeriod.PeriodName, m_ParentModel.Name }));
                                                xlpNonLin = m_ParentModel.pXLP.MakeNonLinearityFastWRAP(corTag.Name.ToUpper(), (short)j, xlpPropCalcEq, 1);
                                                if (xlpNonLin != null)
                                                {
                                                    m_ParentModel.pXLP.AddNonLinearityVariable(xlpNonLin, xlpPCVarOut);
                                                    m_ParentModel.pXLP.AddNonLinearityVariable(xlpNonLin, xlpTargetVar);
                                                }
                                            }
                                            else
                                            {
                                                // Without a recursion, the quality decides the
                                                // target: QVBL for a volume quality and QWBL for a
                                                // weight quality. These variables are only looked
                                                // up, never created. If none is found, or the
                                                // property is no known quality, no WRAP nonlinearity
                                                // is made.
                                                PimsQuality q = m_ParentModel.Tags.Qualities(corTag.OutProps[j]);
                                                if (q != null && !q.WeightQuality)
                                                {
                                                    // target is volume quality-carrying property
                                                    xlpTargetVar = m_ParentModel.pXLP.FindVariableObject(
                                                         m_ParentModel.nameConcat(new String[] {"QVBL", oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));
                                                }
                                                else if(q!=null)
                                                {
                                                    // target is weight quality-carrying property
                                                    xlpTargetVar = m_ParentModel.pXLP.FindVariableObject(
                                                         m_ParentModel.nameConcat(new String[] {"QWBL", oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));
                                                }

                                                if (xlpTargetVar != null)
                                                {
                                                    xlpNonLin = m_ParentModel.pXLP.MakeNonLinearityFastWRAP(corTag.Name.ToUpper(), (short)j, xlpPropCalcEq, 1);
                                                    if (xlpNonLin != null)
                                                    {
                                                        m_ParentModel.pXLP.AddNonLinearityVariable(xlpNonLin, xlpPCVarOut);
                                                        m_ParentModel.pXLP.AddNonLinearityVariable(xlpNonLin, xlpTargetVar);
                                                    }
                                                }
                                            }                                            
                                                                                        
                                            // The BML form is the fallback whenever no WRAP
                                            // nonlinearity was made, whether no target variable
                                            // was found or the maker returned null. It is made
                                            // with -1 where the WRAP calls pass 1, and it also
                                            // puts a +1 linear coefficient of the output variable
                                            // into the equation.
                                            if (xlpNonLin == null)
                                            {
                                                xlpNonLin = m_ParentModel.
                                                    pXLP.MakeNonLinearityFastBML(corTag.Name.ToUpper(), (short)j, xlpPropCalcEq, -1);

                                                m_ParentModel.pXLP.
                                                    AddNonLinearityVariable(xlpNonLin, xlpPCVarOut);

                                                m_ParentModel.
                                                    NewXLPLinearNonZero(xlpPropCalcEq, xlpPCVarOut, 1);
                                            }

                                            // Unless a nonlinearity was built, the rest of this
                                            // period is skipped, including coefficients, inputs
                                            // and the gain/bias link. indexOfGroup is set again at
                                            // the start of the next period.
                                            if (xlpNonLin == null) continue;

                                            // Special Ordered Set Type 2, defines variable as a piece wise linear funcion
                                            xlpSpOrdSetOut = m_ParentModel.pXLP.MakeSpecialOrderedSet(xlpPCVarOut.Name + "_DP", 7);
                                            // Both the WRAP path and the BML path reach this
                                            // point, so the output variable joins its own _DP
                                            // ordered set in either case.
                                            m_ParentModel.pXLP.AddSpecialOrderedSetVariable(xlpSpOrdSetOut, xlpPCVarOut);
                                        }
                                        else if (corTag.nCorrUser == 1)
                                        {
                                            //ok, making nonlinear correlation here
                                            string tempPCExpression = corTag.PCExpression;
                                            int strIndex;
                                            string tarString;

                                            // Correlation type -5 swaps the roles. Its expression
                                            // is written in the first output property and equated
                                            // to the first input property. Every other type
                                            // substitutes each input property and subtracts the
                                            // output variable.
                                            if (corTag.nCorrType != -5)
                                            {
                                                
                                                for (int i = 0; i < corTag.nInProps; i++)
                                                {
                                                    if (corTag.InProps[i] != null)
                                                    {
                                                        //% We need to remove the exclamation mark from in-properties
                                                        strIndex = tempPCExpression.IndexOf('!');
                                                        // Only the first exclamation mark is checked. If
                                                        // this property's name follows it, every exclamation
                                                        // mark in the expression is removed at once, so
                                                        // later properties find none left.
                                                        if (strIndex >= 0 && tempPCExpression.Substring(strIndex + 1, corTag.InProps[i].Length) == corTag.InProps[i])
                                                        {
                                                            tempPCExpression = tempPCExpression.Replace("!", "");
                                                        }

                                                        tarString = m_ParentModel.nameConcat(new String[] { "Q", corTag.InProps[i], oRow.Field[2], oPeriod.PeriodName, this.m_ParentModel.Name });
                                                        // Each whole-word occurrence of the property name is
                                                        // replaced by the name of its Q variable for this
                                                        // blend, period and model. The \b anchors leave the
                                                        // name untouched where it is part of a longer word.
                                                        tempPCExpression = Regex.Replace(tempPCExpression, "\\b" + corTag.InProps[i] + "\\b", tarString);
                                                    }
                                                }
                                                
                                                // Appending minus the output variable's name turns
                                                // an expression E into E - output. The name goes in
                                                // as plain text, which is why names containing
                                                // operators are reported below.
                                                tempPCExpression = tempPCExpression + "-" + xlpPCVarOut.Name.ToString();
                                                xlpNonLin = m_ParentModel.pXLP.MakeNonLinearityFastNLE(xlpPropCalcEq.Name + "_PC", tempPCExpression, xlpPropCalcEq, 1);
                                                if (xlpNonLin == null) continue;
                                            }
                                            else
                                            {
                                                // Without a first output property there is nothing
                                                // to substitute, so the rest of this period is
                                                // skipped.
                                                if (corTag.OutProps[0] == null) continue;
                                                //% We need to remove the exclamation mark from in-properties
                                                strIndex = tempPCExpression.IndexOf('!');
                                                if (strIndex >= 0 && tempPCExpression.Substring(strIndex + 1, corTag.OutProps[0].Length) == corTag.OutProps[0])
                                                {
                                                    tempPCExpression = tempPCExpression.Replace("!", "");
                                                }
                                                tarString = m_ParentModel.nameConcat(new String[] { "Q", corTag.OutProps[0], oRow.Field[2], oPeriod.PeriodName, this.m_ParentModel.Name });
                                                tempPCExpression = Regex.Replace(tempPCExpression, "\\b" + corTag.OutProps[0] + "\\b", tarString);
                                                
                                                //% output NLE relationship:
                                                //% xlpPropCalcEq = Q[corTag.outProps[0], blend, Period] = PCExpression
                                                
                                                if (corTag.InProps[0] == null) continue;

                                                tarString = m_ParentModel.nameConcat(new String[] { "Q", corTag.InProps[0], oRow.Field[2], oPeriod.PeriodName, this.m_ParentModel.Name });
                                                // Here the first input property's Q variable is the
                                                // term subtracted, so the expression in the first
                                                // output property is set against that input.
                                                tempPCExpression = tempPCExpression + "-" + tarString;
                          
                                                xlpNonLin = m_ParentModel.pXLP.
                                                    MakeNonLinearityFastNLE(xlpPropCalcEq.Name + "_PC", tempPCExpression, xlpPropCalcEq, 1);
                                                if (xlpNonLin == null) continue;
                                            }
                                            

                                            // The output variable is attached to the nonlinearity
                                            // here; input variables are attached later, in the
                                            // property loop.
                                            m_ParentModel.pXLP.
                                                AddNonLinearityVariable(xlpNonLin, xlpPCVarOut);

                                            // The output variable name was written into the
                                            // expression text, so a name containing an operator is
                                            // reported as error IDS_E748. The build still
                                            // continues.
                                            if (m_ParentModel.ContainsOperator(xlpPCVarOut.Name))
                                            {
                                                PimsMessage m = new PimsMessage("IDS_E748", new String[] { "ABMLSUBF" }, newTag, "", new String[] { xlpPCVarOut.Name, "ABMLSUBF with Property Calculator expression" });
                                                PimsSession.Singleton.PimsMessages.Add(m);
                                            }
                                           
                                        }
                                        else if (corTag.nCorrUser == 2)
                                        {
                                            // This nonlinearity is made from the type code passed
                                            // here with -1, and the output variable gets a +1
                                            // linear coefficient in the same equation.
                                            xlpNonLin = m_ParentModel.pXLP.MakeNonLinearityFast(0x000A, xlpPropCalcEq, -1);
                                            if (xlpNonLin == null) continue;

                                            //make xlpPCVarOut equal to
                                            this.m_ParentModel.
                                                NewXLPLinearNonZero(xlpPropCalcEq, xlpPCVarOut, 1);

                                            // Special Ordered Set Type 2, defines variable as a piece wise linear funcion
                                            xlpSpOrdSetOut = m_ParentModel.pXLP.MakeSpecialOrderedSet(xlpPCVarOut.Name + "_DP", 7);
                                            m_ParentModel.pXLP.AddSpecialOrderedSetVariable(xlpSpOrdSetOut, xlpPCVarOut);

                                            //looking for a QIND
                                            foreach (PimsQualityIndex oIndexTag in m_ParentModel.Tags.QualityIndexList)
                                            {
                                                // A matching quality index supplies the piecewise
                                                // points: all X values first, then all Y values. The
                                                // loop does not stop at the first match, so every
                                                // matching index adds its values.
                                                if (oIndexTag.QualityName == corTag.InProps[0])
                                                {
                                                    for (int i = 0; i < oIndexTag.NValues; i++)
                                                    {
                                                        m_ParentModel.pXLP.AddNonLinearityValue(xlpNonLin, oIndexTag.Xvalues[i]);
                                                    }
                                                    for (int i = 0; i < oIndexTag.NValues; i++)
                                                    {
                                                        m_ParentModel.pXLP.AddNonLinearityValue(xlpNonLin, oIndexTag.Yvalues[i]);
                                                    }
                                                }
                                                // in case of inverse QIND
                                                else if (oIndexTag.Name == corTag.InProps[0])
                                                {
                                                    // When the input property names the index itself
                                                    // rather than its quality, the order is reversed,
                                                    // with Y values before X values, giving the inverse
                                                    // mapping.
                                                    for (int i = 0; i < oIndexTag.NValues; i++)
                                                    {
                                                        m_ParentModel.pXLP.AddNonLinearityValue(xlpNonLin, oIndexTag.Yvalues[i]);
                                                    }
                                                    for (int i = 0; i < oIndexTag.NValues; i++)
                                                    {
                                                        m_ParentModel.pXLP.AddNonLinearityValue(xlpNonLin, oIndexTag.Xvalues[i]);
                                                    }
                                                }
                                            }                                            
                                        }                                        

                                        // then coeffitients
                                        for (int i = 0; i < corTag.nCoeffs; i++)
                                        {
                                            // coefValue starts as EMPTYVAL, which marks that no
                                            // option value was found; the option search below may
                                            // replace it with a value for this blend.
                                            double coefValue = PimsTable.EMPTYVAL;
                                            //look for the pseudo blend - if exists use it value rather than the correlation one
                                            if (corTag.Coeffs[i] != null)
                                            {
                                                // Options are the ABMLOption tags recorded by
                                                // ABMLOPT validation. An option matches when its
                                                // correlation name equals the full upper-cased
                                                // correlation name and its option name equals this
                                                // coefficient. Its BlendValue is keyed by blend
                                                // name, so Field[2] picks this blend's value.
                                                foreach (PimsABMLOption optTag in this.m_ParentModel.Tags.ABMLOptionTagList)
                                                {
                                                    if (optTag.ABMLCorrName == corTag.Name.ToUpper() && corTag.Coeffs[i] == optTag.OptionName)
                                                    {
                                                        // When the option has no value for this blend,
                                                        // coefValue is reset to EMPTYVAL so the correlation
                                                        // value is used.
                                                        if (!optTag.BlendValue.TryGetValue(oRow.Field[2], out coefValue))
                                                            coefValue = PimsTable.EMPTYVAL;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (coefValue != PimsTable.EMPTYVAL)
                                            {
                                                m_ParentModel.pXLP.AddNonLinearityValue(xlpNonLin, coefValue);
                                            }
                                            else
                                            {
                                                // Without an option value the correlation's own
                                                // value is used, except that the first coefficient
                                                // is left out when it is named MONOTONE or SKIP_GEN.
                                                // For example, coefficients MONOTONE then A add only
                                                // A's value, while A then MONOTONE add both values.
                                                if (i > 0 || (corTag.Coeffs[i] != "MONOTONE" && corTag.Coeffs[i] != "SKIP_GEN"))
                                                {
                                                    m_ParentModel.pXLP.AddNonLinearityValue(xlpNonLin, (Double)corTag.CoeffValues[i]);
                                                }
                                            }
                                        }

                                        // then properties
                                        for (int i = 0; i < corTag.nInProps; i++)
                                        {
                                            string inPropName = corTag.InProps[i];
                                            if (corTag.InProps[i] != null)
                                            {
                                                // inPropNameRep is the name the correlation reads.
                                                // It becomes ABMLNewTag's name when the correlation,
                                                // or this blend, has any scale other than 1 or any
                                                // offset other than 0.
                                                string inPropNameRep = inPropName;

                                                // Check for Scales / Offsets / BlendScales / Blend Offsets -
                                                // 1) If all are unity/0 then use original prop name
                                                // 2) if ANY are Non-Unity, use ABMLNewTag name
                                                if (corTag.Scale[i] != 1.0 ||
                                                     corTag.Offset[i] != 0.0 ||
                                                     (corTag.BlendScale.ContainsKey(oRow.Field[2]) && corTag.BlendScale[oRow.Field[2]][i] != 1.0) ||
                                                     (corTag.BlendOffset.ContainsKey(oRow.Field[2]) && corTag.BlendOffset[oRow.Field[2]][i] != 0.0))
                                                {
                                                    inPropNameRep = m_ParentModel.ABMLNewTag(inPropName);
                                                }

                                                // if Quality is Tonelation quality - Pool quality results will be forwarded to QVBL/QWBL variables
                                                oRec = m_ParentModel.GetRecursion(inPropNameRep, oRow.Field[2]);
                                                // The input variable comes from the recursion for
                                                // the possibly renamed property and blend, or is
                                                // otherwise a Q variable of that name, created if
                                                // needed.
                                                if (oRec != null)
                                                    xlpVarIn = oRec.GetXlpVar(m_ParentModel, indexOfGroup);
                                                else
                                                    xlpVarIn = m_ParentModel.pXLP.MakeAddReturnVariable(
                                                        m_ParentModel.nameConcat(new String[] { "Q", inPropNameRep, oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));

                                                // setting scale and bias offset for independent blend
                                                // independent_blend_prop is connected with blend_prop via an equation
                                                double scale = corTag.Scale[i];
                                                double offset = corTag.Offset[i];

                                                tempvalue = new double[corTag.nInProps];
                                                // Blend-specific arrays replace the correlation
                                                // defaults. If BlendScale has an entry for this
                                                // blend, its value at i is used instead of Scale[i],
                                                // and BlendOffset works the same way for offsets.
                                                if (corTag.BlendScale.ContainsKey(oRow.Field[2]))
                                                {
                                                    tempvalue = corTag.BlendScale[oRow.Field[2]];
                                                    scale = tempvalue[i];
                                                }
                                                if (corTag.BlendOffset.ContainsKey(oRow.Field[2]))
                                                {
                                                    tempvalue = corTag.BlendOffset[oRow.Field[2]];
                                                    offset = tempvalue[i];
                                                }

                                                // With scale 1 and offset 0 the input variable is
                                                // attached directly. Otherwise it is also placed in
                                                // its own _DP ordered set and tied to the original
                                                // property by an equation.
                                                if (scale == 1.0 && offset == 0.0)
                                                {
                                                    m_ParentModel.pXLP.AddNonLinearityVariable(xlpNonLin, xlpVarIn);
                                                }
                                                else
                                                {
                                                    m_ParentModel.pXLP.AddNonLinearityVariable(xlpNonLin, xlpVarIn);
                                                    
                                                    xlpSpOrdSetOut = m_ParentModel.pXLP.MakeSpecialOrderedSet(xlpVarIn.Name + "_DP", 7);
                                                    m_ParentModel.pXLP.AddSpecialOrderedSetVariable(xlpSpOrdSetOut, xlpVarIn);

                                                    xlpPropCalcEq = m_ParentModel.pXLP.
                                                        FindEquationObject(m_ParentModel.nameConcat(new String[] { "Q", inPropNameRep, oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));

                                                    // The scale equation is built once per renamed
                                                    // property, blend and period. If it already exists,
                                                    // nothing beyond the attach above is added.
                                                    if (xlpPropCalcEq == null)
                                                    {

                                                        // not created yet
                                                        xlpPropCalcEq = m_ParentModel.pXLP.
                                                            MakeAddReturnEquationNew(m_ParentModel.nameConcat(new String[] { "Q", inPropNameRep, oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));
                                                                                                                
                                                        // properties can be pool qualities or attributes, the "normal" properties of recursion...
                                                        oRec = m_ParentModel.GetRecursion(inPropName, oRow.Field[2]);
                                                        if (oRec != null)
                                                            xlpVarOut2 = oRec.GetXlpVar(m_ParentModel, indexOfGroup);
                                                        else
                                                            xlpVarOut2 = m_ParentModel.pXLP.MakeAddReturnVariable(
                                                                m_ParentModel.nameConcat(new String[] { "Q", inPropName, oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));

                                                        // The equation reads renamed - scale*original =
                                                        // offset, so renamed = scale*original + offset. With
                                                        // scale 2 and offset 3, an original value of 4 gives
                                                        // 11.
                                                        m_ParentModel.NewXLPLinearNonZero(xlpPropCalcEq, xlpVarOut2, -scale);
                                                        m_ParentModel.NewXLPLinearNonZero(xlpPropCalcEq, xlpVarIn, 1);

                                                        xlpPropCalcEq.RHS = offset;

                                                        // backconnection using twin field
                                                        xlpVarIn.LowerBnd = xlpVarOut2.LowerBnd * scale;
                                                        // Upper bound and value follow the same rule as the
                                                        // lower bound above: the original times scale, with
                                                        // no offset added. Scale 2 and original bounds 1 to
                                                        // 5 give 2 to 10.
                                                        xlpVarIn.UpperBnd = xlpVarOut2.UpperBnd * scale;
                                                        xlpVarIn.Value = xlpVarOut2.Value * scale;
                                                    }

                                                }

                                             // not wanted if the variable is a Propery Calculator or Quality Index, we need the value
                                            PimsQuality inQuality = m_ParentModel.Tags.Qualities(inPropName);
                                            // When the input property is no known quality, its
                                            // variable's value and both bounds are set to 0,
                                            // fixing it at zero. This also applies to variables
                                            // taken from a recursion.
                                            if (inQuality == null)
                                            {
                                                double newValue = 0.0;
                                                xlpVarIn.Value = newValue;
                                                xlpVarIn.UpperBnd = newValue;
                                                xlpVarIn.LowerBnd = newValue;
                                            }
                                            }
                                        }

                                        // adding the nonlinearity to the equation
                                        m_ParentModel.pXLP.AddNonLinearity(xlpNonLin);

                                        // Update bounds of property with bounds of property calculator output
                                        if (corTag.nCorrUser == 1 && corTag.nInProps == 1)
                                        {
                                            // With a single user-expression input, bounds are
                                            // carried between the property calculator and the
                                            // correlation. If the calculator for the input
                                            // property computes newTag, the input and output
                                            // variables are passed in that order. Otherwise a
                                            // calculator for newTag that computes the input
                                            // property gets them in reverse order.
                                            PimsPropertyCalculator propCalc = m_ParentModel.Tags.
                                                        PropCalcs(corTag.InProps[0]);

                                            if (propCalc != null && propCalc.StrArgs[0] == newTag)       //the calculating property is an inprop
                                            {
                                                m_ParentModel.UpdateBoundsPropCalcNonlin(propCalc, xlpVarIn, xlpPCVarOut, oRow.Field[2]);
                                            }
                                            else
                                            {
                                                propCalc = m_ParentModel.Tags.PropCalcs(newTag);
                                                if (propCalc != null && propCalc.StrArgs[0] == corTag.InProps[0]) //the calculating property is an outprop
                                                {
                                                    m_ParentModel.UpdateBoundsPropCalcNonlin(propCalc, xlpPCVarOut, xlpVarIn, oRow.Field[2]);
                                                }
                                            }
                                        }
                                        else if (corTag.nCorrUser == 2)
                                        {
                                            // Quality-index correlations do the same with the
                                            // index. When the index named by the first input
                                            // property has newTag as its quality, the input and
                                            // output variables are passed in that order. Otherwise
                                            // an index named newTag over the input property gets
                                            // them reversed.
                                            PimsQualityIndex index = m_ParentModel.Tags.QualityIndexes(corTag.InProps[0]);
                                            if (index != null && index.QualityName == newTag)  //the calculating property is an in prop (?)
                                            {
                                                m_ParentModel.UpdateBoundsIndexNonlin(index.QualityName, xlpVarIn, xlpPCVarOut);
                                            }
                                            else
                                            {
                                                index = m_ParentModel.Tags.QualityIndexes(newTag);
                                                if (index != null && index.QualityName == corTag.InProps[0])   //the calculating property is an out prop
                                                {
                                                    m_ParentModel.UpdateBoundsIndexNonlin(index.QualityName, xlpPCVarOut, xlpVarIn);
                                                }
                                            }
                                        }
                                    }
                                    // setting scale and bias offset for independent blend
                                    double gain = corTag.Gain[j];
                                    // Gain and bias are read every period, even when the equation
                                    // block above was skipped. Blend-specific BlendGain and
                                    // BlendBias values at index j replace the correlation
                                    // defaults.
                                    double bias = corTag.Bias[j];
                                    tempvalue = new double[corTag.nOutProps];
                                    if (corTag.BlendGain.ContainsKey(oRow.Field[2]))
                                    {
                                        tempvalue = corTag.BlendGain[oRow.Field[2]];
                                        gain = tempvalue[j];
                                    }
                                    if (corTag.BlendBias.ContainsKey(oRow.Field[2]))
                                    {
                                        tempvalue = corTag.BlendBias[oRow.Field[2]];
                                        bias = tempvalue[j];
                                    }

                                    // Only a gain other than 1 or a bias other than 0 needs the
                                    // link equation; with gain 1 and bias 0 nothing is added here.
                                    if (gain != 1.0 || bias != 0.0)
                                    {
                                        // we need to create a new output variable

                                        // if Quality is Tonelation quality - Pool quality results will be forwarded to QVBL/QWBL variables
                                        oRec = m_ParentModel.GetRecursion(newTag, oRow.Field[2]);
                                        if (oRec != null)
                                            xlpVarOut2 = oRec.GetXlpVar(m_ParentModel, indexOfGroup);
                                        else
                                            xlpVarOut2 = m_ParentModel.pXLP.MakeAddReturnVariable(
                                                m_ParentModel.nameConcat(new String[] { "Q", newTag, oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));


                                        xlpPropCalcEq = m_ParentModel.pXLP.
                                            FindEquationObject(m_ParentModel.nameConcat(new String[] { "Q", newTag, oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));

                                        // The link equation is built once per newTag, blend and
                                        // period; if it already exists, nothing more is added.
                                        if (xlpPropCalcEq == null)
                                        {

                                            // not created yet
                                            xlpPropCalcEq = m_ParentModel.pXLP.
                                                MakeAddReturnEquationNew(m_ParentModel.nameConcat(new String[] { "Q", newTag, oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));

                                            // we need to create a new input variable
                                            // if Quality is Tonelation quality - Pool quality results will be forwarded to QVBL/QWBL variables
                                            oRec = m_ParentModel.GetRecursion(corTag.OutProps[j], oRow.Field[2]);
                                            if (oRec != null)
                                                xlpVarIn = oRec.GetXlpVar(m_ParentModel, indexOfGroup);
                                            else
                                                xlpVarIn = m_ParentModel.pXLP.MakeAddReturnVariable(
                                                    m_ParentModel.nameConcat(new String[] { "Q", corTag.OutProps[j], oRow.Field[2], oPeriod.PeriodName, m_ParentModel.Name }));

                                            // The equation reads newTag - gain*original = bias, so
                                            // newTag = gain*original + bias. With gain 0.5 and
                                            // bias 1, an original value of 8 gives 5.
                                            m_ParentModel.NewXLPLinearNonZero(xlpPropCalcEq, xlpVarIn, -gain);
                                            m_ParentModel.NewXLPLinearNonZero(xlpPropCalcEq, xlpVarOut2, 1);

                                            xlpPropCalcEq.RHS = bias;

                                            // backconnection using twin field
                                            xlpVarOut2.LowerBnd = xlpVarIn.LowerBnd * gain;
                                            // As with the lower bound above, the newTag variable's
                                            // upper bound and value are the original's times gain,
                                            // with no bias added. Gain 0.5 and original bounds 4
                                            // to 8 give 2 to 4.
                                            xlpVarOut2.UpperBnd = xlpVarIn.UpperBnd * gain;
                                            xlpVarOut2.Value = xlpVarIn.Value * gain;
                                        }
                                    }
                                    // This is not reached after the continue statements above; the
                                    // next period sets indexOfGroup from periodCount at its start.
                                    indexOfGroup++;
                                }
                                // Leaving the j loop here keeps j below nOutProps, so the check
                                // after the loop also ends the correlation search. Each row
                                // therefore uses only the first correlation built for its output
                                // property.
                                break;
                            }
                        }
                    }

                    // continue if we have found correlation file
                    if (j != corTag.nOutProps) break;


                }
                
            }

            return isGenerated;
        }
    }
}
