/*
 * Paints toolbar-style items, menu items, grips and control backgrounds with GDI+, picking
 * colours, gradients and border shapes from a VisualStyle, an ItemState and, for toggle buttons,
 * the checked flag. DrawItem and DrawMenuItem each run in the same order: fill the background, lay
 * out and draw the image and text, then draw the border on top. The content pass measures the text
 * and decides whether the image, the text or both fit, then splits the rectangle with
 * CalculateAlignedRectangle and CalculateOppositeRectangle. The three mark images are loaded once
 * into static fields by the static constructor. The colour helpers at the end derive tints from a
 * base colour, with or without system colours.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using Ui.Controls;

namespace Crownwood.DotNetMagic.Painting
{
	/// <summary>
	/// Stateless painter: every drawing method takes its Graphics, rectangle and colours as
	/// arguments, and only the static mark images are shared between calls.
	/// </summary>
	internal class ItemPainter
	{
		/// <summary>
		/// Filled once by the static constructor; CheckMarkSize reads its ImageSize, so that
		/// property works only after this has run.
		/// </summary>
		static private ImageTools _imageCheckMark;
		static private ImageTools _imageRadioCheckMark;
		static private ImageTools _imageSubMenu;

		/// <summary>
		/// Runs before any static member is first used, so the mark images exist before any paint
		/// call.
		/// </summary>
		static ItemPainter()
		{
			// Each bitmap comes from an embedded resource in the assembly that holds ItemPainter,
			// and is then wrapped in an ImageTools.
			Bitmap checkMark = ImageLoader.LoadBitmap(typeof(ItemPainter), "Crownwood.DotNetMagic.Resources.MenuCheckMark.bmp", new Point(0, 0));
			Bitmap radioMark = ImageLoader.LoadBitmap(typeof(ItemPainter), "Crownwood.DotNetMagic.Resources.MenuRadioCheckMark.bmp", new Point(0, 0));
			Bitmap subMark = ImageLoader.LoadBitmap(typeof(ItemPainter), "Crownwood.DotNetMagic.Resources.MenuSubMenuMark.bmp", new Point(0, 0));
			_imageCheckMark = new ImageTools(checkMark);
			_imageRadioCheckMark = new ImageTools(radioMark);
			_imageSubMenu = new ImageTools(subMark);
		}

		// Draw the indicated item
		public static void DrawItem(Graphics g,
									VisualStyle style,
									TabOrientation orientation,
									Rectangle drawRect,
									ItemState state,
									bool enabled,
									Side imageSide,
									Font font,
									Color textColor,
									Color backColor,
									string text,
									ImageTools image,
									ImageAttributes attrs,
									Color darkAt90,
									Color darkAt70,
									Color darkAt40,
									Color lightAt15,
									Color lightAt34,
									Color lightAt70,
									Color lightAt90,
									DisplayMode displayMode,
									bool isChecked,
									bool useImageSafe,
									bool showBorder,
									StringAlignment align, 
									StringAlignment lineAlign)
		{
			// The background goes first so the content is not painted over, and the border goes
			// last so its edge stays visible over any image or text that reaches the rim of
			// drawRect.
			DrawBackground(g, style, orientation, drawRect, state, backColor,
						   darkAt90, darkAt70, darkAt40,
						   lightAt15, lightAt34, lightAt70, lightAt90,
						   displayMode, isChecked);
			DrawContent(g, style, orientation, drawRect, state, enabled, imageSide, font, textColor,
						backColor, text, image, attrs, useImageSafe, align, lineAlign, isChecked);
			DrawBorder(g, style, orientation, drawRect, state,
					   backColor, darkAt90, darkAt70, darkAt40,
					   lightAt15, lightAt34, lightAt70, lightAt90,
					   displayMode, isChecked, showBorder);
		}

		/// <summary>
		/// Fills drawRect according to the style; for Tiled and Flat, a Normal, unchecked item gets
		/// no fill at all, so whatever was painted beneath shows through.
		/// </summary>
		public static void DrawBackground(Graphics g,
										  VisualStyle style,
										  TabOrientation orientation,
										  Rectangle drawRect,
										  ItemState state,
										  Color backColor,
										  Color darkAt90, Color darkAt70, Color darkAt40,
										  Color lightAt15, Color lightAt34, Color lightAt70, Color lightAt90,
										  DisplayMode displayMode, 
										  bool isChecked)
		{
			switch(style)
			{
				// Plain fills the whole rectangle on every call, either with a solid colour or,
				// for a checked toggle at rest, with a 50 percent hatch of backColor and its
				// lighter shade.
				case VisualStyle.Plain:
				{
					// Checked buttons get a hatched background
					if ((displayMode == DisplayMode.Toggle) && isChecked && (state == ItemState.Normal))
					{
						using (HatchBrush backBrush = new HatchBrush(HatchStyle.Percent50, backColor, ControlPaint.Light(backColor)))
							g.FillRectangle(backBrush, drawRect);
					}
					else
					{
						using (SolidBrush backBrush = new SolidBrush(backColor))
							g.FillRectangle(backBrush, drawRect);
					}
				}
				break;
				case VisualStyle.Tiled:
				case VisualStyle.Flat:
				{
					// An angle of 90 makes the gradient run top to bottom for horizontal items,
					// and 0 makes it run left to right for vertical ones.
					float angle = (orientation == TabOrientation.Horizontal ? 90 : 0);

					if ((displayMode == DisplayMode.Toggle) && isChecked)
					{
						// LinearGradientBrush throws on a rectangle with zero width or height, so
						// empty rectangles skip the fill.
						if ((drawRect.Width > 0) && (drawRect.Height > 0))
						{
							// A checked toggle uses the light pair when at rest and the dark pair
							// in any active state.
							switch(state)
							{
								case ItemState.Normal:
									using (LinearGradientBrush gradBrush = new LinearGradientBrush(drawRect, lightAt34, lightAt70, angle))
										g.FillRectangle(gradBrush, drawRect);
									break;
								case ItemState.HotTrack:
								case ItemState.Pressed:
								case ItemState.Open:
									using (LinearGradientBrush gradBrush = new LinearGradientBrush(drawRect, darkAt90, darkAt70, angle))
										g.FillRectangle(gradBrush, drawRect);
									break;
							}
						}
					}
					else 
					{
						if ((drawRect.Width > 0) && (drawRect.Height > 0))
						{
							// An unchecked item gets the soft darkAt40 to lightAt15 gradient when
							// hot or open, and the stronger darkAt90 to darkAt70 gradient when
							// pressed.
							switch(state)
							{
								case ItemState.Normal:
									break;
								case ItemState.HotTrack:
								case ItemState.Open:
									using (LinearGradientBrush gradBrush = new LinearGradientBrush(drawRect, darkAt40, lightAt15, angle))
										g.FillRectangle(gradBrush, drawRect);
									break;
								case ItemState.Pressed:
									using (LinearGradientBrush gradBrush = new LinearGradientBrush(drawRect, darkAt90, darkAt70, angle))
										g.FillRectangle(gradBrush, drawRect);
									break;
							}
						}
					}
				}
				break;
				case VisualStyle.Rounded:
				case VisualStyle.Standard:
				case VisualStyle.Modern:
					// The same zero-size guard holds before handing the fill to FramePainter.
					if ((drawRect.Width > 0) && (drawRect.Height > 0))
						FramePainter.DrawBackground(g, style, orientation, drawRect, state, displayMode, isChecked, true);
					break;
			}
		}
		
		/// <summary>
		/// Picks the layout from what is present: with no image only text is drawn, with empty or
		/// null text only the image is drawn, and otherwise both are fitted along the axis that
		/// imageSide names.
		/// </summary>
		public static void DrawContent(Graphics g,
									   VisualStyle style,
									   TabOrientation orientation,
									   Rectangle drawRect,
									   ItemState state,
									   bool enabled,
									   Side imageSide,
									   Font textFont,
									   Color textColor,
									   Color backColor,
									   string text,
									   ImageTools image,
									   ImageAttributes attrs,
									   bool useImageSafe,
									   StringAlignment align,
									   StringAlignment lineAlign,
									   bool isChecked)
		{
			// Is there an image to draw?
			if ((image == null) || (image.Image == null))
				DrawText(g, style, orientation, state, enabled, drawRect, textFont, textColor, backColor, align, lineAlign, text, isChecked);
			else if ((text == null) || (text.Length == 0))
				DrawImage(g, style, state, enabled, drawRect, backColor, image, attrs, useImageSafe);
			else
			{
				// We need to calculate if both image and text can fit in the space.

				// Calculate actual size of text
				Size textSize = MeasureText(g, textFont, text);
				
				// spaceAvailable is the length along the layout axis, bothNeed the image plus text
				// length along it, and imageNeeds the image length alone; they stay 0 if imageSide
				// matches no case.
				int spaceAvailable = 0;
				int bothNeed = 0;
				int imageNeeds = 0;

				// Which orientation are we drawing?
				if (orientation == TabOrientation.Horizontal)
				{
					// Horizontally, Left and Right lay image and text side by side along the
					// width, and Top and Bottom stack them along the height.
					switch(imageSide)
					{
						case Side.Left:
						case Side.Right:
							spaceAvailable = drawRect.Width;
							bothNeed = image.GetImageSize(style).Width + textSize.Width;
							imageNeeds = image.GetImageSize(style).Width;
							break;
						case Side.Top:
						case Side.Bottom:
							spaceAvailable = drawRect.Height;
							bothNeed = image.GetImageSize(style).Height + textSize.Height;
							imageNeeds = image.GetImageSize(style).Height;
							break;
					}
				}
				else
				{
					// Vertical text runs along the height, so for Left and Right the text width is
					// added to the image height, and for Top and Bottom the text height is added
					// to the image width.
					switch(imageSide)
					{
						case Side.Left:
						case Side.Right:
							spaceAvailable = drawRect.Height;
							bothNeed = image.GetImageSize(style).Height + textSize.Width;
							imageNeeds = image.GetImageSize(style).Width;
							break;
						case Side.Top:
						case Side.Bottom:
							spaceAvailable = drawRect.Width;
							bothNeed = image.GetImageSize(style).Width + textSize.Height;
							imageNeeds = image.GetImageSize(style).Height;
							break;
					}
				}
				
				// Only room for the image
				if (spaceAvailable <= imageNeeds)
					DrawImage(g, style, state, enabled, drawRect, backColor, image, attrs, useImageSafe);
				else if (spaceAvailable <= bothNeed)
				{
					// Division for image
					Rectangle imgRect = CalculateAlignedRectangle(drawRect, image.GetImageSize(style), imageSide, orientation, 0);
					// When both barely fit, no spacing is used: the image sits flush against its
					// edge and the text takes the rest.
					DrawImage(g, style, state, enabled, imgRect, backColor, image, attrs, useImageSafe);

					// Division for text
					Rectangle textRectangle = CalculateOppositeRectangle(drawRect, imgRect, imageSide, orientation, 0);
					DrawText(g, style, orientation, state, enabled, textRectangle, textFont, textColor, backColor, align, lineAlign, text, isChecked);
				}
				else
				{
					// The surplus is split in three, to be used before the image, between image
					// and text, and after the text. Example: horizontal, Side.Left, drawRect x 0
					// width 100, image 16 and text 40 wide give bothNeed 56 and spacer 44 / 3 =
					// 14; the image lands at x 100 - 16 - 14 = 70, and the text rectangle at x 14
					// with width 70 - 0 - 28 = 42.
					int spacer = (spaceAvailable - bothNeed) / 3;

					// Division for image
					Rectangle imgRect = CalculateAlignedRectangle(drawRect, image.GetImageSize(style), imageSide, orientation, spacer);
					DrawImage(g, style, state, enabled, imgRect, backColor, image, attrs, useImageSafe);
		
					// Division for text
					Rectangle textRectangle = CalculateOppositeRectangle(drawRect, imgRect, imageSide, orientation, spacer);
					DrawText(g, style, orientation, state, enabled, textRectangle, textFont, textColor, backColor, align, lineAlign, text, isChecked);
				}
			}
		}

		/// <summary>
		/// Draws an outline for the state; outerRect is one pixel narrower and shorter because
		/// DrawRectangle and the line helpers cover the pixel at Right and Bottom, which keeps the
		/// outline inside drawRect.
		/// </summary>
		public static void DrawBorder(Graphics g,
									  VisualStyle style,
									  TabOrientation orientation,
									  Rectangle drawRect,
									  ItemState state,
									  Color backColor,
									  Color darkAt90,
									  Color darkAt70,
									  Color darkAt40,
									  Color lightAt15,
									  Color lightAt34,
									  Color lightAt70,
									  Color lightAt90,
									  DisplayMode displayMode,
									  bool isChecked,
									  bool showBorder)
		{
			Rectangle outerRect = new Rectangle(drawRect.Left, drawRect.Top, drawRect.Width-1, drawRect.Height-1);

			switch(style)
			{
				case VisualStyle.Plain:
					// A checked Plain toggle always looks pushed in, whatever its hot or pressed
					// state.
					if ((displayMode == DisplayMode.Toggle) && isChecked)
						DrawSunkenBorder(g, outerRect, backColor);
					else
					{
						switch(state)
						{
							case ItemState.Normal:
								if (showBorder)
									ControlPaint.DrawBorder(g, outerRect, ControlPaint.Light(ControlPaint.Dark(backColor)), ButtonBorderStyle.Solid);
								break;
							case ItemState.HotTrack:
							case ItemState.Open:
								DrawRaisedBorder(g, outerRect, backColor);
								break;
							case ItemState.Pressed:
								DrawSunkenBorder(g, outerRect, backColor);
								break;
						}
					}
					break;
				case VisualStyle.Tiled:
				case VisualStyle.Flat:
				{
					// For Tiled and Flat, a checked toggle and every active state share the single
					// lightAt90 outline; a Normal item gets an outline only with showBorder.
					if ((displayMode == DisplayMode.Toggle) && isChecked)
					{
						using (Pen mPen = new Pen(lightAt90))
							g.DrawRectangle(mPen, outerRect);
					}
					else 
					{
						switch(state)
						{
							case ItemState.Normal:
								if (showBorder)
								{
									using(Pen borPen = new Pen(ControlPaint.Light(ControlPaint.Dark(backColor))))
										g.DrawRectangle(borPen, outerRect);
								}
								break;
							case ItemState.HotTrack:
							case ItemState.Pressed:
							case ItemState.Open:
								using (Pen borPen = new Pen(lightAt90))
									g.DrawRectangle(borPen, outerRect);
								break;
						}
					}
				}
				break;
				case VisualStyle.Rounded:
				case VisualStyle.Standard:
				case VisualStyle.Modern:
					// Only draw border for a normal button when requested
					if (showBorder && (displayMode == DisplayMode.Normal) && (state == ItemState.Normal))
						FramePainter.DrawButtonBorder(g, style, drawRect);
					break;
			}
		}

		/// <summary>
		/// Draws text on one line, trimmed with an ellipsis when too long, with '&amp;' hotkey
		/// prefixes shown as underlines, and turned to run vertically for vertical items.
		/// </summary>
		public static void DrawText(Graphics g,
									VisualStyle style,
									TabOrientation orientation,
									ItemState state,
									bool enabled,
									Rectangle drawRect, 
									Font textFont,
									Color textColor,
									Color backColor,
									StringAlignment align,
									StringAlignment lineAlign,
									string text,
									bool isChecked)
		{
			using(StringFormat format = new StringFormat())
			{
				// Do not need wrapping
				format.FormatFlags = StringFormatFlags.NoWrap;
				format.Alignment = align;
				format.LineAlignment = lineAlign;
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.HotkeyPrefix = HotkeyPrefix.Show;
				
				// If drawing vertically then adjust format
				if (orientation == TabOrientation.Vertical)
					format.FormatFlags |= StringFormatFlags.DirectionVertical;

				if (enabled)
				{
					// Get required color
					Color colorFore;
					// For the rounded styles a Normal, unchecked item ignores textColor and takes
					// its colour from StyleColors for the light theme; every other case uses
					// textColor.
					switch(style)
					{
						case VisualStyle.Rounded:
						case VisualStyle.Standard:
						case VisualStyle.Modern:
							if ((state == ItemState.Normal) && (!isChecked))
								colorFore = StyleColors.GetColor(style, ThemeMode.Light);
							else
								colorFore = textColor;
							break;
						default:
							colorFore = textColor;
							break;
					}

					// Move text to bottom right
					if ((style == VisualStyle.Plain) && (state == ItemState.Pressed))
						drawRect.Offset(1, 1);

					using(SolidBrush drawBrush = new SolidBrush(colorFore))
						g.DrawString(text, textFont, drawBrush, drawRect, format);
				}
				else
				{
					// Two separate styles of drawing text
					switch(style)
					{
						// Disabled Plain text is drawn twice: a white copy one pixel down and
						// right, then GrayText on top, which gives an etched look.
						case VisualStyle.Plain:
						{
							// Draw shadow at bottom right
							Rectangle shadowRect = drawRect;
							shadowRect.Offset(1,1);
							g.DrawString(text, textFont, Brushes.White, shadowRect, format);

							using(SolidBrush drawBrush = new SolidBrush(SystemColors.GrayText))
								g.DrawString(text, textFont, drawBrush, drawRect, format);
							break;
						}
						// The other styles draw disabled text once in GrayText, with no shadow.
						case VisualStyle.Tiled:
						case VisualStyle.Flat:
						case VisualStyle.Rounded:
						case VisualStyle.Standard:
						case VisualStyle.Modern:
						{
							// Draw normal text
							using(SolidBrush drawBrush = new SolidBrush(SystemColors.GrayText))
								g.DrawString(text, textFont, drawBrush, drawRect, format);
						}
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Draws the image centred in drawRect using ImageTools.ImageSize; DrawContent lays out
		/// with GetImageSize(style), so the two sizes decide placement and drawing separately.
		/// </summary>
		public static void DrawImage(Graphics g,
									 VisualStyle style,
									 ItemState state,
									 bool enabled,
									 Rectangle drawRect,
									 Color backColor,
									 ImageTools image, 
									 ImageAttributes attrs, 
									 bool useImageSafe)
		{
			switch(style)
			{
				case VisualStyle.Plain:
					if (!enabled)
					{
						// The shadow rectangle is shifted one pixel down and right and shrunk by
						// one so its centre moves by about one pixel; the disabled image is then
						// drawn over it at the original centre.
						Rectangle shadowRect = new Rectangle(drawRect.Left + 1, drawRect.Top + 1, drawRect.Width-1, drawRect.Height-1);
						DrawImageCentered(g, shadowRect, image.ImageSize, image.ShadowImage, attrs);
						DrawImageCentered(g, drawRect, image.ImageSize, image.GetDisabledImage(backColor), attrs);
					}
					else
					{
						switch(state)
						{
							case ItemState.Normal:
							case ItemState.HotTrack:
							case ItemState.Open:
								DrawImageCentered(g, drawRect, image.ImageSize, image.Image, attrs);
								break;
							case ItemState.Pressed:
							{
								// We shift the image for clicks only
								Rectangle newRect = new Rectangle(drawRect.Left + 1, drawRect.Top + 1, drawRect.Width-1, drawRect.Height-1);
								DrawImageCentered(g, newRect, image.ImageSize, image.Image, attrs);
								break;
							}
						}
					}
					break;
				case VisualStyle.Tiled:
				case VisualStyle.Flat:
				case VisualStyle.Rounded:
				case VisualStyle.Standard:
				case VisualStyle.Modern:
					// Tiled, Flat and the rounded styles never shift or shadow the image; disabled
					// items get GetDisabledImage(backColor) and all other states draw the plain
					// image.
					if (!enabled)
						DrawImageCentered(g, drawRect, image.ImageSize, image.GetDisabledImage(backColor), attrs);
					else
					{
						switch(state)
						{
							case ItemState.Normal:
							case ItemState.HotTrack:
							case ItemState.Pressed:
							case ItemState.Open:
								DrawImageCentered(g, drawRect, image.ImageSize, image.Image, attrs);
								break;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Does nothing when image is null; ImageAttributes are applied only when attrs is given.
		/// </summary>
		public static void DrawImageCentered(Graphics g, Rectangle drawRect, Size imageSize, Image image, ImageAttributes attrs)
		{
			if (image != null)
			{
				// Work out how much space around the image we need to meet minimum spacing
				int horzSpace = ((drawRect.Width - imageSize.Width) / 2);
				// Integer halving leaves any odd pixel on the right or bottom: a 16 wide image in
				// a 21 wide rectangle gets horzSpace 2.
				int vertSpace = ((drawRect.Height - imageSize.Height) / 2);
			
				// Do we have enough space?
				if ((drawRect.Width >= imageSize.Width) &&
					(drawRect.Height >= imageSize.Height))
				{
					// Draw the image using the detected size
					Rectangle bitmapDest = new Rectangle(drawRect.Left + horzSpace, drawRect.Top + vertSpace, imageSize.Width, imageSize.Height);
					if (attrs != null)
						g.DrawImage(image, bitmapDest, 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, attrs);
					else
						g.DrawImage(image, bitmapDest, 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel);
				}
				else
				{
					// We only want to draw part of the image
					int horzDif = imageSize.Width - drawRect.Width;
					// When the image is larger than the rectangle on an axis, that axis loses its
					// offset and the destination shrinks to the rectangle's size; the other axis
					// keeps its centring.
					int vertDif = imageSize.Height - drawRect.Height;

					// Cannot fit image as wide as the drawing area?
					if (horzDif > 0)
					{
						horzSpace = 0;
						imageSize.Width = drawRect.Width;
					}

					// Cannot fit image as high as the drawing area?
					if (vertDif > 0)
					{
						vertSpace = 0;
						imageSize.Height = drawRect.Height;
					}

					// Draw the image using the detected size
					Rectangle bitmapDest = new Rectangle(drawRect.Left + horzSpace, drawRect.Top + vertSpace, imageSize.Width, imageSize.Height);
					// Here the source is the whole image.Size, so GDI+ scales the full picture
					// down into the clipped destination rather than cropping it.
					if (attrs != null)
						g.DrawImage(image, bitmapDest, 0, 0, image.Size.Width, image.Size.Height, GraphicsUnit.Pixel, attrs);
					else
						g.DrawImage(image, bitmapDest, 0, 0, image.Size.Width, image.Size.Height, GraphicsUnit.Pixel);
				}
			}
		}

		/// <summary>
		/// Draws a menu item with the same background, content and border order as DrawItem, but
		/// with fixed options: no ImageAttributes, useImageSafe off, text centred both ways and
		/// never treated as checked.
		/// </summary>
		public static void DrawMenuItem(Graphics g,
										VisualStyle style,
										TabOrientation orientation,
										Rectangle drawRect,
										ItemState state,
										bool enabled,
										Side imageSide,
										Font font,
										Color textColor,
										Color backColor,
										string text,
										ImageTools image,
										Color pressedColor,
										Color hotColor,
										Color highlightColor,
										Color lightAt90,
										Color openColor,
										Color openBorderColor,
										BorderSides sides)
		{
			// State colours replace the gradient palette here: pressedColor, hotColor and
			// openColor fill the background, and openBorderColor edges an open item.
			FillBackgroundByState(g, style, orientation, drawRect, state, backColor, pressedColor, hotColor, highlightColor, lightAt90, openColor);
			DrawContent(g, style, orientation, drawRect, state, enabled, imageSide, font, textColor, backColor, text, image, null, false, StringAlignment.Center, StringAlignment.Center, false);
			DrawBorderByState(g, style, orientation, drawRect, state, backColor, pressedColor, hotColor, highlightColor, lightAt90, openBorderColor, sides);
		}

		/// <summary>
		/// Plain always fills with backColor; Tiled and Flat pick a solid colour by state; the
		/// rounded styles are not filled here at all.
		/// </summary>
		public static void FillBackgroundByState(Graphics g,
												 VisualStyle style,
												 TabOrientation orientation,
												 Rectangle drawRect,
												 ItemState state,
												 Color backColor,
												 Color pressedColor,
												 Color hotColor,
												 Color highlightColor,
												 Color lightAt90,
												 Color openColor)
		{
			switch(style)
			{
				case VisualStyle.Plain:
					using (SolidBrush backBrush = new SolidBrush(backColor))
						g.FillRectangle(backBrush, drawRect);
					break;
				case VisualStyle.Tiled:
				case VisualStyle.Flat:
					switch(state)
					{
						case ItemState.Normal:
							using (SolidBrush backBrush = new SolidBrush(backColor))
								g.FillRectangle(backBrush, drawRect);
							break;
						case ItemState.HotTrack:
							using (SolidBrush backBrush = new SolidBrush(hotColor))
								g.FillRectangle(backBrush, drawRect);
							break;
						case ItemState.Pressed:
							using (SolidBrush backBrush = new SolidBrush(pressedColor))
								g.FillRectangle(backBrush, drawRect);
							break;
						case ItemState.Open:
							using (SolidBrush backBrush = new SolidBrush(openColor))
								g.FillRectangle(backBrush, drawRect);
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Like DrawBorder, draws inside drawRect by shrinking it by one pixel; Normal items get no
		/// border in any style.
		/// </summary>
		public static void DrawBorderByState(Graphics g,
											 VisualStyle style,
											 TabOrientation orientation,
											 Rectangle drawRect,
											 ItemState state,
											 Color backColor,
											 Color pressedColor,
											 Color hotColor,
											 Color highlightColor,
											 Color lightAt90,
											 Color openBorderColor,
											 BorderSides sides)
		{
			Rectangle outerRect = new Rectangle(drawRect.Left, drawRect.Top, drawRect.Width-1, drawRect.Height-1);

			switch(style)
			{
				case VisualStyle.Plain:
					switch(state)
					{
						case ItemState.Normal:
							break;
						// Plain menu items look raised when hot, and sunken when pressed or open.
						case ItemState.HotTrack:
							DrawRaisedBorder(g, outerRect, backColor);
							break;
						case ItemState.Pressed:
						case ItemState.Open:
							DrawSunkenBorder(g, outerRect, backColor);
							break;
					}
					break;
				case VisualStyle.Tiled:
				case VisualStyle.Flat:
					switch(state)
					{
						case ItemState.Normal:
							break;
						case ItemState.HotTrack:
						case ItemState.Pressed:
							using (Pen borPen = new Pen(lightAt90))
								g.DrawRectangle(borPen, outerRect);
							break;
						case ItemState.Open:
							// With no joined side, an open item gets a full rectangle in
							// openBorderColor.
							if (sides == BorderSides.None)
							{
								using (Pen borPen = new Pen(openBorderColor))
									g.DrawRectangle(borPen, outerRect);
							}
							else
							{
								// Leave out the side that joins the opened area
								using (Pen borPen = new Pen(openBorderColor))
								{
									// Each edge is drawn unless sides names it, so sides equal to
									// Top draws only the bottom, left and right edges, leaving the
									// top open toward the area it joins.
									if (sides != BorderSides.Top)
										g.DrawLine(borPen, outerRect.Left, outerRect.Top, outerRect.Right, outerRect.Top);
									if (sides != BorderSides.Bottom)
										g.DrawLine(borPen, outerRect.Left, outerRect.Bottom, outerRect.Right, outerRect.Bottom);
									if (sides != BorderSides.Left)
										g.DrawLine(borPen, outerRect.Left, outerRect.Top, outerRect.Left, outerRect.Bottom);
									if (sides != BorderSides.Right)
										g.DrawLine(borPen, outerRect.Right, outerRect.Top, outerRect.Right, outerRect.Bottom);
								}
							}
							break;
					}
					break;
			}
		}

		public static void MeasureItemWidth(Graphics g,
											VisualStyle style,
											Rectangle drawRect,
											ItemState state,
											bool enabled,
											Font font,
											string text,
											Shortcut shortcut,
											bool showShortcut,
											bool showCheck,
											bool isChecked,
											bool isRadio,
											Size imageSize,
											ImageTools image,
											Color textColor,
											Color backColor,
											Color pressedColor,
											Color hotColor,
											Color highlightColor,
											Color lightAt90,
											Color openColor,
											Color openBorderColor)
		{
			int horzImageSpace = 0;
			int horzCheckSpace;

			// Do we need to display the check space?
			if (showCheck)
			{
				horzImageSpace = CheckMarkSize.Width;
				horzImageSpace += ItemPadding * 2;
			}

			// Does this item have its own image to display?
			if (imageSize.Width <= 0)
				horzImageSpace = CheckMarkSize.Width;
			else
				horzImageSpace += imageSize.Width;

			horzImageSpace += ItemPadding * 2;

			horzCheckSpace = CheckMarkSize.Width;
			horzCheckSpace += ItemPadding * 2;
		}

		/// <summary>
		/// Draws a single grip line centred across drawRect; Rounded, Standard and Modern draw
		/// nothing here.
		/// </summary>
		public static void DrawGrip(Graphics g,
									VisualStyle style,
									TabOrientation orientation,
									Rectangle drawRect,
									Color darkColor,
									Color lightColor)
		{
			switch(style)
			{
				case VisualStyle.Plain:
					using (Pen darkPen = new Pen(darkColor))
					{
						using (Pen lightPen = new Pen(lightColor))
						{
							if (orientation == TabOrientation.Horizontal)
							{
								// (Width - 2) / 2 centres a two pixel pair: width 10 puts the dark
								// line at Left + 4 and the light line at Left + 5.
								int x = drawRect.Left + (drawRect.Width - 2) / 2;
								g.DrawLine(darkPen, x, drawRect.Top + 2, x, drawRect.Bottom - 3);
								g.DrawLine(lightPen, x + 1, drawRect.Top + 2, x + 1, drawRect.Bottom - 3);
							}
							else
							{
								int y = drawRect.Top + (drawRect.Height - 2) / 2;
								g.DrawLine(darkPen, drawRect.Left + 2, y, drawRect.Right - 3, y);
								g.DrawLine(lightPen, drawRect.Left + 2, y + 1, drawRect.Right - 3, y + 1);
							}
						}
					}
					break;
				case VisualStyle.Flat:
					using (Pen darkPen = new Pen(darkColor))
					{
						if (orientation == TabOrientation.Horizontal)
						{
							int x = drawRect.Left + (drawRect.Width - 2) / 2;
							// The inset is a tenth of the length: height 20 gives inset 2, so the
							// line runs from Top + 2 to Bottom - 4.
							int inset = drawRect.Height / 10;
							g.DrawLine(darkPen, x, drawRect.Top + inset, x, drawRect.Bottom - inset - 2);
						}
						else
						{
							int y = drawRect.Top + (drawRect.Height - 2) / 2;
							int inset = drawRect.Width / 10;
							g.DrawLine(darkPen, drawRect.Left + inset, y, drawRect.Right - inset - 2, y);
						}
					}
					break;
				case VisualStyle.Tiled:
					using (Pen darkPen = new Pen(darkColor))
					{
						using (Pen lightPen = new Pen(lightColor))
						{
							if (orientation == TabOrientation.Horizontal)
							{
								int x = drawRect.Left + (drawRect.Width - 2) / 2;
								int inset = drawRect.Height / 10;
								g.DrawLine(darkPen, x, drawRect.Top + inset, x, drawRect.Bottom - inset - 2);
								// The light line sits one pixel right and starts and ends one
								// pixel lower than the dark line, so the pair reads as a bevel.
								g.DrawLine(lightPen, x + 1, drawRect.Top + inset + 1, x + 1, drawRect.Bottom - inset - 1);
							}
							else
							{
								int y = drawRect.Top + (drawRect.Height - 2) / 2;
								int inset = drawRect.Width / 10;
								g.DrawLine(darkPen, drawRect.Left + inset, y, drawRect.Right - inset - 2, y);
								g.DrawLine(lightPen, drawRect.Left + inset + 1, y + 1, drawRect.Right - inset - 1, y + 1);
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// rect is taken as inclusive pixel bounds: the top and left edges get the lightest tint
		/// and the right and bottom edges the dark tint, which looks raised.
		/// </summary>
		public static void DrawRaisedBorder(Graphics g, Rectangle rect, Color backColor)
		{
			using (Pen lightPen = new Pen(ControlPaint.LightLight(backColor)))
			{
				using (Pen darkPen = new Pen(ControlPaint.Dark(backColor)))
				{
					g.DrawLine(lightPen, rect.Left, rect.Bottom, rect.Left, rect.Top);
					g.DrawLine(lightPen, rect.Left, rect.Top, rect.Right, rect.Top);
					g.DrawLine(darkPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
					g.DrawLine(darkPen, rect.Right, rect.Bottom, rect.Left, rect.Bottom);
				}
			}
		}

		/// <summary>
		/// Uses the same edges and colours as DrawRaisedBorder but swaps them, dark on top and
		/// left, so the area looks pressed in.
		/// </summary>
		public static void DrawSunkenBorder(Graphics g, Rectangle rect, Color backColor)
		{
			using (Pen lightPen = new Pen(ControlPaint.LightLight(backColor)))
			{
				using (Pen darkPen = new Pen(ControlPaint.Dark(backColor)))
				{
					g.DrawLine(darkPen, rect.Left, rect.Bottom, rect.Left, rect.Top);
					g.DrawLine(darkPen, rect.Left, rect.Top, rect.Right, rect.Top);
					g.DrawLine(lightPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
					g.DrawLine(lightPen, rect.Right, rect.Bottom, rect.Left, rect.Bottom);
				}
			}
		}

		/// <summary>
		/// Draws a row of 2x2 dots with a shadow one pixel down and right, every 4 pixels, centred
		/// in rect along its length; vertical turns the row into a column.
		/// </summary>
		public static void DrawDotGrip(Graphics g, VisualStyle style, Rectangle rect, Color dotColor, Color shadowColor, bool vertical)
		{
			if (!vertical)
			{
				if (rect.Height >= 3)
				{
					// Count trace: width 20 gives space 12 and 3 dots; width 10 gives space 2,
					// which is at most 3, so 1 dot plus -1 / 4 = 0 more; width 5 ends at 0 dots
					// and nothing is drawn.
					int count = 0;
					int space = rect.Width;
					space -= 8;
					if (space <= 3)
					{
						count++;
						space -= 3;
					}
					count += space / 4;

					if (count > 0)
					{
						int top = (rect.Height - 3) / 2;
						// The row spans 3 pixels for the first dot and shadow plus 4 for each
						// extra dot: 3 dots take 11 pixels, so in width 20 the first dot starts at
						// 4.
						int length = 3 + (count - 1) * 4;
						int left = (rect.Width - length) / 2;
						using (SolidBrush dotBrush = new SolidBrush(dotColor))
						{
							using (SolidBrush shadowBrush = new SolidBrush(shadowColor))
							{
								for (int i = 0; i < count; i++)
								{
									// The shadow is filled before the dot so the dot stays on top
									// where the two overlap.
									g.FillRectangle(shadowBrush, rect.X + left + 1, rect.Y + top + 1, 2, 2);
									g.FillRectangle(dotBrush, rect.X + left, rect.Y + top, 2, 2);
									left += 4;
								}
							}
						}
					}
				}
			}
			else if (rect.Width >= 3)
			{
				int count = 0;
				int space = rect.Height;
				space -= 8;
				if (space <= 3)
				{
					count++;
					space -= 3;
				}
				count += space / 4;

				if (count > 0)
				{
					// Same count and centring as the horizontal row, with width and height swapped
					// and dots stepping down by 4.
					int left = (rect.Width - 3) / 2;
					int length = 3 + (count - 1) * 4;
					int top = (rect.Height - length) / 2;
					using (SolidBrush dotBrush = new SolidBrush(dotColor))
					{
						using (SolidBrush shadowBrush = new SolidBrush(shadowColor))
						{
							for (int i = 0; i < count; i++)
							{
								g.FillRectangle(shadowBrush, rect.X + left + 1, rect.Y + top + 1, 2, 2);
								g.FillRectangle(dotBrush, rect.X + left, rect.Y + top, 2, 2);
								top += 4;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Only the rounded styles get a background here, from FramePainter; other styles leave the
		/// control unpainted.
		/// </summary>
		public static void DrawControlBackground(Graphics g, Control control, VisualStyle style, Rectangle drawRect)
		{
			switch(style)
			{
				case VisualStyle.Rounded:
				case VisualStyle.Standard:
				case VisualStyle.Modern:
					FramePainter.FillBackground(g, style, drawRect);
					break;
			}
		}

		/// <summary>
		/// Fills the whole client area of the control.
		/// </summary>
		public static void DrawControlBackground(Graphics g, Control control, Color backColor, Color gradientEndColor, Color gradientStartColor, bool useGradient)
		{
			DrawControlBackground(g, control, backColor, gradientEndColor, gradientStartColor, useGradient, control.ClientRectangle);
		}

		public static void DrawControlBackground(Graphics g, Control control, Color backColor, Color gradientEndColor, Color gradientStartColor, bool useGradient, Rectangle drawRect)
		{
			// With a gradient, the brush spans the owning form rather than the control, so
			// neighbouring controls that share the form show one continuous left to right blend.
			if (useGradient)
			{
				// Gradient spans the whole owning form
				Form form = control.FindForm();
				Rectangle screenRect = control.RectangleToScreen(control.ClientRectangle);
				Rectangle gradientRect;
				if (form != null)
				{
					// This gives the control's position in form client coordinates; the size then
					// becomes the whole form's size.
					gradientRect = form.RectangleToClient(screenRect);
					gradientRect.Size = form.Size;
				}
				else
					gradientRect = control.ClientRectangle;

				// Negating the offset moves the gradient origin to where the form starts, seen
				// from the control's own coordinates; with no form the client rectangle starts at
				// 0, 0 and stays put.
				gradientRect.X = -gradientRect.X;
				gradientRect.Y = -gradientRect.Y;

				// The size check stops LinearGradientBrush from throwing on an empty rectangle, as
				// for a minimised or zero-size form; in that case nothing is filled.
				if ((gradientRect.Width > 0) && (gradientRect.Height > 0))
				{
					using (LinearGradientBrush gradBrush = new LinearGradientBrush(gradientRect, gradientStartColor, gradientEndColor, 0f))
						g.FillRectangle(gradBrush, drawRect);
				}
			}
			else
			{
				using (SolidBrush backBrush = new SolidBrush(backColor))
					g.FillRectangle(backBrush, drawRect);
			}
		}

		/// <summary>
		/// With system colours the Highlight colour is kept as it is and others are lightened by
		/// ControlPaint; otherwise the colour is blended with white by SplitterStyleResolver.Blend
		/// with 130.
		/// </summary>
		public static Color GetLightTint(Color color, bool useSystemColors)
		{
			if (useSystemColors)
			{
				if (color == SystemColors.Highlight)
					return SystemColors.Highlight;
				return ControlPaint.Light(color);
			}
			return SplitterStyleResolver.Blend(color, Color.White, 130);
		}

		/// <summary>
		/// Same pattern as GetLightTint, one step lighter: Highlight maps to Window, other system
		/// colours use LightLight, and the blend with white uses 70.
		/// </summary>
		public static Color GetLighterTint(Color color, bool useSystemColors)
		{
			if (useSystemColors)
			{
				if (color == SystemColors.Highlight)
					return SystemColors.Window;
				return ControlPaint.LightLight(color);
			}
			return SplitterStyleResolver.Blend(color, Color.White, 70);
		}

		/// <summary>
		/// Without system colours, the lighter tint is blended again with backColor using 128, so
		/// the tint leans toward the surface it sits on; with system colours this matches
		/// GetLighterTint.
		/// </summary>
		public static Color GetBlendedTint(Color color, Color backColor, bool useSystemColors)
		{
			if (useSystemColors)
			{
				if (color == SystemColors.Highlight)
					return SystemColors.Window;
				return ControlPaint.LightLight(color);
			}
			return SplitterStyleResolver.Blend(GetLighterTint(color, useSystemColors), backColor, 128);
		}

		/// <summary>
		/// Returns backColor unchanged; the flag plays no part, and the same holds for the four
		/// pass-through methods below.
		/// </summary>
		public static Color GetPlainColor(Color backColor, bool useSystemColors)
		{
			return backColor;
		}

		public static Color GetPassColor(Color color, bool useSystemColors)
		{
			return color;
		}

		public static Color GetSelectedColor(Color color, bool useSystemColors)
		{
			return color;
		}

		public static Color GetCheckedColor(Color color, bool useSystemColors)
		{
			return color;
		}

		public static Color GetFixedColor(Color color, bool useSystemColors)
		{
			return color;
		}

		/// <summary>
		/// Always ControlPaint.Dark, whatever the flag.
		/// </summary>
		public static Color GetDarkColor(Color backColor, bool useSystemColors)
		{
			return ControlPaint.Dark(backColor);
		}

		public static Color GetLightColor(Color backColor, bool useSystemColors)
		{
			return ControlPaint.Light(backColor);
		}

		public static Color GetFaintColor(Color backColor)
		{
			return GetFaintColor(backColor, false);
		}

		/// <summary>
		/// With system colours the colour is returned unchanged; otherwise it is blended with white
		/// using 200.
		/// </summary>
		public static Color GetFaintColor(Color backColor, bool useSystemColors)
		{
			if (useSystemColors)
				return backColor;
			return SplitterStyleResolver.Blend(backColor, Color.White, 200);
		}

		/// <summary>
		/// Control maps to ControlDark when system colours are on; every other case falls back to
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

		public static Size MeasureText(Graphics g, Font font, string text)
		{
			// MeasureString includes padding and trailing spaces; truncating then adding 1 rounds
			// each side up, so 40.3 by 12.8 becomes 41 by 13, and a whole 40.0 becomes 41.
			SizeF textSize = g.MeasureString(text, font);
			return new Size((int)textSize.Width + 1, (int)textSize.Height + 1);
		}

		/// <summary>
		/// Measures the drawn extent of the whole string as one character range, which leaves out
		/// trailing spaces and the padding MeasureString adds.
		/// </summary>
		public static Size MeasureTextExact(Graphics g, Font font, string text)
		{
			// Measure the character range so that trailing white space is ignored
			Region[] regions = new Region[1];
			// The large layout box stops the measured range from being clipped or wrapped for any
			// normal text length.
			RectangleF boundsRect = new RectangleF(0,0,9999,9999);
			CharacterRange[] characterRanges = { new CharacterRange(0, text.Length) };
			using (StringFormat format = new StringFormat())
			{
				format.SetMeasurableCharacterRanges(characterRanges);
				regions = g.MeasureCharacterRanges(text, font, boundsRect, format);
				boundsRect = regions[0].GetBounds(g);
			}
			// Width is the right edge of the measured range plus one, truncated; height comes from
			// the font's line height rather than the measured region.
			return new Size((int)(boundsRect.Right + 1.0f), (int)font.GetHeight());
		}

		public static Size CheckMarkSize
		{
			// Menu layout uses the loaded check mark bitmap's size as the width of the check
			// column.
			get { return _imageCheckMark.ImageSize; }
		}

		public static int ItemPadding
		{
			// Fixed margin of 2 pixels placed on each side of an image or check column.
			get { return 2; }
		}

		/// <summary>
		/// Places a box of size inside within outside, centred across the layout axis and pushed
		/// space pixels in from one edge; with Side.Top it sits against the bottom edge, with Left
		/// against the right edge, and with Right or any other value against the left edge.
		/// </summary>
		private static Rectangle CalculateAlignedRectangle(Rectangle outside, Size inside, Side side, TabOrientation orientation, int space)
		{
			// Convert from horizontal orientation coordinates to current orientation coordinates
			if (orientation == TabOrientation.Vertical)
			{
				// For vertical items the sides turn a quarter: Left becomes Top, Right becomes
				// Bottom, Top becomes Right and Bottom becomes Left, matching the rotated text.
				switch(side)
				{
					case Side.Left:
						side = Side.Top;
						break;
					case Side.Right:
						side = Side.Bottom;
						break;
					case Side.Top:
						side = Side.Right;
						break;
					case Side.Bottom:
						side = Side.Left;
						break;
				}
			}

			switch(side)
			{
				case Side.Top:
				{
					// Halving can go negative when inside is larger than outside, which moves the
					// box past the left edge by half the overflow.
					int horz = ((outside.Width - inside.Width) / 2);
					return new Rectangle(outside.Left + horz, outside.Bottom - inside.Height - space, inside.Width, inside.Height);
				}
				case Side.Bottom:
				{
					int horz = ((outside.Width - inside.Width) / 2);
					return new Rectangle(outside.Left + horz, outside.Top + space, inside.Width, inside.Height);
				}
				case Side.Left:
				{
					int vert = ((outside.Height - inside.Height) / 2);
					return new Rectangle(outside.Right - inside.Width - space, outside.Top + vert, inside.Width, inside.Height);
				}
				case Side.Right:
				default:
				{
					int vert = ((outside.Height - inside.Height) / 2);
					return new Rectangle(outside.Left + space, outside.Top + vert, inside.Width, inside.Height);
				}
			}
		}
		
		/// <summary>
		/// Returns the part of outside on the far side of position, with space trimmed at both
		/// ends; it uses the same side mapping as CalculateAlignedRectangle so text always lands
		/// opposite the image.
		/// </summary>
		private static Rectangle CalculateOppositeRectangle(Rectangle outside, Rectangle position, Side side, TabOrientation orientation, int space)
		{
			// Convert from horizontal orientation coordinates to current orientation coordinates
			if (orientation == TabOrientation.Vertical)
			{
				switch(side)
				{
					case Side.Left:
						side = Side.Top;
						break;
					case Side.Right:
						side = Side.Bottom;
						break;
					case Side.Top:
						side = Side.Right;
						break;
					case Side.Bottom:
						side = Side.Left;
						break;
				}
			}

			switch(side)
			{
				case Side.Top:
					// Runs from outside.Top + space down to space above the image, so the height
					// is position.Top - outside.Top - 2 * space; with spacing 0 it simply ends at
					// the image top.
					return new Rectangle(outside.Left, outside.Top + space, outside.Width, position.Top - outside.Top - space * 2);
				case Side.Bottom:
					return new Rectangle(outside.Left, position.Bottom + space, outside.Width, outside.Bottom - position.Bottom - space * 2);
				case Side.Left:
					return new Rectangle(outside.Left + space, outside.Top, position.Left - outside.Left - space * 2, outside.Height);
				case Side.Right:
				default:
					// Starts space after the image's right edge and stops space before
					// outside.Right; with outside 0 to 100, image ending at 30 and space 14, this
					// gives x 44 and width 42.
					return new Rectangle(position.Right + space, outside.Top, outside.Right - position.Right - space * 2, outside.Height);
			}
		}
	}
}
