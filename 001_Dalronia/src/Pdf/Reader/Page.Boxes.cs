namespace Dalronia.Pdf
{
	using Rectangle2 = Dalronia.Core.Rectangle2;

	internal partial class Page
	{
		/// <summary>
		/// The page's MediaBox (the size of the medium), as its left, bottom, right and top; a
		/// page without one is US Letter (0 0 612 792).
		/// </summary>
		public Rectangle2 MediaBox
		{
			get
			{
				Rectangle2 box = ReadBox("MediaBox");
				return box == null ? new Rectangle2(0, 0, 612, 792) : box;
			}
		}

		/// <summary>
		/// The visible region of the page: its CropBox within the MediaBox, or the MediaBox when
		/// it has none.
		/// </summary>
		public Rectangle2 BoundingBox
		{
			get
			{
				Rectangle2 media = MediaBox;
				Rectangle2 crop = ReadBox("CropBox");
				if (crop == null)
					return media;
				double left = System.Math.Max(crop.Left, media.Left);
				double bottom = System.Math.Max(crop.Bottom, media.Bottom);
				double right = System.Math.Min(crop.Right, media.Right);
				double top = System.Math.Min(crop.Top, media.Top);
				if (right <= left || top <= bottom)
					return media;
				return new Rectangle2(left, bottom, right, top);
			}
		}

		/// <summary>
		/// The position of the page in its document (0 for the first page), -1 when it is none of
		/// the document's pages.
		/// </summary>
		public int Index
		{
			get
			{
				Document document = Content.OwnerDocument;
				if (document == null)
					return -1;
				for (int i = 0; i < document.Writer.Count; i++)
				{
					if (document.Writer[i].Content == Content)
						return i;
				}
				return -1;
			}
		}

		/// <summary>
		/// A rectangle array [x1 y1 x2 y2] of the page dictionary, ordered so that left &lt;= right
		/// and bottom &lt;= top; null when the entry is missing or no such array.
		/// </summary>
		private Rectangle2 ReadBox(string key)
		{
			PdfArray array = Dictionary == null ? null : Dictionary[key, true] as PdfArray;
			if (array == null || array.Count < 4)
				return null;
			double[] values = new double[4];
			for (int i = 0; i < 4; i++)
			{
				PdfNumber number = array[i, true] as PdfNumber;
				if (number == null)
					return null;
				values[i] = number.AsDouble;
			}
			return new Rectangle2(System.Math.Min(values[0], values[2]), System.Math.Min(values[1], values[3]),
				System.Math.Max(values[0], values[2]), System.Math.Max(values[1], values[3]));
		}
	}
}
