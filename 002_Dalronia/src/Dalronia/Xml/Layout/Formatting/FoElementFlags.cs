namespace Dalronia.Xml.Layout.Formatting
{
	/// <summary>
	/// Bits XslFoFormatter sets in an XSL-FO element's Flags while it builds the content tree: the
	/// element (or one of its descendants) holds a marker, or a retrieve-marker whose markers are
	/// looked up again when a page is laid out. No other code sets bits in an FO element's Flags.
	/// </summary>
	internal static class FoElementFlags
	{
		public const int HasMarker = 1;
		public const int HasRetrieveMarker = 2;
	}
}
