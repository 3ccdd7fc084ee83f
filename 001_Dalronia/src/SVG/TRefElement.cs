/*
 * Reads an svg:tref element only to consume it: a wrong element name is logged, and any content is
 * read through to the closing tref tag and discarded.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Dalronia.Css;
using Dalronia.Drawing.Fonts;
using Dalronia.Xml;

namespace Dalronia.SVG {
	internal class TRefElement : SvgElementBase {
		public TRefElement(SvgElement document) : base(document) {
		}

		public TRefElement(SvgElement document, XmlReader reader) : base(document, reader) {
		}

		public TRefElement(SvgElement document, XmlReader reader, string name) : base(document, reader, name) {
		}
		
		protected override void ReadAttributes(XmlReader reader) {
			if(!reader.LocalName.Equals("tref")) {
				Document.AddError("svg:tref is called incorrectly");
			}
			if(!reader.IsEmptyElement) {
				while(reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("tref"))) {
				}
			}
		}

		/// <summary>
		/// Sets this element's type code; nothing else is initialized.
		/// </summary>
		protected override void Initialize() {
			ElementTypeCode = 24;
		}
	}
}
