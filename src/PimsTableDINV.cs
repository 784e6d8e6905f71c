/*
 * Models the DINV inventory table. Each row is split into a material and a depot, and each column
 * into a system key and an optional period. The row materials are registered as inventoried, each
 * row's data is checked per period, and inventory variables, equations and objective terms are
 * written into the model's XLP problem. LoadSystemKeys fills systemColumnKeys, which
 * ParseRowColTags uses to classify columns. Validate and Generate return true at once for a model
 * that is not periodic, and set Model.PeriodContext to each period before reading that period's
 * row values. Generate walks the rows in up to four passes: per-period inventory structure, fixed
 * spread holding costs, last-period opening inventory cost, and group balances.
 */
using System;
using System.Collections;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	/// Class for inventory table
	/// </summary>
	public class PimsTableDINV:PimsTableStandard
	{
		/// <summary>
		/// Public constructor
		/// </summary>
		public PimsTableDINV(PimsModel Model, Array Data):
			base(Model, "DINV", Data)
		{
		}

		/// <summary>
		/// Protected constructor, used in tables replication
		/// </summary>
		protected PimsTableDINV():base()
		{
		}

		/// <summary>
		/// Table replication
		/// </summary>
		/// <param name="replicaName">table name</param>
		/// <returns>replicated DINV table</returns>
		public override PimsTable ReplicateTable(string replicaName)
		{
			// m_Clone is set to an empty PimsTableDINV, made through the protected constructor,
			// before the base replication runs. The result of that base call is returned.
			m_Clone = new PimsTableDINV();
			return base.ReplicateTable(replicaName);
		}

		/// <summary>
		/// Make system keys
		/// </summary>
		public override void LoadSystemKeys()
		{
			// Collects the Model.Keys indices whose key names count as system column names in this
			// table.
			ArrayList systemColumnKeyList = new ArrayList();
			systemColumnKeyList.Add(23);
			systemColumnKeyList.Add(22);
			systemColumnKeyList.Add(79);
			systemColumnKeyList.Add(80);
			systemColumnKeyList.Add(81);
			systemColumnKeyList.Add(82);
			systemColumnKeyList.Add(83);
			systemColumnKeyList.Add(84);
			systemColumnKeyList.Add(86);
			systemColumnKeyList.Add(85);
			systemColumnKeyList.Add(43);
			systemColumnKeyList.Add(46);
			systemColumnKeyList.Add(3);
			systemColumnKeyList.Add(9);
			foreach (int columnKey in systemColumnKeyList)
			{
				// Maps each key name to its index. ParseRowColTags casts that stored index back to
				// int and uses it as the column type code.
				systemColumnKeys.Add(Model.Keys[columnKey],columnKey);
			}
		}


		/// <summary>
		/// Parsing of row/column tags
		/// </summary>
		public override void ParseRowColTags()
		{
			// With extended tags, the branch below reads row.Field[0], row.Field[1] and
			// col.Field[0] without adding them, so those entries must already exist after the base
			// parse.
			base.ParseRowColTags();
			if(Model.Settings.ExtendedTags)
			{
				//Rows
				foreach(PimsTableRow row in Rows)
				{
					// Field[0] is the material and Field[1] is the depot name, which later passes
					// look up through Model.Tags.Depots.
					row.Material.Value = row.Field[0];
					row.User.Value = row.Field[1];
				}
									 

				//Columns
				foreach(PimsTableColumn col in Columns)
				{
					// Only a column whose first field is a system key gets a type code here. Any
					// other column keeps the ColumnTypeCode it already had.
					if(systemColumnKeys.ContainsKey(col.Field[0]))
					{
						col.SystemKey.Value = col.Field[0];
						col.ColumnTypeCode = (int)systemColumnKeys[col.SystemKey.Value];
						// A second field, when present, is the period. For example, fields [key,
						// period] set both values.
						if(col.Field.Count > 1)
							col.Period.Value = col.Field[1];
					}

				}

			}
			else
			{
				// Without extended tags the row name itself is split: the first three characters
				// are the material and the rest is the depot. A name "ABCXYZ" gives "ABC" and
				// "XYZ". A name of three characters or fewer gets no fields, and its Material and
				// User are not set here.
				foreach(PimsTableRow row in Rows)
				{
					if(row.Name.Length > 3)
					{
						row.Field.Add(row.Name.Substring(0,3));
						row.Field.Add(row.Name.Substring(3));
						row.Material.Value = row.Field[0];
						row.User.Value = row.Field[1];
					}
				}
				foreach(PimsTableColumn col in Columns)
				{
					// An exact match makes the whole column name the system key, with no period.
					if(systemColumnKeys.ContainsKey(col.Name))
					{
						col.Field.Add(col.Name);
						col.SystemKey.Value = col.Name;
						col.ColumnTypeCode = (int)systemColumnKeys[col.SystemKey.Value];
					}
					else
					{
						String colName = col.Name;
						// Otherwise the first system key that starts the name, compared
						// case-sensitively under the model's English culture, is taken, and the
						// remainder becomes the period. For example, key "KEY" and name "KEYP1"
						// give period "P1". The loop stops at the first hit, so the enumeration
						// order of Keys decides between overlapping prefixes.
						foreach(String systemKey in systemColumnKeys.Keys)
						{						
							if( colName.StartsWith(systemKey,false,m_ParentModel.englishCulture))
							{
								col.Field.Add(systemKey);
								col.SystemKey.Value = systemKey;
								col.ColumnTypeCode = (int)systemColumnKeys[systemKey];
								col.Period.Value = col.Name.Substring(systemKey.Length);						
								// Field[1] takes the period; writing past the end of Field grows it.
								col.Field[1] = col.Period.Value;
								break;
							}
																	
						}						
					}
					// A column whose type code is still -1 after matching gets its own name as its
					// only field.
					if(col.ColumnTypeCode == -1)
						col.Field.Add(col.Name);
				}
			}
			// Called last, once every row and column has been tagged by whichever branch ran.
			ProcessPeriodicity();
		}
		
		/// <summary>
		/// Add tags from DINV table
		/// </summary>
		protected override void AddGlobalTags()
		{
			// Marks every material of every row as inventoried in the model tags. When the row's
			// depot exists, the material is also added to that depot's tags, but only if the
			// model-level add returned a material.
			foreach(PimsTableRow row in Rows)
			{
				foreach(String material in row.Material)
				{					
					PimsMaterial mm = Model.Tags.AddMaterial(material,this,true);
					if(mm != null)
					{
						mm.TagType = MaterialType.Inventoried;
						PimsDepot dd = Model.Tags.Depots(row.User.Value);
						if(dd != null)
						{
							// mm is reused for the depot's own entry; the model-level entry has
							// already been marked.
							mm = dd.Tags.AddMaterial(material,this,true);
							mm.TagType = MaterialType.Inventoried;
						}
					}
				}
			}

		}
		/// <summary>
		/// Validate the Input data for each row and column
		/// </summary>
		/// <returns></returns>
		public override bool Validate()
		{
			// Returns early when the table is already validated or the model has no periods, so
			// the checks below run only for periodic models.
			if(this.IsValidated())
				return true;
			if(!Model.IsPeriodic)
				return true;
			PimsMessage errMsg;
			// The base result seeds returnCode. Later failures only ever set it to false, and
			// warnings leave it unchanged.
			bool returnCode = base.Validate();
			// With rows present but no depots defined at all, the method reports IDS_E622 and
			// returns false without any per-row checks.
			if(Rows.RowList.Count > 0 && Model.Tags.DepotTagList.Count == 0) 
			{
				errMsg = new PimsMessage("IDS_E622",new string[]{TableName});
				PimsSession.Singleton.PimsMessages.Add(errMsg);
				return false;
			}
			// The column keyed by Model.Keys[80] may be absent. When it is null, the paired cost
			// checks and fills below are skipped.
			PimsTableColumn hcostColumn = this.Columns[Model.Keys[80]];
			foreach(PimsTableRow row in Rows)
			{
				// Rows whose name did not yield both a material and a depot are skipped.
				if(row.Material.Value == null || row.User.Value == null)                               
					continue;
				Model.PeriodContext = null;				
				PimsDepot depot = Model.Tags.Depots(row.User.Value);
				// An unknown depot fails this row but does not stop the other rows from being
				// checked.
				if(depot == null)
				{
					returnCode = false;
					errMsg = new PimsMessage("IDS_E570",new string[]{TableName},row.Name,"",
						new string[]{row.User.Value,row.Name});
					PimsSession.Singleton.PimsMessages.Add(errMsg);
				}
				else
				{
					// The row material may name a single material, a group, or both. When it names
					// neither, IDS_W122_1 is reported and the row is skipped.
					PimsMaterial dinvTag = Model.Tags.Materials(row.Material);
					PimsGroup dinvGroup = Model.Tags.Groups(row.Material);
					if(dinvTag == null && dinvGroup == null)
					{						
						returnCode = false;
						errMsg = new PimsMessage("IDS_W122_1",new string[]{TableName},row.Name,"",new string[]{row.Material});
						PimsSession.Singleton.PimsMessages.Add(errMsg);
						continue;
					}
					// A group-only name is removed from the model's and depot's material lists,
					// undoing what AddGlobalTags registered for this row.
					if(dinvTag == null)
					{
						Model.Tags.RemoveMaterial(row.Material);
						depot.Tags.RemoveMaterial(row.Material);
					}
					else
					{
						// volista is the row's volume flag. In a volume-basis model it is 1 unless
						// a WGT value is given; otherwise it is 0 unless a VOL value is given.
						int volista;  
						if(Model.Settings.VolumeBasis)
						{
							volista = 1;
							if(row["WGT"] != PimsTable.EMPTYVAL)
							{
								volista = 0;
							}
						}
						else
						{
							volista = 0;
							if(row["VOL"] != PimsTable.EMPTYVAL)
							{
								volista = 1;
							}
						}
						// While IVol is negative, the first row to reach the material stores its
						// flag. A later row with a different flag only raises IDS_E730 and keeps
						// the stored value.
						if(dinvTag.IVol < 0)
						{
							dinvTag.IVol = volista;						
						}
						else if(dinvTag.IVol != volista)
						{
							errMsg = new PimsMessage("IDS_E730",new string[]{TableName,"TRANSFER"},row.Name,"",
								new string[]{row.Material,TableName,"TRANSFER"});
							PimsSession.Singleton.PimsMessages.Add(errMsg);
						}
						// The depot's copy of the material gets the same IVol, so both levels
						// agree for Generate.
						PimsMaterial dinvTag1 = depot.Tags.Materials(dinvTag.Name);
						if(dinvTag1 != null)
							dinvTag1.IVol = dinvTag.IVol;
					}

					// These flags collect results across all periods, so each warning is issued at
					// most once per row.
					bool unrealizedCost = false;
					bool negOpenInventoryCost = false;
					foreach(PimsPeriod period in Model.Tags.PeriodTagList)
					{
						// Each period's values are read after PeriodContext is set to that period.
						Model.PeriodContext = period;						
						double ocost = row["OCOST"];
						double cprice = row["CPRICE"];
						// A CPRICE without OCOST is an error, and OCOST is then taken as 0. An
						// OCOST without CPRICE takes CPRICE as 0. When both are empty, both stay
						// EMPTYVAL.
						if(ocost == PimsTable.EMPTYVAL)
						{
							if(cprice != PimsTable.EMPTYVAL)
							{
								returnCode = false;
								ocost = 0;
								errMsg = new PimsMessage("IDS_W121_2",new string[]{TableName},row.Name,"",
									new string[]{row.Name});
								PimsSession.Singleton.PimsMessages.Add(errMsg);
							}
						}
						else
						{
							if(cprice == PimsTable.EMPTYVAL)
								cprice = 0;
						}
							

						// This is a warning only and returnCode is unchanged. For example, OCOST
						// 10 with CPRICE 12 gives IDS_W006.
						if(cprice > ocost)
						{
							errMsg = new PimsMessage("IDS_W006",new string[]{TableName},row.Name,"",
								new string[]{row.Name,TableName});
							PimsSession.Singleton.PimsMessages.Add(errMsg);
						}							
						
						// An empty minimum counts as 0, and the 1E-6 tolerance absorbs rounding.
						// MIN 5 with MAX 4.9999995 passes, while MIN 5 with MAX 4.9 fails.
						double min = row.MIN;
						if(min == PimsTable.EMPTYVAL)
							min = 0;
						if(min > row.MAX + 1E-6)
						{
							returnCode = false;
							errMsg = new PimsMessage("IDS_E570",new string[]{TableName},row.Name,"",
								new string[]{row.Material, row.User.Value,period.PeriodName});
							PimsSession.Singleton.PimsMessages.Add(errMsg);							
						}
						// Group rows have both cost columns, keyed by Model.Keys[80] and [82],
						// blanked to EMPTYVAL.
						if(hcostColumn != null)
						{
							if(dinvGroup != null)
							{
								row[hcostColumn] = PimsTable.EMPTYVAL;
								row[Model.Keys[82]] = PimsTable.EMPTYVAL;
							}
							else
							{
								// Giving OCOST or CPRICE together with either of these two columns
								// is an error. When only one of the two columns is set, the other
								// is filled with 0, so they are always used as a pair.
								double unrealized = row[hcostColumn];
								double neg = row[Model.Keys[82]];
								if((ocost != PimsTable.EMPTYVAL || cprice != PimsTable.EMPTYVAL) && 
									(unrealized != PimsTable.EMPTYVAL || neg != PimsTable.EMPTYVAL))
								{
									returnCode = false;
									errMsg = new PimsMessage("IDS_E650",new string[]{TableName},
										row.Name,"",new string[]{row.Name});
									PimsSession.Singleton.PimsMessages.Add(errMsg);
								}
								if(unrealized != PimsTable.EMPTYVAL && neg == PimsTable.EMPTYVAL)
								{
									row[Model.Keys[82]] = 0.0;
								}
								else if(unrealized == PimsTable.EMPTYVAL && neg != PimsTable.EMPTYVAL)
								{
									row[hcostColumn] = 0.0;
								}
							}								
						}
						// An empty value in the Model.Keys[79] column becomes 0, so the sign test
						// below compares a number.
						if(row[Model.Keys[79]] == PimsTable.EMPTYVAL)
							row[Model.Keys[79]] = 0.0;
		
						// Set when, in any period, columns [80] and [82] are both positive and
						// [85] is negative.
						if(row[m_ParentModel.Keys[80]] > 0 && row[m_ParentModel.Keys[82]] > 0 && row[m_ParentModel.Keys[85]] < 0)
						{
							unrealizedCost = true;							
						}
						// Any period with column [79] below -0.0001 marks the row for IDS_W729.
						// The small tolerance ignores values that are only just below zero.
						if(row[m_ParentModel.Keys[79]] < -0.0001)
						{
							negOpenInventoryCost = true;
						}
					}
					// Cleared after the period loop, so code after it does not see the last
					// period's context.
					m_ParentModel.PeriodContext = null;
					if(unrealizedCost)
					{
						errMsg = new PimsMessage("IDS_W751",new string[]{TableName},row.Name,"",
							new string[]{row.Name});
						PimsSession.Singleton.PimsMessages.Add(errMsg);
					}
					if(negOpenInventoryCost)
					{
						errMsg = new PimsMessage("IDS_W729",new string[]{TableName}, row.Name, "OPEN",
							new string[]{row.Name,TableName});
						PimsSession.Singleton.PimsMessages.Add(errMsg);
					}
					// A material with no entry in its depot, such as one never added there, is
					// added to the depot as inventoried.
					if(dinvTag != null && depot.Tags.Materials(row.Material) == null)
					{
						dinvTag = depot.Tags.AddMaterial(row.Material,this,true);
						dinvTag.TagType = MaterialType.Inventoried;
					}
				}
			}
			return returnCode;
		}

		/// <summary>
		/// LP Generation
		/// </summary>
		public override bool Generate()
		{
			// Non-periodic models generate nothing here. A table with no rows and no columns
			// returns the base result.
			if(!Model.IsPeriodic)
				return true;
			bool returnCode = base.Generate();
			if(Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0)
				return returnCode;

			XLPVariable inventor,idef,iexc,xExtraInv,spgVar,inventor1;
			XLPEquation balance, linv = null,ginv,edef,objrow,eopn,boundRow;
			PimsRecursion recursion;
			PimsTableRow blnRow = null;
			PimsTableColumn blnColumn = null;

			// Column for Model.Keys[43]. A value in it, or a volume-basis model, makes a row
			// volume based.
			PimsTableColumn volumeColumn = this.Columns[Model.Keys[43]];
			double vtw = 1.0;

			// A HoldingCostOnClosingInv setting of 0 spreads holding cost: each period charges
			// half of its own and the next period's HCOST, and fixed XTRGCST terms are added
			// later. Any other setting charges the full HCOST on closing inventory.
			bool spreadHolding = false;
			if(m_ParentModel.Settings.HoldingCostOnClosingInv == 0)
				spreadHolding = true;

			foreach(PimsTableRow row in Rows)
			{
				if(row.Material.Value == null || row.User.Value == null)
					continue;
				// Rows with an unknown depot are skipped here; Validate is where they raise
				// IDS_E570.
				PimsDepot depot = Model.Tags.Depots(row.User.Value);
				if(depot == null)
					continue;
				string curDepot = row.User.Value;
				PimsMaterial material = null;
				PimsMaterial dinvTag = Model.Tags.Materials(row.Material);
				PimsGroup dinvGroup = Model.Tags.Groups(row.Material);
				if(dinvTag != null || dinvGroup != null)
				{
					bool pguessDefined = false;
					Model.PeriodContext = null;
					// A material row needs its depot copy. Without one, the row produces nothing.
					if(dinvTag != null)
					{
						material = depot.Tags.Materials(row.Material);
						if(material == null)
							continue;
					}

					// SPG is read while PeriodContext is null and is used for every period of this
					// row.
					double spg = row["SPG"];
					// Only when PGUESS has a row for this material are the opening recursion RHS
					// values and the next-period recursion terms written below.
					if(Model.PGUESS.Rows[row.Material] != null)
					{
						pguessDefined = true;
					}

					// SPGFlag picks the unit conversion. It is 1 for a material with IVol ≤ 0 in a
					// volume-based row, 2 for IVol > 0 in a weight-based row, and 0 when the units
					// agree or the row is a group.
					int SPGFlag = 0;
					double conversionFactor = 1.0;
					bool volumeBasis = false;
					if((volumeColumn != null && row[volumeColumn] != PimsTable.EMPTYVAL)||Model.Settings.VolumeBasis)
					{
						volumeBasis = true;
					}

					recursion = m_ParentModel.GetRecursion("SPG",row.Material) ;
					PimsTableRow pGuessRow = m_ParentModel.PGUESS.Rows[row.Material];
					PimsTableColumn pGuessCol = m_ParentModel.PGUESS.Columns["SPG"];
					// gasVol is the model's XVTW factor, or GVTW for a gas material.
					double gasVol = m_ParentModel.Settings.XVTW;					
					if(dinvTag != null && dinvTag.IsGas)
						gasVol = m_ParentModel.Settings.GVTW;
					// conversionFactor is gasVol times a gravity taken from the first available
					// of: the row's SPG; the PGUESS SPG entry, if it is not 1E+30 and its absolute
					// value is not 999; the first SPG recursion initial. Failing all of these, the
					// material's VTW is used. For example, gasVol 2 with SPG 0.8 gives 1.6.
					if(dinvTag != null && dinvTag.IVol <= 0 && volumeBasis)
					{
						SPGFlag = 1;
						if(spg != PimsTable.EMPTYVAL)
						{
							conversionFactor = gasVol * spg;
						}
						else if(pGuessRow != null && pGuessCol != null 
							&& pGuessRow[pGuessCol] != 1E+30 
							&& Math.Abs(pGuessRow[pGuessCol]) != 999.0)
						{
							conversionFactor = gasVol * pGuessRow[pGuessCol];
						}
						else if(recursion != null && recursion.Initials.Count > 0 
							&& (double)recursion.Initials[0] != 1E+30)
						{
							conversionFactor = gasVol *(double)recursion.Initials[0];
						}						
						else
						{
							conversionFactor = dinvTag.VTW;
						}
					}
					else if(dinvTag != null && dinvTag.IVol > 0 && !volumeBasis)
					{
						// The reciprocal case: gasVol 2 with SPG 0.8 gives 1/1.6 = 0.625. This
						// case also raises IDS_W752.
						SPGFlag = 2;
						if(spg != PimsTable.EMPTYVAL)
						{
							conversionFactor = 1.0 / (gasVol * spg);
						}
						else if(pGuessRow != null && pGuessCol != null 
							&& pGuessRow[pGuessCol] != 1E+30 
							&& Math.Abs(pGuessRow[pGuessCol]) != 999.0)
						{
							conversionFactor = 1.0 / (gasVol * pGuessRow[pGuessCol]);
						}
						else if(recursion != null && recursion.Initials.Count > 0 
							&& (double)recursion.Initials[0] != PimsTable.EMPTYVAL)
						{
							conversionFactor = 1.0 / (gasVol * (double)recursion.Initials[0]);
						}
						else
						{
							conversionFactor = 1.0 / dinvTag.VTW;
						}
						// The volume column name is passed to the message, or the volume key when
						// the table has no such column.
						PimsMessage message = new PimsMessage("IDS_W752",new string[]{TableName},dinvTag.Name,volumeColumn != null ? volumeColumn.Name : Model.Keys[43]
							,new string[]{dinvTag.Name});
						PimsSession.Singleton.PimsMessages.Add(message);
					}
					else
					{
						SPGFlag = 0;
					}
					// saveconversionFactor repeats the lookup but depends only on volumeBasis, not
					// IVol, so every material row gets one even when SPGFlag is 0. For group rows
					// it stays at 1.
					double saveconversionFactor = conversionFactor;

					if(dinvTag != null && volumeBasis)
					{
						if(spg != PimsTable.EMPTYVAL)
						{
							saveconversionFactor = gasVol * spg;
						}
						else if(pGuessRow != null && pGuessCol != null 
							&& pGuessRow[pGuessCol] != 1E+30 
							&& Math.Abs(pGuessRow[pGuessCol]) != 999.0)
						{
							saveconversionFactor = gasVol * pGuessRow[pGuessCol];
						}
						else if(recursion != null && recursion.Initials.Count > 0 
							&& (double)recursion.Initials[0] != PimsTable.EMPTYVAL)
						{
							saveconversionFactor = gasVol *(double)recursion.Initials[0];
						}						
						else
						{
							saveconversionFactor = dinvTag.VTW;
						}

					}
					if(dinvTag != null && !volumeBasis)
					{
						if(spg != PimsTable.EMPTYVAL)
						{
							saveconversionFactor = 1.0 / (gasVol * spg);
						}
						else if(pGuessRow != null && pGuessCol != null 
							&& pGuessRow[pGuessCol] != 1E+30 
							&& Math.Abs(pGuessRow[pGuessCol]) != 999.0)
						{
							saveconversionFactor = 1.0 / (gasVol * pGuessRow[pGuessCol]);
						}
						else if(recursion != null && recursion.Initials.Count > 0 
							&& (double)recursion.Initials[0] != PimsTable.EMPTYVAL)
						{
							saveconversionFactor = 1.0 / (gasVol * (double)recursion.Initials[0]);
						}
						else
						{
							saveconversionFactor = 1.0 / dinvTag.VTW;
						}

					}

					// An empty opening inventory counts as 0.
					double opEn = row["OPEN"];
					if(opEn == PimsTable.EMPTYVAL)
						opEn = 0.0;
					// period1 is the 1-based period number. It indexes ObjEqns directly, and
					// period1-1 indexes the recursion variables, initials and balance equations.
					int period1 = 0;
					foreach(PimsPeriod period in Model.Tags.PeriodTagList)
					{
						period1++;
						double hcost = PimsTable.EMPTYVAL;
						PimsPeriod secondPeriod = null;
						// Every period but the last looks ahead. The next period's HCOST is read
						// into hcost for the averaged holding cost, and PeriodContext then returns
						// to the current period.
						if(period1 < m_ParentModel.Tags.PeriodTagList.Count)
						{
							secondPeriod = m_ParentModel.Tags.PeriodTagList[period1];
							m_ParentModel.PeriodContext = secondPeriod;
							hcost = row["HCOST"];
						}
						Model.PeriodContext = period;
						double periodLength = period.Length;
						// Bounds are clamped: an empty or negative MIN becomes 0, an empty or
						// negative MAX becomes 2E+20, and MAX is raised to MIN if it is lower.
						// TARG is then held inside the range. With MIN 10 and MAX 50, an empty
						// TARG gives 10 and a TARG of 70 gives 50.
						double minVal = row.MIN;
						double maxVal = row.MAX;
						if(minVal == PimsTable.EMPTYVAL || minVal < 0.0)
							minVal = 0.0;
						if(maxVal == PimsTable.EMPTYVAL || maxVal < 0.0)
							maxVal = 2E+20;
						if(minVal > maxVal)
							maxVal = minVal;
						double dHcost = row["HCOST"];
						double cpenalty = row["PCOST"];						
						double targ = row["TARG"];
						if(targ == PimsTable.EMPTYVAL || targ < minVal)
							targ = minVal;
						if(targ > maxVal)
							targ = maxVal;

						//Calculate volume of gasoline in target barrels for each 
						//period and use it in the calculation
						if(recursion != null && recursion.Initials.Count >= period1 
							&& (double)recursion.Initials[period1-1] != PimsTable.EMPTYVAL)
							vtw = gasVol * (double)recursion.Initials[period1-1];
						else if(dinvTag !=null)
							vtw = dinvTag.VTW;
						else
							vtw = gasVol;

						// INVT carries the inventory for this material, period and depot. IDEF and
						// IEXC carry the shortfall below and excess above target, and EDEF ties
						// the three together.
						inventor = Model.pXLP.MakeAddReturnVariable(
							Model.nameConcat(new string[]{"INVT",row.Material,period.Name,curDepot}));
						Model.MakeCheckDerivedProperty(Model.pXLP, inventor);
						objrow = m_MainModel.ObjEqns[period1];
						// When units differ and an SPG recursion has a free variable, MIN and MAX
						// become LINV (≥) and GINV (≤) rows tying INVT to that variable times
						// gasVol. A fixed variable adds no bounds or start value here. Without a
						// recursion, the bounds are MIN and MAX times conversionFactor.
						if(SPGFlag > 0)
						{
							if(recursion != null)
							{
								xExtraInv = recursion.GetXlpVar(Model,period1-1);
								if(xExtraInv.LowerBnd != xExtraInv.UpperBnd)
								{
									if(row.MIN != PimsTable.EMPTYVAL)
									{
										linv = Model.pXLP.GetXLPEquation(Model.nameConcat(new string[]{"LINV",row.Material,period.Name,curDepot}));
										Model.NewXLPLinearNonZero(linv, inventor,1.0);
										linv.Type = (int)PimsEquationType.GE;
										Model.NewXLPLinearNonZero(linv, xExtraInv,-(row.MIN * gasVol));									
									}
									if(row.MAX != PimsTable.EMPTYVAL)
									{
										ginv = Model.pXLP.GetXLPEquation(Model.nameConcat(new string[]{"GINV",row.Material,period.Name,curDepot}));
										Model.NewXLPLinearNonZero(ginv, inventor,1.0);
										ginv.Type = (int)PimsEquationType.LE;
										Model.NewXLPLinearNonZero(ginv, xExtraInv,-(row.MAX * gasVol));									
									}
									inventor.Value = targ * vtw;
								}
							}
							else
							{
								if(row.MIN != PimsTable.EMPTYVAL)
								{
									inventor.LowerBnd = row.MIN * conversionFactor;
								}
								if(row.MAX != PimsTable.EMPTYVAL)
								{
									inventor.UpperBnd = row.MAX * conversionFactor;
								}
								inventor.Value = targ * vtw;
							}
						}
						else
						{
							// Units agree, so the raw MIN and MAX bound INVT directly. For
							// example, MIN 10 and MAX 50 give bounds 10 and 50.
							if(row.MIN != PimsTable.EMPTYVAL)
							{
								inventor.LowerBnd = row.MIN;
							}
							if(row.MAX != PimsTable.EMPTYVAL)
							{
								inventor.UpperBnd = row.MAX;
							}
							inventor.Value = targ; 
						}
						idef = Model.pXLP.MakeAddReturnVariable(
							Model.nameConcat(new string[]{"IDEF",row.Material,period.Name,curDepot}));
						// IDEF may reach targ minus min, scaled when the units differ. With targ
						// 30, min 10 and factor 0.625 the cap is 12.5.
						if(SPGFlag > 0)
						{
							idef.UpperBnd = (targ - minVal) * conversionFactor;
						}
						else
						{
							idef.UpperBnd = targ - minVal;
						}
						// IEXC may reach max minus targ. With max 50 and targ 30 the cap is 20
						// when unscaled.
						iexc = Model.pXLP.MakeAddReturnVariable(
							Model.nameConcat(new string[]{"IEXC",row.Material,period.Name,curDepot}));
						iexc.LowerBnd = 0.0;
						if(SPGFlag > 0)
						{
							iexc.UpperBnd = (maxVal - targ) * conversionFactor;
						}
						else
						{
							iexc.UpperBnd = maxVal - targ;
						}
						iexc.Value = 0.0;
						// With PCOST given, shortfall is penalised in the period objective at
						// PCOST divided by period length, and divided by conversionFactor when
						// scaled. Excess gets the same penalty only when both AOCOST and ACPRICE
						// are given. For example, PCOST 4 with length 2 and no conversion puts -2
						// on IDEF.
						if(cpenalty != PimsTable.EMPTYVAL)
						{
							if(SPGFlag > 0)
							{
								Model.NewXLPLinearNonZero(objrow, idef,-(cpenalty*(1.0/conversionFactor))/periodLength);
							}
							else
							{
								Model.NewXLPLinearNonZero(objrow, idef,-cpenalty/periodLength);
							}
							if(row["AOCOST"] != PimsTable.EMPTYVAL && row["ACPRICE"] != PimsTable.EMPTYVAL)
							{
								if(SPGFlag > 0)
								{
									Model.NewXLPLinearNonZero(objrow, iexc,-(cpenalty*(1.0/conversionFactor))/periodLength);
									iexc.UpperBnd = (maxVal - targ) * conversionFactor;
								}
								else
								{
									Model.NewXLPLinearNonZero(objrow, iexc,-cpenalty/periodLength);
									iexc.UpperBnd = maxVal - targ;
								}
							}
						}
						// EDEF holds INVT + IDEF − IEXC. Without conversion its RHS is targ;
						// without a recursion it is targ·conversionFactor. With a free recursion
						// variable the RHS is 0, and the target moves left as −targ·gasVol on the
						// gravity variable (SPGFlag 1) or −targ/gasVol on the inverse variable
						// (SPGFlag 2).
						edef = Model.pXLP.GetXLPEquation(
							Model.nameConcat(new string[]{"EDEF",row.Material,period.Name,curDepot}));
						Model.NewXLPLinearNonZero(edef, inventor, 1.0);
						Model.NewXLPLinearNonZero(edef, idef, 1.0);
						Model.NewXLPLinearNonZero(edef, iexc,-1.0);
						edef.Type = XLPConstraintType.E_EQ;
						if(SPGFlag > 0)
						{
							edef.RHS = 0.0;
							if(recursion != null)
							{
								xExtraInv = recursion.GetXlpVar(Model,period1-1);
								if(xExtraInv.LowerBnd != xExtraInv.UpperBnd)
								{
									if(SPGFlag == 1)
									{
										Model.NewXLPLinearNonZero(edef, xExtraInv,-targ * gasVol);
									}
									else if(SPGFlag == 2)
									{
										PimsRecursion recInverse = recursion.GetRecInverse(Model);
										idef = recInverse.GetXlpVar(Model,period1-1);
										Model.NewXLPLinearNonZero(edef, idef,-targ / gasVol);
									}
								}
							}
							else
							{
								edef.RHS = targ * conversionFactor;
							}
						}
						else
							edef.RHS = targ;

						// Inventoried Material
						if(dinvGroup != null)
						{
							// A group row puts −INVT into its own EINV row. The last pass adds the
							// members' converted INVT to the same row.
							balance = Model.pXLP.GetXLPEquation(
								Model.nameConcat(new string[]{"EINV",row.Material,period.Name,curDepot}));
							Model.NewXLPLinearNonZero(balance, inventor,-1.0);
						}
						else if(dinvTag != null)
						{
							// For a material, INVT/length enters this period's balance, and later
							// −INVT/nextLength enters the next period's balance, so closing stock
							// carries forward. Period 1's RHS is the opening stock: OPEN 100,
							// factor 1 and length 10 give 10.
							balance = material.GetBalanceEqn(Model,period1-1);
							Model.NewXLPLinearNonZero(balance, inventor,1.0/periodLength);
							balance.Type = XLPConstraintType.E_EQ;
							if(period1 == 1)
							{
								balance.RHS = opEn * conversionFactor / periodLength;
								// With PGUESS defined, the recursion balance rows get the same
								// opening amount. Non-blends use RBAL. Blends with RECINVSP > 0
								// use RVBL and RWBL: the row matching the row's basis takes
								// opEn/length, and the other takes the amount scaled by
								// saveconversionFactor.
								if(pguessDefined)
								{
									if(!dinvTag.IsBlend)
									{
										linv = Model.pXLP.GetXLPEquation(
											Model.nameConcat(new string[]{"RBAL",row.Material,period.Name,curDepot}));
										if(linv != null)
											linv.RHS = opEn * conversionFactor / periodLength;
									}
									else if(Model.Settings.RECINVSP > 0)
									{
										linv = Model.pXLP.FindEquationObject(
											Model.nameConcat(new string[]{"RVBL",row.Material,period.Name,curDepot}));
										if(linv != null)
										{
											if(volumeBasis)
											{
												linv.RHS = opEn / periodLength;
											}
											else
											{
												linv.RHS = opEn * saveconversionFactor / periodLength;
											}
										}
										linv = Model.pXLP.FindEquationObject(
											Model.nameConcat(new string[]{"RWBL",row.Material,period.Name,curDepot}));
										if(linv != null)
										{
											if(!volumeBasis)
											{
												linv.RHS = opEn / periodLength;
											}
											else
											{
												linv.RHS = opEn * saveconversionFactor / periodLength;									
											}
										}
									}
									// The quality recursion rows for this pool receive opening
									// quality amounts, unless the material is transferred in.
									if(linv != null && !dinvTag.IsTransferredIn)
									{
										if(!dinvTag.IsBlend || (dinvTag.IsBlend && m_ParentModel.Settings.RECINVSP > 0))
										{
											foreach(PimsRecursion inventrecursion in dinvTag.RecursionTagList)
											{
												if(inventrecursion.PoolName != row.Material)
													continue;
												
												// The fixed quality comes from PGUESS first. Next is
												// the PCALC relation a·initial + b, using this
												// period's PCALCing initial or its only initial.
												// Otherwise the recursion's first initial is used.
												// For example, a 2, initial 3 and b 1 give 7.
												double fixedQually = 0.0;
												PimsTableColumn pGuessbnds = m_ParentModel.PGUESS.Columns[inventrecursion.QualityName];
												if(pGuessRow != null && pGuessbnds != null 
													&& pGuessRow[pGuessbnds] != 1E+30 
													&& Math.Abs(pGuessRow[pGuessbnds]) != 999.0)
												{
													// fixqual is the value of PGUESS
													fixedQually = pGuessRow[pGuessbnds];
												}
												else if(inventrecursion.Initials.Count == 0 
													&& inventrecursion.PCALCed 
													&& inventrecursion.PCALCingQuality.Initials.Count >= period1 )
												{
													// Calculate quality based on its PCALCing quality initial value (if defined)
													fixedQually = inventrecursion.PcalcA* (double)inventrecursion.PCALCingQuality.Initials[period1-1]
														+inventrecursion.PcalcB;
												}
												else if(inventrecursion.Initials.Count == 0 
													&& inventrecursion.PCALCed 
													&& inventrecursion.PCALCingQuality.Initials.Count  == 1)
												{
													fixedQually = inventrecursion.PcalcA* (double)inventrecursion.PCALCingQuality.Initials[0]
														+inventrecursion.PcalcB;
												}
												else
												{
													fixedQually = (double)inventrecursion.Initials[0];
												}
										
												string qualityname = inventrecursion.QualityName;
												PimsQuality qty = m_ParentModel.Tags.Qualities(qualityname);
												bool skip = false;
												// ABML output and interaction qualities are skipped,
												// unless the ABMLSUBF check allows them for this
												// material.
												if(qty.AbmlOutputQuality || qty.InteractionQuality)
													skip = true;
												if(skip && m_ParentModel.ABMLSUBF != null && m_ParentModel.CheckABMLSUBFQual(qty, dinvTag))
													skip = false;
												if(!skip)
												{
													linv = Model.pXLP.GetXLPEquation(
													Model.nameConcat(new string[]{"R",inventrecursion.QualityName,row.Material,period.Name,curDepot}));
													xExtraInv = inventrecursion.GetXlpVar(Model,period1-1);
													// Only a free quality variable gets an RHS; a fixed
													// one leaves the R row unchanged.
													if(xExtraInv.LowerBnd != xExtraInv.UpperBnd)
													{

														// The RHS is opEn·quality/length, multiplied by
														// saveconversionFactor when the quality's and row's
														// bases differ. For example, OPEN 100, quality 0.5
														// and length 10 give 5 before scaling.
														if(dinvTag.IsBlend)
														{
															if(!qty.WeightQuality && !volumeBasis  
																|| (qty.WeightQuality && volumeBasis))
															{
																linv.RHS = opEn * fixedQually * saveconversionFactor 
																	/ periodLength;
															}
															else
															{
																linv.RHS = opEn * fixedQually 
																	/ periodLength;
															}
														}
														else if(!dinvTag.IsBlend && m_ParentModel.Settings.AutoVolumeWeightOn && !m_ParentModel.ExcludeGravityRows.Contains(m_ParentModel.nameConcat(new string[]{"R",inventrecursion.QualityName,row.Material})))
														{
															// For non-blends with auto volume/weight on and the
															// row not excluded, the model basis decides. A
															// weight model with a volume quality multiplies by
															// gasVol. A volume model with a weight quality
															// scales by saveconversionFactor/gasVol. Other pairs
															// fall through to the row-basis test.
															if(!MainModel.Settings.VolumeBasis && !qty.WeightQuality)
															{
																linv.RHS = opEn * fixedQually 
																	/ periodLength * gasVol;
															}
															else if(MainModel.Settings.VolumeBasis && qty.WeightQuality 
																|| (!MainModel.Settings.VolumeBasis && !qty.WeightQuality))
															{
																linv.RHS = opEn * fixedQually 
																	/ periodLength * ( saveconversionFactor/ gasVol);
															}
															else if(!qty.WeightQuality && 
																!volumeBasis ||
																((qty.WeightQuality && volumeBasis)))
															{
																linv.RHS = opEn * fixedQually * saveconversionFactor 
																	/ periodLength;
															}
															else
															{
																linv.RHS = opEn * fixedQually 
																	/ periodLength;
															}
														}
														else if (dinvTag.IVol > 0 && !volumeBasis ||
															(dinvTag.IVol <= 0 && volumeBasis))
														{
															// The remaining non-blends scale by conversionFactor
															// when the material's and row's bases differ, the
															// same pairs as SPGFlag 1 and 2.
															linv.RHS = opEn * fixedQually * conversionFactor/ 
																periodLength;
														}
														else
														{
															linv.RHS = opEn * fixedQually 
																/ periodLength;
														}
													}
													// With RECINVSP 2, the blend's X and N spec rows get
													// the same opening quality amount, scaled by
													// saveconversionFactor when the quality's and row's
													// bases differ.
													if(dinvTag.IsBlend && (Model.Settings.RECINVSP == 2))
													{
														linv = Model.pXLP.FindEquationObject(
															Model.nameConcat(new string[]{"X",qualityname,
															row.Material,period.Name,curDepot}));
														boundRow = Model.pXLP.FindEquationObject(
															Model.nameConcat(new string[]{"N",qualityname,
															row.Material,period.Name,curDepot}));

														blnColumn = Model.BLNSPEC.Columns[row.Material];
														blnRow = Model.BLNSPEC.Rows[Model.nameConcat("X",qualityname)];
														PimsTableRow blnRow1 = Model.BLNSPEC.Rows[Model.nameConcat("N",qualityname)];
														double blnRowVal = 0.0;
														double blnRow1Val = 0.0;
														if(blnColumn != null && blnRow != null && blnRow[blnColumn] != PimsTable.EMPTYVAL)
															blnRowVal = blnRow[blnColumn];
														if(blnColumn != null && blnRow1 != null && blnRow1[blnColumn] != PimsTable.EMPTYVAL)
															blnRow1Val = blnRow1[blnColumn];

														if(dinvTag.IsBlend && qty != null && (!qty.WeightQuality && !volumeBasis))
														{
															if(linv != null)
																linv.RHS = opEn * fixedQually * saveconversionFactor 
																	/ periodLength;
															if(boundRow != null)
																boundRow.RHS = opEn * fixedQually * saveconversionFactor 
																	/ periodLength;
														}
														else if(qty.WeightQuality && volumeBasis)
														{
															if(linv != null)
																linv.RHS = opEn * fixedQually * saveconversionFactor 
																	/ periodLength;
															if(boundRow != null)
																boundRow.RHS = opEn * fixedQually * saveconversionFactor 
																	/ periodLength;
														}
														else
														{
															if(linv != null)
																linv.RHS = opEn * fixedQually 
																	/ periodLength;
															if(boundRow != null)
																boundRow.RHS = opEn * fixedQually 
																	/ periodLength;
														}
													}
												}
											}								
										}
									}
								}
							}
							// Closing stock leaves through the next period's balance as −INVT over
							// the next period's length. The last period adds no such term.
							if(secondPeriod != null)
							{
								periodLength = secondPeriod.Length;
								balance = material.GetBalanceEqn(Model,period1);
								Model.NewXLPLinearNonZero(balance, inventor,-1.0/periodLength);
								balance.Type = XLPConstraintType.E_EQ;
								// With PGUESS, the next period's recursion balance rows also lose
								// this INVT. RBAL takes it directly. RVBL and RWBL take it
								// directly when the material's basis matches the row; otherwise
								// they use a bilinear term with the gravity or inverse variable,
								// or else conversionFactor.
								if(pguessDefined)
								{
									if(!dinvTag.IsBlend)
									{
										linv = Model.pXLP.GetXLPEquation(
											Model.nameConcat(new string[]{"RBAL",row.Material,secondPeriod.Name,curDepot}));
										if(linv != null)
											Model.NewXLPLinearNonZero(linv, inventor,-1.0/periodLength);
									}
									else if(Model.Settings.RECINVSP > 0)
									{
										linv = Model.pXLP.FindEquationObject(
											Model.nameConcat(new string[]{"RVBL",row.Material,secondPeriod.Name,curDepot}));
										if(linv != null)
										{
											if(dinvTag.IVol > 0)
											{
												Model.NewXLPLinearNonZero(linv, inventor,-1.0/periodLength);
											}
											else
											{
												if(recursion != null)
												{
													xExtraInv = recursion.GetXlpVar(Model,period1-1);
												}
												else
													xExtraInv = null;

												if(linv != null && xExtraInv != null)
												{
													PimsRecursion recInverse = recursion.GetRecInverse(Model);
													idef = recInverse.GetXlpVar(Model,period1-1);
													Model.pXLP.AddBilinearTerm(linv, inventor,
														idef, -1.0/(periodLength * gasVol));
												}
												else if(linv != null)
												{
													Model.NewXLPLinearNonZero(linv, inventor,-1.0/(periodLength*conversionFactor));
												}			  
											}
										}
										linv = Model.pXLP.FindEquationObject(
											Model.nameConcat(new string[]{"RWBL",row.Material,secondPeriod.Name,curDepot}));
										if(linv != null)
										{
											if(dinvTag.IVol <= 0)
											{
												Model.NewXLPLinearNonZero(linv, inventor,-1.0/periodLength);
											}
											else
											{
												if(recursion != null)
												{
													xExtraInv = recursion.GetXlpVar(Model,period1-1);
												}
												else
													xExtraInv = null;

												if(linv != null && xExtraInv != null)
												{
													Model.pXLP.AddBilinearTerm(linv, inventor,
														xExtraInv, -1.0* gasVol/periodLength);
												}
												else
												{
													Model.NewXLPLinearNonZero(linv, inventor,-1.0* conversionFactor/periodLength);
												}               
											}
										}
									}																
									// RBAL - Recursion for nonblend                                                                                        
									// RVBL - Recursion for blends, shuffles(Volume inventory)                                   
									// RWBL - Recursion for blends, shuffles(Weight inventory)                                  


									if(linv != null && !dinvTag.IsTransferredIn )
									{
										// The next period's quality recursion rows take −INVT
										// times the quality variable, so the quality held in stock
										// leaves with it. When a basis conversion is needed and an
										// SPG recursion exists, the term becomes trilinear with
										// the gravity or inverse variable.
										if(!dinvTag.IsBlend || (dinvTag.IsBlend && m_ParentModel.Settings.RECINVSP > 0))
										{
											foreach(PimsRecursion inventrecursion in dinvTag.RecursionTagList)
											{
												if(inventrecursion.PoolName != row.Material)
													continue;
												// Recursion variables here use index period1-1,
												// as the opening terms above do.
												xExtraInv = inventrecursion.GetXlpVar(m_ParentModel, period1-1);
												if(xExtraInv.LowerBnd != xExtraInv.UpperBnd)
												{
													string qualityname = inventrecursion.QualityName;
													PimsQuality qty = m_ParentModel.Tags.Qualities(qualityname);
													blnColumn = m_ParentModel.BLNSPEC.Columns[row.Name];
													// The same ABML filter as for the opening amounts.
													bool skip1 = false;
													if(qty.AbmlOutputQuality || qty.InteractionQuality)
														skip1 = true;
													if(skip1 && m_ParentModel.ABMLSUBF != null && m_ParentModel.CheckABMLSUBFQual(qty, dinvTag))
														skip1 = false;
													if(!skip1)
													{
														linv = m_ParentModel.pXLP.GetXLPEquation(
															m_ParentModel.nameConcat(new string[]{"R",qualityname,row.Name,
															secondPeriod.Name,m_ParentModel.Name}));
													
														idef = null;
														if(recursion != null)
														{
															spgVar = recursion.GetXlpVar(m_ParentModel,period1-1);
														}
														else
															spgVar = null;

														// For blends, a volume quality in a weight row uses
														// the inverse variable over gasVol, or
														// saveconversionFactor. A weight quality in a volume
														// row uses the gravity variable times gasVol, or
														// saveconversionFactor. Matching bases use a plain
														// −1/length.
														if(dinvTag.IsBlend)
														{
															if(!qty.WeightQuality && !volumeBasis)
															{
																if(spgVar!=null)
																{
																	PimsRecursion recInverse = recursion.GetRecInverse(m_ParentModel);
																	idef = recInverse.GetXlpVar(m_ParentModel,period1-1);
																	m_ParentModel.pXLP.AddTrilinearTerm(linv, inventor,
																		xExtraInv, idef, -1.0/(periodLength * gasVol));
														
																}
																else
																{
																	m_ParentModel.pXLP.AddBilinearTerm(linv, inventor,
																		xExtraInv, -1.0* saveconversionFactor/periodLength);
																}
															}
															else if(qty.WeightQuality && volumeBasis)
															{
																if(spgVar!=null)
																{
																	m_ParentModel.pXLP.AddTrilinearTerm(linv, inventor,
																		xExtraInv, spgVar,-1.0* gasVol/periodLength);
																}
																else
																{
																	m_ParentModel.pXLP.AddBilinearTerm(linv, inventor,
																		xExtraInv,-1.0* saveconversionFactor/periodLength);
																}
															}
															else
															{
																m_ParentModel.pXLP.AddBilinearTerm(linv, inventor,
																	xExtraInv, -1.0/periodLength);
															}
														}
														else if(!dinvTag.IsBlend && m_ParentModel.Settings.AutoVolumeWeightOn && !m_ParentModel.ExcludeGravityRows.Contains(m_ParentModel.nameConcat(new string[]{"R",qualityname,row.Name})))
														{
															if(MainModel.Settings.VolumeBasis && qty.WeightQuality)
															{
																if(spgVar!=null)
																{
																	m_ParentModel.pXLP.AddTrilinearTerm(linv, inventor,
																		xExtraInv, spgVar, -1.0/periodLength);
																}
																else
																{
																	m_ParentModel.pXLP.AddBilinearTerm(linv, inventor,
																		xExtraInv, -1.0* gasVol/periodLength);
																}
															}
															else if(!MainModel.Settings.VolumeBasis && !qty.WeightQuality)
															{
																if(spgVar!=null)
																{
																	PimsRecursion recInverse = recursion.GetRecInverse(m_ParentModel);
																	idef = recInverse.GetXlpVar(m_ParentModel,period1-1);
																	m_ParentModel.pXLP.AddTrilinearTerm(linv, inventor,
																		xExtraInv, idef, -1.0/periodLength);
																}
																else
																{
																	m_ParentModel.pXLP.AddBilinearTerm(linv, inventor,
																		xExtraInv, -1.0* gasVol/periodLength);
																}
															}
															else
															{
																m_ParentModel.pXLP.AddBilinearTerm(linv, inventor,
																	xExtraInv, -1.0/periodLength);
															}
														}
														else
														{
															m_ParentModel.pXLP.AddBilinearTerm(linv, inventor,
																xExtraInv, -1.0/periodLength);
														}

														// With RECINVSP 2, the next period's X and N spec
														// rows of a blend get the same stock terms, but only
														// where BLNSPEC holds a value for that row.
														if(dinvTag.IsBlend && (Model.Settings.RECINVSP == 2 && qty != null))
														{
															if(!qty.WeightQuality && dinvTag.IVol <= 0)
															{
																linv = Model.pXLP.FindEquationObject(
																	Model.nameConcat(new string[]{"X",qualityname,
																	row.Material,secondPeriod.Name,curDepot}));
																blnRow = Model.BLNSPEC.Rows[Model.nameConcat("X",qualityname)];
																if(linv != null && spgVar != null && blnRow != null 
																	&& blnRow[blnColumn] != PimsTable.EMPTYVAL)
																{
																	PimsRecursion recInverse = recursion.GetRecInverse(m_ParentModel);																	
																	idef = recInverse.GetXlpVar(
																		m_ParentModel,period1-1);
																	Model.pXLP.AddTrilinearTerm(linv, 
																		inventor, xExtraInv, idef,
																		-1.0/(periodLength * gasVol));
																}
																else if(linv != null && blnRow != null
																	&& blnRow[blnColumn] != PimsTable.EMPTYVAL)
																{
																	Model.pXLP.AddBilinearTerm(
																		linv, inventor, xExtraInv,
																		-1.0 * conversionFactor/periodLength);
																}
																linv = Model.pXLP.FindEquationObject(
																	Model.nameConcat(new string[]{"N",qualityname,
																	row.Material,secondPeriod.Name,curDepot}));
																blnRow = Model.BLNSPEC.Rows[Model.nameConcat("N",qualityname)];
																if(linv != null && spgVar != null && blnRow != null 
																	&& blnRow[blnColumn] != PimsTable.EMPTYVAL)
																{
																	PimsRecursion recInverse = recursion.GetRecInverse(m_ParentModel);
																	idef = recInverse.GetXlpVar(
																		m_ParentModel,period1-1);
																	Model.pXLP.AddTrilinearTerm(linv, 
																		inventor, xExtraInv, idef, 
																		-1.0/(periodLength * gasVol));
																}
																else if(linv != null && blnRow != null
																	&& blnRow[blnColumn] != PimsTable.EMPTYVAL)
																{
																	Model.pXLP.AddBilinearTerm(linv, 
																		inventor, xExtraInv, 
																		-1.0* conversionFactor/ periodLength);
																}
															}
															else if(qty != null && qty.WeightQuality && dinvTag.IVol > 0)
															{
																linv = Model.pXLP.FindEquationObject(
																	Model.nameConcat(new string[]{"X",qualityname,
																	row.Material,secondPeriod.Name,curDepot}));
																blnRow = Model.BLNSPEC.Rows[Model.nameConcat("X",qualityname)];
																if(linv != null && spgVar != null && blnRow!=null 
																	&& blnRow[blnColumn] != PimsTable.EMPTYVAL)
																{
																	Model.pXLP.AddTrilinearTerm(linv, 
																		inventor, xExtraInv, spgVar, -1.0 * gasVol/periodLength);
																}
																else if(linv != null && blnRow!=null
																	&& blnRow[blnColumn] != PimsTable.EMPTYVAL)
																{
																	Model.pXLP.AddBilinearTerm(linv, inventor, xExtraInv, 
																		-1.0* conversionFactor/periodLength);
																}
																linv = Model.pXLP.FindEquationObject(
																	Model.nameConcat(new string[]{"N",qualityname, row.Material
																	,secondPeriod.Name,curDepot}));
																blnRow = Model.BLNSPEC.Rows[Model.nameConcat("N",qualityname)];
																if(linv != null && spgVar != null && blnRow!=null 
																	&& blnRow[blnColumn] != PimsTable.EMPTYVAL)
																{
																	Model.pXLP.AddTrilinearTerm(linv, inventor, xExtraInv, spgVar, 
																		-1.0 * gasVol/periodLength);
																}
																else if(linv != null && blnRow!=null
																	&& blnRow[blnColumn] != PimsTable.EMPTYVAL)
																{
																	Model.pXLP.AddBilinearTerm(linv, inventor, 
																		xExtraInv,-1.0* conversionFactor/periodLength);
																}
															}
															else
															{
																linv = Model.pXLP.FindEquationObject(
																	Model.nameConcat(new string[]{"X",qualityname,
																	row.Material,secondPeriod.Name,curDepot}));
																blnRow = Model.BLNSPEC.Rows[Model.nameConcat("X",qualityname)];
																if(linv != null && blnRow!=null
																	&& blnRow[blnColumn] != PimsTable.EMPTYVAL)
																{
																	Model.pXLP.AddBilinearTerm(linv, inventor,xExtraInv,
																		-1.0/periodLength);
																}
																linv = Model.pXLP.FindEquationObject(
																	Model.nameConcat(new string[]{"N",qualityname,
																	row.Material,secondPeriod.Name,curDepot}));
																blnRow = Model.BLNSPEC.Rows[Model.nameConcat("N",qualityname)];
																if(linv != null && blnRow!=null
																	&& blnRow[blnColumn] != PimsTable.EMPTYVAL)
																{
																	Model.pXLP.AddBilinearTerm(linv, inventor,
																		xExtraInv,-1.0/periodLength);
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
							// Holding cost enters the objective only when this period's or the
							// next period's HCOST is given.
							if(dHcost != PimsTable.EMPTYVAL || hcost != PimsTable.EMPTYVAL)
							{
								//Holding cost on average inventory
								if(spreadHolding)
								{
									// The last period applies half of its own cost. Earlier
									// periods apply half the sum of this and the next cost, or
									// half of whichever is given. For example, HCOST 4 now and 6
									// next with factor 1 put −5 on INVT.
									if(period1 == m_ParentModel.Tags.PeriodTagList.Count
										&& dHcost != PimsTable.EMPTYVAL)
									{
										m_ParentModel.pXLP.NewXLPLinearNonZero(objrow,inventor, 
											-dHcost * .5 * (1.0/conversionFactor));
									}
									else if(dHcost != PimsTable.EMPTYVAL && hcost != PimsTable.EMPTYVAL)
									{                        
										m_ParentModel.pXLP.NewXLPLinearNonZero(objrow,inventor, 
											-(dHcost + hcost) * .5 * (1.0/conversionFactor));
									}
									else if(dHcost != PimsTable.EMPTYVAL)
									{
										m_ParentModel.pXLP.NewXLPLinearNonZero(objrow,inventor, 
											-dHcost * .5 * (1.0/conversionFactor));
									}
									else
									{
										m_ParentModel.pXLP.NewXLPLinearNonZero(objrow,inventor, 
											-hcost * .5 * (1.0/conversionFactor));
									}									
								}
								else
								{
									// Closing-inventory mode charges the full current HCOST,
									// divided by conversionFactor.
									if(dHcost != PimsTable.EMPTYVAL)
									{
										m_ParentModel.pXLP.NewXLPLinearNonZero(objrow,inventor, 
											-dHcost *(1.0/conversionFactor));
									}
								}
							}
						}
					}
				}
			}
			// At least one period is needed, since the code below indexes
			// PeriodTagList[nPeriods-1].
			int nPeriods = m_ParentModel.Tags.PeriodTagList.Count;
			if(spreadHolding)
			{
				int periodIndex = 0;
				// For each period, HCostXTarg sums half of HCOST times the previous plus current
				// target over all rows. Targets 10 then 20 with HCOST 2 give 10 and 30. A period
				// whose HCOST is 1E+30 or 0 is skipped and does not update prevtarg.
				double[] HCostXTarg = new double[nPeriods];
				foreach(PimsTableRow row in Rows)
				{
					PimsMaterial dinvTag = Model.Tags.Materials(row.Material);
					PimsGroup dinvGroup = Model.Tags.Groups(row.Material);
					if(dinvTag == null && dinvGroup == null)
						continue;
					double prevtarg = 0.0;
					periodIndex = -1;
					foreach(PimsPeriod period in m_ParentModel.Tags.PeriodTagList)
					{
						periodIndex = periodIndex + 1;
						m_ParentModel.PeriodContext  = period;
						double hcost = row["HCOST"];
						if(hcost == 1E+30 || hcost == 0.0)
							continue;  
						double minVal = row.MIN;
						if(minVal == 1E+30)
							minVal = 0.0;
						double targ = row["TARG"];
						if(targ == 1E+30 || targ < minVal)
							targ = minVal;
						HCostXTarg[periodIndex] = HCostXTarg[periodIndex] + hcost * .5 * (prevtarg + targ);
						prevtarg = targ;                      
					}
				}

				periodIndex = 0;
				foreach(PimsPeriod p in m_ParentModel.Tags.PeriodTagList)
				{
					// XTRGCST is fixed at the period's sum through equal bounds and enters that
					// period's objective with coefficient 1.
					inventor1 = m_ParentModel.pXLP.MakeAddReturnVariable(
						m_ParentModel.nameConcat(new string[]{"XTRGCST",p.Name,m_ParentModel.Name}));
					inventor1.LowerBnd = HCostXTarg[periodIndex];
					inventor1.UpperBnd = HCostXTarg[periodIndex];
					inventor1.Value = HCostXTarg[periodIndex];
					objrow = m_MainModel.ObjEqns[periodIndex + 1];
					m_ParentModel.pXLP.NewXLPLinearNonZero(objrow,inventor1,1.0);
					periodIndex = periodIndex + 1;
				}												
			}
			//Opening inventory cost terms are attached to the last period
			PimsPeriod lastPeriod =Model.Tags.PeriodTagList[nPeriods-1];
			// ObjEqns is 1-based, so the last period's objective row is at nPeriods.
			objrow = m_MainModel.ObjEqns[nPeriods];
			Model.PeriodContext = null;
			foreach(PimsTableRow row in Rows)
			{
				if(row.Material.Value == null || row.User.Value == null)
					continue;
				PimsDepot depot = Model.Tags.Depots(row.User.Value);
				if(depot == null)
					continue;
				string curDepot = row.User.Value;
				PimsMaterial dinvTag = Model.Tags.Materials(row.Material);
				PimsGroup dinvGroup = Model.Tags.Groups(row.Material);
				if(dinvTag != null || dinvGroup != null)
				{
					recursion = m_ParentModel.GetRecursion("SPG",row.Material);
					PimsTableRow pGuessRow = m_ParentModel.PGUESS.Rows[row.Material];
					PimsTableColumn pGuessCol  = m_ParentModel.PGUESS.Columns["SPG"];

					bool volumeBasis = false;
					if((volumeColumn != null && row[volumeColumn] != PimsTable.EMPTYVAL)||Model.Settings.VolumeBasis)
					{
						volumeBasis = true;
					}

					double gasVol = m_ParentModel.Settings.XVTW;					
					if(dinvTag != null && dinvTag.IsGas)
						gasVol = m_ParentModel.Settings.GVTW;
					// vtw comes from PGUESS, then the first SPG initial, then VTW, then gasVol.
					vtw = 1;
					if(pGuessRow != null && pGuessCol != null 
						&& pGuessRow[pGuessCol] != 1E+30 
						&& Math.Abs(pGuessRow[pGuessCol]) != 999.0)
						vtw = gasVol * pGuessRow[pGuessCol];
					else if(recursion != null && recursion.Initials.Count > 0 
						&& (double)recursion.Initials[0] != 1E+30)
					{
						vtw = gasVol *(double)recursion.Initials[0];
					}
					else if(dinvTag != null)
						vtw = dinvTag.VTW;
					else
						vtw = gasVol;
					// The variable named hcost holds OCOST here. EOPN gets the converted
					// last-period INVT plus CDEC minus CINC, with OPEN as its RHS.
					double hcost = row["OCOST"];
					if(hcost != PimsTable.EMPTYVAL)
					{
						double cprice = row["CPRICE"];
						if(cprice == PimsTable.EMPTYVAL)
							cprice = 0.0;
						double OPEN = row["OPEN"];
						if(OPEN == PimsTable.EMPTYVAL)
							OPEN = 0.0;
						double TARG = row["TARG"];
						if(TARG == PimsTable.EMPTYVAL)
							TARG = 0.0;

						eopn = Model.pXLP.GetXLPEquation(
							Model.nameConcat(new string[]{"EOPN",row.Material,lastPeriod.Name,curDepot}));
						eopn.RHS = OPEN;
						inventor = Model.pXLP.MakeAddReturnVariable(
							Model.nameConcat(new string[]{"INVT",row.Material,lastPeriod.Name,curDepot}));
						// A material with IVol ≤ 0 in a volume row enters through the inverse
						// variable over gasVol, or 1/vtw. A material with IVol > 0 in a weight row
						// enters through the gravity variable times gasVol, or vtw. Any other row
						// enters with coefficient 1.
						if(dinvTag != null && dinvTag.IVol <= 0 && volumeBasis)
						{
							if(recursion != null)
							{
								xExtraInv = recursion.GetXlpVar(Model,nPeriods-1);
							}
							else
								xExtraInv = null;

							if(eopn != null && xExtraInv != null)
							{
								PimsRecursion recInverse = recursion.GetRecInverse(Model);
								idef = recInverse.GetXlpVar(Model,nPeriods-1);
								Model.pXLP.AddBilinearTerm(eopn, inventor,
									idef, 1.0/gasVol);                   
							}
							else if(eopn != null)
							{
								Model.NewXLPLinearNonZero(eopn, inventor,
									1.0/ vtw);                   
							}
						}
						else if(dinvTag != null && dinvTag.IVol > 0 && !volumeBasis)
						{
							if(recursion != null)
							{
								xExtraInv = recursion.GetXlpVar(Model,nPeriods-1);
							}
							else
								xExtraInv = null;

							if(eopn != null && xExtraInv != null)
							{
								Model.pXLP.AddBilinearTerm(eopn, inventor,
									xExtraInv, 1.0* gasVol);
							}
							else
							{
								Model.NewXLPLinearNonZero(eopn, inventor,
									1.0* vtw);
							}   
						}
						else
						{
							Model.NewXLPLinearNonZero(eopn, inventor,1.0);                   
						}
						//Cost disposal and inc variables are added to eopn
						inventor = Model.pXLP.MakeAddReturnVariable(
							Model.nameConcat(new string[]{"CDEC",row.Material,lastPeriod.Name,curDepot}));
						// CDEC costs OCOST per unit over the last period's length. It is capped at
						// 0 when CPRICE exceeds OCOST, and otherwise at OPEN, not below 0. CINC
						// earns CPRICE per unit. For example, OPEN 50, OCOST 8, CPRICE 5 and
						// length 10 give CDEC ≤ 50 at −0.8 and CINC at +0.5.
						if(cprice > hcost)
						{
							inventor.UpperBnd = 0.0;
						}
						else
						{
							inventor.UpperBnd = Math.Max(0.0,OPEN);
						}
						Model.NewXLPLinearNonZero(eopn, inventor,1.0);
						Model.NewXLPLinearNonZero(objrow, inventor,-hcost/lastPeriod.Length);
						inventor = Model.pXLP.MakeAddReturnVariable(
							Model.nameConcat(new string[]{"CINC",row.Material,lastPeriod.Name,curDepot}));
						Model.NewXLPLinearNonZero(eopn, inventor,-1.0);
						Model.NewXLPLinearNonZero(objrow, inventor,cprice/lastPeriod.Length);
					}
					// With AOCOST, the EOPN RHS becomes TARG·ACPRICE − OPEN·AOCOST, replacing the
					// RHS set above, and INVT enters scaled by −ACPRICE. For example, TARG 40,
					// ACPRICE 3, OPEN 50 and AOCOST 2 give 20.
					double aocost = row["AOCOST"];
					if(aocost != PimsTable.EMPTYVAL)
					{
						double acprice = row["ACPRICE"];
						if(acprice == PimsTable.EMPTYVAL)
							acprice = 0.0;
						double OPEN = row["OPEN"];
						if(OPEN == PimsTable.EMPTYVAL)
							OPEN = 0.0;
						double TARG = row["TARG"];
						if(TARG == PimsTable.EMPTYVAL)
							TARG = 0.0;

						eopn = Model.pXLP.GetXLPEquation(
							Model.nameConcat(new string[]{"EOPN",row.Material,lastPeriod.Name,curDepot}));
						eopn.RHS = TARG * acprice - OPEN * aocost;
						inventor = Model.pXLP.MakeAddReturnVariable(
							Model.nameConcat(new string[]{"INVT",row.Material,lastPeriod.Name,curDepot}));
						if(dinvTag != null && dinvTag.IVol <= 0 && volumeBasis)
						{
							if(recursion != null)
							{
								xExtraInv = recursion.GetXlpVar(Model,nPeriods-1);
							}
							else
								xExtraInv = null;

							if(eopn != null && xExtraInv != null)
							{
								PimsRecursion recInverse = recursion.GetRecInverse(Model);
								idef = recInverse.GetXlpVar(Model,nPeriods-1);
								Model.pXLP.AddBilinearTerm(eopn, inventor, idef, -acprice/gasVol);
							}
							else if(eopn != null)
							{
								Model.NewXLPLinearNonZero(eopn, inventor, -acprice / vtw);   
							}
						}
						else if(dinvTag != null && dinvTag.IVol > 0 
							&& !volumeBasis)
						{
							if(recursion != null)
							{
								xExtraInv = recursion.GetXlpVar(Model,nPeriods-1);
							}
							else
								xExtraInv = null;

							if(eopn != null && xExtraInv != null)
							{
								Model.pXLP.AddBilinearTerm(eopn, inventor, xExtraInv, -acprice * gasVol);
							}
							else
							{
								Model.NewXLPLinearNonZero(eopn, inventor, -acprice * vtw);
							}   
						}
						else
						{
							Model.NewXLPLinearNonZero(eopn, inventor, -acprice);   
						}
						//Cost disposal and inc variables are added to eopn
						inventor = Model.pXLP.MakeAddReturnVariable(
							Model.nameConcat(new string[]{"CDEC",row.Material,lastPeriod.Name,curDepot}));
						// CDEC is capped at 0, and neither variable gets an objective coefficient
						// in this branch.
						inventor.UpperBnd = 0.0;
						Model.NewXLPLinearNonZero(eopn, inventor,1.0);
						inventor = Model.pXLP.MakeAddReturnVariable(
							Model.nameConcat(new string[]{"CINC",row.Material,lastPeriod.Name,curDepot}));
						Model.NewXLPLinearNonZero(eopn, inventor,1.0);
					}
				}
			}
			// Each group's EINV row for every period gets the INVT of each member held at this
			// depot, converted to the group's basis, against the group's −INVT.
			foreach(PimsTableRow row in Rows)
			{
				Model.PeriodContext = null;
				if(row.Material.Value == null || row.User.Value == null)
					continue;
				PimsDepot depot = Model.Tags.Depots(row.User.Value);
				if(depot == null)
					continue;
				string curdepot = row.User.Value;
				PimsGroup material_group = Model.Tags.Groups(row.Material);
				if(material_group != null)
				{
					// A group with no members adds nothing.
					if(material_group.MemberList.Count == 0)
						continue;

					recursion = m_ParentModel.GetRecursion("SPG",row.Material);
					PimsTableRow pGuessRow = m_ParentModel.PGUESS.Rows[row.Material];
					PimsTableColumn pGuessCol  = m_ParentModel.PGUESS.Columns["SPG"];

					bool blnSPGFlag = false;
					if((volumeColumn != null && row[volumeColumn] != PimsTable.EMPTYVAL)||Model.Settings.VolumeBasis)
					{
						blnSPGFlag = true;
					}

					// gasVol is chosen per member, using GVTW for gas members.
					double gasVol = 0;
					int periodIndex = 0;

					foreach(PimsPeriod period in Model.Tags.PeriodTagList)
					{
						Model.PeriodContext = period;
						balance = Model.pXLP.FindEquationObject(
							Model.nameConcat(new string[]{"EINV",row.Material,period.Name,curdepot}));
						foreach(PimsMaterial member in material_group.MemberList)
						{
							//check "INVT" as required
							inventor1 = Model.pXLP.FindVariableObject(
								Model.nameConcat(new string[]{"INVT",member.Name,period.Name,curdepot}));
							// Members with no INVT for this period and depot are skipped.
							if(inventor1 == null)
								continue;
							
							gasVol = m_ParentModel.Settings.XVTW;
							if(member != null && member.IsGas)
								gasVol = m_ParentModel.Settings.GVTW;
							vtw = 1;
							// vtw for each member comes from the group's PGUESS, then the group's
							// SPG initial for this period, then the member's VTW.
							if(pGuessRow != null && pGuessCol != null 
								&& pGuessRow[pGuessCol] != 1E+30 
								&& Math.Abs(pGuessRow[pGuessCol]) != 999.0)
								vtw = gasVol * pGuessRow[pGuessCol];
							else if(recursion != null && recursion.Initials.Count > periodIndex 
								&& (double)recursion.Initials[periodIndex] != 1E+30)
							{
								vtw = gasVol *(double)recursion.Initials[periodIndex];
							}
							else
								vtw = member.VTW;

							// A member with IVol ≤ 0 in a volume group enters through the inverse
							// variable over gasVol, or 1/vtw. A member with IVol > 0 in a weight
							// group enters through gravity times gasVol, or vtw. Otherwise it
							// enters with coefficient 1.
							if(member.IVol <= 0 && blnSPGFlag)
							{
								if(recursion != null)
								{
									xExtraInv = recursion.GetXlpVar(Model,periodIndex);
								}
								else
									xExtraInv = null;

								if(balance != null && xExtraInv != null)
								{
									PimsRecursion recInverse = recursion.GetRecInverse(Model);
									idef = recInverse.GetXlpVar(Model,periodIndex);
									Model.pXLP.AddBilinearTerm(balance, inventor1,
										idef,1.0 / gasVol);    
								}
								else if(balance != null)
								{
									Model.NewXLPLinearNonZero(balance, inventor1,
										1.0/vtw); 
								}
							}
							else if(member.IVol > 0 && !blnSPGFlag)
							{
								if(recursion != null)
								{
									xExtraInv = recursion.GetXlpVar(Model,periodIndex);
								}
								else
									xExtraInv = null;

								if(balance != null && xExtraInv != null)
								{
									Model.pXLP.AddBilinearTerm(balance, inventor1,
										xExtraInv,1.0*gasVol);
								}
								else 
								{
									Model.NewXLPLinearNonZero(balance, inventor1,
										1.0*vtw);
								}
							}
							else
								Model.NewXLPLinearNonZero(balance, inventor1,1.0);                   
												
						}
						// periodIndex is 0-based, matching the recursion variable and Initials
						// indices used above.
						periodIndex = periodIndex + 1;
					}
				}
			}
			return returnCode;
		}
	}
}
