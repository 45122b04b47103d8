namespace SmartRecoveryNet.Exceptions
{
    /// <summary>
    /// RefetNetException class derived from Exception where:
    /// <para>
    /// * Null recovery type
    /// </para>
    /// </summary>
    public class RefetNetExceptionInvalidNullReAutoType : System.Exception
    {
        /// <summary>
        /// RefetNetExceptionInvalidNullReAutoType instantiates RefetNetException with an empty message.
        /// </summary>
        public RefetNetExceptionInvalidNullReAutoType()
        {
        }
    }
}
