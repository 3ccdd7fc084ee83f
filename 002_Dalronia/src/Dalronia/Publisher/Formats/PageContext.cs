/*
 * Holds the per-page state a format builds while drawing one page of a Document. That state is the
 * page box, an optional effective box, a content box, the canvas the layout assigns through Dest,
 * and a list of TextBox entries, each pairing a fixed box with a replaceable XML node.
 */
using System.Collections.Generic;
using Dalronia.Publisher.Layouts;

namespace Dalronia.Publisher.Formats
{
    using Publisher = Dalronia.Publisher;
    internal class TextBox
    {
        private readonly Rectangle2 bbox;
        private Dalronia.Xml.XmlNode node;

        public TextBox(Rectangle2 bbox, Dalronia.Xml.XmlNode node)
        {
            this.bbox = bbox;
            this.node = node;
        }

        public Rectangle2 BBox
        {
            get
            {
                return bbox;
            }
        }

        public Dalronia.Xml.XmlNode Node
        {
            get
            {
                return node;
            }
            set
            {
                node = value;
            }
        }
    }

    internal class PageContext : IPageContext
    {
        private Canvas dest;
        private readonly Document document;
        private Rectangle2 bbox;
        private Rectangle2 effectiveBox;
        private object data;
        private Rectangle2 contentBox;
        public List<Publisher.Formats.TextBox> TextBoxes = new List<TextBox>();

        public PageContext(Document document, Rectangle2 bbox)
        {
            this.document = document;
            this.bbox = bbox;
        }

        public PageContext(Document document, Rectangle2 bbox, Rectangle2 effectiveBox, object data)
        {
            this.document = document;
            this.bbox = bbox;
            this.effectiveBox = effectiveBox;
            this.data = data;
        }
        
        /// <summary>
        /// Falls back to BBox while no effective box is set, as with the two-argument constructor;
        /// setting it to null restores that fallback.
        /// </summary>
        public Rectangle2 EffectiveBox
        {
            get
            {
                return effectiveBox ?? bbox;
            }
            set
            {
                effectiveBox = value;
            }
        }

        /// <summary>
        /// Null unless set; GdiFormat sets it from the image's n3D50 and n3D52.
        /// </summary>
        public Rectangle2 ContentBox
        {
            get
            {
                return contentBox;
            }
            set
            {
                contentBox = value;
            }
        }

        /// <summary>
        /// Assigned by ILayout.n341E when a layout creates a page or form, and left null when the
        /// layout creates none for that call.
        /// </summary>
        public Canvas Dest
        {
            get
            {
                return dest;
            }
            set
            {
                dest = value;
            }
        }

        public Rectangle2 BBox
        {
            get
            {
                return bbox;
            }
            set
            {
                bbox = value;
            }
        }
    }
}
