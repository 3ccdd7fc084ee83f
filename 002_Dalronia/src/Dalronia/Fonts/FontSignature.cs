using System;

namespace Dalronia.Fonts
{
	internal class FontSignature : IEquatable<FontSignature> 
    {
		private string fontName;
		private string copyright;
		private int weight;
		private FontStyle style;
		private double stretch;

		public FontSignature(Dalronia.Fonts.Font font) 
        {
			this.fontName = font.FontName;
			this.copyright = font.Copyright;
			this.weight = font.Weight;
			this.style = font.Style;
			this.stretch = font.Stretch;
		}

		public string FontName 
        {
			get 
            {
				return this.fontName;
			}
		}

		public string Copyright 
        {
			get 
            {
				return this.copyright;
			}
		}

		public int Weight 
        {
			get 
            {
				return this.weight;
			}
		}

		public FontStyle Style 
        {
			get 
            {
				return this.style;
			}
		}

		public double Stretch 
        {
			get 
            {
				return this.stretch;
			}
		}

		#region IEquatable<FontSignature> Members

		/// <summary>
		/// Weight may differ by up to 20 and stretch by up to 5.0: 400 matches 420 but not 421.
		/// Italic and oblique match each other, and every other style must be identical.
		/// </summary>
		public bool Equals(FontSignature other) 
        {
			bool sameStyle = style == other.style;
			if ((style == FontStyle.Italic && other.style == FontStyle.Oblique) || 
                (style == FontStyle.Oblique && other.style == FontStyle.Italic)) 
            {
				sameStyle = true;
			}
            if (this.fontName == other.FontName && this.copyright == other.Copyright && 
                Math.Abs(this.weight - other.Weight) <= 20 && 
                Math.Abs(this.stretch - other.Stretch) <= 5.0)
            {
                return sameStyle;
            }
            return false;
		}
		#endregion
	}
}
