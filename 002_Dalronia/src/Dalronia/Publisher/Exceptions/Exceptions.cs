/*
 * Defines the publisher's exceptions: a base type over ApplicationException and two internal
 * subtypes, one for failing to create a destination and one for failing to open a source, each
 * forwarding a message, an inner exception or serialization data to its base.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace Dalronia.Publisher.Exceptions
{
	[Serializable]
	class PublisherException : System.ApplicationException
	{
		public PublisherException()
		{ }

		public PublisherException(String message)
			: base(message)
		{ }

		public PublisherException(String message, Exception inner)
			: base(message, inner)
		{ }

		/// <summary>
		/// Rebuilds the exception from serialized data, and the subtypes' matching constructors
		/// pass their data through here.
		/// </summary>
		protected PublisherException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	/// A catch of PublisherException also takes this type and SourceOpenException.
	/// </summary>
	internal class DestinationCreateException : PublisherException
	{
		public DestinationCreateException()
		{ }

		public DestinationCreateException(String message)
			: base(message)
		{ }

		public DestinationCreateException(String message, Exception inner)
			: base(message, inner)
		{ }

		public DestinationCreateException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	internal class SourceOpenException : PublisherException
	{
		public SourceOpenException()
		{ }

		public SourceOpenException(String message)
			: base(message)
		{ }

		public SourceOpenException(String message, Exception inner)
			: base(message, inner)
		{ }

		public SourceOpenException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}
}
