namespace Dalronia.Layout.Formatting
{
	/// <summary>
	/// Values the Word layout shares with the Word model.
	/// </summary>
	internal static class FormatDefaults
	{
		/// <summary>
		/// The script of a run's text: which of the run's four font families (w:rFonts cs,
		/// ascii, hAnsi, eastAsia) the text is set in. Generated text (numbers, separators,
		/// field results) is Ascii.
		/// </summary>
		internal enum ScriptKind
		{
			CS,
			Ascii,
			HighAnsi,
			EastAsia
		}
	}
}
