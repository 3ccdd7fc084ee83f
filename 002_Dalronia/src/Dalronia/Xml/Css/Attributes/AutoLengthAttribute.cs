using System;

namespace Dalronia.Xml.Css.Attributes
{
	using PropertyKey = Dalronia.Xml.AttributeFactory;
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ErrorCallback = Dalronia.Xml.XmlTree;
	using StyleNode = Dalronia.Xml.IXmlNode;
	using ValueReader = Dalronia.Xml.ParseContext;
    /// <summary>
    /// Reads inherit, auto or a number.
    /// </summary>
    internal class AutoLengthAttribute : CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;

        internal AutoLengthAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        /// <summary>Occurs when the property value is read from an XML stream.</summary>
        /// <param name="source">XML-stream to read from.</param>
        /// <param name="owner">Object to associate the value with.</param>
        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            // Keywords are tried before a number. If both fail, an error is reported and nothing
            // is stored.
            if (!TryReadKeyword(source, owner, AttributeValues) && !TryReadNumber(source, owner))
                ReportInvalidValue(source, owner, lineInfo, context);
        }

        /// <summary>Value types list supposed.</summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues = PropertyKey.CreateKeywords
            (0, "inherit", 1, "auto");
    }
}
