/*
 * Declares a COM-visible IDispatch callback interface for status messages, error details and line
 * breaks. Its three methods take the same parameters as NotifyMessageDelegate,
 * NotifyErrorAssistantDelegate and AddNewLineDelegate, and none of them passes anything back to
 * the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Delegates
{
        [Guid("475C7FD8-DDE9-42a2-BF89-77E467472EC5")]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(true)]
    public interface INewMGMessageEvent
    {
        void NotifyMessage(int status, [MarshalAs(UnmanagedType.BStr)] string strMessage);
        /// <summary>
        /// Every string argument crosses as a BSTR, while nTableCount and nCurModelType are plain
        /// 32-bit integers.
        /// </summary>
        void NotifyErrorAssistant([MarshalAs(UnmanagedType.BStr)] string strErrorCode, [MarshalAs(UnmanagedType.BStr)] string strErrorMsg, int nTableCount,
                                  [MarshalAs(UnmanagedType.BStr)] string strTableArray, [MarshalAs(UnmanagedType.BStr)] string strErrorRow, [MarshalAs(UnmanagedType.BStr)] string strErrorCol,
                                  [MarshalAs(UnmanagedType.BStr)] string strCurModel, int nCurModelType);
        void AddNewLine();
    }
}
