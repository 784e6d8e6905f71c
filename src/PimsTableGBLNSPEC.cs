/*
 * Turns a global blend specification table into checks and solver rows. Each row holds a spec type
 * (Validate keeps only X and N), a quality and an optional period, and each column is a blend
 * material group or the PENALTY column. ParseRowTag and ParseColumnTag split tags into fields.
 * Validate then culls whatever GBLNMIX, GBLNPER, the period tags or the plant BLNSPEC tables do
 * not back, and it may switch a quality to a weight basis. Generate builds XLP equations that tie
 * each spec to per-plant blend variables it finds by name. Modify rebuilds those names to queue
 * coefficient edits, so the naming in both must stay in step.
 */
using System;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Specialises the standard table for GBLNSPEC. The parent model, the systemRowKeys map and the
    /// row and column collections are inherited from the base.
    /// </summary>
    internal class PimsTableGBLNSPEC : PimsTableStandard
    {
        /// <summary>
        /// Binds this instance to its model under the fixed table name GBLNSPEC and hands the raw
        /// data array to the base constructor.
        /// </summary>
        public PimsTableGBLNSPEC(PimsModel Model, System.Array Data) : base(Model, "GBLNSPEC", Data) { }
        /// <summary>
        /// Parameterless form used by ReplicateTable, which needs an empty instance of this class.
        /// </summary>
        protected PimsTableGBLNSPEC() : base() { }

        /// <summary>
        /// m_Clone is set to a fresh, empty GBLNSPEC before the base replication runs. The base
        /// therefore has an instance of this subclass to work with, rather than a plain standard
        /// table.
        /// </summary>
        public override PimsTable ReplicateTable(string replicaName) {
            m_Clone = new PimsTableGBLNSPEC();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Maps the model's key text for the X and N row types to their type codes in
        /// systemRowKeys. ParseRowTag looks row tags up in this map, so it must be filled before
        /// rows are parsed.
        /// </summary>
        public override void LoadSystemKeys() {
            System.Collections.ArrayList tableIndices = new System.Collections.ArrayList();
            tableIndices.Add(TABLEIDEQPROD.X);
            tableIndices.Add(TABLEIDEQPROD.N);
            foreach (int i in tableIndices) {
                systemRowKeys.Add(m_ParentModel.Keys[i], i);
            }
        }

        /// <summary>
        /// Fills a row's field, quality, period and user lists from its tag. With extended tags the
        /// tag arrives already split, and Field[0] names the row type. Otherwise the type key, a
        /// three-character quality and an optional one-character period or user code are cut out of
        /// the row name.
        /// </summary>
        public override void ParseRowTag(PimsTableRow pRow) {
            base.ParseRowTag(pRow);
            if (MainModel.Settings.ExtendedTags) {
                // Field[0] becomes the system key. If that key is not in systemRowKeys, the lookup
                // yields null, nothing more is set here, and the row keeps the type code the base
                // parse gave it.
                pRow.SystemKey.Value = pRow.Field[0];
                object rowType = systemRowKeys[pRow.SystemKey.Value];
                if (rowType != null) {
                    pRow.RowTypeCode = (int)rowType;
                    switch (pRow.RowTypeCode) {
                        case TABLEIDEQPROD.X: case TABLEIDEQPROD.N:
                            // Example: fields X, RON, 2 give quality RON and period 2. With only
                            // two fields no period is set, and with four or more fields the period
                            // is also left empty, because it is taken only when there are exactly
                            // three.
                            pRow.Quality.Add(pRow.Field[1]);
                            if (pRow.Field.Count == 3) {
                                pRow.Period.Add(pRow.Field[2]);
                            }
                            // Every field after the type, the quality included, is copied into the
                            // user list as well.
                            for (int i = 1; i < pRow.Field.Count; i++) {
                                pRow.User.Add(pRow.Field[i]);
                            }
                            break;
                    }
                    return;
                }
            } else {
                // Example, if the X key were the text X: the name XRONA matches that key and
                // leaves the remainder RONA. Its first three characters give quality RON, and the
                // single leftover A becomes the period in periodic mode or a user code otherwise.
                // XRON12 leaves two characters, which are dropped. XRO gives quality RO with
                // nothing left over.
                string rowName = pRow.Name;
                foreach (string theKey in systemRowKeys.Keys) {
                    // The comparison is case-sensitive under the model's English culture. The
                    // break below stops at the first key that matches, so if one key were a prefix
                    // of another, the enumeration order of systemRowKeys would decide which one
                    // wins.
                    if (rowName.StartsWith(theKey, false, m_ParentModel.englishCulture)) {
                        pRow.Field.Add(theKey);
                        pRow.SystemKey.Value = theKey;
                        pRow.RowTypeCode = (int)systemRowKeys[theKey];
                        string rem = pRow.Name.Substring(theKey.Length);
                        switch (pRow.RowTypeCode) {
                            case TABLEIDEQPROD.X: case TABLEIDEQPROD.N:
                                // Math.Min keeps Substring in range when fewer than three
                                // characters follow the key.
                                pRow.Field.Add(rem.Substring(0, System.Math.Min(rem.Length, 3)));
                                pRow.Quality.Add(pRow.Field[1]);
                                // Removing the quality leaves only what may be a period or user
                                // code. A remainder of three characters or fewer becomes empty.
                                if (rem.Length > 3) {
                                    rem = rem.Substring(3);
                                }
                                else {
                                    rem = "";
                                }
                                break;
                        }
                        // Only a single leftover character is kept as a third field. Longer or
                        // empty remainders add nothing.
                        if (rem.Length == 1) {
                            pRow.Field.Add(rem);
                            switch (MainModel.Settings.PimsMode) {
                                case PimsMode.Periodic:
                                    pRow.Period.Value = rem;
                                    break;
                                default:
                                    pRow.User.Add(rem);
                                    break;
                            }
                        }
                        break;
                    }
                }
                // When no key prefixed the name, the type code is still NOINDEX, and the whole
                // name is stored as the field.
                if (pRow.RowTypeCode == TABLEIDEQPROD.NOINDEX) {
                    pRow.Field.Add(rowName);
                }
            }
        }

        /// <summary>
        /// Without extended tags the column name is the only field. A column named PENALTY gets it
        /// as its system key, and every other column stores it as a user value. Validate and
        /// Generate pick material groups by testing for a null system key, so the PENALTY column
        /// stays out of those loops.
        /// </summary>
        public override void ParseColumnTag(PimsTableColumn pCol) {
            base.ParseColumnTag(pCol);
            if (!MainModel.Settings.ExtendedTags) {
                pCol.Field.Add(pCol.Name);
            }
            // Field[0] is read in both modes, so extended-mode columns rely on the base parse
            // having filled it.
            if (pCol.Field[0] == "PENALTY") {
                pCol.SystemKey.Value = pCol.Field[0];
            }
            else {
                pCol.User.Value = pCol.Field[0];
            }
        }

        /// <summary>
        /// Registers every quality named by any row with the parent model's tag set, passing this
        /// table as the source. A quality shared by several rows is passed once per row.
        /// </summary>
        protected override void AddGlobalTags() {
            foreach (PimsTableRow row in Rows) {
                foreach (string theQuality in row.Quality) {
                    m_ParentModel.Tags.AddQuality(theQuality, this);
                }
            }
        }

        /// <summary>
        /// Runs in stages whose order matters. First, material-group columns with no GBLNMIX match
        /// and bad GBLNPER period columns are removed. Next come bad or superseded spec rows, then
        /// GBLNMIX rows are checked against the plant BLNMIX tables. After that each spec is
        /// checked against plant BLNSPEC entries and for a consistent weight or volume basis, and
        /// finally SCALE values are copied in. Culling spec rows or columns alone does not make the
        /// result false.
        /// </summary>
        public override bool Validate() {
            bool returnValue = base.Validate();
            // An empty table returns the base result without requiring GBLNMIX to exist.
            if (Rows.RowList.Count == 0) {
                return returnValue;
            }

            PimsMessage theMessage;
            PimsTable theTable = Model.GetTable(TABLENAME.GBLNMIX);
            PimsTable GBLNPERTable = Model.GetTable(TABLENAME.GBLNPER);
            // Without GBLNMIX the method reports the problem and returns false before removing any
            // row or column.
            if (theTable == null) {
                theMessage = new PimsMessage("IDS_W725",
                    new string[] { TABLENAME.GBLNSPEC });
                PimsSession.Singleton.PimsMessages.Add(theMessage);
                return false;
            }

            // Set when a GBLNPER column is marked, so GBLNPER is rewritten only when needed. It
            // can become true only while GBLNPERTable is non-null, so the ClearDeletedColumns call
            // after the loop always has a table to work on.
            bool removeNumberedCol = false;
            // Verify that all columns are found in GBLNMIX table. The column data is kind of useless
            // outside of the context of GBLNMIX, and a MAJOR slowdown for LpToExcel.
            foreach (PimsTableColumn col in Columns) {
                // Only material-group columns are checked; the PENALTY column carries a system key
                // and is skipped.
                if (col.SystemKey.Value == null)
                {
                    PimsTableColumn matCol = theTable.Columns[col.Name];
                    if (matCol == null)
                    {
                        // Marked here and removed later by ClearDeletedRowsAndColumns, once the
                        // row checks are done. This keeps the Columns collection unchanged while
                        // it is being enumerated.
                        col.MarkColForDelete = true;
                    }
                    else if (GBLNPERTable != null)
                    {
                        // A GBLNPER row named after the material group lists periods as its
                        // columns. A column name that is not a known period tag is reported, that
                        // GBLNPER column is marked, and the result becomes false. Columns already
                        // marked are skipped, so a bad period column shared by several groups is
                        // reported once.
                        PimsTableRow perRow = GBLNPERTable.Rows[col.Name];
                        if (perRow != null)
                        {
                            foreach (PimsTableColumn perCol in perRow.SparseColumnEntries)
                            {
                                // Delete sparse entries from column if there's an invalid period tag
                                if (!perCol.MarkColForDelete)
                                {
                                    PimsPeriod perTag = Model.Tags.Periods(perCol.Name);
                                    if (perTag == null)
                                    {
                                        theMessage = new PimsMessage("IDS_W733", new string[] { TABLENAME.GBLNPER, TableName }, String.Empty, perCol.Name, new string[] { perCol.Name });
                                        PimsSession.Singleton.PimsMessages.Add(theMessage);
                                        perCol.MarkColForDelete = true;

                                        returnValue = false;
                                        removeNumberedCol = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (removeNumberedCol)
                GBLNPERTable.ClearDeletedColumns();

            // Delete rows with no 'spec' for a quality.
            // Or illegal row types.
            foreach (PimsTableRow row in Rows) {
                // Rows are culled for a missing quality, an unknown period tag, or a system key
                // other than X or N. None of these alone sets the result to false.
                if (row.Quality.Value == null) {
                    row.MarkRowForDelete = true;
                }
                if (row.Period.Value != null && Model.Tags.Periods(row.Period.Value) == null) {
                    row.MarkRowForDelete = true;
                }
                if (row.SystemKey.Value != "X" && row.SystemKey.Value != "N") {
                    row.MarkRowForDelete = true;
                }
                // A periodic row is superseded when another row with the same type and quality has
                // no period, or a period earlier in PeriodTagList. Example with periods 1, 2, 3:
                // rows X RON and X RON 2 cull the periodic one, and rows X RON 1 and X RON 3 cull
                // the period-3 row. Each cull queues a warning. Rows already marked still count as
                // rivals here.
                if (row.Period.Value != null) {
                    PimsPeriod currPeriod = m_ParentModel.Tags.Periods(row.Period.Value);
                    foreach (PimsTableRow row2 in Rows) {
                        if (row2 != row && row2.Field[0] == row.Field[0] && row2.Field[1] == row.Field[1]) {
                            if (row2.Period.Value == null || 
                                m_ParentModel.Tags.PeriodTagList.IndexOf(m_ParentModel.Tags.Periods(row2.Period.Value)) < m_ParentModel.Tags.PeriodTagList.IndexOf(currPeriod)) {
                                // Issue warning and cull row.
                                theMessage = new PimsMessage("IDS_W034_1", new string[] { m_TableName }, row.Name, "", new string[] { row.Name, m_TableName });
                                PimsSession.Singleton.PimsMessages.Add(theMessage);
                                row.MarkRowForDelete = true;
                            }
                        }
                    }
                }
            }
            // Marked rows and columns are removed only after the loop, and ClearEmptyRows runs
            // afterwards. The GBLNMIX checks and the spec loop below therefore work on the reduced
            // table.
            ClearDeletedRowsAndColumns();
            ClearEmptyRows();

            // Verify that material groups pointed to exist.  Verify that material-plant combinations exist in
            // the correct BLNMIX tables.
            foreach (PimsTableRow row in theTable.Rows) {
                // This loop walks GBLNMIX rather than this table; each of its rows names a
                // material and a plant. Without extended tags the name must be exactly four
                // characters: ABCD splits into material ABC and plant D. Any other length is
                // reported, marked and skipped.
                if (MainModel.Settings.ExtendedTags == false) {
                    if (row.Name.Length != 4) {
                        theMessage = new PimsMessage("IDS_W732", new string[] { TABLENAME.GBLNMIX }, row.Name, "", new string[] { row.Name });
                        PimsSession.Singleton.PimsMessages.Add(theMessage);
                        returnValue = false;

                        row.MarkRowForDelete = true;
                        continue;
                    }

                    row.Field.Add(row.Name.Substring(0, 3));
                    row.Field.Add(row.Name.Substring(3, 1));
                }

                // Material and plant come from the first two fields in either tag mode. If the
                // plant is not a known model, the row is left untouched and no message is issued.
                row.Material.Add(row.Field[0]);
                row.Plant.Add(row.Field[1]);
                PimsModel plantModel = Model.Tags.Models(row.Plant.Value);
                if (plantModel != null) {
                    // The plant model must have a BLNMIX table with a column for the material.
                    // Otherwise the row is reported, marked for removal, and the result becomes
                    // false.
                    if (plantModel.BLNMIX == null || plantModel.BLNMIX.Columns[row.Material] == null) {
                        theMessage = new PimsMessage("IDS_W601", new string[] { TABLENAME.GBLNMIX, TABLENAME.BLNMIX, TABLENAME.GROUPS }, row.Name, "", new string[] { row.Material, plantModel.Name });
                        PimsSession.Singleton.PimsMessages.Add(theMessage);
                        returnValue = false;
                        row.MarkRowForDelete = true;
                    }
                    else {
                        // Are there material groups in here that are not in GBLNSPEC?
                        foreach (PimsTableColumn col in row.SparseColumnEntries)
                        {
                            // Each group the GBLNMIX row uses must also be a column here. A
                            // missing one is reported and sets the result to false, but nothing is
                            // removed.
                            PimsTableColumn spcCol = Columns[col.Name];
                            if (spcCol == null)
                            {
                                theMessage = new PimsMessage("IDS_W602", new string[] { TABLENAME.GBLNMIX, TableName }, row.Name, col.Name, new string[] { col.Name });
                                PimsSession.Singleton.PimsMessages.Add(theMessage);
                                returnValue = false;
                            }
                        }
                    }
                }
            }
            // Drops only the GBLNMIX rows marked above; removal waits until the loop has finished
            // enumerating the rows.
            theTable.ClearDeletedRows();

            // Verify that quality & weight quality specs for the same material / ev BLN has same specification across model level
            // Verify that any material groups in this table are defined in GBLNMIX, and also have entries in the correct
            // model-level BLN specification tables.  Verify that weight qualities & volume qualities are not mixed in the
            // same spec.
            foreach (PimsTableRow row in Rows) {
                // Rows whose quality is not a known global tag skip the basis and plant-spec
                // checks entirely.
                PimsQuality rowQual = Model.Tags.Qualities(row.Quality);
                if (rowQual != null) {
                    string qualName = "";
                    foreach (PimsTableColumn col in row.SparseColumnEntries) {
                        // qualName starts empty and is set once a column with a GBLNMIX match is
                        // found. Each row is therefore checked only against the first such column,
                        // and its remaining columns are passed over.
                        if (qualName == "") {

                            // modelsChecked, declared below, holds the plant names already
                            // compared, so each plant's quality basis is tested once. wtqCode
                            // stays -1 until the first plant that defines the quality is seen.
                            PimsTableColumn matCol = theTable.Columns[col.Name];
                            if (matCol != null) {
                                // Verify all the models listed in the specification exist and are correct.
                                System.Collections.ArrayList modelsChecked = new System.Collections.ArrayList(Model.Tags.ModelTagList.Count+1);
                                // Indicates whether the specification contains weight or volume quality (0 = volume, 1 = weight).
                                int wtqCode = -1;
                                string modName = "";
                                qualName = rowQual.Name;

                                // Each GBLNMIX row with an entry in this group names a plant.
                                // Plants that are unknown, or that lack this quality in their own
                                // tags, are skipped.
                                foreach (PimsTableRow matRow in matCol.SparseRowEntries) {
                                    if (matRow.Plant.Value != null) {
                                        PimsModel matParent = Model.Tags.Models(matRow.Plant.Value);
                                        if (matParent != null) {
                                            PimsQuality matQual = matParent.Tags.Qualities(row.Quality);
                                            if (matQual != null) {
                                                PimsTableColumn bSpecCol = null;
                                                PimsTableRow bSpecRow = null;
                                                // Verify that a table exists
                                                if (matParent.BLNSPEC != null) {
                                                    // The plant's BLNSPEC needs a column for the
                                                    // material and a row for the spec. The row is looked
                                                    // up first under the full spec name. For a periodic
                                                    // spec it is tried again under the type and quality
                                                    // alone, so a plant spec without a period still
                                                    // satisfies a periodic global row.
                                                    bSpecCol = matParent.BLNSPEC.Columns[matRow.Material];
                                                    // Verify that a column for this material group exists
                                                    if (bSpecCol != null) {
                                                        // Verify the row-level index exists.  First try and look for a nonperiodic spec. 
                                                        bSpecRow = matParent.BLNSPEC.Rows[row.Name];
                                                        // Look for a period version of the spec for pooling context
                                                        if (bSpecRow == null && row.Period.Value != null) {
                                                            bSpecRow = matParent.BLNSPEC.Rows[Model.nameConcat(new string[] { row.Field[0], row.Field[1] })];
                                                        }
                                                    }
                                                }

                                                // Also allow the properties version of the specification
                                                if (bSpecRow == null) {
                                                    // Reached when no plant spec row was found. Without
                                                    // ConvertProp2IndexSpec, alternateRow is the row
                                                    // itself, so the miss is always reported. With it, a
                                                    // temporary replica is converted from the property
                                                    // form, RemoveTable is called on the plant model
                                                    // afterwards, and the miss is reported only when the
                                                    // converted table holds the row. The continue skips
                                                    // the basis check for this plant only.
                                                    PimsTableRow alternateRow = row;
                                                    if (Model.Settings.ConvertProp2IndexSpec)
                                                    {
                                                        PimsTable propTempTable = ReplicateTable(TABLENAME.ZGBLNSPEC);
                                                        Model.ConvertPropGBlnspec(this, ref propTempTable, false);
                                                        alternateRow = propTempTable.Rows[row.Name];

                                                        matParent.RemoveTable(propTempTable);
                                                    }

                                                    if (bSpecRow == null && alternateRow != null) {
                                                        theMessage = new PimsMessage("IDS_E607", new string[] { TABLENAME.GBLNSPEC, TABLENAME.GBLNMIX, TABLENAME.BLNSPEC }, row.Name, col.Name, new string[] { row.Name, matRow.Material, matParent.Name });
                                                        PimsSession.Singleton.PimsMessages.Add(theMessage);
                                                        returnValue = false;
                                                        continue;
                                                    }
                                                }

                                                // The first plant sets wtqCode (1 for weight, 0 for
                                                // volume) and modName. Any later plant with a
                                                // different basis is reported against that first
                                                // plant. Example: plant A on weight and plant B on
                                                // volume give wtqCode 1 and a report naming both A
                                                // and B.
                                                if (!modelsChecked.Contains(matRow.Plant.Value)) {
                                                    modelsChecked.Add(matRow.Plant.Value);
                                                    if (wtqCode < 0) {
                                                        // Set the weight/vol quality type based on the first model encountered.
                                                        // All other models must have the same quality type specified for this spec.
                                                        wtqCode = (matQual.WeightQuality == true ? 1 : 0);
                                                        modName = matParent.ModelName;
                                                    } else if (((matQual.WeightQuality == true && wtqCode == 0) 
                                                        || (matQual.WeightQuality == false && wtqCode == 1))) {
                                                        theMessage = new PimsMessage("IDS_E725", new string[] { TABLENAME.GBLNMIX, TableName }, matRow.Name, matCol.Name, new string[] { qualName, modName, matParent.ModelName });
                                                        PimsSession.Singleton.PimsMessages.Add(theMessage);
                                                        returnValue = false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Generate the warning tags at the global level, if not already.
                                if (Model.HaveTable(TABLENAME.WSPECS)) {
                                    // With a WSPECS table, the global quality keeps its own basis,
                                    // and a mismatch with the plants' wtqCode is reported. When no
                                    // plant defined the quality, wtqCode is -1 and no report is
                                    // made.
                                    if (modName != "" && Model.HaveTable(TABLENAME.WSPECS) && (rowQual.WeightQuality == true && wtqCode == 0) 
                                        || (rowQual.WeightQuality == false && wtqCode == 1)) {
                                        theMessage = new PimsMessage("IDS_E726", new string[] { TableName, TABLENAME.GBLNMIX }, "", "", new string[] { qualName, modName });
                                        PimsSession.Singleton.PimsMessages.Add(theMessage);
                                        returnValue = false;
                                    }
                                } else if (wtqCode == 1) {
                                    // Without WSPECS, a weight basis at the plants turns the
                                    // global quality into a weight quality. Generate then builds
                                    // the GWBL and EWBL names for it instead of GVBL and EVBL.
                                    rowQual.WeightQuality = true;
                                }
                            }
                        }
                    }
                }
            }

            // If the scales table is there, and there are entries in it, we assume that SCALES
            // contains updates for GBLNSPEC.  It is twisted and unpleasant, but AUPGMASTs will
            // incorrectly file SCALEs updates for GBLNSPEC rows in SCALE instead of GBLNSPEC.
            PimsTable scalesTable = Model.GetTable(TABLENAME.SCALE);
            // A SCALE table with any rows triggers a warning. Its scale-column values are copied
            // into this table only when SCALE has that column, but the warning is issued either
            // way.
            if (scalesTable != null && scalesTable.Rows.RowList.Count > 0) {
                theMessage = new PimsMessage("IDS_W754", new string[] { TABLENAME.SCALE });
                PimsSession.Singleton.PimsMessages.Add(theMessage);

                // The scale column is found through the model's SCALE key, and a column with the
                // same key is added here. Each SCALE row with a value goes to the first spec row
                // whose quality field equals the SCALE row's name. Example: a SCALE row RON
                // holding 1.5 sets the scale column of the first RON spec row to 1.5; later RON
                // rows get nothing.
                PimsTableColumn scalCol = scalesTable.Columns[Model.Keys[TABLEIDEQPROD.SCALE]];
                PimsTableColumn specCol = null;
                if (scalCol != null) {
                    // AddColumn runs only when SCALE has the scale column, so specCol is non-null
                    // whenever the copy below executes.
                    specCol = AddColumn(Model.Keys[TABLEIDEQPROD.SCALE]);
                }

                foreach (PimsTableRow scaleRow in scalesTable.Rows) {
                    // SCALE rows holding EMPTYVAL carry no value and are skipped.
                    if (scalCol != null && scaleRow[scalCol] != PimsTable.EMPTYVAL) {
                        foreach (PimsTableRow specRow in Rows) {
                            if (specRow.Field[1] == scaleRow.Name) {
                                specRow[specCol] = scaleRow[scalCol];
                                break;
                            }
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// For each material-group column and each spec row with a value in it, builds an
        /// intermediate equation named from type, quality, group and period. That equation is
        /// linked to a global blend variable and, through shared contribution variables, to each
        /// plant's blend component variables. Penalty variables are added where PENALTY is
        /// non-zero. Without a GBLNPER row for the group this is repeated per period; with one, a
        /// single equation named with period . covers every listed period.
        /// </summary>
        public override bool Generate() {
            bool returnValue = base.Generate();

            // Generation stops early only when the table has neither rows nor columns. Without
            // GBLNMIX it returns the base result unchanged.
            if (Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0) {
                return returnValue;
            }

            PimsTable theTable = Model.GetTable(TABLENAME.GBLNMIX);
            PimsTable GBLNPERTable = Model.GetTable(TABLENAME.GBLNPER);
            // When there is no PENALTY column every penalty is zero, and no penalty variables are
            // created.
            PimsTableColumn pnCol = Columns["PENALTY"];
            if (theTable == null) {
                return returnValue;
            }

            string currentPeriod;
            XLPVariable xlpVariable, xlpVariable2, plantLinkVar, qualityContribVar, xlpVariable5, recQualityVar;
            XLPEquation xlpEquation, xlpEquation2, plantLinkEqu, qualityContribEqu, intermedEqu;

            // Only columns with a GBLNMIX column of the same name generate anything. The GBLNPER
            // row named after the group, if there is one, chooses per-period or horizon-wide
            // generation.
            foreach (PimsTableColumn col in Columns) {
                if (col.SystemKey.Value == null) {
                    PimsTableColumn mixCol = theTable.Columns[col.Name];
                    if (mixCol != null) {
                        PimsTableRow pRow = null;
                        if (GBLNPERTable != null) {
                            pRow = GBLNPERTable.Rows[col.Name];
                        }
                        foreach (PimsTableRow row in col.SparseRowEntries) {
                            // penEnt defaults to zero, and an EMPTYVAL in PENALTY also counts as
                            // zero. linEnt starts as the row's value read before any period
                            // context has been set.
                            double penEnt = 0.0;
                            double linEnt = row[col];
                            if (pnCol != null) {
                                double d = pnCol[row];
                                if (d != PimsTable.EMPTYVAL)
                                    penEnt = d;
                            }

                            if (pRow == null) {
                                // A row without its own period rereads its value under each
                                // period's context and names every object with that period. A row
                                // tagged with a period sets the context to its own period, reads
                                // the value once on the first pass, and reuses it afterwards.
                                // Example with periods 1, 2, 3 and a row tagged 2: pass 1 reads
                                // under period 2 and builds names ending in 1; passes 2 and 3 only
                                // change the name suffix.
                                bool isFirst = true;
                                int qai = 0;
                                foreach (PimsPeriod thePeriod in Model.Tags.PeriodTagList) {
                                    m_ParentModel.PeriodContext = thePeriod;
                                    if (row.Period.Value != null) {
                                        currentPeriod = "";
                                        m_ParentModel.PeriodContext = m_ParentModel.Tags.Periods(row.Period.Value);
                                    } else {
                                        currentPeriod = thePeriod.PeriodName;
                                    }
                                    if (isFirst) {
                                        isFirst = false;
                                        if (currentPeriod == "")
                                            currentPeriod = thePeriod.PeriodName;
                                    }
                                    if (currentPeriod == thePeriod.PeriodName) {
                                        linEnt = row[col];
                                    } else {
                                        currentPeriod = thePeriod.PeriodName;
                                    }

                                    // X makes the intermediate row an equality and N a less-than
                                    // row. Validate has already removed every other type.
                                    intermedEqu = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { row.Field[0], row.Quality, col.Name, currentPeriod }));
                                    if (row.SystemKey.Value == "X")
                                        intermedEqu.Type = (int)Triplex.XLPEQUTYPE.EXACT;
                                    else if (row.SystemKey.Value == "N")
                                        intermedEqu.Type = (int)Triplex.XLPEQUTYPE.LESS;
                                    PimsQuality qual = Model.Tags.Qualities(row.Quality);
                                    if (qual != null) {
                                        // The weight basis picks GWBL and EWBL, the volume basis
                                        // GVBL and EVBL. There is one pair per group and period,
                                        // shared by every spec row of that group and period. The
                                        // spec value becomes the coefficient of G in the
                                        // intermediate row, and the E row gets +1 on G.
                                        if (qual.WeightQuality) {
                                            xlpVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { "GWBL", col.Name, currentPeriod }));
                                            xlpEquation = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { "EWBL", col.Name, currentPeriod }));
                                        } else {
                                            xlpVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { "GVBL", col.Name, currentPeriod }));
                                            xlpEquation = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { "EVBL", col.Name, currentPeriod }));
                                        }
                                        Model.pXLP.SetLinearNonZeroEntry(intermedEqu, xlpVariable, linEnt);
                                        Model.pXLP.SetLinearNonZeroEntry(xlpEquation, xlpVariable, 1.0);

                                        // Each GBLNMIX row in this group names a plant and a
                                        // material, and the D-link name joins material, period and
                                        // plant. Linking happens only when three things already
                                        // exist: an equation named from type, quality and D-link,
                                        // the plant model, and its BWBL or BVBL variable.
                                        // Otherwise that plant is skipped without a message.
                                        foreach (PimsTableRow mixRow in mixCol.SparseRowEntries) {
                                            string theDLinkName = Model.nameConcat(new string[] { mixRow.Material, currentPeriod, mixRow.Plant});

                                            xlpEquation2 = Model.pXLP.FindEquationObject(Model.nameConcat(new string[] { row.Field[0], row.Quality, theDLinkName }));
                                            if (xlpEquation2 != null) {
                                                PimsModel par = Model.Tags.Models(mixRow.Plant);
                                                if (par != null) {
                                                    // Get the blend Bs
                                                    if (qual.WeightQuality) {
                                                        // Get GBLN_Bw
                                                        xlpVariable2 = Model.pXLP.FindVariableObject(Model.nameConcat(new string[] { "BWBL", theDLinkName }));
                                                    } else {
                                                        // Get GBLN_Bv
                                                        xlpVariable2 = Model.pXLP.FindVariableObject(Model.nameConcat(new string[] { "BVBL", theDLinkName }));
                                                    }
                                                    if (xlpVariable2 != null) {
                                                        // Set up the D-links
                                                        if (qual.WeightQuality) {
                                                            plantLinkVar = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { "eWBL", col.Name, currentPeriod, mixRow.Plant }));
                                                            plantLinkEqu = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { "eWBL", col.Name, currentPeriod, mixRow.Plant }));
                                                        } else {
                                                            plantLinkVar = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { "eVBL", col.Name, currentPeriod, mixRow.Plant }));
                                                            plantLinkEqu = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { "eVBL", col.Name, currentPeriod, mixRow.Plant }));
                                                        }
                                                        
                                                        // The E row gets -1 on the plant-link variable. Each
                                                        // plant-link row pairs +1 on its own variable with
                                                        // -1 on the plant's blend variable, so G connects to
                                                        // every plant's blend variable through one link per
                                                        // plant.
                                                        Model.pXLP.SetLinearNonZeroEntry(plantLinkEqu, plantLinkVar, 1.0);
                                                        Model.pXLP.SetLinearNonZeroEntry(xlpEquation, plantLinkVar, -1.0);
                                                        Model.pXLP.SetLinearNonZeroEntry(plantLinkEqu, xlpVariable2, -1.0);
                                                        
                                                        // The contribution variable and row are named from
                                                        // quality and D-link only. Spec rows of both types,
                                                        // and other groups using the same material, period
                                                        // and plant, therefore share them. The lower bound
                                                        // of -1e+20 lets the variable go negative. The
                                                        // intermediate row gets -1 on it, so each spec
                                                        // weighs the value times G against the sum of the
                                                        // plant contributions.
                                                        qualityContribVar = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { "e", row.Quality, theDLinkName }));
                                                        qualityContribVar.LowerBnd = -1e+20;
                                                        qualityContribEqu = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { "e", row.Quality, theDLinkName }));
                                                        Model.pXLP.SetLinearNonZeroEntry(qualityContribEqu, qualityContribVar, 1.0);
                                                        Model.pXLP.SetLinearNonZeroEntry(intermedEqu, qualityContribVar, -1.0);

                                                        // Sweat the material blend lines.
                                                        PimsTableColumn blCol = par.BLNMIX.Columns[mixRow.Material];
                                                        // Each component line in the plant's BLNMIX material
                                                        // column gets a coefficient in the contribution row
                                                        // if a B variable exists under this D-link; lines
                                                        // without one are skipped. verValue starts at XVTW
                                                        // and becomes GVTW for materials flagged as gas.
                                                        foreach (PimsTableRow lnRow in blCol.SparseRowEntries) {
                                                            xlpVariable2 = Model.pXLP.FindVariableObject(Model.nameConcat(new string[] { "B", lnRow.Name, theDLinkName }));
                                                            if (xlpVariable2 != null) {
                                                                PimsMaterial corMat = par.Tags.Materials(lnRow.Name);
                                                                // Recursion values take priority over table values
                                                                double verValue = Model.Settings.XVTW; // default default value
                                                                if (corMat != null) {
                                                                    if (corMat.IsGas) {
                                                                        verValue = Model.Settings.GVTW;
                                                                    }
                                                                }
                                                                
                                                                // Look at recursions first.  Weighting performed on the equation (by weight density or
                                                                // volume / weight conversions).
                                                                PimsRecursion recData = par.GetRecursion(row.Quality, lnRow.Name);
                                                                // A recursion for this quality and line takes
                                                                // priority. Only without one is BLNXXX read, first
                                                                // under the current period context and, if empty
                                                                // there, under a null context, after which the
                                                                // loop's period is restored. quValue stays 0 when
                                                                // neither source has a value, and then no
                                                                // table-based term is written.
                                                                double quValue = 0.0;
                                                                if (recData == null) {
                                                                    // Look at the BLNXXX table for data.
                                                                    PimsTable qLimits = par.GetTable(TABLENAME.BLNXXX);
                                                                    if (qLimits != null) {
                                                                        //Find the period independent data first
                                                                        if (qLimits != null && qLimits[lnRow.Name, row.Quality] != EMPTYVAL)
                                                                        {
                                                                            quValue = qLimits[lnRow.Name, row.Quality];
                                                                        }
                                                                        else
                                                                        {
                                                                            // Change the period context to null and see if there's a non-period created entry in the table
                                                                            // If there is unset and find the value then reset the period context back to our current table period
                                                                            m_ParentModel.PeriodContext = null;
                                                                            if (qLimits[lnRow.Name, row.Quality] != EMPTYVAL)
                                                                            {
                                                                                quValue = qLimits[lnRow.Name, row.Quality];
                                                                            }
                                                                            m_ParentModel.PeriodContext = thePeriod;
                                                                        }
                                                                    }
                                                                }

                                                                // Weight basis has four cases. A table value with no
                                                                // SPG recursion, for a known material, writes
                                                                // -quValue*VTW: 90 with VTW 0.8 gives -72. A table
                                                                // value with an SPG recursion adds B times the SPG
                                                                // variable with -quValue*verValue. A quality
                                                                // recursion without SPG adds B times the quality
                                                                // variable with -VTW. Both recursions give a
                                                                // trilinear term with -verValue. The nonlinear terms
                                                                // are added only when the pair has no entry yet,
                                                                // because the contribution row is shared.
                                                                if (qual.WeightQuality) {
                                                                    // Overwrite quality -> use weight density (or default specific gravity if not defined),
                                                                    // or A2V if not defined.
                                                                    PimsRecursion recSpg = par.GetRecursion("SPG", lnRow.Name);
                                                                    PimsMaterial corMatSpg = par.Tags.Materials(lnRow.Name);
                                                                    if (recData == null && quValue != EMPTYVAL && quValue != 0) {
                                                                        if (recSpg == null && corMatSpg != null) {
                                                                            Model.pXLP.SetLinearNonZeroEntry(qualityContribEqu, xlpVariable2, -quValue*corMatSpg.VTW);
                                                                        } else if (recSpg != null) {
                                                                            xlpVariable5 = recSpg.GetXlpVar(par, qai);
                                                                            if (Model.pXLP.FindNonZeroObject(qualityContribEqu, xlpVariable2) == null) {
                                                                                Model.AddBilinearTerm(qualityContribEqu, xlpVariable2, xlpVariable5, -quValue*verValue);
                                                                            }
                                                                        }
                                                                    } else if (recData != null) {
                                                                        recQualityVar = recData.GetXlpVar(par, qai);
                                                                        if (Model.pXLP.FindNonZeroObject(qualityContribEqu, xlpVariable2) == null) {
                                                                            if (recSpg == null) {
                                                                                Model.AddBilinearTerm(qualityContribEqu, xlpVariable2, recQualityVar, -corMatSpg.VTW);
                                                                            } else {
                                                                                xlpVariable5 = recSpg.GetXlpVar(par, qai);
                                                                                Model.AddTrilinearTerm(qualityContribEqu, xlpVariable2, recQualityVar, xlpVariable5, -verValue);
                                                                            }
                                                                        }
                                                                    }
                                                                } else {
                                                                    // Volume basis: a table value writes -quValue
                                                                    // directly, so 90 gives -90 on B. A recursion adds B
                                                                    // times the quality variable with -1, once per pair,
                                                                    // for the same sharing reason.
                                                                    if (recData == null && quValue != EMPTYVAL && quValue != 0) {
                                                                        Model.pXLP.SetLinearNonZeroEntry(qualityContribEqu, xlpVariable2, -quValue);
                                                                    } else if (recData != null) {
                                                                        recQualityVar = recData.GetXlpVar(par, qai);
                                                                        // Model coefficient continuity
                                                                        if (Model.pXLP.FindNonZeroObject(qualityContribEqu, xlpVariable2) == null) { 
                                                                            Model.AddBilinearTerm(qualityContribEqu, xlpVariable2, recQualityVar, -1.0);
                                                                        }
                                                                    }
                                                                    
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // A non-zero penalty creates a variable named from the
                                        // lower-cased type, quality, group and period. It enters
                                        // the intermediate row with -1 and the period's Epenrow
                                        // row with -penEnt, so a penalty of 5 gives -5. Epenrow
                                        // and its Epencol variable are created once per period,
                                        // with Epencol entering the objective row with -1. That
                                        // objective is index 0 for a non-periodic model and qai+1
                                        // for a periodic one.
                                        if (penEnt != 0.0) {
                                            xlpVariable2 = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { row.Field[0].ToLower(), row.Quality, col.Name, currentPeriod }));
                                            Model.pXLP.SetLinearNonZeroEntry(intermedEqu, xlpVariable2, -1.0);
                                            
                                            xlpEquation2 = Model.pXLP.FindEquationObject(Model.nameConcat(new string[] { "Epenrow", currentPeriod }));
                                            if (xlpEquation2 == null) {
                                                xlpEquation2 = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { "Epenrow", currentPeriod }));
                                                xlpVariable5 = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { "Epencol", currentPeriod }));
                                                Model.pXLP.SetLinearNonZeroEntry(xlpEquation2, xlpVariable5, 1.0);
                                                int objNum = 0;
                                                if (Model.IsPeriodic == true) {
                                                    objNum = qai + 1;
                                                }
                                                Model.pXLP.SetLinearNonZeroEntry(Model.ObjEqns[objNum], xlpVariable5, -1.0);
                                            }
                                            Model.pXLP.SetLinearNonZeroEntry(xlpEquation2, xlpVariable2, -penEnt);
                                        }

                                        // qai counts the passes that found the quality and serves
                                        // as both the recursion variable index and the objective
                                        // offset. The period context is cleared after each of
                                        // those passes.
                                        ++qai;
                                        m_ParentModel.PeriodContext = null;
                                    }
                                }
                            } else {
                                // With a GBLNPER row, the group gets one intermediate row, one G
                                // variable and one E row, all named with period . and all using
                                // the linEnt read before the loop. The plant links are still built
                                // for each period listed in the GBLNPER row, and they all feed
                                // that single E row and intermediate row.
                                currentPeriod = ".";

                                intermedEqu = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { row.Field[0], row.Quality, col.Name, currentPeriod }));
                                if (row.SystemKey.Value == "X") {
                                    intermedEqu.Type = (int)Triplex.XLPEQUTYPE.EXACT;
                                } else if (row.SystemKey.Value == "N") {
                                    intermedEqu.Type = (int)Triplex.XLPEQUTYPE.LESS;
                                }

                                PimsQuality qual = Model.Tags.Qualities(row.Quality);
                                if (qual != null) {
                                    if (qual.WeightQuality) {
                                        xlpVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { "GWBL", col.Name, currentPeriod }));
                                        xlpEquation = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { "EWBL", col.Name, currentPeriod }));
                                    } else {
                                        xlpVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { "GVBL", col.Name, currentPeriod }));
                                        xlpEquation = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { "EVBL", col.Name, currentPeriod }));
                                    }
                                    Model.pXLP.SetLinearNonZeroEntry(intermedEqu, xlpVariable, linEnt);
                                    Model.pXLP.SetLinearNonZeroEntry(xlpEquation, xlpVariable, 1.0);

                                    // Go through the period columns of the GBLNPER row, find the period
                                    // from each column, and bubble the whole GBLNMIX column for it.
                                    foreach (PimsTableColumn periodicMixCol in pRow.SparseColumnEntries) {
                                        // GBLNPER columns whose name is not a period tag are
                                        // skipped. Recursion variables are chosen by the period's
                                        // Order rather than by a pass counter.
                                        PimsPeriod mixPeriod = Model.Tags.Periods(periodicMixCol.Name);
                                        if (mixPeriod != null) {
                                            foreach (PimsTableRow mixRow in mixCol.SparseRowEntries) {
                                                string theDLinkName = Model.nameConcat(new string[] { mixRow.Material, mixPeriod.PeriodName, mixRow.Plant});

                                                xlpEquation2 = Model.pXLP.FindEquationObject(Model.nameConcat(new string[] { row.Field[0], row.Quality, theDLinkName }));
                                                if (xlpEquation2 != null) {
                                                    PimsModel par = Model.Tags.Models(mixRow.Plant);
                                                    if (par != null) {
                                                        // Get the blend Bs
                                                        if (qual.WeightQuality) {
                                                            // Get GBLN_Bw
                                                            xlpVariable2 = Model.pXLP.FindVariableObject(Model.nameConcat(new string[] { "BWBL", theDLinkName }));
                                                        } else {
                                                            // Get GBLN_Bv
                                                            xlpVariable2 = Model.pXLP.FindVariableObject(Model.nameConcat(new string[] { "BVBL", theDLinkName }));
                                                        }
                                                        if (xlpVariable2 != null) {
                                                            // Set up the D-links
                                                            if (qual.WeightQuality) {
                                                                plantLinkVar = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { "eWBL", col.Name, mixPeriod.PeriodName, mixRow.Plant }));
                                                                plantLinkEqu = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { "eWBL", col.Name, mixPeriod.PeriodName, mixRow.Plant }));
                                                            } else {
                                                                plantLinkVar = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { "eVBL", col.Name, mixPeriod.PeriodName, mixRow.Plant }));
                                                                plantLinkEqu = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { "eVBL", col.Name, mixPeriod.PeriodName, mixRow.Plant }));
                                                            }
                                                            
                                                            Model.pXLP.SetLinearNonZeroEntry(plantLinkEqu, plantLinkVar, 1.0);
                                                            Model.pXLP.SetLinearNonZeroEntry(xlpEquation, plantLinkVar, -1.0);
                                                            Model.pXLP.SetLinearNonZeroEntry(plantLinkEqu, xlpVariable2, -1.0);
                                                            
                                                            qualityContribVar = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { "e", row.Quality, theDLinkName }));
                                                            qualityContribVar.LowerBnd = -1e+20;
                                                            qualityContribEqu = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { "e", row.Quality, theDLinkName }));
                                                            Model.pXLP.SetLinearNonZeroEntry(qualityContribEqu, qualityContribVar, 1.0);
                                                            Model.pXLP.SetLinearNonZeroEntry(intermedEqu, qualityContribVar, -1.0);

                                                            // Sweat the material blend lines.
                                                            PimsTableColumn blCol = par.BLNMIX.Columns[mixRow.Material];
                                                            foreach (PimsTableRow lnRow in blCol.SparseRowEntries) {
                                                                xlpVariable2 = Model.pXLP.FindVariableObject(Model.nameConcat(new string[] { "B", lnRow.Name, theDLinkName }));
                                                                if (xlpVariable2 != null) {
                                                                    PimsMaterial corMat = par.Tags.Materials(lnRow.Name);
                                                                    // Recursion values take priority over table values; try recursions first
                                                                    double verValue = Model.Settings.XVTW;
                                                                    if (corMat != null) {
                                                                        if (corMat.IsGas) {
                                                                            verValue = Model.Settings.GVTW;
                                                                        }
                                                                    }

                                                                    // Look at recursions first.  Weighting performed on the equation (by weight density or
                                                                    // volume / weight conversions).
                                                                    PimsRecursion recData = par.GetRecursion(row.Quality, lnRow.Name);
                                                                    double quValue = 0.0;
                                                                    if (recData == null) {
                                                                        // Look at the BLNXXX table for data.
                                                                        PimsTable qLimits = par.GetTable(TABLENAME.BLNXXX);
                                                                        if (qLimits != null) {
                                                                        // Find the period independent data first
                                                                            if (qLimits[lnRow.Name, row.Quality] != EMPTYVAL) {
                                                                                quValue = qLimits[lnRow.Name, row.Quality];
                                                                            } else {
                                                                                // Change the period context to null and see if there's a non-period created entry in the table
                                                                                // If there is unset and find the value then reset the period context back to our current table period
                                                                                m_ParentModel.PeriodContext = null;
                                                                                if (qLimits[lnRow.Name, row.Quality] != EMPTYVAL) {
                                                                                    quValue = qLimits[lnRow.Name, row.Quality];
                                                                                }
                                                                                m_ParentModel.PeriodContext = mixPeriod;
                                                                            }
                                                                        }
                                                                    }

                                                                    if (qual.WeightQuality) {
                                                                        // Overwrite quality -> use weight density (or default specific gravity if not defined),
                                                                        // or A2V if not defined.
                                                                        PimsRecursion recSpg = par.GetRecursion("SPG", lnRow.Name);
                                                                        PimsMaterial corMatSpg = par.Tags.Materials(lnRow.Name);
                                                                        if (recData == null && quValue != EMPTYVAL && quValue != 0) {
                                                                            if (recSpg == null && corMatSpg != null) {
                                                                                Model.pXLP.SetLinearNonZeroEntry(qualityContribEqu, xlpVariable2, -quValue*corMatSpg.VTW);
                                                                            } else if (recSpg != null) {
                                                                                    xlpVariable5 = recSpg.GetXlpVar(par, mixPeriod.Order);
                                                                                    if (Model.pXLP.FindNonZeroObject(qualityContribEqu, xlpVariable2) == null) {
                                                                                        Model.AddBilinearTerm(qualityContribEqu, xlpVariable2, xlpVariable5, -quValue*verValue);
                                                                                    }
                                                                            }
                                                                        } else if (recData != null) {
                                                                            recQualityVar = recData.GetXlpVar(par, mixPeriod.Order);
                                                                            if (Model.pXLP.FindNonZeroObject(qualityContribEqu, xlpVariable2) == null) {
                                                                                if (recSpg == null) {
                                                                                    Model.AddBilinearTerm(qualityContribEqu, xlpVariable2, recQualityVar, -corMatSpg.VTW);
                                                                                } else {
                                                                                     xlpVariable5 = recSpg.GetXlpVar(par, mixPeriod.Order);
                                                                                     Model.AddTrilinearTerm(qualityContribEqu, xlpVariable2, recQualityVar, xlpVariable5, -verValue);
                                                                                }
                                                                            }
                                                                        }
                                                                    } else {
                                                                        if (recData == null && quValue != EMPTYVAL && quValue != 0) {
                                                                            Model.pXLP.SetLinearNonZeroEntry(qualityContribEqu, xlpVariable2, -quValue);
                                                                        } else if (recData != null) {
                                                                            recQualityVar = recData.GetXlpVar(par, mixPeriod.Order);
                                                                            // Model coefficient continuity
                                                                            if (Model.pXLP.FindNonZeroObject(qualityContribEqu, xlpVariable2) == null) {
                                                                                Model.AddBilinearTerm(qualityContribEqu, xlpVariable2, recQualityVar, -1.0);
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

                                    // One penalty variable covers the whole horizon. It enters the
                                    // Epenrow row of every valid listed period with -penEnt, and
                                    // Epencol variables created here always go to objective 0. The
                                    // intermediate row gets -qai, where qai is the number of valid
                                    // periods; three valid periods give -3.
                                    if (penEnt != 0.0) {
                                        xlpVariable2 = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { row.Field[0].ToLower(), row.Quality, col.Name, currentPeriod }));
                                        int qai = 0;
                                        foreach (PimsTableColumn mixCol1 in pRow.SparseColumnEntries) {
                                            PimsPeriod mixPeriod = Model.Tags.Periods(mixCol1.Name);
                                            if (mixPeriod != null) {
                                                ++qai;
                                                xlpEquation2 = Model.pXLP.FindEquationObject(Model.nameConcat(new string[] { "Epenrow", mixPeriod.PeriodName }));
                                                if (xlpEquation2 == null) {
                                                    xlpEquation2 = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(new string[] { "Epenrow", mixPeriod.PeriodName }));
                                                    xlpVariable5 = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new string[] { "Epencol", mixPeriod.PeriodName }));
                                                    Model.pXLP.SetLinearNonZeroEntry(xlpEquation2, xlpVariable5, 1.0);
                                                    Model.pXLP.SetLinearNonZeroEntry(Model.ObjEqns[0], xlpVariable5, -1.0);
                                                }
                                                Model.pXLP.SetLinearNonZeroEntry(xlpEquation2, xlpVariable2, -penEnt);
                                            }
                                        }
                                        Model.pXLP.SetLinearNonZeroEntry(intermedEqu, xlpVariable2, -qai);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Applies a case's changed spec values as matrix coefficient edits. It requires the base
        /// to succeed and may first rebuild the table from the property form. Then, for each X or N
        /// row with a quality, it recomputes the intermediate row and G variable names Generate
        /// used and queues an edit of that coefficient in the case model. Each name that cannot be
        /// found adds an error, sets the result to false, and moves on to the next entry.
        /// </summary>
        public override bool Modify(PimsCase pimsCase, PimsCase currentCase, System.Collections.Generic.List<string> errMsg, System.Collections.Generic.List<string> warMsg) {
            bool returnValue = base.Modify(pimsCase, currentCase, errMsg, warMsg);
            if (!returnValue) {
                return false;
            }

            string intermedEqu; string qualVarName; string finalEqu; string currentPeriod; string qualCoeffVarName;

            PimsTable GBLNPERTable = Model.GetTable(TABLENAME.GBLNPER);
            // With ConvertProp2IndexSpec and a successful conversion, this table is replaced by
            // the converted indexed form. When the case's GetTableCache returns a table, each row
            // and value is also written into that copy, so the two hold the same data.
            if (m_ParentModel.Settings.ConvertProp2IndexSpec) {
                PimsTable propTempTable = ReplicateTable(TABLENAME.ZBLNSPEC);
                bool bRet = m_ParentModel.ConvertPropGBlnspec(this, ref propTempTable, false);
                if (bRet) {
                    PimsTable origTable = currentCase.GetTableCache(TableName, m_ParentModel);
                    // Clear empties this table before it is refilled from the converted replica.
                    Clear();
                    foreach (PimsTableRow sRow in propTempTable.Rows) {
                        PimsTableRow tRow = AddRow(sRow.Name);
                        PimsTableRow tOrgRow = null;
                        if (origTable != null) {
                            tOrgRow = origTable.AddRow(sRow.Name);
                        }
                        foreach (PimsTableColumn col in propTempTable.Columns) {
                            PimsTableColumn tCol = AddColumn(col.Name);
                            tRow[tCol] = sRow[col];
                            if (origTable != null)
                            {
                                PimsTableColumn gCol = origTable.AddColumn(col.Name);
                                tOrgRow[gCol] = sRow[col];
                            }
                        }
                    }
                }
            }

            foreach (PimsTableRow row in Rows) {
                // Only X and N rows with a quality are edited; any others are skipped without a
                // message.
                if (row.SystemKey.Value != "X" && row.SystemKey.Value != "N") {
                    continue;
                }
                if (row.Quality.Value == null) {
                    continue;
                }
                // Rows whose quality is not a global tag are skipped without a message.
                // qualVarName selects the same GWBL or GVBL prefix Generate used, which depends on
                // the weight flag Validate may have set.
                PimsQuality qual = Model.Tags.Qualities(row.Quality);
                if (qual != null) {
                    if (qual.WeightQuality) {
                        qualVarName = "GWBL";
                    } else {
                        qualVarName = "GVBL";
                    }

                    // A row absent from orgTable cannot be edited and is reported as an error.
                    PimsTableRow orgRow = orgTable.Rows[row.Name];
                    if (orgRow == null) {
                        finalEqu = String.Format(PimsTableStrings.CannotModifyRowInTable, row.Name, TableName);
                        errMsg.Add(finalEqu);
                        returnValue = false;
                        continue;
                    }

                    // Every column entry of the row is processed. As in Generate, the GBLNPER row
                    // named after the column chooses between per-period names and the single .
                    // name.
                    foreach (PimsTableColumn col in row.SparseColumnEntries) {
                        double valueNew = (double)row[col];
                        PimsTableRow pRow = null;
                        if (GBLNPERTable != null) {
                            pRow = GBLNPERTable.Rows[col.Name];
                        }

                        // The period handling mirrors Generate so that the same suffixes are
                        // rebuilt. Example: a row tagged 2, with periods 1, 2, 3, edits the rows
                        // suffixed 1, 2 and 3 using the value read once under period 2. The
                        // quality text comes from Field[1], which the parser also used to fill the
                        // quality.
                        if (pRow == null) {
                            bool isFirst = true;
                            foreach (PimsPeriod thePeriod in m_ParentModel.Tags.PeriodTagList) {
                                m_ParentModel.PeriodContext = thePeriod;
                                if (row.Period.Value != null) {
                                    currentPeriod = "";
                                    m_ParentModel.PeriodContext = m_ParentModel.Tags.Periods(row.Period.Value);
                                } else {
                                    currentPeriod = thePeriod.PeriodName;
                                }
                                if (isFirst) {
                                    isFirst = false;
                                    if (currentPeriod == "")
                                        currentPeriod = thePeriod.PeriodName;
                                }
                                if (currentPeriod == thePeriod.PeriodName) {
                                    valueNew = (double)row[col];
                                } else {
                                    currentPeriod = thePeriod.PeriodName;
                                }

                                intermedEqu = m_ParentModel.nameConcat(new string[] { row.Field[0], row.Field[1], col.Name, currentPeriod });
                                qualCoeffVarName = m_ParentModel.nameConcat(new string[] { qualVarName, col.Name, currentPeriod });

                                // Lookups run in the case's model matrix. A missing equation,
                                // variable or non-zero adds an error and skips only this period,
                                // leaving the period context as it was until the next pass sets
                                // it.
                                XLPEquation equ = pimsCase.PimsModel.pXLP.FindEquationObject(intermedEqu);
                                if (equ == null) {
                                    finalEqu = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation, TableName, intermedEqu);
                                    errMsg.Add(finalEqu);
                                    returnValue = false;
                                    continue;
                                }

                                XLPVariable var = pimsCase.PimsModel.pXLP.FindVariableObject(qualCoeffVarName);
                                if (var == null) {
                                    finalEqu = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, qualCoeffVarName);
                                    errMsg.Add(finalEqu);
                                    returnValue = false;
                                    continue;
                                }

                                XLPNonZero nonzero = pimsCase.PimsModel.pXLP.FindNonZeroObject(equ, var);
                                if (nonzero == null) {
                                    finalEqu = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateNonZero, TableName, qualCoeffVarName, intermedEqu);
                                    returnValue = false;
                                    errMsg.Add(finalEqu);
                                    continue;
                                }

                                // The edit changes the coefficient of the G variable in the
                                // intermediate row; penalty and plant-contribution entries are not
                                // touched.
                                pimsCase.CaseMgr.AddMatrixCoeffEdit(nonzero, valueNew);
                                m_ParentModel.PeriodContext = null;
                            }
                        } else {
                            // The . suffix matches the one Generate used for groups with a GBLNPER
                            // row, so a single edit covers the whole horizon.
                            currentPeriod = ".";    // Invalid period tag
                            intermedEqu = m_ParentModel.nameConcat(new string[] { row.Field[0], row.Field[1], col.Name, currentPeriod });
                            qualCoeffVarName = m_ParentModel.nameConcat(new string[] { qualVarName, col.Name, currentPeriod });

                            XLPEquation equ = pimsCase.PimsModel.pXLP.FindEquationObject(intermedEqu);
                            if (equ == null) {
                                finalEqu = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation, TableName, intermedEqu);
                                errMsg.Add(finalEqu);
                                returnValue = false;
                                continue;
                            }

                            XLPVariable var = pimsCase.PimsModel.pXLP.FindVariableObject(qualCoeffVarName);
                            if (var == null) {
                                finalEqu = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, qualCoeffVarName);
                                errMsg.Add(finalEqu);
                                returnValue = false;
                                continue;
                            }

                            XLPNonZero nonzero = pimsCase.PimsModel.pXLP.FindNonZeroObject(equ, var);
                            if (nonzero == null) {
                                finalEqu = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateNonZero, TableName, qualCoeffVarName, intermedEqu);
                                returnValue = false;
                                errMsg.Add(finalEqu);
                                continue;
                            }

                            pimsCase.CaseMgr.AddMatrixCoeffEdit(nonzero, valueNew);
                        }
                    }
                }
            }
            // True only when the base succeeded and every row and matrix lookup above was found.
            return returnValue;
        }
    }
}
