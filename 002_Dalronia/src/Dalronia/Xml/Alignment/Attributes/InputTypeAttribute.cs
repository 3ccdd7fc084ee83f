/*
 * Parses a form input type into one of ten codes, from Button 1 to Text 10. It looks up the raw
 * value and then its normalized form; a value that matches neither is reported invalid.
 */
using Dalronia.Xml.Css;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Alignment.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	internal class InputTypeAttribute : CssAttributeParser
	{
		public const System.Int32 Button = 1;
		public const System.Int32 Checkbox = 2;
		public const System.Int32 File = 3;
		public const System.Int32 Hidden = 4;
		public const System.Int32 Image = 5;
		public const System.Int32 Password = 6;
		public const System.Int32 Radio = 7;
		public const System.Int32 Reset = 8;
		public const System.Int32 Submit = 9;
		public const System.Int32 Text = 10;

		/// <summary>
		/// Each keyword is the lowercase form of its constant's name, except that the map is keyed
		/// by the string, so "password" yields 6 and "submit" yields 9.
		/// </summary>
		private readonly StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(Button, "button", Checkbox, "checkbox", File, "file", Hidden, "hidden", Image, "image", Password, "password", Radio, "radio", Reset, "reset", Submit, "submit", Text, "text");

		public InputTypeAttribute(Tag name, Tag alternateName)
			: base(name, alternateName)
		{

		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree document)
		{
			// The normalized copy is built only after the raw lookup fails, so an exact match
			// takes a single lookup.
			if (!TryReadKeyword(input, node, keywords) && !TryReadKeyword(ParseInput.Create(input.Normalize()), node, keywords))
            {
                ReportInvalidValue(input, node, lineInfo, document);
            }
		}
	}
}
