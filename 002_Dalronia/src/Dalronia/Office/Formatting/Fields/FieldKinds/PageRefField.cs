using System.Collections.Generic;
using System.Globalization;

namespace Dalronia.Office.Formatting.Fields.FieldKinds
{
	/// <summary>
	/// PAGEREF: its instruction names a bookmark, and the field stands for the page the bookmark
	/// is on (the TOC parser's bookmark map). An unknown bookmark leaves the value as it is.
	/// </summary>
	internal class PageRefField : FieldBase
	{
		private readonly Dictionary<string, int> bookmarks;

		public PageRefField(string name, string value, Dictionary<string, int> bookmarks)
			: base(name, value)
		{
			this.bookmarks = bookmarks;
		}

		protected override string Evaluate(string format)
		{
			int page;
			if (format != null && bookmarks != null && bookmarks.TryGetValue(format, out page))
			{
				Value = page.ToString(CultureInfo.InvariantCulture);
			}
			return Value;
		}
	}
}
