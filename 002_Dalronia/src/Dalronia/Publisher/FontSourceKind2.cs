namespace Dalronia.Fonts.Callbacks
{
	/// <summary>
	/// The profile of the font-matching penalties (PageLayout): Default and Portrait take the
	/// usual weights, Landscape makes a width other than normal far costlier and a style mismatch
	/// cheaper.
	/// </summary>
	public enum FontSourceKind2
	{
		Default = 0,
		Portrait = 1,
		Landscape = 2
	}
}
