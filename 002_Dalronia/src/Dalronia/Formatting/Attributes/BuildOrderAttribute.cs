/*
 * Reads the attribute value as "after", "before" or "repeat", numbered 0, 1 and 2 to match the
 * public constants, and reports anything else as invalid through the error handler.
 */
namespace Dalronia.Formatting.Attributes{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
using Dalronia;
using Dalronia.Collections;
using Dalronia.Core;
using Dalronia.Xml;
using System.Xml;

	public class BuildOrderAttribute: EnumAttributeBase{
		public const int After = 0;
		public const int Before = 1;
		public const int Repeat = 2;

		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "after", 
			1, "before", 
			2, "repeat"
		);

		internal BuildOrderAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}

		/// <summary>
		/// The lineInfo and errorHandler arguments are used only on the failure path, to report the
		/// invalid value.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree errorHandler){
			if(!TryReadKeyword(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
