/*
 * Builds the attribute and element vocabulary for XSL-FO documents in one constructor. Each
 * property is created as a parser bound to a name registered in the supplied TagTable, then
 * indexed by a numeric key in AttributesByName. Properties shared with other vocabularies are not
 * constructed here; they are taken from the publisher's DocumentReader registry and indexed
 * alongside the rest. Once all parsers are indexed, an ElementBuilder is created for each FO
 * element and handed that same cache. The constructor then wires the allowed-children graph from
 * three reusable groups (block, inline and neutral), and RootElement exposes the entry of that
 * graph.
 */
using System;
using Dalronia.Collections;
using Dalronia.Publisher;
using Dalronia.Xml;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Fo;
using Dalronia.Xml.Layout.Attributes;
using Dalronia.Xml.Fo.Attributes.Wrappers;
using Dalronia.Xml.Document.Elements;
namespace Dalronia.Xml.Fo
{
	using IStyleReader = Dalronia.Xml.Css.CompoundReader;
	using TextDecorationAttribute = Dalronia.Xml.Css.Attributes.TextDecorationProperty;
	using ContentModel = Dalronia.Xml.QualifiedName;
	using BorderStyle2 = Dalronia.Xml.Layout.Attributes.BorderStyle2;
	using WhiteSpaceProperty = Dalronia.Xml.Layout.Attributes.WhiteSpaceProperty;
	using SideAttribute = Dalronia.Xml.Layout.Attributes.SideAttribute;
	using BorderCollapseAttribute = Dalronia.Xml.Layout.Attributes.BorderCollapseAttribute;
	using ClearAttribute = Dalronia.Xml.Layout.Attributes.ClearAttribute;
	using FlagAttribute = Dalronia.Xml.Layout.Attributes.FlagAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeKey = Dalronia.Xml.AttributeFactory;
	using FontVariantAttribute = Dalronia.Xml.Css.Attributes.FontVariantProperty;
	using WhiteSpaceAttribute = Dalronia.Xml.Layout.Attributes.WhiteSpaceAttribute;
	using TextAlignAttribute = Dalronia.Xml.Layout.Attributes.TextAlignAttribute;
	using RenderingIntentAttribute = Dalronia.Xml.Layout.Attributes.RenderingIntentAttribute;
	using Side = Dalronia.Xml.Layout.Attributes.Side;
	/// <summary>
	/// Holds one readonly field per FO property and per FO element, so formatting code can reach a
	/// specific parser or builder directly instead of looking it up by code. Being readonly, every
	/// field can only be assigned inside the constructor, and none is replaced afterwards. The
	/// getter-only properties between the field groups store nothing of their own; each returns one
	/// of these fields under a second name.
	/// </summary>
	public class XslFoSchema
	{
		/// <summary>
		/// Kept for the Publisher getter. The constructor also reads its DocumentReader to obtain
		/// the shared registry properties, and it attaches it to the instream-foreign-object
		/// builder, which is the only element builder given the publisher.
		/// </summary>
		private readonly DocumentPublisher publisher;
		/// <summary>
		/// Index of every property passed to Add, keyed by the local-name code plus the namespace
		/// code, or plus zero when there is no namespace. All Add calls finish before the first
		/// ElementBuilder is created, so the cache already holds every property when it is handed
		/// to the builders. Element builders themselves are never put into it.
		/// </summary>
		internal readonly Cache<AttributeKey> AttributesByName;
		/// <summary>
		/// Fields declared as CssValueParser can hold an instance of a more specific type that is
		/// assignable to it; here SourceDocument gets an ItemListAttribute and Role gets a
		/// RoleAttribute. The declared type only limits what callers can use without a cast. The
		/// registered string passed to tags.Register, not the class name, tells which property a
		/// field parses.
		/// </summary>
		internal readonly CssValueParser SourceDocument;
		internal readonly CssValueParser Role;
		internal readonly CssValueParser AbsolutePosition;
		internal readonly CssValueParser RelativePosition;
		/// <summary>
		/// The four offsets top, right, bottom and left are separate instances of the same type,
		/// AutoOrInheritProperty. They differ only in the name and code registered for each.
		/// </summary>
		internal readonly CssValueParser Top;
		internal readonly CssValueParser Right;
		internal readonly CssValueParser Bottom;
		internal readonly CssValueParser Left;
		/// <summary>
		/// The properties from Azimuth through Volume are plain CssValueParser instances with no
		/// specialised type. So are Country, Language, Script, the Cue and Pause shorthands and
		/// Lang further down.
		/// </summary>
		internal readonly CssValueParser Azimuth;
		internal readonly CssValueParser CueAfter;
		internal readonly CssValueParser CueBefore;
		internal readonly CssValueParser Elevation;
		internal readonly CssValueParser PauseAfter;
		internal readonly CssValueParser PauseBefore;
		internal readonly CssValueParser Pitch;
		internal readonly CssValueParser PitchRange;
		internal readonly CssValueParser PlayDuring;
		internal readonly CssValueParser Richness;
		internal readonly CssValueParser Speak;
		internal readonly CssValueParser SpeakHeader;
		internal readonly CssValueParser SpeakNumeral;
		internal readonly CssValueParser SpeakPunctuation;
		internal readonly CssValueParser SpeechRate;
		internal readonly CssValueParser Stress;
		internal readonly CssValueParser VoiceFamily;
		internal readonly CssValueParser Volume;
		/// <summary>
		/// Unlike most fields, the font properties are declared with their concrete types. The
		/// constructor passes FontStyle, FontVariant, FontWeight, FontSize and FontFamily, in that
		/// order, as an array to the Font shorthand, so all five must be assigned before Font is
		/// built.
		/// </summary>
		internal readonly FontFamilyAttribute FontFamily;
		internal readonly LineBreakAttribute FontSelectionStrategy;
		internal readonly Dalronia.Xml.Css.Attributes.FontSizeProperty FontSize;
		internal readonly FontStretch FontStretch;
		internal readonly FontSizeAdjustAttribute FontSizeAdjust;
		internal readonly FontStyleAttribute FontStyle;
		internal readonly FontVariantAttribute FontVariant;
		internal readonly FontWeightAttribute FontWeight;
		internal readonly CssValueParser Country;
		internal readonly CssValueParser Language;
		internal readonly CssValueParser Script;
		/// <summary>
		/// Hyphenate is built as a BooleanFlagAttribute with the arguments false and true. The push
		/// and remain character counts are two separate HyphenationCharacterCountAttribute
		/// instances.
		/// </summary>
		internal readonly CssValueParser Hyphenate;
		internal readonly CssValueParser HyphenationCharacter;
		internal readonly CssValueParser HyphenationPushCharacterCount;
		internal readonly CssValueParser HyphenationRemainCharacterCount;
		internal readonly CssValueParser DisplayAlign;
		internal readonly CssValueParser RelativeAlign;
		internal readonly CssValueParser AllowedHeightScale;
		internal readonly CssValueParser AllowedWidthScale;
		/// <summary>
		/// Each of the Minimum, Optimum and Maximum components is a WrappedAttribute that receives
		/// the matching parent field as its third constructor argument. The same
		/// parent-plus-components shape is used for inline-progression-dimension, line-height,
		/// letter-spacing, word-spacing, leader-length and border-separation.
		/// </summary>
		internal readonly CssValueParser BlockProgressionDimension;
		internal readonly CssValueParser BlockProgressionDimensionMinimum;
		internal readonly CssValueParser BlockProgressionDimensionOptimum;
		internal readonly CssValueParser BlockProgressionDimensionMaximum;
		/// <summary>
		/// The two content sizes share ScalingAttribute. Height, Width, the min and max sizes and
		/// both progression dimensions share NoneOrAutoProperty.
		/// </summary>
		internal readonly CssValueParser ContentHeight;
		internal readonly CssValueParser ContentWidth;
		internal readonly CssValueParser Height;
		internal readonly CssValueParser InlineProgressionDimension;
		internal readonly CssValueParser InlineProgressionDimensionMinimum;
		internal readonly CssValueParser InlineProgressionDimensionOptimum;
		internal readonly CssValueParser InlineProgressionDimensionMaximum;
		internal readonly CssValueParser MaxHeight;
		internal readonly CssValueParser MaxWidth;
		internal readonly CssValueParser MinHeight;
		internal readonly CssValueParser MinWidth;
		internal readonly CssValueParser Scaling;
		internal readonly CssValueParser ScalingMethod;
		internal readonly CssValueParser Width;
		internal readonly CssValueParser HyphenationKeep;
		internal readonly CssValueParser HyphenationLadderCount;
		internal readonly CssValueParser LastLineEndIndent;
		/// <summary>
		/// line-height has five components instead of three. Besides the three WrappedAttribute
		/// values it has a conditionality built as CarryoverHandling and a precedence built as
		/// PrecedenceAttribute, and each of the five is given LineHeight as its parent.
		/// letter-spacing and word-spacing repeat this five-part shape with the same three types.
		/// </summary>
		internal readonly CssValueParser LineHeight;
		internal readonly CssValueParser LineHeightMinimum;
		internal readonly CssValueParser LineHeightOptimum;
		internal readonly CssValueParser LineHeightMaximum;
		internal readonly CssValueParser LineHeightConditionality;
		internal readonly CssValueParser LineHeightPrecedence;
		internal readonly CssValueParser LineHeightShiftAdjustment;
		internal readonly CssValueParser LineStackingStrategy;
		/// <summary>
		/// LinefeedTreatment, WhiteSpaceTreatment, WhiteSpaceCollapse and WrapOption are the four
		/// fields returned by the alias properties declared after this group. The aliases therefore
		/// see whatever the constructor assigns to these fields.
		/// </summary>
		internal readonly CssValueParser LinefeedTreatment;
		internal readonly CssValueParser WhiteSpaceTreatment;
		internal readonly CssValueParser TextAlign;
		internal readonly CssValueParser TextAlignLast;
		internal readonly CssValueParser TextIndent;
		internal readonly CssValueParser WhiteSpaceCollapse;
		internal readonly CssValueParser WrapOption;

		// The white-space properties under the names of the text-style fields XslFoFormatter's handlers set
		// from them (TextStyle.StyleBuilder.ApplyTextMode sets the same four fields from white-space):
		// IsFlagged = white-space-collapse, Variant = white-space-treatment, Width = linefeed-treatment,
		// HasOutline = wrap-option.
		internal CssValueParser FlaggedMode { get { return WhiteSpaceCollapse; } }
		/// <summary>
		/// Each alias getter only returns the stored field. Reading one inside the constructor
		/// before the matching field is assigned yields null, and reading it afterwards yields the
		/// same instance that AttributesByName holds.
		/// </summary>
		internal CssValueParser AlignmentVariant { get { return WhiteSpaceTreatment; } }
		internal CssValueParser DirectionMode { get { return LinefeedTreatment; } }
		internal CssValueParser OutlineMode { get { return WrapOption; } }

		// The graphic properties under the names the FO block's image state reads them by (its gen-B twin,
		// Xml/Formatting/LayoutBox.cs, reads scaling-method for IsCollapsed, scaling for the locked aspect and
		// z-index for the drawing layer).
		internal CssValueParser Collapse { get { return ScalingMethod; } }
		internal CssValueParser Lock { get { return Scaling; } }
		/// <summary>
		/// ZIndex is declared further down the class. For a getter, declaration order does not
		/// matter; the value is set once the constructor has assigned ZIndex.
		/// </summary>
		internal CssValueParser ContentLayer { get { return ZIndex; } }
		// score-spaces under the name the FO block's text decoration reads it by (its gen-B twin, Xml/Formatting/LayoutBox.cs
		// GetBorder, clears the same three flags on score-spaces="true").
		internal CssValueParser BorderConditionality { get { return ScoreSpaces; } }
		/// <summary>
		/// CharacterAttribute backs both the character property and grouping-separator. The name
		/// "character" with code 151 is also registered a second time for the character element
		/// builder.
		/// </summary>
		internal readonly CssValueParser Character;
		internal readonly CssValueParser LetterSpacing;
		internal readonly CssValueParser LetterSpacingMinimum;
		internal readonly CssValueParser LetterSpacingOptimum;
		internal readonly CssValueParser LetterSpacingMaximum;
		internal readonly CssValueParser LetterSpacingConditionality;
		internal readonly CssValueParser LetterSpacingPrecedence;
		internal readonly CssValueParser SuppressAtLineBreak;
		/// <summary>
		/// TextDecoration is built from the alias TextDecorationAttribute, which names the Css
		/// TextDecorationProperty type.
		/// </summary>
		internal readonly CssValueParser TextDecoration;
		internal readonly CssValueParser TextShadow;
		internal readonly CssValueParser TextTransform;
		internal readonly CssValueParser TreatAsWordSpace;
		internal readonly CssValueParser WordSpacing;
		internal readonly CssValueParser WordSpacingMinimum;
		internal readonly CssValueParser WordSpacingOptimum;
		internal readonly CssValueParser WordSpacingMaximum;
		internal readonly CssValueParser WordSpacingConditionality;
		internal readonly CssValueParser WordSpacingPrecedence;
		/// <summary>
		/// Color is a NoneInheritAttribute. ColorProfileName and RenderingIntent each have a type
		/// of their own, and RenderingIntentAttribute comes from the Layout.Attributes namespace
		/// through the alias at the top.
		/// </summary>
		internal readonly CssValueParser Color;
		internal readonly CssValueParser ColorProfileName;
		internal readonly CssValueParser RenderingIntent;
		internal readonly CssValueParser Clear;
		internal readonly CssValueParser Float;
		internal readonly CssValueParser IntrusionDisplace;
		/// <summary>
		/// break-after and break-before share BreakAttribute2, while float uses BreakAttribute and
		/// clear uses ClearAttribute. These are three different types.
		/// </summary>
		internal readonly CssValueParser BreakAfter;
		internal readonly CssValueParser BreakBefore;
		/// <summary>
		/// The twelve keep fields are the three keep shorthands plus their within-line,
		/// within-column and within-page components. Each is a separate ColumnWidths instance.
		/// Unlike the WrappedAttribute components above, none of these components is given its
		/// shorthand as a parent.
		/// </summary>
		internal readonly CssValueParser KeepTogether;
		internal readonly CssValueParser KeepTogetherWithinLine;
		internal readonly CssValueParser KeepTogetherWithinColumn;
		internal readonly CssValueParser KeepTogetherWithinPage;
		internal readonly CssValueParser KeepWithNext;
		internal readonly CssValueParser KeepWithNextWithinLine;
		internal readonly CssValueParser KeepWithNextWithinColumn;
		internal readonly CssValueParser KeepWithNextWithinPage;
		internal readonly CssValueParser KeepWithPrevious;
		internal readonly CssValueParser KeepWithPreviousWithinLine;
		internal readonly CssValueParser KeepWithPreviousWithinColumn;
		internal readonly CssValueParser KeepWithPreviousWithinPage;
		/// <summary>
		/// Orphans and Widows are two separate InheritedDefaultAttribute instances.
		/// </summary>
		internal readonly CssValueParser Orphans;
		internal readonly CssValueParser Widows;
		internal readonly CssValueParser Clip;
		internal readonly CssValueParser Overflow;
		internal readonly CssValueParser ReferenceOrientation;
		internal readonly CssValueParser Span;
		internal readonly CssValueParser LeaderAlignment;
		internal readonly CssValueParser LeaderPattern;
		internal readonly CssValueParser LeaderPatternWidth;
		internal readonly CssValueParser LeaderLength;
		internal readonly CssValueParser LeaderLengthMinimum;
		internal readonly CssValueParser LeaderLengthOptimum;
		internal readonly CssValueParser LeaderLengthMaximum;
		internal readonly CssValueParser RuleStyle;
		internal readonly CssValueParser RuleThickness;
		/// <summary>
		/// Of the link and multi-switch properties, AutoRestore and IndicateDestination are
		/// FlagAttribute instances. AutoRestore is built with false, true and IndicateDestination
		/// with false, false.
		/// </summary>
		internal readonly CssValueParser ActiveState;
		internal readonly CssValueParser AutoRestore;
		internal readonly CssValueParser CaseName;
		internal readonly CssValueParser CaseTitle;
		internal readonly CssValueParser DestinationPlacementOffset;
		internal readonly CssValueParser ExternalDestination;
		internal readonly CssValueParser IndicateDestination;
		internal readonly CssValueParser InternalDestination;
		internal readonly CssValueParser ShowDestination;
		internal readonly CssValueParser StartingState;
		internal readonly CssValueParser SwitchTo;
		internal readonly CssValueParser TargetPresentationContext;
		internal readonly CssValueParser TargetProcessingContext;
		internal readonly CssValueParser TargetStylesheet;
		/// <summary>
		/// IndexClass, IndexKey and RefIndexKey are ReferenceAttribute instances, as are CaseTitle,
		/// InternalDestination, Format, MasterName, MasterReference and RefId. That makes nine
		/// fields of that one type, and the three merge properties share MergeModeAttribute.
		/// </summary>
		internal readonly CssValueParser IndexClass;
		internal readonly CssValueParser IndexKey;
		internal readonly CssValueParser PageNumberTreatment;
		internal readonly CssValueParser MergeRangesAcrossIndexKeyReferences;
		internal readonly CssValueParser MergeSequentialPageNumbers;
		internal readonly CssValueParser MergePagesAcrossIndexKeyReferences;
		internal readonly CssValueParser RefIndexKey;
		/// <summary>
		/// MarkerClassName and RetrieveClassName are NameAttribute instances. The
		/// retrieve-position, retrieve-position-within-table and retrieve-boundary fields are built
		/// from RetrieveBoundaryWithinTableAttribute, RetrieveBoundary and ScopeLevel respectively,
		/// so look up the registered string to know which property each one parses.
		/// </summary>
		internal readonly CssValueParser MarkerClassName;
		internal readonly CssValueParser RetrieveBoundaryWithinTable;
		internal readonly CssValueParser RetrieveClassName;
		internal readonly CssValueParser RetrievePosition;
		internal readonly CssValueParser RetrieveBoundary;
		internal readonly CssValueParser RetrievePositionWithinTable;
		internal readonly CssValueParser Format;
		internal readonly CssValueParser GroupingSeparator;
		internal readonly CssValueParser GroupingSize;
		internal readonly CssValueParser LetterValue;
		/// <summary>
		/// These page-master and flow properties use many distinct types. FlowName, FlowMapName,
		/// FlowMapReference, FlowNameReference and RegionNameReference all share NameAttribute, and
		/// PageHeight and PageWidth share IndefiniteLength.
		/// </summary>
		internal readonly CssValueParser BlankOrNotBlank;
		internal readonly CssValueParser ColumnCount;
		internal readonly CssValueParser ColumnGap;
		internal readonly CssValueParser Extent;
		internal readonly CssValueParser FlowName;
		internal readonly CssValueParser ForcePageCount;
		internal readonly CssValueParser InitialPageNumber;
		internal readonly CssValueParser MasterName;
		internal readonly CssValueParser MasterReference;
		internal readonly CssValueParser MaximumRepeats;
		internal readonly CssValueParser MediaUsage;
		internal readonly CssValueParser OddOrEven;
		internal readonly CssValueParser PageHeight;
		internal readonly CssValueParser PagePosition;
		internal readonly CssValueParser PageWidth;
		internal readonly CssValueParser Precedence;
		internal readonly CssValueParser RegionName;
		internal readonly CssValueParser FlowMapName;
		internal readonly CssValueParser FlowMapReference;
		internal readonly CssValueParser FlowNameReference;
		internal readonly CssValueParser RegionNameReference;
		/// <summary>
		/// The four border precedences (before, after, start and end) are each a ForceAttribute.
		/// border-separation has block- and inline-progression components built as WrappedAttribute
		/// with BorderSeparation as their parent.
		/// </summary>
		internal readonly CssValueParser BorderAfterPrecedence;
		internal readonly CssValueParser BorderBeforePrecedence;
		internal readonly CssValueParser BorderCollapse;
		internal readonly CssValueParser BorderEndPrecedence;
		internal readonly CssValueParser BorderSeparation;
		internal readonly CssValueParser BorderSeparationBlockProgressionDirection;
		internal readonly CssValueParser BorderSeparationInlineProgressionDirection;
		internal readonly CssValueParser BorderStartPrecedence;
		internal readonly CssValueParser CaptionSide;
		internal readonly CssValueParser ColumnNumber;
		internal readonly CssValueParser ColumnWidth;
		internal readonly CssValueParser EmptyCells;
		internal readonly CssValueParser EndsRow;
		/// <summary>
		/// The three span and repeat counts share DefaultLengthAttribute2. EndsRow, StartsRow and
		/// both table-omit flags are FlagAttribute instances built with false, false.
		/// </summary>
		internal readonly CssValueParser NumberColumnsRepeated;
		internal readonly CssValueParser NumberColumnsSpanned;
		internal readonly CssValueParser NumberRowsSpanned;
		internal readonly CssValueParser StartsRow;
		internal readonly CssValueParser TableLayout;
		internal readonly CssValueParser TableOmitFooterAtBreak;
		internal readonly CssValueParser TableOmitHeaderAtBreak;
		/// <summary>
		/// Of the writing-mode properties, TextAltitude and TextDepth share TextExtentAttribute,
		/// and writing-mode itself is a TextDirectionAttribute.
		/// </summary>
		internal readonly CssValueParser Direction;
		internal readonly CssValueParser GlyphOrientationHorizontal;
		internal readonly CssValueParser GlyphOrientationVertical;
		internal readonly CssValueParser TextAltitude;
		internal readonly CssValueParser TextDepth;
		internal readonly CssValueParser UnicodeBidi;
		internal readonly CssValueParser WritingMode;
		/// <summary>
		/// Of the change-bar properties, ChangeBarPlacement is built from the Side alias and
		/// ChangeBarStyle from the BorderStyle2 alias. Both aliases point into Layout.Attributes.
		/// </summary>
		internal readonly CssValueParser ChangeBarClass;
		internal readonly CssValueParser ChangeBarColor;
		internal readonly CssValueParser ChangeBarOffset;
		internal readonly CssValueParser ChangeBarPlacement;
		internal readonly CssValueParser ChangeBarStyle;
		internal readonly CssValueParser ChangeBarWidth;
		internal readonly CssValueParser ContentType;
		internal readonly CssValueParser Id;
		internal readonly CssValueParser IntrinsicScaleValue;
		internal readonly CssValueParser PageCitationStrategy;
		internal readonly CssValueParser ProvisionalLabelSeparation;
		internal readonly CssValueParser ProvisionalDistanceBetweenStarts;
		internal readonly CssValueParser RefId;
		internal readonly CssValueParser ScaleOption;
		/// <summary>
		/// ScoreSpaces is the only flag built with true as its first boolean argument (true, true).
		/// Every other BooleanFlagAttribute or FlagAttribute here passes false first.
		/// </summary>
		internal readonly CssValueParser ScoreSpaces;
		/// <summary>
		/// Source is registered under the name "src", not "source". SourceAttribute also backs
		/// external-destination.
		/// </summary>
		internal readonly CssValueParser Source;
		internal readonly CssValueParser Visibility;
		internal readonly CssValueParser ZIndex;
		internal readonly CssValueParser Cue;
		/// <summary>
		/// Font is the composite shorthand built from the five font fields. The CSS-style
		/// shorthands and page-break properties after it are created near the end of the property
		/// section.
		/// </summary>
		internal readonly CssValueParser Font;
		internal readonly CssValueParser PageBreakAfter;
		internal readonly CssValueParser PageBreakBefore;
		internal readonly CssValueParser PageBreakInside;
		internal readonly CssValueParser Pause;
		internal readonly CssValueParser Position;
		internal readonly CssValueParser Size;
		internal readonly CssValueParser SharedAttribute;
		internal readonly CssValueParser WhiteSpace;
		/// <summary>
		/// Lang is the one property parser constructed with tag2 instead of tag. Both locals are
		/// null throughout the constructor.
		/// </summary>
		internal readonly CssValueParser Lang;
		/// <summary>
		/// PcData is the only element builder created with the null tag instead of the FO namespace
		/// tag. It is added as an allowed child wherever an element accepts character data.
		/// </summary>
		internal readonly ElementBuilder PcData;
		/// <summary>
		/// Root is also exposed through RootElement. It is the starting point of the children graph
		/// wired at the end of the constructor.
		/// </summary>
		internal readonly ElementBuilder Root;
		internal readonly ElementBuilder Declarations;
		internal readonly ElementBuilder ColorProfile;
		internal readonly ElementBuilder PageSequence;
		internal readonly ElementBuilder PageSequenceWrapper;
		internal readonly ElementBuilder LayoutMasterSet;
		internal readonly ElementBuilder PageSequenceMaster;
		internal readonly ElementBuilder SinglePageMasterReference;
		internal readonly ElementBuilder RepeatablePageMasterReference;
		internal readonly ElementBuilder RepeatablePageMasterAlternatives;
		internal readonly ElementBuilder ConditionalPageMasterReference;
		internal readonly ElementBuilder SimplePageMaster;
		internal readonly ElementBuilder RegionBody;
		internal readonly ElementBuilder RegionBefore;
		internal readonly ElementBuilder RegionAfter;
		internal readonly ElementBuilder RegionStart;
		internal readonly ElementBuilder RegionEnd;
		internal readonly ElementBuilder Flow;
		internal readonly ElementBuilder StaticContent;
		internal readonly ElementBuilder Title;
		internal readonly ElementBuilder FlowMap;
		internal readonly ElementBuilder FlowAssignment;
		internal readonly ElementBuilder FlowSourceList;
		internal readonly ElementBuilder FlowNameSpecifier;
		internal readonly ElementBuilder FlowTargetList;
		internal readonly ElementBuilder RegionNameSpecifier;
		/// <summary>
		/// The element builder fields are grouped here as in the constructor. Several of them are
		/// gathered into the block, inline and neutral arrays, which are reused as child lists.
		/// </summary>
		internal readonly ElementBuilder Block;
		internal readonly ElementBuilder BlockContainer;
		internal readonly ElementBuilder BidiOverride;
		internal readonly ElementBuilder CharacterElement;
		internal readonly ElementBuilder InitialPropertySet;
		internal readonly ElementBuilder ExternalGraphic;
		internal readonly ElementBuilder InstreamForeignObject;
		internal readonly ElementBuilder Inline;
		internal readonly ElementBuilder InlineContainer;
		internal readonly ElementBuilder Leader;
		internal readonly ElementBuilder PageNumber;
		internal readonly ElementBuilder PageNumberCitation;
		internal readonly ElementBuilder PageNumberCitationLast;
		internal readonly ElementBuilder FolioPrefix;
		internal readonly ElementBuilder FolioSuffix;
		internal readonly ElementBuilder ScalingValueCitation;
		internal readonly ElementBuilder TableAndCaption;
		internal readonly ElementBuilder Table;
		internal readonly ElementBuilder TableColumn;
		internal readonly ElementBuilder TableCaption;
		internal readonly ElementBuilder TableHeader;
		internal readonly ElementBuilder TableFooter;
		internal readonly ElementBuilder TableBody;
		internal readonly ElementBuilder TableRow;
		internal readonly ElementBuilder TableCell;
		internal readonly ElementBuilder ListBlock;
		internal readonly ElementBuilder ListItem;
		internal readonly ElementBuilder ListItemBody;
		internal readonly ElementBuilder ListItemLabel;
		internal readonly ElementBuilder BasicLink;
		internal readonly ElementBuilder MultiSwitch;
		internal readonly ElementBuilder MultiCase;
		internal readonly ElementBuilder MultiToggle;
		internal readonly ElementBuilder MultiProperties;
		internal readonly ElementBuilder MultiPropertySet;
		internal readonly ElementBuilder IndexPageNumberPrefix;
		internal readonly ElementBuilder IndexPageNumberSuffix;
		internal readonly ElementBuilder IndexRangeBegin;
		internal readonly ElementBuilder IndexRangeEnd;
		internal readonly ElementBuilder IndexKeyReference;
		internal readonly ElementBuilder IndexPageCitationList;
		internal readonly ElementBuilder IndexPageCitationListSeparator;
		internal readonly ElementBuilder IndexPageCitationRangeSeparator;
		internal readonly ElementBuilder BookmarkTree;
		internal readonly ElementBuilder Bookmark;
		internal readonly ElementBuilder BookmarkTitle;
		/// <summary>
		/// FloatElement has the same registered name and code as the Float property ("float", 295)
		/// but is a distinct ElementBuilder. Only the property is indexed in AttributesByName.
		/// </summary>
		internal readonly ElementBuilder FloatElement;
		internal readonly ElementBuilder Footnote;
		internal readonly ElementBuilder FootnoteBody;
		internal readonly ElementBuilder ChangeBarBegin;
		internal readonly ElementBuilder ChangeBarEnd;
		internal readonly ElementBuilder Wrapper;
		internal readonly ElementBuilder Marker;
		internal readonly ElementBuilder RetrieveMarker;
		internal readonly ElementBuilder RetrieveTableMarker;
		/// <summary>
		/// Returns the publisher given to the constructor, unchanged.
		/// </summary>
		public DocumentPublisher Publisher
		{
			get
			{
				return this.publisher;
			}
		}
		/// <summary>
		/// Builds everything in one pass in a fixed order: property parsers and registry properties
		/// are indexed first, then element builders are created, then their child lists are wired.
		/// Both arguments are dereferenced before any other work: a null publisher throws when
		/// DocumentReader is read, and a null tags throws at the first Register call.
		/// </summary>
		public XslFoSchema(TagTable tags, DocumentPublisher publisher)
		{
			// Neither local is ever assigned, so every property parser and PcData receive null as
			// their first argument; Lang receives tag2, which is null as well.
			Tag tag = null;
			Tag tag2 = null;
			// The publisher is stored before anything else, so the field is already set when the
			// constructor reads DocumentReader and calls AttachPublisher later.
			this.publisher = publisher;
			// The shared background, border, padding, margin, space, alignment, vertical-align and
			// background-position properties come from this registry rather than being constructed
			// here.
			PropertyRegistry registry = publisher.DocumentReader;
			// The cache must exist before the first Add call, because Add writes into it. Moving
			// this line down would make Add dereference a null field.
			this.AttributesByName = new Cache<AttributeKey>();

			// Each property takes the same two steps: construct the parser with the null tag and
			// the Tag returned by tags.Register for its name and code, then index it with Add. A
			// parser that takes another parser as an argument must stay below that parser's
			// assignment, or it receives null.
			this.SourceDocument = new ItemListAttribute(tag, tags.Register("source-document", 705));
			this.Add(this.SourceDocument);
			this.Role = new RoleAttribute(tag, tags.Register("role", 670));
			this.Add(this.Role);
			this.AbsolutePosition = new Dalronia.Xml.Layout.Attributes.AbsolutePositionAttribute(tag, tags.Register("absolute-position", 4));
			this.Add(this.AbsolutePosition);
			this.RelativePosition = new PositionType(tag, tags.Register("relative-position", 650));
			this.Add(this.RelativePosition);
			this.Top = new AutoOrInheritProperty(tag, tags.Register("top", 820));
			this.Add(this.Top);
			this.Right = new AutoOrInheritProperty(tag, tags.Register("right", 669));
			this.Add(this.Right);
			this.Bottom = new AutoOrInheritProperty(tag, tags.Register("bottom", 127));
			this.Add(this.Bottom);
			this.Left = new AutoOrInheritProperty(tag, tags.Register("left", 429));
			this.Add(this.Left);
			this.Azimuth = new CssValueParser(tag, tags.Register("azimuth", 42));
			this.Add(this.Azimuth);
			this.CueAfter = new CssValueParser(tag, tags.Register("cue-after", 193));
			this.Add(this.CueAfter);
			this.CueBefore = new CssValueParser(tag, tags.Register("cue-before", 194));
			this.Add(this.CueBefore);
			this.Elevation = new CssValueParser(tag, tags.Register("elevation", 228));
			this.Add(this.Elevation);
			this.PauseAfter = new CssValueParser(tag, tags.Register("pause-after", 605));
			this.Add(this.PauseAfter);
			this.PauseBefore = new CssValueParser(tag, tags.Register("pause-before", 606));
			this.Add(this.PauseBefore);
			this.Pitch = new CssValueParser(tag, tags.Register("pitch", 607));
			this.Add(this.Pitch);
			this.PitchRange = new CssValueParser(tag, tags.Register("pitch-range", 608));
			this.Add(this.PitchRange);
			this.PlayDuring = new CssValueParser(tag, tags.Register("play-during", 609));
			this.Add(this.PlayDuring);
			this.Richness = new CssValueParser(tag, tags.Register("richness", 668));
			this.Add(this.Richness);
			this.Speak = new CssValueParser(tag, tags.Register("speak", 733));
			this.Add(this.Speak);
			this.SpeakHeader = new CssValueParser(tag, tags.Register("speak-header", 734));
			this.Add(this.SpeakHeader);
			this.SpeakNumeral = new CssValueParser(tag, tags.Register("speak-numeral", 735));
			this.Add(this.SpeakNumeral);
			this.SpeakPunctuation = new CssValueParser(tag, tags.Register("speak-punctuation", 736));
			this.Add(this.SpeakPunctuation);
			this.SpeechRate = new CssValueParser(tag, tags.Register("speech-rate", 739));
			this.Add(this.SpeechRate);
			this.Stress = new CssValueParser(tag, tags.Register("stress", 756));
			this.Add(this.Stress);
			this.VoiceFamily = new CssValueParser(tag, tags.Register("voice-family", 861));
			this.Add(this.VoiceFamily);
			this.Volume = new CssValueParser(tag, tags.Register("volume", 862));
			this.Add(this.Volume);

			// From here the shared box properties are indexed directly from the registry. No field
			// on this class refers to them, so code that needs one reaches it through the registry
			// or through AttributesByName.
			this.Add(registry.BackgroundAttachment);
			this.Add(registry.BackgroundColor);
			this.Add(registry.BackgroundImage);
			this.Add(registry.BackgroundRepeat);
			this.Add(registry.BackgroundPositionHorizontal);
			this.Add(registry.BackgroundPositionVertical);
			this.Add(registry.BackgroundBreak);
			this.Add(registry.BackgroundOrigin);
			this.Add(registry.BackgroundSize);
			this.Add(registry.BackgroundClip);
			// Border properties are added in writing-mode-relative sets first. Each of before,
			// after, start and end gets its colour, style, width, width length and width
			// conditionality. The absolute top, bottom, left and right sets follow, then the
			// border shorthands.
			this.Add(registry.BorderBefore);
			this.Add(registry.BorderBeforeColor);
			this.Add(registry.BorderBeforeStyle);
			this.Add(registry.BorderBeforeWidth);
			this.Add(registry.BorderBeforeWidthLength);
			this.Add(registry.BorderBeforeWidthConditionality);
			this.Add(registry.BorderAfter);
			this.Add(registry.BorderAfterColor);
			this.Add(registry.BorderAfterStyle);
			this.Add(registry.BorderAfterWidth);
			this.Add(registry.BorderAfterWidthLength);
			this.Add(registry.BorderAfterWidthConditionality);
			this.Add(registry.BorderStart);
			this.Add(registry.BorderStartColor);
			this.Add(registry.BorderStartStyle);
			this.Add(registry.BorderStartWidth);
			this.Add(registry.BorderStartWidthLength);
			this.Add(registry.BorderStartWidthConditionality);
			this.Add(registry.BorderEnd);
			this.Add(registry.BorderEndColor);
			this.Add(registry.BorderEndStyle);
			this.Add(registry.BorderEndWidth);
			this.Add(registry.BorderEndWidthLength);
			this.Add(registry.BorderEndWidthConditionality);
			this.Add(registry.BorderTop);
			this.Add(registry.BorderTopColor);
			this.Add(registry.BorderTopStyle);
			this.Add(registry.BorderTopWidth);
			this.Add(registry.BorderBottom);
			this.Add(registry.BorderBottomColor);
			this.Add(registry.BorderBottomStyle);
			this.Add(registry.BorderBottomWidth);
			this.Add(registry.BorderLeft);
			this.Add(registry.BorderLeftColor);
			this.Add(registry.BorderLeftStyle);
			this.Add(registry.BorderLeftWidth);
			this.Add(registry.BorderRight);
			this.Add(registry.BorderRightColor);
			this.Add(registry.BorderRightStyle);
			this.Add(registry.BorderRightWidth);
			this.Add(registry.BorderBreak);
			this.Add(registry.BorderImage);
			this.Add(registry.BorderRadius);
			this.Add(registry.BorderWidth);
			this.Add(registry.BorderColor);
			this.Add(registry.BorderStyle);
			this.Add(registry.Border);
			this.Add(registry.BorderSpacing);
			// Padding is added in the same order as borders: the four relative sides with their
			// length and conditionality, then the four absolute sides, then the padding shorthand.
			this.Add(registry.PaddingBefore);
			this.Add(registry.PaddingBeforeLength);
			this.Add(registry.PaddingBeforeConditionality);
			this.Add(registry.PaddingAfter);
			this.Add(registry.PaddingAfterLength);
			this.Add(registry.PaddingAfterConditionality);
			this.Add(registry.PaddingStart);
			this.Add(registry.PaddingStartLength);
			this.Add(registry.PaddingStartConditionality);
			this.Add(registry.PaddingEnd);
			this.Add(registry.PaddingEndLength);
			this.Add(registry.PaddingEndConditionality);
			this.Add(registry.PaddingTop);
			this.Add(registry.PaddingBottom);
			this.Add(registry.PaddingLeft);
			this.Add(registry.PaddingRight);
			this.Add(registry.Padding);
			// The absolute margins come first, then the four relative spaces with their minimum,
			// optimum, maximum, conditionality and precedence components, and the two indents. The
			// margin shorthand is added last.
			this.Add(registry.MarginTop);
			this.Add(registry.MarginBottom);
			this.Add(registry.MarginLeft);
			this.Add(registry.MarginRight);
			this.Add(registry.SpaceBefore);
			this.Add(registry.SpaceBeforeMinimum);
			this.Add(registry.SpaceBeforeOptimum);
			this.Add(registry.SpaceBeforeMaximum);
			this.Add(registry.SpaceBeforeConditionality);
			this.Add(registry.SpaceBeforePrecedence);
			this.Add(registry.SpaceAfter);
			this.Add(registry.SpaceAfterMinimum);
			this.Add(registry.SpaceAfterOptimum);
			this.Add(registry.SpaceAfterMaximum);
			this.Add(registry.SpaceAfterConditionality);
			this.Add(registry.SpaceAfterPrecedence);
			this.Add(registry.StartIndent);
			this.Add(registry.EndIndent);
			this.Add(registry.SpaceEnd);
			this.Add(registry.SpaceEndMinimum);
			this.Add(registry.SpaceEndOptimum);
			this.Add(registry.SpaceEndMaximum);
			this.Add(registry.SpaceEndConditionality);
			this.Add(registry.SpaceEndPrecedence);
			this.Add(registry.SpaceStart);
			this.Add(registry.SpaceStartMinimum);
			this.Add(registry.SpaceStartOptimum);
			this.Add(registry.SpaceStartMaximum);
			this.Add(registry.SpaceStartConditionality);
			this.Add(registry.SpaceStartPrecedence);
			this.Add(registry.Margin);

			// The font fields are assigned here, well before the Font shorthand near the end. That
			// ordering keeps the shorthand's array free of nulls.
			this.FontFamily = new FontFamilyAttribute(tag, tags.Register("font-family", 296));
			this.Add(this.FontFamily);
			this.FontSelectionStrategy = new LineBreakAttribute(tag, tags.Register("font-selection-strategy", 297));
			this.Add(this.FontSelectionStrategy);
			this.FontSize = new Dalronia.Xml.Css.Attributes.FontSizeProperty(tag, tags.Register("font-size", 298));
			this.Add(this.FontSize);
			this.FontStretch = new FontStretch(tag, tags.Register("font-stretch", 300));
			this.Add(this.FontStretch);
			this.FontSizeAdjust = new FontSizeAdjustAttribute(tag, tags.Register("font-size-adjust", 299));
			this.Add(this.FontSizeAdjust);
			this.FontStyle = new FontStyleAttribute(tag, tags.Register("font-style", 301));
			this.Add(this.FontStyle);
			this.FontVariant = new FontVariantAttribute(tag, tags.Register("font-variant", 302));
			this.Add(this.FontVariant);
			this.FontWeight = new FontWeightAttribute(tag, tags.Register("font-weight", 303));
			this.Add(this.FontWeight);
			this.Country = new CssValueParser(tag, tags.Register("country", 191));
			this.Add(this.Country);
			this.Language = new CssValueParser(tag, tags.Register("language", 418));
			this.Add(this.Language);
			this.Script = new CssValueParser(tag, tags.Register("script", 690));
			this.Add(this.Script);
			this.Hyphenate = new BooleanFlagAttribute(tag, tags.Register("hyphenate", 350), false, true);
			this.Add(this.Hyphenate);
			this.HyphenationCharacter = new HyphenationCharacterAttribute(tag, tags.Register("hyphenation-character", 351));
			this.Add(this.HyphenationCharacter);
			this.HyphenationPushCharacterCount = new HyphenationCharacterCountAttribute(tag, tags.Register("hyphenation-push-character-count", 354));
			this.Add(this.HyphenationPushCharacterCount);
			this.HyphenationRemainCharacterCount = new HyphenationCharacterCountAttribute(tag, tags.Register("hyphenation-remain-character-count", 355));
			this.Add(this.HyphenationRemainCharacterCount);
			// Local fields and registry properties are interleaved here. Alignment-adjust,
			// alignment-baseline, baseline-shift and dominant-baseline come from the registry,
			// while display-align and relative-align are constructed locally.
			this.Add(registry.AlignmentAdjust);
			this.Add(registry.AlignmentBaseline);
			this.Add(registry.BaselineShift);
			this.DisplayAlign = new BreakPosition(tag, tags.Register("display-align", 218));
			this.Add(this.DisplayAlign);
			this.Add(registry.DominantBaseline);
			this.RelativeAlign = new BaselineAttribute(tag, tags.Register("relative-align", 649));
			this.Add(this.RelativeAlign);
			this.AllowedHeightScale = new WildcardAttribute(tag, tags.Register("allowed-height-scale", 20));
			this.Add(this.AllowedHeightScale);
			this.AllowedWidthScale = new WildcardAttribute(tag, tags.Register("allowed-width-scale", 21));
			this.Add(this.AllowedWidthScale);
			// The parent is assigned before its components because each component receives
			// this.BlockProgressionDimension as an argument. Placing this line after them would
			// pass null, since an unassigned field is null.
			this.BlockProgressionDimension = new NoneOrAutoProperty(tag, tags.Register("block-progression-dimension", 69));
			this.Add(this.BlockProgressionDimension);
			this.BlockProgressionDimensionMinimum = new WrappedAttribute(tag, tags.Register("block-progression-dimension.minimum", 71), this.BlockProgressionDimension);
			this.Add(this.BlockProgressionDimensionMinimum);
			this.BlockProgressionDimensionOptimum = new WrappedAttribute(tag, tags.Register("block-progression-dimension.optimum", 72), this.BlockProgressionDimension);
			this.Add(this.BlockProgressionDimensionOptimum);
			this.BlockProgressionDimensionMaximum = new WrappedAttribute(tag, tags.Register("block-progression-dimension.maximum", 70), this.BlockProgressionDimension);
			this.Add(this.BlockProgressionDimensionMaximum);
			// content-height and content-width are two separate ScalingAttribute instances, which
			// the alias properties do not touch.
			this.ContentHeight = new ScalingAttribute(tag, tags.Register("content-height", 185));
			this.Add(this.ContentHeight);
			this.ContentWidth = new ScalingAttribute(tag, tags.Register("content-width", 187));
			this.Add(this.ContentWidth);
			this.Height = new NoneOrAutoProperty(tag, tags.Register("height", 339));
			this.Add(this.Height);
			this.InlineProgressionDimension = new NoneOrAutoProperty(tag, tags.Register("inline-progression-dimension", 379));
			this.Add(this.InlineProgressionDimension);
			this.InlineProgressionDimensionMinimum = new WrappedAttribute(tag, tags.Register("inline-progression-dimension.minimum", 381), this.InlineProgressionDimension);
			this.Add(this.InlineProgressionDimensionMinimum);
			this.InlineProgressionDimensionOptimum = new WrappedAttribute(tag, tags.Register("inline-progression-dimension.optimum", 382), this.InlineProgressionDimension);
			this.Add(this.InlineProgressionDimensionOptimum);
			this.InlineProgressionDimensionMaximum = new WrappedAttribute(tag, tags.Register("inline-progression-dimension.maximum", 380), this.InlineProgressionDimension);
			this.Add(this.InlineProgressionDimensionMaximum);
			this.MaxHeight = new NoneOrAutoProperty(tag, tags.Register("max-height", 483));
			this.Add(this.MaxHeight);
			this.MaxWidth = new NoneOrAutoProperty(tag, tags.Register("max-width", 484));
			this.Add(this.MaxWidth);
			this.MinHeight = new NoneOrAutoProperty(tag, tags.Register("min-height", 497));
			this.Add(this.MinHeight);
			this.MinWidth = new NoneOrAutoProperty(tag, tags.Register("min-width", 498));
			this.Add(this.MinWidth);
			// Scaling is built as SpacePrecedence and ScalingMethod as ResamplingAttribute. The
			// Lock and Collapse aliases return these two instances.
			this.Scaling = new SpacePrecedence(tag, tags.Register("scaling", 684));
			this.Add(this.Scaling);
			this.ScalingMethod = new ResamplingAttribute(tag, tags.Register("scaling-method", 685));
			this.Add(this.ScalingMethod);
			this.Width = new NoneOrAutoProperty(tag, tags.Register("width", 868));
			this.Add(this.Width);
			this.HyphenationKeep = new HyphenationKeepAttribute(tag, tags.Register("hyphenation-keep", 352));
			this.Add(this.HyphenationKeep);
			this.HyphenationLadderCount = new HyphenationLadderCountAttribute(tag, tags.Register("hyphenation-ladder-count", 353));
			this.Add(this.HyphenationLadderCount);
			this.LastLineEndIndent = new IndentAttribute(tag, tags.Register("last-line-end-indent", 419));
			this.Add(this.LastLineEndIndent);
			// LineHeight must be assigned before its five components, each of which takes it as
			// its parent argument.
			this.LineHeight = new DisplayModeAttribute(tag, tags.Register("line-height", 443));
			this.Add(this.LineHeight);
			this.LineHeightMinimum = new WrappedAttribute(tag, tags.Register("line-height.minimum", 446), this.LineHeight);
			this.Add(this.LineHeightMinimum);
			this.LineHeightOptimum = new WrappedAttribute(tag, tags.Register("line-height.optimum", 447), this.LineHeight);
			this.Add(this.LineHeightOptimum);
			this.LineHeightMaximum = new WrappedAttribute(tag, tags.Register("line-height.maximum", 445), this.LineHeight);
			this.Add(this.LineHeightMaximum);
			// The conditionality and precedence components use CarryoverHandling and
			// PrecedenceAttribute, but like the WrappedAttribute components they receive the
			// parent as their third argument.
			this.LineHeightConditionality = new CarryoverHandling(tag, tags.Register("line-height.conditionality", 444), this.LineHeight);
			this.Add(this.LineHeightConditionality);
			this.LineHeightPrecedence = new PrecedenceAttribute(tag, tags.Register("line-height.precedence", 448), this.LineHeight);
			this.Add(this.LineHeightPrecedence);
			this.LineHeightShiftAdjustment = new ShiftModeAttribute(tag, tags.Register("line-height-shift-adjustment", 449));
			this.Add(this.LineHeightShiftAdjustment);
			this.LineStackingStrategy = new LineHeightAttribute(tag, tags.Register("line-stacking-strategy", 450));
			this.Add(this.LineStackingStrategy);
			// These four white-space fields are the ones the FlaggedMode, AlignmentVariant,
			// DirectionMode and OutlineMode aliases return.
			this.LinefeedTreatment = new WhiteSpaceProperty(tag, tags.Register("linefeed-treatment", 452));
			this.Add(this.LinefeedTreatment);
			this.WhiteSpaceTreatment = new WhiteSpaceAttribute(tag, tags.Register("white-space-treatment", 866));
			this.Add(this.WhiteSpaceTreatment);
			this.TextAlign = new ParagraphAlignAttribute(tag, tags.Register("text-align", 802));
			this.Add(this.TextAlign);
			this.TextAlignLast = new TextAlignAttribute(tag, tags.Register("text-align-last", 803));
			this.Add(this.TextAlignLast);
			this.TextIndent = new IndentAttribute(tag, tags.Register("text-indent", 808));
			this.Add(this.TextIndent);
			this.WhiteSpaceCollapse = new WhiteSpaceCollapseAttribute(tag, tags.Register("white-space-collapse", 865));
			this.Add(this.WhiteSpaceCollapse);
			this.WrapOption = new WrapOptionAttribute(tag, tags.Register("wrap-option", 876));
			this.Add(this.WrapOption);
			this.Character = new CharacterAttribute(tag, tags.Register("character", 151));
			this.Add(this.Character);
			// letter-spacing follows the five-part pattern. Its parent is a
			// NormalOrInheritProperty, and it is assigned before the components that reference it.
			this.LetterSpacing = new NormalOrInheritProperty(tag, tags.Register("letter-spacing", 432));
			this.Add(this.LetterSpacing);
			this.LetterSpacingMinimum = new WrappedAttribute(tag, tags.Register("letter-spacing.minimum", 435), this.LetterSpacing);
			this.Add(this.LetterSpacingMinimum);
			this.LetterSpacingOptimum = new WrappedAttribute(tag, tags.Register("letter-spacing.optimum", 436), this.LetterSpacing);
			this.Add(this.LetterSpacingOptimum);
			this.LetterSpacingMaximum = new WrappedAttribute(tag, tags.Register("letter-spacing.maximum", 434), this.LetterSpacing);
			this.Add(this.LetterSpacingMaximum);
			this.LetterSpacingConditionality = new CarryoverHandling(tag, tags.Register("letter-spacing.conditionality", 433), this.LetterSpacing);
			this.Add(this.LetterSpacingConditionality);
			this.LetterSpacingPrecedence = new PrecedenceAttribute(tag, tags.Register("letter-spacing.precedence", 437), this.LetterSpacing);
			this.Add(this.LetterSpacingPrecedence);
			this.SuppressAtLineBreak = new OverflowHandling(tag, tags.Register("suppress-at-line-break", 773));
			this.Add(this.SuppressAtLineBreak);
			this.TextDecoration = new TextDecorationAttribute(tag, tags.Register("text-decoration", 806));
			this.Add(this.TextDecoration);
			this.TextShadow = new TextListAttribute(tag, tags.Register("text-shadow", 810));
			this.Add(this.TextShadow);
			this.TextTransform = new TextTransformAttribute(tag, tags.Register("text-transform", 811));
			this.Add(this.TextTransform);
			this.TreatAsWordSpace = new TreatAsWordSpaceAttribute(tag, tags.Register("treat-as-word-space", 823));
			this.Add(this.TreatAsWordSpace);
			// word-spacing repeats the letter-spacing pattern with its own parent instance, so the
			// two properties share types but no objects.
			this.WordSpacing = new NormalOrInheritProperty(tag, tags.Register("word-spacing", 870));
			this.Add(this.WordSpacing);
			this.WordSpacingMinimum = new WrappedAttribute(tag, tags.Register("word-spacing.minimum", 873), this.WordSpacing);
			this.Add(this.WordSpacingMinimum);
			this.WordSpacingOptimum = new WrappedAttribute(tag, tags.Register("word-spacing.optimum", 874), this.WordSpacing);
			this.Add(this.WordSpacingOptimum);
			this.WordSpacingMaximum = new WrappedAttribute(tag, tags.Register("word-spacing.maximum", 872), this.WordSpacing);
			this.Add(this.WordSpacingMaximum);
			this.WordSpacingConditionality = new CarryoverHandling(tag, tags.Register("word-spacing.conditionality", 871), this.WordSpacing);
			this.Add(this.WordSpacingConditionality);
			this.WordSpacingPrecedence = new PrecedenceAttribute(tag, tags.Register("word-spacing.precedence", 875), this.WordSpacing);
			this.Add(this.WordSpacingPrecedence);
			// Color is built as NoneInheritAttribute. ColorProfileName and RenderingIntent are
			// indexed right after it.
			this.Color = new NoneInheritAttribute(tag, tags.Register("color", 170));
			this.Add(this.Color);
			this.ColorProfileName = new ColorProfileNameAttribute(tag, tags.Register("color-profile-name", 174));
			this.Add(this.ColorProfileName);
			this.RenderingIntent = new RenderingIntentAttribute(tag, tags.Register("rendering-intent", 651));
			this.Add(this.RenderingIntent);
			this.Clear = new ClearAttribute(tag, tags.Register("clear", 159));
			this.Add(this.Clear);
			this.Float = new BreakAttribute(tag, tags.Register("float", 295));
			this.Add(this.Float);
			this.IntrusionDisplace = new TextBreakAttribute(tag, tags.Register("intrusion-displace", 389));
			this.Add(this.IntrusionDisplace);
			this.BreakAfter = new BreakAttribute2(tag, tags.Register("break-after", 129));
			this.Add(this.BreakAfter);
			this.BreakBefore = new BreakAttribute2(tag, tags.Register("break-before", 130));
			this.Add(this.BreakBefore);
			// Each of the twelve keep properties is built independently with only its own
			// registered name. The within-* components have no link to their shorthand.
			this.KeepTogether = new ColumnWidths(tag, tags.Register("keep-together", 398));
			this.Add(this.KeepTogether);
			this.KeepTogetherWithinLine = new ColumnWidths(tag, tags.Register("keep-together.within-line", 401));
			this.Add(this.KeepTogetherWithinLine);
			this.KeepTogetherWithinColumn = new ColumnWidths(tag, tags.Register("keep-together.within-column", 400));
			this.Add(this.KeepTogetherWithinColumn);
			this.KeepTogetherWithinPage = new ColumnWidths(tag, tags.Register("keep-together.within-page", 399));
			this.Add(this.KeepTogetherWithinPage);
			this.KeepWithNext = new ColumnWidths(tag, tags.Register("keep-with-next", 402));
			this.Add(this.KeepWithNext);
			this.KeepWithNextWithinLine = new ColumnWidths(tag, tags.Register("keep-with-next.within-line", 405));
			this.Add(this.KeepWithNextWithinLine);
			this.KeepWithNextWithinColumn = new ColumnWidths(tag, tags.Register("keep-with-next.within-column", 404));
			this.Add(this.KeepWithNextWithinColumn);
			this.KeepWithNextWithinPage = new ColumnWidths(tag, tags.Register("keep-with-next.within-page", 403));
			this.Add(this.KeepWithNextWithinPage);
			this.KeepWithPrevious = new ColumnWidths(tag, tags.Register("keep-with-previous", 406));
			this.Add(this.KeepWithPrevious);
			this.KeepWithPreviousWithinLine = new ColumnWidths(tag, tags.Register("keep-with-previous.within-line", 409));
			this.Add(this.KeepWithPreviousWithinLine);
			this.KeepWithPreviousWithinColumn = new ColumnWidths(tag, tags.Register("keep-with-previous.within-column", 408));
			this.Add(this.KeepWithPreviousWithinColumn);
			this.KeepWithPreviousWithinPage = new ColumnWidths(tag, tags.Register("keep-with-previous.within-page", 407));
			this.Add(this.KeepWithPreviousWithinPage);
			this.Orphans = new InheritedDefaultAttribute(tag, tags.Register("orphans", 560));
			this.Add(this.Orphans);
			this.Widows = new InheritedDefaultAttribute(tag, tags.Register("widows", 867));
			this.Add(this.Widows);
			this.Clip = new ClipProperty(tag, tags.Register("clip", 160));
			this.Add(this.Clip);
			this.Overflow = new OverflowProperty(tag, tags.Register("overflow", 561));
			this.Add(this.Overflow);
			this.ReferenceOrientation = new RotationAttribute(tag, tags.Register("reference-orientation", 637));
			this.Add(this.ReferenceOrientation);
			this.Span = new HyphensAttribute(tag, tags.Register("span", 732));
			this.Add(this.Span);
			// The leader and rule properties: leader-length is the parent of three
			// WrappedAttribute components, and rule-style uses BorderStyle3.
			this.LeaderAlignment = new ReferenceAreaModeAttribute(tag, tags.Register("leader-alignment", 422));
			this.Add(this.LeaderAlignment);
			this.LeaderPattern = new LeaderAttribute(tag, tags.Register("leader-pattern", 427));
			this.Add(this.LeaderPattern);
			this.LeaderPatternWidth = new FontMetricsAttribute(tag, tags.Register("leader-pattern-width", 428));
			this.Add(this.LeaderPatternWidth);
			this.LeaderLength = new LeaderLengthAttribute(tag, tags.Register("leader-length", 423));
			this.Add(this.LeaderLength);
			this.LeaderLengthMinimum = new WrappedAttribute(tag, tags.Register("leader-length.minimum", 425), this.LeaderLength);
			this.Add(this.LeaderLengthMinimum);
			this.LeaderLengthOptimum = new WrappedAttribute(tag, tags.Register("leader-length.optimum", 426), this.LeaderLength);
			this.Add(this.LeaderLengthOptimum);
			this.LeaderLengthMaximum = new WrappedAttribute(tag, tags.Register("leader-length.maximum", 424), this.LeaderLength);
			this.Add(this.LeaderLengthMaximum);
			this.RuleStyle = new BorderStyle3(tag, tags.Register("rule-style", 675));
			this.Add(this.RuleStyle);
			this.RuleThickness = new RuleThicknessAttribute(tag, tags.Register("rule-thickness", 676));
			this.Add(this.RuleThickness);
			// The link and multi-switch properties. AutoRestore and IndicateDestination are the
			// two FlagAttribute instances in this stretch, and they differ in their second
			// boolean.
			this.ActiveState = new ActiveStateAttribute(tag, tags.Register("active-state", 12));
			this.Add(this.ActiveState);
			this.AutoRestore = new FlagAttribute(tag, tags.Register("auto-restore", 40), false, true);
			this.Add(this.AutoRestore);
			this.CaseName = new NameAttribute(tag, tags.Register("case-name", 137));
			this.Add(this.CaseName);
			this.CaseTitle = new ReferenceAttribute(tag, tags.Register("case-title", 138));
			this.Add(this.CaseTitle);
			this.DestinationPlacementOffset = new ZeroLengthAttribute(tag, tags.Register("destination-placement-offset", 211));
			this.Add(this.DestinationPlacementOffset);
			this.ExternalDestination = new SourceAttribute(tag, tags.Register("external-destination", 240));
			this.Add(this.ExternalDestination);
			this.IndicateDestination = new FlagAttribute(tag, tags.Register("indicate-destination", 374), false, false);
			this.Add(this.IndicateDestination);
			this.InternalDestination = new ReferenceAttribute(tag, tags.Register("internal-destination", 387));
			this.Add(this.InternalDestination);
			this.ShowDestination = new ShowDestinationAttribute(tag, tags.Register("show-destination", 699));
			this.Add(this.ShowDestination);
			this.StartingState = new VisibilityAttribute(tag, tags.Register("starting-state", 745));
			this.Add(this.StartingState);
			this.SwitchTo = new SiblingAxisAttribute(tag, tags.Register("switch-to", 776));
			this.Add(this.SwitchTo);
			this.TargetPresentationContext = new TargetPresentationContextAttribute(tag, tags.Register("target-presentation-context", 794));
			this.Add(this.TargetPresentationContext);
			this.TargetProcessingContext = new DocumentRootAttribute(tag, tags.Register("target-processing-context", 795));
			this.Add(this.TargetProcessingContext);
			this.TargetStylesheet = new NormalStylesheetAttribute(tag, tags.Register("target-stylesheet", 796));
			this.Add(this.TargetStylesheet);
			// The index properties: the class, key and ref-index-key properties share
			// ReferenceAttribute, and the three merge flags share MergeModeAttribute.
			this.IndexClass = new ReferenceAttribute(tag, tags.Register("index-class", 364));
			this.Add(this.IndexClass);
			this.IndexKey = new ReferenceAttribute(tag, tags.Register("index-key", 365));
			this.Add(this.IndexKey);
			this.PageNumberTreatment = new LinkModeAttribute(tag, tags.Register("page-number-treatment", 590));
			this.Add(this.PageNumberTreatment);
			this.MergeRangesAcrossIndexKeyReferences = new MergeModeAttribute(tag, tags.Register("merge-ranges-across-index-key-references", 491));
			this.Add(this.MergeRangesAcrossIndexKeyReferences);
			this.MergeSequentialPageNumbers = new MergeModeAttribute(tag, tags.Register("merge-sequential-page-numbers", 492));
			this.Add(this.MergeSequentialPageNumbers);
			this.MergePagesAcrossIndexKeyReferences = new MergeModeAttribute(tag, tags.Register("merge-pages-across-index-key-references", 490));
			this.Add(this.MergePagesAcrossIndexKeyReferences);
			this.RefIndexKey = new ReferenceAttribute(tag, tags.Register("ref-index-key", 636));
			this.Add(this.RefIndexKey);
			// The marker and retrieve properties. Their class names are NameAttribute instances,
			// and their position and boundary fields use the types noted at the field
			// declarations.
			this.MarkerClassName = new NameAttribute(tag, tags.Register("marker-class-name", 469));
			this.Add(this.MarkerClassName);
			this.RetrieveBoundaryWithinTable = new TableAttribute(tag, tags.Register("retrieve-boundary-within-table", 661));
			this.Add(this.RetrieveBoundaryWithinTable);
			this.RetrieveClassName = new NameAttribute(tag, tags.Register("retrieve-class-name", 662));
			this.Add(this.RetrieveClassName);
			this.RetrievePosition = new RetrieveBoundaryWithinTableAttribute(tag, tags.Register("retrieve-position", 664));
			this.Add(this.RetrievePosition);
			this.RetrieveBoundary = new ScopeLevel(tag, tags.Register("retrieve-boundary", 660));
			this.Add(this.RetrieveBoundary);
			this.RetrievePositionWithinTable = new RetrieveBoundary(tag, tags.Register("retrieve-position-within-table", 665));
			this.Add(this.RetrievePositionWithinTable);
			// The number-formatting properties. grouping-separator reuses CharacterAttribute, the
			// same type as the character property.
			this.Format = new ReferenceAttribute(tag, tags.Register("format", 311));
			this.Add(this.Format);
			this.GroupingSeparator = new CharacterAttribute(tag, tags.Register("grouping-separator", 328));
			this.Add(this.GroupingSeparator);
			this.GroupingSize = new GroupingSizeAttribute(tag, tags.Register("grouping-size", 329));
			this.Add(this.GroupingSize);
			this.LetterValue = new LetterValueAttribute(tag, tags.Register("letter-value", 438));
			this.Add(this.LetterValue);
			// The page-master, flow and region properties. Names and references are NameAttribute
			// or ReferenceAttribute instances, and page dimensions are IndefiniteLength instances.
			this.BlankOrNotBlank = new BlankOrNotBlankAttribute(tag, tags.Register("blank-or-not-blank", 66));
			this.Add(this.BlankOrNotBlank);
			this.ColumnCount = new ColumnCountAttribute(tag, tags.Register("column-count", 178));
			this.Add(this.ColumnCount);
			this.ColumnGap = new Dalronia.Xml.Layout.Attributes.FontSizeAttribute(tag, tags.Register("column-gap", 179));
			this.Add(this.ColumnGap);
			this.Extent = new DefaultLengthAttribute(tag, tags.Register("extent", 239));
			this.Add(this.Extent);
			this.FlowName = new NameAttribute(tag, tags.Register("flow-name", 282));
			this.Add(this.FlowName);
			this.ForcePageCount = new ForcePageCountAttribute(tag, tags.Register("force-page-count", 308));
			this.Add(this.ForcePageCount);
			this.InitialPageNumber = new InitialPageNumberAttribute(tag, tags.Register("initial-page-number", 375));
			this.Add(this.InitialPageNumber);
			this.MasterName = new ReferenceAttribute(tag, tags.Register("master-name", 479));
			this.Add(this.MasterName);
			this.MasterReference = new ReferenceAttribute(tag, tags.Register("master-reference", 480));
			this.Add(this.MasterReference);
			this.MaximumRepeats = new CountLimit(tag, tags.Register("maximum-repeats", 485));
			this.Add(this.MaximumRepeats);
			this.MediaUsage = new PaginationModeAttribute(tag, tags.Register("media-usage", 488));
			this.Add(this.MediaUsage);
			this.OddOrEven = new OddOrEvenAttribute(tag, tags.Register("odd-or-even", 521));
			this.Add(this.OddOrEven);
			this.PageHeight = new IndefiniteLength(tag, tags.Register("page-height", 586));
			this.Add(this.PageHeight);
			this.PagePosition = new ScopeAttribute(tag, tags.Register("page-position", 591));
			this.Add(this.PagePosition);
			this.PageWidth = new IndefiniteLength(tag, tags.Register("page-width", 595));
			this.Add(this.PageWidth);
			// precedence is a BooleanFlagAttribute built with false, false, unlike hyphenate
			// (false, true) and score-spaces (true, true).
			this.Precedence = new BooleanFlagAttribute(tag, tags.Register("precedence", 619), false, false);
			this.Add(this.Precedence);
			this.RegionName = new RegionNameAttribute(tag, tags.Register("region-name", 644));
			this.Add(this.RegionName);
			this.FlowMapName = new NameAttribute(tag, tags.Register("flow-map-name", 280));
			this.Add(this.FlowMapName);
			this.FlowMapReference = new NameAttribute(tag, tags.Register("flow-map-reference", 281));
			this.Add(this.FlowMapReference);
			this.FlowNameReference = new NameAttribute(tag, tags.Register("flow-name-reference", 283));
			this.Add(this.FlowNameReference);
			this.RegionNameReference = new NameAttribute(tag, tags.Register("region-name-reference", 645));
			this.Add(this.RegionNameReference);
			// The table properties. Start, end, before and after precedences are ForceAttribute
			// instances, and border-separation is assigned before its two WrappedAttribute
			// components.
			this.BorderAfterPrecedence = new ForceAttribute(tag, tags.Register("border-after-precedence", 80));
			this.Add(this.BorderAfterPrecedence);
			this.BorderBeforePrecedence = new ForceAttribute(tag, tags.Register("border-before-precedence", 86));
			this.Add(this.BorderBeforePrecedence);
			this.BorderCollapse = new BorderCollapseAttribute(tag, tags.Register("border-collapse", 95));
			this.Add(this.BorderCollapse);
			this.BorderEndPrecedence = new ForceAttribute(tag, tags.Register("border-end-precedence", 98));
			this.Add(this.BorderEndPrecedence);
			this.BorderSeparation = new BorderSeparationAttribute(tag, tags.Register("border-separation", 111));
			this.Add(this.BorderSeparation);
			this.BorderSeparationBlockProgressionDirection = new WrappedAttribute(tag, tags.Register("border-separation.block-progression-direction", 112), this.BorderSeparation);
			this.Add(this.BorderSeparationBlockProgressionDirection);
			this.BorderSeparationInlineProgressionDirection = new WrappedAttribute(tag, tags.Register("border-separation.inline-progression-direction", 113), this.BorderSeparation);
			this.Add(this.BorderSeparationInlineProgressionDirection);
			this.BorderStartPrecedence = new ForceAttribute(tag, tags.Register("border-start-precedence", 116));
			this.Add(this.BorderStartPrecedence);
			this.CaptionSide = new SideAttribute(tag, tags.Register("caption-side", 136));
			this.Add(this.CaptionSide);
			this.ColumnNumber = new ColumnNumberAttribute(tag, tags.Register("column-number", 180));
			this.Add(this.ColumnNumber);
			this.ColumnWidth = new ColumnWidthAttribute(tag, tags.Register("column-width", 181));
			this.Add(this.ColumnWidth);
			this.EmptyCells = new Visibility(tag, tags.Register("empty-cells", 231));
			this.Add(this.EmptyCells);
			this.EndsRow = new FlagAttribute(tag, tags.Register("ends-row", 236), false, false);
			this.Add(this.EndsRow);
			this.NumberColumnsRepeated = new DefaultLengthAttribute2(tag, tags.Register("number-columns-repeated", 515));
			this.Add(this.NumberColumnsRepeated);
			this.NumberColumnsSpanned = new DefaultLengthAttribute2(tag, tags.Register("number-columns-spanned", 516));
			this.Add(this.NumberColumnsSpanned);
			this.NumberRowsSpanned = new DefaultLengthAttribute2(tag, tags.Register("number-rows-spanned", 517));
			this.Add(this.NumberRowsSpanned);
			this.StartsRow = new FlagAttribute(tag, tags.Register("starts-row", 747), false, false);
			this.Add(this.StartsRow);
			this.TableLayout = new SizeModeAttribute(tag, tags.Register("table-layout", 788));
			this.Add(this.TableLayout);
			this.TableOmitFooterAtBreak = new FlagAttribute(tag, tags.Register("table-omit-footer-at-break", 789), false, false);
			this.Add(this.TableOmitFooterAtBreak);
			this.TableOmitHeaderAtBreak = new FlagAttribute(tag, tags.Register("table-omit-header-at-break", 790), false, false);
			this.Add(this.TableOmitHeaderAtBreak);
			// The writing-mode properties. Direction, glyph orientation, text extents,
			// unicode-bidi and writing-mode are each indexed right after construction.
			this.Direction = new DirectionAttribute(tag, tags.Register("direction", 215));
			this.Add(this.Direction);
			this.GlyphOrientationHorizontal = new GlyphOrientationHorizontalAttribute(tag, tags.Register("glyph-orientation-horizontal", 323));
			this.Add(this.GlyphOrientationHorizontal);
			this.GlyphOrientationVertical = new AutoInheritAttribute(tag, tags.Register("glyph-orientation-vertical", 324));
			this.Add(this.GlyphOrientationVertical);
			this.TextAltitude = new TextExtentAttribute(tag, tags.Register("text-altitude", 804));
			this.Add(this.TextAltitude);
			this.TextDepth = new TextExtentAttribute(tag, tags.Register("text-depth", 807));
			this.Add(this.TextDepth);
			this.UnicodeBidi = new UnicodeBidiAttribute(tag, tags.Register("unicode-bidi", 835));
			this.Add(this.UnicodeBidi);
			this.WritingMode = new TextDirectionAttribute(tag, tags.Register("writing-mode", 878));
			this.Add(this.WritingMode);
			// The change-bar properties. Placement and style use the Side and BorderStyle2 aliases
			// from Layout.Attributes.
			this.ChangeBarClass = new NameAttribute(tag, tags.Register("change-bar-class", 143));
			this.Add(this.ChangeBarClass);
			this.ChangeBarColor = new ForcedAttribute(tag, tags.Register("change-bar-color", 144));
			this.Add(this.ChangeBarColor);
			this.ChangeBarOffset = new ChangeBarOffsetAttribute(tag, tags.Register("change-bar-offset", 146));
			this.Add(this.ChangeBarOffset);
			this.ChangeBarPlacement = new Side(tag, tags.Register("change-bar-placement", 147));
			this.Add(this.ChangeBarPlacement);
			this.ChangeBarStyle = new BorderStyle2(tag, tags.Register("change-bar-style", 148));
			this.Add(this.ChangeBarStyle);
			this.ChangeBarWidth = new ChangeBarWidthAttribute(tag, tags.Register("change-bar-width", 149));
			this.Add(this.ChangeBarWidth);
			// The remaining single properties, ending with z-index, whose field ContentLayer
			// returns.
			this.ContentType = new AutoProperty(tag, tags.Register("content-type", 186));
			this.Add(this.ContentType);
			this.Id = new IdAttribute(tag, tags.Register("id", 357));
			this.Add(this.Id);
			this.IntrinsicScaleValue = new FullPercentAttribute(tag, tags.Register("intrinsic-scale-value", 388));
			this.Add(this.IntrinsicScaleValue);
			this.PageCitationStrategy = new WhitespaceHandling2(tag, tags.Register("page-citation-strategy", 585));
			this.Add(this.PageCitationStrategy);
			this.ProvisionalLabelSeparation = new SpacingAttribute(tag, tags.Register("provisional-label-separation", 626));
			this.Add(this.ProvisionalLabelSeparation);
			this.ProvisionalDistanceBetweenStarts = new ProvisionalDistanceAttribute(tag, tags.Register("provisional-distance-between-starts", 625));
			this.Add(this.ProvisionalDistanceBetweenStarts);
			this.RefId = new ReferenceAttribute(tag, tags.Register("ref-id", 635));
			this.Add(this.RefId);
			this.ScaleOption = new ExtentBasis(tag, tags.Register("scale-option", 683));
			this.Add(this.ScaleOption);
			// The arguments true, true make ScoreSpaces the only flag built with a true first
			// argument. The BorderConditionality alias returns this instance.
			this.ScoreSpaces = new BooleanFlagAttribute(tag, tags.Register("score-spaces", 689), true, true);
			this.Add(this.ScoreSpaces);
			this.Source = new SourceAttribute(tag, tags.Register("src", 741));
			this.Add(this.Source);
			this.Visibility = new VisibilityProperty(tag, tags.Register("visibility", 858));
			this.Add(this.Visibility);
			this.ZIndex = new ContentAutoAttribute(tag, tags.Register("z-index", 889));
			this.Add(this.ZIndex);
			// The background-position and background shorthands from the registry are added here,
			// after the individual background properties near the start of the constructor.
			this.Add(registry.BackgroundPosition);
			this.Add(registry.Background);
			// From Cue on come the CSS-style shorthands and properties. Cue and Pause are plain
			// CssValueParser instances.
			this.Cue = new CssValueParser(tag, tags.Register("cue", 192));
			this.Add(this.Cue);
			// Font receives the five font parsers in the order style, variant, weight, size,
			// family. All five were assigned earlier, so the array holds no null; moving this
			// statement above them would put nulls into it.
			this.Font = new FontProperty(tag, tags.Register("font", 289), new IStyleReader[]
			{
				this.FontStyle,
				this.FontVariant,
				this.FontWeight,
				this.FontSize,
				this.FontFamily
			});
			this.Add(this.Font);
			// page-break-after and page-break-before share PageBreakAttribute, while
			// page-break-inside has its own type.
			this.PageBreakAfter = new PageBreakAttribute(tag, tags.Register("page-break-after", 582));
			this.Add(this.PageBreakAfter);
			this.PageBreakBefore = new PageBreakAttribute(tag, tags.Register("page-break-before", 583));
			this.Add(this.PageBreakBefore);
			this.PageBreakInside = new PageBreakInsideAttribute(tag, tags.Register("page-break-inside", 584));
			this.Add(this.PageBreakInside);
			this.Pause = new CssValueParser(tag, tags.Register("pause", 604));
			this.Add(this.Pause);
			// Position uses the Css PositionAttribute, and size uses PageSizeAttribute.
			this.Position = new Dalronia.Xml.Css.Attributes.PositionAttribute(tag, tags.Register("position", 617));
			this.Add(this.Position);
			this.Size = new PageSizeAttribute(tag, tags.Register("size", 702));
			this.Add(this.Size);
			// vertical-align comes from the registry. white-space is built as
			// WhiteSpaceAttribute2, separate from the white-space-treatment field.
			this.Add(registry.VerticalAlign);
			this.WhiteSpace = new WhiteSpaceAttribute2(tag, tags.Register("white-space", 864));
			this.Add(this.WhiteSpace);
			// Lang is the only parser built with tag2, and it is the last property indexed before
			// element builders are created.
			this.Lang = new CssValueParser(tag2, tags.Register("lang", 417));
			this.Add(this.Lang);

			// The namespace URI is registered as a Tag like any name. Every FO element builder
			// below receives it as its first argument, whereas properties and PcData get the null
			// tag.
			Tag foNamespace = tags.Register("http://www.w3.org/1999/XSL/Format", 83886080);
			// PcData is built with the null tag and stands for character data. Mixed-content
			// elements list it as a child.
			this.PcData = new ElementBuilder(tag, tags.Register("#PCDATA", 1), this.AttributesByName);
			// Each builder receives the same AttributesByName instance, which is complete at this
			// point because every Add call has already run.
			this.Root = new ElementBuilder(foNamespace, tags.Register("root", 671), this.AttributesByName);
			this.Declarations = new ElementBuilder(foNamespace, tags.Register("declarations", 203), this.AttributesByName);
			this.ColorProfile = new ElementBuilder(foNamespace, tags.Register("color-profile", 173), this.AttributesByName);
			this.PageSequence = new ElementBuilder(foNamespace, tags.Register("page-sequence", 592), this.AttributesByName);
			this.PageSequenceWrapper = new ElementBuilder(foNamespace, tags.Register("page-sequence-wrapper", 594), this.AttributesByName);
			this.LayoutMasterSet = new ElementBuilder(foNamespace, tags.Register("layout-master-set", 420), this.AttributesByName);
			this.PageSequenceMaster = new ElementBuilder(foNamespace, tags.Register("page-sequence-master", 593), this.AttributesByName);
			this.SinglePageMasterReference = new ElementBuilder(foNamespace, tags.Register("single-page-master-reference", 701), this.AttributesByName);
			this.RepeatablePageMasterReference = new ElementBuilder(foNamespace, tags.Register("repeatable-page-master-reference", 653), this.AttributesByName);
			this.RepeatablePageMasterAlternatives = new ElementBuilder(foNamespace, tags.Register("repeatable-page-master-alternatives", 652), this.AttributesByName);
			this.ConditionalPageMasterReference = new ElementBuilder(foNamespace, tags.Register("conditional-page-master-reference", 183), this.AttributesByName);
			this.SimplePageMaster = new ElementBuilder(foNamespace, tags.Register("simple-page-master", 700), this.AttributesByName);
			this.RegionBody = new ElementBuilder(foNamespace, tags.Register("region-body", 642), this.AttributesByName);
			this.RegionBefore = new ElementBuilder(foNamespace, tags.Register("region-before", 641), this.AttributesByName);
			this.RegionAfter = new ElementBuilder(foNamespace, tags.Register("region-after", 640), this.AttributesByName);
			this.RegionStart = new ElementBuilder(foNamespace, tags.Register("region-start", 647), this.AttributesByName);
			this.RegionEnd = new ElementBuilder(foNamespace, tags.Register("region-end", 643), this.AttributesByName);
			this.Flow = new ElementBuilder(foNamespace, tags.Register("flow", 277), this.AttributesByName);
			this.StaticContent = new ElementBuilder(foNamespace, tags.Register("static-content", 748), this.AttributesByName);
			this.Title = new ElementBuilder(foNamespace, tags.Register("title", 818), this.AttributesByName);
			this.FlowMap = new ElementBuilder(foNamespace, tags.Register("flow-map", 279), this.AttributesByName);
			this.FlowAssignment = new ElementBuilder(foNamespace, tags.Register("flow-assignment", 278), this.AttributesByName);
			this.FlowSourceList = new ElementBuilder(foNamespace, tags.Register("flow-source-list", 285), this.AttributesByName);
			this.FlowNameSpecifier = new ElementBuilder(foNamespace, tags.Register("flow-name-specifier", 284), this.AttributesByName);
			this.FlowTargetList = new ElementBuilder(foNamespace, tags.Register("flow-target-list", 286), this.AttributesByName);
			this.RegionNameSpecifier = new ElementBuilder(foNamespace, tags.Register("region-name-specifier", 646), this.AttributesByName);
			this.Block = new ElementBuilder(foNamespace, tags.Register("block", 67), this.AttributesByName);
			this.BlockContainer = new ElementBuilder(foNamespace, tags.Register("block-container", 68), this.AttributesByName);
			this.BidiOverride = new ElementBuilder(foNamespace, tags.Register("bidi-override", 64), this.AttributesByName);
			// The character element reuses the name and code of the character property (151). Only
			// the property is put into AttributesByName, since builders are never passed to Add.
			this.CharacterElement = new ElementBuilder(foNamespace, tags.Register("character", 151), this.AttributesByName);
			this.InitialPropertySet = new ElementBuilder(foNamespace, tags.Register("initial-property-set", 376), this.AttributesByName);
			this.ExternalGraphic = new ElementBuilder(foNamespace, tags.Register("external-graphic", 241), this.AttributesByName);
			this.InstreamForeignObject = new ElementBuilder(foNamespace, tags.Register("instream-foreign-object", 385), this.AttributesByName);
			// InstreamForeignObject is the only builder given the publisher, through
			// AttachPublisher right after its creation.
			this.InstreamForeignObject.AttachPublisher(publisher);
			this.Inline = new ElementBuilder(foNamespace, tags.Register("inline", 377), this.AttributesByName);
			this.InlineContainer = new ElementBuilder(foNamespace, tags.Register("inline-container", 378), this.AttributesByName);
			this.Leader = new ElementBuilder(foNamespace, tags.Register("leader", 421), this.AttributesByName);
			this.PageNumber = new ElementBuilder(foNamespace, tags.Register("page-number", 587), this.AttributesByName);
			this.PageNumberCitation = new ElementBuilder(foNamespace, tags.Register("page-number-citation", 588), this.AttributesByName);
			this.PageNumberCitationLast = new ElementBuilder(foNamespace, tags.Register("page-number-citation-last", 589), this.AttributesByName);
			this.FolioPrefix = new ElementBuilder(foNamespace, tags.Register("folio-prefix", 287), this.AttributesByName);
			this.FolioSuffix = new ElementBuilder(foNamespace, tags.Register("folio-suffix", 288), this.AttributesByName);
			this.ScalingValueCitation = new ElementBuilder(foNamespace, tags.Register("scaling-value-citation", 686), this.AttributesByName);
			this.TableAndCaption = new ElementBuilder(foNamespace, tags.Register("table-and-caption", 781), this.AttributesByName);
			this.Table = new ElementBuilder(foNamespace, tags.Register("table", 780), this.AttributesByName);
			this.TableColumn = new ElementBuilder(foNamespace, tags.Register("table-column", 785), this.AttributesByName);
			this.TableCaption = new ElementBuilder(foNamespace, tags.Register("table-caption", 783), this.AttributesByName);
			this.TableHeader = new ElementBuilder(foNamespace, tags.Register("table-header", 787), this.AttributesByName);
			this.TableFooter = new ElementBuilder(foNamespace, tags.Register("table-footer", 786), this.AttributesByName);
			this.TableBody = new ElementBuilder(foNamespace, tags.Register("table-body", 782), this.AttributesByName);
			this.TableRow = new ElementBuilder(foNamespace, tags.Register("table-row", 791), this.AttributesByName);
			this.TableCell = new ElementBuilder(foNamespace, tags.Register("table-cell", 784), this.AttributesByName);
			this.ListBlock = new ElementBuilder(foNamespace, tags.Register("list-block", 454), this.AttributesByName);
			this.ListItem = new ElementBuilder(foNamespace, tags.Register("list-item", 455), this.AttributesByName);
			this.ListItemBody = new ElementBuilder(foNamespace, tags.Register("list-item-body", 456), this.AttributesByName);
			this.ListItemLabel = new ElementBuilder(foNamespace, tags.Register("list-item-label", 457), this.AttributesByName);
			this.BasicLink = new ElementBuilder(foNamespace, tags.Register("basic-link", 58), this.AttributesByName);
			this.MultiSwitch = new ElementBuilder(foNamespace, tags.Register("multi-switch", 505), this.AttributesByName);
			this.MultiCase = new ElementBuilder(foNamespace, tags.Register("multi-case", 502), this.AttributesByName);
			this.MultiToggle = new ElementBuilder(foNamespace, tags.Register("multi-toggle", 506), this.AttributesByName);
			this.MultiProperties = new ElementBuilder(foNamespace, tags.Register("multi-properties", 503), this.AttributesByName);
			this.MultiPropertySet = new ElementBuilder(foNamespace, tags.Register("multi-property-set", 504), this.AttributesByName);
			this.IndexPageNumberPrefix = new ElementBuilder(foNamespace, tags.Register("index-page-number-prefix", 370), this.AttributesByName);
			this.IndexPageNumberSuffix = new ElementBuilder(foNamespace, tags.Register("index-page-number-suffix", 371), this.AttributesByName);
			this.IndexRangeBegin = new ElementBuilder(foNamespace, tags.Register("index-range-begin", 372), this.AttributesByName);
			this.IndexRangeEnd = new ElementBuilder(foNamespace, tags.Register("index-range-end", 373), this.AttributesByName);
			this.IndexKeyReference = new ElementBuilder(foNamespace, tags.Register("index-key-reference", 366), this.AttributesByName);
			this.IndexPageCitationList = new ElementBuilder(foNamespace, tags.Register("index-page-citation-list", 367), this.AttributesByName);
			this.IndexPageCitationListSeparator = new ElementBuilder(foNamespace, tags.Register("index-page-citation-list-separator", 368), this.AttributesByName);
			this.IndexPageCitationRangeSeparator = new ElementBuilder(foNamespace, tags.Register("index-page-citation-range-separator", 369), this.AttributesByName);
			this.BookmarkTree = new ElementBuilder(foNamespace, tags.Register("bookmark-tree", 77), this.AttributesByName);
			this.Bookmark = new ElementBuilder(foNamespace, tags.Register("bookmark", 75), this.AttributesByName);
			this.BookmarkTitle = new ElementBuilder(foNamespace, tags.Register("bookmark-title", 76), this.AttributesByName);
			// The float element reuses the name and code of the float property (295). It is a
			// separate object from the Float field.
			this.FloatElement = new ElementBuilder(foNamespace, tags.Register("float", 295), this.AttributesByName);
			this.Footnote = new ElementBuilder(foNamespace, tags.Register("footnote", 304), this.AttributesByName);
			this.FootnoteBody = new ElementBuilder(foNamespace, tags.Register("footnote-body", 305), this.AttributesByName);
			this.ChangeBarBegin = new ElementBuilder(foNamespace, tags.Register("change-bar-begin", 142), this.AttributesByName);
			this.ChangeBarEnd = new ElementBuilder(foNamespace, tags.Register("change-bar-end", 145), this.AttributesByName);
			this.Wrapper = new ElementBuilder(foNamespace, tags.Register("wrapper", 877), this.AttributesByName);
			this.Marker = new ElementBuilder(foNamespace, tags.Register("marker", 468), this.AttributesByName);
			this.RetrieveMarker = new ElementBuilder(foNamespace, tags.Register("retrieve-marker", 663), this.AttributesByName);
			this.RetrieveTableMarker = new ElementBuilder(foNamespace, tags.Register("retrieve-table-marker", 666), this.AttributesByName);

			// The five block-level builders, reused as one group. Any element that accepts this
			// group accepts all five, including itself where it is a member; for example, Block
			// lists Block.
			ElementBuilder[] blockElements = new ElementBuilder[]
			{
				this.Block,
				this.BlockContainer,
				this.TableAndCaption,
				this.Table,
				this.ListBlock
			};
			// The fifteen inline-level builders, reused as one group. Elements that take text
			// usually add PcData together with this group.
			ElementBuilder[] inlineElements = new ElementBuilder[]
			{
				this.InitialPropertySet,
				this.BidiOverride,
				this.CharacterElement,
				this.ExternalGraphic,
				this.InstreamForeignObject,
				this.Inline,
				this.InlineContainer,
				this.Leader,
				this.PageNumber,
				this.PageNumberCitation,
				this.PageNumberCitationLast,
				this.ScalingValueCitation,
				this.BasicLink,
				this.MultiToggle,
				this.IndexPageCitationList
			};
			// The twelve neutral builders, which most containers accept alongside their block or
			// inline content.
			ElementBuilder[] neutralElements = new ElementBuilder[]
			{
				this.Marker,
				this.MultiSwitch,
				this.MultiProperties,
				this.IndexRangeBegin,
				this.IndexRangeEnd,
				this.Wrapper,
				this.RetrieveMarker,
				this.RetrieveTableMarker,
				this.FloatElement,
				this.Footnote,
				this.ChangeBarBegin,
				this.ChangeBarEnd
			};

			// Wiring starts only after every builder exists, because the child arrays hold field
			// references; a field not yet assigned would enter the list as null.
			this.Root.AddChildren(new ContentModel[]
			{
				this.LayoutMasterSet,
				this.Declarations,
				this.BookmarkTree,
				this.PageSequence,
				this.PageSequenceWrapper
			});
			// Declarations accepts only ColorProfile, and ColorProfile gets no children here.
			this.Declarations.AddChild(this.ColorProfile);
			// PageSequence takes only its framing children, not body content. Body content sits
			// under Flow and StaticContent.
			this.PageSequence.AddChildren(new ContentModel[]
			{
				this.Title,
				this.FolioPrefix,
				this.FolioSuffix,
				this.StaticContent,
				this.Flow
			});
			// PageSequenceWrapper lists itself, so wrappers can nest to any depth. The children
			// graph is cyclic, and code walking it must not assume a tree.
			this.PageSequenceWrapper.AddChildren(new ContentModel[]
			{
				this.PageSequence,
				this.PageSequenceWrapper
			});
			// LayoutMasterSet accepts page masters, page-sequence masters and flow maps.
			this.LayoutMasterSet.AddChildren(new ContentModel[]
			{
				this.SimplePageMaster,
				this.PageSequenceMaster,
				this.FlowMap
			});
			// A page-sequence master accepts three kinds of master reference. Only
			// RepeatablePageMasterAlternatives has children of its own, wired next.
			this.PageSequenceMaster.AddChildren(new ContentModel[]
			{
				this.SinglePageMasterReference,
				this.RepeatablePageMasterReference,
				this.RepeatablePageMasterAlternatives
			});
			this.RepeatablePageMasterAlternatives.AddChild(this.ConditionalPageMasterReference);
			// The five region builders get no children from this constructor.
			this.SimplePageMaster.AddChildren(new ContentModel[]
			{
				this.RegionBody,
				this.RegionBefore,
				this.RegionAfter,
				this.RegionStart,
				this.RegionEnd
			});
			// Flow and StaticContent accept block and neutral content but neither PcData nor
			// inline elements directly.
			this.Flow.AddChildren(blockElements);
			this.Flow.AddChildren(neutralElements);
			this.StaticContent.AddChildren(blockElements);
			this.StaticContent.AddChildren(neutralElements);
			// Title accepts text and inline elements but not the block or neutral groups.
			this.Title.AddChild(this.PcData);
			this.Title.AddChildren(inlineElements);
			// The flow-map chain runs from FlowMap to FlowAssignment to the source and target
			// lists, ending at the two name specifiers, which get no children.
			this.FlowMap.AddChild(this.FlowAssignment);
			this.FlowAssignment.AddChildren(new ContentModel[]
			{
				this.FlowSourceList,
				this.FlowTargetList
			});
			this.FlowSourceList.AddChild(this.FlowNameSpecifier);
			this.FlowTargetList.AddChild(this.RegionNameSpecifier);
			// Block accepts all four kinds: text, inline, block and neutral. The same full set is
			// given to BlockContainer, BidiOverride, Inline, BasicLink, MultiCase, MultiToggle,
			// Wrapper and Marker.
			this.Block.AddChild(this.PcData);
			this.Block.AddChildren(inlineElements);
			this.Block.AddChildren(blockElements);
			this.Block.AddChildren(neutralElements);
			this.BlockContainer.AddChild(this.PcData);
			this.BlockContainer.AddChildren(inlineElements);
			this.BlockContainer.AddChildren(blockElements);
			this.BlockContainer.AddChildren(neutralElements);
			this.BidiOverride.AddChild(this.PcData);
			this.BidiOverride.AddChildren(inlineElements);
			this.BidiOverride.AddChildren(blockElements);
			this.BidiOverride.AddChildren(neutralElements);
			this.Inline.AddChild(this.PcData);
			this.Inline.AddChildren(inlineElements);
			this.Inline.AddChildren(blockElements);
			this.Inline.AddChildren(neutralElements);
			// InlineContainer accepts only block and neutral content, with no direct text.
			this.InlineContainer.AddChildren(blockElements);
			this.InlineContainer.AddChildren(neutralElements);
			// Leader, FolioPrefix and FolioSuffix accept text, inline and neutral content but not
			// block elements.
			this.Leader.AddChild(this.PcData);
			this.Leader.AddChildren(inlineElements);
			this.Leader.AddChildren(neutralElements);
			this.FolioPrefix.AddChild(this.PcData);
			this.FolioPrefix.AddChildren(inlineElements);
			this.FolioPrefix.AddChildren(neutralElements);
			this.FolioSuffix.AddChild(this.PcData);
			this.FolioSuffix.AddChildren(inlineElements);
			this.FolioSuffix.AddChildren(neutralElements);
			// TableAndCaption accepts a caption and a table.
			this.TableAndCaption.AddChildren(new ContentModel[]
			{
				this.TableCaption,
				this.Table
			});
			// Table accepts columns, header, footer and body. TableColumn gets no children.
			this.Table.AddChildren(new ContentModel[]
			{
				this.TableColumn,
				this.TableHeader,
				this.TableFooter,
				this.TableBody
			});
			// TableCaption accepts block and neutral content only.
			this.TableCaption.AddChildren(blockElements);
			this.TableCaption.AddChildren(neutralElements);
			// Header, footer and body each accept rows or bare cells directly, so cells need not
			// be wrapped in rows.
			this.TableHeader.AddChildren(new ContentModel[]
			{
				this.TableRow,
				this.TableCell
			});
			this.TableFooter.AddChildren(new ContentModel[]
			{
				this.TableRow,
				this.TableCell
			});
			this.TableBody.AddChildren(new ContentModel[]
			{
				this.TableRow,
				this.TableCell
			});
			// TableRow accepts only cells.
			this.TableRow.AddChild(this.TableCell);
			// TableCell accepts all four kinds, added here in the order block, neutral, inline,
			// then text.
			this.TableCell.AddChildren(blockElements);
			this.TableCell.AddChildren(neutralElements);
			this.TableCell.AddChildren(inlineElements);
			this.TableCell.AddChildren(new ContentModel[]
			{
				this.PcData
			});
			// ListBlock accepts only ListItem, and ListItem accepts a label and a body.
			this.ListBlock.AddChild(this.ListItem);
			this.ListItem.AddChildren(new ContentModel[]
			{
				this.ListItemLabel,
				this.ListItemBody
			});
			// List labels and bodies accept block and neutral content, without direct text.
			this.ListItemLabel.AddChildren(blockElements);
			this.ListItemLabel.AddChildren(neutralElements);
			this.ListItemBody.AddChildren(blockElements);
			this.ListItemBody.AddChildren(neutralElements);
			this.BasicLink.AddChild(this.PcData);
			this.BasicLink.AddChildren(inlineElements);
			this.BasicLink.AddChildren(blockElements);
			this.BasicLink.AddChildren(neutralElements);
			// MultiSwitch accepts only MultiCase, which takes the full mixed set.
			this.MultiSwitch.AddChild(this.MultiCase);
			this.MultiCase.AddChild(this.PcData);
			this.MultiCase.AddChildren(inlineElements);
			this.MultiCase.AddChildren(blockElements);
			this.MultiCase.AddChildren(neutralElements);
			this.MultiToggle.AddChild(this.PcData);
			this.MultiToggle.AddChildren(inlineElements);
			this.MultiToggle.AddChildren(blockElements);
			this.MultiToggle.AddChildren(neutralElements);
			// MultiProperties accepts property sets and Wrapper. MultiPropertySet gets no
			// children.
			this.MultiProperties.AddChildren(new ContentModel[]
			{
				this.MultiPropertySet,
				this.Wrapper
			});
			// The index prefix and suffix accept text, inline and neutral content, like Leader.
			this.IndexPageNumberPrefix.AddChild(this.PcData);
			this.IndexPageNumberPrefix.AddChildren(inlineElements);
			this.IndexPageNumberPrefix.AddChildren(neutralElements);
			this.IndexPageNumberSuffix.AddChild(this.PcData);
			this.IndexPageNumberSuffix.AddChildren(inlineElements);
			this.IndexPageNumberSuffix.AddChildren(neutralElements);
			// IndexKeyReference accepts only the prefix and suffix builders.
			this.IndexKeyReference.AddChildren(new ContentModel[]
			{
				this.IndexPageNumberPrefix,
				this.IndexPageNumberSuffix
			});
			// The citation list accepts both separators and key references. It is itself in the
			// inline group, so it can appear wherever inline content is allowed.
			this.IndexPageCitationList.AddChildren(new ContentModel[]
			{
				this.IndexPageCitationListSeparator,
				this.IndexPageCitationRangeSeparator,
				this.IndexKeyReference
			});
			this.IndexPageCitationListSeparator.AddChild(this.PcData);
			this.IndexPageCitationListSeparator.AddChildren(inlineElements);
			this.IndexPageCitationListSeparator.AddChildren(neutralElements);
			this.IndexPageCitationRangeSeparator.AddChild(this.PcData);
			this.IndexPageCitationRangeSeparator.AddChildren(inlineElements);
			this.IndexPageCitationRangeSeparator.AddChildren(neutralElements);
			// BookmarkTree accepts Bookmark, and Bookmark lists itself, so bookmarks nest without
			// a fixed depth limit here.
			this.BookmarkTree.AddChild(this.Bookmark);
			this.Bookmark.AddChildren(new ContentModel[]
			{
				this.BookmarkTitle,
				this.Bookmark
			});
			// BookmarkTitle accepts text only.
			this.BookmarkTitle.AddChild(this.PcData);
			// FloatElement accepts block and neutral content.
			this.FloatElement.AddChildren(blockElements);
			this.FloatElement.AddChildren(neutralElements);
			// Footnote accepts only the Inline builder and FootnoteBody, and FootnoteBody takes
			// block and neutral content.
			this.Footnote.AddChildren(new ContentModel[]
			{
				this.Inline,
				this.FootnoteBody
			});
			this.FootnoteBody.AddChildren(blockElements);
			this.FootnoteBody.AddChildren(neutralElements);
			// Wrapper takes the full mixed set. Because Wrapper is in the neutral group, it is
			// also accepted by MultiProperties and by most containers.
			this.Wrapper.AddChild(this.PcData);
			this.Wrapper.AddChildren(inlineElements);
			this.Wrapper.AddChildren(blockElements);
			this.Wrapper.AddChildren(neutralElements);
			// Marker takes the full mixed set; this is the last wiring step. Builders never used
			// as a parent here, such as the page-master references, regions, ExternalGraphic,
			// PageNumber and the retrieve markers, get no children from this constructor.
			this.Marker.AddChild(this.PcData);
			this.Marker.AddChildren(inlineElements);
			this.Marker.AddChildren(blockElements);
			this.Marker.AddChildren(neutralElements);
		}
		/// <summary>
		/// Indexes a property in AttributesByName under a key computed from its own tags. Nothing
		/// here checks for an existing key; what Set does with a key already present is up to
		/// Cache.
		/// </summary>
		private void Add(AttributeKey attribute)
		{
			// The key is the local-name code plus the namespace code, or plus 0 when Namespace is
			// null. For example, local code 820 with no namespace gives 820, and local code 5 with
			// a namespace code of 10 gives 15, the same key as local code 15 with no namespace.
			this.AttributesByName.Set(attribute.LocalName.Code + (attribute.Namespace == null ? 0 : attribute.Namespace.Code), attribute);
		}
		/// <summary>
		/// Returns the Root builder, whose child list is the entry to the content graph built in
		/// the constructor.
		/// </summary>
		public ElementBuilder RootElement
		{
			get
			{
				return this.Root;
			}
		}
	}
}
