/*
 * Lays out the glyphs of a text run along a path taken from a section found by id. TrackCursor
 * must run before ArrangeGlyphs, because it records the text cursor positions before and after the
 * children. ArrangeGlyphs then walks the glyphs between those positions and places each at the
 * midpoint of its advance on the path, rotated to the path's angle. The results are written into
 * the shared GlyphSlots array, indexed by run index, which is then handed to each container child
 * in turn.
 */
using System;
using Dalronia.Text;
namespace Dalronia.Xml.Elements {
	using IElementContext = Dalronia.Xml.QualifiedName;
	using INodeInfo = Dalronia.Xml.IXmlNode;
	using IElementSettings = Dalronia.Xml.XmlTree;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    internal class TextPathElement : ContainerElement {
        /// <summary>
        /// Cache for TargetSection: once a Section is found it is not looked up again, but a null
        /// result is retried on every access.
        /// </summary>
        private Section targetSection;
        public TextPathElement(IElementContext context, INodeInfo node, IElementSettings settings) : base(context, node, settings) {
        }
        internal static IElement Create(IElementContext context, INodeInfo node, IElementSettings settings) {
            return new TextPathElement(context, node, settings);
        }
        public Section TargetSection {
            get {
                if (targetSection != null) {
                    return targetSection;
                }
                // Finds the id registry from the parent and resolves the Href attribute text to an
                // element; any element that is not a Section gives null.
                IdElement registry = IdElement.Find(Parent);
                if (registry == null) {
                    return null;
                }
                IElement target;
                registry.ElementsById.TryGetValue(this.Attributes[(AttributeName)AttributeNames.Href].ToString(), out target);
                targetSection = target as Section;
                return targetSection;
            }
        }
        /// <summary>
        /// Records where this element's text starts and ends by letting each container child move
        /// the shared cursor in between.
        /// </summary>
        public override void TrackCursor(Dalronia.Text.TextCursor cursor) {
            StartCursor = cursor.Cursor;
            if (Children != null) {
                ContainerElement child;
                foreach (IElement element in Children) {
                    child = element as ContainerElement;
                    if (child != null) {
                        child.TrackCursor(cursor);
                    }
                }
            }
            EndCursor = cursor.Cursor;
        }
        public override void ArrangeGlyphs(IElementWriter writer, LayoutBox box, ref double x, ref double y, GlyphSlots slots) {
            writer.Begin(this);
            // Without recorded cursors there are no glyphs to place, so only the Begin/End pair is
            // written.
            if (StartCursor == null || EndCursor == null) {
                writer.End(this);
                return;
            }
            Dalronia.Text.TextRunEnumerator run = new Dalronia.Text.TextRunEnumerator(StartCursor);
            PathGeometry path = writer.GetPath(TargetSection);
            // The start offset is resolved as a length relative to the path length and defaults to
            // 0.
            double startOffset = writer.GetLength(writer.AttributeNames.StartOffset, path.Length, 0d);
            double position = startOffset;
            Location point;
            double angle, advance;
            double shift = 0d;
            bool hasShift;
            LayoutFrame frame = LayoutFrame.Default;
            // Entries with no glyph, or with a hidden glyph, take no advance and leave position
            // unchanged.
            while (run.MoveNext(EndCursor, 65535)) {
                if (run.Current.Glyph != null) {
                    if (!run.Current.IsHidden) {
                        // Code 32 adds word spacing and skips kerning; both forms add letter
                        // spacing and are scaled by the horizontal scale.
                        if (run.Current.Code == 32) {
                            advance = (run.Current.Glyph.Width(frame) * run.Scale + run.WordSpacing + run.LetterSpacing) * run.HorizontalScale;
                        } else {
                            advance = ((run.Current.Glyph.Width(frame) + run.Kerning) * run.Scale + run.LetterSpacing) * run.HorizontalScale;
                        }
                        // Stops once a glyph's midpoint would pass the path end; e.g. path length
                        // 100, position 95 and advance 12 give a midpoint of 101, so that glyph
                        // and every later one are left unplaced.
                        if (position + advance / 2d > path.Length) {
                            break;
                        }
                        // An absolute X in the slot resets position, measured from the start
                        // offset.
                        if (!double.IsNaN(slots[run.Index].X)) {
                            position = startOffset + slots[run.Index].X;
                        }
                        // At a chunk start, anchor types 2 and 3 pull position back by half or all
                        // of the chunk width; the flag is cleared so the shift is applied once.
                        if (slots[run.Index].IsChunkStart) {
                            switch (this.Attributes[(AttributeName)writer.AttributeNames.TextAnchor].Type) {
                            case 2:
                                position -= GlyphMetrics.ChunkWidth(run, slots, frame) / 2d;
                                break;
                            case 3:
                                position -= GlyphMetrics.ChunkWidth(run, slots, frame);
                                break;
                            }
                            slots[run.Index].IsChunkStart = false;
                        }
                        if (!double.IsNaN(slots[run.Index].Dx)) {
                            position += slots[run.Index].Dx;
                            // Dx is used up and cleared so it is not added again.
                            slots[run.Index].Dx = double.NaN;
                        }
                        // A glyph before the path start is not mapped onto the path: only its X
                        // takes the raw position.
                        if (position < 0d) {
                            slots[run.Index].X = position;
                            position += advance;
                        } else {
                            // Samples the path at the glyph's midpoint, then steps back half an
                            // advance along the tangent to get the glyph origin.
                            point = path.PointAt(position + advance / 2d, out angle);
                            slots[run.Index].X = point.X - System.Math.Cos(angle) * advance / 2d;
                            slots[run.Index].Y = point.Y + System.Math.Sin(angle) * advance / 2d;
                            if (!double.IsNaN(slots[run.Index].Dy)) {
                                // Dy values add up across glyphs into a shift across the path,
                                // split into Dy and Dx by the local angle.
                                shift += slots[run.Index].Dy;
                                hasShift = true;
                            } else {
                                hasShift = false;
                            }
                            if (shift != 0d || hasShift) {
                                slots[run.Index].Dy = shift * System.Math.Cos(angle);
                                slots[run.Index].Dx = shift * System.Math.Sin(angle);
                            }
                            // Subtracts the path angle from any rotation already in the slot.
                            slots[run.Index].Rotate -= angle;
                            position += advance;
                        }
                    }
                }
            }
            // Text is flushed and reset before the children arrange their own glyphs with the same
            // slots.
            writer.FlushText();
            writer.ResetText();
            ContainerElement child;
            if (Children != null) {
                foreach (IElement element in Children) {
                    child = element as ContainerElement;
                    if (child != null) {
                        child.ArrangeGlyphs(writer, box, ref x, ref y, slots);
                    }
                }
            }
            writer.End(this);
        }
    }
}
