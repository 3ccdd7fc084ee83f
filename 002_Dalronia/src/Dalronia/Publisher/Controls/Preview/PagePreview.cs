/*
 * A picture box that shows one page of a document and keeps a one-sixth-size thumbnail of it. The
 * constructor stores the document and page index, hooks the paint and click handlers, and sizes
 * the control to the page bounds. Only then does it render the thumbnail, because the thumbnail
 * size is derived from the control size. Each paint redraws the page at the control's current
 * size, and a click moves focus to the parent.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Dalronia.Publisher.Controls.Preview
{
	using Graphics = System.Drawing.Graphics;
	internal class PagePreview : PictureBox
	{
		private Document document;
		private int index;
        private Image _TEST_thumbnail;
		private void _TEST_Draw()
		{
			this.BackColor = Color.White;
			this.BorderStyle = BorderStyle.FixedSingle;
			// The casts truncate fractional bounds, so a width of 612.5 becomes 612.
			this.Size = new Size((int) document.Source.Document.Pages[index].Bounds.Width,
								 (int) document.Source.Document.Pages[index].Bounds.Height);
		}
        private void _TEST_InitControlEvents()
		{
			
            this.Paint += new PaintEventHandler(RulerPanel__TEST_Paint);            
            this.MouseClick += new MouseEventHandler(RulerPanel__TEST_MouseClick);
		}

		private void _TEST_CopyAreaToMemory()
		{
			
			// Uses integer division of the page-sized control, so a 612 x 792 page gives a 102 x
			// 132 bitmap. A side below 6 pixels gives 0, which the Bitmap constructor rejects.
			_TEST_thumbnail = new Bitmap(this.Size.Width / 6, this.Size.Height / 6);
			RectangleF rect = new RectangleF(0, 0, _TEST_thumbnail.Width, _TEST_thumbnail.Height);
				
			
			Graphics gr = Graphics.FromImage(_TEST_thumbnail);
			gr.FillRectangle(Brushes.White, rect);
			gr.DrawRectangle(Pens.DarkGray, 0, 0, _TEST_thumbnail.Width, _TEST_thumbnail.Height);
			
			document.Source.DrawPage(index, gr, new RectangleF(0, 0, _TEST_thumbnail.Width, _TEST_thumbnail.Height));
            
			gr.Dispose();
		}

		void RulerPanel__TEST_Paint(object sender, PaintEventArgs e)
		{
			document.Source.DrawPage(index, e.Graphics, new RectangleF(0, 0, Width, Height));
		}
		
        void RulerPanel__TEST_MouseClick(object sender, MouseEventArgs e)
		{
			if (Parent != null) Parent.Focus();
		}
        internal int PageIndex
        {
            get
            {
                return index;
            }
        }

        internal Image Thumbnail
        {
            get
            {
                return _TEST_thumbnail;
            }
        }

		internal PagePreview(Document document, int _index)
		{
			this.document = document;
			this.index = _index;
			
			_TEST_InitControlEvents();
			_TEST_Draw();
			_TEST_CopyAreaToMemory();
		}
	}
}
