namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Keywords of the CASE table, in both its block layout and its database layout. Declared in
    /// this namespace so that it is found before the System.Data class of the same name.
    /// </summary>
    public static class Keywords
    {
        public const string Table = "TABLE";
        public const string Case = "CASE";
        public const string Modifies = "MODIFIES";
        public const string Generate = "GENERATE";
        public const string Expert = "EXPERT";
        public const string FBR = "FBR";
        public const string Period = "PERIOD";
        public const string LoadSol = "LOADSOL";
        public const string SaveSol = "SAVESOL";
        public const string LoadXlp = "LOADXLP";
        public const string SaveXlp = "SAVEXLP";
        public const string Model = "MODEL";
        public const string Text = "TEXT";
        public const string Value = "VALUE";
        public const string Column = "COLUMN";
        public const string Row = "ROW";
        public const string Replace = "REPLACE";
        public const string ReplaceAll = "REPLACEALL";
    }
}
