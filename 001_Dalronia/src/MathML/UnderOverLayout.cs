/*
 * Lays out a base with an under script and an over script, then paints a line wherever one stands
 * in for a single-character script. Format places the three formatted boxes and sets this box's
 * extents, along with the line flags, thickness and emptied script text that Paint reads, so
 * Format must run before Paint. Operators that have movable limits and do not stretch get their
 * scripts beside the base.
 */
using Dalronia.Drawing;

namespace Dalronia.MathML
{
  internal class UnderOverLayout : BoxBase
  {
    private double scriptSpace;
    private double lineThickness;
    private bool drawUnderLine;
    private bool drawOverLine;
    private double underGap;
    private double overGap;


    public UnderOverLayout(BoxBase box, UnderOverElement element) : base(box, element)
    {
    }

    protected override void Format(RenderContext context)
    {
      var element = n2AE0 as UnderOverElement;
      var baseBox = n2AE9(element.Base, context);
      var underBox = n2AE9(element.Under, context);
      var overBox = n2AE9(element.Over, context);
      // The font comes from the base box; when that box has none, one is fetched for a descriptor
      // built from the element's own style values.
      this.Font = baseBox.Font;
      if (this.Font == null)
      {
        var descriptor = new FontDescriptor(n2AE0.Typeface, n2AE0.FontSize, n2AE0.FontStyle, n2AE0.FontFamily, n2AE0.Context.Model);
        var isNew = true;
        this.Font = context.n01EF(descriptor, 49, false, ref isNew);
      }
      var op = element.Base as MathOperator;
      if ((op != null) && (!op.Stretchy.Value) && (op.MovableLimits.Value))
      { 
        // The limits go to the right of the base, shifted past the base width plus scriptSpace;
        // with base width 10, under width 4 and over width 6, End is 16 plus scriptSpace.
        underBox.n2B29 += underBox.n0BE2 + baseBox.Height / 4d + baseBox.n0BE2;
        underBox.n2B25 += baseBox.Width + scriptSpace;
        overBox.n2B29 -= baseBox.n0BE3 + overBox.n0BE2 - baseBox.Height / 4d;
        overBox.n2B25 += baseBox.Width + scriptSpace;
        n0BE3 = System.Math.Max(baseBox.n0BE3, overBox.Height + baseBox.n0BE3 - baseBox.Height / 4d);
        n0BE2 = System.Math.Max(baseBox.n0BE2, underBox.n0BE2 + baseBox.n0BE2 + baseBox.Height / 4d);
        this.End = baseBox.Width + System.Math.Max(underBox.Width, overBox.Width) + scriptSpace;
      }
      else
      {
        // Accents sit closer: an over script of height 6 gets a gap of 0.6 as an accent and 2
        // otherwise.
        underGap = (element.AccentUnder.Value) ? underBox.Height / 10d : underBox.Height / 3d;
        underBox.n2B29 += underBox.n0BE3 + baseBox.n0BE2 + underGap;
        // Scripts are centred on the base; an under box of width 4 below a base of width 10 moves
        // 3 to the right.
        underBox.n2B25 += (baseBox.Width - underBox.Width) / 2d;
        overGap = (element.Accent.Value) ? overBox.Height / 10d : overBox.Height / 3d;
        overBox.n2B29 -= baseBox.n0BE3 + overBox.n0BE2 + overGap;
        overBox.n2B25 += (baseBox.Width - overBox.Width) / 2d;
        n0BE3 = overBox.Height + baseBox.n0BE3 + overGap;
        n0BE2 = underBox.Height + baseBox.n0BE2 + underGap;
        this.End = System.Math.Max(baseBox.Width, System.Math.Max(underBox.Width, overBox.Width));
        n2B25 += (this.Width - baseBox.Width) / 2d;
        var scale = FontDescriptor.n2B36(n2AE0);
        var callout = overBox as CalloutElement;
        // A single stretchy macron or combining low line is not drawn as a glyph. Its height is
        // swapped for a rule whose thickness scales with the font, its text is emptied, and
        // drawOverLine tells Paint to draw the rule instead.
        if ((callout != null) && (callout.Text.Length == 1) && (callout.n2AE0.Stretchy2.Value))
        {
          if ((callout.Text[0] == '¯') || (callout.Text[0] == '\u0332'))
          {
            lineThickness = scale * this.Font.n0212.n03EC() / 15.0;
            n0BE3 += lineThickness - overBox.Height;
            drawOverLine = true;
            callout.Text.Remove(0, callout.Text.Length);
          }
        }

        callout = underBox as CalloutElement;
        if ((callout != null) && (callout.Text.Length == 1) && (callout.n2AE0.Stretchy2.Value))
        {
          if ((callout.Text[0] == '¯') || (callout.Text[0] == '\u0332'))
          {
            lineThickness = scale * this.Font.n0212.n03EC() / 15.0;
            // Only the descent is adjusted here, for the under script, replacing the script's
            // height with the line thickness.
            n0BE2 += lineThickness - underBox.Height;
            drawUnderLine = true;
            callout.Text.Remove(0, callout.Text.Length);
          }
        }
      }
    }

    public override void Paint(Dalronia.Drawing.Document.n0062.PaintSurface output, double y)
    {
      // The base paints first. Each rule is then drawn with its own script element's Brush across
      // the span from Start to End, at the thickness set in Format.
      base.Paint(output, y);
      var element = n2AE0 as UnderOverElement;
      if (drawOverLine)
      {
        element.Over.Brush.n2AE6(output.Resources);
        output.n05C0.n01F2(lineThickness);
        output.n05C0.n016F(n2AE7 - Start, y - n2AE8 + n0BE3 - lineThickness);
        output.n05C0.n0172(n2AE7 + End, y - n2AE8 + n0BE3 - lineThickness);
        output.n05C0.n0182(Dalronia.Drawing.Document.PenStyles.n0184);
      }

      if (drawUnderLine)
      {
        element.Under.Brush.n2AE6(output.Resources);
        output.n05C0.n01F2(lineThickness);
        output.n05C0.n016F(n2AE7 - Start, y - n2AE8 - n0BE2 + lineThickness);
        output.n05C0.n0172(n2AE7 + End, y - n2AE8 - n0BE2 + lineThickness);
        output.n05C0.n0182(Dalronia.Drawing.Document.PenStyles.n0184);
      }
    }
  }
}
