/*
 * Stands in when no format can handle an input. For an ImageLayout it returns a one-page Document
 * flagged through n4297, whose canvas receives a black rectangle of the box and two red diagonals
 * between inset corners; for any other layout it throws. The XML entry point forwards to the
 * stream one. Its Extensions, MimeTypes, TagMap and RootElements all throw, so it cannot be passed
 * to either FormatRegistry.Register overload.
 */
using System;
using Dalronia.Collections;
using Dalronia.IO;
using Dalronia.Xml;

namespace Dalronia.Publisher.Formats
{
    using Publisher = Dalronia.Publisher;
    internal class NotFoundFormat : FormatBase, IXmlFormat, IImageFormat
    {
        #region Format Members

        public string Name
        {
            get { return "NotFoundFormat"; }
        }

        public bool IsAvailable
        {
            get
            {
                return false;
            }
        }

        public string[] Extensions
        {
            get
            {
                throw new InvalidOperationException();
            }
        }

        public string[] MimeTypes
        {
            get
            {
                throw new InvalidOperationException();
            }
        }

        public Document Process(InputSource source, Publisher.Layouts.ILayout layout, Log log, Rectangle2 bbox)
        {
            if (!(layout is Publisher.Layouts.ImageLayout))
            {
                throw new Exception("File has invalid or unsupported format.");
            }

            Document t = new Document(source);

            // A null box defaults to 100 by 100.
            if (bbox == null)
            {
                bbox = new Rectangle2(0, 0, 100, 100);
            }
            PageContext np = new PageContext(t,  bbox);
            int index = layout.n341E(bbox, np);
            if (layout.Dest != null)
            {
                // w and h are a fifth of the box. For the 100 by 100 default both are 20, n2044
                // gets 10 for the red part, and the diagonal ends sit 24 units in from each side.
                Double w = bbox.Width / 5;
                Double h = bbox.Height / 5;
                // The value from n1F4D is handed back to n1F5D once drawing is done.
                int oc = layout.Dest.n1F4D();
                
                layout.Dest.n2046(Drawing.Colors.Colors.Black);
                layout.Dest.n2044(1);
                layout.Dest.Rect(bbox);
                layout.Dest.n1F68();

                layout.Dest.n2046(Drawing.Colors.Colors.Red);
                layout.Dest.n2044(w / 2);
                layout.Dest.n1F69(bbox.Left + 1.2 * w, bbox.Top - 1.2 * h);
                layout.Dest.n1F67(bbox.Right - 1.2 * w, bbox.Bottom + 1.2 * h);
                layout.Dest.n1F68();

                layout.Dest.n1F69(bbox.Left + 1.2 * w, bbox.Bottom + 1.2 * h);
                layout.Dest.n1F67(bbox.Right - 1.2 * w, bbox.Top - 1.2 * h);
                layout.Dest.n1F68();
                
                layout.Dest.n1F5D(oc);
            }
            t.Pages.Add(np);
            t.n4297 = true;
            layout.n3420(index);
            return t;
        }

        #endregion

        #region Implementation of IXmlFormat

        public Collections.OrderedMap<Tag, Tag> TagMap
        {
            get 
            {
                throw new InvalidOperationException();
            }
        }

        public Xml.ElementContext[] RootElements
        {
            get
            {
                throw new InvalidOperationException();
            }
        }

        public Document Process(Xml.XmlNode node, Xml.Styles.XmlContext context, Layouts.ILayout layout, Log log, Rectangle2 bbox)
        {
            if (!(layout is Publisher.Layouts.ImageLayout))
            {
                throw new Exception("File has invalid or unsupported format.");
            }

			// Repeats the layout check, then forwards node.n323F.n3411 to the stream overload.
			return Process(node.n323F.n3411, layout, log, bbox);
		}

		#endregion
	}
}
