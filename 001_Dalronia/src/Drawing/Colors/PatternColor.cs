namespace Dalronia.Drawing.Colors
{
	using Dalronia.Drawing.Document;
	using Dalronia.Drawing;

	/// <summary>
	/// Represents a pattern color space
	/// </summary>
	internal class PatternColor : IColor
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Dalronia.Drawing.Colors.PatternColor"></see> class.
		/// </summary>
		/// <param name="colorSpace">The color space.</param>
		/// <param name="alpha">The alpha component.</param>
		public PatternColor(PatternColorSpace colorSpace, double alpha)
		{
			// The field is typed as the general interface, but only a pattern space can be passed
			// in here.
			this.colorSpace = colorSpace;
			this.alpha = alpha;
		}
		private IColorSpace colorSpace;
		private double alpha;

		/// <summary>
		/// Gets the base color space
		/// </summary>
		/// <value>The color space.</value>
		public IColorSpace ColorSpace
		{
			get
			{
				return this.colorSpace;
			}
		}

		/// <summary>
		/// Gets the component values
		/// </summary>
		/// <value>The component values.</value>
		public double[] Components
		{
			get
			{
				// A fresh empty array each call; a pattern fill has no colour components.
				return new double[0];
			}
		}

		/// <summary>
		/// Gets the opposite color
		/// </summary>
		public IColor Opposite
		{
			// A pattern has no inverted form, so it stands for its own opposite and complement.
			get { return this; }
		}

		/// <summary>
		/// Gets the complement color
		/// </summary>
		public IColor Complement
		{
			get { return this; }
		}

		/// <summary>
		/// Gets the RGB color
		/// </summary>
		public RgbColor ToRgb()
		{
			// There is no single RGB value for a pattern, so callers that need one get
			// transparent.
			return RgbColor.Transparent;
		}

		/// <summary>
		/// Gets the alpha component
		/// </summary>
		public double Alpha
		{
			get { return this.alpha; }
		}

		#region IEquatable<IColor> Members

		/// <summary>
		/// Determines whether the specified <see cref="T:Dalronia.Drawing.Colors.IColor"></see> is equal to this instance.
		/// </summary>
		/// <param name="other">An <see cref="T:Dalronia.Drawing.Colors.IColor"></see>.</param>
		public bool Equals(IColor other)
		{
			// Equal only when both share the very same pattern space object; alpha is not
			// compared.
			return other != null && other is PatternColor && System.Object.ReferenceEquals(this.colorSpace, ((PatternColor)other).colorSpace);
		}
		#endregion


		public class PatternColorSpace : IColorSpace
		{

			/// <summary>
			/// Initializes a new instance of the <see cref="PatternColorSpace"/> class.
			/// </summary>
			/// <param name="pattern">The pattern.</param>
			/// <param name="transform">The transform.</param>
			public PatternColorSpace(Dalronia.Drawing.Document.Page2 pattern, Dalronia.Drawing.AffineMatrix transform)
			{
				this.pattern = pattern;
				// Copied so later changes to the caller's matrix do not move the pattern.
				this.transform = transform.Clone();
			}
			private Page2 pattern;
			private AffineMatrix transform;

			/// <summary>
			/// Gets the color space identifier.
			/// </summary>
			public int SpaceId
			{
				// The only space shown here with identifier 0; ICC and spot spaces both use 2.
				get { return 0; }
			}

			public string Name
			{
				get { return "PatternCS"; }
			}

			/// <summary>
			/// Gets the pattern.
			/// </summary>
			/// <value>The pattern.</value>
			public Page2 Document
			{
				get { return pattern; }
			}

			/// <summary>
			/// Gets the transform matrix.
			/// </summary>
			/// <value>The transform matrix.</value>
			public Dalronia.Drawing.AffineMatrix Transform
			{
				get { return transform; }
			}
		}
	}
}
