/*
 * Turns a ColorGradient into a GDI+ brush. The constructor may first fit the gradient to a
 * bounding box, which for linear gradients also yields the Blend kept in _blend, and then stores
 * the gradient brush, alpha and matrix. CreateBrush combines the inverse of the Graphics' current
 * transform with the caller's transform, the stored matrix and the paint's own transform. It then
 * builds either a PathGradientBrush over a transformed circle or a LinearGradientBrush. GetColors
 * turns the colour stops into a ColorBlend for either kind, reversing them for radial brushes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

using Dalronia.Drawing;
using Dalronia.Drawing.Colors;

namespace Dalronia.Drawing.Gradients
{
  using Matrix2 = Dalronia.Drawing.Matrix2;
  using Graphics = System.Drawing.Graphics;
  using Vector = Dalronia.Vector;
  using IBoxGeometry = Dalronia.IBoxGeometry;
  using Rect2D = Dalronia.BoundingBox;
  public class GradientBrushBuilder
  {
    public GradientBrushBuilder (ColorGradient p, Matrix2 transform, Rect2D first)
    {
      if (first != null) {
        // The cast requires the gradient's colour space to be a GradientBrush, or an
        // InvalidCastException is thrown; the radial overload of Apply returns no Blend.
        if (((GradientBrush)p.ColorSpace).EndPoint.IsRadial) {
          p = p.Apply ((IBoxGeometry)first, ColorGradient.DefaultMapper);
        } else {
          p = p.Apply (first, ColorGradient.DefaultMapper, out _blend);
        }
      }

      _paint = (GradientBrush)p.ColorSpace;
      _opacity = p.Alpha;
      _matrix = transform;
    }
  
    /// <summary>
    /// Assigned only by the linear branch of the constructor; CreateBrush matches its factors
    /// against colour positions.
    /// </summary>
    private readonly Blend _blend;
    private readonly GradientBrush _paint;
    /// <summary>
    /// Scaled by 255 and truncated into the alpha of every colour GetColors emits.
    /// </summary>
    private readonly double _opacity;
    private readonly Matrix2 _matrix;

    private readonly ColorMapper colorResolver = new ColorMapper();

    /// <summary>
    /// Builds parallel position and colour lists from the stops. With reflect, stops are read last
    /// to first and offset o becomes 1-o, because PathGradientBrush positions run from the boundary
    /// (0) to the centre (1).
    /// </summary>
    private ColorBlend GetColors (System.Collections.Generic.IList<ColorStop> list, bool reflect)
    {
      ArrayList lposition = new ArrayList ();
      ArrayList lcolor = new ArrayList ();
      if (reflect) {
        ColorStop last = null;
        
        for (int i = list.Count - 1; i > -1; i--) {
          ColorStop item = list[i];
          if (last != null) {
            // A stop at nearly the same offset as the previous one, when the last two positions
            // already coincide (a hard edge was emitted), only recolours the last entry instead of
            // adding a third.
            if (Math.Abs(last.Offset - item.Offset) < 0.001d && lposition.Count > 1 && System.Math.Abs((float)lposition[lposition.Count - 1] - (float)lposition[lposition.Count - 2]) < 0.001) {
              // Alpha is the scaled opacity (as ColorMapper.ToColor scales a colour's alpha), so an
              // opacity of 0.2 gives alpha 51.
              lcolor[lcolor.Count - 1] = Color.FromArgb ((int)(255 * _opacity), colorResolver.GetColor(item.StartColor));
            } else {
              lposition.Add ((float)(1.0d - item.Offset));
              // A stop with different start and end colours becomes a hard edge of two entries
              // 0.0005 apart: offset 0.3 gives 0.7 with the end colour, then 0.7005 with the start
              // colour.
              if (item.StartColor != null && item.EndColor != null && item.StartColor.Equals (item.EndColor) == false && i > 0) {
                lcolor.Add (System.Drawing.Color.FromArgb ((int)(255 * _opacity), colorResolver.GetColor (item.EndColor)));
                lcolor.Add (System.Drawing.Color.FromArgb ((int)(255 * _opacity), colorResolver.GetColor (item.StartColor)));
                lposition.Add ((float)(1.0d - item.Offset + 0.0005d));
              } else if (item.StartColor == null) {
                lcolor.Add (System.Drawing.Color.FromArgb ((int)(255 * _opacity), colorResolver.GetColor (item.EndColor)));
              } else {
                lcolor.Add (System.Drawing.Color.FromArgb ((int)(255 * _opacity), colorResolver.GetColor (item.StartColor)));
              }
            }
          } else {
            // The first stop read, which is the last in the list, contributes only its start
            // colour.
            lcolor.Add (Color.FromArgb ((int)(255 * _opacity), colorResolver.GetColor (item.StartColor)));
            lposition.Add ((float)(1.0d - item.Offset));
          }
          last = item;
        }
      } else {
        ColorStop last = null;
        
        for (int i = 0; i < list.Count; i++) {
          ColorStop item = list[i];
          if (last != null) {
            if (Math.Abs(last.Offset - item.Offset) < 0.001d && lposition.Count > 1 && System.Math.Abs((float)lposition[lposition.Count - 1] - (float)lposition[lposition.Count - 2]) < 0.001) {
              lcolor[lcolor.Count - 1] = Color.FromArgb ((int)(255 * _opacity), colorResolver.GetColor (item.EndColor));
            } else {
              lposition.Add ((float)item.Offset);
              // The forward hard edge: offset 0.4 gives 0.4 with the start colour, then 0.4005
              // with the end colour; the final stop never splits.
              if (item.StartColor != null && item.EndColor != null && item.StartColor.Equals (item.EndColor) == false && i < list.Count - 1) {
                lcolor.Add (System.Drawing.Color.FromArgb ((int)(255 * _opacity), colorResolver.GetColor (item.StartColor)));
                lcolor.Add (System.Drawing.Color.FromArgb ((int)(255 * _opacity), colorResolver.GetColor (item.EndColor)));
                lposition.Add ((float)item.Offset + 0.0005f);
              } else if (item.EndColor == null) {
                lcolor.Add (System.Drawing.Color.FromArgb ((int)(255 * _opacity), colorResolver.GetColor (item.StartColor)));
              } else {
                lcolor.Add (System.Drawing.Color.FromArgb ((int)(255 * _opacity), colorResolver.GetColor (item.EndColor)));
              }
            }
          } else {
            // The first stop contributes only its end colour.
            lcolor.Add (Color.FromArgb ((int)(255 * _opacity), colorResolver.GetColor (item.EndColor)));
            lposition.Add ((float)item.Offset);
          }
          last = item;
        }
      }
      
      
      // Drops the middle of any three consecutive equal colours; i-- rechecks the same index after
      // a removal. Red, red, red, blue at 0, 0.2, 0.5, 1 becomes red, red, blue at 0, 0.5, 1.
      for (int i = 0; i < lposition.Count - 2; i++) {
        System.Drawing.Color col = (System.Drawing.Color)lcolor[i];
        if (col.Equals ((System.Drawing.Color)lcolor[i+1])) {
          if (((System.Drawing.Color)lcolor[i]).Equals ((System.Drawing.Color)lcolor[i+2])) {
            lcolor.RemoveAt (i+1);
            lposition.RemoveAt (i+1);
            
            i--;
          }
        }
      }
      
      // Both lists hold boxed floats and colours, so CopyTo can fill the arrays that the
      // ColorBlend allocates.
      ColorBlend colors = new ColorBlend (lposition.Count);
      lposition.CopyTo (colors.Positions);
      lcolor.CopyTo (colors.Colors);
      return colors;
    }
    
    public Brush CreateBrush (Graphics graphics, Matrix2 transform)
    {
      Matrix2 norm = Matrix2.Identity;
      
      // Elements gives m11, m12, m21, m22, dx, dy. Its inverse undoes the Graphics' world
      // transform, which GDI+ also applies to brushes.
      float[] elements = graphics.Transform.Elements;
      Matrix2 gdi = new Matrix2 (elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
      
      norm = norm.Multiply (gdi.Invert());
      norm = norm.Multiply (transform);
      norm = norm.Multiply (_matrix);
      norm = norm.Multiply (_paint.Transform);
      
      // The circle of radius R around the end point is built in gradient space, and every path
      // point is then mapped, so a skewed or scaled matrix yields an ellipse.
      if (_paint.EndPoint.IsRadial) {
        GradientPoint end = _paint.EndPoint;
        System.Collections.Generic.IList<ColorStop> list = _paint.GetNormalizedStops();
        GraphicsPath gp = new GraphicsPath();
        
        Vector aa = new Vector (end.X, end.Y);
        // The transformed start point becomes the brush's centre point.
        Vector forward = norm.Transform (new Vector (_paint.StartPoint.X, _paint.StartPoint.Y));
        
        gp.AddEllipse ((float)(aa.X - end.R), (float)(aa.Y - end.R),
                       (float)(2 * end.R), (float)(2 * end.R));
        
        gp.CloseFigure ();
        PathData cpath = gp.PathData;
        for (int i = 0; i < gp.PathPoints.Length; i++) {
          Vector trpoint = new Vector (cpath.Points[i].X, cpath.Points[i].Y);
          // Each point of the ellipse is mapped through the combined matrix (Transform returns the
          // mapped point; the vector itself is a value).
          trpoint = norm.Transform(trpoint);
          cpath.Points[i] = new PointF ((float)trpoint.X, (float)trpoint.Y);
        }
        
        // The mapped points and the original point types form the brush's outline.
        PathGradientBrush _pgb = new PathGradientBrush (new GraphicsPath (cpath.Points, cpath.Types));
        _pgb.CenterPoint = new PointF ((float)forward.X, (float)forward.Y);
        _pgb.InterpolationColors = GetColors (list, true);
        return _pgb;
      }


      Vector p1 = norm.Transform (new Vector (_paint.StartPoint.X, _paint.StartPoint.Y));
      Vector p2 = norm.Transform (new Vector (_paint.EndPoint.X, _paint.EndPoint.Y));
      // p3 is the start point moved by the perpendicular (dy, -dx) of the gradient direction:
      // start (0,0) and end (10,0) give (0,-10) before transforming.
      Vector p3 = norm.Transform (new Vector (_paint.StartPoint.X + (_paint.EndPoint.Y - _paint.StartPoint.Y), _paint.StartPoint.Y - (_paint.EndPoint.X - _paint.StartPoint.X)));
      // The constructor's colours are only the first and last blend entries; InterpolationColors
      // or Blend below sets the rest.
      ColorBlend colors = GetColors (_paint.GetNormalizedStops(), false);

      System.Drawing.Drawing2D.LinearGradientBrush lgb = new System.Drawing.Drawing2D.LinearGradientBrush (
        new PointF ((float)p1.X, (float)p1.Y),
        new PointF ((float)p2.X, (float)p2.Y),
        colors.Colors[0],
        colors.Colors[colors.Colors.Length - 1]);
      
      lgb.RotateTransform (Dot (new Vector (p3.X - p1.X, p3.Y - p1.Y)) - (float)Math.PI * 0.5f, MatrixOrder.Append);
      // With more than two colours, the blend is resampled at each _blend factor: the first
      // position at or above the factor is found, and an exact match copies its colour while
      // anything else interpolates each channel linearly from the previous entry.
      if (colors.Colors.Length > 2) {
        Color[] blendColors = new Color[_blend.Factors.Length];
        int counter = 0;
        float[] blendPositions = new float[_blend.Factors.Length];
        
        for (int i = 0; i < _blend.Factors.Length; i++) {
          float div = _blend.Factors[i];
          for (int j = 0; j < colors.Positions.Length; j++) {
            if (div == colors.Positions[j]) {
              blendPositions[counter] = _blend.Positions[i];
              blendColors[counter++] = colors.Colors[j];
              break;
            } else if (div < colors.Positions[j]) {
              blendPositions[counter] = _blend.Positions[i];
              // Example: positions 0 and 0.5 with alphas 0 and 255 at factor 0.25 give
              // 0.25*255/0.5 + 0.25*0/0.5 = 127.5, truncated to 127.
              float a = ((div - colors.Positions[j - 1]) * colors.Colors[j].A / (colors.Positions[j] - colors.Positions[j - 1]) +
                        (colors.Positions[j] - div) * colors.Colors[j - 1].A / (colors.Positions[j] - colors.Positions[j - 1]));
              
              float r = ((div - colors.Positions[j - 1]) * colors.Colors[j].R / (colors.Positions[j] - colors.Positions[j - 1]) +
                        (colors.Positions[j] - div) * colors.Colors[j - 1].R / (colors.Positions[j] - colors.Positions[j - 1]));
              
              float g = ((div - colors.Positions[j - 1]) * colors.Colors[j].G / (colors.Positions[j] - colors.Positions[j - 1]) +
                        (colors.Positions[j] - div) * colors.Colors[j - 1].G / (colors.Positions[j] - colors.Positions[j - 1]));
              
              float b = ((div - colors.Positions[j - 1]) * colors.Colors[j].B / (colors.Positions[j] - colors.Positions[j - 1]) +
                        (colors.Positions[j] - div) * colors.Colors[j - 1].B / (colors.Positions[j] - colors.Positions[j - 1]));
              blendColors[counter++] = Color.FromArgb ((int)a, (int)r, (int)g, (int)b);
              break;
            }
          }
        }
        
        // Counter counts only the factors that matched a position.
        colors = new ColorBlend (counter);
        blendColors.CopyTo (colors.Colors, 0);
        blendPositions.CopyTo (colors.Positions, 0);
        
        lgb.InterpolationColors = colors;
      } else {
        // With two or fewer colours, the start and end colours are already set, and the Blend
        // factors shape the fade between them.
        lgb.Blend = _blend;
      }
      return lgb;
    }

    /// <summary>
    /// Returns the angle of side from the positive x-axis in radians, in the range 0 to 2π: (0,-10)
    /// gives acos(0) = π/2, and because Y is negative the result is 3π/2. A zero-length vector
    /// gives NaN.
    /// </summary>
    private static float Dot (Vector side)
    {
      double s = Math.Acos (side.X / Math.Sqrt (side.X * side.X + side.Y * side.Y));
      if (side.Y < 0)
        s = 2 * Math.PI - s;

      return (float)s;
    }
  }
}
