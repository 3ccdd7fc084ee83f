namespace Dalronia.Drawing.FontDefaults {
	/// <summary>
	/// Font style keywords of CSS and MathML. The values are the codes the style attributes
	/// store: 0 normal, 1 italic, 2 oblique, 3 backslant; the member names print as the keywords.
	/// </summary>
	internal enum FontStyle {
		Normal = 0,
		Italic = 1,
		Oblique = 2,
		Backslant = 3,
	}
}

