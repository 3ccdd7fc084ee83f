/*
 * Parses a vertical alignment attribute value from a fixed set of hyphenated keywords such as
 * top-center-baseline, each mapped to one of the constants from 2 to 11.
 */
namespace Dalronia.Charting.Attributes {
	using System.CodeDom.Compiler;
	using  Dalronia.Drawing.Graphics;
	using  Dalronia.Drawing;
	using  Dalronia.Xml;
	using  Dalronia.Xml.Attributes;
	using  Dalronia.Collections;
	using  System.Text;
	
	internal class VerticalAlignAttribute : XmlAttributeNode {
		public const int Top = 2;
		public const int Middle = 3;
		public const int Bottom = 4;
		public const int TopCenter = 5;
		public const int MiddleCenter = 6;
		public const int BottomCenter = 7;
		public const int TopBaseline = 8;
		public const int BottomBaseline = 9;
		public const int TopCenterBaseline = 10;
		public const int BottomCenterBaseline = 11;
		/// <summary>
		/// Value and name pairs: each number is followed by the keyword it stands for, matching the
		/// constants above.
		/// </summary>
		private readonly Dalronia.Collections.KeywordMap<Dalronia.Xml.IAttribute> keywords = Dalronia.Xml.AttributeName.n40CE(new object[] {
			2,
			"top",
			3,
			"middle",
			4,
			"bottom",
			5,
			"top-center",
			6,
			"middle-center",
			7,
			"bottom-center",
			8,
			"top-baseline",
			9,
			"bottom-baseline",
			10,
			"top-center-baseline",
			11,
			"bottom-center-baseline"
		});

		public VerticalAlignAttribute() {
		}

		internal VerticalAlignAttribute(Tag name, Tag ownerName) : base(name, ownerName) {
		}

		public override void Parse(CompositeFormat value, IXmlNode node, global::System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			// Keyword lookup comes first; n34D6 runs only when n34D5 returns false.
			if (!base.n34D5(value, node, this.keywords)) {
				base.n34D6(value, node, lineInfo, tree);
			}
		}
	}
}
