namespace Dalronia.Fonts
{
	/// <summary>
	/// The generic font families a FontFamily of a FontStack can stand for, and by which
	/// FontMatchWeights scores a face (from its PANOSE class, name and italic angle); None marks a
	/// named family. FontMatchWeights seeds the five values 1 to 5.
	/// </summary>
	public enum FontCharset
	{
		None = 0,
		Serif = 1,
		Weight = 2,
		Monospace = 3,
		Italic2 = 4,
		Width2 = 5
	}
}
