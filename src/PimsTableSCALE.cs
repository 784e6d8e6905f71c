/*
 * Builds the SCALE table, which turns its PENALTY column into penalty terms in the solver model
 * and its SCALE column into a per-row scaling map on the parent model. The constructor hands the
 * name "SCALE" and the raw data to the standard loader, which calls LoadSystemKeys and then this
 * class's tag parsers. Generate runs the base generation first. It then pairs each row, for each
 * period, with BLNSPEC rows under an X and an N prefix, and ties penalty variables to their spec
 * equations, to a penalty row equation and, through a penalty column variable, to an objective
 * equation. Validate warns about rows whose PENALTY is zero.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableSCALE : PimsTableStandard
    {
        /// <summary>
        /// The base constructor calls LoadSystemKeys before loading Data, so the key map below is
        /// filled before ParseColumnTag looks names up in it.
        /// </summary>
        public PimsTableSCALE(PimsModel Model, Array Data)
            : base(Model, "SCALE", Data)
        {
                  
        }
        /// <summary>
        /// Empty instance for ReplicateTable; the base replication fills it.
        /// </summary>
        protected PimsTableSCALE()
            : base()
        {
        }
        public override PimsTable ReplicateTable(string replicaName)
        {
            // Setting m_Clone first matters: PimsTableStandard.ReplicateTable makes a plain
            // PimsTableStandard only when m_Clone is null, so without this the replica would lose
            // the SCALE overrides.
            m_Clone=new PimsTableSCALE();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Maps the key text at each listed index of the parent model's Keys to that index, so
        /// ParseColumnTag can spot system columns and store the index as ColumnTypeCode.
        /// </summary>
        public override void LoadSystemKeys()
        {
            ArrayList KeyList = new ArrayList();
            KeyList.Add(68);
            KeyList.Add(23);
            KeyList.Add(22);
            KeyList.Add(56);
            KeyList.Add(72);
            
           foreach(int Item in KeyList)
           {
               systemColumnKeys.Add(m_ParentModel.Keys[Item],Item) ;
           }

        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            // The base call clears tags and, with extended tags on, splits the row name on ':'
            // into Field.
            base.ParseRowTag(pRow);
            
            // With extended tags the first ':'-separated part becomes the quality, for example row
            // "A:B" gives quality "A"; otherwise the whole name is appended as the only field and
            // used.
            if (MainModel.Settings.ExtendedTags)
            {
                pRow.Quality.Value = pRow.Field[0];
            }
            else
            {
                pRow.Field.Add(pRow.Name);
                pRow.Quality.Value = pRow.Field[0];
            }
        }

        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            // Column names are matched against the system keys by their first ':' part with
            // extended tags and by the whole name otherwise; unmatched columns keep no system key
            // and only get their name as a field.
            base.ParseColumnTag(pCol);

            if (MainModel.Settings.ExtendedTags)
            {
                if (systemColumnKeys.ContainsKey(pCol.Field[0]))
                {
                    pCol.SystemKey.Value = pCol.Field[0];
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                }
            }
            else
            {
                if (systemColumnKeys.ContainsKey(pCol.Name))
                {
                    pCol.Field.Add(pCol.Name);
                    pCol.SystemKey.Value = pCol.Name;
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                }
                else
                {
                    pCol.Field.Add(pCol.Name);
                }
            }
        }

        public override bool Generate()
        {
            // A global model that is its own main model is skipped entirely, returning true
            // without running the base generation.
            if (this.m_ParentModel.IsGlobal && this.m_ParentModel == this.m_ParentModel.MainModel)
                return true;
            // Blending penalties count only when penalty breakers are applied and either spec
            // penalties are listed or the setting is on; they let rows with an empty PENALTY still
            // produce terms.
            bool BlendingPenalties = false;
            if (Model.MainModel.ApplyPenaltyBreakers)
            {
                if (MainModel.BlendSpecPenalties.Count > 0 || Model.MainModel.Settings.BlendingPenaltiesOn == true)
                    BlendingPenalties = true;
            }
            XLPVariable PenVar;
            XLPEquation ConstraintEqn;
            PimsTable Blendspec = Model.GetTable("BLNSPEC");

            // The base runs first; a table with no rows and no columns returns its result without
            // touching ROWSCALING.
            bool Retval =base.Generate();
            if (this.Rows.RowList.Count == 0 && this.Columns.ColumnList.Count == 0)
            {
                return Retval;
            }

            // ROWSCALING is replaced on every Generate, so values from an earlier run are dropped;
            // only the SCALE branch below refills it.
            m_ParentModel.ROWSCALING = new Dictionary<string, double>();
            foreach (PimsTableColumn Col in Columns.ColumnList)
                if (Col.Name == "PENALTY")
                    foreach (PimsTableRow Row in Rows.RowList)
                    {
                        // A row with no PENALTY entry is skipped unless blending penalties are on.
                        if (Row[Col] == PimsTable.EMPTYVAL && !BlendingPenalties)
                        {
                            continue;
                        }
                        // Counts periods to pick ObjEqns[periodNum + 1] in the periodic branch;
                        // the static branch uses ObjEqns[0] instead.
                        int periodNum = 0;
                        foreach (PimsPeriod p in this.Model.Tags.PeriodTagList)
                        {
                            // The model's period context is left set to the last period after the
                            // loop ends.
                            Model.PeriodContext = p;
                            // Two passes: plus 0 uses prefix X and gives the penalty variable
                            // coefficient +1 in its spec equation, plus 1 uses N and gives -1.
                            for (int plus = 0; plus < 2; plus++)
                            {
                                string Prefix = "X";
                                if (plus == 1)
                                    Prefix = "N";
                                {
                                    string RowName = Row.Name;
                                    // The BLNSPEC row is found by joining the prefix and row name
                                    // with nameConcat; periodic models fall back to a name that
                                    // also carries the period.
                                    PimsTableRow BlendspecRow = Model.BLNSPEC.Rows[Model.nameConcat(Prefix, Row.Name)];
                                    // If it can not find one with existing method and this is Periodic, try this for versioning support
                                    if (m_ParentModel.IsPeriodic && BlendspecRow == null)
                                        BlendspecRow = Model.BLNSPEC.Rows[Model.nameConcat(Prefix, Row.Name, p.PeriodName)];

                                    if (BlendspecRow != null)
                                    {
                                        
                                        // Each sparse entry of the spec row is its own spec, with
                                        // its own penalty variable and equation named from row,
                                        // spec column, period and model.
                                        foreach (PimsTableColumn SpecCol in BlendspecRow.SparseColumnEntries)
                                        {
                                            // With an empty PENALTY the entry is kept only if the
                                            // blending setting is on or the name built from the
                                            // spec row's first two fields and the spec column is
                                            // listed in BlendSpecPenalties.
                                            if (Row[Col] == PimsTable.EMPTYVAL && !Model.MainModel.Settings.BlendingPenaltiesOn && !ContainBlendSpecPenalty(m_ParentModel.nameConcat(BlendspecRow.Field[0], BlendspecRow.Field[1]), SpecCol.Name))
                                                continue;
                                            
                                            if (Model.IsPeriodic)
                                            {
                                                PenVar = Model.pXLP.GetXLPVariable(Model.nameConcat(Prefix.ToLower(), Row.Name, SpecCol.Name, p.Name, m_ParentModel.Name));
                                                ConstraintEqn = Model.pXLP.GetXLPEquation(Model.nameConcat(Prefix, Row.Name, SpecCol.Name, p.Name, m_ParentModel.Name));
                                                if (Prefix.StartsWith("X", false, m_ParentModel.englishCulture))
                                                    Model.NewXLPLinearNonZero(ConstraintEqn, PenVar, 1);
                                                else
                                                    Model.NewXLPLinearNonZero(ConstraintEqn, PenVar, -1);
                                                // The per-period penalty row collects every penalty
                                                // variable weighted by minus its penalty factor.
                                                ConstraintEqn = Model.pXLP.GetXLPEquation(Model.nameConcat("Epenrow", p.Name, m_ParentModel.Name));
                                                // with new export XLP, row based penalty factor (at SCALE table) won't be exported if Scale is empty, that meant equation is not exist
                                                if (Row[Col] != PimsTable.EMPTYVAL)
                                                    Model.NewXLPLinearNonZero(ConstraintEqn, PenVar, -Row[Col]);
                                                else if (BlendingPenalties)
                                                {
                                                    // using blendspec's VAL if SCALE is empty but blending violation penalty applied on.
                                                    // Also consider if blendspec's val is empty, then its max value which got from same column.
                                                    double maxVal = GetMaxBlendSpecValue(BlendspecRow, SpecCol);
                                                    // An empty or non-positive maximum falls back to 1
                                                    // so the division stays positive; with
                                                    // BlendingPenalty 100 and a maximum of 4 the
                                                    // coefficient is -25, with a maximum of 0 it is
                                                    // -100.
                                                    if (maxVal == PimsTable.EMPTYVAL || maxVal <= 0)
                                                        maxVal = 1;
                                                    Model.NewXLPLinearNonZero(ConstraintEqn, PenVar, -MainModel.Settings.BlendingPenalty / maxVal);
                                                }
                                                // The penalty column variable is made once per
                                                // period and model; only on first creation does it
                                                // get +1 in the penalty row and -1 in the objective,
                                                // so later specs do not repeat that link.
                                                PenVar = Model.pXLP.FindVariableObject(Model.nameConcat("Epencol", p.Name, m_ParentModel.Name));
                                                if (PenVar == null)
                                                {
                                                    PenVar = Model.pXLP.NewXLPVariable(Model.nameConcat("Epencol", p.Name, m_ParentModel.Name));
                                                    Model.NewXLPLinearNonZero(ConstraintEqn, PenVar, 1);
                                                    ConstraintEqn = this.MainModel.ObjEqns[periodNum + 1];
                                                    Model.pXLP.NewXLPLinearNonZero(ConstraintEqn, PenVar, -1);
                                                }
                                            }
                                            else
                                            {
                                                // Same wiring as the periodic branch, with names
                                                // that leave out the period.
                                                PenVar = Model.pXLP.GetXLPVariable(Model.nameConcat(Prefix.ToLower(), Row.Name, SpecCol.Name, m_ParentModel.Name));
                                                ConstraintEqn = Model.pXLP.GetXLPEquation(Model.nameConcat(Prefix, Row.Name, SpecCol.Name, m_ParentModel.Name));
                                                if (Prefix.StartsWith("X", false, m_ParentModel.englishCulture))
                                                    Model.NewXLPLinearNonZero(ConstraintEqn, PenVar, 1);
                                                else
                                                    Model.NewXLPLinearNonZero(ConstraintEqn, PenVar, -1);
                                                ConstraintEqn = this.Model.pXLP.GetXLPEquation(Model.nameConcat("Epenrow", m_ParentModel.Name));
                                                // with new export XLP, row based penalty factor (at SCALE table) won't be exported if Scale is empty, that meant equation is not exist
                                                if (Row[Col] != PimsTable.EMPTYVAL)
                                                    Model.NewXLPLinearNonZero(ConstraintEqn, PenVar, -Row[Col]);
                                                else if (BlendingPenalties)
                                                {
                                                    // using blendspec's VAL if SCALE is empty but blending violation penalty applied on.
                                                    double val = BlendspecRow[SpecCol];
                                                    // The static branch divides by the spec row's own
                                                    // value, not the column maximum; empty or
                                                    // non-positive becomes 1.
                                                    if (val == PimsTable.EMPTYVAL || val <= 0)
                                                        val = 1;
                                                    Model.NewXLPLinearNonZero(ConstraintEqn, PenVar, -MainModel.Settings.BlendingPenalty / val);
                                                }
                                                PenVar = Model.pXLP.FindVariableObject(Model.nameConcat("Epencol", m_ParentModel.Name));
                                                if (PenVar == null)
                                                {
                                                    PenVar = Model.pXLP.NewXLPVariable(Model.nameConcat("Epencol", m_ParentModel.Name));
                                                    Model.NewXLPLinearNonZero(ConstraintEqn, PenVar, 1);
                                                    // Static models put the penalty into the main
                                                    // model's first objective equation.
                                                    ConstraintEqn = this.Model.MainModel.ObjEqns[0];
                                                    Model.MainModel.pXLP.NewXLPLinearNonZero(ConstraintEqn, PenVar, -1);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            periodNum++;
                        }
                    }
                else if (Col.Name == "SCALE")
                    foreach (PimsTableRow Row in Col.SparseRowEntries)
                    {
                        // Each row with a SCALE entry maps its name to that value; Dictionary.Add
                        // throws on a repeated key.
                        m_ParentModel.ROWSCALING.Add(Row.Name, Row["SCALE"]);
                    }
            return Retval;
        }

        public override bool Validate()
        {
            // Each row with a PENALTY of exactly zero adds warning IDS_W923; the result of the
            // base validation is returned unchanged.
            bool Retval = base.Validate();

            foreach (PimsTableRow Row in this.Rows)
            {
                if (Row["PENALTY"] == 0)
                {
                    PimsMessage msg = new PimsMessage("IDS_W923", new String[] { }, Row.Name, "", new String[] { Row.Name, "SCALE" });
                    PimsSession.Singleton.PimsMessages.Add(msg);
                }
            }
            return Retval;
        }

        /// <summary>
        /// Builds the key from strRow, strBlend and the parent model name and checks it against the
        /// main model's BlendSpecPenalties.
        /// </summary>
        private bool ContainBlendSpecPenalty(string strRow, string strBlend)
        {
            string Blend = m_ParentModel.nameConcat(strRow, strBlend, m_ParentModel.Name);
            if (MainModel.BlendSpecPenalties.Contains(Blend))
                return true;
            return false;
        }

        // This function get maximum value from blendspec using same column as SCALE table.
        // Blendspec likely 2 primary rows for each row, we get its max value as penalty factor.
        private double GetMaxBlendSpecValue(PimsTableRow pRow, PimsTableColumn pCol)
        {
            // Starts from pRow's own value and raises it to any larger value in the same column on
            // a row sharing pRow's second field; with XR at 3 and NR at 5 sharing that field the
            // result is 5.
            double maxVal = pRow[pCol];
            if (pCol != null)
            {
                foreach (PimsTableRow row in pCol.SparseRowEntries)
                {
                    if (row.Field[1] == pRow.Field[1] && row[pCol] > maxVal)
                        maxVal = row[pCol];
                }
            }

            return maxVal;
        }
    }
}
