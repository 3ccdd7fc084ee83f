/*
 * Describes a spot color by separation name, tint, color name and component values, with a base
 * color that supplies opacity, RGB value, opposite and complement. Every instance reports one
 * shared spot color space, and equality ignores the base color.
 */
namespace Dalronia.Drawing.Colors
{
	using System;

	internal struct SeparationColor : IColor
	{
		public SeparationColor(IColor baseColor, string separationName, double tint, string colorName, params double[] components)
		{
			this.baseColor = baseColor;
			// The caller's array is kept without copying and is reachable only through
			// Components3.
			this.components = components;
			this.colorName = colorName;
			this.tint = tint;
			this.separationName = separationName;
		}

		private IColor baseColor;
		private double[] components;
		private string colorName;
		private string separationName;
		private double tint;

		public IColor BaseColor {
			get { return this.baseColor; }
		}

		public double[] Components3 {
			get { return this.components; }
		}

		public string ColorName {
			get { return this.colorName; }
		}

		public string SeparationName {
			get { return this.separationName; }
		}

		public double Tint {
			get { return this.tint; }
		}

		public IColorSpace ColorSpace
		{
			get
			{
				return SeparationColor.SpotColorSpace.Instance;
			}
		}

		public double[] Components
		{
			get
			{
				// Null here rather than the stored values.
				return null;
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
			if (other != null && other is SeparationColor)
			{
				SeparationColor color = (SeparationColor)other;
				// Names use string equality and tint exact double equality, so a tint of 0.5
				// against 0.50000001 counts as different.
				if (this.separationName.Equals(color.SeparationName) && this.tint == color.Tint && this.colorName.Equals(color.ColorName)
					&& this.components.Length == color.components.Length)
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

		// Vnitøní tøída, slouží jen pro pøedstavení barev funkcí DeviceN v PDF.
		public class SpotColorSpace : IColorSpace
		{
			/// <summary>
			/// Constructor je soukromý, tøída je singletonem, je urèen pouze pro interní pouití.
			/// </summary>
			private SpotColorSpace()
			{
			}

			public static SeparationColor.SpotColorSpace Instance { get { return instance; } }

			/// <summary>
			/// Vrací hodnotu, indikující, že tato barva má speciální pouití.
			/// Pro tuto konkrétní barvu vrací 2.
			/// </summary>
			public int SpaceId {
				get { return 2; }
			}

			public string Name {
				get { return "Spot"; }
			}

			/// <summary>
			/// Created once on first use of the class; with the constructor private, this is the
			/// only instance, shared by every SeparationColor.
			/// </summary>
			private static SeparationColor.SpotColorSpace instance = new SpotColorSpace();
		}
	}
}
