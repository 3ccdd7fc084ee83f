/*
 * Parses a shadow list: either the keyword inherit or none, or a run of comma-separated shadows.
 * Each loop pass reads either a color or a group of two required numbers plus an optional third.
 * All items go into one flat list in the order they were read, with no marker between shadows. The
 * list is stored only if at least one item was read.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    using Dalronia.Xml.Attributes;

    internal class ShadowListProperty : CssAttributeParser
    {
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            None, "none");

        public const int Inherit = 0;
        public const int None = 1;

        public ShadowListProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(text, node, keywords))
            {
                // i walks the whole text, and every reader below advances it by reference.
                int i = 0;
                ListAttribute shadow = new ListAttribute();

                while (!text.SkipWhitespace(ref i))
                {
                    LengthAttribute length;
                    IAttribute color;

                    // When no number starts here, the item must be a color followed by a comma or
                    // by the whitespace check. The color is added and the loop restarts at the
                    // next item.
                    if ((length = ReadNumberValue(text, ref i, node)) == null)
                    {
                        if ((color = ReadColorValue(text, ref i, node, null)) != null
                            && (text.SkipSeparator(',', ref i) || !text.SkipWhitespace(ref i)))
                        {
                            shadow.Items.Add(color);
                            continue;
                        }
                        else
                        {
                            ReportInvalidValue(text, node, lineInfo, tree);
                            return;
                        }
                    }
                    shadow.Items.Add(length);

                    // A first number without a second one reports the whole value as invalid.
                    if ((length = ReadNumberValue(text, ref i, node)) == null)
                    {
                        ReportInvalidValue(text, node, lineInfo, tree);
                        return;
                    }
                    shadow.Items.Add(length);

                    // The 'blur radius' is an optional argument.
                    if ((length = ReadNumberValue(text, ref i, node)) != null)
                        shadow.Items.Add(length);

                    // After a numeric group, either a comma must follow or the whitespace check
                    // must return false. Otherwise the value is reported as invalid.
                    if (!text.SkipSeparator(',', ref i) && text.SkipWhitespace(ref i))
                    {
                        ReportInvalidValue(text, node, lineInfo, tree);
                        return;
                    }
                }

                // A list with no items is never stored; it is reported as invalid instead.
                if (shadow.Items.Count == 0)
                {
                    ReportInvalidValue(text, node, lineInfo, tree);
                    return;
                }

                node.Attributes[(PropertyName)this] = shadow;
            }
        }
    }
}
