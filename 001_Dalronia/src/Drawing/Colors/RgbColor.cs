using System;
using System.Drawing;
using Dalronia.Drawing.Colors;

namespace Dalronia.Drawing.Colors
{

	///<summary>Represents the RGB color space.</summary>
	internal struct RgbColor : IColor
	{
		private double alpha;
		private double red;
		private double green;
		private double blue;

		//##########################################################

		public RgbColor(double red, double green, double blue, double alpha) {
			this.alpha = Clamp(alpha);
			this.red = Clamp(red);
			this.green = Clamp(green);
			this.blue = Clamp(blue);
		}

		///<summary>Initializes a new instance of the <see cref="RgbColor"/> struct.</summary>
		public RgbColor(double red, double green, double blue) {
			this.alpha = 1d;
			this.red = Clamp(red);
			this.green = Clamp(green);
			this.blue = Clamp(blue);
		}

		// Range cheking

		private static double Clamp(double value) {
			return Math.Min(1d, Math.Max(0, value));
		}

		///<summary>Gets or sets the Red channel.</summary>
		public double Red {
			get {
				return red;
			}

			set {
				red = Clamp(value);
			}
		}

		///<summary>Gets or sets the Green channel.</summary>
		public double Green {
			get {
				return green;
			}

			set {
				green = Clamp(value);
			}
		}

		///<summary>Gets or sets the Blue channel.</summary>
		public double Blue {
			get {
				return blue;
			}

			set {
				blue = Clamp(value);
			}
		}

		/// <summary>
		/// Black with zero alpha, built fresh on each call.
		/// </summary>
		public static RgbColor Transparent {
			get {
				return new RgbColor(0d, 0d, 0d, 0d);
			}
		}

		///<summary>
		/// Converts the <see cref="System.Drawing.Color"/> color to the <see cref="RgbColor"/>.
		///</summary>
		///<param name="color">The color to convert.</param>
		///<returns> Returns <see cref="RgbColor"/>.</returns>
		public static implicit operator RgbColor(Color color) {
			// Each byte divided by 255 stays within 0..1, so clamping never changes it here.
			return new RgbColor(
				color.R / 255d,
				color.G / 255d,
				color.B / 255d,
				color.A / 255d
			);
		}

		/// <summary>
		/// Converts the <see cref="RgbColor"/> color to the <see cref="System.Drawing.Color"/>.
		/// </summary>
		/// <param name="rgb">The color to convert.</param>
		/// <returns>Returns <see cref="System.Drawing.Color"/>.</returns>
		public static implicit operator Color(RgbColor rgb) {
			// A cast truncates toward zero, so 0.999 maps to 254, and converting back and forth
			// can lower a channel by one step.
			return Color.FromArgb(
				(int) (rgb.Alpha * 255d),
				(int) (rgb.Red * 255d),
				(int) (rgb.Green * 255d),
				(int) (rgb.Blue * 255d)
			);
		}

		/// <summary>
		/// Converts the <see cref="RgbColor"/> color to the <see cref="CmykColor"/>.
		/// </summary>
		/// <returns>Returns <see cref="CmykColor"/>.</returns>
		public CmykColor ToCmyk() {
			// K is the smallest distance from white, so at least one of C, M or Y is always 0; for
			// example (1, 0.5, 0.2) gives K=0, C=0, M=0.5, Y=0.8.
			double K = Math.Min(1 - red, Math.Min(1 - green, 1 - blue));

			return new CmykColor
				(
					1 - red - K,
					1 - green - K,
					1 - blue - K,
					K,
					alpha
				);
		}


		/// <summary>
		/// Compares alpha as well, unlike Equals(IColor), so the two methods can disagree about
		/// whether two colors are equal.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj != null && obj is RgbColor) {
				RgbColor rgb = (RgbColor) obj;
				return (alpha == rgb.alpha && red == rgb.red
					&& green == rgb.green && blue == rgb.blue);
			} else {
				return false;
			}
		}

		public override int GetHashCode() {
			return alpha.GetHashCode() ^ red.GetHashCode() ^
				green.GetHashCode() ^ blue.GetHashCode();
		}

		/// <summary>
		/// Goes through Equals(IColor), so two colors that differ only in alpha still compare as
		/// equal under ==.
		/// </summary>
		public static bool operator ==(RgbColor left, RgbColor right) {
			return (left.Equals((IColor) right));
		}

		public static bool operator !=(RgbColor left, RgbColor right) {
			return !(left.Equals((IColor) right));
		}

		public override string ToString() {
			// The text comes from System.Drawing.Color, so the channels show up as 0..255 values
			// after truncation.
			return (Color) this + "";
		}

		/// <summary>
		/// Gets the color space.
		/// </summary>
		public IColorSpace ColorSpace {
			get {
				return DeviceRgbSpace.Instance;
			}
		}

		/// <summary>
		/// Gets the color components.
		/// </summary>
		public double[] Components {
			get {
				double[] ret = new double[3];
				ret[0] = red;
				ret[1] = green;
				ret[2] = blue;
				return ret;
			}
		}

		/// <summary>
		/// Gets <see cref="IColor"/> interface to the color of paint pen.
		/// </summary>
		public IColor Opposite {
			get {
				return (IColor) ((HslColor) this).Opposite.ToRgb();
			}
		}

		/// <summary>
		/// Gets <see cref="IColor"/> interface to the contrast color.
		/// </summary>
		public IColor Complement {
			get {
				return (IColor) ((HslColor) this).Complement.ToRgb();
			}
		}

		/// <summary>
		/// Converts the <see cref="RgbColor"/> color to the <see cref="RgbColor"/>.
		/// </summary>
		/// <returns>
		/// Returns <see cref="RgbColor"/>.
		/// </returns>
		public RgbColor ToRgb() {
			return this;
		}

		///<summary>
		/// Gets or sets the alpha channel (0-1) of <see cref="RgbColor"/>.
		///</summary>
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
			if (other != null && other is RgbColor) {
				RgbColor rgb = (RgbColor) other;
				return (rgb.red == red && rgb.green == green
					&& rgb.blue == blue);
			} else {
				return false;
			}
		}

		///<summary>Represents the RGB color space model.</summary>
		public sealed class DeviceRgbSpace : IColorSpace {
			private static DeviceRgbSpace instance = new DeviceRgbSpace();

			private DeviceRgbSpace() {}

			public static DeviceRgbSpace Instance {
				get {
					return instance;
				}
			}

			public int SpaceId {
				get {
					return 3;
				}
			}

			public string Name {
				get {
					return "DeviceRGB";
				}
			}

		}

	}
}
