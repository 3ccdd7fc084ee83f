/*
 * Turns fill descriptions into GDI+ brushes and replays saved graphics states and transforms
 * during rendering. Paint is the common base: Solid holds one colour, and TexturePaint renders a
 * pattern document into a bitmap tile. GradientPaint turns linear or radial gradient stops into a
 * LinearGradientBrush or a PathGradientBrush. Each CreateBrush call builds a new Brush for the
 * given Graphics and element transform and hands it to the caller. TransformNode shares a Stack of
 * GraphicsState with the other nodes drawn on the same Graphics, pushing on Save and popping on
 * Restore. Because of that, Restore nodes need a matching earlier Save.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using Dalronia.Core;
using System.Drawing.Imaging;

namespace Dalronia.Drawing.Document.Rendering
{
using Rectangle2 = Dalronia.Core.Rectangle2;
        using Graphics = System.Drawing.Graphics;
        /// <summary>
        /// Dispose does nothing by default. Of the shown subclasses, only Solid keeps a GDI+ object
        /// between calls.
        /// </summary>
        internal abstract class Paint : IDisposable
        {
                public class Solid : Paint
                {
                        /// <summary>
                        /// This is always a SolidBrush: the public constructor creates one, and the
                        /// private constructor receives only another Solid's brush, through Clone.
                        /// </summary>
                        private Brush brush;

                        /// <summary>
                        /// Used only by Clone, so the clone wraps the very same SolidBrush object
                        /// as the original.
                        /// </summary>
                        private Solid(Brush brush)
                        {
                                this.brush = brush;
                        }

                        public Solid(Color color)
                        {
                                this.brush = new SolidBrush(color);
                        }

                        /// <summary>
                        /// Disposes the held brush, which any clone made by Clone holds as well.
                        /// </summary>
                        public override void Dispose()
                        {
                                brush.Dispose();
                                GC.SuppressFinalize(this);
                        }

                        /// <summary>
                        /// Ignores both arguments and returns a fresh SolidBrush of the held
                        /// colour. Disposing the returned brush therefore leaves this Paint usable.
                        /// </summary>
                        public override Brush CreateBrush(Graphics graphics, AffineMatrix transform)
                        {
                                return new SolidBrush(((brush as SolidBrush).Color));
                        }

                        public override Paint Clone()
                        {
                                return new Paint.Solid(this.brush);
                        }
                }

                public class TexturePaint : Paint
                {
                        private AffineMatrix patternTransform;
                        /// <summary>
                        /// The source of the pattern: its Document supplies the tile's bounds and
                        /// content, and its Transform takes part in placing the tile.
                        /// </summary>
                        private Colors.PatternColor.PatternColorSpace colorSpace;
                        private double alpha;

                        public TexturePaint(Colors.PatternColor color, AffineMatrix transform)
                        {
                                colorSpace = color.ColorSpace as Dalronia.Drawing.Colors.PatternColor.PatternColorSpace;
                                alpha = color.Alpha;

                                patternTransform = transform;
                        }

                        public override Brush CreateBrush(Graphics graphics, AffineMatrix transform)
                        {
                                // The tile has 10 pixels per unit of the pattern bounds,
                                // truncated. Bounds of 8 by 4.5 give an 80 by 45 bitmap. Bounds
                                // under 0.1 unit across give a size of zero, which Bitmap rejects
                                // with an ArgumentException.
                                Bitmap bitmap = new Bitmap(
                                        (int)(colorSpace.Document.Bounds.Width * 10),
                                        (int)(colorSpace.Document.Bounds.Height * 10), PixelFormat.Format32bppArgb);

                                // Every pixel is set to transparent before drawing, so any area
                                // the pattern leaves unpainted shows through the fill.
                                for (int y = 0; y < bitmap.Height; ++y)
                                {
                                        for (int x = 0; x < bitmap.Width; ++x)
                                        {
                                                bitmap.SetPixel(x, y, Color.Transparent);
                                        }
                                }

                                Graphics bitmapGraphics = Graphics.FromImage(bitmap);

                                VisibilityOptions options = new VisibilityOptions();

                                options.Print2 = true;

                                // Maps the pattern bounds onto the pixel grid. The same matrix is
                                // handed to Render as its starting transform.
                                bitmapGraphics.Transform = (System.Drawing.Drawing2D.Matrix)AffineMatrix.FromRectangles(colorSpace.Document.Bounds, new Rectangle2(0, 0, bitmap.Width, bitmap.Height));
                                ((colorSpace.Document as TiffGroup)).Render(bitmapGraphics, (AffineMatrix)bitmapGraphics.Transform, options);

                                // The drawing Graphics is released before the pixels are read back
                                // and the bitmap is wrapped in a brush.
                                bitmapGraphics.Dispose();

                                // The whole tile gets the fill's alpha; each pixel's alpha is
                                // scaled by it, so pixels that were clear stay
                                // clear.
                                if (alpha != 1)
                                {
                                        for (int y = 0; y < bitmap.Height; ++y)
                                        {
                                                for (int x = 0; x < bitmap.Width; ++x)
                                                {
                                                        // The cast truncates, so an opaque pixel at alpha
                                                        // 0.5 gets 127, not 128.
                                                        bitmap.SetPixel(x, y, Color.FromArgb((int)(bitmap.GetPixel(x, y).A * alpha), bitmap.GetPixel(x, y)));
                                                }
                                        }
                                }

                                TextureBrush textureBrush = new TextureBrush(bitmap);

                                // GDI+ applies the Graphics transform after a brush's own
                                // transform, so the inverse of graphics.Transform is folded in
                                // first to cancel it. The remaining factors place the tile: the
                                // element transform, the pattern transform, the colour space
                                // transform, the mapping from bitmap pixels back to pattern
                                // bounds, and a last matrix built from the bitmap height.
                                AffineMatrix brushTransform = new AffineMatrix();

                                brushTransform.Multiply(((AffineMatrix)graphics.Transform).Invert());
                                brushTransform.Multiply(transform);
                                brushTransform.Multiply(patternTransform);
                                brushTransform.Multiply(colorSpace.Transform);
                                brushTransform.Multiply(AffineMatrix.FromRectangles(new Rectangle2(0, 0, (double)bitmap.Width, (double)bitmap.Height), colorSpace.Document.Bounds));

                                brushTransform.Multiply(new AffineMatrix(1, 0, 0, -1, 0, (double)(bitmap.Height)));

                                textureBrush.Transform = (System.Drawing.Drawing2D.Matrix)brushTransform;

                                return textureBrush;
                        }

                        public override Paint Clone()
                        {
                                // The copy gets a new PatternColor from the same colour space and
                                // alpha, but it shares the patternTransform object.
                                Paint.TexturePaint clone = new Paint.TexturePaint(new Colors.PatternColor(colorSpace, alpha), patternTransform);

                                return clone;
                        }
                }

                public class GradientPaint : Paint
                {
                        /// <summary>
                        /// Set only when a clip is given for a gradient that is not radial, and
                        /// null otherwise. CreateBrush branches on whether it is null.
                        /// </summary>
                        private Blend blend;
                        private Dalronia.Drawing.Colors.GradientFill.GradientGeometry geometry;
                        private double alpha;
                        private AffineMatrix fillTransform;

                        public GradientPaint(Dalronia.Drawing.Colors.GradientFill fill, AffineMatrix transform, Rectangle2 clip)
                        {
                                // Clipping rewrites the fill before its geometry and alpha are
                                // read. A radial gradient (End is a Circle) is clipped without
                                // producing a Blend.
                                if (clip != null)
                                {
                                        if (((fill.ColorSpace as Dalronia.Drawing.Colors.GradientFill.GradientGeometry).End as Circle) != null)
                                        {
                                                fill = fill.ClipTo(clip, Dalronia.Drawing.Colors.GradientFill.Mapper);
                                        }
                                        else
                                        {
                                                fill = fill.ClipTo(clip, Dalronia.Drawing.Colors.GradientFill.Mapper, out blend);
                                        }
                                }

                                geometry = fill.ColorSpace as Dalronia.Drawing.Colors.GradientFill.GradientGeometry;
                                alpha = fill.Alpha;

                                fillTransform = transform;
                        }

                        /// <summary>
                        /// Turns gradient stops into a GDI+ ColorBlend with the fill's alpha
                        /// applied to every colour. reversed serves the radial case:
                        /// PathGradientBrush puts position 0 on the outline and 1 at the centre, so
                        /// each position becomes 1 - Position. Stops are then walked from last to
                        /// first to keep the positions rising, so stops at 0, 0.4 and 1 come out at
                        /// 0, 0.6 and 1.
                        /// </summary>
                        private ColorBlend BuildColorBlend(IList stops, bool reversed)
                        {
                                ArrayList positions = new ArrayList();
                                ArrayList colors = new ArrayList();

                                if (reversed)
                                {
                                        Dalronia.Drawing.Colors.GradientFill.GradientStop previous = null;

                                        int index;
                                        for (index = stops.Count - 1; index > -1; index--)
                                        {
                                                Dalronia.Drawing.Colors.GradientFill.GradientStop per = stops[index] as Dalronia.Drawing.Colors.GradientFill.GradientStop;

                                                if (previous != null)
                                                {
                                                        // A stop within 1e-3 of the previous one, written
                                                        // right after a split pair, replaces the last colour
                                                        // instead of adding a third entry at nearly the same
                                                        // spot.
                                                        if (Math.Abs(previous.Position - per.Position) < 1e-3
                                                                && positions.Count > 1 && Math.Abs((float)positions[positions.Count - 1] - (float)positions[positions.Count - 2]) < 1e-3)
                                                        {
                                                                colors[colors.Count - 1] = Color.FromArgb((int)(255d * alpha), per.Color.ToRgb());
                                                        }
                                                        else
                                                        {
                                                                positions.Add((float)(1d - per.Position));

                                                                // A stop whose two colours differ becomes a hard
                                                                // edge: two colours placed 5e-4 apart. In this
                                                                // reversed walk, Out takes the lower position and
                                                                // Color the one just above it. The list's first stop
                                                                // (index 0) is exempt, since it ends the walk.
                                                                if (per.Color != null && per.Out != null && !(per.Color.Equals(per.Out)) && index > 0)
                                                                {
                                                                        colors.Add(Color.FromArgb((int)(255d * alpha), per.Out.ToRgb()));
                                                                        colors.Add(Color.FromArgb((int)(255d * alpha), per.Color.ToRgb()));

                                                                        positions.Add((float)(1d - per.Position + 5e-4));
                                                                }
                                                                else if (per.Color == null)
                                                                {
                                                                        // When Color is missing, this falls back to Out.
                                                                        colors.Add(Color.FromArgb((int)(255d * alpha), per.Out.ToRgb()));
                                                                }
                                                                else
                                                                {
                                                                        colors.Add(Color.FromArgb((int)(255d * alpha), per.Color.ToRgb()));
                                                                }
                                                        }
                                                }
                                                else
                                                {
                                                        // The first stop visited, which is the list's last,
                                                        // opens the blend with its Color.
                                                        colors.Add(Color.FromArgb((int)(255d * alpha), per.Color.ToRgb()));

                                                        positions.Add((float)(1d - per.Position));
                                                }

                                                previous = per;
                                        }
                                }
                                else
                                {
                                        Dalronia.Drawing.Colors.GradientFill.GradientStop previous = null;

                                        int index;
                                        for (index = 0; index < stops.Count; index++)
                                        {
                                                Dalronia.Drawing.Colors.GradientFill.GradientStop per = stops[index] as Dalronia.Drawing.Colors.GradientFill.GradientStop;

                                                if (previous != null)
                                                {
                                                        if (Math.Abs(previous.Position - per.Position) < 1e-3
                                                                && positions.Count > 1 && Math.Abs((float)positions[positions.Count - 1] - (float)positions[positions.Count - 2]) < 1e-3)
                                                        {
                                                                // This is the same merge as in the reversed walk,
                                                                // but the replacement colour is the stop's Out.
                                                                colors[colors.Count - 1] = Color.FromArgb((int)(255d * alpha), per.Out.ToRgb());
                                                        }
                                                        else
                                                        {
                                                                positions.Add((float)per.Position);

                                                                // In the forward walk, Color sits at Position and
                                                                // Out 5e-4 after it. For example, a stop at 0.5
                                                                // going from red to blue gives red at 0.5 and blue
                                                                // at 0.5005. The last stop is exempt.
                                                                if (per.Color != null && per.Out != null && !(per.Color.Equals(per.Out)) && index < stops.Count - 1)
                                                                {
                                                                        colors.Add(Color.FromArgb((int)(255d * alpha), per.Color.ToRgb()));
                                                                        colors.Add(Color.FromArgb((int)(255d * alpha), per.Out.ToRgb()));

                                                                        positions.Add((float)per.Position + 5e-4f);
                                                                }
                                                                else if (per.Out == null)
                                                                {
                                                                        colors.Add(Color.FromArgb((int)(255d * alpha), per.Color.ToRgb()));
                                                                }
                                                                else
                                                                {
                                                                        colors.Add(Color.FromArgb((int)(255d * alpha), per.Out.ToRgb()));
                                                                }
                                                        }
                                                }
                                                else
                                                {
                                                        // The first stop opens the blend with its Out
                                                        // colour.
                                                        colors.Add(Color.FromArgb((int)(255d * alpha), per.Out.ToRgb()));

                                                        positions.Add((float)per.Position);
                                                }

                                                previous = per;
                                        }
                                }

                                // Drops the middle one of any three equal neighbouring colours,
                                // which leaves the interpolation unchanged, and i-- checks the
                                // same spot again. For example, red at 0, 0.3 and 0.6 followed by
                                // blue at 1 loses the entry at 0.3, leaving red at 0, red at 0.6
                                // and blue at 1.
                                for (int i = 0; i < positions.Count - 2; i++)
                                {
                                        if (((Color)colors[i]).Equals((Color)colors[i + 1]) && ((Color)colors[i]).Equals((Color)colors[i + 2]))
                                        {
                                                colors.RemoveAt(i + 1);
                                                positions.RemoveAt(i + 1);

                                                i--;
                                        }
                                }

                                // A ColorBlend made with a count has Positions and Colors arrays
                                // of that length, filled here from the two lists in step.
                                ColorBlend colorBlend = new ColorBlend(positions.Count);

                                positions.CopyTo(colorBlend.Positions);
                                colors.CopyTo(colorBlend.Colors);

                                return colorBlend;
                        }

                        public override Brush CreateBrush(Graphics graphics, AffineMatrix transform)
                        {
                                // The composition matches TexturePaint: the inverse of
                                // graphics.Transform cancels the Graphics' own transform, followed
                                // by the element, fill and geometry transforms.
                                AffineMatrix brushTransform = new AffineMatrix();

                                brushTransform.Multiply(((AffineMatrix)graphics.Transform).Invert());
                                brushTransform.Multiply(transform);
                                brushTransform.Multiply(fillTransform);
                                brushTransform.Multiply(geometry.Transform);

                                // In the radial case no brush transform is set. Instead, the
                                // circle's outline and the focus (geometry.Start) are moved
                                // through brushTransform point by point, and the brush is built
                                // from the moved path.
                                if (geometry.End as Circle != null)
                                {
                                        Circle circle = geometry.End as Circle;
                                        ArrayList stops = geometry.MergeStops() as ArrayList;

                                        GraphicsPath path = new GraphicsPath();
                                        Point2D center = new Point2D(circle.X, circle.Y);
                                        Point2D focus = brushTransform.Transform(new Dalronia.Core.Point2D(geometry.Start.X, geometry.Start.Y));

                                        // The ellipse's bounding box is the centre plus or minus
                                        // the radius. A circle at (50, 50) with radius 10 spans 40
                                        // to 60 on both axes before it is transformed.
                                        path.AddEllipse((float)(center.X - circle.Radius), (float)(center.Y - circle.Radius), (float)(2 * circle.Radius), (float)(2 * circle.Radius));
                                        path.CloseFigure();

                                        PathData pathData = path.PathData;

                                        for (int i = 0; i < path.PathPoints.Length; i++)
                                                pathData.Points[i] = (PointF)brushTransform.Transform((Point2D)pathData.Points[i]);

                                        PathGradientBrush brush = new PathGradientBrush(new GraphicsPath(pathData.Points, pathData.Types));
                                        brush.CenterPoint = new PointF((float)focus.X, (float)focus.Y);

                                        // Uses the reversed order because path gradient positions
                                        // run from the outline inward.
                                        brush.InterpolationColors = BuildColorBlend(stops, true);

                                        return brush;
                                }
                                else
                                {
                                        ColorBlend colorBlend = BuildColorBlend(geometry.MergeStops(), false);

                                        // The brush runs from start to end in gradient space and
                                        // the whole transform carries it to the device, so a
                                        // rotation turns the colour bands with the gradient and a
                                        // skew slants them with the shape.
                                        LinearGradientBrush brush = new LinearGradientBrush(new PointF((float)geometry.Start.X, (float)geometry.Start.Y), new PointF((float)geometry.End.X, (float)geometry.End.Y), colorBlend.Colors[0], colorBlend.Colors[colorBlend.Colors.Length - 1]);

                                        brush.MultiplyTransform((System.Drawing.Drawing2D.Matrix)brushTransform, System.Drawing.Drawing2D.MatrixOrder.Append);

                                        // With no clip Blend, the two end colours set by the
                                        // constructor already give a plain two-colour ramp, so
                                        // InterpolationColors is set only when there are more
                                        // colours.
                                        if (blend == null)
                                        {
                                                if (colorBlend.Colors.Length > 2)
                                                        brush.InterpolationColors = colorBlend;
                                        }
                                        else if (colorBlend.Colors.Length > 2)
                                        {
                                                // With a clip Blend and more than two colours, the
                                                // ramp is resampled. Each blend factor is read as a
                                                // position on this ColorBlend, and the colour found
                                                // there is placed at the blend's own position. An
                                                // exact position match copies the colour. Otherwise
                                                // the first larger position j and the one before it
                                                // are interpolated channel by channel.
                                                Color[] blendColors = new Color[blend.Factors.Length];
                                                int count = 0;

                                                float[] blendPositions = new float[blend.Factors.Length];

                                                for (int i = 0; i < blend.Factors.Length; i++)
                                                {
                                                        float factor = blend.Factors[i];

                                                        for (int j = 0; j < colorBlend.Positions.Length; j++)
                                                        {
                                                                if (factor == colorBlend.Positions[j])
                                                                {
                                                                        blendPositions[count] = blend.Positions[i];
                                                                        blendColors[count++] = colorBlend.Colors[j];
                                                                        break;
                                                                }
                                                                else if (factor < colorBlend.Positions[j])
                                                                {
                                                                        blendPositions[count] = blend.Positions[i];

                                                                        // Interpolates linearly, weighting each side by its
                                                                        // distance to the factor. With positions 0 and 0.5
                                                                        // holding R 0 and 200, a factor of 0.25 gives
                                                                        // (0.25*200 + 0.25*0)/0.5 = 100.
                                                                        float a = (factor - colorBlend.Positions[j - 1]) * colorBlend.Colors[j].A / (colorBlend.Positions[j] - colorBlend.Positions[j - 1]) + (colorBlend.Positions[j] - factor) * colorBlend.Colors[j - 1].A / (colorBlend.Positions[j] - colorBlend.Positions[j - 1]);
                                                                        float r = (factor - colorBlend.Positions[j - 1]) * colorBlend.Colors[j].R / (colorBlend.Positions[j] - colorBlend.Positions[j - 1]) + (colorBlend.Positions[j] - factor) * colorBlend.Colors[j - 1].R / (colorBlend.Positions[j] - colorBlend.Positions[j - 1]);
                                                                        float g = (factor - colorBlend.Positions[j - 1]) * colorBlend.Colors[j].G / (colorBlend.Positions[j] - colorBlend.Positions[j - 1]) + (colorBlend.Positions[j] - factor) * colorBlend.Colors[j - 1].G / (colorBlend.Positions[j] - colorBlend.Positions[j - 1]);
                                                                        float b = (factor - colorBlend.Positions[j - 1]) * colorBlend.Colors[j].B / (colorBlend.Positions[j] - colorBlend.Positions[j - 1]) + (colorBlend.Positions[j] - factor) * colorBlend.Colors[j - 1].B / (colorBlend.Positions[j] - colorBlend.Positions[j - 1]);

                                                                        blendColors[count++] = Color.FromArgb((int)(a), (int)(r), (int)(g), (int)(b));

                                                                        break;
                                                                }
                                                        }
                                                }

                                                // A factor beyond every position adds nothing, so
                                                // count can be smaller than the number of factors,
                                                // and only the filled part is copied.
                                                colorBlend = new ColorBlend(count);

                                                Array.Copy(blendColors, colorBlend.Colors, count);
                                                Array.Copy(blendPositions, colorBlend.Positions, count);

                                                brush.InterpolationColors = colorBlend;
                                        }
                                        else
                                        {
                                                // With only two colours and a clip Blend, the
                                                // Blend's factors scale the single start-to-end ramp
                                                // directly.
                                                brush.Blend = blend;
                                        }

                                        return brush;
                                }
                        }

                        public override Paint Clone()
                        {
                                // The copy is built with a null clip, so no clipping is redone and
                                // its blend stays null. It shares the geometry and fillTransform
                                // objects with this Paint.
                                return new Paint.GradientPaint(new Dalronia.Drawing.Colors.GradientFill(geometry, alpha), fillTransform, null);
                        }
                }

                public abstract Brush CreateBrush(Graphics graphics, AffineMatrix transform);

                public virtual void Dispose()
                {

                }

                public abstract Paint Clone();
        }

        /// <summary>
        /// A step in the render sequence that saves or restores the graphics state and then
        /// reapplies a transform.
        /// </summary>
        internal class TransformNode : ElementBase
        {
                public enum NodeKind : int
                {
                        Save = 0,
                        Restore = 1,
                        Transform2 = 2
                }

                protected NodeKind nodeKind;

                protected AffineMatrix matrix;

                public TransformNode(PathStyle style, NodeKind kind)
                {
                        ShowFlag = PrintFlag = true;

                        ParentFilter = style.Owner;

                        nodeKind = kind;

                        // Cloned, so later changes to the style's transform do not reach this
                        // node.
                        matrix = style.Transform.Clone();
                }

                public NodeKind Kind
                {
                        get
                        {
                                return nodeKind;
                        }
                }

                public AffineMatrix Transform
                {
                        get
                        {
                                return matrix;
                        }
                }

                /// <summary>
                /// Restore pops the state before the transform is set, so after a Restore the
                /// Graphics still ends up with this node's matrix combined with transform, not the
                /// saved one. A Restore on an empty states stack throws InvalidOperationException.
                /// Transform2 only sets the transform.
                /// </summary>
                public override void Render(Graphics graphics, System.Collections.Stack states, AffineMatrix transform, VisibilityOptions options)
                {
                        switch (nodeKind)
                        {
                                case NodeKind.Restore:
                                        graphics.Restore(states.Pop() as GraphicsState);
                                        break;
                                case NodeKind.Save:
                                        states.Push(graphics.Save());
                                        break;
                        }

                        // The combined matrix replaces graphics.Transform outright rather than
                        // being multiplied onto it.
                        AffineMatrix combined = AffineMatrix.Multiply(matrix, transform);

                        System.Drawing.Drawing2D.Matrix gdiMatrix = (System.Drawing.Drawing2D.Matrix)combined;
                        graphics.Transform = gdiMatrix;

                        // The GDI+ Matrix made by the conversion is disposed once it has been
                        // assigned.
                        gdiMatrix.Dispose();
                }
        }
}
