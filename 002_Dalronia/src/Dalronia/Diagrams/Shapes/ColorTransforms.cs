/*
 * Applies a list of color modifier child nodes to a color and builds a new value, leaving the
 * input untouched. ApplyColorEffects walks the children in document order, and each recognized
 * token rewrites the running result, so later modifiers act on the output of earlier ones. Tint
 * and shade go through ScaleChannels, which works in linear light by converting with the sRGB
 * transfer functions on either side. The other adjustments round-trip the color through an 8-bit
 * ARGB pixel and the HSL converter, either scaling one HSL component through AdjustHsl or adding
 * an offset to it inline. Only the first three components are read or written.
 */
using System;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Pixels;
using Dalronia.Drawing.Pixels.Formats;
using Dalronia.Drawing.Imaging.HueModels;

namespace Dalronia.Diagrams.Shapes {
	using DocNode = Dalronia.Numbering.StyledElement;
	using NodeAttribute = Dalronia.Xml.IAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ColorSpace2 = Dalronia.Drawing.Colors.ColorSpace;
	internal class ColorTransforms {
		/// <summary>
		/// Returns null for a null base color; unknown child tokens and attributes whose Type is
		/// not -1 are skipped without effect.
		/// </summary>
		public static ColorValue ApplyColorEffects(DocNode node, ColorValue baseColor) {
			if (baseColor == null) {
				return null;
			}
			// The components are cloned because the offset cases below write into
			// result.Components in place, which would otherwise change the caller's color.
			ColorValue result = new ColorValue(baseColor.Alpha, baseColor.ColorSpace, (double[])baseColor.Components.Clone());
			foreach (DocNode n in node.Children) {
				NodeAttribute attr;
				switch (n.TokenId) {
					case 123: {
							attr = n.Attributes[5856];
							if (attr != null && attr.Type == -1) {
								double alpha = ((LengthAttribute)attr).GetLength(AttributeKind.None, null, null);
								// Example: 75000 becomes 0.75. A value that lands outside 0..1 or
								// is NaN leaves the alpha unchanged rather than being clamped.
								alpha /= 100000.0;
								if (!double.IsNaN(alpha) && (alpha >= 0) && (alpha <= 1)) {
									result.Alpha = alpha;
								}
							}
							break;
						}
					case 2586: {
							attr = n.Attributes[5856];
							// HSL-based changes apply only while the color is in the sRGB space;
							// for any other space the modifier is ignored. This case scales the
							// first HSL component, so 50000 halves it.
							if (attr != null && attr.Type == -1 && result.ColorSpace.Equals((ColorSpace2)SRgbColorSpace.Instance)) {
								double angle = ((LengthAttribute)attr).GetLength(AttributeKind.None, null, null);
								angle /= 100000.0;
								result = AdjustHsl(result, angle, 0);
							}
							break;
						}
					case 2587: {
							attr = n.Attributes[5856];
							if (attr != null && attr.Type == -1 && result.ColorSpace.Equals((ColorSpace2)SRgbColorSpace.Instance)) {
								double angle = ((LengthAttribute)attr).GetLength(AttributeKind.None, null, null);
								// This offset divides by 60000, unlike the other two offset cases
								// below, which divide by 1000.
								angle /= 60000.0;
								if (!double.IsNaN(angle)) {
									Pixel y = new Pixel();
									Pixel yHsb = new Pixel();
									// The casts truncate, so each channel drops to 8 bits on the
									// round trip: 0.5 becomes 127 and comes back as about 0.498.
									y.Component1 = (uint)(255.0 * result.Components[0]);
									y.Component2 = (uint)(255.0 * result.Components[1]);
									y.Component3 = (uint)(255.0 * result.Components[2]);
									HslConverter.Instance.FromArgb(
										new Pixel[] { y }, 0, Format32bppArgb.Instance,
										new Pixel[] { yHsb }, 0, HslFormat.Instance, 1
									);
									// The offset is added as a signed value, and the sum is then
									// clamped to 0..RedBits.
									yHsb.Component1 = (uint)Math.Max(0, Math.Min(yHsb.Component1 + (long)angle, HslFormat.Instance.RedBits));
									HslConverter.Instance.DecodeToArgb(
										new Pixel[] { yHsb }, 0, HslFormat.Instance,
										new Pixel[] { y }, 0, Format32bppArgb.Instance, 1
									);
									result.Components[0] = y.Component1 / 255.0;
									result.Components[1] = y.Component2 / 255.0;
									result.Components[2] = y.Component3 / 255.0;
								}
							}
							break;
						}
					case 3190: {
							attr = n.Attributes[5856];
							if (attr != null && attr.Type == -1 && result.ColorSpace.Equals((ColorSpace2)SRgbColorSpace.Instance)) {
								double angle = ((LengthAttribute)attr).GetLength(AttributeKind.None, null, null);
								angle /= 100000.0;
								result = AdjustHsl(result, angle, 2);
							}
							break;
						}
					case 3191: {
							attr = n.Attributes[5856];
							if (attr != null && attr.Type == -1 && result.ColorSpace.Equals((ColorSpace2)SRgbColorSpace.Instance)) {
								double angle = ((LengthAttribute)attr).GetLength(AttributeKind.None, null, null);
								angle /= 1000.0;
								if (!double.IsNaN(angle)) {
									Pixel y = new Pixel();
									Pixel yHsb = new Pixel();
									y.Component1 = (uint)(255.0 * result.Components[0]);
									y.Component2 = (uint)(255.0 * result.Components[1]);
									y.Component3 = (uint)(255.0 * result.Components[2]);
									HslConverter.Instance.FromArgb(
										new Pixel[] { y }, 0, Format32bppArgb.Instance,
										new Pixel[] { yHsb }, 0, HslFormat.Instance, 1
									);
									// Same round trip as the case above, but shifting the third
									// HSL component, clamped to 0..BlueBits.
									yHsb.Component3 = (uint)Math.Max(0, Math.Min(yHsb.Component3 + (long)angle, HslFormat.Instance.BlueBits));
									HslConverter.Instance.DecodeToArgb(
										new Pixel[] { yHsb }, 0, HslFormat.Instance,
										new Pixel[] { y }, 0, Format32bppArgb.Instance, 1
									);
									result.Components[0] = y.Component1 / 255.0;
									result.Components[1] = y.Component2 / 255.0;
									result.Components[2] = y.Component3 / 255.0;
								}
							}
							break;
						}
					case 4562: {
							attr = n.Attributes[5856];
							if (attr != null && attr.Type == -1 && result.ColorSpace.Equals((ColorSpace2)SRgbColorSpace.Instance)) {
								double angle = ((LengthAttribute)attr).GetLength(AttributeKind.None, null, null);
								angle /= 100000.0;
								result = AdjustHsl(result, angle, 1);
							}
							break;
						}
					case 4563: {
							attr = n.Attributes[5856];
							if (attr != null && attr.Type == -1 && result.ColorSpace.Equals((ColorSpace2)SRgbColorSpace.Instance)) {
								double angle = ((LengthAttribute)attr).GetLength(AttributeKind.None, null, null);
								angle /= 1000.0;
								if (!double.IsNaN(angle)) {
									Pixel y = new Pixel();
									Pixel yHsb = new Pixel();
									y.Component1 = (uint)(255.0 * result.Components[0]);
									y.Component2 = (uint)(255.0 * result.Components[1]);
									y.Component3 = (uint)(255.0 * result.Components[2]);
									HslConverter.Instance.FromArgb(
										new Pixel[] { y }, 0, Format32bppArgb.Instance,
										new Pixel[] { yHsb }, 0, HslFormat.Instance, 1
									);
									// Shifts the second HSL component, clamped to 0..GreenBits.
									yHsb.Component2 = (uint)Math.Max(0, Math.Min(yHsb.Component2 + (long)angle, HslFormat.Instance.GreenBits));
									HslConverter.Instance.DecodeToArgb(
										new Pixel[] { yHsb }, 0, HslFormat.Instance,
										new Pixel[] { y }, 0, Format32bppArgb.Instance, 1
									);
									result.Components[0] = y.Component1 / 255.0;
									result.Components[1] = y.Component2 / 255.0;
									result.Components[2] = y.Component3 / 255.0;
								}
							}
							break;
						}
					case 4726: {
							attr = n.Attributes[5856];
							if (attr != null && attr.Type == -1) {
								double shade = ((LengthAttribute)attr).GetLength(AttributeKind.None, null, null);
								shade /= 100000.0;
								// Shade uses mode 1 of ScaleChannels; tint, below, uses mode 0.
								result = ScaleChannels(result, shade, 1);
							}
							break;
						}
					case 5591: {
							attr = n.Attributes[5856];
							if (attr != null && attr.Type == -1) {
								double tint = ((LengthAttribute)attr).GetLength(AttributeKind.None, null, null);
								tint /= 100000.0;
								result = ScaleChannels(result, tint, 0);
							}
							break;
						}
				}
			}
			return result;
		}

		/// <summary>
		/// Converts each channel to linear light, applies tint (mode 0) or shade (mode 1) there,
		/// and converts back. Any other mode only makes the round trip, which still clamps channels
		/// to 0..1. Alpha and color space are carried over into a new ColorValue.
		/// </summary>
		public static ColorValue ScaleChannels(ColorValue color, double amt, int mode) {
			double r = color.Components[0], g = color.Components[1], b = color.Components[2];
			r = ToLinear(r);
			g = ToLinear(g);
			b = ToLinear(b);
			switch(mode) {
				case 0: {
						r = ApplyTint(r, amt);
						g = ApplyTint(g, amt);
						b = ApplyTint(b, amt);
						break;
					}
				case 1: {
						r = ApplyShade(r, amt);
						g = ApplyShade(g, amt);
						b = ApplyShade(b, amt);
						break;
					}
			}
			r = ToGamma(r);
			g = ToGamma(g);
			b = ToGamma(b);
			return new ColorValue(color.Alpha, color.ColorSpace, new double[] { r, g, b });
		}

		/// <summary>
		/// sRGB decoding: below 0.04045 the curve is linear, and above it the power segment
		/// applies, so 0.5 maps to about 0.214. Inputs below 0 give 0 and inputs above 1 give 1.
		/// </summary>
		private static double ToLinear(double value) {
			if (value < 0) {
				return 0;
			}
			if (value < 0.04045) {
				return value / 12.92;
			}
			if (value <= 1) {
				return Math.Pow((value + 0.055) / 1.055, 2.4);
			}
			return 1;
		}

		/// <summary>
		/// Inverse of ToLinear with the same clamping; 0.0031308 is where the linear segment meets
		/// the power segment on the encoded side.
		/// </summary>
		private static double ToGamma(double value) {
			if (value < 0) {
				return 0;
			}
			if (value <= 0.0031308) {
				return value * 12.92;
			}
			if (value < 1) {
				return 1.055 * Math.Pow(value, 1.0 / 2.4) - 0.055;
			}
			return 1;
		}

		/// <summary>
		/// A positive tint moves the value toward 1 (0.2 with tint 0.5 gives 0.6); zero or a
		/// negative tint moves it toward 0 (0.2 with tint -0.25 gives 0.15). Nothing is clamped
		/// here, but ToGamma clamps afterwards.
		/// </summary>
		private static double ApplyTint(double value, double tint) {
			if (tint > 0) {
				return value * tint + (1 - tint);
			}
			return value * (1 + tint);
		}

		/// <summary>
		/// Multiplies and clamps to 0..1, so 0.4 with shade 0.5 gives 0.2.
		/// </summary>
		private static double ApplyShade(double value, double shade) {
			return Math.Max(0, Math.Min(value * shade, 1));
		}

		/// <summary>
		/// Modes 0, 1 and 2 select the first, second and third HSL component. The product is
		/// truncated to an integer and capped at the format's maximum for that component, so 200
		/// scaled by 0.5 gives 100.
		/// </summary>
		private static ColorValue AdjustHsl(ColorValue color, double amt, int mode) {
			Pixel y = new Pixel();
			Pixel yHsl = new Pixel();
			y.Component1 = (uint)(255.0 * color.Components[0]);
			y.Component2 = (uint)(255.0 * color.Components[1]);
			y.Component3 = (uint)(255.0 * color.Components[2]);
			HslConverter.Instance.FromArgb(
				new Pixel[] { y }, 0, Format32bppArgb.Instance,
				new Pixel[] { yHsl }, 0, HslFormat.Instance, 1
			);
			switch(mode) {
				case 0: {
						yHsl.Component1 = (uint)Math.Max(0, Math.Min((uint)(yHsl.Component1 * amt), HslFormat.Instance.RedBits));
						break;
					}
				case 1: {
						yHsl.Component2 = (uint)Math.Max(0, Math.Min((uint)(yHsl.Component2 * amt), HslFormat.Instance.GreenBits));
						break;
					}
				case 2: {
						yHsl.Component3 = (uint)Math.Max(0, Math.Min((uint)(yHsl.Component3 * amt), HslFormat.Instance.BlueBits));
						break;
					}
			}
			HslConverter.Instance.DecodeToArgb(
				new Pixel[] { yHsl }, 0, HslFormat.Instance,
				new Pixel[] { y }, 0, Format32bppArgb.Instance, 1
			);
			// Builds a new ColorValue instead of writing into color.Components.
			return new ColorValue(
				color.Alpha, color.ColorSpace,
				new double[] { y.Component1 / 255.0, y.Component2 / 255.0, y.Component3 / 255.0 }
			);
		}
	}
}
