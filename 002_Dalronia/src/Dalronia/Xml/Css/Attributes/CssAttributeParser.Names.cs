namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeBase = Dalronia.Xml.IAttribute;
    using Dalronia.Collections;
    using Dalronia.Xml;
    using System.Xml;

    /// <summary>
    /// The readers of CssAttributeParser under the other names the property parsers call them by
    /// (each family of parsers was written against its own copy of this base).
    /// </summary>
    public partial class CssAttributeParser
    {
        // The whole text is one keyword of the map: TryReadKeyword.

        protected bool CompileAttributes(ParseInput text, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            return this.TryReadKeyword(text, node, map);
        }

        protected bool ParseEnumAttribute(ParseInput text, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            return this.TryReadKeyword(text, node, map);
        }

        protected bool Parse(ParseInput text, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            return this.TryReadKeyword(text, node, map);
        }

        protected bool ReadValues(ParseInput text, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            return this.TryReadKeyword(text, node, map);
        }

        protected bool IsConstantAttribute(ParseInput text, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            return this.TryReadKeyword(text, node, map);
        }

        // A value the parser does not accept is reported: ReportInvalidValue.

        protected void CompileAttribute(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void ParseUnrecognizeAttribute(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void ParseError(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void ParseWarning(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void Error(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void ThrowException(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void ParseValue(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        /// <summary>
        /// The text as a length expression; reported when it is none.
        /// </summary>
        protected void ParseExpression(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!this.TryReadLength(text, node))
            {
                this.ReportInvalidValue(text, node, lineInfo, tree);
            }
        }

        // Single values.

        protected bool TryParseNumber(ParseInput text, IXmlNode node)
        {
            return this.TryReadNumberOnly(text, node);
        }

        protected bool TryReadIdentifier(ParseInput text, IXmlNode node)
        {
            return this.TryReadIdentifierText(text, node);
        }

        protected Dalronia.Xml.Attributes.NumberAttribute ReadNumber(ParseInput text, ref int index)
        {
            return this.ParseNumber(text, ref index);
        }

        protected Dalronia.Xml.Attributes.LengthAttribute ReadNumber(ParseInput text, ref int index, IXmlNode node)
        {
            return this.ReadNumberValue(text, ref index, node);
        }

        protected Dalronia.Xml.Attributes.LengthAttribute ReadLength(ParseInput text, ref int index)
        {
            return this.ReadNumberOrLength(text, ref index);
        }

        /// <summary>
        /// DefaultValue under the name the XSL parsers set it by.
        /// </summary>
        protected AttributeBase DefaultConstantAttribute
        {
            get
            {
                return this.DefaultValue;
            }
            set
            {
                this.DefaultValue = value;
            }
        }
    }
}
