using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Shell.Docking
{
	internal class DockCaptionBar : CaptionBase
	{
		private const int GripInset = 3;                 // Lower part of caption closest to window contents
		private const int GripWidth = 6;
		private const int TopBorder = 0;               // Upper part of caption, closest to edge of window
		private const int SideBorder = 5;
		private const int ImageWidth = 12;                 // Size of button images (minus normal inset)
		private const int ImageHeight = 11;
		private const int ButtonWidth = 14;                // Size of button source image
		private const int ButtonHeight = 13;
		private const int ButtonGap = 3;                 // Position to left of buttons to start
		private static System.Windows.Forms.ImageList captionImages;

		static DockCaptionBar()
		{
			captionImages = Crownwood.DotNetMagic.Painting.ImageLoader.LoadImageList(typeof(CaptionResources), "Crownwood.DotNetMagic.Resources.ImagesCaptionOffice2003.bmp", new System.Drawing.Size(ImageWidth, ImageHeight), new System.Drawing.Point(0, 0));
		}

		private bool vertical;                  // Window docked left/right
		private Crownwood.DotNetMagic.Painting.ColorScheme colorScheme;
		/// <summary>
		/// Each caption bar keeps its own height, set by ApplyFont and used for its layout,
		/// button placement and ShrinkWindow/GrowWindow.
		/// </summary>
		private int captionHeight;                    // Height of caption

		public DockCaptionBar(DockHost dockHost, WindowOptions options, System.EventHandler closeHandler, System.EventHandler restoreHandler, System.EventHandler autoHideHandler, ContextHandler contextHandler)
			: base(dockHost, options,
			System.Drawing.Size.Empty,
			closeHandler, restoreHandler, autoHideHandler, contextHandler)
		{
			colorScheme = new Crownwood.DotNetMagic.Painting.ColorScheme();
			vertical = false;

			// Decide how to position items based on dock direction
			ApplyFont(dockHost.CaptionFont);

			Microsoft.Win32.SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
		}

		public Crownwood.DotNetMagic.Painting.ColorScheme Colors
		{
			get { return colorScheme; }
		}

		public override void SetProperty(Crownwood.DotNetMagic.Painting.CaptionProperty property, object value)
		{
			base.SetProperty(property, value);

			switch (property)
			{
				case Crownwood.DotNetMagic.Painting.CaptionProperty.CaptionFont:
					// ApplyFont recomputes this bar's height, lays out the buttons again and
					// repaints.
					ApplyFont((Font)value);
					break;
				case Crownwood.DotNetMagic.Painting.CaptionProperty.ActiveTextColor:
				case Crownwood.DotNetMagic.Painting.CaptionProperty.InactiveTextColor:
					// Text colours feed the remap tables, so those tables are rebuilt before the
					// repaint.
					ApplyRemapTables();
					Invalidate();
					break;
			}
		}

		public override void RefreshImages()
		{
			RefreshButtonColors();
			Invalidate();
		}

		public override void RefreshState()
		{
			RefreshButtonColors();
			Invalidate();
		}

		public override void SetCaption(string caption)
		{
			this.Text = caption;
			Invalidate();
		}

		public override void SetState(State state)
		{
			// Change the horizontal/vertical orientation towards the state
			switch (state)
			{
				case State.DockLeft:
				case State.DockRight:
					// Left and right docks draw the caption vertically only when the DockHost asks
					// for it. Otherwise they keep a top caption like the other states.
					if (this.DockHost.VerticalCaption)
					{
						vertical = true;
						base.Dock = System.Windows.Forms.DockStyle.Left;
					}
					else
					{
						vertical = false;
						base.Dock = System.Windows.Forms.DockStyle.Top;
					}
					break;
				case State.Floating:
				case State.DockTop:
				case State.DockBottom:
					vertical = false;
					base.Dock = System.Windows.Forms.DockStyle.Top;
					break;
			}

			// A floating window never shows the auto-hide button, whatever ShowHideButton says.
			if (ParentWindow.State == State.Floating)
				IgnoreHideButton = true;
			else
				IgnoreHideButton = false;

			// Force buttons to be repositioned to new location
			LayoutButtons();
			Invalidate();
		}

		public override void ShrinkWindow(Window window)
		{
			// Only if it is a docked window do we do something
			if ((window != null) && (this.Dock != System.Windows.Forms.DockStyle.None))
			{
				Size size = window.DisplaySize;

				// A Left-docked caption takes up width and any other dock takes up height, so
				// exactly one dimension changes by captionHeight. GrowWindow reverses this.
				if (this.Dock == System.Windows.Forms.DockStyle.Left)
					size.Width -= captionHeight;
				else
					size.Height -= captionHeight;

				window.DisplaySize = size;
			}
		}

		public override void GrowWindow(Window window)
		{
			// Only if it is a docked window do we do something
			if ((window != null) && (this.Dock != System.Windows.Forms.DockStyle.None))
			{
				Size size = window.DisplaySize;

				if (this.Dock == System.Windows.Forms.DockStyle.Left)
					size.Width += captionHeight;
				else
					size.Height += captionHeight;

				window.DisplaySize = size;
			}
		}

		protected override System.Windows.Forms.ImageList Images
		{
			get { return captionImages; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// SystemEvents is static and keeps a reference to this handler, so it has to be
				// removed here or the control stays reachable after disposal.
				Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
				colorScheme.Dispose();
			}

			base.Dispose(disposing);
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			Form form = this.FindForm();
			if ((form != null) && form.ContainsFocus)
			{
				// If the form has the focus then we need to determine where the dragging should change 
				// into a resize, by setting the cursor we are providing visual differentiation
				// on this Window
				if (!vertical && e.X < 9 || vertical && e.Y > (Height - GripInset - GripWidth))
				{
					// Different drag cursor, indicates resize
					Cursor = System.Windows.Forms.Cursors.SizeAll;
				}
				else
				{
					Cursor = System.Windows.Forms.Cursors.Default;
				}
			}
			else
			{
				Cursor = System.Windows.Forms.Cursors.Default;
			}

			base.OnMouseMove(e);
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
			// Update the cursor (just in case it has been changed to resize) on the Window
			Cursor = System.Windows.Forms.Cursors.Default;

			base.OnMouseLeave(e);
		}

		protected override void ApplyRemapTables()
		{
			// Create color remapping colors for image atttributes
			ColorMap cm1 = new ColorMap();
			ColorMap cm2 = new ColorMap();

			cm1.OldColor = Color.Black;
			cm1.NewColor = this.DockHost.ActiveTextColor;

			cm2.OldColor = Color.Black;
			cm2.NewColor = this.DockHost.InactiveTextColor;

			// Update the recolor mapping
			CaptionBase.ActiveAttributes.SetRemapTable(new ColorMap[] { cm1 }, ColorAdjustType.Bitmap);
			CaptionBase.InactiveAttributes.SetRemapTable(new ColorMap[] { cm2 }, ColorAdjustType.Bitmap);
		}

		protected override void UpdateButtonStyle()
		{
			if (PinButton != null)
			{
				// Setup properties
				PinButton.Size = new System.Drawing.Size(ButtonWidth, ButtonHeight);
				PinButton.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Tiled;
				// A new pin button starts with the inactive colours until RefreshButtonColors
				// decides on focus.
				PinButton.ImageAttributes = CaptionBase.InactiveAttributes;

				// Change the images of the buttons
				RefreshButtonColors();
				Invalidate();
			}
		}

		protected override void UpdateCloseImage()
		{
			// Put correct image into the button
			if (IsHidden)
				HideButton.Image = Images.Images[4];
			else
				HideButton.Image = Images.Images[3];
		}

		protected override void UpdatePinImage()
		{
			// Is there a pin button?
			if ((PinButton != null) && (PinProvider != null))
			{
				// Should it even be visible?
				bool visible = this.PinProvider.IsPinAvailable();

				if (!visible)
				{
					if (PinButton.Visible)
						PinButton.Hide();
				}
				else
				{
					// Should it be pinned or not?
					bool pinned = PinProvider.IsPinned(ParentWindow);

					// Display the button
					if (!PinButton.Visible)
						PinButton.Show();

					// Put correct image into the button
					if (pinned)
						PinButton.Image = Images.Images[2];
					else
						PinButton.Image = Images.Images[1];
				}
			}
		}

		protected void RefreshButtonColors()
		{
			if (ParentWindow != null)
			{
				// Are we the current Content, checking for .Focused is not enough as only the 
				// ActiveControl of the form will return true, thus not the for the Contents docked 
				// in the other Windows
				if (ParentWindow.ContainsFocus && !this.DockHost.TabbedActive)
				{
					CloseButton.ImageAttributes = CaptionBase.ActiveAttributes;
					CloseButton.Invalidate();

					if (HideButton != null)
					{
						HideButton.ImageAttributes = CaptionBase.ActiveAttributes;
						HideButton.Invalidate();
					}

					if (PinButton != null)
					{
						PinButton.ImageAttributes = CaptionBase.ActiveAttributes;
						PinButton.Invalidate();    // Invalidate since pin button buttons switches state
					}
				}
				else
				{
					CloseButton.ImageAttributes = CaptionBase.InactiveAttributes;
					CloseButton.Invalidate();

					if (HideButton != null)
					{
						HideButton.ImageAttributes = CaptionBase.InactiveAttributes;
						HideButton.Invalidate();
					}

					if (PinButton != null)
					{
						PinButton.ImageAttributes = CaptionBase.InactiveAttributes;
						PinButton.Invalidate();
					}
				}
			}
		}

		protected override void LayoutButtons()
		{
			if (vertical)
			{
				// Buttons are centred across the width. For example, a Width of 23 gives (23 - 14)
				// / 2 + 1 = 5. They then stack downward from ButtonGap in the order close, hide,
				// pin.
				int x = (Width - ButtonWidth) / 2 + 1;
				int y = ButtonGap;

				// All buttons are tall and skinny
				if (ShowCloseButton)
				{
					// Place just below caption
					CloseButton.SetBounds(x, y, ButtonWidth, ButtonHeight);
					CloseButton.Anchor = AnchorStyles.Top;

					// Show the button
					CloseButton.Show();
					y += ButtonHeight;
				}
				else
				{
					// Do not have a visible button
					CloseButton.Hide();
				}

				// Position auto hide button
				if (ShowHideButton && !IgnoreHideButton)
				{
					// Place just below caption
					HideButton.SetBounds(x, y, ButtonWidth, ButtonHeight);
					HideButton.Anchor = AnchorStyles.Top;

					// Show the button
					HideButton.Show();
					y += ButtonHeight;

					// Set correct image based on setting
					UpdateCloseImage();
				}
				else
				{
					// Do not have a visible button
					HideButton.Hide();
				}

				// Do we have a pin button?
				if (PinButton != null)
				{
					// Place just below caption
					PinButton.SetBounds(x, y, ButtonWidth, ButtonHeight);
					PinButton.Anchor = AnchorStyles.Top;
					y += ButtonHeight;

					// Should it show or hide
					UpdatePinImage();
				}
			}
			else
			{
				// All buttons are tall and skinny
				int x = Width - ButtonWidth - ButtonGap;
				int y = (Height - ButtonHeight) / 2;

				// Position close button
				if (ShowCloseButton)
				{
					// Place just to left of caption text
					CloseButton.SetBounds(x, y, ButtonWidth, ButtonHeight);
					CloseButton.Anchor = AnchorStyles.Right;

					// Show the button
					CloseButton.Show();
					x -= ButtonWidth;
				}
				else
				{
					// Do not have a visible button
					CloseButton.Hide();
				}

				// Position auto hide button
				if (ShowHideButton && !IgnoreHideButton)
				{
					// Place just to left of caption text
					HideButton.SetBounds(x, y, ButtonWidth, ButtonHeight);
					HideButton.Anchor = AnchorStyles.Right;

					// Show the button
					HideButton.Show();
					x -= ButtonWidth;

					// Set correct image based on setting
					UpdateCloseImage();
				}
				else
				{
					// Do not have a visible button
					HideButton.Hide();
				}

				// Do we have a pin button?
				if (PinButton != null)
				{
					// Place before close button, to left of caption text
					PinButton.SetBounds(x, y, ButtonWidth, ButtonHeight);
					PinButton.Anchor = AnchorStyles.Right;
					x -= ButtonWidth;

					// Should it show or hide
					UpdatePinImage();
				}
			}
		}

		protected override void CreatePinButton()
		{
			// Create the pin button that is docking specific
			PinButton = this.DockHost.ButtonFactory.CreateButton(this);
		}

		protected override void CreateButtons()
		{
			// Get images added before base.Create!
			if (CloseButton == null)
			{
				// Define the buttons
				CloseButton = this.DockHost.ButtonFactory.CreateButton(this);

				// Define the button image and settings
				CloseButton.Image = Images.Images[0];
				CloseButton.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Tiled;

				// Define the buttons
				HideButton = this.DockHost.ButtonFactory.CreateButton(this);

				// Define the button image and settings
				HideButton.Image = Images.Images[3];
				HideButton.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Tiled;

				// Define and position buttons correctly
				CloseButton.Size = new System.Drawing.Size(ButtonWidth, ButtonHeight);
				HideButton.Size = new System.Drawing.Size(ButtonWidth, ButtonHeight);
				CloseButton.Anchor = AnchorStyles.Right;
				HideButton.Anchor = AnchorStyles.Right;
				// These positions assume a square bar of captionHeight. For 23, close goes at (6,
				// 5) and hide at (1, 5). LayoutButtons later replaces them with the real
				// positions.
				CloseButton.Location = new System.Drawing.Point(captionHeight - ButtonWidth - ButtonGap, (captionHeight - ButtonHeight) / 2);
				HideButton.Location = new System.Drawing.Point(captionHeight - 22, (captionHeight - ButtonHeight) / 2);

				// Change the image colors to match new button colors
				CloseButton.ImageAttributes = CaptionBase.InactiveAttributes;
				HideButton.ImageAttributes = CaptionBase.InactiveAttributes;

				// Add buttons so they appear on top of the caption background
				this.Controls.Add(CloseButton);
				this.Controls.Add(HideButton);
			}

			// Do base class creation last so the pin button knows the close button exists,
			// as this is required for them both being positioned correctly
			base.CreateButtons();
		}

		protected void ApplyFont(Font font)
		{
			// Calculate height as caption is rendered with big buttons and a gap 'n' gap each side
			captionHeight = (int)font.GetHeight() + 10;

			// Calculate height needed to render buttons
			int minHeight = (vertical ? 15 : ButtonWidth);

			// Grab the bigger to ensure everything renders ok
			if (captionHeight < minHeight)
				captionHeight = minHeight;

			// Update position of items
			Size = new System.Drawing.Size(captionHeight, captionHeight);
			LayoutButtons();
			Invalidate();
		}

		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
			// No need to erase the background as we do all our own drawing with no transparent bits
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// Update the image on the pin button
			UpdatePinImage();

			// Update the image based on tabbed Windows state
			RefreshButtonColors();

			// Set the default colors
			Color gradientStart, gradientEnd, textColor;

			// Decide on whether the caption is rendered as active or not
			bool active = false;
			if (ParentWindow != null)
				active = ParentWindow.ContainsFocus;

			if (active)
			{
				// User specified colors or system theme?
				if (this.DockHost.DefaultActiveColor)
				{
					gradientStart = colorScheme.ActiveBegin;
					gradientEnd = colorScheme.ActiveEnd;
				}
				else
				{
					gradientStart = ControlPaint.Light(this.DockHost.ActiveColor);
					gradientEnd = ControlPaint.Dark(this.DockHost.ActiveColor);
				}

				// Tabbed window takes precedence over Winddow state
				if (this.DockHost.TabbedActive)
					textColor = this.DockHost.InactiveTextColor;
				else
					textColor = this.DockHost.ActiveTextColor;
			}
			else
			{
				// User specified colors or system theme?
				if (this.DockHost.DefaultBackColor)
				{
					gradientStart = colorScheme.InactiveBegin;
					gradientEnd = colorScheme.InactiveEnd;
				}
				else
				{
					gradientStart = ControlPaint.Light(this.DockHost.BackColor);
					gradientEnd = ControlPaint.Dark(this.DockHost.BackColor);
				}

				textColor = this.DockHost.InactiveTextColor;
			}

			// Draw caption background blend color
			Rectangle rectFill = ClientRectangle;
			if ((rectFill.Width > 0) && (ClientRectangle.Height > 0))
			{
				// Angle 0 runs the gradient left to right for a vertical caption, and 90 runs it
				// top to bottom for a horizontal one, so the colours always change across the
				// bar's short side.
				using (LinearGradientBrush lgb = new LinearGradientBrush(ClientRectangle, gradientStart, gradientEnd, vertical ? 0 : 90.0f))
				{
					// Smooth out the transistion of colors
					lgb.SetSigmaBellShape(1.0f, 1.0f);

					e.Graphics.FillRectangle(lgb, ClientRectangle);
				}
			}

			// Find drawing area for text/icon
			Size clientSize = this.ClientSize;

			if (this.vertical)
			{
				// Limit right side based on button presence
				int limit = clientSize.Height - ButtonWidth - ButtonGap;

				// Find maximum usable width
				int extent = clientSize.Width;

				// Create a rectangle that has the for drawing the icon and text
				Rectangle textRect = new Rectangle(0, 0, extent + 1, limit);

				// Draw small grip
				Crownwood.DotNetMagic.Painting.ItemPainter.DrawDotGrip(e.Graphics, Crownwood.DotNetMagic.Painting.VisualStyle.Tiled, new Rectangle(textRect.X, textRect.Bottom - GripInset - GripWidth, textRect.Width, GripWidth), colorScheme.GripDark, colorScheme.GripLight, false);

				// Reduce work area by specified border at the top and bottom
				textRect.Height -= 15;
				textRect.X += 1;
				textRect.Width -= 2;

				// Remove any space needed for any visible caption buttons
				if (ShowCloseButton)
				{
					textRect.Y += ButtonWidth;
					textRect.Height -= ButtonWidth;
				}

				if (ShowHideButton && !IgnoreHideButton)
				{
					textRect.Y += ButtonWidth;
					textRect.Height -= ButtonWidth;
				}

				// Each button that is present takes away one ButtonWidth of text space. These
				// tests match the show and hide rules in LayoutButtons.
				if ((PinButton != null) && PinProvider.IsPinAvailable())
				{
					textRect.Y += ButtonWidth;
					textRect.Height -= ButtonWidth;
				}

				using (StringFormat format = new StringFormat())
				{
					// Align text to the start
					format.Alignment = StringAlignment.Near;
					format.LineAlignment = StringAlignment.Center;
					format.Trimming = StringTrimming.EllipsisCharacter;
					// DirectionVertical turns the text to run down the bar. NoWrap with
					// EllipsisCharacter shortens a long title to a single line.
					format.FormatFlags = StringFormatFlags.DirectionVertical | StringFormatFlags.NoWrap;

					// Draw caption text with correct rules
					using (SolidBrush brush = new SolidBrush(textColor))
					{
						Crownwood.DotNetMagic.Painting.BorderPainter.DrawCaptionText(e.Graphics, this.Text, this.DockHost.CaptionFont, textRect, brush, format);
					}
				}
			}
			else
			{
				// Limit right side based on button presence
				int limit = clientSize.Width - ButtonWidth - ButtonGap;

				// Find maximum usable width
				int extent = clientSize.Height;

				// Create a rectangle taht has space for icon but no text
				Rectangle textRect = new Rectangle(0, 0, limit, extent + 1);

				// Draw small grip
				Crownwood.DotNetMagic.Painting.ItemPainter.DrawDotGrip(e.Graphics, Crownwood.DotNetMagic.Painting.VisualStyle.Tiled, new Rectangle(textRect.X + GripInset, textRect.Y, GripWidth, textRect.Height), colorScheme.GripDark, colorScheme.GripLight, true);

				// Reduce work area by specified border at the left and right
				textRect.X += GripInset + GripWidth;
				textRect.Y += 1;
				textRect.Height -= 2;

				// Remove any space needed for any visible caption buttons
				if (ShowCloseButton)
					textRect.Width -= ButtonWidth;

				if (ShowHideButton && !IgnoreHideButton)
					textRect.Width -= ButtonWidth;

				if ((PinButton != null) && PinProvider.IsPinAvailable())
					textRect.Width -= ButtonWidth;

				using (StringFormat format = new StringFormat(StringFormatFlags.NoClip))
				{
					// Left to right or right to left is important
					format.Alignment = RightToLeft == System.Windows.Forms.RightToLeft.Yes ? StringAlignment.Far : StringAlignment.Near;
					format.LineAlignment = StringAlignment.Center;
					format.Trimming = StringTrimming.EllipsisCharacter;
					format.FormatFlags = StringFormatFlags.NoWrap;

					using (SolidBrush brush = new SolidBrush(textColor))
					{
						// Draw caption text with correct rules
						e.Graphics.DrawString(this.Text, this.DockHost.CaptionFont, brush, textRect, format);
					}
				}
			}

			// Repaint the close button over the new background
			CloseButton.Refresh();
		}

		private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			// When system colours or themes change, the scheme is reset so the next paint picks up
			// the new gradient and grip colours.
			colorScheme.Reset();
		}

		private enum CaptionButtonKind
		{
			Close = 0,
			AutoHide = 1,
			Float = 2,
			Dock = 3,
			Menu = 4
		}
	}
}
