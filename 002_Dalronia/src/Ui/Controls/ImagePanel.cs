/*
 * Draws one panel of a status-bar-like strip: an optional image shown at its natural size next to
 * a single line of text, laid out near, centered or far according to Alignment. The setters for
 * RequestedWidth, Border, Alignment, AutoSizeMode and Image store the value and raise a matching
 * change event, but they do not repaint the panel. Listeners, such as an owning bar, are left to
 * re-lay out or redraw. OnPaint positions the image and text and passes the text to DrawText,
 * which takes its color and rendering mode from the Style of the grandparent PanelStatusBar. The
 * Center and Far layouts and PreferredWidth all size the text with MeasureText.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ui.Rendering;
using BorderStyleKind = Ui.Controls.BorderStyle2;

namespace Ui.Controls
{
	/// <summary>
	/// Kept out of the designer toolbox. When both parents exist, the grandparent must be a
	/// PanelStatusBar, because DrawText casts to that type.
	/// </summary>
	[ToolboxItem(false)]
	public class ImagePanel : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Each public event below is backed by a private delegate field. The Synchronized
		/// attribute on add and remove makes them lock on this instance, so concurrent
		/// subscriptions cannot lose a handler.
		/// </summary>
		private event System.EventHandler requestedWidthChanged;
		public event System.EventHandler RequestedWidthChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				requestedWidthChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				requestedWidthChanged -= value;
			}
		}
		private event System.EventHandler borderChanged;
		public event System.EventHandler BorderChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				borderChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				borderChanged -= value;
			}
		}
		private event System.EventHandler alignmentChanged;
		public event System.EventHandler AlignmentChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				alignmentChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				alignmentChanged -= value;
			}
		}
		private event System.EventHandler imageChanged;
		public event System.EventHandler ImageChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				imageChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				imageChanged -= value;
			}
		}
		private event System.EventHandler autoSizeModeChanged;
		public event System.EventHandler AutoSizeModeChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				autoSizeModeChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				autoSizeModeChanged -= value;
			}
		}
		/// <summary>
		/// Raised from OnPaintBackground after the base background is filled, so handlers paint
		/// over the background before OnPaint draws the image and text.
		/// </summary>
		private event System.Windows.Forms.PaintEventHandler backgroundPainting;
		public event System.Windows.Forms.PaintEventHandler BackgroundPainting
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				backgroundPainting += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				backgroundPainting -= value;
			}
		}

		/// <summary>
		/// Content drawn by OnPaint; null means the panel shows text only.
		/// </summary>
		private Image image;
		/// <summary>
		/// Stored and announced through RequestedWidthChanged; nothing in this class reads it to
		/// size the panel.
		/// </summary>
		private int requestedWidth;
		private BorderStyleKind border;
		private System.Drawing.StringAlignment alignment;
		private System.Windows.Forms.StatusBarPanelAutoSize autoSizeMode;
		/// <summary>
		/// Set true at the end of construction and cleared by any later Border assignment; exposed
		/// through HasCustomBorder.
		/// </summary>
		private bool hasCustomBorder;
		/// <summary>
		/// Flag kept by the Visible property; base.Visible is not changed by it.
		/// </summary>
		private bool visible;

		public ImagePanel()
		{
			// UserPaint with double buffering lets OnPaintBackground and OnPaint draw everything
			// into one buffered frame.
			this.SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer, true);
			
			visible = true;
			
			// Need to set up default values
			ResetImage();
			// These resets go through the property setters, so each can call its virtual
			// On...Changed method during construction. Border's setter always does, because it has
			// no equality check.
			ResetAutoSizeMode();
			ResetAlignment();
			ResetWidth();
			ResetBorder();
			
			// Must come after ResetBorder, whose setter clears the flag. A fresh panel therefore
			// reports HasCustomBorder true until Border is assigned.
			hasCustomBorder = true;
		}

		/// <summary>
		/// Hides Control.Visible with a flag of its own. A change raises VisibleChanged, but the
		/// panel's window is neither shown nor hidden here.
		/// </summary>
		[Browsable(false)]
		public new bool Visible
		{
			get{ return visible; }
			set
			{
				if (visible != value)
				{
					visible = value;
					this.OnVisibleChanged(System.EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// This member and the layout, tab and scrolling members below only forward to the base
		/// control; Browsable(false) hides them from the property grid.
		/// </summary>
		[Browsable(false)]
		public new System.Drawing.Size Size
		{
			get{ return base.Size; }
			set{ base.Size = value; }
		}
		[Browsable(false)]
		public new System.Drawing.Point Location
		{
			get{ return base.Location; }
			set{ base.Location = value; }
		}
		[Browsable(false)]
		public new DockStyle Dock
		{
			get{ return base.Dock; }
			set{ base.Dock = value; }
		}
		[Browsable(false)]
		public new RightToLeft RightToLeft
		{
			get{ return base.RightToLeft; }
			set{ base.RightToLeft = value; }
		}
		[Browsable(false)]
		public new bool TabStop
		{
			get { return base.TabStop; }
			set{ base.TabStop = value; }
		}
		/// <summary>
		/// Text stays browsable. Equal values are skipped; otherwise OnTextChanged is called after
		/// the value is stored.
		/// </summary>
		[Browsable(true)]
		public override String Text
		{
			get{ return base.Text; }
			set
			{
				if (base.Text != value)
				{
					base.Text = value;
					this.OnTextChanged(System.EventArgs.Empty);
				}
			}
		}
		[Browsable(false)]
		public new int TabIndex
		{
			get { return base.TabIndex; }
			set{ base.TabIndex = value; }
		}
		[Browsable(false)]
		public new BorderStyle BorderStyle
		{
			get{ return base.BorderStyle; }
			set{ base.BorderStyle = value; }
		}
		[Browsable(false)]
		public new DockPaddingEdges DockPadding
		{
			get{ return base.DockPadding; }
		}
		[Browsable(false)]
		public new AnchorStyles Anchor
		{
			get{ return base.Anchor; }
			set{ base.Anchor = value; }
		}
		[Browsable(false)]
		public new bool AutoScroll
		{
			get{ return base.AutoScroll; }
			set{ base.AutoScroll = value; }
		}
		[Browsable(false)]
		public new System.Drawing.Size AutoScrollMinSize
		{
			get{ return base.AutoScrollMinSize; }
			set{ base.AutoScrollMinSize = value; }
		}
		[Browsable(false)]
		public new System.Drawing.Size AutoScrollMargin
		{
			get{ return base.AutoScrollMargin; }
			set{ base.AutoScrollMargin = value; }
		}
		
		// Implement relevant public properties
		[Category("Appearance")]
		[Description("Requested width of the panel.")]
		[DefaultValue(100)]
		public int RequestedWidth
		{
			get{ return requestedWidth; }
			set
			{
				// Equal values are ignored, so RequestedWidthChanged fires only on a real change.
				// Alignment, AutoSizeMode and Image follow the same pattern.
				if (requestedWidth != value)
				{
					requestedWidth = value;
					OnRequestedWidthChanged();
				}
			}
		}
		/// <summary>
		/// Must stay in step with the DefaultValue(100) attribute above; change both together.
		/// </summary>
		public void ResetWidth()
		{
			RequestedWidth = 100;
		}

		[Category("Appearance")]
		[Description("Determine how the panel border is drawn.")]
		[DefaultValue(typeof(BorderStyleKind), "Solid")]
		public BorderStyleKind Border
		{
			get{ return border; }
			set
			{
				// Unlike the other setters, this one has no equality check. Every assignment, even
				// of the current value, clears hasCustomBorder and raises BorderChanged.
				border = value;
				hasCustomBorder = false;
				OnBorderChanged();
			}
		}
		public void ResetBorder()
		{
			this.Border = BorderStyleKind.Solid;
		}

		[Category("Appearance")]
		[Description("Determine how panel elements are drawn.")]
		[DefaultValue(typeof(System.Drawing.StringAlignment), "Near")]
		public System.Drawing.StringAlignment Alignment
		{
			get{ return alignment; }
			set
			{
				if (alignment != value)
				{
					alignment = value;
					OnAlignmentChanged();
				}
			}
		}
		public void ResetAlignment()
		{
			Alignment = System.Drawing.StringAlignment.Near;
		}
		
		/// <summary>
		/// Hides Panel.AutoSizeMode with a StatusBarPanelAutoSize value that is only stored and
		/// announced through AutoSizeModeChanged.
		/// </summary>
		[Category("Appearance")]
		[Description("Policy for sizing the panel width.")]
		[DefaultValue(typeof(System.Windows.Forms.StatusBarPanelAutoSize), "None")]
		public new System.Windows.Forms.StatusBarPanelAutoSize AutoSizeMode
		{
			get{ return autoSizeMode; }
			set
			{
				if (autoSizeMode != value)
				{
					autoSizeMode = value;
					OnAutoSizeModeChanged();
				}
			}
		}
		public void ResetAutoSizeMode()
		{
			AutoSizeMode = StatusBarPanelAutoSize.None;
		}

		[Category("Appearance")]
		[Description("Image to draw inside panel.")]
		[DefaultValue(null)]
		public System.Drawing.Image Image
		{
			get{ return image; }
			set
			{
				// Compares by reference. Assigning a different Image object with identical pixels
				// still raises ImageChanged, while editing the pixels of the held object does not.
				if (image != value)
				{
					image = value;
					OnImageChanged();
				}
			}
		}
		public void ResetImage()
		{
			Image = null;
		}

		/// <summary>
		/// The centered and far layouts in OnPaint depend on Width, so a resize must repaint the
		/// whole panel, not just the newly exposed strip.
		/// </summary>
		protected override void OnResize(System.EventArgs e)
		{
			// Always redraw complete panel on any resize.
			this.Invalidate();
			base.OnResize(e);
		}

		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			base.OnPaintBackground(pe);

			// Handlers receive the same PaintEventArgs, so they draw with the panel's Graphics and
			// clip region after the base fill.
			if (backgroundPainting != null)
				backgroundPainting(this, pe);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Drawing starts after base.OnPaint, so Paint event handlers run beneath the image and
			// text.
			base.OnPaint (e);
			
			// Starting drawing position
			int left = 0;
			// width is the space still free: to the right of left in the Near layout, or before
			// the text in the Far layout.
			int width = this.Width;
			
			switch(this.Alignment)
			{
			// Near: the image sits at x 0, vertically centered, and the text fills the rest. For a
			// 100x20 panel and a 16x16 image, top is 2 and the text rectangle starts at 16 with a
			// width of 84. If the image is at least as wide as the panel, no text is drawn.
			case System.Drawing.StringAlignment.Near:
				// Do we need to draw an image?
				if (this.Image != null)
				{
					// We always draw the image fullsize, as this is used to just indicate a state.
					int top = (this.Height - this.Image.Height) / 2;
					e.Graphics.DrawImage(this.Image, left, top);
					left += this.Image.Width;
					width -= this.Image.Width;
				}

				if (width > 0)
					DrawText(e.Graphics, left, width);
				
				break;
			// Center: the image and the measured text are centered as one block. With text 50 wide
			// and a 16-wide image in a 100-wide panel, allSize is 66 and left is 17, so the image
			// sits at 17 and the text starts at 33 with 67 pixels. A block wider than the panel is
			// pinned to 0 and the text is trimmed.
			case System.Drawing.StringAlignment.Center:
				// Find out full size required
				int textWidth = MeasureText(e.Graphics);
				int allSize = textWidth;
				
				// Do we need to draw an image?
				if (this.Image != null)
					allSize += this.Image.Width;
				
				// Center drawing position
				left = (this.Width - allSize) / 2;
				if (left < 0)
					left = 0;
				
				// Do we need to draw an image?
				if (this.Image != null)
				{
					// We always draw the image fullsize, as this is used to just indicate a state.
					int top = (this.Height - this.Image.Height) / 2;
					e.Graphics.DrawImage(this.Image, left, top);

					left += this.Image.Width;
				}
				
				DrawText(e.Graphics, left, (this.Width - left));
				
				break;
			// Far: the text is pushed against the right edge and the image is placed just left of
			// it. With width 100, a 16-wide image and text measuring 50, the text fills 50 to 100
			// and the image starts at 34. Text measuring 90 is cut to 84, so the image starts at
			// 0.
			case System.Drawing.StringAlignment.Far:
				
				// Find out full size required
				int farWidth = MeasureText(e.Graphics);
				
				// Restrict drawing to available space
				if ((farWidth > 0) && (width > 0))
				{
					// If we are drawing the image we also need to ensure text will fit in space before it 
					if (this.Image != null)
					{
						// For the calculation we always pretend image is full size
						int maxWidth = (width - this.Image.Width);
						
						if (farWidth > maxWidth)
							farWidth = maxWidth;
					}
					else
					{
						if (farWidth > width)
							farWidth = width;
					}

					DrawText(e.Graphics, width - farWidth, farWidth);
					
					// Update width to remaining space left
					width -= farWidth;
				}
				
				// When there is no text, width is still the full panel width, so the image lands
				// flush right at width minus its own width.
				if (this.Image != null)
				{
					int top = (this.Height - this.Image.Height) / 2;
					
					e.Graphics.DrawImage(this.Image, (width - this.Image.Width), top);
				}

				break;
			}
		}

		/// <summary>
		/// The raise methods are virtual so derived panels can react before or instead of the
		/// event. Each passes EventArgs.Empty.
		/// </summary>
		protected virtual void OnRequestedWidthChanged()
		{
			if (requestedWidthChanged != null)
				requestedWidthChanged(this, System.EventArgs.Empty);
		}

		protected virtual void OnBorderChanged()
		{
			if (borderChanged != null)
				borderChanged(this, System.EventArgs.Empty);
		}

		protected virtual void OnAlignmentChanged()
		{
			if (alignmentChanged != null)
				alignmentChanged(this, System.EventArgs.Empty);
		}
		
		protected virtual void OnImageChanged()
		{
			if (imageChanged != null)
				imageChanged(this, System.EventArgs.Empty);
		}

		protected virtual void OnAutoSizeModeChanged()
		{
			if (autoSizeModeChanged != null)
				autoSizeModeChanged(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Read by other types in the assembly; see the constructor for when it is true.
		/// </summary>
		internal bool HasCustomBorder
		{
			get{ return hasCustomBorder; }
		}

		/// <summary>
		/// Draws Text on one line, vertically centered in a full-height rectangle that starts at
		/// left and is width wide. Text that does not fit is trimmed with an ellipsis. Null or
		/// empty text draws nothing.
		/// </summary>
		private void DrawText(System.Drawing.Graphics g, int left, int width)
		{
			// Do we need to actually draw any text?
			if ((Text != null) && (Text.Length > 0))
			{
				// Create string formatting according to alignment required
				System.Drawing.StringFormat format = new System.Drawing.StringFormat();
				format.LineAlignment = System.Drawing.StringAlignment.Center;
				format.Trimming	= System.Drawing.StringTrimming.EllipsisCharacter;
				format.FormatFlags = System.Drawing.StringFormatFlags.NoWrap | System.Drawing.StringFormatFlags.FitBlackBox;
									 
				// Only Far right-aligns inside the rectangle. Near and Center both left-align,
				// because OnPaint has already moved the rectangle to the start of the centered
				// block.
				if (this.Alignment == System.Drawing.StringAlignment.Far)
					format.Alignment = System.Drawing.StringAlignment.Far;
				else
					format.Alignment = System.Drawing.StringAlignment.Near;
					
				System.Drawing.RectangleF rect = new System.Drawing.RectangleF(left, 0, width ,this.Height);

				// If we can get the parent status bar, then retrieve the forecolor for the headers
				PanelStatusBar wb = null;

				// When both parents exist, the direct cast throws InvalidCastException if the
				// grandparent is any control other than a PanelStatusBar.
				if ((Parent != null) && (Parent.Parent != null))
					wb = (PanelStatusBar)Parent.Parent;

				System.Drawing.Color c = this.ForeColor;

				// A ForeColor left at the system default is replaced by the style's text color,
				// but only for the three Office2007 styles. Any other ForeColor is kept as set.
				if ((c == Control.DefaultForeColor) && (wb != null))
				{
					switch(wb.Style)
					{
					case VisualStyle.Office2007Silver:
					case VisualStyle.Office2007Black:
					case VisualStyle.Office2007Blue:
						c = StyleColors.TextColor(wb.Style);
						break;
					}
				}

				// The brush is disposed in the finally block, even if drawing throws.
				System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(c);

				try
				{
					bool drawn = false;
					
					// For the same three styles, the text is drawn inside a TextRenderingScope
					// that is disposed right after the call. The drawn flag stops the plain
					// DrawString below from drawing the text a second time.
					if (wb != null)
					{
						switch(wb.Style)
						{
						case VisualStyle.Office2007Silver:
						case VisualStyle.Office2007Black:
						case VisualStyle.Office2007Blue:
							TextRenderingScope renderer = new TextRenderingScope(g);
							try
							{
								g.DrawString(this.Text, this.Font, brush, rect, format);
							}
							finally
							{
								if (renderer != null)
									((System.IDisposable)(renderer)).Dispose();
							}
							
							drawn = true;
							break;
						}
					}
					
					if (!drawn)
						g.DrawString(this.Text, this.Font, brush, rect, format);

				}
				finally
				{
					if (brush != null)
						((System.IDisposable)(brush)).Dispose();
				}
				
				format.Dispose();
			}
		}
		
		/// <summary>
		/// Returns the width of Text in the panel font, truncated and plus one pixel, so a measured
		/// 49.6 becomes 50. Null or empty text gives 0, which the Far layout's farWidth &gt; 0 test
		/// depends on.
		/// </summary>
		private int MeasureText(System.Drawing.Graphics g)
		{
			// Do any text bring drawn by this rendering engine?
			if ((Text != null) && Text.Length > 0)
				return (int)g.MeasureString(Text, this.Font).Width + 1;
				
			return 0;
		}
		
		/// <summary>
		/// Returns the text width plus the full image width, with no padding. A disposed panel
		/// returns 0 and never reaches CreateGraphics, which needs a live window handle.
		/// </summary>
		internal int PreferredWidth
		{
			get
			{
				// Has the window already been destroyed?
				int ret = 0;
				
				if (!IsDisposed)
				{
					// Create solicited graphics instance
					using (Graphics g = this.CreateGraphics())
						ret += MeasureText(g);
					
					if (this.Image != null)
						ret += this.Image.Width;
				}
				
				return ret;
			}
		}
	}
}
