/*
 * Declares an HTML element node that adds nothing to its tree-element base beyond forwarding
 * construction arguments.
 */
using System.Xml;
using System.Xml.Schema;
using System.Windows.Forms;
namespace Dalronia.Xml.Html.Parsing {
    internal class HtmlElement: Dalronia.XML.XmlTreeElement {

        public HtmlElement(Dalronia.XML.QualifiedName name, Dalronia.XML.IXmlNode parent, Dalronia.XML.ElementInfo elementInfo): base (name, parent, elementInfo) {
        }

        /// <summary>
        /// Combines the three name parts into one qualified name, then delegates to the constructor
        /// above.
        /// </summary>
        public HtmlElement(Tag localName, Tag namespaceUri, string prefix, Dalronia.XML.IXmlNode parent, Dalronia.XML.ElementInfo elementInfo): this (new Dalronia.XML.QualifiedName(localName, namespaceUri, prefix), parent, elementInfo) {}
    }
}
