/*
 * Handles the PROCLIM table of a PIMS model. It splits row and column tags into key, quality,
 * material, user, plant and period fields, and validates the rows. It copies limits into the
 * matching plant models and builds Z, E, G and L entries in the ROWS table, then turns case edits
 * into matrix edits. ParseRowColTags runs the base parsing and then ProcessPeriodicity. Validate
 * moves the model's PeriodContext through every period and sets it back to null afterwards. Modify
 * compares each row with its namesake in orgTable and queues coefficient, equation-type and
 * penalty edits on the case's CaseMgr, calling AddPenaltyStructures when limit penalties are
 * switched on.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// This is PimsTablePROCLIM class (inherited from PimsTableStandard)
    /// This class implements all Rows and Columns tags processing methods for PROCLIM table
    /// and creates, validates and manipulates all ROWS and ColumnTagList tags inside it ROWS table
    /// Finally it modifies Matrix for case
    /// </summary>
    public class PimsTablePROCLIM : PimsTableStandard
    {
        /// <summary>
        /// Positions in m_ParentModel.Keys from which key strings are read. KEY_INDEX_PROCLIM also
        /// becomes the RowTypeCode of each parsed row. The MIN, MAX, PENALTY and REPORT indices
        /// become column type codes through systemColumnKeys.
        /// </summary>
        private const int KEY_INDEX_PROCLIM = 62;
        private const int KEY_INDEX_PROCLIM_USER = 48;
        private const int KEY_INDEX_MIN = 23;
        private const int KEY_INDEX_MAX = 22;
        private const int KEY_INDEX_PENALTY = 56;
        private const int KEY_INDEX_REPORT = 35;
        /// <summary>
        /// Column names used with the row string indexer. In Modify the same text followed by a
        /// period name, as MAX with period A giving MAXA, addresses that period's column.
        /// </summary>
        private const string COLUMN_MIN = "MIN";
        private const string COLUMN_MAX = "MAX";
        private const string COLUMN_PENALTY = "PENALTY";

        /// <summary>
        /// PimsTablePROCLIM constructor
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="Data"></param>
        public PimsTablePROCLIM(PimsModel Model, System.Array Data) : base(Model, PimsModel.TABLE_PROCLIM, Data)
        {
        }
        /// <summary>
        /// Parameterless constructor used by ReplicateTable to create the empty PROCLIM instance
        /// that the base class then fills.
        /// </summary>
        protected PimsTablePROCLIM()
            : base()
        {
        }
        /// <summary>
        /// Clone (replicate) this object
        /// </summary>
        /// <param name="replicaName"></param>
        /// <returns></returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            //Create clone of corresponding class and call base clone method that fill it with data from this instance
            m_Clone = new PimsTablePROCLIM();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// implementation of pure virtual method of PimsTable to parse COLUMNS tag of table
        /// </summary>
        /// <param name="pCol">received PimsTableColumn object for further processing</param>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            // call base method
            base.ParseColumnTag(pCol);

            // In extended-tag mode the column tag is already split into fields, so only the first
            // field is matched against the system column keys. Otherwise the single column name
            // has to be split here.
            if (MainModel.Settings.ExtendedTags)
            {
                // Only a known key gets a SystemKey and ColumnTypeCode; a second field, when
                // present, is taken as the column's period.
                if (systemColumnKeys.ContainsKey(pCol.Field[0]))
                {
                    pCol.SystemKey.Value = pCol.Field[0];
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                    if (pCol.Field.Count > 1)
                        pCol.Period.Value = pCol.Field[1];
                }
            }
            else
            {
                // A name exactly equal to a key is a system column without a period: the key
                // becomes its added field and its SystemKey.
                if (systemColumnKeys.ContainsKey(pCol.Name))
                {
                    pCol.Field.Add(pCol.Name);
                    pCol.SystemKey.Value = pCol.Name;
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                }
                else
                {
                    // Otherwise each key is tried as a case-sensitive prefix under the model's
                    // English culture, and the first match ends the search. The rest of the name
                    // becomes the period. For a key K and a column named K3, the key K is added as
                    // a field, SystemKey is K, and Period and Field[1] are 3.
                    string systemKey = pCol.Name;
                    foreach (string key in systemColumnKeys.Keys)
                    {
                        if (systemKey.StartsWith(key, false, m_ParentModel.englishCulture))
                        {
                            pCol.Field.Add(key);
                            pCol.SystemKey.Value = key;
                            pCol.ColumnTypeCode = (int)systemColumnKeys[key];
                            pCol.Period.Value = pCol.Name.Substring(key.Length);
                            pCol.Field[1] = pCol.Period.Value;
                            break;
                        }
                    }
                    // A ColumnTypeCode still at -1 means no key matched. The whole name is
                    // appended as a field, so user columns still carry their name in Field.
                    if (pCol.ColumnTypeCode == -1)
                    { // unknown or user columns
                        pCol.Field.Add(pCol.Name);
                    }
                }
            }
        }

        /// <summary>
        /// implementation of pure virtual method of PimsTable to parse ROWS tag of table
        /// </summary>
        /// <param name="pRow">received PimsTableRow object for further processing</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // call base method

            base.ParseRowTag(pRow);

            // The row key string comes from the model's key list. Every row parsed here gets it as
            // SystemKey and gets KEY_INDEX_PROCLIM as RowTypeCode, in both tag modes.
            string systemKey = m_ParentModel.Keys[KEY_INDEX_PROCLIM];
            if (MainModel.Settings.ExtendedTags)
            {
                // Field[0] is set to the key here, so every row in extended mode takes the PROCLIM
                // branch below.
                pRow.Field[0] = systemKey;
                if (pRow.Field[0] == systemKey)
                {//a PROCLIM row
                    pRow.SystemKey.Add(systemKey);
                    pRow.RowTypeCode = KEY_INDEX_PROCLIM;

                    // The number of fields decides how the rest is read. Two fields give a user.
                    // Three give quality and material, or two users, depending on PimsMode. Four
                    // give quality, material and plant. Any other count adds nothing to these
                    // lists.
                    switch (pRow.Field.Count)
                    {
                        case 2:     //PROCLIM User
                            pRow.User.Add(pRow.Field[1]);
                            break;
                        case 3:     // PIMS 2-model (PROCLIM Quality Material) can share tag with  PROCLIM User plant
                            // Modes 0 and 1 read a three-field tag as quality and material, and
                            // modes 2 and 3 read it as two user entries. Any other mode adds
                            // nothing for a three-field tag.
                            switch (MainModel.Settings.PimsMode)
                            {
                                case 0:
                                case 1:
                                    {
                                        pRow.Quality.Add(pRow.Field[1]);
                                        pRow.Material.Add(pRow.Field[2]);
                                        break;
                                    }
                                case 2:
                                case 3:
                                    {
                                        pRow.User.Add(pRow.Field[1]);
                                        pRow.User.Add(pRow.Field[2]);
                                        break;
                                    }
                            }
                            break;
                        case 4:     //PROCLIM Quality Material Plant
                            pRow.Quality.Add(pRow.Field[1]);
                            pRow.Material.Add(pRow.Field[2]);
                            pRow.Plant.Add(pRow.Field[3]);
                            break;
                    }
                }
            }
            else
            {
                // Without extended tags the name holds everything. The key is added as a field,
                // and the text after the key's length is split further according to the length of
                // the whole name.
                pRow.Field.Add(systemKey);
                pRow.SystemKey.Add(systemKey);
                pRow.RowTypeCode = KEY_INDEX_PROCLIM;

                string rowKey = pRow.Name.Substring(systemKey.Length);
                // Cases are chosen by the full name length, not by the length of the remainder.
                // Length 4 keeps the whole remainder as the user. Length 5 takes its first three
                // characters as the user and the rest as the plant. Length 7 cuts it into quality
                // and material at character 3. Length 8 cuts it into quality, material and plant
                // at characters 3 and 6. Other lengths add no further fields.
                switch (pRow.Name.Length)
                {
                    case 4:     //PROCLIM
                        {
                            pRow.Field.Add(rowKey);
                            pRow.User.Add(rowKey);
                        }
                        break;
                    case 5:     //PROCLIM1
                        {
                            pRow.Field.Add(rowKey.Substring(0, 3));
                            pRow.Field.Add(rowKey.Substring(3));
                            pRow.User.Add(pRow.Field[1]);
                            pRow.Plant.Add(pRow.Field[2]);
                        }
                        break;
                    case 7:    //PROCLIM-00-00
                        {
                            pRow.Field.Add(rowKey.Substring(0, 3));
                            pRow.Field.Add(rowKey.Substring(3));
                            pRow.Quality.Add(pRow.Field[1]);
                            pRow.Material.Add(pRow.Field[2]);
                        }
                        break;
                    case 8:    //PROCLIM-00-00-00
                        {
                            pRow.Field.Add(rowKey.Substring(0, 3));
                            pRow.Field.Add(rowKey.Substring(3, 3));
                            pRow.Field.Add(rowKey.Substring(6));
                            pRow.Quality.Add(pRow.Field[1]);
                            pRow.Material.Add(pRow.Field[2]);
                            pRow.Plant.Add(pRow.Field[3]);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// implementation of pure virtual method of PimsTable to parse ROWS and COLUMNS records for this table.
        /// PROCLIM-type table after prasing all ROWS records loops while all processed rows will be removed
        /// due to bad period tag in it record name. So this method calls ProcessPeriodicity() to
        /// analyze and process periodicity of rows and columns
        /// </summary>
        public override void ParseRowColTags()
        {
            // call base method
            base.ParseRowColTags();

            // analyze records periodicity
            ProcessPeriodicity();
        }
        /// <summary>
        /// Method inherited from PimslTableStandard
        /// Provides additional keys to this table records
        /// </summary>
        public override void LoadSystemKeys()
        {
            // The four column keys are read from the model's key list by index and registered
            // together with that index. ParseColumnTag later stores the index as the column's
            // ColumnTypeCode.
            ArrayList tags = new ArrayList();
            tags.Add(KEY_INDEX_MIN);
            tags.Add(KEY_INDEX_MAX);
            tags.Add(KEY_INDEX_PENALTY);
            tags.Add(KEY_INDEX_REPORT);
            // load the extra keys to the table's list for column analysis.
            foreach (int index in tags)
                systemColumnKeys.Add(m_ParentModel.Keys[index], index);

            // Only the MIN, MAX and PENALTY keys are placed in modifySet. REPORT is recognised as
            // a column key but is left out of this set.
            modifySet.Add(m_ParentModel.Keys[KEY_INDEX_MIN]);
            modifySet.Add(m_ParentModel.Keys[KEY_INDEX_MAX]);
            modifySet.Add(m_ParentModel.Keys[KEY_INDEX_PENALTY]);
        }
        /// <summary>
        /// Method validates table data and may be redefined in inherited classes
        /// </summary>
        /// <returns>true if all contraints fulfiled, false otherwise</returns>
        public override bool Validate()
        {
            // The base result is kept and is only turned to false by the checks below. The
            // short-name warning and a negative REPORT skip a row without changing it.
            bool bVal = base.Validate();

            // With no rows there is nothing to check, and the REPORT column is not added.
            if (Rows.RowList.Count == 0)
                return bVal;

            PimsMessage msg;
            double min, max;

            // keep the list of established PROCLIM models in that a periodic column has been already added
            // to avoid repeating the action
            ArrayList models = new ArrayList(this.Model.Tags.ModelTagList.Count);

            // (R++.025156) prepare a row list for ROWS table
            PimsTableColumn r = AddColumn("REPORT");
            // The model's ROWS table receives the column and rows built for each row at the end of
            // the loop.
            PimsTable rowsTable = this.Model.ROWS;
            ////////////////////

            foreach (PimsTableRow row in this.Rows)
            {
                int rowIndex = row.Index;

                // An empty REPORT defaults to 1, so only an explicit negative REPORT makes the
                // check below skip the row.
                if (row[r] == EMPTYVAL)
                    row[r] = 1;

                // Names shorter than four characters get warning W034_1 and no further checks. The
                // later Substring and Field reads rely on this guard running first.
                if (row.Name.Length < 4)
                {
                    msg = new PimsMessage("IDS_W034_1", new string[1] { m_TableName }, row.Name, "", new string[2] { row.Name, m_TableName });
                    PimsSession.Singleton.PimsMessages.Add(msg);
                    continue;
                }

                // A negative REPORT skips the remaining validation, the plant linking and the ROWS
                // entries for that row, and leaves the result unchanged.
                if (row[r] < 0)
                    continue; // (R++.026788)

                // These stay null for rows without a plant, so the plant-linking block inside the
                // period loop does nothing for such rows.
                PimsModel pModel = null;
                PimsTableRow pRow = null;
                PimsTable pTable = null;
                PimsTableRow regRow = null;
                PimsTable regTable = null;

                // A name that does not start with Z only draws warning W909, and processing of the
                // row continues.
                if (row.Name.Substring(0, 1) != "Z")//warn if not starting with "Z"
                {
                    msg = new PimsMessage("IDS_W909", new string[1] { this.TableName }, row.Name, "", new string[1] { row.Name });
                    PimsSession.Singleton.PimsMessages.Add(msg);
                }

                // A row with a material but no plant is a quality-material row. Its quality must
                // exist among the model's quality tags; otherwise error E684 is recorded and the
                // row is skipped.
                if (row.Field[2] != null && row.Plant.Value == null)
                { // PROCLIM Quality Material
                    if (m_ParentModel.Tags.Qualities(row.Field[1]) == null)
                    {
                        msg = new PimsMessage("IDS_E684", new string[1] { this.TableName }, row.Name, "", new string[2] { row.Name, this.TableName });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        bVal = false;
                        continue;
                    }
                }

                // For a plant row, the plant must name a model, that model must have a table of
                // the same name, and that table must hold the matching row. Each missing link
                // records its own message, fails validation and skips the row.
                if (row.Plant.Value != null)
                {
                    pModel = Model.Tags.Models(row.Plant.Value);
                    if (pModel == null)
                    {
                        msg = new PimsMessage("IDS_W720", new string[2] { this.TableName, "MODELS" }, row.Name, "", new string[3] { this.TableName, row.Name, row.Plant.Value });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        bVal = false;
                        continue;
                    }

                    pTable = pModel.GetTable(TableName);
                    if (pTable == null)
                    {
                        msg = new PimsMessage("IDS_W721", new string[1] { this.TableName }, row.Name, "", new string[3] { this.TableName, row.Name, pModel.ModelName });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        bVal = false;
                        continue;
                    }

                    // With more than three fields the lookup name joins the key, quality and
                    // material; otherwise it joins the key and user. The plant field is left out
                    // of the name because the row is looked up inside the plant model's own table.
                    if (row.Field.Count > 3)
                    {// PROCLIM-Quality-Material-Plant
                        pRow = pTable.Rows[Model.nameConcat(row.Field[0], row.Field[1], row.Field[2])];
                    }
                    else
                    {//PROCLIM
                        pRow = pTable.Rows[Model.nameConcat(row.Field[0], row.Field[1])];
                    }

                    // The same name is also looked up through pModel.Tables, and limits below are
                    // written to both rows. A missing regRow does not skip the row, but the limit
                    // copying inside the period loop needs both rows to be found.
                    regTable = pModel.Tables[this.TableName];

                    if (row.Field.Count > 3)
                    {
                        regRow = regTable.Rows[Model.nameConcat(row.Field[0], row.Field[1], row.Field[2])];
                    }
                    else
                    {
                        regRow = regTable.Rows[Model.nameConcat(row.Field[0], row.Field[1])];
                    }

                    if (pRow == null)
                    {
                        msg = new PimsMessage("IDS_W722", new string[1] { this.TableName }, row.Name, "", new string[3] { this.TableName, row.Name, pModel.ModelName });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        bVal = false;
                        continue;
                    }
                }
                // Set by the submodel scan below when a submodel already holds a matching Z, ZLIM,
                // E or ELIM row. In that case no ROWS entries are built for this row.
                bool globalMsgPrinted;

                // Each period is made current on the parent model before MIN and MAX are read, so
                // the values are those the row indexer returns in that period's context.
                foreach (PimsPeriod period in this.m_ParentModel.Tags.PeriodTagList)
                {
                    m_ParentModel.PeriodContext = period;
                    min = row[COLUMN_MIN];
                    max = row[COLUMN_MAX];

                    // MIN above MAX in the same period is error E646, and both limits must be set
                    // for this check. Example: MIN 80 with MAX 60 fails validation.
                    if (min != EMPTYVAL && max != EMPTYVAL && min > max)
                    {
                        bVal = false;

                        msg = new PimsMessage("IDS_E646", new string[1] { this.TableName }, row.Name, "", new string[2] { row.Name, this.TableName });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }

                    if (pRow != null && regRow != null)
                    {
                        // add periodic columns (if not added) for the table in the scope of individual plant
                        if (!models.Contains(row.Plant.Value))
                        {
                            // A plant's table gets its periodic columns only once. The models list
                            // records plant names already handled, so later rows and periods for
                            // the same plant skip the call.
                            pTable.AddPeriodicColumns();
                            models.Add(row.Plant.Value);
                        }

                        // The plant model is moved to the same period, so pRow.MAX and pRow.MIN
                        // are read for that period too. Its context is set back to null at the end
                        // of this block.
                        pModel.PeriodContext = period;

                        double pMax = pRow.MAX;
                        double pMin = pRow.MIN;

                        // check for different limits
                        if ((min == EMPTYVAL && max != EMPTYVAL) || (max == EMPTYVAL && min != EMPTYVAL))
                            if ((min == EMPTYVAL && pMin != EMPTYVAL && max < pMin)
                                || (max == EMPTYVAL && pMax != EMPTYVAL && min > pMax))
                            {
                                msg = new PimsMessage("IDS_E646", new string[1] { this.TableName }, row.Name, "", new string[2] { row.Name, this.TableName });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                                bVal = false;
                            }
                        // mark the limit to be imposed on the PIMS model. No linking with other PIMS models required
                        if (pMin == 1e+30 && min != 1e+30 && min != 0)
                        {
                            msg = new PimsMessage("IDS_W026_2", new string[1] { this.TableName }, row.Name, "MIN", new string[2] { this.TableName, row.Name });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                            bVal = false;
                        }

                        else if (min != EMPTYVAL)
                        {
                            pRow[COLUMN_MIN] = min;
                            regRow[COLUMN_MIN] = min;
                        }
                        if (pMax == 1e+30 && max != 1e+30)
                        {
                            msg = new PimsMessage("IDS_W026_3", new string[1] { this.TableName }, row.Name, "MAX", new string[2] { this.TableName, row.Name });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                            bVal = false;
                        }
                        else if (max != EMPTYVAL)
                        {
                            pRow[COLUMN_MAX] = max;
                            regRow[COLUMN_MAX] = max;
                        }

                        // Both PeriodsActive flags are captured before the REPORT and PENALTY
                        // copies and written back after them, so each model leaves this block with
                        // the flag it had on entry.
                        bool saveThisModelPeriods = this.Model.PeriodsActive;
                        bool savePModelPeriods = pModel.PeriodsActive;

                        // REPORT and PENALTY are copied into the two plant rows only when set
                        // here, so existing plant values are kept otherwise.
                        if (row["REPORT"] != EMPTYVAL)
                        {
                            pRow["REPORT"] = row["REPORT"];
                            regRow["REPORT"] = row["REPORT"];
                        }

                        if (row["PENALTY"] != EMPTYVAL)
                        {
                            pRow["PENALTY"] = row["PENALTY"];
                            regRow["PENALTY"] = row["PENALTY"];
                        }

                        this.Model.PeriodsActive = saveThisModelPeriods;
                        pModel.PeriodsActive = savePModelPeriods;
                        pModel.PeriodContext = null;
                    }
                }
                // The parent model's period context is cleared once all periods of this row have
                // been handled.
                m_ParentModel.PeriodContext = null;

                // (R++.026789) validate rows
                if (!this.Model.IsGlobal)
                {
                    // For a non-global model, each submodel is searched for rows named from this
                    // row's fields. A Z or ZLIM row ends the search with no message, and an E or
                    // ELIM row ends it with warning W716_1 or W716. Either way no ROWS entries are
                    // built here. The ZLIM and ELIM names are tried only when Field[3] is null.
                    globalMsgPrinted = false;
                    foreach (PimsTableSubmodel pimsTableSubmodel in this.Model.Submodels)
                    {
                        if (pimsTableSubmodel.Rows[Model.nameConcat("Z", row.Field[1], row.Field[2])] != null)
                        {
                            globalMsgPrinted = true;
                            break;
                        }

                        if (row.Field[3] == null && pimsTableSubmodel.Rows[Model.nameConcat("ZLIM", row.Field[1])] != null)
                        {
                            globalMsgPrinted = true;
                            break;
                        }
                        if (pimsTableSubmodel.Rows[Model.nameConcat("E", row.Field[1], row.Field[2])] != null)
                        {
                            globalMsgPrinted = true;

                            msg = new PimsMessage("IDS_W716_1", new string[2] { this.TableName, pimsTableSubmodel.TableName }, row.Name, "", new string[2] { row.Name, pimsTableSubmodel.TableName });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                            break;
                        }
                        if (row.Field[3] == null && pimsTableSubmodel.Rows[Model.nameConcat("ELIM", row.Field[1])] != null)
                        {
                            globalMsgPrinted = true;

                            msg = new PimsMessage("IDS_W716", new string[2] { this.TableName, pimsTableSubmodel.TableName }, row.Name, "", new string[2] { row.Name, pimsTableSubmodel.TableName });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                            break;
                        }
                    }
                    if (!globalMsgPrinted)
                    {
                        // For each period one column and three rows are added to the ROWS table,
                        // named from the row's fields and the period name. FREE is an extra column
                        // used when a limit is not set.
                        foreach (PimsPeriod period in this.m_ParentModel.Tags.PeriodTagList)
                        {
                            m_ParentModel.PeriodContext = period;
                            // create the row in rows table 
                            PimsTableRow rowsRow = null;
                            PimsTableColumn rowsColumn = null;
                            PimsTableColumn freeCol = rowsTable.AddColumn("FREE");
                            min = row[COLUMN_MIN];
                            max = row[COLUMN_MAX];
                            // Names longer than four characters use the quality-material form with
                            // Z, E, G and L names. A four-character name uses the ZLIM, ELIM, GLIM
                            // and LLIM form, built from the user field.
                            if (row.Name.Length > 4)
                            {
                                // PROCLIM-Quality-Material-Plant
                                // --------------------------------------------------------------------------------------

                                rowsColumn = rowsTable.AddColumn(Model.nameConcat("Z", row.Field[1], row.Field[2], period.PeriodName));

                                // The E row links the new column with coefficient 1. AddRow may
                                // return null, in which case that entry is skipped.
                                rowsRow = rowsTable.AddRow(Model.nameConcat("E", row.Field[2], row.Field[1], period.PeriodName));
                                if (rowsRow != null)
                                {
                                    rowsRow[rowsColumn] = 1;
                                }

                                rowsRow = rowsTable.AddRow(Model.nameConcat("G", row.Field[1], row.Field[2], period.PeriodName));
                                // The G row takes MAX as its coefficient. A MAX of 1e+30 gives
                                // coefficient 0 and a 1 in FREE instead. Example: MAX 120 gives a
                                // G coefficient of 120.
                                if (rowsRow != null)
                                {
                                    if (max == 1e+30)
                                    {
                                        rowsRow[rowsColumn] = 0;
                                        rowsRow[freeCol] = 1;
                                    }
                                    else
                                    {
                                        rowsRow[rowsColumn] = max;
                                    }
                                }

                                // The L row mirrors the G row using MIN, with the same 0-plus-FREE
                                // fallback for a MIN of 1e+30.
                                rowsRow = rowsTable.AddRow(Model.nameConcat("L", row.Field[1], row.Field[2], period.PeriodName));
                                if (rowsRow != null)
                                {
                                    if (min == 1e+30)
                                    {
                                        rowsRow[rowsColumn] = 0;
                                        rowsRow[freeCol] = 1;
                                    }
                                    else
                                    {
                                        rowsRow[rowsColumn] = min;
                                    }
                                }
                            }
                            else
                            { // PROCLIM - net type, network should not be processed in XLP format
                                // --------------------------------------------------------------------------------------
                                rowsColumn = rowsTable.AddColumn(Model.nameConcat("ZLIM", row.Field[1], period.PeriodName));

                                // Same structure as the branch above: ELIM at 1, GLIM from MAX and
                                // LLIM from MIN. Each limit of 1e+30 falls back to 0 plus FREE 1.
                                rowsRow = rowsTable.AddRow(Model.nameConcat("ELIM", row.Field[1], period.PeriodName));
                                if (rowsRow != null)
                                {
                                    rowsRow[rowsColumn] = 1;
                                }

                                rowsRow = rowsTable.AddRow(Model.nameConcat("GLIM", row.Field[1], period.PeriodName));
                                if (rowsRow != null)
                                {
                                    if (max == 1e+30)
                                    {
                                        rowsRow[rowsColumn] = 0;
                                        rowsRow[freeCol] = 1;
                                    }
                                    else
                                    {
                                        rowsRow[rowsColumn] = max;
                                    }
                                }

                                rowsRow = rowsTable.AddRow(Model.nameConcat("LLIM", row.Field[1], period.PeriodName));
                                if (rowsRow != null)
                                {
                                    if (min == 1e+30)
                                    {
                                        rowsRow[rowsColumn] = 0;
                                        rowsRow[freeCol] = 1;
                                    }
                                    else
                                    {
                                        rowsRow[rowsColumn] = min;
                                    }
                                }
                            }
                        }                        
                        // Cleared after building, so later code does not run in the last period's
                        // context.
                        m_ParentModel.PeriodContext = null;
                    }
                }
            }
            return bVal;
        }
        /// <summary>
        /// This method updates current case based on table original and modifiedppd data
        /// </summary>
        /// <param name="pimsCase">PIMS case to be modifeid</param>
        /// <param name="currentCase">base case to compare data with</param>
        /// <param name="errMsg">list of error messages</param>
        /// <param name="warMsg">list of warning messages</param>
        /// <returns></returns>
        public override bool Modify(PimsCase pimsCase, PimsCase currentCase, List<string> errMsg, List<string> warMsg)
        {
            // call base method

            bool bModSuccessful = base.Modify(pimsCase, currentCase, errMsg, warMsg);

            // When the base modification fails, no PROCLIM-specific edits are queued.
            if (bModSuccessful == false)
                return false;

            bool bColOff;
            string Msg;

            string index = null;
            string zindex = null;
            string eqnIndex = null;

            // Fetched once per call and used to check whether a limit coefficient lies in a
            // bilinear term. Such a term needs a nonlinear coefficient edit instead of a plain
            // matrix edit.
            XLPNonLinearModel nonlinear = pimsCase.PimsModel.pXLP.GetNonLinearModelIntf();

            //for case with PROCM updates
            foreach (PimsTableRow row in this.Rows)
            {
                // Once true, bColOff stops the remaining columns of the current row. It is set
                // when a matrix name fails to resolve on the last period of a column.
                bColOff = false;
                // Each edited row must exist in orgTable under the same name. A new row has no
                // matrix elements to edit and is reported as an error.
                PimsTableRow orgRow = orgTable.Rows[row.Name];

                if (orgRow == null)
                { // adding a new PROCLIM row whle updating the Matrix is not supported 
                    Msg = string.Format(PimsTableStrings.CannotModifyRowInTable, row.Name, TableName);
                    errMsg.Add(Msg);
                    bModSuccessful = false;
                    continue;
                }

                // Names longer than five characters build variable names from the key at
                // KEY_INDEX_PROCLIM, and shorter ones from KEY_INDEX_PROCLIM_USER. The same length
                // test later picks L/G against LLIM/GLIM equations and u/d against uLIM/dLIM
                // variables.
                if (row.Name.Length > 5)
                { // PROCLIM-Quality-Material-Plant
                    index = this.m_ParentModel.Keys[KEY_INDEX_PROCLIM];
                }
                else
                { // PROCLIM-User-Plant 
                    index = this.m_ParentModel.Keys[KEY_INDEX_PROCLIM_USER];
                }

                foreach (PimsTableColumn col in row.SparseColumnEntries)
                {
                    if (bColOff == true)
                        break;

                    // Columns whose first field passes IsModifiable become matrix edits. Any other
                    // column may only hold a value accepted by the check in the else branch.
                    if (IsModifiable(col.Field[0]) == true)
                    {
                        string period = "";
                        string plant = "";

                        // Period and plant default to empty strings. The tests below treat an
                        // empty period as a column that applies to every period.
                        if (col.Period.Value != null)
                            period = col.Period.Value;
                        if (row.Plant.Value != null)
                            plant = row.Plant.Value;

                        // A value of 1e+30 in the edited row falls back to the original row's
                        // value, so min and max reflect the limits in force after the edit.
                        double min = (row[COLUMN_MIN] == 1e+30) ? orgRow[COLUMN_MIN] : row[COLUMN_MIN];
                        double max = (row[COLUMN_MAX] == 1e+30) ? orgRow[COLUMN_MAX] : row[COLUMN_MAX];

                        // determine the largest required limit to guarnatee correct matrix coefficient scaling
                        foreach (PimsPeriod p in this.m_ParentModel.Tags.PeriodTagList)
                        {
                            // min and max are widened by the periodic MIN and MAX columns, with
                            // values of ±1e+30 ignored. Example: MAX 100 with a MAXA of 250 gives
                            // max 250.
                            double periodMax = (row[COLUMN_MAX + p.PeriodName] == 1e+30) ? orgRow[COLUMN_MAX + p.PeriodName] : row[COLUMN_MAX + p.PeriodName];
                            if (periodMax != 1e+30 && periodMax != -1e+30 && periodMax > max)
                                max = periodMax;

                            double periodMin = (row[COLUMN_MIN + p.PeriodName] == 1e+30) ? orgRow[COLUMN_MIN + p.PeriodName] : row[COLUMN_MIN + p.PeriodName];
                            if (periodMin != 1e+30 && periodMin != -1e+30 && periodMin < min)
                                min = periodMin;
                        }

                        // The scale is the absolute value of max. When max is 0 or ±1e+30 the
                        // scale is the absolute value of min, and when min is also one of those it
                        // is 1, which keeps the divisor in AddPenaltyStructures non-zero. Example:
                        // max 0 and min -20 give a scale of 20.
                        double dScaleFactor = Math.Abs(max);
                        if (max == 1e+30 || max == -1e+30 || max == 0)
                        {
                            if (min == 1e+30 || min == -1e+30 || min == 0)
                                dScaleFactor = 1;
                            else
                                dScaleFactor = Math.Abs(min);
                        }

                        // Counts the periods already passed for this column. The test
                        // (skippedPeriods + 1) equal to the period count tells whether a failure
                        // happened on the last period.
                        int skippedPeriods = 0;

                        foreach (PimsPeriod period1 in this.m_ParentModel.Tags.PeriodTagList)
                        {
                            // A column tied to a period handles only that period and leaves the
                            // loop after it; a column without a period runs through every period.
                            if (period != "" && period != period1.PeriodName)
                            {//skip the non-applicable period
                                ++skippedPeriods;
                                continue;
                            }

                            // The variable name joins the index key, quality and material, period
                            // and plant through nameConcat. With quality Q, material M, period A
                            // and plant P, the parts are key, Q, M, A and P.
                            if (row.Name.Length > 5)
                            {
                                if (period != "")
                                    zindex = this.Model.nameConcat(index,row.Quality.Value, row.Material.Value, period, plant);
                                else
                                {//row periodicity is undefined, check what is the column periodicity
                                    // For a column without a period, this period is skipped when
                                    // this table or the original one has a column of the same name
                                    // with this period, holding a value other than 1e+30. That
                                    // periodic column then handles the period.
                                    if (period1.PeriodName != "" && Columns[this.m_ParentModel.nameConcat(col.Name, period1.PeriodName)] != null && row[this.m_ParentModel.nameConcat(col.Name, period1.PeriodName)] != 1e+30)
                                    {
                                        // processed column has to be added to a row with other periodicity; skip the current row or period
                                        skippedPeriods++;
                                        continue;
                                    }
                                    else if (period1.PeriodName != "" && orgTable.Columns[this.m_ParentModel.nameConcat(col.Name, period1.PeriodName)] != null && orgRow[this.m_ParentModel.nameConcat(col.Name, period1.PeriodName)] != 1e+30)
                                    {
                                        // processed column has to be added to a row with other periodicity; skip the current row or period
                                        skippedPeriods++;
                                        continue;
                                    }
                                    else
                                        zindex = this.Model.nameConcat(index, row.Quality.Value, row.Material.Value, period1.PeriodName, plant);
                                }
                            }
                            else
                            {
                                // Same choice for user rows, with the user in place of quality and
                                // material.
                                if (period != "")
                                    zindex = this.Model.nameConcat(index, row.User.Value, period, plant);
                                else
                                {// row periodicity is undefined, check what is the column periodicity
                                    if (period1.PeriodName != "" && Columns[this.m_ParentModel.nameConcat(col.Name, period1.PeriodName)] != null && row[this.m_ParentModel.nameConcat(col.Name, period1.PeriodName)] != 1e+30)
                                    {
                                        // processed column has to be added to a row with other periodicity; skip the current row or period
                                        skippedPeriods++;
                                        continue;
                                    }
                                    else if (period1.PeriodName != "" && orgTable.Columns[this.m_ParentModel.nameConcat(col.Name, period1.PeriodName)] != null && orgRow[this.m_ParentModel.nameConcat(col.Name, period1.PeriodName)] != 1e+30)
                                    {
                                        // processed column has to be added to a row with other periodicity; skip the current row or period
                                        skippedPeriods++;
                                        continue;
                                    }
                                    else
                                        zindex = this.Model.nameConcat(index, row.User.Value, period1.PeriodName, plant);
                                }
                            }

                            // it is possible that the processed index is of another periodicity
                            // the processed variable or equation is considered as a domain linking the rows in PROCLIM table with other model tables
                            XLPVariable var = pimsCase.PimsModel.pXLP.FindVariableObject(zindex);
                            // An unresolved variable name is an error and ends this column's
                            // period loop. On the last period it also stops the row's remaining
                            // columns.
                            if (var == null)
                            {
                                Msg = string.Format(PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, zindex);
                                errMsg.Add(Msg);
                                bModSuccessful = false;
                                if ((skippedPeriods + 1) == m_ParentModel.Tags.PeriodTagList.Count)
                                    bColOff = true;
                                break;
                            }

                            // x_zvind=PROCLIM min/PROCLIM case min [relaxing limit]
                            double value = row[col];
                            // The column's first field picks the edit. MIN targets L or LLIM
                            // equations, MAX targets G or GLIM equations, and PENALTY targets the
                            // Epenrow equation of the period and plant.
                            switch (col.Field[0])
                            {
                                case COLUMN_MIN:
                                    if (row.Name.Length > 5)
                                    {
                                        // PROCLIM-Quality-Material-Plant L rows
                                        if (period != "")
                                            eqnIndex = this.Model.nameConcat("L", row.Quality.Value, row.Material.Value, period, plant);
                                        else
                                            eqnIndex = this.Model.nameConcat("L", row.Quality.Value, row.Material.Value, period1.PeriodName, plant);
                                    }
                                    else
                                    {
                                        // PROCLIM-User-Plant LLIM rows
                                        if (period != "")
                                            eqnIndex = this.Model.nameConcat("LLIM", row.User.Value, period, plant);
                                        else
                                            eqnIndex = this.Model.nameConcat("LLIM", row.User.Value, period1.PeriodName, plant);
                                    }

                                    // A missing equation records an error. This break leaves only
                                    // the switch, so a column without a period goes on to the next
                                    // period.
                                    XLPEquation equationL = pimsCase.PimsModel.pXLP.FindEquationObject(eqnIndex);
                                    if (equationL == null)
                                    {
                                        Msg = string.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation, TableName, eqnIndex);
                                        errMsg.Add(Msg);
                                        bModSuccessful = false;
                                        if ((skippedPeriods + 1) == m_ParentModel.Tags.PeriodTagList.Count)
                                            bColOff = true;
                                        break;
                                    }

                                    // A value other than -1e+30 becomes the variable's coefficient
                                    // in the equation, and the equation type is set to ctLO. The
                                    // edit is a nonlinear coefficient edit when the pair forms a
                                    // bilinear term. A value of -1e+30 makes the equation free
                                    // (ctFR) instead.
                                    if (value != -1e+30)
                                    {
                                        XLPNonlinearity nonlinearityL = nonlinear.GtFirstBiLinearVarEqn(equationL.EqnIndexGet(), var.VarIndexGet());
                                        if (nonlinearityL != null)
                                        {//update nonlinearcoeff
                                            pimsCase.CaseMgr.AddMatrixNonLinearityCoeffEdit(nonlinearityL, value);
                                        }
                                        else
                                        { //update matrixcoeff
                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(equationL, var, value);
                                        }
                                        pimsCase.CaseMgr.AddEqnTypeEdit(equationL, (short)XLPMatrixConst.ctLO);
                                    }
                                    else if (value == -1e+30)
                                    {//update eqntype
                                        pimsCase.CaseMgr.AddEqnTypeEdit(equationL, (short)XLPMatrixConst.ctFR);
                                    }

                                    // Penalty structures are added only when penalty breakers and
                                    // limit penalties are both on, and only for a global model or
                                    // a row whose PENALTY is 1e+30.
                                    if (this.m_ParentModel.MainModel.ApplyPenaltyBreakers && this.m_ParentModel.MainModel.Settings.LimitPenaltiesOn && (Model.IsGlobal || row[COLUMN_PENALTY] == 1e+30))
                                        AddPenaltyStructures(dScaleFactor, pimsCase, plant, row);
                                    break;
                                case COLUMN_MAX:
                                    if (row.Name.Length > 5)
                                    {
                                        // PROCLIM-Quality-Material-Plant G rows
                                        if (period != "")
                                            eqnIndex = this.Model.nameConcat("G", row.Quality.Value, row.Material.Value, period, plant);
                                        else
                                            eqnIndex = this.Model.nameConcat("G", row.Quality.Value, row.Material.Value, period1.PeriodName, plant);
                                    }
                                    else
                                    {
                                        // PROCLIM-User-Plant GLIM rows
                                        if (period != "")
                                            eqnIndex = this.Model.nameConcat("GLIM", row.User.Value, period, plant);
                                        else
                                            eqnIndex = this.Model.nameConcat("GLIM", row.User.Value, period1.PeriodName, plant);
                                    }

                                    XLPEquation equationG = pimsCase.PimsModel.pXLP.FindEquationObject(eqnIndex);
                                    if (equationG == null)
                                    {
                                        Msg = string.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation, TableName, eqnIndex);
                                        errMsg.Add(Msg);
                                        bModSuccessful = false;
                                        if ((skippedPeriods + 1) == m_ParentModel.Tags.PeriodTagList.Count)
                                            bColOff = true;
                                        break;
                                    }

                                    // Same handling as MIN, except that a set value gives equation
                                    // type ctGO.
                                    if (value != -1e+30)
                                    {
                                        XLPNonlinearity nonlinearityG = nonlinear.GtFirstBiLinearVarEqn(equationG.EqnIndexGet(), var.VarIndexGet());
                                        if (nonlinearityG != null)
                                        {//update nonlinearcoeff
                                            pimsCase.CaseMgr.AddMatrixNonLinearityCoeffEdit(nonlinearityG, value);
                                        }
                                        else
                                        { //update matrixcoeff
                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(equationG, var, value);
                                        }
                                        pimsCase.CaseMgr.AddEqnTypeEdit(equationG, (short)XLPMatrixConst.ctGO);
                                    }
                                    else if (value == -1e+30)
                                    {//update eqntype
                                        pimsCase.CaseMgr.AddEqnTypeEdit(equationG, (short)XLPMatrixConst.ctFR);
                                    }
                                    if (this.m_ParentModel.MainModel.ApplyPenaltyBreakers && this.m_ParentModel.MainModel.Settings.LimitPenaltiesOn && (Model.IsGlobal || row[COLUMN_PENALTY] == 1e+30))
                                        AddPenaltyStructures(dScaleFactor, pimsCase, plant, row);
                                    break;
                                case COLUMN_PENALTY:
                                    // PENALTY edits are queued only in a non-global model. A
                                    // global model adds nothing for this column.
                                    eqnIndex = this.Model.nameConcat("Epenrow", period1.PeriodName, plant);
                                    if (this.Model.IsGlobal == false)
                                    {
                                        XLPEquation equationRPROCPP = pimsCase.PimsModel.pXLP.FindEquationObject(eqnIndex);
                                        if (equationRPROCPP == null)
                                        {
                                            Msg = string.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation, TableName, eqnIndex);
                                            errMsg.Add(Msg);
                                            bModSuccessful = false;
                                            if ((skippedPeriods + 1) == m_ParentModel.Tags.PeriodTagList.Count)
                                                bColOff = true;
                                            break;
                                        }

                                        // The up and down slack variables exist only when the
                                        // original row had MAX or MIN set, so each one is edited
                                        // only then.
                                        if (orgRow.MAX != 1e+30)
                                        {
                                            // The up variable's name follows the same long/short
                                            // split: u with quality and material, or uLIM with the
                                            // user.
                                            if (row.Name.Length > 5)
                                                zindex = this.Model.nameConcat("u", row.Quality.Value, row.Material.Value, period1.PeriodName, plant);
                                            else
                                                zindex = this.Model.nameConcat("uLIM", row.User.Value, period1.PeriodName, plant);

                                            XLPVariable varUp = pimsCase.PimsModel.pXLP.FindVariableObject(zindex);
                                            if (varUp == null)
                                            {
                                                Msg = string.Format(PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, zindex);
                                                errMsg.Add(Msg);
                                                bModSuccessful = false;
                                                if ((skippedPeriods + 1) == m_ParentModel.Tags.PeriodTagList.Count)
                                                    bColOff = true;
                                                break;
                                            }

                                            // The coefficient is the negated penalty. Example:
                                            // PENALTY 5 gives -5 for the up variable, and the down
                                            // variable below gets the same.
                                            if (row[col] != -1e+30)
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(equationRPROCPP, varUp, -value);
                                        }

                                        if (orgRow.MIN != 1e+30)
                                        {
                                            if (row.Name.Length > 5)
                                                zindex = this.Model.nameConcat("d", row.Quality.Value, row.Material.Value, period1.PeriodName, plant);
                                            else
                                                zindex = this.Model.nameConcat("dLIM", row.User.Value, period1.PeriodName, plant);

                                            XLPVariable varDown = pimsCase.PimsModel.pXLP.FindVariableObject(zindex);
                                            // Unlike the up-variable case, this failure has no
                                            // break, so the switch ends normally either way.
                                            if (varDown == null)
                                            {
                                                Msg = string.Format(PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, zindex);
                                                errMsg.Add(Msg);
                                                bModSuccessful = false;
                                                if ((skippedPeriods + 1) == m_ParentModel.Tags.PeriodTagList.Count)
                                                    bColOff = true;
                                            }
                                            else if (row[col] != -1e+30)
                                            {
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(equationRPROCPP, varDown, -value);
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                            //reset the tag before going to the next period
                            if (period != "")
                                break;
                            // Reached only by columns without a period. Each processed period also
                            // counts, so the last-period test stays correct.
                            ++skippedPeriods;
                        }//iterate through PERIODS
                    }
                    else
                    {//checks for immodifiable columns like 'FREE'
                        // A non-modifiable column is offending when its value is not 1e+30 and the
                        // column is either absent from orgTable or differs from the original
                        // value.
                        bool bOffending = false;

                        if (row[col] != 1e+30)
                        {
                            PimsTableColumn orgCol = orgTable.Columns[col.Name];

                            //1. changed values OR
                            //2. values like -1e30,1e30 that add bounds to basic model.see CaseMgr.determineBounds()
                            if (orgCol == null || row[col] != orgRow[orgCol])
                            {
                                bOffending = true;
                                PimsCase currCase = pimsCase;
                                // The chain of cases linked through Modifies is walked downward.
                                // If any earlier case holds the same value for this row and
                                // column, the value is treated as inherited and accepted.
                                while (currCase != null && currCase.Modifies > 0)
                                { // find the original value in the next lower case or just give up
                                    currCase = currCase.PimsModel.Cases.GetCaseByNumber((currCase.Modifies));
                                    if (currCase != null && currCase.Tables[TableName] != null)
                                    {
                                        PimsTable currCaseTable = currCase.Tables[TableName].Table;
                                        if (currCaseTable != null)
                                        {
                                            PimsTableRow currCaseRow = currCaseTable.Rows[row.Name];
                                            PimsTableColumn currCaseCol = currCaseTable.Columns[col.Name];
                                            if (currCaseRow != null && currCaseCol != null)
                                            {
                                                if (row[col] == currCaseRow[currCaseCol])
                                                {
                                                    bOffending = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Each offending column adds its own error and the loop goes on, so every
                        // such column is reported.
                        if (bOffending == true)
                        {
                            Msg = string.Format(PimsTableStrings.CannotModifyColumnInTable, col.Name, TableName);
                            errMsg.Add(Msg);
                            bModSuccessful = false;
                        }

                    }// modifiable column entry
                }  // column of processed row
            }//ROW of PROCLIM
            // The result is false if any row or column failed, but edits already queued on CaseMgr
            // by this call are not removed.
            return bModSuccessful;
        }

        /// <summary>
        /// Update case with the penalty related data for PROCLIM-related vectors
        /// </summary>
        /// <param name="dScaleFactor">scale factor obtained from the maximum matrix coefficient</param>
        /// <param name="pimsCase">PIMS case</param>
        /// <param name="sPlant">plant sid</param>
        /// <param name="pRow">row to be processed</param>
        public void AddPenaltyStructures(double dScaleFactor, PimsCase pimsCase, string sPlant, PimsTableRow pRow)
        {
            double dImpactFactor;
            string sVindex;

            // The impact factor is the negated limit penalty divided by the scale. Example: a
            // penalty of 1000 with a scale of 500 gives -2 for every period.
            dImpactFactor = -MainModel.Settings.LimitPenalty / dScaleFactor;
            foreach (PimsPeriod period in this.m_ParentModel.Tags.PeriodTagList)
            {
                string sEindex = this.Model.nameConcat("Epenrow", period.PeriodName, sPlant);
                XLPEquation xlpE = pimsCase.PimsModel.pXLP.FindEquationObject(sEindex);
                // A missing Epenrow equation or slack variable returns from the whole method, so
                // later periods get no edits either.
                if (xlpE == null)
                    return;

                if (pRow.Name.Length > 5)
                    sVindex = this.Model.nameConcat("u", pRow.Quality.Value, pRow.Material.Value, period.PeriodName, sPlant);
                else
                    sVindex = this.Model.nameConcat("uLIM", pRow.User.Value, period.PeriodName, sPlant);

                XLPVariable xlpV = pimsCase.PimsModel.pXLP.FindVariableObject(sVindex);
                if (xlpV == null)
                    return;

                // The up variable gets the impact factor in the penalty equation. PenaltyUpdate
                // keeps one entry per variable name, added or replaced. The entry type is PROCLIM2
                // with material and quality for long names, and PROCLIM1 with the user for short
                // ones.
                pimsCase.CaseMgr.AddMatrixCoeffEdit(xlpE, xlpV, dImpactFactor);
                if (pimsCase.PenaltyUpdate.ContainsKey(sVindex) == false)
                {
                    if (pRow.Name.Length > 5)
                        pimsCase.PenaltyUpdate.Add(sVindex, new PimsCase.PenaltyFields(dImpactFactor, PimsCase.PenaltyFields.VType.PROCLIM2,
                                                                                        pRow.Material.Value, "", "", pRow.Quality.Value, period.PeriodName, sPlant));
                    else
                        pimsCase.PenaltyUpdate.Add(sVindex, new PimsCase.PenaltyFields(dImpactFactor, PimsCase.PenaltyFields.VType.PROCLIM1,
                                                                                        "", "", pRow.User.Value, "", period.PeriodName, sPlant));
                }
                else
                {
                    if (pRow.Name.Length > 5)
                        pimsCase.PenaltyUpdate[sVindex] = new PimsCase.PenaltyFields(dImpactFactor, 
                                                            PimsCase.PenaltyFields.VType.PROCLIM2,
                                                                                        pRow.Material.Value, "", "", pRow.Quality.Value, period.PeriodName, 
                                                                                        sPlant);
                    else
                        pimsCase.PenaltyUpdate[sVindex] = new PimsCase.PenaltyFields(dImpactFactor, 
                                                                                    PimsCase.PenaltyFields.VType.PROCLIM1,
                                                                                        "", "", pRow.User.Value, "", period.PeriodName, sPlant);
                }

                if (pRow.Name.Length > 5)
                    sVindex = this.Model.nameConcat("d", pRow.Quality.Value, pRow.Material.Value, period.PeriodName, sPlant);
                else
                    sVindex = this.Model.nameConcat("dLIM", pRow.User.Value, period.PeriodName, sPlant);

                // The down variable, d or dLIM, gets the same coefficient and the same kind of
                // PenaltyUpdate entry.
                xlpV = pimsCase.PimsModel.pXLP.FindVariableObject(sVindex);
                if (xlpV == null)
                    return;

                pimsCase.CaseMgr.AddMatrixCoeffEdit(xlpE, xlpV, dImpactFactor);
                if (pimsCase.PenaltyUpdate.ContainsKey(sVindex) == false)
                {
                    if (pRow.Name.Length > 5)
                        pimsCase.PenaltyUpdate.Add(sVindex, new PimsCase.PenaltyFields(dImpactFactor, PimsCase.PenaltyFields.VType.PROCLIM2,
                                                                                        pRow.Material.Value, "", "", pRow.Quality.Value, period.PeriodName, sPlant));
                    else
                        pimsCase.PenaltyUpdate.Add(sVindex, new PimsCase.PenaltyFields(dImpactFactor, PimsCase.PenaltyFields.VType.PROCLIM1,
                                                                                        "", "", pRow.User.Value, "", period.PeriodName, sPlant));
                }
                else
                {
                    if (pRow.Name.Length > 5)
                        pimsCase.PenaltyUpdate[sVindex] = new PimsCase.PenaltyFields(dImpactFactor,
                                                                                    PimsCase.PenaltyFields.VType.PROCLIM2,
                                                                                        pRow.Material.Value, "", "", pRow.Quality.Value, period.PeriodName,
                                                                                        sPlant);
                    else
                        pimsCase.PenaltyUpdate[sVindex] = new PimsCase.PenaltyFields(dImpactFactor,
                                                                            PimsCase.PenaltyFields.VType.PROCLIM1,
                                                                                        "", "", pRow.User.Value, "", period.PeriodName, sPlant);
                }
            }
        }
    }
}
