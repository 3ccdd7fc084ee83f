/*
 * A custom-painted clickable control that implements IButtonControl; MenuPainter draws its whole
 * appearance from a ColorScheme. Most appearance setters store the value and invalidate. The mouse
 * handlers maintain mouseOver, mouseCapture and mouseButton, which OnPaint folds into a Normal,
 * HotTrack or Pressed state. Standard click handling is turned off, so Click is raised only
 * through PerformClick: from a matching mouse release over the button, from an Alt mnemonic, or
 * from an outside caller. When Behavior is Themed, each click toggles Pushed.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;
using Ui.Rendering;

namespace Ui.Controls
{
	/// <summary>
	/// Gives the designer a toolbox icon for this type and makes Style the property selected by
	/// default in the property grid.
	/// </summary>
	[ToolboxBitmap(typeof(ThemedButton))]
	[DefaultProperty("Style")]
	public class ThemedButton : System.Windows.Forms.Control, IButtonControl
	{
		/// <summary>
		/// The latched pressed look. Clicks toggle it when Behavior is Themed; otherwise only
		/// callers change it.
		/// </summary>
		private bool pushed;
		private bool raiseImage;
		private bool alwaysEnabled;
		private bool alwaysBordered;
		private bool drawBackground;
		private StringAlignment textHorizontalAlignment;
		private StringAlignment textVerticalAlignment;
		private Edge textImageLayout;
		/// <summary>
		/// Wrapper handed to the painter. The Image property reads and writes through it, so the
		/// wrapper itself is never null after construction.
		/// </summary>
		private Ui.Rendering.StyledImage image;
		private Ui.Rendering.Orientation2 direction;
		private ButtonType behavior;
		private System.Drawing.Imaging.ImageAttributes imageAttributes;
		private DialogResult dialogResult;
		private bool mnemonicEnabled;
		/// <summary>
		/// The style as requested by the caller. colorScheme.Style holds the resolved style, and
		/// painting branches on that resolved value.
		/// </summary>
		private Ui.Rendering.VisualStyle style;
		/// <summary>
		/// True while the pointer is inside the client area, as tracked by the mouse handlers.
		/// </summary>
		private bool mouseOver;
		/// <summary>
		/// True from a left press until the matching release; together with mouseOver it decides
		/// the painted state.
		/// </summary>
		private bool mouseCapture;
		private bool gradientOffice2003;
		private bool gradientIde2005;
		/// <summary>
		/// The button that started the press. It is None until the first left press, and only
		/// ResetState clears it again.
		/// </summary>
		private MouseButtons mouseButton;
		/// <summary>
		/// Owned by this control and disposed with it; it supplies every color passed to
		/// MenuPainter.
		/// </summary>
		private Ui.Rendering.ColorScheme colorScheme;

		public ThemedButton()
		{
			// Called first, before the StyledImage and ColorScheme are created.
			Ui.Rendering.Bootstrap.Initialize();

			SetStyle(ControlStyles.UserPaint |
					 ControlStyles.ResizeRedraw |
					 ControlStyles.AllPaintingInWmPaint |
					 ControlStyles.OptimizedDoubleBuffer, true);

			// We do not want these styles activated
			SetStyle(ControlStyles.StandardDoubleClick, false);
			SetStyle(ControlStyles.Selectable, false);
			
			// With StandardClick off, the base control does not raise Click on mouse up. OnMouseUp
			// calls PerformClick itself, so turning this style back on would raise Click twice per
			// press.
			SetStyle(ControlStyles.StandardClick, false);
			
			// So control can draw background correctly
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			
			// Create a default image
			image = new Ui.Rendering.StyledImage();
			
			mouseOver = false;
			raiseImage = false;
			mouseCapture = false;
			mouseButton = MouseButtons.None;

			// Create an instance of the renderer to use
			colorScheme = new Ui.Rendering.ColorScheme();

			// Default intialization
			dialogResult = DialogResult.None;
			mnemonicEnabled = true;
			
			// The scheme must exist before the Reset calls below, because ResetBackColor writes to
			// it.
			colorScheme.SetAccentColor(SystemColors.Highlight);
			colorScheme.Style = Ui.Rendering.ColorHelper.ResolveVisualStyle(Ui.Rendering.VisualStyle.Office2007Blue);
			// The field is set directly to match the scheme, so ResetStyle finds no change and
			// does not resolve the style again.
			style = Ui.Rendering.VisualStyle.Office2007Blue;

			// Update control based on text changes
			this.TextChanged += new EventHandler(this.OnTextChanged);

			// Set default property values
			ResetImage();
			ResetStyle();
			ResetDirection();
			ResetTextImageLayout();
			ResetBehavior();
			ResetPushed();
			// Turns the styled base on, so the themed background paints unless BackColor is later
			// given a solid color.
			ResetBackColor();
			ResetDrawBackground();
			ResetTextHorizontalAlignment();
			ResetTextVerticalAlignment();
			ResetAlwaysEnabled();
			ResetAlwaysBordered();
			ResetGradientOffice2003();
			ResetGradientIde2005();
		}
		
		/// <summary>
		/// Clearing Image drops the reference held in the wrapper; the Image object itself is not
		/// disposed here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Release the graphics objects.
				if (this.Image != null)
					this.Image = null;
				
				colorScheme.Dispose();
			}
			
			// Call the base class dispose so that we get the event.
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Feeds the color to the scheme. Only Color.Transparent keeps the styled background on, so
		/// setting BackColor to Color.Red makes OnPaintBackground fall back to the plain base fill.
		/// </summary>
		public new System.Drawing.Color BackColor
		{
			get{ return base.BackColor; }
			set
			{
				base.BackColor = value;
				colorScheme.SetBaseColor(value);
				colorScheme.StyledBaseEnabled = (value == Color.Transparent);
			}
		}

		/// <summary>
		/// base.ResetBackColor does not pass through the setter above, so the styled background is
		/// switched back on explicitly.
		/// </summary>
		public new void ResetBackColor()
		{
			base.ResetBackColor();
			colorScheme.StyledBaseEnabled = true;
		}
		
		[Category("Appearance")]
		[Description("When true the first character after an ampersand will be used as a mnemonic.")]
		[DefaultValue(true)]
		public bool MnemonicEnabled
		{
			get{ return mnemonicEnabled; }
			set{ mnemonicEnabled = value; }
		}

		[Category("Behavior")]
		[Description("The dialog-box result produced in a modal form by clicking the button.")]
		[DefaultValue(typeof(System.Windows.Forms.DialogResult), "None")]
		public System.Windows.Forms.DialogResult DialogResult
		{
			get{ return dialogResult; }
			set{ dialogResult = value; }
		}
		
		/// <summary>
		/// An IButtonControl member. The button paints the same whether or not it is the form's
		/// default button.
		/// </summary>
		public void NotifyDefault(bool value)
		{
			// Shouldnt do anything
		}

		[Category("Appearance")]
		[Description("Specifies the image to associate with button.")]
		[DefaultValue(null)]
		public System.Drawing.Image Image
		{
			get{ return image.Image; }
			set
			{
				// Compared by reference with the wrapper's current image; a redraw is requested
				// only on a change.
				if (image.Image != value)
				{
					image.Image = value;
					Invalidate();
				}
			}
		}
		public void ResetImage()
		{
			Image = null;
		}

		[Category("Appearance")]
		[Description("Indicates which visual style to draw with.")]
		[DefaultValue(typeof(Ui.Rendering.VisualStyle), "Office2007Blue")]
		public Ui.Rendering.VisualStyle Style
		{
			get{ return style; }
			set
			{
				if (style != value)
				{
					style = value;
					// Only the resolved style goes to the scheme, and both paint methods branch on
					// that resolved value, not on style.
					colorScheme.Style = Ui.Rendering.ColorHelper.ResolveVisualStyle(value);
					Invalidate();
				}
			}
		}
		public void ResetStyle()
		{
			Style = Ui.Rendering.VisualStyle.Office2007Blue;
		}

		[Category("Appearance")]
		[Description("Determines which direction text is drawn in.")]
		[DefaultValue(typeof(Ui.Rendering.Orientation2), "Horizontal")]
		public Ui.Rendering.Orientation2 Direction
		{
			get{ return direction; }
			set
			{
				if (direction != value)
				{
					direction = value;
					Invalidate();
				}
			}
		}
		public void ResetDirection()
		{
			Direction = Ui.Rendering.Orientation2.Horizontal;
		}

		[Category("Appearance")]
		[Description("Determines where text is drawn relative to any image.")]
		[DefaultValue(typeof(Ui.Rendering.Edge), "Right")]
		public Edge TextImageLayout
		{
			get{ return textImageLayout; }
			set
			{
				if (textImageLayout != value)
				{
					textImageLayout = value;
					Invalidate();
				}
			}
		}
		public void ResetTextImageLayout()
		{
			TextImageLayout = Ui.Rendering.Edge.Right;
		}

		[Category("Appearance")]
		[Description("Determines the horizontal text line alignment.")]
		[DefaultValue(typeof(System.Drawing.StringAlignment), "Center")]
		public StringAlignment TextHorizontalAlignment
		{
			get{ return textHorizontalAlignment; }
			set
			{
				if (textHorizontalAlignment != value)
				{
					textHorizontalAlignment = value;
					Invalidate();
				}
			}
		}
		public void ResetTextHorizontalAlignment()
		{
			TextHorizontalAlignment = StringAlignment.Center;
		}

		[Category("Appearance")]
		[Description("Determines the vertical text line alignment.")]
		[DefaultValue(typeof(System.Drawing.StringAlignment), "Center")]
		public StringAlignment TextVerticalAlignment
		{
			get{ return textVerticalAlignment; }
			set
			{
				if (textVerticalAlignment != value)
				{
					textVerticalAlignment = value;
					Invalidate();
				}
			}
		}
		public void ResetTextVerticalAlignment()
		{
			TextVerticalAlignment = StringAlignment.Center;
		}
		
		[Category("Behavior")]
		[Description("Determine how the button operates.")]
		[DefaultValue(typeof(Ui.Rendering.ButtonType), "PushButton")]
		public Ui.Rendering.ButtonType Behavior
		{
			get{ return behavior; }
			set
			{
				if (behavior != value)
				{
					behavior = value;
					Invalidate();
				}
			}
		}
		public void ResetBehavior()
		{
			Behavior = Ui.Rendering.ButtonType.PushButton;
		}

		[Category("Behavior")]
		[Description("Indicates if the button is pushed or not.")]
		[DefaultValue(false)]
		public bool Pushed
		{
			get{ return pushed; }
			set
			{
				if (pushed != value)
				{
					pushed = value;
					Invalidate();
				}
			}
		}
		public void ResetPushed()
		{
			Pushed = false;
		}

		/// <summary>
		/// Hidden from the designer; passed unchanged to MenuPainter along with the image.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		public System.Drawing.Imaging.ImageAttributes ImageAttributes
		{
			get{ return this.imageAttributes; }
			set
			{
				if (imageAttributes != value)
				{
					imageAttributes = value;
					Invalidate();
				}
			}
		}
		public void ResetImageAttributes()
		{
			ImageAttributes = null;
		}

		[Category("Appearance")]
		[Description("Indicates if the IDE style should raise the image.")]
		[DefaultValue(false)]
		public bool RaiseImage
		{
			get{ return raiseImage; }
			set
			{
				if (raiseImage != value)
				{
					raiseImage = value;
					Invalidate();
				}
			}
		}
		public void ResetRaiseImage()
		{
			RaiseImage = false;
		}

		[Category("Appearance")]
		[Description("Indicates if the button should always drawn in enabled state.")]
		[DefaultValue(false)]
		public bool AlwaysEnabled
		{
			get{ return alwaysEnabled; }
			set
			{
				if (alwaysEnabled != value)
				{
					alwaysEnabled = value;
					Invalidate();
				}
			}
		}
		public void ResetAlwaysEnabled()
		{
			AlwaysEnabled = false;
		}

		[Category("Appearance")]
		[Description("Indicates if the button should always have a border drawn.")]
		[DefaultValue(false)]
		public bool AlwaysBordered
		{
			get{ return alwaysBordered; }
			set
			{
				if (alwaysBordered != value)
				{
					alwaysBordered = value;
					Invalidate();
				}
			}
		}
		public void ResetAlwaysBordered()
		{
			AlwaysBordered = false;
		}
		
		[Category("Appearance")]
		[Description("Indicates if the background should be drawn.")]
		[DefaultValue(true)]
		public bool DrawBackground
		{
			get{ return drawBackground; }
			set
			{
				if (drawBackground != value)
				{
					drawBackground = value;
					Invalidate();
				}
			}
		}
		public void ResetDrawBackground()
		{
			DrawBackground = true;
		}

		[Category("Appearance")]
		[Description("Should the background be drawn with a gradient when using Office2003 style.")]
		[DefaultValue(false)]
		public bool GradientOffice2003
		{
			get{ return gradientOffice2003; }
			set
			{
				if (gradientOffice2003 != value)
				{
					gradientOffice2003 = value;
					Invalidate();
				}
			}
		}
		public void ResetGradientOffice2003()
		{
			GradientOffice2003 = false;
		}

		[Category("Appearance")]
		[Description("Should the background be drawn with a gradient when using IDE2005 style.")]
		[DefaultValue(false)]
		public bool GradientIde2005
		{
			get{ return gradientIde2005; }
			set
			{
				if (gradientIde2005 != value)
				{
					gradientIde2005 = value;
					Invalidate();
				}
			}
		}
		public void ResetGradientIde2005()
		{
			GradientIde2005 = false;
		}

		// Implements the IButtonControl property and is passed to the base Form class
		public void PerformClick()
		{
			// Goes through OnClick, so a Themed button toggles Pushed however the click arrived.
			OnClick(EventArgs.Empty);
		}
				
		/// <summary>
		/// Clears all press and hover tracking and releases capture. Refresh then repaints
		/// immediately, so the Normal state shows before this method returns.
		/// </summary>
		public void ResetState()
		{
			mouseOver = false;
			mouseCapture = false;
			mouseButton = MouseButtons.None;
			Capture = false;
			Refresh();
		}

		/// <summary>
		/// Returns false when this button is hidden or disabled; ProcessMnemonic then ignores the
		/// key.
		/// </summary>
		protected bool IsVisibleAndEnabled()
		{
			for (System.Windows.Forms.Control control = this; control != null; control = control.Parent)
			{
				if (!this.Visible || !this.Enabled)
				{
					return false;
				}
			}
			return true;
		}

		// Invoked when ALT+mnemonic pressed
		protected override bool ProcessMnemonic(char charCode)
		{
			// Acts only when mnemonics are on and the key matches the character after an ampersand
			// in Text. With Text "&Save", Alt+S clicks the button and returns true, so the key is
			// consumed.
			if (MnemonicEnabled && IsVisibleAndEnabled() && System.Windows.Forms.Control.IsMnemonic(charCode, this.Text))
			{
				this.PerformClick();
				return true;
			}

			return base.ProcessMnemonic(charCode);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Only a left press starts tracking, and a second press while tracking is ignored.
			// mouseOver is forced true so the first repaint shows Pressed.
			if (!mouseCapture && (e.Button == MouseButtons.Left))
			{
				// Button is now pressed
				mouseOver = true;
				mouseCapture = true;
				mouseButton = e.Button;

				Refresh();
			}
			
			base.OnMouseDown (e);
		}

		/// <summary>
		/// A release of the tracked button raises Click only if the pointer is still over the
		/// control: pressing, dragging off and releasing gives no Click. A release of any other
		/// button sets Capture instead.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Was a mouse down event relating to this button
			if (e.Button == mouseButton)
			{
				// Is the mouse up over the button or also being captured?
				if (mouseOver)
					// Generate click event
					this.PerformClick();
				
				// Mouse is now up
				mouseOver = false;
				mouseCapture = false;
				
				Refresh();
			}
			else
				Capture = true;

			base.OnMouseUp (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Is the mouse in our client area?
			Point pos = new Point(e.X, e.Y);
			// Repaints only when the pointer crosses the client edge, not on every move.
			bool trackin = this.ClientRectangle.Contains(pos);
			
			// Should the button be updated to reflect state change?
			if (trackin != mouseOver)
			{
				mouseOver = trackin;
				Refresh();
			}
			
			base.OnMouseMove (e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// Mouse over button
			mouseOver = true;
			Refresh();
			
			base.OnMouseEnter (e);
		}

		/// <summary>
		/// Clears hover even in the middle of a press; if the press is still captured, the repaint
		/// shows HotTrack rather than Pressed.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			// Mouse not over button
			mouseOver = false;
			Refresh();

			base.OnMouseLeave (e);
		}

		/// <summary>
		/// Rebuilds the scheme from the current BackColor and the new highlight color before
		/// repainting.
		/// </summary>
		protected override void OnSystemColorsChanged(EventArgs e)
		{
			colorScheme.SetBaseColor(BackColor);
			colorScheme.SetAccentColor(SystemColors.Highlight);
		
			// Force a redraw
			Refresh();
			
			base.OnSystemColorsChanged (e);
		}
		
		/// <summary>
		/// The styled fill needs DrawBackground on and the scheme's styled base enabled. MenuItem
		/// and IDE2005 each use their own gradient flag, and the three Office2007 styles use a
		/// style-specific fill. Every other case, including a solid BackColor, falls back to base
		/// painting.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			// Do we need to draw the background?
			if (drawBackground && colorScheme.StyledBaseEnabled && colorScheme.Style == VisualStyle.MenuItem)
			{
				Ui.Rendering.MenuPainter.DrawBackground(pe.Graphics, this, colorScheme.StyledBaseColor, colorScheme.StyledLightColor, colorScheme.StyledShadowColor, gradientOffice2003);
			}
			else if (drawBackground && colorScheme.StyledBaseEnabled && colorScheme.Style == VisualStyle.IDE2005)
			{
				Ui.Rendering.MenuPainter.DrawBackground(pe.Graphics, this, colorScheme.StyledBaseColor, colorScheme.StyledLightColor, colorScheme.StyledShadowColor, gradientIde2005);
			}
			else if (drawBackground && colorScheme.StyledBaseEnabled)
			{
				switch(colorScheme.Style)
				{
				case VisualStyle.Office2007Black:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Blue:
					Ui.Rendering.MenuPainter.DrawBackground(pe.Graphics, this, colorScheme.Style, ClientRectangle);
					break;
				default:
					base.OnPaintBackground(pe);
					break;
				}
			}
			else
				// Perform normal painting
				base.OnPaintBackground(pe);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Calculate state of button
			Ui.Rendering.ButtonState state;
			
			// Pressed needs both hover and capture. Capture alone (pointer dragged off) shows
			// HotTrack, hover alone also shows HotTrack, and neither shows Normal.
			if (mouseOver)
			{
				if (mouseCapture)
					state = Ui.Rendering.ButtonState.Pressed;
				else
					state = Ui.Rendering.ButtonState.HotTrack;
			}
			else
			{
				if (mouseCapture)
					state = Ui.Rendering.ButtonState.HotTrack;
				else
					state = Ui.Rendering.ButtonState.Normal;
			}

			// Get renderer to display button correctly
			Ui.Rendering.MenuPainter.DrawMenuItem(e.Graphics,
								   colorScheme.Style,
								   direction,
								   ClientRectangle,
								   state,
								   (alwaysEnabled || Enabled),
								   textImageLayout,
								   Font,
								   ForeColor,
								   colorScheme.StyledBaseColor,
								   Text,
								   image,
								   imageAttributes,
								   colorScheme.StyledAccentLight,
								   colorScheme.StyledAccentLightAlt,
								   colorScheme.StyledAccentMid,
								   colorScheme.StyledAccentMidAlt,
								   colorScheme.StyledAccentDark,
								   colorScheme.StyledAccentDarkAlt,
								   colorScheme.StyledAccentNeutral, 
								   behavior,
								   pushed,
								   raiseImage,
								   alwaysBordered,
								   textHorizontalAlignment,
								   textVerticalAlignment);
			
			// Called after the painter, so Paint handlers draw on top of the button.
			base.OnPaint (e);
		}

		/// <summary>
		/// Pushed flips before base.OnClick, so Click handlers on a Themed button already see the
		/// new state.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			// Do we need to pressed or release the button?
			if (behavior == Ui.Rendering.ButtonType.Themed)
				Pushed = !Pushed;

			base.OnClick (e);
		}

		/// <summary>
		/// Hooked to this control's own TextChanged in the constructor, so any text change repaints
		/// the button.
		/// </summary>
		private void OnTextChanged(object sender, System.EventArgs e)
		{
			this.Invalidate();
		}
	}
}
