/*
 * Holds the parts related to a package part and writes them out as a relationships XML document.
 * AddRelationship ignores a part whose Name is already present and returns a 1-based position.
 * WriteTo numbers the Ids from that same position, so a returned number n matches Id "rIdn".
 */
using System.Collections.Generic;
using Dalronia.Packaging;
using System.Xml;

namespace Docx.Packaging
{

    public class RelationshipsPart : PackagePart
    {
        protected System.Collections.Generic.List<PackagePart> relationships = new System.Collections.Generic.List<PackagePart>();
        public RelationshipsPart(string Uri) : base(Uri) { }
        public RelationshipsPart(string Uri, ContentType contentType, RelationshipType relationshipType) : base(Uri, contentType, relationshipType) { }
        /// <summary>
        /// Content type and category are copied from the template part; only the Uri is new.
        /// </summary>
        public RelationshipsPart(string Uri, PackagePart2 template) : base(Uri, template.contentType, template.category) { }

        public int Count
        {
            get { return GetCount(); }
        }

        protected virtual int GetCount()
        {
            return relationships.Count;
        }

        /// <summary>
        /// Parts match by Name alone. For example, adding A gives 1, adding B gives 2, and adding
        /// another part named A returns 1 without growing the list.
        /// </summary>
        public int AddRelationship(PackagePart part)
        {
            for (int i = 0; i < relationships.Count; i++)
            {
                if (relationships[i].Name == part.Name)
                {
                    return i + 1;
                }
            }
            relationships.Add(part);
            // With the default GetCount this is the list length after the add, which is the new
            // part's 1-based position.
            return Count;
        }

        public bool WriteTo(XmlTextWriter writer)
        {
            // An empty list writes nothing at all, not even the XML declaration, and returns
            // false.
            if (Count == 0) return false;
            writer.WriteStartDocument();
            writer.WriteStartElement("Relationships");
            writer.WriteAttributeString("xmlns", "http://schemas.openxmlformats.org/package/2006/relationships");
            for (int i = 0; i < relationships.Count; i++)
            {
                writer.WriteStartElement("Relationship");
                // The Id comes from the list position, so changing the list order renumbers every
                // Id.
                writer.WriteAttributeString("Id", "rId" + (i + 1).ToString());
                writer.WriteAttributeString("Type", relationships[i].Category.Name);
                writer.WriteAttributeString("Target", relationships[i].Name);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            return true;
        }
    }
}
