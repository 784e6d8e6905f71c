/*
 * Turns a planning model's input tables into derived tables and submodels. GenScd runs an SCD
 * model to fill PGUESS entries and add recursion tags. SplitBuy and SplitSell fold
 * period-qualified BUY and SELL rows into per-period MIN, MAX, FIX and COST or PRICE columns on
 * each material's base row. BldCrdtanks builds one submodel per crude tank plus crude-alias rows
 * in a distillation table, and BldDepoolCrdtanks builds one de-pooling submodel per allocation
 * pool. The methods share the model's tables, Tags and periodContext. BldCrdtanks reads CRDRCPT,
 * which SplitBuy replicates from BUY and adds to Tables, so SplitBuy has to run first.
 */
using System.Collections;
using Belnelia.SupplyChain.PIMS.PimsModelData.Delegates;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	public partial class PimsModel : PimsGlobalObject
	{
    //
    // Functions
    //
    public bool GenScd(bool bTestrun, NotifyMessageDelegate NotifyMessage)
    {
      // Calculate PGUESS tags from SCD run

      string[] mandatoryTables = { "MICROCUT", "ATMDISTL", "NCRDCUTS" };
      // haveCntr counts how many of the three tables exist. Zero means SCD is skipped with
      // success; a partial set is an error.
      int haveCntr = 0;
      bool result;
      foreach (string strTable in mandatoryTables)
      {
        if (HaveTable(strTable))
        {
          haveCntr++;
        }
      }
      // With none of the tables present, nothing is changed and the call counts as success.
      if (haveCntr == 0)
      { // skip SCD
        return true;
      }
      if (haveCntr < mandatoryTables.Length)
      {
        // Only the first missing table is reported with IDS_E676, because the method returns as
        // soon as it finds one.
        foreach (string strTable in mandatoryTables)
        {
          if (!HaveTable(strTable))
          {
            PimsMessage msg = new PimsMessage("IDS_E676", new string[0], "", "", strTable);
            PimsSession.Singleton.PimsMessages.Add(msg);
            return false;
          }
        }
      }

      // Each call replaces the stored SCD model; the steps below reach it through SCDModel.
      scdModel = new PimsSCDModel();

      // Create the SCD file
      result = SCDModel.PrepareSCD(this, bTestrun, NotifyMessage);

      // The configure-and-apply branch runs only when PrepareSCD returns false; a true result
      // falls to the else branch and the method returns false.
      if (!result)
      {
        string status;
        // Configure the SCD
        if (SCDModel.Configure(this, bTestrun, out status, NotifyMessage))
        {
          int c2;

          // ProcessConfiguration returns -1 or 1 on failure, each with its own warning text; any
          // other value continues to matrix generation.
          c2 = SCDModel.ProcessConfiguration();
          if (c2 == -1)
          {
            PimsMessage msg = new PimsMessage("IDS_W772", new string[0], "", "", "SPG property is undefined");
            PimsSession.Singleton.PimsMessages.Add(msg);
            return false;
          }
          if (c2 == 1)
          {
            PimsMessage msg = new PimsMessage("IDS_W772", new string[0], "", "", "could not resolve tower feeds");
            PimsSession.Singleton.PimsMessages.Add(msg);
            return false;
          }
          if (!SCDModel.GenerateXLPMatrix())
          {
            PimsMessage msg = new PimsMessage("IDS_W772", new string[0], "", "", "generate XLP matrix failed");
            PimsSession.Singleton.PimsMessages.Add(msg);
            return false;
          }
          double[] osets = new double[SCDModel.OutputQualities.Count];
          // On success osets lines up with OutputQualities by index, so the IndexOf result below
          // selects the SCD value for a key.
          if(SCDModel.RetrieveOutputVariableSetValues(SCDModel.OutputQualitiesSetName, out osets))
          {
            // For every PGUESS row whose material is a cut, each sparse column (a quality) is
            // paired with each of the cut's pool names. The key is built by nameConcat from "Q",
            // the quality and the pool. Only keys present in OutputQualities are used.
            foreach (PimsTableRow prow in PGUESS.Rows)
            {
              PimsMaterial mat = Tags.Materials((string)prow.Material);
              if (mat != null && mat.IsCut)
              {
                foreach (string poolname in mat.CutNames)
                {
                  foreach (PimsTableColumn pcol in prow.SparseColumnEntries)
                  {
                    string escdptkey = nameConcat("Q", pcol.Name, poolname);
                    int ndx = SCDModel.OutputQualities.IndexOf(escdptkey);
                    if (ndx >= 0)
                    {
                      // Only cells holding exactly 999.0 take the SCD value; other values stay.
                      // The recursion's initial value gets the SCD value in either case.
                      if (prow[pcol] == 999.0)
                      {
                        prow[pcol] = osets[ndx];
                      }
                      PimsRecursion probj = Tags.AddRecursion(escdptkey);
                      probj.PoolName= poolname;
                      probj.QualityName =  pcol.Name;
                      probj.Description = string.Format(Strings.QualityForPoolFromSCD,probj.QualityName,probj.PoolName);
                      probj.Initials.Add(osets[ndx]);
                    } 
                  }
                }
              }
            }
          }
          else
          {
            // Failing to read the output values is only a warning; PGUESS is left unchanged and
            // the method still returns true.
            PimsMessage msg = new PimsMessage("IDS_W771", new string[0], "", "");
            PimsSession.Singleton.PimsMessages.Add(msg);
          }
        }
        else
        {
          // A failed Configure reports the status text that Configure returned.
          PimsMessage msg = new PimsMessage("IDS_W772", new string[0], "", "", status);
          PimsSession.Singleton.PimsMessages.Add(msg);
          return false;
        }
      }
      else
      {
        return false;
      }
    

      return true;
		}
		
		
		/// <summary>
		/// Rewrites BUY so each material has one base row with per-period bound columns. It also
		/// normalises CRDTANKS, seeds PGUESS, creates CRDRCPT for tank receipts, and writes
		/// per-tank receipt limits to BOUNDS.
		/// </summary>
		public void SplitBuy()
		{
			double SMALL = this.Settings.SMALL;
			// EP sits just above SMALL, so seeded tank entries are nonzero and above that
			// tolerance. Example: SMALL 1e-05 gives EP 1.001e-05; SMALL 0 falls back to 1e-06.
			double EP = 1.001 * SMALL;
			if(EP==0.0) EP = 1e-06;
			
			PimsTable BUY = this.BUY;
			PimsTable BOUNDS = this.BOUNDS;
			PimsTable CRDTANKS = this.CRDTANKS;
			PimsTable CRDMIX = this.CRDMIX;
			PimsTable PGUESS = this.PGUESS;
			
			PimsMessage msg = null;

			if(HaveTable("CRDTANKS"))
			{
				// Each tank row is normalised to percentages. Zero cells become 1e+30, which the
				// code treats as absent, and the remaining cells are scaled to sum to 100.
				// Example: 30 and 10 become 75 and 25.
				foreach(PimsTableRow prow in CRDTANKS.Rows)
				{
					double SUM = 0.0;
					foreach(PimsTableColumn pcol in CRDTANKS.Columns)
					{
						if(prow[pcol]==0.0)
						{
							prow[pcol] = 1e+30;
						}
						if(prow[pcol]!=1e+30)
						{
							SUM += (double)prow[pcol];
						}
					}
					// A row with no entries is reported with IDS_W125 and left with all cells at
					// 1e+30.
					if(SUM==0.0)
					{
						msg = new PimsMessage("IDS_W125", new string[0], "", "", prow.Name);
						PimsSession.Singleton.PimsMessages.Add(msg);
					}
					else
					{
						foreach(PimsTableColumn pcol in CRDTANKS.Columns)
						{
							if(prow[pcol]!=1e+30)
							{
								prow[pcol] = ((double)prow[pcol]/SUM) * 100.0;
							}
						}
					}
				}
				// PGUESS gets one column per crude and one row per tank, holding the normalised
				// percentages.
				foreach(PimsTableColumn pcol in CRDTANKS.Columns)
				{
					PimsTableColumn pcx = PGUESS.AddColumn(pcol.Name);
					foreach(PimsTableRow prow in CRDTANKS.Rows)
					{
						if(prow[pcol]!=1e+30)
						{
							PimsTableRow probj = PGUESS.AddRow(prow.Name);
							probj[pcx] = prow[pcol];
						}
					}
				}

				// Period-qualified BUY rows with a non-empty MAX.<tank> column tie the material to
				// that tank. The tank row must then hold the material, or every crude in its
				// CRDMIX recipe. Empty cells are seeded with EP so later loops, which skip 1e+30,
				// include them.
				foreach(PimsTableRow prow in BUY.Rows)
				{
					string material = prow.Field[0]; // Tag
					string period = prow.Field[1];   // Qualifier
					if(period!=null && Tags.Periods(period)!=null)
					{
						foreach(PimsTableColumn pcol in BUY.Columns)
						{
							if(prow[pcol]!=1e+30)
							{
								if(pcol.Field[0]=="MAX" && pcol.Field[1] != null)
								{
									string alternate = pcol.Field[1];
									PimsTableRow prow0 = CRDTANKS.Rows[alternate];
									if(prow0 != null)
									{
										PimsTableRow prow1 = null;
										prow1 = CRDMIX.Rows[material];
										if(prow1==null)
										{
											PimsTableColumn pcol3 = CRDTANKS.AddColumn(material);
											if(prow0[pcol3]==1e+30)
											{
												prow0[pcol3] = EP;
											}
										}
										else
										{
											foreach(PimsTableColumn pcol2 in CRDMIX.Columns)
											{
												if(prow1[pcol2] != 1e+30)
												{
													PimsTableColumn pcol3 = CRDTANKS.AddColumn(pcol2.Name);
													if(prow0[pcol3] == 1e+30)
													{
														prow0[pcol3] = EP;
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
			}
			// Duplicate table
			PimsTable CRDRCPT = BUY.ReplicateTable("CRDRCPT");
			// CRDRCPT is replicated from BUY at this point, before the period columns are added
			// and the period rows deleted. It is registered so BldCrdtanks can fetch it by name.
			Tables.Add(CRDRCPT);

			// Each period gets MIN, MAX, FIX and COST columns, each named with nameConcat and the
			// period name.
			foreach(PimsPeriod period in Tags.PeriodTagList)
			{
				string rcdNme = this.nameConcat("MIN",period.Name);
				BUY.AddColumn(rcdNme);
				rcdNme = this.nameConcat("MAX",period.Name);
				BUY.AddColumn(rcdNme);
				rcdNme = this.nameConcat("FIX",period.Name);
				BUY.AddColumn(rcdNme);
				rcdNme = this.nameConcat("COST",period.Name);
				BUY.AddColumn(rcdNme);
			}
			// Collects materials that appear only in period-qualified rows and have no base row.
			// The Contains check keeps each material once.
			ArrayList items = new ArrayList();
			foreach(PimsTableRow prow in BUY.Rows)
			{
				if(prow.Field[1] != null)
				{
					string material = prow.Field[0];
					PimsTableRow prow1 = BUY.Rows[material];
					if(prow1==null)
					{
						if(!items.Contains(material))
						{
							items.Add(material);
						}
					}
				}
			}
			foreach(string material in items)
			{
				// New base rows start with MIN and MAX at 0, so the material is closed except in
				// periods whose FIX values reopen it below.
				PimsTableRow prow1 = BUY.AddRow(material);
				prow1["MIN"] = 0.0;
				prow1["MAX"] = 0.0;
				bool fixbal = Settings.FIXBAL || this.MainModel.Settings.FIXBAL;
				Tags.AddMaterial(material,BUY,fixbal);
			}
			// Re-parsed before the Field, FIX, MIN and MAX lookups below so the rows and columns
			// just added are included.
			BUY.ParseRowColTags();
			// Every period-qualified row is deleted, but only rows with a known period and a FIX
			// value are merged. The base bounds are read with periodContext set: a base FIX
			// replaces MIN and MAX, and a missing MIN becomes 0. The period FIX then shifts both
			// bounds. Example: base MAX 50, no MIN, no FIX, period FIX 20 gives MIN.p 20, MAX.p
			// 70, FIX.p cleared. A period COST overrides the base COST.
			foreach(PimsTableRow prow in BUY.Rows)
			{
				if(prow.Field[1] != null)
				{
					prow.MarkRowForDelete = true;
					string material = prow.Field[0];  // Tag
					PimsPeriod pdx = Tags.Periods(prow.Field[1]);
					if(pdx != null)
					{
						double fixx = prow.FIX;
						if(fixx != 1e+30)
						{
							double cost2 = prow["COST"];
							PimsTableRow prow0 = BUY.Rows[material];
							this.periodContext = pdx;
							double newmin = prow0.MIN;
							if(newmin == 1e+30)
							{
								newmin = 0.0;
							}
							double newmax = prow0.MAX;
							double newfix = prow0.FIX;
							if(newfix != 1e+30)
							{
								newmin = newfix;
								newmax = newfix;
							}
							double newcost = prow0["COST"];
							newmin += fixx;
							if(newmax != 1e+30)
							{
								newmax += fixx;
							}
							newfix = 1e+30;
							if(cost2 != 1e+30)
							{
								newcost = cost2;
							}
							material = nameConcat("MIN", pdx.Name);
							prow0[material] = newmin;
							material = nameConcat("MAX", pdx.Name);
							prow0[material] = newmax;
							material = nameConcat("FIX", pdx.Name);
							prow0[material] = newfix;
							material = nameConcat("COST", pdx.Name);
							prow0[material] = newcost;
						}
					}
				}
			}
			this.periodContext = null;
			BUY.ClearDeletedRows();

			// A base FIX fills each period's MIN and MAX where the column is missing or empty, so
			// values merged above win. Example: FIX 40 leaves MIN.p 20 as is but sets an empty
			// MAX.q to 40. FIX is then cleared on every row.
			foreach(PimsTableRow prow0 in BUY.Rows)
			{
				if(prow0.FIX != 1e+30)
				{
					foreach(PimsPeriod pdx in Tags.PeriodTagList)
					{
						PimsTableColumn pcol1 = BUY.Columns[nameConcat("MIN",pdx.PeriodName)];
						if(pcol1==null)
						{
							pcol1 = BUY.AddColumn(nameConcat("MIN",pdx.PeriodName));
							prow0[pcol1] = prow0["FIX"];
						}
						else if(prow0[pcol1]==1e+30)
						{
							prow0[pcol1] = prow0["FIX"];
						}
						pcol1 = BUY.Columns[nameConcat("MAX", pdx.PeriodName)];
						if(pcol1==null)
						{
							pcol1 = BUY.AddColumn(nameConcat("MAX", pdx.PeriodName));
							prow0[pcol1]=prow0["FIX"];
						}
						else if(prow0[pcol1]==1e+30)
						{
							prow0[pcol1] = prow0["FIX"];
						}
					}
				}
				prow0["FIX"] = 1e+30;
			}
			// MIN and MAX columns qualified by a tank name are removed from BUY; those limits
			// remain in CRDRCPT and go to BOUNDS below.
			foreach(PimsTableColumn pcol in BUY.Columns)
			{
				if(pcol.Field[1] != null)
				{
					if(pcol.Field[0] == "MIN" || pcol.Field[0] == "MAX")
					{
						if(CRDTANKS != null && CRDTANKS.Rows[pcol.Field[1]] != null)
						{
							pcol.MarkColForDelete = true;
						}
					}
				}
			}
			BUY.ClearDeletedColumns();

			// Per-period MIN and MAX columns are added to BOUNDS to receive the receipt limits
			// written at the end.
			foreach(PimsPeriod pdx in Tags.PeriodTagList)
			{
				string rcdNme = nameConcat("MIN",pdx.Name);
				BOUNDS.AddColumn(rcdNme);
				rcdNme = nameConcat("MAX", pdx.Name);
				BOUNDS.AddColumn(rcdNme);
			}

			// CRDRCPT keeps only the MIN and MAX columns qualified by a CRDTANKS row. Unqualified
			// MIN and MAX columns are removed too, because found stays false for them.
			foreach(PimsTableColumn pcol in CRDRCPT.Columns)
			{
				string alternate = pcol.Field[0];
				if(alternate == "MIN" || alternate == "MAX")
				{
					bool found = false;
					if(pcol.Field[1] != null)
					{
						if(CRDTANKS.Rows[pcol.Field[1]] != null)
						{
							found = true;
						}
					}
					if(!found)
					{
						pcol.MarkColForDelete = true;
					}
				}
			}
			CRDRCPT.ClearDeletedColumns();

			// For each period row with a nonzero FIX f, every tank's MIN and MAX are capped at f,
			// with empty cells read as 0. The MAX values are summed. If the sum is below f, the
			// largest MAX is raised by the shortfall and IDS_W762 is issued. Example: f 100 with
			// MAX 30 and 50 sums to 80, so 50 becomes 70.
			PimsTableColumn pcol0 = CRDRCPT.Columns["FIX"];
			foreach(PimsTableRow prow in CRDRCPT.Rows)
			{
				if(prow.Field[1] != null)
				{
					PimsPeriod pdx = Tags.Periods(prow.Field[1]);
					if(pdx != null)
					{
						double fixx = 0.0;
						if(pcol0 != null)
						{
							fixx = prow[pcol0];
						}
						if(fixx != 0.0 && fixx != 1e+30)
						{
							// sum0 starts far below any value, so the first tank compared becomes
							// the candidate even when its MAX is 0.
							double sum0 = -1e+30;
							PimsTableColumn pcx0 = null;
							double max = 0.0;
							foreach(PimsTableColumn pcol in CRDRCPT.Columns)
							{
								if(pcol.Field[0] == "MIN")
								{
									double min = prow[pcol];
									if(min == 1e+30)
									{
										min = 0.0;
									}
									if(min > fixx)
									{
										min = fixx;
										prow[pcol] = min;
									}
									string rcdNme = nameConcat("MAX",pcol.Field[1]);
									PimsTableColumn pcol1 = CRDRCPT.Columns[rcdNme];
									double max2 = 1e+30;
									if(pcol1 != null)
									{
										max2 = prow[pcol1];
									}
									if(max2 == 1e+30)
									{
										max2 = 0.0;
									}
									if(max2>fixx)
									{
										max2 = fixx;
										prow[pcol1] = fixx;
									}
									if(max2 > sum0)
									{
										sum0 = max2;
										pcx0 = pcol1;
									}
									max += max2;
								}
							}
							// we can first try to fix this by scaling up the max values
							if(max < fixx)
							{
								if(pcx0 != null)
								{
									max = prow[pcx0] + fixx - max;
									prow[pcx0] = max;			
									msg = new PimsMessage("IDS_W762", new string[] { "CRDRCPT", "BUY" }, "", "", prow.Name, pcx0.Name, max.ToString("G6"));
									PimsSession.Singleton.PimsMessages.Add(msg);
								}
							}
						}
					}
				}
			}

			// This loop just moves the newly created infinity BUY table upper bounds to the BOUNDS table. 

			foreach(PimsTableRow prow in CRDRCPT.Rows)
			{
				if(prow.Field[1] != null)
				{
					PimsPeriod pdx = Tags.Periods(prow.Field[1]);
					if(pdx != null)
					{
						string alternate = prow.Field[0];
						bool fn = false;
						if(CRDTANKS.Columns[alternate] != null || (CRDMIX != null && CRDMIX.Rows[alternate] != null))
						{
							fn = true;
						}
						if(fn)
						{
							foreach(PimsTableColumn pcol in CRDRCPT.Columns)
							{
								if(pcol.Field[0] != "MAX")
								{
									continue;
								}
								if(prow[pcol] != 1e+30)
								{
									// When the base BUY row exists, the limit becomes that row's
									// period MAX (or its plain MAX) plus the tank MAX minus the
									// period FIX, or 1e+30 if unbounded. Example: MAX.p 70, tank
									// MAX 30, FIX 20 gives 80. Without a base row, the tank MAX is
									// used as is.
									double max = prow[pcol];
									double FIX = prow["FIX"];
									string material =  nameConcat("S" + pcol.Field[1], alternate);
									PimsTableRow prow1 = BOUNDS.AddRow(material);
									string rcdNme = nameConcat(pcol.Field[0], pdx.Name);  //  CRDRCPT.MAX[S1.M1]
									PimsTableColumn pcol1 = BOUNDS.AddColumn(rcdNme);
									PimsTableRow prow0 = BUY.Rows[prow.Field[0]];
									if(prow0 != null)
									{
										double max0 = prow0["MAX"];
										rcdNme = nameConcat("MAX", pdx.Name);
										if(prow0[rcdNme] != 1e+30)
										{
											max0 = prow0[rcdNme];
										}
										if(max0 == 1e+30)
										{
											max = 1e+30;
										}
										else
										{
											max = max0 + max - FIX;
										}
									}
									BOUNDS[material,rcdNme] = max;
								}
							}
						}
					}
				}
			}
			BOUNDS.ParseRowColTags();
		}

		/// <summary>
		/// Applies the same period fold as SplitBuy to SELL, with PRICE in place of COST and no
		/// tank handling. Returns early when SELL has no FIX column or no period-qualified rows.
		/// </summary>
		public void SplitSell()
		{
			PimsTable SELL = this.SELL;

			PimsTableColumn pcol0 = SELL.Columns["FIX"];
			if(pcol0 == null)
			{
				return;
			}
			bool have = false;
			foreach(PimsTableRow prow in SELL.Rows)
			{
				if( prow.Field[1] != null ) have = true;
			}
			if(!have)
			{
				return;
			}
			// When PRICE is missing, price stays 1e+30 in the loop below, so the base row's PRICE
			// carries into each period.
			PimsTableColumn pcol = SELL.Columns["PRICE"];
			foreach(PimsPeriod pdx in Tags.PeriodTagList)
			{
				string rcdNme = nameConcat("MIN", pdx.Name);
				SELL.AddColumn(rcdNme);
				rcdNme = nameConcat("MAX",pdx.Name);
				SELL.AddColumn(rcdNme);
				rcdNme = nameConcat("FIX",pdx.Name);
				SELL.AddColumn(rcdNme);
				rcdNme = nameConcat("PRICE", pdx.Name);
				SELL.AddColumn(rcdNme);
			}
			SELL.ParseRowColTags();

			ArrayList items = new ArrayList();
			foreach(PimsTableRow prow in SELL.Rows)
			{
				if( prow.Field[1] != null )
				{
					string material = prow.Field[0];
					PimsTableRow prow1 = SELL.Rows[material];
					if(prow1==null && !items.Contains(material))
					{
						items.Add(material);
					}
				}
			}
			foreach(string material in items)
			{
				PimsTableRow prow1 = SELL.AddRow(material);
				prow1["MIN"] = 0.0;
				prow1["MAX"] = 0.0;
				Tags.AddMaterial(material, SELL, Settings.FIXBAL || MainModel.Settings.FIXBAL);
			}

			// Same merge as in SplitBuy. Example: base MAX 10, no MIN or FIX, period FIX 5 gives
			// MIN.p 5 and MAX.p 15.
			foreach(PimsTableRow prow in SELL.Rows)
			{
				if( prow.Field[1] != null)
				{
					prow.MarkRowForDelete = true;
					PimsPeriod pdx = Tags.Periods(prow.Field[1]);
					if(pdx != null)
					{
						double fixx = prow[pcol0];
						double price = 1e+30;
						if(fixx != 1e+30)
						{
							if(pcol != null)
							{
								price = prow[pcol];
							}
							string material = prow.Field[0];
							PimsTableRow prow1 = SELL.Rows[material];
							periodContext = pdx;
							double newmin = prow1.MIN;
							if(newmin == 1e+30) newmin = 0.0;
							double newmax = prow1.MAX;
							double newfix = prow1.FIX;
							if(newfix != 1e+30)
							{
								newmin = newfix;
								newmax = newfix;
							}
							double newprice = prow1["PRICE"];
							newmin += fixx;
							if(newmax != 1e+30)
							{
								newmax += fixx;
							}
							newfix = 1e+30;
							if(price != 1e+30)
							{
								newprice = price;
							}
							material = nameConcat("MIN",pdx.Name);
							prow1[material]= newmin;
							material = nameConcat("MAX",pdx.Name);
							prow1[material] = newmax;
							material = nameConcat("FIX", pdx.Name);
							prow1[material] = newfix;
							material = nameConcat("PRICE", pdx.Name);
							prow1[material] = newprice;
						}
					} 
				}
			}
			periodContext = null;
			SELL.ClearDeletedRows();
			SELL.ParseRowColTags();

			// A remaining base FIX fills empty or missing period MIN and MAX columns, then FIX is
			// cleared on every row.
			foreach(PimsTableRow prow0 in SELL.Rows)
			{
				if(prow0.FIX != 1e+30)
				{
					foreach(PimsPeriod pdx in Tags.PeriodTagList)
					{
						PimsTableColumn pcol1 = SELL.Columns[nameConcat("MIN",pdx.PeriodName)];
						if(pcol1==null)
						{
							pcol1 = SELL.AddColumn(nameConcat("MIN",pdx.PeriodName));
							prow0[pcol1] = prow0["FIX"];
						}
						else if(prow0[pcol1]==1e+30)
						{
							prow0[pcol1] = prow0["FIX"];
						}
						pcol1 = SELL.Columns[nameConcat("MAX",pdx.PeriodName)];
						if(pcol1==null)
						{
							pcol1 = SELL.AddColumn(nameConcat("MAX",pdx.PeriodName));
							prow0[pcol1] = prow0["FIX"];
						}
						else if(prow0[pcol1]==1e+30)
						{
							prow0[pcol1] = prow0["FIX"];
						}
					}
				}
				prow0["FIX"] = 1e+30;
			}
		}


		/// <summary>
		/// Builds a submodel per CRDTANKS row and crude-alias rows in the distillation table. It
		/// also fills PGUESS, SCALE and ROWS, and reports rows that do not match across CRDTANKS,
		/// CRDALLOC and PINV.
		/// </summary>
		public void BldCrdtanks()
		{
			if(!HaveTable("CRDTANKS"))
			{
				return;
			}
			PimsTable CRDTANKS = this.CRDTANKS;
			PimsTable CRDALLOC = this.CRDALLOC;
			PimsTable PINV = this.PINV;
			PimsTable CRDRCPT = GetTable("CRDRCPT");
			PimsTable CRDMIX = this.CRDMIX;
			PimsTable PGUESS = this.PGUESS;
			PimsTable SCALE = this.SCALE;
			PimsTable CRDDISTL = this.CRDDISTL;
			PimsTable ROWS = this.ROWS;
			// The distillation table is CRDDISTL unless SCD is enabled, in which case it is
			// ATMDISTL.
			PimsTable CRDDISTR =  CRDDISTL;
			if (Settings.SCD_Enabled) {
				CRDDISTR = GetTable("ATMDISTL"); 
			}
			// Each crude in a CRDMIX recipe received into a tank with a positive MAX gets a column
			// in that tank's row, seeded 0 if empty. 0 is not skipped as 1e+30 is, so the per-tank
			// loops below build a recursion row for that crude.
			foreach(PimsTableRow prow in CRDRCPT.Rows)
			{
				PimsTableRow prow1 = CRDMIX.Rows[prow.Name];
				if(prow1 != null)
				{
					foreach(PimsTableColumn pcol in CRDRCPT.Columns)
					{
						if(pcol.Field[0] != "MAX") continue;
						if(prow[pcol] == 1e+30) continue;
						if(prow[pcol] <= 0.0) continue;
						PimsTableRow prow2 = CRDTANKS.Rows[pcol.Field[1]];
						if(prow2 != null)
						{
							foreach(PimsTableColumn pcol1 in CRDMIX.Columns)
							{
								if(prow1[pcol1] == 1e+30) continue;
								if(prow1[pcol1] <= 0.0) continue;
								PimsTableColumn pcol2 = CRDTANKS.AddColumn(pcol1.Name);
								if(prow2[pcol2] == 1e+30)
								{
									prow2[pcol2] = 0.0;
								}
							}
						}
					}
				}
			}
			// The mismatch checks only report messages; processing continues with whatever rows
			// exist.
			foreach(PimsTableRow prow in CRDTANKS.Rows)
			{
				if(CRDALLOC.Rows[prow.Name] == null)
				{
          PimsMessage msg = new PimsMessage("IDS_E037_3", new string[0], "", "", prow.Name);
          PimsSession.Singleton.PimsMessages.Add(msg);
				}
				if(PINV.Rows[prow.Name] == null)
				{
          PimsMessage msg = new PimsMessage("IDS_E037_1", new string[0], "", "", prow.Name);
          PimsSession.Singleton.PimsMessages.Add(msg);
				}
			}
			foreach(PimsTableRow prow in CRDALLOC.Rows)
			{
				if(CRDTANKS.Rows[prow.Name]==null)
				{
          PimsMessage msg = new PimsMessage("IDS_E037_2", new string[0], "", "", prow.Name);
          PimsSession.Singleton.PimsMessages.Add(msg);
				}
				if(PINV.Rows[prow.Name]==null)
				{
          PimsMessage msg = new PimsMessage("IDS_E037_4", new string[0], "", "", prow.Name);
          PimsSession.Singleton.PimsMessages.Add(msg);
				}
			}
			// crdBasis is one of two key strings, chosen by VolumeBasis, and prefixes every
			// balance row name below.
			string crdBasis = Keys[42];
			if(!Settings.VolumeBasis)
			{
				crdBasis = Keys[45];
			}
			foreach (PimsTableRow trow in CRDTANKS.Rows)
			{
				string crdName = trow.Name;
        string submodelTableName= "S" + crdName;
				if (Settings.ExtendedTags){
          submodelTableName = crdName;
				}
        // The submodel is named "S"+tank, or just the tank name with ExtendedTags, and is created
        // only if not already present.
        PimsTableSubmodel PSUB = this.GetSubmodelTable(submodelTableName);
        if (PSUB == null) // Create table if first instance
        {
          PSUB = this.CreateSubmodelTable(submodelTableName);
          PSUB.Description = string.Format(Strings.CrudeTank, submodelTableName);
          PSUB.SetAttributes();
        }
				foreach(PimsTableColumn pcol in CRDTANKS.Columns)
				{
					if( trow[pcol] != 1e+30 )
					{
						string crudeName = pcol.Name;
						string rowName = nameConcat(crdBasis, crudeName);
						string colName = crudeName;
						string rowLabel = "Crude " + crudeName;
						PSUB.AddColumn(colName);
						PSUB.AddRow(rowName,rowLabel);
						PSUB[rowName, colName] = 1.0;
					}
				}
				// Adds the tank column, a tank balance row and an RBAL row. Each crude gets -1 in
				// both rows and an R row for the crude in this tank, holding -100 on the crude and
				// 999.0 on the tank column. RBAL gets 1.0 on the tank column.
				string colNme = crdName;
				PimsTableColumn pcol1 = PSUB.AddColumn(crdName);
				string rowNme = nameConcat(crdBasis, colNme);
				string rowLbl = "Tank " + colNme;
				PimsTableRow prow1 = PSUB.AddRow(rowNme, rowLbl);
				rowNme = nameConcat("RBAL" ,colNme);
				rowLbl = "Recursion Bal " + colNme;
				PimsTableRow prow2 = PSUB.AddRow(rowNme, rowLbl);
				foreach(PimsTableColumn pcol2 in CRDTANKS.Columns)
				{
					if(trow[pcol2] != 1e+30)
					{
						colNme = pcol2.Name;
						prow1[colNme] = -1.0;
						prow2[colNme] = -1.0;
						rowNme = nameConcat("R",colNme, crdName);
						rowLbl = "Recursion " + colNme + " in " + crdName;
						PimsTableRow prow3 = PSUB.AddRow(rowNme,rowLbl);
						PSUB[rowNme, colNme] = -100.0;
						PSUB[rowNme, crdName] = 999.0;
					}
				}
				PSUB[prow2.Name, crdName] = 1.0;
				// Each crude in the tank also gets a P…AVG2 row with 999.0 in the tank column.
				foreach(PimsTableColumn pcol3 in CRDTANKS.Columns)
				{
					if(trow[pcol3] != 1e+30)
					{
						rowNme = nameConcat("P" , pcol3.Name, "AVG","2");
						rowLbl = "Percent " + pcol3.Name + " in " + crdName;
						PimsTableRow prow4 = PSUB.AddRow(rowNme,rowLbl);
						prow4[pcol1] = 999.0;
					}
				}
				// CRDRCPT rows with a value in MAX.<tank> whose material is a CRDMIX recipe add a
				// column for that recipe. The column holds -1 in the tank and RBAL rows, +1 in its
				// own basis row, and minus each recipe share in the crude's R row. Example: recipe
				// A 60, B 40 gives -60 and -40.
				colNme = nameConcat("MAX",crdName);
				PimsTableColumn pcol4 = CRDRCPT.Columns[colNme];
				if(pcol4 != null && CRDMIX != null)
				{
					foreach(PimsTableRow prow5 in CRDRCPT.Rows)
					{
						if(prow5[pcol4] != 1e+30)
						{
							PimsTableRow prow6 = CRDMIX.Rows[prow5.Field[0]];
							if(prow6 != null)
							{
								colNme = prow6.Name;
								pcol1 = PSUB.AddColumn(colNme);
								PSUB[prow1,pcol1] = -1.0;
								PSUB[prow2, pcol1] = -1.0;
								rowNme = nameConcat(crdBasis, colNme);
								rowLbl = "Crude mix " + colNme;
								PimsTableRow prow7 = PSUB.AddRow(rowNme,rowLbl);
								PSUB[prow7, pcol1] = 1.0;
								foreach(PimsTableColumn pcol6 in CRDMIX.Columns)
								{
									double sum = CRDMIX[prow6, pcol6];
									if(sum != 1e+30)
									{
										rowNme = nameConcat("R" ,pcol6.Name, crdName);
										PSUB[rowNme, pcol1.Name] = -sum;
									}
								}
							}
						}
					}
				}
				// PGUESS receives every tank's non-empty entries, one row per tank and one column
				// per crude.
				foreach(PimsTableRow prow8 in CRDTANKS.Rows)
				{
					foreach(PimsTableColumn pcol7 in CRDTANKS.Columns)
					{
						if(prow8[pcol7] != 1e+30)
						{
							PimsTableRow prow9 = PGUESS.AddRow(prow8.Name);
							PimsTableColumn pcol8 = PGUESS.AddColumn(pcol7.Name);
							prow9[pcol8] = prow8[pcol7];
						}
					}
				}
				// Each crude gets a SCALE row ranging from 0 to 100.
				SCALE.AddColumn("MIN");
				SCALE.AddColumn("MAX");
				foreach(PimsTableColumn pcol9 in CRDTANKS.Columns)
				{
					PimsTableRow prow7 = SCALE.AddRow(pcol9.Name);
					prow7["MIN"] = 0.0;
					prow7["MAX"] = 100.0;
				}
				// Reports each CRDALLOC column that the distillation table lacks. The loop below
				// skips those columns.
				foreach(PimsTableColumn pcolA1 in CRDALLOC.Columns)
				{
					if(CRDDISTR.Columns[pcolA1.Name] == null)
					{
            PimsMessage msg = new PimsMessage("IDS_E631", new string[] { CRDALLOC.TableName }, "", "", pcolA1.Name, CRDDISTR.TableName);
            PimsSession.Singleton.PimsMessages.Add(msg);
					}
				}
				PimsTableColumn pcolA2 = ROWS.AddColumn("FIX");
				foreach(PimsTableColumn distlCol in CRDALLOC.Columns)
				{
					PimsTableColumn pcolA3 = CRDDISTR.Columns[distlCol.Name];
					if(pcolA3 == null) continue;
					// The pool letter is the last character of the allocation column name.
					string matl = distlCol.Name.Substring(distlCol.Name.Length-1, 1);
					PimsTableRow prow11 = CRDALLOC.Rows[trow.Name];
					if(prow11==null) continue;
					double cr = prow11[distlCol];
					if(cr == 1e+30) continue;
					// MaxCrd sums the tank's crude entries, so each crude's share is v/MaxCrd of
					// the tank's allocation cr.
					double MaxCrd = 0.0;
					foreach(PimsTableColumn pcol12 in CRDTANKS.Columns)
					{
						double v = trow[pcol12];
						if(v != 1e+30)
						{
							MaxCrd +=v;
						}
					}
					foreach(PimsTableColumn col13 in CRDTANKS.Columns)
					{
						double v = trow[col13];
						if(v == 1e+30) continue;
						string rowLbl2 = bldCrudeAliases(col13.Name, matl);
						PimsMaterial mat2 = Tags.AddMaterial(rowLbl2, CRDDISTR, Settings.FIXBAL || this.MainModel.Settings.FIXBAL);
						if(mat2 != null)
						{
							mat2.Description = "Crude alias " + rowLbl2;
						}
						// Each alias gets a basis row in ROWS, fixed to 1.0 through the FIX
						// column.
						rowNme = nameConcat(crdBasis, rowLbl2);
						PimsTableRow row = ROWS.AddRow(rowNme);
						row[pcolA2] = 1.0;

						rowLbl = nameConcat("EST", rowLbl2);
						PimsTableRow dstrRow = CRDDISTR.AddRow(rowLbl);
						rowLbl = nameConcat("EST", col13.Name);
						PimsTableRow this_row = CRDDISTR.Rows[rowLbl];
						if(this_row != null)
						{
							PimsMessage msg = new PimsMessage("IDS_W022", new string[0], "", "", CRDDISTR.TableName, col13.Name, rowLbl2);
							PimsSession.Singleton.PimsMessages.Add(msg);
						}
						// EST.<alias> entries are stored negative while being built. An empty cell
						// gets -cr·v/MaxCrd, a negative cell accumulates another share, and a
						// non-negative cell gets IDS_W118. Example: cr 50, v 30, MaxCrd 100 gives
						// -15; a second tank's -10 brings it to -25.
						double v2 = dstrRow[pcolA3];
						if(v2 == 1e+30)
						{
							dstrRow[distlCol.Name] = -cr * v / MaxCrd;
						}
						else if(v2 < 0.0)
						{
							dstrRow[distlCol.Name] = v2 - (cr * v / MaxCrd);
						}
						else
						{
							PimsMessage msg = new PimsMessage("IDS_W118", new string[0], "", "", CRDDISTR.TableName, dstrRow.Name, pcolA3.Name);
							PimsSession.Singleton.PimsMessages.Add(msg);
						}
					}
				}
				PSUB.ParseRowColTags();
			}
			ROWS.ParseRowColTags();
			CRDDISTR.ParseRowColTags();
			PGUESS.ParseRowColTags();
			// After all tanks, negative EST entries are flipped to positive, so -25 becomes 25.
			foreach(PimsTableColumn pcolA3 in CRDDISTR.Columns)
			{
				foreach(PimsTableRow prowA4 in CRDDISTR.Rows)
				{
					if(prowA4.Field[0] != "EST") continue;
					if(prowA4[pcolA3] >= 0.0) continue;
					prowA4[pcolA3] = -prowA4[pcolA3];
				}
			}
		}

    /// <summary>
    /// Builds one de-pooling submodel per allocation pool. Each tank allocated to the pool
    /// contributes a balance, crude alias columns and penalised composition-driver rows.
    /// </summary>
    public void BldDepoolCrdtanks()
    {
      if (!HaveTable("CRDTANKS")) return;

      PimsTable CRDTANKS = this.CRDTANKS;
      PimsTable CRDALLOC = this.CRDALLOC;
      double PENALTY = Settings.VPENALTY;
      string rowNme;
      string rowLbl;
      string colNme;
      string crdBasis = Keys[42];
      if (!Settings.VolumeBasis)
      {
        crdBasis = Keys[45];
      }
      // Keeps the first CRDALLOC column for each distinct last character; later columns ending in
      // the same character are ignored.
      ArrayList crdAlcs = new ArrayList();
      ArrayList crdPools = new ArrayList();
      foreach (PimsTableColumn pcol in CRDALLOC.Columns)
      {
        string crdAlloc = pcol.Name;
        string matl = crdAlloc.Substring(crdAlloc.Length - 1, 1);
        if (!crdPools.Contains(matl))
        {
          crdPools.Add(matl);
          crdAlcs.Add(crdAlloc);
        }
      }
      foreach (string crdAlc in crdAlcs)
      {
        string ppol = crdAlc.Substring(crdAlc.Length - 1, 1);
        PimsTableColumn pcol = CRDALLOC.Columns[crdAlc];
        PimsTableSubmodel PSUB0 = null;
        int crdCntr = 0;
        foreach (PimsTableRow prow in CRDALLOC.Rows)
        {
          if (prow[pcol] == 1e+30) continue;
          // The pool's submodel ("Sdp" or "dp" plus the pool letter) is created on the first tank
          // that has an allocation. It gets a penalty row and a PEN column holding -VPENALTY.
          if (PSUB0 == null)
          {
            string submodelTableName = "Sdp" + ppol;
            if (Settings.ExtendedTags)
            {
              submodelTableName = "dp" + ppol;
            }
            PSUB0 = CreateSubmodelTable(submodelTableName);
            PSUB0.Description = "Crude De-Pooling Table " + submodelTableName;
            PSUB0.SetAttributes();
            rowNme = "Epenrow";
            rowLbl = "Penalty Collector";
            PSUB0.AddRow(rowNme, rowLbl);
            colNme = "PEN";
            PSUB0.AddColumn(colNme);
            PSUB0[rowNme, colNme] = -PENALTY;
          }
          // crdCntr counts allocated tanks in this pool and is incremented before the CRDTANKS
          // check. It selects pName from poolChar and the driver letter below.
          crdCntr++;
          string pName = m_keyTable.poolChar[crdCntr - 1].ToString();
          PimsTableRow prow0 = CRDTANKS.Rows[prow.Name];
          if (prow0 == null) continue;
          string s0 = prow.Name;
          colNme = s0;
          PimsTableColumn pcol0 = PSUB0.AddColumn(colNme);
          rowNme = nameConcat(crdBasis, colNme);
          rowLbl = "Material Balance Tank " + colNme;
          PSUB0.AddRow(rowNme, rowLbl);
          PSUB0[rowNme, colNme] = 1.0;
          string submodelTableName0 = "Sdp" + ppol;
          // The balance row name uses the "Sdp" form minus its first character. It gets -1 on the
          // tank column and +1 on each alias column added below.
          rowNme = nameConcat("E", submodelTableName0.Substring(1, submodelTableName0.Length - 1), colNme);
          rowLbl = "Balance " + colNme;
          PimsTableRow prow1 = PSUB0.AddRow(rowNme, rowLbl);
          prow1[colNme] = -1.0;
          foreach (PimsTableColumn pcol2 in CRDTANKS.Columns)
          {
            if (prow0[pcol2] == 1e+30) continue;
            string matl = bldCrudeAliases(pcol2.Name, ppol);
            rowNme = nameConcat(crdBasis, matl);
            PimsMaterial mat = Tags.Materials(pcol2.Name);
            if (mat != null)
            {
              rowLbl = mat.Description;
            }
            else
            {
              rowLbl = "Crude Stream " + matl;
            }
            PSUB0.AddRow(rowNme, rowLbl);
            // Alias columns take the pool alias with its last character replaced by pName, which
            // separates tanks within one pool.
            colNme = matl.Substring(0, matl.Length - 1) + pName;
            PSUB0.AddColumn(colNme); // different pname
            PSUB0[rowNme, colNme] = -1.0;
            PimsMaterial mat2 = Tags.AddMaterial(matl, PSUB0, Settings.FIXBAL || this.MainModel.Settings.FIXBAL);
            if (mat2 != null)
            {
              mat2.Description = rowLbl;
            }
            prow1[colNme] = 1.0;
          }
          foreach (PimsTableColumn pcol2 in CRDTANKS.Columns)
          {
            if (prow0[pcol2] == 1e+30) continue;

            rowNme = nameConcat("L", pcol2.Name);

            // The driver letter is 'a' offset by crdCntr-1, so the first tank uses 'a' and the
            // second 'b'. Example: pool A, second tank gives suffix "Abb".
            char c0 = 'a';
            int z2 = c0 + crdCntr - 1;
            c0 = (char)z2;

            string lbl2 = ppol + c0.ToString() + c0.ToString();

            rowNme = nameConcat(rowNme, lbl2);
            rowLbl = "Composition driver for " + pcol2.Name;
            PSUB0.AddRow(rowNme, rowLbl);
            string x = bldCrudeAliases(pcol2.Name, ppol);
            PSUB0.AddRow(rowNme, rowLbl);
            colNme = x.Substring(0, x.Length - 1) + pName;
            PSUB0.AddColumn(colNme);
            // Each driver row holds 100 on the alias column, -1 on PEN and -999 on the tank
            // column.
            PSUB0[rowNme, colNme] = 100.0;
            PSUB0[rowNme, "PEN"] = -1.0;
            PSUB0[rowNme, s0] = -999.0;
          }
        }
      }
    }
  }
}
