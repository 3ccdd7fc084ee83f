/*
 * Rewrites every bookmark start and end element of a WordprocessingML document as an
 * aml:annotation element. The new element keeps the original attributes and children and marks its
 * role with a w:type attribute. The constructor stores the document and calls InitNamespaces,
 * which sets up the namespace manager that the XPath queries and attribute copies depend on.
 * Update converts all starts first, then all ends, through two helpers that each replace the
 * original node in place.
 */
using System.Xml;



namespace Dalronia.WordML
{
    internal class BookmarkConverter : XmlPartBase
    {
        public BookmarkConverter(ref XmlDocument xmlDocument)
        {
            document = xmlDocument;
            InitNamespaces();
        }

        /** normalize whole document */
        public virtual void Update()
        {


            // The query uses the w prefix, resolved through namespaceManager, and matches bookmark
            // starts at any depth.
            XmlNodeList nodes = document.DocumentElement.SelectNodes(
                "//w:bookmarkStart",
                namespaceManager);

            foreach (XmlNode node in nodes)
            {
                ConvertBookmarkStart(node);
            }


            nodes = document.DocumentElement.SelectNodes(
                "//w:bookmarkEnd",
                namespaceManager);

            foreach (XmlNode node in nodes)
            {
                ConvertBookmarkEnd(node);
            }
        }

        protected void ConvertBookmarkStart(XmlNode node)
        {
            XmlElement annotation = document.CreateElement(
                "aml",
                "annotation",
                "http://schemas.microsoft.com/aml/2001/core"
            );

            // Each attribute is recreated with the same prefix and local name, and its namespace
            // is looked up from that prefix, so a w:id attribute stays w:id on the annotation.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                XmlAttribute copy = node.OwnerDocument.CreateAttribute(
                    attribute.Prefix,
                    attribute.LocalName,
                    namespaceManager.LookupNamespace(attribute.Prefix));

                copy.Value = attribute.Value;

                annotation.Attributes.Append(copy);
            }

            {
                XmlAttribute type = node.OwnerDocument.CreateAttribute(
                    "w",
                    "type",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // Starts and ends both become the same aml:annotation element, so this marker
                // value is what tells them apart.
                type.Value = "Word.Bookmark.Start";
                annotation.Attributes.Append(type);

                // Children are carried over as markup text, and then the annotation takes the
                // original node's place under the same parent.
                annotation.InnerXml = node.InnerXml;
                node.ParentNode.ReplaceChild(annotation, node);
            }
        }

        protected void ConvertBookmarkEnd(XmlNode node)
        {
            XmlElement annotation = document.CreateElement(
                "aml",
                "annotation",
                "http://schemas.microsoft.com/aml/2001/core"
            );

            foreach (XmlAttribute attribute in node.Attributes)
            {
                XmlAttribute copy = node.OwnerDocument.CreateAttribute(
                    attribute.Prefix,
                    attribute.LocalName,
                    namespaceManager.LookupNamespace(attribute.Prefix));

                copy.Value = attribute.Value;

                annotation.Attributes.Append(copy);
            }

            {
                XmlAttribute type = node.OwnerDocument.CreateAttribute(
                    "w",
                    "type",
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // The steps match the start conversion; only this marker value differs.
                type.Value = "Word.Bookmark.End";
                annotation.Attributes.Append(type);

                annotation.InnerXml = node.InnerXml;
                node.ParentNode.ReplaceChild(annotation, node);
            }
        }
    }
}
