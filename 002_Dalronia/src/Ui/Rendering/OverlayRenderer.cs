/*
 * Abstract overlay renderer: Start begins with a style, the two update methods pass dirty
 * rectangles, and Flush ends.
 */
using System.Drawing;

namespace Ui.Rendering {
  public abstract class OverlayRenderer {
    protected OverlayRenderer() { }

    public abstract void Start(VisualStyle context);

    public abstract void UpdateDirtyRegion(Rectangle rect);

    public abstract void SetDirtyRegions(Rectangle[] rectMatrix);

    public abstract void Flush();
  }
}
