/*
 * Parses a numeric attribute value with an optional unit suffix and stores the resulting
 * UnitLength on the node. Suffixes are looked up in a NameTable that maps each suffix to a code.
 * Unitless and fixed-decimal values are turned into percentages before storing, and values the
 * unit parser rejects go to ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Collections;
    using Dalronia.Core;
    using System;

    internal class LengthUnit
    {
        private static NameTable units;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static LengthUnit()
        {
            units = new NameTable(15);
            Parser = new XmlTreeParser.AttributeParseHandler(LengthUnit.Parse);
            units.Add("cm", 2);
            units.Add("deg", 9);
            units.Add("grad", 10);
            units.Add("in", 5);
            units.Add("mm", 1);
            // The empty suffix lets a bare number such as 50 match a unit entry.
            units.Add("", 0);
            units.Add("pc", 6);
            units.Add("%", 7);
            units.Add("pt", 3);
            units.Add("px", 4);
            units.Add("rad", 8);
            units.Add("ex", 12);
            units.Add("em", 11);
            units.Add("fd", 14);
        }

        private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            int position = 0;
            TextSlice value = source.AttributeValue.Trim();
            UnitLength length = CssValueParser.ParseUnitValueWith(units, value, ref position);
            if (length != null)
            {
                // Inside Dalronia.XML.Css the name LengthUnit means this class, so the unit enum
                // has to be reached through global::.
                if (length.Unit == global::Dalronia.XML.LengthUnit.Number)
                {
                    length.Unit = global::Dalronia.XML.LengthUnit.Percent;
                }
                else if (length.Unit == global::Dalronia.XML.LengthUnit.FixedDecimal)
                {
                    length.Unit = global::Dalronia.XML.LengthUnit.Percent;
                    // Fixed-decimal values are rescaled by 1/65536, so 131072 becomes 2 percent.
                    length.Value /= 65536.0;
                }
                node.Attributes.Add(source.CurrentAttributeTag, length);
            }
            else
            {
                ElementInfo.ValidateAttribute(source, context, node);
            }
        }
    }
}
