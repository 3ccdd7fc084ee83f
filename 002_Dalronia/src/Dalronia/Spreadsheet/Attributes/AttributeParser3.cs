/*
 * Parses an attribute by trying parseSchemaAttribute first and calling ParseValue only when that
 * returns false.
 */
using System.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
    internal class AttributeParser3 : EnumAttributeBase
    {
        public AttributeParser3()
        {
        }

        /// <summary>
        /// Hands the enabled and disabled tags to the base class unchanged.
        /// </summary>
        internal AttributeParser3(Tag enabled, Tag disabled) : base(enabled, disabled)
        {
        }

        public override void Parse(ParserContext element, Dalronia.Xml.XmlNode schemaInfo, IXmlLineInfo Li, Dalronia.Xml.ParseContext context)
        {
            // A true result means the schema path handled the element, so ParseValue is skipped.
            if (!parseSchemaAttribute(element, schemaInfo))
            {
                ParseValue(element, schemaInfo, Li, context);
            }
        }

    }
}
