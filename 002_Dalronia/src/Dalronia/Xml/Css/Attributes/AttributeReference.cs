/*
 * Represents a CSS attr(...) content value holding the referenced attribute's tag. Type reports
 * ContentProperty.AttrValue, and ToString writes it back as attr(tag).
 */
using System;
using Dalronia.Collections;
using Dalronia.Publisher.Layout;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes {
	using ValueWriter = Dalronia.TextBuilder;
	using AttributeValue = Dalronia.Xml.IAttribute;
    public class AttributeReference : AttributeValue, IEquatable<AttributeValue> {

        internal AttributeReference(Tag tag) {
            this.tag = tag;
        }

        public bool Equals(AttributeValue other) {
            // Null and any other IAttribute type are unequal. Two references are equal when their
            // tags compare equal with ==.
            AttributeReference another = other as AttributeReference;
            if (another == null)
                return false;

            if (another.tag == this.tag)
                return true;

            return false;
        }

        public int Type {
            get { return ContentProperty.AttrValue; }
        }

        public void ToString(ValueWriter writer) {
            writer.Append(string.Format("attr({0})", this.tag));
        }

        public Tag Tag {
            get { return tag; }
        }

        private readonly Tag tag;
    }
}
