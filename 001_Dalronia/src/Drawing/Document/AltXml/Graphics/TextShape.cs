/*
 * Builds the drawing record for a piece of text and keeps its glyphs in a compact run. Each
 * factory reads the pen's text state, adds a fill or stroke from its render-mode bits, and builds
 * or takes a GlyphRun along with the text matrix. GlyphRun holds one array per glyph attribute
 * plus a flag byte for each glyph position: a set bit moves that position to the next entry of the
 * array, and a clear bit keeps the previous one, so a value shared by many glyphs is stored once.
 * Cursor reads a run by walking the flag bytes, and its setters together with PushFlags write one
 * the same way.
 */
#define TRACE

using System;
using System.Diagnostics;
using System.Collections;

using Dalronia.Drawing.Document.AltXml.Resources;
using Dalronia.Drawing.Fonts;
using Dalronia.Core;

namespace Dalronia.Drawing.Document.AltXml.Graphics
{
    internal class TextShape : IAltGraphicsSink, IDisposable
    {
        /// <summary>
        /// unicodes and glyphs are parallel lists of character codes and glyph indices. All glyphs
        /// share the pen's font, size and spacing, each held as a single entry. Fill and stroke are
        /// picked by the Horizontal and Left bits of the text render mode.
        /// </summary>
        public static TextShape Create(PenStyle pen, ResourceCache cache, System.Collections.ArrayList unicodes, System.Collections.ArrayList glyphs)
        {
            TextShape @this = new TextShape();
            TextState text = pen.Text;
            if ((text.RenderMode & PageFlags.Horizontal) != 0)
                @this.Fill = ColorSpaceScope.Create(pen, cache, null);
            if ((text.RenderMode & PageFlags.Left) != 0)
                @this.Stroke = StrokeStyle.Create(pen, cache, null);
            // Fixed-pitch fonts get UpRight and all others get RightUp.
            @this.RenderMode = text.Font.IsFixedPitch ? Orientation.UpRight : Orientation.RightUp;
            @this.Options = 0x00;
            @this.Glyphs = new GlyphRun
            (
                unicodes,
                glyphs,
                cache[text.Font],
                text.FontSize,
                text.WordSpacing,
                text.CharSpacing
            );
            @this.Outline = text.GetScaledMatrix(1);
            return @this;
        }

        /// <summary>
        /// Maps each character of value to a glyph through the font itself, rather than taking
        /// glyph indices from the caller.
        /// </summary>
        public static TextShape Create(PenStyle pen, ResourceCache cache, string value)
        {
            TextShape @this = new TextShape();
            TextState text = pen.Text;
            if ((text.RenderMode & PageFlags.Horizontal) != 0)
                @this.Fill = ColorSpaceScope.Create(pen, cache, null);
            if ((text.RenderMode & PageFlags.Left) != 0)
                @this.Stroke = StrokeStyle.Create(pen, cache, null);
            @this.RenderMode = text.Font.IsFixedPitch ? Orientation.UpRight : Orientation.RightUp;
            @this.Options = 0x00;
            @this.Glyphs = new GlyphRun
            (
                value,
                cache[text.Font],
                text.Font,
                text.FontSize,
                text.WordSpacing,
                text.CharSpacing
            );
            @this.Outline = text.GetScaledMatrix(1);
            return @this;
        }

        /// <summary>
        /// Takes an already built run and the caller's options and orientation as they are; that
        /// run is disposed together with this shape.
        /// </summary>
        public static TextShape Create(PenStyle pen, ResourceCache cache, GlyphRun glyphRun, byte options, Orientation renderMode)
        {
            TextShape @this = new TextShape();
            TextState text = pen.Text;
            if ((text.RenderMode & PageFlags.Horizontal) != 0)
                @this.Fill = ColorSpaceScope.Create(pen, cache, null);
            if ((text.RenderMode & PageFlags.Left) != 0)
                @this.Stroke = StrokeStyle.Create(pen, cache, null);
            @this.Glyphs = glyphRun;
            @this.RenderMode = renderMode;
            @this.Options   = options;
            @this.Outline = text.GetScaledMatrix(1);
            return @this;
        }

        /// <summary>
        /// Also disposes the glyph run, which releases its font entries.
        /// </summary>
        public void Dispose()
        {
            if (Fill != null) Fill.Dispose();
            if (Stroke != null) Stroke.Dispose();
            if (Glyphs != null) Glyphs.Dispose();
        }

        public void WriteAll(System.Collections.ArrayList list)
        {
            list.Add(this);
        }

        public void Process(ResourceVisitor visitor)
        {
            visitor.VisitShape(this);
        }

        #region --[Class: Glyphs]--------------------------------------------------------------
        public class GlyphRun : System.Collections.IEnumerable, System.IDisposable
        {
            /// <summary>
            /// One bit per attribute array. AllFlags sets all eight bits, so a position carrying it
            /// starts a new entry in every array.
            /// </summary>
            internal const int UnicodeFlag   = 1;
            internal const int GlyphFlag     = 2;
            internal const int FontFlag      = 4;
            internal const int SizeFlag      = 8;
            internal const int HasAdvance    = 16;
            internal const int HasOriginX    = 32;
            internal const int HasOriginY    = 64;
            internal const int HasSpacing    = 128;
            internal const int AllFlags      = 255;

            #region ---[Fields]-------------------------------------------------------------
            /// <summary>
            /// Unicodes and GlyphIndices gain one entry per position that sets their bit, while the
            /// other arrays often hold a single shared entry. Length counts glyph positions; the
            /// arrays may be longer.
            /// </summary>
            internal int[]                 Unicodes;
            internal int[]                 GlyphIndices;
            internal ResourceKeyEntry[]    Fonts;
            internal double[]              Sizes;
            internal double[]              Advances;
            internal double[]              OriginsX;
            internal double[]              OriginsY;
            internal double[]              Spacings;
            internal byte[]                Flags;
            internal int                   Length;
            #endregion

            #region --[Constructors]=================================================================
            /// <summary>
            /// Needs at least one element, because Flags[0] is written without a check. Position 0
            /// carries AllFlags and every later position only the Unicode and glyph bits, so each
            /// glyph has its own code and index but reads entry 0 of every other array.
            /// </summary>
            public GlyphRun(System.Collections.ICollection unicodes, System.Collections.ICollection glyphs,
                ResourceKeyEntry font, double size, double spacing, double originY)
            {
                // TRACE is defined at the top of the file, so this assertion is compiled in and
                // checked at run time.
                System.Diagnostics.Trace.Assert(unicodes.Count == glyphs.Count, "Number of unicodes differs from number of glyphs.");

                this.Unicodes        = new int[unicodes.Count];
                unicodes.CopyTo(this.Unicodes, 0);
                this.GlyphIndices    = new int[glyphs.Count];
                glyphs.CopyTo(this.GlyphIndices, 0);
                this.Fonts           = new ResourceKeyEntry[]{font};
                this.Sizes           = new double[]{size};
                this.Advances        = new double[]{0};
                this.OriginsX        = new double[]{0};
                this.OriginsY        = new double[]{originY};
                this.Spacings        = new double[]{spacing};
                this.Flags           = new byte[unicodes.Count];
                this.Length          = unicodes.Count;
                this.Flags[0]   = AllFlags;
                for (int i = 1; i < Flags.Length; ++i)
                    this.Flags[i] = UnicodeFlag | GlyphFlag;
            }

            /// <summary>
            /// Makes an empty run for building through a Cursor. Each shared attribute array starts
            /// with one null or zero slot, and Length stays 0.
            /// </summary>
            public GlyphRun(int capacity)
            {
                this.Unicodes        = new int[capacity];
                this.GlyphIndices    = new int[capacity];
                this.Fonts           = new ResourceKeyEntry[1];
                this.Sizes           = new double[1];
                this.Advances        = new double[1];
                this.OriginsX        = new double[1];
                this.OriginsY        = new double[1];
                this.Spacings        = new double[1];
                this.Flags           = new byte[capacity];
            }

            /// <summary>
            /// Characters with no glyph in fontInfo get glyph index 0. An empty string gives empty
            /// per-glyph arrays and a Length of 0, with only the shared single entries set.
            /// </summary>
            public GlyphRun(string text, ResourceKeyEntry font, IFont fontInfo, double size, double spacing, double originY)
            {
                this.Unicodes        = new int[text.Length];
                this.GlyphIndices    = new int[text.Length];
                this.Flags           = new byte[text.Length];
                Length							= text.Length;
                for (int i = 0; i < text.Length; ++i)
                {
                    Unicodes[i] = text[i];
                    if (fontInfo.HasGlyph(text[i], true))
                        GlyphIndices[i] = (int)fontInfo.Glyphs[(int)text[i]];
                    else
                        GlyphIndices[i] = 0;
                    // As in the list-based constructor, only position 0 flags the shared arrays.
                    this.Flags[i]   = (byte)(i == 0 ? AllFlags : UnicodeFlag | GlyphFlag);
                }
                this.Fonts           = new ResourceKeyEntry[]{font};
                this.Sizes           = new double[]{size};
                this.Advances        = new double[]{0};
                this.OriginsX        = new double[]{0};
                this.OriginsY        = new double[]{originY};
                this.Spacings        = new double[]{spacing};
            }
            #endregion
            #region --[System.Collections.IEnumerable Members]==================================
            /// <summary>
            /// The cursor's Current is the cursor itself, so callers read values through its
            /// properties after each MoveNext.
            /// </summary>
            IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return new Cursor(this);
            }
            #endregion // System.Collections.IEnumerable Members
            #region --[Class: Cursor]===========================================================
            public class Cursor : System.Collections.IEnumerator
            {
                /// <summary>
                /// Every index starts at -1 and points at the entry of its array in force at the
                /// current position; flags holds the current position's flag byte.
                /// </summary>
                internal int        flags;
                private GlyphRun    run;
                private int         unicodeIndex    = -1;
                private int         glyphIndex      = -1;
                private int         fontIndex       = -1;
                private int         sizeIndex       = -1;
                private int         advanceIndex    = -1;
                private int         originXIndex    = -1;
                private int         originYIndex    = -1;
                private int         spacingIndex    = -1;
                internal int        position        = -1;

                public Cursor(GlyphRun run)
                {
                    this.run = run;
                }

                #region --[System.Collections.IEnumerator Members]============================
                public void Reset()
                {
                    unicodeIndex   = -1;
                    glyphIndex     = -1;
                    fontIndex      = -1;
                    sizeIndex      = -1;
                    advanceIndex   = -1;
                    originXIndex   = -1;
                    originYIndex   = -1;
                    spacingIndex   = -1;
                    position       = -1;
                }

                /// <summary>
                /// Stops once position reaches Length - 1, and otherwise advances each index whose
                /// bit is set. For example, with flags 255, 3, 3, 11: position 0 puts every index
                /// at 0, positions 1 and 2 move the Unicode and glyph indices to 1 and 2, and
                /// position 3 (bits 1, 2 and 8) moves them to 3 and the size index to 1, while the
                /// font stays at entry 0.
                /// </summary>
                public bool MoveNext()
                {
                    if (position >= run.Length - 1)
                        return false;
                    ++position;
                    flags = run.Flags[position];
                    if ((flags & UnicodeFlag) != 0)
                        ++unicodeIndex;
                    if ((flags & GlyphFlag) != 0)
                        ++glyphIndex;
                    if ((flags & FontFlag) != 0)
                        ++fontIndex;
                    if ((flags & SizeFlag) != 0)
                        ++sizeIndex;
                    if ((flags & HasOriginX) != 0)
                        ++originXIndex;
                    if ((flags & HasAdvance) != 0)
                        ++advanceIndex;
                    if ((flags & HasOriginY) != 0)
                        ++originYIndex;
                    if ((flags & HasSpacing) != 0)
                        ++spacingIndex;

                    return true;
                }

                object System.Collections.IEnumerator.Current
                { get { return this; } }
                #endregion // System.Collections.IEnumerator Members

                public int Unicode { get { return run.Unicodes[unicodeIndex]; }}
                /// <summary>
                /// Always appends, unlike the other setters, and sets the bit in the caller's flag
                /// byte. When the index sits on the last slot, the array doubles (for example from
                /// 4 to 8) before the write.
                /// </summary>
                public void SetUnicode(ref byte flags, int value)
                {
                    if (unicodeIndex >= run.Unicodes.Length - 1)
                    {
                        int[]      grown = new int[run.Unicodes.Length * 2];
                        run.Unicodes.CopyTo(grown, 0);
                        run.Unicodes = grown;
                    }
                    run.Unicodes[++unicodeIndex] = value;
                    flags       |= UnicodeFlag;
                }
                public int GlyphIndex { get { return run.GlyphIndices[glyphIndex]; }}
                /// <summary>
                /// When the value equals the current entry, the write is skipped and the bit stays
                /// clear, so the new position reuses that entry. The first call, made while the
                /// index is -1, always writes.
                /// </summary>
                public void SetGlyphIndex(ref byte flags, int value)
                {
                    if (glyphIndex >= 0 && value == this.GlyphIndex)
                        return;
                    if (glyphIndex >= run.GlyphIndices.Length - 1)
                    {
                        int[]      grown = new int[run.GlyphIndices.Length * 2];
                        run.GlyphIndices.CopyTo(grown, 0);
                        run.GlyphIndices = grown;
                    }
                    run.GlyphIndices[++glyphIndex] = value;
                    flags       |= GlyphFlag;
                }
                public ResourceKeyEntry Font { get { return run.Fonts[fontIndex]; }}
                /// <summary>
                /// Fonts are compared with ==, and an equal font is shared instead of being stored
                /// again.
                /// </summary>
                public void SetFont(ref byte flags, ResourceKeyEntry value)
                {
                    if (fontIndex >= 0 && this.Font == value)
                        return;
                    if (fontIndex >= run.Fonts.Length - 1)
                    {
                        ResourceKeyEntry[]    grown = new ResourceKeyEntry[run.Fonts.Length * 2];
                        run.Fonts.CopyTo(grown, 0);
                        run.Fonts = grown;
                    }
                    run.Fonts[++fontIndex] = value;
                    flags       |= FontFlag;
                }
                public double Size { get { return run.Sizes[sizeIndex]; }}
                /// <summary>
                /// Follows the same pattern as SetGlyphIndex. For example, sizes 12, 12, 10 store
                /// two entries, and only the first and third positions get the size bit.
                /// </summary>
                public void SetSize(ref byte flags, double value)
                {
                    if (sizeIndex >= 0 && Size == value)
                        return;
                    if (sizeIndex >= run.Sizes.Length - 1)
                    {
                        double[]   grown = new double[run.Sizes.Length * 2];
                        run.Sizes.CopyTo(grown, 0);
                        run.Sizes = grown;
                    }
                    run.Sizes[++sizeIndex] = value;
                    flags       |= SizeFlag;
                }
                public double Advance { get { return run.Advances[advanceIndex]; }}
                public void SetAdvance(ref byte flags, double value)
                {
                    if (advanceIndex >= 0 && Advance == value)
                        return;
                    if (advanceIndex >= run.Advances.Length - 1)
                    {
                        double[]   grown = new double[run.Advances.Length * 2];
                        run.Advances.CopyTo(grown, 0);
                        run.Advances = grown;
                    }
                    run.Advances[++advanceIndex] = value;
                    flags       |= HasAdvance;
                }
                public double OriginX { get { return run.OriginsX[originXIndex]; }}
                public void SetOriginX(ref byte flags, double value)
                {
                    if (originXIndex >= 0 && OriginX == value)
                        return;
                    if (originXIndex >= run.OriginsX.Length - 1)
                    {
                        double[]   grown = new double[run.OriginsX.Length * 2];
                        run.OriginsX.CopyTo(grown, 0);
                        run.OriginsX = grown;
                    }
                    run.OriginsX[++originXIndex] = value;
                    flags       |= HasOriginX;
                }
                public double OriginY { get { return run.OriginsY[originYIndex]; }}
                public void SetOriginY(ref byte flags, double value)
                {
                    if (originYIndex >= 0 && OriginY == value)
                        return;
                    if (originYIndex >= run.OriginsY.Length - 1)
                    {
                        double[]   grown = new double[run.OriginsY.Length * 2];
                        run.OriginsY.CopyTo(grown, 0);
                        run.OriginsY = grown;
                    }
                    run.OriginsY[++originYIndex] = value;
                    flags       |= HasOriginY;
                }
                public double Spacing { get { return run.Spacings[spacingIndex]; }}
                /// <summary>
                /// Spacings starts with one slot, so the second distinct value doubles it to 2
                /// slots and the third to 4.
                /// </summary>
                public void SetSpacing(ref byte flags, double value)
                {
                    if (spacingIndex >= 0 && Spacing == value)
                        return;
                    if (spacingIndex >= run.Spacings.Length - 1)
                    {
                        double[]   grown = new double[run.Spacings.Length * 2];
                        run.Spacings.CopyTo(grown, 0);
                        run.Spacings = grown;
                    }
                    run.Spacings[++spacingIndex] = value;
                    flags       |= HasSpacing;
                }

                /// <summary>
                /// Appends the flag byte built up by the setters. Call the setters for a position
                /// first, passing one local byte to all of them, then push that byte.
                /// </summary>
                public void PushFlags(byte flags)
                {
                    if (position >= run.Flags.Length - 1)
                    {
                        byte[]     grown = new byte[run.Flags.Length * 2];
                        run.Flags.CopyTo(grown, 0);
                        run.Flags = grown;
                    }
                    run.Flags[++position] = flags;
                }
            }
            #endregion // Class: Cursor

            #region --[System.IDisposable Members]===============================================
            /// <summary>
            /// Releases each non-null entry in Fonts. Slots added by doubling, or left empty by the
            /// capacity constructor, are null and are skipped.
            /// </summary>
            public void Dispose()
            {
                foreach (ResourceKeyEntry font in Fonts)
                    if (font != null)
                        font.Release();
            }
            #endregion // System.IDisposable Members
        }
        #endregion // Class: Glyphs
        #region --[Fields]---------------------------------------------------------------------
        /// <summary>
        /// Outline holds the text matrix from GetScaledMatrix(1). Options is 0 unless the caller of
        /// the run-taking factory passed another value.
        /// </summary>
        internal GlyphRun               Glyphs;
        internal StrokeStyle            Stroke;
        internal ColorSpaceScope        Fill;
        internal AffineMatrix           Outline;
        internal byte                   Options;
        internal Orientation            RenderMode;
        #endregion
    }
}
