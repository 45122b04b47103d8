/*
 * Creates the native folder-sync object by GUID and forwards each extern call through IFolderSyn
 * by DispId. CreateItem hands out a FolderSynItem for a name, which can be configured and then
 * passed back to SaveItem. RemoveItem and SyncItem take a VARIANT, so the native side decides
 * which kinds of argument it accepts.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 0108

namespace Refetched
{
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[Guid("06FF878D-1FD8-469C-8576-8F05BD4BCF7E")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport]
	public class FolderSynClass : IFolderSyn, FolderSyn
	{
		[DispId(50)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern FolderSynItem CreateItem([In, MarshalAs(UnmanagedType.BStr)] string bstrName);

		[DispId(51)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void RemoveItem([In, MarshalAs(UnmanagedType.Struct)] object vItem);

		[DispId(52)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SyncItem([In, MarshalAs(UnmanagedType.Struct)] object vItem);

		[DispId(53)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SaveItem([In, MarshalAs(UnmanagedType.Interface)] FolderSynItem pVal);
	}
}
