/*
 * Parses a frame attribute that must be one of nine keywords, from "void" to "border". Any other
 * value is reported as invalid.
 */
using System;
using Dalronia.Xml;
using Tag = Dalronia.Tag;
using Dalronia.Collections;

namespace Dalronia.Xml.Alignment.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
	public class FrameStyleAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Void = 1;
		public const int Above = 2;
		public const int Below = 3;
		public const int HSides = 4;
		public const int VSides = 5;
		public const int Lhs = 6;
		public const int Rhs = 7;
		public const int Box = 8;
		public const int Border = 9;		
		
		/// <summary>
		/// The map pairs each keyword with the integer code of the matching constant above, for
		/// example 8 with "box".
		/// </summary>
		private readonly StringKeyDictionary<PropertyValue> values = AttributeFactory.CreateAttributeMap(1, "void", 2, "above", 3, "below", 4, "hsides", 5, "vsides", 6, "lhs", 7, "rhs", 8, "box", 9, "border");

		public FrameStyleAttribute(Tag attributeTag, Tag elementTag)
			: base(attributeTag, elementTag)
		{ }

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
