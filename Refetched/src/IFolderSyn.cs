/*
 * Declares the dual interface behind FolderSynClass, callable through the vtable or through
 * IDispatch with DispIds 50 to 53. Declaration order fixes the vtable slots, so members must keep
 * their order. CreateItem and SaveItem pass items as interface pointers, while RemoveItem and
 * SyncItem pass a VARIANT.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Refetched
{
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [ComImport]
    [Guid("25BBCAB1-8319-4486-A99E-6D778525182C")]
    public interface IFolderSyn
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(50)]
        FolderSynItem CreateItem([In, MarshalAs(UnmanagedType.BStr)] string bstrName);

        [DispId(51)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveItem([In, MarshalAs(UnmanagedType.Struct)] object vItem);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(52)]
        void SyncItem([In, MarshalAs(UnmanagedType.Struct)] object vItem);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(53)]
        void SaveItem([In, MarshalAs(UnmanagedType.Interface)] FolderSynItem pVal);
    }
}
