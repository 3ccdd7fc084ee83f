/*
 * PictureBox that paints one page of the publication at its own current size and keeps a
 * one-sixth-size thumbnail rendered once at construction. The size comes from the page's box,
 * truncated to whole pixels. Paint redraws the page into the full client rectangle, so after
 * INavigator scales the control, the page is drawn at the new size. Clicking passes focus to the
 * parent panel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Dalronia.Publisher.Controls.Attachments
{
    internal class Page: PictureBox
    {
        private Document _document;
        private int _pageIndex;
        private Image _thumbnail;

        internal int PageIndex { get { return _pageIndex; } }
        internal Image Thumbnail { get { return _thumbnail; } }

        /// <summary>
        /// InitializeComponent must set Size before DrawThumbnailImage runs, because the
        /// thumbnail's dimensions are derived from it.
        /// </summary>
        internal Page(Document document, int pageIndex)
        {
            _document = document;
            _pageIndex = pageIndex;

            InitializeEvents();
            InitializeComponent();
            DrawThumbnailImage();

        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.BackColor = Color.White;
            this.BorderStyle = BorderStyle.FixedSingle;

            this.Size =
                new Size(
                    (int)_document.Publication.Document.Pages[_pageIndex].BBox.Width,
                    (int)_document.Publication.Document.Pages[_pageIndex].BBox.Height
                    );
        }

        private void InitializeEvents()
        {
            this.Paint +=
                new PaintEventHandler(
                    HandlePaint
                    );

            this.MouseClick +=
                new MouseEventHandler(
                    HandleMouseClick
                    );
        }
        #endregion

        private void DrawThumbnailImage()
        {
            // Integer division: a 612 x 792 page gives a 102 x 132 thumbnail. The page is drawn
            // into this bitmap over the white fill and gray border.
            _thumbnail = new Bitmap(this.Size.Width / 6, this.Size.Height / 6);
            RectangleF destRectangle = new RectangleF(
                0, 0, _thumbnail.Width, _thumbnail.Height
                );

            Graphics grDest = Graphics.FromImage(_thumbnail);

            grDest.FillRectangle(Brushes.White, destRectangle);
            grDest.DrawRectangle(
                Pens.DarkGray, 0, 0, _thumbnail.Width, _thumbnail.Height
                );

            _document.Publication.DrawPage(
                _pageIndex,
                grDest,
                new RectangleF(0, 0, _thumbnail.Width, _thumbnail.Height)
                );

            grDest.Dispose();
        }

        /// <summary>
        /// Drawing on every paint, rather than caching, keeps the page sharp at whatever size zoom
        /// has given the control.
        /// </summary>
        private void HandlePaint(Object sender, PaintEventArgs e)
        {
            _document.Publication.DrawPage(
                _pageIndex,
                e.Graphics,
                new RectangleF(0, 0, this.Width, this.Height)
                );
        }

        /// <summary>
        /// Focus goes to the parent so its wheel and zoom handling keeps working after a page is
        /// clicked.
        /// </summary>
        private void HandleMouseClick(Object sender, MouseEventArgs e)
        {
            if (this.Parent != null)
            {
                this.Parent.Focus();
            }
        }
    }
}
