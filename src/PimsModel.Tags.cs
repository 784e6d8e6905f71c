/*
 * Reads SHIP table rows into ship records and keeps a model's tag collections in step with the
 * tables that define them. ReadShip checks the SHIP columns, reports problems through the supplied
 * delegate, and appends one PimsRawShip per usable row to the caller's list. GetRecursion builds a
 * "Q"-prefixed name from a quality and a material, trying an alternate material tag before the
 * material itself. AddTags, RestoreTags, RemoveTableTags and ClearTags build, rebuild or wipe the
 * material, quality, capacity and utility tags, also walking child models in Tags.ModelTagList,
 * and ClearTags the depots in Tags.DepotTagList too. CheckMaterialTags queues warnings for
 * materials whose last character matches key-table characters when CRDCUTS has pool rows, and the
 * many properties return named tables by a fresh GetTable lookup.
 */
using System;
using System.Collections.Generic;


using Belnelia.SupplyChain.PIMS.PimsModelData.Delegates;


namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Defines the <see cref="PimsModel" />.
    /// </summary>
    public partial class PimsModel : PimsGlobalObject
    {
        /// <summary>
        /// The ReadShip.
        /// </summary>
        /// <param name="ShipList">The ShipList<see cref="List{PimsRawShip}"/>.</param>
        /// <param name="NotifyMessage">The NotifyMessage<see cref="NotifyMessageDelegate"/>.</param>
        public void ReadShip(ref List<PimsRawShip> ShipList, NotifyMessageDelegate NotifyMessage)
        {
            // Holds each message text just before it is passed to NotifyMessage; every message in
            // this method goes out with the same first argument, 0x2.
            string errMsg = "";

            // Each column reference stays null until the header scan below finds a matching name.
            // PORT, AMT, TRATE and LOADRATE are required by the check after the scan, while PRICE
            // and LINE are optional and are tested for null when rows are read.
            PimsTableColumn column_PRICE = null;
            PimsTableColumn column_PORT = null;
            PimsTableColumn column_AMT = null;
            PimsTableColumn column_TRATE = null;
            PimsTableColumn column_LOADRATE = null;
            PimsTableColumn column_DATE =null;
            PimsTableColumn column_LINE = null;

            // Without a SHIP table nothing is read, no message is sent and ShipList is returned
            // exactly as it came in.
            PimsTable shipTable = GetTable("SHIP");
            if (shipTable == null)
            {
                return; // We can't do anything about it!
            }

            // Check for missing columns.
            foreach (PimsTableColumn column in shipTable.Columns.ColumnList)
            {
                // Only the column name is upper-cased, so a header such as "port" matches a Keys
                // entry stored in upper case, but the Keys entries themselves are compared as
                // stored.
                string colUpperName = column.Name.ToUpper();
                // The else-if chain gives each column at most one slot; if two headers upper-case
                // to the same name, the later one overwrites the earlier reference.
                if (colUpperName == Keys[147])
                {
                    // Enter as TAG in table SHIP
                    column_PORT = column;
                }
                else if (colUpperName == Keys[148])
                {
                    // Enter as DATE in table SHIP
                    column_DATE = column;
                }
                else if (colUpperName == Keys[146])
                {
                    // Enter as ITEM in table SHIP
                    column_AMT = column;
                }
                else if (colUpperName == Keys[149])
                {
                    // UNLOAD in table SHIP
                    column_TRATE = column;
                }
                else if (colUpperName == Keys[150])
                {
                    // LOAD in table SHIP
                    column_LOADRATE = column;
                }
                else if (colUpperName == Keys[29])
                {
                    // The price column has no required-column check, so a table without it is
                    // still read and each ship gets a price of 1e+30 below.
                    column_PRICE = column;
                }
                else if (colUpperName == Keys[153])
                {
                    // LINE in table SHIP
                    column_LINE = column;
                }
                else
                {
                    // A column matching none of the Keys entries above must be one of the listed
                    // text columns or have double as its data type. For example, a column "NOTES"
                    // holding text fails here, while "NOTES" of type double or "VESSEL" of any
                    // type passes.
                    if (!colUpperName.Equals("BATCH") &&
                        !colUpperName.Equals("DEST") &&
                        !colUpperName.Equals("TANK") &&
                        !colUpperName.Equals("TANKORDER") &&
                        !colUpperName.Equals("CLIENT") &&
                        !colUpperName.Equals("VESSEL") &&
                        !colUpperName.Equals("COMMENT") &&
                        !colUpperName.Equals("FOLLOW") &&
                        !colUpperName.Equals("DESCRIPTION") &&
                        column.ColumnDataType != typeof(double)
                        )
                    {
                        // The first bad column ends the whole read before any row is handled, so
                        // ShipList gains nothing even if every other column is fine.
                        errMsg = "*** ERROR. Text column " + column.Name + " detected in table SHIP.  This column must be numeric.";
                        NotifyMessage(0x2, errMsg);
                        return; // not useable
                    }
                }

            }

            // Every missing required column gets its own message before the single return, so a
            // table lacking both the AMT and LOADRATE columns produces two messages. A missing
            // DATE, PRICE or LINE column is not reported here.
            if (column_PORT == null || column_AMT == null || column_LOADRATE == null ||
                column_TRATE == null)
            {
                // These four checks are independent ifs rather than else-ifs on purpose, so all
                // gaps are reported in one pass instead of one per run.
                if (column_PORT == null)
                {
                    errMsg = "*** ERROR. Table SHIP is missing required column " + Keys[147] + ".";
                    NotifyMessage(0x2, errMsg);
                }
                if (column_AMT == null)
                {
                    errMsg = "*** ERROR. Table SHIP is missing required column " + Keys[146] + ".";
                    NotifyMessage(0x2, errMsg);
                }
                if (column_TRATE == null)
                {
                    errMsg = "*** ERROR. Table SHIP is missing required column " + Keys[149] + ".";
                    NotifyMessage(0x2, errMsg);
                }
                if (column_LOADRATE == null)
                {
                    errMsg = "*** ERROR. Table SHIP is missing required column " + Keys[150] + ".";
                    NotifyMessage(0x2, errMsg);
                }
                return; // not useable
            }

            // firstTxt is refilled by GetDateTimeValue for each row and passed straight to the
            // ship constructor; the method does not check whether a date was actually found.
            DateTime firstTxt;
            PimsRawShip ship;
            // Rows are visited in table order, and that order is kept in ShipList.
            foreach (object item in shipTable.Rows)
            {
                // Rows that are not PimsTableThNormRow objects fail the type test below and are
                // skipped without any message.
                PimsTableThNormRow thRow = null;

                if (item is PimsTableThNormRow)
                {
                    thRow = (PimsTableThNormRow)item;
                    thRow.GetDateTimeValue(out firstTxt);
                    // The ship is created from the row's text under the Keys[146] column name
                    // together with the row's date.
                    ship = new PimsRawShip(thRow.TextValue(Keys[146])/* Name */, firstTxt);
                    // Amount is taken from the column matched to Keys[149] and Rate from the
                    // column matched to Keys[150]; both values are compared with 1e+30 and zero
                    // right after.
                    ship.Amount = thRow[column_TRATE];
                    ship.Rate = thRow[column_LOADRATE];

                    // Screen out "NA"
                    if (ship.Amount != 1e+30 && !(ship.Amount <= 0.0) &&
                        ship.Rate != 1e+30 && !(ship.Rate <= 0.0))
                    {
                        // Reached only when Amount and Rate are both strictly positive and neither
                        // is 1e+30. For example, Amount 500 with Rate 20 is kept, while Amount 500
                        // with Rate 0, or Rate 1e+30, is dropped and never added.
                        if (column_PRICE != null)
                        {
                            ship.Price = thRow[column_PRICE];
                        }
                        else
                        {
                            // Without a price column the price takes the same 1e+30 value that the
                            // filter above treats as not available, so readers of the record can
                            // test Price against it.
                            ship.Price = 1e+30;
                        }

                        // The line is set only when the column exists and the row's numeric value
                        // there is not 1e+30; the text itself is read by the Keys[153] name rather
                        // than through column_LINE.
                        if (column_LINE != null && thRow[column_LINE] != 1e+30)
                        {
                            ship.Line = thRow.TextValue(Keys[153]);
                        }
                        // ShipList is only appended to and never cleared or replaced, so calling
                        // ReadShip twice on the same list adds every usable ship a second time.
                        ShipList.Add(ship);
                    }
                }
            }
        }

        /// <summary>
        /// The GetRecursion.
        /// </summary>
        /// <param name="strQual">The strQual<see cref="string"/>.</param>
        /// <param name="strMat">The strMat<see cref="string"/>.</param>
        /// <returns>The <see cref="PimsRecursion"/>.</returns>
        public PimsRecursion GetRecursion(string strQual, string strMat)
        {
            // This overload passes true, so callers who use it always get the alternate-tag lookup
            // first.
            return GetRecursion(strQual, strMat, true);
        }

        /// <summary>
        /// The GetRecursion.
        /// </summary>
        /// <param name="strQual">The strQual<see cref="string"/>.</param>
        /// <param name="strMat">The strMat<see cref="string"/>.</param>
        /// <param name="checkAltTag">The checkAltTag<see cref="bool"/>.</param>
        /// <returns>The <see cref="PimsRecursion"/>.</returns>
        public PimsRecursion GetRecursion(string strQual, string strMat, bool checkAltTag)
        {
            // The result stays null if neither lookup finds a recursion, and callers must be ready
            // for that.
            PimsRecursion rec = null;

            // When checkAltTag is set and strMat has an alternate tag, the name is built from the
            // alternate's material name. For example, quality "SUL" on material "A" whose
            // alternate points to "B" first tries nameConcat("Q", "SUL", "B").
            if (checkAltTag && m_Tags.AltMatTags(strMat) != null)
            {
                rec = m_Tags.GetRecursion(nameConcat("Q", strQual, m_Tags.AltMatTags(strMat).Material.Name));
            }

            // Falls back to the name built from strMat itself when there is no alternate, when
            // checkAltTag is false, or when the alternate name finds nothing.
            if (rec == null)
            {
                rec = m_Tags.GetRecursion(nameConcat("Q", strQual, strMat));
            }

            return rec;
        }

        /// <summary>
        /// The AddTags.
        /// </summary>
        public virtual void AddTags()
        {
            // Each table is tagged in the form returned by GetTable for MainModel.m_CurrentCase,
            // not in the rawTable form being enumerated.
            PimsTable table;
            foreach (PimsTable rawTable in this.Tables)
            {
                table = GetTable(rawTable.TableName, MainModel.m_CurrentCase);
                table.AddTags();
            }

            // Child models are tagged after this model's tables. Because AddTags is virtual, each
            // call runs the override of the child's runtime type, and any child with its own
            // ModelTagList recurses further.
            foreach (PimsModel modelData in Tags.ModelTagList)
            {
                modelData.AddTags();
            }
        }

        /// <summary>
        /// The RestoreTags.
        /// </summary>
        public void RestoreTags()
        {
            // A global model first rebuilds the tags of every child model, then its own tags,
            // using its own tableModified names for both.
            if (IsGlobal)
            {
                // Restore the tags on all of the child objects
                foreach (PimsModel childObject in Tags.ModelTagList)
                {
                    // The child is given this model's modified table names, not a list of its own,
                    // so children are rebuilt only for tables changed on the global model.
                    foreach (string tableName in this.tableModified)
                    {
                        // Removal must come before adding: tags that only this table referenced
                        // are dropped, and then only what the table still produces is created
                        // again. Reversing the order would delete tags that were just re-added.
                        childObject.RemoveTableTags(tableName);
                        childObject.AddTableTags(tableName);
                    }
                }
            }

            // Runs for global and non-global models alike, so a non-global model rebuilds only its
            // own tags.
            foreach (string tableName in this.tableModified)
            {
                RemoveTableTags(tableName);
                AddTableTags(tableName);
            }
        }

        /// <summary>
        /// The AddTableTags.
        /// </summary>
        /// <param name="sTableName">The sTableName<see cref="string"/>.</param>
        private void AddTableTags(string sTableName)
        {
            PimsTable table;

            // Case 0 is passed here, while AddTags uses MainModel.m_CurrentCase, so a rebuild
            // after RestoreTags draws on the case-0 form of each table.
            table = this.GetTable(sTableName, 0);
            // A table name that no longer resolves is skipped, so its tags stay removed once
            // RemoveTableTags has run.
            if (table != null)
            {
                table.AddTags();
            }

            return;
        }

        /// <summary>
        /// The RemoveTableTags.
        /// </summary>
        /// <param name="sTableName">The sTableName<see cref="string"/>.</param>
        private void RemoveTableTags(string sTableName)
        {
            // Material, quality, capacity and utility tags are handled alike: the table name is
            // removed from every tag's reference list, and tags left with no references are then
            // deleted. Tags are gathered first and deleted in a second loop so that each
            // collection is not changed while it is being enumerated.
            List<PimsMaterial> removeList = new List<PimsMaterial>();
            foreach (PimsMaterial removeItem in this.Tags.MaterialList)
            {
                // For example, a material referenced by tables BUY and SELL keeps one reference
                // after SELL is removed and survives. When BUY is removed later its count reaches
                // 0 and the material is deleted.
                removeItem.TableReferenceList.Remove(sTableName);
                if (removeItem.TableReferenceList.Count == 0)
                {
                    removeList.Add(removeItem);
                }
            }

            foreach (PimsMaterial removeItem in removeList)
            {
                // Deletion goes by name through Tags.RemoveMaterial rather than by removing the
                // list entry directly, so whatever the tag store keeps alongside the list is
                // updated with it.
                this.Tags.RemoveMaterial(removeItem.Name);
            }

            removeList.Clear();

            // Same two-phase pattern for qualities, including ones that reached zero references
            // before this call, since the test looks only at the count after removal.
            List<PimsQuality> removeQList = new List<PimsQuality>();
            foreach (PimsQuality removeItem in this.Tags.QualityList)
            {
                removeItem.TableReferenceList.Remove(sTableName);
                if (removeItem.TableReferenceList.Count == 0)
                {
                    removeQList.Add(removeItem);
                }
            }

            foreach (PimsQuality removeItem in removeQList)
            {
                this.Tags.RemoveQuality(removeItem.Name);
            }

            removeQList.Clear();

            // Process Capacity tags
            List<PimsCapacity> removeCList = new List<PimsCapacity>();
            // Capacities follow the same rule. A capacity whose reference list never held
            // sTableName is still deleted if its list is empty.
            foreach (PimsCapacity removeItem in this.Tags.CapacityList)
            {
                removeItem.TableReferenceList.Remove(sTableName);
                if (removeItem.TableReferenceList.Count == 0)
                {
                    removeCList.Add(removeItem);
                }
            }

            foreach (PimsCapacity removeItem in removeCList)
            {
                this.Tags.RemoveCapacity(removeItem.Name);
            }

            removeCList.Clear();

            // Process Utility tags
            List<PimsUtility> removeUList = new List<PimsUtility>();
            // Utilities are the last of the four tag kinds this method handles. Tags kept in other
            // collections, such as ModelTagList or DepotTagList, are not touched here.
            foreach (PimsUtility removeItem in this.Tags.UtilityList)
            {
                removeItem.TableReferenceList.Remove(sTableName);
                if (removeItem.TableReferenceList.Count == 0)
                {
                    removeUList.Add(removeItem);
                }
            }

            foreach (PimsUtility removeItem in removeUList)
            {
                this.Tags.RemoveUtility(removeItem.Name);
            }

            removeUList.Clear();

            return;
        }

        /// <summary>
        /// The ClearTags.
        /// </summary>
        public void ClearTags()
        {
            // Each list is cleared together with its matching hash so enumeration and lookup by
            // name stay in agreement. Unlike RemoveTableTags, no table references are consulted
            // and every tag goes.
            this.Tags.MaterialList.Clear();
            this.Tags.MaterialHash.Clear();

            this.Tags.UtilityList.Clear();
            this.Tags.UtilityHash.Clear();

            this.Tags.CapacityList.Clear();
            this.Tags.CapacityHash.Clear();

            this.Tags.QualityList.Clear();
            this.Tags.QualityHash.Clear();

            // The same four list and hash pairs are cleared on each child model's own tag store,
            // one level deep; grandchildren in a child's ModelTagList are not visited here.
            foreach (PimsModel MgO in this.Tags.ModelTagList)
            {
                MgO.Tags.MaterialList.Clear();
                MgO.Tags.MaterialHash.Clear();

                MgO.Tags.UtilityList.Clear();
                MgO.Tags.UtilityHash.Clear();

                MgO.Tags.CapacityList.Clear();
                MgO.Tags.CapacityHash.Clear();

                MgO.Tags.QualityList.Clear();
                MgO.Tags.QualityHash.Clear();
            }

            // Depots have their own tag stores, and they are wiped in the same way as the child
            // models.
            foreach (PimsDepot Depot in this.Tags.DepotTagList)
            {
                Depot.Tags.MaterialList.Clear();
                Depot.Tags.MaterialHash.Clear();

                Depot.Tags.UtilityList.Clear();
                Depot.Tags.UtilityHash.Clear();

                Depot.Tags.CapacityList.Clear();
                Depot.Tags.CapacityHash.Clear();

                Depot.Tags.QualityList.Clear();
                Depot.Tags.QualityHash.Clear();
            }

            return;
        }

        // This method reports an error if certain material tags are used before being defined
        /// <summary>
        /// The CheckMaterialTags.
        /// </summary>
        public void CheckMaterialTags()
        {
            // The check runs only when the model has a CRDCUTS table; without one the method does
            // nothing.
            PimsTable CUTS = this.GetTable("CRDCUTS");

            if (CUTS != null)
            {
                // Ends as the largest count of non-TYPE columns found on any pool row. Since every
                // pool row counts the same column list, the value is either 0 or that column
                // count.
                int maxCombPoolTypes = 0;

                // Without a TYPE column no row can be a pool row, the maximum stays 0, and no
                // material is checked.
                PimsTableColumn typeColumn = CUTS.Columns["TYPE"];

                if (typeColumn != null)
                {
                    foreach (PimsTableRow tRow in CUTS.Rows.RowList)
                    {
                        // Reset for each row so rows that are not pool rows contribute 0.
                        int numberCombPoolTypes = 0;

                        // Only rows whose TYPE value equals 4 or 34 are counted; any other value
                        // leaves the count at 0.
                        if ((tRow[typeColumn] == 4 /* POOL */) ||
                            (tRow[typeColumn] == 34 /* POOLD */))
                        {
                            foreach (PimsTableColumn column in CUTS.Columns.ColumnList)
                            {
                                // Names starting with "TYPE" are left out, compared
                                // case-sensitively under englishCulture. For example, columns
                                // TYPE, A, B and C give a count of 3 for each pool row.
                                if (!column.Name.StartsWith("TYPE", false, this.englishCulture))
                                {
                                    numberCombPoolTypes++;
                                }
                            }
                        }

                        // The running maximum keeps the largest row count, so one pool row is
                        // enough to enable the material check.
                        if (numberCombPoolTypes > maxCombPoolTypes)
                        {
                            maxCombPoolTypes = numberCombPoolTypes;
                        }
                    }
                }

                // Materials are checked only when at least one pool row exists.
                if (maxCombPoolTypes > 0)
                {
                    foreach (PimsMaterial Material in this.Tags.MaterialList)
                    {
                        // Index runs from 0 to maxCombPoolTypes - 1, so upChar and dnChar must
                        // each hold at least that many entries or the indexing below throws.
                        for (int index = 0; index < maxCombPoolTypes; ++index)
                        {
                            // The last character of the material name is compared with the up and
                            // down characters at each index. A material matching at more than one
                            // index gets one message per match.
                            if ((this.m_keyTable.upChar[index].ToString() == Material.Name.Substring(Material.Name.Length - 1)) ||
                                (this.m_keyTable.dnChar[index].ToString() == Material.Name.Substring(Material.Name.Length - 1)))
                            {
                                int ict = 0;
                                // The table names that reference the material are copied, in
                                // enumeration order, into an array sized to the reference count
                                // for the message.
                                string[] sTag = new string[Material.TableReferenceList.Count];
                                foreach (string tableName in Material.TableReferenceList)
                                {
                                    sTag[ict] = tableName;
                                    ict++;
                                }

                                // The warning carries those table names and the material name as
                                // its arguments, under the IDS_W913 id.
                                PimsMessage message = new PimsMessage("IDS_W913", sTag, "", "", new string[] { Material.Name });
                                // Messages are queued on the session-wide singleton and the loop
                                // goes on, so one call can add many warnings without stopping.
                                PimsSession.Singleton.PimsMessages.Add(message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the BUY.
        /// </summary>
        public PimsTable BUY
        {
            // This accessor, like every table property in this file, calls GetTable with a fixed
            // name on each read and caches nothing, so it returns null whenever the model has no
            // table by that name.
            get
            {
                return this.GetTable("BUY");
            }
        }

        /// <summary>
        /// Gets the SELL.
        /// </summary>
        public PimsTable SELL
        {
            get
            {
                return this.GetTable("SELL");
            }
        }

        /// <summary>
        /// Gets the DISABLE.
        /// </summary>
        public PimsTable DISABLE
        {
            get
            {
                return this.GetTable("DISABLE");
            }
        }

        /// <summary>
        /// Gets the TABLIB.
        /// </summary>
        public PimsTable TABLIB
        {
            get
            {
                return this.GetTable("TABLIB");
            }
        }

        /// <summary>
        /// Gets the SETUP.
        /// </summary>
        public PimsTable SETUP
        {
            get
            {
                return this.GetTable("SETUP");
            }
        }

        /// <summary>
        /// Gets the BLNPROP.
        /// </summary>
        public PimsTable BLNPROP
        {
            get
            {
                return this.GetTable("BLNPROP");
            }
        }

        /// <summary>
        /// Gets the NLPROP.
        /// </summary>
        public PimsTable NLPROP
        {
            get
            {
                return this.GetTable("NLPROP");
            }
        }

        /// <summary>
        /// Gets the SUBMODS.
        /// </summary>
        public PimsTable SUBMODS
        {
            get
            {
                // Like the others, SUBMODS hands back whatever GetTable finds at the moment of the
                // read; changes to the model's tables show on the next access.
                return this.GetTable("SUBMODS");
            }
        }

        /// <summary>
        /// Gets the ASSAYLIB.
        /// </summary>
        public PimsTable ASSAYLIB
        {
            get
            {
                return this.GetTable("ASSAYLIB");
            }
        }

        /// <summary>
        /// Gets the UTILBUY.
        /// </summary>
        public PimsTable UTILBUY
        {
            get
            {
                return this.GetTable("UTILBUY");
            }
        }

        /// <summary>
        /// Gets the UTILSEL.
        /// </summary>
        public PimsTable UTILSEL
        {
            get
            {
                return this.GetTable("UTILSEL");
            }
        }

        /// <summary>
        /// Gets the UNITS.
        /// </summary>
        public PimsTable UNITS
        {
            get
            {
                return this.GetTable("UNITS");
            }
        }

        /// <summary>
        /// Gets the CAPS.
        /// </summary>
        public PimsTable CAPS
        {
            get
            {
                return this.GetTable("CAPS");
            }
        }

        /// <summary>
        /// Gets the BLENDS.
        /// </summary>
        public PimsTable BLENDS
        {
            get
            {
                return this.GetTable("BLENDS");
            }
        }

        /// <summary>
        /// Gets the BLNMIX.
        /// </summary>
        public PimsTable BLNMIX
        {
            get
            {
                return this.GetTable("BLNMIX");
            }
        }

        /// <summary>
        /// Gets the BLNSPEC.
        /// </summary>
        public PimsTable BLNSPEC
        {
            get
            {
                return this.GetTable("BLNSPEC");
            }
        }

        /// <summary>
        /// Gets the BLNCAP.
        /// </summary>
        public PimsTable BLNCAP
        {
            get
            {
                return this.GetTable("BLNCAP");
            }
        }

        /// <summary>
        /// Gets the WSPECS.
        /// </summary>
        public PimsTable WSPECS
        {
            get
            {
                return this.GetTable("WSPECS");
            }
        }

        /// <summary>
        /// Gets the SCALE.
        /// </summary>
        public PimsTable SCALE
        {
            get
            {
                return this.GetTable("SCALE");
            }
        }

        /// <summary>
        /// Gets the ADDITIVE.
        /// </summary>
        public PimsTable ADDITIVE
        {
            get
            {
                return this.GetTable("ADDITIVE");
            }
        }

        /// <summary>
        /// Gets the ADDLEVS.
        /// </summary>
        public PimsTable ADDLEVS
        {
            get
            {
                return this.GetTable("ADDLEVS");
            }
        }

        /// <summary>
        /// Gets the RECURSE.
        /// </summary>
        public PimsTable RECURSE
        {
            get
            {
                // RECURSE is found by name like the rest; GetRecursion above does not use this
                // table and goes through m_Tags instead.
                return this.GetTable("RECURSE");
            }
        }

        /// <summary>
        /// Gets the PGUESS.
        /// </summary>
        public PimsTable PGUESS
        {
            get
            {
                return this.GetTable("PGUESS");
            }
        }

        /// <summary>
        /// Gets the PDIST.
        /// </summary>
        public PimsTable PDIST
        {
            get
            {
                return this.GetTable("PDIST");
            }
        }

        /// <summary>
        /// Gets the NONLIN.
        /// </summary>
        public PimsTable NONLIN
        {
            get
            {
                return this.GetTable("NONLIN");
            }
        }

        /// <summary>
        /// Gets the CURVE.
        /// </summary>
        public PimsTable CURVE
        {
            get
            {
                return this.GetTable("CURVE");
            }
        }

        /// <summary>
        /// Gets the PCALC.
        /// </summary>
        public PimsTable PCALC
        {
            get
            {
                return this.GetTable("PCALC");
            }
        }

        /// <summary>
        /// Gets the INDEX.
        /// </summary>
        public PimsTable INDEX
        {
            get
            {
                return this.GetTable("INDEX");
            }
        }

        /// <summary>
        /// Gets the REPORT.
        /// </summary>
        public PimsTable REPORT
        {
            get
            {
                return this.GetTable("REPORT");
            }
        }

        /// <summary>
        /// Gets the ROWS.
        /// </summary>
        public PimsTable ROWS
        {
            get
            {
                return this.GetTable("ROWS");
            }
        }

        /// <summary>
        /// Gets the RATIO.
        /// </summary>
        public PimsTable RATIO
        {
            get
            {
                return this.GetTable("RATIO");
            }
        }

        /// <summary>
        /// Gets the BOUNDS.
        /// </summary>
        public PimsTable BOUNDS
        {
            get
            {
                return this.GetTable("BOUNDS");
            }
        }

        /// <summary>
        /// Gets the ALTTAGS.
        /// </summary>
        public PimsTable ALTTAGS
        {
            get
            {
                // ALTTAGS is read the same way, while GetRecursion reaches alternate tags through
                // m_Tags.AltMatTags.
                return this.GetTable("ALTTAGS");
            }
        }

        /// <summary>
        /// Gets the PBONUS.
        /// </summary>
        public PimsTable PBONUS
        {
            get
            {
                return this.GetTable("PBONUS");
            }
        }

        /// <summary>
        /// Gets the PTRANS.
        /// </summary>
        public PimsTable PTRANS
        {
            get
            {
                return this.GetTable("PTRANS");
            }
        }

        /// <summary>
        /// Gets the SWING.
        /// </summary>
        public PimsTable SWING
        {
            get
            {
                return this.GetTable("SWING");
            }
        }

        /// <summary>
        /// Gets the GROUPS.
        /// </summary>
        public PimsTable GROUPS
        {
            get
            {
                return this.GetTable("GROUPS");
            }
        }

        /// <summary>
        /// Gets the PRNTABS.
        /// </summary>
        public PimsTable PRNTABS
        {
            get
            {
                return this.GetTable("PRNTABS");
            }
        }

        /// <summary>
        /// Gets the INTERACT.
        /// </summary>
        public PimsTable INTERACT
        {
            get
            {
                return this.GetTable("INTERACT");
            }
        }

        /// <summary>
        /// Gets the MIP.
        /// </summary>
        public PimsTable MIP
        {
            get
            {
                return this.GetTable("MIP");
            }
        }

        /// <summary>
        /// Gets the BLNTARG.
        /// </summary>
        public PimsTable BLNTARG
        {
            get
            {
                return this.GetTable("BLNTARG");
            }
        }

        /// <summary>
        /// Gets the PSPAN.
        /// </summary>
        public PimsTable PSPAN
        {
            get
            {
                return this.GetTable("PSPAN");
            }
        }

        /// <summary>
        /// Gets the PBLNPER.
        /// </summary>
        public PimsTable PBLNPER
        {
            get
            {
                return this.GetTable("PBLNPER");
            }
        }

        /// <summary>
        /// Gets the PBLNMIX.
        /// </summary>
        public PimsTable PBLNMIX
        {
            get
            {
                return this.GetTable("PBLNMIX");
            }
        }

        /// <summary>
        /// Gets the PBLNSPEC.
        /// </summary>
        public PimsTable PBLNSPEC
        {
            get
            {
                return this.GetTable("PBLNSPEC");
            }
        }

        /// <summary>
        /// Gets the GBLNSPEC.
        /// </summary>
        public PimsTable GBLNSPEC
        {
            get
            {
                return this.GetTable("GBLNSPEC");
            }
        }

        /// <summary>
        /// Gets the ACCUQUAL.
        /// </summary>
        public PimsTable ACCUQUAL
        {
            get
            {
                return this.GetTable("ACCUQUAL");
            }
        }

        /// <summary>
        /// Gets the SKEDLINK.
        /// </summary>
        public PimsTable SKEDLINK
        {
            get
            {
                return this.GetTable("SKEDLINK");
            }
        }

        /// <summary>
        /// Gets the CRDDISTL.
        /// </summary>
        public PimsTable CRDDISTL
        {
            get
            {
                return this.GetTable("CRDDISTL");
            }
        }

        /// <summary>
        /// Gets the CRDCUTS.
        /// </summary>
        public PimsTable CRDCUTS
        {
            get
            {
                // Uses the same "CRDCUTS" name as the lookup in CheckMaterialTags, so both always
                // reach the same table.
                return this.GetTable("CRDCUTS");
            }
        }

        /// <summary>
        /// Gets the CRDPOOLS.
        /// </summary>
        public PimsTable CRDPOOLS
        {
            get
            {
                return this.GetTable("CRDPOOLS");
            }
        }

        /// <summary>
        /// Gets the ASSAYS.
        /// </summary>
        public PimsTable ASSAYS
        {
            get
            {
                // ASSAYS, ASSAY2 and ASSAY3 are separate names, and each lookup is independent of
                // the others.
                return this.GetTable("ASSAYS");
            }
        }

        /// <summary>
        /// Gets the ASSAY2.
        /// </summary>
        public PimsTable ASSAY2
        {
            get
            {
                return this.GetTable("ASSAY2");
            }
        }

        /// <summary>
        /// Gets the ASSAY3.
        /// </summary>
        public PimsTable ASSAY3
        {
            get
            {
                return this.GetTable("ASSAY3");
            }
        }

        /// <summary>
        /// Gets the NCRDCUTS.
        /// </summary>
        public PimsTable NCRDCUTS
        {
            get
            {
                return this.GetTable("NCRDCUTS");
            }
        }

        /// <summary>
        /// Gets the NCUTPOOL.
        /// </summary>
        public PimsTable NCUTPOOL
        {
            get
            {
                return this.GetTable("NCUTPOOL");
            }
        }

        /// <summary>
        /// Gets the NCRDROWS.
        /// </summary>
        public PimsTable NCRDROWS
        {
            get
            {
                return this.GetTable("NCRDROWS");
            }
        }

        /// <summary>
        /// Gets the TESTRUN.
        /// </summary>
        public PimsTable TESTRUN
        {
            get
            {
                return this.GetTable("TESTRUN");
            }
        }

        /// <summary>
        /// Gets the MICROCUT.
        /// </summary>
        public PimsTable MICROCUT
        {
            get
            {
                return this.GetTable("MICROCUT");
            }
        }

        /// <summary>
        /// Gets the ATMDISTL.
        /// </summary>
        public PimsTable ATMDISTL
        {
            get
            {
                return this.GetTable("ATMDISTL");
            }
        }

        /// <summary>
        /// Gets the VACDISTL.
        /// </summary>
        public PimsTable VACDISTL
        {
            get
            {
                return this.GetTable("VACDISTL");
            }
        }

        /// <summary>
        /// Gets the RFG.
        /// </summary>
        public PimsTable RFG
        {
            get
            {
                return this.GetTable("RFG");
            }
        }

        /// <summary>
        /// Gets the PCALCB.
        /// </summary>
        public PimsTable PCALCB
        {
            get
            {
                return this.GetTable("PCALCB");
            }
        }

        /// <summary>
        /// Gets the VPOOL.
        /// </summary>
        public PimsTable VPOOL
        {
            get
            {
                return this.GetTable("VPOOL");
            }
        }

        /// <summary>
        /// Gets the PROPRNG.
        /// </summary>
        public PimsTable PROPRNG
        {
            get
            {
                return this.GetTable("PROPRNG");
            }
        }

        /// <summary>
        /// Gets the CRDTANKS.
        /// </summary>
        public PimsTable CRDTANKS
        {
            get
            {
                return this.GetTable("CRDTANKS");
            }
        }

        /// <summary>
        /// Gets the CRDALLOC.
        /// </summary>
        public PimsTable CRDALLOC
        {
            get
            {
                return this.GetTable("CRDALLOC");
            }
        }

        /// <summary>
        /// Gets the UPOOL.
        /// </summary>
        public PimsTable UPOOL
        {
            get
            {
                return this.GetTable("UPOOL");
            }
        }

        /// <summary>
        /// Gets the CRDQUAL.
        /// </summary>
        public PimsTable CRDQUAL
        {
            get
            {
                return this.GetTable("CRDQUAL");
            }
        }

        /// <summary>
        /// Gets the CRDPCALC.
        /// </summary>
        public PimsTable CRDPCALC
        {
            get
            {
                return this.GetTable("CRDPCALC");
            }
        }

        /// <summary>
        /// Gets the CRDMIX.
        /// </summary>
        public PimsTable CRDMIX
        {
            get
            {
                return this.GetTable("CRDMIX");
            }
        }

        /// <summary>
        /// Gets the CRDBLEND.
        /// </summary>
        public PimsTable CRDBLEND
        {
            get
            {
                return this.GetTable("CRDBLEND");
            }
        }

        /// <summary>
        /// Gets the NEWCUT.
        /// </summary>
        public PimsTable NEWCUT
        {
            get
            {
                return this.GetTable("NEWCUT");
            }
        }

        /// <summary>
        /// Gets the ABML.
        /// </summary>
        public PimsTable ABML
        {
            get
            {
                // ABML and the related names below are each looked up on their own; the presence
                // of one says nothing about the others.
                return this.GetTable("ABML");
            }
        }

        /// <summary>
        /// Gets the ABMLMAP.
        /// </summary>
        public PimsTable ABMLMAP
        {
            get
            {
                return this.GetTable("ABMLMAP");
            }
        }

        /// <summary>
        /// Gets the ABMLOPT.
        /// </summary>
        public PimsTable ABMLOPT
        {
            get
            {
                return this.GetTable("ABMLOPT");
            }
        }

        /// <summary>
        /// Gets the ABMLSUBF.
        /// </summary>
        public PimsTable ABMLSUBF
        {
            get
            {
                return this.GetTable("ABMLSUBF");
            }
        }

        /// <summary>
        /// Gets the INITSUSC.
        /// </summary>
        public PimsTable INITSUSC
        {
            get
            {
                return this.GetTable("INITSUSC");
            }
        }

        /// <summary>
        /// Gets the PERIODS.
        /// </summary>
        public PimsTable PERIODS
        {
            get
            {
                return this.GetTable("PERIODS");
            }
        }

        /// <summary>
        /// Gets the PINV.
        /// </summary>
        public PimsTable PINV
        {
            get
            {
                return this.GetTable("PINV");
            }
        }

        /// <summary>
        /// Gets the GASES.
        /// </summary>
        public PimsTable GASES
        {
            get
            {
                return this.GetTable("GASES");
            }
        }

        /// <summary>
        /// Gets the GASPLANT.
        /// </summary>
        public PimsTable GASPLANT
        {
            get
            {
                return this.GetTable("GASPLANT");
            }
        }

        /// <summary>
        /// Gets the PROCLIM.
        /// </summary>
        public PimsTable PROCLIM
        {
            get
            {
                return this.GetTable("PROCLIM");
            }
        }

        /// <summary>
        /// Gets the DEMALLOC.
        /// </summary>
        public PimsTable DEMALLOC
        {
            get
            {
                return this.GetTable("DEMALLOC");
            }
        }

        /// <summary>
        /// Gets the DEMAND.
        /// </summary>
        public PimsTable DEMAND
        {
            get
            {
                return this.GetTable("DEMAND");
            }
        }

        /// <summary>
        /// Gets the DEPOTS.
        /// </summary>
        public PimsTable DEPOTS
        {
            get
            {
                // DEPOTS is a table lookup by name, separate from the depot objects in
                // Tags.DepotTagList that ClearTags empties.
                return this.GetTable("DEPOTS");
            }
        }

        /// <summary>
        /// Gets the DINV.
        /// </summary>
        public PimsTable DINV
        {
            get
            {
                return this.GetTable("DINV");
            }
        }

        /// <summary>
        /// Gets the GSUPPLY.
        /// </summary>
        public PimsTable GSUPPLY
        {
            get
            {
                return this.GetTable("GSUPPLY");
            }
        }

        /// <summary>
        /// Gets the MARKETS.
        /// </summary>
        public PimsTable MARKETS
        {
            get
            {
                return this.GetTable("MARKETS");
            }
        }

        /// <summary>
        /// Gets the MODELS.
        /// </summary>
        public PimsTable MODELS
        {
            get
            {
                // MODELS is a table fetched by name, distinct from the child model objects in
                // Tags.ModelTagList that the tag methods walk.
                return this.GetTable("MODELS");
            }
        }

        /// <summary>
        /// Gets the MODES.
        /// </summary>
        public PimsTable MODES
        {
            get
            {
                return this.GetTable("MODES");
            }
        }

        /// <summary>
        /// Gets the SUPPLY.
        /// </summary>
        public PimsTable SUPPLY
        {
            get
            {
                return this.GetTable("SUPPLY");
            }
        }

        /// <summary>
        /// Gets the TRANSFER.
        /// </summary>
        public PimsTable TRANSFER
        {
            get
            {
                return this.GetTable("TRANSFER");
            }
        }

        /// <summary>
        /// Gets the PLANTGRP.
        /// </summary>
        public PimsTable PLANTGRP
        {
            get
            {
                return this.GetTable("PLANTGRP");
            }
        }

        /// <summary>
        /// Gets the MARKTGRP.
        /// </summary>
        public PimsTable MARKTGRP
        {
            get
            {
                return this.GetTable("MARKTGRP");
            }
        }

        /// <summary>
        /// Gets the LOCTAGS.
        /// </summary>
        public PimsTable LOCTAGS
        {
            get
            {
                return this.GetTable("LOCTAGS");
            }
        }

        /// <summary>
        /// Gets the EXPERT.
        /// </summary>
        public PimsTableThirdNorm EXPERT
        {
            get
            {
                // The explicit cast passes a null result through as null but throws
                // InvalidCastException if an EXPERT table exists and is not a PimsTableThirdNorm.
                return (PimsTableThirdNorm)this.GetTable("EXPERT");
            }
        }
    }
}
