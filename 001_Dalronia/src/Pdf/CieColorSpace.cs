/*
 * Abstract base for CIE-based color spaces, built over a PDF direct object.
 */
namespace Dalronia.Pdf {
	internal abstract class CieColorSpace : PdfResource { 
		internal CieColorSpace(PdfDirectObject obj) : base(obj) { } 
	}
}
