/*
 * Declares the value types the font code shares: enumerations of font formats, value kinds, error
 * codes, transforms and subset modes, and small structs for glyph references, outline coordinate
 * lists, horizontal metrics, font data streams and per-size width records. It also declares three
 * callback delegate types. There is no logic beyond property accessors. Three of the structs give
 * several property names to one field, so a write through any alias changes what every other alias
 * of that field returns. Structs holding ArrayList or Stream fields copy only the references, so a
 * copy shares the collection or stream with its source.
 */
namespace Dalronia.Fonts
{
    using System;
    using System.IO;
    using System.Collections;

    internal enum FontKind
    {
        CompactFontFormat,
        Cff,
        TrueTypeWithPost,
        TrueType2,
        Type1,
        Type3,
        CidType0,
        CidType2,
        OpenType,
        Other,
        MultipleMaster,
        /// <summary>
        /// TYPE1 is a separate member from Type1 and differs only in case. It takes its own code by
        /// position, so the two never compare equal.
        /// </summary>
        TYPE1,
        Type0,
        TrueType,
        Cff2
    }
    internal interface CffValue
    {
    CffValueType Type { get; }
    CffValue Clone();

    bool IsTrue { get; }
    }

    internal enum CffValueType
    {
        Null = 0,
        Integer = 1,
        Real = 2,
        Boolean = 3,
        Name = 4,
        String = 5,
        Array = 6,
        Dictionary = 7,
        Operator = 8,
        Mark = 9,
        Procedure = 10,
        /// <summary>
        /// Numeric shares the value 1 with Integer, so the two compare equal and a switch cannot
        /// list both as separate cases. Stream resumes the numbering at 11 after Procedure.
        /// </summary>
        Numeric = Integer,
        Stream = 11,
        Type1Mode = 12,
        Type2 = 13,
    }

    internal struct CffGlyphRef
    {
    public int Code;
    public string Name;
    public int PlatformId;
    public int EncodingId;
    public GlyphReferenceKind Kind;
    /// <summary>
    /// ByIndex and GlyphIndex equal ByCode (0), and ByGlyphId equals GlyphId (3), so there are only
    /// four distinct values: 0, ByName 1, ByUnicode 2 and 3. Enum.ToString on an aliased value may
    /// return any of its names.
    /// </summary>
    public enum GlyphReferenceKind 
        {
        ByCode,
        ByName,
        ByUnicode,
        ByIndex = ByCode,
        GlyphId = 3,
        ByGlyphId = GlyphId,
        GlyphIndex = ByIndex,
        }
    /// <summary>
    /// Index, Value and GlyphIndex all read and write Code, so a glyph index and a character code
    /// live in one field, and setting one replaces the other.
    /// </summary>
    public int Index { get { return Code; } set { Code = value; } }
    public int Value { get { return Code; } set { Code = value; } }
    /// <summary>
    /// Type and GlyphType are both Kind, just as GlyphName below is Name.
    /// </summary>
    public GlyphReferenceKind Type { get { return Kind; } set { Kind = value; } }
    public GlyphReferenceKind GlyphType { get { return Kind; } set { Kind = value; } }
    public int GlyphIndex { get { return Code; } set { Code = value; } }
    public string GlyphName { get { return Name; } set { Name = value; } }
    }

    internal delegate void NotifyHandler();
    /// <summary>
    /// Members are listed out of numeric order (the 290s before 257). Their values are explicit, so
    /// reordering the list changes no code.
    /// </summary>
    internal enum FontErrorCode
    {
        Code290 = 290,
        Code291 = 291,
        Code292 = 292,
        Code293 = 293,
        Code257 = 257,
        Code258 = 258,
        Code259 = 259,
        Code260 = 260,
        Code261 = 261,
        Code262 = 262,
        Code263 = 263,
        Code264 = 264,
        Code265 = 265,
        Code266 = 266,
        Code267 = 267,
        Code273 = 273,
        Code274 = 274,
        Code275 = 275,
        Code276 = 276,
        Code277 = 277,
        Code513 = 513,
        Code514 = 514,
        Code769 = 769,
        Code1025 = 1025,
        Code1026 = 1026,
        Code1027 = 1027,
        Code1281 = 1281,
        Code1282 = 1282,
        Code1283 = 1283
    }

    /// <summary>
    /// Copying this struct copies the three list references, not the lists. A copy and its source
    /// share the three lists, so adding to one shows up in the other.
    /// </summary>
    internal struct CffStemRange
    {
    /// <summary>
    /// A default-initialized range holds null in all three list fields, so calling Add through any
    /// alias throws NullReferenceException until a list is assigned.
    /// </summary>
    public ArrayList resAxeValues;

    public ArrayList paramAxeValues;

    public ArrayList pointsRegularity;

    public int MinX;

    public int MaxX;

    public int MinY;

    public int MaxY;

    /// <summary>
    /// Each pair of names maps to one list: XCoordinates and XCoords to resAxeValues, YCoordinates
    /// and YCoords to paramAxeValues, and OnCurve and OnCurveFlags to pointsRegularity.
    /// </summary>
    public ArrayList XCoordinates { get { return resAxeValues; } set { resAxeValues = value; } }
    public ArrayList XCoords { get { return resAxeValues; } set { resAxeValues = value; } }
    public ArrayList YCoordinates { get { return paramAxeValues; } set { paramAxeValues = value; } }
    public ArrayList YCoords { get { return paramAxeValues; } set { paramAxeValues = value; } }
    public ArrayList OnCurve { get { return pointsRegularity; } set { pointsRegularity = value; } }
    public ArrayList OnCurveFlags { get { return pointsRegularity; } set { pointsRegularity = value; } }
    /// <summary>
    /// Min and Bottom both give MinY, and Max and Top both give MaxY. MinX and MaxX have no alias.
    /// </summary>
    public int Min { get { return MinY; } set { MinY = value; } }
    public int Bottom { get { return MinY; } set { MinY = value; } }
    public int Max { get { return MaxY; } set { MaxY = value; } }
    public int Top { get { return MaxY; } set { MaxY = value; } }
    }

    internal struct HorizontalMetric
    {
    public int AdvanceWidth;

    public int LeftSideBearing;

    /// <summary>
    /// These are aliases of the two fields above, so writing Advance changes AdvanceWidth.
    /// </summary>
    public int Advance { get { return AdvanceWidth; } set { AdvanceWidth = value; } }
    public int SideBearing { get { return LeftSideBearing; } set { LeftSideBearing = value; } }
    }

    internal delegate bool ErrorFilter(Exception exception);
    /// <summary>
    /// Members take codes 0 to 15 in declaration order, from None 0 to Optional 15.
    /// </summary>
    internal enum TransformKind
    {
        None,
        Translate,
        Scale,
        ScaleTranslate,
        Rotate,
        RotateTranslate,
        Skew,
        Full,
        String,
        Name,
        Literal,
        Real,
        Number,
        Boolean,
        Required,
        Optional,
    }

    internal struct StreamEntry
    {
    public int PlatformId;

    public int EncodingId;

    /// <summary>
    /// Only the reference is held. A copied entry reads the same stream, so a position change made
    /// through one copy is seen by the other.
    /// </summary>
    public Stream Data;
    }
    internal enum SubsetMode
    {
        None = 0,
        Standard = 1,
        Expert = 2,
        ExpertSubset = 3,
        Custom = 4,
        Identity = 5,
        Full = 6,
        Symbolic = 7,
    }

    internal struct DeviceRecord
    {
    /// <summary>
    /// Byte fields limit pixel size and maximum width to 0–255. In an unchecked cast a larger value
    /// keeps only its low 8 bits, so 300 becomes 44.
    /// </summary>
    public byte PixelSize;

    public byte MaxWidth;

    /// <summary>
    /// Copies of a record share this list.
    /// </summary>
    public ArrayList Widths;
    }

    internal delegate bool WarningCallback(WarningEvent warning);

}
