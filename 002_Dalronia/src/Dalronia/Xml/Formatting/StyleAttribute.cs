/*
 * Records the style attribute's raw text with its source line and column on the node being read,
 * and sets one flag bit on that node.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.ValueParsers;

namespace Dalronia.Xml.Formatting
{
	using PositionedAttribute = Dalronia.Xml.Attributes.PositionedValueAttribute;
	using ReadSettings = Dalronia.Xml.IXmlNode;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	internal class StyleAttribute : AttributeDefinition
	{
        public StyleAttribute()
        {
        }

        public StyleAttribute( Tag primaryTag, Tag secondaryTag ) : base( primaryTag, secondaryTag )
        {
        }

        /// <summary>
        /// Ham phan tich tung thuoc tinh xml
        /// </summary>
        public override void Parse( ParseContext value, ReadSettings settings, System.Xml.IXmlLineInfo lineInfo, XmlTree context )
        {
            // Stored under this definition instance as key, with the position taken from the tree
            // context rather than the lineInfo argument.
            settings.Attributes[ this ] = new PositionedAttribute( value.ToString(), context.LineNumber, context.LinePosition );
        }

        public override void ApplyFlags( ReadSettings settings )
        {
            // Bitwise OR keeps other flags intact, so repeated calls leave the value unchanged.
            settings.Flags |= 512;
        }
	}
}
