/*
 * Lays out a base with an underscript and an overscript and paints any bars that replace stretchy
 * line accents. Format builds the three child boxes and takes the base's font, or builds a
 * fallback font. It then places the scripts in one of two ways: beside the base for a
 * movable-limits operator, or centred on it otherwise. Format also sets the flags and line
 * thickness that Paint reads later, so Paint draws bars only after Format has run.
 */
using System;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;

namespace Dalronia.MathML
{
    internal class UnderOverBox: LayoutBox
    {
        private double scriptSpace = 0, lineThickness = 0;
        private bool drawUnderBar = false, drawOverBar = false;
        private double underGap = 0, overGap = 0;

        public UnderOverBox(LayoutBox parent, UnderOverElement element)
            : base(parent, element)
        {
        }

        protected override void Format(FontProvider fontProvider)
        {
            UnderOverElement root = (UnderOverElement)Node;

            LayoutBox under = CreateChild(root.Base, fontProvider);
            LayoutBox subscript = CreateChild(root.Underscript, fontProvider);
            LayoutBox superscript = CreateChild(root.Overscript, fontProvider);

            // If the base has no font, a font is built from the node's variant, direction, style,
            // family and config.
            Font = under.Font;

            if (Font == null)
            {
                FontDescriptor descriptor = new FontDescriptor(Node.Variant, Node.Direction, Node.FontStyle, Node.FontFamily, Node.Context.Config);
                bool dummy = true;
                Font = fontProvider.GetFont(descriptor, 49, false, ref dummy);
            }

            // This branch handles a base operator that has movable limits and a background value
            // other than true. It puts both scripts to the right of the base and offsets them by a
            // quarter of the base height. It returns early, so the bar replacement below never
            // runs in this case.
            OperatorElement mo = root.Base as OperatorElement;
            if (mo != null && mo.Background.Value != true && mo.MovableLimits.Value)
            {
                subscript.Shift = subscript.Shift + subscript.Ascent + ((double)under.Height / 4) + under.Ascent;
                subscript.X = subscript.X + under.Width + scriptSpace;

                superscript.Shift = superscript.Shift - under.Descent - superscript.Ascent + ((double)under.Height / 4);
                superscript.X = superscript.X + under.Width + scriptSpace;

                Descent = Math.Max(under.Descent, (double)superscript.Height + under.Descent - ((double)under.Height / 4));
                Ascent = Math.Max(under.Ascent, subscript.Ascent + under.Ascent + ((double)under.Height / 4));
                End = under.Width + Math.Max(subscript.Width, superscript.Width) + scriptSpace;
                return;
            }
            else
            {
                // An accent gets a gap of a tenth of the script height, and a non-accent gets a
                // third. For example, an underscript 6 units high gives an underGap of 0.6 or 2,
                // so Ascent becomes 6 + under.Ascent + 0.6 or 2. Here the underscript's height
                // adds to Ascent and the overscript's height adds to Descent.
                underGap = root.AccentUnder.Value ? (double)subscript.Height / 10 : (double)subscript.Height / 3;
                subscript.Shift = subscript.Shift + subscript.Descent + under.Ascent + underGap;
                subscript.X = subscript.X + ((double)(under.Width - subscript.Width)) / 2;

                overGap = root.Accent.Value ? (double)superscript.Height / 10 : (double)superscript.Height / 3;
                superscript.Shift = superscript.Shift - under.Descent - superscript.Ascent - overGap;
                superscript.X = superscript.X + ((double)(under.Width - superscript.Width)) / 2;

                Descent = superscript.Height + under.Descent + overGap;
                Ascent = subscript.Height + under.Ascent + underGap;

                End = Math.Max(under.Width, Math.Max(subscript.Width, superscript.Width));
                // Shifts the box by half the difference between Width and the base width, which
                // centres the base when a script is wider.
                X = X + ((double)(Width - under.Width) / 2);
            }

            double pixel = FontDescriptor.ComputeScale(Node);

            StretchBox macc = superscript as StretchBox;
            if (macc != null)
            {
                // Only a script whose text is a single character from the node marked stretchy,
                // U+00AF or U+0332, is turned into a drawn bar.
                if (macc.Text.Length == 1 && macc.Node.Stretchy.Value)
                {
                    if (macc.Text[0] == '\u00AF' || macc.Text[0] == '\u0332')
                    {
                        // For example, a scale of 0.01 with 1000 units per em gives a thickness of
                        // about 0.667. Descent then swaps the script's height for that thickness.
                        lineThickness = pixel * Font.UnitsPerEm / 15;
                        Descent = Descent + lineThickness - superscript.Height;
                        drawOverBar = true;
                        // The script's text is emptied, so the drawn line stands in for the
                        // character.
                        macc.Text.Remove(0, macc.Text.Length);
                    }
                }
            }

            macc = subscript as StretchBox;
            if (macc != null)
            {
                if (macc.Text.Length == 1 && macc.Node.Stretchy.Value)
                {
                    if (macc.Text[0] == '\u00AF' || macc.Text[0] == '\u0332')
                    {
                        lineThickness = pixel * Font.UnitsPerEm / 15;
                        Ascent = Ascent + lineThickness - subscript.Height;
                        drawUnderBar = true;
                        macc.Text.Remove(0, macc.Text.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Paints the children first and then strokes each flagged bar across the full box, from
        /// AbsoluteX - Start to AbsoluteX + End. Each bar is inset by lineThickness from the
        /// matching edge, Descent for the over bar and Ascent for the under bar.
        /// </summary>
        public override void Paint(PageOutput output, double y)
        {
            base.Paint(output, y);

            UnderOverElement root = (UnderOverElement)Node;

            if (drawOverBar)
            {
                // The script's colour becomes the stroke colour before the line width is set.
                output.CurrentDocument.SetStrokeColor(root.Overscript.Size.ToColor(output.Resources));
                output.CurrentDocument.SetLineWidth(lineThickness);
                output.CurrentDocument.MoveTo(AbsoluteX - Start, y - AbsoluteShift + Descent - lineThickness);
                output.CurrentDocument.LineTo(AbsoluteX + End, y - AbsoluteShift + Descent - lineThickness);
                output.CurrentDocument.PaintPath(PageFlags.Left);
            }
            if (drawUnderBar)
            {
                output.CurrentDocument.SetStrokeColor(root.Underscript.Size.ToColor(output.Resources));
                output.CurrentDocument.SetLineWidth(lineThickness);
                output.CurrentDocument.MoveTo(AbsoluteX - Start, y - AbsoluteShift - Ascent + lineThickness);
                output.CurrentDocument.LineTo(AbsoluteX + End, y - AbsoluteShift - Ascent + lineThickness);
                output.CurrentDocument.PaintPath(PageFlags.Left);
            }
        }
    }
}
