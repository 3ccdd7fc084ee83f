/*
 * Abstract base for device color spaces, built over a PDF direct object.
 */
namespace Dalronia.Pdf { 
	internal abstract class ColorSpace : PdfResource { 
		internal ColorSpace(PdfDirectObject obj) : base(obj) { } 
	}
}
