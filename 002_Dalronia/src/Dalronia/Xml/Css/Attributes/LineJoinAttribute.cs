/*
 * Parses a line join keyword, reports any value outside the four keywords as invalid, and declares
 * itself inherited with "miter" as its default value.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class LineJoinAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Inherit = 0;

		public const int Miter = 1;

		public const int Round = 2;

		public const int Bevel = 3;

		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "miter", 2, "round", 3, "bevel");

		/// <summary>
		/// Looked up in the table on each get rather than cached, so it returns the entry the
		/// parser itself holds for "miter".
		/// </summary>
		protected override AttributeValue DefaultValue
		{
			get
			{
				return values["miter"];
			}
		}

		/// <summary>
		/// Returns true regardless of node or value.
		/// </summary>
		public override bool Inherited
		{
			get
			{
				return true;
			}
		}

		public LineJoinAttribute(Tag namespaceTag, Tag localName) : base(namespaceTag, localName)
		{
		}

		public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
