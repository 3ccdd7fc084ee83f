/*
 * Declares an internal exception type whose three constructors only pass an optional message and
 * inner exception to System.Exception, adding no state.
 */
namespace Core.Failures
{
    internal class FailureException : System.Exception
    {
        public FailureException()
        {
        }
        public FailureException(string message)
            : base(message)
        {
        }
        public FailureException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
