/*
 * Holds font attributes with no behaviour of its own. Unset values are marked by sentinels: null
 * for the nullable flags, the colour and the attribute values, int.MinValue for Charset, NaN for
 * Size and an empty string for Name. Readers should check for these before using a value.
 */
using Dalronia.Xml.Attributes;

namespace Dalronia.Styling
{
    using Dalronia.Drawing.Colors;

    internal class Font
    {
        private bool? bold;
        private int charset = int.MinValue;
        private ColorValue color;
        private bool? italic;
        private bool? strikeout;
        private AttributeValue familyName;
        /// <summary>
        /// Test with double.IsNaN, because NaN never compares equal to itself.
        /// </summary>
        private double size = double.NaN;
        private AttributeValue pitch;
        private AttributeValue scheme;
        private string name = "";
        private bool? visible;

        public bool? Visible { get { return visible; } set { visible = value; } }

        public string Name { get { return name; } set { name = value; } }

        public bool? Bold { get { return bold; } set { bold = value; } }

        public int Charset { get { return charset; } set { charset = value; } }

        public ColorValue Color { get { return color; } set { color = value; } }

        public bool? Italic { get { return italic; } set { italic = value; } }

        public bool? Strikeout { get { return strikeout; } set { strikeout = value; } }

        public AttributeValue FamilyName { get { return familyName; } set { familyName = value; } }

        public double Size { get { return size; } set { size = value; } }

        public AttributeValue Pitch { get { return pitch; } set { pitch = value; } }

        public AttributeValue Scheme { get { return scheme; } set { scheme = value; } }
    }
}
