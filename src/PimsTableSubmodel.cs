#region Using Directives

using System;
using System.Collections;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;

using System.Collections.Generic;

#endregion
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// A PimsTableStandard that keeps the SUBMODS attributes of one submodel (report, combine, PI
    /// and disable flags, plus per-submodel qualities) as fields, and whose overrides replace the
    /// generic tag parsing, validation, matrix generation and case handling with submodel rules.
    /// </summary>
    public class PimsTableSubmodel : PimsTableStandard
    {
        /*** SubModel attributes *******************/
        private string description;             // Description of submodel
        /// <summary>
        /// Set from the SUBMODS REPORT column by SetAttributes, where the cell value is cast to
        /// int, so a cell of 2.7 is stored as 2; both constructors start it at 1.
        /// </summary>
        private int report;                      // 0 = handled locally, 1 = handled in 1st level, 2 = handled in 2nd level
        /// <summary>
        /// Starts as PimsTable.EMPTYVAL in both constructors and is replaced only when SUBMODS has
        /// a non-empty COMBINE cell for this submodel; the cell value is then stored unchanged.
        /// </summary>
        private double combine;                  // 999 means combine blend component qualities, other just carry over from 1st level to 2nd
        /// <summary>
        /// SetAttributes turns this on when the PI cell holds any non-empty value, including 0;
        /// nothing in this class turns it back off.
        /// </summary>
        private bool pi;                         // true if to use inventory data in model
        /// <summary>
        /// Any non-empty DISABLE cell sets this, whatever its number. When it is set, AddGlobalTags
        /// registers nothing, ValidateDuringLoad and Validate return true at once, and Generate
        /// adds no equations or variables.
        /// </summary>
        private bool disable;                    // true if submodel is disabled
        /// <summary>
        /// Only the protected constructor assigns it explicitly; the public one leaves it at the
        /// bool default of false. Nothing in this class reads it.
        /// </summary>
        private bool crudeSubmodel;              // true if it is a crude submodel - and needs the recursions to be fixed
        /// <summary>
        /// Filled by SetAttributes with one entry per SUBMODS column that names a known quality. It
        /// is appended to and never cleared, so a second SetAttributes call adds the same qualities
        /// again.
        /// </summary>
        private List<PimsSubmodelQuality> qualities;    // Qualities recorded for submodels
        /// <summary>
        /// Holds the materials whose PCALC lookups are currently open in UpdatePRowValue. A
        /// material is pushed before the nested call and popped in a finally block, so the list is
        /// empty again whenever the outermost call returns or throws.
        /// </summary>
        private List<string> m_PcalcInProgress = new List<string>();    // Materials on the current PCALC lookup chain
        /*******************************************/

        public PimsTableSubmodel(PimsModel Model, string PimsTableName, Array Data = null)
            : base(Model, PimsTableName, Data)
        {
            // The base constructor runs first with the model, table name and optional data. These
            // defaults are applied afterwards and match those of the protected constructor, except
            // crudeSubmodel, which keeps its default of false here.
            report = 1;
            combine = PimsTable.EMPTYVAL;                  // Submodels always keep the standard combine values
            pi = false;
            disable = false;
            qualities = new List<PimsSubmodelQuality>();
        }
        /// <summary>
        /// Parameterless constructor that ReplicateTable uses for the replica instance. It sets the
        /// same attribute defaults as the public constructor, starting from the base class's
        /// parameterless construction instead of loading table data.
        /// </summary>
        protected PimsTableSubmodel()
        {
            report = 1;
            combine = PimsTable.EMPTYVAL;
            pi = false;
            disable = false;
            crudeSubmodel = false;
            qualities = new List<PimsSubmodelQuality>();
        }

        /******************* SubModel Attribute properties ***/
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        /// <summary>
        /// Plain accessor over report with no range check, so any int that a SUBMODS cell casts to
        /// is accepted.
        /// </summary>
        public int ReportFlag
        {
            get { return report; }
            set { report = value; }
        }
        /// <summary>
        /// Exposes combine unchanged; it equals PimsTable.EMPTYVAL until SetAttributes reads a
        /// non-empty COMBINE cell.
        /// </summary>
        public double CombineFlag
        {
            get { return combine; }
            set { combine = value; }
        }
        public bool DoPi
        {
            get { return pi; }
            set { pi = value; }
        }
        /// <summary>
        /// Read at the top of AddGlobalTags, ValidateDuringLoad, Validate and Generate. Setting it
        /// after those methods have run does not undo what they already registered or generated.
        /// </summary>
        public bool IsDisabled
        {
            get { return disable; }
            set { disable = value; }
        }
        public bool IsCrudeSubmodel
        {
            get { return crudeSubmodel; }
            set { crudeSubmodel = value; }
        }
        /// <summary>
        /// Returns the live list rather than a copy, so items added by callers and by SetAttributes
        /// end up in the same object.
        /// </summary>
        public List<PimsSubmodelQuality> Qualities
        {
            get { return qualities; }
        }

        /// <summary>
        /// Stores a fresh PimsTableSubmodel, built with the protected constructor's defaults, in
        /// m_Clone before handing over to the base replication, so the object in m_Clone is of this
        /// subtype. Description, flags and qualities of this instance are not copied here.
        /// </summary>
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableSubmodel();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// This function is overridden because we need to parse tags for submodels.
        /// </summary>
        /// <param name="pRow"></param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // Base parsing runs first. In extended-tag mode the code below reads pRow.Field[0]
            // through Field[3], so Field must already hold the split name when this branch runs.
            base.ParseRowTag(pRow);

            // There are two parsing modes. With extended tags the row name is already split into
            // positional fields, and only the role of each field is assigned. Without them the
            // name is a packed string, and its pieces are cut out by fixed widths after the
            // leading system key.
            if (MainModel.Settings.ExtendedTags)
            {
                // The first field is taken as the system key and looked up in systemRowKeys, which
                // LoadSystemKeys fills. If the first field is not a loaded key, RowTypeCode stays
                // as the base set it and no role lists are added.
                pRow.SystemKey.Value = pRow.Field[0];
                object aObj = systemRowKeys[pRow.SystemKey.Value];
                if (aObj != null)
                {
                    pRow.RowTypeCode = (int)aObj;
                    // Each code decides which later fields become materials, utilities, user
                    // fields, qualities, capacities or a second system key. Codes loaded by
                    // LoadSystemKeys but not listed here (26, 23, 22, 11 and 13) get their
                    // RowTypeCode and nothing else.
                    switch ((int)aObj)
                    {
                        // These four codes treat the second field as a material name. For codes 42
                        // and 45, AddGlobalTags later registers that material with the parent
                        // model.
                        case 8:
                        case 33:
                        case 42:
                        case 45:
                            pRow.Material.Add(pRow.Field[1]);
                            break;
                        case 40:
                            pRow.Utility.Add(pRow.Field[1]);
                            break;
                        // Two-part rows: both fields after the key are stored as user fields, in
                        // order.
                        case 10:
                        case 14:
                        case 19:
                        case 62:
                            pRow.User.Add(pRow.Field[1]);
                            pRow.User.Add(pRow.Field[2]);
                            break;
                        // Quality comes first and material second, so a row with fields key, Q, M
                        // gets Quality Q and Material M.
                        case 25:
                        case 47:
                            pRow.Quality.Add(pRow.Field[1]);
                            pRow.Material.Add(pRow.Field[2]);
                            break;
                        // The third field is optional here. It is read only when exactly three
                        // fields exist, so a row with two fields gets just the capacity.
                        case 5:
                            pRow.Capacity.Add(pRow.Field[1]);
                            if (pRow.Field.Count == 3)
                                pRow.User.Add(pRow.Field[2]);
                            break;
                        // Same role assignment as the 25/47 case, under its own label.
                        case 32:
                            pRow.Quality.Add(pRow.Field[1]);
                            pRow.Material.Add(pRow.Field[2]);
                            break;
                        // The third field is pushed onto SystemKey as a second entry, after the
                        // Value set above. The optional fourth field becomes a user field only
                        // when exactly four fields exist.
                        case 27:
                            pRow.User.Add(pRow.Field[1]);
                            pRow.SystemKey.Add(pRow.Field[2]);
                            if (pRow.Field.Count == 4)
                                pRow.User.Add(pRow.Field[3]);
                            break;
                        case 48:
                            pRow.User.Add(pRow.Field[1]);
                            break;
                    }
                }
            }
            else
            {
                // In packed mode, aWord stays the full name for the length tests below, while
                // aTest will hold whatever follows the matched key.
                string aWord = pRow.Name;    // Just make a cheap copy
                // Keys are tried in the reversed sorted order that LoadSystemKeys builds, so a
                // longer key is tried before any shorter key that is its prefix. With keys "R" and
                // "RBAL", the name "RBALABC" matches "RBAL" first instead of being split as "R"
                // plus "BALABC".
                foreach (string key in sortedSystemRowKeys)
                {
                    // The comparison is case-sensitive (ignoreCase false) under the model's
                    // English culture, so names starting with a lower-case "e" and an upper-case
                    // "E" match different keys.
                    if (aWord.StartsWith(key, false, m_ParentModel.englishCulture))
                    {
                        pRow.Field.Add(key);        // Save system key of row as first field key
                        pRow.SystemKey.Value = key;        // And stash in tag for future access to system row keys
                        // The code comes from the same dictionary LoadSystemKeys filled alongside
                        // sortedSystemRowKeys, so every key reached in this loop has an entry.
                        pRow.RowTypeCode = (int)systemRowKeys[key];
                        string aTest = pRow.Name.Substring(key.Length);   // Get what is left below
                        switch (pRow.RowTypeCode)
                        {
                            // The whole remainder becomes one material field. For example, with a
                            // key "K", the name "KABC" gives fields "K" and "ABC", and Material
                            // "ABC".
                            case 8:
                            case 33:
                            case 42:
                            case 45:
                                pRow.Field.Add(aTest);
                                pRow.Material.Add(aTest);
                                break;
                            case 40:
                                pRow.Field.Add(aTest);
                                pRow.Utility.Add(aTest);
                                break;
                            // The width rules depend on the full name's length. At exactly 8
                            // characters, the remainder is cut into 3 + 3 characters plus its last
                            // character, so with a one-character key "K", "KABCDEFG" gives "ABC",
                            // "DEF" and "G". Names longer than 4 are cut into 3 characters plus
                            // the rest, and shorter names get no extra fields.
                            case 10:
                            case 14:
                            case 19:
                            case 62:
                                if (aWord.Length == 8)
                                {
                                    pRow.Field.Add(aTest.Substring(0, 3));
                                    pRow.Field.Add(aTest.Substring(3, 3));
                                    pRow.Field.Add(aTest.Substring(aTest.Length - 1, 1));
                                    // User receives Field[1] to Field[3], the three pieces just
                                    // added after the key in Field[0].
                                    pRow.User.Add(pRow.Field[1]);
                                    pRow.User.Add(pRow.Field[2]);
                                    pRow.User.Add(pRow.Field[3]);
                                }
                                else if (aWord.Length > 4)
                                {
                                    pRow.Field.Add(aTest.Substring(0, 3));
                                    pRow.Field.Add(aTest.Substring(3));
                                    pRow.User.Add(pRow.Field[1]);
                                    pRow.User.Add(pRow.Field[2]);
                                }
                                break;
                            // Only a remainder of exactly six characters is split, as 3 + 3, into
                            // quality and material: "ABCDEF" gives Quality "ABC" and Material
                            // "DEF". Any other length leaves the row with just the key field.
                            case 25:
                            case 47:
                                if (aTest.Length == 6)
                                {
                                    pRow.Field.Add(aTest.Substring(0, 3));
                                    pRow.Field.Add(aTest.Substring(3, 3));
                                    pRow.Quality.Add(pRow.Field[1]);
                                    pRow.Material.Add(pRow.Field[2]);
                                }
                                break;
                            // A remainder longer than 8 gives a 6-character first part and the 3
                            // characters after it: "ABCDEFGHIJ" gives "ABCDEF" and "GHI", and the
                            // tenth character is not stored. A remainder of exactly six characters
                            // is cut 3 + 3, and other lengths add nothing.
                            case 32:
                                if (aTest.Length > 8)
                                {
                                    pRow.Field.Add(aTest.Substring(0, 6));
                                    pRow.Field.Add(aTest.Substring(6, 3));
                                }
                                else if (aTest.Length == 6)
                                {
                                    pRow.Field.Add(aTest.Substring(0, 3));
                                    pRow.Field.Add(aTest.Substring(3, 3));
                                }
                                // More than two fields means one of the splits above ran, so
                                // Field[1] and Field[2] exist before they are read.
                                if (pRow.Field.Count > 2)
                                {
                                    pRow.Quality.Add(pRow.Field[1]);
                                    pRow.Material.Add(pRow.Field[2]);
                                }
                                break;
                            // Uses the same widths as the 10/14/19/62 case, but the first piece is
                            // a quality and the second becomes a second SystemKey entry. For
                            // 8-character names, the last character becomes a user field.
                            case 27:
                                if (aWord.Length == 8)
                                {
                                    pRow.Field.Add(aTest.Substring(0, 3));
                                    pRow.Field.Add(aTest.Substring(3, 3));
                                    pRow.Field.Add(aTest.Substring(aTest.Length - 1, 1));
                                    pRow.Quality.Add(pRow.Field[1]);
                                    pRow.SystemKey.Add(pRow.Field[2]);
                                    pRow.User.Add(pRow.Field[3]);
                                }
                                else if (aWord.Length > 4)
                                {
                                    pRow.Field.Add(aTest.Substring(0, 3));
                                    pRow.Field.Add(aTest.Substring(3));
                                    pRow.Quality.Add(pRow.Field[1]);
                                    pRow.SystemKey.Add(pRow.Field[2]);
                                }
                                break;
                            // The whole remainder is the capacity name.
                            case 5:
                                pRow.Field.Add(aTest);
                                pRow.Capacity.Add(pRow.Field[1]);
                                break;
                            case 48:
                                pRow.Field.Add(aTest);
                                pRow.User.Add(pRow.Field[1]);
                                break;
                        }
                        // Leaves the key loop after the first match, so at most one key is applied
                        // to a row.
                        break;
                    }
                }
                // If the code is still -1 here, no loaded key prefixed the name, and the full name
                // is appended as the row's field.
                if (pRow.RowTypeCode == -1)
                    pRow.Field.Add(aWord);   // Put in the remainder of the name into the last field element
            }
        }
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            // Base column parsing runs first; the extended branch below reads the Field list that
            // it filled.
            base.ParseColumnTag(pCol);
            // With extended tags, the second field, if present, is taken as the period; no length
            // rules apply.
            if (MainModel.Settings.ExtendedTags)
            {
                if (pCol.Field.Count > 1)
                    pCol.Period.Value = pCol.Field[1];
            }
            else
            {
                // For packed column names, anything up to 3 characters is a material name with no
                // period.
                if (pCol.Name.Length <= 3)
                {
                    pCol.Field.Add(pCol.Name);
                }
                else
                {
                    // A 7-character name is split 4 + 3 and gets no period; for example, "ABCDEFG"
                    // gives "ABCD" and "EFG".
                    if (pCol.Name.Length == 7)
                    {
                        pCol.Field.Add(pCol.Name.Substring(0, 4));
                        pCol.Field.Add(pCol.Name.Substring(4));
                    }
                    else
                    {
                        // Any other name longer than 3 characters is split after three characters,
                        // and the rest becomes the period: "ABCP01" gives fields "ABC" and "P01",
                        // with Period "P01". Generate and Validate treat a null Period.Value as a
                        // plain column and a set one as period-specific.
                        pCol.Field.Add(pCol.Name.Substring(0, 3));
                        pCol.Field.Add(pCol.Name.Substring(3));
                        pCol.Period.Add(pCol.Field[1]);
                    }
                }
            }
        }
        public override void ParseRowColTags()
        {
            // Row and column tags are parsed by the base first, so ProcessPeriodicity sees the
            // Field and Period values set by the overrides above.
            base.ParseRowColTags();
            ProcessPeriodicity();                  // Process extra information in columns for periodicity
        }

        public override void LoadSystemKeys()
        {
            // Twenty key codes are resolved through m_ParentModel.Keys. The codes are indices into
            // that table, so the actual key text is whatever the parent model holds at those
            // positions.
            ArrayList pKeys = new ArrayList();   // Keys found for this table
            // Get Row Keys
            pKeys.Add(26);
            pKeys.Add(42);
            pKeys.Add(45);
            pKeys.Add(8);
            pKeys.Add(33);
            pKeys.Add(40);
            pKeys.Add(48);
            pKeys.Add(5);
            pKeys.Add(23);
            pKeys.Add(22);
            pKeys.Add(11);
            pKeys.Add(13);
            pKeys.Add(19);
            pKeys.Add(14);
            pKeys.Add(10);
            pKeys.Add(27);
            pKeys.Add(25);
            pKeys.Add(47);
            pKeys.Add(32);
            pKeys.Add(62);

            // Each key string is stored twice: in systemRowKeys, which maps text to code, and in
            // sortedSystemRowKeys, which is used for prefix matching. This must run before the
            // packed-name branch of ParseRowTag, which iterates sortedSystemRowKeys.
            foreach (int keyVal in pKeys)
            {
                // Grab Row or Column keys from MainModel
                systemRowKeys.Add(m_ParentModel.Keys[keyVal], keyVal);
                sortedSystemRowKeys.Add(m_ParentModel.Keys[keyVal]);
            }
            // An ascending sort followed by Reverse puts every key ahead of its own shorter
            // prefixes, which the packed-name parser depends on; only that prefix order matters to
            // it.
            sortedSystemRowKeys.Sort();
            sortedSystemRowKeys.Reverse();          // And sort them for standardization
        }
        /// <summary>
        /// Public entry point to the protected AddGlobalTags, so code outside the class hierarchy
        /// can register this submodel's tags.
        /// </summary>
        public void SetGlobalTags()
        {
            AddGlobalTags();
        }
        /// <summary>
        /// Registers with the parent model's tag set every material named by rows with codes 42 and
        /// 45, and every capacity and utility named by any row. A disabled submodel contributes
        /// nothing. Descriptions are filled from the row text only while the tag's description is
        /// still empty, so the first row seen sets it.
        /// </summary>
        protected override void AddGlobalTags()
        {
            // Do not load data from disabled submodels
            if (this.IsDisabled)
                return;

            foreach (PimsTableRow pRow in this.Rows)
            {
                if (pRow.RowTypeCode == 45 || pRow.RowTypeCode == 42)
                {
                    foreach (string pStr in pRow.Material)       // These rows are based on the materials
                    {
                        // The FIXBAL value passed along is true when either this submodel's model
                        // or the main model has the setting on. A null material return is
                        // tolerated.
                        PimsMaterial retMat = m_ParentModel.Tags.AddMaterial(pStr, this, (this.Model.Settings.FIXBAL || MainModel.Settings.FIXBAL));
                        if (retMat != null && retMat.Description == string.Empty)      // Set some defaults
                            retMat.Description = pRow.Text;     // Set the description from the row text

                    }
                }
                foreach (string pStr in pRow.Capacity)
                {
                    // Capacities are registered without a description.
                    m_ParentModel.Tags.AddCapacity(pStr, this);
                }
                foreach (string pStr in pRow.Utility)
                {
                    PimsUtility retUtil = m_ParentModel.Tags.AddUtility(pStr, this);
                    // Utilities get the same first-row-text description rule as materials.
                    if (retUtil.Description == string.Empty)
                        retUtil.Description = pRow.Text;
                }
            }
        }
        /// <summary>
        /// Moves tag registrations from a row being replaced to its replacement. The old row's
        /// materials (when the old row has code 42 or 45), capacities and utilities are removed,
        /// then the new row's are added. The material step depends only on the old row's code. The
        /// name-shortening passes in ValidateDuringLoad and Validate call this after copying a row.
        /// </summary>
        protected void FixGlobalTags(PimsTableRow pOldRow, PimsTableRow pNewRow)
        {
            if (pOldRow.RowTypeCode == 45 || pOldRow.RowTypeCode == 42)
            {
                foreach (string pStr in pOldRow.Material)       // These rows are based on the materials
                {
                    // Removing before adding means that when the old and new rows name the same
                    // material, it ends up registered again for this submodel instead of being
                    // left removed.
                    m_ParentModel.Tags.RemoveMaterial(pStr);
                }
                foreach (string pStr in pNewRow.Material)
                {
                    PimsMaterial retMat = m_ParentModel.Tags.AddMaterial(pStr, this, (this.Model.Settings.FIXBAL || MainModel.Settings.FIXBAL));
                    if (retMat != null && retMat.Description == string.Empty)      // Set some defaults
                        retMat.Description = pNewRow.Text;     // Set the description from the row text

                }
            }
            foreach (string pStr in pOldRow.Capacity)
            {
                m_ParentModel.Tags.RemoveCapacity(pStr);
            }
            foreach (string pStr in pNewRow.Capacity)
            {
                m_ParentModel.Tags.AddCapacity(pStr, this);
            }
            foreach (string pStr in pOldRow.Utility)
            {
                m_ParentModel.Tags.RemoveUtility(pStr);
            }
            foreach (string pStr in pNewRow.Utility)
            {
                PimsUtility retUtil = m_ParentModel.Tags.AddUtility(pStr, this);
                if (retUtil.Description == string.Empty)
                    retUtil.Description = pNewRow.Text;
            }
        }
        /// <summary>
        /// Load-time repair of packed names for case number nCase, which appears only in the
        /// messages. It always returns true, reports problems through PimsSession messages, and may
        /// rename rows and columns. Extended-tag models and disabled submodels are left untouched.
        /// </summary>
        public override bool ValidateDuringLoad(int nCase)
        {
            if (IsDisabled)
                return true;

            if (MainModel.Settings.ExtendedTags == false)
            {
                /* Check row names for longer than 8 character tag limits. Assumes the only time a pool entry would
                 * exceed 8 characters is when the user modifies the row in the column order, but retains a valid name 
                 * based entirely on dropping the first one or two characters. For example if the user initially had a 
                 * pool of APH2 it would throw a warning, but if the user modified the order of the table there would
                 * be no problem. This loop handles this problem. */
                ArrayList longRowNameOrder = new ArrayList();
                // The two lists are kept parallel: position i of longRowNameOrder holds the first
                // seven characters of the name at position i of nameOrder.
                ArrayList nameOrder = new ArrayList();
                foreach (PimsTableRow pTRow in this.Rows)
                {
                    // Rows whose system key is "P" are never shortened.
                    if (pTRow.SystemKey.Value != "P")
                    {
                        if (pTRow.Name.Length >= 8)
                        {
                            // Names of 8 or more characters are cut to their first 7, so
                            // "ABCDEFGH" becomes "ABCDEFG".
                            string normalRowName = pTRow.Name.Substring(0, 7);
                            longRowNameOrder.Add(normalRowName);
                            nameOrder.Add(pTRow.Name);
                        }
                    }
                }
                foreach (string str in longRowNameOrder)
                {
                    // IndexOf returns the first position holding this short name, which points to
                    // the matching full name in the parallel list.
                    int location = longRowNameOrder.IndexOf(str);
                    string retName = (string)nameOrder[location];
                    PimsMessage rePim = null;
                    // If a row with the short name already exists, the two would collide, so only
                    // error IDS_E688_1 is added and the long row stays as it is.
                    if (Rows[str] != null)
                    {
                        rePim = new PimsMessage("IDS_E688_1", new string[] { "CASE" }, "", "", new string[] { retName, this.TableName, nCase.ToString() });
                        PimsSession.Singleton.PimsMessages.Add(rePim);
                    }
                    else
                    {
                        // Otherwise a new row under the short name takes the old row's text and
                        // every sparse entry. The old row is marked for deletion and its global
                        // tags move to the new row.
                        PimsTableRow oldPRow = Rows[retName];
                        PimsTableRow newPRow = this.AddRow(str);
                        newPRow.Text = oldPRow.Text;
                        // Optimization loop for changing the entries from one table to another.
                        foreach (PimsTableColumn col in oldPRow.SparseColumnEntries)
                        {
                            newPRow[col.Name] = oldPRow[col];
                        }
                        oldPRow.MarkRowForDelete = true;
                        this.FixGlobalTags(oldPRow, newPRow);
                        rePim = new PimsMessage("IDS_W739_1", new string[] { "CASE" }, "", "", new string[] { retName, this.TableName, nCase.ToString() });
                        PimsSession.Singleton.PimsMessages.Add(rePim);
                    }
                }

                // Rows are only marked inside the loop and removed afterwards, since removing them
                // while iterating this.Rows would disturb the enumeration.
                this.ClearDeletedRows();            // Clear the ones that are found above before moving on to the next set
                // Check column name lengths for longer than 3 characters. As in the row names, assumes that the only way a 
                // column entry would exceed 3 characters in the name is when the user modifies the column order and retains valid
                // names based entirely on dropping the first one or two characters. This loop handles this case.
                ArrayList longColNames = new ArrayList();
                // Columns with no elements are marked for deletion with warning W742_1. Non-empty
                // columns longer than 3 characters are queued for shortening only in non-periodic
                // models; in periodic models they are left alone here.
                foreach (PimsTableColumn colN in this.Columns)
                {
                    if (colN.ElemCount == 0)
                    {
                        colN.MarkColForDelete = true;
                        PimsMessage emptyName = new PimsMessage("IDS_W742_1", new string[] { "CASE" }, "", "", new string[] { colN.Name, this.TableName, nCase.ToString() });
                        PimsSession.Singleton.PimsMessages.Add(emptyName);
                    }
                    else if (m_ParentModel.MainModel.Settings.ExtendedTags == false && colN.Name.Length > 3 && !m_ParentModel.IsPeriodic)
                    {
                        // The ExtendedTags test repeats the outer one, reading it through
                        // m_ParentModel.MainModel instead of MainModel.
                        longColNames.Add(colN.Name);
                        PimsMessage longName = new PimsMessage("IDS_W741_1", new string[] { "CASE" }, "", "", new string[] { colN.Name, this.TableName, nCase.ToString() });
                        PimsSession.Singleton.PimsMessages.Add(longName);
                    }
                }
                // Each queued column is copied entry by entry into the column named by its first
                // three characters, so "ABCD" becomes "ABC", and the original is marked for
                // deletion.
                foreach (string str in longColNames)
                {
                    PimsTableColumn oldCol = this.Columns[str];
                    PimsTableColumn newCol = this.AddColumn(str.Substring(0, 3));
                    foreach (PimsTableRow row in oldCol.SparseRowEntries)
                    {
                        newCol[row] = oldCol[row];
                    }
                    oldCol.MarkColForDelete = true;
                }
                // Marked columns are removed after the loop, for the same enumeration reason as
                // the rows.
                this.ClearDeletedColumns();         // Clear the ones that are found above
            }
            return true;
        }
        /// <summary>
        /// Cross-checks this submodel after loading and returns false when a check fails. Some
        /// checks lower the result and add a message, some only add a message, and the unknown-key
        /// check only lowers the result. It also writes into the parent's BOUNDS table and
        /// FreeColumns list and may rename rows and columns, so it changes model state, and its
        /// order relative to other submodels matters.
        /// </summary>
        override public bool Validate()
        {
            if (this.IsDisabled || Model.disableSubmodList.Contains(TableName))
                return true;       // This submodel has been deactivated and marked for deletion - don't bother validating it

            // The result starts from the base validation and is only ever lowered to false below,
            // never raised back to true.
            bool nErr = base.Validate();
            // System Tags Checked
            foreach (PimsTableRow pRow in this.Rows)
            {
                // Rows whose system key is outside this fixed list lower the result without any
                // message. The list is matched case-sensitively, which is why both "E" and "e"
                // appear in it.
                if (pRow.SystemKey.Value != "CCAP" && pRow.SystemKey.Value != "UBAL"
                    && pRow.SystemKey.Value != "VBAL" && pRow.SystemKey.Value != "WBAL" && pRow.SystemKey.Value != "RBAL"
                    && pRow.SystemKey.Value != "ZLIM" && pRow.SystemKey.Value != "DBAL"
                    && pRow.SystemKey.Value != "E" && pRow.SystemKey.Value != "e" && pRow.SystemKey.Value != "ECAP"
                    && pRow.SystemKey.Value != "Eflo" && pRow.SystemKey.Value != "Eone" && pRow.SystemKey.Value != "EOPN"
                    && pRow.SystemKey.Value != "Eout" && pRow.SystemKey.Value != "Epentrg" && pRow.SystemKey.Value != "EPURC"
                    && pRow.SystemKey.Value != "ESEL" && pRow.SystemKey.Value != "Etnv" && pRow.SystemKey.Value != "EVBL"
                    && pRow.SystemKey.Value != "eVBL" && pRow.SystemKey.Value != "EWBL" && pRow.SystemKey.Value != "eWBL"
                    && pRow.SystemKey.Value != "Epenrow" && pRow.SystemKey.Value != "OBJFN" && pRow.SystemKey.Value != "FIX"
                    && pRow.SystemKey.Value != "FREE" && pRow.SystemKey.Value != "MIN" && pRow.SystemKey.Value != "MAX"
                    && pRow.SystemKey.Value != "G" && pRow.SystemKey.Value != "L" && pRow.SystemKey.Value != "X"
                    && pRow.SystemKey.Value != "N" && pRow.SystemKey.Value != "P" && pRow.SystemKey.Value != "R"
                    && pRow.SystemKey.Value != "Z")
                {
                    nErr = false;       // If that is the case it is an invalid tag            
                }
            }

            foreach (PimsTableRow pRow in this.Rows)
            {
                // For volume and weight balance rows, Field[1] is the balanced material.
                if (pRow.SystemKey.Value == "VBAL" || pRow.SystemKey.Value == "WBAL")
                {
                    String mName = pRow.Field[1];
                    PimsMaterial pMat = this.Model.Tags.Materials(mName);
                    // Only materials with an alternate tag are checked. Error IDS_E279 is raised
                    // when the material is known and not crude, or when its alternate's material
                    // is not crude; it does not lower the result.
                    if (this.Model.Tags.AltMatTags(mName) != null)
                    {
                        if ((pMat != null && !pMat.IsCrude) || !this.Model.Tags.AltMatTags(mName).Material.IsCrude)
                        {
                            PimsMessage zMat = new PimsMessage("IDS_E279", new string[] { this.TableName }, pRow.Name, "", new string[] { mName, this.TableName });
                            PimsSession.Singleton.PimsMessages.Add(zMat);
                        }
                    }
                }
            }
            foreach (PimsTableColumn pCol in this.Columns)
            {
                // Columns get the same crude test on their material field, reported as warning
                // IDS_W921.
                string mName = pCol.Field[0];
                PimsMaterial pMat = this.Model.Tags.Materials(mName);
                if (this.Model.Tags.AltMatTags(mName) != null)
                {
                    if ((pMat != null && !pMat.IsCrude) || !this.Model.Tags.AltMatTags(mName).Material.IsCrude)
                    {
                        PimsMessage zMat = new PimsMessage("IDS_W921", new string[] { this.TableName }, pCol.Name, "", new string[] { mName, this.TableName });
                        PimsSession.Singleton.PimsMessages.Add(zMat);
                    }
                }
            }
            /* Check row names for longer than 8 character tag limits. Assumes the only time a pool entry would
                 * exceed 8 characters is when the user modifies the row in the column order, but retains a valid name 
                 * based entirely on dropping the first one or two characters. For example if the user initially had a 
                 * pool of APH2 it would throw a warning, but if the user modified the order of the table there would
                 * be no problem. This loop handles this problem. */// This is the re-check on the load submodel events.
            if (MainModel.Settings.ExtendedTags == false)
            {
                // Second run of the name shortening done in ValidateDuringLoad, using the message
                // IDs without the case suffix and without a case number. For periodic models it
                // differs: a long column name is kept when its period part names a known period.
                ArrayList longRowNameOrder = new ArrayList();
                ArrayList nameOrder = new ArrayList();
                foreach (PimsTableRow pTRow in this.Rows)
                {
                    if (pTRow.SystemKey.Value != "P")
                    {
                        if (pTRow.Name.Length >= 8)
                        {
                            string normalRowName = pTRow.Name.Substring(0, 7);
                            longRowNameOrder.Add(normalRowName);
                            nameOrder.Add(pTRow.Name);
                        }
                    }
                }
                foreach (string str in longRowNameOrder)
                {
                    int location = longRowNameOrder.IndexOf(str);
                    string retName = (string)nameOrder[location];
                    PimsMessage rePim = null;
                    if (Rows[str] != null)
                    {
                        rePim = new PimsMessage("IDS_E688", new string[] { this.TableName }, "", "", new string[] { retName, this.TableName });
                        PimsSession.Singleton.PimsMessages.Add(rePim);
                    }
                    else
                    {
                        PimsTableRow oldPRow = Rows[retName];
                        PimsTableRow newPRow = this.AddRow(str);
                        newPRow.Text = oldPRow.Text;
                        // Optimization loop for changing the entries from one table to another.
                        foreach (PimsTableColumn col in oldPRow.SparseColumnEntries)
                        {
                            newPRow[col.Name] = oldPRow[col];
                        }
                        oldPRow.MarkRowForDelete = true;
                        this.FixGlobalTags(oldPRow, newPRow);
                        rePim = new PimsMessage("IDS_W739", new string[0], "", "", new string[] { retName, this.TableName });
                        PimsSession.Singleton.PimsMessages.Add(rePim);
                    }
                }

                this.ClearDeletedRows();      // Clear the ones that are found above before moving on to the next set
                // Check column name lengths for longer than 3 characters. As in the row names, assumes that the only way a 
                // column entry would exceed 3 characters in the name is when the user modifies the column order and retains valid
                // names based entirely on dropping the first one or two characters. This loop handles this case.
                ArrayList longColNames = new ArrayList();
                foreach (PimsTableColumn colN in this.Columns)
                {
                    if (colN.ElemCount == 0)
                    {
                        colN.MarkColForDelete = true;
                        PimsMessage emptyName = new PimsMessage("IDS_W742", new string[0], "", "", new string[] { colN.Name, this.TableName });
                        PimsSession.Singleton.PimsMessages.Add(emptyName);
                    }
                    else if (m_ParentModel.MainModel.Settings.ExtendedTags == false && colN.Name.Length > 3)
                    {
                        if (!m_ParentModel.IsPeriodic)
                        {
                            longColNames.Add(colN.Name);
                            PimsMessage longName = new PimsMessage("IDS_W741", new string[0], "", "", new string[] { colN.Name, this.TableName });
                            PimsSession.Singleton.PimsMessages.Add(longName);
                        }
                        else // Check if the name actually is a valid period with a table name extension, if not display warning message
                        {
                            // A long column whose period part matches no period in the parent's
                            // tag set is shortened as in non-periodic models; a long column with
                            // no parsed period is left as it is.
                            if (colN.Period.Value != null)
                            {
                                PimsPeriod thisPeriod = m_ParentModel.Tags.Periods(colN.Period.Value);
                                if (thisPeriod == null)
                                {
                                    longColNames.Add(colN.Name);
                                    PimsMessage longName = new PimsMessage("IDS_W741", new string[0], "", "", new string[] { colN.Name, this.TableName });
                                    PimsSession.Singleton.PimsMessages.Add(longName);
                                }
                            }
                        }
                    }
                }
                foreach (string str in longColNames)
                {
                    PimsTableColumn oldCol = this.Columns[str];
                    PimsTableColumn newCol = this.AddColumn(str.Substring(0, 3));
                    foreach (PimsTableRow row in oldCol.SparseRowEntries)
                    {
                        newCol[row] = oldCol[row];
                    }
                    oldCol.MarkColForDelete = true;
                }
                this.ClearDeletedColumns();         // Clear the ones that are found above
            }
            // m_MatBalArray collects the material of each RBAL row. The gravity check further down
            // uses these names as column names of E, L and G rows.
            ArrayList m_MatBalArray = new ArrayList();
            foreach (PimsTableRow pRow in this.Rows)
            {
                if (pRow.SystemKey.Value == "RBAL")
                {
                    m_MatBalArray.Add(pRow.Material.Value);
                    foreach (PimsTableColumn pCol in this.Columns)
                    {
                        bool isCrude = false;
                        String name = Model.nameConcat(this.TableName, pCol.Name);
                        // Columns whose submodel-qualified name is in m_1crude_1pool_Cut are
                        // exempt from the unit-entry rule below.
                        if (this.Model.m_1crude_1pool_Cut.Contains(name))
                        {
                            isCrude = true;
                        }
                        // When the RBAL row's material is this column's material, the entry must
                        // be exactly 1 (otherwise W064). No other row may have an entry in that
                        // column, except P rows and R rows of the same material (otherwise W063).
                        // Both checks lower the result.
                        if (pRow.Material.Value == pCol.Field[0] && !isCrude)   // PIMS shows warning if its a mat bal and is not equal to 1 but the row material matches the column material
                        {
                            if (pRow[pCol] != 1)
                            {
                                nErr = false;
                                PimsMessage rMat = new PimsMessage("IDS_W064", new string[] { this.TableName }, pRow.Name, pCol.Name, new string[] { pCol.Name, this.TableName });
                                PimsSession.Singleton.PimsMessages.Add(rMat);
                            }
                            foreach (PimsTableRow pChkRow in this.Rows)     // Check that this material is not being used in any other rows
                            {
                                // Entries equal to EMPTYVAL count as absent; the RBAL row itself
                                // and P rows are skipped.
                                if (pChkRow[pCol] != PimsTable.EMPTYVAL && (pRow != pChkRow) && pChkRow.SystemKey.Value != "P")
                                {
                                    if (pChkRow.SystemKey.Value != "R" || pChkRow.Material.Value != pCol.Field[0])
                                    {
                                        nErr = false;
                                        PimsMessage rMat = new PimsMessage("IDS_W063", new string[] { this.TableName }, pChkRow.Name, pCol.Name, new string[] { pCol.Name, pChkRow.Name, this.TableName });
                                        PimsSession.Singleton.PimsMessages.Add(rMat);
                                    }
                                }
                            }
                        }
                        else         // PIMS puts a warning if 1 does not exist for column material and the row material exists in a matbal (different column)
                        {
                            // For a column of another material, entries that are empty or within
                            // 0.001 of -1 pass: -1.0005 passes because |1 + (-1.0005)| = 0.0005,
                            // while -0.5 goes on to the search. The search raises W650 once per
                            // column when an R row of the same material holds -999 there.
                            if (pRow[pCol] != 1e30 && (Math.Abs(1.0 + pRow[pCol]) > 0.001))
                            {
                                foreach (PimsTableRow pChqRow in this.Rows)
                                {
                                    if (pChqRow.SystemKey.Value == "R" && pRow.Material.Value == pChqRow.Material.Value && (pChqRow[pCol] == -999))
                                    {
                                        nErr = false;
                                        PimsMessage rMat = new PimsMessage("IDS_W650", new string[] { this.TableName }, pRow.Name, pCol.Name, new string[] { pRow.Name, this.TableName });
                                        PimsSession.Singleton.PimsMessages.Add(rMat);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (pRow.Capacity.Value != null)
                {
                    // A row that is not RBAL but names a capacity marks that capacity as having
                    // entries at its first non-empty entry. Unknown capacities are ignored.
                    PimsCapacity pCap = Model.Tags.Capacities(pRow.Capacity.Value);
                    if (pCap != null)
                    {
                        foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                        {
                            if (pRow[pCol] != PimsTable.EMPTYVAL)
                            {
                                pCap.HasEntries = true;
                                break;      // Capacity found so we don't have to go through the rest of them
                            }
                        }
                    }
                }
            }
            foreach (PimsTableRow pRow in this.Rows)
            {
                // E, L and G rows holding ±999 in a column named after an RBAL material raise W906
                // and lower the result, with one message per such column.
                if (pRow.SystemKey.Value == "E" || pRow.SystemKey.Value == "L" || pRow.SystemKey.Value == "G") // Gravity Warning
                {
                    foreach (String cName in m_MatBalArray)
                    {
                        if (Math.Abs(pRow[cName]) == 999)
                        {
                            nErr = false;                           // Set an error, and display it
                            PimsMessage rMat = new PimsMessage("IDS_W906", new string[] { this.TableName }, pRow.Name, cName, new string[] { pRow.Name, this.TableName, cName });
                            PimsSession.Singleton.PimsMessages.Add(rMat);
                        }
                    }
                }
                else if (pRow.SystemKey.Value == "UBAL")
                {
                    // UBAL rows must name a utility known to the parent's tags; otherwise W130 is
                    // added and the result is lowered.
                    PimsUtility pUtil = m_ParentModel.Tags.Utilities(pRow.Field[1]);
                    if (pUtil == null)
                    {
                        nErr = false;
                        PimsMessage rMat = new PimsMessage("IDS_W130", new string[] { this.TableName }, pRow.Name, "", new string[] { pRow.Field[1], this.TableName, this.TableName });
                        PimsSession.Singleton.PimsMessages.Add(rMat);
                    }
                }
            }
            // The four bound rows are copied into the parent's BOUNDS table: one BOUNDS row per
            // submodel-qualified column material and one column per bound type.
            string[] boundRows = new string[] { "MIN", "MAX", "FIX", "FREE" };
            PimsTable tBounds = m_ParentModel.BOUNDS;

            foreach (string s in boundRows)      // Check MIN, MAX, FIX and FREE against Boundaries Table
            {
                PimsTableRow tRow = this.Rows[s];
                if (tRow != null)
                {
                    foreach (PimsTableColumn tCol in tRow.SparseColumnEntries)
                    {
                        string name = m_ParentModel.nameConcat(this.TableName, tCol.Field[0]);
                        // The values read back from the returned row and column decide below
                        // whether a bound is new, matching or conflicting.
                        PimsTableRow bTRow = tBounds.AddRow(name);
                        PimsTableColumn bTCol = tBounds.AddColumn(s);
                        // FREE only records positive entries, and only into an empty cell: the
                        // name goes into FreeColumns and the cell is set to 1.
                        if (s == "FREE")
                        {
                            if (tRow[tCol] > 0 && bTRow[bTCol] == PimsTable.EMPTYVAL)
                            {
                                m_ParentModel.FreeColumns.Add(name);
                                bTRow[bTCol] = 1;
                            }
                        }
                        else if (bTRow[bTCol] == PimsTable.EMPTYVAL)
                            bTRow[bTCol] = tRow[tCol];
                        else if (bTRow[bTCol] != tRow[tCol])
                        {
                            // A MIN, MAX or FIX value that differs from one already in BOUNDS
                            // gives E027 and lowers the result; for example, MIN 5 here against
                            // MIN 3 written earlier. Equal values pass silently.
                            nErr = false;
                            PimsMessage rMat = new PimsMessage("IDS_E027", new string[] { tBounds.TableName }, tRow.Name, tCol.Name, new string[] { s, bTRow.Name, this.TableName });
                            PimsSession.Singleton.PimsMessages.Add(rMat);
                        }
                    }
                }
            }
            foreach (PimsTableRow pRow in this.Rows)
            {
                // For rows whose names start with "ELIM", a missing PROCLIM row "Z" + Field[2] is
                // reported as W756 only when this table has its own Z row for the same Field[2],
                // and only once per ELIM row.
                if (pRow.Name.StartsWith("ELIM", false, m_ParentModel.englishCulture))
                {
                    PimsTableRow zlim = m_ParentModel.PROCLIM.Rows[m_ParentModel.nameConcat("Z", pRow.Field[2])];
                    if (zlim == null)
                    {
                        foreach (PimsTableRow nRow in this.Rows)
                        {
                            if (nRow.Field[0] == "Z" && nRow.Field[2] == pRow.Field[2])
                            {
                                PimsMessage rMat = new PimsMessage("IDS_W756", new string[] { this.TableName }, pRow.Name, "", new string[] { pRow.Name, this.TableName, nRow.Name });
                                PimsSession.Singleton.PimsMessages.Add(rMat);
                                break;
                            }
                        }
                    }
                }
            }
            // Every positive blend entry of a VBAL or WBAL row must be tied to its column, either
            // by a matching balance row of the same key on that column or by a PCALC row pairing
            // the two materials in either order. Without either tie, W918 is raised when an R, E,
            // L or G row holds -999 in that column.
            PimsTable balTable = m_ParentModel.PCALC;
            foreach (PimsTableRow bRow in this.Rows)  // Check for proper accompaning PCALC if the corresponding row is defined
            {
                if (bRow.SystemKey.Value == "VBAL" || bRow.SystemKey.Value == "WBAL")
                {
                    PimsMaterial balMat = m_ParentModel.Tags.Materials(bRow.Field[1]);
                    if (balMat != null)
                    {
                        foreach (PimsTableColumn balCol in bRow.SparseColumnEntries)
                        {
                            if (balCol.Name != balMat.Name)   // PCALC won't be needed for the material blended against itself
                            {
                                // Entries that are zero, negative or empty (1e30) need no
                                // counterpart.
                                if (bRow[balCol] > 0 && bRow[balCol] != 1e30)
                                {
                                    bool isFound = false;                       // Make sure that there isn't a VBAL/WBAL counterpart
                                    foreach (PimsTableRow cRow in balCol.SparseRowEntries)
                                    {
                                        // A counterpart is a row with the same system key whose
                                        // Field[1] is this column's name and which has its own
                                        // positive, non-empty entry in the column.
                                        if (cRow.SystemKey.Value == bRow.SystemKey.Value && cRow.Field[1] == balCol.Name && cRow[balCol] > 0 && cRow[balCol] != 1e30)
                                        {
                                            isFound = true;
                                            break;
                                        }
                                    }
                                    if (!isFound)
                                    {
                                        foreach (PimsTableRow balRow in balTable.Rows)
                                        {
                                            if ((balRow.Field[0] == balMat.Name && balRow.Field[1] == balCol.Name) || (balRow.Field[1] == balMat.Name && balRow.Field[0] == balCol.Name))
                                            {
                                                isFound = true;       // Found ratio blend
                                                break;
                                            }
                                        }
                                    }
                                    // W918 is only a message; it does not lower the result.
                                    if (!isFound)
                                    {
                                        foreach (PimsTableRow gRow in balCol.SparseRowEntries)                        // Found grav limit in column
                                        {
                                            if (gRow.Name.StartsWith("R", false, m_ParentModel.englishCulture) ||
                                                gRow.Name.StartsWith("E", false, m_ParentModel.englishCulture) ||
                                                gRow.Name.StartsWith("L", false, m_ParentModel.englishCulture) ||
                                                gRow.Name.StartsWith("G", false, m_ParentModel.englishCulture))
                                            {
                                                if (gRow[balCol] == -999)
                                                {
                                                    PimsMessage rMat = new PimsMessage("IDS_W918", new string[] { this.TableName }, bRow.Name, balCol.Name, new string[] { bRow.Name, balCol.Name, this.TableName });
                                                    PimsSession.Singleton.PimsMessages.Add(rMat);
                                                    break;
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

            // Returns the accumulated result; all messages have already been queued.
            return nErr;
        }

        /// <summary>
        /// This method should be called after the MainModel is loaded and before the Mps is generated.
        /// </summary>
        /// <returns></returns>
        override public bool Generate()
        {
            if (this.IsDisabled || Model.disableSubmodList.Contains(TableName))
                return true;       // This submodel has been deactivated and marked for deletion - don't bother adding it

            // The tables are looked up once here and passed down to the helpers. BLNXXX and
            // TRANSFER are each tested for null where they are used.
            PimsTable tBlnxxx = this.Model.GetTable("BLNXXX");
            PimsTable tQpool = this.Model.GetTable("QPOOL");
            PimsTable tProclim = m_ParentModel.GetTable("PROCLIM");
            PimsTable tRowsName = m_ParentModel.GetTable("ROWS");
            PimsTable tCrdcuts = this.Model.GetTable("CRDCUTS");     // This table is needed for cut ASSAY data that is broken down by LCU/PCU
            PimsTable tTransfer = this.Model.MainModel.GetTable("TRANSFER");
            double sgVal = 0;
            int balCount = 0;
            int timeVal = 0;
            string tName, tName2;
            ArrayList zPur = new ArrayList();
            bool gFlag = false;
            XLPEquation pEq3 = null;
            XLPVariable pEqVar3 = null;
            XLPVariable pEqVar = null;
            XLPVariable pVar = null;
            XLPVariable pVar2 = null;
            XLPVariable pVar3 = null;
            // Base generation runs before any of this submodel's variables and equations are
            // built. Its result is what Generate returns, and nothing below changes it.
            bool nRes = base.Generate();
            string ssText = TableName;
            if (m_ParentModel.IsPeriodic)
                timeVal = m_ParentModel.Tags.PeriodTagList.Count;
            else
                timeVal = 1;

            // Names of the capacities for which a free balance variable is created below; their
            // CAPS rows are added after all rows have been processed.
            ArrayList xFreeCol = new ArrayList();   // List of capacities to be added to the CAPS table

            // With extended tags, the variable prefix is "S" joined to the table name, with the
            // last colon removed when it is not the first character: "AB:CD" becomes the
            // nameConcat of "S" and "ABCD". Without extended tags, the table name itself is the
            // prefix.
            int last = ssText.LastIndexOf(':');
            if (MainModel.Settings.ExtendedTags && last > 0)
                ssText = m_ParentModel.nameConcat("S", ssText.Substring(0, last) + ssText.Substring(last + 1));
            else if (MainModel.Settings.ExtendedTags)
                ssText = m_ParentModel.nameConcat("S", ssText);

            // Column variables are created first, because every row branch below indexes
            // pCol.XLPVarCollection.
            foreach (PimsTableColumn pCol in this.Columns)
            {

                // A period-specific column gets a single variable, read as element 0. Every other
                // column gets one variable per period in PeriodTagList order, so element k belongs
                // to the k-th period.
                if (pCol.Period.Value != null)
                {
                    tName = m_ParentModel.nameConcat(pCol.Field[0], pCol.Period.Value, m_ParentModel.Name);
                    pEqVar3 = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat(ssText, tName));
                    pCol.XLPVarCollection.Add(pEqVar3);
                }
                else
                {
                    foreach (PimsPeriod pPer in this.Model.Tags.PeriodTagList)
                    {
                        tName = m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName, m_ParentModel.Name);
                        pEqVar3 = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat(ssText, tName));
                        pCol.XLPVarCollection.Add(pEqVar3);
                    }
                }
            }
            /*******************************************************/
            PimsTableRowCollection removeList = new PimsTableRowCollection();    // Rows are removed after the iteration is complete
            // Rows are processed once per period. balCount counts the periods already handled for
            // the current row, and the branches raise it by one per period, so it serves as the
            // period index for XLPVarCollection, recursion values and objective equations.
            foreach (PimsTableRow pRow in this.Rows)
            {
                balCount = 0;       // This is just a cheat count of the rows
                gFlag = false;
                // skipGravityConvert is decided during the first period and kept for the later
                // periods of the same row.
                bool skipGravityConvert = false;
                foreach (PimsPeriod pPer in this.Model.Tags.PeriodTagList)
                {
                    bool addRow = true;
                    // The current period is stored on the parent model before the row is handled
                    // for that period.
                    m_ParentModel.PeriodContext = pPer;
                    // Default equation name for this row and period: the row name, period name and
                    // model name joined.
                    tName = m_ParentModel.nameConcat(pRow.Name, pPer.PeriodName, m_ParentModel.Name);

                    // iConvert chooses a basis change for R, L and G rows when auto volume/weight
                    // is on, except for quality "BAL" and rows in ExcludeGravityRows. It is 1 for
                    // a weight quality on a volume-based material (IVol > 0), and 2 for a volume
                    // quality on a weight-based material, except SPG. An unknown material falls
                    // back to the VolumeBasis setting, and 0 means no change.
                    int iConvert = 0;
                    if (pRow.Field[0] == "R" || pRow.Field[0] == "L" ||
                        pRow.Field[0] == "G")
                    {
                        if (pRow.Field[1] != "BAL" && MainModel.Settings.AutoVolumeWeightOn)
                        {
                            // Rows that reach this point are never queued for removal, whatever
                            // branch handles them later.
                            addRow = false;
                            PimsMaterial zzMat = m_ParentModel.Tags.Materials(pRow.Field[2]);
                            PimsQuality zzQual = m_ParentModel.Tags.Qualities(pRow.Field[1]);
                            if (zzMat != null && zzQual != null && !m_ParentModel.ExcludeGravityRows.Contains(pRow.Name))
                            {
                                if (zzQual.WeightQuality && zzMat.IVol > 0)
                                    iConvert = 1;
                                else if (!zzQual.WeightQuality && zzMat.IVol <= 0 && zzQual.Name != "SPG")
                                    iConvert = 2;
                            }
                            else if (zzQual != null && !m_ParentModel.ExcludeGravityRows.Contains(pRow.Name))
                            {
                                if (zzQual.WeightQuality && m_ParentModel.Settings.VolumeBasis)
                                    iConvert = 1;
                                else if (!zzQual.WeightQuality && !m_ParentModel.Settings.VolumeBasis && zzQual.Name != "SPG")
                                    iConvert = 2;
                            }
                        }
                    }
                    /* PVALUE ROW */

                    if (pRow.SystemKey.Value == "P")
                    {
                        // P rows: ±X999 entries are replaced in the table by the looked-up PCALC
                        // value, keeping the sign, so -X999 with a lookup of 0.85 becomes -0.85.
                        // The rewrite happens in the first period, so later periods see plain
                        // numbers.
                        addRow = false;
                        foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                        {
                            if (Math.Abs(pRow[pCol]) == PimsTable.X999 && pRow.Field[1] != null && pCol.Field[0] != null)      // variable we must find in balance pool
                            {
                                // A failed lookup returns 1e30 and leaves the mask in place.
                                double ssVal = UpdatePRowValue(pRow.Field[1], pCol.Field[0]);
                                if (ssVal != 1e30)
                                {
                                    pRow[pCol] = ssVal * pRow[pCol] / Math.Abs(pRow[pCol]);   // Save off du jour value (1/1) * X999
                                }
                            }
                        }
                        balCount++;
                    }

                    /* VBAL/WBAL ROW */
                    // Check the material in the table also
                    else if (pRow.SystemKey.Value == "VBAL" || pRow.SystemKey.Value == "WBAL")
                    {
                        // VBAL and WBAL rows add their entries to the material's balance equation
                        // for this period index. Unknown materials only advance the count.
                        addRow = false;
                        PimsMaterial pMat = m_ParentModel.Tags.Materials(pRow.Field[1]);

                        if (pMat == null) // material doesn't exist -- move on to the next period
                        {
                            balCount++;
                        }
                        else
                        {
                            // When the material has an alternate crude tag, that tag's material is
                            // balanced instead; an alternate tag without a material skips this
                            // period.
                            PimsAltCrdTag pACT = m_ParentModel.Tags.AltCrdTags(pMat.Name);

                            if (pACT != null)
                            {
                                PimsMaterial altName = pACT.Material;   // For Crude sets the AltCrdTag names are already Full names
                                if (altName != null)
                                    pMat = altName;
                                else
                                {
                                    balCount++;
                                    continue;
                                }
                            }
                            pEq3 = null;         // Reset equation pointer before the loop - matrix structure handles some variables already defined
                            foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                            {
                                // In periodic models, a plain column is skipped for this row when
                                // the column named by joining its material and the current period
                                // name also has an entry in the row. The period-specific column
                                // therefore overrides the plain one for that period.
                                if (m_ParentModel.IsPeriodic && pCol.Period.Value == null && this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)] != null)
                                {
                                    bool yFlag = false;
                                    foreach (PimsTableRow iRow in this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)].SparseRowEntries)
                                    {
                                        if (iRow == pRow)
                                        {
                                            yFlag = true;
                                            break;
                                        }
                                    }
                                    if (yFlag)
                                        continue;
                                }
                                pEqVar3 = null;
                                // The balance equation is fetched on the first entry that passes
                                // the override test, so a row whose entries are all skipped
                                // creates no equation.
                                if (pEq3 == null)
                                    pEq3 = pMat.GetBalanceEqn(m_ParentModel, balCount);     // 1 equation for all entries in this row
                                // Period-specific columns contribute only in their own period,
                                // through their single variable; other columns use the variable at
                                // the current period index.
                                if (pCol.Period.Value != null)  // this column has a period specified
                                {
                                    if (pCol.Period.Value != pPer.PeriodName)   // Get variable for Period and Table Column
                                        continue;
                                    pEqVar3 = pCol.XLPVarCollection[0];
                                }
                                else                            // Get variable for this column in the vector list
                                    pEqVar3 = pCol.XLPVarCollection[balCount];
                                if (pEqVar3 != null && pEq3 != null)
                                    m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar3, pRow[pCol]);
                            }
                            balCount++;             // Used to track the row count of what we are putting in
                        }
                    }
                    /* UBAL ROW */
                    else if (pRow.SystemKey.Value == "UBAL")
                    {
                        // UBAL rows follow the same pattern with the utility's balance equation;
                        // utilities missing from the tags only advance the count.
                        addRow = false;
                        PimsUtility pUtil = m_ParentModel.Tags.Utilities(pRow.Field[1]);

                        if (pUtil == null)
                        {
                            balCount++;
                        }
                        else
                        {
                            pEq3 = null;         // Reset equation pointer before the loop
                            foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                            {
                                if (m_ParentModel.IsPeriodic && pCol.Period.Value == null && this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)] != null)
                                {
                                    bool yFlag = false;
                                    foreach (PimsTableRow iRow in this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)].SparseRowEntries)
                                    {
                                        if (iRow == pRow)
                                        {
                                            yFlag = true;
                                            break;
                                        }
                                    }
                                    if (yFlag)
                                        continue;
                                }
                                pEqVar3 = null;
                                if (pEq3 == null)
                                    pEq3 = pUtil.GetBalanceEqn(m_ParentModel, balCount);     // 1 equation for all entries in this row
                                if (pCol.Period.Value != null)  // this column has a period specified
                                {
                                    if (pCol.Period.Value != pPer.PeriodName)   // Get variable for Period and Table Column
                                        continue;
                                    pEqVar3 = pCol.XLPVarCollection[0];
                                }
                                else                            // Get variable for this column in the vector list
                                    pEqVar3 = pCol.XLPVarCollection[balCount];
                                if (pEqVar3 != null && pEq3 != null)
                                    m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar3, pRow[pCol]);
                            }
                            balCount++;             // Used to track the row count of what we are putting in
                        }
                    }
                    /* CAPS ROW */
                    else if (pRow.SystemKey.Value == "CCAP")
                    {
                        // CCAP rows add their entries to the capacity's balance equation, with the
                        // same skipping and variable choice as above.
                        addRow = false;
                        PimsCapacity pCap = m_ParentModel.Tags.Capacities(pRow.Field[1]);

                        if (pCap == null)
                        {
                            balCount++;
                        }
                        else
                        {
                            pEq3 = null;         // Reset equation pointer before the loop - matrix structure handles some variables already defined
                            foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                            {
                                if (m_ParentModel.IsPeriodic && pCol.Period.Value == null && this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)] != null)
                                {
                                    bool yFlag = false;
                                    foreach (PimsTableRow iRow in this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)].SparseRowEntries)
                                    {
                                        if (iRow == pRow)
                                        {
                                            yFlag = true;
                                            break;
                                        }
                                    }
                                    if (yFlag)
                                        continue;
                                }
                                pEqVar3 = null;
                                if (pEq3 == null)
                                    pEq3 = pCap.GetBalanceEqn(m_ParentModel, balCount);     // 1 equation for all entries in this row
                                if (pCol.Period.Value != null)  // this column has a period specified
                                {
                                    if (pCol.Period.Value != pPer.PeriodName)   // Get variable for Period and Table Column
                                        continue;
                                    pEqVar3 = pCol.XLPVarCollection[0];
                                }
                                else                            // Get variable for this column in the vector list
                                    pEqVar3 = pCol.XLPVarCollection[balCount];
                                if (pEqVar3 != null && pEq3 != null)
                                    m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar3, pRow[pCol]);
                            }
                            // If CAPS has no row for this capacity and the equation is an equality
                            // with RHS 0, a free variable named after the balance equation is
                            // added with coefficient -1, so the equation makes it equal to the sum
                            // of the entries. The capacity is then queued for a CAPS row.
                            if (pEq3 != null && (Model.CAPS.Rows[m_ParentModel.nameConcat("C", pCap.Name)] == null) && pEq3.RHS == 0 && pEq3.Type == XLPConstraintType.E_EQ)  // Add the capacity to the capacity table if it doesn't exist
                            {
                                pEq3.Type = XLPConstraintType.E_EQ;
                                pEq3.RHS = 0.0;
                                pEqVar3 = m_ParentModel.pXLP.MakeAddReturnVariable(pCap.GetBalanceEqn(m_ParentModel, balCount).Name);
                                m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar3, -1.0);
                                // Bounds of ±1e20 leave the new variable effectively unbounded in
                                // both directions.
                                pEqVar3.UpperBnd = 1e20;
                                pEqVar3.LowerBnd = -1e20;
                                xFreeCol.Add(pCap.Name);
                            }
                            balCount++;             // Used to track the row count of what we are putting in
                        }
                    }

                    /* ObjFN ROW */
                    else if (pRow.SystemKey.Value == "OBJFN")
                    {
                        // Objective entries go to the main model's objective equation for this
                        // period: index balCount + 1 in periodic models, and index 0 otherwise.
                        addRow = false;
                        if (m_ParentModel.IsPeriodic)
                        {
                            pEq3 = this.m_MainModel.ObjEqns[balCount + 1];
                        }
                        else
                        {
                            pEq3 = this.m_MainModel.ObjEqns[0];
                        }

                        foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                        {
                            if (m_ParentModel.IsPeriodic && pCol.Period.Value == null && this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)] != null)
                            {
                                bool yFlag = false;
                                foreach (PimsTableRow iRow in this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)].SparseRowEntries)
                                {
                                    if (iRow == pRow)
                                    {
                                        yFlag = true;
                                        break;
                                    }
                                }
                                if (yFlag)
                                    continue;
                            }
                            pEqVar3 = null;
                            if (pCol.Period.Value != null)  // this column has a period specified
                            {
                                if (pCol.Period.Value != pPer.PeriodName)   // Get variable for Period and Table Column
                                    continue;
                                pEqVar3 = pCol.XLPVarCollection[0];
                            }
                            else                            // Get variable for this column in the vector list
                                pEqVar3 = pCol.XLPVarCollection[balCount];
                            if (pEqVar3 != null && pEq3 != null)
                                m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar3, pRow[pCol]);
                        }
                        balCount++;             // Used to track the row count of what we are putting in
                    }
                    /* FIX/FREE/MIN/MAX ROW */
                    else if (pRow.SystemKey.Value == "FIX" || pRow.SystemKey.Value == "FREE" || pRow.SystemKey.Value == "MIN" || pRow.SystemKey.Value == "MAX")
                    {
                        // Bound rows add nothing to the matrix here; Validate copies their values
                        // into BOUNDS.
                        balCount++;  //Do nothing iteration will handle the below
                    }

                    else if (pRow.Name.Substring(0, Math.Min(pRow.Name.Length, 7)) == "Epenrow")
                    {
                        // Rows whose names begin with "Epenrow" share one equation per period.
                        // When that equation is first created, it gets the model's "Epencol"
                        // variable (with the period's Name in periodic models) at +1, and the
                        // objective equation for the period gets the same variable at -1.
                        pEq3 = m_ParentModel.pXLP.FindEquationObject(tName);
                        if (pEq3 == null)
                        {
                            pEq3 = m_ParentModel.pXLP.GetXLPEquation(tName);
                            String eParen = "Epencol"; // Name of pEnEqn
                            if (m_ParentModel.IsPeriodic)
                                eParen = Model.nameConcat(eParen, pPer.Name);
                            eParen = Model.nameConcat(eParen, m_ParentModel.Name);

                            pEqVar = m_ParentModel.pXLP.GetXLPVariable(eParen);
                            m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar, 1);
                            if (m_ParentModel.IsPeriodic)
                                m_ParentModel.NewXLPLinearNonZero(this.m_MainModel.ObjEqns[balCount + 1], pEqVar, -1);
                            else
                                m_ParentModel.NewXLPLinearNonZero(this.m_MainModel.ObjEqns[balCount], pEqVar, -1);
                        }
                        foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                        {
                            if (m_ParentModel.IsPeriodic && pCol.Period.Value == null && this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)] != null)
                            {
                                bool yFlag = false;
                                foreach (PimsTableRow iRow in this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)].SparseRowEntries)
                                {
                                    if (iRow == pRow)
                                    {
                                        yFlag = true;
                                        break;
                                    }
                                }
                                if (yFlag)
                                    continue;
                            }
                            pEqVar3 = null;
                            if (pCol.Period.Value != null)  // this column has a period specified
                            {
                                if (pCol.Period.Value != pPer.PeriodName)   // Get variable for Period and Table Column
                                    continue;
                                pEqVar3 = pCol.XLPVarCollection[0];
                            }
                            else                            // Get variable for this column in the vector list
                                pEqVar3 = pCol.XLPVarCollection[balCount];
                            if (pEqVar3 != null && pEq3 != null)
                                m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar3, pRow[pCol]);
                        }
                        balCount++;             // Used to track the row count of what we are putting in
                    }
                    else
                    {
                        // Limit rows. ZLIM and Z rows build nothing here. E, L and G rows look for
                        // their limit in PROCLIM and build the limit equation; those with no limit
                        // reach the generic handling further down through gFlag.
                        if (pRow.SystemKey.Value == "ZLIM" || pRow.SystemKey.Value == "ELIM" ||
                            pRow.SystemKey.Value == "LLIM" || pRow.SystemKey.Value == "GLIM" || pRow.SystemKey.Value == "Z" ||
                            pRow.SystemKey.Value == "E" || pRow.SystemKey.Value == "G" || pRow.SystemKey.Value == "L")
                        {
                            addRow = false;
                            if (pRow.SystemKey.Value == "ZLIM" || pRow.SystemKey.Value == "Z")
                            {
                                balCount++;
                                continue;
                            }
                            if (pRow.SystemKey.Value == "E" || pRow.SystemKey.Value == "L" || pRow.SystemKey.Value == "G")
                            {
                                PimsTableRow z_Min = null;
                                double zMin, zMax;
                                bool gravFound = true;
                                // For "LIM" rows, the PROCLIM row "Z" + Field[2] is tried first,
                                // then any PROCLIM row whose Field[1] equals this row's Field[2].
                                // Finding neither clears gravFound, which also makes the
                                // gravity-limit lookups below skip this row.
                                if (pRow.Field[1] == "LIM")
                                {
                                    tName2 = m_ParentModel.nameConcat(pRow.Field[2], pPer.PeriodName, m_ParentModel.Name);
                                    z_Min = tProclim.Rows[m_ParentModel.nameConcat("Z", pRow.Field[2])];
                                    if (z_Min == null)
                                    {
                                        foreach (PimsTableRow rRow in tProclim.Rows)
                                        {
                                            if (rRow.Field[1] == pRow.Field[2])
                                            {
                                                z_Min = rRow;
                                                break;
                                            }
                                        }
                                        if (z_Min == null)
                                            gravFound = false;       // There is no corresponding limit
                                    }
                                    if (gravFound)
                                    {
                                        // An empty MIN or MAX is used as 0 for the coefficient,
                                        // but the free-row tests below still look at the original
                                        // empty value.
                                        zMin = z_Min.MIN;
                                        if (zMin == 1e30)
                                            zMin = 0;
                                        zMax = z_Min.MAX;
                                        if (zMax == 1e30)
                                            zMax = 0;
                                        pEq3 = m_ParentModel.pXLP.GetXLPEquation(tName);
                                        // The ZLIM variable gets coefficient 1 for E rows, the
                                        // maximum for G rows (type GE) and the minimum for L rows
                                        // (type LE); a G row with MAX 0.9 gets 0.9 times ZLIM.
                                        pEqVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("ZLIM", tName2));
                                        if (pRow.SystemKey.Value == "E")
                                            m_ParentModel.pXLP.SetLinearNonZeroEntry(pEq3, pEqVar, 1.0);
                                        else if (pRow.SystemKey.Value == "G")
                                        {
                                            m_ParentModel.pXLP.SetLinearNonZeroEntry(pEq3, pEqVar, zMax);
                                            pEq3.Type = (int)PimsEquationType.GE;
                                        }
                                        else
                                        {
                                            m_ParentModel.pXLP.SetLinearNonZeroEntry(pEq3, pEqVar, zMin);
                                            pEq3.Type = (int)PimsEquationType.LE;
                                        }
                                        // A G row with no maximum, or an L row with no minimum, is
                                        // made free, so its limit is not enforced.
                                        if (pRow.Field[0] == "G" && z_Min.MAX == 1e30)
                                            pEq3.Type = (int)XLPMatrixConst.ctFR;       // Mark equation completly free since the row is free
                                        if (pRow.Field[0] == "L" && z_Min.MIN == 1e30)
                                            pEq3.Type = (int)XLPMatrixConst.ctFR;       // Mark equation completly free since the row is free
                                        foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                                        {
                                            if (m_ParentModel.IsPeriodic && pCol.Period.Value == null && this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)] != null)
                                            {
                                                bool yFlag = false;
                                                foreach (PimsTableRow iRow in this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)].SparseRowEntries)
                                                {
                                                    if (iRow == pRow)
                                                    {
                                                        yFlag = true;
                                                        break;
                                                    }
                                                }
                                                if (yFlag)
                                                    continue;
                                            }
                                            sgVal = getPeriodicValue(pRow, pCol, tBlnxxx);   // Grab value from BALTable if specified
                                            pEqVar3 = null;
                                            if (pCol.Period.Value != null)  // this column has a period specified
                                            {
                                                if (pCol.Period.Value != pPer.PeriodName)   // Get variable for Period and Table Column
                                                    continue;
                                                pEqVar3 = pCol.XLPVarCollection[0];
                                            }
                                            else                            // Get variable for this column in the vector list
                                                pEqVar3 = pCol.XLPVarCollection[balCount];
                                            // Masked ±999 entries get the BLNXXX value for this
                                            // column's material and the row's quality.
                                            if (pEqVar3 != null)
                                            {
                                                sgVal = getPeriodicValue(pRow, pCol, tBlnxxx);   // Grab value from BALTable if specified
                                                m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar3, sgVal);
                                            }
                                        }
                                        balCount++;
                                        continue;
                                    }
                                }
                                // For other E, L and G rows, the PROCLIM key order depends on the
                                // row: E joins Field[2] before Field[1], while L and G join
                                // Field[1] before Field[2]. An E row with fields A and B looks up
                                // "Z" + B + A, and a G row looks up "Z" + A + B.
                                if (pRow.SystemKey.Value == "E")
                                    z_Min = tProclim.Rows[m_ParentModel.nameConcat("Z", pRow.Field[2], pRow.Field[1])];
                                else
                                    z_Min = tProclim.Rows[m_ParentModel.nameConcat("Z", pRow.Field[1], pRow.Field[2])];
                                // The fallback scan applies the same field order to each PROCLIM
                                // row's Field[1] and Field[2].
                                if (z_Min == null)       // Search for Composite Props Limits
                                {
                                    foreach (PimsTableRow rRow in tProclim.Rows)
                                    {
                                        if ((pRow.SystemKey.Value == "E" && rRow.Field[1] == pRow.Field[2] && rRow.Field[2] == pRow.Field[1]) ||
                                            (pRow.SystemKey.Value != "E" && rRow.Field[1] == pRow.Field[1] && rRow.Field[2] == pRow.Field[2]))
                                        {
                                            z_Min = rRow;
                                            break;
                                        }
                                    }
                                }
                                // E rows add the Z variable with coefficient 1, at most once per
                                // equation because of the FindNonZeroObject test, then add the
                                // row's entries with their masks resolved.
                                if (gravFound && z_Min != null && pRow.SystemKey.Value == "E")
                                {
                                    tName2 = m_ParentModel.nameConcat(pRow.Field[2], pRow.Field[1], pPer.PeriodName, m_ParentModel.Name);
                                    pEq3 = m_ParentModel.pXLP.GetXLPEquation(tName);
                                    pEqVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("Z", tName2));
                                    if (m_ParentModel.pXLP.FindNonZeroObject(pEq3, pEqVar) == null)
                                        m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar, 1.0);
                                    foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                                    {
                                        if (m_ParentModel.IsPeriodic && pCol.Period.Value == null && this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)] != null)
                                        {
                                            bool yFlag = false;
                                            foreach (PimsTableRow iRow in this.Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)].SparseRowEntries)
                                            {
                                                if (iRow == pRow)
                                                {
                                                    yFlag = true;
                                                    break;
                                                }
                                            }
                                            if (yFlag)
                                                continue;
                                        }
                                        pEqVar3 = null;
                                        if (pCol.Period.Value != null)  // this column has a period specified
                                        {
                                            if (pCol.Period.Value != pPer.PeriodName)   // Get variable for Period and Table Column
                                                continue;
                                            pEqVar3 = pCol.XLPVarCollection[0];
                                        }
                                        else                            // Get variable for this column in the vector list
                                            pEqVar3 = pCol.XLPVarCollection[balCount];
                                        if (pEqVar3 != null)
                                        {
                                            sgVal = getPeriodicValue(pRow, pCol, tBlnxxx);   // Grab value from BALTable if specified
                                            m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar3, sgVal);
                                        }
                                    }
                                    balCount++;
                                    continue;
                                }
                                else if (gravFound && z_Min != null && pRow.SystemKey.Value == "G")
                                {
                                    // G rows make a GE equation with the Z variable scaled by the
                                    // maximum, or a free equation when there is no maximum. The Z
                                    // term is added only once per equation.
                                    tName2 = m_ParentModel.nameConcat(pRow.Field[1], pRow.Field[2], pPer.PeriodName, m_ParentModel.Name);
                                    zMax = z_Min.MAX;
                                    if (zMax == 1e30)
                                        zMax = 0;
                                    pEq3 = m_ParentModel.pXLP.GetXLPEquation(tName);
                                    pEq3.Type = (int)PimsEquationType.GE;                   // Make equation greater than
                                    if (z_Min.MAX == 1e30)
                                        pEq3.Type = (int)XLPMatrixConst.ctFR;     // Make Equation blank since the row is unbounded
                                    pEqVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("Z", tName2));
                                    if (m_ParentModel.pXLP.FindNonZeroObject(pEq3, pEqVar) == null)
                                    {
                                        // With a basis change, the Z term is multiplied as a
                                        // bilinear term by the material's SPG recursion variable
                                        // (iConvert 1) or its inverse (iConvert 2). The conversion
                                        // is recorded in m_lWgtVolConverted, with 999 where the
                                        // non-recursed branch records its numeric factor.
                                        if (iConvert > 0)       // Need to convert all entries to volume basis or all to weight basis
                                        {
                                            PimsRecursion cRecur = null;
                                            cRecur = m_ParentModel.GetRecursion("SPG", pRow.Field[2], false);     // Get spg recursion for material
                                            if (cRecur != null)
                                            {
                                                if (iConvert == 1)
                                                {
                                                    pVar3 = cRecur.GetXlpVar(m_ParentModel, balCount);
                                                    m_ParentModel.AddBilinearTerm(pEq3, pEqVar, pVar3, zMax);
                                                }
                                                else if (iConvert == 2)
                                                {
                                                    PimsRecursion cInv = cRecur.GetRecInverse(m_ParentModel);
                                                    pVar3 = cInv.GetXlpVar(m_ParentModel, balCount);
                                                    m_ParentModel.AddBilinearTerm(pEq3, pEqVar, pVar3, zMax);  // weight = volume * 1/spg
                                                }
                                                m_ParentModel.m_lWgtVolConverted.Add(new Tuple<string, int, double>(m_ParentModel.nameConcat("G", pRow.Field[1], pRow.Field[2]), iConvert, 999));
                                            }
                                            else        // Converting a precise value, not considering recursion in use
                                            {
                                                // Without an SPG recursion, the material's BLNXXX
                                                // SPG for this period is used as a plain factor. A
                                                // missing value counts as 1, and iConvert 2 uses the
                                                // reciprocal, so SPG 0.8 gives 1.25 times zMax.
                                                double gVal = getSPGValue(pRow.Field[2], pPer.PeriodName, tBlnxxx);  // Look in blend pool for SPG
                                                if (gVal == 1e30)
                                                    gVal = 1;       // default to 1 for independent conversion
                                                if (iConvert == 2 && gVal != 1e30)
                                                    gVal = 1 / gVal;        // Need different multiplier based on output needed SPG^-1
                                                m_ParentModel.m_lWgtVolConverted.Add(new Tuple<string, int, double>(m_ParentModel.nameConcat("G", pRow.Field[1], pRow.Field[2]), iConvert, gVal));
                                                m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar, gVal * zMax);
                                            }
                                        }
                                        else
                                            m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar, zMax);
                                    }
                                    // The row's entries are then added through AddMatrixStructure
                                    // with the same conversion mode.
                                    AddMatrixStructure(pEq3, pRow, pPer, balCount, iConvert, tBlnxxx, tCrdcuts, tTransfer, false);
                                    balCount++;
                                    continue;
                                }
                                else if (gravFound && z_Min != null && pRow.SystemKey.Value == "L")
                                {
                                    // L rows mirror the G case, using the minimum and type LE, but
                                    // do not record the conversion in m_lWgtVolConverted.
                                    tName2 = m_ParentModel.nameConcat(pRow.Field[1], pRow.Field[2], pPer.PeriodName, m_ParentModel.Name);
                                    zMin = z_Min.MIN;
                                    if (zMin == 1e30)
                                        zMin = 0;
                                    pEq3 = m_ParentModel.pXLP.GetXLPEquation(tName);
                                    pEq3.Type = (int)PimsEquationType.LE;                   // Make equation less than
                                    if (z_Min.MIN == 1e30)
                                        pEq3.Type = (int)XLPMatrixConst.ctFR;     // Make Equation blank since the row is unbounded
                                    pEqVar = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("Z", tName2));
                                    if (m_ParentModel.pXLP.FindNonZeroObject(pEq3, pEqVar) == null)
                                    {
                                        if (iConvert > 0)       // Need to convert all entries to volume basis or all to weight basis
                                        {
                                            PimsRecursion cRecur = null;
                                            cRecur = m_ParentModel.GetRecursion("SPG", pRow.Field[2], false);     // Get spg recursion for material
                                            if (cRecur != null)
                                            {
                                                if (iConvert == 1)
                                                {
                                                    pVar3 = cRecur.GetXlpVar(m_ParentModel, balCount);
                                                    m_ParentModel.AddBilinearTerm(pEq3, pEqVar, pVar3, zMin);
                                                }
                                                else if (iConvert == 2)
                                                {
                                                    PimsRecursion cInv = cRecur.GetRecInverse(m_ParentModel);
                                                    pVar3 = cInv.GetXlpVar(m_ParentModel, balCount);
                                                    m_ParentModel.AddBilinearTerm(pEq3, pEqVar, pVar3, zMin);  // weight = volume * 1/spg
                                                }
                                            }
                                            else        // Converting a precise value, not considering recursion in use
                                            {
                                                double gVal = getSPGValue(pRow.Field[2], pPer.PeriodName, tBlnxxx);  // Look in blend pool for SPG
                                                if (gVal == 1e30)
                                                    gVal = 1;       // default to 1 for independent conversion
                                                if (iConvert == 2 && gVal != 1e30)
                                                    gVal = 1 / gVal;        // Need different multiplier based on output needed SPG^-1
                                                m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar, gVal * zMin);
                                            }
                                        }
                                        else
                                            m_ParentModel.NewXLPLinearNonZero(pEq3, pEqVar, zMin);
                                    }
                                    AddMatrixStructure(pEq3, pRow, pPer, balCount, iConvert, tBlnxxx, tCrdcuts, tTransfer, false);
                                    balCount++;
                                    continue;
                                }
                                // Reaching this point means no limit row was found, so the row is
                                // handled as a plain G, L or E equation further down.
                                gFlag = true;
                            }
                        }
                        else if (pRow.SystemKey.Value == "RBAL" || pRow.SystemKey.Value == "R" ||
                            pRow.SystemKey.Value == "X" || pRow.SystemKey.Value == "N")
                        {
                            addRow = false;
                            bool eFlag = false;
                            // R rows missing their quality or material field are skipped for this
                            // period.
                            if (pRow.SystemKey.Value == "R" && (pRow.Field[1] == null || pRow.Field[2] == null))       // Ignore R rows for material properties that are not defined
                                continue;
                            if (pRow.SystemKey.Value == "R")
                            {
                                // eFlag is set when the recursion's lower and upper bounds are
                                // equal for this period, or when ABMLSUBF has a value at this row
                                // and this table's column. Unless the row is X or N, eFlag makes
                                // the equation free.
                                PimsRecursion aRec = m_ParentModel.GetRecursion(pRow.Field[1], pRow.Field[2]);
                                if (aRec != null && aRec.LowerBounds.Count > 0 && aRec.UpperBounds.Count > 0 && (double)aRec.LowerBounds[balCount] == (double)aRec.UpperBounds[balCount])
                                    eFlag = true;          // Row is set with equal UPPER and LOWER bounds means set equation to equal
                                PimsTableRow aRow = m_ParentModel.ABMLSUBF.Rows[pRow.Name];
                                PimsTableColumn aCol = m_ParentModel.ABMLSUBF.Columns[TableName];
                                if (aRow != null && aCol != null && aRow[aCol] != PimsTable.EMPTYVAL)
                                    eFlag = true;          // Found LP Tolerance value, so set it equal
                            }
                            // X rows become GE and N rows LE, and names starting with "NVAC" are
                            // always free. Other RBAL and R rows keep the type their equation was
                            // created with.
                            pEq3 = m_ParentModel.pXLP.MakeAddReturnEquation(tName);
                            if (pRow.SystemKey.Value == "X")
                                pEq3.Type = (int)PimsEquationType.GE;   // > type equation
                            else if (pRow.SystemKey.Value == "N")
                                pEq3.Type = (int)PimsEquationType.LE;   // < type equation
                            else if (eFlag)
                                pEq3.Type = (int)XLPMatrixConst.ctFR;   // Free Type
                            if (pRow.Name.StartsWith("NVAC"))
                                pEq3.Type = (int)XLPMatrixConst.ctFR;   // Make the equation unbounded free (which it is), which just goes into the const vector

                            // Fills the equation with this row's entries for the current period,
                            // with masks resolved and recursions applied.
                            AddMatrixStructure(pEq3, pRow, pPer, balCount, iConvert, tBlnxxx, tCrdcuts, tTransfer, false);

                            string mName = pRow.Field[1];
                            // In weight-basis models with auto volume/weight on, R rows for SPG
                            // get an extra weight-based pool equation, unless the row is in
                            // ExcludeGravityRows.
                            if (pRow.SystemKey.Value == "R" && mName == "SPG" && MainModel.Settings.AutoVolumeWeightOn && !MainModel.Settings.VolumeBasis && !m_ParentModel.ExcludeGravityRows.Contains(pRow.Name))       // Weighted gravity in pch material
                            {
                                string pShft = pRow.Field[2];
                                PimsRecursion gRec = m_ParentModel.GetRecursion(mName, pShft);
                                if (gRec != null)
                                {
                                    // The eligibility checks run only in the first period; their
                                    // outcome in skipGravityConvert holds for every period of this
                                    // row.
                                    if (balCount == 0)          // exactly the same for all periods including 0 (initial)
                                    {
                                        // The pool's RBAL row must exist and have an entry in
                                        // every column the SPG row uses. A gap gives W736_2, and a
                                        // missing RBAL row puts this row on ExcludeGravityRows.
                                        PimsTableRow rowBal = Rows[m_ParentModel.nameConcat("RBAL", pShft)];
                                        if (rowBal != null)
                                        {
                                            foreach (PimsTableColumn col in pRow.SparseColumnEntries)
                                            {
                                                if (rowBal[col] == 1e30)
                                                {
                                                    skipGravityConvert = true;       // Don't apply to auto-convert pool
                                                    PimsMessage rRow = new PimsMessage("IDS_W736_2", new string[] { "SUBMODEL" }, "", "", new string[] { pRow.Name });
                                                    PimsSession.Singleton.PimsMessages.Add(rRow);
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            skipGravityConvert = true;              // Shutdown auto-convert for spg if not recursed
                                            m_ParentModel.ExcludeGravityRows.Add(pRow.Name);
                                        }
                                        if (!skipGravityConvert)     // check ratio rows against the pool balance
                                        {
                                            // For each column, another RBAL row of a different
                                            // material and its "R SPG" row are looked up. If this
                                            // pool's SPG-to-balance ratio differs from that pool's
                                            // by more than 0.0001 (for example 0.80/1 against
                                            // 0.75/1), the conversion is dropped and W736_3 is
                                            // added.
                                            foreach (PimsTableColumn col in pRow.SparseColumnEntries)
                                            {
                                                PimsTableRow rZ = null;
                                                PimsTableRow rZ2 = null;
                                                foreach (PimsTableRow rRow in col.SparseRowEntries)
                                                {
                                                    if (pRow != rRow && rowBal != rRow)
                                                    {
                                                        if (rRow.Field[0] == "RBAL" && rRow.Field[1] != pRow.Field[2])     // keep track of find alternates
                                                        {
                                                            rZ2 = rRow;
                                                            rZ = Rows[m_ParentModel.nameConcat("R", "SPG", rRow.Field[1])];
                                                        }
                                                        if (rZ != null && rZ2 != null && rZ[col] != 1e30)
                                                            break;
                                                    }
                                                }
                                                // The non-zero tests on both RBAL entries guard the
                                                // two divisions.
                                                if (rZ != null && rZ2 != null && Math.Abs((rowBal[col])) > 0 && Math.Abs(rZ2[col]) > 0 && Math.Abs(pRow[col] / rowBal[col] - rZ[col] / rZ2[col]) > 0.0001) // First to not multiple by 0
                                                {
                                                    skipGravityConvert = true;       // A breakdown another pool structure
                                                    m_ParentModel.ExcludeGravityRows.Add(pRow.Name);
                                                    PimsMessage rRow = new PimsMessage("IDS_W736_3", new string[] { "SUBMODEL" }, "", "", new string[] { pRow.Name });
                                                    PimsSession.Singleton.PimsMessages.Add(rRow);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (!skipGravityConvert)
                                    {
                                        // The original SPG equation is made free, and the
                                        // conversion goes into a separate equation named from "R",
                                        // Keys[173], the material, the period and the model. rFlag
                                        // records whether that equation already existed, and
                                        // AddMatrixStructure fills it with iConvert 2 and
                                        // bAutoQual set.
                                        pEq3.Type = (int)XLPMatrixConst.ctFR;       // Set free type since a blend of weighted roles is not valid to normalize to 1 relative
                                        bool rFlag = false; // flag for duplicate pool equations
                                        pEq3 = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat("R", Model.Keys[173], pShft, pPer.PeriodName, m_ParentModel.Name));
                                        if (pEq3 != null)
                                            rFlag = true;
                                        pEq3 = m_ParentModel.pXLP.MakeAddReturnEquationNew(m_ParentModel.nameConcat("R", Model.Keys[173], pShft, pPer.PeriodName, m_ParentModel.Name));
                                        AddMatrixStructure(pEq3, pRow, pPer, balCount, 2, tBlnxxx, tCrdcuts, tTransfer, true); // will always convert SPG to Wgt%
                                        // Put the existing inventory on the RHS
                                        if (!rFlag && m_ParentModel.IsPeriodic && pPer != null)
                                        {
                                            // In periodic models, a newly created pool equation
                                            // takes the opening inventory from PINV on its right
                                            // side in the first period, using GVTW for gas
                                            // materials and XVTW otherwise: OPEN 100 with XVTW 0.5
                                            // and period length 10 gives RHS 5. Later periods add
                                            // a bilinear term instead.
                                            PimsTableRow rPinv = m_ParentModel.PINV.Rows[pShft];
                                            if (rPinv != null)
                                            {
                                                double openInv = rPinv["OPEN"];
                                                if (openInv == PimsTable.EMPTYVAL)
                                                    openInv = 0;
                                                if (balCount == 0)
                                                {
                                                    PimsMaterial mat = m_ParentModel.Tags.Materials(pShft);
                                                    if (mat != null && mat.IsGas)
                                                        pEq3.RHS = openInv * MainModel.Settings.GVTW / pPer.Length;
                                                    else
                                                        pEq3.RHS = openInv * MainModel.Settings.XVTW / pPer.Length;
                                                }
                                                else
                                                {
                                                    // balCount - 1 is the previous period in
                                                    // PeriodTagList order. Its INVT variable times its
                                                    // "Q" + Keys[173] variable enters with coefficient
                                                    // -1/length.
                                                    PimsPeriod lastPer = Model.Tags.PeriodTagList[balCount - 1];
                                                    if (lastPer != null)
                                                    {
                                                        pVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("INVT", pShft, lastPer.PeriodName, m_ParentModel.Name));
                                                        pVar2 = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", Model.Keys[173], pShft, lastPer.PeriodName, m_ParentModel.Name));
                                                        m_ParentModel.pXLP.AddBilinearTerm(pEq3, pVar, pVar2, -1.0 / pPer.Length);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // X and N rows end here; the purchase handling below applies only to
                            // RBAL and R rows.
                            if (pRow.Field[0] == "X" || pRow.Field[0] == "N")
                            {
                                balCount++;
                                continue;
                            }
                            String dMat = "";   // Look for column as first material, second as column, and group of rows and columns if necessary
                            PimsRecursion dRec = null;
                            // The balanced material is Field[2] when present, otherwise Field[1].
                            // With Field[2], dRec is the recursion of quality Field[1] for that
                            // material.
                            if (pRow.Field[2] == null)
                            {
                                dMat = pRow.Field[1];
                            }
                            else
                            {
                                dMat = pRow.Field[2];
                                dRec = m_ParentModel.GetRecursion(pRow.Field[1], dMat);
                            }
                            PimsMaterial retMat = m_ParentModel.Tags.Materials(dMat);
                            PimsMaterial retMainMat = this.MainModel.Tags.Materials(dMat);
                            // A recursed, purchased material gets a purchase variable named from
                            // Keys[93], the material, the period and the model, and
                            // AddPurchasedMaterial sets its coefficient. In a global main model,
                            // the main model's copy must also be purchased. zPur limits W632 to
                            // once per material per Generate call.
                            if (retMat != null && retMat.IsRecursed)
                            {
                                // The type test compares ToString text, so it matches any TagType
                                // whose text contains the name of MaterialType.Purchased.
                                if (retMat.TagType.ToString().Contains(MaterialType.Purchased.ToString()))
                                {
                                    if (!this.MainModel.IsGlobal || (retMainMat != null && retMainMat.TagType.ToString().Contains(MaterialType.Purchased.ToString())))
                                    {
                                        pVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat(m_ParentModel.Keys[93], dMat, pPer.PeriodName, m_ParentModel.Name));
                                        AddPurchasedMaterial(retMat, pRow, pVar, pEq3, dRec, balCount);
                                        if (!zPur.Contains(dMat))
                                        {
                                            zPur.Add(dMat);
                                            PimsMessage rRow = new PimsMessage("IDS_W632", new string[] { this.TableName }, pRow.Name, "", new string[] { dMat });
                                            PimsSession.Singleton.PimsMessages.Add(rRow);
                                        }
                                    }
                                }
                            }
                            if (retMat != null)
                            {
                                // Each alternate tag of the material is checked the same way, but
                                // without the IsRecursed test. In a global main model, the check
                                // uses the main model's copy of the original material dMat, not of
                                // the alternate.
                                foreach (string s in retMat.AltTagList)
                                {
                                    retMat = m_ParentModel.Tags.Materials(s);
                                    dRec = m_ParentModel.GetRecursion(pRow.Field[1], s);
                                    if (retMat != null)
                                    {
                                        if (retMat.TagType.ToString().Contains(MaterialType.Purchased.ToString()))
                                        {
                                            if (this.MainModel.IsGlobal)
                                            {
                                                if (retMainMat == null)
                                                {
                                                    continue;
                                                }
                                                else if (!retMainMat.TagType.ToString().Contains(MaterialType.Purchased.ToString()))
                                                {
                                                    continue;
                                                }
                                            }
                                            pVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat(m_ParentModel.Keys[93], s, pPer.PeriodName, m_ParentModel.Name));
                                            AddPurchasedMaterial(retMat, pRow, pVar, pEq3, dRec, balCount);
                                            if (!zPur.Contains(s))
                                            {
                                                zPur.Add(s);
                                                PimsMessage rRow = new PimsMessage("IDS_W632", new string[] { this.TableName }, pRow.Name, "", new string[] { s });
                                                PimsSession.Singleton.PimsMessages.Add(rRow);
                                            }
                                        }
                                    }
                                }
                            }
                            balCount++;
                            continue;
                        }

                        // E, L and G rows without a PROCLIM limit become ordinary equations: G
                        // becomes GE and L becomes LE unless the equation was already made free,
                        // and E keeps its type.
                        if (gFlag)
                        {
                            if (pRow.SystemKey.Value == "G" || pRow.SystemKey.Value == "L" || pRow.SystemKey.Value == "E")
                            {
                                addRow = false;
                                pEq3 = m_ParentModel.pXLP.MakeAddReturnEquation(tName);
                                if (pRow.SystemKey.Value == "G")
                                {
                                    if (pEq3.Type != (int)XLPMatrixConst.ctFR)
                                        pEq3.Type = (int)PimsEquationType.GE;
                                }
                                else if (pRow.SystemKey.Value == "L" && pEq3.Type != (int)XLPMatrixConst.ctFR)
                                {
                                    pEq3.Type = (int)PimsEquationType.LE;
                                }
                                AddMatrixStructure(pEq3, pRow, pPer, balCount, iConvert, tBlnxxx, tCrdcuts, tTransfer, false);
                                balCount++;
                                continue;
                            }
                        }

                        //Remove Row if EQN not saved
                        if (addRow)
                        {
                            // Rows not consumed by any branch are queued once, although they are
                            // seen once per period. They are removed after the loop, since
                            // removing from this.Rows while iterating it would break the
                            // enumeration.
                            if (!removeList.ToList().Contains(pRow))
                                removeList.Add(pRow);
                        }
                    }
                }
            }

            foreach (PimsTableRow rRow in removeList)
            {
                this.Rows.RemoveRow(rRow);
            }

            PimsTable caps = m_ParentModel.CAPS;
            // Each queued capacity becomes a CAPS row "C" + name, with the text "<capacity> in
            // <table>".
            for (int i = 0; i < xFreeCol.Count; i++)
            {
                caps.AddRow(m_ParentModel.nameConcat("C", (string)xFreeCol[i]), ((string)xFreeCol[i]) + " in " + TableName);
            }
            // The return value is the base generation result.
            return nRes;
        }

        /// <summary>
        /// Turns a case's changes to this table into coefficient edits on the generated matrix,
        /// comparing each cell with orgTable. A missing row, column, variable, equation or nonzero
        /// is reported in errMsg and makes the result false, but processing continues with the next
        /// item.
        /// </summary>
        override public bool Modify(PimsCase pimsCase, PimsCase currentCase, List<String> errMsg, List<String> warMsg)
        {
            bool nRes = base.Modify(pimsCase, currentCase, errMsg, warMsg);
            // A false base result ends the method here, before any row is checked.
            if (nRes == false)
                return false;         // If we are setting the base case we ignore this MPS file, 

            string sTxt;              // String for tracking Errors and Warnings

            foreach (PimsTableRow pRow in Rows)
            {
                // Every case row must exist in orgTable under the same name.
                PimsTableRow tRow = orgTable.Rows[pRow.Name];
                if (tRow == null)
                {
                    sTxt = string.Format(PimsTableStrings.CannotModifyRowInTable, pRow.Name, TableName);
                    errMsg.Add(sTxt);
                    nRes = false;
                    continue;
                }
                foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                {

                    // Entries of -1e30 are skipped. For the others, the column must exist in the
                    // original table before any edit is considered.
                    if (pRow[pCol] != -1e30)         // Empty optimization
                    {
                        bool foundCol = false;
                        PimsTableColumn tCol = orgTable.Columns[pCol.Name];
                        // A case column missing from orgTable is accepted when it is
                        // period-specific and its plain material column exists there; tCol then
                        // refers to that plain column.
                        if (tCol == null)     // Check if Periodic Column length is being used:
                        {
                            if (pCol.Period.Value != null)
                            {
                                tCol = orgTable.Columns[pCol.Field[0]];
                                if (tCol == null)
                                    foundCol = true;
                            }
                            else
                            {
                                foundCol = true;
                            }
                        }
                        if (foundCol)
                        {
                            sTxt = string.Format(PimsTableStrings.CannotModifyColumnInTable, pCol.Name, TableName);
                            errMsg.Add(sTxt);
                            nRes = false;
                            continue;
                        }
                        else if (tRow[tCol] != PimsTable.EMPTYVAL && tRow[tCol] != 999 && tRow[tCol] != -999 && pRow[pCol] != 999 && pRow[pCol] != -999)
                        {
                            // Edits are made only where both the original and the new values are
                            // plain numbers. An empty original, or ±999 on either side, leaves the
                            // matrix unchanged.
                            int periodCounter = 0;
                            foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                            {
                                // periodCounter is 1 for the first period; it selects the
                                // objective equations below.
                                periodCounter++;
                                String tName = Model.nameConcat(TableName, pCol.Field[0], pPer.PeriodName);
                                // The variable is looked up by table, column material and period.
                                // A miss is reported, and the next period is tried.
                                XLPVariable pEqVar = Model.pXLP.FindVariableObject(tName);
                                if (pEqVar == null)
                                {
                                    sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, tName);
                                    errMsg.Add(sTxt);
                                    nRes = false;
                                    continue;
                                }
                                // Plain case columns apply to every period; period-specific ones
                                // only to their own period.
                                if (pCol.Period.Value == null || pCol.Period.Value == pPer.PeriodName)
                                {
                                    // An RBAL change is pushed into every "E" equation built for
                                    // the original table's Z rows that limit this material (named
                                    // E + Field[2] + Field[1] + period), at this column's
                                    // variable.
                                    if (pRow.SystemKey.Value == "RBAL")
                                    {
                                        String mName = pRow.Field[1];   // Get material of row to change
                                        foreach (PimsTableRow compRow in orgTable.Rows)
                                        {
                                            if (compRow.SystemKey.Value == "Z" && compRow.Field[2] == mName)
                                            {
                                                String qtlKey = Model.nameConcat("E", compRow.Field[2], compRow.Field[1], pPer.PeriodName);         // get key action into part table
                                                XLPEquation pEn = Model.pXLP.FindEquationObject(qtlKey);
                                                if (pEn == null)
                                                {
                                                    sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation, TableName, qtlKey);
                                                    errMsg.Add(sTxt);
                                                    nRes = false;
                                                    continue;
                                                }
                                                XLPNonZero nonZeroTypical = Model.pXLP.FindNonZeroObject(pEn, pEqVar);
                                                if (nonZeroTypical == null)
                                                {
                                                    sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateNonZero, TableName, tName, qtlKey);
                                                    nRes = false;
                                                    errMsg.Add(sTxt);
                                                }
                                                else
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(nonZeroTypical, pRow[pCol]);
                                            }
                                        }       // foreach row
                                    }           // System if
                                    // An R row whose matching Z row exists in the original table
                                    // updates the L and G equations of that pair with the new
                                    // value.
                                    if (pRow.SystemKey.Value == "R")
                                    {
                                        String rName = Model.nameConcat("Z", pRow.Field[1], pRow.Field[2]);     // Find QTL Limit to update in this case
                                        PimsTableRow chkTypeRow = orgTable.Rows[rName];
                                        if (chkTypeRow != null)     // Update only if we are restoring 'R' to 'Z'
                                        {
                                            String qtlKeyL = Model.nameConcat("L", pRow.Field[1], pRow.Field[2], pPer.PeriodName);     // pool gravity limit
                                            String qtlKeyG = Model.nameConcat("G", pRow.Field[1], pRow.Field[2], pPer.PeriodName);         // get gravity limit
                                            XLPEquation pEnL = Model.pXLP.FindEquationObject(qtlKeyL);
                                            if (pEnL == null)
                                            {
                                                sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation, TableName, qtlKeyL);
                                                errMsg.Add(sTxt);
                                                nRes = false;
                                                continue;
                                            }
                                            XLPEquation pEnG = Model.pXLP.FindEquationObject(qtlKeyG);
                                            if (pEnG == null)
                                            {
                                                sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation, TableName, qtlKeyG);
                                                errMsg.Add(sTxt);
                                                nRes = false;
                                                continue;
                                            }
                                            XLPNonZero nonZeroL = Model.pXLP.FindNonZeroObject(pEnL, pEqVar);
                                            if (nonZeroL == null)
                                            {
                                                sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateNonZero, TableName, tName, qtlKeyL);
                                                nRes = false;
                                                errMsg.Add(sTxt);
                                                continue;
                                            }
                                            XLPNonZero nonZeroG = Model.pXLP.FindNonZeroObject(pEnG, pEqVar);
                                            if (nonZeroG == null)
                                            {
                                                sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateNonZero, TableName, tName, qtlKeyG);
                                                nRes = false;
                                                errMsg.Add(sTxt);
                                                continue;
                                            }
                                            else
                                            {
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(nonZeroL, pRow[pCol]);
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(nonZeroG, pRow[pCol]);  // Add the edit
                                            }
                                        }
                                    }
                                    // Z and ZLIM rows edit their L and G pair. ZLIM uses the LLIM
                                    // and GLIM names with the value negated, so 0.5 becomes -0.5.
                                    // A Z row is edited directly only when the original table has
                                    // no R row for the same pair.
                                    if (pRow.SystemKey.Value == "ZLIM" || pRow.SystemKey.Value == "Z")   // Limits Set...limits effect 
                                    {
                                        String qtlKeyL, qtlKeyG;
                                        if (pRow.SystemKey.Value == "ZLIM")        // '!LIMITS <mat> row is different than Z <pool> <prp>
                                        {
                                            qtlKeyL = Model.nameConcat("LLIM", pRow.Field[1], pPer.PeriodName);     // director search of limit equations
                                            qtlKeyG = Model.nameConcat("GLIM", pRow.Field[1], pPer.PeriodName);         // get limit action into table
                                        }
                                        else
                                        {
                                            qtlKeyL = Model.nameConcat("L", pRow.Field[1], pRow.Field[2], pPer.PeriodName);     // director search of limit equations
                                            qtlKeyG = Model.nameConcat("G", pRow.Field[1], pRow.Field[2], pPer.PeriodName);         // get limit action into table
                                        }
                                        XLPEquation pEnL = Model.pXLP.FindEquationObject(qtlKeyL);
                                        if (pEnL == null)
                                        {
                                            sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation, TableName, qtlKeyL);
                                            errMsg.Add(sTxt);
                                            nRes = false;
                                            continue;
                                        }
                                        XLPEquation pEnG = Model.pXLP.FindEquationObject(qtlKeyG);
                                        if (pEnG == null)
                                        {
                                            sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation, TableName, qtlKeyG);
                                            errMsg.Add(sTxt);
                                            nRes = false;
                                            continue;
                                        }
                                        XLPNonZero nonZeroL = Model.pXLP.FindNonZeroObject(pEnL, pEqVar);
                                        if (nonZeroL == null)
                                        {
                                            sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateNonZero, TableName, tName, qtlKeyL);
                                            nRes = false;
                                            errMsg.Add(sTxt);
                                            continue;
                                        }
                                        XLPNonZero nonZeroG = Model.pXLP.FindNonZeroObject(pEnG, pEqVar);
                                        if (nonZeroG == null)
                                        {
                                            sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateNonZero, TableName, tName, qtlKeyG);
                                            nRes = false;
                                            errMsg.Add(sTxt);
                                            continue;
                                        }
                                        else if (pRow.SystemKey.Value == "ZLIM")
                                        {
                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(nonZeroL, -pRow[pCol]);
                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(nonZeroG, -pRow[pCol]);  // Add the edit
                                        }
                                        else
                                        {
                                            string rName = Model.nameConcat("R", pRow.Field[1], pRow.Field[2]);
                                            PimsTableRow rZRow = orgTable.Rows[rName];
                                            if (rZRow == null)      // only direct update if has been converted from 'R' to 'Z'
                                            {
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(nonZeroL, pRow[pCol]);
                                                pimsCase.CaseMgr.AddMatrixCoeffEdit(nonZeroG, pRow[pCol]);  // Add the edit
                                            }
                                        }
                                    }
                                    else     // No special case for any prop that was changed.
                                    {
                                        // Every row that is not Z or ZLIM lands here, RBAL and R
                                        // rows included, so those also get a direct edit on their
                                        // own per-period equation.
                                        String qtlKeyP = Model.nameConcat(pRow.Name, pPer.PeriodName);     // director search of limit equations
                                        XLPEquation pEn;
                                        // OBJFN uses the main model's objective equations: index
                                        // periodCounter in periodic models, matching Generate's
                                        // balCount + 1, and periodCounter - 1 otherwise.
                                        if (pRow.Name == "OBJFN")
                                        {
                                            if (Model.IsPeriodic)
                                                pEn = MainModel.ObjEqns[periodCounter];
                                            else
                                                pEn = MainModel.ObjEqns[periodCounter - 1];
                                        }
                                        else
                                            pEn = Model.pXLP.FindEquationObject(qtlKeyP);
                                        if (pEn == null)
                                        {
                                            sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation, TableName, qtlKeyP);
                                            errMsg.Add(sTxt);
                                            nRes = false;
                                            continue;
                                        }
                                        XLPNonZero nonZero = Model.pXLP.FindNonZeroObject(pEn, pEqVar);
                                        if (nonZero == null)
                                        {
                                            sTxt = String.Format(PimsTableStrings.ErrorApplyingCaseUpdateNonZero, TableName, tName, qtlKeyP);
                                            nRes = false;
                                            errMsg.Add(sTxt);
                                            continue;
                                        }
                                        else
                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(nonZero, pRow[pCol]);
                                    }
                                }   // system if
                            }   // foreach period
                        }   // if for pCol value != empty
                    }   //if for pRow value != empty
                }   //Col for
            }   // Row for
            // Returns false if any edit could not be placed; the edits that were placed stay
            // queued on the case manager.
            return nRes;
        }

        /// <summary>
        /// This method sets the properties (piVal, and combineFlag) that are stored in the SUBMODS table D column.
        /// The data types are hard coded because they will not change as long as it is an MRFOR Model. Later these 
        /// might be changed over to generic attributes stored within the PimsModel class. These two parameter
        /// specifc the way that the model will handle pseudoinventories and carryover blending for the model.
        /// </summary>
        public void SetAttributes()
        {
            // Nothing happens without a SUBMODS table or without a row named after this table.
            if (m_ParentModel.SUBMODS == null)
                return;

            PimsTableRow pRow = m_ParentModel.SUBMODS.Rows[this.TableName];
            if (pRow == null)
                return;

            // The description is always taken from the row text.
            Description = pRow.Text;

            foreach (PimsTableColumn pCol in m_ParentModel.SUBMODS.Columns)
            {
                // Empty cells (1e30) are skipped, so SUBMODS never clears a flag that is already
                // set.
                if (pRow[pCol] != 1e30)
                {
                    if (pCol.Name == "REPORT")
                    {
                        // REPORT is truncated to an int.
                        ReportFlag = (int)pRow[pCol];
                    }
                    else if (pCol.Name == "DISABLE")
                    {
                        // DISABLE and PI cells act only as switches; their numbers are not stored.
                        this.IsDisabled = true;
                    }
                    else if (pCol.Name == "COMBINE")
                    {
                        CombineFlag = pRow[pCol];
                    }
                    else if (pCol.Name == "PI")
                    {
                        this.DoPi = true;
                    }
                    else
                    {
                        // Any other column is treated as a quality when its first field names a
                        // known quality, and the cell value is stored with it; other columns are
                        // ignored.
                        PimsQuality retQ = m_ParentModel.Tags.Qualities(pCol.Field[0]);
                        if (retQ != null)
                        {
                            PimsSubmodelQuality subQ = new PimsSubmodelQuality(retQ.Name, retQ, pRow[pCol]);
                            Qualities.Add(subQ);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method handles the setting of periodic values for a material entry on a periodic column of the table.
        /// A 999 entry is replaced by the value found in the BLNXXX table for the column material and the row quality.
        /// </summary>
        /// <param name="pRow">The row of this class (table) that the column entry is on</param>
        /// <param name="pCol">The column of this class (table) that the entry is to be checked on</param>
        /// <param name="tBlnxxx">The BLNXXX table so new lookups do not have to occur</param>
        /// <returns></returns>
        public double getPeriodicValue(PimsTableRow pRow, PimsTableColumn pCol, PimsTable tBlnxxx)
        {
            // Any value other than ±999 is returned as is, including an empty cell.
            if (pRow[pCol] != 999 && pRow[pCol] != -999)
                return pRow[pCol];

            // Search for periodic value
            double rVal = 1e30;                                   // Value to eventually be returned
            if (tBlnxxx != null)                                  // Found submodel specific SPG table
            {
                // BLNXXX is searched at the row named after the column's material and the column
                // named after this row's quality (Field[1]).
                PimsTableRow bRow = tBlnxxx.Rows[pCol.Field[0]];        // Material name exists on row
                if (bRow != null)
                {
                    PimsTableColumn bCol = null;
                    if (pRow.Field[1] != null)
                        bCol = tBlnxxx.Columns[pRow.Field[1]];
                    if (bCol != null)
                    {
                        rVal = bCol[bRow];
                    }
                }
            }
            // The mask's sign carries over, so -999 with a BLNXXX value of 0.82 gives -0.82. When
            // no value is found, the raw ±999 is returned.
            if (rVal != 1e30)
                return rVal * pRow[pCol] / 999;        //  999 should be sitting in the vector here
            return pRow[pCol];
        }

        /// <summary>
        /// This method gets the BLNXXX value for the specific material - only for Gravities
        /// </summary>
        /// <param name="strPool"></param>
        /// <param name="strPeriod"></param>
        /// <param name="tBlnxxx"></param>
        /// <returns></returns>
        public double getSPGValue(string strPool, string strPeriod, PimsTable tBlnxxx)
        {
            // Returns 1e30 when there is no BLNXXX table, no matching row or no SPG column.
            double rVal = 1e30;
            if (tBlnxxx != null)
            {
                // The period-qualified row (pool joined with the period name) is tried before the
                // plain pool row, so a per-period SPG takes precedence over the general one.
                PimsTableRow bRow = tBlnxxx.Rows[m_ParentModel.nameConcat(strPool, strPeriod)];
                if (bRow == null)
                    bRow = tBlnxxx.Rows[strPool];                // Try default pool name again otherwise
                if (bRow != null)
                {
                    PimsTableColumn bCol = tBlnxxx.Columns["SPG"];
                    if (bCol != null)
                    {
                        rVal = bRow[bCol];
                    }
                }
            }
            return rVal;
        }

        /// <summary>
        /// This method handles getting the recursed value from the ZASS table in the BLNXXX submodel for the corresponding
        /// cut (it converts to the corresponding cut as well from the original).
        /// </summary>
        /// <param name="strCut">SHort cut version from the POOL column</param>
        /// <param name="strPool">Pool n use</param>
        /// <param name="strLCU">Submodel containing this pooled crude</param>
        /// <param name="dVal">Recursed Val (1st or 999 - 2nd) of the value searched</param>
        /// <param name="tCrdcuts">CRDCUTS table is a Balxxx submodel - the ZASS is too</param>
        public bool getZASS(string strCut, string strPool, string strLCU, ref double dVal, PimsTable tCrdcuts)
        {
            // dVal starts empty, so the method returns true exactly when a value was found.
            dVal = 1e30;
            PimsTable tZassunitloc = null;
            // The first character of strLCU is dropped to get the crude unit's name;
            // AddMatrixStructure passes this table's name here.
            PimsCrudeUnit pCrdU = m_ParentModel.Tags.CrudeUnits(strLCU.Substring(1));
            if (pCrdU != null)
            {
                tZassunitloc = m_ParentModel.GetTable(pCrdU.ZAssay.TableName);
            }
            if (tZassunitloc != null)
            {
                // In the unit's ZAssay table, the pool is a column and the cut's row is "ISPG"
                // joined with the cut.
                PimsTableColumn gCol = tZassunitloc.Columns[strPool];
                if (gCol != null)
                {
                    PimsTableRow gRow = tZassunitloc.Rows[m_ParentModel.nameConcat("ISPG", strCut)];
                    if (gRow != null)
                    {
                        dVal = gRow[gCol];
                    }
                    else         // Couldn't find it - look up the segregated cut
                    {
                        // When the cut's row is missing, CRDCUTS is scanned in this unit's column
                        // for a cut whose name equals strCut except for the last character, and
                        // whose segregateCut result for the cell's integer value equals strCut.
                        // That cut's ISPG row is then read instead.
                        bool fFlag = false;
                        string bCut = m_ParentModel.nameConcat(strCut.Substring(0, strCut.Length - 1), "1");
                        PimsTableColumn crdCol = tCrdcuts.Columns[strLCU.Substring(1)];
                        foreach (PimsTableRow cRow in tCrdcuts.Rows)
                        {
                            if (cRow[crdCol] != 1e30)
                            {
                                string gName = m_ParentModel.segregateCut(cRow.Name, (int)cRow[crdCol]);
                                if (cRow.Name.Substring(0, cRow.Name.Length - 1) == strCut.Substring(0, strCut.Length - 1) && strCut == gName)
                                {
                                    fFlag = true;
                                    bCut = cRow.Name;
                                    break;
                                }
                            }
                        }
                        if (fFlag)
                        {
                            gRow = tZassunitloc.Rows[m_ParentModel.nameConcat("ISPG", bCut)];
                            if (gRow != null)
                            {
                                dVal = gRow[gCol];
                            }
                        }
                    }
                }
            }
            if (dVal != 1e30)
                return true;
            return false;
        }

        /// <summary>
        /// This method calculates the column coefficients for the equation that is being built in an MPS file
        /// for a mass or quality balance. 
        /// </summary>
        /// <param name="pEqn"></param>
        /// <param name="pRow"></param>
        /// <param name="pPer"></param>
        /// <param name="nCount"></param>
        /// <param name="iConvert"></param>
        /// <param name="tBlnxxx"></param>
        /// <param name="tCrdcuts"></param>
        /// <param name="tTransfer"></param>
        /// <param name="bAutoQual"></param>
        /// <returns></returns>
        public bool AddMatrixStructure(XLPEquation pEqn, PimsTableRow pRow, PimsPeriod pPer, int nCount, int iConvert, PimsTable tBlnxxx, PimsTable tCrdcuts, PimsTable tTransfer, bool bAutoQual)
        {
            XLPVariable pVar1 = null;       // Use for variable to put in equation col var
            XLPVariable pVar2 = null;       // Use for the single variable in the case that certain qualities need to be multiplied
            XLPVariable pVar3 = null;       // Spare variable
            XLPVariable pVar4 = null;       // Spare variable
            PimsRecursion pRec = null;      // Pointer to recursion structure
            XLPEquation pEquate = null;          // Equation for Quality recursion protection

            // The quality and property names are taken before the RBAL swap below, so they stay
            // those of the original row.
            string qName = pRow.Field[1];           // Get quality special case
            string rName = pRow.Field[2];           // Get property special case
            PimsTableRow origRow = pRow;        // Preserve original
            // In the auto-quality case, coefficients come from the pool's RBAL row, while origRow
            // still supplies the masks and quality tests.
            if (bAutoQual)                      // use RBALXXX entries if we're dealing with shifted gravities
            {
                PimsTableRow chkRow = Rows[m_ParentModel.nameConcat("RBAL", pRow.Field[2])];
                if (chkRow != null)
                    pRow = chkRow;
            }

            foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)  // Go through columns of this row
            {
                PimsTableColumn pCol2 = null;
                // In periodic models, a plain column is skipped when the period-specific column
                // for the same material and period has a non-empty entry in the row being read.
                pCol2 = Columns[m_ParentModel.nameConcat(pCol.Field[0], pPer.PeriodName)];
                if (m_ParentModel.IsPeriodic && pCol.Period.Value == null && pCol2 != null && pRow[pCol2] != 1e30)
                    continue;     // Only process the periodic entries
                pVar1 = null;
                if (pCol.Period.Value != null)  // this column has a period specified
                {
                    if (pCol.Period.Value != pPer.PeriodName)   // Get variable for Period and Table Column
                        continue;
                    pVar1 = pCol.XLPVarCollection[0];
                }
                else                            // Get variable for this column in the vector list
                    pVar1 = pCol.XLPVarCollection[nCount];
                // Columns with no variable for this period add nothing.
                if (pVar1 != null)
                {
                    double zzz = 0;     // Use to lookup values of Assay and others...
                    String cName = pCol.Field[0];
                    bool recurExists = false;   // mark flag if the transfer cut column has specified to have recursion on for this balance
                    PimsRecursion recursed = null;      // Pointer to actual Column/Cut entry recursed value
                    PimsRecursion recursedSpg = null;   // Same thing but for SPG - used for multiplying/dividing by spg to convert auto convert
                    // recurExists is true when the transfer setup asked for recursion of this
                    // quality on this column's material; it only suppresses the W050 warning.
                    recurExists = m_ParentModel.transferAddRecurse.Contains(m_ParentModel.nameConcat("Q", qName, cName));
                    // Recursions are looked up only for rows with a quality or with names starting
                    // with G, L or E. Otherwise recursed and recursedSpg stay null, and the later
                    // branches use plain or SPG-converted values.
                    if (origRow.Quality.Count > 0 || pRow.Name.StartsWith("G", false, m_ParentModel.englishCulture) ||
                        pRow.Name.StartsWith("L", false, m_ParentModel.englishCulture) || pRow.Name.StartsWith("E", false, m_ParentModel.englishCulture))      // get quality in the row
                    {
                        recursed = m_ParentModel.GetRecursion(qName, cName, false);         // Grab recursion from pool - Lookup in the qname [1] field and fname [0] column
                        recursedSpg = m_ParentModel.GetRecursion("SPG", cName, false);     // Get recursion for spg to check if zero entry is also zero
                    }
                    // For a transferred quality on an unmasked entry, the first TRANSFER row for
                    // this column's material and this model decides: MAX 0 turns recursion off,
                    // and any other MAX keeps it.
                    if (tTransfer != null && recursed != null && m_ParentModel.Tags.TransferredQualityList.Contains(m_ParentModel.nameConcat(origRow.Field[1], pCol.Field[0])) && (Math.Abs(pRow[pCol]) != 999))
                    {
                        // The main model's period context is set to the current period for the
                        // scan and reset to null afterwards.
                        m_ParentModel.MainModel.PeriodContext = pPer;
                        foreach (PimsTableRow cRow in tTransfer.Rows)         // Check if recursed is not off - then don't remove - just add on as initial heel
                        {                         // Search for the pool and component in the transfer table first note the row flag is not required
                            if (cRow.Field[0] == pCol.Field[0] && cRow.Field[2] == m_ParentModel.Name)  // should be same column name etc.
                            {
                                if (cRow.MAX != 0)
                                {
                                    break;
                                }
                                recursed = null;    // turn off recursion
                                break;
                            }
                        }
                        m_ParentModel.MainModel.PeriodContext = null;
                    }
                    // When the column material has an SPG recursion there are four cases: quality
                    // recursion present, basis change without quality recursion, masked entry, or
                    // plain entry.
                    if (recursedSpg != null)
                    {
                        if (recursed != null)                                   // Found QTL specification
                        {
                            pVar2 = recursed.GetXlpVar(m_ParentModel, nCount);
                            // zMul is +1 only when the original entry is exactly 999, which also
                            // registers the column and quality variables as a complementarity set.
                            // -999 and any unmasked value give -1, so only this sign of the entry
                            // is used.
                            double zMul = 1;
                            if (origRow[pCol] != 999)
                                zMul = -1;    // Found a multiplier needed in the case of limits
                            else
                                Model.AddComplementaritySet(pVar1, pVar2);
                            // iConvert 1 multiplies the column, quality and SPG variables.
                            // iConvert 2 uses the inverse SPG recursion instead, and in the RBAL
                            // auto-quality case drops the quality variable, giving column times
                            // inverse SPG.
                            if (iConvert > 0)
                            {
                                if (iConvert == 1)
                                {
                                    pVar3 = recursedSpg.GetXlpVar(m_ParentModel, nCount);
                                    m_ParentModel.AddTrilinearTerm(pEqn, pVar1, pVar2, pVar3, zMul);        // Quality must be same as spg
                                }
                                else if (iConvert == 2)
                                {
                                    pRec = recursedSpg.GetRecInverse(m_ParentModel);
                                    pVar3 = pRec.GetXlpVar(m_ParentModel, nCount);
                                    if (bAutoQual)              // Rbalxx entry case
                                        m_ParentModel.AddBilinearTerm(pEqn, pVar1, pVar3, zMul);
                                    else
                                        m_ParentModel.AddTrilinearTerm(pEqn, pVar1, pVar2, pVar3, zMul);
                                }
                            }
                            else
                            {
                                m_ParentModel.AddBilinearTerm(pEqn, pVar1, pVar2, zMul);
                            }
                            // W050 is raised for unmasked entries without transfer recursion. In
                            // periodic models it is raised only for period-specific columns or in
                            // the first period, so a plain column warns once rather than once per
                            // period.
                            if (Math.Abs(origRow[pCol]) != 999 && !recurExists && (!m_ParentModel.IsPeriodic || pCol.Period.Count > 0 || (m_ParentModel.IsPeriodic && nCount == 0)))      // no found period recursion, and no found main recursion
                            {
                                PimsMessage rRow = new PimsMessage("IDS_W050", new string[] { TableName }, origRow.Name, pCol.Name, new string[] { TableName, origRow.Name, pCol.Name });
                                PimsSession.Singleton.PimsMessages.Add(rRow);
                            }
                        }
                        else if (iConvert > 0)
                        {
                            // Without quality recursion, the column is multiplied by the SPG
                            // variable, or by its inverse for iConvert 2. A BLNXXX SPG sets that
                            // variable's bounds and value, so SPG 0.8 with iConvert 2 holds the
                            // inverse at 1.25.
                            zzz = getSPGValue(cName, pPer.PeriodName, tBlnxxx);
                            if (iConvert == 1)      // This is the automatic from weight to volume direction
                            {
                                pVar3 = recursedSpg.GetXlpVar(m_ParentModel, nCount);
                            }
                            else
                            {
                                pRec = recursedSpg.GetRecInverse(m_ParentModel);
                                pVar3 = pRec.GetXlpVar(m_ParentModel, nCount);
                                if (zzz != 1e30)
                                    zzz = 1 / zzz;
                            }
                            if (zzz != 1e30)
                            {
                                pVar3.LowerBnd = zzz;       // Fix the variable lower bnd/upper bnd/value to the mask value we are entering
                                pVar3.UpperBnd = zzz;       // To avoid messy linearization (don't have to equate 1 a and 3.14*a)
                                pVar3.Value = zzz;
                            }
                            m_ParentModel.AddBilinearTerm(pEqn, pVar1, pVar3, pRow[pCol]);
                        }
                        else if (Math.Abs(origRow[pCol]) == 999)     // Pick up a masked value
                        {
                            // Masked entries are resolved through BLNXXX. An unresolved mask goes
                            // in as the raw ±999, since getPeriodicValue then returns the entry
                            // itself; only an empty entry adds nothing.
                            double zVp = 1e30;
                            if (pRow[pCol] != 1e30)
                                zVp = getPeriodicValue(pRow, pCol, tBlnxxx);        // Grab value from BALTable if specified
                            if (zVp != 1e30)
                                m_ParentModel.NewXLPLinearNonZero(pEqn, pVar1, zVp);
                        }
                        else
                        {
                            m_ParentModel.NewXLPLinearNonZero(pEqn, pVar1, pRow[pCol]);
                        }
                    }
                    else if (iConvert > 0 && origRow.Field.Count > 2)   // Weight = Volume * Specific gravity conversion for material only
                    {
                        // Without an SPG recursion, getZASS is tried first, with rName as the cut
                        // and the column material as the pool. A value of zero or less adds
                        // nothing for this column.
                        if (getZASS(rName, cName, TableName, ref zzz, tCrdcuts))     // Get Pooled crude Assay priority - second chance at that
                        {
                            if (zzz > 0)
                            {
                                // iConvert 1 uses the QSPG variable of the column and cut;
                                // iConvert 2 uses the "Q" + Keys[173] variable and the reciprocal
                                // value. Either variable's bounds and value are then set to that
                                // number.
                                if (iConvert == 1)
                                {
                                    pVar3 = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QSPG", cName, rName, m_ParentModel.Name));
                                }
                                else
                                {
                                    pVar3 = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("Q", Model.Keys[173], cName, rName, m_ParentModel.Name));
                                    zzz = 1 / zzz;
                                }
                                pVar3.LowerBnd = zzz;       // fix the ZASS variable lower bnd/upper bnd/value to the mask value we are entering
                                pVar3.UpperBnd = zzz;       // to avoid messy linearization (don't have to equate 1 times a and 3.14*a)
                                pVar3.Value = zzz;
                                if (recursed != null)
                                {
                                    pVar2 = recursed.GetXlpVar(m_ParentModel, nCount);
                                    double zMul = 1;
                                    if (origRow[pCol] != 999)
                                        zMul = -1;
                                    else
                                        Model.AddComplementaritySet(pVar1, pVar2);
                                    m_ParentModel.AddTrilinearTerm(pEqn, pVar1, pVar2, pVar3, zMul);  // We are doing a product term on the var ZASS SPG and variable recursed
                                    if (Math.Abs(origRow[pCol]) != 999 && !recurExists && (!m_ParentModel.IsPeriodic || pCol.Period.Count > 0 || (m_ParentModel.IsPeriodic && nCount == 0)))      // No found main recursion
                                    {
                                        PimsMessage rRow = new PimsMessage("IDS_W050", new string[] { TableName }, origRow.Name, pCol.Name, new string[] { TableName, origRow.Name, pCol.Name });
                                        PimsSession.Singleton.PimsMessages.Add(rRow);
                                    }
                                }
                                else
                                    m_ParentModel.AddBilinearTerm(pEqn, pVar1, pVar3, pRow[pCol]);    // If not recursed - we just multiply the column by the ZASS term
                            }
                        }
                        else                // No Pooled Crude SPG found
                        {
                            // Otherwise the pool's BLNXXX SPG for this period is used.
                            zzz = getSPGValue(cName, pPer.PeriodName, tBlnxxx);      // Get SPG for this pool and this period
                            if (iConvert == 1)
                            {
                                pVar3 = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QSPG", cName, pPer.PeriodName, m_ParentModel.Name));
                            }
                            else
                            {
                                // For iConvert 2, both the QSPG variable and the Keys[173]
                                // variable are obtained, and an equation named from Keys[174] with
                                // RHS 1 ties their product to 1. That equation is created once per
                                // pool, period and model, and made free when both variables
                                // already have equal lower and upper bounds.
                                pVar4 = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("QSPG", cName, pPer.PeriodName, m_ParentModel.Name));
                                pVar3 = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("Q", Model.Keys[173], cName, pPer.PeriodName, m_ParentModel.Name));
                                // If no SPG was found, zzz stays 1e30 so the tests below treat it
                                // as empty.
                                if (zzz != 1e30)
                                    zzz = 1 / zzz;              // Invert the SPG
                                pEquate = Model.pXLP.FindEquationObject(Model.nameConcat(Model.Keys[174], cName, pPer.PeriodName, m_ParentModel.Name));
                                if (pEquate == null)        // Builds the enforcement of w = g*v ---> 1 = v*g^-1
                                {
                                    pEquate = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(Model.Keys[174], cName, pPer.PeriodName, m_ParentModel.Name));
                                    pEquate.RHS = 1;
                                    Model.AddBilinearTerm(pEquate, pVar4, pVar3, 1);  // Add the constraint between volume and gravity variables
                                }
                                if (pEquate != null && pVar4 != null && pVar3 != null && pVar4.UpperBnd == pVar4.LowerBnd && pVar3.UpperBnd == pVar3.LowerBnd)
                                {
                                    pEquate.Type = (int)XLPMatrixConst.ctFR;
                                }
                            }
                            // A found value sets pVar3's bounds and value; for iConvert 2 that is
                            // the reciprocal, so SPG 0.8 gives 1.25.
                            if (zzz != 1e30)
                            {
                                pVar3.LowerBnd = zzz;       // fix the variable lower bnd/upper bnd/value to the mask value we are entering
                                pVar3.UpperBnd = zzz;       // to avoid messy linearization (don't have to equate 1 times a and 3.14*a)
                                pVar3.Value = zzz;
                            }
                            // With quality recursion, a trilinear term is used when an SPG value
                            // was found, and a bilinear column-times-quality term otherwise.
                            // Without recursion, the column is multiplied by pVar3, or takes the
                            // raw entry when no SPG was found at all.
                            if (recursed != null)
                            {
                                pVar2 = recursed.GetXlpVar(m_ParentModel, nCount);
                                double zMul = 1;
                                if (origRow[pCol] != 999)
                                    zMul = -1;
                                else
                                    Model.AddComplementaritySet(pVar1, pVar2);
                                if (zzz != 1e30)
                                {
                                    m_ParentModel.AddTrilinearTerm(pEqn, pVar1, pVar2, pVar3, zMul);
                                }
                                else
                                {
                                    m_ParentModel.AddBilinearTerm(pEqn, pVar1, pVar2, zMul);
                                }
                                if (Math.Abs(origRow[pCol]) != 999 && !recurExists && (!m_ParentModel.IsPeriodic || pCol.Period.Count > 0 || (m_ParentModel.IsPeriodic && nCount == 0)))      // no found period recursion, and no found main recursion
                                {
                                    PimsMessage rRow = new PimsMessage("IDS_W050", new string[] { TableName }, origRow.Name, pCol.Name, new string[] { TableName, origRow.Name, pCol.Name });
                                    PimsSession.Singleton.PimsMessages.Add(rRow);
                                }
                            }
                            else if (zzz != 1e30)
                            {
                                m_ParentModel.AddBilinearTerm(pEqn, pVar1, pVar3, pRow[pCol]);
                            }
                            else
                            {
                                m_ParentModel.NewXLPLinearNonZero(pEqn, pVar1, pRow[pCol]);
                            }
                        }
                    }
                    else      // If this point is reached, then just set value from matrix value - simplest of all
                    {
                        // Simplest case: masks are resolved through BLNXXX. With quality recursion
                        // only the zMul sign is used, as above, and W050 follows the same rule.
                        double zVp = 1e30;
                        if (pRow[pCol] != 1e30)
                            zVp = getPeriodicValue(pRow, pCol, tBlnxxx);        // Grab value from BALTable if specified
                        if (recursed != null)
                        {
                            pVar2 = recursed.GetXlpVar(m_ParentModel, nCount);
                            double zMul = 1;
                            if (origRow[pCol] != 999)
                                zMul = -1;
                            else
                                Model.AddComplementaritySet(pVar1, pVar2);
                            m_ParentModel.AddBilinearTerm(pEqn, pVar1, pVar2, zMul);
                            if (Math.Abs(origRow[pCol]) != 999 && !recurExists && (!m_ParentModel.IsPeriodic || pCol.Period.Count > 0 || (m_ParentModel.IsPeriodic && nCount == 0)))      // no found period recursion, and no found main recursion
                            {
                                PimsMessage rRow = new PimsMessage("IDS_W050", new string[] { TableName }, origRow.Name, pCol.Name, new string[] { TableName, origRow.Name, pCol.Name });
                                PimsSession.Singleton.PimsMessages.Add(rRow);
                            }
                        }
                        else if (zVp != 1e30)
                            m_ParentModel.NewXLPLinearNonZero(pEqn, pVar1, zVp);
                    }
                }
            }
            // Always returns true; problems appear only as warnings.
            return true;
        }

        /// <summary>
        /// Sets the purchase coefficient for a purchased material in a weight or volume based balance,
        /// converting between volume and weight basis where needed.
        /// </summary>
        /// <param name="pStr">Material beng purchased</param>
        /// <param name="pRow">Row this is for</param>
        /// <param name="pVar">Variable to build the non-zero on</param>
        /// <param name="pEqn">Equation to use for storage</param>
        /// <param name="pRecRprp">Recursion of the row property for the material</param>
        /// <param name="nCount">Period index</param>
        public void AddPurchasedMaterial(PimsMaterial pStr, PimsTableRow pRow, XLPVariable pVar, XLPEquation pEqn, PimsRecursion pRecRprp, int nCount)
        {
            PimsTable tPGuess = m_ParentModel.GetTable("PGUESS");
            PimsTable tQpool = m_ParentModel.GetTable("QPOOL");
            // mulVal converts the purchase to the balance's basis. isGrav means IVol ≤ 0 with IBuy
            // > 0, and isGav means IVol > 0 with IBuy ≤ 0 and IBuy not -99; when neither holds,
            // mulVal stays 1.
            double mulVal = 1;
            bool isGrav = false;
            if (pStr.IVol <= 0 && pStr.IBuy > 0)       // Purchase in wt%
            {
                isGrav = true;
            }
            bool isGav = false;
            if (pStr.IVol > 0 && pStr.IBuy <= 0 && pStr.IBuy != -99)       // Purchase in vol
            {
                isGav = true;
            }
            // Without an alternate tag, or when both the material and its alternate are crude,
            // isGrav uses +VTW and isGav uses -1/VTW, so VTW 0.8 gives -1.25. Otherwise the
            // alternate's VTW is used, with a negative sign in both cases.
            if (m_ParentModel.Tags.AltMatTags(pStr.Name) == null || (pStr.IsCrude && m_ParentModel.Tags.AltMatTags(pStr.Name).Material.IsCrude))
            {
                if (isGrav)
                    mulVal = pStr.VTW;             // Go from volume basis to weight basis
                else if (isGav)
                    mulVal = -1 / pStr.VTW;         // Opposite - we normally are in weight and we need to go to volume
            }
            else
            {
                PimsMaterial aMat = m_ParentModel.Tags.AltMatTags(pStr.Name).Material;
                if (isGrav)
                    mulVal = -aMat.VTW;
                else if (isGav)
                    mulVal = -1 / aMat.VTW;
            }
            PimsTableRow pRowBlnxxx = null;
            PimsTableColumn pColBlnxxx = null;
            // The coefficient is the negated property value times mulVal, taken from the first
            // source with a plain value: PGUESS at row Field[2] and column Field[1], then QPOOL at
            // the same place, then the recursion's initial value for period nCount, and finally 1.
            // PGUESS 0.9 with mulVal -1.25 gives 1.125.
            if (tPGuess != null && pRow.Field[2] != null)
            {
                pRowBlnxxx = tPGuess.Rows[pRow.Field[2]];
                pColBlnxxx = tPGuess.Columns[pRow.Field[1]];
            }
            if (pRowBlnxxx != null && pColBlnxxx != null && pRowBlnxxx[pColBlnxxx] != 1e30 && Math.Abs(pRowBlnxxx[pColBlnxxx]) != 999)
            {
                m_ParentModel.pXLP.SetLinearNonZeroEntry(pEqn, pVar, -pRowBlnxxx[pColBlnxxx] * mulVal);
                return;       // Don't lookup 2nd table row if this one succeeds (1st table versus 2nd table)
            }
            // Without a QPOOL table, the row and column from PGUESS are kept, so the test below
            // fails again just as it did above.
            if (tQpool != null && pRow.Field[2] != null)
            {
                pRowBlnxxx = tQpool.Rows[pRow.Field[2]];
                pColBlnxxx = tQpool.Columns[pRow.Field[1]];
            }
            if (pRowBlnxxx != null && pColBlnxxx != null && pRowBlnxxx[pColBlnxxx] != 1e30 && Math.Abs(pRowBlnxxx[pColBlnxxx]) != 999)
            {
                m_ParentModel.pXLP.SetLinearNonZeroEntry(pEqn, pVar, -pRowBlnxxx[pColBlnxxx] * mulVal);
                return;
            }
            // The count check means a period index beyond the stored initials falls through to the
            // default of 1.
            if (pRecRprp != null && pRecRprp.Initials.Count > nCount && (double)pRecRprp.Initials[nCount] != PimsTable.EMPTYVAL)
            {
                m_ParentModel.pXLP.SetLinearNonZeroEntry(pEqn, pVar, -(double)pRecRprp.Initials[nCount] * mulVal);
                return;
            }
            m_ParentModel.pXLP.SetLinearNonZeroEntry(pEqn, pVar, -1 * mulVal);        // Found nothing just enter in 1 then
        }

        /// <summary>
        /// Ensure all the PCALC are updated in the table even if they are only use in constraints,
        /// since they must be defined since we can't pull them from our table.
        /// </summary>
        public void UpdateAllPRowValues()
        {
            // Applies the same mask resolution as Generate's P branch to every P row at once.
            // Resolved entries are written back, so a later Generate finds no mask left in them.
            foreach (PimsTableRow pRow in Rows)
            {
                if (pRow.SystemKey.Value == "P")                 // PCALC - PVALUE row
                {
                    foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)       // Go through columns in row
                    {
                        if (Math.Abs(pRow[pCol]) == PimsTable.X999 && pRow.Field[1] != null && pCol.Field[0] != null)      // variable we must find in balance pool
                        {
                            double zVp = UpdatePRowValue(pRow.Field[1], pCol.Field[0]);
                            if (zVp != 1e30)
                            {
                                // The mask divided by its own absolute value keeps only its sign,
                                // so +X999 with a lookup of 0.85 becomes 0.85.
                                pRow[pCol] = zVp * pRow[pCol] / Math.Abs(pRow[pCol]);   // Save off du jour value (1/1) * X999
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds a value for quality strQual of material strMat. It checks BLNXXX, PGUESS and QPOOL
        /// first (rows are materials, columns are qualities, and empty or ±999 cells are skipped),
        /// then PCALC relations, and finally a PGUESS column average. It returns 1e30 when nothing
        /// resolves, with the exceptions noted at the end.
        /// </summary>
        public double UpdatePRowValue(string strQual, string strMat)
        {
            double rVal = 1e30;
            PimsTable tBlend = m_ParentModel.GetTable("BLNXXX");
            PimsTable tPGuess = m_ParentModel.GetTable("PGUESS");
            PimsTable tQpool = m_ParentModel.GetTable("QPOOL");
            PimsTable tPcalc = m_ParentModel.GetTable("PCALC");
            PimsTable tPcalbXX = m_ParentModel.GetTable("PCALCB");
            PimsTableRow pRow = null;
            PimsTableColumn pCol = null;


            if (tBlend != null)
            {
                pRow = tBlend.Rows[strMat];
                pCol = tBlend.Columns[strQual];
                if (pRow != null && pCol != null && pRow[pCol] != 1e30 && Math.Abs(pRow[pCol]) != 999)
                {
                    return pRow[pCol];          // Solid no frills blind retrieval from the first position available
                }
            }
            if (tPGuess != null)
            {
                pRow = tPGuess.Rows[strMat];
                pCol = tPGuess.Columns[strQual];
                if (pRow != null && pCol != null && pRow[pCol] != 1e30 && Math.Abs(pRow[pCol]) != 999)
                {
                    return pRow[pCol];          // Solid no frills blind retrieval from the PGUESS
                }
            }
            if (tQpool != null)                     // Last of the table checks - ignore frills again, get value in pool
            {
                pRow = tQpool.Rows[strMat];
                pCol = tQpool.Columns[strQual];
                if (pRow != null && pCol != null && pRow[pCol] != 1e30 && Math.Abs(pRow[pCol]) != 999)
                {
                    return pRow[pCol];
                }
            }
            // PCALC rows link strMat (Field[0]) to another material (Field[1]), with a coefficient
            // in the quality's column; the first linked material that resolves gives the result.
            if (tPcalc != null)                     // Now looking for rows the given material is located within
            {
                pCol = tPcalc.Columns[strQual];      // First search for the proper quality
                if (pCol != null)
                {
                    foreach (PimsTableRow iRow in pCol.SparseRowEntries)
                    {
                        // The partner is skipped when it is already on the open lookup chain, so a
                        // cycle stops. If A links to B and B links to A, resolving A puts A on the
                        // chain, and the call for B then skips its row back to A.
                        if (iRow.Field[0] == strMat && !m_PcalcInProgress.Contains(iRow.Field[1]))  // Get other component in the table that we just found
                        {
                            // Recurses through PCALC pairs. Materials already on the current
                            // lookup chain are not followed again.
                            m_PcalcInProgress.Add(strMat);
                            try
                            {
                                rVal = UpdatePRowValue(strQual, iRow.Field[1]);  // Recursively look for it to get the value!
                            }
                            finally
                            {
                                m_PcalcInProgress.Remove(strMat);
                            }
                            // A partner value of 0.8 with a PCALC coefficient of 1.1 and a PCALCB
                            // constant of 0.05 gives 0.8 * 1.1 + 0.05 = 0.93; an empty PCALCB cell
                            // counts as 0.
                            if (rVal != 1e30 && rVal != 999)
                            {
                                double consVal = 0;
                                if (tPcalbXX != null)
                                {
                                    consVal = tPcalbXX[iRow.Name, pCol.Name];
                                    if (consVal == 1e30)
                                        consVal = 0;
                                }
                                return rVal * iRow[pCol] + consVal;      // Has to scale by multiplier in the PCALC table and add in constant
                            }
                        }
                    }
                }
            }

            // Last resort: the average of the PGUESS column's entries other than ±999, so 0.8 and
            // 0.9 give 0.85. If those entries sum to 0, the method returns 0.
            if (tPGuess != null)                    // Final resort - it is an average of what is in
            {
                pCol = tPGuess.Columns[strQual];      // Get average of everything in the column!
                if (pCol != null)
                {
                    int wCount = 0;
                    rVal = 0;
                    foreach (PimsTableRow pRow1 in pCol.SparseRowEntries)
                    {
                        if (Math.Abs(pRow1[pCol]) != 999)
                        {
                            rVal = rVal + pRow1[pCol];   // Get summation
                            ++wCount;
                        }
                    }
                    if (rVal != 0 && rVal != 1e30)
                    {
                        return rVal / wCount;    // Average of the column
                    }
                }
            }
            // Without a PGUESS column, rVal is returned as the last PCALC attempt left it, or 1e30
            // if no attempt ran.
            return rVal;
        }
    }
    /***************** End of PimsTableSubmodel class here *********************************************/
}
