/*
 * Tests one named attribute of a node against a string under a chosen operator, and writes the
 * test back as bracket text. Matches reads the attribute's ToString text and applies the operator;
 * Kind reports Attribute, which Selector.Weight counts as a class-level item.
 */
namespace Dalronia.Xml.Styles {
	using AttributeValue = Dalronia.Xml.IAttribute;
    using System;
    using System.Text.RegularExpressions;

    /// <summary>[E[foo]]</summary>
    public class AttributeSelector : IStyleFilter {
        private readonly Tag name;
        private readonly string value;
        private readonly SelectorOperator op;

        /// <summary>
        /// Nothing is checked here; the Exists operator ignores value, but every other operator
        /// uses it as it stands.
        /// </summary>
        internal AttributeSelector(Tag name, string value, SelectorOperator op) {
            this.name = name;
            this.value = value;
            this.op = op;
        }

        public Tag Name {
            get { return name; }
        }

        public BorderStyle2 Kind {
            get { return BorderStyle2.Attribute; }
        }

        public bool Matches(IXmlNode node) {
            if (node == null)
                return false;

            AttributeValue attribute = node.Attributes.Get(name);
            if (attribute == null)
                return false;

            string text = attribute.ToString();
            switch (op) {
                case SelectorOperator.DashMatch:
                    // A DashMatch value must equal the text or be followed by a hyphen; "en" matches
                    // "en-US" and "en" alone.
                    if (text == value || text.StartsWith(String.Format("{0}-", value)))
                        return true;
                    break;

                // An empty value makes BeginsWith, EndsWith and Contains succeed for any attribute
                // that is present.
                case SelectorOperator.BeginsWith:
                    if (text.StartsWith(value))
                        return true;
                    break;

                // Exists succeeds as soon as the attribute is present, whatever its text.
                case SelectorOperator.Exists:
                    return true;

                case SelectorOperator.EndsWith:
                    if (text.EndsWith(value))
                        return true;
                    break;

                case SelectorOperator.Includes:
                    // Builds a regex from the escaped value that accepts it only as a whole
                    // space-separated word: for value b, the text a b c matches through the middle
                    // alternative and abc does not; other whitespace such as tabs doesn't separate
                    // words.
                    Regex regex = new Regex(String.Format("(^{0} )|( {0} )|( {0}$)|(^{0}$)", Regex.Escape(value)));
                    if (regex.IsMatch(text))
                        return true;
                    break;

                case SelectorOperator.Equal:
                    if (text == value)
                        return true;
                    break;

                case SelectorOperator.Contains:
                    if (text.IndexOf(value) > -1)
                        return true;
                    break;

                // Unknown operators fall through to false.
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// The value is written unquoted after the operator symbol, and Exists prints only the
        /// name; an unknown operator yields [#ERROR].
        /// </summary>
        public override string ToString() {
            switch (op) {
                case SelectorOperator.DashMatch:
                    return String.Format("[{0}|={1}]", name, value);
                case SelectorOperator.BeginsWith:
                    return String.Format("[{0}^={1}]", name, value);
                case SelectorOperator.Exists:
                    return String.Format("[{0}]", name);
                case SelectorOperator.EndsWith:
                    return String.Format("[{0}$={1}]", name, value);
                case SelectorOperator.Includes:
                    return String.Format("[{0}~={1}]", name, value);
                case SelectorOperator.Equal:
                    return String.Format("[{0}={1}]", name, value);
                case SelectorOperator.Contains:
                    return String.Format("[{0}*={1}]", name, value);
                default:
                    return "[#ERROR]";
            }
        }

    }
}
