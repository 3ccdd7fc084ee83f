/*
 * Declares a font with its names, style, units per em, metrics, tables and glyphs. It checks glyph
 * widths and presence and can be compared against an IFontQuery. Text or glyph curves are written
 * at a position and size into a ContentWriter. The font can be subset, embedded and written to a
 * stream, optionally compressed.
 */
using System.Collections;
using System.IO;

namespace Dalronia.Drawing.Fonts {
    interface IFont {
        string Path { get;}
        bool IsEmbedded { get;set;}
        bool IsSubset { get; set; }
        string Description { get; }
        string FamilyName { get; }
        string PostScriptName { get; }
        Hashtable Tables { get; }
        bool IsFixedPitch { get; set; }
        FontStyle Style { get; set; }
        ushort UnitsPerEm { get; }
        float Size { get; }
        IFontMetrics Metrics { get; set; }
        Hashtable Glyphs { get; }
        int GetGlyphWidth(int glyph);
        bool HasGlyph(int code, bool strict);
        bool Compare(IFontQuery query);
        /// <summary>
        /// IsBold and IsItalic are read-only, whereas Style has a setter.
        /// </summary>
        bool IsBold { get; }
        bool IsItalic { get; }
        void WriteText(double x, double y, Dalronia.Drawing.Document.ContentWriter output, string text, double fontSize);
        void WriteGlyphs(double x, double y, Dalronia.Drawing.Document.ContentWriter output, ArrayList curveEntries, ArrayList curveEntriesBuffer, double fontSize);
        void Subset(int code);
        bool IsReadOnly { get; }
        bool Embed(int code, bool subset, bool compress);
        void WriteTo(Stream dest, bool compressData);
  }

}
