/*
 * Holds the BLNMIX table, whose columns are blends and whose rows are the components each blend
 * draws on, tagged by plain material names. Validate marks materials as consumed or produced and
 * drops rows and columns with unknown materials. It also warns about blends missing from BLENDS,
 * blends with no entries, blends feeding themselves, and SPEC blends fed by other blends. Generate
 * writes per blend and period either a single FBLN variable for formula blends, or volume (EVBL)
 * and weight (EWBL) equations over per-component B variables, plus quality equations for VPOOL
 * components. FindBlnMixRowNames lists one blend's components.
 */
using System;
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	public class PimsTableBLNMIX : PimsTableStandard
	{
		public PimsTableBLNMIX(PimsModel Model, Array Data) : base(Model, "BLNMIX", Data)
		{
		}

		protected PimsTableBLNMIX()
		{
		}

		/// <summary>
		/// Sets m_Clone to an empty BLNMIX from the protected constructor before delegating to the
		/// base replication.
		/// </summary>
		public override PimsTable ReplicateTable(string replicaName)
		{
			this.m_Clone = new PimsTableBLNMIX();
			return base.ReplicateTable(replicaName);
		}

		/// <summary>
		/// The base parsing is not called: the whole row name becomes Field[0] and the material, so
		/// no period is split off.
		/// </summary>
		public override void ParseRowTag(PimsTableRow pRow)
		{
			pRow.Field.Add(pRow.Name);
			pRow.Material.Value = pRow.Field[0];
		}

		/// <summary>
		/// Columns follow the same rule as rows.
		/// </summary>
		public override void ParseColumnTag(PimsTableColumn pCol)
		{
			pCol.Field.Add(pCol.Name);
			pCol.Material.Value = pCol.Field[0];
		}

		/// <summary>
		/// Returns false for unknown materials, blends missing from BLENDS, empty blends, or a
		/// blend listing itself. The SPEC warning at the end leaves the result unchanged.
		/// </summary>
		public override bool Validate()
		{
			bool flag = base.Validate();
			foreach (PimsTableRow row in this.Rows)
			{
				// Known row materials gain Consumed in TagMap[1]; unknown ones are warned about
				// and marked for deletion.
				PimsMaterial material = this.m_ParentModel.Tags.Materials((string)row.Material);
				if (material == null)
				{
					flag = false;
					PimsMessage value = new PimsMessage("IDS_W010", new string[]
					{
						this.TableName,
						this.m_ParentModel.BUY.TableName
					}, row.Name, "", new string[]
					{
						row.Name
					});
					PimsSession.Singleton.PimsMessages.Add(value);
					row.MarkRowForDelete = true;
				}
				else
				{
					material.TagMap[1] |= MaterialUsage.Consumed;
				}
			}
			// Columns are the produced side: known materials gain Produced, and unknown ones are
			// marked for deletion.
			foreach (PimsTableColumn column in this.Columns)
			{
				PimsMaterial material = this.m_ParentModel.Tags.Materials((string)column.Material);
				if (material == null)
				{
					flag = false;
					PimsMessage value2 = new PimsMessage("IDS_W015", new string[]
					{
						this.m_ParentModel.SELL.TableName
					}, "", column.Name, new string[]
					{
						column.Name
					});
					PimsSession.Singleton.PimsMessages.Add(value2);
					column.MarkColForDelete = true;
				}
				else
				{
					material.TagMap[1] |= MaterialUsage.Produced;
				}
			}
			// Marked rows and columns are removed here, so the checks below see only known
			// materials.
			this.ClearDeletedRowsAndColumns();
			foreach (PimsTableColumn curCol in this.Columns)
			{
				// A blend column must name a BLENDS row exactly, using case-sensitive ==. If it
				// does, it must also hold at least one non-empty cell.
				bool missing = true;
				foreach (PimsTableRow blendRow in this.m_ParentModel.BLENDS.Rows)
				{
					if (curCol.Name == blendRow.Name)
					{
						missing = false;
						break;
					}
				}
				if (missing)
				{
					flag = false;
					PimsMessage value3 = new PimsMessage("IDS_W100", new string[]
					{
						this.TableName
					}, "", curCol.Name, new string[]
					{
						curCol.Name
					});
					PimsSession.Singleton.PimsMessages.Add(value3);
				}
				else
				{
					missing = true;
					foreach (PimsTableRow row in this.Rows)
					{
						if (row[curCol] != PimsTable.EMPTYVAL)
						{
							missing = false;
							break;
						}
					}
					if (missing)
					{
						flag = false;
						PimsMessage value4 = new PimsMessage("IDS_E070", new string[]
						{
							this.TableName
						}, "", curCol.Name, new string[]
						{
							curCol.Name
						});
						PimsSession.Singleton.PimsMessages.Add(value4);
					}
				}
			}
			// The cell where a row meets the column of the same name would be a blend feeding
			// itself, so it must be empty. The break stops at the first name match.
			foreach (PimsTableRow curRow in this.Rows)
			{
				foreach (PimsTableColumn column in this.Columns)
				{
					if (column.Name == curRow.Name)
					{
						if (curRow[column] != PimsTable.EMPTYVAL)
						{
							flag = false;
							PimsMessage value5 = new PimsMessage("IDS_E015", new string[]
							{
								this.TableName
							}, curRow.Name, column.Name, new string[]
							{
								curRow.Name
							});
							PimsSession.Singleton.PimsMessages.Add(value5);
						}
						break;
					}
				}
			}
			// For each blend that also appears as a component row, every column that row feeds is
			// checked, and IDS_W917 is issued when both blends have a SPEC value in BLENDS.
			// Emptiness is tested here against the literal 1E+30.
			PimsTable table = this.m_ParentModel.BLENDS;
			PimsTableColumn specColumn = table.Columns["SPEC"];
			foreach (PimsTableColumn curCol in this.Columns)
			{
				PimsTableRow blendRow = table.Rows[curCol.Name];
				foreach (PimsTableRow row in this.Rows)
				{
					if (curCol.Name == row.Name)
					{
						foreach (PimsTableColumn otherColumn in this.Columns)
						{
							PimsTableRow otherBlendRow = table.Rows[otherColumn.Name];
							if (row[otherColumn] != 1E+30)
							{
								if (specColumn != null && blendRow != null && otherBlendRow != null && blendRow[specColumn] != 1E+30 && otherBlendRow[specColumn] != 1E+30)
								{
									PimsMessage value6 = new PimsMessage("IDS_W917", new string[]
									{
										"BLNMIX"
									}, row.Name, curCol.Name, new string[]
									{
										row.Name,
										otherColumn.Name
									});
									PimsSession.Singleton.PimsMessages.Add(value6);
								}
							}
						}
						break;
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Returns the base result unchanged and adds nothing when the table has neither rows nor
		/// columns. BLNXXX is optional; when present, its SPG column overrides a component's VTW.
		/// </summary>
		public override bool Generate()
		{
			bool result = base.Generate();
			if (this.Rows.RowList.Count == 0 && this.Columns.ColumnList.Count == 0)
			{
				return result;
			}
			PimsTable table = this.m_ParentModel.GetTable("BLNXXX");
			PimsTableColumn spgColumn = null;
			if (table != null)
			{
				spgColumn = table.Columns["SPG"];
			}
			// Column names are looked up as materials with no null check. objLblBase is the blend
			// name, plus the period name for periodic models, plus the model name, and suffixes
			// every label below. periodIndex counts periods from 0 to pick the per-period balance
			// equation.
			foreach (PimsTableColumn curCol in this.Columns)
			{
				PimsMaterial pimsMaterial = this.m_ParentModel.Tags.Materials(curCol.Name);
				int periodIndex = -1;
				foreach (PimsPeriod pimsPeriod in this.m_ParentModel.Tags.PeriodTagList)
				{
					periodIndex++;
					string objLblBase = pimsMaterial.Name;
					if (this.m_ParentModel.IsPeriodic)
					{
						objLblBase = this.m_ParentModel.nameConcat(new string[]
						{
							objLblBase,
							pimsPeriod.Name
						});
					}
					objLblBase = this.m_ParentModel.nameConcat(new string[]
					{
						objLblBase,
						this.m_ParentModel.Name
					});
					XLPEquation balanceEqn = pimsMaterial.GetBalanceEqn(this.m_ParentModel, periodIndex);
					// A formula blend puts -1 on FBLN<base> in its own balance. Each component's
					// balance gets the raw cell value under VolumeBasis, component IVol 1, or both
					// IVols at most 0. When the component's IVol is at most 0 and the blend's is
					// positive, the value is scaled by vtw, or becomes a bilinear term with the
					// component's SPG recursion variable.
					if (pimsMaterial.BlendType == BlendType.Formula)
					{
						XLPVariable formulaVariable = this.m_ParentModel.pXLP.GetXLPVariable(this.m_ParentModel.nameConcat(new string[]
						{
							"FBLN",
							objLblBase
						}));
						this.m_ParentModel.NewXLPLinearNonZero(balanceEqn, formulaVariable, -1.0);
						foreach (PimsTableRow curRow in curCol.SparseRowEntries)
						{
							PimsMaterial component = this.m_ParentModel.Tags.Materials(curRow.Name);
							// vtw starts as the component's VTW. A BLNXXX SPG value, sought under
							// the row's tag plus period name first and then the tag alone,
							// replaces it with SPG times GVTW for gas or XVTW otherwise. SPG 0.8
							// with a factor of 1.0 gives 0.8.
							double densityFactor = this.m_ParentModel.Settings.XVTW;
							if (component != null && component.IsGas)
							{
								densityFactor = this.m_ParentModel.Settings.GVTW;
							}
							double vtw = component.VTW;
							if (table != null)
							{
								PimsTableRow spgRow = table.Rows[this.m_ParentModel.nameConcat(new string[]
								{
									curRow.Field[0],
									pimsPeriod.PeriodName
								})];
								if (spgRow == null)
								{
									spgRow = table.Rows[curRow.Field[0]];
								}
								if (spgRow != null && spgColumn != null && spgRow[spgColumn] != PimsTable.EMPTYVAL)
								{
									vtw = spgRow[spgColumn] * densityFactor;
								}
							}
							balanceEqn = component.GetBalanceEqn(this.m_ParentModel, periodIndex);
							if (this.m_ParentModel.Settings.VolumeBasis || component.IVol == 1)
							{
								this.m_ParentModel.NewXLPLinearNonZero(balanceEqn, formulaVariable, curRow[curCol]);
							}
							else if (component.IVol <= 0)
							{
								if (pimsMaterial.IVol <= 0)
								{
									this.m_ParentModel.NewXLPLinearNonZero(balanceEqn, formulaVariable, curRow[curCol]);
								}
								else
								{
									PimsRecursion recursion = this.m_ParentModel.GetRecursion("SPG", component.Name);
									if (recursion == null)
									{
										this.m_ParentModel.NewXLPLinearNonZero(balanceEqn, formulaVariable, curRow[curCol] * vtw);
									}
									else
									{
										XLPVariable curVal = recursion.GetXlpVar(this.m_ParentModel, periodIndex);
										this.m_ParentModel.AddBilinearTerm(balanceEqn, formulaVariable, curVal, curRow[curCol] * densityFactor);
									}
								}
							}
						}
						continue;
					}
					// The blend's balance takes -1 on BVBL when VolumeBasis is set or the blend's
					// IVol is positive, and on BWBL otherwise. Both variables are built below
					// either way.
					XLPVariable blendVariable;
					if (this.m_ParentModel.Settings.VolumeBasis)
					{
						blendVariable = this.m_ParentModel.pXLP.GetXLPVariable(this.m_ParentModel.nameConcat(new string[]
						{
							"BVBL",
							objLblBase
						}));
						this.m_ParentModel.NewXLPLinearNonZero(balanceEqn, blendVariable, -1.0);
					}
					else if (pimsMaterial.IVol <= 0)
					{
						blendVariable = this.m_ParentModel.pXLP.GetXLPVariable(this.m_ParentModel.nameConcat(new string[]
						{
							"BWBL",
							objLblBase
						}));
						this.m_ParentModel.NewXLPLinearNonZero(balanceEqn, blendVariable, -1.0);
					}
					else
					{
						blendVariable = this.m_ParentModel.pXLP.GetXLPVariable(this.m_ParentModel.nameConcat(new string[]
						{
							"BVBL",
							objLblBase
						}));
						this.m_ParentModel.NewXLPLinearNonZero(balanceEqn, blendVariable, -1.0);
					}
					blendVariable = this.m_ParentModel.pXLP.MakeAddReturnVariable(this.m_ParentModel.nameConcat(new string[]
					{
						"BVBL",
						objLblBase
					}));
					// For recursed blends, RVBL links QVBL and BVBL with coefficients 1 and -1.
					// RWBL does the same for the weight pair further down.
					if (pimsMaterial.IsRecursed)
					{
						XLPEquation recursionEqn = this.m_ParentModel.pXLP.GetXLPEquation(this.m_ParentModel.nameConcat(new string[]
						{
							"RVBL",
							objLblBase
						}));
						this.m_ParentModel.NewXLPLinearNonZero(recursionEqn, blendVariable, -1.0);
						XLPVariable recursionVariable = this.m_ParentModel.pXLP.GetXLPVariable(this.m_ParentModel.nameConcat(new string[]
						{
							"QVBL",
							objLblBase
						}));
						this.m_ParentModel.NewXLPLinearNonZero(recursionEqn, recursionVariable, 1.0);
					}
					// EVBL holds 1 on BVBL and -1 on each B<component><base>. Components with
					// positive IVol also get 1 on that B variable in their own balance.
					XLPEquation equation = this.m_ParentModel.pXLP.GetXLPEquation(this.m_ParentModel.nameConcat(new string[]
					{
						"EVBL",
						objLblBase
					}));
					this.m_ParentModel.NewXLPLinearNonZero(equation, blendVariable, 1.0);
					foreach (PimsTableRow curRow in curCol.SparseRowEntries)
					{
						PimsMaterial component = this.m_ParentModel.Tags.Materials(curRow.Name);
						blendVariable = this.m_ParentModel.pXLP.GetXLPVariable(this.m_ParentModel.nameConcat(new string[]
						{
							"B",
							component.Name,
							objLblBase
						}));
						this.m_ParentModel.NewXLPLinearNonZero(equation, blendVariable, -1.0);
						if (component.IVol > 0)
						{
							XLPEquation componentEqn = component.GetBalanceEqn(this.m_ParentModel, periodIndex);
							this.m_ParentModel.NewXLPLinearNonZero(componentEqn, blendVariable, 1.0);
						}
					}
					blendVariable = this.m_ParentModel.pXLP.MakeAddReturnVariable(this.m_ParentModel.nameConcat(new string[]
					{
						"BWBL",
						objLblBase
					}));
					if (pimsMaterial.IsRecursed)
					{
						XLPEquation recursionEqn = this.m_ParentModel.pXLP.GetXLPEquation(this.m_ParentModel.nameConcat(new string[]
						{
							"RWBL",
							objLblBase
						}));
						this.m_ParentModel.NewXLPLinearNonZero(recursionEqn, blendVariable, -1.0);
						XLPVariable recursionVariable = this.m_ParentModel.pXLP.GetXLPVariable(this.m_ParentModel.nameConcat(new string[]
						{
							"QWBL",
							objLblBase
						}));
						this.m_ParentModel.NewXLPLinearNonZero(recursionEqn, recursionVariable, 1.0);
					}
					// EWBL holds 1 on BWBL and -vtw on each component's B variable, or a bilinear
					// term with the SPG recursion variable and -densityFactor. With vtw 0.8, a B
					// variable contributes -0.8. Components with IVol at most 0 get the matching
					// positive term in their balance.
					equation = this.m_ParentModel.pXLP.GetXLPEquation(this.m_ParentModel.nameConcat(new string[]
					{
						"EWBL",
						objLblBase
					}));
					this.m_ParentModel.NewXLPLinearNonZero(equation, blendVariable, 1.0);
					foreach (PimsTableRow curRow in curCol.SparseRowEntries)
					{
						PimsMaterial component = this.m_ParentModel.Tags.Materials(curRow.Name);
						// Same vtw derivation as in the formula branch.
						double densityFactor = this.m_ParentModel.Settings.XVTW;
						if (component != null && component.IsGas)
						{
							densityFactor = this.m_ParentModel.Settings.GVTW;
						}
						double vtw = component.VTW;
						if (table != null)
						{
							PimsTableRow spgRow = table.Rows[this.m_ParentModel.nameConcat(new string[]
							{
								curRow.Field[0],
								pimsPeriod.PeriodName
							})];
							if (spgRow == null)
							{
								spgRow = table.Rows[curRow.Field[0]];
							}
							if (spgRow != null && spgColumn != null && spgRow[spgColumn] != PimsTable.EMPTYVAL)
							{
								vtw = spgRow[spgColumn] * densityFactor;
							}
						}
						blendVariable = this.m_ParentModel.pXLP.MakeAddReturnVariable(this.m_ParentModel.nameConcat(new string[]
						{
							"B",
							component.Name,
							objLblBase
						}));
						PimsRecursion recursion = this.m_ParentModel.GetRecursion("SPG", component.Name);
						if (recursion == null)
						{
							this.m_ParentModel.NewXLPLinearNonZero(equation, blendVariable, -vtw);
							if (component.IVol <= 0)
							{
								XLPEquation componentEqn = component.GetBalanceEqn(this.m_ParentModel, periodIndex);
								this.m_ParentModel.NewXLPLinearNonZero(componentEqn, blendVariable, vtw);
							}
						}
						else
						{
							XLPVariable curVal = recursion.GetXlpVar(this.m_ParentModel, periodIndex);
							this.m_ParentModel.AddBilinearTerm(equation, blendVariable, curVal, -densityFactor);
							if (component.IVol <= 0)
							{
								XLPEquation componentEqn = component.GetBalanceEqn(this.m_ParentModel, periodIndex);
								this.m_ParentModel.AddBilinearTerm(componentEqn, blendVariable, curVal, densityFactor);
							}
						}
						// Components that are VPOOL rows also feed quality equations. The pool
						// name is changeCase of the row name, or "LC_" plus the name under
						// extended tags.
						PimsTableRow poolRow = this.m_ParentModel.VPOOL.Rows[curRow.Name];
						if (poolRow != null)
						{
							string poolName = curRow.Name;
							if (!this.MainModel.Settings.ExtendedTags)
							{
								poolName = this.m_ParentModel.changeCase(curRow.Name, curRow.Name.Length);
							}
							else
							{
								poolName = "LC_" + curRow.Name;
							}
							foreach (PimsTableColumn curCell in poolRow.SparseColumnEntries)
							{
								// A VPNOT cell of exactly 0.0, at row "S" plus the lowercased
								// blend name and the quality's column, skips that quality for this
								// blend. A missing table, row or column skips nothing.
								PimsTable vpnotTable = this.m_ParentModel.GetTable("VPNOT");
								if (vpnotTable != null)
								{
									PimsTableColumn vpnotColumn = vpnotTable.Columns[curCell.Name];
									PimsTableRow vpnotRow = vpnotTable.Rows[this.m_ParentModel.nameConcat(new string[]
									{
										"S",
										curCol.Name.ToLower()
									})];
									if (vpnotRow != null && vpnotColumn != null && vpnotRow[vpnotColumn] == 0.0)
									{
										continue;
									}
								}
								// Three equations share the component's B variable:
								// E<quality><blend>, E<pool><quality> and G<pool><blend>. Each
								// label gets the period name when periodic, then the model name.
								string label = this.m_ParentModel.nameConcat(new string[]
								{
									"E",
									curCell.Name,
									curCol.Name
								});
								if (this.m_ParentModel.IsPeriodic)
								{
									label = this.m_ParentModel.nameConcat(new string[]
									{
										label,
										pimsPeriod.Name
									});
								}
								label = this.m_ParentModel.nameConcat(new string[]
								{
									label,
									this.m_ParentModel.Name
								});
								XLPEquation blendQualityEqn = this.m_ParentModel.pXLP.MakeAddReturnEquation(label);
								label = this.m_ParentModel.nameConcat(new string[]
								{
									"E",
									poolName,
									curCell.Name
								});
								if (this.m_ParentModel.IsPeriodic)
								{
									label = this.m_ParentModel.nameConcat(new string[]
									{
										label,
										pimsPeriod.Name
									});
								}
								label = this.m_ParentModel.nameConcat(new string[]
								{
									label,
									this.m_ParentModel.Name
								});
								XLPEquation poolQualityEqn = this.m_ParentModel.pXLP.MakeAddReturnEquation(label);
								label = this.m_ParentModel.nameConcat(new string[]
								{
									"G",
									poolName,
									curCol.Name
								});
								if (this.m_ParentModel.IsPeriodic)
								{
									label = this.m_ParentModel.nameConcat(new string[]
									{
										label,
										pimsPeriod.Name
									});
								}
								label = this.m_ParentModel.nameConcat(new string[]
								{
									label,
									this.m_ParentModel.Name
								});
								XLPEquation poolBlendEqn = this.m_ParentModel.pXLP.MakeAddReturnEquation(label);
								// Coefficients are 1, 1 and 100 on volume basis. Otherwise they
								// are vtw, vtw and 100·vtw, or bilinear terms with the SPG
								// recursion variable using densityFactor and 100·densityFactor.
								if (this.m_ParentModel.Settings.VolumeBasis)
								{
									this.m_ParentModel.NewXLPLinearNonZero(blendQualityEqn, blendVariable, 1.0);
									this.m_ParentModel.NewXLPLinearNonZero(poolQualityEqn, blendVariable, 1.0);
									this.m_ParentModel.NewXLPLinearNonZero(poolBlendEqn, blendVariable, 100.0);
								}
								else if (recursion == null)
								{
									this.m_ParentModel.NewXLPLinearNonZero(blendQualityEqn, blendVariable, vtw);
									this.m_ParentModel.NewXLPLinearNonZero(poolQualityEqn, blendVariable, vtw);
									this.m_ParentModel.NewXLPLinearNonZero(poolBlendEqn, blendVariable, 100.0 * vtw);
								}
								else
								{
									XLPVariable curVal = recursion.GetXlpVar(this.m_ParentModel, periodIndex);
									this.m_ParentModel.AddBilinearTerm(blendQualityEqn, blendVariable, curVal, densityFactor);
									this.m_ParentModel.AddBilinearTerm(poolQualityEqn, blendVariable, curVal, densityFactor);
									this.m_ParentModel.AddBilinearTerm(poolBlendEqn, blendVariable, curVal, 100.0 * densityFactor);
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null, not an empty list, when no row has a positive value in targetColumn or
		/// when this table's name is not BLNMIX. Each entry is the row name, one backslash, then
		/// the row text.
		/// </summary>
		public List<string> FindBlnMixRowNames(PimsTableColumn targetColumn)
		{
			List<string> list = null;
			if (this.TableName == "BLNMIX")
			{
				foreach (PimsTableRow pimsTableRow in this.Rows)
				{
					double num = pimsTableRow[targetColumn];
					if (num != PimsTable.EMPTYVAL && num > 0.0)
					{
						if (list == null)
						{
							list = new List<string>();
						}
						list.Add(pimsTableRow.Name + "\\" + pimsTableRow.Text);
					}
				}
			}
			return list;
		}
	}
}
