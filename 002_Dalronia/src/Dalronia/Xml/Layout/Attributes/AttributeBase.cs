/*
 * Serves as a base for layout attribute parsers: it reads attribute text into values stored on a
 * node with this parser as the key, and works out a node's effective value by walking up through
 * its parents. TryParseAttribute and ParsePositiveLength store a value only when parsing succeeds.
 * ParseValue scans one quoted, url(...) or bare token and returns its raw slice. Both
 * GetEffectiveValue overloads follow one cascade rule: a node's own value wins unless its type is
 * Inherit, a missing value moves up to the parent only when InheritByDefault is set, and otherwise
 * GetDefaultAttribute supplies the fallback.
 */
using System;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using AttributeValue = Dalronia.Xml.IAttribute;

namespace Dalronia.Xml.Layout.Attributes
{
	using XmlContext = Dalronia.Xml.ParseContext;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using AttributeValueType = Dalronia.Xml.Attributes.AttributeType;
    public class AttributeBase : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        /// <summary>
        /// Wraps the base class's Inherited flag. It decides whether a node with no value of its
        /// own takes its parent's value in GetEffectiveValue.
        /// </summary>
        protected bool InheritByDefault
        {
            get { return this.Inherited; }
            set { this.Inherited = value; }
        }

        protected AttributeBase(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag)
        {
        }

        /// <summary>
        /// The whole text as a length expression, stored on the node; false leaves the node unchanged.
        /// </summary>
        protected bool TryReadExpression(XmlContext text, XmlNode2 node)
        {
            return this.TryReadLength(text, node);
        }

        /// <summary>
        /// A length written without a sign (so never negative) that takes up the whole text; it is
        /// stored on the node. Other text leaves the node unchanged and gives false.
        /// </summary>
        protected bool ParsePositiveLength(XmlContext text, XmlNode2 node)
        {
            int index = 0;
            if (text.SkipWhitespace(ref index))
            {
                AttributeValue length = this.ReadLength(text, ref index, 0, false, false, false);
                if (length != null && !text.SkipWhitespace(ref index))
                {
                    node.Attributes[this] = length;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Text that starts with a quote or url( at position zero goes through ParseValue, and
        /// anything else is stored whole as a string. Leading white space is not skipped first, so
        /// " 'a'" takes the whole-string branch. Only the ParseValue branch can fail, and then the
        /// node is left unchanged. The end position from ParseValue is not checked, so text after
        /// the first token is dropped.
        /// </summary>
        protected bool TryParseAttribute(XmlContext text, XmlNode2 node)
        {
            int position = 0;
            AttributeValue attribute;
            if (text.StartsWith("url(", position) || text[position] == '\'' || text[position] == '"')
            {
                attribute = AttributeBase.ParseValue(text, ref position, node);
            }
            else
            {
                attribute = new Dalronia.Xml.Attributes.StringAttribute(text.ToString());
            }
            if (attribute == null)
            {
                return false;
            }
            node.Attributes[this] = attribute;
            return true;
        }

        /// <summary>
        /// Reads one token after leading white space and returns its raw text, with quotes or the
        /// url( ) wrapper included. On failure it returns null and moves position back to the token
        /// start, which is after the skipped white space.
        /// </summary>
        protected static AttributeValue ParseValue(XmlContext text, ref int position, XmlNode2 node)
        {
            text.SkipWhitespace(ref position);
            int start = position;
            switch (text[position])
            {
                // For 'abc' in a five-character text, the loop stops on the closing quote at 4 and
                // the step past it gives 5, so the slice is all of 'abc'.
                case '\'':
                    do
                    {
                        position++;
                    }
                    while (position < text.Length && text[position] != '\'');
                    position++;
                    break;
                case '\"':
                    do
                    {
                        position++;
                    }
                    while (position < text.Length && text[position] != '"');
                    position++;
                    break;
                case 'u':
                    {
                        if (!text.StartsWith("url(", position))
                        {
                            // A token that starts with u but not url( leaves position at start, so
                            // the final range check returns null instead of reading it as a bare
                            // word.
                            break;
                        }
                        position += 4;
                        text.SkipWhitespace(ref position);
                        if (text[position] == '"')
                        {
                            do
                            {
                                position++;
                            }
                            while (position < text.Length && text[position] != '"');
                            position++;
                            text.SkipWhitespace(ref position);
                        }
                        else if (text[position] == '\'')
                        {
                            do
                            {
                                position++;
                            }
                            while (position < text.Length && text[position] != '\'');
                            position++;
                            text.SkipWhitespace(ref position);
                        }
                        else
                        {
                            // An unquoted address runs up to the first ')', so it cannot contain
                            // one.
                            while (position < text.Length && text[position] != ')')
                            {
                                position++;
                            }
                        }
                        if (text[position] == ')')
                        {
                            position++;
                            text.SkipWhitespace(ref position);
                            // The slice also covers the white space skipped after the closing
                            // parenthesis.
                            return new Dalronia.Xml.Attributes.StringAttribute(text.ToString(start, position - start));
                        }
                        // When no closing parenthesis is found, the position is moved back and the
                        // method fails.
                        position = start;
                        return null;
                    }
                default:
                    // A bare token ends at the first white space or at the end of the text.
                    while (position < text.Length && !char.IsWhiteSpace(text[position]))
                    {
                        position++;
                    }
                    break;
            }
            // position > start rejects an empty token. position <= Length rejects an unclosed
            // quote, because the step past the missing quote leaves position at Length + 1.
            if (position > start && position <= text.Length)
            {
                return new Dalronia.Xml.Attributes.StringAttribute(text.ToString(start, position - start));
            }
            position = start;
            return null;
        }

        /// <summary>
        /// Walks from node toward the root. An explicit Inherit value always moves up, whatever
        /// InheritByDefault says. A missing value, or a node with no attribute table, moves up only
        /// when InheritByDefault is true. The default is then asked for with the node where the
        /// walk stopped, or with null when it went past the root.
        /// </summary>
        public override AttributeValue GetEffectiveValue(XmlNode2 node)
        {
            while (true)
            {
                if (node.Attributes != null)
                {
                    AttributeValue attribute = node.Attributes.Get(this);
                    if (attribute != null)
                    {
                        if (attribute.Type != AttributeValueType.Inherit)
                            return attribute;
                    }
                    else if (!this.InheritByDefault)
                        break;
                }
                else if (!this.InheritByDefault)
                    break;

                XmlNode2 parent = node.Parent;
                node = parent;
                if (parent == null)
                    break;
            }
            return this.GetDefaultAttribute(node);
        }

        /// <summary>
        /// Follows the same cascade, but a non-null attribute from the caller stands in for the
        /// first node's own value. Ancestors are always read from their own tables.
        /// </summary>
        public override AttributeValue GetEffectiveValue(XmlNode2 node, AttributeValue attribute)
        {
            while (true)
            {
                if (attribute == null && node.Attributes != null)
                {
                    attribute = node.Attributes.Get(this);
                }
                if (attribute != null)
                {
                    if (attribute.Type != AttributeValueType.Inherit)
                    {
                        return attribute;
                    }
                }
                else if (!this.InheritByDefault)
                {
                    break;
                }
                node = node.Parent;
                if (node == null)
                {
                    break;
                }
                // Cleared so the parent's own value is looked up instead of the child's Inherit
                // value being reused.
                attribute = null;
            }
            return this.GetDefaultAttribute(node);
        }

        /// <summary>
        /// Subclasses can override this to derive the fallback from the node, which may be null.
        /// Here it always returns InitialValue.
        /// </summary>
        protected virtual AttributeValue GetDefaultAttribute(XmlNode2 node)
        {
            return this.InitialValue;
        }
    }
}
