using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Refetched
{
    /// <summary>
    /// Dual interface for configuration; its DispIds leave a gap (57 and 58), and these numbers must
    /// stay matched to ConfigurationClass.
    /// </summary>
    [ComImport]
    [Guid("8271981F-DB6A-49E7-9A18-B15109816936")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IConfiguration
    {
        [DispId(50)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetRemode([In] REF_CONF_RM mode, [Optional, In, MarshalAs(UnmanagedType.Struct)] object vDays);

        /// <summary>
        /// Besides the out parameters it returns an int; SetAutoParam also takes minutes, which
        /// this does not return.
        /// </summary>
        [DispId(51)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetAutoParam(out ReAutoType ptype, out int pnDays, out int pnTimeHour);

        [DispId(52)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetAutoParam([In] ReAutoType type, [In] int nDays, [In] int nTimeHour, [In] int nTimeMinutes);

        /// <summary>
        /// How many recovery points the edition keeps, the baseline included.
        /// </summary>
        [DispId(53)]
        int MaxRpCount { [DispId(53)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// The administrator password; it can be set, not read back.
        /// </summary>
        [DispId(54)]
        string Password { [DispId(54)] [MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(55)]
        REF_CONF_RM Remode { [DispId(55)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Percentage of free space on the protected partitions below which the user is warned.
        /// </summary>
        [DispId(56)]
        int ProtectAreaWarningScale { [DispId(56)] [MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(56)] [MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }

        [DispId(59)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddDosKey([In] int nFunction, [In] bool vbCheckPwd, [In] int nKey, [Optional, In] int nStateKey);

        [DispId(60)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DelDosKey([In] int nIndex);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61)]
        void GetDosKey([In] int nIndex, out int pFunction, out int pKey, out int pStateKey, out bool pCheckPwd);
    }
}
