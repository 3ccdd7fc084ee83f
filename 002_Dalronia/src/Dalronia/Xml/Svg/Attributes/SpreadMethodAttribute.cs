/*
 * Parses an attribute limited to "pad", "reflect" and "repeat", reporting any other text as
 * invalid, and supplies "pad" when the node has no value.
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
    internal class SpreadMethodAttribute : AttributeDefinition
    {
        internal SpreadMethodAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { }

        public const int PadValue = 1;
        public const int ReflectValue = 2;
        public const int RepeatValue = 3;

        /// <summary>
        /// Ids 1 to 3 equal PadValue, ReflectValue and RepeatValue.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            1, "pad",
            2, "reflect",
            3, "repeat");

        /// <summary>
        /// The default is looked up by key in the map, so it is the same object a parsed "pad"
        /// yields, and renaming that key would break this lookup.
        /// </summary>
        protected override IAttributeValue DefaultValue { get { return keywords["pad"]; } }

        public override void Parse(ParseInput s, Node tag, IXmlLineInfo xt, NodeStyle errors)
        {
            if (!TryReadKeyword(s, tag, keywords))
                ReportInvalidValue(s, tag, xt, errors);
        }
    }
}
