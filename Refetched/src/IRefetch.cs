using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Refetched
{
    /// <summary>
    /// Dual interface of the recovery module, fetched through OutProcSite by this GUID. Every key
    /// is a recovery point key: 0 is the baseline, and -1 lets the module choose.
    /// </summary>
    [ComImport]
    [Guid("8F90F91E-1FBE-47C8-8F36-711949D71F2E")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IRefetch
    {
        [DispId(1)]
        Configuration Configuration { [DispId(1)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(2)]
        PartitionInfo PartInfo { [DispId(2)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(3)]
        RePoint RecoveryPoint { [DispId(3)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(4)]
        REF_STATE State { [DispId(4)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(5)]
        REF_TRIAL Trial { [DispId(5)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Unregistered: the trial text ("... in N days"). Registered: "label:value" lines for the
        /// licence count, the organisation and the start date.
        /// </summary>
        [DispId(6)]
        string RegisterInfo { [DispId(6)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(7)]
        string VersionInfo { [DispId(7)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(50)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool CheckPassword([In, MarshalAs(UnmanagedType.BStr)] string bstrPassword);

        [DispId(51)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Register([In, MarshalAs(UnmanagedType.BStr)] string bstrOrgName, [In, MarshalAs(UnmanagedType.BStr)] string bstrSerialCode);

        [DispId(52)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Uninstall([In] int nKey, [In] bool bRestart);

        [DispId(53)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Delete([In] int nKey, [In] bool bRestart);

        [DispId(54)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Recover([In] int nKey, [In] bool bRestart);

        [DispId(55)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Save([In] REF_ACTION action, [In, MarshalAs(UnmanagedType.BStr)] string bstrName, [In, MarshalAs(UnmanagedType.BStr)] string bstrDetail, [In] int nKey, [In] bool bRestart);

        /// <summary>
        /// Save with an option word in place of the restart flag (see RefetNet.TakeSnapshotEx).
        /// </summary>
        [DispId(56)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SaveEx([In] REF_ACTION action, [In, MarshalAs(UnmanagedType.BStr)] string bstrName, [In, MarshalAs(UnmanagedType.BStr)] string bstrDetail, [In] int nKey, [In] uint nOption);
    }
}
