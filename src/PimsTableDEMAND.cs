/*
 * Interprets the DEMAND matrix table, where each row pairs a material tag with a user tag and each
 * column is a system key that may be followed by a period name, and turns it into sales and
 * market-allocation entries in the LP matrix. LoadSystemKeys has to run before column parsing,
 * because ParseColumnTag matches names only against the systemColumnKeys it fills. The parsed
 * Material, User, SystemKey and Period values then drive the later steps. AddGlobalTags registers
 * row materials as sold and builds per-market sell records, whose ISell basis Validate then sets
 * while it cross-checks rows against DEMALLOC, MARKTGRP and plant models. Generate builds bounded
 * variables, equality rows and objective terms per row and period, and Modify turns a case's
 * changed cells into bound and coefficient edits and penalty records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// <para>
    /// PimsTableDEMAND object for handling the DEMAND matrix table that represents network "markets".
    /// </para>
    /// <para>
    /// Subclass object to PimsTableStandard where routines for proper handling of the DEMAND matrix table have been overridden.
    /// </para>
    /// </summary>
    public class PimsTableDEMAND : PimsTableStandard
    {
        /// <summary>
        /// PimsTableDEMAND constructor
        /// </summary>
        /// <param name="Model">Parent model object for table.</param>
        /// <param name="Data">Data array to be used to create the table.</param>
        public PimsTableDEMAND(PimsModel Model, System.Array Data)
            : base(Model, "DEMAND", Data)
        { }

        /// <summary>
        /// PimsTableDEMAND constructor
        /// </summary>        
        protected PimsTableDEMAND()
            : base()
        { }

        /// <summary>
        /// <para>
        /// Method to replicate a table object.
        /// </para>
        /// <para>
        /// Creates a new PimsTable object and then calls the base.Replicate(replicaName) method to copy table details.
        /// </para>
        /// </summary>
        /// <param name="replicaName">Name to assign to replica.</param>
        /// <returns>The new PimsTable object.</returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // Uses the protected parameterless constructor, which does not build table data, so
            // the base ReplicateTable call runs with m_Clone already holding an object of this
            // DEMAND type rather than a plain standard table.
            m_Clone = new PimsTableDEMAND();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// <para>
        /// Method to load system matrix tags required for interpretation of this table.
        /// </para>
        /// <para>
        /// Checks and loads the SYS column keys of this table.
        /// Adds the first four of these SYS keys to modifySet.
        /// </para>
        /// </summary>
        public override void LoadSystemKeys()
        {
            // The integers are indices into Model.Keys. Each key string found at one of these
            // indices becomes a recognized system column, and its index is kept as the value
            // paired with that string.
            ArrayList keyList = new ArrayList();

            // SYS column keys
            keyList.Add(23);
            keyList.Add(22);
            keyList.Add(11);
            keyList.Add(29);
            keyList.Add(17);
            keyList.Add(43);
            keyList.Add(46);
            keyList.Add(44);

            // Load into system tags hashtable
            foreach (int key in keyList)
            {
                // systemColumnKeys maps each key string back to its integer index, and
                // ParseColumnTag later copies that index into ColumnTypeCode. Used as a hashtable,
                // Add throws if the same key string is already present, for example when two
                // indices resolve to equal text.
                systemColumnKeys.Add(Model.Keys[key], key);
            }

            // These four key strings form the modifiable set. The other four key strings listed
            // above are still recognized as system columns by ParseColumnTag, but they are not
            // added to this set.
            modifySet.Add(m_ParentModel.Keys[23]);
            modifySet.Add(m_ParentModel.Keys[22]);
            modifySet.Add(m_ParentModel.Keys[11]);
            modifySet.Add(m_ParentModel.Keys[29]);
        }

        /// <summary>
        /// <para>
        /// Method to parse and separate out fields and tags on the Standard matrix table row names.
        /// </para>
        /// <para>
        /// ExtendedTags = true - no need to parse, row names are already parsed into substrings.
        /// </para>
        /// <para>
        /// ExtendedTags = false - Row include a Materials tag and a User tag concatenated together. There is no real separator.
        /// The Materials tag is the first three characters of the Row name, and the User tag is the remaining characters in
        /// the Row name.
        /// </para>
        /// </summary>
        /// <param name="pRow">The PimsTableModel object for the row to be processed.</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // The base parsing runs before the DEMAND split. The extended branch below only reads
            // Field and never adds to it, so Field must already hold at least one entry by the
            // time it runs.
            base.ParseRowTag(pRow);

            if (Model.Settings.ExtendedTags)
            {
                // Row contains parsed tags for Materials and Users
                if (pRow.Field.Count > 1)
                {
                    // With two or more fields, the first is the material tag and the second is the
                    // user tag, and any further fields are ignored. With a single field only User
                    // is set and Material.Value is not assigned here, which sends the row down the
                    // material-less branches in Validate, Generate and Modify.
                    pRow.Material.Value = pRow.Field[0];
                    pRow.User.Value = pRow.Field[1];
                }
                else
                    pRow.User.Value = pRow.Field[0];
            }
            else
            {
                if (pRow.Name.Length > 3) // All DEMAND rows must have a valid market tag
                {
                    // The split is fixed-width with no separator check. For example, a row named
                    // ABCXYZ gives Field [ABC, XYZ], material ABC and user XYZ.
                    pRow.Field.Add(pRow.Name.Substring(0, 3));
                    pRow.Field.Add(pRow.Name.Substring(3));

                    pRow.Material.Value = pRow.Field[0];
                    pRow.User.Value = pRow.Field[1];
                }
                else
                {
                    // A name of three characters or fewer is kept whole as the user tag. For
                    // example, ABC becomes a user-only row with no material and a single field.
                    pRow.Field.Add(pRow.Name);
                    pRow.User.Value = pRow.Field[0];
                }
            }
        }

        /// <summary>
        /// <para>
        /// Method to parse and separate out fields and tags on the Standard matrix table column names.
        /// </para>
        /// <para>
        /// ExtendedTags = true - The common tag token is "(.)" and for the DEMAND table must come before the PeriodName
        /// tag. System tag will be in Field[0] and Period tag will be in Field[1], if the period tag exists.
        /// </para>
        /// <para>
        /// ExtendedTags = false - Column will be scanned to find any system tags, and will pull the full system tag out into
        /// the Field[0] location and the period tag from the remaining portion of the Column name.
        /// </para>
        /// </summary>
        /// <param name="pCol">The PimsTableModel object for the column to be processed.</param>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);
            if (Model.Settings.ExtendedTags)
            {
                // Only an exact match is accepted here: in extended mode the system key must
                // already stand alone in Field[0]. Columns that do not match get no SystemKey and
                // no ColumnTypeCode from this method.
                if (systemColumnKeys.ContainsKey(pCol.Field[0]))
                {
                    pCol.SystemKey.Value = pCol.Field[0];
                    // ColumnTypeCode becomes the Model.Keys index stored for that key in
                    // LoadSystemKeys. For example, a column whose Field[0] equals the text of
                    // Model.Keys[22] gets code 22.
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                    if (pCol.Field.Count > 1)
                        pCol.Period.Value = pCol.Field[1];
                }
            }
            else
            {
                // Scan system column keys and see if they are matched to the start of column tag
                if (systemColumnKeys.ContainsKey(pCol.Name))
                {
                    // On an exact name match the whole name becomes Field[0] and SystemKey, and no
                    // Period is set. Modify applies such period-less columns across the periods,
                    // except those overridden by a period-specific column.
                    pCol.Field.Add(pCol.Name);
                    pCol.SystemKey.Value = pCol.Name;
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                }
                else
                {
                    // Prefix scan: the first key, in the collection's enumeration order, whose
                    // text starts the column name is taken, and the loop stops there. StartsWith
                    // is called with ignoreCase false, so the match is case-sensitive under the
                    // model's englishCulture.
                    string caseChangedName = pCol.Name;
                    foreach (string key in systemColumnKeys.Keys)
                    {
                        if (caseChangedName.StartsWith(key, false, m_ParentModel.englishCulture))
                        {
                            pCol.Field.Add(key);
                            pCol.SystemKey.Value = key;
                            pCol.ColumnTypeCode = (int)systemColumnKeys[key];
                            // The rest of the name after the key becomes the period. For example,
                            // with a loaded key whose text is ABC, a column named ABCP2 gets
                            // SystemKey ABC and Period P2.
                            pCol.Period.Value = pCol.Name.Substring(key.Length);
                            // Field[1] takes the period; writing past the end of Field grows it.
                            pCol.Field[1] = pCol.Period.Value;
                            break;
                        }
                    }
                }
                // A column that matched no key, by exact name or by prefix, still has
                // ColumnTypeCode -1 here, and its whole name is stored as its only field.
                if (pCol.ColumnTypeCode == -1)
                    pCol.Field.Add(pCol.Name);
            }
        }

        /// <summary>
        /// <para>
        /// Base method for parsing and separating out tags on all Standard matrix table row and column names.
        /// </para>
        /// <para>
        /// This method calls the ParseRowTag(PimsTableRow pRow) and ParseColumnTag(PimsTableColumn pCol) methods.
        /// It also calls the ProcessPeriodicity() method.
        /// </para>
        /// </summary>
        public override void ParseRowColTags()
        {
            // ProcessPeriodicity is called only after the base row and column parsing has run.
            // Calling base.ProcessPeriodicity directly uses the inherited implementation.
            base.ParseRowColTags();
            base.ProcessPeriodicity();
        }

        /// <summary>
        /// <para>
        /// Method to add any new table-specific materials and markets tags to the master list of tags.
        /// </para>
        /// <para>
        /// For the DEMAND table a check is made to see if any new Materials tags or List markets tags exist and they are
        /// added to the master list in Model.Tags. If markets exist, they are added to the market objects master tag list
        /// within the material object that owns them.
        /// </para>
        /// </summary>        
        protected override void AddGlobalTags()
        {            
            // Each material tag enumerated from a row is registered, so a row with no material
            // contributes nothing to Model.Tags here.
            foreach (PimsTableRow pRow in Rows)
            {
                foreach (string mat in pRow.Material)
                {
                    // AddMaterial is given this table and the FIXBALG setting. A null result skips
                    // both the Sold typing and the market setup for that material.
                    PimsMaterial pMat = Model.Tags.AddMaterial(mat, this, MainModel.Settings.FIXBALG);
                    if (pMat != null)
                    {
                        // Every material that is registered successfully is typed Sold, whether or
                        // not the row also names a market.
                        pMat.TagType = MaterialType.Sold;
                        // Only rows with at least two fields, a material and a user tag, get a
                        // market entry. User-only rows never reach this point with a material.
                        if (pRow.Field.Count > 1)
                        {
                            // MarketTags and ISellByMarket are created together on first use. The
                            // code below therefore treats ISellByMarket as present whenever
                            // MarketTags is.
                            if (pMat.MarketTags == null)
                            {
                                pMat.MarketTags = new ArrayList();
                                pMat.ISellByMarket = new Dictionary<string, PimsSellByMarket>();
                            }
                            // MarketTags is appended for every qualifying row, so a repeated
                            // material/user pair appears more than once in the list, while
                            // ISellByMarket keeps a single record per market.
                            pMat.MarketTags.Add(pRow.User.Value);
                            PimsSellByMarket sbm = new PimsSellByMarket(pRow.User.Value);
                            // ISell starts at -99 as an unset marker. Validate replaces any
                            // negative value with 0 or 1 the first time it meets the pair.
                            sbm.ISell = -99;
                            // dGroup copies the row's GROUP cell, the same cell that Generate and
                            // Modify compare against the Tank key.
                            sbm.dGroup = pRow["GROUP"];
                            if (Model.IsPeriodic)
                            {
                                // There is one price slot per period, filled in PeriodTagList
                                // order so that slot i matches the i-th period.
                                sbm.dVprice = new Double[Model.Tags.PeriodTagList.Count];
                                int iPeriodCount = 0;
                                foreach (PimsPeriod pPer in Model.Tags.PeriodTagList)
                                {
                                    // Looks for a period-specific VPRICE column built with
                                    // nameConcat. If that column is absent or its cell is 1e+30,
                                    // the row's plain VPRICE value is used instead. For example,
                                    // with two periods where only the second has its own value 5
                                    // and VPRICE is 3, dVprice becomes {3, 5}.
                                    PimsTableColumn pCol = Columns[Model.nameConcat("VPRICE", pPer.PeriodName)];
                                    if (pCol != null && pRow[pCol] != 1e+30)
                                        sbm.dVprice[iPeriodCount] = pRow[pCol];
                                    else
                                        sbm.dVprice[iPeriodCount] = pRow["VPRICE"];
                                    iPeriodCount++;
                                }
                            }
                            else
                            {
                                // A non-periodic model keeps a single slot holding the row's
                                // VPRICE cell.
                                sbm.dVprice = new Double[1];
                                sbm.dVprice[0] = pRow["VPRICE"];
                            }
                            // The first row for a material/market pair is kept. Records built for
                            // later rows with the same pair are dropped, though their MarketTags
                            // entries remain.
                            if (pMat.ISellByMarket.Count == 0 || !pMat.ISellByMarket.ContainsKey(pRow.User.Value))
                                pMat.ISellByMarket.Add(pRow.User.Value, sbm);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// <para>
        /// Method to validate the data in the table and throw messages for any error occurances.
        /// </para>
        /// <para>
        /// Checks if FIX Demand > MAXDEMD, or FIX Demand < MINDEMD, throws warning and sets MINDEMD and MAXDEMD to FIX Demand.
        /// Checks if MINDEMD > MAXDEMD, throws error and returns false.
        /// Check if any Demands are being modelled that don't have corresponding entries in DEMALLOC, throws error.
        /// Check if total quantities in DEMALLOC exceed total MINDEMD/MAXDEMD of the LIQUID products they are selling, throws error.
        /// Check if total quantities in DEMALLOC do not match the total of MINDEMD/MAXDEMD, throws warning.
        /// NOTE: This method will only validate MAXDEMD/MINDEMD. PMIN/PMAX will not be validated.
        /// </para>
        /// </summary>
        /// <returns>true - data validation is successful;
        /// false - data validation failed.</returns>
        public override bool Validate()
        {
            // Starts from the base result. Only three checks below clear it: an unknown market, a
            // material-less row missing from MARKTGRP, and MIN above MAX. The other checks post
            // messages but leave the result unchanged.
            bool bFound = base.Validate();
            // This flag lets the VPRICE notice (IDS_W139) post at most once per Validate call, for
            // the first row and period that qualifies.
            bool bCheckCustTag = true;
            PimsMessage pMessage;

            // MARKTGRP may be absent, and each use below checks for null before scanning its rows.
            PimsTable pMarkTable = Model.MARKTGRP;
            
            // Cycle through DEMAND rows
            foreach (PimsTableRow pRow in Rows)
            {
                // Reset at the start of each row so that the material and market checks run with
                // no period context.
                Model.PeriodContext = null;

                // Rows with a material are checked against markets, DEMALLOC and plants. Rows
                // without one must name a MARKTGRP row.
                if (pRow.Material.Value != null)
                {
                    PimsMarket pMarket = null;
                    if (pRow.User.Value != null)
                        pMarket = Model.Tags.Markets(pRow.User.Value);
                    if (pMarket == null)
                    {
                        bFound = false;
                        pMessage = new PimsMessage("IDS_E120", new string[] { TableName }, pRow.Name, "", new string[] { pRow.User.Value });
                        PimsSession.Singleton.PimsMessages.Add(pMessage);
                    }
                    else
                    {
                        // Check if DEMAND associated with DEMALLOC
                        bool bMatch = true;
                        // bMinDemd becomes false when the DEMAND row has a positive MIN. It
                        // returns to true only if some plant of a matching DEMALLOC row carries
                        // the material. If it stays false, bMatch is forced true below and
                        // IDS_E060 is posted even though DEMALLOC rows exist.
                        bool bMinDemd = true;
                        if (pRow.MIN != PimsTable.EMPTYVAL && pRow.MIN > 0)
                            bMinDemd = false;
                        // Scans every DEMALLOC row for the same material and user tags. Each match
                        // clears bMatch, so the error below needs either no match at all or a
                        // failed MIN check.
                        foreach (PimsTableRow pRowCell in Model.DEMALLOC.Rows)
                        {
                            if (pRowCell.Material.Value == pRow.Material.Value && pRowCell.User.Value == pRow.User.Value)
                            {
                                bMatch = false;
                                // Check if plant materials exist
                                if ((pRowCell.MIN != PimsTable.EMPTYVAL && pRowCell.MIN > 0) || (pRow.MIN != PimsTable.EMPTYVAL && pRow.MIN > 0))
                                {
                                    foreach (string sPlant in pRowCell.Plant)
                                    {
                                        // Check if sold in model first
                                        PimsMaterial pMaterialLocal = null;
                                        PimsDepot pDepot = null;

                                        // Each plant name is resolved first as a model, where the
                                        // material is looked up by its local tag. Only when no
                                        // model has that name is it resolved as a depot, where the
                                        // global material tag is used.
                                        PimsModel pModel = Model.Tags.Models(sPlant);

                                        if (pModel == null)
                                            pDepot = Model.Tags.Depots(sPlant);
                                        else
                                            pMaterialLocal = pModel.Tags.Materials(Model.GetLocalTag((string)pRow.Material, pModel));

                                        // Check if sold in depot
                                        if (pMaterialLocal == null && pDepot != null)
                                            pMaterialLocal = pDepot.Tags.Materials((string)pRow.Material);

                                        if (pMaterialLocal == null)
                                        {
                                            // IDS_E055 is posted only when the DEMALLOC row itself
                                            // has a positive MIN. A positive MIN on the DEMAND row
                                            // alone does not post it.
                                            if (pRowCell.MIN != PimsTable.EMPTYVAL && pRowCell.MIN > 0)
                                            {
                                                pMessage = new PimsMessage("IDS_E055", new string[] { "DEMALLOC" }, pRowCell.Name, "", new string[] { (string)pRow.Material, sPlant });
                                                PimsSession.Singleton.PimsMessages.Add(pMessage);
                                            }
                                        }
                                        else
                                            bMinDemd = true;
                                    }
                                }

                                // Check if liquid sold
                                foreach (string sPlant in pRowCell.Plant)
                                {
                                    // This check runs for every matching DEMALLOC row regardless
                                    // of MIN. Only plants that resolve to models are checked;
                                    // depots are not.
                                    PimsModel pModel = Model.Tags.Models(sPlant);
                                    if (pModel != null)
                                    {
                                        PimsTable pSell = pModel.SELL;
                                        // A warning is posted when the plant model has a SELL
                                        // table that contains neither the global nor the local
                                        // material tag as a row. Models without a SELL table are
                                        // skipped.
                                        if (pSell != null && pSell.Rows[pRow.Material.Value] == null && pSell.Rows[Model.GetLocalTag(pRow.Material.Value, pModel)] == null)
                                        {
                                            pMessage = new PimsMessage("IDS_W165_1", new string[] { TableName }, pRow.Name, "", new string[] { pRow.Material.Value, sPlant, pRow.User.Value });
                                            PimsSession.Singleton.PimsMessages.Add(pMessage);
                                        }
                                    }
                                }
                            }
                        }
                        // For example, with a DEMAND MIN of 10 and one matching DEMALLOC row whose
                        // only plant lacks the material, bMatch is false after the scan and
                        // bMinDemd is false. bMatch then becomes true and IDS_E060 is posted.
                        if (!bMinDemd)
                            bMatch = true;
                    
                        // Throw error if any entries don't match
                        if (bMatch)
                        {
                            pMessage = new PimsMessage("IDS_E060", new string[] { TableName }, pRow.Name, "", new string[] { pRow.Name });
                            PimsSession.Singleton.PimsMessages.Add(pMessage);
                        }
                    }

                    // Set sales methodology
                    PimsMaterial pMat = Model.Tags.Materials(pRow.Material.Value);
                    // The material is looked up by its global tag. The sales basis is set only
                    // when both the material and the market were found.
                    if (pMat != null && pMarket != null)
                    {
                        PimsSellByMarket sbm;
                        // A record exists only if AddGlobalTags created one for this material
                        // under the market's name.
                        if (pMat.ISellByMarket.TryGetValue(pMarket.Name, out sbm))
                        {
                            int iValue;
                            // iValue picks the basis. Under VolumeBasis it defaults to 1 and
                            // becomes 0 if the WGT cell is filled; otherwise it defaults to 0 and
                            // becomes 1 if the VOL cell is filled. For example, a volume-basis
                            // model with a WGT value gives 0.
                            if (Model.Settings.VolumeBasis)
                            {
                                iValue = 1;
                                if (pRow["WGT"] != PimsTable.EMPTYVAL)
                                    iValue = 0;
                            }
                            else
                            {
                                iValue = 0;
                                if (pRow["VOL"] != PimsTable.EMPTYVAL)
                                    iValue = 1;
                            }
                            // The first row seen for a material/market pair fixes ISell. A later
                            // row for the same pair that yields a different value posts IDS_E731,
                            // and the stored value is kept.
                            if (sbm.ISell < 0)
                                sbm.ISell = iValue;
                            else if (sbm.ISell != iValue)
                            {
                                pMessage = new PimsMessage("IDS_E731", new string[] { TableName }, pRow.Name, "", new string[] { (string)pRow.Material, pMarket.Name, TableName });
                                PimsSession.Singleton.PimsMessages.Add(pMessage);
                            }
                        }
                    }
                }
                else
                {
                    // Check if row name is in the MARKTGRP table
                    bool bMatch = true;
                    // A material-less row passes only if its user tag names a MARKTGRP row. With
                    // no user tag or no MARKTGRP table, bMatch stays true and the row is flagged.
                    if (pRow.User.Value != null && pMarkTable != null)
                    {
                        foreach (PimsTableRow pRowCell in pMarkTable.Rows)
                        {
                            if (pRowCell.Name == pRow.User.Value)
                            {
                                bMatch = false;
                                break;
                            }                                
                        }
                    }
                    if (bMatch)
                    {
                        bFound = false;
                        pMessage = new PimsMessage("IDS_W711", new string[] { TableName }, pRow.Name, "", new string[] { pRow.User.Value });
                        PimsSession.Singleton.PimsMessages.Add(pMessage);
                        // Flagged rows stay in Rows for the rest of this loop, including the
                        // period checks below, and ClearDeletedRows is called only once iteration
                        // has finished. Flagged rows are excluded from the VPRICE notice.
                        pRow.MarkRowForDelete = true;
                    }
                }

                // Check prices by PERIOD
                foreach (PimsPeriod pPeriod in Model.Tags.PeriodTagList)
                {
                    // The row's FIX, MIN and MAX are read inside this loop, after PeriodContext is
                    // set to the current period, so each period is checked on its own.
                    Model.PeriodContext = pPeriod;
                    double Fix = pRow.FIX;
                    double Min;

                    if (Fix != PimsTable.EMPTYVAL)
                    {
                        // AddColumn is called with true for MIN and MAX whenever FIX has a value,
                        // so that FIX can then be written into those columns.
                        PimsTableColumn pColMIN = AddColumn("MIN", true);
                        PimsTableColumn pColMAX = AddColumn("MAX", true);

                        // Warns when FIX lies outside an existing bound. For example, FIX 50 with
                        // MAX 40 posts IDS_W363, or IDS_W363_1 naming the period in a periodic
                        // model.
                        if ((pRow.MAX != PimsTable.EMPTYVAL && pRow.MAX < Fix) || (pRow.MIN != PimsTable.EMPTYVAL && pRow.MIN > Fix))
                        {
                            if (Model.IsPeriodic)
                                pMessage = new PimsMessage("IDS_W363_1", new string[] { TableName }, pRow.Name, "", new string[] { pRow.Name, pPeriod.PeriodName, TableName });
                            else
                                pMessage = new PimsMessage("IDS_W363", new string[] { TableName }, pRow.Name, "", new string[] { pRow.Name, TableName });
                            PimsSession.Singleton.PimsMessages.Add(pMessage);
                        }

                        // The FIX value is written into the row's MIN and MAX column cells,
                        // replacing whatever bounds were there.
                        pRow[pColMIN] = Fix;
                        pRow[pColMAX] = Fix;
                    }

                    // An empty MIN is counted as 0 in the comparisons that follow.
                    Min = pRow.MIN;

                    if (Min == PimsTable.EMPTYVAL)
                        Min = 0;
                    // MIN above MAX clears the result. For example, MIN 30 with MAX 20 posts
                    // IDS_E152, or IDS_E152_1 in a periodic model.
                    if (Min > pRow.MAX)
                    {
                        bFound = false;
                        if (Model.IsPeriodic)
                            pMessage = new PimsMessage("IDS_E152_1", new string[] { TableName }, pRow.Name, "", new string[] { pRow.Name, pPeriod.PeriodName, TableName });
                        else
                            pMessage = new PimsMessage("IDS_E152", new string[] { TableName }, pRow.Name, "", new string[] { pRow.Name, TableName });
                        PimsSession.Singleton.PimsMessages.Add(pMessage);
                    }

                    // Check the sum total of the periods in DEMALLOC to establish demand volumes calculated, compared to the DEMAND max/min volume
                    if (Min != 0 || pRow.MAX != PimsTable.EMPTYVAL)
                    {
                        bool bMaxInfinity = false;
                        // dMaxSum starts empty, takes the first MAX it finds and then accumulates
                        // the rest. Any matching DEMALLOC row without a MAX makes the total
                        // unbounded, so dMaxSum is returned to empty.
                        double dMinSum = 0, dMaxSum = PimsTable.EMPTYVAL;
                        foreach (PimsTableRow pRowCell in Model.DEMALLOC.Rows)
                        {
                            if (pRowCell.Material.Value == pRow.Material.Value && pRowCell.User.Value == pRow.User.Value)
                            {
                                if (pRowCell.MIN != PimsTable.EMPTYVAL)
                                    dMinSum += pRowCell.MIN;
                                if (pRowCell.MAX == PimsTable.EMPTYVAL)
                                    bMaxInfinity = true;
                                else if (dMaxSum == PimsTable.EMPTYVAL)
                                    dMaxSum = pRowCell.MAX;
                                else
                                    dMaxSum += pRowCell.MAX;
                            }
                        }
                        if (bMaxInfinity)
                            dMaxSum = PimsTable.EMPTYVAL;

                        // An infeasible mix is an error. For example, DEMAND MAX 100 against
                        // DEMALLOC MINs 60 and 50 gives dMinSum 110, which exceeds 100. DEMAND MIN
                        // 80 against DEMALLOC MAXs 30 and 40 gives dMaxSum 70, which is below 80.
                        // Both post IDS_E092.
                        if ((pRow.MAX != PimsTable.EMPTYVAL && dMinSum > pRow.MAX) || (dMaxSum != PimsTable.EMPTYVAL && dMaxSum < Min))
                        {
                            pMessage = new PimsMessage("IDS_E092", new string[] { TableName, "DEMALLOC" }, pRow.Name, "", new string[] { (string)pRow.Material, (string)pRow.User });
                            PimsSession.Singleton.PimsMessages.Add(pMessage);
                        }
                        else
                        {
                            // A looser mismatch only warns: a non-zero DEMAND MIN below the
                            // DEMALLOC MIN total, or a DEMAND MAX above a bounded DEMALLOC MAX
                            // total. For example, MIN 40 against DEMALLOC MINs summing to 50 posts
                            // IDS_W081.
                            bool bNotMatch = false;
                            if (Min != 0 && Min < dMinSum)
                                bNotMatch = true;
                            if (pRow.MAX != PimsTable.EMPTYVAL && dMaxSum != PimsTable.EMPTYVAL && pRow.MAX > dMaxSum)
                                bNotMatch = true;

                            if (bNotMatch)
                            {
                                pMessage = new PimsMessage("IDS_W081", new string[] { TableName, "DEMALLOC" }, pRow.Name, "", new string[] { (string)pRow.Material });
                                PimsSession.Singleton.PimsMessages.Add(pMessage);
                            }
                        }
                    }

                    // Check if INDEX price < PRICE
                    string priceCol = Model.Keys[29];
                    // Compares the cell under Model.Keys[29] with the cell under Model.Keys[17].
                    // The message is posted only when the first cell is filled and greater than
                    // the second.
                    string indexCol = Model.Keys[17];
                    if (pRow[priceCol] != PimsTable.EMPTYVAL && pRow[priceCol] > pRow[indexCol])
                    {
                        // Both values are formatted with G4, four significant digits, for the
                        // message text.
                        string val1 = pRow[priceCol].ToString("G4");
                        string val2 = pRow[indexCol].ToString("G4");
                        pMessage = new PimsMessage("IDS_W758", new string[] { TableName }, pRow.Name, indexCol, new string[] { "greater", indexCol, priceCol, val2, val1, pRow.Name, TableName });
                        PimsSession.Singleton.PimsMessages.Add(pMessage);
                    }

                    // The notice is skipped for flagged rows and when AutomateMixedWeightVolOn is
                    // set. Clearing bCheckCustTag stops any further copies for the rest of this
                    // call.
                    if (!pRow.MarkRowForDelete && bCheckCustTag && pRow["VPRICE"] != PimsTable.EMPTYVAL && !Model.Settings.AutomateMixedWeightVolOn)
                    {
                        bCheckCustTag = false;
                        pMessage = new PimsMessage("IDS_W139", new string[] { TableName }, pRow.Name, "", new string[] { "VPRICE", TableName });
                        PimsSession.Singleton.PimsMessages.Add(pMessage);
                    }
                }

                // Clears the period context after each row so that no period carries over into the
                // next row or past the end of Validate.
                m_ParentModel.PeriodContext = null;
            }

            // Called once, after every row has been checked, whether or not any row was flagged.
            ClearDeletedRows();

            return bFound;
        }

        /// <summary>
        /// <para>
        /// Method to generate the matrix objects for the LP matrix.
        /// </para>
        /// </summary>
        /// <returns>true - generation is successful;
        /// false - generation failed.</returns>
        public override bool Generate()
        {
            // The base result is returned unchanged, since nothing below modifies bGenerated.
            bool bGenerated = base.Generate();

            // nothing to do
            if (Rows.RowList.Count == 0 || Columns.ColumnList.Count == 0)
                return bGenerated;

            string sRowName;
            XLPVariable pDem;
            XLPEquation pEqnMain;

            PimsTable pMarkTable = Model.MARKTGRP;

            // Cycle through DEMAND rows
            foreach (PimsTableRow pRow in Rows)
            {
                // Indexes MainModel.ObjEqns and group balances. It is advanced only at the end of
                // the period body, which the continue taken for material-less rows skips.
                int iMainPeriodCount = 0;
                PimsMaterial pMaterial = null;
                // The material is resolved once per row. A material tag unknown to Model.Tags is
                // handled the same way as a row with no material.
                if (pRow.Material.Value != null)
                    pMaterial = Model.Tags.Materials((string)pRow.Material);

                foreach (PimsPeriod pPeriod in Model.Tags.PeriodTagList)
                {
                    // save period context
                    Model.PeriodContext = pPeriod;

                    // Material-less rows build a market allocation balance instead of a sales
                    // variable. A row that matches no MARKTGRP row produces nothing.
                    if (pMaterial == null)
                    {
                        if (pRow.User.Value != null && pMarkTable != null)
                        {
                            // get the MARKTGRP row for this market tag
                            // if there is none, we ignore it
                            PimsTableRow pMarkRow = null;
                            // Linear search for the MARKTGRP row named by this row's user tag.
                            foreach (PimsTableRow pRowCell in pMarkTable.Rows)
                            {
                                if (pRowCell.Name == pRow.User.Value)
                                {
                                    pMarkRow = pRowCell;
                                    break;
                                }
                            }

                            if (pMarkRow != null)
                            {
                                // transform name
                                sRowName = Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[LPColumnPrefix.infMarketAllocation], Model.nameConcat(pRow.Name, pPeriod.PeriodName));
                                // find or create new
                                pDem = Model.pXLP.GetXLPVariable(sRowName);

                                // MIN and MAX set their bounds when present, and FIX overrides
                                // both and also sets the starting value. For example, MIN 5, MAX
                                // 20 and FIX 12 end with bounds 12..12 and a value of 12.
                                if (pRow.MIN != PimsTable.EMPTYVAL) pDem.LowerBnd = pRow.MIN;
                                if (pRow.MAX != PimsTable.EMPTYVAL) pDem.UpperBnd = pRow.MAX;
                                if (pRow.FIX != PimsTable.EMPTYVAL)
                                {
                                    pDem.LowerBnd = pRow.FIX;
                                    pDem.UpperBnd = pRow.FIX;
                                    pDem.Value = pRow.FIX;
                                }

                                // new equation to add variable to
                                pEqnMain = Model.pXLP.MakeAddReturnEquation(sRowName);
                                // An equality row that ties the allocation variable (+1) to the
                                // plant sales variables (-1) added below. Its right-hand side is
                                // not set here.
                                pEqnMain.Type = (int)XLPEquation.EqnType.E;
                                // add variable to its own balance equation
                                Model.NewXLPLinearNonZero(pEqnMain, pDem, 1);

                                // The first two fields of each sparse MARKTGRP column give a
                                // material and user pair. Every DEMALLOC row with that pair can
                                // add its plant's sales variable.
                                foreach (PimsTableColumn pCol in pMarkRow.SparseColumnEntries)
                                {
                                    foreach (PimsTableRow pRowCell in Model.DEMALLOC.Rows.RowList)
                                    {
                                        // look through matching demalloc rows
                                        if (pRowCell.Material.Value == pCol.Field[0] &&
                                            pRowCell.User.Value == pCol.Field[1])
                                        {
                                            // find plant, search models first
                                            PimsMaterial pPlantMaterial = null;
                                            PimsDepot pDepot = null;

                                            // Plant resolution follows Validate: a model first,
                                            // using the local material tag, then a depot, using
                                            // the global tag.
                                            PimsModel pModel = Model.Tags.Models(pRowCell.Plant.Value);
                                            if (pModel == null)
                                            {
                                                pDepot = Model.Tags.Depots(pRowCell.Plant.Value);
                                            }
                                            else
                                            {
                                                pPlantMaterial = pModel.Tags.Materials(Model.GetLocalTag(pRowCell.Material.Value, pModel));
                                            }

                                            // either depot or model should exist      
                                            if (pModel != null || pDepot != null)
                                            {
                                                if (pPlantMaterial == null && pDepot != null)
                                                {
                                                    pPlantMaterial = pDepot.Tags.Materials(pRowCell.Material.Value);
                                                }
                                                // Only plants where the material is found get a
                                                // term. The sales variable name joins the sellAt
                                                // prefix, the MARKTGRP column name, the period and
                                                // the plant.
                                                if (pPlantMaterial != null)
                                                {
                                                    // find the sales variable for this material/market, period and plant
                                                    pDem = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[LPColumnPrefix.sellAt],
                                                        pCol.Name, pPeriod.PeriodName, pRowCell.Plant.Value));
                                                    Model.NewXLPLinearNonZero(pEqnMain, pDem, -1);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }

                        // no modelable data here.
                        continue;
                    }

                    // For material rows the sales variable is named from the sellAt prefix, the
                    // row name and the period, and it uses the same bounds rule, with FIX
                    // overriding MIN and MAX.
                    sRowName = Model.nameConcat(pRow.Name, pPeriod.PeriodName);
                    pDem = Model.pXLP.GetXLPVariable(Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[LPColumnPrefix.sellAt], sRowName));
                    if (pRow.MIN != PimsTable.EMPTYVAL) pDem.LowerBnd = pRow.MIN;
                    if (pRow.MAX != PimsTable.EMPTYVAL) pDem.UpperBnd = pRow.MAX;
                    if (pRow.FIX != PimsTable.EMPTYVAL)
                    {
                        pDem.LowerBnd = pRow.FIX;
                        pDem.UpperBnd = pRow.FIX;
                        pDem.Value = pRow.FIX;
                    }

                    // Price Objective Function Coefficient
                    if (pRow[Model.Keys[29]] != PimsTable.EMPTYVAL &&
                        pRow[Model.Keys[44]] == PimsTable.EMPTYVAL)
                    {
                        // The price term is added only when the Model.Keys[29] cell is filled and
                        // the Model.Keys[44] cell is empty. Non-periodic models use
                        // ObjEqns[iMainPeriodCount] and, for non-Tank GROUP values, MINOBJ.
                        // Periodic models use ObjEqns[iMainPeriodCount + 1], so for example the
                        // second period writes to ObjEqns[2].
                        if (!Model.IsPeriodic)
                        {
                            Model.NewXLPLinearNonZero(MainModel.ObjEqns[iMainPeriodCount],
                                pDem, pRow[Model.Keys[29]]);

                            pEqnMain = Model.pXLP.FindEquationObject("MINOBJ");
                            // Add to MinObj if not a tank
                            if (pRow["GROUP"] != (double)PimsMaterial.RootVarKeys.Tank)
                                Model.NewXLPLinearNonZero(pEqnMain, pDem, pRow[Model.Keys[29]]);
                        }
                        else
                        {
                            Model.NewXLPLinearNonZero(MainModel.ObjEqns[iMainPeriodCount + 1],
                                pDem, pRow[Model.Keys[29]]);
                        }
                    }

                    // Add owing equation
                    XLPEquation pOwingEqn = Model.pXLP.FindEquationObject(
                        Model.nameConcat(Model.KeyTable.LPRowPrefixTable[LPRowPrefix.owing], sRowName));
                    // One owing equality exists per row and period. It is created on first need
                    // and reused if it already exists, and the sales variable enters it with +1.
                    if (pOwingEqn == null)
                    {
                        pOwingEqn = Model.pXLP.NewXLPEquation(Model.nameConcat(Model.KeyTable.LPRowPrefixTable[LPRowPrefix.owing], sRowName));
                        pOwingEqn.Type = (int)XLPEquation.EqnType.E;
                    }
                    Model.NewXLPLinearNonZero(pOwingEqn, pDem, 1);

                    // Chg Cost Objective Function Coefficient
                    if (pRow[Model.Keys[17]] != PimsTable.EMPTYVAL && pRow[Model.Keys[17]] != 0)
                    {
                        // When the Model.Keys[17] cell is filled and non-zero, a second variable
                        // is named from Model.Keys[143], the material field, the period and the
                        // user field. It enters the owing equation with -1, balancing the sales
                        // variable.
                        pDem = Model.pXLP.GetXLPVariable(
                            Model.nameConcat(Model.Keys[143], pRow.Field[0], pPeriod.PeriodName, pRow.Field[1]));
                        // Its starting value is reset to 0 every time this row and period is
                        // generated.
                        pDem.Value = 0;
                        Model.NewXLPLinearNonZero(pOwingEqn, pDem, -1);
                        // Objective terms use the negated Model.Keys[17] value, with the same
                        // ObjEqns index and MINOBJ rules as the price term. For example, a cell
                        // value of 2 adds a coefficient of -2.
                        if (!Model.IsPeriodic)
                        {
                            Model.NewXLPLinearNonZero(MainModel.ObjEqns[iMainPeriodCount],
                                pDem, -pRow[Model.Keys[17]]);

                            pEqnMain = Model.pXLP.FindEquationObject("MINOBJ");
                            // add to minobj if not a tank
                            if (pRow["GROUP"] != (double)PimsMaterial.RootVarKeys.Tank)
                                Model.NewXLPLinearNonZero(pEqnMain, pDem, -pRow[Model.Keys[17]]);
                        }
                        else
                        {
                            Model.NewXLPLinearNonZero(MainModel.ObjEqns[iMainPeriodCount + 1],
                                pDem, -pRow[Model.Keys[17]]);
                        }

                        // The variable also enters the current period's balance equation of every
                        // group whose member list contains this material, with coefficient -1.
                        foreach (PimsGroup pGroup in Model.Tags.GroupTagList)
                        {
                            // add variable to proper group for balances
                            if (pGroup.MemberList.Contains(pMaterial))
                            {
                                Model.NewXLPLinearNonZero(pGroup.GetBalanceEqn(Model, iMainPeriodCount), pDem, -1);
                            }
                        }
                    }
                    // Advanced only for rows with a material, so that the index follows the
                    // position in PeriodTagList.
                    iMainPeriodCount++;
                }
            }
            return bGenerated;
        }



        /// <summary>
        /// <para>
        /// Method to write out all of the entries in the table rows/columns for those cells that are different from the original case.
        /// </para>
        /// </summary>
        /// <param name="pimsCase">The PimsCase object for the matrix modification.</param>
        /// <param name="currentCase">The PimsCase object for the original case.</param>
        /// <param name="errMsg">A generic list of all error messages created during this method</param>
        /// <param name="warMsg">A generic list of all warning messages created during this method</param>
        /// <returns>true - method executed successfully;
        /// false - method failed.</returns>
        public override bool Modify(PimsCase pimsCase, PimsCase currentCase, List<string> errMsg, List<string> warMsg)
        {
            // If the base modification fails, no DEMAND-specific edits are attempted.
            bool bModified = base.Modify(pimsCase, currentCase, errMsg, warMsg);

            if (!bModified)
                return false;

            // Once set, bValueError stops the column loop for the current row. It is reset at the
            // start of each row.
            bool bValueError = false;

            // Modify rows by column using a sparse row storage model
            string sMessage;
            string sRowName;
            string sPurchName;

            PimsTable pMarkTable = Model.MARKTGRP;

            foreach (PimsTableRow pRow in Rows)
            {
                // Defaults to empty and is stored in every penalty record this row creates.
                string rPlant = "";
                if (pRow.Plant.Value != null)
                    rPlant = pRow.Plant.Value;
                bValueError = false;

                // first check if this exists in the original case. if not, stop.
                PimsTableRow orgRow = orgTable.Rows[pRow.Name];
                // orgTable holds the original case's table. A row missing there is reported in
                // errMsg, and the remaining rows are still processed.
                if (orgRow == null)
                {
                    sMessage = string.Format(PimsTableStrings.CannotModifyRowInTable, pRow.Name, TableName);
                    errMsg.Add(sMessage);
                    bModified = false;
                    continue;
                }

                // test if this material is disabled for the model named by the user tag
                bool customerON = true;
                // customerON is cleared when the user tag names a model whose disableTagList
                // contains this material. A missing LP variable is then not reported.
                if(pRow.User.Value != null && pRow.Material.Value != null)
                {
                    PimsModel pModel = Model.Tags.Models(pRow.User.Value);
                    if(pModel != null && pModel.disableTagList.Contains(pRow.Material.Value))
                    {
                        customerON = false;
                    }
                }

                // Only cells held in the row's sparse storage are examined.
                foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                {
                    if (bValueError)
                        break;

                    // Modifiable columns become case edits. Any other column is checked further
                    // down against the original case and the case hierarchy.
                    if (IsModifiable(pCol.Field[0]))
                    {
                        string coColDateName, rows;
                        string rPeriod = "";
                        if (pCol.Period.Value != null)
                            rPeriod = pCol.Period.Value;

                        // Joins the material and user tags with no separator; for example, ABC and
                        // XYZ give ABCXYZ. The result is stored in the penalty records.
                        string rSubmarket = (string)pRow.Material + (string)pRow.User;

                        PimsMaterial pMat = null;
                        if (pRow.Material.Value != null)
                            pMat = Model.Tags.Materials((string)pRow.Material);

                        // Material-less rows target the market allocation variable and skip this
                        // column when a MARKTGRP table exists but names none of their user tags.
                        // Material rows target the sellAt variable.
                        if (pMat == null)
                        {
                            coColDateName = Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[LPColumnPrefix.infMarketAllocation], pRow.Name);
                            // The Keys[143]-based name locates the companion variable, pDemOFx,
                            // which is used only for penalty coefficients.
                            rows = Model.nameConcat(Model.Keys[143], pRow.Field[0]);
                            if (pRow.User.Value != null && pMarkTable != null)
                            {
                                PimsTableRow pMarkRow = null;
                                foreach (PimsTableRow pRowCell in pMarkTable.Rows)
                                {
                                    if (pRowCell.Name == pRow.User.Value)
                                    {
                                        pMarkRow = pRowCell;
                                        break;
                                    }
                                }
                                if (pMarkRow == null)
                                    continue;
                            }
                        }
                        else
                        {
                            coColDateName = Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[LPColumnPrefix.sellAt], pRow.Name);
                            rows = Model.nameConcat(Model.Keys[143], pRow.Field[0]);
                        }

                        // The ObjEqns index is advanced for skipped periods too, so it stays at
                        // the period's position in PeriodTagList.
                        int iMainPeriodCount = 0;
                        // Mod the modifiable columns - either for the period of the column or for every period
                        foreach (PimsPeriod pPeriod in m_ParentModel.Tags.PeriodTagList)
                        {
                            // A column tied to one period skips every other period while keeping
                            // the index in step.
                            if (rPeriod != "" && rPeriod != pPeriod.PeriodName)
                            {
                                ++iMainPeriodCount;
                                continue;
                            }
                            else if (rPeriod != "")
                            {
                                // With a column period, both variable names use that period, and
                                // the companion name also takes the user field.
                                sRowName = Model.nameConcat(coColDateName, rPeriod);
                                sPurchName = Model.nameConcat(rows, rPeriod, pRow.Field[1]);
                            }
                            else
                            {
                                // check if period exists in colums or row both
                                if (pPeriod.PeriodName != "" &&
                                    Columns[m_ParentModel.nameConcat(pCol.Name, pPeriod.PeriodName)] != null &&
                                    pRow[m_ParentModel.nameConcat(pCol.Name, pPeriod.PeriodName)] != 1e+30)
                                {
                                    // A period-less column is not applied to a period for which
                                    // the current case has a filled period-specific cell. For
                                    // example, an edited MAX with MAXP1 holding a value leaves P1
                                    // to MAXP1 and applies to the other periods.
                                    ++iMainPeriodCount;
                                    continue;
                                }
                                else if (pPeriod.PeriodName != "" &&
                                    orgTable.Columns[m_ParentModel.nameConcat(pCol.Name, pPeriod.PeriodName)] != null &&
                                    orgRow[m_ParentModel.nameConcat(pCol.Name, pPeriod.PeriodName)] != 1e+30)
                                {
                                    // The same skip applies when the original case's table has a
                                    // filled period-specific cell for this period.
                                    ++iMainPeriodCount;
                                    continue;
                                }
                                else
                                {
                                    // No more specific value exists, so the period-less column is
                                    // applied to this period.
                                    sRowName = Model.nameConcat(coColDateName, pPeriod.PeriodName);
                                    sPurchName = Model.nameConcat(rows, pPeriod.PeriodName, pRow.Field[1]);
                                }
                            }

                            // Grab the DEMAND column variables
                            XLPVariable pDem = pimsCase.PimsModel.pXLP.FindVariableObject(sRowName);
                            // Grab the Obj Fxn column associated with DEMAND
                            XLPVariable pDemOFx = pimsCase.PimsModel.pXLP.FindVariableObject(sPurchName);

                            // Both variables come from the case's model. pDemOFx may be null and
                            // is needed only by the penalty code.
                            if (pDem == null)
                            {
                                // For a disabled material, a missing variable ends this column's
                                // period loop without any message.
                                if (!customerON)
                                    break;
                                
                                sMessage = string.Format(PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, sRowName);
                                errMsg.Add(sMessage);
                                bModified = false;

                                // bValueError is set only when the missing variable is met at the
                                // last period index, which abandons the row's remaining columns.
                                // Otherwise only this column's period loop ends.
                                if (iMainPeriodCount + 1 == m_ParentModel.Tags.PeriodTagList.Count)
                                    bValueError = true;
                                break;
                            }

                            // Variable editing begins here                                     
                            string ColName = pCol.Field[0];
                            double dPrice = 0;
                            switch (ColName)
                            {
                                case "MIN":
                                    // A cell of -1e+30 selects fallbacks. With no column period
                                    // the bound resets to 0. With a period, the row's MIN is used,
                                    // or the original row's value when the row's MIN reads 1e+30.
                                    if (pRow[pCol] != -1e+30)
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.MINVAR, pRow[pCol]);
                                    else if (rPeriod == "")
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.MINVAR, 0);
                                    else if (pRow.MIN == 1e+30)
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.MINVAR, orgRow[pCol.Field[0]]);
                                    else
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.MINVAR, pRow.MIN);
                                    break;
                                case "MAX":
                                    // Same fallback order as MIN, except that the period-less
                                    // reset uses 1e+20 as the upper bound.
                                    if (pRow[pCol] != -1e+30)
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.MAXVAR, pRow[pCol]);
                                    else if (rPeriod == "")
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.MAXVAR, 1e+20);
                                    else if (pRow.MAX == 1e+30)
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.MAXVAR, orgRow[pCol.Field[0]]);
                                    else
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.MAXVAR, pRow.MAX);
                                    break;

                                case "FIX":
                                    // FIX freezes the variable. The -1e+30 case with no period
                                    // releases it to bounds 0 and 1e+20 instead.
                                    if (pRow[pCol] != -1e+30)
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.FREEZEVAR, pRow[pCol]);
                                    else if (rPeriod == "")
                                    {
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.MINVAR, 0);
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.MAXVAR, 1e+20);
                                    }
                                    else if (pRow.FIX == 1e+30)
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.FREEZEVAR, orgRow[pCol.Field[0]]);
                                    else
                                        pimsCase.CaseMgr.AddVarBoundEdit(pDem, CaseConstants.CaseOperations.FREEZEVAR, pRow.FIX);
                                    break;

                                case "PRICE":
                                    // dPrice is the cell value. When the cell is -1e+30 and the
                                    // column has no period, the original row's value is used if it
                                    // is not 1e+30. Otherwise dPrice is 0.
                                    dPrice = 0;
                                    if (pRow[pCol] != -1e+30)
                                        dPrice = pRow[pCol];
                                    else if (rPeriod == "" && orgRow[pCol.Field[0]] != 1e+30)
                                        dPrice = orgRow[pCol.Field[0]];

                                    // The list holds dPrice plus every periodic PRICE-plus-period
                                    // cell that is not 1e+30. Its maximum sets the penalty factor.
                                    List<Double> vPriceList = new List<Double>();
                                    vPriceList.Add(dPrice);

                                    if (m_ParentModel.IsPeriodic)
                                    {
                                        foreach (PimsPeriod Per in m_ParentModel.Tags.PeriodTagList)
                                        {
                                            double check = (double)pRow["PRICE" + Per.PeriodName];
                                            if (check != 1e+30)
                                                vPriceList.Add(check);
                                        }
                                    }

                                    // The periodic coefficient goes to ObjEqns at one past the
                                    // period index, matching the offset Generate uses.
                                    if (m_ParentModel.IsPeriodic)
                                    {
                                        // periodic objective function coefficient
                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[iMainPeriodCount + 1], pDem, dPrice);

                                        // Infeasibility Penalty breaker alteration for periodic
                                        if (m_ParentModel.MainModel.ApplyPenaltyBreakers &&
                                            m_ParentModel.MainModel.Settings.SalePenaltiesOn &&
                                            (double)pRow["ICOST"] == 1e+30 &&
                                            pDemOFx != null)
                                        {
                                            // Penalties apply only with ApplyPenaltyBreakers,
                                            // SalePenaltiesOn, an ICOST cell of 1e+30 and a found
                                            // pDemOFx. A positive maximum price p gives -p times
                                            // SalePenalty; for example, 40 with a SalePenalty of 2
                                            // gives -80.
                                            if (vPriceList.Max() > 0)
                                            {
                                                double sFactor = -vPriceList.Max() * m_ParentModel.MainModel.Settings.SalePenalty;
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[iMainPeriodCount + 1], pDemOFx, sFactor);

                                                // update penalty values for objectives
                                                if (!pimsCase.PenaltyUpdate.ContainsKey(pDemOFx.Name))
                                                    pimsCase.PenaltyUpdate.Add(pDemOFx.Name,
                                                        new PimsCase.PenaltyFields(sFactor, PimsCase.PenaltyFields.VType.DEMAND,
                                                        rSubmarket, "", "", "", pPeriod.PeriodName, rPlant));
                                            }
                                            else if (vPriceList.Max() == 0)
                                            {
                                                // A maximum price of exactly zero uses a fixed
                                                // coefficient of -0.0001. PenaltyUpdate keeps only
                                                // the first record per variable name.
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[iMainPeriodCount + 1], pDemOFx, -0.0001);

                                                // update penalty values for objectives
                                                if (!pimsCase.PenaltyUpdate.ContainsKey(pDemOFx.Name))
                                                    pimsCase.PenaltyUpdate.Add(pDemOFx.Name,
                                                        new PimsCase.PenaltyFields(-0.0001, PimsCase.PenaltyFields.VType.DEMAND,
                                                        rSubmarket, "", "", "", pPeriod.PeriodName, rPlant));
                                            }
                                            else
                                            {
                                                // A negative maximum divides instead of multiplying.
                                                // For example, -10 with a SalePenalty of 2 gives 5.
                                                double sFactor = -vPriceList.Max() / m_ParentModel.MainModel.Settings.SalePenalty;
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[iMainPeriodCount + 1], pDemOFx, sFactor);

                                                // update penalty values for objectives
                                                if (!pimsCase.PenaltyUpdate.ContainsKey(pDemOFx.Name))
                                                    pimsCase.PenaltyUpdate.Add(pDemOFx.Name,
                                                        new PimsCase.PenaltyFields(sFactor, PimsCase.PenaltyFields.VType.DEMAND,
                                                        rSubmarket, "", "", "", pPeriod.PeriodName, rPlant));
                                            }
                                        }
                                    }                                    
                                    else
                                    {
                                        // nonperiodic objective function coefficient  
                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[iMainPeriodCount], pDem, dPrice);                                        
                                        // The non-periodic path also mirrors each coefficient into
                                        // MINOBJ, looked up on the parent model, for rows whose
                                        // GROUP is not the Tank key.
                                        XLPEquation pObjGnrl = m_ParentModel.pXLP.FindEquationObject("MINOBJ");

                                        // test for inclusion in "minobj" ... if present then update account for Z classification
                                        if (pRow["GROUP"] != (double)PimsMaterial.RootVarKeys.Tank)
                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(pObjGnrl, pDem, dPrice);

                                        // Infeasibility Penalty breaker alteration for nonperiodic
                                        if (m_ParentModel.MainModel.ApplyPenaltyBreakers &&
                                            m_ParentModel.MainModel.Settings.SalePenaltiesOn &&
                                            (double)pRow["ICOST"] == 1e+30 &&
                                            pDemOFx != null)
                                        {
                                            // Same three-way factor rule as the periodic branch,
                                            // written to ObjEqns at the period index itself and
                                            // also to MINOBJ for non-Tank rows.
                                            if (vPriceList.Max() > 0)
                                            {
                                                double sFactor = -vPriceList.Max() * m_ParentModel.MainModel.Settings.SalePenalty;
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[iMainPeriodCount], pDemOFx, sFactor);

                                                // update penalty values for objectives
                                                if (!pimsCase.PenaltyUpdate.ContainsKey(pDemOFx.Name))
                                                    pimsCase.PenaltyUpdate.Add(pDemOFx.Name,
                                                        new PimsCase.PenaltyFields(sFactor, PimsCase.PenaltyFields.VType.DEMAND,
                                                        rSubmarket, "", "", "", pPeriod.PeriodName, rPlant));

                                                if (pRow["GROUP"] != (double)PimsMaterial.RootVarKeys.Tank)
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(pObjGnrl, pDemOFx, sFactor);
                                            }
                                            else if (vPriceList.Max() == 0)
                                            {
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[iMainPeriodCount], pDemOFx, -0.0001);

                                                // update penalty values for objectives
                                                if (!pimsCase.PenaltyUpdate.ContainsKey(pDemOFx.Name))
                                                    pimsCase.PenaltyUpdate.Add(pDemOFx.Name,
                                                        new PimsCase.PenaltyFields(-0.0001, PimsCase.PenaltyFields.VType.DEMAND,
                                                        rSubmarket, "", "", "", pPeriod.PeriodName, rPlant));

                                                if (pRow["GROUP"] != (double)PimsMaterial.RootVarKeys.Tank)
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(pObjGnrl, pDemOFx, -0.0001);
                                            }
                                            else
                                            {
                                                double sFactor = -vPriceList.Max() / m_ParentModel.MainModel.Settings.SalePenalty;
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[iMainPeriodCount], pDemOFx, sFactor);

                                                // update penalty values for objectives
                                                if (!pimsCase.PenaltyUpdate.ContainsKey(pDemOFx.Name))
                                                    pimsCase.PenaltyUpdate.Add(pDemOFx.Name,
                                                        new PimsCase.PenaltyFields(sFactor, PimsCase.PenaltyFields.VType.DEMAND,
                                                        rSubmarket, "", "", "", pPeriod.PeriodName, rPlant));

                                                if (pRow["GROUP"] != (double)PimsMaterial.RootVarKeys.Tank)
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(pObjGnrl, pDemOFx, sFactor); 
                                            }
                                        }
                                    }
                                    // price bias
                                    double oPrice = dPrice;
                                    // oPrice, recorded for pDem with NOPENALTY, starts as dPrice.
                                    // In periodic models it becomes this period's PRICE cell when
                                    // that cell is filled, or otherwise the original row's cell
                                    // when that is neither 1e+30 nor -1e+30. A -1e+30 cell for
                                    // this period keeps dPrice.
                                    if(m_ParentModel.IsPeriodic && pRow["PRICE" + pPeriod.PeriodName] != -1e+30)
                                    {
                                        if (pRow["PRICE" + pPeriod.PeriodName] != 1e+30)
                                            oPrice = (double)pRow["PRICE" + pPeriod.PeriodName];
                                        else if (orgRow["PRICE" + pPeriod.PeriodName] != 1e+30 &&
                                            orgRow["PRICE" + pPeriod.PeriodName] != -1e+30)
                                            oPrice = (double)orgRow["PRICE" + pPeriod.PeriodName];
                                    }
                                    // The first price record per variable name is kept, so later
                                    // periods or columns do not replace it.
                                    if (!pimsCase.PenaltyUpdate.ContainsKey(pDem.Name))
                                        pimsCase.PenaltyUpdate.Add(pDem.Name,
                                            new PimsCase.PenaltyFields(oPrice, PimsCase.PenaltyFields.VType.NOPENALTY,
                                            rSubmarket, "", "", "", pPeriod.PeriodName, rPlant));
                                    break;
                                default:
                                    break;
                            }

                            // ends for all cases that restrict to one period
                            if (rPeriod != "")
                                break;
                            // A period-specific column has already left the loop above. A
                            // period-less one advances the index and moves on to the next period.
                            iMainPeriodCount++;
                        }
                    }
                    else
                    {
                        // A filled cell in a non-modifiable column that differs from the original,
                        // or whose column the original lacks, is an error unless an ancestor case
                        // holds the same value.
                        bool gotMatch = false;
                        // Error if value was changed - cannot modify any other columns
                        if (pRow[pCol] != 1e+30)
                        {
                            PimsTableColumn pColOrg = orgTable.Columns[pCol.Name];
                            if (pColOrg == null || pRow[pCol] != orgRow[pColOrg])
                            {
                                gotMatch = true;

                                // check the case hierarchy to see if this value exists, and if so then take no action - if it doesn't exist, then throw error
                                PimsCase cCase = pimsCase;
                                // Follows the chain of cases through Modifies while the number is
                                // positive, and stops at the first ancestor whose table holds the
                                // identical value in the same row and column.
                                while (cCase.Modifies > 0)
                                {
                                    cCase = cCase.PimsModel.Cases.GetCaseByNumber(cCase.Modifies);
                                    if (cCase != null && cCase.Tables[TableName] != null)
                                    {
                                        PimsTable masterTable = cCase.Tables[TableName].Table;
                                        if (masterTable != null)
                                        {
                                            PimsTableRow masterRow = masterTable.Rows[pRow.Name];
                                            PimsTableColumn masterCol = masterTable.Columns[pCol.Name];
                                            // For example, if this case sets a non-modifiable cell
                                            // to 7, the original has 5 and the case being modified
                                            // has 7, no error is raised.
                                            if (masterRow != null && masterCol != null && pRow[pCol] == masterRow[masterCol])
                                            {
                                                gotMatch = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The error is collected in errMsg and processing continues; only
                        // bModified records the failure.
                        if (gotMatch)
                        {
                            sMessage = string.Format(PimsTableStrings.CannotModifyColumnInTable, pCol.Name, TableName);
                            errMsg.Add(sMessage);
                            bModified = false;
                        }
                    }
                }
            }
            // True only if base.Modify succeeded and no row, variable or column error was
            // recorded.
            return bModified;
        }
    }
}
