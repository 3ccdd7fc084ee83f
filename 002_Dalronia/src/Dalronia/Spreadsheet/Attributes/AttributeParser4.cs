/*
 * Parses the XML attributes of one node into formatting settings for a table row, relying on the
 * base attribute class. Parse tries the shared attribute handling first and runs the general
 * attribute parsing only when that attempt returns false.
 */
using System;
using Dalronia.Xml;
using System.Xml;
using Dalronia.n5619;
using System.Xml.Schema;
namespace Dalronia.Spreadsheet.Attributes
{
	#region Attribute

	/// <summary>
	/// テーブル行面に対する情報を保持するクラス
	/// </summary>
	internal class AttributeParser4 : EnumAttributeBase
	{
		#region Constructor

		public AttributeParser4(){}

		/// <summary>
		/// 親タグと現在のタグを指定して初期化を行います
		/// </summary>
		/// <param name="o_parent">親タグ</param>
		/// <param name="o_current">現在のタグ</param>
		internal AttributeParser4(Tag o_parent,Tag o_current) 
			:base(o_parent,o_current) { }

		#endregion

		#region Method

		/// <summary>
		/// xmlの属性を解析して、書式設定プロパティへの設定を行います
		/// </summary>
		/// <param name="o_document">PDF作成用ドキュメントオブジェクト</param>
		/// <param name="o_reader">XML入力ストリーム</param>
		/// <param name="o_lineInfo">XmlLineInfoオブジェクト</param>
		public override void Parse(ParserContext o_document,Dalronia.Xml.XmlNode o_reader, IXmlLineInfo o_lineInfo,ParseContext o_option)
		{
			// Shared attributes are checked first, so a true result ends parsing for this node.
			if(!TryParseCommonAttributes(o_document,o_reader))
			{
			    // Reached only when the shared check returns false; the line info and parse
			    // options are passed through to the general parser.
			    ParseAttributes(o_document,o_reader, o_lineInfo,o_option);
			}
		}

		#endregion
	}

	#endregion
}
