using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Refetched
{
    /// <summary>
    /// Dual interface for the recovery points. The indexer takes a row from 0 to Count - 1; every
    /// other member takes a point's key, which need not equal its row.
    /// </summary>
    [ComImport]
    [Guid("A7032AC3-7ECE-4C78-B7EC-82CC8B55E58C")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface RePoint
    {
        [DispId(1)]
        int Count { [DispId(1)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(0)]
        REF_REPOINT this[[In] int nIndex] { [DispId(0)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(2)]
        int CurrentRp { [DispId(2)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(50)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string QueryName([In] int nKey);

        [DispId(51)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string QueryDetail([In] int nKey);

        /// <summary>
        /// The date comes back as text in the current culture's format.
        /// </summary>
        [DispId(52)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string QueryDate([In] int nKey);

        [DispId(53)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetName([In] int nKey, [In, MarshalAs(UnmanagedType.BStr)] string bstrName);

        /// <summary>
        /// Returns the key of the point with this name.
        /// </summary>
        [DispId(54)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int Find([In, MarshalAs(UnmanagedType.BStr)] string bstrName);
    }
}
