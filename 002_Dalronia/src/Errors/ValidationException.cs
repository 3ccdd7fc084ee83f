/*
 * Internal exception type whose three constructors pass any message and inner exception straight
 * to the Exception base.
 */
using System;

namespace Errors
{
	internal class ValidationException : Exception
	{
		public ValidationException()
		{
		}
		public ValidationException(string message) : base(message)
		{
		}
		public ValidationException(string message, Exception innerException) : base(message, innerException)
		{	
		}
	}
}
