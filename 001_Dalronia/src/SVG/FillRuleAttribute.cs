/*
 * Parses the SVG fill-rule property into NonZero or EvenOdd and prints it back. A missing value is
 * looked up by attributeName among the presentation attributes of the SvgElement that context is
 * cast to. If the value is still missing after that, the text nonzero is parsed instead.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
    internal class FillRuleAttribute : XmlEnumAttribute
    {
        /// <value> Nonzero fill rule
        /// </value>
        public const int NonZero = 0;

        /// <value> Evenodd fill rule
        /// </value>
        public const int EvenOdd = 1;

        public FillRuleAttribute(XmlLoader context)
            : base(context)
        {
        }

        public FillRuleAttribute(XmlLoader context, string value)
            : base(context, value)
        {
        }

        public FillRuleAttribute(XmlLoader context, string value, string name)
            : base(context, value, name)
        {
        }

        /// <param name="value">the String representation of the animatedFillRule</param>
        /// <summary>initialize the animatedFillRule</summary>
        protected override void Parse(string value)
        {
            //first init value to attribute or default values
            if (value == null || 0 == value.Length)
            {
                if (null != attributeName)
                {
                    // The cast requires context to be an SvgElement, and GetResult supplies the
                    // parser keyed by attribute name.
                    PresentationAttributeParser parser = ((SvgElement)context).GetResult();
                    value = parser.Get(attributeName);
                }
            }
            // Covers both a null attributeName and a lookup that found nothing; for example, a
            // null value with no name gives "nonzero" and so NonZero.
            if (value == null || 0 == value.Length)
            {
                value = "nonzero";
            }

            string text;
            if ((text = value) != null)
            {
                switch (text)
                {
                    case "nonzero":
                    {
                        enumValue = NonZero;

                        return;
                    }

                    case "evenodd":
                    {
                        enumValue = EvenOdd;

                        return;
                    }

                    // Unknown text breaks out of the switch to the warning below, leaving
                    // enumValue unchanged.
                    default:
                    {
                        break;
                    }
                }

                context.AddWarning("Unknown fill-rule value", value);
            }
        }

        protected override void InitDefaults()
        {
            enumValue = NonZero;
        }

        public override string ToString()
        {
            string s = "";

            s += "\n    fill-rule : ";
            // Codes other than 0 or 1 print only the label.
            switch (Value)
            {
                case NonZero:
                {
                    s += "nonzero";

                    break;
                }

                case EvenOdd:
                {
                    s += "evenodd";

                    break;
                }
            }

            return s;
        }
    }
}
