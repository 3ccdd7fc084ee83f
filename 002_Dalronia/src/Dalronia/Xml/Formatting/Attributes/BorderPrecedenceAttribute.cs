/*
 * Defines an attribute whose value is an integer or one of the keywords inherit and force. The
 * constructor only passes the tags on to the base class.
 */
using System.Xml;
using System.Xml.Serialization;

using Dalronia.Xml.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using Collections = Dalronia.Collections;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    internal class BorderPrecedenceAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Force = 1;

        private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
                0, "inherit", 
                1, "force"
                );

        internal BorderPrecedenceAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) { }

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // The integer reader runs first, and the keyword table is consulted only if it fails,
            // because && stops at the first success. The value is reported as invalid only when
            // both readers fail.
            if(!TryReadInteger(value, state) && !TryReadKeyword(value, state, Keywords))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
