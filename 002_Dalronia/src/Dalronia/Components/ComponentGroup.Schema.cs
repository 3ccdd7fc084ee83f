using Dalronia.Collections;
using Dalronia.Formatting.Attributes;
using Dalronia.Xml;
using BooleanAttribute = Dalronia.Formatting.Attributes.BooleanAttribute;

namespace Dalronia.Components
{
    public partial class ComponentGroup
    {
        private readonly TagTable tags;
        private readonly Tag w;
        // Word-only names that no reader switches on take codes from here, above every fixed code of the name table.
        private int nextCode = 5100;

        /// <summary>
        /// Builds the WordprocessingML schema in the engine's name table. The names the readers switch on keep the codes
        /// of their case labels (p 564, r 628, t 1378, pPr 1288, rPr 1315, sectPr 1331 ...); names shared with the HTML
        /// and SVG schemas keep theirs. The Word 2003 namespace and the Word 2007 main namespace share one code, so both
        /// forms of an element compare equal. Elements that are not declared (wx:sect, w:hlink, w:proofErr ...) become
        /// forwarding elements, which the formatter reads through.
        /// </summary>
        internal ComponentGroup(TagTable tags)
        {
            this.tags = tags;
            w = tags.Register("http://schemas.openxmlformats.org/wordprocessingml/2006/main", 29 << 24);
            marker = w;
            // Elements whose names are also attribute names take their fixed codes first.
            tags.Register("w", 1462);
            tags.Register("sz", 1377);

            AttributeFactory val = new LaxAttributeParser(w, Name("val"));
            Val = StringValue = Target = DescriptionValue = DecorationType = Pattern = val;
            OnOff = new BooleanAttribute(w, Name("val"));
            Justification = new JustificationAttribute(w, Name("val"));
            RatioValue = WeightValue = PositionValue = PercentValue = Number = Value = new StrictAttributeParser(w, Name("val"));
            BorderColor = new AutoModeAttribute(w, Name("val"));
            BorderType = new ParagraphBorderStyle(w, Name("val"));
            VerticalAlignment = new VerticalJustifyAttribute(w, Name("val"));
            SectionTypeValueAttribute = new SectionTypeAttribute(w, Name("val"));
            TitlePageAttribute = new BooleanAttribute(w, Name("val"));
            Color = new AutoModeAttribute(w, Name("color"));
            Fill = new AutoModeAttribute(w, Name("fill"));
            WidthAttribute = Measure = new StrictAttributeParser(w, Name("w"));
            HeightAttribute = new StrictAttributeParser(w, Name("h"));
            TopAttribute = new StrictAttributeParser(w, Name("top"));
            RightAttribute = GapValue = new StrictAttributeParser(w, Name("right"));
            BottomAttribute = new StrictAttributeParser(w, Name("bottom"));
            LeftAttribute = OpacityValue = new StrictAttributeParser(w, Name("left"));
            HeaderAttribute = new StrictAttributeParser(w, Name("header"));
            FooterAttribute = new StrictAttributeParser(w, Name("footer"));
            GutterAttribute = new StrictAttributeParser(w, Name("gutter"));
            CountAttribute = new StrictAttributeParser(w, tags.Register("num", 1258));
            SpaceAttribute = BorderSpace = new StrictAttributeParser(w, Name("space"));
            BorderSize = new StrictAttributeParser(w, Name("sz"));
            BorderShadow = new BooleanAttribute(w, Name("shadow"));
            EqualWidthAttribute = new BooleanAttribute(w, Name("equalWidth"));
            TypeAttribute = new LaxAttributeParser(w, Name("type"));
            MeasureType = new WidthType(w, Name("type"));
            StyleType = new Dalronia.Formatting.Attributes.StyleType(w, Name("type"));
            BreakTypeAttribute = BreakType = new Dalronia.Formatting.Attributes.BreakTypeAttribute(w, Name("type"));
            SizeUnit = new LineSpacingRule(w, Name("hRule"));
            StyleId = new LaxAttributeParser(w, Name("styleId"));
            StyleName = new LaxAttributeParser(w, Name("name"));
            IsDefault = new BooleanAttribute(w, Name("default"));
            FontAscii = Ascii = new LaxAttributeParser(w, Name("ascii"));
            FontLanguage = HAnsi = new LaxAttributeParser(w, Name("hAnsi"));
            EastAsia = new LaxAttributeParser(w, Name("eastAsia"));
            FontCulture = Cs = new LaxAttributeParser(w, Name("cs"));
            FontTheme = new LaxAttributeParser(w, Name("asciiTheme"));
            WidthValue = new StrictAttributeParser(w, Name("before"));
            MinWidthValue = new StrictAttributeParser(w, Name("after"));
            MaxHeightValue = new StrictAttributeParser(w, Name("beforeLines"));
            MaxWidthValue = new StrictAttributeParser(w, Name("afterLines"));
            LineValue = new StrictAttributeParser(w, Name("line"));
            LineRule = new LineSpacingRule(w, Name("lineRule"));
            SpacingValue = new StrictAttributeParser(w, Name("hanging"));
            ScaleValue = new StrictAttributeParser(w, Name("firstLine"));
            Id = new LaxAttributeParser(w, Name("name"));
            CssData = new Dalronia.Xml.Styles.StyleAttribute(null, tags.Register("style", 769));
            // The VML attributes the formatter reads on v:rect (stroked, o:hr) and v:line (from, to); the shapes do not declare
            // them (Layout/Vml/VmlSettings), so they read as absent.
            StrokedAttribute = new LaxAttributeParser(null, Name("stroked"));
            HorizontalRuleAttribute = new LaxAttributeParser(tags.Register("urn:schemas-microsoft-com:office:office", 31 << 24), Name("hr"));
            FromAttribute = new LaxAttributeParser(null, Name("from"));
            ToAttribute = new LaxAttributeParser(null, Name("to"));

            // Text-holding elements are the only ones that read character data.
            TextRunContainer t = Element("t", 1378, new TextRunContainer(null, tags.Register("#PCDATA", 1), null));
            TextElementName = Text = T = t;
            TextRunContainer tab = Element("tab", 1381);
            Tab = tab;
            TextRunContainer binData = Element("binData", 4592, Id, new TextRunContainer(null, tags.Register("#PCDATA", 1), null));

            TextRunContainer shd = Element("shd", 1341, Color, Fill);
            TextRunContainer[] sides = new TextRunContainer[] { Border("top", 820), Border("left", 429), Border("bottom", 127), Border("right", 669), Border("insideH", 1179), Border("insideV", 1180) };

            TextRunContainer rFonts = Element("rFonts", 3870, FontAscii, FontLanguage, EastAsia, FontCulture, FontTheme);
            RFonts = rFonts;
            // Word 2003 spells w:rFonts' hAnsi and eastAsia "h-ansi" and "fareast", w:ind's firstLine "first-line" and
            // w:spacing's lineRule "line-rule".
            tags.Register("h-ansi", Name("hAnsi").Code);
            tags.Register("fareast", Name("eastAsia").Code);
            tags.Register("first-line", ScaleValue.LocalName.Code);
            tags.Register("line-rule", LineRule.LocalName.Code);
            TextRunContainer rPr = Element("rPr", 1315,
                Element("b", 43, OnOff), Element("i", 356, OnOff), Element("strike", 757, OnOff), Element("dstrike", 3601, OnOff),
                Element("caps", 3497, OnOff), Element("smallCaps", 3926, OnOff), Element("vanish", 4012, OnOff),
                Element("u", 828, Color), Element("sz", 1377, RatioValue), Element("color", 170, BorderColor),
                Element("rStyle", 3882, Val), Element("spacing", 731, WeightValue), Element("position", 617, PositionValue),
                Element("w", 1462, PercentValue), Element("kern", 2175, RatioValue), rFonts, shd);
            RunPropertiesName = RunProperties = RPr = rPr;

            TextRunContainer pgSz = Element("pgSz", 3834, WidthAttribute, HeightAttribute);
            TextRunContainer pgMar = Element("pgMar", 3831, TopAttribute, RightAttribute, BottomAttribute, LeftAttribute, HeaderAttribute, FooterAttribute, GutterAttribute);
            TextRunContainer cols = Element("cols", 0, EqualWidthAttribute, CountAttribute, SpaceAttribute, Element("col", 0, WidthAttribute, SpaceAttribute));
            TextRunContainer type = Element("type", 0, SectionTypeValueAttribute);
            TextRunContainer sectPr = Element("sectPr", 1331, pgSz, pgMar, cols, type, Element("titlePg", 3991, TitlePageAttribute));
            SectionPropertiesName = sectPr;
            PageSizeElement = pgSz;
            PageMarginsElement = pgMar;
            ColumnsName = cols;
            SectionTypeName = type;

            TextRunContainer pPr = Element("pPr", 1288,
                Element("jc", 1186, Justification), Element("spacing", 731, WidthValue, MinWidthValue, MaxHeightValue, MaxWidthValue, LineValue, LineRule),
                Element("ind", 1176, OpacityValue, GapValue, SpacingValue, ScaleValue), Element("pStyle", 1299, Val),
                Element("keepLines", 1187), Element("keepNext", 1188), Element("pageBreakBefore", 1275), Element("widowControl", 1464),
                Element("pBdr", 1277, sides), shd, rPr, sectPr);
            ParagraphPropertiesName = Properties = pPr;

            TextRunContainer r = Element("r", 628, rPr, t, tab, Element("br", 128, BreakTypeAttribute), binData);
            RunName = R = Run = r;
            TextRunContainer p = Element("p", 564, pPr, r);
            ParagraphName = Paragraph = P = p;

            // Tables: the cell, row and table properties, with the widths the readers take in twips (type dxa).
            TextRunContainer tcPr = Element("tcPr", 1405, Element("tcW", 1407, Measure, MeasureType), Element("gridSpan", 0, Number),
                Element("vMerge", 0, Val), Element("tcBorders", 1402, sides), Element("vAlign", 1455, VerticalAlignment), shd);
            // The spacer cells LayoutRow makes for w:gridBefore/w:gridAfter carry this attribute.
            SpacerAttribute = new StrictAttributeParser(w, Name("spacer"));
            TextRunContainer tc = Element("tc", 2880, tcPr, p);
            CellName = tc;
            TextRunContainer trPr = Element("trPr", 1428, Element("trHeight", 3384, Number, SizeUnit), Element("gridBefore", 3225, Number),
                Element("gridAfter", 3224, Number), Element("wBefore", 3397, Measure, MeasureType), Element("wAfter", 3396, Measure, MeasureType));
            TextRunContainer tr = Element("tr", 821, trPr, tc);
            RowName = tr;
            TextRunContainer tblW = Element("tblW", 1401, Measure, MeasureType);
            TextRunContainer tblInd = Element("tblInd", 0, Measure, MeasureType);
            TextRunContainer tblPr = Element("tblPr", 1392, tblW, tblInd, Element("tblBorders", 1384, sides), Element("jc", 1186, Justification),
                Element("tblStyle", 1397, Val), Element("tblCellMar", 1385, Element("top", 820, Measure, MeasureType),
                    Element("left", 429, Measure, MeasureType), Element("bottom", 127, Measure, MeasureType), Element("right", 669, Measure, MeasureType)));
            FrameName = tblPr;
            FrameWidthName = tblW;
            FrameOffsetName = tblInd;
            FrameTextName = Element("tblpPr", 0);
            TextRunContainer tbl = Element("tbl", 2876, tblPr, Element("tblGrid", 0, Element("gridCol", 0, WidthAttribute)), tr);
            tc.AddChild(tbl);

            TextRunContainer hdr = Element("hdr", 1156, TypeAttribute, p, tbl);
            TextRunContainer ftr = Element("ftr", 1144, TypeAttribute, p, tbl);
            sectPr.AddChildren(hdr, ftr);
            // A DOCX section's header and footer parts, named by the relationship id (r:id) and the kind (w:type).
            IdAttribute = new LaxAttributeParser(tags.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships", 38 << 24), Name("id"));
            sectPr.AddChildren(Element("headerReference", 3689, IdAttribute, TypeAttribute), Element("footerReference", 3653, IdAttribute, TypeAttribute));

            // Word 2003 lists take the codes of their Word 2007 twins, which the list readers switch on: w:lists is
            // w:numbering, w:listDef (w:listDefId) w:abstractNum, w:list (w:ilfo) w:num, w:ilst w:abstractNumId, w:nfc
            // (a number where w:numFmt has a keyword) w:numFmt, w:listPr (w:ilvl, w:ilfo) w:numPr.
            ListId = new StrictAttributeParser(w, tags.Register("listDefId", 948));
            AbstractListId = new StrictAttributeParser(w, tags.Register("ilfo", 1262));
            LevelIndex = new StrictAttributeParser(w, tags.Register("ilvl", 1175));
            // w:numFmt (a keyword) and w:nfc (a number) are one definition: its parser reads either.
            NumberFormat = new NumberFormatAttribute(w, Name("val"));
            tags.Register("numFmt", 1261);
            // The mark InsertSectionContent puts on a list label's tab, which ContentBlock.CreateTabState tests (ListTabMarkAttribute).
            TabWidth = ListTabMarkAttribute = WidthAttribute;
            // A list label is text: the formatter takes its font and size from its run (CreateOutput's w:t case).
            ListLabel = t;
            TextRunContainer lvl = Element("lvl", 1210, LevelIndex, Element("start", 743, Value), Element("nfc", 1261, NumberFormat),
                Element("lvlText", 1215, Val), Element("lvlJc", 1211, Justification), pPr, rPr);
            TextRunContainer num = Element("num", 1258);
            // MathML holds the name "list", so a w:list is made as the w:num its reader switches on.
            TextRunContainer list = new TextRunContainer(w, Name("list"), null, delegate(QualifiedName name, IXmlNode parent, XmlTree tree) { return new ElementNode(num, parent, tree); });
            list.AddAnnotation(AbstractListId);
            list.AddChild(Element("ilst", 948, Value));
            TextRunContainer lists = Element("lists", 1259, Element("listDef", 947, ListId, lvl), list);
            pPr.AddChild(Element("listPr", 1266, Element("ilvl", 1175, Number), Element("ilfo", 1262, Number)));
            // Word 2003's document settings, w:docPr, are Word 2007's w:settings to their reader (SectionProperties).
            Width = Value;
            TextRunContainer docPr = Element("docPr", 1336, Element("defaultTabStop", 1041, Width));

            TextRunContainer styles = Element("styles", 1364, Element("style", 769, StyleId, StyleName, StyleType, IsDefault,
                Element("basedOn", 991, Val), pPr, rPr, tblPr, trPr, tcPr));
            // A DOCX styles part's document defaults (StyleSheetLoader.ReadDocumentDefaults).
            styles.AddChild(Element("docDefaults", 1064, Element("pPrDefault", 1290, pPr), Element("rPrDefault", 1317, rPr)));
            // The main part's root; a Word 2003 XML document's root (ComponentSet.Target) reads its children through it.
            Component01 = Element("document", 0, Element("body", 74, p, tbl, sectPr), styles, lists, docPr);
            // The package's [Content_Types].xml and relationships parts: ContentTypesPart and RelationshipCollection read
            // their attributes (no namespace) by the codes here (the relationship's type at 5696, which the reader passes as
            // the type, its target at 5390), Default and Override by their case labels.
            AttributeFactory contentType = new LaxAttributeParser(null, tags.Register("ContentType", 1089));
            ExtensionAttribute = new LaxAttributeParser(null, Name("Extension"));
            PartNameAttribute = new LaxAttributeParser(null, Name("PartName"));
            Tag types = tags.Register("http://schemas.openxmlformats.org/package/2006/content-types", 36 << 24);
            TextRunContainer typesRoot = Element(types, "Types", 0, Element(types, "Default", 1418, ExtensionAttribute, contentType),
                Element(types, "Override", 3872, PartNameAttribute, contentType));
            Tag rels = tags.Register("http://schemas.openxmlformats.org/package/2006/relationships", 37 << 24);
            TextRunContainer relsRoot = Element(rels, "Relationships", 0, Element(rels, "Relationship", 0, new LaxAttributeParser(null, tags.Register("Id", 2616)),
                new LaxAttributeParser(null, tags.Register("Type", 5696)), new LaxAttributeParser(null, tags.Register("Target", 5390)),
                new ReferenceTypeAttribute(null, tags.Register("TargetMode", 5395))));
            // The font table part (ReportFormatter.LoadFontFaces): each w:font's alternate name and embedded faces.
            NameAttribute = StyleName;
            AltNameAttribute = Val;
            FontKeyAttribute = new LaxAttributeParser(w, Name("fontKey"));
            TextRunContainer fonts = Element("fonts", 0, Element("font", 0, NameAttribute, Element("altName", 971, AltNameAttribute),
                Element("embedRegular", 1114, IdAttribute, FontKeyAttribute), Element("embedBold", 1111, IdAttribute, FontKeyAttribute),
                Element("embedItalic", 1113, IdAttribute, FontKeyAttribute), Element("embedBoldItalic", 1112, IdAttribute, FontKeyAttribute)));
            // The theme part (StyleSheetLoader.LoadStyles' ThemeReader): the major and minor fonts' Latin typefaces, which
            // w:rFonts' theme names (w:asciiTheme) take.
            Tag a = tags.Register("http://schemas.openxmlformats.org/drawingml/2006/main", 39 << 24);
            Typeface = new LaxAttributeParser(null, Name("typeface"));
            Latin = Element(a, "latin", 0, Typeface);
            MajorFont = Element(a, "majorFont", 0, Latin);
            MinorFont = Element(a, "minorFont", 0, Latin);
            FontScheme = Element(a, "fontScheme", 0, MajorFont, MinorFont);
            ThemeElements = Element(a, "themeElements", 0, FontScheme);
            // The settings part (SectionProperties): the default tab stop; the numbering part's root (ListStyleReader).
            TextRunContainer settings = Element("settings", 1336, Element("defaultTabStop", 1041, Width));
            // The numbering part: w:abstractNum and w:num (w:numId, w:abstractNumId), and the paragraphs' w:numPr.
            num.AddAnnotation(new StrictAttributeParser(w, tags.Register("numId", 1262)));
            num.AddChild(Element("abstractNumId", 948, Value));
            pPr.AddChild(Element("numPr", 1266, Element("ilvl", 1175, Number), Element("numId", 1262, Number)));
            ElementDefinitions = new QualifiedName[] { Component01, styles, typesRoot, relsRoot, hdr, ftr, fonts, Element(a, "theme", 0, ThemeElements),
                settings, Element("numbering", 1259, Element("abstractNum", 947, ListId, lvl), num) };
            Name("wordDocument");

            // The nodes DocxTransformer builds under each style, and the break ReportFormatter puts between sections.
            Div = Element("div", 0);
            SectionBreakName = Element("sectionBreak", 0);
        }

        private Tag Name(string name)
        {
            Tag tag;
            // A name another schema holds keeps its code; a new one takes the next free code.
            if (tags.TryGetValue(name, out tag) && tag.Code != 0)
                return tag;
            return tags.Register(name, ++nextCode);
        }

        /// <summary>
        /// Declares an element in the Word namespace with the attributes and child elements given (in any order); code 0
        /// gives it a free code.
        /// </summary>
        private TextRunContainer Element(string name, int code, params object[] content)
        {
            return Element(w, name, code, content);
        }

        private TextRunContainer Element(Tag ns, string name, int code, params object[] content)
        {
            TextRunContainer element = new TextRunContainer(ns, code == 0 ? Name(name) : tags.Register(name, code), null);
            foreach (object item in content)
            {
                if (item is AttributeFactory)
                    element.AddAnnotation((AttributeFactory)item);
                else
                    element.AddChild((QualifiedName)item);
            }
            return element;
        }

        private TextRunContainer Border(string name, int code)
        {
            return Element(name, code, BorderType, BorderSize, BorderSpace, BorderShadow, Color);
        }
    }
}
