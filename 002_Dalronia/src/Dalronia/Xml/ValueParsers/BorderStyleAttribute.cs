/*
 * An immutable attribute value that pairs an integer type with its text. Formatting writes the
 * text unchanged, and equality requires both fields to match.
 */
using System;

namespace Dalronia.Xml.ValueParsers
{
    internal class BorderStyleAttribute : IAttribute, IEquatable<IAttribute>, IEquatable<BorderStyleAttribute>
    {
        private readonly int type;
        private readonly string value;

        public BorderStyleAttribute(int type, string value)
        {
            this.type = type;
            this.value = value;
        }

        public int Type
        {
            get { return type; }
        }

        public void ToString(TextBuilder builder)
        {
            builder.Append(value);
        }

        public bool Equals(IAttribute rest)
        {
            // Any other IAttribute kind becomes null through the cast, so it compares unequal.
            return Equals(rest as BorderStyleAttribute);
        }

        public bool Equals(BorderStyleAttribute other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (!value.Equals(other.value))
                return false;

            return type.Equals(other.type);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as BorderStyleAttribute);
        }

        public override int GetHashCode()
        {
            // Hashing on the type alone agrees with Equals, because equal instances share a type.
            // Values that differ only in their text collide.
            return type;
        }

        public override string ToString()
        {
            return value;
        }
    }
}
