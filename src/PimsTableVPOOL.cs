/*
 * Describes the VPOOL table, whose columns are pools and whose rows are the streams feeding them,
 * plus system rows recognised by three model keys. For each qualifying pool, Generate adds
 * equality equations that link its rows to the first submodel having a column for all of them.
 * Failing that, it links them to a blend in BLNMIX, honouring exclusions in an optional VPNOT
 * table. ParseRowColTags classifies rows by those keys into system, material and user rows, and
 * needs LoadSystemKeys to have filled systemRowKeys first.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    using Belnelia.SupplyChain.PIMS.ManagedXLP;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    public class PimsTableVPOOL : PimsTableStandard
    {
        public PimsTableVPOOL(PimsModel Model, Array Data) : base(Model, "VPOOL", Data)
        {
        }

        protected PimsTableVPOOL()
        {
        }

        public override bool Generate()
        {
            string strName;
            bool columnQualifies = false;
            bool suffixFound = true;
            PimsTableRow sellRow = null;
            PimsTableRow vpnotRow = null;
            bool baseResult = base.Generate();
            // With no rows and no columns, nothing is generated beyond the base result.
            if ((base.Rows.RowList.Count == 0) && (base.Columns.ColumnList.Count == 0))
            {
                return baseResult;
            }
            // VPNOT is optional; when it is null, no exclusions apply.
            PimsTable table = base.m_ParentModel.GetTable("VPNOT");
            foreach (PimsTableColumn column in base.Columns)
            {
                // A column qualifies if any of its rows is not in SELL, or is in SELL while the
                // VPNOT SELL row holds zero or less for this column. A SELL row without such an
                // entry does not qualify it.
                columnQualifies = false;
                foreach (PimsTableRow row in column.SparseRowEntries)
                {
                    sellRow = base.m_ParentModel.SELL.Rows[row.Name];
                    if (sellRow != null)
                    {
                        if (table != null)
                        {
                            // vpnotRow is never reset for each row, so a value found earlier stays in
                            // use when VPNOT is absent.
                            vpnotRow = table.Rows["SELL"];
                        }
                        if ((vpnotRow != null) && (vpnotRow[column.Name] <= 0.0))
                        {
                            columnQualifies = true;
                            continue;
                        }
                        continue;
                    }
                    columnQualifies = true;
                }
                if (!columnQualifies)
                {
                    continue;
                }
                foreach (PimsTableSubmodel submodel in base.m_ParentModel.Submodels)
                {
                    // A submodel fits only if it has a column for every row of the pool; the
                    // submodels named Svpl and vpl are passed over even when they fit.
                    suffixFound = true;
                    foreach (PimsTableRow row in column.SparseRowEntries)
                    {
                        if (submodel.Columns[row.Name] == null)
                        {
                            suffixFound = false;
                        }
                    }
                    if ((suffixFound && (submodel.TableName != "Svpl")) && (submodel.TableName != "vpl"))
                    {
                        foreach (PimsTableRow row in column.SparseRowEntries)
                        {
                            foreach (PimsPeriod period in base.m_ParentModel.Tags.PeriodTagList)
                            {
                                XLPEquation equation;
                                // The name is G, then the row name in lower case, then up to three
                                // characters of the submodel name after its first: for a submodel
                                // named Sabcd the suffix is abc. The period is added only in
                                // periodic models, so otherwise every period pass builds the same
                                // name.
                                strName = base.m_ParentModel.nameConcat(new string[] { "G", row.Name.ToLower(), submodel.TableName.Substring(1, Math.Min(submodel.TableName.Length - 1, 3)) });
                                if (base.m_ParentModel.IsPeriodic)
                                {
                                    strName = base.m_ParentModel.nameConcat(new string[] { strName, period.Name });
                                }
                                strName = base.m_ParentModel.nameConcat(new string[] { strName, base.m_ParentModel.Name });
                                equation = base.m_ParentModel.pXLP.MakeAddReturnEquation(strName);
                                equation.Type = XLPConstraintType.E_EQ;
                            }
                        }
                        // Only the first fitting submodel receives equations.
                        break;
                    }
                    // Clearing the flag after a submodel that did not fit makes the blend fallback
                    // below run if no later submodel fits.
                    suffixFound = false;
                }
                // Fallback: each row that BLNMIX lists is tied to a blend it feeds.
                if (!suffixFound)
                {
                    foreach (PimsTableRow row in column.SparseRowEntries)
                    {
                        suffixFound = false;
                        PimsTableRow blnmixRow = base.m_ParentModel.BLNMIX.Rows[row.Name];
                        if (blnmixRow != null)
                        {
                            foreach (PimsTableColumn blend in blnmixRow.SparseColumnEntries)
                            {
                                XLPEquation equation;
                                if (table != null)
                                {
                                    // A blend is excluded when VPNOT has a row named S plus the
                                    // lower-case blend name that holds zero or less for this
                                    // column.
                                    vpnotRow = table.Rows[base.m_ParentModel.nameConcat(new string[] { "S", blend.Name.ToLower() })];
                                    if ((vpnotRow != null) && (vpnotRow[column.Name] <= 0.0))
                                    {
                                        continue;
                                    }
                                }
                                // suffixFound is reset for each row, so each row gets equations for its
                                // first blend that VPNOT does not exclude.
                                if (suffixFound)
                                {
                                    continue;
                                }
                                foreach (PimsPeriod period in base.m_ParentModel.Tags.PeriodTagList)
                                {
                                    // The same naming as above, but with the blend name as the
                                    // suffix.
                                    strName = base.m_ParentModel.nameConcat(new string[] { "G", row.Name.ToLower(), blend.Name });
                                    if (base.m_ParentModel.IsPeriodic)
                                    {
                                        strName = base.m_ParentModel.nameConcat(new string[] { strName, period.Name });
                                    }
                                    strName = base.m_ParentModel.nameConcat(new string[] { strName, base.m_ParentModel.Name });
                                    equation = base.m_ParentModel.pXLP.MakeAddReturnEquation(strName);
                                    equation.Type = XLPConstraintType.E_EQ;
                                    suffixFound = true;
                                }
                            }
                        }
                    }
                }
            }
            return baseResult;
        }

        /// <summary>
        /// Three key indices become system row keys, which ParseRowColTags looks up.
        /// </summary>
        public override void LoadSystemKeys()
        {
            ArrayList list = new ArrayList();
            list.Add(0x3f);
            list.Add(0x40);
            list.Add(0x41);
            foreach (int num in list)
            {
                this.systemRowKeys.Add(base.m_ParentModel.Keys[num], num);
            }
        }

        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            if (base.MainModel.Settings.ExtendedTags)
            {
                foreach (PimsTableRow row in base.Rows)
                {
                    // The indexer yields null for a first field that is not a system key, and such
                    // rows become plain materials.
                    object rowTypeCode = this.systemRowKeys[row.Field[0]];
                    if (rowTypeCode != null)
                    {
                        row.SystemKey.Value = row.Field[0];
                        row.RowTypeCode = (int) rowTypeCode;
                        // Rows with key 0x3f use no second field, 0x41 rows take the second field
                        // as a user entry, and 0x40 rows take it as a material.
                        switch (((int) rowTypeCode))
                        {
                            case 0x3f:
                                break;

                            case 0x41:
                                row.User.Add(row.Field[1]);
                                break;

                            case 0x40:
                                row.Material.Add(row.Field[1]);
                                break;
                        }
                    }
                    else
                    {
                        row.Material.Add(row.Field[0]);
                    }
                }
                foreach (PimsTableColumn column in base.Columns)
                {
                    column.Material.Add(column.Field[0]);
                }
            }
            else
            {
                foreach (PimsTableRow row in base.Rows)
                {
                    if (this.systemRowKeys.ContainsKey(row.Name))
                    {
                        row.Field.Add(row.Name);
                        row.SystemKey.Value = row.Name;
                        row.RowTypeCode = (int) this.systemRowKeys[row.SystemKey.Value];
                    }
                    else
                    {
                        string name = row.Name;
                        // Names shorter than four characters skip prefix matching and become
                        // materials. Otherwise the first key in the dictionary's enumeration that
                        // begins the name wins. For 0x41 the whole name is kept as the second
                        // field and user entry; for 0x40 the rest of the name after the key
                        // becomes the material.
                        if (name.Length >= 4)
                        {
                            foreach (string rowKey in this.systemRowKeys.Keys)
                            {
                                if (name.StartsWith(rowKey, false, base.m_ParentModel.englishCulture))
                                {
                                    row.Field.Add(rowKey);
                                    row.SystemKey.Value = rowKey;
                                    row.RowTypeCode = (int) this.systemRowKeys[rowKey];
                                    switch (row.RowTypeCode)
                                    {
                                        case 0x41:
                                            row.Field.Add(name);
                                            row.User.Add(row.Field[1]);
                                            break;

                                        case 0x40:
                                            row.Field.Add(name.Substring(rowKey.Length));
                                            row.Material.Add(row.Field[1]);
                                            break;
                                    }
                                    break;
                                }
                            }
                        }
                        // A RowTypeCode still at -1 means no key matched, so the name itself
                        // becomes the material.
                        if (row.RowTypeCode == -1)
                        {
                            row.Field.Add(row.Name);
                            row.Material.Add(row.Name);
                        }
                    }
                }
                foreach (PimsTableColumn column in base.Columns)
                {
                    column.Field.Add(column.Name);
                    column.Material.Add(column.Name);
                }
            }
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            this.m_Clone = new PimsTableVPOOL();
            return base.ReplicateTable(replicaName);
        }
    }
}
