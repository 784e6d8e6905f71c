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
            PimsTable xBLNSPEC = this.BLNSPEC;
            PimsTable xRFG = this.RFG;
            PimsTable xPGUESS = this.PGUESS;
            // No type-code row means no reformulated blends are defined, so nothing is loaded and
            // no messages are raised.
            PimsTableRow bdgCODE = xBLNSPEC.Rows[this.Keys[38]]; // DEFINITE RFG": "BDG CODE",
            if (bdgCODE == null)
            {
                return;
            }
            string sEXTRA = "";
            int iPOOL = 0;
            int iSPEC = 0;
            // This list lives for the whole load so that each duplicate property is reported only
            // once.
            List<String> badEXTRAs = new List<string>();
            PimsMessage msg = null;
            PimsTableRow aREA = xBLNSPEC.Rows[this.Keys[51]];
            PimsTableRow pHASE = xBLNSPEC.Rows[this.Keys[53]];
            PimsTableRow sEASON = xBLNSPEC.Rows[this.Keys[52]];
            PimsTableRow eQUATION = xBLNSPEC.Rows[this.Keys[54]];
            PimsTableRow pRFGCST = xBLNSPEC.Rows[this.Keys[50]];
            PimsTableRow rFG_IS_CARB = xBLNSPEC.Rows[this.Keys[132]];
            PimsTableColumn sTD = xRFG.Columns[this.Keys[129]]; // RFG","STD"
            PimsTableColumn sTDV = xRFG.Columns[this.Keys[127]]; // RFG","CARVAL";
            PimsTableColumn pROP = xRFG.Columns[this.Keys[68]]; // RFG","PROP";
            PimsTableColumn pROPV = xRFG.Columns[this.Keys[130]]; // RFG","IDXVAL";
            PimsTableColumn sPROP = xRFG.Columns[this.Keys[128]]; // RFG","IPROP";
            PimsTableRow sEASONREC = sEASON;
            // n81s counts extra-property matches across all blends. Any match requires the RECURSE
            // setting, which is checked at the end.
            int n81s = 0;
            // Only columns that name a material or a group are considered. Other columns are
            // ignored.
            foreach (PimsTableColumn gC1 in xBLNSPEC.Columns.ColumnList)
            {
                PimsMaterial mAT;
                PimsGroup gC;
                mAT = this.Tags.Materials(gC1.Name);
                gC = this.Tags.Groups(gC1.Name);
                if (mAT != null || gC != null)
                {
                    // A cell value of 1E+30 marks a blank cell throughout this loader.
                    double RECID = bdgCODE[gC1];
                    int EXTRA;
                    // For a group column, the first member material that has its own type code
                    // overrides the group's code.
                    if (gC != null)
                    {
                        foreach (PimsMaterial m in gC.MemberList)
                        {
                            PimsTableColumn cT = xBLNSPEC.Columns[m.Name];
                            if (cT != null && bdgCODE[cT] != 1.0E+30)
                            {
                                RECID = bdgCODE[cT];
                                break;
                            }
                        }
                    }
                    if (RECID != 1.0E+30)
                    {
                        // Type codes must lie in 1..14. Any other set value is reported via E260
                        // and the column is skipped.
                        if (RECID < 1 || RECID > 14)
                        {
                            msg = new PimsMessage("IDS_E260", new string[1] { "BLNSPEC" }, bdgCODE.Name, gC1.Name, new string[2] { gC1.Name, "TYPE" });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                        else
                        {
                            EXTRA = 0;
                            // Settings are validated only for type 1 on a material column. Each
                            // check reports E260 or E651 and skips the whole column, so no record
                            // is built for it.
                            if (RECID == 1 && mAT != null)
                            {
                                // Area, phase and season must each be 1 or 2 when set. A blank
                                // cell (1E+30) fails this test as well.
                                if (aREA != null && aREA[gC1] != 1.0 && aREA[gC1] != 2.0)
                                {
                                    msg = new PimsMessage("IDS_E260", new string[1] { "BLNSPEC" }, aREA.Name, gC1.Name, new string[2] { gC1.Name, "AREA" });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                                if (pHASE != null && pHASE[gC1] != 1.0 && pHASE[gC1] != 2.0)
                                {
                                    msg = new PimsMessage("IDS_E260", new string[1] { "BLNSPEC" }, pHASE.Name, gC1.Name, new string[2] { gC1.Name, "PHASE" });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                                if (sEASON != null && sEASON[gC1] != 1.0 && sEASON[gC1] != 2.0)
                                {
                                    msg = new PimsMessage("IDS_E260", new string[1] { "BLNSPEC" }, sEASON.Name, gC1.Name, new string[2] { gC1.Name, "SEASON" });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                                if (eQUATION != null && eQUATION[gC1] != 1.0E+30 && (eQUATION[gC1] < 0 || eQUATION[gC1] > 3))
                                {
                                    msg = new PimsMessage("IDS_E260", new string[1] { "BLNSPEC" }, eQUATION.Name, gC1.Name, new string[2] { gC1.Name, "EQUATION" });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                                // Percent reduction type 1 and Canadian flag 2 each require
                                // equation 0 or 1.
                                if (pRFGCST != null && pRFGCST[gC1] == 1 && eQUATION != null && eQUATION[gC1] != 1 && eQUATION[gC1] != 0)
                                {
                                    msg = new PimsMessage("IDS_E651", new string[1] { "BLNSPEC" }, pRFGCST.Name, gC1.Name, new string[2] { gC1.Name, "Percent Reduction Constraint Type" });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                                if (rFG_IS_CARB != null && rFG_IS_CARB[gC1] == 2 && eQUATION != null && eQUATION[gC1] != 1 && eQUATION[gC1] != 0)
                                {
                                    msg = new PimsMessage("IDS_E651", new string[1] { "BLNSPEC" }, rFG_IS_CARB.Name, gC1.Name, new string[2] { gC1.Name, "Canadian RFG" });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                            }
                            // Codes 6 and above need their fallback correlation to exist: CARBOB
                            // for 6 and 7, RBOB for 11, and CARBOB2 otherwise. Without it, E691 is
                            // reported and the column is skipped.
                            if (RECID >= 6)
                            {
                                string cORR = "";
                                if (RECID == 6 || RECID == 7)
                                {
                                    cORR = "CARBOB";
                                }
                                else if (RECID == 11)
                                {
                                    cORR = "RBOB";
                                }
                                else
                                {
                                    cORR = "CARBOB2";
                                }
                                if (this.Tags.ABMLCorrs(cORR) == null)
                                {
                                    msg = new PimsMessage("IDS_E691", new string[2] { "BLNSPEC", "ABML" }, "TYPE", gC1.Name, new string[3] { RECID.ToString(), gC1.Name, cORR });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                    continue;
                                }
                            }
                            foreach (PimsTableRow SRE in gC1.SparseRowEntries)
                            {
                                // The control rows (area, phase, equation, type, percent
                                // reduction, Canadian) and any row whose name starts with the
                                // season key are settings, not properties, so they are skipped.
                                // Field[1] is read below, so at least two fields are required.
                                if (SRE != aREA && SRE != pHASE && !SRE.Name.StartsWith(this.Keys[52], false, englishCulture)
                                    && SRE != eQUATION && (SRE != bdgCODE)
                                    && SRE != pRFGCST && SRE != rFG_IS_CARB && SRE.Field.Count >= 2)
                                {
                                    // Only X and N rows become records, which gives one record per
                                    // such row and season.
                                    if (SRE.SystemKey.Value == "X" || SRE.SystemKey.Value == "N")
                                    {
                                        string[] cOEFFUNIT = new string[] { };
                                        string[] cOEFF = new string[] { };
                                        int sEASONVAL = 0;
                                        // A row without a period value applies to both seasons.
                                        if (SRE.Period != null && SRE.Period.Value != null && SRE.Period.Value.Length > 0)
                                        {
                                            sEASONVAL = ((PimsTableBLNSPEC)xBLNSPEC).GetSeason(gC1, SRE.Period.Value);
                                        }
                                        // Seasons 1 and 2 are both built unless the row's period
                                        // maps to a positive season, in which case only that
                                        // season is built. A GetSeason result of 0 or less means
                                        // the row applies to both.
                                        for (int s = 1; s <= 2; s++)
                                        {
                                            if (sEASONVAL <= 0 || s == sEASONVAL)
                                            {
                                                // Each code group fixes the pool size, the
                                                // extra-property count and the property list.
                                                // cOEFFUNIT and cOEFF start identical, but cOEFF is
                                                // rewritten with resolved names below. The lists are
                                                // rebuilt every season, so names rewritten in one
                                                // season do not carry into the next.
                                                if (RECID <= 2 || RECID == 11)
                                                {
                                                    iPOOL = 11; // CalcCarbPool;
                                                    iSPEC = 5; // NumCalcCarbSpecs;
                                                    cOEFFUNIT = new string[] { "MTO", "ETO", "EHO", "TMO", "SUL", "RVP", "E20", "E30", "ARO", "OLF", "BNZ", "VOC", "TOX", "NOX", "EXB", "EXT" };
                                                    cOEFF = new string[] { "MTO", "ETO", "EHO", "TMO", "SUL", "RVP", "E20", "E30", "ARO", "OLF", "BNZ", "VOC", "TOX", "NOX", "EXB", "EXT" };
                                                }
                                                else if (RECID == 3 || RECID == 10)
                                                {
                                                    iPOOL = 8; // CalcGasPool;
                                                    iSPEC = 3; // NumCalcGasSpecs;
                                                    cOEFFUNIT = new string[] { "RVP", "T50", "T90", "ARO", "OLF", "OXY", "SUL", "BNZ", "cnx", "thc", "pot" };
                                                    cOEFF = new string[] { "RVP", "T50", "T90", "ARO", "OLF", "OXY", "SUL", "BNZ", "cnx", "thc", "pot" };
                                                }
                                                else if (RECID > 3 && RECID < 10) // RECID = 4, 6, 8, or 9
                                                {
                                                    iPOOL = 9; // CalcDsilPool;
                                                    iSPEC = 3; // NumCalcDsilSpecs;
                                                    cOEFFUNIT = new string[] { "RVP", "T50", "T90", "ARO", "OLF", "OXY", "EHO", "SUL", "BNZ", "CNX", "THC", "POT" };
                                                    cOEFF = new string[] { "RVP", "T50", "T90", "ARO", "OLF", "OXY", "EHO", "SUL", "BNZ", "CNX", "THC", "POT" };
                                                }
                                                else if (RECID == 12 || RECID == 13 || RECID == 14)
                                                {
                                                    iPOOL = 8; // CalcCarbNGPool;
                                                    iSPEC = 3; // NumCalcCarbNGSpecs;
                                                    cOEFFUNIT = new string[] { "RVP", "T50", "T90", "ARO", "OLF", "OXY", "SUL", "BNZ", "Cnx", "Thc", "Pot" };
                                                    cOEFF = new string[] { "RVP", "T50", "T90", "ARO", "OLF", "OXY", "SUL", "BNZ", "Cnx", "Thc", "Pot" };
                                                }
                                                bool isXC = false;
                                                // iXC stays -1 when no extra property matches, but
                                                // in that case no record is built.
                                                int iXC = -1;
                                                #region Extra Index
                                                // The extra (index) properties sit after the iPOOL
                                                // pool properties, so only cOEFF[iPOOL ..
                                                // iPOOL+iSPEC-1] are searched. For EPA-type codes
                                                // that is 11..15 (VOC, TOX, NOX, EXB, EXT). The
                                                // comparison ignores case. iXC becomes the position
                                                // within that tail, for example NOX gives 13 - 11 =
                                                // 2.
                                                for (int i = iSPEC + iPOOL - 1; i >= iPOOL; i--)
                                                {
                                                    sEXTRA = cOEFF[i];
                                                    // Field[1] of the sparse row must name one of the
                                                    // extra properties. Rows naming a pool property or
                                                    // anything else produce no record for this season.
                                                    if (sEXTRA.ToUpper() == SRE.Field[1].ToUpper()) // Column.field like "%Index%
                                                    {
                                                        n81s++;
                                                        iXC = i - iPOOL;
                                                        isXC = true;
                                                        break;
                                                    }
                                                }
                                                #endregion
                                                // A record is built only for rows that matched an
                                                // extra property. EXTRA counts these matches so that
                                                // a material with none can be warned about after the
                                                // row loop.
                                                if (isXC)
                                                {
                                                    EXTRA++;
                                                    double xCOST = 0.0;
                                                    int COEFFNUM = 0;
                                                    double[] cOEFFDAT = new double[0];
                                                    if (RECID <= 2 || RECID == 11)
                                                    {
                                                        // The EPA-type record carries seven settings rather
                                                        // than per-property coefficients: area, phase,
                                                        // season, equation, type, percent reduction flag and
                                                        // Canadian flag. Blank cells take the defaults 1, 2,
                                                        // s, 1, RECID, 0 and 0.
                                                        COEFFNUM = 7;
                                                        cOEFFDAT = new double[COEFFNUM];
                                                        if (aREA == null || aREA[gC1] == 1E+30)
                                                        {
                                                            xCOST = 1.0;
                                                        }
                                                        else
                                                        {
                                                            xCOST = aREA[gC1];
                                                        }
                                                        cOEFFDAT[0] = xCOST;
                                                        if (pHASE == null || pHASE[gC1] == 1E+30)
                                                        {
                                                            xCOST = 2.0;
                                                        }
                                                        else
                                                        {
                                                            xCOST = pHASE[gC1];
                                                        }
                                                        cOEFFDAT[1] = xCOST;
                                                        // The season slot holds the loop season s, not the
                                                        // SEASON row value. A blend with no season
                                                        // restriction therefore yields one record for season
                                                        // 1 and one for season 2.
                                                        cOEFFDAT[2] = s;
                                                        if (eQUATION == null || eQUATION[gC1] == 1E+30)
                                                        {
                                                            xCOST = 1.0;
                                                        }
                                                        else
                                                        {
                                                            xCOST = eQUATION[gC1];
                                                        }
                                                        cOEFFDAT[3] = xCOST;
                                                        if (bdgCODE == null || RECID == 1E+30)
                                                        {
                                                            xCOST = 1.0;
                                                        }
                                                        // Code 11 is stored with type 2. Every other code is
                                                        // stored as its own value.
                                                        if (RECID == 11)
                                                        {
                                                            xCOST = 2.0;
                                                        }
                                                        else
                                                        {
                                                            xCOST = RECID;
                                                        }
                                                        cOEFFDAT[4] = xCOST;
                                                        if (pRFGCST == null || pRFGCST[gC1] == 1E+30)
                                                        {
                                                            xCOST = 0.0;
                                                        }
                                                        else
                                                        {
                                                            xCOST = pRFGCST[gC1];
                                                        }
                                                        cOEFFDAT[5] = xCOST;
                                                        if (rFG_IS_CARB == null || rFG_IS_CARB[gC1] == 1E+30)
                                                        {
                                                            xCOST = 0.0;
                                                        }
                                                        else
                                                        {
                                                            xCOST = rFG_IS_CARB[gC1];
                                                        }
                                                        cOEFFDAT[6] = xCOST;
                                                    }
                                                    else if (RECID == 3 || RECID == 10)
                                                    {
                                                        // With pool 8, RVP and OXY are excluded from the
                                                        // fill below, so 8 - 2 = 6 slots hold one
                                                        // coefficient each.
                                                        COEFFNUM = iPOOL - 2;
                                                        cOEFFDAT = new double[COEFFNUM];
                                                    }
                                                    else if (RECID > 3 && RECID < 10)
                                                    {
                                                        // With pool 9, RVP, OXY and EHO are excluded,
                                                        // leaving 6 coefficients. The extra slot, 9 - 3 + 1
                                                        // = 7, holds the type flag written after the pool
                                                        // loop.
                                                        COEFFNUM = iPOOL - 3 + 1;
                                                        cOEFFDAT = new double[COEFFNUM];
                                                    }
                                                    else if (RECID == 12 || RECID == 13 || RECID == 14)
                                                    {
                                                        // With pool 8, RVP and OXY are excluded, leaving 6
                                                        // coefficients. The extra slot, 8 - 2 + 1 = 7, holds
                                                        // the type flag written after the pool loop.
                                                        COEFFNUM = iPOOL - 2 + 1;
                                                        cOEFFDAT = new double[COEFFNUM];
                                                    }
                                                    // The per-property arrays are indexed by pool
                                                    // position. Bounds default to ±1E+20, which means
                                                    // unbounded; scale defaults to 1 and offset to 0
                                                    // until the tables below override them.
                                                    double[] xPDAT = new double[iPOOL];
                                                    double[] xPRAT = new double[iPOOL];
                                                    double[] xSCAL = new double[iPOOL];
                                                    double[] xOFFS = new double[iPOOL];
                                                    double[] xMCAL = new double[iPOOL];
                                                    double[] xMOFF = new double[iPOOL];
                                                    int s8 = 0;
                                                    for (int i = 0; i < iPOOL; i++)
                                                    {
                                                        sEXTRA = cOEFF[i];
                                                        string sOEFF2 = sEXTRA;
                                                        xSCAL[i] = 1.0;
                                                        xOFFS[i] = 0.0;
                                                        xPDAT[i] = -100000000000000000000.0;
                                                        xPRAT[i] = 100000000000000000000.0;
                                                        // The primary correlation is chosen per code group:
                                                        // EPA for 1, 2 and 11; CARB for 3 and 10; CARB3 for
                                                        // 4 to 9; CARB3M for 12 to 14. It maps the property
                                                        // code through its input properties.
                                                        PimsABMLCorrelation cORRS = null;
                                                        if (RECID <= 2 || RECID == 11)
                                                        {
                                                            cORRS = this.Tags.ABMLCorrs("EPA");
                                                        }
                                                        else if (RECID == 3 || RECID == 10)
                                                        {
                                                            cORRS = this.Tags.ABMLCorrs("CARB");
                                                        }
                                                        else if (RECID > 3 && RECID < 10)
                                                        {
                                                            cORRS = this.Tags.ABMLCorrs("CARB3");
                                                        }
                                                        else if (RECID == 12 || RECID == 13 || RECID == 14)
                                                        {
                                                            cORRS = this.Tags.ABMLCorrs("CARB3M");
                                                        }
                                                        bool GotABML = false;
                                                        if (cORRS != null)
                                                        {
                                                            for (int j = 0; j < cORRS.nInProps; j++)
                                                            {
                                                                if (cORRS.InPropText[j] == sEXTRA)
                                                                {
                                                                    sEXTRA = cORRS.InProps[j];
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
                                                        if (cORRS == null)
                                                        {
                                                            if (RECID == 11)
                                                            {
                                                                cORRS = this.Tags.ABMLCorrs("RBOB");
                                                            }
                                                            else if (RECID == 6 || RECID == 7)
                                                            {
                                                                cORRS = this.Tags.ABMLCorrs("CARBOB");
                                                            }
                                                            else if ((RECID >= 8 && RECID <= 10)
                                                                      || (RECID == 12 || RECID == 13 || RECID == 14))
                                                            {
                                                                cORRS = this.Tags.ABMLCorrs("CARBOB2");
                                                            }
                                                            if (cORRS != null)
                                                            {
                                                                for (int j = 0; j < cORRS.nOutProps; j++)
                                                                {
                                                                    if (cORRS.OutPropText[j] == sEXTRA || cORRS.OutPropText[j].StartsWith(sEXTRA))
                                                                    {
                                                                        sEXTRA = cORRS.OutProps[j];
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // The RFG row is looked up by the resolved name
                                                        // first and then by the original code. If no
                                                        // correlation renamed the code, the row's Text, when
                                                        // present, becomes the name.
                                                        PimsTableRow iNDEX = xRFG.Rows[sEXTRA];
                                                        if (iNDEX == null)
                                                        {
                                                            iNDEX = xRFG.Rows[sOEFF2];
                                                        }
                                                        if (sEXTRA == sOEFF2 && iNDEX != null && iNDEX.Text != null)
                                                        {
                                                            sEXTRA = iNDEX.Text;
                                                        }
                                                        // cOEFF now holds resolved names. Both the duplicate
                                                        // check and the record use these names, not the
                                                        // original codes.
                                                        cOEFF[i] = sEXTRA;
                                                        // Only the first four EPA pool properties (MTO, ETO,
                                                        // EHO, TMO) can be dropped. Such a property is kept
                                                        // if PGUESS has a column for it with a set value for
                                                        // this blend. Otherwise it is kept only if BLNSPEC
                                                        // has an X or N row for it with a set value in this
                                                        // blend's column.
                                                        if (i < 4)
                                                        {
                                                            if (RECID <= 2 || RECID == 11)
                                                            {
                                                                PimsTableColumn polColSMS = xPGUESS.Columns[sEXTRA];
                                                                PimsTableRow polRowSMS = xPGUESS.Rows[gC1.Name];
                                                                bool polSMS = true;
                                                                if (polColSMS == null || (polColSMS != null && polRowSMS != null && polRowSMS[polColSMS] == 1E+30))
                                                                {
                                                                    PimsTableColumn cT = xBLNSPEC.Columns[gC1.Name];
                                                                    PimsTableRow xEPA1 = xBLNSPEC.Rows[nameConcat(new string[] { "X", sEXTRA })];
                                                                    PimsTableRow nEPA1 = xBLNSPEC.Rows[nameConcat(new string[] { "N", sEXTRA })];
                                                                    if (nEPA1 == null && xEPA1 == null)
                                                                    {
                                                                        polSMS = false;
                                                                    }
                                                                    else
                                                                    {
                                                                        polSMS = false;
                                                                        if (nEPA1 != null && cT != null && nEPA1[cT] != 1E+30)
                                                                        {
                                                                            polSMS = true;
                                                                        }
                                                                        if (xEPA1 != null && cT != null && xEPA1[cT] != 1E+30)
                                                                        {
                                                                            polSMS = true;
                                                                        }
                                                                    }
                                                                    if (polSMS == false)
                                                                    {
                                                                        // A dropped property gets an empty name and skips
                                                                        // its coefficient, bound, scale and offset lookups.
                                                                        // Empty names are ignored by the duplicate check.
                                                                        cOEFF[i] = "";
                                                                        continue;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // The coefficient starts from the RFG row's STD
                                                        // value, or 1 when there is no row or column. A
                                                        // matching correlation coefficient replaces it
                                                        // unless that coefficient is blank. Note that s8
                                                        // advances only for kept properties, so the cOEFFDAT
                                                        // order follows cOEFF with the excluded codes
                                                        // skipped.
                                                        if (RECID == 3 || RECID == 10)
                                                        {
                                                            if (iNDEX == null || sTD == null)
                                                            {
                                                                xCOST = 1.0;
                                                            }
                                                            else
                                                            {
                                                                xCOST = iNDEX[sTD];
                                                            }
                                                            if (cORRS != null)
                                                            {
                                                                for (int j = 0; j < cORRS.nCoeffs; j++)
                                                                {
                                                                    if (cORRS.Coeffs[j] == sOEFF2)
                                                                    {
                                                                        if (cORRS.CoeffValues[j] == 1E+30)
                                                                        {
                                                                            break;
                                                                        }
                                                                        else
                                                                        {
                                                                            xCOST = cORRS.CoeffValues[j];
                                                                        }
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            if (sOEFF2 != "RVP" && sOEFF2 != "OXY")
                                                            {
                                                                cOEFFDAT[s8++] = xCOST;
                                                            }
                                                        }
                                                        else if (RECID > 3 && RECID < 10)
                                                        {
                                                            if (iNDEX == null || sTD == null)
                                                            {
                                                                xCOST = 1.0;
                                                            }
                                                            else
                                                            {
                                                                xCOST = iNDEX[sTD];
                                                            }
                                                            if (cORRS != null)
                                                            {
                                                                for (int j = 0; j < cORRS.nCoeffs; j++)
                                                                {
                                                                    if (cORRS.Coeffs[j] == sOEFF2)
                                                                    {
                                                                        if (cORRS.CoeffValues[j] == 1E+30)
                                                                        {
                                                                            break;
                                                                        }
                                                                        else
                                                                        {
                                                                            xCOST = cORRS.CoeffValues[j];
                                                                        }
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            if (sOEFF2 != "RVP" && sOEFF2 != "OXY" && sOEFF2 != "EHO")
                                                            {
                                                                cOEFFDAT[s8++] = xCOST;
                                                            }
                                                        }
                                                        else if (RECID == 12 || RECID == 13 || RECID == 14)
                                                        {
                                                            if (iNDEX == null || sTD == null)
                                                            {
                                                                xCOST = 1.0;
                                                            }
                                                            else
                                                            {
                                                                xCOST = iNDEX[sTD];
                                                            }
                                                            if (cORRS != null)
                                                            {
                                                                for (int j = 0; j < cORRS.nCoeffs; j++)
                                                                {
                                                                    if (cORRS.Coeffs[j] == sOEFF2)
                                                                    {
                                                                        if (cORRS.CoeffValues[j] == 1E+30)
                                                                        {
                                                                            break;
                                                                        }
                                                                        else
                                                                        {
                                                                            xCOST = cORRS.CoeffValues[j];
                                                                        }
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            if (sOEFF2 != "RVP" && sOEFF2 != "OXY")
                                                            {
                                                                cOEFFDAT[s8++] = xCOST;
                                                            }
                                                        }
                                                        // Default bounds for EPA-type codes depend on the
                                                        // equation setting. Equation 2 uses one set of
                                                        // limits, code 1 a tighter set, and the remaining
                                                        // codes a wider set. Matching is by either the
                                                        // resolved or the original name, and the array slot
                                                        // follows the pool order of cOEFF.
                                                        if (RECID <= 2 || RECID == 11)
                                                        {
                                                            if (eQUATION != null && eQUATION[gC1] == 2)
                                                            {
                                                                if (sEXTRA == "MTO" || sOEFF2 == "MTO")
                                                                {
                                                                    xPDAT[0] = 0.0;
                                                                    xPRAT[0] = 4.0;
                                                                }
                                                                else if (sEXTRA == "ETO" || sOEFF2 == "ETO")
                                                                {
                                                                    xPDAT[1] = 0.0;
                                                                    xPRAT[1] = 4.0;
                                                                }
                                                                else if (sEXTRA == "EHO" || sOEFF2 == "EHO")
                                                                {
                                                                    xPDAT[2] = 0.0;
                                                                    xPRAT[2] = 4.0;
                                                                }
                                                                else if (sEXTRA == "TMO" || sOEFF2 == "TMO")
                                                                {
                                                                    xPDAT[3] = 0.0;
                                                                    xPRAT[3] = 4.0;
                                                                }
                                                                else if (sEXTRA == "SUL" || sOEFF2 == "SUL")
                                                                {
                                                                    xPDAT[4] = 0.0;
                                                                    xPRAT[4] = 10000.0;
                                                                }
                                                                else if (sEXTRA == "RVP" || sOEFF2 == "RVP")
                                                                {
                                                                    xPDAT[5] = 6.6;
                                                                    xPRAT[5] = 9.0;
                                                                    // In season 2 the RVP bounds open to 0.001..1E+20,
                                                                    // whichever limits applied in season 1.
                                                                    if (s == 2)
                                                                    {
                                                                        xPDAT[5] = 0.001;
                                                                        xPRAT[5] = 100000000000000000000.0;
                                                                    }
                                                                }
                                                                else if (sEXTRA == "E20" || sOEFF2 == "E20")
                                                                {
                                                                    xPDAT[6] = 0.0;
                                                                    xPRAT[6] = 100.0;
                                                                }
                                                                else if (sEXTRA == "E30" || sOEFF2 == "E30")
                                                                {
                                                                    xPDAT[7] = 0.0;
                                                                    xPRAT[7] = 100.0;
                                                                }
                                                                else if (sEXTRA == "ARO" || sOEFF2 == "ARO")
                                                                {
                                                                    xPDAT[8] = 0.0;
                                                                    xPRAT[8] = 45.0;
                                                                }
                                                                else if (sEXTRA == "OLF" || sOEFF2 == "OLF")
                                                                {
                                                                    xPDAT[9] = 0.0;
                                                                    xPRAT[9] = 100.0;
                                                                }
                                                                else if (sEXTRA == "BNZ" || sOEFF2 == "BNZ")
                                                                {
                                                                    xPDAT[10] = 0.0;
                                                                    xPRAT[10] = 2.5;
                                                                }
                                                            }
                                                            else if (RECID == 1)
                                                            {
                                                                if (sEXTRA == "MTO" || sOEFF2 == "MTO")
                                                                {
                                                                    xPDAT[0] = 0.0;
                                                                    xPRAT[0] = 4.0;
                                                                }
                                                                else if (sEXTRA == "ETO" || sOEFF2 == "ETO")
                                                                {
                                                                    xPDAT[1] = 0.0;
                                                                    xPRAT[1] = 4.0;
                                                                }
                                                                else if (sEXTRA == "EHO" || sOEFF2 == "EHO")
                                                                {
                                                                    xPDAT[2] = 0.0;
                                                                    xPRAT[2] = 4.0;
                                                                }
                                                                else if (sEXTRA == "TMO" || sOEFF2 == "TMO")
                                                                {
                                                                    xPDAT[3] = 0.0;
                                                                    xPRAT[3] = 4.0;
                                                                }
                                                                else if (sEXTRA == "SUL" || sOEFF2 == "SUL")
                                                                {
                                                                    xPDAT[4] = 0.0;
                                                                    xPRAT[4] = 500.0;
                                                                }
                                                                else if (sEXTRA == "RVP" || sOEFF2 == "RVP")
                                                                {
                                                                    xPDAT[5] = 6.4;
                                                                    xPRAT[5] = 10.0;
                                                                    if (s == 2)
                                                                    {
                                                                        xPDAT[5] = 0.001;
                                                                        xPRAT[5] = 100000000000000000000.0;
                                                                    }
                                                                }
                                                                else if (sEXTRA == "E20" || sOEFF2 == "E20")
                                                                {
                                                                    xPDAT[6] = 30.0;
                                                                    xPRAT[6] = 70.0;
                                                                }
                                                                else if (sEXTRA == "E30" || sOEFF2 == "E30")
                                                                {
                                                                    xPDAT[7] = 70.0;
                                                                    xPRAT[7] = 100.0;
                                                                }
                                                                else if (sEXTRA == "ARO" || sOEFF2 == "ARO")
                                                                {
                                                                    xPDAT[8] = 0.0;
                                                                    xPRAT[8] = 50.0;
                                                                }
                                                                else if (sEXTRA == "OLF" || sOEFF2 == "OLF")
                                                                {
                                                                    xPDAT[9] = 0.0;
                                                                    xPRAT[9] = 25.0;
                                                                }
                                                                else if (sEXTRA == "BNZ" || sOEFF2 == "BNZ")
                                                                {
                                                                    xPDAT[10] = 0.0;
                                                                    xPRAT[10] = 2.0;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (sEXTRA == "MTO" || sOEFF2 == "MTO")
                                                                {
                                                                    xPDAT[0] = 0.0;
                                                                    xPRAT[0] = 4.0;
                                                                }
                                                                else if (sEXTRA == "ETO" || sOEFF2 == "ETO")
                                                                {
                                                                    xPDAT[1] = 0.0;
                                                                    xPRAT[1] = 4.0;
                                                                }
                                                                else if (sEXTRA == "EHO" || sOEFF2 == "EHO")
                                                                {
                                                                    xPDAT[2] = 0.0;
                                                                    xPRAT[2] = 4.0;
                                                                }
                                                                else if (sEXTRA == "TMO" || sOEFF2 == "TMO")
                                                                {
                                                                    xPDAT[3] = 0.0;
                                                                    xPRAT[3] = 4.0;
                                                                }
                                                                else if (sEXTRA == "SUL" || sOEFF2 == "SUL")
                                                                {
                                                                    xPDAT[4] = 0.0;
                                                                    xPRAT[4] = 1000.0;
                                                                }
                                                                else if (sEXTRA == "RVP" || sOEFF2 == "RVP")
                                                                {
                                                                    xPDAT[5] = 6.4;
                                                                    xPRAT[5] = 11.0;
                                                                    if (s == 2)
                                                                    {
                                                                        xPDAT[5] = 0.001;
                                                                        xPRAT[5] = 100000000000000000000.0;
                                                                    }
                                                                }
                                                                else if (sEXTRA == "E20" || sOEFF2 == "E20")
                                                                {
                                                                    xPDAT[6] = 30.0;
                                                                    xPRAT[6] = 70.0;
                                                                }
                                                                else if (sEXTRA == "E30" || sOEFF2 == "E30")
                                                                {
                                                                    xPDAT[7] = 70.0;
                                                                    xPRAT[7] = 100.0;
                                                                }
                                                                else if (sEXTRA == "ARO" || sOEFF2 == "ARO")
                                                                {
                                                                    xPDAT[8] = 0.0;
                                                                    xPRAT[8] = 55.0;
                                                                }
                                                                else if (sEXTRA == "OLF" || sOEFF2 == "OLF")
                                                                {
                                                                    xPDAT[9] = 0.0;
                                                                    xPRAT[9] = 30.0;
                                                                }
                                                                else if (sEXTRA == "BNZ" || sOEFF2 == "BNZ")
                                                                {
                                                                    xPDAT[10] = 0.0;
                                                                    xPRAT[10] = 4.9;
                                                                }
                                                            }
                                                        }
                                                        else if (RECID == 3 || RECID == 10)
                                                        {
                                                            if (sEXTRA == "RVP" || sOEFF2 == "RVP")
                                                            {
                                                                xPDAT[0] = 0.001;
                                                                xPRAT[0] = 20.0;
                                                            }
                                                            else if (sEXTRA == "T50" || sOEFF2 == "T50")
                                                            {
                                                                xPDAT[1] = 0.0;
                                                                xPRAT[1] = 220.0;
                                                            }
                                                            else if (sEXTRA == "T90" || sOEFF2 == "T90")
                                                            {
                                                                xPDAT[2] = 0.0;
                                                                xPRAT[2] = 330.0;
                                                            }
                                                            else if (sEXTRA == "ARO" || sOEFF2 == "ARO")
                                                            {
                                                                xPDAT[3] = 0.0;
                                                                xPRAT[3] = 30.0;
                                                            }
                                                            else if (sEXTRA == "OLF" || sOEFF2 == "OLF")
                                                            {
                                                                xPDAT[4] = 0.0;
                                                                xPRAT[4] = 10.0;
                                                            }
                                                            else if (sEXTRA == "OXY" || sOEFF2 == "OXY")
                                                            {
                                                                xPDAT[5] = 0.0;
                                                                xPRAT[5] = 4.0;
                                                            }
                                                            else if (sEXTRA == "SUL" || sOEFF2 == "SUL")
                                                            {
                                                                xPDAT[6] = 0.0;
                                                                xPRAT[6] = 80.0;
                                                            }
                                                            else if (sEXTRA == "BNZ" || sOEFF2 == "BNZ")
                                                            {
                                                                xPDAT[7] = 0.0;
                                                                xPRAT[7] = 1.2;
                                                            }
                                                        }
                                                        else if (RECID > 3 && RECID < 10)
                                                        {
                                                            // For these codes RVP gets only a 0.001 lower bound.
                                                            // Its upper bound stays at the 1E+20 default.
                                                            if (sEXTRA == "RVP" || sOEFF2 == "RVP")
                                                            {
                                                                xPDAT[0] = 0.001;
                                                            }
                                                            if (sEXTRA == "T50" || sOEFF2 == "T50")
                                                            {
                                                                xPDAT[1] = 0.0;
                                                                xPRAT[1] = 220.0;
                                                            }
                                                            else if (sEXTRA == "T90" || sOEFF2 == "T90")
                                                            {
                                                                xPDAT[2] = 0.0;
                                                                xPRAT[2] = 330.0;
                                                            }
                                                            else if (sEXTRA == "ARO" || sOEFF2 == "ARO")
                                                            {
                                                                xPDAT[3] = 0.0;
                                                                xPRAT[3] = 35.0;
                                                            }
                                                            else if (sEXTRA == "OLF" || sOEFF2 == "OLF")
                                                            {
                                                                xPDAT[4] = 0.0;
                                                                xPRAT[4] = 10.0;
                                                            }
                                                            else if (sEXTRA == "OXY" || sOEFF2 == "OXY")
                                                            {
                                                                xPDAT[5] = 0.0;
                                                                xPRAT[5] = 4.0;
                                                            }
                                                            else if (sEXTRA == "EHO" || sOEFF2 == "EHO")
                                                            {
                                                                xPDAT[6] = 0.0;
                                                                xPRAT[6] = 4.0;
                                                            }
                                                            else if (sEXTRA == "SUL" || sOEFF2 == "SUL")
                                                            {
                                                                xPDAT[7] = 0.0;
                                                                xPRAT[7] = 60.0;
                                                            }
                                                            else if (sEXTRA == "BNZ" || sOEFF2 == "BNZ")
                                                            {
                                                                xPDAT[8] = 0.0;
                                                                xPRAT[8] = 1.2;
                                                            }
                                                        }
                                                        else if (RECID == 12 || RECID == 13 || RECID == 14)
                                                        {
                                                            if (sEXTRA == "RVP" || sOEFF2 == "RVP")
                                                            {
                                                                xPDAT[0] = 0.001;
                                                            }
                                                            if (sEXTRA == "T50" || sOEFF2 == "T50")
                                                            {
                                                                xPDAT[1] = 0.0;
                                                                xPRAT[1] = 220.0;
                                                            }
                                                            else if (sEXTRA == "T90" || sOEFF2 == "T90")
                                                            {
                                                                xPDAT[2] = 0.0;
                                                                xPRAT[2] = 330.0;
                                                            }
                                                            else if (sEXTRA == "ARO" || sOEFF2 == "ARO")
                                                            {
                                                                xPDAT[3] = 0.0;
                                                                xPRAT[3] = 35.0;
                                                            }
                                                            else if (sEXTRA == "OLF" || sOEFF2 == "OLF")
                                                            {
                                                                xPDAT[4] = 0.0;
                                                                xPRAT[4] = 10.0;
                                                            }
                                                            else if (sEXTRA == "OXY" || sOEFF2 == "OXY")
                                                            {
                                                                xPDAT[5] = 0.0;
                                                                xPRAT[5] = 4.0;
                                                            }
                                                            else if (sEXTRA == "SUL" || sOEFF2 == "SUL")
                                                            {
                                                                xPDAT[6] = 0.0;
                                                                xPRAT[6] = 20.0;
                                                            }
                                                            else if (sEXTRA == "BNZ" || sOEFF2 == "BNZ")
                                                            {
                                                                xPDAT[7] = 0.0;
                                                                xPRAT[7] = 1.1;
                                                            }
                                                        }
                                                        #region Scale/Offset
                                                        // Both flags are reset for each property, so a hit
                                                        // on one property never suppresses the W674 warning
                                                        // for another.
                                                        bool isFPC = false;
                                                        bool isRC = false;
                                                        xMCAL[i] = 0.0;
                                                        xMOFF[i] = 0.0;
                                                        // Each property gets a calculation reference only
                                                        // when the RFG row has a CARVAL value. xMCAL takes
                                                        // the 1-based position of a property calculator with
                                                        // the resolved name, for example the third
                                                        // calculator gives 3. If there is none, xMOFF takes
                                                        // the Index of an INDEX row with that name. If
                                                        // neither exists, W674 names the property and both
                                                        // stay 0.
                                                        if (iNDEX != null && sTDV != null && iNDEX[sTDV] != 1E+30)
                                                        {
                                                            int PropCalcIndex = 1;
                                                            foreach (PimsPropertyCalculator PropCalc in this.Tags.PropCalcTagList)
                                                            {
                                                                if (PropCalc.Name == sEXTRA)
                                                                {
                                                                    xMCAL[i] = PropCalcIndex;
                                                                    isFPC = true;
                                                                    break;
                                                                }
                                                                PropCalcIndex++;
                                                            }
                                                            if (!isFPC)
                                                            {
                                                                foreach (PimsTableRow aTarget in this.INDEX.Rows.RowList)
                                                                {
                                                                    if (aTarget.Name == sEXTRA)
                                                                    {
                                                                        xMOFF[i] = aTarget.Index;
                                                                        isRC = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            if (!isFPC && !isRC)
                                                            {
                                                                msg = new PimsMessage("IDS_W674", new string[2] { "RFG", "INDEX" }, "", "", new string[1] { sEXTRA });
                                                                PimsSession.Singleton.PimsMessages.Add(msg);
                                                            }
                                                        }
                                                        // xCost2 holds the IDXVAL fallback for the scale. It
                                                        // starts blank so that the fallback applies only
                                                        // when the row has a value.
                                                        double xCost2 = 1.0E+30;
                                                        if (iNDEX != null && pROP != null && iNDEX[pROP] != 1E+30)
                                                        {
                                                            xSCAL[i] = iNDEX[pROP];
                                                        }
                                                        if (iNDEX != null && pROPV != null && iNDEX[pROPV] != 1E+30)
                                                        {
                                                            xCost2 = iNDEX[pROPV];
                                                        }
                                                        if (iNDEX != null && sPROP != null && iNDEX[sPROP] != 1E+30)
                                                        {
                                                            xOFFS[i] = iNDEX[sPROP];
                                                        }
                                                        // IDXVAL replaces the scale only when PROP left it
                                                        // at 0 or at the blank marker. A PROP value of 1
                                                        // therefore wins over IDXVAL.
                                                        if (xCost2 != 1.0E+30)
                                                        {
                                                            if (xSCAL[i] == 1E+30 || xSCAL[i] == 0.0)
                                                            {
                                                                xSCAL[i] = xCost2;
                                                            }
                                                        }
                                                        // ABML scale and offset are applied only when the
                                                        // property was mapped through the primary
                                                        // correlation's input properties (GotABML). They
                                                        // override the INDEX-table values only when they
                                                        // differ from the neutral 1 for scale and 0 for
                                                        // offset, and only when they are not the 1E+30 blank
                                                        // marker.
                                                        if (cORRS != null & GotABML)
                                                        {
                                                            if (cORRS.Scale[i] != 1E+30 && cORRS.Scale[i] != 1)
                                                            {
                                                                xSCAL[i] = cORRS.Scale[i];
                                                            }
                                                            if (cORRS.Offset[i] != 1E+30 && cORRS.Offset[i] != 0)
                                                            {
                                                                xOFFS[i] = cORRS.Offset[i];
                                                            }
                                                        }
                                                        #endregion
                                                    }
                                                    // The final slot encodes the code: 4, 6 and 8 give
                                                    // 2, and 5, 7 and 9 give 1. This is why COEFFNUM
                                                    // reserved one extra slot.
                                                    if (RECID > 3 && RECID < 10)
                                                    {
                                                        xCOST = 1.0;
                                                        if (RECID == 4 || RECID == 6 || RECID == 8)
                                                        {
                                                            xCOST = 2.0;
                                                        }
                                                        cOEFFDAT[s8++] = xCOST;
                                                    }
                                                    else if (RECID == 12 || RECID == 13 || RECID == 14)
                                                    {
                                                        // The final slot encodes the code: 12 gives 2, 13
                                                        // gives 1 and 14 gives 3.
                                                        xCOST = 1.0;
                                                        if (RECID == 12)
                                                        {
                                                            xCOST = 2.0;
                                                        }
                                                        else if (RECID == 14)
                                                        {
                                                            xCOST = 3.0;
                                                        }
                                                        cOEFFDAT[s8++] = xCOST;
                                                    }
                                                    // B2230. WarnDupes - start
                                                    for (int iA = 0; iA < cOEFF.Length; iA++)
                                                    {
                                                        for (int iB = iA + 1; iB < cOEFF.Length; iB++)
                                                        {
                                                            // Duplicate resolved names are reported through E649
                                                            // once per load, because badEXTRAs spans all blends
                                                            // and seasons. Blank names never count as
                                                            // duplicates.
                                                            if (cOEFF[iA] != "" && cOEFF[iA] == cOEFF[iB] && !badEXTRAs.Contains(cOEFF[iA]))
                                                            {
                                                                badEXTRAs.Add(cOEFF[iA]);
                                                                msg = new PimsMessage("IDS_E649", new string[1] { "RFG" }, "", "", new string[1] { cOEFF[iA] });
                                                                PimsSession.Singleton.PimsMessages.Add(msg);
                                                            }
                                                        }
                                                    }
                                                    // B2230. WarnDupes - end
                                                    string sREID;
                                                    string sRFGNAME;

                                                    if (SRE.Period != null && SRE.Period.Value != null)
                                                    {
                                                        sREID = SRE.Period.Value;
                                                        sRFGNAME = SRE.Name.Substring(0, SRE.Name.Length - sREID.Length);
                                                    }
                                                    else
                                                    {
                                                        sREID = "";
                                                        sRFGNAME = SRE.Name;
                                                    }
                                                    // The record name drops the period suffix from the
                                                    // row name. For example, a row "XVOC1" with period
                                                    // "1" is stored under "XVOC" with period id "1". A
                                                    // row with no period keeps its full name and an
                                                    // empty period id.
                                                    PimsRFG rFG = this.Tags.AddRFG(SRE.Name, sRFGNAME, gC1.Name, s, sREID, (int)RECID, iXC, iPOOL, iSPEC, cOEFF, cOEFFUNIT, COEFFNUM, cOEFFDAT, xPDAT, xPRAT, xSCAL, xOFFS, xMCAL, xMOFF);
                                                }
                                            }
                                        }           // for each season
                                    }
                                }                   // SRE not RECID, ...
                            }                       // add SREs (foreach gc1.sparseRowEntry)
                            // Only material columns are warned about. A group column with no
                            // matching rows produces no message.
                            if (EXTRA == 0 && mAT != null)
                            {
                                msg = new PimsMessage("IDS_W728", new string[1] { "BLNSPEC" }, "", mAT.Name, new string[2] { mAT.Name, RECID.ToString() });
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
                msg = new PimsMessage("IDS_E263", new string[1] { "RECURSE" }, "", "", new string[0]);
                PimsSession.Singleton.PimsMessages.Add(msg);
            }
        }
    }
}
