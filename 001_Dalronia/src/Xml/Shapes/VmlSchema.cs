/*
 * Builds a shared, process-wide registry of the VML and related XML names this code works with.
 * BuildSchema registers each namespace and local-name string with the given name table and wraps
 * the returned tag in a QualifiedName. It stores that object both in a public static field and in
 * SchemaTable under an integer key, and callers then read either the fields or the table. The
 * build runs under a lock and only while the table is null. Every field therefore stays null until
 * the first call, and afterwards keeps the tags from the first name table passed in.
 */
namespace Dalronia.XML.Shapes
{
    /// <summary>
    /// The private constructor makes this a static-only holder; all state lives in the static
    /// fields below.
    /// </summary>
    internal sealed class VmlSchema
    {
        private VmlSchema()
        {
        }

        /// <summary>
        /// Returns null before BuildSchema first runs. A plain name is keyed by the same number
        /// passed to nameTable.Add for it. Most namespaced names are keyed by that number plus
        /// their namespace's number: v:arc sits under 134217728 + 33 = 134217761.
        /// </summary>
        public static System.Collections.Hashtable SchemaTable
        {
            get { return schemaTable; }
        }

        /// <summary>
        /// Holds the "#PCDATA" name with no namespace. It is the one field BuildSchema sets without
        /// adding it to SchemaTable, so it can be reached only through this field.
        /// </summary>
        public static QualifiedName TextContent;

        /// <summary>
        /// Like every QualifiedName field here, this is null until BuildSchema first runs. A null
        /// namespace marks a plain name, such as "adj" under key 14.
        /// </summary>
        public static QualifiedName Adj;

        public static QualifiedName AlignShape;

        public static QualifiedName Alt;

        public static QualifiedName Angle;

        /// <summary>
        /// Built with the vml namespace and prefix "v", so its key is 134217761 rather than its
        /// bare number 33.
        /// </summary>
        public static QualifiedName Arc;

        public static QualifiedName ArcSize;

        public static QualifiedName ArrowOk;

        public static QualifiedName Aspect;

        public static QualifiedName Background;

        public static QualifiedName BiLevel;

        public static QualifiedName BlackLevel;

        public static QualifiedName CenterX;

        public static QualifiedName CenterY;

        public static QualifiedName ChromaKey;

        public static QualifiedName CssClass;

        public static QualifiedName Color;

        public static QualifiedName Color2;

        public static QualifiedName Colors;

        public static QualifiedName Control1;

        public static QualifiedName Control2;

        public static QualifiedName CoordOrigin;

        public static QualifiedName CoordSize;

        public static QualifiedName CropBottom;

        public static QualifiedName CropLeft;

        public static QualifiedName CropRight;

        public static QualifiedName CropTop;

        public static QualifiedName Curve;

        public static QualifiedName DashStyle;

        public static QualifiedName DefaultValue;

        public static QualifiedName EmbossColor;

        public static QualifiedName EndAngle;

        public static QualifiedName EndArrow;

        public static QualifiedName EndArrowLength;

        public static QualifiedName EndArrowWidth;

        public static QualifiedName EndCap;

        public static QualifiedName Eqn;

        public static QualifiedName Formula;

        /// <summary>
        /// Fill and VmlFill share the one "fill" tag made before the lock. They differ only in
        /// namespace, so the table keeps them apart as 223 and 134217951.
        /// </summary>
        public static QualifiedName Fill;

        public static QualifiedName Filled;

        public static QualifiedName VmlFill;

        public static QualifiedName FillColor;

        public static QualifiedName FillOk;

        public static QualifiedName FillType;

        public static QualifiedName FitPath;

        public static QualifiedName FitShape;

        public static QualifiedName Flip;

        public static QualifiedName Focus;

        public static QualifiedName FocusPosition;

        public static QualifiedName FocusSize;

        public static QualifiedName Font;

        public static QualifiedName FontFamily;

        public static QualifiedName FontSize;

        public static QualifiedName FontStyle;

        public static QualifiedName FontVariant;

        public static QualifiedName FontWeight;

        public static QualifiedName Formulas;

        public static QualifiedName From;

        public static QualifiedName Gain;

        public static QualifiedName Gamma;

        public static QualifiedName GradientShapeOk;

        public static QualifiedName Grayscale;

        public static QualifiedName Group;

        /// <summary>
        /// Holds the vml-namespaced "h" with prefix "v", keyed by 134217728 + 280 = 134218008.
        /// </summary>
        public static QualifiedName H;

        public static QualifiedName Handles;

        public static QualifiedName Height;

        /// <summary>
        /// The only field in the office namespace, with prefix "o". Its key is the bare 296, not
        /// 150994944 + 296.
        /// </summary>
        public static QualifiedName Hr;

        public static QualifiedName Href;

        public static QualifiedName Id;

        public static QualifiedName Inset;

        /// <summary>
        /// Holds the vml-namespaced "image", keyed by 134217728 + 306 = 134218034.
        /// </summary>
        public static QualifiedName image;

        public static QualifiedName ImageAlignShape;

        public static QualifiedName ImageData;

        public static QualifiedName ImageSize;

        public static QualifiedName InvX;

        public static QualifiedName InvY;

        public static QualifiedName JoinStyle;

        public static QualifiedName LayoutFlow;

        public static QualifiedName Left;

        public static QualifiedName Limo;

        public static QualifiedName Line;

        public static QualifiedName Map;

        public static QualifiedName MarginLeft;

        public static QualifiedName MarginTop;

        public static QualifiedName Matrix;

        public static QualifiedName Method;

        public static QualifiedName MiterLimit;

        public static QualifiedName Obscured;

        public static QualifiedName Offset;

        public static QualifiedName Offset2;

        public static QualifiedName On;

        public static QualifiedName Opacity;

        public static QualifiedName Origin;

        public static QualifiedName Oval;

        public static QualifiedName PaddingBottom;

        public static QualifiedName PaddingLeft;

        public static QualifiedName PaddingRight;

        public static QualifiedName PaddingTop;

        /// <summary>
        /// The plain "path"; VmlPath reuses the same tag with the vml namespace.
        /// </summary>
        public static QualifiedName path;

        public static QualifiedName VmlPath;

        public static QualifiedName Points;

        public static QualifiedName Polar;

        public static QualifiedName Polyline;

        /// <summary>
        /// Holds the plain "position" under key 484.
        /// </summary>
        public static QualifiedName position;

        public static QualifiedName Print;

        public static QualifiedName RadiusRange;

        public static QualifiedName Rect;

        public static QualifiedName Rotation;

        public static QualifiedName RoundRect;

        public static QualifiedName Shadow;

        public static QualifiedName ShadowOk;

        /// <summary>
        /// Although it carries the vml namespace and prefix "v", Shape sits under the bare key 535,
        /// the form used by plain names. ShapeType does the same with 537, so neither is found by
        /// the namespace-plus-number sum.
        /// </summary>
        public static QualifiedName Shape;

        public static QualifiedName ShapeType;

        public static QualifiedName Size;

        public static QualifiedName Src;

        public static QualifiedName StartAngle;

        public static QualifiedName StartArrow;

        public static QualifiedName StartArrowLength;

        public static QualifiedName StartArrowWidth;

        public static QualifiedName StringValue;

        /// <summary>
        /// The plain "stroke". VmlStroke shares its tag and is keyed by 134217728 + 573 =
        /// 134218301.
        /// </summary>
        public static QualifiedName Stroke;

        public static QualifiedName Stroked;

        public static QualifiedName VmlStroke;

        public static QualifiedName StrokeColor;

        public static QualifiedName StrokeOk;

        public static QualifiedName StrokeWeight;

        /// <summary>
        /// The plain "style". VmlStyle shares its tag and is keyed by 134217728 + 585 = 134218313.
        /// </summary>
        public static QualifiedName Style;

        public static QualifiedName VmlStyle;

        public static QualifiedName SwitchValue;

        public static QualifiedName Target;

        public static QualifiedName TextAlign;

        public static QualifiedName TextDecoration;

        public static QualifiedName TextBox;

        public static QualifiedName TextBoxRect;

        public static QualifiedName TextPath;

        public static QualifiedName TextPathOk;

        public static QualifiedName Title;

        public static QualifiedName To;

        public static QualifiedName Top;

        public static QualifiedName Trim;

        /// <summary>
        /// Holds the plain "type" under key 628.
        /// </summary>
        public static QualifiedName type;

        /// <summary>
        /// The plain "v" under key 641. VXmlns reuses the same tag in the xmlns namespace.
        /// </summary>
        public static QualifiedName V;

        /// <summary>
        /// The "v" name placed in the xmlns namespace with prefix "xmlns". It is keyed by the xmlns
        /// number plus v's number: 33554432 + 641 = 33555073.
        /// </summary>
        public static QualifiedName VXmlns;

        public static QualifiedName VRotateLetters;

        public static QualifiedName VSameLetterHeights;

        public static QualifiedName VTextAlignAlt;

        public static QualifiedName VTextAnchor;

        public static QualifiedName VTextKern;

        public static QualifiedName VTextReverse;

        public static QualifiedName VTextSpacing;

        public static QualifiedName VTextSpacingMode;

        public static QualifiedName VTextWrapping;

        public static QualifiedName Visibility;

        public static QualifiedName Weight;

        public static QualifiedName Width;

        public static QualifiedName WrapCoords;

        public static QualifiedName XRange;

        public static QualifiedName XScale;

        public static QualifiedName YRange;

        public static QualifiedName ZIndex;

        /// <summary>
        /// Stays null until the first BuildSchema call. That null test is the once-only guard.
        /// </summary>
        private static System.Collections.Hashtable schemaTable;

        /// <summary>
        /// Guards the one-time build, so two threads calling BuildSchema together cannot both
        /// create and fill a table.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Must run before any field or SchemaTable is read, or they are null. A repeat call still
        /// registers the namespace and shared names with the name table it is given, but changes no
        /// field and no table entry. Hashtable.Add throws ArgumentException on a repeated key, so a
        /// new entry needs a key that no other entry uses.
        /// </summary>
        public static void BuildSchema(Dalronia.Collections.NameTable nameTable)
        {
            // These namespace tags are made outside the lock on every call; only the tags from the
            // first call end up inside QualifiedName objects.
            Tag xmlnsNamespace = nameTable.Add("http://www.w3.org/2000/xmlns/", 33554432);

            Tag vmlNamespace = nameTable.Add("urn:schemas-microsoft-com:vml", 134217728);

            Tag officeNamespace = nameTable.Add("urn:schemas-microsoft-com:office:office", 150994944);

            // Each of fill, stroke, path, v and style backs two entries, one plain and one
            // namespaced, so its tag is made once here and reused by both.
            Tag fillName = nameTable.Add("fill", 223);

            Tag strokeName = nameTable.Add("stroke", 573);

            Tag pathName = nameTable.Add("path", 464);

            Tag vName = nameTable.Add("v", 641);

            Tag styleName = nameTable.Add("style", 585);

            lock (syncRoot)
            {
                // ReferenceEquals bypasses any overloaded equality, so this is a plain null test.
                // Everything from here to the end of the branch builds the table in a single pass.
                if (ReferenceEquals(schemaTable, null))
                {
                    // 155 is only the starting capacity; the Hashtable grows if more entries are
                    // added.
                    schemaTable = new System.Collections.Hashtable(155);

                    // Assigned but not added to schemaTable, unlike every entry below.
                    TextContent = new QualifiedName(nameTable.Add("#PCDATA", 1), null);

                    schemaTable.Add(14, Adj = new QualifiedName(nameTable.Add("adj", 14), null));

                    schemaTable.Add(17, AlignShape = new QualifiedName(nameTable.Add("alignshape", 17), null));

                    schemaTable.Add(20, Alt = new QualifiedName(nameTable.Add("alt", 20), null));

                    schemaTable.Add(26, Angle = new QualifiedName(nameTable.Add("angle", 26), null));

                    // This is the first namespaced entry. Its key is the vml number plus the
                    // local-name number: 134217728 + 33 = 134217761. Every later vml entry follows
                    // the same sum except Shape and ShapeType.
                    schemaTable.Add(134217761, Arc = new QualifiedName(nameTable.Add("arc", 33), vmlNamespace,
                        "v"));

                    schemaTable.Add(36, ArcSize = new QualifiedName(nameTable.Add("arcsize", 36), null));

                    schemaTable.Add(38, ArrowOk = new QualifiedName(nameTable.Add("arrowok", 38), null));

                    schemaTable.Add(40, Aspect = new QualifiedName(nameTable.Add("aspect", 40), null));

                    // 134217728 + 46 = 134217774.
                    schemaTable.Add(134217774, Background = new QualifiedName(nameTable.Add("background", 46), vmlNamespace,
                        "v"));

                    schemaTable.Add(63, BiLevel = new QualifiedName(nameTable.Add("bilevel", 63), null));

                    schemaTable.Add(64, BlackLevel = new QualifiedName(nameTable.Add("blacklevel", 64), null));

                    schemaTable.Add(100, CenterX = new QualifiedName(nameTable.Add("center-x", 100), null));

                    schemaTable.Add(101, CenterY = new QualifiedName(nameTable.Add("center-y", 101), null));

                    schemaTable.Add(106, ChromaKey = new QualifiedName(nameTable.Add("chromakey", 106), null));

                    schemaTable.Add(109, CssClass = new QualifiedName(nameTable.Add("class", 109), null));

                    schemaTable.Add(122, Color = new QualifiedName(nameTable.Add("color", 122), null));

                    schemaTable.Add(123, Color2 = new QualifiedName(nameTable.Add("color2", 123), null));

                    schemaTable.Add(128, Colors = new QualifiedName(nameTable.Add("colors", 128), null));

                    schemaTable.Add(135, Control1 = new QualifiedName(nameTable.Add("control1", 135), null));

                    schemaTable.Add(136, Control2 = new QualifiedName(nameTable.Add("control2", 136), null));

                    schemaTable.Add(137, CoordOrigin = new QualifiedName(nameTable.Add("coordorigin", 137), null));

                    schemaTable.Add(139, CoordSize = new QualifiedName(nameTable.Add("coordsize", 139), null));

                    schemaTable.Add(142, CropBottom = new QualifiedName(nameTable.Add("cropbottom", 142), null));

                    schemaTable.Add(143, CropLeft = new QualifiedName(nameTable.Add("cropleft", 143), null));

                    schemaTable.Add(144, CropRight = new QualifiedName(nameTable.Add("cropright", 144), null));

                    schemaTable.Add(145, CropTop = new QualifiedName(nameTable.Add("croptop", 145), null));

                    // 134217728 + 150 = 134217878.
                    schemaTable.Add(134217878, Curve = new QualifiedName(nameTable.Add("curve", 150), vmlNamespace,
                        "v"));

                    // The key 701 is out of step with the alphabetical run of lines around it.
                    // That does not matter, because a Hashtable has no order.
                    schemaTable.Add(701, DefaultValue = new QualifiedName(nameTable.Add("default", 701), null));

                    schemaTable.Add(154, DashStyle = new QualifiedName(nameTable.Add("dashstyle", 154), null));

                    schemaTable.Add(183, EmbossColor = new QualifiedName(nameTable.Add("embosscolor", 183), null));

                    schemaTable.Add(188, EndAngle = new QualifiedName(nameTable.Add("endangle", 188), null));

                    schemaTable.Add(189, EndArrow = new QualifiedName(nameTable.Add("endarrow", 189), null));

                    schemaTable.Add(190, EndArrowLength = new QualifiedName(nameTable.Add("endarrowlength", 190), null));

                    schemaTable.Add(191, EndArrowWidth = new QualifiedName(nameTable.Add("endarrowwidth", 191), null));

                    schemaTable.Add(192, EndCap = new QualifiedName(nameTable.Add("endcap", 192), null));

                    schemaTable.Add(193, Eqn = new QualifiedName(nameTable.Add("eqn", 193), null));

                    // The local name is "f" with number 196, so the key is 134217728 + 196 =
                    // 134217924, while the field is named Formula.
                    schemaTable.Add(134217924, Formula = new QualifiedName(nameTable.Add("f", 196), vmlNamespace,
                        "v"));

                    // Uses the shared fillName tag, made with 223, so the plain key is also 223.
                    schemaTable.Add(223, Fill = new QualifiedName(fillName, null));

                    schemaTable.Add(699, Filled = new QualifiedName(nameTable.Add("filled", 699), null));

                    // The same fillName tag with the vml namespace: 134217728 + 223 = 134217951.
                    schemaTable.Add(134217951, VmlFill = new QualifiedName(fillName, vmlNamespace, "v"));

                    schemaTable.Add(226, FillColor = new QualifiedName(nameTable.Add("fillcolor", 226), null));

                    schemaTable.Add(227, FillOk = new QualifiedName(nameTable.Add("fillok", 227), null));

                    schemaTable.Add(228, FillType = new QualifiedName(nameTable.Add("filltype", 228), null));

                    schemaTable.Add(232, FitPath = new QualifiedName(nameTable.Add("fitpath", 232), null));

                    schemaTable.Add(233, FitShape = new QualifiedName(nameTable.Add("fitshape", 233), null));

                    schemaTable.Add(234, Flip = new QualifiedName(nameTable.Add("flip", 234), null));

                    schemaTable.Add(238, Focus = new QualifiedName(nameTable.Add("focus", 238), null));

                    schemaTable.Add(239, FocusPosition = new QualifiedName(nameTable.Add("focusposition", 239), null));

                    schemaTable.Add(240, FocusSize = new QualifiedName(nameTable.Add("focussize", 240), null));

                    schemaTable.Add(241, Font = new QualifiedName(nameTable.Add("font", 241), null));

                    schemaTable.Add(247, FontFamily = new QualifiedName(nameTable.Add("font-family", 247), null));

                    schemaTable.Add(248, FontSize = new QualifiedName(nameTable.Add("font-size", 248), null));

                    schemaTable.Add(251, FontStyle = new QualifiedName(nameTable.Add("font-style", 251), null));

                    schemaTable.Add(252, FontVariant = new QualifiedName(nameTable.Add("font-variant", 252), null));

                    schemaTable.Add(253, FontWeight = new QualifiedName(nameTable.Add("font-weight", 253), null));

                    // 134217728 + 258 = 134217986.
                    schemaTable.Add(134217986, Formulas = new QualifiedName(nameTable.Add("formulas", 258), vmlNamespace,
                        "v"));

                    schemaTable.Add(262, From = new QualifiedName(nameTable.Add("from", 262), null));

                    schemaTable.Add(268, Gain = new QualifiedName(nameTable.Add("gain", 268), null));

                    schemaTable.Add(269, Gamma = new QualifiedName(nameTable.Add("gamma", 269), null));

                    schemaTable.Add(277, GradientShapeOk = new QualifiedName(nameTable.Add("gradientshapeok", 277), null));

                    schemaTable.Add(278, Grayscale = new QualifiedName(nameTable.Add("grayscale", 278), null));

                    // 134217728 + 279 = 134218007.
                    schemaTable.Add(134218007, Group = new QualifiedName(nameTable.Add("group", 279), vmlNamespace,
                        "v"));

                    // 134217728 + 280 = 134218008.
                    schemaTable.Add(134218008, H = new QualifiedName(nameTable.Add("h", 280), vmlNamespace, "v"));

                    schemaTable.Add(134218015, Handles = new QualifiedName(nameTable.Add("handles", 287), vmlNamespace,
                        "v"));

                    schemaTable.Add(291, Height = new QualifiedName(nameTable.Add("height", 291), null));

                    // Uses officeNamespace with prefix "o" but the bare key 296, so a
                    // namespace-plus-number lookup does not find it.
                    schemaTable.Add(296, Hr = new QualifiedName(nameTable.Add("hr", 296), officeNamespace, "o"));

                    schemaTable.Add(297, Href = new QualifiedName(nameTable.Add("href", 297), null));

                    schemaTable.Add(303, Id = new QualifiedName(nameTable.Add("id", 303), null));

                    schemaTable.Add(700, Inset = new QualifiedName(nameTable.Add("inset", 700), null));

                    // 134217728 + 306 = 134218034.
                    schemaTable.Add(134218034, image = new QualifiedName(nameTable.Add("image", 306), vmlNamespace,
                        "v"));

                    schemaTable.Add(308, ImageAlignShape = new QualifiedName(nameTable.Add("imagealignshape", 308), null));

                    // 134217728 + 309 = 134218037.
                    schemaTable.Add(134218037, ImageData = new QualifiedName(nameTable.Add("imagedata", 309), vmlNamespace,
                        "v"));

                    schemaTable.Add(310, ImageSize = new QualifiedName(nameTable.Add("imagesize", 310), null));

                    schemaTable.Add(317, InvX = new QualifiedName(nameTable.Add("invx", 317), null));

                    schemaTable.Add(318, InvY = new QualifiedName(nameTable.Add("invy", 318), null));

                    schemaTable.Add(321, JoinStyle = new QualifiedName(nameTable.Add("joinstyle", 321), null));

                    schemaTable.Add(337, LayoutFlow = new QualifiedName(nameTable.Add("layout-flow", 337), null));

                    schemaTable.Add(338, Left = new QualifiedName(nameTable.Add("left", 338), null));

                    schemaTable.Add(345, Limo = new QualifiedName(nameTable.Add("limo", 345), null));

                    // 134217728 + 346 = 134218074.
                    schemaTable.Add(134218074, Line = new QualifiedName(nameTable.Add("line", 346), vmlNamespace,
                        "v"));

                    schemaTable.Add(356, Map = new QualifiedName(nameTable.Add("map", 356), null));

                    schemaTable.Add(359, MarginLeft = new QualifiedName(nameTable.Add("margin-left", 359), null));

                    schemaTable.Add(361, MarginTop = new QualifiedName(nameTable.Add("margin-top", 361), null));

                    schemaTable.Add(374, Matrix = new QualifiedName(nameTable.Add("matrix", 374), null));

                    schemaTable.Add(384, Method = new QualifiedName(nameTable.Add("method", 384), null));

                    schemaTable.Add(389, MiterLimit = new QualifiedName(nameTable.Add("miterlimit", 389), null));

                    schemaTable.Add(402, Obscured = new QualifiedName(nameTable.Add("obscured", 402), null));

                    schemaTable.Add(403, Offset = new QualifiedName(nameTable.Add("offset", 403), null));

                    schemaTable.Add(404, Offset2 = new QualifiedName(nameTable.Add("offset2", 404), null));

                    schemaTable.Add(406, On = new QualifiedName(nameTable.Add("on", 406), null));

                    schemaTable.Add(436, Opacity = new QualifiedName(nameTable.Add("opacity", 436), null));

                    schemaTable.Add(443, Origin = new QualifiedName(nameTable.Add("origin", 443), null));

                    // 134217728 + 449 = 134218177.
                    schemaTable.Add(134218177, Oval = new QualifiedName(nameTable.Add("oval", 449), vmlNamespace, "v"
                        ));

                    schemaTable.Add(455, PaddingBottom = new QualifiedName(nameTable.Add("padding-bottom", 455), null));

                    schemaTable.Add(456, PaddingLeft = new QualifiedName(nameTable.Add("padding-left", 456), null));

                    schemaTable.Add(457, PaddingRight = new QualifiedName(nameTable.Add("padding-right", 457), null));

                    schemaTable.Add(458, PaddingTop = new QualifiedName(nameTable.Add("padding-top", 458), null));

                    // The shared pathName tag, made with 464, is used here without a namespace, so
                    // the key is 464.
                    schemaTable.Add(464, path = new QualifiedName(pathName, null));

                    // The same pathName tag in the vml namespace: 134217728 + 464 = 134218192.
                    schemaTable.Add(134218192, VmlPath = new QualifiedName(pathName, vmlNamespace, "v"));

                    schemaTable.Add(477, Points = new QualifiedName(nameTable.Add("points", 477), null));

                    schemaTable.Add(481, Polar = new QualifiedName(nameTable.Add("polar", 481), null));

                    // 134217728 + 483 = 134218211.
                    schemaTable.Add(134218211, Polyline = new QualifiedName(nameTable.Add("polyline", 483), vmlNamespace,
                        "v"));

                    schemaTable.Add(484, position = new QualifiedName(nameTable.Add("position", 484), null));

                    schemaTable.Add(489, Print = new QualifiedName(nameTable.Add("print", 489), null));

                    schemaTable.Add(497, RadiusRange = new QualifiedName(nameTable.Add("radiusrange", 497), null));

                    // 134217728 + 499 = 134218227.
                    schemaTable.Add(134218227, Rect = new QualifiedName(nameTable.Add("rect", 499), vmlNamespace,
                        "v"));

                    schemaTable.Add(515, Rotation = new QualifiedName(nameTable.Add("rotation", 515), null));

                    // 134217728 + 516 = 134218244.
                    schemaTable.Add(134218244, RoundRect = new QualifiedName(nameTable.Add("roundrect", 516), vmlNamespace,
                        "v"));

                    schemaTable.Add(533, Shadow = new QualifiedName(nameTable.Add("shadow", 533), null));

                    schemaTable.Add(534, ShadowOk = new QualifiedName(nameTable.Add("shadowok", 534), null));

                    // Built with vmlNamespace and "v" but stored under the bare 535.
                    schemaTable.Add(535, Shape = new QualifiedName(nameTable.Add("shape", 535), vmlNamespace, "v"));

                    // Built with vmlNamespace and "v" but stored under the bare 537.
                    schemaTable.Add(537, ShapeType = new QualifiedName(nameTable.Add("shapetype", 537), vmlNamespace,
                        "v"));

                    schemaTable.Add(539, Size = new QualifiedName(nameTable.Add("size", 539), null));

                    schemaTable.Add(553, Src = new QualifiedName(nameTable.Add("src", 553), null));

                    schemaTable.Add(557, StartAngle = new QualifiedName(nameTable.Add("startangle", 557), null));

                    schemaTable.Add(558, StartArrow = new QualifiedName(nameTable.Add("startarrow", 558), null));

                    schemaTable.Add(559, StartArrowLength = new QualifiedName(nameTable.Add("startarrowlength", 559), null));

                    schemaTable.Add(560, StartArrowWidth = new QualifiedName(nameTable.Add("startarrowwidth", 560), null));

                    schemaTable.Add(572, StringValue = new QualifiedName(nameTable.Add("string", 572), null));

                    // The shared strokeName tag with no namespace, under 573.
                    schemaTable.Add(573, Stroke = new QualifiedName(strokeName, null));

                    schemaTable.Add(698, Stroked = new QualifiedName(nameTable.Add("stroked", 698), null));

                    // The same strokeName tag in the vml namespace: 134217728 + 573 = 134218301.
                    schemaTable.Add(134218301, VmlStroke = new QualifiedName(strokeName, vmlNamespace, "v"));

                    schemaTable.Add(581, StrokeColor = new QualifiedName(nameTable.Add("strokecolor", 581), null));

                    schemaTable.Add(582, StrokeOk = new QualifiedName(nameTable.Add("strokeok", 582), null));

                    schemaTable.Add(583, StrokeWeight = new QualifiedName(nameTable.Add("strokeweight", 583), null));

                    // The shared styleName tag with no namespace, under 585.
                    schemaTable.Add(585, Style = new QualifiedName(styleName, null));

                    // The same styleName tag in the vml namespace: 134217728 + 585 = 134218313.
                    schemaTable.Add(134218313, VmlStyle = new QualifiedName(styleName, vmlNamespace, "v"));

                    schemaTable.Add(591, SwitchValue = new QualifiedName(nameTable.Add("switch", 591), null));

                    schemaTable.Add(598, Target = new QualifiedName(nameTable.Add("target", 598), null));

                    schemaTable.Add(604, TextAlign = new QualifiedName(nameTable.Add("text-align", 604), null));

                    schemaTable.Add(606, TextDecoration = new QualifiedName(nameTable.Add("text-decoration", 606), null));

                    // 134217728 + 613 = 134218341.
                    schemaTable.Add(134218341, TextBox = new QualifiedName(nameTable.Add("textbox", 613), vmlNamespace,
                        "v"));

                    schemaTable.Add(614, TextBoxRect = new QualifiedName(nameTable.Add("textboxrect", 614), null));

                    // 134217728 + 612 = 134218340, one below TextBox because textpath's number is
                    // 612 against textbox's 613.
                    schemaTable.Add(134218340, TextPath = new QualifiedName(nameTable.Add("textpath", 612), vmlNamespace,
                        "v"));

                    schemaTable.Add(615, TextPathOk = new QualifiedName(nameTable.Add("textpathok", 615), null));

                    schemaTable.Add(619, Title = new QualifiedName(nameTable.Add("title", 619), null));

                    schemaTable.Add(620, To = new QualifiedName(nameTable.Add("to", 620), null));

                    schemaTable.Add(621, Top = new QualifiedName(nameTable.Add("top", 621), null));

                    schemaTable.Add(625, Trim = new QualifiedName(nameTable.Add("trim", 625), null));

                    schemaTable.Add(628, type = new QualifiedName(nameTable.Add("type", 628), null));

                    // The shared vName tag with no namespace, under 641.
                    schemaTable.Add(641, V = new QualifiedName(vName, null));

                    // The same vName tag in the xmlns namespace, keyed by the xmlns number:
                    // 33554432 + 641 = 33555073.
                    schemaTable.Add(33555073, VXmlns = new QualifiedName(vName, xmlnsNamespace, "xmlns"));

                    schemaTable.Add(646, VRotateLetters = new QualifiedName(nameTable.Add("v-rotate-letters", 646),
                        null));

                    schemaTable.Add(647, VSameLetterHeights = new QualifiedName(nameTable.Add("v-same-letter-heights", 647),
                        null));

                    schemaTable.Add(648, VTextAlignAlt = new QualifiedName(nameTable.Add("v-text-align-alt", 648),
                        null));

                    schemaTable.Add(649, VTextAnchor = new QualifiedName(nameTable.Add("v-text-anchor", 649), null));

                    schemaTable.Add(650, VTextKern = new QualifiedName(nameTable.Add("v-text-kern", 650), null));

                    schemaTable.Add(651, VTextReverse = new QualifiedName(nameTable.Add("v-text-reverse", 651), null));

                    schemaTable.Add(652, VTextSpacing = new QualifiedName(nameTable.Add("v-text-spacing", 652), null));

                    schemaTable.Add(653, VTextSpacingMode = new QualifiedName(nameTable.Add("v-text-spacing-mode", 653),
                        null));

                    schemaTable.Add(654, VTextWrapping = new QualifiedName(nameTable.Add("v-text-wrapping", 654),
                        null));

                    schemaTable.Add(668, Visibility = new QualifiedName(nameTable.Add("visibility", 668), null));

                    schemaTable.Add(674, Weight = new QualifiedName(nameTable.Add("weight", 674), null));

                    schemaTable.Add(677, Width = new QualifiedName(nameTable.Add("width", 677), null));

                    schemaTable.Add(680, WrapCoords = new QualifiedName(nameTable.Add("wrapcoords", 680), null));

                    schemaTable.Add(688, XRange = new QualifiedName(nameTable.Add("xrange", 688), null));

                    schemaTable.Add(689, XScale = new QualifiedName(nameTable.Add("xscale", 689), null));

                    schemaTable.Add(694, YRange = new QualifiedName(nameTable.Add("yrange", 694), null));

                    // The last entry. After this the table and every field stay fixed for later
                    // calls.
                    schemaTable.Add(696, ZIndex = new QualifiedName(nameTable.Add("z-index", 696), null));
                }
            }
        }
    }
}
