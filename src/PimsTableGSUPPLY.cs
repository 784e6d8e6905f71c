/*
 * Handles the GSUPPLY table, whose rows name a material or a group and whose columns hold minimum,
 * maximum, fixed and cost values, optionally per period. Tag parsing turns each row into a
 * material field and each column into a system key plus an optional period. AddGlobalTags
 * registers row materials as purchased. Validate checks each row against the SUPPLY table and its
 * own bounds for every period, marks failing rows and removes them at the end. Generate writes
 * bounds and coefficients into the LP, and Modify turns a case's changed cells into bound and
 * coefficient edits. Validate and Generate move Model.PeriodContext through each period while
 * reading a row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using BelneLia.Util;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Most overrides call the PimsTableStandard method first and then add the GSUPPLY steps.
    /// ReplicateTable is the exception: it sets m_Clone first and calls the base method last.
    /// </summary>
    public class PimsTableGSUPPLY : PimsTableStandard
    {
        // Construtor
        public PimsTableGSUPPLY(PimsModel Model, Array Data) : base(Model, "GSUPPLY", Data) { }

        // Default, no argument constructor for cloning purposes only
        protected PimsTableGSUPPLY() : base() { }

        #region ReplicateTable
        /// <summary>
        /// m_Clone is assigned before the base call, so the base method has a GSUPPLY instance
        /// available when it builds and returns the replica.
        /// </summary>
        public override PimsTable ReplicateTable(string replicaName)
        {
            //Create a new instance of this PimsTable to hold the clone
            m_Clone = new PimsTableGSUPPLY();

            return base.ReplicateTable(replicaName);
        }
        #endregion

        #region LoadSystemKeys
        /// <summary>
        /// Registers six key indexes as system columns. Each entry maps the key text in Model.Keys
        /// to its index, and ParseColumnTag later stores that index as the column's ColumnTypeCode.
        /// Only the first four indexes are also placed in modifySet.
        /// </summary>
        public override void LoadSystemKeys()
        {
            // The indexes are boxed as ints in the ArrayList and unboxed by the foreach below, so
            // each entry must be an int.
            ArrayList sysIndex = new ArrayList();
            sysIndex.Add(23);
            sysIndex.Add(22);
            sysIndex.Add(11);
            sysIndex.Add(7);
            sysIndex.Add(43); //GSUPPLYINTEGERGROUPMIN
            sysIndex.Add(46); //GSUPPLYSEMIINTEGERGROUPMIN

            foreach (int sysKey in sysIndex)
            {
                // A column whose tag equals the text of Model.Keys[23] therefore gets
                // ColumnTypeCode 23.
                systemColumnKeys.Add(Model.Keys[sysKey], sysKey);
            }

            // The two group-minimum keys are recognised as system columns but are not added to
            // modifySet.
            modifySet.Add(m_ParentModel.Keys[23]); //lb
            modifySet.Add(m_ParentModel.Keys[22]); //ub
            modifySet.Add(m_ParentModel.Keys[11]);
            modifySet.Add(m_ParentModel.Keys[7]);
        }
        #endregion

        #region ParseRowTag
        /// <summary>
        /// The base parser runs first and may already fill Field. Without extended tags, this
        /// method appends the first three characters of the row name, or the whole name if it is
        /// shorter. For example, a row named ABCD1 gains the field ABC and a row named AB gains AB.
        /// In both modes the row's material is then taken from Field[0].
        /// </summary>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);

            if (!Model.Settings.ExtendedTags)
            {
                pRow.Field.Add(pRow.Name.Substring(0, System.Math.Min(pRow.Name.Length, 3)));
            }

            // Field[0] has to exist at this point. In extended mode it comes only from the base
            // parser.
            pRow.Material.Value = pRow.Field[0];
        }
        #endregion

        #region ParseColumnTag
        /// <summary>
        /// Assigns a column's system key, type code and period. In extended mode this is an exact
        /// lookup of Field[0]. Without extended tags, the full name is tried first and then each
        /// system key as a prefix of the name. A column that matches nothing keeps only its name as
        /// a field.
        /// </summary>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);

            if (Model.Settings.ExtendedTags)
            {
                // In extended mode the base parser has already split the tag. Field[0] must equal
                // a key exactly, and Field[1], when present, is taken as the period.
                if (systemColumnKeys.ContainsKey(pCol.Field[0]))
                {
                    pCol.SystemKey.Value = pCol.Field[0];
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];

                    if (pCol.Field.Count > 1)
                    {
                        pCol.Period.Value = pCol.Field[1];
                    }
                }
            }
            else
            {
                // An exact match on the whole name means the column applies to every period, so no
                // period is set.
                if (systemColumnKeys.ContainsKey(pCol.Name))
                {
                    pCol.Field.Add(pCol.Name);
                    pCol.SystemKey.Value = pCol.Name;
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                }
                else
                {
                    // Prefix match: the rest of the name after the key becomes the period. For
                    // example, if a key is ABC, a column named ABC07 gets system key ABC and
                    // period 07.
                    string strcol = pCol.Name;
                    foreach (string sys in systemColumnKeys.Keys)
                    {
                        // This is a case-sensitive StartsWith that uses the model's englishCulture
                        // for the comparison.
                        if (strcol.StartsWith(sys, false, m_ParentModel.englishCulture))
                        {
                            pCol.Field.Add(sys);
                            pCol.SystemKey.Value = sys;
                            pCol.ColumnTypeCode = (int)systemColumnKeys[sys];
                            pCol.Period.Value = pCol.Name.Substring(sys.Length);
                            // Field[1] takes the period; writing past the end of Field grows it.
                            pCol.Field[1] = pCol.Period.Value;
                            // The search stops at the first matching key. If two keys both prefix
                            // a name, the order in which systemColumnKeys.Keys enumerates them
                            // decides which one wins.
                            break;
                        }
                    }
                }
                // A ColumnTypeCode still at -1 means no system key matched, and the full name
                // becomes the column's field.
                if (pCol.ColumnTypeCode == -1)
                {
                    pCol.Field.Add(pCol.Name);
                }
            }
        }
        #endregion

        #region ParseRowColTags
        /// <summary>
        /// ProcessPeriodicity runs only after the base parser has filled the row and column fields.
        /// </summary>
        public override void ParseRowColTags()
        {
            base.ParseRowColTags();

            ProcessPeriodicity();
        }
        #endregion

        #region AddGlobalTags
        /// <summary>
        /// Each string in a row's Material is registered through Model.Tags.AddMaterial, using the
        /// model's FIXBALG setting. A non-null result is tagged as Purchased; when the call returns
        /// null, nothing is marked.
        /// </summary>
        protected override void AddGlobalTags()
        {
            foreach (PimsTableRow pRow in Rows)
            {
                foreach (string strTag in pRow.Material)
                {
                    PimsMaterial pMat = Model.Tags.AddMaterial(strTag, this, Model.Settings.FIXBALG);
                    if (pMat != null)
                    {
                        pMat.TagType = MaterialType.Purchased;
                    }
                }
            }
        }
        #endregion

        #region Validate
        /// <summary>
        /// Runs the base checks first. For each row it then checks the material against SUPPLY and
        /// the weight/volume basis, and for every period it checks MIN, MAX and FIX against each
        /// other and against the summed SUPPLY flows of the same material. Rows with errors are
        /// only marked during the loop and are removed afterwards. Several failures deliver a
        /// message and delete the row without changing the returned value.
        /// </summary>
        public override bool Validate()
        {
            bool retVal = base.Validate();

            foreach (PimsTableRow pRow in Rows)
            {
                // The material checks below are not tied to a period, so the period context is
                // cleared before them.
                Model.PeriodContext = null;

                // Check that the material is also referenced in the SUPPLY table
                PimsMaterial pMat = Model.Tags.Materials(pRow.Material.Value);
                // A material unknown to the model skips these checks but still goes through the
                // per-period checks.
                if (pMat != null)
                {
                    // Check to see if it is an integer-variable submaterial
                    //  In that case there shouldn't be a problem with supply
                    bool containedInGroup = false;
                    // A material counts as grouped if any group name starts with the material
                    // name. For example, material AB matches group AB1 and also group ABC. This
                    // StartsWith uses the current culture.
                    foreach (PimsGroup grpTag in Model.Tags.GroupTagList)
                    {
                        if (grpTag.Name.StartsWith(pMat.Name))
                        {
                            containedInGroup = true;
                            break;
                        }
                    }

                    // A material without a SUPPLY reference and without a group gets error E272
                    // and is marked for deletion. The continue skips the per-period checks for
                    // that row, and retVal is left unchanged.
                    if (!(pMat.TableReferenceList.Contains("SUPPLY")) && !containedInGroup)
                    {
                        PimsMessage pErr = new PimsMessage("IDS_E272", new string[] { TableName, "SUPPLY" }, pRow.Name, "", new string[] { (string)pRow.Material });
                        PimsSession.Singleton.PimsMessages.Add(pErr);
                        pRow.MarkRowForDelete = true;
                        continue;
                    }

                    // ibuy is 1 for a volume basis and 0 for a weight basis. On a volume-basis
                    // model, a filled WGT column switches the row to weight. On a weight-basis
                    // model, a filled VOL column switches it to volume.
                    int ibuy;
                    if (Model.Settings.VolumeBasis)
                    {
                        ibuy = 1;
                        if (pRow["WGT"] != PimsTable.EMPTYVAL)
                        {
                            ibuy = 0;
                        }
                    }
                    else
                    {
                        ibuy = 0;
                        if (pRow["VOL"] != PimsTable.EMPTYVAL)
                        {
                            ibuy = 1;
                        }
                    }
                    // A negative IBuy means the material has no basis yet, so the first row to
                    // reach it sets the basis. A later row with a different basis raises E730 but
                    // does not change IBuy, retVal or the row.
                    if (pMat.IBuy < 0)
                    {
                        pMat.IBuy = ibuy;
                    }
                    else if (pMat.IBuy != ibuy)
                    {
                        PimsMessage pErr = new PimsMessage("IDS_E730", new string[] { TableName, "SUPPLY" }, pRow.Name, "", new string[] { (string)pRow.Material, TableName, "SUPPLY"});
                        PimsSession.Singleton.PimsMessages.Add(pErr);
                    }
                }

                // Periodic Model Constraints
                foreach (PimsPeriod pPer in Model.Tags.PeriodTagList)
                {
                    // The period context is set to each period in turn before this period's MIN,
                    // MAX and FIX are read from the row.
                    Model.PeriodContext = pPer;

                    // Check whether minimum is bigger than the maximum, then error and delete
                    double minVal = pRow.MIN;
                    // An empty minimum counts as zero in the checks below, except against FIX.
                    if (minVal == PimsTable.EMPTYVAL)
                    {
                        minVal = 0;
                    }

                    // If MIN is greater than MAX, the row fails for this period, is marked for
                    // deletion and makes Validate return false. The check repeats for every
                    // period, so one row can raise several messages.
                    if (minVal > pRow.MAX)
                    {
                        retVal = false;
                        PimsMessage pErr;
                        if (Model.IsPeriodic)
                        {
                            // Periodic models add the period name to the message.
                            pErr = new PimsMessage("IDS_E152_1", new string[] { TableName }, pRow.Name, "", new string[] { pRow.Name, pPer.PeriodName, TableName });
                        }
                        else
                        {
                            pErr = new PimsMessage("IDS_E152", new string[] { TableName }, pRow.Name, "", new string[] { pRow.Name, TableName });
                        }

                        PimsSession.Singleton.PimsMessages.Add(pErr);

                        pRow.MarkRowForDelete = true;
                    }

                    // Check whether FIX is filled in, then MIN=MAX=FIX
                    if (pRow.FIX != EMPTYVAL)
                    {
                        // && binds tighter than ||, so this reads (MAX set and MAX≠FIX) or
                        // (MIN set and MIN≠FIX). An empty MIN or MAX does not disagree with FIX.
                        if (pRow.MAX != EMPTYVAL && pRow.MAX != pRow.FIX || pRow.MIN != EMPTYVAL && pRow.MIN != pRow.FIX)
                        {
                            // A FIX that disagrees with a set MIN or MAX raises the W363 warning
                            // and makes Validate return false, but the row is not deleted.
                            retVal = false;
                            PimsMessage pErr;
                            if (Model.IsPeriodic)
                            {
                                pErr = new PimsMessage("IDS_W363_1", new string[] { TableName }, pRow.Name, "", new string[] { pRow.Name, pPer.PeriodName, TableName });
                            }
                            else
                            {
                                pErr = new PimsMessage("IDS_W363", new string[] { TableName }, pRow.Name, "", new string[] { pRow.Name, TableName });
                            }

                            PimsSession.Singleton.PimsMessages.Add(pErr);

                        }
                    }

                    // If nonzero minimum value is specified, sum of minimum quantities of all flow specified should not be less than supply minimum.
                    // If maximum value is specified, supply maximum should not be less than sum of maximum quantities of all flows specified.

                    if (minVal != 0 || pRow.MAX != PimsTable.EMPTYVAL)
                    {
                        bool unlimited = false;
                        double flowMin = 0;
                        double flowMax = PimsTable.EMPTYVAL;

                        // This scans every SUPPLY row for the same material that has a plant. The
                        // plant is resolved first as a model and then as a depot, and rows whose
                        // plant resolves to neither are ignored.
                        foreach (PimsTableRow flowRow in Model.SUPPLY.Rows)
                        {
                            if (flowRow.Material.Value == pRow.Material.Value && flowRow.Plant.Value != null)
                            {
                                PimsModel model = null;
                                PimsDepot depot = null;

                                model = Model.Tags.Models(flowRow.Plant.Value);

                                if (model == null)
                                {
                                    depot = Model.Tags.Depots(flowRow.Plant.Value);
                                }

                                if (model != null || depot != null)
                                {
                                    // For a depot this row's own material is reused. For a model
                                    // the material is looked up in that model under its local tag
                                    // name.
                                    PimsMaterial material = null;
                                    if (model == null)
                                    {
                                        material = pMat;
                                    }
                                    else
                                    {
                                        material = model.Tags.Materials(Model.GetLocalTag((string)flowRow.Material, model));
                                    }
                                    // If the material is missing from the plant model, the flow
                                    // still counts when its tag is a group in that model or in
                                    // this model. Otherwise the flow is skipped, as are depot
                                    // flows without a material.
                                    if (material == null && model != null)
                                    {
                                        // Check to see if the reference is to a sub-material
                                        PimsGroup c_grp = model.Tags.Groups(flowRow.Material.Value);
                                        if (c_grp == null)
                                        {
                                            // Check whether reference is to a MIP_LP self-link submaterial
                                            c_grp = Model.Tags.Groups(flowRow.Material.Value);
                                        }
                                        if (c_grp == null)
                                        {
                                            continue;
                                        }
                                    }
                                    else if (material == null)
                                    {
                                        continue;
                                    }

                                    // Empty flow minimums add nothing to flowMin.
                                    if (flowRow.MIN != EMPTYVAL)
                                    {
                                        flowMin += flowRow.MIN;
                                    }

                                    // flowMax starts at EMPTYVAL, meaning no value summed yet; the
                                    // first set MAX replaces it. A single flow with an empty MAX
                                    // marks the total as unlimited.
                                    if (flowRow.MAX == EMPTYVAL)
                                    {
                                        unlimited = true;
                                    }
                                    else
                                    {
                                        if (flowMax == EMPTYVAL)
                                        {
                                            flowMax = flowRow.MAX;
                                        }
                                        else
                                        {
                                            flowMax += flowRow.MAX;
                                        }
                                    }
                                }
                            }
                        }

                        // An unlimited flow overrides any partial sum, so the supply minimum is
                        // then never compared with flowMax.
                        if (unlimited)
                        {
                            flowMax = EMPTYVAL;
                        }

                        // The row is infeasible if the flow minimums exceed the supply MAX, or the
                        // supply minimum exceeds the flow maximums, by more than 1.0E-6. For
                        // example, with MAX 100 and flow minimums of 60 and 50, 110 - 100 = 10
                        // gives error E094 and the row is deleted. retVal is left unchanged.
                        if ((pRow.MAX != EMPTYVAL && flowMin - pRow.MAX > 1.0E-6) || (flowMax != EMPTYVAL && (minVal - flowMax) > 1.0E-6))
                        {
                            PimsMessage pErr = new PimsMessage("IDS_E094", new string[] { TableName, "SUPPLY" }, pRow.Name, "", new string[] { (string)pRow.Material });
                            PimsSession.Singleton.PimsMessages.Add(pErr);

                            pRow.MarkRowForDelete = true;

                        }
                        else
                        {
                            // A gap in the other direction only raises a warning. For example, a
                            // supply minimum of 20 against flow minimums totalling 30 gives W082,
                            // as does a supply MAX of 150 against a finite flow total of 120.
                            bool generateWarning = false;

                            if (minVal != 0 && minVal < flowMin)
                            {
                                generateWarning = true;
                            }

                            if (pRow.MAX != PimsTable.EMPTYVAL && flowMax != PimsTable.EMPTYVAL && (pRow.MAX > flowMax))
                            {
                                generateWarning = true;
                            }

                            if (generateWarning)
                            {
                                PimsMessage pErr;
                                if (Model.IsPeriodic)
                                {
                                    // The periodic warning passes pPer.Name, while the MIN/MAX
                                    // messages above pass pPer.PeriodName.
                                    pErr = new PimsMessage("IDS_W082_1", new string[] { TableName, "SUPPLY" }, pRow.Name, "", new string[] { (string)pRow.Material, pPer.Name });
                                    PimsSession.Singleton.PimsMessages.Add(pErr);
                                }
                                else
                                {
                                    pErr = new PimsMessage("IDS_W082", new string[] { TableName, "SUPPLY" }, pRow.Name, "", new string[] { (string)pRow.Material });
                                    PimsSession.Singleton.PimsMessages.Add(pErr);
                                }
                            }
                        }
                    }
                }

                // The context is cleared after the row so the next row starts its material checks
                // without a period.
                Model.PeriodContext = null;
            }

            // Rows marked in any period or check are removed here, once, after every row has been
            // visited.
            ClearDeletedRows();

            return retVal;
        }
        #endregion

        #region Generate
        /// <summary>
        /// Runs the base generation first. For each row and each period it then takes an LP
        /// variable and writes its bounds and matrix entries. Group rows bound the group variable
        /// and tie it to its members' SUPPLY flow variables in the group balance equation. Material
        /// rows bound the material variable, add its cost to the objective equations and enter it
        /// in the material balance equation. A row whose material is unknown and whose name is not
        /// a group produces nothing.
        /// </summary>
        public override bool Generate()
        {
            bool retVal = base.Generate();

            string tag;
            PimsTable pTable = Model.SUPPLY;
            int indexer;
            XLPVariable ourVar;
            XLPEquation ourEqn;

            foreach (PimsTableRow pRow in Rows)
            {
                // indexer restarts for each row and increases once per period. It therefore equals
                // the period's position in PeriodTagList and selects the balance and objective
                // equation for that period.
                indexer = 0;

                // The material is looked up once per row. The group branch sets mat to null, and a
                // group name keeps the row on the group branch in later periods.
                PimsMaterial mat = Model.Tags.Materials((string)pRow.Material);
                foreach (PimsPeriod pPer in Model.Tags.PeriodTagList)
                {
                    Model.PeriodContext = pPer;
                    // Check to see if it is group
                    if (mat == null || Model.Tags.Groups(pRow.Name) != null)
                    {
                        // Check to see if the submaterial is a group
                        if (Model.Tags.Groups(pRow.Name) != null)
                        {
                            mat = null;
                            // The group variable is named from the LP column prefix entry 203, the
                            // row name, a dot and the period name. It is fetched with
                            // GetXLPVariable rather than created here.
                            tag = Model.nameConcat(pRow.Name, ".", pPer.PeriodName);
                            ourVar = Model.pXLP.GetXLPVariable(Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[203], tag));
                            if (pRow.MIN != PimsTable.EMPTYVAL)
                            {
                                ourVar.LowerBnd = pRow.MIN;
                            }
                            if (pRow.MAX != PimsTable.EMPTYVAL)
                            {
                                ourVar.UpperBnd = pRow.MAX;
                            }
                            // FIX is applied after MIN and MAX, so when it is set it overrides
                            // both bounds and also sets the variable's starting value.
                            if (pRow.FIX != PimsTable.EMPTYVAL)
                            {
                                ourVar.LowerBnd = pRow.FIX;
                                ourVar.UpperBnd = pRow.FIX; ourVar.Value = pRow.FIX;
                            }

                            PimsGroup grp = Model.Tags.Groups(pRow.Name);
                            // The group variable enters its group's balance equation for this
                            // period with coefficient +1. The members' flow variables enter the
                            // same equation below with a negative sign.
                            ourEqn = grp.GetBalanceEqn(Model, indexer);
                            Model.NewXLPLinearNonZero(ourEqn, ourVar, 1.0);

                            // volBasis is 1 when the model is volume based or the row fills VOL.
                            // It is compared with each member material's IBuy, where 1 is volume
                            // and 0 is weight.
                            int volBasis = 0;
                            if (Model.Settings.VolumeBasis || pRow["VOL"] != PimsTable.EMPTYVAL)
                            {
                                volBasis = 1;
                            }
                            // Every SUPPLY row whose material is a group member and which has a
                            // plant adds one flow variable. The sign is -1, rescaled by VTW when
                            // the bases differ. For example, with VTW 0.8, volBasis 1 and IBuy 0
                            // give -1/0.8 = -1.25, and volBasis 0 and IBuy 1 give -0.8.
                            for (int memberIndex = 0; memberIndex < grp.MemberList.Count; memberIndex++)
                            {
                                string memberName = grp.MemberList[memberIndex].ToString();
                                foreach (PimsTableRow flowRow in pTable.Rows.RowList)
                                {
                                    if ((string)flowRow.Material != memberName)
                                    {
                                        continue;
                                    }

                                    double sign = -1.0;
                                    // Flow rows without a plant add nothing.
                                    if (flowRow.Plant.Value != null)
                                    {
                                        PimsModel model = Model.Tags.Models(flowRow.Plant.Value);
                                        if (model != null)
                                        {
                                            PimsMaterial material = model.Tags.Materials(memberName);
                                            if (material == null)
                                            {
                                                continue;
                                            }
                                            // For plant models, only member materials referenced
                                            // by a BUY table take part.
                                            if (!material.TableReferenceList.Contains("BUY"))
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                if (volBasis != material.IBuy)
                                                {
                                                    if (volBasis > material.IBuy)
                                                    {
                                                        sign = -1.0 / material.VTW;
                                                    }
                                                    else if (material.IBuy > volBasis)
                                                    {
                                                        sign = -material.VTW;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // For depots it is enough for the member material to
                                            // exist there, and the sign stays -1.
                                            PimsDepot depot = Model.Tags.Depots(flowRow.Plant.Value);
                                            if (depot == null)
                                            {
                                                continue;
                                            }

                                            PimsMaterial material = depot.Tags.Materials(memberName);
                                            if (material == null)
                                            {
                                                continue;
                                            }
                                        }

                                        // The flow variable's name joins Model.Keys[93], the
                                        // member name, the period name and the plant, in that
                                        // order.
                                        ourVar = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(Model.Keys[93], memberName, pPer.PeriodName, flowRow.Plant.Value));
                                        Model.NewXLPLinearNonZero(ourEqn, ourVar, sign);
                                    }
                                }
                            }
                        }
                    }
                    else // Normal supply row
                    {
                        if (mat != null)
                        {
                            // The supply variable's name is Model.Keys[93] joined with the
                            // material name and period, with no plant part.
                            tag = Model.nameConcat(mat.Name, pPer.PeriodName);
                            ourVar = Model.pXLP.GetXLPVariable(Model.nameConcat(Model.Keys[93], tag));

                            // Set lower and upper bounds
                            if (pRow.MIN != EMPTYVAL)
                            {
                                ourVar.LowerBnd = pRow.MIN;
                            }
                            if (pRow.MAX != EMPTYVAL)
                            {
                                ourVar.UpperBnd = pRow.MAX;
                            }
                            // Check if variable is fixed
                            if (pRow.FIX != PimsTable.EMPTYVAL)
                            {
                                ourVar.LowerBnd = pRow.FIX;
                                ourVar.UpperBnd = pRow.FIX;
                                ourVar.Value = pRow.FIX;
                            }

                            // Load objective function value
                            if (pRow[Model.Keys[7]] != EMPTYVAL)
                            {
                                if (!Model.IsPeriodic)
                                {
                                    Model.NewXLPLinearNonZero(MainModel.ObjEqns[indexer], ourVar, -pRow[Model.Keys[7]]);

                                    ourEqn = Model.pXLP.FindEquationObject("MINOBJ");
                                    if (pRow["GROUP"] != 99)
                                    {
                                        Model.NewXLPLinearNonZero(ourEqn, ourVar, -pRow[Model.Keys[7]]);
                                    }
                                }
                                else
                                {
                                    Model.NewXLPLinearNonZero(MainModel.ObjEqns[indexer + 1], ourVar, -pRow[Model.Keys[7]]);
                                }
                            }

                            // The supply variable enters the material's balance equation for this
                            // period with coefficient +1.
                            ourEqn = mat.GetBalanceEqn(Model, indexer);
                            Model.NewXLPLinearNonZero(ourEqn, ourVar, 1.0);
                        }
                    }
                    // The index advances even for periods that generated nothing, so it stays
                    // aligned with the period list.
                    indexer++;
                }
            }
            return retVal;
        }
        #endregion

        #region Modify
        /// <summary>
        /// For each row in a case's table, finds the original row in orgTable. For each modifiable
        /// column it builds the LP variable name for one or all periods and queues bound or
        /// objective-coefficient edits on pimsCase.CaseMgr. Other columns are an error unless their
        /// value matches the base table or a case up the Modifies chain. Errors go to errMsg and
        /// make the result false, and processing continues with later rows.
        /// </summary>
        public override bool Modify(PimsCase pimsCase, PimsCase currentCase, List<string> errMsg, List<string> warMsg)
        {
            bool retVal = base.Modify(pimsCase, currentCase, errMsg, warMsg);

            // If the base method fails, no edits are made.
            if (!retVal)
                return retVal;

            bool looper;
            string tag, varName, tmpStr;

            foreach (PimsTableRow pRow in Rows)
            {
                // When looper is set, the remaining columns of this row are skipped; it is set
                // when a variable is missing for the last period.
                looper = false;

                // A row that does not exist in the original table cannot be edited, so it is
                // reported and skipped.
                PimsTableRow orgRow = orgTable.Rows[pRow.Name];
                if (orgRow == null)
                {
                    tag = string.Format(PimsTableSubclasses.PimsTableStrings.CannotModifyRowInTable, pRow.Name, TableName);
                    errMsg.Add(tag);
                    retVal = false; continue;
                }

                // The row counts as inactive if any model lists its material in disableTagList. A
                // missing LP variable for an inactive row is skipped without an error.
                bool isInactive = false;
                foreach (PimsModel m in Model.Tags.ModelTagList)
                {
                    if (pRow.Material.Value != null && m.disableTagList.Contains(pRow.Material.Value))
                    {
                        isInactive = true;
                        break;
                    }
                }

                foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                {
                    if (looper)
                    {
                        break;
                    }
                    // Find out which of the supported columns this column is
                    if (IsModifiable(pCol.Field[0]))
                    {
                        // An empty per means the column has no period and applies to every period.
                        string per = "";
                        if (pCol.Period.Value != null)
                        {
                            per = pCol.Period.Value;
                        }

                        string matName = (string)pRow.Material;
                        PimsMaterial mat = Model.Tags.Materials((string)pRow.Material);
                        // Group rows use LP column prefix entry 203 with the row name and a dot.
                        // Material rows use prefix entry 208 with the material name. Rows with an
                        // unknown material that are not groups are skipped.
                        if ((mat == null) || (Model.Tags.Groups(pRow.Name) != null))
                        {
                            if (Model.Tags.Groups(pRow.Name) == null)
                                continue;
                            else
                                // A row for group variables
                                tmpStr = Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[203], pRow.Name, ".");
                        }
                        else
                        {
                            tmpStr = Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[208], matName);
                        }
                        int indexer = 0;
                        foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                        {
                            // Check period if it isn't just a blank
                            if (per != "" && per != pPer.PeriodName)
                            {
                                indexer++;
                                continue;
                            }

                            if (per != "")
                            {
                                varName = Model.nameConcat(tmpStr, per);
                            }
                            else
                            {
                                // Check whether or not there is an edit for this period
                                //  already in the case we are editing (useful for supplies with
                                //  multiple flow rates)
                                if ((pPer.PeriodName != "") && (Columns[m_ParentModel.nameConcat(pCol.Name, pPer.PeriodName)] != null)
                                    && (pRow[m_ParentModel.nameConcat(pCol.Name, pPer.PeriodName)] != EMPTYVAL))
                                {
                                    indexer++;
                                    continue;
                                }
                                // Or it exists already in the case we are importing from
                                if ((pPer.PeriodName != "") && (orgTable.Columns[m_ParentModel.nameConcat(pCol.Name,
                                    pPer.PeriodName)] != null)
                                    && (orgRow[m_ParentModel.nameConcat(pCol.Name, pPer.PeriodName)] != EMPTYVAL))
                                {
                                    indexer++;
                                    continue;
                                }
                                varName = Model.nameConcat(tmpStr, pPer.PeriodName);
                            }
                            // The variable is looked up in the LP of the case's model, not in this
                            // table's parent model.
                            XLPVariable pVar = pimsCase.PimsModel.pXLP.FindVariableObject(varName);
                            if (pVar == null)
                            {
                                if (isInactive)
                                {
                                    break;
                                }

                                tag = string.Format(PimsTableSubclasses.PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, varName);
                                errMsg.Add(tag);
                                retVal = false; 
                                // A missing variable is an error. Before the last period it ends
                                // only this column's period loop. At the last period it also sets
                                // looper, so the rest of the row's columns are skipped.
                                if (indexer + 1 != m_ParentModel.Tags.PeriodTagList.Count)
                                {
                                    break;
                                }
                                looper = true;
                                break;
                            }

                            // Field[0] holds the system key from ParseColumnTag. In each fallback
                            // branch a column without a period reverts to a default: lower bound
                            // 0, upper bound 1.0E+20, or both for FIX. A period-specific column
                            // takes the row's MIN, MAX or FIX if set, and otherwise the original
                            // row's value.
                            switch (pCol.Field[0])
                            {
                                case "MIN":
                                    {
                                        if (pRow[pCol] != -EMPTYVAL)
                                        {
                                            pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Lower, pRow[pCol]);
                                        }
                                        else
                                        {
                                            if (per == "")
                                            {
                                                pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Lower, 0);
                                            }
                                            else
                                            {
                                                if (pRow.MIN == EMPTYVAL)
                                                {
                                                    pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Lower, orgRow[pCol.Field[0]]);
                                                }
                                                else
                                                {
                                                    pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Lower, pRow.MIN);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                case "MAX":
                                    {
                                        if (pRow[pCol] != -EMPTYVAL)
                                        {
                                            pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Upper, pRow[pCol]);
                                        }
                                        else
                                        {
                                            if (per == "")
                                            {
                                                pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Upper, 1.0E+20);
                                            }
                                            else
                                            {
                                                if (pRow.MAX == EMPTYVAL)
                                                {
                                                    pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Upper, orgRow[pCol.Field[0]]);
                                                }
                                                else
                                                {
                                                    // This upper-bound fallback passes pRow.MAX.
                                                    pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Upper, pRow.MAX);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                case "FIX":
                                    {
                                        if (pRow[pCol] != -EMPTYVAL)
                                        {
                                            pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Fixed, pRow[pCol]);
                                        }
                                        else
                                        {
                                            if (per == "")
                                            {
                                                pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Lower, 0);
                                                pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Upper, 1.0E+20);
                                            }
                                            else
                                            {
                                                if (pRow.FIX == EMPTYVAL)
                                                {
                                                    pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Fixed, orgRow[pCol.Field[0]]);
                                                }
                                                else
                                                {
                                                    pimsCase.CaseMgr.AddVarBoundEdit(pVar, (short)ConstraintType.Fixed, pRow.FIX);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                // The cost coefficient is the cell value, or for a column without
                                // a period the original value, and otherwise 0. It is written
                                // negated to the same objective equations Generate uses:
                                // ObjEqns[indexer + 1] for periodic models, and ObjEqns[indexer]
                                // plus MINOBJ, unless GROUP is 99, otherwise.
                                case "COST":
                                    {
                                        double coef = 0;
                                        if (pRow[pCol] != -EMPTYVAL)
                                        {
                                            coef = pRow[pCol];
                                        }
                                        else if (per == "" && orgRow[pCol.Field[0]] != EMPTYVAL)
                                        {
                                            coef = orgRow[pCol.Field[0]];
                                        }
                                        if (m_ParentModel.IsPeriodic)
                                        {
                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[indexer + 1], pVar, -coef);
                                        }
                                        else
                                        {
                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[indexer], pVar, -coef);

                                            XLPEquation minObjEqn = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                            if (pRow["GROUP"] != 99)
                                            {
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(minObjEqn, pVar, -coef);
                                            }
                                        }

                                        break;
                                    }
                                default:
                                    break;
                            }
                            // A period-specific column is applied to its one period and then
                            // stops.
                            if (per != "")
                            {
                                break;
                            }
                            indexer++;
                        }
                    }
                    else
                    {
                        // Check if this non-modifiable column is in the None basecase
                        // This is a hack to be able to modify cost in one case without specifically
                        // referencing that column
                        bool colIsHidden = false;
                        // A filled value in a non-modifiable column is an error only if it differs
                        // from the base table's value and no case up the Modifies chain holds the
                        // same value. For example, if case 5 modifies case 3 and case 3 has 10 in
                        // this cell, a 10 here is accepted.
                        double value = pRow[pCol];
                        if (value != EMPTYVAL)
                        {
                            PimsTableColumn testCol = orgTable.Columns[pCol.Name];
                            if (testCol == null || value != orgRow[testCol])
                            {
                                colIsHidden = true;
                                PimsCase testCase = pimsCase;
                                // Modifies holds the number of the case that this case modifies,
                                // and a value above zero means there is another case to check.
                                while (testCase.Modifies > 0)
                                {
                                    testCase = testCase.PimsModel.Cases.GetCaseByNumber(testCase.Modifies);
                                    if (testCase == null || testCase.Tables[this.TableName] == null) { continue; }
                                    PimsTable table = testCase.Tables[this.TableName].Table;
                                    if (table == null) { continue; }
                                    PimsTableRow trow = table.Rows[pRow.Name];
                                    PimsTableColumn tcol = table.Columns[pCol.Name];
                                    if (trow != null && tcol != null)
                                    {
                                        if (value == trow[tcol])
                                        {
                                            colIsHidden = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (colIsHidden)
                        {
                            tag = string.Format(PimsTableSubclasses.PimsTableStrings.CannotModifyColumnInTable,
                                pCol.Name,
                                TableName);
                            errMsg.Add(tag);
                            retVal = false;
                        }
                    }
                }
            }

            return retVal;
        }
        #endregion
    }
}
