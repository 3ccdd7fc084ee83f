/*
 * Converts a font into Adobe Font Metrics (AFM) text and writes it to an output stream. The
 * file-path overload opens both files and passes the streams on. The stream overload loads the
 * font, checks its kind and hands it to the matching format writer. Each writer writes the header
 * fields, the global metrics and one line per glyph, then any kerning pairs or composites, then
 * the closing marker. All text goes straight onto the stream as bytes through the small Write
 * helpers. The file also holds the byte-wise string comparer that sorts the kerning lines, and a
 * few plain data holders.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;


namespace Dalronia.Fonts {
  /// <summary>
  /// This class is used to convert TrueType, Type 1 and CFF fonts into AFM format.
  /// </summary>
  internal sealed class AfmWriter {
    /// <summary>
    /// Writes the integer x
    /// </summary>
    private static void WriteInt(Stream stream, int value) {
      // 13 chars can hold integer. Not very optimal allocation
      byte[] buffer = new byte[24];
      // Digits fill the buffer lowest first and are written back in reverse, so count is both the
      // number of digits and the read limit.
      int count = 0;

      // if number equals zero...
      if (value == 0) {
        // Zero needs its own branch because the digit loop below would not run at all and nothing
        // would be written; 0x30 is the character '0'.
        stream.WriteByte(0x30);
        return;
      }

      // checking if number is negative
      bool negative = false;
      if (value < 0) {
        negative = true;
        // The sign is taken off here so that the modulo below only ever sees non-negative values
        // and yields the digits 0 to 9.
        value *= -1;
      }

      // splitting number no separate chars
      while (value != 0) {
        // Adding 48 turns a digit into its ASCII character. For -305 the buffer holds '5','0','3'
        // after this loop.
        buffer[count++] = (byte)((value % 10) + 48);
        value /= 10;
      }

      // write minus
      if (negative) {
        stream.WriteByte(0x2D);
      }

      // printing number
      for (int i = 0; i < count; i++) {
        // Reads the buffer backwards, so the -305 example prints as '-','3','0','5'.
        stream.WriteByte(buffer[count - i - 1]);
      }
    }


    /// <summary>
    /// Writes the double x
    /// </summary>
    private static void WriteDouble(Stream stream, double value) {
      // integer part
      int digit = (int)value;
      // The cast truncates toward zero, so -2.5 gives -2 here, and WriteInt prints "-2" with the
      // sign.
      WriteInt(stream, digit);
      // What is left is the fraction with the value's own sign; taking the absolute value next
      // keeps the fraction digits positive, so -2.5 prints as "-2.5".
      value -= digit;

      // non-equal zero
      value = Math.Abs(value);

      // not very nice optimization
      if (value != 0.0d) {
        // The decimal point (0x2E) is written only when a fraction remains, so integral values
        // such as 250.0 print as "250". The CFF writer relies on this when it passes integers
        // through WriteDouble.
        stream.WriteByte(0x2E);
      }

      // fraction part
      while (value > 0.000001) {
        // Each pass shifts one decimal digit into the integer part and writes it. For 12.5 the
        // fraction 0.5 becomes 5.0, digit 5 is written and the remainder 0 ends the loop. The loop
        // stops once the remainder is no more than 0.000001.
        value *= 10.0;
        digit = (int)value;
        value -= digit;

        WriteInt(stream, digit);
      }

    }

    /// <summary>
    /// Writes string into stream
    /// </summary>
    private static void Write(Stream output, string text) {
      // Turns the text into bytes with the project's codec helper and writes them all in one call;
      // no line ending is added, so callers write "\r\n" themselves.
      byte[] buffer = Dalronia.Core.CodecUtils.GetBytes(text);
      output.Write(buffer, 0, buffer.Length);
    }

    #region CREATE FROM TRUETYPE FONT

    /// <summary>
    /// Performs convertion of TrueType font into AFM format. The data are taken from
    /// font file and are injected into appropriate AFM fields.
    /// </summary>
    public static bool Create(TrueTypeFont font, Stream output) {
      // used as buffer for read/write operations
      byte[] buffer = new byte[4];
      // Every metric that comes from a TrueType table below is scaled by 1000 / unitsPerEm to
      // AFM's 1000-unit em. With 2048 units, an advance of 1229 becomes 1229000 / 2048 ≈ 600.1,
      // which rounds to 600.
      double unitsPerEm = font.DefaultUnits;

      // this is quite slow, but we don't need more speed in this context
      NameTable nameTable = new NameTable(font.GetTable("name"));
      string fullName, version, notice, familyName;
      int platform = 3;
      int encoding = 0;
      int language = 0;

      // Name IDs 4, 1, 5 and 0 feed the full name, family name, version and notice in turn. The
      // same platform, encoding and language variables are passed by ref to each lookup, so any
      // change one lookup makes carries into the next. A missing record falls back to the font
      // name, to "1.0" or to an empty notice.
      int recordIndex = nameTable.FindRecordIndex(4, 1, ref platform, ref encoding, ref language);
      fullName = (recordIndex == -1) ? font.FontName : nameTable.GetValue(recordIndex);
      recordIndex = nameTable.FindRecordIndex(1, 1, ref platform, ref encoding, ref language);
      familyName = (recordIndex == -1) ? font.FontName : nameTable.GetValue(recordIndex);
      recordIndex = nameTable.FindRecordIndex(5, 1, ref platform, ref encoding, ref language);
      version = (recordIndex == -1) ? "1.0" : nameTable.GetValue(recordIndex);
      recordIndex = nameTable.FindRecordIndex(0, 1, ref platform, ref encoding, ref language);
      notice = (recordIndex == -1) ? "" : nameTable.GetValue(recordIndex);

      Write(output, "StartFontMetrics 4.1\r\n");
      Write(output, "FontName ");
      Write(output, font.FontName);
      Write(output, "\r\n"); ;
      Write(output, "FullName ");
      Write(output, fullName);
      Write(output, "\r\n");
      Write(output, "FamilyName ");
      Write(output, familyName);
      Write(output, "\r\n");

      // is font bold or light
      if (font.GetTable("OS/2") != null) {
        string weight = "Medium";
        Programs.Os2Table os2 = new Programs.Os2Table(font.GetTable("OS/2"));

        // Weight classes above 90 are cut to a single digit. 400 becomes 4, which stays Medium;
        // 700 becomes 7, which is Bold; 300 becomes 3, which is Light. Values of 90 or less are
        // compared as they are.
        int weightClass = os2.usWeightClass;
        if (weightClass > 90) {
          weightClass /= 100; // why? I've seen values such 400 or 900...
        }

        // Light is checked before Bold, so a full name that holds both words, or a low weight
        // class, gives Light. The name test is case-insensitive because the name is upper-cased
        // first.
        if (weightClass <= 3 || fullName.ToUpper().IndexOf("LIGHT") != -1) {
          weight = "Light";
        } else if (weightClass >= 6 || fullName.ToUpper().IndexOf("BOLD") != -1) {
          weight = "Bold";
        }

        Write(output, "Weight ");
        Write(output, weight);
        Write(output, "\r\n");
      }

      Write(output, "FontBBox ");
      // taking only four first values from array
      // since there may be variations of mi/ma properties
      int[] bbox = font.GlyphIds;

      // Writes four space-separated values, each scaled to the 1000-unit em and rounded like the
      // other metrics.
      for (int i = 0; i < 4; i++) {
        WriteInt(output, (int)Math.Round(bbox[i] * 1000 / unitsPerEm));
        output.WriteByte(0x20);
      }
      Write(output, "\r\n");
      Write(output, "Version ");
      // A version string such as "Version 2.10" becomes "VERSION 2.10" and then "2.10". Because
      // the whole string is upper-cased, any letters left in the rest come out in capitals.
      // Strings without the word are written unchanged.
      if (version.ToUpper().IndexOf("VERSION") != -1) {
        version = version.ToUpper();
        version = version.Replace("VERSION", "").Replace(" ", "");
      }
      Write(output, version);
      Write(output, "\r\n");
      Write(output, "Notice ");
      Write(output, notice);
      Write(output, "\r\n");

      Stream st;
      int xHeight, capHeight;
      // PCLT
      if ((st = font.GetTable("PCLT")) != null) {
        // no OOP approach
        st.Position = 10;
        // The x-height is read from byte offset 10 of the PCLT table as a big-endian unsigned
        // 16-bit value. After this read the position is 12.
        st.Read(buffer, 0, 2);
        xHeight = (int)StreamReader.ReadUInt16(buffer);

        // Skipping 4 bytes from 12 lands on offset 16, where the cap height is read.
        st.Seek(4, SeekOrigin.Current);
        st.Read(buffer, 0, 2);
        capHeight = (int)StreamReader.ReadUInt16(buffer);

        Write(output, "CapHeight ");
        WriteInt(output, (int)Math.Round(capHeight * 1000 / unitsPerEm));
        Write(output, "\r\n");
        Write(output, "XHeight ");
        WriteInt(output, (int)Math.Round(xHeight * 1000 / unitsPerEm));
        Write(output, "\r\n");
      }

      // hhea
      short ascender, descender;
      if ((st = font.GetTable("hhea")) != null) {
        // Offsets 4 to 7 hold two big-endian 16-bit values, which are read here as the ascender
        // and descender.
        st.Position = 4; // even if table defines version read first four bytes

        st.Read(buffer, 0, 4);
        // The cast to short keeps the sign of each 16-bit value, so bytes FF 38 give 0xFF38, which
        // is -200, and descenders stay negative.
        ascender = (short)((buffer[0] << 8) + buffer[1]);
        descender = (short)((buffer[2] << 8) + buffer[3]);

        Write(output, "Ascender ");
        WriteInt(output, (int)Math.Round(ascender * 1000 / unitsPerEm));
        Write(output, "\r\n");
        Write(output, "Descender ");
        WriteInt(output, (int)Math.Round(descender * 1000 / unitsPerEm));
        Write(output, "\r\n");

      }

      // post
      Programs.PostTable post = new Programs.PostTable(font.GetTable("post"));
      if (post != null) {
        Write(output, "ItalicAngle ");
        WriteDouble(output, post.ItalicAngle);
        Write(output, "\r\n");
        Write(output, "IsFixedPitch ");
        // Any non-zero fixed-pitch flag is written as "true".
        if (post.FixedPitch != 0) {
          Write(output, "true");
        } else {
          Write(output, "false");
        }
        Write(output, "\r\n");

        Write(output, "UnderlinePosition ");
        // The value is rounded to an int before WriteDouble, so these two lines print whole
        // numbers with no decimal point.
        WriteDouble(output, (int)Math.Round(post.UnderlinePosition * 1000 / unitsPerEm));
        Write(output, "\r\n");

        Write(output, "UnderlineThickness ");
        WriteDouble(output, (int)Math.Round(post.UnderlineThickness * 1000 / unitsPerEm));
        Write(output, "\r\n");
      }

      int count = font.GlyphCount;
      // An empty substitution table stands in when the font has no GSUB table, so the ligature
      // lookup in the loop needs no null check on the table itself.
      SubstitutionTable gsub = null;
      if (font.GetTable("GSUB") != null) {
        gsub = new SubstitutionTable(font.GetTable("GSUB"));
      } else {
        gsub = new SubstitutionTable();
      }
      TableSet glyphs = font.Glyphs;
      // Char metrics and composites are built in memory during a single pass over the glyphs. The
      // composite count is only known when that pass ends, and the composites block must follow
      // the kerning data in the output.
      MemoryStream charMetrics = new System.IO.MemoryStream();
      MemoryStream composites = new System.IO.MemoryStream();
      int compositeCount = 0;

      int index;
      for (index = 0; index < count; index++) {
        // WriteChar 1e was not recognized by Distiller
        // WX changed from the number 250.0 to 250;
        Write(charMetrics, "C -1 ; WX ");
        // Each glyph is written with code -1, scaled advance width, post-table name and scaled
        // bounds. Glyphs are visited by index from 0 to GlyphCount - 1, which is also the count
        // written in StartCharMetrics.
        WriteInt(charMetrics, (int)Math.Round(font.GetAdvanceWidth(index) * 1000 / unitsPerEm));
        Write(charMetrics, " ; N ");
        Write(charMetrics, post.GetName(index));

        Write(charMetrics, " ; B ");
        for (int j = 0; j < 4; j++) {
          WriteInt(charMetrics, (int)Math.Round(glyphs.Get(index).Bounds[j] * 1000 / unitsPerEm));
          charMetrics.WriteByte(0x20);
        }
        Write(charMetrics, ";");

        ArrayList ligatures = gsub.GetLigatures(index);
        if (ligatures != null) {
          for (int k = 0; k < ligatures.Count; k++) {
            ArrayList ligature = (ArrayList)ligatures[k];
            // Only entries with exactly two elements become " L " lines. Element 1 is written
            // first and element 0 second.
            if (ligature.Count == 2) {
              Write(charMetrics, " L " + post.GetName((int)ligature[1]) + " " +
                    post.GetName((int)ligature[0]) + " ;");
            }
          }
        }
        Write(charMetrics, "\r\n");

        // For a composite glyph, a CC line records its name and component count. Each component
        // then adds a PCC entry with its glyph name and the offsets from Transform[4] and
        // Transform[5], truncated to int and not scaled by unitsPerEm.
        if (glyphs.Get(index).IsComposite) {
          compositeCount++;

          Programs.CompositeGlyph composite = (Programs.CompositeGlyph)glyphs.Get(index);
          Write(composites, "CC ");
          Write(composites, post.GetName(index));
          composites.WriteByte(0x20);
          WriteInt(composites, composite.Components.Count);
          composites.WriteByte(0x3B);
          GlyphComponent component = null;
          for (int c = 0; c < composite.Components.Count; c++) {
            component = (GlyphComponent)composite.Components[c];
            Write(composites, " PCC ");
            Write(composites, post.GetName(component.GlyphIndex));
            composites.WriteByte(0x20);
            WriteInt(composites, (int)component.Transform[4]);
            composites.WriteByte(0x20);
            WriteInt(composites, (int)component.Transform[5]);
            composites.WriteByte(0x3B);
          }
          Write(composites, "\r\n");
        }
      }


      Write(output, "StartCharMetrics ");
      WriteInt(output, count);
      Write(output, "\r\n");

      // The buffer is replaced with a 4096-byte one for copying the in-memory streams. The 4-byte
      // buffer is no longer needed once the table reads are done.
      buffer = new byte[4096];
      int bytesRead = 0;

      charMetrics.Position = 0;
      // Copies in 4096-byte chunks and stops on the first short read. A stream whose length is an
      // exact multiple of 4096 ends with one extra read of 0 bytes, which writes nothing.
      do {
        bytesRead = charMetrics.Read(buffer, 0, 4096);
        output.Write(buffer, 0, bytesRead);
      } while (bytesRead == 4096);

      Write(output, "EndCharMetrics\r\n");

      // kerns
      if (font.GetTable("kern") != null) {
        KerningTable kern = new KerningTable(font.GetTable("kern"));

        // Only subtable 1 is used; an empty or missing list writes no kerning section at all.
        SortedList pairs = kern.GetSubtable(1);
        if (pairs != null && pairs.Count != 0) {
          Write(output, "StartKernData\r\n");
          Write(output, "StartKernPairs ");
          WriteInt(output, pairs.Count);
          Write(output, "\r\n");

          ArrayList lines = new ArrayList();
          for (index = 0; index < pairs.Count; index++) {
            uint key = (uint)pairs.GetKey(index);
            // The key packs the two glyph indices, left in the high 16 bits and right in the low
            // 16 bits. Key 0x00240031 gives left 36 and right 49.
            int left = (int)(key / 0x10000); // from key
            int right = (int)(key % 0x10000);

            string line;
            line = "KPX " + post.GetName(left) + " " + post.GetName(right) + " ";
            line += Convert.ToString((int)Math.Round((int)pairs.GetByIndex(index) * 1000 / unitsPerEm));
            line += "\r\n";

            lines.Add(line);
          }

          // The finished lines are sorted with the byte-wise comparer, so the pairs appear in
          // ordinal order of their "KPX left right" text and not in key order.
          lines.Sort(new OrdinalStringComparer());

          for (int i = 0; i < lines.Count; i++) {
            Write(output, (string)lines[i]);
          }
          Write(output, "EndKernPairs\r\n");
          Write(output, "EndKernData\r\n");
        }
      }

      // The composites block is written only when at least one composite glyph was found. It
      // reuses the 4096-byte buffer and the same copy loop as the char metrics.
      if (compositeCount != 0) {
        Write(output, "StartComposites ");
        WriteInt(output, compositeCount);
        Write(output, "\r\n");

        composites.Position = 0;
        do {
          bytesRead = composites.Read(buffer, 0, 4096);
          output.Write(buffer, 0, bytesRead);
        } while (bytesRead == 4096);

        Write(output, "EndComposites\r\n");
      }

      Write(output, "EndFontMetrics\r\n");
      return true;
    }
    #endregion


    #region CREATE FROM TYPE 1 FONT FORMAT

    /// <summary>
    /// Creates AFM font from Type 1 representation.
    /// </summary>
    public static bool Create(Programs.Type1Font font, Stream output) {
      CffValue value;


      Write(output, "StartFontMetrics 4.1\r\n");

      value = font[PostScriptKeywords.FontName];
      if (value != null && value.Type == CffValueType.Name) {
        Write(output, "FontName ");
        Write(output, value.ToString());
        Write(output, "\r\n");
      }

      // we don't throw exception if CFFTopDict is corrupted (this is not necessary
      // FullName, FamilyName, Weight aren't required by AFM file format
      DictionaryValue fontInfo = font[PostScriptKeywords.FontInfo] as DictionaryValue;
      // FontInfo entries are written only when present and of string type. A missing FontInfo
      // dictionary drops the names, version, notice and direction block without raising an error.
      if (fontInfo != null) {
        value = fontInfo[PostScriptKeywords.FullName];
        if (value != null && value.Type == CffValueType.String) {
          Write(output, "FullName ");
          Write(output, value.ToString());
          Write(output, "\r\n");
        }

        value = fontInfo[PostScriptKeywords.FamilyName];
        if (value != null && value.Type == CffValueType.String) {
          Write(output, "FamilyName ");
          Write(output, value.ToString());
          Write(output, "\r\n");
        }

        value = fontInfo[PostScriptKeywords.Weight];
        if (value != null && value.Type == CffValueType.String) {
          Write(output, "Weight ");
          Write(output, value.ToString());
          Write(output, "\r\n");
        }
      }

      value = font[PostScriptKeywords.FontBBox];
      if (value != null && value.Type == CffValueType.Array) {
        Write(output, "FontBBox ");
        for (int i = 0; i < 4; i++) {
          // Each of the four bounding-box numbers is read as a double and written unscaled, since
          // Type 1 values are used as they are stored.
          WriteDouble(output, (((ArrayValue)value)[i] as NumericBase).AsDouble);
          output.WriteByte(0x20);
        }
        Write(output, "\r\n");
      }

      if (fontInfo != null) {
        value = fontInfo[PostScriptKeywords.Version];
        if (value != null && value.Type == CffValueType.String) {
          Write(output, "Version ");
          Write(output, value.ToString());
          Write(output, "\r\n");
        }

        value = fontInfo[PostScriptKeywords.Notice];
        if (value != null && value.Type == CffValueType.String) {
          Write(output, "Notice ");
          Write(output, value.ToString());
          Write(output, "\r\n");
        }
      }

      // we need to check here font type
      value = font[PostScriptKeywords.EncodingKey];
      // A name value for the encoding is reported as AdobeStandardEncoding and any other value
      // type as FontSpecific. No EncodingScheme line is written when the key is absent.
      if (value != null) {
        if (value.Type == CffValueType.Name) {
          Write(output, "EncodingScheme AdobeStandardEncoding");
          Write(output, "\r\n");
        } else {
          Write(output, "EncodingScheme FontSpecific");
          Write(output, "\r\n");
        }
      }

      // OPTIONAL
      DictionaryValue privateDict = font[PostScriptKeywords.PrivateKey] as DictionaryValue;
      if (privateDict != null) {
        value = privateDict[PostScriptKeywords.StdHW];
        if (value != null && value.Type == CffValueType.Array) {
          Write(output, "StdHW ");
          WriteDouble(output, (((ArrayValue)value)[0] as NumericBase).AsDouble);
          Write(output, "\r\n");
        }

        value = privateDict[PostScriptKeywords.StdVW];
        if (value != null && value.Type == CffValueType.Array) {
          Write(output, "StdVW ");
          WriteDouble(output, (((ArrayValue)value)[0] as NumericBase).AsDouble);
          Write(output, "\r\n");
        }
      }

      // contains information about directions
      int directionCount = 0;
      // The count is taken from which of the four keys are present, not from their types.
      // StartDirection and EndDirection are written only when at least one is found.
      if (fontInfo != null) {
        if (fontInfo[PostScriptKeywords.UnderlinePosition] != null) {
          directionCount++;
        }

        if (fontInfo[PostScriptKeywords.UnderlineThickness] != null) {
          directionCount++;
        }

        if (fontInfo[PostScriptKeywords.IsFixedPitch] != null) {
          directionCount++;
        }

        if (fontInfo[PostScriptKeywords.ItalicAngle] != null) {
          directionCount++;
        }

        if (directionCount != 0) {
          Write(output, "StartDirection ");
          WriteInt(output, directionCount);
          Write(output, "\r\n");
        }

        value = fontInfo[PostScriptKeywords.UnderlinePosition];
        if (value != null) {
          Write(output, "UnderlinePosition ");
          WriteDouble(output, (value as NumericBase).AsDouble);
          Write(output, "\r\n");
        }

        value = fontInfo[PostScriptKeywords.UnderlineThickness];
        if (value != null) {
          Write(output, "UnderlineThickness ");
          WriteDouble(output, (value as NumericBase).AsDouble);
          Write(output, "\r\n");
        }

        value = fontInfo[PostScriptKeywords.ItalicAngle];
        if (value != null) {
          Write(output, "ItalicAngle ");
          WriteDouble(output, (value as NumericBase).AsDouble);
          Write(output, "\r\n");
        }

        value = fontInfo[PostScriptKeywords.IsFixedPitch];
        // IsFixedPitch is written only for a boolean value, as that value's ToString result.
        if (value != null && value.Type == CffValueType.Boolean) {
          Write(output, "IsFixedPitch ");
          Write(output, value.IsTrue.ToString());
          Write(output, "\r\n");
        }

        if (directionCount != 0) {
          Write(output, "EndDirection");
          Write(output, "\r\n");
        }
      }

      DictionaryValue charStrings = font.CharStrings;
      int charStringCount = charStrings.Count;

      Write(output, "StartCharMetrics ");
      // The count written is one less than the number of CharStrings entries.
      WriteInt(output, charStringCount - 1);
      Write(output, "\r\n");

      // we will remember all used glyph names in order to spot
      // glyphs that still are not referenced
      Hashtable usedNames = new Hashtable();

      // The first pass walks codes 0 to 255 of the font's encoding. Each named code is measured
      // with MeasureGlyph, which fills the shared bounds array and width on every call, so both
      // must be written before the next glyph is measured.
      PostScriptEncoding encoding = font.Encoding;
      string glyphName;

      int[] bounds = new int[4];
      int width = 0;

      int code;
      for (code = 0; code < 256; code++) {
        glyphName = encoding.GetGlyphName(code);

        if (glyphName != ".notdef") {
          Write(output, "C ");
          WriteInt(output, code);
          Write(output, " ; WX ");
          font.MeasureGlyph(glyphName, bounds, ref width);

          WriteInt(output, width);
          Write(output, " ; N ");
          Write(output, glyphName);

          Write(output, " ; B ");
          for (int i = 0; i < 4; i++) {
            WriteInt(output, bounds[i]);
            output.WriteByte(0x20);
          }

          Write(output, ";\r\n");
        }

        // Every name seen is recorded, including .notdef, so the second pass does not repeat any
        // encoded glyph.
        usedNames[glyphName] = true;
      }

      string name = "";
      foreach (NameValue key in font.CharStrings.Keys) {
        name = key.ToString();

        // The second pass adds each CharStrings glyph the encoding never reached, with code -1,
        // and skips .notdef.
        if (!usedNames.ContainsKey(name) && name != ".notdef") {
          font.MeasureGlyph(name, bounds, ref width);

          Write(output, "C -1 ; WX ");
          WriteInt(output, width);

          Write(output, " ; N ");
          Write(output, name);

          Write(output, " ; B ");
          for (int i = 0; i < 4; i++) {
            WriteInt(output, bounds[i]);
            output.WriteByte(0x20);
          }

          Write(output, ";\r\n");
        }
      }

      Write(output, "EndCharMetrics");
      Write(output, "\r\n");
      Write(output, "EndFontMetrics\r\n");

      return true;
    }

    #endregion


    #region CREATE FROM CFF FONT FORMAT
    /// <summary>
    /// Open CFF font and create AFM file bases on this font.
    /// </summary>
    public static bool Create(CffFontFile font, Stream output) {
      CffValue value;

      Write(output, "StartFontMetrics 4.1\r\n");
      Write(output, "FontName ");
      Write(output, font.FontName);
      Write(output, "\r\n");


      value = font[PostScriptKeywords.FullName];
      if (value != null && value.Type == CffValueType.Array) {
        Write(output, "FullName ");
        // In this format the string fields are arrays whose first element is a string ID.
        // GetString turns that ID into the text, and fields of any other type are skipped.
        Write(output, font.GetString((((ArrayValue)value)[0] as NumericBase).AsInt));
        Write(output, "\r\n");
      }

      value = font[PostScriptKeywords.FamilyName];
      if (value != null && value.Type == CffValueType.Array) {
        Write(output, "FamilyName ");
        Write(output, font.GetString((((ArrayValue)value)[0] as NumericBase).AsInt));
        Write(output, "\r\n");
      }

      value = font[PostScriptKeywords.Weight];
      if (value != null && value.Type == CffValueType.Array) {
        Write(output, "Weight ");
        Write(output, font.GetString((((ArrayValue)value)[0] as NumericBase).AsInt));
        Write(output, "\r\n");
      }

      value = font[PostScriptKeywords.FontBBox];
      if (value != null && value.Type == CffValueType.Array) {
        Write(output, "FontBBox ");
        for (int i = 0; i < 4; i++) {
          WriteDouble(output, (((ArrayValue)value)[i] as NumericBase).AsDouble);
          output.WriteByte(0x20);
        }
        Write(output, "\r\n");
      }

      value = font[PostScriptKeywords.Version];
      if (value != null && value.Type == CffValueType.Array) {
        Write(output, "Version ");
        Write(output, font.GetString((((ArrayValue)value)[0] as NumericBase).AsInt));
        Write(output, "\r\n");
      }

      value = font[PostScriptKeywords.Notice];
      if (value != null && value.Type == CffValueType.Array) {
        Write(output, "Notice ");
        Write(output, font.GetString((((ArrayValue)value)[0] as NumericBase).AsInt));
        Write(output, "\r\n");
      }

      value = font[PostScriptKeywords.EncodingKey];
      // A missing or numeric encoding entry counts as AdobeStandardEncoding; any other type counts
      // as FontSpecific.
      if (value == null || value.Type == CffValueType.Numeric) {
        Write(output, "EncodingScheme AdobeStandardEncoding");
        Write(output, "\r\n");
      } else {
        Write(output, "EncodingScheme FontSpecific");
        Write(output, "\r\n");
      }

      // OPTIONAL
      DictionaryValue privateDict = font[PostScriptKeywords.PrivateKey] as DictionaryValue;
      if (privateDict != null) {
        value = privateDict[PostScriptKeywords.StdHW];
        if (value != null && value.Type == CffValueType.Array) {
          Write(output, "StdHW ");
          WriteDouble(output, (((ArrayValue)value)[0] as NumericBase).AsDouble);
          Write(output, "\r\n");
        }

        value = privateDict[PostScriptKeywords.StdVW];
        if (value != null && value.Type == CffValueType.Array) {
          Write(output, "StdVW ");
          WriteDouble(output, (((ArrayValue)value)[0] as NumericBase).AsDouble);
          Write(output, "\r\n");
        }

      }

      // This writer always writes the direction block with all four entries. Absent values fall
      // back to -100 for underline position, 50 for thickness, 0 for italic angle and false for
      // fixed pitch.
      Write(output, "StartDirection 4");
      Write(output, "\r\n");

      Write(output, "UnderlinePosition ");
      value = font[PostScriptKeywords.UnderlinePosition];
      if (value != null && value.Type == CffValueType.Array) {
        // The position and thickness are read as ints, so any fraction is dropped before they are
        // written.
        WriteDouble(output, (((ArrayValue)value)[0] as NumericBase).AsInt);
      } else {
        WriteDouble(output, -100.0);
      }
      Write(output, "\r\n");

      Write(output, "UnderlineThickness ");
      value = font[PostScriptKeywords.UnderlineThickness];
      if (value != null && value.Type == CffValueType.Array) {
        WriteDouble(output, (((ArrayValue)value)[0] as NumericBase).AsInt);
      } else {
        WriteDouble(output, 50.0);
      }
      Write(output, "\r\n");

      Write(output, "ItalicAngle ");
      value = font[PostScriptKeywords.ItalicAngle];
      if (value != null && value.Type == CffValueType.Array) {
        WriteDouble(output, (((ArrayValue)value)[0] as NumericBase).AsDouble);
      } else {
        WriteDouble(output, 0.0);
      }
      Write(output, "\r\n");

      Write(output, "IsFixedPitch ");
      value = font[PostScriptKeywords.IsFixedPitch];
      if (value != null && value.Type == CffValueType.Array) {
        Write(output, ((ArrayValue)value)[0].IsTrue.ToString());
      } else {
        Write(output, "false");
      }
      Write(output, "\r\n");

      Write(output, "EndDirection");
      Write(output, "\r\n");

      int glyphCount = font.GlyphCount;

      Write(output, "StartCharMetrics ");
      // Integer counts, codes, widths and bounds go through WriteDouble here; with no fraction
      // they print the same as WriteInt would.
      WriteDouble(output, glyphCount - 1);
      Write(output, "\r\n");

      Hashtable usedGlyphs = new Hashtable();

      CharCodeEncoding encoding = font.Encoding;
      string glyphName = "";
      int glyph = 0;
      int[] bounds = new int[4];
      int width = 0;

      int code;
      for (code = 0; code < 256; code++) {
        // The encoding maps each code from 0 to 255 to a glyph ID, and 0 means the code is
        // unmapped and is skipped. Mapped glyphs are recorded by ID so that the second pass leaves
        // them out.
        glyph = encoding.GetCode(code);
        if (glyph != 0) {
          usedGlyphs[glyph] = 1;
          glyphName = font.GetString(encoding.Table.GetStringId(glyph));

          Write(output, "C ");
          WriteDouble(output, code);
          Write(output, " ; WX ");
          // GetGlyphBounds fills the shared bounds array and width for this glyph, so they are
          // written right after the call.
          font.GetGlyphBounds(glyph, bounds, ref width);
          WriteDouble(output, width);

          Write(output, " ; N ");
          Write(output, glyphName);

          Write(output, " ; B ");
          for (int i = 0; i < 4; i++) {
            WriteDouble(output, bounds[i]);
            output.WriteByte(0x20);
          }
          Write(output, ";\r\n");
        }
      }

      // Starting from 1 leaves out glyph 0 in this pass. Every other glyph the encoding did not
      // reach is written with code -1.
      for (int gid = 1; gid < glyphCount; gid++) {
        if (!usedGlyphs.ContainsKey(gid)) {
          Write(output, "C -1 ; WX ");
          font.GetGlyphBounds(gid, bounds, ref width);
          WriteDouble(output, width);

          Write(output, " ; N ");
          // The glyph's name is found through the encoding table's string ID for the glyph index,
          // then resolved with GetString.
          glyphName = font.GetString(encoding.Table.GetStringId(gid));
          Write(output, glyphName);

          Write(output, " ; B ");
          for (int i = 0; i < 4; i++) {
            WriteDouble(output, bounds[i]);
            output.WriteByte(0x20);
          }

          Write(output, ";\r\n");
        }
      }

      Write(output, "EndCharMetrics");
      Write(output, "\r\n");


      Write(output, "EndFontMetrics\r\n");
      return true;
    }
    #endregion

    #region FONT DETECTED AUTOMATICALLY

    /// <summary>
    /// Detects the font format from the stream and writes its AFM data.
    /// </summary>
    public static bool Create(Stream input, Stream output) {
      Programs.Font font = Programs.Font.Load(input);

      // Each known kind is cast to the type its Create overload takes and passed on with the same
      // output stream.
      switch (font.Kind) {
        case FontKind.TrueType2:
          return Create((TrueTypeFont)font, output);
        case FontKind.CompactFontFormat:
          return Create((Programs.Type1Font)font, output);
        case FontKind.Cff:
          return Create((CffFontFile)font, output);
      }

      // Any other font kind writes nothing and returns false; the format writers themselves always
      // return true.
      return false;
    }

    /// <summary>
    /// Reads the source font file and generates the afm file.
    /// </summary>
    public static bool Create(string sourcePath, string afmPath) {
      // The source is opened read-only, and the AFM file is created or truncated. Both streams are
      // disposed when the conversion returns or throws.
      using (FileStream input = File.Open(sourcePath, FileMode.Open, FileAccess.Read))
      using (FileStream afm = File.Open(afmPath, FileMode.Create, FileAccess.ReadWrite)) {
        return Create(input, afm);
      }
    }
    #endregion
  }

  internal class OrdinalStringComparer : IComparer {
    public int Compare(object x, object y) {
      // Only pairs of strings are compared; any other pair counts as equal and returns 0.
      if (x is string && y is string) {
        byte a = 0;
        int position = 0;
        byte b = 0;

        while (a == b) {
          // When one string runs out first, it sorts before the other, so "KPX A" comes before
          // "KPX AB". Two strings that match to the same length are equal.
          if ((x as string).Length == position) {
            if ((y as string).Length == position) {
              return 0;
            } else {
              return -1;
            }
          } else if ((y as string).Length == position) {
            return 1;
          }

          // Each char is cast to a byte, so only its low 8 bits take part and chars above 0xFF
          // compare by that byte alone. At the first differing byte, the lower one sorts first.
          a = (byte)(x as string)[position];
          b = (byte)(y as string)[position];
          if (a < b) {
            return -1;
          }

          if (a > b) {
            return 1;
          }

          position++;
        }
      }

      return 0;
    }
  }

  internal class GlyphNameResolver {
    public int GetGlyphIndex(string name) {
      return 0;
    }
  }

  internal class GlyphLookupTables {
    public GlyphNameResolver PrimaryLookup;
    public GlyphNameResolver SecondaryLookup;

    public GlyphLookupTables(Stream stream) {
      PrimaryLookup = new GlyphNameResolver();
      SecondaryLookup = new GlyphNameResolver();
    }
  }

  internal class FontSummary {
    public int WeightClass;
    public double ItalicAngle;
    /// <summary>
    /// The bounding box is allocated with four entries up front.
    /// </summary>
    public int[] FontBBox = new int[4];
  }

  /// <summary>
  /// Stores more detailed information extracted from the Type 1 font
  /// </summary>
  internal class FontNames {
    /// <summary>
    /// The three name fields start as "Undefined" and the other three as empty strings, so each
    /// field holds a non-null string even when it is never set.
    /// </summary>
    public string FontName = "Undefined";
    public string FamilyName = "Undefined";
    public string FullName = "Undefined";
    public string Copyright = "";
    public string Notice = "";
    public string Version = "";
  }
}
