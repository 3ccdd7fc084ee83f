using Dalronia.Xml;

namespace Dalronia.Publisher.Layout {
  using Box = Dalronia.BoundingBox;
  /// <summary>
  /// Completed text boxes for PDF generation.
  /// </summary>
  public class TextBox {
    /// <summary>
    /// Pairs a laid-out box with the XML node it came from; the box is fixed, the node can be
    /// replaced.
    /// </summary>
    private Box box;
    private IXmlNode node;

    /// <summary>
    /// Constructor TextBox.
    /// </summary>
    public TextBox(Box box, IXmlNode node) {
      this.box = box;
      this.node = node;
    }

    /// <summary>
    /// Gets the bound box.
    /// </summary>
    public Box Font => box;

    /// <summary>
    /// Gets or sets the node.
    /// </summary>
    public IXmlNode Options {
      get {
        return node;
      }
      set {
        node = value;
      }
    }
  }
}
