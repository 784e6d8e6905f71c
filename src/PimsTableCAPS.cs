/*
 * Defines the CAPS capacity table. Row names are parsed into a capacity tag plus an optional
 * period or plant, and column names into one of five system keys or a user column. The parsed row
 * capacities are then registered as model tags. Validate checks MIN against MAX per period and,
 * for rows that carry a plant, copies bounds, REPORT and PENALTY into the matching row of that
 * plant's model. Generate adds one bounded slack variable per period to each capacity's balance
 * equation, and Modify turns case data into bound and coefficient edits on named XLP variables and
 * equations. The parent model's PeriodContext is set before period-dependent cells are read and
 * cleared afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Row values are read through string indexers such as row["MIN"]. A cell holding EMPTYVAL,
    /// also named NULLVAL here, counts as unset, and in Modify a case cell of -1e30 is handled as a
    /// reset marker.
    /// </summary>
    public class PimsTableCAPS : PimsTableStandard
    {
        /// <summary>
        /// Index of the key used to build the capacity variable names modified in a case.
        /// </summary>
        private const int CapacityVariableKeyIndex = 5;

        /// <summary>
        /// An empty cell, EMPTYVAL.
        /// </summary>
        private static readonly double NULLVAL = EMPTYVAL;

        /// <summary>
        /// Passes "CAPS" as the table name to the base constructor, together with the raw data
        /// array.
        /// </summary>
        public PimsTableCAPS(PimsModel Model, System.Array Data) : base(Model, "CAPS", Data)
        {
            ValidationReportGroupOrder = "99100";
        }

        /// <summary>
        /// Protected contructor used to instantiate a new object. Can be used by subclasses to implement clone functionality.
        /// </summary>
        protected PimsTableCAPS()
        {
        }

        /// <summary>
        /// Creates and returns a copy of the current PimsTableDate object.
        /// </summary>
        /// <param name="replicaName">The tag to be prefixed to row/column tags of the new table object being created.</param>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // m_Clone gets a fresh instance from the protected constructor before the base call,
            // so the base replication works on a PimsTableCAPS object.
            m_Clone = new PimsTableCAPS();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Adds tag to row tag collections, associated with row type.
        /// </summary>
        /// <param name="pRow">(PimsTableRow): the row the tags are associated with.</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // The base parse runs first. In extended-tag mode the code below reads Field[1]
            // without adding to Field, so such a row must already carry at least two fields.
            base.ParseRowTag(pRow);

            // Every row of this table gets the MCR row type, whatever its name starts with.
            // Validate later reports names that do not start with this key.
            string key = m_ParentModel.Keys[(int)Keys.RowTypes.ctMCR];

            // The CAP column is requested once for every row parsed.
            PimsTableColumn col = AddColumn(m_ParentModel.Keys[(int)Keys.ColumnTypes.ctCAP]);

            if ( MainModel.Settings.ExtendedTags )
            {
                pRow.SystemKey.Add(key);
                pRow.RowTypeCode = (int)Keys.RowTypes.ctMCR;
                pRow.Capacity.Add(pRow.Field[1]);
                // A third field is a period in Operations mode and a plant in Planning or
                // Scheduler mode. In any other mode it is stored nowhere.
                if ( pRow.Field.Count > 2 )
                {
                    switch ( MainModel.Settings.PimsMode )
                    {
                        case PimsMode.Operations:
                            pRow.Period.Add(pRow.Field[2]);
                            break;
                        case PimsMode.Planning:
                        case PimsMode.Scheduler:
                            pRow.Plant.Add(pRow.Field[2]);
                            break;
                    }
                }
            }
            else
            {
                // Field[0] is always the MCR key here, not the first character of the name. A row
                // named "XCRU" still gets the MCR key as Field[0], and Validate then flags its
                // name.
                pRow.Field.Add(key);
                pRow.SystemKey.Add(key);
                pRow.RowTypeCode = (int)Keys.RowTypes.ctMCR;
                // Without extended tags, the first character of the name is the row key and the
                // next up to three characters are the capacity tag. For "CCRUA" the capacity is
                // "CRU" and the suffix is "A". A name of length 1 gives an empty capacity.
                if ( pRow.Name.Length < 4 )
                {
                    // A name of length 2 or 3 keeps everything after the first character, for
                    // example "CAB" gives capacity "AB".
                    pRow.Field.Add(pRow.Name.Substring(1));
                }
                else
                {
                    // Capacity tags are cut to three characters; anything after the fourth
                    // character goes into Field[2] below.
                    pRow.Field.Add(pRow.Name.Substring(1, 3));
                }
                pRow.Capacity.Add(pRow.Field[1]);
                // A name of exactly four characters, such as "CCRU", gives a capacity but no
                // period or plant.
                if ( pRow.Name.Length > 4 )
                {
                    pRow.Field.Add(pRow.Name.Substring(4));
                    switch ( MainModel.Settings.PimsMode )
                    {
                        case PimsMode.Operations:
                            pRow.Period.Add(pRow.Field[2]);
                            break;
                        case PimsMode.Planning:
                        case PimsMode.Scheduler:
                            pRow.Plant.Add(pRow.Field[2]);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Adds tag to column tag collections, associated with column type.
        /// </summary>
        /// <param name="pCol">(PimsTableColumn) the column the tags are associated with.</param>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            // Column parsing also calls the base first. In extended mode only Field[0] decides the
            // type, and Field[1], when present, is the period.
            base.ParseColumnTag(pCol);
            if ( MainModel.Settings.ExtendedTags )
            {
                // A column whose first field is not a system key keeps whatever SystemKey and
                // ColumnTypeCode the base gave it, and no field is added in this branch.
                if ( systemColumnKeys.ContainsKey(pCol.Field[0]) )
                {
                    pCol.SystemKey.Value = pCol.Field[0];
                    pCol.ColumnTypeCode = (int)(systemColumnKeys[pCol.SystemKey.Value]);
                    if ( pCol.Field.Count > 1 )
                    {
                        pCol.Period.Value = pCol.Field[1];
                    }
                }
            }
            else
            {
                // Without extended tags, a name that exactly matches a system key gives a system
                // column with no period.
                if ( systemColumnKeys.ContainsKey(pCol.Name) )
                {
                    pCol.Field.Add(pCol.Name);
                    pCol.SystemKey.Value = pCol.Name;
                    pCol.ColumnTypeCode = (int)(systemColumnKeys[pCol.SystemKey.Value]);
                }
                else
                {
                    // Otherwise the name is matched by prefix against each system key,
                    // case-sensitively under the model's English culture, and the first key met
                    // while enumerating systemColumnKeys wins. The rest of the name becomes the
                    // period, so a name made of key K followed by "3" yields SystemKey K and
                    // Period "3".
                    String str = pCol.Name;
                    foreach ( String key in systemColumnKeys.Keys )
                    {
                        if ( str.StartsWith(key, false, m_ParentModel.englishCulture) )
                        {
                            pCol.Field.Add(key);
                            pCol.SystemKey.Value = key;
                            pCol.ColumnTypeCode = (int)(systemColumnKeys[key]);
                            pCol.Period.Value = pCol.Name.Substring(key.Length);
                            // Field[1] is given the period text, so Field ends as key then period,
                            // the same layout the extended branch reads.
                            pCol.Field[1] = pCol.Period.Value;
                            break;
                        }
                    }
                }
                //If no system key matched then we can conclude that this is a user defined column.
                if ( pCol.ColumnTypeCode == -1 )
                {
                    // A column still holding type code -1 gets its own full name as its added
                    // field, so later reads of Field[0] see the raw name.
                    pCol.Field.Add(pCol.Name);
                }
            }
        }


        public override void ParseRowColTags()
        {
            // ProcessPeriodicity runs only after the base has parsed every row and column tag.
            base.ParseRowColTags();
            // IT IS ASSUMED THAT THIS FUNCTION IS CALLED AFTER CAPACITY TAGS ARE RECOGNIZED AND STORED IN THE MODEL.
            // The caller table is responsible for guaranteeing this condition.
            ProcessPeriodicity();
        }

        /// <summary>
        /// Loads the collection of column keys that are valid for this table.
        /// </summary>
        public override void LoadSystemKeys()
        {
            // Five column types are system columns for this table. Each key string maps to its
            // type code, which ParseColumnTag copies into ColumnTypeCode.
            ArrayList colTypes = new ArrayList();
            colTypes.Add((int)Keys.ColumnTypes.ctDCA);
            colTypes.Add((int)Keys.ColumnTypes.ctUCA);
            colTypes.Add((int)Keys.ColumnTypes.ctPCT);
            colTypes.Add((int)Keys.ColumnTypes.ctRCT);
            colTypes.Add((int)Keys.ColumnTypes.ctCAP);

            foreach ( int colType in colTypes )
            {
                systemColumnKeys.Add(m_ParentModel.Keys[colType], colType);
            }

            // Only four of the five keys go into modifySet; the CAP column is recognised as a
            // system column but is left out of that set.
            modifySet.Add(m_ParentModel.Keys[(int)Keys.ColumnTypes.ctDCA]);
            modifySet.Add(m_ParentModel.Keys[(int)Keys.ColumnTypes.ctUCA]);
            modifySet.Add(m_ParentModel.Keys[(int)Keys.ColumnTypes.ctPCT]);
            modifySet.Add(m_ParentModel.Keys[(int)Keys.ColumnTypes.ctRCT]);
        }

        /// <summary>
        /// Extracts and adds global tags (like capacity tags) from this table.
        /// </summary>
        protected override void AddGlobalTags()
        {

            // CAPS generates capacity tags; they need to be saved in the model object as well.

            foreach ( PimsTableRow r in Rows )
            {
                // Each capacity of every row is registered with the model's tags together with
                // this table.
                foreach ( string capacity in r.Capacity )
                {
                    m_ParentModel.Tags.AddCapacity(capacity, this);
                }
            }
        }

        /// <summary>
        /// Validates the contents of this table.
        /// </summary>
        /// <returns>True if succeeded, false otherwise</returns>
        public override bool Validate()
        {
            // min, max and fix are refreshed for every row and period inside the loops below.
            double min = 0d, max = 0d, fix = 0d;
            PimsMessage msg;

            // plantList records plant values whose target table has already had AddPeriodicColumns
            // called, so that call happens once per plant rather than once per row and period. The
            // constructor argument is only a capacity hint.
            ArrayList plantList = new ArrayList(Model.Tags.ModelTagList.Count);
            string mcr = m_ParentModel.Keys[(int)Keys.RowTypes.ctMCR];

            // The base result seeds success; the checks below can only turn it false.
            bool success = base.Validate();

            // A table with neither rows nor columns skips every CAPS check and returns the base
            // result.
            if ( Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0 ) // nothing is defined in CAPS table
                return success;

            foreach ( PimsTableRow row in Rows )
            {

                //Check row name.
                if ( row.Name.StartsWith(mcr, false, m_ParentModel.englishCulture) == false )
                {
                    // The name message gets the table name, the row name and its first character.
                    // The row is still checked further and is not skipped.
                    msg = new PimsMessage("IDS_W707", new String[] { TableName }, row.Name,
                            String.Empty, new String[] { row.Name, row.Name.Substring(0, 1) });
                    PimsSession.Singleton.PimsMessages.Add(msg);
                    success = false;
                }
                // Multimodel
                PimsModel tModel = null;
                PimsTableRow tRow = null;
                PimsTable tTable = null;
                PimsTableRow lRow = null;
                PimsTable lTable = null;

                //Multiple Model.
                if ( row.Plant.Value != null )
                {
                    // A row with a plant is checked against the model registered under that plant
                    // tag. A missing model, a missing CAPS table there or a missing matching row
                    // each report a message and move to the next row with continue, which also
                    // skips the MIN/MAX test for that row.
                    tModel = Model.Tags.Models(row.Plant.Value);

                    //Check the tags.
                    if ( tModel == null )
                    {
                        msg = new PimsMessage("IDS_W720", new String[] { TableName, "MODELS" }, row.Name, String.Empty,
                                new String[] { TableName, row.Name, row.Plant.Value });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        success = false;
                        continue;
                    }
                    tTable = tModel.GetTable(TableName);
                    if ( tTable == null )
                    {
                        msg = new PimsMessage("IDS_W721", new String[] { TableName }, row.Name, String.Empty,
                                new String[] { TableName, row.Name, tModel.ModelName });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        success = false;
                        continue;
                    }

                    // The target row name is rebuilt from Field[0] and Field[1] only. In Planning
                    // mode a local row "CCRUA" has plant "A" and is looked up in that model as
                    // nameConcat of the MCR key and "CRU".
                    tRow = tTable.Rows[Model.nameConcat(new String[] { row.Field[0], row.Field[1] })];
                    // The same row is also fetched through tModel.Tables. Both references receive
                    // every write below, and if either is null the plant checks and copies are
                    // skipped.
                    lTable = tModel.Tables[TableName];
                    lRow = lTable.Rows[Model.nameConcat(new String[] { row.Field[0], row.Field[1] })];

                    if ( tRow == null )
                    {
                        msg = new PimsMessage("IDS_W722", new String[] { TableName }, row.Name, String.Empty,
                                new String[] { TableName, row.Name, tModel.ModelName });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        success = false;
                        continue;
                    }
                }

                foreach ( PimsPeriod period in m_ParentModel.Tags.PeriodTagList )
                {
                    // The period becomes the parent's PeriodContext before MIN, MAX and FIX are
                    // read, so the indexer reads them under that period.
                    m_ParentModel.PeriodContext = period;

                    //Determine min, max values.
                    min = row["MIN"];
                    max = row["MAX"];
                    fix = row["FIX"];

                    // Test min vs. max only if both are set.
                    if ( min != EMPTYVAL && max != EMPTYVAL && min > max )
                    {
                        // With both bounds set, min 50 and max 40 fail. The period named "." gets
                        // the message without a period name; any other period gets it with the
                        // name.
                        success = false;
                        if ( period.Name == "." )
                        {
                            msg = new PimsMessage("IDS_E076_1", new String[0], row.Name, String.Empty, new string[] { (string)row.Capacity });
                        }
                        else
                        {
                            msg = new PimsMessage("IDS_E076_2", new String[0], row.Name, String.Empty,
                                    new string[] { (string)row.Capacity, period.Name });
                        }
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }
                    //Check Value
                    if ( tRow != null && lRow != null )
                    {
                        // The plant checks run only when both target rows were found above.
                        if ( !plantList.Contains(row.Plant.Value) )
                        {
                            tTable.AddPeriodicColumns();
                            plantList.Add(row.Plant.Value);
                        }
                        // The target model gets the same period context, so tRow.MAX and tRow.MIN
                        // are read for the matching period.
                        tModel.PeriodContext = period;
                        double rMax = tRow.MAX;
                        double rMin = tRow.MIN;

                        // When only one local bound is set, a message is raised in two cases: a
                        // local max below the target MIN, such as max 30 against rMin 40, or a
                        // local min above the target MAX. Either reports IDS_E076_3.
                        if ( min == EMPTYVAL && max != EMPTYVAL )
                        {
                            if ( rMin != EMPTYVAL && max < rMin )
                            {
                                msg = new PimsMessage("IDS_E076_3", new String[0], row.Name, String.Empty,
                                        new string[] { (string)row.Capacity, row.Plant.Value });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                                success = false;
                            }
                        }
                        else if ( max == EMPTYVAL && min != EMPTYVAL && rMax != EMPTYVAL && min > rMax )
                        {
                            msg = new PimsMessage("IDS_E076_3", new String[0], row.Name, String.Empty,
                                    new string[] { (string)row.Capacity, row.Plant.Value });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                            success = false;
                        }

                        // When the target MIN reads 1e30, a local min other than 1e30 or 0 is
                        // reported and not copied; otherwise a set local min is written to both
                        // target rows. MAX below follows the same pattern without the zero
                        // exception, and FIX tests tRow.FIX.
                        if ( rMin == 1e30 && min != 1e30 && min != 0 )
                        {
                            msg = new PimsMessage("IDS_W026_2", new String[] { TableName }, row.Name, "MIN",
                                    new String[] { TableName, row.Name });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                            success = false;
                        }
                        else if ( min != EMPTYVAL )
                        {
                            tRow["MIN"] = min;
                            lRow["MIN"] = min;
                        }

                        if ( rMax == 1e30 && max != 1e30 )
                        {
                            msg = new PimsMessage("IDS_W026_3", new String[] { TableName }, row.Name, "MAX",
                                    new String[] { TableName, row.Name });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                            success = false;
                        }
                        else if ( max != EMPTYVAL )
                        {
                            tRow["MAX"] = max;
                            lRow["MAX"] = max;
                        }

                        if ( tRow.FIX == 1e30 && fix != 1e30 )
                        {
                            msg = new PimsMessage("IDS_W026_4", new String[] { TableName }, row.Name, "FIX",
                                    new String[] { row.Name });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                            success = false;
                        }
                        else if ( fix != EMPTYVAL )
                        {
                            tRow["FIX"] = fix;
                            lRow["FIX"] = fix;
                        }

                        // Both models' PeriodsActive flags are saved here and restored after the
                        // REPORT and PENALTY copies, so those copies leave the flags as they were.
                        bool tModelState = Model.PeriodsActive;
                        bool lModelState = tModel.PeriodsActive;

                        // REPORT and PENALTY are copied only when set locally, so an unset local
                        // value never clears the target.
                        if ( row["REPORT"] != EMPTYVAL )
                        {
                            tRow["REPORT"] = row["REPORT"];
                            lRow["REPORT"] = row["REPORT"];
                        }
                        if ( row["PENALTY"] != EMPTYVAL )
                        {
                            tRow["PENALTY"] = row["PENALTY"];
                            lRow["PENALTY"] = row["PENALTY"];
                        }

                        Model.PeriodsActive = tModelState;
                        tModel.PeriodsActive = lModelState;
                        // Clearing the target model's context after each period keeps later reads
                        // on that model out of this period.
                        tModel.PeriodContext = null;
                    }

                }
                // The parent's context is reset once all periods of the row are done. Rows left
                // early with continue never set it.
                m_ParentModel.PeriodContext = null;
            }

            return success;
        }

        /// <summary>
        /// Generates the XLP based on the contents of this table.
        /// </summary>
        /// <returns>True if succeeded, false otherwise</returns>
        public override bool Generate()
        {
            //If this is the global model object or the global model object is mistakenly used
            //in some other scenario then we just return true and quit.
            if ( m_ParentModel.IsGlobal && (m_ParentModel == m_ParentModel.MainModel) )
            {
                // When the parent is global and is also the main model, nothing is generated and
                // the base Generate is not called.
                return true;
            }

            // The base result seeds success. Nothing in the capacity loop sets it false; the
            // missing-entries case below only warns.
            bool success = base.Generate();

            if ( Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0 ) // nothing is defined in CAPS table
                return success;

            foreach ( PimsTableRow row in Rows )
            {
                // XLP must get cleared of period constraint state.
                m_ParentModel.PeriodContext = null;

                // i counts periods for this row and is the index passed to GetBalanceEqn, so the
                // n-th period in PeriodTagList gets balance equation n. It restarts at 0 for each
                // row.
                int i = 0;
                // Rows without a capacity tag, or whose capacity is not found among the model's
                // tags, generate nothing.
                if ( row.Capacity.Value != null )
                {
                    string capName = (string)row.Capacity;

                    //generate the "capacity" slack variable...
                    PimsCapacity cap = m_ParentModel.Tags.Capacities(capName);


                    if ( cap != null )
                    {
                        // A capacity with entries gets a slack variable in each period. One
                        // without entries only raises a warning, and only when MIN is set and
                        // positive.
                        if ( cap.HasEntries )
                        {
                            double mcrPenalty = row["PENALTY"]; // scalar

                            //for each period...
                            foreach ( PimsPeriod p in m_ParentModel.Tags.PeriodTagList )
                            {
                                m_ParentModel.PeriodContext = p;

                                //make a slack variable, in period "p"
                                XLPEquation balanceEqn = cap.GetBalanceEqn(m_ParentModel, i);
                                // The balance equation becomes an equality with right-hand side 0.
                                // Together with the -1 coefficient below, this makes the slack
                                // equal the sum of the equation's other terms.
                                balanceEqn.Type = Convert.ToInt32(ConLogic.eQEqual);
                                balanceEqn.RHS = 0d;

                                // The slack variable is created under the balance equation's own
                                // name.
                                XLPVariable slackVar = m_ParentModel.pXLP.MakeAddReturnVariable(balanceEqn.Name);

                                //connect the slack variable to the balance equation
                                m_ParentModel.NewXLPLinearNonZero(balanceEqn, slackVar, -1.0);

                                //set the slack variable bounds...
                                slackVar.UpperBnd = 1.0E+20;
                                // Bounds start at plus and minus 1e20. MIN and MAX replace them
                                // unless they read 1e30, and FIX replaces both. For MIN 10 and MAX
                                // 80 the slack lies in [10, 80]; adding FIX 50 gives [50, 50].
                                slackVar.LowerBnd = -1.0E+20;

                                if ( row.MIN != 1e30 )
                                {
                                    slackVar.LowerBnd = row.MIN;
                                }
                                if ( row.MAX != 1e30 )
                                {
                                    slackVar.UpperBnd = row.MAX;
                                }
                                // Fixed capacity is different. W/O periodicity, this is exact capacity ever.
                                if ( row.FIX != 1e30 )
                                {
                                    // FIX is applied last, so it overrides the MIN and MAX read
                                    // for the same period.
                                    slackVar.UpperBnd = row.FIX;
                                    slackVar.LowerBnd = row.FIX;
                                }
                                i++;
                            }
                        }
                        else
                        {
                            // The warning leaves success unchanged. Its arguments are the capacity
                            // name and a name built from "CCAP" and the capacity.
                            if ( row.MIN != 1e30 && row.MIN > 0 )
                            {
                                PimsMessage msg = new PimsMessage("IDS_W735", new string[] { TableName },
                                    row.Name, String.Empty, new String[] { capName, Model.nameConcat(new string[] { "CCAP", capName }) });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Modifies the instancated XLP model file to reflect the case being solved represented by the current PimsCase object.
        /// </summary>
        /// <returns>True indicates success, False represents failure.</returns>
        /// 
        public override bool Modify(PimsCase pimsCase, PimsCase currentCase, System.Collections.Generic.List<string> errMsg, System.Collections.Generic.List<string> warMsg)
        {
            // Case modification stops at once when the base reports a failure.
            bool success = base.Modify(pimsCase, currentCase, errMsg, warMsg);
            //if class table error return
            if ( !success )
            {
                return false;
            }
            bool refresh;
            String msg, varName;
            // cacheTag is the first part of each slack variable name looked up below: cacheTag,
            // capacity, period and plant joined by nameConcat.
            String cacheTag = m_ParentModel.Keys[CapacityVariableKeyIndex]; //Key for the capacity variables.
            // The actual coefficients can only be modified in period.
            // If data is not periodic, we set the data for each period.
            foreach ( PimsTableRow row in Rows )
            {
                // refresh is set when a lookup fails while the last period is being handled. It
                // then stops the remaining columns of this row.
                refresh = false;
                // Every case row must already exist in orgTable. An unknown row is reported as an
                // error and all its cells are skipped.
                PimsTableRow orgRow = orgTable.Rows[row.Name];
                if ( orgRow == null )
                {
                    //We cannot create new rows in the modification phase...
                    msg = String.Format(PimsTableStrings.CannotModifyRowInTable, row.Name, TableName);
                    errMsg.Add(msg);
                    success = false;
                    continue;
                }

                // Only the cells the case row actually holds are visited.
                foreach ( PimsTableColumn col in row.SparseColumnEntries )
                {
                    if ( refresh )
                    {
                        break;
                    }
                    //bounds...
                    if ( IsModifiable(col.Field[0]) )
                    {
                        //Period can be null if the table data is non-periodic.

                        String period = "";
                        // Empty strings stand for a column with no period and a row with no plant.
                        String plant = "";

                        if ( col.Period.Value != null )
                        {
                            period = col.Period.Value;
                        }
                        if ( row.Plant.Value != null )
                        {
                            plant = row.Plant.Value;
                        }

                        // Each value comes from the case row when set and from orgRow otherwise.
                        double fix = row["FIX"] == NULLVAL ? orgRow["FIX"] : row["FIX"];
                        double min = row["MIN"] == NULLVAL ? orgRow["MIN"] : row["MIN"];
                        double max = row["MAX"] == NULLVAL ? orgRow["MAX"] : row["MAX"];

                        // A set FIX collapses min and max onto it. A FIX of -1e30, the reset
                        // marker, does not, so the FIX reset branch below can still restore
                        // separate bounds.
                        if ( fix != NULLVAL && fix != -1e30 )
                        {
                            max = min = fix;
                        }

                        // Min and max are widened over every period. A periodic FIX stretches
                        // both; otherwise a periodic MAX can only raise max and a periodic MIN can
                        // only lower min. With MIN 10, MAX 50, one period MAX of 70 and another
                        // period MIN of 5, the result is min 5 and max 70.
                        foreach ( PimsPeriod pertag in m_ParentModel.Tags.PeriodTagList )
                        {
                            double fixp = row["FIX" + pertag.PeriodName] == NULLVAL ? orgRow["FIX" + pertag.PeriodName] : row["FIX" + pertag.PeriodName];
                            if ( fixp != NULLVAL && fixp != -1e30 )
                            {
                                if ( fixp > max )
                                {
                                    max = fixp;
                                }
                                if ( fixp < min )
                                {
                                    min = fixp;
                                }
                            }
                            else
                            {
                                double maxp = row["MAX" + pertag.PeriodName] == NULLVAL ? orgRow["MAX" + pertag.PeriodName] : row["MAX" + pertag.PeriodName];
                                if ( maxp != NULLVAL && maxp != -1e30 && maxp > max )
                                {
                                    max = maxp;
                                }

                                double minp = row["MIN" + pertag.PeriodName] == NULLVAL ? orgRow["MIN" + pertag.PeriodName] : row["MIN" + pertag.PeriodName];
                                if ( minp != NULLVAL && minp != -1e30 && minp < min )
                                {
                                    min = minp;
                                }
                            }

                        }

                        // Calculate a large number for penalty structure
                        // to bind the penalty variable.
                        double scaleFactor = Math.Abs(max); // just the primitive |max|
                        // scaleFactor is |max| unless max is unset, -1e30 or 0; then it is |min|,
                        // and 1 when min is also unset, -1e30 or 0. Max 0 with min -20 gives 20,
                        // so the value is never zero when it divides the limit penalty.
                        if ( max == NULLVAL || max == -1e30 || max == 0 ) // neither exists, just use the min.
                        {
                            if ( min == NULLVAL || min == -1e30 || min == 0 )
                            {
                                scaleFactor = 1.0d;
                            }
                            else
                            {
                                scaleFactor = Math.Abs(min);
                            }
                        }

                        //scan period to see if data is periodic.
                        int periodCount = 0;

                        // periodCount counts the periods passed so far, whether skipped or
                        // handled. periodCount + 1 equal to the period count means the current
                        // period is the last one.
                        foreach ( PimsPeriod p in m_ParentModel.Tags.PeriodTagList )
                        {
                            // A column tied to one period is applied only to that period; every
                            // other period is skipped.
                            if ( (period != "") && (period != p.PeriodName) )
                            {
                                periodCount = periodCount + 1;
                                continue; // the case data contains a specific period which is different from the model's
                            }

                            //--- determine the pimsCase's period; --- START             

                            if ( period != "" ) // "p" must be the period
                            {
                                // The column's own period goes into the variable name.
                                varName = Model.nameConcat(new string[] { cacheTag, (string)row.Capacity, period, plant });
                            }
                            else
                            {
                                // A period-less column is not applied to a period where the case
                                // or orgTable has a valued period column of the same name for this
                                // row. Such a period is left to its own column.
                                if ( p.PeriodName != "" && Columns[m_ParentModel.nameConcat(new string[] { col.Name, p.PeriodName })] != null && row[m_ParentModel.nameConcat(new string[] { col.Name, p.PeriodName })] != NULLVAL )
                                {
                                    periodCount = periodCount + 1;
                                    continue;
                                }
                                else if ( p.PeriodName != "" && orgTable.Columns[m_ParentModel.nameConcat(new string[] { col.Name, p.PeriodName })] != null && orgRow[m_ParentModel.nameConcat(new string[] { col.Name, p.PeriodName })] != NULLVAL )
                                {
                                    periodCount = periodCount + 1;
                                    continue;
                                }
                                else
                                {
                                    varName = Model.nameConcat(new string[] { cacheTag, (string)row.Capacity, p.PeriodName, plant }); // to get the variable that is NOT modified in the current case.
                                }
                            }
                            //--- determine the pimsCase's period; --- END

                            //Try to update the output slack variable.
                            XLPVariable slack_lp_var = pimsCase.PimsModel.pXLP.FindVariableObject(varName);
                            // A missing slack variable is an error and ends the period loop for
                            // this column.
                            if ( slack_lp_var == null )
                            {
                                msg = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, varName);
                                errMsg.Add(msg);
                                success = false;
                                if ( periodCount + 1 == m_ParentModel.Tags.PeriodTagList.Count )
                                {
                                    refresh = true;
                                }
                                break;
                            }

                            // Per-period FIX, MIN and MAX, with the same fallback to orgRow,
                            // decide below whether a scalar MIN, MAX or FIX cell yields to period
                            // data.
                            double fix_var_p = row["FIX" + p.PeriodName] == NULLVAL ? orgRow["FIX" + p.PeriodName] : row["FIX" + p.PeriodName];
                            double min_var_p = row["MIN" + p.PeriodName] == NULLVAL ? orgRow["MIN" + p.PeriodName] : row["MIN" + p.PeriodName];
                            double max_var_p = row["MAX" + p.PeriodName] == NULLVAL ? orgRow["MAX" + p.PeriodName] : row["MAX" + p.PeriodName];

                            // The second argument of AddVarBoundEdit selects the bound: -1 is used
                            // for lower bounds, 1 for upper bounds, and 0 where FIX sets the
                            // value.
                            double val = 1e30;
                            switch ( col.Field[0] )
                            {
                                case "MIN":
                                    // A MIN cell is skipped when the merged scalar fix is set. In
                                    // a periodic model it is also skipped when this specific
                                    // period has a FIX, or when a period-less MIN meets a period
                                    // MIN.
                                    if ( (fix != NULLVAL || (m_ParentModel.IsPeriodic && ((period == p.PeriodName && fix_var_p != NULLVAL) || (period == "" && min_var_p != NULLVAL)))) )
                                    {
                                        break;
                                    }
                                    // A -1e30 cell resets the lower bound. A period-less cell
                                    // resets it to -1e20; a period cell resets it to the row's
                                    // MIN, or to orgRow's MIN when the case row has none.
                                    if ( row[col] == -1e30 ) // reset var "to lower bound"
                                    {
                                        if ( period == "" ) // just reset to -1e30 - the minimum variable bound can have.
                                        {
                                            pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, -1, -1.0E+20);
                                        }
                                        else // reset to the base case capacity value.
                                        {


                                            if ( row.MIN == NULLVAL )
                                            {
                                                val = orgRow[col.Field[0]];
                                            }
                                            else
                                            {
                                                val = row.MIN;
                                            }
                                            pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, -1, val);
                                        }
                                    }
                                    else // use the modified value
                                    {
                                        // Any other value becomes the new lower bound as it
                                        // stands.
                                        val = row[col];
                                        pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, -1, val);
                                    }
                                    // Penalty structures are added when the main model applies
                                    // penalty breakers with limit penalties on, and either the
                                    // model is global or the row has no PENALTY. This runs once
                                    // per period, while AddPenaltyStructures walks every period
                                    // itself, so repeated calls replace the same PenaltyUpdate
                                    // entries.
                                    if ( m_ParentModel.MainModel.ApplyPenaltyBreakers && m_ParentModel.MainModel.Settings.LimitPenaltiesOn && (Model.IsGlobal || row["PENALTY"] == NULLVAL) )
                                    {
                                        AddPenaltyStructures(scaleFactor, pimsCase, plant, row);
                                    }
                                    break;

                                case "MAX":
                                    // NULLVAL means -- 1. The table value hase not been changed, AND 2. There is no original value for MAX in the master table.

                                    if ( (fix != NULLVAL || (m_ParentModel.IsPeriodic && ((period == p.PeriodName && fix_var_p != NULLVAL) || (period == "" && max_var_p != NULLVAL)))) )
                                    {
                                        break;
                                    }
                                    // MAX mirrors MIN on the upper bound. A reset goes to 1e20 for
                                    // a period-less cell, or to the row's or orgRow's MAX for a
                                    // period cell.
                                    if ( row[col] == -1e30 ) // reset var "to lower bound"
                                    {
                                        if ( period == "" )
                                        {
                                            pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, 1, 1.0E+20);
                                        }
                                        else
                                        {

                                            if ( row.MAX == NULLVAL )
                                            {
                                                val = orgRow[col.Field[0]];
                                            }
                                            else
                                            {
                                                val = row.MAX;
                                            }
                                            pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, 1, val);
                                        }
                                    }
                                    else // use the modified value
                                    {
                                        val = row[col];
                                        pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, 1, val);
                                    }
                                    if ( m_ParentModel.MainModel.ApplyPenaltyBreakers && m_ParentModel.MainModel.Settings.LimitPenaltiesOn && (Model.IsGlobal || row["PENALTY"] == NULLVAL) )
                                    {
                                        AddPenaltyStructures(scaleFactor, pimsCase, plant, row);
                                    }
                                    break;
                                case "FIX":
                                    // Only for basecase time
                                    if ( m_ParentModel.IsPeriodic && period == "" && row["FIX" + p.PeriodName] != NULLVAL ) // Not applicable for __PERIODIC__
                                    {
                                        // In a periodic model a period-less FIX leaves alone any
                                        // period that has its own FIX.
                                        break;
                                    }
                                    if ( row[col] == -1.0E+30 ) // Like other variable attributes, just reset it to the minimum or the base case(method 2).
                                    {
                                        // Resetting a period-less FIX restores both bounds. Each
                                        // bound takes the period value first, then the widened min
                                        // or max, then -1e20 or 1e20. With no period MIN, min 10
                                        // and no max anywhere, the bounds become 10 and 1e20.
                                        if ( period == "" ) // undoing the whole capacity - to the base case's.
                                        {
                                            if ( min_var_p == NULLVAL )
                                            {
                                                if ( min == NULLVAL )
                                                {
                                                    pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, -1, -1.0E+20);
                                                }
                                                else
                                                {
                                                    pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, -1, min);
                                                }
                                            }
                                            else
                                            {
                                                pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, -1, min_var_p);
                                            }

                                            if ( max_var_p == NULLVAL )
                                            {
                                                if ( max == NULLVAL )
                                                {
                                                    pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, 1, 1.0E+20);
                                                }
                                                else
                                                {
                                                    pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, 1, max);
                                                }
                                            }
                                            else
                                            {
                                                pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, 1, max_var_p);
                                            }
                                        }
                                        else // just undo fix fields. Use base case's FIX
                                        {
                                            // Resetting a period FIX falls back to the row's FIX,
                                            // or to orgRow's FIX when the case row has none.
                                            if ( row.FIX == NULLVAL )
                                            {
                                                pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, 0, orgRow[col.Field[0]]);
                                            }
                                            else
                                            {
                                                pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, 0, row.FIX);
                                            }
                                        }
                                    }
                                    else // just use what has been set.
                                    {
                                        // A plain FIX value sets the variable through selector 0.
                                        pimsCase.CaseMgr.AddVarBoundEdit(slack_lp_var, 0, row[col]);
                                    }
                                    if ( m_ParentModel.MainModel.ApplyPenaltyBreakers && m_ParentModel.MainModel.Settings.LimitPenaltiesOn && (Model.IsGlobal || row["PENALTY"] == NULLVAL) )
                                    {
                                        AddPenaltyStructures(scaleFactor, pimsCase, plant, row);
                                    }
                                    break;

                                //penalty...
                                case "PENALTY":
                                    {
                                        //The associated equation in XLP for penalty.
                                        String varPenaltyCAPS = Model.nameConcat(new string[] { "Epenrow", p.PeriodName, plant });
                                        // Global models skip the penalty cell entirely. Other
                                        // models edit the cost coefficients in the equation named
                                        // by Epenrow joined with the period and plant.
                                        if ( Model.IsGlobal )
                                        {
                                            break;
                                        }

                                        //Try to update the cost equation.
                                        XLPEquation c = pimsCase.PimsModel.pXLP.FindEquationObject(varPenaltyCAPS);
                                        if ( c == null )
                                        {
                                            msg = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation,
                                                TableName, varPenaltyCAPS);
                                            errMsg.Add(msg);
                                            success = false;
                                            if ( periodCount + 1 == m_ParentModel.Tags.PeriodTagList.Count )
                                            {
                                                refresh = true;
                                            }
                                            break;
                                        }

                                        // (Var) upper slack
                                        String capVarName = varName;
                                        // The upper slack is uCAP plus capacity, period and plant
                                        // when orgRow has a MAX; otherwise it is the slack
                                        // variable name found above.
                                        if ( orgRow.MAX != NULLVAL )
                                        {
                                            capVarName = Model.nameConcat(new string[] { "uCAP", row.Capacity.Value, p.PeriodName, plant });
                                        }
                                        XLPVariable un_slack_lp_var = pimsCase.PimsModel.pXLP.FindVariableObject(capVarName);
                                        if ( un_slack_lp_var == null )
                                        {
                                            msg = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, capVarName);
                                            errMsg.Add(msg);
                                            success = false;
                                            if ( periodCount + 1 == m_ParentModel.Tags.PeriodTagList.Count )
                                            {
                                                refresh = true;
                                            }
                                            break;
                                        }
                                        // the upper slack is penalized.
                                        if ( row[col] != -(1e30) )
                                        {
                                            // The coefficient is the negated cell value, so
                                            // PENALTY 5 becomes -5. A -1e30 cell leaves the
                                            // coefficient as it is.
                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(c, un_slack_lp_var, -row[col]);
                                        }
                                        // The lower slack is dCAP plus capacity, period and plant
                                        // when orgRow has a MIN; otherwise the name used for the
                                        // upper slack is kept.
                                        if ( orgRow.MIN != NULLVAL )
                                        {
                                            capVarName = Model.nameConcat(new string[] { "dCAP", row.Capacity.Value, p.PeriodName, plant }); // (Var) lower slack
                                        }
                                        un_slack_lp_var = pimsCase.PimsModel.pXLP.FindVariableObject(capVarName);
                                        if ( un_slack_lp_var == null )
                                        {
                                            msg = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, capVarName);
                                            errMsg.Add(msg);
                                            success = false;
                                            if ( periodCount + 1 == m_ParentModel.Tags.PeriodTagList.Count )
                                            {
                                                refresh = true;
                                            }
                                            break;
                                        }
                                        // the lower slack is penalized.
                                        if ( row[col] != -(1e30) )
                                        {
                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(c, un_slack_lp_var, -row[col]);
                                        }
                                        break;
                                    }
                            }
                            // A period column stops after its one period. A period-less column
                            // goes on to the next period and counts this one.
                            if ( period != "" )
                            {
                                break;
                            }
                            else
                            {
                                //count the number of iterations.
                                periodCount = periodCount + 1;
                            }
                        }
                    }
                    else
                    {
                        // Columns outside the modify set may appear in a case only when they leave
                        // the value unchanged.
                        bool isColumnModified = false;
                        if ( row[col] != NULLVAL )
                        {
                            //A column is considered modified, if it is different than the original value.
                            PimsTableColumn orgCol = orgTable.Columns[col.Name];
                            // A value counts as different when orgTable lacks the column or holds
                            // a different value.
                            if ( orgCol == null || row[col] != orgRow[orgCol] )
                            {
                                isColumnModified = true;
                                PimsCase curCase = pimsCase; // current case should be constantly updated.
                                // The chain of cases reached through Modifies is walked. If any
                                // case in it already holds the same value for this row and column,
                                // the cell is not counted as a change. The walk stops at a case
                                // whose Modifies is 0 or that cannot be found.
                                while ( curCase != null && curCase.Modifies > 0 )
                                {
                                    PimsCase modCase = curCase.PimsModel.Cases.GetCaseByNumber(curCase.Modifies);
                                    if ( modCase != null && modCase.Tables[TableName] != null )
                                    {
                                        PimsTable modTable = modCase.Tables[TableName].Table;
                                        if ( modTable != null )
                                        {
                                            PimsTableRow modRow = modTable.Rows[row.Name];
                                            PimsTableColumn modCol = modTable.Columns[col.Name];
                                            if ( modRow != null && modCol != null && row[col] == modRow[modCol] )
                                            {
                                                isColumnModified = false;
                                                break;
                                            }
                                        }
                                    }
                                    curCase = modCase;
                                }
                            }
                        }
                        if ( isColumnModified )
                        {
                            // A changed non-modifiable column is reported as an error, but the
                            // remaining cells are still processed.
                            msg = String.Format(PimsTableStrings.CannotModifyColumnInTable, col.Name, TableName);
                            errMsg.Add(msg);
                            success = false;
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Specifies whether data related to this table should be entered into the validation report.
        /// </summary>
        public override Boolean IsToValidationReport
        {
            get { return true; }
        }

        /// <summary>
        /// Called during Modification Phase of the solution sequence, used to add modified penalties from the current PimsCase object to
        /// the model.
        /// </summary>
        /// <param name="dScaleFactor">Scale factor the Limit Penalty is divided by</param>
        /// <param name="pimsCase">The current Case Object</param>
        /// <param name="sPlant">Plant for current table row</param>
        /// <param name="pRow">Instance of current row</param>
        public void AddPenaltyStructures(double dScaleFactor, PimsCase pimsCase, String sPlant, PimsTableRow pRow)
        {
            // The multiplier is the negated limit penalty over the scale factor. LimitPenalty 1000
            // with scale 20 gives -50, applied to both slacks in every period.
            double penaltyMultiplier = -MainModel.Settings.LimitPenalty / dScaleFactor;
            String sTempTag;

            // Each period needs the Epenrow equation and both the uCAP and dCAP variables. The
            // first one missing ends the whole method, leaving the edits from earlier periods in
            // place.
            foreach ( PimsPeriod p in m_ParentModel.Tags.PeriodTagList )
            {
                String st = Model.nameConcat(new string[] { "Epenrow", p.PeriodName, sPlant });
                XLPEquation penaltyEqnP = pimsCase.PimsModel.pXLP.FindEquationObject(st);
                if ( penaltyEqnP == null )
                {
                    return;
                }
                sTempTag = Model.nameConcat(new string[] { "uCAP", pRow.Capacity.Value, p.PeriodName, sPlant });
                XLPVariable pVar = (pimsCase.PimsModel.pXLP.FindVariableObject(sTempTag));
                if ( pVar == null )
                {
                    return;
                }

                pimsCase.CaseMgr.AddMatrixCoeffEdit(penaltyEqnP, pVar, penaltyMultiplier);

                // PenaltyUpdate is keyed by variable name, so a repeat call replaces the stored
                // fields instead of adding a second entry.
                if ( !pimsCase.PenaltyUpdate.ContainsKey(sTempTag) )
                {
                    PimsCase.PenaltyFields fields = new PimsCase.PenaltyFields(penaltyMultiplier, PimsCase.PenaltyFields.VType.CAPS, "", pRow.Capacity.Value, "", "", p.PeriodName, sPlant);
                    pimsCase.PenaltyUpdate.Add(sTempTag, fields);
                }
                else
                {
                    pimsCase.PenaltyUpdate[sTempTag] = new PimsCase.PenaltyFields(penaltyMultiplier, PimsCase.PenaltyFields.VType.CAPS, "", pRow.Capacity.Value, "", "", p.PeriodName, sPlant);
                }

                // The lower slack dCAP gets the same multiplier and the same bookkeeping as the
                // upper one.
                sTempTag = Model.nameConcat(new string[] { "dCAP", pRow.Capacity.Value, p.PeriodName, sPlant });

                pVar = (pimsCase.PimsModel.pXLP.FindVariableObject(sTempTag));
                if ( pVar == null )
                {
                    return;
                }

                pimsCase.CaseMgr.AddMatrixCoeffEdit(penaltyEqnP, pVar, penaltyMultiplier);

                if ( !pimsCase.PenaltyUpdate.ContainsKey(sTempTag) )
                {
                    PimsCase.PenaltyFields fields = new PimsCase.PenaltyFields(penaltyMultiplier, PimsCase.PenaltyFields.VType.CAPS, "", pRow.Capacity.Value, "", "", p.PeriodName, sPlant);
                    pimsCase.PenaltyUpdate.Add(sTempTag, fields);
                }
                else
                {
                    pimsCase.PenaltyUpdate[sTempTag] = new PimsCase.PenaltyFields(penaltyMultiplier, PimsCase.PenaltyFields.VType.CAPS, "", pRow.Capacity.Value, "", "", p.PeriodName, sPlant);
                }
            }
        }
    }
}
