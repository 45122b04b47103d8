namespace SmartRecoveryNet.Exceptions
{
    /// <summary>
    /// RefetNetException class derived from Exception where:
    /// <para>
    /// * Login Failed
    /// </para>
    /// </summary>
    public class RefetNetExceptionLoginFailed : System.Exception
    {
        /// <summary>
        /// RefetNetExceptionLoginFailed instantiates RefetNetException with an empty message.
        /// </summary>
        public RefetNetExceptionLoginFailed()
        {
        }
    }
}
