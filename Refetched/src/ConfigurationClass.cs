/*
 * Creates the native configuration object by GUID and forwards each extern call to it through
 * IConfiguration by DispId. The remode value is written through SetRemode and read back through
 * the Remode property. Auto parameters and the warning scale are also reached through paired
 * getters and setters. DOS keys are added from a function, key, optional state key and password
 * flag, then read or deleted by index.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 0108

namespace Refetched
{
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[Guid("62AEED70-CC44-4C6A-A33E-BB018FD06B4F")]
	[ComImport]
	public class ConfigurationClass : IConfiguration, Configuration
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(50)]
		public virtual extern void SetRemode([In] REF_CONF_RM mode, [Optional, In, MarshalAs(UnmanagedType.Struct)] object vDays);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(51)]
		public virtual extern int GetAutoParam(out ReAutoType ptype, out int pnDays, out int pnTimeHour);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(52)]
		public virtual extern void SetAutoParam([In] ReAutoType type, [In] int nDays, [In] int nTimeHour, [In] int nTimeMinutes);

		[DispId(53)]
		public virtual extern int MaxRpCount { [DispId(53)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

		[DispId(54)]
		public virtual extern string Password { [DispId(54)] [MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(55)]
		public virtual extern REF_CONF_RM Remode { [DispId(55)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

		[DispId(56)]
		public virtual extern int ProtectAreaWarningScale { [DispId(56)] [MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(56)] [MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(59)]
		public virtual extern void AddDosKey([In] int nFunction, [In] bool vbCheckPwd, [In] int nKey, [Optional, In] int nStateKey);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(60)]
		public virtual extern void DelDosKey([In] int nIndex);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(61)]
		public virtual extern void GetDosKey([In] int nIndex, out int pFunction, out int pKey, out int pStateKey, out bool pCheckPwd);
	}
}
