using System.Runtime.InteropServices;

namespace Refetched
{
    /// <summary>
    /// Coclass interface for a single synchronisation item: it adds nothing to IFolderSynItem, and creating it makes a
    /// FolderSynItemClass.
    /// </summary>
    [ComImport]
    [Guid("2F230B4C-FCAC-4B1D-ADAA-4A5177008A89")]
    [CoClass(typeof(FolderSynItemClass))]
    public interface FolderSynItem : IFolderSynItem
    {
    }
}
