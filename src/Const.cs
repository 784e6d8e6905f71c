using System;
using System.Collections.Generic;
using ManagedLib.Extensions;
using ManagedLIB;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// The model's key table: the keyword text of every system row and column key, indexed by the
    /// key code that the tables store as RowTypeCode/ColumnTypeCode, the prefixes of the LP column
    /// and row names, and the characters used to name segregated crude cuts. Each key has one code
    /// and one text; the text is the name a table row or column must carry to be recognised.
    /// Texts that the code does not show anywhere are written as "KEY" + code.
    /// </summary>
    [Serializable]
    public class Const
    {
        #region Fields

        private Dictionary<int, string> m_KeysTable;
        private Dictionary<int, string> m_LPColumnPrefixTable;
        private Dictionary<int, string> m_LPRowPrefixTable;

        /// <summary>Pool characters: the last character of a cut in pool n is poolChar[n - 1].</summary>
        public char[] poolChar = "123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ0".ToCharArray();

        /// <summary>Last character of the upper swing-cut stream of pool n, at index n - 1.</summary>
        public char[] upChar = "abcdefghijklmnopqrstuvwxyz!#$%&*+-/=".ToCharArray();

        /// <summary>Last character of the lower swing-cut stream of pool n, at index n - 1.</summary>
        public char[] dnChar = "~@^_<>?|{}()[]`\u00C0\u00C1\u00C2\u00C3\u00C4\u00C5\u00C6\u00C7\u00C8\u00C9\u00CA\u00CB\u00CC\u00CD\u00CE\u00CF\u00D0\u00D1\u00D2\u00D3\u00D4\u00D5".ToCharArray();

        /// <summary>Tower characters: tower number n is written as crudeChar[n - 1].</summary>
        public char[] crudeChar = "123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();

        /// <summary>
        /// Characters put in the second position of a segregated cut name to make the include
        /// columns of the crude submodels; 16 of them are used in turn.
        /// </summary>
        public char[] bangChar = "!#$%&*+-/=?@^_~|".ToCharArray();

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Builds the three tables. The codes come from the code that uses them: literal indices
        /// (Keys[23]), the LoadSystemKeys lists of the tables, and the enums and constants below.
        /// </summary>
        public Const()
        {
            m_KeysTable = new Dictionary<int, string>
            {
                { 0, "QUALITY" },           // SystemColumnPosition.Quality (BLNPROP)
                { 1, "MATERIAL" },          // SystemColumnPosition.Material (BLNPROP)
                { 2, "VTW" },               // UNITS "VTW" column
                { 3, "SPG" },               // BLNXXX "SPG" column, SCD SPGRPROPID
                { 5, "CCAP" },              // capacity rows; SysKeys.rCCAP, DISTTYPE.QUALITY
                { 6, "KEY6" },
                { 7, "COST" },              // Column.COST, PimsColumnType.COST
                { 8, "DBAL" },              // assay swing-cut yield rows; DISTTYPE.MASSIN
                { 9, "KEY9" },
                { 10, "E" },                // equality rows; SysKeys.rE, DISTTYPE.VALUE
                { 11, "FIX" },              // Column.SPG, PimsColumnTypes.PC_FIX, Keys.ColumnTypes.ctPCT, PimsModelKeys.DMARFIXL
                { 12, "KEY12" },
                { 13, "FREE" },             // PimsColumnTypes.PC_FREE
                { 14, "L" },                // less-than rows; DISTTYPE.PROP
                { 15, "GROUP" },            // Column.GROUP, RowType.GROUP
                { 16, "I" },                // assay property rows ("I" + quality + cut)
                { 17, "INDEX" },            // DEMAND index price, RFG "INDEX" column; KeyCode.RFGINDEX
                { 18, "IPRICE" },           // PimsColumnType.IPRICE
                { 19, "G" },                // greater-than rows; DISTTYPE.YLD_VOL
                { 20, "LEN" },
                { 21, "KEY21" },
                { 22, "MAX" },              // Column.WGT, PimsColumnTypes.PC_MAX, PIMSPAMColTypes.CUTSTARTPOINT, Keys.ColumnTypes.ctUCA, PimsModelKeys.DMARMAXL
                { 23, "MIN" },              // Column.VOL, PimsColumnTypes.PC_MIN, PIMSPAMColTypes.RDENSITY, Keys.ColumnTypes.ctDCA, PimsModelKeys.DMARMINL
                { 24, "MIP" },
                { 25, "N" },                // minimum specs; KeyCode.N, TABLEIDEQPROD.N
                { 26, "KEY26" },
                { 27, "P" },                // KeyCode.P, DISTTYPE.FRACTIONBASIS; ABML percent-off coefficients
                { 28, "KEY28" },
                { 29, "PRICE" },            // PimsModelKeys.PRICE
                { 30, "KEY30" },
                { 31, "PVF" },
                { 32, "R" },                // recursion rows ("R" + quality + pool)
                { 33, "KEY33" },            // quality balance rows of the crude submodels
                { 34, "RE" },
                { 35, "REPORT" },
                { 36, "KEY36" },
                { 37, "TIME" },
                { 38, "TYPE" },             // KeyCode.TYPE (BLNSPEC row), CRDCUTS column
                { 39, "UATM" },             // DISTTYPE.KINPROP
                { 40, "UBAL" },             // utility balance rows; SysKeys.rUBAL, XLPKeys.UTlALL
                { 41, "UVAC" },             // DISTTYPE.MEAN
                { 42, "VBAL" },             // volume balance rows; SysKeys.rVBAL
                { 43, "VOL" },
                { 44, "VPRICE" },
                { 45, "WBAL" },             // weight balance rows; SysKeys.rWBAL
                { 46, "WGT" },
                { 47, "X" },                // maximum specs; KeyCode.X, TABLEIDEQPROD.X
                { 48, "KEY48" },            // PROCLIM user rows
                { 49, "EPOOL" },            // DISTTYPE.YIELD_POOL; must start with Keys[10]
                { 50, "PRFGCST" },          // KeyCode.CTYPE (BLNSPEC row; starts with "P")
                { 51, "AREA" },             // KeyCode.AREA_KEY
                { 52, "COUNTRY" },          // KeyCode.COUNTRY
                { 53, "PHASE" },            // KeyCode.PHASE
                { 54, "EQUATION" },         // KeyCode.YIELD
                { 56, "PENALTY" },          // Keys.ColumnTypes.ctRCT
                { 57, "ATMTWR" },           // CRDDISTL/ATMDISTL tower row (ProcessCrudeUnits, SCD fractionator)
                { 58, "KEY58" },
                { 59, "EST" },              // CRDDISTL/ATMDISTL crude charge rows ("EST" + crude)
                { 60, "KEY60" },
                { 61, "KEY61" },
                { 62, "Z" },                // PROCLIM rows
                { 63, "SELL" },             // sale variables, VPOOL SELL row
                { 64, "S" },
                { 65, "B" },
                { 66, "KEY66" },
                { 67, "KEY67" },
                { 68, "SCALE" },            // TABLEIDEQPROD.SCALE, PIMSKey.SCAL2INTER
                { 72, "KEY72" },
                { 73, "RHS" },
                { 74, "USER" },
                { 75, "SLACK" },
                { 76, "KEY76" },
                { 77, "MAXVOL" },
                { 78, "MAXCOMP" },
                { 79, "OPEN" },             // PIMSKey.INITINVENTORY
                { 80, "HCOST" },
                { 81, "OCOST" },
                { 82, "KEY82" },
                { 83, "CPRICE" },
                { 84, "TARG" },
                { 85, "PCOST" },
                { 86, "KEY86" },
                { 93, "PURC" },             // purchase variables
                { 106, "U" },
                { 107, "D" },
                { 108, "UALL" },
                { 109, "DALL" },
                { 110, "KEY110" },
                { 111, "KEY111" },
                { 112, "KEY112" },
                { 113, "KEY113" },
                { 114, "KEY114" },
                { 115, "KEY115" },
                { 116, "KEY116" },
                { 117, "KEY117" },
                { 118, "ECPMAX" },
                { 119, "ECPMIN" },
                { 120, "KEY120" },
                { 127, "CARVAL" },
                { 128, "OFFST" },
                { 129, "STD" },
                { 130, "IDXVAL" },
                { 131, "RANGEU" },          // PimsModelKeys.RANGEU
                { 132, "RFG_IS_CARB" },     // KeyCode.BASEPRPY
                { 133, "GAIN" },
                { 134, "BIAS" },
                { 135, "$BLEND" },
                { 136, "KEY136" },
                { 137, "KEY137" },
                { 138, "KEY138" },
                { 139, "KEY139" },
                { 140, "KEY140" },
                { 141, "KEY141" },
                { 143, "KEY143" },
                { 144, "KEY144" },
                { 146, "ITEM" },
                { 147, "TAG" },
                { 148, "DATE" },
                { 149, "UNLOAD" },
                { 150, "LOAD" },
                { 151, "KEY151" },
                { 152, "KEY152" },
                { 153, "LINE" },
                { 155, "BAGFXD" },          // ModelKeyValues.BAGFXD
                { 156, "KEY156" },
                { 157, "T" },               // ABML temperature coefficients
                { 158, "%QUAL" },
                { 159, "+QUAL" },
                { 160, "-QUAL" },
                { 161, "KEY161" },
                { 162, "?QUAL" },
                { 163, "%WTPC" },
                { 164, "+WTPC" },
                { 165, "-WTPC" },
                { 166, "=WTPC" },
                { 167, "?WTPC" },
                { 168, "%VAPR" },
                { 169, "+VAPR" },
                { 170, "-VAPR" },
                { 171, "=VAPR" },
                { 172, "OPT_" },
                { 173, "KEY173" },
                { 174, "KEY174" },
                { 175, "INC_" },
                { 1001, "KEY1001" },

                // SysKeys
                { (int)SysKeys.rProcFlow, "PROCFLOW" },
                { (int)SysKeys.rPurcin, "PURCIN" },
                { (int)SysKeys.rLevel, "LEVEL" },
                { (int)SysKeys.rMakegas, "MAKEGAS" },
                { (int)SysKeys.rUnitUtil, "UNITUTIL" },
                { (int)SysKeys.rMinObj, "MINOBJ" },
                { (int)SysKeys.rComponent, "COMPONENT" },
                { (int)SysKeys.rObjFn, "OBJFN" },
                { (int)SysKeys.rSpgf, "SPGF" },
                { (int)SysKeys.rDensc, "DENSC" },
                { (int)SysKeys.rHvyNc, "HVYNC" },
                { (int)SysKeys.rBP91, "BP91" },
                { (int)SysKeys.rBP93, "BP93" },
                { (int)SysKeys.rBP95, "BP95" },

                // ModelKeyValues (RATIO, RFG, REPORT, PSPAN)
                { (int)ModelKeyValues.PDSTBLD, "PDSTBLD" },
                { (int)ModelKeyValues.BAGAMT, "BAGAMT" },
                { (int)ModelKeyValues.EMISSION, "EMISSION" },
                { (int)ModelKeyValues.EMISREACT, "EMISREACT" },
                { (int)ModelKeyValues.RFBDSTK, "RFBDSTK" },
                { (int)ModelKeyValues.RFBDMDT, "RFBDMDT" },
                { (int)ModelKeyValues.RFBLGSTK, "RFBLGSTK" },
                { (int)ModelKeyValues.RFBLGRMT, "RFBLGRMT" },
                { (int)ModelKeyValues.RFBLGPMT, "RFBLGPMT" },
                { (int)ModelKeyValues.RFBLGMT, "RFBLGMT" },
                { (int)ModelKeyValues.WARTRU, "PWOP" },
                { (int)ModelKeyValues.WARSUP, "PWSUP" },
                { (int)ModelKeyValues.ERTRU, "PEOP" },
                { (int)ModelKeyValues.WARMIN, "PWMIN" },
                { (int)ModelKeyValues.WARDEL, "PWERR" },
                { (int)ModelKeyValues.DFWARN, "DEFWRN" },
                { (int)ModelKeyValues.BLENDSTOCK, "BLENDSTOCK" },

                // PIMSKey (PBLNSPEC)
                { PIMSKey.PROPERTY, "PROPERTY" },
                { PIMSKey.NOORDERSPEC, "NOORDERSPEC" },
                { PIMSKey.BLENDNAME, "BLENDNAME" },
                { PIMSKey.INVENTORYUNIT, "INVENTORYUNIT" },

                // PimsColumnType (SUPPLY variable prefixes)
                { (int)PimsColumnType.RV, "RV" },
                { (int)PimsColumnType.SUPP, "SUPP" },

                // StringCode (PimsRecursion)
                { (int)StringCode.eQInverse, "eQInverse" },
                { (int)StringCode.eQInverseEquation, "eQInverseEquation" },

                // Keys.RowTypes / Keys.ColumnTypes (CAPS)
                { (int)Keys.RowTypes.ctMCR, "C" },  // CAPS rows are C + capacity (PimsTableSubmodel.cs)
                { (int)Keys.ColumnTypes.ctCAP, "CAP" },

                // PimsModel.Key (MIP, MODELS)
                { (int)PimsModel.Key.MIP_TWGTLTSLK, "TWGTLTSLK" },
                { (int)PimsModel.Key.MIP_TWGTLTLTA, "TWGTLTLTA" },
                { (int)PimsModel.Key.MIP_TWGTDCC, "TWGTDCC" },
                { (int)PimsModel.Key.MIP_LTDCC, "LTDCC" },
                { (int)PimsModel.Key.MIP_OLTDCC, "OLTDCC" },
                { (int)PimsModel.Key.MIP_RGHTPERDDEF, "RGHTPERDDEF" },
                { (int)PimsModel.Key.MIP_RGHTRSKDDEF, "RGHTRSKDDEF" },
                { (int)PimsModel.Key.MIP_TWGTCTL, "TWGTCTL" },
                { (int)PimsModel.Key.MIP_TWGTSPT, "TWGTSPT" },
                { (int)PimsModel.Key.MIP_INVTCST, "INVTCST" },
                { (int)PimsModel.Key.MIP_INVTBAL, "INVTBAL" },
                { (int)PimsModel.Key.MIP_CPROD, "CPROD" },
                { (int)PimsModel.Key.MIP_CITRF, "CITRF" },
                { (int)PimsModel.Key.MIP_CTRATD, "CTRATD" },
                { (int)PimsModel.Key.MODELS_REPMOD, "REPMOD" },
                { (int)PimsModel.Key.MODELS_MODETYP, "MODETYP" },
            };

            // The prefixes must differ from each other: PimsTableBOUNDS maps each text back to
            // its code in a Hashtable.
            m_LPColumnPrefixTable = new Dictionary<int, string>
            {
                { 201, "XPURC" },                                           // group purchase balance
                { 202, "XSELL" },                                           // group sale variables
                { (int)LPColumnPrefixTableType.LP_PURG, "PURG" },          // 203, group supply variables
                { (int)LPColumnPrefixTableType.LP_PURC, "PURC" },          // 208, supply variables
                { LPColumnPrefix.infMarketAllocation, "INFMARKETALLOCATION" },
                { (int)PimsModelKeys.DMARX, "DMARX" },
                { (int)LPStudioFxns_Keywords.bHardMinPool, "HARDMINPOOL" },
                { (int)LPStudioFxns_Keywords.bHardMaxPool, "HARDMAXPOOL" },
                { LPColumnPrefix.sellAt, "SELLAT" },
                { (int)PimsModelKeys.DMNDPERGZ, "DMNDPERGZ" },             // 214, market sale columns
            };

            m_LPRowPrefixTable = new Dictionary<int, string>
            {
                { 301, "GBAL" },                                            // global material balance
                { LPRowPrefix.owing, "OWING" },
                { (int)PimsModelKeys.MTBLEQ, "MTBLEQ" },
            };
        }

        #endregion Constructor

        #region Properties

        /// <summary>Key code to keyword text; PimsModel.Keys.</summary>
        public Dictionary<int, string> KeysTable
        {
            get { return m_KeysTable; }
        }

        /// <summary>Code to prefix of the generated LP column (variable) names.</summary>
        public Dictionary<int, string> LPColumnPrefixTable
        {
            get { return m_LPColumnPrefixTable; }
        }

        /// <summary>Code to prefix of the generated LP row (equation) names.</summary>
        public Dictionary<int, string> LPRowPrefixTable
        {
            get { return m_LPRowPrefixTable; }
        }

        #endregion Properties
    }
}
