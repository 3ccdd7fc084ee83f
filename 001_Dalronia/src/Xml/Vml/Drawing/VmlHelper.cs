using System.Drawing;

using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.XML;
using Dalronia.XML.Shapes;
using Dalronia.Core;

namespace Dalronia.XML.Vml.Drawing {
internal class VmlHelper {
		/// <summary>Builds the matrix that maps the coordinate origin and size onto the bounds.</summary>
		internal static AffineMatrix CreateMatrix(CoordinatePair origin, CoordinatePair size, Dalronia.Core.Rectangle2 bounds)
		 {
			if (origin == null && size == null) {
				return null;
			}

			double left;
			double top;
			if (origin != null) {
				left = origin.GetXLength();
				top = origin.GetYLength();
			} else {
				left = 0.0;
				top = 0.0;
			}

			double coordWidth;
			double coordHeight;
			if (size != null) {
				coordWidth = size.GetXLength() / bounds.Width;
				coordHeight = size.GetYLength() / bounds.Height;
			} else {
				coordWidth = 1000.0 / bounds.Width;
				coordHeight = 1000.0 / bounds.Height;
			}
			// Moves the flipped origin; coordHeight * bounds.Height equals the coordinate height.
			top = coordHeight * bounds.Height - top;

			// A zero scale is replaced by 1 so the divisions below do not produce infinities.
			if (coordWidth == 0.0) {
				coordWidth = 1.0;
			}
			if (coordHeight == 0.0) {
				coordHeight = 1.0;
			}
			return new AffineMatrix(1 / coordWidth, 0, 0, -1 / coordHeight, -left / coordWidth, top / coordHeight);
		}

		/// <summary>Calculates the final color of the line or stroke.</summary>
		/// <param name="color">The base color for the line.</param>
		/// <param name="fillColor">The fill color, because the fill can cover the stroke.</param>
		/// <param name="opacity">The opacity of the stroke, applied to the base color.</param>
		public static RgbColorValue ApplyOpacity(RgbColorValue color, RgbColorValue fillColor, double opacity)
		 {
			if (color == null) {
				return null;
			}
			return HideMatchingColor(WithOpacity(color, opacity), fillColor);
		}

		/// <summary>Calculates the color's opacity.</summary>
		private static RgbColorValue WithOpacity(RgbColorValue color, double opacity)
		 {
			// Keeps the RGB channels and replaces any alpha with the given opacity.
			System.Drawing.Color col = color.Color;
			RgbColor c = new RgbColor(col.R/255.0, color.Color.G/255.0, color.Color.B/255.0, opacity);
			return new RgbColorValue((System.Drawing.Color) c);
		}

		/// <summary>If the fill and stroke of this item are the same, the visible color is transparent</summary>
		private static RgbColorValue HideMatchingColor(RgbColorValue color, RgbColorValue fillColor)
		 {
			if (fillColor == null) {
				return color;
			} else {
				// The colour compare includes alpha, so after WithOpacity a stroke is hidden only
				// when the fill has that same alpha.
				if (color.Color == fillColor.Color) {
					return new RgbColorValue(System.Drawing.Color.Transparent);
				} else {
					return color;
				}
			}
		}
}
}
