/*
 * Parses angle values. A "deg" unit is removed and the remaining text goes to the general value
 * parser, with "inherit", and in ParseAngle also "auto", handled as keywords. Unparsable text
 * raises a warning and yields null.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using System.Xml;

using Dalronia.Unicode;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Attributes
{
    internal class ReferenceOrientation
    {
        public const byte Auto = 1;

        public static IAttributeValue ParseAngle( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            IAttributeValue result;
            switch( value)
            {
                case "inherit":
                    return Values.Inherit;
                case "auto":
                    return new XmlEnum( 1);
                default:
                    // String.Replace removes every "deg" in the text, not only a trailing one, so
                    // "90deg" becomes "90". The warning then shows the stripped text.
                    value = value.Replace( "deg", "");
                    if( (result = ValueResolver.ParseValue( factory, value)) == null)
                        factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
                    return result;
            }
        }
        /// <summary>
        /// Same as ParseAngle but without the "auto" keyword, so "auto" goes to the value parser
        /// and is reported if that yields null.
        /// </summary>
        public static IAttributeValue ParseAngleValue( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            IAttributeValue result;
            switch( value)
            {
                case "inherit":
                    return Values.Inherit;
            }
            value = value.Replace( "deg", "");
            if( (result = ValueResolver.ParseValue( factory, value)) == null)
                factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
            return result;
        }
    }
}
