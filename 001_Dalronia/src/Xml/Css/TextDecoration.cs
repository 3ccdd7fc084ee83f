/*
 * Parses a text-decoration attribute into either a Token for inherit or an immutable
 * TextDecoration holding four flags, and can format the flags back as keyword text. Parse first
 * checks the whole trimmed value against inherit and none. Otherwise it reads identifiers one at a
 * time, setting a flag for each known word, and an unknown word or leftover text sends the
 * attribute to ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System;
    using System.Text;

    internal class TextDecoration : IXmlValue
    {
        public const int Inherit = 1;
        public readonly bool Underline;
        public readonly bool Overline;
        public readonly bool LineThrough;
        public readonly bool Blink;
        public static readonly XmlTreeParser.AttributeParseHandler Parser = new XmlTreeParser.AttributeParseHandler(TextDecoration.Parse);

        public TextDecoration(bool Underline, bool Overline, bool LineThrough, bool Blink)
        {
            this.Underline = Underline;
            this.Overline = Overline;
            this.LineThrough = LineThrough;
            this.Blink = Blink;
        }

        /// <summary>
        /// Repeated words are accepted: underline underline sets the same flag twice and yields one
        /// underline.
        /// </summary>
        private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            TextSlice value = source.AttributeValue.Trim();
            string text = value.ToString();
            if (text != null)
            {
                // Only whole-value matches count here; inherit inside a list of words is treated
                // as an unknown identifier below.
                if (!(text == "inherit"))
                {
                    if (text == "none")
                    {
                        node.Attributes.Add(source.CurrentAttributeTag, new TextDecoration(false, false, false, false));
                        return;
                    }
                }
                else
                {
                    node.Attributes.Add(source.CurrentAttributeTag, new Token(1, "inherit"));
                    return;
                }
            }
            // An empty value never enters the identifier loop, so it is stored as a TextDecoration
            // with all flags false, the same as none.
            int index = 0;
            bool underline = false;
            bool overline = false;
            bool lineThrough = false;
            bool blink = false;
            while (true)
            {
                if (index < value.Length)
                {
                    // ReadIdentifier advances index past what it consumed, and a null result drops
                    // out to the end check, where leftover text means failure.
                    StringBuilder builder = CssValueParser.ReadIdentifier(value, ref index);
                    if (builder != null)
                    {
                        string word = builder.ToString();
                        if (word != null)
                        {
                            if (word == "underline")
                            {
                                underline = true;
                                continue;
                            }
                            if (word == "overline")
                            {
                                overline = true;
                                continue;
                            }
                            if (word == "line-through")
                            {
                                lineThrough = true;
                                continue;
                            }
                            if (word == "blink")
                            {
                                blink = true;
                                continue;
                            }
                        }
                        // Any identifier other than the four decoration words rejects the whole
                        // value.
                        ElementInfo.ValidateAttribute(source, context, node);
                        return;
                    }
                }
                // Reached when the input is used up or ReadIdentifier returns null; only the first
                // case stores the flags.
                if (index >= value.Length)
                {
                    node.Attributes.Add(source.CurrentAttributeTag, new TextDecoration(underline, overline, lineThrough, blink));
                }
                else
                {
                    ElementInfo.ValidateAttribute(source, context, node);
                }
                return;
            }
        }

        /// <summary>
        /// Each set flag is written with a leading space, so Underline and Blink give " underline
        /// blink"; with no flag set the result is none, without a space.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            if (this.Underline)
            {
                builder.Append(" underline");
            }
            if (this.Overline)
            {
                builder.Append(" overline");
            }
            if (this.LineThrough)
            {
                builder.Append(" line-through");
            }
            if (this.Blink)
            {
                builder.Append(" blink");
            }
            if (!((this.Underline || this.Overline) || this.LineThrough) && !this.Blink)
            {
                builder.Append("none");
            }
            return builder.ToString();
        }

        public int Type
        {
            get
            {
                return -7;
            }
        }
    }
}
