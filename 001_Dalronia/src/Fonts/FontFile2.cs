/*
 * Reads a TrueType or CFF-based OpenType font once and turns its header tables into em-relative
 * metrics that the drawing layer queries through IFontMetrics. The constructor checks the
 * four-byte signature and parses head, OS/2 and hhea. It loads optional kern and GSUB tables,
 * builds per-script baseline maps and horizontal and vertical metric sets, and then caches glyph
 * 0. Per-glyph boxes are loaded on demand into a locked Hashtable cache that the indexer and
 * AddGlyph fill, while substitution and kerning queries go straight to the parsed tables. Lengths
 * are divided by unitsPerEm, so results are fractions of the em rather than font units.
 */
using System;
using System.Xml.XPath;
using System.Collections;
using System.IO;
using Dalronia.Core;

namespace Dalronia.Fonts
{   
	using Rectangle2 = Dalronia.Core.Rectangle2;
	/// <summary>
	/// Holds one of trueTypeFont or openTypeFont, and the methods branch on isTrueType and
	/// FormatName to decide which parser to call.
	/// </summary>
	internal class FontFile2 : Dalronia.Drawing.Fonts.IFontMetrics
    {
        /// <summary>
        /// Stays null until a signature matches; the constructor throws if it is still null after
        /// both checks.
        /// </summary>
        public string FormatName;
        private TrueTypeFont trueTypeFont;
        private OpenTypeFont openTypeFont;
        private bool isTrueType;
        /// <summary>
        /// Cache from glyph id to GlyphBox, filled by LoadGlyph under a lock and read by the
        /// indexer.
        /// </summary>
        private Hashtable glyphBoxes;
        private Hashtable scriptBaselines;
        private Dalronia.Drawing.Fonts.GlyphMetrics horizontalMetrics;
        private Dalronia.Drawing.Fonts.GlyphMetrics verticalMetrics;
        /// <summary>
        /// Maps each MetricKey used in scriptBaselines to its horizontal offset in ems, so
        /// GetDistance can turn a script into a distance with two lookups.
        /// </summary>
        private Hashtable baselineOffsets;
        private KerningTable kerningTable;
        private SubstitutionTable substitutionTable;
        /// <summary>
        /// Divisor for every em-relative value below, taken from the head table.
        /// </summary>
        private double unitsPerEm;
        private double hheaLineGap;
        private double hheaAscender;
        private double hheaDescender;
        private double subscriptXOffset;
        private double subscriptYOffset;
        private double superscriptXOffset;
        private double superscriptYOffset;
        /// <summary>
        /// Set only in the TrueType branch and passed to GetAdvance when glyph advances are read.
        /// </summary>
        public int NumberOfHMetrics;
        /// <summary>
        /// Read only for TrueType fonts and passed to GetGlyphBounds; the CFF path does not use it.
        /// </summary>
        private int indexToLocFormat;
        private double smallLetterHeight;
        private double capitalLetterHeight;
        private Rectangle2 bounds;

		public FontFile2(FontFile fontFile)
        {
            // A stream the FontFile already holds is reused, otherwise the font is opened from its
            // path; either way the position is reset to 0 so the signature is read from the start.
            Stream stream = fontFile.fileStream;
            if (stream == null)
            {
                stream = File.OpenRead(fontFile.Path);
            }
            // 34 bytes covers the largest read below, the head fields from offset 18 through
            // indexToLocFormat at offset 50; smaller reads reuse the same buffer.
            byte[] buffer = new byte[34];
            stream.Position = 0;
            stream.Read(buffer, 0, 4);
            // The TrueType signature is the sfnt version 1.0 as bytes 00 01 00 00, and OpenType
            // fonts with CFF outlines start with the ASCII tag OTTO.
            string trueTypeSignature = "\0\u0001\0\0";
            string openTypeSignature = "OTTO";
            bool matches = true;
            int i;
            for (i = 0; i < 4; i++)
            {
                if (buffer[i] != trueTypeSignature[i])
                {
                    matches = false;
                }
            }
            if (matches)
            {
                trueTypeFont = new TrueTypeFont(stream, true);
                this.FormatName = "TrueType";
                isTrueType = true;
                Stream headTable = trueTypeFont.GetTable("head");
                if (headTable == null)
                {
                    throw new Exception("Required table 'head' is missing in TrueType font.");
                }
                // Per the OpenType head layout, unitsPerEm is at offset 18, xMin, yMin, xMax and
                // yMax at 36–43 (buffer 18–25) and indexToLocFormat at 50 (buffer 32–33), all
                // big-endian.
                headTable.Seek(18, SeekOrigin.Begin);
                headTable.Read(buffer, 0, 34);
                // Bytes combine high byte first, so 0x08 followed by 0x00 gives 2048 units per em.
                unitsPerEm = (uint)((buffer[0] << 8) | buffer[1]);
                int[] box = new int[4];
                for (int k = 0; k < 4; k++)
                {
                    // The cast to short makes each coordinate signed, so 0xFF 0x38 becomes -200
                    // rather than 65336.
                    box[k] = (short)((buffer[18 + 2 * k] << 8) | buffer[19 + 2 * k]);
                }
                indexToLocFormat = (short)((buffer[32] << 8) | buffer[33]);
                bounds = new Rectangle2((double)box[0] / unitsPerEm,
                    (double)box[1] / unitsPerEm,
                    (double)box[2] / unitsPerEm,
                    (double)box[3] / unitsPerEm);
                // The x glyph's height gives the small-letter height in ems; for example yMin 0
                // and yMax 1062 at 2048 units gives about 0.519. The box array is reused as the
                // output.
                if (fontFile.HasGlyph('x', false))
                {
                    trueTypeFont.GetGlyphBounds((int)fontFile.Glyphs[(int)'x'], box, indexToLocFormat);
                    smallLetterHeight = (box[3] - box[1]) / unitsPerEm;
                }
                // Fallback when the font has no x or its glyph is flat: a third of the font box
                // height, so a 1.2 em box gives 0.4.
                if (smallLetterHeight == 0) smallLetterHeight = bounds.Height / 3;
                if (fontFile.HasGlyph('X', false))
                {
                    trueTypeFont.GetGlyphBounds((int)fontFile.Glyphs[(int)'X'], box, indexToLocFormat);
                    capitalLetterHeight = (box[3] - box[1]) / unitsPerEm;
                }
                // Same fallback for X, but two thirds of the box height, so a 1.2 em box gives
                // 0.8.
                if (capitalLetterHeight == 0) capitalLetterHeight = bounds.Height * 2 / 3;
                Stream os2Table = trueTypeFont.GetTable("OS/2");
                if (os2Table != null)
                {
                    // OS/2 offset 14 starts at ySubscriptXOffset, so buffer 0–3 hold the subscript
                    // offsets and buffer 8–11 the superscript offsets at table offsets 22–25.
                    os2Table.Position = 14;
                    os2Table.Read(buffer, 0, 12);
                    subscriptXOffset = (short)((buffer[0] << 8) | buffer[1]) / unitsPerEm;
                    subscriptYOffset = (short)((buffer[2] << 8) | buffer[3]) / unitsPerEm;
                    superscriptXOffset = (short)((buffer[8] << 8) | buffer[9]) / unitsPerEm;
                    superscriptYOffset = (short)((buffer[10] << 8) | buffer[11]) / unitsPerEm;
                }
                Stream hheaTable = trueTypeFont.GetTable("hhea");
                if (hheaTable == null)
                {
                    throw new Exception("Required table 'hhea' is missing in TrueType font.");
                }
                // hhea holds ascender, descender and lineGap at offsets 4, 6 and 8 as signed
                // values, and numberOfHMetrics at offset 34.
                hheaTable.Seek(4, SeekOrigin.Begin);
                hheaTable.Read(buffer, 0, 6);
                hheaAscender = (short)((buffer[0] << 8) | buffer[1]) / unitsPerEm;
                hheaDescender = (short)((buffer[2] << 8) | buffer[3]) / unitsPerEm;
                hheaLineGap = (short)((buffer[4] << 8) | buffer[5]) / unitsPerEm;
                hheaTable.Seek(34, SeekOrigin.Begin);
                hheaTable.Read(buffer, 0, 2);
                // numberOfHMetrics is unsigned, so it is combined without the short cast.
                NumberOfHMetrics = (buffer[0] << 8) | buffer[1];
                // An empty table is assigned first so that GetKerning can call Contains without a
                // null check when the font has no kern table.
                kerningTable = new KerningTable();
                Stream kernTable = trueTypeFont.GetTable("kern");
                if (kernTable != null)
                {
                    kerningTable = new KerningTable(kernTable, true);
                }
                Stream gsubTable = trueTypeFont.GetTable("GSUB");
                if (gsubTable != null)
                {
                    // Without a GSUB table substitutionTable stays null, which GetSubstituteGlyph
                    // and GetSubstitutions check before use.
                    substitutionTable = new SubstitutionTable(gsubTable, true);
                }
            }
            matches = true;
            for (int j = 0; j < 4; j++)
            {
                if (buffer[j] != openTypeSignature[j])
                {
                    matches = false;
                }
            }
            if (matches)
            {
                this.FormatName = "OpenType";
                isTrueType = false;
                openTypeFont = new OpenTypeFont(stream, true);
                Stream headTable = openTypeFont.GetTableStream("head");
                if (headTable == null)
                {
                    throw new Exception("Required table 'head' is missing in OpenType font.");
                }
                headTable.Seek(18, SeekOrigin.Begin);
                // 26 bytes reach the bounding box at the same offsets as in the TrueType branch;
                // indexToLocFormat is not needed for CFF outlines.
                headTable.Read(buffer, 0, 26);
                unitsPerEm = (buffer[0] << 8) | buffer[1];
                int[] box = new int[4];
                for (int k = 0; k < 4; k++)
                {
                    box[k] = (short)((buffer[18 + 2 * k] << 8) | buffer[19 + 2 * k]);
                }
                bounds = new Rectangle2((double)box[0] / unitsPerEm,
                    (double)box[1] / unitsPerEm,
                    (double)box[2] / unitsPerEm,
                    (double)box[3] / unitsPerEm);
                if (fontFile.HasGlyph('x', false))
                {
                    openTypeFont.GetCffGlyphBounds((int)fontFile.Glyphs[(int)'x'], box);
                    smallLetterHeight = (box[3] - box[1]) / unitsPerEm;
                }
                if (smallLetterHeight == 0) smallLetterHeight = bounds.Height / 3;
                if (fontFile.HasGlyph('X', false))
                {
                    openTypeFont.GetCffGlyphBounds((int)fontFile.Glyphs[(int)'X'], box);
                    capitalLetterHeight = (box[3] - box[1]) / unitsPerEm;
                }
                if (capitalLetterHeight == 0) capitalLetterHeight = bounds.Height * 2 / 3;
                Stream os2Table = openTypeFont.GetTableStream("OS/2");
                if (os2Table != null)
                {
                    os2Table.Position = 14;
                    os2Table.Read(buffer, 0, 12);
                    subscriptXOffset = (short)((buffer[0] << 8) | buffer[1]) / unitsPerEm;
                    subscriptYOffset = (short)((buffer[2] << 8) | buffer[3]) / unitsPerEm;
                    superscriptXOffset = (short)((buffer[8] << 8) | buffer[9]) / unitsPerEm;
                    superscriptYOffset = (short)((buffer[10] << 8) | buffer[11]) / unitsPerEm;
                }
                Stream hheaTable = openTypeFont.GetTableStream("hhea");
                if (hheaTable == null)
                {
                    throw new Exception("Required table 'hhea' is missing in OpenType font."); 
                }
                hheaTable.Seek(4, SeekOrigin.Begin);
                hheaTable.Read(buffer, 0, 6);
                hheaAscender = (short)((buffer[0] << 8) | buffer[1]) / unitsPerEm;
                hheaDescender = (short)((buffer[2] << 8) | buffer[3]) / unitsPerEm;
                hheaLineGap = (short)((buffer[4] << 8) | buffer[5]) / unitsPerEm;
                kerningTable = new KerningTable();
                Stream kernTable = openTypeFont.GetTableStream("kern");
                if (kernTable != null)
                {
                    kerningTable = new KerningTable(kernTable, true);
                }
                Stream gsubTable = openTypeFont.GetTableStream("GSUB");
                if (gsubTable != null)
                {
                    substitutionTable = new SubstitutionTable(gsubTable, true);
                }
            }
            // Reached with FormatName null only when neither signature matched.
            if (FormatName == null)
            {
                throw new Exception("Font file format is not recognized.");
            }
            // Order matters: InitMetrics uses the hhea values and smallLetterHeight set above, and
            // LoadGlyph(0) creates glyphBoxes so the indexer finds a table.
            InitScriptBaselines();
            InitMetrics();
            LoadGlyph(0);
        }

		/// <summary>
		/// The vertical flag is ignored; with an ascent of 0.5 em the top is 0.9.
		/// </summary>
		public double GetTop(bool vertical)
        {
            return GetAscent()*1.8;
        }

		public double GetBottom(bool vertical)
        {
			return -0.1;
        }

        /// <summary>
        /// Half the ascent, so 0.5 em gives 0.25; the vertical flag is ignored.
        /// </summary>
        public double GetBaseline(bool vertical)
        {
            return GetAscent()/2;
        }

        public TrueTypeFont GetTrueTypeFont()
        {
            return trueTypeFont;
        }

        public OpenTypeFont GetOpenTypeFont()
        {
            return openTypeFont;
        }

        public bool LoadGlyph(int glyphId)
        {// loads glyph info for glyphId
            // The lock serialises cache fills so concurrent callers do not write the Hashtable at
            // the same time.
            lock (this)
            {
                int[] box = new int[4];
                if (glyphBoxes == null) glyphBoxes = new Hashtable();
                // A glyph already in the cache is not read again, so repeated loads of the same id
                // cost only a lookup.
                if (glyphBoxes[glyphId] == null)
                {
                    if (isTrueType)
                    {
                        trueTypeFont.GetGlyphBounds(glyphId, box, indexToLocFormat);
                        // The glyph's ink height plus the hhea line gap; yMin -10 and yMax 1500 at
                        // 2048 units with a 0.1 gap gives about 0.737 + 0.1 = 0.837.
                        double height = (box[3] - box[1]) / unitsPerEm + hheaLineGap;
                        glyphBoxes[glyphId] = new Dalronia.Drawing.Fonts.GlyphBox(trueTypeFont.GetAdvance(glyphId, NumberOfHMetrics) / unitsPerEm, height,
                            (double)box[0] / unitsPerEm, (double)box[1] / unitsPerEm,
                            (double)box[2] / unitsPerEm, (double)box[3] / unitsPerEm);
                    }
                    else
                        if (FormatName == "OpenType")
                        {
                            openTypeFont.GetCffGlyphBounds(glyphId, box);
                            double height = (box[3] - box[1]) / unitsPerEm + hheaLineGap;
                            glyphBoxes[glyphId] = new Dalronia.Drawing.Fonts.GlyphBox(openTypeFont.GetAdvanceWidth(glyphId) / unitsPerEm, height,
                                (double)box[0] / unitsPerEm, (double)box[1] / unitsPerEm,
                                (double)box[2] / unitsPerEm, (double)box[3] / unitsPerEm);
                        }
                }
            }
            // Returns true whether or not a box was stored.
            return true;
        }

        public int GetSubstituteGlyph(int glyphId, string feature, BaselineMode script)
        {
            if (substitutionTable == null) return glyphId;
            // The BaselineMode value is used as an index into ScriptCodes to get the script tag
            // GSUB is searched with.
            string scriptCode = ScriptTags.ScriptCodes[(int)script];
            int substitute = substitutionTable.FindSubstitute(glyphId, scriptCode, feature);
            // -1 from FindSubstitute means no substitution applies, so the original glyph is kept.
            if (substitute == -1) return glyphId;
            return substitute;
        }

        public ArrayList GetSubstitutions(int glyphId, BaselineMode script)
        {
            // Callers get null, not an empty list, when the font has no GSUB table.
            if (substitutionTable == null) return null;
            string scriptCode = ScriptTags.ScriptCodes[(int)script];
            return substitutionTable.GetSubstitutions(glyphId, scriptCode);
        }

        // The names the text shaper and FontFile call: a glyph in use is loaded into the glyph
        // cache; contextual forms are GSUB single substitutions, ligatures GSUB ligatures.
        public void AddGlyph(int glyphId)
        {
            LoadGlyph(glyphId);
        }

        public int GetContextualForm(int glyphId, string feature, BaselineMode script)
        {
            return GetSubstituteGlyph(glyphId, feature, script);
        }

        public ArrayList GetLigatures(int glyphId, BaselineMode script)
        {
            return GetSubstitutions(glyphId, script);
        }

        private void InitScriptBaselines()
        {
            // Latin, Cyrillic and Greek use the None baseline, the listed Indic scripts Ascender,
            // and Hiragana, Katakana and Han Descender; any other script falls back to None in
            // GetBox and GetDistance.
            scriptBaselines = new Hashtable();
            scriptBaselines.Add(BaselineMode.Latin, Dalronia.Drawing.Fonts.MetricKey.None);
            scriptBaselines.Add(BaselineMode.Cyrillic, Dalronia.Drawing.Fonts.MetricKey.None);
            scriptBaselines.Add(BaselineMode.Greek, Dalronia.Drawing.Fonts.MetricKey.None);
            scriptBaselines.Add(BaselineMode.Gujarati, Dalronia.Drawing.Fonts.MetricKey.Ascender);
            scriptBaselines.Add(BaselineMode.Devanagari, Dalronia.Drawing.Fonts.MetricKey.Ascender);
            scriptBaselines.Add(BaselineMode.Bengali, Dalronia.Drawing.Fonts.MetricKey.Ascender);
            scriptBaselines.Add(BaselineMode.Gurmukhi, Dalronia.Drawing.Fonts.MetricKey.Ascender);
            scriptBaselines.Add(BaselineMode.Tibetan, Dalronia.Drawing.Fonts.MetricKey.Ascender);
            scriptBaselines.Add(BaselineMode.Hiragana, Dalronia.Drawing.Fonts.MetricKey.Descender);
            scriptBaselines.Add(BaselineMode.Han, Dalronia.Drawing.Fonts.MetricKey.Descender);
            scriptBaselines.Add(BaselineMode.Katakana, Dalronia.Drawing.Fonts.MetricKey.Descender);
        }

        private void InitMetrics()
        {
            horizontalMetrics = new Dalronia.Drawing.Fonts.GlyphMetrics();
            // The bsln table is optional; without it the horizontal metrics are derived from the
            // hhea values instead.
            BaselineTable baselineTable = null;
            Stream bslnTable = null;
            if (isTrueType)
            {
                bslnTable = trueTypeFont.GetTable("bsln");
            }
            else if (FormatName == "OpenType")
            {
                bslnTable = openTypeFont.GetTableStream("bsln");
            }
            if (bslnTable != null)
            {
                baselineTable = new BaselineTable(bslnTable);
            }
            if (baselineTable != null)
            {
                // Each baseline value from the table is converted from font units to ems.
                horizontalMetrics.None = baselineTable.Baselines[0] / unitsPerEm;
                horizontalMetrics.Ascender = baselineTable.Baselines[2] / unitsPerEm;
                horizontalMetrics.Descender = baselineTable.Baselines[3] / unitsPerEm;
                horizontalMetrics.LineGap = baselineTable.Baselines[4] / unitsPerEm;
                horizontalMetrics.CapHeight = baselineTable.Baselines[1] / unitsPerEm;
                horizontalMetrics.StemH = hheaDescender;
                horizontalMetrics.StemV = hheaAscender;
                horizontalMetrics.XHeight = horizontalMetrics.None + smallLetterHeight / 2;
            }
            else
            {
                // Derived values, for example ascender 0.9 and descender -0.2 give CapHeight 0.35
                // and Descender (571.5 - 73) / 1000 ≈ 0.499.
                horizontalMetrics.None = 0;
                horizontalMetrics.StemV = hheaAscender;
                horizontalMetrics.StemH = hheaDescender;
                horizontalMetrics.CapHeight = (hheaAscender + hheaDescender) / 2;
                horizontalMetrics.Descender = (hheaAscender * 635.0 + hheaDescender * 365.0) / 1000;
                horizontalMetrics.Ascender = 5 * hheaDescender / 6;
                horizontalMetrics.LineGap = smallLetterHeight / 2;
                horizontalMetrics.XHeight = smallLetterHeight / 2;
            }
            // Holds only the three keys that appear as values in scriptBaselines, so GetDistance's
            // lookup always finds an entry.
            baselineOffsets = new Hashtable();
            baselineOffsets.Add(Dalronia.Drawing.Fonts.MetricKey.None, horizontalMetrics.None);
            baselineOffsets.Add(Dalronia.Drawing.Fonts.MetricKey.Ascender, horizontalMetrics.Ascender);
            baselineOffsets.Add(Dalronia.Drawing.Fonts.MetricKey.Descender, horizontalMetrics.Descender);
            verticalMetrics = new Dalronia.Drawing.Fonts.GlyphMetrics();
            // With ascender 0.9 and descender -0.2 this gives None -0.35, StemV 0.55 and StemH
            // -0.55.
            verticalMetrics.None = -(hheaAscender + hheaDescender) / 2;
            verticalMetrics.StemV = (hheaAscender - hheaDescender) / 2;
            verticalMetrics.StemH = (hheaDescender - hheaAscender) / 2;
            verticalMetrics.CapHeight = 0;
            verticalMetrics.Descender = (hheaAscender - hheaDescender) * 0.3;
            verticalMetrics.Ascender = hheaDescender / 3 - hheaAscender / 2;
            verticalMetrics.LineGap = smallLetterHeight / 2 - (hheaAscender + hheaDescender) / 2;
            verticalMetrics.XHeight = smallLetterHeight / 2 - (hheaAscender + hheaDescender) / 2;
        }

        /// <summary>
        /// Returns the cached box, loading it on a miss, and GlyphBox.NaN when no box can be
        /// produced.
        /// </summary>
        Dalronia.Drawing.Fonts.GlyphBox Dalronia.Drawing.Fonts.IFontMetrics.this[int glyphId]
        {
            get
            {
                if (glyphBoxes != null)
                {
                    object glyphBox = glyphBoxes[glyphId];
                    if (glyphBox != null)
                    {
                        return (Dalronia.Drawing.Fonts.GlyphBox)glyphBox;
                    }
                    // Loads on a miss and reads the cache again, because LoadGlyph stores the box
                    // rather than returning it.
                    LoadGlyph(glyphId);
                    glyphBox = glyphBoxes[glyphId];
                    if (glyphBox != null)
                    {
                        return (Dalronia.Drawing.Fonts.GlyphBox)glyphBox;
                    }
                }
                return Dalronia.Drawing.Fonts.GlyphBox.NaN;
            }
        }

        public Dalronia.Drawing.Fonts.MetricKey GetBox(BaselineMode script, bool vertical)
        {
            // Vertical text always uses CapHeight regardless of script.
            if (vertical) return Dalronia.Drawing.Fonts.MetricKey.CapHeight;
            if (scriptBaselines.ContainsKey(script))
            {
                return (Dalronia.Drawing.Fonts.MetricKey)scriptBaselines[script];
            }
            return Dalronia.Drawing.Fonts.MetricKey.None;
        }

        public Dalronia.Drawing.Fonts.GlyphMetrics GetPosition(Dalronia.Drawing.Fonts.MetricKey key, bool vertical)
        {
            // The key is not used; the whole metric set for the direction is returned.
            if (vertical) return verticalMetrics;
            return horizontalMetrics;
        }

        public double GetDistance(Dalronia.Drawing.Fonts.MetricKey key, BaselineMode script, bool vertical)
        {
            // verticalMetrics.CapHeight is set to 0 in InitMetrics, so vertical distance is 0.
            if (vertical) return verticalMetrics.CapHeight;
            Dalronia.Drawing.Fonts.MetricKey baselineKey;
            if (scriptBaselines.ContainsKey(script))
            {
                baselineKey = (Dalronia.Drawing.Fonts.MetricKey)scriptBaselines[script];
            }
            else
            {
                baselineKey = Dalronia.Drawing.Fonts.MetricKey.None;
            }
            // The cast holds because InitMetrics stores only doubles under these keys.
            return (double)baselineOffsets[baselineKey];
        }

		public double GetKerning(int glyphId, int nextGlyphId)
        {
            // A zero kern value is treated the same as no entry.
            if (kerningTable.Contains(glyphId))
            {
                int value = kerningTable.GetValue(glyphId, nextGlyphId);
                // Converted to ems, so -150 at 2000 units per em gives -0.075.
                if (value != 0) return value / unitsPerEm;
            }
            return 0;
        }

        public double GetAscent()
        {
            return smallLetterHeight;
        }

        public double GetDescent()
        {
            return capitalLetterHeight;
        }

        public double GetLineGap()
        {
            return hheaAscender;
        }

        public double GetCapHeight()
        {
            return hheaDescender;
        }

        public double GetXHeight()
        {
            return subscriptXOffset;
        }

        public double GetStemV()
        {
            return subscriptYOffset;
        }

        public double GetStemH()
        {
            return superscriptXOffset;
        }

        public double GetItalicAngle()
        {
            return superscriptYOffset;
        }

        /// <summary>
        /// The head table's bounding box in ems, set in the constructor.
        /// </summary>
        public Rectangle2 Bounds
        {
            get
            {
                return bounds;
            }
        }
    }
}
