/*
 * Holds the exact spelling of PostScript operators, font dictionary keys and the bracket and brace
 * tokens as named string fields, so other code can compare against one shared value instead of
 * repeating literals. DictOperatorMap builds its name table from these fields and matches them
 * with case-sensitive equality. Changing any value here therefore changes which names that map
 * recognises and which name it returns for a code. Operators, dictionary keys and delimiters all
 * sit in one flat set of fields, with no grouping by kind.
 */
using System; using System.Reflection;
namespace Dalronia.Fonts
{
    /// <summary>
    /// Declares no instance members or methods, only the static fields below.
    /// </summary>
    internal class PostScriptKeywords
    {
        /// <summary>
        /// The fields are static readonly rather than const, so code in other assemblies reads each
        /// value at run time instead of copying it in at compile time. The value, not the field
        /// name, is what gets compared. Version holds lowercase "version", LenIV holds "lenIV", and
        /// Ros holds "ROS". Charset is lowercase "charset" while CharStrings is capitalised, and
        /// PrivateKey and EncodingKey hold "Private" and "Encoding". Suffixes are no sure guide
        /// either: CountKey, IndexKey, LengthKey and TypeKey hold PostScript operator words such as
        /// "count" and "index".
        /// </summary>
        public static readonly string AbsOp = "abs", AddOp = "add", AndOp = "and",
        ArrayOp = "array",  BaseFontBlend = "BaseFontBlend", BaseFontName = "BaseFontName",
        BeginOp = "begin",  BeginBfcharOp = "beginbfchar",   BeginBfrangeOp = "beginbfrange", BeginCidcharOp = "begincidchar",
        BeginCidrangeOp = "begincidrange",  BeginCmapOp = "begincmap", BeginCodespaceRangeOp = "begincodespacerange",
        BeginNotdefcharOp = "beginnotdefchar", BeginNotdefrangeOp = "beginnotdefrange", BindOp = "bind",
        BlendAxisTypes = "BlendAxisTypes", BlueFuzz = "BlueFuzz", BlueScale = "BlueScale",
        BlueShift = "BlueShift", BlueValues = "BlueValues", CeilingOp = "ceiling",
        Chameleon = "Chameleon", Charset = "charset", CharStrings = "CharStrings", CharstringType = "CharstringType", CidCount = "CIDCount",
        CidFontRevision = "CIDFontRevision", CidFontVersion = "CIDFontVersion", CidFontType = "CIDFontType", CloseFileOp  = "closefile", 
        ClearToMarkOp = "cleartomark",  CopyOp = "copy", Copyright = "Copyright", CountKey = "count", CurrentDictOp = "currentdict",
        CurrentFileOp = "currentfile",CurrentPointOp = "currentpoint", CviOp = "cvi", CvsOp = "cvs", CvxOp = "cvx",  DefOp = "def",
        DefineFontOp = "definefont", DefineResourceOp = "defineresource", DefaultWidthX = "defaultWidthX",
        DivOp = "div", DictOp = "dict", DupOp = "dup",   EexecOp  = "eexec", EncodingKey = "Encoding",
        EndOp = "end", EndBfcharOp = "endbfchar", EndBfrangeOp = "endbfrange", EndCidcharOp = "endcidchar", EndCidrangeOp = "endcidrange",
        EndCmapOp = "endcmap", EndCodespaceRangeOp = "endcodespacerange", EndNotdefcharOp = "endnotdefchar", EndNotdefrangeOp = "endnotdefrange",
        EqOp = "eq", ExecOp = "exec", ExecuteOnlyOp = "executeonly", ExchOp = "exch", ExitOp = "exit", ExpansionFactor = "ExpansionFactor",
        
        FamilyBlues = "FamilyBlues", FamilyName = "FamilyName",
        FamilyOtherBlues = "FamilyOtherBlues", FDArray = "FDArray", FDSelect = "FDSelect",  OpenBrace = "{", CloseBrace = "}", FindFontOp = "findfont",
        FindResourceOp = "findresource", FloorOp = "floor", FontBBox = "FontBBox", FontInfo = "FontInfo", FontMatrix = "FontMatrix",
        FontName = "FontName", FontType = "FontType", ForOp = "for", ForallOp = "forall", ForceBold = "ForceBold",
        ForceBoldThreshold = "ForceBoldThreshold", FsType = "FSType", FullName = "FullName",
        GetOp = "get", GrestoreOp = "grestore", GsaveOp  = "gsave", GtOp = "gt",
        IdivOp = "idiv", IfOp = "if", IfelseOp = "ifelse", IndexKey = "index", InitialRandomSeed = "initialRandomSeed", IsFixedPitch = "isFixedPitch",
        
        ItalicAngle = "ItalicAngle", KnownOp = "known", LanguageGroup = "LanguageGroup",  
        LeOp = "le", LtOp  = "lt", OpenBracket = "[", LengthKey = "length", LenIV  = "lenIV", 
        LoadOp = "load", LoopOp = "loop",  MarkOp = "mark", MaxLengthOp = "maxlength", MinFeature = "MinFeature", ModOp = "mod",
        NegOp = "neg",  NewPathOp = "newpath", NotOp = "not", MoveToOp = "moveto", MulOp = "mul", MultipleMaster = "MultipleMaster",
         
        NeOp = "ne", NoAccessOp = "noaccess", NominalWidthX = "nominalWidthX", 
        Notice = "Notice", OrOp = "or", OtherBlues = "OtherBlues",
        OtherSubrs = "OtherSubrs", PaintType = "PaintType", PasswordOp = "password", PopOp = "pop", PostScript = "PostScript",
        PrivateKey = "Private",

        PutOp = "put",
        ReadOnlyOp = "readonly", ReadStringOp = "readstring", RepeatOp = "repeat", CloseBracket = "]", RollOp  = "roll", Ros = "ROS",
        RoundOp = "round", SearchOp = "search", SfntsOp = "sfnts", StdHW = "StdHW", StdVW = "StdVW",
        StemSnapH = "StemSnapH", StemSnapV = "StemSnapV",
        StringOp = "string", StrokeWidth = "StrokeWidth", SubOp = "sub", Subrs = "Subrs", SyntheticBase  = "SyntheticBase",
        SystemDictOp = "systemdict", 
        
        TruncateOp = "truncate", TypeKey = "type",
        UidBase = "UIDBase", UnderlinePosition = "UnderlinePosition", UnderlineThickness = "UnderlineThickness",
        UniqueId = "UniqueID", UseCMapOp = "usecmap", UserDictOp = "userdict", Version = "version", Weight = "Weight",
         WhereOp = "where", 
         XcheckOp = "xcheck", Xuid = "XUID";

    }
}
