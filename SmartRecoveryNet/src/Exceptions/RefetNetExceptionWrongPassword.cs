namespace SmartRecoveryNet.Exceptions
{
    /// <summary>
    /// RefetNetException class derived from Exception where:
    /// <para>
    /// * Wrong Password
    /// </para>
    /// </summary>
    public class RefetNetExceptionWrongPassword : System.Exception
    {
        /// <summary>
        /// RefetNetExceptionWrongPassword instantiates RefetNetException with an empty message.
        /// </summary>
        public RefetNetExceptionWrongPassword()
        {
        }
    }
}
