/*
 * When distillation is enabled, this method builds the PGUESS guess table and the PCALC table from
 * each crude unit's cuts, then builds one crude submodel table per unit from that unit's assay
 * table. The first pass over the units checks each cut against the assay. It removes cuts whose
 * rows are missing or blank from unit.CrudeCuts, then adds PGUESS rows, quality columns and PCALC
 * destination rows keyed by segregated cut names. The second pass reads the finished PGUESS. It
 * writes charge, yield, swing-edge, utility, capacity, include, balance, end-point and copied
 * assay rows into each submodel. Both passes post warnings and errors to
 * PimsSession.Singleton.PimsMessages, and UpdPGUESS runs last.
 */
using System;
using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	public partial class PimsModel: PimsGlobalObject
	{
		/// <summary>
		/// Generates the distillation guess tables and the crude unit submodels.
		/// </summary>
		public void GenDst()
		{

			// Nothing is generated or validated when distillation is off, so PGUESS and PCALC are
			// left as they are.
			if (!ifDistillation) return;
			// layerCode is the system key prefix for yield rows in the assay tables. It defaults
			// to Keys[42] and switches to Keys[45] when the model is not on a volume basis, and
			// every later nameConcat on yields uses it.
			string layerCode = Keys[42];
			bool xyesPROD = false;
			if (!Settings.VolumeBasis)
				layerCode = Keys[45];

			// These are local references to the shared PGUESS and PCALC tables. Rows and columns
			// added for every unit go into the same two tables.
			PimsTable pguess = PGUESS;
			PimsTable pdst = PCALC;
			PimsTable tankCheck = CRDTANKS;
			if (HaveTable(tankCheck.TableName))
				xyesPROD = tankCheck.RowNameTable.Count > 0;

			// PCALC starts with a copy of every PGUESS column, so the all-ones destination rows
			// written for RUP/BUP cuts cover those qualities too.
			foreach (PimsTableColumn pguessCol in pguess.Columns) 
				pdst.AddColumn(pguessCol.Name);

			//  STEP 1 - GENERATE PGUESS AND PDST

			//  FOR EACH CRUDE ASSAY, DETERMINE IF SEGREGATIONS ALLOWED AND PERFORM ACCORDINGLY

			foreach (PimsCrudeUnit unit in m_Tags.CrudeUnitTagList) 
			{
				string assayName = unit.Name;
				// The assay table is found through the unit's ZAssay table name. All checks and
				// coefficients for this unit come from it.
				PimsTable assayTable = GetTable(unit.ZAssay.TableName);

				//  CHECK THAT ROWS EXIST AND VALUES NOT 1E30
				string cutkey = "";									//Used for segregations
				string dstkey = "";									//Used for segregations
				// Bad cuts are collected here and removed after the scan, so unit.CrudeCuts is not
				// changed while it is being enumerated.
				ArrayList delCuts = new ArrayList();
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts) 
				{
					string cutid  = crudeCut.Name;				//Cut name in crude assay
					int cutType = crudeCut.CutType;		//Cut type in crude assay
					string cutLayerCode = layerCode;					// Default layer code

					// swing cuts use the DBAL layer
					if (cutType == (int)pimsCrudeCutTypes.SWINGCUT)
					{
						cutLayerCode = "DBAL";
					}

					string zcut = nameConcat(cutLayerCode, cutid);	//cut row in zassay to check for 1E30
					PimsTableRow zrow = assayTable.Rows[zcut];		//row in zassay for cut
					// A cut counts as missing or blank when its row is absent or when any single
					// column holds 1E30. The first such cell ends the scan.
					bool cutMissingOrBlank = (zrow == null);							//Is cut in blend?
					if (!cutMissingOrBlank)
					{
						foreach (PimsTableColumn tag in assayTable.Columns)
						{
							if (zrow[tag] == 1E30)
							{
								cutMissingOrBlank = true;
								break;
							}
						}
					}

					//  If cut not in zassay, remove it.
					if (cutMissingOrBlank)
					{
						// The cut is queued for removal, and warning IDS_W757 reports the cut,
						// assay, layer code and table, so later steps never see it.
						delCuts.Add(crudeCut);
						PimsMessage errorMessage = new PimsMessage(
								"IDS_W757",
								new string[] {unit.Name, assayTable.TableName},
								string.Empty,
								String.Empty,
								new string[] {cutid, assayName, cutLayerCode, assayTable.TableName});
						PimsSession.Singleton.PimsMessages.Add(errorMessage);
					}

				}  // End LOOP 1 from 1 to Num of crud cuts

				//  DELETE CUTS FROM dCUTS
				foreach (PimsCrudeCut deleteCut in delCuts) 
					unit.CrudeCuts.Remove(deleteCut);



				//  STEP 2 - FOR EACH CUT IN THE ASSAY TABLE, GENERATE PGUESS AND PDST

				//  LOOP "i" REFERS TO CUTS IN dCUT - CRUDE ASSAY
				string pspDestCutType = "";									//For <P> style segregations (PGUESS Destination)
				
				// Step 2 walks the reduced cut list. Positions from IndexOf are therefore
				// positions after removals, and findCutAbove/findCutBelow work on those positions.
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts) 
				{
					string cutid = crudeCut.Name;					//Cut name in crude assay
					int assaycol = unit.CrudeCuts.IndexOf(crudeCut);	//Cut position relative to other cuts in assay
					int poolnum = crudeCut.PoolNumber;		//Pool number in dCUT
					int cutType = crudeCut.CutType;			//Cut type in dCUT
					// segp is the pool-segregated name of the cut. It is the key for PGUESS rows
					// and columns and for the submodel columns built later.
					string segp = segregateCut(cutid, poolnum);	//Segregated cut id

					// A NAP cut opens a new marquee row in PGUESS. Its PCALC destination name
					// replaces the second character of segp with bangChar[0]. For example, segp
					// "ABCD" becomes "A" + bangChar[0] + "CD", so segp needs at least two
					// characters.
					if (cutType == (int)pimsCrudeCutTypes.NAP)
					{
						pguess.AddRow(segp, "cut description");
						cutkey = segp;	//Rows in PGUESS depend on this value
						string destCut = segp.Substring(0,1) + m_keyTable.bangChar[0] +  (segp.Substring(2, segp.Length - 2));
						pspDestCutType = nameConcat(destCut, segp);
						string destDescription = destCut + " In terms of " + segp;
						pdst.AddRow(pspDestCutType, destDescription);
					}

					//  If cut type is NDN, just add the column
					else if (cutType == (int)pimsCrudeCutTypes.NDN)
					{	
						// An NDN, RUP or BUP cut is tied to a marquee row only when a NAP cut came
						// earlier in this unit. cutkey is declared per unit, so a cut that
						// precedes the first NAP cut gets nothing here.
						if (cutkey.Length > 0) 
						{
							// The NDN cut becomes a PGUESS quality column with 999 in the current
							// NAP row. It is registered as a quality, and the NAP destination row
							// in PCALC gets 1 in that column.
							pguess.AddColumn(segp);
							pguess[cutkey, segp] = 999;
							Tags.AddQuality(segp, pguess);
							pdst.AddColumn(segp);
							pdst[pspDestCutType, segp] = 1;
						}
					}

					//  IF CUT TYPE IS 4 OR 34, DETERMINE POINT TO INDICATE SEGREGATE
					else if ((cutType == (int)pimsCrudeCutTypes.RUP) || 
							 (cutType == (int)pimsCrudeCutTypes.BUP)) 
					{	
						if (cutkey.Length > 0) 
						{
							pguess.AddColumn(segp);
							pguess[cutkey, segp] = 999;
							Tags.AddQuality(segp, pguess);
							pdst.AddColumn(segp);
							pdst[pspDestCutType, segp] = 1;
						}
						// Each RUP/BUP cut borrows missing qualities from its neighbours, first
						// the cut above and then the cut below. Only qualities that the
						// neighbour's PGUESS row sets and this cut's row still lacks are
						// considered.
						for (int sign = 1; sign <= 2; sign ++) //top (1) and bot (2)
						{
							int crudeCol;
							if (sign == 1)
								crudeCol = findCutAbove(assaycol, unit);
							else
								crudeCol = findCutBelow(assaycol, unit);

							PimsCrudeCut assayAdjacentCut = (PimsCrudeCut)unit.CrudeCuts[crudeCol];
							string cutName = assayAdjacentCut.Name;						//Adjacent cut name in crude assay
							string cutm = segregateCut(cutName, assayAdjacentCut.PoolNumber);		//Adjacent segregated name
							PimsTableRow pguessRow = pguess.Rows[cutm];
							if (pguessRow != null) 
							{
								foreach (PimsTableColumn pguessColumn in pguessRow.SparseColumnEntries)
								{
									// A quality filled from the cut above is no longer 1E30, so
									// the pass over the cut below skips it. The first neighbour
									// that has a quality wins.
									if (pguess[segp, pguessColumn.Name] == 1E30)
									{
										string zcut2 = nameConcat("I", pguessColumn.Name,
											cutid);
										PimsTableRow zrow2 = assayTable.Rows[zcut2];
										if (zrow2 != null) 
										{
											// The filled value is the average of the set entries
											// in the assay row I+quality+cut. For example, entries
											// 2.0 and 4.0 give 3.0. If the row has no set entries,
											// cutNum stays 0 and 0 is written.
											double zval = 0;
											int cutNum = 0;
											foreach(PimsTableColumn zRow2Col in zrow2.SparseColumnEntries) 
											{
												zval = zval + zrow2[zRow2Col];
												cutNum ++;   
											}
											if (cutNum > 0) 
												zval = zval / cutNum;

											PimsTableRow destRow = pguess.AddRow(segp);
											PimsTableColumn destColumn = pguess.AddColumn(pguessColumn.Name);
											destRow[destColumn] = zval;
											Tags.AddQuality(pguessColumn.Name, pguess);
											// Warning IDS_W755 records that the quality came from
											// the averaged assay row next to the named
											// neighbouring cut.
											PimsMessage pimsMessage = new PimsMessage("IDS_W755", new string[] {unit.Name, pguess.TableName}, string.Empty, string.Empty, new string[] {pguessColumn.Name, segp, cutName});
											PimsSession.Singleton.PimsMessages.Add(pimsMessage);
										}
									}
								}
							}
						}

						
						// Two PCALC rows are added per RUP/BUP cut. The last character of segp is
						// replaced by upChar[poolnum-1] for the top and by dnChar[poolnum-1] for
						// the bottom, so pool numbers must be at least 1. Each row gets 1 in every
						// PCALC column that exists at that moment.
						for (int j = 0; j < 2; j ++)
						{
							string destCut = "";
							if (j == 0) {
								destCut = segp.Substring(0, (segp.Length - 1)) + m_keyTable.upChar[poolnum - 1];
							}
							else  {
								destCut = segp.Substring(0, (segp.Length - 1)) + m_keyTable.dnChar[poolnum - 1];
							}
							dstkey = nameConcat(destCut, segp);
							string destDescription = destCut + " In terms of " + segp;
							pdst.AddRow(dstkey, destDescription);
							foreach (PimsTableColumn pdstColumn in pdst.Columns)
								pdst[dstkey, pdstColumn.Name] = 1;
						}
					}	
				}	//	NEXT LOOP i FROM 1 TO NUM OF CRUDE ASSAYS
				// PGUESS is finalized after each unit, so its structure is settled before the next
				// unit adds rows and before step 3 reads it.
				pguess.FinalizeStructure();

			}  //  NEXT LOOP 2 FROM 1 TO NUMBER OF ASSAYS

			//  STEP 3 - CREATE CRDCUTS SUBMODEL

			PimsTable crdcuts = CRDCUTS;
			// crudeNum is the 1-based position of the current unit. It sets the submodel index
			// (crudeNum - 1) and limits the duplicate check to units after this one.
			int crudeNum = 0;
			// cutVisit is shared by all units, so a segregated cut column is added only to the
			// first submodel that contains that cut.
			ArrayList cutVisit = new ArrayList();
			foreach (PimsCrudeUnit unit in m_Tags.CrudeUnitTagList) 
			{
				crudeNum ++;  //increment the number of crude assays
				string assayTagName = unit.Name;
				PimsTable assayTable = GetTable(unit.ZAssay.TableName);
				// An assay with no rows posts IDS_E038, and the break leaves the unit loop, so
				// this unit and every later one get no submodel.
				if (assayTable.RowNameTable.Count == 0)
				{
					PimsMessage errorMessage = new PimsMessage("IDS_E038", new string[0], string.Empty, String.Empty, new string[]{assayTable.TableName});
					PimsSession.Singleton.PimsMessages.Add(errorMessage);
					break;
				}

				//  Count the number of stage rows
				int stageNum = 0;
				foreach(PimsTableRow asyRow in assayTable.Rows)
				{
					// Stage rows are assay rows keyed by layerCode or Keys[8]. Their second field
					// must name an existing CRDCUTS row, otherwise IDS_W095 is posted for that
					// name.
					if (asyRow.SystemKey.Value == layerCode || asyRow.SystemKey.Value == Keys[8])
					{
						string buildCol = asyRow.Field[1];

						PimsTableRow checkRow = crdcuts.Rows[buildCol];
						if (checkRow == null)
						{
							PimsMessage errorMessage = new PimsMessage("IDS_W095", new string[0], string.Empty, String.Empty, new string[]{buildCol});
							PimsSession.Singleton.PimsMessages.Add(errorMessage);
						}
						else
						{
							stageNum ++;
						}
					}
				}
				
				int totalOuputRows = stageNum;








				#region Check
				int actualOutputsRows = crdcuts.Rows.RowList.Count;

				//  Ensure that Segregated Cuts are not in other assays
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					// NAP, RUP and BUP cuts are compared only with units later in the list
					// (assayCount > crudeNum), so each pair of units is checked once. A cut that
					// matches in name, type and pool posts IDS_E486, and the break stops only the
					// scan of that later unit.
					if (crudeCut.CutType == (int)pimsCrudeCutTypes.NAP || 
							crudeCut.CutType == (int)pimsCrudeCutTypes.RUP
							|| crudeCut.CutType == (int)pimsCrudeCutTypes.BUP)
					{
						int assayCount = 0;
						foreach (PimsCrudeUnit assay2 in m_Tags.CrudeUnitTagList)
						{
							assayCount ++;
							if (assayCount > crudeNum)
							{
								foreach (PimsCrudeCut crudeCut2 in assay2.CrudeCuts)
								{
									if (crudeCut2.Name == crudeCut.Name &&
										crudeCut2.CutType == crudeCut.CutType &&
										crudeCut2.PoolNumber == crudeCut.PoolNumber)
									{
										int cutTypeNum = crudeCut.CutType;
										string cutType = cutTypeNum.ToString();
										PimsMessage errorMessage = new PimsMessage("IDS_E486", new string[0], string.Empty, String.Empty, new string[] {cutType, crudeCut.Name});
										PimsSession.Singleton.PimsMessages.Add(errorMessage);
										break;
									}
								}
							}
						}
					}
				}
				#endregion







				//  LOOP THRU CUTS extract - (4,34) - (3) - (2) - FROM Assay 
				bool crudeUnit = false;
				// lightEnd becomes true when the unit has any NAP cut, crudeUnit when it has any
				// NDN cut, and numEnd counts RUP and BUP cuts. These flags choose between the
				// NAP-based and non-NAP branches in the loops below.
				bool lightEnd = false;
				int numEnd = 0;
				int actPool = 0;
				string bottom = "";
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					int cutType = crudeCut.CutType;
					int poolNumber = crudeCut.PoolNumber;
					if (cutType == (int)pimsCrudeCutTypes.SRG)
						actPool ++;
					if (cutType == (int)pimsCrudeCutTypes.NAP)
					{
						if (!lightEnd)
						{
							lightEnd = true;
							string segName = crudeCut.Name;
							segName = segregateCut(segName, poolNumber);
							bottom = segName.Substring(0,1) + m_keyTable.bangChar[0] +
								(segName.Substring(2, segName.Length - 2)) ;
						}
					}
					if (cutType == (int)pimsCrudeCutTypes.NDN)
					{
						crudeUnit = true;
					}
					if ((cutType == (int)pimsCrudeCutTypes.RUP) ||
							(cutType == (int)pimsCrudeCutTypes.BUP))
						numEnd ++;
				}
				// A unit that has a NAP cut but no NDN cut posts IDS_E045. Building still goes on.
				if (lightEnd && !crudeUnit)
				{

					PimsMessage errorMessage = new PimsMessage("IDS_E045", new string[0], string.Empty, String.Empty, new string[]{assayTagName});
					PimsSession.Singleton.PimsMessages.Add(errorMessage);
				}

				//  CREATE SUBMODEL (S + CHAR) if Extended Tags allowed
				string tagSStr = "S" + assayTagName;
				if (Settings.ExtendedTags) 
					tagSStr = assayTagName;

				// A submodel in disableSubmodList is skipped entirely. This brace covers all
				// submodel building through the capacity registration.
				if (!disableSubmodList.Contains(tagSStr))
				{
				// The submodel index is zero-based, so the first crude unit maps to index 0.
				PimsTableSubmodel subTable = CreateSubmodelTable(tagSStr, crudeNum - 1);
				subTable.SetAttributes();
				subTable.IsCrudeSubmodel = true;
				ArrayList chargeTags = new ArrayList();
				// Each charge that is not disabled gets its own column and a layerCode+charge row
				// with 1 at that column. chargeTags keeps these charges in order for every later
				// per-charge loop.
				foreach (PimsCrudeUnitTagValue chrg in unit.CrudeCharges)
				{
					string feed = chrg.TagName;

					if (!disableTagList.Contains(feed))
					{
						chargeTags.Add(feed);
						subTable.AddColumn(feed);
						string supplierName = nameConcat(layerCode, feed);
						string description = m_Tags.Materials(feed).Description;
						subTable.AddRow(supplierName, description);
						subTable[supplierName, feed] = 1;
						m_Tags.Materials(feed).TagType = MaterialType.Crude;
						m_Tags.Materials(feed).TagType = MaterialType.Submodel;
						// The Consumed flag is ORed into the submodel usage, so any usage flags
						// set earlier are kept.
						m_Tags.Materials(feed).TagMap[(int)PooledTableType.Submodel] = m_Tags.Materials(feed).TagMap[(int)PooledTableType.Submodel] | MaterialUsage.Consumed;
						m_Tags.Materials(feed).Consumed.Add(subTable.TableName);
					}


				}

				//  FIRST LOOP TO ADD COLUMNS FOR TOP AND BOTTOM VALUES FOR CUTS
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					string cutName = crudeCut.Name;
					int cutType = crudeCut.CutType;
					int actPool2 = crudeCut.PoolNumber;
					if ( (cutType == (int)pimsCrudeCutTypes.RUP) || 
						 (cutType == (int)pimsCrudeCutTypes.BUP))
					{
						// The top and bottom edge columns are named from the unsegregated cut
						// name, with its last character replaced by the pool's up or down
						// character.
						string cutCol = cutName.Substring(0, (cutName.Length - 1)) + m_keyTable.upChar[actPool2 - 1];
						string btmCol = cutName.Substring(0, (cutName.Length - 1)) + m_keyTable.dnChar[actPool2 - 1];
						subTable.AddColumn(cutCol);
						subTable.AddColumn(btmCol);
					}
				}

				//  SECOND LOOP TO CHECK CUTS IN OUTPUTS AND ADD SEGREGATED COLUMNS
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					string cutName = crudeCut.Name;
					int cutType = crudeCut.CutType;
					int poolNo = crudeCut.PoolNumber;
					string segp = segregateCut(cutName, poolNo);
					// Only cuts that have a PGUESS row get a segregated column, and cutVisit keeps
					// it to the first unit that has that cut.
					if (pguess.Rows[segp] != null) 
					{
						if (!cutVisit.Contains(segp))
						{
							subTable.AddColumn(segp);
							cutVisit.Add(segp);
						}
					}
				}
				

				//  THIRD LOOP TO ADD ROWS FOR OUTPUT CUTS
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					// LPG cuts get no yield row here. For pools above 1, the segregated material
					// is registered with this submodel, and FIXBAL is true if either this model or
					// the main model has it set.
					if (crudeCut.CutType != (int)pimsCrudeCutTypes.LPG)  
					{
						string cutName = crudeCut.Name;
						string modCutName = cutName;
						string tagName;
						int poolNo = crudeCut.PoolNumber;
						if (poolNo > 1) 
						{
							modCutName = segregateCut(cutName, poolNo);
							PimsMaterial postMat = Tags.AddMaterial(modCutName, subTable, (Settings.FIXBAL || MainModel.Settings.FIXBAL));
							if (postMat != null) 
								postMat.Description = crudeCut.Description;
						}
						int cutType = crudeCut.CutType;
						string supplierName;
						// Swing-cut yields are read from and written under Keys[8] rows. Other
						// cuts use layerCode rows. modCutName names the submodel row and cutName
						// names the assay row.
						if (cutType == (int)pimsCrudeCutTypes.SWINGCUT) 
						{
							supplierName = nameConcat(Keys[8], modCutName);
							tagName = nameConcat(Keys[8], cutName);
						}
						else 
						{
							supplierName = nameConcat(layerCode, modCutName);
							tagName = nameConcat(layerCode, cutName);
						}
                        // A cut with no known material posts IDS_E040 and gets no yield row at
                        // all.
                        if (!m_Tags.MaterialHash.ContainsKey(modCutName))
                        {
                            PimsMessage errorMessage = new PimsMessage("IDS_E040", new string[0], string.Empty, String.Empty, new string[] { modCutName });
                            PimsSession.Singleton.PimsMessages.Add(errorMessage);
						}
						else 
						{
							m_Tags.Materials(modCutName).TagType = MaterialType.Submodel;
							m_Tags.Materials(modCutName).TagMap[(int)PooledTableType.Submodel] = m_Tags.Materials(modCutName).TagMap[(int)PooledTableType.Submodel] | MaterialUsage.Produced;
							m_Tags.Materials(modCutName).Produced.Add(unit.Name);  //submodel
							// The description comes from the segregated material when it has one,
							// and otherwise from the unsegregated cut material.
							if (m_Tags.Materials(modCutName).Description != null) 
							{
								string description = m_Tags.Materials(modCutName).Description;
								subTable.AddRow(supplierName, description);
							}
							else 
							{
								string description = m_Tags.Materials(cutName).Description;
								subTable.AddRow(supplierName, description);
							}

							// When the unit has a NAP cut, FVT and LVT rows get no yield
							// coefficients, because their balance comes from the include columns.
							// Otherwise each charge gets the negative assay yield. A 1E30 yield
							// leaves the cell empty and posts IDS_W743.
							if ((cutType != (int)pimsCrudeCutTypes.FVT
								&& cutType != (int)pimsCrudeCutTypes.LVT) || !lightEnd)
							{
								foreach (string feed in chargeTags)
								{
									if (assayTable[tagName, feed] != 1E30)
									{
										subTable[supplierName, feed] = -assayTable[tagName, feed];
									}
									else 
									{
										PimsMessage errorMessage = new PimsMessage("IDS_W743", 
											new string[]{assayTable.TableName},
											tagName, 
											feed,
											new string[]{cutName, feed, tagName, assayTable.TableName});
										PimsSession.Singleton.PimsMessages.Add(errorMessage);
									}
								}
							}
						}
					}
				}
				
				PimsCrudeCut bcutSwing = null;
				PimsCrudeCut acutSwing = null;
				//  FOURTH LOOP (4,34) TO FIND CUT ABOVE AND BELOW  
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					int cutType = crudeCut.CutType;
					int poolNumber = crudeCut.PoolNumber;
					string fullName = crudeCut.Name;
					string segregatedCutName = segregateCut(fullName, poolNumber);
					// RUP cuts always qualify, and BUP cuts qualify only when the unit has no NAP
					// cut, because && binds tighter than ||.
					if (cutType == (int)pimsCrudeCutTypes.RUP ||
							(cutType == (int)pimsCrudeCutTypes.BUP) && !lightEnd)
					{
						string cutCol = fullName.Substring(0, (fullName.Length - 1)) + m_keyTable.upChar[poolNumber - 1];
						string btmCol = fullName.Substring(0, (fullName.Length - 1)) + m_keyTable.dnChar[poolNumber - 1];

						int pos = unit.CrudeCuts.IndexOf(crudeCut);
						// The first and last cuts are skipped because they lack a neighbour on one
						// side.
						if (pos > 0 && pos < (unit.CrudeCuts.Count - 1)) 
						{

							//  Find cut above content of sR
							int crudeCol = findCutAbove(pos, unit);
							bcutSwing = (PimsCrudeCut)unit.CrudeCuts[crudeCol];

							//  Find cut below content of sL
							crudeCol = findCutBelow(pos, unit);
							acutSwing = (PimsCrudeCut)unit.CrudeCuts[crudeCol];

							string cp = nameConcat(layerCode, segregatedCutName);
							string cl = segregateCut(bcutSwing.Name, bcutSwing.PoolNumber);					//Cut Above
							string cr = segregateCut(acutSwing.Name, acutSwing.PoolNumber);					//Cut Below
							string sa = nameConcat(layerCode, cl);
							string sb = nameConcat(layerCode, cr);
							// The edge coefficients are written only when the cut and both
							// neighbours are known materials. The cut's own yield row gets +1 on
							// both edge columns, the cut above gets -1 on the top column and the
							// cut below gets -1 on the bottom column.
							if (m_Tags.MaterialHash.ContainsKey(segregatedCutName) &&
								m_Tags.MaterialHash.ContainsKey(cr) &&
								m_Tags.MaterialHash.ContainsKey(cl))
							{
								subTable[cp, cutCol] = 1;
								subTable[sa, cutCol] = -1;
								subTable[cp, btmCol] = 1;
								subTable[sb, btmCol] = -1;
								m_Tags.Materials(cl).TagType = MaterialType.Submodel;
								m_Tags.Materials(cl).TagMap[(int)PooledTableType.Submodel] = m_Tags.Materials(cl).TagMap[(int)PooledTableType.Submodel] | MaterialUsage.Produced;
								m_Tags.Materials(cl).Produced.Add(unit.Name);  //submodel
								m_Tags.Materials(cr).TagType = MaterialType.Submodel;
								m_Tags.Materials(cr).TagMap[(int)PooledTableType.Submodel] = m_Tags.Materials(cr).TagMap[(int)PooledTableType.Submodel] | MaterialUsage.Produced;
								m_Tags.Materials(cr).Produced.Add(unit.Name);  //submodel
								m_Tags.Materials(segregatedCutName).TagType = MaterialType.Submodel;
								m_Tags.Materials(segregatedCutName).TagMap[(int)PooledTableType.Submodel] = m_Tags.Materials(segregatedCutName).TagMap[(int)PooledTableType.Submodel] | MaterialUsage.Consumed;		//fixed bal
								m_Tags.Materials(segregatedCutName).Consumed.Add(unit.Name);  //submodel
							}
						}
					}
				}	//end of deprod
					
				//  FOURTH LOOP TO ADD PREHEAT UTILITY
				foreach (PimsCrudeUnitTagValue tag in unit.AtmosUtilities)
				{
					string pe = tag.TagName;					//Utility name
					PimsUtility utilA = Tags.Utilities(pe);
					string description = utilA.Description;
					string supplierName = nameConcat(Keys[40], pe);
					subTable.AddRow(supplierName, description);
					foreach (string chargeTag in chargeTags)
					{
						double utilx = tag.TagValue;
						string pf = nameConcat(Keys[39], pe);
						PimsTableRow pfRow = assayTable.GetRowByName(pf);
						if (pfRow != null && (pfRow[chargeTag] != 1E30))
							utilx = pfRow[chargeTag];
						subTable[supplierName, chargeTag] = utilx;
					}
				}

				//  FIFTH LOOP TO ADD VAC PREHEAT UTILITY

				foreach (PimsCrudeUnitTagValue tag in unit.VacUtilities)
				{
					string pe = tag.TagName;					//Utility name
					PimsUtility utilV = Tags.Utilities(pe);
					string description = utilV.Description;
					string supplierName = nameConcat(Keys[40], pe);
					subTable.AddRow(supplierName, description);					
				}


				// Without a NAP cut, each nonzero vacuum utility adds value × (sum of set FVT and
				// LVT yields) to the existing cell, with 1E30 read as 0. For example, 0.5 × (0.2 +
				// 0.3) adds 0.25.
				if (!lightEnd)
				{
					foreach (PimsCrudeUnitTagValue vtag in unit.VacUtilities) 
					{
						if (vtag.TagValue != 1E30 && vtag.TagValue != 0) 
						{
							foreach (string tag in chargeTags) 
							{
								double sum = 0;
								foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
								{
									if (crudeCut.CutType == (int)pimsCrudeCutTypes.FVT ||
											crudeCut.CutType == (int)pimsCrudeCutTypes.LVT)
									{
										string colCheck = nameConcat(layerCode, crudeCut.Name);
										double pb = assayTable[colCheck, tag];
										if (pb != 1E30)
											sum = sum + pb;
									}
								}
								double ve = vtag.TagValue * sum;
								if (ve != 1E30 && ve != 0) 
								{
									string pe = nameConcat(Keys[40], vtag.TagName);
									if (subTable.Rows[pe] != null) 
									{
										double ee = subTable[pe, tag];
										if (ee == 1E30)
											ee = 0;
										subTable[pe, tag] = ee + ve;
									}
								}
							}
						}
					}
				}

				//  SIXTH LOOP TO ADD UBAL and UATM ROWS

				foreach (PimsCrudeUnitTagValue vtag in unit.VacUtilities)
				{
					// UBAL rows are driven by optional UATM and UVAC rows in the assay. If neither
					// row exists, this utility gets no UBAL coefficients.
					string uatm = nameConcat("UATM", vtag.TagName);
					string uvac = nameConcat("UVAC", vtag.TagName);
					PimsTableRow uatmRow = assayTable.Rows[uatm];
					PimsTableRow uvacRow = assayTable.Rows[uvac];
					PimsCrudeUnitTagValue pTag = null;
					// If several atmospheric tags share the vacuum tag's name, the last one is
					// used as the default atmospheric value.
					foreach (PimsCrudeUnitTagValue tag in unit.AtmosUtilities)
					{
						if (tag.TagName == vtag.TagName)
							pTag = tag;
					}

					if (uatmRow != null || uvacRow != null) 
					{
						foreach (string tag in chargeTags) 
						{
							double xusum = 0;
							if (!lightEnd)
							{
								foreach (PimsCrudeCut crudeCut in unit.CrudeCuts) 
								{
									if (crudeCut.CutType == (int)pimsCrudeCutTypes.FVT || 
										crudeCut.CutType == (int)pimsCrudeCutTypes.LVT) 
									{
										string cutx = crudeCut.Name;
										string pb = nameConcat(layerCode, cutx);
										double ebal = assayTable[pb, tag];
										if (ebal != 1E30) 
											xusum = xusum + ebal;
									}
								}
							}

							double uatmval = 1E30;
							if (uatmRow != null) 
								uatmval = assayTable[uatmRow.Name, tag];

							double uvacval = 1E30;
							if (uvacRow != null) 
								uvacval = assayTable[uvacRow.Name, tag];

							// A UBAL cell is written only when at least one assay value is set. A
							// missing UATM value falls back to the matching atmospheric tag, else
							// the vacuum tag, and a missing UVAC value falls back to the vacuum
							// tag. For example, UATM 2 and UVAC 3 with FVT/LVT yields of 0.4 give
							// 2 + 3 × 0.4 = 3.2. With a NAP cut, only the UATM value is used.
							if (uatmval != 1E30 || uvacval != 1E30) 
							{
								if (uatmval == 1E30) 
								{
									if (pTag != null) 
										uatmval = pTag.TagValue;
									else
										uatmval = vtag.TagValue;
								}
								
								if (uvacval == 1E30)
									uvacval = vtag.TagValue;

								double utilx = uatmval;
								if (!lightEnd)
									utilx = utilx + (uvacval * xusum);
								string ubal = nameConcat("UBAL", vtag.TagName);
								subTable[ubal, tag] = utilx;
							}
						}
					}
				}
				//  SEVENTH LOOP TO ADD TOWER CAPACITIES

				if (unit.AtmosTowerNumber > 0) 
				{
					// The atmospheric tower name is "AT" plus crudeChar[AtmosTowerNumber-1]. Each
					// charge takes the assay's same-named capacity cell and defaults to 1 when the
					// cell is 1E30.
					string towerchar = m_keyTable.crudeChar[unit.AtmosTowerNumber - 1].ToString();
					string towername = "AT" + towerchar;
					string descrip = "Capacity " + towername;
					string supplierName = nameConcat(Keys[5], towername);
					subTable.AddRow(supplierName, descrip);
					foreach (string feedx in chargeTags) 
					{
						double val = assayTable[supplierName, feedx];
						if (val == 1E30)
							val = 1;
						subTable[supplierName, feedx] = val;
					}
				}
				string towerSide = "";
				if (unit.VacTowerNumber > 0) 
				{
					string towerchar = m_keyTable.crudeChar[unit.VacTowerNumber - 1].ToString();
					string towername = "VT" + towerchar;
					string supplierName = nameConcat(Keys[5], towername);
					// towerSide keeps the vacuum tower name so the vacuum driver rows can include
					// it. It stays empty when the unit has no vacuum tower.
					towerSide = towername;
					string descrip = "Capacity " + towername;
					subTable.AddRow(supplierName, descrip);
					// Without a NAP cut, vacuum tower capacity per charge is the sum of the FVT
					// and LVT yields.
					if (!lightEnd) 
					{
						foreach (string feedx in chargeTags) 
						{
							double sumx = 0;
							foreach (PimsCrudeCut crudeCut in unit.CrudeCuts) 
							{
								if (crudeCut.CutType == (int)pimsCrudeCutTypes.FVT
									|| crudeCut.CutType == (int)pimsCrudeCutTypes.LVT) 
								{
									string cutx = crudeCut.Name;
									string pb = nameConcat(layerCode, cutx);
									sumx = sumx + assayTable[pb, feedx];
								}
							}
							subTable[supplierName, feedx] = sumx;
						}
					}
				}

				//  EIGHTH LOOP TO GENERATE SINGLE INCLUDE ROWS FOR FVT, FDD, LDD, RS, DS, LVT

				int ct = -1;
				PimsCrudeCut pcrudeCut = null;
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					string cutName = crudeCut.Name;
					int type = crudeCut.CutType;
					int poolNumber = crudeCut.PoolNumber;
					string segp = segregateCut(cutName, poolNumber);
					
					if (lightEnd) 
					{
						if (type == (int)pimsCrudeCutTypes.NAP || type == (int)pimsCrudeCutTypes.FVT || type == (int)pimsCrudeCutTypes.LVT) 
						{
							ct ++;
							if (ct == 16)
								ct = 0;
							string incp = segp.Substring(0,1) + m_keyTable.bangChar[ct] + (segp.Substring(2, segp.Length - 2));
							subTable.AddColumn(incp);
							string supplierName = nameConcat(layerCode, segp);
							if (m_Tags.MaterialHash.ContainsKey(segp)) 
							{
								// In an include column, a NAP yield row gets +1 and is marked
								// consumed, and an FVT yield row gets -1 and is marked produced.
								// An LVT cut is also marked produced, but its yield row gets no
								// coefficient in the column.
								double deltaBal = -1;
								if (type == (int)pimsCrudeCutTypes.NAP)
									deltaBal = 1;
								if (type == (int)pimsCrudeCutTypes.NAP || type == (int)pimsCrudeCutTypes.FVT)
									subTable[supplierName, incp] = deltaBal;
								m_Tags.Materials(segp).TagType = MaterialType.Submodel;
								if (deltaBal > 0)
								{
									m_Tags.Materials(segp).TagMap[(int)PooledTableType.Submodel] = m_Tags.Materials(segp).TagMap[(int)PooledTableType.Submodel] | MaterialUsage.Consumed;
									m_Tags.Materials(segp).Consumed.Add(unit.Name);
								}
								else 
								{
									m_Tags.Materials(segp).TagMap[(int)PooledTableType.Submodel] = m_Tags.Materials(segp).TagMap[(int)PooledTableType.Submodel] | MaterialUsage.Produced;
									m_Tags.Materials(segp).Produced.Add(unit.Name);
								}
								// The NAP include column also carries the vacuum utility values
								// and 1 on the vacuum tower capacity row, so those loads follow
								// the marquee cut.
								if (type == (int)pimsCrudeCutTypes.NAP) 
								{
									foreach (PimsCrudeUnitTagValue vtag in unit.VacUtilities) 
									{
										string pu = vtag.TagName;
										PimsUtility tag = Tags.Utilities(pu);
										supplierName = nameConcat(Keys[40], pu);
										subTable[supplierName, incp] = vtag.TagValue;
									}
									if (unit.VacTowerNumber > 0) 
									{
										string towerchar = m_keyTable.crudeChar[unit.VacTowerNumber - 1].ToString();
										string towername = "VT" + towerchar;
										supplierName = nameConcat(Keys[5], towername);
										subTable[supplierName, incp] = 1;
									}
								}
							}
						}
					}

					// Without a NAP cut, an FVT cut placed directly after a RUP cut puts the
					// vacuum tower and utility loads on that RUP cut's bottom edge column.
					// pcrudeCut tracks the cut before the current one.
					if (!lightEnd && type == (int)pimsCrudeCutTypes.FVT && pcrudeCut != null && 
						pcrudeCut.CutType == (int)pimsCrudeCutTypes.RUP) 
					{
						string botcol = pcrudeCut.Name.Substring(0, pcrudeCut.Name.Length - 1) + m_keyTable.dnChar[pcrudeCut.PoolNumber - 1];
						if (unit.VacTowerNumber > 0) 
						{
							string towerchar = m_keyTable.crudeChar[unit.VacTowerNumber - 1].ToString();
							string towername = "VT" + towerchar;
							string supplierName = nameConcat(Keys[5], towername);
							subTable[supplierName, botcol] = 1;
						}
						foreach (PimsCrudeUnitTagValue tag in unit.VacUtilities)
						{
							string pu = tag.TagName;
							PimsUtility util = Tags.Utilities(pu);
							string supplierName = nameConcat(Keys[40], pu);
							subTable[supplierName, botcol] = tag.TagValue;
						}
					}
					pcrudeCut = crudeCut;
				}

				//  NINTH LOOP TO GENERATE SAT GAS DRIVER AND R BAL ROWS

				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					string cutName = crudeCut.Name;
					int type = crudeCut.CutType;
					// Each SRG cut gets an ESGP row, named from the segregated cut name when its
					// pool is above 1, holding the negative layerCode yield of the unsegregated
					// cut for each charge where it is set.
					if (type == (int)pimsCrudeCutTypes.SRG)
					{
						int poolNos = crudeCut.PoolNumber;
						string fullName = cutName;
						if (poolNos > 1) 
						{
							fullName = segregateCut(cutName, poolNos);
						}
                        string supplierName = nameConcat("ESGP", fullName);

						string zqsp = nameConcat(layerCode, cutName);
						string description = "Sat Gas Driver " + cutName;
						subTable.AddRow(supplierName, description);
						foreach (string tag in chargeTags)
						{
							if (assayTable[zqsp, tag] != 1E30)
							{
								subTable[supplierName, tag] = -assayTable[zqsp, tag];
							}
						}
					}
				}

				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					string cutName = crudeCut.Name;
					int type = crudeCut.CutType;
					if (type != (int)pimsCrudeCutTypes.LPG)
					{
						int poolNos = crudeCut.PoolNumber;
						string segp = segregateCut(cutName, poolNos);
						// Every non-LPG cut that has a PGUESS row gets a balance row: the negative
						// yield per charge and +1 on its own segregated column. Swing cuts read
						// their yield from the Keys[8] row.
						PimsTableRow qmrow = pguess.Rows[segp];
						if (qmrow != null) 
						{
                            string supplierName = nameConcat(Keys[33], segp);
							string description = "Balance on " + segp;
							subTable.AddRow(supplierName, description);
							string zcpp = nameConcat(layerCode, cutName);
                            if (type == (int)pimsCrudeCutTypes.SWINGCUT)
                                zcpp = nameConcat(Keys[8], cutName);
							foreach (string tag in chargeTags)
							{
								if (assayTable[zcpp, tag] != 1E30) 
								{
									subTable[supplierName, tag] = -assayTable[zcpp, tag];
								}
							}
							subTable[supplierName, segp] = 1;
			
							//  Return bal rows for all qualities in current segregated cut
							foreach (PimsTableColumn pTableColumn in pguess.Columns)
							{
								// Each quality set in the cut's PGUESS row gets an R+quality+cut
								// row. Its per-charge coefficient is -yield × quality, with the
								// quality read from the assay row I+quality+cut.
								if (qmrow[pTableColumn] != 1E30)
								{
									supplierName = nameConcat("R", pTableColumn.Name, segp);
									description = pTableColumn.Name + " in " + segp;
									subTable.AddRow(supplierName, description);
									string qualityCol = nameConcat("I", pTableColumn.Name,
										cutName);
									string cutx = "";
									string segm = "";
									bool fvtYN = false;
									// For a NAP cut, a quality column that is the segregated name
									// of an FVT or LVT cut is handled separately: its quality
									// becomes that cut's yield divided by the NAP yield.
									if (type == (int)pimsCrudeCutTypes.NAP) 
									{
										fvtYN = false;
										foreach (PimsCrudeCut crudeCut2 in unit.CrudeCuts)
										{
											int type2 = crudeCut2.CutType;
											if (type2 == (int)pimsCrudeCutTypes.FVT || 
												type2 == (int)pimsCrudeCutTypes.LVT) 
											{
												int poolNos2 = crudeCut2.PoolNumber;
												cutx = crudeCut2.Name;
												segm = segregateCut(cutx, poolNos2);
												if (segm == pTableColumn.Name) 
												{
													fvtYN = true;
													break;
												}
											}
										}
									}
									
									foreach (string tag in chargeTags)
									{
										double qz = assayTable[zcpp, tag];
										double dz = assayTable[qualityCol, tag];
										// Yields at or below 1E-8 count as zero, and a zero yield
										// drops the quality without any warning. For example, with
										// fvtYN, a NAP yield of 0.5 and an FVT yield of 0.1 give
										// dz 0.2 and a coefficient of -0.1. IDS_W070 is posted
										// only when the yield is nonzero but the quality is
										// missing.
										if (qz == 1E30 || qz <= 1E-8) 
											qz = 0;
										if (qz == 0)
											dz = 1E30;
										if (fvtYN) 
										{
											qualityCol = nameConcat(layerCode, cutx);
											dz = assayTable[qualityCol, tag];
											if (dz != 1E30 && qz > (double)1E-8)
												dz = dz / qz;
											else
												dz = 1E30;
										}
										if (dz != 1E30) 
										{
											subTable[supplierName, tag] = -qz * dz;
										}
										else if (qz != 0) 
										{
											PimsMessage errorMessage = new PimsMessage("IDS_W070", new string[]{subTable.TableName}, string.Empty, String.Empty, new string[]{pTableColumn.Name, segp, tag});
											PimsSession.Singleton.PimsMessages.Add(errorMessage);
										}
									}
									//  Populate quality row for cut with recoverable end-point indicators.
									subTable[supplierName, segp] = 999;
									if (fvtYN) 
									{
										// For these cut-fraction qualities, the quality's wide
										// bounds are set to 0 and 1, and this submodel is recorded
										// as the source of both bounds.
										PimsQuality assayQuality = Tags.Qualities(pTableColumn.Name);
										if (assayQuality != null) 
										{
											assayQuality.WideMin = 0;
											assayQuality.WideMinTable = subTable.TableName;
											assayQuality.WideMax = 1;
											assayQuality.WideMaxTable = subTable.TableName;
										}
									}
								}
							}
						}
					}
				}

				//  TENTH LOOP TO ADD SUPPLIER ROWS FOR INTERCUT POSITIVE 

				string bott = "";
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					string cutName = crudeCut.Name;
					int type = crudeCut.CutType;
					int poolNumber = crudeCut.PoolNumber;
					string segp = segregateCut(cutName, poolNumber);
					if (type == (int)pimsCrudeCutTypes.NAP)
					{
						// bott records the most recent NAP cut. BUP edge rows written after it
						// are tied to that marquee.
						bott = segp;
					}
                    // Edge rows are written only for RUP and BUP cuts that have neighbours on both
                    // sides. Each cut gets three passes over its neighbours: above, below, then a
                    // swing pass.
                    if (type == (int)pimsCrudeCutTypes.RUP || type == (int)pimsCrudeCutTypes.BUP)
					{
						string edgeCol = "";
						PimsCrudeCut adjCut = null;
						PimsCrudeCut vacCut = null;
						int pos = unit.CrudeCuts.IndexOf(crudeCut);
						if (pos > 0 && pos < (unit.CrudeCuts.Count - 1)) 
						{
							bool marqueeBelow = false;
							for (int sign = 0; sign < 3; sign ++)  //top, bottom, and swing cut
							{
								int cutPos;
								if (sign == 0) 
								{
									cutPos = findCutAbove(pos, unit);
									adjCut = (PimsCrudeCut)unit.CrudeCuts[cutPos];
									edgeCol = cutName.Substring(0, cutName.Length - 1) + 
										m_keyTable.upChar[poolNumber - 1];
                                    // A BUP cut that follows a NAP cut also gets +1 on its own R
                                    // row and -1 on the neighbour's R row, both tied to the latest
                                    // NAP in bott, on the top column and again on the bottom
                                    // column.
                                    if (type == (int)pimsCrudeCutTypes.BUP && bott.Length > 0)
									{
										string supplierName = nameConcat("R", segp, bott);
										subTable[supplierName, edgeCol] = 1;
										supplierName = nameConcat("R", segregateCut(adjCut.Name, adjCut.PoolNumber), bott);
										subTable[supplierName, edgeCol] = -1;
									}
								}
								else if (sign == 1)
								{
									cutPos = findCutBelow(pos, unit);
									adjCut = (PimsCrudeCut)unit.CrudeCuts[cutPos];
									// If the cut below is a NAP cut, marqueeBelow is set and
									// vacCut is taken as the cut below that NAP.
									if (adjCut.CutType == (int)pimsCrudeCutTypes.NAP) 
									{
										marqueeBelow = true;
										int czk = findCutBelow(cutPos, unit);
										vacCut = (PimsCrudeCut)unit.CrudeCuts[czk];

									}
									edgeCol = cutName.Substring(0, cutName.Length - 1) + 
										m_keyTable.dnChar[poolNumber - 1];
                                    if (type == (int)pimsCrudeCutTypes.BUP && bott.Length > 0)
									{
										string supplierName = nameConcat("R", segp, bott);
										subTable[supplierName, edgeCol] = 1;
										supplierName = nameConcat("R", segregateCut(adjCut.Name, adjCut.PoolNumber), bott);
										subTable[supplierName, edgeCol] = -1;
									}
								}
								else  // swing cut
								{
									// The swing pass reaches two cuts below when marqueeBelow is
									// set. Otherwise adjCut and edgeCol carry over from the below
									// pass, and the same entries are written again.
									if (marqueeBelow) 
									{
										int yl = findCutBelow(pos, unit);
										int yx = findCutBelow(yl, unit);
										adjCut = (PimsCrudeCut)unit.CrudeCuts[yx];
										edgeCol = cutName.Substring(0,cutName.Length - 1) + 
											m_keyTable.dnChar[poolNumber - 1];
									}
								}
								string cutp = adjCut.Name;
								int poolp = adjCut.PoolNumber;
								cutp = segregateCut(cutp, poolp);
								// The neighbour's Keys[33] balance row gets -1 on the current edge
								// column.
								string supplierName2 = nameConcat(Keys[33], cutp);
								subTable[supplierName2, edgeCol] = -1;
								string cutx = "";
								if (vacCut != null)
								{
									cutx = vacCut.Name;
									cutx = segregateCut(cutx, vacCut.PoolNumber);
								}
								foreach (PimsTableColumn pTableColumn in pguess.Columns)
								{
									bool badWay = false;
									if (pguess[cutp, pTableColumn.Name] != 1E30)
									{
										// Each quality set in the neighbour's PGUESS row gets -999
										// on the edge column. In the below pass with a NAP below,
										// the quality named after vacCut gets -1 instead and skips
										// IDS_E287. Other qualities are skipped when an RBAL row
										// for them exists or when they name an FVT cut.
										double sign2 = -999d;
										if (marqueeBelow && sign == 1) 
										{
											if (vacCut != null && cutx == pTableColumn.Name)
											{
												sign2 = -1;
												badWay = true;
											}
											else 
											{
												supplierName2 = nameConcat("RBAL", pTableColumn.Name);
												if (subTable.Rows[supplierName2] != null)
													continue;
												//If the quality and cut combination is in a fractionation
												//column that uses this assay, then it is skipped
												bool qualoff = false;
												foreach (PimsCrudeCut fractionationCut in unit.CrudeCuts)
												{
													if (fractionationCut.CutType == (int)pimsCrudeCutTypes.FVT && segregateCut(fractionationCut.Name, fractionationCut.PoolNumber) == pTableColumn.Name)
													{
														qualoff = true;
														break;
													}
												}
												if (qualoff)
													continue;
											}
										}
										supplierName2 = nameConcat("R", pTableColumn.Name, cutp);
										subTable[supplierName2, edgeCol] = sign2;

										// IDS_E287 reports a quality that the neighbour carries
										// but the edge cut lacks in PGUESS.
										if (pguess[segp, pTableColumn.Name] == 1E30 && !badWay) 
										{
											PimsMessage errorMessage = new PimsMessage("IDS_E287", new string[]{subTable.TableName}, string.Empty, string.Empty, new string[]{segp, cutp, pTableColumn.Name});
											PimsSession.Singleton.PimsMessages.Add(errorMessage);
										}
									}
								}
							}
						}
					}
				}

				//  ADD VACUUM DRIVER ROWS

				if (lightEnd) 
				{
					// ct restarts so the include column names here match the ones built in the
					// eighth loop for the same cuts.
					ct = -1;
					string cin = "";
					string vac = "";
					foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
					{
						string cutName = crudeCut.Name;
						int type = crudeCut.CutType;
						int poolNumber = crudeCut.PoolNumber;
						string segp = segregateCut(cutName, poolNumber);
						if (type == (int)pimsCrudeCutTypes.NAP || type == (int)pimsCrudeCutTypes.FVT || type == (int)pimsCrudeCutTypes.LVT)
						{
							ct ++;
							if (ct == 16)
								ct = 0;
							string inc = segp.Substring(0, 1) + m_keyTable.bangChar[ct] +
								(segp.Substring(2, segp.Length - 2));
							// The NAP cut gets an NVAC row with -1 on its include column. cin and
							// vac remember that column and row for the FVT and LVT cuts that
							// follow it.
							if (type == (int)pimsCrudeCutTypes.NAP)			//Marquee cut
							{
								cin = inc;
								string supplierName = nameConcat("NVAC", segp);
								string description = "Vac Driver for " + segp;
								subTable.AddRow(supplierName, description);
								subTable[supplierName, cin] = -1;
								vac = supplierName;
							}
							else
							{
								string supplierName = nameConcat("E", segp, towerSide);
								string description = "Vac Driver for " + segp;
								subTable.AddRow(supplierName, description);
								subTable[supplierName, inc] = 1;
								// Each FVT/LVT cut has its own E row: +1 on its include column and
								// -999 on the NAP include column. towerSide is empty when there
								// is no vacuum tower.
								subTable[supplierName, cin] = -999;
								// The NVAC row also gets +1 on each FVT/LVT include column.
								subTable[vac, inc] = 1;
							}
						}
					}  //end crude cut loop
				}  //end if/last lightend

				//  ELEVENTH LOOP TO ADD SWING CUT QUALITIES

				if (numEnd > 0) 
				{

					bool hasFvtRow = false;
					foreach (PimsTableRow tableRow in assayTable.Rows)
					{
						if (tableRow.SystemKey.Value == Keys[16] && tableRow.Field[1] == 
								"FVT") 
						{
							hasFvtRow = true;
							break;
						}
					}
					if (hasFvtRow) 
					{
						string supplierName = "PFVTRE1";
						string descriptionText = "Swing Cut End Points";
						subTable.AddRow(supplierName, descriptionText);
						supplierName = "PFVTRE2";
						descriptionText = "--------------------";
						subTable.AddRow(supplierName, descriptionText);
						bcutSwing = null;				//Cut above swing cut
						acutSwing = null;				//Cut below swing cut
						foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
						{
							string cutName = crudeCut.Name;
							int type = crudeCut.CutType;
							if (type == (int)pimsCrudeCutTypes.RUP || type == (int)pimsCrudeCutTypes.BUP) //cut is RUP or BUP'
							{
								int poolNumber = crudeCut.PoolNumber;
								string segp = segregateCut(cutName, poolNumber);
								string cutp = segp.Substring(0, (segp.Length - 1)) + m_keyTable.upChar[poolNumber - 1];
								string bttmp = segp.Substring(0, (segp.Length - 1)) + m_keyTable.dnChar[poolNumber - 1];
								int pos = unit.CrudeCuts.IndexOf(crudeCut);
								if (pos > 0 && pos < (unit.CrudeCuts.Count - 1)) 
								{
									//  Find cut above content of sR
									int crudeCol = findCutAbove(pos, unit);
									bcutSwing = (PimsCrudeCut)unit.CrudeCuts[crudeCol];
									poolNumber = bcutSwing.PoolNumber;
									string cutName2 = bcutSwing.Name;
									string soc = segregateCut(cutName2, poolNumber);

									//  Find cut below content of sL
									crudeCol = findCutBelow(pos, unit);
									acutSwing = (PimsCrudeCut)unit.CrudeCuts[crudeCol];
									poolNumber = acutSwing.PoolNumber;
									string cutName3 = acutSwing.Name;
									string sod = segregateCut(cutName3, poolNumber);

									string cqkl =  nameConcat("I", "FVT", crudeCut.Name);
									string cqsc = nameConcat("I", "FVT", cutName2);
									double endp = 0;
									double beginp = 0;
									// endp and beginp come from the first assay column where both
									// the cut's and the above cut's I+FVT rows are set. If no
									// column has both, they stay 0.
									foreach (PimsTableColumn tag in assayTable.Columns)
									{
										if (assayTable[cqkl, tag.Name] != 1E30 && 
												assayTable[cqsc, tag.Name] != 1E30) 
										{
											endp = assayTable[cqkl, tag.Name];
											beginp = assayTable[cqsc, tag.Name];
											break;
										}
									}

									// The P…NUM rows split the end-point range between the edge
									// columns. For example, endp 350 and beginp 300 put 50 on the
									// top column and 300 on the segregated column. Each NUM row is
									// paired with a DEN row that has 1 on the segregated column.
									supplierName = nameConcat("P", soc, "NUM");
									descriptionText = "  " + soc + " End Point";
									subTable.AddRow(supplierName, descriptionText);
									subTable[supplierName, cutp] = endp - beginp;
									subTable[supplierName, segp] = beginp;
									supplierName = nameConcat("P", soc, "DEN");
									subTable.AddRow(supplierName);
									subTable[supplierName, segp] = 1;

									supplierName = nameConcat("P", segp, "NUM");
									descriptionText = "  " + segp + " End Point";
									subTable.AddRow(supplierName, descriptionText);
									subTable[supplierName, bttmp] = -endp + beginp;
									subTable[supplierName, segp] = endp;
									supplierName = nameConcat("P", segp, "DEN");
									subTable.AddRow(supplierName);
									subTable[supplierName, segp] = 1;
								}
							}
						}
					}
				}

				//  Twelfth LOOP TO VALIDATE CURVE TAGS	
				bool hasUbalRow = false;
				foreach (PimsTableRow tableRow in assayTable.Rows)
				{
					// Yield, swing, Keys[39], Keys[41] and Keys[16] rows are already consumed
					// above, so they are not copied. UBAL rows are not copied but trigger
					// IDS_W695. Every other assay row is copied with all its set cells.
					if (tableRow.SystemKey.Value == layerCode || 
						tableRow.SystemKey.Value == Keys[8] ||
						tableRow.SystemKey.Value == Keys[39] ||
						tableRow.SystemKey.Value == Keys[41] ||
						tableRow.SystemKey.Value == Keys[16]) 
					{
						//do nothing
					}
					else if (tableRow.Name.Substring(0, 4) == "UBAL")
					{
						hasUbalRow = true;
					}
					else
					{
						string supplierName = tableRow.Name;
						string description = tableRow.Text;
						PimsTableRow newRow = subTable.AddRow(supplierName, description);
						foreach (PimsTableColumn tableCol in assayTable.Columns) 
						{
							if (assayTable[supplierName, tableCol.Name] != 1E30)
							{
								subTable[supplierName, tableCol.Name] = assayTable[supplierName, tableCol.Name];
							}
						}
					}
				}
				if (hasUbalRow) 
				{
					PimsMessage errorMessage = new PimsMessage("IDS_W695", new string[]{subTable.TableName}, string.Empty, string.Empty, new string[]{assayTable.TableName});
					PimsSession.Singleton.PimsMessages.Add(errorMessage);
				}
				// The submodel is finalized before the capacity scan. Every row whose first field
				// is Keys[5], whether a tower row or a copied assay row, is registered as a
				// capacity for this submodel.
				subTable.FinalizeStructure();
				//  Need to search for all capacity rows and update
				foreach (PimsTableRow aRow in subTable.Rows)
				{
					if (aRow.Field[0] == Keys[5]) 
					{
						Tags.AddCapacity(aRow.Field[1], subTable);
					}
				}
				}

			}  //  NEXT FOR EACH CRUDE

			// PGUESS is updated once, after all units are done, so it reflects the qualities added
			// for every crude unit.
			UpdPGUESS();
		}
	}
}
