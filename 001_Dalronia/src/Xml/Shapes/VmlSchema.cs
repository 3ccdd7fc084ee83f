namespace Dalronia.XML.Shapes
{
    /// <summary>
    /// Holds the shape vocabulary as shared static names, so every caller sees the same instances
    /// once BuildSchema has run. Before that, every field below and SchemaTable are null.
    /// </summary>
    internal sealed class VmlSchema
    {
        private VmlSchema()
        {
        }

        /// <summary>
        /// Maps an integer key to its QualifiedName. A name with no namespace is keyed by its bare
        /// name code. Most v: names are keyed by the namespace code plus the name code, e.g.
        /// 134217728 + 33 = 134217761 for arc.
        /// </summary>
        public static System.Collections.Hashtable SchemaTable
        {
            get { return schemaTable; }
        }

        public static QualifiedName TextContent;

        public static QualifiedName Adj;

        public static QualifiedName AlignShape;

        public static QualifiedName Alt;

        public static QualifiedName Angle;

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

        public static QualifiedName H;

        public static QualifiedName Handles;

        public static QualifiedName Height;

        public static QualifiedName Hr;

        public static QualifiedName Href;

        public static QualifiedName Id;

        public static QualifiedName Inset;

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

        public static QualifiedName path;

        public static QualifiedName VmlPath;

        public static QualifiedName Points;

        public static QualifiedName Polar;

        public static QualifiedName Polyline;

        public static QualifiedName position;

        public static QualifiedName Print;

        public static QualifiedName RadiusRange;

        public static QualifiedName Rect;

        public static QualifiedName Rotation;

        public static QualifiedName RoundRect;

        public static QualifiedName Shadow;

        public static QualifiedName ShadowOk;

        public static QualifiedName Shape;

        public static QualifiedName ShapeType;

        public static QualifiedName Size;

        public static QualifiedName Src;

        public static QualifiedName StartAngle;

        public static QualifiedName StartArrow;

        public static QualifiedName StartArrowLength;

        public static QualifiedName StartArrowWidth;

        public static QualifiedName StringValue;

        public static QualifiedName Stroke;

        public static QualifiedName Stroked;

        public static QualifiedName VmlStroke;

        public static QualifiedName StrokeColor;

        public static QualifiedName StrokeOk;

        public static QualifiedName StrokeWeight;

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

        public static QualifiedName type;

        public static QualifiedName V;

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
        /// Created at most once, inside the lock in BuildSchema. Never replaced after that.
        /// </summary>
        private static System.Collections.Hashtable schemaTable;

        private static object syncRoot = new object();

        /// <summary>
        /// Fills the static fields and the lookup table on the first call. Later calls still
        /// register the shared tags below in nameTable, but leave the existing table and fields
        /// unchanged.
        /// </summary>
        public static void BuildSchema(Dalronia.Collections.NameTable nameTable)
        {
            // These shared tags are looked up outside the lock, so the same Tag objects can be
            // reused for pairs that differ only by namespace, such as fill and v:fill.
            Tag xmlnsNamespace = nameTable.n0915("http://www.w3.org/2000/xmlns/", 33554432);

            Tag vmlNamespace = nameTable.n0915("urn:schemas-microsoft-com:vml", 134217728);

            Tag officeNamespace = nameTable.n0915("urn:schemas-microsoft-com:office:office", 150994944);

            Tag fillName = nameTable.n0915("fill", 223);

            Tag strokeName = nameTable.n0915("stroke", 573);

            Tag pathName = nameTable.n0915("path", 464);

            Tag vName = nameTable.n0915("v", 641);

            Tag styleName = nameTable.n0915("style", 585);

            // The null check inside the lock makes two concurrent first calls build the table only
            // once. Without it, the second call's Add would throw on a duplicate key.
            lock (syncRoot)
            {
                if (ReferenceEquals(schemaTable, null))
                {
                    // Hashtable.Add throws ArgumentException on a repeated key, so every key below
                    // must be distinct. Adding an entry means picking an unused number.
                    schemaTable = new System.Collections.Hashtable(155);

                    // TextContent is the only name not put into the table, so it cannot be found
                    // by key.
                    TextContent = new QualifiedName(nameTable.n0915("#PCDATA", 1), null);

                    schemaTable.Add(14, Adj = new QualifiedName(nameTable.n0915("adj", 14), null));

                    schemaTable.Add(17, AlignShape = new QualifiedName(nameTable.n0915("alignshape", 17), null));

                    schemaTable.Add(20, Alt = new QualifiedName(nameTable.n0915("alt", 20), null));

                    schemaTable.Add(26, Angle = new QualifiedName(nameTable.n0915("angle", 26), null));

                    // The v: elements pass vmlNamespace and the "v" prefix. Their key is the
                    // namespace code plus the name code (134217728 + 33).
                    schemaTable.Add(134217761, Arc = new QualifiedName(nameTable.n0915("arc", 33), vmlNamespace,
                        "v"));

                    schemaTable.Add(36, ArcSize = new QualifiedName(nameTable.n0915("arcsize", 36), null));

                    schemaTable.Add(38, ArrowOk = new QualifiedName(nameTable.n0915("arrowok", 38), null));

                    schemaTable.Add(40, Aspect = new QualifiedName(nameTable.n0915("aspect", 40), null));

                    schemaTable.Add(134217774, Background = new QualifiedName(nameTable.n0915("background", 46), vmlNamespace,
                        "v"));

                    schemaTable.Add(63, BiLevel = new QualifiedName(nameTable.n0915("bilevel", 63), null));

                    schemaTable.Add(64, BlackLevel = new QualifiedName(nameTable.n0915("blacklevel", 64), null));

                    schemaTable.Add(100, CenterX = new QualifiedName(nameTable.n0915("center-x", 100), null));

                    schemaTable.Add(101, CenterY = new QualifiedName(nameTable.n0915("center-y", 101), null));

                    schemaTable.Add(106, ChromaKey = new QualifiedName(nameTable.n0915("chromakey", 106), null));

                    schemaTable.Add(109, CssClass = new QualifiedName(nameTable.n0915("class", 109), null));

                    schemaTable.Add(122, Color = new QualifiedName(nameTable.n0915("color", 122), null));

                    schemaTable.Add(123, Color2 = new QualifiedName(nameTable.n0915("color2", 123), null));

                    schemaTable.Add(128, Colors = new QualifiedName(nameTable.n0915("colors", 128), null));

                    schemaTable.Add(135, Control1 = new QualifiedName(nameTable.n0915("control1", 135), null));

                    schemaTable.Add(136, Control2 = new QualifiedName(nameTable.n0915("control2", 136), null));

                    schemaTable.Add(137, CoordOrigin = new QualifiedName(nameTable.n0915("coordorigin", 137), null));

                    schemaTable.Add(139, CoordSize = new QualifiedName(nameTable.n0915("coordsize", 139), null));

                    schemaTable.Add(142, CropBottom = new QualifiedName(nameTable.n0915("cropbottom", 142), null));

                    schemaTable.Add(143, CropLeft = new QualifiedName(nameTable.n0915("cropleft", 143), null));

                    schemaTable.Add(144, CropRight = new QualifiedName(nameTable.n0915("cropright", 144), null));

                    schemaTable.Add(145, CropTop = new QualifiedName(nameTable.n0915("croptop", 145), null));

                    schemaTable.Add(134217878, Curve = new QualifiedName(nameTable.n0915("curve", 150), vmlNamespace,
                        "v"));

                    schemaTable.Add(701, DefaultValue = new QualifiedName(nameTable.n0915("default", 701), null));

                    schemaTable.Add(154, DashStyle = new QualifiedName(nameTable.n0915("dashstyle", 154), null));

                    schemaTable.Add(183, EmbossColor = new QualifiedName(nameTable.n0915("embosscolor", 183), null));

                    schemaTable.Add(188, EndAngle = new QualifiedName(nameTable.n0915("endangle", 188), null));

                    schemaTable.Add(189, EndArrow = new QualifiedName(nameTable.n0915("endarrow", 189), null));

                    schemaTable.Add(190, EndArrowLength = new QualifiedName(nameTable.n0915("endarrowlength", 190), null));

                    schemaTable.Add(191, EndArrowWidth = new QualifiedName(nameTable.n0915("endarrowwidth", 191), null));

                    schemaTable.Add(192, EndCap = new QualifiedName(nameTable.n0915("endcap", 192), null));

                    schemaTable.Add(193, Eqn = new QualifiedName(nameTable.n0915("eqn", 193), null));

                    // The local name here is "f" while the field is Formula. The key is 134217728
                    // + 196 = 134217924.
                    schemaTable.Add(134217924, Formula = new QualifiedName(nameTable.n0915("f", 196), vmlNamespace,
                        "v"));

                    // Fill and VmlFill share the same fillName tag. Only the namespace and the key
                    // tell them apart: 223 versus 134217728 + 223 = 134217951.
                    schemaTable.Add(223, Fill = new QualifiedName(fillName, null));

                    schemaTable.Add(699, Filled = new QualifiedName(nameTable.n0915("filled", 699), null));

                    schemaTable.Add(134217951, VmlFill = new QualifiedName(fillName, vmlNamespace, "v"));

                    schemaTable.Add(226, FillColor = new QualifiedName(nameTable.n0915("fillcolor", 226), null));

                    schemaTable.Add(227, FillOk = new QualifiedName(nameTable.n0915("fillok", 227), null));

                    schemaTable.Add(228, FillType = new QualifiedName(nameTable.n0915("filltype", 228), null));

                    schemaTable.Add(232, FitPath = new QualifiedName(nameTable.n0915("fitpath", 232), null));

                    schemaTable.Add(233, FitShape = new QualifiedName(nameTable.n0915("fitshape", 233), null));

                    schemaTable.Add(234, Flip = new QualifiedName(nameTable.n0915("flip", 234), null));

                    schemaTable.Add(238, Focus = new QualifiedName(nameTable.n0915("focus", 238), null));

                    schemaTable.Add(239, FocusPosition = new QualifiedName(nameTable.n0915("focusposition", 239), null));

                    schemaTable.Add(240, FocusSize = new QualifiedName(nameTable.n0915("focussize", 240), null));

                    schemaTable.Add(241, Font = new QualifiedName(nameTable.n0915("font", 241), null));

                    schemaTable.Add(247, FontFamily = new QualifiedName(nameTable.n0915("font-family", 247), null));

                    schemaTable.Add(248, FontSize = new QualifiedName(nameTable.n0915("font-size", 248), null));

                    schemaTable.Add(251, FontStyle = new QualifiedName(nameTable.n0915("font-style", 251), null));

                    schemaTable.Add(252, FontVariant = new QualifiedName(nameTable.n0915("font-variant", 252), null));

                    schemaTable.Add(253, FontWeight = new QualifiedName(nameTable.n0915("font-weight", 253), null));

                    schemaTable.Add(134217986, Formulas = new QualifiedName(nameTable.n0915("formulas", 258), vmlNamespace,
                        "v"));

                    schemaTable.Add(262, From = new QualifiedName(nameTable.n0915("from", 262), null));

                    schemaTable.Add(268, Gain = new QualifiedName(nameTable.n0915("gain", 268), null));

                    schemaTable.Add(269, Gamma = new QualifiedName(nameTable.n0915("gamma", 269), null));

                    schemaTable.Add(277, GradientShapeOk = new QualifiedName(nameTable.n0915("gradientshapeok", 277), null));

                    schemaTable.Add(278, Grayscale = new QualifiedName(nameTable.n0915("grayscale", 278), null));

                    schemaTable.Add(134218007, Group = new QualifiedName(nameTable.n0915("group", 279), vmlNamespace,
                        "v"));

                    schemaTable.Add(134218008, H = new QualifiedName(nameTable.n0915("h", 280), vmlNamespace, "v"));

                    schemaTable.Add(134218015, Handles = new QualifiedName(nameTable.n0915("handles", 287), vmlNamespace,
                        "v"));

                    schemaTable.Add(291, Height = new QualifiedName(nameTable.n0915("height", 291), null));

                    // Hr sits in the office namespace with prefix "o". Its key is the bare name
                    // code 296, not an offset value.
                    schemaTable.Add(296, Hr = new QualifiedName(nameTable.n0915("hr", 296), officeNamespace, "o"));

                    schemaTable.Add(297, Href = new QualifiedName(nameTable.n0915("href", 297), null));

                    schemaTable.Add(303, Id = new QualifiedName(nameTable.n0915("id", 303), null));

                    schemaTable.Add(700, Inset = new QualifiedName(nameTable.n0915("inset", 700), null));

                    schemaTable.Add(134218034, image = new QualifiedName(nameTable.n0915("image", 306), vmlNamespace,
                        "v"));

                    schemaTable.Add(308, ImageAlignShape = new QualifiedName(nameTable.n0915("imagealignshape", 308), null));

                    schemaTable.Add(134218037, ImageData = new QualifiedName(nameTable.n0915("imagedata", 309), vmlNamespace,
                        "v"));

                    schemaTable.Add(310, ImageSize = new QualifiedName(nameTable.n0915("imagesize", 310), null));

                    schemaTable.Add(317, InvX = new QualifiedName(nameTable.n0915("invx", 317), null));

                    schemaTable.Add(318, InvY = new QualifiedName(nameTable.n0915("invy", 318), null));

                    schemaTable.Add(321, JoinStyle = new QualifiedName(nameTable.n0915("joinstyle", 321), null));

                    schemaTable.Add(337, LayoutFlow = new QualifiedName(nameTable.n0915("layout-flow", 337), null));

                    schemaTable.Add(338, Left = new QualifiedName(nameTable.n0915("left", 338), null));

                    schemaTable.Add(345, Limo = new QualifiedName(nameTable.n0915("limo", 345), null));

                    schemaTable.Add(134218074, Line = new QualifiedName(nameTable.n0915("line", 346), vmlNamespace,
                        "v"));

                    schemaTable.Add(356, Map = new QualifiedName(nameTable.n0915("map", 356), null));

                    schemaTable.Add(359, MarginLeft = new QualifiedName(nameTable.n0915("margin-left", 359), null));

                    schemaTable.Add(361, MarginTop = new QualifiedName(nameTable.n0915("margin-top", 361), null));

                    schemaTable.Add(374, Matrix = new QualifiedName(nameTable.n0915("matrix", 374), null));

                    schemaTable.Add(384, Method = new QualifiedName(nameTable.n0915("method", 384), null));

                    schemaTable.Add(389, MiterLimit = new QualifiedName(nameTable.n0915("miterlimit", 389), null));

                    schemaTable.Add(402, Obscured = new QualifiedName(nameTable.n0915("obscured", 402), null));

                    schemaTable.Add(403, Offset = new QualifiedName(nameTable.n0915("offset", 403), null));

                    schemaTable.Add(404, Offset2 = new QualifiedName(nameTable.n0915("offset2", 404), null));

                    schemaTable.Add(406, On = new QualifiedName(nameTable.n0915("on", 406), null));

                    schemaTable.Add(436, Opacity = new QualifiedName(nameTable.n0915("opacity", 436), null));

                    schemaTable.Add(443, Origin = new QualifiedName(nameTable.n0915("origin", 443), null));

                    schemaTable.Add(134218177, Oval = new QualifiedName(nameTable.n0915("oval", 449), vmlNamespace, "v"
                        ));

                    schemaTable.Add(455, PaddingBottom = new QualifiedName(nameTable.n0915("padding-bottom", 455), null));

                    schemaTable.Add(456, PaddingLeft = new QualifiedName(nameTable.n0915("padding-left", 456), null));

                    schemaTable.Add(457, PaddingRight = new QualifiedName(nameTable.n0915("padding-right", 457), null));

                    schemaTable.Add(458, PaddingTop = new QualifiedName(nameTable.n0915("padding-top", 458), null));

                    // path and VmlPath share pathName: 464 plain versus 134217728 + 464 =
                    // 134218192 in the vml namespace.
                    schemaTable.Add(464, path = new QualifiedName(pathName, null));

                    schemaTable.Add(134218192, VmlPath = new QualifiedName(pathName, vmlNamespace, "v"));

                    schemaTable.Add(477, Points = new QualifiedName(nameTable.n0915("points", 477), null));

                    schemaTable.Add(481, Polar = new QualifiedName(nameTable.n0915("polar", 481), null));

                    schemaTable.Add(134218211, Polyline = new QualifiedName(nameTable.n0915("polyline", 483), vmlNamespace,
                        "v"));

                    schemaTable.Add(484, position = new QualifiedName(nameTable.n0915("position", 484), null));

                    schemaTable.Add(489, Print = new QualifiedName(nameTable.n0915("print", 489), null));

                    schemaTable.Add(497, RadiusRange = new QualifiedName(nameTable.n0915("radiusrange", 497), null));

                    schemaTable.Add(134218227, Rect = new QualifiedName(nameTable.n0915("rect", 499), vmlNamespace,
                        "v"));

                    schemaTable.Add(515, Rotation = new QualifiedName(nameTable.n0915("rotation", 515), null));

                    schemaTable.Add(134218244, RoundRect = new QualifiedName(nameTable.n0915("roundrect", 516), vmlNamespace,
                        "v"));

                    schemaTable.Add(533, Shadow = new QualifiedName(nameTable.n0915("shadow", 533), null));

                    schemaTable.Add(534, ShadowOk = new QualifiedName(nameTable.n0915("shadowok", 534), null));

                    // Shape and ShapeType carry the vml namespace, but their keys are the bare
                    // name codes 535 and 537.
                    schemaTable.Add(535, Shape = new QualifiedName(nameTable.n0915("shape", 535), vmlNamespace, "v"));

                    schemaTable.Add(537, ShapeType = new QualifiedName(nameTable.n0915("shapetype", 537), vmlNamespace,
                        "v"));

                    schemaTable.Add(539, Size = new QualifiedName(nameTable.n0915("size", 539), null));

                    schemaTable.Add(553, Src = new QualifiedName(nameTable.n0915("src", 553), null));

                    schemaTable.Add(557, StartAngle = new QualifiedName(nameTable.n0915("startangle", 557), null));

                    schemaTable.Add(558, StartArrow = new QualifiedName(nameTable.n0915("startarrow", 558), null));

                    schemaTable.Add(559, StartArrowLength = new QualifiedName(nameTable.n0915("startarrowlength", 559), null));

                    schemaTable.Add(560, StartArrowWidth = new QualifiedName(nameTable.n0915("startarrowwidth", 560), null));

                    schemaTable.Add(572, StringValue = new QualifiedName(nameTable.n0915("string", 572), null));

                    // Stroke and VmlStroke share strokeName: 573 versus 134217728 + 573 =
                    // 134218301.
                    schemaTable.Add(573, Stroke = new QualifiedName(strokeName, null));

                    schemaTable.Add(698, Stroked = new QualifiedName(nameTable.n0915("stroked", 698), null));

                    schemaTable.Add(134218301, VmlStroke = new QualifiedName(strokeName, vmlNamespace, "v"));

                    schemaTable.Add(581, StrokeColor = new QualifiedName(nameTable.n0915("strokecolor", 581), null));

                    schemaTable.Add(582, StrokeOk = new QualifiedName(nameTable.n0915("strokeok", 582), null));

                    schemaTable.Add(583, StrokeWeight = new QualifiedName(nameTable.n0915("strokeweight", 583), null));

                    // Style and VmlStyle share styleName: 585 versus 134217728 + 585 = 134218313.
                    schemaTable.Add(585, Style = new QualifiedName(styleName, null));

                    schemaTable.Add(134218313, VmlStyle = new QualifiedName(styleName, vmlNamespace, "v"));

                    schemaTable.Add(591, SwitchValue = new QualifiedName(nameTable.n0915("switch", 591), null));

                    schemaTable.Add(598, Target = new QualifiedName(nameTable.n0915("target", 598), null));

                    schemaTable.Add(604, TextAlign = new QualifiedName(nameTable.n0915("text-align", 604), null));

                    schemaTable.Add(606, TextDecoration = new QualifiedName(nameTable.n0915("text-decoration", 606), null));

                    schemaTable.Add(134218341, TextBox = new QualifiedName(nameTable.n0915("textbox", 613), vmlNamespace,
                        "v"));

                    schemaTable.Add(614, TextBoxRect = new QualifiedName(nameTable.n0915("textboxrect", 614), null));

                    schemaTable.Add(134218340, TextPath = new QualifiedName(nameTable.n0915("textpath", 612), vmlNamespace,
                        "v"));

                    schemaTable.Add(615, TextPathOk = new QualifiedName(nameTable.n0915("textpathok", 615), null));

                    schemaTable.Add(619, Title = new QualifiedName(nameTable.n0915("title", 619), null));

                    schemaTable.Add(620, To = new QualifiedName(nameTable.n0915("to", 620), null));

                    schemaTable.Add(621, Top = new QualifiedName(nameTable.n0915("top", 621), null));

                    schemaTable.Add(625, Trim = new QualifiedName(nameTable.n0915("trim", 625), null));

                    schemaTable.Add(628, type = new QualifiedName(nameTable.n0915("type", 628), null));

                    schemaTable.Add(641, V = new QualifiedName(vName, null));

                    // V and VXmlns share vName. The xmlns-qualified form, which declares the v
                    // prefix, is keyed 33554432 + 641 = 33555073.
                    schemaTable.Add(33555073, VXmlns = new QualifiedName(vName, xmlnsNamespace, "xmlns"));

                    schemaTable.Add(646, VRotateLetters = new QualifiedName(nameTable.n0915("v-rotate-letters", 646),
                        null));

                    schemaTable.Add(647, VSameLetterHeights = new QualifiedName(nameTable.n0915("v-same-letter-heights", 647),
                        null));

                    schemaTable.Add(648, VTextAlignAlt = new QualifiedName(nameTable.n0915("v-text-align-alt", 648),
                        null));

                    schemaTable.Add(649, VTextAnchor = new QualifiedName(nameTable.n0915("v-text-anchor", 649), null));

                    schemaTable.Add(650, VTextKern = new QualifiedName(nameTable.n0915("v-text-kern", 650), null));

                    schemaTable.Add(651, VTextReverse = new QualifiedName(nameTable.n0915("v-text-reverse", 651), null));

                    schemaTable.Add(652, VTextSpacing = new QualifiedName(nameTable.n0915("v-text-spacing", 652), null));

                    schemaTable.Add(653, VTextSpacingMode = new QualifiedName(nameTable.n0915("v-text-spacing-mode", 653),
                        null));

                    schemaTable.Add(654, VTextWrapping = new QualifiedName(nameTable.n0915("v-text-wrapping", 654),
                        null));

                    schemaTable.Add(668, Visibility = new QualifiedName(nameTable.n0915("visibility", 668), null));

                    schemaTable.Add(674, Weight = new QualifiedName(nameTable.n0915("weight", 674), null));

                    schemaTable.Add(677, Width = new QualifiedName(nameTable.n0915("width", 677), null));

                    schemaTable.Add(680, WrapCoords = new QualifiedName(nameTable.n0915("wrapcoords", 680), null));

                    schemaTable.Add(688, XRange = new QualifiedName(nameTable.n0915("xrange", 688), null));

                    schemaTable.Add(689, XScale = new QualifiedName(nameTable.n0915("xscale", 689), null));

                    schemaTable.Add(694, YRange = new QualifiedName(nameTable.n0915("yrange", 694), null));

                    schemaTable.Add(696, ZIndex = new QualifiedName(nameTable.n0915("z-index", 696), null));
                }
            }
        }
    }
}
