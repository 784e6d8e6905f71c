/*
 * Describes the UTILSEL table of utilities sold, following the buying table's pattern with the
 * signs and keys of a sale. AddGlobalTags registers each row's utility as consumed and sets its
 * description from the row text only if it has none. For each row and period, Generate builds a
 * sale variable bounded by MIN, MAX and FIX. It adds the price to the objective without negation,
 * puts the variable in the utility balance at +1.0 and in a matching balanced group at -1.0. Group
 * rows get an ASEL variable instead.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    using Belnelia.SupplyChain.PIMS.ManagedXLP;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    public class PimsTableUTILSEL : PimsTableBuySell
    {
        public PimsTableUTILSEL(PimsModel Model, Array Data) : base(Model, "UTILSEL", Data)
        {
            this.ValidationReportGroupOrder = "90000";
        }

        protected PimsTableUTILSEL()
        {
        }

        protected override void AddGlobalTags()
        {
            foreach (PimsTableRow row in base.Rows)
            {
                foreach (string str in row.Utility)
                {
                    PimsUtility utility = base.m_ParentModel.Tags.AddUtility(str, this);
                    // An existing description, such as one set by the buying table, is kept.
                    if (utility.Description == string.Empty)
                    {
                        utility.Description = row.Text;
                    }
                    utility.TagMap[0] |= MaterialUsage.Consumed;
                }
            }
        }

        public override bool Generate()
        {
            bool flag = base.Generate();
            if ((this.Rows.RowList.Count == 0) && (base.Columns.ColumnList.Count == 0))
            {
                return flag;
            }
            foreach (PimsTableRow row in this.Rows)
            {
                // index restarts at zero for each row and steps once per period, selecting that
                // period's objective and balance equations.
                int index = 0;
                PimsUtility util = base.m_ParentModel.Tags.Utilities((string) row.Utility);
                foreach (PimsPeriod period in base.m_ParentModel.Tags.PeriodTagList)
                {
                    XLPEquation equation;
                    base.m_ParentModel.PeriodContext = period;
                    if (util != null)
                    {
                        string strName = base.Model.nameConcat(new string[] { util.Name, period.PeriodName, base.m_ParentModel.Name });
                        XLPVariable variable = base.m_ParentModel.pXLP.GetXLPVariable(base.m_ParentModel.nameConcat(new string[] { base.m_ParentModel.Keys[0x3f], strName }));
                        if (row.MIN != PimsTable.EMPTYVAL)
                        {
                            variable.LowerBnd = row.MIN;
                        }
                        if (row.MAX != PimsTable.EMPTYVAL)
                        {
                            variable.UpperBnd = row.MAX;
                        }
                        // FIX comes after MIN and MAX, so it overrides both and also sets the
                        // starting value.
                        if (row.FIX != PimsTable.EMPTYVAL)
                        {
                            variable.LowerBnd = row.FIX;
                            variable.UpperBnd = row.FIX;
                            variable.Value = row.FIX;
                        }
                        // The price under this key enters the objective with its own sign. In a
                        // non-periodic model it goes into both the period objective and MINOBJ; in
                        // a periodic model it goes into the objective at index + 1.
                        if (row[base.m_ParentModel.Keys[0x1d]] != PimsTable.EMPTYVAL)
                        {
                            if (!base.m_ParentModel.IsPeriodic)
                            {
                                base.m_ParentModel.NewXLPLinearNonZero(base.m_MainModel.ObjEqns[index], variable, row[base.m_ParentModel.Keys[0x1d]]);
                                equation = base.m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                base.m_ParentModel.NewXLPLinearNonZero(equation, variable, row[base.m_ParentModel.Keys[0x1d]]);
                            }
                            else
                            {
                                base.m_ParentModel.NewXLPLinearNonZero(base.m_MainModel.ObjEqns[index + 1], variable, row[base.m_ParentModel.Keys[0x1d]]);
                            }
                        }
                        // An alternate utility tag redirects the sale into the alternate utility's
                        // balance at +1.0.
                        if (base.m_ParentModel.Tags.AltUtlTags(util.Name) == null)
                        {
                            base.m_ParentModel.NewXLPLinearNonZero(util.GetBalanceEqn(base.m_ParentModel, index), variable, 1.0);
                        }
                        else
                        {
                            PimsUtility utility = base.m_ParentModel.Tags.AltUtlTags(util.Name).Utility;
                            base.m_ParentModel.NewXLPLinearNonZero(utility.GetBalanceEqn(base.m_ParentModel, index), variable, 1.0);
                        }
                        if (row[base.m_ParentModel.Keys[15]] != PimsTable.EMPTYVAL)
                        {
                            foreach (PimsGroup group in base.m_ParentModel.Tags.GroupTagList)
                            {
                                // Only the first matching, non-empty, balanced group is examined,
                                // and membership is checked by comparing each member's string form
                                // with the utility name.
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
                        // A row naming a group instead of a utility gets an ASEL variable, bounded
                        // like the others, with +1.0 in the group balance.
                        string strName = base.m_ParentModel.nameConcat(new string[] { row.Name, period.PeriodName, base.m_ParentModel.Name });
                        XLPVariable variable2 = base.m_ParentModel.pXLP.GetXLPVariable(base.m_ParentModel.nameConcat(new string[] { "ASEL", strName }));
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
        /// The same keys as the buying table, except that index 0x1d replaces 7; the first four
        /// entries are also added to modifySet.
        /// </summary>
        public override void LoadSystemKeys()
        {
            ArrayList list = new ArrayList();
            list.Add(0x17);
            list.Add(0x16);
            list.Add(11);
            list.Add(0x1d);
            list.Add(30);
            list.Add(15);
            list.Add(9);
            foreach (int num in list)
            {
                this.systemColumnKeys.Add(base.m_ParentModel.Keys[num], num);
            }
            this.modifySet.Add(base.m_ParentModel.Keys[0x17]);
            this.modifySet.Add(base.m_ParentModel.Keys[0x16]);
            this.modifySet.Add(base.m_ParentModel.Keys[11]);
            this.modifySet.Add(base.m_ParentModel.Keys[0x1d]);
        }

        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            // The utility comes from the first field, and any materials parsed by the base are
            // dropped.
            pRow.Material.Clear();
            pRow.Utility.Value = pRow.Field[0];
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            this.m_Clone = new PimsTableUTILSEL();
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
