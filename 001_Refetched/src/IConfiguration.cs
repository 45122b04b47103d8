using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Refetched
{
    /// <summary>
    /// Dual interface for configuration; its DispIds leave gaps (52 to 59), and these numbers must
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
