/*
 * Reads the PBONUS table, whose row tags name a pair of materials and whose columns name
 * qualities. Validate checks each row against BLNMIX and each column against INTERACT, and drops
 * rows whose pair cannot be resolved. Generate turns every nonzero entry into a variable with
 * fixed bounds, then multiplies it with the pair's B variable into spec, recursion, e-prefixed and
 * group equations for each period. Generate sets the model's PeriodContext for each period and
 * counts periods so that recursion variables are fetched by period index. Both methods read the
 * Field lists filled by the tag parsing overrides.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// PimsTablePBONUS PIMS Problem Table (Standard)
    /// </summary>
    public class PimsTablePBONUS : PimsTableStandard
    {
        #region Constructors

        /// <summary>
        /// Construct from table name and data array
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="Data"></param>
        public PimsTablePBONUS(PimsModel Model, System.Array Data)
            :
            base(Model, "PBONUS", Data)
        {
            // Sets this table's place in the validation report grouping.
            ValidationReportGroupOrder = "95000";
        }

        /// <summary>
        /// Default (Parameterless) constructor
        /// </summary>
        protected PimsTablePBONUS()
        {
        }
        #endregion

        #region Overridden Methods

        /// <summary>
        /// Replicate a table
        /// </summary>
        /// <param name="replicaName"></param>
        /// <returns></returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // Seeds m_Clone with an empty PimsTablePBONUS before base.ReplicateTable runs, using
            // the protected parameterless constructor, so the base replication has an instance of
            // this subclass to work on.
            m_Clone = new PimsTablePBONUS();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// PimsTablePBONUS specific parsing
        /// </summary>
        /// <param name="pRow"></param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // Base parsing runs first. With extended tags it must already have put the two
            // material tags into Field[0] and Field[1], because they are indexed directly here.
            base.ParseRowTag(pRow);
            if (MainModel.Settings.ExtendedTags)
            {
                pRow.Material.Add(pRow.Field[0]);
                pRow.Material.Add(pRow.Field[1]);
            }
            else if (pRow.Name.Length > 3)
            {
                // With short tags the row name is split after its third character: "ABCDEF" gives
                // Field "ABC" and "DEF". Names of three characters or fewer get no fields here,
                // and Validate rejects such rows when Field.Count is below 2.
                pRow.Field.Add(pRow.Name.Substring(0, 3));
                pRow.Field.Add(pRow.Name.Substring(3));
                pRow.Material.Add(pRow.Field[0]);
                pRow.Material.Add(pRow.Field[1]);
            }
        }

        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);
            if (MainModel.Settings.ExtendedTags)
            {
                // Each column names one quality. That is the first extended-tag field, or with
                // short tags the whole column name, copied into Field first.
                pCol.Quality.Add(pCol.Field[0]);
            }
            else
            {
                pCol.Field.Add(pCol.Name);
                pCol.Quality.Add(pCol.Field[0]);
            }
        }

        /// <summary>
        /// PimsTablePBONUS specific validation
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // The base result carries through, and the checks below can only turn it false.
            bool validate = base.Validate();

            // This table is purely optional, so if it is empty then let's get out
            if (Rows.RowList.Count == 0 || Columns.ColumnList.Count == 0)
            {
                return validate;
            }

            // Rows and columns here refer to BLNMIX rows and columns. An empty BLNMIX therefore
            // fails the table with IDS_E265, and the rows are not checked one by one.
            PimsTable pimsBLNMIX = m_ParentModel.BLNMIX;
            if (pimsBLNMIX.Rows.RowList.Count == 0 || pimsBLNMIX.Columns.ColumnList.Count == 0)
            {
                validate = false;
                PimsMessage pM = new PimsMessage("IDS_E265", new string[0], "", "", "BLNMIX");
                PimsSession.Singleton.PimsMessages.Add(pM);
            }
            else
            {
                // Bad rows are collected and removed after the loop, so the Rows enumeration is
                // not changed while it runs.
                System.Collections.ArrayList rowDeleteList = new System.Collections.ArrayList();
                foreach (PimsTableRow pRow in Rows)
                {
                    // A row fails when it has fewer than two fields or its first field is not a
                    // BLNMIX row. Short-circuiting stops Field[0] being read when Field is too
                    // short, and the message reports Field[0] only when it exists.
                    if (pRow.Field.Count < 2 || pimsBLNMIX.Rows[pRow.Field[0]] == null)
                    {
                        validate = false;
                        PimsMessage pM = new PimsMessage("IDS_W651", new string[0], pRow.Name, "", pRow.Field.Count > 0 ? pRow.Field[0] : pRow.Name, "PBONUS");
                        PimsSession.Singleton.PimsMessages.Add(pM);
                        rowDeleteList.Add(pRow);
                    }
                    else if (pimsBLNMIX.Columns[pRow.Field[1]] == null)
                    {
                        validate = false;
                        PimsMessage pM = new PimsMessage("IDS_W657", new string[0], pRow.Name, "", pRow.Field[1], "PBONUS");
                        PimsSession.Singleton.PimsMessages.Add(pM);
                        rowDeleteList.Add(pRow);
                    }
                }
                foreach (PimsTableRow pRow in rowDeleteList)
                {
                    // Rejected rows leave the table, and the validation result stays false.
                    tableRowCollection.RemoveRow(pRow);
                }

                // A PBONUS column that shares its name with any INTERACT column is reported as
                // IDS_E476. The column is kept; only the result turns false.
                if (m_ParentModel.INTERACT != null)
                {
                    foreach (PimsTableColumn pCol in m_ParentModel.INTERACT.Columns)
                    {
                        if (Columns[pCol.Name] != null)
                        {
                            validate = false;
                            PimsMessage pM = new PimsMessage("IDS_E476", new string[0], "", pCol.Name, pCol.Name);
                            PimsSession.Singleton.PimsMessages.Add(pM);
                        }
                    }
                }
            }
            return validate;
        }

        /// <summary>
        /// PimsTablePBONUS specific XLP generation with bilinear terms
        /// </summary>
        /// <returns></returns>
        public override bool Generate()
        {
            string mixName = "";
            ManagedXLP.XLPEquation xlpEq;
            ManagedXLP.XLPVariable Q;
            ManagedXLP.XLPVariable backoutVar;

            // The base.Generate result is kept as this method's return value. Generation below
            // goes ahead whatever that result was.
            bool validate = base.Generate();

            // This table is purely optional, so if it is empty then let's get out
            if (Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0)
            {
                // This exit needs both rows and columns to be empty, unlike Validate, which exits
                // when either one is empty.
                return validate;
            }

            PimsRecursion pRec;
            // BLNXXX supplies weighting values per material, and BLNSPEC decides which spec
            // equations receive bonus terms. Both are fetched once for all entries.
            PimsTable pimsXXX = m_ParentModel.GetTable("BLNXXX");
            PimsTable pimsSPEC = m_ParentModel.GetTable("BLNSPEC");

            foreach (PimsTableColumn pCol in Columns)
            {
                // Columns whose name is not a quality tag are skipped entirely.
                PimsQuality pQual = m_ParentModel.Tags.Qualities(pCol.Name);
                if (pQual != null)
                {
                    foreach (PimsTableRow pRow in pCol.SparseRowEntries)
                    {
                        // Just to be safe ...
                        if (pRow[pCol] != 0)
                        {
                            // Both materials come from the row's parsed fields. pMat1 drives the
                            // weighting and the SPG recursion; pMat2 drives the spec column, the
                            // quality recursion and the group membership.
                            PimsMaterial pMat1 = m_ParentModel.Tags.Materials(pRow.Field[0]);
                            PimsMaterial pMat2 = m_ParentModel.Tags.Materials(pRow.Field[1]);

                            // A gas first material switches the factor from XVTW to GVTW. The
                            // chosen value is used both in the fixed weight and as the trilinear
                            // coefficient below.
                            double XVTW = m_ParentModel.Settings.XVTW;

                            if (pMat1 != null && pMat1.IsGas)
                            {
                                XVTW = m_ParentModel.Settings.GVTW;
                            }

                            // FOR EACH PERIOD...
                            int periodCount = 0;
                            // periodCount is the position of pPer in PeriodTagList. It is passed
                            // to GetXlpVar to pick that period's recursion variable.
                            foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                            {
                                // Sets the model's current period before the lookups of this
                                // iteration.
                                m_ParentModel.PeriodContext = pPer;
                                // Q is looked up, not created. An entry only adds terms in periods
                                // where the B variable for this material pair already exists, and
                                // other periods are skipped.
                                Q = m_ParentModel.pXLP.FindVariableObject(m_ParentModel.nameConcat("B", pMat1.Name, pMat2.Name, pPer.PeriodName, m_ParentModel.Name));
                                if (Q != null)
                                {
                                    ManagedXLP.XLPVariable X = null;
                                    // weight stays 1 for qualities that are not weight qualities.
                                    // Only the weighted branches read it.
                                    double weight = 1;
                                    if (pQual.WeightQuality)
                                    {
                                        // The BLNXXX row named by material plus period is tried
                                        // first. If it is absent, or holds 1e+30 in the Keys[3]
                                        // column, the row named by the material alone is used.
                                        PimsTableRow pRowXXX1 = pimsXXX.Rows[m_ParentModel.nameConcat(pMat1.Name, pPer.PeriodName)];
                                        PimsTableColumn pColXXX = pimsXXX.Columns[m_ParentModel.Keys[3]];
                                        if (pRowXXX1 == null || pRowXXX1[pColXXX] == 1e+30)
                                        {
                                            pRowXXX1 = pimsXXX.Rows[pMat1.Name];
                                        }
                                        // Precedence is XVTW times the BLNXXX value, then the
                                        // material's own VTW, then XVTW alone. For example, XVTW 2
                                        // and a BLNXXX value of 0.8 give weight 1.6.
                                        if (pRowXXX1 != null && pColXXX != null && pRowXXX1[pColXXX] != PimsTable.EMPTYVAL)
                                        {
                                            weight = XVTW * pRowXXX1[pColXXX];
                                        }
                                        else if (pMat1 != null)
                                        {
                                            weight = pMat1.VTW;
                                        }
                                        else
                                        {
                                            weight = XVTW;
                                        }
                                    }

                                    // First, the total blend equation (contribution from each blend stock / total contribution from all blendstocks) 
                                    // SUM(x,qt)= wt * X(s1,pr,sc,s2,pr) * Q(pt,s1,s2)
                                    // with recursion = F*SPG(s1,pr,p*) * X(s1,pr,sc,s2,pr) * Q(pt,s1,s2)

                                    // There are two versions of these, based on X1 and X2
                                    for (int i = 0; i < 2; i++)
                                    {
                                        // Pass 0 uses the X-prefixed spec row for the quality and
                                        // pass 1 the N-prefixed one. Each pass is checked on its
                                        // own, so one entry can feed two equations.
                                        if (i == 0)
                                        {
                                            mixName = m_ParentModel.nameConcat("X", pQual.Name);
                                        }
                                        else
                                        {
                                            mixName = m_ParentModel.nameConcat("N", pQual.Name);
                                        }
                                        // A spec counts when BLNSPEC holds a non-empty value in
                                        // the pMat2 column, either on the plain row or on the row
                                        // suffixed with the period name.
                                        PimsTableRow pRowSPEC = pimsSPEC.Rows[mixName];
                                        PimsTableRow pRowSPECPer = pimsSPEC.Rows[m_ParentModel.nameConcat(mixName, pPer.PeriodName)];
                                        PimsTableColumn pColSPEC = pimsSPEC.Columns[pMat2.Name];
                                        if ((pColSPEC != null && pRowSPEC != null && pRowSPEC[pColSPEC] != PimsTable.EMPTYVAL)
                                            || (pRowSPECPer != null && pRowSPECPer[pColSPEC] != PimsTable.EMPTYVAL))
                                        {
                                            // X is created only when first needed, with both
                                            // bounds and its value set to the table entry, so it
                                            // acts as a fixed coefficient. Later blocks in the
                                            // same period reuse it.
                                            if (X == null)
                                            {
                                                X = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pQual.Name, pMat1.Name, pMat2.Name, m_ParentModel.Name));
                                                X.LowerBnd = pRow[pCol];
                                                X.UpperBnd = pRow[pCol];
                                                X.Value = pRow[pCol];
                                            }
                                            // The equation is made or fetched by a name built from
                                            // the spec row, pMat2, the period and the model. The
                                            // bonus term is always added with a negative
                                            // coefficient.
                                            xlpEq = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat(mixName, pMat2.Name, pPer.PeriodName, m_ParentModel.Name));
                                            // This term choice repeats in every block below.
                                            // Non-weight qualities add Q*X with -1. Weight
                                            // qualities add Q*X with -weight, or, when pMat1 has
                                            // an SPG recursion, Q*X times that period's SPG
                                            // variable with -XVTW, so the recursed value replaces
                                            // the fixed BLNXXX factor.
                                            if (!pQual.WeightQuality)
                                            {
                                                m_ParentModel.AddBilinearTerm(xlpEq, Q, X, -1);
                                            }
                                            else
                                            {
                                                pRec = m_ParentModel.GetRecursion("SPG", pMat1.Name);
                                                if (pRec == null)
                                                {
                                                    m_ParentModel.AddBilinearTerm(xlpEq, Q, X, -1 * weight);
                                                }
                                                else
                                                {
                                                    // backoutVar is the SPG recursion variable of pMat1
                                                    // for the period at index periodCount.
                                                    backoutVar = pRec.GetXlpVar(m_ParentModel, periodCount);
                                                    m_ParentModel.AddTrilinearTerm(xlpEq, Q, X, backoutVar, -1 * XVTW);
                                                }
                                            }
                                        }
                                    }

                                    // Second, one for each blend stock equations (SUM(qn,q))
                                    pRec = m_ParentModel.GetRecursion(pQual.Name, pMat2.Name);
                                    // The R equation is added only when a recursion exists for
                                    // this quality on pMat2. pRec is then overwritten by the SPG
                                    // lookup in the weighted branch.
                                    if (pRec != null)
                                    {
                                        if (X == null)
                                        {
                                            // Same lazy creation as above: whichever block first
                                            // needs X in this period creates it.
                                            X = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pQual.Name, pMat1.Name, pMat2.Name, m_ParentModel.Name));
                                            X.LowerBnd = pRow[pCol];
                                            X.UpperBnd = pRow[pCol];
                                            X.Value = pRow[pCol];
                                        }
                                        xlpEq = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("R", pQual.Name, pMat2.Name, pPer.PeriodName, m_ParentModel.Name));
                                        if (!pQual.WeightQuality)
                                        {
                                            m_ParentModel.AddBilinearTerm(xlpEq, Q, X, -1);
                                        }
                                        else
                                        {
                                            pRec = m_ParentModel.GetRecursion("SPG", pMat1.Name);
                                            if (pRec == null)
                                            {
                                                m_ParentModel.AddBilinearTerm(xlpEq, Q, X, -1 * weight);
                                            }
                                            else
                                            {
                                                backoutVar = pRec.GetXlpVar(m_ParentModel, periodCount);
                                                m_ParentModel.AddTrilinearTerm(xlpEq, Q, X, backoutVar, -1 * XVTW);
                                            }
                                        }
                                    }

                                    // AND, if there is an EQCCG equation, we need a corresponding bonus term
                                    xlpEq = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat("e", pQual.Name, pMat2.Name, pPer.PeriodName, m_ParentModel.Name));
                                    // Unlike the spec and R equations, this e-prefixed equation is
                                    // only looked up, never created. The bonus term therefore
                                    // appears only where that equation already exists.
                                    if (xlpEq != null)
                                    {
                                        if (X == null)
                                        {
                                            X = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pQual.Name, pMat1.Name, pMat2.Name, m_ParentModel.Name));
                                            X.LowerBnd = pRow[pCol];
                                            X.UpperBnd = pRow[pCol];
                                            X.Value = pRow[pCol];
                                        }
                                        if (!pQual.WeightQuality)
                                        {
                                            m_ParentModel.AddBilinearTerm(xlpEq, Q, X, -1);
                                        }
                                        else
                                        {
                                            pRec = m_ParentModel.GetRecursion("SPG", pMat1.Name);
                                            if (pRec == null)
                                            {
                                                m_ParentModel.AddBilinearTerm(xlpEq, Q, X, -1 * weight);
                                            }
                                            else
                                            {
                                                backoutVar = pRec.GetXlpVar(m_ParentModel, periodCount);
                                                m_ParentModel.AddTrilinearTerm(xlpEq, Q, X, backoutVar, -1 * XVTW);
                                            }
                                        }
                                    }
                                    // Every group whose MemberList contains pMat2 gets the same X
                                    // and N spec check as above. Here the group name is used both
                                    // as the BLNSPEC column and in the equation name.
                                    foreach (PimsGroup pGrp in m_ParentModel.Tags.GroupTagList)
                                    {
                                        if (pGrp.MemberList.Contains(pMat2))
                                        {
                                            // As with blnspec
                                            for (int i = 0; i < 2; i++)
                                            {
                                                if (i == 0)
                                                {
                                                    mixName = m_ParentModel.nameConcat("X", pQual.Name);
                                                }
                                                else
                                                {
                                                    mixName = m_ParentModel.nameConcat("N", pQual.Name);
                                                }
                                                PimsTableRow pRowSPEC = pimsSPEC.Rows[mixName];
                                                PimsTableRow pRowSPECPer = pimsSPEC.Rows[m_ParentModel.nameConcat(mixName, pPer.PeriodName)];
                                                PimsTableColumn pColSPEC = pimsSPEC.Columns[pGrp.Name];
                                                if ((pColSPEC != null && pRowSPEC != null && pRowSPEC[pColSPEC] != PimsTable.EMPTYVAL)
                                                    || (pRowSPECPer != null && pRowSPECPer[pColSPEC] != PimsTable.EMPTYVAL))
                                                {
                                                    if (X == null)
                                                    {
                                                        X = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pQual.Name, pMat1.Name, pMat2.Name, m_ParentModel.Name));
                                                        X.LowerBnd = pRow[pCol];
                                                        X.UpperBnd = pRow[pCol];
                                                        X.Value = pRow[pCol];
                                                    }
                                                    xlpEq = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat(mixName, pGrp.Name, pPer.PeriodName, m_ParentModel.Name));
                                                    if (!pQual.WeightQuality)
                                                    {
                                                        m_ParentModel.AddBilinearTerm(xlpEq, Q, X, -1);
                                                    }
                                                    else
                                                    {
                                                        pRec = m_ParentModel.GetRecursion("SPG", pMat1.Name);
                                                        if (pRec == null)
                                                        {
                                                            m_ParentModel.AddBilinearTerm(xlpEq, Q, X, -1 * weight);
                                                        }
                                                        else
                                                        {
                                                            backoutVar = pRec.GetXlpVar(m_ParentModel, periodCount);
                                                            m_ParentModel.AddTrilinearTerm(xlpEq, Q, X, backoutVar, -1 * XVTW);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // This advances once for every period, whether or not Q
                                // exists.
                                periodCount++;
                            }
                        }
                    }
                }
            }
            // Returns the base.Generate result; the term building above never changes it.
            return validate;
        }

        /// <summary>
        /// Called from Validation View to see if the Table generates an item for the report
        /// </summary>
        public override bool IsToValidationReport
        {
            // This table is always listed in the validation report.
            get
            {
                return true;
            }
        }
        #endregion
    }
}
