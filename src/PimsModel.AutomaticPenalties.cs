/*
 * Computes automatic penalties for a model's sale, purchase, capacity, process-limit and
 * blend-spec rows. AddAutomaticPenalties reads prices, costs or bounds from the model's own
 * tables, or from the current case's copies when PenaltiesCaseChangesOnly is set and a case
 * exists. It writes a penalty only into cells that still hold 1e+30, and it passes the CAPS and
 * PROCLIM tables to AddAutomaticPenaltiesLimits. AddAutomaticPenaltiesBlendSpecs adds entry names
 * to MainModel.BlendSpecPenalties instead of writing values. CheckXVTWs queues a warning when
 * models' XVTW or GVTW settings differ, and the remaining methods record complementarity pairs and
 * build derived-property sets through the XLP manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public partial class PimsModel : PimsGlobalObject
    {
        #region Add Automatic Penalties
        /// <summary>
        /// Sale and purchase penalties are computed only when this model is MainModel, while the
        /// limit block at the end runs for any model; all three blocks share the case lookup and
        /// the onlyCaseChanges flag set up here.
        /// </summary>
        public void AddAutomaticPenalties()
        {
            PimsCase currCase = MainModel.Cases.GetCaseByNumber(MainModel.m_CurrentCase);
            // onlyCaseChanges can become true only when a current case was found, so code further
            // down that dereferences currCase under this flag always has a non-null case.
            bool onlyCaseChanges = false;
            if (currCase != null)
                onlyCaseChanges = MainModel.Settings.PenaltiesCaseChangesOnly;
            if (this == MainModel)
            {
                // The sale block runs when sale penalties are switched on, when only case changes
                // are penalised, or when large-marginal mode has flagged at least one entry in
                // PURCSELLExceedingMarginal.
                if (MainModel.Settings.SalePenaltiesOn || onlyCaseChanges ||
                    (MainModel.Settings.PenaltiesOnLargeMarginals &&
                     MainModel.PURCSELLExceedingMarginal.Count != 0))
                {
                    // sellTable supplies the rows and prices to read, and buyTable is used only to
                    // exclude rows that also appear on the purchase side.
                    PimsTable sellTable = this.SELL;
                    PimsTable buyTable = this.BUY;
                    string sellTableName = "SELL";
                    // Global models keep sales and purchases in DEMAND and SUPPLY instead of SELL
                    // and BUY; sellTableName follows the switch so the matching case table can be
                    // found below.
                    if (IsGlobal)
                    {
                        sellTable = this.DEMAND;
                        buyTable = this.SUPPLY;
                        sellTableName = "DEMAND";
                    }
                    // In case-changes-only mode the rows come from the current case's copy of the
                    // table; if the case has no such table, sellTable becomes null and no sale
                    // penalty is written at all.
                    if (onlyCaseChanges)
                    {
                        if (currCase != null && currCase.Tables.Contains(sellTableName))
                            sellTable = currCase.Tables[sellTableName].Table;
                        else
                            sellTable = null;
                    }
                    if (sellTable != null)
                    {
                        // userSellTable is always the model's own table and receives the penalty,
                        // while sellTable may be the case copy that only supplies prices; rows are
                        // paired between the two by name.
                        PimsTable userSellTable = this.SELL;
                        if (IsGlobal)
                            userSellTable = this.DEMAND;
                        // Rows of the case table that have no row of the same name in the model's
                        // own table are skipped.
                        foreach (PimsTableRow sellRow in sellTable.Rows)
                        {
                            PimsTableRow userSellRow = null;
                            if (userSellTable != null)
                                userSellRow = userSellTable.Rows[sellRow.Name];
                            if (userSellRow != null)
                            {
                                // A row that also appears in the purchase table gets no sale
                                // penalty, and only a Keys[17] cell still equal to 1e+30 is
                                // filled, so values that are already present are kept.
                                if (!buyTable.RowNameTable.ContainsKey(sellRow.Name) &&
                                    userSellRow[this.Keys[17]] == 1e+30)
                                {
                                    // In large-marginal mode only rows listed in
                                    // PURCSELLExceedingMarginal are penalised; otherwise every
                                    // remaining row is.
                                    if (!MainModel.Settings.PenaltiesOnLargeMarginals ||
                                        MainModel.PURCSELLExceedingMarginal.Contains(userSellRow.Name))
                                    {
                                        double wgt = userSellRow["WGT"];
                                        bool volumeBasis = false;
                                        if (!Settings.VolumeBasis || (Settings.VolumeBasis && wgt != 1e+30 || wgt != -1e+30))
                                            volumeBasis = true;
                                        // The weight conversion is XVTW,
                                        // unless the row carries its own VOL entry, in which case
                                        // no conversion is applied. For example, an XVTW of 0.8
                                        // gives a divisor of 0.8.
                                        double XVTW = MainModel.Settings.XVTW;
                                        if (volumeBasis && userSellRow["VOL"] != 1e+30)
                                            XVTW = 1;
                                        // The starting price is the case row's PRICE; on volume
                                        // basis it becomes the case row's VPRICE divided by XVTW
                                        // when either row carries a VPRICE, and 1e+30 when the
                                        // case row's VPRICE is 1e+30.
                                        double price = sellRow["PRICE"];
                                        if (volumeBasis)
                                        {
                                            if ((sellRow["VPRICE"] != 1e+30 && sellRow["VPRICE"] != -1e+30) ||
                                                (userSellRow["VPRICE"] != 1e+30 && userSellRow["VPRICE"] != -1e+30))
                                                price = sellRow["VPRICE"] == 1e+30 ? 1e+30 : sellRow["VPRICE"] / XVTW;
                                        }
                                        // For periodic models the price becomes the largest of the
                                        // base price and every usable period price; for example, a
                                        // base of 40 with periods at 42 and 38 gives 42.
                                        if (IsPeriodic)
                                        {
                                            // The base price joins the candidates only when it is
                                            // neither 1e+30 nor -1e+30, so an empty base does not
                                            // win the maximum.
                                            List<double> periodicPrices = new List<double>();
                                            if (price != 1e+30 && price != -1e+30)
                                                periodicPrices.Add(price);
                                            foreach (PimsPeriod period in Tags.PeriodTagList)
                                            {
                                                PimsTableColumn priceColumn = sellTable.Columns[nameConcat("PRICE", period.PeriodName)];
                                                PimsTableColumn userPriceColumn = userSellTable.Columns[nameConcat("PRICE", period.PeriodName)];
                                                // For each period a VPRICE column replaces the PRICE
                                                // column on volume basis when the row holds a value
                                                // other than 1e+30 there; nameConcat builds the
                                                // period column names.
                                                if (volumeBasis && sellRow[nameConcat("VPRICE", period.PeriodName)] != 1e+30)
                                                    priceColumn = sellTable.Columns[nameConcat("VPRICE", period.PeriodName)];
                                                if (volumeBasis && userSellTable.Rows[sellRow.Name][nameConcat("VPRICE", period.PeriodName)] != 1e+30)
                                                    userPriceColumn = userSellTable.Columns[nameConcat("VPRICE", period.PeriodName)];
                                                // In case-changes-only mode the model table's period
                                                // value is used before the case table's; VPRICE
                                                // values are divided by XVTW, and a PRICE value is
                                                // added only when the row is not on volume basis or
                                                // its base VPRICE is 1e+30 or -1e+30.
                                                if (onlyCaseChanges && userPriceColumn != null &&
                                                    userSellTable.Rows[sellRow.Name][userPriceColumn] != -1e+30 &&
                                                    userSellTable.Rows[sellRow.Name][userPriceColumn] != 1e+30)
                                                {
                                                    if (volumeBasis && userPriceColumn.Name.StartsWith("VPRICE"))
                                                        periodicPrices.Add(userSellTable.Rows[sellRow.Name][userPriceColumn] / XVTW);
                                                    else if (!volumeBasis ||
                                                             (userSellTable.Rows[sellRow.Name]["VPRICE"] == 1e+30 ||
                                                              userSellTable.Rows[sellRow.Name]["VPRICE"] == -1e+30))
                                                        periodicPrices.Add(userSellTable.Rows[sellRow.Name][userPriceColumn]);
                                                }
                                                else if (priceColumn != null && sellRow[priceColumn] != -1e+30 &&
                                                         sellRow[priceColumn] != 1e+30)
                                                {
                                                    // The case table's period value is used when the
                                                    // model-table branch above did not apply; a VPRICE
                                                    // value is again divided by XVTW.
                                                    if (volumeBasis && priceColumn.Name.StartsWith("VPRICE"))
                                                        periodicPrices.Add(sellTable.Rows[sellRow.Name][priceColumn] / XVTW);
                                                    else if ((Settings.VolumeBasis ||
                                                              (sellRow["VPRICE"] == 1e+30 || sellRow["VPRICE"] == -1e+30)))
                                                        periodicPrices.Add(sellTable.Rows[sellRow.Name][priceColumn]);
                                                }
                                            }
                                            // The count check keeps Max from running on an empty
                                            // list, which would throw; with no candidates the
                                            // price becomes 1e+30 and is handled by the fallback
                                            // below.
                                            price = periodicPrices.Count != 0 ? periodicPrices.Max() : 1e+30;
                                        }
                                        // Outside case-changes-only mode a price of 1e+30 or
                                        // -1e+30 becomes zero, and zero then gets the minimal
                                        // penalty below.
                                        if ((price == 1e+30 || price == -1e+30) && !onlyCaseChanges)
                                            price = 0;
                                        // In case-changes-only mode the model row's VPRICE / XVTW
                                        // is tried first, then its PRICE, and zero is used only
                                        // when PRICE is also 1e+30 or -1e+30.
                                        if ((price == 1e+30 || price == -1e+30) && onlyCaseChanges)
                                        {
                                            if (volumeBasis && userSellTable.Rows[sellRow.Name]["VPRICE"] != 1e+30)
                                            {
                                                price = userSellTable.Rows[sellRow.Name]["VPRICE"] / XVTW;
                                            }
                                            else
                                            {
                                                price = userSellTable.Rows[sellRow.Name]["PRICE"];
                                                if (price == 1e+30 || price == -1e+30)
                                                    price = 0;
                                            }
                                        }
                                        // A positive price is multiplied by SalePenalty, a zero
                                        // price gets 0.0001, and a negative price is divided by
                                        // SalePenalty; for example, SalePenalty 1.1 with price 50
                                        // gives 55, and with price -50 gives about -45.45.
                                        if (price > 0)
                                            userSellRow[this.Keys[17]] = MainModel.Settings.SalePenalty *
                                                                         price;
                                        else if (price == 0)
                                            userSellRow[this.Keys[17]] = 0.0001;
                                        else
                                            userSellRow[this.Keys[17]] = price / MainModel.Settings.SalePenalty;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (this == MainModel)
            {
                // The purchase block mirrors the sale block with BUY or SUPPLY, COST and the
                // Keys[18] column, and is switched on by PurchasePenaltiesOn.
                if (MainModel.Settings.PurchasePenaltiesOn || onlyCaseChanges ||
                    (MainModel.Settings.PenaltiesOnLargeMarginals &&
                     MainModel.PURCSELLExceedingMarginal.Count != 0))
                {
                    PimsTable buyTable = this.BUY;
                    PimsTable sellTable = this.SELL;
                    string buyTableName = "BUY";

                    if (IsGlobal)
                    {
                        buyTable = this.SUPPLY;
                        sellTable = this.DEMAND;
                        buyTableName = "SUPPLY";
                    }

                    // In case-changes-only mode a case without a BUY or SUPPLY table sets buyTable
                    // to null, so no purchase penalty is written.
                    if (onlyCaseChanges)
                    {
                        if (currCase != null && currCase.Tables.Contains(buyTableName))
                            buyTable = currCase.Tables[buyTableName].Table;
                        else
                            buyTable = null;
                    }

                    if (buyTable != null)
                    {
                        PimsTable userbuyTable = this.BUY;
                        if (IsGlobal)
                            userbuyTable = this.SUPPLY;
                        foreach (PimsTableRow buyRow in buyTable.Rows)
                        {
                            PimsTableRow userbuyRow = null;

                            if (userbuyTable != null)
                                userbuyRow = userbuyTable.Rows[buyRow.Name];
                            if (userbuyRow != null)
                            {
                                // Rows that also appear in the sale table are skipped, and only a
                                // Keys[18] cell still equal to 1e+30 is filled.
                                if (!sellTable.RowNameTable.ContainsKey(buyRow.Name) &&
                                    userbuyRow[this.Keys[18]] == 1e+30)
                                {
                                    if (!MainModel.Settings.PenaltiesOnLargeMarginals ||
                                        MainModel.PURCSELLExceedingMarginal.Contains(userbuyRow.Name))
                                    {
                                        double cost = buyRow["COST"];
                                        // For periodic models the cost becomes the smallest of the
                                        // base cost and every usable period cost; the base cost is
                                        // always added, so Min never sees an empty list, e.g. base
                                        // 1e+30 with period costs 30 and 35 gives 30.
                                        if (IsPeriodic)
                                        {
                                            List<double> periodicCosts = new List<double>();
                                            periodicCosts.Add(cost);
                                            foreach (PimsPeriod period in Tags.PeriodTagList)
                                            {
                                                PimsTableColumn costColumn = buyTable.Columns[nameConcat("COST", period.PeriodName)];
                                                PimsTableColumn userCostColumn = userbuyTable.Columns[nameConcat("COST", period.PeriodName)];
                                                // In case-changes-only mode the model table's period
                                                // cost is used before the case table's; values of
                                                // 1e+30 or -1e+30 are not added.
                                                if (onlyCaseChanges && userCostColumn != null &&
                                                    userbuyTable.Rows[buyRow.Name][userCostColumn] != -1e+30 &&
                                                    userbuyTable.Rows[buyRow.Name][userCostColumn] != 1e+30)
                                                    periodicCosts.Add(userbuyTable.Rows[buyRow.Name][userCostColumn]);
                                                else if (costColumn != null && buyRow[costColumn] != -1e+30 &&
                                                         buyRow[costColumn] != 1e+30)
                                                    periodicCosts.Add(buyRow[costColumn]);
                                            }
                                            cost = periodicCosts.Min();
                                        }
                                        // A cost of 1e+30 or -1e+30 becomes zero, after first
                                        // trying the model row's COST in case-changes-only mode.
                                        if ((cost == 1e+30 || cost == -1e+30) && !onlyCaseChanges)
                                            cost = 0;
                                        if ((cost == 1e+30 || cost == -1e+30) && onlyCaseChanges)
                                        {
                                            cost = userbuyTable.Rows[buyRow.Name]["COST"];
                                            if (cost == 1e+30 || cost == -1e+30)
                                                cost = 0;
                                        }
                                        // A positive cost is multiplied by PurchasePenalty, a zero
                                        // cost gets -0.0001 (the sign is the reverse of the sale
                                        // case), and a negative cost is divided by
                                        // PurchasePenalty; e.g. PurchasePenalty 1.2 with cost 20
                                        // gives 24.
                                        if (cost > 0)
                                            userbuyRow[this.Keys[18]] = cost *
                                                                        MainModel.Settings.PurchasePenalty;
                                        else if (cost == 0)
                                            userbuyRow[this.Keys[18]] = -0.0001;
                                        else
                                            userbuyRow[this.Keys[18]] = cost / MainModel.Settings.PurchasePenalty;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            // Limit penalties run for every model when limit penalties are on, when only case
            // changes count, or when large-marginal mode has flagged a CAPS or PROCLIM entry.
            if (MainModel.Settings.LimitPenaltiesOn || onlyCaseChanges ||
                 (MainModel.Settings.PenaltiesOnLargeMarginals && (MainModel.CAPSExceedingMarginal.Count != 0 ||MainModel.PROCLIMExceedingMarginal.Count != 0)))
            {
                PimsTable capsTable = this.CAPS;
                PimsTable proclimTable = this.PROCLIM;

                if (onlyCaseChanges)
                {
                    // A sub-model of a global model may have its own case tables in a
                    // PimsModelCase, which is checked after the case-level tables; the main model
                    // and non-global models use only the case-level tables.
                    PimsModelCase modelCase = null;
                    if (MainModel.IsGlobal && this != MainModel)
                        modelCase = currCase.ModelCases[this];
                    // A case-level CAPS table takes precedence over the model-case one; with
                    // neither, capsTable becomes null and no capacity penalties are added.
                    if (currCase != null && (currCase.Tables.Contains("CAPS") || (modelCase != null && modelCase.ModelTables.Contains("CAPS"))))
                    {
                        if (currCase.Tables.Contains("CAPS"))
                            capsTable = currCase.Tables["CAPS"].Table;
                        else if (modelCase != null && modelCase.ModelTables.Contains("CAPS"))
                            capsTable = modelCase.ModelTables["CAPS"].Table;
                        else
                            capsTable = null;
                    }
                    else
                        capsTable = null;
                    // PROCLIM is selected by the same precedence as CAPS, and without a case copy
                    // it also becomes null.
                    if (currCase != null && (currCase.Tables.Contains("PROCLIM") || (modelCase != null && modelCase.ModelTables.Contains("PROCLIM"))))
                    {
                        if (currCase.Tables.Contains("PROCLIM"))
                            proclimTable = currCase.Tables["PROCLIM"].Table;
                        else if (modelCase != null && modelCase.ModelTables.Contains("PROCLIM"))
                            proclimTable = modelCase.ModelTables["PROCLIM"].Table;
                        else
                            proclimTable = null;
                    }
                    else
                        proclimTable = null;
                }

                // The selected table supplies the bounds and the model's own table receives
                // PENALTY; in large-marginal mode the call is skipped when the matching marginal
                // list is empty, and each row is filtered inside the call.
                if (capsTable != null)
                {
                    if (!MainModel.Settings.PenaltiesOnLargeMarginals ||
                            MainModel.CAPSExceedingMarginal.Count != 0)
                        AddAutomaticPenaltiesLimits(capsTable, this.CAPS, onlyCaseChanges);
                }
                if (proclimTable != null)
                {
                    if (!MainModel.Settings.PenaltiesOnLargeMarginals ||
                       MainModel.PROCLIMExceedingMarginal.Count != 0)
                        AddAutomaticPenaltiesLimits(proclimTable, this.PROCLIM, onlyCaseChanges);
                }
            }
        }

        /// <summary>
        /// Writes LimitPenalty divided by a bound into the PENALTY cell of each tableUpd row that
        /// matches a row of table by name and still holds 1e+30. Bounds come from table, with
        /// tableUpd filling any that table lacks only when bPenaltiesForModifiedCasesOnly is set.
        /// </summary>
        public void AddAutomaticPenaltiesLimits(PimsTable table, PimsTable tableUpd, bool bPenaltiesForModifiedCasesOnly)
        {
            foreach (PimsTableRow row in table.Rows)
            {
                PimsTableRow rowUpd = null;
                if (tableUpd != null)
                    rowUpd = tableUpd.Rows[row.Name];

                if (rowUpd != null)
                {
                    if (rowUpd["PENALTY"] == 1e+30)
                    {
                        string pimsModelDataName = rowUpd.Name;
                        // A sub-model adds its own name to the row name so that it can be looked
                        // up in the main model's marginal lists.
                        if (this != MainModel)
                            pimsModelDataName = nameConcat(rowUpd.Name, this.Name);

                        // Each of the two filters applies only to its own table name, so a CAPS
                        // row is checked against CAPSExceedingMarginal and a PROCLIM row against
                        // PROCLIMExceedingMarginal, while other table names pass both.
                        if (table.TableName != "CAPS" || (!MainModel.Settings.PenaltiesOnLargeMarginals) ||
                             MainModel.CAPSExceedingMarginal.Contains(pimsModelDataName))
                        {
                            if (table.TableName != "PROCLIM" || (!MainModel.Settings.PenaltiesOnLargeMarginals) ||
                                MainModel.PROCLIMExceedingMarginal.Contains(pimsModelDataName))
                            {
                                // MIN is taken only from table; only MAX gets the fallback from
                                // tableUpd below.
                                double min = row["MIN"];
                                double max = row["MAX"];

                                // When the source MAX is 1e+30 or -1e+30 and modified-case mode is
                                // on, the model row's MAX is used when it holds another value.
                                if (max == 1e+30 || max == -1e+30)
                                {
                                    if (bPenaltiesForModifiedCasesOnly)
                                    {
                                        double m2 = tableUpd.Rows[row.Name]["MAX"];
                                        if (m2 != 1e+30 && m2 != -1e+30)
                                            max = m2;
                                    }
                                }

                                #region CAPTURE FIX VALUES
                                // For CAPS, a FIX value replaces max, read from table or else, in
                                // modified-case mode, from tableUpd; updFix is read only in that
                                // fallback, so it stays 1e+30 otherwise.
                                double fix = 1e+30;
                                double updFix = 1e+30;
                                if (table.TableName == "CAPS")
                                {
                                    fix = row["FIX"];

                                    if (fix == 1e+30 || fix == -1e+30)
                                    {
                                        if (bPenaltiesForModifiedCasesOnly)
                                        {
                                            updFix = tableUpd.Rows[row.Name]["FIX"];
                                            if (updFix != 1e+30 && updFix != -1e+30)
                                                fix = updFix;
                                        }
                                    }

                                    if (fix != 1e+30 && fix != -1e+30)
                                        max = fix;
                                }
                                #endregion

                                #region MAX/MIN PERIODIC COLUMNS/ROWS
                                // For periodic models each period bound may replace the base: a
                                // max replaces it if its absolute value is larger, a min if
                                // smaller, and either one if the current value is 1e+30 or -1e+30;
                                // e.g. max 100 with periods 80 and -120 ends at -120.
                                if (IsPeriodic)
                                {
                                    foreach (PimsPeriod period in Tags.PeriodTagList)
                                    {
                                        PimsTableColumn maxColumn;
                                        PimsTableColumn updMaxColumn;

                                        PimsTableColumn minColumn;
                                        PimsTableColumn updMinColumn;

                                        // When a FIX value was found, the plain FIX column stands
                                        // in for both the period MAX and the period MIN columns.
                                        maxColumn = (fix == 1e+30 || fix == -1e+30) ? table.Columns[nameConcat("MAX", period.PeriodName)] : table.Columns["FIX"];
                                        updMaxColumn = (updFix == 1e+30 || updFix == -1e+30) ? tableUpd.Columns[nameConcat("MAX", period.PeriodName)] : tableUpd.Columns["FIX"];

                                        minColumn = (fix == 1e+30 || fix == -1e+30) ? table.Columns[nameConcat("MIN", period.PeriodName)] : table.Columns["FIX"];
                                        updMinColumn = (updFix == 1e+30 || updFix == -1e+30) ? tableUpd.Columns[nameConcat("MIN", period.PeriodName)] : tableUpd.Columns["FIX"];

                                        // In CAPS a per-period FIX overrides both period columns,
                                        // read from table first and from tableUpd only in
                                        // modified-case mode.
                                        if (table.TableName == "CAPS")
                                        {
                                            PimsTableColumn fixColumn = table.Columns[nameConcat("FIX", period.PeriodName)];
                                            PimsTableColumn updFixColumn = tableUpd.Columns[nameConcat("FIX", period.PeriodName)];
                                            if (fixColumn != null && row[fixColumn] != 1e+30 && row[fixColumn] != -1e+30)
                                            {
                                                maxColumn = fixColumn;
                                                minColumn = fixColumn;
                                            }
                                            else if (bPenaltiesForModifiedCasesOnly && updFixColumn != null && tableUpd.Rows[row.Name][updFixColumn] != -1e+30 && tableUpd.Rows[row.Name][updFixColumn] != 1e+30)
                                            {
                                                maxColumn = updFixColumn;
                                                minColumn = updFixColumn;
                                            }
                                        }

                                        // The tableUpd value is used only when table's period
                                        // column is missing or holds 1e+30 or -1e+30, and only in
                                        // modified-case mode.
                                        if (maxColumn != null && row[maxColumn] != 1e+30 && row[maxColumn] != -1e+30)
                                        {
                                            if (Math.Abs(row[maxColumn]) > Math.Abs(max) || max == 1e+30 || max == -1e+30)
                                                max = row[maxColumn];
                                        }
                                        else if (bPenaltiesForModifiedCasesOnly && updMaxColumn != null && tableUpd.Rows[row.Name][updMaxColumn] != -1e+30 && tableUpd.Rows[row.Name][updMaxColumn] != 1e+30)
                                        {
                                            if (Math.Abs(tableUpd.Rows[row.Name][updMaxColumn]) > Math.Abs(max) || max == 1e+30 || max == -1e+30)
                                                max = tableUpd.Rows[row.Name][updMaxColumn];
                                        }

                                        if (minColumn != null && row[minColumn] != 1e+30 && row[minColumn] != -1e+30)
                                        {
                                            if (Math.Abs(row[minColumn]) < Math.Abs(min) || min == 1e+30 || min == -1e+30)
                                                min = row[minColumn];
                                        }
                                        else if (bPenaltiesForModifiedCasesOnly && updMinColumn != null && tableUpd.Rows[row.Name][updMinColumn] != -1e+30 && tableUpd.Rows[row.Name][updMinColumn] != 1e+30)
                                        {
                                            if (Math.Abs(tableUpd.Rows[row.Name][updMinColumn]) < Math.Abs(min) || min == 1e+30 || min == -1e+30)
                                                min = tableUpd.Rows[row.Name][updMinColumn];
                                        }
                                    }
                                }
                                #endregion

                                // The base is |max|, falling back to |min| when max is 1e+30,
                                // -1e+30 or zero, and to 1 when min is too; e.g. LimitPenalty 10,
                                // max 1e+30 and min -4 give 10 / 4 = 2.5, and a zero divisor never
                                // occurs.
                                double penaltyBase = Math.Abs(max);

                                if (max == 1e+30 || max == -1e+30 || max == 0)
                                {
                                    if (min == 1e+30 || min == -1e+30 || min == 0)
                                        penaltyBase = 1;
                                    else
                                        penaltyBase = Math.Abs(min);
                                }

                                // A larger bound gives a smaller penalty, since the penalty is
                                // LimitPenalty divided by the base.
                                rowUpd["PENALTY"] = MainModel.Settings.LimitPenalty / penaltyBase;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Add Automatic Penalties Blend Specs
        /// <summary>
        /// Collects the names of blend-spec entries to penalise in MainModel.BlendSpecPenalties
        /// rather than writing values; the table is chosen by the same case, model-case and null
        /// rules used for CAPS.
        /// </summary>
        public void AddAutomaticPenaltiesBlendSpecs()
        {
            PimsCase currCase = MainModel.Cases.GetCaseByNumber(MainModel.m_CurrentCase);
            bool onlyCaseChanges = false;
            if (currCase != null)
                onlyCaseChanges = MainModel.Settings.PenaltiesCaseChangesOnly;

            if (MainModel.Settings.BlendingPenaltiesOn || onlyCaseChanges ||
                (MainModel.Settings.PenaltiesOnLargeMarginals && MainModel.BLENDExceedingMarginal.Count != 0))
            {
                // modelCase stays null unless a sub-model of a global model is running in
                // case-changes-only mode.
                PimsModelCase modelCase = null;
                PimsTable blnTable = this.BLNSPEC;
                if (onlyCaseChanges)
                {
                    if (MainModel.IsGlobal && this != MainModel)
                        modelCase = currCase.ModelCases[this];
                    if (currCase != null && (currCase.Tables.Contains("BLNSPEC") || (modelCase != null && modelCase.ModelTables.Contains("BLNSPEC"))))
                    {
                        if (currCase.Tables.Contains("BLNSPEC"))
                            blnTable = currCase.Tables["BLNSPEC"].Table;
                        else if(modelCase != null && modelCase.ModelTables.Contains("BLNSPEC"))
                            blnTable = modelCase.ModelTables["BLNSPEC"].Table;
                        else
                            blnTable = null;
                    }
                    else
                        blnTable = null;
                }
                {
                    if (blnTable != null)
                    {
                        foreach (PimsTableRow blnRow in blnTable.Rows)
                        {
                            // In a global model, rows tagged with another plant are left to that
                            // plant's model, and rows with no plant are handled by every model.
                            if (!MainModel.IsGlobal || blnRow.Plant.Value == null || blnRow.Plant.Value == this.Name)
                            {
                                // Only rows whose first field is X or N are considered, and
                                // Field[1] names the SCALE row whose PENALTY cell controls the
                                // whole row.
                                if (blnRow.Field[0] == "X" || blnRow.Field[0] == "N")
                                {
                                    PimsTable scaleTable = this.SCALE;
                                    if (MainModel.IsGlobal && this != MainModel)
                                    {
                                        scaleTable = this.SCALE;
                                    }
                                    if (scaleTable != null)
                                    {
                                        // The SCALE row and its PENALTY column are created when
                                        // absent, so SCALE gains them even when no name is added
                                        // afterwards.
                                        PimsTableRow scaleRow = scaleTable.Rows[blnRow.Field[1]];
                                        if (scaleRow == null)
                                            scaleRow = scaleTable.AddRow(blnRow.Field[1]);

                                        PimsTableColumn penaltyColumn = scaleTable.Columns["PENALTY"];
                                        if (penaltyColumn == null)
                                            penaltyColumn = scaleTable.AddColumn("PENALTY");

                                        // Names are collected only while the SCALE penalty is
                                        // 1e+30, one for each sparse column entry of the row,
                                        // built from both fields and the column name.
                                        if (scaleRow[penaltyColumn] == 1e+30)
                                        {
                                            foreach (PimsTableColumn c in blnRow.SparseColumnEntries)
                                            {
                                                string pimsModelDataName =
                                                    this.nameConcat(blnRow.Field[0], blnRow.Field[1], c.Name);
                                                // A sub-model adds its own name to the entry name so
                                                // that it matches the names in the main model's
                                                // BLENDExceedingMarginal list.
                                                if (this != MainModel)
                                                    pimsModelDataName = this.nameConcat(pimsModelDataName, this.Name);
                                                if (!MainModel.Settings.PenaltiesOnLargeMarginals ||
                                                    MainModel.BLENDExceedingMarginal.Contains(pimsModelDataName))
                                                    MainModel.BlendSpecPenalties.Add(pimsModelDataName);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region checkXVTW
        /// <summary>
        /// Compares this model's XVTW and GVTW with those of each model in Tags.ModelTagList and
        /// queues at most one warning.
        /// </summary>
        public void CheckXVTWs()
        {
            bool xvtwDifferent = false; bool gvtwDifferent = false;
            foreach (PimsModel otherModel in Tags.ModelTagList)
            {
                if (this.Settings.XVTW != otherModel.Settings.XVTW)
                {
                    xvtwDifferent = true;
                }
                if (this.Settings.GVTW != otherModel.Settings.GVTW)
                {
                    gvtwDifferent = true;
                }
            }
            // The XVTW warning takes precedence, so a GVTW difference is reported only when all
            // the XVTW values agree.
            if (xvtwDifferent)
            {
                PimsMessage msg = new PimsMessage("IDS_W643_1");
                PimsSession.Singleton.PimsMessages.Add(msg);
            }
            else if (gvtwDifferent)
            {
                PimsMessage msg = new PimsMessage("IDS_W643_2");
                PimsSession.Singleton.PimsMessages.Add(msg);
            }
        }
        #endregion

        /// <summary>
        /// Records pVar2 as complementary to pVar in a set keyed by pVar's name, and only when
        /// UseComplementarity is on; the first call for a name creates the set and later calls add
        /// each partner name once.
        /// </summary>
        internal void AddComplementaritySet(XLPVariable pVar, XLPVariable pVar2)
        {
            if (MainModel.Settings.UseComplementarity)
            {
                // Find returns the first set with a matching name, so a single set per variable
                // name is kept.
                CompSet set = MainModel.ComplementSets.Find(delegate (CompSet s) { return s.Name == pVar.Name; });
                if (set == null)
                {
                    set = new CompSet(pVar.Name);
                    MainModel.ComplementSets.Add(set);
                    set.setMembers.Add(pVar2.Name);
                }
                else
                {
                    if (!set.setMembers.Contains(pVar2.Name))
                        set.setMembers.Add(pVar2.Name);
                }
            }
        }

        /// <summary>
        /// Creates a special ordered set named after the variable with an _DP suffix, passing 7 to
        /// the XLP manager, and adds the variable to it.
        /// </summary>
        public void MakeDerivedProperty(XLPManager pXLP, XLPVariable pVar)
        {
            XLPSpOrdSet pSpOrdSet;
            pSpOrdSet = pXLP.MakeSpecialOrderedSet(pVar.Name + "_DP", 7);
            // add variable (and corresponding properties) to set
            pXLP.AddSpecialOrderedSetVariable(pSpOrdSet, pVar);
        }

        /// <summary>
        /// Acts only when ExcludeDerivedProp is set: with TR_Overwrite the variable name is queued
        /// in TR_Exclude, otherwise the derived-property set is built through MakeDerivedProperty.
        /// </summary>
        public void MakeCheckDerivedProperty(XLPManager pXLP, XLPVariable pVar)
        {
            if (MainModel.Settings.ExcludeDerivedProp)
            {
                if (TR_Overwrite)
                    TR_Exclude.Add(pVar.Name);
                else
                    MakeDerivedProperty(pXLP, pVar);
            }
        }
    }
}
