using System.Runtime.InteropServices;

namespace SmartRecoveryNet.Exceptions
{
    /// <summary>
    /// RefetNetException class derived from Exception where:
    /// <para>
    /// * Refet snapshot not found
    /// </para>
    /// </summary>
    public class RefetNetExceptionSnapshotNotFound : System.Exception
    {
        /// <summary>
        /// Instantiates RefetNetExceptionSnapshotNotFound with the COM Exception and snapshot name.
        /// </summary>
        /// <param name="comException">The COM Exception.</param>
        /// <param name="rpName">The snapshot name.</param>
        public RefetNetExceptionSnapshotNotFound(COMException comException, string rpName) :
            base("Snapshot not found: " + rpName, comException)
        {
        }

        /// <summary>
        /// RefetNetExceptionSnapshotNotFound instantiates RefetNetException with an empty message.
        /// </summary>
        public RefetNetExceptionSnapshotNotFound()
        {
        }
    }
}
