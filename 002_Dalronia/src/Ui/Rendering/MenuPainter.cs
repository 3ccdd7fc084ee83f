/*
 * Paints menu items, buttons, grip handles and form-wide gradient backgrounds with GDI+, choosing
 * the look from a VisualStyle value and a ButtonState. Every member is static, and the only shared
 * state is a set of images that the static constructor loads once. DrawMenuItem and DrawButton
 * each run three passes in a fixed order: background, then image and text, then border, so the
 * border is painted last and sits over the fill. The image-and-text pass splits the item rectangle
 * with RotateRect and FindImageRect, then hands each part to DrawItemImage, which centers images
 * through DrawImageCentered, and to DrawItemText. The color helpers derive gradient, shadow and
 * light colors from a base color, either from system colors or by blending.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Ui.Controls;

namespace Ui.Rendering
{
	/// <summary>
	/// Holds no instance state. Callers pass every color, font, state and rectangle on each call.
	/// The style switches ignore any VisualStyle value they do not list, so an unlisted style
	/// paints nothing in that pass.
	/// </summary>
	public class MenuPainter
	{
		// Images used when drawing menu items
		private static StyledImage _menuCheckMarkImage;
		private static StyledImage _menuRadioCheckMarkImage;
		private static StyledImage _menuSubMenuMarkImage;

		/// <summary>
		/// Runs once, before any static member is first used. It fills the image fields from
		/// bitmaps embedded in the assembly, each looked up by its full resource name relative to
		/// the MenuPainter type. CheckMarkSize reads _menuCheckMarkImage, so it depends on this
		/// constructor.
		/// </summary>
		static MenuPainter()
		{
			// Create instances of commonly used resources
			Bitmap checkMarkImage      = ResourceLoader.LoadBitmap(typeof(MenuPainter), "Crownwood.DotNetMagic.Resources.MenuCheckMark.bmp", new Point(0, 0));
			Bitmap radioCheckMarkImage = ResourceLoader.LoadBitmap(typeof(MenuPainter), "Crownwood.DotNetMagic.Resources.MenuRadioCheckMark.bmp", new Point(0, 0));
			Bitmap subMenuMarkImage    = ResourceLoader.LoadBitmap(typeof(MenuPainter), "Crownwood.DotNetMagic.Resources.MenuSubMenuMark.bmp", new Point(0, 0));

			// Create image and offset items
			_menuCheckMarkImage       = new StyledImage(checkMarkImage);
			_menuRadioCheckMarkImage  = new StyledImage(radioCheckMarkImage);
			_menuSubMenuMarkImage     = new StyledImage(subMenuMarkImage);
		}

		/// <summary>
		/// Paints one complete menu item in three passes. The fill goes first so the image and text
		/// land on top of it, and the border goes last so nothing overwrites it. All three passes
		/// receive the same rect; the border pass shrinks it by one pixel itself.
		/// </summary>
		public static void DrawMenuItem(Graphics g, 
										VisualStyle style, 
										Orientation2 orientation,
										Rectangle rect,
										ButtonState state,
										bool enabled,
										Edge imageEdge,
										Font textFont, 
										Color textColor,
										Color backColor,
										string buttonText,
										StyledImage buttonImage, 
										ImageAttributes buttonAttr,
										Color backPressed,
										Color backPressedB,
										Color backTracked,
										Color backTrackedB,
										Color backSelected,
										Color backSelectedB,
										Color borderTracked,
										ButtonType buttonType,
										bool schemeEnabled,
										bool isSelected,
										bool drawBorder,
										StringAlignment horizontalText,
										StringAlignment verticalText)
		{
			MenuPainter.DrawItemBackground(g, style, orientation, rect, state, backColor,
										   backPressed, backPressedB, 
										   backTracked, backTrackedB, 
										   backSelected, backSelectedB, 
										   borderTracked, buttonType, schemeEnabled);
			MenuPainter.DrawItemImageAndText(g, style, orientation, rect, state, enabled, imageEdge, textFont, textColor, backColor,
											 buttonText, buttonImage, buttonAttr, isSelected, horizontalText, verticalText, schemeEnabled);
			MenuPainter.DrawItemBorder(g, style, orientation, rect, state, backColor,
									   backPressed, backPressedB, 
									   backTracked, backTrackedB, 
									   backSelected, backSelectedB, 
									   borderTracked, buttonType, schemeEnabled, drawBorder);
		}

		/// <summary>
		/// Fills the item rectangle according to style, state and whether a themed scheme is
		/// active. For Button2, a themed, scheme-enabled item in the Normal state gets a 50 percent
		/// hatch of backColor and a lighter tint of it. Every other Button2 case gets a solid fill.
		/// </summary>
		public static void DrawItemBackground(Graphics g,
											  VisualStyle style, 
											  Orientation2 orientation,
											  Rectangle rect,
											  ButtonState state,
											  Color backColor,
											  Color backPressed,
											  Color backPressedB,
											  Color backTracked,
											  Color backTrackedB,
											  Color backSelected, 
											  Color backSelectedB,
											  Color borderTracked,
											  ButtonType buttonType,
											  bool schemeEnabled)
		{
			switch(style)
			{
				case VisualStyle.Button2:
					if ((buttonType == ButtonType.Themed) && schemeEnabled && (state == ButtonState.Normal))
					{
						// Create a brush for filling background
						using (HatchBrush backBrush2 = new HatchBrush(HatchStyle.Percent50, backColor, ControlPaint.Light(backColor)))
							g.FillRectangle(backBrush2, rect);
					}
					else
					{
						// Create a brush for filling background
						using (SolidBrush backBrush = new SolidBrush(backColor)) 
							g.FillRectangle(backBrush, rect);
					}
					break;
				case VisualStyle.MenuItem:
				case VisualStyle.IDE2005:
					// Horizontal items get a 90 degree gradient, which runs top to bottom.
					// Vertical items get a 0 degree gradient, which runs left to right.
					float angle = (orientation == Orientation2.Horizontal ? 90 : 0);

					// Nothing to fill for an empty area
					if ((rect.Width <= 0) || (rect.Height <= 0))
						break;

					// With a themed scheme, every listed state gets a gradient: Normal uses the
					// selected pair, and HotTrack, Pressed and Open use the pressed pair. Without
					// a scheme, Normal stays unfilled, HotTrack and Open use the tracked pair, and
					// only Pressed uses the pressed pair.
					if ((buttonType == ButtonType.Themed) && schemeEnabled)
					{
						switch(state)
						{
							case ButtonState.Normal:
								using (Brush backBrush = new LinearGradientBrush(rect, backSelected, backSelectedB, angle))
									g.FillRectangle(backBrush, rect);
								break;
							case ButtonState.HotTrack:
							case ButtonState.Pressed:
							case ButtonState.Open:
								using (Brush backBrush = new LinearGradientBrush(rect, backPressed, backPressedB, angle))
									g.FillRectangle(backBrush, rect);
								break;
						}
					}
					else
					{
						switch(state)
						{
							case ButtonState.Normal:
								// No background for normal items
								break;
							case ButtonState.HotTrack:
							case ButtonState.Open:
								using (Brush backBrush = new LinearGradientBrush(rect, backTracked, backTrackedB, angle))
									g.FillRectangle(backBrush, rect);
								break;
							case ButtonState.Pressed:
								using (Brush backBrush = new LinearGradientBrush(rect, backPressed, backPressedB, angle))
									g.FillRectangle(backBrush, rect);
								break;
						}
					}
					break;
				case VisualStyle.Office2007Blue:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Black:
					// Office 2007 styles hand the whole fill to ItemPainter, passing true as its
					// last argument, but only for a non-empty rectangle.
					if ((rect.Width > 0) && (rect.Height > 0))
						ItemPainter.DrawItemBackground(g, style, orientation, rect, state, buttonType, schemeEnabled, true);
					break;
			}
		}

		/// <summary>
		/// Lays out an optional image and optional text inside rect and draws them. When only one
		/// is present, it gets the whole rectangle. When both are present, the method measures the
		/// text and works out how much room the pair needs along the axis that separates them. If
		/// the rectangle is no longer than the image, it draws the image alone; otherwise it splits
		/// the spare space into three equal gaps and places the image and text with RotateRect and
		/// FindImageRect.
		/// </summary>
		public static void DrawItemImageAndText(Graphics g,
												VisualStyle style,
												Orientation2 orientation,
												Rectangle rect,
												ButtonState state,
												bool enabled,
												Edge imageEdge,
												Font textFont,
												Color textColor,
												Color backColor,
												string text,
												StyledImage image,
												ImageAttributes imageAttr,
												bool isSelected,
												StringAlignment horizontal,
												StringAlignment vertical,
												bool schemeEnabled)
		{
			// Without an image there is only text to draw
			if ((image == null) || (image.Image == null))
			{
				// A StyledImage whose Image is null counts as no image, so the text takes the
				// whole rectangle.
				DrawItemText(g, style, orientation, state, enabled, rect, textFont, textColor, backColor, horizontal, vertical, text, schemeEnabled);
				return;
			}

			// Without text there is only the image to draw
			if ((text == null) || (text.Length == 0))
			{
				DrawItemImage(g, style, state, enabled, rect, backColor, image, imageAttr, isSelected);
				return;
			}

			Size textSize = MeasureStringSize(g, textFont, text);

			int available = 0;
			int required = 0;
			int imageLength = 0;

			// available is the rectangle's length along the axis shared by image and text.
			// required is the padded image plus the text along that axis, and imageLength is the
			// padded image alone. In a vertical orientation the text runs top to bottom, so for
			// the Left and Right edges its width is counted against the rectangle's height. If
			// imageEdge is none of the four edges, all three values stay zero and the image-only
			// path below is taken.
			if (orientation == Orientation2.Horizontal)
			{
				switch(imageEdge)
				{
					case Edge.Left:
					case Edge.Right:
						available = rect.Width;
						required = image.GetPaddedSize(style).Width + textSize.Width;
						imageLength = image.GetPaddedSize(style).Width;
						break;
					case Edge.Top:
					case Edge.Bottom:
						available = rect.Height;
						required = image.GetPaddedSize(style).Height + textSize.Height;
						imageLength = image.GetPaddedSize(style).Height;
						break;
				}
			}
			else
			{
				switch(imageEdge)
				{
					case Edge.Left:
					case Edge.Right:
						available = rect.Height;
						required = image.GetPaddedSize(style).Height + textSize.Width;
						imageLength = image.GetPaddedSize(style).Width;
						break;
					case Edge.Top:
					case Edge.Bottom:
						available = rect.Width;
						required = image.GetPaddedSize(style).Width + textSize.Height;
						imageLength = image.GetPaddedSize(style).Height;
						break;
				}
			}

			// Only room for the image
			if (available <= imageLength)
			{
				// A rectangle no longer than the image leaves no room for text, so the text is
				// dropped rather than squeezed.
				DrawItemImage(g, style, state, enabled, rect, backColor, image, imageAttr, isSelected);
				return;
			}

			// Spread any spare space around the image and text
			int indent = 0;
			// Three gaps surround the pair: before the image, between image and text, and after
			// the text. For example, available 100 with a 20 pixel padded image and 50 pixel text
			// gives required 70 and indent (100 - 70) / 3 = 10. Integer division can leave up to
			// two pixels unassigned. When the pair does not fit, indent stays 0 and the text
			// rectangle comes out narrower than the text, which DrawItemText then trims.
			if (available > required)
				indent = (available - required) / 3;

			// The image is placed first, and its rectangle then fixes where the text goes.
			// FindImageRect returns the space left beside imageRect, and that space is used as the
			// text rectangle.
			Rectangle imageRect = RotateRect(rect, image.GetPaddedSize(style), imageEdge, orientation, indent);
			DrawItemImage(g, style, state, enabled, imageRect, backColor, image, imageAttr, isSelected);
			Rectangle textRect = FindImageRect(rect, imageRect, imageEdge, orientation, indent);
			DrawItemText(g, style, orientation, state, enabled, textRect, textFont, textColor, backColor, horizontal, vertical, text, schemeEnabled);
		}

		/// <summary>
		/// Outlines the item according to style and state. A themed, scheme-enabled Button2 item
		/// always gets a sunken edge. Otherwise, Normal gets a flat solid line only when drawBorder
		/// is set, HotTrack and Open get a raised edge, and Pressed gets a sunken one.
		/// </summary>
		public static void DrawItemBorder(Graphics g, 
										  VisualStyle style, 
										  Orientation2 orientation,
										  Rectangle rect,
										  ButtonState state,
										  Color backColor,
										  Color backPressed,
										  Color backPressedB,
										  Color backTracked,
										  Color backTrackedB,
										  Color backSelected, 
										  Color backSelectedB,
										  Color borderTracked,
										  ButtonType buttonType,
										  bool schemeEnabled,
										  bool drawBorder)
		{
			// Find the borders rectangle by taking 1 of all sides
			Rectangle localRect = new Rectangle(rect.Left, rect.Top, 
											    rect.Width-1, 
											    rect.Height-1);

			// A one-pixel GDI+ pen draws a rectangle's right and bottom edges at Left + Width and
			// Top + Height, so the shrunk localRect keeps the outline inside rect. The raised and
			// sunken helpers also draw on Right and Bottom, so they need the same shrink.
			switch(style)
			{
				case VisualStyle.Button2:
					if ((buttonType == ButtonType.Themed) && schemeEnabled)
					{
						DrawSunkenBorder(g, localRect, backColor);
						break;
					}

					switch(state)
					{
						case ButtonState.Normal:
							if (drawBorder)
								ControlPaint.DrawBorder(g, localRect, ControlPaint.Light(ControlPaint.Dark(backColor)), ButtonBorderStyle.Solid);
							break;
						case ButtonState.HotTrack:
						case ButtonState.Open:
							DrawRaisedBorder(g, localRect, backColor);
							break;
						case ButtonState.Pressed:
							DrawSunkenBorder(g, localRect, backColor);
							break;
					}
					break;
				case VisualStyle.MenuItem:
				case VisualStyle.IDE2005:
					// With a themed scheme, the outline is drawn in borderTracked for every state,
					// including Normal, and drawBorder is ignored. Without a scheme, Normal
					// depends on drawBorder and the active states use borderTracked.
					if ((buttonType == ButtonType.Themed) && schemeEnabled)
					{
						using (Pen borderPen = new Pen(borderTracked))
							g.DrawRectangle(borderPen, localRect);
					}
					else
					{
						switch(state)
						{
							case ButtonState.Normal:
								if (drawBorder)
								{
									using (Pen darkPen = new Pen(ControlPaint.Light(ControlPaint.Dark(backColor))))
										g.DrawRectangle(darkPen, localRect);
								}
								break;
							case ButtonState.HotTrack:
							case ButtonState.Pressed:
							case ButtonState.Open:
								using (Pen borderPen = new Pen(borderTracked))
									g.DrawRectangle(borderPen, localRect);
								break;
						}
					}
					break;
				case VisualStyle.Office2007Blue:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Black:
					// Office 2007 styles draw a border only for a flat, Normal item with
					// drawBorder set, and they pass the full rect rather than localRect.
					if (drawBorder && (buttonType == ButtonType.Flat) && (state == ButtonState.Normal))
						ItemPainter.DrawBorder(g, style, rect);
					break;
			}
		}

		/// <summary>
		/// Draws text on a single line, aligned by the two StringAlignment values and ended with an
		/// ellipsis when it overflows. With HotkeyPrefix.Show, an ampersand is not printed but
		/// underlines the character after it.
		/// </summary>
		public static void DrawItemText(Graphics g, 
										VisualStyle style, 
										Orientation2 orientation,
										ButtonState state,
										bool enabled,
										Rectangle rect,
										Font textFont,
										Color textColor,
										Color backColor,
										StringAlignment horizontal,
										StringAlignment vertical,
										string text,
										bool schemeEnabled)
		{
			using (StringFormat format = new StringFormat()) 
			{
				// No text wrapping in buttons 
			    format.FormatFlags = StringFormatFlags.NoWrap;

				format.Alignment = horizontal;
				format.LineAlignment = vertical;
				format.Trimming = StringTrimming.EllipsisCharacter;

				// Look for the HotKeyPrefix symbol and allow underlining
				format.HotkeyPrefix = HotkeyPrefix.Show;

				// Text runs vertically for a vertical orientation
				if (orientation == Orientation2.Vertical)
					format.FormatFlags |= StringFormatFlags.DirectionVertical;

				// Enabled text is drawn once in a computed color. The one-pixel press shift below
				// applies only when style equals the zero value of VisualStyle. Because rect is a
				// value copy, the shift stays local to this call.
				if (enabled)
				{
					// Find correct text color to use
					Color fontColor;
					// Office 2007 styles in the Normal state without a scheme take their text
					// color from StyleColors instead of textColor. Every other enabled case uses
					// textColor.
					switch(style)
					{
						case VisualStyle.Office2007Blue:
						case VisualStyle.Office2007Silver:
						case VisualStyle.Office2007Black:
							if ((state == ButtonState.Normal) && !schemeEnabled)
								fontColor = StyleColors.GetColor(style, StyleColor.Light);
							else
								fontColor = textColor;
							break;
						default:
							fontColor = textColor;
							break;
					}

					// Pressing makes text shift down and to the right
					if ((style == default(VisualStyle)) && (state == ButtonState.Pressed))
						rect.Offset(1, 1);

					// Create a text brush in the chosen foreground color
					using (SolidBrush textBrush = new SolidBrush(fontColor))
						g.DrawString(text, textFont, textBrush, rect, format);
				}
				else
				{
					// Disabled Button2 text is drawn twice: first a white copy one pixel down and
					// right, then GrayText at the true position, which leaves a white edge below
					// and to the right of each stroke. The other listed styles draw only the
					// GrayText pass. An unlisted style draws no disabled text at all.
					switch(style)
					{
						case VisualStyle.Button2:
							Rectangle textRect = rect;
							textRect.Offset(1, 1);
							g.DrawString(text, textFont, Brushes.White, textRect, format);
							using(SolidBrush disableBrush = new SolidBrush(SystemColors.GrayText))
								g.DrawString(text, textFont, disableBrush, rect, format);
							break;
						case VisualStyle.MenuItem:
						case VisualStyle.IDE2005:
						case VisualStyle.Office2007Blue:
						case VisualStyle.Office2007Silver:
						case VisualStyle.Office2007Black:
							using(SolidBrush disableBrush = new SolidBrush(SystemColors.GrayText))
								g.DrawString(text, textFont, disableBrush, rect, format);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Draws the image centered in rect. buttonImage must not be null, because its members are
		/// read without a check. A null Image or a null disabled image is tolerated, because
		/// DrawImageCentered skips null images.
		/// </summary>
		public static void DrawItemImage(Graphics g, 
										 VisualStyle style, 
										 ButtonState state,
										 bool enabled,
										 Rectangle rect,
										 Color backColor, 
										 StyledImage buttonImage,
										 ImageAttributes buttonAttr,
										 bool isSelected)
		{
			switch(style)
			{
				case VisualStyle.Button2:
					// A disabled Button2 image is drawn as a white copy offset one pixel down and
					// right, then the disabled version built from backColor is drawn at the normal
					// position. This is the same embossed effect DrawItemText uses for disabled
					// text.
					if (!enabled)
					{
						Rectangle localRect = new Rectangle(rect.Left+1, rect.Top+1, 
														    rect.Width-1, rect.Height-1);
						
						DrawImageCentered(g, localRect, buttonImage.ImageSize, buttonImage.WhiteTransparent, buttonAttr);
						DrawImageCentered(g, rect, buttonImage.ImageSize, buttonImage.GetDisabledImage(backColor), buttonAttr);
					}
					else
					{
						switch(state)
						{
							case ButtonState.Normal:
							case ButtonState.HotTrack:
							case ButtonState.Open:
								DrawImageCentered(g, rect, buttonImage.ImageSize, buttonImage.Image, buttonAttr);
								break;
							case ButtonState.Pressed:
								// Pressed image is shifted down and to the right
								Rectangle pressedRect = new Rectangle(rect.Left+1, rect.Top+1, 
																	  rect.Width-1, rect.Height-1);
								DrawImageCentered(g, pressedRect, buttonImage.ImageSize, buttonImage.Image, buttonAttr);
								break;
						}
					}
					break;
				case VisualStyle.MenuItem:
				case VisualStyle.IDE2005:
				case VisualStyle.Office2007Blue:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Black:
					// The remaining styles swap in the disabled image when disabled, and draw the
					// plain image in every enabled state.
					if (!enabled)
						DrawImageCentered(g, rect, buttonImage.ImageSize, buttonImage.GetDisabledImage(backColor), buttonAttr);
					else
					{
						switch(state)
						{
							case ButtonState.Normal:
							case ButtonState.HotTrack:
							case ButtonState.Pressed:
							case ButtonState.Open:
								DrawImageCentered(g, rect, buttonImage.ImageSize, buttonImage.Image, buttonAttr);
								break;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Draws image at imageSize, centered in rect, when it fits. Otherwise, each dimension that
		/// is too large is clamped to rect and pinned to that edge, while the other axis stays
		/// centered. For example, rect 16 by 30 and a 20 by 20 image give x = 0, width 16 and y =
		/// (30 - 20) / 2 = 5, so the image is squeezed into 16 by 20. A null image draws nothing.
		/// </summary>
		public static void DrawImageCentered(Graphics g,
											 Rectangle rect,
											 Size imageSize,
											 Image image,
											 ImageAttributes imageAttr)
		{
			if (image != null)
			{
				int x = (rect.Width - imageSize.Width) / 2;
				int y = (rect.Height - imageSize.Height) / 2;

				if ((rect.Width >= imageSize.Width) && (rect.Height >= imageSize.Height))
				{
					Rectangle drawRect = new Rectangle(rect.Left + x, rect.Top + y, imageSize.Width, imageSize.Height);

					// In the fitting case, the source rectangle is imageSize pixels from the
					// image's top-left corner, so nothing is scaled when imageSize matches the
					// bitmap. imageAttr, when given, is applied during the copy.
					if (imageAttr != null)
						g.DrawImage(image, drawRect, 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, imageAttr);
					else
						g.DrawImage(image, drawRect, 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel);
				}
				else
				{
					// Shrink the image to fit inside the available space
					if (imageSize.Width > rect.Width)
					{
						x = 0;
						imageSize.Width = rect.Width;
					}

					if (imageSize.Height > rect.Height)
					{
						y = 0;
						imageSize.Height = rect.Height;
					}

					// Here the source is the image's full pixel size, so GDI+ scales the whole
					// picture into drawRect. imageSize is a value copy, so clamping it does not
					// change the caller's size.
					Rectangle drawRect = new Rectangle(rect.Left + x, rect.Top + y, imageSize.Width, imageSize.Height);

					if (imageAttr != null)
						g.DrawImage(image, drawRect, 0, 0, image.Size.Width, image.Size.Height, GraphicsUnit.Pixel, imageAttr);
					else
						g.DrawImage(image, drawRect, 0, 0, image.Size.Width, image.Size.Height, GraphicsUnit.Pixel);
				}
			}
		}

		/// <summary>
		/// Paints a button using the same three-pass order as DrawMenuItem. The image and text are
		/// always centered on both axes, with no image attributes, no selection and no themed
		/// scheme.
		/// </summary>
		public static void DrawButton(Graphics g, 
									  VisualStyle style, 
									  Orientation2 orientation,
									  Rectangle rect,
									  ButtonState state,
									  bool enabled,
									  Edge imageEdge,
									  Font textFont, 
									  Color textColor,
									  Color backColor,
									  string buttonText,
									  StyledImage buttonImage, 
									  Color backPressed,
									  Color backTracked,
									  Color backChecked,
									  Color borderTracked,
									  Color backOpen,
									  Color borderOpen,
									  Borders openBorders)
		{
			// Draw in correct order so that we end up with borders overlapping 
			MenuPainter.DrawButtonBackground(g, style, orientation, rect, state, backColor,
											 backPressed, backTracked, backChecked, borderTracked, backOpen);
			MenuPainter.DrawItemImageAndText(g, style, orientation, rect, state, enabled, imageEdge, textFont, textColor, backColor,
											 buttonText, buttonImage, null, false, StringAlignment.Center, StringAlignment.Center, false);
			MenuPainter.DrawButtonBorder(g, style, orientation, rect, state, backColor,
										 backPressed, backTracked, backChecked, borderTracked, borderOpen, openBorders);
		}

		/// <summary>
		/// Button2 fills with backColor in every state. MenuItem and IDE2005 use a solid fill, with
		/// no gradient, in the color that matches the state. Other styles leave the background
		/// untouched.
		/// </summary>
		public static void DrawButtonBackground(Graphics g,
												VisualStyle style, 
												Orientation2 orientation,
												Rectangle rect,
												ButtonState state,
												Color backColor,
												Color backPressed,
												Color backTracked,
												Color backChecked,
												Color borderTracked,
												Color backOpen)
		{
			switch(style)
			{
				case VisualStyle.Button2:
					using (SolidBrush backBrush = new SolidBrush(backColor))
						g.FillRectangle(backBrush, rect);
					break;
				case VisualStyle.MenuItem:
				case VisualStyle.IDE2005:
					switch(state)
					{
						case ButtonState.Normal:
							using (SolidBrush backBrush = new SolidBrush(backColor))
								g.FillRectangle(backBrush, rect);
							break;
						case ButtonState.HotTrack:
							using (SolidBrush backBrush = new SolidBrush(backTracked))
								g.FillRectangle(backBrush, rect);
							break;
						case ButtonState.Pressed:
							using (SolidBrush backBrush = new SolidBrush(backPressed))
								g.FillRectangle(backBrush, rect);
							break;
						case ButtonState.Open:
							using (SolidBrush backBrush = new SolidBrush(backOpen))
								g.FillRectangle(backBrush, rect);
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Outlines a button on the shrunk localRect, for the same pen reason as DrawItemBorder.
		/// Normal buttons get no border. Button2 shows HotTrack raised and Pressed or Open sunken.
		/// MenuItem and IDE2005 draw a borderTracked rectangle for HotTrack and Pressed.
		/// </summary>
		public static void DrawButtonBorder(Graphics g, 
											VisualStyle style, 
											Orientation2 orientation,
											Rectangle rect,
											ButtonState state,
											Color backColor,
											Color backPressed,
											Color backTracked,
											Color backChecked,
											Color borderTracked,
											Color borderOpen,
											Borders openBorders)
		{
			// Find the borders rectangle by taking 1 of all sides
			Rectangle localRect = new Rectangle(rect.Left, rect.Top, 
											    rect.Width-1, 
											    rect.Height-1);
			
			switch(style)
			{
				case VisualStyle.Button2:
					switch(state)
					{
						case ButtonState.Normal:
							// No border for normal items
							break;
						case ButtonState.HotTrack:
							DrawRaisedBorder(g, localRect, backColor);
							break;
						case ButtonState.Pressed:
						case ButtonState.Open:
							DrawSunkenBorder(g, localRect, backColor);
							break;
					}
					break;
				case VisualStyle.MenuItem:
				case VisualStyle.IDE2005:
					switch(state)
					{
						case ButtonState.Normal:
							// No border for normal items
							break;
						case ButtonState.HotTrack:
						case ButtonState.Pressed:
							using (Pen borderPen = new Pen(borderTracked))
								g.DrawRectangle(borderPen, localRect);
							break;
						// An Open button with openBorders None gets a full rectangle. Any other
						// value leaves out only the one side equal to openBorders and draws the
						// rest as separate lines. A value equal to none of the four sides draws
						// all four.
						case ButtonState.Open:
							if (openBorders == Borders.None)
							{
								using (Pen borderPen = new Pen(borderOpen))
									g.DrawRectangle(borderPen, localRect);
							}
							else
							{
								// Leave out the side that joins the opened item
								using (Pen borderPen = new Pen(borderOpen))
								{
									if (openBorders != Borders.Top)
										g.DrawLine(borderPen, localRect.Left, localRect.Top,
															  localRect.Right, localRect.Top);

									if (openBorders != Borders.Bottom)
										g.DrawLine(borderPen, localRect.Left, localRect.Bottom,
															  localRect.Right, localRect.Bottom);

									if (openBorders != Borders.Left)
										g.DrawLine(borderPen, localRect.Left, localRect.Top,
															  localRect.Left, localRect.Bottom);

									if (openBorders != Borders.Right)
										g.DrawLine(borderPen, localRect.Right, localRect.Top,
					                        				  localRect.Right, localRect.Bottom);
								}
							}
							break;
					}
					break;
			}
		}

		public static void MeasureItemSize(Graphics g,
										   VisualStyle style,
										   Rectangle rect,
										   ButtonState state,
										   bool enabled,
										   Font textFont,
										   string text,
										   Shortcut shortcut, 
										   bool showShortcut, 
										   bool showCheck,
										   bool showRadioCheck,
										   bool showSubMenu,
										   Size imageSize,
										   StyledImage buttonImage,
										   Color textColor,
										   Color backColor,
										   Color backPressed,
										   Color backTracked,
										   Color backChecked,
										   Color borderTracked,
										   Color backOpen,
										   Color borderOpen)
		{
		}

		/// <summary>
		/// Draws a grip as short lines through the middle of rect: vertical lines for a horizontal
		/// orientation, horizontal lines for a vertical one. Button2 draws a light line with a dark
		/// line beside it, inset 2 pixels at one end and 3 at the other.
		/// </summary>
		public static void DrawGripHandle(Graphics g,
										  VisualStyle style,
										  Orientation2 orientation,
										  Rectangle rect,
										  Color normal,
										  Color dark)
		{
			switch(style)
			{
				case VisualStyle.Button2:
					// Create two pens
					using (Pen lightPen = new Pen(normal))  
					{
						using (Pen darkPen = new Pen(dark)) 
						{
							// Find middle of rectangle
							if (orientation == Orientation2.Horizontal)
							{
								// x is the middle column less one pixel, so the two-pixel pair of
								// lines is centered on rect. For a width of 10, the lines sit at
								// Left + 4 and Left + 5.
								int x = rect.Left + ((rect.Width - 2)/2);

								g.DrawLine(lightPen, x, rect.Top + 2, x, rect.Bottom - 3);
								g.DrawLine(darkPen, x+1, rect.Top + 2, x+1, rect.Bottom - 3);
							}
							else
							{
								int y = rect.Top + ((rect.Height - 2)/2);
								g.DrawLine(lightPen, rect.Left + 2, y, rect.Right - 3, y);
								g.DrawLine(darkPen, rect.Left + 2, y + 1, rect.Right - 3, y + 1);
							}
						}
					}
					break;
				case VisualStyle.IDE2005:
					using (Pen lightPen = new Pen(normal))
					{
						// Find middle of rectangle
						if (orientation == Orientation2.Horizontal)
						{
							int x = rect.Left + ((rect.Width - 2)/2);
							// IDE2005 and MenuItem inset the line by a tenth of the rectangle's
							// length instead of a fixed amount. For a height of 25, top is 2, and
							// the line runs from rect.Top + 2 to rect.Bottom - 4.
							int top = rect.Height / 10;

							g.DrawLine(lightPen, x, rect.Top + top, x, rect.Bottom - top - 2);
						}
						else
						{
							int y = rect.Top + ((rect.Height - 2)/2);
							int left = rect.Width / 10;

							g.DrawLine(lightPen, rect.Left + left, y, rect.Right - left - 2, y);
						}
					}
					break;
				case VisualStyle.MenuItem:
					// Create two pens
					using (Pen lightPen = new Pen(normal))  
					{
						using (Pen darkPen = new Pen(dark)) 
						{
							// Find middle of rectangle
							if (orientation == Orientation2.Horizontal)
							{
								int x = rect.Left + ((rect.Width - 2)/2);
								int top = rect.Height / 10;

								g.DrawLine(lightPen, x, rect.Top + top, x, rect.Bottom - top - 2);
								// The dark line sits one pixel right of and below the light line
								// and ends one pixel further along, so it reads as a shadow.
								g.DrawLine(darkPen, x + 1, rect.Top + top + 1, x + 1, rect.Bottom - top - 1);
							}
							else
							{
								int y = rect.Top + ((rect.Height - 2)/2);
								int left = rect.Width / 10;

								g.DrawLine(lightPen, rect.Left + left, y, rect.Right - left - 2, y);
								g.DrawLine(darkPen, rect.Left + left + 1, y + 1, rect.Right - left - 1, y + 1);
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Draws a raised edge: light lines along the left and top, dark lines along the right and
		/// bottom. The lines are drawn on rect.Right and rect.Bottom themselves, so callers pass a
		/// rectangle already shrunk by one pixel.
		/// </summary>
		public static void DrawRaisedBorder(Graphics g, Rectangle rect, Color back)
		{
			// Create two pens
			using (Pen lightPen = new Pen(ControlPaint.LightLight(back))) 
			{
				using (Pen darkPen = new Pen(ControlPaint.Dark(back))) 
				{
					g.DrawLine(lightPen, rect.Left, rect.Bottom, rect.Left, rect.Top);
					g.DrawLine(lightPen, rect.Left, rect.Top, rect.Right, rect.Top);
					g.DrawLine(darkPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
					g.DrawLine(darkPen, rect.Right, rect.Bottom, rect.Left, rect.Bottom);
				}
			}
		}

		/// <summary>
		/// Mirror of DrawRaisedBorder: dark on the left and top, light on the right and bottom, so
		/// the area reads as pressed in.
		/// </summary>
		public static void DrawSunkenBorder(Graphics g, Rectangle rect, Color back)
		{
			// Create two pens
			using (Pen lightPen = new Pen(ControlPaint.LightLight(back))) 
			{
				using (Pen darkPen = new Pen(ControlPaint.Dark(back))) 
				{
					g.DrawLine(darkPen, rect.Left, rect.Bottom, rect.Left, rect.Top);
					g.DrawLine(darkPen, rect.Left, rect.Top, rect.Right, rect.Top);
					g.DrawLine(lightPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
					g.DrawLine(lightPen, rect.Right, rect.Bottom, rect.Left, rect.Bottom);
				}
			}
		}

		/// <summary>
		/// Draws a row of small dots centered in bounds, or a column when vertical is set. Each dot
		/// is a 2 by 2 dark square offset one pixel down and right, covered by a 2 by 2 square in
		/// back at the dot's own position. Every dot therefore takes a 3 by 3 cell, and dots are 4
		/// pixels apart.
		/// </summary>
		public static void DrawDotGrip(Graphics g, VisualStyle style, Rectangle bounds, Color back, Color dark, bool vertical)
		{
			if (!vertical)
			{
				// Do we have enough space to make it sensible to draw the grip handle?
				if (bounds.Height >= 3)
				{
					// The dot count comes from the width minus an 8 pixel margin. A length of 3 or
					// less reserves one dot and subtracts its 3 pixels, leaving the division below
					// at zero or less. Widths 8 to 11 give one dot. Width 7 gives length -1, then
					// -4, spacing -1 and zero dots, so nothing is drawn. Longer lengths fit length
					// / 4 dots, so width 16 gives length 8 and 2 dots.
					int columns = 0;
					int length = bounds.Width - 8;
					
					if (length <= 3)
					{
						columns++;
						length -= 3;
					}
					
					// Work out how many sets of gripper will fit
					int spacing = length / 4;
					columns += spacing;

					// At least 1 column?
					if (columns > 0)
					{
						// The dots are centered: the row spans 3 + (columns - 1) * 4 pixels. For
						// width 16 and 2 dots, the row is 7 pixels wide and starts at x = (16 - 7)
						// / 2 = 4, with dots at 4 and 8. y centers the 3 pixel dot height.
						int y = (bounds.Height - 3) / 2;
						int width = 3 + ((columns - 1) *  4);
						int x = (bounds.Width - width) / 2;
					
						using (SolidBrush backBrush = new SolidBrush(back))
						{
							using (SolidBrush darkBrush = new SolidBrush(dark))
							{
								for(int i=0; i<columns; i++)
								{
									g.FillRectangle(darkBrush, bounds.X + x+1, bounds.Y + y+1, 2, 2);
									g.FillRectangle(backBrush, bounds.X + x, bounds.Y + y, 2, 2);
									x += 4;
								}
							}
						}
					}
				}
			}
			else if (bounds.Width >= 3)
			{
				// The vertical case repeats the same arithmetic on the height, stacking dots 4
				// pixels apart downward. It needs bounds at least 3 pixels wide.
				int rows = 0;
				int length = bounds.Height - 8;

				if (length <= 3)
				{
					rows++;
					length -= 3;
				}

				// Work out how many sets of gripper will fit
				int spacing = length / 4;
				rows += spacing;

				// At least 1 row?
				if (rows > 0)
				{
					int x = (bounds.Width - 3) / 2;
					int height = 3 + ((rows - 1) * 4);
					int y = (bounds.Height - height) / 2;

					using (SolidBrush backBrush = new SolidBrush(back))
					{
						using (SolidBrush darkBrush = new SolidBrush(dark))
						{
							for(int i=0; i<rows; i++)
							{
								g.FillRectangle(darkBrush, bounds.X + x+1, bounds.Y + y+1, 2, 2);
								g.FillRectangle(backBrush, bounds.X + x, bounds.Y + y, 2, 2);
								y += 4;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Only the Office 2007 styles paint here, by delegating to ItemPainter. Any other style
		/// leaves the area as it is.
		/// </summary>
		public static void DrawBackground(Graphics g, Control control, VisualStyle style, Rectangle rect)
		{
			switch(style)
			{
				case VisualStyle.Office2007Blue:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Black:
					ItemPainter.DrawBackground(g, style, rect);
					break;
			}
		}

		/// <summary>
		/// Fills the whole client area of control.
		/// </summary>
		public static void DrawBackground(Graphics g, Control control, Color backColor, Color gradientEnd, Color gradientBegin, bool useGradient)
		{
			DrawBackground(g, control, backColor, gradientEnd, gradientBegin, useGradient, control.ClientRectangle);
		}

		/// <summary>
		/// Fills rect with backColor or, when useGradient is set, with a left-to-right gradient
		/// from gradientBegin to gradientEnd. In the signature, gradientEnd comes before
		/// gradientBegin.
		/// </summary>
		public static void DrawBackground(Graphics g, Control control, Color backColor, Color gradientEnd, Color gradientBegin, bool useGradient, Rectangle rect)
		{
			if (useGradient)
			{
				// Gradient spans the whole form so neighbouring controls blend together
				Form form = control.FindForm();
				// The gradient rectangle is sized to the form and shifted so that it starts at the
				// form's origin in this control's coordinates. If the control's client area sits
				// at (50, 20) inside the form, gradientRect becomes (-50, -20) with the form's
				// outer size. Each control then paints its own slice of one form-wide gradient.
				// Without a form, the control's client rectangle is used.
				Rectangle screenRect = control.RectangleToScreen(control.ClientRectangle);
				Rectangle gradientRect;

				if (form != null)
				{
					gradientRect = form.RectangleToClient(screenRect);
					gradientRect.Size = form.Size;
				}
				else
					gradientRect = control.ClientRectangle;

				gradientRect.X = -gradientRect.X;
				gradientRect.Y = -gradientRect.Y;

				// A gradient brush cannot be built from a zero-sized rectangle, so nothing is
				// painted when the computed area is empty.
				if ((gradientRect.Width > 0) && (gradientRect.Height > 0))
				{
					using (LinearGradientBrush backBrush = new LinearGradientBrush(gradientRect, gradientBegin, gradientEnd, 0f))
						g.FillRectangle(backBrush, rect);
				}
			}
			else
			{
				// Draw a solid rectangle using a brush in the primary back color
				using (SolidBrush backBrush = new SolidBrush(backColor)) 
					g.FillRectangle(backBrush, rect);
			}
		}

		/// <summary>
		/// With system colors, Highlight is kept as it is and any other color is lightened with
		/// ControlPaint.Light. Without system colors, the base color is blended with white at a
		/// weight of 130. The Highlight test uses Color equality, which also compares whether a
		/// value is a named color. An unnamed color with the same ARGB value therefore takes the
		/// lighten path.
		/// </summary>
		public static Color GetGradientBegin(Color baseColor, bool useSystemColors)
		{
			if (useSystemColors)
			{
				if (baseColor == SystemColors.Highlight)
					return SystemColors.Highlight;

				return ControlPaint.Light(baseColor);
			}

			return ColorHelper.BlendColors(baseColor, Color.White, 130);
		}

		/// <summary>
		/// Middle step of the same gradient. With system colors, Highlight becomes Window and any
		/// other color becomes ControlPaint.LightLight. Without system colors, the base color is
		/// blended with white at a weight of 70.
		/// </summary>
		public static Color GetGradientMiddle(Color baseColor, bool useSystemColors)
		{
			if (useSystemColors)
			{
				if (baseColor == SystemColors.Highlight)
					return SystemColors.Window;

				return ControlPaint.LightLight(baseColor);
			}

			return ColorHelper.BlendColors(baseColor, Color.White, 70);
		}

		/// <summary>
		/// With system colors, the result matches GetGradientMiddle. Otherwise, the middle color,
		/// which on this path is always the weight-70 blend with white, is blended toward backColor
		/// at a weight of 128.
		/// </summary>
		public static Color GetGradientEnd(Color baseColor, Color backColor, bool useSystemColors)
		{
			if (useSystemColors)
			{
				if (baseColor == SystemColors.Highlight)
					return SystemColors.Window;

				return ControlPaint.LightLight(baseColor);
			}

			return ColorHelper.BlendColors(GetGradientMiddle(baseColor, useSystemColors), backColor, 128);
		}

		/// <summary>
		/// This getter and the four after it return their color argument unchanged; useSystemColors
		/// does not affect the result.
		/// </summary>
		public static Color GetBackColor(Color backColor, bool useSystemColors)
		{
			return backColor;
		}

		public static Color GetFaceColor(Color baseColor, bool useSystemColors)
		{
			return baseColor;
		}

		public static Color GetHotColor(Color baseColor, bool useSystemColors)
		{
			return baseColor;
		}

		public static Color GetPressedColor(Color baseColor, bool useSystemColors)
		{
			return baseColor;
		}

		public static Color GetOpenColor(Color baseColor, bool useSystemColors)
		{
			return baseColor;
		}

		public static Color GetDarkColor(Color backColor, bool useSystemColors)
		{
			return ControlPaint.Dark(backColor);
		}

		public static Color GetLightColor(Color backColor, bool useSystemColors)
		{
			return ControlPaint.Light(backColor);
		}

		public static Color GetBlendedColor(Color backColor)
		{
			return GetBlendedColor(backColor, false);
		}

		/// <summary>
		/// With system colors, backColor is returned unchanged; otherwise it is blended with white
		/// at a weight of 200. The one-argument overload above always takes the non-system path.
		/// </summary>
		public static Color GetBlendedColor(Color backColor, bool useSystemColors)
		{
			if (useSystemColors)
				return backColor;

			return ColorHelper.BlendColors(backColor, Color.White, 200);
		}

		/// <summary>
		/// The Control system color maps to ControlDark. Every other input, system or not, gets
		/// ControlPaint.Dark.
		/// </summary>
		public static Color GetShadowColor(Color backColor, bool useSystemColors)
		{
			if (useSystemColors)
			{
				if (backColor == SystemColors.Control)
					return SystemColors.ControlDark;

				return ControlPaint.Dark(backColor);
			}

			return ControlPaint.Dark(backColor);
		}

		/// <summary>
		/// Converts the fractional GDI+ measurement to whole pixels by truncating and adding one,
		/// so the result is never smaller than the measurement. Both 47.3 and an exact 47.0 become
		/// 48.
		/// </summary>
		public static Size MeasureStringSize(Graphics g, Font textFont, string text)
		{
			SizeF size = g.MeasureString(text, textFont);
			return new Size((int)size.Width + 1, (int)size.Height + 1);
		}

		/// <summary>
		/// Measures the tight width of text through one character range covering the whole string,
		/// laid out in a 9999 by 9999 area so that ordinary text is not clipped. The width is the
		/// region's right edge plus one, truncated. The height is the font's line height, not a
		/// measured one. text must not be null, because its Length is used to build the range.
		/// </summary>
		public static Size MeasureCharacterRangeSize(Graphics g, Font textFont, string text)
		{
			RectangleF bounds = new RectangleF(0f, 0f, 9999f, 9999f);
			CharacterRange[] ranges = new CharacterRange[] { new CharacterRange(0, text.Length) };

			using (StringFormat format = new StringFormat())
			{
				format.SetMeasurableCharacterRanges(ranges);
				Region[] regions = g.MeasureCharacterRanges(text, textFont, bounds, format);
				bounds = regions[0].GetBounds(g);
			}

			return new Size((int)(bounds.Right + 1f), (int)textFont.GetHeight());
		}

		// Size of the check mark image
		public static Size CheckMarkSize
		{
			get { return _menuCheckMarkImage.ImageSize; }
		}

		// Padding around item contents
		public static int ItemPadding
		{ 
			get { return 2; }
		}

		/// <summary>
		/// Places a box of size bounds inside rect, centered across the layout axis and indent
		/// pixels in from one end. For a vertical orientation, the edge is first remapped: Left to
		/// Top, Right to Bottom, Top to Right and Bottom to Left. Top then puts the box at the
		/// bottom and Bottom at the top. Left puts it at the right side, and Right, or any other
		/// value, at the left side.
		/// </summary>
		private static Rectangle RotateRect(Rectangle rect, Size bounds, Edge align, 
											Orientation2 orientation, int indent)
		{
			// Change up the 4 arrangements
			if (orientation == Orientation2.Vertical)
			{
				switch(align)
				{
					case Edge.Left:
						align = Edge.Top;
						break;
					case Edge.Right:
						align = Edge.Bottom;
						break;
					case Edge.Top:
						align = Edge.Right;
						break;
					case Edge.Bottom:
						align = Edge.Left;
						break;
				}
			}

			switch(align)
			{
				case Edge.Top:
					int x = (rect.Width - bounds.Width)/2;
					return new Rectangle(rect.Left + x, rect.Bottom - bounds.Height - indent, bounds.Width, bounds.Height);
				case Edge.Bottom:
					int x1 = (rect.Width - bounds.Width)/2;
					return new Rectangle(rect.Left + x1, rect.Top + indent, bounds.Width, bounds.Height);
				case Edge.Left:
					int y2 = (rect.Height - bounds.Height)/2;
					return new Rectangle(rect.Right - bounds.Width - indent, rect.Top + y2, bounds.Width, bounds.Height);
				case Edge.Right:
				default:
					int y = (rect.Height - bounds.Height)/2;
					// For a rect from 0 to 100 wide, a 20 pixel box and an indent of 10, the box
					// spans x = 10 to 30.
					return new Rectangle(rect.Left + indent, rect.Top + y, bounds.Width, bounds.Height);
			}
		}
		
		/// <summary>
		/// Returns the space left in rect beside imageRect, using the same edge mapping as
		/// RotateRect, minus one indent before it and one after. Continuing the Right example, rect
		/// 0 to 100 and imageRect 10 to 30 give a rectangle starting at 40 and 100 - 30 - 20 = 50
		/// wide. It ends at 90, leaving three 10 pixel gaps.
		/// </summary>
		private static Rectangle FindImageRect(Rectangle rect, Rectangle imageRect,
											   Edge align, Orientation2 orientation, int indent)
		{
			// Change up the 4 arrangements
			if (orientation == Orientation2.Vertical)
			{
				switch(align)
				{
					case Edge.Left:
						align = Edge.Top;
						break;
					case Edge.Right:
						align = Edge.Bottom;
						break;
					case Edge.Top:
						align = Edge.Right;
						break;
					case Edge.Bottom:
						align = Edge.Left;
						break;
				}
			}

			switch(align)
			{
				case Edge.Top:
					int newHeight = imageRect.Top - rect.Top - indent*2;
					return new Rectangle(rect.Left, rect.Top + indent, rect.Width, newHeight);
				case Edge.Bottom:
					int newHeight1 = rect.Bottom - imageRect.Bottom - indent*2;
					return new Rectangle(rect.Left, imageRect.Bottom + indent, rect.Width, newHeight1);
				case Edge.Left:
					int newWidth2 = imageRect.Left - rect.Left - indent*2;
					return new Rectangle(rect.Left + indent, rect.Top, newWidth2, rect.Height);
				case Edge.Right:
				default:
					int newWidth = rect.Right - imageRect.Right - indent*2;
					return new Rectangle(imageRect.Right + indent, rect.Top, newWidth, rect.Height);
			}
		}
	}
}
