/*
 * Reads a MathML token element's styling attributes and its character content. ReadPrefix walks
 * the attributes and fills the inherited style caches. The older color, background and fontsize
 * attributes fill a cache only when the matching math attribute is absent. ReadText gathers text
 * and entity references into text with whitespace collapsed, and records in entityNames, keyed by
 * character position, the entity name behind certain characters. NormalizeWhitespace is the shared
 * helper for both kinds of content.
 */
using System;
using System.Collections;
using System.Text;
using Dalronia.Core;
using Dalronia.Xml;
namespace Dalronia.MathML
{
    internal abstract class AttributeHelper : MathElement
    {
        /// <summary>
        /// Token kinds as integer codes; TokenKind exposes the protected tokenKind field.
        /// </summary>
        public const int TokenIdentifier = 1;
        public const int TokenNumber = 2;
        public const int TokenOperator = 3;
        public const int TokenText = 4;
        public const int TokenString = 5;
        public const int TokenSpace = 6;
        public const int TokenGlyph = 7;
        protected int tokenKind;
        /// <summary>
        /// Created only when the first entity position is recorded, so Spacings and EntityNames
        /// return null for content without such entities.
        /// </summary>
        protected Hashtable entityNames;
        /// <summary>
        /// Accumulates across every ReadText call; each text or entity node is appended to what is
        /// already here.
        /// </summary>
        protected string text = "";
        public AttributeHelper(MathMlParser parser) : base(parser)
        {
        }
        public AttributeHelper(MathMlParser parser, MathEntityReader reader) : base(parser, reader)
        {
        }
        protected override void BindFields()
        {
            // Set before calling the base method so the value is in place while the base binding
            // runs.
            elementType = 2;
            base.BindFields();
        }
        protected override void ReadPrefix(MathEntityReader reader)
        {
            // An element with no attributes also skips the base prefix reading, not just the loop
            // below.
            if (!reader.HasAttributes)
            {
                return;
            }
            base.ReadPrefix(reader);
            // Returns the reader to the element node after the base call, so MoveToNextAttribute
            // starts again from the first attribute.
            reader.MoveToElement();
            bool hasVariant = false;
            bool hasFontStyle = false;
            bool hasFontWeight = false;
            bool hasColor = false;
            string color = "";
            bool hasBackground = false;
            string background = "";
            bool hasSize = false;
            string fontSize = "";
            while (reader.MoveToNextAttribute())
            {
                switch (reader.Name)
                {
                case "mathvariant":
                    fontStyleCache = new ColorSpec(context, reader.Value);
                    hasVariant = true;
                    break;
                case "mathsize":
                    scriptLevelCache = new MathSizeAttribute(context, reader.Value, context.Style.ScriptLevel.Value);
                    hasSize = true;
                    break;
                case "mathcolor":
                    sizeCache = new MathColorAttribute(context, reader.Value);
                    hasColor = true;
                    break;
                case "mathbackground":
                    scriptSizeCache = new MathColorAttribute(context, reader.Value);
                    hasBackground = true;
                    break;
                // These three are only remembered as strings and applied after the loop, so their
                // place in the attribute list does not matter.
                case "fontsize":
                    fontSize = reader.Value;
                    break;
                case "fontweight":
                    directionCache = new DirectionValue(context, reader.Value);
                    hasFontWeight = true;
                    break;
                case "fontstyle":
                    fontStyleValue = new FontStyleAttribute(context, reader.Value);
                    hasFontStyle = true;
                    break;
                case "fontfamily":
                    fontFamilyValue = new FamilySource(context, reader.Value);
                    break;
                case "color":
                    color = reader.Value;
                    break;
                case "background":
                    background = reader.Value;
                    break;
                }
            }
            // Without mathvariant, fontstyle and fontweight only set flags on Variant.
            if (!hasVariant)
            {
                if (hasFontStyle)
                {
                    Variant.IsPreferred = true;
                }
                if (hasFontWeight)
                {
                    Variant.IsStrict = true;
                }
            }
            // The older attribute is used only when its math counterpart was not given and its
            // value is not empty.
            if (!hasColor && color.Length > 0)
            {
                sizeCache = new MathColorAttribute(context, color);
            }
            if (!hasBackground && background.Length > 0)
            {
                scriptSizeCache = new MathColorAttribute(context, background);
            }
            if (!hasSize && fontSize.Length > 0)
            {
                // Same construction as for mathsize, with the extra true argument marking a value
                // that came from fontsize.
                scriptLevelCache = new MathSizeAttribute(context, fontSize, context.Style.ScriptLevel.Value, true);
            }
        }
        protected void ReadText(MathEntityReader reader, string elementName)
        {
            reader.MoveToElement();
            // An empty element leaves text and entityNames unchanged.
            if (reader.IsEmptyElement)
            {
                return;
            }
            // Stops at the end tag with this local name or when input runs out; end tags with
            // other names do not stop it.
            while (reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.Equals(elementName)))
            {
                if (reader.NodeType != System.Xml.XmlNodeType.Whitespace)
                {
                    if (reader.NodeType == System.Xml.XmlNodeType.CDATA || reader.NodeType == System.Xml.XmlNodeType.Text)
                    {
                        // Each node is trimmed on its own, so whitespace at the edge between two
                        // adjacent nodes is dropped.
                        string remaining = NormalizeWhitespace(reader.Value);
                        int index;
                        // Splits at each character in SpaceCharacters; for remaining "xy" followed
                        // by such a character c and then "z", starting from empty text, "xy"+c is
                        // appended and c sits at index 2.
                        while (remaining.Length > 0 && (index = remaining.IndexOfAny(reader.SpaceCharacters)) != -1)
                        {
                            text += remaining.Substring(0, index + 1);
                            string entityName = reader.LookupEntity(remaining[index]);
                            if (entityName != null)
                            {
                                if (entityNames == null)
                                {
                                    entityNames = new Hashtable();
                                }
                                // Keyed by the index of the space character just appended, the
                                // last character of text.
                                entityNames[text.Length - 1] = entityName;
                            }
                            remaining = remaining.Remove(0, index + 1);
                        }
                        text += remaining;
                    }
                    if (reader.NodeType == System.Xml.XmlNodeType.EntityReference)
                    {
                        string resolved = reader.ResolveEntityName();
                        // An entity that resolves to nothing adds no text, only a warning.
                        if (resolved.Length == 0)
                        {
                            Context.Log.Warnings.Add(new Warning("Unknown entity (" + reader.Name + ")", "Dalronia.MathML", CreateSource(this)));
                        }
                        else
                        {
                            string normalized = NormalizeWhitespace(resolved);
                            // Only entities whose normalized value is one character get a recorded
                            // name.
                            if (normalized.Length == 1)
                            {
                                string entityName = reader.LookupEntity(reader.Name);
                                if (entityName != null)
                                {
                                    if (entityNames == null)
                                    {
                                        entityNames = new Hashtable();
                                    }
                                    // Keyed by text.Length before the append, the index the single
                                    // character is about to take.
                                    entityNames[text.Length] = entityName;
                                }
                            }
                            text += normalized;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The entities met in the text, by character position; the layout replaces each with its
        /// width.
        /// </summary>
        public Hashtable Spacings
        {
            get { return entityNames; }
        }

        public int TokenKind
        {
            get
            {
                return tokenKind;
            }
        }
        public Hashtable EntityNames
        {
            get
            {
                return entityNames;
            }
        }
        public string Text
        {
            get
            {
                return text;
            }
            // Replacing the text leaves entityNames keyed by the old character positions.
            set
            {
                text = value;
            }
        }
        private static char[] TrimChars = new char[] {' ', '\t', '\n', '\r'
            };
        public static string NormalizeWhitespace(string value)
        {
            // Trims only these four characters; a null value throws here.
            StringBuilder builder = new StringBuilder(value.Trim(TrimChars));
            for (int i = 0; i < builder.Length; i++)
            {
                if (IsWhiteSpace(builder[i]))
                {
                    int start = i;
                    builder[i] = ' ';
                    for (i++; i < builder.Length && IsWhiteSpace(builder[i]); i++)
                    {
                    }
                    // For "a \t\nb", i stops at 4 after the run starting at 1, removing two
                    // characters to give "a b"; i is reset so the loop continues after the single
                    // space.
                    builder.Remove(start + 1, i - start - 1);
                    i = start;
                }
            }
            return builder.ToString();
        }
        private static bool IsWhiteSpace(char c)
        {
            return c == ' ' || c == '\t' || c == '\n' || c == '\r';
        }
    }
}
