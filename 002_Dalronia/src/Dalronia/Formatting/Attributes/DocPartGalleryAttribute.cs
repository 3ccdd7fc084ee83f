/*
 * Recognizes the gallery keyword of a document-part attribute. Thirty-eight keyword strings are
 * paired with integer codes in a per-instance map; Parse gives that map to the inherited
 * TryReadKeyword and, when it returns false, calls ReportInvalidValue with the node, its line info
 * and the tree.
 */
namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using System.Xml;
	using Dalronia.Collections;
	using Dalronia.Xml;

	public class DocPartGalleryAttribute : EnumAttributeBase {
		/// <summary>
		/// Codes run from 0 to 37 in the case-insensitive alphabetical order of the keywords, so
		/// the codes prefixed Custom (4 to 23, with Custom1 to Custom5 at 10 to 14) come before
		/// Default and before the built-in galleries they mirror, such as CustomFooters 8 against
		/// Footers 27.
		/// </summary>
		public const int Any = 0; // any
		public const int AutoText = 1; // autoTxt
		public const int Bibliography = 2; // bib
		public const int CoverPage = 3; // coverPg
		public const int CustomAutoText = 4; // custAutoTxt
		public const int CustomBibliography = 5; // custBib
		public const int CustomCoverPage = 6; // custCoverPg
		public const int CustomEquation = 7; // custEq
		public const int CustomFooters = 8; // custFtrs
		public const int CustomHeaders = 9; // custHdrs
		public const int Custom1 = 10; // custom1
		public const int Custom2 = 11; // custom2
		public const int Custom3 = 12; // custom3
		public const int Custom4 = 13; // custom4
		public const int Custom5 = 14; // custom5
		public const int CustomPageNumber = 15; // custPgNum
		public const int CustomPageNumberBottom = 16; // custPgNumB
		public const int CustomPageNumberMargins = 17; // custPgNumMargins
		public const int CustomPageNumberTop = 18; // custPgNumT
		public const int CustomQuickParts = 19; // custQuickParts
		public const int CustomTableOfContents = 20; // custTblOfContents
		public const int CustomTables = 21; // custTbls
		public const int CustomTextBox = 22; // custTxtBox
		public const int CustomWatermarks = 23; // custWatermarks
		/// <summary>
		/// Default takes 24 from its alphabetical place between the custom group and the built-in
		/// group.
		/// </summary>
		public const int Default = 24; // default
		public const int DocParts = 25; // docParts
		public const int Equation = 26; // eq
		public const int Footers = 27; // ftrs
		public const int Headers = 28; // hdrs
		public const int PageNumber = 29; // pgNum
		public const int PageNumberBottom = 30; // pgNumB
		public const int PageNumberMargins = 31; // pgNumMargins
		public const int PageNumberTop = 32; // pgNumT
		public const int Placeholder = 33; // placeholder
		public const int TableOfContents = 34; // tblOfContents
		public const int Tables = 35; // tbls
		public const int TextBox = 36; // txtBox
		public const int Watermarks = 37; // watermarks

		/// <summary>
		/// Each pair is a code followed by its keyword; keeping the pairs in the same order as the
		/// constants makes a missing or repeated entry easy to spot, and adding a gallery needs
		/// both a new constant and a new pair.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			Any, "any",
			AutoText, "autoTxt",
			Bibliography, "bib",
			CoverPage, "coverPg",
			CustomAutoText, "custAutoTxt",
			CustomBibliography, "custBib",
			CustomCoverPage, "custCoverPg",
			CustomEquation, "custEq",
			CustomFooters, "custFtrs",
			CustomHeaders, "custHdrs",
			Custom1, "custom1",
			Custom2, "custom2",
			Custom3, "custom3",
			Custom4, "custom4",
			Custom5, "custom5",
			CustomPageNumber, "custPgNum",
			CustomPageNumberBottom, "custPgNumB",
			CustomPageNumberMargins, "custPgNumMargins",
			CustomPageNumberTop, "custPgNumT",
			CustomQuickParts, "custQuickParts",
			CustomTableOfContents, "custTblOfContents",
			CustomTables, "custTbls",
			CustomTextBox, "custTxtBox",
			CustomWatermarks, "custWatermarks",
			Default, "default",
			DocParts, "docParts",
			Equation, "eq",
			Footers, "ftrs",
			Headers, "hdrs",
			PageNumber, "pgNum",
			PageNumberBottom, "pgNumB",
			PageNumberMargins, "pgNumMargins",
			PageNumberTop, "pgNumT",
			Placeholder, "placeholder",
			TableOfContents, "tblOfContents",
			Tables, "tbls",
			TextBox, "txtBox",
			Watermarks, "watermarks");

		/// <summary>
		/// The constructor is internal, so instances are created inside this assembly, with the
		/// namespace and name tags passed straight to the base parser.
		/// </summary>
		internal DocPartGalleryAttribute(Tag namespaceTag, Tag nameTag)
			: base(namespaceTag, nameTag) { }

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
			if (!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
