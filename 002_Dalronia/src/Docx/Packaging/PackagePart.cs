/*
 * Describes one package part by its URI, content type, relationship category and XML markup. It
 * writes the two things the package needs from a part: an Override entry in the content types list
 * and the part's own markup. The constructors either set type and category to None, take them
 * directly, or copy them from a PartTemplate. Markup is assigned afterwards through its property,
 * and WriteMarkup needs it to be set.
 */
using System.Xml;
using Dalronia.Packaging;
using Dalronia.Xml;

namespace Docx.Packaging
{
    /// <summary>
    /// Part of a package with its content type, category and markup.
    /// </summary>
    public class PackagePart
    {
        /// <summary>
        /// Protected so derived parts can read it; Name returns it, and it is written as the
        /// PartName attribute.
        /// </summary>
        protected string partUri;
        private ContentType contentType;
        private RelationshipType category;
        private IXmlNode markup;

        public ContentType PartContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        public RelationshipType Category
        {
            get { return category; }
            set { category = value; }
        }

        public IXmlNode Markup
        {
            get { return markup; }
            set { markup = value; }
        }

        public PackagePart(string Uri)
        {
            partUri = Uri;
            // With ContentType.None, WriteOverrideElement writes nothing for this part.
            contentType = ContentType.None;
            category = RelationshipType.None;
        }

        public PackagePart(string Uri, ContentType partContentType, RelationshipType partCategory)
        {
            partUri = Uri;
            contentType = partContentType;
            category = partCategory;
        }

        public PackagePart(string Uri, PartTemplate template)
        {
            partUri = Uri;
            contentType = template.ContentType;
            category = template.Category;
        }

        public string Name
        {
            get { return partUri; }
        }

        /// <summary>
        /// Writes the Override element of the content types list.
        /// </summary>
        public bool WriteOverrideElement(XmlTextWriter writer)
        {
            // A part with type None gets no Override entry; the return value tells the caller
            // whether an element was written.
            if (contentType != ContentType.None)
            {
                writer.WriteStartElement("Override");
                writer.WriteAttributeString("PartName", Name);
                writer.WriteAttributeString("ContentType", contentType.MimeType);
                writer.WriteEndElement();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the part markup.
        /// </summary>
        public virtual bool WriteMarkup(XmlTextWriter writer)
        {
            // A null writer returns false without touching Markup; otherwise Markup is used
            // directly and must not be null.
            if (writer == null)
            {
                return false;
            }
            // Writes with the shared prefix map from NamespacePrefixes, so any change made to that
            // map affects this output.
            Markup.WriteTo(writer, NamespacePrefixes.GetPrefixes());
            return true;
        }
    }
}
