using System.Runtime.InteropServices;

namespace Refetched
{
    /// <summary>
    /// Coclass interface for folder synchronisation management: it adds nothing to IFolderSyn, and creating it makes a
    /// FolderSynClass.
    /// </summary>
    [ComImport]
    [Guid("25BBCAB1-8319-4486-A99E-6D778525182C")]
    [CoClass(typeof(FolderSynClass))]
    public interface FolderSyn : IFolderSyn
    {
    }
}
