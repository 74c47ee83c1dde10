/*
 * SecurityException subtype that always passes "ConfirmTokenError" to its base constructor.
 */
namespace System.Securities
{
    public class ConfirmTokenErrorException : SecurityException
    {
        public ConfirmTokenErrorException()
            : base("ConfirmTokenError")
        {
        }
    }
}
