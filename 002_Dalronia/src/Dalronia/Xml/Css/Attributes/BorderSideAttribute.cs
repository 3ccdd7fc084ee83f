/*
 * Parses a border-side attribute into one of ten codes, from inherit (0) to none (9), by keyword
 * lookup. A value that matches no keyword is reported through the error handler.
 */
using System.Xml;

using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	public class BorderSideAttribute: Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Inherit = 0,
						 Left = 1,
						 Right = 2,
						 Top = 3,
						 Bottom = 4,
						 Inside = 5,
						 Outside = 6,
						 Start = 7,
						 End = 8,
						 None = 9;

		/// <summary>
		/// Pairs are matched by code, not by position: "top" (3) is listed before "right" (2), yet
		/// each still yields the code of its own constant.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[]
			{
				(object)0, "inherit", 	(object)1, "left", 	(object)3, "top", 	(object)2, "right", 	(object)4, "bottom", 
				(object)5, "inside", 	(object)6, "outside", 	(object)7, "start", 	(object)8, "end", 	(object)9, "none"});

		internal BorderSideAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
		{}

		#region Override IAttribute

		public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
		{
			if(!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, errorHandler);
		}

		#endregion
	}
}
