/*
 * Describes the UTILBUY table of utilities bought, with one row per utility or utility group.
 * AddGlobalTags registers each row's utility as produced, and also as consumed when ADDITIVE has a
 * column for it and BLNSPEC has an N- or X-prefixed row for it. For every row and period, Generate
 * builds a purchase variable bounded by MIN, MAX and FIX. It adds a negated cost term to the
 * objective and a negative entry to the utility balance and to any balanced group containing the
 * utility. Rows naming a group instead get an ABUY variable in that group's balance.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    using Belnelia.SupplyChain.PIMS.ManagedXLP;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    public class PimsTableUTILBUY : PimsTableBuySell
    {
        public PimsTableUTILBUY(PimsModel Model, Array Data) : base(Model, "UTILBUY", Data)
        {
            this.ValidationReportGroupOrder = "80000";
        }

        protected PimsTableUTILBUY()
        {
        }

        protected override void AddGlobalTags()
        {
            foreach (PimsTableRow row in base.Rows)
            {
                foreach (string str in row.Utility)
                {
                    PimsUtility utility = base.m_ParentModel.Tags.AddUtility(str, this);
                    // The row text overwrites any earlier description, unlike the selling table,
                    // which keeps an existing one.
                    utility.Description = row.Text;
                    utility.TagMap[0] |= MaterialUsage.Produced;
                    if ((base.m_ParentModel.ADDITIVE != null) && (base.m_ParentModel.ADDITIVE.Columns[str] != null))
                    {
                        bool flag = false;
                        // A spec row for the utility, tried first with the N prefix and then with
                        // X, marks it as also consumed.
                        string strName = base.m_ParentModel.nameConcat(new string[] { "N", str });
                        if (base.m_ParentModel.BLNSPEC.Rows[strName] != null)
                        {
                            flag = true;
                        }
                        if (!flag)
                        {
                            strName = base.m_ParentModel.nameConcat(new string[] { "X", str });
                            if (base.m_ParentModel.BLNSPEC.Rows[strName] != null)
                            {
                                flag = true;
                            }
                        }
                        if (flag)
                        {
                            utility.TagMap[1] |= MaterialUsage.Consumed;
                        }
                    }
                }
            }
        }

        public override bool Generate()
        {
            bool flag = base.Generate();
            // An empty table adds nothing beyond the base result.
            if ((this.Rows.RowList.Count == 0) && (base.Columns.ColumnList.Count == 0))
            {
                return flag;
            }
            foreach (PimsTableRow row in this.Rows)
            {
                // index counts periods from zero and restarts for each row, so it selects the
                // current period's objective and balance equation: with two periods it is 0, then
                // 1.
                int index = 0;
                PimsUtility util = base.m_ParentModel.Tags.Utilities((string) row.Utility);
                foreach (PimsPeriod period in base.m_ParentModel.Tags.PeriodTagList)
                {
                    XLPEquation equation;
                    base.m_ParentModel.PeriodContext = period;
                    if (util != null)
                    {
                        string strName = base.Model.nameConcat(new string[] { util.Name, period.PeriodName, base.m_ParentModel.Name });
                        XLPVariable variable = base.m_ParentModel.pXLP.GetXLPVariable(base.m_ParentModel.nameConcat(new string[] { base.m_ParentModel.Keys[0x5d], strName }));
                        // FIX is applied last, so it overrides MIN and MAX and also sets the
                        // starting value; empty cells leave the variable's bounds as they were.
                        if (row.MIN != PimsTable.EMPTYVAL)
                        {
                            variable.LowerBnd = row.MIN;
                        }
                        if (row.MAX != PimsTable.EMPTYVAL)
                        {
                            variable.UpperBnd = row.MAX;
                        }
                        if (row.FIX != PimsTable.EMPTYVAL)
                        {
                            variable.LowerBnd = row.FIX;
                            variable.UpperBnd = row.FIX;
                            variable.Value = row.FIX;
                        }
                        // The cost enters negated. A non-periodic model puts it in the period's
                        // objective and in MINOBJ. A periodic model uses the objective one place
                        // further on, so period 0 uses ObjEqns[1].
                        if (row[base.m_ParentModel.Keys[7]] != PimsTable.EMPTYVAL)
                        {
                            if (!base.m_ParentModel.IsPeriodic)
                            {
                                base.m_ParentModel.NewXLPLinearNonZero(base.m_MainModel.ObjEqns[index], variable, -row[base.m_ParentModel.Keys[7]]);
                                equation = base.m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                base.m_ParentModel.NewXLPLinearNonZero(equation, variable, -row[base.m_ParentModel.Keys[7]]);
                            }
                            else
                            {
                                base.m_ParentModel.NewXLPLinearNonZero(base.m_MainModel.ObjEqns[index + 1], variable, -row[base.m_ParentModel.Keys[7]]);
                            }
                        }
                        // When an alternate utility tag exists for this utility, the purchase
                        // feeds that alternate utility's balance instead of its own, still with
                        // coefficient -1.0.
                        if (base.m_ParentModel.Tags.AltUtlTags(util.Name) == null)
                        {
                            base.m_ParentModel.NewXLPLinearNonZero(util.GetBalanceEqn(base.m_ParentModel, index), variable, -1.0);
                        }
                        else
                        {
                            PimsUtility utility = base.m_ParentModel.Tags.AltUtlTags(util.Name).Utility;
                            base.m_ParentModel.NewXLPLinearNonZero(utility.GetBalanceEqn(base.m_ParentModel, index), variable, -1.0);
                        }
                        if (row[base.m_ParentModel.Keys[15]] != PimsTable.EMPTYVAL)
                        {
                            foreach (PimsGroup group in base.m_ParentModel.Tags.GroupTagList)
                            {
                                // Only the first group whose number matches, that has members and
                                // is balanced is considered. If the utility is not among its
                                // members nothing is added, and later groups with the same number
                                // are not tried.
                                if (((group.GroupNumber == row[base.m_ParentModel.Keys[15]]) && (group.MemberList.Count > 0)) && group.IsBalanced(base.m_ParentModel))
                                {
                                    for (int i = 0; i < group.MemberList.Count; i++)
                                    {
                                        if (group.MemberList[i].ToString() == util.Name)
                                        {
                                            base.m_ParentModel.NewXLPLinearNonZero(group.GetBalanceEqn(base.m_ParentModel, index).Name, variable.Name, -1.0);
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else if (base.m_ParentModel.Tags.Groups(row.Name) != null)
                    {
                        // A row that names a group instead of a utility gets an ABUY variable for
                        // each period, bounded the same way, with coefficient +1.0 in that group's
                        // balance; rows naming neither are skipped.
                        string strName = base.m_ParentModel.nameConcat(new string[] { row.Name, period.PeriodName, base.m_ParentModel.Name });
                        XLPVariable variable2 = base.m_ParentModel.pXLP.GetXLPVariable(base.m_ParentModel.nameConcat(new string[] { "ABUY", strName }));
                        if (row.MIN != PimsTable.EMPTYVAL)
                        {
                            variable2.LowerBnd = row.MIN;
                        }
                        if (row.MAX != PimsTable.EMPTYVAL)
                        {
                            variable2.UpperBnd = row.MAX;
                        }
                        if (row.FIX != PimsTable.EMPTYVAL)
                        {
                            variable2.LowerBnd = row.FIX;
                            variable2.UpperBnd = row.FIX;
                            variable2.Value = row.FIX;
                        }
                        PimsGroup group2 = base.m_ParentModel.Tags.Groups(row.Name);
                        base.m_ParentModel.NewXLPLinearNonZero(group2.GetBalanceEqn(base.m_ParentModel, index), variable2, 1.0);
                    }
                    index++;
                }
            }
            return flag;
        }

        /// <summary>
        /// Seven key indices become system column keys, and the first four of them also go into
        /// modifySet.
        /// </summary>
        public override void LoadSystemKeys()
        {
            ArrayList list = new ArrayList();
            list.Add(0x17);
            list.Add(0x16);
            list.Add(11);
            list.Add(7);
            list.Add(15);
            list.Add(30);
            list.Add(9);
            foreach (int num in list)
            {
                this.systemColumnKeys.Add(base.m_ParentModel.Keys[num], num);
            }
            this.modifySet.Add(base.m_ParentModel.Keys[0x17]);
            this.modifySet.Add(base.m_ParentModel.Keys[0x16]);
            this.modifySet.Add(base.m_ParentModel.Keys[11]);
            this.modifySet.Add(base.m_ParentModel.Keys[7]);
        }

        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            // Row headers name utilities, not materials, so the material list filled by the base
            // parse is emptied and the first field becomes the utility.
            pRow.Material.Clear();
            pRow.Utility.Value = pRow.Field[0];
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            this.m_Clone = new PimsTableUTILBUY();
            return base.ReplicateTable(replicaName);
        }

        public override bool IsToValidationReport
        {
            get
            {
                return true;
            }
        }
    }
}
