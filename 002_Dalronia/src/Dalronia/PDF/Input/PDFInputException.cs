/*
 * Exception carrying only a message, thrown by BBox when no box entry exists.
 */
using System;

namespace Dalronia.PDF.Input
{
	class PDFInputException : Exception
	{
		public PDFInputException(String message) : base(message) { }
	}
}
