/*
 * Creates a native folder-sync item by GUID and forwards each extern call through IFolderSynItem
 * by DispId. The item holds a timer mode and a document-type filter. SetDocTypeSync stores a mode
 * together with a type string. GetDocTypeSync returns that string and passes the mode both in and
 * out through its ref argument.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 0108

namespace Refetched
{
	[Guid("AD107126-B980-4971-AFE9-9582EACE512F")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class FolderSynItemClass : IFolderSynItem, FolderSynItem
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(50)]
		public virtual extern FOLDER_SYNC_TIMER GetSynTimer();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(51)]
		public virtual extern void SetSynTimer([In] FOLDER_SYNC_TIMER newVal);

		[DispId(52)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetDocTypeSync([In] DOC_TYPE_SYNC SyncType, [In, MarshalAs(UnmanagedType.BStr)] string DocType);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(53)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetDocTypeSync([In, Out] ref DOC_TYPE_SYNC SyncType);
	}
}
