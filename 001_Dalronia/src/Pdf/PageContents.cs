using System.IO;

namespace Dalronia.Pdf
{
	/// <summary>
	/// The content streams of a page. The Contents entry of a page is one stream or an array of
	/// streams; the streams are indirect objects of the page's document.
	/// </summary>
	internal class PageContents
	{
		private Page page;

		public PageContents(Page page)
		{
			this.page = page;
		}

		/// <summary>
		/// The number of content streams; 0 when the page has no Contents entry.
		/// </summary>
		public int Count
		{
			get
			{
				PdfObject contents = page.Dictionary["Contents", true];
				if (contents is PdfArray)
					return ((PdfArray)contents).Count;
				return contents is PdfStream ? 1 : 0;
			}
		}

		/// <summary>
		/// The content stream at the index, in the order the streams are drawn.
		/// </summary>
		public PdfStream GetStream(int index)
		{
			PdfObject contents = page.Dictionary["Contents", true];
			if (contents is PdfArray)
				return ((PdfArray)contents)[index, true] as PdfStream;
			if (index != 0 || !(contents is PdfStream))
				throw new System.ArgumentOutOfRangeException("index");
			return (PdfStream)contents;
		}

		/// <summary>
		/// Appends a content stream holding the data read from the given stream's current position to
		/// its end (the stream is closed then), as an indirect object of the page's document, and
		/// returns it.
		/// </summary>
		public PdfStream Add(Stream data)
		{
			PdfStream stream = PdfFactory.CreateStream(data);
			PdfIndirectObject reference = page.Content.OwnerDocument.IndirectObjects.Add(stream);

			PdfDictionary dictionary = page.Dictionary;
			PdfObject contents = dictionary["Contents"];
			PdfArray list = contents == null ? null : contents.Direct as PdfArray;
			if (list == null)
			{
				list = PdfFactory.CreateArray();
				if (contents != null)
					list.Add(contents);
				dictionary["Contents"] = list;
			}
			list.Add(reference);
			return stream;
		}
	}
}
