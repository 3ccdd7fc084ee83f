/*
 * Reads the value as "dos", "mac" or "win", numbered 0 to 2 like the public constants, and reports
 * any other value as invalid with the node's line info.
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

	public class PlatformAttribute: EnumAttributeBase{
		public const int Dos = 0;
		public const int Mac = 1;
		public const int Win = 2;

		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "dos", 
			1, "mac", 
			2, "win"
		);

		internal PlatformAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}

		/// <summary>
		/// Matching is left to TryReadKeyword; this override adds only the error report when it
		/// returns false.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree errorHandler){
			if(!TryReadKeyword(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
