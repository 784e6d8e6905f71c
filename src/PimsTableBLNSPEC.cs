/*
 * Parses, checks and turns into XLP rows a table whose columns are blends or groups and whose row
 * names hold a key, an optional quality and optional plant and period letters. LoadSystemKeys
 * builds the map from key text to key code, and ParseRowTag uses it to split each row name into
 * Field, Quality, Plant and Period. Validate uses those fields to check and complete the rows; in
 * a global model it instead pushes values into plant models through OverrideLocal. Generate builds
 * one equation per N or X cell and period, then adds additive terms and correlation nonlinearities
 * driven by RFG tags. Modify applies case changes as coefficient edits on those equations, using
 * CheckRegulatory to test values against RFG bounds. Generate and Modify set the model's
 * PeriodContext around table reads.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using PimsReporting;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Table subclass whose rows are keyed by the codes from LoadSystemKeys and whose columns are
    /// material or group names. The same class serves more than one table name: Validate,
    /// FindBlnSpecColumnNames and IsToValidationReport each test TableName before acting, and
    /// Modify builds a replica named ZBLNSPEC.
    /// </summary>
    public class PimsTableBLNSPEC : PimsTableStandard
    {
        /// <summary>
        /// A Constructor
        /// </summary>
        /// <param name="Model">a parent model</param>
        /// <param name="Data">The data for this table as it is read from the file in the interface</param>
        public PimsTableBLNSPEC(PimsModel Model, Array Data) : base(Model, "BLNSPEC", Data)
        {
            ValidationReportGroupOrder = "94000";
        }

        /// <summary>
        /// Parameterless constructor; ReplicateTable uses it to create an empty instance of this
        /// subclass before the base class replicates into it.
        /// </summary>
        protected PimsTableBLNSPEC() : base()
        {
        }

        /// <summary>
        /// Replicates the top level table (TableName) by returning a clone after messaging has been hooked up.
        /// Note that the model and other objects still need to be loaded.  Note that this can only be called to
        /// produce a limited number of clone instances per application run because it has only one replica.  That
        /// replica is put in the m_ParentClone for the parent model.  There need be none or there must be just one.
        /// That is because the replica's messages are routed through the parent's messages, and because the
        /// replica is stored in a static variable.
        /// 
        /// To copy a table without actually producing a clone model call Model.ModelCopy(string newName) or
        /// via a table call pTable.TableCopy(PimsModel pModel, string newName)
        /// </summary>
        /// <returns>the clone of a sub object</returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // m_Clone is set before the base call, so the replication works on an instance of this
            // subclass and keeps its parsing, validation and generation overrides.
            m_Clone = new PimsTableBLNSPEC();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Extracts useful information from a specific row in a table
        /// </summary>
        /// <param name="pRow">a table row</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // The base parse runs first, and the code below adds Field, SystemKey, RowTypeCode,
            // Quality, Plant and Period on top of it. Later methods rely on Field[0] holding the
            // key and, for N and X rows, Field[1] holding the quality.
            base.ParseRowTag(pRow);
            // With extended tags the row already has separate fields, so the key is simply
            // Field[0]. Otherwise the key, quality, plant and period must be cut out of the row
            // name.
            if (MainModel.Settings.ExtendedTags == true)
            {
                // SystemKey takes Field[0] even when that text turns out not to be a key.
                pRow.SystemKey.Value = pRow.Field[0];
                // The indexer returns null for text that is not in the map. Such rows keep their
                // row type code and get no Quality or User fields.
                object lv_Key = systemRowKeys[pRow.SystemKey.Value];
                if (lv_Key != null)
                {
                    pRow.RowTypeCode = (int)lv_Key;
                    switch ((int)lv_Key)
                    {
                        // For the three codes listed here, Field[1] is also recorded as the row's
                        // quality. Every known key, these three included, copies all fields after
                        // the key into User.
                        case 25://N
                        case 27://X
                        case 47://P
                            pRow.Quality.Add(pRow.Field[1]);
                            for (int i = 1; i < pRow.Field.Count; i++)
                            {
                                pRow.User.Add(pRow.Field[i]);
                            }
                            break;

                        default:
                            for (int i = 1; i < pRow.Field.Count; i++)
                            {
                                pRow.User.Add(pRow.Field[i]);
                            }
                            break;
                    }
                }
            }
            else
            {
                // A name that equals a key text, such as a row named exactly as the PHASE key,
                // becomes a one-field row. Its Field[0] is that key, and it has no quality, plant
                // or period.
                if (systemRowKeys.ContainsKey(pRow.Name))
                {
                    pRow.Field.Add(pRow.Name);
                    pRow.SystemKey.Value = pRow.Name;
                    pRow.RowTypeCode = (int)systemRowKeys[pRow.SystemKey.Value];
                }
                else
                {
                    // Otherwise the name must start with a key. The first key in the map's
                    // enumeration order that is a prefix wins, and the break at the end of this
                    // block stops the search. When one key text is a prefix of another, that order
                    // decides which key is taken. The comparison is case-sensitive under the
                    // model's English culture.
                    string lv_Name = pRow.Name;
                    foreach (string lv_Key in systemRowKeys.Keys)
                    {
                        if (lv_Name.StartsWith(lv_Key, false, m_ParentModel.englishCulture) == true)
                        {
                            // The matched key becomes Field[0]. Every later field is appended
                            // after it in the order it is cut from the name.
                            pRow.Field.Add(lv_Key);
                            pRow.SystemKey.Value = lv_Key;
                            pRow.RowTypeCode = (int)systemRowKeys[lv_Key];

                            // tmpName is the part after the key. It is used up left to right:
                            // quality first, then plant and/or period letters.
                            string tmpName = pRow.Name.Substring(lv_Key.Length);
                            switch (pRow.RowTypeCode)
                            {
                                case 25://N
                                case 27://X
                                case 47://P
                                    {
                                        // For these row types the next three characters are the
                                        // quality, so such names need at least three characters
                                        // after the key. Example: key X and name XRVPA give Field
                                        // [X, RVP], quality RVP and a remainder of A.
                                        pRow.Field.Add(tmpName.Substring(0, 3));
                                        pRow.Quality.Add(pRow.Field[1]);
                                        if (tmpName.Length > 3)
                                        {
                                            tmpName = tmpName.Substring(3);
                                        }
                                        else
                                        {
                                            // When nothing follows the three quality characters,
                                            // the remainder is empty and no plant or period field
                                            // is added.
                                            tmpName = "";
                                        }
                                        break;
                                    }
                                default:
                                    break;
                            }

                            // A one-character remainder becomes one more field, and its meaning
                            // depends on PimsMode. Mode 1 makes it the period and mode 2 the
                            // plant. Mode 3 makes it the period in a PPIMS model and the plant
                            // otherwise. Any other mode stores the field but sets neither.
                            if (tmpName.Length == 1)
                            {
                                pRow.Field.Add(tmpName);
                                switch (MainModel.Settings.PimsMode)
                                {
                                    case 1:
                                        pRow.Period.Value = tmpName;
                                        break;
                                    case 2:
                                        pRow.Plant.Value = tmpName;
                                        break;
                                    case 3:
                                        if (Model.ModelType == PimsModelType.PPIMS)
                                        {
                                            pRow.Period.Value = tmpName;
                                        }
                                        else
                                        {
                                            pRow.Plant.Value = tmpName;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (tmpName.Length == 2)
                            {
                                // In mode 3 a two-character remainder is read as plant then
                                // period: name NRVPAB gives Field [N, RVP, A, B], plant A and
                                // period B. In other modes it stays one field, and only mode 1
                                // uses it as the period. Remainders longer than two characters add
                                // no field.
                                if (MainModel.Settings.PimsMode == 3)
                                {
                                    pRow.Field.Add(tmpName[0].ToString());
                                    pRow.Field.Add(tmpName[1].ToString());
                                    pRow.Plant.Add(tmpName[0].ToString());
                                    pRow.Period.Add(tmpName[1].ToString());
                                }
                                else
                                {
                                    pRow.Field.Add(tmpName);
                                    if (MainModel.Settings.PimsMode == 1)
                                    {
                                        pRow.Period.Value = tmpName;
                                    }
                                }
                            }
                            // Only the first key that matches is used; later keys in the map are
                            // not tried.
                            break;
                        }
                    }

                    // A row type code of -1 is treated here as "no key prefixed the name". The
                    // whole name then becomes Field[0], so the row has a single field, which the
                    // field-count check in Validate later flags.
                    if (pRow.RowTypeCode == -1)
                    {
                        pRow.Field.Add(lv_Name);
                    }
                }
            }
        }

        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);
            // A column name is its only field and is also recorded as the column's material.
            // Validate and Generate later decide whether the name is a material or a group.
            pCol.Field.Add(pCol.Name);
            pCol.Material.Add(pCol.Field[0]);
        }

        /// <summary>
        /// Loading all system keys if needed from files with proper names and order
        /// </summary>
        public override void LoadSystemKeys()
        {
            // These key codes are the only row keys the table recognises. The order in which they
            // are added does not matter to ParseRowTag, which looks keys up by text.
            ArrayList lv_Keys = new ArrayList();
            lv_Keys.Add((int)KeyCode.AREA_KEY);
            lv_Keys.Add((int)KeyCode.TYPE);
            lv_Keys.Add((int)KeyCode.YIELD);
            lv_Keys.Add((int)KeyCode.CTYPE);
            lv_Keys.Add((int)KeyCode.PHASE);
            lv_Keys.Add((int)KeyCode.COUNTRY);
            lv_Keys.Add((int)KeyCode.BASEPRPY);
            lv_Keys.Add((int)KeyCode.N);
            lv_Keys.Add((int)KeyCode.P);
            lv_Keys.Add((int)KeyCode.X);

            foreach (int lv_Count in lv_Keys)
            {
                // Each code's text is taken from the model's Keys list at that code's index. The
                // map therefore goes from key text to code, which is the direction ParseRowTag
                // needs; RowTypeCode receives the code.
                systemRowKeys.Add(m_ParentModel.Keys[lv_Count], lv_Count);
            }
        }

        protected override void AddGlobalTags()
        {
            // Each quality recorded by ParseRowTag is registered with the model tags as used by
            // this table. A quality held by several rows is passed once per row.
            foreach (PimsTableRow pRow in Rows)
            {
                foreach (string q in pRow.Quality)
                {
                    m_ParentModel.Tags.AddQuality(q, this);
                }
            }
        }

        /// <summary>
        /// 1. Checks the periods of the quality table rows
        /// 2. Checks if the materials (or utilities) are valid
        /// 3. Makes sure that if the timelst entry corresponding to the period has a correct timdef
        /// 
        /// </summary>
        /// <returns>returns true if the table is valid</returns>
        public override bool Validate()
        {
            // Read before any check runs. The global-model branch below uses it so that a second
            // call does not run OverrideLocal again.
            bool validateResult = IsValidated();
            // A table named BLNSPEX is accepted without any checks, not even the base validation.
            if (TableName == "BLNSPEX")
            {
                return true;
            }
            bool lv_Status = base.Validate();
            // Tolerance for the min/max overlap tests below: a minimum counts as above a maximum
            // only when it exceeds it by more than 1e-6.
            const Double EPS = 0.000001;

            // check qualities with no values
            foreach (PimsTableRow pRow in Rows)
            {
                // A row whose name matched no key has one field and is flagged here with
                // IDS_W034_1. A name that equals a key also has one field but is kept.
                if (pRow.Field.Count < 2 && !systemRowKeys.ContainsKey(pRow.Name))
                {
                    PimsMessage lv_Msg = new PimsMessage("IDS_W034_1", new string[] { m_TableName }, pRow.Name, "", new string[] { pRow.Name, m_TableName });
                    PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                    // Deletion is deferred to ClearDeletedRows further down. A global model
                    // returns before that call, so its flagged rows are not cleared by this
                    // method.
                    pRow.MarkRowForDelete = true;
                }
            }

            // Duplicate for Weight quality from Volume
            string tmpQuality = "";
            // Collects, once each, the timeless N and X row names (key plus quality) that some
            // periodic row uses but that have no row of their own. Field[0] is compared here with
            // the literal letters N and X, not with the Keys text.
            List<string> lstQualities = new List<string>();
            foreach (PimsTableRow pRow in Rows)
            {
                if (pRow.Period.Value != null)
                {
                    if (pRow.Field[0] != "N" && pRow.Field[0] != "X")
                    {
                        continue;
                    }

                    tmpQuality = m_ParentModel.nameConcat(pRow.Field[0], pRow.Field[1]);//so we have LX or RN
                    // A name that already exists as a row, or that was collected before, is not
                    // added again.
                    if (lstQualities.Contains(tmpQuality) == false && Rows[tmpQuality] == null)
                    {
                        lstQualities.Add(tmpQuality);
                    }
                }
            }

            PimsTableRow tmpRow = null;
            PimsTableRow tmpRow1 = null;
            foreach (string qua in lstQualities)
            {
                // Each missing timeless row is rebuilt from the row for the first period in
                // PeriodTagList, if that row exists. Example: when only the first-period X row of
                // a quality exists, a timeless X row with the same values is added, and the
                // per-period fallback checks below can then find it.
                tmpQuality = m_ParentModel.nameConcat(qua, m_ParentModel.Tags.PeriodTagList[0].PeriodName);// L1B
                tmpRow = Rows[tmpQuality];
                if (tmpRow != null)
                {
                    // AddRow creates the timeless row, and only the first-period row's non-empty
                    // cells are copied into it; its other cells stay unassigned.
                    tmpRow1 = AddRow(qua);
                    foreach (PimsTableColumn pCol in tmpRow.SparseColumnEntries)
                    {
                        tmpRow1[pCol] = tmpRow[pCol];
                    }
                }
            }

            // Global models stop here. The first call runs OverrideLocal, whose result replaces
            // the status gathered so far; a later call on a table that is already validated
            // returns true. The period, consistency and column checks below run only for
            // non-global models.
            if (Model.IsGlobal)
            {
                if (validateResult == true)//only need to validate once
                {
                    return true;
                }
                lv_Status = OverrideLocal(); //Need to override existing timeless data in local or future models					   
                return lv_Status;
            }

            foreach (PimsTableRow pRow in Rows)//validate periods
            {
                // Rows that carry a quality have their third field at Field[2], while key-only
                // rows such as PHASE or TYPE have it at Field[1]. An unknown period is an error
                // only when the row has no plant, since a plant letter can occupy that position. P
                // rows whose name starts with the CTYPE key text are not period-checked in this
                // branch.
                if (pRow.Field[0] == "N" || pRow.Field[0] == "X" || (pRow.Field[0] == "P" && !pRow.Name.StartsWith(m_ParentModel.Keys[(int)KeyCode.CTYPE], false, m_ParentModel.englishCulture)) || pRow.Field[0] == "e")//quality applies to period
                {
                    if (pRow.Field.Count > 2)//period name is not null
                    {
                        if (!Model.Tags.PeriodTagHash.ContainsKey(pRow.Field[2]) && pRow.Plant.Value == null)
                        {
                            lv_Status = false;
                            PimsMessage lv_Msg = new PimsMessage("IDS_W034_1", new string[] { m_TableName }, pRow.Name, "", new string[] { pRow.Name, m_TableName });
                            PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                            pRow.MarkRowForDelete = true;
                        }
                    }
                }
                else if (pRow.Field[0] == m_ParentModel.Keys[(int)KeyCode.PHASE] || pRow.Field[0] == m_ParentModel.Keys[(int)KeyCode.AREA_KEY] || pRow.Field[0] == m_ParentModel.Keys[(int)KeyCode.TYPE] || pRow.Field[0] == m_ParentModel.Keys[(int)KeyCode.CTYPE] || pRow.Field[0] == m_ParentModel.Keys[(int)KeyCode.COUNTRY] || pRow.Field[0] == m_ParentModel.Keys[(int)KeyCode.YIELD] || pRow.Field[0] == m_ParentModel.Keys[(int)KeyCode.BASEPRPY])
                {
                    // A key-only name with no suffix has a single field and is timeless, so it
                    // passes this check.
                    if (pRow.Field.Count > 1)//period name is not null
                    {
                        if (!Model.Tags.PeriodTagHash.ContainsKey(pRow.Field[1]) && pRow.Plant.Value == null)
                        {
                            lv_Status = false;
                            PimsMessage lv_Msg = new PimsMessage("IDS_W034_1", new string[] { m_TableName }, pRow.Name, "", new string[] { pRow.Name, m_TableName });
                            PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                            pRow.MarkRowForDelete = true;
                        }
                    }
                }
            }
            // Rows marked for deletion by the two loops above are removed here, before the checks
            // that read Field[1] and Field[2].
            ClearDeletedRows();

            foreach (PimsTableRow pRow in Rows)
            {
                // For each P row other than one named PHASE, if another row with the same quality
                // also has a value in a column, the P row's value in that column is emptied. The
                // other row's entry is kept. P rows are compared with every other row, N and X
                // rows included.
                if (pRow.Field[0] == "P" && pRow.Name != "PHASE")//no period for property input rows
                {
                    foreach (PimsTableRow pRow1 in Rows)//cannot input no blend
                    {
                        if (pRow != pRow1 && pRow1.Quality.Value == pRow.Quality.Value)//no period only
                        {
                            foreach (PimsTableColumn pCol in Columns)
                            {
                                if (pRow[pCol] != PimsTable.EMPTYVAL && pRow1[pCol] != PimsTable.EMPTYVAL)
                                {
                                    // Writing EMPTYVAL makes the cell read as unassigned in every
                                    // later step.
                                    pRow[pCol] = EMPTYVAL;
                                }
                            }
                        }
                    }
                }
            }

            foreach (PimsTableRow pRow in Rows)
            {
                Boolean locStatus = true;
                // Rows for a later period (not the first period, and not P rows) need a base value
                // in the same column. Each assigned cell is checked against the timeless row
                // first: key plus quality for N and X rows, the bare key otherwise. If that fails,
                // the first-period row is checked.
                if (pRow.Period.Value != null && pRow.Period.Value != m_ParentModel.Tags.PeriodTagList[0].ToString() && pRow.Field[0] != "P")
                {
                    tmpQuality = "";
                    foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                    {
                        if (pRow[pCol] != EMPTYVAL)
                        {
                            if (pRow.Field[0] == "N")
                            {
                                tmpQuality = m_ParentModel.nameConcat("N", pRow.Quality.Value);
                            }
                            else if (pRow.Field[0] == "X")
                            {
                                tmpQuality = m_ParentModel.nameConcat("X", pRow.Quality.Value);
                            }
                            else
                            {
                                tmpQuality = pRow.Field[0];
                            }

                            // Example: an X row for period B with a value in column C is accepted
                            // if the timeless X row of that quality has a value in C.
                            tmpRow = Rows[tmpQuality];
                            if (tmpRow == null || tmpRow[pCol] == EMPTYVAL)
                            {
                                if (pRow.Field[0] == "N")
                                {
                                    tmpQuality = m_ParentModel.nameConcat("N", pRow.Quality.Value, m_ParentModel.Tags.PeriodTagList[0].PeriodName);
                                }
                                else if (pRow.Field[0] == "X")
                                {
                                    tmpQuality = m_ParentModel.nameConcat("X", pRow.Quality.Value, m_ParentModel.Tags.PeriodTagList[0].PeriodName);
                                }
                                else
                                {
                                    tmpQuality = m_ParentModel.nameConcat(pRow.Field[0], m_ParentModel.Tags.PeriodTagList[0].PeriodName);
                                }

                                // Second chance: the first-period row of the same key and quality.
                                // Only when it also lacks a value is IDS_E011 raised and the table
                                // marked invalid.
                                tmpRow = Rows[tmpQuality];
                                if (tmpRow == null || tmpRow[pCol] == EMPTYVAL)
                                {
                                    locStatus = false;
                                }

                                if (locStatus == false)
                                {
                                    lv_Status = false;
                                    PimsMessage lv_Msg = new PimsMessage("IDS_E011", new string[] { TableName }, pRow.Name, pCol.Name, new string[] { pRow.Field[0], pRow.Field[1], pRow.Field[2], pCol.Name });
                                    PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                                }
                            }
                        }
                    }
                }
            }

            // Checks that a minimum does not exceed the maximum for the same quality, plant and
            // column. Only timeless N and X rows drive this loop. tmpRowColumnName holds the
            // quality-plus-plant and column pairs already reported, so a pair found when its N row
            // is visited is not tested again from its X row.
            List<string> tmpRowColumnName = new List<string>();
            foreach (PimsTableRow pRow in Rows)
            {
                if (pRow.Period.Value == null)
                {
                    if (pRow.Field[0] != "X" && pRow.Field[0] != "N")
                    {
                        continue;
                    }
                    PimsTableRow targetRow = null;
                    PimsTableRow compareRow = null;
                    // rowName is quality plus plant. With the N or X letter in front, it names the
                    // opposite bound row.
                    string rowName = m_ParentModel.nameConcat(pRow.Quality.Value, pRow.Plant.Value);
                    foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                    {
                        // Only assigned cells are compared, and pairs already reported are
                        // skipped.
                        if (pRow[pCol] != EMPTYVAL && !tmpRowColumnName.Contains(m_ParentModel.nameConcat(rowName, pCol.Name)))
                        {
                            // there is entry in both "N" and "X" of this quality
                            if (pRow.Field[0] == "X")
                            {
                                tmpQuality = m_ParentModel.nameConcat("N", rowName);
                            }
                            else if (pRow.Field[0] == "N")
                            {
                                tmpQuality = m_ParentModel.nameConcat("X", rowName);
                            }
                            compareRow = Rows[tmpQuality];
                            // Missing bounds default to -1e30 and 1e30. With both rows present,
                            // minAmt comes from the N row and maxAmt from the X row, whichever of
                            // the two is being visited.
                            Double minAmt = -1e30;
                            Double maxAmt = 1e30;
                            if (compareRow != null && compareRow[pCol] != EMPTYVAL)
                            {
                                if (pRow.Field[0] == "N")
                                {
                                    minAmt = pRow[pCol];
                                    maxAmt = compareRow[pCol];
                                }
                                else
                                {
                                    minAmt = compareRow[pCol];
                                    maxAmt = pRow[pCol];
                                }
                            }
                            bool overrideGlobalRows = false;
                            // In periodic models each period's own N and X rows are compared.
                            // minTimeAmount and maxTimeAmount are declared outside the period
                            // loop, so a value found in an earlier period stays in force for later
                            // periods that have no row of their own.
                            if (m_ParentModel.IsPeriodic == true)
                            {
                                Double minTimeAmount = -1e30;
                                Double maxTimeAmount = 1e30;
                                for (int j = 0; j < m_ParentModel.Tags.PeriodTagList.Count; j++)
                                {
                                    // periodRowExist records whether the current period has its
                                    // own N or X value; a period without one is not tested.
                                    bool periodRowExist = false;
                                    rowName = m_ParentModel.nameConcat(pRow.Quality.Value, pRow.Plant.Value);
                                    tmpQuality = m_ParentModel.nameConcat("N", rowName, m_ParentModel.Tags.PeriodTagList[j].PeriodName);
                                    targetRow = Rows[tmpQuality];
                                    if (targetRow != null && targetRow[pCol] != EMPTYVAL)
                                    {
                                        minTimeAmount = targetRow[pCol];
                                        periodRowExist = true;
                                        if (j == 0)
                                        {
                                            // A first-period entry on either side replaces the
                                            // timeless comparison below for this pair.
                                            overrideGlobalRows = true;
                                        }
                                    }
                                    tmpQuality = m_ParentModel.nameConcat("X", rowName, m_ParentModel.Tags.PeriodTagList[j].PeriodName);
                                    targetRow = Rows[tmpQuality];
                                    if (targetRow != null && targetRow[pCol] != EMPTYVAL)
                                    {
                                        maxTimeAmount = targetRow[pCol];
                                        periodRowExist = true;
                                        if (j == 0)
                                        {
                                            overrideGlobalRows = true;
                                        }
                                    }
                                    if (periodRowExist)
                                    {
                                        // An overlap is any of three cases: the period minimum
                                        // exceeds the period maximum; only a period maximum has
                                        // been seen and the timeless minimum exceeds it; or only a
                                        // period minimum has been seen and it exceeds the timeless
                                        // maximum. Example: timeless N of 5 and an X of 4 for
                                        // period B, with no period N row, give 5 - 4 > EPS and
                                        // IDS_E153_1 for B.
                                        if ((minTimeAmount - maxTimeAmount) > EPS || (minTimeAmount == -1e30 && (minAmt - maxTimeAmount) > EPS) || (maxTimeAmount == 1e30 && (minTimeAmount - maxAmt) > EPS))//overlap!!
                                        {
                                            lv_Status = false;
                                            PimsMessage lv_Msg = new PimsMessage("IDS_E153_1", new string[] { TableName }, pRow.Name, pCol.Name, new string[] { rowName, pCol.Name, m_ParentModel.Tags.PeriodTagList[j].PeriodName });
                                            PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                                            // Recording the pair also turns off the timeless test
                                            // below for it.
                                            tmpRowColumnName.Add(m_ParentModel.nameConcat(rowName, pCol.Name));
                                        }
                                    }
                                }
                            }
                            // The timeless pair is tested only when no per-period overlap was
                            // recorded and no first-period row overrode it. Example: timeless N of
                            // 9 and X of 7 in the same column give 9 - 7 > EPS, so IDS_E153 is
                            // raised and the pair is recorded.
                            if (tmpRowColumnName.Contains(m_ParentModel.nameConcat(rowName, pCol.Name)) == false && overrideGlobalRows == false)
                            {
                                if ((minAmt - maxAmt) > EPS)
                                {
                                    lv_Status = false;
                                    PimsMessage lv_Msg = new PimsMessage("IDS_E153", new string[] { TableName }, pRow.Name, pCol.Name, new string[] { rowName, pCol.Name });
                                    PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                                    tmpRowColumnName.Add(m_ParentModel.nameConcat(rowName, pCol.Name));
                                }
                            }
                        }
                    }
                }
            }

            // Without a TYPE row, N and X rows for the qualities listed below raise only warning
            // IDS_W740; the table's status does not change.
            PimsTableRow typeRow = Rows["TYPE"];
            if (typeRow == null)
            {
                foreach (PimsTableRow pRow in Rows)
                {
                    if (pRow.Field[0] != "N" && pRow.Field[0] != "X")
                    {
                        continue;
                    }

                    string btype = (string)pRow.Quality;
                    // The cast reads the row's quality as a string, which is then compared
                    // literally with each listed code.
                    if (btype == "VOC" || btype == "NOX" || btype == "TOX" || btype == "EXT" || btype == "EXB" || btype == "THC" || btype == "CNX")
                    {
                        // report this as a warning
                        PimsMessage lv_Msg = new PimsMessage("IDS_W740", new string[] { }, "", "", new string[] { pRow.Name });
                        PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                    }
                }
            }

            // For a group column, every row value on the group must be matched by each blend
            // member's own value, in the same row or, for a periodic row, in its timeless row;
            // otherwise IDS_E073 is raised. Members that are not blends are skipped. Group columns
            // then skip the material and BLENDS checks below.
            foreach (PimsTableColumn pCol in Columns)
            {
                PimsGroup pGroup = m_ParentModel.Tags.Groups(pCol.Name);
                if (pGroup != null)
                {
                    foreach (PimsTableRow pRow in Rows)
                    {
                        if (pRow[pCol] != EMPTYVAL)//value is defined, otherwise we cannot enforce it
                        {
                            foreach (PimsMaterial pMat in pGroup.MemberList)
                            {
                                if (pMat.IsBlend == true)//do not check direct flow materials because they will not be in blend activity balance
                                {
                                    Boolean abmlOn = true;
                                    PimsTableColumn pCol1 = Columns[pMat.Name];//check if pat is used in bler
                                    if (pCol1 != null && pRow[pCol1] != EMPTYVAL)
                                    {
                                        abmlOn = false;
                                    }
                                    if (abmlOn == true)
                                    {
                                        if (pRow.Period.Value != null)
                                        {
                                            // A periodic row can rely on its timeless row, named
                                            // by key plus quality; a member value there also
                                            // satisfies the check.
                                            tmpRow = Rows[m_ParentModel.nameConcat(pRow.Field[0], pRow.Field[1])];
                                            if (tmpRow != null && pCol1 != null && tmpRow[pCol1] != EMPTYVAL)
                                            {
                                                abmlOn = false;
                                            }
                                        }

                                        if (abmlOn == true)
                                        {
                                            lv_Status = false;
                                            PimsMessage lv_Msg = new PimsMessage("IDS_E073", new string[] { TableName }, pRow.Name, pCol.Name, new string[] { pRow.Field[0], pRow.Field[1], pCol.Name, pMat.Name });
                                            PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    continue;
                }

                // Material columns are recorded in the model tags as used by this table. The flag
                // passed is true when the material's balance type is 2.
                PimsMaterial locMaterial = Model.Tags.Materials(pCol.Name);
                if (locMaterial != null)
                {
                    Model.Tags.AddMaterial(pCol.Name, this, locMaterial.MaterialBalanceType == 2);
                }

                // Every non-group column must match a row name of the model's BLENDS table. A
                // column that matches none raises IDS_W105 and makes validation fail, whether or
                // not it was found as a material.
                Boolean validBlend = true;
                foreach (PimsTableRow pRow in m_ParentModel.BLENDS.Rows)
                {
                    if (pCol.Name == pRow.Name)
                    {
                        validBlend = false;
                        break;
                    }
                }

                if (validBlend == true)
                {
                    lv_Status = false;
                    PimsMessage lv_Msg = new PimsMessage("IDS_W105", new string[] { }, "", pCol.Name, new string[] { pCol.Name });
                    PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                }
            }

            return lv_Status;
        }
        /// <summary>
        /// Copies values from global-model rows that carry a plant letter into the same-named table
        /// of that plant's model. A value is written only where the plant table already has an
        /// entry, either in the matching row or, for a periodic row, in the plant's timeless row.
        /// Each problem adds a message and makes the result false, but processing continues with
        /// the next cell or row.
        /// </summary>
        private bool OverrideLocal()
        {
            bool lv_Status = true;
            PimsMessage lv_Msg;
            foreach (PimsTableRow pRow in Rows)
            {
                PimsModel pModel = null;
                PimsTable pTable = null;
                PimsTableRow pRow1 = null;
                // Rows without a plant leave pRow1 null and are skipped by the copy block below.
                if (pRow.Plant.Value != null)
                {
                    pModel = Model.Tags.Models(pRow.Plant.Value);
                    if (pModel == null)
                    {
                        // An unknown plant name raises IDS_W720, which names the MODELS table, and
                        // the row is not copied.
                        lv_Msg = new PimsMessage("IDS_W720", new string[] { TableName, "MODELS" }, pRow.Name, "", new string[] { TableName, pRow.Name, pRow.Plant.Value });
                        PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                        lv_Status = false;
                    }
                    else
                    {
                        // The plant model must have a table with this table's name; otherwise
                        // IDS_W721 is raised.
                        pTable = pModel.GetTable(TableName);
                        if (pTable == null)
                        {
                            lv_Msg = new PimsMessage("IDS_W721", new string[] { TableName }, pRow.Name, "", new string[] { TableName, pRow.Name, pModel.ModelName });
                            PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                            lv_Status = false;
                        }
                        else
                        {
                            string rowName;
                            // The target row name is key plus quality, with the row's period
                            // appended for a periodic row.
                            if (pRow.Period.Value == null)
                            {
                                rowName = Model.nameConcat(pRow.Field[0], pRow.Field[1]);
                            }
                            else
                            {
                                rowName = Model.nameConcat(pRow.Field[0], pRow.Field[1], pRow.Period.Value);
                            }

                            pRow1 = pTable.Rows[rowName];
                            // When the plant table has only the timeless row, an empty periodic
                            // row is added to it. Its cells are unassigned, so the per-cell logic
                            // below falls back to the plant's timeless row for each of them.
                            if (pRow1 == null && pRow.Period.Value != null)
                            {
                                pRow1 = pTable.Rows[Model.nameConcat(pRow.Field[0], pRow.Field[1])];
                                if (pRow1 != null)//copy the timeless row to row with period
                                {
                                    pRow1 = pTable.AddRow(rowName);
                                }
                            }
                            // With no target row at all, one IDS_W722 message is added for each
                            // non-empty global cell, and the row is skipped.
                            if (pRow1 == null)//did not find a row that matches
                            {
                                foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                                {
                                    lv_Msg = new PimsMessage("IDS_W722", new string[] { TableName }, pRow.Name, pCol.Name, new string[] { TableName, pRow.Name, pModel.ModelName });
                                    PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                                    lv_Status = false;
                                }
                                continue;
                            }
                        }
                    }
                }

                if (pRow1 != null)
                {
                    foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                    {
                        // Columns are matched by name in the plant table. A missing column raises
                        // IDS_W723 and skips only that cell.
                        PimsTableColumn pCol1 = pTable.Columns[pCol.Name];
                        if (pCol1 == null)
                        {
                            lv_Msg = new PimsMessage("IDS_W723", new string[] { TableName }, pRow.Name, pCol.Name, new string[] { TableName, pRow.Name, pCol.Name, pModel.ModelName });
                            PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                            lv_Status = false;
                            continue;
                        }

                        // When the local cell is unassigned, the global value is copied only if
                        // the plant's timeless row has a value in that column. Only periodic rows
                        // have that fallback. Otherwise IDS_W353 is raised and nothing is written.
                        if (pRow1[pCol1] == EMPTYVAL)//cell not assigned in local model
                        {
                            PimsTableRow pRow2 = null;
                            if (pRow.Period.Value != null)
                            {
                                pRow2 = pTable.Rows[Model.nameConcat(pRow.Field[0], pRow.Field[1])];
                            }

                            if (pRow2 == null || pRow2[pCol1] == EMPTYVAL)
                            {
                                lv_Msg = new PimsMessage("IDS_W353", new string[] { TableName }, pRow.Name, pCol.Name, new string[] { pRow.Name, pCol.Name });
                                PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                                lv_Status = false;
                            }
                            else
                            {
                                if (pRow[pCol] != EMPTYVAL)
                                {
                                    pRow1[pCol1] = pRow[pCol];
                                }
                            }
                        }
                        else if (Math.Abs(pRow[pCol]) < m_ParentModel.MainModel.Settings.SMALL)
                        {
                            // When a local value exists but the global value's magnitude is below
                            // the SMALL setting, IDS_W902 is raised and the local value is kept.
                            lv_Msg = new PimsMessage("IDS_W902", new string[] { TableName }, pRow.Name, pCol.Name, new string[] { pRow.Name, pCol.Name });
                            PimsSession.Singleton.PimsMessages.Add(lv_Msg);
                            lv_Status = false;
                        }
                        else
                        {
                            // Otherwise the global value overwrites the local one.
                            if (pRow[pCol] != EMPTYVAL)
                            {
                                pRow1[pCol1] = pRow[pCol];
                            }
                        }
                    }
                }
            }
            // True only when every row and cell went through without a message, since each message
            // branch also sets the status to false.
            return lv_Status;
        }

        /// <summary>
        /// Looks up the blend's column in the model's BLNSPEC table, which is not necessarily this
        /// instance, and gets the season for the period by its name.
        /// </summary>
        private int GetSeason(string blendName, PimsPeriod pPer)
        {
            PimsTableColumn tCol = m_ParentModel.BLNSPEC.Columns[blendName];
            return GetSeason(tCol, pPer.Name);
        }
        /// <summary>
        /// Returns the season number for a column and period, defaulting to 1. The period's own row
        /// is tried first, named by appending the period name directly to the PHASE key text. If
        /// that row is missing or empty for the column, the timeless PHASE row is used.
        /// </summary>
        public int GetSeason(PimsTableColumn pCol, string perName)
        {
            if (pCol == null)
            {
                return 1;
            }

            PimsTableRow tRow = Rows[Model.Keys[(int)KeyCode.PHASE] + perName];
            // Example: no period row and a PHASE value of 2 give 2. A value of 2.7 would be
            // truncated to 2 by the int cast, and no PHASE row gives 1.
            if (tRow == null || tRow[pCol] == EMPTYVAL)
            {
                tRow = Rows[Model.Keys[(int)KeyCode.PHASE]];
            }
            if (tRow == null)
            {
                return 1;
            }
            if (tRow[pCol] == EMPTYVAL)
            {
                return 1;
            }
            else
            {
                return (int)tRow[pCol];
            }
        }

        /// <summary>
        /// Builds the XLP rows for this table in three passes: N and X spec equations per column,
        /// row and period; additive terms tied to those equations; and correlation nonlinearities
        /// per RFG tag. The return value is the base result; problems found here only add messages.
        /// </summary>
        public override bool Generate()
        {
            // The global main model generates nothing from this table.
            if (m_ParentModel.IsGlobal && m_ParentModel == m_ParentModel.MainModel)
            {
                return true;
            }

            int iCount = 0;
            Boolean fixedQuality = false;
            Boolean wgtQuality = false;

            // The BLNMIX local is the table fetched as BLNXXX. Component property values are read
            // through it as [component row, quality column], while the component lists come from
            // the model's BLNMIX property.
            PimsTable BLNMIX = m_ParentModel.GetTable("BLNXXX");
            PimsTable RFG = m_ParentModel.GetTable("RFG");
            // The FACTOR column of WSPECS, if present, holds per-quality scale factors used only
            // by the weight branches.
            PimsTableColumn WSPECFactor = null;
            if (m_ParentModel.WSPECS != null)
            {
                WSPECFactor = m_ParentModel.WSPECS.Columns["FACTOR"];
            }
            bool success = base.Generate();
            // A table with neither rows nor columns returns the base result without adding
            // anything.
            if (Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0)
            {
                return success;
            }

            PimsTableColumn locCol;
            PimsTableRow locRow;
            PimsMaterial locMaterial;
            PimsGroup locGroup;
            PimsMessage locMessage;
            PimsQuality locQuality = null;
            Double qualityScaleFactor;
            string wspecScaleName;
            string prefix = "";
            string tmpStr;
            string tmpStr1;
            XLPEquation locEqn;
            XLPEquation locEqnMass;
            XLPNonlinearity locNonlinearity;
            XLPVariable xlpVar;
            XLPVariable xlpVar1;
            XLPVariable xlpVar2;

            // Each column must name a material or a group. A name that is only a group sets
            // fixedQuality, which selects the per-member branches below. A name that is neither
            // raises IDS_W769 and is skipped. So when fixedQuality is false, locMaterial is not
            // null.
            foreach (PimsTableColumn tabCol in this.Columns)
            {
                fixedQuality = false;
                locMaterial = m_ParentModel.Tags.Materials(tabCol.Name);
                locGroup = m_ParentModel.Tags.Groups(tabCol.Name);
                if (locMaterial == null && locGroup == null)
                {
                    locMessage = new PimsMessage("IDS_W769", new string[] { "BLNSPEC" }, "", "", new string[] { tabCol.Name, this.TableName });
                    PimsSession.Singleton.PimsMessages.Add(locMessage);
                    continue;
                }
                else if (locMaterial == null && locGroup != null)
                {
                    fixedQuality = true;
                }

                foreach (PimsTableRow tabRow in tabCol.SparseRowEntries)
                {
                    // Only N and X rows produce equations in this pass. Other keyed rows are read
                    // elsewhere, for example PHASE by GetSeason and YIELD by the RFG pass.
                    if (tabRow.SystemKey.Value == "X" || tabRow.SystemKey.Value == "N")
                    {
                        qualityScaleFactor = 1.0;
                        wspecScaleName = "";
                        // A WSPECS row for the quality that has text and a FACTOR value supplies
                        // wspecScaleName and qualityScaleFactor. Otherwise these stay empty and
                        // 1.0, and the scaled path in the weight branch is not taken.
                        if (m_ParentModel.WSPECS != null && WSPECFactor != null)
                        {
                            PimsTableRow tRow = m_ParentModel.WSPECS.Rows[tabRow.Field[1]];
                            if (tRow != null && tRow.Text != null && tRow[WSPECFactor] != EMPTYVAL)
                            {
                                wspecScaleName = tRow.Text;
                                qualityScaleFactor = tRow[WSPECFactor];
                            }
                        }
                        // iCount is advanced as periods are skipped or finished and is passed to
                        // recursion lookups as the period position. localPeriodRecord marks a
                        // period-specific row.
                        iCount = 0;
                        Boolean localPeriodRecord = false;
                        foreach (PimsPeriod tmpPeriod in m_ParentModel.Tags.PeriodTagList)
                        {
                            // A periodic row applies from its own period onward. The inner scan
                            // walks the period list and stops at whichever comes first, the row's
                            // period or the current one. Example: with periods A, B and C and a
                            // row for B, period A is skipped, and B and C are built.
                            if (tabRow.Period.Value != null)
                            {
                                Boolean periodReached = false;
                                foreach (PimsPeriod tmpPeriod0 in m_ParentModel.Tags.PeriodTagList)//its sequence should be before the specified period
                                {
                                    if (tabRow.Period.Value == tmpPeriod0.Name)
                                    {
                                        periodReached = true;
                                        break;
                                    }
                                    else if (tmpPeriod.Name == tmpPeriod0.Name)
                                    {
                                        break;
                                    }
                                }
                                if (!periodReached)
                                {
                                    // Periods skipped here still advance iCount.
                                    iCount++;
                                    continue;
                                }
                            }

                            // A timeless row gives way to periodic rows. If a row for any period
                            // up to and including the current one has a value in this column, the
                            // timeless row is skipped for this period. Example: a timeless X row
                            // plus an X row for B with a value here means the timeless row builds
                            // period A only.
                            if (tabRow.Period.Value == null)
                            {
                                PimsTableRow locRow0 = null;
                                foreach (PimsPeriod tmpPeriod0 in m_ParentModel.Tags.PeriodTagList)//its sequence should be before the specified period
                                {
                                    locRow0 = Model.BLNSPEC.Rows[m_ParentModel.nameConcat(tabRow.Name, tmpPeriod0.Name)];
                                    if (locRow0 != null && locRow0[tabCol] != EMPTYVAL)
                                    {
                                        break;
                                    }
                                    else if (tmpPeriod.Name == tmpPeriod0.Name)
                                    {
                                        locRow0 = null;
                                        break;
                                    }
                                }
                                if (locRow0 != null)
                                {
                                    iCount++;
                                    continue;
                                }
                            }
                            else
                            {
                                // A periodic row stops for good when another row for the current
                                // period has its own value in this column; the break leaves the
                                // period loop. Example: rows for A and C give A-row equations for
                                // periods A and B, and the C row takes over from C onward.
                                PimsTableRow locRow0 = Model.BLNSPEC.Rows[m_ParentModel.nameConcat(tabRow.Field[0], tabRow.Field[1], tmpPeriod.Name)];
                                if (locRow0 != null && locRow0 != tabRow && locRow0[tabCol] != EMPTYVAL)
                                {
                                    break;
                                }
                            }

                            // Table reads below depend on this context. Where a BLNMIX value is
                            // empty for the period, it is read again with the context cleared, and
                            // the context is then restored.
                            m_ParentModel.PeriodContext = tmpPeriod;

                            if (locMaterial != null)
                            {
                                prefix = locMaterial.Name;
                            }
                            else if (locGroup != null)
                            {
                                prefix = locGroup.Name;
                            }

                            // The prefix names the blend variables and the equation. For a
                            // periodic row it ends as name plus current period; a timeless row in
                            // a periodic model gives the same; a non-periodic model uses the name
                            // alone. Example: material M, a row for B, current period C and model
                            // S give nameConcat(nameConcat(M, C), S).
                            if (tabRow.Period.Value != null)
                            {
                                prefix = m_ParentModel.nameConcat(prefix, tabRow.Period.Value);
                                localPeriodRecord = true;
                                // For a periodic row the context is the row's own period. Table
                                // reads therefore use the row's period, while the names carry the
                                // current period.
                                m_ParentModel.PeriodContext = m_ParentModel.Tags.Periods(tabRow.Period.Value);
                            }
                            else if (m_ParentModel.IsPeriodic)//use local period
                            {
                                prefix = m_ParentModel.nameConcat(prefix, tmpPeriod.Name);
                            }

                            if (localPeriodRecord == true)
                            {
                                if (locMaterial != null)
                                {
                                    prefix = m_ParentModel.nameConcat(locMaterial.Name, tmpPeriod.Name);
                                }
                                else if (locGroup != null)
                                {
                                    prefix = m_ParentModel.nameConcat(locGroup.Name, tmpPeriod.Name);
                                }
                            }

                            // The model name is appended to the prefix in every case.
                            prefix = m_ParentModel.nameConcat(prefix, m_ParentModel.Name);

                            // The quality in Field[1] must exist in the model tags. Without it,
                            // IDS_W770 is raised and this period gets no equation, though iCount
                            // still advances at the end.
                            locQuality = m_ParentModel.Tags.Qualities(tabRow.Field[1]);
                            if (locQuality == null)
                            {
                                locMessage = new PimsMessage("IDS_W770", new string[] { "BLNSPEC" }, "", "", new string[] { tabRow.Name, this.TableName });
                                PimsSession.Singleton.PimsMessages.Add(locMessage);
                            }
                            else
                            {
                                // abmlOn is true when the material, or any member of the group,
                                // has a row in the PINV table. It matters only for the RECINVSP ==
                                // 2 choice below.
                                Boolean abmlOn = false;
                                if (locMaterial != null)
                                {
                                    if (m_ParentModel.PINV.Rows[locMaterial.Name] != null)
                                    {
                                        abmlOn = true;
                                    }
                                }
                                else if (locGroup != null)
                                {
                                    for (int i = 0; i < locGroup.MemberList.Count; i++)
                                    {
                                        if (m_ParentModel.PINV.Rows[locGroup.MemberList[i].ToString()] != null)
                                        {
                                            abmlOn = true;
                                        }
                                    }
                                }

                                // Volume and weight qualities build the same kind of equation.
                                // Volume uses the V variables (BVBL, QVBL, qVBL, Evbl) and weight
                                // uses the W variables (BWBL, QWBL, qWBL, Ewbl). The equation is
                                // named key, quality and prefix; X rows make it LE and N rows GE.
                                if (locQuality.WeightQuality == false)
                                {
                                    locEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat(tabRow.Field[0], tabRow.Field[1], prefix));
                                    if (tabRow.SystemKey.Value == "X")
                                    {
                                        locEqn.Type = (int)PimsEquationType.LE;
                                    }
                                    else if (tabRow.SystemKey.Value == "N")
                                    {
                                        locEqn.Type = (int)PimsEquationType.GE;
                                    }

                                    if (!fixedQuality)
                                    {
                                        // The blend variable that carries the spec value as
                                        // coefficient is chosen by settings. In periodic models
                                        // with RECINVSP above 0 and a quality flagged
                                        // AbmlOutputQuality, it is qVBL, tied to QVBL by an Evbl
                                        // equation. With RECINVSP equal to 2 and abmlOn, it is
                                        // QVBL. Otherwise it is BVBL. Example: a spec value of 9
                                        // puts coefficient 9 on the chosen variable.
                                        if (Model.IsPeriodic && Model.Settings.RECINVSP > 0 && locQuality.AbmlOutputQuality)
                                        {
                                            xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("qVBL", prefix));
                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tabRow[tabCol]);
                                            locEqnMass = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat("Evbl", prefix));
                                            if (locEqnMass == null)
                                            {
                                                // Evbl holds qVBL with +1 and QVBL with -1. It is
                                                // searched for first, so several spec rows sharing
                                                // this prefix do not add its terms twice.
                                                locEqnMass = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("Evbl", prefix));
                                                m_ParentModel.NewXLPLinearNonZero(locEqnMass, xlpVar, 1.0);
                                                xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QVBL", prefix));
                                                m_ParentModel.NewXLPLinearNonZero(locEqnMass, xlpVar, -1.0);
                                            }
                                        }
                                        else if (Model.IsPeriodic && Model.Settings.RECINVSP == 2 && abmlOn)
                                        {
                                            xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QVBL", prefix));
                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tabRow[tabCol]);
                                        }
                                        else
                                        {
                                            xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("BVBL", prefix));
                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tabRow[tabCol]);
                                        }

                                        // For blend materials, the component terms are skipped
                                        // when the quality is made elsewhere. That is the case
                                        // when a non-index correlation lists the quality among
                                        // OutProps, or when the material's ABMLMAP column has a
                                        // row whose Field[0] is the quality. The equation then
                                        // keeps only the blend term, and iCount advances before
                                        // the next period.
                                        Boolean useEmbededSpec = false;
                                        if (locMaterial.IsBlend == true)
                                        {
                                            foreach (PimsABMLCorrelation tmpCorr in m_ParentModel.Tags.ABMLCorrTagList)
                                            {
                                                if (!tmpCorr.IsIndexCorrelation)
                                                {
                                                    if (tmpCorr.Name == "CARBOB2")
                                                    {
                                                        // For the correlation named CARBOB2 with slack
                                                        // inputs, a quality that is one of the last nSlacks
                                                        // inputs also gets the bilinear term -QVBL times its
                                                        // Q variable. Example: nInProps 10 and nSlacks 2
                                                        // test inputs 8 and 9.
                                                        if (tmpCorr.nSlacks > 0)
                                                        {
                                                            for (int i = tmpCorr.nInProps - tmpCorr.nSlacks; i < tmpCorr.nInProps; i++)
                                                            {
                                                                if (tmpCorr.InProps[i] == locQuality.Name)
                                                                {
                                                                    xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QVBL", prefix));
                                                                    xlpVar1 = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("Q", locQuality.Name, prefix));
                                                                    m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -1.0);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    if (tmpCorr.OutProps.Contains(locQuality.Name) == true)//check if any blendmaker correlation can make this property
                                                    {
                                                        useEmbededSpec = true;
                                                        break;
                                                    }

                                                    // Additives make this quality
                                                    PimsTableColumn corrCol = m_ParentModel.ABMLMAP.Columns[locMaterial.Name];
                                                    if (corrCol != null)
                                                    {
                                                        foreach (PimsTableRow cRow in corrCol.SparseRowEntries)
                                                        {
                                                            if (cRow.Field[0] == locQuality.Name)
                                                            {
                                                                useEmbededSpec = true;
                                                                break;
                                                            }
                                                        }
                                                        if (useEmbededSpec) break;
                                                    }
                                                }
                                            }
                                            if (useEmbededSpec)
                                            {
                                                iCount++;
                                                continue;
                                            }
                                        }

                                        // Each component in the blend's BLNMIX column adds minus
                                        // its property to the equation. A fixed value becomes a
                                        // linear coefficient on the component's B variable; a
                                        // recursed property becomes a bilinear term. Example: a
                                        // component property of 7.5 gives coefficient -7.5. A
                                        // component with no value, even without period context,
                                        // adds nothing.
                                        locCol = m_ParentModel.BLNMIX.Columns[locMaterial.Name];
                                        if (locCol != null)
                                        {
                                            foreach (PimsTableRow tabRow2 in locCol.SparseRowEntries)
                                            {
                                                // The component variable is named B, component and
                                                // prefix, so every quality of this blend and period
                                                // refers to the same name.
                                                xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", tabRow2.Name, prefix));
                                                PimsRecursion pRec = m_ParentModel.GetRecursion(tabRow.Field[1], tabRow2.Name);
                                                if (pRec == null)
                                                {
                                                    // The value is read with the period context first.
                                                    // Only an empty value is read again with the context
                                                    // cleared, and the context is set back to the
                                                    // current period straight after.
                                                    if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL)
                                                    {
                                                        m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -BLNMIX[tabRow2.Name, tabRow.Field[1]]);
                                                    }
                                                    else
                                                    {
                                                        m_ParentModel.PeriodContext = null;
                                                        if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL)
                                                        {
                                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -BLNMIX[tabRow2.Name, tabRow.Field[1]]);
                                                        }
                                                        m_ParentModel.PeriodContext = tmpPeriod;
                                                    }
                                                }
                                                else
                                                {
                                                    // A recursed property uses the recursion's variable
                                                    // for period position iCount, with coefficient -1 on
                                                    // the product.
                                                    xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                                    m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -1.0);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For a group column, the single equation gets a blend
                                        // term for every member whose BlendType is Specification.
                                        // Each term is named by the member, the period in periodic
                                        // models, and the model name. Members not found as
                                        // materials, or with another blend type, are left out.
                                        for (int pIndex = 0; pIndex < locGroup.MemberList.Count; pIndex++)
                                        {
                                            string locStr = locGroup.MemberList[pIndex].ToString();
                                            PimsMaterial fromMaterial = m_ParentModel.Tags.Materials(locStr);
                                            if (fromMaterial == null || fromMaterial.BlendType != BlendType.Specification)
                                            {
                                                continue;
                                            }

                                            // Member names get the period in periodic models and
                                            // the model name in every case, matching the prefix
                                            // built for single materials.
                                            if (m_ParentModel.IsPeriodic)
                                            {
                                                locStr = m_ParentModel.nameConcat(locStr, tmpPeriod.Name);
                                            }
                                            locStr = m_ParentModel.nameConcat(locStr, m_ParentModel.Name);

                                            // The same three-way choice of blend variable as for a
                                            // single material is made per member, with the
                                            // member's own qVBL and Evbl pair.
                                            if (Model.IsPeriodic && Model.Settings.RECINVSP > 0 && locQuality.AbmlOutputQuality)
                                            {
                                                xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("qVBL", locStr));
                                                m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tabRow[tabCol]);
                                                locEqnMass = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat("Evbl", locStr));
                                                if (locEqnMass == null)
                                                {
                                                    locEqnMass = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("Evbl", locStr));
                                                    m_ParentModel.NewXLPLinearNonZero(locEqnMass, xlpVar, 1.0);
                                                    xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QVBL", locStr));
                                                    m_ParentModel.NewXLPLinearNonZero(locEqnMass, xlpVar, -1.0);
                                                }
                                            }
                                            else if (Model.IsPeriodic && Model.Settings.RECINVSP == 2 && abmlOn)
                                            {
                                                xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QVBL", locStr));
                                                m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tabRow[tabCol]);
                                            }
                                            else
                                            {
                                                xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("BVBL", locStr));
                                                m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tabRow[tabCol]);
                                            }

                                            // The same embedded-quality test as for a single
                                            // material, run per member. A member that passes it
                                            // keeps its blend term, adds no component terms, and
                                            // advances iCount.
                                            Boolean useEmbededSpec = false;
                                            if (fromMaterial.IsBlend == true)
                                            {
                                                foreach (PimsABMLCorrelation tmpCorr in m_ParentModel.Tags.ABMLCorrTagList)
                                                {
                                                    if (!tmpCorr.IsIndexCorrelation)
                                                    {
                                                        if (tmpCorr.Name == "CARBOB2")
                                                        {
                                                            if (tmpCorr.nSlacks > 0)
                                                            {
                                                                for (int i = tmpCorr.nInProps - tmpCorr.nSlacks; i < tmpCorr.nInProps; i++)
                                                                {
                                                                    if (tmpCorr.InProps[i] == locQuality.Name)
                                                                    {
                                                                        xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QVBL", prefix));
                                                                        xlpVar1 = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("Q", locQuality.Name, prefix));
                                                                        m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -1.0);
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        if (tmpCorr.OutProps.Contains(locQuality.Name) == true)//check if any blendmaker correlation can make this property
                                                        {
                                                            useEmbededSpec = true;
                                                            break;
                                                        }

                                                        // Additives make this quality
                                                        PimsTableColumn corrCol = m_ParentModel.ABMLMAP.Columns[fromMaterial.Name];
                                                        if (corrCol != null)
                                                        {
                                                            foreach (PimsTableRow cRow in corrCol.SparseRowEntries)
                                                            {
                                                                if (cRow.Field[0] == locQuality.Name)
                                                                {
                                                                    useEmbededSpec = true;
                                                                    break;
                                                                }
                                                            }
                                                            if (useEmbededSpec) break;
                                                        }
                                                    }
                                                }
                                                if (useEmbededSpec)
                                                {
                                                    iCount++;
                                                    continue;
                                                }
                                            }

                                            // A member with no BLNMIX column adds no component
                                            // terms.
                                            locCol = m_ParentModel.BLNMIX.Columns[locGroup.MemberList[pIndex].ToString()];
                                            if (locCol == null)
                                            {
                                                continue;
                                            }
                                            foreach (PimsTableRow tabRow2 in locCol.SparseRowEntries)
                                            {
                                                // Component terms per member, as for a single
                                                // material but with the member's own name in the B
                                                // variables.
                                                xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", tabRow2.Name, locStr));
                                                PimsRecursion pRec = m_ParentModel.GetRecursion(tabRow.Field[1], tabRow2.Name);
                                                if (pRec == null)
                                                {
                                                    if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL)
                                                    {
                                                        m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -BLNMIX[tabRow2.Name, tabRow.Field[1]]);
                                                    }
                                                    else
                                                    {
                                                        m_ParentModel.PeriodContext = null;
                                                        if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL)
                                                        {
                                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -BLNMIX[tabRow2.Name, tabRow.Field[1]]);
                                                        }
                                                        m_ParentModel.PeriodContext = tmpPeriod;
                                                    }
                                                }
                                                else
                                                {
                                                    xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                                    m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -1.0);
                                                }
                                            }
                                        }
                                    }
                                }
                                else//AVGWT
                                {
                                    // Same equation naming and sense as the volume branch, but
                                    // with W blend variables; component coefficients are converted
                                    // as described below.
                                    locEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat(tabRow.Field[0], tabRow.Field[1], prefix));
                                    if (tabRow.SystemKey.Value == "X")
                                    {
                                        locEqn.Type = (int)PimsEquationType.LE;
                                    }
                                    else if (tabRow.SystemKey.Value == "N")
                                    {
                                        locEqn.Type = (int)PimsEquationType.GE;
                                    }

                                    if (!fixedQuality)
                                    {
                                        // Weight counterpart of the blend-variable choice: qWBL
                                        // tied to QWBL by Ewbl, then QWBL, then BWBL.
                                        if (Model.IsPeriodic && Model.Settings.RECINVSP > 0 && locQuality.AbmlOutputQuality)
                                        {
                                            xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("qWBL", prefix));
                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tabRow[tabCol]);
                                            locEqnMass = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat("Ewbl", prefix));
                                            if (locEqnMass == null)
                                            {
                                                locEqnMass = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("Ewbl", prefix));
                                                m_ParentModel.NewXLPLinearNonZero(locEqnMass, xlpVar, 1.0);
                                                xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QWBL", prefix));
                                                m_ParentModel.NewXLPLinearNonZero(locEqnMass, xlpVar, -1.0);
                                            }
                                        }
                                        else if (Model.IsPeriodic && Model.Settings.RECINVSP == 2 && abmlOn)
                                        {
                                            xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QWBL", prefix));
                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tabRow[tabCol]);
                                        }
                                        else
                                        {
                                            xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("BWBL", prefix));
                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tabRow[tabCol]);
                                        }

                                        // Embedded-quality test for weight qualities. Unlike the
                                        // volume branch, it has no CARBOB2 slack term.
                                        Boolean useEmbededSpec = false;
                                        if (locMaterial.IsBlend == true)
                                        {
                                            foreach (PimsABMLCorrelation tmpCorr in m_ParentModel.Tags.ABMLCorrTagList)
                                            {
                                                if (!tmpCorr.IsIndexCorrelation)
                                                {
                                                    if (tmpCorr.OutProps.Contains(locQuality.Name) == true)//check if any blendmaker correlation can make this property
                                                    {
                                                        useEmbededSpec = true;
                                                        break;
                                                    }

                                                    // Additives make this quality
                                                    PimsTableColumn corrCol = m_ParentModel.ABMLMAP.Columns[locMaterial.Name];
                                                    if (corrCol != null)
                                                    {
                                                        foreach (PimsTableRow cRow in corrCol.SparseRowEntries)
                                                        {
                                                            if (cRow.Field[0] == locQuality.Name)
                                                            {
                                                                useEmbededSpec = true;
                                                                break;
                                                            }
                                                        }
                                                        if (useEmbededSpec) break;
                                                    }
                                                }
                                            }
                                            if (useEmbededSpec)
                                            {
                                                iCount++;
                                                continue;
                                            }
                                        }


                                        locCol = m_ParentModel.BLNMIX.Columns[locMaterial.Name];

                                        if (locCol != null)
                                        foreach (PimsTableRow tabRow2 in locCol.SparseRowEntries)
                                        {
                                            // Components not found as materials are skipped.
                                            // fromVTW is the XVTW setting, or GVTW for gas
                                            // components.
                                            PimsMaterial componentMaterial = m_ParentModel.Tags.Materials(tabRow2.Name);
                                            if (componentMaterial != null)
                                            {
                                                Double fromVTW = m_ParentModel.Settings.XVTW;
                                                if (componentMaterial.IsGas)
                                                {
                                                    fromVTW = m_ParentModel.Settings.GVTW;
                                                }
                                                // These are the same B component variables as in the
                                                // volume branch; only their coefficients are
                                                // converted.
                                                xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", tabRow2.Name, prefix));
                                                PimsRecursion pRec = m_ParentModel.GetRecursion(tabRow.Field[1], componentMaterial.Name);
                                                // The scaled path is taken only when the quality has
                                                // no recursion for the component and WSPECS gave a
                                                // name and a factor other than 1. If none of the
                                                // options below applies, the normal path runs.
                                                if (pRec == null && wspecScaleName != "" && qualityScaleFactor != 1.0)
                                                {
                                                    pRec = m_ParentModel.GetRecursion(wspecScaleName, componentMaterial.Name);
                                                    if (pRec == null)
                                                    {
                                                        // Without a recursion on the scaled name, the
                                                        // coefficient is minus the scaled name's BLNMIX
                                                        // value times the factor. Example: a scaled value of
                                                        // 3 and a factor of 2 give -6. The value is read in
                                                        // period context when both it and the quality's own
                                                        // value are present; otherwise it is read once more
                                                        // without context.
                                                        if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL && BLNMIX[tabRow2.Name, wspecScaleName] != EMPTYVAL)
                                                        {
                                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -BLNMIX[tabRow2.Name, wspecScaleName] * qualityScaleFactor);
                                                            continue;
                                                        }
                                                        else
                                                        {
                                                            m_ParentModel.PeriodContext = null;
                                                            if (BLNMIX[tabRow2.Name, wspecScaleName] != EMPTYVAL)
                                                            {
                                                                m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -BLNMIX[tabRow2.Name, wspecScaleName] * qualityScaleFactor);
                                                                m_ParentModel.PeriodContext = tmpPeriod;
                                                                continue;
                                                            }
                                                            else
                                                            {
                                                                m_ParentModel.PeriodContext = tmpPeriod;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A recursion on the scaled name is multiplied with
                                                        // the component's B variable, with coefficient
                                                        // -qualityScaleFactor. The continue skips the normal
                                                        // path for this component.
                                                        xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                                        m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -qualityScaleFactor);
                                                        continue;
                                                    }
                                                }
                                                // On the normal path, vtwFactor is the material's
                                                // VTW, or fromVTW times the component's SPG value in
                                                // BLNMIX when there is one. Example: fromVTW 2 and
                                                // SPG 0.75 give 1.5, so a property of 10 yields
                                                // coefficient -15.
                                                PimsRecursion spgRecNull = m_ParentModel.GetRecursion("SPG", componentMaterial.Name);
                                                Double vtwFactor = componentMaterial.VTW;
                                                if (BLNMIX[tabRow2.Name, "SPG"] != EMPTYVAL)
                                                {
                                                    vtwFactor = fromVTW * BLNMIX[tabRow2.Name, "SPG"];
                                                }
                                                // Four cases combine the property and SPG
                                                // recursions. Neither gives a linear term of
                                                // -vtwFactor times the property. SPG only gives a
                                                // bilinear term with the SPG variable and -fromVTW
                                                // times the property. Property only gives a bilinear
                                                // term with -vtwFactor. Both give a trilinear term
                                                // of B, property and SPG variables with -fromVTW.
                                                if (pRec == null && spgRecNull == null)
                                                {
                                                    if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL)
                                                    {
                                                        m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -vtwFactor * BLNMIX[tabRow2.Name, tabRow.Field[1]]);
                                                    }
                                                    else
                                                    {
                                                        m_ParentModel.PeriodContext = null;
                                                        if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL)
                                                        {
                                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -vtwFactor * BLNMIX[tabRow2.Name, tabRow.Field[1]]);
                                                        }
                                                        m_ParentModel.PeriodContext = tmpPeriod;
                                                    }
                                                }
                                                else if (pRec == null)
                                                {
                                                    xlpVar1 = spgRecNull.GetXlpVar(m_ParentModel, iCount);
                                                    if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL)
                                                    {
                                                        m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -fromVTW * BLNMIX[tabRow2.Name, tabRow.Field[1]]);
                                                    }
                                                    else
                                                    {
                                                        m_ParentModel.PeriodContext = null;
                                                        if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL)
                                                        {
                                                            m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -fromVTW * BLNMIX[tabRow2.Name, tabRow.Field[1]]);
                                                        }
                                                        m_ParentModel.PeriodContext = tmpPeriod;
                                                    }
                                                }
                                                else if (spgRecNull == null)
                                                {
                                                    xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                                    m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -vtwFactor);
                                                }
                                                else
                                                {
                                                    xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                                    xlpVar2 = spgRecNull.GetXlpVar(m_ParentModel, iCount);
                                                    m_ParentModel.AddTrilinearTerm(locEqn, xlpVar, xlpVar1, xlpVar2, -fromVTW);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For a group column with a weight quality, each member
                                        // with a BLNMIX column gets its own blend term and
                                        // component terms. Unlike the volume group branch, there
                                        // is no Specification filter and no embedded-quality test.
                                        for (int pIndex = 0; pIndex < locGroup.MemberList.Count; pIndex++)
                                        {
                                            string locStr = locGroup.MemberList[pIndex].ToString();
                                            // Members without a BLNMIX column are skipped before
                                            // any term is added, so they get no blend term either.
                                            locCol = m_ParentModel.BLNMIX.Columns[locStr];

                                            if (locCol == null)
                                            {
                                                continue;
                                            }

                                            if (m_ParentModel.IsPeriodic)
                                            {
                                                locStr = m_ParentModel.nameConcat(locStr, tmpPeriod.Name);
                                            }
                                            locStr = m_ParentModel.nameConcat(locStr, m_ParentModel.Name);

                                            // Per-member choice of qWBL with Ewbl, QWBL or BWBL,
                                            // as in the single-material weight branch.
                                            if (Model.IsPeriodic && Model.Settings.RECINVSP > 0 && locQuality.AbmlOutputQuality)
                                            {
                                                xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("qWBL", locStr));
                                                m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tabRow[tabCol]);
                                                locEqnMass = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat("Ewbl", locStr));
                                                if (locEqnMass == null)
                                                {
                                                    locEqnMass = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("Ewbl", locStr));
                                                    m_ParentModel.NewXLPLinearNonZero(locEqnMass, xlpVar, 1.0);
                                                    xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QWBL", locStr));
                                                    m_ParentModel.NewXLPLinearNonZero(locEqnMass, xlpVar, -1.0);
                                                }
                                            }
                                            else if (Model.IsPeriodic && Model.Settings.RECINVSP == 2 && abmlOn)
                                            {
                                                xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QWBL", locStr));
                                                m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tabRow[tabCol]);
                                            }
                                            else
                                            {
                                                xlpVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("BWBL", locStr));
                                                m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tabRow[tabCol]);
                                            }

                                            foreach (PimsTableRow tabRow2 in locCol.SparseRowEntries)
                                            {
                                                PimsMaterial componentMaterial = m_ParentModel.Tags.Materials(tabRow2.Name);
                                                if (componentMaterial != null)
                                                {
                                                    Double fromVTW = m_ParentModel.Settings.XVTW;
                                                    if (componentMaterial.IsGas)
                                                    {
                                                        fromVTW = m_ParentModel.Settings.GVTW;
                                                    }

                                                    xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", tabRow2.Name, locStr));

                                                    // The same scaled and normal paths as the
                                                    // single-material weight branch, with the member's
                                                    // name in the variables.
                                                    PimsRecursion pRec = m_ParentModel.GetRecursion(tabRow.Field[1], componentMaterial.Name);
                                                    if (pRec == null && wspecScaleName != "" && qualityScaleFactor != 1.0)
                                                    {
                                                        pRec = m_ParentModel.GetRecursion(wspecScaleName, componentMaterial.Name);
                                                        if (pRec == null)
                                                        {
                                                            if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL && BLNMIX[tabRow2.Name, wspecScaleName] != EMPTYVAL)
                                                            {
                                                                m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -BLNMIX[tabRow2.Name, wspecScaleName] * qualityScaleFactor);
                                                                continue;
                                                            }
                                                            else
                                                            {
                                                                m_ParentModel.PeriodContext = null;
                                                                if (BLNMIX[tabRow2.Name, wspecScaleName] != EMPTYVAL)
                                                                {
                                                                    m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -BLNMIX[tabRow2.Name, wspecScaleName] * qualityScaleFactor);
                                                                    m_ParentModel.PeriodContext = tmpPeriod;
                                                                    continue;
                                                                }
                                                                else
                                                                {
                                                                    m_ParentModel.PeriodContext = tmpPeriod;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                                            m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -qualityScaleFactor);
                                                            continue;
                                                        }
                                                    }
                                                    PimsRecursion spgRecNull = m_ParentModel.GetRecursion("SPG", componentMaterial.Name);
                                                    Double vtwFactor = componentMaterial.VTW;
                                                    if (BLNMIX[tabRow2.Name, "SPG"] != EMPTYVAL)
                                                    {
                                                        // SPG is multiplied by the component's liquid or gas
                                                        // factor, as in the material branch.
                                                        vtwFactor = fromVTW * BLNMIX[tabRow2.Name, "SPG"];
                                                    }
                                                    if (pRec == null && spgRecNull == null)
                                                    {
                                                        if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL)
                                                        {
                                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -vtwFactor * BLNMIX[tabRow2.Name, tabRow.Field[1]]);
                                                        }
                                                        else
                                                        {
                                                            m_ParentModel.PeriodContext = null;
                                                            if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL)
                                                            {
                                                                m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -vtwFactor * BLNMIX[tabRow2.Name, tabRow.Field[1]]);
                                                            }
                                                            m_ParentModel.PeriodContext = tmpPeriod;
                                                        }
                                                    }
                                                    else if (pRec == null)
                                                    {
                                                        xlpVar1 = spgRecNull.GetXlpVar(m_ParentModel, iCount);
                                                        if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL)
                                                        {
                                                            m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -fromVTW * BLNMIX[tabRow2.Name, tabRow.Field[1]]);
                                                        }
                                                        else
                                                        {
                                                            m_ParentModel.PeriodContext = null;
                                                            if (BLNMIX[tabRow2.Name, tabRow.Field[1]] != EMPTYVAL)
                                                            {
                                                                m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -fromVTW * BLNMIX[tabRow2.Name, tabRow.Field[1]]);
                                                            }
                                                            m_ParentModel.PeriodContext = tmpPeriod;
                                                        }
                                                    }
                                                    else if (spgRecNull == null)
                                                    {
                                                        xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                                        m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -vtwFactor);
                                                    }
                                                    else
                                                    {
                                                        xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                                        xlpVar2 = spgRecNull.GetXlpVar(m_ParentModel, iCount);
                                                        m_ParentModel.AddTrilinearTerm(locEqn, xlpVar, xlpVar1, xlpVar2, -fromVTW);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Reached once a period's equation is complete, or after its
                                // quality was not found. The period context is cleared and iCount
                                // advances.
                                m_ParentModel.PeriodContext = null;
                                iCount++;
                            }
                        }
                    }
                }
            }

            locRow = null;
            // Additive pass. For each additive and period, the additive's X row and then its N row
            // are examined. Each value links a spec equation, if one exists under the name built
            // here, to the additive's B variable. iCount restarts at 0 for each additive.
            foreach (PimsAdditive tmpAdditive in m_ParentModel.Tags.AdditiveTagList)
            {
                iCount = 0;
                foreach (PimsPeriod tmpPeriod in m_ParentModel.Tags.PeriodTagList)
                {
                    m_ParentModel.PeriodContext = tmpPeriod;
                    for (int i = 0; i < 2; i++)
                    {
                        if (i == 0)
                        {
                            locRow = m_ParentModel.BLNSPEC.Rows[m_ParentModel.nameConcat("X", tmpAdditive.Name)];
                        }
                        if (i == 1)
                        {
                            locRow = m_ParentModel.BLNSPEC.Rows[m_ParentModel.nameConcat("N", tmpAdditive.Name)];
                        }

                        if (locRow != null)
                        {
                            foreach (PimsTableColumn tabCol in locRow.SparseColumnEntries)
                            {
                                if (locRow[tabCol] != EMPTYVAL)
                                {
                                    // The equation is looked up by row name, column, period and
                                    // model name. When none exists under that name, nothing is
                                    // added for the cell.
                                    locEqn = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat(locRow.Name, tabCol.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                    if (locEqn != null)
                                    {
                                        xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", tmpAdditive.Name, tabCol.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                        // The additive's B variable for the column gets -1 in the
                                        // spec equation and VolumeConversion in the additive's
                                        // balance equation for period position iCount.
                                        m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -1.0);
                                        locMaterial = m_ParentModel.Tags.Materials(tmpAdditive.Name);
                                        if (locMaterial != null)
                                        {
                                            locEqn = locMaterial.GetBalanceEqn(m_ParentModel, iCount);
                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tmpAdditive.VolumeConversion);
                                        }
                                        else
                                        {
                                            // An additive that is not a material is looked up as a
                                            // utility. If it is neither, the -1 term stays but
                                            // there is no balance term.
                                            PimsUtility locUtility = m_ParentModel.Tags.Utilities(tmpAdditive.Name);
                                            if (locUtility != null)
                                            {
                                                locEqn = locUtility.GetBalanceEqn(m_ParentModel, iCount);
                                                m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, tmpAdditive.VolumeConversion);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A missing X row falls back to N, and a missing N row to X. IDS_E487
                            // is raised only when both are missing, once in each of the two
                            // passes, so twice per period.
                            if (i == 0)
                            {
                                locRow = m_ParentModel.BLNSPEC.Rows[m_ParentModel.nameConcat("N", tmpAdditive.Name)];
                            }
                            if (i == 1)
                            {
                                locRow = m_ParentModel.BLNSPEC.Rows[m_ParentModel.nameConcat("X", tmpAdditive.Name)];
                            }
                            if (locRow == null)
                            {
                                locMessage = new PimsMessage("IDS_E487", new string[] { Model.ADDITIVE.TableName }, tmpAdditive.Name, "", new string[] { m_ParentModel.nameConcat("N", tmpAdditive.Name), tmpAdditive.Name });
                                PimsSession.Singleton.PimsMessages.Add(locMessage);
                            }
                        }
                    }

                    // Additive quality terms, for each blend named by the additive quality that
                    // exists as a material.
                    foreach (PimsAdditiveQuality tmpAQ in tmpAdditive.AdditiveQualities)
                    {
                        foreach (string tmpBlend in tmpAQ.AdditiveBlends)
                        {
                            PimsMaterial pBlend = m_ParentModel.Tags.Materials(tmpBlend);
                            if (pBlend != null)
                            {
                                tmpStr = "";
                                // tmpStr ends up as the name of the last level in AdditiveLevels.
                                // It names the E, G and R equations and the level quality below.
                                foreach (PimsAdditiveLevel tmpAL in tmpAQ.AdditiveLevels)
                                {
                                    tmpStr = tmpAL.Name;
                                }

                                // Each existing X or N spec equation of the additive quality for
                                // this blend and period gets one term per level: minus the level's
                                // LevelSuscep on that level's B variable.
                                for (int i = 0; i < 2; i++)
                                {
                                    if (i == 0)
                                    {
                                        locRow = m_ParentModel.BLNSPEC.Rows[m_ParentModel.nameConcat("X", tmpAQ.Name)];
                                    }
                                    if (i == 1)
                                    {
                                        locRow = m_ParentModel.BLNSPEC.Rows[m_ParentModel.nameConcat("N", tmpAQ.Name)];
                                    }

                                    if (locRow != null)
                                    {
                                        locEqn = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat(locRow.Name, pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                        if (locEqn != null)
                                        {
                                            foreach (PimsAdditiveLevel tmpAL in tmpAQ.AdditiveLevels)
                                            {
                                                xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", tmpAL.Name, pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                                m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -tmpAL.LevelSuscep);
                                            }
                                        }
                                    }
                                }

                                // Each level's B variable gets +1 in the E equation and minus its
                                // LevelAmount in the G equation.
                                foreach (PimsAdditiveLevel tmpAL in tmpAQ.AdditiveLevels)
                                {
                                    xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", tmpAL.Name, pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));

                                    locEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("E", tmpStr, pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                    m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, 1.0);
                                    locEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("G", tmpStr, pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                    m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -tmpAL.LevelAmount);
                                }
                                // The R equation holds the blend quantity times the level quality
                                // variable, with coefficient 1. The blend quantity is BVBL, unless
                                // the model is periodic with RECINVSP of 2 or more, in which case
                                // it is QVBL.
                                locEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("R", tmpStr, pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                if (Model.Settings.RECINVSP < 2 || !Model.IsPeriodic)
                                {
                                    xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("BVBL", pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));//blend volume
                                }
                                else
                                {
                                    xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QVBL", pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));//blend volume
                                }

                                // The level quality variable comes from its recursion when there
                                // is one and is a Q variable otherwise. It is reused for the G
                                // equation below.
                                PimsRecursion pRec = m_ParentModel.GetRecursion(tmpStr, pBlend.Name);
                                if (pRec != null)
                                {
                                    xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                }
                                else
                                {
                                    xlpVar1 = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", tmpStr, pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                }
                                m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, 1.0);
                                // The blend quantity and level quality variables are registered
                                // together as a complementarity set.
                                Model.AddComplementaritySet(xlpVar, xlpVar1);

                                // The G equation also gets the additive's B variable for this
                                // blend times the same level quality variable.
                                locEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("G", tmpStr, pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", tmpAdditive.Name, pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, 1.0);
                                locEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("E", tmpStr, pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                XLPEquation locEqn2 = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("R", tmpStr, pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));

                                // For each component of the blend, the E and R equations both get
                                // plus the additive quality's property and minus the level
                                // quality's property on the component's B variable. Each term is
                                // linear or bilinear with a recursion variable; a property with
                                // neither adds no term.
                                locCol = m_ParentModel.BLNMIX.Columns[pBlend.Name];
                                foreach (PimsTableRow tabRow2 in locCol.SparseRowEntries)
                                {
                                    xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", tabRow2.Name, pBlend.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                    pRec = m_ParentModel.GetRecursion(tmpAQ.Name, tabRow2.Name);
                                    if (pRec == null)
                                    {
                                        if (BLNMIX[tabRow2.Name, tmpAQ.Name] != EMPTYVAL)
                                        {
                                            m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, BLNMIX[tabRow2.Name, tmpAQ.Name]);
                                            m_ParentModel.NewXLPLinearNonZero(locEqn2, xlpVar, BLNMIX[tabRow2.Name, tmpAQ.Name]);
                                        }
                                    }
                                    else
                                    {
                                        xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                        m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, +1.0);
                                        m_ParentModel.AddBilinearTerm(locEqn2, xlpVar, xlpVar1, +1.0);
                                    }

                                    pRec = m_ParentModel.GetRecursion(tmpStr, tabRow2.Name);
                                    if (pRec == null)
                                    {
                                        if (BLNMIX[tabRow2.Name, tmpStr] != EMPTYVAL)
                                        {
                                            m_ParentModel.pXLP.NewXLPLinearNonZero(locEqn, xlpVar, -BLNMIX[tabRow2.Name, tmpStr]);
                                            m_ParentModel.pXLP.NewXLPLinearNonZero(locEqn2, xlpVar, -BLNMIX[tabRow2.Name, tmpStr]);
                                        }
                                    }
                                    else
                                    {
                                        xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                        m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -1.0);
                                        m_ParentModel.AddBilinearTerm(locEqn2, xlpVar, xlpVar1, -1.0);
                                    }
                                }
                            }
                        }
                    }
                    // iCount counts the periods of the current additive and serves as the period
                    // position in the recursion and balance lookups.
                    iCount++;
                }
            }

            // ADD PIMS BLENDING LOGIC FOR SPECIFICATIONS
            foreach (PimsRFG blspTag in m_ParentModel.Tags.RFGTagList)
            {
                string correlationName = "";
                int iPropId = blspTag.PropId;
                int iCorr = 0;

                PimsMaterial locBlend = m_ParentModel.Tags.Materials(blspTag.BlendName);
                PimsGroup locGroup2 = m_ParentModel.Tags.Groups(blspTag.BlendName);

                if (locBlend == null && locGroup2 == null)
                {
                    continue;
                }

                // FuelType values of 2 or below and 11 give EPA, 3 and 10 give CARB, 4 to 9 give
                // CARB3, and 12 to 14 give CARB3M. Other values leave the name as initialised.
                if (blspTag.FuelType <= 2 || blspTag.FuelType == 11)//EPA
                {
                    correlationName = "EPA";
                }
                else if (blspTag.FuelType == 3 || blspTag.FuelType == 10)//ARB1
                {
                    correlationName = "CARB";
                }
                else if (blspTag.FuelType > 3 && blspTag.FuelType < 10)//ARB3
                {
                    correlationName = "CARB3";
                }
                else if (blspTag.FuelType == 12 || blspTag.FuelType == 13 || blspTag.FuelType == 14)//ARB3M
                {
                    correlationName = "CARB3M";
                }

                PimsABMLCorrelation tmpCorr = null;

                // tmpCorr is the correlation with that name, matched case-insensitively. When it
                // is null, the input properties below may be renamed through RBOB, CARBOB or
                // CARBOB2 instead.
                foreach (PimsABMLCorrelation tmpCorr1 in m_ParentModel.Tags.ABMLCorrTagList)
                {
                    if (tmpCorr1.Name.ToUpper() == correlationName.ToUpper())
                    {
                        tmpCorr = tmpCorr1;
                        break;
                    }
                }

                // The correlation index is looked up by name in the XLP model; a negative index
                // makes no instance.
                iCorr = m_ParentModel.pXLP.GetBMLCorrelationIndex(correlationName);
                XLPBMLCorrelation locCorr = null;
                if (iCorr >= 0)
                {
                    locCorr = m_ParentModel.pXLP.MakeAddBMLCorrelationInstance(iCorr);
                }
                if (locCorr != null)
                {
                    // iCount starts at -1 and is raised at the top of each period, so it equals
                    // the period's position in PeriodTagList even for periods that are skipped.
                    iCount = -1;
                    PimsPeriod fixedPeriod = null;
                    // A tag with a period applies to that period only, and an unknown period drops
                    // the tag entirely. A tag without a period applies to every period whose
                    // season, from GetSeason for the blend, equals the tag's Season.
                    if (blspTag.Period.Length > 0)
                    {
                        fixedPeriod = m_ParentModel.Tags.Periods(blspTag.Period);
                        if (fixedPeriod == null) continue;
                    }
                    string propName = blspTag.PropName;    // Input quality name. Prefixed with '#' for weight quality.
                    // The quality, looked up without the leading character, decides between QVBL
                    // and QWBL below. When it is null, QVBL is used.
                    PimsQuality quality = m_ParentModel.Tags.Qualities(propName.Substring(1));
                    PimsRecursion pRec;

                    foreach (PimsPeriod tmpPeriod in m_ParentModel.Tags.PeriodTagList)
                    {
                        wgtQuality = false;
                        iCount++;
                        if (fixedPeriod != null)
                        {
                            if (tmpPeriod != fixedPeriod) continue;
                        }
                        else if (blspTag.Season != GetSeason(blspTag.BlendName, tmpPeriod))//Check season
                        {
                            continue;
                        }

                        // If there is a periodic RFG row for the same period, ABML Correlation for
                        // Non-Periodic will not add the periodic equations.
                        if (fixedPeriod == null && tmpPeriod.PeriodName.Length > 0)
                        {
                            // wgtQuality is reused as a flag here. It is set when another RFG tag
                            // for the same blend is named by this tag's name plus the period name.
                            foreach (PimsRFG tmpRFG in m_ParentModel.Tags.RFGTagList)
                            {
                                if (m_ParentModel.nameConcat(blspTag.Name, tmpPeriod.PeriodName) == tmpRFG.Name
                                    && tmpRFG.BlendName == blspTag.BlendName)
                                {
                                    wgtQuality = true;
                                    break;
                                }
                            }
                        }

                        // The period context is set only for periods that are actually built.
                        if (!wgtQuality)
                        {
                            m_ParentModel.PeriodContext = tmpPeriod;
                            // For a group blend, one equation is named by property, group, period
                            // and model. For every member with a value in the BLNSPEC row named
                            // propName, it gets -1 times the member's blend variable (QVBL, or
                            // QWBL for a weight quality) times that member's quality variable.
                            if (locBlend == null && locGroup2 != null)
                            {
                                locEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat(propName, blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                foreach (PimsMaterial tMat in locGroup2.MemberList)
                                {
                                    PimsTableColumn col = m_ParentModel.BLNSPEC.Columns[tMat.Name];
                                    PimsTableRow row = m_ParentModel.BLNSPEC.Rows[propName];
                                    if (col != null && row != null && row[col] != EMPTYVAL)
                                    {
                                        xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QVBL", tMat.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                        if (quality != null && quality.WeightQuality == true)
                                        {
                                            xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QWBL", tMat.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                        }

                                        pRec = m_ParentModel.GetRecursion(propName.Substring(1), tMat.Name);
                                        if (pRec != null)
                                        {
                                            xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                        }
                                        else
                                        {
                                            xlpVar1 = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", propName.Substring(1), tMat.Name, tmpPeriod.PeriodName, m_ParentModel.Name));
                                        }
                                        m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -1.0);
                                    }
                                }
                            }
                            else
                            {
                                // _Blend Quality details
                                locEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat(propName, blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                // For a single blend, the equation gets -1 times the blend
                                // variable (QVBL, or QWBL for a weight quality) times the quality
                                // variable xlpVar1. xlpVar1 comes from the recursion when there is
                                // one and is a Q variable otherwise.
                                xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QVBL", blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));//blend quality
                                if (quality != null && quality.WeightQuality == true)
                                {
                                    xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QWBL", blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                }

                                pRec = m_ParentModel.GetRecursion(propName.Substring(1), blspTag.BlendName);
                                if (pRec != null)
                                {
                                    xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                }
                                else
                                {
                                    xlpVar1 = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", propName.Substring(1), blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                }
                                m_ParentModel.AddBilinearTerm(locEqn, xlpVar, xlpVar1, -1.0);

                                // Nonlinearity with tag name _Name
                                XLPEquation locEqn2 = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat("Q", propName.Substring(1), blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                XLPVariable locVar1 = null;
                                XLPVariable locVar2 = null;

                                // The correlation equation for this property, blend and period is
                                // built only if it does not exist yet. When it exists, this period
                                // adds only the bilinear term above.
                                if (locEqn2 == null)
                                {
                                    locEqn2 = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("Q", propName.Substring(1), blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                    locNonlinearity = null;

                                    XLPVariable poolVar = null;
                                    PimsRecursion pRecursion = m_ParentModel.GetRecursion(propName.Substring(1), blspTag.BlendName);
                                    // With a recursion, a WRAP nonlinearity is built over the
                                    // quality variable and the recursion's pool collector
                                    // variable. Without one, the same is built over the blend's
                                    // QVBL or QWBL variable.
                                    if (pRecursion != null)
                                    {
                                        // The pool variable is named by the recursion's
                                        // PoolCollectorColumn plus the period and model name.
                                        poolVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat(pRecursion.PoolCollectorColumn, tmpPeriod.PeriodName, m_ParentModel.Name));
                                        locNonlinearity = m_ParentModel.pXLP.MakeNonLinearityFastWRAP(correlationName, (short)iPropId, locEqn2, 1.0);//make equation
                                        if (locNonlinearity != null)
                                        {
                                            m_ParentModel.pXLP.AddNonLinearityVariable(locNonlinearity, xlpVar1);
                                            m_ParentModel.pXLP.AddNonLinearityVariable(locNonlinearity, poolVar);
                                        }
                                    }
                                    else
                                    {
                                        PimsQuality pQ = m_ParentModel.Tags.Qualities(propName.Substring(1));
                                        if (pQ != null && !pQ.WeightQuality)
                                        {
                                            // FindVariableObject finds the QVBL or QWBL variable
                                            // created for the blend equation just above. When the
                                            // quality is unknown, poolVar stays null.
                                            poolVar = m_ParentModel.pXLP.FindVariableObject(m_ParentModel.nameConcat("QVBL", blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                        }
                                        else if (pQ != null)
                                        {
                                            poolVar = m_ParentModel.pXLP.FindVariableObject(m_ParentModel.nameConcat("QWBL", blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                        }

                                        if (poolVar != null)
                                        {
                                            locNonlinearity = m_ParentModel.pXLP.MakeNonLinearityFastWRAP(correlationName, (short)iPropId, locEqn2, 1.0);
                                            if (locNonlinearity != null)
                                            {
                                                m_ParentModel.pXLP.AddNonLinearityVariable(locNonlinearity, xlpVar1);
                                                m_ParentModel.pXLP.AddNonLinearityVariable(locNonlinearity, poolVar);
                                            }
                                        }
                                    }

                                    if (locNonlinearity == null)
                                    {
                                        // If no WRAP nonlinearity was made, a BML nonlinearity
                                        // with coefficient -1 is used, and the quality variable
                                        // also gets +1 linearly in the same equation.
                                        locNonlinearity = m_ParentModel.pXLP.MakeNonLinearityFastBML(correlationName, (short)iPropId, locEqn2, -1.0);
                                        m_ParentModel.pXLP.AddNonLinearityVariable(locNonlinearity, xlpVar1);
                                        m_ParentModel.NewXLPLinearNonZero(locEqn2, xlpVar1, 1.0);
                                    }

                                    if (locNonlinearity != null)
                                    {
                                        // bound the variable based on user input
                                        PimsTableRow dataRow = Rows[m_ParentModel.Keys[(int)KeyCode.YIELD]];
                                        // The bounds on the quality variable follow the blend
                                        // column's value in the YIELD row.
                                        PimsTableColumn dataCol = Columns[blspTag.BlendName];

                                        // A YIELD value of 1 gives [-100, 100]. Otherwise EPA fuel
                                        // types get [0, 3000] when TightBoundsOn and [-1000, 5000]
                                        // when it is off. With TightBoundsOn, non-EPA fuel types
                                        // get [-100, 100] whatever the YIELD value.
                                        if (m_ParentModel.MainModel.Settings.TightBoundsOn)
                                        {
                                            if (blspTag.FuelType <= 2 || blspTag.FuelType == 11)//EPA
                                            {
                                                // Standard Logic
                                                if (dataRow != null && dataCol != null && dataRow[dataCol] == 1.0)
                                                {
                                                    xlpVar1.LowerBnd = -100;
                                                    xlpVar1.UpperBnd = 100;
                                                }
                                                else
                                                {
                                                    xlpVar1.LowerBnd = 0;
                                                    xlpVar1.UpperBnd = 3000;
                                                }
                                            }
                                            else
                                            {
                                                xlpVar1.LowerBnd = -100;
                                                xlpVar1.UpperBnd = 100;
                                            }
                                        }
                                        else
                                        {
                                            if (dataRow != null && dataCol != null && dataRow[dataCol] == 1.0)
                                            {
                                                xlpVar1.LowerBnd = -100;
                                                xlpVar1.UpperBnd = 100;
                                            }
                                            else
                                            {
                                                xlpVar1.LowerBnd = -1000;
                                                xlpVar1.UpperBnd = 5000;
                                            }
                                        }
                                        // MakeCheckDerivedProperty is applied to the quality
                                        // variable after its bounds are set.
                                        m_ParentModel.MakeCheckDerivedProperty(m_ParentModel.pXLP, xlpVar1);	// Q1B has been used in ABML

                                        // The tag's coefficients are appended to the nonlinearity
                                        // first, then one variable per input property in order.
                                        for (int i = 0; i < blspTag.NumCoeffs; i++)
                                        {
                                            m_ParentModel.pXLP.AddNonLinearityValue(locNonlinearity, blspTag.Coeffs[i]);
                                        }
                                        for (int i = 0; i < blspTag.NumInProps; i++)
                                        {
                                            // Input property i of the correlation instance is
                                            // mapped to a model quality name in tmpStr. Up to
                                            // three renamings apply: a fuel-type correlation
                                            // output, the RFG row's Text, and the tag-level
                                            // correlation's InProps entry.
                                            tmpStr = locCorr.GetBMLInputPropertyId(i);
                                            tmpStr1 = tmpStr;

                                            Boolean newStr = false;
                                            // CARBOB and CARBOB2 can take GDSUL/GDSUH/GGC as input
                                            PimsABMLCorrelation corrToApply = null;
                                            // FuelType 11 maps to RBOB, 6 and 7 to CARBOB, and 8
                                            // to 10 and 12 to 14 to CARBOB2. This renaming is used
                                            // only when no tag-level correlation was found.
                                            if (blspTag.FuelType == 11)//RBOB
                                            {
                                                corrToApply = m_ParentModel.Tags.ABMLCorrs("RBOB");
                                            }
                                            else if (blspTag.FuelType == 6 || blspTag.FuelType == 7)//CARBOB
                                            {
                                                corrToApply = m_ParentModel.Tags.ABMLCorrs("CARBOB");
                                            }
                                            else if ((blspTag.FuelType >= 8 && blspTag.FuelType <= 10) || blspTag.FuelType == 12 || blspTag.FuelType == 13 || blspTag.FuelType == 14)//CARBOB2
                                            {
                                                corrToApply = m_ParentModel.Tags.ABMLCorrs("CARBOB2");
                                            }

                                            if (corrToApply != null && tmpCorr == null)
                                            {
                                                for (int j = 0; j < corrToApply.nOutProps; j++)
                                                {
                                                    // The first output whose text begins with the three
                                                    // characters of the id replaces the name, and newStr
                                                    // marks that renaming.
                                                    if (corrToApply.OutPropText[j].Substring(0, 3) == tmpStr)//same blnspec
                                                    {
                                                        tmpStr = corrToApply.OutProps[j];
                                                        newStr = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            // locRow2 is the RFG row for the name after that
                                            // renaming. It supplies Text, RFGINDEX, MAX and MIN
                                            // below.
                                            PimsTableRow locRow2 = m_ParentModel.RFG.Rows[tmpStr];
                                            PimsTableColumn locCol1 = m_ParentModel.RFG.Columns[m_ParentModel.Keys[(int)KeyCode.RFGINDEX]];
                                            // Without the earlier renamings, the RFG row's Text
                                            // replaces the name, but only when the row has no
                                            // RFGINDEX value or the column is absent.
                                            if (!newStr && tmpCorr == null && locRow2 != null && locRow2.Text != null)
                                            {
                                                if (locCol1 == null || locRow2[locCol1] == EMPTYVAL)
                                                {
                                                    tmpStr = locRow2.Text;
                                                }
                                            }

                                            // Scale and offset start from the tag. A tag-level
                                            // correlation entry replaces each of them when it
                                            // differs from 1 and 0, and its blend-specific arrays
                                            // replace them again in the same way. Precedence is
                                            // therefore blend-specific, then correlation, then
                                            // tag.
                                            Double tmpScale = blspTag.Scale[i];
                                            Double tmpOffset = blspTag.Offset[i];

                                            // No dependency in RFG for either correlation. Correlation specific scale / offset has priority
                                            if (tmpCorr != null)
                                            {
                                                for (int pIndex = 0; pIndex < tmpCorr.nInProps; pIndex++)
                                                {
                                                    // Correlation input texts are compared with the
                                                    // upper-cased name. The first match renames the
                                                    // property to InProps and ends the search.
                                                    if (tmpCorr.InPropText[pIndex] == tmpStr.ToUpper())
                                                    {
                                                        tmpStr = tmpCorr.InProps[pIndex];
                                                        if (tmpCorr.Scale[pIndex] != 1.0)
                                                        {
                                                            tmpScale = tmpCorr.Scale[pIndex];
                                                        }
                                                        if (tmpCorr.Offset[pIndex] != 0.0)
                                                        {
                                                            tmpOffset = tmpCorr.Offset[pIndex];
                                                        }

                                                        // both RFG and Correlation have blend specific scale / offset - blend specific value takes precedence
                                                        Double[] blendSpecPropValues = new Double[tmpCorr.nInProps];
                                                        if (tmpCorr.BlendScale.ContainsKey(blspTag.BlendName) == true)
                                                        {
                                                            blendSpecPropValues = (tmpCorr.BlendScale[locBlend.Name]);
                                                            if (blendSpecPropValues[pIndex] != 1.0)
                                                            {
                                                                tmpScale = blendSpecPropValues[pIndex];
                                                            }
                                                        }

                                                        if (tmpCorr.BlendOffset.ContainsKey(locBlend.Name) == true)
                                                        {
                                                            blendSpecPropValues = tmpCorr.BlendOffset[locBlend.Name];
                                                            if (blendSpecPropValues[pIndex] != 0.0)
                                                            {
                                                                tmpOffset = blendSpecPropValues[pIndex];
                                                            }
                                                        }
                                                        break;
                                                    }
                                                }
                                            }

                                            // tmpStr2 names the variable that the correlation
                                            // actually uses; it stays tmpStr while scale and
                                            // offset are the defaults.
                                            string tmpStr2 = tmpStr;

                                            // A non-default scale or offset gives the input its
                                            // own tag name from ABMLNewTag, registered as an
                                            // offset tag for tmpStr. That name is tied to tmpStr
                                            // by the linking equation further down.
                                            if (tmpOffset != 0.0 || tmpScale != 1.0)
                                            {
                                                tmpStr2 = m_ParentModel.ABMLNewTag(tmpStr);
                                                m_ParentModel.Tags.AddABMLOffSetTag(tmpStr, tmpStr2);
                                            }

                                            // The input variable comes from the recursion when
                                            // there is one; otherwise it is the Q variable for
                                            // tmpStr2, this blend and this period.
                                            pRec = m_ParentModel.GetRecursion(tmpStr2, blspTag.BlendName);
                                            if (pRec != null)
                                            {
                                                xlpVar1 = pRec.GetXlpVar(m_ParentModel, iCount);
                                            }
                                            else
                                            {
                                                xlpVar1 = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", tmpStr2, blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                            }

                                            bool isRelaxed = false;
                                            // A non-empty, non-zero RELAX value in the RFG row
                                            // marks the property as relaxed. That turns off
                                            // regulatory bounds for it here and in the
                                            // derived-property bounds below.
                                            if (RFG[tmpStr, "RELAX"] != EMPTYVAL && RFG[tmpStr, "RELAX"] != 0) // a relaxed property bounds will be ignored.
                                            {
                                                isRelaxed = true;
                                            }

                                            // Tag bounds apply only to a variable that is not
                                            // fixed, only when either model enforces regulatory
                                            // bounds, and only when the property is not relaxed. A
                                            // value of ±1e20 marks a side with no bound.
                                            if (xlpVar1.LowerBnd != xlpVar1.UpperBnd)
                                            {
                                                if (m_ParentModel.Settings.EnforceRegulatoryBounds || m_ParentModel.MainModel.Settings.EnforceRegulatoryBounds)
                                                {
                                                    if (isRelaxed == false)
                                                    {
                                                        if (blspTag.LowerBounds[i] != -1e+20)
                                                        {
                                                            xlpVar1.LowerBnd = blspTag.LowerBounds[i];
                                                        }
                                                        if (blspTag.UpperBounds[i] != 1e+20)
                                                        {
                                                            xlpVar1.UpperBnd = blspTag.UpperBounds[i];
                                                        }
                                                    }
                                                }
                                            }

                                            // RFG MAX and MIN values are applied after the tag
                                            // bounds, so they take precedence whenever present.
                                            if (locRow2 != null)
                                            {
                                                if (locRow2["MAX"] != EMPTYVAL)
                                                {
                                                    xlpVar1.UpperBnd = locRow2["MAX"];
                                                }
                                                if (locRow2["MIN"] != EMPTYVAL)
                                                {
                                                    xlpVar1.LowerBnd = locRow2["MIN"];
                                                }
                                            }

                                            bool isDerived = false;
                                            // A derived input has an RFG row, not renamed through
                                            // a correlation, with an RFGINDEX value and a Text
                                            // that differs from its name. The Text must name a
                                            // property calculator or a quality index for that
                                            // quality; otherwise IDS_E636 is raised.
                                            if (!newStr && locRow2 != null && locCol1 != null && locRow2.Text != null && locRow2[locCol1] != EMPTYVAL && locRow2.Name != locRow2.Text)
                                            {
                                                isDerived = true;
                                                // Check if the declared depedency refers to a Quality Index
                                                PimsPropertyCalculator pTag = null;
                                                PimsQualityIndex pTagQI = null;
                                                XLPNonlinearity locNonLinearity2 = null;

                                                // A calculator matches by its Text when it is not
                                                // suppressed, or by the row's own name either way.
                                                // Quality indexes are searched only when no
                                                // calculator matched.
                                                foreach (PimsPropertyCalculator tPTag in m_ParentModel.Tags.PropCalcTagList)
                                                {
                                                    if ((!tPTag.PropertySuppressed && tPTag.Name == locRow2.Text) || tPTag.Name == locRow2.Name)
                                                    {
                                                        pTag = tPTag;
                                                        break;
                                                    }
                                                }

                                                if (pTag == null)
                                                {
                                                    foreach (PimsQualityIndex tPTagQI in m_ParentModel.Tags.QualityIndexList)
                                                    {
                                                        if (tPTagQI.QualityName == locRow2.Name && tPTagQI.Name == locRow2.Text)
                                                        {
                                                            pTagQI = tPTagQI;
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (pTag == null && pTagQI == null)
                                                {
                                                    locMessage = new PimsMessage("IDS_E636", new string[] { "RFG" }, locRow2.Name, m_ParentModel.Keys[(int)KeyCode.RFGINDEX], new string[] { locRow2.Text });
                                                    PimsSession.Singleton.PimsMessages.Add(locMessage);
                                                }

                                                // In Periodic add SpecXX_Alky_PER1, add Q_Alky_Comp
                                                int sCount = -1;
                                                // The defining Q equation for tmpStr is built for
                                                // each period in turn, stopping at the first period
                                                // where it already exists. sCount is that period's
                                                // position, passed to recursion lookups. The quality
                                                // is flagged AbmlOutputQuality.
                                                foreach (PimsPeriod tmpPeriod1 in m_ParentModel.Tags.PeriodTagList)
                                                {
                                                    sCount++;
                                                    locEqn = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat("Q", tmpStr, blspTag.BlendName, tmpPeriod1.PeriodName, m_ParentModel.Name));
                                                    if (locEqn != null)
                                                    {
                                                        break;
                                                    }
                                                    locEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("Q", tmpStr, blspTag.BlendName, tmpPeriod1.PeriodName, m_ParentModel.Name));

                                                    PimsQuality pQuality = m_ParentModel.Tags.Qualities(tmpStr);
                                                    if (pQuality != null)
                                                    {
                                                        pQuality.AbmlOutputQuality = true; // All ABMLOutput properties for all periods should be included in the validation report
                                                    }

                                                    if (pTag != null)
                                                    {
                                                        // The target variable is the Text property's
                                                        // variable for period position sCount, or its Q
                                                        // variable when there is no recursion.
                                                        pRec = m_ParentModel.GetRecursion(locRow2.Text, blspTag.BlendName);
                                                        if (pRec != null)
                                                        {
                                                            locVar1 = pRec.GetXlpVar(m_ParentModel, sCount);
                                                        }
                                                        else
                                                        {
                                                            locVar1 = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", locRow2.Text, blspTag.BlendName, tmpPeriod1.PeriodName, m_ParentModel.Name));
                                                        }

                                                        // Each argument name in the expression is replaced,
                                                        // as a whole word, by the name of its Q variable for
                                                        // this blend and period, and the target variable is
                                                        // subtracted at the end. Example: with arguments A
                                                        // and B, A+B becomes the Q-variable name for A plus
                                                        // that for B, minus the target's name.
                                                        string strExpr = pTag.PropertyExpression;
                                                        for (int q = 0; q < pTag.NArgs; q++)
                                                        {
                                                            // If the first '!' in the expression is followed by
                                                            // the current argument's name, every '!' is removed
                                                            // before the replacement.
                                                            int at = strExpr.IndexOf('!');
                                                            if (at >= 0 && strExpr.Substring(at + 1, pTag.StrArgs[q].Length) == pTag.StrArgs[q])
                                                            {
                                                                strExpr = strExpr.Replace("!", ""); // For such as ZMID= SPGCOMP-(.8762!SPG85-.8747!SPG95)/(SPG85-SPG95), Replace the ! to half with the replacement ""
                                                            }
                                                            tmpStr1 = m_ParentModel.nameConcat("Q", pTag.StrArgs[q], blspTag.BlendName, tmpPeriod1.PeriodName, m_ParentModel.Name);
                                                            strExpr = Regex.Replace(strExpr, @"\b" + pTag.StrArgs[q] + @"\b", tmpStr1);
                                                        }
                                                        strExpr = strExpr + "-" + locVar1.Name.ToString();
                                                        // The nonlinearity is named after the equation, with
                                                        // _PC appended.
                                                        locNonLinearity2 = m_ParentModel.pXLP.MakeNonLinearityFastNLE(locEqn.Name + "_PC", strExpr, locEqn, 1.0);
                                                        m_ParentModel.pXLP.AddNonLinearityVariable(locNonLinearity2, locVar1);

                                                        // A target or argument variable whose name contains
                                                        // an operator raises IDS_E748.
                                                        if (m_ParentModel.ContainsOperator(locVar1.Name))
                                                        {
                                                            locMessage = new PimsMessage("IDS_E748", new string[] { "BLNSPEC" }, locRow2.Text,
                                                                 blspTag.BlendName, new string[] { locVar1.Name, "BLNSPEC with Property Calculator expression" });
                                                            PimsSession.Singleton.PimsMessages.Add(locMessage);
                                                        }

                                                        locVar2 = null;
                                                        // Each argument's variable is added to the
                                                        // nonlinearity. After this loop, locVar2 is the last
                                                        // argument's variable.
                                                        for (int pCount = 0; pCount < pTag.NArgs; pCount++)
                                                        {
                                                            pRec = m_ParentModel.GetRecursion(pTag.StrArgs[pCount], blspTag.BlendName);
                                                            if (pRec != null)
                                                            {
                                                                locVar2 = pRec.GetXlpVar(m_ParentModel, sCount);
                                                            }
                                                            else
                                                            {
                                                                locVar2 = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pTag.StrArgs[pCount], blspTag.BlendName, tmpPeriod1.PeriodName, m_ParentModel.Name));
                                                            }
                                                            m_ParentModel.pXLP.AddNonLinearityVariable(locNonLinearity2, locVar2);
                                                            if (m_ParentModel.ContainsOperator(locVar2.Name))
                                                            {
                                                                locMessage = new PimsMessage("IDS_E748", new string[] { "BLNSPEC" }, pTag.StrArgs[pCount],
                                                                     blspTag.BlendName, new string[] { locVar2.Name, "BLNSPEC with Property Calculator expression" });
                                                                PimsSession.Singleton.PimsMessages.Add(locMessage);
                                                            }
                                                        }
                                                        m_ParentModel.pXLP.AddNonLinearity(locNonLinearity2); // so locNonLinearity2 will be added to the active non-linearity list.

                                                        // bounds for Q variable
                                                        if ((!m_ParentModel.Settings.EnforceRegulatoryBounds && !m_ParentModel.MainModel.Settings.EnforceRegulatoryBounds) || isRelaxed)
                                                        {
                                                            Double locB = m_ParentModel.CalcFromProp(pTag.Name, locVar1.LowerBnd, 0, blspTag.BlendName);
                                                            Double locU = m_ParentModel.CalcFromProp(pTag.Name, locVar1.UpperBnd, 0, blspTag.BlendName);
                                                            if (locB < locU)
                                                            {
                                                                locVar2.LowerBnd = locB;
                                                                locVar2.UpperBnd = locU;
                                                            }
                                                            else
                                                            {
                                                                locVar2.LowerBnd = locU;
                                                                locVar2.UpperBnd = locB;
                                                            }
                                                            locVar2.Value = m_ParentModel.CalcFromProp(pTag.Name, locVar1.Value, 0, blspTag.BlendName);
                                                        }
                                                    }
                                                    else if (pTagQI != null)
                                                    {
                                                        // XXX_QI must be converted after it is calculated.
                                                        locNonLinearity2 = m_ParentModel.pXLP.MakeNonLinearityFast((short)PimsReporting.PimsFunctionTypes.XDGNQUAL, locEqn, -1.0);
                                                        if (locNonLinearity2 != null)
                                                        {
                                                            pRec = m_ParentModel.GetRecursion(pTagQI.QualityName, blspTag.BlendName);
                                                            if (pRec != null)
                                                            {
                                                                locVar1 = pRec.GetXlpVar(m_ParentModel, sCount);
                                                            }
                                                            else
                                                            {
                                                                locVar1 = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pTagQI.QualityName, blspTag.BlendName, tmpPeriod1.PeriodName, m_ParentModel.Name));
                                                            }

                                                            m_ParentModel.pXLP.AddNonLinearityVariable(locNonLinearity2, locVar1);
                                                            m_ParentModel.pXLP.AddNonLinearity(locNonLinearity2); // so locNonLinearity2 will be added to the active non-linearity list.
                                                            for (int i1 = 0; i1 < pTagQI.NValues; i1++)
                                                            {
                                                                m_ParentModel.pXLP.AddNonLinearityValue(locNonLinearity2, pTagQI.Xvalues[i1]);
                                                            }
                                                            for (int i1 = 0; i1 < pTagQI.NValues; i1++)
                                                            {
                                                                m_ParentModel.pXLP.AddNonLinearityValue(locNonLinearity2, pTagQI.Yvalues[i1]);
                                                            }

                                                            pRec = m_ParentModel.GetRecursion(locRow2.Text, blspTag.BlendName);
                                                            if (pRec != null)
                                                            {
                                                                locVar2 = pRec.GetXlpVar(m_ParentModel, sCount);
                                                            }
                                                            else
                                                            {
                                                                locVar2 = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", locRow2.Text, blspTag.BlendName, tmpPeriod1.PeriodName, m_ParentModel.Name));
                                                            }
                                                            // The index variable passes through
                                                            // MakeCheckDerivedProperty and then gets +1 in the
                                                            // same equation.
                                                            m_ParentModel.MakeCheckDerivedProperty(m_ParentModel.pXLP, locVar2);
                                                            m_ParentModel.NewXLPLinearNonZero(locEqn, locVar2, 1.0);

                                                            // Set the bounds for variable XDGNQUAL depends on,
                                                            if (((!m_ParentModel.Settings.EnforceRegulatoryBounds && !m_ParentModel.MainModel.Settings.EnforceRegulatoryBounds) || isRelaxed) && pTagQI.QualityName == tmpStr)
                                                            {
                                                                Double locB = m_ParentModel.CalcFromIndex(pTagQI.QualityName, locVar2.LowerBnd, 1, out InterpolationResult localResult);
                                                                Double locU = m_ParentModel.CalcFromIndex(pTagQI.QualityName, locVar2.UpperBnd, 1, out localResult);
                                                                if (locB < locU)
                                                                {
                                                                    locVar1.LowerBnd = locB;
                                                                    locVar1.UpperBnd = locU;
                                                                }
                                                                else
                                                                {
                                                                    locVar1.LowerBnd = locU;
                                                                    locVar1.UpperBnd = locB;
                                                                }

                                                                locVar1.Value = m_ParentModel.CalcFromIndex(pTagQI.QualityName, locVar2.Value, 1, out localResult);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // With default scale and offset, the input variable
                                            // goes straight into the nonlinearity. Otherwise the
                                            // scaled tmpStr2 variable is added instead, and a
                                            // linking equation is built.
                                            if (tmpScale == 1.0 && tmpOffset == 0.0)
                                            {
                                                m_ParentModel.pXLP.AddNonLinearityVariable(locNonlinearity, xlpVar1);
                                            }
                                            else
                                            {

                                                // This lookup matches the one for xlpVar1 above, so
                                                // both refer to the tmpStr2 variable.
                                                pRec = m_ParentModel.GetRecursion(tmpStr2, blspTag.BlendName);
                                                if (pRec != null)
                                                {
                                                    xlpVar2 = pRec.GetXlpVar(m_ParentModel, iCount);
                                                }
                                                else
                                                {
                                                    xlpVar2 = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", tmpStr2, blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                                }
                                                m_ParentModel.pXLP.AddNonLinearityVariable(locNonlinearity, xlpVar2);

                                                m_ParentModel.MakeCheckDerivedProperty(m_ParentModel.pXLP, xlpVar2);	// Look for the Bounds of Q in the RFG/INDEX
                                                // The linking equation is searched for first and
                                                // built only when absent, so it is not extended
                                                // twice when several tags use the same scaled input.
                                                locEqn = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat("Q", tmpStr2, blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                                if (locEqn == null)
                                                {
                                                    locEqn = m_ParentModel.pXLP.MakeAddReturnEquationNew(m_ParentModel.nameConcat("Q", tmpStr2, blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                                    pRec = m_ParentModel.GetRecursion(tmpStr, blspTag.BlendName);
                                                    if (pRec != null)
                                                    {
                                                        xlpVar = pRec.GetXlpVar(m_ParentModel, iCount);
                                                    }
                                                    else
                                                    {
                                                        xlpVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", tmpStr, blspTag.BlendName, tmpPeriod.PeriodName, m_ParentModel.Name));
                                                    }
                                                    // The linking equation has -scale on the tmpStr
                                                    // variable, +1 on the scaled variable and the offset
                                                    // as RHS. Example: scale 2, offset 1 and a base
                                                    // value of 3 give a scaled value of 7.
                                                    m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar, -tmpScale);
                                                    m_ParentModel.NewXLPLinearNonZero(locEqn, xlpVar2, 1.0);
                                                    locEqn.RHS = tmpOffset;

                                                    // For an unfixed base variable, bounds are carried
                                                    // across by the scale alone. Without enforcement, or
                                                    // when relaxed, the scaled bounds are the base
                                                    // bounds times the scale; with enforcement, the base
                                                    // bounds are the scaled bounds divided by the scale.
                                                    // Example: base [0, 10] with scale 2 gives [0, 20].
                                                    if (Math.Abs(xlpVar.LowerBnd - xlpVar.UpperBnd) > 1e-06)  // an independent variable
                                                    {
                                                        if ((!m_ParentModel.Settings.EnforceRegulatoryBounds && !m_ParentModel.MainModel.Settings.EnforceRegulatoryBounds) || isRelaxed)
                                                        {
                                                            xlpVar2.LowerBnd = xlpVar.LowerBnd * tmpScale;
                                                            xlpVar2.UpperBnd = xlpVar.UpperBnd * tmpScale;
                                                        }
                                                        else
                                                        {
                                                            xlpVar.LowerBnd = xlpVar2.LowerBnd / tmpScale;
                                                            xlpVar.UpperBnd = xlpVar2.UpperBnd / tmpScale;
                                                        }
                                                        // The starting value is scaled as well; the offset
                                                        // is added to neither bounds nor value.
                                                        xlpVar2.Value = xlpVar.Value * tmpScale;
                                                    }
                                                }
                                            }

                                            // A non-derived input is fixed at 0 in value and
                                            // bounds when its quality is unknown, when its
                                            // variable is free on both sides (±1e20), or when it
                                            // is bounded only below by 0 and only the BLNPROP
                                            // table references the quality.
                                            PimsQuality locQual4 = m_ParentModel.Tags.Qualities(tmpStr);
                                            if (isDerived == false)
                                            {
                                                if (locQual4 == null || ((xlpVar1.LowerBnd == -1e+20 && xlpVar1.UpperBnd == 1e+20) || (xlpVar1.LowerBnd == 0.0 && xlpVar1.UpperBnd == 1e+20 && locQual4.TableReferenceList.Count == 1 && locQual4.TableReferenceList.Contains("BLNPROP"))))
                                                {
                                                    Double bnd = 0.0;
                                                    xlpVar1.Value = bnd;
                                                    xlpVar1.UpperBnd = bnd;
                                                    xlpVar1.LowerBnd = bnd;
                                                }
                                            }
                                        }
                                        // The correlation nonlinearity is activated once, after
                                        // all its coefficients and input variables are in.
                                        m_ParentModel.pXLP.AddNonLinearity(locNonlinearity);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Applies case changes to these values as coefficient edits on the generated XLP model,
        /// optionally after rewriting property specs as index specs, and adjusts blending penalty
        /// coefficients. Messages go to errMsg. A false result means a change could not be applied
        /// or failed a regulatory check.
        /// </summary>
        public override bool Modify(PimsCase pimsCase, PimsCase currentCase, List<string> errMsg, List<string> warMsg)
        {
            // A failed base modification ends the method before any edit here.
            bool lv_Status = base.Modify(pimsCase, currentCase, errMsg, warMsg);
            if (lv_Status == false)
            {
                return false;
            }

            string msg;
            string locEqn;
            string prefix;
            string locVar = null;

            bool isOpti = false;
            // isOpti enables the penalty step at the end. It needs ApplyPenaltyBreakers on the
            // main model, plus either listed penalties or BlendingPenaltiesOn.
            if (Model.MainModel.ApplyPenaltyBreakers)
            {
                if (MainModel.BlendSpecPenalties.Count > 0 || Model.MainModel.Settings.BlendingPenaltiesOn)
                {
                    isOpti = true;
                }
            }

            PimsTable SCALE = Model.SCALE;
            bool wgtBlend;

            // Property-to-index conversion works on a replica named ZBLNSPEC. Each row whose name
            // starts with X or N is offered to ConvertPropBlnspec, which may update the replica;
            // blnSpecUpdated records whether any row was converted.
            if (m_ParentModel.Settings.ConvertProp2IndexSpec || m_ParentModel.MainModel.Settings.ConvertProp2IndexSpec)
            {
                bool convertOK = false;
                bool blnSpecUpdated = false;

                PimsTable tmpTable = ReplicateTable("ZBLNSPEC");
                foreach (PimsTableRow pRow in Rows)
                {
                    if (pRow.Name.StartsWith("X", false, m_ParentModel.englishCulture) ||
                        pRow.Name.StartsWith("N", false, m_ParentModel.englishCulture))
                    {
                        convertOK = m_ParentModel.ConvertPropBlnspec(pRow.Name, pRow.Field[1], this, ref tmpTable, pRow.Plant.Value, false);
                        if (convertOK)
                        {
                            blnSpecUpdated = true;
                        }
                    }
                }

                if (blnSpecUpdated)
                {
                    // If anything was converted, this table is cleared and refilled from the
                    // replica. The case's cached copy, when there is one, is given the same rows,
                    // columns and values.
                    PimsTable pimsBLNSPECTable = currentCase.GetTableCache(this.TableName, m_ParentModel);

                    Clear();

                    foreach (PimsTableRow pRow in tmpTable.Rows)
                    {
                        PimsTableRow thisRow = this.AddRow(pRow.Name);
                        PimsTableRow caseRow = null;
                        if (pimsBLNSPECTable != null)
                        {
                            caseRow = pimsBLNSPECTable.AddRow(pRow.Name);
                        }
                        foreach (PimsTableColumn pCol in tmpTable.Columns)
                        {
                            PimsTableColumn thisColumn = this.AddColumn(pCol.Name);
                            thisRow[thisColumn] = pRow[pCol];
                            if (caseRow != null)
                            {
                                PimsTableColumn caseColumn = pimsBLNSPECTable.AddColumn(pCol.Name);
                                caseRow[caseColumn] = pRow[pCol];
                            }
                        }
                    }

                    // OverrideLocal then pushes the refilled values into plant models, and its
                    // result replaces the status.
                    lv_Status = OverrideLocal();
                }
            }

            // Coefficient edits are made for rows whose name does not start with P and that carry
            // a quality.
            foreach (PimsTableRow pRow in this.Rows)
            {
                wgtBlend = false;
                if (!pRow.Name.StartsWith("P", false, m_ParentModel.englishCulture) && pRow.Quality.Value != null)
                {
                    string planttmpStr = "";
                    string tmpStr = "";
                    if (pRow.Plant.Value != null)
                    {
                        planttmpStr = pRow.Plant.Value;
                    }
                    if (pRow.Period.Value != null)
                    {
                        tmpStr = pRow.Period.Value;
                    }
                    // Quality and material lookups use the plant's model when the row names a
                    // known plant, and the case's model otherwise.
                    PimsModel tmpModel = pimsCase.PimsModel;
                    if (planttmpStr != null && planttmpStr.Length > 0)
                    {
                        tmpModel = this.Model.Tags.Models(planttmpStr);
                    }
                    if (tmpModel == null)
                    {
                        tmpModel = pimsCase.PimsModel;
                    }

                    PimsQuality locQuality = tmpModel.Tags.Qualities((string)pRow.Quality);
                    if (locQuality != null)
                    {
                        // Only the coefficient on BWBL or BVBL is edited, chosen by whether the
                        // quality is a weight quality.
                        if (locQuality.WeightQuality == true)
                        {
                            locVar = "BWBL";
                        }
                        else
                        {
                            locVar = "BVBL";
                        }

                        // if this row does not have a matching row in the orgTable return an error message
                        PimsTableRow tmpRow = orgTable.Rows[pRow.Name];
                        // A changed row must exist in orgTable under its own name or, for a
                        // periodic row, under its timeless name. Otherwise CannotModifyRowInTable
                        // is reported and the row is skipped.
                        if (tmpRow == null)
                        {
                            // if it can not find a row with the row name maybe it has period assigned in case editor
                            if (pRow.Period.Value != null)
                            {
                                tmpRow = orgTable.Rows[Model.nameConcat(pRow.Field[0], pRow.Field[1])];
                            }
                            if (tmpRow == null)
                            {
                                msg = string.Format(PimsModelData.PimsTableSubclasses.PimsTableStrings.CannotModifyRowInTable, pRow.Name, this.TableName);// "Cannot modify the row ("+pRow.Name+") in table ("+this.TableName+") because the row does not exist in the original table (or file).";
                                errMsg.Add(msg);
                                lv_Status = false;
                                continue;
                            }
                        }

                        foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                        {
                            // wgtBlend is reused as a stop flag: once a key-row change is
                            // rejected, the row's remaining columns are skipped.
                            if (wgtBlend == true)
                            {
                                break;
                            }
                            // Get the material or group
                            PimsMaterial locMaterial = tmpModel.Tags.Materials((string)pCol.Material);
                            PimsGroup locGroup = tmpModel.Tags.Groups((string)pCol.Material);

                            // Rows with no coefficients (TYPE, CTYPE, AREA, PHASE and its period
                            // rows, EQUATION, COUNTRY) may not be changed. A value that differs
                            // from orgTable, or whose row or column is not in orgTable, is
                            // rejected unless an earlier case in the Modifies chain already had
                            // it.
                            if (pRow.Name == "TYPE" || pRow.Name == "CTYPE" || pRow.Name == "AREA" || pRow.Name == "PHASE" ||
                                pRow.Name.StartsWith(Model.Keys[(int)KeyCode.PHASE], false, m_ParentModel.englishCulture) ||
                                pRow.Name == "EQUATION" || pRow.Name == "COUNTRY")	// No coefficients
                            {
                                Boolean same = false;
                                // same starts false, so this block runs for every assigned cell.
                                // It ends true only when the value differs and no earlier case
                                // holds it.
                                if (!same && pRow[pCol] != PimsTable.EMPTYVAL)
                                {
                                    PimsTableRow tmpOrg = orgTable.Rows[pRow.Name];
                                    PimsTableColumn tmpCol = orgTable.Columns[pCol.Name];
                                    if (tmpOrg == null || tmpCol == null || pRow[pCol] != tmpOrg[tmpCol])
                                    {
                                        same = true;

                                        // check the previous cases
                                        PimsCase tCase = pimsCase;
                                        // Walks back through the cases this one modifies, by case
                                        // number, until reaching one whose Modifies is 0 or less.
                                        // A matching value in any of their tables accepts the
                                        // change.
                                        while (tCase.Modifies > 0)
                                        {
                                            tCase = tCase.PimsModel.Cases.GetCaseByNumber(tCase.Modifies);
                                            if (tCase != null && tCase.Tables[TableName] != null)
                                            {
                                                PimsTable tTable = tCase.Tables[TableName].Table;
                                                if (tTable != null)
                                                {
                                                    PimsTableRow ttOrg = tTable.Rows[pRow.Name];
                                                    PimsTableColumn ttCol = tTable.Columns[pCol.Name];
                                                    if (ttOrg != null && ttCol != null && pRow[pCol] == ttOrg[ttCol])
                                                    {
                                                        same = false;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                if (same)
                                {
                                    msg = string.Format(PimsModelData.PimsTableSubclasses.PimsTableStrings.CannotModifyRowInTable, pRow.Name, this.TableName);
                                    errMsg.Add(msg);
                                    lv_Status = false;
                                    wgtBlend = true;
                                    break;
                                }
                            }

                            // Columns on the model's disabled tag list are skipped.
                            // CheckRegulatory runs once per column, before the period loop; a
                            // failure marks the status, but the edits below are still made.
                            if (!tmpModel.Tags.DisabledTagList.Contains(pCol.Name))	// No coefficients
                            {
                                Boolean locStatus = CheckRegulatory(tmpModel, locQuality.Name, pRow, pCol, errMsg);
                                if (locStatus == false)
                                {
                                    lv_Status = false;
                                }

                                // Period selection mirrors Generate, checked against orgTable. A
                                // periodic row covers its own period and later ones, until another
                                // row for a period has a value in the column. A timeless row
                                // covers the periods before the first periodic row that has a
                                // value.
                                foreach (PimsPeriod tmpPeriod in m_ParentModel.Tags.PeriodTagList)
                                {
                                    PimsPeriod tmpPeriod0;
                                    Boolean periodReached = false;
                                    if (pRow.Period.Value != null)
                                    {
                                        for (int iCount = 0; iCount < m_ParentModel.Tags.PeriodTagList.Count; iCount++)//its sequence should be before the specified period
                                        {
                                            tmpPeriod0 = m_ParentModel.Tags.PeriodTagList[iCount];
                                            if (pRow.Period.Value == tmpPeriod0.Name)
                                            {
                                                periodReached = true;
                                                break;
                                            }
                                            else if (tmpPeriod.Name == tmpPeriod0.Name)
                                            {
                                                break;
                                            }
                                        }
                                        if (!periodReached)
                                        {
                                            continue;
                                        }

                                        PimsTableRow tmpRow1 = orgTable.Rows[Model.nameConcat(pRow.Field[0], pRow.Field[1], tmpPeriod.Name)];
                                        if (tmpRow1 != null && tmpRow1.Name != pRow.Name && tmpRow1[pCol] != EMPTYVAL)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        PimsTableRow tmpRow1;
                                        for (int iCount = 0; iCount < m_ParentModel.Tags.PeriodTagList.Count; iCount++)
                                        {
                                            tmpPeriod0 = m_ParentModel.Tags.PeriodTagList[iCount];
                                            tmpRow1 = orgTable.Rows[Model.nameConcat(pRow.Name, tmpPeriod0.Name)];
                                            if (tmpRow1 != null && tmpRow1[pCol] != EMPTYVAL)
                                            {
                                                break;
                                            }
                                            else if (tmpPeriod.Name == tmpPeriod0.Name)
                                            {
                                                periodReached = true;
                                                break;
                                            }
                                        }
                                        if (!periodReached)
                                        {
                                            continue;
                                        }
                                    }

                                    // The edited equation is named by key, quality, column, period
                                    // and plant. The equation, the blend variable and their
                                    // nonzero must all exist in the case model; each missing piece
                                    // adds an error and skips this period.
                                    m_ParentModel.PeriodContext = tmpPeriod;		//in place
                                    locEqn = Model.nameConcat(pRow.Field[0], pRow.Field[1], pCol.Name, tmpPeriod.PeriodName, planttmpStr);
                                    XLPEquation tmpEqn = pimsCase.PimsModel.pXLP.FindEquationObject(locEqn);
                                    if (tmpEqn == null)
                                    {
                                        msg = string.Format(PimsModelData.PimsTableSubclasses.PimsTableStrings.ErrorApplyingCaseUpdateEquation, this.TableName, locEqn);
                                        errMsg.Add(msg);
                                        lv_Status = false;
                                        continue;
                                    }

                                    if (locMaterial != null)
                                    {
                                        // The blend variable name uses the BVBL or BWBL prefix
                                        // with the column, period and plant.
                                        prefix = Model.nameConcat(locVar, pCol.Name, tmpPeriod.PeriodName, planttmpStr);
                                        XLPVariable locVariable = pimsCase.PimsModel.pXLP.FindVariableObject(prefix);
                                        if (locVariable == null)
                                        {
                                            msg = string.Format(PimsModelData.PimsTableSubclasses.PimsTableStrings.ErrorApplyingCaseUpdateVariable, this.TableName, prefix);
                                            errMsg.Add(msg);
                                            lv_Status = false;
                                            continue;
                                        }

                                        XLPNonZero locNonZero = pimsCase.PimsModel.pXLP.FindNonZeroObject(tmpEqn, locVariable);
                                        if (locNonZero == null)
                                        {
                                            msg = string.Format(PimsModelData.PimsTableSubclasses.PimsTableStrings.ErrorApplyingCaseUpdateNonZero, this.TableName, prefix, locEqn);
                                            lv_Status = false;
                                            errMsg.Add(msg);
                                            continue;
                                        }
                                        else
                                        {
                                            // The cell's value is handed to the case manager as
                                            // the new coefficient of that nonzero.
                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(locNonZero, pRow[pCol]);
                                        }
                                    }
                                    else if (locGroup != null)
                                    {
                                        // For a group column, every member's blend variable in the
                                        // same equation gets the same value.
                                        for (int pIndex = 0; pIndex < locGroup.MemberList.Count; pIndex++)
                                        {
                                            prefix = Model.nameConcat(locVar, locGroup.MemberList[pIndex].ToString(), tmpPeriod.PeriodName, planttmpStr);
                                            XLPVariable locVariable = pimsCase.PimsModel.pXLP.FindVariableObject(prefix);
                                            if (locVariable == null)
                                            {
                                                msg = string.Format(PimsModelData.PimsTableSubclasses.PimsTableStrings.ErrorApplyingCaseUpdateVariable, this.TableName, prefix);
                                                errMsg.Add(msg);
                                                lv_Status = false;
                                                continue;
                                            }

                                            XLPNonZero locNonZero = pimsCase.PimsModel.pXLP.FindNonZeroObject(tmpEqn, locVariable);
                                            if (locNonZero == null)
                                            {
                                                msg = string.Format(PimsModelData.PimsTableSubclasses.PimsTableStrings.ErrorApplyingCaseUpdateNonZero, this.TableName, prefix, locEqn);
                                                lv_Status = false;
                                                errMsg.Add(msg);
                                                continue;
                                            }
                                            else
                                            {
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(locNonZero, pRow[pCol]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A column that is neither a material nor a group in the
                                        // chosen model cannot be edited.
                                        msg = string.Format(PimsModelData.PimsTableSubclasses.PimsTableStrings.CannotModifyColumnInTable, this.TableName, pCol.Name, locEqn);
                                        lv_Status = false;
                                        errMsg.Add(msg);
                                        continue;
                                    }
                                    m_ParentModel.PeriodContext = null;
                                }
                            }
                        }
                    }
                }
            }

            // Penalty step. For each edited cell, pV is the largest value in the same BLNSPEC
            // column among rows with the same quality, starting from the edited value. It falls
            // back to 1 when empty or not positive.
            if (isOpti == true)
            {
                PimsTable BLNSPEC = Model.GetTable("BLNSPEC");
                foreach (PimsTableRow pRow in Rows)
                {
                    if (!pRow.Name.StartsWith("P", false, m_ParentModel.englishCulture) && pRow.Quality.Value != null)
                    {
                        string tmpstr = "";
                        if (pRow.Plant.Value != null)
                        {
                            tmpstr = pRow.Plant.Value;
                        }

                        foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                        {
                            PimsTableColumn pCol1 = BLNSPEC.Columns[pCol.Name];
                            if (pCol1 != null)//Check BLNSPEC.GetMax to modify factor
                            {
                                Double pV = pRow[pCol];

                                foreach (PimsTableRow tempRow in pCol1.SparseRowEntries)
                                {
                                    // A BLNSPEC row with the same quality raises pV to its value
                                    // when that value is larger.
                                    if (pRow.Quality.Value == tempRow.Quality.Value && tempRow[pCol1] > pV)
                                    {
                                        pV = tempRow[pCol1];
                                    }
                                }
                                if (pV == EMPTYVAL || pV <= 0)
                                {
                                    pV = 1;
                                }

                                foreach (PimsPeriod tmpPeriod in Model.Tags.PeriodTagList)
                                {
                                    // Each period's Epenrow equation, named with the plant, holds
                                    // the x and n penalty variables for this quality, column and
                                    // period. Nothing is edited when the equation, a variable or
                                    // their nonzero is missing.
                                    string pEqn = Model.nameConcat("Epenrow", tmpPeriod.PeriodName, tmpstr);
                                    XLPEquation tempEqn = pimsCase.PimsModel.pXLP.FindEquationObject(pEqn);

                                    for (int flag = 0; flag < 2; flag++)
                                    {
                                        if (flag == 0)
                                        {
                                            prefix = Model.nameConcat("x", pRow.Field[1], pCol.Name, tmpPeriod.PeriodName, tmpstr);
                                        }
                                        else
                                        {
                                            prefix = Model.nameConcat("n", pRow.Field[1], pCol.Name, tmpPeriod.PeriodName, tmpstr);
                                        }
                                        XLPVariable tempVar = pimsCase.PimsModel.pXLP.FindVariableObject(prefix);
                                        if (tempEqn != null && tempVar != null)
                                        {
                                            XLPNonZero tempNonZero = pimsCase.PimsModel.pXLP.FindNonZeroObject(tempEqn, tempVar);
                                            if (tempNonZero != null)
                                            {
                                                // The coefficient becomes -(BlendingPenalty / pV),
                                                // unless SCALE holds a PENALTY value for the
                                                // quality. Example: BlendingPenalty 10 and pV 5 give
                                                // -2.
                                                if (SCALE == null || SCALE.Rows[pRow.Field[1]] == null ||
                                                    SCALE.Columns["PENALTY"] == null || SCALE[pRow.Field[1], "PENALTY"] == EMPTYVAL)//no scale value -2
                                                {
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(tempNonZero, -(MainModel.Settings.BlendingPenalty / pV));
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

            return lv_Status;
        }

        /// <summary>
        /// Collects quality names, each once, from rows that have a value in the given column.
        /// Returns null for other table names or when no row has a value. The list can be empty
        /// when values exist but no name could be used.
        /// </summary>
        public List<string> FindBlnSpecColumnNames(PimsTableColumn targetColumn)
        {
            List<string> matchedNames = null;

            if (TableName == "BLNSPEC")
            {
                foreach (PimsTableRow blnSpecRow in Rows)
                {
                    double currentRowValue = blnSpecRow[targetColumn];
                    if (currentRowValue != PimsTable.EMPTYVAL)
                    {
                        if (matchedNames == null)
                        {
                            matchedNames = new List<string>();
                        }

                        // A name is first reduced to the longest tail that is a BlnXXXMap key;
                        // failing that, a row name starting with N or X drops that letter.
                        string usableName = GetValidBlnSpecColumnNames(blnSpecRow.Name);
                        if (usableName != null)
                        {
                            if (!matchedNames.Contains(usableName))
                            {
                                matchedNames.Add(usableName);
                            }
                        }
                        else if (blnSpecRow.Name[0] == 'N' || blnSpecRow.Name[0] == 'X')
                        {
                            usableName = blnSpecRow.Name.Substring(1);
                            if (!matchedNames.Contains(usableName))
                            {
                                matchedNames.Add(usableName);
                            }
                        }
                    }
                }
            }
            return matchedNames;
        }

        /// <summary>
        /// Drops leading characters one at a time until the rest equals a BlnXXXMap key. Example:
        /// with key RVP, XRVP gives RVP. Returns null when the map is null or no tail matches; it
        /// recurses once per character.
        /// </summary>
        private string GetValidBlnSpecColumnNames(string name)
        {
            if (PimsTableBLNPROP.BlnXXXMap != null)
            {
                foreach (string key in PimsTableBLNPROP.BlnXXXMap.Keys)
                {
                    if (name == key)
                    {
                        return name;
                    }
                }
                if (name.Length > 0)
                {
                    return GetValidBlnSpecColumnNames(name.Substring(1));
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the maximum value of BLNSPEC if there is an entry in Quality. Returns null otherwise.
        /// </summary>
        /// <param name="blend">Blend name</param>
        /// <param name="qualityName">Quality name</param>
        /// <returns></returns>
        public double? GetBlenSpecMax(string blend, string qualityName)
        {
            // X rows are the maximum side, as in the overlap check in Validate.
            qualityName = "X" + qualityName;
            return GetBlenSpecMaxMin(blend, qualityName);
        }

        /// <summary>
        /// Returns the minimim value of BLNSPEC if there is an entry in Quality (N). Returns null otherwise.
        /// </summary>
        /// <param name="blend">Blend name</param>
        /// <param name="qualityName">Quality name</param>
        /// <returns></returns>
        public double? GetBlenSpecMin(string blend, string qualityName)
        {
            // N rows are the minimum side, as in the overlap check in Validate.
            qualityName = "N" + qualityName;
            return GetBlenSpecMaxMin(blend, qualityName);
        }

        /// <summary>
        /// If qualityName in blspTag.Name are "X" + qualityName, returns the max value. If qualityName == "N" + qualityName, returns the min value.
        /// </summary>
        /// <param name="blend">Blend basename</param>
        /// <param name="qualityName">Quality basename with N or X prefix.</param>
        /// <returns></returns>
        private double? GetBlenSpecMaxMin(string blend, string qualityName)
        {
            // Reads the model's BLNSPEC table, not necessarily this instance. Null is returned
            // only when that table or the blend column is missing. Otherwise the indexer's result
            // is returned as it is, including for a missing row or an empty cell.
            string bln = blend;
            PimsTable blnSpecTable = m_ParentModel.GetTable("BLNSPEC");
            if (blnSpecTable != null)
            {
                List<PimsTableColumn> cList = blnSpecTable.Columns.ToList();
                PimsTableColumn col = cList.Find(c => c.Name == bln);
                if (col != null)
                {
                    return blnSpecTable[qualityName, col.Name];
                }
            }
            return null;
        }

        public override bool IsToValidationReport
        {
            get
            {
                // Only the table named BLNSPEC goes into the validation report.
                if (TableName == "BLNSPEC")
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Tests one edited cell against the regulatory bounds of the RFG tag for the column's
        /// blend, fuel type and season; the fuel type is the column's value in the TYPE row.
        /// Returns false and adds a message when the value lies outside the bounds, whether the
        /// message is an error or a warning.
        /// </summary>
        private bool CheckRegulatory(PimsModel pModel, string propInput, PimsTableRow pRow, PimsTableColumn pCol, List<string> errMsg)
        {
            bool noErrors = true;
            string msg;
            string locBound;
            string season = "";
            // Field[2] reads null when the row has fewer than three fields.
            if (pRow.Field[2] != null)
            {
                season = pRow.Field[2];
            }

            // COUNTRY and PHASE rows are looked up for the row's period first and then as timeless
            // rows. A PHASE value of 0, or no value, matches every season.
            PimsTable BLNSPEC = pModel.BLNSPEC;
            PimsTable RFG = pModel.RFG;
            PimsTableRow typeRow = BLNSPEC.Rows[Model.Keys[(int)KeyCode.TYPE]];
            PimsTableRow countryRow = BLNSPEC.Rows[Model.nameConcat(Model.Keys[(int)KeyCode.COUNTRY], season)];
            if (countryRow == null)
            {
                countryRow = BLNSPEC.Rows[Model.Keys[(int)KeyCode.COUNTRY]];
            }
            PimsTableRow phaseRow = BLNSPEC.Rows[Model.nameConcat(Model.Keys[(int)KeyCode.PHASE], season)];
            if (phaseRow == null)
            {
                phaseRow = BLNSPEC.Rows[Model.Keys[(int)KeyCode.PHASE]];
            }

            // Without a TYPE value for the column, nothing is checked and the cell passes.
            if (typeRow != null && typeRow[pCol] != EMPTYVAL)
            {
                double typeValue = typeRow[pCol];

                double countryValue = 1.0;
                if (countryRow != null && countryRow[pCol] != EMPTYVAL)
                {
                    countryValue = countryRow[pCol];
                }

                double phaseValue = 0.0;
                if (phaseRow != null && phaseRow[pCol] != EMPTYVAL)
                {
                    phaseValue = phaseRow[pCol];
                }

                PimsRFG locRFGTag = null;

                // The tag must match blend and fuel type, the season when PHASE is set, and, for a
                // periodic row, the tag's period.
                foreach (PimsRFG tmpRFG2 in pModel.Tags.RFGTagList)
                {
                    if (tmpRFG2.BlendName == pCol.Name && tmpRFG2.FuelType == (int)typeValue)	// Prefixes etc taken care of in the reader
                    {
                        if (phaseValue == 0 || phaseValue == tmpRFG2.Season)
                        {
                            if (pRow.Field[2] == null || season == tmpRFG2.Period)
                            {
                                locRFGTag = tmpRFG2;
                                break;
                            }
                        }
                    }
                }

                // If no tag matches a periodic row's period, the first tag matching the other
                // conditions is taken instead.
                if (locRFGTag == null && pRow.Field[2] != null)
                {
                    foreach (PimsRFG tmpRFG2 in pModel.Tags.RFGTagList)
                    {
                        if (tmpRFG2.BlendName == pCol.Name && tmpRFG2.FuelType == (int)typeValue)
                        {
                            if (phaseValue == 0 || phaseValue == tmpRFG2.Season)
                            {
                                locRFGTag = tmpRFG2;
                                break;
                            }
                        }
                    }
                }

                // Without a matching tag the cell passes.
                if (locRFGTag != null)
                {
                    Boolean propFound = false;
                    Boolean isDerived = false;
                    Boolean isIndex = false;
                    int iProps = 0;
                    PimsTableRow locRFGPropRow = null;
                    // tmpStr2 keeps the name as passed in, for the RFG fallback lookup below.
                    string tmpStr2 = propInput;

                    // propInput is searched for among the tag's input properties. If it is not
                    // found, it is renamed and searched for once more.
                    for (iProps = 0; iProps < locRFGTag.NumInProps; iProps++)
                    {
                        if (locRFGTag.Properties[iProps] == propInput)
                        {
                            propFound = true;
                            break;
                        }
                    }

                    if (propFound == false)
                    {
                        bool overriden = false;

                        // First renaming: the correlation for the fuel type, using the same
                        // mapping as Generate, maps a matching input text to its property.
                        PimsABMLCorrelation corrToApply = null;
                        if (typeValue <= 2 || typeValue == 11)//EPA
                        {
                            corrToApply = pModel.Tags.ABMLCorrs("EPA");
                        }
                        else if (typeValue == 3 || typeValue == 10)//ARB1
                        {
                            corrToApply = pModel.Tags.ABMLCorrs("CARB");
                        }
                        else if (typeValue > 3 && typeValue < 10)//ARB3
                        {
                            corrToApply = pModel.Tags.ABMLCorrs("CARB3");
                        }
                        else if (typeValue == 12 || typeValue == 13 || typeValue == 14)//ARB3M
                        {
                            corrToApply = pModel.Tags.ABMLCorrs("CARB3M");
                        }

                        if (corrToApply != null)
                        {
                            for (int i = 0; i < corrToApply.nInProps; i++)
                            {
                                if (corrToApply.InPropText[i] == propInput)
                                {
                                    propInput = corrToApply.InProps[i];
                                    overriden = true;
                                    break;
                                }
                            }
                        }

                        // Only when none of those four correlations exists are RBOB, CARBOB or
                        // CARBOB2 tried; there an output text that equals, or starts with, the
                        // name gives the new name.
                        if (corrToApply == null)
                        {
                            if (typeValue == 11)//RBOB
                            {
                                corrToApply = pModel.Tags.ABMLCorrs("RBOB");
                            }
                            else if (typeValue == 6 || typeValue == 7)//CARBOB
                            {
                                corrToApply = pModel.Tags.ABMLCorrs("CARBOB");
                            }
                            else if ((typeValue >= 8 && typeValue <= 10) || typeValue == 12 || typeValue == 13 || typeValue == 14)//CARBOB2
                            {
                                corrToApply = pModel.Tags.ABMLCorrs("CARBOB2");
                            }

                            if (corrToApply != null)
                            {
                                for (int i = 0; i < corrToApply.nOutProps; i++)
                                {
                                    if (corrToApply.OutPropText[i] == propInput || corrToApply.OutPropText[i].StartsWith(propInput))
                                    {
                                        propInput = corrToApply.OutProps[i];
                                        overriden = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // Without a correlation renaming, the RFG row for the name, or for the
                        // original name, supplies its Text as the property name.
                        if (overriden == false)
                        {
                            locRFGPropRow = RFG.Rows[propInput];
                            if (locRFGPropRow == null)
                            {
                                locRFGPropRow = RFG.Rows[tmpStr2];
                            }

                            if (locRFGPropRow != null && locRFGPropRow.Text != null)
                            {
                                propInput = locRFGPropRow.Text;
                            }
                        }

                        for (iProps = 0; iProps < locRFGTag.NumInProps; iProps++)
                        {
                            if (locRFGTag.Properties[iProps] == propInput)
                            {
                                propFound = true;
                                break;
                            }
                        }
                    }

                    if (propFound)
                    {
                        // The RFG row whose Text equals the property becomes the property row when
                        // one exists; otherwise the earlier row is kept.
                        foreach (PimsTableRow tmpRow in RFG.Rows.RowList)
                        {
                            if (tmpRow.Text == propInput)
                            {
                                locRFGPropRow = tmpRow;
                                break;
                            }
                        }

                        // With an RFGINDEX value, the property counts as derived when a property
                        // calculator has that Text, and otherwise as an index when an INDEX row
                        // has that name.
                        PimsTableColumn indexCol = RFG.Columns[pModel.Keys[(int)KeyCode.RFGINDEX]];
                        if (locRFGPropRow != null && indexCol != null && locRFGPropRow[indexCol] != EMPTYVAL)
                        {
                            foreach (PimsPropertyCalculator pTag in pModel.Tags.PropCalcTagList)
                            {
                                if (pTag.Name == locRFGPropRow.Text)
                                {
                                    isDerived = true;
                                    break;
                                }
                            }

                            if (!isDerived)
                            {
                                foreach (PimsTableRow tmpIndexRow in pModel.INDEX.Rows.RowList)
                                {
                                    if (tmpIndexRow.Name == locRFGPropRow.Text)
                                    {
                                        isIndex = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // The edited value is converted into the tag's terms before the
                        // comparison. A derived property uses CalcFromProp.
                        double locValue = pRow[pCol];
                        if (isDerived)
                        {
                            locValue = pModel.CalcFromProp(propInput, locValue, 0, locRFGTag.BlendName);
                        }
                        else if (isIndex)
                        {
                            // An index uses direction 0 when the index's quality is the property,
                            // and direction 1 when the index name is. A failed interpolation is
                            // reported, and the returned value is still compared.
                            foreach (PimsQualityIndex tagIndex in pModel.Tags.QualityIndexList)
                            {
                                InterpolationResult localResult = InterpolationResult.OK;		// OK
                                if (tagIndex.QualityName == propInput)
                                {
                                    locValue = pModel.CalcFromIndex(tagIndex.QualityName, locValue, 0, out localResult);
                                    if (localResult == InterpolationResult.OK)
                                    {
                                        break;
                                    }
                                    pModel.CalcFromIndexMessage(tagIndex.QualityName, locValue, pCol.Name, localResult);
                                    break;
                                }
                                else if (tagIndex.Name == propInput)
                                {
                                    locValue = pModel.CalcFromIndex(tagIndex.QualityName, locValue, 1, out localResult);
                                    if (localResult == InterpolationResult.OK)
                                    {
                                        break;
                                    }
                                    pModel.CalcFromIndexMessage(tagIndex.QualityName, locValue, pCol.Name, localResult);
                                    break;
                                }
                            }
                        }
                        // The value may pass the tag bounds, each divided by its scale, by up to
                        // 0.0001 on either side. Example: upper bound 9 and scale 1 accept 9.00005
                        // and reject 9.0002.
                        double tol = .0001;
                        if (locValue < (locRFGTag.LowerBounds[iProps] / locRFGTag.Scale[iProps]) - tol
                                     || locValue > (locRFGTag.UpperBounds[iProps] / locRFGTag.Scale[iProps]) + tol)
                        {
                            // When the tag has a period, the PHASE row for that period is used,
                            // falling back to the timeless row. A PHASE value of 2 for the column
                            // suppresses the message for RVP, whether named directly or through
                            // its RFG row.
                            if (locRFGTag.Period.Length > 0)
                            {
                                phaseRow = BLNSPEC.Rows[Model.nameConcat(pModel.Keys[(int)KeyCode.PHASE], locRFGTag.Period)];
                            }
                            if (phaseRow == null)
                            {
                                phaseRow = BLNSPEC.Rows[pModel.Keys[(int)KeyCode.PHASE]];
                            }

                            bool canSource = true;
                            if (phaseRow != null && phaseRow[pCol] == 2)
                            {
                                if (propInput == "RVP")
                                {
                                    canSource = false;
                                }
                                else
                                {
                                    if (locRFGPropRow != null && locRFGPropRow.Name == "RVP")
                                    {
                                        canSource = false;	// Recipe wants to exceed, OSP won't
                                    }
                                }
                            }

                            if (canSource)
                            {
                                Boolean isRelaxed = false;
                                // A relaxed RFG row turns an enforced error into a warning.
                                if (locRFGPropRow != null && RFG[locRFGPropRow.Name, "RELAX"] != EMPTYVAL && RFG[locRFGPropRow.Name, "RELAX"] != 0) // a relaxed property bounds will be ignored.
                                {
                                    isRelaxed = true;
                                }

                                // The message names MIN for N rows and MAX otherwise, and a
                                // periodic row adds its period. Enforcement without relaxation
                                // gives ErrorApplyingBlnSpec; otherwise WarningApplyingBlnspec is
                                // used.
                                if (pRow.Field[0] == "N")
                                {
                                    locBound = "MIN";
                                }
                                else
                                {
                                    locBound = "MAX";
                                }

                                if ((pModel.Settings.EnforceRegulatoryBounds || pModel.MainModel.Settings.EnforceRegulatoryBounds) && !isRelaxed)
                                {
                                    if (pRow.Field[2] != null)
                                    {
                                        msg = string.Format(PimsModelData.PimsTableSubclasses.PimsTableStrings.ErrorApplyingBlnSpec, locBound, propInput, Model.nameConcat(pCol.Name, " in Period ", season));
                                        errMsg.Add(msg);
                                    }
                                    else
                                    {
                                        msg = string.Format(PimsModelData.PimsTableSubclasses.PimsTableStrings.ErrorApplyingBlnSpec, locBound, propInput, pCol.Name);
                                        errMsg.Add(msg);
                                    }
                                }
                                else
                                {
                                    if (pRow.Field[2] != null)
                                    {
                                        msg = Model.nameConcat(string.Format(PimsModelData.PimsTableSubclasses.PimsTableStrings.WarningApplyingBlnspec, locBound, propInput, pCol.Name), " in Period ", season);
                                        errMsg.Add(msg);
                                    }
                                    else
                                    {
                                        msg = string.Format(PimsModelData.PimsTableSubclasses.PimsTableStrings.WarningApplyingBlnspec, locBound, propInput, pCol.Name);
                                        errMsg.Add(msg);
                                    }
                                }
                                // Both kinds of message go to errMsg, and both make the result
                                // false.
                                noErrors = false;
                            }
                        }
                    }
                }
            }
            // True when the value is within bounds, when there is no TYPE value or no matching
            // tag, or when the property is not among the tag's inputs.
            return noErrors;
        }
    }
}
