/*
 * Holds one ComponentGroup's element and attribute names: sixteen TextRunContainer slots, a
 * private Tag, QualifiedName arrays and single QualifiedName element names, and AttributeFactory
 * attribute names. Every field is readonly except marker, so once a ComponentGroup constructor has
 * run, the field values are fixed and callers only read them. No declaration here has an
 * initializer, so any field the constructor does not assign stays null. The section-property
 * getters return other fields, so each alias and its field always yield the same reference.
 * Components copies the sixteen slots into a fresh array on every call, and Marker gives read-only
 * access to marker.
 */
namespace Dalronia.Components
{
    public partial class ComponentGroup
    {
        // The element and attribute definitions of the WordprocessingML format, as its readers and formatters use them.
        // Like ComponentSet, the fields are declared here and set by whoever registers the format; none has a value of its own.
        internal readonly TextRunContainer Component01;
        /// <summary>
        /// Components lists Component01 to Component16 in numeric order, so index 0 of its array is
        /// Component01 and index 15 is Component16. Adding a seventeenth field does nothing for
        /// Components unless the getter's list is extended too.
        /// </summary>
        internal readonly TextRunContainer Component02;
        internal readonly TextRunContainer Component03;
        internal readonly TextRunContainer Component04;
        internal readonly TextRunContainer Component05;
        internal readonly TextRunContainer Component06;
        internal readonly TextRunContainer Component07;
        internal readonly TextRunContainer Component08;
        internal readonly TextRunContainer Component09;
        internal readonly TextRunContainer Component10;
        internal readonly TextRunContainer Component11;
        internal readonly TextRunContainer Component12;
        internal readonly TextRunContainer Component13;
        internal readonly TextRunContainer Component14;
        internal readonly TextRunContainer Component15;
        internal readonly TextRunContainer Component16;
        /// <summary>
        /// This is the only field here that is not readonly. Marker has no setter, so only code
        /// inside ComponentGroup can assign it, and it reads null until something does.
        /// </summary>
        private Tag marker;

        /// <summary>
        /// Every element definition of the format, in the form the XML tree parser takes them.
        /// </summary>
        internal readonly Dalronia.Xml.QualifiedName[] ElementDefinitions;
        /// <summary>
        /// Unlike the arrays on either side of it, CssData is a single AttributeFactory, so it is
        /// used as one attribute name rather than indexed.
        /// </summary>
        internal readonly Dalronia.Xml.AttributeFactory CssData;
        /// <summary>
        /// Like ElementDefinitions, DrawingSchemas and PresetSchemas are readonly references to
        /// arrays whose elements stay writable.
        /// </summary>
        internal readonly Dalronia.Xml.QualifiedName[] DrawingSchemas;
        internal readonly Dalronia.Xml.QualifiedName[] PresetSchemas;

        /// <summary>
        /// Each single element name is a field of its own. Look-alike names such as Paragraph and
        /// ParagraphName, or Run and RunName, are separate references that are equal only if the
        /// constructor makes them so, so code that matches an element must use the same field as
        /// the code that wrote it.
        /// </summary>
        internal readonly Dalronia.Xml.QualifiedName CellName;
        internal readonly Dalronia.Xml.QualifiedName ColorScheme;
        /// <summary>
        /// ColumnsElement returns this field, so the two always give the same reference.
        /// </summary>
        internal readonly Dalronia.Xml.QualifiedName ColumnsName;
        internal readonly Dalronia.Xml.QualifiedName FontScheme;
        internal readonly Dalronia.Xml.QualifiedName FrameBordersName;
        internal readonly Dalronia.Xml.QualifiedName FrameMarginsName;
        internal readonly Dalronia.Xml.QualifiedName FrameName;
        internal readonly Dalronia.Xml.QualifiedName FrameOffsetName;
        internal readonly Dalronia.Xml.QualifiedName FrameTextName;
        internal readonly Dalronia.Xml.QualifiedName FrameWidthName;
        internal readonly Dalronia.Xml.QualifiedName ImageDataName;
        internal readonly Dalronia.Xml.QualifiedName Latin;
        internal readonly Dalronia.Xml.QualifiedName ListLabel;
        internal readonly Dalronia.Xml.QualifiedName MajorFont;
        internal readonly Dalronia.Xml.QualifiedName MinorFont;
        internal readonly Dalronia.Xml.QualifiedName NumberName;
        internal readonly Dalronia.Xml.QualifiedName Paragraph;
        internal readonly Dalronia.Xml.QualifiedName ParagraphName;
        internal readonly Dalronia.Xml.QualifiedName ParagraphPropertiesName;
        internal readonly Dalronia.Xml.QualifiedName Properties;
        internal readonly Dalronia.Xml.QualifiedName RunName;
        internal readonly Dalronia.Xml.QualifiedName RunProperties;
        /// <summary>
        /// RunProperties and RunPropertiesName are two fields. A name stored under one will not
        /// match a lookup through the other unless both were given the same value.
        /// </summary>
        internal readonly Dalronia.Xml.QualifiedName RunPropertiesName;
        internal readonly Dalronia.Xml.QualifiedName SectionBreakName;
        /// <summary>
        /// SectionPropertiesElement returns this field, so whatever the constructor puts here is
        /// also what SectionPropertiesElement yields.
        /// </summary>
        internal readonly Dalronia.Xml.QualifiedName SectionPropertiesName;
        internal readonly Dalronia.Xml.QualifiedName SectionTypeName;
        internal readonly Dalronia.Xml.QualifiedName ShapeTextboxName;
        internal readonly Dalronia.Xml.QualifiedName Tab;
        internal readonly Dalronia.Xml.QualifiedName TabName;
        internal readonly Dalronia.Xml.QualifiedName Text;
        /// <summary>
        /// Text, TextName and TextElementName are three distinct fields, none an alias of another;
        /// choose the one the matching reader or writer uses.
        /// </summary>
        internal readonly Dalronia.Xml.QualifiedName TextElementName;
        internal readonly Dalronia.Xml.QualifiedName TextName;
        internal readonly Dalronia.Xml.QualifiedName TextboxContentName;
        internal readonly Dalronia.Xml.QualifiedName ThemeElements;
        internal readonly Dalronia.Xml.QualifiedName Url;
        internal readonly Dalronia.Xml.QualifiedName WrapElementName;
        internal readonly Dalronia.Xml.QualifiedName AnchorName;
        internal readonly Dalronia.Xml.QualifiedName n6027;
        internal readonly Dalronia.Xml.QualifiedName HorizontalPositionName;
        internal readonly Dalronia.Xml.QualifiedName VerticalPositionName;
        internal readonly Dalronia.Xml.QualifiedName PositionOffsetName;
        internal readonly Dalronia.Xml.QualifiedName HorizontalAlignName;
        internal readonly Dalronia.Xml.QualifiedName VerticalAlignName;
        internal readonly Dalronia.Xml.QualifiedName TablePropertiesName;
        internal readonly Dalronia.Xml.QualifiedName TablePositionPropertiesName;
        internal readonly Dalronia.Xml.QualifiedName EffectExtentName;
        internal readonly Dalronia.Xml.QualifiedName n60BA;
        internal readonly Dalronia.Xml.QualifiedName n6116;
        internal readonly Dalronia.Xml.QualifiedName Div;
        internal readonly Dalronia.Xml.QualifiedName P;
        internal readonly Dalronia.Xml.QualifiedName R;
        internal readonly Dalronia.Xml.QualifiedName T;
        internal readonly Dalronia.Xml.QualifiedName RPr;
        internal readonly Dalronia.Xml.QualifiedName RFonts;
        internal readonly Dalronia.Xml.QualifiedName Run;
        internal readonly Dalronia.Xml.QualifiedName Drawing;
        internal readonly Dalronia.Xml.QualifiedName Inline;
        internal readonly Dalronia.Xml.QualifiedName Graphic;
        internal readonly Dalronia.Xml.QualifiedName GraphicData;
        internal readonly Dalronia.Xml.QualifiedName Picture;
        internal readonly Dalronia.Xml.QualifiedName BlipFill;
        internal readonly Dalronia.Xml.QualifiedName Blip;
        internal readonly Dalronia.Xml.QualifiedName Break;
        internal readonly Dalronia.Xml.QualifiedName Symbol;
        internal readonly Dalronia.Xml.QualifiedName Object;
        internal readonly Dalronia.Xml.QualifiedName GroupName;
        internal readonly Dalronia.Xml.QualifiedName FieldCharName;
        internal readonly Dalronia.Xml.QualifiedName FieldTextName;
        internal readonly Dalronia.Xml.QualifiedName n6703;
        internal readonly Dalronia.Xml.QualifiedName n7ABC;
        internal readonly Dalronia.Xml.QualifiedName n7ACA;
        internal readonly Dalronia.Xml.QualifiedName n7AE0;

        /// <summary>
        /// Attribute names follow the same rule as element names. Width, WidthAttribute and
        /// WidthValue, TabWidth and TabWidthAttribute, and Val and Value are each separate fields,
        /// and any of them the constructor leaves unassigned is null.
        /// </summary>
        internal readonly Dalronia.Xml.AttributeFactory AbstractListId;
        internal readonly Dalronia.Xml.AttributeFactory AltNameAttribute;
        internal readonly Dalronia.Xml.AttributeFactory Bits;
        internal readonly Dalronia.Xml.AttributeFactory BorderColor;
        internal readonly Dalronia.Xml.AttributeFactory BorderModeAttribute;
        internal readonly Dalronia.Xml.AttributeFactory BorderShadow;
        internal readonly Dalronia.Xml.AttributeFactory BorderSize;
        internal readonly Dalronia.Xml.AttributeFactory BorderSpace;
        internal readonly Dalronia.Xml.AttributeFactory BorderStyleAttribute;
        internal readonly Dalronia.Xml.AttributeFactory BorderType;
        internal readonly Dalronia.Xml.AttributeFactory BorderWidthAttribute;
        /// <summary>
        /// MarginBottomAttribute returns this field. TopAttribute, RightAttribute and LeftAttribute
        /// are aliased the same way as the other three margin attributes.
        /// </summary>
        internal readonly Dalronia.Xml.AttributeFactory BottomAttribute;
        internal readonly Dalronia.Xml.AttributeFactory BreakTypeAttribute;
        internal readonly Dalronia.Xml.AttributeFactory Color;
        internal readonly Dalronia.Xml.AttributeFactory ConditionType;
        internal readonly Dalronia.Xml.AttributeFactory CountAttribute;
        internal readonly Dalronia.Xml.AttributeFactory DecorationType;
        internal readonly Dalronia.Xml.AttributeFactory DescriptionValue;
        internal readonly Dalronia.Xml.AttributeFactory EqualWidthAttribute;
        internal readonly Dalronia.Xml.AttributeFactory ExtensionAttribute;
        internal readonly Dalronia.Xml.AttributeFactory ExtentBottomAttribute;
        internal readonly Dalronia.Xml.AttributeFactory ExtentLeftAttribute;
        internal readonly Dalronia.Xml.AttributeFactory ExtentRightAttribute;
        internal readonly Dalronia.Xml.AttributeFactory ExtentTopAttribute;
        internal readonly Dalronia.Xml.AttributeFactory Fill;
        internal readonly Dalronia.Xml.AttributeFactory FlagFallback;
        internal readonly Dalronia.Xml.AttributeFactory FlagValue;
        internal readonly Dalronia.Xml.AttributeFactory FontAscii;
        internal readonly Dalronia.Xml.AttributeFactory FontCulture;
        internal readonly Dalronia.Xml.AttributeFactory FontKeyAttribute;
        internal readonly Dalronia.Xml.AttributeFactory FontLanguage;
        internal readonly Dalronia.Xml.AttributeFactory FontTheme;
        /// <summary>
        /// FooterDistanceAttribute returns this field, and HeaderDistanceAttribute returns
        /// HeaderAttribute, so header and footer distances use the same names as these two.
        /// </summary>
        internal readonly Dalronia.Xml.AttributeFactory FooterAttribute;
        internal readonly Dalronia.Xml.AttributeFactory GapValue;
        internal readonly Dalronia.Xml.AttributeFactory HeaderAttribute;
        /// <summary>
        /// PageHeightAttribute returns this field, so a page height and any other height read
        /// through HeightAttribute share one attribute name.
        /// </summary>
        internal readonly Dalronia.Xml.AttributeFactory HeightAttribute;
        /// <summary>
        /// IdAttribute here and Id further down are separate fields; a lookup through one does not
        /// see a value stored under the other unless both hold the same factory.
        /// </summary>
        internal readonly Dalronia.Xml.AttributeFactory IdAttribute;
        internal readonly Dalronia.Xml.AttributeFactory IsDefault;
        internal readonly Dalronia.Xml.AttributeFactory Justification;
        internal readonly Dalronia.Xml.AttributeFactory LeftAttribute;
        internal readonly Dalronia.Xml.AttributeFactory LevelIndex;
        internal readonly Dalronia.Xml.AttributeFactory LineRule;
        internal readonly Dalronia.Xml.AttributeFactory LineValue;
        internal readonly Dalronia.Xml.AttributeFactory ListId;
        internal readonly Dalronia.Xml.AttributeFactory MaskBits;
        internal readonly Dalronia.Xml.AttributeFactory MasterName;
        internal readonly Dalronia.Xml.AttributeFactory MaxHeightValue;
        internal readonly Dalronia.Xml.AttributeFactory MaxWidthValue;
        internal readonly Dalronia.Xml.AttributeFactory Measure;
        internal readonly Dalronia.Xml.AttributeFactory MeasureType;
        internal readonly Dalronia.Xml.AttributeFactory MinWidthValue;
        internal readonly Dalronia.Xml.AttributeFactory ModifierValue;
        internal readonly Dalronia.Xml.AttributeFactory NameAttribute;
        internal readonly Dalronia.Xml.AttributeFactory Number;
        internal readonly Dalronia.Xml.AttributeFactory NumberFormat;
        internal readonly Dalronia.Xml.AttributeFactory OnOff;
        internal readonly Dalronia.Xml.AttributeFactory OpacityValue;
        internal readonly Dalronia.Xml.AttributeFactory PartNameAttribute;
        internal readonly Dalronia.Xml.AttributeFactory Pattern;
        internal readonly Dalronia.Xml.AttributeFactory PercentValue;
        internal readonly Dalronia.Xml.AttributeFactory PictureBulletId;
        internal readonly Dalronia.Xml.AttributeFactory PositionValue;
        internal readonly Dalronia.Xml.AttributeFactory PresetColorValue;
        internal readonly Dalronia.Xml.AttributeFactory RangeIdAttribute;
        internal readonly Dalronia.Xml.AttributeFactory RatioValue;
        internal readonly Dalronia.Xml.AttributeFactory RgbColorValue;
        internal readonly Dalronia.Xml.AttributeFactory RightAttribute;
        internal readonly Dalronia.Xml.AttributeFactory ScaleValue;
        internal readonly Dalronia.Xml.AttributeFactory SchemeColorValue;
        internal readonly Dalronia.Xml.AttributeFactory SealedFlag;
        internal readonly Dalronia.Xml.AttributeFactory SectionTypeValueAttribute;
        internal readonly Dalronia.Xml.AttributeFactory SizeUnit;
        /// <summary>
        /// ColumnSpaceAttribute returns this field, so column spacing and any other space value
        /// read through SpaceAttribute use one attribute name.
        /// </summary>
        internal readonly Dalronia.Xml.AttributeFactory SpaceAttribute;
        internal readonly Dalronia.Xml.AttributeFactory SpacerAttribute;
        internal readonly Dalronia.Xml.AttributeFactory SpacingValue;
        internal readonly Dalronia.Xml.AttributeFactory SrgbColor;
        internal readonly Dalronia.Xml.AttributeFactory StringValue;
        internal readonly Dalronia.Xml.AttributeFactory StrokedAttribute;
        internal readonly Dalronia.Xml.AttributeFactory StyleId;
        internal readonly Dalronia.Xml.AttributeFactory StyleName;
        internal readonly Dalronia.Xml.AttributeFactory StyleType;
        internal readonly Dalronia.Xml.AttributeFactory Suffix;
        internal readonly Dalronia.Xml.AttributeFactory SymbolCharAttribute;
        internal readonly Dalronia.Xml.AttributeFactory SymbolFontAttribute;
        internal readonly Dalronia.Xml.AttributeFactory SystemColor;
        internal readonly Dalronia.Xml.AttributeFactory TabAlignment;
        internal readonly Dalronia.Xml.AttributeFactory TabLeader;
        internal readonly Dalronia.Xml.AttributeFactory TabPosition;
        internal readonly Dalronia.Xml.AttributeFactory TabWidth;
        internal readonly Dalronia.Xml.AttributeFactory TabWidthAttribute;
        internal readonly Dalronia.Xml.AttributeFactory Target;
        internal readonly Dalronia.Xml.AttributeFactory TextAlignment;
        internal readonly Dalronia.Xml.AttributeFactory TextDirection;
        internal readonly Dalronia.Xml.AttributeFactory ThemeColor;
        internal readonly Dalronia.Xml.AttributeFactory TitlePageAttribute;
        internal readonly Dalronia.Xml.AttributeFactory TopAttribute;
        internal readonly Dalronia.Xml.AttributeFactory TypeAttribute;
        internal readonly Dalronia.Xml.AttributeFactory Typeface;
        internal readonly Dalronia.Xml.AttributeFactory Val;
        internal readonly Dalronia.Xml.AttributeFactory Value;
        internal readonly Dalronia.Xml.AttributeFactory VerticalAlignment;
        internal readonly Dalronia.Xml.AttributeFactory WeightValue;
        internal readonly Dalronia.Xml.AttributeFactory Width;
        /// <summary>
        /// PageWidthAttribute returns this field, not Width or WidthValue.
        /// </summary>
        internal readonly Dalronia.Xml.AttributeFactory WidthAttribute;
        internal readonly Dalronia.Xml.AttributeFactory WidthValue;
        internal readonly Dalronia.Xml.AttributeFactory WrapTypeAttribute;
        internal readonly Dalronia.Xml.AttributeFactory HyperlinkAnchorAttribute;
        internal readonly Dalronia.Xml.AttributeFactory RelationIdAttribute;
        internal readonly Dalronia.Xml.AttributeFactory BookmarkNameAttribute;
        internal readonly Dalronia.Xml.AttributeFactory BackgroundColorAttribute;
        /// <summary>
        /// BreakType and BreakTypeAttribute are two fields; code that builds a break with one and
        /// reads it back through the other matches only if both hold the same factory.
        /// </summary>
        internal readonly Dalronia.Xml.AttributeFactory BreakType;
        internal readonly Dalronia.Xml.AttributeFactory n6028;
        internal readonly Dalronia.Xml.AttributeFactory ListTabMarkAttribute;
        internal readonly Dalronia.Xml.AttributeFactory HorizontalRuleAttribute;
        internal readonly Dalronia.Xml.AttributeFactory FromAttribute;
        internal readonly Dalronia.Xml.AttributeFactory ToAttribute;
        internal readonly Dalronia.Xml.AttributeFactory HorizontalRelativeFromAttribute;
        internal readonly Dalronia.Xml.AttributeFactory VerticalRelativeFromAttribute;
        internal readonly Dalronia.Xml.AttributeFactory TablePositionXAttribute;
        internal readonly Dalronia.Xml.AttributeFactory TablePositionYAttribute;
        internal readonly Dalronia.Xml.AttributeFactory VerticalAnchorAttribute;
        internal readonly Dalronia.Xml.AttributeFactory TablePositionYSpecAttribute;
        internal readonly Dalronia.Xml.AttributeFactory HorizontalAnchorAttribute;
        internal readonly Dalronia.Xml.AttributeFactory TablePositionXSpecAttribute;
        internal readonly Dalronia.Xml.AttributeFactory LeftFromTextAttribute;
        internal readonly Dalronia.Xml.AttributeFactory RightFromTextAttribute;
        internal readonly Dalronia.Xml.AttributeFactory TopFromTextAttribute;
        internal readonly Dalronia.Xml.AttributeFactory BottomFromTextAttribute;
        internal readonly Dalronia.Xml.AttributeFactory DistanceLeftAttribute;
        internal readonly Dalronia.Xml.AttributeFactory DistanceRightAttribute;
        internal readonly Dalronia.Xml.AttributeFactory DistanceTopAttribute;
        internal readonly Dalronia.Xml.AttributeFactory DistanceBottomAttribute;
        internal readonly Dalronia.Xml.AttributeFactory EffectExtentLeftAttribute;
        internal readonly Dalronia.Xml.AttributeFactory EffectExtentRightAttribute;
        internal readonly Dalronia.Xml.AttributeFactory EffectExtentTopAttribute;
        internal readonly Dalronia.Xml.AttributeFactory EffectExtentBottomAttribute;
        internal readonly Dalronia.Xml.AttributeFactory n60BB;
        internal readonly Dalronia.Xml.AttributeFactory RelativeHeightAttribute;
        internal readonly Dalronia.Xml.AttributeFactory BehindDocumentAttribute;
        internal readonly Dalronia.Xml.AttributeFactory WrapTextAttribute;
        internal readonly Dalronia.Xml.AttributeFactory n60E6;
        internal readonly Dalronia.Xml.AttributeFactory n6117;
        internal readonly Dalronia.Xml.AttributeFactory Id;
        /// <summary>
        /// These font attribute fields are separate from FontAscii and the other Font fields above;
        /// matching under one set does not imply matching under the other.
        /// </summary>
        internal readonly Dalronia.Xml.AttributeFactory Ascii;
        internal readonly Dalronia.Xml.AttributeFactory HAnsi;
        internal readonly Dalronia.Xml.AttributeFactory EastAsia;
        internal readonly Dalronia.Xml.AttributeFactory Cs;
        internal readonly Dalronia.Xml.AttributeFactory StoreItemId;
        internal readonly Dalronia.Xml.AttributeFactory XPath;
        internal readonly Dalronia.Xml.AttributeFactory PrefixMappings;
        internal readonly Dalronia.Xml.AttributeFactory Embed;
        internal readonly Dalronia.Xml.AttributeFactory SkipName;
        internal readonly Dalronia.Xml.AttributeFactory GroupAttribute;
        internal readonly Dalronia.Xml.AttributeFactory FieldCharTypeAttribute;
        internal readonly Dalronia.Xml.AttributeFactory FieldInstructionAttribute;
        internal readonly Dalronia.Xml.AttributeFactory InlineImageKeyAttribute;
        /// <summary>
        /// StyleKey is its own field, distinct from StyleId and StyleName.
        /// </summary>
        internal readonly Dalronia.Xml.AttributeFactory StyleKey;
        // The default section properties SectionFormatter.EnsureSpacingRun builds (older twin BorderResolver.cs:720-750 names them:
        // SectionProperties, PageSize, Width, Height, PageMargins, MarginTop/Right/Bottom/Left, HeaderDistance, FooterDistance, Gutter,
        // Columns, ColumnSpace, DocumentGrid, LinePitch); where a named field holds the same name (ReportFormatter reads pgSz/pgMar/cols by
        // WidthAttribute/HeightAttribute, Top/Right/Bottom/LeftAttribute, HeaderAttribute, ColumnsName/SpaceAttribute) the code is joined to it.
        internal Dalronia.Xml.QualifiedName SectionPropertiesElement { get { return SectionPropertiesName; } }
        /// <summary>
        /// PageSizeElement, PageMarginsElement, GutterAttribute, DocumentGridElement and
        /// LinePitchAttribute are fields of their own rather than aliases. Each holds whatever the
        /// constructor gives it, independent of any other name here, and stays null if it is not
        /// assigned.
        /// </summary>
        internal readonly Dalronia.Xml.QualifiedName PageSizeElement;
        /// <summary>
        /// Each alias getter reads its field on every call and stores nothing. Because the field is
        /// readonly, the result after construction is always the same reference: for any instance,
        /// PageWidthAttribute and WidthAttribute are reference-equal, or both null.
        /// </summary>
        internal Dalronia.Xml.AttributeFactory PageWidthAttribute { get { return WidthAttribute; } }
        internal Dalronia.Xml.AttributeFactory PageHeightAttribute { get { return HeightAttribute; } }
        internal readonly Dalronia.Xml.QualifiedName PageMarginsElement;
        internal Dalronia.Xml.AttributeFactory MarginTopAttribute { get { return TopAttribute; } }
        internal Dalronia.Xml.AttributeFactory MarginRightAttribute { get { return RightAttribute; } }
        internal Dalronia.Xml.AttributeFactory MarginBottomAttribute { get { return BottomAttribute; } }
        /// <summary>
        /// The four margin getters map Top, Right, Bottom and Left one to one; swapping any pair
        /// would put margins on the wrong side with no error raised.
        /// </summary>
        internal Dalronia.Xml.AttributeFactory MarginLeftAttribute { get { return LeftAttribute; } }
        internal Dalronia.Xml.AttributeFactory HeaderDistanceAttribute { get { return HeaderAttribute; } }
        internal Dalronia.Xml.AttributeFactory FooterDistanceAttribute { get { return FooterAttribute; } }
        internal readonly Dalronia.Xml.AttributeFactory GutterAttribute;
        internal Dalronia.Xml.QualifiedName ColumnsElement { get { return ColumnsName; } }
        /// <summary>
        /// Because this alias shares SpaceAttribute, changing which factory SpaceAttribute holds
        /// also changes the column-space attribute name.
        /// </summary>
        internal Dalronia.Xml.AttributeFactory ColumnSpaceAttribute { get { return SpaceAttribute; } }
        internal readonly Dalronia.Xml.QualifiedName DocumentGridElement;
        internal readonly Dalronia.Xml.AttributeFactory LinePitchAttribute;
        // The names SectionFormatter.3/.6/.7 build generated nodes with (field/checkbox content, the empty-row filler, the synthetic table row and cell).
        internal readonly Dalronia.Xml.AttributeFactory CheckboxValue;
        internal readonly Dalronia.Xml.QualifiedName FieldContent;
        internal readonly Dalronia.Xml.QualifiedName TextContent;
        internal readonly Dalronia.Xml.AttributeFactory Filler;
        internal readonly Dalronia.Xml.AttributeFactory SpanAttribute;
        internal readonly Dalronia.Xml.QualifiedName ContentName;
        /// <summary>
        /// These eight names are readonly like the rest, so the names used for generated nodes are
        /// fixed once construction finishes.
        /// </summary>
        internal readonly Dalronia.Xml.QualifiedName RowName;
        internal readonly Dalronia.Xml.AttributeFactory OrderAttribute;

        /// <summary>
        /// Builds a new sixteen-element array on every call. Callers may reorder or overwrite its
        /// entries without touching the fields, but every call allocates, so a loop that reads it
        /// repeatedly should copy it into a local once.
        /// </summary>
        public TextRunContainer[] Components
        {
            get
            {
                // The array length is always sixteen, and entry i is the field numbered i + 1; for
                // example, index 3 holds Component04. An unassigned field appears as a null entry
                // rather than being skipped.
                return (new TextRunContainer[]
				{this.Component01, this.Component02, this.Component03, this.Component04, this.Component05, this.Component06, this.Component07, this.Component08, this.Component09, this.Component10, this.Component11, this.Component12, this.Component13, this.Component14, this.Component15, this.Component16});
            }
        }

        /// <summary>
        /// Returns the current marker reference on each call and has no setter, so outside
        /// ComponentGroup the tag can be read but not replaced.
        /// </summary>
        public Tag Marker
        {
            get
            {
                return marker;
            }
        }
    }
}
