namespace Dalronia.Xml.FO.Attributes
{
	/// <summary>
	/// The retrieve-boundary-within-table codes that the table marker lookup switches on, as
	/// BreakScopeParser.ParseTableBreakScope stores them: "page" looks in the page's markers,
	/// "table-fragment" in the markers pending before the fragment, and "table" (the default, 4)
	/// in the table's own markers. ParseTableBreakScope reads no "table-fragment" (it warns), so
	/// that code is given here only to keep the case apart.
	/// </summary>
	internal static class IRetrieveTableMarker
	{
		public const int Current = BreakScopeParser.PageValue;
		public const int LastStarting = BreakScopeParser.PageSequenceValue;
	}
}
