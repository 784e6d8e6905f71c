/*
 * Parses the row and column tags of a purchase or sale table and turns a case's changes to that
 * table into bound and coefficient edits on the linear program. ParseRowTag splits a row name into
 * material and period, ParseColumnTag splits a column name into a system key and period, and
 * ParseRowColTags then runs periodicity processing. Modify walks every sparse cell of each case
 * row, finds the buy and sell variables for each affected period, and records bound edits (MIN,
 * MAX, FIX), objective and penalty coefficients (COST, PRICE), SPG drum bounds and priority
 * coefficients through the case manager. When RECEIVE or SHIP tables are loaded, ReceiveBuy and
 * ShipSell spread scheduled receipts or shipments over the period calendar, returning a quantity
 * added to the limits and a weighted average cost or price that replaces the cell value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Table of purchases and sales
    /// </summary>
    public class PimsTableBuySell : PimsTableStandard
    {
        #region Events

        /// <summary>
        /// The event notification
        /// </summary>
        public event Delegates.NotifyMessageDelegate NotifyMessage;

        #endregion Events

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="tableName"></param>
        /// <param name="Data"></param>
        protected PimsTableBuySell(PimsModel Model, string tableName, System.Array Data)
            : base(Model, tableName, Data)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected PimsTableBuySell() : base()
        {

        }
        /// <summary>
        /// This function parses the row tag
        /// </summary>
        /// <param name="pRow"></param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // The base parse runs first. The extended-tag branch reads the fields the base left in
            // pRow.Field, while the plain branch appends to that list and then reads Field[0] and
            // Field[1] at once, so it expects the list to start empty.
            base.ParseRowTag(pRow);
             
            // start :support for extended tags
            if (MainModel.Settings.ExtendedTags)
            {
                // With extended tags the first field is always the material, and a period is set
                // only when there are exactly two fields; a row with three or more fields gets no
                // period from this method.
                pRow.Material.Value = pRow.Field[0]; // material name = first field

                if (pRow.Field.Count == 2)
                {
                    pRow.Period.Value = pRow.Field[1]; // period name = second field
                }
            }
            else
            {
                // row name = material name + period name  
                // no colons
                if (pRow.Name.Length > 3)
                {
                    // Without separators the name is cut at a fixed width: the first three
                    // characters are the material and the rest is the period, so 'ANSP01' gives
                    // the fields 'ANS' and 'P01'.
                    pRow.Field.Add(pRow.Name.Substring(0, 3));
                    pRow.Field.Add(pRow.Name.Substring(3));
                    pRow.Material.Value = pRow.Field[0];
                    pRow.Period.Value = pRow.Field[1];
                }
                else
                {
                    // A name of three characters or fewer is taken whole as the material; Period
                    // is left as it was, so such rows apply to every period.
                    pRow.Field.Add(pRow.Name);
                    pRow.Material.Value = pRow.Field[0];
                }
            }
            // end
        }
        /// <summary>
        /// This function parses the column tag
        /// </summary>
        /// <param name="pCol"></param>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            // Only a name found in systemColumnKeys gets a SystemKey and ColumnTypeCode here; any
            // other column keeps the values the base parse gave it.
            base.ParseColumnTag(pCol);
            string colname;

            // start :support for extended tags
            if (MainModel.Settings.ExtendedTags)
            {
                // With extended tags the first field must match a system key exactly. An unknown
                // first field leaves the column as the base parsed it, and the second field is
                // read as the period only after a key match.
                colname = pCol.Field[0];
                if (systemColumnKeys.ContainsKey(colname))
                {
                    pCol.SystemKey.Value = pCol.Field[0];
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];

                    if (pCol.Field.Count > 1)
                    {
                        pCol.Period.Value = pCol.Field[1]; // period name = second field
                    }
                }
            }
            else
            {
                // No colons
                colname = pCol.Name;
                // Plain tags are tried first as an exact key, such as a bare 'MAX', which has no
                // period.
                if (systemColumnKeys.ContainsKey(colname))
                {
                    pCol.Field.Add(colname); //key
                    pCol.SystemKey.Value = colname;
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                }
                else  // System key-value pair is not found.. check whether the colname has extra leading characters
                {
                    // Otherwise a system key that prefixes the name is split off and the rest
                    // becomes the period, so with a key 'MAX' the column 'MAXP01' gets SystemKey
                    // 'MAX' and period 'P01'. The first prefixing key in the dictionary's
                    // enumeration order wins, so when one key is a prefix of another, which one
                    // matches depends on that order. The comparison is case-sensitive under the
                    // model's English culture.
                    string refColumnName = pCol.Name;
                    foreach (string key in systemColumnKeys.Keys)
                    {
                        if (refColumnName.StartsWith(key, false, m_ParentModel.englishCulture))  
                        {
                            pCol.Field.Add(key); //key
                            pCol.SystemKey.Value = key;
                            pCol.ColumnTypeCode = (int)systemColumnKeys[key];
                            pCol.Period.Value = pCol.Name.Substring(key.Length); // period
                            pCol.Field[1] = pCol.Period.Value; //Period
                            break;
                        }
                    }
                }
                // :MOD-BGN: TBC001---------------18-Feb-2004--------------------------------
                if (pCol.ColumnTypeCode == -1)
                {
                    // A column whose type code is still -1 after both matches gets its whole name
                    // appended as its field, so later code that reads Field[0] still finds a
                    // value.
                    pCol.Field.Add(pCol.Name);
                }
            }
            // end
        }

        /// <summary>
        /// Parses all row and column tags through the base, then derives periodicity from the
        /// result.
        /// </summary>
        public override void ParseRowColTags()
        {
            // ProcessPeriodicity runs only after base.ParseRowColTags has returned, so it sees
            // whatever the base step filled in.
            base.ParseRowColTags();
            //:MOD-BGN: PER002---------22-Apr-2004--------------------------------
            ProcessPeriodicity();
            //:MOD-END: PER002---------22-Apr-2004--------------------------------
        }
        /// <summary>
        /// This function modifies the case
        /// </summary>
        /// <param name="pimsCase"></param>
        /// <param name="currentCase"></param>
        /// <param name="errMsg"></param>
        /// <param name="warMsg"></param>
        /// <returns></returns>
        public override bool Modify(PimsCase pimsCase, PimsCase currentCase, List<string> errMsg, List<string> warMsg)
        {
            // The base result gates everything: if the base modify fails, the method returns false
            // before any edit from this table is recorded. After that, modified turns false only
            // through errors collected in errMsg. A bad row, variable or column is reported and
            // skipped, and the remaining rows are still processed.
            bool modified = base.Modify(pimsCase, currentCase, errMsg, warMsg);

            bool ignorePricingCols;
            string errStr;
            // These flags decide whether receipts (BUY with RECEIVE loaded) or shipments (SELL
            // with SHIP loaded) adjust the limits and prices below.
            bool IsRecVisible = false;
            bool IsShipVisible = false;
            // dMinLimit lives outside the loops, but each period resets it from the variable's
            // lower bound before use.
            double dMinLimit = 0.0;
            // AveCost is written by the COST or PRICE case before it is read, so this starting
            // value never reaches PenaltyUpdate.
            double AveCost = 1e+30;

            if (!modified)
                return false;

            //finding out whether RECEIVE and SHIP tables are used.
            for (int n = 0; n < m_ParentModel.LoadedTables.Count; n++)
            {
                // Tables are matched by their string form. Both names are checked on every entry,
                // so the order in which tables were loaded does not matter.
                if (m_ParentModel.LoadedTables[n].ToString() == "RECEIVE")
                    IsRecVisible = true;
                if (m_ParentModel.LoadedTables[n].ToString() == "SHIP")
                    IsShipVisible = true;
            }

            foreach (PimsTableRow pRow in Rows)
            {
                // strPlant stays empty when the row has no plant; it is only copied into the
                // penalty records below.
                string strPlant = "";
                if (pRow.Plant.Value != null)
                {
                    strPlant = pRow.Plant.Value;
                }
                ignorePricingCols = false;
                // Case rows are matched to the base table by name. A row that exists only in the
                // case cannot be modified: it is reported, and none of its columns are processed.
                PimsTableRow orgPRow = orgTable.Rows[pRow.Name];
                if (orgPRow == null)
                {
                    errStr = string.Format(PimsTableSubclasses.PimsTableStrings.CannotModifyRowInTable, pRow.Name, TableName);
                    errMsg.Add(errStr);
                    modified = false;
                }
                else
                {
                    // The material is found from the first row field. Gas materials scale SPG
                    // bounds by GVTW and all others by XVTW; an unknown material also takes XVTW.
                    // inTVTW is the divisor in every SPG drum bound below.
                    PimsMaterial pMat = m_ParentModel.Tags.Materials(pRow.Field[0]);
                    double inTVTW = m_ParentModel.Settings.XVTW;
                    if (pMat != null && pMat.IsGas)
                    {
                        inTVTW = m_ParentModel.Settings.GVTW;
                    }

                    // A material on the model's disable list is skipped quietly: no edits and no
                    // error for any of its columns.
                    if (!pimsCase.PimsModel.disableTagList.Contains(pRow.Field[0]))
                    {
                        foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                        {
                            // ignorePricingCols is set only when the variable lookup fails on the
                            // last period index; it then ends the column loop for this row.
                            if (ignorePricingCols)
                                break;

                            // Columns with a modifiable system key go through the per-period
                            // switch below; all other columns go to the check at the end of this
                            // loop.
                            if (IsModifiable(pCol.Field[0]))
                            {
                                // perName is the column's own period. An empty value means the
                                // column applies to every period in PeriodTagList.
                                string perName = "";
                                if (pCol.Period.Value != null)
                                {
                                    perName = pCol.Period.Value;
                                }
                                // Material rows are keyed by material, and utility tables by the
                                // row's utility.
                                string skey = (string)pRow.Material;
                                if (TableName == "UTILBUY" || TableName == "UTILSEL")
                                {
                                    skey = (string)pRow.Utility;
                                }
                                // buykey names the variable whose bounds and price are edited and
                                // selkey the partner variable that receives the penalty
                                // coefficient. For SELL and UTILSEL the two model keys swap roles.
                                string buykey = m_ParentModel.Keys[93];
                                string selkey = m_ParentModel.Keys[63];

                                if (TableName == "SELL" || TableName == "UTILSEL")
                                {
                                    buykey = m_ParentModel.Keys[63];
                                    selkey = m_ParentModel.Keys[93];
                                }

                                //note: if the row represents a group rather than a material, need to handle the limit.
                                if (m_ParentModel.Tags.Groups(skey) != null)
                                {
                                    // Rows naming a group use the fixed ABUY and ASEL prefixes
                                    // instead of the model keys, still swapped for sale tables.
                                    if (TableName == "BUY" || TableName == "UTILBUY")
                                    {
                                        buykey = "ABUY";
                                        selkey = "ASEL";
                                    }
                                    else if (TableName == "SELL" || TableName == "UTILSEL")
                                    {
                                        buykey = "ASEL";
                                        selkey = "ABUY";
                                    }
                                }

                                bool ispricerecvisible = false;
                                // With a weight basis and a VPRICE value in the base row, SPG drum
                                // bounds are applied, and PRICE columns raise a warning instead of
                                // editing the objective.
                                if (!m_ParentModel.Settings.VolumeBasis && orgPRow["VPRICE"] != EMPTYVAL)
                                {
                                    ispricerecvisible = true;
                                }

                                int perCount = 0;
                             
                                // perCount tracks pPer's zero-based index in PeriodTagList,
                                // because skipped periods still increment it; SPG lookups and
                                // ObjEqns indexing depend on that. Example: with periods P1, P2
                                // and P3 and a column for P2, P1 is skipped, raising perCount to
                                // 1, and P2 is handled at index 1. A column with its own period
                                // leaves the loop after that period, while a generic column runs
                                // through all of them.
                                foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                                {
                                    if ((perName != "") && (perName != pPer.PeriodName))
                                    {
                                        perCount++;
                                        continue;
                                    }

                                    // Without a receipt or shipment, criodVol adds nothing to the
                                    // limits and dAveCost stays at 1e+30, so the cell value is
                                    // used as the price.
                                    double criodVol = 0.0;
                                    double dAveCost = 1e+30;

                                    if (IsRecVisible && TableName == "BUY")
                                    {
                                        // Receipts are computed only for BUY and shipments only
                                        // for SELL. UTILBUY and UTILSEL rows never get these
                                        // adjustments.
                                        ReceiveBuy((string)pRow.Material, pPer, NotifyMessage, out dAveCost, out criodVol);
                                    }

                                    if (IsShipVisible && TableName == "SELL")
                                    {
                                        ShipSell((string)pRow.Material, pPer, NotifyMessage, out dAveCost, out criodVol);
                                    }

                                    string varName, matVarName;
                                    double tstPRICE1;
                                    double tstPRICE2;
                                    string surgeDrumLimit;

                                    // A period-specific column builds its variable names from its
                                    // own period; a generic column uses the loop's period after
                                    // the two precedence checks below.
                                    if (perName != "")
                                    {
                                        varName = Model.nameConcat(new string[] { buykey, skey, perName });
                                        matVarName = Model.nameConcat(new string[] { selkey, skey, perName });
                                    }
                                    else
                                    {

                                        //Do not apply update if column is already modified by this case
                                        if (pPer.PeriodName != "" && (Columns[m_ParentModel.nameConcat(new string[] { pCol.Name, pPer.PeriodName })] != null) &&
                                            (pRow[m_ParentModel.nameConcat(new string[] { pCol.Name, pPer.PeriodName })] != 1e+30))
                                        {
                                            // A period-specific column for this period that has a
                                            // case value takes precedence, so the generic column
                                            // is not applied to that period. Example: with MAX and
                                            // MAXP2 both set in the case, MAX is applied to P1 and
                                            // P3 only.
                                            perCount++;
                                            continue;
                                        }

                                        if (pPer.PeriodName != "" && (orgTable.Columns[m_ParentModel.nameConcat(new string[] { pCol.Name, pPer.PeriodName })] != null) &&
                                            (orgPRow[m_ParentModel.nameConcat(new string[] { pCol.Name, pPer.PeriodName })] != 1e+30))
                                        {
                                            // The same precedence holds against the base table: a
                                            // period-specific base value also keeps the generic
                                            // case column away from that period.
                                            perCount++;
                                            continue;
                                        }

                                        // Example: with buykey K, material ANS and period P1, the
                                        // edited variable is named by nameConcat of K, ANS and P1,
                                        // and the partner variable is built the same way from
                                        // selkey.
                                        varName = Model.nameConcat(new string[] { buykey, skey, pPer.PeriodName });
                                        matVarName = Model.nameConcat(new string[] { selkey, skey, pPer.PeriodName });
                                    }

                                    // Both variables are looked up in the case model's matrix. A
                                    // missing partner variable only turns off the penalty
                                    // coefficients, but a missing main variable is an error.
                                    XLPVariable pVar = pimsCase.PimsModel.pXLP.FindVariableObject(varName);
                                    XLPVariable bPVar = pimsCase.PimsModel.pXLP.FindVariableObject(matVarName);


                                    // A missing variable is reported and ends the period loop for
                                    // this column. If it failed on the last period index, the
                                    // row's remaining columns are skipped as well.
                                    if (pVar == null)
                                    {
                                        errStr = string.Format(PimsTableSubclasses.PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, varName);
                                        errMsg.Add(errStr);
                                        modified = false;
                                        if ((perCount + 1) == m_ParentModel.Tags.PeriodTagList.Count)
                                        {
                                            ignorePricingCols = true;
                                        }
                                        break;
                                    }

                                    bool pricerecvisible = false;
                                    // The same price-record test is made per period against the
                                    // base VPRICE column for that period; either test turns SPG
                                    // bounds on.
                                    if (!m_ParentModel.Settings.VolumeBasis && pPer.PeriodName != "" &&
                                        orgPRow[Model.nameConcat(new string[] { "VPRICE", pPer.PeriodName })] != EMPTYVAL)
                                    {
                                        pricerecvisible = true;
                                    }

                                    // Both limits start at the variable's current bounds, so a
                                    // side that a case does not edit keeps its existing value in
                                    // the SPG calculations below.
                                    dMinLimit = pVar.LowerBnd;
                                    double dMaxLimit = pVar.UpperBnd;

                                    string var = pCol.Field[0];
                                    switch (var)
                                    {
                                        #region MIN
                                        case "MIN":
                                            // A MIN value plus any receipt quantity becomes the
                                            // new lower bound; for example, a MIN of 50 with 20
                                            // received gives 70.
                                            if (pRow[pCol] != -1e+30)
                                            {
                                                //:MOD-BGN: TBC002--------------07-Nov-2004-------------------------------
                                                dMinLimit = pRow[pCol] + criodVol;
                                                //:MOD-END: TBC002--------------07-Nov-2004-------------------------------
                                                pimsCase.CaseMgr.AddVarBoundEdit(pVar, -1, dMinLimit);
                                            }
                                            else
                                            {
                                                //:MOD-BGN: TBC002--------------07-Nov-2004-------------------------------
                                                dMinLimit = criodVol;
                                                //:MOD-END: TBC002--------------07-Nov-2004-------------------------------
                                                if (perName == "")
                                                {
                                                    // An empty MIN on a generic column sets the lower
                                                    // bound to the received quantity alone, which is
                                                    // zero without receipts.
                                                    pimsCase.CaseMgr.AddVarBoundEdit(pVar, -1, dMinLimit);
                                                }
                                                else
                                                {
                                                    // An empty cell in a period-specific column falls
                                                    // back to the case row's generic MIN, or to the base
                                                    // row's value when that is also 1e+30, plus the
                                                    // received quantity.
                                                    if (pRow.MIN == 1e+30)
                                                    {
                                                        dMinLimit = orgPRow[pCol.Field[0]] + criodVol;
                                                    }
                                                    else
                                                    {
                                                        dMinLimit = pRow.MIN + criodVol;
                                                    }
                                                    pimsCase.CaseMgr.AddVarBoundEdit(pVar, -1, dMinLimit);
                                                }
                                            }

                                            //VPOOL 9.5 - Min limit for SPG
                                            if (pRow.Material.Value == null || m_ParentModel.Tags.Materials((string)pRow.Material) == null
                                                || m_ParentModel.Settings.VolumeBasis || !(ispricerecvisible || pricerecvisible))
                                                break; //do not apply SPG bounds.

                                            //Change the Min limit of SPG to be 'MAX capacity in TVTW of item' * Minimum SP gravity */
                                            surgeDrumLimit = Model.nameConcat(new string[] { m_ParentModel.Tags.Materials((string)pRow.Material).Name, pPer.PeriodName, m_ParentModel.Name });
                                            // SPG drum bounds need a known material, a weight
                                            // basis and a visible price record. The drum variable
                                            // is named from SZZZ, the material, the period and the
                                            // model name, and the recursion variable for SPG is
                                            // taken at index perCount.
                                            PimsRecursion rec0 = m_ParentModel.GetRecursion("SPG", m_ParentModel.Tags.Materials((string)pRow.Material).Name);
                                            if (rec0 != null)
                                            {
                                                XLPVariable tmpPvar0;
                                                tmpPvar0 = rec0.GetXlpVar(m_ParentModel, perCount);
                                                XLPVariable spgPVar = pimsCase.PimsModel.pXLP.FindVariableObject(Model.nameConcat(new string[] { "SZZZ", surgeDrumLimit }));

                                                //Gas values in tables are denoted in KBPD unit family and SPGDRUM is denoted in LTVW. 
                                                //[bound value] = ([input value] / TVTW) x [SPGDRUM upper bound]
                                                if (tmpPvar0 != null && spgPVar != null && dMinLimit != -1e+20 && tmpPvar0.UpperBnd >= 0)
                                                {
                                                    // The drum lower bound is the limit divided by
                                                    // inTVTW times the recursion variable's upper bound;
                                                    // for example, 100 / (2 × 50) = 1. If the recursion
                                                    // variable is missing or has a negative upper bound,
                                                    // or the limit is -1e+20, the drum lower bound is
                                                    // released to -1e+20.
                                                    pimsCase.CaseMgr.AddVarBoundEdit(spgPVar, -1, (dMinLimit / (inTVTW * tmpPvar0.UpperBnd)));
                                                }
                                                else if (spgPVar != null)
                                                    pimsCase.CaseMgr.AddVarBoundEdit(spgPVar, -1, -1e+20);
                                            }

                                            break;
                                        #endregion MIN

                                        #region MAX
                                        case "MAX":
                                            // A MAX value plus any receipt quantity becomes the
                                            // new upper bound.
                                            if (pRow[pCol] != -1e+30)
                                            {
                                                //A zero MAX limit on a purchase of a material with VPOOL data is raised to 0.001.
                                                if (!m_ParentModel.Settings.AllowVPOOLZeroPurchase && !m_ParentModel.MainModel.Settings.AllowVPOOLZeroPurchase &&
                                                        pVar.Name.StartsWith("PURC", false, m_ParentModel.englishCulture) &&
                                                        pRow[pCol] == 0  && pRow.Material.Value != null)
                                                {
                                                    // This raise applies only when both settings forbid
                                                    // zero purchases, the variable name starts with
                                                    // PURC, the cell is zero and the row has a material.
                                                    // Any VPOOL cell for that material other than 1e+30
                                                    // triggers it. The 0.001 is written back into the
                                                    // case row, so later reads of this cell see it too.
                                                    PimsTable VpoolTable = m_ParentModel.VPOOL;
                                                    if (VpoolTable != null)
                                                    {
                                                        PimsTableRow pRowTmp = VpoolTable.Rows[(string)pRow.Material];
                                                        if (pRowTmp != null)
                                                        {
                                                            foreach (PimsTableColumn pColTmp in VpoolTable.Columns)
                                                            {
                                                                if (pRowTmp[pColTmp] != 1e+30)
                                                                {
                                                                    pRow[pCol] = 0.001;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                //:MOD-BGN: TBC002--------------07-Nov-2004-------------------------------
                                                dMaxLimit = pRow[pCol] + criodVol;
                                                //:MOD-END: TBC002--------------07-Nov-2004-------------------------------
                                                pimsCase.CaseMgr.AddVarBoundEdit(pVar, +1, dMaxLimit);
                                            }
                                            else
                                            {
                                                //An empty MAX limit is set to positive infinity when no period is given.
                                                if (perName == "")
                                                {
                                                    dMaxLimit = 1e+20;
                                                }
                                                else if (pRow.MAX == 1e+30)
                                                {
                                                    // An empty cell in a period-specific column takes
                                                    // the case row's generic MAX, or the base row's
                                                    // value when that is also 1e+30, plus the received
                                                    // quantity.
                                                    dMaxLimit = orgPRow[pCol.Field[0]] + criodVol;
                                                }
                                                else
                                                {
                                                    dMaxLimit = pRow.MAX + criodVol;
                                                }
                                                pimsCase.CaseMgr.AddVarBoundEdit(pVar, +1, dMaxLimit);
                                            }

                                            //VPOOL 9.5 - Max limit for SPG
                                            if (pRow.Material.Value != null && m_ParentModel.Tags.Materials((string)pRow.Material) != null
                                                && !m_ParentModel.Settings.VolumeBasis && (ispricerecvisible || pricerecvisible))
                                            {
                                                //Change the Max limit of SPG to be 'MAX capacity in TVTW' * Minimum SP gravity */
                                                surgeDrumLimit = Model.nameConcat(new string[] { m_ParentModel.Tags.Materials((string)pRow.Material).Name, pPer.PeriodName, m_ParentModel.Name });
                                                // The drum upper bound mirrors the lower one but
                                                // divides by the recursion variable's lower bound.
                                                // An infinite MAX (1e+20) or a missing recursion
                                                // variable releases the drum upper bound to 1e+20.
                                                PimsRecursion rec1 = m_ParentModel.GetRecursion("SPG", m_ParentModel.Tags.Materials((string)pRow.Material).Name);
                                                if (rec1 != null)
                                                {
                                                    XLPVariable tmpPvar1;
                                                    tmpPvar1 = rec1.GetXlpVar(m_ParentModel, perCount);
                                                    XLPVariable spgPVar = pimsCase.PimsModel.pXLP.FindVariableObject(Model.nameConcat(new string[] { "SZZZ", surgeDrumLimit }));

                                                    //Gas values in tables are denoted in KBPD unit family and SPGDRUM is denoted in LTVW. 
                                                    //[bound value] = ([input value] / TVTW) x [SPGDRUM upper bound]
                                                    if (tmpPvar1 != null && dMaxLimit != 1e+20 && tmpPvar1.LowerBnd >= 0)
                                                    {
                                                        if (spgPVar != null)
                                                        {
                                                            pimsCase.CaseMgr.AddVarBoundEdit(spgPVar, +1, (dMaxLimit / (inTVTW * tmpPvar1.LowerBnd)));
                                                        }
                                                    }
                                                    else if (spgPVar != null)
                                                        pimsCase.CaseMgr.AddVarBoundEdit(spgPVar, +1, 1e+20);
                                                }
                                            }

                                            //Update the DINT coefficients of the GINT and LINT equations for rows with a priority
                                            if (orgPRow["PRIORITY"] == 1e+30)
                                                break;

                                            // Priority coefficients are updated only for rows that
                                            // have a PRIORITY in the base table. Equations come
                                            // from the main model's matrix and variables from the
                                            // case model's, and the names carry perName, which is
                                            // empty for a generic column. The DINT coefficient in
                                            // this row's GINT equation becomes the negated case
                                            // MAX.
                                            XLPEquation gintEq = MainModel.pXLP.FindEquationObject(MainModel.nameConcat(new string[] { "GINT", pRow.Name, perName }));
                                            if (gintEq != null)
                                            {
                                                XLPVariable dintVar = pimsCase.PimsModel.pXLP.FindVariableObject(MainModel.nameConcat(new string[] { "DINT", pRow.Name, perName }));
                                                if (dintVar != null)
                                                {
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(gintEq, dintVar, -pRow.MAX);
                                                }
                                            }

                                            XLPEquation lintEq = MainModel.pXLP.FindEquationObject(MainModel.nameConcat(new string[] { "LINT", pRow.Name, perName }));
                                            if (lintEq == null)
                                                break;

                                            //find the next lower priority of the same alternate material
                                            double prevPriority = 0;
                                            // This pass finds the highest PRIORITY below this
                                            // row's among rows tied to the same alternate
                                            // material: either the alternate material's own row,
                                            // which has no alternate tag, or alternates of the
                                            // same material. Example: with priorities 1, 2 and 4
                                            // in that group and this row at 4, prevPriority
                                            // becomes 2. If none qualifies it stays 0.
                                            foreach (PimsTableRow priorityRow in orgTable.Rows)
                                            {
                                                PimsAltTag rowAltTag = MainModel.Tags.AltMatTags(priorityRow.Name);
                                                PimsAltTag orgAltTag = MainModel.Tags.AltMatTags(orgPRow.Name);
                                                if (priorityRow["PRIORITY"] != 1e+30 && priorityRow["PRIORITY"] < orgPRow["PRIORITY"] && priorityRow["PRIORITY"] > prevPriority)
                                                {
                                                    if (orgAltTag != null && rowAltTag == null)
                                                    {
                                                        if (priorityRow.Name == orgAltTag.Material.Name)
                                                        {
                                                            prevPriority = priorityRow["PRIORITY"];
                                                        }
                                                    }
                                                    else if (orgAltTag != null && rowAltTag.Material.Name == orgAltTag.Material.Name)
                                                    {
                                                        prevPriority = priorityRow["PRIORITY"];
                                                    }
                                                }
                                            }

                                            // The first row at prevPriority that belongs to the
                                            // same group receives the negated case MAX as its DINT
                                            // coefficient in this row's LINT equation, and the
                                            // loop then stops. When the matched row has no
                                            // alternate tag, the DINT used is the one named after
                                            // this row's alternate material.
                                            foreach (PimsTableRow priorityRow in orgTable.Rows)
                                            {
                                                if (priorityRow["PRIORITY"] == prevPriority)
                                                {
                                                    PimsAltTag rowAltTag = MainModel.Tags.AltMatTags(priorityRow.Name);
                                                    PimsAltTag orgAltTag = MainModel.Tags.AltMatTags(orgPRow.Name);
                                                    if (orgAltTag != null)
                                                    {
                                                        if (rowAltTag == null)
                                                        {
                                                            XLPVariable dintVar = pimsCase.PimsModel.pXLP.FindVariableObject(MainModel.nameConcat(new string[] { "DINT", orgAltTag.Material.Name, perName }));
                                                            if (dintVar != null)
                                                            {
                                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(lintEq, dintVar, -pRow.MAX);
                                                            }
                                                            break;
                                                        }
                                                        if (orgAltTag.Material.Name == rowAltTag.Material.Name)
                                                        {
                                                            XLPVariable dintVar = pimsCase.PimsModel.pXLP.FindVariableObject(MainModel.nameConcat(new string[] { "DINT", priorityRow.Name, perName }));
                                                            if (dintVar != null)
                                                            {
                                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(lintEq, dintVar, -pRow.MAX);
                                                            }
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            break;
                                        #endregion MAX

                                        #region FIX
                                        case "FIX":
                                            // A FIX value plus any receipt quantity is applied
                                            // with side 0, which pins both bounds, as the note
                                            // below explains.
                                            if (pRow[pCol] != -1e+30)
                                            {
                                                //:MOD-BGN: TBC002--------------07-Nov-2004-------------------------------
                                                dMinLimit = pRow[pCol] + criodVol;
                                                pimsCase.CaseMgr.AddVarBoundEdit(pVar, 0, dMinLimit);
                                                //Note: There is no need for to add alternate name,
                                                //because AddVarBoundEdit internally create a 
                                                //new variable with all the bounds.
                                            }
                                            else
                                            {
                                                //:MOD-BGN: TBC002--------------07-Nov-2004-------------------------------
                                                if (perName == "")
                                                {
                                                    // An empty FIX on a generic column frees the
                                                    // variable: its lower bound becomes the received
                                                    // quantity and its upper bound 1e+20.
                                                    dMinLimit = criodVol;
                                                    dMaxLimit = 1e+20;
                                                    pimsCase.CaseMgr.AddVarBoundEdit(pVar, -1, dMinLimit);
                                                    pimsCase.CaseMgr.AddVarBoundEdit(pVar, +1, dMaxLimit);
                                                }
                                                else
                                                {
                                                    // An empty cell in a period-specific column takes
                                                    // the case row's generic FIX, or the base row's
                                                    // value when that is 1e+30, and pins both bounds to
                                                    // it.
                                                    if (pRow.FIX != 1e+30)
                                                    {
                                                        dMinLimit = pRow.FIX + criodVol;
                                                    }
                                                    else
                                                    {
                                                        dMinLimit = orgPRow[pCol.Field[0]] + criodVol;
                                                    }
                                                    pimsCase.CaseMgr.AddVarBoundEdit(pVar, 0, dMinLimit);
                                                }
                                                //:MOD-END: TBC002--------------07-Nov-2004-------------------------------
                                            }

                                            //VPOOL 9.5 - Min limit and max likmit are sameso update both SPG min and max limits
                                            if (pRow.Material.Value == null || m_ParentModel.Tags.Materials((string)pRow.Material) == null
                                                || m_ParentModel.Settings.VolumeBasis || !(ispricerecvisible || pricerecvisible))
                                                break; //do not apply SPG bounds.

                                            // Both drum bounds are set here. The upper one divides
                                            // dMaxLimit by the recursion variable's lower bound,
                                            // and the lower one divides dMinLimit by its upper
                                            // bound. dMaxLimit is 1e+20 only after an empty
                                            // generic FIX, which releases the drum upper bound;
                                            // otherwise it still holds the variable's upper bound
                                            // from before these edits.
                                            surgeDrumLimit = Model.nameConcat(new string[] { m_ParentModel.Tags.Materials((string)pRow.Material).Name, pPer.PeriodName, m_ParentModel.Name });
                                            PimsRecursion rec = m_ParentModel.GetRecursion("SPG", m_ParentModel.Tags.Materials((string)pRow.Material).Name);
                                            if (rec != null)
                                            {
                                                XLPVariable tmpPvar;
                                                tmpPvar = rec.GetXlpVar(m_ParentModel, perCount);
                                                XLPVariable spgPVar = pimsCase.PimsModel.pXLP.FindVariableObject(Model.nameConcat(new string[] { "SZZZ", surgeDrumLimit }));

                                                //Gas values in tables are denoted in KBPD unit family and SPGDRUM is denoted in LTVW. 
                                                //[bound value] = ([input value] / TVTW) x [SPGDRUM upper bound]
                                                if (tmpPvar != null && tmpPvar.LowerBnd >= 0 && (dMaxLimit != 1e+20))
                                                {
                                                    if (spgPVar != null)
                                                    {
                                                        pimsCase.CaseMgr.AddVarBoundEdit(spgPVar, +1, (dMaxLimit / (inTVTW * tmpPvar.LowerBnd)));
                                                    }
                                                }
                                                else if (spgPVar != null)
                                                    pimsCase.CaseMgr.AddVarBoundEdit(spgPVar, +1, 1e+20);

                                                //Gas values in tables are denoted in KBPD unit family and SPGDRUM is denoted in LTVW. 
                                                //[bound value] = ([input value] / TVTW) x [SPGDRUM upper bound]
                                                if (tmpPvar != null && tmpPvar.UpperBnd >= 0 && (dMinLimit != -1e+20))
                                                {
                                                    if (spgPVar != null)
                                                    {
                                                        pimsCase.CaseMgr.AddVarBoundEdit(spgPVar, -1, (dMinLimit / (inTVTW * tmpPvar.UpperBnd)));
                                                    }
                                                }
                                                else if (spgPVar != null)
                                                    pimsCase.CaseMgr.AddVarBoundEdit(spgPVar, -1, -1e+20);
                                            }

                                            break;
                                        #endregion FIX

                                        #region COST
                                        case "COST":
                                            //IF COST IS FIXED OR IS THE XVOLUME THAT IS MODIFIED, USE ITS VALUE AS OBJ COST
                                            tstPRICE1 = 0;
                                            // The price comes from the receipt average when there
                                            // is one, otherwise from the case cell, otherwise from
                                            // the base cell for a generic column only; if none
                                            // applies it is 0.
                                            if (dAveCost == 1e+30)
                                            {
                                                if (pRow[pCol] != -1e+30)
                                                {
                                                    tstPRICE1 = pRow[pCol];
                                                }
                                                else
                                                {
                                                    if (perName == "" && orgPRow[pCol.Field[0]] != 1e+30)
                                                    {
                                                        tstPRICE1 = orgPRow[pCol.Field[0]];
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                tstPRICE1 = dAveCost;
                                            }

                                            List<double> tstArray = new List<double>();
                                            tstArray.Add(tstPRICE1);

                                            // In a periodic model, the per-period COST cells of
                                            // the case row that hold real values join tstArray, so
                                            // the penalty below is based on the lowest cost over
                                            // all periods.
                                            if (m_ParentModel.IsPeriodic)
                                            {
                                                foreach (PimsPeriod pPerMod in m_ParentModel.Tags.PeriodTagList)
                                                {
                                                    string colName = "COST" + pPerMod.PeriodName;
                                                    double value = pRow[colName];
                                                    if (value != 1e+30 && value != -1e+30)
                                                    {
                                                        tstArray.Add(value);
                                                    }
                                                }
                                            }

                                            //if the model is not periodic the price is taken from the COST column for PPOST or ROW
                                            if (m_ParentModel.IsPeriodic)
                                            {
                                                // The objective coefficient is the negated cost.
                                                // Periodic models use ObjEqns[perCount + 1] and
                                                // non-periodic models use ObjEqns[perCount], so a
                                                // maintainer changing the equation list must keep
                                                // this offset.
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount + 1], pVar, -tstPRICE1);

                                                if (m_ParentModel.MainModel.ApplyPenaltyBreakers &&
                                                    m_ParentModel.MainModel.Settings.PurchasePenaltiesOn && pRow["IPRICE"] == 1e+30 && bPVar != null)
                                                {
                                                    // The purchase penalty applies only with penalty
                                                    // breakers and purchase penalties on, a row without
                                                    // IPRICE and a partner variable. A positive minimum
                                                    // is multiplied by PurchasePenalty (40 × 1.1 = 44),
                                                    // zero becomes -0.0001, and a negative one is
                                                    // divided by it (-40 / 1.1 ≈ -36.36). PenaltyUpdate
                                                    // keeps the first entry per variable name, and later
                                                    // periods or cases do not replace it.
                                                    if (tstArray.Min() > 0)
                                                    {
                                                        double _tstPRICE = tstArray.Min() * m_ParentModel.Settings.PurchasePenalty;
                                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount + 1], bPVar, _tstPRICE);
                                                        if (!pimsCase.PenaltyUpdate.ContainsKey(bPVar.Name))
                                                        {
                                                            pimsCase.PenaltyUpdate.Add(bPVar.Name, new PimsCase.PenaltyFields(_tstPRICE,
                                                                PimsCase.PenaltyFields.VType.PURC, skey, "", "", "", pPer.PeriodName, strPlant));
                                                        }

                                                    }
                                                    else if (tstArray.Min() == 0)
                                                    {
                                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount + 1], bPVar, -0.0001);
                                                        if (!pimsCase.PenaltyUpdate.ContainsKey(bPVar.Name))
                                                        {
                                                            pimsCase.PenaltyUpdate.Add(bPVar.Name, new PimsCase.PenaltyFields(-0.0001,
                                                                PimsCase.PenaltyFields.VType.PURC, skey, "", "", "", pPer.PeriodName, strPlant));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        double _tstPRICE = tstArray.Min() / m_ParentModel.Settings.PurchasePenalty;
                                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount + 1], bPVar, _tstPRICE);
                                                        if (!pimsCase.PenaltyUpdate.ContainsKey(bPVar.Name))
                                                        {
                                                            pimsCase.PenaltyUpdate.Add(bPVar.Name, new PimsCase.PenaltyFields(_tstPRICE,
                                                                PimsCase.PenaltyFields.VType.PURC, skey, "", "", "", pPer.PeriodName, strPlant));
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount], pVar, -tstPRICE1);

                                                // Non-periodic models also carry the price into the
                                                // MINOBJ equation, but only for rows whose GROUP
                                                // cell is not 99; the same rule applies to the
                                                // penalty coefficients below.
                                                XLPEquation MinObjEq = m_ParentModel.pXLP.FindEquationObject("MINOBJ");

                                                //The MINOBJ equation is updated with the latest price as well.
                                                if (pRow["GROUP"] != 99)
                                                {
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(MinObjEq, pVar, -tstPRICE1);
                                                }

                                                if (m_ParentModel.MainModel.ApplyPenaltyBreakers &&
                                                    m_ParentModel.MainModel.Settings.PurchasePenaltiesOn && pRow["IPRICE"] == 1e+30 && bPVar != null)
                                                {
                                                    // The non-periodic penalty uses this period's price
                                                    // alone, with the same sign rules as the periodic
                                                    // branch.
                                                    if (tstPRICE1 > 0)
                                                    {
                                                        double _tstPRICE = tstPRICE1 * m_ParentModel.Settings.PurchasePenalty;
                                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount], bPVar, _tstPRICE);
                                                        if (!pimsCase.PenaltyUpdate.ContainsKey(bPVar.Name))
                                                        {
                                                            pimsCase.PenaltyUpdate.Add(bPVar.Name, new PimsCase.PenaltyFields(_tstPRICE,
                                                                PimsCase.PenaltyFields.VType.PURC, skey, "", "", "", pPer.PeriodName, strPlant));
                                                        }
                                                        if (pRow["GROUP"] != 99)
                                                        {
                                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(MinObjEq, bPVar, _tstPRICE);
                                                        }
                                                    }
                                                    else if (tstPRICE1 == 0)
                                                    {
                                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount], bPVar, -0.0001);
                                                        if (!pimsCase.PenaltyUpdate.ContainsKey(bPVar.Name))
                                                        {
                                                            pimsCase.PenaltyUpdate.Add(bPVar.Name, new PimsCase.PenaltyFields(-0.0001,
                                                                PimsCase.PenaltyFields.VType.PURC, skey, "", "", "", pPer.PeriodName, strPlant));
                                                        }
                                                        if (pRow["GROUP"] != 99)
                                                        {
                                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(MinObjEq, bPVar, -0.0001);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        double _tstPRICE = tstPRICE1 / m_ParentModel.Settings.PurchasePenalty;
                                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount], bPVar, _tstPRICE);
                                                        if (!pimsCase.PenaltyUpdate.ContainsKey(bPVar.Name))
                                                        {
                                                            pimsCase.PenaltyUpdate.Add(bPVar.Name, new PimsCase.PenaltyFields(_tstPRICE,
                                                                PimsCase.PenaltyFields.VType.PURC, skey, "", "", "", pPer.PeriodName, strPlant));
                                                        }
                                                        if (pRow["GROUP"] != 99)
                                                        {
                                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(MinObjEq, bPVar, _tstPRICE);
                                                        }
                                                    }
                                                }
                                            }

                                            // The price recorded for the variable prefers the case
                                            // row's COST cell for this period, then the base
                                            // row's, then tstPRICE1. It is stored negated with no
                                            // penalty type, and only if the variable has no entry
                                            // yet.
                                            AveCost = tstPRICE1;

                                            if (m_ParentModel.IsPeriodic && pRow["COST" + pPer.PeriodName] != -1e+30)
                                            {
                                                if (pRow["COST" + pPer.PeriodName] != 1e+30)
                                                {
                                                    AveCost = pRow["COST" + pPer.PeriodName];
                                                }
                                                else if (orgPRow["COST" + pPer.PeriodName] != 1e+30 && orgPRow["COST" + pPer.PeriodName] != -1e+30)
                                                {
                                                    AveCost = orgPRow["COST" + pPer.PeriodName];
                                                }
                                            }

                                            if (!pimsCase.PenaltyUpdate.ContainsKey(pVar.Name))
                                            {
                                                pimsCase.PenaltyUpdate.Add(pVar.Name, new PimsCase.PenaltyFields(-AveCost,
                                                    PimsCase.PenaltyFields.VType.NOPENALTY, skey, "", "", "", pPer.PeriodName, strPlant));
                                            }

                                            break;
                                        #endregion COST

                                        #region PRICE
                                        case "PRICE":
                                            // When a price record is visible, PRICE is not applied
                                            // at all; a warning naming the case, row and matching
                                            // VPRICE column is added to warMsg instead.
                                            if (ispricerecvisible || pricerecvisible)
                                            {
                                                string matchColName = "VPRICE" + perName;
                                                //  WARNING: VPRICE has been overriden at case level ,PRICE colume values will not be considered.
                                                string[] arStrMessage = new string[] { pCol.Name, pRow.Name, currentCase.CaseNumber.ToString(), matchColName };
                                                PimsMessage pimsIgnoreMsg = new PimsMessage("IDS_W924_1", new string[] { TableName }, pRow.Name, pCol.Name, arStrMessage);
                                                warMsg.Add(pimsIgnoreMsg.ToString());
                                            }
                                            else //Volume Basis.
                                            {
                                                // The sale price is chosen like the purchase cost:
                                                // shipment average first, then the case cell, then
                                                // the base cell for a generic column, else 0.
                                                tstPRICE2 = 0;
                                                if (dAveCost == 1e+30)
                                                {
                                                    if (pRow[pCol] != -1e+30)
                                                        tstPRICE2 = pRow[pCol];
                                                    else if (perName == "" && orgPRow[pCol.Field[0]] != 1e+30)
                                                        tstPRICE2 = orgPRow[pCol.Field[0]];
                                                }
                                                else
                                                {
                                                    tstPRICE2 = dAveCost;
                                                }

                                                List<double> tstArray1 = new List<double>();
                                                tstArray1.Add(tstPRICE2);

                                                // In a periodic model, per-period PRICE cells with
                                                // real values join tstArray1, and the highest one
                                                // drives the sale penalty.
                                                if (m_ParentModel.IsPeriodic)
                                                {
                                                    foreach (PimsPeriod pPerMod in m_ParentModel.Tags.PeriodTagList)
                                                    {
                                                        string colName = "PRICE" + pPerMod.PeriodName;
                                                        double value = pRow[colName];
                                                        if (value != 1e+30 && value != -1e+30)
                                                        {
                                                            tstArray1.Add(value);
                                                        }
                                                    }
                                                }

                                                //if the model is periodic the price is taken from the PRICE[PER1] for SALES or ROW
                                                if (m_ParentModel.IsPeriodic)
                                                {
                                                    // Sale prices enter the objective with a positive
                                                    // sign, the opposite of purchase costs, using the
                                                    // same ObjEqns offsets.
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount + 1], pVar, tstPRICE2);

                                                    if (m_ParentModel.MainModel.ApplyPenaltyBreakers
                                                        && m_ParentModel.MainModel.Settings.SalePenaltiesOn && pRow["ICOST"] == 1e+30
                                                        && bPVar != null)
                                                    {
                                                        // The sale penalty applies only with penalty
                                                        // breakers and sale penalties on, a row without
                                                        // ICOST and a partner variable. A positive maximum
                                                        // gives -max × SalePenalty (60 × 0.9 gives -54),
                                                        // zero gives -0.0001, and a negative one gives -max
                                                        // / SalePenalty (-60 with 0.9 gives about 66.67).
                                                        if (tstArray1.Max() > 0)
                                                        {
                                                            double _tstPRICE = -tstArray1.Max() * m_ParentModel.Settings.SalePenalty;
                                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount + 1], bPVar, _tstPRICE);
                                                            if (!pimsCase.PenaltyUpdate.ContainsKey(bPVar.Name))
                                                            {
                                                                pimsCase.PenaltyUpdate.Add(bPVar.Name, new PimsCase.PenaltyFields(_tstPRICE,
                                                                    PimsCase.PenaltyFields.VType.SELL, skey, "", "", "", pPer.PeriodName, strPlant));
                                                            }
                                                        }
                                                        else if (tstArray1.Max() == 0)
                                                        {
                                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount + 1], bPVar, -0.0001);
                                                            if (!pimsCase.PenaltyUpdate.ContainsKey(bPVar.Name))
                                                            {
                                                                pimsCase.PenaltyUpdate.Add(bPVar.Name, new PimsCase.PenaltyFields(-0.0001,
                                                                    PimsCase.PenaltyFields.VType.SELL, skey, "", "", "", pPer.PeriodName, strPlant));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            double _tstPRICE = -tstArray1.Max() / m_ParentModel.Settings.SalePenalty;
                                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount + 1], bPVar, _tstPRICE);
                                                            if (!pimsCase.PenaltyUpdate.ContainsKey(bPVar.Name))
                                                            {
                                                                pimsCase.PenaltyUpdate.Add(bPVar.Name, new PimsCase.PenaltyFields(_tstPRICE,
                                                                    PimsCase.PenaltyFields.VType.SELL, skey, "", "", "", pPer.PeriodName, strPlant));
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // The non-periodic sale branch uses this period's
                                                    // price alone and, for rows whose GROUP is not 99,
                                                    // repeats each coefficient in MINOBJ.
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount], pVar, tstPRICE2);

                                                    XLPEquation MinObjEq = m_ParentModel.pXLP.FindEquationObject("MINOBJ");

                                                    //The MINOBJ equation is updated with the latest price as well.
                                                    if (pRow["GROUP"] != 99)
                                                    {
                                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(MinObjEq, pVar, tstPRICE2);
                                                    }
                                                    if (m_ParentModel.MainModel.ApplyPenaltyBreakers &&
                                                        m_ParentModel.MainModel.Settings.SalePenaltiesOn && pRow["ICOST"] == 1e+30 && bPVar != null)
                                                    {
                                                        if (tstPRICE2 > 0)
                                                        {
                                                            double _tstPRICE = -tstPRICE2 * m_ParentModel.Settings.SalePenalty;
                                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount], bPVar, _tstPRICE);
                                                            if (!pimsCase.PenaltyUpdate.ContainsKey(bPVar.Name))
                                                            {
                                                                pimsCase.PenaltyUpdate.Add(bPVar.Name, new PimsCase.PenaltyFields(_tstPRICE,
                                                                    PimsCase.PenaltyFields.VType.SELL, skey, "", "", "", pPer.PeriodName, strPlant));
                                                            }
                                                            if (pRow["GROUP"] != 99)
                                                            {
                                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(MinObjEq, bPVar, _tstPRICE);
                                                            }
                                                        }
                                                        else if (tstPRICE2 == 0)
                                                        {
                                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount], bPVar, -0.0001);
                                                            if (!pimsCase.PenaltyUpdate.ContainsKey(bPVar.Name))
                                                            {
                                                                pimsCase.PenaltyUpdate.Add(bPVar.Name, new PimsCase.PenaltyFields(-0.0001,
                                                                    PimsCase.PenaltyFields.VType.SELL, skey, "", "", "", pPer.PeriodName, strPlant));
                                                            }
                                                            if (pRow["GROUP"] != 99)
                                                            {
                                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(MinObjEq, bPVar, -0.0001);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            double _tstPRICE = -tstPRICE2 / m_ParentModel.Settings.SalePenalty;
                                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[perCount], bPVar, _tstPRICE);
                                                            if (!pimsCase.PenaltyUpdate.ContainsKey(bPVar.Name))
                                                            {
                                                                pimsCase.PenaltyUpdate.Add(bPVar.Name, new PimsCase.PenaltyFields(_tstPRICE,
                                                                    PimsCase.PenaltyFields.VType.SELL, skey, "", "", "", pPer.PeriodName, strPlant));
                                                            }
                                                            if (pRow["GROUP"] != 99)
                                                            {
                                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(MinObjEq, bPVar, _tstPRICE);
                                                            }
                                                        }
                                                    }
                                                }

                                                //:DEF: "PRICE" -- Average Price
                                                AveCost = tstPRICE2;
                                                // The recorded sale price prefers the case row's
                                                // PRICE cell for this period, then the base row's,
                                                // and is stored positive, unlike the negated
                                                // purchase cost.
                                                if (m_ParentModel.IsPeriodic && pRow["PRICE" + pPer.PeriodName] != -1e+30)
                                                {
                                                    if (pRow["PRICE" + pPer.PeriodName] != 1e+30)
                                                    {
                                                        AveCost = pRow["PRICE" + pPer.PeriodName];
                                                    }
                                                    else if (orgPRow["PRICE" + pPer.PeriodName] != 1e+30 && orgPRow["PRICE" + pPer.PeriodName] != -1e+30)
                                                    {
                                                        AveCost = orgPRow["PRICE" + pPer.PeriodName];
                                                    }
                                                }

                                                if (!pimsCase.PenaltyUpdate.ContainsKey(pVar.Name))
                                                {
                                                    pimsCase.PenaltyUpdate.Add(pVar.Name, new PimsCase.PenaltyFields(AveCost,
                                                        PimsCase.PenaltyFields.VType.NOPENALTY, skey, "", "", "", pPer.PeriodName, strPlant));
                                                }
                                            } //End of Volume basis
                                            break;
                                            #endregion PRICE
                                    }

                                    //if the column has an specific period in cases then the 
                                    //following statement needs to be added to continue to the next column
                                    if (perName != "")
                                        break;
                                    else
                                        perCount++;
                                }
                            }
                            else
                            {
                                //a column that cannot be modified is reported when its value differs from the base table and from the modified cases
                                bool isChanged = false;
                                // An unmodifiable column is an error only when its case value is
                                // not 1e+30 and differs from the base row, or the base table lacks
                                // that column. It is excused if any case in the Modifies chain
                                // holds the same value for that row and column. Example: case 3
                                // modifies case 2, and case 2 already has this value, so no error
                                // is raised.
                                if (pRow[pCol] != 1e+30)
                                {
                                    PimsTableColumn orgPCol = orgTable.Columns[pCol.Name];
                                    if (orgPCol == null || pRow[pCol] != orgPRow[orgPCol])
                                    {
                                        isChanged = true;
                                        PimsCase modCase = pimsCase;
                                        // The walk follows Modifies links until one is 0 or names
                                        // a case that cannot be found; cases in the chain without
                                        // this table are passed over.
                                        while (modCase != null && modCase.Modifies > 0)
                                        {
                                            modCase = modCase.PimsModel.Cases.GetCaseByNumber(modCase.Modifies);
                                            if (modCase != null && modCase.Tables[TableName] != null)
                                            {
                                                PimsTable modTable = modCase.Tables[TableName].Table;
                                                if (modTable != null)
                                                {
                                                    PimsTableRow modRow = modTable.Rows[pRow.Name];
                                                    PimsTableColumn modCol = modTable.Columns[pCol.Name];
                                                    if (modRow != null && modCol != null && pRow[pCol] == modRow[modCol])
                                                    {
                                                        isChanged = false;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                if (isChanged)
                                {
                                    errStr = string.Format(PimsTableSubclasses.PimsTableStrings.CannotModifyColumnInTable, pCol.Name, TableName);
                                    errMsg.Add(errStr);
                                    modified = false;
                                }
                            }
                        }
                    }
                }

            }
            // True only when the base modify succeeded and no row, variable or column error
            // occurred; the edits recorded before an error are not withdrawn.
            return modified;
        }

        /// <summary>
        /// This function processes the receive on buy
        /// </summary>
        /// <param name="crudeName"></param>
        /// <param name="pPerMod"></param>
        /// <param name="NotifyMessage"></param>
        /// <param name="dAveCost"></param>
        /// <param name="dReceive"></param>
        protected void ReceiveBuy(string crudeName, PimsPeriod pPerMod, Delegates.NotifyMessageDelegate NotifyMessage, out double dAveCost, out double dReceive)
        {
            int perCount, i = 0;
            string type;
            double numDays = 0.0, averagecost;
            double amount, rate, _segTime, segTime;
            DateTime dtStart, dtEnd, dtBeg, dtFin, dtPerBeg = DateTime.MinValue, dtPerFin = DateTime.MinValue;
            TimeSpan diffsegStart, diffsegEnd, periodDuration;
            double overlapping, receiveMix;

            List<PimsRawReceive> pPimsRaw = new List<PimsRawReceive>();
            // Receipts are read afresh from the parent model on every call. With no receipts the
            // result is an average cost of 1e30 and a quantity of 0, so Modify keeps the cell
            // price and unshifted limits.
            m_ParentModel.ReadReceive(ref pPimsRaw, NotifyMessage);

            if (pPimsRaw.Count == 0)
            {
                dAveCost = 1e30;
                dReceive = 0;
                return;
            }

            // The horizon runs from STARTDT for the sum of all period lengths times PeriodTime;
            // lengths 7, 7 and 14 with PeriodTime 1 give 28 days.
            for (perCount = 0; perCount < m_ParentModel.Tags.PeriodTagList.Count; perCount++)
            {
                numDays += m_ParentModel.Tags.PeriodTagList[perCount].Length;
            }
            numDays = numDays * m_ParentModel.Settings.PeriodTime;

            dtBeg = m_ParentModel.Settings.STARTDT;
            dtFin = m_ParentModel.Settings.STARTDT.AddDays(numDays);

            PimsReceiveBuyList pReceiveBuyList = new PimsReceiveBuyList();

            //calculte the receipes for the crude and period
            foreach (PimsRawReceive segment in pPimsRaw)
            {
                // Only segments for the requested material are used in this pass.
                if (segment.Name != crudeName)
                    continue;

                amount = segment.Amount;             //MBD
                type = segment.Name;                 //crude type receiving
                rate = segment.Rate;                 //KBD rate of receipt
                // The rate is scaled by 24 and PeriodTime, and the amount divided by it gives the
                // segment's duration in days; an amount of 300 at a rate of 10 with PeriodTime 1
                // gives 300 / 240 = 1.25 days.
                rate = rate * 24 * m_ParentModel.Settings.PeriodTime; //MBD rate of receipt
                _segTime = amount / rate;                     //days to complete receipt
                dtStart = segment.Date;      //Date Receiving Began

                dtEnd = dtStart.AddDays(_segTime);   //Date Receiving Ended

                // Segments that end before the horizon starts or begin after it ends are ignored.
                if (dtEnd < dtBeg || dtStart > dtFin) //out of range
                    continue;

                diffsegStart = dtStart - dtBeg;
                diffsegEnd = dtEnd - dtBeg;

                // There is one accumulator per material, created on the first segment in range and
                // seeded only for the requested period, with quantity 0 and cost 1e30.
                PimsReceiveBuy pReceiveBuy = pReceiveBuyList.Find(type);
                if (pReceiveBuy == null)
                {
                    pReceiveBuy = new PimsReceiveBuy(type);
                    pReceiveBuyList.Add(pReceiveBuy);

                    foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                    {
                        if (pPer.PeriodName != pPerMod.PeriodName)
                            continue;

                        pReceiveBuy.Fix.Add(pPer.PeriodName, 0);
                        pReceiveBuy.Cost.Add(pPer.PeriodName, 1e30);
                    }
                }

                // Periods are laid end to end from STARTDT: each starts where the previous one
                // finished and lasts pPer.Length days, without the PeriodTime factor used for the
                // horizon.
                i = 0;
                foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                {
                    if (i == 0)
                    {
                        dtPerBeg = dtBeg;
                    }
                    else
                    {
                        dtPerBeg = dtPerFin;
                    }
                    i++;
                    segTime = pPer.Length;
                    dtPerFin = dtPerBeg.AddDays(segTime);

                    // Only the requested period is accumulated, and only when the segment overlaps
                    // it; touching at an end point still counts.
                    if (dtEnd < dtPerBeg || dtStart > dtPerFin || pPer.PeriodName != pPerMod.PeriodName)
                        continue;

                    // The segment's duration is clipped to the period. A segment from day 5 to day
                    // 9 against a period from day 7 to day 14 leaves 2 days.
                    periodDuration = dtEnd - dtStart;
                    if (dtStart < dtPerBeg)
                    {
                        periodDuration = periodDuration - (dtPerBeg - dtStart);
                    }
                    if (dtEnd > dtPerFin)
                    {
                        periodDuration = periodDuration - (dtEnd - dtPerFin);
                    }

                    // The clipped span is turned into fractional days from its days, hours,
                    // minutes and seconds; anything below a second is dropped.
                    overlapping = periodDuration.Days + ((1.0 * periodDuration.Hours + (1.0 * periodDuration.Minutes + 1.0 * periodDuration.Seconds / 60) / 60) / 24);
                    // The overlap is spread over the whole period: 2 days at a rate of 240 over a
                    // 7-day period adds about 68.57 to the period's quantity.
                    receiveMix = overlapping * rate / pPer.Length;
                    pReceiveBuy.Fix[pPer.PeriodName] += receiveMix;
                }
            }

            PimsCrudeMixList crudeReceiveMix = new PimsCrudeMixList();
            foreach (PimsRawReceive segment in pPimsRaw)
            {
                if (segment.Name != crudeName)
                    continue;

                // Segments whose cost is 1e30 are left out of the cost, but they already count in
                // the quantity from the first pass, so their volume dilutes the average.
                if (segment.Cost == 1e30) //only looking for actual receipes
                    continue;

                averagecost = segment.Cost;       //cost of crude
                amount = segment.Amount;    //MBD
                type = segment.Name;        //crude type receiving
                rate = segment.Rate;        //KBD rate of receipt
                rate = rate * 24 * m_ParentModel.Settings.PeriodTime; //MBD rate of receipt
                _segTime = amount / rate;            //days to complete receipt
                dtStart = segment.Date;      //Date Receiving Began
                dtEnd = dtStart.AddDays(_segTime);   //Date Receiving Ended

                if (dtEnd < dtBeg || dtStart > dtFin) //out of range
                    continue;

                // Only materials that got an accumulator in the first pass are priced, so segments
                // that were never in range are skipped here.
                PimsReceiveBuy pReceiveBuy = pReceiveBuyList.Find(type);
                if (pReceiveBuy == null)
                    continue;

                diffsegStart = dtStart - dtBeg;
                diffsegEnd = dtEnd - dtBeg;

                i = 0;
                foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                {
                    if (i == 0)
                    {
                        dtPerBeg = dtBeg;
                    }
                    else
                    {
                        dtPerBeg = dtPerFin;
                    }
                    i++;
                    segTime = pPer.Length;
                    dtPerFin = dtPerBeg.AddDays(segTime);

                    if (dtEnd < dtPerBeg || dtStart > dtPerFin || pPer.PeriodName != pPerMod.PeriodName)
                        continue;

                    periodDuration = dtEnd - dtStart;
                    if (dtStart < dtPerBeg)
                    {
                        periodDuration = periodDuration - (dtPerBeg - dtStart);
                    }
                    if (dtEnd > dtPerFin)
                    {
                        periodDuration = periodDuration - (dtEnd - dtPerFin);
                    }
                    overlapping = periodDuration.Days + ((1.0 * periodDuration.Hours + (1.0 * periodDuration.Minutes + 1.0 * periodDuration.Seconds / 60) / 60) / 24);

                    receiveMix = overlapping * rate / pPer.Length;
                    // Each priced segment adds its cost weighted by its share of the period
                    // quantity. Mixes of 30 at cost 50 and 10 at cost 70 give 50 × 30/40 + 70 ×
                    // 10/40 = 55. A period with zero quantity keeps cost 1e30.
                    if ((pReceiveBuy.Fix[pPer.PeriodName] != 1e30) && (pReceiveBuy.Fix[pPer.PeriodName] > 0))
                    {
                        if (pReceiveBuy.Cost[pPer.PeriodName] == 1e30)
                        {
                            pReceiveBuy.Cost[pPer.PeriodName] = averagecost * (receiveMix / pReceiveBuy.Fix[pPer.PeriodName]);
                        }
                        else
                        {
                            pReceiveBuy.Cost[pPer.PeriodName] += averagecost * (receiveMix / pReceiveBuy.Fix[pPer.PeriodName]);
                        }
                    }
                }
            }

            // The requested period's cost and quantity are returned from the material's
            // accumulator. When no segment fell in the horizon, the defaults of 1e30 and 0 below
            // are returned.
            foreach (PimsReceiveBuy pReceiveBuy in pReceiveBuyList)
            {
                if (pReceiveBuy.Name != crudeName)
                    continue;

                foreach (KeyValuePair<string, double> pPer in pReceiveBuy.Fix)
                {
                    if (pPer.Key != pPerMod.PeriodName)
                        continue;
                    dAveCost = pReceiveBuy.Cost[pPer.Key];
                    dReceive = pPer.Value;
                    return;
                }
            }

            dAveCost = 1e30;
            dReceive = 0;

            return;
        }

        /// <summary>
        /// This function provides the detail of shipment and cost of crude
        /// </summary>
        /// <param name="crudeName"></param>
        /// <param name="pPerMod"></param>
        /// <param name="NotifyMessage"></param>
        /// <param name="dAvePrice"></param>
        /// <param name="dShip"></param>
        protected void ShipSell (string crudeName, PimsPeriod pPerMod, Delegates.NotifyMessageDelegate NotifyMessage,
            out double dAvePrice, out double dShip) 
        {
            int perCount, i = 0;
            string type;
            double numDays = 0.0, averageprice;
            double amount, rate, _segTime, segTime;
            DateTime dtStart, dtEnd, dtBeg, dtFin, dtPerBeg = DateTime.MinValue, dtPerFin = DateTime.MinValue;
            TimeSpan diffsegStart, diffsegEnd, periodDuration;
            double overlapping, receiveMix;

            // Read Shipping tables
            List<PimsRawShip> pPimsRawShip = new List<PimsRawShip>();
            // Shipments are read afresh on every call; with none, the price is 1e30 and the
            // quantity 0, leaving Modify to use the cell price.
            m_ParentModel.ReadShip(ref pPimsRawShip, NotifyMessage);

            if (pPimsRawShip.Count == 0)
            {
                dShip = 0;
                dAvePrice = 1e30;
                return;
            }

            for (perCount = 0; perCount < m_ParentModel.Tags.PeriodTagList.Count; perCount++)
            {
                numDays += m_ParentModel.Tags.PeriodTagList[perCount].Length;
            }
            numDays = numDays * m_ParentModel.Settings.PeriodTime;

            dtBeg = m_ParentModel.Settings.STARTDT;
            dtFin = m_ParentModel.Settings.STARTDT.AddDays(numDays);

            // Shipments reuse the receipt accumulator type, adding a Time entry for the requested
            // period.
            PimsReceiveBuyList pReceiveBuyList = new PimsReceiveBuyList();

            //calculte the receipes for the crude and period
            foreach (PimsRawShip segment in pPimsRawShip)
            {
                // Only shipments of the requested material create or feed the accumulator, so the
                // list never holds any other name.
                if (segment.Name != crudeName)
                    continue;

                amount = segment.Amount;             //MBD
                type = segment.Name;                 //crude type receiving
                averageprice = segment.Price;
                rate = segment.Rate;                 //KBD rate of receipt
                // A shipment's duration is its amount divided by the rate scaled by 24 and
                // PeriodTime, exactly as for receipts.
                rate = rate * 24 * m_ParentModel.Settings.PeriodTime; //MBD rate of receipt
                _segTime = amount / rate;                     //days to complete receipt
                dtStart = segment.Date;      //Date Receiving Began

                dtEnd = dtStart.AddDays(_segTime);   //Date Receiving Ended

                // Shipments wholly outside the horizon are ignored.
                if (dtEnd < dtBeg || dtStart > dtFin) //out of range
                    continue;

                diffsegStart = dtStart - dtBeg;
                diffsegEnd = dtEnd - dtBeg;

                // The accumulator is seeded for the requested period only: quantity 0, price 1e30
                // and time 0.
                PimsReceiveBuy pReceiveBuy = pReceiveBuyList.Find(type);
                if (pReceiveBuy == null)
                {
                    pReceiveBuy = new PimsReceiveBuy(type);
                    pReceiveBuyList.Add(pReceiveBuy);

                    foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                    {
                        if (pPer.PeriodName != pPerMod.PeriodName)
                            continue;

                        pReceiveBuy.Fix.Add(pPer.PeriodName, 0);
                        pReceiveBuy.Cost.Add(pPer.PeriodName, 1e30);
                        pReceiveBuy.Time.Add(pPer.PeriodName, 0);
                    }
                }

                // Periods are laid end to end from STARTDT using their plain lengths, and only the
                // requested period is used.
                i = 0;
                foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                {
                    if (i == 0)
                    {
                        dtPerBeg = dtBeg;
                    }
                    else
                    {
                        dtPerBeg = dtPerFin;
                    }
                    i++;
                    segTime = pPer.Length;
                    dtPerFin = dtPerBeg.AddDays(segTime);

                    if (dtEnd < dtPerBeg || dtStart > dtPerFin || pPer.PeriodName != pPerMod.PeriodName)
                        continue;

                    // The shipment span is clipped to the period, as in ReceiveBuy.
                    periodDuration = dtEnd - dtStart;
                    if (dtStart < dtPerBeg)
                    {
                        periodDuration = periodDuration - (dtPerBeg - dtStart);
                    }
                    if (dtEnd > dtPerFin)
                    {
                        periodDuration = periodDuration - (dtEnd - dtPerFin);
                    }

                    overlapping = periodDuration.Days + ((1.0 * periodDuration.Hours + (1.0 * periodDuration.Minutes + 1.0 * periodDuration.Seconds / 60) / 60) / 24);
                    // The quantity grows by overlap × rate / period length, and Time sums the
                    // overlap days, so a shipment split across periods keeps only its share in
                    // each.
                    receiveMix = overlapping * rate / pPer.Length;
                    pReceiveBuy.Fix[pPer.PeriodName] += receiveMix;
                    pReceiveBuy.Time[pPer.PeriodName] += overlapping; // time is quit important if a ship has been spliced
                }//foreach
            }// foreach

            // This pass does not filter by name, but Find returns null for every name but the
            // requested material, so other shipments are skipped just the same.
            foreach (PimsRawShip segment in pPimsRawShip)
            {
                averageprice = segment.Price;       //cost of crude
                amount = segment.Amount;    //MBD
                type = segment.Name;        //crude type receiving
                rate = segment.Rate;        //KBD rate of receipt
                rate = rate * 24 * m_ParentModel.Settings.PeriodTime; //MBD rate of receipt
                _segTime = amount / rate;            //days to complete receipt
                dtStart = segment.Date;      //Date Receiving Began
                dtEnd = dtStart.AddDays(_segTime);   //Date Receiving Ended

                if (dtEnd < dtBeg || dtStart > dtFin) //out of range
                    continue;

                PimsReceiveBuy pReceiveBuy = pReceiveBuyList.Find(type);
                if (pReceiveBuy == null)
                    continue;

                diffsegStart = dtStart - dtBeg;
                diffsegEnd = dtEnd - dtBeg;

                i = 0;
                foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                {
                    if (i == 0)
                    {
                        dtPerBeg = dtBeg;
                    }
                    else
                    {
                        dtPerBeg = dtPerFin;
                    }
                    i++;
                    segTime = pPer.Length;
                    dtPerFin = dtPerBeg.AddDays(segTime);

                    if (dtEnd < dtPerBeg || dtStart > dtPerFin || pPer.PeriodName != pPerMod.PeriodName)
                        continue;

                    periodDuration = dtEnd - dtStart;
                    if (dtStart < dtPerBeg)
                    {
                        periodDuration = periodDuration - (dtPerBeg - dtStart);
                    }
                    if (dtEnd > dtPerFin)
                    {
                        periodDuration = periodDuration - (dtEnd - dtPerFin);
                    }
                    overlapping = periodDuration.Days + ((1.0 * periodDuration.Hours + (1.0 * periodDuration.Minutes + 1.0 * periodDuration.Seconds / 60) / 60) / 24);

                    receiveMix = overlapping * rate / pPer.Length;
                    // Shipments priced at 1e30 add nothing to the price, and the quantity must be
                    // positive. Each priced shipment contributes its price weighted by its share
                    // of the period quantity, giving a quantity-weighted average such as 55 for
                    // shares 30 and 10 at prices 50 and 70.
                    if ((pReceiveBuy.Fix[pPer.PeriodName] != 1e30) && (averageprice != 1e30) && (pReceiveBuy.Fix[pPer.PeriodName] > 0))
                    {
                        if (pReceiveBuy.Cost[pPer.PeriodName] == 1e30)
                        {
                            pReceiveBuy.Cost[pPer.PeriodName] = averageprice * (receiveMix / pReceiveBuy.Fix[pPer.PeriodName]);
                        }
                        else
                        {
                            pReceiveBuy.Cost[pPer.PeriodName] += averageprice * (receiveMix / pReceiveBuy.Fix[pPer.PeriodName]);
                        }
                    }

                }
            }

            // looking for the period going through the model for the average price
            foreach (PimsReceiveBuy pReceiveBuy in pReceiveBuyList)
            {
                // The requested period's price and quantity are returned; with no matching
                // accumulator the defaults of 1e30 and 0 below apply.
                if (pReceiveBuy.Name != crudeName)
                    continue;

                foreach (KeyValuePair<string, double> pPer in pReceiveBuy.Fix)
                {
                    if (pPer.Key != pPerMod.PeriodName)
                        continue;
                    dAvePrice = pReceiveBuy.Cost[pPer.Key];
                    dShip = pPer.Value;
                    return;
                }
            }
            dAvePrice = 1e30;
            dShip = 0;

            return;
        }
    }
}
