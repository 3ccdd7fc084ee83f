/*
 * Turns a gradient colour value into a GDI+ brush. The constructor may fit the colour to a
 * bounding box, then keeps its StitchingFunction colour space, its alpha, a matrix and, for the
 * non-separated case, a Blend produced by the fit. CreateBrush composes the transforms for the
 * target Graphics. It builds a PathGradientBrush when UpperBound.HasSeparation is set and a
 * LinearGradientBrush otherwise. Both take their colours from BuildColorBlend, which flattens the
 * function's merged stops into GDI+ ColorBlend arrays.
 */
using BoundsSpace = Dalronia.IBoxGeometry;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing;
using Dalronia.Collections;

namespace Dalronia.Drawing.Fonts {
	using Matrix2 = Dalronia.Drawing.Matrix2;
	using Bounds = Dalronia.BoundingBox;
	using ColorTriple = Dalronia.Drawing.Colors.GradientPoint;
	using Vector = Dalronia.Vector;
	internal class GradientBrushBuilder {
		/// <summary>
		/// Stays null unless bounds were given and the colour space has no separation. CreateBrush
		/// then either resamples the stop colours along it or sets it as the brush's Blend.
		/// </summary>
		private readonly System.Drawing.Drawing2D.Blend blend;
		private readonly StitchingFunction function;
		/// <summary>
		/// Applied to every stop as 255 * alpha truncated to int, so 0.5 gives 127; a result
		/// outside 0..255 makes Color.FromArgb throw.
		/// </summary>
		private readonly double alpha;
		private readonly Matrix2 matrix;
		private readonly ColorSpaceConverter converter = new ColorSpaceConverter();
		/// <summary>
		/// The cast of color.ColorSpace to StitchingFunction is unconditional, so a colour in any
		/// other space throws InvalidCastException.
		/// </summary>
		public GradientBrushBuilder(ColorValue2 color, Matrix2 matrix, Bounds bounds) {
			if (bounds != null) {
				// The separated case uses the FitToBounds overload without an out Blend, so blend
				// stays null for radial gradients.
				if (((StitchingFunction) color.ColorSpace).UpperBound.HasSeparation) {
					color = color.FitToBounds((BoundsSpace) bounds, ColorValue2.DefaultMode);
				} else {
					color = color.FitToBounds(bounds, ColorValue2.DefaultMode, out blend);
				}
			}
			function = (StitchingFunction) color.ColorSpace;
			alpha = color.Alpha;
			this.matrix = matrix;
		}

		/// <summary>
		/// Produces parallel position and colour lists for GDI+. With reverse set, stops are walked
		/// from last to first and each position p becomes 1 - p, because a PathGradientBrush counts
		/// 0 at the boundary and 1 at the centre. A stop whose StartColor and Out differ becomes
		/// two entries 0.0005 apart, making a hard edge. For example, a middle stop at 0.5 with
		/// StartColor red and Out blue yields 0.5 red and 0.5005 blue in the forward walk.
		/// </summary>
		private ColorBlend BuildColorBlend(IList<ColorStop> stops, bool reverse) {
			List<float> positions = new List<float>();
			List<System.Drawing.Color> colors = new List<System.Drawing.Color>();
			if (reverse) {
				ColorStop previous = null;
				for (int i = stops.Count - 1; i > -1; i--) {
					ColorStop stop = stops[i];
					if (previous != null) {
						// A stop at the same position as the previous one, when the last two
						// positions already coincide, only overwrites the last colour, so no third
						// entry is added at that position.
						if (System.Math.Abs(previous.Position - stop.Position) < 1.0e-3 && positions.Count > 1 && System.Math.Abs(positions[positions.Count - 1] - positions[positions.Count - 2]) < 1.0e-3) {
							colors[colors.Count - 1] = System.Drawing.Color.FromArgb((int) (255 * alpha), converter.ToSystemColor(stop.StartColor));
						} else {
							positions.Add((float) (1 - stop.Position));
							// Reversed, the pair is swapped so that Out comes first; i > 0 keeps
							// the original first stop, visited last, from being split.
							if (stop.StartColor != null && stop.Out != null && !stop.StartColor.Equals(stop.Out) && i > 0) {
								colors.Add(System.Drawing.Color.FromArgb((int) (255 * alpha), converter.ToSystemColor(stop.Out)));
								colors.Add(System.Drawing.Color.FromArgb((int) (255 * alpha), converter.ToSystemColor(stop.StartColor)));
								positions.Add((float) (1 - stop.Position + 0.0005));
							} else if (stop.StartColor == null) {
								colors.Add(System.Drawing.Color.FromArgb((int) (255 * alpha), converter.ToSystemColor(stop.Out)));
							} else {
								colors.Add(System.Drawing.Color.FromArgb((int) (255 * alpha), converter.ToSystemColor(stop.StartColor)));
							}
						}
					} else {
						colors.Add(System.Drawing.Color.FromArgb((int) (255 * alpha), converter.ToSystemColor(stop.StartColor)));
						positions.Add((float) (1 - stop.Position));
					}

					previous = stop;
				}
			} else {
				ColorStop previous = null;
				for (int i = 0; i < stops.Count; i++) {
					ColorStop stop = stops[i];
					if (previous != null) {
						if (System.Math.Abs(previous.Position - stop.Position) < 1.0e-3 && positions.Count > 1 && System.Math.Abs(positions[positions.Count - 1] - positions[positions.Count - 2]) < 1.0e-3) {
							colors[colors.Count - 1] = System.Drawing.Color.FromArgb((int) (255 * alpha), converter.ToSystemColor(stop.Out));
						} else {
							positions.Add((float) stop.Position);
							if (stop.StartColor != null && stop.Out != null && !stop.StartColor.Equals(stop.Out) && i < stops.Count - 1) {
								colors.Add(System.Drawing.Color.FromArgb((int) (255 * alpha), converter.ToSystemColor(stop.StartColor)));
								colors.Add(System.Drawing.Color.FromArgb((int) (255 * alpha), converter.ToSystemColor(stop.Out)));
								positions.Add((float) stop.Position + 0.0005f);
							} else if (stop.Out == null) {
								colors.Add(System.Drawing.Color.FromArgb((int) (255 * alpha), converter.ToSystemColor(stop.StartColor)));
							} else {
								colors.Add(System.Drawing.Color.FromArgb((int) (255 * alpha), converter.ToSystemColor(stop.Out)));
							}
						}
					} else {
						colors.Add(System.Drawing.Color.FromArgb((int) (255 * alpha), converter.ToSystemColor(stop.Out)));
						positions.Add((float) stop.Position);
					}

					previous = stop;
				}
			}

			// Drops the middle of any three equal consecutive colours, since interpolating between
			// equal colours gives the same result. The i-- rechecks the same index against the
			// shifted lists, so A, A, A, B becomes A, A, B.
			for (int i = 0; i < positions.Count - 2; i++) {
				System.Drawing.Color current = colors[i];
				if (current.Equals(colors[i + 1])) {
					if (colors[i].Equals(colors[i + 2])) {
						colors.RemoveAt(i + 1);
						positions.RemoveAt(i + 1);
						i--;
					}
				}
			}

			// GDI+ expects the first position to be 0 and the last 1 when this blend is assigned
			// to InterpolationColors.
			ColorBlend result = new ColorBlend(positions.Count);
			positions.CopyTo(result.Positions);
			colors.CopyTo(result.Colors);
			return result;
		}

		/// <summary>
		/// Composes the inverse of the Graphics' current transform with pageMatrix, the builder's
		/// matrix and the function's Transform, in that order. It then maps the gradient's points
		/// through the result.
		/// </summary>
		public System.Drawing.Brush CreateBrush(System.Drawing.Graphics graphics, Matrix2 pageMatrix) {
			Matrix2 combined = Matrix2.Identity;
			float[] elements = graphics.Transform.Elements;
			Matrix2 deviceMatrix = new Matrix2(elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
			combined = combined.Multiply(deviceMatrix.Invert());
			combined = combined.Multiply(pageMatrix);
			combined = combined.Multiply(matrix);
			combined = combined.Multiply(function.Transform);
			if (function.UpperBound.HasSeparation) {
				// The circle's X, Y and R give the outer ellipse, which is built untransformed and
				// then mapped point by point, so any rotation or skew in the combined matrix
				// carries into the brush outline.
				ColorTriple circle = function.UpperBound;
				IList<ColorStop> stops = function.MergeStops();
				System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
				Vector center = new Vector(circle.X, circle.Y);
				// LowerBound becomes the CenterPoint, where position 1 of the reversed blend is
				// drawn.
				Vector focus = combined.Transform(new Vector(function.LowerBound.X, function.LowerBound.Y));
				path.AddEllipse((float) (center.X - circle.R), (float) (center.Y - circle.R), (float) (2 * circle.R), (float) (2 * circle.R));
				path.CloseFigure();
				System.Drawing.Drawing2D.PathData data = path.PathData;
				// The transformed points are written back into data, and a new GraphicsPath is
				// built from data.Points and data.Types so that these coordinates are the ones
				// used.
				for (int i = 0; i < path.PathPoints.Length; i++) {
					Vector point = new Vector(data.Points[i].X, data.Points[i].Y);
					point = combined.Transform(point);
					data.Points[i] = new System.Drawing.PointF((float) point.X, (float) point.Y);
				}

				return new System.Drawing.Drawing2D.PathGradientBrush(new System.Drawing.Drawing2D.GraphicsPath(data.Points, data.Types)) {
					CenterPoint = new System.Drawing.PointF((float) focus.X, (float) focus.Y),
					InterpolationColors = BuildColorBlend(stops, true)
				};
			} else {
				Vector start = combined.Transform(new Vector(function.LowerBound.X, function.LowerBound.Y));
				Vector end = combined.Transform(new Vector(function.UpperBound.X, function.UpperBound.Y));
				combined.Transform(new Vector(function.LowerBound.X + function.UpperBound.Y - function.LowerBound.Y, function.LowerBound.Y - (function.UpperBound.X - function.LowerBound.X)));
				ColorBlend colorBlend = BuildColorBlend(function.MergeStops(), false);
				// The constructor's two colours are the first and last blend entries; when there
				// are more than two, InterpolationColors below replaces them.
				System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.PointF((float) start.X, (float) start.Y), new System.Drawing.PointF((float) end.X, (float) end.Y), colorBlend.Colors[0], colorBlend.Colors[colorBlend.Colors.Length - 1]);
				if (colorBlend.Colors.Length > 2 && blend == null) {
					brush.InterpolationColors = colorBlend;
				} else if (colorBlend.Colors.Length > 2) {
					System.Drawing.Color[] resampledColors = new System.Drawing.Color[blend.Factors.Length];
					int count = 0;
					float[] resampledPositions = new float[blend.Factors.Length];
					for (int i = 0; i < blend.Factors.Length; i++) {
						float factor = blend.Factors[i];
						for (int j = 0; j < colorBlend.Positions.Length; j++) {
							if (factor == colorBlend.Positions[j]) {
								resampledPositions[count] = blend.Positions[i];
								resampledColors[count++] = colorBlend.Colors[j];
								break;
							} else if (factor < colorBlend.Positions[j]) {
								resampledPositions[count] = blend.Positions[i];
								float a = ((factor - colorBlend.Positions[j - 1]) * colorBlend.Colors[j].A / (colorBlend.Positions[j] - colorBlend.Positions[j - 1])) + ((colorBlend.Positions[j] - factor) * colorBlend.Colors[j - 1].A /
								                                                                                                                                             (colorBlend.Positions[j] - colorBlend.Positions[j - 1]));
								float r = ((factor - colorBlend.Positions[j - 1]) * colorBlend.Colors[j].R / (colorBlend.Positions[j] - colorBlend.Positions[j - 1])) + ((colorBlend.Positions[j] - factor) * colorBlend.Colors[j - 1].R /
								                                                                                                                                             (colorBlend.Positions[j] - colorBlend.Positions[j - 1]));
								float g = ((factor - colorBlend.Positions[j - 1]) * colorBlend.Colors[j].G / (colorBlend.Positions[j] - colorBlend.Positions[j - 1])) + ((colorBlend.Positions[j] - factor) * colorBlend.Colors[j - 1].G /
								                                                                                                                                             (colorBlend.Positions[j] - colorBlend.Positions[j - 1]));
								float b = ((factor - colorBlend.Positions[j - 1]) * colorBlend.Colors[j].B / (colorBlend.Positions[j] - colorBlend.Positions[j - 1])) + ((colorBlend.Positions[j] - factor) * colorBlend.Colors[j - 1].B /
								                                                                                                                                             (colorBlend.Positions[j] - colorBlend.Positions[j - 1]));
								resampledColors[count++] = System.Drawing.Color.FromArgb((int) a, (int) r, (int) g, (int) b);
								break;
							}
						}

					}

					colorBlend = new ColorBlend(count);
					resampledColors.CopyTo(colorBlend.Colors, 0);
					resampledPositions.CopyTo(colorBlend.Positions, 0);
					brush.InterpolationColors = colorBlend;
				} else {
					// With only two colours, the Blend shapes the fall-off between them directly.
					brush.Blend = blend;
				}

				return brush;
			}
		}

		/// <summary>
		/// Returns the direction in radians from the positive X axis, in 0 to 2π: acos gives 0..π
		/// and a negative Y mirrors it, so (0, -1) gives 3π/2. A zero vector computes 0/0 and
		/// yields NaN.
		/// </summary>
		private static float GetAngle(Vector vector) {
			double angle = System.Math.Acos(vector.X / System.Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y));
			if (vector.Y < 0) {
				angle = 2 * System.Math.PI - angle;
			}

			return (float) angle;
		}
	}
}
