/*
 * Three parsers for attribute text. One keeps the text as a plain string, one defers to the
 * general value parser, and one recognizes the letter-value keywords. The last two warn on text
 * they cannot use and then return null.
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
    internal class LetterValue
    {
        public const byte Auto = 1;
        public const byte Alphabetic = 2;
        public const byte Traditional = 3;

        /// <summary>
        /// Wraps the raw text without checking it, so it never warns and never returns null, even
        /// for an empty string.
        /// </summary>
        public static IAttributeValue Parse( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            return new Dalronia.Xml.ElementTree.String( value);
        }
        /// <summary>
        /// Returns whatever ValueResolver.ParseValue gives. A null result still reaches the caller
        /// after the warning is raised.
        /// </summary>
        public static IAttributeValue ParseValue( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            IAttributeValue result = ValueResolver.ParseValue( factory, value);
            if( result == null)
                factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
            return result;
        }
        /// <summary>
        /// Maps inherit, auto (1), alphabetic (2) and traditional (3), matching exactly and
        /// case-sensitively. Any other text raises a warning and yields null.
        /// </summary>
        public static IAttributeValue ParseLetterValue( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            switch( value)
            {
                case "inherit":
                    return Values.Inherit;
                case "auto":
                    return new XmlEnum( 1);
                case "alphabetic":
                    return new XmlEnum( 2);
                case "traditional":
                    return new XmlEnum( 3);
            }
            factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
            return null;
        }
    }
}
