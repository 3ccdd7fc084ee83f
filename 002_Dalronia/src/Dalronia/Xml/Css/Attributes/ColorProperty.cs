/*
 * Parses a color property from inherit, currentColor or a color value, and resolves its effective
 * value by moving to the node's Document while the value is inherited.
 */
using System;
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class ColorProperty : CssAttributeParser
	{
		public const int Inherit = 0;
		public const int CurrentColor = 1;

		private readonly PropertyName colorName;

		private readonly StringKeyDictionary<ValueAttribute> keywords =
			AttributeFactory.CreateAttributeMap(Inherit, "inherit", CurrentColor, "currentColor");

		public ColorProperty(Tag ownerTag, Tag valueTag, PropertyName colorName)
				: base(ownerTag, valueTag)
		{
			this.colorName = colorName;
		}

		protected override ValueAttribute DefaultValue
		{
			// A new black value is built on every read.
			get { return new ColorAttribute(ColorNames.Values["black"], "black"); }
		}

		public override ValueAttribute GetEffectiveValue(IXmlNode node)
		{
			while (node != null)
			{
				ValueAttribute value = node.Attributes.Get(this);
				// && binds tighter than ||: move up when the value is Type 0, or when there is
				// none and the property is inherited.
				if (value != null && value.Type == Inherit || value == null && Inherited)
				{
					node = node.Document;
					continue;
				}

				if (value == null) break;
				// currentColor returns whatever this node stores under colorName.
				if (value.Type == CurrentColor) return node.Attributes[colorName];
				return value;
			}

			return DefaultValue;
		}
		
		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (TryReadKeyword(input, node, keywords)) return;
			// Color reading starts again at position 0; a null color, or true from SkipWhitespace
			// afterwards, makes the value invalid.
			int position = 0; ValueAttribute value = ReadColorWithIcc(input, ref position, node);

			if (value == null || input.SkipWhitespace(ref position))
				ReportInvalidValue(input, node, lineInfo, tree);
			else
				node.Attributes[this] = value;
		}
	}
}
