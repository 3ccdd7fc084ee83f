/*
 * Parses a side as one of nine keywords: inherit, before, after, start, end, top, bottom, left or
 * right. It starts as before and is marked inherited, and text matching none of them is parsed as
 * an expression.
 */
using System.Xml;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
    public class SideAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Before = 1;
        public const int After = 2;
        public const int Start = 3;
        public const int End = 4;
        public const int Top = 5;
        public const int Bottom = 6;
        public const int Left = 7;
        public const int Right = 8;
        /// <summary>
        /// Each keyword's number equals the constant of the same name, from Inherit 0 to Right 8.
        /// </summary>
        private readonly StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit", 1, "before", 2, "after", 3, "start",
            4, "end", 5, "top", 6, "bottom", 7, "left", 8, "right");

        internal SideAttribute(Tag tag, Tag ownerTag)
            : base(tag, ownerTag)
        {
            InitialValue = keywords["before"];
            IsInherited = true;
        }

        public override void Parse(ParseContext context,
            IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // ParseExpression runs only when TryReadKeyword returns false.
            if (!TryReadKeyword(context, node, keywords))
            {
                ParseExpression(context, node, lineInfo, tree);
            }
        }
    }
}
