/*
 * Attaches up to two pieces of table border information to a content element through its property
 * table and reads them back. SetFirst pairs with GetTopBorder and SetSecond with GetBottomBorder.
 */
using Dalronia.Formatting.Contents;

namespace Dalronia.Formatting
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	internal class TableBorderFactory
	{
		private const int FirstKey = 11;
		private const int SecondKey = 12;

		public static void SetFirst (ContentElement element, TableBorderInfo info)
		{
			element.Properties.Set (FirstKey, info);
		}
		public static TableBorderInfo GetTopBorder (ContentElement element)
		{
			// A null element or an unset slot gives null instead of throwing.
			if (element == null)
				return null;

			if (element.Properties.ContainsKey (FirstKey))
				return (TableBorderInfo)element.Properties.Get (FirstKey);

			return null;
		}

		public static void SetSecond (ContentElement element, TableBorderInfo info)
		{
			element.Properties.Set (SecondKey, info);
		}
		/// <summary>
		/// Same as GetTopBorder, but reads the second slot.
		/// </summary>
		public static TableBorderInfo GetBottomBorder (ContentElement element)
		{
			if (element == null)
				return null;

			if (element.Properties.ContainsKey (SecondKey))
				return (TableBorderInfo)element.Properties.Get (SecondKey);

			return null;
		}
	}
}
