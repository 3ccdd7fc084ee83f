/*
 * Holds the PDF name tokens the library writes into and looks up in PDF dictionaries and content,
 * each as a string constant that already carries its leading slash so it can be emitted as is. The
 * constants are grouped alphabetically by value. PDF names are case sensitive, so pairs such as
 * "/CA" and "/ca" are different keys. Several member names describe the role a key plays rather
 * than spelling it, because short keys such as "/A", "/D" or "/S" mean different things in
 * different dictionary types. To find a key, search by its literal value.
 */
using System;
using System.Text;
using System.Runtime;
using System.IO;
using Dalronia.PDF.Utils.Missing;
using Dalronia.PDF.Utils;
using Dalronia.PDF.Font;
using Dalronia.PDF.IO;
using Dalronia.PDF.Content;
using Dalronia.PDF.Patterns.Shaddings;
using Dalronia.PDF.Patterns.Images;

namespace Dalronia.PDF
{
    /// <summary>
    /// Class represents standard PDF names
    /// </summary>
    internal class PdfNames
    {
        #region Constants

        /// <summary>
        /// Action holds "/A", a key that names other entries depending on the dictionary.
        /// AlphaLower differs from it only in case and must not be swapped with it, since PDF
        /// readers treat the two as distinct keys.
        /// </summary>
        public const string Action = "/A";
        public const string AlphaLower = "/a";
        public const string AdditionalActions = "/AA";
        public const string AcroForm = "/AcroForm";
        public const string AIS = "/AIS";
        /// <summary>
        /// AllOn, AllOff, AnyOn and AnyOff are visibility policy values of optional content
        /// membership dictionaries, which are typed by OCMD further down.
        /// </summary>
        public const string AllOn = "/AllOn";
        public const string AllOff = "/AllOff";
        public const string Alpha = "/Alpha";
        public const string Alternate = "/Alternate";
        public const string AnyOn = "/AnyOn";
        public const string AnyOff = "/AnyOff";
        public const string Annot = "/Annot";
        public const string Annots = "/Annots";
        /// <summary>
        /// AP is the appearance dictionary key of annotations; its normal entry is written with
        /// NormalAppearance ("/N"), and AS selects the current appearance state.
        /// </summary>
        public const string AP = "/AP";
        public const string ArtBox = "/ArtBox";
        public const string AS = "/AS";
        public const string Ascent = "/Ascent";
        public const string AvgWidth = "/AvgWidth";

        public const string BaseState = "/BaseState";
        public const string BaseFont = "/BaseFont";
        public const string BaseEncoding = "/BaseEncoding";
        public const string BC = "/BC";
        public const string BG = "/BG";
        public const string BBox = "/BBox";
        public const string BitsPerComponent = "/BitsPerComponent";
        public const string BlackPoint = "/BlackPoint";
        public const string BM = "/BM";
        public const string Border = "/Border";
        public const string Bounds = "/Bounds";
        public const string BS = "/BS";
        /// <summary>
        /// ByteRange, Cert, Contents, Location, Reason and ContactInfo are among the keys of
        /// signature dictionaries. ByteRange lists the file ranges covered by the signature digest,
        /// so those bytes must not change after signing.
        /// </summary>
        public const string ByteRange = "/ByteRange";

        public const string C0 = "/C0";
        public const string C1 = "/C1";
        /// <summary>
        /// NonStrokingAlpha ("/ca") and StrokingAlpha ("/CA") differ only in case. In an ExtGState
        /// they set the constant alpha for fill and stroke painting respectively, so exchanging
        /// them changes which painting is transparent.
        /// </summary>
        public const string NonStrokingAlpha = "/ca";
        public const string StrokingAlpha = "/CA";
        public const string CalRGB = "/CalRGB";
        public const string CalGray = "/CalGray";
        public const string CapHeight = "/CapHeight";
        public const string Catalog = "/Catalog";
        public const string Category = "/Category";
        public const string Cert = "/Cert";
        public const string CharSet = "/CharSet";
        public const string CIDFontType0 = "/CIDFontType0";
        public const string CIDFontType2 = "/CIDFontType2";
        public const string CIDSet = "/CIDSet";
        public const string CIDSystemInfo = "/CIDSystemInfo";
        public const string CIDToGIDMap = "/CIDToGIDMap";
        public const string CMap = "/CMap";
        public const string CMapName = "/CMapName";
        /// <summary>
        /// color has a lower-case member name but writes "/C", the colour array key of annotations;
        /// it is unrelated to the C0 and C1 arrays above.
        /// </summary>
        public const string color = "/C";
        public const string ColorSpace = "/ColorSpace";
        public const string Compatible = "/Compatible";
        public const string ContactInfo = "/ContactInfo";
        public const string Contents = "/Contents";
        public const string Coords = "/Coords";
        public const string Count = "/Count";
        public const string CreationDate = "/CreationDate";
        public const string Creator = "/Creator";
        public const string CreatorInfo = "/CreatorInfo";
        public const string CropBox = "/CropBox";
        public const string CS = "/CS";

        /// <summary>
        /// Destination is the one-letter "/D" key, while Dest and Dests further down are separate,
        /// longer keys, so the dictionary being written decides which one is used.
        /// </summary>
        public const string Destination = "/D";
        public const string DA = "/DA";
        public const string Data = "/Data";
        public const string DecodeParms = "/DecodeParms";
        public const string Descent = "/Descent";
        public const string DeviceCMYK = "/DeviceCMYK";
        public const string DeviceGray = "/DeviceGray";
        public const string DeviceRGB = "/DeviceRGB";
        /// <summary>
        /// DCTDecode and FlateDecode are filter names placed in a stream's Filter entry, and
        /// DecodeParms carries their parameters.
        /// </summary>
        public const string DCTDecode = "/DCTDecode";
        public const string Desc = "/Desc";
        public const string Dest = "/Dest";
        public const string DestOutputProfile = "/DestOutputProfile";
        public const string Dests = "/Dests";
        public const string DescendantFonts = "/DescendantFonts";
        public const string Differences = "/Differences";
        public const string DigestLocation = "/DigestLocation";
        public const string DigestMethod = "/DigestMethod";
        public const string DigestValue = "/DigestValue";
        public const string DocMDP = "/DocMDP";
        public const string Domain = "/Domain";
        /// <summary>
        /// DW and CidWidths ("/W") hold the default and per-CID glyph widths of CID fonts, whereas
        /// Widths with FirstChar and LastChar serve simple fonts.
        /// </summary>
        public const string DW = "/DW";

        public const string EF = "/EF";
        public const string EmbeddedFile = "/EmbeddedFile";
        public const string EmbeddedFiles = "/EmbeddedFiles";
        public const string Encode = "/Encode";
        public const string Encoding = "/Encoding";
        public const string Encrypt = "/Encrypt";
        public const string Event = "/Event";
        public const string Export = "/Export";
        public const string ExportState = "/ExportState";
        public const string ExtGState = "/ExtGState";

        /// <summary>
        /// File writes "/F", and FileSpec writes "/Filespec" with a lower-case s, so the value, not
        /// the member name, decides the spelling in output.
        /// </summary>
        public const string File = "/F";
        /// <summary>
        /// False is the name token "/False", not the PDF boolean keyword false, so it only fits
        /// where a name is expected.
        /// </summary>
        public const string False = "/False";
        public const string Fields = "/Fields";
        public const string FileSpec = "/Filespec";
        public const string Filter = "/Filter";
        public const string First = "/First";
        public const string FirstChar = "/FirstChar";
        public const string Fit = "/Fit";
        public const string FitB = "/FitB";
        public const string FitBH = "/FitBH";
        public const string FitBV = "/FitBV";
        public const string FitH = "/FitH";
        public const string FitR = "/FitR";
        public const string FitV = "/FitV";
        public const string Flags = "/Flags";
        public const string FlateDecode = "/FlateDecode";
        public const string Font = "/Font";
        public const string FontBBox = "/FontBBox";
        public const string FontDescriptor = "/FontDescriptor";
        public const string FontFamily = "/FontFamily";
        /// <summary>
        /// FontFile, FontFile2 and FontFile3 are the FontDescriptor keys for embedded font
        /// programs; Length1, Length2 and Length3 below give the section lengths some of these
        /// streams carry.
        /// </summary>
        public const string FontFile = "/FontFile";
        public const string FontFile2 = "/FontFile2";
        public const string FontFile3 = "/FontFile3";
        public const string FontName = "/FontName";
        public const string FontStretch = "/FontStretch";
        public const string FontWeight = "/FontWeight";
        public const string Form = "/Form";
        public const string FormType = "/FormType";
        public const string FT = "/FT";
        public const string Function = "/Function";
        public const string Functions = "/Functions";
        public const string FunctionType = "/FunctionType";

        /// <summary>
        /// GroupKey writes "/G", which is distinct from Group, the transparency group key.
        /// </summary>
        public const string GroupKey = "/G";
        public const string Gamma = "/Gamma";
        public const string Group = "/Group";
        /// <summary>
        /// The GTS_ names are output intent subtypes and the PDF/X version key, used together with
        /// OutputIntent, OutputConditionIdentifier and DestOutputProfile.
        /// </summary>
        public const string GTS_PDFX = "/GTS_PDFX";
        public const string GTS_PDFA = "/GTS_PDFA";
        public const string GTS_PDFA1 = "/GTS_PDFA1";
        public const string GTS_PDFXVersion = "/GTS_PDFXVersion";

        public const string Height = "/Height";

        /// <summary>
        /// Interpolate writes the one-letter "/I", which other dictionaries use with other
        /// meanings.
        /// </summary>
        public const string Interpolate = "/I";
        public const string ICCBased = "/ICCBased";
        public const string Identity = "/Identity";
        /// <summary>
        /// IdentityH keeps the hyphen of the CMap name "/Identity-H", which a member name cannot
        /// contain.
        /// </summary>
        public const string IdentityH = "/Identity-H";
        public const string Image = "/Image";
        public const string ImageB = "/ImageB";
        public const string ImageC = "/ImageC";
        public const string ImageI = "/ImageI";
        public const string ImageMask = "/ImageMask";
        public const string Ind = "/Ind";
        public const string Index = "/Index";
        public const string Info = "/Info";
        public const string ID = "/ID";
        public const string Intent = "/Intent";
        public const string ItalicAngle = "/ItalicAngle";

        public const string JavaScript = "/JavaScript";

        public const string Kids = "/Kids";

        public const string Lab = "/Lab";
        public const string Lang = "/Lang";
        public const string Language = "/Language";
        public const string Last = "/Last";
        public const string LastChar = "/LastChar";
        public const string Length = "/Length";
        public const string Length1 = "/Length1";
        public const string Length2 = "/Length2";
        public const string Length3 = "/Length3";
        public const string Limits = "/Limits";
        public const string Link = "/Link";
        public const string Location = "/Location";
        public const string Locked = "/Locked";
        public const string Luminosity = "/Luminosity";

        /// <summary>
        /// ModifiedDate writes "/M", while ModDate writes "/ModDate". The two keys belong to
        /// different dictionaries and are not interchangeable.
        /// </summary>
        public const string ModifiedDate = "/M";
        public const string Marked = "/Marked";
        public const string MarkInfo = "/MarkInfo";
        public const string Mask = "/Mask";
        public const string max = "/max";
        public const string Matrix = "/Matrix";
        public const string MaxWidth = "/MaxWidth";
        public const string MD5 = "/MD5";
        public const string MediaBox = "/MediaBox";
        public const string Metadata = "/Metadata";
        public const string min = "/min";
        public const string MK = "/MK";
        public const string ModDate = "/ModDate";
        public const string Multiply = "/Multiply";

        /// <summary>
        /// NormalAppearance writes "/N"; Normal further down is "/Normal", a separate name that is
        /// used, for example, as a blend mode value.
        /// </summary>
        public const string NormalAppearance = "/N";
        public const string Name = "/Name";
        public const string Names = "/Names";
        public const string Next = "/Next";
        public const string None = "/None";
        public const string Normal = "/Normal";
        public const string Nums = "/Nums";

        /// <summary>
        /// ObjStm and XRef are the stream Type values for compressed object streams and
        /// cross-reference streams; First and Index are among their keys.
        /// </summary>
        public const string ObjStm = "/ObjStm";
        public const string OC = "/OC";
        public const string OCG = "/OCG";
        public const string OCGs = "/OCGs";
        public const string OCMD = "/OCMD";
        public const string OCProperties = "/OCProperties";
        /// <summary>
        /// OFF and ON, together with Unchanged, are the names an optional content configuration
        /// uses for BaseState, and they also head the arrays of groups that start off or on.
        /// </summary>
        public const string OFF = "/OFF";
        public const string ON = "/ON";
        public const string OpenType = "/OpenType";
        /// <summary>
        /// StrokingOverprint ("/OP") and NonStrokingOverprint ("/op") differ only in case, like the
        /// alpha pair; OPM sets the overprint mode.
        /// </summary>
        public const string StrokingOverprint = "/OP";
        public const string NonStrokingOverprint = "/op";
        public const string OPM = "/OPM";
        public const string Order = "/Order";
        public const string Ordering = "/Ordering";
        public const string Org = "/Org";
        public const string Outlines = "/Outlines";
        public const string OutputCondition = "/OutputCondition";
        public const string OutputConditionIdentifier = "/OutputConditionIdentifier";
        public const string OutputIntent = "/OutputIntent";
        public const string OutputIntents = "/OutputIntents";

        /// <summary>
        /// PageRef writes "/P", a key reused by several dictionary types; Page, Pages and Parent
        /// are distinct, longer names.
        /// </summary>
        public const string PageRef = "/P";
        public const string Page = "/Page";
        public const string PageLabels = "/PageLabels";
        public const string PageMode = "/PageMode";
        public const string Pages = "/Pages";
        public const string PaintType = "/PaintType";
        public const string Params = "/Params";
        public const string Parent = "/Parent";
        public const string Pattern = "/Pattern";
        public const string PatternType = "/PatternType";
        public const string PDF = "/PDF";
        public const string Perms = "/Perms";
        public const string Preferred = "/Preferred";
        public const string Prev = "/Prev";
        public const string Print = "/Print";
        public const string PrintState = "/PrintState";
        public const string ProcSet = "/ProcSet";
        public const string Producer = "/Producer";
        public const string Properties = "/Properties";

        public const string QuadPoints = "/QuadPoints";

        /// <summary>
        /// Revision writes "/R" and RadiusKey writes "/r"; like the other case pairs, these are
        /// different names.
        /// </summary>
        public const string Revision = "/R";
        public const string RadiusKey = "/r";
        public const string Range = "/Range";
        public const string RBGroups = "/RBGroups";
        public const string Reason = "/Reason";
        public const string Rect = "/Rect";
        public const string Reference = "/Reference";
        public const string Registry = "/Registry";
        public const string RegistryName = "/RegistryName";
        public const string Resources = "/Resources";
        public const string Root = "/Root";

        /// <summary>
        /// ActionType writes "/S", the subtype key of action dictionaries, which other dictionaries
        /// also use with other meanings.
        /// </summary>
        public const string ActionType = "/S";
        public const string SA = "/SA";
        public const string Separation = "/Separation";
        public const string Size = "/Size";
        public const string SHA1 = "/SHA1";
        public const string Shading = "/Shading";
        public const string ShadingType = "/ShadingType";
        public const string Sig = "/Sig";
        public const string SigFlags = "/SigFlags";
        public const string SigRef = "/SigRef";
        public const string SMask = "/SMask";
        public const string St = "/St";
        public const string StemH = "/StemH";
        public const string StemV = "/StemV";
        public const string StructTreeRoot = "/StructTreeRoot";
        public const string Subfilter = "/SubFilter";
        public const string Subtype = "/Subtype";
        public const string Supplement = "/Supplement";

        /// <summary>
        /// FieldName ("/T") and FieldValue ("/V") are one-letter form field keys, and FT gives the
        /// field type, such as Tx or Sig.
        /// </summary>
        public const string FieldName = "/T";
        public const string Text = "/Text";
        public const string TilingType = "/TilingType";
        public const string Title = "/Title";
        public const string ToUnicode = "/ToUnicode";
        public const string TransformMethod = "/TransformMethod";
        public const string TransformParams = "/TransformParams";
        public const string Transparency = "/Transparency";
        public const string Trapped = "/Trapped";
        public const string TrueType = "/TrueType";
        public const string Ttl = "/Ttl";
        public const string Tx = "/Tx";
        public const string Type = "/Type";
        public const string Type0 = "/Type0";
        public const string Type1 = "/Type1";
        public const string Type1C = "/Type1C";

        public const string Unchanged = "/Unchanged";
        public const string URI = "/URI";
        public const string Usage = "/Usage";
        public const string UseOutlines = "/UseOutlines";
        public const string User = "/User";

        public const string FieldValue = "/V";
        public const string VE = "/VE";
        public const string View = "/View";
        public const string ViewState = "/ViewState";

        public const string Widget = "/Widget";
        public const string Width = "/Width";
        public const string Widths = "/Widths";
        public const string WhitePoint = "/WhitePoint";
        public const string WMode = "/WMode";

        /// <summary>
        /// CidWidths sits among the X names although its value starts with W, so the ordering here
        /// is not strict; search by value.
        /// </summary>
        public const string CidWidths = "/W";
        public const string XML = "/XML";
        public const string XObject = "/XObject";
        public const string XRef = "/XRef";
        public const string XStep = "/XStep";
        public const string YStep = "/YStep";
        public const string XHeight = "/XHeight";
        public const string XYZ = "/XYZ";
        public const string Zoom = "/Zoom";

        #endregion
    }
}
