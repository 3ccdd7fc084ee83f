using Dalronia.Drawing.Colors;

namespace Dalronia.Numbering
{
	/// <summary>
	/// The "auto" colour of a run's text (w:color w:val="auto", and the Color key's default). It
	/// stands for black, or for white when the run's shading or highlight (or else the paragraph's
	/// shading) is dark, as Word draws automatic text; Resolve gives that colour for a style.
	/// </summary>
	internal class DefaultColor : ColorValue
	{
		public DefaultColor()
			: base(SRgbColorSpace.Instance, new double[3])
		{
		}

		public DefaultColor(ColorSpace colorSpace, params double[] components)
			: base(colorSpace, components)
		{
		}

		public DefaultColor Resolve(Style style)
		{
			ColorValue background = style.Get<ColorValue>(Keys.BorderColor) ?? style.Get<ColorValue>(Keys.OutlineColor);
			bool dark = background != null && !(background is DefaultColor) && IsDark(background);
			return new DefaultColor(SRgbColorSpace.Instance, dark ? new double[] { 1d, 1d, 1d } : new double[3]);
		}

		/// <summary>
		/// Dark means a luminance below one half, for grey and RGB colours; other colours are
		/// taken as light.
		/// </summary>
		private static bool IsDark(ColorValue color)
		{
			double[] c = color.Components;
			if (c == null || color.ColorSpace == null || !color.ColorSpace.IsAdditive)
			{
				return false;
			}
			if (c.Length == 1)
			{
				return c[0] < 0.5;
			}
			if (c.Length == 3)
			{
				return 0.299 * c[0] + 0.587 * c[1] + 0.114 * c[2] < 0.5;
			}
			return false;
		}
	}
}
