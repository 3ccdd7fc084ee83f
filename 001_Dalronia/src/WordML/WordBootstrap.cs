using System.Collections;

namespace Dalronia.WordML
{
	/// <summary>
	/// The tables the WordML and DOCX readers share: which FO attributes the writers fill with
	/// bare WordprocessingML numbers (FoWriter adds the unit), and the line-height of the blocks
	/// the page and section writers open. Init is called before every load.
	/// </summary>
	internal class WordBootstrap
	{
		/// <summary>
		/// Attributes written from twentieths of a point (w:pgSz w:w/w:h, w:pgMar w:header/
		/// w:footer/w:bottom, w:cols w:space, w:ind w:left, the run's w:spacing w:val).
		/// </summary>
		public static ArrayList TwipAttributes = new ArrayList();

		/// <summary>
		/// Attributes written from eighths of a point (the run border's w:bdr w:sz).
		/// </summary>
		public static ArrayList EighthPointAttributes = new ArrayList();

		/// <summary>
		/// Attributes written from w:color/w:fill values, hexadecimal RGB without the "#".
		/// </summary>
		public static ArrayList ColorAttributes = new ArrayList();

		/// <summary>
		/// The line-height of the outer flow block, of the blocks opened for a new section, and
		/// of field inlines and bookmarks. The readers give it no value: it stays null, FoWriter
		/// then writes no line-height and the FO default applies.
		/// </summary>
		public static string LineHeight = null;
		public static string DefaultLineHeight = null;
		public static string SectionLineHeight = null;

		static WordBootstrap()
		{
			Init();
		}

		public static void Init()
		{
			if (TwipAttributes.Count != 0)
				return;

			TwipAttributes.AddRange(new string[] {
				"page-width", "page-height", "margin-top", "margin-bottom", "extent",
				"column-gap", "start-indent", "letter-spacing" });
			EighthPointAttributes.Add("border-width");
			ColorAttributes.AddRange(new string[] {
				"color", "background-color", "border-color", "border-top-color",
				"border-bottom-color", "border-left-color", "border-right-color" });
		}
	}
}
