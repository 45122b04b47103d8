/*
 * Declares the dual interface behind FolderSynItemClass with DispIds 50 to 53, where declaration
 * order fixes the vtable slots. The timer uses FOLDER_SYNC_TIMER and the filter uses
 * DOC_TYPE_SYNC. Enums cross as their int values, so any new enum member must match the native
 * numbering.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Refetched
{
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [ComImport]
    [Guid("2F230B4C-FCAC-4B1D-ADAA-4A5177008A89")]
    public interface IFolderSynItem
    {
        [DispId(50)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        FOLDER_SYNC_TIMER GetSynTimer();

        [DispId(51)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetSynTimer([In] FOLDER_SYNC_TIMER newVal);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(52)]
        void SetDocTypeSync([In] DOC_TYPE_SYNC SyncType, [In, MarshalAs(UnmanagedType.BStr)] string DocType);

        [DispId(53)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDocTypeSync([In, Out] ref DOC_TYPE_SYNC SyncType);
    }
}
