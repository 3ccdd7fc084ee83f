/*
 * A PDFDict subtype bound to a document that adds no members.
 */
namespace Dalronia.PDF.Input.CosLevel
{
	class Trailer : PDFDict
	{
		public Trailer(PDFDocument document) : base(document) { }
	}
}
