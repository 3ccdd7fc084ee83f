using System;
using Dalronia.Drawing.Colors;

namespace Dalronia.Drawing.Colors
{
	///<summary>Represents the HSL color space model.</summary>
	internal struct HslColor : IColor
	{
		// Members
		//
		private double alpha;      // Alpha   in the range from 0.0 to 1.0
		/// <summary>
		/// Hue is stored as a fraction of a full turn, so 1/3 is green and 2/3 is blue.
		/// </summary>
		private double hue;        // Hue     in the range from 0.0 to 1.0
		private double saturation; // Satur   in the range from 0.0 to 1.0
		private double lightness;  // Lum     in the range from 0.0 to 1.0

		//##########################################################

		public HslColor(double hue, double saturation, double lightness, double alpha) {
			this.alpha = Clamp(alpha);
			this.hue = Clamp(hue);
			this.saturation = Clamp(saturation);
			this.lightness = Clamp(lightness);
		}

		///<summary>
		/// Initializes a new instance of the <see cref="HslColor"/>
		/// struct without an alpha value.
		///</summary>
		public HslColor(double hue, double saturation, double lightness) {
			this.alpha = 1D;
			this.hue = Clamp(hue);
			this.saturation = Clamp(saturation);
			this.lightness = Clamp(lightness);
		}

		///<summary>Gets or sets the Hue channel.</summary>
		public double Hue {
			get {
				return hue;
			}

			set {
				hue = Clamp(value);
			}
		}

		///<summary>Gets or sets the Saturation channel.</summary>
		public double Saturation {
			get {
				return saturation;
			}

			set {
				saturation = Clamp(value);
			}
		}

		///<summary>Gets or sets the Luminocity channel.</summary>
		public double Lightness {
			get {
				return lightness;
			}

			set {
				lightness = Clamp(value);
			}
		}

		/// <summary>
		/// Converts the <see cref="RgbColor"/> color to the <see cref="HslColor"/>.
		/// </summary>
		/// <param name="rgb">
		/// The <see cref="RgbColor"/> color to convert.
		/// </param>
		/// <returns>
		/// Returns <see cref="HslColor"/>.
		/// </returns>
		public static implicit operator HslColor(RgbColor rgb) {
			double R = rgb.Red;
			double G = rgb.Green;
			double B = rgb.Blue;

			// Lightness here is a weighted luma (0.3, 0.59, 0.11) rather than (max+min)/2, and
			// ToRgb uses the same weights so the conversion round-trips.
			double l = 0.3 * R + 0.59 * G + 0.11 * B;
			// Pure black returns early to avoid dividing by a maximum of zero.
			if (l == 0) {
				return new HslColor(0, 0, 0, rgb.Alpha);
			}

			double max = Math.Max(R, Math.Max(G, B));

			// Scales so the largest channel becomes 1, which separates hue and saturation from
			// brightness.
			R /= max;
			G /= max;
			B /= max;

			double Rd = 1d - R;
			double Gd = 1d - G;
			double Bd = 1d - B;

			// Saturation is the largest distance from 1 after scaling; an equal gray gives 0, and
			// then hue is fixed at 0.
			double s = Math.Max(Rd, Math.Max(Gd, Bd));
			double h;

			if (s == 0) {
				h = 0;
			} else {
				Rd /= s;
				Gd /= s;
				Bd /= s;

				R = 1 - Rd;
				G = 1 - Gd;
				B = 1 - Bd;

				// After the second scaling one channel is 1 and another is 0, which identifies the
				// hue sextant; for example (1, 0.5, 0) gives a hue of 0.5/6.
				if (R == 1) {
					h = B == 0 ? G / 6 : 1 - B / 6;
				} else if (R == 0) {
					h = G == 1 ? 1d / 3 + B / 6 : 2d / 3 - G / 6;
				} else if (B == 0) {
					h = 1d / 3 - R / 6;
				} else {
					h = 2d / 3 + R / 6;
				}
			}

			return new HslColor(h, s, l, rgb.Alpha);
		}


		// Range cheking
		private static double Clamp(double value) {
			return Math.Min(1d, Math.Max(0, value));
		}

		/// <summary>
		/// Gets the color space.
		/// </summary>
		public IColorSpace ColorSpace {
			get {
				return HslSpace.Instance;
			}
		}

		/// <summary>
		/// Gets the color components.
		/// </summary>
		public double[] Components {
			get {
				double[] ret = new double[3];
				ret[0] = hue;
				ret[1] = saturation;
				ret[2] = lightness;
				return ret;
			}
		}

		/// <summary>
		/// Gets <see cref="IColor"/> interface to the color of paint pen.
		/// </summary>
		public IColor Opposite {
			get {
				return (IColor) new HslColor(hue, saturation, 1d - (1 - lightness) / 2, alpha);
			}
		}

		/// <summary>
		/// Gets <see cref="IColor"/> interface to the contrast color.
		/// </summary>
		public IColor Complement {
			get {
				return (IColor) new HslColor(hue, saturation, lightness / 2, alpha);
			}
		}

		/// <summary>
		/// Converts the <see cref="HslColor"/> color to the <see cref="RgbColor"/>.
		/// </summary>
		/// <returns>
		/// Returns <see cref="RgbColor"/>.
		/// </returns>
		public RgbColor ToRgb() {
			double R, G, B;

			// Builds a fully bright color for the hue sextant, then mixes it toward white by 1
			// minus the saturation.
			if (hue < 1d / 6) {
				R = 1;
				G = 6 * hue;
				B = 0;

				G = G * saturation + 1 - saturation;
				B = B * saturation + 1 - saturation;
			} else if (hue < 2d / 6) {
				R = 1 - 6 * (hue - (1d / 6));
				G = 1;
				B = 0;

				R = R * saturation + 1 - saturation;
				B = B * saturation + 1 - saturation;
			} else if (hue < 3d / 6) {
				R = 0;
				G = 1;
				B = 6 * (hue - (2d / 6));

				R = R * saturation + 1 - saturation;
				B = B * saturation + 1 - saturation;
			} else if (hue < 4d / 6) {
				R = 0;
				G = 1 - 6 * (hue - (3d / 6));
				B = 1;

				R = R * saturation + 1 - saturation;
				G = G * saturation + 1 - saturation;
			} else if (hue < 5d / 6) {
				R = 6 * (hue - (4d / 6));
				G = 0;
				B = 1;

				R = R * saturation + 1 - saturation;
				G = G * saturation + 1 - saturation;
			} else {
				R = 1;
				G = 0;
				B = 1 - 6 * (hue - (5d / 6));

				G = G * saturation + 1 - saturation;
				B = B * saturation + 1 - saturation;
			}

			// Uses the same luma weights as the conversion from RGB.
			double l = 0.3 * R + 0.59 * G + 0.11 * B;

			// Scales toward black when the target lightness is at or below the luma of the bright
			// color; otherwise it blends toward white. The lightness == 1 case stops the next
			// branch from dividing by zero when l is 1.
			double delta2 = lightness / l;
			if (delta2 <= 1) {
				return new RgbColor(R * delta2, G * delta2, B * delta2, alpha);
			} else if (lightness == 1) {
				return new RgbColor(1, 1, 1, alpha);
			} else {
				// Keeps each channel's distance from white in proportion so the result reaches the
				// target lightness.
				delta2 = (1 - lightness) / (1 - l);
				return new RgbColor
				(
					1 - delta2 * (1 - R),
					1 - delta2 * (1 - G),
					1 - delta2 * (1 - B),
					alpha
				);
			}
		}

		/// <summary>
		/// Gets or sets alpha-channel of color.
		/// </summary>
		public double Alpha {
			get {
				return alpha;
			}
			set {
				alpha = Clamp(value);
			}
		}

		/// <summary>
		/// Indicates whether this instance is equal to a specified color.
		/// </summary>
		/// <param name="other">
		/// Another color to test the equality.
		/// </param>
		/// <returns>
		/// Returns true if this instance equal to a specified color.
		/// </returns>
		public bool Equals(IColor other) {
			if (other != null && other is HslColor) {
				HslColor hsl = (HslColor) other;
				// Alpha is not compared.
				return (hsl.hue == hue && hsl.saturation == saturation
					&& hsl.lightness == lightness);
			} else {
				return false;
			}
		}

		/// <summary>
		/// A singleton that reports SpaceId 3, the same number as DeviceRgbSpace, so the ID alone
		/// does not tell the two apart.
		/// </summary>
		public sealed class HslSpace : IColorSpace {
			private static HslSpace instance = new HslSpace();

			private HslSpace() {}

			public static HslSpace Instance { get { return instance; } }

			public int SpaceId {
				get {
					return 3;
				}
			}

			public string Name {
				get {
					return "HSL";
				}
			}

		}
	}

}
