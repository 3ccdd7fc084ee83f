/*
 * Holds one log entry (an event kind, message text and source), compares entries by those three
 * values, and saves or restores them as a log-message XML element. The element carries
 * message-type and count attributes and optional message and source children. WriteXml and ReadXml
 * mirror each other: WriteXml leaves out empty text, and ReadElementText rejects empty children,
 * so output from WriteXml passes ReadXml's checks. ReadXml expects the reader on the log-message
 * start tag and leaves it on the matching end tag. Kind names pass through TypeToString and
 * ParseType, which map only the Unknown kind.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;
using Dalronia.Publisher.Formatting;

namespace Dalronia
{ ////////////////////////////////////////////////////////////////////////////////

    ///<summary>Represent a log message entry.</summary>
    public class LogMessage : IXmlPersistable, IEquatable<LogMessage>
    {
        ///<summary>Initializes a new log message entry.</summary>
        internal LogMessage(
                   ContainerEventKind type,
                   string             message,
                   string             source)
        {
            this.type = type;
            this.message = message;
            this.source = source;
        }

        ///<summary>Default constructor.</summary>
        internal LogMessage() : this(ContainerEventKind.Unknown, string.Empty, string.Empty)
        {
        }

        #region Public Members

        ///<summary>Gets message text.</summary>
        public string Message
        {
            get { return message; }
        }

        ///<summary>Gets message source point.</summary>
        public string Source
        {
            get { return source; }
        }

        ///<summary>Gets message type.</summary>
        public ContainerEventKind Type
        {
            get { return type; }
        }

        #endregion

        #region IEquatable<LogMessage> members

        public bool Equals(LogMessage other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(other, this))
                return true;

            // Count is left out, so two entries that differ only in count are equal, and
            // GetHashCode likewise ignores it.
            return (type == other.type) &&
                   (string.Equals(message, other.message)) &&
                   (string.Equals(source, other.source));
        }

        #endregion

        ///<summary>Determines whether the specified System.Object is equal to the current System.Object.</summary>
        public override bool Equals(object obj) { return Equals(obj as LogMessage); }

        ///<summary>Serves as a hash function for a particular type. </summary>
        public override int GetHashCode()
        { return type.GetHashCode() ^ Utils.GetHashCode(message) ^ Utils.GetHashCode(source); }

        ///<summary>Returns a string that represents the current type.</summary>
        public override string ToString()
        {
            // For example, message "Disk full" with source "Loader" gives "Message: Disk full in
            // Loader"; a null source drops the "in" part.
            if (source != null)
                return string.Format("Message: {0} in {1}", message, source);

            return string.Format("Message: {0}", message);
        }

        #region IXmlPersistable members

        ///<summary>Converts an object into its XML representation.</summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("log-message");

            writer.WriteAttributeString("message-type", TypeToString());
            // Count is not part of equality but is stored so ReadXml can restore it.
            writer.WriteAttributeString("count", Count.ToString());

            if (!string.IsNullOrEmpty(message))
            {
                writer.WriteStartElement("message");
                writer.WriteString(message);
                writer.WriteEndElement();
            }

            if (!string.IsNullOrEmpty(source))
            {
                writer.WriteStartElement("source");
                writer.WriteString(source);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        ///<summary>Generates an object from its XML representation.</summary>
        public void ReadXml(XmlReader reader)
        {
            // GetAttribute reads from the current start element, so both attribute reads must
            // happen before the loop's first Read moves off it.
            type = ParseType(reader.GetAttribute("message-type"));

            // A missing or non-numeric count, such as "abc", sets Count to 1.
            if (!int.TryParse(reader.GetAttribute("count"), out Count))
                Count = 1;

            while (reader.Read())
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Any other child element is rejected. A missing child leaves its field at
                        // its prior value, which is an empty string for an entry built by the
                        // default constructor.
                        if (reader.Name == "message")
                            message = ReadElementText(reader);
                        else if (reader.Name == "source")
                            source = ReadElementText(reader);
                        else
                            throw new SerializationException("Corrupted file.");
                        break;
                    // Only the closing log-message tag reaches this case, because child elements
                    // are read to their own end. The reader stays on it; the stage's next Read
                    // moves past it.
                    case XmlNodeType.EndElement:
                        return;
                    case XmlNodeType.Comment:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        break;
                    default:
                        throw new SerializationException("Corrupted file.");
                }
        }

        #endregion

        /// <summary>
        /// Reads the text of the current child element and stops on that child's end tag, so the
        /// next Read in ReadXml continues with the following sibling. An element with no text, such
        /// as &lt;message&gt;&lt;/message&gt;, throws.
        /// </summary>
        private string ReadElementText(XmlReader reader)
        {
            string value = string.Empty;

            while (reader.Read())
                switch (reader.NodeType)
                {
                    case XmlNodeType.Text:
                        value = reader.Value;
                        break;
                    case XmlNodeType.EndElement:
                        if (!string.IsNullOrEmpty(value))
                            return value;

                        throw new SerializationException("Corrupted file.");
                    case XmlNodeType.Comment:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        break;
                    default:
                        throw new SerializationException("Corrupted file.");
                }

            // Reached only when the input ends before the child's end tag.
            throw new SerializationException("Corrupted file.");
        }

        /// <summary>
        /// Any kind other than Unknown throws, so WriteXml stops after opening the log-message
        /// element for such entries.
        /// </summary>
        private string TypeToString()
        {
            switch (type)
            {
                case ContainerEventKind.Unknown: return "unknown";
                default:
                    throw new System.NotImplementedException("LogMessage");
            }
        }

        private ContainerEventKind ParseType(string value)
        {
            // An absent or empty attribute counts as Unknown, and any text other than "unknown"
            // throws.
            if (string.IsNullOrEmpty(value))
                return ContainerEventKind.Unknown;

            switch (value)
            {
                case "unknown": return ContainerEventKind.Unknown;
                default:
                    throw new System.NotImplementedException("LogWarning");
            }
        }

        /// <summary>
        /// No constructor sets Count, so it starts at 0 until ReadXml or other internal code
        /// assigns it.
        /// </summary>
        internal int Count;
        private string message;
        private string source;
        private ContainerEventKind type;

    } // CLASS
} // NAMESPACE
