namespace Dalronia.Xml {

	/// <summary>
	/// Type codes of keyword values (FO.IAttributeValue.Type) that the MathML reader tests.
	/// </summary>
	internal sealed class AttributeType {
		/// <summary>
		/// "inherit": the FO value layer stores it as XmlEnum(0) (FO.Attributes.Values.Inherit).
		/// </summary>
		public const int Inherit = 0;
	}

	/// <summary>
	/// Keyword codes for XmlEnum that no FO property parses.
	/// </summary>
	internal sealed class XmlKeyword {
		/// <summary>
		/// Stands for "take MathML's own default" when the owning element has no value: it matches
		/// none of the FO keyword codes, so the MathML attribute readers fall back to their defaults.
		/// </summary>
		public const byte MathML = 255;
	}
}
