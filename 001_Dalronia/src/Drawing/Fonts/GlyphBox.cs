/*
 * Holds a glyph's width and height with four edge offsets. The constructor centers the glyph
 * horizontally, so Left and Right start equal. The side bearings are derived from those offsets,
 * and a shared all-NaN box marks an absent value.
 */
using System;
namespace Dalronia.Drawing.Fonts
{
	internal struct GlyphBox
	{
		public double	Width, Height;
		public double	Left, Right, Bottom, Top;
		public GlyphBox(double width, double height, double strideWidth, double strideHeight, double lineHeight, double lineAscent)
		{
			Width = width; Height = height;
			// For example, lineHeight 12 and strideWidth 8 give Left = Right = 2, so
			// LeftSideBearing is (Width + 2 - 2) / 2, that is Width / 2.
			Right = Left = (lineHeight - strideWidth) / 2;
			Top = lineAscent;
			Bottom = -strideHeight;
		}
		public double LeftSideBearing
		{
			get
			{
				return (Width + Left - Right) / 2;
			}
		}
		public double RightSideBearing
		{
			get
			{
				return (Width + Right - Left) / 2;
			}
		}
		public double TopSideBearing
		{
			get
			{
				return (Height + Top - Bottom) / 2;
			}
		}
		public double BottomSideBearing
		{
			get
			{
				return (Height + Bottom - Top) / 2;
			}
		}
		public static GlyphBox NaN
        {
            get { return _NaN; }
        }
		public bool IsNaN
		{
			get
			{
				return Double.IsNaN(Width) || Double.IsNaN(Height) || Double.IsNaN(Left) || Double.IsNaN(Right) || Double.IsNaN(Top) || Double.IsNaN(Bottom);
			}
		}
		/// <summary>
		/// Every field is NaN, so IsNaN is true for it; because GlyphBox is a struct, the NaN
		/// property hands out copies.
		/// </summary>
		private static GlyphBox _NaN = new GlyphBox(Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN);
	}
}
