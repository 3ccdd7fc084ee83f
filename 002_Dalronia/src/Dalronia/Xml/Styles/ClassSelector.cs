/*
 * Matches nodes whose class attribute lists a given class name among its space-separated words,
 * and prints as .name; Kind reports Class, which Selector.Weight counts as class-level.
 */
namespace Dalronia.Xml.Styles {
	using AttributeValue = Dalronia.Xml.IAttribute;
    using System;

    public class ClassSelector : IStyleFilter {
        private readonly string cssClass;
        private readonly Tag classTag;

        internal ClassSelector(string cssClass, Tag classTag) {
            // Empty class names and a null tag are refused, so Matches never compares against an
            // empty string.
            if (String.IsNullOrEmpty(cssClass) || ReferenceEquals(classTag, null))
                throw new ArgumentException("cssClass or classTag");

            this.cssClass = cssClass;
            this.classTag = classTag;
        }

        public BorderStyle2 Kind {
            get { return BorderStyle2.Class; }
        }

        public string ClassName {
            get { return cssClass; }
        }

        public bool Matches(IXmlNode node) {
            if (node == null)
                return false;

            AttributeValue attribute = node.Attributes.Get(classTag);
            if (attribute != null) {
                // Splitting on single spaces leaves empty words where spaces are doubled; for a  b
                // the words are a, empty and b, and b still matches.
                string[] classes = attribute.ToString().Split(new Char[] { ' ' });
                foreach (String name in classes)
                    if (name == cssClass)
                        return true;
                return false;
            }

            return false;
        }

        public override string ToString() {
            return String.Format(".{0}", cssClass);
        }
    }
}
