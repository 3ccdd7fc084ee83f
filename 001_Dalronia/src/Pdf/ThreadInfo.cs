namespace Dalronia.Pdf
{
	/// <summary>
	/// The information dictionary of an article thread (its I entry: Title, Author ...).
	/// </summary>
	internal class ThreadInfo
	{
		private PdfDictionary dictionary;

		public ThreadInfo(PdfDictionary dictionary)
		{
			this.dictionary = dictionary;
		}

		public PdfDictionary InfoDictionary
		{
			get { return dictionary; }
		}
	}
}
