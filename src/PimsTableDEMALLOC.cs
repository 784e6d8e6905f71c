/*
 * Holds the demand-allocation table, whose rows tie a material and a market user to one or more
 * plants or depots, and turns them into bounded sale variables, balance terms and objective terms
 * in the XLP model. Tag parsing splits each row name into material, user and plant fields, and
 * each column name into one of four system keys plus an optional period. Validate works on the
 * DEMALLOCX copy. It first expands RANGEU and multi-plant rows into single-plant rows, then checks
 * each row's market, demand row and plant per period, clears deleted rows and parses tags again.
 * If retVal is still true, it writes pool-linking coefficients into the ROWS table. Generate reads
 * the parsed fields and sets Model.PeriodContext for each period, in order, before it reads MIN,
 * MAX, FIX and PRICE; DisableMaterial applies a disabled material/plant tag to DEMAND first and
 * then to this table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ManagedLib.Extensions;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Represents the demand market allocation table within the PIMS model.
    /// </summary>
    internal class PimsTableDEMALLOC : PimsTableStandard
    {
        /// <summary>
        /// Builds the table from raw data, always under the DEMALLOC table name, so every instance
        /// made this way is the primary allocation table rather than the DEMALLOCX copy.
        /// </summary>
        public PimsTableDEMALLOC(PimsModel Model, Array Data)
            : base(Model, TableConstants.DEMALLOC, Data)
        { }

        /// <summary>
        /// Empty constructor used only by ReplicateTable, which needs a blank instance of this
        /// exact type to receive the copied contents.
        /// </summary>
        protected PimsTableDEMALLOC()
            : base()
        { }

        /// <summary>
        /// Creates an copy of the table.
        /// </summary>
        /// <param name="replicaName">Name of use for the replica.</param>
        /// <returns>PimsTable that represents the replica.</returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // The blank instance goes into m_Clone before the base call, so the replica returned
            // by base.ReplicateTable keeps this class's parsing, validation and generation
            // overrides instead of being a plain table.
            m_Clone = new PimsTableDEMALLOC();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Loads the system controlled keys: these are tagged in the first table field of the input row.
        /// </summary>
        public override void LoadSystemKeys()
        {
            //add the list of system generatred column keys
            ArrayList columnKeys = new ArrayList();
            // The three limit columns and PRICE are the only column tags this table recognises as
            // system keys; ParseColumnTag matches column names against exactly this set.
            columnKeys.Add((Int32)PimsModelKeys.DMARMAXL);
            columnKeys.Add((Int32)PimsModelKeys.DMARMINL);
            columnKeys.Add((Int32)PimsModelKeys.DMARFIXL);

            columnKeys.Add((Int32)PimsModelKeys.PRICE);

            foreach (int ckey in columnKeys)
            {
                // Maps each key's text in Model.Keys to its integer code, so a matched column name
                // can be turned back into ColumnTypeCode. If the collection rejects duplicate
                // keys, as Hashtable and Dictionary do, a second run on the same table fails here.
                systemColumnKeys.Add(Model.Keys[ckey], ckey);
            }

            // RANGEU is the one system row key; Validate later expands any row whose material
            // equals this text into one row per matching demand row and plant.
            systemRowKeys.Add(Model.Keys[(Int32)PimsModelKeys.RANGEU], (Int32)PimsModelKeys.RANGEU);
        }

        /// <summary>
        /// Fills the row's Material, User and Plant fields from its tag after the base parsing has
        /// run; Validate and Generate read only these fields, never the raw name.
        /// </summary>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // The base call runs first, so in extended mode Field already holds the split tag
            // parts that the loop below consumes.
            base.ParseRowTag(pRow);

            // Extended tags arrive pre-split in Field, while the short form has to be cut from the
            // name by position, so the two modes fill Field differently and then share the same
            // index-to-role mapping.
            if (Model.Settings.ExtendedTags)
            {
                // With several fields, index 0 is the material, index 1 the user, and every later
                // field is a plant. For example, fields GAS, N, 1 and 2 give material GAS, user N
                // and plants 1 and 2.
                if (pRow.Field.Count > 1)
                {
                    for (int fieldIndex = 0; fieldIndex < pRow.Field.Count; fieldIndex++)
                    {
                        if (fieldIndex == 0)
                            pRow.Material.Value = pRow.Field[fieldIndex];
                        else
                            if (fieldIndex == 1)
                                pRow.User.Value = pRow.Field[fieldIndex];
                            else
                                pRow.Plant.Add(pRow.Field[fieldIndex]);
                    }
                }
                else
                {
                    // A lone field is taken as a user only. Material stays unset, which Validate
                    // treats as a user-level adjustment that must match a PLANTGRP row.
                    pRow.User.Value = pRow.Field[0];
                }
            }
            else //non Extended Tags
            {
                //Have to handle the case of a row entry with special characters with no user defined tag, such as [<_>] at the end.
                if ((pRow.Name.Length > 3))
                {
                    // Short tags are positional: the first three characters are the material and
                    // each remaining character is a separate field. For example, "GASN12" adds
                    // GAS, N, 1 and 2, which the loop below turns into material GAS, user N and
                    // plants 1 and 2.
                    pRow.Field.Add(pRow.Name.Substring(0, 3));
                    for (int fieldIndex = 0; fieldIndex < pRow.Name.Length - 3; fieldIndex++)
                    {
                        pRow.Field.Add(pRow.Name.Substring(3 + fieldIndex, 1));
                    }

                    // Same index-to-role mapping as the extended branch: 0 is material, 1 is user,
                    // and anything beyond is a plant.
                    for (int fieldIndex = 0; fieldIndex < pRow.Field.Count; fieldIndex++)
                    {
                        if (fieldIndex == 0)
                            pRow.Material.Value = pRow.Field[fieldIndex];
                        else
                            if (fieldIndex == 1)
                                pRow.User.Value = pRow.Field[fieldIndex];
                            else
                                pRow.Plant.Add(pRow.Field[fieldIndex]);
                    }
                }
                else
                {
                    // A name of three characters or fewer becomes the whole user tag, with no
                    // material and no plant.
                    pRow.Field.Add(pRow.Name);
                    pRow.User.Value = pRow.Field[0];
                }
            }
        }

        /// <summary>
        /// Sets the column fields within the specified column (table) specific to the table.  Updates the translog based on what was 
        /// parsed.
        /// </summary>
        /// <param name="pCol"></param>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            // Sets SystemKey, ColumnTypeCode and Period for limit and price columns; other columns
            // keep whatever the base call left, apart from the non-extended fallback at the end.
            base.ParseColumnTag(pCol);

            // In extended mode the key must be the whole first field; the non-extended branch has
            // to find the key as an exact name or as a prefix of the name.
            if (Model.Settings.ExtendedTags)
            {
                // First, check for SSYs like DMARMINL
                if (systemColumnKeys.ContainsKey(pCol.Field[0]))
                {
                    // ColumnTypeCode is read back from the key map, so a column tagged with the
                    // PRICE text gets the PRICE code that Generate later looks up by name.
                    pCol.SystemKey.Value = pCol.Field[0];
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];

                    // If SSY has a second field, assume it's a PeriodTag and record it
                    if (pCol.Field.Count > 1)
                    {
                        pCol.Period.Value = pCol.Field[1];
                    }
                }
            }
            else
            {
                // An exact match means the column has no period suffix, so Period is left unset.
                if (systemColumnKeys.ContainsKey(pCol.Name))
                {
                    pCol.Field.Add(pCol.Name);
                    pCol.SystemKey.Value = pCol.Name;
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                }
                else
                {
                    // Otherwise the name is tried as key text followed by a period tag. For a key
                    // of length 8 and a name made of that key plus "Q1", Substring(8) sets Period
                    // to "Q1".
                    string tag = pCol.Name;
                    foreach (string pKey in systemColumnKeys.Keys)
                    {
                        // The comparison is case-sensitive (ignoreCase is false) and uses the
                        // model's English culture, so a lower-case key prefix does not match.
                        if (tag.StartsWith(pKey, false, m_ParentModel.englishCulture))
                        {
                            pCol.Field.Add(pKey);
                            pCol.SystemKey.Value = pKey;
                            pCol.ColumnTypeCode = (int)systemColumnKeys[pKey];
                            pCol.Period.Value = pCol.Name.Substring(pKey.Length);
                            pCol.Field[1] = pCol.Period.Value;
                            // The first key that matches in the map's enumeration order wins, so
                            // if one key text were a prefix of another, that order would decide
                            // which key is used.
                            break; // tag max legth is 20, thus if a pKey already matches, no need to scan more
                        }
                    }
                }
                // A type code still at -1 means neither match assigned a key, and the whole name
                // is kept as a field for the base handling.
                if (pCol.ColumnTypeCode == -1)
                    pCol.Field.Add(pCol.Name);
            }
        }

        /// <summary>
        /// Parses the row/column tags and updates the translog based on what was parsed.
        /// </summary>
        public override void ParseRowColTags()
        {
            // Periodicity is processed only after the tags are parsed, because it depends on the
            // Period values that ParseColumnTag sets.
            base.ParseRowColTags();
            ProcessPeriodicity();
        }

        #region Custom Settings Handlers

        /// <summary>
        /// Disables the rows for one material.  Checks to make sure that disabling the material has not caused
        /// the table to have no enabled material rows.  If doing so, then gives a warning and disables the row.
        /// </summary>
        /// <param name="disabledTag"></param>
        public override void DisableMaterial(string disabledTag)
        {
            //should not happen but just to be safe:
            if (TableName == TableConstants.DEMALLOCX)
                return;

            // Splits the global disabled tag into a material part and a plant part. A plant part
            // of "." stands for every plant, as the checks below show.
            Model.GetGlobalDisabledTag(disabledTag, out String disabledMaterialTag, out String disabledPlantTag);

            // First pass: decides which DEMAND rows must go, because a demand row can only be
            // dropped as a whole, never for a single plant.
            foreach (PimsTableRow dRow in Model.DEMAND.Rows)
            {
                //if the demand row contains the disabled material they only way to disable 
                //its row in the DEMALLOC table is to disable all rows.
                if (dRow.Material.Contains(disabledMaterialTag) && disabledPlantTag == ".") 
                {
                    // The row is added only when the collection has no entry under the disabled
                    // tag, and every affected demand row still raises its own warning.
                    if (Model.DEMAND.DisabledRows[disabledTag] == null)
                        Model.DEMAND.DisabledRows.Add(dRow);
                    PimsMessage dmessage =
                        new PimsMessage("IDS_W023_2", new String[] { this.TableName },
                            dRow.Name, "", new String[] { disabledTag, dRow.Name, TableConstants.DEMAND });
                    PimsSession.Singleton.PimsMessages.Add(dmessage);
                } //Check for not-equal because dRow.Material could have multiple componenets in it. 
                else if (dRow.Material.Contains(disabledMaterialTag))
                {
                    //Look through all the alloc rows to see if the same material with the same user is there.
                    //If so, see if its Plant matches the disabled tag.
                    bool sameMaterial = true;
                    // sameMaterial stays true unless an allocation row for this material and the
                    // same user lists a plant other than the disabled one. Example: disabling
                    // plant 1 while a row allocates to plants 1 and 2 keeps the demand row; if the
                    // row lists only plant 1, or no allocation row matches, the demand row is
                    // disabled.
                    foreach (PimsTableRow aRow in this.Rows)
                    {
                        if ((aRow.Material.Contains(disabledMaterialTag) &&
                            aRow.User.Value == dRow.User.Value))
                        {
                            foreach (string plant in aRow.Plant)
                            {
                                if (plant != disabledPlantTag)
                                {
                                    sameMaterial = false;
                                    break;
                                }
                            }
                        }

                        // Stops scanning once any surviving plant is found, since a single one
                        // keeps the demand row alive.
                        if (!sameMaterial)
                            break;
                    }

                    //If those two checks pass, there is no allocation to this material, or the entry demands all plants, that does not match the disabled row.
                    if (sameMaterial)
                    {
                        if (Model.DEMAND.DisabledRows[disabledTag] == null)
                            Model.DEMAND.DisabledRows.Add(dRow);
                        PimsMessage dmessage =
                            new PimsMessage("IDS_W023_2", new String[] { this.TableName },
                                dRow.Name, "", new String[] { disabledTag, dRow.Name, TableConstants.DEMAND });
                        PimsSession.Singleton.PimsMessages.Add(dmessage);
                    }
                }
            }

            // DEMAND drops its collected rows now; the collection is then cleared because the same
            // collection object is reused by this table below.
            Model.DEMAND.FilterDisabled();
            //now clear the disabled collection for re-use by this table.
            Model.DEMAND.DisabledRows.Clear();

            //Check the multiple plants in a row (separated in the Plant[] array) against the disabled plant.
            Dictionary<string, PimsTableRow> Dema_write = new Dictionary<string, PimsTableRow>();

            // Second pass: takes the disabled plant out of each allocation row's plant list and
            // disables the row, either fully or with a note naming the reduced row.
            foreach (PimsTableRow aRow in Rows)
            {
                string compareTally = "";
                int compareLength;

                foreach (string plant in aRow.Plant)
                {
                    // Joins the row's plants into one string, which is then scanned one character
                    // at a time, so each plant is expected to take up a single character.
                    compareTally = Model.nameConcat(compareTally, plant);
                }
                compareLength = compareTally.Length;
                if (aRow.Material.Contains(disabledMaterialTag))
                {
                    // comparator is a 1-based position. After a removal it is not advanced,
                    // because the next character slides into the same position. Example: "121"
                    // with plant 1 disabled removes the first character, giving "21", skips '2',
                    // then removes the last '1', leaving "2".
                    int comparator = 1;
                    while (comparator <= compareLength)
                    {
                        // A "." plant tag matches every character, so the loop empties the string
                        // and the row ends in the full-disable branch.
                        if (compareTally.Substring(comparator - 1, 1) == disabledPlantTag || disabledPlantTag == ".")
                        {
                            compareTally = compareTally.Remove(comparator - 1, 1);
                            compareLength--;
                            // Once no plants are left, the whole row is disabled and the W023_2
                            // message is raised.
                            if (compareTally.Length == 0)
                            {
                                if (disabledRowCollection[disabledTag] == null)
                                    disabledRowCollection.Add(aRow);
                                PimsMessage message = new PimsMessage("IDS_W023_2",
                                    new string[] { this.TableName },
                                    aRow.Name, "", new string[] { disabledTag, aRow.Name, this.TableName });
                                PimsSession.Singleton.PimsMessages.Add(message);
                            }
                            else
                            {
                                if (disabledRowCollection[disabledTag] == null)
                                    disabledRowCollection.Add(aRow);
                                // The reduced name joins material, user and the remaining plant
                                // characters, and is reported in the W023_4 message. Each removal
                                // that leaves plants adds one entry and one message;
                                // Dictionary.Add throws if two removals produce the same name.
                                string newName = Model.nameConcat(aRow.Material.Value, aRow.User.Value, compareTally);
                                Dema_write.Add(newName, aRow);
                                PimsMessage message = new PimsMessage("IDS_W023_4",
                                    new string[] { this.TableName },
                                    aRow.Name, "", new string[] { disabledTag, aRow.Name, newName, this.TableName });
                                PimsSession.Singleton.PimsMessages.Add(message);
                            }

                        }
                        else
                        {
                            comparator++;
                        }
                    }
                }

            }
            // Rows collected in this table are filtered out, and the collection is cleared so that
            // a later call starts empty.
            FilterDisabled();
            DisabledRows.Clear();
        }
        #endregion

        #region PIMS Table Data File Read, Validate, and Generate Methods

        /// <summary>
        /// Sanity checks auto-generated and user supplied data.
        /// Generates warning and error messages.
        /// </summary>
        /// <returns>Bool indicating success or failure.</returns>
        public override bool Validate()
        {
            // The DEMALLOCX copy is never validated on its own; the primary table validates it as
            // part of this method.
            if (TableName == TableConstants.DEMALLOCX)
                return true;

            // Returns early once validation has already been done, so the row expansion and the
            // ROWS coefficients below are not applied twice.
            if (IsValidated()) return true;
            bool retVal = false;
            // retVal starts as the base result and can only be set to false below; the ROWS-table
            // step at the end runs only if it is still true.
            retVal = base.Validate();
            PimsMessage message;

            // Validation needs the DEMALLOC table to be present in the model.
            if (!Model.HaveTable(TableConstants.DEMALLOC))
            {
                message = new PimsMessage("IDS_E295", new string[] { this.TableName }, "", "");
                return false;
            }

            PimsTable PlantGrpTable = Model.PLANTGRP;
            PimsTable DemandTable = Model.DEMAND;
            // Reads and expansion checks use the DEMALLOCX copy, while new rows are added to this
            // table. Iterating the copy means the rows added here do not change the collection
            // being looped over.
            PimsTable demAllocTable = Model.GetTable(TableConstants.DEMALLOCX);

            if (demAllocTable == null)
            {
                // A missing copy table is treated as a setup error and stops processing with an
                // exception rather than a message.
                throw new SystemException("Missing DEMALLOC copy table: " + TableConstants.DEMALLOCX + ".  " +
                                           "Model type is: " + Model.ModelType.ToString());
            }

            //Handle the case of material = RANGE(umit) and a multi plant rows
            foreach (PimsTableRow redRow in demAllocTable.Rows)
            {
                // First pass: turns RANGEU and multi-plant rows into one row per plant. Rows
                // without a material are user adjustments and are left for the second pass.
                if (redRow.Material.Value != null)
                {
                    //Check for RANGEU and create individual rows for each
                    if ((string)redRow.Material == Model.Keys[(Int32)PimsModelKeys.RANGEU])
                    {
                        // A RANGEU row fans out across every demand row with the same user.
                        // Example: a RANGEU row for user N and plants 1 and 2, with demand rows
                        // for GAS and DSL under user N, yields four rows: GAS/N/1, GAS/N/2,
                        // DSL/N/1 and DSL/N/2.
                        foreach (PimsTableRow rangeDemand in DemandTable.Rows)
                        {
                            if (redRow.User.Value == rangeDemand.User.Value)
                            {
                                foreach (string plant in redRow.Plant)
                                {
                                    string newName = Model.nameConcat(rangeDemand.Material.Value, redRow.User.Value, plant);
                                    //only if the row doesn't currently exist.
                                    if (demAllocTable.Rows[newName] == null)
                                    {
                                        PimsTableRow newRow = AddRow(newName, redRow.Text);
                                        foreach (PimsTableColumn rangeCols in redRow.SparseColumnEntries)
                                        {
                                            // Only entries actually present in the source row (the
                                            // sparse entries) are copied, so the generated rows
                                            // carry the same MIN, MAX, FIX and PRICE values as the
                                            // range row.
                                            newRow[rangeCols.Name] = redRow[rangeCols];
                                        }
                                    }
                                }
                            }
                        }
                        //And then get rid of the original row:
                        redRow.MarkRowForDelete = true;
                        // The original row is marked in both the copy and this table, so
                        // ClearDeletedRows removes it and the second pass skips it in the copy.
                        PimsTableRow delRow = this.Rows[redRow.Name];
                        delRow.MarkRowForDelete = true;
                    }
                    else if(redRow.Plant.Count > 1)
                    { //handle the case of a multi plant input
                        // A row listing several plants is split into one row per plant, named from
                        // material, user and plant, with its sparse entries copied across.
                        foreach (string plant in redRow.Plant)
                        {
                            string newName = Model.nameConcat(redRow.Material.Value, redRow.User.Value, plant);
                            if (demAllocTable.Rows[newName] == null)
                            {
                                PimsTableRow newRow = AddRow(newName, redRow.Text);
                                foreach (PimsTableColumn rangeCols in redRow.SparseColumnEntries)
                                {
                                    newRow[rangeCols.Name] = redRow[rangeCols];
                                }
                            }
                        }
                        //And then get rid of the original row:
                        redRow.MarkRowForDelete = true;
                        PimsTableRow delRow = this.Rows[redRow.Name];
                        delRow.MarkRowForDelete = true;
                    }
                }
            }

            // Second pass: checks every row that survived expansion, one at a time.
            foreach (PimsTableRow aRow in demAllocTable.Rows)
            {
                if (!aRow.MarkRowForDelete)
                {
                    //Reset Period Context
                    Model.PeriodContext = null;
                    PimsMarket market = null;
                    PimsModel model = null;
                    PimsDepot depot = null;

                    if (aRow.Material.Value != null)
                    {
                        if (aRow.User.Value != null)
                            market = Model.Tags.Markets(aRow.User.Value);
                        if (aRow.Plant.Value != null)
                        {
                            model = Model.Tags.Models(aRow.Plant.Value);
                            if (model == null)
                                depot = Model.Tags.Depots(aRow.Plant.Value);
                        }

                        //Already validated earlier
                        if ((string)aRow.Material == Model.Keys[(Int32)PimsModelKeys.RANGEU])
                        {
                            continue;
                        }

                        //Find the associated DemandRow to assist with other validations:
                        PimsTableRow demRow = null;
                        // Takes the first DEMAND row with the same material and user; the row is
                        // needed only to confirm that a matching demand exists.
                        foreach (PimsTableRow dRow in DemandTable.Rows)
                        {
                            if (aRow.Material.Value == dRow.Material.Value && aRow.User.Value == dRow.User.Value)
                            {
                                demRow = dRow;
                                break;
                            }
                        }

                        //check for null references in market and row and give one warning for both.
                        if (market == null || demRow == null)
                        {
                            retVal = false;
                            message = new PimsMessage("IDS_E105", new string[] { this.TableName },
                                aRow.Name, "", new string[] { aRow.Name });
                            PimsSession.Singleton.PimsMessages.Add(message);
                            continue;
                        }
                        else if (model == null && depot == null) // .Plant should have been parsed as a legit Row Index
                        {
                            retVal = false;
                            message = new PimsMessage("IDS_E106", new string[] { this.TableName },
                                aRow.Name, "", new string[] { aRow.Name });
                            PimsSession.Singleton.PimsMessages.Add(message);
                            continue;
                        }
                        else
                        {
                            //register the material table reference with the depot or the model
                            if (depot != null)
                                depot.Tags.AddMaterialTableReference(aRow.Material.Value, this);
                            else
                                model.Tags.AddMaterialTableReference(aRow.Material.Value, this);
                        }
                    }
                    else // .Material == null means no Material tag was not given and it is an adjustment on USER 
                    {
                        // check if the tag matches a USER in PLANTGRP
                        bool NoTagMatchInPlantgrp = true;
                        // A row without a material is valid only if its user names a PLANTGRP row,
                        // since Generate builds the total-sale constraint for it from that row.
                        if (aRow.User != null && PlantGrpTable != null)
                        {
                            foreach (PimsTableRow plaRow in PlantGrpTable.Rows)
                            {
                                if (plaRow.Name == aRow.User.Value) { NoTagMatchInPlantgrp = false; break; }
                            }
                        }

                        // mark row for deletion if the tag isn't a MARKET
                        if (NoTagMatchInPlantgrp)
                        {
                            // An unmatched user-only row gives the W713 message, sets retVal false
                            // and marks this table's row for deletion, so it is dropped by
                            // ClearDeletedRows.
                            retVal = false;
                            message = new PimsMessage("IDS_W713", new String[] { this.TableName },
                                aRow.Name, "", new String[] { aRow.User.Value});
                            PimsSession.Singleton.PimsMessages.Add(message);
                            PimsTableRow delRow = this.Rows[aRow.Name];
                            delRow.MarkRowForDelete = true;
                            continue;
                        }
                    }

                    // Do the FIX/MIN/MAX Validation for Periodic Case once on ALL Locals before handling globals
                    foreach (PimsPeriod pPeriod in Model.Tags.PeriodTagList)
                    {
                        // Setting PeriodContext before reading FIX, MIN and MAX makes each pass of
                        // the loop check the values for that period.
                        Model.PeriodContext = pPeriod;
                        double fix = aRow.FIX;

                        // A FIX value makes sure MIN and MAX columns exist, then overwrites both
                        // with FIX. Example: MIN 5, MAX 8 and FIX 10 raises W363 because MAX is
                        // below FIX, and MIN and MAX both become 10.
                        if (fix != EMPTYVAL)
                        {
                            PimsTableColumn column1 = AddColumn(FC.MIN, true);
                            PimsTableColumn column2 = AddColumn(FC.MAX, true);

                            //Check for extreme bounds settings
                            if ((aRow.MAX != EMPTYVAL && aRow.MAX < fix) || (aRow.MIN != EMPTYVAL && aRow.MIN > fix))
                            {
                                // Periodic models get the _1 message variant, which also names the
                                // period.
                                if (Model.IsPeriodic)
                                {
                                    message = new PimsMessage("IDS_W363_1", new string[] { this.TableName },
                                                              aRow.Name, "", new string[] 
                                                              {aRow.Name, pPeriod.PeriodName, this.TableName});
                                }
                                else
                                {
                                    message = new PimsMessage("IDS_W363", new string[] { this.TableName},
                                        aRow.Name, "", new string[] { aRow.Name, this.TableName});
                                }
                                PimsSession.Singleton.PimsMessages.Add(message);
                            }

                            aRow[column1] = fix;
                            aRow[column2] = fix;
                        }

                        //Check for MIN > MAX
                        double min = aRow.MIN;

                        // An empty MIN counts as zero for this check, so an empty MIN with a MAX
                        // of -2 still counts as MIN above MAX.
                        if (min == EMPTYVAL)
                        {
                            min = 0.0;
                        }
                        // MIN above MAX is an error and sets retVal false. Example: MIN 10 and MAX
                        // 4 raises E152, or E152_1 with the period name in periodic models.
                        if (min > aRow.MAX)
                        {
                            retVal = false;
                            if (Model.IsPeriodic)
                            {
                                message = new PimsMessage("IDS_E152_1", new String[] { this.TableName },
                                   aRow.Name, "", new string[] { aRow.Name, pPeriod.PeriodName, this.TableName});
                            }
                            else
                            {
                                message = new PimsMessage("IDS_E152", new String[] { this.TableName},
                                    aRow.Name, "", new string[] { aRow.Name, this.TableName});
                            }
                            
                            PimsSession.Singleton.PimsMessages.Add(message);
                            PimsTableRow delRow = this.Rows[aRow.Name];
                        }
                    } //Period Context
                    //Reset PeriodContext:
                    m_ParentModel.PeriodContext = null;
                }
            }

            //Clear any rows deleted from the one to plant replacement loop
            ClearDeletedRows();

            //Validate the Row and ColTags, and stick them in the translog
            ParseRowColTags();


            //Global Adjustments to Intermediates (AITMXX) Rows if SPlant is an XLPModel and Material is Not Null.

            if (retVal)
            {
                // Runs only when every check passed. For each allocated material that is a VPOOL
                // row in a plant's XLP model, it adds a row to the ROWS table linking that pool to
                // the demand column.
                PimsTable aitmTable = Model.ROWS;

                foreach (PimsTableRow demAllocRow in this.Rows)
                {
                    // RANGEU rows are excluded, and after expansion every remaining row has one
                    // plant, so the plant loop normally runs once.
                    if (demAllocRow.Material.Value!=null && (string)demAllocRow.Material != Model.Keys[(Int32)PimsModelKeys.RANGEU])
                    {
                        foreach (string plant in demAllocRow.Plant)
                        {
                            //cross check that there is a XLPModel with that name
                            PimsModel refMod = Model.Tags.Models(plant);

                            // Plants that are depots have no Models entry and are skipped here.
                            if (refMod != null)
                            {
                                // it is the VPOOL table in the XLPModel, so see if input material exists in pool
                                PimsTable xlPpoolTable = refMod.VPOOL;
                                if (xlPpoolTable != null)
                                {
                                    // The material must exist as a row of the plant model's VPOOL
                                    // table; otherwise nothing is added for this plant.
                                    PimsTableRow poolRow = xlPpoolTable.Rows[(string)demAllocRow.Material];
                                    //First check if the extended material is a valid POOL row
                                    if (poolRow != null)
                                    {
                                        PimsTableRow sellRow = null; 
                                        // The VPNOT table's SELL row, if present, can switch pool
                                        // columns off: a column whose SELL entry is 0 adds
                                        // nothing.
                                        PimsTable notesTable = refMod.GetTable(TableConstants.VPNOT);
                                        if (notesTable != null)
                                            sellRow = notesTable.Rows[TableConstants.SELL];

                                        foreach (PimsTableColumn poolColumn in xlPpoolTable.Columns)
                                        {
                                            // Only pool columns whose entry differs from 1E+30
                                            // take part.
                                            if (poolRow[poolColumn] != 1E+30)
                                            {
                                                if (sellRow == null || sellRow[poolColumn] != 0.0)
                                                {
                                                    // The row name is "E", the lower-cased pool name,
                                                    // the pool column and the plant model name joined
                                                    // together, so each pool column of each plant gets
                                                    // its own row.
                                                    string newXLProwName = Model.nameConcat(
                                                        "E", poolRow.Name.ToLower(),
                                                        poolColumn.Name, refMod.Name);

                                                    aitmTable.AddRow(newXLProwName);
                                                    // The column is the DMNDPERGZ-prefixed material,
                                                    // user and plant name. Unlike the Generate variable
                                                    // it has no period part.
                                                    string newXLPcolName = Model.nameConcat(
                                                                    Model.KeyTable.LPColumnPrefixTable[(Int32)PimsModelKeys.DMNDPERGZ],
                                                                    (string)demAllocRow.Material,
                                                                    demAllocRow.User.Value, plant);
                                                
                                                    aitmTable.AddColumn(newXLPcolName);

                                                    PimsMaterial mat = refMod.Tags.Materials(poolRow.Name);
                                                    // XVTW is the default weight; GVTW replaces it when
                                                    // the material is a gas. It is used only in the
                                                    // recursion case below.
                                                    double globalVtw = m_ParentModel.Settings.XVTW;
                                                    if (mat != null && mat.IsGas)
                                                    {
                                                        globalVtw = m_ParentModel.Settings.GVTW;
                                                    }
                                                    
                                                    // In a volume-basis plant, for a material whose
                                                    // ISell is 0 or less, the coefficient comes from the
                                                    // material's VTW or from its SPG recursion. Every
                                                    // other case gets a coefficient of 1.
                                                    if(refMod.Settings.VolumeBasis && mat != null && mat.ISell <= 0)
                                                    {
                                                        PimsRecursion rec = refMod.GetRecursion(TableConstants.SPG_T, poolRow.Name);
                                                        if (rec == null)
                                                        {
                                                            // Without an SPG recursion the material's own VTW is
                                                            // the coefficient. mat cannot be null here because
                                                            // the condition above checks it.
                                                            aitmTable[newXLProwName, newXLPcolName] = mat.VTW;
                                                        }
                                                        else
                                                        {
                                                            // With an SPG recursion, the row gets a second
                                                            // column, the recursion's XLP variable at period
                                                            // index 0, carrying globalVtw.
                                                            XLPVariable vol = rec.GetXlpVar(refMod, 0);

                                                            aitmTable[newXLProwName, newXLPcolName] = 777;
                                                            newXLPcolName = vol.Name;
                                                            aitmTable.AddColumn(newXLPcolName);
                                                            aitmTable[newXLProwName, newXLPcolName] = globalVtw;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        aitmTable[newXLProwName, newXLPcolName] = 1;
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

            return retVal;
        }

        /// <summary>
        /// Adds enabled PIMS table entries to the XLP data structure.
        /// Generates XLP variables and constraints.
        /// </summary>
        /// <returns>Bool indicating success or failure.</returns>
        public override bool Generate()
        {
            // retVal is the base result and is returned unchanged; nothing below changes it.
            bool retVal = false;
            retVal = base.Generate();

            string varname;
            PimsTable PlantGrpTable = Model.PLANTGRP;
            PimsTable DemandTable = Model.DEMAND;

            foreach (PimsTableRow aRow in Rows)
            {
                // per is the 0-based index of the current period in PeriodTagList and is
                // incremented at the bottom of the period loop, so it selects the balance
                // equations, prices and objective rows for that period.
                int per = 0;
                PimsMaterial actMat = null;
                XLPVariable mixVol = null;

                if (aRow.Material.Value != null)
                {
                    // actMat stays null both for user-only rows and for material tags with no
                    // Materials entry, such as RANGEU; both go to the PLANTGRP branch below.
                    actMat = Model.Tags.Materials((string)aRow.Material);
                }
                foreach (PimsPeriod pPeriod in Model.Tags.PeriodTagList)
                {

                    // Each period sets PeriodContext before MIN, MAX, FIX and PRICE are read for
                    // this row.
                    Model.PeriodContext = pPeriod;

                    if (actMat == null) //Handle case where material is a master of some sort i.e. RANGE: for min total sales and the row has a user.
                    {
                        //Check that the user provided panned out
                        if (aRow.User.Value != null && PlantGrpTable != null)
                        {
                            PimsTableRow plantGrpUserRow = null;

                            // Finds the PLANTGRP row named by the user; rows whose user has no
                            // PLANTGRP entry produce nothing.
                            foreach (PimsTableRow pgRow in PlantGrpTable.Rows)
                            { 
                                if (pgRow.Name == aRow.User.Value)
                                {
                                    plantGrpUserRow = pgRow;
                                    break;
                                }
                            }
                            if (plantGrpUserRow != null)
                            {
                                XLPVariable XUnitSale;
                                XLPEquation aRowEqn;

                                // The total-sale variable is the DMARX prefix followed by the row
                                // name and the period.
                                varname = Model.nameConcat(
                                    Model.KeyTable.LPColumnPrefixTable[(Int32)PimsModelKeys.DMARX],
                                    Model.nameConcat(aRow.Name, pPeriod.PeriodName));

                                XUnitSale = Model.pXLP.GetXLPVariable(varname);

                                // MIN and MAX set the bounds one at a time, and FIX then overrides
                                // both bounds and the value. Example: MIN 2, MAX 9 and FIX 5 leave
                                // both bounds at 5.
                                if (aRow.MIN != EMPTYVAL)
                                {
                                    XUnitSale.LowerBnd = aRow.MIN;
                                }
                                if (aRow.MAX != EMPTYVAL)
                                {
                                    XUnitSale.UpperBnd = aRow.MAX;
                                }

                                if (aRow.FIX != EMPTYVAL)
                                {
                                    XUnitSale.LowerBnd = aRow.FIX;
                                    XUnitSale.UpperBnd = aRow.FIX;
                                    XUnitSale.Value = aRow.FIX;
                                }

                                //Add X_Var_Name = 1 to this equation
                                aRowEqn = Model.pXLP.MakeAddReturnEquation(varname);
                                aRowEqn.Type = (Int32)ROWTYPE.E;
                                Model.NewXLPLinearNonZero(aRowEqn, XUnitSale, 1.0);

                                //This links up with the allocation columns of the matching material and plant.
                                foreach (PimsTableColumn colPkg in plantGrpUserRow.SparseColumnEntries)
                                {
                                    //on material
                                    foreach (PimsTableRow dmallocRow in Model.DEMALLOC.Rows.RowList)
                                    {
                                        if (dmallocRow.Material.Value == colPkg.Field[0] && dmallocRow.Plant.Value == colPkg.Field[1])
                                        {
                                            // The allocation variable name joins material, user,
                                            // period and plant after the DMNDPERGZ prefix. The
                                            // material-set branch builds the same name, which is
                                            // how the two branches refer to the same variable.
                                            XUnitSale = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(
                                                Model.KeyTable.LPColumnPrefixTable[(Int32)PimsModelKeys.DMNDPERGZ],
                                                colPkg.Material.Value, dmallocRow.User.Value, pPeriod.PeriodName, colPkg.Plant.Value));

                                            Model.NewXLPLinearNonZero(aRowEqn, XUnitSale, -1.0);
                                        }
                                    }
                                }
                            }
                        }

                    }
                    else //Handle case where Material is Set.
                    {
                        // Each plant of a material row gets its own sale variable, balance term
                        // and price terms.
                        foreach (string strModel in aRow.Plant)
                        {
                            PimsMaterial refMatl = null;
                            PimsDepot refDepot = null;

                            PimsModel refModel = Model.Tags.Models(strModel);

                            if (refModel == null)
                            {
                                refDepot = Model.Tags.Depots(strModel);
                            }
                            else
                            {
                                //using local tags to account for segregations.
                                refMatl = refModel.Tags.Materials(Model.GetLocalTag(actMat.Name, refModel));
                            }

                            if (refModel != null || refDepot != null)
                            {
                                // Depot plants look up the material by its global name.
                                if (refMatl == null && refDepot != null)
                                {
                                    refMatl = refDepot.Tags.Materials(actMat.Name);
                                }

                                // Plants where the material is not found, or where the material's
                                // IVol is -99, get no variable or terms.
                                if (actMat != null && refMatl != null && refMatl.IVol != -99)
                                {
                                    // XVTW is the default weight and GVTW replaces it for gas
                                    // materials; it is used for the bilinear terms below.
                                    double globalVtw = m_ParentModel.Settings.XVTW;
                                    if (refMatl.IsGas)
                                    {
                                        globalVtw = m_ParentModel.Settings.GVTW;
                                    }

                                    // The suffix joins material, user, period and plant, and the
                                    // DMNDPERGZ prefix makes the name of the variable this plant's
                                    // sale quantity goes into.
                                    varname = Model.nameConcat(actMat.Name, aRow.User.Value, pPeriod.PeriodName, strModel);
                                    //The link to the Sale tables
                                    XLPVariable XUnitSale = Model.pXLP.GetXLPVariable(Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[(Int32)PimsModelKeys.DMNDPERGZ], varname));

                                    //set the bounds to be specified min and max values
                                    if (aRow.MIN != EMPTYVAL)
                                    {
                                        XUnitSale.LowerBnd = aRow.MIN;
                                    }
                                    if (aRow.MAX != EMPTYVAL)
                                    {
                                        XUnitSale.UpperBnd = aRow.MAX;
                                    }

                                    //The variable bounds are fixed to the specified value.
                                    if (aRow.FIX != EMPTYVAL)
                                    {
                                        XUnitSale.LowerBnd = aRow.FIX;
                                        XUnitSale.UpperBnd = aRow.FIX;
                                        XUnitSale.Value = aRow.FIX;
                                    }

                                    //Get the Balance equation for the correct DCMD-MAT-USER variable.
                                    //for each material tag plant row, up dated the balance:
                                    // (MATERIAL)=(USER)+L(PLANT)X(DCMD, USER, TRM, PLANT) - XP(DCMD, USER, TRM, PLANT) = 0
                                    XLPEquation bRowEqn = Model.pXLP.FindEquationObject(
                                        Model.nameConcat(Model.KeyTable.LPRowPrefixTable[(Int32)PimsModelKeys.MTBLEQ], actMat.Name, aRow.User.Value, pPeriod.PeriodName));

                                    //One balance eqn per Material-Market instance.
                                    if (bRowEqn == null)
                                    {
                                        // The balance row is keyed by material, user and period,
                                        // so every plant allocating the same material to the same
                                        // market adds its variable to one equality row, each with
                                        // coefficient -1.
                                        bRowEqn = Model.pXLP.MakeAddReturnEquation(
                                        Model.nameConcat(Model.KeyTable.LPRowPrefixTable[(Int32)PimsModelKeys.MTBLEQ], actMat.Name, aRow.User.Value, pPeriod.PeriodName));
                                        bRowEqn.Type = (Int32)ROWTYPE.E;
                                    }

                                    Model.NewXLPLinearNonZero(bRowEqn, XUnitSale, -1.0);

                                    PimsSellByMarket demSellBy = null;

                                    //The nullable prices.
                                    double aRowPrice = aRow[Model.Keys[(Int32)PimsModelKeys.PRICE]];
                                    double refPrice = EMPTYVAL;

                                    //Simple case:
                                    if (refModel == null)
                                    {
                                        //No plant so simply add this logic to include it in the balance
                                        Model.NewXLPLinearNonZero(refMatl.GetBalanceEqn(Model, per), XUnitSale, 1.0);
                                    }
                                    else
                                    {
                                        //There is a plant, so do the logic to check what is [sold and puchased]
                                        //here and how.

                                        bool DataOpsOK = true;
                                        // mixRatio is the factor used to add the sale into the
                                        // plant's balance equation. It stays 1.0 when the market
                                        // and the plant material use the same basis (ISell equals
                                        // IVol).
                                        double mixRatio = 1.0;

                                        // With no ISellByMarket entry for this user, nothing is
                                        // added to the plant balance and refPrice stays empty, so
                                        // only the row's own price can apply.
                                        if (actMat.ISellByMarket.TryGetValue(aRow.User.Value, out demSellBy))
                                        {
                                            //Rhs of the Mixing or Columetric mix issue.
                                            if (demSellBy.ISell != refMatl.IVol)
                                            {
                                                // A basis mismatch is converted only when automatic
                                                // mixed weight/volume is on; otherwise E732 is
                                                // raised and the sale is still added with ratio 1.0.
                                                if (Model.Settings.AutomateMixedWeightVolOn)
                                                {
                                                    PimsRecursion refRec = refModel.GetRecursion(TableConstants.SPG_T, refMatl.Name);
                                                    if (refRec != null)
                                                        mixVol = refRec.GetXlpVar(refModel, per);

                                                    // A positive ISell uses ratio VTW; otherwise the
                                                    // ratio is 1/VTW. Example: VTW 0.8 gives 0.8 in the
                                                    // first case and 1.25 in the second.
                                                    if (demSellBy.ISell > 0)
                                                    {
                                                        if (refRec == null)
                                                        {
                                                            mixRatio = refMatl.VTW;
                                                        }
                                                        else
                                                        {
                                                            // With an SPG recursion the conversion becomes a
                                                            // bilinear term on the recursion variable, so
                                                            // DataOpsOK is cleared to keep the linear term from
                                                            // being added as well.
                                                            DataOpsOK = false;
                                                            mixRatio = globalVtw;
                                                            Model.AddBilinearTerm(refMatl.GetBalanceEqn(refModel, per), XUnitSale, mixVol, mixRatio);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (refRec == null)
                                                        {
                                                            mixRatio = 1.0 / refMatl.VTW;
                                                        }
                                                        else
                                                        {
                                                            DataOpsOK = false;
                                                            mixRatio = 1.0 / globalVtw;

                                                            // The other direction uses the recursion's inverse
                                                            // variable with 1/globalVtw.
                                                            PimsRecursion invRef = refRec.GetRecInverse(refModel);

                                                            XLPVariable invVol = invRef.GetXlpVar(refModel, per);

                                                            Model.AddBilinearTerm(refMatl.GetBalanceEqn(refModel, per), XUnitSale, invVol, mixRatio);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    PimsMessage message1 = new PimsMessage("IDS_E732", new String[] { this.TableName },
                                                        aRow.Name, "", new String[] { actMat.Name, aRow.User.Value, refModel.Name });
                                                    PimsSession.Singleton.PimsMessages.Add(message1);
                                                }
                                            }

                                            //Add this term to flow over to the XLP model where its Sale's balance will take account of it.
                                            if (DataOpsOK)
                                                Model.NewXLPLinearNonZero(refMatl.GetBalanceEqn(refModel, per), XUnitSale, mixRatio);

                                            // The market's extended price for this period index
                                            // comes from the sell-by entry.
                                            refPrice = demSellBy.dVprice[per];

                                            //Expand the extended price for the market if one is given.
                                            if (refPrice != EMPTYVAL && demSellBy.ISell == 0)
                                            {
                                                PimsRecursion refRec = refModel.GetRecursion(TableConstants.SPG_T, refMatl.Name);
                                                double noteCost = refPrice; //default

                                                if (aRowPrice != EMPTYVAL)
                                                {
                                                    noteCost = refPrice - aRowPrice;
                                                }

                                                if (refRec == null)
                                                {
                                                    //no SPG use normal linear uplift on extended price.
                                                    if (!Model.IsPeriodic)
                                                    {
                                                        Model.NewXLPLinearNonZero(MainModel.ObjEqns[per], XUnitSale, noteCost / refMatl.VTW);

                                                        // MINOBJ also gets the term when it exists, unless
                                                        // the market's dGroup is 99.
                                                        XLPEquation minObj = Model.pXLP.FindEquationObject(FC.MINOBJ);
                                                        if (minObj != null)
                                                        {
                                                            if (demSellBy.dGroup != 99)
                                                                Model.NewXLPLinearNonZero(minObj, XUnitSale, noteCost / refMatl.VTW);

                                                        }

                                                    }
                                                    else
                                                    {
                                                        Model.NewXLPLinearNonZero(MainModel.ObjEqns[per + 1], XUnitSale, noteCost / refMatl.VTW);
                                                    }
                                                }
                                                else
                                                {
                                                    //create a constraint row, add the volume to it, then multiple the extended price amount by this.
                                                    XLPEquation dvPriceRow = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(
                                                                            TableConstants.EXXX, actMat.Name, aRow.User.Value, pPeriod.PeriodName, strModel));
                                                    dvPriceRow.RHS = 0.0;
                                                    Model.NewXLPLinearNonZero(dvPriceRow, XUnitSale, -noteCost);

                                                    //The new objective variable, only created once.
                                                    XLPVariable dvObjVar = Model.pXLP.FindVariableObject(Model.nameConcat(
                                                                             TableConstants.SZZZ, actMat.Name, aRow.User.Value, pPeriod.PeriodName, strModel));
                                                    // The SZZZ variable name includes material, user,
                                                    // period and plant, so the null check makes sure the
                                                    // bilinear term, the bounds and the objective
                                                    // entries are added only the first time that name
                                                    // appears.
                                                    if (dvObjVar == null)
                                                    {
                                                        XLPVariable dvPriceRec = refRec.GetXlpVar(refModel, per);

                                                        dvObjVar = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(
                                                                   TableConstants.SZZZ, actMat.Name, aRow.User.Value, pPeriod.PeriodName, strModel));

                                                        Model.AddBilinearTerm(dvPriceRow, dvPriceRec, dvObjVar, globalVtw);

                                                        // The objective variable is bounded from 0 to 1e+20
                                                        // and enters the objective with coefficient 1.
                                                        dvObjVar.LowerBnd = 0;
                                                        dvObjVar.UpperBnd = 1e+20;

                                                        if (!Model.IsPeriodic)
                                                        {
                                                            Model.NewXLPLinearNonZero(MainModel.ObjEqns[per], dvObjVar, 1.0);

                                                            XLPEquation minObj = Model.pXLP.FindEquationObject(FC.MINOBJ);
                                                            if (minObj != null)
                                                            {
                                                                if (demSellBy.dGroup != 99)
                                                                    Model.NewXLPLinearNonZero(minObj, dvObjVar, 1.0);
                                                            }

                                                        }
                                                        else
                                                        {
                                                            Model.NewXLPLinearNonZero(MainModel.ObjEqns[per + 1], dvObjVar, 1.0);
                                                        }

                                                    }
                                                }
                                                
                                            }
                                        }
                                    }

                                    //process the sell price (if any)
                                    if (aRowPrice != EMPTYVAL)
                                    {
                                        //only add this term to the objective if there is no extended price
                                        //or the market sells by the same basis.
                                        if (refPrice == EMPTYVAL || (demSellBy != null && demSellBy.ISell != 0))
                                        {
                                            if (!Model.IsPeriodic)
                                            {
                                                Model.NewXLPLinearNonZero(MainModel.ObjEqns[per], XUnitSale, -aRowPrice);

                                                XLPEquation minObj = Model.pXLP.FindEquationObject(FC.MINOBJ);
                                                // Here the MINOBJ exclusion uses the row's GROUP
                                                // column rather than the market's dGroup used in the
                                                // extended-price path.
                                                if (aRow["GROUP"] != 99)
                                                    Model.NewXLPLinearNonZero(minObj, XUnitSale, -aRowPrice);

                                            }
                                            else
                                            {
                                                Model.NewXLPLinearNonZero(MainModel.ObjEqns[per + 1], XUnitSale, -aRowPrice);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    } //Plant != NULL and Material != NULL Case

                    // Advancing per at the end of each period keeps it equal to the period's
                    // position in PeriodTagList for the next pass.
                    per++; //increment period counter.
                } //End period Loop!
            } //End Demand Row

            return retVal;
        }


        #endregion
    }
}
