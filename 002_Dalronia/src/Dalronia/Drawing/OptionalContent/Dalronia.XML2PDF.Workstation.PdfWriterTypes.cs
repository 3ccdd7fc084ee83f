namespace Dalronia.PDF
{
	using PdfWriter = Dalronia.Pdf.PdfWriter;

	internal interface IPdfEncoder
	{
		/// <summary>Wraps stream for subsequentially writing encoded data.</summary>
		/// <remarks>
		/// Any underlying objects, used to encode data should be deallocated when stream <see cref="M:System.IO.Stream.Dispose" />.
		/// </remarks>
		System.IO.Stream Encode(System.IO.Stream stream);

		string Name
		{
			get;
		}

		void Attach(PdfWriter writer);

		bool IsEnabled
		{
			get;
		}
	}

	internal delegate void ObjectWriteHandler(PdfWriter writer, object value);
}
