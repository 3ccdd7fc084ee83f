/*
 * Shows a tooltip-style popup window that paints one block of text over a vertical gradient inside
 * a one-pixel border, and sizes itself to that text. Each constructor picks a visual style and a
 * font and hands off to InternalConstruct, which sets the colours. ShowAt and the Text setter both
 * go through SetSizeAndLocation, which measures the text, clamps the window into the screen's
 * working area and moves it with SetWindowPos. WndProc answers hit-tests as transparent, so the
 * mouse acts on whatever lies beneath the popup.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Ui.Controls
{
	internal class HintPopup : PopupBase
	{
		private const int WM_NCHITTEST = 0x0084;
		private const int HTTRANSPARENT = -1;

		/// <summary>
		/// These flags let SetWindowPos move and resize the popup without changing its z-order and
		/// without activating it, so the popup does not take focus from the window that shows it.
		/// </summary>
		private const uint SWP_NOZORDER = 0x0004;
		private const uint SWP_NOACTIVATE = 0x0010;
		private const uint SWP_NOOWNERZORDER = 0x0200;

		/// <summary>
		/// Uses the Tiled style and a regular copy of the system menu font, flagged as not custom,
		/// so the three Office-like styles pick up their tooltip colours.
		/// </summary>
		public HintPopup()
			:
			base(Crownwood.DotNetMagic.Painting.VisualStyle.Tiled)
		{
			InternalConstruct(new Font(
				SystemInformation.MenuFont, FontStyle.Regular), false);
		}		

		/// <summary>
		/// A caller-supplied font is flagged as custom: InternalConstruct then uses system Info
		/// colours, and measuring and painting skip TextRenderingScope.
		/// </summary>
		public HintPopup(Font font)
			:
			base(Crownwood.DotNetMagic.Painting.VisualStyle.Tiled)
		{
			InternalConstruct(font, true);
		}

		public HintPopup(Crownwood.DotNetMagic.Painting.VisualStyle style)
			:
			base(style)
		{
			InternalConstruct(new Font(
				SystemInformation.MenuFont, FontStyle.Regular), false);
		}

		public HintPopup(Crownwood.DotNetMagic.Painting.VisualStyle style, Font font)
			:
			base(style)
		{
			InternalConstruct(font, true);
		}

		#region Properties

		public Color BorderColor
		{
			get 
			{ 
				return borderColor;
			}
			set 
			{ 
				borderColor = value;

				Refresh(); 
			}
		}

		public Color GradientColor
		{
			get 
			{ 
				return gradientColor;
			}
			set 
			{ 
				gradientColor = value;

				Refresh(); 
			}
		}

		/// <summary>
		/// The setter re-measures at the current Location, so changing the text resizes the popup
		/// even while it is shown.
		/// </summary>
		public string Text
		{
			get 
			{ 
				return text;
			}
			set 
			{
				text = value;

				SetSizeAndLocation(Location);

				Refresh();
			}
		}

		/// <summary>
		/// The value -1 means the height comes from the measured text plus padding; any other value
		/// replaces the height outright, with no padding added. Setting it does not resize the
		/// popup until the next Text change or ShowAt.
		/// </summary>
		public int FixedHeight
		{
			get { return fixedHeight; }
			set { fixedHeight = value; }
		}

		#endregion	
		#region Virtual Methods

		/// <summary>
		/// The size and position are set before ShowPopup, so the popup appears at its final
		/// bounds. The location is the top-left corner and may be moved left or up to keep the
		/// popup on screen.
		/// </summary>
		public virtual void ShowAt(Point location)
		{
			SetSizeAndLocation(location);

			ShowPopup();

			Refresh();
		}

		#endregion
		#region Event Procesing

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Get the rectangle to paint
			Rectangle rect1 = this.ClientRectangle;

			// The brush rectangle is one pixel larger on each side than the filled area, so the
			// fill lies inside the gradient span. At 90 degrees the gradient runs from BackColor
			// at the top to GradientColor at the bottom.
			rect1.Inflate(1, 1);

			// Paint background of control
			using (LinearGradientBrush br = new 
				LinearGradientBrush(rect1, BackColor, GradientColor,
				90f))
				e.Graphics.FillRectangle(br, ClientRectangle);
				
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Create border rectangle
			Rectangle rect1 = ClientRectangle;
			// DrawRectangle draws one pixel wider and taller than its rectangle, so shrinking by
			// one keeps the right and bottom border lines inside the client area.
			rect1.Width -= 1;
			rect1.Height -= 1;

			// Draw border rectangle
			using (Pen pen1 = new Pen(borderColor))
				e.Graphics.DrawRectangle(pen1, rect1);

			using (StringFormat form1 = new StringFormat())
			{
				form1.Alignment = StringAlignment.Near;
				form1.LineAlignment = StringAlignment.Center;
				// Hide removes the prefix character and shows no underline, so "&File" is drawn as
				// "File".
				form1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
				using (SolidBrush textBrush = new SolidBrush(ForeColor))
				{
					// Uses the same style and font test as SetSizeAndLocation, so the text is
					// drawn with the same rendering it was measured with. The layout box starts at
					// TextPadding and is 1.25 times the window width (Width 100 gives 125), which
					// leaves spare room at the right edge.
					switch (Style)
					{
						case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Blue:
						case Crownwood.DotNetMagic.Painting.VisualStyle.Standard:
						case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Black:
							if (!customFont)
								using (Crownwood.DotNetMagic.Painting.TextRenderingScope g = 
									new Crownwood.DotNetMagic.Painting.TextRenderingScope(e.Graphics))
								{
									// Draw string to screen
									e.Graphics.DrawString(Text, Font, 
										textBrush,
										new RectangleF(TextPadding, 0, 
										(int)(Width * 1.25), Height), form1);
								}
							else
								e.Graphics.DrawString(Text, Font, textBrush,
									new RectangleF(TextPadding, 0,
									(int)(Width * 1.25), Height), form1);
							break;
						default:
							// Draw string to screen
							e.Graphics.DrawString(Text, Font, textBrush,
								new RectangleF(TextPadding, 0,
								(int)(Width * 1.25), Height), form1);
							break;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Answering WM_NCHITTEST with HTTRANSPARENT sends mouse input to the window underneath, so
		/// the popup never receives clicks or hover.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_NCHITTEST)
			{
				m.Result = (IntPtr)HTTRANSPARENT;
				return;
			}
			base.WndProc(ref m);
		}

		#region Local Methods

		/// <summary>
		/// Only the three Office-like styles with a non-custom font take the style's tooltip
		/// colours; every other case gets the system Info colours and a dark border. Afterwards the
		/// given font is stored, and fixedHeight is set to -1 so the height is automatic.
		/// </summary>
		private void InternalConstruct(Font font, bool isCustomFont)
		{
			customFont = isCustomFont;			
			switch (Style)
			{
				case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Blue:
				case Crownwood.DotNetMagic.Painting.VisualStyle.Standard:
				case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Black:

					if (!customFont)
					{
						BackColor = 
							Crownwood.DotNetMagic.Painting.StyleColors.TooltipBackground(Style);
						GradientColor = Crownwood.DotNetMagic.Painting.StyleColors.TooltipGradient(Style);				
						ForeColor =
							Crownwood.DotNetMagic.Painting.StyleColors.TooltipText(Style);
						Font = new Font("Calibri", font.SizeInPoints, font.Style);
						borderColor = 
							Crownwood.DotNetMagic.Painting.StyleColors.TooltipBorder(Style);
					}
					else
					{
						BackColor = SystemColors.Info;
						GradientColor = SystemColors.Info;				
						ForeColor = SystemColors.InfoText;
						borderColor = SystemColors.ControlDarkDark;
					}
					break;
				default:
					BackColor = SystemColors.Info;
					GradientColor = SystemColors.Info;				
					ForeColor = SystemColors.InfoText;
					borderColor = SystemColors.ControlDarkDark;
					break;
			}
			Font = font;
			fixedHeight = -1;
		}

		/// <summary>
		/// Calculate the size of the popup and place it on the screen
		/// </summary>
		private void SetSizeAndLocation(Point location)
		{
			// Measuring with a width of Int32.MaxValue stops wrapping, so lines break only at
			// explicit line breaks. The width and height are truncated to int. For example, 80.6
			// by 15.2 becomes 80 by 15; the automatic height is then 15 + 2*3 = 21 and the width
			// is 80 + 3*3 = 89.
			using (Graphics g = CreateGraphics())
			{
				using (StringFormat sf = new StringFormat())
				{
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Center;
					sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
					// Find size of string
					SizeF size;
					switch (Style)
					{
						case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Blue:
						case Crownwood.DotNetMagic.Painting.VisualStyle.Standard:
						case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Black:
							if (!customFont)
								using (Crownwood.DotNetMagic.Painting.TextRenderingScope g1 = new Crownwood.DotNetMagic.Painting.TextRenderingScope(g))
								{
									size = g.MeasureString(Text, Font, Int32.MaxValue, sf);
								}
							else
								size = g.MeasureString(Text, Font, Int32.MaxValue, sf);
							break;
						default:
							size = g.MeasureString(Text, Font, Int32.MaxValue, sf);
							break;
					}

					// Find size we need
					textSize = new Size((int)size.Width, (int)size.Height);

					if (fixedHeight != -1)
						textSize.Height = fixedHeight;
					else
						// Add space for border
						textSize.Height += (TextPadding * 2);

					// Calculate complete size of the popup
					Size newSize = new Size(textSize.Width + (TextPadding * 3), textSize.Height);

					// Is there a parent menu?
					int parentHeight = 0;
					// A parent menu's shadow size is kept clear at the right and bottom edges.
					if (ParentMenu != null)
						parentHeight = ParentMenu.ShadowSize;

					// Ensure the popup is fully visible on the screen
					Screen screen = Screen.FromPoint(location);

					// Check we are not off the right of the screen
					if ((location.X + newSize.Width + parentHeight) > (screen.WorkingArea.Right))
						location.X = screen.WorkingArea.Right - newSize.Width - parentHeight;

					// Check we are not off the bottom of the screen
					if ((location.Y + newSize.Height + parentHeight) > (screen.WorkingArea.Bottom))
						location.Y = screen.WorkingArea.Bottom - newSize.Height - parentHeight;
              
					// Position and size are applied together in a single native call.
					Win32.NativeMethods.SetWindowPos(Handle, IntPtr.Zero, location.X, location.Y, newSize.Width, newSize.Height, SWP_NOZORDER | SWP_NOACTIVATE | SWP_NOOWNERZORDER);
				}
			}
		}

		#endregion

		#region Class Data
		
		private Size textSize;
		
		private int fixedHeight;
		
		private string text;
		
		private bool customFont;
		
		private Color borderColor;
		
		/// <summary>
		/// TextPadding is the text's left offset. It is added twice to the automatic height and
		/// three times to the width.
		/// </summary>
		private static int TextPadding = 3;
		
		private Color gradientColor;

		#endregion
	}
}
