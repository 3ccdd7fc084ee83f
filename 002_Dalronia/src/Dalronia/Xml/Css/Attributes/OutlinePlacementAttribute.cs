/*
 * Reads an outline placement keyword (inherit, outside or inside), either as a full attribute
 * through Parse or as a piece of a compound value through Read; both paths use the same table.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Xml.Css.Attributes
{
	using IStyleInheritance = Dalronia.Xml.Css.CompoundReader;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class OutlinePlacementAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser, IStyleInheritance
	{
		public const int Inherit = 0;

		public const int Outside = 1;

		public const int Inside = 2;

		/// <summary>
		/// Codes 0 to 2 in the argument list match the constants; "inside" is 2.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "outside", 2, "inside");

		internal OutlinePlacementAttribute(Tag namespaceTag, Tag localName) : base(namespaceTag, localName)
		{
		}

		public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}

		/// <summary>
		/// Used for compound values; position and end are passed by reference so ReadKeyedValue can
		/// move them.
		/// </summary>
		public AttributeValue Read(ParseContext context, ref int position, ref int end, ElementNode node)
		{
			return ReadKeyedValue(context, ref position, ref end, node, values);
		}
	}
}
