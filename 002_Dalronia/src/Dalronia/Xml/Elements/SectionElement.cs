/*
 * Lays out a section and its nested container elements. n1F22 walks the child tree with one shared
 * TextCursor, storing the cursor before and after the children in n379A and n46CD. n2E05 runs that
 * pass if needed, flags one glyph slot, opens the section on the writer and calls n8117, which
 * recurses through each child ContainerElement with the same writer, area, offset, height and
 * slots.
 */
using System.Net.Mime;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Xsl;
using Dalronia.Xml2PDF;

namespace Dalronia.Xml.Elements {
	using IElementContext = Dalronia.Xml.QualifiedName;
	using INodeInfo = Dalronia.Xml.IXmlNode;
	using IElementSettings = Dalronia.Xml.XmlTree;
    internal class SectionElement : ContainerElement {
        /// <summary>
        /// Set by n2E05 after it has called writer.Begin itself, so n8117 leaves Begin and End to
        /// n2E05 instead of writing a second pair.
        /// </summary>
        private bool selfBegun;

        protected SectionElement(IElementContext context, INodeInfo node, IElementSettings settings) : base(context, node, settings){}
        internal static IElement Create(IElementContext context,
            INodeInfo node,
            IElementSettings settings){
            return new SectionElement(context, node, settings);
        }

        public override void n8117(IElementWriter writer,
            n1F28 area,
            ref double offset,
            ref double height,
            GlyphSlots slots) {

            if (!selfBegun) {
                writer.Begin(this);
            }
            writer.n8109();
            writer.n810A();
            
            // offset and height are passed by ref, so each child continues from the values the
            // previous child left.
            foreach (IElement child in n22F9) {
                ContainerElement toSection = child as ContainerElement;
                if (toSection != null) {
                    toSection.n8117(writer, area, ref offset, ref height, slots);
                }
            }
            if (!selfBegun) {
                writer.End(this);
            }
        }

        public override void n1F22(Dalronia.Text.TextCursor cursor) {
            n379A = cursor.Cursor;
            if (base.n22F9 != null) {
                foreach (IElement child in n22F9) {
                    ContainerElement toSection = child as ContainerElement;
                    if (toSection != null) {
                        toSection.n1F22(cursor);
                    }
                }
            }
            // Read after the children, so the end marker lies past all text they added to the
            // cursor.
            n46CD = cursor.Cursor;
        }

        public override void n2E05(IElementWriter writer) {
            // With no start marker yet, the cursor pass runs on a fresh TextCursor; if n1F23 on it
            // returns null, the method returns without writing anything.
            if (n379A == null) {
                TextCursor macroBuilder = new TextCursor();
                this.n1F22(macroBuilder);
                if (macroBuilder.n1F23(0, false, writer.n6674.n1F24.Resources.n1F25) == null)
                    return;
            }

            n2372 textBlock = n379A.n2426;
            int line = -2;
            while ((line = textBlock.n2374.n2481(line)) != -1) {
                n2372.n2373 info = textBlock.n2374[line];
                if (info.IsVisible)
                    break;
            }

            this.n8111(1.0, 1.0, writer);
            GlyphSlots slots = new GlyphSlots();

            TextRunEnumerator pos = new TextRunEnumerator(n379A);
            // Advances through runs up to n46CD, capped at 65535, stopping at the first run whose
            // n140D is set and whose n3DF0 is false; the slot at that run's n2D01 is then flagged.
            while (pos.MoveNext(n46CD, 65535)) {
                if (pos.n2373.n140D != null) {
                    if (!pos.n2373.n3DF0) {
                        break;
                    }
                }
            }
            slots[pos.n2D01].n8114 = true;

            writer.Begin(this);
            // Set before n8117 so that call skips its own Begin and End, giving one matched pair
            // around the whole section.
            selfBegun = true;
            this.n8116(slots, writer);
            double y = 0;
            double totalHeight = 0;
            this.n8117(writer,
                n1F28.n2344,
                ref y,
                ref totalHeight,
                slots);
            this.n7B51(writer);
            writer.End(this);
        }
    }
}
