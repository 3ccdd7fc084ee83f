/*
 * Measures characters and strings in one font: glyph boxes from Glyphs are scaled by FontSize, and
 * a character the font lacks falls back to glyph 0, or to an empty box when that glyph's Left is
 * NaN. MeasureString sums per-character advances along an orientation and adds letter spacing
 * between characters. Equals treats two measurers as matching when they share the same Glyphs
 * object, size, letter spacing and attribute text.
 */
using FontAttributeSet = Dalronia.Xml.FO.Attributes.FontAttributeSet;
namespace Dalronia.Xml.FO.Borders
{
using System;
using System.Collections;
using Dalronia.Core;
using System.Drawing;
using Dalronia.Drawing.Fonts;
using Dalronia.Xml.FO;
    class TextMeasurer
    {
        public IFont Font;
        public IFontMetrics Glyphs;
        public IFontQuery Descriptor;

        public double FontSize;

        public double LetterSpacing;

        public Hashtable boxCache = new Hashtable();
        public Hashtable metricsCache = new Hashtable();
        FontAttributeSet attribute;
        public double LineHeight
        {
            get
            {
                // Unit ascent times FontSize; for example 0.8 × 12 gives 9.6.
                return Glyphs.GetAscent() * FontSize;
            }
        }
        public FlowBox GetCharBox(char ch)
        {
            GlyphBox box;
            // GetWidth and GetHeight use the same fallback, so a missing glyph measures as glyph 0
            // or as zero size.
            if (Font.HasGlyph(ch, true))
            {
                box = Glyphs[ch];
            }
            else
            {
                box = Glyphs[0];
                if (double.IsNaN(box.Left))
                {
                    box = new GlyphBox(0, 0, 0, 0, 0, 0);
                }
            }
            // The box is built in the fixed RightUp orientation, and MeasureString clones it to
            // the orientation it needs.
            return FlowBox.Create(box.Left * FontSize, box.Right * FontSize, box.Bottom * FontSize, box.Top * FontSize, Orientation.RightUp);
        }
        public double GetWidth(char ch)
        {
            GlyphBox box;
            if (Font.HasGlyph(ch, true))
            {
                box = Glyphs[ch];
            }
            else
            {
                box = Glyphs[0];
                if (double.IsNaN(box.Left))
                {
                    box = new GlyphBox(0, 0, 0, 0, 0, 0);
                }
            }
            return box.Width * FontSize;
        }
        public double GetHeight(char ch)
        {
            GlyphBox box;
            if (Font.HasGlyph(ch, true))
            {
                box = Glyphs[ch];
            }
            else
            {
                box = Glyphs[0];
                if (double.IsNaN(box.Left))
                {
                    box = new GlyphBox(0, 0, 0, 0, 0, 0);
                }
            }
            return box.Height * FontSize;
        }
        public double GetAdvance(char ch, Orientation orientation)
        {
            // Start direction Right2 or Left2 advances by width; any other direction advances by
            // height.
            if (orientation.StartDirection == FlowDirection.Right2 || orientation.StartDirection == FlowDirection.Left2)
                return GetWidth(ch);
            else
                return GetHeight(ch);
        }
        public FontAttributeSet Attribute
        {
            get
            {
                return attribute;
            }
            set
            {
                attribute = value;
            }
        }
        public static bool Equals(TextMeasurer first, TextMeasurer second)
        {
            // Both null counts as equal and exactly one null as unequal. Glyphs is compared by
            // reference and attribute by its ToString text, so two distinct but identical metric
            // objects make measurers unequal.
            if (first == null || second == null)
            {
                return first == null && second == null;
            }

            if (first.Glyphs == second.Glyphs
                &&
                first.FontSize == second.FontSize
                &&
                (
                    (
                        (
                         first.attribute == null &&
                         second.attribute == null
                        )
                        ||
                        (
                         first.attribute != null &&
                         second.attribute != null &&
                         first.attribute.ToString() == second.attribute.ToString()
                        )
                    )
                )
                &&
                first.LetterSpacing == second.LetterSpacing
                )
                return true;
            else
                return false;
        }
        public FlowBox MeasureString(string text, Orientation orientation)
        {
            // An empty string returns null, not a zero-size box.
            if (text.Length > 0)
            {
                FlowBox firstBox = GetCharBox(text[0]).Clone(orientation);
                double crossStart = firstBox.CrossStart;
                double crossEnd = firstBox.CrossEnd;
                double advance = GetAdvance(text[0], orientation);
                for (int i = 1; i < text.Length; ++i)
                {
                    FlowBox charBox = GetCharBox(text[i]).Clone(orientation);
                    crossStart = Math.Max(crossStart, charBox.CrossStart);
                    crossEnd = Math.Max(crossEnd, charBox.CrossEnd);
                    advance += GetAdvance(text[i], orientation);
                }

                // Spacing goes only between characters: advances 5, 6 and 7 with spacing 1 give 18
                // + 2 = 20.
                advance += (text.Length - 1) * LetterSpacing;
                return FlowBox.Create(orientation, crossStart, crossEnd, 0, advance);
            }
            return null;
        }
        public MetricKey GetOutline(BaselineMode mode, bool alternate)
        {
            // alternate is inverted before it is passed to GetBox.
            return Glyphs.GetBox(mode, !alternate);
        }
    }
}
