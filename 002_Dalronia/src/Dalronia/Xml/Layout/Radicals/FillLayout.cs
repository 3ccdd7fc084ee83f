/*
 * Adds no behaviour to LayoutElement, and the constructor arguments go straight to the base.
 */
namespace Dalronia.Xml.Layout.Radicals
{
	internal class FillLayout : LayoutElement
	{	
		public FillLayout(ILayoutContext element, LayoutElement parent, ILayoutSettings context)
			: base(element, parent, context)
		{
		}
	}
}
