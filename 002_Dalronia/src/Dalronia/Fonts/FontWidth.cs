namespace Dalronia.Fonts
{
	/// <summary>
	/// The variant of a requested font (FontSpec.Stretch): normal, or small capitals, which the text
	/// layout synthesizes (CSS font-variant sets SmallCaps, the WordML run property Condensed; both
	/// name the one variant).
	/// </summary>
	public enum FontWidth
	{
		Normal = 0,
		SmallCaps = 1,
		Condensed = SmallCaps
	}

	/// <summary>
	/// The kind of a requested font (FontSpec.Kind): a regular text font, a symbol font, or the
	/// sub- or superscript position the text layout scales and shifts the run for.
	/// </summary>
	public enum FontQuality
	{
		Normal = 0,
		Regular = Normal,
		Symbol = 1,
		Superscript = 2,
		Subscript = 3
	}
}
