/*
 * Pairs a page with a rectangle on it; the constructor sets both once and they are exposed
 * read-only, keeping where an image is placed.
 */
using Dalronia.Drawing.Document;

using Dalronia.Core;

namespace Dalronia.Drawing.Images
{
using Rectangle2 = Dalronia.Core.Rectangle2;
    internal class ImagePlacement
    {
        private Dalronia.Core.Rectangle2 bounds;
        private Drawing.Document.Page2 document;

        public ImagePlacement(Drawing.Document.Page2 page, Rectangle2 rect)
        {
            document = page;
            bounds = rect;
        }

        public Rectangle2 Bounds
        {
            get {return bounds;}
        }
        public Drawing.Document.Page2 Document
        {
            get {return document;}
        }
    }
}
