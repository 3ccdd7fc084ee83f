/*
 * Represents a run of literal text in the formatting tree under the fixed TextElement name. The
 * constructor stores the string and advances the element context's index, so every text node
 * created under a context moves that counter. Its factory builds nothing from the reader and marks
 * the node as inline text. At layout time it yields either a block iterator or a text position,
 * depending on whether the incoming cursor is already positioned.
 */
using ParserFactory = Dalronia.Xml.FO.Formatting.FoFactory;
using ElementType = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
using System;
using System.Xml;

namespace Dalronia.Xml.FO.Formatting.Elements {
	internal class TextElement : TableColumn {
		protected string text;
		public TextElement(IXmlElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo, string value, double size) : base(XslFoSchema.TextElement, parent, context, lineInfo) {
			text = value;
			// The index is incremented once per text node; with a null context no counter is kept.
			if (context != null) {
				context.Index++;
			}
		}
		public override string Text {
			get {
				return text;
			}
		}
		public static IElementFactory Factory {
			get {
				return new TextElement.TextElementFactory();
			}
		}
		private class TextElementFactory : IElementFactory {
			FoElement IElementFactory.Parse(ElementType name, System.Xml.XmlReader reader, ParserFactory factory, FoElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo) {
				// Always returns null; text nodes are never produced by parsing through this
				// factory.
				return null;
			}
			Flow.Iterators.AlignmentContext IElementFactory.CreateBox(FoElement element, Flow.Iterators.AlignmentContext parent, Flow.Iterators.LayoutState state) {
				return null;
			}
			Flow.Iterators.ContentCursor IElementFactory.CreateCursor(FoElement element, Flow.Iterators.ContentCursor cursor, Flow.Iterators.LayoutState state) {
				// Reads cursor without a null check, so a null cursor throws here. When the cursor
				// is positioned, its element is wrapped in a BlockIterator; the cursor is passed
				// on as a ContentIterator, or as null if it is not one. Otherwise layout starts a
				// new text position at this element.
				if (cursor.IsPositioned) {
					return new Flow.Iterators.BlockIterator(cursor.Element, cursor as Flow.Iterators.ContentIterator, state);
				}
				return new Flow.Rules.Text.Position(element);
			}
			Unicode.UnitKind IElementFactory.GetUnitKind(FoElement element) {
				return Unicode.UnitKind.Text;
			}
			bool IElementFactory.IsBlockLevel(FoElement element) {
				return false;
			}
			bool IElementFactory.IsInlineLevel(FoElement element) {
				return true;
			}
			ElementType IElementFactory.ElementName {
				get {
					return XslFoSchema.TextElement;
				}
			}
		}
	}
}
