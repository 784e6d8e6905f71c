/*
 * Gives each model table its name as a compile-time string so that table names are compared
 * against one shared constant. Members are in ordinal order of their names, so the mixed-case ones
 * sit where capitals sort before lower case, as Periods after PSPAN. Being const, each value is
 * copied into the code that uses it when that code is compiled, so a changed value reaches other
 * assemblies only once they are rebuilt.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Names of the model tables. Each value is the table name itself; the mixed-case members
    /// are the same names in upper case.
    /// </summary>
    public static class TableNames
    {
        public const string ABML = "ABML";
        public const string ABMLMAP = "ABMLMAP";
        public const string ABMLOPT = "ABMLOPT";
        public const string ABMLSUBF = "ABMLSUBF";
        public const string ACCUQUAL = "ACCUQUAL";
        public const string ADDITIVE = "ADDITIVE";
        public const string ADDLEVS = "ADDLEVS";
        public const string ALTTAGS = "ALTTAGS";
        public const string ASSAYLIB = "ASSAYLIB";
        public const string ASSAYS = "ASSAYS";
        public const string ATMDISTL = "ATMDISTL";
        public const string BLENDS = "BLENDS";
        public const string BLNCAP = "BLNCAP";
        /// <summary>
        /// TABLENAME.BLNMIX is defined from this value, as TABLENAME's BLNSPEC, GBLNMIX, GBLNPER,
        /// GBLNSPEC, GROUPS, SCALE and WSPECS are from the members of the same names here, so
        /// changing one of these changes both classes.
        /// </summary>
        public const string BLNMIX = "BLNMIX";
        public const string BLNPROP = "BLNPROP";
        public const string BLNSPEC = "BLNSPEC";
        public const string BLNTARG = "BLNTARG";
        public const string BOUNDS = "BOUNDS";
        public const string BUY = "BUY";
        public const string CAPS = "CAPS";
        public const string CRDALLOC = "CRDALLOC";
        public const string CRDBLEND = "CRDBLEND";
        public const string CRDCUTS = "CRDCUTS";
        public const string CRDDISTL = "CRDDISTL";
        public const string CRDMIX = "CRDMIX";
        public const string CRDPCALC = "CRDPCALC";
        public const string CRDPOOLS = "CRDPOOLS";
        public const string CRDQUAL = "CRDQUAL";
        public const string CRDTANKS = "CRDTANKS";
        public const string CURVE = "CURVE";
        /// <summary>
        /// TableConstants.DEMAND in ManagedLib.Extensions holds the same text as its own literal,
        /// as TableConstants.SELL does for SELL, so a change here leaves those two unchanged.
        /// </summary>
        public const string DEMAND = "DEMAND";
        public const string DINV = "DINV";
        public const string DISPLAY = "DISPLAY";
        public const string GASES = "GASES";
        public const string GASPLANT = "GASPLANT";
        public const string GBLNMIX = "GBLNMIX";
        public const string GBLNPER = "GBLNPER";
        public const string GBLNSPEC = "GBLNSPEC";
        public const string GOBOUNDS = "GOBOUNDS";
        public const string GROUPS = "GROUPS";
        public const string GSUPPLY = "GSUPPLY";
        public const string INDEX = "INDEX";
        public const string INITSUSC = "INITSUSC";
        public const string INTERACT = "INTERACT";
        public const string LOCTAGS = "LOCTAGS";
        public const string MICROCUT = "MICROCUT";
        public const string MIP = "MIP";
        /// <summary>
        /// The member name and its value differ in case, so an ordinal comparison of the member
        /// name itself against a table name would not match; compare against the value.
        /// </summary>
        public const string Models = "MODELS";
        public const string NCRDCUTS = "NCRDCUTS";
        public const string NCRDROWS = "NCRDROWS";
        public const string NCUTPOOL = "NCUTPOOL";
        public const string NEWCUT = "NEWCUT";
        public const string NLPROP = "NLPROP";
        public const string NONLIN = "NONLIN";
        public const string PARAOBJ = "PARAOBJ";
        public const string PBLNMIX = "PBLNMIX";
        public const string PBLNPER = "PBLNPER";
        public const string PBLNSPEC = "PBLNSPEC";
        public const string PBONUS = "PBONUS";
        public const string PCALC = "PCALC";
        public const string PCALCB = "PCALCB";
        public const string PDIST = "PDIST";
        public const string PERIODS = "PERIODS";
        public const string PGUESS = "PGUESS";
        /// <summary>
        /// PimsTablePINV passes its own "PINV" literal to the base constructor rather than this
        /// constant, so the two must be kept equal by hand.
        /// </summary>
        public const string PINV = "PINV";
        public const string PRNTABS = "PRNTABS";
        public const string PROCLIM = "PROCLIM";
        public const string PROPRNG = "PROPRNG";
        public const string PSPAN = "PSPAN";
        /// <summary>
        /// Holds the same string as PERIODS, so either member matches a PERIODS table; used as two
        /// case labels of one switch they would not compile, because the values are equal.
        /// </summary>
        public const string Periods = "PERIODS";
        public const string RATIO = "RATIO";
        public const string RECEIVE = "RECEIVE";
        public const string RECURSE = "RECURSE";
        public const string REPORT = "REPORT";
        public const string RFG = "RFG";
        public const string ROWS = "ROWS";
        public const string RWGRPBLN = "RWGRPBLN";
        public const string RWGRPSTR = "RWGRPSTR";
        public const string RWGRPUNT = "RWGRPUNT";
        public const string SCALE = "SCALE";
        public const string SELL = "SELL";
        public const string SERVERS = "SERVERS";
        public const string SHIP = "SHIP";
        public const string SUBMODS = "SUBMODS";
        public const string SUPPLY = "SUPPLY";
        public const string SWING = "SWING";
        /// <summary>
        /// Like Models, the upper-case value is the table name to match; the mixed-case member name
        /// is not.
        /// </summary>
        public const string Settings = "SETTINGS";
        public const string TABLIB = "TABLIB";
        public const string UNITS = "UNITS";
        public const string UPOOL = "UPOOL";
        public const string USER = "USER";
        public const string UTILBUY = "UTILBUY";
        public const string UTILSEL = "UTILSEL";
        public const string VACDISTL = "VACDISTL";
        public const string VPOOL = "VPOOL";
        public const string WSPECS = "WSPECS";
    }
}
