/*
 * Holds a drawing-state record for pen rendering. Clone copies the transform, paths, colour list
 * and dash array so that each copy can change them independently, while the Font reference stays
 * shared. Color turns ColorValues into an opaque RGB colour according to ColorModel.
 */
namespace Dalronia.Fonts
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	
	public class PenDefaults
	{
		public PenDefaults()
		{
		}
	}
	
	sealed class PenSettings
	{
		public Font Font;
		public LineJoin LineJoin;
		public bool IsEnabled;
		
		/// <summary>
		/// Copies the mutable reference members so that later edits to one state do not leak into
		/// the other.
		/// </summary>
		public PenSettings Clone()
		{
			return new PenSettings()
			{
				ClipPath = (GraphicsPath)ClipPath.Clone(),
				ColorValues = (ArrayList)ColorValues.Clone(), ColorModel = ColorModel, Transform = Transform.Clone(),
				Origin = Origin, DashPattern = (int[])DashPattern.Clone(), DashOffset = DashOffset,
				Font = Font, LineCap = LineCap, LineJoin = LineJoin, StrokeScale = StrokeScale,
				MiterLimit = MiterLimit, Path = (GraphicsPath)Path.Clone(), IsEnabled = IsEnabled,
			};
		}
		
		public Matrix Transform = new Matrix();
		public Point Origin = Point.Empty;
		public GraphicsPath Path = new GraphicsPath();
		public GraphicsPath ClipPath = new GraphicsPath();
		public FontSubtype ColorModel = FontSubtype.Gray;
		/// <summary>
		/// Starts as a single zero component, matching the default Gray model.
		/// </summary>
		public ArrayList ColorValues = new ArrayList(new double[] {0});
		public int StrokeScale = 1;
		public LineCap LineCap = LineCap.NoAnchor;
		public float MiterLimit = 10;
		public int[] DashPattern = new int[0];
		public int DashOffset = 1;
		
		public Color Color
		{
			// Rgb reads three components, Gray repeats one, and Cmyk computes each channel as 1 -
			// min(1, ink + black). For example, cyan 0.2 with black 0.5 gives red ToByte(0.3). Any
			// other model leaves the colour black.
			get
			{
				int red = 0;
				int green = 0;
				int blue = 0;
				
				switch (ColorModel)
				{
					case FontSubtype.Rgb:
						
						red = ColorMath.ToByte((double)ColorValues[0]);
						green = ColorMath.ToByte((double)ColorValues[1]);
						blue = ColorMath.ToByte((double)ColorValues[2]);
						break;
					case FontSubtype.Gray:
						
						int gray = ColorMath.ToByte((double)ColorValues[0]);
						red = green = blue = gray;
						break;
					case FontSubtype.Cmyk:
						
						var cyan = (double)ColorValues[0];
						var magenta = (double)ColorValues[1];
						var yellow = (double)ColorValues[2];
						var black = (double)ColorValues[3];
						red = ColorMath.ToByte(1 - System.Math.Min(1, cyan + black));
						green = ColorMath.ToByte(1 - System.Math.Min(1, magenta + black));
						blue = ColorMath.ToByte(1 - System.Math.Min(1, yellow + black));
						break;
				}

				return Color.FromArgb(red, green, blue);
			}
		}
	}
}
