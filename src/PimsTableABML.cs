/*
 * Reads a blend-correlation table whose rows are grouped into sections that open and close on
 * system row keys. It checks each correlation named in the table against the correlation library
 * reached through the model's pXLP manager, and registers a PimsABMLCorrelation tag on the model
 * for each one. ParseRowTag and ParseColumnTag split labels into the Field lists that Validate
 * relies on. Validate collects one correlation at a time in local arrays and flushes it when the
 * next header row is met or the rows run out. It then fills CARBOB2 slacks, checks ND86
 * coefficients, reads per-blend scale, offset, gain and bias, and sets derived counts. Generate
 * needs those registered tags and an existing pXLP, and builds linear and nonlinear equations for
 * each contributing blend and period.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// A PIMS blend definition table
    /// </summary>
    public class PimsTableABML : PimsTableStandard
    {
        /// <summary>
        /// Creates a PIMS ABML table with data
        /// </summary>
        /// <param name="Model">PIMS model containing the PIMS table</param>
        /// <param name="Data">Data array shaped same size as table</param>
        public PimsTableABML(PimsModel Model, Array Data) : base(Model, "ABML", Data) { }

        /// <summary>
        /// Parameterless constructor
        /// </summary>
        protected PimsTableABML() { }

        /// <summary>
        /// Replicate a PIMS table without data
        /// </summary>
        /// <param name="replicaName">String name of the resulting table replica</param>
        /// <returns>A replicated PIMS table without data</returns>
        public override PimsTable ReplicateTable(String replicaName)
        {
            // Creates a clone of the same type
            m_Clone = new PimsTableABML();
            // m_Clone is assigned before the base call, so when base.ReplicateTable runs, the
            // field already holds a fresh instance of this derived class rather than of the base
            // type.
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Instantiating function to load the system keys
        /// </summary>
        public override void LoadSystemKeys()
        {
            // The numbers are indexes into m_ParentModel.Keys. Each label found there becomes a
            // key in systemColumnKeys, mapped back to its index, and ParseColumnTag later stores
            // that index as the column's ColumnTypeCode. Index 140 also appears in the row list
            // below, so the same label can name both a column and a row section.
            var cols = new ArrayList();
            cols.Add(140);
            cols.Add(68);
            cols.Add(128);
            cols.Add(133);
            cols.Add(134);
            cols.Add(156);
            // The foreach unboxes each ArrayList entry to int. The label text is used as the map
            // key, so the parse methods can go from a label prefix to its Keys index.
            foreach (int n in cols)
                systemColumnKeys.Add( m_ParentModel.Keys[n], n );

            // These indexes are the section markers that Validate dispatches on. 135 opens a
            // correlation, 136 and 137 bracket its inputs, 138 and 139 bracket its outputs, and
            // 140 and 141 bracket its coefficients.
            var rows = new ArrayList();
            rows.Add(135);
            rows.Add(136);
            rows.Add(137);
            rows.Add(138);
            rows.Add(139);
            rows.Add(140);
            rows.Add(141);
            // Stores each row key's label with its index, so that ParseRowTag can test row names
            // against the labels by prefix.
            foreach (int n in rows)
                systemRowKeys.Add( m_ParentModel.Keys[n], n );
        }

        /// <summary>
        /// Field parsing of row labels followed by identitfy logical regions
        /// </summary>
        /// <param name="pRow">PimsTableRow data to modify</param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // Override the base class
            base.ParseRowTag(pRow);

            // The label is split here only when extended tags are off; with extended tags on, the
            // fields come only from base.ParseRowTag.
            if (false == MainModel.Settings.ExtendedTags)
            {
                string tag = pRow.Name;
                // The first system row key that is a prefix of the row name wins, and the loop
                // stops. For a name made of a key followed by "ABC", Field becomes [key, "ABC"]
                // and SystemKey becomes "ABC".
                foreach (string key in systemRowKeys.Keys)
                {
                    // StartsWith with ignoreCase false and the model's English culture makes this
                    // a case-sensitive, culture-specific prefix test, so a lowercase label will
                    // not match an uppercase key.
                    if (tag.StartsWith(key, false, m_ParentModel.englishCulture))
                    {
                        // The keyword
                        pRow.Field.Add(key);
                        // The secondary keyword
                        string right_key = pRow.Name.Substring(key.Length);
                        pRow.Field.Add(right_key);
                        // SystemKey is given the remainder after the keyword, not the keyword
                        // itself, so the row is identified by its secondary name.
                        pRow.SystemKey.Value = right_key;
                        break;
                    }
                }
                // A null first field means no system key matched the name. The row is then classed
                // by looking backward for the nearest section row above it.
                if (null == pRow.Field[0])
                {
                    bool bOption = false;
                    int iRow = Rows[pRow.Name].Index;
                    // The scan walks backward from the row just above this one. It stops at the
                    // first earlier row whose name starts with any system row key, and bOption is
                    // true only if that key is the string "OPTION".
                    for (int i = iRow - 1; i >= 0; --i)
                    {
                        PimsTableRow oRow = (PimsTableRow)Rows.RowList[i];
                        foreach (string key in systemRowKeys.Keys)
                        {
                            if (oRow.Name.StartsWith(key, false, m_ParentModel.englishCulture))
                            {
                                if (key == "OPTION")
                                {
                                    bOption = true;
                                }
                                // Setting i to 0, followed by the loop's --i, ends the backward
                                // scan after this row, so only the nearest keyword row decides the
                                // result.
                                i = 0;
                                break;
                            }
                        }
                    }
                    // Outside an "OPTION" section, the first field is the first three characters
                    // of the name; "ABCDE" gives "ABC". A name shorter than three characters makes
                    // Substring throw here.
                    if (!bOption)
                    {
                        tag = pRow.Name.Substring(0, 3);
                        pRow.Field.Add(tag);
                        return;
                    }
                    else
                    {
                        // Inside an "OPTION" section, the whole row name is kept as the single
                        // field, so option names of any length stay whole.
                        tag = pRow.Name;
                        pRow.Field.Add(tag);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Field parsing of column labels followed by logical field identification
        /// </summary>
        /// <param name="pCol">PimsTableColumn data to modify</param>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            // Overridden base class
            base.ParseColumnTag(pCol);

            // As with rows, the split below runs only when extended tags are off. The lookup at
            // the end of the method runs in both cases.
            if (false == MainModel.Settings.ExtendedTags)
            {
                string tag = pCol.Name;
                string right_key = null;

                // A column whose name starts with a system column key gets Field = [key,
                // remainder], with the remainder kept after the first matching key.
                foreach (string key in systemColumnKeys.Keys)
                {
                    if (tag.StartsWith(key, false, m_ParentModel.englishCulture))
                    {
                        // The keyword
                        pCol.Field.Add(key);
                        // The right hand side name
                        right_key = pCol.Name.Substring(key.Length);
                        pCol.Field.Add(right_key);
                        break;
                    }
                }
                // With no key prefix, the first three characters become field 0 and the rest
                // becomes field 1. A name of three key letters followed by a column key, such as
                // "M01" plus the key text, gives ["M01", key]. Names shorter than three characters
                // throw.
                if (null == pCol.Field[0])
                {
                    // Take off the first three characters
                    tag = pCol.Name.Substring(0, 3);
                    pCol.Field.Add(tag);
                    right_key = pCol.Name.Substring(tag.Length);
                    pCol.Field.Add(right_key);
                }
            }
            // Whichever field holds a system column key sets SystemKey and ColumnTypeCode. A
            // keyword column uses field 0; a fallback column such as ["M01", key] uses field 1.
            // That is the layout the blend section of Validate reads, with the material in field 0
            // and the column kind in field 1.
            if (systemColumnKeys.ContainsKey(pCol.Field[0]))
            {
                pCol.SystemKey.Value = pCol.Field[0];
                pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.Field[0]];
            }
            else
            {
                pCol.SystemKey.Value = pCol.Field[1];
                pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.Field[1]];
            }
        }

        /// <summary> 
        /// Data table validation: check if this is a valid data entry
        /// </summary>
        /// <returns>True if valid</returns>
        public override bool Validate()
        {
            // Optimization
            if (IsValidated())
                return true;

            // Start by validating and checking table structures
            bool bValid = base.Validate();

            // Return if there are no rows to process
            if (0 == Rows.RowList.Count)
                return bValid;

            // Bml Correlation retrieval for checking
            bool bXLP = false;
            if (null == m_ParentModel.pXLP || IntPtr.Zero == m_ParentModel.pXLP.Ptr)
            {
                bXLP = true;
                m_ParentModel.pXLP = new Belnelia.SupplyChain.PIMS.ManagedXLP.XLPManager(m_ParentModel.ModelName);
            }

            // These locals hold the correlation currently being read. The section branches fill
            // them and the flush blocks copy them into a tag. nCorrIndex -1 means no library
            // match; nCorrUser is 0 for library correlations and is set to 1 or 2 by the
            // property-calculator and quality-index paths.
            int nCorrIndex = -1;
            int nCorrType = -1;
            int nCorrUser = 0;
            int nInProps = 0;
            int nOutProps = 0;
            int nSlacks = 0;
            int nCoeffs = 0;

            string strCorrName = null;
            // strBmlCorr and dCoeffDef receive coefficient names and defaults by ref from
            // GetBMLCoefficientValue, here and in the EVAPORATIVE and ND86 steps after the main
            // loop.
            string strBmlCorr = "";
            string strBml = null;

            // The arrays start empty rather than null, so the flush test `0 !=
            // arrOutPropsName.Length` stays false until an output section has been read for the
            // current correlation.
            string[] arrInPropsName = new string[] { };
            string[] arrInPropsText = new string[] { };
            string[] arrOutPropsName = new string[] { };
            string[] arrOutPropsText = new string[] { };
            string[] arrCoeffsName = new string[] { };

            double[] arrCoeffsValue = new double[] { };
            double[] arrInPropScale = new double[] { };
            double[] arrInPropOffset = new double[] { };
            double[] arrOutPropGain = new double[] { };
            double[] arrOutPropBias = new double[] { };

            string strCoeffDef = "";
            string strCorrDef = null;
            double dCoeffDef = 0;

            // Columns are looked up by their Keys labels. Any of them may be null when the table
            // has no such column, and every later use tests for null before reading a cell.
            PimsTableColumn pcolType = Columns[m_ParentModel.Keys[140]];
            PimsTableColumn pcolScale = Columns[m_ParentModel.Keys[68]];
            PimsTableColumn pcolOffset = Columns[m_ParentModel.Keys[128]];
            PimsTableColumn pcolGain = Columns[m_ParentModel.Keys[133]];
            PimsTableColumn pcolBias = Columns[m_ParentModel.Keys[134]];

            // PGUESS is used only in the CARBOB2 slack step after the main loop, where missing
            // guess values are filled in.
            PimsTable pPGUESS = m_ParentModel.PGUESS;

            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPBMLCorrelation pBmlCorr = null;
            PimsABMLCorrelation pABmlCorr = null;
            PimsTableRow pRow = null;

            // Iterate over the data
            for (int i = 0; i < Rows.RowList.Count; ++i)
            {
                // Each pass dispatches on the row's first field. The section branches advance i
                // themselves through their closing row, so the loop's ++i then moves past that
                // row. Rows that match no branch are skipped.
                pRow = (PimsTableRow)Rows.RowList[i];
                // A header row first flushes the previous correlation, if it collected outputs,
                // and then starts a new one from this row.
                if (pRow.Field[0] == m_ParentModel.Keys[135])
                {
                    if (0 != arrOutPropsName.Length)
                    {
                        // bFound is set once before the loop over positions and is not reset for
                        // each position.
                        bool bFound = false;
                        // Verify All Inputs are there before insert
                        for (int l = 0; l < nInProps; ++l)
                        {
                            // For each library input position l, the text collected at that
                            // position is compared with the library's id for it. If bFound is
                            // still false afterwards, IDS_E625_2 is reported with the id and
                            // correlation name, and the table becomes invalid.
                            string strName = pBmlCorr.GetBMLInputPropertyId(l);
                            for (int k = 0; k < nInProps; ++k)
                            {
                                if (arrInPropsText[l] == strName)
                                {
                                    bFound = true;
                                    break;
                                }
                            }
                            if (false == bFound)
                            {
                                var msg = new PimsMessage("IDS_E625_2", new[] { "ABML" }, strName, "", new[] { strName, strBml });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                                bValid = false;
                            }
                        }

                        // Verify all Outputs are there before inserting
                        bFound = false;
                        // The same check is applied to outputs, reporting IDS_E626_2 and clearing
                        // bValid when bFound stays false.
                        for (int l = 0; l < nOutProps; ++l)
                        {
                            string strName = pBmlCorr.GetBMLOutputPropertyId(l);
                            for (int k = 0; k < nOutProps; ++k)
                            {
                                if (arrOutPropsText[l] == strName)
                                {
                                    bFound = true;
                                    break;
                                }
                            }
                            if (false == bFound)
                            {
                                var msg = new PimsMessage("IDS_E626_2", new[] { "ABML" }, strName, "", new[] { strName, strBml });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                                bValid = false;
                            }
                        }

                        // Registers the finished correlation under its uppercased name. Inputs,
                        // outputs and coefficients are copied element by element in library
                        // position order, which Generate later indexes with the same positions.
                        pABmlCorr = m_ParentModel.Tags.AddABML(strBml);
                        pABmlCorr.nCorrIndex = nCorrIndex;
                        pABmlCorr.nCorrType = nCorrType;
                        pABmlCorr.nSlacks = nSlacks;
                        pABmlCorr.nInProps = nInProps;
                        pABmlCorr.nOutProps = nOutProps;
                        pABmlCorr.nCoeffs = nCoeffs;
                        pABmlCorr.nCorrUser = nCorrUser;
                        pABmlCorr.PCExpression = strCorrDef;
                        for (int j = 0; j < nInProps; ++j)
                        {
                            pABmlCorr.InProps.Add(arrInPropsName[j]);
                            pABmlCorr.InPropText.Add(arrInPropsText[j]);
                            pABmlCorr.Scale.Add(arrInPropScale[j]);
                            pABmlCorr.Offset.Add(arrInPropOffset[j]);
                        }
                        for (int j = 0; j < nOutProps; ++j)
                        {
                            pABmlCorr.OutProps.Add(arrOutPropsName[j]);
                            pABmlCorr.OutPropText.Add(arrOutPropsText[j]);
                            pABmlCorr.Gain.Add(arrOutPropGain[j]);
                            pABmlCorr.Bias.Add(arrOutPropBias[j]);
                        }
                        for (int j = 0; j < nCoeffs; ++j)
                        {
                            pABmlCorr.Coeffs.Add(arrCoeffsName[j]);
                            pABmlCorr.CoeffValues.Add(arrCoeffsValue[j]);
                        }
                        // Resets every accumulator so the next header starts empty. The strings
                        // become "" rather than null, and the counts return to their starting
                        // values.
                        strBml = strCorrName = strCorrDef = "";
                        nCorrIndex = nCorrType = -1;
                        nCorrUser = nInProps = nOutProps = nCoeffs = 0;
                        arrInPropsName = new string[] { };
                        arrInPropsText = new string[] { };
                        arrOutPropsName = new string[] { };
                        arrOutPropsText = new string[] { };
                        arrCoeffsName = new string[] { };
                        arrCoeffsValue = new double[] { };
                        arrInPropScale = new double[] { };
                        arrInPropOffset = new double[] { };
                        arrOutPropGain = new double[] { };
                        arrOutPropBias = new double[] { };
                    }
                    // Field[1] is the row-name remainder from ParseRowTag. The correlation itself
                    // is named by the row's Text, uppercased, so later comparisons with fixed
                    // names such as "CARBOB2" are case-insensitive as far as the table is
                    // concerned.
                    strCorrName = pRow.Field[1];
                    strBml = pRow.Text;
                    strBml = strBml.ToUpper();
                    // Reports IDS_E640 once for each already registered tag with the same name.
                    // Processing continues, so the correlation is still read and added again.
                    foreach (PimsABMLCorrelation pAC in m_ParentModel.Tags.ABMLCorrTagList)
                    {
                        if (pAC.Name == strBml)
                        {
                            var msg = new PimsMessage("IDS_E640", new[] { "ABML" }, strBml, "", new[] { strBml });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                    }

                    // A non-negative library index marks a built-in correlation. Its instance then
                    // supplies the input, output, slack and coefficient counts and ids used by the
                    // section branches.
                    nCorrIndex = m_ParentModel.pXLP.GetBMLCorrelationIndex(strBml);
                    // Standard Correlation
                    if (-1 < nCorrIndex)
                    {
                        pBmlCorr = m_ParentModel.pXLP.MakeAddBMLCorrelationInstance(nCorrIndex);
                        nCorrType = pBmlCorr.GetBMLCorrelationType();
#region "special correlations section"
                    }
                    else if (strBml == "GNDXR" || strBml == "GNDXF" || strBml == "GPRPCALC" || strBml == "GBLNVAL")
                    {
                        ++i;
                        pRow = (PimsTableRow)Rows.RowList[i];
                        // Each special name gets a fixed negative correlation type: GNDXR -5,
                        // GNDXF -4, GPRPCALC -7, GBLNVAL -6. Generate tests -5 to choose the
                        // reverse property-calculator path.
                        if(strBml == "GNDXR")
                        {
                            nCorrType = -5;
                        }
                        else if (strBml == "GNDXF")
                        {
                            nCorrType = -4;
                        }
                        else if (strBml == "GPRPCALC")
                        {
                            nCorrType = -7;
                        }
                        else if (strBml == "GBLNVAL")
                        {
                            nCorrType = -6;
                        }

                        // Rows between the header and the output-opening row, such as an input
                        // section, are skipped unread. If no such row follows, reading past the
                        // end of RowList throws.
                        if (pRow.Field[0] != m_ParentModel.Keys[138])
                        {
                            while (pRow.Field[0] != m_ParentModel.Keys[138])
                            {
                                ++i;
                                pRow = (PimsTableRow)Rows.RowList[i];
                            }
                        }

                        // Every row between the output-opening and output-closing keys is one
                        // output property. The length-1 arrays are reused for each row, because
                        // each output is registered as soon as it is resolved.
                        ++i;
                        pRow = (PimsTableRow)Rows.RowList[i];
                        arrOutPropsName = new string[1];
                        arrOutPropsText = new string[1];
                        arrOutPropGain = new double[1];
                        arrOutPropBias = new double[1];
                        while (pRow.Field[0] != m_ParentModel.Keys[139])
                        {
                            arrOutPropsName[0] = pRow.Field[0];
                            arrOutPropsText[0] = pRow.Text.ToUpper();
                            // Gain defaults to 1.0 and bias to 0.0 when the column is missing or
                            // the cell holds EMPTYVAL, which makes the output transform the
                            // identity.
                            if (pcolGain != null && pRow[pcolGain] != PimsTable.EMPTYVAL)
                            {
                                arrOutPropGain[0] = pRow[pcolGain];
                            }
                            else
                            {
                                arrOutPropGain[0] = 1.0;
                            }
                            if (pcolBias != null && pRow[pcolBias] != PimsTable.EMPTYVAL)
                            {
                                arrOutPropBias[0] = pRow[pcolBias];
                            }
                            else
                            {
                                arrOutPropBias[0] = 0.0;
                            }
                            // Now determine if this supplied property is indeed a column label in the PCALC table
                            bool bFound = false;
                            foreach (PimsPropertyCalculator pPC in m_ParentModel.Tags.PropCalcTagList)
                            {
                                // Because && binds tighter than ||, this reads as "GNDXF with a
                                // one-argument calculator, or GPRPCALC with any calculator". Those
                                // match a calculator whose Name equals the output field, and take
                                // its arguments as the inputs. For example, output "ABC" with
                                // calculator "ABC(X,Y)" gives 2 inputs, X and Y, with nCorrUser 1.
                                if (strBml == "GNDXF" && pPC.NArgs == 1 || strBml == "GPRPCALC")
                                {
                                    if (pPC.Name == pRow.Field[0])
                                    {
                                        nCorrUser = 1;
                                        bFound = true;
                                        nInProps = pPC.NArgs;
                                        arrInPropsName = new string[nInProps];
                                        arrInPropsText = new string[nInProps];
                                        for (int j = 0; j < nInProps; ++j)
                                        {
                                            arrInPropsName[j] = pPC.StrArgs[j];
                                            arrInPropsText[j] = pPC.StrArgs[j];
                                        }
                                        strCorrDef = pPC.PropertyExpression;
                                        break;
                                    }
                                }
                                else if (strBml == "GNDXR")
                                {
                                    // GNDXR runs the other way: it matches a one-argument
                                    // calculator whose argument is the output field, and the
                                    // calculator's own name becomes the single input. The
                                    // calculator expression is stored so Generate can rewrite it.
                                    if (pPC.NArgs == 1)
                                    {
                                        if (pPC.StrArgs[0] == pRow.Field[0])
                                        {
                                            nCorrUser = 1;
                                            bFound = true;
                                            nInProps = 1;
                                            arrInPropsName = new string[nInProps];
                                            arrInPropsText = new string[nInProps];
                                            arrInPropsName[0] = pPC.Name;
                                            arrInPropsText[0] = pPC.Name;
                                            strCorrDef = pPC.PropertyExpression;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (false == bFound)
                            {
                                // Only GNDXR and GNDXF fall back to quality indexes. A match on
                                // QualityName makes the index Name the input; a match on Name
                                // makes the QualityName the input. With no break, the last
                                // matching index in the list wins.
                                if (strBml == "GNDXR" || strBml == "GNDXF")
                                {
                                    foreach (PimsQualityIndex pQI in m_ParentModel.Tags.QualityIndexList)
                                    {
                                        if (pQI.QualityName == pRow.Field[0])
                                        {
                                            nCorrUser = 2;
                                            bFound = true;
                                            nInProps = 1;
                                            arrInPropsName = new string[nInProps];
                                            arrInPropsText = new string[nInProps];
                                            arrInPropsName[0] = pQI.Name;
                                            arrInPropsText[0] = pQI.Name;
                                        }
                                        else if (pQI.Name == pRow.Field[0])
                                        {
                                            nCorrUser = 2;
                                            bFound = true;
                                            nInProps = 1;
                                            arrInPropsName = new string[nInProps];
                                            arrInPropsText = new string[nInProps];
                                            arrInPropsName[0] = pQI.QualityName;
                                            arrInPropsText[0] = pQI.QualityName;
                                        }
                                    }
                                }
                            }
                            // An output that no calculator or index resolves is reported with
                            // IDS_E635. No tag is added for it, and bValid is left unchanged.
                            if (false == bFound)
                            {
                                var msg = new PimsMessage("IDS_E635", new[] { "ABML" }, pRow.Field[0], "", new[] { pRow.Field[0], strBml });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            if (bFound)
                            {
                                // Each resolved output is registered under its own name,
                                // correlation plus "+" plus output, for example "GNDXF+ABC".
                                // Generate cuts the name at "+" before the library lookup. Scale
                                // is fixed at 1 and offset at 0, with one output and no
                                // coefficients.
                                pABmlCorr = m_ParentModel.Tags.AddABML(strBml + "+" +pRow.Field[0]);
                                pABmlCorr.nCorrIndex = nCorrIndex;
                                pABmlCorr.nCorrType = nCorrType;
                                pABmlCorr.nSlacks = nSlacks;
                                pABmlCorr.nInProps = nInProps;
                                pABmlCorr.nOutProps = 1;
                                pABmlCorr.nCoeffs = 0;
                                pABmlCorr.nCorrUser = nCorrUser;
                                pABmlCorr.PCExpression = strCorrDef;
                                for (int j = 0; j < nInProps; ++j)
                                {
                                    pABmlCorr.InProps.Add(arrInPropsName[j]);
                                    pABmlCorr.InPropText.Add(arrInPropsText[j]);
                                    pABmlCorr.Scale.Add(1.0);
                                    pABmlCorr.Offset.Add(0.0);
                                }
                                pABmlCorr.OutProps.Add(arrOutPropsName[0]);
                                pABmlCorr.OutPropText.Add(arrOutPropsText[0]);
                                pABmlCorr.Gain.Add(arrOutPropGain[0]);
                                pABmlCorr.Bias.Add(arrOutPropBias[0]);
                                // The input and output counts are cleared after each registration,
                                // so the next output row starts fresh.
                                nInProps = 0;
                                nOutProps = 0;
                            }
                            // Moves to the next row. The loop ends with i on the output-closing
                            // row, which the outer ++i then steps past.
                            ++i;
                            pRow = (PimsTableRow)Rows.RowList[i];
                        }
                        // Emptying the output array stops the next header, or the final flush,
                        // from registering this special correlation again, since its outputs were
                        // already registered one by one.
                        arrOutPropsName = new string[] { };
#endregion
                    }
                    else
                    {
                        // Correlation not recognized
                        var msg = new PimsMessage("IDS_E627", new[] { "ABML" }, strBml, "", new[] { strBml });
                        // An unknown name is reported with IDS_E627, and pBmlCorr is cleared. The
                        // following section branches then read only their opening row, and the
                        // remaining section rows drop through the outer loop as unmatched rows.
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        pBmlCorr = null;
                    }
                }
                else if (pRow.Field[0] == m_ParentModel.Keys[136])
                {
                    // Input properties
                    ++i;
                    // Moves to the first row after the input-opening marker. The same one-row step
                    // happens even when pBmlCorr is null.
                    pRow = (PimsTableRow)Rows.RowList[i];
                    if (null != pBmlCorr)
                    {
                        // Arrays are sized to the library's input count. Scale and offset start at
                        // 1.0 and 0.0, and names stay null for any position that no row fills.
                        nInProps = pBmlCorr.GetBMLInputPropertyCount();
                        arrInPropsName = new string[nInProps];
                        arrInPropsText = new string[nInProps];
                        arrInPropScale = new double[nInProps];
                        arrInPropOffset = new double[nInProps];
                        for (int j = 0; j < nInProps; ++j)
                        {
                            arrInPropScale[j] = 1.0;
                            arrInPropOffset[j] = 0.0;
                        }
                        while (pRow.Field[0] != m_ParentModel.Keys[137])
                        {
                            int index = 0;
                            // Each input row goes to the first library position whose id equals
                            // the row's uppercased text, or that CheckInputName accepts as an
                            // alias. For example, ids ["A","B","C"] and row text "b" put the row
                            // at position 1, taking its scale and offset cells when they are
                            // present.
                            for (index = 0; index < nInProps; ++index)
                            {
                                string strInProp = pBmlCorr.GetBMLInputPropertyId(index);
                                if (strInProp == pRow.Text.ToUpper() || CheckInputName(strBml, strInProp, pRow.Text.ToUpper()) )
                                {
                                    arrInPropsName[index] = pRow.Field[0];
                                    arrInPropsText[index] = pRow.Text.ToUpper();
                                    if (pcolScale != null && pRow[pcolScale] != PimsTable.EMPTYVAL)
                                        arrInPropScale[index] = pRow[pcolScale];
                                    if (pcolOffset != null && pRow[pcolOffset] != PimsTable.EMPTYVAL)
                                        arrInPropOffset[index] = pRow[pcolOffset];
                                    break;
                                }
                            }
                            // If the loop ran to the end, no position matched. IDS_E625_1 is
                            // reported for the row, and the table's validity is not changed.
                            if (index == nInProps)
                            {
                                var msg = new PimsMessage("IDS_E625_1", new[] { "ABML" }, pRow.Field[0], "", new[] { pRow.Field[0], strBml });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            ++i;
                            pRow = (PimsTableRow)Rows.RowList[i];
                        }
                        // The library reports nStart slack inputs at the end of its list. nSlacks
                        // becomes nStart only if at least one of those last positions got a row.
                        // For example, with 10 inputs and 3 slacks, positions 7 to 9 are checked,
                        // and one filled position gives nSlacks = 3.
                        nSlacks = 0;
                        int nStart = pBmlCorr.GetBMLSlackCount();
                        if (nStart > 0)
                        {
                            int k = 0;
                            k = nInProps - nStart;
                            for (; k < nInProps; ++k)
                            {
                                if (arrInPropsName[k] != null)
                                {
                                    nSlacks = nStart;
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (pRow.Field[0] == m_ParentModel.Keys[138])
                {
                    // Output properties
                    ++i;
                    pRow = (PimsTableRow)Rows.RowList[i];
                    if (null != pBmlCorr)
                    {
                        // Outputs follow the same pattern as inputs. Gain and bias default to 1.0
                        // and 0.0, and a row matches on its uppercased text, its exact text, or a
                        // CheckOutputName alias.
                        nOutProps = pBmlCorr.GetBMLOutputPropertyCount();
                        arrOutPropsName = new string[nOutProps];
                        arrOutPropsText = new string[nOutProps];
                        arrOutPropGain = new double[nOutProps];
                        arrOutPropBias = new double[nOutProps];
                        for (int j = 0; j < nOutProps; ++j)
                        {
                            arrOutPropGain[j] = 1.0;
                            arrOutPropBias[j] = 0.0;
                        }
                        while (pRow.Field[0] != m_ParentModel.Keys[139])
                        {
                            int index = 0;
                            for (index = 0; index < nOutProps; ++index)
                            {
                                string strOutProp = pBmlCorr.GetBMLOutputPropertyId(index);
                                if (strOutProp == pRow.Text.ToUpper() || strOutProp == pRow.Text || CheckOutputName(strBml, strOutProp, pRow.Text.ToUpper()))
                                {
                                    arrOutPropsName[index] = pRow.Field[0];
                                    arrOutPropsText[index] = pRow.Text.ToUpper();
                                    if (pcolGain != null && pRow[pcolGain] != PimsTable.EMPTYVAL)
                                        arrOutPropGain[index] = pRow[pcolGain];
                                    if (pcolBias != null && pRow[pcolBias] != PimsTable.EMPTYVAL)
                                        arrOutPropBias[index] = pRow[pcolBias];
                                    break;
                                }
                            }
                            // An output row that matches no library output is reported with
                            // IDS_E626_1, and the table's validity is not changed.
                            if (index == nOutProps)
                            {
                                var msg = new PimsMessage("IDS_E626_1", new[] { "ABML" }, pRow.Field[0], "", new[] { pRow.Field[0], strBml });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            ++i;
                            pRow = (PimsTableRow)Rows.RowList[i];
                        }
                    }
                }
                else if (pRow.Field[0] == m_ParentModel.Keys[140])
                {
                    // Coefficients
                    ++i;
                    pRow = (PimsTableRow)Rows.RowList[i];
                    if (null != pBmlCorr)
                    {
                        // Coefficient slots are sized to the library's count and filled with the
                        // 1.0E30 placeholder. Slots that no row matches keep that placeholder into
                        // the tag.
                        nCoeffs = pBmlCorr.GetBMLCoefficientCount();
                        arrCoeffsName = new string[nCoeffs];
                        arrCoeffsValue = new double[nCoeffs];
                        int iCoeff = 0;
                        for (iCoeff = 0; iCoeff < nCoeffs; ++iCoeff)
                        {
                            arrCoeffsValue[iCoeff] = 1.0E30;
                        }
                        while (pRow.Field[0] != m_ParentModel.Keys[141])
                        {
                            // When the table has no column for key 140, each coefficient row of
                            // CARBOB2, CARBOB3, RBOB or DRIVEABILITYINDEXE gets warning IDS_W669.
                            // The row is still matched by name below.
                            if (pcolType==null)
                            {
                                if (strBml == "CARBOB2" || strBml == "CARBOB3" || strBml == "RBOB" || strBml == "DRIVEABILITYINDEXE")
                                {
                                    var msg = new PimsMessage("IDS_W669", new[] { "ABML" }, pRow.Field[0], m_ParentModel.Keys[140], new[] { strBml, pRow.Field[0] });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                }
                            }
                            // The string corresponding to the coefficient name in the BML correlation
                            strCoeffDef = "";
                            // strCoeffDef is the name used to match this row against the library's
                            // coefficient names. The first two tests apply to every correlation: a
                            // four-character prefix equal to Keys[172], or a six-character prefix
                            // equal to Keys[161], selects that key.
                            if (pRow.Field[0].Length>=4 && pRow.Field[0].ToUpper().Substring(0, 4) == m_ParentModel.Keys[172])
                            {
                                strCoeffDef = m_ParentModel.Keys[172];
                            }
                            else if(pRow.Field[0].Length >= 6 && pRow.Field[0].ToUpper().Substring(0, 6) == m_ParentModel.Keys[161])
                            {
                                strCoeffDef = m_ParentModel.Keys[161];
                            }
                            else if (strBml == "CARBOB" && pRow.Field[0].Length >= 5 && pRow.Field[0].ToUpper().Substring(0, 5) == m_ParentModel.Keys[158])
                            {
                                strCoeffDef = m_ParentModel.Keys[158];
                            }
                            else if (strBml == "CARBOB2")
                            {
                                // For CARBOB2, a five-character prefix equal to either Keys[159]
                                // or Keys[160] maps to Keys[159]. Any other row is cut to at most
                                // six uppercase characters.
                                if (pRow.Field[0].Length >= 5 && (pRow.Field[0].ToUpper().Substring(0, 5) == m_ParentModel.Keys[159] || pRow.Field[0].ToUpper().Substring(0, 5) == m_ParentModel.Keys[160]))
                                    strCoeffDef = m_ParentModel.Keys[159];
                                else
                                    strCoeffDef = pRow.Field[0].ToUpper().Substring(0, Math.Min(pRow.Field[0].Length, 6));
                            }
                            else if (strBml == "RBOB")
                            {
                                // For RBOB, names whose first letter equals Keys[27] keep two
                                // characters, and all others keep up to six. This branch assumes
                                // at least one character.
                                if (pRow.Field[0].ToUpper().Substring(0, 1) == m_ParentModel.Keys[27])
                                {
                                    strCoeffDef = pRow.Field[0].ToUpper().Substring(0, Math.Min(pRow.Field[0].Length, 2));
                                }
                                else
                                {
                                    strCoeffDef = pRow.Field[0].ToUpper().Substring(0, Math.Min(pRow.Field[0].Length, 6));
                                }
                            }
                            else if (strBml == "CARBOB3")
                            {
                                strCoeffDef = pRow.Field[0].ToUpper().Substring(0, Math.Min(pRow.Field[0].Length, 6));
                            }
                            else if (strBml == "DRIVEABILITYINDEXE")
                            {
                                // DRIVEABILITYINDEXE always cuts to six characters, with no
                                // Math.Min guard, so the row name must have at least six
                                // characters.
                                strCoeffDef = pRow.Field[0].ToUpper().Substring(0, 6);
                            }
                            else if (strBml == "CETANEIMPROVER" || strBml == "RVP" || strBml == "CFPPIMPROVER" || strBml == "E200E300EPA" || strBml == "")
                            {
                                // These correlations match on a two-character prefix, for example
                                // "P1X" becomes "P1". Shorter names throw in Substring.
                                strCoeffDef = pRow.Field[0].ToUpper().Substring(0, 2);
                            }
                            else if (strBml == "D86FROMPERCENTOFF" || strBml == "D86TOPERCENTOFF")
                            {
                                // alter to keep strings sizes appropriate to their compared counterparts
                                if (pRow.Field[0].ToUpper().Substring(0, 3) == "P10" || pRow.Field[0].ToUpper().Substring(0, 3) == "P11")
                                {
                                    // Three characters are kept for P10 and P11 so they stay
                                    // distinct from two-character names such as "P1". For example,
                                    // "P105" becomes "P10", while "P2A" becomes "P2".
                                    strCoeffDef = pRow.Field[0].ToUpper().Substring(0, 3);
                                }
                                else
                                {
                                    strCoeffDef = pRow.Field[0].ToUpper().Substring(0, 2);
                                }
                            }
                            else if(strBml == "ND86FROMPERCENTOFF" || strBml == "ND86TOPERCENTOFF")
                            {
                                // handle both P10-P25 and T10-T13
                                if (pRow.Field[0].ToUpper().Substring(0, 3) == "P10" || pRow.Field[0].ToUpper().Substring(0, 3) == "P11" || pRow.Field[0].ToUpper().Substring(0, 3) == "P12" || pRow.Field[0].ToUpper().Substring(0, 3) == "P13" || pRow.Field[0].ToUpper().Substring(0, 3) == "P14" || pRow.Field[0].ToUpper().Substring(0, 3) == "P15" || pRow.Field[0].ToUpper().Substring(0, 3) == "P16" || pRow.Field[0].ToUpper().Substring(0, 3) == "P17" || pRow.Field[0].ToUpper().Substring(0, 3) == "P18" || pRow.Field[0].ToUpper().Substring(0, 3) == "P19" || pRow.Field[0].ToUpper().Substring(0, 3) == "P20" || pRow.Field[0].ToUpper().Substring(0, 3) == "P21" || pRow.Field[0].ToUpper().Substring(0, 3) == "P22" || pRow.Field[0].ToUpper().Substring(0, 3) == "P23" || pRow.Field[0].ToUpper().Substring(0, 3) == "P24" || pRow.Field[0].ToUpper().Substring(0, 3) == "P25" || pRow.Field[0].ToUpper().Substring(0, 3) == "T10" || pRow.Field[0].ToUpper().Substring(0, 3) == "T11" || pRow.Field[0].ToUpper().Substring(0, 3) == "T12" || pRow.Field[0].ToUpper().Substring(0, 3) == "T13")
                                {
                                    // Three characters are kept for P10 to P25 and T10 to T13, and
                                    // two for everything else. So "T12X" becomes "T12", and "T5X"
                                    // becomes "T5".
                                    strCoeffDef = pRow.Field[0].ToUpper().Substring(0, 3);
                                }
                                else
                                {
                                    strCoeffDef = pRow.Field[0].ToUpper().Substring(0, 2);
                                }
                            }
                            else if (strBml == "EVAPORATIVE")
                            {
                                strCoeffDef = pRow.Field[0].ToUpper().Substring(0, 3);
                            }
                            else if (strBml.StartsWith("UBML_", false, m_ParentModel.englishCulture))
                            {
                                // handle Missing Interval for UBML
                                if (pRow.Field[0].ToUpper().StartsWith("MONOTONE", false, m_ParentModel.englishCulture) || pRow.Field[0].ToUpper().StartsWith("SKIP_GEN", false, m_ParentModel.englishCulture))
                                {
                                    // For UBML_ correlations, only rows starting with MONOTONE or
                                    // SKIP_GEN get a name, the whole uppercased field. Other rows
                                    // keep the empty name and can match only by row Name or Text
                                    // below.
                                    strCoeffDef = pRow.Field[0].ToUpper();
                                }
                            }
                            else if (strBml.StartsWith("CARB"))
                            {
                                // This catches CARB-prefixed names not handled above, for example
                                // CARBOB rows without the Keys[158] prefix. It takes the first
                                // three characters without uppercasing them.
                                strCoeffDef = pRow.Field[0].Substring(0, 3);
                            }
                            // The library coefficients are searched in order. The first whose name
                            // equals the derived name, the row Name or the row Text takes this
                            // row, and iCoeff stays at that position.
                            iCoeff = 0;
                            for (; iCoeff < nCoeffs; ++iCoeff)
                            {
                                // Fetches the library's name for position iCoeff into strBmlCorr
                                // by ref. The default in dCoeffDef is not used in this loop.
                                pBmlCorr.GetBMLCoefficientValue(iCoeff, ref strBmlCorr, ref dCoeffDef);

                                if (strBmlCorr == strCoeffDef || strBmlCorr == pRow.Name || strBmlCorr == pRow.Text)
                                {
                                    arrCoeffsName[iCoeff] = strBmlCorr;
                                    // A value cell in the key-140 column wins. Otherwise a
                                    // Keys[172] coefficient maps the row text C to 0 and F to 1,
                                    // and a Keys[161] coefficient maps HC94, THREEA11, SIXORDER,
                                    // ETHYLS, NONE and ETHYLRV to 0 through 5. For example, text
                                    // "SIXORDER" with an empty cell gives 2.0; any other text
                                    // gives EMPTYVAL.
                                    if (pcolType != null && pRow[pcolType] != PimsTable.EMPTYVAL)
                                    {
                                        arrCoeffsValue[iCoeff] = pRow[pcolType];
                                    }
                                    else if (strBmlCorr == m_ParentModel.Keys[172])
                                    {
                                        if (pRow.Text == "C")
                                            arrCoeffsValue[iCoeff] = 0.0;
                                        else if (pRow.Text == "F")
                                            arrCoeffsValue[iCoeff] = 1.0;
                                        // default value
                                        else
                                            arrCoeffsValue[iCoeff] = PimsTable.EMPTYVAL;
                                    }
                                    else if (strBmlCorr == m_ParentModel.Keys[161])
                                    {
                                        if (pRow.Text == "HC94") { arrCoeffsValue[iCoeff] = 0.0; }
                                        else if (pRow.Text == "THREEA11") { arrCoeffsValue[iCoeff] = 1.0; }
                                        else if (pRow.Text == "SIXORDER") { arrCoeffsValue[iCoeff] = 2.0; }
                                        else if (pRow.Text == "ETHYLS") { arrCoeffsValue[iCoeff] = 3.0; }
                                        else if (pRow.Text == "NONE") { arrCoeffsValue[iCoeff] = 4.0; }
                                        else if (pRow.Text == "ETHYLRV") { arrCoeffsValue[iCoeff] = 5.0; }
                                        // default value
                                        else { arrCoeffsValue[iCoeff] = PimsTable.EMPTYVAL; }
                                    }
                                    else
                                    {
                                        arrCoeffsValue[iCoeff] = PimsTable.EMPTYVAL;
                                    }
                                    break;
                                }
                            }
                            // For UBML_ correlations, a MONOTONE or SKIP_GEN row replaces the
                            // coefficient arrays with a single slot, holding this row's value when
                            // the column has one. Coefficients collected earlier for the
                            // correlation are discarded, and nCoeffs becomes 1.
                            if (strBml.StartsWith("UBML_", false, m_ParentModel.englishCulture))
                            {
                                // handle Missing Interval for UBML
                                if (pRow.Field[0].ToUpper().StartsWith("MONOTONE", false, m_ParentModel.englishCulture) || pRow.Field[0].ToUpper().StartsWith("SKIP_GEN", false, m_ParentModel.englishCulture))
                                {
                                    nCoeffs = 1;
                                    arrCoeffsName = new string[nCoeffs];
                                    arrCoeffsValue = new double[nCoeffs];
                                    if (pcolType != null && pRow[pcolType] != PimsTable.EMPTYVAL)
                                    {
                                        arrCoeffsName[0] = strCoeffDef;
                                        arrCoeffsValue[0] = pRow[pcolType];
                                    }
                                }
                            }
                            // iCoeff equal to nCoeffs means the search found no library
                            // coefficient for this row. Warning IDS_W620 names the derived
                            // coefficient and the correlation.
                            if (iCoeff == nCoeffs)
                            {
                                var msg = new PimsMessage("IDS_W620", new[] { "ABML" }, pRow.Field[0], "", new[] { strCoeffDef, strBml });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            // A Keys[161] coefficient whose text is not one of the six recognised
                            // option names gets warning IDS_W619. Its value was already set to
                            // EMPTYVAL above, unless the key-140 column supplied a number.
                            if (strCoeffDef == m_ParentModel.Keys[161] && pRow.Text != "HC94" && pRow.Text != "THREEA11" && pRow.Text != "SIXORDER" && pRow.Text != "ETHYLS" && pRow.Text != "ETHYLRV" && pRow.Text != "NONE")
                            {
                                var msg = new PimsMessage("IDS_W619", new[] { "ABML" }, pRow.Field[0], "", new[] { strCoeffDef });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            // Steps to the next row. The loop ends on the coefficient-closing row,
                            // which the outer ++i steps past.
                            ++i;
                            pRow = (PimsTableRow)Rows.RowList[i];
                        }
                    }
                }
            }

            // Flushes the last correlation in the table, with the same input and output checks and
            // copying as the flush at a header row. Nothing else reads the accumulators
            // afterwards, so they are not reset here.
            if (0 != arrOutPropsName.Length)
            {
                bool bFound = false;
                // Verify All Inputs are there before insert
                for (int k = 0; k < nInProps; ++k)
                {
                    string strName = pBmlCorr.GetBMLInputPropertyId(k);
                    for (int l = 0; l < nInProps; ++l)
                    {
                        if (arrInPropsText[k] == strName)
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (false == bFound)
                    {
                        var msg = new PimsMessage("IDS_E625_2", new[] { "ABML" }, strName, "", new[] { strName, strBml });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        bValid = false;
                    }
                }

                // Verify all outputs are there before inserting
                bFound = false;
                for (int k = 0; k < nOutProps; ++k)
                {
                    string strName = pBmlCorr.GetBMLOutputPropertyId(k);
                    for (int l = 0; l < nOutProps; ++l)
                    {
                        if (arrOutPropsText[k] == strName)
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (false == bFound)
                    {
                        var msg =new PimsMessage("IDS_E626_2", new[] { "ABML" }, strName, "", new[] { strName, strBml });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                        bValid = false;
                    }
                }
                // Registers the last correlation under strBml. From here on, all later steps work
                // only on the model's tag list.
                pABmlCorr = m_ParentModel.Tags.AddABML(strBml);
                pABmlCorr.nCorrIndex = nCorrIndex;
                pABmlCorr.nCorrType = nCorrType;
                pABmlCorr.nSlacks = nSlacks;
                pABmlCorr.nInProps = nInProps;
                pABmlCorr.nOutProps = nOutProps;
                pABmlCorr.nCoeffs = nCoeffs;
                pABmlCorr.nCorrUser = nCorrUser;
                pABmlCorr.PCExpression = strCorrDef;
                for (int j = 0; j < nInProps; ++j)
                {
                    pABmlCorr.InProps.Add(arrInPropsName[j]);
                    pABmlCorr.InPropText.Add(arrInPropsText[j]);
                    pABmlCorr.Scale.Add(arrInPropScale[j]);
                    pABmlCorr.Offset.Add(arrInPropOffset[j]);
                }
                for (int j = 0; j < nOutProps; ++j)
                {
                    pABmlCorr.OutProps.Add(arrOutPropsName[j]);
                    pABmlCorr.OutPropText.Add(arrOutPropsText[j]);
                    pABmlCorr.Gain.Add(arrOutPropGain[j]);
                    pABmlCorr.Bias.Add(arrOutPropBias[j]);
                }
                for (int j = 0; j < nCoeffs; ++j)
                {
                    pABmlCorr.Coeffs.Add(arrCoeffsName[j]);
                    pABmlCorr.CoeffValues.Add(arrCoeffsValue[j]);
                }
            }
            // For each registered CARBOB2 tag with slacks, the trailing slack inputs are completed
            // and given guess columns in PGUESS, so that those inputs exist for every blend.
            PimsTableColumn tempCol = null;
            foreach (PimsABMLCorrelation pBmlC in m_ParentModel.Tags.ABMLCorrTagList)
            {
                if(pBmlC.Name == "CARBOB2")
                {
                    if(pBmlC.nSlacks > 0)
                    {
                        // The library instance is looked up again by name. If the lookup fails,
                        // pBmlCorr keeps whatever instance it last held.
                        nCorrIndex = m_ParentModel.pXLP.GetBMLCorrelationIndex(pBmlC.Name.ToUpper());
                        if(-1 < nCorrIndex)
                        {
                            pBmlCorr = m_ParentModel.pXLP.MakeAddBMLCorrelationInstance(nCorrIndex);
                        }
                        for(int i=pBmlC.nInProps-pBmlC.nSlacks; i<pBmlC.nInProps; ++i)
                        {
                            // An unfilled slack position is named from the first three characters
                            // of its library id: uppercase if PGUESS already has such a column,
                            // lowercase otherwise. The full id becomes its text, and a quality is
                            // registered for it with SkipSlackQuality set.
                            if(pBmlC.InProps[i] == null && null != pBmlCorr)
                            {
                                string BmlName = pBmlCorr.GetBMLInputPropertyId(i);
                                tempCol = pPGUESS.Columns[BmlName.Substring(0, 3)];
                                if( null != tempCol)
                                {
                                    pBmlC.InProps[i] = BmlName.Substring(0, 3);
                                }
                                else
                                {
                                    pBmlC.InProps[i] = BmlName.Substring(0, 3).ToLower();
                                }
                                pBmlC.InPropText[i] = BmlName;
                                PimsQuality pQ =m_ParentModel.Tags.AddQuality(pBmlC.InProps[i], this);
                                pQ.SkipSlackQuality = true;
                            }
                            // The slack input's column is added to PGUESS whether the slot was
                            // filled from the table or named above.
                            tempCol = pPGUESS.AddColumn(pBmlC.InProps[i]);

                            // For each blend in the BLNSPEC TYPE row with a value of 12 or more, a
                            // PGUESS cell still at 1.0E30 in the slack column is set to 999, and
                            // IDS_W634 names the slack, the blend and the correlation. For
                            // example, blend M1 with TYPE 13 and no guess gets 999.
                            PimsTableRow pPR = m_ParentModel.BLNSPEC.Rows["TYPE"];
                            if(null != pPR)
                            {
                                var pIterator = pPR.SparseColumnEntries;
                                foreach(PimsTableColumn pCol in pIterator)
                                {
                                    if(pPR[pCol] >= 12)
                                    {
                                        PimsTableRow prow = pPGUESS.Rows[pCol.Name];
                                        if(null != prow && prow[tempCol] == 1.0E30)
                                        {
                                            var msg = new PimsMessage("IDS_W634", new[] { "ABML", "PGUESS", "BLNSPEC" }, "", pCol.Name, new[] { pBmlC.InProps[i], pCol.Name, pBmlC.Name });
                                            PimsSession.Singleton.PimsMessages.Add(msg);
                                            prow[tempCol] = 999;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Next set all the default ND86 index correlation data
            var temps = new double[] { 0, 10, 30, 50, 70, 90, 100 };
            // temps holds the seven reference values that the temperature coefficients of ND86
            // correlations must match when an H94 option other than NONE is set. nTemps and
            // nPercentOffs are the upper limits on how many temperature and percent-off
            // coefficients are allowed.
            const int nTemps = 13;
            const int nPercentOffs = 25;
            foreach(PimsABMLCorrelation pABML in m_ParentModel.Tags.ABMLCorrTagList)
            {
                // For ND86 correlations, coefficient names starting with T are counted as
                // temperatures and names starting with P as percent offs. Each one with an
                // EMPTYVAL value reports IDS_E663, and the Keys[161] value is captured as dH94,
                // which stays -1 when that coefficient is absent.
                if( pABML.Name == "ND86TOPERCENTOFF"  ||  pABML.Name == "ND86FROMPERCENTOFF" )
                {
                    int nTempsTotal=0,nPercentOffsTotal=0;
                    int iCoeff;
                    double dH94 = -1;
                    for(iCoeff=0; iCoeff<pABML.nCoeffs ; ++iCoeff)
                    {
                        if(pABML.Coeffs[iCoeff] == m_ParentModel.Keys[161])
                            dH94 = pABML.CoeffValues[iCoeff];
                        else if( pABML.Coeffs[iCoeff] != null && pABML.Coeffs[iCoeff].StartsWith("T", false, m_ParentModel.englishCulture) )
                        {
                            ++nTempsTotal;
                            if( pABML.CoeffValues[iCoeff] == PimsTable.EMPTYVAL)
                            {
                                var msg = new PimsMessage("IDS_E663", new[] { "ABML" }, pABML.Coeffs[iCoeff], m_ParentModel.Keys[140], new[] { pABML.Coeffs[iCoeff], pABML.Name });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                        }
                        else if( pABML.Coeffs[iCoeff] != null && pABML.Coeffs[iCoeff].StartsWith("P", false, m_ParentModel.englishCulture) )
                        {
                            ++nPercentOffsTotal;
                            if( pABML.CoeffValues[iCoeff] == PimsTable.EMPTYVAL)
                            {
                                var msg = new PimsMessage("IDS_E663", new[] { "ABML" }, pABML.Coeffs[iCoeff], m_ParentModel.Keys[140], new[] { pABML.Coeffs[iCoeff], pABML.Name });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                        }
                    }
                    // Without a Keys[161] value, dH94 defaults to 0.0, the HC94 option code. It is
                    // written to that coefficient's slot when IndexOf returns more than 0, and
                    // otherwise to slot 0.
                    if(dH94 == -1)
                    {
                        dH94 = 0.0;
                        int iIndex = pABML.Coeffs.IndexOf(m_ParentModel.Keys[161]);
                        if( iIndex > 0)
                        {
                            pABML.CoeffValues[iIndex] = dH94;
                        }
                        else
                        {
                            pABML.CoeffValues[0]= dH94;
                        }
                    }
                    // default assignment
                    int nCount = 0;
                    if( nPercentOffsTotal == 0 )
                    {
                        ++nCount;
                        pABML.Coeffs[nCount + 1] = m_ParentModel.Keys[27] + nCount.ToString();
                        nPercentOffsTotal = nCount;
                    }
                    else
                    {
                        // The first nPercentOffsTotal - 1 property texts must each be named by a
                        // coefficient, and their values must not decrease. The texts are outputs
                        // for ND86TOPERCENTOFF and inputs for ND86FROMPERCENTOFF. dLas starts at
                        // -EMPTYVAL, so values 10, 20, 15 report IDS_E663 at 15. A text with no
                        // coefficient reports IDS_E663 without a position.
                        double dLas=-PimsTable.EMPTYVAL, dPrev=dLas;
                        for(int t=0; t < nPercentOffsTotal - 1; ++t )
                        {
                            string strName="";
                            if (pABML.Name == "ND86TOPERCENTOFF")
                            {
                                strName = pABML.OutPropText[t];
                            }
                            else if (pABML.Name == "ND86FROMPERCENTOFF")
                            {
                                strName = pABML.InPropText[t];
                            }

                            nCount = -1;
                            if( strName != null)
                            {
                                if( ( nCount = pABML.Coeffs.IndexOf(strName) ) > -1 )
                                {
                                    dPrev = pABML.CoeffValues[nCount];
                                }
                            }
                            if( nCount < 0 )
                            {
                                var msg = new PimsMessage("IDS_E663", new[] { "ABML" }, "", "", new[] { strName, pABML.Name });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            else
                            {
                                if( dPrev < dLas )
                                {
                                    var msg = new PimsMessage("IDS_E663", new[] { "ABML" }, strName, m_ParentModel.Keys[140], new[] { strName, pABML.Name });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                }
                                dLas = dPrev;
                            }
                        }
                    }
                    nCount=0;
                    // With no temperature coefficients, slot 23 is named Keys[157] plus "1" and
                    // given temps[0], which is 0. Otherwise every temperature text is checked for
                    // existence and order in the same way, with the roles swapped: inputs for TO
                    // and outputs for FROM.
                    if( nTempsTotal == 0 )
                    {
                        ++nCount;
                        pABML.Coeffs[nCount + 22] = m_ParentModel.Keys[157] + nCount.ToString();
                        pABML.CoeffValues[nCount + 22] = temps[nCount - 1];
                        nTempsTotal = nCount;
                    }
                    else
                    {
                        double dLas=-PimsTable.EMPTYVAL, dPrev=dLas;
                        for(int t=0; t < nTempsTotal ; ++t )
                        {
                            string strName="";
                            if (pABML.Name == "ND86TOPERCENTOFF")
                            {
                                strName = pABML.InPropText[t];
                            }
                            else if (pABML.Name == "ND86FROMPERCENTOFF")
                            {
                                strName = pABML.OutPropText[t];
                            }

                            nCount = -1;
                            if( strName != null)
                            {
                                if(( nCount = pABML.Coeffs.IndexOf(strName) ) > -1 )
                                {
                                    dPrev = pABML.CoeffValues[nCount];
                                }
                            }
                            if( nCount < 0 )
                            {
                                var msg = new PimsMessage("IDS_E663", new[] { "ABML" }, "", "", new[] { strName, pABML.Name });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            else
                            {
                                if( dPrev < dLas )
                                {
                                    var msg = new PimsMessage("IDS_E663", new[] { "ABML" }, strName, m_ParentModel.Keys[140], new[] { strName, pABML.Name });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                }
                                dLas =dPrev;
                            }
                        }

                        if(dH94 != 4.0 ) // Only check the temperatures when an H94 option other than NONE is used
                        {
                            string strH94 = "HC94";
                            if( dH94 == 1.0)
                            {strH94 = "THREEA11";}
                            else if( dH94 == 2.0)
                            {strH94 = "SIXORDER";}
                            else if( dH94 == 3.0)
                            {strH94 = "ETHYLS";}

                            // With an H94 option set, exactly seven temperatures are needed, or
                            // IDS_E665 is reported. Otherwise the t-th temperature must lie within
                            // 0.1 of temps[t]: 29.95 at t = 2 passes (difference 0.05), while 31
                            // fails.
                            if (nTempsTotal > 0 && nTempsTotal != temps.Length)
                            {
                                var msg = new PimsMessage("IDS_E665", new[] { "ABML" }, "", "", new[] { strH94, pABML.Name });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                            else
                            {
                                for(int t=0; t < nTempsTotal ; ++t )
                                {
                                    string strName = "";
                                    if (pABML.Name == "ND86TOPERCENTOFF")
                                    {
                                        strName = pABML.InPropText[t];
                                    }
                                    else if (pABML.Name == "ND86FROMPERCENTOFF")
                                    {
                                        strName = pABML.OutPropText[t];
                                    }

                                    nCount = -1;
                                    if( strName != null)
                                    {
                                        nCount = pABML.Coeffs.IndexOf(strName);
                                    }
                                    if( nCount > -1 )
                                    {
                                        if( Math.Abs(pABML.CoeffValues[nCount] - temps[t]) > 0.1 )
                                        {
                                            var msg = new PimsMessage("IDS_E665", new[] { "ABML" }, "", "", new[] { strH94, pABML.Name });
                                            PimsSession.Singleton.PimsMessages.Add(msg);
                                        }
                                    }
                                    else
                                    {
                                        var msg = new PimsMessage("IDS_E665", new[] { "ABML" }, strName, "", new[] { strH94, pABML.Name });
                                        PimsSession.Singleton.PimsMessages.Add(msg);
                                    }
                                }
                            }
                        }
                    }
                    // Only the first failing check reports. Fewer than two temperatures or two
                    // percent offs gives IDS_E663; otherwise more than 13 temperatures or more
                    // than 25 percent offs gives IDS_E664 with the limit.
                    if(nTempsTotal<2 || nPercentOffsTotal<2)
                    {
                        var msg = new PimsMessage("IDS_E663", new[] { "ABML" }, "", "", new[] { "", pABML.Name });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }
                    else if( nTempsTotal > nTemps )
                    {
                        var msg = new PimsMessage("IDS_E664", new[] { "ABML" }, "", "", new[] { "D86_Temperature", nTemps.ToString(), pABML.Name });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }
                    else if(nPercentOffsTotal > nPercentOffs )
                    {
                        var msg = new PimsMessage("IDS_E664", new[] { "ABML" }, "", "", new[] { "Percent Offs", nPercentOffs.ToString(), pABML.Name });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }
                    //check to see if the property is even in the added properties
                    //for nInProps
                    for(iCoeff =0; iCoeff < pABML.nInProps; ++iCoeff)
                    {
                        // Every input and output text of an ND86 correlation must also appear
                        // among its coefficient names. Each missing one reports IDS_E666.
                        if(false == pABML.Coeffs.Contains(pABML.InPropText[iCoeff]) )
                        {
                            var msg = new PimsMessage("IDS_E666", new[] { "ABML" }, pABML.InPropText[iCoeff], "", new[] { "", pABML.InPropText[iCoeff], pABML.Name });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                    }

                    //check to see if the property is even in the added properties
                    //for nOutProps
                    for(iCoeff =0; iCoeff < pABML.nOutProps; ++iCoeff)
                    {
                        if( !pABML.Coeffs.Contains(pABML.OutPropText[iCoeff]) )
                        {
                            var msg = new PimsMessage("IDS_E666", new[] { "ABML" }, pABML.OutPropText[iCoeff], "", new[] { pABML.OutPropText[iCoeff], pABML.Name });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                    }
                }
            }

            // Now handle the ABML Blend portion of the correlation
            double[] Values = new double[0];
            // Blend columns are columns whose first field names a blend material. Their second
            // field is the column kind, scale, "OFFST", gain or bias, as split by ParseColumnTag.
            // For each such column the rows are scanned again to collect per-blend arrays.
            foreach(PimsTableColumn pCol in Columns)
            {
                PimsMaterial mtl = m_ParentModel.Tags.Materials(pCol.Field[0]);
                if (null != mtl && mtl.IsBlend)
                {
                    // pABmlCorr still holds whatever the previous steps left in it until the first
                    // header row of this scan replaces it.
                    for (int i = 0; i < Rows.RowList.Count; ++i)
                    {
                        pRow = (PimsTableRow)Rows.RowList[i];
                        // A header row switches to the registered tag with that uppercased name
                        // and moves one row forward, so the section check below sees the next row.
                        if (pRow.Field[0] == m_ParentModel.Keys[135])
                        {
                            strBml = pRow.Text;
                            strBml = strBml.ToUpper();
                            pABmlCorr = m_ParentModel.Tags.ABMLCorrs(strBml);
                            // Extra advance to inputs section
                            pRow = (PimsTableRow)Rows.RowList[++i];
                        }
                        if (null != pABmlCorr)
                        {
                            if (pCol.Field[1] == m_ParentModel.Keys[68] || pCol.Field[1] == "OFFST")
                            {
                                // Input properties
                                if (pRow.Field[0] == m_ParentModel.Keys[136])
                                {
                                    // For a scale or "OFFST" column, the input section is read
                                    // into an array sized to the tag's input count. The array is
                                    // stored by material name in BlendScale or BlendOffset.
                                    Values = new double[pABmlCorr.nInProps];
                                    pRow = (PimsTableRow)Rows.RowList[++i];
                                    int j = 0;
                                    while (pRow.Field[0] != m_ParentModel.Keys[137])
                                    {
                                        // gg starts at the row's ordinal j and moves to the
                                        // position of the InProps entry that equals the row's
                                        // field. With InProps [A,B,C] and rows C then A, the
                                        // values land at positions 2 and 0. An empty cell gives
                                        // 0.0 for offset and 1.0 for scale.
                                        int gg = j;
                                        for (int k = 0; k < pABmlCorr.nInProps; ++k)
                                        {
                                            string InProp = pABmlCorr.InProps[k];
                                            if (InProp == pRow.Field[0])
                                            {
                                                gg = k;
                                                break;
                                            }
                                        }
                                        if (pRow[pCol] != PimsTable.EMPTYVAL)
                                            Values[gg] = pRow[pCol];
                                        else if (pCol.Field[1] == "OFFST")
                                            Values[gg] = 0.0;
                                        else if (pCol.Field[1] == m_ParentModel.Keys[68])
                                            Values[gg] = 1.0;
                                        pRow = (PimsTableRow)Rows.RowList[++i];
                                        ++j;
                                    }
                                    if (null != pABmlCorr && pCol.Field[1] == m_ParentModel.Keys[68])
                                        pABmlCorr.BlendScale.Add(mtl.Name, Values);
                                    else if (null != pABmlCorr && pCol.Field[1] == "OFFST")
                                        pABmlCorr.BlendOffset.Add(mtl.Name, Values);
                                }
                            }
                            else if (pCol.Field[1] == m_ParentModel.Keys[133] || pCol.Field[1] == m_ParentModel.Keys[134])
                            {
                                // Output properties
                                if (pRow.Field[0] == m_ParentModel.Keys[138])
                                {
                                    // Gain and bias columns are read the same way from the output
                                    // section, matched against OutProps, with empty cells giving
                                    // 1.0 for gain and 0.0 for bias. The arrays are stored in
                                    // BlendGain or BlendBias by material name.
                                    Values = new double[pABmlCorr.nOutProps];
                                    pRow = (PimsTableRow)Rows.RowList[++i];
                                    int j = 0;
                                    while (pRow.Field[0] != m_ParentModel.Keys[139])
                                    {
                                        int gg = j;
                                        for (int k = 0; k < pABmlCorr.nOutProps; ++k)
                                        {
                                            string OutProp = pABmlCorr.OutProps[k];
                                            if (OutProp == pRow.Field[0])
                                            {
                                                gg = k;
                                                break;
                                            }
                                        }
                                        if (pRow[pCol] != PimsTable.EMPTYVAL)
                                            Values[gg] = pRow[pCol];
                                        else if (pCol.Field[1] == m_ParentModel.Keys[134])
                                            Values[gg] = 0.0;
                                        else if (pCol.Field[1] == m_ParentModel.Keys[133])
                                            Values[gg] = 1.0;
                                        pRow = (PimsTableRow)Rows.RowList[++i];
                                        ++j;
                                    }
                                    if (null != pABmlCorr && pCol.Field[1] == m_ParentModel.Keys[133])
                                        pABmlCorr.BlendGain.Add(mtl.Name, Values);
                                    else if (null != pABmlCorr && pCol.Field[1] == m_ParentModel.Keys[134])
                                        pABmlCorr.BlendBias.Add(mtl.Name, Values);
                                }
                            }
                        }
                    }
                }
            }
            // Count the outputs that are in use and set the NPTS coefficient
            // to the number of actual outputs
            pABmlCorr = m_ParentModel.Tags.ABMLCorrs("EVAPORATIVE");
            // EVAPORATIVE gets NPTS set to the number of non-null outputs; 5 output slots with 3
            // filled give 3. If NPTS is already a coefficient at a position above 0, it is set
            // there. Otherwise the first library position named NPTS whose tag slot is still null
            // receives the name and count.
            if (null != pABmlCorr)
            {
                int nOuts = 0;
                for (int i = 0; i < pABmlCorr.nOutProps; ++i)
                {
                    if (null != pABmlCorr.OutProps[i])
                    {
                        ++nOuts;
                    }
                }

                int iPos = pABmlCorr.Coeffs.IndexOf("NPTS");
                if (iPos > 0)
                {
                    pABmlCorr.CoeffValues[iPos] = nOuts;
                }
                else
                {
                    nCorrIndex = m_ParentModel.pXLP.GetBMLCorrelationIndex(pABmlCorr.Name.ToUpper());
                    if (-1 < nCorrIndex)
                    {
                        pBmlCorr = m_ParentModel.pXLP.MakeAddBMLCorrelationInstance(nCorrIndex);
                        for (int i = 0; i < pBmlCorr.GetBMLCoefficientCount(); ++i)
                        {
                            pBmlCorr.GetBMLCoefficientValue(i, ref strBmlCorr, ref dCoeffDef);
                            if (strBmlCorr == "NPTS" && pABmlCorr.Coeffs[i] == null)
                            {
                                pABmlCorr.Coeffs[i] = "NPTS";
                                pABmlCorr.CoeffValues[i] = nOuts;
                                break;
                            }
                        }
                    }
                }
            }
#region "Property Calculator On Blend Correlation"
            // Look up the property used for VOLETOH in the CARBOB correlation and place it
            // in the middle input slot of the related correlations
            pABmlCorr = m_ParentModel.Tags.ABMLCorrs("CARBOB");
            // The input named for VOLETOH in CARBOB (the last such one, if there are several) is
            // copied into the middle input slot of the related correlations listed below, with its
            // text set to "VOLETOH". With 7 inputs, the middle slot is index 3.
            if (pABmlCorr != null)
            {
                string InPropName = "";
                for (int i = 0; i < pABmlCorr.nInProps; ++i)
                {
                    if (pABmlCorr.InPropText[i] == "VOLETOH")
                    {
                        InPropName = pABmlCorr.InProps[i];
                    }
                }
                foreach (PimsABMLCorrelation pAC in m_ParentModel.Tags.ABMLCorrTagList)
                {
                    strBml = pAC.Name.ToUpper();
                    if ( strBml == "CRVP" || strBml == "CT10BLEND" || strBml == "CT50BLEND" || strBml == "CT90BLEND" || strBml == "CD86ONE90BLEND" || strBml == "CD86FROMPERCENTOFF" )
                    {
                        int iIndex = (int)Math.Floor(pAC.nInProps / 2.0);
                        pAC.InProps[iIndex] = InPropName;
                        pAC.InPropText[ iIndex] = "VOLETOH";
                    }
                }
            }
            #endregion
            // For ND86FROMPERCENTOFF, an existing NTEMP is set to the output count and an existing
            // NPOFF to the input count. When either is missing, it is placed at the first null
            // library position of that name and given the count of non-null slots instead. For
            // example, 4 output slots with 3 filled give 4 on the first path and 3 on the second.
            pABmlCorr = m_ParentModel.Tags.ABMLCorrs("ND86FROMPERCENTOFF");
            if (pABmlCorr != null)
            {
                nCorrIndex = m_ParentModel.pXLP.GetBMLCorrelationIndex(pABmlCorr.Name.ToUpper());
                if (-1 < nCorrIndex)
                {
                    pBmlCorr = m_ParentModel.pXLP.MakeAddBMLCorrelationInstance(nCorrIndex);
                }
                int iPos = pABmlCorr.Coeffs.IndexOf("NTEMP");
                if (iPos > 0)
                {
                    pABmlCorr.CoeffValues[iPos] = pABmlCorr.nOutProps;
                }
                else if (null != pBmlCorr)
                {
                    for (int i = 0; i < pBmlCorr.GetBMLCoefficientCount(); ++i)
                    {
                        pBmlCorr.GetBMLCoefficientValue(i, ref strBmlCorr, ref dCoeffDef);
                        if (strBmlCorr == "NTEMP" && pABmlCorr.Coeffs[i] == null)
                        {
                            pABmlCorr.Coeffs[i] = "NTEMP";
                            int gg = 0;
                            for (int k = 0; k < pABmlCorr.nOutProps; ++k)
                            {
                                if (pABmlCorr.OutProps[k] != null)
                                {
                                    ++gg;
                                }
                            }
                            pABmlCorr.CoeffValues[i] = gg;
                            break;
                        }
                    }
                }
                iPos = pABmlCorr.Coeffs.IndexOf("NPOFF");
                if (iPos > 0)
                {
                    pABmlCorr.CoeffValues[iPos] = pABmlCorr.nInProps;
                }
                else if (null != pBmlCorr)
                {
                    for (int i = 0; i < pBmlCorr.GetBMLCoefficientCount(); ++i)
                    {
                        pBmlCorr.GetBMLCoefficientValue(i, ref strBmlCorr, ref dCoeffDef);
                        if (strBmlCorr == "NPOFF" && pABmlCorr.Coeffs[i] == null)
                        {
                            pABmlCorr.Coeffs[i] = "NPOFF";
                            int gg = 0;
                            for (int k = 0; k < pABmlCorr.nInProps; ++k)
                            {
                                if (pABmlCorr.InProps[k] != null)
                                {
                                    ++gg;
                                }
                            }
                            pABmlCorr.CoeffValues[i] = gg;
                            break;
                        }
                    }
                }
            }
            // ND86TOPERCENTOFF mirrors the step above with the roles swapped: NPOFF counts outputs
            // and NTEMP counts inputs.
            pABmlCorr = m_ParentModel.Tags.ABMLCorrs("ND86TOPERCENTOFF");
            if (pABmlCorr != null)
            {
                nCorrIndex = m_ParentModel.pXLP.GetBMLCorrelationIndex(pABmlCorr.Name.ToUpper());
                if (-1 < nCorrIndex)
                {
                    pBmlCorr = m_ParentModel.pXLP.MakeAddBMLCorrelationInstance(nCorrIndex);
                }
                int iPos = pABmlCorr.Coeffs.IndexOf("NPOFF");
                if (iPos > 0)
                {
                    pABmlCorr.CoeffValues[iPos] = pABmlCorr.nOutProps;
                }
                else if (null != pBmlCorr)
                {
                    for (int i = 0; i < pBmlCorr.GetBMLCoefficientCount(); ++i)
                    {
                        pBmlCorr.GetBMLCoefficientValue(i, ref strBmlCorr, ref dCoeffDef);
                        if (strBmlCorr == "NPOFF" && pABmlCorr.Coeffs[i] == null)
                        {
                            pABmlCorr.Coeffs[i] = "NPOFF";
                            int gg = 0;
                            for (int k = 0; k < pABmlCorr.nOutProps; ++k)
                            {
                                if (pABmlCorr.OutProps[k] != null)
                                {
                                    ++gg;
                                }
                            }
                            pABmlCorr.CoeffValues[i] = gg;
                            break;
                        }
                    }
                }

                iPos = pABmlCorr.Coeffs.IndexOf("NTEMP");
                if (iPos > 0)
                {
                    pABmlCorr.CoeffValues[iPos] = pABmlCorr.nInProps;
                }
                else if (null != pBmlCorr)
                {
                    for (int i = 0; i < pBmlCorr.GetBMLCoefficientCount(); ++i)
                    {
                        pBmlCorr.GetBMLCoefficientValue(i, ref strBmlCorr, ref dCoeffDef);
                        if (strBmlCorr == "NTEMP" && pABmlCorr.Coeffs[i] == null)
                        {
                            pABmlCorr.Coeffs[i] = "NTEMP";
                            int gg = 0;
                            for (int k = 0; k < pABmlCorr.nInProps; ++k)
                            {
                                if (pABmlCorr.InProps[k] != null)
                                {
                                    ++gg;
                                }
                            }
                            pABmlCorr.CoeffValues[i] = gg;
                            break;
                        }
                    }
                }
            }
#region "Copy RVP into RVPINDEX"
            // When RVP has a P1 coefficient, its value is appended as a P1 coefficient to
            // RVPINDEX, and RVPINDEX's nCoeffs is set to 1 regardless of the entries its lists
            // already hold.
            pABmlCorr = m_ParentModel.Tags.ABMLCorrs("RVP");
            if (null != pABmlCorr && pABmlCorr.Coeffs.Count > 0)
            {
                int indx=pABmlCorr.Coeffs.IndexOf("P1");
                if( indx >= 0)
                {
                    double dVal = pABmlCorr.CoeffValues[indx];
                    pABmlCorr = m_ParentModel.Tags.ABMLCorrs("RVPINDEX");
                    if( null != pABmlCorr)
                    {
                        pABmlCorr.nCoeffs=1;
                        pABmlCorr.Coeffs.Add("P1");
                        pABmlCorr.CoeffValues.Add( dVal );
                    }
                }
            }
            #endregion
            // Only a manager created at the start of this call is destroyed and cleared, so a pXLP
            // that already existed before Validate stays live for the caller.
            if (bXLP)
            {
                // Need to free
                m_ParentModel.pXLP.DestroyXLP();
                m_ParentModel.pXLP = null;
            }
            return bValid;
        }
        /// <summary>
        /// A function a "translate" the correlation input names to one another.
        /// This works around a few PIMS label to BML label discrepancies
        /// </summary>
        private bool CheckInputName(string strCorrName, string InProp, string strTest)
        {
            // Input aliases are accepted only for CARBOB and the three CT blend correlations;
            // every other correlation needs an exact id match at the call site.
            if( strCorrName != "CARBOB" && strCorrName != "CT10BLEND" && strCorrName != "CT50BLEND" && strCorrName != "CT90BLEND")
            {
                return false;
            }

            // A five-character CARBOB text, or a six-character text for any of the four
            // correlations, matches the library id that nameConcat builds from "OBS" and the
            // text's last three characters. For example, CARBOB with "ABXYZ" is compared with
            // nameConcat("OBS","XYZ").
            if ((strCorrName == "CARBOB" && strTest.Length == 5 && InProp == m_ParentModel.nameConcat("OBS", strTest.Substring(2, 3))) ||
                (strTest.Length == 6 && InProp == m_ParentModel.nameConcat("OBS", strTest.Substring(3, 3))))
            {
                return true;
            }
            else if ((strCorrName == "CT10BLEND" || strCorrName == "CT50BLEND" || strCorrName == "CT90BLEND")
                 &&   InProp == strTest.Substring(0, 3) )
            {
                // The CT blend correlations also accept a library id equal to the first three
                // characters of the text. A text shorter than three characters makes Substring
                // throw here.
                return true;
            }

            return false;
        }
        private bool CheckOutputName(string strCorrName, string OutProp, string strTest)
        {
            // Output aliases apply to the six correlations that also get the VOLETOH middle input.
            // They accept a library id equal to nameConcat of "OBS" with the whole uppercased
            // text.
            if (strCorrName != "CRVP" && strCorrName != "CT10BLEND" && strCorrName != "CT50BLEND" && strCorrName != "CT90BLEND" && strCorrName != "CD86ONE90BLEND" && strCorrName != "CD86FROMPERCENTOFF")
            {
                return false;
            }

            if (OutProp == m_ParentModel.nameConcat("OBS", strTest))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Execute the generation operation, calculate bml correlations
        /// </summary>
        /// <returns>True if valid</returns>
        public override bool Generate()
        {
            // Start by validating and checking table structures
            bool bValid = base.Generate();
            // Return if there are no rows to process
            if (0 == Rows.RowList.Count)
                return bValid;

            // Generate relies on m_ParentModel.pXLP and the tags that Validate registered. Unlike
            // Validate, it does not create a pXLP, so one must already exist.
            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPEquation pAddLinEqn = null;
            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPEquation pAddNonLinEqn = null;
            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pQVbl = null;
            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pOutProp = null;
            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pInProp = null;
            PimsRecursion pRec = null;
            double [] dummyDoubleArray = new double[0];
            PimsTable pBLNSPEC = m_ParentModel.BLNSPEC;

            // Now Iterate over the data
            foreach (PimsABMLCorrelation pBmlCorr in m_ParentModel.Tags.ABMLCorrTagList)
            {
                // Per-output special tags such as "GNDXF+ABC" are cut back to "GNDXF". That is not
                // a library name, so those tags are processed only through a nonzero nCorrUser.
                string strBmlCorr = pBmlCorr.Name.ToUpper();
                int nCorrIndex;
                if (strBmlCorr.Contains("+"))
                {
                    int iPlus = strBmlCorr.IndexOf("+");
                    strBmlCorr = strBmlCorr.Remove(iPlus);
                }

                nCorrIndex = m_ParentModel.pXLP.GetBMLCorrelationIndex(strBmlCorr);
                // Index correlations and the EPA and CARB family names are not built here.
                // Everything else with a library index or a user-defined source is built.
                if ((nCorrIndex >= 0) || (pBmlCorr.nCorrUser != 0))
                {
                    // Index relations and special definition relations are skipped
                    if ((!pBmlCorr.IsIndexCorrelation) && (strBmlCorr != "EPA") && (strBmlCorr != "CARB") && (strBmlCorr != "CARB3") && (strBmlCorr != "CARB3M"))
                    {
                        // The BLNSPEC TYPE row holds a numeric code per blend that filters which
                        // correlation applies to which blend.
                        PimsTableRow pBlndRow = pBLNSPEC.Rows["TYPE"];
                        // Cycle the output properties and add the material contributions
                        for (int j = 0; j < pBmlCorr.nOutProps; ++j)
                        {
                            if (pBmlCorr.OutProps[j] != null)
                            {
                                PimsQuality pQual = m_ParentModel.Tags.Qualities(pBmlCorr.OutProps[j]);
                                // Two BLNSPEC rows are tried for each output property, the one
                                // named with the prefix "N" and the one named with "X". Each
                                // sparse column entry of either row is a contributing material or
                                // group.
                                for (int type = 0; type < 2; ++type)
                                {
                                    PimsTableRow pRow = null;
                                    if (type == 0)
                                    {
                                        pRow = pBLNSPEC.Rows[m_ParentModel.nameConcat("N", pBmlCorr.OutProps[j])];
                                    }
                                    else
                                    {
                                        pRow = pBLNSPEC.Rows[m_ParentModel.nameConcat("X", pBmlCorr.OutProps[j])];
                                    }
                                    if (null != pRow)
                                    {
                                        // Only get the contributing materials for sparse columns
                                        var iterRow = pRow.SparseColumnEntries;
                                        foreach (PimsTableColumn pCol in iterRow)
                                        {
                                            // Blends without a TYPE entry (1e+30) skip the filter.
                                            // RBOB keeps codes up to 2 and code 11; CARBOB keeps 4
                                            // to 7; CARBOB2 keeps 3 to 5 and 8 to 14 except 11.
                                            // Warnings IDS_W668_1 to IDS_W668_5 flag particular
                                            // codes that are kept.
                                            if ((pBlndRow != null) && (pBlndRow[pCol] != 1e+30))
                                            {
                                                int nEffect = Convert.ToInt32(pBlndRow[pCol]);
                                                if (((pBmlCorr.Name == "RBOB") && (nEffect != 11) && (nEffect > 2)) ||
                                                    ((pBmlCorr.Name == "CARBOB") && ((nEffect < 4) || (nEffect > 7))) ||
                                                    ((pBmlCorr.Name == "CARBOB2") && ((nEffect < 8) || (nEffect == 11) || (nEffect > 14)) && ((nEffect < 3) || (nEffect > 5))))
                                                {
                                                    continue;
                                                }
                                                if ((pBmlCorr.Name == "RBOB") && nEffect == 1)
                                                {
                                                    var msg = new PimsMessage("IDS_W668_1", new[] { "BLNSPEC" }, pRow.Name, pCol.Name, new[] { pRow.Field[0], pRow.Field[1], pCol.Name });
                                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                                }
                                                if ((pBmlCorr.Name == "RBOB") && nEffect == 2)
                                                {
                                                    var msg = new PimsMessage("IDS_W668_2", new[] { "BLNSPEC" }, pRow.Name, pCol.Name, new[] { pRow.Field[0], pRow.Field[1], pCol.Name });
                                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                                }
                                                if ((pBmlCorr.Name == "CARBOB2") && nEffect == 3)
                                                {
                                                    var msg = new PimsMessage("IDS_W668_3", new[] { "BLNSPEC" }, pRow.Name, pCol.Name, new[] { pRow.Field[0], pRow.Field[1], pCol.Name });
                                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                                }
                                                if (pBmlCorr.Name == "CARBOB")
                                                {
                                                    if (nEffect == 4 || nEffect == 5)
                                                    {
                                                        var msg = new PimsMessage("IDS_W668_4", new[] { "BLNSPEC" }, pRow.Name, pCol.Name, new[] { pRow.Field[0], pRow.Field[1], pCol.Name });
                                                        PimsSession.Singleton.PimsMessages.Add(msg);
                                                    }
                                                }
                                                if (pBmlCorr.Name == "CARBOB2")
                                                {
                                                    if (nEffect == 4 || nEffect == 5)
                                                    {
                                                        var msg = new PimsMessage("IDS_W668_5", new[] { "BLNSPEC" }, pRow.Name, pCol.Name, new[] { pRow.Field[0], pRow.Field[1], pCol.Name });
                                                        PimsSession.Singleton.PimsMessages.Add(msg);
                                                    }
                                                }
                                            }
                                            // if modifying outputs
                                            string OutProp = pBmlCorr.OutProps[j];
                                            // OutProp switches to a separate tag from ABMLNewTag
                                            // when the table-wide or this blend's gain or bias
                                            // differs from 1 and 0. The nonlinearity then writes
                                            // to that variable, and a linear equation at the end
                                            // of the period loop links it to the original
                                            // property.
                                            if (pBmlCorr.Gain[j] != 1.0 || pBmlCorr.Bias[j] != 0.0)
                                            {
                                                OutProp = m_ParentModel.ABMLNewTag(pBmlCorr.OutProps[j]);
                                            }
                                            if ((pBmlCorr.BlendGain.ContainsKey(pCol.Name) && pBmlCorr.BlendGain[pCol.Name][j] != 1.0)
                                                || (pBmlCorr.BlendBias.ContainsKey(pCol.Name) && pBmlCorr.BlendBias[pCol.Name][j] != 0.0)
                                                )
                                            {
                                                // We have made hardcopy change so keep track of it
                                                OutProp = m_ParentModel.ABMLNewTag(pBmlCorr.OutProps[j]);
                                            }
                                            // The column name is resolved as a material or a
                                            // group. Columns that are neither are skipped, and
                                            // each accepted column is built once per period.
                                            PimsMaterial mtl = m_ParentModel.Tags.Materials(pCol.Name);
                                            PimsGroup grp = m_ParentModel.Tags.Groups(pCol.Name);
                                            // Either a material or group
                                            if ((null != mtl) || (null != grp))
                                            {
                                                // baseIndex counts the periods and is passed to
                                                // GetXlpVar, so recursion variables resolve for the
                                                // current period.
                                                int baseIndex = 0;
                                                // Do it for every period
                                                foreach (PimsPeriod pPer in m_ParentModel.Tags.PeriodTagList)
                                                {
                                                    m_ParentModel.PeriodContext = pPer;
                                                    // A group gets one linear equation per period. For
                                                    // each member with a non-empty entry in this BLNSPEC
                                                    // row, it gains a -1 bilinear term of the member's
                                                    // blend variable (QVBL, or QWBL for weight
                                                    // qualities) times its quality variable. No
                                                    // nonlinearity is built for groups.
                                                    if (mtl == null && grp != null)
                                                    {
                                                        pAddLinEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat(pRow.Name, grp.Name, pPer.PeriodName, m_ParentModel.Name));
                                                        foreach (PimsMaterial mtl2 in grp.MemberList)
                                                        {
                                                            PimsTableColumn col = m_ParentModel.BLNSPEC.Columns[mtl2.Name];
                                                            if (null != col && pRow[col] != 1e+30)
                                                            {
                                                                pQVbl = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QVBL", mtl2.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                if (pQual != null && pQual.WeightQuality)
                                                                {
                                                                    pQVbl = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QWBL", mtl2.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                }

                                                                // A recursion on the property and material supplies
                                                                // the quality variable. Otherwise a Q variable named
                                                                // from the property, material, period and model is
                                                                // created or fetched.
                                                                pRec = m_ParentModel.GetRecursion(pBmlCorr.OutProps[j], mtl2.Name);
                                                                if (null != pRec)
                                                                {
                                                                    pOutProp = pRec.GetXlpVar(m_ParentModel, baseIndex);
                                                                }
                                                                else
                                                                {
                                                                    pOutProp = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pBmlCorr.OutProps[j], mtl2.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                }
                                                                m_ParentModel.AddBilinearTerm(pAddLinEqn, pQVbl, pOutProp, -1.0);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A material gets the same -1 bilinear term in the
                                                        // equation named from the BLNSPEC row, the material
                                                        // and the period, and then continues to the
                                                        // nonlinear part.
                                                        pAddLinEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat(pRow.Name, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                        pQVbl = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QVBL", mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                        if (pQual != null && pQual.WeightQuality)
                                                        {
                                                            pQVbl = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QWBL", mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                        }

                                                        pRec = m_ParentModel.GetRecursion(pBmlCorr.OutProps[j], mtl.Name);
                                                        if (null != pRec)
                                                        {
                                                            pOutProp = pRec.GetXlpVar(m_ParentModel, baseIndex);
                                                        }
                                                        else
                                                        {
                                                            pOutProp = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pBmlCorr.OutProps[j], mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                        }
                                                        m_ParentModel.AddBilinearTerm(pAddLinEqn, pQVbl, pOutProp, -1.0);
                                                        // For a modified output, pOutProp is moved to the
                                                        // separate variable, so the nonlinearity below
                                                        // writes to it and not to the original quality.
                                                        if (OutProp != pBmlCorr.OutProps[j])
                                                        {
                                                            // we have a hardcopy of a modifed property that needs to be defined so that nonlinearities have a place to reference
                                                            pRec = m_ParentModel.GetRecursion(OutProp, mtl.Name);
                                                            if (null != pRec)
                                                            {
                                                                pOutProp = pRec.GetXlpVar(m_ParentModel, baseIndex);
                                                            }
                                                            else
                                                            {
                                                                pOutProp = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", OutProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                            }
                                                        }
                                                        // Check to see if an equation exists under the the output property name
                                                        pAddNonLinEqn = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat("Q", pBmlCorr.OutProps[j], mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                        if (null == pAddNonLinEqn)
                                                        {
                                                            // if not set it up normally
                                                            pAddNonLinEqn = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("Q", pBmlCorr.OutProps[j], mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                            Belnelia.SupplyChain.PIMS.ManagedXLP.XLPNonlinearity pNonLin = null;
                                                            // Built-in BML correlation
                                                            if (nCorrIndex >= 0)
                                                            {
                                                                pNonLin = null;
                                                                Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable tempVar = null;
                                                                // For library correlations, a recursion on the
                                                                // output uses the WRAP form with the pool-collector
                                                                // variable. Otherwise the WRAP form uses the
                                                                // material's QVBL or QWBL variable when one exists
                                                                // for the quality.
                                                                PimsRecursion pcRec = m_ParentModel.GetRecursion(pBmlCorr.OutProps[j], mtl.Name);
                                                                if (pcRec != null)
                                                                {
                                                                    tempVar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat(pcRec.PoolCollectorColumn, pPer.PeriodName, m_ParentModel.Name));
                                                                    pNonLin = m_ParentModel.pXLP.MakeNonLinearityFastWRAP(strBmlCorr, (short)j, pAddNonLinEqn, 1.0);
                                                                    if (null != pNonLin)
                                                                    {
                                                                        m_ParentModel.pXLP.AddNonLinearityVariable(pNonLin, pOutProp);
                                                                        m_ParentModel.pXLP.AddNonLinearityVariable(pNonLin, tempVar);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    PimsQuality tempQual = m_ParentModel.Tags.Qualities(pBmlCorr.OutProps[j]);
                                                                    if (tempQual != null && !tempQual.WeightQuality)
                                                                    {
                                                                        tempVar = m_ParentModel.pXLP.FindVariableObject(m_ParentModel.nameConcat("QVBL", mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                    }
                                                                    else if (tempQual != null)
                                                                    {
                                                                        tempVar = m_ParentModel.pXLP.FindVariableObject(m_ParentModel.nameConcat("QWBL", mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                    }
                                                                    if (null != tempVar)
                                                                    {
                                                                        pNonLin = m_ParentModel.pXLP.MakeNonLinearityFastWRAP(strBmlCorr, (short)j, pAddNonLinEqn, 1.0);
                                                                        if (null != pNonLin)
                                                                        {
                                                                            m_ParentModel.pXLP.AddNonLinearityVariable(pNonLin, pOutProp);
                                                                            m_ParentModel.pXLP.AddNonLinearityVariable(pNonLin, tempVar);
                                                                        }
                                                                    }
                                                                }
                                                                // If no WRAP nonlinearity was made, the BML form is
                                                                // used with weight -1, and the output is added
                                                                // linearly with +1, so that equation balances the
                                                                // output against the correlation value.
                                                                if (null == pNonLin)
                                                                {
                                                                    pNonLin = m_ParentModel.pXLP.MakeNonLinearityFastBML(strBmlCorr, (short)j, pAddNonLinEqn, -1.0);
                                                                    m_ParentModel.pXLP.AddNonLinearityVariable(pNonLin, pOutProp);
                                                                    m_ParentModel.NewXLPLinearNonZero(pAddNonLinEqn, pOutProp, 1.0);
                                                                }
                                                                if (null == pNonLin)
                                                                    continue;
                                                                // The output, and the partner variable of any map
                                                                // that pairs it for this blend, are passed to
                                                                // MakeCheckDerivedProperty.
                                                                m_ParentModel.MakeCheckDerivedProperty(m_ParentModel.pXLP, pOutProp); // Check for derived quality
                                                                // Is this hardcopy
                                                                foreach (PimsABMLMap pMap in m_ParentModel.Tags.ABMLMapTagList)
                                                                {
                                                                    Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pTemp = null;
                                                                    if (pMap.InProp == OutProp && pMap.Blends.Contains(mtl.Name))
                                                                    {
                                                                        pTemp = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pMap.OutProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                    }
                                                                    else if (pMap.OutProp == OutProp && pMap.Blends.Contains(mtl.Name))
                                                                    {
                                                                        pTemp = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pMap.InProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                    }
                                                                    if (pTemp != null)
                                                                    {
                                                                        m_ParentModel.MakeCheckDerivedProperty(m_ParentModel.pXLP, pTemp); // Check for derived quality
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (pBmlCorr.nCorrUser == 1)
                                                                {
                                                                    string Expression = pBmlCorr.PCExpression;
                                                                    // For forward property calculators, each whole-word
                                                                    // input name in the expression is replaced by its Q
                                                                    // variable name, and the output variable is
                                                                    // subtracted. For example, "A+B" for M1 in P1
                                                                    // becomes Q(A,M1,P1)+Q(B,M1,P1) minus the output
                                                                    // name.
                                                                    if (pBmlCorr.nCorrType != -5)
                                                                    {
                                                                        for (int i = 0; i < pBmlCorr.nInProps; ++i)
                                                                        {
                                                                            if (pBmlCorr.InProps[i] != null)
                                                                            {
                                                                                // If the text right after the first '!' starts with
                                                                                // the current input name, every '!' in the
                                                                                // expression is removed before the substitution.
                                                                                int iPmodel = Expression.IndexOf('!');
                                                                                if (iPmodel >= 0)
                                                                                {
                                                                                    if (Expression.Substring(iPmodel + 1, pBmlCorr.InProps[i].Length) == pBmlCorr.InProps[i])
                                                                                    {
                                                                                        Expression = Expression.Replace("!", "");
                                                                                    }
                                                                                }
                                                                                string strRaw = m_ParentModel.nameConcat("Q", pBmlCorr.InProps[i], mtl.Name, pPer.PeriodName, m_ParentModel.Name);
                                                                                // this function replaces expressions of whole words, so PC_RVA wont be replaced by PC_RVAR which can happen with a string.replace
                                                                                Expression = Regex.Replace(Expression, @"\b" + pBmlCorr.InProps[i] + @"\b", strRaw);
                                                                            }
                                                                        }
                                                                        Expression = Expression + "-" + pOutProp.Name.ToString();
                                                                        pNonLin = m_ParentModel.pXLP.MakeNonLinearityFastNLE(pAddNonLinEqn.Name + "_PC", Expression, pAddNonLinEqn, 1.0);
                                                                        if (null == pNonLin)
                                                                            continue;
                                                                        m_ParentModel.pXLP.AddNonLinearityVariable(pNonLin, pOutProp);
                                                                        m_ParentModel.MakeCheckDerivedProperty(m_ParentModel.pXLP, pOutProp); // Check for derived quality
                                                                        if (m_ParentModel.ContainsOperator(pOutProp.Name))
                                                                        {
                                                                            var msg = new PimsMessage("IDS_E748", new[] { "ABML" }, OutProp, "", new[] { pOutProp.Name, "ABML with Property Calculator expression" });
                                                                            PimsSession.Singleton.PimsMessages.Add(msg);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Reverse PC
                                                                        if (pBmlCorr.OutProps[0] == null)
                                                                            continue;
                                                                        // The reverse path, type -5, substitutes the output
                                                                        // property's Q name into the expression and
                                                                        // subtracts the single input's Q name. It skips the
                                                                        // period when either slot is null.
                                                                        string outProp = m_ParentModel.nameConcat("Q", pBmlCorr.OutProps[0], mtl.Name, pPer.PeriodName, m_ParentModel.Name);
                                                                        // use same function above for whole words
                                                                        int iPmodel = Expression.IndexOf('!');
                                                                        if (iPmodel >= 0)
                                                                        {
                                                                            if (Expression.Substring(iPmodel + 1, pBmlCorr.OutProps[0].Length) == pBmlCorr.OutProps[0])
                                                                            {
                                                                                Expression = Expression.Replace("!", "");
                                                                            }
                                                                        }
                                                                        Expression = Regex.Replace(Expression, @"\b" + pBmlCorr.OutProps[0] + @"\b", outProp);
                                                                        if (pBmlCorr.InProps[0] == null)
                                                                            continue;
                                                                        outProp = m_ParentModel.nameConcat("Q", pBmlCorr.InProps[0], mtl.Name, pPer.PeriodName, m_ParentModel.Name);
                                                                        Expression = Expression + "-" + outProp;
                                                                        pNonLin = m_ParentModel.pXLP.MakeNonLinearityFastNLE(pAddNonLinEqn.Name + "_PC", Expression, pAddNonLinEqn, 1.0);
                                                                        if (null == pNonLin)
                                                                            continue;
                                                                        m_ParentModel.pXLP.AddNonLinearityVariable(pNonLin, pOutProp);
                                                                        m_ParentModel.MakeCheckDerivedProperty(m_ParentModel.pXLP, pOutProp); // Check for derived quality
                                                                        if (m_ParentModel.ContainsOperator(pOutProp.Name))
                                                                        {
                                                                            var msg = new PimsMessage("IDS_E748", new[] { "ABML" }, OutProp, "", new[] { pOutProp.Name, "ABML with Property Calculator expression" });
                                                                            PimsSession.Singleton.PimsMessages.Add(msg);
                                                                        }
                                                                    }
                                                                }
                                                                else if (pBmlCorr.nCorrUser == 2)
                                                                {
                                                                    // Quality-index correlations use nonlinearity type
                                                                    // 10 with weight -1 and the output added at +1. The
                                                                    // index's X values and then Y values are appended
                                                                    // when the input is the index's QualityName, and in
                                                                    // the reverse order when it is the index's Name.
                                                                    pNonLin = m_ParentModel.pXLP.MakeNonLinearityFast(10, pAddNonLinEqn, -1.0);
                                                                    if (null == pNonLin)
                                                                        continue;
                                                                    m_ParentModel.NewXLPLinearNonZero(pAddNonLinEqn, pOutProp, 1.0);
                                                                    m_ParentModel.MakeCheckDerivedProperty(m_ParentModel.pXLP, pOutProp); // Check for derived quality
                                                                    // Is this hardcopy
                                                                    foreach (PimsABMLMap pMap in m_ParentModel.Tags.ABMLMapTagList)
                                                                    {
                                                                        Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pTemp = null;
                                                                        if (pMap.InProp == OutProp && pMap.Blends.Contains(mtl.Name))
                                                                        {
                                                                            pTemp = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pMap.OutProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                        }
                                                                        else if (pMap.OutProp == OutProp && pMap.Blends.Contains(mtl.Name))
                                                                        {
                                                                            pTemp = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pMap.InProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                        }
                                                                        if (pTemp != null)
                                                                        {
                                                                            m_ParentModel.MakeCheckDerivedProperty(m_ParentModel.pXLP, pTemp); // Check for derived quality
                                                                        }
                                                                    }
                                                                    foreach (PimsQualityIndex index in m_ParentModel.Tags.QualityIndexList)
                                                                    {
                                                                        if (index.QualityName == pBmlCorr.InProps[0])
                                                                        {
                                                                            for (int i = 0; i < index.NValues; ++i)
                                                                            {
                                                                                m_ParentModel.pXLP.AddNonLinearityValue(pNonLin, index.Xvalues[i]);
                                                                            }
                                                                            for (int i = 0; i < index.NValues; ++i)
                                                                            {
                                                                                m_ParentModel.pXLP.AddNonLinearityValue(pNonLin, index.Yvalues[i]);
                                                                            }
                                                                        }
                                                                        else if (index.Name == pBmlCorr.InProps[0])
                                                                        {
                                                                            for (int i = 0; i < index.NValues; ++i)
                                                                            {
                                                                                m_ParentModel.pXLP.AddNonLinearityValue(pNonLin, index.Yvalues[i]);
                                                                            }
                                                                            for (int i = 0; i < index.NValues; ++i)
                                                                            {
                                                                                m_ParentModel.pXLP.AddNonLinearityValue(pNonLin, index.Xvalues[i]);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            // Coefficient Values
                                                            for (int i = 0; i < pBmlCorr.nCoeffs; ++i)
                                                            {
                                                                // Do the offset
                                                                double dVal = PimsTable.EMPTYVAL;
                                                                // Coefficients are appended in order. A per-blend
                                                                // value from an ABML option with the same
                                                                // correlation and coefficient name replaces the
                                                                // table value. MONOTONE or SKIP_GEN at position 0
                                                                // without such an override is left out; coefficients
                                                                // at any later position are always added.
                                                                if (pBmlCorr.Coeffs[i] != null)
                                                                    foreach (PimsABMLOption pOption in m_ParentModel.Tags.ABMLOptionTagList)
                                                                    {
                                                                        if (pOption.ABMLCorrName == pBmlCorr.Name.ToUpper())
                                                                        {
                                                                            if (pBmlCorr.Coeffs[i] == pOption.OptionName)
                                                                            {
                                                                                if (pOption.BlendValue.Count > 0 && pOption.BlendValue.ContainsKey(mtl.Name))
                                                                                {
                                                                                    pOption.BlendValue.TryGetValue(mtl.Name, out dVal);
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                if (dVal != PimsTable.EMPTYVAL)
                                                                {
                                                                    m_ParentModel.pXLP.AddNonLinearityValue(pNonLin, dVal);
                                                                }
                                                                else if (i > 0 || (pBmlCorr.Coeffs[i] != "MONOTONE" && pBmlCorr.Coeffs[i] != "SKIP_GEN"))
                                                                {
                                                                    // Don't add MONOTONE or SKIP_GEN
                                                                    m_ParentModel.pXLP.AddNonLinearityValue(pNonLin, pBmlCorr.CoeffValues[i]);
                                                                }
                                                            }
                                                            // Input Values
                                                            for (int i = 0; i < pBmlCorr.nInProps; ++i)
                                                            {
                                                                string InProp = pBmlCorr.InProps[i];
                                                                // An input with a non-identity scale or offset,
                                                                // table-wide or for this blend, is read through a
                                                                // separate tag. A scaling equation built below links
                                                                // it to the original quality.
                                                                if (pBmlCorr.Offset[i] != 0.0 || pBmlCorr.Scale[i] != 1.0
                                                                    || (pBmlCorr.BlendOffset.ContainsKey(mtl.Name) && pBmlCorr.BlendOffset[mtl.Name][i] != 0.0)
                                                                    || (pBmlCorr.BlendScale.ContainsKey(mtl.Name) && pBmlCorr.BlendScale[mtl.Name][i] != 1.0)
                                                                    )
                                                                {
                                                                    InProp = m_ParentModel.ABMLNewTag(pBmlCorr.InProps[i]);
                                                                }
                                                                if (pBmlCorr.InProps[i] == null)
                                                                {
                                                                    // Null input slots are skipped except in the six
                                                                    // VOLETOH-related correlations. There, a slot past
                                                                    // the middle is tied to input i - nHalf - 1 through
                                                                    // a qETH variable fixed at that input's CETOPROP
                                                                    // value. With 7 inputs, nHalf is 3 and slot 5 uses
                                                                    // input 1.
                                                                    if (strBmlCorr != "CRVP" && strBmlCorr != "CT10BLEND" && strBmlCorr != "CT50BLEND" && strBmlCorr != "CT90BLEND" && strBmlCorr != "CD86ONE90BLEND" && strBmlCorr != "CD86FROMPERCENTOFF")
                                                                        continue;
                                                                    int nHalf = (int)Math.Floor(pBmlCorr.nInProps / 2.0);
                                                                    if (i > nHalf)
                                                                    {
                                                                        InProp = pBmlCorr.InProps[i - nHalf - 1];
                                                                        pQVbl = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("qETH", InProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                        pQVbl.UpperBnd = m_ParentModel.CETOPROP[InProp];
                                                                        pQVbl.LowerBnd = m_ParentModel.CETOPROP[InProp];
                                                                        pQVbl.Value = m_ParentModel.CETOPROP[InProp];
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Filled inputs use the recursion variable when one
                                                                    // exists, and otherwise the Q variable for the
                                                                    // input, material, period and model.
                                                                    pRec = m_ParentModel.GetRecursion(InProp, mtl.Name);
                                                                    if (null != pRec)
                                                                    {
                                                                        pQVbl = pRec.GetXlpVar(m_ParentModel, baseIndex);
                                                                    }
                                                                    else
                                                                    {
                                                                        pQVbl = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", InProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                    }
                                                                }
                                                                // CARBOB2 runs the derived-property check for the
                                                                // listed S-prefixed inputs only.
                                                                if (pBmlCorr.Name == "CARBOB2")
                                                                {
                                                                    if (pBmlCorr.InPropText[i] == "SOLF" || pBmlCorr.InPropText[i] == "SARO" || pBmlCorr.InPropText[i] == "SBNZ" || pBmlCorr.InPropText[i] == "SRVP" || pBmlCorr.InPropText[i] == "SSUL" || pBmlCorr.InPropText[i] == "ST50" || pBmlCorr.InPropText[i] == "ST90")
                                                                        m_ParentModel.MakeCheckDerivedProperty(m_ParentModel.pXLP, pQVbl); // Check for derived quality
                                                                }
                                                                // Per-blend scale and offset arrays, when present,
                                                                // replace the table-wide values for this position.
                                                                // dummyDoubleArray only holds the array being read.
                                                                double scale = pBmlCorr.Scale[i];
                                                                double offset = pBmlCorr.Offset[i];
                                                                dummyDoubleArray = new double[pBmlCorr.nInProps];
                                                                if (pBmlCorr.BlendScale.ContainsKey(mtl.Name))
                                                                {
                                                                    dummyDoubleArray = pBmlCorr.BlendScale[mtl.Name];
                                                                    scale = dummyDoubleArray[i];
                                                                }
                                                                if (pBmlCorr.BlendOffset.ContainsKey(mtl.Name))
                                                                {
                                                                    dummyDoubleArray = pBmlCorr.BlendOffset[mtl.Name];
                                                                    offset = dummyDoubleArray[i];
                                                                }
                                                                // Identity inputs are attached directly. Otherwise
                                                                // the scaled variable is attached, and, if its
                                                                // equation is new, -scale·original + 1·scaled =
                                                                // offset is added. With scale 2, offset 5 and
                                                                // original bounds [0,10], the scaled bounds become
                                                                // [0,20], because the bounds are scaled without the
                                                                // offset.
                                                                if (scale == 1.0 && offset == 0.0)
                                                                {
                                                                    m_ParentModel.pXLP.AddNonLinearityVariable(pNonLin, pQVbl);
                                                                }
                                                                else
                                                                {
                                                                    pRec = m_ParentModel.GetRecursion(InProp, mtl.Name);
                                                                    if (null != pRec)
                                                                    {
                                                                        pInProp = pRec.GetXlpVar(m_ParentModel, baseIndex);
                                                                    }
                                                                    else
                                                                    {
                                                                        pInProp = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", InProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                    }
                                                                    m_ParentModel.pXLP.AddNonLinearityVariable(pNonLin, pInProp);
                                                                    m_ParentModel.MakeCheckDerivedProperty(m_ParentModel.pXLP, pInProp); // Check for derived quality
                                                                    // Is this hardcopy
                                                                    Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pTemp = null;
                                                                    foreach (PimsABMLMap pMap in m_ParentModel.Tags.ABMLMapTagList)
                                                                    {
                                                                        if (pMap.InProp == InProp && pMap.Blends.Contains(mtl.Name))
                                                                        {
                                                                            pTemp = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pMap.OutProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                        }
                                                                        else if (pMap.OutProp == InProp && pMap.Blends.Contains(mtl.Name))
                                                                        {
                                                                            pTemp = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pMap.InProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                        }
                                                                        if (pTemp != null)
                                                                        {
                                                                            m_ParentModel.MakeCheckDerivedProperty(m_ParentModel.pXLP, pTemp); // Check for derived quality
                                                                        }
                                                                    }
                                                                    pAddLinEqn = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat("Q", InProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                    if (null == pAddLinEqn)
                                                                    {
                                                                        pAddLinEqn = m_ParentModel.pXLP.MakeAddReturnEquationNew(m_ParentModel.nameConcat("Q", InProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                        pRec = m_ParentModel.GetRecursion(pBmlCorr.InProps[i], mtl.Name);
                                                                        if (null != pRec)
                                                                        {
                                                                            pTemp = pRec.GetXlpVar(m_ParentModel, baseIndex);
                                                                        }
                                                                        else
                                                                        {
                                                                            pTemp = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pBmlCorr.InProps[i], mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                        }
                                                                        // This is the scaling equation, therefore does not need to check for derived quality
                                                                        m_ParentModel.NewXLPLinearNonZero(pAddLinEqn, pTemp, -scale);
                                                                        m_ParentModel.NewXLPLinearNonZero(pAddLinEqn, pInProp, 1.0);
                                                                        pAddLinEqn.RHS = offset;
                                                                        pInProp.LowerBnd = pTemp.LowerBnd * scale;
                                                                        pInProp.UpperBnd = pTemp.UpperBnd * scale;
                                                                        pInProp.Value = pTemp.Value * scale;
                                                                    }
                                                                }
                                                                // An input that is not a registered quality and was
                                                                // not rescaled is fixed at 0 by setting its value
                                                                // and both bounds.
                                                                PimsQuality qual = m_ParentModel.Tags.Qualities(InProp);
                                                                if (qual == null)
                                                                {
                                                                    if (InProp == pBmlCorr.InProps[i])
                                                                    {
                                                                        double value = 0.0;
                                                                        pQVbl.Value = value;
                                                                        pQVbl.UpperBnd = value;
                                                                        pQVbl.LowerBnd = value;
                                                                    }
                                                                }
                                                            }
                                                            // we want to check extra arguments on the PC function, this is because a certain calculator will reorder the arguments
                                                            if (pBmlCorr.nCorrUser == 1 && pBmlCorr.nInProps == 1)
                                                            {
                                                                PimsPropertyCalculator propCalc = m_ParentModel.Tags.PropCalcs(pBmlCorr.InProps[0]);
                                                                if (null != propCalc && propCalc.StrArgs[0] == OutProp)
                                                                {
                                                                    m_ParentModel.UpdateBoundsPropCalcNonlin(propCalc, pQVbl, pOutProp, mtl.Name);
                                                                }
                                                                else
                                                                {
                                                                    propCalc = m_ParentModel.Tags.PropCalcs(OutProp);
                                                                    if (null != propCalc && propCalc.StrArgs[0] == pBmlCorr.InProps[0])
                                                                    {
                                                                        m_ParentModel.UpdateBoundsPropCalcNonlin(propCalc, pOutProp, pQVbl, mtl.Name);
                                                                    }
                                                                }
                                                            } // We also want to check extra arguments on quality index calcs
                                                            else if (pBmlCorr.nCorrUser == 2)
                                                            {
                                                                PimsQualityIndex qualIndex = m_ParentModel.Tags.QualityIndexes(pBmlCorr.InProps[0]);
                                                                if (qualIndex != null && qualIndex.QualityName == OutProp)
                                                                {
                                                                    m_ParentModel.UpdateBoundsIndexNonlin(qualIndex.QualityName, pQVbl, pOutProp);
                                                                }
                                                                else
                                                                {
                                                                    qualIndex = m_ParentModel.Tags.QualityIndexes(OutProp);
                                                                    if (qualIndex != null && qualIndex.QualityName == pBmlCorr.InProps[0])
                                                                    {
                                                                        m_ParentModel.UpdateBoundsIndexNonlin(qualIndex.QualityName, pOutProp, pQVbl);
                                                                    }
                                                                }
                                                            }
                                                            // The nonlinearity is added to the model only on the
                                                            // path that created the equation. A period where the
                                                            // equation already existed adds nothing new here.
                                                            m_ParentModel.pXLP.AddNonLinearity(pNonLin);
                                                        }
                                                        // Outputs still at the default bounds [0, 1e20] are
                                                        // narrowed to [0, 3000] when TightBoundsOn is set,
                                                        // and to [-1000, 5000] otherwise. This runs even
                                                        // when the equation already existed.
                                                        if (pOutProp.LowerBnd == 0.0 && pOutProp.UpperBnd == 1.0E+20)
                                                        {
                                                            if (Model.MainModel.Settings.TightBoundsOn)
                                                            {
                                                                pOutProp.LowerBnd = 0.0;
                                                                pOutProp.UpperBnd = 3000.0;
                                                            }
                                                            else
                                                            {
                                                                pOutProp.LowerBnd = -1000.0;
                                                                pOutProp.UpperBnd = 5000.0;
                                                            }
                                                        }
                                                        // Per-blend gain and bias replace the table-wide
                                                        // values for this output position.
                                                        double gain = pBmlCorr.Gain[j];
                                                        double bias = pBmlCorr.Bias[j];
                                                        dummyDoubleArray = new double[pBmlCorr.nOutProps];
                                                        if (pBmlCorr.BlendGain.ContainsKey(mtl.Name))
                                                        {
                                                            dummyDoubleArray = pBmlCorr.BlendGain[mtl.Name];
                                                            gain = dummyDoubleArray[j];
                                                        }
                                                        if (pBmlCorr.BlendBias.ContainsKey(mtl.Name))
                                                        {
                                                            dummyDoubleArray = pBmlCorr.BlendBias[mtl.Name];
                                                            bias = dummyDoubleArray[j];
                                                        }
                                                        // Push out by gain
                                                        if (gain != 1.0 || bias != 0.0)
                                                        {
                                                            // For a non-identity gain or bias, the modified
                                                            // variable is linked to the original by the equation
                                                            // -gain·original + 1·modified = bias, built only if
                                                            // it is new. With gain 1.5, bias 2 and original
                                                            // value 10, the modified value is set to 15, since
                                                            // value and bounds are multiplied by gain only.
                                                            pRec = m_ParentModel.GetRecursion(OutProp, mtl.Name);
                                                            if (null != pRec)
                                                            {
                                                                pQVbl = pRec.GetXlpVar(m_ParentModel, baseIndex);
                                                            }
                                                            else
                                                            {
                                                                pQVbl = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", OutProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                            }
                                                            pAddLinEqn = m_ParentModel.pXLP.FindEquationObject(m_ParentModel.nameConcat("Q", OutProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                            if (null == pAddLinEqn)
                                                            {
                                                                pAddLinEqn = m_ParentModel.pXLP.MakeAddReturnEquationNew(m_ParentModel.nameConcat("Q", OutProp, mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                pRec = m_ParentModel.GetRecursion(pBmlCorr.OutProps[j], mtl.Name);
                                                                if (null != pRec)
                                                                {
                                                                    pOutProp = pRec.GetXlpVar(m_ParentModel, baseIndex);
                                                                }
                                                                else
                                                                {
                                                                    pOutProp = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", pBmlCorr.OutProps[j], mtl.Name, pPer.PeriodName, m_ParentModel.Name));
                                                                }
                                                                // This is the scaling equation, therefore does not need to check for derived quality
                                                                m_ParentModel.NewXLPLinearNonZero(pAddLinEqn, pOutProp, -gain);
                                                                m_ParentModel.NewXLPLinearNonZero(pAddLinEqn, pQVbl, 1.0);
                                                                pAddLinEqn.RHS = bias;
                                                                pQVbl.LowerBnd = pOutProp.LowerBnd * gain;
                                                                pQVbl.UpperBnd = pOutProp.UpperBnd * gain;
                                                                pQVbl.Value = pOutProp.Value * gain;
                                                            }
                                                        }
                                                        // baseIndex advances once per period, both for
                                                        // materials and groups, so the next period's
                                                        // recursion lookups receive the next index.
                                                        ++baseIndex;
                                                    } // end of period for mtl/grp
                                                }
                                            }
                                        } // end of for every blendstock
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Only the base result is returned. The messages raised above do not change it.
            return bValid;
        }
    }
}
