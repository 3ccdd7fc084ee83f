using System;
using Dalronia.Drawing.Colors;

namespace Dalronia.Drawing.Colors
{
	/// <summary>
	/// Represents the DeviceGray color model.
	/// </summary>
	internal struct GrayColor : IColor
	{
		// Members
		private double gray;  // Gray color component, in the range from 0.0 to 1.0
		private double alpha; // Alpha color component, in the range from 0.0 to 1.0

		// Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="GrayColor"/>
		/// struct with an alpha value.
		/// </summary>
		/// <param name="gray">
		/// Gray color component, in the range from 0.0 to 1.0.
		/// </param>
		/// <param name="alpha">
		/// Alpha color component, in the range from 0.0 to 1.0.
		/// </param>
		public GrayColor(double gray, double alpha) {
			this.alpha = Clamp(alpha);
			this.gray = Clamp(gray);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GrayColor"/>
		/// struct without an alpha value.
		/// </summary>
		/// <param name="gray">
		/// Gray color component, in the range from 0.0 to 1.0.
		/// </param>
		public GrayColor(double gray) {
			this.alpha = 1D;
			this.gray = Clamp(gray);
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
		/// Gets or sets the gray color component.
		/// </summary>
		public double Gray {
			get {
				return gray;
			}
			set {
				gray = Clamp(value);
			}
		}

		/// <summary>
		/// Gets the color space.
		/// </summary>
		public IColorSpace ColorSpace {
			get {
				return DeviceGraySpace.Instance;
			}
		}

		/// <summary>
		/// Gets the color components.
		/// </summary>
		public double[] Components {
			get {
				double[] ret = new double[1];
				ret[0] = gray;
				return ret;
			}
		}

		/// <summary>
		/// Gets <see cref="IColor"/> interface to the color of paint pen.
		/// </summary>
		public IColor Opposite {
			get {
				// Moves gray halfway toward white; for example 0.4 becomes 0.7.
				return (IColor) new GrayColor(1D - (1D - gray) / 2, alpha);
			}
		}

		/// <summary>
		/// Gets <see cref="IColor"/> interface to the contrast color.
		/// </summary>
		public IColor Complement {
			get {
				// Moves gray halfway toward black; for example 0.4 becomes 0.2.
				return (IColor) new GrayColor(gray / 2, alpha);
			}
		}

		// Methods

		/// <summary>
		/// Converts the <see cref="GrayColor"/> color to the <see cref="RgbColor"/>.
		/// </summary>
		/// <returns>
		/// Returns <see cref="RgbColor"/>.
		/// </returns>
		public RgbColor ToRgb() {
			return new RgbColor(gray, gray, gray, alpha);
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
			if (other != null && other is GrayColor) {
				// Only the gray value is compared; alpha is ignored.
				return ((GrayColor) other).gray == gray;
			} else {
				return false;
			}
		}

		/// <summary>
		/// A singleton whose SpaceId of 1 matches the single gray component.
		/// </summary>
		public sealed class DeviceGraySpace : IColorSpace {
			private static DeviceGraySpace instance = new DeviceGraySpace();

			private DeviceGraySpace() {}

			public static DeviceGraySpace Instance {
				get {
					return instance;
				}
			}

			public int SpaceId {
				get {
					return 1;
				}
			}

			public string Name {
				get {
					return "DeviceGray";
				}
			}

		}
	}
}
