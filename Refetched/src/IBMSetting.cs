/*
 * Declares the dual COM interface that BMSettingClass implements, so callers can bind either
 * through the vtable or through IDispatch using DispIds 1 to 10. Under ComImport the declaration
 * order sets the vtable slots. Reordering, inserting or removing members here would send
 * early-bound calls to the wrong native method. DispIds and marshaling must match BMSettingClass
 * exactly.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Refetched
{
    [ComImport]
    [Guid("B3829CBE-EE2D-8DFA-E8A9-4EAD3900AB35")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IBMSetting
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetCountDown([In] byte byTime);

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCountDown(out byte pbyTime);

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetStartupByIndex([In] ushort wIndex);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void SetStartupByName([In] ref byte pbyName);

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetHideStartupByIndex([In] ushort wIndex);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetHideStartupByName([In] ref byte pbyName);

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetOsNameByIndex([In] ushort wIndex, [MarshalAs(UnmanagedType.BStr)] out string bstrOsName);

        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetOsGuidByIndex([In] ushort wIndex, [MarshalAs(UnmanagedType.BStr)] out string bstrOsGuid);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void GetOsPwdByIndex([In] ushort wIndex, [MarshalAs(UnmanagedType.BStr)] out string bstrOsPwd);

        /// <summary>
        /// The count is a ushort, the same type as the index the ByIndex getters take, so both are
        /// limited to 0 to 65535.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void GetOsCounts(out ushort lpwCounts);
    }
}
