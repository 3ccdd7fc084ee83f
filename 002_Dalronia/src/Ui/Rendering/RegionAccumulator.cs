/*
 * Draws overlay rectangles by inversion through GdiHelpers and remembers the last drawn set in
 * context_matrix. Each update draws the previous set and the new one in a single call; with
 * inverted drawing this removes the old outline while showing the new one. Flush inverts the
 * remembered set once more to take it off.
 */
namespace Ui.Rendering {
  public class RegionAccumulator : OverlayRenderer {
    private const int RenderFlags = 4;
    private System.Drawing.Rectangle[] context_matrix;

    public RegionAccumulator() : base() { }

    /// <summary>
    /// Discards any remembered set without drawing it.
    /// </summary>
    public override void Start(VisualStyle context) {
      this.context_matrix = null;
    }

    public override void UpdateDirtyRegion(System.Drawing.Rectangle rect) {
      // Only a 0×0 size takes the clearing path below; a zero width with a nonzero height is still
      // drawn.
      if(rect.Size != System.Drawing.Size.Empty) {
        if(this.context_matrix != null) {
          System.Drawing.Rectangle[] param = new System.Drawing.Rectangle[this.context_matrix.Length + 1];

          for(int i = 0; i < this.context_matrix.Length; ++i)
            param[i] = this.context_matrix[i];

          param[this.context_matrix.Length] = rect;

          GdiHelpers.DrawInvertedRectangles(param, RenderFlags);
        } else
          GdiHelpers.DrawInvertedRectangle(rect, RenderFlags);

        // After this step only the newest rectangle is remembered.
        this.context_matrix = new System.Drawing.Rectangle[] { rect };

        return;
      }

      // An empty rectangle clears: the old set is inverted away and nothing is remembered.
      if(this.context_matrix != null)
        GdiHelpers.DrawInvertedRectangles(this.context_matrix, RenderFlags);

      this.context_matrix = null;
    }

    public override void SetDirtyRegions(System.Drawing.Rectangle[] rectMatrix) {
      if(this.context_matrix != null) {
        System.Drawing.Rectangle[] rectTotal = new System.Drawing.Rectangle[this.context_matrix.Length + rectMatrix.Length];

        for(int i = 0; i < this.context_matrix.Length; ++i)
          rectTotal[i] = this.context_matrix[i];

        for(int n = 0; n < rectMatrix.Length; ++n)
          rectTotal[this.context_matrix.Length + n] = rectMatrix[n];

        GdiHelpers.DrawInvertedRectangles(rectTotal, RenderFlags);
      }
      else
        GdiHelpers.DrawInvertedRectangles(rectMatrix, RenderFlags);

      // Keeps a reference to the caller's array, so later changes to that array change what the
      // next update or Flush inverts.
      this.context_matrix = rectMatrix;
    }

    public override void Flush() {
      if(this.context_matrix != null) {
        GdiHelpers.DrawInvertedRectangles(this.context_matrix, RenderFlags);
        this.context_matrix = null;
      }
    }
  }
}
