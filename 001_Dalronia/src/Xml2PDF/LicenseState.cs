namespace Dalronia.Xml2PDF
{
	/// <summary>
	/// The licence key set through Xml2PDFConfig.License, and whether it was replaced by another
	/// key since the last log was built (Xml2PDFLog reports and clears that flag).
	/// </summary>
	internal sealed class LicenseState
	{
		private LicenseState() { }

		public static string LicenseKey;
		public static bool KeyReassigned;
	}
}
