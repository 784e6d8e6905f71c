/*
 * Specializes a standard PIMS table for BOUNDS and XBOUNDS data. Row and column tags are split
 * into a name plus a period or plant part. The MIN, MAX, FIX and FREE column keys are registered,
 * and the rows are then checked and turned into lower and upper limits on LP variables.
 * LoadSystemKeys fills systemColumnKeys, which ParseColumnTag reads, so it must run before column
 * parsing. Validate only reports conflicts: XBOUNDS against BOUNDS, BOUNDS against the BUY,
 * UTILBUY, SELL and UTILSEL rows, and in global mode against SUPPLY, DEMALLOC and TRANSFER.
 * Generate writes bounds straight onto XLP or SCD variables, while Modify and ReApplyBounds queue
 * bound edits through a case manager. Several loops set the shared m_ParentModel.PeriodContext
 * before reading row values and reset it to null afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// This subclass handles a BOUNDS table and contains code that specializes the behavior for this table.
    /// </summary>
    public class PimsTableBOUNDS : PimsTableStandard
    {
        /// <summary>
        /// This Set is used to check the Validity of a column name that is in a product
        /// column with a period appended on the file.
        /// </summary>
        protected Hashtable		lpColPrfxSet;

        /// <summary>
        /// Constructor for the standard PimsTable child.
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="tableName"></param>
        /// <param name="Data"></param>
        public PimsTableBOUNDS(PimsModel Model, string tableName, Array Data)
            : base(Model, tableName, Data)
        {
            // The base constructor has already run with the model, name and data by the time this
            // line executes. This only fixes the group order string under which this table's
            // entries are placed in the validation report.
            ValidationReportGroupOrder = "95500";
        }

        /// <summary>
        /// Constructor for ReplicateTable function to use.
        /// </summary>
        protected PimsTableBOUNDS()
        {
            
        }

        /// <summary>
        /// Replicates a table.
        /// </summary>
        /// <param name="replicaName">The name of the replicated table</param>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // m_Clone is set to a bare BOUNDS object before delegating to the base ReplicateTable,
            // which receives it through that shared field. The parameterless constructor sets
            // nothing, so the group order and any other state must come from the base copy.
            m_Clone = new PimsTableBOUNDS();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Breakout tag for a table row has already occurred.  This function allows a
        /// subclass to add more knowledge on how to parse different fields.
        /// </summary>
        /// <param name="pRow">Row to process</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // The extended-tag branch below reads pRow.Field without adding to it, so it relies on
            // the base call having already split the tag into fields. The non-extended branch
            // builds Field itself by appending, so it must start from what the base left.
            base.ParseRowTag(pRow);

            // ExtendedTags decides the split. Extended tags arrive as separate fields, while plain
            // tags are a single name that is cut up by its length below.
            if (MainModel.Settings.ExtendedTags == true)
            {
                // Field[0] is always the user part. Field[1], when present, is a period in
                // PERIODIC mode or a plant in GLOBAL and VERTIP modes. Any other mode leaves both
                // Period and Plant untouched.
                pRow.User.Value = pRow.Field[0];
                if (pRow.Field.Count > 1)
                {
                    switch (MainModel.Settings.PimsMode)
                    {
                        case PimsModeType.PERIODIC:
                            pRow.Period.Value = pRow.Field[1];
                            break;
                        case PimsModeType.GLOBAL:
                            pRow.Plant.Value = pRow.Field[1];
                            break;
                        case PimsModeType.VERTIP:
                            pRow.Plant.Value = pRow.Field[1];
                            break;
                    }
                }
            }
            else
            {
                // An eight-character plain name is read as seven characters of name plus one
                // trailing suffix character. For example, PURCABC1 gives user PURCABC and suffix
                // 1. Validate later flags and deletes such rows in a non-global BOUNDS table
                // without extended tags.
                if (pRow.Name.Length == 8)
                {
                    // Field[0] must be appended before User reads it. Field[1] is appended next,
                    // so the switch below can index it.
                    pRow.Field.Add(pRow.Name.Substring(0, 7));
                    pRow.User.Value = pRow.Field[0];
                    pRow.Field.Add(pRow.Name.Substring(7));
                    // Same mode switch as the extended branch: the single suffix character becomes
                    // a period in PERIODIC mode or a plant in GLOBAL and VERTIP modes.
                    switch (MainModel.Settings.PimsMode)
                    {
                        case PimsModeType.PERIODIC:
                            pRow.Period.Value = pRow.Field[1];
                            break;
                        case PimsModeType.GLOBAL:
                            pRow.Plant.Value = pRow.Field[1];
                            break;
                        case PimsModeType.VERTIP:
                            pRow.Plant.Value = pRow.Field[1];
                            break;
                    }
                }
                else
                {
                    // Names of any other length, shorter or longer, become a single field with no
                    // period or plant set.
                    pRow.Field.Add(pRow.Name);
                    pRow.User.Value = pRow.Field[0];
                }
            }
        }

        /// <summary>
        /// Breakout tag for a table column has already occurred.  This function allows a
        /// subclass to add more knowledge on how to parse different fields.
        /// </summary>
        /// <param name="pCol">Column to process</param>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            // The base parse runs first. In extended mode the fields it produced are only matched
            // against the system keys here.
            base.ParseColumnTag(pCol);

            if (MainModel.Settings.ExtendedTags == true)
            {
                // Only Field[0] is tested against the registered keys. A first field that is not a
                // key leaves SystemKey and ColumnTypeCode as the base set them.
                if (systemColumnKeys.ContainsKey(pCol.Field[0]) == true)
                {
                    pCol.SystemKey.Value = pCol.Field[0];
                    pCol.ColumnTypeCode = (int) systemColumnKeys[pCol.SystemKey.Value];
                    if (pCol.Field.Count > 1)
                    {
                        // On an extended system column, a second field is taken as the column's
                        // period, for example MAX with period 2.
                        pCol.Period.Value = pCol.Field[1];
                    }
                }
            }
            else
            {
                // An exact key match such as MIN is a column with no period suffix. Its only field
                // is the key itself.
                if (systemColumnKeys.ContainsKey(pCol.Name) == true)
                {
                    pCol.Field.Add(pCol.Name);
                    pCol.SystemKey.Value = pCol.Name;
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                }
                else
                {
                    // Otherwise the name is tested for a key prefix. For example, MAX2 gives key
                    // MAX and period 2. The first matching key ends the search, so if two keys
                    // could prefix the same name, Hashtable enumeration order decides which one
                    // wins.
                    string colName = pCol.Name;
                    foreach (string okey in systemColumnKeys.Keys)
                    {
                        // The false argument makes the comparison case-sensitive under the model's
                        // English culture, so max2 would not match MAX.
                        if (colName.StartsWith(okey, false, m_ParentModel.englishCulture) == true)
                        {
                            pCol.Field.Add(okey);
                            pCol.SystemKey.Value = okey;
                            pCol.ColumnTypeCode = (int)systemColumnKeys[okey];
                            // The period is whatever follows the matched key. A name equal to the
                            // key would already have taken the exact-match path, so the suffix
                            // here is never empty.
                            pCol.Period.Value = pCol.Name.Substring(okey.Length);
                            // Field[1] takes the period; writing past the end of Field grows it.
                            pCol.Field[1] = pCol.Period.Value;
                            break;
                        }
                    }
                }
                // A plain name that matched no key, either exactly or by prefix, is still
                // PC_UNKNOWN. It gets its whole name as its only field, so later Field[0] lookups
                // still work.
                if (pCol.ColumnTypeCode == (short)PimsColumnTypes.PC_UNKNOWN)
                {
                    pCol.Field.Add(pCol.Name);
                }
            }
        }

        /// <summary>
        /// Perform additional task with columns and rows
        /// i.e. Periodic Processing
        /// </summary>
        public override void ParseRowColTags()
        {
            // Tags are split by the base and by the two parse overrides before ProcessPeriodicity
            // runs. That order lets periodicity handling see the Period and Plant values already
            // set on rows and columns.
            base.ParseRowColTags();
            ProcessPeriodicity();
        }

        /// <summary>
        /// Load specific keys into the hashtable systemColumnKeys.  This is a virtual call,
        /// need to specify it here.
        /// </summary>
        public override void LoadSystemKeys()
        {
            // Builds three lookups: systemColumnKeys (key text to type code), lpColPrfxSet (prefix
            // text to key code) and modifySet (columns a case may change).
            ArrayList		ColKeys = new ArrayList();

            //fill in the key words for all Columns that are not Product columns.
            ColKeys.Add((int)PimsColumnTypes.PC_MIN);
            // Only these four column types are keys for this table. Every other column name falls
            // to the prefix or unknown handling in ParseColumnTag.
            ColKeys.Add((int)PimsColumnTypes.PC_MAX);
            ColKeys.Add((int)PimsColumnTypes.PC_FIX);
            ColKeys.Add((int)PimsColumnTypes.PC_FREE);

            // The key text comes from the model's Keys table, indexed by type code. Hashtable.Add
            // throws ArgumentException on a key already present, so the four key strings must be
            // distinct and systemColumnKeys must not already hold them.
            foreach(int myKey in ColKeys)
            {
                systemColumnKeys.Add(m_ParentModel.Keys[myKey], myKey);
            }

            //Need to build up special translation tables specifically for matching columns
            //to periodic/nonperiodic product names.
            lpColPrfxSet = new Hashtable();

            ColKeys.Clear();

            // Inverts the model's LP column prefix table, so each prefix string maps back to its
            // integer code. If two codes shared the same prefix text, Add would throw here.
            foreach(int myKey in m_ParentModel.KeyTable.LPColumnPrefixTable.Keys)
            {
                lpColPrfxSet.Add(m_ParentModel.KeyTable.LPColumnPrefixTable[myKey], myKey);
            }

            //Register the MIN, MAX and FIX columns as the modifiable columns.
            modifySet.Add(m_ParentModel.Keys[(int)PimsColumnTypes.PC_MIN]);
            // Only MIN, MAX and FIX are registered; FREE is not. Modify tests each column's
            // Field[0] with IsModifiable, and a column failing that test goes through the stricter
            // unchanged-value check there.
            modifySet.Add(m_ParentModel.Keys[(int)PimsColumnTypes.PC_MAX]);
            modifySet.Add(m_ParentModel.Keys[(int)PimsColumnTypes.PC_FIX]);
        }

        /// <summary>
        /// Applies additional Validation rules appropriate for BOUNDS.
        /// </summary>
        public override bool Validate()
        {
            // rVal starts from the base result and is only ever set to false afterwards. Any
            // single failed rule therefore fails the whole table, but checking continues so that
            // every message is reported.
            bool		rVal = base.Validate();

            // The four standard column names are added before any row values are read. This is
            // done so the row.MIN, row.MAX, row.FIX and row["FREE"] lookups below have these
            // columns to refer to.
            AddColumn("MIN");
            AddColumn("MAX");
            AddColumn("FIX");
            AddColumn("FREE");

            PimsMessage pm;
            double d1, d2, d3;

            // Check for cases where rows are specified with a period suffix
            //  in a BOUNDS table that does not use extended tags.
            //
            if (TableName == "BOUNDS"						&&
                Model.IsGlobal == false) {
                // This check applies only to a table named BOUNDS in a non-global model. Without
                // extended tags, an eight-character row name is one ParseRowTag split into name
                // and suffix, and here it gets warning IDS_W119.
                foreach(PimsTableRow row in Rows) {
                    if (MainModel.Settings.ExtendedTags == false && row.Name.Length == 8) {
                        rVal = false;
                        pm = new PimsMessage("IDS_W119", new string [] {TableName}, row.Name, "",
                                                 new string [] {row.Name});
                        PimsSession.Singleton.PimsMessages.Add(pm);
                        // Rows are only marked inside the loop. ClearDeletedRows removes them
                        // after enumeration, so Rows is never changed while it is being iterated.
                        row.MarkRowForDelete = true;
                    }
                }
                // Clean up rows that are considered bad data.
                ClearDeletedRows();
            }

            // Check if MIN > MAX.  If MIN > MAX, rows should be flagged with error messages.
            foreach(PimsTableRow row in Rows)
            {
                // Both limits must be present; an empty MIN or MAX skips the test. For example,
                // MIN 50 with MAX 40 posts IDS_E075 naming this table, and the result becomes
                // false.
                if((row.MIN != EMPTYVAL) && (row.MAX != EMPTYVAL) && (row.MIN > row.MAX))
                {
                    rVal = false;
                    pm = new PimsMessage("IDS_E075", new string[] { TableName }, row.Name, "",
                        new string[] { row.Name, TableName });
                    PimsSession.Singleton.PimsMessages.Add(pm);
                }
                
                // Check to see if FREE is set for any product or utility row.
                if (row["FREE"] != EMPTYVAL)
                {
                    // Every row with any FREE entry adds its name to the model-wide FreeColumns.
                    // Validate runs for both BOUNDS and XBOUNDS, so the same name can be added
                    // more than once.
                    m_ParentModel.FreeColumns.Add(row.Name);
                }
            }

            // Only check for extended versions of BOUNDS here.
            if (TableName == "XBOUNDS")
            {
                // Additional BOUNDS rules apply to the Extended BOUNDS table only.
                PimsTable		bTable;

                // Rule 1:  All limits on XBOUNDS variables must be equal to
                //		        those on BOUNDS variables.
                if (m_ParentModel.HaveTable("BOUNDS") == true)
                {
                    // Rule 1 pairs each XBOUNDS row with the BOUNDS row of the same name. Each of
                    // its column entries is compared with the same-named BOUNDS column, and only
                    // where BOUNDS holds a value.
                    bTable = m_ParentModel.BOUNDS;

                    foreach(PimsTableRow xr in Rows)
                    {
                        // An XBOUNDS row that has no counterpart in BOUNDS is skipped. Rule 1
                        // therefore only constrains variables that both tables name.
                        PimsTableRow	br = bTable.Rows[xr.Name];
                        if (br != null)
                        {
                            // SparseColumnEntries yields only the columns where this row holds an
                            // entry, so empty cells are never compared.
                            foreach(PimsTableColumn xc in xr.SparseColumnEntries)
                            {
                                PimsTableColumn bc = bTable.Columns[xc.Name];
                                if (br[bc] != EMPTYVAL)
                                {
                                    // This is exact double equality. For example, 100 in XBOUNDS
                                    // against 100.0001 in BOUNDS is a conflict, and IDS_E075 is
                                    // posted with both table names.
                                    if (xr[xc] != br[bc])
                                    {
                                        rVal = false;
                                        pm = new PimsMessage("IDS_E075", new string[] { TableName, "BOUNDS"}, xr.Name, "",
                                                                         new string[] { xr.Name, "BOUNDS" });
                                        PimsSession.Singleton.PimsMessages.Add(pm);
                                    }
                                }
                            }
                        }
                    }
                }

                // The INCLUDE and EXCLUDE columns of XBOUNDS feed the model-level TR_ExcludeAll,
                // TR_Overwrite, TR_Include and TR_Exclude settings instead of producing bounds.
                PimsTableColumn incC = Columns["INCLUDE"];
                PimsTableColumn excC = Columns["EXCLUDE"];
                if (incC != null || excC != null)
                {
                    // Rows can't be included and excluded at the same time
                    foreach(PimsTableRow row in Rows)
                    {
                        // The DEFAULT row sets the overall mode. EXCLUDE sets exclude-all, INCLUDE
                        // clears it, and both set overwrite. If DEFAULT has both entries, INCLUDE
                        // is tested second and its setting stands.
                        if (row.Name == "DEFAULT")
                        {
                            if (row[excC] != EMPTYVAL)
                            {
                                m_ParentModel.TR_ExcludeAll = true;
                                m_ParentModel.TR_Overwrite = true;
                            }
                            if (row[incC] != EMPTYVAL)
                            {
                                m_ParentModel.TR_ExcludeAll = false;
                                m_ParentModel.TR_Overwrite = true;
                            }
                        }
                        else
                        {
                            // For other rows, INCLUDE is checked first and EXCLUDE only through
                            // else-if, so a row with both entries is only included. A row without
                            // a period adds one name per model period, built from row, period and
                            // model name. A row with a period adds one name from row and model
                            // name.
                            if (row[incC] != EMPTYVAL)
                            {
                                m_ParentModel.TR_Overwrite = true;
                                if (row.Period.Value == null)
                                {
                                    foreach (PimsPeriod per in m_ParentModel.Tags.PeriodTagList)
                                    {
                                        m_ParentModel.TR_Include.Add(m_ParentModel.nameConcat(new string[] { row.Name, per.PeriodName, m_ParentModel.Name }));
                                    }
                                }
                                else
                                {
                                    m_ParentModel.TR_Include.Add(m_ParentModel.nameConcat(new string[] { row.Name, m_ParentModel.Name }));
                                }
                            }
                            else if (row[excC] != EMPTYVAL)
                            {
                                m_ParentModel.TR_Overwrite = true;
                                if (row.Period.Value == null)
                                {
                                    foreach (PimsPeriod per in m_ParentModel.Tags.PeriodTagList)
                                    {
                                        m_ParentModel.TR_Exclude.Add(m_ParentModel.nameConcat(new string[] { row.Name, per.PeriodName, m_ParentModel.Name }));
                                    }
                                }
                                else
                                {
                                    m_ParentModel.TR_Exclude.Add(m_ParentModel.nameConcat(new string[] { row.Name, m_ParentModel.Name }));
                                }
                            }
                        }
                    }
                }
            }

            // Absent market tables come back as null and are skipped in the loop below, so a model
            // with no BUY table checks only the others.
            PimsTable[]		mktTables = new PimsTable[] { m_ParentModel.BUY, m_ParentModel.UTILBUY,
                                                           m_ParentModel.SELL, m_ParentModel.UTILSEL };

            foreach(PimsTable mkttable in mktTables)
            {
                if (mkttable != null)
                {
                    string		mktPrfx;
                    
                    // BUY and UTILBUY rows are matched to BOUNDS rows prefixed PURC, and SELL and
                    // UTILSEL rows to rows prefixed SELL. For example, BUY row ABC is checked
                    // against BOUNDS row PURCABC.
                    if (mkttable.TableName == "BUY" || mkttable.TableName == "UTILBUY")
                    {
                        mktPrfx = "PURC";
                    }
                    else
                    {
                        mktPrfx = "SELL";
                    }
                    // Rule #2:
                    // If a product's limits are specified both on a BOUNDS variable and on its
                    // market table row, the market limits must be equal to the BOUNDS limits.
                    // (Same for products sold.)
                    // The combined limits must also not have a MIN greater than the MAX.
                    foreach(PimsTableRow mktrow in mkttable.Rows)
                    {
                        string		rowName = mktPrfx + mktrow.Name;

                        // Only market rows whose first field names a known material, utility or
                        // group are checked. All others are passed over without a period loop.
                        if (m_ParentModel.Tags.Materials(mktrow.Field[0]) != null ||
                            m_ParentModel.Tags.Utilities(mktrow.Field[0]) != null ||
                            m_ParentModel.Tags.Groups(mktrow.Field[0]) != null) {

                            foreach(PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                            {
                                // The context is set for each period before any row value is read
                                // in that period. After the last period it is reset to null.
                                m_ParentModel.PeriodContext = pPer;

                                // The same row name is looked up in every period; only the period
                                // context around the later value reads changes.
                                PimsTableRow	boundsRow = this.Rows[rowName];
                                // There is a conflict when any of MIN, MAX or FIX is present on
                                // both the market row and the BOUNDS row with different values. A
                                // value missing on either side never conflicts.
                                if (boundsRow != null)
                                {

                                    // Check for bound conflict: BOUNDS May not supercede market limits.
                                    if ((mktrow.MIN != EMPTYVAL && boundsRow.MIN != EMPTYVAL && mktrow.MIN != boundsRow.MIN
                                        || (mktrow.MAX != EMPTYVAL && boundsRow.MAX != EMPTYVAL && mktrow.MAX != boundsRow.MAX)
                                        || (mktrow.FIX != EMPTYVAL && boundsRow.FIX != EMPTYVAL && mktrow.FIX != boundsRow.FIX)))
                                    {
                                        rVal = false;
                                        // A period named "." selects IDS_E082, which carries no
                                        // period argument. Any other period uses IDS_E063, which
                                        // includes the period name.
                                        if (pPer.Name == ".")
                                        {
                                            pm = new PimsMessage("IDS_E082", new string[] { this.TableName, mkttable.TableName }, boundsRow.Name, "",
                                                                         new string[] { mktrow.Name });
                                        }
                                        else
                                        {
                                            pm = new PimsMessage("IDS_E063", new string[] { this.TableName, mkttable.TableName }, boundsRow.Name, "",
                                                                         new string[] { mktrow.Name, pPer.Name });
                                        }
                                            PimsSession.Singleton.PimsMessages.Add(pm);
                                    }
                                }

                                // The combined limits take the market value first and fall back to
                                // BOUNDS only where the market value is empty. For example, market
                                // MIN empty, BOUNDS MIN 10 and market MAX 8 give d1 = 10 and d2 =
                                // 8.
                                if (mktrow.MIN == EMPTYVAL && boundsRow != null)
                                    d1 = boundsRow.MIN;
                                else
                                    d1 = mktrow.MIN;
                                if (mktrow.MAX == EMPTYVAL && boundsRow != null)
                                    d2 = boundsRow.MAX;
                                else
                                    d2 = mktrow.MAX;
                                if (mktrow.FIX == EMPTYVAL && boundsRow != null)
                                    d3 = boundsRow.FIX;
                                else
                                    d3 = mktrow.FIX;

                                // A present FIX suppresses the MIN-over-MAX test. With the numbers
                                // above (10 > 8, no FIX) an error is raised.
                                if (d3 == EMPTYVAL && d1 != EMPTYVAL && d2 != EMPTYVAL 
                                    && d1 > d2) 
                                {
                                    rVal = false;
                                    // Periodic models use IDS_E080 with the period name; others
                                    // use IDS_E081. The one-table form of each message is chosen
                                    // when no BOUNDS row matched.
                                    if (MainModel.IsPeriodic == true) 
                                    {
                                        if (boundsRow == null)
                                        {
                                            pm = new PimsMessage("IDS_E080", new string[] { mkttable.TableName }, mktrow.Name, "",
                                                                         new string[] { mktrow.Name, pPer.Name });
                                        }
                                        else
                                        {
                                            pm = new PimsMessage("IDS_E080", new string[] { this.TableName, mkttable.TableName }, boundsRow.Name, "",
                                                                         new string[] { mktrow.Name, pPer.Name });
                                        }
                                    }
                                    else if (boundsRow == null)
                                    {
                                        pm = new PimsMessage("IDS_E081", new string[] { mkttable.TableName }, mktrow.Name, "",
                                                                     new string[] { mktrow.Name });
                                    }
                                    else
                                    {
                                        pm = new PimsMessage("IDS_E081", new string[] { this.TableName, mkttable.TableName }, boundsRow.Name, "",
                                                                     new string[] { mktrow.Name });
                                    }
                                    PimsSession.Singleton.PimsMessages.Add(pm);
                                }
                            }
                            // The context is cleared once per checked market row, after all of its
                            // periods, so later code does not inherit the last period.
                            m_ParentModel.PeriodContext = null;
                        }
                    }
                }
            }


            // Rule #3:  
            // If a product/period's LIMITS are specified on a BOUNDS variable, the corresponding
            // SUPPLY, DEMALLOC, or TRANSFER variable bounds must be equal to the BOUNDS limits.
            if (Model.IsGlobal == true)
            {
                // Rule 3 runs only in global models. SUPPLY, DEMALLOC and TRANSFER rows are
                // compared with BOUNDS rows in the same way as the market tables, and missing
                // tables are null and skipped.
                PimsTable[] gBlendTables = new PimsTable[] { m_ParentModel.SUPPLY, m_ParentModel.DEMALLOC, m_ParentModel.TRANSFER };

                foreach (PimsTable gBlendTable in gBlendTables)
                {
                    if (gBlendTable != null)
                    {
                        string blendPrfx;

                        // The BOUNDS row prefix depends on the table: SUPPLY uses PURC, DEMALLOC
                        // uses SEL, and TRANSFER, reached through default, uses T.
                        switch (gBlendTable.TableName)
                        {
                            case "SUPPLY":
                                blendPrfx = "PURC";
                                break;
                            case "DEMALLOC":
                                blendPrfx = "SEL";
                                break;
                            default:
                                blendPrfx = "T";
                                break;
                        }

                        foreach (PimsTableRow gBlendRow in gBlendTable.Rows)
                        {
                            string rowName = blendPrfx + gBlendRow.Name;
                            // Unlike the market check, a row with no BOUNDS match is skipped
                            // entirely, and no MIN-over-MAX test is made here.
                            PimsTableRow boundsRow = this.Rows[rowName];

                            if (boundsRow != null)
                            {
                                foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                                {
                                    m_ParentModel.PeriodContext = pPer;

                                    // xname is used only in the message text. For TRANSFER the
                                    // period name is appended. For the other tables it is inserted
                                    // before the last character, so PURCAB with period 2 gives
                                    // PURCA2B.
                                    string xname = boundsRow.Name + pPer.PeriodName;
                                    if (gBlendTable.TableName != "TRANSFER")
                                    {
                                        xname = boundsRow.Name.Substring(0, boundsRow.Name.Length - 1) +
                                                pPer.PeriodName + boundsRow.Name.Substring(boundsRow.Name.Length - 1);
                                    }
                                    // Check for bound conflict: BOUNDS May not supercede market limits.
                                    if ((gBlendRow.MIN != EMPTYVAL && boundsRow.MIN != EMPTYVAL && gBlendRow.MIN != boundsRow.MIN
                                        || (gBlendRow.MAX != EMPTYVAL && boundsRow.MAX != EMPTYVAL && gBlendRow.MAX != boundsRow.MAX)
                                        || (gBlendRow.FIX != EMPTYVAL && boundsRow.FIX != EMPTYVAL && gBlendRow.FIX != boundsRow.FIX)))
                                    {
                                        // One IDS_E492 message is posted for each period in which
                                        // any of MIN, MAX or FIX differs between the two tables.
                                        rVal = false;
                                        pm = new PimsMessage("IDS_E492", new string[] { this.TableName, gBlendTable.TableName }, boundsRow.Name, "",
                                                                        new string[] { xname, gBlendTable.TableName });
                                        PimsSession.Singleton.PimsMessages.Add(pm);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return rVal;
        }

        /// <summary>
        /// Applies additional Generate rules appropriate for BOUNDS.
        /// </summary>
        public override bool Generate()
        {
            string xlpVarName;
            // The base generate runs first. A table with no rows and no columns returns that
            // result without touching any variables.
            bool rVal = base.Generate();

            if (Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0)
            {
                return rVal;
            }

            // Generate LP specific data.
            //
            XLPVariable		xVar;
            foreach(PimsTableRow myRow in Rows)
            {
                // XBOUNDS rows each name one variable, built from the row name and model name with
                // no period. The DEFAULT row only drives include and exclude settings, so it is
                // skipped.
                if (TableName == "XBOUNDS")
                {
                    if (myRow.Name != "DEFAULT")
                    {
                        xlpVarName = m_ParentModel.nameConcat(new String [] { myRow.Name, m_ParentModel.Name });
                        // The XLP is searched first. The SCD model is consulted only when the XLP
                        // has no such variable and the model actually has an SCD model.
                        xVar = m_ParentModel.pXLP.FindVariableObject(xlpVarName);
                        // Apply XBOUNDS ranges (set bnd0 and bnd1)
                        // If XLP does not find the variable AND the model has SCD, search in SCD.
                        // Any variable updates will be applied directly to the variable in SCD.
                        if (xVar == null && m_ParentModel.SCDModel != null)
                        {
                            // Outside standalone deterministic mode, the SCD variable object is
                            // edited by the same code as an XLP variable below. In that mode the
                            // external variable record is edited instead, and the row ends with
                            // continue.
                            if (m_ParentModel.iSCDModelOption != (int) SCDModelOptionTypes.PMO_RUN_STANDALONE_DETERMINISTIC)
                                xVar = m_ParentModel.SCDModel.FindVariableObject(xlpVarName);
                            else
                            {
                                // A missing external variable, or one whose Min equals its Max, is
                                // skipped without any warning.
                                PimsExternalModelVariables xMVar = m_ParentModel.Tags.ExtModelVars(xlpVarName);
                                // Else if the variable's lower and upperbound are equal (which means that variable has been fixed), skip this row.
                                if (xMVar == null || xMVar.Min == xMVar.Max)
                                    continue;
                                else
                                {
                                    if (xMVar.Min != EMPTYVAL)
                                        xMVar.Min = myRow.MIN;
                                    if (xMVar.Max != EMPTYVAL)
                                        xMVar.Max = myRow.MAX;
                                    // FIX sets both limits, the value and the initial value. FREE
                                    // comes last, so it overrides a FIX on the same row by
                                    // widening the limits to -1e+20 and 1e+20.
                                    if (myRow.FIX != EMPTYVAL)
                                    {
                                        xMVar.Min = myRow.FIX;
                                        xMVar.Max = myRow.FIX;
                                        xMVar.Value = myRow.FIX;
                                        xMVar.Initial = myRow.FIX;
                                    }
                                    if (myRow["FREE"] != EMPTYVAL)
                                    {
                                        xMVar.Min = -1e+20;
                                        xMVar.Max = 1e+20;
                                    }
                                    continue;
                                }
                            }
                        }
                        // Having no variable in either the XLP or SCD only produces the IDS_W008_1
                        // warning; it never changes rVal.
                        if (xVar == null)
                        {
                            // LP Variable Missing, generate a warning.
                            PimsMessage pm = new PimsMessage("IDS_W008_1", new string[] { TableName }, myRow.Name, "",
                                                             new string[] { xlpVarName });
                            PimsSession.Singleton.PimsMessages.Add(pm);
                        }
                        // If LowerBnd and UpperBnd of variable are the same, means that the variable was locked, and shouldn't allow user to overwrite variable.
                        else if (xVar.LowerBnd != xVar.UpperBnd)
                        {
                            // Only variables whose bounds differ are edited; equal bounds leave
                            // the variable as it is. Write order matters: FIX overrides MIN and
                            // MAX, and FREE overrides all three.
                            if (myRow.MIN != EMPTYVAL)
                            {
                                xVar.LowerBnd = myRow.MIN;
                            }
                            if (myRow.MAX != EMPTYVAL)
                            {
                                xVar.UpperBnd = myRow.MAX;
                            }
                            if (myRow.FIX != EMPTYVAL)
                            {
                                xVar.LowerBnd = myRow.FIX;
                                xVar.UpperBnd = myRow.FIX;
                                xVar.Value = myRow.FIX;
                            }
                            if (myRow["FREE"] != EMPTYVAL)
                            {
                                xVar.LowerBnd = -1e+20;
                                xVar.UpperBnd = 1e+20;
                            }

                            // Set variable Value to within range if needed.
                            if (xVar.Value < xVar.LowerBnd)
                            {
                                // The value is clamped into the new range. For example, a value of
                                // 5 with new bounds of 10 and 20 becomes 10. A FIX has already set
                                // the value itself.
                                xVar.Value = xVar.LowerBnd;
                            }
                            else if (xVar.Value > xVar.UpperBnd)
                            {
                                xVar.Value = xVar.UpperBnd;
                            }
                        }
                    }
                }
                else
                {
                    // BOUNDS rows give one variable per model period. Non-global names are built
                    // from row, period and model name. Global names are built from Field[0],
                    // period and Field[1], the plant split off by ParseRowTag.
                    foreach(PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                    {
                        m_ParentModel.PeriodContext = pPer;
                        if (m_ParentModel.IsGlobal == false)
                        {
                            xlpVarName = m_ParentModel.nameConcat(new String [] { myRow.Name, pPer.PeriodName,
                                                                                  m_ParentModel.Name });
                        }
                        else
                        {
                            xlpVarName = m_ParentModel.nameConcat(new String [] { myRow.Field[0], pPer.PeriodName,
                                                                                  myRow.Field[1] });
                        }
                        // The shared PeriodContext stays set to the current period through the
                        // bound writes below. It is not reset at the end of this loop.
                        xVar = m_ParentModel.pXLP.FindVariableObject(xlpVarName);
                        // Apply BOUNDS ranges (set bnd0 and bnd1)
                        if (xVar == null && m_ParentModel.SCDModel != null)
                        {
                            if (m_ParentModel.iSCDModelOption != (int)SCDModelOptionTypes.PMO_RUN_STANDALONE_DETERMINISTIC)
                                xVar = m_ParentModel.SCDModel.FindVariableObject(xlpVarName);
                            else
                            {
                                // Same SCD handling as the XBOUNDS branch, but continue here moves
                                // on to the next period rather than the next row.
                                PimsExternalModelVariables xMVar = m_ParentModel.Tags.ExtModelVars(xlpVarName);
                                // Else if the variable's lower and upperbound are equal (which means that variable has been fixed), skip this row.
                                if (xMVar == null || xMVar.Min == xMVar.Max)
                                    continue;
                                else
                                {
                                    if (xMVar.Min != EMPTYVAL)
                                        xMVar.Min = myRow.MIN;
                                    if (xMVar.Max != EMPTYVAL)
                                        xMVar.Max = myRow.MAX;
                                    if (myRow.FIX != EMPTYVAL)
                                    {
                                        xMVar.Min = myRow.FIX;
                                        xMVar.Max = myRow.FIX;
                                        xMVar.Value = myRow.FIX;
                                        xMVar.Initial = myRow.FIX;
                                    }
                                    if (myRow["FREE"] != EMPTYVAL)
                                    {
                                        xMVar.Min = -1e+20;
                                        xMVar.Max = 1e+20;
                                    }
                                    continue;
                                }
                            }
                        }

                        // When the per-period name is missing, a name without the period is tried,
                        // built from row and model or from Field[0] and Field[1]. IDS_W008 is
                        // posted only if both fail. When that name is found, it gets the same
                        // bounds again for each period.
                        if (xVar == null)
                        {
                            // Check to see if this variable name is valid in this model before generating a warning.

                            if (m_ParentModel.IsGlobal == false)
                            {
                                xlpVarName = m_ParentModel.nameConcat(new String[] { myRow.Name, m_ParentModel.Name });
                            }
                            else
                            {
                                xlpVarName = m_ParentModel.nameConcat(new String[] { myRow.Field[0], myRow.Field[1] });
                            }
                            xVar = m_ParentModel.pXLP.FindVariableObject(xlpVarName);
                            if (xVar == null)
                            {
                                // LP Variable Missing, generate a warning.
                                PimsMessage pm = new PimsMessage("IDS_W008", new string[] { TableName }, myRow.Name, "",
                                                                 new string[] { xlpVarName });
                                PimsSession.Singleton.PimsMessages.Add(pm);
                            }
                        }

                        // Unlike the XBOUNDS branch, there is no test that LowerBnd differs from
                        // UpperBnd, so variables with equal bounds are overwritten too.
                        if (xVar != null)
                        {
                            if (myRow.MIN != EMPTYVAL)
                            {
                                xVar.LowerBnd = myRow.MIN;
                            }
                            if (myRow.MAX != EMPTYVAL)
                            {
                                xVar.UpperBnd = myRow.MAX;
                            }
                            if (myRow.FIX != EMPTYVAL)
                            {
                                xVar.LowerBnd = myRow.FIX;
                                xVar.UpperBnd = myRow.FIX;
                                xVar.Value = myRow.FIX;
                            }
                            if (myRow["FREE"] != EMPTYVAL)
                            {
                                xVar.LowerBnd = -1e+20;
                                xVar.UpperBnd = 1e+20;
                            }

                            // Set variable Value to within range if needed.
                            if (xVar.Value < xVar.LowerBnd)
                            {
                                // The clamp is the same as in the XBOUNDS branch: a value outside
                                // the updated limits is moved to the nearer limit.
                                xVar.Value = xVar.LowerBnd;
                            }
                            else if (xVar.Value > xVar.UpperBnd)
                            {
                                xVar.Value = xVar.UpperBnd;
                            }
                        }
                    }
                }
            }

            return rVal;
        }

        /// <summary>
        /// Applies additional modify rules appropriate for BOUNDS.
        /// </summary>
        public override bool Modify(PimsCase pimsCase, PimsCase currentCase, List<string> errMsg, List<string> warMsg)
        {
            // A failed base modify stops at once. An XBOUNDS table also returns false without
            // doing anything, while ReApplyBounds accepts only XBOUNDS.
            bool rVal = base.Modify(pimsCase, currentCase, errMsg, warMsg);

            if (rVal == false)
            {
                return false;
            }

            if (TableName == "XBOUNDS")
			{
                return false;
			}

            // First find all the MIN/MAX entries in the BOUNDS table.
            bool results;
            string pName, lpVarName;
            foreach(PimsTableRow row in Rows)
            {
                results = false;

                // Each case row must also exist in orgTable. A row name it lacks posts
                // CannotModifyRowInTable and makes the result false.
                PimsTableRow org = orgTable.Rows[row.Name];

                if (org == null)
                {
                    pName = String.Format(PimsTableStrings.CannotModifyRowInTable, row.Name, TableName);
                    errMsg.Add(pName);
                    rVal = false;
                }
                else
                {
                    foreach(PimsTableColumn col in row.SparseColumnEntries)
                    {
                        // results becomes true when the variable lookup fails on the last period.
                        // That stops this row's remaining columns from being processed.
                        if (results == true)
                            break;
                        if (IsModifiable(col.Field[0]) == true)
                        {
                            // The period comes from the column's tag suffix and the plant from the
                            // row's tag. An empty plant defaults to the model name, which only
                            // global variable names use.
                            string periodStr = "";
                            string plantStr = "";
                            if (col.Period.Value != null)
                                periodStr = col.Period.Value;
                            if (row.Plant.Value != null)
                                plantStr = row.Plant.Value;
                            if (plantStr == "")
                                plantStr = m_ParentModel.Name;
                            string tmpPrd = periodStr;
                            int k = 0;
                            // k counts the periods already passed, so k + 1 equals the period
                            // count exactly on the last one.
                            foreach (PimsPeriod per in m_ParentModel.Tags.PeriodTagList)
                            {
                                // A column with a period skips every other period. It handles only
                                // its own period and then breaks out below.
                                if (periodStr != "" && periodStr != per.PeriodName)
                                {
                                    k++;
                                    continue;
                                }
                                else
                                {
                                    // A column without a period applies to every period except
                                    // those for which this case or the base table has its own
                                    // period-specific column, built by nameConcat from column and
                                    // period name, holding a value other than 1e+30. Such periods
                                    // are left to that specific column.
                                    if (periodStr == "")
                                    {
                                        // Skip this period if this period was not specified in either the base or the current cases
                                        if (per.PeriodName != "" && this.Columns[m_ParentModel.nameConcat(new String[] { col.Name, per.PeriodName })] != null &&
                                            row[m_ParentModel.nameConcat(new String[] { col.Name, per.PeriodName })] != 1e+30)
                                        {
                                            k++;
                                            continue;
                                        }
                                        if (per.PeriodName != "" && orgTable.Columns[m_ParentModel.nameConcat(new String[] { col.Name, per.PeriodName })] != null &&
                                             org[m_ParentModel.nameConcat(new String[] { col.Name, per.PeriodName })] != 1e+30)
                                        {
                                            k++;
                                            continue;
                                        }
                                        tmpPrd = per.PeriodName;
                                    }
                                    // Variable names follow Generate: row, period and model when
                                    // not global, or Field[0], period and plant when global. They
                                    // are looked up in the case's own model XLP.
                                    if (m_ParentModel.IsGlobal == false)
                                    {
                                        lpVarName = m_ParentModel.nameConcat(new String[] { row.Name, tmpPrd,
                                                                                    m_ParentModel.Name });
                                    }
                                    else
                                    {
                                        lpVarName = m_ParentModel.nameConcat(new String[] { row.Field[0], tmpPrd,
                                                                                            plantStr });
                                    }
						
                                    XLPVariable		lpVar = pimsCase.PimsModel.pXLP.FindVariableObject(lpVarName);
                                    // A missing variable adds ErrorApplyingCaseUpdateVariable and
                                    // stops the period loop either way. Only on the last period
                                    // does it also set results, which ends this row's columns.
                                    if (lpVar == null)
                                    {
                                        pName = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateVariable,
                                                              TableName, lpVarName);
                                        errMsg.Add(pName);
                                        rVal = false;
                                        if (k + 1 == m_ParentModel.Tags.PeriodTagList.Count)
                                        {
                                            results = true;
                                            break;
                                        }
                                        else
                                            break;
                                    }
                                    // The column kind comes from Field[0]. A value of -1e+30 is
                                    // handled on its own: a column without a period resets MIN to
                                    // 0.0 and MAX to 1e+20. A column with a period takes the row's
                                    // own value, or the base table's value when that is 1e+30.
                                    switch (col.Field[0])
                                    {
                                        case "MIN":
                                            if (row[col] != -1e+30)
                                                pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MIN, row[col]);
                                            else if (periodStr == "")
                                                pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MIN, 0.0);
                                            else
                                            {
                                                if (row.MIN == 1e+30)
                                                    pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MIN, org[col.Field[0]]);
                                                else
                                                    pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MIN, row.MIN);
                                            }
                                                
                                            break;
                                        case "MAX":
                                            if (row[col] != -1e+30)
                                                pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MAX, row[col]);
                                            else if (periodStr == "")
                                                pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MAX, 1e+20);
                                            else
                                            {
                                                if (row.MAX == 1e+30)
                                                    pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MAX, org[col.Field[0]]);
                                                else
                                                    pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MAX, row.MAX);
                                            }
                                            break;
                                        // FIX is sent as a FIXED edit. Its reset instead sends
                                        // separate MIN 0.0 and MAX 1e+20 edits, which leaves the
                                        // variable unfixed.
                                        case "FIX":
                                            if (row[col] != -1e+30)
                                                pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.FIXED, row[col]);
                                            else if (periodStr == "")
                                            {
                                                pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MIN, 0.0);
                                                pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MAX, 1e+20);
                                            }
                                            else
                                            {
                                                if (row.FIX == 1e+30)
                                                    pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.FIXED, org[col.Field[0]]);
                                                else
                                                    pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.FIXED, row.FIX);
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                    // A column with a period handles exactly one period and leaves
                                    // the loop here. A column without a period advances k and
                                    // continues.
                                    if (periodStr != "")
                                        break;
                                    k++;
                                }
                            }
                            // Modifiable columns always skip the unchanged-value check below.
                            continue;
                        }
                        // Other columns may not be changed by a case.
                        bool preReqSet = false;
                        // A non-modifiable column is allowed if its value is 1e+30 or equals the
                        // base table's value. Otherwise the chain of cases this case modifies is
                        // walked, and if any of them holds the same value for this row and column,
                        // the change is treated as inherited and allowed.
                        if (row[col] != 1e+30)
                        {
                            PimsTableColumn org1 = orgTable.Columns[col.Name];
                            if (org1 == null || row[col] != org[org1])
                            {
                                preReqSet = true;
                                // Remove the dependency if it is the same as the BOUNDS table of the next modification case.
                                PimsCase tmpCase = pimsCase;
                                // The walk follows each case's Modifies number and stops when that
                                // number is zero or less, or at the first case whose matching
                                // table has an equal value.
                                while (tmpCase.Modifies > 0)
                                {
                                    tmpCase = tmpCase.PimsModel.Cases.GetCaseByNumber(tmpCase.Modifies);
                                    if(tmpCase != null)
                                    {
                                        if (tmpCase.Tables[this.TableName] != null)
                                        {
                                            PimsTable mTable = tmpCase.Tables[TableName].Table;
                                            if (mTable != null)
                                            {
                                                PimsTableRow mRow = mTable.Rows[row.Name];
                                                PimsTableColumn mCol = mTable.Columns[col.Name];
                                                if (mRow != null && mCol != null && row[col] == mRow[mCol])
                                                {
                                                    preReqSet = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Any remaining difference posts CannotModifyColumnInTable for that column
                        // and makes the result false, but checking continues with the next column.
                        if (preReqSet == true)
                        {
                            pName = String.Format(PimsTableStrings.CannotModifyColumnInTable,
                                                  col.Name, this.TableName);
                            errMsg.Add(pName);
                            rVal = false;
                        }
                    }
                }
            }
            return rVal;
        }

        /// <summary>
        /// Reads the changes in the tables and updates the variables accordingly
        /// </summary>
        public override bool ReApplyBounds(PimsCase pimsCase)
        {
            // Only XBOUNDS is handled; every other table returns false. Each row names one
            // variable from row and model name, with the same SCD fallback as Generate.
            if (TableName != "XBOUNDS")
                return false;
            
            // First find all the MIN/MAX entries in the BOUNDS table.
            String lpVarName;
            foreach (PimsTableRow row in Rows)
            {
                lpVarName = m_ParentModel.nameConcat(new String[] { row.Name, m_ParentModel.Name });

                XLPVariable lpVar = m_ParentModel.pXLP.FindVariableObject(lpVarName);
                if (lpVar == null && m_ParentModel.SCDModel != null)
                {
                    if (m_ParentModel.iSCDModelOption != (int)SCDModelOptionTypes.PMO_RUN_STANDALONE_DETERMINISTIC)
                        lpVar = m_ParentModel.SCDModel.FindVariableObject(lpVarName);
                    else
                    {
                        PimsExternalModelVariables lpSCDVar = m_ParentModel.Tags.ExtModelVars(lpVarName);
                        // Else if the variable's lower and upperbound are equal (which means that variable has been fixed), skip this row.
                        if (lpSCDVar == null || lpSCDVar.Min == lpSCDVar.Max)
                            continue;
                        else
                        {
                            if (lpSCDVar.Min != EMPTYVAL)
                                lpSCDVar.Min = row.MIN;
                            if (lpSCDVar.Max != EMPTYVAL)
                                lpSCDVar.Max = row.MAX;
                            if (row.FIX != EMPTYVAL)
                            {
                                lpSCDVar.Min = row.FIX;
                                lpSCDVar.Max = row.FIX;
                                lpSCDVar.Value = row.FIX;
                                lpSCDVar.Initial = row.FIX;
                            }
                            if (row["FREE"] != EMPTYVAL)
                            {
                                lpSCDVar.Min = -1e+20;
                                lpSCDVar.Max = 1e+20;
                            }
                            continue;
                        }
                    }
                }
                // Edits are queued through the case manager rather than written to the variable.
                // Variables with equal bounds are skipped. FREE edits are queued after MIN, MAX
                // and FIX, so they come last.
                if (lpVar != null && lpVar.LowerBnd != lpVar.UpperBnd)
                {
                    if (row.MIN != EMPTYVAL)
                        pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MIN, row.MIN);

                    if (row.MAX != EMPTYVAL)
                        pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MAX, row.MAX);
       
                    if (row.FIX != EMPTYVAL)
                        pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.FIXED, row.FIX);
                   
                    if (row["FREE"] != EMPTYVAL)
                    {
                        pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MIN, -1e+20);
                        pimsCase.CaseMgr.AddVarBoundEdit(lpVar, (short)XMAX1SensitivityTypes.MAX, 1e+20);
                    }
                }
            }
            // Returns true even when some rows had no matching variable; no message is posted for
            // those.
            return true;
        }

        /// <summary>
        /// Return true if table should be included in validation report
        /// </summary>
        public override bool IsToValidationReport
        {
            // Every BOUNDS and XBOUNDS table is included in the validation report, whatever its
            // contents.
            get { return true; }
        }
    }
}
