/*
 * Declares a COM-visible, late-bound (IDispatch) interface through which a COM client opens and
 * closes a form, loads data and cases, validates, generates and processes cases, and reads back
 * model info, table data and lists. Strings cross as BSTRs and arrays as SAFEARRAYs of VT_I4,
 * VT_BSTR or VT_R8. Results come back through ref parameters such as error flags, case-number
 * arrays and string arrays.
 */
using System.Runtime.InteropServices;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Delegates
{
	/// <summary>
	/// The fixed Guid and the member signatures are the contract COM clients bind to, so renaming,
	/// retyping or removing members affects existing callers.
	/// </summary>
	[Guid("98D74DEB-0A3A-46d1-8E08-A4027D3763CB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface INewMG
    {
        bool Automation { get; set; }

        /// <summary>
        /// Only bShowForm is explicitly marshalled as a 4-byte Win32 BOOL. Bool parameters in this
        /// interface without MarshalAs use the COM default, VARIANT_BOOL.
        /// </summary>
        void LaunchForm([MarshalAs(UnmanagedType.BStr)] string inModelName, [MarshalAs(UnmanagedType.BStr)] string inFullModelPath, [MarshalAs(UnmanagedType.Bool)] bool bShowForm);

        void CloseForm();

        /// <summary>
        /// nCases travels both ways as a VT_I4 SAFEARRAY, so the implementation may hand back a
        /// different array. bLoadError is likewise set for the caller to read after the call.
        /// </summary>
        void LoadData([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] nCases, ref bool bLoadError, bool bReloadAll);

        /// <summary>
        /// strCaseFiles and strCaseSheets are inputs only. nCases and bLoadError come back by
        /// reference, as in LoadData.
        /// </summary>
        void LoadCases(bool bReloadAll, bool settingMarkDuplicateRowsColsAsErrors, [MarshalAs(UnmanagedType.BStr)] string strSetFile,
                        [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] string[] strCaseFiles,
                        [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] string[] strCaseSheets,
                        [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] nCases, ref bool bLoadError);
        
        /// <summary>
        /// Fills seventeen arrays whose slot numbers and intended types are noted beside each
        /// parameter. The slots noted as bool travel as VT_I4 integers, so callers read them as
        /// numbers rather than as COM booleans. modelName also comes back by reference as a BSTR.
        /// </summary>
        void GetBasicModelInfo([MarshalAs(UnmanagedType.BStr)] ref string modelName,
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] ref string[] title,       //0 string
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] number,           //1 long index
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] loadSol,          //2 bool
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] loadXlp,          //3 bool
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] saveSol,          //4 bool
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] saveXlp,          //5 bool
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] modifies,         //6 long
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] ref string[] period,      //7 string
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] generate,         //8 long
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] generateKeyword,  //9 long
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] fbrKeyword,        //10 long
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] expertKeyword,    //11 long
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] settingOffset,    //12 long
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] ref string[] settingName, //13 string
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] ref string[] settingText, //14 string
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_R8)] ref double[] settingValue, //15 double
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] ref string[] tableXML);    //16 string
        
        /// <summary>
        /// bValidateError and strNewTables are outputs by reference, while strLogName is an input
        /// BSTR.
        /// </summary>
        void ValidateModel(bool bCreateLog, bool bShowLog, [MarshalAs(UnmanagedType.BStr)] string strLogName,
                          ref bool bValidateError,
                          [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] ref string[] strNewTables);

        /// <summary>
        /// strModelGen is an input only, and the outcome comes back through bGenerateError.
        /// </summary>
        void GenerateModel([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] string[] strModelGen, int nSolution, ref bool bGenerateError);

        /// <summary>
        /// Takes the case numbers and flags by value and returns the error flag, new table names
        /// and nGeneraedCases by reference. Unlike in LoadData, nCases is not ref here, so the
        /// caller's array is not replaced.
        /// </summary>
        void ProcessCases([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] int[] nCases,
                         [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] string[] strModelGen,
                         int nSolution, bool bValidateOnly, bool bGenerate, bool bSolve, bool bApplyPenalties,
                          ref bool bProcessError,
                          [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] ref string[] strNewTables,
                          [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] ref int[] nGeneraedCases
                          );
        /// <summary>
        /// strArray is a two-dimensional SAFEARRAY of BSTRs. Its row and column counts are returned
        /// in nRow and nCol, both marshalled as 4-byte integers.
        /// </summary>
        void GetTableData([MarshalAs(UnmanagedType.BStr)] string strTableName, [MarshalAs(UnmanagedType.I4)] int nCase,
                           [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] ref string[,] strArray,
                           [MarshalAs(UnmanagedType.I4)] ref int nRow,
                           [MarshalAs(UnmanagedType.I4)] ref int nCol);

        /// <summary>
        /// Returns a one-dimensional string list and the count nData, both by reference, for the
        /// given strData argument.
        /// </summary>
        void GetModelListData([MarshalAs(UnmanagedType.BStr)] string strData,
                               [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] ref string[] strList,
                               [MarshalAs(UnmanagedType.I4)] ref int nData);

        void DestroyXLPObject();
    }
}
