/*
 * Parses a text spacing attribute value that is one of the keywords tightening or tracking, each
 * mapped to its code.
 */
namespace Dalronia.Charting.Attributes {
	using System.CodeDom.Compiler;
	using  Dalronia.Drawing.Graphics;
	using  Dalronia.Drawing;
	using  Dalronia.Xml;
	using  Dalronia.Xml.Attributes;
	using  Dalronia.Collections;
	using  System.Text;
	
	internal class TextSpacingAttribute : XmlAttributeNode {
		public const int Tightening = 2;
		public const int Tracking = 3;
		private readonly Dalronia.Collections.KeywordMap<Dalronia.Xml.IAttribute> keywords = Dalronia.Xml.AttributeName.n40CE(new object[] {
			2,
			"tightening",
			3,
			"tracking"
		});

		public TextSpacingAttribute() {
		}

		internal TextSpacingAttribute(Tag name, Tag ownerName) : base(name, ownerName) {
		}

		public override void Parse(CompositeFormat value, IXmlNode node, global::System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			// The keyword map is tried first; n34D6 handles the value only when n34D5 returns
			// false.
			if (!base.n34D5(value, node, this.keywords)) {
				base.n34D6(value, node, lineInfo, tree);
			}
		}
	}
}
