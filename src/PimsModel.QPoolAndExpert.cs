/*
 * Builds the QPOOL table of pooled crude-cut quantities and averaged qualities from each crude
 * unit's assay table. It then overlays PGUESS values and appends PCALC-derived rows. Other methods
 * cross-check the blend tables (PBLNMIX, PBLNSPEC, BLNSPEC, ACCUQUAL, BLNMIX, BLNXXX) and post
 * warnings or errors to PimsSession.Singleton.PimsMessages. SetExpert loads EXPERT rows into
 * Tags.ExpertTagList and Tags.ExpertTagHash, and RunExpert then consumes them. RunExpert first
 * uses CheckWildcard to expand wildcard rules into one rule per period, then evaluates each rule
 * and writes its value when the condition holds.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using BelneLia.Psc.PimsModelContainer;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	public partial class PimsModel: PimsGlobalObject
	{

		// Public Member Functions

		public void BuildQPOOL()
		{
			// comp is the SystemKey that marks quantity rows and the prefix of the density row
			// lookup. When Settings.VolumeBasis is false it switches to Keys[45] and the flags
			// swap so that TrueVolume is set.
			PimsTableCustom qpool = null;
			string comp = Keys[42];
			bool TrueWeight = true;
			bool TrueVolume = false;
			if (this.Settings.VolumeBasis == false)
			{
				comp = Keys[45];
				TrueWeight = false;
				TrueVolume = true;
			}
			// QPOOL is created only when at least one crude unit tag exists; otherwise the method
			// returns before touching PGUESS or PCALC.
			if (this.Tags.CrudeUnitTagList.Count > 0)
			{
				qpool = this.CreateCustomTable("QPOOL");
				// volume and weight hold the summed quantities that later divide the summed
				// qualities into averages.
				qpool.AddColumn("volume");
				qpool.AddColumn("weight");
			}

			if (qpool == null) return;

			foreach (PimsCrudeUnit cuTag in this.Tags.CrudeUnitTagList)
			{
				// Each crude unit is read through the table named by its ZAssay; a unit whose
				// table is absent contributes nothing.
				PimsTable cuTable = this.GetTable(cuTag.ZAssay.TableName);
				if (cuTable != null)
				{
					foreach (PimsTableRow cuRow in cuTable.Rows)
					{
						PimsTableRow qpRow = null;

						// Rows keyed Keys[16] are summed into quality columns; rows keyed comp or
						// Keys[8] (the branch further down) are summed into volume and weight.
						if (cuRow.SystemKey.Value == Keys[16])
						{
							PimsCrudeCut cutTag = null;
							// Linear search for the crude cut named by the row's material; rows
							// with no matching cut are ignored.
							foreach (PimsCrudeCut cutTest in cuTag.CrudeCuts)
							{
								if (cutTest.Name == cuRow.Material.Value)
								{
									cutTag = cutTest;
									break;
								}
							}

							if (cutTag != null)
							{
								// The QPOOL row name comes from segregateCut on the cut name and
								// pool number, so several assay rows can add into the same QPOOL
								// row.
								string qpName = segregateCut(cutTag.Name, cutTag.PoolNumber);
								qpRow = qpool.AddRow(qpName);

								PimsQuality propTag = this.Tags.Qualities(cuRow.Quality.Value);
								// Unknown qualities are skipped, and so is the quality named "FVT"
								// when Settings.SCD_Enabled is set.
								if (propTag != null && !(Settings.SCD_Enabled && propTag.Name == "FVT"))
								{
									bool TargetWeight = propTag.WeightQuality;
									bool checkFlag = false;

									PimsTableColumn qpColProp = qpool.AddColumn(propTag.Name);

									// A cell still at 1.0E+30 is zeroed so += can accumulate.
									// checkFlag remembers this, so the cell can be put back to
									// 1.0E+30 if no charge adds to it.
									if (qpRow[qpColProp] == 1.0E+30)
									{
										qpRow[qpColProp] = 0.0;
										checkFlag = true;
									}

									// The quantity row for the same material is looked up with
									// comp first, then with Keys[8]; without either, no charge is
									// summed for this quality row.
									PimsTableRow densityRow = cuTable.Rows[nameConcat(comp, cuRow.Material)];

									if (densityRow == null)
									{
										densityRow = cuTable.Rows[nameConcat(Keys[8], cuRow.Material)];
									}

									if (densityRow != null)
									{
										// The "I"+"SPG"+material row supplies a per-charge factor;
										// a missing row or an empty cell gives 1.0.
										PimsTableRow sgiRow = cuTable.Rows[nameConcat("I", "SPG", cuRow.Material)];

										foreach (PimsCrudeUnitTagValue buTag in cuTag.CrudeCharges)
										{
											// Charges listed in disableTagList or with a zero
											// value are left out of every sum.
											if (!this.disableTagList.Contains(buTag.TagName) &&
												buTag.TagValue != 0.0)
											{
												double density = densityRow[buTag.TagName];

												if (density != 1.0E+30 && density != 0.0)
												{
													double property = cuRow[buTag.TagName];
													if (property != 1.0E+30)
													{
														if (cuRow.Quality.Value == "API")
														{
															// API is converted to specific gravity before
															// blending and converted back after averaging. For
															// example, API 30 gives 141.5/161.5 ≈ 0.876.
															property = 141.5 / (property + 131.5);
														}

														double refSGI = 1.0 ;
														if (sgiRow != null)
														{
															refSGI = sgiRow[buTag.TagName];
														}

														if (refSGI == 1.0E+30) refSGI = 1.0;

														// A weight quality on a weight basis is multiplied
														// by the factor, and a volume quality on a volume
														// basis is divided by it. Any other pairing leaves
														// the property unchanged.
														if (TargetWeight && TrueWeight)
														{
															property = property * refSGI;
														 }
														else
														{
															if (!TargetWeight && TrueVolume)
															{
																property = property / refSGI;
															}
														}

														// The sum is charge × quantity × property. For
														// example, charge 10, quantity 0.2 and property
														// 0.876 add 1.752.
														qpRow[qpColProp] += buTag.TagValue * density * property;

														checkFlag = false;
													}
												}
											}
										}
										if (checkFlag && qpRow[qpColProp] == 0.0)
										{
											qpRow[qpColProp] = 1.0E+30;
										}
									}
								}
							}
						}
						else if (cuRow.SystemKey.Value == comp || cuRow.SystemKey.Value == Keys[8])
						{
							PimsCrudeCut cutTag = null;
							foreach (PimsCrudeCut cutTest in cuTag.CrudeCuts)
							{
								if (cutTest.Name == cuRow.Material.Value)
								{
									cutTag = cutTest;
									break;
								}
							}

							if (cutTag != null)
							{
								string qpName = segregateCut(cutTag.Name, cutTag.PoolNumber);
								qpRow = qpool.AddRow(qpName);

								// Empty markers are zeroed so the += below starts from 0.
								if (qpRow["volume"] == 1.0E+30)
								{
									qpRow["volume"] = 0.0;
								}

								if (qpRow["weight"] == 1.0E+30)
								{
									qpRow["weight"] = 0.0;
								}

								PimsTableRow sgiRow = cuTable.Rows[nameConcat("I", "SPG", cuRow.Material)];

								foreach (PimsCrudeUnitTagValue buTag in cuTag.CrudeCharges)
								{
									if (!this.disableTagList.Contains(buTag.TagName) &&
										buTag.TagValue != 0.0)
									{
										double density = cuRow[buTag.TagName];

										if (density != 1.0E+30 && density != 0.0)
										{
											double refSGI = 1.0 ;
											if (sgiRow != null)
											{
												refSGI = sgiRow[buTag.TagName];
											}

											if (refSGI == 1.0E+30) refSGI = 1.0;

											// On the weight basis the row value counts as volume
											// and is scaled by the factor for weight; otherwise it
											// counts as weight and is divided for volume. For
											// example, charge 10, value 0.2 and factor 0.9 give
											// volume 2 and weight 1.8 on the weight basis.
											if (TrueWeight)
											{
												qpRow["volume"] += buTag.TagValue * density;
												qpRow["weight"] += buTag.TagValue * density * refSGI;
											}
											else
											{
												qpRow["volume"] += buTag.TagValue * density / refSGI;
												qpRow["weight"] += buTag.TagValue * density;
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Rows with volume or weight below 0.000001 have every quality cell set to 1.0E+30, so
			// the averaging pass below skips them.
			foreach (PimsTableRow pRow in qpool.Rows)
			{
				if (pRow["volume"] < 0.000001 || pRow["weight"] < 0.000001)
				{
					foreach (PimsTableColumn pCol in qpool.Columns)
					{
						if (pCol.Name != "volume" && pCol.Name != "weight" && pRow[pCol] != 1.0E+30)
						{
							pRow[pCol] = 1.0E+30;
						}
					}
				}
			}

			if (qpool == null) return;

			// Each summed quality becomes an average by dividing by weight for weight qualities
			// and by volume otherwise. For example, 1.752 / 2 = 0.876, which for API becomes
			// 141.5/0.876 − 131.5 ≈ 30.
			foreach (PimsTableColumn pCol in qpool.Columns)
			{
				if (pCol.Name != "volume" && pCol.Name != "weight")
				{
					PimsQuality propTag = this.Tags.Qualities(pCol.Name);
					if (propTag != null)
					{
						bool TargetWeight = propTag.WeightQuality;

						foreach (PimsTableRow pRow in qpool.Rows)
						{
							if (pRow[pCol] != 1.0E+30 && pRow[pCol] != 0.0 &&
								pRow["volume"] != 1.0E+30 && pRow["volume"] != 0.0)
							{
								if (TargetWeight)
								{
									pRow[pCol] = pRow[pCol] / pRow["weight"];
								}
								else
								{
									pRow[pCol] = pRow[pCol] / pRow["volume"];
								}

								if (pCol.Name == "API")
								{
									pRow[pCol] = 141.5 / pRow[pCol] - 131.5;
								}
							}
						}
					}
				}
			}

			// PGUESS runs after averaging, so its values replace the averaged results directly.
			// Any cell other than 1.0E+30 or 999.0 overwrites the QPOOL cell with the same row and
			// column names; names absent from QPOOL are ignored.
			foreach (PimsTableRow pgRow in PGUESS.Rows)
			{
				foreach (PimsTableColumn pgCol in PGUESS.Columns)
				{
					if (pgRow[pgCol] != 1.0E+30 && pgRow[pgCol] != 999.0)
					{
						PimsTableRow qpSRow = qpool.Rows[pgRow.Name];
						if (qpSRow != null)
						{
							PimsTableColumn qpSCol = qpool.Columns[pgCol.Name];
							if (qpSCol != null)
							{
								qpSRow[qpSCol] = pgRow[pgCol];
							}
						}
					}
				}
			}

			// Each PCALC row names a reference QPOOL row in Field[1]. For every sparse column that
			// QPOOL also has with a value, a row named Field[0] receives the PCALCB base (0 when
			// absent) plus factor × reference. For example, base 0.05 + 1.1 × 0.876 = 1.0136.
			foreach (PimsTableRow pcRow in PCALC.Rows)
			{
				PimsTableRow refQPoolRow = null;
				if (pcRow.Field[1] != null)
				{
					refQPoolRow = qpool.Rows[pcRow.Field[1]];
				}
				if (refQPoolRow != null)
				{
					foreach (PimsTableColumn pcCol in pcRow.SparseColumnEntries)
					{
						PimsTableColumn qpCol = qpool.Columns[pcCol.Name];
						if (qpCol != null && refQPoolRow[qpCol] != 1.0E+30)
						{
							double pcBaseValue = 0.0;
							if (this.HaveTable("PCALCB"))
							{
								PimsTableRow pcbBaseRow = PCALCB.Rows[pcRow.Name];
								if (pcbBaseRow != null)
								{
									PimsTableColumn pcbBaseCol = PCALCB.Columns[pcCol.Name];
									if (pcbBaseCol != null && pcbBaseRow[pcbBaseCol] != 1.0E+30)
									{
										pcBaseValue = pcbBaseRow[pcbBaseCol];
									}
								}
							}

							string comments = pcRow.Field[0] + " in terms of " + pcRow.Field[1];
							// These rows are added after the PGUESS overlay, so PGUESS never
							// overrides them.
							PimsTableRow pcSRow = qpool.AddRow(pcRow.Field[0], comments);
							pcSRow[qpCol] = pcBaseValue + pcRow[pcCol] * refQPoolRow[qpCol];
						}
					}
				}
			}
		}

		public void CheckPBLNSPECdata()
		{
			// Without PBLNPER, PBLNMIX and PBLNSPEC are cleared; ACCUQUAL is cleared too unless
			// GBLNPER exists. With PBLNPER, the cross-check below runs only when both PBLNMIX and
			// PBLNSPEC exist.
			if (this.HaveTable("PBLNPER"))
			{
				if (this.HaveTable("PBLNMIX") && this.HaveTable("PBLNSPEC"))
				{
					//Confirm consistency between PBLNMIX, PBLNSPEC and BLNSPEC
					foreach (PimsTableRow pgRow in PBLNMIX.Rows)
					{
						foreach (PimsTableColumn pgCol in PBLNMIX.Columns)
						{
							// Columns already marked for deletion are skipped, so each missing
							// PBLNSPEC column is reported once (W605) and then dropped.
							if (!pgCol.MarkColForDelete && pgRow[pgCol] != 1.0E+30)
							{
								PimsTableColumn pgsCol = PBLNSPEC.Columns[pgCol.Name];
								if (pgsCol == null)
								{
									PimsMessage message = new PimsMessage("IDS_W605", new String[] { "PBLNSPEC", "PBLNMIX" },pgRow.Name, pgCol.Name, new String[] { pgCol.Name });
									PimsSession.Singleton.PimsMessages.Add(message);
									pgCol.MarkColForDelete = true;
								}
								else
								{
									foreach (PimsTableRow pgsRow in PBLNSPEC.Rows)
									{
										if (!pgsRow.MarkRowForDelete)
										{
											// specFound starts true and is cleared only when
											// BLNSPEC has a filled cell at this PBLNSPEC row and
											// the PBLNMIX row's column. True therefore means the
											// spec is absent, which raises E613 and marks the row.
											bool specFound = true;
											PimsTableRow blnRow = BLNSPEC.Rows[pgsRow.Name];
											if (blnRow != null)
											{
												PimsTableColumn blnCol = BLNSPEC.Columns[pgRow.Name];
												if (blnCol != null && blnRow[blnCol] != 1.0E+30)
												{
													specFound = false;
												}
											}

											if (specFound)
											{
												PimsMessage message = new PimsMessage("IDS_E613", new String[] { "PBLNMIX", "PBLNSPEC", "BLNSPEC" }, pgsRow.Name, "", new String[] { pgsRow.Name, pgRow.Name });
												PimsSession.Singleton.PimsMessages.Add(message);
												pgsRow.MarkRowForDelete = true;
											}
										}
									}
								}
							}
						}
					}
					// Marked columns and rows are removed only after the loops finish, so the
					// collections being iterated never change mid-loop.
					PBLNMIX.ClearDeletedColumns();
					PBLNSPEC.ClearDeletedRows();
				}
			}
			else
			{
				if (this.HaveTable("PBLNMIX")) PBLNMIX.Clear();
				if (this.HaveTable("PBLNSPEC")) PBLNSPEC.Clear();
				if (!this.HaveTable("GBLNPER") && this.HaveTable("ACCUQUAL")) ACCUQUAL.Clear();
			}

			// These are read after the clearing above, so a cleared ACCUQUAL has no rows and skips
			// this block.
			PimsTable AccuQual = this.ACCUQUAL;
			PimsTable BlnSpec = this.PBLNSPEC;
			if (AccuQual != null && AccuQual.Rows.RowList.Count > 0)
			{
				if (!this.HaveTable("PBLNSPEC") && !this.HaveTable("GBLNSPEC"))
				{
					PimsMessage message = new PimsMessage("IDS_W704", new String[] { "ACCUQUAL" }, "", "", new String[] { "" });
					PimsSession.Singleton.PimsMessages.Add(message);
				}
				else
				{
					// The original rows are kept in ACCUQUALORG, and ACCUQUAL is rebuilt column by
					// column from that copy.
					PimsTable tableCopy = AccuQual.ReplicateTable("ACCUQUALORG");
					AccuQual.Clear();
					foreach (PimsTableColumn classCol in tableCopy.Columns)
					{
						PimsTableColumn newClassCol = AccuQual.AddColumn(classCol.Name);
						foreach (PimsTableRow classRow in tableCopy.Rows)
						{
							if (classRow[classCol] != 1.0E+30)
							{
								// Field[1] supplies the period, and Field[0] is compared with "Q"
								// and "A" below.
								string period = classRow.Field[1];
								string bTableName = "";
								PimsTableColumn bCol = null;
								PimsTableRow bRow = null;
								if (BlnSpec != null)
								{
									bTableName = "PBLNSPEC";
									bCol = BlnSpec.Columns[classCol.Name];
									// The spec is looked up in PBLNSPEC under "X"+period first,
									// then "N"+period, in the column of the same name. bTableName
									// stays empty when PBLNSPEC is absent, and that empty name is
									// passed into W705.
									bRow = BlnSpec.Rows[nameConcat("X", period)];
									if (bRow == null)
									{
										bRow = BlnSpec.Rows[nameConcat("N", period)];
									}
								}
								if (bCol == null || bRow == null || bRow[bCol] == 1.0E+30)
								{
									PimsMessage message = new PimsMessage("IDS_W705", new String[] { "ACCUQUAL" }, classRow.Name, classCol.Name, new String[] { classRow.Name, period, bTableName });
									PimsSession.Singleton.PimsMessages.Add(message);
								}
								else
								{
									PimsTableRow qRow = tableCopy.Rows[nameConcat("Q", period)];
									PimsTableRow aRow = tableCopy.Rows[nameConcat("A", period)];
									// When both the Q and A rows for the period exist, only a "Q"
									// class row adds them back, with this column's values. An "A"
									// row adds nothing because its pair is handled when the "Q"
									// row is seen.
									if (qRow != null && aRow != null)
									{
										if (classRow.Field[0] == "Q")
										{
											PimsTableRow newClassRow = AccuQual.AddRow(qRow);
											newClassRow[classCol] = qRow[newClassCol];
											PimsTableRow newAclassRow = AccuQual.AddRow(aRow);
											newAclassRow[classCol] = aRow[newClassCol];
										}
									}
									else
									{
										// When one row of the pair is missing, W706 names the
										// missing row: the Q row for an "A" entry, or the A row
										// for a "Q" entry.
										if (classRow.Field[0] == "A" && qRow == null)
										{
											PimsMessage message = new PimsMessage("IDS_W706", new String[] { "ACCUQUAL" }, classRow.Name, classCol.Name, new String[] { classRow.Name, nameConcat("Q",period) });
											PimsSession.Singleton.PimsMessages.Add(message);
										}
										else
											if (classRow.Field[0] == "Q" && aRow == null)
											{
												PimsMessage message = new PimsMessage("IDS_W706", new String[] { "ACCUQUAL" }, classRow.Name, classCol.Name, new String[] { classRow.Name, nameConcat("A", period) });
												PimsSession.Singleton.PimsMessages.Add(message);
											}
									}
								}
							}
						}
					}
				}
			}
		}

		public void CheckPropRange()
		{
		}

		public void ChkCompQual()
		{
			// For every specification-blend material with a column in both BLNMIX and BLNSPEC,
			// each filled "N" or "X" spec row with no Field[2] names a quality in Field[1].
			PimsTable MixRows = this.BLNMIX;
			PimsTable BlnXxxCols = this.GetTable("BLNXXX");
			PimsTable FlbSpecCols = this.BLNSPEC;
			string period;
			bool FoundMissingError = false;
			foreach (PimsMaterial fMat in Tags.MaterialList)
			{
				if (fMat.BlendType == BlendType.Specification)
				{
					string fMatName = fMat.Name;
					PimsTableColumn xCol = MixRows.Columns[fMatName];
					if (xCol == null) continue;

					PimsTableColumn snCol = FlbSpecCols.Columns[fMatName];
					if (snCol == null) continue;

					foreach (PimsTableRow flRow in FlbSpecCols.Rows)
					{
						if (flRow[snCol] != 1.0E+30)
						{
							if (flRow.Field[0] == "N" || flRow.Field[0] == "X")
							{
								if (flRow.Field[2] == null)
								{
									string qualName = flRow.Field[1];
									// Additives and qualities flagged AbmlOutputQuality are exempt
									// from the component check.
									if (Tags.Additives(qualName) == null)
									{
										PimsQuality abmlq = Tags.Qualities(qualName);
										if (abmlq == null || !abmlq.AbmlOutputQuality)
										{
											foreach (PimsTableRow xRow in MixRows.Rows)
											{
												if (xRow[xCol] != 1.0E+30)
												{
													String xMatName = xRow.Name.ToString();
													// A component used in the blend needs either a
													// BLNXXX value for the quality or a recursion from
													// GetRecursion; otherwise W011 is raised for that
													// component.
													if (BlnXxxCols[xMatName, qualName] == 1.0E+30 && this.GetRecursion(qualName, xMatName) == null)
													{
														FoundMissingError = true;
														period = "";
														PimsMessage message = new PimsMessage("IDS_W011", new String[] { "BLNSPEC" },
																flRow.Name, period, new String[] { xMatName, qualName, fMatName });
														PimsSession.Singleton.PimsMessages.Add(message);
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
			// One W086 summary follows after all materials, however many W011 messages were
			// raised.
			if (FoundMissingError)
			{
				PimsMessage message = new PimsMessage("IDS_W086", new String[] { }, "", "", new String[] { });
				PimsSession.Singleton.PimsMessages.Add(message);
			}
		}

		public void SetExpert()
		{
			// index counts rows from 1 and is the key used for a row whose RuleNumber is empty;
			// otherwise the key is the number's text, so 5.0 gives "5". A RuleNumber of 3 and an
			// empty third row therefore collide.
			int index = 0;
			string tempTag;
			PimsTableThirdNorm EXPERT = this.EXPERT;

			if (EXPERT == null) return;

			foreach (PimsTableThNormRow pRow in EXPERT.Rows)
			{
				index++;
				double db = pRow["RuleNumber"];
				if (db == 1.0E+30)
				{
					tempTag = index.ToString();
				}
				else
				{
					tempTag = db.ToString();
				}
				// On a duplicate key the first rule is kept and the later one is reported with
				// E745 and dropped.
				if (Tags.ExpertTagHash.ContainsKey(tempTag))
				{
					PimsMessage message = new PimsMessage("IDS_E745", new String[] { "EXPERT" }, "", "", new String[] { tempTag });
					PimsSession.Singleton.PimsMessages.Add(message);
				}
				else
				{
					PimsExpert expertTag = Tags.AddExpert(tempTag, EXPERT);
					expertTag.Description = pRow.Text;
					expertTag.IfTable = pRow.TextValue("IfTable");
					expertTag.IfRow = pRow.TextValue("Row");
					expertTag.IfColumn = pRow.TextValue("Column");
					expertTag.IfValue = pRow["Value"];
					expertTag.SetTable = pRow.TextValue("SetTable");
					expertTag.SetRow = pRow.TextValue("SetRow");
					expertTag.SetColumn = pRow.TextValue("SetColumn");
					expertTag.SetValue = pRow["SetValue"];
					expertTag.Relation = pRow.TextValue("Relation");
				}
			}
			// The list is sorted after loading, and RunExpert later walks it in that order.
			Tags.ExpertTagList.Sort();
		}

		public void RunExpert()
		{
			PimsMessage message;
			List<PimsExpert> newTagList = new List<PimsExpert>();
			List<PimsExpert> todeleteTagList = new List<PimsExpert>();
			// Expanded rules are numbered from count + 1, skipping any number already used as a
			// key, so their keys do not collide with the original numbers.
			int start = Tags.ExpertTagList.Count + 1;
			// The first pass drops rules whose IfTable is missing or empty (W190) and, silently,
			// rules with a blank SetTable. It replaces any rule with a wildcard by one copy per
			// period.
			foreach (PimsExpert expertTag in Tags.ExpertTagList)
			{
				PimsTable ifTable = GetTable(expertTag.IfTable);
				if (ifTable == null || ifTable.Rows.RowList.Count == 0)
				{
					message = new PimsMessage("IDS_W190", new String[] { "EXPERT" }, "", "",
											new String[] { expertTag.RuleNumber.ToString(), expertTag.IfTable });
					PimsSession.Singleton.PimsMessages.Add(message);
					todeleteTagList.Add(expertTag);
				}
				else
				{
					if (expertTag.SetTable.Trim() == "")
					{
						todeleteTagList.Add(expertTag);
						continue;
					}
					bool rowWildcard = false;
					bool colWildcard = false;
					bool setRowWild = false;
					bool setColWild = false;

					// CheckWildcard only ever sets the flags, which is why all four start false.
					CheckWildcard(expertTag.IfTable, expertTag.IfRow, expertTag.IfColumn, ref rowWildcard, ref
					colWildcard);

					CheckWildcard(expertTag.SetTable, expertTag.SetRow, expertTag.SetColumn, ref setRowWild, ref
					setColWild);

					if (rowWildcard || colWildcard || setRowWild || setColWild)
					{
						todeleteTagList.Add(expertTag);
						if (setColWild)
						{
							// A column wildcard on the set side adds the periodic columns to the
							// set table before any expanded rule writes to it.
							PimsTable setTable = GetTable(expertTag.SetTable);
							if (setTable != null) setTable.AddPeriodicColumns();
						}
						foreach (PimsPeriod pTag in Tags.PeriodTagList)
						{
							string refPeriod = pTag.PeriodName;

							while (Tags.ExpertTagHash.ContainsKey(start.ToString())) start++;
							PimsExpert tempTag = new PimsExpert(start.ToString());
							tempTag.Period = refPeriod;
							start++;

							if (expertTag.IfColumn != null)
							{
								if (colWildcard)
								{
									// Replace substitutes the period for every dot in the name,
									// not only a trailing one; "ABC." with period "1" becomes
									// "ABC1".
									tempTag.IfColumn = expertTag.IfColumn.Replace(".", refPeriod);
								}
								else
								{
									tempTag.IfColumn = string.Copy(expertTag.IfColumn);
								}
							}
							if (expertTag.IfRow != null)
							{
								if (rowWildcard)
								{
									tempTag.IfRow = expertTag.IfRow.Replace(".", refPeriod);
								}
								else
								{
									tempTag.IfRow = string.Copy(expertTag.IfRow);
								}
							}

							if (expertTag.SetColumn != null)
							{
								if (setColWild)
								{
									tempTag.SetColumn = expertTag.SetColumn.Replace(".", refPeriod);
								}
								else
								{
									tempTag.SetColumn = string.Copy(expertTag.SetColumn);
								}
							}
							if (expertTag.SetRow != null)
							{
								if (setRowWild)
								{
									tempTag.SetRow = expertTag.SetRow.Replace(".", refPeriod);

								}
								else
								{
									tempTag.SetRow = string.Copy(expertTag.SetRow);
								}
							}

							// OrigRuleNumber keeps the parent's name so W765 reports the rule as
							// written in EXPERT.
							tempTag.OrigRuleNumber = expertTag.Name;
							tempTag.IfValue = expertTag.IfValue;
							if (expertTag.IfTable != null)
							{
								tempTag.IfTable = string.Copy(expertTag.IfTable);
							}
							tempTag.SetValue = expertTag.SetValue;
							if (expertTag.Description != null)
							{
								tempTag.Description = string.Copy(expertTag.Description);
							}
							if (expertTag.PlantTag != null)
							{
								tempTag.PlantTag = string.Copy(expertTag.PlantTag);
							}
							if (expertTag.Relation != null)
							{
								tempTag.Relation = string.Copy(expertTag.Relation);
							}
							if (expertTag.SetTable != null)
							{
								tempTag.SetTable = string.Copy(expertTag.SetTable);
							}
							if (this.TableReferenceList != null)
							{
								foreach (string pItem in expertTag.TableReferenceList)
								{
									tempTag.TableReferenceList.Add(string.Copy(pItem));
								}
							}
							newTagList.Add(tempTag);
						}
					}
				}
			}

			// Removals and additions are applied after the loop, because a List cannot be changed
			// while a foreach is enumerating it.
			foreach (PimsExpert dTag in todeleteTagList)
			{
				Tags.ExpertTagList.Remove(dTag);
				Tags.ExpertTagHash.Remove(dTag.Name);
			}
			todeleteTagList.Clear();

			foreach (PimsExpert nTag in newTagList)
			{
				Tags.ExpertTagList.Add(nTag);
				Tags.ExpertTagHash.Add(nTag.Name, nTag);
			}
			newTagList.Clear();

			// The second pass evaluates every remaining rule, including the expanded ones. It
			// reports a missing table (W190), row (W191) or column (W192) and skips that rule.
			foreach (PimsExpert expertTag in Tags.ExpertTagList)
			{
				PimsTable ifTable = GetTable(expertTag.IfTable);
				if (ifTable == null || ifTable.Rows.RowList.Count == 0)
				{
					message = new PimsMessage("IDS_W190", new String[] { "EXPERT" }, "", "",
											new String[] { expertTag.RuleNumber.ToString(), expertTag.IfTable });
					PimsSession.Singleton.PimsMessages.Add(message);
				}
				else
				{
					bool activateFlag = true;
					PimsTableRow ifTableRow = ifTable.Rows[expertTag.IfRow];

					if (ifTableRow == null)
					{
						message = new PimsMessage("IDS_W191", new String[] { "EXPERT", expertTag.IfTable }, "", "",
											new String[] { expertTag.RuleNumber.ToString(), expertTag.IfRow, expertTag.IfTable });
						PimsSession.Singleton.PimsMessages.Add(message);
					}
					else
					{
						PimsTableColumn ifTableColumn = ifTable.Columns[expertTag.IfColumn];
						if (ifTableColumn == null)
						{
							message = new PimsMessage("IDS_W192", new String[] { "EXPERT", expertTag.IfTable }, "", "",
												new String[] { expertTag.RuleNumber.ToString(), expertTag.IfColumn, expertTag.IfTable });
							PimsSession.Singleton.PimsMessages.Add(message);
						}
						else
						{
							// activateFlag becomes false when the relation holds, so false means
							// the rule fires. Comparisons are exact double comparisons, and an
							// unknown relation raises W193 and sets nothing.
							switch (expertTag.Relation)
							{
								case "EQ":
									if (ifTableRow[ifTableColumn] == expertTag.IfValue) activateFlag = false;
									break;
								case "NE":
									if (ifTableRow[ifTableColumn] != expertTag.IfValue) activateFlag = false;
									break;
								case "LT":
									if (ifTableRow[ifTableColumn] < expertTag.IfValue) activateFlag = false;
									break;
								case "LE":
									if (ifTableRow[ifTableColumn] <= expertTag.IfValue) activateFlag = false;
									break;
								case "GT":
									if (ifTableRow[ifTableColumn] > expertTag.IfValue) activateFlag = false;
									break;
								case "GE":
									if (ifTableRow[ifTableColumn] >= expertTag.IfValue) activateFlag = false;
									break;
								default:
									message = new PimsMessage("IDS_W193", new String[] { "EXPERT" }, "", "",
													new String[] { expertTag.RuleNumber.ToString(), expertTag.Relation });
									PimsSession.Singleton.PimsMessages.Add(message);
									break;
							}


							if (!activateFlag && expertTag.SetTable.Trim() != "")
							{
								PimsTable setTable = GetTable(expertTag.SetTable);
								if (setTable != null)
								{
									// AddRow and AddColumn are used so the target cell exists. If
									// the column carries a period, it is copied onto the rule
									// before the value is written and logged with four decimals.
									PimsTableRow setTableRow = setTable.AddRow(expertTag.SetRow);
									PimsTableColumn setTableColumn = setTable.AddColumn(expertTag.SetColumn, true);

									if (setTableColumn.Period != null)
									{
										expertTag.Period = (string)setTableColumn.Period;
									}
									setTableRow[setTableColumn] = expertTag.SetValue;


									string origRuleNbr = expertTag.RuleNumber.ToString();
									if (expertTag.OrigRuleNumber != null)
									{
										origRuleNbr = expertTag.OrigRuleNumber;
									}

									message = new PimsMessage("IDS_W765", new String[] { "EXPERT", expertTag.SetTable }, "", "",
										new String[] { origRuleNbr, expertTag.SetRow, expertTag.SetColumn, expertTag.SetValue.ToString("F4"), expertTag.SetTable });
									PimsSession.Singleton.PimsMessages.Add(message);
								}
							}
						}
					}
				}
			}
		}

		public void CheckWildcard(String strTable, String strRow, String strCol,
								ref bool bRowWild, ref bool bColWild)
		{
			// A trailing dot on the row or column makes the name a wildcard candidate. TrimEnd
			// removes all trailing dots before the comparisons below.
			bool rowWildEnd = false;
			bool colWildEnd = false;
			if (strRow.EndsWith("."))
			{
				rowWildEnd = true;
			}
			if (strCol.EndsWith("."))
			{
				colWildEnd = true;
			}

			strRow = strRow.TrimEnd(new char[] { '.' });
			strCol = strCol.TrimEnd(new char[] { '.' });

			// Once either name ended with a dot, the table and the trimmed names decide which flag
			// is set. Tables not listed set neither flag.
			if (rowWildEnd || colWildEnd)
			{
				// In a global periodic model, ROWS and RATIO never become wildcards.
				if (IsGlobal && IsPeriodic)
				{
					if (strTable == "ROWS" || strTable == "RATIO") return;
				}

				if (strTable == "BUY" || strTable == "UTILBUY")
				{
					// For BUY and UTILBUY the prefix test is case-sensitive under englishCulture;
					// the other keys must match exactly.
					if (strCol.StartsWith(Keys[23], false, englishCulture) || strCol == Keys[22] || strCol == Keys[11] || strCol == Keys[7])
					{
						bColWild = true;
						return;
					}
				}
				else
				{
					if (strTable == "SELL" || strTable == "UTILSEL")
					{
						if (strCol == Keys[23] || strCol == Keys[22] || strCol == Keys[11] || strCol == Keys[29])
						{
							bColWild = true;
							return;
						}
					}
					else
					{
						if (strTable == "CAPS" || strTable == "PROCLIM" || strTable == "BOUNDS" ||
							strTable == "GOBOUNDS" || strTable == "XBOUNDS")
						{
							if (strCol == Keys[23] || strCol == Keys[22] || strCol == Keys[11])
							{
								bColWild = true;
								return;
							}
						}
						else
						{
							if (strTable == "PINV")
							{
								if (strCol == Keys[23] || strCol == Keys[22]
									|| strCol == Keys[11] || strCol == Keys[85]
									|| strCol == Keys[84] || strCol == Keys[86])
								{
									bColWild = true;
									return;
								}
							}
							else
							{
								if (strTable == "BLNSPEC")
								{
									// BLNSPEC rows are wildcards unless the trimmed row equals one
									// of the seven listed keys.
									if (strRow != Keys[52] && strRow != Keys[38] && strRow != Keys[51]
										&& strRow != Keys[53] && strRow != Keys[50] && strRow != Keys[54]
										&& strRow != Keys[132])
									{
										bRowWild = true;
										return;
									}
								}
								else
								{
									if (strTable == "BLNPROP" || strTable == "PDIST" || strTable == "PGUESS")
									{
										// These tables accept only a three-character row, and only
										// when extended tags are off.
										if (this.Settings.ExtendedTags == false && strRow.Length == 3)
										{
											bRowWild = true;
											return;
										}
									}
									else
									{
										if (strTable == "ROWS")
										{
											// ROWS is the one table that can set both flags, for
											// seven-character row and column names with extended
											// tags off.
											if (this.Settings.ExtendedTags == false && strRow.Length == 7)
											{
												bRowWild = true;
											}

											if (this.Settings.ExtendedTags == false && strCol.Length == 7)
											{
												bColWild = true;
												return;
											}
										}
										else
										{
											// Other four-letter tables starting with "S", except
											// SELL, get a row wildcard for a seven-character row
											// when extended tags are off.
											if (strTable.Length == 4 && strTable.StartsWith("S", false, englishCulture) && strTable != "SELL")
											{
												if (this.Settings.ExtendedTags == false && strRow.Length == 7)
												{
													bRowWild = true;
												}
											}
											else
											{
												return;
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
}
