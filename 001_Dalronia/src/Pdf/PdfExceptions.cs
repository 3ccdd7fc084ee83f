/*
 * Defines the exceptions raised while handling PDF data. PdfException is the base. A reference
 * exception can carry the PdfObject involved, and a format exception covers reading errors. An
 * end-of-file subtype of the format exception has a fixed message. Catching PdfFormatException
 * also catches UnexpectedEofException, and catching PdfException covers all of them.
 */
#pragma warning disable 1591

namespace Dalronia.Pdf
{
	using System;

	/// <summary>
	/// The base exception for errors in PDF documents.
	/// </summary>
	internal class PdfException : Exception
	{
		/// <summary>
		/// Create an instance with the specified a message.
		/// </summary>
		public PdfException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// The exception is thrown for an error concerning a <b>PdfObject</b>.
	/// </summary>
	internal class PdfReferenceException : PdfException
	{
		/// <summary>
		/// Set only by the constructor that takes an object.
		/// </summary>
		private PdfObject _obj;

		/// <summary>
		/// Initialize a new instance with the specified <b>PdfObject</b>
		/// and message.
		/// </summary>
		public PdfReferenceException(PdfObject obj, string message)
			: base(message)
		{
			_obj = obj;
		}

		/// <summary>
		/// Initialize a new instance.
		/// </summary>
		public PdfReferenceException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Gets the object the exception refers to.
		/// </summary>
		public PdfObject Reference
		{
			// Null when the message-only constructor was used.
			get { return _obj; }
		}
	}

	/// <summary>
	/// Represents an exception raised during the reading of a PDF document.
	/// </summary>
	internal class PdfFormatException : PdfException
	{
		public PdfFormatException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// Represents an EOF exception raised during the reading of a PDF document.
	/// </summary>
	internal class UnexpectedEofException : PdfFormatException
	{
		/// <summary>
		/// The message is always the same, so callers tell this case apart by type.
		/// </summary>
		public UnexpectedEofException()
			: base("Unexpected EOF found")
		{
		}
	}
}
