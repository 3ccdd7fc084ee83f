namespace Dalronia.Pdf
{
	/// <summary>
	/// A composite (Type0) font whose font program can be embedded: Value is the Type0 font
	/// dictionary, Descriptor the font descriptor of its descendant CIDFont, where the font
	/// program is stored.
	/// </summary>
	internal class EmbeddedFont : Font
	{
		private Document document;
		private PdfDictionary descriptor;

		public EmbeddedFont(Document document, PdfDictionary font, PdfDictionary descriptor) : base(font)
		{
			this.document = document;
			this.descriptor = descriptor;
		}

		/// <summary>
		/// The font descriptor of the descendant CIDFont.
		/// </summary>
		public PdfDictionary Descriptor
		{
			get { return descriptor; }
		}

		/// <summary>
		/// Embeds a TrueType font file (FontFile2, Length1 its length), read from the start of the
		/// stream.
		/// </summary>
		public void SetTrueTypeData(System.IO.Stream data)
		{
			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Length1"] = PdfFactory.CreateInteger(data.Length);
			SetFontFile("FontFile2", dictionary, data);
		}

		/// <summary>
		/// Embeds the CFF font program of an OpenType font (FontFile3 of subtype CIDFontType0C, as
		/// a CIDFontType0 takes it), read from the start of the stream.
		/// </summary>
		public void SetOpenTypeData(System.IO.Stream data)
		{
			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Subtype"] = PdfFactory.CreateName("CIDFontType0C");
			SetFontFile("FontFile3", dictionary, data);
		}

		private void SetFontFile(string key, PdfDictionary dictionary, System.IO.Stream data)
		{
			data.Position = 0;
			dictionary["Filter"] = PdfFactory.CreateName("FlateDecode");
			descriptor[key] = document.IndirectObjects.Add(PdfFactory.CreateStream(data, dictionary, true));
		}
	}
}
