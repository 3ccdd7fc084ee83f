/*
 * Draws vector shapes onto a publisher canvas, with ShapeRenderer putting each shape in its own
 * optional content group. The ShapeRenderer constructor decides whether a shape is drawable and
 * fills a shared dash-pattern table. Process sets transforms, colours, line width, cap and join on
 * the canvas. DrawShape then evaluates the shape's named formulas into a dictionary, which
 * RenderChildren and DrawPath use to resolve path coordinates. DrawPath walks move, line, arc,
 * curve and close commands, tracking the pen position itself so it can place arcs. GroupRenderer
 * only registers its bounds with the document.
 */
using System;
using System.Collections.Generic;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Publisher.Documents;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.OptionalContent;
using Dalronia.Formatting.DrawingShapes;
using Dalronia.Spreadsheet.Functions.Attributes;
using Dalronia.Collections;
using Dalronia.n5619;
using AffineTransform = Dalronia.Drawing.Matrix2;
using ExportOptions = Dalronia.BoundingBox;

namespace Dalronia.Rendering
{
    internal class ShapeRenderer : RenderNode
    {
        /// <summary>
        /// Shared by all instances and filled once, by the first construction that finds it null.
        /// It maps a dash style name to relative lengths; for example, "dash" maps to 4 and 3.
        /// </summary>
        public static Dalronia.Collections.KeyValueMap<string, double[]> DashPatterns;

        public ShapeRenderer(Dalronia.Xml.XmlNode node, RenderContext parser, System.Collections.Generic.Stack<TransformState> stack,
            Dalronia.Collections.KeyValueMap<ShapeStyleKey, RenderNode> dispTable,
            Dalronia.Collections.KeyValueMap<ShapeStyleKey, RenderNode> normTable)
            : base(node, parser, stack, dispTable, normTable)
        {
            // Falls back to a second child; if neither exists, borderNode is null and no stroke
            // node is looked up.
            SpreadsheetElement borderNode = base.Element.FindChild(536873798);
            if (borderNode == null)
            {
                borderNode = base.Element.FindChild(536873793);
            }

            // The stroke node is looked for only under borderNode, first by one child code and
            // then by another.
            SpreadsheetElement strokeNode = borderNode != null ? borderNode.FindChild(536871680) : null;

            if (strokeNode == null && borderNode != null)
            {
                strokeNode = borderNode.FindChild(536871675);
            }
            // A stroke node whose attribute reads exactly "1" clears ShapeNode. Process then skips
            // all drawing for this shape but still registers its bounds.
            if (strokeNode != null
                && strokeNode.Attributes[4459] != null
                && strokeNode.Attributes[4459].ToString() == "1")
            {
                this.ShapeNode = null;
            }

            // One-time fill of the shared table; "solid" has a single entry of 1.
            if (DashPatterns == null)
            {
                DashPatterns = new Dalronia.Collections.KeyValueMap<string, double[]>();
                DashPatterns.Add("dash", new double[] { 4, 3 });
                DashPatterns.Add("dashDot", new double[] { 4, 3, 1, 3 });
                DashPatterns.Add("dot", new double[] { 1, 3 });
                DashPatterns.Add("lgDash", new double[] { 8, 3 });
                DashPatterns.Add("lgDashDot", new double[] { 8, 3, 1, 3 });
                DashPatterns.Add("lgDashDotDot", new double[] { 8, 3, 1, 3, 1, 3 });
                DashPatterns.Add("solid", new double[] { 1 });
                DashPatterns.Add("sysDash", new double[] { 3, 1 });
                DashPatterns.Add("sysDashDot", new double[] { 3, 1, 1, 1 });
                DashPatterns.Add("sysDashDotDot", new double[] { 3, 1, 1, 1, 1, 1 });
                DashPatterns.Add("sysDot", new double[] { 1, 1 });
            }
        }

        /// <summary>
        /// Walks the children of parent in order. Group children recurse with the same dictionary,
        /// canvas and rule, and shape children are each drawn as one path; any other child is
        /// ignored.
        /// </summary>
        internal void RenderChildren(Dalronia.Xml.XmlNode parent, System.Collections.Generic.Dictionary<string, double> dict, Dalronia.Publisher.Documents.Form2 gc, Dalronia.Drawing.FillStrokeRule fillStrokeRule)
        {
            foreach (Dalronia.Xml.XmlNode child in parent.Children)
            {
                if (child.Name.LocalName.Code == 3120) //group
                {
                    this.RenderChildren(child, dict, gc, fillStrokeRule);
                }
                if (child.Name.LocalName.Code == 3116) //shape
                {
                    this.DrawPath(child, dict, gc, fillStrokeRule);
                }
            }
        }

        /// <summary>
        /// Draws one path, scaled so its declared size fills the shape bounds, and paints it with
        /// fillStrokeRule inside a graphics state that is restored afterwards.
        /// </summary>
        private void DrawPath(Dalronia.Xml.XmlNode parent, System.Collections.Generic.Dictionary<string, double> dict, Dalronia.Publisher.Documents.Form2 gc, Dalronia.Drawing.FillStrokeRule fillStrokeRule)
        {
            ExpressionAttribute attrWidth = null;
            ExpressionAttribute attrHeight = null;
            double scaleWidth = 1.0;
            double scaleHeight = 1.0;
            // When present, the width and height attributes give the path's own coordinate size.
            // For example, a bounds width "w" of 200 and a path width of 100 give a scaleWidth of
            // 2; without the attribute the scale stays 1.
            if ((attrWidth = parent.Attributes[4672] as Dalronia.Xml.Attributes.ExpressionAttribute) != null)
            {
                scaleWidth = dict["w"] / attrWidth.GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, null);
            }
            if ((attrHeight = parent.Attributes[1892] as Dalronia.Xml.Attributes.ExpressionAttribute) != null)
            {
                scaleHeight = dict["h"] / attrHeight.GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, null);
            }
            // Saving here keeps the scale and line width change local to this path;
            // RestoreGraphics undoes them after Draw.
            int state = gc.SaveGraphics();

            gc.Transform(new AffineTransform(scaleWidth, 0, 0, scaleHeight, 0, 0));
            // Dividing by the geometric mean of the scales keeps the stroke from being thickened by
            // the transform; with scales 2 and 2 the width is divided by 2.
            gc.SetLineWidth(gc.GraphicsState.LineWidth / Math.Sqrt(Math.Abs(scaleWidth * scaleHeight)));

            // From here on, scaleWidth and scaleHeight hold the tracked pen position, which every
            // command updates and the arc case needs to place its ellipse. The position starts at
            // (0, 0).
            scaleWidth = 0.0;
            scaleHeight = 0.0;

            double arcEllipeseXRadius, arcEllipeseYRadius, startAngle, sweepAngle, resultingX, resultingY, arcEndAngle, controlX, controlY;
            foreach (Dalronia.Xml.XmlNode child in parent.Children)
            {
                // Line and move commands read x and y from a child node's two expressions. These
                // are evaluated against dict, so they can refer to w, h or named formulas, and the
                // result becomes the new position.
                if (child.Name.LocalName.Code == 2692) //lineto
                {
                    SpreadsheetElement attributeSpecificNode = child as SpreadsheetElement;
                    SpreadsheetElement lineToGeometryNode = attributeSpecificNode.FindChild(620760309);
                    attrWidth = lineToGeometryNode.Attributes[4751] as Dalronia.Xml.Attributes.ExpressionAttribute;
                    attrHeight = lineToGeometryNode.Attributes[4783] as Dalronia.Xml.Attributes.ExpressionAttribute;
                    gc.LineTo(scaleWidth = attrWidth.GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict),
                        scaleHeight = attrHeight.GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict));

                }
                else if (child.Name.LocalName.Code == 2425) //moveto
                {
                    SpreadsheetElement attributeSpecificNode = child as SpreadsheetElement;
                    SpreadsheetElement moveToGeometryNode = attributeSpecificNode.FindChild(620760309);
                    attrWidth = moveToGeometryNode.Attributes[4751] as Dalronia.Xml.Attributes.ExpressionAttribute;
                    attrHeight = moveToGeometryNode.Attributes[4783] as Dalronia.Xml.Attributes.ExpressionAttribute;
                    gc.MoveTo(scaleWidth = attrWidth.GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict),
                        scaleHeight = attrHeight.GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict));
                }
                else if (child.Name.LocalName.Code == 213) //arc
                {
                    arcEllipeseXRadius = (child.Attributes[4727] as Dalronia.Xml.Attributes.ExpressionAttribute).GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict);
                    arcEllipeseYRadius = (child.Attributes[2000] as Dalronia.Xml.Attributes.ExpressionAttribute).GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict);
                    // The start angle is converted to radians and mirrored as 2π minus it, then
                    // wrapped so that a raw value of 0 gives 0 rather than 2π.
                    startAngle = (2 * Math.PI) - (child.Attributes[4044] as Dalronia.Xml.Attributes.ExpressionAttribute).GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict) * DrawingMlFormat.RadiansPerUnit;
                    if (startAngle >= 2 * Math.PI)
                    {
                        startAngle -= 2 * Math.PI;
                    }
                    sweepAngle = (child.Attributes[4189] as Dalronia.Xml.Attributes.ExpressionAttribute).GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict) * DrawingMlFormat.RadiansPerUnit;
                    arcEndAngle = startAngle - sweepAngle;
                    // The ellipse centre is placed so that the current position lies on the
                    // ellipse at startAngle. Example: position (10, 5), radii 4 and 2 and a start
                    // of 0 give a centre of (6, 5).
                    resultingX = scaleWidth - (arcEllipeseXRadius * Math.Cos(startAngle));
                    resultingY = scaleHeight + (arcEllipeseYRadius * Math.Sin(startAngle));
                    // Both angles are passed negated, and the last argument is true only for a
                    // negative sweep.
                    gc.ArcTo(resultingX, resultingY, arcEllipeseXRadius, arcEllipeseYRadius, -startAngle, -arcEndAngle, sweepAngle >= 0 ? false : true);
                    // The new position is the ellipse point at arcEndAngle. Continuing the example
                    // with a sweep of π/2, the end angle is −π/2 and the position becomes (6, 7).
                    scaleWidth = resultingX + (arcEllipeseXRadius * Math.Cos(arcEndAngle));
                    scaleHeight = resultingY - (arcEllipeseYRadius * Math.Sin(arcEndAngle));
                }
                else if (child.Name.LocalName.Code == 992) //curveto
                {
                    // A cubic curve takes its first control point, second control point and end
                    // point from the first three child nodes in that order; the end point becomes
                    // the new position.
                    attrWidth = child.Children[0].Attributes[4751] as Dalronia.Xml.Attributes.ExpressionAttribute;
                    attrHeight = child.Children[0].Attributes[4783] as Dalronia.Xml.Attributes.ExpressionAttribute;
                    controlX = (child.Children[1].Attributes[4751] as Dalronia.Xml.Attributes.ExpressionAttribute).GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict);
                    controlY = (child.Children[1].Attributes[4783] as Dalronia.Xml.Attributes.ExpressionAttribute).GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict);
                    scaleWidth = (child.Children[2].Attributes[4751] as Dalronia.Xml.Attributes.ExpressionAttribute).GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict);
                    scaleHeight = (child.Children[2].Attributes[4783] as Dalronia.Xml.Attributes.ExpressionAttribute).GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict);
                    gc.CurveTo(attrWidth.GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict),
                        attrHeight.GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict),
                        controlX, controlY, scaleWidth, scaleHeight);

                }
                else if (child.Name.LocalName.Code == 3339)
                {
                    // A quadratic curve takes its control point from the first child and its end
                    // point from the second; the end point becomes the new position.
                    attrWidth = child.Children[0].Attributes[4751] as Dalronia.Xml.Attributes.ExpressionAttribute;
                    attrHeight = child.Children[0].Attributes[4783] as Dalronia.Xml.Attributes.ExpressionAttribute;
                    scaleWidth = (child.Children[1].Attributes[4751] as Dalronia.Xml.Attributes.ExpressionAttribute).GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict);
                    scaleHeight = (child.Children[1].Attributes[4783] as Dalronia.Xml.Attributes.ExpressionAttribute).GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict);

                    gc.QuadraticCurveTo(attrWidth.GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict),
                        attrHeight.GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict),
                        scaleWidth, scaleHeight);
                }
                else if (child.Name.LocalName.Code == 735)
                {
                    // Closing the subpath leaves the tracked position unchanged.
                    gc.ClosePath();
                }
            }
            // The whole path is painted once, after all commands, using the rule Process derived
            // from the fill and border colours.
            gc.Draw(fillStrokeRule);
            gc.RestoreGraphics(state);
        }

        /// <summary>
        /// Builds the formula dictionary for one shape, seeded with the bounds width and height
        /// under "w" and "h", then renders the shape's children with it.
        /// </summary>
        private void DrawShape(SpreadsheetElement element, Dalronia.Publisher.Documents.Form2 gc, Dalronia.Drawing.FillStrokeRule fillRule)
        {
            System.Collections.Generic.Dictionary<string, double> dict = new Dictionary<string, double>();
            dict.Add("w", Bounds.Width);
            dict.Add("h", Bounds.Height);
            SpreadsheetElement shapeElement = null;

            // When the element names a shape type by attribute, geometry and formulas come from
            // the document's shape type table under that name; otherwise they come from the
            // element itself.
            if (element.Attributes[3308] != null)
            {
                shapeElement = Context.Document.ShapeTypes[element.Attributes[3308].ToString()];
            }
            else
            {
                shapeElement = element;
            }

            /* traverse the parameter list for existing parameters
             * */
            SpreadsheetElement formulaNode = shapeElement.FindChild(620757279);
            if (formulaNode != null)
            {
                foreach (Dalronia.Xml.XmlNode f_node in formulaNode.Children)
                {
                    // Entries are evaluated in document order and stored under their name
                    // attribute, so a formula can use w, h or any earlier result. A repeated name
                    // overwrites the earlier value.
                    dict[f_node.Attributes[2755].ToString()] = (f_node.Attributes[1671] as ArithmeticFunction).GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict);
                }
            }

            /* traverse the parameter list for existing parameters
             * */
            formulaNode = shapeElement.FindChild(620758801);
            if (formulaNode != null)
            {
                foreach (Dalronia.Xml.XmlNode f_node in formulaNode.Children)
                {
                    // This second list is evaluated after the first, so its formulas can use the
                    // first list's results and can override them by name.
                    dict[f_node.Attributes[2755].ToString()] = (f_node.Attributes[1671] as ArithmeticFunction).GetLength(Dalronia.Xml.Attributes.LengthUnit.None, null, dict);
                }
            }

            this.RenderChildren(shapeElement, dict, gc, fillRule);

        }


        /// <summary>
        /// Draws this shape inside its own optional content group, then registers its bounds with
        /// the document whether or not anything was drawn.
        /// </summary>
        public override void Process(Dalronia.Publisher.Documents.IPublisherCanvas parWri, int counter)
        {
            Dalronia.Drawing.Colors.ColorValue border_color = null;
            Dalronia.Drawing.Colors.ColorValue fillcolor = null;
            string name = this.GetName();
            // This outer save is restored at the very end, so the transforms, colours and line
            // settings below do not carry over to later shapes.
            int parent= parWri.Dest.SaveGraphics();
            // A group named after the shape is added to the default order, and the default is made
            // visible, before drawing starts inside the group.
            Dalronia.Drawing.OptionalContent.OptionalContentGroup shape_oc = parWri.Document.OC.Add(name, name);
            parWri.Document.OC.Default.Visible = true;
            parWri.Document.OC.Default.Order.Add(shape_oc, name);
            int state = parWri.Dest.BeginOptionalContent(shape_oc);

            parWri.Dest.Transform(this.Transform);//the intermediate CTM
            
            if (this.ShapeNode != null)
            {
                // Maps the box (0, 0, width, height) onto Bounds, combined with a flip that sends
                // y to Height − y.
                parWri.Dest.Transform(AffineTransform.FromRectangles(new ExportOptions(0d, 0d, Bounds.Width, Bounds.Height), Bounds).Multiply(new AffineTransform(1, 0, 0, -1, 0, Bounds.Height)));

                // Colours from this child are only defaults: a direct fill child below replaces
                // the fill, and a stroke child replaces the border colour.
                SpreadsheetElement borderNode = base.Element.FindChild(536875039);
                if (borderNode != null)
                {
                    fillcolor = Context.GetColor(borderNode.FindChild(620758594)); //fill color
                    border_color = Context.GetColor(borderNode.FindChild(620759411)); //stroke color

                }
                SpreadsheetElement fillNode = base.CurrentElement.FindChild(620760921);
                if (fillNode != null)
                {
                    fillcolor = Context.GetColor(fillNode);
                }

                // ResolveFillColor receives the fill by reference and may replace it based on the
                // current element and the bounds.
                Context.ResolveFillColor(ref fillcolor, base.CurrentElement, Bounds);
                SpreadsheetElement strokeNode = base.CurrentElement.FindChild(620759404);

                if (strokeNode != null)
                {
                    fillNode = strokeNode.FindChild(620760921);
                    border_color = Context.GetColor(fillNode);
                    double strokeWeight = 0;
                    if (strokeNode.Attributes[4672] != null)
                    {
                        // The weight is divided by RenderDocument.UnitScale before it becomes the
                        // line width. Without the attribute the weight stays 0 and the canvas line
                        // width is left as it was.
                        strokeWeight = ((Dalronia.Xml.Attributes.NumberAttribute)strokeNode.Attributes[4672]).Number / RenderDocument.UnitScale; //scale the stroke weight
                        parWri.Dest.SetLineWidth(strokeWeight);
                    }
                    if (strokeNode.Attributes[607] != null)
                    {
                        /// Stroke linetype
                        switch (strokeNode.Attributes[607].ToString())
                        {
                            // Only "flat" and "rnd" are matched; any other cap value gives a
                            // square cap.
                            case "flat":
                                parWri.Dest.SetLineCap(Dalronia.Drawing.LineCap.Butt);
                                break;
                            case "rnd":
                                parWri.Dest.SetLineCap(Dalronia.Drawing.LineCap.Round);
                                break;
                            default:
                                parWri.Dest.SetLineCap(Dalronia.Drawing.LineCap.Square);
                                break;
                        }
                    }
                    // Joins are checked in the order bevel, round, miter, so if several are
                    // present the last one found wins. With none, the canvas join is left
                    // untouched.
                    if (strokeNode.FindChild(620757354) != null) //bevel
                    {
                        parWri.Dest.SetLineJoin(Dalronia.Drawing.LineJoin.Bevel);
                    }

                    if (strokeNode.FindChild(620760534) != null) //round
                    {
                        parWri.Dest.SetLineJoin(Dalronia.Drawing.LineJoin.Round);
                    }

                    if (strokeNode.FindChild(620759660) != null) //miter
                    {
                        parWri.Dest.SetLineJoin(Dalronia.Drawing.LineJoin.Miter);
                    }

                    SpreadsheetElement linesNode = strokeNode.FindChild(620760302);
                    if (linesNode != null)
                    {
                        double[] convert_pattern_array = ShapeRenderer.DashPatterns[linesNode.Attributes[4587].ToString()];
                        double[] pattern_array = new double[convert_pattern_array.Length];
                        for (int index = 0; index < convert_pattern_array.Length; index++)
                        {
                            pattern_array[index] = convert_pattern_array[index] * strokeWeight;
                        }
                    }
                }

                // The paint rule follows which colours are set: fill only gives Fill, border only
                // gives Stroke, both give FillStroke, and neither gives None.
                Dalronia.Drawing.FillStrokeRule fillStrokeRule = Dalronia.Drawing.FillStrokeRule.None;
                if (fillcolor != null)
                {
                    parWri.Dest.SetFillColor(fillcolor);
                    fillStrokeRule = Dalronia.Drawing.FillStrokeRule.Fill;
                }
                if (border_color != null)
                {
                    parWri.Dest.SetStrokeColor(border_color);
                    if (fillStrokeRule == Dalronia.Drawing.FillStrokeRule.None)
                    {
                        fillStrokeRule = Dalronia.Drawing.FillStrokeRule.Stroke;
                    }
                    if (fillStrokeRule == Dalronia.Drawing.FillStrokeRule.Fill)
                    {
                        fillStrokeRule = Dalronia.Drawing.FillStrokeRule.FillStroke;
                    }
                }//end border settting
                this.DrawShape(this.ShapeNode, parWri.Dest, fillStrokeRule);

            }
            
            parWri.Dest.EndOptionalContent(state);//the intermediate CTM
            parWri.Dest.RestoreGraphics(parent);
            
            // Registration happens after the state is restored, and also when ShapeNode is null,
            // using the caller's counter and this node's anchor.
            Context.Document.RegisterArea(Bounds, counter, this.Anchor);
        }
    }

    /// <summary>
    /// Draws nothing itself: Process only registers the group's bounds with the document under the
    /// given counter and anchor.
    /// </summary>
    internal class GroupRenderer : RenderNode
    {
        public GroupRenderer(Dalronia.Xml.XmlNode node, RenderContext parser, System.Collections.Generic.Stack<TransformState> stack,
            Dalronia.Collections.KeyValueMap<ShapeStyleKey, RenderNode> dispTable,
            Dalronia.Collections.KeyValueMap<ShapeStyleKey, RenderNode> normTable)
            : base(node, parser, stack, dispTable, normTable)
        {
        }
        public override void Process(Dalronia.Publisher.Documents.IPublisherCanvas parWri, int counter)
        {
            
            Context.Document.RegisterArea(Bounds, counter, this.Anchor);
        }
    }
}
