/*
 * Mirrors INewMGMessageEvent under a separate Guid and adds an out bool bCancel to each of its
 * three methods, marshalled as a 4-byte Win32 BOOL, so the receiver can pass a cancel request back
 * to the caller. The signatures match NotifyMessage2Delegate, NotifyErrorAssistant2Delegate and
 * AddNewLine2Delegate.
 */
using System;
using System.Runtime.InteropServices;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Delegates
{
        [Guid("C3F815E4-8AB4-4C5A-89CE-BE1F2C320DB7")]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        [ComVisible(true)]
    public interface INewMGMessageEvent2
    {
        /// <summary>
        /// Because bCancel is an out parameter, a .NET implementer must assign it on every return
        /// path, even when no cancel is wanted.
        /// </summary>
        void NotifyMessage2(int status, [MarshalAs(UnmanagedType.BStr)] string strMessage, [MarshalAs(UnmanagedType.Bool)] out bool bCancel);
        void NotifyErrorAssistant2([MarshalAs(UnmanagedType.BStr)] string strErrorCode, [MarshalAs(UnmanagedType.BStr)] string strErrorMsg, int nTableCount,
                                  [MarshalAs(UnmanagedType.BStr)] string strTableArray, [MarshalAs(UnmanagedType.BStr)] string strErrorRow, [MarshalAs(UnmanagedType.BStr)] string strErrorCol,
                                  [MarshalAs(UnmanagedType.BStr)] string strCurModel, int nCurModelType, [MarshalAs(UnmanagedType.Bool)] out bool bCancel);
        void AddNewLine2([MarshalAs(UnmanagedType.Bool)] out bool bCancel);
    }
}
