/*
 * Defines a true/false attribute whose default and inheritance are chosen by the caller when it is
 * constructed. Parse accepts only the two keywords and reports anything else as invalid.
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
    internal class BooleanAttribute : AttributeBase
    {
        public const int False = 1;
        public const int True = 2;

        /// <summary>
        /// Unlike the inheritable variant, this table has no inherit entry and there is no zero
        /// constant, so the word inherit fails TryReadKeyword here.
        /// </summary>
        private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
                1, "false", 
                2, "true"
                );

        internal BooleanAttribute(Tag tag, Tag ownerTag, bool defaultValue, bool inherited) : base( tag, ownerTag ) 
		{
            this.IsInherited = inherited;
            // The flag chooses the table entry: for example, defaultValue true looks up true,
            // whose number is 2, the True constant.
            this.DefaultValue = Keywords[defaultValue ? "true" : "false"];
        }

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            if (!TryReadKeyword(value, state, Keywords))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
