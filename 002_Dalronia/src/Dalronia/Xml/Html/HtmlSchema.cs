/*
 * Builds a fixed grammar of HTML elements and attributes that the rest of the assembly reads. One
 * constructor works in four stages. It registers each element and attribute name in the caller's
 * NameTable with a fixed number and wraps it in a definition object. It then attaches attribute
 * lists, and finally lists of allowed children. Shared group arrays keep those lists short, so
 * editing a group changes every element that names it. The first root of an optional MathML schema
 * and of an optional extension schema join the special inline group, so they may appear wherever
 * special content is allowed.
 */
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Formatting;
using Dalronia.Xml.MathML;

namespace Dalronia.Xml.Html
{
	using DefaultValue2 = Dalronia.Xml.Attributes.IntegerAttribute;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    /// <summary>
    /// Each readonly field below is assigned once, in the constructor, so the element and attribute
    /// graph is complete and fixed as soon as construction returns. Other classes in the assembly
    /// read these internal fields directly instead of looking names up again.
    /// </summary>
    internal class HtmlSchema
    {
        internal readonly ElementDefinition GeneratedElement;
        internal readonly ElementDefinition AnchorElement;
        internal readonly ElementDefinition AbbrElement;
        internal readonly ElementDefinition AcronymElement;
        internal readonly ElementDefinition AddressElement;
        internal readonly ElementDefinition AppletElement;
        internal readonly ElementDefinition AreaElement;
        internal readonly ElementDefinition BoldElement;
        internal readonly ElementDefinition BaseElement;
        internal readonly ElementDefinition BaseFontElement;
        internal readonly ElementDefinition BdoElement;
        internal readonly ElementDefinition BigElement;
        internal readonly ElementDefinition BlockquoteElement;
        internal readonly ElementDefinition BodyElement;
        internal readonly ElementDefinition LineBreakElement;
        internal readonly ElementDefinition ButtonElement;
        internal readonly ElementDefinition CaptionElement;
        internal readonly ElementDefinition CenterElement;
        internal readonly ElementDefinition CiteElement;
        internal readonly ElementDefinition CodeElement;
        internal readonly ElementDefinition ColElement;
        internal readonly ElementDefinition ColgroupElement;
        internal readonly ElementDefinition DefinitionDescriptionElement;
        internal readonly ElementDefinition DeletedElement;
        internal readonly ElementDefinition DefinitionElement;
        internal readonly ElementDefinition DirectoryListElement;
        internal readonly ElementDefinition DivisionElement;
        internal readonly ElementDefinition DefinitionListElement;
        internal readonly ElementDefinition DefinitionTermElement;
        internal readonly ElementDefinition EmphasisElement;
        internal readonly ElementDefinition EmbedElement;
        internal readonly ElementDefinition FieldsetElement;
        internal readonly ElementDefinition FontElement;
        internal readonly ElementDefinition FormElement;
        internal readonly ElementDefinition FrameElement;
        internal readonly ElementDefinition FramesetElement;
        internal readonly ElementDefinition Heading1Element;
        internal readonly ElementDefinition Heading2Element;
        internal readonly ElementDefinition Heading3Element;
        internal readonly ElementDefinition Heading4Element;
        internal readonly ElementDefinition Heading5Element;
        internal readonly ElementDefinition Heading6Element;
        internal readonly ElementDefinition HeadElement;
        internal readonly ElementDefinition HorizontalRuleElement;
        internal readonly ElementDefinition HtmlElement;
        internal readonly ElementDefinition ItalicElement;
        internal readonly ElementDefinition IFrameElement;
        internal readonly ElementDefinition ImageElement;
        internal readonly ElementDefinition InputElement;
        internal readonly ElementDefinition InsertedElement;
        internal readonly ElementDefinition IsIndexElement;
        internal readonly ElementDefinition KeyboardElement;
        internal readonly ElementDefinition LabelElement;
        internal readonly ElementDefinition LegendElement;
        internal readonly ElementDefinition ListItemElement;
        internal readonly ElementDefinition LinkElement;
        internal readonly ElementDefinition MapElement;
        /// <summary>
        /// Typed as SchemaNode rather than ElementDefinition because it is the first root node of
        /// the MathMLSchema passed in. It stays null when that schema is null or has no roots. When
        /// set, it is appended to the special group, so math is accepted wherever special content
        /// is, for example directly in p, td or body.
        /// </summary>
        internal readonly SchemaNode MathRootElement;
        internal readonly ElementDefinition MenuElement;
        internal readonly ElementDefinition MetaElement;
        internal readonly ElementDefinition NoFramesElement;
        internal readonly ElementDefinition NoScriptElement;
        internal readonly ElementDefinition ObjectElement;
        internal readonly ElementDefinition OrderedListElement;
        internal readonly ElementDefinition OptionGroupElement;
        internal readonly ElementDefinition OptionElement;
        internal readonly ElementDefinition ParagraphElement;
        internal readonly ElementDefinition ParamElement;
        /// <summary>
        /// Stands for character data inside content lists. An element may hold text only if its
        /// list names this definition; option, title, script, style and textarea list it and
        /// nothing else.
        /// </summary>
        internal readonly ElementDefinition PcDataElement;
        internal readonly ElementDefinition PreformattedElement;
        internal readonly ElementDefinition QuoteElement;
        internal readonly ElementDefinition StrikethroughElement;
        internal readonly ElementDefinition SampleElement;
        internal readonly ElementDefinition ScriptElement;
        internal readonly ElementDefinition SelectElement;
        internal readonly ElementDefinition SmallElement;
        internal readonly ElementDefinition SpanElement;
        internal readonly ElementDefinition StrikeElement;
        internal readonly ElementDefinition StrongElement;
        internal readonly ElementDefinition StyleElement;
        internal readonly ElementDefinition SubscriptElement;
        internal readonly ElementDefinition SuperscriptElement;
        /// <summary>
        /// Follows the same rule as MathRootElement, taken from the first root of the
        /// ExtensionSchema. When present, it is added to the special group just before the math
        /// root, so both come after the sixteen built-in special elements.
        /// </summary>
        internal readonly SchemaNode ExtensionRootElement;
        internal readonly ElementDefinition TableElement;
        internal readonly ElementDefinition TableBodyElement;
        internal readonly ElementDefinition TableCellElement;
        internal readonly ElementDefinition TextAreaElement;
        internal readonly ElementDefinition TableFootElement;
        internal readonly ElementDefinition TableHeaderCellElement;
        internal readonly ElementDefinition TableHeadElement;
        internal readonly ElementDefinition TitleElement;
        internal readonly ElementDefinition TableRowElement;
        internal readonly ElementDefinition TeletypeElement;
        internal readonly ElementDefinition UnderlineElement;
        internal readonly ElementDefinition UnorderedListElement;
        internal readonly ElementDefinition VariableElement;

        /// <summary>
        /// Every attribute field is declared through the AttributeDefinition alias, which lets the
        /// constructor store more specific classes in it, such as VerticalAlignAttribute,
        /// LengthAttribute or SpanAttribute. Where several fields share one name, the field an
        /// element is given decides which definition class it gets for that name.
        /// </summary>
        internal readonly AttributeDefinition ListItemLabel;
        internal readonly AttributeDefinition ListStylePosition;
        internal readonly AttributeDefinition Abbr;
        internal readonly AttributeDefinition Accept;
        internal readonly AttributeDefinition AcceptCharset;
        internal readonly AttributeDefinition AccessKey;
        internal readonly AttributeDefinition Action;
        /// <summary>
        /// Align, HorizontalAlign, BlockAlign, ImageSize and CellAlign are five definition classes
        /// on the one align tag. An element lists at most one of them. div, p and h1 to h6 get
        /// Align, and the table parts get it through cellAlignAttributes. caption and legend get
        /// BlockAlign, hr and table get HorizontalAlign, and img, input, object, embed, applet and
        /// iframe get ImageSize.
        /// </summary>
        internal readonly AttributeDefinition Align;
        internal readonly AttributeDefinition HorizontalAlign;
        internal readonly AttributeDefinition BlockAlign;
        internal readonly AttributeDefinition CellAlign;
        internal readonly AttributeDefinition ImageSize;
        internal readonly AttributeDefinition ALink;
        internal readonly AttributeDefinition Alt;
        internal readonly AttributeDefinition Archive;
        internal readonly AttributeDefinition Axis;
        internal readonly AttributeDefinition Background;
        internal readonly AttributeDefinition BackgroundColor;
        internal readonly AttributeDefinition Border;
        internal readonly AttributeDefinition CellPadding;
        internal readonly AttributeDefinition CellSpacing;
        internal readonly AttributeDefinition Character;
        internal readonly AttributeDefinition CharacterOffset;
        internal readonly AttributeDefinition Charset;
        internal readonly AttributeDefinition Checked;
        internal readonly AttributeDefinition Cite;
        internal readonly AttributeDefinition Class;
        internal readonly AttributeDefinition ClassId;
        internal readonly AttributeDefinition Clear;
        internal readonly AttributeDefinition Code;
        internal readonly AttributeDefinition CodeBase;
        internal readonly AttributeDefinition CodeType;
        /// <summary>
        /// Lower-case field holding the ColorAttribute built for "color"; only font and basefont
        /// list it.
        /// </summary>
        internal readonly AttributeDefinition color;
        internal readonly AttributeDefinition Cols;
        internal readonly AttributeDefinition ColSpan;
        internal readonly AttributeDefinition Compact;
        internal readonly AttributeDefinition Content;
        internal readonly AttributeDefinition Coords;
        internal readonly AttributeDefinition Data;
        internal readonly AttributeDefinition DataPageSize;
        internal readonly AttributeDefinition DateTime;
        internal readonly AttributeDefinition Declare;
        internal readonly AttributeDefinition Defer;
        internal readonly AttributeDefinition Direction;
        internal readonly AttributeDefinition Disabled;
        internal readonly AttributeDefinition EncType;
        internal readonly AttributeDefinition Event;
        internal readonly AttributeDefinition Face;
        internal readonly AttributeDefinition For;
        internal readonly AttributeDefinition Frame;
        internal readonly AttributeDefinition FrameBorder;
        internal readonly AttributeDefinition Headers;
        internal readonly AttributeDefinition Height;
        internal readonly AttributeDefinition Href;
        internal readonly AttributeDefinition HrefLang;
        internal readonly AttributeDefinition HSpace;
        internal readonly AttributeDefinition HttpEquiv;
        internal readonly AttributeDefinition Id;
        internal readonly AttributeDefinition IsMap;
        internal readonly AttributeDefinition Label;
        internal readonly AttributeDefinition Language;
        internal readonly AttributeDefinition ScriptLanguage;
        internal readonly AttributeDefinition LinkAttribute;
        internal readonly AttributeDefinition LongDesc;
        internal readonly AttributeDefinition MarginHeight;
        internal readonly AttributeDefinition MarginWidth;
        internal readonly AttributeDefinition MaxLength;
        internal readonly AttributeDefinition Media;
        internal readonly AttributeDefinition Method;
        internal readonly AttributeDefinition Multiple;
        internal readonly AttributeDefinition Name;
        internal readonly AttributeDefinition NoHref;
        internal readonly AttributeDefinition NoResize;
        internal readonly AttributeDefinition NoShade;
        internal readonly AttributeDefinition NoWrap;
        internal readonly AttributeDefinition ObjectRef;
        internal readonly AttributeDefinition OnBlur;
        internal readonly AttributeDefinition OnChange;
        internal readonly AttributeDefinition OnClick;
        internal readonly AttributeDefinition OnDoubleClick;
        internal readonly AttributeDefinition OnFocus;
        internal readonly AttributeDefinition OnKeyDown;
        internal readonly AttributeDefinition OnKeyPress;
        internal readonly AttributeDefinition OnKeyUp;
        internal readonly AttributeDefinition OnLoad;
        internal readonly AttributeDefinition OnMouseDown;
        internal readonly AttributeDefinition OnMouseMove;
        internal readonly AttributeDefinition OnMouseOut;
        internal readonly AttributeDefinition OnMouseOver;
        internal readonly AttributeDefinition OnMouseUp;
        internal readonly AttributeDefinition OnReset;
        internal readonly AttributeDefinition OnSelect;
        internal readonly AttributeDefinition OnSubmit;
        internal readonly AttributeDefinition OnUnload;
        internal readonly AttributeDefinition Profile;
        internal readonly AttributeDefinition Prompt;
        internal readonly AttributeDefinition ReadOnly;
        internal readonly AttributeDefinition Rel;
        internal readonly AttributeDefinition Rev;
        internal readonly AttributeDefinition Rows;
        internal readonly AttributeDefinition RowSpan;
        internal readonly AttributeDefinition Rules;
        internal readonly AttributeDefinition Scheme;
        internal readonly AttributeDefinition Scope;
        internal readonly AttributeDefinition Scrolling;
        internal readonly AttributeDefinition Selected;
        internal readonly AttributeDefinition Shape;
        /// <summary>
        /// FontSize and FontSizeRelative share the size tag. basefont, font, input and select get
        /// the FontSizeAttribute, while hr gets the PixelLengthAttribute built with
        /// ConditionalityOptions.Retain.
        /// </summary>
        internal readonly AttributeDefinition FontSize;
        internal readonly AttributeDefinition FontSizeRelative;
        internal readonly AttributeDefinition Span;
        internal readonly AttributeDefinition Source;
        internal readonly AttributeDefinition Standby;
        internal readonly AttributeDefinition Start;
        internal readonly AttributeDefinition Style;
        internal readonly AttributeDefinition Summary;
        internal readonly AttributeDefinition TabIndex;
        internal readonly AttributeDefinition Target;
        internal readonly AttributeDefinition Text;
        internal readonly AttributeDefinition Title;
        internal readonly AttributeDefinition Type;
        internal readonly AttributeDefinition ListType;
        internal readonly AttributeDefinition UseMap;
        internal readonly AttributeDefinition VerticalAlign;
        /// <summary>
        /// Lower-case field for the "value" definition, listed on button, li, option, param and
        /// input.
        /// </summary>
        internal readonly AttributeDefinition value;
        internal readonly AttributeDefinition ValueType;
        internal readonly AttributeDefinition Version;
        internal readonly AttributeDefinition VLink;
        internal readonly AttributeDefinition VSpace;
        /// <summary>
        /// Width and TableWidth share the width tag. col receives TableWidth, while colgroup,
        /// table, td, th, hr, pre, img, iframe, embed, applet and object receive Width.
        /// </summary>
        internal readonly AttributeDefinition Width;
        internal readonly AttributeDefinition TableWidth;

        /// <summary>
        /// Holds html, head and body in that order. RootElements returns this array itself, not a
        /// copy, so a caller writing into it changes the root list every other caller sees.
        /// </summary>
        private readonly SchemaNode[] rootElements;

        /// <summary>
        /// nameTable is used without a null check, so it must be non-null; mathSchema and
        /// extensionSchema may each be null. The stages must run in this order: element
        /// definitions, attribute definitions, attribute lists, then content lists. Later stages
        /// read fields that must already be assigned, and a readonly field read before its
        /// assignment is still null.
        /// </summary>
        public HtmlSchema(NameTable nameTable, MathMLSchema mathSchema, ExtensionSchema extensionSchema)
        {
            // Only element zero of the math schema's RootElements is used and any further roots
            // are ignored. A null schema or an empty array leaves MathRootElement null, so the
            // later add into the special group is skipped.
            if (mathSchema != null && mathSchema.RootElements.Length > 0)
                MathRootElement = mathSchema.RootElements[0];
            // Same rule for the extension schema: its first root, or nothing.
            if (extensionSchema != null && extensionSchema.RootElements.Length > 0)
                ExtensionRootElement = extensionSchema.RootElements[0];

            // The two reserved XML namespace URIs are entered only when the table does not already
            // contain them, so an entry placed there earlier keeps its existing value. The element
            // and attribute registrations below call Add with no such check.
            if (!nameTable.ContainsKey("http://www.w3.org/2000/xmlns/"))
                nameTable.Add("http://www.w3.org/2000/xmlns/", 33554432);
            if (!nameTable.ContainsKey("http://www.w3.org/XML/1998/namespace"))
                nameTable.Add("http://www.w3.org/XML/1998/namespace", 16777216);

            // Each element definition is built from the Tag returned by Add, with null for the
            // other two constructor arguments. Text content is the first element name registered,
            // under the number 1.
            PcDataElement = new ElementDefinition(null, nameTable.Add("zzz-pcdata", 1), null);
            GeneratedElement = new ElementDefinition(null, nameTable.Add("generated-element", 1814), null);
            // Names registered again further down as attributes pass the same number both times:
            // abbr 3, cite 708, code 769, dir 1219, frame 1774, label 2250, link 2380, object
            // 2902, span 3984, style 4127, title 4388. Keep each such pair equal when changing a
            // number.
            AnchorElement = new ElementDefinition(null, nameTable.Add("a", 2), null);
            AbbrElement = new ElementDefinition(null, nameTable.Add("abbr", 3), null);
            AcronymElement = new ElementDefinition(null, nameTable.Add("acronym", 34), null);
            AddressElement = new ElementDefinition(null, nameTable.Add("address", 54), null);
            AppletElement = new ElementDefinition(null, nameTable.Add("applet", 170), null);
            AreaElement = new ElementDefinition(null, nameTable.Add("area", 214), null);
            BoldElement = new ElementDefinition(null, nameTable.Add("b", 292), null);
            BaseElement = new ElementDefinition(null, nameTable.Add("base", 331), null);
            BaseFontElement = new ElementDefinition(null, nameTable.Add("basefont", 333), null);
            BdoElement = new ElementDefinition(null, nameTable.Add("bdo", 346), null);
            BigElement = new ElementDefinition(null, nameTable.Add("big", 383), null);
            BlockquoteElement = new ElementDefinition(null, nameTable.Add("blockquote", 420), null);
            BodyElement = new ElementDefinition(null, nameTable.Add("body", 428), null);
            LineBreakElement = new ElementDefinition(null, nameTable.Add("br", 528), null);
            ButtonElement = new ElementDefinition(null, nameTable.Add("button", 563), null);
            CaptionElement = new ElementDefinition(null, nameTable.Add("caption", 610), null);
            CenterElement = new ElementDefinition(null, nameTable.Add("center", 647), null);
            CiteElement = new ElementDefinition(null, nameTable.Add("cite", 708), null);
            CodeElement = new ElementDefinition(null, nameTable.Add("code", 769), null);
            ColElement = new ElementDefinition(null, nameTable.Add("col", 777), null);
            ColgroupElement = new ElementDefinition(null, nameTable.Add("colgroup", 782), null);
            DefinitionDescriptionElement = new ElementDefinition(null, nameTable.Add("dd", 1111), null);
            DeletedElement = new ElementDefinition(null, nameTable.Add("del", 1161), null);
            DefinitionElement = new ElementDefinition(null, nameTable.Add("dfn", 1194), null);
            DirectoryListElement = new ElementDefinition(null, nameTable.Add("dir", 1219), null);
            DivisionElement = new ElementDefinition(null, nameTable.Add("div", 1260), null);
            DefinitionListElement = new ElementDefinition(null, nameTable.Add("dl", 1270), null);
            DefinitionTermElement = new ElementDefinition(null, nameTable.Add("dt", 1368), null);
            EmphasisElement = new ElementDefinition(null, nameTable.Add("em", 1414), null);
            EmbedElement = new ElementDefinition(null, nameTable.Add("embed", 1415), null);
            FieldsetElement = new ElementDefinition(null, nameTable.Add("fieldset", 1580), null);
            FontElement = new ElementDefinition(null, nameTable.Add("font", 1693), null);
            FormElement = new ElementDefinition(null, nameTable.Add("form", 1751), null);
            FrameElement = new ElementDefinition(null, nameTable.Add("frame", 1774), null);
            FramesetElement = new ElementDefinition(null, nameTable.Add("frameset", 1778), null);
            // h1 to h6 take consecutive numbers 1893 to 1898. The six are treated identically
            // below: the same attribute list, the same content list, and all six sit in the block
            // group.
            Heading1Element = new ElementDefinition(null, nameTable.Add("h1", 1893), null);
            Heading2Element = new ElementDefinition(null, nameTable.Add("h2", 1894), null);
            Heading3Element = new ElementDefinition(null, nameTable.Add("h3", 1895), null);
            Heading4Element = new ElementDefinition(null, nameTable.Add("h4", 1896), null);
            Heading5Element = new ElementDefinition(null, nameTable.Add("h5", 1897), null);
            Heading6Element = new ElementDefinition(null, nameTable.Add("h6", 1898), null);
            HeadElement = new ElementDefinition(null, nameTable.Add("head", 1920), null);
            HorizontalRuleElement = new ElementDefinition(null, nameTable.Add("hr", 1999), null);
            HtmlElement = new ElementDefinition(null, nameTable.Add("html", 2016), null);
            ItalicElement = new ElementDefinition(null, nameTable.Add("i", 2037), null);
            IFrameElement = new ElementDefinition(null, nameTable.Add("iframe", 2062), null);
            ImageElement = new ElementDefinition(null, nameTable.Add("img", 2085), null);
            InputElement = new ElementDefinition(null, nameTable.Add("input", 2129), null);
            InsertedElement = new ElementDefinition(null, nameTable.Add("ins", 2131), null);
            IsIndexElement = new ElementDefinition(null, nameTable.Add("isindex", 2182), null);
            KeyboardElement = new ElementDefinition(null, nameTable.Add("kbd", 2215), null);
            LabelElement = new ElementDefinition(null, nameTable.Add("label", 2250), null);
            LegendElement = new ElementDefinition(null, nameTable.Add("legend", 2318), null);
            ListItemElement = new ElementDefinition(null, nameTable.Add("li", 2334), null);
            LinkElement = new ElementDefinition(null, nameTable.Add("link", 2380), null);
            MapElement = new ElementDefinition(null, nameTable.Add("map", 2505), null);
            MenuElement = new ElementDefinition(null, nameTable.Add("menu", 2611), null);
            MetaElement = new ElementDefinition(null, nameTable.Add("meta", 2621), null);
            NoFramesElement = new ElementDefinition(null, nameTable.Add("noframes", 2800), null);
            NoScriptElement = new ElementDefinition(null, nameTable.Add("noscript", 2823), null);
            ObjectElement = new ElementDefinition(null, nameTable.Add("object", 2902), null);
            OrderedListElement = new ElementDefinition(null, nameTable.Add("ol", 2918), null);
            OptionGroupElement = new ElementDefinition(null, nameTable.Add("optgroup", 2991), null);
            OptionElement = new ElementDefinition(null, nameTable.Add("option", 2994), null);
            ParagraphElement = new ElementDefinition(null, nameTable.Add("p", 3038), null);
            ParamElement = new ElementDefinition(null, nameTable.Add("param", 3094), null);
            PreformattedElement = new ElementDefinition(null, nameTable.Add("pre", 3227), null);
            QuoteElement = new ElementDefinition(null, nameTable.Add("q", 3334), null);
            StrikethroughElement = new ElementDefinition(null, nameTable.Add("s", 3607), null);
            SampleElement = new ElementDefinition(null, nameTable.Add("samp", 3610), null);
            ScriptElement = new ElementDefinition(null, nameTable.Add("script", 3658), null);
            SelectElement = new ElementDefinition(null, nameTable.Add("select", 3690), null);
            SmallElement = new ElementDefinition(null, nameTable.Add("small", 3907), null);
            SpanElement = new ElementDefinition(null, nameTable.Add("span", 3984), null);
            StrikeElement = new ElementDefinition(null, nameTable.Add("strike", 4093), null);
            StrongElement = new ElementDefinition(null, nameTable.Add("strong", 4122), null);
            StyleElement = new ElementDefinition(null, nameTable.Add("style", 4127), null);
            SubscriptElement = new ElementDefinition(null, nameTable.Add("sub", 4143), null);
            SuperscriptElement = new ElementDefinition(null, nameTable.Add("sup", 4168), null);
            TableElement = new ElementDefinition(null, nameTable.Add("table", 4213), null);
            // The table parts are declared here in name order. Their nesting (table, sections,
            // rows, cells) is set only by the AddContent calls at the end.
            TableBodyElement = new ElementDefinition(null, nameTable.Add("tbody", 4294), null);
            TableCellElement = new ElementDefinition(null, nameTable.Add("td", 4305), null);
            TextAreaElement = new ElementDefinition(null, nameTable.Add("textarea", 4327), null);
            TableFootElement = new ElementDefinition(null, nameTable.Add("tfoot", 4348), null);
            TableHeaderCellElement = new ElementDefinition(null, nameTable.Add("th", 4351), null);
            TableHeadElement = new ElementDefinition(null, nameTable.Add("thead", 4352), null);
            TitleElement = new ElementDefinition(null, nameTable.Add("title", 4388), null);
            TableRowElement = new ElementDefinition(null, nameTable.Add("tr", 4425), null);
            TeletypeElement = new ElementDefinition(null, nameTable.Add("tt", 4451), null);
            UnderlineElement = new ElementDefinition(null, nameTable.Add("u", 4477), null);
            UnorderedListElement = new ElementDefinition(null, nameTable.Add("ul", 4494), null);
            VariableElement = new ElementDefinition(null, nameTable.Add("var", 4615), null);

            // The math and extension roots are not in this array; they enter the schema only
            // through the special group further down.
            rootElements = new SchemaNode[] { HtmlElement, HeadElement, BodyElement };

            // These three names each back more than one definition. size serves FontSize and
            // FontSizeRelative, align serves the five align classes, and width serves Width and
            // TableWidth. type, the other shared name, is instead registered twice with the same
            // number.
            Tag sizeTag = nameTable.Add("size", 3881);
            Tag alignTag = nameTable.Add("align", 83);
            Tag widthTag = nameTable.Add("width", 4696);

            // char and charoff are created here so that, together with Align, they can form
            // cellAlignAttributes further down.
            Character = new AttributeDefinition((Tag)null, nameTable.Add("char", 670));
            CharacterOffset = new AttributeDefinition((Tag)null, nameTable.Add("charoff", 678));
            // valign uses its own VerticalAlignAttribute class rather than a plain definition.
            VerticalAlign = new VerticalAlignAttribute(null, nameTable.Add("valign", 4596));
            // id, class, style and title make up coreAttributes; lang and dir make up
            // i18nAttributes; the ten handlers from onclick to onkeyup make up eventAttributes.
            // All must be assigned before those group arrays are built, or the arrays would hold
            // nulls.
            Id = new AttributeDefinition((Tag)null, nameTable.Add("id", 2049));
            Class = new AttributeDefinition((Tag)null, nameTable.Add("class", 710));
            // The style attribute is a StyleAttribute. html receives it alone, through
            // AddAttribute rather than AddAttributes.
            Style = new StyleAttribute((Tag)null, nameTable.Add("style", 4127));
            Title = new AttributeDefinition((Tag)null, nameTable.Add("title", 4388));
            // Language is the lang attribute. ScriptLanguage, further down, is the separate
            // language attribute that only script lists.
            Language = new AttributeDefinition((Tag)null, nameTable.Add("lang", 2255));
            Direction = new AttributeDefinition((Tag)null, nameTable.Add("dir", 1219));
            OnClick = new AttributeDefinition((Tag)null, nameTable.Add("onclick", 2957));
            OnDoubleClick = new AttributeDefinition((Tag)null, nameTable.Add("ondblclick", 2958));
            OnMouseDown = new AttributeDefinition((Tag)null, nameTable.Add("onmousedown", 2973));
            OnMouseUp = new AttributeDefinition((Tag)null, nameTable.Add("onmouseup", 2977));
            OnMouseOver = new AttributeDefinition((Tag)null, nameTable.Add("onmouseover", 2976));
            OnMouseMove = new AttributeDefinition((Tag)null, nameTable.Add("onmousemove", 2974));
            OnMouseOut = new AttributeDefinition((Tag)null, nameTable.Add("onmouseout", 2975));
            OnKeyPress = new AttributeDefinition((Tag)null, nameTable.Add("onkeypress", 2968));
            OnKeyDown = new AttributeDefinition((Tag)null, nameTable.Add("onkeydown", 2967));
            OnKeyUp = new AttributeDefinition((Tag)null, nameTable.Add("onkeyup", 2969));
            // Looked up with the indexer instead of Add, so "list-item-label" and
            // "list-style-position" must already be in the table when the constructor runs; this
            // constructor never registers them.
            ListItemLabel = new AttributeDefinition((Tag)null, nameTable["list-item-label"]);
            ListStylePosition = new AttributeDefinition((Tag)null, nameTable["list-style-position"]);
            HorizontalAlign = new HorizontalAlignAttribute(null, alignTag);
            BlockAlign = new BlockAlignAttribute(null, alignTag);
            ImageSize = new ImageSizeAttribute(null, alignTag);
            CellAlign = new CellAlignAttribute(null, alignTag);
            Align = new AlignAttribute(null, alignTag);
            Abbr = new AttributeDefinition((Tag)null, nameTable.Add("abbr", 3));
            Accept = new AttributeDefinition((Tag)null, nameTable.Add("accept", 28));
            AcceptCharset = new AttributeDefinition((Tag)null, nameTable.Add("accept-charset", 29));
            AccessKey = new AttributeDefinition((Tag)null, nameTable.Add("accesskey", 30));
            Action = new AttributeDefinition((Tag)null, nameTable.Add("action", 35));
            ALink = new AttributeDefinition((Tag)null, nameTable.Add("alink", 92));
            Alt = new AttributeDefinition((Tag)null, nameTable.Add("alt", 123));
            Archive = new AttributeDefinition((Tag)null, nameTable.Add("archive", 204));
            Axis = new AttributeDefinition((Tag)null, nameTable.Add("axis", 289));
            Background = new AttributeDefinition((Tag)null, nameTable.Add("background", 296));
            // bgcolor uses BackgroundColorAttribute and is listed on body, table, tr, td and th.
            BackgroundColor = new BackgroundColorAttribute(null, nameTable.Add("bgcolor", 370));
            // Border, HSpace, VSpace, CellPadding and CellSpacing pass
            // default(ConditionalityOptions), the enum's zero value. Height, Width, TableWidth and
            // FontSizeRelative pass ConditionalityOptions.Retain. The chosen option goes with the
            // definition to every element that lists it.
            Border = new PixelLengthAttribute(null, nameTable.Add("border", 448), default(ConditionalityOptions));
            CellPadding = new LengthAttribute(null, nameTable.Add("cellpadding", 636), default(ConditionalityOptions));
            CellSpacing = new LengthAttribute(null, nameTable.Add("cellspacing", 640), default(ConditionalityOptions));
            Charset = new AttributeDefinition((Tag)null, nameTable.Add("charset", 680));
            Checked = new AttributeDefinition((Tag)null, nameTable.Add("checked", 707));
            Cite = new AttributeDefinition((Tag)null, nameTable.Add("cite", 708));
            // classid, data and src are UriAttribute definitions. src is shared by frame, iframe,
            // img, input, embed and script.
            ClassId = new UriAttribute(null, nameTable.Add("classid", 714));
            Clear = new AttributeDefinition((Tag)null, nameTable.Add("clear", 715));
            Code = new AttributeDefinition((Tag)null, nameTable.Add("code", 769));
            CodeBase = new AttributeDefinition((Tag)null, nameTable.Add("codebase", 770));
            CodeType = new AttributeDefinition((Tag)null, nameTable.Add("codetype", 773));
            color = new ColorAttribute((Tag)null, nameTable.Add("color", 793));
            Cols = new AttributeDefinition((Tag)null, nameTable.Add("cols", 812));
            // td and th take rowspan and colspan, while col and colgroup take span. All three are
            // SpanAttribute definitions built with a DefaultValue2 of 1.
            ColSpan = new SpanAttribute(null, nameTable.Add("colspan", 813), new DefaultValue2(1));
            Compact = new AttributeDefinition((Tag)null, nameTable.Add("compact", 850));
            Content = new AttributeDefinition((Tag)null, nameTable.Add("content", 900));
            Coords = new AttributeDefinition((Tag)null, nameTable.Add("coords", 922));
            Data = new UriAttribute(null, nameTable.Add("data", 1066));
            DataPageSize = new AttributeDefinition((Tag)null, nameTable.Add("datapagesize", 1084));
            DateTime = new AttributeDefinition((Tag)null, nameTable.Add("datetime", 1102));
            Declare = new AttributeDefinition((Tag)null, nameTable.Add("declare", 1122));
            Defer = new AttributeDefinition((Tag)null, nameTable.Add("defer", 1142));
            Disabled = new AttributeDefinition((Tag)null, nameTable.Add("disabled", 1223));
            EncType = new AttributeDefinition((Tag)null, nameTable.Add("enctype", 1439));
            Event = new AttributeDefinition((Tag)null, nameTable.Add("event", 1510));
            // face uses FontFaceAttribute and, like color, is given only to font and basefont.
            Face = new FontFaceAttribute((Tag)null, nameTable.Add("face", 1530));
            For = new AttributeDefinition((Tag)null, nameTable.Add("for", 1736));
            // The frame attribute shares its name and number with the frame element and is listed
            // only on table.
            Frame = new FrameAttribute(null, nameTable.Add("frame", 1774));
            FrameBorder = new AttributeDefinition((Tag)null, nameTable.Add("frameborder", 1775));
            Headers = new AttributeDefinition((Tag)null, nameTable.Add("headers", 1929));
            // Height takes ConditionalityOptions.Retain, like Width; img, iframe, embed, applet,
            // object, td and th list it.
            Height = new LengthAttribute(null, nameTable.Add("height", 1935), ConditionalityOptions.Retain);
            Href = new AttributeDefinition((Tag)null, nameTable.Add("href", 2002));
            HrefLang = new AttributeDefinition((Tag)null, nameTable.Add("hreflang", 2004));
            HSpace = new PixelLengthAttribute(null, nameTable.Add("hspace", 2013), default(ConditionalityOptions));
            HttpEquiv = new AttributeDefinition((Tag)null, nameTable.Add("http-equiv", 2020));
            IsMap = new AttributeDefinition((Tag)null, nameTable.Add("ismap", 2184));
            Label = new AttributeDefinition((Tag)null, nameTable.Add("label", 2250));
            ScriptLanguage = new AttributeDefinition((Tag)null, nameTable.Add("language", 2256));
            // LinkAttribute is the link attribute listed on body; its name and number equal those
            // of the link element.
            LinkAttribute = new AttributeDefinition((Tag)null, nameTable.Add("link", 2380));
            LongDesc = new AttributeDefinition((Tag)null, nameTable.Add("longdesc", 2447));
            MarginHeight = new AttributeDefinition((Tag)null, nameTable.Add("marginheight", 2520));
            MarginWidth = new AttributeDefinition((Tag)null, nameTable.Add("marginwidth", 2521));
            MaxLength = new AttributeDefinition((Tag)null, nameTable.Add("maxlength", 2573));
            Media = new AttributeDefinition((Tag)null, nameTable.Add("media", 2598));
            Method = new AttributeDefinition((Tag)null, nameTable.Add("method", 2628));
            Multiple = new AttributeDefinition((Tag)null, nameTable.Add("multiple", 2746));
            Name = new AttributeDefinition((Tag)null, nameTable.Add("name", 2755));
            NoHref = new AttributeDefinition((Tag)null, nameTable.Add("nohref", 2803));
            NoResize = new AttributeDefinition((Tag)null, nameTable.Add("noresize", 2815));
            NoShade = new AttributeDefinition((Tag)null, nameTable.Add("noshade", 2825));
            NoWrap = new AttributeDefinition((Tag)null, nameTable.Add("nowrap", 2847));
            // ObjectRef is the object attribute, given only to applet.
            ObjectRef = new AttributeDefinition((Tag)null, nameTable.Add("object", 2902));
            OnBlur = new AttributeDefinition((Tag)null, nameTable.Add("onblur", 2955));
            OnChange = new AttributeDefinition((Tag)null, nameTable.Add("onchange", 2956));
            OnFocus = new AttributeDefinition((Tag)null, nameTable.Add("onfocus", 2964));
            OnLoad = new AttributeDefinition((Tag)null, nameTable.Add("onload", 2970));
            OnReset = new AttributeDefinition((Tag)null, nameTable.Add("onreset", 2979));
            OnSelect = new AttributeDefinition((Tag)null, nameTable.Add("onselect", 2982));
            OnSubmit = new AttributeDefinition((Tag)null, nameTable.Add("onsubmit", 2983));
            OnUnload = new AttributeDefinition((Tag)null, nameTable.Add("onunload", 2984));
            Profile = new AttributeDefinition((Tag)null, nameTable.Add("profile", 3288));
            Prompt = new AttributeDefinition((Tag)null, nameTable.Add("prompt", 3292));
            ReadOnly = new AttributeDefinition((Tag)null, nameTable.Add("readonly", 3405));
            Rel = new AttributeDefinition((Tag)null, nameTable.Add("rel", 3444));
            Rev = new AttributeDefinition((Tag)null, nameTable.Add("rev", 3500));
            // rows is a RowsAttribute while cols stays a plain definition; frameset and textarea
            // list both.
            Rows = new RowsAttribute(null, nameTable.Add("rows", 3562));
            RowSpan = new SpanAttribute(null, nameTable.Add("rowspan", 3564), new DefaultValue2(1));
            // rules uses RulesAttribute and, like the frame attribute, is listed only on table.
            Rules = new RulesAttribute(null, nameTable.Add("rules", 3603));
            Scheme = new AttributeDefinition((Tag)null, nameTable.Add("scheme", 3651));
            Scope = new AttributeDefinition((Tag)null, nameTable.Add("scope", 3653));
            Scrolling = new AttributeDefinition((Tag)null, nameTable.Add("scrolling", 3670));
            Selected = new AttributeDefinition((Tag)null, nameTable.Add("selected", 3691));
            Shape = new AttributeDefinition((Tag)null, nameTable.Add("shape", 3736));
            FontSize = new FontSizeAttribute(null, sizeTag);
            FontSizeRelative = new PixelLengthAttribute(null, sizeTag, ConditionalityOptions.Retain);
            Span = new SpanAttribute(null, nameTable.Add("span", 3984), new DefaultValue2(1));
            Source = new UriAttribute(null, nameTable.Add("src", 4028));
            Standby = new AttributeDefinition((Tag)null, nameTable.Add("standby", 4043));
            Start = new AttributeDefinition((Tag)null, nameTable.Add("start", 4045));
            Summary = new AttributeDefinition((Tag)null, nameTable.Add("summary", 4163));
            TabIndex = new AttributeDefinition((Tag)null, nameTable.Add("tabindex", 4212));
            Target = new AttributeDefinition((Tag)null, nameTable.Add("target", 4253));
            Text = new AttributeDefinition((Tag)null, nameTable.Add("text", 4311));
            // Type and ListType both register the name "type" with the same number. li, ol and ul
            // use the ListType definition, while input, a, button and the other elements use the
            // plain Type definition.
            Type = new AttributeDefinition((Tag)null, nameTable.Add("type", 4472));
            ListType = new ListTypeAttribute(null, nameTable.Add("type", 4472));
            UseMap = new AttributeDefinition((Tag)null, nameTable.Add("usemap", 4559));
            value = new AttributeDefinition((Tag)null, nameTable.Add("value", 4593));
            ValueType = new AttributeDefinition((Tag)null, nameTable.Add("valuetype", 4599));
            Version = new AttributeDefinition((Tag)null, nameTable.Add("version", 4616));
            VLink = new AttributeDefinition((Tag)null, nameTable.Add("vlink", 4654));
            VSpace = new PixelLengthAttribute(null, nameTable.Add("vspace", 4668), default(ConditionalityOptions));
            Width = new LengthAttribute(null, widthTag, ConditionalityOptions.Retain);
            TableWidth = new TableWidthAttribute(null, widthTag, ConditionalityOptions.Retain);

            // Each group is passed as a single item inside an object[] list, next to single
            // definitions, so AddAttributes receives a mix of arrays and definitions. For the
            // anchor, the list names 4 core, 2 i18n and 10 event members plus 14 single
            // definitions, 30 in all. Adding a definition to a group reaches every element that
            // lists the group.
            AttributeDefinition[] coreAttributes = new AttributeDefinition[] { Id, Class, Style, Title };
            AttributeDefinition[] i18nAttributes = new AttributeDefinition[] { Language, Direction };
            AttributeDefinition[] eventAttributes = new AttributeDefinition[] { OnClick, OnDoubleClick, OnMouseDown, OnMouseUp, OnMouseOver, OnMouseMove, OnMouseOut, OnKeyPress, OnKeyDown, OnKeyUp };
            // Align, char and charoff, shared by the eight table-part elements: col, colgroup,
            // thead, tbody, tfoot, tr, td and th. Each of them also lists VerticalAlign right
            // after this group.
            AttributeDefinition[] cellAlignAttributes = new AttributeDefinition[] { Align, Character, CharacterOffset };

            // Each call below targets a different element, so their relative order does not
            // matter. All of them must come after every attribute field has been assigned.
            AnchorElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Charset, Type, Name, Href, HrefLang, Target, Rel, Rev, AccessKey, Shape, Coords, TabIndex, OnFocus, OnBlur });
            AbbrElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            AcronymElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            AddressElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            // applet takes only the core group, with neither the i18n nor the event group, plus
            // eleven single definitions.
            AppletElement.AddAttributes(new object[] { coreAttributes, CodeBase, Archive, Code, ObjectRef, Alt, Name, Width, Height, ImageSize, HSpace, VSpace });
            AreaElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Shape, Coords, Href, Target, NoHref, Alt, TabIndex, AccessKey, OnFocus, OnBlur });
            BoldElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            // base, basefont, param and script build a typed AttributeName[] instead of object[].
            // Each of those lists holds single definitions only, so none of the four gets a whole
            // group; basefont and param list Id on its own.
            BaseElement.AddAttributes(new AttributeName[] { Href, Target });
            BaseFontElement.AddAttributes(new AttributeName[] { Id, FontSize, color, Face });
            BdoElement.AddAttributes(new object[] { coreAttributes, i18nAttributes });
            BigElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            BlockquoteElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Cite });
            // body adds its load and unload handlers and six more single definitions on top of the
            // three groups.
            BodyElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, OnLoad, OnUnload, Background, BackgroundColor, Text, LinkAttribute, VLink, ALink });
            // br takes only the core group and clear.
            LineBreakElement.AddAttributes(new object[] { coreAttributes, Clear });
            ButtonElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Name, value, Type, Disabled, TabIndex, AccessKey, OnFocus, OnBlur });
            CaptionElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, BlockAlign });
            CenterElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            CiteElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            CodeElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            // col and colgroup differ only in their width definition: col gets TableWidth,
            // colgroup gets Width.
            ColElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Span, TableWidth, cellAlignAttributes, VerticalAlign });
            ColgroupElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Span, Width, cellAlignAttributes, VerticalAlign });
            DefinitionDescriptionElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            DeletedElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Cite, DateTime });
            DefinitionElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            DirectoryListElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Compact });
            DivisionElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Align });
            DefinitionListElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Compact });
            DefinitionTermElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            EmphasisElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            EmbedElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Type, Height, Width, Source, ImageSize });
            FieldsetElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            // font takes the core and i18n groups but not the event group.
            FontElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, FontSize, color, Face });
            FormElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Action, Method, EncType, Accept, Name, OnSubmit, OnReset, Target, AcceptCharset });
            FrameElement.AddAttributes(new object[] { coreAttributes, LongDesc, Name, Source, FrameBorder, MarginWidth, MarginHeight, NoResize, Scrolling });
            // frameset takes only the core group, plus rows, cols and its load and unload
            // handlers.
            FramesetElement.AddAttributes(new object[] { coreAttributes, Rows, Cols, OnLoad, OnUnload });
            Heading1Element.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Align });
            Heading2Element.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Align });
            Heading3Element.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Align });
            Heading4Element.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Align });
            Heading5Element.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Align });
            Heading6Element.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Align });
            // head, meta and style take i18n but not core, so id, class and title are not listed
            // for them; style lists Title on its own.
            HeadElement.AddAttributes(new object[] { i18nAttributes, Profile });
            HorizontalRuleElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, HorizontalAlign, NoShade, FontSizeRelative, Width });
            // html receives the style attribute alone, passed straight to AddAttribute.
            HtmlElement.AddAttribute(Style);
            ItalicElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            IFrameElement.AddAttributes(new object[] { coreAttributes, LongDesc, Name, Source, FrameBorder, MarginWidth, MarginHeight, Scrolling, ImageSize, Height, Width });
            ImageElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Source, Alt, LongDesc, Name, Height, Width, UseMap, IsMap, ImageSize, Border, HSpace, VSpace });
            // input lists 20 single definitions after the three groups, more than any other
            // element here. It carries the plain Type, not ListType.
            InputElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Type, Name, value, Checked, Disabled, ReadOnly, FontSize, MaxLength, Source, Alt, UseMap, IsMap, TabIndex, AccessKey, OnFocus, OnBlur, OnSelect, OnChange, Accept, ImageSize });
            InsertedElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Cite, DateTime });
            IsIndexElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, Prompt });
            KeyboardElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            LabelElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, For, AccessKey, OnFocus, OnBlur });
            LegendElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, AccessKey, BlockAlign });
            ListItemElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, ListType, value });
            LinkElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Charset, Href, HrefLang, Type, Rel, Rev, Media, Target });
            MapElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Name });
            MenuElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Compact });
            MetaElement.AddAttributes(new object[] { i18nAttributes, HttpEquiv, Name, Content, Scheme });
            NoFramesElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            NoScriptElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            ObjectElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Declare, ClassId, CodeBase, Data, Type, CodeType, Archive, Standby, Height, Width, UseMap, Name, TabIndex, ImageSize, Border, HSpace, VSpace });
            // ol adds start and compact after ListType, while ul adds only compact.
            OrderedListElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, ListType, Compact, Start });
            OptionGroupElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Disabled, Label });
            OptionElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Selected, Disabled, Label, value });
            ParagraphElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Align });
            // param is the only element listing valuetype.
            ParamElement.AddAttributes(new AttributeName[] { Id, Name, value, ValueType, Type });
            PreformattedElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Width });
            QuoteElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Cite });
            StrikethroughElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            SampleElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            // script takes no group at all. Its for attribute is shared with label, and its
            // language attribute is ScriptLanguage.
            ScriptElement.AddAttributes(new AttributeName[] { Charset, Type, ScriptLanguage, Source, Defer, Event, For });
            SelectElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Name, FontSize, Multiple, Disabled, TabIndex, OnFocus, OnBlur, OnChange });
            SmallElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            SpanElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            StrikeElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            StrongElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            StyleElement.AddAttributes(new object[] { i18nAttributes, Type, Media, Title });
            SubscriptElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            SuperscriptElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            // table takes Width, not TableWidth, and HorizontalAlign as its align definition.
            TableElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Summary, Width, Border, Frame, Rules, CellSpacing, CellPadding, HorizontalAlign, BackgroundColor, DataPageSize });
            // td and th receive identical attribute lists; keep the two equal when editing either
            // one.
            TableCellElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Abbr, Axis, Headers, Scope, RowSpan, ColSpan, cellAlignAttributes, VerticalAlign, NoWrap, BackgroundColor, Width, Height });
            TextAreaElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Name, Rows, Cols, Disabled, ReadOnly, TabIndex, AccessKey, OnFocus, OnBlur, OnSelect, OnChange });
            TableHeaderCellElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, Abbr, Axis, Headers, Scope, RowSpan, ColSpan, cellAlignAttributes, VerticalAlign, NoWrap, BackgroundColor, Width, Height });
            // thead, tbody and tfoot take the core group and cellAlignAttributes, but not the i18n
            // or event groups that tr lists.
            TableBodyElement.AddAttributes(new object[] { coreAttributes, cellAlignAttributes, VerticalAlign });
            TableHeadElement.AddAttributes(new object[] { coreAttributes, cellAlignAttributes, VerticalAlign });
            TableFootElement.AddAttributes(new object[] { coreAttributes, cellAlignAttributes, VerticalAlign });
            // title passes the i18n array directly rather than wrapping it in an object[], so it
            // gets lang and dir and nothing else.
            TitleElement.AddAttributes(i18nAttributes);
            TableRowElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, cellAlignAttributes, VerticalAlign, BackgroundColor });
            UnderlineElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });
            UnorderedListElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes, ListType, Compact });
            VariableElement.AddAttributes(new object[] { coreAttributes, i18nAttributes, eventAttributes });

            // The content groups hold 8 font-style, 10 phrase, 16 special, 5 form-control and 24
            // block elements. Only specialElements is a List, since it is the one group that grows
            // when the optional extension and math roots are present.
            SchemaNode[] fontStyleElements = new SchemaNode[] { TeletypeElement, ItalicElement, BoldElement, BigElement, SmallElement, StrikeElement, StrikethroughElement, UnderlineElement };
            SchemaNode[] phraseElements = new SchemaNode[] { EmphasisElement, StrongElement, DefinitionElement, CodeElement, SampleElement, KeyboardElement, VariableElement, CiteElement, AbbrElement, AcronymElement };
            IList<SchemaNode> specialElements = new List<SchemaNode> { AnchorElement, AppletElement, FontElement, BaseFontElement, LineBreakElement, ScriptElement, MapElement, QuoteElement, SubscriptElement, SuperscriptElement, SpanElement, BdoElement, IFrameElement, ImageElement, EmbedElement, ObjectElement };
            // The extension root is appended before the math root, so with both present the
            // special list has 18 entries and those two roots are the last.
            if (ExtensionRootElement != null)
                specialElements.Add(ExtensionRootElement);
            if (MathRootElement != null)
                specialElements.Add(MathRootElement);
            SchemaNode[] formControlElements = new SchemaNode[] { InputElement, SelectElement, TextAreaElement, LabelElement, ButtonElement };
            // The block group also holds noscript and noframes, so any element listing
            // blockElements accepts both. noscript itself lists blockElements, so a noscript may
            // contain another noscript.
            SchemaNode[] blockElements = new SchemaNode[]
            {
                ParagraphElement, Heading1Element, Heading2Element, Heading3Element, Heading4Element, Heading5Element, Heading6Element,
                UnorderedListElement, OrderedListElement, DirectoryListElement, MenuElement, PreformattedElement, DefinitionListElement,
                DivisionElement, CenterElement, NoScriptElement, NoFramesElement, BlockquoteElement, FormElement, IsIndexElement,
                HorizontalRuleElement, TableElement, FieldsetElement, AddressElement
            };

            // Inline pattern: text, then the font-style, phrase, special and form-control groups,
            // then noscript. abbr, acronym, address, b, bdo, big, caption, cite, code, dfn, dt,
            // em, font, i, kbd, label, legend, pre, s, samp, small, strike, strong, sub, sup, tt,
            // u and var use it too. Since special includes a, an anchor lists a among its own
            // children.
            AnchorElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            AbbrElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            AcronymElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            AddressElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            // applet and object put param first, then text and the block and inline groups. They
            // do not name noscript directly, though blockElements includes it.
            AppletElement.AddContent(new object[] { ParamElement, PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            BoldElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            BdoElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            BigElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            // blockquote and form accept script and block elements only; text is not in their
            // list, whereas div lists it.
            BlockquoteElement.AddContent(new object[] { ScriptElement, blockElements });
            // body's direct children are ins, del, the block, phrase and special groups, and text.
            // The font-style and form-control groups are not among them.
            BodyElement.AddContent(new object[] { InsertedElement, DeletedElement, blockElements, phraseElements, specialElements, PcDataElement });
            // Flow pattern: text plus the block, font-style, phrase, special and form-control
            // groups, with noscript coming in through blockElements. center, dd, del, ins, iframe,
            // li, noframes, td and th use the same list.
            ButtonElement.AddContent(new object[] { PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            CaptionElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            CenterElement.AddContent(new object[] { PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            CiteElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            CodeElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            // colgroup may contain only col.
            ColgroupElement.AddContent(new SchemaNode[] { ColElement });
            DefinitionDescriptionElement.AddContent(new object[] { PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            DeletedElement.AddContent(new object[] { PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            DefinitionElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            // dir, menu, ol and ul each allow only li.
            DirectoryListElement.AddContent(new SchemaNode[] { ListItemElement });
            // div and span take the flow pattern plus style, and h1 to h6 take the inline pattern
            // plus style.
            DivisionElement.AddContent(new object[] { PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements, StyleElement });
            // dl allows only dd and dt.
            DefinitionListElement.AddContent(new SchemaNode[] { DefinitionDescriptionElement, DefinitionTermElement });
            DefinitionTermElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            EmphasisElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            // fieldset adds legend to the flow pattern, placed right after text.
            FieldsetElement.AddContent(new object[] { PcDataElement, LegendElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            FontElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            FormElement.AddContent(new object[] { ScriptElement, blockElements });
            // frameset lists itself along with frame and noframes, so framesets may nest.
            FramesetElement.AddContent(new SchemaNode[] { FramesetElement, FrameElement, NoFramesElement });
            Heading1Element.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement, StyleElement });
            Heading2Element.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement, StyleElement });
            Heading3Element.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement, StyleElement });
            Heading4Element.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement, StyleElement });
            Heading5Element.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement, StyleElement });
            Heading6Element.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement, StyleElement });
            // head accepts these eight kinds of child and no text.
            HeadElement.AddContent(new SchemaNode[] { TitleElement, BaseElement, ScriptElement, StyleElement, MetaElement, LinkElement, ObjectElement, NoScriptElement });
            // html accepts only head and body.
            HtmlElement.AddContent(new SchemaNode[] { HeadElement, BodyElement });
            ItalicElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            IFrameElement.AddContent(new object[] { PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            InsertedElement.AddContent(new object[] { PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            KeyboardElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            LabelElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            LegendElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            ListItemElement.AddContent(new object[] { PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            // map takes area and block elements, but not text.
            MapElement.AddContent(new object[] { AreaElement, blockElements });
            MenuElement.AddContent(new SchemaNode[] { ListItemElement });
            NoFramesElement.AddContent(new object[] { PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            // noscript holds block elements plus img, object and embed, with no text and no inline
            // groups.
            NoScriptElement.AddContent(new object[] { blockElements, ImageElement, ObjectElement, EmbedElement });
            ObjectElement.AddContent(new object[] { PcDataElement, ParamElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            OrderedListElement.AddContent(new SchemaNode[] { ListItemElement });
            // optgroup holds option only, option holds text only, and select holds optgroup or
            // option.
            OptionGroupElement.AddContent(new SchemaNode[] { OptionElement });
            OptionElement.AddContent(new SchemaNode[] { PcDataElement });
            // p takes the inline pattern with table added, so a table may sit directly inside a
            // paragraph although no other block element may.
            ParagraphElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement, TableElement });
            PreformattedElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            // q lists the same groups as the inline pattern but not noscript.
            QuoteElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements });
            StrikethroughElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            SampleElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            // script, style, textarea and title accept text only, through PcDataElement.
            ScriptElement.AddContent(new SchemaNode[] { PcDataElement });
            SelectElement.AddContent(new SchemaNode[] { OptionGroupElement, OptionElement });
            SmallElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            SpanElement.AddContent(new object[] { PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements, StyleElement });
            StrikeElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            StrongElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            StyleElement.AddContent(new SchemaNode[] { PcDataElement });
            SubscriptElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            SuperscriptElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            // table lists tr directly as well as thead, tfoot and tbody, so rows are accepted with
            // or without a section around them.
            TableElement.AddContent(new SchemaNode[] { CaptionElement, ColElement, ColgroupElement, TableHeadElement, TableFootElement, TableBodyElement, TableRowElement });
            // thead, tbody and tfoot hold rows only, and tr holds th and td only.
            TableBodyElement.AddContent(new SchemaNode[] { TableRowElement });
            TableCellElement.AddContent(new object[] { PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            TextAreaElement.AddContent(new SchemaNode[] { PcDataElement });
            TableFootElement.AddContent(new SchemaNode[] { TableRowElement });
            TableHeaderCellElement.AddContent(new object[] { PcDataElement, blockElements, fontStyleElements, phraseElements, specialElements, formControlElements });
            TableHeadElement.AddContent(new SchemaNode[] { TableRowElement });
            TitleElement.AddContent(new SchemaNode[] { PcDataElement });
            TableRowElement.AddContent(new SchemaNode[] { TableHeaderCellElement, TableCellElement });
            TeletypeElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            UnderlineElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
            UnorderedListElement.AddContent(new SchemaNode[] { ListItemElement });
            VariableElement.AddContent(new object[] { PcDataElement, fontStyleElements, phraseElements, specialElements, formControlElements, NoScriptElement });
        }

        /// <summary>
        /// Returns the html definition directly without reading rootElements; it matches that
        /// array's first entry because html is placed first there.
        /// </summary>
        public SchemaNode RootElement
        {
            get { return HtmlElement; }
        }

        /// <summary>
        /// head and body are reported as roots alongside html, so a document fragment starting at
        /// either one still has a root definition.
        /// </summary>
        public SchemaNode[] RootElements
        {
            get { return rootElements; }
        }
    }
}
