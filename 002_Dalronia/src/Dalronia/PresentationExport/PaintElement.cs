/*
 * Draws a chart into a shape's box and then registers a label for that box on the given page. When
 * lineNode is set, Process saves the graphics state and makes the source bounds a box of the
 * shape's size at the origin. It then translates drawing to the shape's lower-left corner and
 * follows a relationship id on lineNode to another package part. That part's XML content, the root
 * slide's color map and the formatter template go to Radial.LayoutBuilder.Process. Afterwards the
 * bounds and graphics state are put back. Source exposes fillNode read-only.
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
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Dalronia.PresentationExport
{
    using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
    using XmlElement = Dalronia.Numbering.StyledElement;
    internal class PaintElement : ShapeElement
    {
        public PaintElement(Dalronia.Xml.IXmlNode node, Dalronia.PresentationExport.ElementProcessor processor, Stack<GraphicsState> states, Dalronia.Collections.TagMap<ShapeKey, Dalronia.PresentationExport.ShapeElement> shapes, Dalronia.Collections.TagMap<ShapeKey, Dalronia.PresentationExport.ShapeElement> linkedShapes)
            : base(node, processor, states, shapes, linkedShapes)
        {
        }

        public override void Process(IRenderContext context, int pageIndex)
        {
            if (lineNode != null)
            {
                // The returned token is handed back to RestoreTo after the bounds are reset, so
                // the matrix change below does not reach later shapes.
                int saved = context.Source.SaveState();
                // A separate box is built from the four edges because Bounds is replaced on the
                // next line and has to be restored afterwards.
                BoundingBox previousBox = new BoundingBox(context.Source.Bounds.Left, context.Source.Bounds.Bottom, context.Source.Bounds.Right, context.Source.Bounds.Top);
                context.Source.Bounds = new BoundingBox(0, 0, Bounds.Width, Bounds.Height);
                // Content drawn at local (0,0) lands on the shape's lower-left corner; for
                // example, Left = 100 and Bottom = 50 moves (0,0) to (100,50).
                context.Source.ConcatMatrix(Dalronia.Drawing.Matrix2.Translation(Bounds.Left, Bounds.Bottom));
                XmlTree tree = lineNode.Tree;
                // If the attribute is missing, the null-conditional yields null and the chart step
                // is skipped, while state restore and the label still happen.
                string relationId = lineNode.Attributes.Get(285215287)?.ToString();
                if (relationId != null)
                {
                    // The tree's UserData must be the PackagePart that owns it; the relationship
                    // id picks the target part whose XML is drawn.
                    XmlElement content = (XmlElement)((PackagePart)tree.UserData).Relationships[relationId].GetTargetPart().XmlContent;
                    System.Collections.Generic.Dictionary<string, Dalronia.Drawing.Colors.ColorValue> colors = document.RenderContext.RootSlide.Colors;
                    Dalronia.Layout.Formatting.ContentFormatter formatter = document.RenderContext.Formatter;
                    if (content != null && formatter != null)
                    {
                        Dalronia.Charting.Radial.LayoutBuilder.Process(content, formatter.Template, colors, context.Source);
                    }
                }
                context.Source.Bounds = previousBox;
                context.Source.RestoreTo(saved);
            }
            // This runs whether or not lineNode is set.
            document.RenderContext.EmitLabel(bounds, pageIndex, Id);
        }

        public XmlElement Source
        {
            get { return fillNode; }
        }
    }
}
