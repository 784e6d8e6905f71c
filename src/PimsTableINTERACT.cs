/*
 * Handles the INTERACT table, whose rows pair a quality with a material and whose columns name
 * materials. Row and column tags are split into fields while parsing. Validate maps those fields
 * to Quality and Material and drops rows whose material or quality is missing from BLNMIX or
 * BLNSPEC. It then adds missing rows and columns, makes mirrored cells agree, and removes empty
 * rows and columns. Generate reads the table together with BLNSPEC, BLNMIX and the model's
 * recursions, and writes equations, variables, linear terms and bilinear terms into pXLP for each
 * period.
 */
using System;
using System.Collections;
using Belnelia.SupplyChain.PIMS.PimsModelData;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.ManagedLIB;


namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableINTERACT : PimsTableStandard
    {
	
        public PimsTableINTERACT(PimsModel Model, System.Array Data)
			: base(Model, "INTERACT", Data)
        {
			ValidationReportGroupOrder = "96000";
        }

        protected PimsTableINTERACT() : base() { }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // The assignment must come before the base call so that m_Clone holds an instance of
            // this subclass while base.ReplicateTable runs.
            m_Clone = new PimsTableINTERACT();
            return base.ReplicateTable(replicaName);
        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            // Without extended tags, a row name longer than three characters is split into two
            // fields: its first three characters and the rest, so ABCDEF gives ABC and DEF. Names
            // of three characters or fewer get no fields here.
            if ((!MainModel.Settings.ExtendedTags) && pRow.Name.Length > 3)
            {
                pRow.Field.Add(pRow.Name.Substring(0, 3));
                pRow.Field.Add(pRow.Name.Substring(3));
            }
        }

        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            // Without extended tags, the whole column name is the column's only field.
            if (!MainModel.Settings.ExtendedTags)
                pCol.Field.Add(pCol.Name);
        }

        /// <summary>
        /// With qualMatlFormat true, a row's first field becomes its quality, its second field its
        /// material, and a column's field its material. With false, the two row fields are swapped
        /// and the column field becomes a quality. Each row needs at least two fields and each
        /// column one.
        /// </summary>
        public void AssignFieldsByFormat(bool qualMatlFormat)
        {
            if (qualMatlFormat)
            {
                foreach (PimsTableRow pRow in Rows)
                {
                    pRow.Quality.Add(pRow.Field[0]);
                    pRow.Material.Add(pRow.Field[1]);
                }
                foreach (PimsTableColumn pCol in Columns)
                {
                    pCol.Material.Value = pCol.Field[0];
                }
            }
            else
            {   // matl qual format
                foreach (PimsTableRow pRow in Rows)
                {
                    pRow.Material.Add(pRow.Field[0]);
                    pRow.Quality.Add(pRow.Field[1]);
                }
                foreach (PimsTableColumn pCol in Columns)
                {
                    pCol.Quality.Value = pCol.Field[0];
                }
            }
        }

        public override bool Validate()
        {
            bool ret = base.Validate();

            // An empty table keeps whatever result base.Validate gave, and none of the checks
            // below run.
            if (Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0)
                return ret;

            // Tags are always read as quality followed by material. From here on, row.Field[0] is
            // the quality, Field[1] the material, and a column name is a material.
            AssignFieldsByFormat(true);

            PimsTable matlProduced = m_ParentModel.BLNMIX;
            PimsTable matlBlendSpec = m_ParentModel.BLNSPEC;

            // BLNMIX and BLNSPEC must both have rows and columns. BLNMIX is checked first, so at
            // most one IDS_E265 message is raised, and the per-row checks below are then skipped.
            if (matlProduced.Rows.RowList.Count == 0 || matlProduced.Columns.ColumnList.Count == 0)
            {
                ret = false;
                PimsMessage pMessage = new PimsMessage("IDS_E265", new string[0], "", "",
                       new string[] { matlProduced.TableName });
                PimsSession.Singleton.PimsMessages.Add(pMessage);
            }
            else if (matlBlendSpec.Rows.RowList.Count == 0 || matlBlendSpec.Columns.ColumnList.Count == 0)
            {
                ret = false;
                PimsMessage pMessage = new PimsMessage("IDS_E265", new string[0], "", "",
                       new string[] { matlBlendSpec.TableName });
                PimsSession.Singleton.PimsMessages.Add(pMessage);
            }
            else
            {
                // Each row needs its material as a BLNMIX row and its quality as an N- or
                // X-prefixed BLNSPEC row. A row can fail both checks and get both messages.
                // Failing rows are removed by ClearDeletedRows.
                foreach (PimsTableRow pRow in Rows)
                {
                    if (matlProduced.Rows[pRow.Field[1]] == null)
                    {
                        ret = false;
                        PimsMessage pMessage = new PimsMessage("IDS_W651", new string[0], pRow.Name, "",
                            new string[] { pRow.Field[1], TableName });
                        PimsSession.Singleton.PimsMessages.Add(pMessage);
                        pRow.MarkRowForDelete = true;
                    }
                    if (matlBlendSpec.Rows[m_ParentModel.nameConcat(new string[] { "N", pRow.Field[0] })] == null
                        && matlBlendSpec.Rows[m_ParentModel.nameConcat(new string[] { "X", pRow.Field[0] })] == null)
                    {
                        ret = false;
                        PimsMessage pMessage = new PimsMessage("IDS_W652", new string[0], pRow.Name, "",
                            new string[] { pRow.Field[0], TableName });
                        PimsSession.Singleton.PimsMessages.Add(pMessage);
                        pRow.MarkRowForDelete = true;
                    }
                }
                ClearDeletedRows();
            }

            // Every material named by a row also becomes a column, so the mirroring step below can
            // find each row's own material as a column.
            foreach (PimsTableRow row in Rows)
            {
                string colName = row.Field[1];
                PimsTableColumn col = Columns[colName];
                if (col == null)
                    col = this.AddColumn(colName);
            }

            // Each filled cell requires a row for the same quality paired with the column's
            // material; for example, row QQQAAA with a value in column BBB requires row
            // nameConcat(QQQ, BBB). The names are collected first so that Rows is not changed
            // while it is being enumerated. Contains stops a name found from several cells from
            // being added twice.
            ArrayList addRowList = new ArrayList();
            foreach (PimsTableColumn col1 in Columns)
            {
                foreach (PimsTableRow row in Rows)
                {
                    if ((double)row[col1] != PimsTable.EMPTYVAL)
                    {
                        string newRowName = m_ParentModel.nameConcat(new string[] { row.Field[0], col1.Name });
                        if (Rows[newRowName] == null && !addRowList.Contains(newRowName))
                            addRowList.Add(newRowName);
                    }
                }
            }
            foreach (string rowName in addRowList)
                AddRow(rowName);

            // Makes the values symmetric within each quality. For row1 (quality q, material m) and
            // each other column n, the row for q and n must hold in column m the same value that
            // row1 holds in column n. Unequal pairs are both set to their average, with an empty
            // cell counted as zero, so 0.4 and an empty cell both become 0.2. The pair is met
            // again from row2's side, but by then the values match and nothing changes.
            foreach (PimsTableRow row1 in Rows)
            {
                PimsTableColumn col1 = Columns[row1.Field[1]];
                if (col1 != null)
                {
                    foreach (PimsTableColumn nCol in Columns)
                    {
                        if (nCol != col1)
                        {
                            foreach (PimsTableRow row2 in Rows)
                            {
                                if (row2.Field[0] != row1.Field[0]
                                    || row2.Field[1] != nCol.Name)
                                    continue;

                                double val1 = row2[col1];
                                double val2 = row1[nCol];
                                if (val1 != val2)
                                {
                                    if (val1 == PimsTable.EMPTYVAL)
                                        val1 = 0.0;
                                    if (val2 == PimsTable.EMPTYVAL)
                                        val2 = 0.0;

                                    double value = (val1 + val2) / 2.0;  // Average two entries...
                                    row1[nCol] = value;
                                    row2[col1] = value;
                                }
                            }
                        }
                    }
                }
            }

            // A row is marked for deletion when every cell is EMPTYVAL. Any filled cell clears the
            // mark, and the mark overwrites any earlier setting.
            foreach (PimsTableRow row1 in Rows)
            {
                bool found = true;
                foreach (PimsTableColumn nCol in Columns)
                {
                    if ((double)row1[nCol] != PimsTable.EMPTYVAL)
                        found = false;
                }
                row1.MarkRowForDelete = found;
            }

            // A column is marked the same way when no row has a filled cell in it.
            foreach (PimsTableColumn col1 in Columns)
            {
                bool found = true;
                foreach (PimsTableRow nRow in Rows)
                {
                    if ((double)nRow[col1] != PimsTable.EMPTYVAL)
                        found = false;
                }
                col1.MarkColForDelete = found;
            }

            ClearDeletedRowsAndColumns();

            return ret;
        }

        public override bool Generate()
        {
            string matlName = "";
            string qualName = "";
            string name = "";
            PimsRecursion currRcrsn;
            PimsRecursion rcrsn;
            XLPVariable xlpBlnd;
            XLPVariable xlpMatl = null;
            XLPEquation xlpEqn;
            bool hasSpecOrExcp;
            bool isExcpOverSpec;

            bool ret = base.Generate();

            PimsTable matlProduced = m_ParentModel.BLNMIX;

            if (Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0)
                return ret;

            // Each row's quality and material come from its two fields. PeriodContext is cleared
            // so the previous row's last period is not in effect here.
            foreach (PimsTableRow row in Rows)
            {
                m_ParentModel.PeriodContext = null;
                PimsTableRow matlSpecRow = null;

                qualName = row.Field[0];
                matlName = row.Field[1];

                // Pass 0 uses the N-prefixed BLNSPEC row for the quality, and pass 1 uses the
                // X-prefixed one. When pass 1 starts, matlSpecRow still holds the pass 0 result,
                // so isExcpOverSpec is true only when both rows exist. matlSpecRow is reset for
                // each INTERACT row.
                for (int BlendSpecType = 0; BlendSpecType < 2; BlendSpecType++)
                {
                    string specRowName = m_ParentModel.nameConcat(new string[] { "N", qualName });
                    isExcpOverSpec = false;
                    if (BlendSpecType > 0)
                    {
                        if (matlSpecRow != null)
                            isExcpOverSpec = true;
                        specRowName = m_ParentModel.nameConcat(new string[] { "X", qualName });
                    }

                    matlSpecRow = m_ParentModel.BLNSPEC.Rows[specRowName];
                    if (matlSpecRow == null)
                        continue;

                    foreach (PimsTableColumn col in matlSpecRow.SparseColumnEntries)
                    {
                        if (matlSpecRow[col] == PimsTable.EMPTYVAL)
                            continue;

                        // On the X pass, if the N row also has a value in this column,
                        // hasSpecOrExcp becomes false. The bilinear and complementarity terms
                        // below are then skipped for this column, while the equations and linear
                        // terms are still built.
                        hasSpecOrExcp = true;
                        if (BlendSpecType > 0
                            && isExcpOverSpec
                            && m_ParentModel.BLNSPEC.Rows[m_ParentModel.nameConcat(new string[] { "N", qualName })][col] != PimsTable.EMPTYVAL)
                            hasSpecOrExcp = false;

                        name = col.Name;
                        int period = 0;
                        foreach (PimsPeriod pp in m_ParentModel.Tags.PeriodTagList)
                        {
                            m_ParentModel.PeriodContext = pp;
                            // xlpEqn is only reassigned after the BLNMIX linear terms below, so
                            // those terms go into this R equation.
                            xlpEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat(
                                new string[] { "R", row.Name, name, pp.PeriodName, m_ParentModel.Name }));
                            xlpBlnd = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat(
                               new string[] { "BVBL", name, pp.PeriodName, m_ParentModel.Name }));
                            // The recursion for this row name and column supplies xlpMatl for the
                            // current period index.
                            currRcrsn = m_ParentModel.GetRecursion(row.Name, name);
                            if (currRcrsn != null)
                            {
                                xlpMatl = currRcrsn.GetXlpVar(m_ParentModel, period);
                                if (hasSpecOrExcp)
                                {
                                    m_ParentModel.AddBilinearTerm(xlpEqn, xlpBlnd, xlpMatl, 1.0);
                                    Model.AddComplementaritySet(xlpBlnd, xlpMatl);
                                }
                            }

                            PimsTableColumn matlProducedColumn = m_ParentModel.BLNMIX.Columns[name];
                            PimsTableRow matlProducedRow = m_ParentModel.BLNMIX.Rows[row.Field[1]];

                            // The rest runs only when BLNMIX has a value for this row's material
                            // in this column. Each filled cell of the INTERACT row adds a term on
                            // its material's B variable, with the cell value negated as the
                            // coefficient. This happens only when that material also has a BLNMIX
                            // value in this column.
                            if (matlProducedColumn != null && matlProducedRow != null
                                && matlProducedRow[matlProducedColumn] != PimsTable.EMPTYVAL)
                            {

                                foreach (PimsTableColumn matlSpecCol in row.SparseColumnEntries)
                                {
                                    if (row[matlSpecCol] != PimsTable.EMPTYVAL)
                                    {
                                        matlProducedRow = m_ParentModel.BLNMIX.Rows[matlSpecCol.Name];
                                        if (matlProducedColumn != null && matlProducedRow != null
                                            && matlProducedRow[matlProducedColumn] != PimsTable.EMPTYVAL)
                                        {
                                            xlpBlnd = m_ParentModel.pXLP.MakeAddReturnVariable(
                                                m_ParentModel.nameConcat(new string[] { "B", matlSpecCol.Name, name, pp.PeriodName, m_ParentModel.Name }));
                                            m_ParentModel.NewXLPLinearNonZero(xlpEqn,
                                                xlpBlnd, -row[matlSpecCol]);
                                        }
                                    }
                                }

                                // A second equation, named from the BLNSPEC row, receives the
                                // bilinear product of this row's material B variable and xlpMatl
                                // with coefficient -1.
                                xlpEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat(
                                    new string[] { matlSpecRow.Name, name, pp.PeriodName, m_ParentModel.Name }));
                                xlpBlnd = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat(
                                    new string[] { "B", matlName, name, pp.PeriodName, m_ParentModel.Name }));

                                if (currRcrsn != null && xlpMatl != null)
                                    m_ParentModel.AddBilinearTerm(xlpEqn, xlpBlnd, xlpMatl, -1.0);

                                // period advances only in this branch, so it counts the periods
                                // that reached here and is the index GetXlpVar receives on the
                                // next period.
                                period++;
                                if (hasSpecOrExcp)
                                {
                                    // When the quality itself has a recursion for this column, the
                                    // same bilinear product is subtracted from the quality's
                                    // existing R equation for this period.
                                    rcrsn = m_ParentModel.GetRecursion(qualName, name);
                                    if (rcrsn != null && currRcrsn != null && xlpBlnd != null && xlpMatl != null)
                                    {
                                        xlpEqn = m_ParentModel.pXLP.GetXLPEquation(m_ParentModel.nameConcat(
                                            new string[] { "R", qualName, name, pp.PeriodName, m_ParentModel.Name }));
                                        m_ParentModel.AddBilinearTerm(xlpEqn, xlpBlnd, xlpMatl, -1.0);

                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        public override bool IsToValidationReport
        {
            get
            {
                return true;
            }
        }
    }
}
