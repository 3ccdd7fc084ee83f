/*
 * Parses this attribute as one of 55 camel-case keywords, from "alignTx" numbered 0 to "vertAlign"
 * numbered 54, and exposes the same numbers as public constants. The keyword map, built once per
 * instance, is the only lookup table. Parse hands it to TryReadKeyword and, when the text matches
 * none of its entries, reports the value through ReportInvalidValue with the node's line info.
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

	public class DiagramLayoutAttribute2: EnumAttributeBase{
		/// <summary>
		/// The constants run without gaps from 0 to 54 in the same order as the keyword map. Each
		/// constant's value must stay equal to the number paired with its keyword there;
		/// renumbering one side alone makes a keyword stand for the wrong constant.
		/// </summary>
		public const int AlignTx = 0;
		public const int Ar = 1;
		public const int AutoTxRot = 2; 
		public const int BegPts = 3;
		public const int BegSty = 4;
		public const int BendPt = 5;
		public const int Bkpt = 6; 
		public const int BkPtFixedVal = 7;
		public const int ChAlign = 8; 
		public const int ChDir = 9;
		public const int ConnRout = 10; 
		public const int ContDir = 11;
		public const int CtrShpMap = 12;
		public const int Dim = 13;
		public const int DstNode = 14;
		public const int EndPts = 15; 
		public const int EndSty = 16; 
		public const int Fallback = 17;
		public const int FlowDir = 18;
		public const int GrDir = 19;
		public const int HierAlign = 20;
		public const int HorzAlign = 21;
		public const int LinDir = 22;
		public const int LnSpAfChP = 23; 
		public const int LnSpAfParP = 24;
		public const int LnSpCh = 25; 
		public const int LnSpPar = 26; 
		public const int NodeHorzAlign = 27;
		public const int NodeVertAlign = 28;
		public const int Off = 29; 
		public const int ParTxLTRAlign = 30;
		public const int ParTxRTLAlign = 31;
		public const int PyraAcctBkgdNode = 32;
		public const int PyraAcctPos = 33;
		public const int PyraAcctTxMar = 34; 
		public const int PyraAcctTxNode = 35; 
		public const int PyraLvlNode = 36; 
		public const int RotPath = 37;
		public const int RtShortDist = 38; 
		public const int SecChAlign = 39;
		public const int SecLinDir = 40;
		public const int ShpTxLTRAlignCh = 41; 
		public const int ShpTxRTLAlignCh = 42; 
		public const int SpanAng = 43;
		public const int SrcNode = 44;
		public const int StAng = 45;
		public const int StBulletLvl = 46;
		public const int StElem = 47; 
		public const int TxAnchorHorz = 48;
		public const int TxAnchorHorzCh = 49;
		public const int TxAnchorVert = 50;
		public const int TxAnchorVertCh = 51; 
		public const int TxBlDir = 52; 
		public const int TxDir = 53; 
		public const int VertAlign = 54; 
		
		/// <summary>
		/// Arguments alternate as number, then keyword. A new keyword goes in as a pair here plus a
		/// constant above, using the next free number, 55.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "alignTx", 
			1, "ar", 
			2, "autoTxRot",
			3, "begPts",
			4, "begSty",
			5, "bendPt",
			6, "bkpt",
			7, "bkPtFixedVal",
			8, "chAlign",
			9, "chDir",
			10, "connRout",
			11, "contDir",
			12, "ctrShpMap",
			13, "dim",
			14, "dstNode",
			15, "endPts",
			16, "endSty",
			17, "fallback",
			18, "flowDir",
			19, "grDir",
			20, "hierAlign",
			21, "horzAlign",
			22, "linDir",
			23, "lnSpAfChP",
			24, "lnSpAfParP",
			25, "lnSpCh",
			26, "lnSpPar",
			27, "nodeHorzAlign",
			28, "nodeVertAlign",
			29, "off",
			30, "parTxLTRAlign",
			31, "parTxRTLAlign",
			32, "pyraAcctBkgdNode",
			33, "pyraAcctPos",
			34, "pyraAcctTxMar",
			35, "pyraAcctTxNode",
			36, "pyraLvlNode",
			37, "rotPath",
			38, "rtShortDist",
			39, "secChAlign",
			40, "secLinDir", 
			41, "shpTxLTRAlignCh",
			42, "shpTxRTLAlignCh", 
			43, "spanAng",
			44, "srcNode",
			45, "stAng",
			46, "stBulletLvl", 
			47, "stElem", 
			48, "txAnchorHorz", 
			49, "txAnchorHorzCh",
			50, "txAnchorVert",
			51, "txAnchorVertCh",
			52, "txBlDir",
			53, "txDir",
			54, "vertAlign"
		);

		/// <summary>
		/// Internal, so only code in this assembly can create the parser; both tags go unchanged to
		/// the base constructor.
		/// </summary>
		internal DiagramLayoutAttribute2(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}

		/// <summary>
		/// The whole value has to be one keyword from the map; after a failed read nothing else is
		/// tried before the error report.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree errorHandler){
			if(!TryReadKeyword(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
