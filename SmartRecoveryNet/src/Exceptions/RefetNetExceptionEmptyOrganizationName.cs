namespace SmartRecoveryNet.Exceptions
{
    /// <summary>
    /// RefetNetException class derived from Exception where:
    /// <para>
    /// * Organization name null or empty
    /// </para>
    /// </summary>
    public class RefetNetExceptionEmptyOrganizationName : System.Exception
    {
        /// <summary>
        /// RefetNetExceptionEmptyOrganizationName instantiates RefetNetException with an empty message.
        /// </summary>
        public RefetNetExceptionEmptyOrganizationName()
        {
        }
    }
}
