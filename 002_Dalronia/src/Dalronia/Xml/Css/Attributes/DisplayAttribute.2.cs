/*
 * Parses the CSS display property into one of eighteen codes, from inherit (0) to none (17), using
 * hyphenated keywords such as list-item and table-row-group. A successful keyword read also sets
 * the 0x10000 flag on the node's Depth. A failed read reports an invalid value and leaves Depth as
 * it was.
 */
using System.Xml;

using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	public class DisplayAttribute: Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Inherit = 0,
						 Inline = 1,
						 Block = 2,
						 ListItem = 3,
						 RunIn = 4,
						 Compact = 5,
						 Marker = 6,
						 Table = 7,
						 InlineTable = 8,
						 TableRowGroup = 9,
						 TableHeaderGroup = 10,
						 TableFooterGroup = 11,
						 TableRow = 12,
						 TableColumnGroup = 13,
						 TableColumn = 14,
						 TableCell = 15,
						 TableCaption = 16,
						 None = 17
			;

		/// <summary>
		/// Alternating code/keyword pairs whose codes equal the constants, so "table-cell" gives
		/// TableCell (15).
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[]
			{
				(object)0, "inherit", 	(object)1, "inline", 	(object)2, "block", 	(object)3, "list-item", 	(object)4, "run-in", 	(object)5, "compact", 
				(object)6, "marker", 	(object)7, "table", 	(object)8, "inline-table", 	(object)9, "table-row-group", 	(object)10, "table-header-group", 	(object)11, "table-footer-group", 
				(object)12, "table-row", 	(object)13, "table-column-group", 	(object)14, "table-column", 	(object)15, "table-cell", 	(object)16, "table-caption", 	(object)17, "none"});

		public DisplayAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
		{}

		#region Override IAttribute

		public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
		{
			if(TryReadKeyword(context, node, keywords))
				node.Depth |= 0x10000;
			else
				ReportInvalidValue(context, node, lineInfo, errorHandler);
		}
		#endregion
	}
}
