using System;
using System.Collections;

using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// PIMS ABMLOPT table - represents A-B property option table of PIMS DSM
    /// </summary>
    public class PimsTableABMLOPT : PimsTableStandard
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Model"> </param>
        /// <param name="Data">Array of string elements - FLATFILE data</param>
        public PimsTableABMLOPT(PimsModel Model, Array Data) : base(Model, "ABMLOPT", Data) { }
       
        /// <summary>
        /// Empty constructor
        /// </summary>
        protected PimsTableABMLOPT() : base() { }

        /// <summary>
        /// Replicate table with different name
        /// </summary>
        /// <param name="replicaName">Name of the replica</param>
        /// <returns>replica of this table</returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // The clone has to be assigned before the base call, which fills it and returns it
            // under the new name.
            m_Clone = new PimsTableABMLOPT();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// System dependet row keywords
        /// </summary>
        public override void LoadSystemKeys()
        {
            ArrayList keys = new ArrayList();
            // The numbers are indexes into the model key list. Each key string is looked up from
            // Model.Keys under the index written beside it.
            keys.Add(135); //$BLEND
            keys.Add(172); //OPT_
            keys.Add(158); //%QUAL
            keys.Add(159); //+QUAL
            keys.Add(160); //-QUAL
            keys.Add(161); //=QUAL
            keys.Add(162); //?QUAL
            keys.Add(163); //%WTPC
            keys.Add(164); //+WTPC
            keys.Add(165); //-WTPC
            keys.Add(166); //=WTPC
            keys.Add(167); //?WTPC
            keys.Add(168); //%VAPR
            keys.Add(169); //+VAPR
            keys.Add(170); //-VAPR
            keys.Add(171); //=VAPR
            keys.Add(35); //INC%
            keys.Add(175); //INC_
            keys.Add(157); //%PROP
            keys.Add(27); //+PROP
            // The key string is the dictionary key, so two indexes that resolve to the same string
            // would throw on Add.
            foreach (int i in keys)
                systemRowKeys.Add(m_ParentModel.Keys[i], i);
        }

        /// <summary>
        /// Analysis of the row tag. Only if is set Model.ExtendedTags==false
        /// </summary>
        /// <param name="pRow">given row, which tag (name) has to be analysed</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            if (!MainModel.Settings.ExtendedTags)
            {
                string rowTag = pRow.Name;
                // The first matching prefix wins, in dictionary order. A shorter key that is a
                // prefix of a longer one can take the row before the longer key is tried.
                foreach (string rowKey in this.systemRowKeys.Keys)
                {
                    if (rowTag.StartsWith(rowKey, false, m_ParentModel.englishCulture))
                    {
                        // For the two PROP keys, the digits that follow are joined to the key. For
                        // example, with key "+PROP", a row "+PROP12X" gives Field "+PROP12" and
                        // "X". Only the first character after the digits is kept.
                        if (rowKey == m_ParentModel.Keys[157] || rowKey == m_ParentModel.Keys[27])
                        {
                            string fieldKey = rowKey;
                            // This throws if the row name is exactly the key, because there is no
                            // character after it.
                            string nextChar = pRow.Name.Substring(rowKey.Length, 1);
                            while (nextChar.Length > 0 && m_ParentModel.isNumber(nextChar))
                            {
                                fieldKey += nextChar;
                                if (pRow.Name.Length > fieldKey.Length)
                                    nextChar = pRow.Name.Substring(fieldKey.Length, 1);
                                else
                                    nextChar = "";
                            }

                            pRow.Field.Add(fieldKey);
                            if (nextChar.Length > 0)
                            {
                                pRow.Field.Add(nextChar);
                            }

                            break;
                        }
                        else
                        {
                            pRow.Field.Add(rowKey);
                            // For every other key, the remainder of the name becomes the second
                            // field. If nothing remains, only the key is stored.
                            string remainder = pRow.Name.Substring(rowKey.Length);
                            if (remainder.Length > 0)
                            {
                                pRow.Field.Add(remainder);
                            }
                            
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Analysis of the column tag. Only if is set Model.ExtendedTags==false
        /// </summary>
        /// <param name="pCol">given column, which tag (name) has to be analysed</param>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);
            if (!MainModel.Settings.ExtendedTags)
            {
                pCol.Field.Add(pCol.Name);

                pCol.Material.Add(pCol.Field[1]);
            }
        }

        /// <summary>
        /// Rules for table adding global tags (like Global.ModelGlobals variables).
        /// <para>Overrides PimsTable method</para>
        /// </summary>
        protected override void AddGlobalTags()
        {
        }

        /// <summary>
        /// Validation method for this table according gamspimslib rules.
        /// <para>Overrides PimsTable method</para>
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // This returns early when the table is already validated, so options are not
            // registered a second time.
            if (this.IsValidated())
                return true;

            bool isValid = base.Validate();
            // no rows appear, no columns appear - nothing to check
            if (this.Rows.RowList.Count == 0)
            {
                // forget all checks
                if (this.Columns.ColumnList.Count == 0) return isValid;
            }

            // Every row reads Field[0], so each row must have at least one field after parsing.
            foreach (PimsTableRow oRow in this.Rows)
            {
                // A $BLEND row starts a block. Its text names the correlation that the following
                // option rows belong to.
                if (oRow.Field[0] == this.m_ParentModel.Keys[135])
                {
                    foreach (PimsABMLCorrelation corTag in this.m_ParentModel.Tags.ABMLCorrTagList)
                    {
                        string tag = corTag.Name.ToUpper();
                        // Tag and row text are compared case-insensitively, using ToUpper.
                        if (tag == oRow.Text.ToUpper())
                        {
                            //add an ABMLOption record for all options defined in this block
                            for (int i = this.Rows.RowList.IndexOf(oRow) + 1; i < this.Rows.RowList.Count; i++)
                            {
                                PimsTableRow oRow2 = (PimsTableRow)this.Rows.RowList[i];
                                if (oRow2.Field[0] == this.m_ParentModel.Keys[135])
                                {
                                    //another block starts
                                    break;
                                }
                                else if (oRow2.Field[0] != null)
                                {
                                    bool flag = false;
                                    // A row becomes an option only when its key is one of the
                                    // correlation's coefficient names. Other rows in the block are
                                    // ignored.
                                    for (int idx = 0; idx < corTag.Coeffs.Count; idx++)
                                    {
                                        if (corTag.Coeffs[idx] == oRow2.Field[0])
                                        { flag = true; }
                                    }
                                    if (flag)
                                    {
                                        // The option name is the upper-cased correlation name
                                        // joined with the option key, the same form Generate
                                        // matches through ABMLCorrName and OptionName.
                                        PimsABMLOption opt = this.m_ParentModel.Tags.AddABMLOption(this.m_ParentModel.nameConcat(new string[] { corTag.Name.ToUpper(), oRow2.Field[0] }));
                                        opt.ABMLCorrName = corTag.Name.ToUpper();
                                        opt.OptionName = oRow2.Field[0];

                                        foreach (PimsTableColumn oCol in oRow2.SparseColumnEntries)
                                        {
                                            PimsTableRow oRow3 = this.m_ParentModel.BLENDS.Rows[oCol.Name];
                                            // A blend value is stored only for blends listed in
                                            // BLENDS that have an entry in the column at key 36.
                                            // Columns for any other blend are dropped.
                                            PimsTableColumn oCol2 = this.m_ParentModel.BLENDS.Columns[this.m_ParentModel.Keys[36]];
                                            if (oRow3 != null && oCol2 != null)
                                            {
                                                if (oRow3[oCol2] != PimsTable.EMPTYVAL)
                                                { opt.BlendValue.Add(oCol.Name, oRow2[oCol]); }
                                            }
                                        }                                        
                                    }
                                }
                            }
                            // The first matching correlation ends the search for this block row.
                            break;
                        }
                    }
                }
            }

            return isValid;
        }
    }
}
