/*
 * Holds two kinds of log entry, an exception and a counted message, which can be compared, used as
 * keys, and saved to or loaded from XML. Each WriteXml writes one element, log-error or
 * log-message. The matching ReadXml is called with the reader on that element and reads its
 * children up to the closing tag. An entry made by a parameterless constructor gets its data from
 * ReadXml.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using System.Text;
using System.Runtime.Serialization;
using Dalronia.Collections;
using Dalronia.Publisher;
using Dalronia.Publisher.Events;
using Dalronia.Xml;

namespace Dalronia
{
    /// <summary>
    /// Equality and the hash are those of the wrapped exception; Exception does not override
    /// Equals, so two entries are equal only when they wrap the same exception object.
    /// </summary>
    internal class ExceptionEntry : IXmlPersistable
    {
        private Exception exception;

        internal ExceptionEntry(Exception exception)
        {
            this.exception = exception;
        }

        /// <summary>
        /// Leaves exception null; Equals, GetHashCode, ToString and WriteXml need it set, so
        /// ReadXml must run first.
        /// </summary>
        internal ExceptionEntry()
            : this(null)
        {
        }

        public Exception Exception
        {
            get { return exception; }
        }

        public bool Equals(ExceptionEntry other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(other, this))
                return true;

            return exception.Equals(other.exception);
        }
        
        public override bool Equals(object obj)
        {
            return Equals(obj as ExceptionEntry);
        }
    
        public override int GetHashCode()
        {
            return exception.GetHashCode();
        }
       
        public override string ToString()
        {
            return exception.Message;
        }

        public void WriteXml(XmlWriter writer)
        {
            // Only the message text is saved; ReadXml rebuilds a plain Exception from it, so the
            // type and stack trace are lost.
            writer.WriteStartElement("log-error");
            writer.WriteString(exception.Message);
            writer.WriteEndElement();
        }
       
        /// <summary>
        /// Starts with Read, so the reader must be on the log-error element. Elements, CDATA or any
        /// node type other than text, whitespace, comments and the end tag throw
        /// SerializationException. If the input ends first, the text read so far still becomes the
        /// exception.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            var reading = true;
            var str = string.Empty;

            while (reading != false && reader.Read())
            {
                switch (reader.NodeType)
                {

                #region NodeType Whitespace etc.
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        break;

                #endregion


                #region NodeType.Text

                    case XmlNodeType.Text:
                        // With several text nodes the last one wins.
                        str = reader.Value;
                        break;

                #endregion


                #region NodeType.EndElement

                    case XmlNodeType.EndElement:
                        // The reader stays on the closing tag; the stage's next Read moves past it.
                        reading = false;
                        break;

                #endregion


                #region "default" NodeType.Comments
                    default:
                        throw new SerializationException("Corrupted file.");

                    case XmlNodeType.Comment:
                        break;

                #endregion 

                }
            }
            // The rebuilt exception is a new object, so the entry never equals the one that was
            // written.
            exception = new Exception(str);
        }
    }


    /// <summary>
    /// A message identified by severity, text and source, with a counter that is saved and loaded
    /// as the count attribute.
    /// </summary>
    internal class MessageEntry : IXmlPersistable, IEquatable<MessageEntry>
    {
        /// <summary>
        /// Reachable from outside the class and kept out of equality; WriteXml saves it as count.
        /// </summary>
        internal int occurrences;
        private string message;
        private string source;
        private LogSeverity type;

        internal MessageEntry(LogSeverity type, string message, string source)
        {
            this.type = type;
            this.message = message;
            this.source = source;
        }

        /// <summary>
        /// Type Unknown and empty strings until ReadXml fills them in.
        /// </summary>
        internal MessageEntry()
            : this(LogSeverity.Unknown, string.Empty, string.Empty)
        {
        }

        public string Message
        {
            get { return message; }
        }

        public string Source
        {
            get { return source; }
        }

        public LogSeverity Type
        {
            get { return type; }
        }

        /// <summary>
        /// occurrences is left out of equality and the hash, so counting never changes an entry's
        /// identity while it is a key in the map.
        /// </summary>
        public bool Equals(MessageEntry other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(other, this))
                return true;

            return type == other.type && string.Equals(message, other.message) &&
                   string.Equals(source, other.source);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MessageEntry);
        }

        public override int GetHashCode()
        {
            // XORs the hashes of the same three fields that Equals compares, so equal entries hash
            // alike.
            return type.GetHashCode() ^ Utils.GetHashCode(message) ^ Utils.GetHashCode(source);
        }

        public override string ToString()
        {
            // Example: message "x" with source null gives "Message: x", and with source "y" gives
            // "Message: x in y". An entry filled by ReadXml after the parameterless constructor
            // has an empty source, not null, so it keeps the " in " form.
            if (source != null)
                return string.Format("Message: {0} in {1}", message, source);

            return string.Format("Message: {0}", message);
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("log-message");
            // The severity and the count go in attributes, while message and source are child
            // elements, which ReadXml accepts in either order.
            writer.WriteAttributeString("message-type", FormatType());
            writer.WriteAttributeString("count", occurrences.ToString());
            writer.WriteStartElement("message");
            writer.WriteString(message);
            writer.WriteEndElement();
            writer.WriteStartElement("source");
            writer.WriteString(source);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader)
        {
            // Attributes are read first, while the reader is still on the log-message element, so
            // the call must start there.
            type = ParseType(reader.GetAttribute("message-type"));
            // A missing or unparsable count reads as 1.
            if (!int.TryParse(reader.GetAttribute("count"), out occurrences))
                occurrences = 1;

            // A child other than message or source, or an unlisted node type, throws; a child that
            // is missing leaves its field as it was.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "message")
                            message = ReadText(reader);
                        else if (reader.Name == "source")
                            source = ReadText(reader);
                        else
                            throw new SerializationException("Corrupted file.");
                        break;

                    case XmlNodeType.EndElement:
                        // The reader stays on the closing tag; the stage's next Read moves past it.
                        return;

                    default:
                        throw new SerializationException("Corrupted file.");

                    case XmlNodeType.Comment:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the last text node's value; a nested element, or the end of input before the end
        /// tag, throws.
        /// </summary>
        private string ReadText(XmlReader reader)
        {
            var text = string.Empty;
            // The reader is left on the element's last node, so the caller's next Read moves to
            // the following sibling. An empty message or source reads back as empty text.
            if (reader.IsEmptyElement)
                return text;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Text:
                        text = reader.Value;
                        break;

                    case XmlNodeType.EndElement:
                        return text;

                    default:
                        throw new SerializationException("Corrupted file.");

                    case XmlNodeType.Comment:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        break;
                }
            }
            throw new SerializationException("Corrupted file.");
        }

        private string FormatType()
        {
            // Unknown is written as "unknown", the same text that ParseType maps back to Unknown.
            if (type == LogSeverity.Unknown)
                return "unknown";

            throw new NotImplementedException("LogMessage");
        }

        private LogSeverity ParseType(string value)
        {
            // A missing attribute, an empty one and "unknown" all give Unknown.
            if (string.IsNullOrEmpty(value))
                return LogSeverity.Unknown;

            if (value == "unknown")
                return LogSeverity.Unknown;

            throw new NotImplementedException("LogWarning");
        }
    }
}
