/*
 * Parses the SVG direction property into Ltr or Rtl. When no value is given directly, it looks the
 * value up among presentation attributes. Parse casts context to SvgElement to reach the
 * PresentationAttributeParser returned by GetResult, which is why the constructors take an
 * SvgElement.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
    internal class DirectionAttribute : XmlEnumAttribute
    {
        public const int Ltr = 0;
        public const int Rtl = 1;

        public DirectionAttribute(SvgElement element)
            : base(element)
        {
        }

        public DirectionAttribute(SvgElement element, string value)
            : base(element, value)
        {
        }

        public DirectionAttribute(SvgElement element, string value, string name)
            : base(element, value, name)
        {
        }

        /// <param name="value">the String representation of the animatedDirection</param>
        /// <summary>initialize the animatedDirection</summary>
        protected override void Parse(string value)
        {
            //first init value to attribute or default values
            if (value == null || 0 == value.Length)
            {
                // The lookup uses attributeName as its key. With no name, a null or empty value
                // matches nothing below and leaves enumValue unchanged.
                if (null != attributeName)
                {
                    PresentationAttributeParser parser = ((SvgElement)context).GetResult();
                    value = parser.Get(attributeName);
                    // An empty lookup result settles on Ltr without any further matching.
                    if (null == value || 0 == value.Length)
                    {
                        enumValue = Ltr;
                        return;
                    }
                }
            }

            string text;
            if ((text = value) != null)
            {
                // Any other text, including a difference in case, falls through with no warning
                // and no change to enumValue.
                if (text == "ltr")
                {
                    enumValue = Ltr;
                    return;
                }
                else if (text == "rtl")
                {
                    enumValue = Rtl;
                    return;
                }
            }
        }

        protected override void InitDefaults()
        {
            enumValue = Ltr;
        }

        public override string ToString()
        {
            string s = "";

            s += "\n    direction : ";
            switch (Value)
            {
                case Ltr:
                    s += "ltr";
                    break;
                case Rtl:
                    s += "rtl";
                    break;
            }

            return s;
        }
    }
}
