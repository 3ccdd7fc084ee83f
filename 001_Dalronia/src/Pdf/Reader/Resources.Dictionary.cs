namespace Dalronia.Pdf
{
	internal partial class Resources
	{
		/// <summary>
		/// The resource dictionary itself.
		/// </summary>
		public PdfDictionary Dictionary
		{
			get { return dictionary; }
		}
	}
}
