/*
 * Pairs an ICC-based color space and its component values with a base color that stands in for it.
 * Opacity, RGB conversion, opposite and complement all come from the base color, while equality
 * depends only on the color space instance and the components.
 */
namespace Dalronia.Drawing.Colors
{
	using System;

	internal struct IccColor : IColor
	{

		public IccColor(IColor baseColor, string colorName, IccColorSpace colorSpace, params double[] components)
		{
			// A null base color makes Alpha, ToRgb, Opposite and Complement fail, since each
			// forwards to it.
			this.baseColor = baseColor;
			// The caller's array is stored without copying, so both component properties expose it
			// and later edits to it show through.
			this.components = components;
			this.colorName = colorName;
			this.colorSpace = colorSpace;
		}
		private IColor baseColor;
		private IccColorSpace colorSpace;
		private string colorName;
		private double[] components;

		public IColor BaseColor {
			get { return this.baseColor; }
		}

		public double[] Components2 {
			get { return this.components; }
		}

		public string ColorName {
			get { return this.colorName; }
		}

		public IColorSpace ColorSpace
		{
			get
			{
				return this.colorSpace;
			}
		}

		public double[] Components
		{
			get
			{
				return this.components;
			}
		}

		public IColor Opposite
		{
			get
			{
				return this.baseColor.Opposite;
			}
		}

		public IColor Complement
		{
			get
			{
				return this.baseColor.Complement;
			}
		}

		public RgbColor ToRgb()
		{
			return this.baseColor.ToRgb();
		}

		public double Alpha
		{
			get
			{
				return this.baseColor.Alpha;
			}
		}

		public bool Equals(IColor other)
		{
			if (other != null && other is IccColor)
			{
				IccColor color = (IccColor)other;
				// Color spaces match only when they are the same object, so two profiles with
				// equal paths still compare unequal; base color and name are ignored.
				if (System.Object.ReferenceEquals(color.colorSpace, this.colorSpace) && this.components.Length == color.components.Length)
				{
					for (int i = 0; i < this.components.Length; ++i)
					{
						if (this.components[i] != color.components[i])
						{
							return false;
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Representuje profil ICC barvy v PDF.
		/// </summary>
		public class IccColorSpace : IColorSpace
		{

			/// <summary>
			/// Vytvoří objekt představující profil ICC, je inicializován zadanou cestou.
			/// </summary>
			public IccColorSpace(string path)
			{
				this.path = path;
			}
			private string path;

			/// <summary>
			/// Vrací hodnotu cesty k souboru s profilem ICC, zadané v konstruktoru
			/// </summary>
			public string Path
			{
				get { return this.path; }
			}

			public int SpaceId
			{
				get { return 2; }
			}

			public string Name
			{
				get { return "ICCBased"; }
			}

		}
	}
}
