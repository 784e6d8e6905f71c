/*
 * Checks PSPAN rows and turns them into blend segment equations for periodic models; Validate and
 * Generate both return true at once when the main model is not periodic. Row names split into
 * stock, blend and an optional periodic key, and columns become period columns or the START and
 * END columns. Validate rebuilds the table from a replica, sorted by blend and key, stores START
 * and END as 1-based period positions, drops or flags failing rows and expands blend-stock rows
 * per BLNMIX stock. Generate reads those START and END values to link adjacent periods.
 */
using System;
using System.Collections;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData {
    /// <summary>
    /// Represents a PIMS table to specify blend segments (maximum ranges of spec values).
    /// </summary>
    [functionAttribute("Reading PSPAN table", "Parsing PSPAN table", "Error processing PSPAN table", "Done processing PSPAN table", "")]
    internal class PimsTablePSPAN : PimsTableStandard {
        /// <summary>
        /// internal constructor for PSPAN Table
        /// </summary>
        /// <param name="Model">The model this table is part of</param>
        /// <param name="Data">Table in array representation, processed at its incoming data</param>
        public PimsTablePSPAN(PimsModel Model, System.Array Data)
            : base(Model, "PSPAN", Data) {
        }
        protected PimsTablePSPAN() { }
        /// <summary>
        /// Places an empty PimsTablePSPAN in m_Clone before the base ReplicateTable call; Validate
        /// uses a replica to keep the rows it rebuilds.
        /// </summary>
        public override PimsTable ReplicateTable(string replicaName) {
            this.m_Clone = new PimsTablePSPAN();
            return base.ReplicateTable(replicaName);
        }
        /// <summary>
        /// Parse the row name as stock, blend and periodic name
        /// </summary>
        /// <param name="pRow"></param>
        public override void ParseRowTag(PimsTableRow pRow) {
            base.ParseRowTag(pRow);
            // Without extended tags the name is split by position: six or more characters give a
            // three-character stock and a three-character blend, and any further characters give
            // the periodic key, so "ABCDEF1" yields ABC, DEF and 1; shorter names add no fields
            // here.
            if (!this.MainModel.Settings.ExtendedTags) {
                if (pRow.Name.Length >= 6) {
                    pRow.Field.Add(pRow.Name.Substring(0, 3));
                    pRow.Field.Add(pRow.Name.Substring(3, 3));
                }
                if (pRow.Name.Length > 6)
                    pRow.Field.Add(pRow.Name.Substring(6));
            }
            // Once stock and blend are present, both become materials and a missing key is filled
            // with ".", so within this branch Field has an index 2 and User holds the key; a row
            // with a single field gets none of this.
            if (pRow.Field.Count > 1) {
                pRow.Material.Add(pRow.Field[0]);
                pRow.Material.Add(pRow.Field[1]);
                if (pRow.Field.Count == 2)
                    pRow.Field.Add(".");
                pRow.User.Value = pRow.Field[2]; // periodic key name
            }

        }

        public override void ParseColumnTag(PimsTableColumn pCol) {
            base.ParseColumnTag(pCol);
            // The column name is the field; START and END are marked through User and every other
            // column is taken as a period name through Period, which Validate uses to tell period
            // columns apart.
            pCol.Field.Add(pCol.Name);
            if (pCol.Field[0] == "START" || pCol.Field[0] == "END")
                pCol.User.Value = pCol.Field[0];
            else
                pCol.Period.Value = pCol.Field[0];
        }
        /// <summary>
        /// Semantic checks
        /// </summary>
        /// <returns>False if error(s) along the way</returns>
        public override bool Validate()
        {
            if (!this.m_ParentModel.MainModel.IsPeriodic)
            {
                return true;
            }
            bool result = base.Validate();
            if (Rows.RowList.Count == 0)
                return result;
            int num = 0; // number of columns that are not periods

            // The original rows and columns are kept in the PSPANORG replica while this table is
            // cleared and rebuilt with one column per period tag, in period order, then START and
            // END; the period columns thus hold indexes 0 to n-1, which the START/END derivation
            // below relies on.
            PimsTable saveTable = this.ReplicateTable("PSPANORG");
            
            this.Clear();
            foreach (PimsPeriod ptag in this.m_ParentModel.Tags.PeriodTagList)
            {
                this.AddColumn(ptag.Name);
            }

            this.AddColumn("START");
            this.AddColumn("END");

            // Each original column missing from the new layout is reported with IDS_W016 and its
            // values are lost; num counts them so a table with no usable column, including one
            // with no columns at all, is rejected below.
            foreach (PimsTableColumn ocol in saveTable.Columns)
            {
                PimsTableColumn col = this.Columns[ocol.Name];

                if (col == null)
                {
                    PimsMessage pm = new PimsMessage("IDS_W016", new string[0], "", ocol.Name, new string[] { ocol.Name });
                    PimsSession.Singleton.PimsMessages.Add(pm);
                    result = false;
                    num++;
                }
            }

            if (num == saveTable.Columns.ColumnList.Count)
            {
                PimsMessage pm1 = new PimsMessage("IDS_W116", new string[0], "", "", new string[0]);
                PimsSession.Singleton.PimsMessages.Add(pm1);
                return false;
            }
            // Each pass picks the unused original row whose blend plus key text sorts lowest,
            // copies it and marks it used, so rebuilt rows come out ordered by blend and key with
            // equal groups adjacent, which the duplicate check further down needs. The search
            // starts from "zzz.", so a row whose text does not sort below it is never copied.
            do
            {
                string mintag = "zzz.";
                bool gettingmin = true;
                PimsTableRow minrow = null;
                foreach (PimsTableRow otherrow in saveTable.Rows)
                {
                    if (!otherrow.MarkRowForDelete && String.Compare(otherrow.Field[1] + otherrow.Field[2], mintag)  < 0)
                    {
                        gettingmin = false;
                        mintag = otherrow.Field[1] + otherrow.Field[2];
                        minrow = otherrow;
                    }
                }
                // Nothing left to pick: an empty rebuilt table is an error (IDS_S235_1), otherwise
                // the loop ends.
                if (gettingmin)
                {
                    if (Rows.RowList.Count == 0)
                    {
                        PimsMessage pm = new PimsMessage("IDS_S235_1", new string[0], "", "", new string[0]);
                        PimsSession.Singleton.PimsMessages.Add(pm);
                        return false;
                    }
                    break;
                }
                PimsTableRow row = this.AddRow(minrow.Name, minrow.Text);
                // Values are copied by column name, and only for columns of the new layout.
                foreach (PimsTableColumn thiscol in this.Columns)
                {
                    row[thiscol.Name] = minrow[thiscol.Name];
                }
                // A row with no periodic key and no period value is treated as spanning all
                // periods: every column, START and END included, is set to 1, and the derivation
                // below then gives START 1 and END equal to the number of periods.
                if (row.User.Value == ".")
                {
                    bool allempty = true;
                    foreach (PimsTableColumn col1 in this.Columns)
                    {
                        if (col1.Period.Value == null)
                            continue;
                        if (row[col1] != PimsTable.EMPTYVAL)
                        {
                            allempty = false;
                            break;
                        }
                    }
                    if (allempty)
                    {
                        foreach (PimsTableColumn col1 in this.Columns)
                            row[col1] = 1;
                    }
                }
                // first and last are the positions, counting period columns only, of the first and
                // last non-empty period value; since period columns come first, a position is also
                // the column index used below.
                int index = 0;
                int first = -1;
                int last = -1;
                foreach (PimsTableColumn col1 in this.Columns)
                {
                    if (col1.Period.Value != null)
                    {
                        if (row[col1] != PimsTable.EMPTYVAL)
                        {
                            if (first == -1)
                                first = index;
                            last = index;
                        }
                        index++;
                    }
                }
                // Every period between first and last needs a value; the first gap raises one
                // IDS_W084 for the row. START and END are 1-based, so with four periods and values
                // only in the second and third, START is 2 and END is 3. A row with no period
                // values keeps the START and END it was copied with.
                if (first >= 0)
                {
                    for (int i = first; i <= last; i++)
                    {
                        PimsTableColumn col1 = (PimsTableColumn)this.Columns.ColumnList[i];
                        if (row[col1] == PimsTable.EMPTYVAL)
                        {
                            PimsMessage pm = new PimsMessage("IDS_W084", new string[0], row.Name, this.Columns.ColumnList[i].ToString(), new string[] { row.Name });
                            PimsSession.Singleton.PimsMessages.Add(pm);
                            result = false;
                            break;
                        }
                    }
                    row["START"] = first + 1;
                    row["END"] = last + 1;
                }
                // Marks the original row so the search above skips it on the next pass.
                minrow.MarkRowForDelete = true;
            }
            while (true);

            bool minspc = false;
            int lostblends = 0; // number of rejected blends

            string lastname = "";
            // firstrow is replaced whenever a new blend-and-key group begins; later rows of the
            // group are compared to it.
            PimsTableRow firstrow = (PimsTableRow)this.Rows.RowList[0];

            foreach (PimsTableRow row in this.Rows)
            {
                if (!row.MarkRowForDelete)
                {

                    // An empty or non-positive START means no segment, and START equal to END
                    // covers one period and gives Generate no adjacent pair, so both kinds of row
                    // are dropped without a message.
                    if (row["START"] == PimsTable.EMPTYVAL || row["START"] <= 0)
                    {
                        row.MarkRowForDelete = true;
                        continue;
                    }

                    if (row["START"] == row["END"])    // Ignore segments where START = END
                    {
                        row.MarkRowForDelete = true;
                        continue;
                    }

                    if (row.Field[0] == this.Model.Keys[(int)ModelKeyValues.BLENDSTOCK])
                    {
                        minspc = true;
                    }

                    // The blend part must be a known material of specification blend type;
                    // otherwise IDS_W083 is raised and the row dropped.
                    PimsMaterial mat = this.m_ParentModel.Tags.Materials(row.Field[1]);

                    if (mat == null || mat.BlendType != BlendType.Specification)
                    {
                        PimsMessage pm = new PimsMessage("IDS_W083", new string[] { "BLNMIX" }, row.Name, "", new string[] { row.Name });
                        PimsSession.Singleton.PimsMessages.Add(pm);
                        result = false;
                        lostblends++;
                        row.MarkRowForDelete = true;
                        continue;
                    }

                    // A row whose Period tag names a model period is reported once with IDS_E268
                    // but kept.
                    foreach (PimsPeriod ptag in this.m_ParentModel.Tags.PeriodTagList)
                        if (row.Period.Value != null && (row.Period.Value == ptag.Name))
                        {
                            PimsMessage pm = new PimsMessage("IDS_E268", new string[] { "PERIODS" }, row.Name, "", new string[] { row.Name, row.Period.Value });
                            PimsSession.Singleton.PimsMessages.Add(pm);
                            result = false;
                            break;
                        }

                    string thisname = row.Field[1];
                    if (row.Field.Count == 3)
                        thisname += row.Field[2];
                    // Rows sharing blend and key must match the group's first row in every column;
                    // the first differing column raises IDS_E267, and the row is still kept.
                    if (thisname != lastname)
                    {
                        lastname = thisname;
                        firstrow = row;
                    }
                    else
                    {
                        foreach (PimsTableColumn col in this.Columns)
                        {
                            if (row[col] != firstrow[col])
                            {
                                PimsMessage pm = new PimsMessage("IDS_E267", new string[] { this.TableName }, row.Name, col.Name, new string[] { row.Name, firstrow.Name });
                                PimsSession.Singleton.PimsMessages.Add(pm);
                                result = false;
                                break;
                            }
                        }

                    }

                    // An ordinary stock needs a value in BLNMIX at the row named after the stock
                    // and the column named after the blend; a missing BLNMIX row or empty cell
                    // drops the row with IDS_W083.
                    if (row.Field[0] != this.Model.Keys[(int)ModelKeyValues.BLENDSTOCK])
                    {
                        double weight = PimsTable.EMPTYVAL;
                        PimsTableRow BLNMIXRow = m_ParentModel.BLNMIX.Rows[row.Field[0]];
                        if (BLNMIXRow != null)
                            weight = BLNMIXRow[row.Field[1]];

                        if (weight == PimsTable.EMPTYVAL)
                        {
                            PimsMessage pm = new PimsMessage("IDS_W083", new string[] { "BLNMIX" }, row.Name, "", new string[] { row.Name });
                            PimsSession.Singleton.PimsMessages.Add(pm);
                            result = false;
                            lostblends++;
                            row.MarkRowForDelete = true;
                            continue;
                        }
                    }

                }
            }
            this.ClearDeletedRows();
            // The table is rejected when no rows remain after deleted rows are cleared, for
            // example when every blend was lost.
            if (Rows.RowList.Count == 0)
            {
                PimsMessage pm = new PimsMessage("IDS_W116", new string[0], "", "", new string[0]);
                PimsSession.Singleton.PimsMessages.Add(pm);
                return false;
            }
            // Each pass takes the first remaining BLENDSTOCK row, collects every BLNMIX row name
            // with a value in that row's blend column, marks the row for deletion and adds one
            // copy per name, named stock plus blend plus key: BLNMIX rows AAA and BBB with blend
            // XYZ and key 1 give AAAXYZ1 and BBBXYZ1. The loop ends when no unmarked BLENDSTOCK
            // row remains.
            if (minspc)        // munge BLNSPC into materials
            {
                do
                {
                    ArrayList matnames = new ArrayList();
                    PimsTableRow spcrow = null;
                    foreach (PimsTableRow row in this.Rows)
                    {
                        if (!row.MarkRowForDelete && row.Field[0] == this.Model.Keys[(int)ModelKeyValues.BLENDSTOCK])
                        {
                            foreach (PimsTableRow mixrow in m_ParentModel.BLNMIX.Rows)
                            {
                                if (mixrow[row.Field[1]] != PimsTable.EMPTYVAL)
                                    matnames.Add(mixrow.Name);
                            }
                            spcrow = row;
                            row.MarkRowForDelete = true;
                            break;
                        }

                    }
                    if (spcrow == null)
                    {
                        break;                          // no more BLNSPC stocks in PSPAN
                    }

                    foreach (String matname in matnames)
                    {
                        PimsTableRow newrow = this.AddRow(matname + spcrow.Field[1] + spcrow.Field[2], spcrow.Text);
                        foreach (PimsTableColumn col in this.Columns)
                            newrow[col.Name] = spcrow[col.Name];
                    }
                }
                while (true);

                this.ClearDeletedRows();
            }
            // A stock that is also a VPOOL row raises IDS_E026 and fails validation, but the row
            // stays in the table.
            if (m_ParentModel.HaveTable("VPOOL"))
            {
                foreach (PimsTableRow row in this.Rows)
                {
                    PimsTableRow vpoolrow = m_ParentModel.VPOOL.Rows[row.Field[0]];
                    if (vpoolrow != null)
                    {
                        PimsMessage pm = new PimsMessage("IDS_E026", new string[] { this.TableName, "VPOOL" }, row.Name, "", new string[] { row.Field[0] });
                        PimsSession.Singleton.PimsMessages.Add(pm);
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Generate Blend Segment(s)
        /// For each row of the table PSPAN and each pair of adjacent periods in the segment,
        /// add the equation terms linking the blend stock between the periods.
        /// </summary>
        /// <returns></returns>
        public override bool Generate()
        {
            if (!m_ParentModel.MainModel.IsPeriodic)
            {
                return true;
            }
            bool result = base.Generate();
            if (this.Rows.RowList.Count == 0 && this.Columns.ColumnList.Count == 0)
                return result;
            double pspenalty = this.MainModel.Settings.PSPANPENALTY;
            foreach (PimsTableRow row in this.Rows)
            {
                PimsMaterial stockmat = m_ParentModel.Tags.Materials(row.Field[0]);
                if (stockmat == null)
                    continue;
                PimsMaterial blendmat = m_ParentModel.Tags.Materials(row.Field[1]);
                if (blendmat == null || blendmat.BlendType != BlendType.Specification)
                    continue;
                double start = row["START"];
                double end = row["END"];
                // START and END are 1-based positions in the period list, so thisperiod is the
                // later period of each adjacent pair: START 2 and END 4 give 2 and 3, linking the
                // second period to the third and the third to the fourth.
                if (start != PimsTable.EMPTYVAL && end != PimsTable.EMPTYVAL)
                {
                    int first = (int)start;
                    int last = (int)end;
                    for (int thisperiod = first; thisperiod < last; thisperiod++)
                    {
                        PimsPeriod prev = m_ParentModel.Tags.PeriodTagList[thisperiod - 1];
                        PimsPeriod present = m_ParentModel.Tags.PeriodTagList[thisperiod];
                        //Action: blend stock in blend segment

                        //equation containing weighted average of blend and stock property
                        string eqname = m_ParentModel.nameConcat("E", row.Field[0], row.Field[1], prev.Name, m_ParentModel.Name);
                        XLPEquation qeq = m_ParentModel.pXLP.GetXLPEquation(eqname);
                        
                        string varname = m_ParentModel.nameConcat("B", row.Field[0], row.Field[1], prev.Name, m_ParentModel.Name);
                        XLPVariable stockvar = m_ParentModel.pXLP.MakeAddReturnVariable(varname);
                        varname = m_ParentModel.nameConcat("BVBL", row.Field[1], present.Name, m_ParentModel.Name);
                        XLPVariable blendvar = m_ParentModel.pXLP.MakeAddReturnVariable(varname);
                        // The equation gets B(stock,blend,prev) times BVBL(blend,present) with +1
                        // and B(stock,blend,present) times BVBL(blend,prev) with -1, the cross
                        // products of the stock and blend variables of the two periods.
                        m_ParentModel.pXLP.AddBilinearTerm(qeq, stockvar, blendvar, 1);

                        varname = m_ParentModel.nameConcat("B", row.Field[0], row.Field[1], present.Name, m_ParentModel.Name);
                        stockvar = m_ParentModel.pXLP.MakeAddReturnVariable(varname);
                        varname = m_ParentModel.nameConcat("BVBL", row.Field[1], prev.Name, m_ParentModel.Name);
                        blendvar = m_ParentModel.pXLP.MakeAddReturnVariable(varname);
                        m_ParentModel.pXLP.AddBilinearTerm(qeq, stockvar, blendvar, -1);


                        //Constrain: deviation from segment value

                        eqname = m_ParentModel.nameConcat("Epenrow", prev.Name, m_ParentModel.Name);
                        // The penalty row is named by the earlier period only, so every row and
                        // pair sharing that period adds its deviation variables to the same row.
                        XLPEquation eq_pen_row = m_ParentModel.pXLP.GetXLPEquation(eqname);

                        //positive deviation
                        varname = m_ParentModel.nameConcat("u", row.Field[0], row.Field[1], prev.Name, m_ParentModel.Name);
                        // The u and d variables enter the linking equation with +1 and -1, so
                        // either can absorb a mismatch, and each carries -pspenalty in the penalty
                        // row.
                        XLPVariable devvar = m_ParentModel.pXLP.MakeAddReturnVariable(varname);
                        m_ParentModel.NewXLPLinearNonZero(qeq, devvar, 1);
                        m_ParentModel.NewXLPLinearNonZero(eq_pen_row, devvar, -pspenalty);

                        //negative deviation
                        varname = m_ParentModel.nameConcat("d", row.Field[0], row.Field[1], prev.Name, m_ParentModel.Name);
                        devvar = m_ParentModel.pXLP.MakeAddReturnVariable(varname);
                        m_ParentModel.NewXLPLinearNonZero(qeq, devvar, -1);
                        m_ParentModel.NewXLPLinearNonZero(eq_pen_row, devvar, -pspenalty);

                    }
                }
            }
            return result;
        }
    }
}
