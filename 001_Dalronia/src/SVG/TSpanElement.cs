/*
 * Parses an svg:tspan into a list of text runs and nested tspan or anchor children, and exposes it
 * to text layout through ITextUnit. Reading happens inside the document's style context, so runs
 * and children pick up this span's styles. For layout it builds a TextFormat from its font size,
 * font and text-anchor, and it reports direction from its direction state. Its size, baseline and
 * attribute members return fixed values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Xml;
using Dalronia.Drawing.Fonts;
using Dalronia.Core;
using Dalronia.Unicode;
using Dalronia.Drawing;
using Dalronia.Css;
using Dalronia.Xml;

namespace Dalronia.SVG {
	internal class TSpanElement : SvgTextBase, ITextUnit {
		private IFont textFont;
		private int endIndex;
		private int startIndex;

		public TSpanElement(SvgElement document) : base(document) {
		}

		public TSpanElement(SvgElement document, XmlReader reader) : base(document, reader) {
		}

		ITextUnit ITextUnit.Parent {
			get {
				return null;
			}
		}

		/// <summary>
		/// Throws SvgException unless the reader is positioned on tspan. For a non-empty span,
		/// text, CDATA and whitespace become text runs using the current xml:space setting, tspan
		/// and a nest recursively, and other elements are skipped whole. BeginContext and
		/// EndContext bracket the loop.
		/// </summary>
		protected override void ReadAttributes(XmlReader reader) {
			reader.MoveToContent();
			if(!reader.LocalName.Equals("tspan")) {
				throw new SvgException("text is not a top node");
			}
			base.ReadAttributes(reader);
			if(!reader.IsEmptyElement) {
				Document.BeginContext(reader);
				while(reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("tspan"))) {
					if(XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text == reader.NodeType || XmlNodeType.Whitespace == reader.NodeType) {
						children.Add(CreateTextRun(reader.Value, this.xmlSpaceState.XmlSpace));
					} else {
						string localName;
						if((localName = reader.LocalName) != null) {
							if(localName == "tspan") {
								children.Add(new TSpanElement(Document, reader));
								continue;
							}
							if(localName == "a") {
								children.Add(new AnchorElement(Document, reader));
								continue;
							}
						}
						Document.SkipElement(reader);
					}
				}
				Document.EndContext();
			}
		}

		protected override void Initialize() {
			ElementTypeCode = 19;
			base.Initialize();
		}

		public override string ToString() {
			string str = "";
			for(int i = 0; i < 40; i++) {
				str += "-";
			}
			str += "\n";
			str += "Obj: Tspan";
			str += this.CDATA.ToString();
			return str;
		}

		/// <summary>
		/// The format argument is replaced by a new one sized to maxWidth. TextAnchor 0 maps to
		/// Anchor 1, 2 maps to 3, and anything else maps to 2; for example, TextAnchor 2 yields
		/// Anchor 3.
		/// </summary>
		public TextFormat Measure(TextFormat format, double maxWidth)
		{
			format = new TextFormat(maxWidth);
			format.Mode = 1;
			format.Owner = renderRoot;
			format.FontSize = this.font.Size.ToPoints();
			format.LineSpacing = 1.0;
			format.Alignment = 2;
			format.Font = this.Font2;
			switch(DirectionState.TextAnchor.Value) {
				case 0:
					format.Anchor = 1;
					break;
				case 2:
					format.Anchor = 3;
					break;
				default:
					format.Anchor = 2;
					break;
			}
			format.WordWrap = false;
			format.Flags = 6;
			return format;
		}

		void ITextUnit.Layout(TextShaper shaper) {
		}

		public IFont Font2 {
			get
			{
				return this.textFont;
			}
			set
			{
				this.textFont = value;
			}
		}

		public int EndIndex {
			get {
				return this.endIndex;
			}
			set {
				this.endIndex = value;
			}
		}

		public byte HitTest(Orientation orientation, TextShaper.Glyph glyph) {
			return 0;
		}

		public int StartIndex {
			get {
				return this.startIndex;
			}
			set {
				this.startIndex = value;
			}
		}

		public System.Collections.IList Contents {
			get {
				return this.children;
			}
		}

		public System.Collections.IList Children {
			get {
				return this.children;
			}
		}

		public UnitKind Type {
			get {
				return UnitKind.LineBreak;
			}
		}

		/// <summary>
		/// Returns the text of the first child only when that child is a TextNode, and an empty
		/// string otherwise.
		/// </summary>
		public string Text {
			get {
				TextNode node = this.children.Count > 0 ? this.children[0] as TextNode : null;
				return node != null ? node.CDATA : "";
			}
		}

		/// <summary>
		/// Only an Origin value of 1 counts as right-to-left, and a missing Origin reads as
		/// left-to-right. The setter replaces Origin with a new rtl or ltr attribute, and Reset2
		/// copies Baseline back into Origin.
		/// </summary>
		public BidiClass Direction {
			get {
				if(this.directionState.Origin != null && this.directionState.Origin.Value == 1) {
					return BidiClass.RightToLeft;
				}
				return BidiClass.LeftToRight;
			}
			set {
				if(value == BidiClass.RightToLeft) {
					this.DirectionState.Origin = new DirectionAttribute(this.Document, "rtl");
					return;
				}
				this.DirectionState.Origin = new DirectionAttribute(this.Document, "ltr");
			}
		}

		public void Reset2() {
			this.directionState.Origin = this.directionState.Baseline;
		}

		int ITextUnit.Height {
			get {
				return 0;
			}
		}

		int ITextUnit.Baseline {
			get {
				return 0;
			}
		}

		int ITextUnit.Width {
			get {
				return 0;
			}
		}

		bool ITextUnit.IsEmpty {
			get {
				return false;
			}
		}

		Hashtable ITextUnit.GetAttributes() {
			return null;
		}
	}
}
