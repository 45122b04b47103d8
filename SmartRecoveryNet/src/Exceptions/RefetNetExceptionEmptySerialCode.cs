namespace SmartRecoveryNet.Exceptions
{
    /// <summary>
    /// RefetNetException class derived from Exception where:
    /// <para>
    /// * Serial code null or empty
    /// </para>
    /// </summary>
    public class RefetNetExceptionEmptySerialCode : System.Exception
    {
        /// <summary>
        /// RefetNetExceptionEmptySerialCode instantiates RefetNetException with an empty message.
        /// </summary>
        public RefetNetExceptionEmptySerialCode()
        {
        }
    }
}
