/*
 * Declares a COM-visible view interface for showing, closing, refreshing and parenting a window
 * and for driving a table grid: loading a model's table, changing selection, printing, finding
 * values and handling command keys. It derives only from IUnknown, so clients bind through the
 * vtable and member order fixes each slot.
 */
using System;
using System.Runtime.InteropServices;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Delegates
{
    [Guid("67d8582e-152c-4fd9-81d7-2457037ad3f7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IView
    {
        void Show();
        void Close();
        void Refresh();
        /// <summary>
        /// With no MarshalAs, this Boolean return uses the COM default VARIANT_BOOL, whereas
        /// bMatchCase is marshalled as a 4-byte BOOL.
        /// </summary>
        Boolean IsVisible();

        IntPtr SetParent(IntPtr parent);
        void LoadSelectedModelTable([MarshalAs(UnmanagedType.BStr)] string modelName);
        void TableGridSelectionChange([MarshalAs(UnmanagedType.BStr)] string gridTableName);
        void PrintTable([MarshalAs(UnmanagedType.BStr)] string gridTableName);
        void PreviewPrintTable([MarshalAs(UnmanagedType.BStr)] string gridTableName);
        void SetupPrint();
        void ShowMaterial();
        void ShowSubmodel();
        void ShowQuality();
        void ShowUtility();
        void ShowCapacity();
        void TableGridFind([MarshalAs(UnmanagedType.BStr)] string strFindValue, [MarshalAs(UnmanagedType.Bool)] bool bMatchCase);
        void ProcessCommandKeys(int cmd);
    }
}
