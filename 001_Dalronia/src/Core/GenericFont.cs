/*
 * Wraps a font object without adding any behaviour to Font.
 */
namespace Dalronia.Core
{
	internal class GenericFont : Font
	{
		public GenericFont(PdfDirectObject obj)
			: base(obj)
		{
		}
	}
}
