namespace Dalronia.Fonts
{
	/// <summary>
	/// The format of a 'cmap' subtable (CMapSubtable.Format), named after the format number.
	/// </summary>
	internal enum FontObjectKind
	{
		CmapFormat0,
		CMapFormat2,
		CmapFormat4,
		CMapFormat6,
		CMapFormat8,
		CMapFormat10,
		CMapFormat12
	}
}
