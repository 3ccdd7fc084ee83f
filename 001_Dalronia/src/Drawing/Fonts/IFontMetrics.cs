/*
 * Declares font metrics, with per-glyph boxes by index and kerning between two glyphs. It gives
 * named measures such as ascent, descent, line gap, cap and x height, stems and italic angle, and
 * overall bounds. MetricKey names these measures for GetBox, GetPosition and GetDistance, each for
 * a baseline mode and horizontal or vertical text.
 */
using Dalronia.Core;
namespace Dalronia.Drawing.Fonts {
using Rectangle2 = Dalronia.Core.Rectangle2;
    internal interface IFontMetrics {

        GlyphBox this[int index] { get; }
        MetricKey GetBox(BaselineMode mode, bool vertical);
        GlyphMetrics GetPosition(MetricKey key, bool vertical);
        double GetDistance(MetricKey key, BaselineMode mode, bool vertical);
        double GetKerning(int first, int second);
        double GetAscent();
        double GetDescent();
        double GetLineGap();
        double GetCapHeight();
        double GetXHeight();
        double GetStemV();
        double GetStemH();
        double GetItalicAngle();
        double GetTop(bool vertical);
        double GetBottom(bool vertical);
        double GetBaseline(bool vertical);
        Rectangle2 Bounds { get; }
    }

    internal enum MetricKey {
        None = 0,
        Ascender = 1,
        Descender = 2,
        LineGap = 3,
        CapHeight = 4,
        XHeight = 5,
        StemV = 6,
        StemH = 7,
        ItalicAngle = 8,
        Underline = 9,
        Top = 10,
        Middle = 11,
        Bottom = 12,
        Baseline = 13,
    }

}
