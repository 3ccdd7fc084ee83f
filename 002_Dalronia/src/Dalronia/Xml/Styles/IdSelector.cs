/*
 * Matches nodes whose id attribute text equals a given id exactly, and prints as #id; Kind reports
 * Id, which Selector.Weight counts in IdCount.
 */
namespace Dalronia.Xml.Styles {
	using AttributeValue = Dalronia.Xml.IAttribute;
    using System;

    public class IdSelector : IStyleFilter {
        private readonly string id;
        private readonly Tag idTag;

        internal IdSelector(string id, Tag idTag) {
            // Empty ids and a null tag are refused, so an attribute with empty text never matches.
            if (String.IsNullOrEmpty(id) || ReferenceEquals(idTag, null))
                throw new ArgumentException("id or idTag");

            this.id = id;
            this.idTag = idTag;
        }

        public BorderStyle2 Kind {
            get { return BorderStyle2.Id; }
        }

        public string Id {
            get { return id; }
        }

        public bool Matches(IXmlNode node) {
            if (node == null)
                return false;

            AttributeValue attribute = node.Attributes.Get(idTag);
            // A missing attribute and a different text both give false.
            if (attribute != null) {
                string text = attribute.ToString();

                if (text == id)
                    return true;

                return false;
            }

            return false;
        }

        public override string ToString() {
            return String.Format("#{0}", id);
        }
    }
}
