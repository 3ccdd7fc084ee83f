/*
 * Builds a font from a Type 1 PostScript font program. The constructor hands the stream to
 * Type1Font2, then copies the bounding box, names, weight, italic angle, scale and encoding from
 * its font and FontInfo dictionaries into base-class fields. Glyphs are built only on demand by
 * GetGlyph and cached per glyph number, and GetBounds and Width read through that cache.
 * PostScriptFont first turns a segmented PFB stream into PFA text so the same reader can parse it.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using FontSource = Dalronia.ContentFile;
using FontWeightParser = Dalronia.Fonts.FontWeight;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing;

namespace Dalronia.Fonts
{
    internal class Type1Font : Font, IGlyphSource
    {
        public Type1Font(Stream s, FontSource TextEncoding)
            : base(TextEncoding)
        {
            _pfaFont = new Type1Font2(s);

            // get the font bounding box
            PsArray rect = (PsArray)_pfaFont.GetFontEntry("FontBBox");
            INumericObject p1  = (INumericObject)rect[0];
            INumericObject p2  = (INumericObject)rect[1];
            INumericObject p3  = (INumericObject)rect[2];
            INumericObject p4  = (INumericObject)rect[3];
            // FontBBox holds llx, lly, urx, ury; the Rectangle gets origin (llx, lly) and size
            // (urx - llx, ury - lly), so [-50 -200 1000 900] becomes x -50, y -200, width 1050,
            // height 1100.
            boundingBox = new Rectangle(p1.IntValue, p2.IntValue, p3.IntValue - p1.IntValue, p4.IntValue - p2.IntValue);

            // get all the other stuff
            IFontObject o;
            o = _pfaFont.GetFontEntry("FontName");
            if (o != null) fullName = ((PsName)o).Value;
            // FullName from the FontInfo dictionary is used only when FontName has left an empty
            // string.
            if (fullName == "")
            {
                o = _pfaFont.GetFontInfoEntry("FullName");
                if (o != null) fullName = ((PsString)o).Value;
            }
            // The family name defaults to the full name and is replaced by FamilyName when that
            // entry is present.
            familyName = fullName;

            o = _pfaFont.GetFontInfoEntry("FamilyName");
            if (o != null) familyName = ((PsString)o).Value;
            if (fullName == "") 
                fullName = familyName;

            o = _pfaFont.GetFontInfoEntry("Weight");
            if (o != null) weight = FontWeightParser.Parse(((PsString)o).Value);
            
            o = _pfaFont.GetFontInfoEntry("ItalicAngle");
            if (o != null) italicAngle = ((INumericObject)o).RealValue;

            // FontMatrix is looked up through GetFontInfoEntry, not GetFontEntry as used for
            // FontBBox and Encoding.
            o = _pfaFont.GetFontInfoEntry("FontMatrix");
            if (o != null)
            {
                PsArray arr = (PsArray)o;
                double dx = ((INumericObject)arr[0]).RealValue;
                double dy = ((INumericObject)arr[3]).RealValue;
                // With [0.001 0 0 0.001 0 0] the ratio of elements 0 and 3 gives size 100, and 1 /
                // 0.001 gives unitsPerEm 1000.
                size = dx / dy * 100.0;
                unitsPerEm = (int)(1.0 / dx);
            }
            else
            {
                // Without a FontMatrix, 1000 units per em is assumed and size keeps its earlier
                // value.
                unitsPerEm = 1000; 
            }

            kind = FontTableTag.Type1; // PostScript Type 1 Font

            charCount = 256;
            // The encoding covers 256 codes, the single-byte range of a Type 1 font.
            _Encoding = new GlyphEncoding(_pfaFont.GetFontEntry("Encoding"), null, charCount);
            selection = new FontEmbeddingPermissions(false, false);
            copyright = _pfaFont.Copyright;
            version = _pfaFont.Version;

        }

        public override Rectangle GetBounds(int nGlyph)
        {
            return GetGlyph(nGlyph).BBox;
        }

        public override int Width(int nGlyph)
        {
            return GetGlyph(nGlyph).Width;
        }

        public override CodeMap GlyphNames
        {
            get { throw new NotSupportedException(); }
        }

        public override Encoding Encoding
        {
            get { return this._Encoding; }
        }

        public override PenDefaults Outlines
        {
            get { throw new NotSupportedException(); }
        }

        public override FontMetrics2 Hints
        {
            get { throw new NotSupportedException(); }
        }

        public PsDictionary Source
        {
            get { return _pfaFont.FontDictionary; }
        }

        internal override GlyphData GetGlyph(int nGlyph)
        {
            // Builds the glyph from its number and the name the encoding gives for it, then keeps
            // it so later calls reuse the same GlyphData.
            if (!charTable.ContainsKey(nGlyph))
                charTable[nGlyph] = _pfaFont.BuildCharacter(nGlyph, _Encoding.GetName(nGlyph));

            return this.charTable[nGlyph];
        }

        [FontMetadata(FontEncodingKind.Family, 13)]
        public override int Ascent2
        {
            get { return 0; }
        }

        [FontMetadata(FontEncodingKind.Family, 14)]
        public override int Descent2
        {
            get { return 0; }
        }

        public override void Save(Stream s, IFontInfo fontInfo)
        {
            // Writes through Type1Font2 under PostScriptName; fontInfo is not used.
            _pfaFont.Save(s, PostScriptName);
        }

        internal override void SubsetGlyphs(List<int> goods, IFontInfo fontInfo)
        {
            throw new NotSupportedException();
        }

        public override void Close()
        {
            _pfaFont.Close();
        }

        private Type1Font2 _pfaFont;
        private GlyphEncoding _Encoding;
        private Dictionary<int, GlyphData> charTable = new Dictionary<int, GlyphData>();
    }

    /// <summary>
    /// A Type 1 font stored as a PostScript font file: a PFB (segments marked 0x80 0x01 for
    /// ASCII and 0x80 0x02 for binary, 0x80 0x03 ends) or a PFA ("%!PS-AdobeFont",
    /// "%!FontType1"). A PFB is turned into its PFA form (binary segments as hexadecimal text)
    /// before the PostScript reader of Type1Font parses it.
    /// </summary>
    internal class PostScriptFont : Type1Font
    {
        public PostScriptFont(Stream stream, FontSource source)
            : base(ToPfa(stream), source)
        {
        }

        private static Stream ToPfa(Stream stream)
        {
            int first = stream.ReadByte();
            if (first < 0)
            {
                return stream;
            }
            // Steps back over the peeked byte so a PFA stream is handed on from its start; this
            // needs a seekable stream.
            stream.Seek(-1, SeekOrigin.Current);
            if (first != 0x80)
            {
                return stream;
            }
            MemoryStream pfa = new MemoryStream();
            while (true)
            {
                int marker = stream.ReadByte();
                int type = stream.ReadByte();
                // Stops at end of input, at any marker other than 0x80, and at type 3 or any other
                // type, so data after the last ASCII or binary segment is dropped.
                if (marker != 0x80 || type < 1 || type > 2)
                {
                    break;
                }
                byte[] size = new byte[4];
                if (stream.Read(size, 0, 4) != 4)
                {
                    break;
                }
                // The segment length is little-endian: bytes 10 27 00 00 give 0x2710, which is
                // 10000.
                int length = size[0] | (size[1] << 8) | (size[2] << 16) | (size[3] << 24);
                byte[] data = new byte[length];
                int read = 0;
                while (read < length)
                {
                    int n = stream.Read(data, read, length - read);
                    // A short stream ends the copy early; only the bytes actually read are written
                    // below.
                    if (n <= 0)
                    {
                        break;
                    }
                    read += n;
                }
                if (type == 1)
                {
                    pfa.Write(data, 0, read);
                }
                else
                {
                    byte[] hex = System.Text.Encoding.ASCII.GetBytes(ToHex(data, read));
                    pfa.Write(hex, 0, hex.Length);
                }
            }
            // Rewinds the buffer so the parser reads from the first byte.
            pfa.Position = 0;
            return pfa;
        }

        /// <summary>
        /// Hexadecimal text of a binary segment, 64 digits a line.
        /// </summary>
        private static string ToHex(byte[] data, int count)
        {
            // Capacity covers two digits per byte, one newline per full 32 bytes and the closing
            // newline.
            StringBuilder text = new StringBuilder((count * 2) + (count / 32) + 2);
            for (int i = 0; i < count; i++)
            {
                text.Append(data[i].ToString("x2"));
                if ((i % 32) == 31)
                {
                    text.Append('\n');
                }
            }
            // Always closes with a newline, so a count that is a multiple of 32 ends with an empty
            // line, and a count of 0 gives a single newline.
            text.Append('\n');
            return text.ToString();
        }
    }
}
