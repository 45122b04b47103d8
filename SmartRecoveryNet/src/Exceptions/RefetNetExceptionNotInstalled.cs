namespace SmartRecoveryNet.Exceptions
{
    /// <summary>
    /// RefetNetException class derived from Exception where:
    /// <para>
    /// * Refet or RefetNet not installed
    /// </para>
    /// </summary>
    public class RefetNetExceptionNotInstalled : System.Exception
    {
        /// <summary>
        /// RefetNetExceptionNotInstalled instantiates RefetNetException with an empty message.
        /// </summary>
        public RefetNetExceptionNotInstalled()
        {
        }
    }
}
