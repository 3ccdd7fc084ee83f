/*
 * Wraps a parsed CFF container (CffFont) and exposes one of its fonts at a time through the
 * Programs.Font interface, with reads and edits of glyphs, strings and dictionaries. Selecting a
 * font reads its top DICT and derives the per-font state from it: the glyph count, a
 * charset-backed encoding, the FDArray, a lazily read FDSelect map and cached default and nominal
 * widths. Glyph reads build a Type1CharString from the CharStrings entry and run it with this
 * object as context, which resolves subroutines and Private DICT widths through the FDSelect map.
 * Edits change the in-memory arrays directly. FlushTables writes a changed charset or FDSelect
 * back into the top DICT, which must happen before switching fonts or saving.
 */
using System;
using System.IO;
using Dalronia.Core;
using System.Collections;

namespace Dalronia.Fonts
{
	using GlyphRefType = Dalronia.Fonts.CffGlyphRef.GlyphReferenceKind;

/// <summary>
/// All per-font fields describe the font at fontIndex and are rebuilt together whenever the
/// selection or its top DICT changes.
/// </summary>
internal class CffFont2 : Programs.Font
{
  /// <summary>
  /// Maps each glyph index to an index into fontDicts, read from the FDSelect data on first use.
  /// Its values also index defaultWidths and nominalWidths.
  /// </summary>
  public LazyIntList glyphMap;
  private int    fontCount;
  private int    fontIndex;
  /// <summary>
  /// The underlying container that holds the names, top DICTs, strings and global subroutines
  /// shared by every font in the set.
  /// </summary>
  private CffFont cff;
  /// <summary>
  /// Built from the Charset entry of the selected top DICT; when IsDirty is set, FlushTables and
  /// SaveToStream write it back.
  /// </summary>
  private GlyphEncodingTable encoding;
  /// <summary>
  /// Tracked apart from the CharStrings array and used as the upper bound in the replace, insert
  /// and remove checks; the add, insert and remove methods update it by hand.
  /// </summary>
  private int    charStringCount;
  /// <summary>
  /// Set before a charstring is evaluated so that GetLocalSubr with useCurrentGlyph can find the
  /// FD, and so the Private DICT, of the glyph being run.
  /// </summary>
  private int    currentGlyph;
  private ArrayValue fontDicts;
  /// <summary>
  /// One entry per FDArray element, in FDArray order, filled by BuildWidthTables. A missing value
  /// is stored as 0.
  /// </summary>
  private System.Collections.ArrayList defaultWidths = new System.Collections.ArrayList();
  private System.Collections.ArrayList nominalWidths = new System.Collections.ArrayList();

    // Create new CFF font from file.
    public CffFont2(string path)
    {
        // The three public-facing constructors run the same sequence: pick font 0, count
        // CharStrings, build the encoding, take the FDArray, wrap FDSelect and cache the widths.
        cff = new CffFont(path);
        fontCount = cff.Names.Count;
        fontIndex = 0;

        // CurrentDict depends on fontIndex, so fontIndex must be set before this read.
        DictionaryValue dict = CurrentDict;

        charStringCount = 0;
        if (dict != null && dict[PostScriptKeywords.CharStrings] != null) 
            charStringCount = ((ArrayValue)dict[PostScriptKeywords.CharStrings]).Count;

        // The encoding is built with the glyph count, so charStringCount must be known first.
        encoding = new GlyphEncodingTable(dict[PostScriptKeywords.Charset], charStringCount);

        fontDicts = dict[PostScriptKeywords.FDArray] as ArrayValue;
        // The FDSelect entry is cast straight to SubStream2, so a top DICT without one fails here
        // rather than giving an empty map.
        glyphMap = new LazyIntList(((SubStream2)dict[PostScriptKeywords.FDSelect]).InputStream, charStringCount);

        BuildWidthTables();
    }

    // Create new CFF font from stream.
    public CffFont2(Stream stream)
    {
        fontIndex = 0;
        cff = new CffFont(stream);
        fontCount = cff.Names.Count;

        DictionaryValue dict = CurrentDict;
        charStringCount = 0;
        if (dict != null && dict[PostScriptKeywords.CharStrings] != null) 
            charStringCount = ((ArrayValue)dict[PostScriptKeywords.CharStrings]).Count;

        encoding = new GlyphEncodingTable(dict[PostScriptKeywords.Charset], charStringCount);

        fontDicts = dict[PostScriptKeywords.FDArray] as ArrayValue;
        glyphMap = new LazyIntList(((SubStream2)dict[PostScriptKeywords.FDSelect]).InputStream, charStringCount);

        BuildWidthTables();
    }

    // Create new CFF font from parts.
    internal CffFont2(CffFont font)
    {
        fontIndex = 0;
        cff = font;
        fontCount = cff.Names.Count;

        DictionaryValue dict = CurrentDict;
        charStringCount = 0;
        if (dict != null && dict[PostScriptKeywords.CharStrings] != null) 
            charStringCount = ((ArrayValue)dict[PostScriptKeywords.CharStrings]).Count;

        encoding = new GlyphEncodingTable(dict[PostScriptKeywords.Charset], charStringCount);

        fontDicts = dict[PostScriptKeywords.FDArray] as ArrayValue;
        glyphMap = new LazyIntList(((SubStream2)dict[PostScriptKeywords.FDSelect]).InputStream, charStringCount);

        BuildWidthTables();
    }

    /// <summary>
    /// Takes the glyph count from the caller instead of counting CharStrings, and builds neither
    /// the encoding nor the width tables. Only fontDicts and glyphMap are set up.
    /// </summary>
    internal CffFont2(CffFont font, bool raw, int charStringCount)
    {
        fontIndex = 0;
        cff = font;
        fontCount = cff.Names.Count;

        DictionaryValue dict = CurrentDict;
        this.charStringCount = charStringCount;


        fontDicts = dict[PostScriptKeywords.FDArray] as ArrayValue;
        glyphMap = new LazyIntList(((SubStream2)dict[PostScriptKeywords.FDSelect]).InputStream, charStringCount);
    }

    public override FontKind Kind
    {
        get
        {
            return FontKind.Cff2;
        }
    }

    /// <summary>
    /// Returns the first number of the top DICT's ItalicAngle entry as a double, or 0 when the
    /// entry is absent.
    /// </summary>
    public override double Scale
    {
        get
        {
            if (this[PostScriptKeywords.ItalicAngle] == null)
                return 0;

            return ((NumericBase)((ArrayValue)this[PostScriptKeywords.ItalicAngle])[0]).AsDouble;
        }
    }

    public override Stream DataStream
    {
        get
        {
            return cff.GetStream();
        }
    }

    /// <summary>
    /// Looks for an FSType value in the text of the string named by the top DICT's PostScript
    /// entry. It returns 4 whenever the entry, the string or a following integer is missing.
    /// </summary>
    public override int Version
    {
        get
        {
            // Read the FSType entry from the PostScript string
            if (this[PostScriptKeywords.PostScript]!= null)
            {
                ArrayValue dict = this[PostScriptKeywords.PostScript] as ArrayValue;
                if (dict == null) 
                    return 4;
                // The PostScript entry holds a string ID, and IDs of 391 and up index the custom
                // string table. For example, ID 395 reads cff.Strings[4].
                Stream postT = ((SubStream2)cff.Strings[((IntegerValue)dict[0]).AsInt-391]).InputStream;
                if (postT == null) 
                    return 4;
                AfmReader par = new AfmReader(postT);

                object adv = null;
                AfmReader.AfmToken andType;

                // Scans tokens until it finds the keyword FSType. Only the token right after that
                // keyword is considered; if it is not an integer, the result is 4.
                while((andType = par.ReadToken(ref adv)) != AfmReader.AfmToken.EndOfFile)
                {
                    if (andType == AfmReader.AfmToken.Keyword && adv.ToString() == "FSType")
                    {
                        andType = par.ReadToken(ref adv);
                        if (andType == AfmReader.AfmToken.Integer)
                            return (int)(long)adv;
                        else return 4;
                    }
                }

            }
            return 4;
        }

        set
        {
        }
    }

    public override int DefaultUnits
    {
        get
        {
            ArrayValue ar = this[PostScriptKeywords.FontMatrix] as ArrayValue;
            if (ar == null) 
                return 1000;
            return 1/((IntegerValue)ar[0]).AsInt;
        }
    }

    public override System.String FontName
    {
        get
        {
            return ((SubStream2)cff.Names[fontIndex]).ToString();
        }
    }

    /// <summary>
    /// Returns the four FontBBox integers of the selected font, or four zeros when FontBBox is
    /// missing or is not an array.
    /// </summary>
    public override int[] GlyphIds
    {
        get
        {
            int[] ar = new int[4];
            CffValue ifo = CurrentDict[PostScriptKeywords.FontBBox];
            if (ifo == null || ifo.Type != CffValueType.Array)
            {
                ar[0] = ar[1] = ar[2] = ar[3] = 0;
            }
            else
            {
                for(int i = 0; i < 4; i++)
                    ar[i] = ((IntegerValue)(ifo as ArrayValue)[i]).AsInt;
            }
            return ar;
        }
    }

    /// <summary>
    /// The three Programs.Font overrides handle only glyph-index references. Any other reference
    /// kind gives -1.
    /// </summary>
    public override int MeasureGlyph(CffGlyphRef glyph)
    {
        if (glyph.Type == GlyphRefType.GlyphIndex)
            return GetGlyphWidth(glyph.Index);

        return -1;
    }

    public override int FillGlyphIds(CffGlyphRef glyph, int[] metrics)
    {
        if (glyph.Type == GlyphRefType.GlyphIndex)
        {
            int s = 0;
            return GetGlyphOffsets(glyph.Index, metrics, ref s);
        }

        return -1;
    }

    public override int GetGlyphOutline(CffGlyphRef glyph, CharStringSink sink)
    {
        if (glyph.Type == GlyphRefType.GlyphIndex)
            return GetGlyphOutline(glyph.Index, sink);

        return -1;
    }



    public GlyphEncodingTable Encoding
    {
        get
        {
            return encoding;
        }
    }

    public ArrayValue Names
    {
        get
        {
            return cff.Names;
        }
    }

    public int FontCount
    {
        get
        {
            return fontCount;
        }
    }

    public int FontIndex
    {
        get
        {
            return fontIndex;
        }
    }

    /// <summary>
    /// An index at or beyond fontCount gives false and leaves the selection unchanged. Pending
    /// charset or FDSelect edits are flushed into the old top DICT before fontIndex moves, because
    /// everything below is rebuilt from the new dict.
    /// </summary>
    public bool SelectFont(int index)
    {
        if (index >= fontCount) 
            return false;

        FlushTables();

        fontIndex = index;

        DictionaryValue dict = CurrentDict;

        charStringCount = ((ArrayValue)dict[PostScriptKeywords.CharStrings]).Count;
        encoding = new GlyphEncodingTable(dict[PostScriptKeywords.Charset], charStringCount);

        fontDicts = dict[PostScriptKeywords.FDArray] as ArrayValue;
        glyphMap = new LazyIntList(((SubStream2)dict[PostScriptKeywords.FDSelect]).InputStream, charStringCount);

        BuildWidthTables();

        return true;
    }

    /// <summary>
    /// Compares the requested name with each entry of the Names INDEX and selects the first exact
    /// match. It goes through the same flush-then-rebuild sequence as the index overload.
    /// </summary>
    public bool SelectFont(string name)
    {
        ArrayValue ar = cff.Names;
        for (int i = 0; i < fontCount; i++)
        {
            if (((StringValue)ar[i]).Value == name) 
            {
                FlushTables();

                fontIndex = i;
                DictionaryValue dict = CurrentDict;

                charStringCount = ((ArrayValue)dict[PostScriptKeywords.CharStrings]).Count;
                encoding = new GlyphEncodingTable(dict[PostScriptKeywords.Charset], charStringCount);

                fontDicts = dict[PostScriptKeywords.FDArray] as ArrayValue;
                glyphMap = new LazyIntList(((SubStream2)dict[PostScriptKeywords.FDSelect]).InputStream, charStringCount);

                BuildWidthTables();

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Deletes the selected font's name and top DICT, then selects font 0. When no fonts remain it
    /// returns without rebuilding the per-font state.
    /// </summary>
    public void RemoveFont()
    {
        if (fontCount == 0) 
            return;

        cff.Names.RemoveAt(fontIndex);
        cff.TopDicts.RemoveAt(fontIndex);

        fontCount--;
        fontIndex = 0;

        if (fontCount == 0)
            return;

        DictionaryValue dict = CurrentDict;

        charStringCount = ((ArrayValue)dict[PostScriptKeywords.CharStrings]).Count;
        encoding = new GlyphEncodingTable(dict[PostScriptKeywords.Charset], charStringCount);

        fontDicts = dict[PostScriptKeywords.FDArray] as ArrayValue;
        glyphMap = new LazyIntList(((SubStream2)dict[PostScriptKeywords.FDSelect]).InputStream, charStringCount);

        BuildWidthTables();
    }

    /// <summary>
    /// The new font becomes the last entry: fontIndex is set to the old fontCount before fontCount
    /// is incremented. For example, with 2 fonts the new one is index 2 and the count becomes 3.
    /// </summary>
    public void AddFont(string path, DictionaryValue topDict)
    {
        // The name entry is a SubStream2 over a FileStream opened on path.
        cff.Names.Add(new SubStream2(new FileStream(path, FileMode.Open)));
        cff.TopDicts.Add(topDict);

        fontIndex = fontCount;

        charStringCount = 0;
        if (topDict[PostScriptKeywords.CharStrings] != null) 
            charStringCount = ((ArrayValue)topDict[PostScriptKeywords.CharStrings]).Count;

        fontCount++;

        encoding = new GlyphEncodingTable(CurrentDict[PostScriptKeywords.Charset], charStringCount);

        fontDicts = CurrentDict[PostScriptKeywords.FDArray] as ArrayValue;
        glyphMap = new LazyIntList(((SubStream2)CurrentDict[PostScriptKeywords.FDSelect]).InputStream, charStringCount);

        BuildWidthTables();
    }

    
    /// <summary>
    /// Reads and writes the first four integers of the container's Header array. The setter always
    /// writes exactly value[0] to value[3].
    /// </summary>
    public int[] FileBoundingBox
    {
        get
        {
            int[] res = new int[4];
            ArrayValue dict = cff.Header;
            for(int i = 0; i < 4; i++)
                res[i] = ((IntegerValue)dict[i]).AsInt;

            return res;
        }
        set
        {
            ArrayValue dict = new ArrayValue();
            for(int i = 0; i < 4; i++)
                dict.Add(new IntegerValue(value[i]));

            cff.Header = dict;
        }
    }

    /// <summary>
    /// Covers only the custom strings, whose positions are their string IDs minus 391. The standard
    /// names held in StandardStrings are not included.
    /// </summary>
    public string[] StringTable
    {
        get
        {
            ArrayValue dict = cff.Strings;
            int nStrings = dict.Count;
            string[] strVal = new string[nStrings];
            for(int i = 0; i < nStrings; i++)
                strVal[i] = ((StringValue)dict[i]).Value;

            return strVal;
        }
        set
        {
            ArrayValue dict = new ArrayValue();
            for(int i = 0; i < value.Length; i++)
                dict.Add(new SubStream2(value[i]));

            cff.Strings = dict;
        }
    }

    /// <summary>
    /// IDs below 391 come from StandardStrings, and higher IDs come from the custom table at ID
    /// minus 391. For example, 393 gives cff.Strings[2]. An ID past the table's end gives an empty
    /// string.
    /// </summary>
    public string GetString(int stringId)
    {
        if (stringId < 391) 
            return StandardStrings.Names[stringId];

        ArrayValue dict = cff.Strings;
        if (dict.Count > stringId - 391) 
            return dict[stringId - 391].ToString();

        return "";
    }

    public string GetStringAt(int index)
    {
        ArrayValue dict = cff.Strings;
        if (dict.Count > index) 
            return ((StringValue)dict[index]).Value;

        return "";
    }

    /// <summary>
    /// Replaces one custom string in place by inserting after it and removing the old entry, so all
    /// other positions keep their string IDs. An index at or beyond Count gives false.
    /// </summary>
    public bool SetStringAt(int index, string value)
    {
        ArrayValue dict = cff.Strings;

        if (dict.Count <= index)
            return false;

        dict.Insert(index, new SubStream2(value));
        dict.RemoveAt(index+1);

        return true;
    }



    public int GetGlyphForCode(int code)
    {
        return encoding.FindIndex(code);
    }

    public int GetCodeForGlyph(int glyph)
    {
        return encoding.GetGlyph(glyph);
    }


    
    /// <summary>
    /// The getter returns the selected font's top DICT. The setter swaps that top DICT in place and
    /// rebuilds every derived field from it. Unlike SelectFont it does not flush first, so unsaved
    /// encoding or FDSelect edits are replaced by the new dict's data.
    /// </summary>
    public DictionaryValue CurrentDict
    {
        get
        {
            return cff.TopDicts[fontIndex] as DictionaryValue;
        }
        set
        {
            cff.TopDicts.Insert(fontIndex, value);
            cff.TopDicts.RemoveAt(fontIndex+1);

            charStringCount = ((ArrayValue)value[PostScriptKeywords.CharStrings]).Count;
            encoding = new GlyphEncodingTable(value[PostScriptKeywords.Charset], charStringCount);

            fontDicts = value[PostScriptKeywords.FDArray] as ArrayValue;
            glyphMap = new LazyIntList(((SubStream2)value[PostScriptKeywords.FDSelect]).InputStream, charStringCount);

            BuildWidthTables();
        }
    }

    public void SetName(string name)
    {
        cff.Names.Insert(fontIndex, new SubStream2(name));
        cff.Names.RemoveAt(fontIndex+1);
    }

    public string FamilyName
    {
        get
        {
            ArrayValue dict = this[PostScriptKeywords.FamilyName] as ArrayValue;
            if (dict != null) 
                return this.GetString(((IntegerValue)dict[0]).AsInt);

            return FontName;
        }
    }

    public string FullName
    {
        get
        {
            ArrayValue dict = this[PostScriptKeywords.FullName] as ArrayValue;
            if (dict != null) 
                return this.GetString(((IntegerValue)dict[0]).AsInt);

            return FontName;
        }
    }

    public string StyleName
    {
        get
        {
            ArrayValue dict = this[PostScriptKeywords.Weight] as ArrayValue;
            if (dict != null) 
                return this.GetString(((IntegerValue)dict[0]).AsInt);

            return "Regular";
        }
    }

    /// <summary>
    /// Reads and writes entries of the selected font's top DICT, so this indexer always follows
    /// fontIndex.
    /// </summary>
    public CffValue this[string key]
    {
        get
        {
            DictionaryValue Font_dict = cff.TopDicts[FontIndex] as DictionaryValue;
            return Font_dict[key];
        }
        set
        {
            DictionaryValue Font_dict = cff.TopDicts[FontIndex] as DictionaryValue;
            Font_dict[key] = value;
        }
    }

    /// <summary>
    /// Counts the CharStrings array live, whereas the charStringCount field is only refreshed by
    /// the methods that update it.
    /// </summary>
    public int CharStringCount
    {
        get
        {
            ArrayValue mtx = this[PostScriptKeywords.CharStrings] as ArrayValue;
            if (mtx == null)
                return 0;

            return mtx.Count;
        }
    }

    /// <summary>
    /// Checks bit 0x0100 of the FSType value from Version: 4 allows subsetting and 0x0104 refuses
    /// it. Each listed glyph below charStringCount gets its CharStrings entry replaced, and the
    /// font is renamed with a tag prefix.
    /// </summary>
    public bool SubsetGlyphs(int[] glyphs, ref string tag, string prefix)
    {
        // Subsetting is not allowed by the FSType flags
        if ((Version & 0x0100) != 0)
        {
            return false;
        }
        ArrayValue CharStrings = (ArrayValue)this[PostScriptKeywords.CharStrings];

        for (int i = 0; i < glyphs.Length; i++)
        {
            if (glyphs[i] < charStringCount) 
                CharStrings[glyphs[i]] = new SubStream2("\u0000\u000E");
        }

        Random rnd = new Random();

        byte[] letters = new byte[6];
        // When no prefix is given, the tag is six uppercase ASCII letters from Random.Next(25)
        // added to 'A'. With a prefix, the prefix is used as is and returned through tag.
        if (prefix.Length == 0) 
        {
            for (int i = 0; i < 6; i++) 
            {
                letters[i] = (byte)('A'+rnd.Next(25));
            }

            tag = System.Text.Encoding.ASCII.GetString(letters, 0, 6);
        }
        else 
        {
            tag = prefix;
        }

        // FontName is read before the assignment, so the new name is the tag, a plus sign and the
        // old name, for example "ABCDEF+MyFont".
        cff.Names[fontIndex] = new SubStream2(tag+"+"+this.FontName);

        return true;
    }
    
    public int FontDictCount
    {
        get
        {
            return fontDicts.Count;
        }
    }


    /// <summary>
    /// Uses the per-FD width cache built at selection time. A nonzero charstring width is added to
    /// the nominal width of the glyph's FD; zero means the default width is used. For example,
    /// nominal 500 plus a charstring value of 20 gives 520. The result goes out through width and
    /// the return value is always 0.
    /// </summary>
    public int GetGlyphOffsets(int glyph, int[] metrics, ref int width)
    {
        currentGlyph = glyph;

        CharStringBase Charstring = GetCharString(glyph);

        int advanceWidth = 0;
        Charstring.GetMetrics(metrics, ref advanceWidth, this);

        if (advanceWidth != 0)
        {
            width =  (int) nominalWidths[glyphMap.Get(glyph)] + advanceWidth;
        }
        else
        {
            width = (int)defaultWidths[glyphMap.Get(glyph)];
        }

        return 0;
    }

    /// <summary>
    /// Reads the glyph's charstring straight from the container stream instead of the CharStrings
    /// array, and fills metrics. The width it finds is discarded. An empty stream is run as an
    /// empty charstring.
    /// </summary>
    public int ReadGlyphHints(int glyph, int[] metrics)
    {
        currentGlyph = glyph;

        CharStringBase Charstring;
              
        Stream glyph_content = cff.GetGlyphStream(fontIndex,glyph);
      
        if (glyph_content.Length == 0)
        {
            Charstring = new Type1CharString("");
        }
        else
        {
            Charstring = new Type1CharString(glyph_content);
        }
        
        int advanceWidth = 0;

        Charstring.GetMetrics(metrics, ref advanceWidth, this);

        return 0;
    }

    /// <summary>
    /// Computes the same rule as GetGlyphOffsets but reads DefaultWidthX and NominalWidthX from the
    /// glyph's Private DICT each time, so it sees FD edits made after selection. Without a Private
    /// DICT it raises warning 514 and returns the raw charstring width.
    /// </summary>
    public int GetGlyphWidth(int glyph)
    {
        currentGlyph = glyph;

        CharStringBase Charstring = GetCharString(glyph);
        int advanceWidth = Charstring.GetWidth(this);

        DictionaryValue Pr_dict = GetFontDictForGlyph(glyph)[PostScriptKeywords.PrivateKey] as DictionaryValue;
        if (Pr_dict == null)
        {
            WarningHandler.Instance().RaiseWarning(514, "No Private DICT in CFF font.", false);
            return advanceWidth;
        }

        int nomWidthX = 0;
        int defWidthX = 0;

        if (Pr_dict[PostScriptKeywords.DefaultWidthX] != null) 
            defWidthX = ((IntegerValue)((ArrayValue)Pr_dict[PostScriptKeywords.DefaultWidthX])[0]).AsInt;

        if (Pr_dict[PostScriptKeywords.NominalWidthX] != null) 
            nomWidthX = ((IntegerValue)((ArrayValue)Pr_dict[PostScriptKeywords.NominalWidthX])[0]).AsInt;

        if (advanceWidth != 0)
        {
            advanceWidth = nomWidthX + advanceWidth;
        }
        else
        {
            advanceWidth = defWidthX;
        }

        return advanceWidth;
    }

    /// <summary>
    /// The charstring is executed with this object as context, so subroutine calls resolve through
    /// GetGlobalSubr and GetLocalSubr. currentGlyph is set before Execute for that lookup.
    /// </summary>
    public int GetGlyphOutline(int glyph, CharStringSink sink)
    {
        CharStringBase Charstring = GetCharString(glyph);

        GlyphPathBuffer current_path = new GlyphPathBuffer();

        currentGlyph = glyph;

        Charstring.Execute(sink, current_path, this);

        return 0;
    }

    /// <summary>
    /// Runs both glyphs through one PathRecorder and takes its Figures as stem ranges. For every
    /// pair of ranges whose [Min, Max] spans overlap it samples every 5 units and keeps the
    /// smallest gap, where the gap is the right glyph's extreme x minus the left glyph's. For
    /// example, [0,100] and [50,300] are sampled at 50, 55 and so on up to 100. It returns
    /// Int32.MinValue when no pair overlaps.
    /// </summary>
    public int GetMinimumSpacing(int leftGlyph, int rightGlyph)
    {
        CharStringBase Charstring = GetCharString(leftGlyph);

        GlyphPathBuffer current_path = new GlyphPathBuffer();
        PathRecorder pes = new PathRecorder();
        Charstring.Execute(pes, current_path, this);
        System.Collections.ArrayList ar0 = pes.Figures;

        Charstring = GetCharString(rightGlyph);
        current_path.Clear();
        Charstring.Execute(pes, current_path, this);
        System.Collections.ArrayList ar1 = pes.Figures;

        int minSp = Int32.MaxValue;

        for (int i = 0; i < ar0.Count; i++)
        {
            CffStemRange fSd0 = (CffStemRange)ar0[i];
            for (int j = 0; j < ar1.Count; j++)
            {
                CffStemRange fSd1 = (CffStemRange)ar1[j];
                int maxMin = fSd0.Min;
                if (fSd1.Min > maxMin)
                    maxMin = fSd1.Min;

                int minMax = fSd0.Max;
                if (fSd1.Max < minMax)
                    minMax = fSd1.Max;

                if (maxMin <= minMax)
                {
                    for (int tValue = maxMin; tValue <= minMax; tValue += 5)
                    {
                        int sp0 = CurveIntersector.FindExtremeX(fSd0, tValue, true);
                        int sp1 = CurveIntersector.FindExtremeX(fSd1, tValue, false);
                        int sp = sp1-sp0;

                        if (sp < minSp)
                            minSp = sp;
                    }
                }
            }
        }

        if (minSp == Int32.MaxValue)
            minSp = Int32.MinValue;

        return minSp;
    }

    /// <summary>
    /// Builds the charstring from the in-memory CharStrings entry of the selected font. A null
    /// entry gives an empty charstring.
    /// </summary>
    public CharStringBase GetCharString(int glyph)
    {
        
        CffValue ifo = (this.CurrentDict[PostScriptKeywords.CharStrings] as ArrayValue)[glyph];

        if (ifo == null) 
            return new Type1CharString("");

        return new Type1CharString(((SubStream2)ifo).ToString());
    }

    /// <summary>
    /// Parses the CharStrings INDEX directly from the container stream, using the first CharStrings
    /// value as its byte offset. The INDEX layout is a 2-byte big-endian count, a 1-byte offset
    /// size, then count+1 offsets of that size.
    /// </summary>
    public CharStringBase ReadCharString(int glyph)
    {
        Stream nst = cff.GetStream();
        int schOfs = ((NumericBase)((ArrayValue)this.CurrentDict[PostScriptKeywords.CharStrings])[0]).AsInt;
        nst.Seek(schOfs,SeekOrigin.Begin);

        int chaSes;
        byte offSz;
        byte[] bcT = new byte[4];

        nst.Read(bcT, 0, 2);
        chaSes = (UInt16)((bcT[0] << 8) | bcT[1]);

        nst.Read(bcT, 0, 1); 
        offSz = bcT[0];
        // An offset size outside 1 to 4 (the size of bcT) or a glyph outside 0 to count-1 gives an
        // empty charstring instead of reading past the buffer.
        if (offSz < 1 || offSz > bcT.Length || glyph < 0 || glyph >= chaSes)
            return new Type1CharString("");
        // Offset i sits at 3 + i*offSz from the start of the INDEX. For example, with offSz 2,
        // glyph 3 reads bytes 9 and 10, and the next offset follows at once.
        nst.Seek((schOfs+3+glyph*offSz),SeekOrigin.Begin);

        nst.Read(bcT, 0, offSz);

        int indexOff = 0;

        for (int i = 0; i < offSz; i++) 
        {
            indexOff *= 0x100;
            indexOff += bcT[i];    // big-endian order
        }

        nst.Read(bcT, 0, offSz);

        int indexOffNext = 0;

        for (int i = 0; i < offSz; i++) 
        {
            indexOffNext *= 0x100;
            indexOffNext += bcT[i];    // big-endian order
        }

        if (indexOffNext < indexOff)
            return new Type1CharString("");

        // INDEX offsets count from 1 relative to the byte before the data area, which starts after
        // the 3-byte header and the offsets. For count 10 and offSz 2 the data starts at
        // schOfs+25, so the glyph's bytes begin at schOfs+24+indexOff, and the length is the
        // difference of the two offsets.
        SubStream2 charStringData = new SubStream2(nst, schOfs+2+(chaSes+1)*offSz+indexOff, 
                                     indexOffNext-indexOff);

        return new Type1CharString(charStringData.ToString());
    }

    /// <summary>
    /// Replaces the entry in place (insert, then remove the old one at glyph+1), so no other glyph
    /// moves. The glyph must be below charStringCount.
    /// </summary>
    public bool ReplaceCharString(int glyph, CharStringBase charString)
    {
        if (charStringCount <= glyph) 
            return false;

        ArrayValue Cr_dict = this[PostScriptKeywords.CharStrings] as ArrayValue;
        if (Cr_dict == null) 
        {
            Cr_dict = new ArrayValue();
           this[PostScriptKeywords.CharStrings] = Cr_dict;
        }

        Cr_dict.Insert(glyph, new SubStream2(charString.Value));
        Cr_dict.RemoveAt(glyph+1);

        return true;
    }

    public bool ReplaceCharString(int glyph, CharStringBase charString, int fontDictIndex)
    {
        // The && runs the glyph-map update first and replaces the charstring only if that update
        // returns true.
        return glyphMap.SetValue(glyph, fontDictIndex) && ReplaceCharString(glyph, charString);
    }


    /// <summary>
    /// Serializes the command list into a new memory stream and stores it in place of the glyph's
    /// charstring. Unlike the Insert and Add overloads, this one does not call Normalize first.
    /// </summary>
    public bool ReplaceCharString(int glyph, PathCommandList commands)
    {
        if (charStringCount <= glyph) 
            return false;

        MemoryStream nst = new MemoryStream();
        
        commands.ReplayFromStream(nst);

        SubStream2 stc = new SubStream2(nst);

        ArrayValue Cr_dict = this[PostScriptKeywords.CharStrings] as ArrayValue;

        if (Cr_dict == null) 
        {
            Cr_dict = new ArrayValue();
           this[PostScriptKeywords.CharStrings] = Cr_dict;
        }

        Cr_dict.Insert(glyph, stc);
        Cr_dict.RemoveAt(glyph+1);

        return true;
    }

    /// <summary>
    /// Shifts every glyph from index glyph upward by one in CharStrings, in the FD map and in the
    /// encoding, and stores the name's string ID for the new glyph. The glyph must already be below
    /// charStringCount, so this cannot append; AddCharString does that.
    /// </summary>
    public bool InsertCharString(int glyph, CharStringBase charString, string name, int fontDictIndex)
    {
        if (charStringCount <= glyph) 
            return false;

        ArrayValue Cr_dict = this[PostScriptKeywords.CharStrings] as ArrayValue;

        if (Cr_dict == null) 
            return false;

        Cr_dict.Insert(glyph, new SubStream2(charString.Value));

        glyphMap.Insert(glyph, fontDictIndex);

        bool charExists = false;
        int charIndex = 0;

        // Standard names take priority and the loop stops at the first match. In the custom-string
        // loop below there is no early exit, so if a name is stored twice the later index is used.
        for (int i=0; i<391 && !charExists; i++) 
        {
            if (name == StandardStrings.Names[i])
            {
                charIndex = i;
                charExists = true;
            }
        }

        ArrayValue Str_dict = cff.Strings;

        if (!charExists)
        {
            int str_cnt = Str_dict.Count;
            for (int i=0; i<str_cnt; i++)
            {
                if (((StringValue)Str_dict[i]).Value == name)
                {
                    charIndex = i+391;
                    charExists = true;
                }
            }
        }

        // A new custom string lands at index Count-1, whose ID is 391+Count-1, which is 390+Count
        // after the Add.
        if (!charExists) 
        {
            Str_dict.Add(new SubStream2(name));
            charIndex = 390+Str_dict.Count;
        }

        encoding.InsertAt(glyph, charIndex);
        charStringCount++;

        return true;
    }

    public bool InsertCharString(int glyph, PathCommandList commands, string name, int fontDictIndex)
    {
        if (charStringCount <= glyph) 
            return false;

        ArrayValue Cr_dict = this[PostScriptKeywords.CharStrings] as ArrayValue;

        if (Cr_dict == null) 
            return false;

        MemoryStream nst = new MemoryStream();
        commands.Normalize();
        commands.ReplayFromStream(nst);

        Cr_dict.Insert(glyph, new SubStream2(nst));

        glyphMap.Insert(glyph, fontDictIndex);

        bool charExists = false;
        int charIndex = 0;

        for (int i=0; i<391 && !charExists; i++) 
        {
            if (name == StandardStrings.Names[i])
            {
                charIndex = i;
                charExists = true;
            }
        }

        ArrayValue Str_dict = cff.Strings;

        if (!charExists)
        {
            int str_cnt = Str_dict.Count;
            for (int i=0; i<str_cnt; i++)
            {
                if (Str_dict[i].ToString() == name)
                {
                    charIndex = i+391;
                    charExists = true;
                }
            }
        }

        if (!charExists) 
        {
            Str_dict.Add(new SubStream2(name));
            charIndex = 390+Str_dict.Count;
        }

        encoding.InsertAt(glyph, charIndex);
        charStringCount++;
        return true;
    }

    /// <summary>
    /// Returns a standard string's ID if the value is one, otherwise the ID of the first matching
    /// custom string. Otherwise it appends the value and returns its new ID; for example, with 5
    /// custom strings the new one gets 396.
    /// </summary>
    public int GetStringId(string value)
    {
        ArrayValue Str_dict = cff.Strings;

        for (int i=0; i<391; i++) 
        {
            if (value == StandardStrings.Names[i])
            {
                return i;
            }
        }

        for (int i=0; i<Str_dict.Count; i++)
        {
            if (Str_dict[i].ToString() == value)
            {
                return i+391;
            }
        }

        // string does not exist in String INDEX so we add it there
        Str_dict.Add(new SubStream2(value));

        return Str_dict.Count+390;
    }

    /// <summary>
    /// Appends a glyph at the end of CharStrings, of the FD map and of the encoding, so all three
    /// stay the same length. It creates an empty CharStrings array when none exists.
    /// </summary>
    public void AddCharString(CharStringBase charString, string name, int fontDictIndex)
    {
        ArrayValue Cr_dict = this[PostScriptKeywords.CharStrings] as ArrayValue;

        if (Cr_dict == null) 
        {
            Cr_dict = new ArrayValue();
            this[PostScriptKeywords.CharStrings] = Cr_dict;
        }

        Cr_dict.Add(new SubStream2(charString.Value));

        glyphMap.Add(fontDictIndex);

        charStringCount++;

        bool charExists = false;
        int charIndex = 0;

        for (int i=0; i<391 && !charExists; i++) 
        {
            if (name == StandardStrings.Names[i])
            {
                charIndex = i;
                charExists = true;
            }
        }

        ArrayValue Str_dict = cff.Strings;

        if (!charExists)
        {
            int str_cnt = Str_dict.Count;
            for (int i=0; i<str_cnt; i++)
            {
                if (Str_dict[i].ToString() == name)
                {
                    charIndex = i+391;
                    charExists = true;
                }
            }
        }

        if (!charExists) 
        {
            Str_dict.Add(new SubStream2(name));
            charIndex = 390+Str_dict.Count;
        }

        encoding.Append(charIndex);
    }

    /// <summary>
    /// Same as the other AddCharString overload, except the path commands are normalized and
    /// serialized into a memory stream to form the charstring.
    /// </summary>
    public void AddCharString(PathCommandList commands, string name, int fontDictIndex)
    {
        ArrayValue Cr_dict = this[PostScriptKeywords.CharStrings] as ArrayValue;

        if (Cr_dict == null) 
        {
            Cr_dict = new ArrayValue();
            this[PostScriptKeywords.CharStrings] = Cr_dict;
        }

        MemoryStream nst = new MemoryStream();
        commands.Normalize();
        commands.ReplayFromStream(nst);

        Cr_dict.Add(new SubStream2(nst));

        glyphMap.Add(fontDictIndex);

        charStringCount++;

        bool charExists = false;
        int charIndex = 0;

        for (int i=0; i<391 && !charExists; i++) 
        {
            if (name == StandardStrings.Names[i])
            {
                charIndex = i;
                charExists = true;
            }
        }

        ArrayValue Str_dict = cff.Strings;

        if (!charExists)
        {
            int str_cnt = Str_dict.Count;
            for (int i=0; i<str_cnt; i++)
            {
                if (Str_dict[i].ToString() == name)
                {
                    charIndex = i+391;
                    charExists = true;
                }
            }
        }

        if (!charExists) 
        {
            Str_dict.Add(new SubStream2(name));
            charIndex = 390+Str_dict.Count;
        }

        encoding.Append(charIndex);
    }

    /// <summary>
    /// Removes the entry from CharStrings and from the FD map and decrements charStringCount. The
    /// encoding is not changed here.
    /// </summary>
    public bool RemoveCharString(int glyph)
    {
        if (glyph >= charStringCount)
            return false;

        ArrayValue Cr_dict = this[PostScriptKeywords.CharStrings] as ArrayValue;

        if (Cr_dict == null) 
            return false;

        Cr_dict.RemoveAt(glyph);
        glyphMap.RemoveAt(glyph);

        charStringCount--;

		return true;
    }


    /// <summary>
    /// Applies the Type 2 charstring subroutine bias, which depends on the subroutine count. For
    /// example, with 500 global subrs the bias is 107, so operand -107 selects entry 0. An index
    /// outside the INDEX gives an empty charstring.
    /// </summary>
    internal CharStringBase GetGlobalSubr(int index)
    {
        int glbSsr = 0;
        int nSubCntr = cff.GlobalSubrs.Count;

        if (nSubCntr < 1240)
            glbSsr = 107;
        else if (nSubCntr < 33900)
            glbSsr = 1131;
        else
            glbSsr = 32768;

        int subrIndex = glbSsr+index;
        if (subrIndex < 0 || subrIndex >= nSubCntr)
            return new Type1CharString("");

        return new Type1CharString((Stream)(SubStream2)cff.GlobalSubrs[subrIndex]);
    }

    /// <summary>
    /// Uses the index as given, with no bias. It returns null, not an empty charstring, when the
    /// index is out of range.
    /// </summary>
    public CharStringBase GetGlobalSubrUnbiased(int index)
    {
        if (index < 0 || cff.GlobalSubrs.Count <= index)
            return null;

        return new Type1CharString((Stream)(SubStream2)cff.GlobalSubrs[index]);
    }

    /// <summary>
    /// Passes false, so the glyph argument picks the FD and no bias is applied.
    /// </summary>
    public CharStringBase GetLocalSubr(int index, int glyph)
    {
        return GetLocalSubr(index, glyph, false);
    }

    /// <summary>
    /// When useCurrentGlyph is true, the FD comes from the glyph currently being run and the biased
    /// index is used, as during charstring execution. Otherwise the index is taken unbiased.
    /// </summary>
    internal CharStringBase GetLocalSubr(int localSubrIndex, int glyph, bool useCurrentGlyph)
    {
        int gidSct = glyph;

        if (useCurrentGlyph)
            gidSct = currentGlyph;

        DictionaryValue ifo = GetFontDictForGlyph(gidSct);

        DictionaryValue Pr_dict = ifo[PostScriptKeywords.PrivateKey] as DictionaryValue;
        if (Pr_dict == null) 
        {
            WarningHandler.Instance().RaiseWarning(514, "No Private DICT in CFF font.", false);
            return new Type1CharString("");
        }

        ArrayValue st = Pr_dict[PostScriptKeywords.Subrs] as ArrayValue;

        if (st == null) 
            return new Type1CharString("");

        int subrTolerance = 0;
        if (st.Count < 1240)
            subrTolerance = 107;
        else if (st.Count < 33900)
            subrTolerance = 1131;
        else
            subrTolerance = 32768;

        if (!useCurrentGlyph)
            subrTolerance = 0;

        int subrIndex = subrTolerance+localSubrIndex;
        if (subrIndex < 0 || subrIndex >= st.Count)
            return new Type1CharString("");

        return new Type1CharString((Stream)((Pr_dict[PostScriptKeywords.Subrs] as ArrayValue)[subrIndex] as SubStream2));
    }

    /// <summary>
    /// Returns null for an index at or beyond the FDArray count.
    /// </summary>
    public DictionaryValue GetFontDict(int index)
    {
        if (index >= fontDicts.Count)
            return null;

        return fontDicts[index] as DictionaryValue;
    }

    /// <summary>
    /// Resolves a glyph's Private DICT and subrs: the FDSelect value for the glyph indexes FDArray.
    /// </summary>
    public DictionaryValue GetFontDictForGlyph(int glyph)
    {
        return fontDicts[glyphMap.Get(glyph)] as DictionaryValue;
    }

    /// <summary>
    /// With copy true, a new DictionaryValue built from dict is stored instead of dict itself. The
    /// width cache is not rebuilt here.
    /// </summary>
    public void AddFontDict(DictionaryValue dict, bool copy)
    {
        fontDicts.Add(copy ? new DictionaryValue(dict) : dict);
    }

    /// <summary>
    /// Replaces in place, so later FD indices, and the FDSelect values that point at them, keep
    /// their meaning.
    /// </summary>
    public bool SetFontDict(int index, DictionaryValue dict, bool copy)
    {
        if (fontDicts.Count <= index)
            return false;

        fontDicts.Insert(index, copy ? new DictionaryValue(dict) : dict);
        fontDicts.RemoveAt(index+1);

        return true;
    }

    public bool RemoveFontDict(int index)
    {
        if (fontDicts.Count <= index)
            return false;

        fontDicts.RemoveAt(index);

        return true;
    }

    /// <summary>
    /// Flushes pending charset and FDSelect changes into the top DICT before the container writes
    /// itself, and always returns 1.
    /// </summary>
    public int Save(Stream stream)
    {
        FlushTables();

        cff.Save(stream);

        return 1 ;
    }

    /// <summary>
    /// Does the same write-back as FlushTables inline, then saves the container.
    /// </summary>
    public void SaveToStream(Stream stream)
    {
        if (encoding.IsDirty)
        {
            Stream charsetBuffer = new MemoryStream();
            encoding.Save(charsetBuffer);
            this[PostScriptKeywords.Charset] = new SubStream2(charsetBuffer);
        }

        if (glyphMap.IsModified)
        {
            Stream buffer = new MemoryStream();
            glyphMap.Save(buffer);
            this[PostScriptKeywords.FDSelect] = new SubStream2(buffer);
        }

        cff.Save(stream);
    }

    /// <summary>
    /// Creates or overwrites the file at path, flushes, writes the container and closes the stream.
    /// It always returns 1.
    /// </summary>
    public int Save (string path)
    {
        Stream nst = new FileStream(path, FileMode.Create);

        FlushTables();

        cff.Save(nst);

        nst.Close();

        return 1 ;
    }

    public override int SaveTable(FontKind type, Stream stream)
    {
        return this.Save(stream);
    }

    /// <summary>
    /// Only tables marked as changed are serialized; each is saved to a memory stream and stored in
    /// the top DICT as a SubStream2, so the container writes the new bytes.
    /// </summary>
    private void FlushTables()
    {
        if (encoding.IsDirty)
        {
            Stream buffer = new MemoryStream();
            encoding.Save(buffer);
            this[PostScriptKeywords.Charset] = new SubStream2(buffer);
        }

        if (glyphMap.IsModified)
        {
            Stream buffer = new MemoryStream();
            glyphMap.Save(buffer);
            this[PostScriptKeywords.FDSelect] = new SubStream2(buffer);
        }
    }

    /// <summary>
    /// Called after every rebuild of fontDicts. It clears both lists first, so their length always
    /// equals the FDArray count at that moment. FDs without a Private DICT, or without either width
    /// entry, get 0.
    /// </summary>
    private void BuildWidthTables()
    {
        int nElem = fontDicts.Count;

        defaultWidths.Clear();
        nominalWidths.Clear();
        
        for (int i=0; i<nElem; i++)
        {
            DictionaryValue fontDict = fontDicts[i] as DictionaryValue;
            DictionaryValue prDict = fontDict[PostScriptKeywords.PrivateKey] as DictionaryValue;

            int wx = 0;
            int nx = 0;
            
            if (prDict != null) 
            {
                if (prDict[PostScriptKeywords.DefaultWidthX]!=null)
                    wx = ((IntegerValue)((ArrayValue)prDict[PostScriptKeywords.DefaultWidthX])[0]).AsInt;

                if (prDict[PostScriptKeywords.NominalWidthX]!=null)
                    nx = ((IntegerValue)((ArrayValue)prDict[PostScriptKeywords.NominalWidthX])[0]).AsInt;
                
            }

            defaultWidths.Add(wx);
            nominalWidths.Add(nx);
            
        }
    }
}

}
