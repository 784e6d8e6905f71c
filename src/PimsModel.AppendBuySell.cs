using System;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	public partial class PimsModel:PimsGlobalObject
	{
		/// <summary>
		/// Returns true for settings whose change requires the model to be regenerated rather than
		/// updated. Any setting not listed returns false.
		/// </summary>
		private Boolean ModelSettingRegen(string strSetting)
		{
			switch (strSetting)
			{
				case "XDR_VIRTUALPOOLINGPENALTY":
					return true;

				case "VTW":
					return true;

				case "GVTW":
					return true;
                case "XDR_INVENTORYSPECBLENDSINRECURSEDPOOLS":
					return true;
                case "USETIGHTERBOUNDSONQUALITIESON":
                    return true;
                case "XDR_PGUESSOPTIONS":
                    return true;
                case "XDR_PERIODSPANNINGBLENDRECIPEPENALTY":
                    return true;
                case "AUTOMATEMIXEDWEIGHTVOLON":
                    return true;
                case "OVERRIDESTATICQUALSON":
                    return true;
                case "AUTOVOLUMEWEIGHTON":
                    return true;
                case "CONVERTPROPSPECSTOINDEXON":
                    return true;
                case "SWINGCUTGRADIENTSON":
                    return true;
                case "CASEBOUND":
                    return true;
                case "XNLP_HOLDINGCOSTONCLOSINGINV":
                    return true;
                // Weighting parameters needs to regenerate the model.
                case "SMALL":
                    return true;
                case "WSMALL":
                    return true;
                case "WLARGE":
                    return true;
                case "REPLACESMALL":
                    return true;
                case "ADSMALL":
                    return true;
                case "GALS":
                    return true;
                case "TELCONV":
                    return true;
                case "KEEPLOCL":
                    return true;

                // Activate SECAs in Pools
                case "XNLP_GO_USEGLOBALOPTIMIZATIONBOUNDING":
                    return true;
                // Enforce Regulatory Bounds
                case "XNLP_ENFORCEREGULATORYBOUNDS":
                    return true;
                case "XNLP_ALLOWVPOOLZEROPURCHASE":
                    return true;
				default:
      				return false;
			}
		}

		/// <summary>
		/// Removes the given table from this model. 
		/// Use this to remove a table.
		/// </summary>
		/// <param name="nixTable">Table to remove.</param>
		public void RemoveTable(PimsTable nixTable)
		{
			// The table is also dropped from tag references so no tag points at a removed table.
			Tables.Remove(nixTable);
			Tags.RemoveTableReference( nixTable );
		}

		/// <summary>
		/// Creates a new custom table in the model
		/// Custom tables are used to store submodel specification, 
		/// currently along with PimsTableSubmodel and PimsTableSUBMODS
		/// </summary>
		/// <param name="tablename">Name of the new table</param>
		public PimsTableCustom CreateCustomTable(string tablename)
		{
			PimsTableCustom table = new PimsTableCustom(this, tablename);
			m_Tables.Add(table);
			return table;
		}

		/// <summary>
		/// Creates a new submodel table in a model and adds it to the end of submodel list.
		/// </summary>
		/// <param name="tablename">Name of the new submodel table.</param>
		public PimsTableSubmodel CreateSubmodelTable(string tablename)
		{
            return CreateSubmodelTable(tablename, "");
		}

		/// <summary>
		/// Creates a new submodel table in a model and adds it to the end of submodel list.
		/// </summary>
		/// <param name="tablename">Name of the new submodel table.</param>
		/// <param name="tabledescription">Description of the new submodel table.</param>
		public PimsTableSubmodel CreateSubmodelTable(string tablename, string tabledescription)
		{
			// Submodel tables are registered in both the table list and the submodel list. The
			// SUBMODS table gets a matching row and is created on first use.
			PimsTableSubmodel tbl = new PimsTableSubmodel(this, tablename, null);
			m_Tables.Add(tbl);
			m_Submodels.Add(tbl);
			// Check if any SUBMODS table exists and add a row according to that
			PimsTable submodsTbl = GetTable("SUBMODS");
			if (submodsTbl == null)
			{
				submodsTbl = new PimsTableSUBMODS(this, null);
				Tables.Add(submodsTbl);
			}

            // An empty description adds the row by name only.
            if (tabledescription != "")
            {
                submodsTbl.AddRow(tablename, tabledescription);
            }
            else
            {
                submodsTbl.AddRow(tablename);
            }
            
			return tbl;
		}

		/// <summary>
		/// Creates a new submodel table in a model
		/// </summary>
		/// <param name="tablename">Name of the new submodel table</param>
		/// <param name="index">Index where to create the submodel</param>
		public PimsTableSubmodel CreateSubmodelTable(string tablename, int index)
		{
			return CreateSubmodelTable(tablename, index, "");
		}

        /// <summary>
		/// Creates a new submodel table in a model
		/// </summary>
		/// <param name="tablename">Name of the new submodel table</param>
		/// <param name="index">Index where to create the submodel</param>
        /// <param name="tabledescription">Description of the new submodel table.</param>
		public PimsTableSubmodel CreateSubmodelTable(string tablename, int index, string tabledescription)
		{
			PimsTableSubmodel tbl = new PimsTableSubmodel(this, tablename, null);
			m_Tables.Add(tbl);
			// Only the submodel list honours the index; the table list always appends.
			m_Submodels.Insert(index, tbl);
			// Check if any SUBMODS table exists and add a row according to that
			PimsTable submodsTbl = GetTable("SUBMODS");
			if (submodsTbl == null)
			{
				submodsTbl = new PimsTableSUBMODS(this, null);
				Tables.Add(submodsTbl);
			}

            if (tabledescription != "")
            {
                submodsTbl.AddRow(tablename, tabledescription);
            }
            else
            {
                submodsTbl.AddRow(tablename);
            }
			return tbl;
		}

		/// <summary>
		/// Coefficient entry with range checks. A warning is raised if the value is nonzero and
		/// below WSMALL in either this model's or the main model's settings, or above WLARGE in
		/// either. The value is zeroed only when it is below SMALL in both.
		/// </summary>
		public Belnelia.SupplyChain.PIMS.ManagedXLP.XLPNonZero NewXLPLinearNonZero(string ename, string vname, double coeff)
		{

            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPNonZero newNonZero = null;
			PimsMessage message;
			//If the linear coefficient is nonzero and below WSMALL a warning is generated,
			//otherwise if it is above WLARGE another warning is generated.
			//Coefficients below SMALL are set to zero.
			//Can happen with small inventories, and indicates possible unit problems.
			if ((coeff != 0) && ((Math.Abs(coeff) < Settings.WSMALL) || 
                                 (Math.Abs(coeff) < MainModel.Settings.WSMALL)))
			{
				message = new PimsMessage("IDS_W916_1", new string[0], ename, vname,
					new string[] { ename, vname,coeff.ToString("G4") });
                PimsSession.Singleton.PimsMessages.Add(message);
			} //if
			else if ((Math.Abs(coeff) > Settings.WLARGE) || 
                     (Math.Abs(coeff) > MainModel.Settings.WLARGE))
			{
				message = new PimsMessage("IDS_W916_2", new string[0], ename, vname,
					new string[] { ename, vname,coeff.ToString("G4") });
                PimsSession.Singleton.PimsMessages.Add(message);
			} //else
            // Zeroing happens after the warning, so a value can be both reported and dropped.
            if ((Math.Abs(coeff) < Settings.SMALL) && 
                (Math.Abs(coeff) < MainModel.Settings.SMALL)) 
            {
                coeff = 0;
            }
			newNonZero = pXLP.NewXLPLinearNonZero(ename, vname, coeff);
			return newNonZero;
		}

		public Belnelia.SupplyChain.PIMS.ManagedXLP.XLPNonZero NewXLPLinearNonZero(Belnelia.SupplyChain.PIMS.ManagedXLP.XLPEquation pEqn, Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pVar, double coeff)
		{
			PimsMessage message;
			//If the linear coefficient is nonzero and below WSMALL a warning is generated,
			//otherwise if it is above WLARGE another warning is generated.
			//Coefficients below SMALL are set to zero.
			//Can happen with small inventories, and indicates possible unit problems.
			if ((coeff != 0) && ((Math.Abs(coeff) < Settings.WSMALL) || 
                                 (Math.Abs(coeff) < MainModel.Settings.WSMALL)))
			{
				message = new PimsMessage("IDS_W916_1", new string[0], pEqn.Name, pVar.Name,
					new string[] { pEqn.Name, pVar.Name,coeff.ToString("G4") });
                PimsSession.Singleton.PimsMessages.Add(message);
			} //if
			else if ((Math.Abs(coeff) > Settings.WLARGE) || 
                     (Math.Abs(coeff) > MainModel.Settings.WLARGE))
			{
				message = new PimsMessage("IDS_W916_2", new string[0], pEqn.Name, pVar.Name,
					new string[] { pEqn.Name, pVar.Name,coeff.ToString("G4") });
                PimsSession.Singleton.PimsMessages.Add(message);
			} //else
            if ((Math.Abs(coeff) < Settings.SMALL) && 
                (Math.Abs(coeff) < MainModel.Settings.SMALL)) 
            {
                coeff = 0;
            }
			pXLP.SetLinearNonZeroEntry(pEqn, pVar, coeff);
			// This overload sets the entry in place and always returns null.
			return null;
		}

        /// <summary>
        /// Wrapper function for XLP's AddBilinearTerm.
        /// </summary>
        public void AddBilinearTerm(Belnelia.SupplyChain.PIMS.ManagedXLP.XLPEquation pEqn,
            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pVar, 
            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pVar2, double coeff)
        {
            // Values below SMALL in both this model's and the main model's settings are entered as
            // zero.
            if ((Math.Abs(coeff) < Settings.SMALL) &&
                (Math.Abs(coeff) < MainModel.Settings.SMALL))
            {
                coeff = 0;
            }

            pXLP.AddBilinearTerm(pEqn, pVar, pVar2, coeff);

            //NOTE: properly account for inherited models.
            if (!MainModel.TempboundVars.Contains(pVar))
            {
                MainModel.TempboundVars.Add(pVar);
                if (MainModel.UseTempBounds)
                {
                    pVar.LowerTempBnd = MainModel.SmallestNzPCC;
                }
            }
        }

        /// <summary>
        /// Wrapper function for XLP's AddTrilinearTerm.
        /// </summary>
        public void AddTrilinearTerm(Belnelia.SupplyChain.PIMS.ManagedXLP.XLPEquation pEqn,
            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pVar, 
            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pVar2, 
            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pVar3, double coeff)
        {
            if ((Math.Abs(coeff) < Settings.SMALL) &&
                (Math.Abs(coeff) < MainModel.Settings.SMALL))
            {
                coeff = 0;
            }

            pXLP.AddTrilinearTerm(pEqn, pVar, pVar2, pVar3, coeff);

            //NOTE: properly account for inherited models.
            if (!MainModel.TempboundVars.Contains(pVar))
            {
                MainModel.TempboundVars.Add(pVar);
                if (MainModel.UseTempBounds)
                {
                    pVar.LowerTempBnd = MainModel.SmallestNzPCC;
                }
            }
        }

        /// <summary>
        /// Gets the base case number of <paramref name="pCase"/>.
        /// </summary>
        /// <param name="pCase">The case whose base case number is wanted.</param>
        public Int32 GetParentCaseNumber(PimsCase pCase)
        {
            Int32 parentCase = 0;
            if (pCase.Generate) return pCase.CaseNumber;
            if (pCase.Modifies > 0)
            {
                while (pCase.Modifies > 0)
                {
                    PimsCase tempCase = Tags.Cases(pCase.Modifies);
                    if (tempCase.Generate)
                    {
                        parentCase = tempCase.CaseNumber;
                        break;
                    }
                    pCase = tempCase;
                }
            }

            return parentCase;
        }

		/// <summary>
		/// Non default Setting granted to the model.
        /// When model is loaded from DDR and NDR, it is possible to have model with 
        /// non default setting for xls and non default setting for XLP.
        /// For solution request, Model non default setting is required to take a 
        /// worst case evaluation whether to send a new model to OGCLib or to 
        /// update the variable/constraint in  the existing model.
        /// </summary>
        public System.Data.DataTable NonDefaultSetting
        {
            get
            {
                // Loaded lazily on first access and cached afterwards.
                if (m_modelNonDefSetting == null)
                {
                    LoadNonDefaultSetting();
                }
                return m_modelNonDefSetting;
            }
        }

        /// <summary>
        /// Return true meaning that the model passes the Go By ability Check.
        /// </summary>
        public bool IsGoAble
        {
            get { return bIsGoable; }
            set { bIsGoable = value; }
        }

		/// <summary>
		/// Converts dated RECEIVE rows into one BUY row per material and period, with prorated
		/// amounts, amount-weighted average costs, crude tank fraction bounds and, when present,
		/// CRDMIX rows.
		/// </summary>
		public void AppendBuy(Belnelia.SupplyChain.PIMS.PimsModelData.Delegates.NotifyMessageDelegate NotifyMessage)
		{
			int i, j;
			string s, err_str;
			double Hours, amt, cost, time, dt, Ttemp, frac;
			DateTime ts, te, startdt, enddt, tps, tpe;
			TimeSpan ddt;
			PimsTableRow row;
			PimsTableColumn tcol;
			
			// #1 read receive table into temporary list.
			List<PimsRawReceive> ReceiveList = new List<PimsRawReceive>();
			ReadReceive(ref ReceiveList, NotifyMessage);
			
			// if no elements in receive table then return.
			if (ReceiveList.Count == 0)
			{
				return;
			}

			// #2 create temporary buy categories to build buy technology - structure, etc.
			// #2 read header info to build arguments for receive matrix arguments from table.

			// #2.1 find enddt/maxT. 
			Hours = 0;
			for (i = 0; i < Tags.PeriodTagList.Count; i++)
			{
				Hours += Tags.PeriodTagList[i].Length;
			}
			Hours *= Settings.PeriodTime;
			startdt = Settings.STARTDT;
			enddt = startdt.AddDays(Hours);
			List<string> CrudeCols = new List<string>();
			List<string> CrudeMixCols = new List<string>();

            foreach (PimsRawReceive receive in ReceiveList)
            {
                foreach (KeyValuePair<string, Double> kvp in receive.CrudeCols)
                {
                    if (!CrudeCols.Contains(kvp.Key))
                        CrudeCols.Add(kvp.Key);
                }
                foreach (KeyValuePair<string, Double> kvp in receive.CrudeMixCols)
                {
                    if (!CrudeMixCols.Contains(kvp.Key))
                        CrudeMixCols.Add(kvp.Key);
                }

            }

			
			// #2.6 count the crude columns.
			int ncols = CrudeCols.Count;

			// ListT<RECEIVE>.
			PimsReceiveBuyList buylist = new PimsReceiveBuyList();
			foreach (PimsRawReceive receive in ReceiveList)
			{
				amt = receive.Amount;
				s = receive.Name;
				frac = receive.Rate;
				// Scales the rate to a per-day amount, so time is the delivery duration in days.
				// Example: Rate 50 and PeriodTime 1 give 1200 per day, so an Amount of 2400 runs
				// for 2 days.
				frac *= 24*Settings.PeriodTime;
				time = amt / frac;
				ts = receive.Date;
				te = ts.AddDays(time);
				// Receipts that end before the horizon starts or begin after it ends are dropped
				// and never create a buy entry.
				if (te < startdt)
				{
					continue;
				}
				if (ts > enddt)
				{
					continue;
				}
				// #2.3.6 get buy entry or build one.
				PimsReceiveBuy buyentry = buylist.Find(s);
				if (buyentry == null) // not found.
				{
					buyentry = new PimsReceiveBuy(s);
					buylist.Add(buyentry);
					// Every period gets a zero amount, and an unset cost and fraction bounds of
					// 1E30, so every buy entry later writes one row per period even when nothing
					// arrives in it.
					foreach (PimsPeriod Period in Tags.PeriodTagList)
					{
                        buyentry.Fix.Add(Period.PeriodName,0);
                        buyentry.Cost.Add(Period.PeriodName, 1E30);
                        PimsCrudeFraction cfrac = new PimsCrudeFraction(Period.PeriodName);
						for (int k = 0; k < ncols; k++)
						{
							cfrac.Max.Add(CrudeCols[k], 1E30);
							cfrac.Min.Add(CrudeCols[k], 1E30);
						}
						buyentry.CrudeFractions.Add(Period.PeriodName, cfrac);
					}
				}
				j = 0;			
				tpe = DateTime.MinValue;
				foreach (PimsPeriod Period in Tags.PeriodTagList)
				{
					// Period starts are chained from STARTDT by adding each period's Length in
					// days, so the order of PeriodTagList defines the calendar.
					if (j == 0)
					{
						tps = startdt;
					}
					else
					{
						tps = tpe;
					}
					j++;
					
					dt = Period.Length;
					tpe = tps.AddDays(dt);
					if (te < tps)  continue;

					if (ts > tpe) continue;

					// Overlap of the delivery window with this period: the full duration is
					// clipped at the period start and at the period end.
					ddt = te - ts;

					if (ts < tps) ddt -= tps - ts;

					if (te > tpe) ddt -= te - tpe;

					// Rebuilds the overlap in fractional days from its components; sub-second
					// parts are dropped.
					Ttemp = ddt.Days + ((ddt.Hours + (ddt.Minutes+ddt.Seconds/60.0)/60.0)/24.0);
					// Overlap amount spread over the period length. Example: 0.5 day at 1200 per
					// day in a 7-day period gives 600 / 7 ≈ 85.7.
					time = ((Ttemp) * frac) / dt;

					buyentry.Fix[Period.PeriodName] += time;
					if (CRDALLOC != null)
					{
						PimsTableColumn col = CRDALLOC.Columns[receive.CrudeMode];
						foreach (KeyValuePair<string, double> kvp in receive.CrudeCols)
						{
							if (kvp.Value != 1E30)
							{
								if (col != null)
								{
									if (col[kvp.Key] == 1E30)
									{
										err_str = "*** WARNING. RECEIVE material" + s + 
											" for Tank " + kvp.Key + " not designated for primary crude unit " +
											receive.CrudeMode + " service in CRDALLOC";
										NotifyMessage(1,err_str);
									}
								}
								// A minimum fraction is only accumulated when the receipt goes to
								// a single tank. With several tanks the split is free, so only the
								// maximum is raised.
								if (receive.CrudeCols.Count == 1)
								{
									// 1E30 marks an unset bound, so it is reset to zero before the
									// first addition.
									if (buyentry.CrudeFractions[Period.PeriodName].Min[kvp.Key] == 1E30)
									{
										buyentry.CrudeFractions[Period.PeriodName].Min[kvp.Key] = 0;
									}
									// The tank's share of the receipt (value / amount) is weighted
									// by this period's prorated amount.
									buyentry.CrudeFractions[Period.PeriodName].Min[kvp.Key] += kvp.Value / amt * time;
								}
								if (buyentry.CrudeFractions[Period.PeriodName].Max[kvp.Key] == 1E30)
								{
									buyentry.CrudeFractions[Period.PeriodName].Max[kvp.Key] = 0;
								}
								buyentry.CrudeFractions[Period.PeriodName].Max[kvp.Key] += kvp.Value / amt * time;
							}
						}
					}
				}
			}
			
			// #4 build cost column...average.
			// #4.1 get cost.
			PimsCrudeMixList pcmlist = new PimsCrudeMixList();

			// This second pass needs the period totals in Fix from the first pass to be complete,
			// because each cost is weighted by this receipt's share of the period total.
			foreach (PimsRawReceive receive in ReceiveList)
			{
				// Receipts without a cost add no weight to the average, so the weights of the
				// remaining receipts can sum to less than 1.
				if (receive.Cost == 1E30) continue;
				cost = receive.Cost;
				amt = receive.Amount;
				s = receive.Name;
				frac = receive.Rate;
				frac *= 24*Settings.PeriodTime;
				time = amt / frac;
				ts = receive.Date;
				te = ts.AddDays(time);
				if (te < startdt)
				{
					continue;
				}
				if (ts > enddt)
				{
					continue;
				}
				// #4.2 get buy entry or quit.
				PimsReceiveBuy buyentry = buylist.Find(s);
				if (buyentry != null) // found.
				{
					j = 0;
					tpe = DateTime.MinValue;
					foreach (PimsPeriod Period in Tags.PeriodTagList)
					{
						if (j == 0)
						{
							tps = startdt;
						}
						else
						{
							tps = tpe;
						}
						j++;
						
						dt = Period.Length;
						tpe = tps.AddDays(dt);
						if (te < tps)  continue;

						if (ts > tpe) continue;

						ddt = te - ts;

						if (ts < tps) ddt -= tps - ts;

						if (te > tpe) ddt -= te - tpe;

						Ttemp = ddt.Days + ((ddt.Hours + (ddt.Minutes+ddt.Seconds/60.0)/60.0)/24.0);
						time = ((Ttemp) * frac) / dt;
						// Periods with no prorated amount are skipped. This also avoids dividing
						// by zero.
						if (buyentry.Fix[Period.PeriodName] == 1E30) continue;

						if (buyentry.Fix[Period.PeriodName] <= 0 ) continue;
						
						if (buyentry.Cost[Period.PeriodName] == 1E30)
						{
							// Weighted average cost. Example: receipts contributing 60 and 40 to a
							// period total of 100, at costs 50 and 60, give 0.6·50 + 0.4·60 = 54.
							buyentry.Cost[Period.PeriodName] = cost * (time / buyentry.Fix[Period.PeriodName]);
						} 
						else 
						{
							buyentry.Cost[Period.PeriodName] += (cost * (time / buyentry.Fix[Period.PeriodName]));
						}
					}

					// #4.3 collect crude mix percentages for the CRDMIX table.
					if (receive.CrudeMix) // see any crudemix entries?
					{
						PimsCrudeMix cm = pcmlist.Find(s);
						if (cm == null)
						{
							cm = new PimsCrudeMix(s);
							pcmlist.Add(cm);
						}

						foreach (KeyValuePair<string, double> item in receive.CrudeMixCols)
						{
							if (item.Value != 1E30)
							{
							    Double newAmt = item.Value;
								// Percentages outside 0..100 are ignored rather than reported.
								if (newAmt < 0 || newAmt > 100)
									continue;
								if (!cm.CrudeMixFractions.ContainsKey(item.Key))
								{
								    cm.CrudeMixFractions.Add(item.Key, newAmt);
								}
								else if(cm.CrudeMixFractions[item.Key] != newAmt)
								{
									string msg = "Crude mix for row " + s + " column %" + item.Key +
										" has conflicting values of " + cm.CrudeMixFractions[item.Key] + " and " + newAmt + ". " + 
										"Crude mix percentages must be consistent for each usage of the crude mix.";
									NotifyMessage(2, msg);
									return;
								}
							}
						}
					}
				}
			}


			//Check list for content.
			if (buylist.Count == 0)
			{
				err_str = "None of the entries in table RECEIVE" +
					" have dates within the range of the specified Start Date.";
				NotifyMessage(1,err_str);
			}

			// #5 update BUY table now.
			PimsTable buytab = BUY;
			Dictionary<string, PimsTableColumn> buytabcolref = new Dictionary<string, PimsTableColumn>();
			PimsTableColumn newcol;
			// Cost and amount columns are reused if they already exist. The per-tank columns are
			// always added.
			PimsTableColumn newcostcol = buytab.Columns[Keys[7]];
			if (newcostcol == null) newcostcol = buytab.AddColumn(Keys[7]);
			buytabcolref.Add(newcostcol.Name, newcostcol);
			PimsTableColumn newammcol = buytab.Columns[Keys[11]];
			if (newammcol == null) newammcol = buytab.AddColumn(Keys[11]);
			buytabcolref.Add(newammcol.Name, newammcol);
			
			for (i = 0; i < CrudeCols.Count; i++)
			{
				err_str = Keys[23];
				if (Settings.ExtendedTags) err_str += ":";
				err_str += CrudeCols[i];
				newcol = buytab.AddColumn(err_str);
				buytabcolref.Add(newcol.Name, newcol);
			}
			
			for (i = 0; i < CrudeCols.Count; i++)
			{
				err_str = Keys[22];
				if (Settings.ExtendedTags) err_str += ":";
				err_str += CrudeCols[i];
				newcol = buytab.AddColumn(err_str);
				buytabcolref.Add(newcol.Name, newcol);
			}
			
			foreach (PimsReceiveBuy buyentry in buylist)
			{
                foreach (KeyValuePair<string, Double> kvp in buyentry.Fix)
                {
                    err_str = buyentry.Name;
                    if (Settings.ExtendedTags) err_str += ":";
                    err_str += kvp.Key;

                    // The row name is the material name followed by the period name, with a colon
                    // between them when extended tags are on.
                    row = buytab.AddRow(err_str);
                    row[newammcol] = kvp.Value;
                    if (buyentry.Cost[kvp.Key] != 1E30)
                    {
                        row[newcostcol] = buyentry.Cost[kvp.Key];
                    }
                    PimsCrudeFraction cfrac = buyentry.CrudeFractions[kvp.Key];
                    foreach (KeyValuePair<string, Double> fkvp in cfrac.Min)
                    {
                        // Unset (1E30) bounds are left blank in the table rather than written.
                        if (fkvp.Value != 1E30)
                        {
                            err_str = Keys[23];
                            if (Settings.ExtendedTags) err_str += ":";
                            err_str += fkvp.Key;
                            tcol = buytabcolref[err_str];
                            if (tcol != null)
                            {
                                row[tcol] = fkvp.Value;
                            }
                        }
                    }
                    foreach (KeyValuePair<string, Double> fkvp in cfrac.Max)
                    {
                        if (fkvp.Value != 1E30)
                        {
                            err_str = Keys[22];
                            if (Settings.ExtendedTags) err_str += ":";
                            err_str += fkvp.Key;
                            tcol = buytabcolref[err_str];
                            if (tcol != null)
                            {
                                row[tcol] = fkvp.Value;
                            }
                        }
                    }
                }
			}	

			//--------------------------------------------------------------------
			// copy crude mixes to CRUDEMIX table if any were found.
			if (CrudeMixCols.Count == 0 || pcmlist.Count == 0)
			{
				return;
			}

			PimsTable ctab = CRDMIX;
			if (ctab == null)
			{
				ctab = new PimsTableCustom(this, "CRDMIX");
                Tables.Add(ctab);
			}
			// The dictionary is reused to map CRDMIX column names to columns.
			buytabcolref.Clear();

			for (i = 0; i < CrudeMixCols.Count; i++)
			{
				s = CrudeMixCols[i];
				newcol = ctab.AddColumn(s);
				buytabcolref.Add(newcol.Name, newcol);
			}

			foreach (PimsCrudeMix cm in pcmlist)
			{
				if (cm.CrudeMixFractions.Count == 0)
					continue;

				row = ctab.AddRow(cm.Name);
				for (i = 0; i < CrudeMixCols.Count; i++)
				{
					if (cm.CrudeMixFractions.ContainsKey(CrudeMixCols[i]) && cm.CrudeMixFractions[CrudeMixCols[i]] != 1E30)
					{
						tcol = buytabcolref[CrudeMixCols[i]];
						if (tcol != null)
						{
							row[tcol] = cm.CrudeMixFractions[CrudeMixCols[i]];
						}
					}
				}
			}
		}

		/// <summary>
		/// Converts dated SHIP rows into one SELL row per product and period, with prorated
		/// amounts, amount-weighted average prices and a time column. No crude fraction bounds are
		/// built for sales.
		/// </summary>
		public void AppendSell(Belnelia.SupplyChain.PIMS.PimsModelData.Delegates.NotifyMessageDelegate NotifyMessage)
		{
			int i, j;
			string s, err_str;
			double Hours, amt, time, price, dt, Ttemp, frac;
			DateTime ts, te, startdt, enddt, tps, tpe;
			TimeSpan ddt;
			PimsTableRow row;
			
			// #1 read ship table into temporary list.
			List<PimsRawShip> ShipList = new List<PimsRawShip>();
			ReadShip(ref ShipList, NotifyMessage);
			
			// if no elements in shipt table then return.
			if (ShipList.Count == 0)
			{
				return;
			}

            // Following the same method as AppendBuy() for calcuating the sum of
            // periods during which the sell component is available for use. 
            // This information will then be used to pass specifications before and after
            // sell horizon.

			// #2 create temporary sell categories to build sell technology - structure, etc.
            // #2 read header info to build arguments for ship matrix arguments from table.
            Hours = 0;
            for (i = 0; i < Tags.PeriodTagList.Count; i++)
            {
                Hours += Tags.PeriodTagList[i].Length;
            }
            Hours *= Settings.PeriodTime;
            startdt = Settings.STARTDT;
            enddt = startdt.AddDays(Hours);

            // ListT<SHIP>.
            PimsReceiveBuyList shelllist = new PimsReceiveBuyList();
            foreach (PimsRawShip ship in ShipList)
            {
                amt = ship.Amount;
                s = ship.Name;
                price = ship.Price;
                frac = ship.Rate;
                frac *= 24 * Settings.PeriodTime;
                time = amt / frac;
                ts = ship.Date;
                te = ts.AddDays(time);
                if (te < startdt)
                {
                    continue;
                }
                if (ts > enddt)
                {
                    continue;
                }

                // #2.3.6 get buy entry or build one.
                PimsReceiveBuy shellentry = shelllist.Find(s);
                if (shellentry == null) // not found.
                {
                    shellentry = new PimsReceiveBuy(s);
                    shelllist.Add(shellentry);
                    foreach (PimsPeriod Period in Tags.PeriodTagList)
                    {
                        shellentry.Fix.Add(Period.PeriodName, 0);
                        // Time accumulates the days of overlap with each period. It is used only
                        // to decide whether the time column gets a value.
                        shellentry.Time.Add(Period.PeriodName, 0);
                        shellentry.Cost.Add(Period.PeriodName, 1E30);
                        PimsCrudeFraction cfrac = new PimsCrudeFraction(Period.PeriodName);
                        shellentry.CrudeFractions.Add(Period.PeriodName, cfrac);
                    }
                }

                j = 0;
                tpe = DateTime.MinValue;
                foreach (PimsPeriod Period in Tags.PeriodTagList)
                {
                    if (j == 0)
                    {
                        tps = startdt;
                    }
                    else
                    {
                        tps = tpe;
                    }
                    j++;

                    dt = Period.Length;
                    tpe = tps.AddDays(dt);
                    if (te < tps) continue;

                    if (ts > tpe) continue;

                    ddt = te - ts;

                    if (ts < tps) ddt -= tps - ts;

                    if (te > tpe) ddt -= te - tpe;

                    Ttemp = ddt.Days + ((ddt.Hours + (ddt.Minutes + ddt.Seconds / 60.0) / 60.0) / 24.0);
                    time = ((Ttemp) * frac) / dt;

                    shellentry.Fix[Period.PeriodName] += time;
                    // Fix holds the prorated amount, while Time holds raw overlap days.
                    shellentry.Time[Period.PeriodName] += Ttemp;
                }
            }

			// #3 build cost column...average.
			// #3.1 get cost.
			foreach (PimsRawShip ship in ShipList)
			{
				price = ship.Price;
				amt = ship.Amount;
				s = ship.Name;
				frac = ship.Rate;
				frac *= 24*Settings.PeriodTime;
				time = amt / frac;			
				ts = ship.Date;
				te = ts.AddDays(time);
				if (te < startdt)
				{
					continue;
				}
				if (ts > enddt)
				{
					continue;
				}
				// #3.2 get buy entry or quit.
				PimsReceiveBuy shellentry = shelllist.Find(s);
				if (shellentry != null) // found.
				{	
					j = 0;
					tpe = DateTime.MinValue;
					foreach (PimsPeriod Period in Tags.PeriodTagList)
					{
						if (j == 0)
						{
							tps = startdt;
						}
						else
						{
							tps = tpe;
						}
						j++;
						
						dt = Period.Length;
						tpe = tps.AddDays(dt);
						if (te < tps)  continue;

						if (ts > tpe) continue;

						ddt = te - ts;

						if (ts < tps) ddt -= tps - ts;

						if (te > tpe) ddt -= te - tpe;

						Ttemp = ddt.Days + ((ddt.Hours + (ddt.Minutes+ddt.Seconds/60.0)/60.0)/24.0);
						time = ((Ttemp) * frac) / dt;		
						if (shellentry.Fix[Period.PeriodName] == 1E30) continue;
						
						// Shipments without a price are skipped per period, so they add no weight
						// to the average.
						if (price == 1E30) continue;
						
						if (shellentry.Fix[Period.PeriodName] <= 0 ) continue;
						
						if (shellentry.Cost[Period.PeriodName] == 1E30)
						{
							// Same weighting as for BUY costs: each shipment contributes in
							// proportion to its share of the period's prorated amount.
							shellentry.Cost[Period.PeriodName] = price * (time /  shellentry.Fix[Period.PeriodName]);
						} 
						else 
						{
							shellentry.Cost[Period.PeriodName] += (price * (time / shellentry.Fix[Period.PeriodName])); 
						}
					}
				}
			}

			// #4 build SELL table now.
			// No functionality implmented that allows for the sell of crude fractions.
            // Only column that reads available period and enforces sell horizon is "tb".

			//Check list for content.
			if (shelllist.Count == 0)
			{
				err_str = "None of the entries in table SHIP" +
					" have dates within the range of the specified Start Date.";
				NotifyMessage(1,err_str);
			}
			
			// #4 update SELL table now.
			PimsTable selltab = SELL;

            Dictionary<string, PimsTableColumn> selltabcolref = new Dictionary<string, PimsTableColumn>();
            PimsTableColumn newtimecol;
			PimsTableColumn newcostcol = selltab.Columns[Keys[29]];
			if (newcostcol == null) newcostcol = selltab.AddColumn(Keys[29]);
			selltabcolref.Add(newcostcol.Name, newcostcol);
			PimsTableColumn newammcol = selltab.Columns[Keys[11]];
			if (newammcol == null) newammcol = selltab.AddColumn(Keys[11]);
			selltabcolref.Add(newammcol.Name, newammcol);
            newtimecol = selltab.Columns[Keys[150]];
            if (newtimecol == null) newtimecol = selltab.AddColumn(Keys[150]);
            selltabcolref.Add(newtimecol.Name, newtimecol); 

			foreach (PimsReceiveBuy shellentry in shelllist)
			{
			    foreach(KeyValuePair<string, Double> kvp in shellentry.Fix)
			    {
			        err_str =  shellentry.Name;
				    if (Settings.ExtendedTags) err_str += ":";
				    err_str += kvp.Key;

				    row = selltab.AddRow(err_str);
				    row[newammcol] = kvp.Value;
				    if (shellentry.Cost[kvp.Key] != 1E30)
				    {
					    row[newcostcol] = shellentry.Cost[kvp.Key];
				    }

                    // Periods the product overlaps get the prorated amount divided by 24. Periods
                    // outside the shipment window get an explicit 0.
                    if (shellentry.Time[kvp.Key] > 0)
                    {
                        time = kvp.Value / 24;
                        if (time > 0) row[newtimecol] = time;
                    }
                    else
                    {
                        row[newtimecol] = 0;
                    }
			    }
			}	
		}

		/// <summary>
		/// Fills ReceiveList from table RECEIVE. If the table is absent or a required column is
		/// missing, the list stays unchanged, so AppendBuy returns early.
		/// </summary>
		public void ReadReceive(ref List<PimsRawReceive> ReceiveList, Belnelia.SupplyChain.PIMS.PimsModelData.Delegates.NotifyMessageDelegate NotifyMessage) 
		{
			string errmsg = "";
			string txtcol = "";
			PimsTableColumn colmat = null;
			PimsTableColumn colcru = null;
			PimsTableColumn coldate = null;
			PimsTableColumn colquantity = null;
			PimsTableColumn colrate = null;
			PimsTableColumn colcost = null;
			PimsTableColumn colcrumix = null;
			PimsTableColumn colcrudemode = null;

			//Locate RECEIVE table
			PimsTable receive_table = GetTable("RECEIVE");
			if (receive_table == null) return;

			//Get required columns to process.
			foreach (PimsTableColumn col in receive_table.Columns.ColumnList)
			{
				// Column names are matched in upper case, so the header case in the table does not
				// matter.
				string s = col.Name.ToUpper();
				if (s == Keys[147])
				{
					colmat = col;
				} 
				else if (s == Keys[146]) 
				{
					colcru = col;
				} 
				else if (s == Keys[148])
				{
					coldate = col;
				}
				else if (s == Keys[149])
				{
					colquantity = col;
				} 
				else if (s == Keys[150])
				{
					colrate = col;
				} 
				else if (s == Keys[7])
				{
					colcost = col;
				}
				else if (s == Keys[151])
				{
					colcrumix = col;
				}
				else if(s == Keys[152])
				{
					colcrudemode = col;
				} 
			}
	
			// #2 now check if we have all the necessary columns
			if (colmat == null || colcru == null || colquantity == null || colrate == null)
			{
				if (colmat == null)
				{
					errmsg = "*** ERROR. Table RECEIVE is missing required column " + Keys[147] + ".";
					NotifyMessage(2,errmsg);
				} 
				if (colcru == null)
				{
					errmsg = "*** ERROR. Table RECEIVE is missing required column " + Keys[146] + ".";
					NotifyMessage(2,errmsg);
				} 
				if (colquantity == null)
				{
					errmsg = "*** ERROR. Table RECEIVE is missing required column " + Keys[149] + ".";
					NotifyMessage(2,errmsg);
				} 
				if (colrate == null)
				{
					errmsg = "*** ERROR. Table RECEIVE is missing required column " + Keys[150] + ".";
					NotifyMessage(2,errmsg);
				} 

				return;
			}
			
			// #1 Use data rows to build receive descriptions
			foreach (object obj in receive_table.Rows)
			{
				PimsTableThNormRow tableRow; 

				if (obj is PimsTableThNormRow)
				{
					tableRow = (PimsTableThNormRow) obj;

					//Get the date
					DateTime date;
					tableRow.GetDateTimeValue(out date);

					PimsRawReceive data = new PimsRawReceive(tableRow.TextValue(Keys[146]), date);
					
					//Get the rate and amount.
					data.Amount = tableRow[colquantity];
					data.Rate = tableRow[colrate];

					// Rows with a blank, zero or negative amount or rate are skipped. This keeps
					// the duration amount / rate finite and positive.
					if (data.Amount == 1E30 || data.Amount <= 0 || data.Rate == 1E30 || data.Rate <= 0)
						continue;

					if (colcost != null)
					{
						data.Cost = tableRow[colcost];
						// When a cost column exists, a row with a blank cost is dropped entirely,
						// not just left without a cost.
						if (data.Cost == 1E30) continue;
					} 
					else 
					{
						data.Cost = 1E30;
					}

					if (colcrumix != null)
					{
						// Any non-blank value in the crude mix column flags the row as carrying
						// mix percentages.
						double holder = tableRow[colcrumix];
						if (holder != 1E30)
						{
							data.CrudeMix = true;
						}
						else
						{
							data.CrudeMix = false;
						}
					}
					else 
					{
						data.CrudeMix = false;
					}

					if (colcrudemode != null)
					{
						data.CrudeMode = tableRow.TextValue(Keys[152]);
					}

				    // A Receive base name with a blank space keeps its full name.
				    //			  Supports PIMS Keyword that may be used as a name prefix.

				    foreach (PimsTableColumn col in receive_table.Columns.ColumnList)
				    {
				        if ((ReferenceEquals(col, colmat)) || (ReferenceEquals(col, colcru)) ||
				            (ReferenceEquals(col, coldate)) || (ReferenceEquals(col, colquantity)) ||
				            (ReferenceEquals(col, colrate)) || (ReferenceEquals(col, colcost)) ||
				            (ReferenceEquals(col, colcrumix)) || (ReferenceEquals(col, colcrudemode)))
				        {
				            continue;
				        }

				        //Find all crude or crudemix columns.
				        txtcol = col.Name;
				        if (txtcol.StartsWith("%"))
				        {
				            txtcol = txtcol.Substring(1);
				            // Only the first column for a given key counts, and blank cells are
				            // not recorded.
				            if (!data.CrudeMixCols.ContainsKey(txtcol))
				            {
				                if (tableRow[col] != 1E30)
				                {
				                    data.CrudeMixCols.Add(txtcol, tableRow[col]);
				                }
				            }
				        }
				        else
				        {
				            if (!data.CrudeCols.ContainsKey(txtcol))
				            {
				                if (tableRow[col] != 1E30)
				                {
				                    data.CrudeCols.Add(txtcol, tableRow[col]);
				                }
				            }
				        }
				    }

					ReceiveList.Add(data);
				}
			}
		}
    }
}
