/*
 * Static drawing helpers built on GDI+ and raw GDI calls. They measure text, draw text turned half
 * a turn, draw three-line raised and sunken bevels, and paint inverted frames straight onto the
 * screen device context. The inverted frames merge one frame region per rectangle, clip the screen
 * to it and invert through a checkerboard pattern brush. That brush is created on first use and
 * kept in a static field. The private constructor stops the class from being instantiated.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Win32;

namespace Ui.Rendering
{
	public sealed class GdiHelpers
	{
		private const uint PatInvert = 0x005A0049;

		/// <summary>
		/// Holds the brush handle from GetPatternBrush; it is shared by every call and never
		/// deleted here.
		/// </summary>
		private static IntPtr _bkBrush = IntPtr.Zero;

		private GdiHelpers()
		{
		}

		public static Size MeasureTextSize(Graphics graphics, Font font, string text)
		{
			Region[] ranges;
			// The 9999-pixel square layout box leaves room for long text when it is measured.
			RectangleF layoutRect = new RectangleF(0, 0, 9999, 9999);

			CharacterRange[] characterRanges = new CharacterRange[] { new CharacterRange(0, text.Length) };
			using (StringFormat sf = new StringFormat())
			{
				sf.SetMeasurableCharacterRanges(characterRanges);

				ranges = graphics.MeasureCharacterRanges(text, font, layoutRect, sf);
				layoutRect = ranges[0].GetBounds(graphics);
			}

			// Width is the right edge of the measured region plus one pixel, truncated to an
			// integer. Height is the font's line height, not the measured height as in
			// MeasureTextBounds.
			return new Size((int)(layoutRect.Right + 1), (int)font.GetHeight());
		}

		public static void DrawUpsideDownText(Graphics graphics, string text, Font font, Rectangle bounds, Brush brush, StringFormat format)
		{
			// The container keeps the transform local; EndContainer restores the caller's graphics
			// state.
			GraphicsContainer container = graphics.BeginContainer();
			// With the translation applied after the rotation, a point x maps to 2*Left + Width -
			// x, so the bounds land back on themselves. For example, with Left 10 and Width 40, x
			// 10 maps to 50 and x 50 maps to 10.
			graphics.TranslateTransform(bounds.Left * 2 + bounds.Width, bounds.Top * 2 + bounds.Height);
			graphics.RotateTransform(180f);

			graphics.DrawString(text, font, brush, bounds, format);
			graphics.EndContainer(container);
		}

		public static void DrawRaisedEdge(Graphics graphics, Rectangle rectangle, Color lightColor, Color faceColor, Color shadowColor, Color darkShadowColor)
		{
			// Rectangles two pixels or less in either direction draw nothing, because the bevel
			// needs three lines on each edge.
			if (rectangle.Width <= 2 || rectangle.Height <= 2)
			{
				return;
			}

			using (Pen p1 = new Pen(lightColor)) 
			using (Pen p2 = new Pen(faceColor)) 
			using (Pen p3 = new Pen(shadowColor)) 
			using (Pen p4 = new Pen(darkShadowColor))
			{
				int left = rectangle.Left, top = rectangle.Top, right = rectangle.Right, bottom = rectangle.Bottom;
				// Rectangle.Right and Bottom are exclusive, so the outermost lines sit at right -
				// 1 and bottom - 1. Each inner line is inset one more pixel at both ends, so the
				// edges meet diagonally at the corners.
				graphics.DrawLine(p2, right - 1, top, left + 0, top); // top light no 2
				graphics.DrawLine(p1, right - 2, top + 1, left + 1, top + 1); // top light no 1
				graphics.DrawLine(p2, right - 3, top + 2, left + 2, top + 2); // top light no 0

				graphics.DrawLine(p2, left + 0, top, left + 0, bottom - 1); // left light no 2
				graphics.DrawLine(p1, left + 1, top + 1, left + 1, bottom - 2); // left light no 1
				graphics.DrawLine(p2, left + 2, top + 2, left + 2, bottom - 3); // left light no 0

				graphics.DrawLine(p4, right - 1, top + 1, right - 1, bottom - 1); // right shadow no 2
				graphics.DrawLine(p3, right - 2, top + 2, right - 2, bottom - 2); // right shadow no 1
				graphics.DrawLine(p2, right - 3, top + 3, right - 3, bottom - 3); // right shadow no 0

				graphics.DrawLine(p4, right - 1, bottom - 1, left + 0, bottom - 1); // bottom shadow no 2
				graphics.DrawLine(p3, right - 2, bottom - 2, left + 1, bottom - 2); // bottom shadow no 1
				graphics.DrawLine(p2, right - 3, bottom - 3, left + 2, bottom - 3); // bottom shadow no 0
			}
		}

		public static void DrawRaisedEdgeSide(Graphics graphics, Rectangle rectangle, Color lightColor, Color faceColor, Color shadowColor, Color darkShadowColor, bool topSide)
		{
			if (rectangle.Width <= 2 || rectangle.Height <= 2)
			{
				return;
			}

			using (Pen p1 = new Pen(lightColor)) 
			using (Pen p2 = new Pen(faceColor)) 
			using (Pen p3 = new Pen(shadowColor)) 
			using (Pen p4 = new Pen(darkShadowColor))
			{
				int left = rectangle.Left, top = rectangle.Top, right = rectangle.Right, bottom = rectangle.Bottom;

				// Draws only one edge, and each line runs the full width from left to right - 1
				// with no inset, so separate pieces join without diagonal corners.
				if (topSide)
				{
					graphics.DrawLine(p2, right - 1, top, left, top); // top light no 2
					graphics.DrawLine(p1, right - 1, top + 1, left, top + 1); // top light no 1
					graphics.DrawLine(p2, right - 1, top + 2, left, top + 2); // top light no 0
				}
				else
				{
					graphics.DrawLine(p4, right - 1, bottom - 1, left, bottom - 1); // bottom shadow no 2
					graphics.DrawLine(p3, right - 1, bottom - 2, left, bottom - 2); // bottom shadow no 1
					graphics.DrawLine(p2, right - 1, bottom - 3, left, bottom - 3); // bottom shadow no 0
				}
			}
		}

		public static void DrawSunkenEdge(Graphics graphics, Rectangle rectangle, Color lightColor, Color faceColor, Color shadowColor, Color darkShadowColor)
		{
			if (rectangle.Width <= 2 || rectangle.Height <= 2)
			{
				return;
			}

			using (Pen p1 = new Pen(lightColor)) 
			using (Pen p2 = new Pen(faceColor)) 
			using (Pen p3 = new Pen(shadowColor)) 
			using (Pen p4 = new Pen(darkShadowColor))
			{
				int left = rectangle.Left, top = rectangle.Top, right = rectangle.Right, bottom = rectangle.Bottom;
				// Mirrors DrawRaisedEdge with the colours moved: top and left take shadow, then
				// dark shadow, then face. Right and bottom take light, then face twice.
				graphics.DrawLine(p3, right - 1, top, left + 0, top); // top shadow no 2
				graphics.DrawLine(p4, right - 2, top + 1, left + 1, top + 1); // top shadow no 1
				graphics.DrawLine(p2, right - 3, top + 2, left + 2, top + 2); // top shadow no 0

				graphics.DrawLine(p3, left + 0, top, left + 0, bottom - 1); // left shadow no 2
				graphics.DrawLine(p4, left + 1, top + 1, left + 1, bottom - 2); // left shadow no 1
				graphics.DrawLine(p2, left + 2, top + 2, left + 2, bottom - 3); // left shadow no 0

				graphics.DrawLine(p1, right - 1, top + 1, right - 1, bottom - 1); // right light no 2
				graphics.DrawLine(p2, right - 2, top + 2, right - 2, bottom - 2); // right light no 1
				graphics.DrawLine(p2, right - 3, top + 3, right - 3, bottom - 3); // right light no 0

				graphics.DrawLine(p1, right - 1, bottom - 1, left + 0, bottom - 1); // bottom light no 2
				graphics.DrawLine(p2, right - 2, bottom - 2, left + 1, bottom - 2); // bottom light no 1
				graphics.DrawLine(p2, right - 3, bottom - 3, left + 2, bottom - 3); // bottom light no 0
			}
		}

		public static void DrawSunkenEdgeSide(Graphics graphics, Rectangle rectangle, Color lightColor, Color faceColor, Color shadowColor, Color darkShadowColor, bool topSide)
		{
			if (rectangle.Width <= 2 || rectangle.Height <= 2)
			{
				return;
			}

			using (Pen p1 = new Pen(lightColor)) 
			using (Pen p2 = new Pen(faceColor)) 
			using (Pen p3 = new Pen(shadowColor)) 
			using (Pen p4 = new Pen(darkShadowColor))
			{
				int left = rectangle.Left, top = rectangle.Top, right = rectangle.Right, bottom = rectangle.Bottom;

				// Same layout as DrawRaisedEdgeSide with the sunken colours: shadow lines along
				// the top, and a light line above two face lines along the bottom.
				if (topSide)
				{
					graphics.DrawLine(p3, right - 1, top, left, top); // top shadow no 2
					graphics.DrawLine(p4, right - 1, top + 1, left, top + 1); // top shadow no 1
					graphics.DrawLine(p2, right - 1, top + 2, left, top + 2); // top shadow no 0
				}
				else
				{
					graphics.DrawLine(p1, right - 1, bottom - 1, left, bottom - 1); // bottom light no 2
					graphics.DrawLine(p2, right - 1, bottom - 2, left, bottom - 2); // bottom light no 1
					graphics.DrawLine(p2, right - 1, bottom - 3, left, bottom - 3); // bottom light no 0
				}
			}
		}

		public static void DrawInvertedRectangle(Rectangle rectangle, int frameWidth)
		{
			// Wraps the single rectangle in an array so that one code path handles the region and
			// the device context.
			DrawInvertedRectangles(new Rectangle[] { rectangle }, frameWidth);
		}

		public static void DrawInvertedRectangles(Rectangle[] rectangles, int frameWidth)
		{
			// An empty array draws nothing and never takes a device context.
			if (rectangles.Length > 0)
			{
				// Determine region
				IntPtr region = CreateFrameRegion(rectangles[0], frameWidth);
				// Each further frame region is merged into the first one and its temporary handle
				// is deleted straight away.
				for (int x = 1; x < rectangles.Length; ++x)
				{
					IntPtr rgn = CreateFrameRegion(rectangles[x], frameWidth);

					GdiNative.CombineRgn(region, region, rgn, 3);

					// Delete the temp region
					GdiNative.DeleteObject(rgn);
				}

				// Retrieve the device context
				IntPtr dc = NativeMethods.GetDC(IntPtr.Zero);

				// Select the region we want to paint
				GdiNative.SelectClipRgn(dc, region);

				// Find out the dimensions of the clip box
				NativeRect rc = new NativeRect();
				// The device context comes from GetDC with a zero window handle, which is the
				// whole screen, so the inversion lands over whatever windows lie there. PatBlt
				// fills the clip box that bounds the selected region, and the clip keeps the
				// change to the region's pixels. Because the pattern-invert operation XORs the
				// brush into the screen, repeating the call with the same rectangles restores the
				// pixels.
				GdiNative.GetClipBox(dc, ref rc);

				// Get our pattern brush
				IntPtr brush = GetPatternBrush();

				// Select the brush that we want to draw with
				IntPtr oldBrush = GdiNative.SelectObject(dc, brush);

				// Draw
				GdiNative.PatBlt(dc, rc.Left, rc.Top, rc.Right - rc.Left, rc.Bottom - rc.Top, 
					PatInvert);

				// Restore
				GdiNative.SelectObject(dc, oldBrush);
				// The old brush and an empty clip are put back before the screen context is
				// released; the region is deleted, but the cached brush stays.
				GdiNative.SelectClipRgn(dc, IntPtr.Zero);

				// Finalize
				GdiNative.DeleteObject(region);

				// Release the DC
				NativeMethods.ReleaseDC(IntPtr.Zero, dc);
			}
		}

		public static Size MeasureTextBounds(Graphics graphics, Font font, string text)
		{
			CharacterRange[] characterRanges = { new CharacterRange(0, text.Length) };
			// Measures like MeasureTextSize but in a 1000-pixel box, and takes the height from the
			// measured bottom plus one rather than from the font.
			RectangleF layoutRect = new RectangleF(0, 0, 1000, 1000);
			using (StringFormat sf = new StringFormat())
			{
				sf.SetMeasurableCharacterRanges(characterRanges);
				Region[] ranges = new Region[1];
				ranges = graphics.MeasureCharacterRanges(text, font, layoutRect, sf);
				layoutRect = ranges[0].GetBounds(graphics);
			}
			return new Size((int)(layoutRect.Right + 1), (int)(layoutRect.Bottom + 1));
		}

		private static IntPtr CreateFrameRegion(Rectangle rectangle, int frameWidth)
		{
			NativeRect rcOuter = new NativeRect();
			rcOuter.Left = rectangle.Left;
			rcOuter.Top = rectangle.Top;
			rcOuter.Right = rectangle.Right;
			rcOuter.Bottom = rectangle.Bottom;

			IntPtr outerRgn = GdiNative.CreateRectRgnIndirect(ref rcOuter);
			// The inner box is made only when frameWidth is positive and smaller than both the
			// width and the height. Otherwise the whole rectangle comes back as one region. For
			// example, 100 by 40 at width 4 gives an inner box inset 4 on every side.
			if (frameWidth > 0 && rectangle.Width > frameWidth && rectangle.Height > frameWidth)
			{
				NativeRect rcInner = new NativeRect();
				rcInner.Left = rcOuter.Left + frameWidth;
				rcInner.Top = rcOuter.Top + frameWidth;
				rcInner.Right = rcOuter.Right - frameWidth;
				rcInner.Bottom = rcOuter.Bottom - frameWidth;

				IntPtr innerRgn = GdiNative.CreateRectRgnIndirect(ref rcInner);
				NativeRect rc = new NativeRect();
				rc.Left = 0;
				rc.Top = 0;
				rc.Right = 0;
				rc.Bottom = 0;

				// The empty region only receives the combined result. Both source regions are then
				// deleted, and the caller owns and deletes the returned handle.
				IntPtr rgn = GdiNative.CreateRectRgnIndirect(ref rc);
				GdiNative.CombineRgn(rgn, outerRgn, innerRgn, 3);
				
				GdiNative.DeleteObject(outerRgn);
				GdiNative.DeleteObject(innerRgn);
				return rgn;
			}
			return outerRgn;
		}

		private static IntPtr GetPatternBrush()
		{
			// The brush is built only once; every later call returns the same handle.
			if (_bkBrush == IntPtr.Zero)
			{
				System.Drawing.Bitmap bitmap = new Bitmap(8, 8, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				Color clrLight = Color.FromArgb(255, 255, 255, 255);
				Color clrDark = Color.FromArgb(255, 0, 0, 0);

				// f flips after each pixel and once more at the end of each row, so every row
				// starts with the opposite colour to the row above. This makes an alternating
				// white and black checkerboard across the 8 by 8 tile.
				bool f = true;
				for (int y = 0; y < 8; ++y)
				{
					for (int x = 0; x < 8; ++x)
					{
						bitmap.SetPixel(x, y, f ? clrLight : clrDark);
						f = !f;
					}
					f = !f;
				}
				// GetHbitmap creates a GDI bitmap handle from the tile, and the brush info passes
				// that handle in lbHatch.
				IntPtr pBits = bitmap.GetHbitmap();

				NativeBrushInfo lBitmap = new NativeBrushInfo();
				lBitmap.lbStyle = 3;
				lBitmap.lbHatch = (uint)pBits.ToInt32();

				_bkBrush = GdiNative.CreateBrushIndirect(ref lBitmap);
			}
			return _bkBrush;
		}
	}
}
