/*
 * Exception type derived from PublisherException with the four usual constructors, including the
 * serialization one, each passing its arguments straight to the base class.
 */
namespace Dalronia.Publisher.Exceptions
{
	public class SourceOpenException : PublisherException
	{
		public SourceOpenException()
		{
		}
		public SourceOpenException(string message):base(message)
		{
		}
		public SourceOpenException(string message, System.Exception innerException):base(message, innerException)
		{
		}
		public SourceOpenException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context):base(info, context)
		{
		}
	}
}
