/*
 * Specializes the standard model table for the ASSAYS, ATMDISTL, BLENDS and BLNCAP tables. Each
 * class turns row and column names into typed tag fields, registers tags with the model, checks
 * entries and, for BLNCAP, writes linear-program coefficients. LoadSystemKeys fills systemRowKeys
 * or systemColumnKeys from the model's Keys list, and the tag parsers read those maps, so keys
 * must be loaded before parsing. MainModel.Settings.ExtendedTags picks the parsing path: extended
 * tags arrive already split in Field, while classic tags are cut out of the name by key prefix and
 * fixed character positions. Validation reports problems by adding PimsMessage objects to
 * PimsSession.Singleton.PimsMessages and returning false. BLNCAP.Generate reads the blend types
 * that BLENDS.AddGlobalTags assigns to materials.
 */
using System;
using System.ComponentModel;
using Belnelia.SupplyChain.PIMS;
using System.Collections;
using System.Windows.Forms;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Table whose rows carry a system key followed by quality, material, capacity, user or utility
    /// parts, and whose columns each name a material.
    /// </summary>
    public class PimsTableASSAYS : PimsTableStandard
    {

        public PimsTableASSAYS(PimsModel Model, string tableName, Array Data)
            : base(Model, tableName, Data)
        {

        }

        /// <summary>
        /// Parameterless constructor used by ReplicateTable to create an empty instance of this
        /// class as the clone.
        /// </summary>
        protected PimsTableASSAYS()
            : base()
        {

        }

        /// <summary>
        /// The clone instance is placed in m_Clone only when none exists yet, so a second call
        /// reuses the first instance; the other tables here replace m_Clone on every call. The base
        /// call then builds the replica.
        /// </summary>
        public override PimsTable ReplicateTable(string replicaName)
        {
            if (m_Clone == null)
            {
                m_Clone = new PimsTableASSAYS();
            }
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Registers every Quality tag of every row with the model's tag registry, with this table
        /// as source. Rows of type code 27 are skipped even though parsing also gives them a
        /// quality.
        /// </summary>
        protected override void AddGlobalTags()
        {
            foreach (PimsTableRow row in Rows)
            {
                if (row.RowTypeCode != 27)
                {
                    foreach (string tag in row.Quality)
                    {
                        this.m_ParentModel.Tags.AddQuality(tag, this);
                    }
                }
            }
        }

        /// <summary>
        /// Splits a row tag into the row's typed lists and sets RowTypeCode. The type code is the
        /// index into m_ParentModel.Keys that LoadSystemKeys stored for the matched key.
        /// </summary>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            // In extended mode the tag's parts are expected already in Field, with Field[0]
            // holding the key text.
            if (MainModel.Settings.ExtendedTags)
            {
                pRow.SystemKey.Value = pRow.Field[0];
                // A key that is not in systemRowKeys gives null, and the row's type code and tag
                // lists are then left as they are.
                object sRK = this.systemRowKeys[pRow.SystemKey.Value];
                if (sRK != null)
                {
                    pRow.RowTypeCode = (int)sRK;
                    // Each case maps fixed Field positions to lists and requires that many parts.
                    // For example, a type 27 row with fields K, Q, S, U1, U2 gets quality Q, adds
                    // S to its system key and gets users U1 and U2.
                    switch ((int)sRK)
                    {
                        case 8:
                        case 42:
                        case 45:
                            pRow.Material.Add(pRow.Field[1]);
                            break;
                        case 16:
                        case 121:
                            {
                                pRow.Quality.Add(pRow.Field[1]);
                                pRow.Material.Add(pRow.Field[2]);
                                break;
                            }
                        // The first part after the key is the capacity, and every later part is a
                        // user field.
                        case 5:
                            {
                                pRow.Capacity.Add(pRow.Field[1]);
                                for (int i = 2; i < pRow.Field.Count; i++)
                                {
                                    pRow.User.Add(pRow.Field[i]);
                                }
                                break;
                            }
                        case 10:
                        case 14:
                        case 19:
                        case 48:
                        case 49:
                        case 62:
                            {
                                for (int i = 1; i < pRow.Field.Count; i++)
                                {
                                    pRow.User.Add(pRow.Field[i]);
                                }
                                break;
                            }
                        case 27:
                            {
                                pRow.Quality.Add(pRow.Field[1]);
                                pRow.SystemKey.Add(pRow.Field[2]);
                                for (int i = 3; i < pRow.Field.Count; i++)
                                {
                                    pRow.User.Add(pRow.Field[i]);
                                }
                                break;
                            }
                        case 39:
                        case 41:
                            {
                                pRow.Utility.Add(pRow.Field[1]);
                                break;
                            }
                    }
                }
            }
            else
            {
                // Classic tags: the row name starts with a key, and the rest of the name (val) is
                // cut into parts by fixed positions.
                string rowName = pRow.Name;
                // Names shorter than seven characters raise warning IDS_W768, but parsing goes on
                // with the short name.
                if (rowName.Length < 7)
                {
                    PimsMessage pimsMessage = new PimsMessage("IDS_W768", new string[] { "ASSAYS" }, rowName, "", new string[] { pRow.Name, TableName });
                    PimsSession.Singleton.PimsMessages.Add(pimsMessage);
                }
                // The first key found as a prefix of the name is used; the break at the end of the
                // match stops the search.
                foreach (string key in this.systemRowKeys.Keys)
                {
                    if (rowName.StartsWith(key, false, m_ParentModel.englishCulture))
                    {
                        string newKey = key;
                        // When the key at index 10 matches and the name also starts with the key
                        // at index 49, index 49 is used. A name matching both therefore resolves
                        // to 49 whichever of the two is met first.
                        if (key == m_ParentModel.Keys[10] && rowName.StartsWith(m_ParentModel.Keys[49], false, m_ParentModel.englishCulture))
                        {
                            newKey = m_ParentModel.Keys[49];
                        }
                        // Field[0] becomes the key text and later parts are appended after it, so
                        // Field positions match the extended layout.
                        pRow.Field.Add(newKey);
                        pRow.SystemKey.Value = newKey;
                        pRow.RowTypeCode = (int)systemRowKeys[newKey];
                        string val = pRow.Name.Substring(newKey.Length);
                        switch (pRow.RowTypeCode)
                        {
                            case 8:
                            case 42:
                            case 45:
                                {
                                    pRow.Field.Add(val);
                                    pRow.Material.Add(val);
                                }
                                break;
                            case 16:
                            case 121:
                                {
                                    // Classic tags pack the quality and material into the rest of
                                    // the name: the first three characters are the quality, the
                                    // next up to three the material. If the rest is "SULAB", the
                                    // quality is "SUL" and the material is "AB". A remainder
                                    // shorter than three characters becomes the quality alone.
                                    int qlen = Math.Min(val.Length, 3);
                                    pRow.Field.Add(val.Substring(0, qlen));
                                    int charsleft = Math.Min(val.Length - qlen, 3);
                                    pRow.Field.Add(val.Substring(qlen, charsleft));
                                    pRow.Quality.Add(pRow.Field[1]);
                                    pRow.Material.Add(pRow.Field[2]);
                                }
                                break;
                            case 5:
                                {
                                    // For eight-character names the first three characters of val
                                    // are the capacity and the fourth is a user field. With a
                                    // four-character key, val "ABC1" gives capacity "ABC" and user
                                    // "1". Characters after the fourth are not stored.
                                    if (rowName.Length == 8)
                                    {
                                        pRow.Field.Add(val.Substring(0, 3));
                                        pRow.Field.Add(val.Substring(3, 1));
                                        pRow.Capacity.Add(pRow.Field[1]);
                                        pRow.User.Add(pRow.Field[2]);
                                    }
                                    else
                                    {
                                        // Other lengths keep the whole remainder as the capacity,
                                        // with no user field.
                                        pRow.Field.Add(val);
                                        pRow.Capacity.Add(pRow.Field[1]);
                                    }
                                }
                                break;
                            case 10:
                            case 14:
                            case 19:
                            case 48:
                            case 49:
                            case 62:
                                {
                                    // For eight-character names the last character is split off as
                                    // a second user field. A remainder "ABC1" gives users "ABC"
                                    // and "1". Other lengths give one user field holding the whole
                                    // remainder.
                                    if (rowName.Length == 8)
                                    {
                                        pRow.Field.Add(val.Substring(0, val.Length - 1));
                                        pRow.Field.Add(val.Substring(val.Length - 1, 1));
                                        pRow.User.Add(pRow.Field[1]);
                                        pRow.User.Add(pRow.Field[2]);
                                    }
                                    else
                                    {
                                        pRow.Field.Add(val);
                                        pRow.User.Add(pRow.Field[1]);
                                    }
                                    break;
                                }
                            case 27:
                                {
                                    // For eight-character names the parts are three characters of
                                    // quality, three of system key and the last character as user,
                                    // which needs val to be at least six characters. With a
                                    // one-character key, val "QQQSSSU" gives "QQQ", "SSS" and "U".
                                    if (rowName.Length == 8)
                                    {
                                        pRow.Field.Add(val.Substring(0, 3));
                                        pRow.Field.Add(val.Substring(3, 3));
                                        pRow.Field.Add(val.Substring(val.Length - 1, 1));
                                        pRow.Quality.Add(pRow.Field[1]);
                                        pRow.SystemKey.Add(pRow.Field[2]);
                                        pRow.User.Add(pRow.Field[3]);
                                    }
                                    else
                                    {
                                        // Other lengths take up to three characters as the quality
                                        // and everything after them as the system-key part. A
                                        // remainder "SULXY" gives "SUL" and "XY", while "SU" gives
                                        // "SU" and an empty part.
                                        int qlen = Math.Min(val.Length, 3);
                                        pRow.Field.Add(val.Substring(0, qlen));
                                        pRow.Field.Add(val.Substring(qlen));
                                        pRow.Quality.Add(pRow.Field[1]);
                                        pRow.SystemKey.Add(pRow.Field[2]);
                                    }
                                    break;
                                }
                            case 39:
                            case 41:
                                {
                                    // Types 39 and 41 keep the whole remainder as a single utility
                                    // part.
                                    pRow.Field.Add(val);
                                    pRow.Utility.Add(pRow.Field[1]);
                                    break;
                                }
                        }
                        break;
                    }
                }

                // A type code still at -1 means no key prefixed the name, and the whole name is
                // stored as the only field.
                if (pRow.RowTypeCode == -1)
                {
                    pRow.Field.Add(rowName);
                }
            }
        }

        /// <summary>
        /// Columns carry a single material. In classic mode the whole column name is that material,
        /// and in extended mode it is the first field.
        /// </summary>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);
            if (MainModel.Settings.ExtendedTags)
            {
                pCol.Material.Add(pCol.Field[0]);
            }
            else
            {
                pCol.Field.Add(pCol.Name);
                pCol.Material.Add(pCol.Field[0]);
            }
        }

        /// <summary>
        /// Maps the text of each listed Keys entry to its index. These indices are the RowTypeCode
        /// values that ParseRowTag switches on, so a key added here also needs a case there to fill
        /// any tag lists.
        /// </summary>
        public override void LoadSystemKeys()
        {
            ArrayList keys = new ArrayList();
            keys.Add(42);
            keys.Add(45);
            keys.Add(8);
            keys.Add(5);
            keys.Add(39);
            keys.Add(41);
            keys.Add(49);
            keys.Add(16);
            keys.Add(10);
            keys.Add(19);
            keys.Add(14);
            keys.Add(27);
            keys.Add(48);
            keys.Add(62);

            foreach (int sKey in keys)
            {
                systemRowKeys.Add(m_ParentModel.Keys[sKey], sKey);
            }
        }

        /// <summary>
        /// Extends the base result with a key check and, for tables named ZASS, a value-spread
        /// warning.
        /// </summary>
        public override bool Validate()
        {
            bool valid = base.Validate();
            
            PimsMessage pThisError = null;

            foreach (PimsTableRow row in Rows)
            {
                // The accepted keys are six literal names plus the Keys entries at indices 10, 49,
                // 16, 19, 14 and 27. Any other value makes the result false without adding a
                // message.
                if (row.SystemKey.Value != "CCAP"
                    && row.SystemKey.Value != "DBAL"
                    && row.SystemKey.Value != "VBAL"
                    && row.SystemKey.Value != "WBAL"
                    && row.SystemKey.Value != "UATM"
                    && row.SystemKey.Value != "UVAC"
                    && row.SystemKey.Value != (Model.Keys[10])
                    && row.SystemKey.Value != (Model.Keys[49])
                    && row.SystemKey.Value != (Model.Keys[16])
                    && row.SystemKey.Value != (Model.Keys[19])
                    && row.SystemKey.Value != (Model.Keys[14])
                    && row.SystemKey.Value != (Model.Keys[27])
                    )
                {
                    valid = false;
                }
            }

            // The table-name prefix match uses the model's English culture and is case-sensitive.
            if (TableName.StartsWith("ZASS", false, m_ParentModel.englishCulture))
            {

                foreach (PimsTableRow row in Rows.RowList)
                {
                    // min and max start at opposite extremes, so the first real entry replaces
                    // both. Entries equal to 1.0e30 are treated as empty and skipped.
                    double min = 1.0e30;
                    double max = -1.0e30;
                    foreach (PimsTableColumn col in row.SparseColumnEntries)
                    {                      
                        if (row[col] != 1.0e30)
                        {
                            if (row[col] > max)
                            {
                                max = row[col];
                            }
                            if (row[col] < min)
                            {
                                min = row[col];
                            }
                        }
                    }
                    // A row with no real entries keeps its starting values and is skipped.
                    if (min != 1.0e30 && max != -1.0e30)
                    {
                        // The spread warns when its base-10 log exceeds ARANGE of either the
                        // table's model or the main model. Entries 0.5 and 120 give spread 119.5
                        // and log about 2.08, so an ARANGE of 2 warns. A row with a single entry
                        // has spread 0, whose log is negative infinity, so it never warns. The
                        // warning does not change the returned result.
                        if ((Math.Log10(Math.Abs(max - min)) > m_ParentModel.Settings.ARANGE) || Math.Log10(Math.Abs(max - min)) > m_ParentModel.MainModel.Settings.ARANGE)
                        {
                            pThisError = new PimsMessage("IDS_W915", new string[] { TableName },
                                row.Name, "", new string[] { row.Name, TableName, Math.Abs(max - min).ToString("G4") });
                            PimsSession.Singleton.PimsMessages.Add(pThisError);
                        }
                    }
                }
            }
            return valid;
        }

    }

    /// <summary>
    /// The ATMDISTL variant of the CRDDISTL table, fixed to the table name "ATMDISTL".
    /// </summary>
    class PimsTableATMDISTL : PimsTableCRDDISTL
    {
        public PimsTableATMDISTL(PimsModel Model, Array Data) 
            : base(Model, "ATMDISTL", Data) { }

        protected PimsTableATMDISTL()
            : base() { }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // A fresh instance is placed in m_Clone on every call before the base call builds the
            // replica.
            m_Clone = new PimsTableATMDISTL();
            return base.ReplicateTable(replicaName);
        }

        // ATMDISTL does not require validation
        public override bool Validate()
        {
            // Marks the table validated without calling base.Validate, so none of the base checks
            // or their messages run.
            isValidated = true;
            return true;
        }
    }

    // ------------------------------------------------------------------------
    // Definition of class PimsTableBLENDS
    public class PimsTableBLENDS : PimsTableStandard
    {
        /// <summary>
        /// The blend list table: each row names a blended material, and its FORM or SPEC entry says
        /// whether the blend is defined by formula or by specification.
        /// </summary>
        public PimsTableBLENDS(PimsModel Model, Array Data)
            : base(Model, "BLENDS", Data) { }

        protected PimsTableBLENDS()
            : base() { }

        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableBLENDS();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Each row's material is its first field, which in classic mode is the whole row name.
        /// </summary>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);

            if (!MainModel.Settings.ExtendedTags)
                pRow.Field.Add(pRow.Name);

            pRow.Material.Value = pRow.Field[0];
        }

        /// <summary>
        /// Columns whose first field matches a system key (Keys entries 36 and 12) get that key and
        /// its index as type code; other columns keep their default type.
        /// </summary>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);

            if (!MainModel.Settings.ExtendedTags)
                pCol.Field.Add(pCol.Name);
                        
            if (systemColumnKeys.ContainsKey(pCol.Field[0]))
            {
                pCol.SystemKey.Value = pCol.Field[0];
                pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.Field[0]];
            }
        }

        public override void LoadSystemKeys()
        {
            ArrayList keys = new ArrayList();
            keys.Add(36);
            keys.Add(12);

            foreach (int sKey in keys)
            {
                systemColumnKeys.Add(m_ParentModel.Keys[sKey], sKey);
            }
        }


        /// <summary>
        /// Adds the SPEC and FORM columns before reading them from each row. Each row material is
        /// registered as a produced, blended material, with its blend kind taken from which of
        /// those two entries is filled.
        /// </summary>
        protected override void AddGlobalTags()
        {
            AddColumn("SPEC");
            AddColumn("FORM");

            foreach (PimsTableRow row in Rows)
            {
                foreach (String matTag in row.Material)
                {
                    // Materials are fixed-balance when FIXBAL is set on either the table's model
                    // or the main model. A null result leaves that material untouched.
                    PimsMaterial mat
                        = m_ParentModel.Tags.AddMaterial(matTag, this,
                        Model.Settings.FIXBAL || MainModel.Settings.FIXBAL);

                    if (mat != null)
                    {
                        if (mat.Description == String.Empty)
                            // Blends typically do not have descriptions defined. Use text instead.
                            mat.Description = row.Text;

                        mat.TagType = MaterialType.Blended;
                        // The Produced flag is ORed into TagMap[1], so other usage flags already
                        // there are kept.
                        mat.TagMap[1] |= MaterialUsage.Produced;

                        // Exactly one of FORM and SPEC filled selects Formula or Specification.
                        // Both or neither gives None, which Validate reports as error IDS_E734.
                        if (row["FORM"] != PimsTable.EMPTYVAL && row["SPEC"] != PimsTable.EMPTYVAL)
                        {
                            mat.BlendType = BlendType.None;
                        }
                        else if (row["FORM"] != PimsTable.EMPTYVAL)
                        {
                            mat.BlendType = BlendType.Formula;
                        }
                        else if (row["SPEC"] != PimsTable.EMPTYVAL)
                        {
                            mat.BlendType = BlendType.Specification;
                        }
                        else
                        {
                            mat.BlendType = BlendType.None;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at once when already validated. Otherwise it checks each blend against
        /// BLNMIX and BLNSPEC and adds BLNSPEC columns for specification blends.
        /// </summary>
        public override bool Validate()
        {
            if (IsValidated())
                return true;

            bool valid = base.Validate();

            PimsTable bspec = m_ParentModel.BLNSPEC;
            foreach (PimsTableRow blend in Rows)
            {
                bool missing = true;
                PimsTableColumn bcol = null;

                // A blend must fill exactly one of FORM and SPEC; otherwise it gets IDS_E734 and
                // none of the further checks.
                if ((blend["FORM"] != PimsTable.EMPTYVAL && blend["SPEC"] != PimsTable.EMPTYVAL)
                    || (blend["FORM"] == PimsTable.EMPTYVAL && blend["SPEC"] == PimsTable.EMPTYVAL))
                {
                    PimsMessage pThisError = new PimsMessage("IDS_E734", new string[] { TableName },
                        blend.Name, "", new string[] { blend.Name });
                    PimsSession.Singleton.PimsMessages.Add(pThisError);
                    valid = false;
                }
                else
                {
                    // Looks for a BLNMIX column named like the blend. Finding none gives IDS_E020,
                    // but a filled SPEC is still checked below.
                    foreach (PimsTableColumn bmx in m_ParentModel.BLNMIX.Columns)
                    {
                        if (blend.Name == bmx.Name)
                        {
                            bcol = bmx;
                            missing = false;
                            break;
                        }
                    }
                    if (missing)
                    {
                        PimsMessage pThisError = new PimsMessage("IDS_E020", new string[] { TableName },
                            blend.Name, "", new string[] { blend.Name });
                        PimsSession.Singleton.PimsMessages.Add(pThisError);
                        valid = false;
                    }
                    else if (blend["FORM"] != PimsTable.EMPTYVAL)
                    {
                        // Formula blend fractions must sum to one within 0.001, counting only
                        // non-empty BLNMIX entries in the blend's column. Entries 0.6, 0.3 and
                        // 0.0995 sum to 0.9995 and pass. Entries 0.6 and 0.3 sum to 0.9 and give
                        // IDS_W035.
                        double blend_sum = 0.0;
                        foreach (PimsTableRow rm in m_ParentModel.BLNMIX.Rows)
                        {
                            if (rm[bcol] != PimsTable.EMPTYVAL)
                            {
                                blend_sum += rm[bcol];
                            }
                        }
                        if (Math.Abs(blend_sum - 1.0) > 0.001)
                        {
                            PimsMessage pThisError = new PimsMessage("IDS_W035", new string[] { TableName, "BLNMIX" },
                                blend.Name, "", new string[] { blend.Name });
                            PimsSession.Singleton.PimsMessages.Add(pThisError);
                            valid = false;
                        }
                    }

                    if (blend["SPEC"] != PimsTable.EMPTYVAL)
                    {
                        missing = true;
                        foreach (PimsTableColumn bsp in bspec.Columns)
                        {
                            if (blend.Name == bsp.Name)
                            {
                                missing = false;
                                break;
                            }
                        }
                        if (missing)
                        {
                            //If SPEC not blank then need to validate that there exists a matching blend in BLNSPEC
                            PimsMessage pThisError = new PimsMessage("IDS_E270_2", new string[] { TableName },
                                blend.Name, "", new string[] { blend.Name });
                            PimsSession.Singleton.PimsMessages.Add(pThisError);
                            valid = false;
                        }
                    }

                    if (blend["SPEC"] != PimsTable.EMPTYVAL)
                    {
                        // The blend's column is added to BLNSPEC after the search above, so a
                        // missing spec is still reported.
                        bspec.AddColumn(blend.Name);
                    }
                }
            }
            return valid;
        }

    }

    // ------------------------------------------------------------------------
    // Definition of class PimsTableBLNCAP
    public class PimsTableBLNCAP : PimsTableStandard
    {
        /// <summary>
        /// Blend capacity table: rows name blends or capacity groups, columns are bound keys with
        /// optional periods or names of materials.
        /// </summary>
        public PimsTableBLNCAP(PimsModel Model, Array Data) : base(Model, "BLNCAP", Data) { }

        protected PimsTableBLNCAP() : base() { }
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableBLNCAP();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Column keys are the Keys entries at indices 23, 22, 11, 7 and 76, stored with their
        /// index as column type code.
        /// </summary>
        public override void LoadSystemKeys()
        {
            ArrayList keys = new ArrayList();
            keys.Add(23);
            keys.Add(22);
            keys.Add(11);
            keys.Add(7);
            keys.Add(76);

            foreach (int sKey in keys)
            {
                systemColumnKeys.Add(m_ParentModel.Keys[sKey], sKey);
            }
        }

        /// <summary>
        /// Parses every row and column after the base pass, and then runs ProcessPeriodicity once
        /// all column periods are set.
        /// </summary>
        public override void ParseRowColTags()
        {
            base.ParseRowColTags();

            if (MainModel.Settings.ExtendedTags)
            {
                foreach (PimsTableRow row in Rows)
                {
                    // Every row's material is its first field, which in classic mode is the whole
                    // row name.
                    row.Material.Value = row.Field[0];
                }

                foreach (PimsTableColumn col in Columns)
                {
                    // In extended mode a column is either a system key with an optional period in
                    // its second field, or otherwise a material.
                    if (systemColumnKeys.ContainsKey(col.Field[0]))
                    {
                        col.SystemKey.Value = col.Field[0];
                        col.ColumnTypeCode = (int)systemColumnKeys[col.SystemKey.Value];

                        if (col.Field.Count > 1)
                            col.Period.Value = col.Field[1];
                    }
                    else
                    {
                        col.Material.Add(col.Field[0]);
                    }
                }
            }
            else // Classic tags
            {
                foreach (PimsTableRow row in Rows)
                {
                    row.Field.Add(row.Name);
                    row.Material.Value = row.Field[0];
                }

                foreach (PimsTableColumn col in Columns)
                {
                    // In classic mode an exact key name is a key with no period. Otherwise the
                    // first key that prefixes the name is used and the rest of the name becomes
                    // the period.
                    if (systemColumnKeys.ContainsKey(col.Name))
                    {
                        col.Field.Add(col.Name);
                        col.SystemKey.Value = col.Name;
                        col.ColumnTypeCode = (int)systemColumnKeys[col.SystemKey.Value];
                    }
                    else
                    {
                        string colName = col.Name;
                        foreach (string key in systemColumnKeys.Keys)
                        {
                            if (colName.StartsWith(key, false, m_ParentModel.englishCulture))
                            {
                                col.Field.Add(key);
                                col.SystemKey.Value = key;
                                col.ColumnTypeCode = (int)systemColumnKeys[key];
                                col.Period.Value = col.Name.Substring(key.Length);
                                // Field[1] takes the period; writing past the end of Field grows it. It is the text
                                // after the key, so a name "MAX3" with key "MAX" gives period "3".
                                col.Field[1] = col.Period.Value;
                                break;
                            }
                        }
                    }

                    // Type code -1 means no key matched, so the whole column name becomes a
                    // material.
                    if (col.ColumnTypeCode == -1)
                    {
                        col.Field.Add(col.Name);
                        col.Material.Add(col.Name);
                    }
                }
            }
            ProcessPeriodicity();
        }

        /// <summary>
        /// Checks MIN, MAX and FIX per row for each period, and forces MIN and MAX to FIX where
        /// they disagree. An empty table is not checked.
        /// </summary>
        public override bool Validate()
        {
            bool valid = base.Validate();

            if ((Rows.RowList.Count == 0) && (Columns.ColumnList.Count == 0))
                return valid;

            foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
            {
                // The row lookups are made with each period set as the model's PeriodContext in
                // turn, and the context is cleared to null after the loop.
                m_ParentModel.PeriodContext = pPer;
                foreach (PimsTableRow tableRow in Rows)
                {
                    double minVal = tableRow["MIN"];
                    double maxVal = tableRow["MAX"];
                    double fixVal = tableRow["FIX"];

                    if ((minVal != PimsTable.EMPTYVAL) && (maxVal != PimsTable.EMPTYVAL) && (minVal > maxVal))
                    {
                        valid = false;
                        PimsMessage pThisError;
                        // The period named "." uses the message variant without a period name;
                        // other periods add their name to the message.
                        if (pPer.Name == ".")
                        {
                            pThisError = new PimsMessage("IDS_E077_1", new string[] { }, tableRow.Name, "", new string[] { tableRow.Name });
                        }
                        else
                        {
                            pThisError = new PimsMessage("IDS_E077_2", new string[] { }, tableRow.Name, "", new string[] { tableRow.Name, pPer.Name });
                        }
                        PimsSession.Singleton.PimsMessages.Add(pThisError);
                    }

                    if (fixVal != PimsTable.EMPTYVAL)
                    {
                        // A FIX that differs from a filled MIN or MAX overwrites both, and the
                        // table is reported invalid with IDS_W361. MIN 10, MAX 20 and FIX 15 leave
                        // MIN and MAX at 15.
                        if ((minVal != PimsTable.EMPTYVAL && minVal != fixVal)
                            || (maxVal != PimsTable.EMPTYVAL && maxVal != fixVal))
                        {
                            tableRow["MIN"] = tableRow["MAX"] = fixVal;
                            valid = false;
                            PimsMessage pThisError;
                            if (pPer.Name == ".")
                            {
                                pThisError = new PimsMessage("IDS_W361_1", new string[] { }, tableRow.Name, "", new string[] { tableRow.Name });
                            }
                            else
                            {
                                pThisError = new PimsMessage("IDS_W361_2", new string[] { }, tableRow.Name, "", new string[] { tableRow.Name, pPer.Name });
                            }
                            PimsSession.Singleton.PimsMessages.Add(pThisError);
                        }
                    }
                }
            }
            m_ParentModel.PeriodContext = null;
            return valid;
        }

        /// <summary>
        /// Adds BLNCAP rows to the linear program. For each period there is a BCAP equation and
        /// variable per row, bounded by MIN/MAX or FIX and charged COST in the objectives. The
        /// equation is linked to blend input variables.
        /// </summary>
        public override bool Generate()
        {
            bool valid = base.Generate();
            string varName;
            string eqnName;

            if (Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0)
            {
                return valid;
            }
            PimsTable bmix = m_ParentModel.BLNMIX;
            foreach (PimsTableRow blendCapTableRow in this.Rows)
            {
                // A row name that is not a material is a capacity group across the blends in its
                // filled columns. A row naming a material is handled in the else branch through
                // its BLNMIX row.
                PimsMaterial blendCapMaterial = m_ParentModel.Tags.Materials(blendCapTableRow.Name);
                if (blendCapMaterial == null)
                {
                    // first makes the -1 coefficient of the BCAP variable in its own equation get
                    // added for the first qualifying column only, once per period.
                    bool first = true;
                    foreach (PimsTableColumn col in Columns)
                    {
                        if (blendCapTableRow[col] != PimsTable.EMPTYVAL)
                        {
                            PimsMaterial mat = m_ParentModel.Tags.Materials(col.Name);
                            // Only columns naming a blend with a Formula or Specification type
                            // contribute.
                            if ((mat != null) && (mat.BlendType != BlendType.None))
                            {
                                // objNumber picks the objective equation and counts periods from
                                // zero for each column.
                                int objNumber = 0;
                                foreach (PimsPeriod period in m_ParentModel.Tags.PeriodTagList)
                                {
                                    m_ParentModel.PeriodContext = period;

                                    eqnName = m_ParentModel.nameConcat("BCAP", blendCapTableRow.Name, period.PeriodName, m_ParentModel.Name);
                                    varName = eqnName;
                                    XLPEquation eqn = m_ParentModel.pXLP.GetXLPEquation(eqnName);
                                    XLPVariable var = m_ParentModel.pXLP.GetXLPVariable(varName);                    //  Finished Blend Volume


                                    if (first)
                                    {
                                        m_ParentModel.NewXLPLinearNonZero(eqn, var, -1.0);  // Balance equation for finished blend volume
                                    }

                                    // FIX overrides both bounds. An empty bound leaves the
                                    // variable's existing bound unchanged. These bounds go on the
                                    // BCAP variable, before var is reassigned below.
                                    double lhs = blendCapTableRow.MIN;
                                    double rhs = blendCapTableRow.MAX;
                                    double fix = blendCapTableRow.FIX;
                                    double cost = blendCapTableRow["COST"];
                                    if (cost == PimsTable.EMPTYVAL) { cost = 0.0; }

                                    if (fix != PimsTable.EMPTYVAL)
                                    {
                                        lhs = fix;
                                        rhs = fix;
                                    }
                                    if (lhs != PimsTable.EMPTYVAL)
                                        var.LowerBnd = lhs;
                                    if (rhs != PimsTable.EMPTYVAL)
                                        var.UpperBnd = rhs;

                                    // calculate the number of rows using the column where values are specified. If value is above 1 then add Z_ variables
                                    int number_of_connections = 0;
                                    foreach (PimsTableRow row in col.SparseRowEntries)
                                    {
                                        if (row[col] != PimsTable.EMPTYVAL)
                                        {
                                            number_of_connections += 1;
                                        }
                                    }
                                    // When more than one row has an entry in this column, the
                                    // blend's input is shared. A Z variable for this column, row
                                    // and period enters BCAP with +1 and the column's ECAP
                                    // equation with -1. The blend variable enters ECAP with +1, so
                                    // the Z variables of all such rows add up to the blend input.
                                    if (number_of_connections > 1)
                                    {
                                        varName = m_ParentModel.nameConcat("Z", col.Name, blendCapTableRow.Name, period.PeriodName, m_ParentModel.Name);
                                        var = m_ParentModel.pXLP.GetXLPVariable(varName);
                                        m_ParentModel.NewXLPLinearNonZero(eqn, var, 1);

                                        eqnName = m_ParentModel.nameConcat("ECAP", col.Name, period.PeriodName, m_ParentModel.Name);
                                        eqn = m_ParentModel.pXLP.GetXLPEquation(eqnName);
                                        m_ParentModel.NewXLPLinearNonZero(eqn, var, -1);

                                        if (mat.BlendType == BlendType.Specification)
                                        {
                                            varName = m_ParentModel.nameConcat("BVBL", col.Name, period.PeriodName, m_ParentModel.Name);
                                        }
                                        else
                                        {
                                            varName = m_ParentModel.nameConcat("FBLN", col.Name, period.PeriodName, m_ParentModel.Name);
                                        }
                                        var = m_ParentModel.pXLP.GetXLPVariable(varName);            // Specified Inputs
                                        m_ParentModel.NewXLPLinearNonZero(eqn, var, 1);

                                        // var is set back to the Z variable so the cost below
                                        // charges this row's share rather than the whole blend.
                                        varName = m_ParentModel.nameConcat("Z", col.Name, blendCapTableRow.Name, period.PeriodName, m_ParentModel.Name);
                                        var = m_ParentModel.pXLP.GetXLPVariable(varName);
                                    }
                                    else
                                    {
                                        // With a single row the blend's own variable, BVBL for
                                        // specification and FBLN for formula blends, enters BCAP
                                        // directly with +1.
                                        if (mat.BlendType == BlendType.Specification)
                                        {
                                            varName = m_ParentModel.nameConcat(new string[] { "BVBL", col.Name, period.PeriodName, m_ParentModel.Name });
                                        }
                                        else
                                        {
                                            varName = m_ParentModel.nameConcat(new string[] { "FBLN", col.Name, period.PeriodName, m_ParentModel.Name });
                                        }
                                        var = m_ParentModel.pXLP.GetXLPVariable(varName);            // Specified Inputs
                                        m_ParentModel.NewXLPLinearNonZero(eqn, var, 1);
                                    }

                                    // A non-zero cost enters with negative sign. Non-periodic
                                    // models charge ObjEqns[objNumber] and MINOBJ. Periodic models
                                    // charge ObjEqns[objNumber + 1], which needs one more
                                    // objective equation than there are periods.
                                    if (cost != 0.0)
                                    {
                                        if (!m_ParentModel.IsPeriodic)
                                        {
                                            m_ParentModel.NewXLPLinearNonZero(m_MainModel.ObjEqns[objNumber], var, -cost);

                                            //need to add in the min obj for two-stage optimisations
                                            XLPEquation eqn_minobj = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                            m_ParentModel.NewXLPLinearNonZero(eqn_minobj, var, -cost);
                                        }
                                        else
                                        {
                                            m_ParentModel.NewXLPLinearNonZero(m_MainModel.ObjEqns[(objNumber + 1)], var, -cost);
                                        }
                                    }
                                    objNumber++;
                                }
                                first = false;
                            }
                        }
                    }
                }
                else
                //if Blend spec is a Blend then just put values in BVBL or FBLN equations.  These have been created as equations with no variables at previous step.
                {

                    // A row naming a material with no same-named BLNMIX row adds nothing.
                    PimsTableRow blendMixTableRow = bmix.Rows[blendCapTableRow.Name];
                    if (blendMixTableRow != null)
                    {
                        int objNumber = 0;
                        foreach (PimsPeriod period in m_ParentModel.Tags.PeriodTagList)
                        {
                            m_ParentModel.PeriodContext = period;
                            eqnName = m_ParentModel.nameConcat("BCAP", blendCapTableRow.Name, period.PeriodName, m_ParentModel.Name);
                            varName = eqnName;
                            XLPEquation eqn = m_ParentModel.pXLP.GetXLPEquation(eqnName);
                            XLPVariable var = m_ParentModel.pXLP.GetXLPVariable(varName);                //  Blend equation
                            // Here the BCAP variable's -1 coefficient is added once per period,
                            // with the same bounds and cost rules as the capacity-group branch.
                            m_ParentModel.NewXLPLinearNonZero(eqn, var, -1.0);                          // Balance equation for finished blend volume

                            double lhs = blendCapTableRow.MIN;
                            double rhs = blendCapTableRow.MAX;
                            double fix = blendCapTableRow.FIX;
                            double cost = blendCapTableRow["COST"];
                            if (cost == PimsTable.EMPTYVAL) { cost = 0.0; }

                            if (fix != PimsTable.EMPTYVAL)
                            {
                                lhs = fix;
                                rhs = fix;
                            }
                            if (lhs != PimsTable.EMPTYVAL)
                                var.LowerBnd = lhs;
                            if (rhs != PimsTable.EMPTYVAL)
                                var.UpperBnd = rhs;

                            if (cost != 0.0)
                            {
                                if (!m_ParentModel.IsPeriodic)
                                {
                                    m_ParentModel.NewXLPLinearNonZero(m_MainModel.ObjEqns[objNumber], var, -cost);

                                    XLPEquation eqn_minobj = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                    m_ParentModel.NewXLPLinearNonZero(eqn_minobj, var, -cost);
                                }
                                else
                                {
                                    m_ParentModel.NewXLPLinearNonZero(m_MainModel.ObjEqns[(objNumber + 1)], var, -cost);
                                }
                            }
                            // Each filled BLNMIX entry of this blend whose material has a blend
                            // type adds an input to BCAP.
                            foreach (PimsTableColumn matTableCol in bmix.Columns)
                            {
                                double mat_spec = blendMixTableRow[matTableCol];
                                if (mat_spec != PimsTable.EMPTYVAL)
                                {
                                    PimsMaterial mat = m_ParentModel.Tags.Materials(matTableCol.Name);
                                    if ((mat != null) && (mat.BlendType != BlendType.None))
                                    {
                                        // Specification inputs use a per-blend B variable with
                                        // coefficient 1.0, replacing the BLNMIX value. Formula
                                        // inputs use the component's FBLN variable with the BLNMIX
                                        // value as coefficient, so an entry of 0.4 gives
                                        // coefficient 0.4.
                                        if (mat.BlendType == BlendType.Specification)
                                        {
                                            mat_spec = 1.0;
                                            varName = m_ParentModel.nameConcat("B", blendCapTableRow.Name, matTableCol.Name, period.PeriodName, m_ParentModel.Name);
                                            var = m_ParentModel.pXLP.GetXLPVariable(varName);            // Specified Inputs
                                            m_ParentModel.NewXLPLinearNonZero(eqn, var, mat_spec);
                                        }
                                        else
                                        {
                                            varName = m_ParentModel.nameConcat("FBLN", matTableCol.Name, period.PeriodName, m_ParentModel.Name);
                                            var = m_ParentModel.pXLP.GetXLPVariable(varName);            // Specified Inputs
                                            m_ParentModel.NewXLPLinearNonZero(eqn, var, mat_spec);
                                        }
                                    }
                                }
                            }
                            // objNumber follows the period index, so the cost of each period goes
                            // to that period's objective equation.
                            objNumber++;                            
                        }
                    }
                }
            }
            return valid;
        }
    }
}
