/*
 * Reads the value as one of eleven keywords, from "disabled" (0) to "on" (10), and keeps each
 * keyword's number equal to the public constant of the same name. Text outside the keyword map is
 * reported through ReportInvalidValue.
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

	public class ImeModeAttribute: EnumAttributeBase{
		/// <summary>
		/// The constants follow the alphabetical order of their keywords, so "noControl" is 8 and
		/// "off" and "on" come last as 9 and 10.
		/// </summary>
		public const int Disabled = 0;
		public const int FullAlpha = 1;
		public const int FullHangul = 2;
		public const int FullKatakana = 3;
		public const int HalfAlpha = 4;
		public const int HalfHangul = 5; 
		public const int HalfKatakana = 6; 
		public const int Hiragana = 7;
		public const int NoControl = 8; 
		public const int Off = 9;
		public const int On = 10;
		
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "disabled", 
			1, "fullAlpha", 
			2, "fullHangul",
			3, "fullKatakana",
			4, "halfAlpha",
			5, "halfHangul",
			6, "halfKatakana",
			7, "hiragana",
			8, "noControl",
			9, "off",
			10, "on"
		);

		internal ImeModeAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}

		/// <summary>
		/// Only a single keyword is read, and a failed read ends in the error report.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree errorHandler){
			if(!TryReadKeyword(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
