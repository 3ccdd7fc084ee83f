using System.IO;
using System.Xml.Xsl;
using System.Xml;
using System.Xml.XPath;
using System.Security.Policy;

namespace Dalronia
{
    /// <summary>
    /// Container class.
    /// </summary>
    internal abstract class XmlTools
    {
        private XmlTools() { }
        /// <summary>
        /// Container class.
        /// </summary>
        public abstract class Xml
        {
            private Xml() { }
            /// <summary>
            /// Container class.
            /// </summary>
            public abstract class Xsl
            {
                private Xsl() { }
                /// <summary>
                /// Apply stylesheet.
                /// </summary>
                /// <param name="xml">Source.</param>
                /// <param name="xslt">Stylesheet.</param>
                /// <param name="resolver">XmlResolver for external entities.</param>
                /// <param name="space">Whitespace handling.</param>
                /// <param name="evidence">Xslt evidence.</param>
                /// <returns>Transformation result.</returns>
                public static MemoryStream TransformToStream(XmlReader xml, XmlReader xslt, XmlResolver resolver, XmlSpace space, Evidence evidence)
                {
                    // Each call loads and compiles the stylesheet again.
                    XslTransform style = new XslTransform();
                    // Without evidence, an empty evidence set decides what the stylesheet
                    // may do.
                    if (evidence == null) evidence = new Evidence();
                    style.Load(xslt, resolver, evidence);
                    MemoryStream stream = new MemoryStream();
                    style.Transform(new XPathDocument(xml, space), new XsltArgumentList(), stream, resolver);
                    // Rewound so the caller reads the result from the start. The caller owns the
                    // returned stream.
                    stream.Position = 0;
                    return stream;
                }
            }
        }
    }
}
