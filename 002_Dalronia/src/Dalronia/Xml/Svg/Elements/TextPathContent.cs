/*
 * Lays out text along a referenced path. AppendTo records the layout cursor before and after its
 * children, marking the text this element covers; ComputeBounds later walks that span, places each
 * visible glyph at a distance along the path and writes the result into the shared transform
 * table, then visits children with the same table. The path is found by href in the owning text
 * element's id table.
 */
namespace Dalronia.Xml.Svg.Elements {
	using SideNames = Dalronia.Formatting.Layout.Direction;
	using LayoutNode = Dalronia.Xml.Svg.Elements.ScalableElement;
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	using SegmentPath = Dalronia.CurvePath;
	using Vertex = Dalronia.Vector;
	using AType = Dalronia.Xml.Css.Attributes.TextAnchorAttribute;
	using RenderPass = Dalronia.PathCommandKind;
    using System;
    using System.Xml;
    using Dalronia.Formatting.Layout;
    using Dalronia.Drawing;
    using Dalronia.Collections;
    using Dalronia.Text;

    internal class TextPathContent : LayoutNode {

        private PathContent referencedPath;

        public TextPathContent(SvgElementContext context, SvgNode parent, SvgDocumentContext document) : base(context, parent, document) { }

        internal static ISvgElement CreateElement(SvgElementContext context, SvgNode parent, SvgDocumentContext document) {
            return new TextPathContent(context, parent, document);
        }

        public PathContent ReferencedElement {
            get {
                if (referencedPath != null) {
                    return referencedPath;
                }

                // Without an owning text element there is no id table, so nothing is cached and
                // the next call tries again.
                SvgTextElement owner = SvgTextElement.GetOwnerElement(Parent);
                if (owner == null) {
                    return null;
                }

                ISvgElement element;
                owner.ElementsById.TryGetValue(Attributes[ISvgElement.Schema.Href].ToString(),
                                      out element);
                // A missing id or an element of another type leaves the cache null, so later reads
                // repeat the lookup.
                referencedPath = element as PathContent;
                return referencedPath;
            }
        }

        public override void AppendTo(TextLayout layout) {
            SourceText = layout.Cursor;
            if (Children != null) {
                foreach (ISvgElement child in Children) {
                    LayoutNode node = child as LayoutNode;
                    if (node != null) {
                        node.AppendTo(layout);
                    }
                }
            }
            // SourceText and Terminator bound this element's text, children included;
            // ComputeBounds needs both.
            Terminator = layout.Cursor;
        }

        public override void ComputeBounds(RenderContext      context,
                                    RenderPass       pass,
                                    ref double       extentX,
                                    ref double       extentY,
                                    TransformTable   transforms) {
            context.Begin(this);
            // AppendTo has not set the span, so nothing is placed, but Begin is still matched by
            // End.
            if (SourceText == null || Terminator == null) {
                context.End(this);
                return;
            }

            FilteredCursor cursor = new FilteredCursor(SourceText);
            SegmentPath path = context.CollectGeometry(ReferencedElement);
            double startOffset = context.GetLength(context.names.StartOffset, path.Length, 0d);
            double offset = startOffset;
            Vertex point;
            double angle, advance;
            double shift = 0d; bool hasShift;
            SideNames sides = SideNames.Default;

            while (cursor.MoveNext(Terminator, 65535)) {
                if (cursor.Current.Style != null && !cursor.Current.IsHidden) {
                    if (cursor.Current.Character == ' ') {
                        // A space gets word spacing but no kerning: width 0.5, font size 10, word
                        // spacing 2, letter spacing 1 and scale 1 give an advance of 8.
                        advance = (cursor.Current.Style.Width(sides) * cursor.FontSize + cursor.WordSpacing + cursor.LetterSpacing) * cursor.HorizontalScale;
                    }
                    else {
                        advance = ((cursor.Current.Style.Width(sides) + cursor.Kerning) * cursor.FontSize + cursor.LetterSpacing) * cursor.HorizontalScale;
                    }
                    // A glyph whose midpoint would pass the path's end stops the loop, so this
                    // loop changes nothing for it or any later glyph.
                    if (offset + advance / 2d > path.Length) {
                        break;
                    }
                    if (!double.IsNaN(transforms[cursor.Index].X)) {
                        // An absolute x replaces the running offset, measured from the start
                        // offset.
                        offset = startOffset + transforms[cursor.Index].X;
                    }
                    if (transforms[cursor.Index].StartsChunk) {
                        // At a chunk start the anchor moves the offset back by half or all of the
                        // chunk's measured width; clearing the flag keeps it from being applied
                        // again.
                        switch (Attributes[context.names.TextAnchor].Type) {
                            case AType.Middle:
                                offset -= TextElement.MeasureWidth(cursor, transforms, sides) / 2d;
                                break;
                            case AType.End:
                                offset -= TextElement.MeasureWidth(cursor, transforms, sides);
                                break;
                        }
                        transforms[cursor.Index].StartsChunk = false;
                    }
                    if (!double.IsNaN(transforms[cursor.Index].Dx)) {
                        offset += transforms[cursor.Index].Dx;
                        // Dx is consumed into the offset and cleared, because the slot is reused
                        // below for the perpendicular shift.
                        transforms[cursor.Index].Dx = double.NaN;
                    }
                    // A glyph before the path's start gets no point; its X holds the negative
                    // offset and it still advances.
                    if (offset < 0d) {
                        transforms[cursor.Index].X = offset;
                        offset += advance;
                    }
                    else {
                        // The path is sampled at the glyph's midpoint, then X and Y step back half
                        // the advance using the tangent angle to reach the glyph's origin.
                        point = path.GetPointAtDistance(offset + advance / 2d, out angle);
                        transforms[cursor.Index].X = point.X - Math.Cos(angle) * advance / 2d;
                        transforms[cursor.Index].Y = point.Y + Math.Sin(angle) * advance / 2d;
                        if (!double.IsNaN(transforms[cursor.Index].Dy)) {
                            // Dy values accumulate, so each shift also applies to all later glyphs
                            // on the path.
                            shift += transforms[cursor.Index].Dy;
                            hasShift = true;
                        }
                        else {
                            hasShift = false;
                        }
                        // The accumulated shift is turned by the angle into Dx and Dy; a Dy given
                        // as zero still writes them.
                        if (shift != 0d || hasShift) {
                            transforms[cursor.Index].Dy = shift * Math.Cos(angle);
                            transforms[cursor.Index].Dx = shift * Math.Sin(angle);
                        }
                        transforms[cursor.Index].Rotate -= angle;
                        offset += advance;
                    }
                }
            }
            context.ApplyTransform();
            context.RenderMarker();
            if (Children != null) {
                foreach (ISvgElement child in Children) {
                    LayoutNode node = child as LayoutNode;
                    if (node != null){ node.ComputeBounds(context, pass, ref extentX, 
                                               ref extentY, transforms); 
                    }
                }
            }

            context.End(this);
        }
    }
}
