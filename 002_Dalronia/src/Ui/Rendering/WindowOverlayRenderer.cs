using System.Windows.Forms;
using System.Drawing;

namespace Ui.Rendering {
  /// <summary>
  /// Shows the overlay in a separate DropOverlayForm instead of drawing on the screen. Start
  /// creates the form and shows it without activation at 1×1. The updates hand rectangles to the
  /// form's properties, and Flush disposes it. Calling an update before Start throws, because
  /// Artifact is still null.
  /// </summary>
  public class WindowOverlayRenderer : OverlayRenderer {
    private DropOverlayForm Artifact;

    public override void Start( VisualStyle context ) {
      Artifact = new DropOverlayForm( context );
      Artifact.SetBounds(0, 0, 1, 1);
      Artifact.ShowWithoutActivation();
      Artifact.Refresh();
    }

    public override void UpdateDirtyRegion(Rectangle rect) {
      Artifact.DropRectangle = rect;
    }

    public override void SetDirtyRegions(Rectangle[] rectMatrix) {
      Artifact.DropRegions = rectMatrix;
    }

    public override void Flush() {
      if(Artifact != null) {
        Artifact.Dispose();
        Artifact = null;
      }
    }
  }
}
