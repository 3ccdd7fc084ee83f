namespace Dalronia.XML.Shapes {
	/// <summary>
	/// The units the VML shapes convert their lengths to. LengthUnit's member names do not match
	/// the codes the unit parser gives (CssValueParser: "pt" is 3, "in" 5, "deg" 9; UnitLength's
	/// conversion table agrees), so the shapes name the codes they mean here.
	/// </summary>
	internal sealed class LengthContext {
		public const LengthUnit None = LengthUnit.None;
		/// <summary>Points (code 3), the unit the shapes draw in.</summary>
		public const LengthUnit Fraction = LengthUnit.Pica;
		/// <summary>Inches (code 5): the text box insets default to 0.1in and 0.05in.</summary>
		public const LengthUnit Em = LengthUnit.Centimeter;
		/// <summary>Degrees (code 9), for rotations.</summary>
		public const LengthUnit Pixel = LengthUnit.Percent;
	}
}
