/*
 * Declares an internal exception type whose four constructors each pass their arguments unchanged
 * to the PublishException2 base.
 */
namespace Dalronia.Publisher.Errors
{
	using System;
	using System.Runtime.Serialization;

	[Serializable()]
	internal class PublishingException: PublishException2
	{
		#region [声明]
		public PublishingException()
			: base()
		{ }

		public PublishingException(string message)
			: base(message)
		{ }

		public PublishingException(string message, Exception innerException)
			: base(message, innerException)
		{ }

		/// <summary>
		/// Used when a serialized instance is rebuilt from its stored data.
		/// </summary>
		public PublishingException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
		#endregion
	}
}
