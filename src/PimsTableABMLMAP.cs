using System;

using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// PIMS ABMLMAP table - represents A-B property mapping table of DSM
    /// </summary>
    public class PimsTableABMLMAP : PimsTableStandard
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Model"> </param>
        /// <param name="Data">Array of string elements - FLATFILE data</param>
        public PimsTableABMLMAP(PimsModel Model, Array Data) : base(Model, "ABMLMAP", Data) { }
       
        /// <summary>
        /// Empty constructor
        /// </summary>
        protected PimsTableABMLMAP() : base() { }

        /// <summary>
        /// Replicate table with different name
        /// </summary>
        /// <param name="replicaName">Name of the replica</param>
        /// <returns>replica of this table</returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // The clone has to be assigned before the base call, which fills it and returns it
            // under the new name.
            m_Clone = new PimsTableABMLMAP();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Analysis of the row tag. Only if is set Model.ExtendedTags==false
        /// </summary>
        /// <param name="pRow">given row, which tag (name) has to be analysed</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // The base parse runs first, so the fields added here follow whatever the base put in
            // Field.
            base.ParseRowTag(pRow);
            if (!MainModel.Settings.ExtendedTags)
            {
                if (pRow.Name.Length > 3)
                {
                    // Without extended tags, the first three characters go into Field[0] and the
                    // rest into Field[1]. For example, "ABCDEF" gives "ABC" and "DEF". Names of
                    // three characters or fewer get no fields, so Generate would fail when it
                    // reads Field[0].
                    pRow.Field.Add(pRow.Name.Substring(0, 3));
                    pRow.Field.Add(pRow.Name.Substring(3));

                    pRow.Quality.Add(pRow.Field[0]);
                    pRow.Quality.Add(pRow.Field[1]);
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
                pCol.Field.Add(pCol.Name);

                // This reads Field[1] while only one field is added here, so it depends on the
                // base parse having put an entry in Field first.
                pCol.Material.Add(pCol.Field[1]);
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
            bool isValid = base.Validate();

            // no rows appear, no columns appear - nothing to check
            if (this.Rows.RowList.Count == 0)
            {
                // forget all checks
                if (this.Columns.ColumnList.Count == 0) return isValid;
            }

            return isValid;
        }

        /// <summary>
        /// Local table generation
        /// </summary>
        /// <returns></returns>
        public override bool Generate()
        {
            // The base generation always runs, and its result is what this method returns. Nothing
            // added below changes that result.
            bool isGenerated = base.Generate();

            if (this.Rows.RowList.Count == 0 && this.Columns.ColumnList.Count == 0)
                return isGenerated;

            XLPVariable xlpVarOut, xlpVarIn;
            XLPEquation xlpEquation;
            foreach (PimsTableRow oRow in this.Rows)
            {
                foreach (PimsTableColumn matCol in oRow.SparseColumnEntries)
                {
                    // Columns whose name is not a known material are skipped without any message.
                    PimsMaterial oMat = this.m_ParentModel.Tags.Materials(matCol.Name);
                    if (oMat != null)
                    {
                        // i is the zero-based position of the period in PeriodTagList. It keeps
                        // recursion variables in step with the period context set on the next
                        // lines.
                        int i = -1;
                        foreach (PimsPeriod oPeriod in this.m_ParentModel.Tags.PeriodTagList)
                        {
                            i++;
                            // The period context must be set before GetRecursion and variable
                            // lookup, because both are evaluated for the current period.
                            this.m_ParentModel.PeriodContext = oPeriod;

                            // A recursion variable for the mapped property is used when one
                            // exists. Otherwise the plain variable named Q + property + material +
                            // period is looked up.
                            PimsRecursion oRec = this.m_ParentModel.GetRecursion(oRow.Field[0], oMat.Name);
                            if (oRec != null)
                                xlpVarOut = oRec.GetXlpVar(this.m_ParentModel, i);
                            else xlpVarOut = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat(new String[] { "Q", oRow.Field[0], oMat.Name, oPeriod.PeriodName }));

                            PimsRecursion oRec2 = this.m_ParentModel.GetRecursion(oRow.Field[1], oMat.Name);
                            if (oRec2 != null)
                                xlpVarIn = oRec2.GetXlpVar(this.m_ParentModel, i);
                            else xlpVarIn = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat(new String[] { "Q", oRow.Field[1], oMat.Name, oPeriod.PeriodName }));

                            // The equation takes the name of the output variable. This ties the
                            // mapping row to that variable's own balance.
                            xlpEquation = m_ParentModel.pXLP.GetXLPEquation(xlpVarOut.Name);

                            // These two calls add -1·out + 1·in to that equation, linking property
                            // Field[0] to property Field[1] for this material and period.
                            m_ParentModel.pXLP.NewXLPLinearNonZero(xlpEquation, xlpVarOut, -1);
                            m_ParentModel.pXLP.NewXLPLinearNonZero(xlpEquation, xlpVarIn, 1);
                        }
                    }
                }
            }

            return isGenerated;
        }

    }
}
