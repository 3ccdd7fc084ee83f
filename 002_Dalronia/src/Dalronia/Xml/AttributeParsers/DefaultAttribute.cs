using System.Linq;
using System.Text;
using System.Xml;
using Dalronia.Charting;

namespace Dalronia.Xml.AttributeParsers
{
	using XmlAttributeNode = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using CompositeFormat = Dalronia.Xml.ParseContext;
    /// <summary>
    /// Default attribute parser.
    /// </summary>
    internal class DefaultAttribute : XmlAttributeNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultAttribute"/> class.
        /// </summary>
        public DefaultAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultAttribute"/> class.
        /// </summary>
        /// <param name="tag">Meta tag of the attribute.</param>
        /// <param name="objectTag">Meta tag of an object implementing the attribute.</param>
        internal DefaultAttribute(Tag tag, Tag objectTag) : base(tag, objectTag)
        {
        }

        /// <summary>
        /// Parses an attribute from XML.
        /// </summary>
        /// <param name="parser">Parser instance.</param>
        /// <param name="reader">The XML node positioned on an attribute.</param>
        /// <param name="lineInfo">XML element line info.</param>
        /// <param name="parent">Parent XML tree.</param>
        public override void Parse(CompositeFormat parser, IXmlNode reader, IXmlLineInfo lineInfo, XmlTree parent)
        {
            // This check runs first, so an attribute it accepts is never passed to IsUserAttribute
            // and is never read as an object property.
            if (IsPredefinedAttribute(parser, reader))
                return;

            // An attribute reaches ParseObjectAttribute only when both checks reject it; one that
            // IsUserAttribute accepts gets no further handling in this method.
            if (!IsUserAttribute(parser, reader))
                ParseObjectAttribute(parser, reader, lineInfo, parent);
        }
    }
}
