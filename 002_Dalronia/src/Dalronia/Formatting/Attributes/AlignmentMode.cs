/*
 * Parses an attribute whose value must be one of two keywords. "centered" maps to 0 and "match"
 * maps to 1, using a keyword map that each instance builds once.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
    public class AlignmentMode : EnumAttributeBase
    {
        public const int Centered = 0; // "centered" 
        public const int Match = 1; // "match" 

        /// <summary>
        /// The numbers paired with each keyword must match the public constants above, or callers
        /// comparing against those constants will get the wrong result.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> values
            = AttributeFactory.CreateAttributeMap(
                0, "centered",
                1, "match");

        internal AlignmentMode(Tag name, Tag ns) : base(name, ns)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node,
            System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // An unrecognised keyword is passed to ReportInvalidValue instead of throwing, so
            // parsing continues.
            if (!this.TryReadKeyword(context, node, values))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

}
