/*
 * Renders a DrawingML-style shape into its own optional-content group. Process first resolves fill
 * and stroke from the theme references in the shape's style, then lets explicit fill, gradient and
 * line settings override them. It draws any line head and tail ends, then calls DrawGeometry.
 * DrawGeometry builds a guide dictionary (w, h, then the preset's and the shape's guide lists),
 * and WalkShapes turns each path's commands into canvas calls. Guides must be filled before paths
 * are walked, because every coordinate is evaluated against them. Resolving a theme reference
 * overwrites the shared "phClr" entry in the root slide's colors.
 */
using Dalronia.Charting;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.OptionalContent;
using Dalronia.Diagrams.Shapes;
using Dalronia.Diagrams.Shapes.Attributes;
using Dalronia.Layout.Formatting;
using Dalronia.Numbering;
using Dalronia.Packaging;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Dalronia.PresentationExport
{
    using StateTrackingCanvas = Dalronia.Publisher.Rendering.GraphicsContext;
    using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
    using XmlElement = Dalronia.Numbering.StyledElement;
    using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    internal partial class StrokedShape : ShapeElement
    {
        public StrokedShape(Dalronia.Xml.IXmlNode node, Dalronia.PresentationExport.ElementProcessor processor, Stack<GraphicsState> states, Dalronia.Collections.TagMap<ShapeKey, Dalronia.PresentationExport.ShapeElement> shapes, Dalronia.Collections.TagMap<ShapeKey, Dalronia.PresentationExport.ShapeElement> linkedShapes)
            : base(node, processor, states, shapes, linkedShapes)
        {
            // If the first child id is absent, the second one is used instead; the style lookup
            // below follows the same fallback.
            XmlElement shapeNode = Element.FindChild(536874616);
            if (shapeNode == null)
            {
                shapeNode = Element.FindChild(536874611);
            }
            XmlElement styleNode = shapeNode.FindChild(536871827);
            if (styleNode == null)
            {
                styleNode = shapeNode.FindChild(536871822);
            }
        }

        /// <summary>
        /// Walks children in document order. Nodes with id 3977 are descended into recursively,
        /// nodes with id 3972 are drawn as paths, and all other nodes are ignored.
        /// </summary>
        internal void WalkShapes(Dalronia.Xml.IXmlNode parent, Dictionary<string, double> guides, StateTrackingCanvas canvas, Dalronia.Drawing.PaintMode mode)
        {
            foreach (IXmlNode node in parent.Children)
            {
                if (node.Name.LocalName.Id == 3977)
                    WalkShapes(node, guides, canvas, mode);
                if (node.Name.LocalName.Id == 3972)
                    DrawPath(node, guides, canvas, mode);
            }
        }

        /// <summary>
        /// The first two attribute checks turn the path's own coordinate size into a scale against
        /// the guide size. For example, guides["w"] = 100 and a path width of 50 give a horizontal
        /// scale of 2. A missing attribute leaves that scale at 1.
        /// </summary>
        private void DrawPath(Dalronia.Xml.IXmlNode path, Dictionary<string, double> guides, StateTrackingCanvas canvas, Dalronia.Drawing.PaintMode mode)
        {
            IXmlNode point = null;
            Dalronia.Xml.Attributes.LengthAttribute xAttr, yAttr;
            double cx2, cy2;
            double w = 1;
            double h = 1;
            if ((xAttr = path.Attributes[5970] as LengthAttribute) != null)
            {
                w = guides["w"] / xAttr.GetLength(AttributeKind.None, null, null);
            }
            if ((yAttr = path.Attributes[2423] as LengthAttribute) != null)
            {
                h = guides["h"] / yAttr.GetLength(AttributeKind.None, null, null);
            }

            // The scale, reduced line width and fill mode set in this method are all undone by the
            // RestoreTo at the end.
            int saved = canvas.SaveState();
            canvas.ConcatMatrix(new Dalronia.Drawing.Matrix2(w, 0, 0, h, 0, 0));
            // The pen width is divided by the geometric mean of the scales so the stroke keeps
            // its page width after the non-uniform scale above; with w = h = 1 it is unchanged.
            canvas.SetLineWidth(canvas.State.StrokeWidth / Math.Sqrt(Math.Abs(w * h)));
            w = 0;
            h = 0;    // clear the moveto pen position

            // From here on w and h hold the current pen position, which every command updates;
            // arcTo needs it because an arc starts at the pen rather than at a given point.
            foreach (IXmlNode n in path.Children)
            {
                switch (n.Name.LocalName.Id)
                {
                    case 3472: // moveTo
                        point = (n as XmlElement).FindChild(620761204);
                        xAttr = point.Attributes[6057] as LengthAttribute;
                        yAttr = point.Attributes[6091] as LengthAttribute;
                        // The point is scaled by AngleScale and also stored in w/h as the new pen
                        // position.
                        canvas.SetOrigin(w = xAttr.GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale, h = yAttr.GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale);
                        break;
                    case 3144: // lineTo
                        point = (n as XmlElement).FindChild(620761204);
                        xAttr = point.Attributes[6057] as LengthAttribute;
                        yAttr = point.Attributes[6091] as LengthAttribute;
                        canvas.MoveTo(w = xAttr.GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale, h = yAttr.GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale);
                        break;
                    case 256: // arcTo
                        // The two radii are evaluated against the guides; if both are practically
                        // zero (sum below 1e-8), the arc is skipped and the pen stays where it
                        // was.
                        double wr = DrawingMlConverter.AngleScale * (n.Attributes[6028] as LengthAttribute).GetLength(AttributeKind.None, null, guides);
                        double hr = DrawingMlConverter.AngleScale * (n.Attributes[2561] as LengthAttribute).GetLength(AttributeKind.None, null, guides);
                        if ((Math.Abs(wr) + Math.Abs(hr) >= 1e-8))
                        {
                            // The start angle is scaled by ArcScale, reflected to 2π minus itself
                            // and wrapped into [0, 2π); an input of 0 gives 2π, which wraps back
                            // to 0.
                            double stang = (2 * Math.PI) - (n.Attributes[5088] as LengthAttribute).GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.ArcScale;
                            if (stang >= 6.283185307179586)
                                stang -= 6.283185307179586;
                            // The sweep keeps its sign; a negative sweep is passed as the
                            // direction flag of AddRoundedRectangle.
                            double swang = (n.Attributes[5275] as LengthAttribute).GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.ArcScale;
                            // e1 = start − sweep is the end angle; e2 keeps this raw value because
                            // e1 is converted to a parametric angle below.
                            double e1 = stang - swang, e2 = e1;

                            // g is the ellipse's polar radius at the start angle, ab / √((b·cosθ)²
                            // + (a·sinθ)²); for a circle with wr = hr = 10 it is 10 at any angle.
                            double g = wr * hr / Math.Sqrt(Math.Pow(hr * Math.Cos(stang), 2) + Math.Pow(wr * Math.Sin(stang), 2));

                            // The center is found by stepping back from the pen along the start
                            // angle; for example, pen (10,0), radius 10 and start 0 give center
                            // (0,0).
                            double c1 = w - g * Math.Cos(stang);
                            double c2 = h + g * Math.Sin(stang);
                            // Polar angles are turned into the ellipse's parametric angles via
                            // atan2(sin·wr, cos·hr); for a circle they stay the same.
                            stang = Math.Atan2(Math.Sin(stang) * wr, Math.Cos(stang) * hr);
                            e1 = Math.Atan2(Math.Sin(e1) * wr, Math.Cos(e1) * hr);
                            // Only a sweep exactly equal to 2π takes the AddRectangle branch with
                            // center and radii; every other sweep goes to AddRoundedRectangle with
                            // negated angles.
                            if (2 * Math.PI == swang)
                                canvas.AddRectangle(c1, c2, wr, hr);
                            else
                                canvas.AddRoundedRectangle(c1, c2, wr, hr, -stang, -e1, swang < 0);

                            // pen position at the end of the arc
                            e1 = e2;
                            // The end point is computed the same way from the raw end angle. In
                            // the circle example with sweep π/2, e1 = −π/2 moves the pen to (0,
                            // 10).
                            g = wr * hr / Math.Sqrt(Math.Pow(hr * Math.Cos(e1), 2) + Math.Pow(wr * Math.Sin(e1), 2));

                            w = c1 + g * Math.Cos(e1);
                            h = c2 - g * Math.Sin(e1);
                        }
                        break;
                    case 1199:  // cubicBezTo
                        // The three children are the first control point, the second control point
                        // and the end point; only the end point becomes the new pen position.
                        xAttr = n.Children[0].Attributes[6057] as LengthAttribute;
                        yAttr = n.Children[0].Attributes[6091] as LengthAttribute;
                        cx2 = (n.Children[1].Attributes[6057] as LengthAttribute).GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale;
                        cy2 = (n.Children[1].Attributes[6091] as LengthAttribute).GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale;
                        w = (n.Children[2].Attributes[6057] as LengthAttribute).GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale;
                        h = (n.Children[2].Attributes[6091] as LengthAttribute).GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale;
                        canvas.SetLastPoint(xAttr.GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale, yAttr.GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale, cx2, cy2, w, h);
                        break;
                    case 4235:  // quadBezTo
                        // The two children are the control point and the end point, which is kept
                        // as the pen position.
                        xAttr = n.Children[0].Attributes[6057] as LengthAttribute;
                        yAttr = n.Children[0].Attributes[6091] as LengthAttribute;
                        w = (n.Children[1].Attributes[6057] as LengthAttribute).GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale;
                        h = (n.Children[1].Attributes[6091] as LengthAttribute).GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale;
                        canvas.QuadraticCurveTo(xAttr.GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale, yAttr.GetLength(AttributeKind.None, null, guides) * DrawingMlConverter.AngleScale, w, h);
                        break;
                    case 880:   // Close
                        // w and h are not reset here, so a later arcTo starts from the last point
                        // drawn rather than from the subpath start.
                        canvas.ClosePath();
                        break;
                }
            }

            // A type-2 value on one attribute narrows mode by bitwise AND with Fill, and a type-4
            // value on the other narrows it with Stroke; both can apply.
            if (path.Attributes[5176] != null && path.Attributes[5176].Type == 2)
            {
                mode &= Dalronia.Drawing.PaintMode.Fill;
            }
            if (path.Attributes[2029] != null && path.Attributes[2029].Type == 4)
            {
                mode &= Dalronia.Drawing.PaintMode.Stroke;
            }

            // Each path is painted once with a pen style derived from the final mode, before the
            // state is restored.
            canvas.SetFillMode(PresentationHelpers.ToPenStyle(mode));

            canvas.RestoreTo(saved);
        }

        /// <summary>
        /// Each guide is stored under its name attribute. Its formula is evaluated against the
        /// dictionary as filled so far, so it can use w, h and earlier guides. A repeated name
        /// overwrites the earlier value, and a null list adds nothing.
        /// </summary>
        private void ReadGuides(Dictionary<string, double> guides, XmlElement guideList)
        {
            if (guideList != null)
            {
                foreach (IXmlNode node in guideList.Children)
                {
                    guides[node.Attributes[3537].ToString()] = (node.Attributes[2140] as Dalronia.Diagrams.Shapes.Attributes.MathFunctionAttribute).GetLength(AttributeKind.None, null, guides);
                }
            }
        }

        private void DrawGeometry(XmlElement textNode, StateTrackingCanvas canvas, Dalronia.Drawing.PaintMode mode)
        {
            // w and h are divided by AngleScale because path coordinates are multiplied by it
            // again; a bounds width of 200 thus brings a point at x = w back to 200.
            Dictionary<string, double> f = new Dictionary<string, double>();
            f.Add("w", bounds.Width / DrawingMlConverter.AngleScale);
            f.Add("h", bounds.Height / DrawingMlConverter.AngleScale);

            XmlElement geometry = null;
            // With a preset-name attribute, the geometry comes from the preset table under that
            // name; otherwise the shape's own node holds the geometry.
            if (textNode.Attributes[4203] != null)
            {
                geometry = document.RenderContext.PresetShapes[textNode.Attributes[4203].ToString()];
            }
            else
            {
                geometry = textNode;
            }

            // For each of the two guide lists, preset entries are read before the shape's own
            // entries, so the shape's values replace same-named preset values. Entries in the
            // second list can refer to those in the first.
            ReadGuides(f, geometry.FindChild(620757346));
            ReadGuides(f, textNode.FindChild(620757346));
            ReadGuides(f, geometry.FindChild(620759315));
            ReadGuides(f, textNode.FindChild(620759315));
            WalkShapes(geometry, f, canvas, mode);
        }

        private void DrawLineEnd(StateTrackingCanvas canvas, double x, double y, XmlElement end, bool isHead, bool ignoreAngle)
        {
            // The line width is divided by √2 only inside this saved state.
            int saved = canvas.SaveState();
            canvas.SetLineWidth(canvas.State.StrokeWidth / Math.Sqrt(2.0));
            string t = PresentationHelpers.ReadAttributeText(end, 5695) ?? "none";
            string l = PresentationHelpers.ReadAttributeText(end, 5970) ?? "med";
            string w = PresentationHelpers.ReadAttributeText(end, 3007) ?? "med";
            // The length is max(stroke width, 2) times 3, 1 or 2 for "lg", "sm" or anything else.
            // The width is twice that base times 2, 1 or 1.5. A stroke width of 1 with medium
            // sizes gives a length of 4 and a width of 6.
            double th = Math.Max(canvas.State.StrokeWidth, 2);
            if (l == "lg")
            {
                th *= 3.0;
            }
            else if (l == "sm")
            {
                th *= 1.0;
            }
            else
            {
                th *= 2.0;
            }
            double tw = Math.Max(canvas.State.StrokeWidth, 2) * 2;
            if (w == "lg")
            {
                tw *= 2.0;
            }
            else if (w == "sm")
            {
                tw *= 1.0;
            }
            else
            {
                tw *= 1.5;
            }

            double direction = isHead ? 1 : -1;            // adjust ends to point towards shape

            // The angle follows the bounds diagonal; a 100 × 100 box gives π/4, and ignoreAngle
            // forces 0.
            double angle = ignoreAngle ? 0 : Math.Atan2(Bounds.Height, Bounds.Width);
            // upper and lower are the two wing offsets from the tip (x, y), mirrored in y and then
            // rotated by the angle.
            Vector upper = new Vector(direction * tw, th);
            Vector lower = new Vector(direction * tw, -th);
            upper = PresentationHelpers.RotatePoint(upper, angle);
            lower = PresentationHelpers.RotatePoint(lower, angle);
            switch (t)
            {
                // An open two-segment mark through the wings and the tip, stroked with round
                // joins.
                case "arrow":
                    canvas.SetLineJoin(Dalronia.Drawing.LineCap2.Round);
                    canvas.SetOrigin(x + upper.X, y + upper.Y);
                    canvas.MoveTo(x, y);
                    canvas.MoveTo(x + lower.X, y + lower.Y);
                    canvas.StrokePath();
                    break;
                // The coordinate system is rotated about the tip by −angle, so the four points
                // below are written unrotated; the shape is filled.
                case "diamond":
                    canvas.ConcatMatrix(Dalronia.Drawing.Matrix2.CreateRotation(-angle, x, y));
                    canvas.SetOrigin(x - tw / 1.5, y);
                    canvas.MoveTo(x, th / 1.2 + y);
                    canvas.MoveTo(x + tw / 1.5, y);
                    canvas.MoveTo(x, -th / 1.2 + y);
                    canvas.FillPath();
                    break;
                // After the same rotation about the tip, a filled figure sized from tw/1.7 and
                // th/1.2 is placed at the tip.
                case "oval":
                    canvas.ConcatMatrix(Dalronia.Drawing.Matrix2.CreateRotation(-angle, x, y));
                    canvas.AddRectangle(x, y, tw / 1.7, th / 1.2);
                    canvas.FillPath();
                    break;
                // Traces wing, tip, other wing, back to the first wing and the tip, then sets
                // FillStroke instead of painting right away.
                case "stealth":
                case "triangle":
                    canvas.SetOrigin(x + upper.X, y + upper.Y);
                    canvas.MoveTo(x, y);
                    canvas.MoveTo(x + lower.X, y + lower.Y);
                    canvas.MoveTo(x + upper.X, y + upper.Y);
                    canvas.MoveTo(x, y);
                    canvas.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
                    break;
                // "none" and any unknown value draw nothing.
                case "none":
                default:
                    break;
            }
            canvas.RestoreTo(saved);
        }

        private Dalronia.Drawing.Colors.ColorValue CreatePaint(XmlElement paintNode)
        {
            return document.CreatePaint(paintNode);
        }

        /// <summary>
        /// Returns a fill color from a theme reference. An unparsable index becomes 1, values above
        /// 3 become 3, and values below 1 (e.g. "0") return null.
        /// </summary>
        private Dalronia.Drawing.Colors.ColorValue ResolveFillReference(XmlElement fillRef)
        {
            int index;

            if (!(int.TryParse(fillRef.Attributes[2627].ToString(), out index)))
            {
                index = 1; // default
            }
            index = Math.Min(index, 3);
            if (index < 1)
            {
                return null;
            }

            Dalronia.Drawing.Colors.ColorValue color = document.CreatePaint(fillRef);
            if (color == null)
            {
                return null;
            }

            Dalronia.Numbering.ThemeColors theme = document.RenderContext.theme;
            XmlElement effectStyle = theme.EffectStyles[index - 1];
            // The reference's color is stored as "phClr" so the theme style can use it; this entry
            // stays set after the method returns.
            document.RenderContext.RootSlide.Colors["phClr"] = color.Clone();
            Dalronia.Drawing.Colors.ColorValue result = null;
            // The style at index − 1 is a gradient when its code is 2351; otherwise the fill is
            // resolved through the formatter's styles.
            if (effectStyle.Name.Code == 2351)
            {
                document.ApplyGradient(ref result, effectStyle, bounds);
            }
            else
            {
                result = document.RenderContext.Formatter.Styles.ResolveFill(fillRef);
            }
            return result;
        }

        /// <summary>
        /// Sets color through ref using the same index rules as ResolveFillReference: an index
        /// below 1 clears the color, and a null paint leaves it null. Otherwise the theme style's
        /// line settings are applied to the source canvas. If that style has its own solid-fill
        /// child, it replaces the color, evaluated with "phClr" already set.
        /// </summary>
        private void ResolveLineReference(XmlElement lineRef, IRenderContext context, ref Dalronia.Drawing.Colors.ColorValue color)
        {
            int index;

            if (!(int.TryParse(lineRef.Attributes[2627].ToString(), out index)))
            {
                index = 1; // default
            }
            index = Math.Min(index, 3);
            if (index < 1)
            {
                color = null;
                return;
            }

            color = document.CreatePaint(lineRef);
            if (color == null)
            {
                return;
            }

            Dalronia.Numbering.ThemeColors theme = document.RenderContext.theme;
            XmlElement lineStyle = theme.BackgroundFillStyles[index - 1];
            document.RenderContext.RootSlide.Colors["phClr"] = color.Clone();

            ApplyLineStyle(lineStyle, context.Source);

            XmlElement lineFill = lineStyle != null ? lineStyle.FindChild(620761939) : null;
            if (lineFill != null)
            {
                color = CreatePaint(lineFill);
            }
        }

        public override void Process(IRenderContext context, int pageIndex)
        {
            Dalronia.Drawing.Colors.ColorValue fill = null, stroke = null;
            string name = GetName();
            int saved = context.Source.SaveState();

            // The group is named after the shape, switched on by default and added to the default
            // order, so each shape can be toggled as its own layer.
            OptionalContentGroup group = context.Factory.Selections.Add(name, name);
            context.Factory.Selections.Default.BaseState = (new System.Nullable<bool>(true));
            context.Factory.Selections.Default.Order.Add(group, name);

            // The returned clip depth is undone by RestoreDepth before RestoreTo, in reverse order
            // of setup.
            int depth = context.Source.AddClip(group);
            context.Source.ConcatMatrix(Transform);

            // Without this node nothing is drawn, but the group, clip and label are still
            // produced.
            if (textNode != null)
            {
                // Establish a +Y-up coordinate system (xfrm offset/extent define the top-left of the shape)
                context.Source.ConcatMatrix(Dalronia.Drawing.Matrix2.FromRectangles(new BoundingBox(0, 0, bounds.Width, bounds.Height), bounds).Multiply(new Dalronia.Drawing.Matrix2(1, 0, 0, -1, 0, bounds.Height)));

                XmlElement style = Element.FindChild(536876115);
                if (style != null)
                {
                    // Theme references come first; the explicit solid fill, gradient and line fill
                    // below override them in that order.
                    fill = ResolveFillReference(style.FindChild(620759043)); // fillRef
                    ResolveLineReference(style.FindChild(620760130), context, ref stroke); // lnRef
                }

                XmlElement solidFill = propertiesNode.FindChild(620761939);
                if (solidFill != null)
                {
                    fill = CreatePaint(solidFill);
                }
                if (document != null)
                {
                    document.ApplyGradient(ref fill, propertiesNode, bounds);
                }

                XmlElement line = propertiesNode.FindChild(620760123);
                ApplyLineStyle(line, context.Source);
                XmlElement lineFill = line != null ? line.FindChild(620761939) : null;
                if (lineFill != null)
                {
                    stroke = CreatePaint(lineFill);
                }

                // Fill only gives Fill, stroke only gives Stroke, both give StrokeAndFill, and
                // neither leaves None.
                PaintMode mode = PaintMode.None;
                if (fill != null)
                {
                    context.Source.SetFillColor(fill);
                    mode = PaintMode.Fill;
                }
                if (stroke != null)
                {
                    context.Source.SetStrokeColor(stroke);
                    if (mode == PaintMode.None)
                    {
                        mode = PaintMode.Stroke;
                    }
                    if (mode == PaintMode.Fill)
                    {
                        mode = PaintMode.StrokeAndFill;
                    }
                }

                // Line ends are filled in the stroke color, so the fill color is swapped for it
                // here and put back before the geometry is drawn.
                Dalronia.Drawing.Colors.ColorValue previousFill = context.Source.State.FillColor;

                if (stroke != null)
                {
                    context.Source.SetFillColor(stroke);
                }
                if (line != null)
                {
                    // Ends are rotated along the diagonal only for presets whose name contains
                    // "line" or "straight"; shapes without a preset name keep angle 0.
                    bool ignoreAngle = ((textNode.Attributes.Get(4203) == null) || !(textNode.Attributes.Get(4203).ToString().Contains("line") || textNode.Attributes.Get(4203).ToString().Contains("straight")));
                    XmlElement head;

                    if ((head = line.FindChild(620759460)) != null)
                    {
                        // The head sits at the local origin and the tail at the opposite corner
                        // (Width, Height).
                        DrawLineEnd(context.Source, 0, 0, head, true, ignoreAngle);
                    }

                    XmlElement tail;
                    if ((tail = line.FindChild(620762378)) != null)
                    {
                        DrawLineEnd(context.Source, Bounds.Width, Bounds.Height, tail, false, ignoreAngle);
                    }
                }
                context.Source.SetFillColor(previousFill);

                DrawGeometry(textNode, context.Source, mode);
            }
            context.Source.RestoreDepth(depth);
            context.Source.RestoreTo(saved);

            // The label is emitted only when document is set.
            if (document != null)
            {
                document.RenderContext.EmitLabel(bounds, pageIndex, Id);
            }
        }
    }
}
