using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Ui.Controls;
using App.Docking;
using Ui.Rendering;

namespace App.Docking
{
	/// <summary>
	/// Plain caption bar
	/// </summary>
	[ ToolboxItem( false ) ]
	public class PlainCaptionBar : CaptionBase
	{
		/// <summary>
		/// Names for the slots of the caption glyph strip. The code below indexes the strip by
		/// number, not through this enum.
		/// </summary>
		private enum PlainCaptionButton 
		{
			Close		   = 0,
			Pin = 1,
			Dock = 2,
			Float = 3,
			Tab = 4,
			Menu = 5,
			Options = 6
		}
		private const int ButtonOffset = 3;
		private const int LineOffset = 5;
		private const int CaptionSize = 14;
		private const int ImageWidth = 10; 
		private const int ImageHeight = 10;
		private const int AutoHideButtonSize = 12;
		private const int ButtonSize = 12;
		private const int ButtonGap = 2;

		private static System.Windows.Forms.ImageList images; 
		private bool vertical = false;
		private int buttonSpace = 0;

		/// <summary>
		/// The strip is loaded once per type and shared by every plain caption. Each glyph is
		/// ImageWidth by ImageHeight pixels.
		/// </summary>
		static PlainCaptionBar()
		{
			// Create image strip holding caption button glyphs
			images = Ui.Rendering.ResourceLoader.LoadImageStrip(typeof(PlainCaptionBar), "Crownwood.DotNetMagic.Resources.ImagesCaptionPlain.bmp", new Size(ImageWidth, ImageHeight), new Point(0, 0));
		}

		public PlainCaptionBar(DockManager manager, PaneHost host, System.EventHandler closeHandler, System.EventHandler pushHandler, System.EventHandler autoHideHandler, DockOptions options) : 
			base(manager, host, new System.Drawing.Size(CaptionSize, CaptionSize), closeHandler, pushHandler, autoHideHandler, options)
		{
			// We start as caption
			vertical = false;
			// Width kept free of grip lines for the close and pin buttons: 3 + 14 + 12 = 29
			// pixels. SetupAutoHideButton adds 14 more, giving 43.
			buttonSpace = ButtonOffset + CaptionSize + ButtonSize;
		}

		/// <summary>
		/// Only DockLeft and DockRight can give a side caption, and only when the manager asks for
		/// vertical side captions. Any other state keeps the current orientation.
		/// </summary>
		public override void ApplyState(State newState)
		{
			switch (newState)
			{
				case State.DockLeft:
				case State.DockRight:
					// Set the size of the region
					if (Manager.VerticalSideCaptions)
						vertical = true;
					else
						vertical = false;
					break; 
				case State.Floating:
				case State.DockTop:
				case State.DockBottom:
					vertical = false;
					break;
			}

			// Update what is displayed
			IgnorePushButton = (ParentWindow.State == State.Floating);
			LayoutButtons();
		}

		/// <summary>
		/// Takes the caption's thickness out of the window along the axis the current Dock covers.
		/// It must be paired with ReleaseWindowSpace under the same Dock, or the window drifts by
		/// CaptionSize each time.
		/// </summary>
		public override void ReserveWindowSpace(Window window)
		{
			// If control provided
			if (window != null)
			{
				// Decide how to change the size based on the layout of the caption
				if (Dock != DockStyle.None)
				{
					System.Drawing.Size size = window.DisplaySize;

					// A left caption eats width. Every other non-None dock eats height.
					if (Dock == DockStyle.Left)
						size.Width -= CaptionSize;
					else
						size.Height -= CaptionSize;

					window.DisplaySize = size;
				}
			}
		}

		/// <summary>
		/// The inverse of ReserveWindowSpace: gives CaptionSize back along the axis of the current
		/// Dock.
		/// </summary>
		public override void ReleaseWindowSpace(Window window)
		{
			// If control provided
			if (window != null)
			{
				// Decide how to change the size based on the layout of the caption
				if (Dock != DockStyle.None)
				{
					System.Drawing.Size size = window.DisplaySize;

					if (Dock == DockStyle.Left)
						size.Width += CaptionSize;
					else
						size.Height += CaptionSize;

					window.DisplaySize = size;
				}
			}
		}

		//********************************************************************
		// Implementation

		protected override ImageList Images
		{
			get { return images; }
		}

		protected override void ConfigureRemapTables()
		{
			// Create the color re-mapping for the buttons
			ColorMap activeMap = new ColorMap();
			ColorMap inactiveMap = new ColorMap();

			// Setup for the remapping from black to the IDE highlight color
			activeMap.OldColor = Color.Black;
			activeMap.NewColor = this.Manager.InactiveTextColor;

			inactiveMap.OldColor = Color.Black;
			// Alpha 128 draws inactive glyphs at half opacity in the same text colour.
			inactiveMap.NewColor = Color.FromArgb(128, this.Manager.InactiveTextColor);
		
			// Assign color maps to the image attribute used when drawing
			CaptionBase.ActiveAttributes.SetRemapTable(new ColorMap[]{activeMap}, ColorAdjustType.Bitmap);
			// ActiveAttributes and InactiveAttributes are reached through the type, so they are
			// shared by every caption. The last caption to configure sets the colours for all of
			// them.
			CaptionBase.InactiveAttributes.SetRemapTable(new ColorMap[]{inactiveMap}, ColorAdjustType.Bitmap);
		}

		/// <summary>
		/// Adds the button's 12 pixels plus a 2 pixel gap to buttonSpace. RemoveCaptionOffset takes
		/// away exactly this amount, so the two calls must stay balanced.
		/// </summary>
		protected override void SetupAutoHideButton()
		{
			// Set up the auto-hide button
			if (this.AutoHideButton != null) 
			{
				AutoHideButton.Size = new System.Drawing.Size(AutoHideButtonSize, AutoHideButtonSize);
				AutoHideButton.Style = Ui.Rendering.VisualStyle.Button2;
				AutoHideButton.ImageAttributes = CaptionBase.InactiveAttributes;

				// Create space for the button
				buttonSpace = buttonSpace + (AutoHideButtonSize + 2);
			}
		}

		/// <summary>
		/// Mirrors the addition in SetupAutoHideButton. Calling this without that earlier addition
		/// shrinks buttonSpace below the two base buttons.
		/// </summary>
		protected override void RemoveCaptionOffset()
		{
			// Remove space for the button
			buttonSpace = buttonSpace - (AutoHideButtonSize + 2);
		}

		protected override void CreateButtons()
		{

			// Create the system buttons
			CloseButton= new Ui.Controls.ThemedButton();
			CloseButton.Image = Images.Images[0];
			CloseButton.Style = Ui.Rendering.VisualStyle.Button2; 

			PushButton = new Ui.Controls.ThemedButton();
			PushButton.Image = Images.Images[5];
			PushButton.Style =  Ui.Rendering.VisualStyle.Button2;

			CloseButton.Size = new System.Drawing.Size(ButtonSize, ButtonSize);
			PushButton.Size = new System.Drawing.Size(ButtonSize, ButtonSize);

			// Set the remap attribute to pull in the system color changes
			CloseButton.ImageAttributes = CaptionBase.ActiveAttributes;
			PushButton.ImageAttributes = CaptionBase.ActiveAttributes;

			Controls.Add(CloseButton);
			Controls.Add(PushButton);

			// Perform base class processing
			base.CreateButtons();
		}

		/// <summary>
		/// Glyph 6 is shown while pushed and glyph 5 otherwise. CreateButtons starts the button on
		/// 5.
		/// </summary>
		protected override void UpdatePushButtonImage()
		{
			if (IsPushed)
				PushButton.Image = Images.Images[6];
			else
				PushButton.Image = Images.Images[5];
		}

		/// <summary>
		/// Each button is drawn active or inactive from its own show flag. The push button is also
		/// inactive while IgnorePushButton holds.
		/// </summary>
		protected override void UpdateButtonImages()
		{
			// Set image attributes depending on 'hover'
			if (ShowCloseButton)
				CloseButton.ImageAttributes = CaptionBase.ActiveAttributes;
			else
				CloseButton.ImageAttributes = CaptionBase.InactiveAttributes;

			if (ShowPushButton && !IgnorePushButton)
				PushButton.ImageAttributes = CaptionBase.ActiveAttributes;
			else
				PushButton.ImageAttributes = CaptionBase.InactiveAttributes;

			if (AutoHideButton != null) 
			{
				// Set image based on caption being docked or not
				if (AutoHideHandler.IsDocked())
					AutoHideButton.ImageAttributes = CaptionBase.ActiveAttributes;
				else
					AutoHideButton.ImageAttributes = CaptionBase.InactiveAttributes;

				// Contains decides which glyph of the direction's pair is used. IsDocked above
				// only picks the colour.
				bool contained = AutoHideHandler.Contains(ParentWindow);
				
				// Set image depending on whether caption is being hovered over
				if (AutoHideHandler.Direction == Ui.Rendering.ArrowDirection.Up)
				{
					if (contained)
						AutoHideButton.Image = Images.Images[4];
					else
						AutoHideButton.Image = Images.Images[3];
				}
				else
				{
					if (contained)
						AutoHideButton.Image = Images.Images[2];
					else
						AutoHideButton.Image = Images.Images[1];
				}
			}
		}

		protected override void LayoutButtons()
		{
			// Position the close and optional hide button
			// Set the dock based on our state
			if (vertical) 
			{
				// We want a left docked caption
				if (Dock != DockStyle.Left)
				{
					ReserveWindowSpace(ParentWindow);
					Dock = DockStyle.Left;
					ReleaseWindowSpace(ParentWindow);
				}

				// Start at very top
				int top = 3;

				CloseButton.Location = new System.Drawing.Point(2, top);
				CloseButton.Anchor = AnchorStyles.Top;
				CloseButton.Show();

				// Buttons are stacked one CaptionSize (14) apart: y = 3, 17, 31.
				top += CaptionSize;
				PushButton.Location = new System.Drawing.Point(2, top);
				PushButton.Anchor = AnchorStyles.Top;
				PushButton.Show();

				top += CaptionSize;
				if (AutoHideButton != null) 
				{
					AutoHideButton.Location = new System.Drawing.Point(2, top);
					AutoHideButton.Anchor = AnchorStyles.Top;
				}
			} 
			else 
			{
				// We want a top docked caption
				if (Dock != DockStyle.Top)
				{
					ReserveWindowSpace(ParentWindow);
					Dock = DockStyle.Top;
					ReleaseWindowSpace(ParentWindow);
				}

				// Find right side of caption strip
				System.Drawing.Size clientSize = ClientSize;

				// Work out where button is to be positined
				int offset = 3;

				// Buttons are laid out from the right edge, 14 pixels apart. For a 200 wide strip
				// the close button sits at x 185, the push button at 171, and the auto-hide button
				// at 157.
				CloseButton.Location = new System.Drawing.Point(clientSize.Width - offset - ButtonSize, 2);
				// Right anchoring keeps the buttons against the right edge when the strip is
				// resized.
				CloseButton.Anchor = AnchorStyles.Right;
				CloseButton.Show();

				offset += CaptionSize;
				PushButton.Location = new System.Drawing.Point(clientSize.Width - offset - ButtonSize, 2);
				PushButton.Anchor = AnchorStyles.Right;
				PushButton.Show();

				offset += CaptionSize;
				if (AutoHideButton != null) 
				{
					AutoHideButton.Location = new System.Drawing.Point(clientSize.Width - offset - ButtonSize, 2);
					AutoHideButton.Anchor = AnchorStyles.Right;
				}
			}

			UpdateButtonImages();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Size clientSize = ClientSize;
			Point[] lightPoints = new Point[4];
			Point[] darkPoints = new Point[4];

			// Vertical caption
			if (vertical)
			{
				// Find display area
				int bottom = clientSize.Height - 3 - 1;

				// Offsets for the 2 lines
				int right = 7;
				// The grip lines start below the buttons, so their length follows buttonSpace.
				int top = 3 + buttonSpace;
				
				// Calculate the points for the lines
				lightPoints[3].X = lightPoints[2].X = lightPoints[0].X = LineOffset; 
				lightPoints[2].Y = lightPoints[1].Y = lightPoints[0].Y = top;
				lightPoints[1].X = LineOffset + 1;
				lightPoints[3].Y = bottom; 

				darkPoints[2].X = darkPoints[1].X = darkPoints[0].X = right; 
				darkPoints[3].Y = darkPoints[2].Y = darkPoints[1].Y = bottom; 
				darkPoints[0].Y = top;
				darkPoints[3].X = right - 1;
			}
			else 
			{
				// Horizontal caption
				int bottom = 7;
				// The grip lines stop buttonSpace + 3 short of the right edge, which leaves room
				// for the buttons.
				int right = (clientSize.Width - (3 + buttonSpace));

				// Calculate the points for the lines
				lightPoints[3].X = lightPoints[2].X = lightPoints[0].X = 3; 
				// Light lines form the top and left edges of a 3D groove and dark lines form the
				// bottom and right. Horizontally the first groove spans y 5 to 7.
				lightPoints[1].Y = lightPoints[2].Y = lightPoints[0].Y = LineOffset;
				lightPoints[1].X = right;
				lightPoints[3].Y = LineOffset + 1; 
				
				darkPoints[2].X = darkPoints[1].X = darkPoints[0].X = right; 
				darkPoints[3].Y = darkPoints[2].Y = darkPoints[1].Y = bottom; 
				darkPoints[0].Y = LineOffset;
				darkPoints[3].X = 3;
			}

			// Draw the top and left sides and the bottom and right sides
			using (Pen lightPen = new Pen(ControlPaint.LightLight(Manager.BackColor)))
			using (Pen darkPen = new Pen(ControlPaint.Dark(Manager.BackColor)))
			{
				// Top line
				e.Graphics.DrawLine(lightPen, lightPoints[0], lightPoints[1]);
				// Left line		
				e.Graphics.DrawLine(lightPen, lightPoints[2], lightPoints[3]);
				// Bottom line
				e.Graphics.DrawLine(darkPen, darkPoints[0], darkPoints[1]);
				// Right line
				e.Graphics.DrawLine(darkPen, darkPoints[2], darkPoints[3]);

				// Use second pair of lines with a 4 pixel offset
				if (vertical)
				{
					// Shift in the X
					for (int i=0; i<4; i++)
					{
						lightPoints[i].X += 4;
						darkPoints[i].X += 4;
					}
				}
				else
				{
					// Shift in the Y
					for (int i=0; i<4; i++)
					{
						lightPoints[i].Y += 4;
						darkPoints[i].Y += 4;
					}
				}

				// Draw
				e.Graphics.DrawLine(lightPen, lightPoints[0], lightPoints[1]);
				// Left line		
				e.Graphics.DrawLine(lightPen, lightPoints[2], lightPoints[3]);
				// Bottom line
				e.Graphics.DrawLine(darkPen, darkPoints[0], darkPoints[1]);
				// Right line
				e.Graphics.DrawLine(darkPen, darkPoints[2], darkPoints[3]);
			}
		}
	}
	
	/// <summary>
	/// IDE style caption bar
	/// </summary>
	public class IdeCaptionBar : CaptionBase
	{
		private enum IdeCaptionButton 
		{
			Close		   = 0,
			Float = 1,
			Tab = 2,
			Menu = 3,
			Options = 4
		}
		private const int ImageWidth = 12;
		private const int ImageHeight = 11; 
		private const int ButtonWidth = 14;
		private const int ButtonHeight = 13;

		private static System.Windows.Forms.ImageList images; 
		private bool dockedLeft = false;
		/// <summary>
		/// Static, so every IDE caption shares one size. A later ApplyFont on any instance changes
		/// the value that the others use for reserving space and laying out buttons.
		/// </summary>
		private static int captionSize = 0;

		static IdeCaptionBar()
		{
			// Create image strip holding caption button glyphs
			images = Ui.Rendering.ResourceLoader.LoadImageStrip(typeof(IdeCaptionBar), "Crownwood.DotNetMagic.Resources.ImagesCaptionIDE.bmp", new Size(ImageWidth, ImageHeight), new Point(0, 0));
		}

		public IdeCaptionBar(DockManager manager, PaneHost host, System.EventHandler closeHandler, System.EventHandler pushHandler, System.EventHandler autoHideHandler, DockOptions options) : 
			base(manager, host, new System.Drawing.Size(captionSize, captionSize), closeHandler, pushHandler, autoHideHandler, options)
		{
			// We start as caption
			IsDockedLeft = false;

			// Set fonts and sizes
			ApplyFont(manager.CaptionFont);
		}

		public bool IsDockedLeft
		{
			get { return dockedLeft; }
			set { dockedLeft = value; }
		}

		/// <summary>
		/// Padding, spacing and start offset are virtual so derived captions can change the layout.
		/// The sums in LayoutButtons, CreateButtons, ApplyFont and OnPaint all read them.
		/// </summary>
		public virtual int PaddingX
		{
			get { return 3; }
		}

		public virtual int PaddingY
		{
			get { return 3; }
		}

		public virtual int ButtonSpacing
		{
			get { return 3; }
		}

		public virtual int StartOffset
		{
			get { return 0; }
		}

		public override void ApplyAppearance(Ui.Rendering.AppearanceKey key, object value)
		{
			// Let base class do its thing
			base.ApplyAppearance(key, value);

			switch(key)
			{
				case Ui.Rendering.AppearanceKey.CaptionFont:
					// Select a new font for drawing the caption text in
					ApplyFont((Font)value);
					break;
				// A text colour change has to rebuild the shared glyph remap tables, because the
				// glyphs are recoloured from black.
				case Ui.Rendering.AppearanceKey.ActiveTextColor:
				case Ui.Rendering.AppearanceKey.InactiveTextColor:
					ConfigureRemapTables();
					Invalidate();
					break;
			}
		}

		public override void OnGotFocus()
		{
			UpdateButtonColors();
			Invalidate();
		}

		public override void OnLostFocus()
		{
			// Update for grabbing and non-grabbing
			UpdateButtonColors();
			Invalidate();
		}
		
		public override void SetCaption(string text)
		{
			// Save the new text so it is rendered correctly
			Text = text;
			Invalidate();
		}

		/// <summary>
		/// Unlike the plain caption, this sets Dock directly, so no window space is moved here.
		/// </summary>
		public override void ApplyState(State newState)
		{
			// Change based on the new state
			switch(newState)
			{
				case State.DockLeft:
				case State.DockRight:
					// Set the size of the region
					if (Manager.VerticalSideCaptions)
					{
						IsDockedLeft = true;
						Dock = DockStyle.Left;
					}
					else
					{
						IsDockedLeft = false;
						Dock = DockStyle.Top;
					}
					break; 
				case State.Floating:
				case State.DockTop:
				case State.DockBottom:
					IsDockedLeft = false;
					Dock = DockStyle.Top;
					break;
			}

			// Update what is displayed
			IgnorePushButton = (ParentWindow.State == State.Floating);
			LayoutButtons();
			Invalidate();
		}

		public override void ReserveWindowSpace(Window window)
		{
			// If control provided
			if (window != null)
			{
				// Decide how to change the size based on the layout of the caption
				if (Dock != DockStyle.None)
				{
					System.Drawing.Size size = window.DisplaySize;

					if (Dock == DockStyle.Left)
						size.Width -= captionSize;
					else
						size.Height -= captionSize;

					window.DisplaySize = size;
				}
			}
		}

		//********************************************************************
		// Implementation

		protected override ImageList Images
		{
			get { return images; }
		}

		protected override void ConfigureRemapTables()
		{
			// Create the color re-mapping for the buttons
			System.Drawing.Imaging.ColorMap activeMap = new System.Drawing.Imaging.ColorMap();
			System.Drawing.Imaging.ColorMap inactiveMap = new System.Drawing.Imaging.ColorMap();

			// Setup for the remapping from black to the IDE highlight color
			activeMap.OldColor = Color.Black;
			activeMap.NewColor = Manager.ActiveTextColor;

			inactiveMap.OldColor = Color.Black;
			inactiveMap.NewColor = Manager.InactiveTextColor;
		
			// Assign color maps to the image attribute used when drawing
			CaptionBase.ActiveAttributes.SetRemapTable(new System.Drawing.Imaging.ColorMap[]{activeMap}, System.Drawing.Imaging.ColorAdjustType.Bitmap);
			CaptionBase.InactiveAttributes.SetRemapTable(new System.Drawing.Imaging.ColorMap[]{inactiveMap}, System.Drawing.Imaging.ColorAdjustType.Bitmap);
		}

		public override void ReleaseWindowSpace(Window window)
		{
			// If control provided
			if (window != null)
			{
				// Decide how to change the size based on the layout of the caption
				if (Dock != DockStyle.None)
				{
					System.Drawing.Size size = window.DisplaySize;

					if (Dock == DockStyle.Left)
						size.Width += captionSize;
					else
						size.Height += captionSize;

					window.DisplaySize = size;
				}
			}
		}

		protected override void SetupAutoHideButton()
		{
			// Set up the auto-hide button
			if (this.AutoHideButton != null) 
			{
				AutoHideButton.Size = new System.Drawing.Size(ButtonWidth, ButtonHeight);
				AutoHideButton.Style = Ui.Rendering.VisualStyle.Button2; 
				AutoHideButton.BackColor = this.BackColor;
				AutoHideButton.ImageAttributes = CaptionBase.InactiveAttributes;
				UpdateButtonColors();
				Invalidate();
			}
		}

		protected override void UpdatePushButtonImage()
		{
			if (IsPushed)
				PushButton.Image = Images.Images[4];
			else
				PushButton.Image = Images.Images[3];
		}

		protected override void UpdateButtonImages()
		{
			// Both the button and its handler must exist. While undocked the button is hidden, and
			// the caption text in OnPaint then gets its space back.
			if ((this.AutoHideButton != null) && (AutoHideHandler != null)) 
			{
				bool docked = AutoHideHandler.IsDocked();

				// If we are docked then we need to reflect our pushed state
				if (!docked) 
				{
					// Hide the button
					if (AutoHideButton.Visible)
						AutoHideButton.Hide();
				}
				else 
				{
					// Find out if we are included in the docking manager
					bool contained = AutoHideHandler.Contains(ParentWindow);

					if (!AutoHideButton.Visible)
						AutoHideButton.Show();

					// Depending on whether we are already docked, select the image
					// to indicate what the button will do if pressed
					if (contained)
						AutoHideButton.Image = Images.Images[2];
					else 
						AutoHideButton.Image = Images.Images[1];
				}
			}
		}
		
		/// <summary>
		/// Each colour is compared before it is set, so a button is only updated and invalidated
		/// when its colour actually changes. This method runs on every paint.
		/// </summary>
		protected virtual void UpdateButtonColors()
		{
			if (ParentWindow != null)
			{
				// ContainsFocus also holds when a child of the pane has focus, so the caption
				// stays active while the user works inside the pane.
				if (ParentWindow.ContainsFocus)
				{
					// User should see close button
					if (CloseButton.BackColor != Manager.ActiveCaptionColor)
					{
						CloseButton.BackColor = Manager.ActiveCaptionColor;
						CloseButton.ImageAttributes = CaptionBase.ActiveAttributes;
						CloseButton.Invalidate();
					}

					if (PushButton != null)
					{
						if (PushButton.BackColor != Manager.ActiveCaptionColor)
						{
							PushButton.BackColor = Manager.ActiveCaptionColor;
							PushButton.ImageAttributes = CaptionBase.ActiveAttributes;
							PushButton.Invalidate();
						}
					}

					// User should see hide button					
					if (AutoHideButton != null)
					{
						if (AutoHideButton.BackColor != Manager.ActiveCaptionColor)
						{
							AutoHideButton.BackColor = Manager.ActiveCaptionColor;
							AutoHideButton.ImageAttributes = CaptionBase.ActiveAttributes;
							AutoHideButton.Invalidate();
						}
					}
				}
				else
				{
					// User should see close button
					if (CloseButton.BackColor != this.BackColor)
					{
						CloseButton.BackColor = this.BackColor;
						CloseButton.ImageAttributes = CaptionBase.InactiveAttributes;
						CloseButton.Invalidate();
					}

					if (PushButton != null)
					{
						if (PushButton.BackColor != this.BackColor)
						{
							PushButton.BackColor = this.BackColor;
							PushButton.ImageAttributes = CaptionBase.InactiveAttributes;
							PushButton.Invalidate();
						}
					}

					// User should see hide button					
					if (AutoHideButton != null)
					{
						if (AutoHideButton.BackColor != this.BackColor)
						{
							AutoHideButton.BackColor = this.BackColor;
							AutoHideButton.ImageAttributes = CaptionBase.InactiveAttributes;
							AutoHideButton.Invalidate();
						}
					}
				}
			}	
		
			Invalidate();
		}

		protected override void LayoutButtons()
		{
			// Position the close and optional hide button
			// Set the dock based on our state
			if (IsDockedLeft) 
			{
				// Calculate left and right coords
				int left = StartOffset + ((captionSize - PaddingX - PaddingX) - ButtonWidth) / 2 + PaddingX;
				int top = ButtonSpacing;

				// Get relevant images
				if (ShowCloseButton) 
				{
					CloseButton.SetBounds(left, top, ButtonWidth, ButtonHeight);
					CloseButton.Anchor = AnchorStyles.Top;
					CloseButton.Show();
					top += ButtonHeight;
				}
				else
					CloseButton.Hide();

				if (ShowPushButton && !IgnorePushButton)
				{
					PushButton.SetBounds(left, top, ButtonWidth, ButtonHeight);
					PushButton.Anchor = AnchorStyles.Top;
					PushButton.Show();
					top += ButtonHeight;
					UpdatePushButtonImage();

				}else
					PushButton.Hide();
				
				if (AutoHideButton != null)
				{
					AutoHideButton.SetBounds(left, top, ButtonWidth, ButtonHeight);
					AutoHideButton.Anchor = AnchorStyles.Top;
					top += ButtonHeight;
					UpdateButtonImages();
				}
			}
			else
			{
				// We are to displayed in reverse order
				int left = Width - ButtonWidth - ButtonSpacing;
				int top = StartOffset + ((captionSize - PaddingX- PaddingX) - ButtonHeight) / 2 + PaddingX;

				// Get relevant images
				if (ShowCloseButton) 
				{
					CloseButton.SetBounds(left, top, ButtonWidth, ButtonHeight);
					CloseButton.Anchor = AnchorStyles.Right;
					CloseButton.Show();
					left -= ButtonWidth;
				}
				else
					CloseButton.Hide();

				if (ShowPushButton && !IgnorePushButton)
				{
					PushButton.SetBounds(left, top, ButtonWidth, ButtonHeight);
					PushButton.Anchor = AnchorStyles.Right;
					PushButton.Show();
					left -= ButtonWidth;
					UpdatePushButtonImage();
				}else
					PushButton.Hide();
				
				if (AutoHideButton != null)
				{
					AutoHideButton.SetBounds(left, top, ButtonWidth, ButtonHeight);
					AutoHideButton.Anchor = AnchorStyles.Right;
					left -= ButtonWidth;
					UpdateButtonImages();
				}
			}

			Invalidate();
		}
		
		protected override void CreateButtons()
		{
			// Create the system buttons if not already created
			if (CloseButton == null) 
			{
				CloseButton = new Ui.Controls.ThemedButton();
				CloseButton.BackColor = BackColor;
			}

			CloseButton.Image = Images.Images[0];
			CloseButton.Style = Ui.Rendering.VisualStyle.Button2; 

			if (PushButton == null) 
			{
				PushButton = new Ui.Controls.ThemedButton();
				PushButton.BackColor = BackColor;
			}
            
			PushButton.Image = Images.Images[3];
			PushButton.Style = Ui.Rendering.VisualStyle.Button2;

			CloseButton.Size = new System.Drawing.Size(ButtonWidth, ButtonHeight);
			PushButton.Size = new System.Drawing.Size(ButtonWidth, ButtonHeight);

			CloseButton.Anchor = AnchorStyles.Right;
			PushButton.Anchor = AnchorStyles.Right;
			CloseButton.Location = new System.Drawing.Point(captionSize - ButtonWidth - ButtonSpacing, ((captionSize - PaddingX- PaddingX) - ButtonHeight) / 2 + PaddingX);
			PushButton.Location = new System.Drawing.Point(captionSize - ((ButtonWidth - ButtonSpacing) * 2), ((captionSize - PaddingX- PaddingX) - ButtonHeight) / 2 + PaddingX);

			// Set the remap attribute to pull in the system color changes
			CloseButton.ImageAttributes = CaptionBase.InactiveAttributes;
			PushButton.ImageAttributes = CaptionBase.InactiveAttributes;

			Controls.Add(CloseButton);
			Controls.Add(PushButton);

			// Perform base class processing
			base.CreateButtons();
		}

		protected void ApplyFont(Font font)
		{
			// Calculate size based on required text height
			captionSize = (int)font.GetHeight() + ((PaddingX + PaddingY) * 2);

			// Ensure size is not less that height of close button
			int minSize = IsDockedLeft ? (ButtonWidth + ((PaddingX + PaddingY) * 2) + 1) : (ButtonHeight + ((PaddingX + PaddingY) * 2) + 1);

			if (captionSize < minSize)
				captionSize = minSize;

			// Store size
			this.Size = new Size(captionSize, captionSize);

			LayoutButtons();
			Invalidate();
		}

		/// <summary>
		/// Left empty because OnPaint fills the whole clip rectangle itself. Painting the
		/// background here would only draw it twice.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			bool focused = false;

			// Get ourself focus state
			if (ParentWindow != null)
				focused = ParentWindow.ContainsFocus;

			// Keep the button state correct
			UpdateButtonImages();
			UpdateButtonColors();

			Size clientSize = this.ClientSize;

			// Vertical caption
			if (IsDockedLeft)
			{
				// Find display area
				int bottom = clientSize.Height - ButtonSpacing;
				int right = clientSize.Width - (PaddingX + PaddingX);
				// The filled band sits inside the horizontal padding. Its X and width are then
				// trimmed by 1 each side so the text does not touch the edge.
				Rectangle captionRect = new Rectangle(PaddingX, 0, right - PaddingX + 1, bottom);
				using(SolidBrush backBrush = new SolidBrush(this.BackColor))
				{
					using(SolidBrush activeBrush = new SolidBrush(Manager.ActiveCaptionColor))
					{
						using(SolidBrush activeTextBrush = new SolidBrush(Manager.ActiveTextColor))
						{
							using(SolidBrush inactiveTextBrush = new SolidBrush(Manager.InactiveTextColor))
							{
								if (focused)
								{
									// Draw background
									e.Graphics.FillRectangle(backBrush, e.ClipRectangle);
									e.Graphics.FillRectangle(activeBrush, captionRect);

									// The caption should be painted over the area that is not covered
									// by the close button, the optional hide button and a space between
									// the buttons and the edges of the area.
									captionRect.Height -= ButtonSpacing;
									captionRect.X += 1;
									captionRect.Width -= 2;
									
									if (ShowCloseButton)
									{
										// Buttons are stacked from the top, so the text region
										// starts below each visible button, using each button's
										// width plus a spacing gap. Only a docked auto-hide button
										// takes space, matching UpdateButtonImages.
										captionRect.Y += (CloseButton.Width + ButtonSpacing);
										captionRect.Height -= (CloseButton.Width + ButtonSpacing);
									}

									if (ShowPushButton && !IgnorePushButton)
									{
										captionRect.Y += (PushButton.Width + ButtonSpacing);
										captionRect.Height -= (PushButton.Width + ButtonSpacing);
									}

									if ((AutoHideButton != null) && AutoHideHandler.IsDocked())
									{
										captionRect.Y += (AutoHideButton.Width + ButtonSpacing);
										captionRect.Height -= (AutoHideButton.Width + ButtonSpacing);
									}

									// Don't want any trimming or clipping to occur
									using (StringFormat format = new StringFormat(StringFormatFlags.NoClip))
									{
										format.Alignment = RightToLeft == RightToLeft.Yes ? StringAlignment.Far : StringAlignment.Near ;
										format.LineAlignment = StringAlignment.Center;
										format.Trimming = StringTrimming.EllipsisCharacter;
										format.FormatFlags = StringFormatFlags.DirectionVertical | StringFormatFlags.NoWrap;

										// DirectionVertical together with the helper draws the
										// text running along the left-docked strip.
										Ui.Rendering.GdiHelpers.DrawUpsideDownText(e.Graphics, Text, Manager.CaptionFont, captionRect, activeTextBrush, format);
									}
								}
								else
								{
									e.Graphics.FillRectangle(backBrush, e.ClipRectangle);
									
									// Unfocused captions get a light outline in place of the
									// filled band.
									using(Pen borderPen = new Pen(ControlPaint.LightLight(Manager.InactiveTextColor)))
									{
										// Draw border
										e.Graphics.DrawLine(borderPen, PaddingX, 1, PaddingX, bottom - 2);
										e.Graphics.DrawLine(borderPen, right, 1, right, bottom - 2);
										e.Graphics.DrawLine(borderPen, PaddingX + 1, 0, right - 1, 0);
										e.Graphics.DrawLine(borderPen, PaddingX + 1, bottom - 1, right - 1, bottom - 1);								
							
										// The caption should be painted over the area that is not covered
										// by the close button, the optional hide button and a space between
										// the buttons and the edges of the area.
										captionRect.Height -= ButtonSpacing;
										captionRect.X += 1;
										captionRect.Width -= 2;
									
										if (ShowCloseButton)
										{
											captionRect.Y += (CloseButton.Width + ButtonSpacing);
											captionRect.Height -= (CloseButton.Width + ButtonSpacing);
										}

										if (ShowPushButton && !IgnorePushButton)
										{
											captionRect.Y += (PushButton.Width + ButtonSpacing);
											captionRect.Height -= (PushButton.Width + ButtonSpacing);
										}

										if ((AutoHideButton != null) && AutoHideHandler.IsDocked())
										{
											captionRect.Y += (AutoHideButton.Width + ButtonSpacing);
											captionRect.Height -= (AutoHideButton.Width + ButtonSpacing);
										}

										// Don't want any trimming or clipping to occur
										using (StringFormat format = new StringFormat(StringFormatFlags.NoClip))
										{
											format.Alignment = RightToLeft == RightToLeft.Yes ? StringAlignment.Far : StringAlignment.Near ;
											format.LineAlignment = StringAlignment.Center;
											format.Trimming = StringTrimming.EllipsisCharacter;
											format.FormatFlags = StringFormatFlags.DirectionVertical | StringFormatFlags.NoWrap;

											Ui.Rendering.GdiHelpers.DrawUpsideDownText(e.Graphics, Text, Manager.CaptionFont, captionRect, inactiveTextBrush, format);
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// Find display area
				int width = clientSize.Width - ButtonSpacing;
				int bottom = clientSize.Height - PaddingX - PaddingX;
				// The band spans the full width less the spacing, between the top and bottom
				// padding.
				Rectangle captionRect = new Rectangle (0, PaddingX, width, bottom - PaddingX + 1);

				using(SolidBrush backBrush = new SolidBrush(this.BackColor))
				{
					using(SolidBrush activeBrush = new SolidBrush(Manager.ActiveCaptionColor))
					{
						using(SolidBrush activeTextBrush = new SolidBrush(Manager.ActiveTextColor))
						{
							using(SolidBrush inactiveTextBrush = new SolidBrush(Manager.InactiveTextColor))
							{
								if (focused)
								{
									// Draw background
									e.Graphics.FillRectangle(backBrush, e.ClipRectangle);
									e.Graphics.FillRectangle(activeBrush, captionRect);

									// The caption should be painted over the area that is not covered
									// by the close button, the optional hide button and a space between
									// the buttons and the edges of the area.
									captionRect.X += ButtonSpacing;
									captionRect.Y += 1;
									captionRect.Height -= 2;

									// Buttons are on the right, so only the width is reduced for
									// each visible button.
									if (ShowCloseButton)
										captionRect.Width -= (CloseButton.Width + ButtonSpacing);

									if (ShowPushButton && !IgnorePushButton)
										captionRect.Width -= (PushButton.Width + ButtonSpacing);

									if ((AutoHideButton != null) && AutoHideHandler.IsDocked())
										captionRect.Width -= (AutoHideButton.Width + ButtonSpacing);

									// Don't want any clipping to occur
									using (StringFormat format = new StringFormat(StringFormatFlags.NoClip))
									{
										format.Alignment = RightToLeft == RightToLeft.Yes ? StringAlignment.Far : StringAlignment.Near ;

										e.Graphics.DrawString(Text, Manager.CaptionFont, activeTextBrush, captionRect, format);
									}
								}
								else
								{
									e.Graphics.FillRectangle(backBrush, e.ClipRectangle);
									
									using(Pen borderPen = new Pen(ControlPaint.LightLight(Manager.InactiveTextColor)))
									{
										// Draw border
										e.Graphics.DrawLine(borderPen, 1, PaddingX, width - 2, PaddingX);
										e.Graphics.DrawLine(borderPen, 1, bottom, width - 2, bottom);
										e.Graphics.DrawLine(borderPen, 0, PaddingX + 1, 0, bottom - 1);
										e.Graphics.DrawLine(borderPen, width - 1, PaddingX + 1, width - 1, bottom - 1);								
							
										// The caption should be painted over the area that is not covered
										// by the close button, the optional hide button and a space between
										// the buttons and the edges of the area.
										captionRect.X += ButtonSpacing;
										captionRect.Y += 1;
										captionRect.Height -= 2;

										if (ShowCloseButton)
											captionRect.Width -= (CloseButton.Width + ButtonSpacing);

										if (ShowPushButton && !IgnorePushButton)
											captionRect.Width -= (PushButton.Width + ButtonSpacing);

										if ((AutoHideButton != null) && AutoHideHandler.IsDocked())
											captionRect.Width -= (AutoHideButton.Width + ButtonSpacing);

										// Don't want any trimming or clipping to occur
										using (StringFormat format = new StringFormat(StringFormatFlags.NoClip))
										{
											format.Alignment = RightToLeft == RightToLeft.Yes ? StringAlignment.Far : StringAlignment.Near ;
											format.LineAlignment = StringAlignment.Center;
											format.Trimming = StringTrimming.EllipsisCharacter;
											format.FormatFlags = StringFormatFlags.NoWrap;

											e.Graphics.DrawString(Text, Manager.CaptionFont, inactiveTextBrush, captionRect, format);
										}
									}
								}
							}
						}
					}
				}
			}
			// Repaints the close button at once, because the caption just painted over the area
			// behind it.
			CloseButton.Refresh();
		}
	}
}
