/*
 * Builds one lookup table of CSS and formatting property definitions for a given NameTable. The
 * constructor creates a definition object for each property name and stores it in a readonly field
 * for direct, typed access. It also registers that same object in a hash-keyed store that is
 * exposed through Entries. Each name becomes a Tag through NameTable.GetTag, which is called with
 * the property string and a fixed integer. Shorthand definitions are created only after the
 * longhand definitions they depend on, and they receive those fields either directly or through
 * the table itself.
 */
using Dalronia.Collections;

namespace Dalronia.Xml.Formatting
{
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	/// <summary>
	/// All state is set up inside the constructor, and the class writes to the store only through
	/// the private Add method. A maintainer adding a property must therefore add a readonly field
	/// and an Add call in the constructor. If the new property is a shorthand, that Add call must
	/// come after the Add calls for the parts it uses.
	/// </summary>
	class PropertyTable {
		/// <summary>
		/// The constructor fills this store, which maps an integer hash to each definition. It is
		/// readonly, so the store instance itself never changes after construction, although its
		/// contents can still change through the store's own methods.
		/// </summary>
		readonly HashedStore<INode> entries;
		/// <summary>
		/// Returns the store instance itself rather than a copy, so anything a caller adds to or
		/// removes from it through HashedStore's methods changes what every other user of this
		/// table sees.
		/// </summary>
		public HashedStore<INode> Entries { get { return entries; } }
		/// <summary>
		/// Adds one definition to the store. Because the method is private, only this class can
		/// register definitions. Every call shown passes a freshly constructed object, so the node
		/// argument is never null here. A null argument would throw a NullReferenceException at the
		/// GetHashCode call before the store is touched.
		/// </summary>
		private void Add(INode node) {
			// The key is whatever GetHashCode returns for the node at the moment it is added. Code
			// that finds a definition in Entries relies on getting the same integer, so changing
			// GetHashCode in a definition type changes which entry a lookup reaches.
			entries.Add(node.GetHashCode(), node);
		}
		/// <summary>
		/// Each readonly field below can only be assigned in the constructor. Each one is assigned
		/// inside an Add call, so the field and its store entry refer to the same object. A field
		/// keeps its default null until its own Add line runs.
		/// </summary>
		public readonly Attributes.AttributeDefinition Float;
		public readonly Attributes.AttributeDefinition Azimuth;
		public readonly Attributes.AttributeDefinition DominantBaseline;
		/// <summary>
		/// Declared with its concrete type instead of the shared base type, so callers reading
		/// AlignmentBaseline get the more specific members without a cast.
		/// </summary>
		public readonly Attributes.AlignmentBaselineProperty AlignmentBaseline;
		public readonly Attributes.AttributeDefinition AlignmentAdjust;
		/// <summary>
		/// This field also has its concrete type. The constructor assigns it an instance of that
		/// same type for the baseline-shift tag.
		/// </summary>
		public readonly Attributes.BaselineShiftProperty BaselineShift;
		/// <summary>
		/// Typed as VerticalAlignProperty, and the constructor assigns it a VerticalAlignProperty
		/// for the vertical-align tag.
		/// </summary>
		public readonly Attributes.VerticalAlignProperty VerticalAlign;
		/// <summary>
		/// The constructor assigns this BackgroundShorthandProperty only after every other
		/// background field has been set, and passes it the table itself.
		/// </summary>
		public readonly Attributes.AttributeDefinition Background;
		public readonly Attributes.AttributeDefinition BackgroundAttachment;
		public readonly Attributes.AttributeDefinition BackgroundBreak;
		public readonly Attributes.AttributeDefinition BackgroundClip;
		public readonly Attributes.AttributeDefinition BackgroundColor;
		public readonly Attributes.AttributeDefinition BackgroundImage;
		public readonly Attributes.AttributeDefinition BackgroundOrigin;
		public readonly Attributes.AttributeDefinition BackgroundPosition;
		public readonly Attributes.AttributeDefinition BackgroundPositionHorizontal;
		public readonly Attributes.AttributeDefinition BackgroundPositionVertical;
		public readonly Attributes.AttributeDefinition BackgroundRepeat;
		public readonly Attributes.AttributeDefinition BackgroundSize;
		public readonly Attributes.AttributeDefinition BlockProgression;
		/// <summary>
		/// The constructor assigns this field the definition for the border-before tag. The
		/// definition for the plain border tag is stored in BorderShorthand.
		/// </summary>
		public readonly Attributes.AttributeDefinition Border;
		public readonly Attributes.AttributeDefinition BorderBeforeColor;
		public readonly Attributes.AttributeDefinition BorderBeforeStyle;
		public readonly Attributes.AttributeDefinition BorderBeforeWidth;
		/// <summary>
		/// Built with the same class as BorderBeforeWidth, but registered under the
		/// border-before-width.length tag.
		/// </summary>
		public readonly Attributes.AttributeDefinition BorderBeforeWidthLength;
		/// <summary>
		/// Holds a ConditionalityProperty that uses the border default options. The other three
		/// border sides have matching fields, and all four are built the same way.
		/// </summary>
		public readonly Attributes.AttributeDefinition BorderBeforeWidthConditionality;
		public readonly Attributes.AttributeDefinition BorderAfter;
		public readonly Attributes.AttributeDefinition BorderAfterColor;
		public readonly Attributes.AttributeDefinition BorderAfterStyle;
		public readonly Attributes.AttributeDefinition BorderAfterWidth;
		public readonly Attributes.AttributeDefinition BorderAfterWidthLength;
		public readonly Attributes.AttributeDefinition BorderAfterWidthConditionality;
		public readonly Attributes.AttributeDefinition BorderStart;
		public readonly Attributes.AttributeDefinition BorderStartColor;
		public readonly Attributes.AttributeDefinition BorderStartStyle;
		public readonly Attributes.AttributeDefinition BorderStartWidth;
		public readonly Attributes.AttributeDefinition BorderStartWidthLength;
		public readonly Attributes.AttributeDefinition BorderStartWidthConditionality;
		public readonly Attributes.AttributeDefinition BorderEnd;
		public readonly Attributes.AttributeDefinition BorderEndColor;
		public readonly Attributes.AttributeDefinition BorderEndStyle;
		public readonly Attributes.AttributeDefinition BorderEndWidth;
		public readonly Attributes.AttributeDefinition BorderEndWidthLength;
		public readonly Attributes.AttributeDefinition BorderEndWidthConditionality;
		/// <summary>
		/// Holds the definition for the plain border tag. Its Add call comes after those of every
		/// side, color, style and width field, so all of those are already set when it receives the
		/// table.
		/// </summary>
		public readonly Attributes.AttributeDefinition BorderShorthand;
		public readonly Attributes.AttributeDefinition BorderBottom;
		public readonly Attributes.AttributeDefinition BorderBottomColor;
		public readonly Attributes.AttributeDefinition BorderBottomStyle;
		public readonly Attributes.AttributeDefinition BorderBottomWidth;
		/// <summary>
		/// Built as a BorderSideProperty that receives the table, the same class used for each
		/// individual side, under the border-break tag.
		/// </summary>
		public readonly Attributes.AttributeDefinition BorderBreak;
		public readonly Attributes.AttributeDefinition BorderCollapse;
		public readonly Attributes.AttributeDefinition BorderColor;
		public readonly Attributes.AttributeDefinition BorderImage;
		public readonly Attributes.AttributeDefinition BorderLeft;
		public readonly Attributes.AttributeDefinition BorderLeftColor;
		public readonly Attributes.AttributeDefinition BorderLeftStyle;
		public readonly Attributes.AttributeDefinition BorderLeftWidth;
		/// <summary>
		/// Unlike the border shorthands, this definition is built without a reference to the table.
		/// </summary>
		public readonly Attributes.AttributeDefinition BorderRadius;
		public readonly Attributes.AttributeDefinition BorderRight;
		public readonly Attributes.AttributeDefinition BorderRightColor;
		public readonly Attributes.AttributeDefinition BorderRightStyle;
		public readonly Attributes.AttributeDefinition BorderRightWidth;
		public readonly Attributes.AttributeDefinition BorderSpacing;
		public readonly Attributes.AttributeDefinition BorderStyle;
		public readonly Attributes.AttributeDefinition BorderTop;
		public readonly Attributes.AttributeDefinition BorderTopColor;
		public readonly Attributes.AttributeDefinition BorderTopStyle;
		public readonly Attributes.AttributeDefinition BorderTopWidth;
		public readonly Attributes.AttributeDefinition BorderWidth;
		public readonly Attributes.AttributeDefinition Bottom;
		public readonly Attributes.AttributeDefinition BoxHeight;
		public readonly Attributes.AttributeDefinition BoxShadow;
		public readonly Attributes.AttributeDefinition BoxSizing;
		public readonly Attributes.AttributeDefinition BoxWidth;
		public readonly Attributes.AttributeDefinition CaptionSide;
		public readonly Attributes.AttributeDefinition Clear;
		public readonly Attributes.AttributeDefinition ClearAfter;
		public readonly Attributes.AttributeDefinition Clip;
		/// <summary>
		/// This is the lowercase field for the color tag. The Fill, Stroke and StopColor
		/// constructors read it, so its Add call must stay above theirs.
		/// </summary>
		public readonly Attributes.AttributeDefinition color;
		public readonly Attributes.AttributeDefinition ColorProfile;
		public readonly Attributes.AttributeDefinition ColumnBreakAfter;
		public readonly Attributes.AttributeDefinition ColumnBreakBefore;
		public readonly Attributes.AttributeDefinition ColumnBreakInside;
		public readonly Attributes.AttributeDefinition ColumnCount;
		public readonly Attributes.AttributeDefinition ColumnGap;
		public readonly Attributes.AttributeDefinition ColumnRule;
		public readonly Attributes.AttributeDefinition ColumnRuleColor;
		public readonly Attributes.AttributeDefinition ColumnRuleStyle;
		public readonly Attributes.AttributeDefinition ColumnRuleWidth;
		public readonly Attributes.AttributeDefinition ColumnWidth;
		public readonly Attributes.AttributeDefinition Columns;
		public readonly Attributes.AttributeDefinition Content;
		public readonly Attributes.AttributeDefinition CounterIncrement;
		public readonly Attributes.AttributeDefinition CounterReset;
		public readonly Attributes.AttributeDefinition Crop;
		public readonly Attributes.AttributeDefinition Cue;
		public readonly Attributes.AttributeDefinition CueAfter;
		public readonly Attributes.AttributeDefinition CueBefore;
		public readonly Attributes.AttributeDefinition Cursor;
		public readonly Attributes.AttributeDefinition Direction;
		public readonly Attributes.AttributeDefinition Display;
		public readonly Attributes.AttributeDefinition DisplayModel;
		public readonly Attributes.AttributeDefinition DisplayRole;
		public readonly Attributes.AttributeDefinition Elevation;
		public readonly Attributes.AttributeDefinition EmptyCells;
		public readonly Attributes.AttributeDefinition Fill;
		public readonly Attributes.AttributeDefinition FillOpacity;
		public readonly Attributes.AttributeDefinition FillRule;
		public readonly Attributes.AttributeDefinition Filter;
		public readonly Attributes.AttributeDefinition Fit;
		public readonly Attributes.AttributeDefinition FitPosition;
		public readonly Attributes.AttributeDefinition FloatDisplace;
		public readonly Attributes.AttributeDefinition Flip;
		public readonly Attributes.AttributeDefinition Font;
		public readonly Attributes.AttributeDefinition FontEffect;
		public readonly Attributes.AttributeDefinition FontEmphasize;
		public readonly Attributes.AttributeDefinition FontEmphasizePosition;
		public readonly Attributes.AttributeDefinition FontEmphasizeStyle;
		/// <summary>
		/// This field and the other typed font fields up to FontWeight are passed directly into the
		/// Font shorthand's constructor. Their declared types are the concrete classes the
		/// constructor creates for them.
		/// </summary>
		public readonly Attributes.FontFaceAttribute FontFamily;
		public readonly Attributes.FontSizeAttribute FontSize;
		public readonly Attributes.AttributeDefinition FontSizeAdjust;
		public readonly Attributes.AttributeDefinition FontSmooth;
		public readonly Attributes.AttributeDefinition FontStretch;
		/// <summary>
		/// FontStyle is the first of the five font fields handed to the Font shorthand, in the
		/// order style, variant, weight, size, family.
		/// </summary>
		public readonly Attributes.FontStyleAttribute FontStyle;
		public readonly Attributes.FontVariantProperty FontVariant;
		public readonly Attributes.FontWeightAttribute FontWeight;
		public readonly Attributes.AttributeDefinition GlyphOrientationHorizontal;
		public readonly Attributes.AttributeDefinition GlyphOrientationVertical;
		public readonly Attributes.AttributeDefinition HangingPunctuation;
		public readonly Attributes.AttributeDefinition Height;
		public readonly Attributes.AttributeDefinition ImageOrientation;
		public readonly Attributes.AttributeDefinition IndentEdgeReset;
		public readonly Attributes.AttributeDefinition Kerning;
		public readonly Attributes.AttributeDefinition Left;
		public readonly Attributes.AttributeDefinition LetterSpacing;
		public readonly Attributes.AttributeDefinition LineHeight;
		public readonly Attributes.AttributeDefinition ListStyle;
		/// <summary>
		/// This field and ListStylePosition and ListStyleType keep their concrete types. The
		/// ListStyle constructor receives all three as arguments, in the order type, position,
		/// image.
		/// </summary>
		public readonly Attributes.ListStyleImageProperty ListStyleImage;
		public readonly Attributes.ListStylePositionProperty ListStylePosition;
		public readonly Attributes.ListStyleTypeProperty ListStyleType;
		/// <summary>
		/// The Margin shorthand receives the table, and its Add call comes after every margin side,
		/// including the two default margin fields.
		/// </summary>
		public readonly Attributes.AttributeDefinition Margin;
		public readonly Attributes.AttributeDefinition MarginLeft;
		public readonly Attributes.AttributeDefinition MarginRight;
		/// <summary>
		/// DefaultMarginTop and DefaultMarginBottom use the same MarginSideProperty class as the
		/// plain margin sides, under their own default-margin tags.
		/// </summary>
		public readonly Attributes.AttributeDefinition DefaultMarginTop;
		public readonly Attributes.AttributeDefinition MarginTop;
		public readonly Attributes.AttributeDefinition DefaultMarginBottom;
		public readonly Attributes.AttributeDefinition MarginBottom;
		public readonly Attributes.AttributeDefinition StartIndent;
		public readonly Attributes.AttributeDefinition EndIndent;
		/// <summary>
		/// Each of the four space groups (before, after, start, end) has six fields: the base and
		/// its three bounds are AttributeReader instances, precedence is a PrecedenceProperty, and
		/// conditionality is a ConditionalityProperty.
		/// </summary>
		public readonly Attributes.AttributeDefinition SpaceBefore;
		public readonly Attributes.AttributeDefinition SpaceBeforeMinimum;
		public readonly Attributes.AttributeDefinition SpaceBeforeOptimum;
		public readonly Attributes.AttributeDefinition SpaceBeforeMaximum;
		public readonly Attributes.AttributeDefinition SpaceBeforePrecedence;
		public readonly Attributes.AttributeDefinition SpaceBeforeConditionality;
		public readonly Attributes.AttributeDefinition SpaceAfter;
		public readonly Attributes.AttributeDefinition SpaceAfterMinimum;
		public readonly Attributes.AttributeDefinition SpaceAfterOptimum;
		public readonly Attributes.AttributeDefinition SpaceAfterMaximum;
		public readonly Attributes.AttributeDefinition SpaceAfterPrecedence;
		public readonly Attributes.AttributeDefinition SpaceAfterConditionality;
		public readonly Attributes.AttributeDefinition SpaceStart;
		public readonly Attributes.AttributeDefinition SpaceStartMinimum;
		public readonly Attributes.AttributeDefinition SpaceStartOptimum;
		public readonly Attributes.AttributeDefinition SpaceStartMaximum;
		public readonly Attributes.AttributeDefinition SpaceStartPrecedence;
		public readonly Attributes.AttributeDefinition SpaceStartConditionality;
		public readonly Attributes.AttributeDefinition SpaceEnd;
		public readonly Attributes.AttributeDefinition SpaceEndMinimum;
		public readonly Attributes.AttributeDefinition SpaceEndOptimum;
		public readonly Attributes.AttributeDefinition SpaceEndMaximum;
		public readonly Attributes.AttributeDefinition SpaceEndPrecedence;
		public readonly Attributes.AttributeDefinition SpaceEndConditionality;
		public readonly Attributes.AttributeDefinition MarkerEnd;
		public readonly Attributes.AttributeDefinition MarkerStart;
		public readonly Attributes.AttributeDefinition Marquee;
		public readonly Attributes.AttributeDefinition MarqueeDirection;
		public readonly Attributes.AttributeDefinition MarqueeRepetition;
		public readonly Attributes.AttributeDefinition MarqueeSpeed;
		public readonly Attributes.AttributeDefinition MarqueeStyle;
		public readonly Attributes.AttributeDefinition MaxHeight;
		public readonly Attributes.AttributeDefinition MaxWidth;
		public readonly Attributes.AttributeDefinition MinHeight;
		public readonly Attributes.AttributeDefinition MinWidth;
		/// <summary>
		/// MsoLayoutFlowAlt and LayoutFlow are both LayoutFlowProperty instances and differ only in
		/// the tag they are built with.
		/// </summary>
		public readonly Attributes.AttributeDefinition MsoLayoutFlowAlt;
		public readonly Attributes.AttributeDefinition LayoutFlow;
		public readonly Attributes.AttributeDefinition MsoTopPercent;
		public readonly Attributes.AttributeDefinition MsoLeftPercent;
		public readonly Attributes.AttributeDefinition MsoPositionHorizontalRelative;
		public readonly Attributes.AttributeDefinition MsoPositionVerticalRelative;
		public readonly Attributes.AttributeDefinition MsoPositionHorizontal;
		public readonly Attributes.AttributeDefinition MsoPositionVertical;
		public readonly Attributes.AttributeDefinition MsoWrapDistanceTop;
		public readonly Attributes.AttributeDefinition MsoWrapDistanceLeft;
		public readonly Attributes.AttributeDefinition MsoWrapDistanceRight;
		public readonly Attributes.AttributeDefinition MsoWrapDistanceBottom;
		public readonly Attributes.AttributeDefinition Opacity;
		public readonly Attributes.AttributeDefinition Orphans;
		public readonly Attributes.AttributeDefinition Outline;
		public readonly Attributes.AttributeDefinition OutlineColor;
		public readonly Attributes.AttributeDefinition OutlineStyle;
		public readonly Attributes.AttributeDefinition OutlineWidth;
		public readonly Attributes.AttributeDefinition Overflow;
		public readonly Attributes.AttributeDefinition OverflowClip;
		public readonly Attributes.AttributeDefinition OverflowX;
		public readonly Attributes.AttributeDefinition OverflowY;
		public readonly Attributes.AttributeDefinition Padding;
		public readonly Attributes.AttributeDefinition PaddingBottom;
		public readonly Attributes.AttributeDefinition PaddingLeft;
		public readonly Attributes.AttributeDefinition PaddingRight;
		public readonly Attributes.AttributeDefinition PaddingTop;
		/// <summary>
		/// Each padding field for before, after, start and end, including the .length and
		/// .conditionality fields, is built as a PaddingSideProperty. The border conditionality
		/// fields, by contrast, use ConditionalityProperty.
		/// </summary>
		public readonly Attributes.AttributeDefinition PaddingBefore;
		public readonly Attributes.AttributeDefinition PaddingBeforeLength;
		public readonly Attributes.AttributeDefinition PaddingBeforeConditionality;
		public readonly Attributes.AttributeDefinition PaddingAfter;
		public readonly Attributes.AttributeDefinition PaddingAfterLength;
		public readonly Attributes.AttributeDefinition PaddingAfterConditionality;
		public readonly Attributes.AttributeDefinition PaddingStart;
		public readonly Attributes.AttributeDefinition PaddingStartLength;
		public readonly Attributes.AttributeDefinition PaddingStartConditionality;
		public readonly Attributes.AttributeDefinition PaddingEnd;
		public readonly Attributes.AttributeDefinition PaddingEndLength;
		public readonly Attributes.AttributeDefinition PaddingEndConditionality;
		public readonly Attributes.AttributeDefinition Page;
		public readonly Attributes.AttributeDefinition PageBreakAfter;
		public readonly Attributes.AttributeDefinition PageBreakBefore;
		public readonly Attributes.AttributeDefinition PageBreakInside;
		public readonly Attributes.AttributeDefinition Pause;
		public readonly Attributes.AttributeDefinition PauseAfter;
		public readonly Attributes.AttributeDefinition PauseBefore;
		public readonly Attributes.AttributeDefinition Pitch;
		public readonly Attributes.AttributeDefinition PitchRange;
		public readonly Attributes.AttributeDefinition PlayDuring;
		public readonly Attributes.AttributeDefinition PointerEvents;
		public readonly Attributes.AttributeDefinition Position;
		public readonly Attributes.AttributeDefinition PunctuationTrim;
		public readonly Attributes.AttributeDefinition Quotes;
		public readonly Attributes.AttributeDefinition RenderingIntent;
		public readonly Attributes.AttributeDefinition Richness;
		public readonly Attributes.AttributeDefinition Right;
		public readonly Attributes.AttributeDefinition Rotation;
		public readonly Attributes.AttributeDefinition ShapeRendering;
		public readonly Attributes.AttributeDefinition Size;
		public readonly Attributes.AttributeDefinition Speak;
		public readonly Attributes.AttributeDefinition SpeakHeader;
		public readonly Attributes.AttributeDefinition SpeakNumeral;
		public readonly Attributes.AttributeDefinition SpeakPunctuation;
		public readonly Attributes.AttributeDefinition SpeechRate;
		public readonly Attributes.AttributeDefinition StopColor;
		public readonly Attributes.AttributeDefinition StopOpacity;
		public readonly Attributes.AttributeDefinition Stress;
		public readonly Attributes.AttributeDefinition Stroke;
		public readonly Attributes.AttributeDefinition StrokeDasharray;
		public readonly Attributes.AttributeDefinition StrokeDashoffset;
		public readonly Attributes.AttributeDefinition StrokeLinecap;
		public readonly Attributes.AttributeDefinition StrokeLinejoin;
		public readonly Attributes.AttributeDefinition StrokeOpacity;
		public readonly Attributes.AttributeDefinition StrokeMiterlimit;
		public readonly Attributes.AttributeDefinition StrokeWidth;
		public readonly Attributes.AttributeDefinition TableLayout;
		public readonly Attributes.AttributeDefinition TextAlign;
		public readonly Attributes.AttributeDefinition TextAlignLast;
		/// <summary>
		/// This field is assigned a PositionAttribute under the text-anchor tag, not a dedicated
		/// text-anchor class.
		/// </summary>
		public readonly Attributes.AttributeDefinition TextAnchor;
		public readonly Attributes.AttributeDefinition TextDecoration;
		public readonly Attributes.AttributeDefinition TextEmphasis;
		public readonly Attributes.AttributeDefinition TextIndent;
		public readonly Attributes.AttributeDefinition TextJustify;
		public readonly Attributes.AttributeDefinition TextOutline;
		public readonly Attributes.AttributeDefinition TextRendering;
		public readonly Attributes.AttributeDefinition TextShadow;
		public readonly Attributes.AttributeDefinition TextTransform;
		public readonly Attributes.AttributeDefinition TextWrap;
		public readonly Attributes.AttributeDefinition Top;
		public readonly Attributes.AttributeDefinition UnicodeBidi;
		public readonly Attributes.AttributeDefinition VTextAnchor;
		public readonly Attributes.AttributeDefinition Visibility;
		public readonly Attributes.AttributeDefinition VoiceFamily;
		public readonly Attributes.AttributeDefinition Volume;
		public readonly Attributes.AttributeDefinition WhiteSpace;
		public readonly Attributes.AttributeDefinition WhiteSpaceCollapse;
		public readonly Attributes.AttributeDefinition Widows;
		public readonly Attributes.AttributeDefinition Width;
		/// <summary>
		/// WidthReal and Width are both LengthProperty instances. In the constructor, WidthReal's
		/// Add call comes just before Width's.
		/// </summary>
		public readonly Attributes.AttributeDefinition WidthReal;
		public readonly Attributes.AttributeDefinition WordSpacing;
		public readonly Attributes.AttributeDefinition WordWrap;
		public readonly Attributes.AttributeDefinition WritingMode;
		/// <summary>
		/// ZIndex is assigned a ZIndexLevelAttribute, and its Add call is the last one in the
		/// constructor.
		/// </summary>
		public readonly Attributes.AttributeDefinition ZIndex;
		/// <summary>
		/// Builds every definition in one fixed order and registers each one as it is assigned. The
		/// names argument must not be null, because GetTag is called on it for every property.
		/// Several definitions receive `this` while the constructor is still running. If such a
		/// constructor reads fields from the table, only the fields assigned above its own Add line
		/// are non-null at that point.
		/// </summary>
		public PropertyTable(NameTable names) {
			// The store must exist before the first Add call. Otherwise the first entries.Add
			// would run against a null field and throw.
			entries=new HashedStore<INode>(211);
			// This line shows the pattern used throughout: the assignment expression evaluates to
			// the new instance, so the field and the store entry share one object. GetTag receives
			// the property name string together with a fixed integer.
			Add(Float=new Attributes.FloatProperty(null, names.GetTag("float",1703)));
			// The (Tag) cast fixes which AttributeDefinition constructor overload is chosen for
			// the null first argument. The same cast appears wherever the base AttributeDefinition
			// class is built directly.
			Add(Azimuth=new Attributes.AttributeDefinition((Tag)null, names.GetTag("azimuth",291)));
			Add(DominantBaseline=new Attributes.DominantBaselineProperty(null, names.GetTag("dominant-baseline",1301)));
			Add(AlignmentBaseline=new Attributes.AlignmentBaselineProperty(null, names.GetTag("alignment-baseline",87)));
			Add(AlignmentAdjust=new Attributes.AlignmentAdjustProperty(null, names.GetTag("alignment-adjust",86)));
			Add(BaselineShift=new Attributes.BaselineShiftProperty(null, names.GetTag("baseline-shift",338)));
			Add(VerticalAlign=new Attributes.VerticalAlignProperty(null, names.GetTag("vertical-align",4629)));
			Add(BackgroundAttachment=new Attributes.BackgroundAttachmentProperty(null, names.GetTag("background-attachment",297)));
			Add(BackgroundBreak=new Attributes.BackgroundBreakProperty(null, names.GetTag("background-break",298)));
			Add(BackgroundClip=new Attributes.BackgroundClipProperty(null, names.GetTag("background-clip",299)));
			Add(BackgroundColor=new Attributes.BackgroundColorProperty(null, names.GetTag("background-color",300)));
			Add(BackgroundImage=new Attributes.BackgroundImageProperty(null, names.GetTag("background-image",301)));
			Add(BackgroundOrigin=new Attributes.BackgroundOriginProperty(null, names.GetTag("background-origin",302)));
			// The horizontal and vertical background position definitions are assigned first. The
			// BackgroundPosition definition built next receives the table and may rely on them.
			Add(BackgroundPositionHorizontal=new Attributes.BackgroundPositionHorizontalProperty(null, names.GetTag("background-position-horizontal",304)));
			Add(BackgroundPositionVertical=new Attributes.BackgroundPositionVerticalProperty(null, names.GetTag("background-position-vertical",305)));
			// Passing `this` hands the partly built table to the definition. Moving this line
			// above the two position component lines would leave those fields null for anything
			// the constructor reads during construction.
			Add(BackgroundPosition=new Attributes.BackgroundPositionProperty(null, names.GetTag("background-position",303),this));
			Add(BackgroundRepeat=new Attributes.BackgroundRepeatProperty(null, names.GetTag("background-repeat",306)));
			Add(BackgroundSize=new Attributes.BackgroundSizeProperty(null, names.GetTag("background-size",307)));
			// Every background longhand above, including BackgroundPosition, has already been
			// assigned when the Background shorthand receives the table. A new background longhand
			// should be added above this line.
			Add(Background=new Attributes.BackgroundShorthandProperty(null, names.GetTag("background",296),this));
			Add(BlockProgression=new Attributes.AttributeDefinition((Tag)null, names.GetTag("block-progression",415)));
			// Each physical side is built in three steps, color then style then width, and only
			// then the side shorthand that receives the table. Left, bottom, right and top all
			// follow this order.
			Add(BorderLeftColor=new Attributes.BorderColorSideProperty(null, names.GetTag("border-left-color",479)));
			Add(BorderLeftStyle=new Attributes.BorderStyleSideProperty(null, names.GetTag("border-left-style",480)));
			Add(BorderLeftWidth=new Attributes.BorderWidthSideProperty(null, names.GetTag("border-left-width",481)));
			// BorderLeft is created after BorderLeftColor, BorderLeftStyle and BorderLeftWidth, so
			// all three are already set if its constructor reads them through the table.
			Add(BorderLeft=new Attributes.BorderSideProperty(null, names.GetTag("border-left",478),this));
			Add(BorderBottomColor=new Attributes.BorderColorSideProperty(null, names.GetTag("border-bottom-color",464)));
			Add(BorderBottomStyle=new Attributes.BorderStyleSideProperty(null, names.GetTag("border-bottom-style",465)));
			Add(BorderBottomWidth=new Attributes.BorderWidthSideProperty(null, names.GetTag("border-bottom-width",466)));
			Add(BorderBottom=new Attributes.BorderSideProperty(null, names.GetTag("border-bottom",463),this));
			Add(BorderRightColor=new Attributes.BorderColorSideProperty(null, names.GetTag("border-right-color",484)));
			Add(BorderRightStyle=new Attributes.BorderStyleSideProperty(null, names.GetTag("border-right-style",485)));
			Add(BorderRightWidth=new Attributes.BorderWidthSideProperty(null, names.GetTag("border-right-width",486)));
			Add(BorderRight=new Attributes.BorderSideProperty(null, names.GetTag("border-right",483),this));
			Add(BorderTopColor=new Attributes.BorderColorSideProperty(null, names.GetTag("border-top-color",500)));
			Add(BorderTopStyle=new Attributes.BorderStyleSideProperty(null, names.GetTag("border-top-style",501)));
			Add(BorderTopWidth=new Attributes.BorderWidthSideProperty(null, names.GetTag("border-top-width",502)));
			Add(BorderTop=new Attributes.BorderSideProperty(null, names.GetTag("border-top",499),this));
			// Each writing-mode-relative side (before, after, start, end) adds a .length width and
			// a .conditionality entry to the color, style and width entries used by the physical
			// sides.
			Add(BorderBeforeColor=new Attributes.BorderColorSideProperty(null, names.GetTag("border-before-color",457)));
			Add(BorderBeforeStyle=new Attributes.BorderStyleSideProperty(null, names.GetTag("border-before-style",459)));
			Add(BorderBeforeWidth=new Attributes.BorderWidthSideProperty(null, names.GetTag("border-before-width",460)));
			Add(BorderBeforeWidthLength=new Attributes.BorderWidthSideProperty(null, names.GetTag("border-before-width.length",462)));
			// The border conditionality entries are built with false and
			// ConditionalityOptions.BorderDefault. The space conditionality entries use the same
			// false but ConditionalityOptions.SpaceDefault.
			Add(BorderBeforeWidthConditionality=new Attributes.ConditionalityProperty(null, names.GetTag("border-before-width.conditionality",461), false, ConditionalityOptions.BorderDefault));
			// The result is stored in the field named Border, while the tag is border-before. Code
			// that wants the plain border definition should read BorderShorthand.
			Add(Border=new Attributes.BorderSideProperty(null, names.GetTag("border-before",456),this));
			Add(BorderAfterColor=new Attributes.BorderColorSideProperty(null, names.GetTag("border-after-color",450)));
			Add(BorderAfterStyle=new Attributes.BorderStyleSideProperty(null, names.GetTag("border-after-style",452)));
			Add(BorderAfterWidth=new Attributes.BorderWidthSideProperty(null, names.GetTag("border-after-width",453)));
			Add(BorderAfterWidthLength=new Attributes.BorderWidthSideProperty(null, names.GetTag("border-after-width.length",455)));
			Add(BorderAfterWidthConditionality=new Attributes.ConditionalityProperty(null, names.GetTag("border-after-width.conditionality",454), false, ConditionalityOptions.BorderDefault));
			Add(BorderAfter=new Attributes.BorderSideProperty(null, names.GetTag("border-after",449),this));
			Add(BorderStartColor=new Attributes.BorderColorSideProperty(null, names.GetTag("border-start-color",492)));
			Add(BorderStartStyle=new Attributes.BorderStyleSideProperty(null, names.GetTag("border-start-style",494)));
			Add(BorderStartWidth=new Attributes.BorderWidthSideProperty(null, names.GetTag("border-start-width",495)));
			Add(BorderStartWidthLength=new Attributes.BorderWidthSideProperty(null, names.GetTag("border-start-width.length",497)));
			Add(BorderStartWidthConditionality=new Attributes.ConditionalityProperty(null, names.GetTag("border-start-width.conditionality",496), false, ConditionalityOptions.BorderDefault));
			Add(BorderStart=new Attributes.BorderSideProperty(null, names.GetTag("border-start",491),this));
			Add(BorderEndColor=new Attributes.BorderColorSideProperty(null, names.GetTag("border-end-color",471)));
			Add(BorderEndStyle=new Attributes.BorderStyleSideProperty(null, names.GetTag("border-end-style",473)));
			Add(BorderEndWidth=new Attributes.BorderWidthSideProperty(null, names.GetTag("border-end-width",474)));
			Add(BorderEndWidthLength=new Attributes.BorderWidthSideProperty(null, names.GetTag("border-end-width.length",476)));
			Add(BorderEndWidthConditionality=new Attributes.ConditionalityProperty(null, names.GetTag("border-end-width.conditionality",475), false, ConditionalityOptions.BorderDefault));
			Add(BorderEnd=new Attributes.BorderSideProperty(null, names.GetTag("border-end",470),this));
			// BorderColor, BorderStyle and BorderWidth are created only after all eight sides'
			// color, style and width fields exist, and each of them receives the table.
			Add(BorderColor=new Attributes.BorderColorProperty(null, names.GetTag("border-color",469),this));
			Add(BorderStyle=new Attributes.BorderStyleProperty(null, names.GetTag("border-style",498),this));
			Add(BorderWidth=new Attributes.BorderWidthProperty(null, names.GetTag("border-width",503),this));
			// The plain border shorthand comes after every side shorthand and after the three
			// all-sides properties above, so all of those fields are already set when it receives
			// the table.
			Add(BorderShorthand=new Attributes.BorderSideProperty(null, names.GetTag("border",448),this));
			// BorderBreak and BorderImage both receive the table. BorderCollapse, BorderRadius and
			// BorderSpacing in this group do not.
			Add(BorderBreak=new Attributes.BorderSideProperty(null, names.GetTag("border-break",467),this));
			Add(BorderCollapse=new Attributes.BorderCollapseProperty(null, names.GetTag("border-collapse",468)));
			Add(BorderImage=new Attributes.BorderImageProperty(null, names.GetTag("border-image",477),this));
			Add(BorderRadius=new Attributes.BorderRadiusProperty(null, names.GetTag("border-radius",482)));
			Add(BorderSpacing=new Attributes.BorderSpacingProperty(null, names.GetTag("border-spacing",490)));
			// Every individual padding definition, from the four physical sides to the relative
			// sides with their .length and .conditionality parts, is assigned before the Padding
			// shorthand.
			Add(PaddingBottom=new Attributes.PaddingSideProperty(null, names.GetTag("padding-bottom",3047)));
			Add(PaddingLeft=new Attributes.PaddingSideProperty(null, names.GetTag("padding-left",3051)));
			Add(PaddingRight=new Attributes.PaddingSideProperty(null, names.GetTag("padding-right",3052)));
			Add(PaddingTop=new Attributes.PaddingSideProperty(null, names.GetTag("padding-top",3056)));
			Add(PaddingBefore=new Attributes.PaddingSideProperty(null, names.GetTag("padding-before",3044)));
			Add(PaddingBeforeLength=new Attributes.PaddingSideProperty(null, names.GetTag("padding-before.length",3046)));
			Add(PaddingBeforeConditionality=new Attributes.PaddingSideProperty(null, names.GetTag("padding-before.conditionality",3045)));
			Add(PaddingAfter=new Attributes.PaddingSideProperty(null, names.GetTag("padding-after",3041)));
			Add(PaddingAfterLength=new Attributes.PaddingSideProperty(null, names.GetTag("padding-after.length",3043)));
			Add(PaddingAfterConditionality=new Attributes.PaddingSideProperty(null, names.GetTag("padding-after.conditionality",3042)));
			Add(PaddingStart=new Attributes.PaddingSideProperty(null, names.GetTag("padding-start",3053)));
			Add(PaddingStartLength=new Attributes.PaddingSideProperty(null, names.GetTag("padding-start.length",3055)));
			Add(PaddingStartConditionality=new Attributes.PaddingSideProperty(null, names.GetTag("padding-start.conditionality",3054)));
			Add(PaddingEnd=new Attributes.PaddingSideProperty(null, names.GetTag("padding-end",3048)));
			Add(PaddingEndLength=new Attributes.PaddingSideProperty(null, names.GetTag("padding-end.length",3050)));
			Add(PaddingEndConditionality=new Attributes.PaddingSideProperty(null, names.GetTag("padding-end.conditionality",3049)));
			// Padding receives the table after all sixteen padding side fields above have been
			// set.
			Add(Padding=new Attributes.PaddingProperty(null, names.GetTag("padding",3040),this));
			Add(MarginLeft=new Attributes.MarginSideProperty(null, names.GetTag("margin-left",2517)));
			Add(MarginRight=new Attributes.MarginSideProperty(null, names.GetTag("margin-right",2518)));
			// The two default margin entries are placed among the ordinary margin sides. All six
			// come before the Margin shorthand at the end of the group.
			Add(DefaultMarginTop=new Attributes.MarginSideProperty(null, names.GetTag("default-margin-top",1131)));
			Add(MarginTop=new Attributes.MarginSideProperty(null, names.GetTag("margin-top",2519)));
			Add(DefaultMarginBottom=new Attributes.MarginSideProperty(null, names.GetTag("default-margin-bottom",1130)));
			Add(MarginBottom=new Attributes.MarginSideProperty(null, names.GetTag("margin-bottom",2516)));
			// Margin receives the table only after the four physical margin sides and both default
			// margins are assigned.
			Add(Margin=new Attributes.MarginProperty(null, names.GetTag("margin",2515),this));
			Add(StartIndent=new Attributes.IndentProperty(null, names.GetTag("start-indent",4046)));
			Add(EndIndent=new Attributes.IndentProperty(null, names.GetTag("end-indent",1441)));
			// Each space group is registered in the same order: base, minimum, optimum, maximum,
			// precedence, conditionality. The base and the three bounds share the AttributeReader
			// class.
			Add(SpaceBefore=new Attributes.AttributeReader(null, names.GetTag("space-before",3963)));
			Add(SpaceBeforeMinimum=new Attributes.AttributeReader(null, names.GetTag("space-before.minimum",3966)));
			Add(SpaceBeforeOptimum=new Attributes.AttributeReader(null, names.GetTag("space-before.optimum",3967)));
			Add(SpaceBeforeMaximum=new Attributes.AttributeReader(null, names.GetTag("space-before.maximum",3965)));
			// Precedence is the one part of each space group built as a PrecedenceProperty.
			Add(SpaceBeforePrecedence=new Attributes.PrecedenceProperty(null, names.GetTag("space-before.precedence",3968)));
			// Built with false and ConditionalityOptions.SpaceDefault. The other three space
			// groups' conditionality entries use the same two arguments.
			Add(SpaceBeforeConditionality=new Attributes.ConditionalityProperty(null, names.GetTag("space-before.conditionality",3964), false, ConditionalityOptions.SpaceDefault));
			Add(SpaceAfter=new Attributes.AttributeReader(null, names.GetTag("space-after",3957)));
			Add(SpaceAfterMinimum=new Attributes.AttributeReader(null, names.GetTag("space-after.minimum",3960)));
			Add(SpaceAfterOptimum=new Attributes.AttributeReader(null, names.GetTag("space-after.optimum",3961)));
			Add(SpaceAfterMaximum=new Attributes.AttributeReader(null, names.GetTag("space-after.maximum",3959)));
			Add(SpaceAfterPrecedence=new Attributes.PrecedenceProperty(null, names.GetTag("space-after.precedence",3962)));
			Add(SpaceAfterConditionality=new Attributes.ConditionalityProperty(null, names.GetTag("space-after.conditionality",3958), false, ConditionalityOptions.SpaceDefault));
			Add(SpaceStart=new Attributes.AttributeReader(null, names.GetTag("space-start",3975)));
			Add(SpaceStartMinimum=new Attributes.AttributeReader(null, names.GetTag("space-start.minimum",3978)));
			Add(SpaceStartOptimum=new Attributes.AttributeReader(null, names.GetTag("space-start.optimum",3979)));
			Add(SpaceStartMaximum=new Attributes.AttributeReader(null, names.GetTag("space-start.maximum",3977)));
			Add(SpaceStartPrecedence=new Attributes.PrecedenceProperty(null, names.GetTag("space-start.precedence",3980)));
			Add(SpaceStartConditionality=new Attributes.ConditionalityProperty(null, names.GetTag("space-start.conditionality",3976), false, ConditionalityOptions.SpaceDefault));
			Add(SpaceEnd=new Attributes.AttributeReader(null, names.GetTag("space-end",3969)));
			Add(SpaceEndMinimum=new Attributes.AttributeReader(null, names.GetTag("space-end.minimum",3972)));
			Add(SpaceEndOptimum=new Attributes.AttributeReader(null, names.GetTag("space-end.optimum",3973)));
			Add(SpaceEndMaximum=new Attributes.AttributeReader(null, names.GetTag("space-end.maximum",3971)));
			Add(SpaceEndPrecedence=new Attributes.PrecedenceProperty(null, names.GetTag("space-end.precedence",3974)));
			Add(SpaceEndConditionality=new Attributes.ConditionalityProperty(null, names.GetTag("space-end.conditionality",3970), false, ConditionalityOptions.SpaceDefault));
			// Bottom, the other position offsets, box-height, box-width, the min and max sizes,
			// the wrap distances and the widths are all plain LengthProperty instances, differing
			// only in their tag.
			Add(Bottom=new Attributes.LengthProperty(null, names.GetTag("bottom",520)));
			Add(BoxHeight=new Attributes.LengthProperty(null, names.GetTag("box-height",523)));
			Add(BoxShadow=new Attributes.AttributeDefinition((Tag)null, names.GetTag("box-shadow",524)));
			Add(BoxSizing=new Attributes.BoxSizingProperty(null, names.GetTag("box-sizing",525)));
			Add(BoxWidth=new Attributes.LengthProperty(null, names.GetTag("box-width",526)));
			Add(CaptionSide=new Attributes.CaptionSideProperty(null, names.GetTag("caption-side",611)));
			Add(Clear=new Attributes.ClearProperty(null, names.GetTag("clear",715)));
			Add(ClearAfter=new Attributes.ClearAfterProperty(null, names.GetTag("clear-after",716)));
			Add(Clip=new Attributes.ClipProperty(null, names.GetTag("clip",726)));
			// The color definition is assigned here, before Fill, StopColor and Stroke, which all
			// receive this field. Moving this line below any of them would pass null to that
			// constructor.
			Add(color=new Attributes.ColorAttribute((Tag)null, names.GetTag("color",793)));
			Add(ColorProfile=new Attributes.ColorProfileProperty(null, names.GetTag("color-profile",796)));
			Add(ColumnBreakAfter=new Attributes.ColumnBreakProperty(null, names.GetTag("column-break-after",816)));
			Add(ColumnBreakBefore=new Attributes.ColumnBreakProperty(null, names.GetTag("column-break-before",817)));
			Add(ColumnBreakInside=new Attributes.ColumnBreakInsideProperty(null, names.GetTag("column-break-inside",818)));
			Add(ColumnCount=new Attributes.ColumnCountProperty(null, names.GetTag("column-count",819)));
			Add(ColumnGap=new Attributes.ColumnGapProperty(null, names.GetTag("column-gap",820)));
			Add(ColumnRule=new Attributes.AttributeDefinition((Tag)null, names.GetTag("column-rule",822)));
			Add(ColumnRuleColor=new Attributes.AttributeDefinition((Tag)null, names.GetTag("column-rule-color",823)));
			Add(ColumnRuleStyle=new Attributes.AttributeDefinition((Tag)null, names.GetTag("column-rule-style",824)));
			Add(ColumnRuleWidth=new Attributes.AttributeDefinition((Tag)null, names.GetTag("column-rule-width",825)));
			Add(ColumnWidth=new Attributes.ColumnWidthProperty(null, names.GetTag("column-width",826)));
			Add(Columns=new Attributes.ColumnsProperty(null, names.GetTag("columns",829)));
			Add(Content=new Attributes.ContentProperty(null, names.GetTag("content",900)));
			Add(CounterIncrement=new Attributes.CounterProperty(null, names.GetTag("counter-increment",936)));
			Add(CounterReset=new Attributes.CounterProperty(null, names.GetTag("counter-reset",937)));
			Add(Crop=new Attributes.AttributeDefinition((Tag)null, names.GetTag("crop",954)));
			Add(Cue=new Attributes.AttributeDefinition((Tag)null, names.GetTag("cue",993)));
			Add(CueAfter=new Attributes.AttributeDefinition((Tag)null, names.GetTag("cue-after",994)));
			Add(CueBefore=new Attributes.AttributeDefinition((Tag)null, names.GetTag("cue-before",995)));
			Add(Cursor=new Attributes.AttributeDefinition((Tag)null, names.GetTag("cursor",999)));
			Add(Direction=new Attributes.DirectionProperty(null, names.GetTag("direction",1220)));
			Add(Display=new Attributes.DisplayProperty(null, names.GetTag("display",1237)));
			Add(DisplayModel=new Attributes.DisplayModelProperty(null, names.GetTag("display-model",1239)));
			Add(DisplayRole=new Attributes.DisplayRoleProperty(null, names.GetTag("display-role",1240)));
			Add(Elevation=new Attributes.AttributeDefinition((Tag)null, names.GetTag("elevation",1411)));
			Add(EmptyCells=new Attributes.EmptyCellsProperty(null, names.GetTag("empty-cells",1428)));
			// Fill is given its own new ColorValueAttribute built from the black entry of
			// NamedColors.ByName and the string black, plus the color definition assigned earlier.
			Add(Fill=new Attributes.PaintProperty(null, names.GetTag("fill",1591), new Attributes.ColorValueAttribute(NamedColors.ByName["black"],"black"),color));
			// FillOpacity, StopOpacity, StrokeOpacity, Opacity and the two percent entries are all
			// NumberProperty instances.
			Add(FillOpacity=new Attributes.NumberProperty(null, names.GetTag("fill-opacity",1592)));
			Add(FillRule=new Attributes.FillRuleProperty(null, names.GetTag("fill-rule",1593)));
			Add(Filter=new Attributes.AttributeDefinition((Tag)null, names.GetTag("filter",1607)));
			Add(Fit=new Attributes.FitProperty(null, names.GetTag("fit",1635)));
			Add(FitPosition=new Attributes.FitPositionProperty(null, names.GetTag("fit-position",1636)));
			Add(FloatDisplace=new Attributes.FloatDisplaceProperty(null, names.GetTag("float-displace",1654)));
			Add(Flip=new Attributes.FlipProperty(null, names.GetTag("flip",1651)));
			Add(FontEffect=new Attributes.FontEffectProperty(null, names.GetTag("font-effect",1694)));
			Add(FontEmphasize=new Attributes.FontEmphasizeProperty(null, names.GetTag("font-emphasize",1695)));
			Add(FontEmphasizePosition=new Attributes.FontEmphasizePositionProperty(null, names.GetTag("font-emphasize-position",1696)));
			Add(FontEmphasizeStyle=new Attributes.FontEmphasizeStyleProperty(null, names.GetTag("font-emphasize-style",1697)));
			// FontFamily, FontSize, FontStyle and FontWeight use the (Tag) null cast to pick their
			// constructor overload. FontVariant and the other font definitions pass null without
			// it.
			Add(FontFamily=new Attributes.FontFaceAttribute((Tag)null, names.GetTag("font-family",1704)));
			Add(FontSize=new Attributes.FontSizeAttribute((Tag)null, names.GetTag("font-size",1707)));
			Add(FontSizeAdjust=new Attributes.FontSizeAdjustProperty(null, names.GetTag("font-size-adjust",1708)));
			Add(FontSmooth=new Attributes.FontSmoothProperty(null, names.GetTag("font-smooth",1709)));
			Add(FontStretch=new Attributes.FontStretchProperty(null, names.GetTag("font-stretch",1710)));
			Add(FontStyle=new Attributes.FontStyleAttribute((Tag)null, names.GetTag("font-style",1711)));
			Add(FontVariant=new Attributes.FontVariantProperty(null, names.GetTag("font-variant",1712)));
			Add(FontWeight=new Attributes.FontWeightAttribute((Tag)null, names.GetTag("font-weight",1713)));
			// Font takes the five font fields directly rather than the table. They are all
			// assigned on the lines above, so none of them is null here.
			Add(Font=new Attributes.FontShorthandProperty(null, names.GetTag("font",1693), FontStyle,FontVariant,FontWeight,FontSize,FontFamily));
			Add(GlyphOrientationHorizontal=new Attributes.GlyphOrientationHorizontalProperty(null, names.GetTag("glyph-orientation-horizontal",1824)));
			Add(GlyphOrientationVertical=new Attributes.GlyphOrientationVerticalProperty(null, names.GetTag("glyph-orientation-vertical",1825)));
			Add(HangingPunctuation=new Attributes.HangingPunctuationProperty(null, names.GetTag("hanging-punctuation",1906)));
			Add(Height=new Attributes.LengthProperty(null, names.GetTag("height",1935)));
			Add(ImageOrientation=new Attributes.ImageOrientationProperty(null, names.GetTag("image-orientation",2074)));
			Add(IndentEdgeReset=new Attributes.IndentEdgeResetProperty(null, names.GetTag("indent-edge-reset",2099)));
			Add(Kerning=new Attributes.AttributeDefinition((Tag)null, names.GetTag("kerning",2233)));
			Add(Left=new Attributes.LengthProperty(null, names.GetTag("left",2308)));
			Add(LetterSpacing=new Attributes.LetterSpacingProperty(null, names.GetTag("letter-spacing",2326)));
			Add(LineHeight=new Attributes.LineHeightProperty(null, names.GetTag("line-height",2357)));
			// The three list style parts are assigned before the ListStyle shorthand that takes
			// them as arguments.
			Add(ListStyleImage = new Attributes.ListStyleImageProperty(null, names.GetTag("list-style-image", 2394)));
			Add(ListStylePosition = new Attributes.ListStylePositionProperty(null, names.GetTag("list-style-position", 2395)));
			Add(ListStyleType = new Attributes.ListStyleTypeProperty(null, names.GetTag("list-style-type", 2396)));
			// ListStyle receives ListStyleType, ListStylePosition and ListStyleImage in that
			// order, all three already set above.
			Add(ListStyle=new Attributes.ListStyleProperty(null,names.GetTag("list-style",2393), ListStyleType,ListStylePosition,ListStyleImage));
			Add(MarkerEnd=new Attributes.AttributeDefinition((Tag)null, names.GetTag("marker-end",2525)));
			Add(MarkerStart=new Attributes.AttributeDefinition((Tag)null, names.GetTag("marker-start",2527)));
			Add(Marquee=new Attributes.AttributeDefinition((Tag)null, names.GetTag("marquee",2534)));
			Add(MarqueeDirection=new Attributes.AttributeDefinition((Tag)null, names.GetTag("marquee-direction",2535)));
			Add(MarqueeRepetition=new Attributes.AttributeDefinition((Tag)null, names.GetTag("marquee-repetition",2536)));
			Add(MarqueeSpeed=new Attributes.AttributeDefinition((Tag)null, names.GetTag("marquee-speed",2537)));
			Add(MarqueeStyle=new Attributes.AttributeDefinition((Tag)null, names.GetTag("marquee-style",2538)));
			Add(MaxHeight=new Attributes.LengthProperty(null, names.GetTag("max-height",2566)));
			Add(MaxWidth=new Attributes.LengthProperty(null, names.GetTag("max-width",2567)));
			Add(MinHeight=new Attributes.LengthProperty(null, names.GetTag("min-height",2636)));
			Add(MinWidth=new Attributes.LengthProperty(null, names.GetTag("min-width",2637)));
			// MsoLayoutFlowAlt is registered before LayoutFlow. Both use LayoutFlowProperty and
			// differ only in the tag.
			Add(MsoLayoutFlowAlt=new Attributes.LayoutFlowProperty(null, names.GetTag("mso-layout-flow-alt",2714)));
			Add(LayoutFlow=new Attributes.LayoutFlowProperty(null, names.GetTag("layout-flow",2283)));
			Add(MsoLeftPercent=new Attributes.NumberProperty(null, names.GetTag("mso-left-percent",2715)));
			Add(MsoTopPercent=new Attributes.NumberProperty(null, names.GetTag("mso-top-percent",2717)));
			// The four mso-position entries, both plain and relative, all use MsoPositionProperty.
			Add(MsoPositionHorizontal=new Attributes.MsoPositionProperty(null, names.GetTag("mso-position-horizontal",2723)));
			Add(MsoPositionVertical=new Attributes.MsoPositionProperty(null, names.GetTag("mso-position-vertical",2725)));
			Add(MsoPositionHorizontalRelative=new Attributes.MsoPositionProperty(null, names.GetTag("mso-position-horizontal-relative",2724)));
			Add(MsoPositionVerticalRelative=new Attributes.MsoPositionProperty(null, names.GetTag("mso-position-vertical-relative",2726)));
			Add(MsoWrapDistanceTop=new Attributes.LengthProperty(null, names.GetTag("mso-wrap-distance-top",2718)));
			Add(MsoWrapDistanceLeft=new Attributes.LengthProperty(null, names.GetTag("mso-wrap-distance-left",2719)));
			Add(MsoWrapDistanceRight=new Attributes.LengthProperty(null, names.GetTag("mso-wrap-distance-right",2720)));
			Add(MsoWrapDistanceBottom=new Attributes.LengthProperty(null, names.GetTag("mso-wrap-distance-bottom",2721)));
			Add(Opacity=new Attributes.NumberProperty(null, names.GetTag("opacity",2987)));
			Add(Orphans=new Attributes.OrphansProperty(null, names.GetTag("orphans",3005)));
			Add(Outline=new Attributes.AttributeDefinition((Tag)null, names.GetTag("outline",3013)));
			Add(OutlineColor=new Attributes.AttributeDefinition((Tag)null, names.GetTag("outline-color",3014)));
			Add(OutlineStyle=new Attributes.AttributeDefinition((Tag)null, names.GetTag("outline-style",3015)));
			Add(OutlineWidth=new Attributes.AttributeDefinition((Tag)null, names.GetTag("outline-width",3016)));
			// Overflow, OverflowX and OverflowY share OverflowProperty. OverflowClip has its own
			// class.
			Add(Overflow=new Attributes.OverflowProperty(null, names.GetTag("overflow",3026)));
			Add(OverflowClip=new Attributes.OverflowClipProperty(null, names.GetTag("overflow-clip",3027)));
			Add(OverflowX=new Attributes.OverflowProperty(null, names.GetTag("overflow-x",3028)));
			Add(OverflowY=new Attributes.OverflowProperty(null, names.GetTag("overflow-y",3029)));
			Add(Page=new Attributes.PageProperty(null, names.GetTag("page",3057)));
			// PageBreakAfter and PageBreakBefore share PageBreakProperty, while PageBreakInside
			// uses PageBreakInsideProperty. The column break entries are split between two classes
			// in the same way.
			Add(PageBreakAfter=new Attributes.PageBreakProperty(null, names.GetTag("page-break-after",3059)));
			Add(PageBreakBefore=new Attributes.PageBreakProperty(null, names.GetTag("page-break-before",3060)));
			Add(PageBreakInside=new Attributes.PageBreakInsideProperty(null, names.GetTag("page-break-inside",3061)));
			Add(Pause=new Attributes.AttributeDefinition((Tag)null, names.GetTag("pause",3129)));
			Add(PauseAfter=new Attributes.AttributeDefinition((Tag)null, names.GetTag("pause-after",3130)));
			Add(PauseBefore=new Attributes.AttributeDefinition((Tag)null, names.GetTag("pause-before",3131)));
			Add(Pitch=new Attributes.AttributeDefinition((Tag)null, names.GetTag("pitch",3173)));
			Add(PitchRange=new Attributes.AttributeDefinition((Tag)null, names.GetTag("pitch-range",3174)));
			Add(PlayDuring=new Attributes.AttributeDefinition((Tag)null, names.GetTag("play-during",3200)));
			Add(PointerEvents=new Attributes.AttributeDefinition((Tag)null, names.GetTag("pointer-events",3207)));
			Add(Position=new Attributes.PositionProperty(null, names.GetTag("position",3216)));
			Add(PunctuationTrim=new Attributes.PunctuationTrimProperty(null, names.GetTag("punctuation-trim",3331)));
			Add(Quotes=new Attributes.QuotesProperty(null, names.GetTag("quotes",3352)));
			Add(RenderingIntent=new Attributes.RenderingIntentProperty(null, names.GetTag("rendering-intent",3473)));
			Add(Richness=new Attributes.AttributeDefinition((Tag)null, names.GetTag("richness",3516)));
			Add(Right=new Attributes.LengthProperty(null, names.GetTag("right",3520)));
			Add(Rotation=new Attributes.RotationProperty(null, names.GetTag("rotation",3536)));
			Add(ShapeRendering=new Attributes.AttributeDefinition((Tag)null, names.GetTag("shape-rendering",3737)));
			Add(Size=new Attributes.SizeProperty(null, names.GetTag("size",3881)));
			Add(Speak=new Attributes.AttributeDefinition((Tag)null, names.GetTag("speak",3997)));
			Add(SpeakHeader=new Attributes.AttributeDefinition((Tag)null, names.GetTag("speak-header",3998)));
			Add(SpeakNumeral=new Attributes.AttributeDefinition((Tag)null, names.GetTag("speak-numeral",3999)));
			Add(SpeakPunctuation=new Attributes.AttributeDefinition((Tag)null, names.GetTag("speak-punctuation",4000)));
			Add(SpeechRate=new Attributes.AttributeDefinition((Tag)null, names.GetTag("speech-rate",4005)));
			// StopColor receives the color definition but no default value, unlike Fill and
			// Stroke.
			Add(StopColor=new Attributes.StopColorProperty(null, names.GetTag("stop-color",4078),color));
			Add(StopOpacity=new Attributes.NumberProperty(null, names.GetTag("stop-opacity",4079)));
			Add(Stress=new Attributes.AttributeDefinition((Tag)null, names.GetTag("stress",4089)));
			// Stroke is built like Fill, with its own new black ColorValueAttribute and the same
			// color field. The two paint definitions therefore do not share a default value
			// object.
			Add(Stroke=new Attributes.PaintProperty(null, names.GetTag("stroke",4104), new Attributes.ColorValueAttribute(NamedColors.ByName["black"],"black"),color));
			Add(StrokeDasharray=new Attributes.StrokeDasharrayProperty(null, names.GetTag("stroke-dasharray",4108)));
			Add(StrokeDashoffset=new Attributes.StrokeDashoffsetProperty(null, names.GetTag("stroke-dashoffset",4109)));
			Add(StrokeLinecap=new Attributes.StrokeLinecapProperty(null, names.GetTag("stroke-linecap",4112)));
			Add(StrokeLinejoin=new Attributes.StrokeLinejoinProperty(null, names.GetTag("stroke-linejoin",4113)));
			Add(StrokeOpacity=new Attributes.NumberProperty(null, names.GetTag("stroke-opacity",4116)));
			Add(StrokeMiterlimit=new Attributes.StrokeMiterlimitProperty(null, names.GetTag("stroke-miterlimit",4115)));
			Add(StrokeWidth=new Attributes.LengthProperty(null, names.GetTag("stroke-width",4117)));
			Add(TableLayout=new Attributes.TableLayoutProperty(null, names.GetTag("table-layout",4221)));
			Add(TextAlign=new Attributes.TextAlignProperty(null, names.GetTag("text-align",4312)));
			Add(TextAlignLast=new Attributes.TextAlignLastProperty(null, names.GetTag("text-align-last",4313)));
			// TextAnchor is built from PositionAttribute, and its first argument is null without
			// the (Tag) cast.
			Add(TextAnchor=new Attributes.PositionAttribute(null, names.GetTag("text-anchor",4315)));
			Add(TextDecoration=new Attributes.TextDecorationProperty(null, names.GetTag("text-decoration",4316)));
			Add(TextEmphasis=new Attributes.TextEmphasisProperty(null, names.GetTag("text-emphasis",4318)));
			Add(TextIndent=new Attributes.TextIndentProperty(null, names.GetTag("text-indent",4319)));
			Add(TextJustify=new Attributes.TextJustifyProperty(null, names.GetTag("text-justify",4320)));
			Add(TextOutline=new Attributes.TextOutlineProperty(null, names.GetTag("text-outline",4321)));
			Add(TextRendering=new Attributes.AttributeDefinition((Tag)null, names.GetTag("text-rendering",4322)));
			Add(TextShadow=new Attributes.TextShadowProperty(null, names.GetTag("text-shadow",4323)));
			Add(TextTransform=new Attributes.TextTransformProperty(null, names.GetTag("text-transform",4324)));
			Add(TextWrap=new Attributes.TextWrapProperty(null, names.GetTag("text-wrap",4325)));
			Add(Top=new Attributes.LengthProperty(null, names.GetTag("top",4405)));
			Add(UnicodeBidi=new Attributes.UnicodeBidiProperty(null, names.GetTag("unicode-bidi",4511)));
			Add(VTextAnchor=new Attributes.VTextAnchorProperty(null, names.GetTag("v-text-anchor",4585)));
			Add(Visibility=new Attributes.VisibilityProperty(null, names.GetTag("visibility",4650)));
			Add(VoiceFamily=new Attributes.AttributeDefinition((Tag)null, names.GetTag("voice-family",4661)));
			Add(Volume=new Attributes.AttributeDefinition((Tag)null, names.GetTag("volume",4665)));
			Add(WhiteSpace=new Attributes.WhiteSpaceProperty(null, names.GetTag("white-space",4689)));
			Add(WhiteSpaceCollapse=new Attributes.WhiteSpaceCollapseProperty(null, names.GetTag("white-space-collapse",4690)));
			Add(Widows=new Attributes.WidowsProperty(null, names.GetTag("widows",4695)));
			// WidthReal is assigned just before Width, and both are LengthProperty instances with
			// different tags.
			Add(WidthReal=new Attributes.LengthProperty(null, names.GetTag("widthReal",4697)));
			Add(Width=new Attributes.LengthProperty(null, names.GetTag("width",4696)));
			// WordSpacing is built from LetterSpacingProperty, the same class as LetterSpacing,
			// under the word-spacing tag.
			Add(WordSpacing=new Attributes.LetterSpacingProperty(null, names.GetTag("word-spacing",4706)));
			Add(WordWrap=new Attributes.WordWrapProperty(null, names.GetTag("word-wrap",4712)));
			Add(WritingMode=new Attributes.WritingModeProperty(null, names.GetTag("writing-mode",4745)));
			// This is the last registration. ZIndex uses ZIndexLevelAttribute, and once this line
			// runs every field declared above holds its definition.
			Add(ZIndex=new Attributes.ZIndexLevelAttribute(null, names.GetTag("z-index",4800)));
		}
	}
}
