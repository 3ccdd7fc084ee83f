/*
 * Text or CDATA content in the tree, exposed as a node with no name or style. Attributes and
 * Children come from the ElementInfo given at construction. WriteTo emits a CDATA section or
 * escaped text, depending on a flag fixed at construction.
 */
namespace Dalronia.XML
{
    using System.Xml;
    using System.Resources;
	using Dalronia.XML;

	internal class TextNode : IXmlNode
    {
        private string text;
        private XmlTreeElement parent;
        private ElementInfo info;
        private bool isCData;

        public TextNode(string text, IXmlNode parent, ElementInfo info, bool isCData)
        {
            this.text = text;
            this.info = info;
            // A parent that is not an XmlTreeElement becomes null through the as cast, so Parent
            // then returns null.
            this.parent = parent as XmlTreeElement;
            this.isCData = isCData;
        }

        public QualifiedName Name
        {
            get
            {
                return null;
            }
        }

        public ValueCollection Attributes
        {
            get
            {
                // info must be non-null, or this and Children throw a NullReferenceException.
                return this.info.Attributes;
            }
        }

        public NodeList Children
        {
            get
            {
                // Children is the info's Style list, which is empty unless that ElementInfo was
                // given another list.
                return this.info.Style;
            }
        }

        public IXmlNode Parent
        {
            get
            {
                return this.parent;
            }
        }

        public Dalronia.XML.Css.CssStyle Style
        {
            get
            {
                return null;
            }
        }

        public ElementInfo Kind
        {
            get
            {
                return this.info;
            }
        }

        public void WriteTo(System.Xml.XmlWriter writer)
        {
            if (this.isCData)
            {
                // XmlWriter rejects text containing "]]>" in a CDATA section.
                writer.WriteCData(this.text);
            }
            else
            {
                // WriteString escapes markup characters such as < and &.
                writer.WriteString(this.text);
            }
        }

        public string Text
        {
			// The text can change after construction, but the CDATA flag cannot, so new text is
			// written in the original mode.
			set { this.text = value; }
            get 
            {
                return this.text;
            }
        }

        public bool IsCData
        {
            get
            {
                return this.isCData;
            }
        }
    }
}
