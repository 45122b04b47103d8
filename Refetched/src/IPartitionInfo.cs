/*
 * Declares a dual interface whose getters each take an int index and return a volume string, a
 * file system string, total and used capacity as doubles, or a protected flag. Refresh sits at
 * DispId 50, apart from the getters at 3 to 7. Declaration order fixes the vtable slots, and which
 * indexes are valid is decided by the native object.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Refetched
{
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [ComImport]
    [Guid("8502F2A5-F3D6-4EED-BC32-29EF8593098D")]
    public interface IPartitionInfo
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string get_Volume([In] int nIndex);

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_Fs([In] int nIndex);

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        double get_TotalCapacity([In] int nIndex);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        double get_UsedCapacity([In] int nIndex);

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool get_Protected([In] int nIndex);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(50)]
        void Refresh();
    }
}
