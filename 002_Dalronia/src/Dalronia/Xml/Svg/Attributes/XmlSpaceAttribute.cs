/*
 * Parses an attribute that accepts only "default" and "preserve", flags it as inherited, and
 * supplies the map's "default" entry as its default value. Any other text is reported as invalid.
 */
using System.Xml;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Layout;
using Dalronia.Xml.Svg.Attributes;


namespace Dalronia.Xml.Svg.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using NodeStyle = Dalronia.Xml.XmlTree;
	using Node = Dalronia.Xml.IXmlNode;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class XmlSpaceAttribute : AttributeDefinition
    {
        internal XmlSpaceAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { }

        public const int Default = 1;
        public const int PreserveValue = 2;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            1, "default",
            2, "preserve");

        /// <summary>
        /// Looked up by key, so the default is the same object that a parsed "default" yields.
        /// </summary>
        protected override IAttributeValue DefaultValue { get { return keywords["default"]; } }
        /// <summary>
        /// Only the base class's handling of this flag decides how the value passes to other nodes;
        /// this override just turns it on.
        /// </summary>
        public override bool Inherited { get { return true; } }

        public override void Parse(ParseInput s, Node tag, IXmlLineInfo xt, NodeStyle errors)
        {
            if (!TryReadKeyword(s, tag, keywords))
                ReportInvalidValue(s, tag, xt, errors);
        }
    }
}
