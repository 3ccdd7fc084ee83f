/*
 * Wraps an opened TrueType font together with its character maps, parsed from the cmap table at
 * construction, and uses them to turn a character code under a given platform and encoding into a
 * glyph index for widths, bounds and outlines. Edits to the maps are tracked through cmapsChanged
 * and each map's Modified flag, and UpdateCmapTable folds them back into the cmap table; Save,
 * SaveBytes and WriteScaledFont call it before writing. CreateSubset shrinks the glyph set to
 * requested glyphs plus the composite components they pull in. The other writers re-express the
 * font as a Type 1 font, a CFF font, a Type 42 wrapper or an OpenType font with CFF outlines and
 * rescaled metrics, and SaveTable picks among them by FontKind.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Dalronia.Core;
using GlyphReference = Dalronia.Fonts.CffGlyphRef;
namespace Dalronia.Fonts
{
    /// <summary>
    /// Represents opened external TrueType font
    /// </summary>
    internal class TrueTypeFont : TrueTypeFont2
    {
        /// <summary>
        /// The character maps from the cmap table, one CmapTable per encoding record. Every lookup
        /// by platform and encoding ID scans this list in order and uses the first match. LoadCmaps
        /// and LoadWindowsCmaps attach OnCmapsChanged to its add, set, remove and insert events.
        /// </summary>
        private Dalronia.Core.ObservableList cmaps;
        /// <summary>
        /// Set by OnCmapsChanged when the list itself changes; UpdateCmapTable reads and resets it
        /// to decide, together with each map's own Modified flag, whether the cmap table must be
        /// rebuilt.
        /// </summary>
        private bool cmapsChanged = false;
        /// <summary>
        /// True only after LoadVerticalMetrics found both vmtx and vhea; GetHeight returns 0 while
        /// it is false.
        /// </summary>
        private bool hasVerticalMetrics = false;
        /// <summary>
        /// Makes the vertical-metrics load happen once. It is set before the tables are read, so a
        /// font without them is not probed again on later calls.
        /// </summary>
        private bool verticalMetricsLoaded = false;
        /// <summary>
        /// Parsed vertical metrics, null until LoadVerticalMetrics finds both tables.
        /// </summary>
        private Programs.LocaTable verticalMetrics;
        /// <summary>
        /// Path passed to the file constructor; stays empty for fonts opened from a stream or built
        /// in memory.
        /// </summary>
        private string fileName = "";
        #region Constructors

        /// <summary>
        /// Opens a font from the specified file.
        /// </summary>
        /// <param name="fileName"> Name of the data file that receives the requested resource.</param>
        public TrueTypeFont(System.String fileName)
            : base(fileName)
        {
            // The base constructor runs first, so the cmap table LoadCmaps reads comes from
            // whatever the base loaded from fileName.
            this.fileName = fileName;
            this.LoadCmaps();
        }

        /// <summary>
        /// Opens a font from the specified stream.
        /// </summary>
        /// <param name="stream"> Holds the requested resource.</param>
        public TrueTypeFont(System.IO.Stream stream)
            : base(stream)
        {
            // The stream variant parses every character map, whatever its platform.
            this.LoadCmaps();
        }

        /// <summary>
        /// Opens a font from the specified stream, reading only the Windows character maps.
        /// </summary>
        /// <param name="stream">Holds the requested resource.</param>
        public TrueTypeFont(System.IO.Stream stream, bool isTTCSupported)
            : base(stream)
        {
            // Only platform 3 (Windows) maps are kept here, through LoadWindowsCmaps. If the font
            // has no cmap table, cmaps stays null, unlike LoadCmaps, which leaves an empty list.
            this.LoadWindowsCmaps();
        }

        /// <summary>
        /// Wraps an existing font image and parses every character map it carries.
        /// </summary>
        internal TrueTypeFont(TrueTypeFont3 fontImage)
            : base(fontImage)
        {
            this.LoadCmaps();
        }

        /// <summary>
        /// Initializes a new font with Unicode, Macintosh and Windows character maps.
        /// </summary>
        public TrueTypeFont()
        {
            // Builds a minimal cmap table from scratch: three maps, each sending code 32 to glyph
            // 3, for platform 0 encoding 3 (format 4), platform 1 encoding 0 (format 1) and
            // platform 3 encoding 1 (format 4). The builder serializes them into ms, which then
            // becomes the font's cmap table.
            MemoryStream ms = new MemoryStream();

            CmapBuilder hashCmaps = new CmapBuilder();

            Programs.CmapTable c = new Programs.CmapTable();
            c.Format = 4;
            c.PlatformId = 0;
            c.SpecificId = 3;
            c.SetGlyph(32, 3);

            hashCmaps.AddCmap(c);

            c = new Programs.CmapTable();
            c.Format = 1;
            c.PlatformId = 1;
            c.SpecificId = 0;
            c.SetGlyph(32, 3);

            hashCmaps.AddCmap(c);

            c = new Programs.CmapTable();

            c.Format = 4;
            c.PlatformId = 3;
            c.SpecificId = 1;
            c.SetGlyph(32, 3);

            hashCmaps.AddCmap(c);

            hashCmaps.Save(ms);

            this.Tables.SetTable(ms, "cmap");

            // The list is parsed back from the stored table rather than reusing the CmapTable
            // objects built above, so cmaps holds fresh instances matching what was serialized.
            this.LoadCmaps();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets type of the font.
        /// </summary>
        public override FontKind Kind
        {
            // Reports TrueType2, the kind that SaveTable routes to Save.
            get { return FontKind.TrueType2; }
        }

        /// <summary>
        /// Retrieve the width of the character with the given char code and font encoding.
        /// </summary>
        /// <param name="glyph">Glyph reference.</param>
        public override int MeasureGlyph(GlyphReference glyph)
        {
            // Two addressing modes: a reference whose Kind converts to 0 passes Code straight to
            // the one-argument GetAdvanceWidth, while a ByIndex reference first looks Code up in
            // the map matching its PlatformId and EncodingId. Any other kind yields -1, as does a
            // ByIndex reference whose pair has no map.
            if ((int)(glyph.Kind) == 0) return this.GetAdvanceWidth(glyph.Code);
            if (GlyphReference.GlyphReferenceKind.ByIndex == glyph.Kind)
                return this.GetAdvanceWidth(glyph.Code, glyph.PlatformId, glyph.EncodingId);

            return -1;
        }
        /// <summary>
        /// Gets font bbox.
        /// </summary>
        /// <param name="glyph">Glyph reference.</param>
        /// <param name="rect">Font bbox.</param>
        public override int FillGlyphIds(GlyphReference glyph, int[] rect)
        {
            // Same dispatch as MeasureGlyph but filling rect through GetBounds; the result comes
            // from GetBounds, or is -1 for an unhandled kind or a platform and encoding pair with
            // no map.
            if (GlyphReference.GlyphReferenceKind.ByIndex == glyph.Kind)
                return this.GetBounds(glyph.Code, glyph.PlatformId, glyph.EncodingId, rect);
            if ((int)(glyph.Kind) == 0) return this.GetBounds(glyph.Code, rect);
            return -1;
        }
        /// <summary>
        /// Streams the outline of the referenced glyph into iFunct through DrawGlyph, dispatching
        /// on Kind the same way as MeasureGlyph and returning -1 for kinds it does not handle.
        /// </summary>
        public override int GetGlyphOutline(GlyphReference glyph, CharStringSink iFunct)
        {
            if (GlyphReference.GlyphReferenceKind.ByIndex == glyph.Kind)
                return this.DrawGlyph(glyph.Code, glyph.PlatformId, glyph.EncodingId, iFunct);
            if ((int)(glyph.Kind) == 0) return this.DrawGlyph(glyph.Code, iFunct);
            return -1;
        }

        /// <summary>
        /// Removes the glyph from the font and from all character maps.
        /// </summary>
        public override bool RemoveGlyph(int startIndex)
        {
            // The glyph is removed from the glyph data first, then its index is removed from every
            // map's values, so no map keeps pointing at it. The result is true whatever the base
            // call returns.
            base.RemoveGlyph(startIndex);
            for (int i = 0; i < this.cmaps.Count; i++)
            {
                (this.cmaps[i] as Programs.CmapTable).RemoveValue(startIndex);
            }
            return true;
        }

        /// <summary>
        /// Clears the glyphs and all character maps.
        /// </summary>
        public override bool Clear2()
        {
            // cmaps can be null when LoadWindowsCmaps found no cmap table, hence the check.
            // CreateSubset calls this method, so subsetting empties every character map as well as
            // the glyph data.
            base.Clear2();
            if (null != this.cmaps)
            {
                for (int i = 0; i < this.cmaps.Count; i++)
                {
                    (this.cmaps[i] as Programs.CmapTable).Clear();
                }
            }
            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the advance width of the specified character based on character code and character encoding.
        /// </summary>
        public int GetAdvanceWidth(int charCode, int platformID, int encodingID)
        {
            // Finds the first map whose PlatformId and SpecificId equal the arguments, converts
            // charCode to a glyph index through it and returns that glyph's advance width from the
            // glyph-index overload. For example, (65, 3, 1) in a font whose (3, 1) map sends 65 to
            // glyph 36 returns the advance of glyph 36. With no matching map the result is -1.
            int index, tableCount = this.cmaps.Count;
            Programs.CmapTable m;
            for (index = 0; index < tableCount; index++)
            {
                m = (Programs.CmapTable)cmaps[index];
                if ((platformID == m.PlatformId) && (encodingID == m.SpecificId))
                    return this.GetAdvanceWidth(m.GetGlyphIndex(charCode));
            }
            return -1;
        }

        /// <summary>
        /// Gets height of the specified char.
        /// </summary>
        /// <param name="charCode">Char.</param>
        /// <returns>Height.</returns>
        public int GetHeight(int charCode)
        {
            // Vertical metrics are loaded lazily on the first call. charCode is passed straight to
            // the vertical metrics lookup with no character-map translation, and the entry's
            // Advance is returned; 0 comes back when the font lacks vmtx or vhea.
            if (!this.verticalMetricsLoaded)
                this.LoadVerticalMetrics();
            if (this.hasVerticalMetrics)
                return this.verticalMetrics.Get(charCode).Advance;
            return 0;
        }

        /// <summary> 
        /// Gets the bbox of the specified character based on character code and character encoding.
        /// </summary>
        public int GetBounds(int charCode, int platformID, int encodingID, int[] rect)
        {
            // Resolves charCode through the first map matching the platform and encoding pair,
            // then fills rect with that glyph's bounds through the glyph-index overload; -1 when
            // no map matches.
            int index, tableCount = this.cmaps.Count;
            Programs.CmapTable m;
            for (index = 0; index < tableCount; index++)
            {
                m = (Programs.CmapTable)cmaps[index];
                if ((platformID == m.PlatformId) && (encodingID == m.SpecificId))
                    return this.GetBounds(m.GetGlyphIndex(charCode), rect);
            }
            return -1;
        }
        /// <summary>
        /// Resolves charCode through the first map matching the pair and draws that glyph into
        /// iFunct; -1 when no map matches.
        /// </summary>
        public int DrawGlyph(int charCode, int platformID, int encodingID, CharStringSink iFunct)
        {
            int index, tableCount = this.cmaps.Count;
            Programs.CmapTable m;
            for (index = 0; index < tableCount; index++)
            {
                m = (Programs.CmapTable)cmaps[index];
                if ((platformID == m.PlatformId) && (encodingID == m.SpecificId))
                    return this.DrawGlyph(m.GetGlyphIndex(charCode), iFunct);
            }
            return -1;
        }

        /// <summary>
        /// Height of the glyph mapped from code 120 ('x'): its bounds are fetched and the second
        /// rectangle entry is subtracted from the fourth.
        /// </summary>
        public int XHeight
        {
            get
            {
                int index, tableCount = this.cmaps.Count;
                Programs.CmapTable m;
                // Holds a glyph index, not a character code; -1 means neither the (3, 1) nor the
                // (1, 0) map was found.
                int charCode = -1;
                // Both the (3, 1) and (1, 0) maps are checked on every pass and nothing breaks
                // out, so when both exist, whichever comes later in the list decides the glyph.
                for (index = 0; index < tableCount; index++)
                {
                    m = (Programs.CmapTable)cmaps[index];
                    if (m.PlatformId == 3 && m.SpecificId == 1)
                    {
                        charCode = m.GetGlyphIndex(120);
                    }
                    if (m.PlatformId == 1 && m.SpecificId == 0)
                    {
                        charCode = m.GetGlyphIndex(120);
                    }
                }
                // With no matching map the property reports 0 rather than measuring anything.
                if (charCode != -1)
                {
                    int[] rect = new int[4];
                    this.GetBounds(charCode, rect);

                    return rect[3] - rect[1];
                }
                return 0;
            }
        }

        /// <summary>
        /// Reads the glyph for code 120 directly from the raw loca and glyf tables instead of
        /// through parsed glyphs. As in XHeight, the last map matching the pair in list order wins,
        /// and 0 is returned when none matches.
        /// </summary>
        public int GetGlyphDataSize(int platformID, int encodingID)
        {
            int index, tableCount = this.cmaps.Count;
            Programs.CmapTable m;
            int charCode = -1;
            for (index = 0; index < tableCount; index++)
            {
                m = (Programs.CmapTable)cmaps[index];
                if ((platformID == m.PlatformId) && (encodingID == m.SpecificId))
                {
                    charCode = m.GetGlyphIndex(120);
                }
            }
            if (charCode == -1)
            {
                return 0;
            }

            int fontHeight;

            // fontHeight starts as the glyf table's offset and gets the glyph's loca offset added,
            // so it ends as the absolute position of the glyph record in the base stream.
            int locStart = this.Tables.FindTableOffset("loca");
            fontHeight = this.Tables.FindTableOffset("glyf");

            // The long format stores 32-bit byte offsets; the short format stores 16-bit values
            // counted in two-byte units, hence the doubling. Example: a short entry of 0x0120
            // means byte 0x240 into glyf.
            if (this.LongLocaFormat == 1)
            {
                this.Tables.BaseStream.Position = locStart + charCode * 4;
                fontHeight += (int)StreamReader.ReadUInt32(this.Tables.BaseStream);
            }
            else
            {
                this.Tables.BaseStream.Position = locStart + charCode * 2;
                fontHeight += (int)StreamReader.ReadUInt16(this.Tables.BaseStream) * 2;
            }
            // The signed 16-bit values at glyph offsets 4 and 8 are read and the first is
            // subtracted from the second. In the TrueType glyph header those offsets hold yMin and
            // yMax, so the result is the glyph's vertical extent, whatever the local names say.
            // The shared BaseStream position is left moved.
            this.Tables.BaseStream.Position = fontHeight + 4;
            int xmin;
            xmin = (int)StreamReader.ReadInt16(this.Tables.BaseStream);
            this.Tables.BaseStream.Position = fontHeight + 8;
            int xmax;
            xmax = (int)StreamReader.ReadInt16(this.Tables.BaseStream);
            return xmax - xmin;
        }
        /// <summary>
        /// Exposes the live cmaps list itself, not a copy, so maps added through it, as
        /// TryGetCompactStream does, land in the list that UpdateCmapTable serializes.
        /// </summary>
        public System.Collections.ArrayList Subtables
        {
            get
            {
                return this.cmaps;
            }
        }

        /// <summary>
        /// Reduces the font to the specified glyphs and the composite components they use.
        /// </summary>
        /// <param name="glyphIndexes">Maps glyph indexes to their one-based positions in the subset.</param>
        /// <returns>A random six-letter subset tag.</returns>
        public string CreateSubset(Hashtable glyphIndexes)
        {
            // Subsetting runs in stages: the requested glyphs are copied in position order after
            // glyph 0, composite glyphs are scanned repeatedly until no new component turns up,
            // newly found components are appended, and component references are renumbered before
            // the font is rebuilt from the collected glyphs and metrics.
            int glyphCount = this.GlyphCount;
            int metricCount = this.MetricCount;
            int locaFormat = this.LongLocaFormat;

            // Per-glyph flags indexed by original glyph index: used marks every glyph the subset
            // needs, saved marks those already copied into glyphs, and pending marks those whose
            // composite components still have to be scanned.
            byte[] used = new byte[glyphCount];
            byte[] pending = new byte[glyphCount];
            byte[] saved = new byte[glyphCount];

            int position = 0;

            ArrayList glyphs = new ArrayList();
            ArrayList metrics = new ArrayList();
            // Maps an original glyph index to its position in the subset; glyphs outside the
            // subset keep the default 0.
            int[] newIndexes = new int[glyphCount];

            // Glyph 0 always stays first, whether or not it was requested, so positions for the
            // requested glyphs start at 1.
            used[0] = 1;
            saved[0] = 1;
            pending[0] = 1;

            glyphs.Add(this.ReadGlyph(0, locaFormat));
            metrics.Add(this.GetHorizontalMetric(0, metricCount));
            newIndexes[0] = position;

            position++; // index 0 is the .notdef glyph

            // The Hashtable maps glyph index to one-based position, so positions is filled by
            // position. For example {5: 1, 9: 2} gives positions [5, 9], and later newIndexes[5] =
            // 1 and newIndexes[9] = 2. A value outside 1..Count, or a glyph index not below
            // GlyphCount, throws IndexOutOfRangeException; if two keys share a position the slot
            // is overwritten and an unfilled slot stays 0, copying glyph 0 again.
            int[] positions = new int[glyphIndexes.Count];
            foreach (int k in glyphIndexes.Keys)
            {
                positions[(int)glyphIndexes[k] - 1] = k;
            }

            int glyphIndex;
            for (int i = 0; i < positions.Length; i++)
            {
                glyphIndex = positions[i];
                used[glyphIndex] = 1;
                saved[glyphIndex] = 1;
                pending[glyphIndex] = 1;

                glyphs.Add(this.ReadGlyph(glyphIndex, locaFormat));
                metrics.Add(this.GetHorizontalMetric(glyphIndex, metricCount));
                newIndexes[glyphIndex] = position;
                position++;
            }

            // The raw loca and glyf tables are scanned here only for component indexes and flags;
            // the glyphs themselves were already read with ReadGlyph. Both tables must exist, and
            // glyf is checked first.
            Stream loca = this.Tables.LoadTable("loca");
            Stream glyf = this.Tables.LoadTable("glyf");
            if (glyf == null)
            {
                throw new Exception("Required table 'glyf' is missing in TrueType font.");
            }
            if (loca == null)
            {
                throw new Exception("Required table 'loca' is missing in TrueType font.");
            }

            // Fixed-point loop: each pass visits every pending glyph once and clears its flag. A
            // component seen for the first time is marked pending and used and forces another
            // pass, so nested composites are followed to any depth. A component already used is
            // not queued again, which ends the loop even when composites share parts.
            bool done = false;
            while (!done)
            {
                done = true;
                for (glyphIndex = 0; glyphIndex < glyphCount; glyphIndex++)
                {
                    if (pending[glyphIndex] == 0) continue;

                    // Finds where the glyph starts in glyf: a 32-bit loca entry is the byte offset
                    // itself, a 16-bit entry is doubled. Example: entry 0x0040 in short format
                    // gives offset 0x80.
                    if (locaFormat != 0)
                    {
                        loca.Position = glyphIndex * 4;
                        glyf.Position = (int)StreamReader.ReadUInt32(loca);
                    }
                    else
                    {
                        loca.Position = glyphIndex * 2;
                        glyf.Position = (int)(StreamReader.ReadUInt16(loca) * 2u);
                    }

                    // A first 16-bit value of -1 marks a composite glyph here; any other value
                    // leaves the glyph unscanned. Skipping 8 bytes passes the rest of the glyph
                    // header and leaves the stream on the first component record.
                    if (StreamReader.ReadInt16(glyf) == -1)
                    {
                        glyf.Position += 8;
                        int flags;
                        do
                        {
                            flags = (int)StreamReader.ReadUInt16(glyf);

                            // Component indexes at or above GlyphCount are not marked; the
                            // renumbering step later turns such references into 0.
                            int component = (int)StreamReader.ReadUInt16(glyf);
                            if (component < glyphCount)
                            {
                                if (used[component] == 0)
                                {
                                    done = false;
                                    pending[component] = 1;
                                }
                                used[component] = 1;
                            }
                            // Bytes left in this component record after flags and index: 2, or 4
                            // when bit 0x0001 is set, plus 2, 4 or 8 of scale data selected by
                            // 0x0008, 0x0040 or 0x0080, tested in that order. Example: flags
                            // 0x0021 skip 4 bytes; flags 0x0048 skip 2 + 2 = 4, since 0x0008 is
                            // tested first. Records are read while 0x0020 stays set.
                            int skip = 2 + 2 * (flags & 0x01);

                            if ((flags & 0x0008) != 0)
                            {
                                skip += 2;
                            }
                            else if ((flags & 0x0040) != 0)
                            {
                                skip += 4;
                            }
                            else if ((flags & 0x0080) != 0)
                            {
                                skip += 8;
                            }
                            glyf.Seek(skip, SeekOrigin.Current);
                        }
                        while ((flags & 0x0020) != 0);
                    }
                    pending[glyphIndex] = 0;
                }
            }

            // Components found by the closure and not yet copied are appended in ascending
            // original index after the requested glyphs. With the {5: 1, 9: 2} request, if glyph 9
            // is built from glyphs 3 and 12, glyph 3 gets position 3 and glyph 12 position 4.
            for (glyphIndex = 0; glyphIndex < glyphCount; glyphIndex++)
            {
                if (used[glyphIndex] != 0 && saved[glyphIndex] == 0)
                {
                    glyphs.Add(this.ReadGlyph(glyphIndex, locaFormat));
                    newIndexes[glyphIndex] = position;
                    metrics.Add(this.GetHorizontalMetric(glyphIndex, metricCount));
                    position++;
                }
            }

            // Composite glyph objects still carry original component indexes; they are rewritten
            // to subset positions here, once every position is known. Out-of-range references
            // become 0.
            for (int i = 0; i < glyphs.Count; i++)
            {
                if ((glyphs[i] as Programs.Glyph).IsComposite)
                {
                    Programs.CompositeGlyph composite = glyphs[i] as Programs.CompositeGlyph;
                    for (int j = 0; j < composite.Components.Count; j++)
                    {
                        GlyphComponent component = composite.Components[j] as GlyphComponent;
                        if (component.GlyphIndex >= 0 && component.GlyphIndex < newIndexes.Length)
                        {
                            component.GlyphIndex = newIndexes[component.GlyphIndex];
                        }
                        else
                        {
                            component.GlyphIndex = 0;
                        }
                    }
                }
            }

            // The glyph-name table is cleared and Clear2 empties the glyph data and every
            // character map; the collected glyphs are then appended in subset order, so glyph i of
            // the result is glyphs[i] with the advance and side bearing from metrics[i]. Character
            // maps come out empty.
            Programs.PostTable post = this.UnnamedGlyphNames;
            post.Clear();
            this.Clear2();
            for (int i = 0; i < glyphs.Count; i++)
            {
                this.AppendGlyph((Programs.Glyph)glyphs[i], ((HorizontalMetric)metrics[i]).Advance, ((HorizontalMetric)metrics[i]).SideBearing);
            }

            // Six letters, each 'A' plus a value from random.Next(25); a new Random is created on
            // each call.
            Random random = new Random();
            char[] tag = new char[6];
            for (int i = 0; i < 6; i++)
            {
                tag[i] = (char)('A' + random.Next(25));
            }
            return new string(tag);
        }

        /// <summary>
        /// Creates a character map for the new platform and encoding from the map of the given platform and encoding.
        /// </summary>
        public Programs.CmapTable AddSubtable(int platformId, int specificId, int newPlatformId, int newSpecificId)
        {
            // Looks up the source map and, in the same loop, rejects a target pair that already
            // exists, even when it appears after the source. If no map matches the source pair,
            // source stays null and the first access to it throws. The new map is returned without
            // being added to cmaps; the caller decides that.
            Programs.CmapTable source = null;
            for (int index = 0; index < this.cmaps.Count; index++)
            {
                if ((this.cmaps[index] as Programs.CmapTable).PlatformId == platformId && (this.cmaps[index] as Programs.CmapTable).SpecificId == specificId)
                {
                    source = this.cmaps[index] as Programs.CmapTable;
                }
                if ((this.cmaps[index] as Programs.CmapTable).PlatformId == newPlatformId && (this.cmaps[index] as Programs.CmapTable).SpecificId == newSpecificId)
                {
                    throw new Exception("This encoding already exist.");
                }
            }

            Programs.CmapTable target = new Programs.CmapTable();
            target.PlatformId = newPlatformId;
            target.SpecificId = newSpecificId;

            int glyphIndex = 0;
            int code = 0;
            int lastCode = 0;

            // Every branch that builds a map returns it. A branch that falls through to break ends
            // in the "not supported" exception at the bottom, for example a Unicode target built
            // from a platform 2 source.
            switch (newPlatformId)
            {
                case 0:
                    if (newSpecificId >= 0 && newSpecificId <= 3)
                    {
                        // Codes are copied one to one. The do-while walks from FirstKey with
                        // NextKey until the returned code is no longer below LastKey, and the last
                        // key is set after the loop. With keys 32, 65 and 66, the loop sets 32 and
                        // 65, NextKey then gives 66, the loop ends and 66 is set afterwards.
                        if (source.PlatformId == 0 || source.PlatformId == 3)
                        {
                            lastCode = source.LastKey(ref glyphIndex);
                            code = source.FirstKey(ref glyphIndex);
                            do
                            {
                                target.SetGlyph(code, glyphIndex);
                                code = source.NextKey(code, ref glyphIndex);
                            } while (code < lastCode);
                            target.SetGlyph(code, glyphIndex);
                            return target;
                        }
                        // Mac Roman codes are translated to Unicode through MacRomanUnicodes,
                        // indexed by the Mac code, so each source code must lie within that table.
                        if (source.PlatformId == 1 && source.SpecificId == 0)
                        {
                            lastCode = source.LastKey(ref glyphIndex);
                            code = source.FirstKey(ref glyphIndex);
                            do
                            {
                                target.SetGlyph(StandardStrings.MacRomanUnicodes[code], glyphIndex);
                                code = source.NextKey(code, ref glyphIndex);
                            } while (code < lastCode);
                            target.SetGlyph(StandardStrings.MacRomanUnicodes[code], glyphIndex);
                            return target;
                        }
                        if (source.PlatformId == 1 && source.SpecificId != 0)
                        {
                            throw new Exception("Only ROMAN Script of Macintosh encoding is supported.");
                        }
                    }
                    else
                    {
                        // An out-of-range Unicode encoding ID is reported as warning 277 and
                        // yields null instead of throwing, unlike the other unsupported cases.
                        WarningHandler.Instance().RaiseWarning(277, "This platformID and specificID assign incorrect.", false);
                        return null;
                    }
                    break;

                case 1:
                    if (newSpecificId == 0)
                    {
                        // For a Macintosh target the 256 Mac codes are filled by looking up each
                        // code's Unicode value in the source. The table comes from the font name:
                        // exactly "SYMBOL" in any case uses SymbolUnicodes, a name containing
                        // "DINGBATS" uses DingbatsUnicodes, anything else MacRomanUnicodes. Codes
                        // whose glyph index is 0 or less stay unmapped.
                        if (source.PlatformId == 0 || (source.PlatformId == 3 && source.SpecificId == 1))
                        {
                            if (this.FontName.ToUpper() == "SYMBOL")
                            {
                                for (int macCode = 0; macCode < 256; macCode++)
                                {
                                    code = StandardStrings.SymbolUnicodes[macCode];
                                    glyphIndex = source.GetGlyphIndex(code);
                                    if (glyphIndex > 0)
                                    {
                                        target.SetGlyph(macCode, glyphIndex);
                                    }
                                }
                            }
                            else if (this.FontName.ToUpper().IndexOf("DINGBATS") != -1)
                            {
                                for (int macCode = 0; macCode < 256; macCode++)
                                {
                                    code = StandardStrings.DingbatsUnicodes[macCode];
                                    glyphIndex = source.GetGlyphIndex(code);
                                    if (glyphIndex > 0)
                                    {
                                        target.SetGlyph(macCode, glyphIndex);
                                    }
                                }
                            }
                            else
                            {
                                for (int macCode = 0; macCode < 256; macCode++)
                                {
                                    code = StandardStrings.MacRomanUnicodes[macCode];
                                    glyphIndex = source.GetGlyphIndex(code);
                                    if (glyphIndex > 0)
                                    {
                                        target.SetGlyph(macCode, glyphIndex);
                                    }
                                }
                            }
                            return target;
                        }
                        // A (3, 0) source keeps its glyphs at 0xF000 to 0xF0FF. For Symbol or
                        // Dingbats fonts the Mac code is the offset from 0xF000, so 0xF041 becomes
                        // code 0x41. Other fonts translate each offset through SymbolUnicodes and
                        // take the first Mac code from 1 upward whose MacRomanUnicodes entry
                        // equals that value; offsets with no such code are dropped.
                        if (source.PlatformId == 3 && source.SpecificId == 0)
                        {
                            if (this.FontName.ToUpper() == "SYMBOL" || this.FontName.ToUpper().IndexOf("DINGBATS") != -1)
                            {
                                for (int unicode = 0xF000; unicode < 0xF100; unicode++)
                                {
                                    glyphIndex = source.GetGlyphIndex(unicode);
                                    if (glyphIndex > 0)
                                    {
                                        target.SetGlyph(unicode - 0xF000, glyphIndex);
                                    }
                                }
                            }
                            else
                            {
                                for (int unicode = 0xF000; unicode < 0xF100; unicode++)
                                {
                                    code = StandardStrings.SymbolUnicodes[unicode - 0xF000];
                                    glyphIndex = source.GetGlyphIndex(unicode);
                                    if (glyphIndex > 0)
                                    {
                                        for (int macCode = 1; macCode < 256; macCode++)
                                        {
                                            if (StandardStrings.MacRomanUnicodes[macCode] == code)
                                            {
                                                target.SetGlyph(macCode, glyphIndex);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            return target;
                        }
                        if (source.PlatformId == 1 && source.SpecificId != 0)
                        {
                            throw new Exception("Only ROMAN Script of Macintosh encoding is supported.");
                        }
                    }
                    else
                    {
                        // Any Macintosh encoding other than 0 is refused.
                        throw new Exception("Only ROMAN Script of Macintosh encoding is supported.");
                    }
                    break;

                case 3:
                    switch (newSpecificId)
                    {
                        case 0:
                            // A (3, 0) target receives only the 0xF000 to 0xF0FF range, copied at
                            // the same codes from a Unicode or (3, 1) source; glyphs outside that
                            // range are not carried over.
                            if (source.PlatformId == 0 || (source.PlatformId == 3 && source.SpecificId == 1))
                            {
                                for (int unicode = 0xF000; unicode < 0xF100; unicode++)
                                {
                                    glyphIndex = source.GetGlyphIndex(unicode);
                                    if (glyphIndex > 0)
                                    {
                                        target.SetGlyph(unicode, glyphIndex);
                                    }
                                }
                                return target;
                            }
                            // From Mac Roman, Symbol and Dingbats fonts map Mac code n to 0xF000 +
                            // n. Other fonts map each offset through SymbolUnicodes, search
                            // MacRomanUnicodes from 1 upward for a Mac code with that value and
                            // copy that code's glyph; the search stops at the first match even
                            // when its glyph index is 0 or less.
                            if (source.PlatformId == 1 && source.SpecificId == 0)
                            {
                                if (this.FontName.ToUpper() == "SYMBOL" || this.FontName.ToUpper().IndexOf("DINGBATS") != -1)
                                {
                                    for (int unicode = 0xF000; unicode < 0xF100; unicode++)
                                    {
                                        glyphIndex = source.GetGlyphIndex(unicode - 0xF000);
                                        if (glyphIndex > 0)
                                        {
                                            target.SetGlyph(unicode, glyphIndex);
                                        }
                                    }
                                    return target;
                                }
                                for (int unicode = 0xF000; unicode < 0xF100; unicode++)
                                {
                                    code = StandardStrings.SymbolUnicodes[unicode - 0xF000];
                                    for (int macCode = 1; macCode < 256; macCode++)
                                    {
                                        if (StandardStrings.MacRomanUnicodes[macCode] == code)
                                        {
                                            glyphIndex = source.GetGlyphIndex(macCode);
                                            if (glyphIndex <= 0)
                                            {
                                                break;
                                            }
                                            target.SetGlyph(unicode, glyphIndex);
                                            break;
                                        }
                                    }
                                }
                                return target;
                            }
                            if (source.PlatformId == 1 && source.SpecificId != 0)
                            {
                                throw new Exception("Only ROMAN Script of Macintosh encoding is supported.");
                            }
                            break;

                        // A (3, 1) target copies a platform 0 source code for code, translates a
                        // Mac Roman source with the table chosen from the font name as for
                        // Macintosh targets, and translates a (3, 0) source's 0xF000 to 0xF0FF
                        // codes through SymbolUnicodes, so 0xF041 is stored under
                        // SymbolUnicodes[0x41].
                        case 1:
                            if (source.PlatformId == 0)
                            {
                                lastCode = source.LastKey(ref glyphIndex);
                                code = source.FirstKey(ref glyphIndex);
                                do
                                {
                                    target.SetGlyph(code, glyphIndex);
                                    code = source.NextKey(code, ref glyphIndex);
                                } while (code < lastCode);
                                target.SetGlyph(code, glyphIndex);
                                return target;
                            }
                            if (source.PlatformId == 1 && source.SpecificId == 0)
                            {
                                if (this.FontName.ToUpper() == "SYMBOL")
                                {
                                    lastCode = source.LastKey(ref glyphIndex);
                                    code = source.FirstKey(ref glyphIndex);
                                    do
                                    {
                                        target.SetGlyph(StandardStrings.SymbolUnicodes[code], glyphIndex);
                                        code = source.NextKey(code, ref glyphIndex);
                                    } while (code < lastCode);
                                    target.SetGlyph(StandardStrings.SymbolUnicodes[code], glyphIndex);
                                }
                                else if (this.FontName.ToUpper().IndexOf("DINGBATS") != -1)
                                {
                                    lastCode = source.LastKey(ref glyphIndex);
                                    code = source.FirstKey(ref glyphIndex);
                                    do
                                    {
                                        target.SetGlyph(StandardStrings.DingbatsUnicodes[code], glyphIndex);
                                        code = source.NextKey(code, ref glyphIndex);
                                    } while (code < lastCode);
                                    target.SetGlyph(StandardStrings.DingbatsUnicodes[code], glyphIndex);
                                }
                                else
                                {
                                    lastCode = source.LastKey(ref glyphIndex);
                                    code = source.FirstKey(ref glyphIndex);
                                    do
                                    {
                                        target.SetGlyph(StandardStrings.MacRomanUnicodes[code], glyphIndex);
                                        code = source.NextKey(code, ref glyphIndex);
                                    } while (code < lastCode);
                                    target.SetGlyph(StandardStrings.MacRomanUnicodes[code], glyphIndex);
                                }
                                return target;
                            }
                            if (source.PlatformId == 3 && source.SpecificId == 0)
                            {
                                for (int unicode = 0xF000; unicode < 0xF100; unicode++)
                                {
                                    code = StandardStrings.SymbolUnicodes[unicode - 0xF000];
                                    glyphIndex = source.GetGlyphIndex(unicode);
                                    if (glyphIndex > 0)
                                    {
                                        target.SetGlyph(code, glyphIndex);
                                    }
                                }
                                return target;
                            }
                            if (source.PlatformId == 1 && source.SpecificId != 0)
                            {
                                throw new Exception("Only ROMAN Script of Macintosh encoding is supported.");
                            }
                            break;
                    }
                    break;
            }
            // Reached for every platform other than 0, 1 and 3, and for every handled platform
            // whose source combination was not covered above.
            throw new Exception("This encoding is not supported.");
        }

        /// <summary>
        /// Saves the font to the specified file.
        /// </summary>
        /// <param name="fileName">Name of the file to create.</param>
        public int Save(string fileName)
        {
            // The four bytes {0, 1, 0, 0} are handed to the writer as its header value; slope is
            // only an alias. The cmap table is rebuilt first so edits to cmaps reach the file. An
            // existing file is overwritten, and the result is 1 whenever no exception occurs.
            byte[] slope;
            byte[] offsetSubTables = new byte[] { 0, 1, 0, 0 };
            slope = offsetSubTables;

            this.UpdateCmapTable();

            FileStream file = new FileStream(fileName, FileMode.Create);
            file.SetLength(0);

            this.Tables.WriteFontOrdered(file, slope);
            file.Close();

            return 1;
        }

        /// <summary>
        /// Saves a font.
        /// </summary>
        /// <param name="stream">Stream where font should be writed.</param>
        public int Save(Stream stream)
        {
            // Same as the file overload but into the caller's stream, which is not closed here.
            byte[] slope;
            byte[] offsetSubTables = new byte[] { 0, 1, 0, 0 };
            slope = offsetSubTables;

            this.UpdateCmapTable();
            this.Tables.WriteFontOrdered(stream, slope);

            return 1;
        }

        /// <summary>
        /// Writes through WriteMinimalFont after WriteTables. Unlike Save it does not call
        /// UpdateCmapTable, so the cmap table is not rebuilt from cmaps here.
        /// </summary>
        public void WriteToStream(Stream Stream)
        {
            byte[] slope;
            byte[] offsetSubTables = new byte[] { 0, 1, 0, 0 };
            slope = offsetSubTables;

            this.WriteTables();
            this.Tables.WriteMinimalFont(Stream, slope);
        }

        /// <summary>
        /// Makes sure the font has a Windows character map and Windows name records and hands back
        /// a stream holding it. The result is true exactly when subsetStream is a freshly saved
        /// MemoryStream; false means either there are no maps, with subsetStream untouched, or the
        /// original DataStream was handed back.
        /// </summary>
        public bool TryGetCompactStream(ref Stream subsetStream)
        {
            if (this.Subtables == null || this.Subtables.Count == 0)
            {
                return false;
            }
            // int.MinValue marks that no source map has been chosen yet.
            int platformID = int.MinValue;
            int encodingID = int.MinValue;
            bool hasNewCMap = false;

            foreach (Programs.CmapTable cmap in this.Subtables)
            {
                if (cmap != null)
                {
                    if (cmap.PlatformId == 3 && cmap.SpecificId == 1)
                    {
                        hasNewCMap = true;
                        break;
                    }
                    else if (cmap.PlatformId == 3 && cmap.SpecificId == 0)
                    {
                        hasNewCMap = true;
                        break;
                    }
                    // Source preference: once (0, 3) is picked it is kept; (1, 0) replaces any
                    // earlier pick other than (0, 3); any other map is taken only when nothing was
                    // picked. For example maps (0, 4) then (1, 0) end with (1, 0), while (0, 3)
                    // then (1, 0) keep (0, 3).
                    if (platformID != 0 || encodingID != 3)
                    {
                        if (cmap.PlatformId == 0 && cmap.SpecificId == 3)
                        {
                            platformID = 0;
                            encodingID = 3;
                        }
                        else if (cmap.PlatformId == 1 && cmap.SpecificId == 0)
                        {
                            platformID = 1;
                            encodingID = 0;
                        }
                        else if (platformID == int.MinValue && encodingID == int.MinValue)
                        {
                            platformID = cmap.PlatformId;
                            encodingID = cmap.SpecificId;
                        }
                    }
                }
            }
            // hasNewCMap is true when a (3, 1) or (3, 0) map is already present. Without one, a
            // (3, 1) map is built from the chosen source and added; AddSubtable throws if that
            // source is neither platform 0 nor the Mac Roman map.
            if (!hasNewCMap)
            {
                Programs.CmapTable newCMap = this.AddSubtable(platformID, encodingID, 3, 1);
                this.Subtables.Add(newCMap);
            }

            bool nameUpdated = false;
            NameTable name = new NameTable(this.GetTable("name"));

            // For each name ID 0 to 19 that FindRecordIndex, called with 7 and platform 3,
            // encoding 1, language 1033, does not find, the value is copied from a record found
            // with 3 and the Macintosh ids or, failing that, with 0 and zero ids, and added as a
            // (3, 1, 1033) record. IDs with no value anywhere get nothing. The ids are passed by
            // ref and never reset, so whatever FindRecordIndex writes back carries into the next
            // name ID.
            int anyPlatformId = 0;
            int anyEncodingId = 0;
            int anyLanguageId = 0;
            int index = 0;
            int lid = 1033;
            int pid = 3;
            int eid = 1;
            int macPlatformId = 1;
            int macEncodingId = 0;
            for (int nameID = 0; nameID <= 19; nameID++)
            {
                if ((index = name.FindRecordIndex(nameID, 7, ref pid, ref eid, ref lid)) == -1)
                {
                    string value = "";
                    if ((index = name.FindRecordIndex(nameID, 3, ref macPlatformId, ref macEncodingId, ref anyLanguageId)) != -1)
                    {
                        value = name.GetValue(index);
                    }
                    else if ((index = name.FindRecordIndex(nameID, 0, ref anyPlatformId, ref anyEncodingId, ref anyLanguageId)) != -1)
                    {
                        value = name.GetValue(index);
                    }
                    if (value.Length != 0)
                    {
                        nameUpdated = true;
                        NameRecord r = new NameRecord();
                        r.PlatformId = 3;
                        r.EncodingId = 1;
                        r.LanguageId = 1033;
                        r.NameIdentifier = nameID;
                        r.value = value;
                        name.AddRecord(r);
                    }
                }
            }
            // The name table is reserialized only when a record was added.
            if (nameUpdated)
            {
                MemoryStream ms = new MemoryStream();
                name.Save(ms);
                this.WriteTable(ms, "name");
            }

            // Any change means saving the whole font into memory, and Save rebuilds the cmap table
            // first; with no change the original DataStream is returned as is. Rewinding lets the
            // caller read from the start.
            if (!hasNewCMap || nameUpdated)
            {
                Stream result = new MemoryStream();
                this.Save(result);
                subsetStream = result;
            }
            else
            {
                subsetStream = this.DataStream;
            }
            if (subsetStream.CanSeek)
            {
                subsetStream.Position = 0;
            }
            if (hasNewCMap)
            {
                return nameUpdated;
            }
            return true;
        }

        /// <summary>
        /// Writes the font with a Windows Unicode character map.
        /// </summary>
        /// <param name="stream">Stream where font should be writed.</param>
        public int SaveBytes(Stream stream)
        {
            // Returns 0 for a null or read-only stream without touching the font.
            if (stream == null || !stream.CanWrite)
            {
                return 0;
            }
            // The cmap table is rebuilt before TryGetCompactStream, which may add a (3, 1) map and
            // save again. When it returns false, including when it handed back the untouched
            // DataStream, the tables are written fresh; otherwise the saved stream is copied from
            // its start in 4096-byte chunks.
            this.UpdateCmapTable();

            Stream data = null;
            if (!this.TryGetCompactStream(ref data) || data == null)
            {
                byte[] slope = new byte[] { 0, 1, 0, 0 };
                this.Tables.WriteFontOrdered(stream, slope);
            }
            else
            {
                byte[] buffer = new byte[4096];
                int read;
                while ((read = data.Read(buffer, 0, buffer.Length)) != 0)
                {
                    stream.Write(buffer, 0, read);
                }
            }
            // The output is rewound when possible; the result is 1 on both writing paths.
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            return 1;
        }

        /// <summary>
        /// Writes the font as a Type 1 font.
        /// </summary>
        /// <param name="stream">Stream where font should be writed.</param>
        /// <param name="format">Output format.</param>
        /// <param name="allGlyphs">Whether all glyphs or only the encoded ones are written.</param>
        public int WriteCffFont(Stream stream, Programs.Type1Font.SaveFormat format, bool allGlyphs)
        {
            // Builds a Type 1 font dictionary from the TrueType data: an encoding from one
            // character map and the post names, FontInfo from OS/2, head, name and post, fixed
            // private values, and one encrypted charstring per glyph drawn through
            // CharStringWriter. Type1Font then serializes it in the requested format.
            this.WriteTables();

            DictionaryValue fontDict = new DictionaryValue();
            DictionaryValue fontInfo = new DictionaryValue();
            ArrayValue encoding = new ArrayValue();

            // Map preference for the 256-code encoding: the (1, 0) map, else the first (3, 0) or
            // (3, 1) map, else the first map of any kind. cmap is set back to null after each
            // miss, so a loop that finishes without a match leaves null, and the enumerator is
            // reset between the two searches.
            Programs.CmapTable cmap = null;
            IEnumerator enm = this.cmaps.GetEnumerator();
            while (enm.MoveNext())
            {
                cmap = enm.Current as Programs.CmapTable;
                if (cmap.PlatformId == 1 && cmap.SpecificId == 0)
                {
                    break;
                }
                cmap = null;
            }
            if (cmap == null)
            {
                enm.Reset();
                while (enm.MoveNext())
                {
                    cmap = enm.Current as Programs.CmapTable;
                    if (cmap.PlatformId == 3 && (cmap.SpecificId == 0 || cmap.SpecificId == 1))
                    {
                        break;
                    }
                    cmap = null;
                }
            }
            // If neither preferred map exists the first map is used; an empty list makes this
            // index throw ArgumentOutOfRangeException.
            if (cmap == null)
            {
                cmap = this.cmaps[0] as Programs.CmapTable;
            }

            // The encoding always has 256 names: .notdef for code 0, then the post name of the
            // glyph each code 1 to 255 maps to. When post has no ".notdef" name, glyph 0 is still
            // written as ".notdef", so codes mapped to glyph 0 keep that name.
            Programs.PostTable post = new Programs.PostTable(this.GetTable("post"));
            encoding.Add(new NameValue(".notdef"));
            NameValue glyphName;
            bool noNotdef = false;
            if (post.IndexOfName(".notdef") == -1)
            {
                noNotdef = true;
            }
            int glyphIndex;
            for (int code = 1; code < 256; code++)
            {
                glyphIndex = cmap.GetGlyphIndex(code);
                if (noNotdef && glyphIndex == 0)
                {
                    glyphName = new NameValue(".notdef");
                }
                else
                {
                    glyphName = new NameValue(post.GetName(glyphIndex));
                }
                glyphName.Literal = true;
                encoding.Add(glyphName);
            }
            fontDict[PostScriptKeywords.EncodingKey] = encoding;

            int platformId = cmap.PlatformId;
            int encodingId = cmap.SpecificId;
            int languageId = 0;
            int index;

            // The weight class is read as a big-endian 16-bit value at byte 4 of OS/2, defaulting
            // to 400. Without OS/2, the 16-bit value at byte 44 of head is checked instead and bit
            // 0 set gives 700. The value feeds both the Weight string and ForceBold (600 or more).
            Stream table = this.GetTable("OS/2");
            int weightClass = 400;
            if (table != null)
            {
                table.Seek(4, SeekOrigin.Begin);
                byte[] buffer = new byte[2];
                table.Read(buffer, 0, 2);
                weightClass = buffer[0] << 8 | buffer[1];
            }
            else
            {
                table = this.GetTable("head");
                if (table != null)
                {
                    table.Seek(44, SeekOrigin.Begin);
                    byte[] buffer = new byte[2];
                    table.Read(buffer, 0, 2);
                    if (((buffer[0] << 8 | buffer[1]) & 1) != 0)
                    {
                        weightClass = 700;
                    }
                }
            }
            // Only exactly 400 and 500 give Normal and Medium; 300 or less gives Light and every
            // other value Bold, so 700 gives Bold.
            string weight = "Normal";
            if (weightClass <= 300)
            {
                weight = "Light";
            }
            else if (weightClass == 400)
            {
                weight = "Normal";
            }
            else if (weightClass == 500)
            {
                weight = "Medium";
            }
            else
            {
                weight = "Bold";
            }
            fontInfo[PostScriptKeywords.Weight] = new StringValue(weight);

            NameTable name = new NameTable(this.GetTable("name"));
            if ((index = name.FindRecordIndex(5, 3, ref platformId, ref encodingId, ref languageId)) != -1)
            {
                fontInfo[PostScriptKeywords.Version] = new StringValue(name.GetValue(index));
            }
            if ((index = name.FindRecordIndex(10, 3, ref platformId, ref encodingId, ref languageId)) != -1)
            {
                fontInfo[PostScriptKeywords.Notice] = new StringValue(name.GetValue(index));
            }
            if ((index = name.FindRecordIndex(0, 3, ref platformId, ref encodingId, ref languageId)) != -1)
            {
                fontInfo[PostScriptKeywords.Copyright] = new StringValue(name.GetValue(index));
            }
            if ((index = name.FindRecordIndex(4, 3, ref platformId, ref encodingId, ref languageId)) != -1)
            {
                fontInfo[PostScriptKeywords.FullName] = new StringValue(name.GetValue(index));
            }
            if ((index = name.FindRecordIndex(1, 3, ref platformId, ref encodingId, ref languageId)) != -1)
            {
                fontInfo[PostScriptKeywords.FamilyName] = new StringValue(name.GetValue(index));
            }
            fontInfo[PostScriptKeywords.ItalicAngle] = new RealValue(post.ItalicAngle);
            fontInfo[PostScriptKeywords.IsFixedPitch] = new BooleanValue(post.FixedPitch != 0);
            fontInfo[PostScriptKeywords.UnderlinePosition] = new IntegerValue(post.UnderlinePosition);
            fontInfo[PostScriptKeywords.UnderlineThickness] = new IntegerValue(post.UnderlineThickness);
            fontDict[PostScriptKeywords.FontInfo] = fontInfo;

            fontDict[PostScriptKeywords.FontName] = new NameValue(this.FontName);
            fontDict[PostScriptKeywords.PaintType] = new IntegerValue(0L);
            fontDict[PostScriptKeywords.FontType] = new IntegerValue(1L);

            // FontMatrix scales font units to one em: with 2048 units per em both diagonal entries
            // are 1/2048 = 0.00048828125.
            ArrayValue array = new ArrayValue();
            array.Add(new RealValue(1d / this.DefaultUnits));
            array.Add(new RealValue(0d));
            array.Add(new RealValue(0d));
            array.Add(new RealValue(1d / this.DefaultUnits));
            array.Add(new RealValue(0d));
            array.Add(new RealValue(0d));
            fontDict[PostScriptKeywords.FontMatrix] = array;

            // GlyphIds supplies the four integers written as FontBBox.
            int[] rect = this.GlyphIds;
            array = new ArrayValue();
            array.Add(new IntegerValue(rect[0]));
            array.Add(new IntegerValue(rect[1]));
            array.Add(new IntegerValue(rect[2]));
            array.Add(new IntegerValue(rect[3]));
            fontDict[PostScriptKeywords.FontBBox] = array;

            // The private dictionary uses fixed values rather than ones derived from the font; its
            // LenIV of 4 matches the 4 passed to EncryptStream for every charstring below.
            DictionaryValue privateDict = new DictionaryValue();
            privateDict[PostScriptKeywords.BlueScale] = new RealValue(0.03963);
            privateDict[PostScriptKeywords.BlueShift] = new IntegerValue(7L);
            privateDict[PostScriptKeywords.BlueFuzz] = new IntegerValue(1L);
            privateDict[PostScriptKeywords.BlueValues] = new ArrayValue();
            array = new ArrayValue();
            array.Indirect = true;
            array.Add(new IntegerValue(16L));
            array.Add(new IntegerValue(16L));
            privateDict[PostScriptKeywords.MinFeature] = array;
            privateDict[PostScriptKeywords.PasswordOp] = new IntegerValue(5839L);
            privateDict[PostScriptKeywords.ForceBold] = new BooleanValue(weightClass >= 600);
            privateDict[PostScriptKeywords.LenIV] = new IntegerValue(4L);
            privateDict[PostScriptKeywords.Subrs] = new ArrayValue();
            fontDict[PostScriptKeywords.PrivateKey] = privateDict;

            // One CharStringWriter is reused for all glyphs: each glyph gets a fresh output
            // stream, a reset position and its advance width before DrawGlyph, and the plain
            // charstring is encrypted into a second stream whose bytes become the entry.
            DictionaryValue charStrings = new DictionaryValue();
            CharStringWriter charStrWriter = new CharStringWriter((Stream)null);
            charStrWriter.HasWidth = true;
            charStrWriter.Emit = true;
            SortedList usedIndexes = new SortedList();

            // Without allGlyphs only glyphs reached from codes 0 to 255 are written, each glyph
            // index once through usedIndexes. Two glyphs with the same post name write to the same
            // CharStrings key, so the later one replaces the earlier.
            if (!allGlyphs)
            {
                for (int code = 0; code < 256; code++)
                {
                    glyphIndex = cmap.GetGlyphIndex(code);
                    if (!usedIndexes.ContainsKey(glyphIndex))
                    {
                        usedIndexes[glyphIndex] = true;
                        MemoryStream plain = new MemoryStream();
                        charStrWriter.SetOutput(plain);
                        charStrWriter.SetPosition(0, 0);
                        charStrWriter.Width = (uint)this.GetAdvanceWidth(glyphIndex);
                        this.DrawGlyph(glyphIndex, charStrWriter);
                        MemoryStream encrypted = new MemoryStream();
                        CharStringWriter.EncryptStream(plain, encrypted, 4);
                        byte[] data = new byte[encrypted.Length];
                        encrypted.Position = 0;
                        encrypted.Read(data, 0, (int)encrypted.Length);
                        if (noNotdef && glyphIndex == 0)
                        {
                            charStrings[".notdef"] = new StringValue(data);
                        }
                        else
                        {
                            charStrings[post.GetName(glyphIndex)] = new StringValue(data);
                        }
                    }
                }
            }
            else
            {
                // With allGlyphs every glyph index from 0 to GlyphCount - 1 is written, whether a
                // code reaches it or not.
                for (glyphIndex = 0; glyphIndex < this.GlyphCount; glyphIndex++)
                {
                    MemoryStream plain = new MemoryStream();
                    charStrWriter.SetOutput(plain);
                    charStrWriter.SetPosition(0, 0);
                    charStrWriter.Width = (uint)this.GetAdvanceWidth(glyphIndex);
                    this.DrawGlyph(glyphIndex, charStrWriter);
                    MemoryStream encrypted = new MemoryStream();
                    CharStringWriter.EncryptStream(plain, encrypted, 4);
                    byte[] data = new byte[encrypted.Length];
                    encrypted.Position = 0;
                    encrypted.Read(data, 0, (int)encrypted.Length);
                    if (noNotdef && glyphIndex == 0)
                    {
                        charStrings[".notdef"] = new StringValue(data);
                    }
                    else
                    {
                        charStrings[post.GetName(glyphIndex)] = new StringValue(data);
                    }
                }
            }
            fontDict[PostScriptKeywords.CharStrings] = charStrings;

            Programs.Type1Font font = new Programs.Type1Font(fontDict);
            int returns = font.Save(stream, format);
            return returns;
        }

        /// <summary>
        /// Writes the font as a compact font with outlines converted to charstrings.
        /// </summary>
        /// <param name="stream">Stream where font should be writed.</param>
        /// <param name="allGlyphs">Whether unencoded glyphs are written too.</param>
        public int WriteTrueTypeFont(Stream stream, bool allGlyphs)
        {
            // Builds a CFF font dictionary: name strings become integer indexes collected in
            // strings, later the custom string list; post data becomes single-element arrays;
            // charstrings are drawn through CharStringEncoder, glyph 0 first, then glyphs reached
            // from codes 1 to 255, then optionally the rest, with a charset and an encoding stream
            // built alongside.
            GlyphPathBuffer strings = new GlyphPathBuffer();
            DictionaryValue fontDict = new DictionaryValue();
            ArrayValue array = new ArrayValue();

            // Same map preference as WriteCffFont: (1, 0), else (3, 0) or (3, 1), else the first
            // map.
            Programs.CmapTable cmap = null;
            IEnumerator enm = this.cmaps.GetEnumerator();
            while (enm.MoveNext())
            {
                cmap = enm.Current as Programs.CmapTable;
                if (cmap.PlatformId == 1 && cmap.SpecificId == 0)
                {
                    break;
                }
                cmap = null;
            }
            if (cmap == null)
            {
                enm.Reset();
                while (enm.MoveNext())
                {
                    cmap = enm.Current as Programs.CmapTable;
                    if (cmap.PlatformId == 3 && (cmap.SpecificId == 0 || cmap.SpecificId == 1))
                    {
                        break;
                    }
                    cmap = null;
                }
            }
            if (cmap == null)
            {
                cmap = this.cmaps[0] as Programs.CmapTable;
            }

            Stream nameStream = this.GetTable("name");
            if (nameStream != null)
            {
                int platformId = cmap.PlatformId;
                int encodingId = cmap.SpecificId;
                int languageId = 0;
                NameTable name = new NameTable(nameStream);
                int recordIndex;
                if ((recordIndex = name.FindRecordIndex(4, 3, ref platformId, ref encodingId, ref languageId)) != -1)
                {
                    array = new ArrayValue();
                    array.Add(new IntegerValue(PostScriptHelper.GetNameIndex(name.GetValue(recordIndex), strings)));
                    fontDict[PostScriptKeywords.FullName] = array;
                }
                if ((recordIndex = name.FindRecordIndex(0, 3, ref platformId, ref encodingId, ref languageId)) != -1)
                {
                    array = new ArrayValue();
                    array.Add(new IntegerValue(PostScriptHelper.GetNameIndex(name.GetValue(recordIndex), strings)));
                    fontDict[PostScriptKeywords.Copyright] = array;
                }
                if ((recordIndex = name.FindRecordIndex(5, 3, ref platformId, ref encodingId, ref languageId)) != -1)
                {
                    array = new ArrayValue();
                    array.Add(new IntegerValue(PostScriptHelper.GetNameIndex(name.GetValue(recordIndex), strings)));
                    fontDict[PostScriptKeywords.Version] = array;
                }
                if ((recordIndex = name.FindRecordIndex(1, 3, ref platformId, ref encodingId, ref languageId)) != -1)
                {
                    array = new ArrayValue();
                    array.Add(new IntegerValue(PostScriptHelper.GetNameIndex(name.GetValue(recordIndex), strings)));
                    fontDict[PostScriptKeywords.FamilyName] = array;
                }
                if ((recordIndex = name.FindRecordIndex(2, 3, ref platformId, ref encodingId, ref languageId)) != -1)
                {
                    array = new ArrayValue();
                    array.Add(new IntegerValue(PostScriptHelper.GetNameIndex(name.GetValue(recordIndex), strings)));
                    fontDict[PostScriptKeywords.Weight] = array;
                }
            }

            // odd is fixed at 1 here, so the divisions below leave values unchanged; the italic
            // angle is stored negated.
            double odd = 1d;
            Programs.PostTable vcc = this.GlyphNames;
            array = new ArrayValue();
            array.Add(new IntegerValue((long)(vcc.UnderlinePosition / odd)));
            fontDict[PostScriptKeywords.UnderlinePosition] = array;

            array = new ArrayValue();
            array.Add(new IntegerValue((long)(vcc.UnderlineThickness / odd)));
            fontDict[PostScriptKeywords.UnderlineThickness] = array;

            array = new ArrayValue();
            array.Add(new RealValue(-vcc.ItalicAngle));
            fontDict[PostScriptKeywords.ItalicAngle] = array;

            array = new ArrayValue();
            array.Add(new IntegerValue(vcc.FixedPitch));
            fontDict[PostScriptKeywords.IsFixedPitch] = array;

            int[] rect = this.GlyphIds;
            array = new ArrayValue();
            for (int k = 0; k < 4; k++)
            {
                array.Add(new IntegerValue((long)(rect[k] / odd)));
            }
            fontDict[PostScriptKeywords.FontBBox] = array;

            array = new ArrayValue();
            array.Add(new RealValue(1d / this.DefaultUnits));
            array.Add(new RealValue(0d));
            array.Add(new RealValue(0d));
            array.Add(new RealValue(1d / this.DefaultUnits));
            array.Add(new RealValue(0d));
            array.Add(new RealValue(0d));
            fontDict[PostScriptKeywords.FontMatrix] = array;

            // enc collects one code byte per newly written glyph; rs, the charset, starts with
            // byte 0 and gets a two-byte name index for each glyph after glyph 0; unsortedIndexes
            // holds codes whose glyph was already written.
            MemoryStream enc = new MemoryStream();
            SortedList usedIndexes = new SortedList();
            SortedList unsortedIndexes = new SortedList();

            array = new ArrayValue();

            MemoryStream rs = new MemoryStream();
            rs.WriteByte(0);

            int writedCharIndex;
            int mappedIndex;
            MemoryStream dataStream;
            CharStringEncoder charStrWriter = new CharStringEncoder(null, odd);
            charStrWriter.Emit = true;
            charStrWriter.SetEmitHints(false);
            usedIndexes.Add(0, true);

            // Each charstring starts with byte 28 and the advance width as a big-endian byte pair,
            // so width 1229 gives 28, 4, 205. If DrawGlyph adds nothing, the length is still 3 and
            // byte 14 is appended.
            int index = (int)(this.GetAdvanceWidth(0) / odd);
            dataStream = new MemoryStream();
            dataStream.WriteByte(28);
            dataStream.WriteByte((byte)(index / 256));
            dataStream.WriteByte((byte)(index % 256));
            charStrWriter.SetOutput(dataStream);

            this.DrawGlyph(0, charStrWriter);
            if (dataStream.Length == 3)
            {
                dataStream.WriteByte(14);
            }

            array.Add(new SubStream2(dataStream));
            // The encoder's current point is reset after each glyph so the next outline starts
            // from 0, 0.
            charStrWriter.SetCurrentPoint(0, 0);

            // A code whose glyph was already written for an earlier code goes to unsortedIndexes
            // with its name index instead of producing a second charstring. Codes mapped to glyph
            // 0 are skipped. usedIndexes is only tested for presence, since the SortedList indexer
            // returns null for an absent key; the stored true and 1 are just markers.
            for (int j = 1; j < 256; j++)
            {
                mappedIndex = cmap.GetGlyphIndex(j);
                if (mappedIndex != 0)
                {
                    writedCharIndex = PostScriptHelper.GetNameIndex(vcc.GetName(mappedIndex), strings);
                    if (usedIndexes[mappedIndex] != null)
                    {
                        unsortedIndexes[j] = writedCharIndex;
                    }
                    else
                    {
                        rs.WriteByte((byte)(writedCharIndex / 256));
                        rs.WriteByte((byte)(writedCharIndex % 256));
                        enc.WriteByte((byte)j);
                        index = (int)(this.GetAdvanceWidth(mappedIndex) / odd);

                        dataStream = new MemoryStream();
                        dataStream.WriteByte(28);
                        dataStream.WriteByte((byte)(index / 256));
                        dataStream.WriteByte((byte)(index % 256));
                        charStrWriter.SetOutput(dataStream);

                        this.DrawGlyph(mappedIndex, charStrWriter);
                        if (dataStream.Length == 3)
                        {
                            dataStream.WriteByte(14);
                        }

                        array.Add(new SubStream2(dataStream));
                        charStrWriter.SetCurrentPoint(0, 0);

                        usedIndexes[mappedIndex] = 1;
                    }
                }
            }

            // Counted before the allGlyphs pass, so it is the number of code-mapped charstrings,
            // excluding glyph 0 and any glyphs appended for allGlyphs. Example: glyph 0 plus 95
            // encoded glyphs gives 95.
            int charStringsArrayLastItem, charStringsLastItem;
            charStringsArrayLastItem = array.Count - 1;
            // Unencoded glyphs get charset entries and charstrings but no code; their widths are
            // not divided by odd, which is 1 here anyway.
            if (allGlyphs)
            {
                charStringsLastItem = this.GlyphCount;
                for (int k = 0; k < charStringsLastItem; k++)
                {
                    if (!usedIndexes.ContainsKey(k))
                    {
                        writedCharIndex = PostScriptHelper.GetNameIndex(vcc.GetName(k), strings);

                        rs.WriteByte((byte)(writedCharIndex / 256));
                        rs.WriteByte((byte)(writedCharIndex % 256));
                        index = this.GetAdvanceWidth(k);
                        dataStream = new MemoryStream();
                        dataStream.WriteByte(28);
                        dataStream.WriteByte((byte)(index / 256));
                        dataStream.WriteByte((byte)(index % 256));
                        charStrWriter.SetOutput(dataStream);
                        this.DrawGlyph(k, charStrWriter);
                        if (dataStream.Length == 3)
                        {
                            dataStream.WriteByte(14);
                        }

                        array.Add(new SubStream2(dataStream));
                        charStrWriter.SetCurrentPoint(0, 0);
                        usedIndexes[k] = 1;
                    }
                }
            }

            // Encoding layout: a format byte, 128 when supplements exist and 0 otherwise, the code
            // count, one code per encoded glyph in charstring order, then, with supplements, their
            // count and three bytes each: code, name index high byte, name index low byte. Counts
            // are cast to byte.
            MemoryStream sf = new MemoryStream();
            byte count = (byte)unsortedIndexes.Count;
            if (count != 0)
            {
                sf.WriteByte(128);
                enc.WriteByte(count);
                foreach (System.Collections.DictionaryEntry de in unsortedIndexes)
                {
                    enc.WriteByte((byte)(int)de.Key);
                    enc.WriteByte((byte)((int)de.Value / 256));
                    enc.WriteByte((byte)((int)de.Value % 256));
                }
            }
            else
            {
                sf.WriteByte(0);
            }
            sf.WriteByte((byte)charStringsArrayLastItem);

            byte[] encArray = new byte[enc.Length];
            enc.Position = 0;
            enc.Read(encArray, 0, (int)enc.Length);
            sf.Write(encArray, 0, (int)enc.Length);

            fontDict[PostScriptKeywords.EncodingKey] = new SubStream2(sf);
            fontDict[PostScriptKeywords.Charset] = new SubStream2(rs);
            fontDict[PostScriptKeywords.CharStrings] = array;

            // The collected strings become the font's custom strings, and UniqueId is set to a
            // fixed four-byte value.
            string[] cffNst;
            cffNst = new string[strings.Count];
            for (int k = 0; k < strings.Count; k++)
            {
                cffNst[k] = (string)strings[k];
            }
            CffFontFile cffFont;

            cffFont = new CffFontFile(true);
            cffFont.AddGlyph(this.FontName, fontDict);
            cffFont.UniqueId = new byte[] { 1, 0, 4, 2 };
            cffFont.CustomStrings = cffNst;
            cffFont.GlyphDict = fontDict;

            int returns = cffFont.Save(stream);
            return returns;
        }

        /// <summary>
        /// Writes the font as a Type 42 font.
        /// </summary>
        /// <param name="stream">Stream where font should be writed.</param>
        public int WriteTrueTypeWithPost(Stream stream)
        {
            // The full TrueType font, with cmaps rebuilt by Save, is embedded as fontData; the
            // dictionary adds an identity FontMatrix, FontBBox from GlyphIds, names, post data,
            // CharStrings mapping glyph names to indexes, and a 256-entry encoding from the
            // preferred map.
            MemoryStream fontData = new MemoryStream();
            this.Save(fontData);

            DictionaryValue fontDict = new DictionaryValue();
            DictionaryValue fontInfo = new DictionaryValue();
            fontDict[PostScriptKeywords.FontInfo] = fontInfo;
            fontDict[PostScriptKeywords.FontType] = new IntegerValue(42L);
            fontDict[PostScriptKeywords.PaintType] = new IntegerValue(0L);
            fontDict[PostScriptKeywords.FontName] = new NameValue(this.FontName, true);

            ArrayValue array = new ArrayValue();
            array.Add(new IntegerValue(1L));
            array.Add(new IntegerValue(0L));
            array.Add(new IntegerValue(0L));
            array.Add(new IntegerValue(1L));
            array.Add(new IntegerValue(0L));
            array.Add(new IntegerValue(0L));
            fontDict[PostScriptKeywords.FontMatrix] = array;

            int[] rect = this.GlyphIds;
            array = new ArrayValue();
            array.Add(new IntegerValue(rect[0]));
            array.Add(new IntegerValue(rect[1]));
            array.Add(new IntegerValue(rect[2]));
            array.Add(new IntegerValue(rect[3]));
            fontDict[PostScriptKeywords.FontBBox] = array;

            Programs.CmapTable cmap = null;
            IEnumerator enm = this.cmaps.GetEnumerator();
            enm.Reset();
            while (enm.MoveNext())
            {
                cmap = enm.Current as Programs.CmapTable;
                if (cmap.PlatformId == 1 && cmap.SpecificId == 0)
                {
                    break;
                }
                cmap = null;
            }
            if (cmap == null)
            {
                enm.Reset();
                while (enm.MoveNext())
                {
                    cmap = enm.Current as Programs.CmapTable;
                    if (cmap.PlatformId == 3 && (cmap.SpecificId == 0 || cmap.SpecificId == 1))
                    {
                        break;
                    }
                    cmap = null;
                }
            }
            if (cmap == null)
            {
                cmap = this.cmaps[0] as Programs.CmapTable;
            }

            // IDs 4, 0, 5 and 1 fill FullName, Notice, Version and FamilyName, starting from the
            // chosen map's platform and encoding as shared ref ids.
            Stream table = this.GetTable("name");
            if (table != null)
            {
                int platformId = cmap.PlatformId;
                int encodingId = cmap.SpecificId;
                int languageId = 0;
                NameTable name = new NameTable(table);
                int recordIndex;
                if ((recordIndex = name.FindRecordIndex(4, 3, ref platformId, ref encodingId, ref languageId)) != -1)
                {
                    fontInfo[PostScriptKeywords.FullName] = new StringValue(name.GetValue(recordIndex));
                }
                if ((recordIndex = name.FindRecordIndex(0, 3, ref platformId, ref encodingId, ref languageId)) != -1)
                {
                    fontInfo[PostScriptKeywords.Notice] = new StringValue(name.GetValue(recordIndex));
                }
                if ((recordIndex = name.FindRecordIndex(5, 3, ref platformId, ref encodingId, ref languageId)) != -1)
                {
                    fontInfo[PostScriptKeywords.Version] = new StringValue(name.GetValue(recordIndex));
                }
                if ((recordIndex = name.FindRecordIndex(1, 3, ref platformId, ref encodingId, ref languageId)) != -1)
                {
                    fontInfo[PostScriptKeywords.FamilyName] = new StringValue(name.GetValue(recordIndex));
                }
            }

            // With post, CharStrings maps each glyph's post name to its index, and repeated names
            // keep the last index. Without post, names are "glyph" plus four hex digits, so glyph
            // 26 is "glyph001A", and underline values default to -100/1000 and 50/1000 of an em:
            // with 2048 units, -204 and 102 after integer division.
            table = this.GetTable("post");
            DictionaryValue charStrings = new DictionaryValue();
            SortedList glyphNames = new SortedList();
            if (table != null)
            {
                Programs.PostTable post = new Programs.PostTable(table);
                fontInfo[PostScriptKeywords.IsFixedPitch] = new BooleanValue(post.FixedPitch != 0);
                fontInfo[PostScriptKeywords.ItalicAngle] = new RealValue(post.ItalicAngle);
                fontInfo[PostScriptKeywords.UnderlinePosition] = new IntegerValue(post.UnderlinePosition);
                fontInfo[PostScriptKeywords.UnderlineThickness] = new IntegerValue(post.UnderlineThickness);
                for (int i = 0; i < this.GlyphCount; i++)
                {
                    charStrings[post.GetName(i)] = new IntegerValue(i);
                    glyphNames[i] = post.GetName(i);
                }
            }
            else
            {
                fontInfo[PostScriptKeywords.IsFixedPitch] = new BooleanValue(false);
                fontInfo[PostScriptKeywords.ItalicAngle] = new RealValue(0d);
                fontInfo[PostScriptKeywords.UnderlinePosition] = new IntegerValue(-100 * this.DefaultUnits / 1000);
                fontInfo[PostScriptKeywords.UnderlineThickness] = new IntegerValue(50 * this.DefaultUnits / 1000);
                for (int i = 0; i < this.GlyphCount; i++)
                {
                    charStrings["glyph" + i.ToString("X4")] = new IntegerValue(i);
                    glyphNames[i] = "glyph" + i.ToString("X4");
                }
            }
            fontDict[PostScriptKeywords.CharStrings] = charStrings;

            // Glyph 0 is named .notdef whatever post says; codes whose glyph has no entry in
            // glyphNames also fall back to .notdef, since the SortedList indexer returns null for
            // them.
            glyphNames[0] = ".notdef";
            array = new ArrayValue();
            array.Add(new NameValue(".notdef"));
            for (int code = 1; code < 256; code++)
            {
                string glyphName = (string)glyphNames[cmap.GetGlyphIndex(code)];
                if (glyphName == null)
                {
                    glyphName = ".notdef";
                }
                array.Add(new NameValue(glyphName));
            }
            fontDict[PostScriptKeywords.EncodingKey] = array;

            Type42Font2 font = new Type42Font2(fontDict, fontData);
            return font.Save(stream);
        }

        /// <summary>
        /// Turns the font into an OpenType font with CFF outlines: hmtx, hhea and name are copied,
        /// a Windows map and name records are arranged, every glyph is redrawn through
        /// CharStringEncoder into a "CFF " table, and head, maxp, post, OS/2 and, when units per em
        /// is not 1000, hmtx and hhea are rewritten on a 1000-unit scale.
        /// </summary>
        internal void WriteScaledFont(Stream writer)
        {
            UpdateCmapTable();

            OpenTypeFont wr = new OpenTypeFont(true);

            // Only hmtx, hhea and name are taken from the source directory; every other table is
            // built below.
            Hashtable tables = TableDirectory;

            int index = 0;

            foreach (DictionaryEntry de in tables)
            {
                if ((string)de.Key == "hmtx" ||
                    (string)de.Key == "hhea" ||
                    (string)de.Key == "name"
                    )
                {
                    wr.ReplaceTable(GetTable((string)(de).Key), (string)(de).Key);
                }
            }

            // c becomes the first platform 3 map; it decides the name handling below and later
            // supplies the character range and fallback bounds for OS/2.
            Programs.CmapTable c = null;
            System.Collections.IEnumerator registry = this.cmaps.GetEnumerator();
            while (registry.MoveNext())
            {
                c = registry.Current as Programs.CmapTable;
                if (c.PlatformId == 3)
                {
                    break;
                }
                c = null;
            }

            NameTable name = new NameTable(GetTable("name"));
            int anyPlatformId = 0;
            int anyEncodingId = 0;
            int anyLanguageId = 0;
            int recordIndex = 0;

            // With no Windows map, missing (3, 1, 1033) name records are copied from Macintosh or
            // other records as in TryGetCompactStream, and c falls back to the first Macintosh map
            // or the first map. No Windows map is added to cmaps here.
            if (null == c)
            {
                int lid = 1033;
                int pid = 3;
                int eid = 1;
                int macPlatformId = 1;
                int macEncodingId = 0;
                for (index = 0; index <= 19; index++)
                {
                    if ((recordIndex = name.FindRecordIndex(index, 7, ref pid, ref eid, ref lid)) == -1)
                    {
                        string value = "";
                        if ((recordIndex = name.FindRecordIndex(index, 3, ref macPlatformId, ref macEncodingId, ref anyLanguageId)) != -1)
                        {
                            value = name.GetValue(recordIndex);
                        }
                        else if ((recordIndex = name.FindRecordIndex(index, 0, ref anyPlatformId, ref anyEncodingId, ref anyLanguageId)) != -1)
                        {
                            value = name.GetValue(recordIndex);
                        }
                        if (value.Length != 0)
                        {
                            NameRecord r = new NameRecord();
                            r.PlatformId = 3;
                            r.EncodingId = 1;
                            r.LanguageId = 1033;
                            r.NameIdentifier = index;
                            r.value = value;
                            name.AddRecord(r);
                        }
                    }
                }
                MemoryStream ms;
                ms = new MemoryStream();
                name.Save(ms);
                wr.ReplaceTable(ms, "name");

                registry = cmaps.GetEnumerator();
                while (registry.MoveNext())
                {
                    c = registry.Current as Programs.CmapTable;
                    if (c.PlatformId == 1)
                    {
                        break;
                    }
                    c = null;
                }
                if (c == null && this.cmaps.Count != 0)
                {
                    c = this.cmaps[0] as Programs.CmapTable;
                }
            }
            else if (c.SpecificId == 0)
            {
                // A (3, 0) map is relabelled (3, 1) in place, so the map held in cmaps changes too
                // and later (3, 0) lookups no longer find it; the name table goes through
                // name.Convert with the same pair change before being saved.
                c.SpecificId = 1;
                name.Convert(3, 0, 1033, 3, 1);
                MemoryStream ms = new MemoryStream();
                name.Save(ms);
                wr.ReplaceTable(ms, "name");
            }
            else
            {
                MemoryStream ms;
                ms = new MemoryStream();
                name.Save(ms);
                wr.ReplaceTable(ms, "name");
            }

            // Collects custom strings through FontTableBuilder.FindGlyphIndex, whose returned
            // integer is stored for each name value and glyph name.
            ArrayList strings = new ArrayList();

            byte[] uniqueId = new byte[]{
					1,	0,	4,	2
				};
            DictionaryValue fontDict;
            fontDict = new DictionaryValue();
            anyPlatformId = c.PlatformId;
            anyEncodingId = c.SpecificId;
            anyLanguageId = 0;
            ArrayValue array;
            array = new ArrayValue();
            if ((recordIndex = name.FindRecordIndex(4, 3, ref anyPlatformId, ref anyEncodingId, ref anyLanguageId)) != -1)
            {
                array = new ArrayValue();
                array.Add(new IntegerValue(FontTableBuilder.FindGlyphIndex(name.GetValue(recordIndex), strings)));
                fontDict[PostScriptKeywords.FullName] = array;
            }
            if ((recordIndex = name.FindRecordIndex(0, 3, ref anyPlatformId, ref anyEncodingId, ref anyLanguageId)) != -1)
            {
                array = new ArrayValue();
                array.Add(new IntegerValue(FontTableBuilder.FindGlyphIndex(name.GetValue(recordIndex), strings)));
                fontDict[PostScriptKeywords.Notice] = array;
            }
            if ((recordIndex = name.FindRecordIndex(5, 3, ref anyPlatformId, ref anyEncodingId, ref anyLanguageId)) != -1)
            {
                array = new ArrayValue();
                array.Add(new IntegerValue(FontTableBuilder.FindGlyphIndex(name.GetValue(recordIndex), strings)));
                fontDict[PostScriptKeywords.Version] = array;
            }
            if ((recordIndex = name.FindRecordIndex(1, 3, ref anyPlatformId, ref anyEncodingId, ref anyLanguageId)) != -1)
            {
                array = new ArrayValue();
                array.Add(new IntegerValue(FontTableBuilder.FindGlyphIndex(name.GetValue(recordIndex), strings)));
                fontDict[PostScriptKeywords.FamilyName] = array;
            }
            if ((recordIndex = name.FindRecordIndex(2, 3, ref anyPlatformId, ref anyEncodingId, ref anyLanguageId)) != -1)
            {
                array = new ArrayValue();
                array.Add(new IntegerValue(FontTableBuilder.FindGlyphIndex(name.GetValue(recordIndex), strings)));
                fontDict[PostScriptKeywords.Weight] = array;
            }
            double odd;
            odd = 1;

            // Everything is rescaled to 1000 units per em. odd is the ratio of the original units
            // to 1000: 2048 units give odd = 2.048, so an underline position of -217 becomes
            // (int)(-217 / 2.048) = -105. At exactly 1000 units odd stays 1.
            int unitsPerEm = this.DefaultUnits;
            if (unitsPerEm != 1000)
            {
                unitsPerEm = 1000;
                odd = this.DefaultUnits / 1000d;
            }
            Programs.PostTable vrd;
            vrd = GlyphNames;

            array = new ArrayValue();
            array.Add(new IntegerValue((long)(vrd.UnderlinePosition / odd)));
            fontDict[PostScriptKeywords.UnderlinePosition] = array;
            array = new ArrayValue();
            array.Add(new IntegerValue((long)(vrd.UnderlineThickness / odd)));
            fontDict[PostScriptKeywords.UnderlineThickness] = array;
            array = new ArrayValue();
            array.Add(new RealValue(-vrd.ItalicAngle));
            fontDict[PostScriptKeywords.ItalicAngle] = array;
            array = new ArrayValue();
            array.Add(new IntegerValue(vrd.FixedPitch));
            fontDict[PostScriptKeywords.IsFixedPitch] = array;
            int[] bbox = new int[4];
            // bbox now refers to the array returned by GlyphIds; the int[4] allocated just above
            // is replaced.
            bbox = this.GlyphIds;
            array = new ArrayValue();
            for (index = 0; index < 4; index++)
            {
                array.Add(new IntegerValue((long)(bbox[index] / odd)));
            }

            fontDict[PostScriptKeywords.FontBBox] = array;
            array = new ArrayValue();
            array.Add(new RealValue(1d / unitsPerEm));
            array.Add(new RealValue(0));
            array.Add(new RealValue(0));
            array.Add(new RealValue(1d / unitsPerEm));
            array.Add(new RealValue(0));
            array.Add(new RealValue(0));
            fontDict[PostScriptKeywords.FontMatrix] = array;
            array = new ArrayValue();

            MemoryStream rs = new MemoryStream();

            rs.WriteByte(0);

            int charCode;
            int charWrite;

            MemoryStream enc;
            enc = new MemoryStream();

            CharStringEncoder d;
            // The encoder receives 1 / odd, the factor from original units to the 1000-unit grid,
            // which is 0.48828125 for 2048 units.
            d = new CharStringEncoder(null, 1 / (double)(odd));
            d.Emit = true;
            d.SetEmitHints(false);

            // Glyph 0's charstring starts with byte 28 and its scaled width: an advance of 1229 at
            // 2048 units becomes 600 and is written 28, 2, 88.
            charWrite = (int)(this.GetAdvanceWidth(0) / odd);

            enc = new MemoryStream();
            byte[] a2 = { 28, (byte)(charWrite / 256), (byte)(charWrite % 256) };
            enc.Write(a2, 0, 3);

            d.SetOutput(enc);
            this.DrawGlyph(0, d);

            if (enc.Length == 3)
            {
                enc.WriteByte(14);
            }
            array.Add(new SubStream2(enc));
            d.SetCurrentPoint(0, 0);

            int charCount;
            charCount = GlyphCount;
            // Unlike WriteTrueTypeFont, every glyph goes into the CFF in its original order with a
            // charset name from post, so glyph indexes stay the same as in the cmap table.
            for (index = 1; index < charCount; index++)
            {
                charWrite = FontTableBuilder.FindGlyphIndex(vrd.GetName(index), strings);
                rs.WriteByte((byte)(charWrite / 256));
                rs.WriteByte((byte)(charWrite % 256));

                charCode = (int)(this.GetAdvanceWidth(index) / odd);

                enc = new MemoryStream();
                byte[] a = { 28, (byte)(charCode / 256), (byte)(charCode % 256) };
                enc.Write(a, 0, 3);

                d.SetOutput(enc);
                this.DrawGlyph(index, d);
                if (enc.Length == 3)
                {
                    enc.WriteByte(14);
                }
                array.Add(new SubStream2(enc));
                d.SetCurrentPoint(0, 0);
            }

            fontDict[PostScriptKeywords.Charset] = new SubStream2(rs);
            fontDict[PostScriptKeywords.CharStrings] = array;

            string[] cffNst;
            cffNst = new string[strings.Count];
            for (index = 0; index < strings.Count; index++)
            {
                cffNst[index] = (string)strings[index];
            }
            CffFontFile cffFont;
            cffFont = new CffFontFile(true);
            cffFont.AddGlyph(FontName, fontDict);
            cffFont.CustomStrings = cffNst;
            cffFont.UniqueId = uniqueId;

            System.IO.MemoryStream ls;
            ls = new System.IO.MemoryStream();
            CharCodeEncoding encoding;
            encoding = cffFont.Encoding;

            // Every one of the 256 CFF encoding codes is set to 0.
            for (index = 0; index < 256; index++)
            {
                encoding.SetCode(index, 0);
            }

            cffFont.SaveCompact(ls);
            wr.ReplaceTable(ls, "CFF ");

            // The first Macintosh map, or null if there is none, is merged with the current cmap
            // table by MergeCmapTable; when that yields null the current cmap table is used
            // unchanged.
            if (this.GetTable("cmap") != null)
            {
                Programs.CmapTable cmap = null;
                System.Collections.IEnumerator enm = this.cmaps.GetEnumerator();
                while (enm.MoveNext())
                {
                    cmap = enm.Current as Programs.CmapTable;
                    if (cmap.PlatformId == 1)
                    {
                        break;
                    }
                    cmap = null;
                }

                Stream data = FontTableBuilder.MergeCmapTable(this.GetTable("cmap"), cmap);

                if (null != data)
                {
                    wr.ReplaceTable(data, "cmap");
                }
                else
                {
                    wr.ReplaceTable(this.GetTable("cmap"), "cmap");
                }
            }

            // hmtx advances and side bearings and several hhea fields are divided by odd and
            // truncated, and hhea's GlyphDataFormat takes the value returned by hmtx's Save. At
            // 1000 units this is skipped, since dividing by 1 changes nothing.
            if (odd != 1)
            {
                // Processing hmtx
                Programs.LocaTable hmtxWorker = new Programs.LocaTable(this.GetTable("hmtx"),
                    this.MetricCount);
                Programs.HeadTable hheaWorker = new Programs.HeadTable(this.GetTable("hhea"));
                int tableCount;
                tableCount = hmtxWorker.EntryCount;
                for (index = 0; index < tableCount; index++)
                {
                    HorizontalMetric t = hmtxWorker.Get(index);
                    t.Advance = (int)(t.Advance / odd);
                    t.SideBearing = (int)(t.SideBearing / odd);
                    hmtxWorker.Set(t, index);
                }
                MemoryStream ms1 = new MemoryStream();
                hheaWorker.GlyphDataFormat = hmtxWorker.Save(ms1);
                wr.ReplaceTable(ms1, "hmtx");

                hheaWorker.ChecksumAdjustment = (int)(hheaWorker.ChecksumAdjustment / odd);
                hheaWorker.VersionMajor = (int)(hheaWorker.VersionMajor / odd);
                hheaWorker.IndexToLocFormat = (int)(hheaWorker.IndexToLocFormat / odd);
                hheaWorker.VersionMinor = (int)(hheaWorker.VersionMinor / odd);
                hheaWorker.FontRevision = (int)(hheaWorker.FontRevision / odd);
                hheaWorker.XMin = (int)(hheaWorker.XMin / odd);
                hheaWorker.YMin = (int)(hheaWorker.YMin / odd);

                MemoryStream ms2 = new MemoryStream();
                hheaWorker.Save(ms2);
                wr.ReplaceTable(ms2, "hhea");
            }

            // Processing maxp
            Programs.MaxpTable maxpWorker = new Programs.MaxpTable(new MemoryStream());

            // maxp is rebuilt from an empty stream with version 0.5 and only the glyph count,
            // taken from GlyphCount.
            maxpWorker.Version = 0.5;
            maxpWorker.NumGlyphs = charCount;

            MemoryStream writeMemoryStream = new MemoryStream();
            maxpWorker.Save(writeMemoryStream);
            wr.ReplaceTable(writeMemoryStream, "maxp");

            // Processing post
            Programs.PostTable postWorker = new Programs.PostTable(this.GetTable("post"));
            // Underline values are scaled and glyph names cleared before post is written.
            postWorker.UnderlinePosition = (int)(postWorker.UnderlinePosition / odd);
            postWorker.UnderlineThickness = (int)(postWorker.UnderlineThickness / odd);
            postWorker.Clear();
            writeMemoryStream = new MemoryStream();
            postWorker.Save(writeMemoryStream);
            wr.ReplaceTable(writeMemoryStream, "post");

            // Processing head
            HeadTable2 headWorker = new HeadTable2(this.GetTable("head"));
            // head's bounding box is scaled, FontDirectionHint is set to 2, IndexToLocFormat to 0
            // and UnitsPerEm to 1000, or to the unchanged value when it already was 1000.
            headWorker.XMax = (int)(headWorker.XMax / odd);
            headWorker.XMin = (int)(headWorker.XMin / odd);
            headWorker.YMax = (int)(headWorker.YMax / odd);
            headWorker.YMin = (int)(headWorker.YMin / odd);
            headWorker.FontDirectionHint = 2;
            headWorker.IndexToLocFormat = 0;
            headWorker.UnitsPerEm = unitsPerEm;

            writeMemoryStream = new MemoryStream();
            headWorker.Save(writeMemoryStream);
            wr.ReplaceTable(writeMemoryStream, "head");

            // Processing OS/2
            Programs.Os2Table os2Worker = new Programs.Os2Table(this.GetTable("OS/2"));
            MemoryStream os2Stream = new MemoryStream();
            int glyphIndex = 0;
            // An OS/2 table of any version other than 2 is upgraded to 2 and filled: sxHeight and
            // sCapHeight come from the fourth bound of the glyph named "x" or "H", or, when
            // IndexOfName returns 0, of codes 120 and 72 through c. bbox was already copied into
            // FontBBox, so reusing it as GetBounds output does not alter the dictionary.
            // usDefaultChar and usBreakChar become 32 when a "space" glyph exists, else 0.
            if (os2Worker.version != 2)
            {
                os2Worker.version = 2;
                if ((glyphIndex = vrd.IndexOfName("x")) != 0)
                {
                    this.GetBounds(glyphIndex, bbox);
                }
                else
                {
                    this.GetBounds(120, c.PlatformId, c.SpecificId, bbox);
                }
                os2Worker.sxHeight = (int)(bbox[3] / odd);
                if ((glyphIndex = vrd.IndexOfName("H")) != 0)
                {
                    this.GetBounds(glyphIndex, bbox);
                }
                else
                {
                    this.GetBounds(72, c.PlatformId, c.SpecificId, bbox);
                }
                os2Worker.sCapHeight = (int)(bbox[3] / odd);
                if ((glyphIndex = vrd.IndexOfName("space")) != 0)
                {
                    os2Worker.usDefaultChar = 32;
                    os2Worker.usBreakChar = 32;
                }
                else
                {
                    os2Worker.usDefaultChar = 0;
                    os2Worker.usBreakChar = 0;
                }
            }
            else
            {
                // A version 2 table keeps its own heights, only scaled.
                os2Worker.sxHeight = (int)(os2Worker.sxHeight / odd);
                os2Worker.sCapHeight = (int)(os2Worker.sCapHeight / odd);
            }

            // The remaining metric fields are scaled by truncating division; with odd = 1 they
            // stay unchanged.
            os2Worker.sTypoAscender = (int)(os2Worker.sTypoAscender / odd);
            os2Worker.sTypoDescender = (int)(os2Worker.sTypoDescender / odd);
            os2Worker.sTypoLineGap = (int)(os2Worker.sTypoLineGap / odd);

            os2Worker.usWinAscent = (int)(os2Worker.usWinAscent / odd);
            os2Worker.usWinDescent = (int)(os2Worker.usWinDescent / odd);
            os2Worker.xAvgCharWidth = (int)(os2Worker.xAvgCharWidth / odd);

            os2Worker.yStrikeoutPosition = (int)(os2Worker.yStrikeoutPosition / odd);
            os2Worker.yStrikeoutSize = (int)(os2Worker.yStrikeoutSize / odd);
            os2Worker.ySubscriptXOffset = (int)(os2Worker.ySubscriptXOffset / odd);
            os2Worker.ySubscriptXSize = (int)(os2Worker.ySubscriptXSize / odd);
            os2Worker.ySubscriptYOffset = (int)(os2Worker.ySubscriptYOffset / odd);
            os2Worker.ySubscriptYSize = (int)(os2Worker.ySubscriptYSize / odd);
            os2Worker.ySuperscriptXOffset = (int)(os2Worker.ySuperscriptXOffset / odd);
            os2Worker.ySuperscriptXSize = (int)(os2Worker.ySuperscriptXSize / odd);
            os2Worker.ySuperscriptYOffset = (int)(os2Worker.ySuperscriptYOffset / odd);
            os2Worker.ySuperscriptYSize = (int)(os2Worker.ySuperscriptYSize / odd);

            // The OS/2 character range comes from c's first and last keys; if either maps to glyph
            // 0, NextKey walks forward looking for real glyphs. Example: keys 0 (glyph 0), 32
            // (glyph 3), 65 (glyph 36) and 0xFFFF (glyph 0) give first 32 and last 65, since the
            // walk records each key with a nonzero glyph as the last and stops on reaching 0xFFFF.
            if (c != null)
            {
                os2Worker.usFirstCharIndex = c.FirstKey(ref glyphIndex);
                bool fd = (glyphIndex == 0);
                os2Worker.usLastCharIndex = c.LastKey(ref glyphIndex);
                bool ld = (glyphIndex == 0);

                if (fd || ld)
                {
                    int f = os2Worker.usFirstCharIndex;
                    int l = os2Worker.usLastCharIndex;
                    do
                    {
                        f = c.NextKey(f, ref glyphIndex);
                        if (fd && 0 != glyphIndex)
                        {
                            os2Worker.usFirstCharIndex = f;
                            fd = false;
                        }

                        if (ld && 0 != glyphIndex)
                        {
                            os2Worker.usLastCharIndex = f;
                        }

                    } while (f < l && (ld || fd));
                }
            }

            // OS/2 is written last, then all collected tables are serialized to writer.
            os2Worker.Save(os2Stream);
            wr.ReplaceTable(os2Stream, "OS/2");
            wr.WriteOpenTypeStream(writer);
        }

        /// <summary>
        /// Saves a font of specified type.
        /// </summary>
        /// <param name="type">Kind of font.</param>
        /// <param name="Stream">Stream.</param>
        /// <returns>
        /// Returns the result of the save operation, or 0 if the kind is not supported.
        /// </returns>
        public override int SaveTable(FontKind type, System.IO.Stream Stream)
        {
            // Dispatches by kind: CompactFontFormat writes the Type 1 form in binary with all
            // glyphs, Cff the CFF form with all glyphs, TrueTypeWithPost the Type 42 wrapper,
            // OpenType goes through SaveBytes and TrueType2 through Save. Any other kind returns
            // 0.
            int returns = 0;
            switch (type)
            {
                case FontKind.CompactFontFormat:
                    returns = this.WriteCffFont(Stream, Programs.Type1Font.SaveFormat.Binary, true);
                    break;
                case FontKind.Cff:
                    returns = this.WriteTrueTypeFont(Stream, true);
                    break;
                case FontKind.TrueTypeWithPost:
                    returns = WriteTrueTypeWithPost(Stream);
                    break;
                case FontKind.OpenType:
                    returns = SaveBytes(Stream);
                    break;
                case Dalronia.Fonts.FontKind.TrueType2:
                    returns = this.Save(Stream);
                    break;
            }
            return returns;
        }

        /// <summary>
        /// Rebuilds the cmap table from cmaps when the list changed or any map reports Modified,
        /// then always runs WriteTables. The flag is cleared up front, so a second call without new
        /// list edits skips the rebuild unless a map still reports Modified.
        /// </summary>
        private void UpdateCmapTable()
        {
            bool isVirgin = cmapsChanged;
            cmapsChanged = false;

            System.Collections.IEnumerator index = cmaps.GetEnumerator();
            index.Reset();
            while (index.MoveNext() && !isVirgin)
            {
                if ((index.Current as Programs.CmapTable).Modified)
                {
                    isVirgin = true;
                }
            }

            if (isVirgin)
            {
                CmapBuilder st = new CmapBuilder();
                index.Reset();
                while (index.MoveNext())
                {
                    // Empty maps are dropped, except platform 3 encodings 0 and 1, which get an
                    // entry from code 0 to glyph 0, written into the live map, so a Windows map
                    // always survives.
                    if ((index.Current as Programs.CmapTable).IsEmpty())
                    {
                        if (!((index.Current as Programs.CmapTable).PlatformId == 3 & ((index.Current as Programs.CmapTable).SpecificId == 0 || (index.Current as Programs.CmapTable).SpecificId == 1)))
                        {
                            continue;
                        }
                        (index.Current as Programs.CmapTable).SetGlyph(0, 0);
                    }
                    // Each map is serialized and read back as a new CmapTable with its ids copied
                    // over, and the builder assembles those copies into the new table.
                    MemoryStream ms = new MemoryStream();
                    (index.Current as Programs.CmapTable).Save(ms);

                    Programs.CmapTable c;
                    c = new Programs.CmapTable(ms);
                    c.PlatformId = (index.Current as Programs.CmapTable).PlatformId;
                    c.SpecificId = (index.Current as Programs.CmapTable).SpecificId;
                    st.AddCmap(c);
                }

                MemoryStream mms = new MemoryStream();
                st.Save(mms);
                this.WriteTable(mms, "cmap");
            }
            this.WriteTables();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the observed list and parses every encoding record of the cmap table. A missing
        /// table is passed to FontErrorException.HandleOrThrow; if that returns, cmaps stays an
        /// empty list, so lookups find no maps.
        /// </summary>
        private void LoadCmaps()
        {
            cmaps = new Dalronia.Core.ObservableList();
            cmaps.ItemAdded += new ListChangedHandler(OnCmapsChanged);
            cmaps.ItemSet += new ListChangedHandler(OnCmapsChanged);
            cmaps.ItemRemoved += new ListChangedHandler(OnCmapsChanged);
            cmaps.ItemInserted += new ListChangedHandler(OnCmapsChanged);

            byte[] temp = new byte[4];
            Stream Stream = null;
            Stream = Tables["cmap"];

            // Reports the missing cmap table.
            if (Stream == null)
            {
                FontErrorException.HandleOrThrow(new MissingTableException("cmap", FontKind.TrueType2));
                return;
            }

            cmapsChanged = false;

            // The record count is the big-endian 16-bit value at byte 2; record i sits at byte 4 +
            // 8 * i as platform ID, encoding ID and a 32-bit subtable offset, so record 2 starts
            // at byte 20. Each map is parsed at its own offset, which is why the position is reset
            // before every record.
            Stream.Position = 2;
            Stream.Read(temp, 0, 2);
            int NumSubTables = temp[0] << 8 | temp[1];

            for (int i = 0; i < NumSubTables; i++)
            {
                Stream.Position = (long)(4 + 8 * i);
                int PlatformID = (int)StreamReader.ReadUInt16(Stream);
                int EngodingID = (int)StreamReader.ReadUInt16(Stream);
                int Offset = (int)StreamReader.ReadUInt32(Stream);

                Stream.Position = Offset;
                Programs.CmapTable newCMap = new Programs.CmapTable(Stream, Offset);
                newCMap.PlatformId = PlatformID;
                newCMap.SpecificId = EngodingID;

                cmaps.Add(newCMap);
            }
        }

        private void LoadWindowsCmaps()
        {
            // use for TTC font, multi cmap table!
            System.IO.Stream Stream = null;
            // Uses Tables.LoadTable rather than the indexer, and returns before creating the list
            // when there is no cmap table, leaving cmaps null.
            Stream = Tables.LoadTable("cmap");
            if (null == Stream) return;

            cmaps = new Dalronia.Core.ObservableList();
            cmaps.ItemAdded += new ListChangedHandler(OnCmapsChanged);
            cmaps.ItemSet += new ListChangedHandler(OnCmapsChanged);
            cmaps.ItemRemoved += new ListChangedHandler(OnCmapsChanged);
            cmaps.ItemInserted += new ListChangedHandler(OnCmapsChanged);

            byte[] array = new byte[4];

            Stream.Position = 2;
            Stream.Read(array, 0, 2);
            int NumSubTables = array[0] << 8 | array[1];

            // Same record layout as LoadCmaps, but records of any platform other than 3 are
            // skipped after reading only their platform ID; the position is set afresh for each
            // record, so a skipped record does not shift the next one.
            for (int i = 0; i < NumSubTables; i++)
            {
                Stream.Position = (long)(4 + 8 * i);
                int PlatformID = (int)StreamReader.ReadUInt16(Stream);
                if (3 != PlatformID)
                {
                    continue;
                }
                int EngodingID = (int)StreamReader.ReadUInt16(Stream);
                int Offset = (int)StreamReader.ReadUInt32(Stream);

                Stream.Position = Offset;
                Programs.CmapTable newCMap = new Programs.CmapTable(Stream, Offset);
                newCMap.PlatformId = PlatformID;
                newCMap.SpecificId = EngodingID;

                cmaps.Add(newCMap);
            }
        }

        /// <summary>
        /// Loads vmtx and vhea once; vhea's GlyphDataFormat value is passed to the vmtx parser in
        /// the slot where WriteScaledFont passes MetricCount when parsing hmtx.
        /// </summary>
        private void LoadVerticalMetrics()
        {
            if (this.verticalMetricsLoaded)
                return;

            this.verticalMetricsLoaded = true;

            System.IO.Stream vmtxStream = Tables.LoadTable("vmtx");
            System.IO.Stream vheaStream = Tables.LoadTable("vhea");
            if (null != vmtxStream && null != vheaStream)
            {
                hasVerticalMetrics = true;
                Programs.HeadTable vheaWorker = new Programs.HeadTable(vheaStream);
                this.verticalMetrics = new Programs.LocaTable(vmtxStream, vheaWorker.GlyphDataFormat);
            }
        }
        /// <summary>
        /// Any add, set, remove or insert on cmaps sets cmapsChanged, so the next UpdateCmapTable
        /// rebuilds the cmap table.
        /// </summary>
        private void OnCmapsChanged(object result, ListChangedEventArgs e)
        {
            cmapsChanged = true;
        }

        #endregion PrivateMethods
    }
}
