/*
 * Gives link areas on a preview page their pointer behaviour. The factory builds an ID link or a
 * URI link from a resolved destination's attributes, placed by the given matrix. MouseMove turns
 * the cursor to a hand on entering the area and back on leaving. The subclasses turn presses and
 * releases into calls on the preview host, showing status for an ID and opening the link for a
 * URI, through private events that their constructors wire to the host when one is given.
 */
namespace Dalronia.Drawing.Document.Rendering.Preview
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal abstract class HotSpot : IPointerHandler
    {
        private Rectangle bounds;

        private bool mouseOver;
        private event CursorHandler CursorChanged;

        #region HotSpot(Dalronia.Core.Rectangle2 bounds)
        /// <summary>
        /// Private, so only the nested link classes can derive from HotSpot.
        /// </summary>
        private HotSpot(Dalronia.Core.Rectangle2 bounds)
        {
            // Contains tests Y from Bottom up to Bottom plus Height, and every value is truncated
            // to whole units.
            this.bounds = new Rectangle((int)bounds.Left, (int)bounds.Bottom, (int)bounds.Width, (int)bounds.Height);
            // The no-op handler keeps CursorChanged non-null, which MouseMove and ChangeCursor
            // rely on because they raise it without a check.
            this.CursorChanged += new CursorHandler(this.IgnoreCursor);
        }
        #endregion

        #region Create
        public static HotSpot Create(ResolvedDestination target, PreviewHost host, AffineMatrix matrix)
        {
            // ID is tested first, so a destination with both attributes becomes an ID link; with
            // neither, there is no hot spot and null is returned.
            if (target.Attributes["ID"] != null)
            {
                return new IdLink(target.Attributes["ID"] as string, matrix.Transform(target.Position.ToRect()), host);
            }
            if (target.Attributes["URI"] != null)
            {
                return new UriLink(target.Attributes["URI"] as string, matrix.Transform(target.Position.ToRect()), host);
            }
            return null;
        }
        #endregion

        #region void MouseMove(Dalronia.Core.Point2D point)
        public virtual void MouseMove(Dalronia.Core.Point2D point)
        {
            // Cursor events fire only when the inside/outside state flips, not on every move.
            if (bounds.Contains((int)point.X, (int)point.Y))
            {
                if (!mouseOver)
                {
                    mouseOver = true;
                    CursorChanged(Cursors.Hand);
                }
            }
            else
            {
                if (mouseOver)
                {
                    mouseOver = false;
                    CursorChanged(Cursors.Default);
                }
            }
        }
        #endregion

        #region void MouseDown(Dalronia.Core.Point2D point)
        public virtual void MouseDown(Dalronia.Core.Point2D point)
        {
        }
        #endregion

        #region void MouseUp(Dalronia.Core.Point2D point)
        public virtual void MouseUp(Dalronia.Core.Point2D point)
        {
        }
        #endregion

        #region IgnoreCursor
        private void IgnoreCursor(Cursors cursor)
        {
        }
        #endregion

        #region ChangeCursor
        private void ChangeCursor(Cursors cursor)
        {
            CursorChanged(cursor);
        }
        #endregion

        #region IdLink
        private class IdLink : HotSpot
        {
            protected String destination;
            protected bool pressed;

            private event IdHandler Activated;

            #region IdLink(String destination, Dalronia.Core.Rectangle2 bounds, PreviewHost host)
            public IdLink(String destination, Dalronia.Core.Rectangle2 bounds, PreviewHost host)
                : base(bounds)
            {
                this.destination = destination;
                // ResetCursor is added first, so the cursor returns to default before the host
                // handles the activation; it also keeps Activated non-null for MouseUp.
                this.Activated += new IdHandler(this.ResetCursor);
                if (host != null)
                {
                    Activated += new IdHandler(host.ShowStatus);
                    CursorChanged += new CursorHandler(host.SetCursor);
                }
            }
            #endregion

            #region MouseDown
            public override void MouseDown(Dalronia.Core.Point2D point)
            {
                // An ID link fires on the press and again on the release over the area.
                if (mouseOver)
                {
                    pressed = true;
                    if (Activated != null)
                    {
                        Activated(destination);
                    }
                }
            }
            #endregion

            #region MouseUp
            public override void MouseUp(Dalronia.Core.Point2D point)
            {
                if (mouseOver & pressed)
                {
                    Activated(destination);
                }
                // pressed is cleared on every release, inside or outside.
                pressed = false;
            }
            #endregion

            #region ResetCursor
            private void ResetCursor(String destination)
            {
                // mouseOver stays true, so MouseMove shows the hand again only after the pointer
                // leaves and re-enters.
                ChangeCursor(Cursors.Default);
            }
            #endregion

            #region IdHandler
            private delegate void IdHandler(string destination);
            #endregion
        }
        #endregion

        #region UriLink
        private class UriLink : HotSpot
        {
            protected String destination;
            protected bool pressed;

            private event UriHandler Activated;

            #region UriLink(String uri, Dalronia.Core.Rectangle2 bounds, PreviewHost host)
            public UriLink(String uri, Dalronia.Core.Rectangle2 bounds, PreviewHost host)
                : base(bounds)
            {
                this.destination = uri;
                Activated += new UriHandler(ResetCursor);
                if (host != null)
                {
                    Activated += new UriHandler(host.OpenLink);
                    CursorChanged += new CursorHandler(host.SetCursor);
                }
            }
            #endregion

            #region MouseDown
            public override void MouseDown(Dalronia.Core.Point2D point)
            {
                // A URI link only records the press; it opens on release, and only when both press
                // and release happen over the area.
                if (mouseOver)
                {
                    pressed = true;
                }
            }
            #endregion

            #region MouseUp
            public override void MouseUp(Dalronia.Core.Point2D point)
            {
                if (mouseOver & pressed)
                {
                    if (Activated != null)
                    {
                        Activated(destination);
                    }
                }
                pressed = false;
            }
            #endregion

            #region ResetCursor
            private void ResetCursor(String uri)
            {
                ChangeCursor(Cursors.Default);
            }
            #endregion

            #region UriHandler
            private delegate void UriHandler(string uri);
            #endregion
        }
        #endregion

        #region CursorHandler
        private delegate void CursorHandler(Cursors cursor);
        #endregion
    }
}
