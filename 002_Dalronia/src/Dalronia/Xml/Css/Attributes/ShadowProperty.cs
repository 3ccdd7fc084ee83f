/*
 * Parses a single shadow: either inherit or none, or a numeric list with one color that may come
 * before or after the numbers. The color is always appended last, so the stored list has the same
 * shape whichever order the text used. The full source text is kept in n4F8D.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    using Dalronia.Xml.Attributes;

    internal class ShadowProperty : CssAttributeParser
    {
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            None, "none"
            );

        public const int Inherit = 0;
        public const int None = 1;

        internal ShadowProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (TryReadKeyword(text, node, keywords))
                return;

            int i = 0;
            // A leading color is tried first. If there is none, the second attempt after the
            // numbers picks up a trailing color.
            IAttribute color = ReadColorValue(text, ref i, node, null);
            ListAttribute list = ReadNumericList(text, ref i, node);

            if (color == null)
                color = ReadColorValue(text, ref i, node, null);

            // Without a color in either place, the value is reported as invalid whatever numbers
            // were read.
            if (color != null && !text.SkipWhitespace(ref i))
            {
                list.Items.Add(color);
                list.n4F8D = text.ToString();

                node.Attributes[(PropertyName)this] = list;
            }
            else
                ReportInvalidValue(text, node, lineInfo, tree);
        }
    }
}
