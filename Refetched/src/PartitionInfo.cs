using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Refetched
{
    /// <summary>
    /// The partition table as IRefetch.PartInfo hands it out: IPartitionInfo's values by index,
    /// with the row count and each row's drive letter.
    /// </summary>
    [ComImport]
    [Guid("C6119942-A20F-4378-B1C6-0D164EDA2CE7")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface PartitionInfo : IPartitionInfo
    {
        [DispId(1)]
        int Count { [DispId(1)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_Drive([In] int nIndex);
    }
}
