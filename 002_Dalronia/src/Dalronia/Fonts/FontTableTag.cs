namespace Dalronia.Fonts
{
	/// <summary>
	/// What a loaded face (Font.Kind2) was read from. OpenType is the name the XPS writer gives to
	/// TrueType outlines (its twin in Publisher/Xps/Constants tests FontKind.TrueType at the same
	/// place); Proxy and FontProxy both name the face that FontConverter.Convert builds.
	/// </summary>
	public enum FontTableTag
	{
		TrueType,
		OpenType = TrueType,
		Type1,
		Type3,
		Cff,
		CidType2,
		Type42,
		Embedded,
		Proxy,
		FontProxy = Proxy,
		StreamFont,
		Named,
		Derived
	}
}
