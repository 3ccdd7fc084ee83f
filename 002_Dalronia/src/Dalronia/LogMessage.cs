/*
 * Holds one log entry with a type, message text, source and repeat count, compares entries by
 * type, message and source, and stores them as XML. WriteXml writes a log-message element with
 * message-type and count attributes and message and source children, and ReadXml reads that same
 * shape back. Only LogMessageType.Unknown has a text form; any other type throws
 * NotImplementedException in either direction.
 */
using System;
using System.Xml;

using Dalronia.Publisher.Logging;


namespace Dalronia
{
	internal class LogMessage : LogEntryBase, IEquatable<LogMessage>
	{
		/// <summary>
		/// Count is left out of Equals and GetHashCode, so entries that differ only in count are
		/// equal. ReadXml sets it to 1 when the attribute is missing or is not an integer.
		/// </summary>
		internal int Count;
		string message;

		string source;

		LogMessageType type;

		internal LogMessage(LogMessageType type, string message, string source) : base()
		{
			this.type = type;
			this.message = message;
			this.source = source;
		}

		internal LogMessage() : this(LogMessageType.Unknown, string.Empty, string.Empty)
		{
		}

		public string Message
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return this.message;
			}
		}

		public string Source
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return source;
			}
		}

		public LogMessageType Type
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return this.type;
			}
		}

		public bool Equals(LogMessage other)
		{
			if (object.ReferenceEquals(other, null))
			{
				return false;
			}

			if (object.ReferenceEquals(other, this))
			{
				return true;
			}

			// The static string.Equals treats two null strings as equal, and a null against any
			// text as unequal.
			return type == other.type && (string.Equals(message, other.message) && string.Equals(source, other.source));
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as LogMessage);
		}

		public override int GetHashCode()
		{
			// Uses the same three fields as Equals, so equal entries get equal hashes.
			return type.GetHashCode() ^ Utils.GetHashCode(message) ^ Utils.GetHashCode(source);
		}

		public override string ToString()
		{
			// An empty source is not null, so it still prints with a trailing " in ".
			if (this.source != null)
			{
				return string.Format("Message: {0} in {1}", this.message, this.source);
			}
			else
			{
				return string.Format("Message: {0}", this.message);
			}
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("log-message");
			writer.WriteAttributeString("message-type", TypeToString());
			writer.WriteAttributeString("count", this.Count.ToString());

			writer.WriteStartElement("message");
			writer.WriteString(message);
			writer.WriteEndElement();

			writer.WriteStartElement("source");
			writer.WriteString(this.source);
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		/// <summary>
		/// The reader must be on the "log-message" start element, because the attributes are read
		/// from the current node. On return the reader is on the matching end element.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			this.type = ParseType(reader.GetAttribute("message-type"));
			if (!int.TryParse(reader.GetAttribute("count"), out this.Count)) this.Count = 1;
			// After ReadText has already moved the reader onto the next node, advance is false and
			// the loop examines that node without calling Read again.
			bool advance = true;
			while (!advance || reader.Read())
			{
				advance = true;
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						if (reader.Name == "message")
						{
							message = ReadText(reader);
							advance = false;
						}
						else if (reader.Name == "source")
						{
							source = ReadText(reader);
							advance = false;
						}
						else
						{
							// Any child element other than message or source is rejected.
							throw new System.Runtime.Serialization.SerializationException("Corrupted file.");
						}
						break;
					case XmlNodeType.EndElement:
						// The first end element reached closes the entry. The reader stays on it;
						// the stage's next Read moves past it.
						return;
					case XmlNodeType.Comment:
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
						break;
					default:
						throw new System.Runtime.Serialization.SerializationException("Corrupted file.");
				}
			}
		}

		/// <summary>
		/// This returns the text of the current element and leaves the reader after its end
		/// element. An empty or missing text is returned as an empty string.
		/// </summary>
		private string ReadText(XmlReader reader)
		{
			string result = string.Empty;
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return result;
			}

			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Text:
						// Each text node replaces result, so the value kept is the last text node
						// before the end element.
						result = reader.Value; break;
					case XmlNodeType.EndElement:
						reader.Read();
						return result;
					case XmlNodeType.Comment:
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
						break;
					default:
						throw new System.Runtime.Serialization.SerializationException("Corrupted file.");
				}
			}

			// The input ended before the element was closed.
			throw new System.Runtime.Serialization.SerializationException("Corrupted file.");
		}

		private string TypeToString()
		{
			switch (type)
			{
				case LogMessageType.Unknown: return "unknown";
				default: throw new NotImplementedException("LogMessage");
			}
		}

		private LogMessageType ParseType(string value)
		{
			if (string.IsNullOrEmpty(value)) return LogMessageType.Unknown;
			switch (value)
			{
				case "unknown": return LogMessageType.Unknown;
				default: throw new NotImplementedException("LogWarning");
			}
		}
	}
}
