/*
 * Handles a break position keyword (inherit, before or after), both as a whole attribute through
 * Parse and as one part of a longer value through Read, with one keyword table shared by the two
 * paths.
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
	public class BreakPositionAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser, IStyleInheritance
	{
		public const int Inherit = 0;

		public const int Before = 1;

		public const int After = 2;

		/// <summary>
		/// Built with the argument-list overload; codes 0 to 2 follow the constants, with "inherit"
		/// as 0.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "before", 2, "after");

		internal BreakPositionAttribute(Tag namespaceTag, Tag localName) : base(namespaceTag, localName)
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
		/// Reads a keyword at position inside a larger value; position and end are passed by
		/// reference so ReadKeyedValue can update them for the caller.
		/// </summary>
		public AttributeValue Read(ParseContext context, ref int position, ref int end, ElementNode node)
		{
			return ReadKeyedValue(context, ref position, ref end, node, values);
		}
	}
}
