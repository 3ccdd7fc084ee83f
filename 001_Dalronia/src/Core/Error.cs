using System;
using System.Xml;

namespace Dalronia.Core {
	/// <summary>
	/// Represents an error raised during processing.
	/// </summary>
	internal class Error : Exception, FormatWarning {
        private string messageText;
		private object sourceValue;
		private string errorType;

		/// <summary>Constructs a new <see cref="Error"/> object.</summary>
		/// <param name="message">Error message.</param>
		/// <param name="source">Error source.</param>
		public Error(string message, object source) : base(message) {
			// The message is also kept privately so the warning interface can return it separately
			// from the base exception message.
			messageText = message;
			sourceValue = source;
		}
		/// <summary>Constructs a new <see cref="Error"/> object.</summary>
		/// <param name="message">Error message.</param>
		/// <param name="type">Error type.</param>
		/// <param name="source">Error source.</param>
		public Error(string message, string type, object source) : this(message, source) {
			errorType = type;
		}
		/// <summary>Constructs a new <see cref="Error"/> object.</summary>
		/// <param name="message">Error message.</param>
		/// <param name="type">Error type.</param>
		/// <param name="reader">Reader positioned at the error source.</param>
		/// <param name="lineInfo">Line information of the error source.</param>
		public Error(string message, string type, XmlReader reader, IXmlLineInfo lineInfo) : base(message) {
			messageText = message;
			errorType = type;
			// Line information is looked for first on the reader itself, then on the reader
			// wrapped by a validating reader.
			if(lineInfo == null) {
				lineInfo = reader as IXmlLineInfo;
				if(lineInfo == null) {
					XmlValidatingReader validatingReader = reader as XmlValidatingReader;
					if(validatingReader != null)
						lineInfo = validatingReader.Reader as IXmlLineInfo;
				}
			}
			// Only element nodes get a source description; for any other node type the source
			// stays null.
			switch(reader.NodeType) {
				case XmlNodeType.Element:
					if(lineInfo != null)
						sourceValue = string.Format("<{0}../> at line {1} pos {2}", reader.Name, lineInfo.LineNumber, lineInfo.LinePosition);
					else
						sourceValue = string.Format("<{0}../>", reader.Name);
					break;
			}
		}
		/// <summary>Constructs a new <see cref="Error"/> object.</summary>
		/// <param name="message">Error message.</param>
		/// <param name="source">Error source.</param>
		/// <param name="type">Error type.</param>
		/// <param name="helpLink">HelpLink.</param>
		public Error(string message, object source, string type, string helpLink) : this(message, source) {
			errorType = type;
			HelpLink = helpLink;
		}
		/// <summary>Returns the error source as text.</summary>
		public override string StackTrace {
			get { return sourceValue != null ? sourceValue.ToString() : null; }
		}

		#region FormatWarning Members

		string FormatWarning.Message {
			get { return messageText; }
		}
		
		object FormatWarning.Source {
			get { return sourceValue; }
		}
		
		string FormatWarning.HelpLink {
			get { return base.HelpLink; }
		}
		
		/// <summary>
		/// An infinite level is above any finite threshold, so adding an error to the warning
		/// collection always rethrows it.
		/// </summary>
		public double Level { get { return double.PositiveInfinity; } }
		
		public string Type {
			get { return errorType; }
			set { errorType = value; }
		}
		#endregion
	}
}
