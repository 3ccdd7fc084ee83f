/*
 * Builds an in-memory XSL-FO schema in a single constructor pass. Each attribute and element name
 * is looked up or added in the supplied NameTable with a fixed number, and one attribute object is
 * created per name. Each object is registered in a hash table keyed by local-name code plus
 * namespace code. Attributes owned by the publish context's PropertyTable are registered alongside
 * the ones created here. Element nodes are then created, all handed that one attribute table, and
 * wired into a content tree through AddChild and AddChildren, mostly from three reusable groups of
 * block, inline and neutral elements.
 */
namespace Dalronia.Xml.Fo
{
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using System;
	using Dalronia.Collections;
	using Dalronia.Publisher;
	using Dalronia.Publisher.Schema.Alt;
	using Dalronia.Xml.Attributes;
	using Dalronia.Xml.Formatting;
	using Dalronia.Xml.Fo.Attributes;

	/// <summary>
	/// Schema for XSL-FO
	/// </summary>
	internal class FoSchema
	{
		/// <summary>
		/// Set once by the constructor and returned unchanged by PublishContext. The constructor
		/// also reads its PropertyTable, whose shared attributes are registered here, and passes
		/// the context to the instream-foreign-object element.
		/// </summary>
		private readonly PublishContext2 context;

		/// <summary>
		/// Holds every attribute this schema knows, filled through Add during construction. Keys
		/// are the local-name code plus the namespace code, with zero standing in for a null
		/// namespace. The same table reference is passed to each FoElement constructor below.
		/// </summary>
		internal readonly HashedStore<AttributeName> AttributeTable;
		/// <summary>
		/// Attribute objects created by the constructor, one per field, each registered in
		/// AttributeTable right after it is assigned. A field declared with the alias type can hold
		/// any subclass, and the constructor picks a specific class per attribute. Every attribute
		/// created here passes a null namespace except Lang.
		/// </summary>
		internal readonly AttributeDefinition SourceDocument;
		internal readonly AttributeDefinition Role;
		internal readonly AttributeDefinition AbsolutePosition;
		internal readonly AttributeDefinition RelativePosition;
		internal readonly AttributeDefinition Top;
		internal readonly AttributeDefinition Right;
		internal readonly AttributeDefinition Bottom;
		internal readonly AttributeDefinition Left;
		internal readonly AttributeDefinition Azimuth;
		internal readonly AttributeDefinition CueAfter;
		internal readonly AttributeDefinition CueBefore;
		internal readonly AttributeDefinition Elevation;
		internal readonly AttributeDefinition PauseAfter;
		internal readonly AttributeDefinition PauseBefore;
		internal readonly AttributeDefinition Pitch;
		internal readonly AttributeDefinition PitchRange;
		internal readonly AttributeDefinition PlayDuring;
		internal readonly AttributeDefinition Richness;
		internal readonly AttributeDefinition Speak;
		internal readonly AttributeDefinition SpeakHeader;
		internal readonly AttributeDefinition SpeakNumeral;
		internal readonly AttributeDefinition SpeakPunctuation;
		internal readonly AttributeDefinition SpeechRate;
		internal readonly AttributeDefinition Stress;
		internal readonly AttributeDefinition VoiceFamily;
		internal readonly AttributeDefinition Volume;
		/// <summary>
		/// These font fields use concrete types, not the alias. Style, variant, weight, size and
		/// family are later placed in the IStyleComponent array given to the Font shorthand, so
		/// each of those classes must implement that interface for the constructor to compile.
		/// </summary>
		internal readonly FontFaceAttribute FontFamily;
		internal readonly FontSelectionStrategyAttribute FontSelectionStrategy;
		internal readonly FontSizeAttribute FontSize;
		internal readonly FontStretchProperty FontStretch;
		internal readonly FontSizeAdjustProperty FontSizeAdjust;
		internal readonly FontStyleAttribute FontStyle;
		internal readonly FontVariantProperty FontVariant;
		internal readonly FontWeightAttribute FontWeight;
		internal readonly AttributeDefinition Country;
		internal readonly AttributeDefinition Language;
		internal readonly AttributeDefinition Script;
		internal readonly AttributeDefinition Hyphenate;
		internal readonly AttributeDefinition HyphenationCharacter;
		internal readonly AttributeDefinition HyphenationPushCharacterCount;
		internal readonly AttributeDefinition HyphenationRemainCharacterCount;
		internal readonly AttributeDefinition DisplayAlign;
		internal readonly AttributeDefinition RelativeAlign;
		internal readonly AttributeDefinition AllowedHeightScale;
		internal readonly AttributeDefinition AllowedWidthScale;
		internal readonly AttributeDefinition BlockProgressionDimension;
		internal readonly AttributeDefinition BlockProgressionDimensionMinimum;
		internal readonly AttributeDefinition BlockProgressionDimensionOptimum;
		internal readonly AttributeDefinition BlockProgressionDimensionMaximum;
		internal readonly AttributeDefinition ContentHeight;
		internal readonly AttributeDefinition ContentWidth;
		internal readonly AttributeDefinition Height;
		internal readonly AttributeDefinition InlineProgressionDimension;
		internal readonly AttributeDefinition InlineProgressionDimensionMinimum;
		internal readonly AttributeDefinition InlineProgressionDimensionOptimum;
		internal readonly AttributeDefinition InlineProgressionDimensionMaximum;
		internal readonly AttributeDefinition MaxHeight;
		internal readonly AttributeDefinition MaxWidth;
		internal readonly AttributeDefinition MinHeight;
		internal readonly AttributeDefinition MinWidth;
		internal readonly AttributeDefinition Scaling;
		internal readonly AttributeDefinition ScalingMethod;
		internal readonly AttributeDefinition Width;
		internal readonly AttributeDefinition HyphenationKeep;
		internal readonly AttributeDefinition HyphenationLadderCount;
		internal readonly AttributeDefinition LastLineEndIndent;
		internal readonly AttributeDefinition LineHeight;
		internal readonly AttributeDefinition LineHeightMinimum;
		internal readonly AttributeDefinition LineHeightOptimum;
		internal readonly AttributeDefinition LineHeightMaximum;
		internal readonly AttributeDefinition LineHeightConditionality;
		internal readonly AttributeDefinition LineHeightPrecedence;
		internal readonly AttributeDefinition LineHeightShiftAdjustment;
		internal readonly AttributeDefinition LineStackingStrategy;
		internal readonly AttributeDefinition LinefeedTreatment;
		internal readonly AttributeDefinition WhiteSpaceTreatment;
		internal readonly AttributeDefinition TextAlign;
		internal readonly AttributeDefinition TextAlignLast;
		internal readonly AttributeDefinition TextIndent;
		internal readonly AttributeDefinition WhiteSpaceCollapse;
		internal readonly AttributeDefinition WrapOption;
		internal readonly AttributeDefinition Character;
		internal readonly AttributeDefinition LetterSpacing;
		internal readonly AttributeDefinition LetterSpacingMinimum;
		internal readonly AttributeDefinition LetterSpacingOptimum;
		internal readonly AttributeDefinition LetterSpacingMaximum;
		internal readonly AttributeDefinition LetterSpacingConditionality;
		internal readonly AttributeDefinition LetterSpacingPrecedence;
		internal readonly AttributeDefinition SuppressAtLineBreak;
		internal readonly AttributeDefinition TextDecoration;
		internal readonly AttributeDefinition TextShadow;
		internal readonly AttributeDefinition TextTransform;
		internal readonly AttributeDefinition TreatAsWordSpace;
		internal readonly AttributeDefinition WordSpacing;
		internal readonly AttributeDefinition WordSpacingMinimum;
		internal readonly AttributeDefinition WordSpacingOptimum;
		internal readonly AttributeDefinition WordSpacingMaximum;
		internal readonly AttributeDefinition WordSpacingConditionality;
		internal readonly AttributeDefinition WordSpacingPrecedence;
		internal readonly AttributeDefinition color;
		internal readonly AttributeDefinition ColorProfileName;
		internal readonly AttributeDefinition RenderingIntent;
		internal readonly AttributeDefinition Clear;
		internal readonly AttributeDefinition Float;
		internal readonly AttributeDefinition IntrusionDisplace;
		internal readonly AttributeDefinition BreakAfter;
		internal readonly AttributeDefinition BreakBefore;
		internal readonly AttributeDefinition KeepTogether;
		internal readonly AttributeDefinition KeepTogetherWithinLine;
		internal readonly AttributeDefinition KeepTogetherWithinColumn;
		internal readonly AttributeDefinition KeepTogetherWithinPage;
		internal readonly AttributeDefinition KeepWithNext;
		internal readonly AttributeDefinition KeepWithNextWithinLine;
		internal readonly AttributeDefinition KeepWithNextWithinColumn;
		internal readonly AttributeDefinition KeepWithNextWithinPage;
		internal readonly AttributeDefinition KeepWithPrevious;
		internal readonly AttributeDefinition KeepWithPreviousWithinLine;
		internal readonly AttributeDefinition KeepWithPreviousWithinColumn;
		internal readonly AttributeDefinition KeepWithPreviousWithinPage;
		internal readonly AttributeDefinition Orphans;
		internal readonly AttributeDefinition Widows;
		internal readonly AttributeDefinition Clip;
		internal readonly AttributeDefinition Overflow;
		internal readonly AttributeDefinition ReferenceOrientation;
		internal readonly AttributeDefinition Span;
		internal readonly AttributeDefinition LeaderAlignment;
		internal readonly AttributeDefinition LeaderPattern;
		internal readonly AttributeDefinition LeaderPatternWidth;
		internal readonly AttributeDefinition LeaderLength;
		internal readonly AttributeDefinition LeaderLengthMinimum;
		internal readonly AttributeDefinition LeaderLengthOptimum;
		internal readonly AttributeDefinition LeaderLengthMaximum;
		internal readonly AttributeDefinition RuleStyle;
		internal readonly AttributeDefinition RuleThickness;
		internal readonly AttributeDefinition ActiveState;
		internal readonly AttributeDefinition AutoRestore;
		internal readonly AttributeDefinition CaseName;
		internal readonly AttributeDefinition CaseTitle;
		internal readonly AttributeDefinition DestinationPlacementOffset;
		internal readonly AttributeDefinition ExternalDestination;
		internal readonly AttributeDefinition IndicateDestination;
		internal readonly AttributeDefinition InternalDestination;
		internal readonly AttributeDefinition ShowDestination;
		internal readonly AttributeDefinition StartingState;
		internal readonly AttributeDefinition SwitchTo;
		internal readonly AttributeDefinition TargetPresentationContext;
		internal readonly AttributeDefinition TargetProcessingContext;
		internal readonly AttributeDefinition TargetStylesheet;
		internal readonly AttributeDefinition IndexClass;
		internal readonly AttributeDefinition IndexKey;
		internal readonly AttributeDefinition PageNumberTreatment;
		internal readonly AttributeDefinition MergeRangesAcrossIndexKeyReferences;
		internal readonly AttributeDefinition MergeSequentialPageNumbers;
		internal readonly AttributeDefinition MergePagesAcrossIndexKeyReferences;
		internal readonly AttributeDefinition RefIndexKey;
		internal readonly AttributeDefinition MarkerClassName;
		internal readonly AttributeDefinition RetrieveBoundaryWithinTable;
		internal readonly AttributeDefinition RetrieveClassName;
		internal readonly AttributeDefinition RetrievePosition;
		internal readonly AttributeDefinition RetrieveBoundary;
		internal readonly AttributeDefinition RetrievePositionWithinTable;
		internal readonly AttributeDefinition Format;
		internal readonly AttributeDefinition GroupingSeparator;
		internal readonly AttributeDefinition GroupingSize;
		internal readonly AttributeDefinition LetterValue;
		internal readonly AttributeDefinition BlankOrNotBlank;
		internal readonly AttributeDefinition ColumnCount;
		internal readonly AttributeDefinition ColumnGap;
		internal readonly AttributeDefinition Extent;
		internal readonly AttributeDefinition FlowName;
		internal readonly AttributeDefinition ForcePageCount;
		internal readonly AttributeDefinition InitialPageNumber;
		internal readonly AttributeDefinition MasterName;
		internal readonly AttributeDefinition MasterReference;
		internal readonly AttributeDefinition MaximumRepeats;
		internal readonly AttributeDefinition MediaUsage;
		internal readonly AttributeDefinition OddOrEven;
		internal readonly AttributeDefinition PageHeight;
		internal readonly AttributeDefinition PagePosition;
		internal readonly AttributeDefinition PageWidth;
		internal readonly AttributeDefinition Precedence;
		internal readonly AttributeDefinition RegionName;
		internal readonly AttributeDefinition FlowMapName;
		internal readonly AttributeDefinition FlowMapReference;
		internal readonly AttributeDefinition FlowNameReference;
		internal readonly AttributeDefinition RegionNameReference;
		internal readonly AttributeDefinition BorderAfterPrecedence;
		internal readonly AttributeDefinition BorderBeforePrecedence;
		internal readonly AttributeDefinition BorderCollapse;
		internal readonly AttributeDefinition BorderEndPrecedence;
		internal readonly AttributeDefinition BorderSeparation;
		internal readonly AttributeDefinition BorderSeparationBlockProgressionDirection;
		internal readonly AttributeDefinition BorderSeparationInlineProgressionDirection;
		internal readonly AttributeDefinition BorderStartPrecedence;
		internal readonly AttributeDefinition CaptionSide;
		internal readonly AttributeDefinition ColumnNumber;
		internal readonly AttributeDefinition ColumnWidth;
		internal readonly AttributeDefinition EmptyCells;
		internal readonly AttributeDefinition EndsRow;
		internal readonly AttributeDefinition NumberColumnsRepeated;
		internal readonly AttributeDefinition NumberColumnsSpanned;
		internal readonly AttributeDefinition NumberRowsSpanned;
		internal readonly AttributeDefinition StartsRow;
		internal readonly AttributeDefinition TableLayout;
		internal readonly AttributeDefinition TableOmitFooterAtBreak;
		internal readonly AttributeDefinition TableOmitHeaderAtBreak;
		internal readonly AttributeDefinition Direction;
		internal readonly AttributeDefinition GlyphOrientationHorizontal;
		internal readonly AttributeDefinition GlyphOrientationVertical;
		internal readonly AttributeDefinition TextAltitude;
		internal readonly AttributeDefinition TextDepth;
		internal readonly AttributeDefinition UnicodeBidi;
		internal readonly AttributeDefinition WritingMode;
		internal readonly AttributeDefinition ChangeBarClass;
		internal readonly AttributeDefinition ChangeBarColor;
		internal readonly AttributeDefinition ChangeBarOffset;
		internal readonly AttributeDefinition ChangeBarPlacement;
		internal readonly AttributeDefinition ChangeBarStyle;
		internal readonly AttributeDefinition ChangeBarWidth;
		internal readonly AttributeDefinition ContentType;
		internal readonly AttributeDefinition Id;
		internal readonly AttributeDefinition IntrinsicScaleValue;
		internal readonly AttributeDefinition PageCitationStrategy;
		internal readonly AttributeDefinition ProvisionalLabelSeparation;
		internal readonly AttributeDefinition ProvisionalDistanceBetweenStarts;
		internal readonly AttributeDefinition RefId;
		internal readonly AttributeDefinition ScaleOption;
		internal readonly AttributeDefinition ScoreSpaces;
		internal readonly AttributeDefinition Src;
		internal readonly AttributeDefinition Visibility;
		internal readonly AttributeDefinition ZIndex;
		internal readonly AttributeDefinition Cue;
		internal readonly AttributeDefinition Font;
		internal readonly AttributeDefinition PageBreakAfter;
		internal readonly AttributeDefinition PageBreakBefore;
		internal readonly AttributeDefinition PageBreakInside;
		internal readonly AttributeDefinition Pause;
		internal readonly AttributeDefinition Position;
		internal readonly AttributeDefinition Size;
		internal readonly AttributeDefinition XmlSpace;
		internal readonly AttributeDefinition WhiteSpace;
		internal readonly AttributeDefinition Lang;
		/// <summary>
		/// Element nodes, each created once in the constructor and then linked to the child nodes
		/// passed to its AddChild or AddChildren calls. Every element except PcData is built with
		/// the XSL-FO namespace tag.
		/// </summary>
		internal readonly FoElement PcData;
		/// <summary>
		/// Top node of the tree, also returned by RootElement. Its children are the layout master
		/// set, declarations, bookmark tree, page sequence and page sequence wrapper nodes.
		/// </summary>
		internal readonly FoElement Root;
		internal readonly FoElement Declarations;
		internal readonly FoElement ColorProfile;
		internal readonly FoElement PageSequence;
		internal readonly FoElement PageSequenceWrapper;
		internal readonly FoElement LayoutMasterSet;
		internal readonly FoElement PageSequenceMaster;
		internal readonly FoElement SinglePageMasterReference;
		internal readonly FoElement RepeatablePageMasterReference;
		internal readonly FoElement RepeatablePageMasterAlternatives;
		internal readonly FoElement ConditionalPageMasterReference;
		internal readonly FoElement SimplePageMaster;
		internal readonly FoElement RegionBody;
		internal readonly FoElement RegionBefore;
		internal readonly FoElement RegionAfter;
		internal readonly FoElement RegionStart;
		internal readonly FoElement RegionEnd;
		internal readonly FoElement Flow;
		internal readonly FoElement StaticContent;
		internal readonly FoElement Title;
		internal readonly FoElement FlowMap;
		internal readonly FoElement FlowAssignment;
		internal readonly FoElement FlowSourceList;
		internal readonly FoElement FlowNameSpecifier;
		internal readonly FoElement FlowTargetList;
		internal readonly FoElement RegionNameSpecifier;
		internal readonly FoElement Block;
		internal readonly FoElement BlockContainer;
		internal readonly FoElement BidiOverride;
		internal readonly FoElement CharacterElement;
		internal readonly FoElement InitialPropertySet;
		internal readonly FoElement ExternalGraphic;
		internal readonly FoElement InstreamForeignObject;
		internal readonly FoElement Inline;
		internal readonly FoElement InlineContainer;
		internal readonly FoElement Leader;
		internal readonly FoElement PageNumber;
		internal readonly FoElement PageNumberCitation;
		internal readonly FoElement PageNumberCitationLast;
		internal readonly FoElement FolioPrefix;
		internal readonly FoElement FolioSuffix;
		internal readonly FoElement ScalingValueCitation;
		internal readonly FoElement TableAndCaption;
		internal readonly FoElement Table;
		internal readonly FoElement TableColumn;
		internal readonly FoElement TableCaption;
		internal readonly FoElement TableHeader;
		internal readonly FoElement TableFooter;
		internal readonly FoElement TableBody;
		internal readonly FoElement TableRow;
		internal readonly FoElement TableCell;
		internal readonly FoElement ListBlock;
		internal readonly FoElement ListItem;
		internal readonly FoElement ListItemBody;
		internal readonly FoElement ListItemLabel;
		internal readonly FoElement BasicLink;
		internal readonly FoElement MultiSwitch;
		internal readonly FoElement MultiCase;
		internal readonly FoElement MultiToggle;
		internal readonly FoElement MultiProperties;
		internal readonly FoElement MultiPropertySet;
		internal readonly FoElement IndexPageNumberPrefix;
		internal readonly FoElement IndexPageNumberSuffix;
		internal readonly FoElement IndexRangeBegin;
		internal readonly FoElement IndexRangeEnd;
		internal readonly FoElement IndexKeyReference;
		internal readonly FoElement IndexPageCitationList;
		internal readonly FoElement IndexPageCitationListSeparator;
		internal readonly FoElement IndexPageCitationRangeSeparator;
		internal readonly FoElement BookmarkTree;
		internal readonly FoElement Bookmark;
		internal readonly FoElement BookmarkTitle;
		internal readonly FoElement FloatElement;
		internal readonly FoElement Footnote;
		internal readonly FoElement FootnoteBody;
		internal readonly FoElement ChangeBarBegin;
		internal readonly FoElement ChangeBarEnd;
		internal readonly FoElement Wrapper;
		internal readonly FoElement Marker;
		internal readonly FoElement RetrieveMarker;
		internal readonly FoElement RetrieveTableMarker;

		/// <summary>
		/// Gets the publish context
		/// </summary>
		public PublishContext2 PublishContext
		{
			// Returns the context captured by the constructor. The field is readonly, so the value
			// cannot change after construction.
			get { return context; }
		}

		/// <summary>
		/// Creates a new Schema
		/// </summary>
		/// <param name="nameTable">nameTable</param>
		/// <param name="publishContext">publishContext</param>
		/// <param name="documentSchema">documentSchema</param>
		public FoSchema(NameTable nameTable, PublishContext2 publishContext, DocumentSchema documentSchema)
		{
			// Ensures the XML namespace URI has an entry before the indexer read below. If the
			// entry already exists it is left alone, so its code is whatever it was given when
			// first added, not necessarily the number passed here. That code becomes part of
			// Lang's key in Add.
			if (!nameTable.ContainsKey("http://www.w3.org/XML/1998/namespace"))
			{
				nameTable.GetOrAdd("http://www.w3.org/XML/1998/namespace", 16777216);
			}

			// Reads the entry back through the indexer; after the guard above it exists either
			// way. The resulting tag is used only as Lang's namespace.
			Tag xmlNamespace = nameTable["http://www.w3.org/XML/1998/namespace"];
			context = publishContext;
			// Shared property objects from the publish context. This constructor registers them in
			// AttributeTable but stores none of them in its own fields, apart from the one
			// assigned to XmlSpace.
			PropertyTable properties = publishContext.Properties;
			// Each FoSchema gets its own table object, so two schemas built over the same
			// NameTable keep separate registrations.
			AttributeTable = new HashedStore<AttributeName>();

			// Every attribute takes the same three steps: the name is looked up or added in the
			// NameTable with a fixed number, the attribute is built with a null namespace, and it
			// is registered with Add. Add must follow the assignment. Called earlier, it would
			// receive the still-unset readonly field, which is null, and dereferencing LocalName
			// in Add would throw.
			SourceDocument = new SourceDocumentAttribute(null, nameTable.GetOrAdd("source-document", 3942));
			Add(SourceDocument);
			Role = new RoleAttribute(null, nameTable.GetOrAdd("role", 3531));
			Add(Role);
			AbsolutePosition = new AbsolutePositionAttribute(null, nameTable.GetOrAdd("absolute-position", 7));
			Add(AbsolutePosition);

			// Relative-position is created with its own class, unlike the four edge offsets that
			// follow.
			RelativePosition = new RelativePositionAttribute(null, nameTable.GetOrAdd("relative-position", 3453));
			Add(RelativePosition);
			// Top, Right, Bottom and Left share TextWrapProperty and differ only in name and
			// number. If each tag's Code equals the number given to GetOrAdd, the key for top is
			// 4405 + 0 = 4405, since there is no namespace.
			Top = new TextWrapProperty(null, nameTable.GetOrAdd("top", 4405));
			Add(Top);
			Right = new TextWrapProperty(null, nameTable.GetOrAdd("right", 3520));
			Add(Right);
			Bottom = new TextWrapProperty(null, nameTable.GetOrAdd("bottom", 520));
			Add(Bottom);
			Left = new TextWrapProperty(null, nameTable.GetOrAdd("left", 2308));
			Add(Left);
			// The aural attributes from azimuth to volume are plain instances of the alias type,
			// with no subclass. The (Tag) cast gives the null literal a type, so overload
			// resolution reads it as a Tag argument.
			Azimuth = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("azimuth", 291));
			Add(Azimuth);
			CueAfter = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("cue-after", 994));
			Add(CueAfter);
			CueBefore = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("cue-before", 995));
			Add(CueBefore);
			Elevation = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("elevation", 1411));
			Add(Elevation);
			PauseAfter = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("pause-after", 3130));
			Add(PauseAfter);
			PauseBefore = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("pause-before", 3131));
			Add(PauseBefore);
			Pitch = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("pitch", 3173));
			Add(Pitch);
			PitchRange = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("pitch-range", 3174));
			Add(PitchRange);
			PlayDuring = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("play-during", 3200));
			Add(PlayDuring);
			Richness = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("richness", 3516));
			Add(Richness);
			Speak = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("speak", 3997));
			Add(Speak);
			SpeakHeader = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("speak-header", 3998));
			Add(SpeakHeader);
			SpeakNumeral = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("speak-numeral", 3999));
			Add(SpeakNumeral);
			SpeakPunctuation = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("speak-punctuation", 4000));
			Add(SpeakPunctuation);
			SpeechRate = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("speech-rate", 4005));
			Add(SpeechRate);
			Stress = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("stress", 4089));
			Add(Stress);
			VoiceFamily = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("voice-family", 4661));
			Add(VoiceFamily);
			Volume = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("volume", 4665));
			Add(Volume);
			// Background, border, padding, margin and space attributes are not built here. The
			// schema registers whatever instances the PropertyTable exposes, using the same key
			// rule as locally built attributes.
			Add(properties.BackgroundAttachment);
			Add(properties.BackgroundColor);
			Add(properties.BackgroundImage);
			Add(properties.BackgroundRepeat);
			Add(properties.BackgroundPositionHorizontal);
			Add(properties.BackgroundPositionVertical);
			Add(properties.BackgroundBreak);
			Add(properties.BackgroundOrigin);
			Add(properties.BackgroundSize);
			Add(properties.BackgroundClip);
			Add(properties.Border);
			Add(properties.BorderBeforeColor);
			Add(properties.BorderBeforeStyle);
			Add(properties.BorderBeforeWidth);
			Add(properties.BorderBeforeWidthLength);
			Add(properties.BorderBeforeWidthConditionality);
			Add(properties.BorderAfter);
			Add(properties.BorderAfterColor);
			Add(properties.BorderAfterStyle);
			Add(properties.BorderAfterWidth);
			Add(properties.BorderAfterWidthLength);
			Add(properties.BorderAfterWidthConditionality);
			Add(properties.BorderStart);
			Add(properties.BorderStartColor);
			Add(properties.BorderStartStyle);
			Add(properties.BorderStartWidth);
			Add(properties.BorderStartWidthLength);
			Add(properties.BorderStartWidthConditionality);
			Add(properties.BorderEnd);
			Add(properties.BorderEndColor);
			Add(properties.BorderEndStyle);
			Add(properties.BorderEndWidth);
			Add(properties.BorderEndWidthLength);
			Add(properties.BorderEndWidthConditionality);
			Add(properties.BorderTop);
			Add(properties.BorderTopColor);
			Add(properties.BorderTopStyle);
			Add(properties.BorderTopWidth);
			Add(properties.BorderBottom);
			Add(properties.BorderBottomColor);
			Add(properties.BorderBottomStyle);
			Add(properties.BorderBottomWidth);
			Add(properties.BorderLeft);
			Add(properties.BorderLeftColor);
			Add(properties.BorderLeftStyle);
			Add(properties.BorderLeftWidth);
			Add(properties.BorderRight);
			Add(properties.BorderRightColor);
			Add(properties.BorderRightStyle);
			Add(properties.BorderRightWidth);
			Add(properties.BorderBreak);
			Add(properties.BorderImage);
			Add(properties.BorderRadius);
			Add(properties.BorderWidth);
			Add(properties.BorderColor);
			Add(properties.BorderStyle);
			Add(properties.BorderShorthand);
			Add(properties.BorderSpacing);
			Add(properties.PaddingBefore);
			Add(properties.PaddingBeforeLength);
			Add(properties.PaddingBeforeConditionality);
			Add(properties.PaddingAfter);
			Add(properties.PaddingAfterLength);
			Add(properties.PaddingAfterConditionality);
			Add(properties.PaddingStart);
			Add(properties.PaddingStartLength);
			Add(properties.PaddingStartConditionality);
			Add(properties.PaddingEnd);
			Add(properties.PaddingEndLength);
			Add(properties.PaddingEndConditionality);
			Add(properties.PaddingTop);
			Add(properties.PaddingBottom);
			Add(properties.PaddingLeft);
			Add(properties.PaddingRight);
			Add(properties.Padding);
			Add(properties.MarginTop);
			Add(properties.MarginBottom);
			Add(properties.MarginLeft);
			Add(properties.MarginRight);
			Add(properties.SpaceBefore);
			Add(properties.SpaceBeforeMinimum);
			Add(properties.SpaceBeforeOptimum);
			Add(properties.SpaceBeforeMaximum);
			Add(properties.SpaceBeforeConditionality);
			Add(properties.SpaceBeforePrecedence);
			Add(properties.SpaceAfter);
			Add(properties.SpaceAfterMinimum);
			Add(properties.SpaceAfterOptimum);
			Add(properties.SpaceAfterMaximum);
			Add(properties.SpaceAfterConditionality);
			Add(properties.SpaceAfterPrecedence);
			Add(properties.StartIndent);
			Add(properties.EndIndent);
			Add(properties.SpaceEnd);
			Add(properties.SpaceEndMinimum);
			Add(properties.SpaceEndOptimum);
			Add(properties.SpaceEndMaximum);
			Add(properties.SpaceEndConditionality);
			Add(properties.SpaceEndPrecedence);
			Add(properties.SpaceStart);
			Add(properties.SpaceStartMinimum);
			Add(properties.SpaceStartOptimum);
			Add(properties.SpaceStartMaximum);
			Add(properties.SpaceStartConditionality);
			Add(properties.SpaceStartPrecedence);
			Add(properties.Margin);
			// The font attributes are assigned here, well before the Font shorthand near the end
			// of the attribute block. That shorthand reads five of these fields, so they must
			// already be set when it is constructed.
			FontFamily = new FontFaceAttribute((Tag)null, nameTable.GetOrAdd("font-family", 1704));
			Add(FontFamily);
			FontSelectionStrategy = new FontSelectionStrategyAttribute(null, nameTable.GetOrAdd("font-selection-strategy", 1706));
			Add(FontSelectionStrategy);
			FontSize = new FontSizeAttribute((Tag)null, nameTable.GetOrAdd("font-size", 1707));
			Add(FontSize);
			FontStretch = new FontStretchProperty(null, nameTable.GetOrAdd("font-stretch", 1710));
			Add(FontStretch);
			FontSizeAdjust = new FontSizeAdjustProperty(null, nameTable.GetOrAdd("font-size-adjust", 1708));
			Add(FontSizeAdjust);
			FontStyle = new FontStyleAttribute((Tag)null, nameTable.GetOrAdd("font-style", 1711));
			Add(FontStyle);
			FontVariant = new FontVariantProperty(null, nameTable.GetOrAdd("font-variant", 1712));
			Add(FontVariant);
			FontWeight = new FontWeightAttribute((Tag)null, nameTable.GetOrAdd("font-weight", 1713));
			Add(FontWeight);
			Country = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("country", 939));
			Add(Country);
			Language = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("language", 2256));
			Add(Language);

			Script = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("script", 3658));
			Add(Script);
			// Hyphenate, Precedence and ScoreSpaces share BooleanPropertyAttribute and differ only
			// in the two trailing flags: false/true here, false/false for precedence and true/true
			// for score-spaces.
			Hyphenate = new BooleanPropertyAttribute(null, nameTable.GetOrAdd("hyphenate", 2030), false, true);
			Add(Hyphenate);
			HyphenationCharacter = new HyphenationCharacterAttribute(null, nameTable.GetOrAdd("hyphenation-character", 2031));
			Add(HyphenationCharacter);
			// Push and remain counts share HyphenationCharacterCountAttribute and are told apart
			// only by their names.
			HyphenationPushCharacterCount = new HyphenationCharacterCountAttribute(null, nameTable.GetOrAdd("hyphenation-push-character-count", 2034));
			Add(HyphenationPushCharacterCount);
			HyphenationRemainCharacterCount = new HyphenationCharacterCountAttribute(null, nameTable.GetOrAdd("hyphenation-remain-character-count", 2035));
			Add(HyphenationRemainCharacterCount);
			// Baseline attributes from the property table are registered between locally built
			// ones. Add computes keys from codes, not from call position, so their placement in
			// this sequence does not change their keys.
			Add(properties.AlignmentAdjust);
			Add(properties.AlignmentBaseline);
			Add(properties.BaselineShift);
			DisplayAlign = new DisplayAlignAttribute(null, nameTable.GetOrAdd("display-align", 1238));
			Add(DisplayAlign);
			Add(properties.DominantBaseline);
			RelativeAlign = new RelativeAlignAttribute(null, nameTable.GetOrAdd("relative-align", 3452));
			Add(RelativeAlign);
			// Allowed height and width scales share AllowedScaleAttribute.
			AllowedHeightScale = new AllowedScaleAttribute(null, nameTable.GetOrAdd("allowed-height-scale", 98));
			Add(AllowedHeightScale);
			AllowedWidthScale = new AllowedScaleAttribute(null, nameTable.GetOrAdd("allowed-width-scale", 99));
			Add(AllowedWidthScale);
			// BlockProgressionDimension is assigned before its three components because each
			// component constructor receives this field as its parent. If the components came
			// first, they would read the readonly field while it is still null.
			BlockProgressionDimension = new LengthProperty(null, nameTable.GetOrAdd("block-progression-dimension", 416));
			Add(BlockProgressionDimension);
			// Each component is registered under its own dotted name, such as
			// block-progression-dimension.minimum. A lookup therefore finds the component and its
			// parent as separate entries with separate keys.
			BlockProgressionDimensionMinimum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("block-progression-dimension.minimum", 418), BlockProgressionDimension);
			Add(BlockProgressionDimensionMinimum);
			BlockProgressionDimensionOptimum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("block-progression-dimension.optimum", 419), BlockProgressionDimension);
			Add(BlockProgressionDimensionOptimum);
			BlockProgressionDimensionMaximum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("block-progression-dimension.maximum", 417), BlockProgressionDimension);
			Add(BlockProgressionDimensionMaximum);
			// Content height and width share ContentDimensionAttribute, a class separate from the
			// LengthProperty used for height and width.
			ContentHeight = new ContentDimensionAttribute(null, nameTable.GetOrAdd("content-height", 901));
			Add(ContentHeight);
			ContentWidth = new ContentDimensionAttribute(null, nameTable.GetOrAdd("content-width", 903));
			Add(ContentWidth);
			// Height, width, the two progression dimensions, and the min and max sizes all use
			// LengthProperty. Only the two progression dimensions get component attributes.
			Height = new LengthProperty(null, nameTable.GetOrAdd("height", 1935));
			Add(Height);
			InlineProgressionDimension = new LengthProperty(null, nameTable.GetOrAdd("inline-progression-dimension", 2124));
			Add(InlineProgressionDimension);
			InlineProgressionDimensionMinimum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("inline-progression-dimension.minimum", 2126), InlineProgressionDimension);
			Add(InlineProgressionDimensionMinimum);
			InlineProgressionDimensionOptimum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("inline-progression-dimension.optimum", 2127), InlineProgressionDimension);
			Add(InlineProgressionDimensionOptimum);
			InlineProgressionDimensionMaximum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("inline-progression-dimension.maximum", 2125), InlineProgressionDimension);
			Add(InlineProgressionDimensionMaximum);

			MaxHeight = new LengthProperty(null, nameTable.GetOrAdd("max-height", 2566));
			Add(MaxHeight);
			MaxWidth = new LengthProperty(null, nameTable.GetOrAdd("max-width", 2567));
			Add(MaxWidth);
			MinHeight = new LengthProperty(null, nameTable.GetOrAdd("min-height", 2636));
			Add(MinHeight);
			MinWidth = new LengthProperty(null, nameTable.GetOrAdd("min-width", 2637));
			Add(MinWidth);
			Scaling = new ScalingAttribute(null, nameTable.GetOrAdd("scaling", 3635));
			Add(Scaling);
			ScalingMethod = new ScalingMethodAttribute(null, nameTable.GetOrAdd("scaling-method", 3636));
			Add(ScalingMethod);
			Width = new LengthProperty(null, nameTable.GetOrAdd("width", 4696));
			Add(Width);
			HyphenationKeep = new HyphenationKeepAttribute(null, nameTable.GetOrAdd("hyphenation-keep", 2032));
			Add(HyphenationKeep);
			HyphenationLadderCount = new HyphenationLadderCountAttribute(null, nameTable.GetOrAdd("hyphenation-ladder-count", 2033));
			Add(HyphenationLadderCount);
			// LastLineEndIndent and TextIndent share TextIndentProperty.
			LastLineEndIndent = new TextIndentProperty(null, nameTable.GetOrAdd("last-line-end-indent", 2260));
			Add(LastLineEndIndent);
			// LineHeight gets five components: minimum, optimum, maximum, conditionality and
			// precedence. All are built after it so they can take it as their parent. The first
			// three use LengthComponentAttribute; conditionality and precedence each use a
			// component class of their own.
			LineHeight = new LineHeightProperty(null, nameTable.GetOrAdd("line-height", 2357));
			Add(LineHeight);
			LineHeightMinimum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("line-height.minimum", 2360), LineHeight);
			Add(LineHeightMinimum);
			LineHeightOptimum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("line-height.optimum", 2361), LineHeight);
			Add(LineHeightOptimum);
			LineHeightMaximum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("line-height.maximum", 2359), LineHeight);
			Add(LineHeightMaximum);
			LineHeightConditionality = new Attributes.Components.ConditionalityComponentAttribute(null, nameTable.GetOrAdd("line-height.conditionality", 2358), LineHeight);
			Add(LineHeightConditionality);
			LineHeightPrecedence = new Attributes.Components.PrecedenceComponentAttribute(null, nameTable.GetOrAdd("line-height.precedence", 2362), LineHeight);
			Add(LineHeightPrecedence);
			LineHeightShiftAdjustment = new LineHeightShiftAdjustmentAttribute(null, nameTable.GetOrAdd("line-height-shift-adjustment", 2363));
			Add(LineHeightShiftAdjustment);
			LineStackingStrategy = new LineStackingStrategyAttribute(null, nameTable.GetOrAdd("line-stacking-strategy", 2364));
			Add(LineStackingStrategy);
			LinefeedTreatment = new LinefeedTreatmentAttribute(null, nameTable.GetOrAdd("linefeed-treatment", 2369));
			Add(LinefeedTreatment);
			WhiteSpaceTreatment = new WhiteSpaceTreatmentAttribute(null, nameTable.GetOrAdd("white-space-treatment", 4691));
			Add(WhiteSpaceTreatment);
			TextAlign = new TextAlignAttribute(null, nameTable.GetOrAdd("text-align", 4312));
			Add(TextAlign);
			TextAlignLast = new TextAlignLastAttribute(null, nameTable.GetOrAdd("text-align-last", 4313));
			Add(TextAlignLast);
			TextIndent = new TextIndentProperty(null, nameTable.GetOrAdd("text-indent", 4319));
			Add(TextIndent);
			WhiteSpaceCollapse = new TriStateBooleanAttribute(null, nameTable.GetOrAdd("white-space-collapse", 4690));
			Add(WhiteSpaceCollapse);
			WrapOption = new WrapOptionAttribute(null, nameTable.GetOrAdd("wrap-option", 4729));
			Add(WrapOption);
			// The character attribute's name and number are passed again when the fo:character
			// element is built. That element is never passed to Add, so only this attribute object
			// is keyed in AttributeTable.
			Character = new CharacterAttribute(null, nameTable.GetOrAdd("character", 671));
			Add(Character);
			// LetterSpacing and WordSpacing both use LetterSpacingProperty. Each gets the same
			// five-part component set as LineHeight, bound to its own parent field.
			LetterSpacing = new LetterSpacingProperty(null, nameTable.GetOrAdd("letter-spacing", 2326));
			Add(LetterSpacing);
			LetterSpacingMinimum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("letter-spacing.minimum", 2329), LetterSpacing);
			Add(LetterSpacingMinimum);
			LetterSpacingOptimum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("letter-spacing.optimum", 2330), LetterSpacing);
			Add(LetterSpacingOptimum);
			LetterSpacingMaximum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("letter-spacing.maximum", 2328), LetterSpacing);
			Add(LetterSpacingMaximum);
			LetterSpacingConditionality = new Attributes.Components.ConditionalityComponentAttribute(null, nameTable.GetOrAdd("letter-spacing.conditionality", 2327), LetterSpacing);
			Add(LetterSpacingConditionality);
			LetterSpacingPrecedence = new Attributes.Components.PrecedenceComponentAttribute(null, nameTable.GetOrAdd("letter-spacing.precedence", 2331), LetterSpacing);
			Add(LetterSpacingPrecedence);
			SuppressAtLineBreak = new SuppressAtLineBreakAttribute(null, nameTable.GetOrAdd("suppress-at-line-break", 4173));
			Add(SuppressAtLineBreak);
			TextDecoration = new TextDecorationProperty(null, nameTable.GetOrAdd("text-decoration", 4316));
			Add(TextDecoration);
			TextShadow = new TextShadowProperty(null, nameTable.GetOrAdd("text-shadow", 4323));
			Add(TextShadow);

			TextTransform = new TextTransformProperty(null, nameTable.GetOrAdd("text-transform", 4324));
			Add(TextTransform);
			TreatAsWordSpace = new TreatAsWordSpaceAttribute(null, nameTable.GetOrAdd("treat-as-word-space", 4438));
			Add(TreatAsWordSpace);
			WordSpacing = new LetterSpacingProperty(null, nameTable.GetOrAdd("word-spacing", 4706));
			Add(WordSpacing);
			WordSpacingMinimum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("word-spacing.minimum", 4709), WordSpacing);
			Add(WordSpacingMinimum);
			WordSpacingOptimum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("word-spacing.optimum", 4710), WordSpacing);
			Add(WordSpacingOptimum);
			WordSpacingMaximum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("word-spacing.maximum", 4708), WordSpacing);
			Add(WordSpacingMaximum);
			WordSpacingConditionality = new Attributes.Components.ConditionalityComponentAttribute(null, nameTable.GetOrAdd("word-spacing.conditionality", 4707), WordSpacing);
			Add(WordSpacingConditionality);
			WordSpacingPrecedence = new Attributes.Components.PrecedenceComponentAttribute(null, nameTable.GetOrAdd("word-spacing.precedence", 4711), WordSpacing);
			Add(WordSpacingPrecedence);
			// ColorAttribute here resolves through the using alias to the Dalronia.Xml.Attributes
			// type. An alias takes precedence over same-named types brought in by the
			// using-namespace directives in the same namespace body. The field keeps the
			// lower-case name color.
			color = new ColorAttribute((Tag)null, nameTable.GetOrAdd("color", 793));
			Add(color);
			ColorProfileName = new ColorProfileNameAttribute(null, nameTable.GetOrAdd("color-profile-name", 797));
			Add(ColorProfileName);
			RenderingIntent = new RenderingIntentAttribute(null, nameTable.GetOrAdd("rendering-intent", 3473));
			Add(RenderingIntent);
			// The float attribute uses the same name and number as FloatElement, built later. Only
			// this attribute object goes into AttributeTable.
			Clear = new ClearAttribute(null, nameTable.GetOrAdd("clear", 715));
			Add(Clear);
			Float = new FloatAttribute(null, nameTable.GetOrAdd("float", 1703));
			Add(Float);
			IntrusionDisplace = new IntrusionDisplaceAttribute(null, nameTable.GetOrAdd("intrusion-displace", 2165));
			Add(IntrusionDisplace);
			// Break-after and break-before share BreakAttribute.
			BreakAfter = new BreakAttribute(null, nameTable.GetOrAdd("break-after", 529));
			Add(BreakAfter);
			BreakBefore = new BreakAttribute(null, nameTable.GetOrAdd("break-before", 530));
			Add(BreakBefore);
			// The twelve keep attributes (three compound ones plus their within-line,
			// within-column and within-page parts) are separate KeepAttribute objects. Unlike the
			// length components, none of them receives its compound parent in the constructor.
			KeepTogether = new KeepAttribute(null, nameTable.GetOrAdd("keep-together", 2216));
			Add(KeepTogether);
			KeepTogetherWithinLine = new KeepAttribute(null, nameTable.GetOrAdd("keep-together.within-line", 2219));
			Add(KeepTogetherWithinLine);
			KeepTogetherWithinColumn = new KeepAttribute(null, nameTable.GetOrAdd("keep-together.within-column", 2218));
			Add(KeepTogetherWithinColumn);
			KeepTogetherWithinPage = new KeepAttribute(null, nameTable.GetOrAdd("keep-together.within-page", 2217));
			Add(KeepTogetherWithinPage);

			KeepWithNext = new KeepAttribute(null, nameTable.GetOrAdd("keep-with-next", 2220));
			Add(KeepWithNext);

			KeepWithNextWithinLine = new KeepAttribute(null, nameTable.GetOrAdd("keep-with-next.within-line", 2223));
			Add(KeepWithNextWithinLine);
			KeepWithNextWithinColumn = new KeepAttribute(null, nameTable.GetOrAdd("keep-with-next.within-column", 2222));
			Add(KeepWithNextWithinColumn);
			KeepWithNextWithinPage = new KeepAttribute(null, nameTable.GetOrAdd("keep-with-next.within-page", 2221));
			Add(KeepWithNextWithinPage);
			KeepWithPrevious = new KeepAttribute(null, nameTable.GetOrAdd("keep-with-previous", 2224));
			Add(KeepWithPrevious);
			KeepWithPreviousWithinLine = new KeepAttribute(null, nameTable.GetOrAdd("keep-with-previous.within-line", 2254));
			Add(KeepWithPreviousWithinLine);
			KeepWithPreviousWithinColumn = new KeepAttribute(null, nameTable.GetOrAdd("keep-with-previous.within-column", 2253));
			Add(KeepWithPreviousWithinColumn);
			KeepWithPreviousWithinPage = new KeepAttribute(null, nameTable.GetOrAdd("keep-with-previous.within-page", 2225));
			Add(KeepWithPreviousWithinPage);
			// Widows reuses OrphansProperty, so orphans and widows share one attribute class.
			Orphans = new OrphansProperty(null, nameTable.GetOrAdd("orphans", 3005));
			Add(Orphans);
			Widows = new OrphansProperty(null, nameTable.GetOrAdd("widows", 4695));
			Add(Widows);
			Clip = new ClipProperty(null, nameTable.GetOrAdd("clip", 726));
			Add(Clip);
			Overflow = new OverflowAttribute(null, nameTable.GetOrAdd("overflow", 3026));
			Add(Overflow);
			ReferenceOrientation = new ReferenceOrientationAttribute(null, nameTable.GetOrAdd("reference-orientation", 3414));
			Add(ReferenceOrientation);
			Span = new SpanAttribute(null, nameTable.GetOrAdd("span", 3984));
			Add(Span);
			// LeaderLength gets only minimum, optimum and maximum components, with no
			// conditionality or precedence component.
			LeaderAlignment = new LeaderAlignmentAttribute(null, nameTable.GetOrAdd("leader-alignment", 2300));
			Add(LeaderAlignment);
			LeaderPattern = new LeaderPatternAttribute(null, nameTable.GetOrAdd("leader-pattern", 2305));
			Add(LeaderPattern);
			LeaderPatternWidth = new LeaderPatternWidthAttribute(null, nameTable.GetOrAdd("leader-pattern-width", 2306));
			Add(LeaderPatternWidth);
			LeaderLength = new LeaderLengthAttribute(null, nameTable.GetOrAdd("leader-length", 2301));
			Add(LeaderLength);
			LeaderLengthMinimum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("leader-length.minimum", 2303), LeaderLength);
			Add(LeaderLengthMinimum);
			LeaderLengthOptimum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("leader-length.optimum", 2304), LeaderLength);
			Add(LeaderLengthOptimum);
			LeaderLengthMaximum = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("leader-length.maximum", 2302), LeaderLength);
			Add(LeaderLengthMaximum);
			RuleStyle = new RuleStyleAttribute(null, nameTable.GetOrAdd("rule-style", 3598));
			Add(RuleStyle);
			RuleThickness = new RuleThicknessAttribute(null, nameTable.GetOrAdd("rule-thickness", 3599));
			Add(RuleThickness);
			ActiveState = new ActiveStateAttribute(null, nameTable.GetOrAdd("active-state", 39));
			Add(ActiveState);
			// BooleanTraitAttribute is shared by auto-restore (false/true) and by
			// indicate-destination, ends-row, starts-row and both table-omit attributes, which all
			// pass false/false.
			AutoRestore = new BooleanTraitAttribute(null, nameTable.GetOrAdd("auto-restore", 249), false, true);
			Add(AutoRestore);
			CaseName = new NameAttribute(null, nameTable.GetOrAdd("case-name", 615));
			Add(CaseName);
			// StringAttribute resolves through its using alias to the Dalronia.Xml.Attributes
			// type. It is used for case-title, the external and internal destinations,
			// index-class, index-key, ref-index-key, master-name, master-reference and ref-id.
			CaseTitle = new StringAttribute(null, nameTable.GetOrAdd("case-title", 616));
			Add(CaseTitle);
			DestinationPlacementOffset = new DestinationPlacementOffsetAttribute(null, nameTable.GetOrAdd("destination-placement-offset", 1189));
			Add(DestinationPlacementOffset);
			ExternalDestination = new StringAttribute(null, nameTable.GetOrAdd("external-destination", 1512));
			Add(ExternalDestination);
			IndicateDestination = new BooleanTraitAttribute(null, nameTable.GetOrAdd("indicate-destination", 2113), false, false);
			Add(IndicateDestination);
			InternalDestination = new StringAttribute(null, nameTable.GetOrAdd("internal-destination", 2155));
			Add(InternalDestination);
			ShowDestination = new ShowDestinationAttribute(null, nameTable.GetOrAdd("show-destination", 3769));
			Add(ShowDestination);
			StartingState = new StartingStateAttribute(null, nameTable.GetOrAdd("starting-state", 4053));
			Add(StartingState);
			SwitchTo = new SwitchToAttribute(null, nameTable.GetOrAdd("switch-to", 4192));
			Add(SwitchTo);
			TargetPresentationContext = new TargetPresentationContextAttribute(null, nameTable.GetOrAdd("target-presentation-context", 4255));
			Add(TargetPresentationContext);
			TargetProcessingContext = new TargetProcessingContextAttribute(null, nameTable.GetOrAdd("target-processing-context", 4256));
			Add(TargetProcessingContext);
			TargetStylesheet = new TargetStylesheetAttribute(null, nameTable.GetOrAdd("target-stylesheet", 4257));
			Add(TargetStylesheet);
			IndexClass = new StringAttribute(null, nameTable.GetOrAdd("index-class", 2101));
			Add(IndexClass);
			IndexKey = new StringAttribute(null, nameTable.GetOrAdd("index-key", 2102));
			Add(IndexKey);
			PageNumberTreatment = new PageNumberTreatmentAttribute(null, nameTable.GetOrAdd("page-number-treatment", 3067));
			Add(PageNumberTreatment);
			// The three merge attributes share BorderCollapseAttribute and differ only in name and
			// number.
			MergeRangesAcrossIndexKeyReferences = new BorderCollapseAttribute(null, nameTable.GetOrAdd("merge-ranges-across-index-key-references", 2614));
			Add(MergeRangesAcrossIndexKeyReferences);
			MergeSequentialPageNumbers = new BorderCollapseAttribute(null, nameTable.GetOrAdd("merge-sequential-page-numbers", 2615));
			Add(MergeSequentialPageNumbers);
			MergePagesAcrossIndexKeyReferences = new BorderCollapseAttribute(null, nameTable.GetOrAdd("merge-pages-across-index-key-references", 2613));
			Add(MergePagesAcrossIndexKeyReferences);
			RefIndexKey = new StringAttribute(null, nameTable.GetOrAdd("ref-index-key", 3411));
			Add(RefIndexKey);
			// NameAttribute is shared by marker-class-name, retrieve-class-name, case-name,
			// flow-name, the flow-map name and reference, flow-name-reference,
			// region-name-reference and change-bar-class.
			MarkerClassName = new NameAttribute(null, nameTable.GetOrAdd("marker-class-name", 2524));
			Add(MarkerClassName);
			// The retrieve-boundary and retrieve-position pairs each have a separate class for the
			// plain form and the within-table form.
			RetrieveBoundaryWithinTable = new RetrieveBoundaryWithinTableAttribute(null, nameTable.GetOrAdd("retrieve-boundary-within-table", 3494));
			Add(RetrieveBoundaryWithinTable);
			RetrieveClassName = new NameAttribute(null, nameTable.GetOrAdd("retrieve-class-name", 3495));
			Add(RetrieveClassName);
			RetrievePosition = new RetrievePositionAttribute(null, nameTable.GetOrAdd("retrieve-position", 3497));
			Add(RetrievePosition);
			RetrieveBoundary = new RetrieveBoundaryAttribute(null, nameTable.GetOrAdd("retrieve-boundary", 3493));
			Add(RetrieveBoundary);
			RetrievePositionWithinTable = new RetrievePositionWithinTableAttribute(null, nameTable.GetOrAdd("retrieve-position-within-table", 3498));
			Add(RetrievePositionWithinTable);
			// Grouping-separator reuses CharacterAttribute, the class built for the character
			// attribute.
			Format = new FormatAttribute(null, nameTable.GetOrAdd("format", 1753));
			Add(Format);
			GroupingSeparator = new CharacterAttribute(null, nameTable.GetOrAdd("grouping-separator", 1865));
			Add(GroupingSeparator);
			GroupingSize = new GroupingSizeAttribute(null, nameTable.GetOrAdd("grouping-size", 1866));
			Add(GroupingSize);
			LetterValue = new LetterValueAttribute(null, nameTable.GetOrAdd("letter-value", 2332));
			Add(LetterValue);
			BlankOrNotBlank = new BlankOrNotBlankAttribute(null, nameTable.GetOrAdd("blank-or-not-blank", 395));
			Add(BlankOrNotBlank);
			ColumnCount = new ColumnCountAttribute(null, nameTable.GetOrAdd("column-count", 819));
			Add(ColumnCount);
			// Column-gap uses DefaultLengthAttribute, unlike the other lengths, which use
			// LengthProperty.
			ColumnGap = new DefaultLengthAttribute(null, nameTable.GetOrAdd("column-gap", 820));
			Add(ColumnGap);
			Extent = new ExtentAttribute(null, nameTable.GetOrAdd("extent", 1511));
			Add(Extent);
			FlowName = new NameAttribute(null, nameTable.GetOrAdd("flow-name", 1665));
			Add(FlowName);
			ForcePageCount = new ForcePageCountAttribute(null, nameTable.GetOrAdd("force-page-count", 1742));
			Add(ForcePageCount);
			InitialPageNumber = new InitialPageNumberAttribute(null, nameTable.GetOrAdd("initial-page-number", 2115));
			Add(InitialPageNumber);
			MasterName = new StringAttribute(null, nameTable.GetOrAdd("master-name", 2548));
			Add(MasterName);
			MasterReference = new StringAttribute(null, nameTable.GetOrAdd("master-reference", 2549));
			Add(MasterReference);
			MaximumRepeats = new MaximumRepeatsAttribute(null, nameTable.GetOrAdd("maximum-repeats", 2572));
			Add(MaximumRepeats);
			MediaUsage = new PaginationAttribute(null, nameTable.GetOrAdd("media-usage", 2599));
			Add(MediaUsage);
			OddOrEven = new OddOrEvenAttribute(null, nameTable.GetOrAdd("odd-or-even", 2905));
			Add(OddOrEven);
			// Page height and width share PageDimensionAttribute.
			PageHeight = new PageDimensionAttribute(null, nameTable.GetOrAdd("page-height", 3063));
			Add(PageHeight);
			PagePosition = new PagePositionAttribute(null, nameTable.GetOrAdd("page-position", 3068));
			Add(PagePosition);
			PageWidth = new PageDimensionAttribute(null, nameTable.GetOrAdd("page-width", 3072));
			Add(PageWidth);
			Precedence = new BooleanPropertyAttribute(null, nameTable.GetOrAdd("precedence", 3228), false, false);
			Add(Precedence);
			RegionName = new RegionNameAttribute(null, nameTable.GetOrAdd("region-name", 3437));
			Add(RegionName);
			FlowMapName = new NameAttribute(null, nameTable.GetOrAdd("flow-map-name", 1663));
			Add(FlowMapName);
			FlowMapReference = new NameAttribute(null, nameTable.GetOrAdd("flow-map-reference", 1664));
			Add(FlowMapReference);
			FlowNameReference = new NameAttribute(null, nameTable.GetOrAdd("flow-name-reference", 1666));
			Add(FlowNameReference);
			RegionNameReference = new NameAttribute(null, nameTable.GetOrAdd("region-name-reference", 3438));
			Add(RegionNameReference);
			// The before, after, start and end border precedences share BorderPrecedenceAttribute.
			// Their registrations are spread among the other table attributes.
			BorderAfterPrecedence = new BorderPrecedenceAttribute(null, nameTable.GetOrAdd("border-after-precedence", 451));
			Add(BorderAfterPrecedence);
			BorderBeforePrecedence = new BorderPrecedenceAttribute(null, nameTable.GetOrAdd("border-before-precedence", 458));
			Add(BorderBeforePrecedence);
			BorderCollapse = new BorderCollapsingAttribute(null, nameTable.GetOrAdd("border-collapse", 468));
			Add(BorderCollapse);
			BorderEndPrecedence = new BorderPrecedenceAttribute(null, nameTable.GetOrAdd("border-end-precedence", 472));
			Add(BorderEndPrecedence);
			// BorderSeparation is built before its two direction components, which receive it as
			// their parent, as with the other component sets.
			BorderSeparation = new BorderSeparationAttribute(null, nameTable.GetOrAdd("border-separation", 487));
			Add(BorderSeparation);
			BorderSeparationBlockProgressionDirection = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("border-separation.block-progression-direction", 488), BorderSeparation);
			Add(BorderSeparationBlockProgressionDirection);
			BorderSeparationInlineProgressionDirection = new Attributes.Components.LengthComponentAttribute(null, nameTable.GetOrAdd("border-separation.inline-progression-direction", 489), BorderSeparation);
			Add(BorderSeparationInlineProgressionDirection);
			BorderStartPrecedence = new BorderPrecedenceAttribute(null, nameTable.GetOrAdd("border-start-precedence", 493));
			Add(BorderStartPrecedence);
			CaptionSide = new CaptionSideAttribute(null, nameTable.GetOrAdd("caption-side", 611));
			Add(CaptionSide);
			ColumnNumber = new ColumnNumberAttribute(null, nameTable.GetOrAdd("column-number", 821));
			Add(ColumnNumber);
			ColumnWidth = new ColumnWidthAttribute(null, nameTable.GetOrAdd("column-width", 826));
			Add(ColumnWidth);
			EmptyCells = new EmptyCellsProperty(null, nameTable.GetOrAdd("empty-cells", 1428));
			Add(EmptyCells);
			EndsRow = new BooleanTraitAttribute(null, nameTable.GetOrAdd("ends-row", 1461), false, false);
			Add(EndsRow);
			// Columns repeated, columns spanned and rows spanned share SpanCountAttribute.
			NumberColumnsRepeated = new SpanCountAttribute(null, nameTable.GetOrAdd("number-columns-repeated", 2857));
			Add(NumberColumnsRepeated);
			NumberColumnsSpanned = new SpanCountAttribute(null, nameTable.GetOrAdd("number-columns-spanned", 2858));
			Add(NumberColumnsSpanned);
			NumberRowsSpanned = new SpanCountAttribute(null, nameTable.GetOrAdd("number-rows-spanned", 2859));
			Add(NumberRowsSpanned);
			StartsRow = new BooleanTraitAttribute(null, nameTable.GetOrAdd("starts-row", 4057), false, false);
			Add(StartsRow);
			TableLayout = new TableLayoutProperty(null, nameTable.GetOrAdd("table-layout", 4221));
			Add(TableLayout);
			TableOmitFooterAtBreak = new BooleanTraitAttribute(null, nameTable.GetOrAdd("table-omit-footer-at-break", 4222), false, false);
			Add(TableOmitFooterAtBreak);
			TableOmitHeaderAtBreak = new BooleanTraitAttribute(null, nameTable.GetOrAdd("table-omit-header-at-break", 4223), false, false);
			Add(TableOmitHeaderAtBreak);
			Direction = new DirectionProperty(null, nameTable.GetOrAdd("direction", 1220));
			Add(Direction);
			GlyphOrientationHorizontal = new GlyphOrientationHorizontalProperty(null, nameTable.GetOrAdd("glyph-orientation-horizontal", 1824));
			Add(GlyphOrientationHorizontal);
			GlyphOrientationVertical = new GlyphOrientationVerticalProperty(null, nameTable.GetOrAdd("glyph-orientation-vertical", 1825));
			Add(GlyphOrientationVertical);
			// Text altitude and text depth share TextExtentAttribute.
			TextAltitude = new TextExtentAttribute(null, nameTable.GetOrAdd("text-altitude", 4314));
			Add(TextAltitude);
			TextDepth = new TextExtentAttribute(null, nameTable.GetOrAdd("text-depth", 4317));
			Add(TextDepth);
			UnicodeBidi = new UnicodeBidiProperty(null, nameTable.GetOrAdd("unicode-bidi", 4511));
			Add(UnicodeBidi);

			WritingMode = new WritingModeAttribute(null, nameTable.GetOrAdd("writing-mode", 4745));
			Add(WritingMode);
			// The six change-bar attributes each use their own class, except change-bar-class,
			// which uses the shared NameAttribute.
			ChangeBarClass = new NameAttribute(null, nameTable.GetOrAdd("change-bar-class", 656));
			Add(ChangeBarClass);
			ChangeBarColor = new ChangeBarColorAttribute(null, nameTable.GetOrAdd("change-bar-color", 657));
			Add(ChangeBarColor);
			ChangeBarOffset = new ChangeBarOffsetAttribute(null, nameTable.GetOrAdd("change-bar-offset", 659));
			Add(ChangeBarOffset);
			ChangeBarPlacement = new ChangeBarPlacementAttribute(null, nameTable.GetOrAdd("change-bar-placement", 660));
			Add(ChangeBarPlacement);
			ChangeBarStyle = new ChangeBarStyleAttribute(null, nameTable.GetOrAdd("change-bar-style", 661));
			Add(ChangeBarStyle);
			ChangeBarWidth = new ChangeBarWidthAttribute(null, nameTable.GetOrAdd("change-bar-width", 662));
			Add(ChangeBarWidth);
			ContentType = new ContentTypeAttribute(null, nameTable.GetOrAdd("content-type", 902));
			Add(ContentType);
			Id = new IdAttribute(null, nameTable.GetOrAdd("id", 2049));
			Add(Id);
			IntrinsicScaleValue = new IntrinsicScaleValueAttribute(null, nameTable.GetOrAdd("intrinsic-scale-value", 2164));
			Add(IntrinsicScaleValue);
			PageCitationStrategy = new PageCitationStrategyAttribute(null, nameTable.GetOrAdd("page-citation-strategy", 3062));
			Add(PageCitationStrategy);
			ProvisionalLabelSeparation = new ProvisionalLabelSeparationAttribute(null, nameTable.GetOrAdd("provisional-label-separation", 3305));
			Add(ProvisionalLabelSeparation);
			ProvisionalDistanceBetweenStarts = new ProvisionalDistanceBetweenStartsAttribute(null, nameTable.GetOrAdd("provisional-distance-between-starts", 3304));
			Add(ProvisionalDistanceBetweenStarts);
			RefId = new StringAttribute(null, nameTable.GetOrAdd("ref-id", 3410));
			Add(RefId);
			ScaleOption = new ScaleOptionAttribute(null, nameTable.GetOrAdd("scale-option", 3630));
			Add(ScaleOption);
			// ScoreSpaces is the only BooleanPropertyAttribute here whose first flag is true.
			ScoreSpaces = new BooleanPropertyAttribute(null, nameTable.GetOrAdd("score-spaces", 3654), true, true);
			Add(ScoreSpaces);
			Src = new SrcAttribute(null, nameTable.GetOrAdd("src", 4028));
			Add(Src);
			Visibility = new VisibilityProperty(null, nameTable.GetOrAdd("visibility", 4650));
			Add(Visibility);
			ZIndex = new ZIndexLevelAttribute(null, nameTable.GetOrAdd("z-index", 4800));
			Add(ZIndex);
			// The two background shorthands from the property table are registered here, after the
			// individual background attributes added near the start.
			Add(properties.BackgroundPosition);
			Add(properties.Background);
			// Cue and Pause are plain alias instances, like the individual aural attributes added
			// earlier.
			Cue = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("cue", 993));
			Add(Cue);
			// The shorthand receives its parts in the order style, variant, weight, size, family.
			// All five fields were assigned earlier in this constructor; a field not yet set would
			// be placed in the array as null.
			Font = new FontShorthandProperty(null, nameTable.GetOrAdd("font", 1693), new IStyleComponent[] { FontStyle, FontVariant, FontWeight, FontSize, FontFamily });
			Add(Font);
			PageBreakAfter = new PageBreakProperty(null, nameTable.GetOrAdd("page-break-after", 3059));
			Add(PageBreakAfter);
			PageBreakBefore = new PageBreakProperty(null, nameTable.GetOrAdd("page-break-before", 3060));
			Add(PageBreakBefore);
			PageBreakInside = new PageBreakInsideProperty(null, nameTable.GetOrAdd("page-break-inside", 3061));
			Add(PageBreakInside);
			Pause = new AttributeDefinition((Tag)null, nameTable.GetOrAdd("pause", 3129));
			Add(Pause);
			Position = new PositionProperty(null, nameTable.GetOrAdd("position", 3216));
			Add(Position);
			Size = new SizeProperty(null, nameTable.GetOrAdd("size", 3881));
			Add(Size);
			XmlSpace = properties.VerticalAlign;
			Add(XmlSpace);
			WhiteSpace = new WhiteSpaceProperty(null, nameTable.GetOrAdd("white-space", 4689));
			Add(WhiteSpace);
			// The only attribute given a namespace, so its key includes the namespace code.
			// Suppose the namespace entry was created above with 16777216, and each Code equals
			// the number passed. Then the key is 2255 + 16777216 = 16779471, well apart from the
			// no-namespace keys used here, which stay at or below 4800.
			Lang = new AttributeDefinition(xmlNamespace, nameTable.GetOrAdd("lang", 2255));
			Add(Lang);
			// Unlike the XML namespace, the XSL-FO namespace is fetched with GetOrAdd directly,
			// with no prior existence check. Elements are not passed to Add, so its code never
			// enters AttributeTable keys.
			var foNamespace = nameTable.GetOrAdd("http://www.w3.org/1999/XSL/Format", 83886080);
			// Built with a null namespace, unlike every other element. It is added as a child
			// wherever text content is listed, and is left out of the three element groups.
			PcData = new FoElement(null, nameTable.GetOrAdd("zzz-pcdata", 1), AttributeTable);
			// Every Add call has run by this point, so AttributeTable already holds all attributes
			// when the first element receives it.
			Root = new FoElement(foNamespace, nameTable.GetOrAdd("root", 3532), AttributeTable);
			Declarations = new FoElement(foNamespace, nameTable.GetOrAdd("declarations", 1121), AttributeTable);
			ColorProfile = new FoElement(foNamespace, nameTable.GetOrAdd("color-profile", 796), AttributeTable);
			PageSequence = new FoElement(foNamespace, nameTable.GetOrAdd("page-sequence", 3069), AttributeTable);
			PageSequenceWrapper = new FoElement(foNamespace, nameTable.GetOrAdd("page-sequence-wrapper", 3071), AttributeTable);
			LayoutMasterSet = new FoElement(foNamespace, nameTable.GetOrAdd("layout-master-set", 2284), AttributeTable);
			PageSequenceMaster = new FoElement(foNamespace, nameTable.GetOrAdd("page-sequence-master", 3070), AttributeTable);
			SinglePageMasterReference = new FoElement(foNamespace, nameTable.GetOrAdd("single-page-master-reference", 3875), AttributeTable);
			RepeatablePageMasterReference = new FoElement(foNamespace, nameTable.GetOrAdd("repeatable-page-master-reference", 3476), AttributeTable);
			RepeatablePageMasterAlternatives = new FoElement(foNamespace, nameTable.GetOrAdd("repeatable-page-master-alternatives", 3475), AttributeTable);
			ConditionalPageMasterReference = new FoElement(foNamespace, nameTable.GetOrAdd("conditional-page-master-reference", 867), AttributeTable);
			SimplePageMaster = new FoElement(foNamespace, nameTable.GetOrAdd("simple-page-master", 3872), AttributeTable);
			RegionBody = new FoElement(foNamespace, nameTable.GetOrAdd("region-body", 3435), AttributeTable);
			RegionBefore = new FoElement(foNamespace, nameTable.GetOrAdd("region-before", 3434), AttributeTable);
			RegionAfter = new FoElement(foNamespace, nameTable.GetOrAdd("region-after", 3433), AttributeTable);
			RegionStart = new FoElement(foNamespace, nameTable.GetOrAdd("region-start", 3440), AttributeTable);
			RegionEnd = new FoElement(foNamespace, nameTable.GetOrAdd("region-end", 3436), AttributeTable);
			Flow = new FoElement(foNamespace, nameTable.GetOrAdd("flow", 1660), AttributeTable);
			StaticContent = new FoElement(foNamespace, nameTable.GetOrAdd("static-content", 4060), AttributeTable);
			Title = new FoElement(foNamespace, nameTable.GetOrAdd("title", 4388), AttributeTable);
			FlowMap = new FoElement(foNamespace, nameTable.GetOrAdd("flow-map", 1662), AttributeTable);
			FlowAssignment = new FoElement(foNamespace, nameTable.GetOrAdd("flow-assignment", 1661), AttributeTable);
			FlowSourceList = new FoElement(foNamespace, nameTable.GetOrAdd("flow-source-list", 1668), AttributeTable);
			FlowNameSpecifier = new FoElement(foNamespace, nameTable.GetOrAdd("flow-name-specifier", 1667), AttributeTable);
			FlowTargetList = new FoElement(foNamespace, nameTable.GetOrAdd("flow-target-list", 1669), AttributeTable);
			RegionNameSpecifier = new FoElement(foNamespace, nameTable.GetOrAdd("region-name-specifier", 3439), AttributeTable);
			Block = new FoElement(foNamespace, nameTable.GetOrAdd("block", 413), AttributeTable);
			BlockContainer = new FoElement(foNamespace, nameTable.GetOrAdd("block-container", 414), AttributeTable);
			BidiOverride = new FoElement(foNamespace, nameTable.GetOrAdd("bidi-override", 381), AttributeTable);
			// Takes the same name and number as the character attribute. The field is called
			// CharacterElement to keep it apart from the attribute field.
			CharacterElement = new FoElement(foNamespace, nameTable.GetOrAdd("character", 671), AttributeTable);
			InitialPropertySet = new FoElement(foNamespace, nameTable.GetOrAdd("initial-property-set", 2116), AttributeTable);
			ExternalGraphic = new FoElement(foNamespace, nameTable.GetOrAdd("external-graphic", 1513), AttributeTable);
			InstreamForeignObject = new FoElement(foNamespace, nameTable.GetOrAdd("instream-foreign-object", 2149), AttributeTable);
			// The only element handed the publish context; no other element here gets a
			// SetPublishContext call.
			InstreamForeignObject.SetPublishContext(publishContext);
			Inline = new FoElement(foNamespace, nameTable.GetOrAdd("inline", 2122), AttributeTable);
			InlineContainer = new FoElement(foNamespace, nameTable.GetOrAdd("inline-container", 2123), AttributeTable);
			Leader = new FoElement(foNamespace, nameTable.GetOrAdd("leader", 2299), AttributeTable);
			PageNumber = new FoElement(foNamespace, nameTable.GetOrAdd("page-number", 3064), AttributeTable);
			PageNumberCitation = new FoElement(foNamespace, nameTable.GetOrAdd("page-number-citation", 3065), AttributeTable);
			PageNumberCitationLast = new FoElement(foNamespace, nameTable.GetOrAdd("page-number-citation-last", 3066), AttributeTable);
			FolioPrefix = new FoElement(foNamespace, nameTable.GetOrAdd("folio-prefix", 1689), AttributeTable);
			FolioSuffix = new FoElement(foNamespace, nameTable.GetOrAdd("folio-suffix", 1690), AttributeTable);
			ScalingValueCitation = new FoElement(foNamespace, nameTable.GetOrAdd("scaling-value-citation", 3637), AttributeTable);
			TableAndCaption = new FoElement(foNamespace, nameTable.GetOrAdd("table-and-caption", 4214), AttributeTable);
			Table = new FoElement(foNamespace, nameTable.GetOrAdd("table", 4213), AttributeTable);
			TableColumn = new FoElement(foNamespace, nameTable.GetOrAdd("table-column", 4218), AttributeTable);
			TableCaption = new FoElement(foNamespace, nameTable.GetOrAdd("table-caption", 4216), AttributeTable);
			TableHeader = new FoElement(foNamespace, nameTable.GetOrAdd("table-header", 4220), AttributeTable);
			TableFooter = new FoElement(foNamespace, nameTable.GetOrAdd("table-footer", 4219), AttributeTable);
			TableBody = new FoElement(foNamespace, nameTable.GetOrAdd("table-body", 4215), AttributeTable);
			TableRow = new FoElement(foNamespace, nameTable.GetOrAdd("table-row", 4224), AttributeTable);
			TableCell = new FoElement(foNamespace, nameTable.GetOrAdd("table-cell", 4217), AttributeTable);
			ListBlock = new FoElement(foNamespace, nameTable.GetOrAdd("list-block", 2389), AttributeTable);
			ListItem = new FoElement(foNamespace, nameTable.GetOrAdd("list-item", 2390), AttributeTable);
			ListItemBody = new FoElement(foNamespace, nameTable.GetOrAdd("list-item-body", 2391), AttributeTable);
			ListItemLabel = new FoElement(foNamespace, nameTable.GetOrAdd("list-item-label", 2392), AttributeTable);
			BasicLink = new FoElement(foNamespace, nameTable.GetOrAdd("basic-link", 342), AttributeTable);
			MultiSwitch = new FoElement(foNamespace, nameTable.GetOrAdd("multi-switch", 2739), AttributeTable);
			MultiCase = new FoElement(foNamespace, nameTable.GetOrAdd("multi-case", 2736), AttributeTable);
			MultiToggle = new FoElement(foNamespace, nameTable.GetOrAdd("multi-toggle", 2740), AttributeTable);
			MultiProperties = new FoElement(foNamespace, nameTable.GetOrAdd("multi-properties", 2737), AttributeTable);
			MultiPropertySet = new FoElement(foNamespace, nameTable.GetOrAdd("multi-property-set", 2738), AttributeTable);
			IndexPageNumberPrefix = new FoElement(foNamespace, nameTable.GetOrAdd("index-page-number-prefix", 2107), AttributeTable);
			IndexPageNumberSuffix = new FoElement(foNamespace, nameTable.GetOrAdd("index-page-number-suffix", 2108), AttributeTable);
			IndexRangeBegin = new FoElement(foNamespace, nameTable.GetOrAdd("index-range-begin", 2109), AttributeTable);
			IndexRangeEnd = new FoElement(foNamespace, nameTable.GetOrAdd("index-range-end", 2110), AttributeTable);
			IndexKeyReference = new FoElement(foNamespace, nameTable.GetOrAdd("index-key-reference", 2103), AttributeTable);
			IndexPageCitationList = new FoElement(foNamespace, nameTable.GetOrAdd("index-page-citation-list", 2104), AttributeTable);
			IndexPageCitationListSeparator = new FoElement(foNamespace, nameTable.GetOrAdd("index-page-citation-list-separator", 2105), AttributeTable);
			IndexPageCitationRangeSeparator = new FoElement(foNamespace, nameTable.GetOrAdd("index-page-citation-range-separator", 2106), AttributeTable);
			BookmarkTree = new FoElement(foNamespace, nameTable.GetOrAdd("bookmark-tree", 440), AttributeTable);
			Bookmark = new FoElement(foNamespace, nameTable.GetOrAdd("bookmark", 438), AttributeTable);
			BookmarkTitle = new FoElement(foNamespace, nameTable.GetOrAdd("bookmark-title", 439), AttributeTable);
			// The element for float, kept apart from the attribute field Float by its name.
			FloatElement = new FoElement(foNamespace, nameTable.GetOrAdd("float", 1703), AttributeTable);
			Footnote = new FoElement(foNamespace, nameTable.GetOrAdd("footnote", 1728), AttributeTable);
			FootnoteBody = new FoElement(foNamespace, nameTable.GetOrAdd("footnote-body", 1729), AttributeTable);
			ChangeBarBegin = new FoElement(foNamespace, nameTable.GetOrAdd("change-bar-begin", 655), AttributeTable);
			ChangeBarEnd = new FoElement(foNamespace, nameTable.GetOrAdd("change-bar-end", 658), AttributeTable);
			Wrapper = new FoElement(foNamespace, nameTable.GetOrAdd("wrapper", 4733), AttributeTable);
			Marker = new FoElement(foNamespace, nameTable.GetOrAdd("marker", 2523), AttributeTable);
			RetrieveMarker = new FoElement(foNamespace, nameTable.GetOrAdd("retrieve-marker", 3496), AttributeTable);
			// This constructor gives no children to the color profile, the page master references,
			// the five regions, the flow and region name specifiers, the character,
			// initial-property-set, graphic, foreign-object, page-number and citation nodes, the
			// table column, multi-property-set, the index range ends, the change-bar ends, or
			// either retrieve node.
			RetrieveTableMarker = new FoElement(foNamespace, nameTable.GetOrAdd("retrieve-table-marker", 3499), AttributeTable);
			// Three child groups reused across many containers: block-level nodes here,
			// inline-level nodes next, and neutral nodes that are added to both kinds of
			// container. Editing one array changes the children of every container below that
			// takes that group.
			var blockElements = new FoElement[] {
				Block, BlockContainer, TableAndCaption, Table, ListBlock };
			// The inline group holds nodes that later get children of their own, such as
			// BasicLink, MultiToggle and IndexPageCitationList. PcData is not in this group and is
			// added separately where text is listed.
			var inlineElements = new FoElement[] {
				InitialPropertySet, BidiOverride, CharacterElement, ExternalGraphic, InstreamForeignObject, Inline, InlineContainer, Leader, PageNumber, PageNumberCitation, PageNumberCitationLast, ScalingValueCitation, BasicLink, MultiToggle, IndexPageCitationList };
			// The neutral group includes Wrapper, Marker, FloatElement and Footnote, all of which
			// later receive groups that contain themselves, so these nodes can nest.
			var neutralElements = new FoElement[] {
				Marker, MultiSwitch, MultiProperties, IndexRangeBegin, IndexRangeEnd, Wrapper, RetrieveMarker, RetrieveTableMarker, FloatElement, Footnote, ChangeBarBegin, ChangeBarEnd };
			// Root takes masters, declarations and bookmarks alongside both page-sequence forms.
			// Children are listed here without any count or order rule; whatever FoElement does
			// with the list is not shown.
			Root.AddChildren(new SchemaNode[] { LayoutMasterSet, Declarations, BookmarkTree, PageSequence, PageSequenceWrapper });
			// Declarations mixes a node from this schema with the z-index assignment node taken
			// from the document schema. That is the constructor's only use of documentSchema.
			Declarations.AddChildren(new SchemaNode[] { ColorProfile, documentSchema.ZIndexAssignment });
			// A page sequence takes title, folio prefix and suffix, static content and flow. It
			// does not take any of the three element groups directly.
			PageSequence.AddChildren(new SchemaNode[] { Title, FolioPrefix, FolioSuffix, StaticContent, Flow });
			// The wrapper lists itself as a child, so page-sequence wrappers can nest to any depth
			// this tree allows.
			PageSequenceWrapper.AddChildren(new SchemaNode[] { PageSequence, PageSequenceWrapper });
			// The layout master set takes simple page masters, page-sequence masters and flow
			// maps.
			LayoutMasterSet.AddChildren(new SchemaNode[] { SimplePageMaster, PageSequenceMaster, FlowMap });
			// A page-sequence master takes the single and repeatable references and the
			// alternatives node.
			PageSequenceMaster.AddChildren(new SchemaNode[] { SinglePageMasterReference, RepeatablePageMasterReference, RepeatablePageMasterAlternatives });
			// Only the alternatives node gets conditional page master references as children.
			RepeatablePageMasterAlternatives.AddChild(ConditionalPageMasterReference);
			// A simple page master takes all five regions. The regions themselves get no children
			// here.
			SimplePageMaster.AddChildren(new SchemaNode[] { RegionBody, RegionBefore, RegionAfter, RegionStart, RegionEnd });
			// Flow and static content take only the block and neutral groups, so neither lists
			// PcData or the inline group.
			Flow.AddChildren(blockElements);
			Flow.AddChildren(neutralElements);
			StaticContent.AddChildren(blockElements);
			StaticContent.AddChildren(neutralElements);
			// Title takes text and inline nodes only, with no block or neutral group.
			Title.AddChild(PcData);
			Title.AddChildren(inlineElements);
			// The flow-map chain is strictly nested: map, assignment, source and target lists,
			// then one specifier type under each list.
			FlowMap.AddChild(FlowAssignment);
			FlowAssignment.AddChildren(new SchemaNode[] { FlowSourceList, FlowTargetList });
			FlowSourceList.AddChild(FlowNameSpecifier);
			FlowTargetList.AddChild(RegionNameSpecifier);
			// Block takes PcData and all three groups. Because Block is in the block group, a
			// block can contain blocks. BlockContainer, BidiOverride, Inline, BasicLink,
			// MultiCase, MultiToggle, Wrapper and Marker follow the same four-part pattern.
			Block.AddChild(PcData);
			Block.AddChildren(inlineElements);
			Block.AddChildren(blockElements);
			Block.AddChildren(neutralElements);
			BlockContainer.AddChild(PcData);
			BlockContainer.AddChildren(inlineElements);
			BlockContainer.AddChildren(blockElements);
			BlockContainer.AddChildren(neutralElements);
			BidiOverride.AddChild(PcData);
			BidiOverride.AddChildren(inlineElements);
			BidiOverride.AddChildren(blockElements);
			BidiOverride.AddChildren(neutralElements);
			Inline.AddChild(PcData);
			Inline.AddChildren(inlineElements);
			Inline.AddChildren(blockElements);
			Inline.AddChildren(neutralElements);
			// The inline container takes block and neutral groups only, with no text or inline
			// group, unlike Inline above.
			InlineContainer.AddChildren(blockElements);
			InlineContainer.AddChildren(neutralElements);
			// Leader takes text, inline and neutral content but not the block group.
			Leader.AddChild(PcData);
			Leader.AddChildren(inlineElements);
			Leader.AddChildren(neutralElements);
			// Folio prefix and suffix take text, inline and neutral content, the same set as
			// Leader.
			FolioPrefix.AddChild(PcData);
			FolioPrefix.AddChildren(inlineElements);
			FolioPrefix.AddChildren(neutralElements);
			FolioSuffix.AddChild(PcData);
			FolioSuffix.AddChildren(inlineElements);
			FolioSuffix.AddChildren(neutralElements);
			// A table-and-caption node takes the caption and the table. The caption takes block
			// and neutral content.
			TableAndCaption.AddChildren(new SchemaNode[] { TableCaption, Table });
			// Table takes columns, header, footer and body. Rows and cells are reached only
			// through the three section nodes.
			Table.AddChildren(new SchemaNode[] { TableColumn, TableHeader, TableFooter, TableBody });
			TableCaption.AddChildren(blockElements);
			TableCaption.AddChildren(neutralElements);
			// Header, footer and body each list both TableRow and TableCell, so cells are listed
			// directly under a section as well as under a row.
			TableHeader.AddChildren(new SchemaNode[] { TableRow, TableCell });
			TableFooter.AddChildren(new SchemaNode[] { TableRow, TableCell });
			TableBody.AddChildren(new SchemaNode[] { TableRow, TableCell });
			TableRow.AddChild(TableCell);
			// A cell takes all three groups plus PcData, the widest content in the table subtree.
			// The calls add block, neutral, inline, then text, unlike the text-first order of
			// Block.
			TableCell.AddChildren(blockElements);
			TableCell.AddChildren(neutralElements);
			TableCell.AddChildren(inlineElements);
			TableCell.AddChildren(new SchemaNode[] { PcData });
			// A list block takes list items, and each item takes a label and a body. Both take
			// only block and neutral content.
			ListBlock.AddChild(ListItem);
			ListItem.AddChildren(new SchemaNode[] { ListItemLabel, ListItemBody });
			ListItemLabel.AddChildren(blockElements);
			ListItemLabel.AddChildren(neutralElements);
			ListItemBody.AddChildren(blockElements);
			ListItemBody.AddChildren(neutralElements);
			BasicLink.AddChild(PcData);
			BasicLink.AddChildren(inlineElements);
			BasicLink.AddChildren(blockElements);
			BasicLink.AddChildren(neutralElements);
			// A multi-switch takes only multi-case, which then takes full mixed content.
			MultiSwitch.AddChild(MultiCase);
			MultiCase.AddChild(PcData);
			MultiCase.AddChildren(inlineElements);
			MultiCase.AddChildren(blockElements);
			MultiCase.AddChildren(neutralElements);
			MultiToggle.AddChild(PcData);
			MultiToggle.AddChildren(inlineElements);
			MultiToggle.AddChildren(blockElements);
			MultiToggle.AddChildren(neutralElements);
			// Multi-properties takes property sets and wrappers. Wrapper also sits in the neutral
			// group.
			MultiProperties.AddChildren(new SchemaNode[] { MultiPropertySet, Wrapper });
			// Index page-number prefix and suffix take text, inline and neutral content, like the
			// folio nodes.
			IndexPageNumberPrefix.AddChild(PcData);
			IndexPageNumberPrefix.AddChildren(inlineElements);
			IndexPageNumberPrefix.AddChildren(neutralElements);
			IndexPageNumberSuffix.AddChild(PcData);
			IndexPageNumberSuffix.AddChildren(inlineElements);
			IndexPageNumberSuffix.AddChildren(neutralElements);
			// An index key reference takes its prefix and suffix nodes, each of which takes inline
			// content.
			IndexKeyReference.AddChildren(new SchemaNode[] { IndexPageNumberPrefix, IndexPageNumberSuffix });
			// The citation list is itself in the inline group, so this small subtree can appear
			// wherever inline content is listed.
			IndexPageCitationList.AddChildren(new SchemaNode[] { IndexPageCitationListSeparator, IndexPageCitationRangeSeparator, IndexKeyReference });
			IndexPageCitationListSeparator.AddChild(PcData);
			IndexPageCitationListSeparator.AddChildren(inlineElements);
			IndexPageCitationListSeparator.AddChildren(neutralElements);
			IndexPageCitationRangeSeparator.AddChild(PcData);
			IndexPageCitationRangeSeparator.AddChildren(inlineElements);
			IndexPageCitationRangeSeparator.AddChildren(neutralElements);
			// A bookmark lists itself as a child, so bookmarks nest. Its title takes only PcData.
			BookmarkTree.AddChild(Bookmark);
			Bookmark.AddChildren(new SchemaNode[] { BookmarkTitle, Bookmark });
			BookmarkTitle.AddChild(PcData);
			// The float element and the footnote body take block and neutral content.
			FloatElement.AddChildren(blockElements);
			FloatElement.AddChildren(neutralElements);
			// A footnote lists Inline and FootnoteBody. Footnote is in the neutral group that
			// Inline later takes, so a footnote's inline can itself list a footnote.
			Footnote.AddChildren(new SchemaNode[] { Inline, FootnoteBody });
			FootnoteBody.AddChildren(blockElements);
			FootnoteBody.AddChildren(neutralElements);
			// Wrapper takes text and all three groups. Wrapper is in the neutral group it
			// receives, so wrappers can nest.
			Wrapper.AddChild(PcData);
			Wrapper.AddChildren(inlineElements);
			Wrapper.AddChildren(blockElements);
			Wrapper.AddChildren(neutralElements);
			// Marker takes the same four-part content as Block, including itself through the
			// neutral group.
			Marker.AddChild(PcData);
			Marker.AddChildren(inlineElements);
			Marker.AddChildren(blockElements);
			Marker.AddChildren(neutralElements);
		}

		/// <summary>
		/// Registers an attribute in the attribute table
		/// </summary>
		/// <param name="attribute">attribute</param>
		private void Add(AttributeName attribute)
		{
			// The key is the local-name code plus the namespace code, or plus zero when the
			// namespace is null. Example: text-align with code 4312 and no namespace is stored
			// under 4312. An attribute null or without a LocalName would throw here.
			AttributeTable.Set(attribute.LocalName.Code + (attribute.Namespace == null ? 0 : attribute.Namespace.Code), attribute);
		}

		/// <summary>
		/// Gets the root element
		/// </summary>
		public FoElement RootElement
		{
			// Returns the same object as the Root field; both give access to the node whose
			// children are set in the constructor.
			get { return Root; }
		}
	}
}
