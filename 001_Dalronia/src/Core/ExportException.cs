/*
 * Exception subclass built only from a message handed to Exception.
 */
using System;

namespace Dalronia.Core {
	internal class ExportException : Exception {
		public ExportException(string message) : base(message) {}
	}
}
