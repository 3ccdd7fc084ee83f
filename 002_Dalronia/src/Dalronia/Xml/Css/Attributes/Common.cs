/*
 * Groups CSS property parsers that first try a whole-value keyword table and, when that fails,
 * fall back to a structured form. Text-edge takes a list of edge keywords, clip takes a rect( or
 * inset-rect( function with four coordinates, and border colour takes a colour or a URL with an
 * optional fallback. Each Parse either stores one value in owner.Attributes, keyed by the parser
 * itself, or calls ReportInvalidValue. BorderColorAttribute also resolves the effective value by
 * walking sibling nodes: it follows inherit and redirects currentColor to another property.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using PropertyKey = Dalronia.Xml.AttributeFactory;
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ErrorCallback = Dalronia.Xml.XmlTree;
	using StyleNode = Dalronia.Xml.IXmlNode;
	using ValueReader = Dalronia.Xml.ParseContext;
    #region text-edge

    internal class TextEdgeAttribute : CssAttributeParser
    {
        #region Fields

        /// <summary>
        /// Constants 0 and 1 belong to the whole-value table; 2 to 4 come only from the list form
        /// through EdgeKeywords.
        /// </summary>
        public const int Inherit = 0;
        public const int None = 1;
        public const int Start = 2;
        public const int End = 3;
        public const int EndEdge = 4;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(Inherit, "inherit", None, "none");

        /// <summary>
        /// A separate table for list items, so inherit and none are not accepted inside a list.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> EdgeKeywords =
            PropertyKey.CreateKeywords(Start, "start", End, "end", EndEdge, "end-edge");

        #endregion

        #region Constructors

        internal TextEdgeAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion

        #region Methods

        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            // When the value is not a lone inherit or none, it is read as a sequence of edge
            // keywords collected into one ListAttribute.
            if (!TryReadKeyword(source, owner, AttributeValues))
            {
                Dalronia.Xml.Attributes.ListAttribute target = new Dalronia.Xml.Attributes.ListAttribute();
                IAttributeValue item;
                int index = 0;
                while (!source.SkipWhitespace(ref index))
                {
                    // Reading stops at the first token that is not start, end or end-edge.
                    if ((item = ReadKeyedValue(source, ref index, owner, EdgeKeywords)) == null)
                        break;
                    target.Items.Add(item);
                }

                // An empty list means no edge keyword was read at all, so the value is rejected
                // and nothing is stored.
                if (target.Items.Count == 0)
                {
                    ReportInvalidValue(source, owner, lineInfo, context);
                    return;
                }

                owner.Attributes[this] = target;
            }
        }

        #endregion
    }

    #endregion //text-edge

    #region clip

    internal class ClipAttribute : CssAttributeParser
    {
        #region Fields

        public const int Inherit = 0;
        public const int Auto = 1;

        /// <summary>
        /// The inherit and auto keywords serve both as whole values and as single coordinates
        /// inside the function.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(Inherit, "inherit", Auto, "auto");

        #endregion

        #region Constructors

        public ClipAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion

        #region Methods

        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            if (!TryReadKeyword(source, owner, AttributeValues))
            {
                int index = 0;
                // The SkipWhitespace check runs before any function name is looked for, and its
                // failure rejects the value outright.
                if (!source.SkipWhitespace(ref index))
                {
                    ReportInvalidValue(source, owner, lineInfo, context);
                    return;
                }

                // Holds a form marker followed by four coordinates, five items in all.
                Dalronia.Xml.Attributes.ListAttribute target = new Dalronia.Xml.Attributes.ListAttribute(5, source);
                // Item 0 records which function was written, 0 for rect( and 1 for inset-rect(.
                // The index then skips the name and its opening parenthesis, 5 and 11 characters
                // respectively.
                if (source.StartsWith("rect(", index))
                {
                    index += 5;
                    target.Items.Add(new Dalronia.Xml.Attributes.IntegerAttribute(0));
                }
                else if (source.StartsWith("inset-rect(", index))
                {
                    index += 11;
                    target.Items.Add(new Dalronia.Xml.Attributes.IntegerAttribute(1));
                }
                else
                {
                    ReportInvalidValue(source, owner, lineInfo, context);
                    return;
                }

                // Each coordinate is tried as a number first, then as inherit or auto; the first
                // token that is neither ends the loop.
                while (index < source.Length)
                {
                    IAttributeValue item = ReadNumberValue(source, ref index, owner);
                    if (item == null)
                    {
                        item = ReadKeyedValue(source, ref index, owner, AttributeValues);
                        if (item == null)
                            break;
                    }

                    target.Items.Add(item);
                }
                // The marker plus exactly four coordinates are required, and the next character
                // must be ')'. For example, rect( with four values gives five items and goes on to
                // the final check, while three values give four items and are rejected.
                if (target.Items.Count == 5 && source[index] == ')')
                {
                    // After the ')', the trailing SkipWhitespace check decides between storing the
                    // list and reporting it.
                    ++index;
                    if (!source.SkipWhitespace(ref index))
                    {
                        owner.Attributes[this] = target;
                        return;
                    }
                }

                // Reached on a wrong item count, a missing ')' or a failed trailing check.
                ReportInvalidValue(source, owner, lineInfo, context);
            }
        }

        #endregion
    }

    #endregion //clip

    #region color

    internal class BorderColorAttribute : CssAttributeParser
    {
        #region Fields

        public const int Inherit = 0;
        public const int None = 1;
        public const int CurrentColor = 2;

        /// <summary>
        /// Key of the property whose value on a node is returned when that node's own value is
        /// currentColor.
        /// </summary>
        private PropertyKey currentColorSource;

        /// <summary>
        /// Returned when the walk finds no value; the constructor falls back to the none keyword if
        /// it is given null.
        /// </summary>
        private readonly IAttributeValue defaultValue;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(Inherit, "inherit", None, "none", CurrentColor, "currentColor");

        #endregion

        #region Constructors

        public BorderColorAttribute(Tag startTag, Tag endTag, IAttributeValue defaultValue, PropertyKey currentColorSource)
            : base(startTag, endTag)
        {
            // AttributeValues already exists here because field initializers run before the
            // constructor body.
            this.defaultValue = defaultValue ?? AttributeValues["none"];
            this.currentColorSource = currentColorSource;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Always true, so a node without its own value does not stop the walk in
        /// GetEffectiveValue.
        /// </summary>
        public override bool Inherited
        {
            get
            {
                return true;
            }
        }

        #endregion

        protected override IAttributeValue DefaultValue
        {
            get
            {
                return defaultValue;
            }
        }

        #region Methods

        /// <summary>
        /// Starts at node and moves along NextSibling. A missing value or inherit (type 0, matching
        /// Inherit) moves on. currentColor (type 2, matching CurrentColor) returns that node's
        /// currentColorSource value. Any other value is returned as is. When the chain runs out, or
        /// Inherited is false for a node with no value, DefaultValue is returned.
        /// </summary>
        public override IAttributeValue GetEffectiveValue(StyleNode node)
        {
            do
            {
                IAttributeValue attribute = node.Attributes.Get(this);
                bool flag;
                if (attribute != null)
                {
                    if (attribute.Type == 0)
                        flag = true;
                    else if (attribute.Type == 2)
                        return node.Attributes[currentColorSource];
                    else
                        return attribute;
                }
                else
                {
                    flag = Inherited;
                }
                if (!flag) break;
                node = node.NextSibling;
            } while (node != null);
            return DefaultValue;
        }

        public override void Parse(ValueReader source, StyleNode owner, System.Xml.IXmlLineInfo lineInfo,
            ErrorCallback context)
        {
            // Forms are tried in order: a keyword, then a colour with an optional ICC part, then a
            // URL or string alone or followed by a fallback keyword or colour.
            if (!TryReadKeyword(source, owner, AttributeValues))
            {
                int index = 0;
                // A colour that is read is either stored alone or, when the trailing
                // SkipWhitespace check fails, reported; no URL form is tried after it.
                IAttributeValue attribute = ReadColorWithIcc(source, ref index, owner);
                if (attribute != null)
                {
                    if (!source.SkipWhitespace(ref index))
                    {
                        owner.Attributes[this] = attribute;
                        return;
                    }

                    ReportInvalidValue(source, owner, lineInfo, context);
                    return;
                }

                if ((attribute = ReadUrlOrString(source, ref index, true, null, owner)) != null)
                {
                    if (!source.SkipWhitespace(ref index))
                    {
                        owner.Attributes[this] = attribute;
                        return;
                    }

                    // For a URL with more text after it, a two-item list holds the URL and its
                    // fallback; the null in slot 1 is a placeholder that the next reads overwrite.
                    Dalronia.Xml.Attributes.ListAttribute collection = new Dalronia.Xml.Attributes.ListAttribute(2, source);
                    collection.Items.Add(attribute);
                    collection.Items.Add(null);
                    // The fallback is first tried as a keyword such as none or currentColor, and
                    // the list is stored only if that keyword also passes the trailing check.
                    if ((collection.Items[1] = ReadKeyedValue(source, ref index, owner, AttributeValues)) != null &&
                        !source.SkipWhitespace(ref index))
                    {
                        owner.Attributes[this] = collection;
                        return;
                    }

                    // Otherwise slot 1 is read as a colour from the index as the keyword attempt
                    // left it.
                    if ((collection.Items[1] = ReadColorWithIcc(source, ref index, owner)) != null)
                    {
                        if (!source.SkipWhitespace(ref index))
                        {
                            owner.Attributes[this] = collection;
                            return;
                        }
                        ReportInvalidValue(source, owner, lineInfo, context);
                        return;
                    }
                }
                else
                    ReportInvalidValue(source, owner, lineInfo, context);
            }
        }

        #endregion
    }

    #endregion //color

    #region none-or-start

    /// <summary>
    /// Accepts only inherit, none or start as the whole value.
    /// </summary>
    internal class NoneOrStartAttribute : CssAttributeParser
    {
        #region Fields

        public const int Inherit = 0;
        public const int None = 1;
        public const int Start = 2;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(Inherit, "inherit", None, "none", Start, "start");

        #endregion

        #region Constructors

        internal NoneOrStartAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion

        #region Methods

        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            if (!TryReadKeyword(source, owner, AttributeValues))
                ReportInvalidValue(source, owner, lineInfo, context);
        }

        #endregion
    }

    #endregion //none-or-start
}
