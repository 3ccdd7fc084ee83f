using System;
using Dalronia.Drawing.Colors;

namespace Dalronia.Drawing.Colors
{
	/// <summary>
	/// Represents the DeviceCMYK color model.
	/// </summary>
	internal struct CmykColor : IColor
	{
		// Members

		private double cyan;    // Cyan,    in the range from 0.0 to 1.0
		/// <summary>
		/// Every setter and constructor clamps the components, so stored values always stay in the
		/// range 0..1.
		/// </summary>
		private double magenta; // Magenta, in the range from 0.0 to 1.0
		private double yellow;  // Yellow,  in the range from 0.0 to 1.0
		private double black;   // Black,   in the range from 0.0 to 1.0
		private double alpha;   // Alpha,   in the range from 0.0 to 1.0

		// Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CmykColor"/>
		/// struct with an alpha value.
		/// </summary>
		/// <param name="cyan">
		/// Cyan color component, in the range from 0.0 to 1.0.
		/// </param>
		/// <param name="magenta">
		/// Magenta color component, in the range from 0.0 to 1.0
		/// </param>
		/// <param name="yellow">
		/// Yellow color component, in the range from 0.0 to 1.0
		/// </param>
		/// <param name="black">
		/// Black color component, in the range from 0.0 to 1.0
		/// </param>
		/// <param name="alpha">
		/// Alpha color component, in the range from 0.0 to 1.0
		/// </param>
		public CmykColor(double cyan, double magenta, double yellow, double black,
			double alpha) {
			// Out-of-range input is silently clamped rather than rejected, so a value of 1.5 is
			// stored as 1.0.
			this.alpha = Clamp(alpha);
			this.cyan = Clamp(cyan);
			this.magenta = Clamp(magenta);
			this.yellow = Clamp(yellow);
			this.black = Clamp(black);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CmykColor"/>
		/// struct without an alpha value.
		/// </summary>
		/// <param name="cyan">
		/// Cyan color component, in the range from 0.0 to 1.0.
		/// </param>
		/// <param name="magenta">
		/// Magenta color component, in the range from 0.0 to 1.0.
		/// </param>
		/// <param name="yellow">
		/// Yellow color component, in the range from 0.0 to 1.0.
		/// </param>
		/// <param name="black">
		/// Black color component, in the range from 0.0 to 1.0.
		/// </param>
		public CmykColor(double cyan, double magenta, double yellow, double black) {
			this.alpha = 1D;
			this.cyan = Clamp(cyan);
			this.magenta = Clamp(magenta);
			this.yellow = Clamp(yellow);
			this.black = Clamp(black);
		}

		// Range validator

		/// <summary>
		/// Gets value in the range from 0.0 to 1.0.
		/// </summary>
		/// <param name="value">
		/// Value to check that to not be out of range.
		/// </param>
		/// <returns>
		/// Returns value in the range from 0.0 to 1.0.
		/// </returns>
		private static double Clamp(double value) {
			return Math.Max(0D, Math.Min(1D, value));
		}

		// Properties

		/// <summary>
		/// Gets or sets the cyan color component.
		/// </summary>
		public double Cyan {
			get {
				return cyan;
			}
			set {
				cyan = Clamp(value);
			}
		}

		/// <summary>
		/// Gets or sets the magenta color component.
		/// </summary>
		public double Magenta {
			get {
				return magenta;
			}
			set {
				magenta = Clamp(value);
			}
		}

		/// <summary>
		/// Gets or sets the yellow color component.
		/// </summary>
		public double Yellow {
			get {
				return yellow;
			}
			set {
				yellow = Clamp(value);
			}
		}

		/// <summary>
		/// Gets or sets the black color component.
		/// </summary>
		public double Black {
			get {
				return black;
			}
			set {
				black = Clamp(value);
			}
		}

		/// <summary>
		/// Gets the color space.
		/// </summary>
		public IColorSpace ColorSpace {
			get {
				return DeviceCmykSpace.Instance;
			}
		}

		/// <summary>
		/// Gets the color components.
		/// </summary>
		public double[] Components {
			get {
				double[] ret = new double[4];
				ret[0] = cyan;
				ret[1] = magenta;
				ret[2] = yellow;
				ret[3] = black;
				return ret;
			}
		}

		/// <summary>
		/// Gets <see cref="IColor"/> interface to the color of paint pen.
		/// </summary>
		public IColor Opposite {
			get {
				// Goes through HSL because the lighter variant is only defined there; the result
				// is converted back to CMYK.
				return (IColor) ((HslColor) ToRgb()).Opposite.ToRgb().ToCmyk();
			}
		}

		/// <summary>
		/// Gets <see cref="IColor"/> interface to the contrast color.
		/// </summary>
		public IColor Complement {
			get {
				return (IColor) ((HslColor) ToRgb()).Complement.ToRgb().ToCmyk();
			}
		}

		// Methods

		/// <summary>
		/// Converts the <see cref="CmykColor"/> color to the <see cref="RgbColor"/>.
		/// </summary>
		/// <returns>
		/// Returns <see cref="RgbColor"/>.
		/// </returns>
		public RgbColor ToRgb() {
			// Cyan and black each subtract from red, and their sum is clamped; for example C=0.6
			// and K=0.6 give red 0, not a negative value.
			return new RgbColor(
				1D - Clamp(cyan + black),
				1D - Clamp(magenta + black),
				1D - Clamp(yellow + black),
				alpha
			);
		}


		/// <summary>
		/// Gets or sets the alpha channel.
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
			// Alpha is not compared, and a color that looks the same in another space, such as an
			// equal RgbColor, is reported as unequal.
			if (other != null && other is CmykColor) {
				CmykColor cmyk = (CmykColor) other;
				return (cmyk.cyan == cyan && cmyk.magenta == magenta &&
					cmyk.yellow == yellow && cmyk.black == black);
			} else {
				return false;
			}
		}

		/// <summary>
		/// A singleton whose SpaceId of 4 matches the number of CMYK components.
		/// </summary>
		public sealed class DeviceCmykSpace : IColorSpace {
			private static DeviceCmykSpace instance = new DeviceCmykSpace();

			private DeviceCmykSpace() {}

			public static DeviceCmykSpace Instance {
				get {
					return instance;
				}
			}

			public int SpaceId {
				get {
					return 4;
				}
			}

			public string Name {
				get {
					return "DeviceCMYK";
				}
			}

		}
	}
}
