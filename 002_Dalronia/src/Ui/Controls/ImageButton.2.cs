/*
 * Draws one image from an ImageList as a button face and gives press and hover feedback with a 3D
 * border. Every constructor funnels into InternalConstruct, which stores the images and sets the
 * drawing defaults. The mouse handlers keep three pieces of shared state: whether the pointer is
 * over the control, whether a press is in progress, and which button began it. Each handler
 * invalidates the control, and OnPaint reads that state to choose the image, its offset and the
 * border style.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;				

namespace Ui.Controls
{
	[ToolboxBitmap( typeof( ImageButton ) )]
    [DefaultProperty("PopupStyle")]
	public class ImageButton: Control
	{
		/// <summary>
		/// True while the pointer is inside the client area. A press also sets it. Combined with
		/// _mouseCapture, it selects the pressed look: image shifted one pixel and Inset border.
		/// </summary>
		private bool _mouseOver;
		/// <summary>
		/// Set on mouse down and cleared only when the same button that started the press is
		/// released.
		/// </summary>
		private bool _mouseCapture;
		private bool _borderOnHover;
		private int _borderWidth;
		private int _imageIndex;
		/// <summary>
		/// -1 means no separate disabled image. In that case OnPaint greys the normal image
		/// instead.
		/// </summary>
		private int _disabledImageIndex;

		private ImageList _imageList;
		private ImageAttributes _imageAttr;

		/// <summary>
		/// Button recorded on the first mouse down. Releasing any other button does not end the
		/// press.
		/// </summary>
		private MouseButtons _mouseButton;

		public ImageButton()
		{
			InternalConstruct( null, -1, -1, null );
		}

		public ImageButton( ImageList imageList, int imageIndex )
		{
			InternalConstruct( imageList, imageIndex, -1, null );
		}

		public ImageButton( ImageList imageList, int imageIndex, int disabledImageIndex )
		{
			InternalConstruct( imageList, imageIndex, disabledImageIndex, null );
		}

		public ImageButton( ImageList imageList, int imageIndex, int disabledImageIndex, ImageAttributes imageAttr )
		{
			InternalConstruct( imageList, imageIndex, disabledImageIndex, imageAttr );
		}

		private void InternalConstruct( ImageList imageList, int imageIndex, int disabledImageIndex, ImageAttributes imageAttr )
		{
			// Rendering bootstrap runs before any field or style is set, just as the
			// PanelStatusBar constructor does.
			Ui.Rendering.Bootstrap.Initialize();			
			
			// Store the values appropriately
			this._imageList = imageList;
			this._imageIndex = imageIndex;
			this._disabledImageIndex = disabledImageIndex;
			this._imageAttr = imageAttr;
			_borderWidth = 2;
			_mouseOver = false;
            _mouseCapture = false;
            _borderOnHover = true;
			_mouseButton = MouseButtons.None;

			// Add extra values to enhance drawing appearance
			SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true );
			// With StandardDoubleClick off, two quick clicks are not combined into a DoubleClick
			// event. Selectable off keeps the control from taking focus.
			SetStyle( ControlStyles.StandardDoubleClick, false );
			SetStyle( ControlStyles.Selectable, false );
		}

		/// <summary>
		/// Each appearance setter below invalidates only when the value actually changes, so
		/// assigning the same value causes no repaint.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(null)]
		public ImageList ImageList
		{
			get{ return _imageList; }

			set
			{ 
                if (_imageList != value)
                {
                    _imageList = value;
                    Invalidate();
                }
			}
		}

		[Category("Appearance")]
		[DefaultValue(-1)]
		public int ImageIndex
        {
            get { return _imageIndex; }

            set
            {
                if (_imageIndex != value)
                {
                    _imageIndex = value;
                    Invalidate();
                }
            }
        }

		[Category("Appearance")]
		[DefaultValue(-1)]
		public int DisabledImageIndex
        {
            get { return _disabledImageIndex; }

            set
            {
                if (_disabledImageIndex != value)
                {
                    _disabledImageIndex = value;
                    Invalidate();
                }
            }
        }

		[Category("Appearance")]
		[DefaultValue(null)]
		public ImageAttributes ImageAttributes
		{
			get{ return _imageAttr; }

			set
			{ 
                if (_imageAttr != value)
                {
                    _imageAttr = value;
                    Invalidate();
                }
			}
		}

		[Category("Appearance")]
		[DefaultValue(2)]
		public int BorderWidth
		{
			get{ return _borderWidth; }

			set
			{ 
                if (_borderWidth != value)
                {
                    _borderWidth = value;
                    Invalidate();
                }
			}
		}

		[Category("Appearance")]
		[DefaultValue(true)]
		public bool BorderOnHover
        {
            get { return _borderOnHover; }

            set
            {
                if (_borderOnHover != value)
                {
                    _borderOnHover = value;
                    Invalidate();
                }
            }
        }

		protected override void OnMouseDown( MouseEventArgs mevent ) 
		{
            // Only the first press is recorded. A second button pressed during a press leaves
            // _mouseButton unchanged.
            if (!_mouseCapture)
            {
                _mouseOver = true;
                _mouseCapture = true;

                _mouseButton = mevent.Button;

                Invalidate();
            }

			base.OnMouseDown( mevent );
		}

		protected override void OnMouseUp( MouseEventArgs mevent ) 
		{
            // If a different button was released, the press stays active and Capture is set again,
            // so mouse input keeps coming to this control until the recorded button comes up.
            if (mevent.Button == _mouseButton)
            {
                _mouseOver = false;
                _mouseCapture = false;

                Invalidate();
            }
            else
                Capture = true;

			base.OnMouseUp( mevent );
		}

		protected override void OnMouseMove( MouseEventArgs mevent ) 
		{
			// Moves keep arriving while captured, even outside the control. Dragging out of the
			// control drops the pressed look, and dragging back in restores it.
			bool over = ClientRectangle.Contains( new Point( mevent.X, mevent.Y ) );

            if (over != _mouseOver)
            {
                _mouseOver = over;
                Invalidate();
            }

			base.OnMouseMove( mevent ); 
		}

		protected override void OnMouseEnter( EventArgs evnt ) 
		{
			_mouseOver = true;
			Invalidate();

			base.OnMouseEnter( evnt );
		}

		protected override void OnMouseLeave( EventArgs evnt ) 
		{
			_mouseOver = false;
			Invalidate();

			base.OnMouseLeave( evnt );
		}

		/// <summary>
		/// Nothing is drawn without an ImageList. The image sits at (1,1) and moves to (2,2) while
		/// pressed and hovered. The border is drawn only in the enabled branch.
		/// </summary>
		protected override void OnPaint( PaintEventArgs evnt )
		{
            if (_imageList != null)
            {
                if (!Enabled)
                {
                    if (_disabledImageIndex != -1)
                    {
                        if (_imageAttr == null)
                        {
                            Image img = _imageList.Images[_disabledImageIndex];

                            evnt.Graphics.DrawImage(img, new Point(1, 1));

                            img.Dispose();
                        }
                        else
                        {
                            Image img = _imageList.Images[_disabledImageIndex];
                            // Destination points are upper-left, upper-right and lower-left. For a
                            // 16x16 image they are (1,1), (17,1) and (1,17), so the image keeps
                            // its native size while the attributes are applied.
                            Point[] pts = new Point[3];

                            pts[0].X = 1;
                            pts[0].Y = 1;
                            pts[1].X = pts[0].X + img.Width;
                            pts[1].Y = pts[0].Y;
                            pts[2].X = pts[0].X;
                            pts[2].Y = pts[1].Y + img.Height;

                            evnt.Graphics.DrawImage(img, pts, 
                                new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel, _imageAttr);

                            img.Dispose();
                        }
                    }
                    else if (_imageIndex != -1)
                    {
                        Image img = _imageList.Images[_imageIndex];

                        // Without a dedicated disabled image, the normal image is drawn greyed
                        // against BackColor at the same (1,1) position.
                        ControlPaint.DrawImageDisabled(evnt.Graphics, img, 1, 1, BackColor);

                        img.Dispose();
                    }
                }
                else
                {
                    // Drawing with ImageAttributes?
                    if (_imageIndex != -1 && _imageAttr == null)
                    {
                        Image img = _imageList.Images[_imageIndex];
                    
                        evnt.Graphics.DrawImage(img, (_mouseOver && _mouseCapture) ? new Point(2, 2) : new Point(1, 1));

                        img.Dispose();
                    }
                    else if (_imageIndex != -1)
                    {
                        Image img = _imageList.Images[_imageIndex];
                        Point[] pts = new Point[3];

                        pts[0].X = (_mouseOver && _mouseCapture) ? 2 : 1;
                        pts[0].Y = (_mouseOver && _mouseCapture) ? 2 : 1;
                        pts[1].X = pts[0].X + img.Width;
                        pts[1].Y = pts[0].Y;
                        pts[2].X = pts[0].X;
                        pts[2].Y = pts[1].Y + img.Height;
                    
                        evnt.Graphics.DrawImage(img, pts, 
                            new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel, _imageAttr);

                        img.Dispose();
                    }

                    // Draw correct button border
                    ButtonBorderStyle bbs;
                    // With BorderOnHover, the border is Solid in BackColor, which is invisible,
                    // until hovered. It becomes Outset on hover and Inset while pressed. Without
                    // BorderOnHover the border is Outset at rest.
                    if (_borderOnHover)
                        bbs = ((_mouseOver && Enabled) ? ((_mouseCapture) ? ButtonBorderStyle.Inset :
                            ButtonBorderStyle.Outset) : ButtonBorderStyle.Solid);
                    else
                        bbs = Enabled ? ((_mouseOver && _mouseCapture) ? ButtonBorderStyle.Inset :
                            ButtonBorderStyle.Outset) : ButtonBorderStyle.Solid;

                    // The same BackColor, width (default 2) and style are applied to all four
                    // sides.
                    ControlPaint.DrawBorder(evnt.Graphics, ClientRectangle, BackColor, _borderWidth, bbs, 
                        BackColor, _borderWidth, bbs, BackColor, _borderWidth, bbs, BackColor, _borderWidth, bbs);
                }
            }

			base.OnPaint( evnt );
		}
    }
}
