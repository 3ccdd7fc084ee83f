/*
 * Builds a w:date attribute in the WordprocessingML main namespace from a Timestamp and either
 * streams it to an XmlWriter or appends it to a parent element. The constructor used decides the
 * target: one gives the base class a writer, the other keeps the parent element and takes its
 * owner document, which creates the attribute.
 */
using System.Text;
using System.Xml;

using Serialization.Writers;
using Dalronia.Office.Records;

namespace App.Documents
{
    public class DateElementWriter : Serialization.Writers.XmlPartWriter, Serialization.Writers.IRecordVisitor<Dalronia.Office.Records.Timestamp>
    {
        private System.Xml.XmlElement element;

        public DateElementWriter(System.Xml.XmlWriter writer)
            : base(writer)
        {
        }

        public DateElementWriter(System.Xml.XmlElement parent)
            : base(null)
        {
            // With this constructor the base writer is null, so Process always falls through to
            // appending on this element.
            element = parent;
            Document = parent.OwnerDocument;
        }

        public void Process(Dalronia.Office.Records.Timestamp timestamp)
        {
            StringBuilder builder = new StringBuilder();
            // Zero-padded fields give a fixed-width value such as Year 7, Month 3, Day 9, Hour 4,
            // Minute 5 becoming "0007-03-09T04:05:00Z"; seconds are always written as 00 and the
            // value always ends in Z.
            builder.Append(string.Format("{0:0000}", timestamp.Year));
            builder.Append("-");
            builder.Append(string.Format("{0:00}", timestamp.Month));
            builder.Append("-");
            builder.Append(string.Format("{0:00}", timestamp.Day));
            builder.Append("T");
            builder.Append(string.Format("{0:00}", timestamp.Hour));
            builder.Append(":");
            builder.Append(string.Format("{0:00}", timestamp.Minute));
            builder.Append(":00Z");
            System.Xml.XmlAttribute attribute = this.Document.CreateAttribute("w", "date", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            attribute.Value = builder.ToString();
            // A writer takes precedence: the attribute is streamed and never attached to the
            // element, even when both are set.
            if (this.Writer != null)
            {
                attribute.WriteTo(this.Writer);
                return;
            }
            if (this.element != null)
            {
                this.element.Attributes.Append(attribute);
            }
        }
    }
}
