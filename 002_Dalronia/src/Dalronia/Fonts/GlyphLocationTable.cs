/*
 * Holds glyph outlines that are loaded lazily from a shared stream and cut into pieces by a list
 * of start offsets. The list has one more entry than there are glyphs, so glyph i spans offsets[i]
 * up to offsets[i + 1]. Subset replaces the glyph list with a chosen subset and renumbers
 * composite references. Save writes the current glyphs back and rebuilds the offsets to match, so
 * GlyphOffsets and UsesLongOffsets describe the new layout only after Save has run.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Dalronia.IO;

// ReSharper disable once CheckNamespace
namespace Dalronia.Fonts
{
    internal class GlyphLocationTable : IFontWriter
        {
            private Stream stream;

            private List<int> offsets = new List<int>();
            private List<Glyph> glyphs = new List<Glyph>();

            public GlyphLocationTable()
            {
            }

            public GlyphLocationTable(Stream stream, List<int> offsets)
            {
                this.stream = stream;
                this.offsets = offsets;
                // A null slot marks a glyph that has not been read yet. LoadGlyph fills it on
                // first use.
                for (int i = 0; i < offsets.Count - 1; i++)
                    glyphs.Add(null);
            }

            internal void AddGlyph(Glyph glyph)
            {
                glyphs.Add(glyph);
            }

            [SinceVersion]
            public List<Glyph> Glyphs
            {
                get { return glyphs; }
            }

            public void LoadGlyph(int glyphId)
            {
                if (glyphs[glyphId] == null)
                {
                    // Equal neighbouring offsets give a zero-length slice for that glyph. An id
                    // outside the list makes the list indexer throw.
                    var sub = SubStream.Create(stream, offsets[glyphId], offsets[glyphId + 1] - offsets[glyphId]);
                    glyphs[glyphId] = Glyph.Create(sub, this);
                }
            }

            public Rectangle GetGlyphBounds(int glyphId)
            {
                LoadGlyph(glyphId);
                return glyphs[glyphId].Bounds;
            }

            public List<int> GlyphOffsets
            {
                get { return offsets; }
            }

            /// <summary>
            /// Returns 1 when the last offset exceeds 65525 and 0 otherwise, including for a null
            /// or empty list.
            /// </summary>
            public int UsesLongOffsets
            {
                get
                {
                    if (offsets == null || offsets.Count == 0) return 0;
                    if (offsets[offsets.Count - 1] > 65525) return 1;
                    return 0;
                }
            }

            /// <summary>
            /// glyphIds lists old ids in their new order, and glyphMap maps each old id to its new
            /// index. Every component of a kept composite must have an entry in glyphMap.
            /// </summary>
            public void Subset(List<int> glyphIds, List<int> glyphMap)
            {
                List<Glyph> newGlyphs = new List<Glyph>();
                foreach (int gid in glyphIds)
                {
                    LoadGlyph(gid);
                    newGlyphs.Add(glyphs[gid]);
                }
                glyphs = newGlyphs;
                foreach (Glyph glyph in glyphs)
                {
                    CompositeGlyph composite = glyph as CompositeGlyph;
                    if (composite != null)
                        for (int i = 0; i < composite.Components.Count; i++)
                        {
                            CompositeGlyph.Component component = composite.Components[i] as CompositeGlyph.Component;
                            component.GlyphIndex = glyphMap[component.GlyphIndex];
                        }
                }
            }

            public void Save(Stream stream, IFontInfo collector)
            {
                List<int> newOffsets = new List<int>();
                newOffsets.Add(0);
                int start = (int)stream.Position;
                int curOffset;
                for (int i = 0; i < glyphs.Count; i++)
                {
                    // Glyphs not yet touched are read from the source stream now, because each one
                    // must be written in full.
                    LoadGlyph(i);
                    glyphs[i].Save(stream);
                    // Offsets are measured from where this table started in the output stream, not
                    // from the stream's start.
                    curOffset = (int)stream.Position - start;
                    // Multiple by 2 by specification http://developer.apple.com/textfonts/TTRefMan/RM06/Chap6loca.html
                    if (curOffset % 2 == 1)
                    {
                        stream.WriteByte(0);
                        curOffset++;
                    }
                    // Padding keeps every offset even: glyphs of 11 and then 8 bytes give offsets
                    // 0, 12 and 20.
                    newOffsets.Add(curOffset);
                }
                offsets = newOffsets;
            }

            public double Version
            {
                get { return 0; }
            }
        }

    }
