/*
 * Draws a dock-pane caption bar with a gradient background, a dotted grip, the title text and up
 * to three small buttons for close, auto-hide and a menu. The bar runs either across the top or
 * down the left side. A font change sets a square thickness from the font height. That thickness
 * sizes the control and is what ShrinkWindow and GrowWindow take from or give back to a window's
 * display size. OnStateChanged picks the orientation and docking from the pane state, then
 * LayoutButtons places the buttons. Focus changes and painting recolour the button images through
 * the shared active and inactive remap tables that UpdateColorMap fills.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.Win32;
using Ui.Controls;
using Ui.Rendering;

namespace App.Docking
{
	public class OfficeCaption : CaptionBase
	{
		// Class constants
		private const int	INSET_EDGE_TOP			= 3;
		/// <summary>
		/// INSET_EDGE_LEFT doubles as the grip thickness in the vertical caption, and
		/// INSET_EDGE_TOP is the grip's left offset in the horizontal one.
		/// </summary>
		private const int	INSET_EDGE_LEFT			= 6;
		private const int	INSET_EDGE_RIGHT		= 0;
		private const int	INSET_EDGE_BOTTOM		= 5;
		/// <summary>
		/// The image strip is cut into BUTTON_WIDTH by BUTTON_HEIGHT cells, while each button
		/// control is one pixel larger each way through the IMAGE_BUTTON constants.
		/// </summary>
		private const int	BUTTON_WIDTH			= 12;
		private const int	BUTTON_HEIGHT			= 11;
		private const int	IMAGE_BUTTON_WIDTH		= 14;
		private const int	IMAGE_BUTTON_HEIGHT		= 13;
		
		/// <summary>
		/// Margin between the caption edge and the first button: from the right in horizontal
		/// layout, from the top in vertical layout.
		/// </summary>
		private const int	BUTTON_GAP				= 3;
		
		// Class fields
		private static ImageList _images;
		/// <summary>
		/// Each caption keeps its own size, set by its ApplyFont and used by its ShrinkWindow,
		/// GrowWindow and painting.
		/// </summary>
		private int _captionSize;

		// Instance fields
		private bool _vertCaption;
		private Ui.Rendering.ColorScheme _colors;

		/// <summary>
		/// Loads the button image strip once, shared by every caption; index 0 is close, 1 and 2
		/// are the menu's inactive and active images, and 3 and 4 are auto-hide for docked and
		/// auto-hidden.
		/// </summary>
		static OfficeCaption()
		{
			_images = ResourceLoader.LoadImageList(typeof(IdeCaptionBar), 
				"Crownwood.DotNetMagic.Resources.ImagesCaptionOffice2003.bmp",
				new Size(BUTTON_WIDTH, BUTTON_HEIGHT), new Point(0, 0));
		}
	
		/// <summary>
		/// The base receives an empty size; this instance's ApplyFont sizes the control straight
		/// afterwards.
		/// </summary>
		public OfficeCaption(DockManager manager, PaneHost host, 
							   EventHandler onClose, 
							   EventHandler onContextPosition,
							   EventHandler onContextMenu,
							   DockOptions options) 
							   : base(manager, host, Size.Empty, 
							   onClose, onContextPosition, onContextMenu, options)
		{
			_colors = new Ui.Rendering.ColorScheme();
			// Must be false before ApplyFont runs below, because ApplyFont picks its minimum size
			// from it.
			_vertCaption = false;

			// Create the initial captions size
			ApplyFont(manager.CaptionFont);
			
			// We need to know if the windows color scheme is modified
			SystemEvents.UserPreferenceChanged +=new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);

		}

		public Ui.Rendering.ColorScheme Colors
		{
			get { return _colors; }
		}

		public override void UpdateStyle(AppearanceKey prop, object value)
		{
			base.UpdateStyle (prop, value);
			
			// Only the caption font and the two text colours need extra work: a font change
			// resizes and relays out, and a text colour change rebuilds the remap tables so button
			// glyphs take the new colour.
			switch(prop)
			{
				case AppearanceKey.CaptionFont:
					ApplyFont((Font)value);
					break;
				case AppearanceKey.ActiveTextColor:
				case AppearanceKey.InactiveTextColor:
					UpdateColorMap();
					Invalidate();
					break;
			}
		}

		/// <summary>
		/// Switches the button images between active and inactive remapping, then repaints so the
		/// background gradient follows focus too.
		/// </summary>
		public override void OnActivated()
		{
			RefreshButtonAttributes();		
			Invalidate();
		}

		public override void OnDeactivated()
		{
			RefreshButtonAttributes();		
			Invalidate();
		}
		
		public override void SetCaption(string newText)
		{
			Text = newText;
			Invalidate();
		}

		public override void OnStateChanged(State state)
		{
			// Side-docked panes get a vertical caption only when the manager allows side captions;
			// states not listed leave orientation and docking unchanged.
			switch(state)
			{
				case State.DockLeft:
				case State.DockRight:
					if (Manager.AllowSideCaptions)
					{
						_vertCaption = true;
						Dock = DockStyle.Left;
					}
					else
					{
						_vertCaption = false;
						Dock = DockStyle.Top;
					}
					break;
				case State.Floating:
				case State.DockTop:			
				case State.DockBottom:
					_vertCaption = false;
					Dock = DockStyle.Top;
					break;
			}

			// LayoutButtons and OnPaint both read IsFloating to drop the auto-hide button, so it
			// has to be set before the layout call below.
			IsFloating = (Target.State == State.Floating);

			// Make sure the last button positions are valid
			LayoutButtons();

			// Make sure control is updated
			Invalidate();
		}

		/// <summary>
		/// Removes the caption's thickness from the window's display size along the axis it
		/// occupies: width when docked left, height otherwise. Example: a 23-pixel caption docked
		/// top on a 200x300 display leaves 200x277. GrowWindow reverses this and needs the same
		/// Dock and _captionSize to restore the size exactly.
		/// </summary>
		public override void ShrinkWindow(Window window)
		{
			if ((window != null) && (Dock != DockStyle.None))
			{
				Size size = window.DisplaySize;

				if (Dock == DockStyle.Left)
					size.Width -= _captionSize;
				else
					size.Height -= _captionSize;

				window.DisplaySize = size;
			}
		}

		public override void GrowWindow(Window window)
		{
			if ((window != null) && (Dock != DockStyle.None))
			{
				Size size = window.DisplaySize;

				if (Dock == DockStyle.Left)
					size.Width += _captionSize;
				else
					size.Height += _captionSize;

				window.DisplaySize = size;
			}
		}

		protected override ImageList Images { get { return _images; } }

		/// <summary>
		/// The handler must be removed here because the static system event would otherwise keep
		/// referencing this control after disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				SystemEvents.UserPreferenceChanged -=new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
				_colors.Dispose();
			}

			base.Dispose (disposing);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			Form form = FindForm();

			// Show the move cursor over the grip of a focused caption
			if ((form != null) && form.ContainsFocus)
			{
				// The move cursor shows only while the owning form holds focus, over the first 9
				// pixels from the left of a horizontal caption or the bottom 9 pixels of a
				// vertical one.
				if ((!_vertCaption && (e.X < 9)) || (_vertCaption && (e.Y > Height - 3 - 6)))
					Cursor = Cursors.SizeAll;
				else
					Cursor = Cursors.Default;
			}
			else
				Cursor = Cursors.Default;

			base.OnMouseMove(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			Cursor = Cursors.Default;
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Builds one-entry remap tables that turn black pixels in the button images into the
		/// active or inactive text colour, taken from the style or from the manager's explicit
		/// colours. The tables sit on CaptionBase's shared attributes, so every button using those
		/// attributes changes.
		/// </summary>
		protected override void UpdateColorMap()
		{
			ColorMap activeMap = new ColorMap();
			ColorMap inactiveMap = new ColorMap();

			activeMap.OldColor = Color.Black;

			if (Manager.UseStyleActiveText)
				activeMap.NewColor = StyleColors.GetCaptionActiveText(Manager.Style, Ui.Controls.ColorScheme.Olive);
			else
				activeMap.NewColor = Manager.ActiveTextColor;

			inactiveMap.OldColor = Color.Black;

			if (Manager.UseStyleInactiveText)
				inactiveMap.NewColor = StyleColors.GetCaptionInactiveText(Manager.Style);
			else
				inactiveMap.NewColor = Manager.InactiveTextColor;

			CaptionBase.ActiveAttributes.SetRemapTable(new ColorMap[]{ activeMap }, ColorAdjustType.Bitmap);
			CaptionBase.InactiveAttributes.SetRemapTable(new ColorMap[]{ inactiveMap }, ColorAdjustType.Bitmap);
		}

		/// <summary>
		/// The menu button gets the same size and flat style as the other buttons; it starts with
		/// inactive colours until RefreshButtonAttributes matches them to the current focus.
		/// </summary>
		protected override void ConfigureButton()
		{
			if (MenuButton != null)
			{
				MenuButton.Size = new Size(IMAGE_BUTTON_WIDTH, IMAGE_BUTTON_HEIGHT);
				MenuButton.Style = VisualStyle.MenuItem;
				MenuButton.ImageAttributes = CaptionBase.InactiveAttributes;

				RefreshButtonAttributes();
				Invalidate();
			}
		}

		protected override void UpdateAutoHideImage()
		{
			if (AutoHidden)
				AutoHideButton.Image = Images.Images[4];
			else
				AutoHideButton.Image = Images.Images[3];
		}

		protected override void UpdateMenuButton()
		{
			// Nothing happens unless both a menu button and a controller exist. When the
			// controller reports nothing available the button is hidden; otherwise it is shown
			// with the image for the target's active or inactive state.
			if ((MenuButton != null) && (MenuController != null))
			{
				if (!MenuController.IsAvailable())
				{
					if (MenuButton.Visible)
						MenuButton.Hide();
				}
				else
				{
					bool active = MenuController.IsActive(Target);

					if (!MenuButton.Visible)
						MenuButton.Show();

					if (active)
						MenuButton.Image = Images.Images[2];
					else
						MenuButton.Image = Images.Images[1];
				}
			}
		}

		protected void RefreshButtonAttributes()
		{
			if (Target != null)
			{
				ImageAttributes attributes;

				// Active remapping applies only when the target has focus and style text is off;
				// with style text on, the inactive table is used even when focused.
				if (Target.ContainsFocus && !Manager.UseStyleActiveText)
					attributes = CaptionBase.ActiveAttributes;
				else
					attributes = CaptionBase.InactiveAttributes;

				CloseButton.ImageAttributes = attributes;
				CloseButton.Invalidate();

				if (AutoHideButton != null)
				{
					AutoHideButton.ImageAttributes = attributes;
					AutoHideButton.Invalidate();
				}

				if (MenuButton != null)
				{
					MenuButton.ImageAttributes = attributes;
					MenuButton.Invalidate();
				}
			}
		}

		protected override void LayoutButtons()
		{
			// Vertical captions stack buttons downward from BUTTON_GAP, centred across the width.
			// Horizontal captions line them up leftward from the right edge, centred in the
			// height. Each shown button moves the next slot by one button size, so the order is
			// close, auto-hide, menu. Example: a 200-wide, 23-high caption with all three buttons
			// puts close at x 183, auto-hide at 169 and menu at 155, all at y 5.
			if (_vertCaption)
			{
				int xPos = (Width - IMAGE_BUTTON_WIDTH) / 2 + 1;
				int yPos = BUTTON_GAP;

				if (ShowClose)
				{
					CloseButton.SetBounds(xPos, yPos, IMAGE_BUTTON_WIDTH, IMAGE_BUTTON_HEIGHT);
					CloseButton.Anchor = AnchorStyles.Top;
					CloseButton.Show();
					yPos += IMAGE_BUTTON_HEIGHT;
				}
				else
					CloseButton.Hide();

				if (ShowAutoHide && !IsFloating)
				{
					AutoHideButton.SetBounds(xPos, yPos, IMAGE_BUTTON_WIDTH, IMAGE_BUTTON_HEIGHT);
					AutoHideButton.Anchor = AnchorStyles.Top;
					AutoHideButton.Show();
					yPos += IMAGE_BUTTON_HEIGHT;
					// The auto-hide image is refreshed only when the button is laid out as
					// visible.
					UpdateAutoHideImage();
				}
				else
					AutoHideButton.Hide();

				if (MenuButton != null)
				{
					MenuButton.SetBounds(xPos, yPos, IMAGE_BUTTON_WIDTH, IMAGE_BUTTON_HEIGHT);
					MenuButton.Anchor = AnchorStyles.Top;
					UpdateMenuButton();
				}
			}
			else
			{
				int xPos = Width - IMAGE_BUTTON_WIDTH - BUTTON_GAP;
				int yPos = (Height - IMAGE_BUTTON_HEIGHT) / 2;

				if (ShowClose)
				{
					CloseButton.SetBounds(xPos, yPos, IMAGE_BUTTON_WIDTH, IMAGE_BUTTON_HEIGHT);
					CloseButton.Anchor = AnchorStyles.Right;
					CloseButton.Show();
					xPos -= IMAGE_BUTTON_WIDTH;
				}
				else
					CloseButton.Hide();

				if (ShowAutoHide && !IsFloating)
				{
					AutoHideButton.SetBounds(xPos, yPos, IMAGE_BUTTON_WIDTH, IMAGE_BUTTON_HEIGHT);
					AutoHideButton.Anchor = AnchorStyles.Right;
					AutoHideButton.Show();
					xPos -= IMAGE_BUTTON_WIDTH;
					UpdateAutoHideImage();
				}
				else
					AutoHideButton.Hide();

				if (MenuButton != null)
				{
					MenuButton.SetBounds(xPos, yPos, IMAGE_BUTTON_WIDTH, IMAGE_BUTTON_HEIGHT);
					MenuButton.Anchor = AnchorStyles.Right;
					UpdateMenuButton();
				}
			}
		}

		protected override void CreateMenuButton()
		{
			MenuButton = Manager.ButtonFactory.CreateButton(this);
		}

		protected override void CreateButtons()
		{
			// Close and auto-hide are created once, guarded by the close button;
			// base.CreateButtons runs on every call. The locations set here are replaced by
			// SetBounds whenever LayoutButtons shows the buttons.
			if (CloseButton == null)
			{
				CloseButton = Manager.ButtonFactory.CreateButton(this);
				CloseButton.Image = Images.Images[0];
				CloseButton.Style = VisualStyle.MenuItem;

				AutoHideButton = Manager.ButtonFactory.CreateButton(this);
				AutoHideButton.Image = Images.Images[3];
				AutoHideButton.Style = VisualStyle.MenuItem;

				CloseButton.Size = new Size(IMAGE_BUTTON_WIDTH, IMAGE_BUTTON_HEIGHT);
				AutoHideButton.Size = new Size(IMAGE_BUTTON_WIDTH, IMAGE_BUTTON_HEIGHT);

				CloseButton.Anchor = AnchorStyles.Right;
				AutoHideButton.Anchor = AnchorStyles.Right;

				CloseButton.Location = new Point(_captionSize - IMAGE_BUTTON_WIDTH - BUTTON_GAP, (_captionSize - IMAGE_BUTTON_HEIGHT) / 2);
				AutoHideButton.Location = new Point(_captionSize - 22, (_captionSize - IMAGE_BUTTON_HEIGHT) / 2);

				CloseButton.ImageAttributes = CaptionBase.InactiveAttributes;
				AutoHideButton.ImageAttributes = CaptionBase.InactiveAttributes;

				Controls.Add(CloseButton);
				Controls.Add(AutoHideButton);
			}

			base.CreateButtons();
		}

		protected void ApplyFont(Font fontName)
		{
			// Thickness is the truncated font height plus 10 pixels, with a floor of 15 for
			// vertical captions or 14 for horizontal ones. Example: a font 13.6 pixels high gives
			// 23. The control is set square, and docking stretches it along its edge.
			_captionSize = (int)fontName.GetHeight() + 10;

			// Make sure it is not too small to display!
			int minimumSize = _vertCaption ? 15 : IMAGE_BUTTON_WIDTH;
			
			if (_captionSize < minimumSize)
				_captionSize = minimumSize;
			
			Size = new Size(_captionSize, _captionSize);

			// Update new layout
			LayoutButtons();

			// Recaculate where controls are placed
			Invalidate();
		}

		/// <summary>
		/// Left empty because OnPaint fills the whole client area with its own gradient.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Colours follow the target's focus. The gradient ends come from the style, or from light
		/// and dark shades of the manager's back colours. Text and border colours always come from
		/// the style. The grip uses style colours only when the default back colour is in use.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle rect = ClientRectangle;

			// Update the buttons in case the state has changed 
			UpdateMenuButton();
			RefreshButtonAttributes();

			Color colorLight;
			Color colorDark;
			Color textColor;
			Color bevelColor;

			bool focused = false; 
		
			if (Target != null)
				focused = Target.ContainsFocus;

			if (focused)
			{
				if (Manager.UseStyleActiveBack)
				{
					colorLight = StyleColors.GetCaptionActiveStart(Manager.Style);
					colorDark = StyleColors.GetCaptionActiveEnd(Manager.Style);
				}
				else
				{
					colorLight = ControlPaint.Light(Manager.ActiveBackColor);
					colorDark = ControlPaint.Dark(Manager.ActiveBackColor);
				}
				
				textColor = StyleColors.GetCaptionActiveText(Manager.Style, Ui.Controls.ColorScheme.Olive);
				bevelColor = StyleColors.GetCaptionBorder(Manager.Style);
			}
			else
			{
				if (Manager.DefaultBackColor)
				{
					colorLight = StyleColors.GetCaptionInactiveStart(Manager.Style);
					colorDark = StyleColors.GetCaptionInactiveEnd(Manager.Style);
				}
				else
				{
					colorLight = ControlPaint.Light(Manager.BackColor);
					colorDark = ControlPaint.Dark(Manager.BackColor);
				}

				textColor = StyleColors.GetCaptionInactiveText(Manager.Style);
				bevelColor = StyleColors.GetCaptionBorder(Manager.Style);
			}
			
			Color outerColor;
			Color innerColor;

			if (Manager.DefaultBackColor)
			{
				outerColor = StyleColors.GetGripDark(Manager.Style);
				innerColor = StyleColors.GetGripLight(Manager.Style);
			}
			else
			{
				outerColor = ControlPaint.DarkDark(Manager.BackColor);
				innerColor = ControlPaint.LightLight(Manager.BackColor);
			}
			
			// Create a fading brush effect
			if ((rect.Width > 0) && (rect.Height > 0))
			{
				// An angle of 0 runs the gradient left to right for a vertical caption; 90 runs it
				// top to bottom for a horizontal one.
				using (LinearGradientBrush outsideBrush = new LinearGradientBrush(ClientRectangle, colorLight, colorDark, _vertCaption ? 0f : 90f))
					e.Graphics.FillRectangle(outsideBrush, ClientRectangle);
			}

			// Draw basic skeleton
			Size size = ClientSize;

			if (_vertCaption)
			{
				using(Pen borderPen = new Pen(bevelColor))
					e.Graphics.DrawRectangle(borderPen, new Rectangle(0, 0, _captionSize - 1, Height - 1));
					
				// Calculate usable portion of window
				int captionWidth = size.Height - IMAGE_BUTTON_WIDTH - 3;
				int captionHeight = size.Width;

				// In the vertical layout the text runs along the height, which is reduced by one
				// button and 3 pixels. The grip sits 9 pixels above that run's bottom edge and is
				// 6 pixels tall.
				Rectangle clientArea = new Rectangle(0, 0, captionHeight + 1, captionWidth);

				MenuPainter.DrawDotGrip(e.Graphics, VisualStyle.MenuItem, new Rectangle(clientArea.X, clientArea.Bottom - 3 - INSET_EDGE_LEFT, clientArea.Width, INSET_EDGE_LEFT), outerColor, innerColor, false);

				// These 15 pixels keep the text clear of the grip, and each visible button below
				// pushes the text start down by one button size.
				clientArea.Height -= 15;
				clientArea.X += 1;
				clientArea.Width -= 2;
				
				// Any buttons?
				if (ShowClose)
				{
					clientArea.Y += IMAGE_BUTTON_WIDTH;
					clientArea.Height -= IMAGE_BUTTON_WIDTH;
				}
				
				if (ShowAutoHide && !IsFloating)
				{
					clientArea.Y += IMAGE_BUTTON_WIDTH;
					clientArea.Height -= IMAGE_BUTTON_WIDTH;
				}

				// The menu slot counts only when the controller reports it available, the same
				// rule UpdateMenuButton uses to hide the button.
				if ((MenuButton != null) && MenuController.IsAvailable())
				{
					clientArea.Y += IMAGE_BUTTON_WIDTH;
					clientArea.Height -= IMAGE_BUTTON_WIDTH;
				}

				using (StringFormat drawFormat = new StringFormat())
				{
					drawFormat.Alignment = StringAlignment.Near;
					drawFormat.LineAlignment = StringAlignment.Center;
					drawFormat.Trimming = StringTrimming.EllipsisCharacter;
					drawFormat.FormatFlags |= StringFormatFlags.DirectionVertical|StringFormatFlags.NoWrap;

					using(SolidBrush textBrush = new SolidBrush(textColor))
						// Draw string with chosen font and brush at calculated position
						GdiHelpers.DrawUpsideDownText(e.Graphics, Text, Manager.CaptionFont, clientArea, textBrush, drawFormat);
				}
			}
			else
			{
				using(Pen borderPen = new Pen(bevelColor))
					e.Graphics.DrawRectangle(borderPen, new Rectangle(0, 0, Width - 1, _captionSize - 1));
					
				// Calculate usable portion of window
				int captionWidth = size.Width - IMAGE_BUTTON_WIDTH - 3;
				int captionHeight = size.Height;

				Rectangle clientArea = new Rectangle(0, 0, captionWidth, captionHeight + 1);

				// Text starts 9 pixels in, past the 6-pixel grip drawn at x 3, and then loses one
				// button width from its right for each visible button. Example: width 200 with
				// close and auto-hide shown gives a text area starting at x 9 and 155 pixels wide.
				MenuPainter.DrawDotGrip(e.Graphics, VisualStyle.MenuItem, new Rectangle(clientArea.X + INSET_EDGE_TOP, clientArea.Y, 6, clientArea.Height), outerColor, innerColor, true);

				clientArea.X += 9;
				clientArea.Y += 1;
				clientArea.Height -= 2;

				// Any buttons?
				if (ShowClose)
				{
					clientArea.Width -= IMAGE_BUTTON_WIDTH;
				}
				
				if (ShowAutoHide && !IsFloating)
				{
					clientArea.Width -= IMAGE_BUTTON_WIDTH;
				}

				if ((MenuButton != null) && MenuController.IsAvailable())
				{
					clientArea.Width -= IMAGE_BUTTON_WIDTH;
				}

				using (StringFormat rotateFormat = new StringFormat(StringFormatFlags.NoClip))
				{
					// Right-to-left captions push the text to the far end.
					rotateFormat.Alignment = (RightToLeft == RightToLeft.Yes ? StringAlignment.Far : StringAlignment.Near);
					rotateFormat.LineAlignment = StringAlignment.Center;
					rotateFormat.Trimming = StringTrimming.EllipsisCharacter;
					rotateFormat.FormatFlags = StringFormatFlags.NoWrap;

					using(SolidBrush textBrush = new SolidBrush(textColor))
					{
						// Draw string with chosen font and brush at calculated position
						using(TextRenderingScope renderingScope = new TextRenderingScope(e.Graphics))
							e.Graphics.DrawString(Text, Manager.CaptionFont, textBrush, clientArea, rotateFormat);
					}
				}
			}

			// Redraw display
			CloseButton.Refresh();
		}

		private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			_colors.Reset();
		}

		private enum ButtonKind
		{
			Close,
			Pin,
			AutoHide,
			Menu,
			Float,
		}
	}
}
