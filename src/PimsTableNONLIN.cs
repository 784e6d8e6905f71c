/*
 * Builds piecewise nonlinear links between model rows and activity columns from curves stored as
 * row pairs in the CURVE table. LoadSystemKeys fills the keyword map that ParseRowTag uses to
 * split row names into a keyword and material, quality, user, capacity, utility, period or plant
 * tags. ParseColumnTag splits column names into a table prefix and a column tag. Validate drops
 * entries with unknown links, checks each CURVE row pair and checks curve numbers against the
 * table size. Generate adds, per nonzero entry and period, a new equation and variable tied in by
 * a bilinear term and a curve.
 */
using System;
using ManagedLIB;
using System.Collections;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    internal class PimsTableNONLIN : PimsTableStandard
    {
        public PimsTableNONLIN(PimsModel Model, Array Data)
            : base(Model, "NONLIN", Data)
        {
            return;
        } // PimsTableNONLIN

        protected PimsTableNONLIN()
            : base()
        {
            return;
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // copy over any reconstruction information
            m_Clone = new PimsTableNONLIN();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Row keywords are mapped to integer codes, which ParseRowTag stores as the row type code
        /// and switches on.
        /// </summary>
        public override void LoadSystemKeys()
        {
            // this table has different keywords depending on the solver
            // set the appropriate keywords and create a table of system keys
            ArrayList temp = new ArrayList();

            temp.Add((int)SysKeys.rProcFlow);
            temp.Add((int)SysKeys.rPurcin);
            temp.Add((int)SysKeys.rLevel);
            temp.Add((int)SysKeys.rMakegas);
            temp.Add((int)SysKeys.rUnitUtil);
            temp.Add((int)SysKeys.rCCAP);
            temp.Add((int)SysKeys.rUBAL);
            temp.Add((int)SysKeys.rVBAL);
            temp.Add((int)SysKeys.rWBAL);
            temp.Add((int)SysKeys.rE);
            temp.Add((int)SysKeys.rMinObj);
            temp.Add((int)SysKeys.rComponent);
            temp.Add((int)SysKeys.rObjFn);

            foreach (int i in temp)
            {
                systemRowKeys.Add(m_ParentModel.Keys[i], i);
            }

            // add LPSTUDIO keys as system keys
            systemRowKeys.Add(m_ParentModel.KeyTable.LPColumnPrefixTable[(int)LPStudioFxns_Keywords.bHardMinPool], 
                (int)LPStudioFxns_Keywords.bHardMinPool);
            // The two pool keywords come from the LP column prefix table and keep their
            // LPStudioFxns_Keywords values as codes; since those values share one switch with the
            // SysKeys codes in ParseRowTag, they must differ from all of them or the case labels
            // would clash.
            systemRowKeys.Add(m_ParentModel.KeyTable.LPColumnPrefixTable[(int)LPStudioFxns_Keywords.bHardMaxPool],
                (int)LPStudioFxns_Keywords.bHardMaxPool);

        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            if (MainModel.Settings.ExtendedTags)
            {
                // In extended mode field 0 is the keyword, and each case reads fixed field
                // positions: two fields for most keywords, three for the balance, rMinObj,
                // rComponent and rObjFn rows, with an optional extra field for rCCAP (third) and
                // rE (fourth).
                pRow.SystemKey.Value = pRow.Field[0];
                object o = systemRowKeys[pRow.SystemKey.Value];
                // A keyword not in the map leaves the row type and tags untouched.
                if (o != null)
                {
                    pRow.RowTypeCode = (int)o;
                    switch ((int)o)
                    {
                        case (int)SysKeys.rProcFlow:
                        case (int)SysKeys.rPurcin:
                        case (int)SysKeys.rLevel:
                            pRow.Material.Add(pRow.Field[1]);
                            break;
                        case (int)SysKeys.rMakegas:
                            pRow.Utility.Add(pRow.Field[1]);
                            break;
                        case (int)SysKeys.rVBAL:
                        case (int)SysKeys.rUBAL:
                        case (int)SysKeys.rWBAL:
                            pRow.User.Add(pRow.Field[1]);
                            pRow.User.Add(pRow.Field[2]);
                            break;
                        case (int)SysKeys.rMinObj:
                        case (int)SysKeys.rComponent:
                            pRow.Quality.Add(pRow.Field[1]);
                            pRow.Material.Add(pRow.Field[2]);
                            break;
                        case (int)SysKeys.rCCAP:
                            pRow.Capacity.Add(pRow.Field[1]);
                            // A third field on a capacity row, when present, becomes an extra user
                            // tag.
                            if (pRow.Field.Count == 3)
                            {
                                pRow.User.Add(pRow.Field[2]);
                            }
                            break;
                        case (int)SysKeys.rUnitUtil:
                        case (int)LPStudioFxns_Keywords.bHardMinPool:
                        case (int)LPStudioFxns_Keywords.bHardMaxPool:
                            pRow.User.Add(pRow.Field[1]);
                            break;
                        case (int)SysKeys.rObjFn:
                            pRow.Quality.Add(pRow.Field[1]);
                            pRow.Material.Add(pRow.Field[2]);
                            break;
                        // For E rows field 1 is a user tag and field 2 an added system key, with
                        // an optional fourth field as a second user tag.
                        case (int)SysKeys.rE:
                            pRow.User.Add(pRow.Field[1]);
                            pRow.SystemKey.Add(pRow.Field[2]);
                            if (pRow.Field.Count == 4)
                            {
                                pRow.User.Add(pRow.Field[3]);
                            }
                            break;
                    }
                }
            }
            else
            {
                string temp;
                string rowKwd = pRow.Name;
                // The first keyword in the map's enumeration order that begins the name
                // (case-sensitive, English culture) is taken and the loop stops; the remainder
                // after it drives the split below.
                foreach (string key in systemRowKeys.Keys)
                {
                    if (rowKwd.StartsWith(key, false, m_ParentModel.englishCulture))
                    {
                        pRow.Field.Add(key);
                        pRow.SystemKey.Value = key;
                        pRow.RowTypeCode = (int)systemRowKeys[key];
                        // For example a four-character keyword on a ten-character name leaves a
                        // six-character remainder.
                        temp = pRow.Name.Substring(key.Length);
                        switch (pRow.RowTypeCode)
                        {
                            case (int)SysKeys.rProcFlow:
                            case (int)SysKeys.rPurcin:
                            case (int)SysKeys.rLevel:
                                pRow.Field.Add(temp);
                                pRow.Material.Add(temp);
                                break;
                            case (int)SysKeys.rMakegas:
                                pRow.Field.Add(temp);
                                pRow.Utility.Add(temp);
                                break;
                            case (int)SysKeys.rVBAL:
                            case (int)SysKeys.rUBAL:
                            case (int)SysKeys.rWBAL:
                                // Two-part remainders must be exactly six characters, split 3+3,
                                // e.g. 'ABCDEF' into 'ABC' and 'DEF'; any other length adds only
                                // the keyword field and no tags.
                                if (temp.Length == 6)
                                {
                                    pRow.Field.Add(temp.Substring(0, 3));
                                    pRow.Field.Add(temp.Substring(3, 3));
                                    pRow.User.Add(pRow.Field[1]);
                                    pRow.User.Add(pRow.Field[2]);
                                }
                                break;
                            case (int)SysKeys.rMinObj:
                            case (int)SysKeys.rComponent:
                                if (temp.Length == 6)
                                {
                                    pRow.Field.Add(temp.Substring(0, 3));
                                    pRow.Field.Add(temp.Substring(3, 3));
                                    pRow.Quality.Add(pRow.Field[1]);
                                    pRow.Material.Add(pRow.Field[2]);
                                }
                                break;
                            case (int)SysKeys.rCCAP:
                                pRow.Field.Add(temp);
                                pRow.Capacity.Add(pRow.Field[1]);
                                break;
                            case (int)SysKeys.rUnitUtil:
                            case (int)LPStudioFxns_Keywords.bHardMinPool:
                            case (int)LPStudioFxns_Keywords.bHardMaxPool:
                                pRow.Field.Add(temp);
                                pRow.User.Add(pRow.Field[1]);
                                break;
                            case (int)SysKeys.rObjFn:
                                if (temp.Length == 6)
                                {
                                    pRow.Field.Add(temp.Substring(0, 3));
                                    pRow.Field.Add(temp.Substring(3, 3));
                                    pRow.Quality.Add(pRow.Field[1]);
                                    pRow.Material.Add(pRow.Field[2]);
                                }
                                break;
                            // In this short form the first part of an E row becomes a quality and
                            // the second an added system key.
                            case (int)SysKeys.rE:
                                if (temp.Length == 6)
                                {
                                    pRow.Field.Add(temp.Substring(0, 3));
                                    pRow.Field.Add(temp.Substring(3, 3));
                                    pRow.Quality.Add(pRow.Field[1]);
                                    pRow.SystemKey.Add(pRow.Field[2]);
                                }
                                break;
                        }
                        break;
                    }
                }
                // A type code still at -1 means no keyword matched, and the whole name is kept as
                // the only field.
                if (pRow.RowTypeCode == -1)
                {
                    pRow.Field.Add(rowKwd);
                }

                // Period and plant letters sit at fixed positions and are appended after any
                // keyword fields.
                switch (MainModel.Settings.PimsMode)
                {
                    case (int)Solvers.PIMS_MODE_PMGA:
                        // Only names of exactly eight characters carry a period, taken from the
                        // eighth character.
                        if (pRow.Name.Length == 8)
                        {
                            temp = pRow.Name.Substring(7, 1);
                            pRow.Field.Add(temp);
                            pRow.Period.Add(temp);
                        }
                        break;
                    case (int)Solvers.PIMS_MODE_ETHENEONLY:
                        // Names of eight or more characters take the period from the eighth
                        // character, and names of exactly nine also take the plant from the ninth,
                        // e.g. 'ABCDEFG12' gives period '1' and plant '2'.
                        if (pRow.Name.Length >= 8)
                        {
                            temp = pRow.Name.Substring(7, 1);
                            pRow.Field.Add(temp);
                            pRow.Period.Add(temp);
                        }
                        if (pRow.Name.Length == 9)
                        {
                            temp = pRow.Name.Substring(8, 1);
                            pRow.Field.Add(temp);
                            pRow.Plant.Add(temp);
                        }
                        break;
                }
            }
        } // ParseRowTag
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);

            if (!MainModel.Settings.ExtendedTags)
            {
                // Only names starting with 'S' or 'PURC' are split, into the first four characters
                // (the linked table or PURC) and the next three (its column), which Validate reads
                // as fields 0 and 1; the PURC test needs at least four characters and the split at
                // least seven.
                if (pCol.Name.Substring(0, 1) == "S"
                    || pCol.Name.Substring(0, 4) == "PURC")    //  Enables Nonlin validate to traverse through Purchase piecewise activity
                {
                    pCol.Field.Add(pCol.Name.Substring(0, 4));
                    pCol.Field.Add(pCol.Name.Substring(4, 3));
                }
            }
        } // ParseColumnTag

        public override bool Validate()
        {
            PimsTable Curve;
            bool noError;
            int curveRowCount;
            int curveRowCount2;

            noError = base.Validate();

            /* If the columns are empty then there is no problem */ 
            if (Rows.RowList.Count == 0 || Columns.ColumnList.Count == 0)
            {
                // Empty rows or columns skip all checks below and return the base result.
                return noError;
            }

            /* If the rows are not recognized then it is a silent error */ 
            foreach (PimsTableRow pRow in Rows)
            {
                // A row whose keyword is not in this list makes the result false without adding a
                // message.
                if ((pRow.SystemKey.Value != "CCAP") &&
                    (pRow.SystemKey.Value != "UBAL") &&
                    (pRow.SystemKey.Value != "VBAL") &&
                    (pRow.SystemKey.Value != "WBAL") &&
                    (pRow.SystemKey.Value != "E") &&
                    (pRow.SystemKey.Value != "MINOBJ") &&
                    (pRow.SystemKey.Value != "OBJFN") &&
                    (pRow.SystemKey.Value != Model.Keys[(int)SysKeys.rUBAL]) &&
                    (pRow.SystemKey.Value != Model.Keys[(int)SysKeys.rVBAL]) &&
                    (pRow.SystemKey.Value != Model.Keys[(int)SysKeys.rMinObj]) &&
                    (pRow.SystemKey.Value != Model.Keys[(int)SysKeys.rComponent])
                    )
                {
                    noError = false;
                }
            }

            /* If the column is not recognized then it is a silent error */
            Curve = m_ParentModel.CURVE;
            curveRowCount = -1;
            if (Curve != null)
            {
                curveRowCount = (Curve.Rows.RowList.Count);
            }
            
            foreach (PimsTableColumn pCol in Columns)
            {
                // A column is usable only with two or more fields: PURC and SELL links need field
                // 1 to be a known material, and other links starting with 'S' need a table of that
                // name holding a column named by field 1.
                bool okToProcessColumn = false;
                if (pCol.Field.Count > 1)
                {
                    string strCurveLink = pCol.Field[0];
                    string strCurveColumn = pCol.Field[1];
                    if (strCurveLink == "PURC" || strCurveLink == "SELL")
                    {
                        if (m_ParentModel.Tags.Materials(strCurveColumn) != null)
                        {
                            okToProcessColumn = true;
                        }
                    }
                    else if (strCurveLink.Substring(0, 1) == "S")
                    {
                        PimsTable linkedTable = m_ParentModel.GetTable(strCurveLink);
                        if (linkedTable != null && linkedTable.Columns[strCurveColumn] != null)
                        {
                            okToProcessColumn = true;
                        }
                    }
                }
                // Nonzero entries in an unusable column raise warning IDS_W043 and are set to
                // zero, which Generate skips; the return value is not changed here.
                foreach (PimsTableRow pRow in pCol.SparseRowEntries)
                {
                    if ( (pRow[pCol] != 0.0) &&
                        (!okToProcessColumn)
                        )
                    {
                        PimsMessage message = new PimsMessage("IDS_W043", new string[] { TableName }, pRow.Name, pCol.Name, new string[] { pCol.Name });
                        PimsSession.Singleton.PimsMessages.Add(message);
                        pRow[pCol] = 0.0;
                    }
                }
            }

            /* Check the graph */
            curveRowCount2 = -1;
            // This lookup sets curveRowCount2, the row count the final range check uses; it stays
            // -1 if CURVE is missing or has rows but no columns.
            Curve = m_ParentModel.GetTable("CURVE");
            if (Curve != null)
            {
                int curveColCount;
                double[] x;
                double[] y;
                double[] slope;
                int curveRow;

                if (Curve.Rows.RowList.Count > 0 &&
                    Curve.Columns.ColumnList.Count == 0)
                {
                    noError = false;
                    PimsMessage message = new PimsMessage("IDS_W120", new string[] { }, "", "", new string[] { });
                    PimsSession.Singleton.PimsMessages.Add(message);
                }
                else
                {
                    curveRowCount2 = Curve.Rows.RowList.Count;
                }

                curveColCount = Curve.Columns.ColumnList.Count;
                // The point buffers are sized to the CURVE column count, the most points a curve
                // can have, and reused for every curve.
                x = new double[curveColCount];
                y = new double[curveColCount];
                slope = new double[curveColCount];

                curveRow = 0;

                // Curves are stored as row pairs: row 2i holds the x values and row 2i+1 the y
                // values; an odd last row is left out by the integer division.
                for (int i = 0; i < (Curve.Rows.RowList.Count / 2); ++i)
                {
                    curveRow = 2 * i; // See for loop above
                    PimsTableRow pRowX = (PimsTableRow)Curve.Rows.RowList[curveRow];
                    PimsTableRow pRowY = (PimsTableRow)Curve.Rows.RowList[curveRow + 1];
                    bool missedInterior = false;
                    bool strictlyIncreasing = true;
                    // j is the index of the last point taken, so it ends one below the point count
                    // and j < 2 below means fewer than three points.
                    int j = -1;
                    double x_prev = -1e30;
                    // A column counts as a point only when neither its x nor its y equals 1e30,
                    // which is treated as no value.
                    foreach (PimsTableColumn pCol in Curve.Columns)
                    {
                        /* pull all data into arrays for faster/easier processing */
                        if (pRowX[pCol] != 1e30 && 
                            pRowY[pCol] != 1e30)
                        {
                            // Points must be contiguous: a present point after a gap ends the scan
                            // with the curve marked bad, as does an x not greater than the one
                            // before it.
                            if (!missedInterior)
                            {
                                ++j;
                                x[j] = pRowX[pCol];
                                y[j] = pRowY[pCol];

                                if (x[j] <= x_prev)
                                {
                                    strictlyIncreasing = false;
                                }

                                x_prev = x[j];
                            }
                            else
                            {
                                strictlyIncreasing = false;
                                break;
                            }
                        }
                        else
                        {
                            missedInterior = true;
                        }
                    }

                    // These curve errors only add messages; noError is left as it is.
                    if(!strictlyIncreasing)
                    {
                        // Bad x data for a line
                        PimsMessage message = new PimsMessage("IDS_E107", new string[] { Curve.TableName }, "", "", new string[] { pRowX.Name, pRowY.Name });
                        PimsSession.Singleton.PimsMessages.Add(message);
                    }
                    else if (j < 2)
                    {
                        // too few points to construct a line
                        PimsMessage message = new PimsMessage("IDS_E108", new string[] { Curve.TableName }, "", "", new string[] { pRowX.Name, pRowY.Name });
                        PimsSession.Singleton.PimsMessages.Add(message);
                    }
                    else
                    {
                        /* Find slope and find non-concave points */
                        int signChange = 0;
                        // slope[k] holds only the y difference, but because x strictly increases
                        // its sign equals the slope's; a sign change is counted when two
                        // consecutive differences have opposite signs, and a zero difference
                        // counts none.
                        for (int k = 0; k <= j; ++k)
                        {
                            if (k > 0)
                            {
                                slope[k] = y[k] - y[k - 1];
                            }
                            // More than one change fails: y = 0, 2, 3, 1, 4 gives differences 2,
                            // 1, -2, 3 and two changes, while y = 0, 2, 1 gives one and passes.
                            if (k > 1 && slope[k] * slope[k - 1] < 0.0)
                            {
                                ++signChange;
                            }
                        }
                        /* If there are non-concave points then the value is bad */

                        if (signChange > 1)
                        {
                            PimsMessage message = new PimsMessage("IDS_E109", new string[] { Curve.TableName }, "", "", new string[] { pRowX.Name, pRowY.Name });
                            PimsSession.Singleton.PimsMessages.Add(message);
                        }
                    }
                }
            }

             /* Make sure the column value is less than the size of the CURVE table */
            foreach (PimsTableRow pRow in Rows)
            {
                // Curve number v uses CURVE rows 2v-1 and 2v counting from one, so it needs 2v at
                // most the CURVE row count; e.g. with six CURVE rows values 1 to 3 pass and 4
                // fails (8 > 6).
                foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                {
                    // With curveRowCount2 left at -1, every entry with a non-negative value fails
                    // this test.
                    if (pRow[pCol] * 2 > curveRowCount2)
                    {
                        noError = false;
                        PimsMessage message = new PimsMessage("IDS_E110", new string[] { TableName, "CURVE" }, pRow.Name, pCol.Name, new string[] { pRow[pCol].ToString() } );
                        PimsSession.Singleton.PimsMessages.Add(message);
                    }
                }
            }
            return noError;
        }

        public override bool Generate()
        {
            bool noError;
            int nPoints;
            double[] x;
            double[] y;
            XLPVariable yVar;
            XLPEquation xEq;
            String rowType;


            // we don't have a CURVE so our work is done here
            if(m_ParentModel.CURVE == null)
            {
                // Without a CURVE table nothing is generated, and false is returned before the
                // base generation runs.
                return false;
            }

            noError = base.Generate();

            // x and y are shared buffers sized to the CURVE column count; each entry overwrites
            // only the first iCol slots.
            nPoints = m_ParentModel.CURVE.Columns.ColumnList.Count; 
            x = new double[nPoints];
            y = new double[nPoints];

            foreach (PimsTableRow pRow in Rows)
            {
                foreach (PimsTableColumn pCol in pRow.SparseColumnEntries)
                {
                    if (pRow[pCol] != 0.0)
                    {
                        int Cval;
                        string stringIndex;
                        int iCol;

                        // The entry value is truncated to a curve number, and stringIndex is that
                        // number padded to three digits, e.g. 2 gives '002', used in the new row
                        // names.
                        Cval = (int)pRow[pCol];
                        stringIndex = Cval.ToString("D3");

                        iCol = 0;

                        // Curve n occupies the zero-based CURVE rows 2(n-1) and 2n-1, e.g. curve 2
                        // uses rows 2 (x) and 3 (y); Validate's last check reports numbers beyond
                        // the table.
                        PimsTableRow Xrow = (PimsTableRow)m_ParentModel.CURVE.Rows.RowList[2 * (Cval - 1)];
                        PimsTableRow Yrow = (PimsTableRow)m_ParentModel.CURVE.Rows.RowList[2 * Cval - 1];

                        // Find out max and min range of X values and make certain that all activity values land within.
                        double minValueX = 1e30;
                        double maxValueX = -1e30;
                        // As in Validate, columns with 1e30 in either row are skipped; iCol ends
                        // as the point count, and minValueX and maxValueX bound the x values
                        // taken.
                        foreach (PimsTableColumn col in m_ParentModel.CURVE.Columns)
                        {
                            if (Xrow[col] != 1e30 &&
                                 Yrow[col] != 1e30)
                            {
                                x[iCol] = Xrow[col];
                                y[iCol++] = Yrow[col];
                                // The range is taken from the X row.
                                if (Xrow[col] > maxValueX)
                                {
                                    maxValueX = Xrow[col];
                                }
                                if (Xrow[col] < minValueX)
                                {
                                    minValueX = Xrow[col];
                                }
                            }
                        }

                        foreach(PimsPeriod period in m_ParentModel.Tags.PeriodTagList)
                        {
                            // PeriodContext is model-wide state, set for each period and left at
                            // the last one after the loop.
                            m_ParentModel.PeriodContext = period;

                            // The column name with the period and model name identifies the x
                            // variable; a missing one raises IDS_W043, makes the result false and
                            // skips this period.
                            String varName = m_ParentModel.nameConcat(pCol.Name, 
                                period.PeriodName, m_ParentModel.Name);
                            XLPVariable varObj = m_ParentModel.pXLP.FindVariableObject(varName);

                            if(varObj == null)
                            {
                                // this row or the corresponding CURVE table doesn't
                                // exist, throw a warning
                                PimsMessage message = new PimsMessage("IDS_W043", new string[] {TableName}, 
                                    "", pCol.Name, new string[] { varName });
                                PimsSession.Singleton.PimsMessages.Add(message);
                                noError = false;
                            }
                            else // found the X var, find the Y var
                            {
                                
                                // The row name, combined the same way, identifies the equation
                                // that receives the curve term; a missing one raises IDS_W730.
                                varName = m_ParentModel.nameConcat(pRow.Name, period.PeriodName, m_ParentModel.Name);
                                XLPEquation eqObj = m_ParentModel.pXLP.FindEquationObject(varName);
                                if(eqObj == null)
                                {
                                    // this row or the corresponding CURVE table doesn't
                                    // exist, throw a warning
                                    PimsMessage message = new PimsMessage("IDS_W730", new string[] {TableName}, 
                                        pRow.Name, "" , new string[] { varName} );
                                    PimsSession.Singleton.PimsMessages.Add(message);
                                    noError = false;
                                } 
                                else 
                                {
                                    // found both pieces of data, so process them into data

                                    // we need to search all processed activity tables to 
                                    // find the lower and upper bounds on the activities being
                                    // linked together

                                    PimsTable relatedActivity = m_ParentModel.GetTable(varObj.Name.Substring(0, 4));

                                    // The activity table is named by the variable name's first
                                    // four characters; its value at the equation name's first
                                    // seven characters and the variable name's characters 4 to 6
                                    // is checked against the curve's x range, and falling outside
                                    // only adds IDS_E500.
                                    if (relatedActivity != null)
                                    {
                                        double activityValueToCheck = relatedActivity[eqObj.Name.Substring(0, 7),
                                                varObj.Name.Substring(4, 3)];

                                        if (activityValueToCheck < minValueX || activityValueToCheck > maxValueX)
                                        {
                                            PimsMessage message = new PimsMessage("IDS_E500", new string[] { TableName }, "", "", new string[] {eqObj.Name, varObj.Name});

                                            PimsSession.Singleton.PimsMessages.Add(message);
                                        }
                                    }

                                    // generate the linking nonlinear constraint
                                    rowType = m_ParentModel.nameConcat("Q", stringIndex,
                                        pCol.Name, period.PeriodName, m_ParentModel.Name);
                                    // The new equation and the new variable share one name, built
                                    // from 'Q', the curve number, the column, the period and the
                                    // model.
                                    xEq = m_ParentModel.pXLP.MakeAddReturnEquation(rowType);
                                    yVar = m_ParentModel.pXLP.MakeAddReturnVariable(rowType);
                                    // The lower bound of -1e20 leaves the new variable effectively
                                    // unbounded below.
                                    yVar.LowerBnd = -1e20;
                                    Model.MakeCheckDerivedProperty(Model.pXLP, yVar);
                                    // The existing equation gains the product of the x variable
                                    // and the new variable, with coefficient 1.
                                    m_ParentModel.AddBilinearTerm(eqObj, varObj, yVar, 1.0);
                                    m_ParentModel.AddCurveNonlin(eqObj, varObj);
                                    // The new equation holds the new variable with coefficient 1
                                    // and the curve term with coefficient -1, evaluated at the x
                                    // variable.
                                    m_ParentModel.NewXLPLinearNonZero(xEq, yVar, 1.0);
                                    XLPNonlinearity curve = m_ParentModel.pXLP.MakeNonLinearityFast((short)XLPPenaltyCodes.X_PENALTY_TYPE_EQUALTO_PW_NONLIN,
                                        xEq, -1.0);
                                    m_ParentModel.pXLP.AddNonLinearityVariable(curve, varObj);
                                    m_ParentModel.pXLP.AddNonLinearity(curve);
                                    // All x values go in first and then all y values, iCol of
                                    // each, so the curve's value list is twice the point count.
                                    for (int i = 0; i < iCol; ++i)
                                    {
                                        m_ParentModel.pXLP.AddNonLinearityValue(curve, x[i]);
                                    }
                                    for (int i = 0; i < iCol; ++i)
                                    {
                                        m_ParentModel.pXLP.AddNonLinearityValue(curve, y[i]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return noError;
        }
    } // PimsTableNonlin
}
