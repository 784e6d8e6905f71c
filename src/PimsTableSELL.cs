/*
 * Builds the SELL table, whose rows are sales of materials or of groups. Validate matches each row
 * to a material, marks it as sold and stores on it an ISell unit code that Generate later reads to
 * decide whether the sale is volume based. Generate creates one sale variable per row and period,
 * copies MIN, MAX and FIX bounds onto it and prices it in objective equations, either directly or
 * divided by a weight-to-volume factor, or through a bilinear link to an SPG recursion. It then
 * adds the variable to the balance equation of the material, its alternate material or a group.
 * LoadSystemKeys registers twelve recognized column keys, four of which also go into modifySet.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableSELL : PimsTableBuySell
    {
        public PimsTableSELL(PimsModel Model, Array Data)
            : base(Model, "SELL", Data)
        {
            // Set after the base constructor has already loaded the data and parsed tags.
            ValidationReportGroupOrder = "70000";
        }
        protected PimsTableSELL()
            : base()
        { }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // Set before the base call so the replica is a PimsTableSELL rather than a plain
            // standard table.
            m_Clone = new PimsTableSELL();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Each listed index of the parent model's Keys is mapped to its text so ParseColumnTag can
        /// recognize these columns.
        /// </summary>
        public override void LoadSystemKeys()
        {
            ArrayList KeyList = new ArrayList();

            KeyList.Add(23);
            KeyList.Add(22);
            KeyList.Add(11);
            KeyList.Add(17);
            KeyList.Add(29);
            KeyList.Add(44);
            KeyList.Add(46);
            KeyList.Add(43);
            KeyList.Add(15);
            KeyList.Add(21);
            KeyList.Add(9);
            KeyList.Add(30);

            foreach (int Item in KeyList)
            {
                systemColumnKeys.Add(m_ParentModel.Keys[Item], Item);
            }
            modifySet.Add(m_ParentModel.Keys[23]);
            modifySet.Add(m_ParentModel.Keys[22]);
            modifySet.Add(m_ParentModel.Keys[11]);
            modifySet.Add(m_ParentModel.Keys[29]);
        }

        /// <summary>
        /// Registers every material named on each row with the parent's tags; the fixed-balance
        /// flag is on if either the submodel's or the main model's FIXBAL setting is.
        /// </summary>
        protected override void AddGlobalTags()
        {
            foreach (PimsTableRow Row in Rows)
            {
                foreach (string m in Row.Material)
                {
                    m_ParentModel.Tags.AddMaterial(m, this, Model.Settings.FIXBAL || MainModel.Settings.FIXBAL);
                }
            }
        }

        public override bool Validate()
        {
            bool Retval = base.Validate();

            int matchedMat = 0;
            // An empty table returns the base result before the no-match error below can fire.
            if (this.Rows.RowList.Count == 0 && this.Columns.ColumnList.Count == 0)
            {
                return Retval;
            }

            foreach (PimsTableRow Row in this.Rows)
            {
                // Rows whose material is not a known material are passed over and do not count
                // toward matchedMat.
                PimsMaterial m = m_ParentModel.Tags.Materials((string)Row.Material);
                if (m != null)
                {
                    matchedMat++;
                    // A sold material that is also a utility gives error IDS_E477 and a false
                    // result, but the material is still marked as sold below.
                    PimsUtility u = m_ParentModel.Tags.Utilities((string)Row.Material);
                    if (u != null)
                    {
                        Retval = false;
                        // Room for the table name plus the at most three utility references added
                        // below.
                        List<string> Fields = new List<string>(4);
                        Fields.Add(this.TableName);
                        // table + record and name (1,2) reference data is trimmed off in validation report, only table name and utility name (3) is allowed
                        for (int i = 0; i < 3 && i < u.TableReferenceList.Count; i++)
                        {
                            Fields.Add(u.TableReferenceList[i].ToString());
                        }

                        PimsMessage msg = new PimsMessage("IDS_E477", Fields.ToArray(), Row.Name, "", new String[] { m.Name });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }
                    // Marks the material as sold, lets non-empty row text replace its description
                    // and ORs Consumed into its first usage entry, keeping flags already set.
                    m.TagType = MaterialType.Sold;
                    if (Row.Text != "")
                        m.Description = Row.Text;
                    m.TagMap[0] |= MaterialUsage.Consumed;
                    // On volume basis ISell is 1 unless WGT has an entry, which makes it 0.
                    if (m_ParentModel.Settings.VolumeBasis == true)
                    {
                        m.ISell = 1;
                        if (Row["WGT"] != PimsTable.EMPTYVAL)
                            m.ISell = 0;
                    }
                    else
                    {
                        // On weight basis ISell ends at 0 when VOL is empty and at 1 once VOL has
                        // any entry.
                        m.ISell = 0;
                        if (Row["VOL"] == 2)
                            m.ISell = 2;
                        if (Row["VOL"] != PimsTable.EMPTYVAL)
                            m.ISell = 1;
                    }
                }
            }

            // No row matching a material gives error IDS_E265, though the result is not changed.
            if (matchedMat == 0)
            {
                PimsMessage msg = new PimsMessage("IDS_E265", new String[] { }, "", "", new String[] { "SELL" });
                PimsSession.Singleton.PimsMessages.Add(msg);
            }

            return Retval;
        }
        public override bool Generate()
        {
            // A global main model returns true before even the base generation runs.
            if (this.m_ParentModel.MainModel.IsGlobal)
            {               
                return true;
            }
            string VarName;
            bool PriceBySPG, VolumeBased;
            PimsRecursion SPGRecursion;
            XLPVariable XVar;
            XLPVariable YVar;
            XLPVariable YVarSPG;
            XLPEquation MultiPlierConstraint;
            bool Retval;
            Retval = base.Generate();

            int periodCtr = 0;
            // Placeholder; each period overwrites VTW from the material before it is used.
            double VTW = 1.0E30;
            // BLNXXX is optional; its SPG column is looked up once for all rows.
            PimsTable blnXxxTable = (this.m_ParentModel.GetTable("BLNXXX"));
            PimsTableColumn spgBlnXxx = null;
            if (blnXxxTable != null)
            {
                spgBlnXxx = blnXxxTable.Columns["SPG"];
            }

            if (this.Rows.RowList.Count == 0 && this.Columns.ColumnList.Count == 0)
            {
                return Retval;
            }
            foreach (PimsTableRow SellRow in this.Rows)
            {
                // The period context is cleared per row and set again for each period at the top
                // of the period loop.
                m_ParentModel.PeriodContext = null;
                // Reset Period Counter
                periodCtr = 0;
                PimsMaterial Mat = m_ParentModel.Tags.Materials((string)SellRow.Material);
                // Gas materials scale by GVTW, all others by XVTW.
                double vtwBasis = m_ParentModel.Settings.XVTW;
                if (Mat != null && Mat.IsGas)
                    vtwBasis = m_ParentModel.Settings.GVTW;
                VolumeBased = false;
                // A sale is volume based only on volume basis with ISell at or below 0 and not
                // -99.
                if (Mat != null && m_ParentModel.Settings.VolumeBasis == true && Mat.ISell <= 0 && Mat.ISell != -99)
                    VolumeBased = true;
                PriceBySPG = false;
                // A static VPRICE entry on weight basis prices this row through SPG in every
                // period.
                if (Mat != null && m_ParentModel.Settings.VolumeBasis == false && SellRow["VPRICE"] != EMPTYVAL)
                    PriceBySPG = true;

                // Must check if there are conflicting settings with VPRICE versus PRICE

                bool hasDupePriceParams = false;

                foreach (PimsPeriod pCtx in this.m_ParentModel.Tags.PeriodTagList)
                {
                    bool periodicPriceBySPG = false;

                    if (Mat != null)
                    {
                        // Only named periods can have their own VPRICE entry.
                        if (pCtx.PeriodName != "")
                        {
                            if (!this.m_ParentModel.Settings.VolumeBasis && SellRow[Model.nameConcat("VPRICE", pCtx.PeriodName)] != EMPTYVAL)
                                periodicPriceBySPG = true;
                        }
                    }

                    // A PRICE entry, periodic or static, or a positive IVol together with a VPRICE
                    // gives warning IDS_W924 and sets hasDupePriceParams; the flag stays set for
                    // the row's later periods.
                    if (periodicPriceBySPG)
                    {
                        // Check against existing price
                        if ((SellRow[Model.nameConcat("PRICE", pCtx.PeriodName)] != EMPTYVAL || Mat.IVol > 0)
                            && SellRow[Model.nameConcat("VPRICE", pCtx.PeriodName)] != EMPTYVAL)
                        {
                            PimsMessage prMsg = new PimsMessage("IDS_W924", new string[] { this.TableName }, SellRow.Name, Model.nameConcat("PRICE", pCtx.PeriodName),
                                new string[] { Model.nameConcat("PRICE", pCtx.PeriodName), SellRow.Name, Model.nameConcat("VPRICE", pCtx.PeriodName) });
                            PimsSession.Singleton.PimsMessages.Add(prMsg);
                            hasDupePriceParams = true;
                        }
                        else if (SellRow["PRICE"] != EMPTYVAL || Mat.IVol > 0)
                        {
                            if (SellRow[Model.nameConcat("VPRICE", pCtx.PeriodName)] != EMPTYVAL)
                            {
                                PimsMessage prMsg = new PimsMessage("IDS_W924", new string[] { this.TableName }, SellRow.Name, "PRICE",
                                    new string[] { "PRICE", SellRow.Name, Model.nameConcat("VPRICE", pCtx.PeriodName) });
                                PimsSession.Singleton.PimsMessages.Add(prMsg);
                                hasDupePriceParams = true;
                            }
                        }
                    }
                    else if (PriceBySPG)
                    {
                        // Check against existing price for static structure
                        if ((SellRow[Model.nameConcat("PRICE", pCtx.PeriodName)] != EMPTYVAL || Mat.IVol > 0)
                            && SellRow["VPRICE"] != EMPTYVAL)
                        {
                            PimsMessage prMsg = new PimsMessage("IDS_W924", new string[] { this.TableName }, SellRow.Name, Model.nameConcat("PRICE", pCtx.PeriodName),
                                new string[] { Model.nameConcat("PRICE", pCtx.PeriodName), SellRow.Name, "VPRICE" });
                            PimsSession.Singleton.PimsMessages.Add(prMsg);
                            hasDupePriceParams = true;
                        }
                        else if (SellRow["PRICE"] != EMPTYVAL || Mat.IVol > 0)
                        {
                            // In the static case a plain PRICE against VPRICE is reported only in
                            // the first period.
                            if (SellRow["VPRICE"] != EMPTYVAL && periodCtr == 0)
                            {
                                PimsMessage prMsg = new PimsMessage("IDS_W924", new string[] { this.TableName }, SellRow.Name, "PRICE",
                                    new string[] { "PRICE", SellRow.Name, "VPRICE" });
                                PimsSession.Singleton.PimsMessages.Add(prMsg);
                                hasDupePriceParams = true;
                            }
                        }
                    }

                    m_ParentModel.PeriodContext = pCtx;
                    // A row that is not a material may name a group; its sale variable is bounded
                    // like a material's and added with +1 to that group's balance equation; with
                    // no such group nothing is added.
                    if (Mat == null)
                    {
                        // Allowing Volume to Sell to a group

                        PimsGroup Group = m_ParentModel.Tags.Groups(SellRow.Name);
                        if (Group != null)
                        {
                            VarName = m_ParentModel.nameConcat(SellRow.Name, pCtx.PeriodName, m_ParentModel.Name);
                            XVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat(this.m_ParentModel.KeyTable.LPColumnPrefixTable[202], VarName)); // "XSELL"

                            // Bounds are applied MIN, then MAX, then FIX, so a FIX entry overrides
                            // both and also sets the starting value.
                            if (SellRow.MIN != EMPTYVAL)
                                XVar.LowerBnd = SellRow.MIN;
                            if (SellRow.MAX != EMPTYVAL)
                                XVar.UpperBnd = SellRow.MAX;
                            if (SellRow.FIX != EMPTYVAL)
                            {
                                XVar.LowerBnd = SellRow.FIX;
                                XVar.UpperBnd = SellRow.FIX;
                                XVar.Value = SellRow.FIX;
                            }

                            MultiPlierConstraint = Group.GetBalanceEqn(m_ParentModel, periodCtr);
                            if (MultiPlierConstraint != null)
                                m_ParentModel.NewXLPLinearNonZero(MultiPlierConstraint, XVar, 1);
                        }

                        // The counter still moves on so later periods use the right equation
                        // indexes.
                        periodCtr++;
                        continue;
                    }
                    // Add The variable to the Column
                    VarName = Model.nameConcat(Mat.Name, pCtx.PeriodName, m_ParentModel.Name);
                    // The variable name joins a prefix key with material, period and model names.
                    XVar = m_ParentModel.pXLP.GetXLPVariable(this.m_ParentModel.nameConcat(this.m_ParentModel.Keys[63], VarName)); // "XSELL"
                                                                                                                                   // Copying BOX Constraints from PIMS
                    if (SellRow.MIN != EMPTYVAL)
                        XVar.LowerBnd = SellRow.MIN;
                    if (SellRow.MAX != EMPTYVAL)
                        XVar.UpperBnd = SellRow.MAX;
                    if (SellRow.FIX != EMPTYVAL)
                    {
                        XVar.LowerBnd = SellRow.FIX;
                        XVar.UpperBnd = SellRow.FIX;
                        // Fix Takes priority over Model bounds..

                        XVar.Value = SellRow.FIX;
                    }
                    // The material's VTW is replaced when BLNXXX has a row for material plus
                    // period, or else for the material alone, whose SPG is not 1e30: SPG 0.75 with
                    // basis 8 gives VTW 6.
                    VTW = Mat.VTW;

                    if (blnXxxTable != null)
                    {
                        PimsTableRow blnXxxRow = blnXxxTable.Rows[m_ParentModel.nameConcat(Mat.Name, pCtx.PeriodName)];
                        if (blnXxxRow == null)
                            blnXxxRow = blnXxxTable.Rows[Mat.Name];
                        if (blnXxxRow != null)
                            if (spgBlnXxx != null && blnXxxRow[spgBlnXxx] != 1e30)
                            {
                                VTW = blnXxxRow[spgBlnXxx] * vtwBasis;
                            }
                    }
                    // Entering The PROFIT,MINPROFIT Tags Block 
                    if (SellRow[this.m_ParentModel.Keys[29]] != EMPTYVAL && !(PriceBySPG || periodicPriceBySPG))
                    {
                        // PROFIT Tag
                        // Note: objective equation sign will dictated by Maximize/Minimize command
                        if (!m_ParentModel.IsPeriodic)
                        {
                            // Static models use ObjEqns[periodCtr], periodic ones
                            // ObjEqns[periodCtr + 1]; static models also add the term to MINOBJ
                            // when it exists and GROUP is not 99.
                            m_ParentModel.NewXLPLinearNonZero(this.m_MainModel.ObjEqns[periodCtr], XVar, SellRow[this.m_ParentModel.Keys[29]]); //"PROFIT"

                            XLPEquation eqnMinProfit = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                            if (eqnMinProfit != null && SellRow["GROUP"] != 99)
                                m_ParentModel.NewXLPLinearNonZero(eqnMinProfit, XVar, SellRow[this.m_ParentModel.Keys[29]]);
                        }
                        else
                        {
                            m_ParentModel.NewXLPLinearNonZero(this.m_MainModel.ObjEqns[periodCtr + 1], XVar, SellRow[this.m_ParentModel.Keys[29]]); //"PROFIT"
                        }

                    }
                    else if (PriceBySPG || periodicPriceBySPG)
                    {
                        // Price price by SPG is defined at SELL table
                        // MINPROFIT Tag..
                        // Note: objective equation sign will dictated by Maximize/Minimize command
                        SPGRecursion = m_ParentModel.GetRecursion("SPG", Mat.Name);
                        // Without an SPG recursion, or with a positive IVol and a duplicate price,
                        // the coefficient is the Keys[44] entry divided by VTW; VTW is forced to 1
                        // in the duplicate case, so 50 stays 50, while VTW 5 would make it 10.
                        if (SPGRecursion == null || (Mat.IVol > 0 && hasDupePriceParams))
                        {
                            if (Mat.IVol > 0 && hasDupePriceParams)
                                VTW = 1.0;
                            else if (Mat.BlendType == BlendType.Specification)
                            {
                                // Raw material which listed on SELL but doesn't listed under RECMATRL or BLNXXX, warns if it is spec blending
                                PimsMessage Msg = new PimsMessage("IDS_W926", new string[] { this.TableName }, SellRow.Name, "VPRICE", new String[] { Mat.Name, "SPG" });
                                PimsSession.Singleton.PimsMessages.Add(Msg);
                            }
                            if (!m_ParentModel.IsPeriodic)
                            {
                                m_ParentModel.NewXLPLinearNonZero(this.m_MainModel.ObjEqns[periodCtr], XVar, SellRow[this.m_ParentModel.Keys[44]] / VTW); //"MINPROFIT"

                                XLPEquation eqnMinProfit = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                if (eqnMinProfit != null && SellRow["GROUP"] != 99)
                                    m_ParentModel.NewXLPLinearNonZero(eqnMinProfit, XVar, SellRow[this.m_ParentModel.Keys[44]] / VTW);
                            }
                            else
                            {
                                m_ParentModel.NewXLPLinearNonZero(this.m_MainModel.ObjEqns[periodCtr + 1], XVar, SellRow[this.m_ParentModel.Keys[44]] / VTW); //"MINPROFIT"                                
                            }
                        }
                        else
                        {
                            // MINPROFIT has to be given for each SPG sell
                            // SZZZ = XSELL/VTW:VTW
                            YVarSPG = SPGRecursion.GetXlpVar(m_ParentModel, periodCtr);
                            // With an SPG recursion a second variable Y is made, tied by EXXX with
                            // right-hand side 0 as vtwBasis times SPG times Y minus the sale, so Y
                            // carries the price without dividing by VTW.
                            YVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("SZZZ", VarName)); // "SZZZ"
                            // Y's bounds come from the sale bounds over vtwBasis times the
                            // opposite SPG bound: upper 600, basis 6 and SPG lower 0.5 give an
                            // upper of 200; unbounded or negative cases fall back to 1.0E20.
                            if (XVar.UpperBnd != 1.0E20 && YVarSPG.LowerBnd >= 0)
                                YVar.UpperBnd = XVar.UpperBnd / (vtwBasis * YVarSPG.LowerBnd);
                            else
                                YVar.UpperBnd = 1.0E20;
                            if (XVar.LowerBnd != -1.0E20 && YVarSPG.UpperBnd >= 0)
                                YVar.LowerBnd = XVar.LowerBnd / (vtwBasis * YVarSPG.UpperBnd);
                            else
                                YVar.LowerBnd = -1.0E20;

                            MultiPlierConstraint = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("EXXX", VarName)); // "EXXX"
                            MultiPlierConstraint.RHS = 0.0;
                            m_ParentModel.AddBilinearTerm(MultiPlierConstraint, YVarSPG, YVar, vtwBasis);
                            m_ParentModel.NewXLPLinearNonZero(MultiPlierConstraint, XVar, -1.0);

                            // Adding the variable to Objective Equation....
                            // Note: objective equation sign will dictated by Maximize/Minimize command
                            if (!m_ParentModel.IsPeriodic)
                            {
                                // Y, not the sale variable, goes into the objective with the
                                // undivided Keys[44] entry.
                                m_ParentModel.NewXLPLinearNonZero(this.m_MainModel.ObjEqns[periodCtr], YVar, SellRow[m_ParentModel.Keys[44]]); //"MINPROFIT"

                                XLPEquation eqnMinProfit = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                if (eqnMinProfit != null && SellRow["GROUP"] != 99)
                                    m_ParentModel.NewXLPLinearNonZero(eqnMinProfit, YVar, SellRow[m_ParentModel.Keys[44]]);
                            }
                            else
                            {
                                m_ParentModel.NewXLPLinearNonZero(this.m_MainModel.ObjEqns[periodCtr + 1], YVar, SellRow[m_ParentModel.Keys[44]]); //"MINPROFIT"                                
                            }
                        }
                    }// Setting Price by SPG
                    // Add to the Balance Eqns in pXLP.. if this is not an Alternate Material  i.e. GASU600
                    if (m_ParentModel.Tags.AltMatTags(Mat.Name) == null)
                    {
                        // Volume-based sales enter the balance divided by VTW, or, with an SPG
                        // recursion, as the sale times the inverse recursion variable scaled by
                        // 1/vtwBasis; all other sales enter with 1.
                        if (VolumeBased)  // Volume Basis is true and Material has Non -Default Units
                        {
                            SPGRecursion = m_ParentModel.GetRecursion("SPG", Mat.Name);
                            if (SPGRecursion == null)
                            {
                                m_ParentModel.NewXLPLinearNonZero(Mat.GetBalanceEqn(m_ParentModel, periodCtr), XVar, 1 / VTW);
                            }
                            else
                            {
                                YVarSPG = SPGRecursion.GetXlpVar(m_ParentModel, periodCtr);
                                PimsRecursion Inverse = SPGRecursion.GetRecInverse(m_ParentModel);
                                YVar = Inverse.GetXlpVar(m_ParentModel, periodCtr);
                                m_ParentModel.AddBilinearTerm(Mat.GetBalanceEqn(m_ParentModel, periodCtr), XVar, YVar, 1 / vtwBasis);
                            }
                        }
                        else
                            m_ParentModel.NewXLPLinearNonZero(Mat.GetBalanceEqn(m_ParentModel, periodCtr), XVar, 1.0);
                    }
                    else
                    {
                        // A;ternate Material  i.e. GASOHOL600 in GASOHOL600,85,GASU600 ,0.15
                        PimsMaterial AltMat = m_ParentModel.Tags.AltMatTags(Mat.Name).Material;
                        if (AltMat == null) continue;

                        {
                            // The alternate material's VTW is worked out like the material's,
                            // choosing GVTW or XVTW by its own gas flag.
                            VTW = AltMat.VTW;
                            if (blnXxxTable != null)
                            {
                                PimsTableRow blnXxxRow = blnXxxTable.Rows[m_ParentModel.nameConcat(AltMat.Name, pCtx.PeriodName)];
                                if (blnXxxRow == null)
                                    blnXxxRow = blnXxxTable.Rows[AltMat.Name];
                                if (blnXxxRow != null)
                                    if (spgBlnXxx != null && blnXxxRow[spgBlnXxx] != 1e30)
                                    {
                                        if (AltMat.IsGas)
                                            VTW = blnXxxRow[spgBlnXxx] * this.m_ParentModel.Settings.GVTW;
                                        else
                                            VTW = blnXxxRow[spgBlnXxx] * this.m_ParentModel.Settings.XVTW;
                                    }
                            }
                        }

                        //  Alternate Material  i.e. GASOHOL600 in GASOHOL600,85,GASU600 ,0.15
                        if (VolumeBased)  // Volume Basis is true and Material has Non -Default Units
                        {
                            SPGRecursion = m_ParentModel.GetRecursion("SPG", AltMat.Name);
                            if (SPGRecursion == null)
                            {
                                // The volume-based alternate path writes to AltMat's balance
                                // equation, as the non-volume path does.
                                m_ParentModel.NewXLPLinearNonZero(AltMat.GetBalanceEqn(m_ParentModel, periodCtr), XVar, 1 / VTW);
                            }
                            else
                            {
                                YVarSPG = SPGRecursion.GetXlpVar(m_ParentModel, periodCtr);
                                PimsRecursion Inverse = SPGRecursion.GetRecInverse(m_ParentModel);
                                YVar = Inverse.GetXlpVar(m_ParentModel, periodCtr);
                                m_ParentModel.AddBilinearTerm(AltMat.GetBalanceEqn(m_ParentModel, periodCtr), XVar, YVar, 1 / vtwBasis);
                            }
                        }
                        else
                            m_ParentModel.NewXLPLinearNonZero(AltMat.GetBalanceEqn(m_ParentModel, periodCtr), XVar, 1.0);
                    }

                    // A Keys[15] entry selects the first group with that number that has members
                    // and is balanced; if the material is a member it gets -1 in that group's
                    // balance, and the search stops at that group either way.
                    if (SellRow[this.m_ParentModel.Keys[15]] != EMPTYVAL)
                    {
                        foreach (PimsGroup tblGroup in m_ParentModel.Tags.GroupTagList)
                            if (tblGroup.GroupNumber == SellRow[this.m_ParentModel.Keys[15]] && tblGroup.MemberList.Count > 0 && tblGroup.IsBalanced(m_ParentModel))
                            {
                                for (int j = 0; j < tblGroup.MemberList.Count; j++)
                                {
                                    string Mem = tblGroup.MemberList[j].ToString();

                                    if (Mem == Mat.Name)
                                    {
                                        m_ParentModel.NewXLPLinearNonZero(tblGroup.GetBalanceEqn(m_ParentModel, periodCtr).Name, XVar.Name, -1);
                                        break;
                                    }
                                }
                                break;
                            }
                    } // Group is not empty
                    // Moves the balance and objective indexes to the next period.
                    periodCtr++;
                } // Looping Over Time  !!
            } // SELL rows Loop For the Materials Variables

            return Retval;
        }
        public override bool IsToValidationReport 
        {
            // SELL always reports to the validation report.
            get { return true; } 
        }
    }
}
