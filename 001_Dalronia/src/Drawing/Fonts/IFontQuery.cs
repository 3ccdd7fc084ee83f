/*
 * Declares the criteria of a font query: families, size, style, units per em and capabilities.
 * FontStyle.BoldItalic is 3, which is Italic (1) plus Bold (2).
 */
using System.Collections;

namespace Dalronia.Drawing.Fonts {
    internal enum FontStyle {
        Normal = 0,
        Italic = 1,
        Bold = 2,
        BoldItalic = 3,
    }

    internal interface IFontQuery {
        FontFamily[] Families { get; }
        float Size2 { get; }
        FontStyle Style { get; }
        bool IsEmbeddable { get; }
        ushort UnitsPerEm { get; }
        bool IsSymbolic { get; }
        bool HasKerning { get; }
        bool HasOutlines { get; }
        bool HasBitmaps { get; }
        IList Entries { get; }
    }
}
