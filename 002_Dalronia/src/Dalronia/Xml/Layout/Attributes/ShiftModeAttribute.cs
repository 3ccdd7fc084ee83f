/*
 * Parses a shift mode from inherit, consider-shifts or disregard-shifts, starting as
 * consider-shifts and marked inherited; other text becomes an expression.
 */
using System.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
    public class ShiftModeAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int ConsiderShifts = 1;
        public const int DisregardShifts = 2;
        /// <summary>
        /// Keywords pair with 0 to 2, matching Inherit, ConsiderShifts and DisregardShifts.
        /// </summary>
        private readonly StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "consider-shifts",
            2, "disregard-shifts");

        internal ShiftModeAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag)
        {
            InitialValue = keywords["consider-shifts"];
            IsInherited = true;
        }

        public override void Parse(ParseContext context,
            IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Expression parsing is the fallback when TryReadKeyword returns false.
            if (!TryReadKeyword(context, node, keywords))
            {
                ParseExpression(context, node, lineInfo, tree);
            }
        }
    }
}
