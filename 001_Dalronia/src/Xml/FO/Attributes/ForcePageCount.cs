/*
 * Parses the force-page-count value into Values.Inherit or an XmlEnum code matching the constants
 * below, and warns on any other text.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using AttributeName = Dalronia.Xml.PropertyName;
using System.Xml;

using Dalronia.Unicode;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Attributes
{
    internal class ForcePageCount
    {
        public const byte Auto = 1;
        public const byte Even = 2;
        public const byte Odd = 3;
        public const byte EndOnEven = 4;
        public const byte EndOnOdd = 5;
        public const byte NoForce = 6;

        /// <summary>
        /// Returns the value directly instead of writing into the store. For example, "even" gives
        /// 2 and "end-on-odd" gives 5. Unrecognized text, matched exactly and case-sensitively,
        /// raises a warning located at the element and name, and the result is null.
        /// </summary>
        public static IAttributeValue Parse( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            switch( value)
            {
                case "inherit":
                    return Values.Inherit;
                case "even":
                    return new XmlEnum( 2);
                case "odd":
                    return new XmlEnum( 3);
                case "end-on-even":
                    return new XmlEnum( 4);
                case "end-on-odd":
                    return new XmlEnum( 5);
                case "no-force":
                    return new XmlEnum( 6);
                default:
                    factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
                    return null;
            }
        }
    }
}
