/*
 * Binds to a native COM class by its GUID. Every method is an extern InternalCall, so the runtime
 * forwards each call to the native object through IBMSetting, matched by DispId. The members set
 * and read a countdown byte and choose a startup or hidden startup entry by index or by name.
 * Others read a name, GUID or password string for an index, plus a count. Marshaling attributes
 * here must stay identical to IBMSetting.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 0108

namespace Refetched
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("DA8E9C4E-B52D-A68A-B3D2-E4AE592B3BE5")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ComImport]
	public class BMSettingClass : IBMSetting, BMSetting
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		public virtual extern void SetCountDown([In] byte byTime);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		public virtual extern void GetCountDown(out byte pbyTime);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		public virtual extern void SetStartupByIndex([In] ushort wIndex);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		public virtual extern void SetStartupByName([In] ref byte pbyName);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		public virtual extern void SetHideStartupByIndex([In] ushort wIndex);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		public virtual extern void SetHideStartupByName([In] ref byte pbyName);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		public virtual extern void GetOsNameByIndex([In] ushort wIndex, [MarshalAs(UnmanagedType.BStr)] out string bstrOsName);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(8)]
		public virtual extern void GetOsGuidByIndex([In] ushort wIndex, [MarshalAs(UnmanagedType.BStr)] out string bstrOsGuid);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(9)]
		public virtual extern void GetOsPwdByIndex([In] ushort wIndex, [MarshalAs(UnmanagedType.BStr)] out string bstrOsPwd);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(10)]
		public virtual extern void GetOsCounts(out ushort lpwCounts);
	}
}
