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

			// Does nothing unless the model has a distillation section, so no guess tables or
			// crude submodels are built otherwise.
			if (!ifDistillation) return;
			string layerCode = Keys[42];
			bool xyesPROD = false;
			// On a weight basis the yield layer key switches from the volume key to the weight
			// key. Every later lookup of yield rows in the assay goes through layerCode, so this
			// choice must come before any of them.
			if (!Settings.VolumeBasis)
				layerCode = Keys[45];

			PimsTable pguess = PGUESS;
			PimsTable pdst = PCALC;
			PimsTable tankCheck = CRDTANKS;
			if (HaveTable(tankCheck.TableName))
				xyesPROD = tankCheck.RowNameTable.Count > 0;

			// PDST starts with the same columns as PGUESS, so qualities already guessed get a
			// destination column before segregations add more.
			foreach (PimsTableColumn pguessCol in pguess.Columns) 
				pdst.AddColumn(pguessCol.Name);

			//  STEP 1 - GENERATE PGUESS AND PDST

			//  FOR EACH CRUDE ASSAY, DETERMINE IF SEGREGATIONS ALLOWED AND PERFORM ACCORDINGLY

			foreach (PimsCrudeUnit unit in m_Tags.CrudeUnitTagList) 
			{
				string assayName = unit.Name;
				PimsTable assayTable = GetTable(unit.ZAssay.TableName);

				//  CHECK THAT ROWS EXIST AND VALUES NOT 1E30
				string m_cutkey = "";									//Used for segregations
				string m_dstkey = "";									//Used for segregations
				ArrayList delCuts = new ArrayList();
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts) 
				{
					string m_cutid  = crudeCut.Name;				//Cut name in crude assay
					int m_cutType = crudeCut.CutType;		//Cut type in crude assay
					string m_layerCode = layerCode;					// Default layer code

					// swing cuts use the DBAL layer
					if (m_cutType == (int)pimsCrudeCutTypes.SWINGCUT)
					{
						m_layerCode = "DBAL";
					}

					string m_zcut = nameConcat(m_layerCode, m_cutid);	//cut row in zassay to check for 1E30
					PimsTableRow zrow = assayTable.Rows[m_zcut];		//row in zassay for cut
					bool xyesnot = (zrow == null);							//Is cut in blend?
					if (!xyesnot)
					{
						foreach (PimsTableColumn m_tag in assayTable.Columns)
						{
							if (zrow[m_tag] == 1E30)
							{
								xyesnot = true;
								break;
							}
						}
					}

					//  If cut not in zassay, remove it.
					if (xyesnot)
					{
						delCuts.Add(crudeCut);
						PimsMessage errorMessage = new PimsMessage(
								"IDS_W757",
								new string[] {unit.Name, assayTable.TableName},
								string.Empty,
								String.Empty,
								new string[] {m_cutid, assayName, m_layerCode, assayTable.TableName});
						PimsSession.Singleton.PimsMessages.Add(errorMessage);
					}

				}  // End LOOP 1 from 1 to Num of crud cuts

				//  DELETE CUTS FROM dCUTS
				foreach (PimsCrudeCut deleteCut in delCuts) 
					unit.CrudeCuts.Remove(deleteCut);



				//  STEP 2 - FOR EACH CUT IN THE ASSAY TABLE, GENERATE PGUESS AND PDST

				//  LOOP "i" REFERS TO CUTS IN dCUT - CRUDE ASSAY
				string pspDestCutType = "";									//For <P> style segregations (PGUESS Destination)
				
				// Step 2 runs after the bad cuts have been removed, so IndexOf and
				// findCutAbove/findCutBelow see only the cuts that remain.
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts) 
				{
					string m_cutid = crudeCut.Name;					//Cut name in crude assay
					// The position is taken in the pruned list. It is the index later passed to
					// findCutAbove and findCutBelow, not the original assay column.
					int m_assaycol = unit.CrudeCuts.IndexOf(crudeCut);	//Cut position relative to other cuts in assay
					int m_poolnum = crudeCut.PoolNumber;		//Pool number in dCUT
					int m_cutType = crudeCut.CutType;			//Cut type in dCUT
					// Every later PGUESS and PDST name is keyed on the segregated cut id, not the
					// raw cut name.
					string m_segp = segregateCut(m_cutid, m_poolnum);	//Segregated cut id

					if (m_cutType == (int)pimsCrudeCutTypes.NAP)
					{
						pguess.AddRow(m_segp, "cut description");
						m_cutkey = m_segp;	//Rows in PGUESS depend on this value
						// The destination name keeps the first character of the segregated id,
						// puts the first bang character in the second position, and keeps the
						// rest. So the segregated id must be at least two characters long, or
						// Substring throws. For example, a four-character id "ABCD" becomes "A" +
						// bang + "CD".
						string destCut = m_segp.Substring(0,1) + m_keyTable.bangChar[0] +  (m_segp.Substring(2, m_segp.Length - 2));
						// This key is kept across later iterations. NDN, RUP and BUP cuts that
						// follow the NAP cut write into this same PDST row.
						pspDestCutType = nameConcat(destCut, m_segp);
						string destDescription = destCut + " In terms of " + m_segp;
						pdst.AddRow(pspDestCutType, destDescription);
					}

					//  If cut type is NDN, just add the column
					else if (m_cutType == (int)pimsCrudeCutTypes.NDN)
					{	
						// An NDN, RUP or BUP cut is tied to a marquee row only when a NAP cut came
						// earlier in this unit. m_cutkey is declared per unit, so a cut that
						// precedes the first NAP cut gets nothing here.
						if (m_cutkey.Length > 0) 
						{
							pguess.AddColumn(m_segp);
							// 999 marks the cut as a quality column of the marquee cut, not as a
							// real guessed value.
							pguess[m_cutkey, m_segp] = 999;
							Tags.AddQuality(m_segp, pguess);
							pdst.AddColumn(m_segp);
							pdst[pspDestCutType, m_segp] = 1;
						}
					}

					//  IF CUT TYPE IS 4 OR 34, DETERMINE POINT TO INDICATE SEGREGATE
					else if ((m_cutType == (int)pimsCrudeCutTypes.RUP) || 
							 (m_cutType == (int)pimsCrudeCutTypes.BUP)) 
					{	
						if (m_cutkey.Length > 0) 
						{
							pguess.AddColumn(m_segp);
							pguess[m_cutkey, m_segp] = 999;
							Tags.AddQuality(m_segp, pguess);
							pdst.AddColumn(m_segp);
							pdst[pspDestCutType, m_segp] = 1;
						}
						// For each RUP or BUP cut, qualities that the neighbours above and below
						// carry in PGUESS, but that this cut lacks, are seeded from the assay. The
						// seed is the plain average of the cut's "I" quality row over its nonblank
						// columns.
						for (int m_sign = 1; m_sign <= 2; m_sign ++) //top (1) and bot (2)
						{
							int m_crudeCol;
							if (m_sign == 1)
								m_crudeCol = findCutAbove(m_assaycol, unit);
							else
								m_crudeCol = findCutBelow(m_assaycol, unit);

							// findCutAbove and findCutBelow must return a valid index into
							// CrudeCuts. The cast assumes the list holds only PimsCrudeCut
							// objects.
							PimsCrudeCut assayAdjacentCut = (PimsCrudeCut)unit.CrudeCuts[m_crudeCol];
							string cutName = assayAdjacentCut.Name;						//Adjacent cut name in crude assay
							string m_cutm = segregateCut(cutName, assayAdjacentCut.PoolNumber);		//Adjacent segregated name
							PimsTableRow pguessRow = pguess.Rows[m_cutm];
							if (pguessRow != null) 
							{
								foreach (PimsTableColumn pguessColumn in pguessRow.SparseColumnEntries)
								{
									// A guess is only filled when this cut has none yet (1E30
									// marks blank). The second neighbour therefore cannot
									// overwrite what the first one seeded.
									if (pguess[m_segp, pguessColumn.Name] == 1E30)
									{
										string m_zcut2 = nameConcat("I", pguessColumn.Name,
											m_cutid);
										PimsTableRow zrow2 = assayTable.Rows[m_zcut2];
										if (zrow2 != null) 
										{
											double m_zval = 0;
											int cutNum = 0;
											foreach(PimsTableColumn zRow2Col in zrow2.SparseColumnEntries) 
											{
												m_zval = m_zval + zrow2[zRow2Col];
												cutNum ++;   
											}
											// This guard stops a division by zero. If the "I" row
											// exists but has no entries, the seed stays 0.
											if (cutNum > 0) 
												m_zval = m_zval / cutNum;

											PimsTableRow destRow = pguess.AddRow(m_segp);
											PimsTableColumn destColumn = pguess.AddColumn(pguessColumn.Name);
											destRow[destColumn] = m_zval;
											Tags.AddQuality(pguessColumn.Name, pguess);
											PimsMessage pimsMessage = new PimsMessage("IDS_W755", new string[] {unit.Name, pguess.TableName}, string.Empty, string.Empty, new string[] {pguessColumn.Name, m_segp, cutName});
											PimsSession.Singleton.PimsMessages.Add(pimsMessage);
										}
									}
								}
							}
						}

						
						// Two PDST rows are made per swing cut: an up-edge row and a down-edge
						// row. The last character of the segregated id is replaced by upChar or
						// dnChar of the pool. PoolNumber must be at least 1 and within the size of
						// these tables.
						for (int j = 0; j < 2; j ++)
						{
							string m_destCut = "";
							if (j == 0) {
								m_destCut = m_segp.Substring(0, (m_segp.Length - 1)) + m_keyTable.upChar[m_poolnum - 1];
							}
							else  {
								m_destCut = m_segp.Substring(0, (m_segp.Length - 1)) + m_keyTable.dnChar[m_poolnum - 1];
							}
							m_dstkey = nameConcat(m_destCut, m_segp);
							string destDescription = m_destCut + " In terms of " + m_segp;
							pdst.AddRow(m_dstkey, destDescription);
							// The edge rows get 1 in every PDST column that exists at this point.
							// Columns added later for other cuts are not filled in these rows.
							foreach (PimsTableColumn pdstColumn in pdst.Columns)
								pdst[m_dstkey, pdstColumn.Name] = 1;
						}
					}	
				}	//	NEXT LOOP i FROM 1 TO NUM OF CRUDE ASSAYS
				// PGUESS is finalized once per unit. Later units may still add rows and columns to
				// it before it is finalized again.
				pguess.FinalizeStructure();

			}  //  NEXT LOOP 2 FROM 1 TO NUMBER OF ASSAYS

			//  STEP 3 - CREATE CRDCUTS SUBMODEL

			PimsTable crdcuts = CRDCUTS;
			int crudeNum = 0;
			ArrayList cutVisit = new ArrayList();
			foreach (PimsCrudeUnit unit in m_Tags.CrudeUnitTagList) 
			{
				crudeNum ++;  //increment the number of crude assays
				string assayTagName = unit.Name;
				PimsTable assayTable = GetTable(unit.ZAssay.TableName);
				// An empty assay stops Step 3 for this unit and for every later unit: break leaves
				// the crude loop entirely.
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
					// Only yield rows (layer key) and DBAL rows are counted. Each one must name a
					// cut that already exists in CRDCUTS, or a warning is raised and the row is
					// not counted.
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
					if (crudeCut.CutType == (int)pimsCrudeCutTypes.NAP || 
							crudeCut.CutType == (int)pimsCrudeCutTypes.RUP
							|| crudeCut.CutType == (int)pimsCrudeCutTypes.BUP)
					{
						// Each unit is compared only with units that come after it in the list
						// (assayCount > crudeNum). A duplicate pair is therefore reported once,
						// from the earlier unit. The break stops the search within one later unit
						// only.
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
				bool lightEnd = false;
				int numEnd = 0;
				int actPool = 0;
				string bottom = "";
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					int cutType = crudeCut.CutType;
					int poolNumber = crudeCut.PoolNumber;
					// actPool counts SRG cuts but is not read later in the code shown.
					if (cutType == (int)pimsCrudeCutTypes.SRG)
						actPool ++;
					if (cutType == (int)pimsCrudeCutTypes.NAP)
					{
						// Only the first NAP cut defines the light-end marquee. lightEnd switches
						// the unit to marquee mode for every later loop.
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
				// A marquee NAP cut needs at least one NDN cut in the same unit; otherwise an
				// error is logged and the submodel is still built.
				if (lightEnd && !crudeUnit)
				{

					PimsMessage errorMessage = new PimsMessage("IDS_E045", new string[0], string.Empty, String.Empty, new string[]{assayTagName});
					PimsSession.Singleton.PimsMessages.Add(errorMessage);
				}

				//  CREATE SUBMODEL (S + CHAR) if Extended Tags allowed
				string tagSStr = "S" + assayTagName;
				// With extended tags the submodel is named after the unit itself, without the "S"
				// prefix.
				if (Settings.ExtendedTags) 
					tagSStr = assayTagName;

				if (!disableSubmodList.Contains(tagSStr))
				{
				// The submodel index is zero based, while crudeNum was already incremented for
				// this unit.
				PimsTableSubmodel subTable = CreateSubmodelTable(tagSStr, crudeNum - 1);
				subTable.SetAttributes();
				subTable.IsCrudeSubmodel = true;
				ArrayList chargeTags = new ArrayList();
				foreach (PimsCrudeUnitTagValue chrg in unit.CrudeCharges)
				{
					string m_feed = chrg.TagName;

					// Disabled charges get no column. Every later loop iterates over chargeTags,
					// so they are left out of the whole submodel.
					if (!disableTagList.Contains(m_feed))
					{
						chargeTags.Add(m_feed);
						subTable.AddColumn(m_feed);
						string supplierName = nameConcat(layerCode, m_feed);
						string description = m_Tags.Materials(m_feed).Description;
						subTable.AddRow(supplierName, description);
						subTable[supplierName, m_feed] = 1;
						// The first assignment is overwritten right away by the second one. Only
						// Submodel remains as the tag type.
						m_Tags.Materials(m_feed).TagType = MaterialType.Crude;
						m_Tags.Materials(m_feed).TagType = MaterialType.Submodel;
						m_Tags.Materials(m_feed).TagMap[(int)PooledTableType.Submodel] = m_Tags.Materials(m_feed).TagMap[(int)PooledTableType.Submodel] | MaterialUsage.Consumed;
						m_Tags.Materials(m_feed).Consumed.Add(subTable.TableName);
					}


				}

				//  FIRST LOOP TO ADD COLUMNS FOR TOP AND BOTTOM VALUES FOR CUTS
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					string m_cutName = crudeCut.Name;
					int cutType = crudeCut.CutType;
					int actPool2 = crudeCut.PoolNumber;
					if ( (cutType == (int)pimsCrudeCutTypes.RUP) || 
						 (cutType == (int)pimsCrudeCutTypes.BUP))
					{
						string cutCol = m_cutName.Substring(0, (m_cutName.Length - 1)) + m_keyTable.upChar[actPool2 - 1];
						string btmCol = m_cutName.Substring(0, (m_cutName.Length - 1)) + m_keyTable.dnChar[actPool2 - 1];
						subTable.AddColumn(cutCol);
						subTable.AddColumn(btmCol);
					}
				}

				//  SECOND LOOP TO CHECK CUTS IN OUTPUTS AND ADD SEGREGATED COLUMNS
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					string m_cutName = crudeCut.Name;
					int cutType = crudeCut.CutType;
					int poolNo = crudeCut.PoolNumber;
					string m_segp = segregateCut(m_cutName, poolNo);
					// A segregated column is added only for cuts that have guessed qualities.
					// cutVisit spans all units, so a cut shared by several units gets its column
					// only in the first submodel that sees it.
					if (pguess.Rows[m_segp] != null) 
					{
						if (!cutVisit.Contains(m_segp))
						{
							subTable.AddColumn(m_segp);
							cutVisit.Add(m_segp);
						}
					}
				}
				

				//  THIRD LOOP TO ADD ROWS FOR OUTPUT CUTS
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					if (crudeCut.CutType != (int)pimsCrudeCutTypes.LPG)  
					{
						string m_cutName = crudeCut.Name;
						string modCutName = m_cutName;
						string tagName;
						int poolNo = crudeCut.PoolNumber;
						// Pool 1 cuts keep their plain name. Higher pools are registered as new
						// materials under their segregated name.
						if (poolNo > 1) 
						{
							modCutName = segregateCut(m_cutName, poolNo);
							PimsMaterial postMat = Tags.AddMaterial(modCutName, subTable, (Settings.FIXBAL || MainModel.Settings.FIXBAL));
							if (postMat != null) 
								postMat.Description = crudeCut.Description;
						}
						int cutType = crudeCut.CutType;
						string supplierName;
						if (cutType == (int)pimsCrudeCutTypes.SWINGCUT) 
						{
							supplierName = nameConcat(Keys[8], modCutName);
							tagName = nameConcat(Keys[8], m_cutName);
						}
						else 
						{
							supplierName = nameConcat(layerCode, modCutName);
							tagName = nameConcat(layerCode, m_cutName);
						}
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
							if (m_Tags.Materials(modCutName).Description != null) 
							{
								string description = m_Tags.Materials(modCutName).Description;
								subTable.AddRow(supplierName, description);
							}
							else 
							{
								string description = m_Tags.Materials(m_cutName).Description;
								subTable.AddRow(supplierName, description);
							}

							// In marquee mode the FVT and LVT cuts get no yield entries here;
							// their yield is carried by the include columns built in the eighth
							// loop instead.
							if ((cutType != (int)pimsCrudeCutTypes.FVT
								&& cutType != (int)pimsCrudeCutTypes.LVT) || !lightEnd)
							{
								foreach (string m_feed in chargeTags)
								{
									// A blank yield does not stop the build: it logs a warning and
									// leaves the cell empty.
									if (assayTable[tagName, m_feed] != 1E30)
									{
										// Yields go in as negatives on the supplier rows, because
										// the submodel rows balance production against the charge
										// columns.
										subTable[supplierName, m_feed] = -assayTable[tagName, m_feed];
									}
									else 
									{
										PimsMessage errorMessage = new PimsMessage("IDS_W743", 
											new string[]{assayTable.TableName},
											tagName, 
											m_feed,
											new string[]{m_cutName, m_feed, tagName, assayTable.TableName});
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
					// Operator precedence applies here. && binds tighter than ||, so every RUP cut
					// qualifies, and a BUP cut qualifies only when there is no marquee cut.
					if (cutType == (int)pimsCrudeCutTypes.RUP ||
							(cutType == (int)pimsCrudeCutTypes.BUP) && !lightEnd)
					{
						string cutCol = fullName.Substring(0, (fullName.Length - 1)) + m_keyTable.upChar[poolNumber - 1];
						string btmCol = fullName.Substring(0, (fullName.Length - 1)) + m_keyTable.dnChar[poolNumber - 1];

						int pos = unit.CrudeCuts.IndexOf(crudeCut);
						// Swing cuts in the first or last position have no neighbour on one side
						// and are skipped.
						if (pos > 0 && pos < (unit.CrudeCuts.Count - 1)) 
						{

							//  Find cut above content of sR
							int m_crudeCol = findCutAbove(pos, unit);
							bcutSwing = (PimsCrudeCut)unit.CrudeCuts[m_crudeCol];

							//  Find cut below content of sL
							m_crudeCol = findCutBelow(pos, unit);
							acutSwing = (PimsCrudeCut)unit.CrudeCuts[m_crudeCol];

							string m_cp = nameConcat(layerCode, segregatedCutName);
							string m_cl = segregateCut(bcutSwing.Name, bcutSwing.PoolNumber);					//Cut Above
							string m_cr = segregateCut(acutSwing.Name, acutSwing.PoolNumber);					//Cut Below
							string m_sa = nameConcat(layerCode, m_cl);
							string m_sb = nameConcat(layerCode, m_cr);
							// The swing-cut rows are written only when all three materials exist.
							// The +1/-1 pairs move swing volume into the cut above through the up
							// column and into the cut below through the down column.
							if (m_Tags.MaterialHash.ContainsKey(segregatedCutName) &&
								m_Tags.MaterialHash.ContainsKey(m_cr) &&
								m_Tags.MaterialHash.ContainsKey(m_cl))
							{
								subTable[m_cp, cutCol] = 1;
								subTable[m_sa, cutCol] = -1;
								subTable[m_cp, btmCol] = 1;
								subTable[m_sb, btmCol] = -1;
								m_Tags.Materials(m_cl).TagType = MaterialType.Submodel;
								m_Tags.Materials(m_cl).TagMap[(int)PooledTableType.Submodel] = m_Tags.Materials(m_cl).TagMap[(int)PooledTableType.Submodel] | MaterialUsage.Produced;
								m_Tags.Materials(m_cl).Produced.Add(unit.Name);  //submodel
								m_Tags.Materials(m_cr).TagType = MaterialType.Submodel;
								m_Tags.Materials(m_cr).TagMap[(int)PooledTableType.Submodel] = m_Tags.Materials(m_cr).TagMap[(int)PooledTableType.Submodel] | MaterialUsage.Produced;
								m_Tags.Materials(m_cr).Produced.Add(unit.Name);  //submodel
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
					string m_pe = tag.TagName;					//Utility name
					PimsUtility utilA = Tags.Utilities(m_pe);
					string description = utilA.Description;
					string supplierName = nameConcat(Keys[40], m_pe);
					subTable.AddRow(supplierName, description);
					foreach (string m_tag in chargeTags)
					{
						// The default is the value from the unit. An assay preheat row with a
						// nonblank entry for this charge overrides it.
						double utilx = tag.TagValue;
						string m_pf = nameConcat(Keys[39], m_pe);
						PimsTableRow pfRow = assayTable.GetRowByName(m_pf);
						if (pfRow != null && (pfRow[m_tag] != 1E30))
							utilx = pfRow[m_tag];
						subTable[supplierName, m_tag] = utilx;
					}
				}

				//  FIFTH LOOP TO ADD VAC PREHEAT UTILITY

				foreach (PimsCrudeUnitTagValue tag in unit.VacUtilities)
				{
					string m_pe = tag.TagName;					//Utility name
					PimsUtility utilV = Tags.Utilities(m_pe);
					string description = utilV.Description;
					string supplierName = nameConcat(Keys[40], m_pe);
					// Vacuum utility rows are only created here. Their coefficients come from the
					// vacuum tower loop below, or from the include columns in marquee mode.
					subTable.AddRow(supplierName, description);					
				}


				if (!lightEnd)
				{
					foreach (PimsCrudeUnitTagValue vtag in unit.VacUtilities) 
					{
						// Zero or blank vacuum utilities are skipped, since they would add
						// nothing.
						if (vtag.TagValue != 1E30 && vtag.TagValue != 0) 
						{
							foreach (string tag in chargeTags) 
							{
								double m_sum = 0;
								foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
								{
									if (crudeCut.CutType == (int)pimsCrudeCutTypes.FVT ||
											crudeCut.CutType == (int)pimsCrudeCutTypes.LVT)
									{
										string colCheck = nameConcat(layerCode, crudeCut.Name);
										double m_pb = assayTable[colCheck, tag];
										if (m_pb != 1E30)
											m_sum = m_sum + m_pb;
									}
								}
								// Vacuum utility per charge equals the unit rate times the total
								// FVT+LVT yield. For example, a rate of 0.5 and yields of 0.2 and
								// 0.1 give 0.15.
								double m_ve = vtag.TagValue * m_sum;
								if (m_ve != 1E30 && m_ve != 0) 
								{
									string m_pe = nameConcat(Keys[40], vtag.TagName);
									if (subTable.Rows[m_pe] != null) 
									{
										double m_ee = subTable[m_pe, tag];
										// A blank cell is treated as 0, so the utility adds to any
										// value already in the cell instead of replacing it.
										if (m_ee == 1E30)
											m_ee = 0;
										subTable[m_pe, tag] = m_ee + m_ve;
									}
								}
							}
						}
					}
				}

				//  SIXTH LOOP TO ADD UBAL and UATM ROWS

				foreach (PimsCrudeUnitTagValue vtag in unit.VacUtilities)
				{
					string m_uatm = nameConcat("UATM", vtag.TagName);
					string m_uvac = nameConcat("UVAC", vtag.TagName);
					PimsTableRow uatmRow = assayTable.Rows[m_uatm];
					PimsTableRow uvacRow = assayTable.Rows[m_uvac];
					PimsCrudeUnitTagValue pTag = null;
					// If the name appears more than once among the atmospheric utilities, the last
					// match wins.
					foreach (PimsCrudeUnitTagValue tag in unit.AtmosUtilities)
					{
						if (tag.TagName == vtag.TagName)
							pTag = tag;
					}

					if (uatmRow != null || uvacRow != null) 
					{
						foreach (string m_tag in chargeTags) 
						{
							double m_xusum = 0;
							if (!lightEnd)
							{
								foreach (PimsCrudeCut crudeCut in unit.CrudeCuts) 
								{
									if (crudeCut.CutType == (int)pimsCrudeCutTypes.FVT || 
										crudeCut.CutType == (int)pimsCrudeCutTypes.LVT) 
									{
										string m_cutx = crudeCut.Name;
										string m_pb = nameConcat(layerCode, m_cutx);
										double m_ebal = assayTable[m_pb, m_tag];
										if (m_ebal != 1E30) 
											m_xusum = m_xusum + m_ebal;
									}
								}
							}

							double m_uatmval = 1E30;
							if (uatmRow != null) 
								m_uatmval = assayTable[uatmRow.Name, m_tag];

							double m_uvacval = 1E30;
							if (uvacRow != null) 
								m_uvacval = assayTable[uvacRow.Name, m_tag];

							// The UBAL row is written only when the assay gives an atmospheric or
							// vacuum value. A missing side falls back to the rate from the unit;
							// the atmospheric side first tries the matching atmospheric utility.
							if (m_uatmval != 1E30 || m_uvacval != 1E30) 
							{
								if (m_uatmval == 1E30) 
								{
									if (pTag != null) 
										m_uatmval = pTag.TagValue;
									else
										m_uatmval = vtag.TagValue;
								}
								
								if (m_uvacval == 1E30)
									m_uvacval = vtag.TagValue;

								double m_utilx = m_uatmval;
								if (!lightEnd)
									m_utilx = m_utilx + (m_uvacval * m_xusum);
								string m_ubal = nameConcat("UBAL", vtag.TagName);
								subTable[m_ubal, m_tag] = m_utilx;
							}
						}
					}
				}
				//  SEVENTH LOOP TO ADD TOWER CAPACITIES

				if (unit.AtmosTowerNumber > 0) 
				{
					string m_towerchar = m_keyTable.crudeChar[unit.AtmosTowerNumber - 1].ToString();
					string m_towername = "AT" + m_towerchar;
					string m_descrip = "Capacity " + m_towername;
					string supplierName = nameConcat(Keys[5], m_towername);
					subTable.AddRow(supplierName, m_descrip);
					foreach (string m_feedx in chargeTags) 
					{
						double m_val = assayTable[supplierName, m_feedx];
						// Atmospheric capacity defaults to 1 per unit of charge when the assay
						// leaves it blank.
						if (m_val == 1E30)
							m_val = 1;
						subTable[supplierName, m_feedx] = m_val;
					}
				}
				string m_towerSide = "";
				if (unit.VacTowerNumber > 0) 
				{
					string m_towerchar = m_keyTable.crudeChar[unit.VacTowerNumber - 1].ToString();
					string m_towername = "VT" + m_towerchar;
					string supplierName = nameConcat(Keys[5], m_towername);
					m_towerSide = m_towername;
					string m_descrip = "Capacity " + m_towername;
					subTable.AddRow(supplierName, m_descrip);
					if (!lightEnd) 
					{
						foreach (string m_feedx in chargeTags) 
						{
							double m_sumx = 0;
							foreach (PimsCrudeCut crudeCut in unit.CrudeCuts) 
							{
								if (crudeCut.CutType == (int)pimsCrudeCutTypes.FVT
									|| crudeCut.CutType == (int)pimsCrudeCutTypes.LVT) 
								{
									string m_cutx = crudeCut.Name;
									string m_pb = nameConcat(layerCode, m_cutx);
									// Unlike the utility sums, blanks are not screened out here. A
									// 1E30 yield would make the capacity coefficient enormous.
									m_sumx = m_sumx + assayTable[m_pb, m_feedx];
								}
							}
							subTable[supplierName, m_feedx] = m_sumx;
						}
					}
				}

				//  EIGHTH LOOP TO GENERATE SINGLE INCLUDE ROWS FOR FVT, FDD, LDD, RS, DS, LVT

				int ct = -1;
				PimsCrudeCut pcrudeCut = null;
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					string m_cutName = crudeCut.Name;
					int m_type = crudeCut.CutType;
					int m_poolNumber = crudeCut.PoolNumber;
					string m_segp = segregateCut(m_cutName, m_poolNumber);
					
					if (lightEnd) 
					{
						if (m_type == (int)pimsCrudeCutTypes.NAP || m_type == (int)pimsCrudeCutTypes.FVT || m_type == (int)pimsCrudeCutTypes.LVT) 
						{
							ct ++;
							// At most 16 bang characters are used. The 17th marquee or vacuum cut
							// reuses the first one, so include column names can repeat.
							if (ct == 16)
								ct = 0;
							// The include column name swaps the second character of the segregated
							// id for the bang character at index ct. The vacuum driver loop
							// repeats this same counting, so both loops must walk the cuts in the
							// same order.
							string m_incp = m_segp.Substring(0,1) + m_keyTable.bangChar[ct] + (m_segp.Substring(2, m_segp.Length - 2));
							subTable.AddColumn(m_incp);
							string supplierName = nameConcat(layerCode, m_segp);
							if (m_Tags.MaterialHash.ContainsKey(m_segp)) 
							{
								double deltaBal = -1;
								if (m_type == (int)pimsCrudeCutTypes.NAP)
									deltaBal = 1;
								// NAP gets +1 and FVT gets -1 in its own include column. LVT gets
								// only a column and a material link, with no coefficient.
								if (m_type == (int)pimsCrudeCutTypes.NAP || m_type == (int)pimsCrudeCutTypes.FVT)
									subTable[supplierName, m_incp] = deltaBal;
								m_Tags.Materials(m_segp).TagType = MaterialType.Submodel;
								if (deltaBal > 0)
								{
									m_Tags.Materials(m_segp).TagMap[(int)PooledTableType.Submodel] = m_Tags.Materials(m_segp).TagMap[(int)PooledTableType.Submodel] | MaterialUsage.Consumed;
									m_Tags.Materials(m_segp).Consumed.Add(unit.Name);
								}
								else 
								{
									m_Tags.Materials(m_segp).TagMap[(int)PooledTableType.Submodel] = m_Tags.Materials(m_segp).TagMap[(int)PooledTableType.Submodel] | MaterialUsage.Produced;
									m_Tags.Materials(m_segp).Produced.Add(unit.Name);
								}
								if (m_type == (int)pimsCrudeCutTypes.NAP) 
								{
									foreach (PimsCrudeUnitTagValue vtag in unit.VacUtilities) 
									{
										string m_pu = vtag.TagName;
										PimsUtility tag = Tags.Utilities(m_pu);
										supplierName = nameConcat(Keys[40], m_pu);
										subTable[supplierName, m_incp] = vtag.TagValue;
									}
									if (unit.VacTowerNumber > 0) 
									{
										string m_towerchar = m_keyTable.crudeChar[unit.VacTowerNumber - 1].ToString();
										string m_towername = "VT" + m_towerchar;
										supplierName = nameConcat(Keys[5], m_towername);
										subTable[supplierName, m_incp] = 1;
									}
								}
							}
						}
					}

					// Without a marquee cut, when an FVT cut directly follows a RUP cut, the RUP
					// down-edge column also takes up vacuum tower capacity and vacuum utilities.
					if (!lightEnd && m_type == (int)pimsCrudeCutTypes.FVT && pcrudeCut != null && 
						pcrudeCut.CutType == (int)pimsCrudeCutTypes.RUP) 
					{
						string botcol = pcrudeCut.Name.Substring(0, pcrudeCut.Name.Length - 1) + m_keyTable.dnChar[pcrudeCut.PoolNumber - 1];
						if (unit.VacTowerNumber > 0) 
						{
							string m_towerchar = m_keyTable.crudeChar[unit.VacTowerNumber - 1].ToString();
							string m_towername = "VT" + m_towerchar;
							string supplierName = nameConcat(Keys[5], m_towername);
							subTable[supplierName, botcol] = 1;
						}
						foreach (PimsCrudeUnitTagValue tag in unit.VacUtilities)
						{
							string m_pu = tag.TagName;
							PimsUtility util = Tags.Utilities(m_pu);
							string supplierName = nameConcat(Keys[40], m_pu);
							subTable[supplierName, botcol] = tag.TagValue;
						}
					}
					// pcrudeCut holds the previous cut in list order and is compared with the next
					// cut.
					pcrudeCut = crudeCut;
				}

				//  NINTH LOOP TO GENERATE SAT GAS DRIVER AND R BAL ROWS

				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					string m_cutName = crudeCut.Name;
					int m_type = crudeCut.CutType;
					if (m_type == (int)pimsCrudeCutTypes.SRG)
					{
						int poolNos = crudeCut.PoolNumber;
						string m_fullName = m_cutName;
						if (poolNos > 1) 
						{
							m_fullName = segregateCut(m_cutName, poolNos);
						}
                        // Sat gas driver rows carry negative yields of each SRG cut. The
                        // segregated name is used only for pools above 1.
                        string supplierName = nameConcat("ESGP", m_fullName);

						string m_zqsp = nameConcat(layerCode, m_cutName);
						string description = "Sat Gas Driver " + m_cutName;
						subTable.AddRow(supplierName, description);
						foreach (string m_tag in chargeTags)
						{
							if (assayTable[m_zqsp, m_tag] != 1E30)
							{
								subTable[supplierName, m_tag] = -assayTable[m_zqsp, m_tag];
							}
						}
					}
				}

				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					string m_cutName = crudeCut.Name;
					int m_type = crudeCut.CutType;
					if (m_type != (int)pimsCrudeCutTypes.LPG)
					{
						int poolNos = crudeCut.PoolNumber;
						string m_segp = segregateCut(m_cutName, poolNos);
						PimsTableRow qmrow = pguess.Rows[m_segp];
						if (qmrow != null) 
						{
                            string supplierName = nameConcat(Keys[33], m_segp);
							string description = "Balance on " + m_segp;
							subTable.AddRow(supplierName, description);
							string m_zcpp = nameConcat(layerCode, m_cutName);
                            if (m_type == (int)pimsCrudeCutTypes.SWINGCUT)
                                m_zcpp = nameConcat(Keys[8], m_cutName);
							foreach (string m_tag in chargeTags)
							{
								if (assayTable[m_zcpp, m_tag] != 1E30) 
								{
									subTable[supplierName, m_tag] = -assayTable[m_zcpp, m_tag];
								}
							}
							// Each quality balance row (Keys[33]) has -yield on the charges and +1
							// on the cut's own segregated column.
							subTable[supplierName, m_segp] = 1;
			
							//  Return bal rows for all qualities in current segregated cut
							foreach (PimsTableColumn pTableColumn in pguess.Columns)
							{
								// A "R" quality row is written only for qualities that have a
								// guess for this cut.
								if (qmrow[pTableColumn] != 1E30)
								{
									supplierName = nameConcat("R", pTableColumn.Name, m_segp);
									description = pTableColumn.Name + " in " + m_segp;
									subTable.AddRow(supplierName, description);
									string qualityCol = nameConcat("I", pTableColumn.Name,
										m_cutName);
									string m_cutx = "";
									string m_segm = "";
									bool m_fvtYN = false;
									// For a NAP cut, a quality column named after a segregated FVT
									// or LVT cut becomes a yield fraction of that cut, not an
									// assay quality.
									if (m_type == (int)pimsCrudeCutTypes.NAP) 
									{
										m_fvtYN = false;
										foreach (PimsCrudeCut crudeCut2 in unit.CrudeCuts)
										{
											int m_type2 = crudeCut2.CutType;
											if (m_type2 == (int)pimsCrudeCutTypes.FVT || 
												m_type2 == (int)pimsCrudeCutTypes.LVT) 
											{
												int poolNos2 = crudeCut2.PoolNumber;
												m_cutx = crudeCut2.Name;
												m_segm = segregateCut(m_cutx, poolNos2);
												if (m_segm == pTableColumn.Name) 
												{
													m_fvtYN = true;
													break;
												}
											}
										}
									}
									
									foreach (string m_tag in chargeTags)
									{
										double m_qz = assayTable[m_zcpp, m_tag];
										double m_dz = assayTable[qualityCol, m_tag];
										// Yields that are blank or at most 1E-8 count as zero. A
										// zero yield blanks the quality, so a missing quality on a
										// cut with no yield raises no warning.
										if (m_qz == 1E30 || m_qz <= 1E-8) 
											m_qz = 0;
										if (m_qz == 0)
											m_dz = 1E30;
										if (m_fvtYN) 
										{
											qualityCol = nameConcat(layerCode, m_cutx);
											m_dz = assayTable[qualityCol, m_tag];
											if (m_dz != 1E30 && m_qz > (double)1E-8)
												m_dz = m_dz / m_qz;
											else
												m_dz = 1E30;
										}
										if (m_dz != 1E30) 
										{
											subTable[supplierName, m_tag] = -m_qz * m_dz;
										}
										else if (m_qz != 0) 
										{
											PimsMessage errorMessage = new PimsMessage("IDS_W070", new string[]{subTable.TableName}, string.Empty, String.Empty, new string[]{pTableColumn.Name, m_segp, m_tag});
											PimsSession.Singleton.PimsMessages.Add(errorMessage);
										}
									}
									//  Populate quality row for cut with recoverable end-point indicators.
									subTable[supplierName, m_segp] = 999;
									if (m_fvtYN) 
									{
										PimsQuality assayQuality = Tags.Qualities(pTableColumn.Name);
										if (assayQuality != null) 
										{
											// Fractions are kept between 0 and 1.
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

				string m_bott = "";
				foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
				{
					string m_cutName = crudeCut.Name;
					int m_type = crudeCut.CutType;
					int m_poolNumber = crudeCut.PoolNumber;
					string m_segp = segregateCut(m_cutName, m_poolNumber);
					if (m_type == (int)pimsCrudeCutTypes.NAP)
					{
						// m_bott records the most recent NAP cut. BUP edge rows written after it
						// are tied to that marquee.
						m_bott = m_segp;
					}
                    if (m_type == (int)pimsCrudeCutTypes.RUP || m_type == (int)pimsCrudeCutTypes.BUP)
					{
						string m_edgeCol = "";
						PimsCrudeCut adjCut = null;
						PimsCrudeCut vacCut = null;
						int pos = unit.CrudeCuts.IndexOf(crudeCut);
						if (pos > 0 && pos < (unit.CrudeCuts.Count - 1)) 
						{
							bool xsky = false;
							// Pass 0 handles the up edge and the cut above it. Pass 1 handles the
							// down edge and the cut below it. Pass 2 runs only when the cut below
							// is a marquee NAP cut; it then reaches one cut further down.
							// Otherwise pass 2 reuses the adjCut and edge of pass 1.
							for (int m_sign = 0; m_sign < 3; m_sign ++)  //top, bottom, and swing cut
							{
								int cutPos;
								if (m_sign == 0) 
								{
									cutPos = findCutAbove(pos, unit);
									adjCut = (PimsCrudeCut)unit.CrudeCuts[cutPos];
									m_edgeCol = m_cutName.Substring(0, m_cutName.Length - 1) + 
										m_keyTable.upChar[m_poolNumber - 1];
                                    if (m_type == (int)pimsCrudeCutTypes.BUP && m_bott.Length > 0)
									{
										string supplierName = nameConcat("R", m_segp, m_bott);
										subTable[supplierName, m_edgeCol] = 1;
										supplierName = nameConcat("R", segregateCut(adjCut.Name, adjCut.PoolNumber), m_bott);
										subTable[supplierName, m_edgeCol] = -1;
									}
								}
								else if (m_sign == 1)
								{
									cutPos = findCutBelow(pos, unit);
									adjCut = (PimsCrudeCut)unit.CrudeCuts[cutPos];
									if (adjCut.CutType == (int)pimsCrudeCutTypes.NAP) 
									{
										xsky = true;
										int m_czk = findCutBelow(cutPos, unit);
										vacCut = (PimsCrudeCut)unit.CrudeCuts[m_czk];

									}
									m_edgeCol = m_cutName.Substring(0, m_cutName.Length - 1) + 
										m_keyTable.dnChar[m_poolNumber - 1];
                                    if (m_type == (int)pimsCrudeCutTypes.BUP && m_bott.Length > 0)
									{
										string supplierName = nameConcat("R", m_segp, m_bott);
										subTable[supplierName, m_edgeCol] = 1;
										supplierName = nameConcat("R", segregateCut(adjCut.Name, adjCut.PoolNumber), m_bott);
										subTable[supplierName, m_edgeCol] = -1;
									}
								}
								else  // swing cut
								{
									if (xsky) 
									{
										int m_yl = findCutBelow(pos, unit);
										int m_yx = findCutBelow(m_yl, unit);
										adjCut = (PimsCrudeCut)unit.CrudeCuts[m_yx];
										m_edgeCol = m_cutName.Substring(0,m_cutName.Length - 1) + 
											m_keyTable.dnChar[m_poolNumber - 1];
									}
								}
								string m_cutp = adjCut.Name;
								int m_poolp = adjCut.PoolNumber;
								m_cutp = segregateCut(m_cutp, m_poolp);
								string supplierName2 = nameConcat(Keys[33], m_cutp);
								// An edge column draws -1 from the balance row of the adjacent
								// cut. Quality rows get -999 below as a marker, unless changed.
								subTable[supplierName2, m_edgeCol] = -1;
								string m_cutx = "";
								if (vacCut != null)
								{
									m_cutx = vacCut.Name;
									m_cutx = segregateCut(m_cutx, vacCut.PoolNumber);
								}
								foreach (PimsTableColumn pTableColumn in pguess.Columns)
								{
									bool badWay = false;
									if (pguess[m_cutp, pTableColumn.Name] != 1E30)
									{
										double m_sign2 = -999d;
										if (xsky && m_sign == 1) 
										{
											if (vacCut != null && m_cutx == pTableColumn.Name)
											{
												m_sign2 = -1;
												badWay = true;
											}
											else 
											{
												supplierName2 = nameConcat("RBAL", pTableColumn.Name);
												// In the marquee case, a quality that has an RBAL
												// row, or that is the segregated name of an FVT cut,
												// is skipped.
												if (subTable.Rows[supplierName2] != null)
													continue;
												//If the quality and cut combination is in a fractionation
												//column that uses this assay, then it is skipped
												bool qualoff = false;
												foreach (PimsCrudeCut fationCut in unit.CrudeCuts)
												{
													if (fationCut.CutType == (int)pimsCrudeCutTypes.FVT && segregateCut(fationCut.Name, fationCut.PoolNumber) == pTableColumn.Name)
													{
														qualoff = true;
														break;
													}
												}
												if (qualoff)
													continue;
											}
										}
										supplierName2 = nameConcat("R", pTableColumn.Name, m_cutp);
										subTable[supplierName2, m_edgeCol] = m_sign2;

										// This reports a swing cut that lacks a quality its
										// neighbour has. Rows marked badWay are exempt.
										if (pguess[m_segp, pTableColumn.Name] == 1E30 && !badWay) 
										{
											PimsMessage errorMessage = new PimsMessage("IDS_E287", new string[]{subTable.TableName}, string.Empty, string.Empty, new string[]{m_segp, m_cutp, pTableColumn.Name});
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
					ct = -1;
					string m_cin = "";
					string m_vac = "";
					foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
					{
						string m_cutName = crudeCut.Name;
						int m_type = crudeCut.CutType;
						int m_poolNumber = crudeCut.PoolNumber;
						string m_segp = segregateCut(m_cutName, m_poolNumber);
						if (m_type == (int)pimsCrudeCutTypes.NAP || m_type == (int)pimsCrudeCutTypes.FVT || m_type == (int)pimsCrudeCutTypes.LVT)
						{
							ct ++;
							if (ct == 16)
								ct = 0;
							string m_inc = m_segp.Substring(0, 1) + m_keyTable.bangChar[ct] +
								(m_segp.Substring(2, m_segp.Length - 2));
							if (m_type == (int)pimsCrudeCutTypes.NAP)			//Marquee cut
							{
								m_cin = m_inc;
								string supplierName = nameConcat("NVAC", m_segp);
								string description = "Vac Driver for " + m_segp;
								subTable.AddRow(supplierName, description);
								// The NVAC row has -1 on the NAP include column and +1 on each
								// FVT/LVT include column.
								subTable[supplierName, m_cin] = -1;
								m_vac = supplierName;
							}
							else
							{
								string supplierName = nameConcat("E", m_segp, m_towerSide);
								string description = "Vac Driver for " + m_segp;
								subTable.AddRow(supplierName, description);
								subTable[supplierName, m_inc] = 1;
								// Each FVT/LVT cut has its own E row: +1 on its include column and
								// -999 on the NAP include column. m_towerSide is empty when there
								// is no vacuum tower.
								subTable[supplierName, m_cin] = -999;
								subTable[m_vac, m_inc] = 1;
							}
						}
					}  //end crude cut loop
				}  //end if/last lightend

				//  ELEVENTH LOOP TO ADD SWING CUT QUALITIES

				if (numEnd > 0) 
				{

					bool xnar = false;
					foreach (PimsTableRow tableRow in assayTable.Rows)
					{
						// Swing-cut end points are built only when the assay has a row with
						// Keys[16] and field "FVT".
						if (tableRow.SystemKey.Value == Keys[16] && tableRow.Field[1] == 
								"FVT") 
						{
							xnar = true;
							break;
						}
					}
					if (xnar) 
					{
						string m_supplierName = "PFVTRE1";
						string m_description = "Swing Cut End Points";
						subTable.AddRow(m_supplierName, m_description);
						m_supplierName = "PFVTRE2";
						m_description = "--------------------";
						subTable.AddRow(m_supplierName, m_description);
						bcutSwing = null;				//Cut above swing cut
						acutSwing = null;				//Cut below swing cut
						foreach (PimsCrudeCut crudeCut in unit.CrudeCuts)
						{
							string m_cutName = crudeCut.Name;
							int m_type = crudeCut.CutType;
							if (m_type == (int)pimsCrudeCutTypes.RUP || m_type == (int)pimsCrudeCutTypes.BUP) //cut is RUP or BUP'
							{
								int m_poolNumber = crudeCut.PoolNumber;
								string m_segp = segregateCut(m_cutName, m_poolNumber);
								string m_cutp = m_segp.Substring(0, (m_segp.Length - 1)) + m_keyTable.upChar[m_poolNumber - 1];
								string m_bttmp = m_segp.Substring(0, (m_segp.Length - 1)) + m_keyTable.dnChar[m_poolNumber - 1];
								int pos = unit.CrudeCuts.IndexOf(crudeCut);
								if (pos > 0 && pos < (unit.CrudeCuts.Count - 1)) 
								{
									//  Find cut above content of sR
									int m_crudeCol = findCutAbove(pos, unit);
									bcutSwing = (PimsCrudeCut)unit.CrudeCuts[m_crudeCol];
									m_poolNumber = bcutSwing.PoolNumber;
									string m_cutName2 = bcutSwing.Name;
									string m_soc = segregateCut(m_cutName2, m_poolNumber);

									//  Find cut below content of sL
									m_crudeCol = findCutBelow(pos, unit);
									acutSwing = (PimsCrudeCut)unit.CrudeCuts[m_crudeCol];
									m_poolNumber = acutSwing.PoolNumber;
									string m_cutName3 = acutSwing.Name;
									string m_sod = segregateCut(m_cutName3, m_poolNumber);

									string m_cqkl =  nameConcat("I", "FVT", crudeCut.Name);
									string m_cqsc = nameConcat("I", "FVT", m_cutName2);
									double m_endp = 0;
									double m_beginp = 0;
									// Only the first assay column in which both FVT rows are
									// nonblank is used. If there is none, both values stay 0.
									foreach (PimsTableColumn m_tag in assayTable.Columns)
									{
										if (assayTable[m_cqkl, m_tag.Name] != 1E30 && 
												assayTable[m_cqsc, m_tag.Name] != 1E30) 
										{
											m_endp = assayTable[m_cqkl, m_tag.Name];
											m_beginp = assayTable[m_cqsc, m_tag.Name];
											break;
										}
									}

									m_supplierName = nameConcat("P", m_soc, "NUM");
									m_description = "  " + m_soc + " End Point";
									subTable.AddRow(m_supplierName, m_description);
									// The cut above's end point moves linearly from its begin
									// point toward the end point as up-edge volume grows. The
									// numerator coefficient is end minus begin and the denominator
									// is the swing volume. For example, 350 and 300 give 50 on the
									// edge column.
									subTable[m_supplierName, m_cutp] = m_endp - m_beginp;
									subTable[m_supplierName, m_segp] = m_beginp;
									m_supplierName = nameConcat("P", m_soc, "DEN");
									subTable.AddRow(m_supplierName);
									subTable[m_supplierName, m_segp] = 1;

									m_supplierName = nameConcat("P", m_segp, "NUM");
									m_description = "  " + m_segp + " End Point";
									subTable.AddRow(m_supplierName, m_description);
									subTable[m_supplierName, m_bttmp] = -m_endp + m_beginp;
									subTable[m_supplierName, m_segp] = m_endp;
									m_supplierName = nameConcat("P", m_segp, "DEN");
									subTable.AddRow(m_supplierName);
									subTable[m_supplierName, m_segp] = 1;
								}
							}
						}
					}
				}

				//  Twelfth LOOP TO VALIDATE CURVE TAGS	
				bool xhasu = false;
				foreach (PimsTableRow tableRow in assayTable.Rows)
				{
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
						xhasu = true;
					}
					else
					{
						// Any other assay row is copied as it stands with its nonblank values.
						// UBAL rows are left out and a warning is raised.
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
				if (xhasu) 
				{
					PimsMessage errorMessage = new PimsMessage("IDS_W695", new string[]{subTable.TableName}, string.Empty, string.Empty, new string[]{assayTable.TableName});
					PimsSession.Singleton.PimsMessages.Add(errorMessage);
				}
				// Structure is finalized before the capacity scan, so all tower rows added above
				// are visible to it.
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

			// Runs once, after every unit has added its PGUESS rows and columns.
			UpdPGUESS();
		}
	}
}
