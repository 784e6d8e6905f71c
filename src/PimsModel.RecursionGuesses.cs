/*
 * Adjusts the model's recursion data: it widens the per-period bounds of recursed qualities,
 * creates recursions from the PGUESS, PCALC and sales material data, reconciles PGUESS with the
 * submodel rows, and replaces submodel cells holding 999 or -999 with values found in QPOOL,
 * PGUESS, BLNPROP, PCALC or the blending table. The methods share model state: the Tags recursion,
 * material and period lists, the HybridQualities and HybridQualMaterials collections,
 * ExcludeGravityRows and the session message list, where every warning and error is added.
 * CheckRprp calls QualitiesFromHybridModel before it reads the hybrid collections. Apart from
 * that, no method here calls another, so callers set the order in which they run.
 */
using System;
using System.Collections.Generic;
using PimsReporting;

namespace Belnelia.SupplyChain.PIMS.PimsModelData {
	// PimsModel
	/// <summary>
	/// Class for the PimsModel; 
	/// </summary>
	public partial class PimsModel : PimsGlobalObject {

		/// <summary>
		/// Method update quality bounds for qualities which have been recursed
		/// </summary>
		/// <param name="minQuals">Minimum qualities dictionary.</param>
		/// <param name="maxQuals">Maximum qualities dictionary.</param>
		public void UpdateQualityBounds(Dictionary<string, double> minQuals, Dictionary<string, double> maxQuals) {
			// Bounds are only ever widened, never narrowed, and each bound list is indexed by
			// period position, so a recursion's lists must hold at least as many entries as
			// Tags.PeriodTagList or the index runs past the end.
			PimsTable tWSPECS = WSPECS;
			PimsTable tPOOLPROP = GetTable("POOLPROP");
			double dTemp;
			int numPers;
			PimsPeriod period;
			double pCC;
			PimsRecursion recPool;
			PimsTableColumn colFactor;

			// Each recursion takes one of two paths. If its first-period bounds are equal, the
			// bounds are widened from a linked recursion scaled by a WSPECS factor. Otherwise they
			// are widened from the caller's minQuals and maxQuals.
			foreach (PimsRecursion recur in Tags.RecursionTagList) {

				// A recursion missing either bound list is left untouched, because both branches
				// read both lists.
				if (recur.LowerBounds.Count != 0 && recur.UpperBounds.Count != 0) {
					// Only period 0 is compared, and a difference under 0.000001 counts as equal.
					// For example, bounds of 0.9 and 0.9000005 take the WSPECS branch.
					if (Math.Abs((double)recur.LowerBounds[0] - (double)recur.UpperBounds[0]) < .000001) {
						// The WSPECS row is looked up by the recursion's quality name. A missing
						// table or row skips the recursion, and the minQuals path is not tried as
						// a fallback.
						if (tWSPECS != null && tWSPECS.Rows[recur.QualityName] != null) {
							colFactor = tWSPECS.Columns["FACTOR"];
							if (colFactor != null) {
								pCC = (double)tWSPECS.Rows[recur.QualityName][colFactor];
								// A factor cell holding 1e30 stops this recursion here, with no
								// widening.
								if (pCC != 1e30) {
									// The WSPECS row's Text names the quality of a second
									// recursion in the same pool, and that recursion's bounds
									// become the source.
									recPool = GetRecursion(tWSPECS.Rows[recur.QualityName].Text, recur.PoolName);
									if (recPool != null && recPool.LowerBounds.Count > 0 && recPool.UpperBounds.Count > 0) {
										numPers = 0;
										foreach (object pTemp in Tags.PeriodTagList) {
											period = (PimsPeriod)pTemp;
											// Worked example: a linked lower bound of 0.80 times a
											// factor of 1.1 gives 0.88. If the current lower bound
											// is 0.90, it drops to 0.88. If it is 0.85, it stays.
											dTemp = (double)recPool.LowerBounds[numPers] * pCC;
											if (dTemp < (double)recur.LowerBounds[numPers]) {
												recur.LowerBounds[numPers] = dTemp;
											}
											// Likewise, a linked upper bound of 0.85 times 1.1
											// gives 0.935, which replaces an upper bound of 0.90
											// but not one of 0.95.
											dTemp = (double)recPool.UpperBounds[numPers] * pCC;
											if (dTemp > (double)recur.UpperBounds[numPers]) {
												recur.UpperBounds[numPers] = dTemp;
											}
											numPers++;
										}
									}
								}
							}
						}
					}
					else {
						// The same minimum from minQuals is applied to every period, and it
						// replaces a period's lower bound only when it is smaller.
						if (minQuals.ContainsKey(recur.QualityName)) {
							numPers = 0;
							foreach (object pTemp in Tags.PeriodTagList) {
								period = (PimsPeriod)pTemp;
								if (minQuals[recur.QualityName] < (double)recur.LowerBounds[numPers]) {
									recur.LowerBounds[numPers] = minQuals[recur.QualityName];
								}
								numPers++;
							}
						}
						// The maximum from maxQuals replaces a period's upper bound only when it
						// is larger. A quality absent from either dictionary leaves that side
						// unchanged.
						if (maxQuals.ContainsKey(recur.QualityName)) {
							numPers = 0;
							foreach (object pTemp in Tags.PeriodTagList) {
								period = (PimsPeriod)pTemp;
								if (maxQuals[recur.QualityName] > (double)recur.UpperBounds[numPers]) {
									recur.UpperBounds[numPers] = maxQuals[recur.QualityName];
								}
								numPers++;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// method parses column fields off of composites
		/// </summary>
		/// <param name="tTable">Table where fields are separated throughout</param>
		public void parseCols(PimsTable tTable) {
			// A null table is ignored. Otherwise each column's Field list is extended with the
			// pieces of its name.
			if (tTable == null) {
				return;
			}

			foreach (PimsTableColumn col in tTable.Columns) {
				// With extended tags, the name is split on colons. For example, "SPG:ABC" loads
				// the fields "SPG" and "ABC".
				if (Settings.ExtendedTags) {
					string[] splitCol = col.Name.Split(':');
                    col.Field.LoadSet(splitCol);
				}
				else {
					// Without extended tags, the first four characters form one field and the rest
					// another. For example, "SULFABC" adds "SULF" and "ABC", while a name of four
					// characters or fewer is added whole.
					if (col.Name.Length > 4) {
						col.Field.Add(col.Name.Substring(0, 4));
						col.Field.Add(col.Name.Substring(4));
					} else {
						col.Field.Add(col.Name);
					}
				}
			}
		}

		/// <summary>
		/// method Check RPRP tables
		/// </summary>
		public void CheckRprp() {
			// Runs in two passes. The first gathers submodel rows and fills or flags missing
			// PGUESS cells for type-32 rows. The second removes PGUESS entries that no submodel
			// row uses and reports blank PGUESS rows or PGUESS rows without a balance row.
			PimsMessage tMessage;

			// When this setting is off, a missing PGUESS cell only raises IDS_W080. When it is on,
			// the cell is filled with 999 and a recursion is created.
			bool fillPGUESS = Settings.FillMissingPguessValues;

			if (!HaveTable("PGUESS")) {
				return;
			}

            PimsTableRow row, row2, row3;
            PimsTableSubmodel subTable;
			PimsTable tPGUESSOrig = GetTable("PGUESSORIG");
			PimsTable tPGUESS = PGUESS;
            PimsTableColumn col, tempCol;
            // tblRows collects the type-32 and type-33 rows of all active submodels, keyed by row
            // name. The first row seen with a given name is kept, and later duplicates are
            // skipped.
            PimsTableRowCollection tblRows = new PimsTableRowCollection();
            col = null;
			PimsTable tBlending = GetTable("BLNXXX");

			// Must run before the second pass, which checks HybridQualities and
			// HybridQualMaterials to spare qualities and materials that come from hybrid external
			// models.
			QualitiesFromHybridModel();
            foreach (PimsTableSubmodel str in Submodels) {
                subTable = GetSubmodelTable(str.TableName);

                // Missing or disabled submodels, and those with no columns, add nothing to tblRows
                // and are not checked.
                if (subTable == null || subTable.IsDisabled) {
                    continue;
                }

                if (subTable.Columns.ColumnList.Count == 0) {
                    continue;
                }

                foreach (PimsTableRow subrow in subTable.Rows) {
					if ((subrow.RowTypeCode == 33 || subrow.RowTypeCode == 32) && !tblRows.RowHashtable.Contains(subrow.Name)) {
						tblRows.Add(subrow);
					}
					// For a type-32 row, Field[2] gives the PGUESS row and Field[1] the PGUESS
					// column. Rows lacking either field are skipped.
					if (subrow.RowTypeCode == 32 && subrow.Field[1] != null && subrow.Field[2] != null) {
						if (tPGUESS[subrow.Field[2], subrow.Field[1]] == 1e30) {
							if (!fillPGUESS) {
								tMessage = new PimsMessage("IDS_W080", new string[] { "PGUESS" }, subrow.Name, "", subrow.Name, subTable.TableName);
								PimsSession.Singleton.PimsMessages.Add(tMessage);
							}
							else {
								// AddRow and AddColumn are followed by a write of 999, so after
								// this step the cell is no longer 1e30 and a later duplicate row
								// name will not refill it.
								row = tPGUESS.AddRow(subrow.Field[2]);
								tempCol = tPGUESS.AddColumn(subrow.Field[1]);
								tPGUESS[row, tempCol] = 999;

								// The recursion name joins "Q", the quality and the pool. It is
								// attached to the pool's material only when that material exists
								// and does not already list it.
								PimsRecursion newRecursion = Tags.AddRecursion(nameConcat(new string[] { "Q", subrow.Field[1], subrow.Field[2] }));
								newRecursion.PoolName = subrow.Field[2];
								newRecursion.QualityName = subrow.Field[1];

								PimsMaterial tMat = Tags.Materials(newRecursion.PoolName);
								if (tMat != null && !tMat.RecursionTagList.Contains(newRecursion)) {
									tMat.RecursionTagList.Add(newRecursion);
								}

								// The description comes from the text of the same submodel's RBAL
								// row for that pool, with a generic "Recursion Pool" text when
								// that row is missing or its text is empty.
								row3 = subTable.Rows[nameConcat(new string[] { "RBAL", subrow.Field[2] })];
								if (row3 != null) {
									newRecursion.Description = row3.Text;
								}
								if (newRecursion.Description == string.Empty) {
									newRecursion.Description = "Recursion Pool " + subrow.Field[2];
								}

								tMessage = new PimsMessage("IDS_W072", new string[] { "PGUESS" }, subrow.Field[1], subrow.Field[2], subrow.Field[1], subrow.Field[2]);
								PimsSession.Singleton.PimsMessages.Add(tMessage);
							}
						}
					}
				}
			}

            //Now tblRows contains all the rows and their bounds used in the Submodels;

			foreach (PimsTableRow row1 in tPGUESS.Rows) {
                if (row1.Period.Value != null) continue;
				//We can't handle periodic off-sites well
				bool zeroProductYield = true;
				// For a blend material, zeroProductYield is false, so its unused PGUESS entries
				// are kept and no IDS_E255 is raised for it.
				PimsMaterial tMat = Tags.Materials((string)row1.Material);
				if (tMat != null && tMat.IsBlend) {
					zeroProductYield = false;
				}

				bool blankRow = true;
				bool blankRowModified = false;
				PimsTableRow tRow = null;
				foreach (PimsTableColumn col2 in tPGUESS.Columns) {
					// Cells holding 1e30 are passed over. A row in which every column holds 1e30
					// stays blankRow and is reported as IDS_E250 below.
					if (row1[col2] == 1e30) {
						continue;
					}

					blankRow = false;
					col = null;
					if (tBlending != null) {
						col = tBlending.Columns[col2.Name];
					}

					// A PGUESS entry counts as used when tblRows holds a row named "R" + quality +
					// material.
					tRow = tblRows[nameConcat(new string[] { "R", col2.Name, (string)row1.Material })];
					if (tRow == null) {
						if (zeroProductYield) {
                            if (HybridQualities.Count == 0 || !HybridQualities.Contains(nameConcat(new string[] { "Q", col2.Name, (string)row1.Material }))) {

                                // Before the unused entry is dropped, its value is copied to the
                                // blending table, but only when that table has a column for the
                                // quality and the value is not 999 or -999. Because col is set
                                // only when tBlending exists, tBlending is non-null here.
                                if (col != null && row1[col2] != 999 && row1[col2] != -999) {
                                    row = tBlending.AddRow((string)row1.Material);
                                    row[col] = row1[col2];
                                }

                                // Removes the cell, then the recursion tied to that quality and
                                // pool, both from the material's list and from Tags.
                                row1.RemoveColumnEntry(col2.Name);
                                //Remove any recursion (may have been defined by one of the recursion pools)
                                //BLNPROP will hold the original, so add it back from BLNPROP
                                PimsRecursion tRec = GetRecursion(col2.Name, (string)row1.Material);
                                if (tRec != null) {
                                    if (tMat != null) {
                                        tMat.RecursionTagList.Remove(tRec);
                                    }

                                    Tags.RemoveRecursion(nameConcat(new string[] { "Q", col2.Name, (string)row1.Material }));
                                }

                                blankRowModified = true;

                                //Print a warning if the quality was in PGUESSORIG
                                row2 = tPGUESSOrig?.Rows[(string)row1.Material];
                                col = tPGUESSOrig?.Columns[col2.Name];
                                if (row2 != null && col != null && row2[col] != 1e30) {
                                    tMessage = new PimsMessage("IDS_W076", new string[] { "PGUESS", "SUBMODEL" }, row1.Name, col2.Name, nameConcat(new string[] { "R", col2.Name, (string)row1.Material }));
                                    PimsSession.Singleton.PimsMessages.Add(tMessage);
                                }
                            }
                        }
                    }
				}

				// A non-blend material with no "RBAL" + material row, and no hybrid-model quality
				// on it, raises IDS_E255 only if its PGUESS row still holds any entry after the
				// removals above.
				tRow = tblRows[nameConcat(new string[] { "RBAL", (string)row1.Material })];
                if (tRow == null && zeroProductYield) {
                    if (HybridQualMaterials.Count == 0 || !HybridQualMaterials.Contains((string)row1.Material)) {
                        bool contains = false;
                        // The loop only tests whether SparseColumnEntries yields at least one
                        // column, and stops at the first.
                        foreach (PimsTableColumn col2 in row1.SparseColumnEntries) {
                            contains = true;
                            break;
                        }

                        if (contains) {
                            tMessage = new PimsMessage("IDS_E255", new string[] { "PGUESS" }, row1.Name, "", (string)row1.Material);
                            PimsSession.Singleton.PimsMessages.Add(tMessage);
                        }
                    }
                }

                if (blankRow) {
					tMessage = new PimsMessage("IDS_E250", new string[] { "PGUESS" }, row1.Name, "", (string)row1.Material);
					PimsSession.Singleton.PimsMessages.Add(tMessage);
				}

				// The table structure is finalized once per row that lost entries, after all its
				// columns have been handled.
				if (blankRowModified) {
					tPGUESS.FinalizeStructure();
				}
			}
		}

        /// <summary>
        /// For each unsuppressed external model block of type 110, every dependent variable whose
        /// name contains the block name and whose PimsName starts with "Q" is recorded. The
        /// PimsName goes into HybridQualities, and its characters 4 to 6 go into
        /// HybridQualMaterials. For example, "QSULABC" adds "QSULABC" and "ABC". A PimsName shorter
        /// than seven characters makes Substring throw. Repeats are not added twice, and the match
        /// is a plain substring test, so a block name contained in an unrelated variable name also
        /// matches.
        /// </summary>
        public void QualitiesFromHybridModel() {
            foreach (PimsExternalModelBlocks mod1 in Tags.ExtModelBlocksTagList) {
                if (mod1.IsSuppressed == false) {
                    if (mod1.Type == 110) {
                        string modelName = mod1.Name;
                        foreach (PimsExternalModelVariables mod2 in Tags.ExtModelVarsTagList) {
                            if (!mod2.IsIndependent) {
                                string varCallName = mod2.Name;
                                string varCol = mod2.PimsName;
                                if (varCallName.Contains(modelName) && varCol.StartsWith("Q")) {
                                    if (!HybridQualities.Contains(varCol)) {
                                        HybridQualities.Add(varCol);
                                    }

                                    if (!HybridQualMaterials.Contains(varCol.Substring(4, 3))) {
                                        HybridQualMaterials.Add(varCol.Substring(4, 3));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// method to compute a new starting point for a recursion 
        /// </summary>
        /// <param name="pRec">recursion</param>
        /// <param name="dMin">min bound value</param>
        /// <param name="dMax">max bound value</param>
        /// <returns>New initial point</returns>
        public double PguessInitial999(PimsRecursion pRec, double dMin, double dMax) {
            // Returns the QPOOL cell for the recursion's pool row and quality column when the
            // table, row and value exist and the value is not 1e30. Otherwise it returns the
            // midpoint of the given bounds. For example, dMin 0.80 and dMax 0.90 give 0.85.
            PimsTable tQpool = GetTable("QPOOL");
            if (tQpool != null && tQpool.Rows != null && tQpool.Rows[pRec.PoolName] != null 
                    && tQpool.Rows[pRec.PoolName][pRec.QualityName] != 1e30) {
                if (tQpool.Rows[pRec.PoolName][pRec.QualityName] == 1e30) {
                    return (dMin + dMax) / 2;
                }
                else {
                    return tQpool.Rows[pRec.PoolName][pRec.QualityName];
                }
            }
            else {
                return (dMin + dMax) / 2;
            }
        }

        /// <summary>
        /// Method to update 999P row values in given submodels
        /// </summary>
        public void Update999PRowValuesInSubmodels() {
            // Calls UpdateAllPRowValues on each submodel that exists, is enabled and has columns.
            // Others are skipped silently.
            foreach (PimsTableSubmodel str in Submodels) {
                PimsTableSubmodel subTable = GetSubmodelTable(str.TableName);
                if (subTable != null && !subTable.IsDisabled && subTable.Columns.ColumnList.Count != 0) {
                    subTable.UpdateAllPRowValues();
                }
            }
        }

        /// <summary>
        /// Fill in the 999s
        /// </summary>
        public void Fil999() {
            // Both PGUESS and BLNXXX must exist, or nothing is changed.
            bool printHeader = false;
            if (!HaveTable("PGUESS")) {
                return;
            }

            if (!HaveTable("BLNXXX")) {
                return;
            }

            PimsMessage tMessage;
            PimsTable tBlending = GetTable("BLNXXX");
            PimsTable tQPool = GetTable("QPOOL");
            PimsTable tBlnprop = GetTable("BLNPROP");
            // First, each QPOOL cell whose row and column names match a blending-table entry but
            // whose value differs is reset to 1e30, with IDS_W904 reporting the blending value.
            // Equal values and QPOOL cells already at 1e30 are left as they are.
            if (tQPool != null) {
                foreach (PimsTableRow bRow in tBlending.Rows) {
                    PimsTableRow qRow = tQPool.Rows[bRow.Name];
                    if (qRow != null) {
                        foreach (PimsTableColumn bCol in bRow.SparseColumnEntries) {
                            PimsTableColumn qCol = tQPool.Columns[bCol.Name];
                            if (qCol != null && qRow[qCol] != 1e30 && qRow[qCol] != bRow[bCol]) {
                                qRow[qCol] = 1e30;
                                tMessage = new PimsMessage("IDS_W904", new string[] { }, "", "", new string[] { bCol.Name, bRow.Name, bRow[bCol].ToString("F4") });
                                PimsSession.Singleton.PimsMessages.Add(tMessage);
                            }
                        }
                    }
                }
            }
            //Don't limit this to just Recursion rows, we want to fill in the other rows too.
            foreach (PimsTableSubmodel tSub in Submodels) {
                PimsTableSubmodel subT = GetSubmodelTable(tSub.TableName);
                // Reset for each submodel, so the IDS_E390 header precedes that submodel's first
                // IDS_E490 and is printed at most once per submodel.
                printHeader = false;
                if (subT == null || subT.IsDisabled || subT.Columns.ColumnList.Count == 0) {
                    continue;
                }

                foreach (PimsTableRow subRow in subT.Rows) {
                    // Rows with fewer than three fields are skipped, because Field[1] gives the
                    // quality used in every lookup below.
                    if (subRow.Field.Count < 3) {
                        continue;
                    }

                    foreach (PimsTableColumn subCol in subRow.SparseColumnEntries) {
                        // The recursion is looked up with quality Field[1] and pool set to the
                        // column name. When it exists, a 999 or -999 cell is left as it is here,
                        // and any other nonzero value is turned into a signed 999 in the else
                        // branch below.
                        PimsRecursion tRec = GetRecursion(subRow.Field[1], subCol.Name, false);
                        if (Math.Abs(subRow[subCol]) == 999) {
                            bool tRow999 = true;
                            // The IDS_W903 warnings are raised only for +999. A -999 cell is
                            // filled the same way but silently.
                            if (subRow[subCol] != 999) {
                                tRow999 = false;
                            }
                            if (tRec == null) {
                                double val;
                                // Sources are tried in order: QPOOL, then PGUESS, then BLNPROP,
                                // then PCALC applied to PGUESS or blending values, and finally the
                                // blending table.
                                if (tQPool != null) {
                                    val = tQPool[subCol.Name, subRow.Field[1]];
                                } else {
                                    val = 1e30;
                                }

                                if (val == 1e30) {
                                    // In a periodic model, if PGUESS holds a value under any
                                    // quality-plus-period column for this pool, the cell is
                                    // skipped entirely and keeps its 999.
                                    if (IsPeriodic) {
                                        double pVal = 1e30;
                                        foreach(PimsPeriod tPeriod in Tags.PeriodTagList) {
                                            pVal = PGUESS[nameConcat(new string[] { subCol.Name, tPeriod.Name }), subRow.Field[1]];
                                            if(pVal != 1e30) {
                                                break;
                                            }
                                        }
                                        if (pVal != 1e30) {
                                            continue;
                                        }

                                        val = PGUESS[subCol.Name, subRow.Field[1]];
                                    }
                                    else {
                                        val = PGUESS[subCol.Name, subRow.Field[1]];
                                    }

                                    if (val != 1e30) {
                                        if (tRow999) {
                                            tMessage = new PimsMessage("IDS_W903_1", new string[] { }, "", "", 
                                                subT.TableName, subRow.Name, subCol.Name, val.ToString("F4"));
                                            PimsSession.Singleton.PimsMessages.Add(tMessage);
                                        }
                                    } else {
                                        // BLNPROP follows the same rule: in a periodic model, a
                                        // value under any period-suffixed column skips the cell.
                                        if (tBlnprop != null) {
                                            if (IsPeriodic) {
                                                double blVal = 1e30;
                                                foreach (PimsPeriod tPeriod in Tags.PeriodTagList) {
                                                    blVal = tBlnprop[nameConcat(new string[] { subCol.Name, tPeriod.Name }), subRow.Field[1]];
                                                    if (blVal != 1e30) {
                                                        break;
                                                    }
                                                }

                                                if (blVal != 1e30) {
                                                    continue;
                                                }

                                                val = tBlnprop[subCol.Name, subRow.Field[1]];
                                            } else {
                                                val = tBlnprop[subCol.Name, subRow.Field[1]];
                                            }
                                        }

                                        if (val != 1e30) {
                                            if (tRow999) {
                                                tMessage = new PimsMessage("IDS_W903_2", new string[] { }, "", "",
                                                    subT.TableName, subRow.Name, subCol.Name, val.ToString("F4"));
                                                PimsSession.Singleton.PimsMessages.Add(tMessage);
                                            }
                                        }
                                        else {
                                            // PCALC is searched in its column named by the
                                            // quality. Only rows whose Field[0] is this pool and
                                            // whose coefficient is set are used, and the first
                                            // such row that yields a value wins.
                                            PimsTableColumn tPCALCcol = PCALC.Columns[subRow.Field[1]];
                                            if (tPCALCcol != null) {
                                                foreach (PimsTableRow tPCALCRow in PCALC.Rows) {
                                                    if (tPCALCRow[tPCALCcol] == 1e30 || tPCALCRow.Field[0] != subCol.Name) {
                                                        continue;
                                                    }

                                                    val = PGUESS[tPCALCRow.Field[1], subRow.Field[1]];
                                                    if (val != 1e30) {
                                                        double pcBval = PCALCB[tPCALCRow.Name, tPCALCcol.Name];
                                                        if (pcBval == 1e30) {
                                                            pcBval = 0.0;
                                                        }

                                                        // Worked example: a PGUESS value of 0.85, a
                                                        // coefficient of 1.02 and a PCALCB entry of 0.01
                                                        // give 0.877. A PCALCB cell holding 1e30 counts as
                                                        // 0.
                                                        val = val * tPCALCRow[tPCALCcol] + pcBval;
                                                        if (tRow999) {
                                                            tMessage = new PimsMessage("IDS_W903_3", new string[] { }, "", "",
                                                                subT.TableName, subRow.Name, subCol.Name, val.ToString("F4"));
                                                            PimsSession.Singleton.PimsMessages.Add(tMessage);
                                                        }

                                                        break;
                                                    }

                                                    // If PGUESS has no value for the source pool, the
                                                    // blending table's value for it is used with the
                                                    // same coefficient and offset.
                                                    val = tBlending[tPCALCRow.Field[1], subRow.Field[1]];
                                                    if (val != 1e30) {
                                                        double pcBval = PCALCB[tPCALCRow.Name, tPCALCcol.Name];
                                                        if (pcBval == 1e30) {
                                                            pcBval = 0.0;
                                                        }

                                                        val = val * tPCALCRow[tPCALCcol] + pcBval;
                                                        if (tRow999) {
                                                            tMessage = new PimsMessage("IDS_W903_4", new string[] { }, "", "",
                                                                subT.TableName, subRow.Name, subCol.Name, val.ToString("F4"));
                                                            PimsSession.Singleton.PimsMessages.Add(tMessage);
                                                        }

                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                if (val != 1e30) {
                                    // Dividing by 999 keeps the sign, so 999 becomes val and -999
                                    // becomes -val.
                                    subRow[subCol] = val * (subRow[subCol] / 999);
                                }
                                else {
                                    // If the blending table has both the quality column and the
                                    // pool row, the indexed value is replaced by bCol[bRow].
                                    val = tBlending[subCol.Name, subRow.Field[1]];
                                    PimsTableColumn bCol = tBlending.Columns[subRow.Field[1]];
                                    PimsTableRow bRow = tBlending.Rows[subCol.Name];
                                    if (bCol != null && bRow != null) {
                                        val = bCol[bRow];
                                    }

                                    if (val != 1e30) {
                                        // The blending value is written only when that blending
                                        // row has no periodicity, and otherwise the 999 stays.
                                        if (bRow.Periodicity == null || bRow.Periodicity.Count == 0) {
                                            subRow[subCol] = val * (subRow[subCol] / 999);
                                        }
                                    }
                                    else {
                                        // When no source gives a value, IDS_E490 is reported for
                                        // the cell. Rows whose names start with "P" (a
                                        // case-sensitive match using englishCulture) raise no
                                        // error.
                                        if (!subRow.Name.StartsWith("P", false, englishCulture)) {
                                            if (!printHeader) {
                                                tMessage = new PimsMessage("IDS_E390", new string[] { }, "", "", new string[] { subT.TableName });
                                                PimsSession.Singleton.PimsMessages.Add(tMessage);
                                                printHeader = true;
                                            }

                                            tMessage = new PimsMessage("IDS_E490", new string[] { subT.TableName }, subRow.Name, subCol.Name,
                                                new string[] { subT.TableName, subRow.Name, subCol.Name });
                                            PimsSession.Singleton.PimsMessages.Add(tMessage);
                                        }
                                    }
                                }
                            }
                        }
                        else {
                            if (tRec != null) {
                                if (subRow[subCol] != 0) {
                                    // A recursed quality's fixed value is replaced by 999 with the
                                    // same sign. For example, -0.5 becomes -999. A zero stays 0
                                    // but still raises IDS_W050.
                                    subRow[subCol] = 999 * subRow[subCol] / Math.Abs(subRow[subCol]);
                                }

                                tMessage = new PimsMessage("IDS_W050", new string[] { subT.TableName, "PGUESS", "PCALC" }, subRow.Name, subCol.Name,
                                    subT.TableName, subRow.Name, subCol.Name);
                                PimsSession.Singleton.PimsMessages.Add(tMessage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check the 999s
        /// </summary>
        public void Check999() {
            // Only reports: each cell in BLNXXX holding 999 or -999 raises IDS_W135, and no values
            // change. A missing BLNXXX table returns silently.
            PimsMessage tMessage;
            PimsTable tTable = GetTable("BLNXXX");
            if (tTable == null) {
                return;
            }
            foreach (PimsTableRow tRow in tTable.Rows) {
                foreach (PimsTableColumn tCol in tRow.SparseColumnEntries) {
                    if (Math.Abs(tRow[tCol]) == 999) {
                        tMessage = new PimsMessage("IDS_W135", new string[] { "ASSAYS", "PGUESS" }, tRow.Name, tCol.Name, tRow.Name, tCol.Name);
                        PimsSession.Singleton.PimsMessages.Add(tMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Augment Recursion with PCALC
        /// </summary>
        public void AugmentRecursionWithPCALC() {
            // First, every non-periodic PGUESS cell gets a recursion named "Q" + quality +
            // material, linked to its material. PCALC then derives further recursions from
            // existing ones.
            PimsMessage tMessage;
            String str;
            PimsRecursion outerRec, pRec;
            PimsMaterial tMat;
            PimsTable tBlnprop;
            if (HaveTable("PGUESS")) {
                foreach (PimsTableRow row in PGUESS.Rows) {
                    foreach (PimsTableColumn col in row.SparseColumnEntries) {
                        if (row.Period.Value == null) {
                            //create a new recursion
                            str = "Q";
                            outerRec = Tags.AddRecursion(nameConcat(new string[] { str, (string)col.Quality, (string)row.Material }));
                            outerRec.PoolName = (string)row.Material;
                            outerRec.QualityName = (string)col.Quality;
                            outerRec.Description = (row.Text);
                            // An empty PGUESS row text falls back to "Recursion Pool" followed by
                            // the pool name.
                            if (outerRec.Description == string.Empty) {
                                outerRec.Description = "Recursion Pool " + outerRec.PoolName;
                            }

                            tMat = Tags.Materials(outerRec.PoolName);
                            if (tMat != null && !tMat.RecursionTagList.Contains(outerRec)) {
                                tMat.RecursionTagList.Add(outerRec);
                            }
                        }
                    }
                }
            }

            if (HaveTable("PCALC")) {
                tBlnprop = GetTable("BLNPROP");

                // The PCALC pass repeats while the previous pass added a recursion. This lets
                // chains resolve across passes: if B is computed from A and C from B, B's
                // recursion is created in one pass and C's in a later one.
                bool tPCALCHaveMore = true;
                PimsRecursion tRec;
                while (tPCALCHaveMore) {
                    tPCALCHaveMore = false;

                    //if something in PCALC does not have a recursion, then go up its recursion chain and add a PCALC'ed recursion
                    foreach (PimsTableRow tRow in PCALC.Rows) {
                        foreach (PimsTableColumn tCol in tRow.SparseColumnEntries) {
                            // PCALC rows compute the pool in Field[0] from the pool in Field[1].
                            // Nothing happens unless the source pool already has a recursion for
                            // this column's quality.
                            pRec = GetRecursion(tCol.Name, tRow.Field[1]);
                            if (pRec != null) {
                                tRec = GetRecursion(tCol.Name, tRow.Field[0], false);
                                if (tRec != null) {
                                    // A target recursion that exists, was not made by PCALC and
                                    // belongs to the target pool raises IDS_E240. An existing
                                    // PCALC recursion is left alone.
                                    if (!tRec.PCALCed && (tRec.PoolName == tRow.Field[0])) {
                                        tMessage = new PimsMessage("IDS_E240", new string[] { "PGUESS" }, tRow.Name, tCol.Name, tCol.Name, tRow.Field[0]);
                                        PimsSession.Singleton.PimsMessages.Add(tMessage);
                                    }
                                }
                                else {
                                    // A BLNPROP value for the target pool and quality prevents a
                                    // PCALC recursion and raises IDS_W054.
                                    if (tBlnprop != null && tBlnprop[tRow.Field[0], tCol.Name] != 1e30) {
                                        tMessage = new PimsMessage("IDS_W054", new string[] { "BLNXXX" }, tRow.Name, tCol.Name, tCol.Name, tRow.Field[0]);
                                        PimsSession.Singleton.PimsMessages.Add(tMessage);
                                    }
                                    else {
                                        tPCALCHaveMore = true;
                                        tRec = Tags.AddRecursion(nameConcat(new string[] { "Q", tCol.Name, tRow.Field[0] }));
                                        // The pool name comes from the row's Material and the
                                        // quality from the column's Quality, while the name is
                                        // built from Field[0]. Inventoried materials are not given
                                        // the recursion in their list.
                                        tRec.PoolName = (string)tRow.Material;
                                        tRec.QualityName = (string)tCol.Quality;
                                        tRec.Description = "Recursion Pool " + tRow.Field[0];

                                        tMat = Tags.Materials(tRec.PoolName);
                                        if (tMat != null && !tMat.RecursionTagList.Contains(tRec) && tMat.TagType != MaterialType.Inventoried) {
                                            tMat.RecursionTagList.Add(tRec);
                                        }

                                        if (!tRec.PCALCed) {
                                            // Links the pair both ways and stores the PCALC cell
                                            // as the multiplier PcalcA.
                                            tRec.PCALCed = true;
                                            tRec.PCALCingQuality = pRec;
                                            pRec.AddPCALCedQuality(tRec);
                                            tRec.PcalcA = tRow[tCol];
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //should be initialized in right-to-left-order
                    if (HaveTable("PCALCB")) {
                        // Runs on every pass of the loop, so recursions added in a later pass also
                        // get their PcalcB offsets. Each offset goes to the recursion for the
                        // column quality in the row's Field[0] pool.
                        foreach (PimsTableRow tRow in PCALCB.Rows) {
                            foreach (PimsTableColumn tCol in PCALCB.Columns) {
                                if (tRow[tCol] != 1e30) {
                                    PimsRecursion pcalcRec = GetRecursion(tCol.Name, tRow.Field[0]);
                                    if (pcalcRec != null) {
                                        pcalcRec.PcalcB = tRow[tCol];
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check the initialized Specs
        /// </summary>
        public void CheckInitSpec() {
            // Only non-periodic BLNSPEC entries of row type 25 or 47 that have both a material and
            // a quality are checked against that pool's recursion initial values.
            foreach (PimsTableColumn bs_pmat in BLNSPEC.Columns) {
                foreach (PimsTableRow bs_qual in bs_pmat.SparseRowEntries) {
                    if (bs_qual.RowTypeCode == 25 || bs_qual.RowTypeCode == 47) {
                        if (bs_qual.Period.Value == null && bs_pmat.Material.Value != null && bs_qual.Quality.Value != null) {

                            String ref_mat = (String)bs_pmat.Material;
                            String ref_qual = (String)bs_qual.Quality;

                            PimsRecursion ref_recur = GetRecursion(ref_qual, ref_mat);
                            if (ref_recur != null) {
                                for (int i = 0; i < ref_recur.Initials.Count; i++) {
                                    double rec_qual_initVal = (double)ref_recur.Initials[i];
                                    if (bs_qual.RowTypeCode == 47) {
                                        // For type 47, a spec more than 0.0001 below any period's
                                        // initial value replaces every period's initial value. For
                                        // example, an initial of 0.90 and a spec of 0.85 make all
                                        // initials 0.85.
                                        if (bs_qual[bs_pmat] < (rec_qual_initVal - .0001)) {
                                            PimsMessage tMessage = new PimsMessage("IDS_W636", new string[] { "BLNSPEC" }, bs_qual.Name, bs_pmat.Name,
                                                (String)bs_qual.Quality, (String)bs_pmat.Material, rec_qual_initVal.ToString("F4"), bs_qual[bs_pmat].ToString("F4"));
                                            PimsSession.Singleton.PimsMessages.Add(tMessage);

                                            for (int j = 0; j < ref_recur.Initials.Count; j++) {
                                                ref_recur.Initials[j] = bs_qual[bs_pmat];
                                            }
                                            // The break stops after the first adjustment, since
                                            // all periods now hold the spec value.
                                            break;
                                        }
                                    } else {
                                        // For type 25, the test runs the other way: a spec more
                                        // than 0.0001 above an initial value raises IDS_W637 and
                                        // sets every initial to the spec.
                                        if (bs_qual[bs_pmat] > (rec_qual_initVal + .0001)) {
                                            double bs_maxval = (double)ref_recur.Initials[i];
                                            PimsMessage tMessage = new PimsMessage("IDS_W637", new string[] { "BLNSPEC" }, bs_qual.Name, bs_pmat.Name,
                                                (String)bs_qual.Quality, (String)bs_pmat.Material, bs_maxval.ToString("F4"), bs_qual[bs_pmat].ToString("F4"));
                                            PimsSession.Singleton.PimsMessages.Add(tMessage);

                                            for (int j = 0; j < ref_recur.Initials.Count; j++) {
                                                ref_recur.Initials[j] = bs_qual[bs_pmat];
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// handle the case where there is no production for a specification
        /// </summary>
        public void HandleRecursionForSales() {
            // Applies to materials with BlendType Specification whose ISell is not -99 and differs
            // from IVol. Each such material gets an "SPG" recursion and a PGUESS cell for it, and
            // the cell is filled only if it holds 1e30.
            PimsRecursion rec;
            PimsTable tPGUESS = PGUESS;
            foreach (PimsMaterial tMaterial in Tags.MaterialList) {
                if (tMaterial.BlendType == BlendType.Specification && tMaterial.ISell != -99 && tMaterial.IVol != tMaterial.ISell) {
                    rec = Tags.AddRecursion(nameConcat(new string[] { "Q", "SPG", tMaterial.Name }));
                    rec.PoolName = tMaterial.Name;
                    rec.QualityName = "SPG";
                    if (!tMaterial.RecursionTagList.Contains(rec)) {
                        tMaterial.RecursionTagList.Add(rec);
                    }

                    // The divisor is Settings.XVTW, or Settings.GVTW for gas. For example, a VTW
                    // of 0.75 with a divisor of 1.0 gives a starting value of 0.75.
                    double dTempVTW = Settings.XVTW;
                    if (tMaterial.IsGas) {
                        dTempVTW = Settings.GVTW;
                    }

                    PimsTableRow pgueseRow = tPGUESS.AddRow(rec.PoolName);
                    PimsTableColumn pgueseCol = tPGUESS.AddColumn(rec.QualityName);
                    if (pgueseRow[pgueseCol] == 1e30) {
                        if (tMaterial.VTW != 1e30) {
                            tPGUESS[pgueseRow, pgueseCol] = tMaterial.VTW / dTempVTW;
                        } else if (tMaterial.TagType.ToString().Contains("Inventoried")) {
                            pgueseRow[pgueseCol] = 1;
                            PimsMessage pTempMessage = new PimsMessage("IDS_W371", new string[] { "PINV" }, "", "", pgueseRow.Name);
                            PimsSession.Singleton.PimsMessages.Add(pTempMessage);
                        } else {
                            pgueseRow[pgueseCol] = 999;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// method Augment excl spg
        /// </summary>
        public void AugmentEXCLSPG() {
            // Collects into ExcludeGravityRows the submodel rows whose quality basis differs from
            // the model basis for a pool that has neither an SPG recursion nor an SPG value in
            // BLNXXX. It then reports the R, G and L rows held there.
            PimsTable tAssays = Tables["BLNXXX"];
            PimsTableColumn colSPGAssays = tAssays?.Columns["SPG"];

            // The test further down selects weight qualities on a volume basis and non-weight
            // qualities otherwise.
            bool tIsVolumeSpec = !Settings.VolumeBasis;
            foreach (PimsTableSubmodel subModel in Submodels) {
                PimsTableSubmodel subT = GetSubmodelTable(subModel.TableName);
                if (subT != null && !subT.IsDisabled) {
                    foreach (PimsTableRow tRow in subT.Rows) {
                        // Rows with system key R, E, L, G, N or X are checked column by column,
                        // and each column is treated as a pool.
                        if (tRow.SystemKey.Value == "R" || tRow.SystemKey.Value == "E" || tRow.SystemKey.Value == "L" || tRow.SystemKey.Value == "G" || tRow.SystemKey.Value == "N" || tRow.SystemKey.Value == "X") {
                            PimsQuality tSpec = Tags.Qualities(tRow.Field[1]);
                            if (tSpec != null) {
                                bool tIsWeightSpec = tSpec.WeightQuality;
                                if (tIsVolumeSpec != tIsWeightSpec) {
                                    foreach (PimsTableColumn tCol in tRow.SparseColumnEntries) {
                                        PimsRecursion spgRec = GetRecursion("SPG", tCol.Name);
                                        if (spgRec == null && (colSPGAssays == null || tAssays[tCol.Name, colSPGAssays.Name] == 1e30)) {
                                            // In a crude submodel, a pool with an "R" + "SPG" +
                                            // Field[2] entry is spared when the crude unit's assay
                                            // table gives an ISPG value for Field[2]. The crude
                                            // unit is named by the table name without its first
                                            // character.
                                            if (subT.IsCrudeSubmodel) {
                                                String str = nameConcat(new string[] { "R", "SPG", tRow.Field[2] });
                                                if (subT[str, tCol.Name] != 1e30) {
                                                    double temp = 1e30;
                                                    PimsTable curTable = null;
                                                    PimsCrudeUnit unit = Tags.CrudeUnits(subT.TableName.Substring(1));
                                                    if (unit != null) {
                                                        curTable = GetTable(unit.ZAssay.TableName);
                                                    }

                                                    if (curTable != null) {
                                                        PimsTableColumn curCol = curTable.Columns[tCol.Name];
                                                        if (curCol != null) {
                                                            PimsTableRow curRow = curTable.Rows[nameConcat(new string[] { "ISPG", tRow.Field[2] })];
                                                            if (curRow != null) {
                                                                temp = curRow[curCol];
                                                            } else {
                                                                // If no ISPG row exists, a final digit greater than
                                                                // 1 that matches the table's final character is
                                                                // replaced by "1". For example, "ABC3" in a table
                                                                // ending in "3" looks up "ISPGABC1".
                                                                if (tRow.Field[2].Substring(tRow.Field[2].Length - 1) == subT.TableName.Substring(subT.TableName.Length - 1)) {
                                                                    String value = tRow.Field[2].Substring(tRow.Field[2].Length - 1);
                                                                    if (isNumber(value) && Convert.ToInt32(value) > 1) {
                                                                        String tRow2 = nameConcat(new string[] { tRow.Field[2].Substring(0, tRow.Field[2].Length - 1), "1" });
                                                                        curRow = curTable.Rows[nameConcat(new string[] { "ISPG", tRow2 })];
                                                                        if (curRow != null) {
                                                                            temp = curRow[curCol];
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    if (temp != 1e30) {
                                                        continue;
                                                    }
                                                }
                                            }

                                            // A row is added once even when several of its pools
                                            // qualify.
                                            if (!ExcludeGravityRows.Contains(tRow.Name)) {
                                                ExcludeGravityRows.Add(tRow.Name);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (tRow.SystemKey.Value == "Z" && tRow.Field[2] != null) {
                            PimsQuality tSpec = Tags.Qualities(tRow.Field[1]);
                            if (tSpec != null) {
                                bool tIsWeightSpec = tSpec.WeightQuality;
                                if (tIsVolumeSpec != tIsWeightSpec) {
                                    PimsRecursion spgRec = GetRecursion("SPG", tRow.Field[2]);
                                    if (spgRec == null && (colSPGAssays == null || tAssays[tRow.Field[2], colSPGAssays.Name] == 1e30)) {
                                        for (int i = 0; i < 2; i++) {
                                            String rowType = "G";
                                            if (i == 1) {
                                                rowType = "L";
                                            }

                                            PimsTableRow assayedRow = subT.Rows[nameConcat(new string[] { rowType, tRow.Field[1], tRow.Field[2] })];
                                            if (assayedRow != null && !ExcludeGravityRows.Contains(assayedRow.Name)) {
                                                ExcludeGravityRows.Add(assayedRow.Name);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // ExcludeGravityRows is not cleared in this method, so entries already present are
            // reported too. E, N and X rows are kept in the list but produce no IDS_W736_1.
            foreach (String rows in ExcludeGravityRows) {
                if (rows.StartsWith("R", false, englishCulture) || rows.StartsWith("G", false, englishCulture) || rows.StartsWith("L", false, englishCulture)) {
                    PimsMessage rTempMessage = new PimsMessage("IDS_W736_1", new string[] { "SUBMODEL" }, "", "", rows);
                    PimsSession.Singleton.PimsMessages.Add(rTempMessage);
                }
            }
        }
	}
}
