using System.Runtime.InteropServices;

namespace Refetched
{
    /// <summary>
    /// One row of RePoint; the key is what the Query methods, Recover, Delete and Save take.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct REF_REPOINT
    {
        public int key;
    }
}
