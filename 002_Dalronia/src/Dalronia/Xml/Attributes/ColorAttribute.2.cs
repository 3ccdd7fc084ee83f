using System;

namespace Dalronia.Xml.Attributes
{
	using ValueWriter = Dalronia.TextBuilder;
    /// <summary>
    /// Represents color in style attribute
    /// </summary>
    public class ColorAttribute : StyleAttribute, IEquatable<StyleAttribute>
    {
        readonly Drawing.Colors.ColorValue value;
        /// <summary>
        /// Kept so that output reproduces the color exactly as it was written.
        /// </summary>
        readonly String sourceText;
        
        /// <summary>
        /// Initializes color attribute
        /// </summary>
        /// <param name="value">attribute color</param>
        /// <param name="sourceText">attribute source text</param>
        public ColorAttribute(Drawing.Colors.ColorValue value, String sourceText)
        {
            this.value = value;
            this.sourceText = sourceText;
        }

        public Drawing.Colors.ColorValue Color { get { return value; } }
        public Int32 Type { get { return -4; } }
        public void ToString(ValueWriter writer)
        {
            // Writes the original text rather than a form rebuilt from the color value.
            writer.Append(sourceText);
        }

        /// <summary>
        /// Determinates whether the instance is equal to the other.
        /// </summary>
        /// <param name="other">Color attribute</param>
        /// <returns>true if equal, false otherwise</returns>
        public bool Equals(ColorAttribute other)
        {
            if (ReferenceEquals(other, null))
                return false;
            // The same color written two different ways counts as unequal, because the source text
            // must match too.
            return value.Equals(other.value) && sourceText.Equals(other.sourceText);
        }
        
        /// <summary>
        /// Determinates whether the instance is equal to the attribute.
        /// </summary>
        /// <param name="attribute">Attribute</param>
        /// <returns>true if equal, false otherwise</returns>
        public bool Equals(StyleAttribute attribute)
        {
            return Equals(attribute as ColorAttribute);
        }
        
        /// <summary>
        /// Determinates whether the instance is equal to the obj.
        /// </summary>
        /// <param name="obj">Attribute</param>
        /// <returns>true if equal, false otherwise</returns>
        public override bool Equals(Object obj)
        {
            return Equals(obj as ColorAttribute);
        }

        public override int GetHashCode()
        {
            // Hashing only the color stays consistent with equality, because equal attributes
            // always have equal colors.
            return value.GetHashCode();
        }
        
        public override String ToString()
        {
            return sourceText;
        }
    }
}
