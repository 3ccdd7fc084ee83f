/*
 * Parses a text-outline value: either the keyword inherit or none, or a color together with a
 * numeric list, with the color allowed before or after the numbers. The result is a list attribute
 * holding the numbers followed by the color, stored on the node under this property.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	public class TextOutlineProperty: Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Inherit = 0,
						 None = 1
			;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "none");

		internal TextOutlineProperty(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
		{}

		#region Override IAttribute

		public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
		{
			if (TryReadKeyword(context, node, keywords)) return;
			
			int position = 0;
			
			ValueAttribute color = ReadColorValue(context, ref position, node, null);
			Dalronia.Xml.Attributes.ListAttribute value = ReadNumericList(context, ref position, node);
			// The second color read runs only when the first found none, so both "red 1px" and
			// "1px red" supply the color once.
			if (color == null) color = ReadColorValue(context, ref position, node, null);

			if (color == null || context.SkipWhitespace(ref position))
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			else
			{
				// The color is appended last, whatever its position in the text.
				value.Items.Add(color);
				value.Text = context.ToString();
				node.Attributes[this] = value;
			}
		}

		#endregion
	}
}
