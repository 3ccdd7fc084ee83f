/*
 * Stands in for a section defined elsewhere in the document, found through the string value of an
 * attribute. The target is looked up lazily and cached, and its cursor markers and children are
 * reused, so this element lays out the target's content in its own place.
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
	using AttributeName = Dalronia.Xml.AttributeFactory;
    internal class SectionRefElement : SectionElement {
        private ContainerElement referencedSection = null;
        private SectionRefElement(IElementContext context,
            INodeInfo node,
            IElementSettings settings) : base(context, node, settings){}
        /// <summary>
        /// new hides SectionElement.Create, so this factory builds the reference type.
        /// </summary>
        internal static new IElement Create(IElementContext context,
            INodeInfo node,
            IElementSettings settings){
            return new SectionRefElement(context, node, settings);
        }

        public ContainerElement ReferencedSection {
            get {
                // Only a successful lookup is cached; while it stays null, every access searches
                // again.
                if (null != referencedSection)
                    return referencedSection;
                IdElement document = IdElement.n8120(Parent);
                if (document == null) 
                    return null;

                IElement innerFragment;
                // A missing key leaves innerFragment null, and so does a target that is not a
                // ContainerElement.
                document.n7B59.TryGetValue(Attributes[(AttributeName)AttributeNames.n314E].ToString(), out innerFragment);
                referencedSection = innerFragment as ContainerElement;
                if (this.referencedSection != null) {
                    foreach (ElementBase child in referencedSection.n22F9) {
                        // Runs once per successful lookup, since later accesses return the cached
                        // value.
                        child.n2FFD = this;
                    }
                }
                return referencedSection;
            }
        }

        public override void n1F22(TextCursor cursor) {
            if (ReferencedSection != null) {
                ReferencedSection.n1F22(cursor);
                // Markers are copied from the target so this element spans the same text; with no
                // target they are left unchanged.
                n379A = referencedSection.n379A;
                n46CD = referencedSection.n46CD;
            }
        }

        public override void n8117(IElementWriter writer, n1F28 area, ref double offset, ref double height, GlyphSlots slots) {
            // Skips writing when either marker is unset, as after n1F22 found no target.
            if (n379A == null || n46CD == null) {
                return;
            }
            writer.Begin(this);
            writer.n8109();
            writer.n810A();
            // Children come from the referenced section, not from this element's own children.
            foreach (IElement child in ReferencedSection.n22F9) {
                ContainerElement toSection = child as ContainerElement;
                if (toSection != null) {
                    toSection.n8117(writer, area, ref offset, ref height, slots);
                }
            }
            writer.End(this);
        }
    }
}
