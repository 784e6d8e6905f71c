/*
 * Parses, checks and converts a table of constraint rows for a planning model into equations and
 * variables of an XLP matrix. LoadSystemKeys first fills the row and column key collections.
 * ParseRowTag and ParseColumnTag use them to split each name into typed tag fields, taken from
 * pre-split fields when ExtendedTags is on, or from prefix matches and fixed three-character
 * slices when it is off. AddGlobalTags registers the material, capacity and utility tags of the
 * rows with the model. Validate edits the table in place: it adds helper columns and rows, moves
 * Sx entries to other tables, removes rejected rows and columns, and calls ParseRowColTags again
 * when it adds slack rows. Generate then walks the rows along one of several naming and
 * periodicity paths, using CreateLinearNonzero and ReplacePeriod for coefficients and
 * period-specific variable names.
 */
using System;
using System.Collections;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// PimsTableROWS represents a ROWS type table in a PimsModelData like PPimsModel
    /// </summary>
    class PimsTableROWS : PimsTableStandard
    {
        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="Model">Reference to PimsModel</param>
        /// <param name="Data">2-d array of data to initilalize entries. </param>
        public PimsTableROWS(PimsModel Model, Array Data)
            : base(Model, "ROWS", Data) { }

        /// <summary>
        /// Protected constructor.  Only used by table cloning routines.
        /// </summary>
        protected PimsTableROWS()
        {
        }

        /// <summary>
        /// Replicates the table in memory.  All content is duplicated.  Used for scenario modeling
        /// </summary>
        /// <param name="replicaName">Name of table</param>
        /// <returns></returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // The blank PimsTableROWS comes from the protected constructor and goes into m_Clone
            // before the base call. base.ReplicateTable receives nothing but the replica name, so
            // m_Clone has to be assigned first.
            m_Clone = new PimsTableROWS();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Load system keys table with pre-assigned tags.  The system row keys table is what is used
        /// to parse row names in the tag parsing stage.  Row tags are reconstructed from the system
        /// row keys table.
        /// </summary>
        public override void LoadSystemKeys()
        {
            // Fill system column keys hash table. 
            // This is a hash table, not an ArrayList. However, it is constructed
            // as an ArrayList for easier coding.
            ArrayList aKeys = new ArrayList();

            // Each number added below is a position in m_ParentModel.Keys. The key string at that
            // position is registered with the number as its value, and that number later becomes
            // ColumnTypeCode or RowTypeCode. Index 13 appears both in this column list and in the
            // row list further down, so the same key string serves as a column key and as a row
            // key.
            aKeys.Add(73);
            aKeys.Add(23);
            aKeys.Add(22);
            aKeys.Add(11);
            aKeys.Add(13);
            aKeys.Add(74);
            aKeys.Add(75);
            aKeys.Add(144);

            // The indexes are boxed ints in the ArrayList, so the foreach unboxes each one. The
            // same int is stored as the hash value, and ParseColumnTag casts it back with (int)
            // when it sets ColumnTypeCode.
            foreach (int i in aKeys)
            {
                // m_ParentModel.Keys must already hold an entry at every index listed above before
                // this runs. The strings found there become the keys that ParseColumnTag and
                // Validate test with ContainsKey and StartsWith.
                systemColumnKeys.Add(m_ParentModel.Keys[i], i);
            }

            // row keys are generated as an ArrayList since we sort the keys.
            // We have to sort them by length as well as string rules to make sure keys like
            // DMINmon can be parsed correctly. Keys with longer matches
            // have to be searched for first so they take precedence. Longer keys
            // are in lowercase and appear lower in the sorting stack.  To deal with this, a 
            // sorted array List is generated which is the reverse by string type of a non-sortable
            // Sorted List
            aKeys.Clear();
            // Clearing and reusing aKeys keeps the column indexes out of this second list. Most of
            // the type codes listed here have a case in the ParseRowTag switches; 26 and 13 have
            // none, so rows of those types get only their key field and no tag lists.
            aKeys.Add(26);
            aKeys.Add(42);
            aKeys.Add(45);
            aKeys.Add(33);
            aKeys.Add(40);
            aKeys.Add(48);
            aKeys.Add(5);
            aKeys.Add(13);
            aKeys.Add(19);
            aKeys.Add(14);
            aKeys.Add(10);
            aKeys.Add(27);
            aKeys.Add(25);
            aKeys.Add(47);
            aKeys.Add(32);
            aKeys.Add(62);

            // Each row key goes into systemRowKeys, which maps the key string to its type code,
            // and also into the plain list sortedSystemRowKeys, which the prefix scan in
            // ParseRowTag walks in order.
            foreach (int i in aKeys)
            {
                systemRowKeys.Add(m_ParentModel.Keys[i], i);
                sortedSystemRowKeys.Add(m_ParentModel.Keys[i]);
            }

            // REVERSE SORT!
            sortedSystemRowKeys.Sort();
            // After Sort the list is ascending under the default string comparer, so a key that
            // extends another key sorts after it; Reverse then puts the longer one first. With
            // hypothetical keys A and AB the order becomes AB, A, and a name AB123 is claimed by
            // AB before A is tried. Keys that are not prefixes of one another get no length
            // guarantee from this order.
            sortedSystemRowKeys.Reverse();
        }

        /// <summary>
        /// Translate a row tag using the data in the import mapping table and look up table.
        /// </summary>
        /// <param name="pRow">PimsTableRow in overall PimsTable collection</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // In extended mode, Field[0] must already hold the system key when the base call
            // returns, because the code below reads it without adding it. In the other mode the
            // fields are appended below, and their order sets the indexes used later: Field[0] is
            // the key, then the type tags, then the period or plant characters.
            base.ParseRowTag(pRow);

            if (MainModel.Settings.ExtendedTags)
            {
                // Field[0] is stored as the system key even when it is not a known row key. The
                // lookup below then yields null and the row gets no type code or tags from this
                // branch.
                pRow.SystemKey.Value = pRow.Field[0];
                object rTypeCode = systemRowKeys[pRow.SystemKey.Value];
                // A null lookup result leaves the row with only its SystemKey value. In extended
                // mode this method adds no period or plant tags in any case, so those must come
                // from elsewhere.
                if (rTypeCode != null)
                {
                    pRow.RowTypeCode = (int)rTypeCode;
                    switch ((int)rTypeCode)
                    {
                        // With extended tags the tags are already separate fields, so each case
                        // only copies them into the typed tag lists. Each field a case reads must
                        // exist, for example Field[2] for the two-tag types.
                        case 33:
                        case 42:
                        case 45:
                            // first tag is material
                            pRow.Material.Add(pRow.Field[1]);
                            break;

                        // Code 40 rows carry a single utility tag in Field[1].
                        case 40:
                            // first tag is utility
                            pRow.Utility.Add(pRow.Field[1]);
                            break;

                        // Codes 10, 14 and 19 take two user tags, read from Field[1] and Field[2]
                        // in that order.
                        case 10:
                        case 14:
                        case 19:
                            // first tag is user
                            pRow.User.Add(pRow.Field[1]);
                            pRow.User.Add(pRow.Field[2]);
                            break;

                        // Codes 25 and 47, like code 32 below, read a quality tag from Field[1]
                        // followed by a material tag from Field[2].
                        case 25:
                        case 47:
                            pRow.Quality.Add(pRow.Field[1]);
                            pRow.Material.Add(pRow.Field[2]);
                            break;

                        // Code 5 carries one capacity tag and an optional user tag, which is taken
                        // only when exactly three fields exist.
                        case 5:
                            pRow.Capacity.Add(pRow.Field[1]);
                            if (pRow.Field.Count == 3)
                                pRow.User.Add(pRow.Field[2]);
                            break;

                        // Codes 48 and 62 differ only in taking one or two user tags.
                        case 48:
                            pRow.User.Add(pRow.Field[1]);
                            break;
                        case 62:
                            pRow.User.Add(pRow.Field[1]);
                            pRow.User.Add(pRow.Field[2]);
                            break;
                        case 32:
                            pRow.Quality.Add(pRow.Field[1]);
                            pRow.Material.Add(pRow.Field[2]);
                            break;
                        // Code 27 adds its second field to SystemKey, and it takes a third field
                        // as a user tag only when exactly four fields exist. In this branch
                        // Field[1] is recorded as a user tag, while the name-parsing branch below
                        // records the first slice for code 27 as a quality tag.
                        case 27:
                            pRow.User.Add(pRow.Field[1]);
                            pRow.SystemKey.Add(pRow.Field[2]);
                            if (pRow.Field.Count==4)
                                pRow.User.Add(pRow.Field[3]);
                            break;
                    }
                }
            }
            else
            {
                // Without extended tags the whole row name is parsed. The first key in
                // sortedSystemRowKeys that prefixes the name becomes Field[0], and what follows it
                // is sliced into three-character tags.
                string s = pRow.Name;
                foreach (string col in sortedSystemRowKeys)
                {
                    // StartsWith with ignoreCase false and the model's englishCulture compares
                    // case-sensitively, so a key matches only a name that has the same letter
                    // case.
                    if ((s.StartsWith(col, false, m_ParentModel.englishCulture)))
                    {
                        pRow.Field.Add(col);
                        pRow.SystemKey.Value = col;
                        pRow.RowTypeCode = (int)systemRowKeys[col];

                        // Extract rest and world abort on pertinent match.
                        string xrow = pRow.Name.Substring(col.Length);
                        // xrow is the part of the name after the matched key. Example with a
                        // hypothetical four-character key and row name KKKKABCDEF1: xrow is
                        // ABCDEF1, a two-tag type yields Field = key, ABC, DEF, and the trailing 1
                        // is left for the mode tags added further down.
                        switch (pRow.RowTypeCode)
                        {
                            case 33:
                            case 42:
                            case 45:
                                // Single-tag types need at least three characters after the key.
                                // With fewer, the row keeps its type code but gets no tag field,
                                // so Field holds only the key.
                                if (xrow.Length >= 3)
                                {
                                    pRow.Field.Add(xrow.Substring(0, 3));
                                    pRow.Material.Add(pRow.Field[1]);
                                }
                                break;

                            // Code 40 follows the same single-slice rule but fills the utility
                            // list instead of the material list.
                            case 40:
                                if (xrow.Length >= 3)
                                {
                                    pRow.Field.Add(xrow.Substring(0, 3));
                                    pRow.Utility.Add(pRow.Field[1]);
                                }
                                break;

                            case 10:
                            case 14:
                            case 19:
                                // Two-tag types need six characters after the key. With five or
                                // fewer, neither tag is added, not even the first: a remainder
                                // ABCDE gives no tag fields.
                                if (xrow.Length >= 6)
                                {
                                    pRow.Field.Add(xrow.Substring(0, 3));
                                    pRow.Field.Add(xrow.Substring(3, 3));
                                    pRow.User.Add(pRow.Field[1]);
                                    pRow.User.Add(pRow.Field[2]);
                                }
                                break;

                            case 25:
                            case 47:
                                if (xrow.Length >= 6)
                                {
                                    pRow.Field.Add(xrow.Substring(0, 3));
                                    pRow.Field.Add(xrow.Substring(3, 3));
                                    pRow.Quality.Add(pRow.Field[1]);
                                    pRow.Material.Add(pRow.Field[2]);
                                }
                                break;

                            case 5:
                                // Length > 2 is the same test as the >= 3 used by the other
                                // single-tag cases, since lengths are integers.
                                if (xrow.Length > 2)
                                {
                                    pRow.Field.Add(xrow.Substring(0, 3));
                                    pRow.Capacity.Add(pRow.Field[1]);
                                }
                                break;

                            case 48:
                                // Like the other cases, this one checks the remainder's length
                                // before cutting the tag.
                                if (xrow.Length >= 3)
                                {
                                    pRow.Field.Add(xrow.Substring(0, 3));
                                    pRow.User.Add(pRow.Field[1]);
                                }
                                break;

                            case 62:
                                if (xrow.Length >= 6)
                                {
                                    pRow.Field.Add(xrow.Substring(0, 3));
                                    pRow.Field.Add(xrow.Substring(3, 3));
                                    pRow.User.Add(pRow.Field[1]);
                                    pRow.User.Add(pRow.Field[2]);
                                }
                                break;

                            case 32:
                                if (xrow.Length >= 6)
                                {
                                    pRow.Field.Add(xrow.Substring(0, 3));
                                    pRow.Field.Add(xrow.Substring(3, 3));
                                    pRow.Quality.Add(pRow.Field[1]);
                                    pRow.Material.Add(pRow.Field[2]);
                                }
                                break;

                            // Code 27 puts its first slice into the quality list and adds its
                            // second slice to SystemKey, so SystemKey holds the key and that tag
                            // afterwards.
                            case 27:
                                if (xrow.Length >= 6)
                                {
                                    pRow.Field.Add(xrow.Substring(0, 3));
                                    pRow.Field.Add(xrow.Substring(3, 3));
                                    pRow.Quality.Add(pRow.Field[1]);
                                    pRow.SystemKey.Add(pRow.Field[2]);
                                }
                                break;
                        }
                        // Leaving the foreach after the first match means at most one key is
                        // applied per row: the first one, in sortedSystemRowKeys order, that
                        // prefixes the name.
                        break;

                    }
                }
                // A RowTypeCode still at -1 means no key prefixed the name. The whole name then
                // becomes the only field, so Field[0] exists for the row checks in Validate and
                // Generate.
                if (pRow.RowTypeCode == -1)
                    pRow.Field.Add(s);


                // now add in appropriate model level tags.
                // Note, in Global we can have more than one tag (period and plant) at the end!
                string st;
                // Mode tags are single characters at fixed positions counted from the start of the
                // name, whatever fields were added above. Example: in Plant mode the name ABCDEFG2
                // has length 8, so Substring(7, 1) gives 2 as the plant tag; in Temporal mode the
                // same 2 becomes a period tag. A name of 7 or 9 characters gets no tag in either
                // of these two modes.
                switch (MainModel.Settings.PimsMode)
                {
                    case PimsModeType.Plant:
                        if (pRow.Name.Length == 8)
                        {
                            st = pRow.Name.Substring(7, 1);
                            pRow.Field.Add(st);
                            pRow.Plant.Add(st);
                        }
                        break;

                    case PimsModeType.Temporal:
                        if (pRow.Name.Length == 8)
                        {
                            st = pRow.Name.Substring(7, 1);
                            pRow.Field.Add(st);
                            pRow.Period.Add(st);
                        }
                        break;

                    case PimsModeType.Global:
                        // more complicated!
                        if (pRow.Name.Length >= 8)
                        {
                            // In Global mode, position 7 becomes a period tag for any name of 8 or
                            // more characters. Position 8 is added as a plant tag only when the
                            // name is exactly 9 long. Example: ABCDEFG34 gives period 3 and plant
                            // 4, while a 10-character name gets only the period.
                            st = pRow.Name.Substring(7, 1);
                            pRow.Field.Add(st);
                            pRow.Period.Add(st);
                        }
                        if (pRow.Name.Length == 9)
                        {
                            st = pRow.Name.Substring(8, 1);
                            pRow.Field.Add(st);
                            pRow.Plant.Add(st);
                        }
                        break;
                    case PimsModeType.Single:
                        break;
                }

            }
        }

        /// <summary>
        /// Translate a column tag using the data in the import mapping table and look up table.
        /// </summary>
        /// <param name="pCol">PimsTableColumn in overall PimsTable collection</param>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            // As with rows, the base call runs first. In extended mode Field[0] must already hold
            // the column's leading field when it returns, because it is read below without being
            // added.
            base.ParseColumnTag(pCol);

            if (MainModel.Settings.ExtendedTags)
            {
                // In extended mode a column is either a known system column, which takes its type
                // code from systemColumnKeys, or a user column whose full name is added as a user
                // tag. No period, plant or material tags are set in this branch.
                if (systemColumnKeys.ContainsKey(pCol.Field[0]))
                {
                    pCol.SystemKey.Value = pCol.Field[0];
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                }
                else
                {
                    pCol.User.Add(pCol.Name);
                }
                // Returning here keeps the name-slicing code below from running for extended tags.
                return;

            }
            else
            {
                // An exact match on the whole name makes the column a system column. Field then
                // holds only the name, and the type code is read through that same key.
                if (systemColumnKeys.ContainsKey(pCol.Name))
                {
                    pCol.Field.Add(pCol.Name);
                    pCol.SystemKey.Value = pCol.Field[0];
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                    
                }
                else
                {
                    // A name made of a system key plus one or two more characters is read as that
                    // key with a period suffix. Example with a hypothetical key K1: the name K1A
                    // becomes Field K1, A with period A. The loop does not stop at a match, so if
                    // several keys prefix the name within that length, each appends its own key
                    // and suffix fields.
                    bool bFound = false;
                    foreach (string key in systemColumnKeys.Keys)
                    {
                        if ((pCol.Name.StartsWith(key, false, m_ParentModel.englishCulture)) && (pCol.Name.Length <= key.Length + 2))
                        {
                            bFound = true;
                            pCol.Field.Add(key);
                            pCol.Field.Add(pCol.Name.Substring(key.Length));
                            pCol.Period.Add(pCol.Field[1]);
                        }
                    }
                    // Names that are neither system keys nor key-plus-suffix names go through a
                    // fixed order of prefix tests: S names first, then PURC, BVBL and BWBL, then
                    // any other B name, and last the user-column fallback.
                    if (!bFound)
                    {
                        // S names split three ways: SELL plus a material, the SEL form with plant
                        // tags in a global model, or a seven-character S name that Validate later
                        // treats as an Sx column.
                        if (pCol.Name.Substring(0, 1) == "S") // we got sales/Purchase
                        {
                            // Length >= 4 guards the Substring. The material tag is taken only
                            // when the name has at least seven characters. Example: SELLABC gives
                            // Field SELL, ABC with material ABC, while SELLAB gives only SELL.
                            if (pCol.Name.Length>=4 && pCol.Name.Substring(0, 4) == "SELL")
                            {
                                pCol.Field.Add(pCol.Name.Substring(0, 4));
                                if (pCol.Name.Length >= 7)
                                {
                                    pCol.Field.Add(pCol.Name.Substring(4, 3));
                                    pCol.Material.Add(pCol.Field[1]);
                                }
                            }
                            else
                            {
                                // The SEL form applies only when the parent model is global and
                                // the name does not begin with SELL. Example: SELABC12 gives Field
                                // SEL, ABC, 1, 2 with material ABC and plant tags 1 then 2, and
                                // SELABC1 stops after the first plant. The Global mode tags below
                                // still read positions 7 and 8 of the same name.
                                if ( m_ParentModel.IsGlobal
                                    && pCol.Name.Length >= 3 && pCol.Name.Substring(0, 3) == "SEL") // SEL[MATERIAL][FROMPLANT]([TOPLANT])
                                {
                                    pCol.Field.Add(pCol.Name.Substring(0, 3));
                                    if (pCol.Name.Length >= 7)
                                    {
                                        pCol.Field.Add(pCol.Name.Substring(3, 3));
                                        pCol.Material.Add(pCol.Field[1]);
                                        pCol.Field.Add(pCol.Name.Substring(6, 1));
                                        pCol.Plant.Add(pCol.Field[2]);
                                        if (pCol.Name.Length > 7)
                                        {
                                            pCol.Field.Add(pCol.Name.Substring(7, 1));
                                            pCol.Plant.Add(pCol.Field[3]);
                                        }
                                    }
                                }
                                else
                                {
                                    // Outside the SEL form, only a seven-character S name is
                                    // split: into S and two three-character parts, with no tag
                                    // lists filled. Validate relies on Field[0] being S and on
                                    // Field[1] and Field[2] holding the two parts; for example,
                                    // SABCDEF gives S, ABC, DEF. Any other S name is kept whole as
                                    // its only field, with no user tag.
                                    if (pCol.Name.Length == 7)
                                    {
                                        pCol.Field.Add(pCol.Name.Substring(0, 1));
                                        pCol.Field.Add(pCol.Name.Substring(1, 3));
                                        pCol.Field.Add(pCol.Name.Substring(4, 3));
                                    }
                                    else
                                    {
                                        // user column
                                        pCol.Field.Add(pCol.Name);
                                    }
                                }
                            }
                        }
                        else if (pCol.Name.Length >=4 && (pCol.Name.StartsWith("PURC", false, m_ParentModel.englishCulture) 
                                    || pCol.Name.StartsWith("BVBL",false,m_ParentModel.englishCulture) || pCol.Name.StartsWith("BWBL", false, m_ParentModel.englishCulture)))
                        {
                            // PURC, BVBL and BWBL names are treated alike: the four-character
                            // prefix, then a three-character material tag when the name has at
                            // least seven characters. Example: PURCABC gives PURC, ABC.
                            pCol.Field.Add(pCol.Name.Substring(0, 4));
                            if (pCol.Name.Length >= 7)
                            {
                                pCol.Field.Add(pCol.Name.Substring(4, 3));
                                pCol.Material.Add(pCol.Field[1]);
                            }
                        }
                        else
                        {
                            // Special case - Breakpoints
                            if (pCol.Name.StartsWith("B", false, m_ParentModel.englishCulture))
                            {
                                // A B name that did not match BVBL or BWBL is split into B plus up
                                // to two three-character material tags. Example: BABCDEF gives B,
                                // ABC, DEF with both as materials, and BAB gives only B because
                                // the first tag needs four characters.
                                pCol.Field.Add(pCol.Name.Substring(0, 1));
                                if (pCol.Name.Length >= 4)
                                {
                                    pCol.Field.Add(pCol.Name.Substring(1, 3));
                                    pCol.Material.Add(pCol.Field[1]);
                                }
                                if (pCol.Name.Length >= 7)
                                {
                                    pCol.Field.Add(pCol.Name.Substring(4, 3));
                                    pCol.Material.Add(pCol.Field[2]);
                                }
                            }
                            else
                            {
                                // Any other name keeps at most its first seven characters, as both
                                // field and user tag, which leaves positions 7 and 8 for the mode
                                // tags below. Example: ABCDEFGH gives the user tag ABCDEFG.
                                string xcol = pCol.Name.Substring(0, Math.Min(pCol.Name.Length, 7));
                                pCol.Field.Add(xcol);
                                pCol.User.Add(xcol);
                            }
                        }
                        // add tags based on import mode
                        switch (MainModel.Settings.PimsMode)
                        {
                            // These mode tags are added only for columns that were neither system
                            // keys nor key-plus-suffix names. They use the same fixed positions as
                            // the row mode tags in ParseRowTag and come after the type fields, so
                            // their index in Field depends on the kind of column.
                            case PimsModeType.Single:
                                break;

                            case PimsModeType.Global:
                                // more complicated!
                                if (pCol.Name.Length >= 8)
                                {
                                    string st = pCol.Name.Substring(7, 1);
                                    pCol.Field.Add(st);
                                    pCol.Period.Add(st);
                                }
                                if (pCol.Name.Length == 9)
                                {
                                    string st = pCol.Name.Substring(8, 1);
                                    pCol.Field.Add(st);
                                    pCol.Plant.Add(st);
                                }
                                break;

                            case PimsModeType.Plant:
                                if (pCol.Name.Length == 8)
                                {
                                    string st = pCol.Name.Substring(7, 1);
                                    pCol.Field.Add(st);
                                    pCol.Plant.Add(st);
                                }
                                break;

                            case PimsModeType.Temporal:
                                if (pCol.Name.Length == 8)
                                {
                                    string st = pCol.Name.Substring(7, 1);
                                    pCol.Field.Add(st);
                                    pCol.Period.Add(st);
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parse the finished matrix for periodicity and other period data.
        /// </summary>
        public override void ParseRowColTags()
        {
            // The base tag pass runs before ProcessPeriodicity, so periodicity is worked out from
            // finished tags. Validate calls this again after adding slack rows, so those rows are
            // covered as well.
            base.ParseRowColTags();

            ProcessPeriodicity();
        }

        /// <summary>
        /// Adds the material, capacity and utility tags found on the rows to the model.
        /// </summary>
        protected override void AddGlobalTags()
        {
            // The material, capacity and utility tags of every row are registered with
            // m_ParentModel.Tags, with this table passed as source. Rows contribute in table
            // order, so when a material or utility still has an empty description, the first row
            // that tags it supplies its row text and later rows leave it unchanged.
            foreach (PimsTableRow pRow in Rows)
            {
                foreach (string xTag in pRow.Material)
                {
                    // Tagging of materials in the materials table
                    PimsMaterial mat = m_ParentModel.Tags.AddMaterial(xTag, this, Model.Settings.FIXBAL || MainModel.Settings.FIXBAL);
                    // The FIXBAL flag passed to AddMaterial is true when either this model's or
                    // the main model's settings set it. When AddMaterial returns null, the
                    // description step is skipped.
                    if (mat != null)
                    {
                        if (mat.Description == string.Empty)
                            mat.Description = pRow.Text;
                    }
                }
                foreach (string xTag in pRow.Capacity)
                {
                    // Tagging of capacity in the materials table
                    m_ParentModel.Tags.AddCapacity(xTag, this);
                }
                foreach (string xTag in pRow.Utility)
                {
                    PimsUtility  ut = m_ParentModel.Tags.AddUtility(xTag, this);
                    if (ut.Description == string.Empty)
                        ut.Description = pRow.Text;
                }
            }
        }
        
        /// <summary>
        /// Validate table content makes sense.
        /// </summary>
        /// <returns>True for no errors found</returns>
        public override bool Validate()
        {
            // rValue starts from the base result and is only ever lowered to false below. Any
            // failing check therefore makes the call return false, while all later steps still run
            // and still edit the table.
            bool rValue = base.Validate();
            // Add FREE column as a place holder.
            AddColumn("FREE");

            // Do rowtype specific checks and transformations.
            foreach (PimsTableRow pRow in Rows)
            {
                // The FREE column added just before this loop ensures a FREE column exists when
                // pRow["FREE"] is read below and in Generate. For balance rows, the first
                // non-blank value among MIN, MAX, FIX and FREE, in that order, sets the balance
                // type. Example: MIN blank, MAX 10 and FIX 5 give type 3 from MAX; if all four are
                // blank, the type is left as it was.
                switch (pRow.SystemKey.Value)
                {
                    case "WBAL":
                    case "VBAL":
                        PimsMaterial xMat = Model.Tags.Materials((string)pRow.Material);
                        // A balance row whose material tag is unknown to Model.Tags raises
                        // IDS_W730 and is only marked here. ClearDeletedRows after the loop
                        // removes it, so Rows is not changed while it is being enumerated.
                        if (xMat == null)
                        {
                            PimsMessage pMsgW730 = new PimsMessage("IDS_W730", new string[] { this.TableName }, pRow.Name, "", new string[] { pRow.Name , this.TableName});
                            PimsSession.Singleton.PimsMessages.Add(pMsgW730);
                            pRow.MarkRowForDelete = true;
                        }
                        else
                        {
                            // Mark material for node generation.
                            if (pRow.MIN != 1e+30)
                                xMat.MaterialBalanceType = 4;
                            else
                                if (pRow.MAX != 1e+30)
                                    xMat.MaterialBalanceType = 3;
                                else
                                    if (pRow.FIX != 1e+30)
                                        xMat.MaterialBalanceType = 2;
                                    else
                                        if (pRow["FREE"] != 1e+30)
                                            xMat.MaterialBalanceType = 5;    //free and Sx
                        }
                        break;

                    case "UBAL":
                        // Utility balance rows follow the same rules as the material rows, using
                        // the utility tag and Model.Tags.Utilities.
                        PimsUtility xUti = Model.Tags.Utilities((string)pRow.Utility);
                        if (xUti == null)
                        {
                            PimsMessage pMsgUtilW730 = new PimsMessage("IDS_W730", new string[] { this.TableName }, pRow.Name, "", new string[] { pRow.Name , this.TableName});
                            PimsSession.Singleton.PimsMessages.Add(pMsgUtilW730);
                            pRow.MarkRowForDelete = true;
                        }
                        else
                        {
                            // Mark utility for node generation.
                            if (pRow.MIN != 1e+30)
                                xUti.MaterialBalanceType = 4;
                            else
                                if (pRow.MAX != 1e+30)
                                    xUti.MaterialBalanceType = 3;
                                else
                                    if (pRow.FIX != 1e+30)
                                        xUti.MaterialBalanceType = 2;
                                    else
                                        if (pRow["FREE"] != 1e+30)
                                            xUti.MaterialBalanceType = 5;    //free and Sx
                        }
                        break;

                }
            }
            // cleanup rows marked for deletion.
            ClearDeletedRows();

            // Some Reports use old column format just like SX{MAT}{TOMAT}.  This format was changed 
            // to SX{MAT}_{TOMAT} for the Class-1 node generation code. This code looks for sx data in this
            // format and removes it with a message.
           foreach (PimsTableColumn col in Columns)
            {
                // Columns shaped as a system key plus one or two characters, the key-with-period
                // form that ParseColumnTag accepts, are flagged with IDS_W034_2 and marked for
                // deletion. They stay in Columns until ClearDeletedColumns runs much later, so
                // every step in between still sees them.
                if (!systemColumnKeys.ContainsKey(col.Name))
                {
                    foreach (string key in systemColumnKeys.Keys)
                    {
                        if ((col.Name.StartsWith(key, false, m_ParentModel.englishCulture)) && (col.Name.Length > key.Length) && (col.Name.Length <= key.Length + 2))
                        {
                            PimsMessage xMsg = new PimsMessage("IDS_W034_2", new string[] { m_TableName }, col.Name, "", new string[] { col.Name, m_TableName });
                            PimsSession.Singleton.PimsMessages.Add(xMsg);
                            col.MarkColForDelete = true;
                        }
                    }
                }
            }

            // Make sure we don't have unknown rowtypes in the table
            foreach (PimsTableRow pRow in Rows)
            {
                // A row whose system key is not one of these names sets rValue to false, but it is
                // kept and gets no message here. The comparison is case-sensitive, which is why E
                // and e are listed separately.
                if (pRow.SystemKey.Value == "CCAP" || pRow.SystemKey.Value == "UBAL" || pRow.SystemKey.Value == "VBAL" ||
                    pRow.SystemKey.Value == "WBAL" || pRow.SystemKey.Value == "E" || pRow.SystemKey.Value == "e" ||
                    pRow.SystemKey.Value == "ECAP" || pRow.SystemKey.Value == "Eflo" || pRow.SystemKey.Value == "Eone" ||
                    pRow.SystemKey.Value == "EOPN" || pRow.SystemKey.Value == "Eout" || pRow.SystemKey.Value == "Epentrg" ||
                    pRow.SystemKey.Value == "EPURC" || pRow.SystemKey.Value == "ESEL" || pRow.SystemKey.Value == "Etnv" ||
                    pRow.SystemKey.Value == "EVBL" || pRow.SystemKey.Value == "eVBL" || pRow.SystemKey.Value == "EWBL" ||
                    pRow.SystemKey.Value == "eWBL" || pRow.SystemKey.Value == "MINOBJ" || pRow.SystemKey.Value == "OBJFN" ||
                    pRow.SystemKey.Value == "L" || pRow.SystemKey.Value == "G" || pRow.SystemKey.Value == "N" || pRow.SystemKey.Value == "X" ||
                    pRow.SystemKey.Value == "R")
                {
                    //these are ok rows
                }
                else
                    rValue = false;
            }

            // validate ROWS table
            foreach (PimsTableRow pRow in Rows)
            {
                // R rows may not carry MIN, MAX or FREE values. Each non-blank one is reset to
                // 1e+30, reported with its own message, and makes the result false. A FIX value on
                // an R row is left untouched.
                if (pRow.SystemKey.Value == "R")
                {
                    if (pRow["MIN"] != 1e+30)
                    {
                        rValue = false;
                        pRow["MIN"] = 1e+30;
                        PimsMessage pm = new PimsMessage("IDS_W170", new string[] {}, pRow.Name, "MIN", new string[] { pRow.Name } );
                        PimsSession.Singleton.PimsMessages.Add(pm);
                    }
                    if (pRow["MAX"] != 1e+30)
                    {
                        rValue = false;
                        pRow["MAX"] = 1e+30;
                        PimsMessage pm = new PimsMessage("IDS_W171", new string[] {}, pRow.Name, "MAX", new string[] { pRow.Name });
                        PimsSession.Singleton.PimsMessages.Add(pm);
                    }
                    if (pRow["FREE"] != 1e+30)
                    {
                        rValue = false;
                        pRow["FREE"] = 1e+30;
                        PimsMessage pm = new PimsMessage("IDS_W172", new string[] {}, pRow.Name, "FREE", new string[] { pRow.Name });
                        PimsSession.Singleton.PimsMessages.Add(pm);
                    }
                }
            }
            //code for auto setting volume weight on/off
            if (MainModel.Settings.AutoVolumeWeightOn)
            {
                // The column looked up is the key at index 144 of m_ParentModel.Keys, which
                // LoadSystemKeys also registered as a column key. The step is skipped when the
                // table has no such column.
                PimsTableColumn dwCol = Columns[m_ParentModel.Keys[144]];

                if (dwCol != null)
                {
                    foreach (PimsTableRow pRow in Rows)
                    {
                        // Rows of type R, E, L, G, N or X with a non-blank entry in that column
                        // have their names added to ExcludeGravityRows. The Contains check keeps
                        // each name in the list only once.
                        if ((pRow.SystemKey.Value == "R" || pRow.SystemKey.Value == "E" || pRow.SystemKey.Value == "L" ||
                             pRow.SystemKey.Value == "G" || pRow.SystemKey.Value == "N" || pRow.SystemKey.Value == "X") &&
                            (pRow[dwCol] != 1e+30))//if non blank value is found in the value(volume weight)
                        {
                            if (!m_ParentModel.ExcludeGravityRows.Contains(pRow.Name))
                            {
                                //turn it off the BLNCOMPS block
                                m_ParentModel.ExcludeGravityRows.Add(pRow.Name);
                            }
                        }
                    }
                }
            }

            // Add SLACK to ROWS for any row with entries in BLNSPEC that is
            // either "N" or "X" and that itself has no material tag specified
            bool bSlackRowAdded = false;
            // pCol is shared by both SLACK steps. Here it becomes the newly added SLACK column,
            // and after this block it is looked up again, so slack rows added here and a SLACK
            // column already in the table are handled alike.
            PimsTableColumn pCol = null;
            if (MainModel.Settings.BldSlackOn)
            {
                // For BLNSPEC rows of type N or X whose Field[2] is null, each non-blank BLNSPEC
                // cell yields a new row in this table. The row is named by nameConcat of the
                // BLNSPEC row and column names and holds 1 under SLACK. Example: such a BLNSPEC
                // row with values in two columns gives two new rows, each with a single SLACK
                // entry.
                pCol = AddColumn("SLACK");
                foreach (PimsTableRow pRow in m_ParentModel.BLNSPEC.Rows)
                {
                    // We are looking for "N" or "X" properties in the BLNSPEC table
                    // that itself has no material tag specified. Create an artificial content row
                    // in the current table per such entry in the BLNSPEC table.
                    if ((pRow.SystemKey.Value == "N") || (pRow.SystemKey.Value == "X"))
                        if (pRow.Field[2] == null)
                        {
                            // Row has no material tag. Scan BLNSPEC content for actual data entries
                            // and create artificial content rows per "sparse" data entry.
                            foreach (PimsTableColumn bCol in m_ParentModel.BLNSPEC.Columns)
                                if (pRow[bCol] != 1e+30)
                                {
                                    PimsTableRow aRow = this.AddRow(m_ParentModel.nameConcat(new string[] { pRow.Name, bCol.Name }));
                                    // This 1 in SLACK is what the step after this block turns into
                                    // the row's own column plus a FIX entry.
                                    aRow[pCol] = 1d;
                                    bSlackRowAdded = true;
                                }
                        }
                }

                // parse new generated rows
                if (bSlackRowAdded)
                    ParseRowColTags();
            }

            // Add FIX to ROWS for any row with entries in SLACK column
            m_ParentModel.PeriodsActive = false;
            // Columns["SLACK"] finds either the column added above or one that was already in the
            // table; the block is skipped when neither exists. PeriodsActive stays off for the
            // whole block.
            pCol = Columns["SLACK"];
            if (pCol != null)
            {
                // Each row with a non-blank SLACK entry becomes an equality: a new column named
                // after the row itself, added through AddColumn with the true flag, gets +1 or -1,
                // FIX gets 1, and the SLACK entry is cleared. Rows whose first field is the string
                // at Keys[5], the key LoadSystemKeys registered for row type 5, only have their
                // SLACK cleared.
                PimsTableColumn fCol = AddColumn("FIX");
                foreach (PimsTableRow pRow in Rows)
                    if (pRow.Field[0] == m_ParentModel.Keys[5])
                        pRow[pCol] = 1e+30;
                    else
                    {
                        if (pRow[pCol] != 1e+30)
                        {
                            PimsTableColumn extra = AddColumn(pRow.Name, true);
                            // Example: an X row with SLACK 1 gets 1 in its own-name column and 1
                            // under FIX; a G row, or a row of type 47, gets -1 in its own-name
                            // column instead.
                            if ((pRow.RowTypeCode == 47) || (pRow.SystemKey.Value == "G"))
                                pRow[extra] = -1d; // account for reverse circumnavigation
                            else
                                pRow[extra] = 1d;
                            // Clearing SLACK afterwards leaves the row-named column and FIX as the
                            // only entries that carry the slack for this row.
                            pRow[fCol] = 1d;
                            pRow[pCol] = 1e+30;
                        }
                    }
            }
            // Periods are switched back on here, so everything from the purchase and sales steps
            // onward runs with periods active for the model.
            m_ParentModel.PeriodsActive = true;            
            // ACTUAL Purchase/Sales!
            if (MainModel.IsGlobal && !Model.IsGlobal)
            {
                // This block runs only for a non-global model inside a global main model.
                // msgEmitted starts true and turns false after the first IDS_W649, so at most one
                // such message is raised per call however many entries are cleared.
                bool msgEmitted = true;
                // New sales entries are gathered in a scratch ROWADD table and merged after the
                // column loop ends, so Columns and Rows are not extended while they are being
                // enumerated. Model.RemoveTable drops the scratch table at the end.
                PimsTable pTable = new PimsTable(Model, "ROWADD");
                foreach (PimsTableColumn pCol2 in Columns)
                {
                    // Only PURC or SELL columns of at least seven characters are handled, and only
                    // when the three characters from position 4 are not a utility tag. For these,
                    // the same three characters are looked up once per column as a material; for
                    // example, SELLABC looks up ABC.
                    if (pCol2.Name.Length >= 7)
                        if (pCol2.Name.Substring(0, 4) == "PURC" || pCol2.Name.Substring(0, 4) == "SELL")
                        {
                            if (Model.Tags.Utilities(pCol2.Name.Substring(4, 3)) == null)
                            {
                                PimsMaterial pMat = Model.Tags.Materials(pCol2.Name.Substring(4, 3));
                                foreach (PimsTableRow pRow in Rows)
                                {
                                    if (pRow[pCol2] != 1e+30)
                                    {
                                        // An entry whose tag is neither a utility nor a material
                                        // is cleared with no message and no change to rValue.
                                        if (pMat == null)
                                        {
                                            // No such material - clear the entry but keep the row
                                            pRow[pCol2] = PimsTable.EMPTYVAL;
                                        }
                                        else
                                        {
                                            // With KeepLocalOn off, PURC and SELL entries for
                                            // known materials are cleared and the result becomes
                                            // false.
                                            if (!MainModel.Settings.KeepLocalOn)
                                            {
                                                pRow[pCol2] = PimsTable.EMPTYVAL;
                                                if (msgEmitted)
                                                {
                                                    PimsMessage pMsgW649 = new PimsMessage("IDS_W649", new string[] { this.TableName }, pRow.Name, pCol2.Name, new string[] { this.TableName });
                                                    PimsSession.Singleton.PimsMessages.Add(pMsgW649);
                                                    rValue = false;
                                                    msgEmitted = false;
                                                }
                                            }
                                            else
                                            {
                                                // If we are keeping local entities, but NOT actually selling them to any market
                                                // we should generate a pseudo sales entry for this local material to avoid node equations
                                                // being marked as unreachable in the solver.
                                                if (pCol2.Name.Substring(0, 4) == "SELL")
                                                {
                                                    // With KeepLocalOn on, a SELL entry is copied to SEL
                                                    // columns for each market that has a DEMALLOC row,
                                                    // keyed by the material or by the key at Keys[131]
                                                    // together with market and model names, and also a
                                                    // DEMAND row for material and market. Every
                                                    // qualifying market gets the same quantity. The SELL
                                                    // entry is cleared even when no market qualifies,
                                                    // and PURC entries are kept as they are.
                                                    double qty = pRow[pCol2];
                                                    string period = "";
                                                    // The period tag of the SELL column, if it has one,
                                                    // goes at the end of the new SEL column name;
                                                    // otherwise an empty string is passed to nameConcat.
                                                    if (pCol2.Period.Value!=null)
                                                        period = (string)pCol2.Period;
                                                    // The market list and the DEMALLOC and DEMAND tables
                                                    // all come from the main model, while the names are
                                                    // built with this model's nameConcat and name.
                                                    foreach (PimsMarket pMkt in MainModel.Tags.MarketTagList)
                                                    {
                                                        if ((MainModel.DEMALLOC.Rows[Model.nameConcat(pMat.Name, pMkt.Name, Model.Name)] != null)
                                                            || (MainModel.DEMALLOC.Rows[Model.nameConcat(Model.Keys[131], pMkt.Name, Model.Name)] != null))
                                                        {
                                                            if (MainModel.DEMAND.Rows[Model.nameConcat(pMat.Name, pMkt.Name)] != null)
                                                            {
                                                                // The scratch row takes the source row's name, and
                                                                // the scratch column is named by nameConcat of SEL,
                                                                // material, market and period, so each qualifying
                                                                // market receives its own column.
                                                                PimsTableRow newRow = pTable.AddRow(pRow.Name);
                                                                PimsTableColumn newCol = pTable.AddColumn(Model.nameConcat("SEL", pMat.Name, pMkt.Name, period));
                                                                newRow[newCol] = qty;
                                                            }
                                                        }
                                                    }
                                                    pRow[pCol2] = PimsTable.EMPTYVAL;
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                }
                // Add what we need on to ROWS
                if (pTable.Rows.RowList.Count > 0)
                {
                    // The merge copies only non-empty scratch cells, through AddRow and AddColumn,
                    // into rows and columns of this table that carry the scratch names.
                    foreach (PimsTableRow pRown in pTable.Rows)
                    {
                        PimsTableRow nRow = AddRow(pRown.Name);
                        foreach (PimsTableColumn pColn in pTable.Columns)
                        {
                            if (pRown[pColn] != PimsTable.EMPTYVAL)
                            {
                                PimsTableColumn mCol = AddColumn(pColn.Name);
                                nRow[mCol] = pRown[pColn];
                            }
                        }
                    }
                }
                Model.RemoveTable(pTable);
            }
            // Now clean up Purc & Sell columns
            if (Model.IsGlobal)
            {
                // In a global model, every column longer than four characters that starts with
                // PURC or SEL begins as a deletion candidate and survives only if one of its plant
                // tags justifies it. A column with no plant tags is always marked. SELL names also
                // start with SEL, so they pass the same test.
                foreach (PimsTableColumn pCol2 in Columns)
                {
                    if (pCol2.Name.Length > 4)
                        if ((pCol2.Name.Substring(0, 4) == "PURC") || (pCol2.Name.Substring(0, 3) == "SEL"))
                        {
                            bool kill = true;
                            if ((pCol2.Plant != null) && (pCol2.Plant.Count > 0))
                            {
                                for (int i = 0; i < pCol2.Plant.Count; i++)
                                {
                                    string tag = pCol2.Plant[i];
                                    // A tag that names a plant model keeps the column when the
                                    // three characters after SEL or PURC are either a material of
                                    // that plant, typed Purchased for PURC or Sold for SEL or
                                    // listed in the plant's BUY or SELL table, or a utility of the
                                    // plant listed in UTILBUY or UTILSEL. Example: PURCABC1 with
                                    // plant tag 1 stays if material ABC has a BUY row in plant 1.
                                    PimsModel pMod = Model.Tags.Models(tag);
                                    if (pMod != null)//plant
                                    {
                                        //get the material
                                        PimsMaterial pMat = null;
                                        // Names of six characters or fewer have no material slot,
                                        // so they cannot clear the mark through a plant.
                                        if (pCol2.Name.Length > 6) //if there is a material present
                                        {
                                            if (pCol2.Name.StartsWith("SEL", false, m_ParentModel.englishCulture))
                                                pMat = pMod.Tags.Materials(pCol2.Name.Substring(3, 3));
                                            else
                                                pMat = pMod.Tags.Materials(pCol2.Name.Substring(4, 3));
                                            //check if this is material
                                            if (pMat != null)
                                            {
                                                //do not kill purc/sell
                                                //for a material as in tests.
                                                if (((pCol2.Name.StartsWith("PURC", false, m_ParentModel.englishCulture)) &&
                                                     ((pMat.TagType == MaterialType.Purchased) ||
                                                      (pMod.BUY.Rows[pMat.Name] != null))) ||
                                                    ((pCol2.Name.StartsWith("SEL", false, m_ParentModel.englishCulture)) &&
                                                     ((pMat.TagType == MaterialType.Sold) ||
                                                      (pMod.SELL.Rows[pMat.Name] != null))))
                                                {
                                                    kill = false;
                                                }
                                            }


                                            // now let's get a utility.
                                            PimsUtility pUti = null;
                                            if (pCol2.Name.StartsWith("SEL", false, m_ParentModel.englishCulture))
                                                pUti = pMod.Tags.Utilities(pCol2.Name.Substring(3, 3));
                                            else
                                                pUti = pMod.Tags.Utilities(pCol2.Name.Substring(4, 3));
                                            //check if this is a utility
                                            if (pUti != null)
                                            {
                                                //only kill, if nothing!
                                                if (((pCol2.Name.StartsWith("PURC", false, m_ParentModel.englishCulture)) &&
                                                     (pMod.UTILBUY.Rows[pUti.Name] != null)) ||
                                                    ((pCol2.Name.StartsWith("SEL", false, m_ParentModel.englishCulture)) &&
                                                     (pMod.UTILSEL.Rows[pUti.Name] != null)))
                                                    kill = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // This MIGHT BE A DEPOT!!!!!!!
                                        PimsDepot pDep = Model.Tags.Depots(tag);
                                        // A tag that is not a plant model is tried as a depot.
                                        // There, any depot material with that three-character code
                                        // keeps the column.
                                        if (pDep != null && pCol2.Name.Length > 6) //if there is a material present
                                        {
                                            //get the material
                                            PimsMaterial pMat = null;
                                            if (pCol2.Name.StartsWith("SEL", false, m_ParentModel.englishCulture))
                                                pMat = pDep.Tags.Materials(pCol2.Name.Substring(3, 3));
                                            else
                                                pMat = pDep.Tags.Materials(pCol2.Name.Substring(4, 3));
                                            //check if this is material
                                            if (pMat != null)
                                            {
                                                kill = false;
                                            }
                                        }
                                        else // Could be a market billet.  Check sell.
                                        {
                                            // Reached when the tag names no depot, or when the
                                            // name is too short to hold a material. Only SEL
                                            // columns can be kept here, and only when the material
                                            // sells to that market through ISellByMarket; for PURC
                                            // columns pMat stays null and the mark remains.
                                            PimsMaterial pMat = null;
                                            PimsMarket pMkt = Model.Tags.Markets(tag);
                                            if (pCol2.Name.StartsWith("SEL", false, m_ParentModel.englishCulture))
                                                pMat = Model.Tags.Materials(pCol2.Name.Substring(3, 3));
                                            if (pMkt != null && pMat != null &&
                                                pMat.ISellByMarket.Count > 0 && pMat.ISellByMarket.ContainsKey(tag))
                                            {
                                                kill = false;
                                            }
                                        }
                                    }
                                }
                                // kill is decided across all plant tags of the column, and one tag
                                // that clears it is enough to keep the column. Otherwise IDS_W048
                                // is raised and the column is only marked; ClearDeletedColumns
                                // removes it.
                                if (kill)
                                {
                                    PimsMessage pMsgW648 = new PimsMessage("IDS_W048", new string[] { this.TableName }, "", pCol2.Name, new string[] { pCol2.Name});
                                    PimsSession.Singleton.PimsMessages.Add(pMsgW648);
                                    pCol2.MarkColForDelete = true;
                                }
                            }
                        }
                }
            }
            // This removes every column marked so far, both the key-plus-suffix columns and the
            // rejected PURC and SEL columns, before the Sx step reads Columns.
            ClearDeletedColumns();

            foreach (PimsTableColumn pColm in Columns)
            {
                // Columns whose first field is S are the seven-character columns that
                // ParseColumnTag split into S and two parts. The target table is found by
                // nameConcat of S and the first part, and the target column by the second part.
                // Example: SABCDEF looks up the table named from S and ABC, and its column DEF.
                if (pColm.Field[0] == "S") // Sx!
                {
                    var newTestTable2 = m_ParentModel.nameConcat(pColm.Field[0], pColm.Field[1]);
                    PimsTable xTable = m_ParentModel.GetTable(newTestTable2); // we can not cache a table!
                    if (xTable != null)
                    {
                        PimsTableColumn xCol = xTable.Columns[pColm.Field[2]];
                        if (xCol != null)
                        {
                            foreach (PimsTableRow rRow in Rows)
                            {
                                if (rRow[pColm] != PimsTable.EMPTYVAL)
                                {
                                    PimsTableRow cellRow = xTable.Rows[rRow.Name];
                                    // A value moves only when that table has a row of the same
                                    // name whose cell is neither empty nor plus or minus X999. The
                                    // moved value overwrites that cell and is cleared here, so it
                                    // ends up in only one table.
                                    if (cellRow != null && cellRow[xCol] != PimsTable.EMPTYVAL && Math.Abs(cellRow[xCol]) != PimsTable.X999)
                                    {
                                        cellRow[xCol] = rRow[pColm];
                                        rRow[pColm] = PimsTable.EMPTYVAL;
                                    }
                                }
                            }
                        }

                    }
                }
            }

            // Check NLPROPS for quality properties, if any exist, add appropriate constraints
            // on BLNSPEC
            if (m_ParentModel.HaveTable("NLPROP"))
            {
                // For each NLPROP row with a known quality tag, each non-empty cell of a matching
                // BLNSPEC row creates a new row here. It holds the negated spec value in a QVBL or
                // QWBL column and the negated non-blank NLPROP values in R columns. Example: spec
                // 5 in column C and NLPROP 0.3 in column P give -5 under nameConcat(QVBL, C) and
                // -0.3 under nameConcat(R, P, C).
                foreach (PimsTableRow pNRow in m_ParentModel.NLPROP.Rows)
                {
                    PimsQuality pQual = m_ParentModel.Tags.Qualities((string)pNRow.Quality);
                    if (pQual != null)
                    {
                        // Constraint type
                        string cs = "QVBL";
                        // Qualities flagged WeightQuality get QWBL columns; all others get QVBL.
                        if (pQual.WeightQuality)
                            cs = "QWBL";

                        foreach (PimsTableRow pRow in m_ParentModel.BLNSPEC.Rows)
                        {
                            // A BLNSPEC row matches when its Quality.Value equals the quality name
                            // and its Period.Value is null, so BLNSPEC rows tied to a period are
                            // not expanded here.
                            if ( (pRow.Quality.Value != null) &&
                                    ( (pRow.Quality.Value == pQual.Name) &&
                                    (pRow.Period.Value == null) ) )
                            {
                                foreach (PimsTableColumn sCol in m_ParentModel.BLNSPEC.Columns)
                                {
                                    if (pRow[sCol] != PimsTable.EMPTYVAL)
                                    {
                                        // generate appropriate ROWS constraint
                                        PimsTableRow nRow = AddRow(m_ParentModel.nameConcat(pRow.Name, sCol.Name));
                                        PimsTableColumn yCol = AddColumn(m_ParentModel.nameConcat(cs, sCol.Name));
                                        // Row and column names come from nameConcat of the BLNSPEC
                                        // row and column, so a spec row with entries in several
                                        // columns gives one new row per column, each with its own
                                        // constraint column.
                                        nRow[yCol] = -pRow[sCol];
                                        foreach (PimsTableColumn tCol in m_ParentModel.NLPROP.Columns)
                                        {
                                            if (pNRow[tCol] != 1e+30)
                                            {
                                                yCol = AddColumn(m_ParentModel.nameConcat("R", tCol.Name, sCol.Name));
                                                nRow[yCol] = -pNRow[tCol];
                                            }
                                        }


                                    }
                                }
                            }
                        }
                    }
                }
            }
            // set capacity has entries
            foreach (PimsTableRow row in Rows)
            {
                // Only rows whose capacity tag is known to the model are scanned, and only up to
                // their first non-empty sparse entry. That entry sets HasEntries on the model's
                // capacity and, when the row's plant tag names a model holding the same capacity,
                // on that plant's capacity too. Every path inside ends in break, so later entries
                // are not examined.
                if (row.Capacity.Value != null)
                {
                    // check tag to see if there is capacity
                    PimsCapacity xCap = Model.Tags.Capacities(row.Capacity.Value);
                    if (xCap != null)
                    {

                        // now check columns
                        foreach (PimsTableColumn col in row.SparseColumnEntries)
                        {
                            // found an entry
                            if (row[col] != PimsTable.EMPTYVAL)
                            {
                                // mark capacity has entries - which is what we want to check
                                // when constructing the matrix variables
                                xCap.HasEntries = true;

                                // also mark the capacity in the plant model
                                if (row.Plant.Value == null)
                                {
                                    // A row without a plant tag stops after marking the model's
                                    // own capacity.
                                    break;
                                }
                                // get plant facility as well
                                PimsModel plant = Model.Tags.Models(row.Plant.Value);
                                if (plant == null)
                                {
                                    break;
                                }

                                // xCap is reused for the plant's capacity. A missing plant or
                                // plant capacity leaves only the model's own flag set.
                                xCap = plant.Tags.Capacities(row.Capacity.Value);
                                if (xCap == null)
                                {
                                    break;
                                }
                                xCap.HasEntries = true;
                                break;
                            }
                        }
                    }
                }
            }
            // The result is false if any check above lowered it, even though every table edit made
            // after that check was still applied.
            return rValue;
        }

        /// <summary>
        /// Generate() Transforms table into matrix / XLP file elements.
        /// </summary>
        /// <returns>True so far</returns>
        public override bool Generate()
        {
            // iIdx holds the position of the last dot in the name being rewritten and is reused by
            // every name-rewriting step below.
            int iIdx = 0;

            //now perform the standard steps
            bool rValue = base.Generate();
            #region Generate data from ROWS table
            // Data from the ROWS table
            if ((Rows.RowList.Count == 0) && (Columns.ColumnList.Count == 0))
                return rValue;

            // An entry equal to 777 sets this flag. That column's variable becomes the first
            // factor, and the next handled column's variable the second factor, of a bilinear term
            // whose coefficient is the next column's value. The flag is declared outside the row
            // loop and is not reset per row, so a 777 in a row's last handled entry pairs with the
            // first entry the next row handles.
            bool lastRowWasVariable = false;

            XLPVariable curVariable, curVariable2;
            // curEquation is the equation the current row writes into. minObjEquation is looked up
            // by name each time an objective entry is added.
            XLPEquation curEquation = null, minObjEquation = null;
            // check if we are using a transformed table, otherwise use ROWS table.
            PimsTable sxTable = null;
            // When Model.sxArray exists, a copy of Model.ROWS named ROWTEMP receives the Sx terms,
            // so the terms are added to the copy and not to Model.ROWS. Column-existence checks
            // such as Columns["FIX"] still look at this table, while the row entries come from
            // sxTable.
            if (Model.sxArray != null)
            {
               sxTable = Model.ROWS.ReplicateTable("ROWTEMP"); // this table holds all the sx entries
               foreach (PimsSxTerm term in Model.sxArray)
               {
                  string rowName = term.Name;
                  string colName = term.SXColname;
                  var sxy = term.SXVal;
                  // Terms whose value is 0 or -1e+30 are skipped, so only real coefficients enter
                  // the copy.
                  if ((sxy != 0) && (sxy != -1e+30))
                  {
                     var pRow = sxTable.AddRow(rowName);
                     var pCol = sxTable.AddColumn(colName);
                     pRow[pCol] = sxy;
                  }
               }

            }
            else
                sxTable = Model.ROWS;

            // PROCLIM rows limit how G and L rows are typed. A G row becomes GE only when it has
            // no PROCLIM row or that row's MAX is non-blank, and an L row becomes LE only when it
            // has none or that row's MIN is non-blank.
            var pLimTable = m_ParentModel.GetTable("PROCLIM"); // null if there is no such table

            // With Sx terms, this loop runs over the copy's rows, including rows that were added
            // only for Sx terms.
            foreach (PimsTableRow prow in sxTable.Rows.RowList)
            {
                #region Row loop
                // find corresponding rows in proclim
                var cName = prow.Name;
                // bFree is true when the row has a FREE entry. A free row's equation is typed
                // ctFR, and the G and L typing is skipped for it.
                bool bFree = !(prow["FREE"] == PimsTable.EMPTYVAL);

                PimsTableRow pLimRow = null;

                //check for ZLIM keyed by Z, MATERIAL_NAME
                if (pLimTable != null)
                {
                    // PROCLIM is keyed by Z plus tags. If the second field is LIM, Z with the
                    // third field is tried first; if that finds nothing, or the second field is
                    // something else, Z with the second and third fields is tried. Example: fields
                    // G, LIM, ABC look up nameConcat(Z, ABC) and then nameConcat(Z, LIM, ABC).
                    if ((prow.Name.StartsWith("G")) || (prow.Name.StartsWith("L")))
                    {
                        if (prow.Field[1] == "LIM")
                        {
                            pLimRow = pLimTable.Rows[Model.nameConcat("Z", prow.Field[2])];
                        }


                        //check for another ZLIM keyed by Z, REFINERY, MATERIAL_NAME
                        //if the above was not satisfied
                        if (pLimRow == null)
                        {
                            pLimRow = pLimTable.Rows[Model.nameConcat("Z", prow.Field[1], prow.Field[2])];
                        }
                    }
                }

                // Objective rows are caught first and end in continue, so they never reach the
                // constraint typing or the periodic handling below. Their equation is named by the
                // row name alone, without the model name appended.
                if (prow.Name.StartsWith("OBJFN", false, m_ParentModel.englishCulture))
                {
                    // construct OBJFN
                    curEquation = Model.pXLP.MakeAddReturnEquation(prow.Name);

                    // A suffixed OBJFN writes each entry both into its own equation and into
                    // MINOBJ. Period-less columns get one variable per period, named from column,
                    // period and model, and that period is used for 888 scaling.
                    if (prow.Name.Length > 5) // OBJFN with a suffix
                    {
                        curVariable = null;
                        foreach (PimsTableColumn pCol in prow.SparseColumnEntries)
                        {
                            if (pCol.Period.Value == null)
                            {
                                foreach (PimsPeriod pPer in Model.Tags.PeriodTagList)
                                {
                                    curVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(pCol.Name, pPer.PeriodName, m_ParentModel.Name));
                                    CreateLinearNonzero(curEquation, curVariable, pPer, prow[pCol]);
                                    //setup MINOBJ which has all objfns, including those that do not have a period attached to them
                                    minObjEquation = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                    CreateLinearNonzero(minObjEquation, curVariable, pPer, prow[pCol]);
                                }
                            }
                            else
                            {
                                // Period-bound columns get a single variable named from column and
                                // model, and the column's own period is used for 888 scaling.
                                curVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(pCol.Name, m_ParentModel.Name));
                                // find period
                                CreateLinearNonzero(curEquation, curVariable, Model.Tags.Periods(pCol.Period.Value), prow[pCol]);
                                //setup MINOBJ which has all objfns, including those that do not have a period attached to them
                                minObjEquation = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                CreateLinearNonzero(minObjEquation, curVariable, Model.Tags.Periods(pCol.Period.Value), prow[pCol]);
                            }
                        }
                    }
                    else // plain OBJFN
                    {
                        // A plain OBJFN routes period-bound columns into per-period phantom
                        // equations named from the row name, 00 and the period, and divides the
                        // coefficient by the period length. Example: 120 in a column whose period
                        // has length 4 adds 30 to the phantom equation and to MINOBJ. A value
                        // whose integer magnitude is 888 goes through CreateLinearNonzero instead.
                        curVariable = null;
                        foreach (PimsTableColumn pCol in prow.SparseColumnEntries)
                        {
                            // curEquation is replaced by each phantom equation. Period-less
                            // columns that come after a period-bound column in SparseColumnEntries
                            // therefore write into the most recent phantom equation, while those
                            // that come before it write into OBJFN.
                            if (pCol.Period.Value != null)
                            {
                                curVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(pCol.Name, m_ParentModel.Name));
                                // create node phantom equation
                                curEquation = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(prow.Name, "00", pCol.Period.Value));

                                // scale it down.
                                if ((int)Math.Abs(prow[pCol]) == 888)
                                {
                                    CreateLinearNonzero(curEquation, curVariable, Model.Tags.Periods(pCol.Period.Value), prow[pCol]);
                                    //setup MINOBJ which has all objfns, including those that do not have a period attached to them
                                    minObjEquation = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                    CreateLinearNonzero(minObjEquation, curVariable, Model.Tags.Periods(pCol.Period.Value), prow[pCol]);
                                }
                                else
                                {
                                    PimsPeriod pPer = Model.Tags.Periods((string)pCol.Period);
                                    // Unlike CreateLinearNonzero, this path divides by the period
                                    // length instead of replacing the value with it.
                                    // Model.Tags.Periods must find the column's period here,
                                    // because its Length is read.
                                    Model.NewXLPLinearNonZero(curEquation, curVariable, prow[pCol] / pPer.Length);
                                    //setup MINOBJ which has all objfns, including those that do not have a period attached to them
                                    minObjEquation = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                    Model.NewXLPLinearNonZero(minObjEquation, curVariable, prow[pCol] / pPer.Length);
                                }
                            }
                            else
                            {
                                // Period-less columns get one variable per period but pass a null
                                // period, so CreateLinearNonzero leaves 888 values unscaled on
                                // this path.
                                foreach (PimsPeriod pPer in Model.Tags.PeriodTagList)
                                {
                                    curVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(pCol.Name, pPer.PeriodName, m_ParentModel.Name));
                                    CreateLinearNonzero(curEquation, curVariable, null, prow[pCol]);
                                    //setup MINOBJ which has all objfns, including those that do not have a period attached to them
                                    minObjEquation = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                    CreateLinearNonzero(minObjEquation, curVariable, null, prow[pCol]);
                                }
                            }
                        }
                    }
                    // Row identified as objective function of some kind - process separately
                    // Row was treated
                    continue;
                }

                // Check for 'MINOBJ' - another special sign so check staight after OBJFN
                if (prow.Name == "MINOBJ")
                {
                    // create constraint as usual
                    curEquation = Model.pXLP.MakeAddReturnEquation(prow.Name);
                    curVariable = null;
                    // A MINOBJ row writes into the same MINOBJ equation that the objective rows
                    // above also feed. Period-bound columns give one variable with their own
                    // period; period-less columns give one variable per period with a null period,
                    // and so no 888 scaling.
                    foreach (PimsTableColumn pCol in prow.SparseColumnEntries)
                    {
                        if (pCol.Period.Value != null)
                        {
                            curVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(pCol.Name, m_ParentModel.Name));
                            CreateLinearNonzero(curEquation, curVariable, Model.Tags.Periods(pCol.Period.Value), prow[pCol]);
                        }
                        else
                        {
                            foreach (PimsPeriod pPer in Model.Tags.PeriodTagList)
                            {
                                curVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(pCol.Name, pPer.PeriodName, m_ParentModel.Name));
                                CreateLinearNonzero(curEquation, curVariable, null, prow[pCol]);
                            }
                        }
                    }
                    continue;
                }

                // Now, do special cases, first periodic
                // If a row is non-sticky periodic, we have to treat
                // it as a multitude of rows indexed by period.
                if (prow.Period.Value == "." && Model.IsPeriodic)
                {
                    // Rows whose period tag is a dot in a periodic model are expanded into one
                    // equation per period. Example: row ABCD.EF in period 1 becomes
                    // nameConcat(ABCD, 1, EF) before the model name is added. A name with no dot,
                    // or with the dot at index 0, is kept as it is, so every period maps to the
                    // same equation.
                    foreach (PimsPeriod pPer in Model.Tags.PeriodTagList)
                    {
                        // replace the '.' in the name with the period
                        string tName = prow.Name;
                        // LastIndexOf finds the last dot, so only that dot is replaced when a name
                        // has several.
                        iIdx = tName.LastIndexOf('.');
                        if (iIdx > 0)
                            tName = m_ParentModel.nameConcat(tName.Substring(0, iIdx), pPer.Name, tName.Substring(iIdx + 1));
                        //For N and X rows the equation should already have been set up; report it if it is missing
                        if ((prow.Field[0] == "N") || (prow.Field[0] == "X"))
                        {
                            // N and X rows, except those whose names start with NINV or XINV, are
                            // expected to have their equation built before this point. A missing
                            // one is reported with IDS_E615, and MakeAddReturnEquation below then
                            // creates it anyway.
                            if (!prow.Name.StartsWith("NINV", false, m_ParentModel.englishCulture) && !prow.Name.StartsWith("XINV", false, m_ParentModel.englishCulture))
                            {
                                curEquation = Model.pXLP.FindEquationObject(Model.nameConcat(tName, m_ParentModel.Name));
                                if (curEquation == null)
                                {
                                    PimsMessage pMsgW651 = new PimsMessage("IDS_E615", new string[] { this.TableName }, "", "", new string[] { tName });
                                    PimsSession.Singleton.PimsMessages.Add(pMsgW651);
                                }
                            }
                        }

                        // Locate equation for this row.
                        curEquation = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(tName, m_ParentModel.Name));

                        // adjust row type
                        if (bFree)
                            curEquation.Type = (int)XLPMatrixConst.ctFR;

                        // PeriodContext holds the current period only while the PROCLIM MIN and
                        // MAX are read, and it is cleared right after, so the column loop below
                        // runs without it.
                        m_ParentModel.PeriodContext = pPer;
                        if ((prow.Field[0] == "G") && !bFree)
                        {
                            if (pLimRow == null || pLimRow.MAX != 1e+30)
                            {
                                curEquation.Type = (int)PimsEquationType.GE;
                            }
                        }
                        else if ((prow.Field[0] == "L") && !bFree)
                        {
                            if (pLimRow == null || pLimRow.MIN != 1e+30)
                                curEquation.Type = (int)PimsEquationType.LE;
                        }
                        m_ParentModel.PeriodContext = null;

                        curVariable = null;

                        // This is the row loop
                        // Go through all columns
                        bool bMsgEmitted = false;
                        // bMsgEmitted is declared inside the period loop, so each expanded
                        // equation can raise its own IDS_W173 message. The equation type follows
                        // entry order: a later MIN, MAX, FIX or FREE entry overwrites the type set
                        // by an earlier one, unless its conflict test fails.
                        foreach (PimsTableColumn pCol in prow.SparseColumnEntries)
                        {
                            // Generate Variable.
                            // work out variable name.
                            if (pCol.Period.Value == null)
                                cName = Model.nameConcat(pCol.Name, pPer.Name);
                            else
                            {
                                // A period-bound column is renamed for the loop's period: a T
                                // column goes through ReplacePeriod, and any other column has its
                                // last dot replaced. Example: column ABC.DE in period 2 becomes
                                // nameConcat(ABC, 2, DE), while a period-less column ABC becomes
                                // nameConcat(ABC, 2).
                                cName = pCol.Name;
                                if (!cName.StartsWith("T", false, m_ParentModel.englishCulture))
                                {
                                    iIdx = cName.LastIndexOf('.');
                                    if (iIdx > 0)
                                        cName = m_ParentModel.nameConcat(cName.Substring(0, iIdx), pPer.Name, cName.Substring(iIdx + 1));
                                }
                                else
                                    cName = ReplacePeriod(cName, pPer.Name);
                            }

                            // The second factor is looked up, not created, so it must already
                            // exist as a variable. When FindVariableObject returns null, no
                            // bilinear term is added here.
                            if (lastRowWasVariable)
                            {
                                curVariable2 = Model.pXLP.FindVariableObject(Model.nameConcat(cName, m_ParentModel.Name));
                                if (curVariable2 != null)
                                    Model.AddBilinearTerm(curEquation, curVariable, curVariable2, prow[pCol]);
                                lastRowWasVariable = false;
                            }
                            else
                            {
                                // Bound columns only set the equation type; their values are
                                // written neither as coefficients nor as a right-hand side here.
                                // FIX always gives EQ. MAX gives LE only if FIX is blank, MIN
                                // gives GE only if FIX and MAX are blank, and FREE gives ctFR only
                                // if FIX, MAX and MIN are blank. Otherwise IDS_W173 is raised
                                // once. Example: FIX 5 with MAX 10 stays EQ and raises one
                                // message.
                                if ((pCol.SystemKey.Value == "MIN") || (pCol.SystemKey.Value == "MAX") || (pCol.SystemKey.Value == "FIX") || (pCol.SystemKey.Value == "FREE"))
                                {
                                    if (pCol.SystemKey.Value == "FIX")
                                        curEquation.Type = XLPConstraintType.E_EQ;
                                    else
                                        if (pCol.SystemKey.Value == "MAX")
                                        {
                                            if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                                curEquation.Type = (int)PimsEquationType.LE;
                                            else
                                                if (!bMsgEmitted)
                                                {
                                                    bMsgEmitted = true;
                                                    PimsMessage pMsgW673 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                    PimsSession.Singleton.PimsMessages.Add(pMsgW673);
                                                }
                                        }
                                        else
                                            if (pCol.SystemKey.Value == "MIN")
                                            {
                                                if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                                {
                                                    if ((Columns["MAX"] == null) || (prow["MAX"] == 1e+30))
                                                        curEquation.Type = (int)PimsEquationType.GE;
                                                    else
                                                    {
                                                        if (!bMsgEmitted)
                                                        {
                                                            bMsgEmitted = true;
                                                            PimsMessage pMsgW676 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                            PimsSession.Singleton.PimsMessages.Add(pMsgW676);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (!bMsgEmitted)
                                                    {
                                                        bMsgEmitted = true;
                                                        PimsMessage pMsgW677 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                        PimsSession.Singleton.PimsMessages.Add(pMsgW677);
                                                    }
                                                }
                                            }
                                            else if (pCol.SystemKey.Value == "FREE")
                                            {
                                                if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                                {
                                                    if ((Columns["MAX"] == null) || (prow["MAX"] == 1e+30))
                                                    {
                                                        if ((Columns["MIN"] == null) || (prow["MIN"] == 1e+30))
                                                            curEquation.Type = (int)XLPMatrixConst.ctFR;
                                                        else
                                                        {
                                                            if (!bMsgEmitted)
                                                            {
                                                                bMsgEmitted = true;
                                                                PimsMessage pMsgW680 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                                PimsSession.Singleton.PimsMessages.Add(pMsgW680);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (!bMsgEmitted)
                                                        {
                                                            bMsgEmitted = true;
                                                            PimsMessage pMsgW681 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                            PimsSession.Singleton.PimsMessages.Add(pMsgW681);
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    if (!bMsgEmitted)
                                                    {
                                                        bMsgEmitted = true;
                                                        PimsMessage pMsgW683 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                        PimsSession.Singleton.PimsMessages.Add(pMsgW683);
                                                    }
                                                }
                                            }
                                }
                                else if (pCol.SystemKey.Value == "SLACK")
                                {
                                    // Basically this only happens for periodic B/L (bladen) or X (Xsum) rows
                                    curEquation.Type = XLPConstraintType.E_EQ;
                                    // adding slack variables to balance/Xsum row.
                                    curVariable = Model.pXLP.GetXLPVariable(Model.nameConcat(prow.Name, pPer.Name, m_ParentModel.Name));
                                    // A SLACK entry makes the equation an equality and adds a
                                    // slack variable named from row, period and model, with
                                    // coefficient 1 for X rows and -1 for N rows. Other row types
                                    // get only the EQ type. GetXLPVariable is used here instead of
                                    // MakeAddReturnVariable.
                                    if (prow.Field[0] == "X")
                                        Model.NewXLPLinearNonZero(curEquation, curVariable, 1);
                                    else
                                        if (prow.Field[0] == "N")
                                            Model.NewXLPLinearNonZero(curEquation, curVariable, -1);
                                }
                                else
                                    if (pCol.SystemKey.Value == "RHS")        // this can happen
                                        curEquation.RHS = prow[pCol];
                                    else if (pCol.SystemKey.Value == "USER")
                                    {
                                        //this row,col will not be part of this table, but rather ENTITIES table, hence skip processing in this table
                                        continue;
                                    }
                                    else
                                    {
                                        // Every other column becomes a variable named cName plus
                                        // the model name; the variable is created even when the
                                        // value is blank. A value of exactly 777 defers to the
                                        // next column as a bilinear term, a blank adds nothing,
                                        // and any other value becomes a linear coefficient.
                                        curVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(cName, m_ParentModel.Name));
                                        // 777 is compared exactly as a double, so a value such as
                                        // 777.5 is an ordinary coefficient.
                                        if (prow[pCol] == 777d)
                                            lastRowWasVariable = true;
                                        else
                                            if (prow[pCol] != 1e+30)
                                            {
                                                // A dot period counts as no specific period here, so
                                                // dot columns use the loop's period for 888 scaling,
                                                // and period-bound columns use their own.
                                                if ((pCol.Period.Value != null) && (pCol.Period.Value != "."))

                                                    CreateLinearNonzero(curEquation, curVariable, Model.Tags.Periods(pCol.Period.Value), prow[pCol]);
                                                else
                                                    CreateLinearNonzero(curEquation, curVariable, pPer, prow[pCol]);
                                            }
                                    }
                            }
                        }
                    }
                }
                else if (prow.Period.Value == null)
                {
                    // need to check "."-ness of columns - so well, basically we have HERE			
                    if (Model.IsPeriodic) // need to do periodness!
                    {
                        // Covers rows with no period tag in a periodic model. Names of up to six
                        // characters, or up to seven in a global model, become a single equation
                        // whose columns handle periods one by one; longer names become one
                        // equation per period. Example: a seven-character name in a non-global
                        // model gets one equation per period.
                        if (prow.Name.Length <= 6 || (Model.IsGlobal && prow.Name.Length <= 7))	// no tags plus global 
                        {
                            //For N and X rows the equation should already have been set up; report it if it is missing
                            if ((prow.Field[0] == "N") || (prow.Field[0] == "X"))
                            {
                                if (!prow.Name.StartsWith("NINV", false, m_ParentModel.englishCulture) && !prow.Name.StartsWith("XINV", false, m_ParentModel.englishCulture))
                                {
                                    curEquation = Model.pXLP.FindEquationObject(Model.nameConcat(prow.Name, m_ParentModel.Name));
                                    if (curEquation == null)
                                    {
                                        PimsMessage pMsgW686 = new PimsMessage("IDS_E615", new string[] { this.TableName }, "", "", new string[] { prow.Name });
                                        PimsSession.Singleton.PimsMessages.Add(pMsgW686);
                                    }
                                }
                            }


                            // The single equation is named from row and model, so all periods of
                            // this row write into it.
                            curEquation = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(prow.Name, m_ParentModel.Name));

                            // adjust row type
                            if (bFree)
                                curEquation.Type = (int)XLPMatrixConst.ctFR;

                            if ((prow.Field[0] == "G") && !bFree)
                            {
                                if (pLimRow == null || pLimRow.MAX != 1e+30)
                                {
                                    curEquation.Type = (int)PimsEquationType.GE;
                                }
                            }
                            else if ((prow.Field[0] == "L") && !bFree)
                            {
                                if (pLimRow == null || pLimRow.MIN != 1e+30)
                                    curEquation.Type = (int)PimsEquationType.LE;
                            }

                            curVariable = null;
                            bool bMsgEmitted = false;
                            foreach (PimsTableColumn pCol in prow.SparseColumnEntries)
                            {
                                // Dot-period columns expand into one variable per period inside
                                // the single equation, and each uses its period for 888 scaling. A
                                // SLACK entry here adds one slack variable named from row and
                                // model.
                                if (pCol.Period.Value == ".")
                                {
                                    // Construct variables for each period
                                    foreach (PimsPeriod pPer in Model.Tags.PeriodTagList)
                                    {
                                        // Generate Variable.
                                        // work out variable name.
                                        cName = pCol.Name;
                                        if (!pCol.Name.StartsWith("T", false, m_ParentModel.englishCulture))
                                        {
                                            iIdx = cName.LastIndexOf('.');
                                            if (iIdx > 0)
                                                cName = m_ParentModel.nameConcat(cName.Substring(0, iIdx), pPer.Name, cName.Substring(iIdx + 1));
                                        }
                                        else
                                            cName = ReplacePeriod(cName, pPer.Name);

                                        if (lastRowWasVariable)
                                        {
                                            curVariable2 = Model.pXLP.FindVariableObject(Model.nameConcat(cName, m_ParentModel.Name));
                                            Model.AddBilinearTerm(curEquation, curVariable, curVariable2, prow[pCol]);
                                            lastRowWasVariable = false;
                                        }
                                        else
                                        {
                                            if ((pCol.SystemKey.Value == "MIN") || (pCol.SystemKey.Value == "MAX") || (pCol.SystemKey.Value == "FIX") || (pCol.SystemKey.Value == "FREE"))
                                            {
                                                if (pCol.SystemKey.Value == "FIX")
                                                    curEquation.Type = XLPConstraintType.E_EQ;
                                                else
                                                    if (pCol.SystemKey.Value == "MAX")
                                                    {
                                                        if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                                            curEquation.Type = (int)PimsEquationType.LE;
                                                        else
                                                            if (!bMsgEmitted)
                                                            {
                                                                bMsgEmitted = true;
                                                                PimsMessage pMsg = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                                PimsSession.Singleton.PimsMessages.Add(pMsg);
                                                            }
                                                    }
                                                    else
                                                        if (pCol.SystemKey.Value == "MIN")
                                                        {
                                                            if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                                            {
                                                                if ((Columns["MAX"] == null) || (prow["MAX"] == 1e+30))
                                                                    curEquation.Type = (int)PimsEquationType.GE;
                                                                else
                                                                {
                                                                    if (!bMsgEmitted)
                                                                    {
                                                                        bMsgEmitted = true;
                                                                        PimsMessage pMsg = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                                        PimsSession.Singleton.PimsMessages.Add(pMsg);
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (!bMsgEmitted)
                                                                {
                                                                    bMsgEmitted = true;
                                                                    PimsMessage pMsg = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                                    PimsSession.Singleton.PimsMessages.Add(pMsg);
                                                                }
                                                            }
                                                        }
                                                        else if (pCol.SystemKey.Value == "FREE")
                                                        {
                                                            if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                                            {
                                                                if ((Columns["MAX"] == null) || (prow["MAX"] == 1e+30))
                                                                {
                                                                    if ((Columns["MIN"] == null) || (prow["MIN"] == 1e+30))
                                                                        curEquation.Type = (int)XLPMatrixConst.ctFR;
                                                                    else
                                                                    {
                                                                        if (!bMsgEmitted)
                                                                        {
                                                                            bMsgEmitted = true;
                                                                            PimsMessage pMsg = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                                            PimsSession.Singleton.PimsMessages.Add(pMsg);
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (!bMsgEmitted)
                                                                    {
                                                                        bMsgEmitted = true;
                                                                        PimsMessage pMsgW716 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                                        PimsSession.Singleton.PimsMessages.Add(pMsgW716);
                                                                    }
                                                                }

                                                            }
                                                            else
                                                            {
                                                                if (!bMsgEmitted)
                                                                {
                                                                    bMsgEmitted = true;
                                                                    PimsMessage pMsgW717 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                                    PimsSession.Singleton.PimsMessages.Add(pMsgW717);
                                                                }
                                                            }
                                                        }
                                            }
                                            else if (pCol.SystemKey.Value == "SLACK")
                                            {
                                                // Basically this only happens for periodic B/L (bladen) or X (Xsum) rows
                                                curEquation.Type = XLPConstraintType.E_EQ;
                                                // adding slack variables to balance/Xsum row - once for the row.
                                                curVariable = Model.pXLP.GetXLPVariable(Model.nameConcat(prow.Name, m_ParentModel.Name));
                                                if (prow.Field[0] == "X")
                                                    Model.NewXLPLinearNonZero(curEquation, curVariable, 1);
                                                else
                                                    if (prow.Field[0] == "N")
                                                        Model.NewXLPLinearNonZero(curEquation, curVariable, -1);
                                                // This break leaves the per-period loop, not the
                                                // column loop, so the slack variable is added once
                                                // and the remaining columns are still processed.
                                                break;
                                            }
                                            else
                                                if (pCol.SystemKey.Value == "RHS")        // this can happen
                                                    curEquation.RHS = prow[pCol];
                                                else if (pCol.SystemKey.Value == "USER")
                                                {
                                                    //this row,col will not be part of this table, but rather ENTITIES table, hence skip processing in this table
                                                    continue;
                                                }
                                                else
                                                {
                                                    curVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(cName, m_ParentModel.Name));
                                                    if (prow[pCol] == 777d)
                                                        lastRowWasVariable = true;
                                                    else
                                                        if (prow[pCol] != 1e+30)
                                                        {
                                                            if ((pCol.Period.Value != null) && (pCol.Period.Value != "."))
                                                                CreateLinearNonzero(curEquation, curVariable, Model.Tags.Periods(pCol.Period.Value), prow[pCol]);
                                                            else
                                                                CreateLinearNonzero(curEquation, curVariable, pPer, prow[pCol]);
                                                        }
                                                }
                                        }
                                    }
                                }
                                else
                                {
                                    // Generate Variable.
                                    // work out variable name.
                                    if (pCol.Period.Value == null)
                                        cName = pCol.Name;
                                    else
                                    {
                                        // A period-bound column has its own period inserted into
                                        // the name, at the last dot or through ReplacePeriod for T
                                        // columns. A period-less column keeps its plain name and
                                        // passes a null period below, so its 888 value is not
                                        // scaled.
                                        cName = pCol.Name;
                                        if (!pCol.Name.StartsWith("T", false, m_ParentModel.englishCulture))
                                        {
                                            iIdx = cName.LastIndexOf('.');
                                            if (iIdx > 0)
                                                cName = m_ParentModel.nameConcat(cName.Substring(0, iIdx), pCol.Period.Value, cName.Substring(iIdx + 1));
                                        }
                                        else
                                            cName = ReplacePeriod(cName, pCol.Period.Value);
                                    }

                                    if (lastRowWasVariable)
                                    {
                                        curVariable2 = Model.pXLP.FindVariableObject(Model.nameConcat(cName, m_ParentModel.Name));
                                        Model.AddBilinearTerm(curEquation, curVariable, curVariable2, prow[pCol]);
                                        lastRowWasVariable = false;
                                    }
                                    else
                                    {
                                        if ((pCol.SystemKey.Value == "MIN") || (pCol.SystemKey.Value == "MAX") || (pCol.SystemKey.Value == "FIX") || (pCol.SystemKey.Value == "FREE"))
                                        {
                                            if (pCol.SystemKey.Value == "FIX")
                                                curEquation.Type = XLPConstraintType.E_EQ;
                                            else
                                                if (pCol.SystemKey.Value == "MAX")
                                                {
                                                    if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                                        curEquation.Type = (int)PimsEquationType.LE;
                                                    else
                                                        if (!bMsgEmitted)
                                                        {
                                                            bMsgEmitted = true;
                                                            PimsMessage pMsg = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                            PimsSession.Singleton.PimsMessages.Add(pMsg);
                                                        }
                                                }
                                                else
                                                    if (pCol.SystemKey.Value == "MIN")
                                                    {
                                                        if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                                        {
                                                            if ((Columns["MAX"] == null) || (prow["MAX"] == 1e+30))
                                                                curEquation.Type = (int)PimsEquationType.GE;
                                                            else
                                                            {
                                                                if (!bMsgEmitted)
                                                                {
                                                                    bMsgEmitted = true;
                                                                    PimsMessage pMsgW723 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                                    PimsSession.Singleton.PimsMessages.Add(pMsgW723);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (!bMsgEmitted)
                                                            {
                                                                bMsgEmitted = true;
                                                                PimsMessage pMsgW724 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                                PimsSession.Singleton.PimsMessages.Add(pMsgW724);
                                                            }
                                                        }
                                                    }
                                                    else if (pCol.SystemKey.Value == "FREE")
                                                    {
                                                        if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                                        {
                                                            if ((Columns["MAX"] == null) || (prow["MAX"] == 1e+30))
                                                            {
                                                                if ((Columns["MIN"] == null) || (prow["MIN"] == 1e+30))
                                                                    curEquation.Type = (int)XLPMatrixConst.ctFR;
                                                                else
                                                                {
                                                                    if (!bMsgEmitted)
                                                                    {
                                                                        bMsgEmitted = true;
                                                                        PimsMessage pMsgW726 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                                        PimsSession.Singleton.PimsMessages.Add(pMsgW726);
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (!bMsgEmitted)
                                                                {
                                                                    bMsgEmitted = true;
                                                                    PimsMessage pMsgW727 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                                    PimsSession.Singleton.PimsMessages.Add(pMsgW727);
                                                                }
                                                            }

                                                        }
                                                        else
                                                        {
                                                            if (!bMsgEmitted)
                                                            {
                                                                bMsgEmitted = true;
                                                                PimsMessage pMsgW728 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                                PimsSession.Singleton.PimsMessages.Add(pMsgW728);
                                                            }
                                                        }
                                                    }
                                        }
                                        else if (pCol.SystemKey.Value == "SLACK")
                                        {
                                            // Basically this only happens for periodic B/L (bladen) or X (Xsum) rows
                                            curEquation.Type = XLPConstraintType.E_EQ;
                                            // adding slack variables to balance/Xsum row.
                                            curVariable = Model.pXLP.GetXLPVariable(Model.nameConcat(prow.Name, pCol.Period.Value, m_ParentModel.Name));
                                            if (prow.Field[0] == "X")
                                                Model.NewXLPLinearNonZero(curEquation, curVariable, 1);
                                            else
                                                if (prow.Field[0] == "N")
                                                   Model.NewXLPLinearNonZero(curEquation, curVariable, -1);
                                        }
                                        else
                                            if (pCol.SystemKey.Value == "RHS")        // this can happen
                                                curEquation.RHS = prow[pCol];
                                            else if (pCol.SystemKey.Value == "USER")
                                            {
                                                //this row,col will not be part of this table, but rather ENTITIES table, hence skip processing in this table
                                                continue;
                                            }
                                            else
                                            {
                                                curVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(cName, m_ParentModel.Name));
                                                if (prow[pCol] == 777d)
                                                    lastRowWasVariable = true;
                                                else
                                                    if (prow[pCol] != 1e+30)
                                                    {
                                                        if (pCol.Period.Value != null && pCol.Period.Value != ".")
                                                            CreateLinearNonzero(curEquation, curVariable, Model.Tags.Periods(pCol.Period.Value), prow[pCol]);
                                                        else
                                                            CreateLinearNonzero(curEquation, curVariable, null, prow[pCol]);
                                                    }
                                            }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // longer row names: one equation per period
                            foreach (PimsPeriod pPer in Model.Tags.PeriodTagList)
                            {
                                //For N and X rows the equation should already have been set up; report it if it is missing
                                if ((prow.Field[0] == "N") || (prow.Field[0] == "X"))
                                {
                                    // For longer names each period gets its own equation, named
                                    // from row, period and model, and the N and X existence check
                                    // with IDS_E615 runs once per period.
                                    if (!prow.Name.StartsWith("NINV", false, m_ParentModel.englishCulture) && !prow.Name.StartsWith("XINV", false, m_ParentModel.englishCulture))
                                    {
                                        curEquation = Model.pXLP.FindEquationObject(Model.nameConcat(prow.Name, pPer.Name, m_ParentModel.Name));
                                        if (curEquation == null)
                                        {
                                            PimsMessage pMsgW730 = new PimsMessage("IDS_E615", new string[] { this.TableName }, "", "", new string[] { prow.Name });
                                            PimsSession.Singleton.PimsMessages.Add(pMsgW730);
                                        }
                                    }
                                }

                                // Locate equation for this row and period.
                                curEquation = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(prow.Name, pPer.Name, m_ParentModel.Name));
                                // adjust row type
                                if (bFree)
                                    curEquation.Type = (int)XLPMatrixConst.ctFR;

                                // As in the dot-row branch, PeriodContext is set only around the
                                // PROCLIM reads.
                                m_ParentModel.PeriodContext = pPer;
                                if ((prow.Field[0] == "G") && !bFree)
                                {
                                    if (pLimRow == null || pLimRow.MAX != 1e+30)
                                        curEquation.Type = (int)PimsEquationType.GE;
                                }
                                else if ((prow.Field[0] == "L") && !bFree)
                                {
                                    if (pLimRow == null || pLimRow.MIN != 1e+30)
                                        curEquation.Type = (int)PimsEquationType.LE;
                                }
                                m_ParentModel.PeriodContext = null;

                                curVariable = null;
                                // bMsgEmitted is reset per period here as well. The typing rules
                                // match the other branches but are written as combined conditions.
                                bool bMsgEmitted = false;
                                // Go through all columns
                                foreach (PimsTableColumn pCol in prow.SparseColumnEntries)
                                {
                                    // work out variable name.
                                    if (pCol.Period.Value == null)
                                        cName = Model.nameConcat(pCol.Name, pPer.Name);
                                    else
                                    {
                                        cName = pCol.Name;
                                        if (!pCol.Name.StartsWith("T", false, m_ParentModel.englishCulture))
                                        {
                                            iIdx = cName.LastIndexOf('.');
                                            if (iIdx > 0)
                                                cName = m_ParentModel.nameConcat(cName.Substring(0, iIdx), pPer.Name, cName.Substring(iIdx + 1));
                                        }
                                        else
                                            cName = ReplacePeriod(cName, pPer.Name);
                                    }

                                    // As in every branch, the column right after a 777 entry is
                                    // taken as the second bilinear factor, and it is neither typed
                                    // nor added linearly.
                                    if (lastRowWasVariable)
                                    {
                                        curVariable2 = Model.pXLP.FindVariableObject(Model.nameConcat(cName, m_ParentModel.Name));
                                        Model.AddBilinearTerm(curEquation, curVariable, curVariable2, prow[pCol]);
                                        lastRowWasVariable = false;
                                    }
                                    else if ((pCol.SystemKey.Value == "MIN") || (pCol.SystemKey.Value == "MAX") || (pCol.SystemKey.Value == "FIX") || (pCol.SystemKey.Value == "FREE"))
                                    {
                                        if (pCol.SystemKey.Value == "FIX")
                                            curEquation.Type = XLPConstraintType.E_EQ;
                                        else if (pCol.SystemKey.Value == "MAX")
                                        {
                                            if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                                curEquation.Type = (int)PimsEquationType.LE;
                                            else if (!bMsgEmitted)
                                            {
                                                bMsgEmitted = true;
                                                PimsSession.Singleton.PimsMessages.Add(new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name }));
                                            }
                                        }
                                        else if (pCol.SystemKey.Value == "MIN")
                                        {
                                            // MIN gives GE only when both FIX and MAX are blank or
                                            // absent, the same outcome as the nested tests in the
                                            // other branches.
                                            if (((Columns["FIX"] == null) || (prow["FIX"] == 1e+30)) && ((Columns["MAX"] == null) || (prow["MAX"] == 1e+30)))
                                                curEquation.Type = (int)PimsEquationType.GE;
                                            else if (!bMsgEmitted)
                                            {
                                                bMsgEmitted = true;
                                                PimsSession.Singleton.PimsMessages.Add(new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name }));
                                            }
                                        }
                                        else if (pCol.SystemKey.Value == "FREE")
                                        {
                                            if (((Columns["FIX"] == null) || (prow["FIX"] == 1e+30)) && ((Columns["MAX"] == null) || (prow["MAX"] == 1e+30)) && ((Columns["MIN"] == null) || (prow["MIN"] == 1e+30)))
                                                curEquation.Type = (int)XLPMatrixConst.ctFR;
                                            else if (!bMsgEmitted)
                                            {
                                                bMsgEmitted = true;
                                                PimsSession.Singleton.PimsMessages.Add(new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name }));
                                            }
                                        }
                                    }
                                    else if (pCol.SystemKey.Value == "SLACK")
                                    {
                                        // adding slack variables to balance/Xsum row.
                                        curEquation.Type = XLPConstraintType.E_EQ;
                                        // The slack variable name includes the loop's period, so
                                        // each per-period equation gets its own slack variable.
                                        curVariable = Model.pXLP.GetXLPVariable(Model.nameConcat(prow.Name, pPer.Name, m_ParentModel.Name));
                                        if (prow.Field[0] == "X")
                                            Model.NewXLPLinearNonZero(curEquation, curVariable, 1);
                                        else if (prow.Field[0] == "N")
                                            Model.NewXLPLinearNonZero(curEquation, curVariable, -1);
                                    }
                                    else if (pCol.SystemKey.Value == "RHS")
                                        curEquation.RHS = prow[pCol];
                                    else if (pCol.SystemKey.Value != "USER")
                                    {
                                        curVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(cName, m_ParentModel.Name));
                                        if (prow[pCol] == 777d)
                                            lastRowWasVariable = true;
                                        else if (prow[pCol] != 1e+30)
                                        {
                                            if ((pCol.Period.Value != null) && (pCol.Period.Value != "."))
                                                CreateLinearNonzero(curEquation, curVariable, Model.Tags.Periods(pCol.Period.Value), prow[pCol]);
                                            else
                                                CreateLinearNonzero(curEquation, curVariable, pPer, prow[pCol]);
                                        }
                                    }
                                }
                            }
                        }
                        // continue skips the non-periodic code below, which would otherwise build
                        // a second equation for this row.
                        continue;
                    }
                    // non-periodic model
                    //For N and X rows the equation should already have been set up; report it if it is missing
                    if ((prow.Field[0] == "N") || (prow.Field[0] == "X"))
                    {
                        // In a non-periodic model a period-less row gets a single equation named
                        // from row and model, and every variable is named from column and model
                        // with no period handling.
                        if (!prow.Name.StartsWith("NINV", false, m_ParentModel.englishCulture) && !prow.Name.StartsWith("XINV", false, m_ParentModel.englishCulture))
                        {
                            curEquation = Model.pXLP.FindEquationObject(Model.nameConcat(prow.Name, m_ParentModel.Name));
                            if (curEquation == null)
                            {
                                PimsMessage pMsgE615 = new PimsMessage("IDS_E615", new string[] { this.TableName }, "", "", new string[] { prow.Name });
                                PimsSession.Singleton.PimsMessages.Add(pMsgE615);
                            }
                        }
                    }
                    // Locate equation for this row.	
                    curEquation = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(prow.Name, m_ParentModel.Name));

                    // adjust row type
                    if (bFree)
                        curEquation.Type = (int)XLPMatrixConst.ctFR;

                    if ((prow.Field[0] == "G") && !bFree)
                    {
                        if (pLimRow == null || pLimRow.MAX != 1e+30)
                        {
                            curEquation.Type = (int)PimsEquationType.GE;
                        }
                    }
                    else if ((prow.Field[0] == "L") && !bFree)
                    {
                        if (pLimRow == null || pLimRow.MIN != 1e+30)
                            curEquation.Type = (int)PimsEquationType.LE;
                    }

                    curVariable = null;

                    // This is the row loop
                    // Go through all columns
                    bool bMsgEmited = false;
                    // bMsgEmited is declared once per row here, so at most one IDS_W173 is raised
                    // per row. The typing rules are the same as in the periodic branches.
                    foreach (PimsTableColumn pCol in prow.SparseColumnEntries)
                    {
                        if (lastRowWasVariable)
                        {
                            curVariable2 = Model.pXLP.FindVariableObject(Model.nameConcat(pCol.Name, m_ParentModel.Name));
                            Model.AddBilinearTerm(curEquation, curVariable, curVariable2, prow[pCol]);
                            lastRowWasVariable = false;
                        }
                        else if ((pCol.SystemKey.Value == "MIN") || (pCol.SystemKey.Value == "MAX") || (pCol.SystemKey.Value == "FIX") || (pCol.SystemKey.Value == "FREE"))
                        {
                            if (pCol.SystemKey.Value == "FIX")
                                curEquation.Type = XLPConstraintType.E_EQ;
                            else
                                if (pCol.SystemKey.Value == "MAX")
                                {
                                    if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                        curEquation.Type = (int)PimsEquationType.LE;
                                    else
                                        if (!bMsgEmited)
                                        {
                                            bMsgEmited = true;
                                            PimsMessage pMsgW773 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                            PimsSession.Singleton.PimsMessages.Add(pMsgW773);
                                        }
                                }
                                else
                                    if (pCol.SystemKey.Value == "MIN")
                                    {
                                        if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                        {
                                            if ((Columns["MAX"] == null) || (prow["MAX"] == 1e+30))
                                                curEquation.Type = (int)PimsEquationType.GE;
                                            else
                                            {
                                                if (!bMsgEmited)
                                                {
                                                    bMsgEmited = true;
                                                    PimsMessage pMsgW776 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                    PimsSession.Singleton.PimsMessages.Add(pMsgW776);
                                                }
                                            }

                                        }
                                        else
                                        {
                                            if (!bMsgEmited)
                                            {
                                                bMsgEmited = true;
                                                PimsMessage pMsgW777 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                PimsSession.Singleton.PimsMessages.Add(pMsgW777);
                                            }
                                        }
                                    }
                                    else if (pCol.SystemKey.Value == "FREE")
                                    {
                                        if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                        {
                                            if ((Columns["MAX"] == null) || (prow["MAX"] == 1e+30))
                                            {
                                                if ((Columns["MIN"] == null) || (prow["MIN"] == 1e+30))
                                                    curEquation.Type = (int)XLPMatrixConst.ctFR;
                                                else
                                                {
                                                    if (!bMsgEmited)
                                                    {
                                                        bMsgEmited = true;
                                                        PimsMessage pMsgW779 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                        PimsSession.Singleton.PimsMessages.Add(pMsgW779);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (!bMsgEmited)
                                                {
                                                    bMsgEmited = true;
                                                    PimsMessage pMsgW780 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                    PimsSession.Singleton.PimsMessages.Add(pMsgW780);
                                                }
                                            }

                                        }
                                        else
                                        {
                                            if (!bMsgEmited)
                                            {
                                                bMsgEmited = true;
                                                PimsMessage pMsgW781 = new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name });
                                                PimsSession.Singleton.PimsMessages.Add(pMsgW781);
                                            }
                                        }
                                    }
                        }
                        else if (pCol.SystemKey.Value == "SLACK")
                        {
                            // Basically this only happens for B/L (bladen) or X (Xsum) rows
                            curEquation.Type = XLPConstraintType.E_EQ;
                            // adding slack variables to balance/Xsum row.
                            curVariable = Model.pXLP.GetXLPVariable(Model.nameConcat(prow.Name, m_ParentModel.Name));
                            if (prow.Field[0] == "X")
                                Model.NewXLPLinearNonZero(curEquation, curVariable, 1);
                            else
                                if (prow.Field[0] == "N")
                                   Model.NewXLPLinearNonZero(curEquation, curVariable, -1);
                        }
                        else
                            if (pCol.SystemKey.Value == "RHS")        // this can happen
                                curEquation.RHS = prow[pCol];
                            else if (pCol.SystemKey.Value == "USER")
                            {
                                //this row,col will not be part of this table, but rather ENTITIES table, hence skip processing in this table
                                continue;
                            }
                            else
                            {
                                // Coefficients go straight to NewXLPLinearNonZero, so an 888 value
                                // is never rescaled here. CreateLinearNonzero likewise rescales
                                // only in periodic models.
                                curVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(pCol.Name, m_ParentModel.Name));
                                if (prow[pCol] == 777d)
                                    lastRowWasVariable = true;
                                else
                                    if (prow[pCol] != 1e+30)
                                        Model.NewXLPLinearNonZero(curEquation, curVariable, prow[pCol]);
                            }
                    }
                }
                else
                {
                    // row bound to a specific period
                    PimsPeriod rowPer = Model.MainModel.Tags.Periods(prow.Period.Value);
                    // A row bound to one specific period looks that period up in the main model's
                    // tags. If the period is unknown, the row produces no equation and no message.
                    if (rowPer != null)
                    {
                        //For N and X rows the equation should already have been set up; report it if it is missing
                        if ((prow.Field[0] == "N") || (prow.Field[0] == "X"))
                        {
                            if (!prow.Name.StartsWith("NINV", false, m_ParentModel.englishCulture) && !prow.Name.StartsWith("XINV", false, m_ParentModel.englishCulture))
                            {
                                curEquation = Model.pXLP.FindEquationObject(Model.nameConcat(prow.Name, m_ParentModel.Name));
                                if (curEquation == null)
                                {
                                    PimsMessage pMsgE615 = new PimsMessage("IDS_E615", new string[] { this.TableName }, "", "", new string[] { prow.Name });
                                    PimsSession.Singleton.PimsMessages.Add(pMsgE615);
                                }
                            }
                        }

                        // Locate equation for this row.
                        curEquation = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(prow.Name, m_ParentModel.Name));

                        // adjust row type
                        if (bFree)
                            curEquation.Type = (int)XLPMatrixConst.ctFR;

                        m_ParentModel.PeriodContext = rowPer;
                        if ((prow.Field[0] == "G") && !bFree)
                        {
                            if (pLimRow == null || pLimRow.MAX != 1e+30)
                                curEquation.Type = (int)PimsEquationType.GE;
                        }
                        else if ((prow.Field[0] == "L") && !bFree)
                        {
                            if (pLimRow == null || pLimRow.MIN != 1e+30)
                                curEquation.Type = (int)PimsEquationType.LE;
                        }
                        m_ParentModel.PeriodContext = null;

                        // names of period specific columns already handled
                        ArrayList usedNames = new ArrayList();
                        // bMsgEmitted is declared outside the period loop here, so only one
                        // IDS_W173 is raised for the row across all periods.
                        bool bMsgEmitted = false;
                        // The single equation receives entries for every period. Period-less and
                        // dot columns produce one variable per period, while period-bound columns
                        // are recorded in usedNames and handled on the first pass only. Example: a
                        // period-less column ABC with periods 1 and 2 adds variables
                        // nameConcat(ABC, 1) and nameConcat(ABC, 2) to the same equation.
                        foreach (PimsPeriod pPer in Model.Tags.PeriodTagList)
                        {
                            curVariable = null;
                            foreach (PimsTableColumn pCol in prow.SparseColumnEntries)
                            {
                                // Period-bound columns keep this unchanged name, so their
                                // variables carry no inserted period; their own period is used
                                // only for scaling.
                                cName = pCol.Name;
                                if (pCol.Period.Value == null || pCol.Period.Value == ".")
                                {
                                    if (pCol.Period.Value == null)
                                        cName = Model.nameConcat(pCol.Name, pPer.Name);
                                    else if (!pCol.Name.StartsWith("T", false, m_ParentModel.englishCulture))
                                    {
                                        iIdx = cName.LastIndexOf('.');
                                        if (iIdx > 0)
                                            cName = m_ParentModel.nameConcat(cName.Substring(0, iIdx), pPer.Name, cName.Substring(iIdx + 1));
                                    }
                                    else
                                        cName = ReplacePeriod(cName, pPer.Name);

                                    // Only period-bound names are ever added to usedNames, so this
                                    // check skips a per-period name only when it equals a
                                    // period-bound column name handled earlier.
                                    if (usedNames.Contains(cName))
                                        continue;
                                }
                                else
                                {
                                    // period specific column - handle only once
                                    if (usedNames.Contains(cName))
                                        continue;
                                    usedNames.Add(cName);
                                }

                                if (lastRowWasVariable)
                                {
                                    curVariable2 = Model.pXLP.FindVariableObject(Model.nameConcat(cName, m_ParentModel.Name));
                                    if (curVariable2 != null)
                                        Model.AddBilinearTerm(curEquation, curVariable, curVariable2, prow[pCol]);
                                    lastRowWasVariable = false;
                                }
                                else if ((pCol.SystemKey.Value == "MIN") || (pCol.SystemKey.Value == "MAX") || (pCol.SystemKey.Value == "FIX") || (pCol.SystemKey.Value == "FREE"))
                                {
                                    if (pCol.SystemKey.Value == "FIX")
                                        curEquation.Type = XLPConstraintType.E_EQ;
                                    else if (pCol.SystemKey.Value == "MAX")
                                    {
                                        if ((Columns["FIX"] == null) || (prow["FIX"] == 1e+30))
                                            curEquation.Type = (int)PimsEquationType.LE;
                                        else if (!bMsgEmitted)
                                        {
                                            bMsgEmitted = true;
                                            PimsSession.Singleton.PimsMessages.Add(new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name }));
                                        }
                                    }
                                    else if (pCol.SystemKey.Value == "MIN")
                                    {
                                        if (((Columns["FIX"] == null) || (prow["FIX"] == 1e+30)) && ((Columns["MAX"] == null) || (prow["MAX"] == 1e+30)))
                                            curEquation.Type = (int)PimsEquationType.GE;
                                        else if (!bMsgEmitted)
                                        {
                                            bMsgEmitted = true;
                                            PimsSession.Singleton.PimsMessages.Add(new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name }));
                                        }
                                    }
                                    else if (pCol.SystemKey.Value == "FREE")
                                    {
                                        if (((Columns["FIX"] == null) || (prow["FIX"] == 1e+30)) && ((Columns["MAX"] == null) || (prow["MAX"] == 1e+30)) && ((Columns["MIN"] == null) || (prow["MIN"] == 1e+30)))
                                            curEquation.Type = (int)XLPMatrixConst.ctFR;
                                        else if (!bMsgEmitted)
                                        {
                                            bMsgEmitted = true;
                                            PimsSession.Singleton.PimsMessages.Add(new PimsMessage("IDS_W173", new string[] { }, prow.Name, pCol.Name, new string[] { prow.Name }));
                                        }
                                    }
                                }
                                else if (pCol.SystemKey.Value == "SLACK")
                                {
                                    // adding slack variables to balance/Xsum row.
                                    curEquation.Type = XLPConstraintType.E_EQ;
                                    // A SLACK column is handled on every period pass, so
                                    // NewXLPLinearNonZero is called for the same row-plus-model
                                    // slack variable once per period.
                                    curVariable = Model.pXLP.GetXLPVariable(Model.nameConcat(prow.Name, m_ParentModel.Name));
                                    if (prow.Field[0] == "X")
                                        Model.NewXLPLinearNonZero(curEquation, curVariable, 1);
                                    else if (prow.Field[0] == "N")
                                        Model.NewXLPLinearNonZero(curEquation, curVariable, -1);
                                }
                                else if (pCol.SystemKey.Value == "RHS")
                                    curEquation.RHS = prow[pCol];
                                else if (pCol.SystemKey.Value != "USER")
                                {
                                    curVariable = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(cName, m_ParentModel.Name));
                                    if (prow[pCol] == 777d)
                                        lastRowWasVariable = true;
                                    else if (prow[pCol] != 1e+30)
                                    {
                                        // Period-bound columns are scaled with their own period,
                                        // and all other columns with the current loop period.
                                        if ((pCol.Period.Value != null) && (pCol.Period.Value != "."))
                                            CreateLinearNonzero(curEquation, curVariable, Model.Tags.Periods(pCol.Period.Value), prow[pCol]);
                                        else
                                            CreateLinearNonzero(curEquation, curVariable, pPer, prow[pCol]);
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
            }
            #endregion
            // rValue is the base.Generate result and nothing in this method lowers it, so messages
            // raised here do not change the return value.
            return rValue;
        }

        /// <summary>
        /// Adds a linear nonzero to the equation. A coefficient of +/-888 in a periodic model
        /// is replaced by the signed length of the given period.
        /// </summary>
        public void CreateLinearNonzero(XLPEquation pEqn, XLPVariable pVar, PimsPeriod pPer, double dCoeff)
        {
            // scale it down.
            if ((int)Math.Abs(dCoeff) == 888 && Model.IsPeriodic && pPer != null)
            {
                // The (int) casts truncate, so any coefficient of magnitude from 888 up to but not
                // including 889 triggers the rewrite, and (int)dCoeff / (int)Math.Abs(dCoeff)
                // gives its sign as 1 or -1. Example: -888 with a period of length 7 becomes -7.
                Model.NewXLPLinearNonZero(pEqn, pVar, ((int)dCoeff / (int)Math.Abs(dCoeff)) * pPer.Length);
            }
            else
            {
                // Every other case, including 888 with a null period or in a non-periodic model,
                // passes the coefficient unchanged.
                Model.NewXLPLinearNonZero(pEqn, pVar, dCoeff);
            }
        }

        /// <summary>
        /// Replaces period tag in tau slot in the name with the specified
        /// period name. (9 character format)
        /// </summary>
        /// <param name="strName">Variable name to rework</param>
        /// <param name="strPeriod">Period name</param>
        /// <returns></returns>
        private string ReplacePeriod(string strName, string strPeriod)
        {
            // rName is built only in the branch for the main model of a global setup; the other
            // branch returns directly.
            string rName = "";
            // For the main model of a global setup, the period goes into the fixed slot at index
            // 7, and only if that character is a dot. Every other character, other dots included,
            // is copied. Example: TABCDEF.X with period 2 gives TABCDEF2X, and a name with no dot
            // at index 7 comes back unchanged.
            if (m_ParentModel.IsGlobal && (m_ParentModel == m_ParentModel.MainModel))
            {
                for (int i = 0; i < strName.Length; i++)
                    if ((i == 7) && (strName[i] == '.'))
                        rName += strPeriod;
                    else
                        rName += strName[i].ToString();
            }
            else
            {
                // Otherwise the last dot is replaced through nameConcat, as for the non-T column
                // names in Generate. A name without a dot, or whose last dot is at index 0, is
                // returned as it is. Example: TAB.CD with period 2 gives nameConcat(TAB, 2, CD).
                int tIdx = strName.LastIndexOf('.');
                if (tIdx > 0)
                    return m_ParentModel.nameConcat(strName.Substring(0, tIdx), strPeriod, strName.Substring(tIdx + 1));
                else
                    return strName;
            }

            return rName;
        }


    }
}
