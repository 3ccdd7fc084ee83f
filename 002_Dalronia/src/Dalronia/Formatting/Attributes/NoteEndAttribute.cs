/*
 * Parses a note-end attribute into one of two int codes, "docEnd" 0 or "sectEnd" 1. Parse hands
 * the values map to the inherited TryReadKeyword and calls ReportInvalidValue when it returns
 * false.
 */
using System.Xml;
using Dalronia.Xml;
using Dalronia.Collections;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using IAttribute = Dalronia.Xml.IAttribute;
    public class NoteEndAttribute : EnumAttributeBase
    {
        public const int DocEnd = 0;
        public const int SectEnd = 1;

        /// <summary>
        /// Pairs are code then keyword; each parser instance builds its own map.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                DocEnd, "docEnd",
                SectEnd, "sectEnd");

        /// <summary>
        /// Internal; both tags go unchanged to the base.
        /// </summary>
        internal NoteEndAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A value that does not match goes to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
