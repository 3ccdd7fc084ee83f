/*
 * Parses an indent-type attribute into one of five int codes, 0 to 4. Parse gives the values map
 * to the inherited TryReadKeyword and calls ReportInvalidValue when it returns false.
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
    public class IndentTypeAttribute : EnumAttributeBase
    {
        public const int Hang = 0;
        public const int Init = 1;
        public const int L = 2;
        public const int R = 3;
        public const int Std = 4;

        /// <summary>
        /// Each pair is code then keyword, so the single-letter keys "l" and "r" map to L, 2, and
        /// R, 3. The map is built anew for every parser instance.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Hang, "hang",
                Init, "init",
                L, "l",
                R, "r",
                Std, "std");

        internal IndentTypeAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        /// <summary>
        /// lineInfo and tree are used only on failure.
        /// </summary>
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
