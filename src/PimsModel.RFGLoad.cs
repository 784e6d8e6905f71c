/*
 * Builds RFG records from the BLNSPEC table. For each column that names a material or a group, it
 * settles a type code from 1 to 14 and checks that column's settings. Then, for each X or N row
 * whose second field names an extra property, it creates one record per applicable season through
 * Tags.AddRFG. Pool property codes are renamed through ABML correlations and the RFG table, and
 * that table, PGUESS and INDEX supply the coefficient, bound, scale, offset and reference arrays
 * passed with each record. Problems go to the session message list and the affected column or
 * property is skipped. A duplicate list and a match counter persist across every column and
 * season, so E649 is raised at most once per name and E263 at most once per load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Belnelia.SupplyChain.PIMS.PimsModelData;
using System.Data;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    // Level 0 Objects
    public partial class PimsModel : PimsGlobalObject
    {
        /// <summary>
        /// Builds one RFG record per blend column, per X/N property row that names an extra
        /// property, and per applicable season. Invalid settings, missing correlations, duplicate
        /// names and unresolved properties are reported to the session messages rather than thrown.
        /// </summary>
        public void LoadRFG()
        {
            // BLNSPEC supplies the type code, the control rows and the spec rows. RFG supplies the
            // per-property values read through the five column handles below. PGUESS decides only
            // whether the first four EPA-group pool properties are kept or dropped for a blend.
            PimsTable blnspecTable = this.BLNSPEC;
            PimsTable rfgTable = this.RFG;
            PimsTable pguessTable = this.PGUESS;
            // No type-code row means no reformulated blends are defined, so nothing is loaded and
            // no messages are raised.
            PimsTableRow typeCodeRow = blnspecTable.Rows[this.Keys[38]]; // DEFINITE RFG": "BDG CODE",
            if (typeCodeRow == null)
            {
                return;
            }
            // These three are declared outside every loop and reassigned on each season pass and
            // each pool position. They therefore describe the current blend, row and season only
            // after the code-group branch inside the season loop has run.
            string propName = "";
            int poolSize = 0;
            int specCount = 0;
            // This list lives for the whole load so that each duplicate property is reported only
            // once.
            List<String> reportedDuplicates = new List<string>();
            // One message variable serves every check. Each message is added to the session list
            // straight after it is built, so nothing carries over from one check to the next.
            PimsMessage msg = null;
            // Any of these control rows may be missing, and every later read first tests for null.
            // A missing row passes validation, and when the EPA-group settings are written it
            // takes the same default as a blank cell.
            PimsTableRow areaRow = blnspecTable.Rows[this.Keys[51]];
            PimsTableRow phaseRow = blnspecTable.Rows[this.Keys[53]];
            PimsTableRow seasonRow = blnspecTable.Rows[this.Keys[52]];
            PimsTableRow equationRow = blnspecTable.Rows[this.Keys[54]];
            PimsTableRow percentReductionRow = blnspecTable.Rows[this.Keys[50]];
            PimsTableRow rfgIsCarbRow = blnspecTable.Rows[this.Keys[132]];
            // The five RFG columns may also be missing, and every read guards against null. With
            // no stdColumn the coefficient for the non-EPA groups starts at 1. With no propColumn
            // or ipropColumn the scale stays 1 and the offset 0 unless a correlation overrides
            // them. With no carvalColumn no calculation reference is searched.
            PimsTableColumn stdColumn = rfgTable.Columns[this.Keys[129]]; // RFG","STD"
            PimsTableColumn carvalColumn = rfgTable.Columns[this.Keys[127]]; // RFG","CARVAL";
            PimsTableColumn propColumn = rfgTable.Columns[this.Keys[68]]; // RFG","PROP";
            PimsTableColumn idxvalColumn = rfgTable.Columns[this.Keys[130]]; // RFG","IDXVAL";
            PimsTableColumn ipropColumn = rfgTable.Columns[this.Keys[128]]; // RFG","IPROP";
            PimsTableRow seasonRec = seasonRow;
            // n81s counts extra-property matches across all blends. Any match requires the RECURSE
            // setting, which is checked at the end.
            int n81s = 0;
            // Only columns that name a material or a group are considered. Other columns are
            // ignored.
            foreach (PimsTableColumn blendColumn in blnspecTable.Columns.ColumnList)
            {
                // The column name is looked up both as a material and as a group. If both lookups
                // succeed, the group branch still runs, so a member's code can replace the
                // column's own code. The type 1 settings checks and the final W728 warning still
                // treat the column as a material.
                PimsMaterial blendMaterial;
                PimsGroup blendGroup;
                blendMaterial = this.Tags.Materials(blendColumn.Name);
                blendGroup = this.Tags.Groups(blendColumn.Name);
                if (blendMaterial != null || blendGroup != null)
                {
                    // A cell value of 1E+30 marks a blank cell throughout this loader.
                    double typeCode = typeCodeRow[blendColumn];
                    // Assigned only once the code passes the range test. It then counts one per
                    // season pass in which a row matches an extra property, so a row that applies
                    // to both seasons adds 2.
                    int extraMatchCount;
                    // For a group column, the first member material that has its own type code
                    // overrides the group's code.
                    if (blendGroup != null)
                    {
                        // Members are tried in MemberList order and the first non-blank member
                        // cell wins. For example, if the group cell is blank and the second
                        // member's cell holds 3, the column is processed as type 3. Members
                        // without a BLNSPEC column of their own are passed over.
                        foreach (PimsMaterial m in blendGroup.MemberList)
                        {
                            PimsTableColumn memberColumn = blnspecTable.Columns[m.Name];
                            if (memberColumn != null && typeCodeRow[memberColumn] != 1.0E+30)
                            {
                                typeCode = typeCodeRow[memberColumn];
                                break;
                            }
                        }
                    }
                    // A type code that is still blank after the member search drops the column
                    // silently. No record is built and no message is raised, not even W728,
                    // because that warning sits inside this branch.
                    if (typeCode != 1.0E+30)
                    {
                        // Type codes must lie in 1..14. Any other set value is reported via E260
                        // and the column is skipped.
                        if (typeCode < 1 || typeCode > 14)
                        {
                            // E260 receives the table name, the row and column names, and the
                            // column name with a setting label as parameters. The AREA, PHASE,
                            // SEASON and EQUATION checks below use the same layout.
                            msg = new PimsMessage("IDS_E260", new string[1] { "BLNSPEC" }, typeCodeRow.Name, blendColumn.Name, new string[2] { blendColumn.Name, "TYPE" });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                        else
                        {
                            // Reset here so that each column that reaches record building starts
                            // counting from zero, independent of any earlier column.
                            extraMatchCount = 0;
                            // Settings are validated only for type 1 on a material column. Each
                            // check reports E260 or E651 and skips the whole column, so no record
                            // is built for it.
                            if (typeCode == 1 && blendMaterial != null)
                            {
                                // Area, phase and season must each be 1 or 2 when set. A blank
                                // cell (1E+30) fails this test as well.
                                if (areaRow != null && areaRow[blendColumn] != 1.0 && areaRow[blendColumn] != 2.0)
                                {
                                    msg = new PimsMessage("IDS_E260", new string[1] { "BLNSPEC" }, areaRow.Name, blendColumn.Name, new string[2] { blendColumn.Name, "AREA" });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    // continue leaves the current blend column entirely. Only the
                                    // first failing setting is reported for a column, and none of
                                    // its spec rows is examined.
                                    continue;
                                }
                                if (phaseRow != null && phaseRow[blendColumn] != 1.0 && phaseRow[blendColumn] != 2.0)
                                {
                                    msg = new PimsMessage("IDS_E260", new string[1] { "BLNSPEC" }, phaseRow.Name, blendColumn.Name, new string[2] { blendColumn.Name, "PHASE" });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                                if (seasonRow != null && seasonRow[blendColumn] != 1.0 && seasonRow[blendColumn] != 2.0)
                                {
                                    msg = new PimsMessage("IDS_E260", new string[1] { "BLNSPEC" }, seasonRow.Name, blendColumn.Name, new string[2] { blendColumn.Name, "SEASON" });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                                // Unlike the three checks above, a blank equation cell passes
                                // here. A set value must lie between 0 and 3 inclusive: 3 is
                                // accepted, and 4 or -1 is reported.
                                if (equationRow != null && equationRow[blendColumn] != 1.0E+30 && (equationRow[blendColumn] < 0 || equationRow[blendColumn] > 3))
                                {
                                    msg = new PimsMessage("IDS_E260", new string[1] { "BLNSPEC" }, equationRow.Name, blendColumn.Name, new string[2] { blendColumn.Name, "EQUATION" });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                                // Percent reduction type 1 and Canadian flag 2 each require
                                // equation 0 or 1.
                                if (percentReductionRow != null && percentReductionRow[blendColumn] == 1 && equationRow != null && equationRow[blendColumn] != 1 && equationRow[blendColumn] != 0)
                                {
                                    // A blank equation cell is neither 0 nor 1, so a percent
                                    // reduction of 1 alongside a present but blank equation cell
                                    // is also reported here. This happens even though a blank
                                    // equation is written as 1 when the record is built.
                                    msg = new PimsMessage("IDS_E651", new string[1] { "BLNSPEC" }, percentReductionRow.Name, blendColumn.Name, new string[2] { blendColumn.Name, "Percent Reduction Constraint Type" });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                                // The Canadian check follows the same rule with a flag value of 2.
                                // As with the check above, a missing equation row lets it pass
                                // whatever the flag holds.
                                if (rfgIsCarbRow != null && rfgIsCarbRow[blendColumn] == 2 && equationRow != null && equationRow[blendColumn] != 1 && equationRow[blendColumn] != 0)
                                {
                                    msg = new PimsMessage("IDS_E651", new string[1] { "BLNSPEC" }, rfgIsCarbRow.Name, blendColumn.Name, new string[2] { blendColumn.Name, "Canadian RFG" });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                            }
                            // Codes 6 and above need their fallback correlation to exist: CARBOB
                            // for 6 and 7, RBOB for 11, and CARBOB2 otherwise. Without it, E691 is
                            // reported and the column is skipped.
                            if (typeCode >= 6)
                            {
                                // The name picked here is the same one the pool loop requests
                                // later when the primary correlation is absent. So for codes 6 and
                                // above, that later fallback lookup asks for a correlation already
                                // found at this point.
                                string fallbackCorrName = "";
                                if (typeCode == 6 || typeCode == 7)
                                {
                                    fallbackCorrName = "CARBOB";
                                }
                                else if (typeCode == 11)
                                {
                                    fallbackCorrName = "RBOB";
                                }
                                else
                                {
                                    fallbackCorrName = "CARBOB2";
                                }
                                // Codes 1 to 5 skip this check. The pool loop consults no fallback
                                // correlation for them, so their properties are not renamed
                                // through one when the primary correlation is absent.
                                if (this.Tags.ABMLCorrs(fallbackCorrName) == null)
                                {
                                    // E691 receives the BLNSPEC and ABML table names, the code as
                                    // text, the column name and the missing correlation name.
                                    msg = new PimsMessage("IDS_E691", new string[2] { "BLNSPEC", "ABML" }, "TYPE", blendColumn.Name, new string[3] { typeCode.ToString(), blendColumn.Name, fallbackCorrName });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                            }
                            // The sparse row entries are examined separately for each blend
                            // column. A row with entries under several blend columns can therefore
                            // produce records under each of them.
                            foreach (PimsTableRow specRow in blendColumn.SparseRowEntries)
                            {
                                // The control rows (area, phase, equation, type, percent
                                // reduction, Canadian) and any row whose name starts with the
                                // season key are settings, not properties, so they are skipped.
                                // Field[1] is read below, so at least two fields are required.
                                if (specRow != areaRow && specRow != phaseRow && !specRow.Name.StartsWith(this.Keys[52], false, englishCulture)
                                    && specRow != equationRow && (specRow != typeCodeRow)
                                    && specRow != percentReductionRow && specRow != rfgIsCarbRow && specRow.Field.Count >= 2)
                                {
                                    // Only X and N rows become records, which gives one record per
                                    // such row and season.
                                    if (specRow.SystemKey.Value == "X" || specRow.SystemKey.Value == "N")
                                    {
                                        // Both arrays start empty and are replaced by a code-group
                                        // list on every season pass. A row built in one season
                                        // never sees the resolved names of another.
                                        string[] origPropNames = new string[] { };
                                        string[] propNames = new string[] { };
                                        // rowSeason stays 0 when the row has no period text. The
                                        // season loop reads 0 as applying to both seasons.
                                        int rowSeason = 0;
                                        // A row without a period value applies to both seasons.
                                        if (specRow.Period != null && specRow.Period.Value != null && specRow.Period.Value.Length > 0)
                                        {
                                            // GetSeason is given the blend column and the period
                                            // text, and its result is used as the row's season.
                                            // The table must be a PimsTableBLNSPEC for the cast to
                                            // succeed.
                                            rowSeason = ((PimsTableBLNSPEC)blnspecTable).GetSeason(blendColumn, specRow.Period.Value);
                                        }
                                        // Seasons 1 and 2 are both built unless the row's period
                                        // maps to a positive season, in which case only that
                                        // season is built. A GetSeason result of 0 or less means
                                        // the row applies to both.
                                        for (int s = 1; s <= 2; s++)
                                        {
                                            // Example: a row whose period maps to 2 builds only
                                            // when s is 2. A result of 0 or below builds for s = 1
                                            // and s = 2, giving two records, and a result above 2
                                            // matches neither pass, so no record is built.
                                            if (rowSeason <= 0 || s == rowSeason)
                                            {
                                                // Each code group fixes the pool size, the
                                                // extra-property count and the property list.
                                                // origPropNames and propNames start identical, but propNames is
                                                // rewritten with resolved names below. The lists are
                                                // rebuilt every season, so names rewritten in one
                                                // season do not carry into the next.
                                                if (typeCode <= 2 || typeCode == 11)
                                                {
                                                    // In each group poolSize plus specCount equals the
                                                    // list length. Here that is 11 + 5 = 16, for codes 3
                                                    // and 10 it is 8 + 3 = 11, for codes 4 to 9 it is 9
                                                    // + 3 = 12, and for codes 12 to 14 it is 8 + 3 = 11.
                                                    // This matters because the extra search starts at
                                                    // propNames[poolSize + specCount - 1].
                                                    poolSize = 11; // CalcCarbPool;
                                                    specCount = 5; // NumCalcCarbSpecs;
                                                    // origPropNames and propNames are separate array
                                                    // instances. Renaming entries of propNames in the
                                                    // pool loop leaves origPropNames with the codes as
                                                    // listed, and both arrays are passed to AddRFG.
                                                    origPropNames = new string[] { "MTO", "ETO", "EHO", "TMO", "SUL", "RVP", "E20", "E30", "ARO", "OLF", "BNZ", "VOC", "TOX", "NOX", "EXB", "EXT" };
                                                    propNames = new string[] { "MTO", "ETO", "EHO", "TMO", "SUL", "RVP", "E20", "E30", "ARO", "OLF", "BNZ", "VOC", "TOX", "NOX", "EXB", "EXT" };
                                                }
                                                else if (typeCode == 3 || typeCode == 10)
                                                {
                                                    poolSize = 8; // CalcGasPool;
                                                    specCount = 3; // NumCalcGasSpecs;
                                                    // The last three codes are lower case here and mixed
                                                    // case for codes 12 to 14. The extra-property search
                                                    // upper-cases both sides, so a Field[1] of CNX or
                                                    // Cnx matches either list.
                                                    origPropNames = new string[] { "RVP", "T50", "T90", "ARO", "OLF", "OXY", "SUL", "BNZ", "cnx", "thc", "pot" };
                                                    propNames = new string[] { "RVP", "T50", "T90", "ARO", "OLF", "OXY", "SUL", "BNZ", "cnx", "thc", "pot" };
                                                }
                                                else if (typeCode > 3 && typeCode < 10) // typeCode = 4, 6, 8, or 9
                                                {
                                                    // Codes 4 to 9 are the only group with EHO in the
                                                    // pool. That is why their coefficient count later
                                                    // leaves out three codes rather than two.
                                                    poolSize = 9; // CalcDsilPool;
                                                    specCount = 3; // NumCalcDsilSpecs;
                                                    origPropNames = new string[] { "RVP", "T50", "T90", "ARO", "OLF", "OXY", "EHO", "SUL", "BNZ", "CNX", "THC", "POT" };
                                                    propNames = new string[] { "RVP", "T50", "T90", "ARO", "OLF", "OXY", "EHO", "SUL", "BNZ", "CNX", "THC", "POT" };
                                                }
                                                else if (typeCode == 12 || typeCode == 13 || typeCode == 14)
                                                {
                                                    poolSize = 8; // CalcCarbNGPool;
                                                    specCount = 3; // NumCalcCarbNGSpecs;
                                                    origPropNames = new string[] { "RVP", "T50", "T90", "ARO", "OLF", "OXY", "SUL", "BNZ", "Cnx", "Thc", "Pot" };
                                                    propNames = new string[] { "RVP", "T50", "T90", "ARO", "OLF", "OXY", "SUL", "BNZ", "Cnx", "Thc", "Pot" };
                                                }
                                                // isXC and extraIndex are reset on each season pass,
                                                // so a match found in season 1 is searched for again
                                                // independently in season 2.
                                                bool isXC = false;
                                                // extraIndex stays -1 when no extra property matches, but
                                                // in that case no record is built.
                                                int extraIndex = -1;
                                                #region Extra Index
                                                // The extra (index) properties sit after the poolSize
                                                // pool properties, so only propNames[poolSize ..
                                                // poolSize+specCount-1] are searched. For EPA-type codes
                                                // that is 11..15 (VOC, TOX, NOX, EXB, EXT). The
                                                // comparison ignores case. extraIndex becomes the position
                                                // within that tail, for example NOX gives 13 - 11 =
                                                // 2.
                                                for (int i = specCount + poolSize - 1; i >= poolSize; i--)
                                                {
                                                    // The tail names within each list differ from one
                                                    // another, so the descending direction of the search
                                                    // does not change which index is found.
                                                    propName = propNames[i];
                                                    // Field[1] of the sparse row must name one of the
                                                    // extra properties. Rows naming a pool property or
                                                    // anything else produce no record for this season.
                                                    if (propName.ToUpper() == specRow.Field[1].ToUpper()) // Column.field like "%Index%
                                                    {
                                                        // n81s grows once per matched row per season and is
                                                        // compared only with zero at the end, so its exact
                                                        // value carries no further meaning.
                                                        n81s++;
                                                        // Example for codes 3 and 10: a Field[1] of THC
                                                        // matches propNames[9], giving extraIndex 9 - 8 = 1.
                                                        extraIndex = i - poolSize;
                                                        isXC = true;
                                                        break;
                                                    }
                                                }
                                                #endregion
                                                // A record is built only for rows that matched an
                                                // extra property. extraMatchCount counts these matches so that
                                                // a material with none can be warned about after the
                                                // row loop.
                                                if (isXC)
                                                {
                                                    extraMatchCount++;
                                                    double coeffValue = 0.0;
                                                    int coeffCount = 0;
                                                    double[] coeffData = new double[0];
                                                    // coeffData is allocated once per record. For codes
                                                    // 1, 2 and 11 it is filled right here from the
                                                    // control rows. For the other groups the pool loop
                                                    // fills it, followed by a type flag for codes 4 to 9
                                                    // and 12 to 14.
                                                    if (typeCode <= 2 || typeCode == 11)
                                                    {
                                                        // The EPA-type record carries seven settings rather
                                                        // than per-property coefficients: area, phase,
                                                        // season, equation, type, percent reduction flag and
                                                        // Canadian flag. Blank cells take the defaults 1, 2,
                                                        // s, 1, typeCode, 0 and 0.
                                                        coeffCount = 7;
                                                        coeffData = new double[coeffCount];
                                                        // For codes 2 and 11, and for any group column,
                                                        // these settings were not validated above. A set
                                                        // cell is therefore copied into the record whatever
                                                        // value it holds.
                                                        if (areaRow == null || areaRow[blendColumn] == 1E+30)
                                                        {
                                                            coeffValue = 1.0;
                                                        }
                                                        else
                                                        {
                                                            coeffValue = areaRow[blendColumn];
                                                        }
                                                        coeffData[0] = coeffValue;
                                                        if (phaseRow == null || phaseRow[blendColumn] == 1E+30)
                                                        {
                                                            coeffValue = 2.0;
                                                        }
                                                        else
                                                        {
                                                            coeffValue = phaseRow[blendColumn];
                                                        }
                                                        coeffData[1] = coeffValue;
                                                        // The season slot holds the loop season s, not the
                                                        // SEASON row value. A blend with no season
                                                        // restriction therefore yields one record for season
                                                        // 1 and one for season 2.
                                                        coeffData[2] = s;
                                                        if (equationRow == null || equationRow[blendColumn] == 1E+30)
                                                        {
                                                            coeffValue = 1.0;
                                                        }
                                                        else
                                                        {
                                                            coeffValue = equationRow[blendColumn];
                                                        }
                                                        coeffData[3] = coeffValue;
                                                        if (typeCodeRow == null || typeCode == 1E+30)
                                                        {
                                                            coeffValue = 1.0;
                                                        }
                                                        // Code 11 is stored with type 2. Every other code is
                                                        // stored as its own value.
                                                        if (typeCode == 11)
                                                        {
                                                            coeffValue = 2.0;
                                                        }
                                                        else
                                                        {
                                                            coeffValue = typeCode;
                                                        }
                                                        coeffData[4] = coeffValue;
                                                        // Percent reduction and the Canadian flag are copied
                                                        // unchanged when set. Only a missing row or a blank
                                                        // cell gives the default 0.
                                                        if (percentReductionRow == null || percentReductionRow[blendColumn] == 1E+30)
                                                        {
                                                            coeffValue = 0.0;
                                                        }
                                                        else
                                                        {
                                                            coeffValue = percentReductionRow[blendColumn];
                                                        }
                                                        coeffData[5] = coeffValue;
                                                        if (rfgIsCarbRow == null || rfgIsCarbRow[blendColumn] == 1E+30)
                                                        {
                                                            coeffValue = 0.0;
                                                        }
                                                        else
                                                        {
                                                            coeffValue = rfgIsCarbRow[blendColumn];
                                                        }
                                                        // The EPA-group vector is now full. The pool loop
                                                        // writes no coefficients for codes 1, 2 and 11, so
                                                        // s8 stays 0 for them.
                                                        coeffData[6] = coeffValue;
                                                    }
                                                    else if (typeCode == 3 || typeCode == 10)
                                                    {
                                                        // With pool 8, RVP and OXY are excluded from the
                                                        // fill below, so 8 - 2 = 6 slots hold one
                                                        // coefficient each.
                                                        coeffCount = poolSize - 2;
                                                        coeffData = new double[coeffCount];
                                                    }
                                                    else if (typeCode > 3 && typeCode < 10)
                                                    {
                                                        // With pool 9, RVP, OXY and EHO are excluded,
                                                        // leaving 6 coefficients. The extra slot, 9 - 3 + 1
                                                        // = 7, holds the type flag written after the pool
                                                        // loop.
                                                        coeffCount = poolSize - 3 + 1;
                                                        coeffData = new double[coeffCount];
                                                    }
                                                    else if (typeCode == 12 || typeCode == 13 || typeCode == 14)
                                                    {
                                                        // With pool 8, RVP and OXY are excluded, leaving 6
                                                        // coefficients. The extra slot, 8 - 2 + 1 = 7, holds
                                                        // the type flag written after the pool loop.
                                                        coeffCount = poolSize - 2 + 1;
                                                        coeffData = new double[coeffCount];
                                                    }
                                                    // The per-property arrays are indexed by pool
                                                    // position. Bounds default to ±1E+20, which means
                                                    // unbounded; scale defaults to 1 and offset to 0
                                                    // until the tables below override them.
                                                    double[] lowerBounds = new double[poolSize];
                                                    double[] upperBounds = new double[poolSize];
                                                    double[] scales = new double[poolSize];
                                                    double[] offsets = new double[poolSize];
                                                    // Both reference arrays start zero-filled by
                                                    // allocation and receive a value only through the
                                                    // carvalColumn test further down.
                                                    double[] propCalcRefs = new double[poolSize];
                                                    double[] indexRefs = new double[poolSize];
                                                    // s8 is the write cursor into coeffData and starts
                                                    // at 0 for each record. For codes 3 to 10 and 12 to
                                                    // 14 it ends equal to coeffCount: 6 for codes 3 and
                                                    // 10, and 7 for the others once the flag slot is
                                                    // written.
                                                    int s8 = 0;
                                                    // Only pool positions 0 to poolSize - 1 are resolved
                                                    // in this loop. The extra codes in the tail keep
                                                    // their listed names in propNames.
                                                    for (int i = 0; i < poolSize; i++)
                                                    {
                                                        propName = propNames[i];
                                                        // origPropName keeps the listed code, because
                                                        // position i is rewritten only once below. The
                                                        // coefficient lookups and the excluded-code tests
                                                        // use this original code. The RFG row, PGUESS and
                                                        // calculation lookups use the resolved name, and the
                                                        // bound tables accept either.
                                                        string origPropName = propName;
                                                        scales[i] = 1.0;
                                                        offsets[i] = 0.0;
                                                        lowerBounds[i] = -100000000000000000000.0;
                                                        upperBounds[i] = 100000000000000000000.0;
                                                        // The primary correlation is chosen per code group:
                                                        // EPA for 1, 2 and 11; CARB for 3 and 10; CARB3 for
                                                        // 4 to 9; CARB3M for 12 to 14. It maps the property
                                                        // code through its input properties.
                                                        PimsABMLCorrelation correlation = null;
                                                        // Each lookup asks for a literal correlation name
                                                        // and may return null. A null result routes the
                                                        // property to the fallback branch below.
                                                        if (typeCode <= 2 || typeCode == 11)
                                                        {
                                                            correlation = this.Tags.ABMLCorrs("EPA");
                                                        }
                                                        else if (typeCode == 3 || typeCode == 10)
                                                        {
                                                            correlation = this.Tags.ABMLCorrs("CARB");
                                                        }
                                                        else if (typeCode > 3 && typeCode < 10)
                                                        {
                                                            correlation = this.Tags.ABMLCorrs("CARB3");
                                                        }
                                                        else if (typeCode == 12 || typeCode == 13 || typeCode == 14)
                                                        {
                                                            correlation = this.Tags.ABMLCorrs("CARB3M");
                                                        }
                                                        // GotABML stays false when the primary correlation
                                                        // is missing or when none of its InPropText entries
                                                        // equals the code.
                                                        bool GotABML = false;
                                                        if (correlation != null)
                                                        {
                                                            // InPropText is compared with the code exactly and
                                                            // case-sensitively, up to nInProps entries. The
                                                            // first equal entry supplies the new name from
                                                            // InProps at the same position.
                                                            for (int j = 0; j < correlation.nInProps; j++)
                                                            {
                                                                if (correlation.InPropText[j] == propName)
                                                                {
                                                                    propName = correlation.InProps[j];
                                                                    GotABML = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        // Output properties of the fallback correlation are
                                                        // consulted only when the primary correlation is
                                                        // absent. Either an exact match or a text that
                                                        // starts with the code is accepted, and the first
                                                        // hit wins.
                                                        if (correlation == null)
                                                        {
                                                            if (typeCode == 11)
                                                            {
                                                                correlation = this.Tags.ABMLCorrs("RBOB");
                                                            }
                                                            else if (typeCode == 6 || typeCode == 7)
                                                            {
                                                                correlation = this.Tags.ABMLCorrs("CARBOB");
                                                            }
                                                            else if ((typeCode >= 8 && typeCode <= 10)
                                                                      || (typeCode == 12 || typeCode == 13 || typeCode == 14))
                                                            {
                                                                correlation = this.Tags.ABMLCorrs("CARBOB2");
                                                            }
                                                            // The fallback searches output properties, not input
                                                            // properties, and sets no GotABML flag, so the
                                                            // fallback's Scale and Offset are never applied.
                                                            // From here on, correlation refers to the fallback,
                                                            // and the coefficient lookup below reads that
                                                            // correlation.
                                                            if (correlation != null)
                                                            {
                                                                for (int j = 0; j < correlation.nOutProps; j++)
                                                                {
                                                                    // StartsWith here uses the default culture-sensitive
                                                                    // comparison. For example, an output text of SUL2
                                                                    // matches the code SUL and supplies OutProps at that
                                                                    // position as the new name.
                                                                    if (correlation.OutPropText[j] == propName || correlation.OutPropText[j].StartsWith(propName))
                                                                    {
                                                                        propName = correlation.OutProps[j];
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // The RFG row is looked up by the resolved name
                                                        // first and then by the original code. If no
                                                        // correlation renamed the code, the row's Text, when
                                                        // present, becomes the name.
                                                        PimsTableRow rfgRow = rfgTable.Rows[propName];
                                                        if (rfgRow == null)
                                                        {
                                                            // A code that was renamed but has no RFG row under
                                                            // its new name still finds the row stored under the
                                                            // original code.
                                                            rfgRow = rfgTable.Rows[origPropName];
                                                        }
                                                        // The Text replacement depends only on the name
                                                        // being unchanged. A correlation that maps a code to
                                                        // the same text therefore still lets Text apply.
                                                        if (propName == origPropName && rfgRow != null && rfgRow.Text != null)
                                                        {
                                                            propName = rfgRow.Text;
                                                        }
                                                        // propNames now holds resolved names. Both the duplicate
                                                        // check and the record use these names, not the
                                                        // original codes.
                                                        propNames[i] = propName;
                                                        // Only the first four EPA pool properties (MTO, ETO,
                                                        // EHO, TMO) can be dropped. Such a property is kept
                                                        // if PGUESS has a column for it with a set value for
                                                        // this blend. Otherwise it is kept only if BLNSPEC
                                                        // has an X or N row for it with a set value in this
                                                        // blend's column.
                                                        if (i < 4)
                                                        {
                                                            if (typeCode <= 2 || typeCode == 11)
                                                            {
                                                                // PGUESS is searched with the resolved name as the
                                                                // column and the blend column's name as the row.
                                                                PimsTableColumn pguessColumn = pguessTable.Columns[propName];
                                                                PimsTableRow pguessRow = pguessTable.Rows[blendColumn.Name];
                                                                bool keepProperty = true;
                                                                // If PGUESS has the column but no row for this
                                                                // blend, the property is kept without consulting
                                                                // BLNSPEC. Only a missing column, or a present row
                                                                // with a blank cell, leads to the BLNSPEC test.
                                                                if (pguessColumn == null || (pguessColumn != null && pguessRow != null && pguessRow[pguessColumn] == 1E+30))
                                                                {
                                                                    PimsTableColumn blendSpecColumn = blnspecTable.Columns[blendColumn.Name];
                                                                    // nameConcat builds the X and N row names from the
                                                                    // prefix and the resolved name. A property renamed
                                                                    // by a correlation or by RFG Text is therefore
                                                                    // looked up under its new name.
                                                                    PimsTableRow maxSpecRow = blnspecTable.Rows[nameConcat(new string[] { "X", propName })];
                                                                    PimsTableRow minSpecRow = blnspecTable.Rows[nameConcat(new string[] { "N", propName })];
                                                                    // Example: MTO with no PGUESS column, a blank N cell
                                                                    // for this blend and an X cell holding 2.7 is kept.
                                                                    // If both cells are blank, or both rows are absent,
                                                                    // it is dropped.
                                                                    if (minSpecRow == null && maxSpecRow == null)
                                                                    {
                                                                        keepProperty = false;
                                                                    }
                                                                    else
                                                                    {
                                                                        keepProperty = false;
                                                                        if (minSpecRow != null && blendSpecColumn != null && minSpecRow[blendSpecColumn] != 1E+30)
                                                                        {
                                                                            keepProperty = true;
                                                                        }
                                                                        if (maxSpecRow != null && blendSpecColumn != null && maxSpecRow[blendSpecColumn] != 1E+30)
                                                                        {
                                                                            keepProperty = true;
                                                                        }
                                                                    }
                                                                    if (keepProperty == false)
                                                                    {
                                                                        // A dropped property gets an empty name and skips
                                                                        // its coefficient, bound, scale and offset lookups.
                                                                        // Empty names are ignored by the duplicate check.
                                                                        propNames[i] = "";
                                                                        // continue moves on to the next pool position. A
                                                                        // dropped property keeps the defaults set at the top
                                                                        // of the loop: scale 1, offset 0, bounds of ±1E+20
                                                                        // and zero references.
                                                                        continue;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // The coefficient starts from the RFG row's STD
                                                        // value, or 1 when there is no row or column. A
                                                        // matching correlation coefficient replaces it
                                                        // unless that coefficient is blank. Note that s8
                                                        // advances only for kept properties, so the coeffData
                                                        // order follows propNames with the excluded codes
                                                        // skipped.
                                                        if (typeCode == 3 || typeCode == 10)
                                                        {
                                                            if (rfgRow == null || stdColumn == null)
                                                            {
                                                                coeffValue = 1.0;
                                                            }
                                                            else
                                                            {
                                                                coeffValue = rfgRow[stdColumn];
                                                            }
                                                            if (correlation != null)
                                                            {
                                                                // Whether the correlation is the primary or the
                                                                // fallback one, its Coeffs list is matched against
                                                                // the original code, not the resolved name. The
                                                                // first equal entry ends the search, whether or not
                                                                // its value is blank.
                                                                for (int j = 0; j < correlation.nCoeffs; j++)
                                                                {
                                                                    if (correlation.Coeffs[j] == origPropName)
                                                                    {
                                                                        if (correlation.CoeffValues[j] == 1E+30)
                                                                        {
                                                                            break;
                                                                        }
                                                                        else
                                                                        {
                                                                            coeffValue = correlation.CoeffValues[j];
                                                                        }
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            // Example for code 3: RVP at position 0 and OXY at
                                                            // position 5 are passed over. T50 therefore lands in
                                                            // coeffData[0], and BNZ, at pool position 7, lands
                                                            // in coeffData[5].
                                                            if (origPropName != "RVP" && origPropName != "OXY")
                                                            {
                                                                coeffData[s8++] = coeffValue;
                                                            }
                                                        }
                                                        else if (typeCode > 3 && typeCode < 10)
                                                        {
                                                            if (rfgRow == null || stdColumn == null)
                                                            {
                                                                coeffValue = 1.0;
                                                            }
                                                            else
                                                            {
                                                                coeffValue = rfgRow[stdColumn];
                                                            }
                                                            if (correlation != null)
                                                            {
                                                                for (int j = 0; j < correlation.nCoeffs; j++)
                                                                {
                                                                    if (correlation.Coeffs[j] == origPropName)
                                                                    {
                                                                        if (correlation.CoeffValues[j] == 1E+30)
                                                                        {
                                                                            break;
                                                                        }
                                                                        else
                                                                        {
                                                                            coeffValue = correlation.CoeffValues[j];
                                                                        }
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            // Example for code 5: EHO at pool position 6 is also
                                                            // passed over. SUL at position 7 goes to
                                                            // coeffData[4] and BNZ to coeffData[5], leaving
                                                            // coeffData[6] for the type flag.
                                                            if (origPropName != "RVP" && origPropName != "OXY" && origPropName != "EHO")
                                                            {
                                                                coeffData[s8++] = coeffValue;
                                                            }
                                                        }
                                                        else if (typeCode == 12 || typeCode == 13 || typeCode == 14)
                                                        {
                                                            if (rfgRow == null || stdColumn == null)
                                                            {
                                                                coeffValue = 1.0;
                                                            }
                                                            else
                                                            {
                                                                coeffValue = rfgRow[stdColumn];
                                                            }
                                                            if (correlation != null)
                                                            {
                                                                for (int j = 0; j < correlation.nCoeffs; j++)
                                                                {
                                                                    if (correlation.Coeffs[j] == origPropName)
                                                                    {
                                                                        if (correlation.CoeffValues[j] == 1E+30)
                                                                        {
                                                                            break;
                                                                        }
                                                                        else
                                                                        {
                                                                            coeffValue = correlation.CoeffValues[j];
                                                                        }
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            // For codes 12 to 14 the six coefficients come from
                                                            // T50, T90, ARO, OLF, SUL and BNZ, in the same order
                                                            // as for codes 3 and 10. The flag follows in
                                                            // coeffData[6].
                                                            if (origPropName != "RVP" && origPropName != "OXY")
                                                            {
                                                                coeffData[s8++] = coeffValue;
                                                            }
                                                        }
                                                        // Default bounds for EPA-type codes depend on the
                                                        // equation setting. Equation 2 uses one set of
                                                        // limits, code 1 a tighter set, and the remaining
                                                        // codes a wider set. Matching is by either the
                                                        // resolved or the original name, and the array slot
                                                        // follows the pool order of propNames.
                                                        if (typeCode <= 2 || typeCode == 11)
                                                        {
                                                            // Equation 2 is tested first, so even a type 1 blend
                                                            // with equation 2 takes these limits. A missing
                                                            // equation row, or any other equation value, falls
                                                            // through to the type test.
                                                            if (equationRow != null && equationRow[blendColumn] == 2)
                                                            {
                                                                // Each branch writes a fixed slot. That slot matches
                                                                // the pool position of the code in this group's
                                                                // list, for example SUL at 4 and BNZ at 10.
                                                                if (propName == "MTO" || origPropName == "MTO")
                                                                {
                                                                    lowerBounds[0] = 0.0;
                                                                    upperBounds[0] = 4.0;
                                                                }
                                                                else if (propName == "ETO" || origPropName == "ETO")
                                                                {
                                                                    lowerBounds[1] = 0.0;
                                                                    upperBounds[1] = 4.0;
                                                                }
                                                                else if (propName == "EHO" || origPropName == "EHO")
                                                                {
                                                                    lowerBounds[2] = 0.0;
                                                                    upperBounds[2] = 4.0;
                                                                }
                                                                else if (propName == "TMO" || origPropName == "TMO")
                                                                {
                                                                    lowerBounds[3] = 0.0;
                                                                    upperBounds[3] = 4.0;
                                                                }
                                                                else if (propName == "SUL" || origPropName == "SUL")
                                                                {
                                                                    lowerBounds[4] = 0.0;
                                                                    upperBounds[4] = 10000.0;
                                                                }
                                                                else if (propName == "RVP" || origPropName == "RVP")
                                                                {
                                                                    lowerBounds[5] = 6.6;
                                                                    upperBounds[5] = 9.0;
                                                                    // In season 2 the RVP bounds open to 0.001..1E+20,
                                                                    // whichever limits applied in season 1.
                                                                    if (s == 2)
                                                                    {
                                                                        lowerBounds[5] = 0.001;
                                                                        upperBounds[5] = 100000000000000000000.0;
                                                                    }
                                                                }
                                                                else if (propName == "E20" || origPropName == "E20")
                                                                {
                                                                    lowerBounds[6] = 0.0;
                                                                    upperBounds[6] = 100.0;
                                                                }
                                                                else if (propName == "E30" || origPropName == "E30")
                                                                {
                                                                    lowerBounds[7] = 0.0;
                                                                    upperBounds[7] = 100.0;
                                                                }
                                                                else if (propName == "ARO" || origPropName == "ARO")
                                                                {
                                                                    lowerBounds[8] = 0.0;
                                                                    upperBounds[8] = 45.0;
                                                                }
                                                                else if (propName == "OLF" || origPropName == "OLF")
                                                                {
                                                                    lowerBounds[9] = 0.0;
                                                                    upperBounds[9] = 100.0;
                                                                }
                                                                else if (propName == "BNZ" || origPropName == "BNZ")
                                                                {
                                                                    lowerBounds[10] = 0.0;
                                                                    upperBounds[10] = 2.5;
                                                                }
                                                            }
                                                            else if (typeCode == 1)
                                                            {
                                                                if (propName == "MTO" || origPropName == "MTO")
                                                                {
                                                                    lowerBounds[0] = 0.0;
                                                                    upperBounds[0] = 4.0;
                                                                }
                                                                else if (propName == "ETO" || origPropName == "ETO")
                                                                {
                                                                    lowerBounds[1] = 0.0;
                                                                    upperBounds[1] = 4.0;
                                                                }
                                                                else if (propName == "EHO" || origPropName == "EHO")
                                                                {
                                                                    lowerBounds[2] = 0.0;
                                                                    upperBounds[2] = 4.0;
                                                                }
                                                                else if (propName == "TMO" || origPropName == "TMO")
                                                                {
                                                                    lowerBounds[3] = 0.0;
                                                                    upperBounds[3] = 4.0;
                                                                }
                                                                else if (propName == "SUL" || origPropName == "SUL")
                                                                {
                                                                    lowerBounds[4] = 0.0;
                                                                    upperBounds[4] = 500.0;
                                                                }
                                                                else if (propName == "RVP" || origPropName == "RVP")
                                                                {
                                                                    lowerBounds[5] = 6.4;
                                                                    upperBounds[5] = 10.0;
                                                                    if (s == 2)
                                                                    {
                                                                        lowerBounds[5] = 0.001;
                                                                        upperBounds[5] = 100000000000000000000.0;
                                                                    }
                                                                }
                                                                else if (propName == "E20" || origPropName == "E20")
                                                                {
                                                                    lowerBounds[6] = 30.0;
                                                                    upperBounds[6] = 70.0;
                                                                }
                                                                else if (propName == "E30" || origPropName == "E30")
                                                                {
                                                                    lowerBounds[7] = 70.0;
                                                                    upperBounds[7] = 100.0;
                                                                }
                                                                else if (propName == "ARO" || origPropName == "ARO")
                                                                {
                                                                    lowerBounds[8] = 0.0;
                                                                    upperBounds[8] = 50.0;
                                                                }
                                                                else if (propName == "OLF" || origPropName == "OLF")
                                                                {
                                                                    lowerBounds[9] = 0.0;
                                                                    upperBounds[9] = 25.0;
                                                                }
                                                                else if (propName == "BNZ" || origPropName == "BNZ")
                                                                {
                                                                    lowerBounds[10] = 0.0;
                                                                    upperBounds[10] = 2.0;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (propName == "MTO" || origPropName == "MTO")
                                                                {
                                                                    lowerBounds[0] = 0.0;
                                                                    upperBounds[0] = 4.0;
                                                                }
                                                                else if (propName == "ETO" || origPropName == "ETO")
                                                                {
                                                                    lowerBounds[1] = 0.0;
                                                                    upperBounds[1] = 4.0;
                                                                }
                                                                else if (propName == "EHO" || origPropName == "EHO")
                                                                {
                                                                    lowerBounds[2] = 0.0;
                                                                    upperBounds[2] = 4.0;
                                                                }
                                                                else if (propName == "TMO" || origPropName == "TMO")
                                                                {
                                                                    lowerBounds[3] = 0.0;
                                                                    upperBounds[3] = 4.0;
                                                                }
                                                                else if (propName == "SUL" || origPropName == "SUL")
                                                                {
                                                                    lowerBounds[4] = 0.0;
                                                                    upperBounds[4] = 1000.0;
                                                                }
                                                                else if (propName == "RVP" || origPropName == "RVP")
                                                                {
                                                                    lowerBounds[5] = 6.4;
                                                                    upperBounds[5] = 11.0;
                                                                    if (s == 2)
                                                                    {
                                                                        lowerBounds[5] = 0.001;
                                                                        upperBounds[5] = 100000000000000000000.0;
                                                                    }
                                                                }
                                                                else if (propName == "E20" || origPropName == "E20")
                                                                {
                                                                    lowerBounds[6] = 30.0;
                                                                    upperBounds[6] = 70.0;
                                                                }
                                                                else if (propName == "E30" || origPropName == "E30")
                                                                {
                                                                    lowerBounds[7] = 70.0;
                                                                    upperBounds[7] = 100.0;
                                                                }
                                                                else if (propName == "ARO" || origPropName == "ARO")
                                                                {
                                                                    lowerBounds[8] = 0.0;
                                                                    upperBounds[8] = 55.0;
                                                                }
                                                                else if (propName == "OLF" || origPropName == "OLF")
                                                                {
                                                                    lowerBounds[9] = 0.0;
                                                                    upperBounds[9] = 30.0;
                                                                }
                                                                else if (propName == "BNZ" || origPropName == "BNZ")
                                                                {
                                                                    lowerBounds[10] = 0.0;
                                                                    upperBounds[10] = 4.9;
                                                                }
                                                            }
                                                        }
                                                        else if (typeCode == 3 || typeCode == 10)
                                                        {
                                                            if (propName == "RVP" || origPropName == "RVP")
                                                            {
                                                                lowerBounds[0] = 0.001;
                                                                upperBounds[0] = 20.0;
                                                            }
                                                            else if (propName == "T50" || origPropName == "T50")
                                                            {
                                                                lowerBounds[1] = 0.0;
                                                                upperBounds[1] = 220.0;
                                                            }
                                                            else if (propName == "T90" || origPropName == "T90")
                                                            {
                                                                lowerBounds[2] = 0.0;
                                                                upperBounds[2] = 330.0;
                                                            }
                                                            else if (propName == "ARO" || origPropName == "ARO")
                                                            {
                                                                lowerBounds[3] = 0.0;
                                                                upperBounds[3] = 30.0;
                                                            }
                                                            else if (propName == "OLF" || origPropName == "OLF")
                                                            {
                                                                lowerBounds[4] = 0.0;
                                                                upperBounds[4] = 10.0;
                                                            }
                                                            else if (propName == "OXY" || origPropName == "OXY")
                                                            {
                                                                lowerBounds[5] = 0.0;
                                                                upperBounds[5] = 4.0;
                                                            }
                                                            else if (propName == "SUL" || origPropName == "SUL")
                                                            {
                                                                lowerBounds[6] = 0.0;
                                                                upperBounds[6] = 80.0;
                                                            }
                                                            else if (propName == "BNZ" || origPropName == "BNZ")
                                                            {
                                                                lowerBounds[7] = 0.0;
                                                                upperBounds[7] = 1.2;
                                                            }
                                                        }
                                                        else if (typeCode > 3 && typeCode < 10)
                                                        {
                                                            // For these codes RVP gets only a 0.001 lower bound.
                                                            // Its upper bound stays at the 1E+20 default.
                                                            if (propName == "RVP" || origPropName == "RVP")
                                                            {
                                                                lowerBounds[0] = 0.001;
                                                            }
                                                            // Compared with codes 3 and 10, codes 4 to 9 raise
                                                            // ARO to 35 and lower SUL to 60 in slot 7. They also
                                                            // add EHO at 0 to 4 in slot 6 and move BNZ, still
                                                            // capped at 1.2, to slot 8.
                                                            if (propName == "T50" || origPropName == "T50")
                                                            {
                                                                lowerBounds[1] = 0.0;
                                                                upperBounds[1] = 220.0;
                                                            }
                                                            else if (propName == "T90" || origPropName == "T90")
                                                            {
                                                                lowerBounds[2] = 0.0;
                                                                upperBounds[2] = 330.0;
                                                            }
                                                            else if (propName == "ARO" || origPropName == "ARO")
                                                            {
                                                                lowerBounds[3] = 0.0;
                                                                upperBounds[3] = 35.0;
                                                            }
                                                            else if (propName == "OLF" || origPropName == "OLF")
                                                            {
                                                                lowerBounds[4] = 0.0;
                                                                upperBounds[4] = 10.0;
                                                            }
                                                            else if (propName == "OXY" || origPropName == "OXY")
                                                            {
                                                                lowerBounds[5] = 0.0;
                                                                upperBounds[5] = 4.0;
                                                            }
                                                            else if (propName == "EHO" || origPropName == "EHO")
                                                            {
                                                                lowerBounds[6] = 0.0;
                                                                upperBounds[6] = 4.0;
                                                            }
                                                            else if (propName == "SUL" || origPropName == "SUL")
                                                            {
                                                                lowerBounds[7] = 0.0;
                                                                upperBounds[7] = 60.0;
                                                            }
                                                            else if (propName == "BNZ" || origPropName == "BNZ")
                                                            {
                                                                lowerBounds[8] = 0.0;
                                                                upperBounds[8] = 1.2;
                                                            }
                                                        }
                                                        else if (typeCode == 12 || typeCode == 13 || typeCode == 14)
                                                        {
                                                            // Codes 12 to 14 use the slot layout of codes 3 and
                                                            // 10 but leave RVP open above. They also allow ARO
                                                            // up to 35, cap SUL at 20 and cap BNZ at 1.1.
                                                            if (propName == "RVP" || origPropName == "RVP")
                                                            {
                                                                lowerBounds[0] = 0.001;
                                                            }
                                                            if (propName == "T50" || origPropName == "T50")
                                                            {
                                                                lowerBounds[1] = 0.0;
                                                                upperBounds[1] = 220.0;
                                                            }
                                                            else if (propName == "T90" || origPropName == "T90")
                                                            {
                                                                lowerBounds[2] = 0.0;
                                                                upperBounds[2] = 330.0;
                                                            }
                                                            else if (propName == "ARO" || origPropName == "ARO")
                                                            {
                                                                lowerBounds[3] = 0.0;
                                                                upperBounds[3] = 35.0;
                                                            }
                                                            else if (propName == "OLF" || origPropName == "OLF")
                                                            {
                                                                lowerBounds[4] = 0.0;
                                                                upperBounds[4] = 10.0;
                                                            }
                                                            else if (propName == "OXY" || origPropName == "OXY")
                                                            {
                                                                lowerBounds[5] = 0.0;
                                                                upperBounds[5] = 4.0;
                                                            }
                                                            else if (propName == "SUL" || origPropName == "SUL")
                                                            {
                                                                lowerBounds[6] = 0.0;
                                                                upperBounds[6] = 20.0;
                                                            }
                                                            else if (propName == "BNZ" || origPropName == "BNZ")
                                                            {
                                                                lowerBounds[7] = 0.0;
                                                                upperBounds[7] = 1.1;
                                                            }
                                                        }
                                                        #region Scale/Offset
                                                        // Both flags are reset for each property, so a hit
                                                        // on one property never suppresses the W674 warning
                                                        // for another.
                                                        bool isFPC = false;
                                                        bool isRC = false;
                                                        // Both references are reset for this position before
                                                        // the search. A property without a carvalColumn
                                                        // value therefore always records 0 in both.
                                                        propCalcRefs[i] = 0.0;
                                                        indexRefs[i] = 0.0;
                                                        // Each property gets a calculation reference only
                                                        // when the RFG row has a CARVAL value. propCalcRefs takes
                                                        // the 1-based position of a property calculator with
                                                        // the resolved name, for example the third
                                                        // calculator gives 3. If there is none, indexRefs takes
                                                        // the Index of an INDEX row with that name. If
                                                        // neither exists, W674 names the property and both
                                                        // stay 0.
                                                        if (rfgRow != null && carvalColumn != null && rfgRow[carvalColumn] != 1E+30)
                                                        {
                                                            int PropCalcIndex = 1;
                                                            // PropCalcTagList is scanned in order and compared
                                                            // with the resolved name exactly. The first equal
                                                            // calculator supplies the position.
                                                            foreach (PimsPropertyCalculator PropCalc in this.Tags.PropCalcTagList)
                                                            {
                                                                if (PropCalc.Name == propName)
                                                                {
                                                                    propCalcRefs[i] = PropCalcIndex;
                                                                    isFPC = true;
                                                                    break;
                                                                }
                                                                PropCalcIndex++;
                                                            }
                                                            if (!isFPC)
                                                            {
                                                                // INDEX rows are scanned in RowList order, and the
                                                                // first row with the resolved name supplies its
                                                                // Index. This search runs only when no calculator
                                                                // matched, so a property never receives both
                                                                // references.
                                                                foreach (PimsTableRow aTarget in this.INDEX.Rows.RowList)
                                                                {
                                                                    if (aTarget.Name == propName)
                                                                    {
                                                                        indexRefs[i] = aTarget.Index;
                                                                        isRC = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            // W674 is not deduplicated. The same property can be
                                                            // reported for every record that reaches this point,
                                                            // once per matching row, season and blend.
                                                            if (!isFPC && !isRC)
                                                            {
                                                                msg = new PimsMessage("IDS_W674", new string[2] { "RFG", "INDEX" }, "", "", new string[1] { propName });
                                                                PimsSession.Singleton.PimsMessages.Add(msg);
                                                            }
                                                        }
                                                        // xCost2 holds the IDXVAL fallback for the scale. It
                                                        // starts blank so that the fallback applies only
                                                        // when the row has a value.
                                                        double xCost2 = 1.0E+30;
                                                        // A set propColumn value replaces the default scale
                                                        // of 1. A value of 0 is copied too, which then lets
                                                        // the idxvalColumn value take over below.
                                                        if (rfgRow != null && propColumn != null && rfgRow[propColumn] != 1E+30)
                                                        {
                                                            scales[i] = rfgRow[propColumn];
                                                        }
                                                        if (rfgRow != null && idxvalColumn != null && rfgRow[idxvalColumn] != 1E+30)
                                                        {
                                                            xCost2 = rfgRow[idxvalColumn];
                                                        }
                                                        // A set ipropColumn value replaces the offset of 0.
                                                        // Apart from this, only the primary correlation's
                                                        // Offset can change the offset.
                                                        if (rfgRow != null && ipropColumn != null && rfgRow[ipropColumn] != 1E+30)
                                                        {
                                                            offsets[i] = rfgRow[ipropColumn];
                                                        }
                                                        // IDXVAL replaces the scale only when PROP left it
                                                        // at 0 or at the blank marker. A PROP value of 1
                                                        // therefore wins over IDXVAL.
                                                        if (xCost2 != 1.0E+30)
                                                        {
                                                            // Example: a propColumn value of 0 with an
                                                            // idxvalColumn value of 0.85 gives a scale of 0.85.
                                                            // A blank propColumn with the same idxvalColumn
                                                            // value keeps the scale at 1.
                                                            if (scales[i] == 1E+30 || scales[i] == 0.0)
                                                            {
                                                                scales[i] = xCost2;
                                                            }
                                                        }
                                                        // ABML scale and offset are applied only when the
                                                        // property was mapped through the primary
                                                        // correlation's input properties (GotABML). They
                                                        // override the INDEX-table values only when they
                                                        // differ from the neutral 1 for scale and 0 for
                                                        // offset, and only when they are not the 1E+30 blank
                                                        // marker.
                                                        if (correlation != null & GotABML)
                                                        {
                                                            // Scale and Offset are read at the pool position i,
                                                            // not at the input-property position j matched
                                                            // above.
                                                            if (correlation.Scale[i] != 1E+30 && correlation.Scale[i] != 1)
                                                            {
                                                                scales[i] = correlation.Scale[i];
                                                            }
                                                            if (correlation.Offset[i] != 1E+30 && correlation.Offset[i] != 0)
                                                            {
                                                                offsets[i] = correlation.Offset[i];
                                                            }
                                                        }
                                                        #endregion
                                                    }
                                                    // The final slot encodes the code: 4, 6 and 8 give
                                                    // 2, and 5, 7 and 9 give 1. This is why coeffCount
                                                    // reserved one extra slot.
                                                    if (typeCode > 3 && typeCode < 10)
                                                    {
                                                        coeffValue = 1.0;
                                                        if (typeCode == 4 || typeCode == 6 || typeCode == 8)
                                                        {
                                                            coeffValue = 2.0;
                                                        }
                                                        // After six pool coefficients s8 is 6, so the flag
                                                        // goes to coeffData[6]. For example, code 6 stores 2
                                                        // there and code 9 stores 1.
                                                        coeffData[s8++] = coeffValue;
                                                    }
                                                    else if (typeCode == 12 || typeCode == 13 || typeCode == 14)
                                                    {
                                                        // The final slot encodes the code: 12 gives 2, 13
                                                        // gives 1 and 14 gives 3.
                                                        coeffValue = 1.0;
                                                        if (typeCode == 12)
                                                        {
                                                            coeffValue = 2.0;
                                                        }
                                                        else if (typeCode == 14)
                                                        {
                                                            coeffValue = 3.0;
                                                        }
                                                        // The flag for codes 12 to 14 also lands in
                                                        // coeffData[6], the slot reserved by coeffCount = 7.
                                                        coeffData[s8++] = coeffValue;
                                                    }
                                                    // B2230. WarnDupes - start
                                                    for (int iA = 0; iA < propNames.Length; iA++)
                                                    {
                                                        for (int iB = iA + 1; iB < propNames.Length; iB++)
                                                        {
                                                            // Duplicate resolved names are reported through E649
                                                            // once per load, because reportedDuplicates spans all blends
                                                            // and seasons. Blank names never count as
                                                            // duplicates.
                                                            if (propNames[iA] != "" && propNames[iA] == propNames[iB] && !reportedDuplicates.Contains(propNames[iA]))
                                                            {
                                                                // The name is recorded before the message is raised.
                                                                // Later pairs with the same name, in this record or
                                                                // in any later record, are then skipped.
                                                                reportedDuplicates.Add(propNames[iA]);
                                                                msg = new PimsMessage("IDS_E649", new string[1] { "RFG" }, "", "", new string[1] { propNames[iA] });
                                                                PimsSession.Singleton.PimsMessages.Add(msg);
                                                            }
                                                        }
                                                    }
                                                    // B2230. WarnDupes - end
                                                    string periodId;
                                                    string rfgName;

                                                    // Unlike the season test, this check does not
                                                    // require a non-empty period. An empty period cuts
                                                    // nothing from the row name and leaves periodId
                                                    // empty.
                                                    if (specRow.Period != null && specRow.Period.Value != null)
                                                    {
                                                        periodId = specRow.Period.Value;
                                                        // The period length is removed from the end of the
                                                        // row name without comparing that suffix to the
                                                        // period text.
                                                        rfgName = specRow.Name.Substring(0, specRow.Name.Length - periodId.Length);
                                                    }
                                                    else
                                                    {
                                                        periodId = "";
                                                        rfgName = specRow.Name;
                                                    }
                                                    // The record name drops the period suffix from the
                                                    // row name. For example, a row "XVOC1" with period
                                                    // "1" is stored under "XVOC" with period id "1". A
                                                    // row with no period keeps its full name and an
                                                    // empty period id.
                                                    PimsRFG rfgTag = this.Tags.AddRFG(specRow.Name, rfgName, blendColumn.Name, s, periodId, (int)typeCode, extraIndex, poolSize, specCount, propNames, origPropNames, coeffCount, coeffData, lowerBounds, upperBounds, scales, offsets, propCalcRefs, indexRefs);
                                                }
                                            }
                                        }           // for each season
                                    }
                                }                   // specRow not typeCode, ...
                            }                       // add specRows (foreach blendColumn.sparseRowEntry)
                            // Only material columns are warned about. A group column with no
                            // matching rows produces no message.
                            if (extraMatchCount == 0 && blendMaterial != null)
                            {
                                // W728 carries the material name and the code as text. A column
                                // rejected by the settings or correlation checks never reaches
                                // this warning, because continue skipped it.
                                msg = new PimsMessage("IDS_W728", new string[1] { "BLNSPEC" }, "", blendMaterial.Name, new string[2] { blendMaterial.Name, typeCode.ToString() });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                            }
                        }
                    }
                }
            }
            // At least one extra-property record was built without RECURSE enabled, so E263 is
            // reported once for the whole load.
            if (n81s > 0 && !Settings.RECURSE)
            {
                // Records are built whether or not RECURSE is set. The setting decides only
                // whether this message is added.
                msg = new PimsMessage("IDS_E263", new string[1] { "RECURSE" }, "", "", new string[0]);
                PimsSession.Singleton.PimsMessages.Add(msg);
            }
        }
    }
}
