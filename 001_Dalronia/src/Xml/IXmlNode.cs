/*
 * Declares an XML tree node with a qualified name, attributes, children, parent, CSS style and
 * element info, which can write itself to an XmlWriter.
 */
using System.Xml;
namespace Dalronia.XML {
    interface IXmlNode {
        QualifiedName Name { get;}
        ValueCollection Attributes { get;  }
        NodeList Children { get; }
        IXmlNode Parent { get; }
        Css.CssStyle Style { get;  }
        ElementInfo Kind { get; }
        void WriteTo(XmlWriter viewer);
    }
}
