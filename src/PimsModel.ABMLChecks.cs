using System;
using System.Collections;
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	/// Pims model.  A collection of tables and supporting attributes.
	/// </summary>
	public partial class PimsModel : PimsGlobalObject
	{
		#region generate BML properties
		/// <summary>
		/// Generate input stream prperties needed by BML calculations
		/// This is used for the case where no standard property values are entered. Instead,
		/// The standard ABML input format is entered and BML calculations are performed to give 
		/// these standard property values. Note that under this mode, nothing occurs for the case 
		/// of ractiors or pool nodes since all properties are enetered for these two node types.
		/// In a mixed-mode situation where only some properties are entered the code is also
		/// smart enough to populate those not entered.
		/// </summary>
		public void ABMLGetETOHProp()
		{
			//return if no ABML correlation defined
			if (!Tags.ABMLCorrTagHash.ContainsKey("CARBOB"))
			{
				return;
			}

			bool bShutdownXLP = false;
			if (pXLP == null || pXLP.Ptr == IntPtr.Zero)
			{
				//restart
				bShutdownXLP = true;
				pXLP = new XLPManager(ModelName);
			}

			//find out how many values to be calculated
			int nProps = 0;
			foreach (PimsABMLCorrelation abmlCorr in Tags.ABMLCorrTagList)
			{
				string tmpCode = abmlCorr.Name.ToUpper();
				if (tmpCode == "CT10BLEND" || tmpCode == "CT50BLEND" || tmpCode == "CT90BLEND" || tmpCode == "CRVP" ||
					tmpCode == "CD86ONE90BLEND" || tmpCode == "CD86FROMPERCENTOFF")
				{
					// Each of these correlations pairs its inputs, so half the input count,
					// rounded down, is the number of ethanol properties expected. For example, 5
					// inputs give 2.
					nProps += (int)Math.Floor(1.0 * abmlCorr.nInProps / 2.0);
				}
			}
			//multiply the number of periods if it is periodic model
			if (Tags.PeriodTagList.Count > 0)
			{
				// A periodic model stores one value per property per period, so 2 properties over
				// 3 periods are expected as 6 entries.
				nProps *= Tags.PeriodTagList.Count;
			}

			//create BLNTEMP (ethanol VOL% column, all rows) : assume only 1 row (H, I, L etc)
			string sColETOH = "";
			PimsABMLCorrelation blendRecipe = Tags.ABMLCorrTagHash["CARBOB"];
			// The ethanol column is taken only when the last CARBOB input is VOLETOH. Otherwise
			// sColETOH stays empty and no BLNPROP row is copied below.
			if (blendRecipe != null && blendRecipe.InPropText[blendRecipe.nInProps - 1] == "VOLETOH")
			{
				sColETOH = blendRecipe.InProps[blendRecipe.nInProps - 1];
			}

			PimsTable blnTemp = new PimsTable(this, "BLNTEMP");
			PimsTableRow row = null;
			PimsTableColumn col = null;
			foreach (PimsTableRow r1 in BLNPROP.Rows.RowList)
			{
				// Rows are matched on the first three characters of their name against the ethanol
				// column. A row name seen twice is copied only once.
				if (r1.Name.Substring(0, 3) == sColETOH && blnTemp.Rows[r1.Name] == null)
				{
					row = blnTemp.AddRow(r1.Name);//copy ETOH rows
					foreach (PimsTableColumn c1 in r1.SparseColumnEntries)
					{
						col = blnTemp.AddColumn(c1.Name);
						row[col] = r1[c1];//copy all column data
					}
				}
			}

			//use the property values to calculate BML properties and store them in BLNTEMP
			foreach (PimsABMLCorrelation abmlCorr in Tags.ABMLCorrTagList)
			{
				if (abmlCorr.IsIndexCorrelation)
				{
					//get BML correlation pointer
					int i = pXLP.GetBMLCorrelationIndex(abmlCorr.Name.ToUpper());
					XLPBMLCorrelation oBMLCorr = null;
					if (i >= 0)
					{
						oBMLCorr = pXLP.MakeAddBMLCorrelationInstance(i);
					}

					// Only the copied ethanol rows are evaluated, so BLNPROP itself is never
					// changed here.
					foreach (PimsTableRow r in blnTemp.Rows.RowList)
					{
						int missed = 0;
						//check if property needs to be populated
						for (int j = 0; j < abmlCorr.nOutProps; j++)
						{
							col = blnTemp.AddColumn(abmlCorr.OutProps[j]);
							// An output counts as missing when it is NA8 or IGN8. A row whose
							// outputs are all entered is skipped, which gives the mixed-mode
							// behaviour where user values are kept.
							if (r[col] == NA8 || r[col] == IGN8)
							{
								missed++;
							}
						}
						if (missed != 0)
						{//proceed only if there is need to populate
							//check if input property values are properly defined
							bool bInValid = false;
							double[] inProps = new double[abmlCorr.nInProps];
							for (int j = 0; j < abmlCorr.nInProps; j++)
							{
								if (abmlCorr.InProps[j] != null)
								{
									col = blnTemp.Columns[abmlCorr.InProps[j]];
									//the ABML input must either be populated from ABML table or previous common correlation
									if (col != null)
									{
										// IGN8 inputs go to the correlation as NA8, an unresolved
										// dependency, and still allow a calculation. Only a true
										// NA8 input blocks the row.
										if (r[col] == IGN8 || r[col] == NA8)
										{
											inProps[j] = NA8;
											if (r[col] == NA8)
											{
												bInValid = true;
											}
										}
										else
										{
											inProps[j] = r[col];
										}
									}
								}
							}

							//skip bad input
							if (!bInValid)
							{
								//we have valid ABML input to do ABML calculations
								for (int j = 0; j < abmlCorr.nInProps; j++)
								{
									// Scale and offset are applied only to real values, so the NA8
									// markers reach the correlation unchanged.
									if (abmlCorr.InProps[j] != null && Math.Abs(inProps[j]) != IGN8 && inProps[j] != NA8)
									{
										inProps[j] = inProps[j] * abmlCorr.Scale[j] + abmlCorr.Offset[j];
									}
								}
								int iRetVal = 0;
								double[] outProps = new double[abmlCorr.nOutProps];
								// User expressions and index interpolations run only when the
								// optimizer has no built-in correlation of this name.
								if (oBMLCorr == null && abmlCorr.nCorrUser > 0)
								{
									//user defined methods
									if (abmlCorr.nCorrUser == 1 && abmlCorr.nOutProps == 1)
									{
										ArrayList inputs = new ArrayList();
										for (int j = 0; j < abmlCorr.nInProps; j++)
										{
											inputs.Add(inProps[j]);
										}
										//this is an Expression, can execute the correlation
										outProps[0] = GetPropCalcResult(abmlCorr.OutProps[0], abmlCorr.PCExpression, inputs);
									}
									else if (abmlCorr.nCorrUser == 2 && abmlCorr.nOutProps == 1)
									{
										InterpolationResult interp = InterpolationResult.Success;
										//this is an interpolation on an index
										foreach (PimsQualityIndex qualityInfo in Tags.QualityIndexList)
										{
											if (qualityInfo.QualityName == abmlCorr.InProps[0])
											{
												// The last argument selects the direction: 0 maps
												// from the quality to the index, and 1 maps back
												// from the index to the quality.
												outProps[0] = CalcFromIndex(qualityInfo.Name, inProps[0], 0, out interp);
												if (interp == InterpolationResult.Success)
												{
													// Only the first quality index that matches is used.
													// A failed interpolation is reported, and
													// outProps[0] keeps whatever CalcFromIndex returned.
													break;
												}
												CalcFromIndexMessage(qualityInfo.Name, inProps[0], r.Name, interp);
												break;
											}
											else if (qualityInfo.Name == abmlCorr.InProps[0])
											{
												outProps[0] = CalcFromIndex(qualityInfo.QualityName, inProps[0], 1, out interp);
												if (interp == InterpolationResult.Success)
												{
													break;
												}
												CalcFromIndexMessage(qualityInfo.QualityName, inProps[0], r.Name, interp);
												break;
											}
										}
									}
								}
								else if (oBMLCorr != null)
								{
									//resolve important input properties
									//care must be taken to resolve the input props
									//This item is not initialized with subindex. In the BML this is resolved
									iRetVal = oBMLCorr.SetBMLInputProperties(inProps.Length, inProps);
									for (int j = 0; j < abmlCorr.nCoeffs; j++)
									{
										if (abmlCorr.Coeffs[j] != null && abmlCorr.CoeffValues[j] != NA8)
										{
											if (abmlCorr.Coeffs[j] != "MONOTONE" && abmlCorr.Coeffs[j] != "SKIP_GEN")
											{
												oBMLCorr.SetBMLCoefficient(j, abmlCorr.CoeffValues[j]);
											}
											else if (abmlCorr.Coeffs[j] == "MONOTONE")
											{
												oBMLCorr.SetBMLMonotoneOption(abmlCorr.CoeffValues[j]);
											}
										}
									}
									iRetVal = oBMLCorr.BMLCalculate();

									// A nonzero return leaves outProps at zeros. The check at 221
									// then stops them from being stored.
									if (iRetVal == 0)
									{
										outProps = oBMLCorr.GetBMLOutputPropertyValues(outProps.Length);
									}
								}

								// On the user-defined path iRetVal is never changed, so its
								// results are always stored.
								if (iRetVal == 0)
								{
									for (int j = 0; j < abmlCorr.nOutProps; j++)
									{
										if (abmlCorr.OutProps[j] != null)
										{
											outProps[j] = outProps[j] * abmlCorr.Gain[j] + abmlCorr.Bias[j];
											col = blnTemp.Columns[abmlCorr.OutProps[j]];
											if (col != null)
											{
												// Only empty cells are filled, so a value entered by
												// the user always wins over a calculated one.
												if (r[col] == IGN8 || r[col] == NA8)
												{
													r[col] = outProps[j];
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

			// Tags are parsed here so that Field[1] can be read below. It holds the period part of
			// the row name.
			blnTemp.ParseRowColTags();
			CETOPROP = new Dictionary<string, double>();
			foreach (PimsTableRow r1 in blnTemp.Rows.RowList)
			{
				bool same = false;
				// A row tagged with a known period writes only that period and may overwrite
				// earlier entries. An untagged row fills every period but never overwrites.
				if (IsPeriodic && r1.Field[1] != null && Tags.PeriodTagHash.ContainsKey(r1.Field[1]))
				{
					same = true;
				}
				foreach (PimsABMLCorrelation abmlCorr in Tags.ABMLCorrTagList)
				{
					string tmpCode = abmlCorr.Name.ToUpper();
					if (tmpCode == "CRVP" || tmpCode == "CT10BLEND" || tmpCode == "CT50BLEND" || tmpCode == "CT90BLEND" ||
						tmpCode == "CD86ONE90BLEND" || tmpCode == "CD86FROMPERCENTOFF")
					{
						// The last two inputs are left out, so only the stock-property inputs
						// become CETOPROP entries.
						for (int j = 0; j < abmlCorr.nInProps - 2; j++)
						{
							string inProp = abmlCorr.InProps[j];
							col = blnTemp.Columns[inProp];
							if (col != null && r1[col] != NA8)
							{
								//for PeriodicModel, the value can be set for all periods
								foreach (PimsPeriod period in Tags.PeriodTagList)
								{
									if (!same || period.PeriodName == r1.Field[1])
									{
										// PeriodContext is set before nameConcat so the key is
										// built for that period. It is cleared at the end of the
										// method.
										PeriodContext = period;
										string key = nameConcat(inProp, period.PeriodName);
										// If there are no periods, this loop never runs and no
										// entry is added.
										if (!CETOPROP.ContainsKey(key))
										{
											CETOPROP.Add(key, r1[col]);
										}
										else if (same)
										{
											CETOPROP[key] = r1[col];
										}
									}
								}
							}
						}
					}
				}
			}

			//number of missed properties will compromise the quality of optimizer results
			if (CETOPROP.Count != nProps)
			{
				PimsMessage msi = new PimsMessage("IDS_E641", new string[] { "ABML", "BLNPROP" }, "", "",
					new string[] { sColETOH, (nProps - CETOPROP.Count).ToString() });
				PimsSession.Singleton.PimsMessages.Add(msi);
			}

			//restore optimizer pointer
			if (bShutdownXLP)
			{
				pXLP.DestroyXLP();
				pXLP = null;
			}
			periodContext = null;
		}
		#endregion

		#region check ABML validity
		/// <summary>
		/// Check each property on the blend specification value against
		/// a dependency resolution process based on ABML correlation
		/// To make this work document all non-user correlations needing secondary
		/// input properties.
		/// </summary>
		public void ABMLCheckPguess()
		{
			//exit if no ABML correlations
			if (Tags.ABMLCorrTagList.Count == 0 || BLENDS.Columns.ColumnList.Count == 0 || BLENDS.Rows.RowList.Count == 0
				|| BLNSPEC.Rows.RowList.Count == 0)
			{
				return;
			}
			PimsTableColumn colArcs = BLENDS.Columns[Keys[36]];
			PimsTableRow rowFix = BLNSPEC.Rows[Keys[38]];
			if (colArcs == null)
			{
				return;
			}

			//start the dependency resolution  at order of the outputs of the group correlations
			PimsTableRow row = null;
			PimsTableColumn col = null;
			PimsTable blnSpec = BLNSPEC;
			PimsTable blendActive = BLENDS;
			PimsTable groups = GROUPS;
			PimsTable pguess = PGUESS;
			PimsTable rfg = RFG;
			int maxOrder = 0;
			int minOrder = 1000;
			foreach (PimsABMLCorrelation abmlCorr in Tags.ABMLCorrTagList)
			{
				if (abmlCorr.Order > maxOrder)
				{
					maxOrder = abmlCorr.Order;
				}
				if (abmlCorr.Order < minOrder)
				{
					minOrder = abmlCorr.Order;
				}
			}
			// Correlations are visited from the highest Order down. N/X rows added for inputs at
			// one level are then seen as outputs when a lower-Order correlation producing them is
			// checked.
			for (int k = maxOrder; k >= minOrder; k--)
			{
				foreach (PimsABMLCorrelation abmlCorr in Tags.ABMLCorrTagList)
				{
					string corrType = abmlCorr.Name.ToUpper();
					// Index correlations are skipped here because ABMLFillIndexInArray computes
					// them.
					if (abmlCorr.Order == k && !abmlCorr.IsIndexCorrelation)
					{
						for (int j = 0; j < abmlCorr.nOutProps; j++)
						{
							if (abmlCorr.OutProps[j] != null)
							{
								// Both the N-prefixed and X-prefixed BLNSPEC rows of the output
								// are checked. A spec in either one makes its inputs required.
								for (int n = 0; n < 2; n++)
								{
									PimsTableRow blnspecInputProp = null;
									if (n == 0)
									{
										blnspecInputProp = blnSpec.Rows[nameConcat("N", abmlCorr.OutProps[j])];
									}
									else
									{
										blnspecInputProp = blnSpec.Rows[nameConcat("X", abmlCorr.OutProps[j])];
									}
									if (blnspecInputProp != null)
									{
										//blend loop
										foreach (PimsTableColumn colBlnspec in blnSpec.Columns.ColumnList)
										{
											if (blnspecInputProp[colBlnspec] != NA8)
											{
												row = blendActive.Rows[colBlnspec.Name];
												if (row != null)
												{
													// Only blends with an ACTIVE value are checked.
													if (colArcs != null && row[colArcs] != NA8)//ACTIVE defined
													{
														row = groups.Rows[colBlnspec.Name];
														// A blend without a GROUPS row is a single stock.
														// Otherwise each member of the group is checked,
														// except the Keys[15] column.
														if (row == null)//simple stock
														{
															if (!ABMLSkipIndex(colBlnspec.Name, corrType))
															{
																PimsTableRow pguessRow = pguess.Rows[colBlnspec.Name];
																if (pguessRow == null)
																{
																	// A required stock with no PGUESS row at all gets
																	// error IDS_E633, and its inputs are not checked.
																	PimsMessage mss = new PimsMessage("IDS_E633",
																		new string[] { "ABML", "PGUESS", "BLNSPEC" },
																		blnspecInputProp.Name, colBlnspec.Name, new string[] { colBlnspec.Field[0], abmlCorr.Name });
																	PimsSession.Singleton.PimsMessages.Add(mss);
																}
																else
																{
																	//check properties needed by the ABML tag to populate
																	for (int p = 0; p < abmlCorr.nInProps; p++)
																	{
																		if (abmlCorr.InProps[p] != null)//propertty needed for correlation
																		{
																			string abmlInProp = abmlCorr.InProps[p];

																			//visbreaker feed can be blend properties or visbreaker feed
																			//properties
																			if (corrType == "EPA" || corrType == "CARB" || corrType == "CARB3" || corrType == "CARB3M")
																			{
																				if (rfg != null && rfg.Rows.RowList.Count > 0)
																				{
																					PimsTableColumn colRfg = rfg.Columns["INDEX"];
																					if (colRfg != null)
																					{
																						foreach (PimsTableRow rrfg in rfg.Rows.RowList)
																						{
																							if (rrfg.Name == abmlInProp
																								&& rrfg[colRfg] != NA8)
																							{
																								abmlInProp = rrfg.Text;
																								break;
																							}
																						}
																					}
																				}
																			}

																			//look up the mapping ABML
																			bool bFound = false;
																			// An input that an ABML map produces for this blend
																			// needs no guess of its own. The map's source
																			// property is handled under the else branch instead.
																			foreach (PimsABMLMap tmpMap in Tags.ABMLMapTagList)
																			{
																				if (tmpMap.OutProp == abmlInProp && tmpMap.Blends.Contains(colBlnspec.Name))
																				{
																					bFound = true;
																					break;
																				}
																			}

																			if (!bFound)
																			{
																				//Warn if an optional input is not defined
																				if (ABMLOptionalInput(corrType, abmlInProp))
																				{
																					col = pguess.Columns[abmlInProp];
																					if (col == null || pguessRow[col] == NA8)
																					{
																						PimsMessage mss = new PimsMessage("IDS_W635",
																							new string[] { "ABML", "PGUESS", "BLNSPEC" },
																							blnspecInputProp.Name, colBlnspec.Name, new string[] { abmlInProp, colBlnspec.Field[0], abmlCorr.Name });
																						PimsSession.Singleton.PimsMessages.Add(mss);
																					}
																				}
																				else
																				{
																					//make column for the missing property
																					col = pguess.AddColumn(abmlInProp);
																					// A missing guess gets warning IDS_W634 and is set
																					// to IGN8. Later passes then see an existing entry
																					// and do not warn again, and the index fill treats
																					// it as a value still to be calculated.
																					if (pguessRow[col] == NA8)
																					{
																						PimsMessage mss = new PimsMessage("IDS_W634",
																							new string[] { "ABML", "PGUESS", "BLNSPEC" },
																							blnspecInputProp.Name, colBlnspec.Name, new string[] { abmlInProp, colBlnspec.Field[0], abmlCorr.Name });
																						PimsSession.Singleton.PimsMessages.Add(mss);
																						pguessRow[col] = IGN8;
																					}
																					row = blnSpec.Rows[nameConcat("X", abmlInProp)];
																					// If no X spec bounds the property for this blend,
																					// an N row holding -1000 is added. This makes the
																					// property a spec that a lower-Order pass will
																					// resolve. An existing value is never overwritten.
																					if (row == null || row[colBlnspec] == NA8)
																					{
																						row = blnSpec.AddRow(nameConcat("N", abmlInProp));
																						if (row[colBlnspec] == NA8)
																						{
																							row[colBlnspec] = -1000;
																						}
																					}
																					foreach (PimsABMLMap tmpMap in Tags.ABMLMapTagList)
																					{
																						// The mapped source property for the input gets the
																						// same guess and spec treatment, with the original
																						// input name used for the lookup.
																						if (tmpMap.OutProp == abmlCorr.InProps[p] && tmpMap.Blends.Contains(colBlnspec.Name))
																						{
																							col = pguess.AddColumn(tmpMap.InProp);
																							if (pguessRow[col] == NA8)
																							{
																								PimsMessage mss = new PimsMessage("IDS_W634",
																									new string[] { "ABML", "PGUESS", "BLNSPEC" },
																									blnspecInputProp.Name, colBlnspec.Name, new string[] { tmpMap.InProp, colBlnspec.Field[0], abmlCorr.Name });
																								PimsSession.Singleton.PimsMessages.Add(mss);
																								pguessRow[col] = IGN8;
																							}
																							row = blnSpec.Rows[nameConcat("X", tmpMap.InProp)];
																							if (row == null || row[colBlnspec] == NA8)
																							{
																								row = blnSpec.AddRow(nameConcat("N", tmpMap.InProp));
																								if (row[colBlnspec] == NA8)
																								{
																									row[colBlnspec] = -1000;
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
														else
														{
															PimsTableRow rowGroup = row;
															foreach (PimsTableColumn colBasis in rowGroup.SparseColumnEntries)
															{
																// Group members are checked against their own ACTIVE
																// value, while messages name the group's blend.
																if (colBasis.Name != Keys[15] && !ABMLSkipIndex(colBasis.Name, corrType))
																{
																	row = blendActive.Rows[colBasis.Name];
																	if (row != null && colArcs != null && row[colArcs] != NA8)
																	{
																		PimsTableRow pguessRow = pguess.Rows[colBasis.Name];
																		if (pguessRow == null)
																		{
																			PimsMessage mss = new PimsMessage("IDS_E633",
																				new string[] { "ABML", "PGUESS", "BLNSPEC" },
																				blnspecInputProp.Name, colBlnspec.Name, new string[] { colBasis.Name, abmlCorr.Name });
																			PimsSession.Singleton.PimsMessages.Add(mss);
																		}
																		else
																		{
																			//check properties needed by the ABML tag to populate
																			for (int p = 0; p < abmlCorr.nInProps; p++)
																			{
																				if (abmlCorr.InProps[p] != null)//propertty needed for correlation
																				{
																					string abmlInProp = abmlCorr.InProps[p];

																					//visbreaker feed can be blend properties or visbreaker feed
																					//properties
																					if (corrType == "EPA" || corrType == "CARB" || corrType == "CARB3" || corrType == "CARB3M")
																					{
																						if (rfg != null && rfg.Rows.RowList.Count > 0)
																						{
																							PimsTableColumn colRfg = rfg.Columns["INDEX"];
																							if (colRfg != null)
																							{
																								foreach (PimsTableRow rrfg in rfg.Rows.RowList)
																								{
																									if (rrfg.Name == abmlInProp
																										&& rrfg[colRfg] != NA8)
																									{
																										abmlInProp = rrfg.Text;
																										break;
																									}
																								}
																							}
																						}
																					}

																					//Warn if an optional input is not defined
																					if (ABMLOptionalInput(corrType, abmlCorr.InProps[p]))
																					{
																						col = pguess.Columns[abmlCorr.InProps[p]];
																						if (col == null || pguessRow[col] == NA8)
																						{
																							PimsMessage mss = new PimsMessage("IDS_W635",
																								new string[] { "ABML", "PGUESS", "BLNSPEC" },
																								blnspecInputProp.Name, colBlnspec.Name, new string[] { abmlCorr.InProps[p], colBasis.Name, abmlCorr.Name });
																							PimsSession.Singleton.PimsMessages.Add(mss);
																						}
																					}
																					else
																					{
																						//make column for the missing property
																						col = pguess.AddColumn(abmlInProp);
																						if (pguessRow[col] == NA8)
																						{
																							PimsMessage mss = new PimsMessage("IDS_W634",
																								new string[] { "ABML", "PGUESS", "BLNSPEC" },
																								blnspecInputProp.Name, colBlnspec.Name, new string[] { abmlInProp, colBasis.Name, abmlCorr.Name });
																							PimsSession.Singleton.PimsMessages.Add(mss);
																							pguessRow[col] = IGN8;
																						}

																						row = blnSpec.Rows[nameConcat("X", abmlInProp)];
																						if (row == null || row[colBlnspec] == NA8)
																						{
																							row = blnSpec.AddRow(nameConcat("N", abmlInProp));
																							if (row[colBlnspec] == NA8)
																							{
																								row[colBlnspec] = -1000;
																							}
																						}

																						foreach (PimsABMLMap tmpMap in Tags.ABMLMapTagList)
																						{
																							if (tmpMap.OutProp == abmlCorr.InProps[p] && tmpMap.Blends.Contains(colBasis.Name))
																							{
																								col = pguess.AddColumn(tmpMap.InProp);
																								if (pguessRow[col] == NA8)
																								{
																									PimsMessage mss = new PimsMessage("IDS_W634",
																										new string[] { "ABML", "PGUESS", "BLNSPEC" },
																										blnspecInputProp.Name, colBlnspec.Name, new string[] { tmpMap.InProp, colBasis.Name, abmlCorr.Name });
																									PimsSession.Singleton.PimsMessages.Add(mss);
																									pguessRow[col] = IGN8;
																								}

																								row = blnSpec.Rows[nameConcat("X", tmpMap.InProp)];
																								if (row == null || row[colBlnspec] == NA8)
																								{
																									row = blnSpec.AddRow(nameConcat("N", tmpMap.InProp));
																									if (row[colBlnspec] == NA8)
																									{
																										row[colBlnspec] = -1000;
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
													}
												}
											}
										}//blend loop
									}
								}
							}
						}
					}
				}
			}

			// Only the CARBOB, CARBOB2 and RBOB correlations are checked here, and only for blends
			// with a value in the Keys[38] row.
			if (rowFix != null)
			{
				//perform the dependency resolutin for hydrogen correlations.
				//normal dependency resolution process does not work.
				foreach (PimsABMLCorrelation abmlCorr in Tags.ABMLCorrTagList)
				{
					string corrType = abmlCorr.Name.ToUpper();
					if (corrType == "CARBOB" || corrType == "CARBOB2" || corrType == "RBOB")
					{
						foreach (PimsTableColumn colBlnspec in BLNSPEC.Columns.ColumnList)
						{
							if (rowFix[colBlnspec] != NA8)
							{
								// The fuel group decides which correlation applies: 6–7 use
								// CARBOB, 8–10 and 12–14 use CARBOB2, and 11 uses RBOB. Any other
								// group is skipped.
								int fuelGroup = (int)rowFix[colBlnspec];
								if (fuelGroup == 6 || fuelGroup == 7)
								{
									if (corrType != "CARBOB")
									{
										continue;
									}
								}
								else if (fuelGroup == 8 || fuelGroup == 9 || fuelGroup == 10
										|| fuelGroup == 12 || fuelGroup == 13 || fuelGroup == 14)
								{
									if (corrType != "CARBOB2")
									{
										continue;
									}
								}
								else if (fuelGroup == 11)
								{
									if (corrType != "RBOB")
									{
										continue;
									}
								}
								else
								{
									continue;
								}

								row = groups.Rows[colBlnspec.Name];
								if (row == null)//simple stock
								{
									row = blendActive.Rows[colBlnspec.Name];
									if (row != null && colArcs != null && row[colArcs] != NA8)
									{
										row = pguess.Rows[colBlnspec.Name];
										if (row != null)
										{
											for (int j = 0; j < abmlCorr.nOutProps; j++)
											{
												if (abmlCorr.OutProps[j] != null)
												{
													// Here the correlation outputs themselves, not its
													// inputs, get IGN8 guesses, so that the index fill
													// computes them.
													col = pguess.AddColumn(abmlCorr.OutProps[j]);
													if (row[col] == NA8)
													{
														PimsMessage mss = new PimsMessage("IDS_W634",
															new string[] { "ABML", "PGUESS", "BLNSPEC" },
															"", colBlnspec.Name, new string[] { abmlCorr.OutProps[j], colBlnspec.Field[0], abmlCorr.Name });
														PimsSession.Singleton.PimsMessages.Add(mss);
														row[col] = IGN8;
													}
												}
											}
										}
									}
								}
								else
								{
									PimsTableRow rowGroup = row;
									foreach (PimsTableColumn colBasis in rowGroup.SparseColumnEntries)
									{
										if (colBasis.Name != Keys[15] && !ABMLSkipIndex(colBasis.Name, corrType))
										{
											row = blendActive.Rows[colBasis.Name];
											if (row != null && colArcs != null && row[colArcs] != NA8)
											{
												PimsTableRow rowPguessBasis = pguess.Rows[colBasis.Name];
												if (rowPguessBasis != null)
												{
													for (int j = 0; j < abmlCorr.nOutProps; j++)
													{
														if (abmlCorr.OutProps[j] != null)
														{
															//eliminate the effect of intermediate properties i.e. SULFUR_H and SULFUR_L
															//when deciding on missing properties
															col = pguess.AddColumn(abmlCorr.OutProps[j]);
															if (rowPguessBasis[col] == NA8)
															{
																PimsMessage mss = new PimsMessage("IDS_W634",
																	new string[] { "ABML", "PGUESS", "BLNSPEC" },
																	"", colBlnspec.Name, new string[] { abmlCorr.OutProps[j], colBasis.Name, abmlCorr.Name });
																PimsSession.Singleton.PimsMessages.Add(mss);
																rowPguessBasis[col] = IGN8;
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
			}

			if (ModelType == PimsModelType.PPIMS)
			{
				// In a PPIMS model, for every pair of PGUESS rows sharing Field[0] where the first
				// row has a period tag, an IGN8 in the first row is copied into NA8 cells of the
				// later row. The pairs are checked in quadratic time.
				for (int me = 0; me < pguess.Rows.RowList.Count - 1; me++)
				{
					for (int m = me + 1; m < pguess.Rows.RowList.Count; m++)
					{
						PimsTableRow r1 = (PimsTableRow)pguess.Rows.RowList[me];
						PimsTableRow r2 = (PimsTableRow)pguess.Rows.RowList[m];
						//for PPIMS period must be empty
						if (r1.Field[1] != null && r1.Field[0] == r2.Field[0])
						{
							foreach (PimsTableColumn ca in pguess.Columns)
							{
								if (r1[ca] == IGN8 && r2[ca] == NA8)
								{
									r2[ca] = IGN8;
								}
							}
						}
					}
				}
			}
		}
		#endregion

		#region Fill ABML index in array
		/// <summary>
		/// Add input property to the out put array of the stock and 
		/// calculate if possible 
		/// dependency during the first instantiation of the model in order to
		/// maximize indexes calculated in an array.
		/// Need to do for each valid stock
		/// Idea will be to calculate it once and if it is called again make it efficient
		/// </summary>
		public void ABMLFillIndexInArray()
		{
			//exit if no ABML correlations
			if (Tags.ABMLCorrTagList.Count == 0)
			{
				return;
			}

			bool bShutdownXLP = false;
			if (pXLP == null || pXLP.Ptr == IntPtr.Zero)
			{
				//restart
				bShutdownXLP = true;
				pXLP = new XLPManager(ModelName);
			}

			// Collects each (input, correlation) pair so the step at 1079 can tell whether another
			// correlation still needs an input before it is cleared.
			List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
			foreach (PimsABMLCorrelation abmlCorr in Tags.ABMLCorrTagList)
			{
				for (int j = 0; j < abmlCorr.nInProps; j++)
				{
					if (abmlCorr.InProps[j] != null)
					{
						KeyValuePair<string, string> pair = new KeyValuePair<string, string>(abmlCorr.InProps[j], abmlCorr.Name);
						list.Add(pair);
					}
				}
			}

			//loop thru each correlation defined
			PimsTableColumn col = null;
			foreach (PimsABMLCorrelation abmlCorr in Tags.ABMLCorrTagList)
			{
				if (abmlCorr.IsIndexCorrelation)
				{
					//get BML correlation pointer
					int i = pXLP.GetBMLCorrelationIndex(abmlCorr.Name.ToUpper());
					XLPBMLCorrelation BMLCorrelationInstance = null;
					if (i >= 0)
					{
						BMLCorrelationInstance = pXLP.MakeAddBMLCorrelationInstance(i);
					}

					foreach (PimsTableRow r in PGUESS.Rows)
					{
						//check if correlation already done
						int count = 0;

						// The loop stops at the first output that has a real value. In that case
						// count stays below nOutProps and the row is skipped.
						for (count = 0; count < abmlCorr.nOutProps; count++)
						{
							if (abmlCorr.OutProps[count] != null)
							{
								col = PGUESS.Columns[abmlCorr.OutProps[count]];
								if (col == null)
								{
									// Output columns are created before the check so that results
									// can be stored.
									col = PGUESS.AddColumn(abmlCorr.OutProps[count]);
								}
								if (r[col] != IGN8 && r[col] != NA8)
								{
									break;
								}
							}
						}

						//proceed only if none of the outputs has a value yet
						if (count >= abmlCorr.nOutProps)
						{
							//initialize NA counter
							bool badInput = false;
							bool missingColumn = false;
							double[] inputs = new double[abmlCorr.nInProps];

							//check if input property values are properly defined
							//create missing columns if needed
							count = 0;
							for (; count < abmlCorr.nInProps; count++)
							{
								if (abmlCorr.InProps[count] != null)
								{
									col = PGUESS.Columns[abmlCorr.InProps[count]];
									//the ABML input must either be populated from ABML table or previous common correlation
									if (col != null)
									{
										if (r[col] == IGN8 || r[col] == NA8)
										{
											// IGN8 goes to the correlation as NA8, meaning a
											// dependency that a later correlation may still
											// resolve.
											inputs[count] = NA8;	// indicator value for unresolved dependency	
											if (r[col] == NA8)
											{
												badInput = true;	// indicator value for bad property	
											}
										}
										else
										{
											inputs[count] = r[col];
										}
									}
									else
									{
										missingColumn = true;
									}
								}
							}

							if (badInput || missingColumn)
							{
								if (missingColumn)
								{
									// A missing input column leaves the row loop, so no remaining
									// PGUESS row is evaluated for this correlation.
									break;
								}
								else
								{
									//only if it is not bdllowed do this
									if (!abmlCorr.Name.ToUpper().StartsWith("GNDXF", false, englishCulture) &&
										!abmlCorr.Name.ToUpper().StartsWith("GBLNVAL", false, englishCulture))
									{

										//see if there are enough data in this row to calculate the correlation outputs (note they may already exist)
										count = 0;
										for (; count < abmlCorr.nInProps; count++)
										{
											if (abmlCorr.InProps[count] != null)
											{
												col = PGUESS.Columns[abmlCorr.InProps[count]];
												if (col == null || (col != null && r[col] == NA8))
												{
													break;
												}
											}
										}

										// Allow for IGN8 on some correlations that are allowed to run with missing inputs or when missing a Column in PGUESS file:
										if (count >= abmlCorr.nInProps)
										{
											count = 0;
											for (; count < abmlCorr.nOutProps; count++)
											{
												if (abmlCorr.OutProps[count] != null)
												{
													col = PGUESS.Columns[abmlCorr.OutProps[count]];
													if (col != null)
													{
														r[col] = IGN8;
													}
												}
											}

											//build gasconda blend properties and ignore this row if it is a gasconda
											col = BLNMIX.Columns[r.Field[0]];
											if (col == null)
											{
												count = 0;
												for (; count < abmlCorr.nInProps; count++)
												{
													if (abmlCorr.InProps[count] != null)
													{
														col = PGUESS.Columns[abmlCorr.InProps[count]];
														//the ABML input must either be populated from ABML table or previous common correlation
														if (col != null)
														{
															r[col] = NA8;
														}
													}
												}
											}
										}
									}
								}
							}
							else
							{
								//we have valid ABML input to do ABML calculations
								for (count = 0; count < abmlCorr.nInProps; count++)
								{
									// Scale and offset are applied only to real values, so the NA8
									// markers reach the correlation unchanged.
									if (abmlCorr.InProps[count] != null && Math.Abs(inputs[count]) != IGN8 && inputs[count] != NA8)
									{
										inputs[count] = inputs[count] * abmlCorr.Scale[count] + abmlCorr.Offset[count];
									}
								}

								//execute the BML correlation
								int iRetVal = 0;
								double[] outputs = new double[abmlCorr.nOutProps];

								if (abmlCorr.nCorrUser > 0 && BMLCorrelationInstance == null)
								{
									//user defined methods
									if (abmlCorr.nCorrUser == 1 && abmlCorr.nOutProps == 1)
									{
										ArrayList inValues = new ArrayList();
										for (count = 0; count < abmlCorr.nInProps; count++)
										{
											inValues.Add(inputs[count]);
										}
										//this is an Expression, can execute the correlation
										outputs[0] = GetPropCalcResult(abmlCorr.OutProps[0], abmlCorr.PCExpression, inValues);
									}
									else if (abmlCorr.nCorrUser == 2 && abmlCorr.nOutProps == 1)
									{
										InterpolationResult interp = InterpolationResult.Success;
										//this is an interpolation on an index
										foreach (PimsQualityIndex qualityInfo in Tags.QualityIndexList)
										{
											if (qualityInfo.QualityName == abmlCorr.InProps[0])
											{
												outputs[0] = CalcFromIndex(qualityInfo.Name, inputs[0], 0, out interp);
												if (interp == InterpolationResult.Success)
												{
													break;
												}
												CalcFromIndexMessage(qualityInfo.Name, inputs[0], r.Name, interp);
												break;
											}
											else if (qualityInfo.Name == abmlCorr.InProps[0])
											{
												outputs[0] = CalcFromIndex(qualityInfo.QualityName, inputs[0], 1, out interp);
												if (interp == InterpolationResult.Success)
												{
													break;
												}
												CalcFromIndexMessage(qualityInfo.QualityName, inputs[0], r.Name, interp);
												break;
											}
										}

									}
									else
									{
										iRetVal = 0;
									}
								}
								else if (BMLCorrelationInstance != null)
								{
									iRetVal = BMLCorrelationInstance.SetBMLInputProperties(inputs.Length, inputs);
									// Set any step-specific coefficents: 
									count = 0;
									for (; count < abmlCorr.nCoeffs; count++)
									{
										if (abmlCorr.Coeffs[count] != null && abmlCorr.CoeffValues[count] != NA8)
										{
											if (abmlCorr.Coeffs[count] != "MONOTONE" && abmlCorr.Coeffs[count] != "SKIP_GEN")
											{
												BMLCorrelationInstance.SetBMLCoefficient(count, abmlCorr.CoeffValues[count]);
											}
											else if (abmlCorr.Coeffs[count] == "MONOTONE")
											{
												BMLCorrelationInstance.SetBMLMonotoneOption(abmlCorr.CoeffValues[count]);
											}
										}
									}
									// Calculate the correlation:
									iRetVal = BMLCorrelationInstance.BMLCalculate();

									if (iRetVal == 0)
									{
										outputs = BMLCorrelationInstance.GetBMLOutputPropertyValues(outputs.Length);
									}
									else
									{
										// A failed built-in calculation is reported with IDS_E624
										// for the row, and its outputs stay unset.
										PimsMessage mss = new PimsMessage("IDS_E624", new string[] { "ABML" },
											"", "", new string[] { abmlCorr.Name, r.Name });
										PimsSession.Singleton.PimsMessages.Add(mss);
									}
								}

								if (iRetVal == 0)
								{
									for (count = 0; count < abmlCorr.nOutProps; count++)
									{
										if (abmlCorr.OutProps[count] != null)
										{
											outputs[count] = outputs[count] * abmlCorr.Gain[count] + abmlCorr.Bias[count];

											//clean numerical noise
											if (Math.Abs(outputs[count]) < 0.0001)
											{
												outputs[count] = 0;
											}

											col = PGUESS.Columns[abmlCorr.OutProps[count]];
											if (col != null)
											{
												// Only empty cells are filled. Values entered by the
												// user stay as they are.
												if (r[col] == IGN8 || r[col] == NA8)
												{
													r[col] = outputs[count];
												}
											}
										}
									}

									//build stocks and ignore this row if it is a stock
									col = BLNMIX.Columns[r.Field[0]];
									// Once a row is calculated, and its first field is not a
									// BLNMIX column, its inputs are cleared to NA8.
									if (col == null)
									{
										// For correlation type -6, an input is cleared only if no
										// other correlation lists it. This keeps inputs that later
										// correlations still need.
										if (abmlCorr.nCorrType == -6)	// Gasconda RON - we can set other output cols to IGN8:
										{
											count = 0;
											for (; count < abmlCorr.nInProps; count++)
											{
												if (abmlCorr.InProps[count] != null)
												{
													//check if this input is needed by other correlations
													bool same = false;
													foreach (KeyValuePair<string, string> pair in list)
													{
														if (pair.Key == abmlCorr.InProps[count] && pair.Value != abmlCorr.Name)
														{
															same = true;
															break;
														}
													}
													if (!same)
													{
														col = PGUESS.Columns[abmlCorr.InProps[count]];
														if (col != null)
														{
															r[col] = NA8;	// indicator
														}
													}
												}
											}

										} else {
											count = 0;
											for (; count < abmlCorr.nInProps; count++)
											{
												if (abmlCorr.InProps[count] != null)
												{
													col = PGUESS.Columns[abmlCorr.InProps[count]];
													// Inputs marked as preserved sub-indexes for this
													// row keep their values.
													if (col != null && !IsABMLSubIndexPreserve(abmlCorr.InProps[count], r.Name))
													{
														r[col] = NA8;	// indicator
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

			// The optimizer is destroyed only when this method created it.
			if (bShutdownXLP)
			{
				pXLP.DestroyXLP();
				pXLP = null;
			}
		}
		#endregion
	}
}
