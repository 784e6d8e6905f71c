/*
 * Holds a fixed catalogue of named, typed model settings in a Hashtable keyed by setting name. The
 * constructor registers every built-in name through AddSetting. Typed properties then read and
 * write the shared PimsSetting objects in place, each looking up an exact, case-sensitive key. A
 * getter falls back to a hard-coded default when the key is missing or its value is null, and a
 * setter silently does nothing when the key is missing. On/off flags are kept as the integers 1
 * and 0. ConvertToXDocument walks the table into a PimsConfiguration/Settings XML tree, rewriting
 * dates and three named settings, and WriteXmlToFile saves that tree indented to disk.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Binary serialization of an instance also serializes the Hashtable and every PimsSetting
    /// stored in it, so this attribute works only while PimsSetting is itself serializable.
    /// </summary>
    [Serializable]
    public class PimsModelSettings : IEnumerable
    {
        /// <summary>
        /// Maps each setting name, as an exact and case-sensitive string key, to its PimsSetting
        /// object. It is the only state of the class, created by the constructor and shared by
        /// every property, GetSetting, Clear, ConvertToXDocument and the enumerator. Hashtable
        /// returns null for an absent key rather than throwing, which is why every accessor checks
        /// the lookup result for null before touching SettingValue.
        /// </summary>
        Hashtable settingsHash = null;

        #region class constructor
        /// <summary>
        /// Fills the table by calling AddSetting once per built-in name, passing only a name and a
        /// value type; stored values come later from callers through the properties or GetSetting.
        /// Hashtable.Add rejects a key that is already present with ArgumentException, so listing
        /// one name twice here makes construction fail. A name left out of this list cannot be
        /// reached by any property unless a caller adds it later with AddSetting.
        /// </summary>
        public PimsModelSettings()
        {
            // Initialize the hashtable with all the PIMS model settings
            settingsHash = new Hashtable();

            // These four flags and the four amounts that follow back the paired
            // SalePenaltiesOn/SalePenalty, PurchasePenaltiesOn/PurchasePenalty,
            // LimitPenaltiesOn/LimitPenalty and BlendingPenaltiesOn/BlendingPenalty properties.
            // The flags are registered as integers because the boolean properties store 1 or 0 in
            // them.
            AddSetting("SalePenaltiesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PurchasePenaltiesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LimitPenaltiesOn", PimsSetting.PimsSettingTypes.integerType);
            // The penalty amounts are registered as floating settings because their properties
            // unbox the stored object directly as double. Any value placed here by other means
            // must therefore be a boxed double.
            AddSetting("SalePenalty", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("PurchasePenalty", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("LimitPenalty", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("BlendingPenaltiesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("BlendingPenalty", PimsSetting.PimsSettingTypes.floatingType);
            // AutomaticPenaltiesMode, PenaltiesCaseChangesOnly and PenaltiesOnLargeMarginals are
            // integer settings that the class presents as boolean properties of the same names.
            AddSetting("AutomaticPenaltiesMode", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PenaltiesCaseChangesOnly", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PenaltiesOnLargeMarginals", PimsSetting.PimsSettingTypes.integerType);
            // From here down to XNLP_CreatePguessAO, most entries have a typed property further
            // down, often under a different name. For example, UseExtendedTagsOn is read by
            // ExtendedTags and XNLP_GO_UseGlobalOptimizationBounding is read by GOBounding.
            AddSetting("UseExtendedTagsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_UseGlobalOptimizationBounding", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UseCplex", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("VOLBASIS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("BLDSLACK", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("KEEPLOCL", PimsSetting.PimsSettingTypes.integerType);
            // TITLE1 to TITLE3 and POOLCHAR are the upper-case keys behind the Title1, Title2,
            // Title3 and Poolchar properties. Lookups are case-sensitive, so the spelling here and
            // in those properties must match character for character.
            AddSetting("TITLE1", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("TITLE2", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("TITLE3", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("POOLCHAR", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("FIXBAL", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("FIXBALG", PimsSetting.PimsSettingTypes.integerType);
            // ModelType is registered as a plain integer even though the ModelType property
            // exposes it as PimsModelType. The property's setter converts with (int), so the
            // stored object keeps this integer type.
            AddSetting("ModelType", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("VTW", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("GVTW", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XDR_VirtualPoolingPenalty", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XDR_InventorySpecBlendsInRecursedPools", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MicrocutExtrapOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CRUDEXLS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SMALL", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("APDR", PimsSetting.PimsSettingTypes.floatingType);
            // CommonStartDate is registered with datetimeType. Settings whose SettingDotNetType is
            // DateTime take the separate date branch in ConvertToXDocument instead of being
            // written through the general path.
            AddSetting("CommonStartDate", PimsSetting.PimsSettingTypes.datetimeType);
            AddSetting("RestPeriods", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UseTighterBoundsOnQualitiesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_TighterBoundsTolerance", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XDR_PGuessOptions", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XDR_PeriodSpanningBlendRecipePenalty", PimsSetting.PimsSettingTypes.floatingType);
            // GALS, TELCONV, VTW and GVTW each have a double property (GALS, TELCONV, XVTW and
            // GVTW) that supplies its own fallback when no value is stored.
            AddSetting("GALS", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("TELCONV", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ImproveLocalSolutionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_SmallestNzPoolColActivity", PimsSetting.PimsSettingTypes.floatingType);
            // RECURSE is read by a boolean property of the same name, and a stored 1 is the only
            // value that reads as true.
            AddSetting("RECURSE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("AutomateMixedWeightVolOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("OverrideStaticQualsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("AutoVolumeWeightOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ConvertPropSpecsToIndexOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_ComplementAlg", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_ExcludeDerivedProperties", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SwingCutGradientsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CaseBound", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MinCutYieldFraction", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_ShortcutDistlOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_TransitionSITOPtoSIBTM", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_DefaultInitialValue", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_TestRun_EcpStepBound", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_TestRun_FixInput", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_TestRun_RelativeWeight", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_EqualSITOPandSIBTM", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_ProveGlobalOptimalityOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_On", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_RandomVar", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_EM_InputOutputMapOn", PimsSetting.PimsSettingTypes.integerType);
            // PERIODTIME is read by the PeriodTime property. The upper-case key and the mixed-case
            // property name differ, so the key has to be spelled exactly as registered here.
            AddSetting("PERIODTIME", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("DefaultMaxWarn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_IncludeInfeasibilityBreakers", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PimsSkedOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SXPENLTY", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXTRFPEN", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_HoldingCostOnClosingInv", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MINOBJ", PimsSetting.PimsSettingTypes.floatingType);
            // SaveCaseMpsOn and XNLP_CaseSpecificXmpsFilesOn are both consulted by the SaveCaseMPS
            // getter. Both also feed the CreateMPS getter, together with OutputMpsDatabaseTables
            // registered below.
            AddSetting("SaveCaseMpsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_CaseSpecificXmpsFilesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_BasisIn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_BasisOut", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SetFile", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("WSMALL", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("WLARGE", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ADSMALL", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("REPLACESMALL", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ARANGE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("OutputMpsDatabaseTables", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_EnforceRegulatoryBounds", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_CreatePguessAO", PimsSetting.PimsSettingTypes.integerType);

            // The next three entries back BlendSpecReportValueFilter, ESObjFnSectionOn and
            // SuppressCaseGenerationWarnings.
            AddSetting("BlendSpecReportValueFilter", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ESObjFnSectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SuppressCaseGenerationWarnings", PimsSetting.PimsSettingTypes.integerType);

            
            // The long run that starts here registers many names that have no typed property in
            // this class. They still appear in ConvertToXDocument output, and they can be read or
            // changed through GetSetting or by enumerating the collection.
            AddSetting("ABSGAP", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ALPHA", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ALTBASIS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ATOL", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("AbsoluteReduction", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("AccessVersion", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("AcrossReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("AcrossReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("AddSlackVariablesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("AdditionalArchiveDirectories", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("AllFeedstocks", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("AlternateDatabaseCols", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("AnimationDelay", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("BASISOFF", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("BIGDJ", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("BLNREP", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("BTTOL", PimsSetting.PimsSettingTypes.floatingType);
            // InputSolution and OutputSolution read XSLP_BasisIn and XSLP_BasisOut, not these two
            // entries, so the BasisIn and BasisOut values are independent of those properties.
            AddSetting("BasisIn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("BasisOut", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("BlMapWksOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("BlValSectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("BlendOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("BlendsSectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("BoundsSectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CAP", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("CHKCYCL", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CRASH", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CUTOFF", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("CUTSTRAT", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CaseComparison", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("CaseComparisonReportHtmlFmt", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CaseComparisonReportTextFmt", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CaseComparisonReportXlsFmt", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CaseDocumentorOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CaseDocumentorReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("CaseFBR", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CaseRemoteXml", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("CaseStack", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("CaseStackOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CaseToAnalyze", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CombineSplitBatchesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CompactDatabase", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("Conopt_UseExistingBasisOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CopyModelFileOnlyOn", PimsSetting.PimsSettingTypes.integerType);
            // CreateAccessDbAlso is one of three names ConvertToXDocument rewrites on output; it
            // is always written as 0. The value held in the table is left untouched by that
            // rewrite.
            AddSetting("CreateAccessDbAlso", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateIndexes", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateMPSBCDOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateMpsprobBcdOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreatePMCASE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreatePMDAYDEM", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreatePMDAYSUP", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreatePMLINKS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreatePMMODELS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreatePMPERIOD", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreatePMPRIMLC", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreatePMPRIMLR", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreatePMSETTNG", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreatePMTABLES", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateRWRECIPE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateRWSDSUM", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateRWSTRMID", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateRWUNITID", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateRWUNITOP", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateRangingSpreadsheetsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateReportWriterQueriesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateResultFlowsheetsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateXlr", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("DALPHA", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("DAMP", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("DPRIIND", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("DSMALL", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("DTOL", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("DatabaseDeleteOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("DatabaseDirectory", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("DatabaseModelGUID", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DatabaseModelID", PimsSetting.PimsSettingTypes.integerType);
            // DatabaseOutputConnection and DatabaseOutputFormat are the other two names rewritten
            // by ConvertToXDocument. The connection string is passed through
            // DotNetUtil.EcryptString, and the format is replaced by a fixed text.
            AddSetting("DatabaseOutputConnection", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DatabaseOutputConnectionType", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DatabaseOutputDataSource", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DatabaseOutputFile", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DatabaseOutputFormat", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DatabaseOutputPassword", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DatabaseOutputTrustedConnectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("DatabaseOutputUserName", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DatabasePurgeOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("DatabaseSharedDir", PimsSetting.PimsSettingTypes.stringType);
            // The DbInfo entries back the DbInfoDataSource, DbInfoDatabase, DbInfoDatabaseType,
            // DbInfoPassword, DbInfoTrustedConnectionOn and DbInfoUsername properties. The string
            // ones read back as empty text when unset.
            AddSetting("DbInfoDataSource", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DbInfoDatabase", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DbInfoDatabaseType", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("DbInfoPassword", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DbInfoTrustedConnectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("DbInfoUsername", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DeleteMapFil", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("DeleteRemoteModelsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("DetailedSxEventLoggingOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("DoNotOverwriteExistingModelsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("DownReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("DownReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ECO", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("EDSMALL", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("EMViewSummary", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("EPSGAP", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("EPSINT", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("EPSMRK", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("EPSOPT", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("EPSRHS", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ExecuteSearchOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ExecutionLog", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("ExhaustiveCombinatorialSearchOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("FLOWCOVERS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("FORCEONE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("FORCEUPD", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("FRM", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("FSMALL", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("FSMALL2", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("FeedStock_Basket_Reduction_Set_Minima_Zero", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("FixPreviousPeriodsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("FormatReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("FullSolutionReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("FullSolutionReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("GLOBAL", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("GOGEN", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("GPRINT", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("GP_MaxChangePrimaryGoal", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("GP_MaxChangeSecondaryGoal", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("GP_MaxChangeTeritiaryGoal", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("GP_SecondaryCol", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("GP_SecondaryGoal", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("GP_TertiaryCol", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("GP_TertiaryGoal", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("GSINTOL", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("GUBCOVERS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("GVOL", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("GanttBarThickness", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("GenerateOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("GoalProg_XNLP_Solution", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("HEURFREQ", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("HOLDUPD", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("HtmDocumentorOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("HtmlFontSize", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IBRDIR", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ICLIQUE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ICMAX", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ICOVER", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ICRASH", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IEMPTY", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IFLOG", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IFPRES", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IHEUR", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IHEURFREQ", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IKAPPA", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IMETHOD", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IMPLBD", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("INCREASE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("INODEINF", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("INODEINT", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("INODEMAX", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("INODESEL", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("INV", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("IPERT", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IPHSF", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IPLIM", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IPRICE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IREINV", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ISCALE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ISOLMAX", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ISTATGRP", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ISTATORD", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ITRACE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ITRLOG", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("IVARSEL", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("InvertDistributionsInputTable", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("InvertDistributionsOutputTable", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("IterationLog", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("LASTPASS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LOCCASE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LOWCUT", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("LPMatrixColumns", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LPMatrixRows", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LPNonZeros", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LSINTOL", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LauchFrameHtmlReportsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LimitFlagAlignSectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LoadPreviousCaseBasisOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LocalAcrossReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("LocalAcrossReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LocalDownReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("LocalDownReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LocalFormatReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("LocalFullSolutionReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("LocalFullSolutionReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LocalPrimalDualReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("LocalPrimalDualReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LocalPrimalDualTable", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("LocalPrimalDualTableOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LocalSolutionIndexReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("LocalSummarySolutionReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("LocalSummarySolutionReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LocalSummarySolutionTable", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("LocalSummarySolutionTableOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LstDocumentorOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LstRangeReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("LstTranColReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("M2M", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("MANUAL", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MAXBAR", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MAXESC", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("MAXIPASS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MAXLPITER", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("MAXNEWT", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MAXNOD", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MAXPASS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MAXPASS1", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MAXPASS2", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MAXPRES", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MAXSIPASS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MAXSOL", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MAXSTEP", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("MAXSTEPD", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MAXSTEPM", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MBR", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("MINSIPASS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MODE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MONEY", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("MSCALE", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("MSCALETEXT", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("MaterialBalance", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MatrixBCDListing", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("MatrixListing", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("MatrixListingFile", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("MatrixListingOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MatrixListingSequence", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MatrixListingSource", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MaxCandidateSequences", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MaxCuts", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MaxFeasibleSequences", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MaxSXPassesBeforeMip", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MaxSplitBatches", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MaxValidationSummaryLineLength", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MaxValidationTagDisplayWidth", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MaximumRecursionPasses", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MergeRemoteDatabasesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("MinBatchThreshold", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("MinTFCBoundUpdate", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("MinimumBatchSize", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("MinimumFeasibleBatchSize", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ModelDocumentorOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ModelDocumentorReport", PimsSetting.PimsSettingTypes.stringType);
            // ModelExt is the string behind ExcelOutputExtension, which returns xls when no value
            // is stored.
            AddSetting("ModelExt", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("ModelTables", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("NALPHA", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("NDALPHA", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("NDSEL1", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("NDSEL2", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("NIALG", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("NOTE1", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE10", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE11", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE12", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE13", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE14", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE15", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE16", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE17", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE18", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE19", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE2", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE20", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE3", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE4", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE5", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE6", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE7", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE8", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NOTE9", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("NPENESC", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("NXPASSES", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("NXSCALE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("N_OPTCA", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("N_OPTCR", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ObjCrudeReduce", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("OnlyShowDifferencesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("OnlyUniqueCasesInTablesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("OpenDataValidationReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("OpenRecursionValidationReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("OpenReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("OpenSolutionComparisonReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("OutputResultsToMimiOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("P2", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("P2P", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("P3", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("P4", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("P4Option", PimsSetting.PimsSettingTypes.integerType);
            // Keys are matched exactly, mixed case included. Any lookup of this entry through
            // GetSetting must use the spelling given here.
            AddSetting("PARALLElMIP", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PAS", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("PDSMALL", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("PEN", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("PENESC", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("PGuessMethod", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PREIND", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PRESVMOD", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PRMapSectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PRMapWksOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PROBE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PRowsWksOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ParametricCaseToAnalyze", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("Parametric_XNLP_Solution", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PenaltySectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PercentageReduction", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("PerformCrudeReductionAlsoOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PeriodLength", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("PeriodToAnalyze", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("PeriodTotalsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PreserveOrigTagsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PresolveOptions", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PrimalDualReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("PrimalDualReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PrimalDualTable", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("PrimalDualTableOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("PrintNthNode", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ProdRatOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("QuadraticAcceleratorOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("REC", PimsSetting.PimsSettingTypes.stringType);
            // RECINVSP is registered separately from XDR_InventorySpecBlendsInRecursedPools. The
            // RECINVSP property reads and writes that other key, not this one, so the two values
            // never affect each other.
            AddSetting("RECINVSP", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("RESTARTEXCEL", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("RPENALTY", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("RSMALL", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("RTOL", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("RangeReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("Range_Analysis_Set_Minima_Zero", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("Ranging_XNLP_Solution", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("RatioReceipts", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("RecipesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("RecurseSectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("RecursedCoefficients", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("RecursedItems", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("RecursionValidationReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("RecursionValidationSimplify", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("RelativeResolveTolerance", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("RelaxJandLVariablesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("RelaxObjConvCriteriaOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("RemoteExecutionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("RemoteServers", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("ResolveObjfnOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("RestPeriodIdleSplitTime", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("RunPimsDoctorOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SAVESVF", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SDMapSectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SDMapWksOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SDSumWksOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SOURCE", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SPC", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("SUB", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("SUBREP", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SXBlendSequencingRelaxation", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXCreateMipOrd", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SXE1FRAC", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXE2FRAC", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXMipIdenticalPasses", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SXMipMethod", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SXMipPasses", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SXSequencingStaticRelaxation", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXShowControlVariablesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SaveInputToSpreadsheetsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SaveShdFilesDuringSXRecursionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ScheduleOperationMoveIncrement", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ScheduledRestPeriods", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SelectedCapacities", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("SelectedFeedstocks", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("SelectedProducts", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("SequenceBatchesOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ShdFile", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("ShowGraphDescriptionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ShowHistoryOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ShowLPPeriodBordersOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ShowPPIMSResultsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ShowSmallGraphAxisDescriptionsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ShowZeroBlendsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SignReverseSectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SimplifiedFlowRowsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SkedConversionFactor", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SkedDate", PimsSetting.PimsSettingTypes.datetimeType);
            AddSetting("SkedOutputDatabaseVolOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SkedOutputVolOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SkedPath", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("SkedRefSkedTanksDateOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SolCompCreateReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SolCompCreateSpreadsheetOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SolCompNameMask", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("SolCompRelativeTolerance", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SolutionComparisonReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("SolutionIndexReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("SolutionTrackingDatabaseTables", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SolveOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SortSDMapOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SortStreamsAlphabeticallyOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SplitBatchesEquallyOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SplitDownPageReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("StartDate", PimsSetting.PimsSettingTypes.datetimeType);
            AddSetting("StartFromBaseSolutionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("StaticConflictWeighingFactor", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("StaticSettlingConflictWeighingFactor", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("StaticTankToleranceHours", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("StaticTankToleranceQuantity", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("StaticTimeStoppingTolerance", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SubmodsSectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SummarySolutionReport", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("SummarySolutionReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SummarySolutionTable", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("SummarySolutionTableOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SynchronizeUnitsDuringPermutationOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("TIME", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("TRNCLXLS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("TableColumns", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("TableRowColumns", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("TableRows", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("TankToTankThreshold", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("TankToleranceOn", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("TargetBoundRelaxation", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("TextLinesPerPage", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("TranColReportOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("TransitionTimeToleranceHours", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("UTL", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("UTMapSectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UTMapWksOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UnitOpsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UniversalIdsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UseAllFeedstocksInFBR", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UseHtmlReportsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UseLstReportsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UseOldOutputDatabaseFormatOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UseOtherNewDBReportsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UsePercentageReductionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UsePimsSxDllOn", PimsSetting.PimsSettingTypes.integerType);
            // TightBoundsOn reads UseTighterBoundsOnQualitiesOn. This differently named entry has
            // no property and is only written out or reached through GetSetting.
            AddSetting("UseTighterBoundsOnQualitiesOnOld", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UseTxtReportsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UseXnlpMGOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("UseXslpOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("VIEW", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("VOL", PimsSetting.PimsSettingTypes.stringType);
            // The VPENALTY property reads XDR_VirtualPoolingPenalty, not this VPENALTY entry, so
            // the two hold independent values.
            AddSetting("VPENALTY", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("Validation", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("ValidationSummaryOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("VolumeConversionSectionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("WGT", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("WriteDatabase", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XDR_MAXSIPASS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XDR_MINSIPASS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_AdjustInitialECPs", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_CaseStackNumberOfProcessors", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_CaseStackProcessorListIndex", PimsSetting.PimsSettingTypes.integerType);
            // XNLP_EM_AOSSolver is read by ExternalModelSolver, which returns 2 when no value is
            // stored.
            AddSetting("XNLP_EM_AOSSolver", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_EM_PerturbationSize", PimsSetting.PimsSettingTypes.stringType);
            AddSetting("XNLP_GO_AllowObjRowInRLT", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_ApplyUpperBoundCRobj", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_AsymptoticCRObjValTol", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_BndUpdInactiveRLTAnalysis", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_BndUpdRLTdroppingCEstrategy", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_BoundGradientThresh", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_BoundRangeThresh", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_CEViolTestStrict", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_CRInactiveRLTAnalysisRepeat", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_CombineSelectionCriteria", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_ConvexEnvelopeRhsEpsFactor", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_ConvexRlxReSolveFreq", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_DefaultCRobjUpperBnd", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_DoInitialNLPSolve", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_DoMinSolveBaseCR", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_GenRLTCollateralLinear", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_GenRLTFilteredLinear", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_GenRLTOriginalRows", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_IncludeMRLTblsVarsAsCandidates", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_IncludeWvarBounds", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_InitialNLPObjValue", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_LPAlgorithmBaseCR", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_LPAlgorithmBoundUpdates", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_LPBoundUpdateRelaxTolFactor", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_LPBoundViolationTolerance", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_LargestAdditiveSusceptibility", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_LargestBndReductionThresh", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_LogBoundUpdateEdits", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_LogRLTDrops", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_LowerBound", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_MaxCandVarsInList", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_MaxCandVarsInListPct", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_MaxVarBoundMagnitude", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_MultiBLTRowFullQmult", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_MultiBLTRowStrategy", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_MultiPassStopTol", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_MultiProcess_On", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_MultiStartStrategy", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_NLPReSolveFreq", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_NLPResolveTol", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_NoSuccCRObjValImproveTol", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_NumBoundUpdatePasses", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_NumPassDelayB4CRasymptoteCheck", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_NumberOfProcessors", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_ObjContributionThresh", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_OptimalityRelGapStopTol", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_OrigCandidateListMode", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PadActiveCandidateList", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PassDropInactiveLRLT", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PassDropInactiveNRLT", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PassRLTdeactivateStrategy", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PerformFixedVarEliminate", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PerformGenLinSubstitutions", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PerformNLReplacements", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PerformPinchedQualityBndAnalysis", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PerformRBALSubstitutions", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PerformReduceMultiBilinearToSingleBilinear", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PerformReduceTrilinearTermsToBilinear", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PerformSingletonRowEliminate", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_PerformSplitRangeRows", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_ProcessorListIndex", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_QualBndFlowVarsAreCandidates", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_QualityVarBoundDetailed", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_RLTViolTestStrict", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_ReWriteXmps", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_RefreshActiveRLTConstraintsinBndUpd", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_RefreshActiveRLTVarCandList", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_RelaxConvexEnvelopeRhs", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_ScreeningUpdateAll", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_ScreeningUpdatePURCi", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_ScreeningUpdateSELLi", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_ScreeningUpdateSxxxi", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_ScreeningUpdateWvars", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_SelectiveCEdeactivation", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_SmallestAdditiveSusceptibility", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_GO_StopAfterCRBuild", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_SuccReDeactivationstrategy", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_SummaryLevel", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_TimingsLevel", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_TransformOriginal", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_UpdateCRMatrixMode", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_UpdateNLPBounds", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_UpdateNLPValues", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_UpdateSelection1stPriority", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_UpperBound", PimsSetting.PimsSettingTypes.floatingType);
            // GOBounding reads XNLP_GO_UseGlobalOptimizationBounding, registered near the top.
            // This entry is a separate key with no property of its own.
            AddSetting("XNLP_GO_UseGlobalOptimizationBoundingOld", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_GO_UseNLPSolverService", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_BasinDecrease", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_MS_BasinOverlap", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_CompareAlg", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_CompareTol", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_MS_DistFactor", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_MS_DistFilter", PimsSetting.PimsSettingTypes.integerType);
            // Most XNLP_MS entries in this block have same-named int or double properties further
            // down, which return 0 or 0.0 when unset. Each property type matches the type
            // registered here, because the getters unbox the stored object directly.
            AddSetting("XNLP_MS_K1", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_K2", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_MaxLocal", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_MaxSolve", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_MaxSolveNoImp", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_MaxTime", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_MaxTrial", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_MeritFilter", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_MinPlotValue", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_MS_PointGen", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_RandomSeed", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_ThresholdDecr", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_MS_WaitCycle", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MS_YAxisMinFixed", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_MS_YAxisMinValue", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_MakeSoftBound", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MaxResolvePasses", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_NonlinearPresolve", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_NumberOfNodes", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_PGuessConfLevel", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_ResolveOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_SoftBoundPenaltyValue", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_UseCluster", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_UseLinearInitialization", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_XmpsToMpsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XPENALTY", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XSLP_AutoPenaltyAdjustmentOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_AutoVariableScaling", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_BaseObjectiveFactor", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XSLP_FeasibilityObjectiveFactor", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XSLP_ImproveLocalSolutionIterations", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_IterationsAfterMIP", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_IterationsBeforeMIP", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_LoadPreviousCaseBasisOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_MaxIterations", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_ObjectiveConvergenceTolerance", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XSLP_RelaxQBoundsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_ResidualConvergenceTolerance", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XSLP_StartWithExistingLpBasisOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_StepBndMarginalThreshold", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XSLP_StepBndMaxIterations", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_StepBoundOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_StepBoundSize", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XSLP_TrustRegionAlgorithm", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_TrustRegionOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XWRITE", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("Xpress_LBDPRICE", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("YieldsOn", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("ZTCOST", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ZTETA", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ZTOLIS", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ZTOLPV", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ZTOLRI", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ZTOLZE", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("ZeroPSSectionOn", PimsSetting.PimsSettingTypes.integerType);
            // plex_LBDPRICE and the SX entries down to SXTruncateToZero have no typed property in
            // this class.
            AddSetting("plex_LBDPRICE", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXEqualLevel", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXEqualSlope", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXEqualTime", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXEqualTotalInfeasibility", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXFlowReductionFactor", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXInfeasibilityTolerance", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXRelax", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SXReportActivePenalties", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("SXTruncateToZero", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_MS_LinearMerit", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_ImproveLocalSolutionAlgorithm", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_ImproveLocalSolutionPenalty", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("CaseComparisonReportHtmlRptOpen", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CaseComparisonReportTextRptOpen", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CaseComparisonReportXlsRptOpen", PimsSetting.PimsSettingTypes.integerType);
            // MAXSCALEFACTOR is registered as an integer but exposed by its property as a boolean
            // that reads true only for a stored 1.
            AddSetting("MAXSCALEFACTOR", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_UseGOCRInitialization", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_ImposeNonzeroPoolFlows", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_MinimumPoolFlow", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_AllowVPOOLZeroPurchase", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_UseCaseParallel", PimsSetting.PimsSettingTypes.integerType);
            // This entry is read by MarkDuplicateRowsColsAsTableLoadErrors. Unlike the other flag
            // properties, it treats any nonzero integer as true.
            AddSetting("AO_MarkDuplicateRowsColsAsTableLoadErrors", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_InitializationType", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_MaxEpsilonIter", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_MaxTimeBaseValue", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_MaxTimeMSValue", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XNLP_UseMaxTimeBase", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XNLP_UseMaxTimeMS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_UsePGUESSForQbar", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_TraceLevel", PimsSetting.PimsSettingTypes.integerType);
            // The CreateMPS property reads this entry, but its getter also requires SaveCaseMpsOn,
            // XNLP_CaseSpecificXmpsFilesOn and OutputMpsDatabaseTables to be set before it returns
            // anything but 0.
            AddSetting("CreateMPS", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("CreateXLPTCFile", PimsSetting.PimsSettingTypes.integerType);

            // Of these four, SubmodelReportValueFilter, XSLP_InventorySpecBlendsInRecursedPools
            // and XSLP_PGuessOptions have typed properties. HtmlLinesPerPage has none.
            AddSetting("HtmlLinesPerPage", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("SubmodelReportValueFilter", PimsSetting.PimsSettingTypes.floatingType);
            AddSetting("XSLP_InventorySpecBlendsInRecursedPools", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("XSLP_PGuessOptions", PimsSetting.PimsSettingTypes.integerType);

            AddSetting("MIPWARMSTART", PimsSetting.PimsSettingTypes.integerType);

            // XNLP_SCDModelOption backs SCDModelOption, which returns 0 when unset.
            AddSetting("XNLP_SCDModelOption", PimsSetting.PimsSettingTypes.integerType);


            // These back the int VAROPTCR and double VAROPTCRRATIO properties, each falling back
            // to zero when no value is stored.
            AddSetting("VAROPTCR", PimsSetting.PimsSettingTypes.integerType);
            AddSetting("VAROPTCRRATIO", PimsSetting.PimsSettingTypes.floatingType);
        }
        #endregion
        /// <summary>
        /// Wraps the name and type in a new PimsSetting and stores it under settingName.
        /// Hashtable.Add throws ArgumentException for a name already present and
        /// ArgumentNullException for a null name, so this can neither replace nor overwrite an
        /// existing setting. Adding while another caller is enumerating the collection makes that
        /// enumerator throw InvalidOperationException on its next step.
        /// </summary>
        public void AddSetting(string settingName, PimsSetting.PimsSettingTypes pimsSettingType)
        {
            // Constructs a pims setting and adds it to the hashtable of settings

            PimsSetting pimsSetting = new PimsSetting(settingName, pimsSettingType);
            settingsHash.Add(settingName, pimsSetting);
        }

        /// <summary>
        /// Builds the XML through ConvertToXDocument and saves it indented to fileName, so the file
        /// carries the same output rewrites: the fixed database format, CreateAccessDbAlso as 0,
        /// the passed-through connection string and invariant dates. XmlWriter.Create replaces an
        /// existing file of that name. Errors from the path or from permissions propagate to the
        /// caller.
        /// </summary>
        public void WriteXmlToFile(string fileName)
        {
            // The document is built before the writer is created, so an exception during
            // conversion leaves any existing file at fileName untouched.
            XDocument xmlDoc = this.ConvertToXDocument();
            // The using block disposes the writer even when WriteTo throws, releasing the file
            // handle on the failure path.
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(fileName, new System.Xml.XmlWriterSettings() { Indent = true }))
            {
                xmlDoc.WriteTo(writer);
                // Close flushes the buffered output to the file before the using block's Dispose
                // runs.
                writer.Close();
            }
        }

        /// <summary>
        /// Produces a PimsConfiguration root holding one Settings element, with one Setting child
        /// per table entry. Each Setting holds Name and Value children. Entries follow Hashtable
        /// order, which is not guaranteed to match the registration order in the constructor.
        /// Overrides are applied to a local copy only, so converting never changes the stored
        /// settings. An emptied collection, after Clear, yields an empty Settings element.
        /// </summary>
        public XDocument ConvertToXDocument()
        {
            XDocument xmlDoc = new XDocument(
                new XElement("PimsConfiguration",
                    new XElement("Settings"
                    )));

            // Fetched back from the new document so that each Setting below is appended under the
            // Settings node created just above.
            XElement settings = xmlDoc.Root.Element("Settings");

            // Reused for each entry; it holds the value actually written, which can differ from
            // the stored one for the three rewritten names.
            object settingValue;

            // Each DictionaryEntry value is a PimsSetting, because AddSetting is the only code
            // that adds to the table. The as-cast below therefore does not produce null for these
            // entries.
            foreach (DictionaryEntry pair in settingsHash)
            {
                PimsSetting pimsSetting = pair.Value as PimsSetting;

                // Dates are handled first and skip the name-based overrides through continue. The
                // explicit "G" format with invariant info writes them as MM/dd/yyyy HH:mm:ss in
                // every culture, instead of the ISO 8601 form LINQ to XML would produce if the
                // DateTime were passed directly as element content.
                if (typeof(DateTime) == pimsSetting.SettingDotNetType)
                {
                    // Convert.ToDateTime turns a null value into DateTime.MinValue, so an unset
                    // date is still written as a full date string rather than as an empty element.
                    // A stored value that cannot be converted to a date throws here and aborts the
                    // whole conversion.
                    DateTime dt1 = Convert.ToDateTime(pimsSetting.SettingValue);
                    string convstr = dt1.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                    settings.Add(new XElement("Setting", new XElement("Name", pimsSetting.SettingName), new XElement("Value", convstr)));
                    continue;
                }

                // Copied into a local variable so the switch below can substitute the written
                // value without assigning back to the PimsSetting.
                settingValue = pimsSetting.SettingValue;

                // Only the three names below are rewritten. Every other setting is written with
                // its stored value, and a null value produces an empty Value element.
                switch (pimsSetting.SettingName)
                {
                    // The output format is written as the fixed text below whatever the setting
                    // holds, so a stored DatabaseOutputFormat never reaches the XML.
                    case "DatabaseOutputFormat":
                        settingValue = "SQL Server";
                        break;
                    // CreateAccessDbAlso is written as the integer 0 regardless of the stored
                    // flag. Reading this XML back therefore never restores a 1 saved earlier.
                    case "CreateAccessDbAlso":
                        settingValue = 0;
                        break;
                    // The stored connection string is replaced in the output by whatever
                    // DotNetUtil.EcryptString returns for it, called with a constant second
                    // argument.
                    case "DatabaseOutputConnection":
                        DotNetUtil util = new DotNetUtil();
                        // A connection setting that was never given a value is written empty.
                        if (settingValue != null)
                            settingValue = util.EcryptString(settingValue.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
                        break;
                    default:
                        break;
                }

                // Written for every non-date setting, including those whose value was substituted
                // above. XElement treats a null value as no content.
                settings.Add(new XElement("Setting", new XElement("Name", pimsSetting.SettingName), new XElement("Value", settingValue)));
            }
            return xmlDoc;
        }

        /// <summary>
        /// Removes every registered setting, not just the values. Afterwards every property getter
        /// returns its fallback default, every setter is ignored and GetSetting returns null.
        /// ConvertToXDocument writes no Setting elements until AddSetting is called again.
        /// </summary>
        internal void Clear()
        {
            settingsHash.Clear();
        }


        /// <summary>
        /// Returns the live PimsSetting stored under the exact, case-sensitive name, so changes
        /// made through it are seen by the typed properties and by ConvertToXDocument. An unknown
        /// name gives null rather than an exception, while a null name makes the Hashtable indexer
        /// throw ArgumentNullException. This is the direct route to the many registered settings
        /// that have no typed property.
        /// </summary>
        public PimsSetting GetSetting(string settingName)
        {
            return (PimsSetting)(settingsHash[settingName]);
        }

        #region model settings properties
        /// <summary>
        /// Boolean view of an integer setting. The getter unboxes the stored value as int and
        /// returns true only for exactly 1, so 0, 2 or -1 all read as false, and a missing setting
        /// or a null value also gives false. A value stored as another boxed type, such as a double
        /// placed through GetSetting, makes the (int) unbox throw InvalidCastException.
        /// </summary>
        public bool AutomaticPenaltiesMode
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["AutomaticPenaltiesMode"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // AutomaticPenalty is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            // Stores the integer 1 or 0. When the key is absent, for instance after Clear, the
            // assignment is dropped silently and later reads return the false default.
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["AutomaticPenaltiesMode"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Same integer-as-boolean mapping over the PenaltiesCaseChangesOnly key. A round trip
        /// normalizes other integers: a stored 2 reads as false, and assigning that false back
        /// rewrites it as 0.
        /// </summary>
        public bool PenaltiesCaseChangesOnly
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["PenaltiesCaseChangesOnly"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // PenaltiesCaseChangesOnly is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["PenaltiesCaseChangesOnly"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Flag over the PenaltiesOnLargeMarginals key; only a stored integer 1 reads as true, and
        /// the setter writes 1 or 0.
        /// </summary>
        public bool PenaltiesOnLargeMarginals
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["PenaltiesOnLargeMarginals"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // PenaltiesOnLargeMarginals is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["PenaltiesOnLargeMarginals"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Switch paired with the SalePenalty amount. The two are stored under separate keys, so
        /// turning the flag off leaves the amount unchanged, and SalePenalty still returns it.
        /// </summary>
        public bool SalePenaltiesOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SalePenaltiesOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // SalePenalty is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SalePenaltiesOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }

        }

        /// <summary>
        /// Flag paired with PurchasePenalty and stored independently of it, using the same 1 or 0
        /// mapping as the other flags.
        /// </summary>
        public bool PurchasePenaltiesOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["PurchasePenaltiesOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // PurchasePenalty is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["PurchasePenaltiesOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Flag paired with BlendingPenalty. The amount keeps its own value, or its 100000.0
        /// fallback, whatever this flag is set to.
        /// </summary>
        public bool BlendingPenaltiesOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["BlendingPenaltiesOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // BlendingPenalty is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["BlendingPenaltiesOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Flag paired with LimitPenalty. Clearing this flag does not reset the stored limit
        /// penalty amount.
        /// </summary>
        public bool LimitPenaltiesOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["LimitPenaltiesOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // LimitPenalty is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["LimitPenaltiesOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }

        }

        /// <summary>
        /// Double penalty amount whose getter returns 100000.0, not zero, when the setting is
        /// missing or unset. The setter always stores a boxed double, but an integer placed through
        /// GetSetting would make the (double) unbox throw InvalidCastException.
        /// </summary>
        public double BlendingPenalty
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["BlendingPenalty"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 100000.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["BlendingPenalty"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double amount for the SalePenalty key, falling back to 10.0 when no value is stored.
        /// </summary>
        public double SalePenalty
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SalePenalty"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 10.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SalePenalty"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double amount for the PurchasePenalty key, falling back to 10.0 when no value is stored,
        /// the same fallback as SalePenalty.
        /// </summary>
        public double PurchasePenalty
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["PurchasePenalty"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 10.0; // Default Value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["PurchasePenalty"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double amount for the LimitPenalty key, falling back to 100000.0, the same fallback as
        /// BlendingPenalty.
        /// </summary>
        public double LimitPenalty
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["LimitPenalty"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 100000.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["LimitPenalty"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Reads the upper-case TITLE1 key and turns any stored object into text with ToString. A
        /// missing or null value comes back as an empty string, so callers never receive null.
        /// Assigning null stores null, which then reads back as an empty string.
        /// </summary>
        public string Title1
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["TITLE1"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return pimsSetting.SettingValue.ToString();
                else
                    return "";
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["TITLE1"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// String view of TITLE2 with the same empty-string fallback as Title1.
        /// </summary>
        public string Title2
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["TITLE2"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return pimsSetting.SettingValue.ToString();
                else
                    return "";
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["TITLE2"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// String view of TITLE3 with the same empty-string fallback as Title1.
        /// </summary>
        public string Title3
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["TITLE3"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return pimsSetting.SettingValue.ToString();
                else
                    return "";
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["TITLE3"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// String view of the POOLCHAR key. No length or content check is made, so any string
        /// assigned is stored as given.
        /// </summary>
        public string Poolchar
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["POOLCHAR"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return pimsSetting.SettingValue.ToString();
                else
                    return "";
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["POOLCHAR"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Exposes the UseExtendedTagsOn key under a different name; it reads true only when that
        /// key holds the integer 1.
        /// </summary>
        public bool ExtendedTags
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["UseExtendedTagsOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["UseExtendedTagsOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Reads XNLP_GO_UseGlobalOptimizationBounding, not the separately registered
        /// XNLP_GO_UseGlobalOptimizationBoundingOld; the two are independent entries.
        /// </summary>
        public bool GOBounding
        {
            // Returns whether GOBounding is turned on or not

            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_GO_UseGlobalOptimizationBounding"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_GO_UseGlobalOptimizationBounding"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of the UseCplex key; the setter writes 1 or 0 into it.
        /// </summary>
        public bool Cplex
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["UseCplex"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["UseCplex"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Enum view of the integer ModelType setting. The getter unboxes the stored object as
        /// PimsModelType and falls back to PimsModelType.PIMS when the setting is missing or null.
        /// The setter stores (int)value so the entry keeps holding an integer.
        /// </summary>
        public PimsModelType ModelType
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ModelType"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (PimsModelType)pimsSetting.SettingValue;
                else
                    return PimsModelType.PIMS; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ModelType"]);
                if (pimsSetting != null)
                {
                    pimsSetting.SettingValue = (int)value;
                }
            }
        }

        /// <summary>
        /// Flag over VOLBASIS. The brace-less if/else binds the first else to the inner if and the
        /// second to the outer one, returning false both for a stored value other than 1 and for a
        /// missing value. Adding a statement here without braces would change that pairing.
        /// </summary>
        public bool VolumeBasis
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["VOLBASIS"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["VOLBASIS"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Flag over the FIXBAL key, independent of FIXBALG; setting one has no effect on the
        /// other.
        /// </summary>
        public bool FIXBAL
        {
            // Returns whether FIXBAL is turned on or not
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["FIXBAL"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["FIXBAL"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Flag over the FIXBALG key, stored separately from FIXBAL.
        /// </summary>
        public bool FIXBALG
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["FIXBALG"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["FIXBALG"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Reads ImproveLocalSolutionOn. The XSLP_ImproveLocalSolution entries registered in the
        /// constructor are not consulted here.
        /// </summary>
        public bool IMPROVELOCAL
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ImproveLocalSolutionOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ImproveLocalSolutionOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// The getter returns true only when XSLP_ComplementAlg holds the integer 1, and the setter
        /// writes 1 or 0 to that key alone.
        /// </summary>
        public bool UseComplementarity
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_ComplementAlg"]);
                PimsSetting pimsSetting2 = (PimsSetting)(settingsHash["XSLP_ImposeNonzeroPoolFlows"]);
                bool retVal = false;
                bool imposeNzPools = false;
                // retVal starts false, so a missing or null XSLP_ComplementAlg, or any stored
                // value other than 1, leaves the result false.
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        retVal = true;
                }
                if (pimsSetting2 != null && pimsSetting2.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting2.SettingValue == 1)
                        imposeNzPools = true;
                }
                return retVal;
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_ComplementAlg"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of XSLP_ExcludeDerivedProperties, under a shortened property name.
        /// </summary>
        public bool ExcludeDerivedProp
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_ExcludeDerivedProperties"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_ExcludeDerivedProperties"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of the BLDSLACK key.
        /// </summary>
        public bool BldSlackOn
        {
            // Returns whether BldSlackOn is turned on or not
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["BLDSLACK"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["BLDSLACK"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of the KEEPLOCL key.
        /// </summary>
        public bool KeepLocalOn
        {
            // Returns whether KeepLocalOn is turned on or not
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["KEEPLOCL"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["KEEPLOCL"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of the CRUDEXLS key.
        /// </summary>
        public bool DoCrudeXLS
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["CRUDEXLS"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["CRUDEXLS"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Read-only int view of DefaultMaxWarn that returns 5 when the setting is missing or
        /// unset. With no setter here, the value can only be changed through GetSetting, and it
        /// must then be stored as a boxed int or the unbox throws.
        /// </summary>
        public int DefaultMaxWarn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DefaultMaxWarn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (int)pimsSetting.SettingValue;
                else
                    return 5;
            }
        }

        /// <summary>
        /// Integer alias for ModelType. Reading converts the enum to int, and writing casts the int
        /// to PimsModelType before the ModelType setter stores it as int, so assigning 3 stores the
        /// integer 3 and reads back as 3. No range check is made, so an int with no named enum
        /// member is accepted too.
        /// </summary>
        public int PimsMode
        {
            // Returns PIMS mode (Base/XDR/Submodel/GAMS)
            get
            {
                return (int)(ModelType);
            }
            set
            {
                ModelType = (PimsModelType)value;
            }
        }

        /// <summary>
        /// Reads RestPeriods, not the separately registered ScheduledRestPeriods, and returns 0
        /// when unset.
        /// </summary>
        public int SXRestPeriods
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["RestPeriods"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["RestPeriods"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of the VTW key. The literal below is returned only when the setting is
        /// missing or null; otherwise the stored double is returned unchanged.
        /// </summary>
        public double XVTW
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["VTW"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.15873182230281052; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["VTW"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of GVTW, falling back to 0.03464 when no value is stored.
        /// </summary>
        public double GVTW
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["GVTW"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.03464; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["GVTW"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of GALS, falling back to 42.00 when no value is stored.
        /// </summary>
        public double GALS
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["GALS"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 42.00; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["GALS"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of TELCONV, falling back to 1.0 when no value is stored.
        /// </summary>
        public double TELCONV
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["TELCONV"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 1.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["TELCONV"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Reads XDR_VirtualPoolingPenalty, not the VPENALTY entry registered later in the
        /// constructor, and falls back to 10.0.
        /// </summary>
        public double VPENALTY
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XDR_VirtualPoolingPenalty"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 10.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XDR_VirtualPoolingPenalty"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XDR_PeriodSpanningBlendRecipePenalty, falling back to 100.0.
        /// </summary>
        public double PSPANPENALTY
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XDR_PeriodSpanningBlendRecipePenalty"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 100.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XDR_PeriodSpanningBlendRecipePenalty"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }

        }

        /// <summary>
        /// Double view of SMALL, falling back to 0.0. An unset value and an explicit zero therefore
        /// look the same to callers.
        /// </summary>
        public double SMALL
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SMALL"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SMALL"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of APDR, falling back to 0.0 like SMALL.
        /// </summary>
        public double APDR
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["APDR"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["APDR"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XSLP_SmallestNzPoolColActivity, falling back to 0.001 rather than zero.
        /// </summary>
        public double SMALLESTNZPCC
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_SmallestNzPoolColActivity"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.001; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_SmallestNzPoolColActivity"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XDR_InventorySpecBlendsInRecursedPools. It touches neither the RECINVSP
        /// entry nor the XSLP_InventorySpecBlendsInRecursedPools property, which are separate keys.
        /// </summary>
        public int RECINVSP
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XDR_InventorySpecBlendsInRecursedPools"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XDR_InventorySpecBlendsInRecursedPools"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Returns the raw integer in XNLP_MicrocutExtrapOn rather than a boolean, and -1 when
        /// unset. Callers can therefore tell an unset value from an explicit 0.
        /// </summary>
        public int Extrapolate
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MicrocutExtrapOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (int)pimsSetting.SettingValue;
                else
                    return -1; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MicrocutExtrapOn"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Reads CommonStartDate as a boxed DateTime and builds a fixed fallback date on each read
        /// when the setting is missing or null. A string stored through GetSetting makes this unbox
        /// throw, whereas ConvertToXDocument goes through Convert.ToDateTime and accepts strings
        /// that parse as dates.
        /// </summary>
        public DateTime STARTDT
        {
            // Start Date of the entire file
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["CommonStartDate"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (DateTime)pimsSetting.SettingValue;
                else
                {
                    DateTime dt1 = new DateTime(1900, 1, 1);
                    return dt1; // Off
                }
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["CommonStartDate"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Reads UseTighterBoundsOnQualitiesOn, not the separate entry with the Old suffix.
        /// </summary>
        public bool TightBoundsOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["UseTighterBoundsOnQualitiesOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["UseTighterBoundsOnQualitiesOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Double view of XSLP_TighterBoundsTolerance, falling back to 0.0. It is stored
        /// independently of the TightBoundsOn flag.
        /// </summary>
        public double TightBoundsTolerance
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_TighterBoundsTolerance"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_TighterBoundsTolerance"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Boolean view of XDR_PGuessOptions that is true only for 1. If that integer holds another
        /// option number, such as 2, this reads as false, and assigning false back overwrites it
        /// with 0. XSLP_PGuessOptions is a separate setting exposed as an int property instead.
        /// </summary>
        public bool FillMissingPguessValues
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XDR_PGuessOptions"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XDR_PGuessOptions"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of the RECURSE key, which has the same name as the property.
        /// </summary>
        public bool RECURSE
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["RECURSE"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["RECURSE"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of AutomateMixedWeightVolOn, which is independent of AutoVolumeWeightOn
        /// below.
        /// </summary>
        public bool AutomateMixedWeightVolOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["AutomateMixedWeightVolOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["AutomateMixedWeightVolOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of OverrideStaticQualsOn; only a stored 1 reads as true.
        /// </summary>
        public bool OverrideStaticQualsOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["OverrideStaticQualsOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["OverrideStaticQualsOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of AutoVolumeWeightOn, stored separately from AutomateMixedWeightVolOn.
        /// </summary>
        public bool AutoVolumeWeightOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["AutoVolumeWeightOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["AutoVolumeWeightOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Exposes ConvertPropSpecsToIndexOn under a shortened property name.
        /// </summary>
        public bool ConvertProp2IndexSpec
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ConvertPropSpecsToIndexOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ConvertPropSpecsToIndexOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of SwingCutGradientsOn.
        /// </summary>
        public bool SwingCutGradientsOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SwingCutGradientsOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SwingCutGradientsOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Exposes the CaseBound key with an On suffix added to the property name.
        /// </summary>
        public bool CaseBoundOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["CaseBound"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["CaseBound"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }

        }

        /// <summary>
        /// Double view of XNLP_DefaultInitialValue, falling back to 1.0 rather than zero.
        /// </summary>
        public double DefaultInitialValue
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_DefaultInitialValue"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 1.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_DefaultInitialValue"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Read-only double view of XNLP_PGuessConfLevel that returns 0.9 when unset. It can only
        /// be changed through GetSetting, and the stored object must then be a boxed double.
        /// </summary>
        public double PguessConfLevel
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_PGuessConfLevel"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.9; // Default value
            }
        }

        /// <summary>
        /// Boolean view of XNLP_ShortcutDistlOn; the SCD_ properties below read the related XNLP
        /// keys.
        /// </summary>
        public Boolean SCD_Enabled
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_ShortcutDistlOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_ShortcutDistlOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Double view of XNLP_MinCutYieldFraction, falling back to 0.0. No range check is made, so
        /// any double assigned is stored unchanged.
        /// </summary>
        public double SCD_MinCutYieldFraction
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MinCutYieldFraction"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default Value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MinCutYieldFraction"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XNLP_TransitionSITOPtoSIBTM, falling back to 0.0.
        /// </summary>
        public double SCD_TransitionSITOPtoSIBTM
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_TransitionSITOPtoSIBTM"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default Value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_TransitionSITOPtoSIBTM"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XNLP_TestRun_EcpStepBound, falling back to 0.0.
        /// </summary>
        public double SCD_TestRun_EcpStepBound
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_TestRun_EcpStepBound"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default Value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_TestRun_EcpStepBound"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Boolean view of the integer XNLP_TestRun_FixInput.
        /// </summary>
        public Boolean SCD_TestRun_FixInput
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_TestRun_FixInput"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_TestRun_FixInput"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of XNLP_TestRun_RelativeWeight, an integer setting; a stored 2 would read
        /// as false.
        /// </summary>
        public Boolean SCD_TestRun_RelativeWeight
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_TestRun_RelativeWeight"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_TestRun_RelativeWeight"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }
        /// <summary>
        /// Reads XNLP_EqualSITOPandSIBTM, whose key has no TestRun part despite the property name.
        /// </summary>
        public Boolean SCD_TestRun_EqualSITOPandSIBTM
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_EqualSITOPandSIBTM"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_EqualSITOPandSIBTM"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of XNLP_GO_ProveGlobalOptimalityOn.
        /// </summary>
        public bool GO_ProveGlobalOptimalityOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_GO_ProveGlobalOptimalityOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_GO_ProveGlobalOptimalityOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }
        /// <summary>
        /// Boolean view of XNLP_MS_On. The other XNLP_MS properties below are read independently of
        /// this flag.
        /// </summary>
        public Boolean MS_On
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_On"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_On"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of XNLP_EM_InputOutputMapOn.
        /// </summary>
        public Boolean UseInputOutputMap
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_EM_InputOutputMapOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_EM_InputOutputMapOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }
        /// <summary>
        /// Int view of XNLP_MS_RandomVar that returns 2 when unset, unlike most XNLP_MS properties,
        /// which return 0.
        /// </summary>
        public int MS_RandomVar
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_RandomVar"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    return (int)pimsSetting.SettingValue;
                }
                else
                    return 2; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_RandomVar"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of PERIODTIME, falling back to 0.0.
        /// </summary>
        public double PeriodTime
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["PERIODTIME"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["PERIODTIME"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Returns the raw integer in XSLP_IncludeInfeasibilityBreakers, and 1 when unset, so an
        /// unset value behaves like an explicit 1.
        /// </summary>
        public int UseInfeasibilityBreakers
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_IncludeInfeasibilityBreakers"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (int)pimsSetting.SettingValue;
                }
                else
                    return 1; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_IncludeInfeasibilityBreakers"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Returns the raw integer in PimsSkedOn rather than a boolean, and 0 when unset.
        /// </summary>
        public int PimsSXOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["PimsSkedOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (int)pimsSetting.SettingValue;
                }
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["PimsSkedOn"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of SXPENLTY, falling back to 0.0.
        /// </summary>
        public double SXPenalty
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SXPENLTY"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                }
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SXPENLTY"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of SXTRFPEN, falling back to 0.0.
        /// </summary>
        public double SXTransferPenalty
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SXTRFPEN"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SXTRFPEN"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_HoldingCostOnClosingInv that returns 1 when unset.
        /// </summary>
        public int HoldingCostOnClosingInv
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_HoldingCostOnClosingInv"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 1; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_HoldingCostOnClosingInv"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of MINOBJ that returns 1e+30 when unset, not zero.
        /// </summary>
        public double MINOBJ
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["MINOBJ"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 1e+30; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["MINOBJ"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// The getter combines two keys: it returns 1 when SaveCaseMpsOn or
        /// XNLP_CaseSpecificXmpsFilesOn holds the integer 1, and 0 otherwise, including when both
        /// are missing or null.
        /// </summary>
        public int SaveCaseMPS
        {
            get
            {

                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SaveCaseMpsOn"]);
                PimsSetting pimsSetting2 = (PimsSetting)(settingsHash["XNLP_CaseSpecificXmpsFilesOn"]);
                // Worked case: SaveCaseMpsOn null and XNLP_CaseSpecificXmpsFilesOn 1 pass this
                // test through the second operand, and the inner check then returns 1. Each
                // operand repeats its own null checks, so one null setting never blocks reading
                // the other.
                if ((pimsSetting != null && pimsSetting.SettingValue != null) || (pimsSetting2 != null && pimsSetting2.SettingValue != null))
                {
                    // Setting is on
                    if ((pimsSetting != null && pimsSetting.SettingValue != null && (int)pimsSetting.SettingValue == 1) || (pimsSetting2 != null && pimsSetting2.SettingValue != null && (int)pimsSetting2.SettingValue == 1))
                        return 1;
                    else
                        return 0; // Default value 
                }
                else
                    return 0; // Default value
            }
            // Writes only SaveCaseMpsOn. If XNLP_CaseSpecificXmpsFilesOn holds 1, assigning 0 here
            // still reads back as 1.
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SaveCaseMpsOn"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XSLP_BasisIn, not the separately registered BasisIn entry.
        /// </summary>
        public int InputSolution
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_BasisIn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_BasisIn"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XSLP_BasisOut, not the separately registered BasisOut entry.
        /// </summary>
        public int OutputSolution
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_BasisOut"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_BasisOut"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// String view of the SetFile key that returns an empty string when unset.
        /// </summary>
        public string SetFileName
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SetFile"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return pimsSetting.SettingValue.ToString();
                else
                    return "";
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SetFile"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of WSMALL, falling back to 0.0.
        /// </summary>
        public double WSMALL
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["WSMALL"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["WSMALL"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of WLARGE, falling back to 1e30.
        /// </summary>
        public double WLARGE
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["WLARGE"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 1e30; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["WLARGE"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of ADSMALL, falling back to 0.0.
        /// </summary>
        public double ADSMALL
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ADSMALL"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ADSMALL"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Boolean view of the REPLACESMALL key, which is spelled without the AD part of the
        /// property name.
        /// </summary>
        public bool REPLACEADSMALL
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["REPLACESMALL"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["REPLACESMALL"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Int view of ARANGE that returns 30 when unset.
        /// </summary>
        public int ARANGE
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ARANGE"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 30; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ARANGE"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of OutputMpsDatabaseTables. A value of 1 here is one of the conditions that
        /// lets the CreateMPS getter return its stored value.
        /// </summary>
        public int OutputMpsDbTables
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["OutputMpsDatabaseTables"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["OutputMpsDatabaseTables"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Boolean view of XNLP_EnforceRegulatoryBounds.
        /// </summary>
        public bool EnforceRegulatoryBounds
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_EnforceRegulatoryBounds"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_EnforceRegulatoryBounds"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }
        /// <summary>
        /// Int view of XNLP_EM_AOSSolver that returns 2 when unset. No range check is made on
        /// assignment.
        /// </summary>
        public int ExternalModelSolver
        {
            // Returns which AO solver to use
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_EM_AOSSolver"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 2; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_EM_AOSSolver"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// String view of ModelExt. Whatever string is stored is returned as is, with no check
        /// against particular extensions, and xls is returned only when the setting is missing or
        /// null.
        /// </summary>
        public string ExcelOutputExtension
        {
            // Returns "xls" or "xlsx"
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ModelExt"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return pimsSetting.SettingValue.ToString();
                else
                    return "xls"; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ModelExt"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Boolean view of XNLP_UseGOCRInitialization.
        /// </summary>
        public bool UseGOCRInitialization
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_UseGOCRInitialization"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_UseGOCRInitialization"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of XNLP_AllowVPOOLZeroPurchase.
        /// </summary>
        public bool AllowVPOOLZeroPurchase
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_AllowVPOOLZeroPurchase"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_AllowVPOOLZeroPurchase"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// String view of DbInfoUsername that returns an empty string when unset.
        /// </summary>
        public string DbInfoUsername
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DbInfoUsername"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    return pimsSetting.SettingValue.ToString();
                }
                else
                    return "";
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DbInfoUsername"]);
                if (pimsSetting != null)
                {
                    pimsSetting.SettingValue = value;
                }
            }
        }

        /// <summary>
        /// String view of DbInfoDataSource that returns an empty string when unset.
        /// </summary>
        public string DbInfoDataSource
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DbInfoDataSource"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    return pimsSetting.SettingValue.ToString();
                }
                else
                    return "";
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DbInfoDataSource"]);
                if (pimsSetting != null)
                {
                    pimsSetting.SettingValue = value;
                }
            }
        }

        /// <summary>
        /// String view of DbInfoDatabase that returns an empty string when unset.
        /// </summary>
        public string DbInfoDatabase
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DbInfoDatabase"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    return pimsSetting.SettingValue.ToString();
                }
                else
                    return "";
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DbInfoDatabase"]);
                if (pimsSetting != null)
                {
                    pimsSetting.SettingValue = value;
                }
            }
        }

        /// <summary>
        /// Int view of DbInfoDatabaseType that returns 0 when unset.
        /// </summary>
        public int DbInfoDatabaseType
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DbInfoDatabaseType"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DbInfoDatabaseType"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// String view of DbInfoPassword that returns an empty string when unset.
        /// </summary>
        public string DbInfoPassword
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DbInfoPassword"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    return pimsSetting.SettingValue.ToString();
                }
                else
                    return "";
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DbInfoPassword"]);
                if (pimsSetting != null)
                {
                    pimsSetting.SettingValue = value;
                }
            }
        }

        /// <summary>
        /// Boolean view of DbInfoTrustedConnectionOn.
        /// </summary>
        public bool DbInfoTrustedConnectionOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DbInfoTrustedConnectionOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["DbInfoTrustedConnectionOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Unlike the other flag properties, any nonzero stored integer reads as true here. A
        /// stored 2 reads as true, and assigning that true back stores 1.
        /// </summary>
        public bool MarkDuplicateRowsColsAsTableLoadErrors
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["AO_MarkDuplicateRowsColsAsTableLoadErrors"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue != 0)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["AO_MarkDuplicateRowsColsAsTableLoadErrors"]);
                // The 1 or 0 is computed before the null check, but it is only stored when the key
                // exists.
                int valueToInt = 0;
                if (value)
                {
                    valueToInt = 1;
                }
                if (pimsSetting != null)
                    pimsSetting.SettingValue = valueToInt;
            }
        }

        /// <summary>
        /// Int view of XSLP_MaxIterations that returns 0 when unset.
        /// </summary>
        public int MaximumIterations
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_MaxIterations"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_MaxIterations"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XSLP_ObjectiveConvergenceTolerance that returns 0.0 when unset.
        /// </summary>
        public double ObjectiveConvergenceTolerance
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_ObjectiveConvergenceTolerance"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                }
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_ObjectiveConvergenceTolerance"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XSLP_ResidualConvergenceTolerance; the property and key have the same
        /// name.
        /// </summary>
        public double XSLP_ResidualConvergenceTolerance
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_ResidualConvergenceTolerance"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                }
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_ResidualConvergenceTolerance"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XSLP_TraceLevel that returns 0 when unset.
        /// </summary>
        public int XSLP_TraceLevel
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_TraceLevel"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (int)pimsSetting.SettingValue;
                }
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_TraceLevel"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of SubmodelReportValueFilter, falling back to 0.0.
        /// </summary>
        public double SubmodelReportValueFilter
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SubmodelReportValueFilter"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                }
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SubmodelReportValueFilter"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XSLP_InventorySpecBlendsInRecursedPools. It is separate from the XDR key
        /// that the RECINVSP property reads.
        /// </summary>
        public int XSLP_InventorySpecBlendsInRecursedPools
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_InventorySpecBlendsInRecursedPools"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (int)pimsSetting.SettingValue;
                }
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_InventorySpecBlendsInRecursedPools"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XSLP_PGuessOptions that keeps any option number. The XDR_PGuessOptions key,
        /// by contrast, is exposed only as the boolean FillMissingPguessValues.
        /// </summary>
        public int XSLP_PGuessOptions
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_PGuessOptions"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (int)pimsSetting.SettingValue;
                }
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_PGuessOptions"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XSLP_BaseObjectiveFactor, falling back to 0.0.
        /// </summary>
        public double XSLP_BaseObjectiveFactor
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_BaseObjectiveFactor"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                }
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_BaseObjectiveFactor"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XSLP_FeasibilityObjectiveFactor, falling back to 0.0.
        /// </summary>
        public double XSLP_FeasibilityObjectiveFactor
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_FeasibilityObjectiveFactor"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                }
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_FeasibilityObjectiveFactor"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XSLP_TrustRegionAlgorithm that returns 0 when unset.
        /// </summary>
        public int XSLP_TrustRegionAlgorithm
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_TrustRegionAlgorithm"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (int)pimsSetting.SettingValue;
                }
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_TrustRegionAlgorithm"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Returns the raw integer in XSLP_TrustRegionOn rather than a boolean, and 0 when unset.
        /// </summary>
        public int XSLP_TrustRegionOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_TrustRegionOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (int)pimsSetting.SettingValue;
                }
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_TrustRegionOn"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of CreateXlr that returns 0 when unset.
        /// </summary>
        public int CreateXlr
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["CreateXlr"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    return (int)pimsSetting.SettingValue;
                }
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["CreateXlr"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of CreateXLPTCFile that returns 0 when unset.
        /// </summary>
        public int CreateXLPTCFile
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["CreateXLPTCFile"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    return (int)pimsSetting.SettingValue;
                }
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["CreateXLPTCFile"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_MaxLocal. This and the XNLP_MS int properties that follow return 0
        /// when unset and store whatever int is assigned, with no range check.
        /// </summary>
        public int XNLP_MS_MaxLocal
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_MaxLocal"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_MaxLocal"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_MaxSolve.
        /// </summary>
        public int XNLP_MS_MaxSolve
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_MaxSolve"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_MaxSolve"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_PointGen.
        /// </summary>
        public int XNLP_MS_PointGen
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_PointGen"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_PointGen"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_K1, independent of XNLP_MS_K2.
        /// </summary>
        public int XNLP_MS_K1
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_K1"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_K1"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_K2.
        /// </summary>
        public int XNLP_MS_K2
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_K2"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_K2"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_RandomSeed. An unset seed reads as 0, the same as an explicit 0.
        /// </summary>
        public int XNLP_MS_RandomSeed
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_RandomSeed"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_RandomSeed"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_MaxTime. This is an integer setting, unlike the double
        /// XNLP_MaxTimeMSValue.
        /// </summary>
        public int XNLP_MS_MaxTime
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_MaxTime"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_MaxTime"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_MaxTrial.
        /// </summary>
        public int XNLP_MS_MaxTrial
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_MaxTrial"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_MaxTrial"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_MaxSolveNoImp.
        /// </summary>
        public int XNLP_MS_MaxSolveNoImp
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_MaxSolveNoImp"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_MaxSolveNoImp"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_MeritFilter.
        /// </summary>
        public int XNLP_MS_MeritFilter
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_MeritFilter"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_MeritFilter"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_WaitCycle.
        /// </summary>
        public int XNLP_MS_WaitCycle
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_WaitCycle"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_WaitCycle"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_BasinOverlap, registered as an integer even though the related
        /// BasinDecrease is a double.
        /// </summary>
        public int XNLP_MS_BasinOverlap
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_BasinOverlap"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_BasinOverlap"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XNLP_MS_BasinDecrease, falling back to 0.0.
        /// </summary>
        public double XNLP_MS_BasinDecrease
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_BasinDecrease"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_BasinDecrease"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XNLP_MS_DistFactor. The related XNLP_MS_DistFilter is an int.
        /// </summary>
        public double XNLP_MS_DistFactor
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_DistFactor"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_DistFactor"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// The property name capitalizes Hold, but the key is XNLP_MS_ThresholdDecr exactly as
        /// registered, and lookups must use that spelling.
        /// </summary>
        public double XNLP_MS_ThresHoldDecr
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_ThresholdDecr"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_ThresholdDecr"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_CompareAlg. It is paired with the double XNLP_MS_CompareTol below.
        /// </summary>
        public int XNLP_MS_CompareAlg
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_CompareAlg"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_CompareAlg"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_LinearMerit.
        /// </summary>
        public int XNLP_MS_LinearMerit
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_LinearMerit"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_LinearMerit"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_MS_DistFilter.
        /// </summary>
        public int XNLP_MS_DistFilter
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_DistFilter"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_DistFilter"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XNLP_MS_CompareTol, falling back to 0.0.
        /// </summary>
        public double XNLP_MS_CompareTol
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_CompareTol"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MS_CompareTol"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Returns the raw integer in XNLP_GO_MultiProcess_On rather than a boolean.
        /// </summary>
        public int XNLP_GO_MultiProcess_On
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_GO_MultiProcess_On"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_GO_MultiProcess_On"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Returns the stored CreateMPS integer only when all four settings involved have non-null
        /// values and at least one of SaveCaseMpsOn, XNLP_CaseSpecificXmpsFilesOn and
        /// OutputMpsDatabaseTables holds 1. In every other case it returns 0.
        /// </summary>
        public int CreateMPS
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["CreateMPS"]);
                PimsSetting pimsSetting2 = (PimsSetting)(settingsHash["SaveCaseMpsOn"]);
                PimsSetting pimsSetting3 = (PimsSetting)(settingsHash["XNLP_CaseSpecificXmpsFilesOn"]);
                PimsSetting pimsSetting4 = (PimsSetting)(settingsHash["OutputMpsDatabaseTables"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null &&
                    pimsSetting2 != null && pimsSetting2.SettingValue != null &&
                    pimsSetting3 != null && pimsSetting3.SettingValue != null &&
                    pimsSetting4 != null && pimsSetting4.SettingValue != null)
                {
                    // Worked case: CreateMPS 2, SaveCaseMpsOn 0, XNLP_CaseSpecificXmpsFilesOn 0
                    // and OutputMpsDatabaseTables 1 return 2. With all three at 0, the result is 0
                    // whatever CreateMPS holds.
                    if ((int)pimsSetting2.SettingValue == 1 || (int)pimsSetting3.SettingValue == 1 || (int)pimsSetting4.SettingValue == 1)
                    {
                        return (int)pimsSetting.SettingValue;
                    }
                    else
                        return 0;
                }
                else
                    return 0; // Default value
            }
            // Writes only CreateMPS, so reading the property back can still give 0 until one of
            // the three gating settings holds 1.
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["CreateMPS"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_ResolveOn. RelativeResolveTolerance below is stored separately.
        /// </summary>
        public int XNLP_ResolveOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_ResolveOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_ResolveOn"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of RelativeResolveTolerance, falling back to 0.0.
        /// </summary>
        public double RelativeResolveTolerance
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["RelativeResolveTolerance"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["RelativeResolveTolerance"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XSLP_ImposeNonzeroPoolFlows. The related XSLP_MinimumPoolFlow is a separate
        /// double.
        /// </summary>
        public int XSLP_ImposeNonzeroPoolFlows
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_ImposeNonzeroPoolFlows"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_ImposeNonzeroPoolFlows"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XSLP_MinimumPoolFlow, falling back to 0.0.
        /// </summary>
        public double XSLP_MinimumPoolFlow
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_MinimumPoolFlow"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                }
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_MinimumPoolFlow"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XSLP_MaxEpsilonIter that returns 0 when unset.
        /// </summary>
        public int XSLP_MaxEpsilonIter
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_MaxEpsilonIter"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_MaxEpsilonIter"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_InitializationType. XNLP_UseLinearInitialization and
        /// XNLP_UseGOCRInitialization are separate keys.
        /// </summary>
        public int XNLP_InitializationType
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_InitializationType"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_InitializationType"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int switch paired with XNLP_MaxTimeBaseValue. The two are stored independently, and
        /// neither getter consults the other.
        /// </summary>
        public int XNLP_UseMaxTimeBase
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_UseMaxTimeBase"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_UseMaxTimeBase"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XNLP_MaxTimeBaseValue, falling back to 0.0.
        /// </summary>
        public double XNLP_MaxTimeBaseValue
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MaxTimeBaseValue"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MaxTimeBaseValue"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int switch paired with XNLP_MaxTimeMSValue and stored independently of it.
        /// </summary>
        public int XNLP_UseMaxTimeMS
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_UseMaxTimeMS"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_UseMaxTimeMS"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of XNLP_MaxTimeMSValue, falling back to 0.0.
        /// </summary>
        public double XNLP_MaxTimeMSValue
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MaxTimeMSValue"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_MaxTimeMSValue"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XSLP_UsePGUESSForQbar that returns 0 when unset.
        /// </summary>
        public int XSLP_UsePGUESSForQbar
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_UsePGUESSForQbar"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XSLP_UsePGUESSForQbar"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of XNLP_UseLinearInitialization that returns 0 when unset.
        /// </summary>
        public int XNLP_UseLinearInitialization
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_UseLinearInitialization"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_UseLinearInitialization"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of N_OPTCR. It is paired with the N_OPTCA property below, and each falls
        /// back to 0.0.
        /// </summary>
        public double N_OPTCR
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["N_OPTCR"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["N_OPTCR"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Int view of VAROPTCR. The companion VAROPTCRRATIO is a double.
        /// </summary>
        public int VAROPTCR
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["VAROPTCR"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["VAROPTCR"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of VAROPTCRRATIO, falling back to 0.0.
        /// </summary>
        public double VAROPTCRRATIO
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["VAROPTCRRATIO"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["VAROPTCRRATIO"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of N_OPTCA, falling back to 0.0.
        /// </summary>
        public double N_OPTCA
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["N_OPTCA"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["N_OPTCA"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of ZTETA. The other Z entries, apart from ZTCOST, have no property.
        /// </summary>
        public double ZTETA
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ZTETA"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ZTETA"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Double view of ZTCOST, falling back to 0.0.
        /// </summary>
        public double ZTCOST
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ZTCOST"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (double)pimsSetting.SettingValue;
                else
                    return 0.0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ZTCOST"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Boolean view of ESObjFnSectionOn.
        /// </summary>
        public bool ESObjFnSectionOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ESObjFnSectionOn"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["ESObjFnSectionOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of SuppressCaseGenerationWarnings.
        /// </summary>
        public Boolean SuppressCaseGenerationWarnings
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SuppressCaseGenerationWarnings"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SuppressCaseGenerationWarnings"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Boolean view of an integer setting, so a stored 2 reads as false, and assigning that
        /// false back stores 0.
        /// </summary>
        public bool MAXSCALEFACTOR
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["MAXSCALEFACTOR"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                {
                    // Setting is on
                    if ((int)pimsSetting.SettingValue == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false; // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["MAXSCALEFACTOR"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }


        /// <summary>
        /// Double view of BlendSpecReportValueFilter, falling back to 0.0.
        /// </summary>
        public double BlendSpecReportValueFilter
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["BlendSpecReportValueFilter"]);
                if( pimsSetting != null && pimsSetting.SettingValue != null )
                {
                    // Setting is on
                    return (double)pimsSetting.SettingValue;
                }
                else
                    return 0.0;   // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["BlendSpecReportValueFilter"]);
                if( pimsSetting != null )
                    pimsSetting.SettingValue = value;
            }
        }

        /// <summary>
        /// Boolean view of SaveInputToSpreadsheetsOn.
        /// </summary>
        public bool SaveInputToSpreadsheetsOn
        {
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SaveInputToSpreadsheetsOn"]);
                if( pimsSetting != null && pimsSetting.SettingValue != null )
                {
                    // Setting is on
                    if( (int)pimsSetting.SettingValue == 1 )
                        return true; 
                    else
                        return false; 
                }
                else
                    return false;  // Off by default
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["SaveInputToSpreadsheetsOn"]);
                if (pimsSetting != null)
                {
                    if (value)
                        pimsSetting.SettingValue = 1;
                    else
                        pimsSetting.SettingValue = 0;
                }
            }
        }

        /// <summary>
        /// Int view of XNLP_SCDModelOption that returns 0 when unset. No range check is made on
        /// assignment.
        /// </summary>
        public int SCDModelOption
        {
            // Returns which SCD Model Option to use
            get
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_SCDModelOption"]);
                if (pimsSetting != null && pimsSetting.SettingValue != null)
                    return (int)pimsSetting.SettingValue;
                else
                    return 0; // Default value
            }
            set
            {
                PimsSetting pimsSetting = (PimsSetting)(settingsHash["XNLP_SCDModelOption"]);
                if (pimsSetting != null)
                    pimsSetting.SettingValue = value;
            }
        }



        #endregion
        #region IEnumerable Members

        /// <summary>
        /// Enumerates the PimsSetting objects themselves, not name/value pairs, in Hashtable order.
        /// Changing a SettingValue during enumeration is allowed, but AddSetting or Clear makes the
        /// enumerator throw InvalidOperationException on its next step.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return settingsHash.Values.GetEnumerator();
        }
        #endregion

    }

}
