/*
 * Declares a serializable exception for the GZip namespace that derives from
 * System.ApplicationException through an alias and passes each constructor through to the base.
 */
using System;
using System.Runtime.Serialization;
using BaseApplicationException = System.ApplicationException;
#region Using section
using System;
using System.Runtime.Serialization.Formatters;
#endregion

namespace Dalronia.Compression.GZip
{
	[Serializable]
	public class AppException : BaseApplicationException
	{
		// This is needed for serialization.
		protected AppException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public AppException() { }
		public AppException(string message) : base(message) { }
		/// <summary>
		/// Keeps the causing exception as InnerException, so callers can still reach the underlying
		/// failure.
		/// </summary>
		public AppException(string message, Exception innerException) : base(message, innerException) { }
	}
}
