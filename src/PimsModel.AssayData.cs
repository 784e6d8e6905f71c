/*
 * Builds one assay table per crude unit from the model's raw assay data and attaches it to that
 * unit. First it cleans every assay table listed in ASSAYLIB: it shortens long column names when
 * extended tags are off, flags or zeroes tiny values, and moves balance rows between DBAL and the
 * VBAL or WBAL key depending on cut type. Then it normalises CRDBLEND. If CRDDISTL exists, it sets
 * up pool characters, merges NEWCUT into SWING, checks ASSAYLIB, and builds a lookup of crude
 * aliases from VPOOL, CRDALLOC and CRDTANKS. For each crude unit, a working table is then filled
 * from the unit's assay tables and enriched in a fixed order: CRDQUAL, SG conversions, CRDPCALC,
 * yield checks, property calculators and quality indexes, swing cuts, blends, the yield sum check,
 * index correlations and swing-cut gradients. The result is copied in a set row order into a new
 * ZASS table. Problems are reported through the session message list, and the gradient lists
 * vgSeen and vgList are shared by all units.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Security.AccessControl;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
   public partial class PimsModel : PimsGlobalObject
   {
      /// <summary>
      /// Runs once over the model's tables and changes them in place: the assay tables named in
      /// ASSAYLIB, CRDBLEND, SWING, ASSAYLIB itself, QGRAD and PGUESS. It also adds one ZASS table
      /// per crude unit to m_Tables. Nothing is returned; results are left in the tables, on the
      /// crude units and in the session messages. Both Settings and MainModel.Settings are
      /// consulted, and several steps run if either of them asks for it.
      /// </summary>
      public void ProcessAssayData()
      {
         // ASSAYLIB rows name assay tables and its columns are crude unit names. A value in a cell
         // ties that assay table to that unit, both here and in the unit loop further down.
         PimsTable ldAssayLib = ASSAYLIB;
         PimsTable ldCrdCuts = CRDCUTS;
         // Each ASSAYLIB row is handled on its own. A row whose name matches no table is silently
         // skipped here and is reported later, when the unit tables are built.
         foreach (PimsTableRow ldRow in ldAssayLib.Rows)
         {
            PimsTable table = GetTable(ldRow.Name);
            if (table != null)
            {
               if (!MainModel.Settings.ExtendedTags)
               {
                  Dictionary<string, PimsTableColumn> newCols = new Dictionary<string, PimsTableColumn>();
                  // newCols maps each truncated name to the first long column that produced it.
                  // Later long columns that truncate to the same name only raise the clash message
                  // and contribute no values.
                  foreach (PimsTableColumn ldCol in table.Columns)
                  {
                     // Names of three characters or fewer are left as they are. Example: a column
                     // ABCD is reported, becomes ABC and is marked for deletion, while a column AB
                     // is untouched.
                     if (ldCol.Name.Length > 3)
                     {
                        PimsMessage msg = new PimsMessage("IDS_W741_2", new string[0], "", "", ldCol.Name, table.TableName);
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        // Without extended tags, column names are truncated to three characters.
                        // When two long names truncate alike, the first keeps the values and the
                        // clash is reported.
                        string newColName = ldCol.Name.Substring(0, 3);
                        ldCol.MarkColForDelete = true;

                        // A clash is either a column already named with the short form or an
                        // earlier long column that truncated to it. Example: ABCD and ABCE both
                        // give ABC, so ABCE is reported and its values are dropped with it.
                        if (table.Columns[newColName] != null || newCols.ContainsKey(newColName))
                        {
                           PimsMessage msgShort = new PimsMessage("IDS_E688_3", new string[0], "", "", ldCol.Name, table.TableName);
                           PimsSession.Singleton.PimsMessages.Add(msgShort);
                        }

                        if (newCols.ContainsKey(newColName) == false)
                        {
                           newCols.Add(newColName, ldCol);
                        }
                     }
                  }

                  // Second phase: one short column is added per truncated name, and the winning
                  // long column's values are copied into it.
                  PimsTableColumn oldCol = null;
                  foreach (string newCol in newCols.Keys)
                  {
                     PimsTableColumn col = table.AddColumn(newCol);
                     newCols.TryGetValue(newCol, out oldCol);
                     // Only rows in the long column's sparse entries are visited, and UNDEFINED
                     // cells are not copied, so empty cells never overwrite the short column.
                     foreach (PimsTableRow row in oldCol.SparseRowEntries)
                     {
                        if (row[oldCol] != Constants.UNDEFINED)
                        {
                           row[col] = row[oldCol];
                        }
                     }
                  }
                  // The original long columns are dropped only after their values have been copied
                  // into the truncated columns.
                  table.ClearDeletedColumns();
               }

               // ds is this model's small-value threshold and dl is the main model's. Passing
               // either one is enough to trigger the warning.
               double ds = Settings.ADSMALL;
               double dl = MainModel.Settings.ADSMALL;
               foreach (PimsTableRow Assayrow in table.Rows)
               {
                  // Only cells held in the row's sparse entries are tested. Because the test is
                  // strict, a threshold of zero reports nothing, while a stored 0 is reported
                  // whenever a threshold is positive. Example: with ADSMALL 1e-6, a value of 5e-7
                  // is reported and, if replacement is on, set to 0.
                  foreach (PimsTableColumn col in Assayrow.SparseColumnEntries)
                  {
                     // A value is reported if its magnitude is below either model's ADSMALL, and
                     // it is zeroed if either model asks for replacement.
                     if (Math.Abs(Assayrow[col]) < ds || Math.Abs(Assayrow[col]) < dl)
                     {
                        PimsMessage msg = new PimsMessage("IDS_W914", new string[] { table.TableName }, Assayrow.Name, col.Name,
                           Assayrow.Name, col.Name, Assayrow[col].ToString("G4"), table.TableName);
                        PimsSession.Singleton.PimsMessages.Add(msg);

                        if (Settings.REPLACEADSMALL || MainModel.Settings.REPLACEADSMALL)
                        {
                           Assayrow[col] = 0;
                        }
                     }
                  }
               }

               // The columns filled in this ASSAYLIB row name the crude units that use the table.
               // Each such unit's cut list decides which balance rows are moved.
               foreach (PimsTableColumn col in ldRow.SparseColumnEntries)
               {
                  PimsCrudeUnit crudeUnit = Tags.CrudeUnits(col.Name);
                  if (crudeUnit != null)
                  {
                     // Every cut of every linked unit is checked, so a table shared by several
                     // units is converted once per unit. The existence checks keep a second pass
                     // from moving a row again.
                     foreach (PimsCrudeCut cut in crudeUnit.CrudeCuts)
                     {
                        // For non-type-9 cuts a DBAL row is moved to the basis balance row (VBAL
                        // or WBAL). For type 9 cuts the balance row is moved to DBAL. An existing
                        // target row blocks the move.
                        if (cut.CutType != 9)
                        {
                           // The source row is built with nameConcat from DBAL and the cut name.
                           // The target uses VBAL on a volume basis and WBAL on a weight basis.
                           string droplineRowName = nameConcat("DBAL", cut.Name);
                           PimsTableRow droplineRow = table.Rows[droplineRowName];
                           if (droplineRow != null)
                           {
                              string assayRowName = nameConcat("VBAL", cut.Name);
                              if (!Settings.VolumeBasis)
                              {
                                 assayRowName = nameConcat("WBAL", cut.Name);
                              }
                              PimsTableRow assayRow = table.Rows[assayRowName];
                              if (assayRow == null)
                              {
                                 // The new target row takes the source row's text and every
                                 // populated cell. The source is then marked, so ClearDeletedRows
                                 // removes it once all units of this table are done.
                                 assayRow = table.AddRow(assayRowName);
                                 assayRow.Text = droplineRow.Text;
                                 foreach (PimsTableColumn keycol in droplineRow.SparseColumnEntries)
                                 {
                                    assayRow[keycol] = droplineRow[keycol];
                                 }
                                 droplineRow.MarkRowForDelete = true;
                                 // The message names both the removed row and the row that
                                 // replaced it.
                                 PimsMessage msg = new PimsMessage("IDS_W922_2", new string[0], droplineRowName, "", droplineRowName, table.TableName, assayRowName);
                                 PimsSession.Singleton.PimsMessages.Add(msg);
                              }
                           }
                        }
                        else
                        {
                           string droplineRowName = nameConcat("DBAL", cut.Name);
                           // Type 9 cuts move the balance row only when no DBAL row exists yet, so
                           // an existing DBAL row is never replaced by this step.
                           if (table.Rows[droplineRowName] == null)
                           {
                              string assayRowName = nameConcat("VBAL", cut.Name);
                              if (!Settings.VolumeBasis)
                              {
                                 assayRowName = nameConcat("WBAL", cut.Name);
                              }
                              PimsTableRow assayRow = table.Rows[assayRowName];

                              if (assayRow != null)
                              {
                                 // Mirror of the branch above: the balance row's text and values
                                 // are copied into a new DBAL row, and the balance row is marked
                                 // for removal.
                                 PimsTableRow droplineRow = table.AddRow(droplineRowName);
                                 droplineRow.Text = assayRow.Text;
                                 foreach (PimsTableColumn keycol in assayRow.SparseColumnEntries)
                                 {
                                    droplineRow[keycol] = assayRow[keycol];
                                 }
                                 assayRow.MarkRowForDelete = true;
                                 PimsMessage msg = new PimsMessage("IDS_W922_1", new string[0], assayRowName, "", assayRowName, table.TableName, droplineRowName);
                                 PimsSession.Singleton.PimsMessages.Add(msg);
                              }
                           }
                        }
                     }
                  }
               }

               // Rows marked during the conversion are removed only now, so the loops above never
               // see a shrinking collection.
               table.ClearDeletedRows();
            }
         }

         // ckFlag is the key used for yield rows from here on. Keys[42] applies on a volume basis,
         // and the basis check further down swaps it for Keys[45].
         string ckFlag = Keys[42];
         // yieldOK stands for a volume-basis model and shRhoCrack for a weight-basis one. After
         // the basis check exactly one of them is true.
         bool yieldOK = true;
         bool shRhoCrack = false;
         // Handles to the tables read or written by the later steps. QGRAD is obtained through
         // CreateCustomTable, so the gradient step can add rows and columns to it.
         PimsTable ldCrdDistL = CRDDISTL;
         PimsTable ldCrdCutsL = CRDCUTS;
         PimsTable ldCrdAlloc = CRDALLOC;
         PimsTable ldCrdTanks = CRDTANKS;
         PimsTable ldCrdPools = CRDPOOLS;
         PimsTable ldCrdQual = CRDQUAL;
         PimsTable ldCrdBlend = CRDBLEND;
         PimsTable ldCrdPCalc = CRDPCALC;
         PimsTable ldSWING = SWING;
         PimsTable ldNEWCUT = NEWCUT;
         PimsTable ldVPOOL = VPOOL;
         PimsTable ldINDEX = INDEX;
         PimsTable ldPGUESS = PGUESS;
         PimsTable ldQGRAD = CreateCustomTable("QGRAD");

         if (HaveTable(ldCrdBlend.TableName))
         {
            // Normalisation works one column at a time over all CRDBLEND rows and counts only
            // defined cells. UNDEFINED cells stay undefined.
            foreach (PimsTableColumn col in ldCrdBlend.Columns)
            {
               double sum = 0;
               foreach (PimsTableRow row in ldCrdBlend.Rows)
               {
                  if (row[col] != Constants.UNDEFINED)
                  {
                     sum += row[col];
                  }
               }
               // Each blend column is normalised to fractions. Example: 2, 3 and 5 become 0.2, 0.3
               // and 0.5. A column summing to zero is left as entered.
               if (sum != 0)
               {
                  foreach (PimsTableRow row in ldCrdBlend.Rows)
                  {
                     if (row[col] != Constants.UNDEFINED)
                     {
                        row[col] = row[col] / sum;
                     }
                  }
               }
            }
         }

         // All processing below needs CRDDISTL. Without it only the assay cleanup and blend
         // normalisation above take effect.
         if (!HaveTable("CRDDISTL"))
         {
            return;
         }

         // Weight basis swaps the yield key and the blending flags. yieldOK and shRhoCrack choose
         // which SPG conversion the swing and blend steps apply.
         if (!Settings.VolumeBasis)
         {
            ckFlag = Keys[45];
            yieldOK = false;
            shRhoCrack = true;
         }

         // usePoolChar is a field, so the 36 characters built here remain on the model after this
         // method returns.
         usePoolChar = new char[36];
         string poolChar = Settings.Poolchar;
         char[] poolArry = poolChar.ToCharArray();
         // Each of the 36 pool characters defaults to the key table entry. It is overridden
         // position by position by the Poolchar setting, and setting characters past 36 are
         // ignored.
         for (int j = 0; j < 36; j++)
         {
            usePoolChar[j] = m_keyTable.poolChar[j];
            if (j < poolChar.Length)
            {
               usePoolChar[j] = poolArry[j];
            }
         }

         // Each defined NEWCUT cell is copied into SWING under the same row and column names. Rows
         // and columns are added to SWING as needed.
         if (HaveTable("NEWCUT"))
         {
            foreach (PimsTableColumn col in ldNEWCUT.Columns)
            {
               foreach (PimsTableRow row in ldNEWCUT.Rows)
               {
                  double d1 = row[col];
                  if (d1 != Constants.UNDEFINED)
                  {
                     // NEWCUT entries enter SWING negated, so they are processed in the second
                     // swing pass. A SWING cell already set is kept and the conflict is reported.
                     PimsTableColumn cutCol = ldSWING.AddColumn(col.Name);
                     PimsTableRow cutRow = ldSWING.AddRow(row.Name);
                     double d2 = cutRow[cutCol];
                     if (d2 == Constants.UNDEFINED)
                     {
                        // Example: a NEWCUT value of 0.3 becomes -0.3 in SWING. A negative value
                        // is later read in the second swing pass and moves material without
                        // reducing the source cut.
                        cutRow[cutCol] = -d1;
                     }
                     else
                     {
                        PimsMessage msg = new PimsMessage("IDS_E141", new string[] { ldNEWCUT.TableName, ldSWING.TableName }, "", "", row.Name, col.Name);
                        PimsSession.Singleton.PimsMessages.Add(msg);
                     }
                  }
               }
            }
         }

         if (!HaveTable("ASSAYLIB"))
         {
            // Without ASSAYLIB, a single ASSAYS row is created that applies to every CRDDISTL
            // unit.
            PimsTableRow assaysRow = ldAssayLib.AddRow("ASSAYS");
            // Every CRDDISTL column gets 1 in the new ASSAYS row. Any defined value ties a table
            // to a unit, so the unit loop then reads the table named ASSAYS for every unit.
            foreach (PimsTableColumn col in ldCrdDistL.Columns)
            {
               PimsTableColumn assaysCol = ldAssayLib.AddColumn(col.Name);
               assaysRow[assaysCol] = 1;
            }
         }
         else
         {
            bool usableAssays = true;
            // Assays are usable when ASSAYLIB has the same columns as CRDDISTL and each column has
            // at least one entry. An ASSAYLIB with rows but no columns is filled with 1 for every
            // unit.
            if (ldAssayLib.Columns.ColumnList.Count != ldCrdDistL.Columns.ColumnList.Count)
            {
               usableAssays = false;
               if (ldAssayLib.Columns.ColumnList.Count == 0)
               {
                  usableAssays = true;
                  foreach (PimsTableColumn col in ldCrdDistL.Columns)
                  {
                     PimsTableColumn assaysCol = ldAssayLib.AddColumn(col.Name);
                     foreach (PimsTableRow row in ldAssayLib.Rows)
                     {
                        ldAssayLib[row, assaysCol] = 1;
                     }
                  }
               }
            }
            else
            {
               // With equal counts, each ASSAYLIB column must also exist in CRDDISTL and carry at
               // least one defined value; any failure marks the whole library unusable.
               foreach (PimsTableColumn col in ldAssayLib.Columns)
               {
                  if (ldCrdDistL.Columns[col.Name] == null)
                  {
                     usableAssays = false;
                  }
                  else
                  {
                     int rowCount = 0;
                     foreach (PimsTableRow row in ldAssayLib.Rows)
                     {
                        if (row[col] != Constants.UNDEFINED)
                        {
                           rowCount++;
                        }
                     }
                     if (rowCount == 0)
                     {
                        usableAssays = false;
                     }
                  }
               }
            }

            // An unusable ASSAYLIB is reported, but the method carries on and builds unit tables
            // from whatever ASSAYLIB holds.
            if (!usableAssays)
            {
               PimsMessage msg = new PimsMessage("IDS_E029", new string[0], "", "");
               PimsSession.Singleton.PimsMessages.Add(msg);
            }
         }

         // assayHash maps a charge or alias name to the column name to read in an assay table when
         // the charge has no column of its own. It is filled from VPOOL first and then from
         // CRDALLOC, and it is read in the unit loop.
         Hashtable assayHash = new Hashtable();
         if (HaveTable(ldVPOOL.TableName))
         {
            foreach (PimsTableRow row in ldVPOOL.Rows)
            {
               // A VPOOL row becomes an alias when its text names a known material and it holds at
               // least one value. The row name then maps to the material name.
               if (m_Tags.MaterialHash.ContainsKey(row.Text) == true)
               {
                  bool found = false;
                  foreach (PimsTableColumn col in ldVPOOL.Columns)
                  {
                     if (row[col] != Constants.UNDEFINED)
                     {
                        found = true;
                     }
                  }
                  if (found)
                  {
                     assayHash.Add(row.Name, row.Text);
                     PimsMaterial mat = Tags.Materials(row.Text);
                     if (mat != null)
                     {
                        if (ldCrdDistL != null)
                        {
                           // An alternate crude tag needs a BUY row for the material plus EST rows
                           // for both the alias and the material.
                           PimsTableRow buyRow = GetTable("BUY").Rows[row.Text];
                           // The EST rows are looked up by nameConcat of EST with the alias name
                           // and with the material name.
                           PimsTableRow estRow = ldCrdDistL.Rows[nameConcat("EST", row.Name)];
                           PimsTableRow estRowV = ldCrdDistL.Rows[nameConcat("EST", row.Text)];
                           if (buyRow != null && estRow != null && estRowV != null)
                           {
                              Tags.AddAltCrdTag(row.Name, mat);
                           }
                        }
                     }
                  }
               }
            }
         }

         if (HaveTable(ldCrdAlloc.TableName))
         {
            // Only CRDALLOC columns that are crude unit tags are scanned. Each row with a value
            // there names a CRDTANKS row, whose populated columns are the crudes to alias.
            foreach (PimsTableColumn assayCol in ldCrdAlloc.Columns)
            {
               if (m_Tags.CrudeUnitTagHash.ContainsKey(assayCol.Name) == true)
               {
                  foreach (PimsTableRow row in ldCrdAlloc.Rows)
                  {
                     if (row[assayCol] != Constants.UNDEFINED)
                     {
                        PimsTableRow tankRow = ldCrdTanks.Rows[row.Name];
                        if (tankRow != null)
                        {
                           foreach (PimsTableColumn tankCol in ldCrdTanks.Columns)
                           {
                              if (tankRow[tankCol] != Constants.UNDEFINED)
                              {
                                 string strippedTagName = tankCol.Name;
                                 string stagedTagName;
                                 // With extended tags, the staged name is the crude name followed
                                 // by the unit name. Otherwise bldCrudeAliases builds it from the
                                 // crude name and a single character of the unit name.
                                 if (Settings.ExtendedTags)
                                 {
                                    stagedTagName = strippedTagName + assayCol.Name;
                                 }
                                 else
                                 {
                                    // With short tags, the unit letter is the third character of
                                    // the unit column name, so that name must be at least three
                                    // characters long.
                                    stagedTagName = bldCrudeAliases(strippedTagName, assayCol.Name.Substring(2, 1));
                                 }

                                 // The first alias mapping wins. Later tanks that produce the same
                                 // staged name are ignored.
                                 if (assayHash.Contains(stagedTagName) == false)
                                 {
                                    assayHash.Add(stagedTagName, strippedTagName);
                                 }

                              }
                           }
                        }
                     }
                  }
               }
            }
         }

         // skipFlag is the yield key of the opposite basis, the reverse of ckFlag, so rows keyed
         // for the other basis are left out of the unit tables.
         string skipFlag = Keys[45];
         if (!Settings.VolumeBasis)
         {
            skipFlag = Keys[42];
         }

         // vgSeen and vgList are created once, outside the unit loop, so qualities registered
         // while processing one unit carry over to every later unit.
         ArrayList vgSeen = new ArrayList();
         ArrayList vgList = new ArrayList();
         // Each crude unit gets its own working table named ASSAYS. It is filled step by step and
         // finally copied into a new table named ZASS plus the unit name.
         foreach (PimsCrudeUnit crudeUnit in m_Tags.CrudeUnitTagList)
         {
            string crudeUnitName = crudeUnit.Name;
            PimsTable ldZAssay = PimsTableFactory.CreatePimsTable(this, "ASSAYS", null);
            string outAssayName = "ZASS" + crudeUnitName;
            // hasOverwrittenValue records whether any cell for this unit was replaced by a
            // different value, so IDS_W002 is issued at most once per unit.
            bool hasOverwrittenValue = false;
            foreach (PimsCrudeUnitTagValue rv in crudeUnit.CrudeCharges)
            {
               // Each crude charge of the unit becomes a working column, so values are kept per
               // crude and per cut row.
               string crudeCharge = rv.TagName;
               // The unit's charges and every blend component they reference become columns, so
               // blends can be computed in this table.
               PimsTableColumn col = ldZAssay.AddColumn(crudeCharge);
               // Blend components are only added as columns here. Their values are read from the
               // assay tables like any charge, and the blended results are computed near the end
               // of the unit loop.
               if (HaveTable(ldCrdBlend.TableName))
               {
                  PimsTableColumn pc = ldCrdBlend.Columns[crudeCharge];
                  if (pc != null)
                  {
                     foreach (PimsTableRow brow in ldCrdBlend.Rows)
                     {
                        if (brow[pc] != Constants.UNDEFINED)
                        {
                           col = ldZAssay.AddColumn(brow.Name);
                        }
                     }
                  }
               }
            }

            foreach (PimsCrudeCut cut in crudeUnit.CrudeCuts)
            {
               // One yield row per cut using the basis key, with type 9 cuts taking the DBAL key
               // instead, so every cut has a yield row even without assay data.
               string outRowName = nameConcat(ckFlag, cut.Name);
               // Example: for a cut of type 9 the row name comes from DBAL and the cut name. Every
               // other cut uses ckFlag and the cut name.
               if (cut.CutType == 9)
               {
                  outRowName = nameConcat("DBAL", cut.Name);
               }
               ldZAssay.AddRow(outRowName);
            }

            List<string> fieldList = new List<string>();
            // fieldList gathers the union of column names across every assay table tied to this
            // unit. It decides later whether a charge missing from one table is reported.
            foreach (PimsTableRow crdAssayRow in ldAssayLib.Rows)
            {
               if (crdAssayRow[crudeUnitName] != Constants.UNDEFINED)
               {
                  PimsTable crdAssayTable = GetTable(crdAssayRow.Name);
                  if (crdAssayTable != null)
                  {
                     foreach (PimsTableColumn fieldCol in crdAssayTable.Columns)
                     {
                        if (!fieldList.Contains(fieldCol.Name))
                        {
                           fieldList.Add(fieldCol.Name);
                        }
                     }
                  }
               }
            }
            // Second pass over the same ASSAYLIB rows, this time copying values. A row tied to the
            // unit that names no table raises IDS_E750.
            foreach (PimsTableRow crdAssayRow in ldAssayLib.Rows)
            {
               if (crdAssayRow[crudeUnitName] != Constants.UNDEFINED)
               {
                  PimsTable crdAssayTable = GetTable(crdAssayRow.Name);
                  if (crdAssayTable == null)
                  {
                     PimsMessage msg = new PimsMessage("IDS_E750", new string[] { ldAssayLib.TableName }, crdAssayRow.Name, "", crdAssayRow.Name);
                     PimsSession.Singleton.PimsMessages.Add(msg);
                  }
                  else
                  {
                     foreach (PimsTableColumn outCol in ldZAssay.Columns)
                     {
                        // Each working column first looks for a column with the same name in the
                        // assay table; the alias lookup is the fallback.
                        PimsTableColumn cdcol = crdAssayTable.Columns[outCol.Name];
                        // When the charge has no column of its own, its alias in assayHash
                        // supplies the column to read.
                        if (cdcol == null && assayHash[outCol.Name] != null)
                        {
                           string v = assayHash[outCol.Name].ToString();
                           cdcol = crdAssayTable.Columns[v];
                        }
                        if (cdcol != null)
                        {
                           // Every row of the assay table is considered for each working column.
                           // The row-name rules below are therefore applied once per column.
                           foreach (PimsTableRow assayentry in crdAssayTable.Rows)
                           {
                              string outAssayRowName = assayentry.Name;
                              bool includeIt = false;

                              // The row's system key decides how the output row name is built and
                              // which field, if any, carries a unit marker.
                              if (assayentry.SystemKey.Value == Keys[(short)DISTTYPE.VALUE] ||
                                 assayentry.SystemKey.Value == Keys[(short)DISTTYPE.PROP] ||
                                 assayentry.SystemKey.Value == Keys[(short)DISTTYPE.YLD_VOL] ||
                                 assayentry.SystemKey.Value == Keys[(short)DISTTYPE.QUALITY] ||
                                 assayentry.SystemKey.Value == Keys[(short)DISTTYPE.KINPROP] ||
                                 assayentry.SystemKey.Value == Keys[(short)DISTTYPE.MEAN]
                                 )
                              {
                                 // The name is rebuilt from the first two fields and drops the
                                 // unit field, so entries for this unit from different assay
                                 // tables land in one row.
                                 outAssayRowName = nameConcat(assayentry.Field[0], assayentry.Field[1]);
                                 // A filled Field[2] that differs from the last character of the
                                 // crude unit name marks the entry as belonging to another unit.
                                 // includeIt set to true excludes the row.
                                 if (assayentry.Field[2] != null &&
                                    assayentry.Field[2] != crudeUnitName.Substring(crudeUnitName.Length - 1, 1))
                                 {
                                    includeIt = true;
                                 }
                              }
                              else if (assayentry.SystemKey.Value == Keys[(short)DISTTYPE.FRACTIONBASIS])
                              {
                                 // Fraction-basis entries keep three fields in the name and carry
                                 // the unit marker in Field[3].
                                 outAssayRowName = nameConcat(assayentry.Field[0], assayentry.Field[1], assayentry.Field[2]);
                                 if (assayentry.Field[3] != null &&
                                    assayentry.Field[3] != crudeUnitName.Substring(crudeUnitName.Length - 1, 1))
                                 {
                                    includeIt = true;
                                 }
                              }
                              else if (assayentry.SystemKey.Value == Keys[(short)DISTTYPE.YIELD_POOL])
                              {
                                 // Yield-pool entries keep the pattern from Field[1] in the row
                                 // name. Example: pattern A.C matches unit ABC, while AXC does not
                                 // because X differs from B.
                                 outAssayRowName = nameConcat(assayentry.Field[0], assayentry.Field[1]);
                                 string uName = assayentry.Field[1];
                                 int uLen = uName.Length;
                                 if (crudeUnitName.Length < uLen)
                                 {
                                    uLen = crudeUnitName.Length;
                                 }
                                 for (int i = 0; i < uLen; i++)
                                 {
                                    // Compares the unit name position by position. A "." matches
                                    // any character. The comparison covers only the shorter of the
                                    // two names.
                                    if (uName.Substring(i, 1) != "." && uName.Substring(i, 1) != crudeUnitName.Substring(i, 1))
                                    {
                                       includeIt = true;
                                       break;
                                    }
                                 }
                              }

                              // A row is copied only if it was not excluded, does not carry the
                              // skip key for the current basis, and has a non-empty first field.
                              if (includeIt == false &&
                                 assayentry.Field[0] != skipFlag &&
                                 assayentry.Field[0] != String.Empty)
                              {
                                 // Text is copied only when the new row has none, so the first
                                 // assay table that supplies a row also names it.
                                 PimsTableRow ner = ldZAssay.AddRow(outAssayRowName);
                                 if (ner.Text == String.Empty)
                                 {
                                    ner.Text = assayentry.Text;
                                 }
                                 double val = assayentry[cdcol.Name];
                                 double old = ner[outCol.Name];
                                 // A later assay table that writes a different value into a cell
                                 // already filled wins. hasOverwrittenValue makes that overlap be reported
                                 // once per unit.
                                 if (val != Constants.UNDEFINED && val != old)
                                 {
                                    if (old != Constants.UNDEFINED)
                                    {
                                       hasOverwrittenValue = true;
                                    }
                                    ner[outCol.Name] = val;
                                 }
                              }
                           }
                        }
                        else
                        {
                           // Charges that are neither in any assay table for this unit nor blend
                           // results are reported as having no assay data.
                           if (!fieldList.Contains(outCol.Name) && ldCrdBlend.Columns[outCol.Name] == null)
                           {
                              PimsMessage msg = new PimsMessage("IDS_W003", new string[] { ldCrdDistL.TableName }, "", "", outCol.Name, crudeUnitName);
                              PimsSession.Singleton.PimsMessages.Add(msg);
                           }
                        }
                     }
                  }
               }
            }
            fieldList.Clear();

            if (hasOverwrittenValue == true)
            {
               PimsMessage msg = new PimsMessage("IDS_W002", new string[0], "", "", outAssayName);
               PimsSession.Singleton.PimsMessages.Add(msg);
            }

            // CRDQUAL columns are qualities and its rows are cuts. For each filled cell whose cut
            // belongs to this unit, an index row named from I, the quality and the cut is added.
            if (HaveTable(ldCrdQual.TableName))
            {
               foreach (PimsTableColumn col in ldCrdQual.Columns)
               {
                  foreach (PimsTableRow keyrow in col.SparseRowEntries)
                  {
                     PimsCrudeCut cut = new PimsCrudeCut(keyrow.Name);
                     if (crudeUnit.CrudeCuts.Contains(cut))
                     {
                        string rowName = nameConcat("I", col.Name, keyrow.Name);
                        ldZAssay.AddRow(rowName);
                     }
                  }
               }

               // Only index rows are examined. Field[1] selects the CRDQUAL column and Field[2]
               // the CRDQUAL row.
               foreach (PimsTableRow row in ldZAssay.Rows)
               {
                  if (row.Field[0] != "I")
                  {
                     continue;
                  }

                  string keyQuality = row.Field[1];
                  string keyMat = row.Field[2];
                  PimsTableColumn crdCol = ldCrdQual.Columns[keyQuality];
                  if (crdCol != null)
                  {
                     PimsTableRow crdRow = ldCrdQual.Rows[keyMat];
                     if (crdRow != null)
                     {
                        double val = crdRow[crdCol];
                        if (val != Constants.UNDEFINED)
                        {
                           foreach (PimsTableColumn ycol in ldZAssay.Columns)
                           {
                              // Crude qualities from CRDQUAL fill only empty cells, and every fill
                              // is reported per column.
                              if (row[ycol] == Constants.UNDEFINED)
                              {
                                 // Example: a CRDQUAL value of 12 fills every crude column of that
                                 // row that is still empty, with one IDS_W071_2 per filled column.
                                 // The same value is used for every crude.
                                 row[ycol] = val;
                                 PimsMessage msg = new PimsMessage("IDS_W071_2", new string[0], "", "", keyQuality, keyMat, ycol.Name, outAssayName);
                                 PimsSession.Singleton.PimsMessages.Add(msg);
                              }
                           }
                        }
                     }
                  }
               }
            }

            // First SG conversion. It needs an I-SPG row plus an existing I-SPV or I-API row for
            // the same cut. These target rows are filled here but never created.
            foreach (PimsTableRow zrow in ldZAssay.Rows)
            {
               if (zrow.Field[0] != "I")
               {
                  continue;
               }
               if (zrow.Field[1] != "SPG")
               {
                  continue;
               }
               string zvp = zrow.Field[2];

               string subRowName = nameConcat("I", "SPV", zvp);
               PimsTableRow spvRow = ldZAssay.Rows[subRowName];

               subRowName = nameConcat("I", "API", zvp);
               PimsTableRow apiRow = ldZAssay.Rows[subRowName];

               if (spvRow == null && apiRow == null)
               {
                  continue;
               }

               foreach (PimsTableColumn ycol in ldZAssay.Columns)
               {
                  double sgval = zrow[ycol];
                  // Empty and zero gravities are skipped column by column, so other columns of the
                  // same row are still converted.
                  if (sgval == Constants.UNDEFINED || sgval == 0)
                  {
                     continue;
                  }
                  if (spvRow != null && spvRow[ycol] == Constants.UNDEFINED)
                  {
                     // Fills specific volume as 1/SG and API gravity as 141.5/SG − 131.5, only
                     // where empty. Example: SG 0.85 gives SPV 1.1765 and API 34.97. Zero SG is
                     // skipped to avoid division by zero.
                     spvRow[ycol] = 1 / sgval;
                  }
                  if (apiRow != null && apiRow[ycol] == Constants.UNDEFINED)
                  {
                     apiRow[ycol] = 141.5 / sgval - 131.5;
                  }
               }
            }

            // CRDPCALC columns are properties. Each row pairs a target cut in Field[0] with a
            // source cut in Field[1] and holds a factor for each property.
            if (HaveTable(ldCrdPCalc.TableName))
            {
               foreach (PimsTableRow zrow in ldZAssay.Rows)
               {
                  if (zrow.Field[0] != "I")
                  {
                     continue;
                  }
                  string keyProp = zrow.Field[1];
                  string keyVP = zrow.Field[2];
                  PimsTableColumn crdCol = ldCrdPCalc.Columns[keyProp];
                  if (crdCol != null)
                  {
                     foreach (PimsTableRow row in ldCrdPCalc.Rows)
                     {
                        double val = row[crdCol];
                        if (val != Constants.UNDEFINED)
                        {
                           string inIdxProp = row.Field[0];
                           string cumIdxProp = row.Field[1];
                           if (inIdxProp == keyVP)
                           {
                              // Example: a factor of 0.98 and a source-cut value of 5 give 4.9 in
                              // an empty target cell. A missing source row leaves the target
                              // untouched without a message.
                              string subRowName = nameConcat("I", keyProp, cumIdxProp);
                              PimsTableRow subRow = ldZAssay.Rows[subRowName];
                              if (subRow != null)
                              {
                                 foreach (PimsTableColumn ycol in ldZAssay.Columns)
                                 {
                                    double yEntry = subRow[ycol];
                                    double oEntry = zrow[ycol];
                                    if (yEntry != Constants.UNDEFINED && oEntry == Constants.UNDEFINED)
                                    {
                                       // Derived index is the index of the cumulative property
                                       // times the PCALC factor. Only empty cells are filled.
                                       zrow[ycol] = yEntry * val;
                                       PimsMessage msg = new PimsMessage("IDS_W071_1", new string[0], "", "", keyProp, keyVP, ycol.Name, outAssayName);
                                       PimsSession.Singleton.PimsMessages.Add(msg);
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }


            // Repeats the SG conversion because the PCALC step may have filled SPG cells that were
            // empty on the first pass. Only empty cells are written, so the repeat cannot
            // overwrite.
            foreach (PimsTableRow zrow in ldZAssay.Rows)
            {
               if (zrow.Field[0] != "I")
               {
                  continue;
               }
               if (zrow.Field[1] != "SPG")
               {
                  continue;
               }
               string zvp = zrow.Field[2];

               string subRowName = nameConcat("I", "SPV", zvp);
               PimsTableRow spvRow = ldZAssay.Rows[subRowName];

               subRowName = nameConcat("I", "API", zvp);
               PimsTableRow apiRow = ldZAssay.Rows[subRowName];

               if (spvRow == null && apiRow == null)
               {
                  continue;
               }

               foreach (PimsTableColumn ycol in ldZAssay.Columns)
               {
                  double sgval = zrow[ycol];
                  if (sgval == Constants.UNDEFINED || sgval == 0)
                  {
                     continue;
                  }
                  if (spvRow != null && spvRow[ycol] == Constants.UNDEFINED)
                  {
                     spvRow[ycol] = 1 / sgval;
                  }
                  if (apiRow != null && apiRow[ycol] == Constants.UNDEFINED)
                  {
                     apiRow[ycol] = 141.5 / sgval - 131.5;
                  }
               }
            }


            // gtzError and iblendError record, across all rows and columns, whether a negative
            // yield or a negative MASSIN value was seen, so each warning is issued at most once
            // per unit.
            bool gtzError = false;
            bool iblendError = false;
            foreach (PimsTableRow outrow in ldZAssay.Rows)
            {
               // Only yield rows keyed by ckFlag and MASSIN rows are checked. Index rows and rows
               // with other keys pass through unchanged.
               if (outrow.SystemKey.Value == ckFlag || outrow.SystemKey.Value == Keys[(short)DISTTYPE.MASSIN])
               {
                  string secondField = outrow.Field[1];
                  foreach (PimsTableColumn outcol in ldZAssay.Columns)
                  {
                     double d = outrow[outcol];
                     if (d == Constants.UNDEFINED)
                     {
                        // Empty yield cells become zero so later sums and blends see numbers.
                        // Negative yields are flipped to positive and reported, except LOS rows.
                        // Negative MASSIN values are only reported and keep their sign.
                        outrow[outcol] = 0;
                     }
                     else
                     {
                        // Example: a yield of -0.02 becomes 0.02 and raises IDS_W117, while the
                        // same value on a LOS row stays negative with no message.
                        if (d < 0 && secondField != "LOS")
                        {
                           if (outrow.SystemKey.Value == Keys[(short)DISTTYPE.MASSIN])
                           {
                              iblendError = true;
                           }
                           else
                           {
                              gtzError = true;
                              outrow[outcol] = -d;
                           }
                        }
                     }
                  }
               }
            }

            if (gtzError)
            {
               PimsMessage msg = new PimsMessage("IDS_W117", new string[0], "", "", outAssayName);
               PimsSession.Singleton.PimsMessages.Add(msg);
            }

            if (iblendError)
            {
               PimsMessage msg = new PimsMessage("IDS_W676", new string[0], "", "", outAssayName);
               PimsSession.Singleton.PimsMessages.Add(msg);
            }

            // Derived index rows are built when INDEX exists or property calculators are defined.
            // Calculators run first, then quality indexes for qualities that have no calculator.
            if (HaveTable(ldINDEX.TableName) || (m_Tags.PropCalcTagList.Count > 0))
            {
               double value;
               double valOut1, valOut2;
               double valOut = 0.0;
               string qualityName;
               string outCompName;
               string outRowExtraName;
               PimsTableRow keyRow, outRow;
               ArrayList c = new ArrayList();
               foreach (PimsPropertyCalculator ppcalc in m_Tags.PropCalcTagList)
               {
                  outCompName = ppcalc.Name;
                  // mlFound is set when some non-index correlation lists this calculator's name
                  // among its outputs, which skips the calculator.
                  bool mlFound = false;
                  // A property calculator whose name is also an output of a non-index correlation
                  // is skipped, because that output is produced elsewhere.
                  foreach (PimsABMLCorrelation cl in Tags.ABMLCorrTagList)
                  {
                     if (cl.IsIndexCorrelation == false)
                     {
                        for (int i = 0; i < cl.nOutProps; i++)
                        {
                           if (cl.OutProps[i] == outCompName)
                           {
                              mlFound = true;
                              break;
                           }
                        }
                        if (mlFound == true)
                        {
                           break;
                        }
                     }
                  }
                  if (mlFound == false)
                  {
                     // rowList gathers every row whose quality is any of the calculator's
                     // arguments. Each entry supplies the cut, in Field[2], whose output row is
                     // computed.
                     ArrayList rowList = new ArrayList();
                     for (int i = 0; i < ppcalc.NArgs; i++)
                     {
                        qualityName = ppcalc.StrArgs[i];
                        foreach (PimsTableRow rz in ldZAssay.Rows)
                        {
                           if ((string)rz.Quality == qualityName)
                           {
                              rowList.Add(rz.Name);
                           }
                        }
                     }
                     keyRow = null;
                     PimsMessage msg;
                     foreach (string rname in rowList)
                     {
                        keyRow = ldZAssay.Rows[rname];
                        // The output row is named from I, the calculator name and the cut. It is
                        // created if missing, and its text is set only when empty.
                        outRowExtraName = nameConcat("I", outCompName, keyRow.Field[2]);
                        outRow = ldZAssay.AddRow(outRowExtraName);
                        if (outRow.Text == String.Empty)
                        {
                           outRow.Text = "Index for Quality " + outCompName;
                        }
                        // msg is reset once per output row and holds the last warning issued, so
                        // identical warnings are not repeated across the row's columns and
                        // arguments.
                        msg = null;
                        foreach (PimsTableColumn outCol in ldZAssay.Columns)
                        {
                           valOut1 = keyRow[outCol];
                           valOut2 = outRow[outCol];
                           c.Clear();
                           // A column is computed only when the key row has a value there.
                           // Arguments are then collected in declared order from the rows named
                           // from I, the argument and the cut.
                           if (valOut1 != Constants.UNDEFINED)
                           {
                              for (int j = 0; j < ppcalc.NArgs; j++)
                              {
                                 outRowExtraName = nameConcat("I", ppcalc.StrArgs[j], keyRow.Field[2]);
                                 PimsTableRow ldRow = ldZAssay.Rows[outRowExtraName];
                                 if (ldRow != null)
                                 {
                                    double value2 = ldRow[outCol];
                                    if (value2 != Constants.UNDEFINED)
                                    {
                                       c.Add(ldRow[outCol]);

                                       // A value below StartRanges or above EndRanges is still
                                       // passed to the calculation and is only reported. An
                                       // UNDEFINED bound is not checked.
                                       if ((ppcalc.StartRanges[j] != Constants.UNDEFINED && value2 < ppcalc.StartRanges[j]) ||
                                           (ppcalc.EndRanges[j] != Constants.UNDEFINED && value2 > ppcalc.EndRanges[j]))
                                       {
                                          PimsMessage zmsg = new PimsMessage("IDS_W195", new string[0], ldRow.Name, outCol.Name,
                                             ppcalc.StrArgs[j], value2.ToString("F4"), ldZAssay.TableName);
                                          // Repeated identical warnings from one column scan are
                                          // suppressed by comparing against the last message
                                          // issued.
                                          if (msg == null || zmsg.ToString() != msg.ToString())
                                          {
                                             PimsSession.Singleton.PimsMessages.Add(zmsg);
                                             msg = zmsg;
                                          }
                                       }
                                    }
                                 }
                                 else
                                 {
                                    // A missing argument row is reported, and because c then falls
                                    // short of NArgs, the cell is not computed.
                                    PimsMessage zmsg = new PimsMessage("IDS_W196", new string[] { "ASSAYS", "" }, "", "", outRow.Name, outRowExtraName);
                                    if (msg == null || zmsg.ToString() != msg.ToString())
                                    {
                                       PimsSession.Singleton.PimsMessages.Add(zmsg);
                                       msg = zmsg;
                                    }
                                 }
                              }
                              // The expression runs only when every argument was found. Any
                              // missing input leaves the cell as it was.
                              if (c.Count == ppcalc.NArgs)
                              {
                                 value = GetPropCalcResult(ppcalc.Name, ppcalc.PropertyExpression, c);
                                 if (valOut2 != Constants.UNDEFINED)
                                 {
                                    // Existing values are kept and only reported when they differ
                                    // by more than 0.1% relative, with a 1 added to the scale so
                                    // near-zero values compare absolutely. Example: 100.2 against
                                    // computed 100 gives 0.2/101.2 = 0.00198, which is reported.
                                    if (Math.Abs(valOut2 - value) / (1.0 + Math.Max(Math.Abs(value), Math.Abs(valOut2))) > 0.001)
                                    {
                                       PimsMessage zmsg = new PimsMessage("IDS_W617", new string[] { "ASSAY" }, "", "",
                                          ppcalc.Name, outRow.Name, outCol.Name, outAssayName);
                                       PimsSession.Singleton.PimsMessages.Add(zmsg);
                                    }
                                 }
                                 else
                                 {
                                    // An empty output cell receives the computed value directly.
                                    // Unlike the quality-index branch, this write uses the table
                                    // indexer with row and column.
                                    ldZAssay[outRow, outCol] = value;
                                 }
                              }
                           }
                        }
                     }
                  }
               }

               // Each quality index turns the value of its quality on a cut into an index by
               // interpolation and writes the row named from I, the index name and the cut.
               foreach (PimsQualityIndex qualIndex in m_Tags.QualityIndexList)
               {
                  qualityName = qualIndex.QualityName;
                  outCompName = qualIndex.Name;
                  // Qualities that already have a property calculator are handled by the loop
                  // above and skipped here.
                  if (Tags.PropCalcTagHash.ContainsKey(qualIndex.Name) == false)
                  {
                     outRow = null;
                     ArrayList keyrows = new ArrayList();
                     foreach (PimsTableRow krow in ldZAssay.Rows)
                     {
                        if ((string)krow.Quality == qualityName)
                        {
                           keyrows.Add(krow.Name);
                        }
                     }
                     keyRow = null;
                     foreach (string krow in keyrows)
                     {
                        keyRow = ldZAssay.Rows[krow];
                        outRowExtraName = nameConcat("I", outCompName, keyRow.Field[2]);
                        // As in the calculator loop, the output row is created if missing and its
                        // text is set only when it has none.
                        outRow = ldZAssay.AddRow(outRowExtraName);
                        if (outRow.Text == String.Empty)
                        {
                           outRow.Text = "Index for Quality " + qualityName;
                        }
                        foreach (PimsTableColumn outCol in ldZAssay.Columns)
                        {
                           valOut1 = keyRow[outCol];
                           valOut2 = outRow[outCol];
                           if (valOut1 != Constants.UNDEFINED)
                           {
                              // Only a successful interpolation writes or checks a value. Other
                              // results leave the cell untouched without a message.
                              InterpolationResult intResult = qualIndex.InterpolateIndex(valOut1, out valOut, out value);
                              if (intResult == InterpolationResult.RT_OK)
                              {
                                 if (valOut2 != Constants.UNDEFINED)
                                 {
                                    if (Math.Abs(valOut2 - valOut) / (1.0 + Math.Max(Math.Abs(valOut), Math.Abs(valOut2))) > 0.001)
                                    {
                                       PimsMessage msg = new PimsMessage("IDS_W617", new string[] { "ASSAY" }, "", "",
                                          outCompName, outRow.Name, outCol.Name, outAssayName);
                                       PimsSession.Singleton.PimsMessages.Add(msg);
                                    }
                                 }
                                 else
                                 {
                                    outRow[outCol] = valOut;
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }


            if (HaveTable("SWING"))
            {
               string colOut = "";
               string colKey = "";
               string qualNameX = "";
               string rowOut = "";
               string shOutV = "";
               string shOutD = "";
               string shKeyV = "";
               string shKeyD = "";
               bool wtQualX = false;
               double cCrack = Constants.UNDEFINED;
               // SWING columns are crude units, and only this unit's column is read. Each SWING
               // row names the swing cut in Field[0] and the receiving cut in Field[1], and holds
               // the fraction.
               PimsTableColumn coutcol = ldSWING.Columns[crudeUnitName];
               if (coutcol != null)
               {
                  // Collects the quality rows that each positive swing will need on the target
                  // cut, without duplicates, and adds them before the snapshot so the swing loop
                  // finds them.
                  ArrayList extraRowNames = new ArrayList();
                  foreach (PimsTableRow crow in ldSWING.Rows)
                  {
                     cCrack = crow[coutcol];
                     if (cCrack != Constants.UNDEFINED &&
                        cCrack > 0.0)
                     {
                        colOut = crow.Field[0];
                        colKey = crow.Field[1];
                        // For each quality present on the cut in Field[1], a row for the same
                        // quality on the cut in Field[0] is queued if absent.
                        foreach (PimsTableRow prow in ldZAssay.Rows)
                        {
                           if (prow.Field[0] == "I" && prow.Field[2] == colKey)
                           {
                              string modOutRowName = nameConcat("I", prow.Field[1], colOut);
                              if (ldZAssay.Rows[modOutRowName] == null && extraRowNames.Contains(modOutRowName) == false)
                              {
                                 extraRowNames.Add(modOutRowName);
                              }
                           }
                        }
                     }
                  }

                  foreach (string rowExtraName in extraRowNames)
                  {
                     ldZAssay.AddRow(rowExtraName);
                  }
                  // Snapshot taken after the placeholder quality rows are added and before any
                  // swing arithmetic. It is used for row names and original yields.
                  PimsTable ldTempass = ldZAssay.ReplicateTable("TEMPASS");

                  // Two passes over SWING. Pass 1 handles positive fractions and pass 2 handles
                  // negative ones, which include those made from NEWCUT. Because of this order,
                  // cuts fed by positive swings are complete before negative swings read them.
                  for (int delay = 1; delay <= 2; delay++)
                  {
                     foreach (PimsTableRow crow in ldSWING.Rows)
                     {
                        cCrack = crow[coutcol];
                        // Empty and zero fractions are skipped in both passes.
                        if (cCrack == Constants.UNDEFINED ||
                           cCrack == 0.0)
                        {
                           continue;
                        }

                        if (cCrack < 0.0 && delay == 1)
                        {
                           continue;
                        }

                        if (cCrack > 0.0 && delay == 2)
                        {
                           continue;
                        }

                        colOut = crow.Field[0];
                        colKey = crow.Field[1];
                        // shOutD and shOutV name the yield and SPG rows of the swing cut; shKeyD
                        // and shKeyV name those of the receiving cut.
                        shOutD = nameConcat(ckFlag, colOut);
                        shOutV = nameConcat("I", "SPG", colOut);
                        shKeyD = nameConcat(ckFlag, colKey);
                        shKeyV = nameConcat("I", "SPG", colKey);
                        // A swing cut without a yield row raises IDS_W180 and is skipped. One
                        // without an SPG row raises IDS_W181 and is skipped as well.
                        PimsTableRow oDrow = ldZAssay.Rows[shOutD];
                        if (oDrow == null)
                        {
                           PimsMessage msg = new PimsMessage("IDS_W180", new string[0], "", "", colOut, ldZAssay.TableName);
                           PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                        else
                        {
                           PimsTableRow oVrow = ldZAssay.Rows[shOutV];
                           if (oVrow == null)
                           {
                              PimsMessage msg = new PimsMessage("IDS_W181", new string[0], "", "", colOut, ldZAssay.TableName);
                              PimsSession.Singleton.PimsMessages.Add(msg);
                           }
                           else
                           {
                              // The receiving cut's yield and SPG rows are created if absent.
                              // Their text is set only when they have none.
                              PimsTableRow pvwref = ldZAssay.AddRow(shKeyD);
                              if (pvwref.Text == String.Empty)
                              {
                                 pvwref.Text = "Yield of " + colKey;
                              }
                              PimsTableRow pvwref2 = ldZAssay.AddRow(shKeyV);
                              if (pvwref2.Text == String.Empty)
                              {
                                 pvwref2.Text = "SPG of " + colKey;
                              }
                              foreach (PimsTableColumn kcol in ldZAssay.Columns)
                              {
                                 // Each crude column is handled on its own. Columns where the
                                 // swing cut has no yield or a zero yield are left alone.
                                 double od = oDrow[kcol];
                                 if (od != Constants.UNDEFINED && od != 0)
                                 {
                                    // kd is the receiving cut's yield before this swing adds to
                                    // it, with an empty value counted as zero. It also weights the
                                    // receiving cut's existing qualities below.
                                    double kd = pvwref[kcol];
                                    if (kd == Constants.UNDEFINED)
                                    {
                                       kd = 0;
                                    }

                                    // The swing yield moved into the key cut is the source yield
                                    // times the magnitude of the SWING fraction. Example: od=0.05
                                    // and cCrack=-0.4 give flux=0.02.
                                    double flux = od * Math.Abs(cCrack);
                                    double newyield = kd + flux;
                                    pvwref[kcol] = newyield;

                                    // ov is the swing cut's SPG in this column and kv is the
                                    // receiving cut's.
                                    double ov = oVrow[kcol];
                                    double kv = pvwref2[kcol];
                                    // A missing key gravity is taken as 1 so the conversions above
                                    // stay finite. denom captures it before any row updates.
                                    if (kv == Constants.UNDEFINED || kv == 0)
                                    {
                                       kv = 1;
                                    }
                                    double denom = kv;
                                    foreach (PimsTableRow trow in ldTempass.Rows)
                                    {
                                       // Row names come from the TEMPASS snapshot, while values
                                       // are read from and written to the working table, so rows
                                       // added inside this loop do not change the set being
                                       // iterated.
                                       PimsTableRow rw = ldZAssay.Rows[trow.Name];
                                       if (rw.Field[0] != "I")
                                       {
                                          continue;
                                       }

                                       // Only index rows of the swing cut are blended into the
                                       // receiving cut.
                                       if (rw.Field[2] != colOut)
                                       {
                                          continue;
                                       }

                                       double d1 = rw[kcol];
                                       if (d1 == Constants.UNDEFINED)
                                       {
                                          continue;
                                       }

                                       qualNameX = rw.Field[1];
                                       // wtQualX tells whether the quality is weight-based and,
                                       // together with the basis flags, chooses the averaging
                                       // formula below.
                                       PimsQuality bqual = m_Tags.Qualities(qualNameX);
                                       if (bqual != null)
                                       {
                                          wtQualX = bqual.WeightQuality;
                                       }
                                       // The receiving cut's row for this quality is created if
                                       // missing, and its text is set only when empty.
                                       rowOut = nameConcat("I", qualNameX, colKey);
                                       PimsTableRow ckrow = ldZAssay.AddRow(rowOut);
                                       if (ckrow.Text == String.Empty)
                                       {
                                          ckrow.Text = qualNameX + " of " + colKey;
                                       }
                                       double od1 = ckrow[kcol];
                                       // If the key cut already had a yield and this quality is
                                       // already set, the value is kept. Only empty cells, or cuts
                                       // built purely from swing material, are computed.
                                       if (kd > 0.0 && od1 != Constants.UNDEFINED)
                                       {
                                          continue;
                                       }

                                       // An empty receiving value counts as zero in the averages.
                                       // With kd at zero it carries no weight, so the result
                                       // equals the swing cut's value.
                                       if (od1 == Constants.UNDEFINED)
                                       {
                                          od1 = 0;
                                       }
                                       if ((wtQualX && yieldOK) ||
                                           (!wtQualX && shRhoCrack))
                                       {
                                          // A missing or non-positive swing gravity would zero or
                                          // invert the basis conversion. It is forced to 1 and
                                          // reported.
                                          if (ov <= 0.0 || ov == Constants.UNDEFINED)
                                          {
                                             // Once forced to 1, ov stays 1 for the remaining
                                             // qualities of this column, so IDS_W370 appears once
                                             // per column.
                                             ov = 1;
                                             PimsMessage msg = new PimsMessage("IDS_W370", new string[0], "", "", colOut);
                                             PimsSession.Singleton.PimsMessages.Add(msg);
                                          }
                                       }

                                       double valOut;
                                       if (!yieldOK && !wtQualX)
                                       {
                                          // Volume-style quality on a weight-basis model. Both the
                                          // incoming swing yield and the existing key yield are
                                          // turned to volume by dividing by specific gravity
                                          // before averaging. A zero total weight falls back to 1
                                          // so the division cannot fail.
                                          double d6 = flux * d1 / ov + kd * od1 / denom;
                                          // Example: flux=0.02, d1=2.0, ov=0.8, kd=0.1, od1=1.0
                                          // and denom=0.9 give (0.05+0.1111)/(0.025+0.1111) =
                                          // 1.184.
                                          double d7 = flux / ov + kd / denom;
                                          if (d7 == 0)
                                          {
                                             d7 = 1;
                                          }
                                          valOut = d6 / d7;
                                       }
                                       else if (yieldOK && wtQualX)
                                       {
                                          // Weight quality on a volume-basis model. The yields are
                                          // turned to mass by multiplying by gravity before
                                          // averaging. Example: flux=0.02, d1=2.0, ov=0.9, kd=0.1,
                                          // od1=1.0, denom=0.85 gives (0.036+0.085)/(0.018+0.085)
                                          // = 1.175.
                                          double d6 = flux * d1 * ov + kd * od1 * denom;
                                          double d7 = flux * ov + kd * denom;
                                          if (d7 == 0)
                                          {
                                             d7 = 1;
                                          }
                                          valOut = d6 / d7;
                                       }
                                       else
                                       {
                                          // The yield basis already matches the quality basis, so
                                          // this is a plain yield-weighted average. Example:
                                          // flux=0.02, d1=0.85, kd=0.1, od1=0.80 gives
                                          // (0.017+0.08)/0.12 = 0.8083.
                                          double d6 = flux * d1 + kd * od1;
                                          double d7 = flux + kd;
                                          if (d7 == 0)
                                          {
                                             d7 = 1;
                                          }
                                          valOut = d6 / d7;
                                       }

                                       // Initial and final temperatures are not blended. The
                                       // combined cut starts at the lower IVT and ends at the
                                       // higher FVT. If the key cut had no yield, it takes the
                                       // swing cut's FVT.
                                       if (qualNameX == "IVT")
                                       {
                                          // od1 was turned to 0 when empty, so the cell is read
                                          // again. An empty IVT takes the swing value; otherwise
                                          // the lower of the two is kept. Example: d1=250 and
                                          // od1=230 give 230.
                                          valOut = ckrow[kcol] == Constants.UNDEFINED ? d1 : Math.Min(d1, od1);
                                       }
                                       if (qualNameX == "FVT")
                                       {
                                          if (kd > 0.0)
                                          {
                                             valOut = Math.Max(d1, od1);
                                          }
                                          else
                                          {
                                             valOut = d1;
                                          }
                                       }
                                       // The result replaces the receiving cell. The swing cut's
                                       // own quality rows are not changed by this loop.
                                       ckrow[kcol] = valOut;
                                    }
                                 }
                              }
                           }
                        }
                     }

                     // Removes the swung yield from the source cut. Only positive fractions pass
                     // the filters, and only in pass 1. The source yield is read from the TEMPASS
                     // snapshot, so every swing subtracts from the original yield rather than from
                     // a value already reduced.
                     foreach (PimsTableRow crow in ldSWING.Rows)
                     {
                        cCrack = crow[coutcol];
                        if (cCrack == Constants.UNDEFINED ||
                           cCrack <= 0.0)
                        {
                           continue;
                        }

                        if (cCrack > 0.0 && delay == 2)
                        {
                           continue;
                        }

                        colOut = crow.Field[0];
                        shOutD = nameConcat(ckFlag, colOut);
                        PimsTableRow outYieldRow = ldZAssay.Rows[shOutD];
                        if (outYieldRow == null)
                        {
                           continue;
                        }
                        // The swing cut must have a yield row in both the working table and the
                        // snapshot; otherwise this swing removes nothing.
                        PimsTableRow tempYieldRow = ldTempass.Rows[shOutD];
                        if (tempYieldRow == null)
                        {
                           continue;
                        }
                        foreach (PimsTableColumn kcol in ldZAssay.Columns)
                        {
                           double d1 = tempYieldRow[kcol.Name];
                           if (d1 == Constants.UNDEFINED ||
                              d1 == 0)
                           {
                              continue;
                           }
                           // Example: a snapshot yield of 0.05 with fraction 0.4 removes 0.02, so
                           // a cut now holding 0.05 drops to 0.03.
                           double flux = d1 * cCrack;
                           double newmat = outYieldRow[kcol] - flux;
                           // Residues below 1e-8, including small negatives from rounding, are
                           // clamped to zero so that no negative yield is left.
                           if (newmat < 1e-8)
                           {
                              newmat = 0;
                           }
                           outYieldRow[kcol] = newmat;
                        }
                     }
                  }
               }
            }

            double valIn, valCmp;
            double valWt = 0.0;
            double propFraction = 0.0;
            double outAssayYield;
            double dummyYield;
            string keyAssay, vgName, matName;
            string wtCompKey;
            if (HaveTable(ldCrdBlend.TableName))
            {
               // CRDBLEND columns name blended charges. Its rows are the component crudes, with
               // the fractions normalised earlier in this method.
               foreach (PimsTableColumn compCol in ldCrdBlend.Columns)
               {
                  PimsTableColumn outAssayCol = ldZAssay.Columns[compCol.Name];
                  if (outAssayCol != null)
                  {
                     // compHash maps each component column in the working table to its blend
                     // fraction.
                     Hashtable compHash = new Hashtable();
                     bool compFound = true;
                     foreach (PimsTableRow propRow in ldCrdBlend.Rows)
                     {
                        double propval = propRow[compCol];
                        if (propval != Constants.UNDEFINED
                            && propval != 0)
                        {
                           PimsTableColumn comprcol = ldZAssay.Columns[propRow.Name];
                           if (comprcol == null)
                           {
                              PimsMessage msg = new PimsMessage("IDS_E270_1", new string[0], "", "",
                                  propRow.Name, ldZAssay.TableName);
                              PimsSession.Singleton.PimsMessages.Add(msg);
                              // A blend component with no column in this assay is reported.
                              // Components met after the first miss stop being collected.
                              compFound = false;
                           }
                           else
                           {
                              compHash.Add(comprcol.Name, propval);
                              if (compFound == false)
                              {
                                 break;
                              }
                           }
                        }
                     }

                     // First pass: rows other than index rows, mainly yields, get the
                     // fraction-weighted sum of their components.
                     foreach (PimsTableRow crow in ldZAssay.Rows.RowList)
                     {
                        if ((string)crow.SystemKey != "I")
                        {
                           double valMass = crow[outAssayCol];
                           if (valMass != -Constants.UNDEFINED)
                           {
                              valIn = Constants.UNDEFINED;
                              foreach (DictionaryEntry d7 in compHash)
                              {
                                 keyAssay = (string)d7.Key;
                                 valWt = (double)d7.Value;
                                 PimsTableColumn col = ldZAssay.Columns[keyAssay];
                                 if (col != null)
                                 {
                                    valCmp = crow[col];
                                    if (valCmp == Constants.UNDEFINED)
                                    {
                                       valIn = Constants.UNDEFINED;
                                       break;
                                    }
                                    if (valIn == Constants.UNDEFINED)
                                    {
                                       valIn = 0;
                                    }
                                    // Non-quality rows blend linearly. Example: weights 0.4 and
                                    // 0.6 with yields 0.2 and 0.3 give 0.26. Any component lacking
                                    // a value leaves the blend cell unchanged.
                                    valIn = valIn + (valWt * valCmp);
                                 }
                              }

                              if (valIn != Constants.UNDEFINED)
                              {
                                 crow[outAssayCol] = valIn;
                              }
                           }
                        }
                     }

                     // Second pass: index rows get a yield-weighted mean, so each component's
                     // quality counts in proportion to its yield of that cut.
                     foreach (PimsTableRow crow in ldZAssay.Rows.RowList)
                     {
                        if ((string)crow.SystemKey != "I")
                        {
                           continue;
                        }

                        outAssayYield = Constants.UNDEFINED;
                        propFraction = 1.0;
                        dummyYield = 0;
                        matName = crow.Field[1];
                        PimsQuality qual = m_Tags.Qualities(matName);
                        bool wtQual = false;
                        if (qual != null)
                        {
                           wtQual = qual.WeightQuality;
                        }
                        // The weight row is the cut's yield row under ckFlag, named from ckFlag
                        // and the cut in Field[2]. Without a weight row the index row keeps its
                        // value.
                        wtCompKey = nameConcat(ckFlag, crow.Field[2]);

                        PimsTableRow rWtkey = ldZAssay.Rows[wtCompKey];
                        // When the yield row for this cut is absent, the MASSIN row for the same
                        // cut is used as the yield weight.
                        if (rWtkey == null)
                        {
                           wtCompKey = nameConcat(Keys[(short)DISTTYPE.MASSIN], crow.Field[2]);
                           rWtkey = ldZAssay.Rows[wtCompKey];
                        }
                        if (rWtkey != null)
                        {
                           // specificRow is the SPG row for the same cut. A missing, empty or zero
                           // gravity counts as 1.
                           PimsTableRow specificRow = ldZAssay.Rows[nameConcat("I", "SPG", crow.Field[2])];
                           foreach (DictionaryEntry d7 in compHash)
                           {
                              keyAssay = (string)d7.Key;
                              valWt = (double)d7.Value;
                              PimsTableColumn icrdcol = ldZAssay.Columns[keyAssay];
                              if (icrdcol != null)
                              {
                                 double valWeight = rWtkey[icrdcol];
                                 double valAssay = crow[icrdcol];
                                 double valDelta = Constants.UNDEFINED;
                                 if (specificRow != null)
                                 {
                                    valDelta = specificRow[icrdcol];
                                 }
                                 if (valDelta == Constants.UNDEFINED ||
                                    valDelta == 0)
                                 {
                                    valDelta = 1;
                                 }
                                 // One component missing either its yield or the quality voids the
                                 // blended value for this row, and the column is left as it was.
                                 if (valWeight == Constants.UNDEFINED ||
                                    valAssay == Constants.UNDEFINED)
                                 {
                                    outAssayYield = Constants.UNDEFINED;
                                    break;
                                 }
                                 // propFraction turns the yield to the quality's basis. It
                                 // multiplies by SPG for a weight quality on a volume basis and
                                 // divides by SPG for a volume quality on a weight basis;
                                 // otherwise it leaves the yield unchanged.
                                 if (yieldOK && wtQual)
                                 {
                                    propFraction = valDelta;
                                 }
                                 else if (shRhoCrack && !wtQual)
                                 {
                                    propFraction = 1 / valDelta;
                                 }
                                 else
                                 {
                                    propFraction = 1;
                                 }
                                 if (outAssayYield == Constants.UNDEFINED)
                                 {
                                    outAssayYield = 0;
                                 }
                                 // Blended quality is a yield-weighted mean across the blend
                                 // components. The yield is turned to the quality's basis through
                                 // SPG as in the swing step. Example: weights 0.4 and 0.6,
                                 // qualities 2 and 3, yields 0.1 and 0.2, basis 1 give
                                 // (0.08+0.36)/(0.04+0.12) = 2.75.
                                 outAssayYield = outAssayYield + (valWt * valAssay * valWeight * propFraction);
                                 dummyYield = dummyYield + (valWt * valWeight * propFraction);
                              }
                           }

                           // A zero total weight leaves the cell unchanged, as does any missing
                           // component value.
                           if (outAssayYield != Constants.UNDEFINED &&
                              dummyYield != 0)
                           {
                              outAssayYield = outAssayYield / dummyYield;
                              crow[outAssayCol] = outAssayYield;
                           }
                        }
                     }
                  }
               }
            }

            foreach (PimsTableColumn zassayCol in ldZAssay.Columns)
            {
               // Disabled charges are not checked.
               if (!Tags.DisabledTagHash.ContainsKey(zassayCol.Name))
               {
                  double sumOverFlash = 0.0;
                  foreach (PimsTableRow prow in ldZAssay.Rows)
                  {
                     if (prow.SystemKey.Value == ckFlag)
                     {
                        string propColName = prow.Field[1];
                        // The cut is looked up by the second field of the yield row. A yield row
                        // for a cut outside this unit keeps pcut at -1.
                        int pcut = -1;

                        foreach (PimsCrudeCut cut in crudeUnit.CrudeCuts)
                        {
                           if (cut.Name == propColName)
                           {
                              pcut = cut.CutType;
                              break;
                           }
                        }

                        // The yield total counts only cuts of this unit. Cut type 2 and rows that
                        // match no cut are left out. Totals away from 1 by more than 0.001 are
                        // warned, for example 0.9975 prints as 0.9975.
                        if (pcut != 2 && pcut != -1)
                        {
                           sumOverFlash += prow[zassayCol];
                        }
                     }
                  }

                  // Example: a total of 0.9975 is 0.0025 away from 1 and is reported, while 0.9995
                  // is not.
                  if (Math.Abs(sumOverFlash - 1.0) > 0.001)
                  {
                     string tvar = sumOverFlash.ToString("F4");
                     PimsMessage msg = new PimsMessage("IDS_W025", new string[0], "", "", zassayCol.Name, tvar, crudeUnitName);
                     PimsSession.Singleton.PimsMessages.Add(msg);
                  }
               }
            }

            // Index correlations run only when ABML holds rows.
            if (ABML.Rows.RowList.Count > 0)
            {
               bool needAPI = false;
               // A correlation engine is created only if none is live, and only that one is
               // destroyed afterwards. An engine that already existed is left in place.
               if (pXLP == null || pXLP.Ptr == IntPtr.Zero)
               {
                  needAPI = true;
                  pXLP = new XLPManager(ModelName);
               }
               foreach (PimsABMLCorrelation cl in Tags.ABMLCorrTagList)
               {
                  // Only index correlations are evaluated here. Names starting with GNDXF are
                  // skipped. The comparison uses the English culture so that upper-casing is not
                  // affected by the locale.
                  if ((cl.IsIndexCorrelation == true)
                      && !cl.Name.ToUpper().StartsWith("GNDXF", false, englishCulture))
                  {

                     // The correlation is looked up by its upper-case name. A negative index or a
                     // null instance skips it without a message.
                     int bmlIndex = pXLP.GetBMLCorrelationIndex(cl.Name.ToUpper());
                     XLPBMLCorrelation blender = null;
                     if (bmlIndex >= 0)
                        blender = pXLP.MakeAddBMLCorrelationInstance(bmlIndex);
                     if (blender != null)
                     {
                        PimsTableRow bRow = null;
                        string outRowName2 = "";
                        // Repeats once per group of input rows sharing a cut (Field[2]). Matched
                        // rows are relabelled "+" so the next scan skips them. The loop ends when
                        // no unmarked input rows are left.
                        while (true)
                        {
                           string s3 = "";
                           // numValues caps the number of input rows marked in one scan at the
                           // correlation's input count. The first matching row fixes the cut s3,
                           // and later rows must share it.
                           int numValues = cl.nInProps;
                           foreach (PimsTableRow ar in ldZAssay.Rows.RowList)
                           {
                              // if we found all our inprops stop looking
                              if (numValues <= 0)
                                 break;
                              if ((ar.Field[0] == "I") && cl.InProps.Contains(ar.Field[1]))
                              {
                                 if (s3 == "")
                                 {
                                    numValues--;
                                    s3 = ar.Field[2];
                                    ar.Field[0] = "+";
                                 }
                                 else if (s3 == ar.Field[2])
                                 {
                                    numValues--;
                                    ar.Field[0] = "+";
                                 }
                              }
                           }

                           if (s3 == "") // no more work to do
                              break;

                           // Output rows for the cut are created if missing and relabelled. They
                           // are marked "+" so that later scans do not take them as inputs.
                           for (int lz = 0; lz < cl.nOutProps; lz++)
                           {
                              if (cl.OutProps[lz] != null)
                              {
                                 outRowName2 = nameConcat("I", cl.OutProps[lz], s3);
                                 bRow = ldZAssay.Rows[outRowName2];
                                 if (bRow == null)
                                 {
                                    bRow = ldZAssay.AddRow(outRowName2);
                                 }
                                 bRow.Text = nameConcat("Index Property ", cl.OutProps[lz]);
                                 bRow.Field[0] = "+";
                              }
                           }

                           foreach (PimsTableColumn cn in ldZAssay.Columns.ColumnList)
                           {
                              // query comp library for every input
                              bool noneMissing = true;
                              // A column gets correlation outputs only when every declared input
                              // row exists and has a value in that column.
                              double[] inVals = new double[cl.nInProps];
                              // Inputs are read in declared order from the rows named from I, the
                              // input and the cut. A null input name leaves its slot at 0.
                              for (int zu = 0; zu < cl.nInProps; zu++)
                              {
                                 if (cl.InProps[zu] != null)
                                 {
                                    outRowName2 = nameConcat("I", cl.InProps[zu], s3);
                                    bRow = ldZAssay.Rows[outRowName2];
                                    if (bRow != null && bRow[cn] != Constants.UNDEFINED)
                                       inVals[zu] = bRow[cn];
                                    else
                                       noneMissing = false;
                                 }
                              }
                              if (noneMissing)
                              {
                                 for (int zu = 0; zu < cl.nInProps; zu++)
                                 {
                                    if (cl.InProps[zu] != null)
                                    {
                                       // Inputs whose magnitude is 999 are passed to the
                                       // correlation without scale and offset. All other inputs
                                       // are mapped as value*Scale+Offset.
                                       if (Math.Abs(inVals[zu]) != 999 && inVals[zu] != Constants.UNDEFINED)
                                          inVals[zu] = inVals[zu] * cl.Scale[zu] + cl.Offset[zu];
                                    }
                                 }

                                 int val = blender.SetBMLInputProperties(inVals.Length, inVals);
                                 // Coefficients are passed by index. A MONOTONE entry sets the
                                 // monotone option instead, and a SKIP_GEN entry is passed to
                                 // neither.
                                 for (int zu = 0; zu < cl.nCoeffs; zu++)
                                 {
                                    if (cl.Coeffs[zu] != null && cl.CoeffValues[zu] != Constants.UNDEFINED)
                                    {
                                       if (cl.Coeffs[zu] != "MONOTONE" && cl.Coeffs[zu] != "SKIP_GEN")
                                          blender.SetBMLCoefficient(zu, cl.CoeffValues[zu]);
                                       else if (cl.Coeffs[zu] == "MONOTONE")
                                          blender.SetBMLMonotoneOption(cl.CoeffValues[zu]);
                                    }
                                 }
                                 val = blender.BMLCalculate();

                                 // A nonzero return from the calculation leaves every output for
                                 // this column untouched.
                                 if (val == 0)
                                 {
                                    // Outputs are read in declared order and matched to OutProps
                                    // by index.
                                    double[] z = new double[blender.GetBMLOutputPropertyCount()];
                                    z = blender.GetBMLOutputPropertyValues(z.Length);
                                    for (int x = 0; x < cl.nOutProps; x++)
                                    {
                                       if (cl.OutProps[x] != null)
                                       {
                                          // Outputs are mapped as value*Gain+Bias. They are
                                          // written only where the row is empty or holds a
                                          // magnitude of 999, so assay-supplied indexes win.
                                          z[x] = z[x] * cl.Gain[x] + cl.Bias[x];
                                          outRowName2 = nameConcat("I", cl.OutProps[x], s3);
                                          bRow = ldZAssay.Rows[outRowName2];
                                          if (bRow != null)
                                          {
                                             if (Math.Abs(bRow[cn]) == 999 || bRow[cn] == Constants.UNDEFINED)
                                                bRow[cn] = z[x];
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
               if (needAPI)
               {
                  pXLP.DestroyXLP();
                  pXLP = null;
               }
               // Restores the "I" key on every row marked during the correlation passes. Later
               // steps and the output ordering select rows by "I".
               foreach (PimsTableRow ar in ldZAssay.Rows.RowList)
               {
                  if (ar.Field[0] == "+")
                     ar.Field[0] = "I";
               }
            }

            // Gradients run when either settings object asks for them, and only product cut types
            // take part.
            if (Settings.SwingCutGradientsOn || MainModel.Settings.SwingCutGradientsOn)
            {
               foreach (PimsCrudeCut cut in crudeUnit.CrudeCuts)
               {
                  if ((cut.CutType == (int)cutOption.PROD) || (cut.CutType == (int)cutOption.PRODUCTO))
                  {
                     int cPool = cut.PoolNumber;
                     // segSuffix is the cut's segregated name for its pool. It becomes part of the
                     // QGRAD column name and is the PGUESS row name.
                     string segSuffix = segregateCut(cut.Name, cPool);

                     PimsCrudeCut lowerCut = null;
                     PimsCrudeCut lowerCutu = null;
                     PimsCrudeCut higherCut = null;

                     PimsTableRow lowerRw = null;
                     PimsTableRow lowerRu = null;
                     PimsTableRow cutRu = null;
                     PimsTableRow higherRu = null;
                     // cIndex is the cut's position in the unit's cut list. The neighbour searches
                     // work outwards from it.
                     int cIndex = crudeUnit.CrudeCuts.IndexOf(cut);
                     // Gradients need a neighbour cut on each side, so the first and last cuts are
                     // skipped.
                     if (cIndex > 0 && cIndex < crudeUnit.CrudeCuts.Count - 1)
                     {
                        string rowName;
                        string lCutName, sUCGrp, sDCGrp, hSUCGrp;
                        string pnam;
                        string tpnam;
                        string rowComment;
                        PimsTableColumn qCol;
                        PimsTableRow qRow;
                        string gradName;
                        // find First non-droplined cut going down
                        for (int i = cIndex - 1;
                           i >= 0;
                           i--)
                        {
                           lowerCut = (PimsCrudeCut)crudeUnit.CrudeCuts[i];
                           if (lowerCut.CutType != (int)cutOption.DROPLINE)
                           {
                              break;
                           }
                           else
                           {
                              lowerCut = null;
                           }
                        }

                        if (lowerCut == null)
                        {
                           PimsMessage msg = new PimsMessage("IDS_E694", new string[0], "", "", "Lower", cut.Name, crudeUnit.Name);
                           PimsSession.Singleton.PimsMessages.Add(msg);
                           // break leaves the cut loop, so no later cut of this unit gets
                           // gradients once a neighbour or temperature row is missing.
                           break;
                        }

                        // find first lower cut which is a not droplined and not pseudo cut 
                        for (int i = cIndex - 2;
                           i >= 0;
                           i--)
                        {
                           lowerCutu = (PimsCrudeCut)crudeUnit.CrudeCuts[i];
                           if (lowerCutu != lowerCut
                              && lowerCutu.CutType != (int)cutOption.DROPLINE)
                           {
                              break;
                           }
                        }
                        // If the scan ends on a dropline, no valid second cut below exists.
                        if (lowerCutu != null && lowerCutu.CutType == (int)cutOption.DROPLINE)
                        {
                           lowerCutu = null;
                        }

                        // find first higher cut which is not a droplined
                        for (int i = cIndex + 1;
                              i < crudeUnit.CrudeCuts.Count;
                              i++)
                        {
                           higherCut = (PimsCrudeCut)crudeUnit.CrudeCuts[i];
                           if (higherCut.CutType != (int)cutOption.DROPLINE)
                           {
                              break;
                           }
                           else
                           {
                              higherCut = null;
                           }
                        }

                        if (higherCut == null)
                        {
                           PimsMessage msg = new PimsMessage("IDS_E694", new string[0], "", "", "Higher", cut.Name, crudeUnit.Name);
                           PimsSession.Singleton.PimsMessages.Add(msg);
                           break;
                        }

                        lCutName = nameConcat("I", "IVT", lowerCut.Name);
                        lowerRw = ldZAssay.Rows[lCutName];
                        if (lowerRw == null)
                        {
                           // The lower boundary uses the lower cut's IVT, or failing that the FVT
                           // of the next non-dropline cut below it.
                           if (lowerCutu == null)
                           {
                              PimsMessage msg = new PimsMessage("IDS_E687", new string[0], "", "", "IVT", outAssayName, cut.Name);
                              PimsSession.Singleton.PimsMessages.Add(msg);
                              break;
                           }
                           else
                           {
                              lCutName = nameConcat("I", "FVT", lowerCutu.Name);
                              lowerRw = ldZAssay.Rows[lCutName];
                              if (lowerRw == null)
                              {
                                 PimsMessage msg1 = new PimsMessage("IDS_E687", new string[0], "", "", "FVT", outAssayName, cut.Name);
                                 PimsSession.Singleton.PimsMessages.Add(msg1);
                                 break;
                              }
                           }
                        }

                        sUCGrp = nameConcat("I", "FVT", lowerCut.Name);
                        sDCGrp = nameConcat("I", "FVT", cut.Name);
                        hSUCGrp = nameConcat("I", "FVT", higherCut.Name);
                        // FVT rows of the lower cut, this cut and the higher cut must all exist.
                        // They supply three of the four boundary temperatures used by the
                        // gradient.
                        lowerRu = ldZAssay.Rows[sUCGrp];
                        cutRu = ldZAssay.Rows[sDCGrp];
                        higherRu = ldZAssay.Rows[hSUCGrp];
                        if (lowerRu == null || cutRu == null || higherRu == null)
                        {
                           PimsMessage msg = new PimsMessage("IDS_E687", new string[0], "", "", "FVT", outAssayName, cut.Name);
                           PimsSession.Singleton.PimsMessages.Add(msg);
                           break;
                        }

                        // The QGRAD column is S plus the unit name plus segSuffix. It gets the
                        // markers 2 and 3 on the lower and higher cut rows, and 4 and 5 on the
                        // swing up and swing down rows named from this cut.
                        pnam = cut.Name;
                        tpnam = "S" + crudeUnitName + segSuffix;
                        qCol = ldQGRAD.AddColumn(tpnam);

                        cPool = lowerCut.PoolNumber;
                        rowName = segregateCut(lowerCut.Name, cPool);
                        rowComment = "cut above/below";
                        qRow = ldQGRAD.AddRow(rowName, rowComment);
                        qRow[qCol] = 2;

                        cPool = higherCut.PoolNumber;
                        rowName = segregateCut(higherCut.Name, cPool);
                        rowComment = "cut above/below";
                        qRow = ldQGRAD.AddRow(rowName, rowComment);
                        qRow[qCol] = 3;

                        cPool = cut.PoolNumber;
                        // The swing up and down names replace the cut name's last character with
                        // the pool's up or down character. PoolNumber must be 1 or more.
                        gradName = pnam.Substring(0, pnam.Length - 1) + m_keyTable.upChar[cPool - 1].ToString();
                        rowName = gradName;
                        rowComment = "swing up";
                        qRow = ldQGRAD.AddRow(rowName, rowComment);
                        qRow[qCol] = 4;

                        gradName = pnam.Substring(0, pnam.Length - 1) + m_keyTable.dnChar[cPool - 1].ToString();
                        rowName = gradName;
                        rowComment = "swing down";
                        qRow = ldQGRAD.AddRow(rowName, rowComment);
                        qRow[qCol] = 5;
                     }

                     // For the first or last cut the block above is skipped, which leaves lowerCut
                     // null here. The message is then issued and the cut loop for this unit ends.
                     if (lowerCut == null)
                     {
                        PimsMessage msg = new PimsMessage("IDS_E694", new string[0], "", "", "Lower", cut.Name, crudeUnit.Name);
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        break;
                     }

                     if (higherCut == null)
                     {
                        PimsMessage msg = new PimsMessage("IDS_E694", new string[0], "", "", "Higher", cut.Name, crudeUnit.Name);
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        break;
                     }

                     // scan prop/quality list to get any property or quality that has a value
                     foreach (PimsTableRow row in ldZAssay.Rows)
                     {
                        if (row.SystemKey.Value != "I" ||
                            row.Quality.Value == "FVT" ||
                            row.Material.Value != cut.Name)
                        {
                           continue;
                        }

                        foreach (PimsTableColumn col in ldZAssay.Columns)
                        {
                           // Each quality is registered once across all cuts and units. Its
                           // gradient name comes from FindNewQual and is kept at the same index in
                           // vgList.
                           if (row[col] != Constants.UNDEFINED &&
                               !vgSeen.Contains(row.Quality.Value))
                           {
                              vgSeen.Add(row.Quality.Value);
                              vgName = FindNewQual(row.Quality.Value);
                              vgList.Add(vgName);
                              break; // found value for quality,exit for loop
                           }
                        }
                     }

                     // Every quality registered so far is tried, including qualities first seen on
                     // other cuts or units. A quality is used only where both neighbour cuts have
                     // a row for it.
                     foreach (string q in vgSeen)
                     {
                        string rowName = nameConcat("I", q, lowerCut.Name);
                        PimsTableRow lowerQualRow = ldZAssay.Rows[rowName];
                        rowName = nameConcat("I", q, higherCut.Name);
                        PimsTableRow higherQualRow = ldZAssay.Rows[rowName];
                        if (lowerQualRow == null || higherQualRow == null)
                        {
                           continue;
                        }

                        // The gradient name is taken from vgList at the quality's position in
                        // vgSeen, so the two lists must stay in step.
                        int qIdx = vgSeen.IndexOf(q);
                        string gradName = (string)vgList[qIdx];
                        // PGUESS gets a row for the segregated cut and a column for the gradient
                        // name.
                        PimsTableRow vgCumRow = ldPGUESS.AddRow(segSuffix);
                        PimsTableColumn vgCumCol = ldPGUESS.AddColumn(gradName);
                        // Marks the PGUESS cell for this segregated cut and gradient with 999.
                        vgCumRow[vgCumCol] = 999;

                        // QGRAD gets a row for the quality, with the gradient name as its text,
                        // marked 1 in this cut's column.
                        string gradRow = "S" + crudeUnitName + segSuffix;
                        PimsTableColumn qCol = ldQGRAD.AddColumn(gradRow);
                        PimsTableRow qRow = ldQGRAD.AddRow(q, gradName);
                        qRow[qCol] = 1;
                        rowName = nameConcat("I", gradName, cut.Name);
                        // The delta row is named from I, the gradient name and the cut, and its
                        // text is Delta followed by the quality name.
                        PimsTableRow gradRw = ldZAssay.AddRow(rowName, "Delta " + q);
                        foreach (PimsTableColumn colx in ldZAssay.Columns)
                        {
                           double a0 = Constants.UNDEFINED;
                           double a1 = Constants.UNDEFINED;
                           keyAssay = nameConcat("I", q, lowerCut.Name);
                           a0 = ldZAssay[keyAssay, colx.Name];
                           keyAssay = nameConcat("I", q, higherCut.Name);
                           a1 = ldZAssay[keyAssay, colx.Name];
                           if (a0 == Constants.UNDEFINED || a1 == Constants.UNDEFINED)
                           {
                              continue;
                           }

                           // vl is the lower boundary chosen earlier, the IVT of the lower cut or
                           // the FVT of the cut below it. vs, us and vu are the FVTs of the lower
                           // cut, this cut and the higher cut.
                           double vl = lowerRw[colx];
                           double vs = lowerRu[colx];
                           double us = cutRu[colx];
                           double vu = higherRu[colx];
                           // All four boundary temperatures must be present for this column;
                           // otherwise the column keeps no delta value.
                           if (vl != Constants.UNDEFINED && vs != Constants.UNDEFINED &&
                              us != Constants.UNDEFINED && vu != Constants.UNDEFINED)
                           {
                              // Swing-cut gradient for one quality. The difference between the
                              // qualities of the cuts above and below is scaled by twice the cut's
                              // own FVT span over the combined spans. Example: a0=10, a1=20,
                              // us=300, vs=250, vu=350, vl=200 gives 10*2*50/(350+300-250-200) =
                              // 1000/200 = 5. A zero denominator is not guarded here.
                              gradRw[colx] = (a1 - a0) * 2 * (us - vs) / (vu + us - vs - vl);
                           }
                        }
                     }
                  }
               }
            }

            // Output table order: yield and MASSIN rows first, then index rows, then everything
            // else.
            PimsTable zassay2 = ldZAssay.ReplicateTableSchemaOnly(outAssayName);
            // The ZASS table is added to the model's tables before it is filled, with the working
            // table's schema.
            m_Tables.Add(zassay2);

            foreach (PimsTableRow row in ldZAssay.Rows)
            {
               // Rows keyed by Keys[42] and by Keys[45] are copied first whatever the basis,
               // together with MASSIN rows.
               if (row.SystemKey.Value == Keys[42] ||
                   row.SystemKey.Value == Keys[45] ||
                   row.SystemKey.Value == Keys[(short)DISTTYPE.MASSIN])
               {
                  zassay2.AddRow(row);
               }
            }
            foreach (PimsTableRow row in ldZAssay.Rows)
            {
               if (row.SystemKey.Value == "I")
               {
                  zassay2.AddRow(row);
               }
            }
            foreach (PimsTableRow row in ldZAssay.Rows)
            {
               if (row.SystemKey.Value != Keys[42] &&
                   row.SystemKey.Value != Keys[45] &&
                   row.SystemKey.Value != Keys[(short)DISTTYPE.MASSIN] &&
                   row.SystemKey.Value != "I")
               {
                  zassay2.AddRow(row);
               }
            }

            // The finished table is attached to the crude unit, so later steps find the unit's
            // assay through ZAssay.
            crudeUnit.ZAssay = zassay2;
         }
      }
   }
}
