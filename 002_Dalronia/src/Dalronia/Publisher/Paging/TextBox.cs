/*
 * Pairs a box on a page with the XML node whose content fills it. The box is fixed at
 * construction, but the node can be replaced.
 */
using Dalronia.Xml;

namespace Dalronia.Publisher.Paging
{
  class TextBox
  {
    private BoundingBox bbox;
    private IXmlNode node;
    public TextBox(BoundingBox bbox, IXmlNode node) 
    {
      this.bbox = bbox;
      this.node = node;
    }

    public BoundingBox BBox
    {
      get
      {
        return bbox;
      }
    }

    public IXmlNode Node
    {
      get
      {
        return node;
      }
      set
      {
        node = value;
      }
    }
  }
}
