namespace Dalronia.Pdf
{
	/// <summary>
	/// A rectangle read from a PDF rectangle array [llx lly urx ury] found under a key of a
	/// dictionary (for example a bead's R entry).
	/// </summary>
	internal class PageRectangle : Dalronia.Core.Rectangle2
	{
		public PageRectangle(PdfDictionary dictionary, string key, double[] values)
			: base(values[0], values[1], values[2], values[3])
		{
		}
	}
}
