/*
 * Adds no members to Exception, only its three standard constructors, passing the message and
 * inner exception through.
 */
using System;
namespace Parsing.Errors
{
	internal class ParseException : Exception
	{
		public ParseException() {}
		public ParseException(string message) : base(message) {}
		public ParseException(string message, Exception innerEx) : base(message, innerEx) {}
	}
}
