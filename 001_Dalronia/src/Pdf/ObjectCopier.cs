namespace Dalronia.Pdf
{
	using System.Collections;

	/// <summary>
	/// Copies PDF objects, with the objects they refer to, into a document. Each indirect object
	/// is copied once per copier, so references between the copies (cycles too) stay intact.
	/// </summary>
	internal class ObjectCopier
	{
		private Document document;
		private Hashtable copies = new Hashtable();

		public ObjectCopier(Document document)
		{
			this.document = document;
		}

		/// <summary>
		/// The mapper makes the copy of each direct object (Document.CopyObject when none is
		/// given); the elements of arrays and dictionaries are copied here into what it made.
		/// </summary>
		public PdfObject Copy(PdfObject source, Document.ObjectMapper mapper)
		{
			if (mapper == null)
				mapper = new Document.ObjectMapper(Document.CopyObject);
			if (source is PdfIndirectObject)
			{
				PdfIndirectObject known = copies[source] as PdfIndirectObject;
				if (known != null)
					return known;
				PdfIndirectObject target = document.IndirectObjects.Add();
				copies[source] = target;
				target.Direct = (PdfDirectObject)Copy(source.Direct, mapper);
				return target;
			}
			PdfObject result = mapper(document, source);
			if (source is PdfArray && result is PdfArray && ((PdfArray)result).Count == 0)
			{
				PdfArray array = (PdfArray)source;
				for (int i = 0; i < array.Count; i++)
					((PdfArray)result).Add(Copy(array[i, false], mapper));
			}
			else if (source is PdfDictionary && result is PdfDictionary && ((PdfDictionary)result).Count == 0)
			{
				foreach (DictionaryEntry entry in (PdfDictionary)source)
					((PdfDictionary)result)[(PdfName)entry.Key] = Copy((PdfObject)entry.Value, mapper);
			}
			return result;
		}
	}
}
