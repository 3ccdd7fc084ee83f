/*
 * Declares a layout element that adds nothing and uses LayoutElement's behavior unchanged.
 */
namespace Dalronia.Xml.Layout.Radicals
{
  internal class DefaultNodeAdapter : LayoutElement
  {
    public DefaultNodeAdapter(ILayoutContext context, LayoutElement parent, ILayoutSettings settings) : base(context, parent, settings)
    {
    }
  }
}
