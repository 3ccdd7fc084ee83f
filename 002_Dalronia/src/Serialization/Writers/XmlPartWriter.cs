using System.Xml;

namespace Serialization.Writers
{
    /// <summary>
    /// Base for writers of XML parts.
    /// </summary>
    public abstract class XmlPartWriter
    {
        protected XmlWriter Writer;
        protected XmlDocument Document;

        public XmlPartWriter(XmlWriter writer)
        {
            Writer = writer;
            // Each writer gets its own XmlDocument, separate from the output writer.
            Document = new XmlDocument();
        }
    }
}
