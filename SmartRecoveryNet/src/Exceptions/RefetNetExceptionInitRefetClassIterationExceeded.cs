namespace SmartRecoveryNet.Exceptions
{
    /// <summary>
    /// RefetNetException class derived from Exception where:
    /// <para>
    /// * Init Refet class iteration exceeded
    /// </para>
    /// </summary>
    public class RefetNetExceptionInitRefetClassIterationExceeded : System.Exception
    {
        /// <summary>
        /// RefetNetExceptionInitRefetClassIterationExceeded instantiates RefetNetException with an empty message.
        /// </summary>
        public RefetNetExceptionInitRefetClassIterationExceeded()
        {
        }
    }
}
