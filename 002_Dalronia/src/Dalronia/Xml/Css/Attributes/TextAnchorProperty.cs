/*
 * Parses start, middle or end for text anchoring, with start as the default and the property
 * marked as inherited.
 */
using System.Xml;

using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class TextAnchorProperty : CssAttributeParser
	{
		public const int Start = 1;
		public const int Middle = 2;
		public const int End = 3;

		private readonly StringKeyDictionary<ValueAttribute> keywords =
			AttributeFactory.CreateAttributeMap(Start, "start", Middle, "middle", End, "end");

		public TextAnchorProperty(Tag ownerTag, Tag valueTag)
				: base(ownerTag, valueTag)
		{
		}

		protected override ValueAttribute DefaultValue
		{
			// Looked up on each read; keywords is an instance field, so every property object has
			// its own map.
			get { return keywords["start"]; }
		}

		public override bool Inherited
		{
			get { return true; }
		}
	
		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// No flags are applied on success, unlike TextOrientationProperty.
			if (!TryReadKeyword(input, node, keywords)) ReportInvalidValue(input, node, lineInfo, tree);
		}
	}
}
