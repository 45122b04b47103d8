namespace SmartRecoveryNet.Exceptions
{
    /// <summary>
    /// RefetNetException class derived from Exception where:
    /// <para>
    /// * Refet not registered
    /// </para>
    /// </summary>
    public class RefetNetExceptionNotRegistered : System.Exception
    {
        /// <summary>
        /// RefetNetExceptionNotRegistered instantiates RefetNetException with an empty message.
        /// </summary>
        public RefetNetExceptionNotRegistered()
        {
        }
    }
}
