/*
 * Reads the BLNMIP table, whose rows are blends and whose columns are component materials
 * (optionally with a period suffix) or system keys registered by LoadSystemKeys. It turns the
 * table into per-period MIP structure in the model's ROWS and MIP tables. ParseColumnTag
 * classifies each column. ParseRowColTags then runs ProcessPeriodicity, which for PPIMS/XPIMS
 * models groups same-material columns under a base column. Validate defaults missing MAXVOL values
 * and, when BLNMIX has blend columns, reads BLNMIX to learn each blend's components and writes MIP
 * rows, link rows and limit rows, toggling the model's PeriodsActive and PeriodContext while it
 * does so.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	public class PimsTableBLNMIP : PimsTableStandard
	{
		public PimsTableBLNMIP(PimsModel Model, Array Data) : base(Model, "BLNMIP", Data)
		{
		}

		protected PimsTableBLNMIP()
		{
		}

		/// <summary>
		/// Sets m_Clone to an empty BLNMIP, built with the protected parameterless constructor,
		/// before delegating to the base replication.
		/// </summary>
		public override PimsTable ReplicateTable(string replicaName)
		{
			this.m_Clone = new PimsTableBLNMIP();
			return base.ReplicateTable(replicaName);
		}

		/// <summary>
		/// The row's material is Field[0]. With extended tags this relies on Field already holding
		/// an entry after the base call; otherwise the whole row name is appended as the tag field.
		/// </summary>
		public override void ParseRowTag(PimsTableRow pRow)
		{
			base.ParseRowTag(pRow);
			if (this.MainModel.Settings.ExtendedTags)
			{
				pRow.Material.Add(pRow.Field[0]);
				return;
			}
			pRow.Field.Add(pRow.Name);
			pRow.Material.Add(pRow.Field[0]);
		}

		/// <summary>
		/// Classifies a column as a system column, with SystemKey set and ColumnTypeCode taken from
		/// systemColumnKeys, or as a material column, and records any period. Material columns keep
		/// ColumnTypeCode -1, which the check below and ProcessColumnTagPeriodicity rely on.
		/// </summary>
		public override void ParseColumnTag(PimsTableColumn pCol)
		{
			base.ParseColumnTag(pCol);
			// Extended tags arrive pre-split: Field[0] is the key or material, and an optional
			// Field[1] is the period.
			if (this.MainModel.Settings.ExtendedTags)
			{
				if (this.systemColumnKeys.ContainsKey(pCol.Field[0]))
				{
					pCol.SystemKey.Value = pCol.Field[0];
					pCol.ColumnTypeCode = (int)this.systemColumnKeys[pCol.SystemKey.Value];
				}
				else
				{
					pCol.Material.Add(pCol.Field[0]);
				}
				if (pCol.Field.Count > 1)
				{
					pCol.Period.Value = pCol.Field[1];
					return;
				}
			}
			else
			{
				// An exact match on a system key gives a system column with no period.
				if (this.systemColumnKeys.ContainsKey(pCol.Name))
				{
					pCol.Field.Add(pCol.Name);
					pCol.SystemKey.Value = pCol.Name;
					pCol.ColumnTypeCode = (int)this.systemColumnKeys[pCol.SystemKey.Value];
				}
				else
				{
					string columnName = pCol.Name;
					// Otherwise the first key, in the dictionary's enumeration order, that
					// prefixes the name wins, and the rest of the name is the period. For example,
					// key "KEY" and name "KEY03" give period "03". The match is case-sensitive
					// under the model's English culture.
					foreach (string key in this.systemColumnKeys.Keys)
					{
						if (columnName.StartsWith(key, false, this.m_ParentModel.englishCulture))
						{
							pCol.Field.Add(key);
							pCol.SystemKey.Value = key;
							pCol.ColumnTypeCode = (int)this.systemColumnKeys[key];
							pCol.Period.Value = pCol.Name.Substring(key.Length);
							// Field[1] takes the period; writing past the end of Field grows it.
							pCol.Field[1] = pCol.Period.Value;
							break;
						}
					}
				}
				// ColumnTypeCode still -1 means no key matched. Names longer than three characters
				// split into a three-character material and a period, so "ABC12" gives material
				// "ABC" and period "12". Shorter names are a material with no period.
				if (pCol.ColumnTypeCode == -1)
				{
					if (pCol.Name.Length > 3)
					{
						pCol.Field.Add(pCol.Name.Substring(0, 3));
						pCol.Material.Add(pCol.Field[0]);
						pCol.Field.Add(pCol.Name.Substring(3));
						pCol.Period.Add(pCol.Field[1]);
						return;
					}
					pCol.Field.Add(pCol.Name);
					pCol.Material.Add(pCol.Field[0]);
				}
			}
		}

		/// <summary>
		/// Grouping by period needs every column parsed first, so it runs after the base pass.
		/// </summary>
		public override void ParseRowColTags()
		{
			base.ParseRowColTags();
			this.ProcessPeriodicity();
		}

		/// <summary>
		/// Each key is stored against its index in the model's Keys list, and ParseColumnTag copies
		/// that index into ColumnTypeCode.
		/// </summary>
		public override void LoadSystemKeys()
		{
			ArrayList keyIndexes = new ArrayList();
			keyIndexes.Add(77);
			keyIndexes.Add(78);
			foreach (int keyIndex in keyIndexes)
			{
				// Registers keys 77 and 78 of the model's key list in this table's dictionary, so a
				// second call with the same keys throws on the duplicate Add.
				this.systemColumnKeys.Add(this.m_ParentModel.Keys[keyIndex], keyIndex);
			}
		}

		/// <summary>
		/// Only a PPIMS parent model or an XPIMS main model gets periodicity; other model types
		/// skip both the base step and column grouping.
		/// </summary>
		public override void ProcessPeriodicity()
		{
			if (this.m_ParentModel.ModelType != PimsModelType.PPIMS && this.m_ParentModel.MainModel.ModelType != PimsModelType.XPIMS)
			{
				return;
			}
			base.ProcessPeriodicity();
			this.ProcessColumnTagPeriodicity();
		}

		/// <summary>
		/// Groups material columns by Material[0]. In a group of two or more, the base column is
		/// the last member with no period, or the first member if all have periods. It gets a
		/// Periodicity map from period to each periodic member, so ABC, ABC01 and ABC02 give ABC
		/// the map {01: ABC01, 02: ABC02}. Single-column groups get no map, and two members with
		/// the same period make Dictionary.Add throw.
		/// </summary>
		public void ProcessColumnTagPeriodicity()
		{
			// Repeating the model-type check makes a direct call do nothing for other model types
			// too.
			if (this.m_ParentModel.ModelType != PimsModelType.PPIMS && this.m_ParentModel.MainModel.ModelType != PimsModelType.XPIMS)
			{
				return;
			}
			Dictionary<string, List<PimsTableColumn>> materialColumns = new Dictionary<string, List<PimsTableColumn>>();
			foreach (PimsTableColumn column in this.Columns)
			{
				if (column.ColumnTypeCode == -1)
				{
					if (!materialColumns.ContainsKey(column.Material[0]))
					{
						List<PimsTableColumn> list = new List<PimsTableColumn>();
						list.Add(column);
						materialColumns.Add(column.Material[0], list);
					}
					else
					{
						materialColumns[column.Material[0]].Add(column);
					}
				}
			}
			foreach (KeyValuePair<string, List<PimsTableColumn>> keyValuePair in materialColumns)
			{
				List<PimsTableColumn> group = keyValuePair.Value;
				if (group.Count != 1)
				{
					PimsTableColumn baseColumn = null;
					foreach (PimsTableColumn candidate in group)
					{
						if (candidate.Period.Count == 0)
						{
							baseColumn = candidate;
						}
					}
					if (baseColumn == null)
					{
						baseColumn = group[0];
					}
					baseColumn.Periodicity = new Dictionary<string, PimsTableColumn>();
					foreach (PimsTableColumn periodColumn in group)
					{
						if (periodColumn.Period.Count != 0)
						{
							baseColumn.Periodicity.Add(periodColumn.Period[0], periodColumn);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns false whenever a MAXVOL value had to be defaulted, as well as when the base
		/// check fails. PeriodsActive is cleared before the base check and ends true only if the
		/// MIP structure below is written.
		/// </summary>
		public override bool Validate()
		{
			this.m_ParentModel.PeriodsActive = false;
			bool result = base.Validate();
			if (this.Rows.RowList.Count == 0)
			{
				return result;
			}
			PimsTableColumn specColumn = this.m_ParentModel.BLENDS.Columns["SPEC"];
			double defaultMaxVol = 100.0;
			PimsTableColumn maxVolColumn = this.Columns["MAXVOL"];
			// A missing MAXVOL column is added with 100 in every row and one table-level warning.
			if (maxVolColumn == null)
			{
				result = false;
				PimsMessage value = new PimsMessage("IDS_W661", new string[]
				{
					this.TableName
				}, "", "MAXVOL", new string[]
				{
					defaultMaxVol.ToString()
				});
				PimsSession.Singleton.PimsMessages.Add(value);
				maxVolColumn = this.AddColumn("MAXVOL");
				foreach (PimsTableRow row in this.Rows)
				{
					row[maxVolColumn] = defaultMaxVol;
				}
			}
			// Empty MAXVOL cells also become 100, with one warning per row.
			foreach (PimsTableRow row in this.Rows)
			{
				if (row[maxVolColumn] == PimsTable.EMPTYVAL)
				{
					row[maxVolColumn] = defaultMaxVol;
					result = false;
					PimsMessage value2 = new PimsMessage("IDS_W661", new string[]
					{
						this.TableName
					}, row.Name, maxVolColumn.Name, new string[]
					{
						defaultMaxVol.ToString()
					});
					PimsSession.Singleton.PimsMessages.Add(value2);
				}
			}
			// MIP structure is built only when BLNMIX defines at least one blend column.
			if (this.m_ParentModel.BLNMIX.Columns.ColumnList.Count == 0)
			{
				return result;
			}
			ArrayList mipMaterials = new ArrayList();
			PimsTable rows = this.m_ParentModel.ROWS;
			PimsTableColumn rhsColumn = rows.AddColumn("RHS");
			PimsTable mipTable = this.m_ParentModel.GetCreateTable("MIP");
			PimsTableColumn bvColumn = mipTable.AddColumn("BV");
			// Cell reads in this loop happen while PeriodContext names the current period; it is
			// reset to null after the loop.
			this.m_ParentModel.PeriodsActive = true;
			foreach (PimsPeriod pimsPeriod in this.m_ParentModel.Tags.PeriodTagList)
			{
				this.m_ParentModel.PeriodContext = pimsPeriod;
				// For a blend row with a MAXCOMP value, LMIP<blend><period> gets 1.0 on each
				// component's M column and the MAXCOMP value as RHS. With MAXCOMP 2 and three
				// components, it holds three 1.0 entries and RHS 2.
				PimsTableColumn maxCompColumn = this.Columns["MAXCOMP"];
				if (maxCompColumn != null)
				{
					foreach (PimsTableRow row in this.Rows)
					{
						if (row[maxCompColumn] != PimsTable.EMPTYVAL)
						{
							PimsTableColumn blendColumn = this.m_ParentModel.BLNMIX.Columns[row.Material.Value];
							if (blendColumn != null)
							{
								PimsTableRow limitRow = rows.AddRow(this.m_ParentModel.nameConcat(new string[]
								{
									"LMIP",
									blendColumn.Material.Value,
									pimsPeriod.PeriodName
								}), "MIP for " + blendColumn.Material.Value);
								limitRow[rhsColumn] = row[maxCompColumn];
								// Each component with a value in the blend's BLNMIX column gets a
								// MIP row with BV 1 and a link row L<blend><component><period>.
								// The link row holds 1.0 on B<component><blend><period> and
								// -MAXVOL on M, so MAXVOL 100 gives B − 100·M.
								foreach (PimsTableRow componentRow in this.m_ParentModel.BLNMIX.Rows)
								{
									if (componentRow[blendColumn] != PimsTable.EMPTYVAL)
									{
										PimsTableRow mipRow = mipTable.AddRow(this.m_ParentModel.nameConcat(new string[]
										{
											"M",
											componentRow.Material.Value,
											blendColumn.Material.Value
										}), string.Concat(new string[]
										{
											"MIP for ",
											componentRow.Material.Value,
											" in ",
											blendColumn.Material.Value
										}));
										mipRow[bvColumn] = 1.0;
										PimsTableColumn mipColumn = rows.AddColumn(this.m_ParentModel.nameConcat(new string[]
										{
											mipRow.Name,
											pimsPeriod.PeriodName
										}));
										PimsTableRow linkRow = rows.AddRow(this.m_ParentModel.nameConcat(new string[]
										{
											"L",
											blendColumn.Material.Value,
											componentRow.Material.Value,
											pimsPeriod.PeriodName
										}), string.Concat(new string[]
										{
											"MIP for ",
											componentRow.Material.Value,
											" in ",
											blendColumn.Material.Value
										}));
										linkRow[mipColumn] = -row[maxVolColumn];
										limitRow[mipColumn] = 1.0;
										PimsTableColumn blendVariableColumn = rows.AddColumn(this.m_ParentModel.nameConcat(new string[]
										{
											"B",
											componentRow.Material.Value,
											blendColumn.Material.Value,
											pimsPeriod.PeriodName
										}));
										linkRow[blendVariableColumn] = 1.0;
									}
								}
								// Recording the blend tells the second loop that MIP rows and link
								// rows already exist for it, so that loop adds only limit rows.
								mipMaterials.Add(row.Material.Value);
							}
						}
					}
				}
				// Each limit row L<component><blend><period> gets MAXVOL·pct·0.01 on M, -1 on B,
				// pct·0.01 on BVBL<blend><period> and RHS MAXVOL·pct·0.01. MAXVOL 100 and pct 20
				// give 20, -1, 0.2 and RHS 20. The pct value comes from this table's column named
				// after the component.
				foreach (PimsTableRow row in this.Rows)
				{
					PimsTableColumn blendColumn = this.m_ParentModel.BLNMIX.Columns[row.Material.Value];
					if (blendColumn != null)
					{
						if (mipMaterials.Contains(row.Material.Value))
						{
							foreach (PimsTableRow componentRow in this.m_ParentModel.BLNMIX.Rows)
							{
								if (componentRow[blendColumn] != PimsTable.EMPTYVAL)
								{
									PimsTableColumn percentColumn = this.Columns[componentRow.Material.Value];
									if (percentColumn != null && row[percentColumn] != PimsTable.EMPTYVAL)
									{
										PimsTableColumn matrixColumn = rows.AddColumn(this.m_ParentModel.nameConcat(new string[]
										{
											"M",
											componentRow.Material.Value,
											blendColumn.Material.Value,
											pimsPeriod.PeriodName
										}));
										PimsTableRow limitRow = rows.AddRow(this.m_ParentModel.nameConcat(new string[]
										{
											"L",
											componentRow.Material.Value,
											blendColumn.Material.Value,
											pimsPeriod.PeriodName
										}));
										limitRow[matrixColumn] = row[maxVolColumn] * row[percentColumn] * 0.01;
										matrixColumn = rows.AddColumn(this.m_ParentModel.nameConcat(new string[]
										{
											"B",
											componentRow.Material.Value,
											blendColumn.Material.Value,
											pimsPeriod.PeriodName
										}));
										limitRow[matrixColumn] = -1.0;
										matrixColumn = rows.AddColumn(this.m_ParentModel.nameConcat(new string[]
										{
											"BVBL",
											blendColumn.Material.Value,
											pimsPeriod.PeriodName
										}));
										limitRow[matrixColumn] = row[percentColumn] * 0.01;
										limitRow[rhsColumn] = row[maxVolColumn] * row[percentColumn] * 0.01;
									}
								}
							}
							continue;
						}
						// Blends without MAXCOMP build their MIP rows and link rows here. This
						// covers only components with a percent value, whereas the MAXCOMP path
						// covers every BLNMIX component.
						foreach (PimsTableRow componentRow in this.m_ParentModel.BLNMIX.Rows)
						{
							if (componentRow[blendColumn] != PimsTable.EMPTYVAL)
							{
								PimsTableColumn percentColumn = this.Columns[componentRow.Material.Value];
								if (percentColumn != null && row[percentColumn] != PimsTable.EMPTYVAL)
								{
									PimsTableRow mipRow = mipTable.AddRow(this.m_ParentModel.nameConcat(new string[]
									{
										"M",
										componentRow.Material.Value,
										blendColumn.Material.Value
									}));
									mipRow[bvColumn] = 1.0;
									PimsTableColumn matrixColumn = rows.AddColumn(this.m_ParentModel.nameConcat(new string[]
									{
										"M",
										componentRow.Material.Value,
										blendColumn.Material.Value,
										pimsPeriod.PeriodName
									}));
									PimsTableRow limitRow = rows.AddRow(this.m_ParentModel.nameConcat(new string[]
									{
										"L",
										componentRow.Material.Value,
										blendColumn.Material.Value,
										pimsPeriod.PeriodName
									}));
									limitRow[matrixColumn] = row[maxVolColumn] * row[percentColumn] * 0.01;
									PimsTableRow linkRow = rows.AddRow(this.m_ParentModel.nameConcat(new string[]
									{
										"L",
										blendColumn.Material.Value,
										componentRow.Material.Value,
										pimsPeriod.PeriodName
									}));
									linkRow[matrixColumn] = -row[maxVolColumn];
									matrixColumn = rows.AddColumn(this.m_ParentModel.nameConcat(new string[]
									{
										"B",
										componentRow.Material.Value,
										blendColumn.Material.Value,
										pimsPeriod.PeriodName
									}));
									limitRow[matrixColumn] = -1.0;
									linkRow[matrixColumn] = 1.0;
									matrixColumn = rows.AddColumn(this.m_ParentModel.nameConcat(new string[]
									{
										"BVBL",
										blendColumn.Material.Value,
										pimsPeriod.PeriodName
									}));
									limitRow[matrixColumn] = row[percentColumn] * 0.01;
									limitRow[rhsColumn] = row[maxVolColumn] * row[percentColumn] * 0.01;
								}
							}
						}
					}
				}
			}
			// Only this exit clears PeriodContext; PeriodsActive stays true.
			this.m_ParentModel.PeriodContext = null;
			return result;
		}
	}
}
