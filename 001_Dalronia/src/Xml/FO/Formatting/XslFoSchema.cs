/*
 * Builds, at type initialization, two name registries, one for formatting-object elements and one
 * for properties, and publishes each registered entry through a public static readonly field. The
 * static constructor creates both tables, then binds each element name to a handler through the
 * Register overloads, which store either a supplied handler object or a new ElementHandler built
 * from block and inline flags, a unit kind and two factory delegates. Most property entries carry
 * a PropertyDescriptor2 of parser, default and flag, and components name their shorthand entry, so
 * a parent must be assigned before its components. Three outside calls run last, and ElementTable
 * and AttributeTable expose the filled tables.
 */
using AreaRegistry = Dalronia.Xml.NameTable;
using Area = Dalronia.Xml.PropertyName;
namespace Dalronia.Xml.FO.Formatting {
    /// <summary>
    /// Holds no instance state. The private constructor below blocks construction from outside and
    /// every member is static, so the type only owns the two registries and the entries kept in its
    /// fields. The runtime runs the static constructor before the first access to any static
    /// member, which is what guarantees that the tables exist and the fields are filled whenever
    /// outside code reads them.
    /// </summary>
    internal sealed class XslFoSchema {
        /// <summary>
        /// Registry of element names. It is created at the top of the static constructor and not
        /// reassigned anywhere in this class. Each Register overload reads an entry from it by
        /// name, stores a handler in that entry's Value and returns the entry. ElementTable hands
        /// out this same instance.
        /// </summary>
        private static AreaRegistry elementTable;
        /// <summary>
        /// Registry of property names. Unlike the element table, it is indexed directly in the
        /// static constructor rather than through a helper, with one, two or four index arguments:
        /// a bare name; a name plus a PropertyDescriptor2; or a name, the shorthand entry it
        /// belongs to, a slot name and a descriptor. AttributeTable hands out this same instance.
        /// </summary>
        private static AreaRegistry attributeTable;
        /// <summary>
        /// Element entries run from here down to VariableElement. Each one is assigned in the
        /// static constructor from the value a Register call returns. Being static readonly, they
        /// can only be set inside that constructor, and because they are public, other code can
        /// reach an element entry through its field without repeating the name string.
        /// </summary>
        public static readonly Area RootElement;
        public static readonly Area DeclarationsElement;
        public static readonly Area ColorProfileElement;
        /// <summary>
        /// PageSequenceElement goes through the one-argument Register, like the other plain
        /// structural elements, so its handler is an ElementHandler built from the entry alone,
        /// with no flags, unit kind or factories supplied by this class.
        /// </summary>
        public static readonly Area PageSequenceElement;
        public static readonly Area PageSequenceWrapperElement;
        /// <summary>
        /// LayoutMasterSetElement, PageSequenceMasterElement and SimplePageMasterElement get a
        /// handler object taken from the page-master classes instead of a freshly built
        /// ElementHandler. The two-argument Register stores that object in the entry exactly as
        /// given.
        /// </summary>
        public static readonly Area LayoutMasterSetElement;
        public static readonly Area PageSequenceMasterElement;
        public static readonly Area SinglePageMasterReferenceElement;
        public static readonly Area RepeatablePageMasterReferenceElement;
        public static readonly Area RepeatablePageMasterAlternativesElement;
        public static readonly Area ConditionalPageMasterReferenceElement;
        public static readonly Area SimplePageMasterElement;
        /// <summary>
        /// The five region entries all use the one-argument Register and so end up with the same
        /// handler shape. Nothing in this class sets flags or factories for them.
        /// </summary>
        public static readonly Area RegionBodyElement;
        public static readonly Area RegionBeforeElement;
        public static readonly Area RegionAfterElement;
        public static readonly Area RegionStartElement;
        public static readonly Area RegionEndElement;
        /// <summary>
        /// FlowElement and StaticContentElement are registered with identical arguments:
        /// block-level, not inline, the same area factory and the same buffered content iterator
        /// factory. They differ only in their name.
        /// </summary>
        public static readonly Area FlowElement;
        public static readonly Area StaticContentElement;
        /// <summary>
        /// Its name string "title" is also used for DocumentTitleElement further down. What that
        /// means depends on whether the element table keeps one entry per name; the note at the
        /// second registration covers it.
        /// </summary>
        public static readonly Area TitleFlowElement;
        /// <summary>
        /// FlowMapElement and FlowAssignmentElement take parser objects from the page-master
        /// classes. The source list, target list and both name-specifier entries use the default
        /// handler.
        /// </summary>
        public static readonly Area FlowMapElement;
        public static readonly Area FlowAssignmentElement;
        public static readonly Area FlowSourceListElement;
        public static readonly Area FlowNameSpecifierElement;
        public static readonly Area FlowTargetListElement;
        public static readonly Area RegionNameSpecifierElement;
        /// <summary>
        /// BlockElement is the only entry passed to FilterMatrix.Get at the end of the static
        /// constructor, where it is given as both arguments. Its own handler is a factory object,
        /// not an ElementHandler built here.
        /// </summary>
        public static readonly Area BlockElement;
        public static readonly Area BlockContainerElement;
        public static readonly Area BidiOverrideElement;
        public static readonly Area CharacterElement;
        public static readonly Area InitialPropertySetElement;
        public static readonly Area ExternalGraphicElement;
        public static readonly Area InstreamForeignObjectElement;
        /// <summary>
        /// InlineElement, InlineContainerElement and LeaderElement are inline-level entries built
        /// by the six-argument Register. That is the only overload that accepts a unit kind, and
        /// the registrations below show which kind each of them gets.
        /// </summary>
        public static readonly Area InlineElement;
        public static readonly Area InlineContainerElement;
        public static readonly Area LeaderElement;
        public static readonly Area PageNumberElement;
        public static readonly Area PageNumberCitationElement;
        public static readonly Area PageNumberCitationLastElement;
        public static readonly Area FolioPrefixElement;
        public static readonly Area FolioSuffixElement;
        public static readonly Area ScalingValueCitationElement;
        /// <summary>
        /// TableAndCaptionElement gets a factory object. TableElement, TableCaptionElement and
        /// TableCellElement get area and inline factories. The header, footer, body and row entries
        /// get block flags only, with both factories null.
        /// </summary>
        public static readonly Area TableAndCaptionElement;
        public static readonly Area TableElement;
        public static readonly Area TableColumnElement;
        public static readonly Area TableCaptionElement;
        public static readonly Area TableHeaderElement;
        public static readonly Area TableFooterElement;
        public static readonly Area TableBodyElement;
        public static readonly Area TableRowElement;
        public static readonly Area TableCellElement;
        /// <summary>
        /// ListBlockElement and ListItemElement each carry their own area factory. The body and
        /// label entries pass a null area factory and supply only an inline factory.
        /// </summary>
        public static readonly Area ListBlockElement;
        public static readonly Area ListItemElement;
        public static readonly Area ListItemBodyElement;
        public static readonly Area ListItemLabelElement;
        public static readonly Area BasicLinkElement;
        /// <summary>
        /// The five multi-* entries use the default handler. Nothing in this class gives them flags
        /// or factories.
        /// </summary>
        public static readonly Area MultiSwitchElement;
        public static readonly Area MultiCaseElement;
        public static readonly Area MultiToggleElement;
        public static readonly Area MultiPropertiesElement;
        public static readonly Area MultiPropertySetElement;
        /// <summary>
        /// The index page-number affixes and the two citation separators are inline-level, with the
        /// same unit kind and factory pair as bidi-override and basic-link. IndexRangeBeginElement
        /// and IndexRangeEndElement are instead flagged as both block and inline.
        /// </summary>
        public static readonly Area IndexPageNumberPrefixElement;
        public static readonly Area IndexPageNumberSuffixElement;
        public static readonly Area IndexRangeBeginElement;
        public static readonly Area IndexRangeEndElement;
        public static readonly Area IndexKeyReferenceElement;
        public static readonly Area IndexPageCitationListElement;
        public static readonly Area IndexPageCitationListSeparatorElement;
        public static readonly Area IndexPageCitationRangeSeparatorElement;
        /// <summary>
        /// The bookmark entries use the default one-argument registration.
        /// </summary>
        public static readonly Area BookmarkTreeElement;
        public static readonly Area BookmarkElement;
        public static readonly Area BookmarkTitleElement;
        /// <summary>
        /// FloatElement takes its handler from FoParserFactory. FootnoteElement is inline-level
        /// with a null area factory, while FootnoteBodyElement is block-level with a reference-area
        /// factory.
        /// </summary>
        public static readonly Area FloatElement;
        public static readonly Area FootnoteElement;
        public static readonly Area FootnoteBodyElement;
        public static readonly Area ChangeBarBeginElement;
        public static readonly Area ChangeBarEndElement;
        /// <summary>
        /// WrapperElement and WrapperAnchorElement are separate entries. The wrapper gets a
        /// container factory object. The anchor is registered under a name beginning with '#',
        /// which is not a legal XML name character, so no document can name it, and only code
        /// holding this field can use it.
        /// </summary>
        public static readonly Area WrapperElement;
        public static readonly Area WrapperAnchorElement;
        public static readonly Area MarkerElement;
        public static readonly Area RetrieveMarkerElement;
        public static readonly Area RetrieveTableMarkerElement;
        /// <summary>
        /// TextElement is the only entry registered with UnitKind.Text. SpanElement and
        /// IndexEntryElement, like WrapperAnchorElement, have '#'-prefixed names that can never be
        /// matched from a parsed document.
        /// </summary>
        public static readonly Area TextElement;
        public static readonly Area SpanElement;
        public static readonly Area IndexEntryElement;
        /// <summary>
        /// The document-property entries, from DocumentPropertiesElement through
        /// ZIndexToLayerAssignmentElement, all use the one-argument Register.
        /// </summary>
        public static readonly Area DocumentPropertiesElement;
        public static readonly Area AuthorElement;
        public static readonly Area DocumentTitleElement;
        public static readonly Area SubjectElement;
        public static readonly Area KeywordsElement;
        public static readonly Area CustomElement;
        public static readonly Area AttachmentElement;
        public static readonly Area ZIndexToLayerAssignmentElement;
        /// <summary>
        /// The last element entry. Its handler is PageNumberCitation.FallbackFactory, a third
        /// factory from that class besides the two used by the citation elements.
        /// </summary>
        public static readonly Area VariableElement;
        /// <summary>
        /// Property entries start here and run to UseKerningAttribute. Each one is the value
        /// returned by the attribute table's indexer. Fields without the Attribute suffix, such as
        /// Top, Font, Color, Width or Clip, are property entries all the same.
        /// </summary>
        public static readonly Area SourceDocumentAttribute;
        public static readonly Area RoleAttribute;
        public static readonly Area AbsolutePositionAttribute;
        /// <summary>
        /// Top through After are eight positional offsets. They share one parser, one default value
        /// and a false flag, but each gets its own descriptor instance.
        /// </summary>
        public static readonly Area Top;
        public static readonly Area Right;
        public static readonly Area Bottom;
        public static readonly Area Left;
        public static readonly Area Start;
        public static readonly Area End;
        public static readonly Area Before;
        public static readonly Area After;
        /// <summary>
        /// The aural properties, from AzimuthAttribute through VolumeAttribute, are registered by
        /// name only. This class attaches no parser, default or flag to them.
        /// </summary>
        public static readonly Area AzimuthAttribute;
        public static readonly Area CueAfterAttribute;
        public static readonly Area CueBeforeAttribute;
        public static readonly Area ElevationAttribute;
        public static readonly Area PauseAfterAttribute;
        public static readonly Area PauseBeforeAttribute;
        public static readonly Area PitchAttribute;
        public static readonly Area PitchRangeAttribute;
        public static readonly Area PlayDuringAttribute;
        public static readonly Area RichnessAttribute;
        public static readonly Area SpeakAttribute;
        public static readonly Area SpeakHeaderAttribute;
        public static readonly Area SpeakNumeralAttribute;
        public static readonly Area SpeakPunctuationAttribute;
        public static readonly Area SpeechRateAttribute;
        public static readonly Area StressAttribute;
        public static readonly Area VoiceFamilyAttribute;
        public static readonly Area VolumeAttribute;
        /// <summary>
        /// The background shorthand and its components. Every component is registered with
        /// BackgroundAttribute as its parent entry, including BackgroundPositionAttribute, which is
        /// declared and registered much later.
        /// </summary>
        public static readonly Area BackgroundAttribute;
        public static readonly Area BackgroundAttachmentAttribute;
        public static readonly Area BackgroundColorAttribute;
        public static readonly Area BackgroundImage;
        public static readonly Area BackgroundRepeatAttribute;
        public static readonly Area BackgroundPositionHorizontalAttribute;
        public static readonly Area BackgroundPositionVerticalAttribute;
        /// <summary>
        /// Flags with '#' names and no descriptor. They cannot be spelled in an XML document, so
        /// only code holding these fields can set or read them.
        /// </summary>
        public static readonly Area HasBordersAttribute;
        public static readonly Area HasPaddingsAttribute;
        /// <summary>
        /// The eleven border shorthands: BorderAttribute plus one per side and one per inside
        /// direction. All of them share a single shorthand parser and have no default.
        /// </summary>
        public static readonly Area BorderAttribute;
        public static readonly Area BorderBottomAttribute;
        public static readonly Area BorderLeftAttribute;
        public static readonly Area BorderRightAttribute;
        public static readonly Area BorderTopAttribute;
        public static readonly Area BorderBeforeAttribute;
        public static readonly Area BorderAfterAttribute;
        public static readonly Area BorderStartAttribute;
        public static readonly Area BorderEndAttribute;
        public static readonly Area BorderInsideHAttribute;
        public static readonly Area BorderInsideVAttribute;
        /// <summary>
        /// Border components come in groups of four: color, style, width and width conditionality.
        /// Each group is tied to its own side or inside-direction shorthand, not to
        /// BorderAttribute. The later BorderColorAttribute, BorderStyle and BorderWidthAttribute
        /// are the ones that attach to BorderAttribute.
        /// </summary>
        public static readonly Area BorderInsideHColorAttribute;
        public static readonly Area BorderInsideHStyleAttribute;
        public static readonly Area BorderInsideHWidthAttribute;
        public static readonly Area BorderInsideHWidthConditionalityAttribute;
        public static readonly Area BorderInsideVColorAttribute;
        public static readonly Area BorderInsideVStyleAttribute;
        public static readonly Area BorderInsideVWidthAttribute;
        public static readonly Area BorderInsideVWidthConditionalityAttribute;
        public static readonly Area BorderBeforeColorAttribute;
        public static readonly Area BorderBeforeStyleAttribute;
        public static readonly Area BorderBeforeWidthAttribute;
        public static readonly Area BorderBeforeWidthConditionalityAttribute;
        public static readonly Area BorderAfterColorAttribute;
        public static readonly Area BorderAfterStyleAttribute;
        public static readonly Area BorderAfterWidthAttribute;
        public static readonly Area BorderAfterWidthConditionalityAttribute;
        public static readonly Area BorderStartColorAttribute;
        public static readonly Area BorderStartStyleAttribute;
        public static readonly Area BorderStartWidthAttribute;
        public static readonly Area BorderStartWidthConditionalityAttribute;
        public static readonly Area BorderEndColorAttribute;
        public static readonly Area BorderEndStyleAttribute;
        public static readonly Area BorderEndWidthAttribute;
        public static readonly Area BorderEndWidthConditionalityAttribute;
        public static readonly Area BorderTopColorAttribute;
        public static readonly Area BorderTopStyleAttribute;
        public static readonly Area BorderTopWidthAttribute;
        public static readonly Area BorderTopWidthConditionalityAttribute;
        public static readonly Area BorderBottomColorAttribute;
        public static readonly Area BorderBottomStyleAttribute;
        public static readonly Area BorderBottomWidthAttribute;
        public static readonly Area BorderBottomWidthConditionalityAttribute;
        public static readonly Area BorderLeftColorAttribute;
        public static readonly Area BorderLeftStyleAttribute;
        public static readonly Area BorderLeftWidthAttribute;
        public static readonly Area BorderLeftWidthConditionalityAttribute;
        public static readonly Area BorderRightColorAttribute;
        public static readonly Area BorderRightStyleAttribute;
        public static readonly Area BorderRightWidthAttribute;
        public static readonly Area BorderRightWidthConditionalityAttribute;
        /// <summary>
        /// The padding entries. Only the before, after, start and end sides have a .conditionality
        /// child. None of the eight sides is linked to PaddingAttribute as its parent.
        /// </summary>
        public static readonly Area PaddingAttribute;
        public static readonly Area PaddingBeforeAttribute;
        public static readonly Area PaddingBeforeConditionalityAttribute;
        public static readonly Area PaddingAfterAttribute;
        public static readonly Area PaddingAfterConditionalityAttribute;
        public static readonly Area PaddingStartAttribute;
        public static readonly Area PaddingStartConditionalityAttribute;
        public static readonly Area PaddingEndAttribute;
        public static readonly Area PaddingEndConditionalityAttribute;
        public static readonly Area PaddingTopAttribute;
        public static readonly Area PaddingBottomAttribute;
        public static readonly Area PaddingLeftAttribute;
        public static readonly Area PaddingRightAttribute;
        /// <summary>
        /// The font shorthand and its eight components. Every component names Font as its parent
        /// and passes true as the descriptor flag, while Font itself passes false.
        /// </summary>
        public static readonly Area Font;
        public static readonly Area FontFamily;
        public static readonly Area FontSelectionStrategyAttribute;
        public static readonly Area FontSize;
        public static readonly Area FontStretchAttribute;
        public static readonly Area FontSizeAdjustAttribute;
        public static readonly Area FontStyle;
        public static readonly Area FontVariantAttribute;
        public static readonly Area FontWeightAttribute;
        /// <summary>
        /// LocaleAttribute is a '#'-named entry with no descriptor of its own. It serves as the
        /// parent of country, language and script, and later of xml:lang.
        /// </summary>
        public static readonly Area LocaleAttribute;
        public static readonly Area CountryAttribute;
        public static readonly Area LanguageAttribute;
        public static readonly Area ScriptAttribute;
        /// <summary>
        /// The hyphenation properties. All four are flagged true, and the two character counts
        /// default to the unitless number 2.
        /// </summary>
        public static readonly Area HyphenateAttribute;
        public static readonly Area HyphenationCharacterAttribute;
        public static readonly Area HyphenationPushCharacterCountAttribute;
        public static readonly Area HyphenationRemainCharacterCountAttribute;
        /// <summary>
        /// The four margin sides. They share one parser entry point and a 0pt default, and none of
        /// them names MarginAttribute as its parent.
        /// </summary>
        public static readonly Area MarginTopAttribute;
        public static readonly Area MarginBottomAttribute;
        public static readonly Area MarginLeftAttribute;
        public static readonly Area MarginRightAttribute;
        /// <summary>
        /// The space shorthands (before, after, end, start), each followed by five components:
        /// minimum, optimum, maximum, precedence and conditionality. All of these entries are
        /// flagged false.
        /// </summary>
        public static readonly Area SpaceBeforeAttribute;
        public static readonly Area SpaceBeforeMinimumAttribute;
        public static readonly Area SpaceBeforeOptimumAttribute;
        public static readonly Area SpaceBeforeMaximumAttribute;
        public static readonly Area SpaceBeforePrecedenceAttribute;
        public static readonly Area SpaceBeforeConditionalityAttribute;
        public static readonly Area SpaceAfterAttribute;
        public static readonly Area SpaceAfterMinimumAttribute;
        public static readonly Area SpaceAfterOptimumAttribute;
        public static readonly Area SpaceAfterMaximumAttribute;
        public static readonly Area SpaceAfterPrecedenceAttribute;
        public static readonly Area SpaceAfterConditionalityAttribute;
        /// <summary>
        /// Start and end indents stand alone, with no parent and a null default. They are
        /// registered between the space-after and space-end groups.
        /// </summary>
        public static readonly Area StartIndentAttribute;
        public static readonly Area EndIndentAttribute;
        public static readonly Area SpaceEndAttribute;
        public static readonly Area SpaceEndMinimumAttribute;
        public static readonly Area SpaceEndOptimumAttribute;
        public static readonly Area SpaceEndMaximumAttribute;
        public static readonly Area SpaceEndPrecedenceAttribute;
        public static readonly Area SpaceEndConditionalityAttribute;
        public static readonly Area SpaceStartAttribute;
        public static readonly Area SpaceStartMinimumAttribute;
        public static readonly Area SpaceStartOptimumAttribute;
        public static readonly Area SpaceStartMaximumAttribute;
        public static readonly Area SpaceStartPrecedenceAttribute;
        public static readonly Area SpaceStartConditionalityAttribute;
        /// <summary>
        /// Positioning and alignment properties. Most default to XmlEnum(1). Only display-align and
        /// relative-align, along with the two allowed-*-scale entries, pass true.
        /// </summary>
        public static readonly Area RelativePositionAttribute;
        public static readonly Area AlignmentAdjustAttribute;
        public static readonly Area AlignmentBaselineAttribute;
        public static readonly Area BaselineShiftAttribute;
        public static readonly Area DisplayAlignAttribute;
        public static readonly Area DominantBaselineAttribute;
        public static readonly Area RelativeAlignAttribute;
        /// <summary>
        /// The two progression dimensions use LengthRangeAttribute rather than
        /// LengthRangeAttribute2, so their components use key constants and the SetValue parser
        /// instead of the slot names used by the space groups.
        /// </summary>
        public static readonly Area AllowedHeightScaleAttribute;
        public static readonly Area AllowedWidthScaleAttribute;
        public static readonly Area BlockProgressionDimensionAttribute;
        public static readonly Area BlockProgressionDimensionMinimumAttribute;
        public static readonly Area BlockProgressionDimensionOptimumAttribute;
        public static readonly Area BlockProgressionDimensionMaximumAttribute;
        public static readonly Area ContentHeightAttribute;
        public static readonly Area ContentWidthAttribute;
        public static readonly Area Height;
        public static readonly Area InlineProgressionDimensionAttribute;
        public static readonly Area InlineProgressionDimensionMinimumAttribute;
        public static readonly Area InlineProgressionDimensionOptimumAttribute;
        public static readonly Area InlineProgressionDimensionMaximumAttribute;
        public static readonly Area MaxHeightAttribute;
        public static readonly Area MaxWidthAttribute;
        public static readonly Area MinHeightAttribute;
        public static readonly Area MinWidthAttribute;
        public static readonly Area ScalingAttribute;
        public static readonly Area ScalingMethodAttribute;
        public static readonly Area Width;
        /// <summary>
        /// Line properties. LineHeightAttribute has components built like the space groups but with
        /// different defaults, and everything from hyphenation-keep to line-stacking-strategy is
        /// flagged true.
        /// </summary>
        public static readonly Area HyphenationKeepAttribute;
        public static readonly Area HyphenationLadderCountAttribute;
        public static readonly Area LastLineEndIndentAttribute;
        public static readonly Area LineHeightAttribute;
        public static readonly Area LineHeightMinimumAttribute;
        public static readonly Area LineHeightOptimumAttribute;
        public static readonly Area LineHeightMaximumAttribute;
        public static readonly Area LineHeightConditionalityAttribute;
        public static readonly Area LineHeightPrecedenceAttribute;
        public static readonly Area LineHeightShiftAdjustmentAttribute;
        public static readonly Area LineStackingStrategyAttribute;
        /// <summary>
        /// WhiteSpaceAttribute is a shorthand whose four components are registered in two separate
        /// runs, with the text-align entries in between.
        /// </summary>
        public static readonly Area WhiteSpaceAttribute;
        public static readonly Area LinefeedTreatmentAttribute;
        public static readonly Area WhiteSpaceTreatmentAttribute;
        public static readonly Area TextAlign;
        public static readonly Area TextAlignLastAttribute;
        public static readonly Area TextIndentAttribute;
        public static readonly Area WhiteSpaceCollapseAttribute;
        public static readonly Area WrapOptionAttribute;
        /// <summary>
        /// CharacterAttribute is a name-only property entry, distinct from CharacterElement, which
        /// lives in the element table. The letter- and word-spacing families follow, each a parent
        /// with five components.
        /// </summary>
        public static readonly Area CharacterAttribute;
        public static readonly Area LetterSpacingAttribute;
        public static readonly Area LetterSpacingMinimumAttribute;
        public static readonly Area LetterSpacingOptimumAttribute;
        public static readonly Area LetterSpacingMaximumAttribute;
        public static readonly Area LetterSpacingConditionalityAttribute;
        public static readonly Area LetterSpacingPrecedenceAttribute;
        public static readonly Area SuppressAtLineBreakAttribute;
        public static readonly Area TextDecorationAttribute;
        public static readonly Area TextShadowAttribute;
        public static readonly Area TextTransformAttribute;
        public static readonly Area TreatAsWordSpaceAttribute;
        public static readonly Area WordSpacingAttribute;
        public static readonly Area WordSpacingMinimumAttribute;
        public static readonly Area WordSpacingOptimumAttribute;
        public static readonly Area WordSpacingMaximumAttribute;
        public static readonly Area WordSpacingConditionalityAttribute;
        public static readonly Area WordSpacingPrecedenceAttribute;
        /// <summary>
        /// Color entries. Color is flagged true with a three-component zero default, while
        /// ColorProfileNameAttribute and RenderingIntentAttribute are flagged false.
        /// </summary>
        public static readonly Area Color;
        public static readonly Area ColorProfileNameAttribute;
        public static readonly Area RenderingIntentAttribute;
        /// <summary>
        /// Clear and FloatAttribute both default to XmlEnum(8), but each has its own parser.
        /// </summary>
        public static readonly Area Clear;
        public static readonly Area RefParentAttribute;
        public static readonly Area FloatAttribute;
        public static readonly Area IntrusionDisplaceAttribute;
        /// <summary>
        /// Break and keep properties. The three keep families each have a shorthand with line,
        /// column and page components, and all of them are flagged false.
        /// </summary>
        public static readonly Area BreakAfterAttribute;
        public static readonly Area BreakBeforeAttribute;
        public static readonly Area KeepTogetherAttribute;
        public static readonly Area KeepTogetherWithinLineAttribute;
        public static readonly Area KeepTogetherWithinColumnAttribute;
        public static readonly Area KeepTogetherWithinPageAttribute;
        public static readonly Area KeepWithNextAttribute;
        public static readonly Area KeepWithNextWithinLineAttribute;
        public static readonly Area KeepWithNextWithinColumnAttribute;
        public static readonly Area KeepWithNextWithinPageAttribute;
        public static readonly Area KeepWithPreviousAttribute;
        public static readonly Area KeepWithPreviousWithinLineAttribute;
        public static readonly Area KeepWithPreviousWithinColumnAttribute;
        public static readonly Area KeepWithPreviousWithinPageAttribute;
        /// <summary>
        /// Orphans and widows default to the unitless number 2 and are flagged true.
        /// </summary>
        public static readonly Area OrphansAttribute;
        public static readonly Area WidowsAttribute;
        /// <summary>
        /// Clip, overflow, reference orientation and span are standalone entries flagged false.
        /// </summary>
        public static readonly Area Clip;
        public static readonly Area OverflowAttribute;
        public static readonly Area ReferenceOrientationAttribute;
        public static readonly Area SpanAttribute;
        /// <summary>
        /// Leader and rule properties, all flagged true. LeaderLengthAttribute is a parent with
        /// three components, and each component has its own default.
        /// </summary>
        public static readonly Area LeaderAlignmentAttribute;
        public static readonly Area LeaderPatternAttribute;
        public static readonly Area LeaderPatternWidthAttribute;
        public static readonly Area LeaderLengthAttribute;
        public static readonly Area LeaderLengthMinimumAttribute;
        public static readonly Area LeaderLengthOptimumAttribute;
        public static readonly Area LeaderLengthMaximumAttribute;
        public static readonly Area RuleStyleAttribute;
        public static readonly Area RuleThicknessAttribute;
        /// <summary>
        /// Link and multi-state properties. Among them, only ExternalDestinationAttribute,
        /// InternalDestinationAttribute and StartingStateAttribute get a descriptor. The rest are
        /// name-only entries.
        /// </summary>
        public static readonly Area ActiveStateAttribute;
        public static readonly Area AutoRestoreAttribute;
        public static readonly Area CaseNameAttribute;
        public static readonly Area CaseTitleAttribute;
        public static readonly Area DestinationPlacementOffsetAttribute;
        public static readonly Area ExternalDestinationAttribute;
        public static readonly Area IndicateDestinationAttribute;
        public static readonly Area InternalDestinationAttribute;
        public static readonly Area ShowDestinationAttribute;
        public static readonly Area StartingStateAttribute;
        public static readonly Area SwitchToAttribute;
        public static readonly Area TargetPresentationContextAttribute;
        public static readonly Area TargetProcessingContextAttribute;
        public static readonly Area TargetStylesheetAttribute;
        /// <summary>
        /// Index properties. IndexClassAttribute, IndexKeyAttribute and RefIndexKeyAttribute are
        /// name-only, while page-number-treatment and the three merge entries have descriptors
        /// flagged true.
        /// </summary>
        public static readonly Area IndexClassAttribute;
        public static readonly Area IndexKeyAttribute;
        public static readonly Area PageNumberTreatmentAttribute;
        public static readonly Area MergeRangesAcrossIndexKeyReferencesAttribute;
        public static readonly Area MergeSequentialPageNumbersAttribute;
        public static readonly Area MergePagesAcrossIndexKeyReferencesAttribute;
        public static readonly Area RefIndexKeyAttribute;
        /// <summary>
        /// Marker properties. The class-name entries share one parser, and both boundary and
        /// position come as a plain and a within-table variant.
        /// </summary>
        public static readonly Area MarkerClassNameAttribute;
        public static readonly Area RetrieveBoundaryWithinTableAttribute;
        public static readonly Area RetrieveClassNameAttribute;
        public static readonly Area RetrievePositionAttribute;
        public static readonly Area RetrieveBoundaryAttribute;
        public static readonly Area RetrievePositionWithinTableAttribute;
        /// <summary>
        /// Number-formatting properties. Format and GroupingSeparatorAttribute have string
        /// defaults, GroupingSizeAttribute has a numeric one and LetterValueAttribute an enum.
        /// </summary>
        public static readonly Area Format;
        public static readonly Area GroupingSeparatorAttribute;
        public static readonly Area GroupingSizeAttribute;
        public static readonly Area LetterValueAttribute;
        /// <summary>
        /// Page-master and flow-naming properties, all flagged false.
        /// </summary>
        public static readonly Area BlankOrNotBlankAttribute;
        public static readonly Area ColumnCountAttribute;
        public static readonly Area ColumnGapAttribute;
        public static readonly Area ExtentAttribute;
        public static readonly Area FlowNameAttribute;
        public static readonly Area ForcePageCountAttribute;
        public static readonly Area InitialPageNumberAttribute;
        public static readonly Area MasterNameAttribute;
        public static readonly Area MasterReferenceAttribute;
        public static readonly Area MaximumRepeatsAttribute;
        public static readonly Area MediaUsageAttribute;
        public static readonly Area OddOrEvenAttribute;
        public static readonly Area PageHeight;
        public static readonly Area PagePositionAttribute;
        public static readonly Area PageWidth;
        public static readonly Area PrecedenceAttribute;
        public static readonly Area RegionNameAttribute;
        public static readonly Area FlowMapNameAttribute;
        public static readonly Area FlowMapReferenceAttribute;
        public static readonly Area FlowNameReferenceAttribute;
        public static readonly Area RegionNameReferenceAttribute;
        /// <summary>
        /// Table properties, including four border precedences whose default is computed by a
        /// delegate rather than stored.
        /// </summary>
        public static readonly Area BorderAfterPrecedenceAttribute;
        public static readonly Area BorderBeforePrecedenceAttribute;
        public static readonly Area BorderCollapseAttribute;
        public static readonly Area BorderEndPrecedenceAttribute;
        public static readonly Area BorderSeparationAttribute;
        public static readonly Area BorderSeparationBlockProgressionDirectionAttribute;
        public static readonly Area BorderSeparationInlineProgressionDirectionAttribute;
        public static readonly Area BorderStartPrecedenceAttribute;
        public static readonly Area CaptionSideAttribute;
        public static readonly Area ColumnNumberAttribute;
        public static readonly Area ColumnWidthAttribute;
        public static readonly Area EmptyCellsAttribute;
        public static readonly Area EndsRowAttribute;
        public static readonly Area NumberColumnsRepeatedAttribute;
        public static readonly Area NumberColumnsSpannedAttribute;
        public static readonly Area NumberRowsSpannedAttribute;
        public static readonly Area StartsRowAttribute;
        public static readonly Area TableLayoutAttribute;
        public static readonly Area TableOmitFooterAtBreakAttribute;
        public static readonly Area TableOmitHeaderAtBreakAttribute;
        public static readonly Area TableFormatAttribute;
        /// <summary>
        /// Writing-direction properties. Only WritingModeAttribute has a null default.
        /// </summary>
        public static readonly Area DirectionAttribute;
        public static readonly Area GlyphOrientationHorizontalAttribute;
        public static readonly Area GlyphOrientationVerticalAttribute;
        public static readonly Area TextAltitudeAttribute;
        public static readonly Area TextDepthAttribute;
        public static readonly Area UnicodeBidiAttribute;
        public static readonly Area WritingModeAttribute;
        /// <summary>
        /// Change-bar properties are all name-only entries.
        /// </summary>
        public static readonly Area ChangeBarClassAttribute;
        public static readonly Area ChangeBarColorAttribute;
        public static readonly Area ChangeBarOffsetAttribute;
        public static readonly Area ChangeBarPlacementAttribute;
        public static readonly Area ChangeBarStyleAttribute;
        public static readonly Area ChangeBarWidthAttribute;
        /// <summary>
        /// Miscellaneous properties, from ContentType to ZIndexAttribute, each registered
        /// standalone with its own parser.
        /// </summary>
        public static readonly Area ContentType;
        public static readonly Area IdAttribute;
        public static readonly Area IntrinsicScaleValueAttribute;
        public static readonly Area PageCitationStrategyAttribute;
        public static readonly Area ProvisionalLabelSeparationAttribute;
        public static readonly Area ProvisionalDistanceBetweenStartsAttribute;
        public static readonly Area RefIdAttribute;
        public static readonly Area ScaleOptionAttribute;
        public static readonly Area ScoreSpacesAttribute;
        public static readonly Area SrcAttribute;
        public static readonly Area VisibilityAttribute;
        public static readonly Area ZIndexAttribute;
        /// <summary>
        /// Entries registered after the others. BackgroundPositionAttribute and the three border
        /// list forms are linked to earlier shorthands. The rest stand alone or have no descriptor.
        /// </summary>
        public static readonly Area BackgroundPositionAttribute;
        public static readonly Area BorderColorAttribute;
        public static readonly Area BorderStyle;
        public static readonly Area BorderSpacingAttribute;
        public static readonly Area BorderWidthAttribute;
        public static readonly Area CueAttribute;
        public static readonly Area MarginAttribute;
        public static readonly Area PageBreakAfterAttribute;
        public static readonly Area PageBreakBeforeAttribute;
        public static readonly Area PageBreakInsideAttribute;
        public static readonly Area PauseAttribute;
        public static readonly Area Position;
        public static readonly Area Size;
        public static readonly Area VerticalAlignAttribute;
        /// <summary>
        /// XmlLangAttribute is the fourth child of LocaleAttribute. Its registered name keeps its
        /// prefix.
        /// </summary>
        public static readonly Area XmlLangAttribute;
        /// <summary>
        /// Internal '#'-named entries, from TableStructureAttribute to AlignmentBlockedAttribute.
        /// They have no descriptors and cannot be matched from a document.
        /// </summary>
        public static readonly Area TableStructureAttribute;
        public static readonly Area FormatterDataAttribute;
        public static readonly Area TableColumnWidthAttribute;
        public static readonly Area NominalFontAttribute;
        public static readonly Area FontDefAttribute;
        public static readonly Area InitialPropSetAttribute;
        public static readonly Area SourceContentsAttribute;
        public static readonly Area FontAttribute;
        public static readonly Area NumberInDocumentAttribute;
        public static readonly Area HasMarkersAttribute;
        public static readonly Area HasRetrieveMarkersAttribute;
        public static readonly Area HasRetrieveTableMarkersAttribute;
        public static readonly Area MarkersAttribute;
        public static readonly Area AlignmentBlockedAttribute;
        /// <summary>
        /// Name, Value and DescriptionAttribute are name-only entries.
        /// </summary>
        public static readonly Area Name;
        public static readonly Area Value;
        public static readonly Area DescriptionAttribute;
        public static readonly Area ZIndexLevelAttribute;
        public static readonly Area LevelNameAttribute;
        public static readonly Area ShowStateAttribute;
        /// <summary>
        /// VarAttribute is the last name-only entry before the prefixed kerning property.
        /// </summary>
        public static readonly Area VarAttribute;
        /// <summary>
        /// Registered under the prefixed name "dalronia:use-kerning", so it is matched only with
        /// that prefix.
        /// </summary>
        public static readonly Area UseKerningAttribute;
        /// <summary>
        /// On a static method, MethodImplOptions.Synchronized makes the runtime hold the lock on
        /// the type object for the whole body. This comes on top of the runtime's own guarantee
        /// that a static constructor runs only once.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        static XslFoSchema() {
            // Both tables are created before any registration because the Register helpers and the
            // attribute lookups below dereference them. Moving these two lines down would throw a
            // NullReferenceException at the first lookup.
            elementTable = new AreaRegistry();
            attributeTable = new AreaRegistry();
            // Plain structural elements go through the one-argument Register, which stores an
            // ElementHandler built from the entry alone.
            RootElement = Register("root");
            DeclarationsElement = Register("declarations");
            ColorProfileElement = Register("color-profile");
            PageSequenceElement = Register("page-sequence");
            PageSequenceWrapperElement = Register("page-sequence-wrapper");
            // Here the second argument is a ready-made handler object from the page-master
            // classes. The two-argument Register stores it directly as the entry's Value, and no
            // ElementHandler is built.
            LayoutMasterSetElement = Register("layout-master-set", Dalronia.Xml.FO.Core.PageMasters.PageSequence.Parser);
            PageSequenceMasterElement = Register("page-sequence-master", Dalronia.Xml.FO.Core.PageMasters.PageMasterSelector.Parser);
            SinglePageMasterReferenceElement = Register("single-page-master-reference");
            RepeatablePageMasterReferenceElement = Register("repeatable-page-master-reference");
            RepeatablePageMasterAlternativesElement = Register("repeatable-page-master-alternatives");
            ConditionalPageMasterReferenceElement = Register("conditional-page-master-reference");
            SimplePageMasterElement = Register("simple-page-master", Dalronia.Xml.FO.Core.PageMasters.PageMaster.Parser);
            RegionBodyElement = Register("region-body");
            RegionBeforeElement = Register("region-before");
            RegionAfterElement = Register("region-after");
            RegionStartElement = Register("region-start");
            RegionEndElement = Register("region-end");
            // Block-level (isBlock true, isInline false) with an area factory and a buffered
            // content iterator as the inline factory. The five-argument Register fills in
            // UnitKind.None, so only the six-argument calls set any other unit kind.
            FlowElement = Register("flow", true, false, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Layout.Columns.InlineArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.BufferedContentIterator.Factory));
            // Same arguments as flow. Wrapping each static method in new ElementHandler.AreaFilter
            // or ElementHandler.InlineFilter turns the method group into the delegate type the
            // ElementHandler constructor takes.
            StaticContentElement = Register("static-content", true, false, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Layout.Columns.InlineArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.BufferedContentIterator.Factory));
            // The name "title" is passed again for DocumentTitleElement below. Both calls read the
            // element table at the same name. If the table returns one shared entry per name, both
            // fields hold that entry, and its Value ends up as the handler stored by the later
            // call.
            TitleFlowElement = Register("title");
            FlowMapElement = Register("flow-map", Dalronia.Xml.FO.Core.PageMasters.FlowMapElement.Parser);
            FlowAssignmentElement = Register("flow-assignment", Dalronia.Xml.FO.Core.PageMasters.FlowAssignment.Parser);
            FlowSourceListElement = Register("flow-source-list");
            FlowNameSpecifierElement = Register("flow-name-specifier");
            FlowTargetListElement = Register("flow-target-list");
            RegionNameSpecifierElement = Register("region-name-specifier");
            // block gets a factory object instead of flags and filters, so any block or inline
            // behaviour comes from that object rather than from arguments set here.
            BlockElement = Register("block", Dalronia.Xml.FO.Formatting.Elements.BlockElement.Factory);
            // Block-level, with a content-area factory and ContentIterator.Create. table-caption,
            // table-cell, list-block, list-item-body, list-item-label and footnote-body use that
            // same inline factory.
            BlockContainerElement = Register("block-container", true, false, new ElementHandler.AreaFilter(Dalronia.Xml.FO.IndexRanges.ContentArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.Create));
            // Inline-level, with UnitKind.LineBreak, the Flow.Rules.InlineArea area factory and
            // ContentIterator.CreateAfter. basic-link, the two index-page-number affixes and the
            // two citation separators use exactly these arguments, and inline differs only in its
            // area factory.
            BidiOverrideElement = Register("bidi-override", false, true, Dalronia.Unicode.UnitKind.LineBreak, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Flow.Rules.InlineArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.CreateAfter));
            CharacterElement = Register("character", Dalronia.Xml.FO.Formatting.Elements.TextElement2.Factory);
            InitialPropertySetElement = Register("initial-property-set", Dalronia.Xml.FO.Formatting.Elements.RetrieveMarker.Factory);
            // Inline-level with UnitKind.Image. leader shares both this unit kind and the
            // LayoutCursor.CreateFor inline factory, while inline-container shares only the unit
            // kind.
            ExternalGraphicElement = Register("external-graphic", false, true, Dalronia.Unicode.UnitKind.Image, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Flow.Rules.Image.CreateImage), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.LayoutCursor.CreateFor));
            InstreamForeignObjectElement = Register("instream-foreign-object", Dalronia.Xml.FO.Formatting.Elements.ImageElement.Factory);
            InlineElement = Register("inline", false, true, Dalronia.Unicode.UnitKind.LineBreak, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Flow.Rules.LinkInline.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.CreateAfter));
            // The inline factory here is the nested Position.Factory of the same class that
            // supplies the area factory. list-item follows the same pattern with ListBlock and
            // ListBlock.Position.Factory.
            InlineContainerElement = Register("inline-container", false, true, Dalronia.Unicode.UnitKind.Image, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Flow.Rules.BidiInline.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Rules.BidiInline.Position.Factory));
            LeaderElement = Register("leader", false, true, Dalronia.Unicode.UnitKind.Image, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Flow.Rules.RuleLeader.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.LayoutCursor.CreateFor));
            // page-number, page-number-citation and page-number-citation-last each get a factory
            // object. The two citation entries use two different factories from
            // PageNumberCitation.
            PageNumberElement = Register("page-number", Dalronia.Xml.FO.Formatting.Elements.PageNumberReference.Factory);
            PageNumberCitationElement = Register("page-number-citation", Dalronia.Xml.FO.Formatting.Elements.PageNumberCitation.Factory);
            PageNumberCitationLastElement = Register("page-number-citation-last", Dalronia.Xml.FO.Formatting.Elements.PageNumberCitation.LastPageFactory);
            FolioPrefixElement = Register("folio-prefix");
            FolioSuffixElement = Register("folio-suffix");
            ScalingValueCitationElement = Register("scaling-value-citation", Dalronia.Xml.FO.Formatting.Elements.CounterReference.Factory);
            TableAndCaptionElement = Register("table-and-caption", Dalronia.Xml.FO.Formatting.Elements.InlineBlock.Factory);
            // Block-level, with a column-area factory and SequenceIterator.Factory, an inline
            // factory that no other entry in this list uses.
            TableElement = Register("table", true, false, new ElementHandler.AreaFilter(Dalronia.Xml.FO.IndexRanges.TableColumnArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.SequenceIterator.Factory));
            // The only entry passed to the three-argument Register with both isBlock and isInline
            // false. It gets no factories and UnitKind.None.
            TableColumnElement = Register("table-column", false, false);
            TableCaptionElement = Register("table-caption", true, false, new ElementHandler.AreaFilter(Dalronia.Xml.FO.IndexRanges.TableColumnBox.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.Create));
            // Header, footer, body and row are block-level with both factories null. Through the
            // three-argument Register they also get UnitKind.None.
            TableHeaderElement = Register("table-header", true, false);
            TableFooterElement = Register("table-footer", true, false);
            TableBodyElement = Register("table-body", true, false);
            TableRowElement = Register("table-row", true, false);
            // The area factory comes from IndexRanges.InlineArea, a different class from the
            // Flow.Rules.InlineArea used by the inline-level entries, even though the simple names
            // match.
            TableCellElement = Register("table-cell", true, false, new ElementHandler.AreaFilter(Dalronia.Xml.FO.IndexRanges.InlineArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.Create));
            ListBlockElement = Register("list-block", true, false, new ElementHandler.AreaFilter(Dalronia.Xml.FO.IndexRanges.List.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.Create));
            ListItemElement = Register("list-item", true, false, new ElementHandler.AreaFilter(Dalronia.Xml.FO.IndexRanges.ListBlock.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.IndexRanges.ListBlock.Position.Factory));
            // A null area factory with a real inline factory. The cast gives the null its delegate
            // type. list-item-label below is registered the same way.
            ListItemBodyElement = Register("list-item-body", true, false, (ElementHandler.AreaFilter)null, new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.Create));
            ListItemLabelElement = Register("list-item-label", true, false, (ElementHandler.AreaFilter)null, new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.Create));
            BasicLinkElement = Register("basic-link", false, true, Dalronia.Unicode.UnitKind.LineBreak, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Flow.Rules.InlineArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.CreateAfter));
            MultiSwitchElement = Register("multi-switch");
            MultiCaseElement = Register("multi-case");
            MultiToggleElement = Register("multi-toggle");
            MultiPropertiesElement = Register("multi-properties");
            MultiPropertySetElement = Register("multi-property-set");
            IndexPageNumberPrefixElement = Register("index-page-number-prefix", false, true, Dalronia.Unicode.UnitKind.LineBreak, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Flow.Rules.InlineArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.CreateAfter));
            IndexPageNumberSuffixElement = Register("index-page-number-suffix", false, true, Dalronia.Unicode.UnitKind.LineBreak, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Flow.Rules.InlineArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.CreateAfter));
            // index-range-begin and index-range-end are flagged as both block and inline through
            // the five-argument Register, so their unit kind is UnitKind.None. #wrapper-anchor
            // reaches the same flags and unit kind through the six-argument form.
            IndexRangeBeginElement = Register("index-range-begin", true, true, new ElementHandler.AreaFilter(Dalronia.Xml.FO.IndexRanges.IndexRangeArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.LayoutCursor.CreateBasic));
            IndexRangeEndElement = Register("index-range-end", true, true, new ElementHandler.AreaFilter(Dalronia.Xml.FO.IndexRanges.IndexRangeArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.LayoutCursor.CreateBasic));
            IndexKeyReferenceElement = Register("index-key-reference");
            IndexPageCitationListElement = Register("index-page-citation-list", Dalronia.Xml.FO.Formatting.Elements.IndexMarkup.Factory);
            IndexPageCitationListSeparatorElement = Register("index-page-citation-list-separator", false, true, Dalronia.Unicode.UnitKind.LineBreak, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Flow.Rules.InlineArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.CreateAfter));
            IndexPageCitationRangeSeparatorElement = Register("index-page-citation-range-separator", false, true, Dalronia.Unicode.UnitKind.LineBreak, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Flow.Rules.InlineArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.CreateAfter));
            BookmarkTreeElement = Register("bookmark-tree");
            BookmarkElement = Register("bookmark");
            BookmarkTitleElement = Register("bookmark-title");
            // float takes the Parser object of FoParserFactory as its handler, stored unchanged by
            // the two-argument Register.
            FloatElement = Register("float", FoParserFactory.Parser);
            // Inline-level with UnitKind.LineBreak but a null area factory. Its inline factory is
            // LinkInline.Position.Factory, the nested factory of the class whose Create serves as
            // inline's area factory.
            FootnoteElement = Register("footnote", false, true, Dalronia.Unicode.UnitKind.LineBreak, (ElementHandler.AreaFilter)null, new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Rules.LinkInline.Position.Factory));
            // Block-level, with a reference-area factory and ContentIterator.Create.
            FootnoteBodyElement = Register("footnote-body", true, false, new ElementHandler.AreaFilter(Dalronia.Xml.FO.IndexRanges.ReferenceArea.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.ContentIterator.Create));
            ChangeBarBeginElement = Register("change-bar-begin");
            ChangeBarEndElement = Register("change-bar-end");
            WrapperElement = Register("wrapper", Dalronia.Xml.FO.Formatting.Elements.ContainerElement.Factory);
            // '#' is not a legal XML name character, so no document can name this entry, and only
            // code holding WrapperAnchorElement can use it. It passes UnitKind.None explicitly
            // through the public overload, which gives the same handler arguments that the
            // five-argument overload would.
            WrapperAnchorElement = Register("#wrapper-anchor", true, true, Dalronia.Unicode.UnitKind.None, new ElementHandler.AreaFilter(Dalronia.Xml.FO.Flow.Rules.Anchor.Create), new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Iterators.LayoutCursor.CreateBasic));
            MarkerElement = Register("marker", Dalronia.Xml.FO.Formatting.Elements.ContentRegion.Factory);
            RetrieveMarkerElement = Register("retrieve-marker", Dalronia.Xml.FO.Formatting.Elements.StaticContentMarker.Factory);
            RetrieveTableMarkerElement = Register("retrieve-table-marker", Dalronia.Xml.FO.Formatting.Elements.TableHeaderFooterMarker.Factory);
            // The only entry with UnitKind.Text. Like footnote and the two list-item children, it
            // has a null area factory and only an inline factory, here Text.Position.Factory.
            TextElement = Register("text", false, true, Dalronia.Unicode.UnitKind.Text, (ElementHandler.AreaFilter)null, new ElementHandler.InlineFilter(Dalronia.Xml.FO.Flow.Rules.Text.Position.Factory));
            // Block-level with no factories. As with the other '#' names, it can only be reached
            // through its field.
            SpanElement = Register("#span", true, false);
            // A factory object under a '#' name that no document can contain.
            IndexEntryElement = Register("#index-entry", Dalronia.Xml.FO.Formatting.Elements.PageReference.Factory);
            DocumentPropertiesElement = Register("document-properties");
            AuthorElement = Register("author");
            // The second registration under "title". See the note at TitleFlowElement for what
            // this means if the table keeps one entry per name.
            DocumentTitleElement = Register("title");
            SubjectElement = Register("subject");
            KeywordsElement = Register("keywords");
            CustomElement = Register("custom");
            AttachmentElement = Register("attachment");
            ZIndexToLayerAssignmentElement = Register("z-index-to-layer-assignment");
            // The last element registration, using PageNumberCitation.FallbackFactory. The
            // property registrations start right after this line.
            VariableElement = Register("variable", Dalronia.Xml.FO.Formatting.Elements.PageNumberCitation.FallbackFactory);
            // Property registration starts here. The two-argument indexer pairs a name with a
            // PropertyDescriptor2 made of three parts: an ElementTree.AttributeFactory wrapping
            // the value parser, a default value and a boolean flag. The descriptor is cast to
            // object when passed to the indexer.
            SourceDocumentAttribute = attributeTable["source-document", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BackgroundImageParser.Parse), new XmlEnum(1), false)];
            RoleAttribute = attributeTable["role", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NoneOrDefaultParser.Parse), new XmlEnum(1), false)];
            AbsolutePositionAttribute = attributeTable["absolute-position", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.PositionAttributes.Parse), new XmlEnum(1), false)];
            // top, right, bottom, left, start, end, before and after all use AutoValueParser.Parse
            // with default XmlEnum(1) and a false flag. Each line builds its own descriptor and
            // delegate, so no two entries share a descriptor object.
            Top = attributeTable["top", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoValueParser.Parse), new XmlEnum(1), false)];
            Right = attributeTable["right", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoValueParser.Parse), new XmlEnum(1), false)];
            Bottom = attributeTable["bottom", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoValueParser.Parse), new XmlEnum(1), false)];
            Left = attributeTable["left", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoValueParser.Parse), new XmlEnum(1), false)];
            Start = attributeTable["start", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoValueParser.Parse), new XmlEnum(1), false)];
            End = attributeTable["end", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoValueParser.Parse), new XmlEnum(1), false)];
            Before = attributeTable["before", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoValueParser.Parse), new XmlEnum(1), false)];
            After = attributeTable["after", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoValueParser.Parse), new XmlEnum(1), false)];
            // The aural properties are looked up by name only. The one-argument indexer is given
            // no descriptor, so these entries carry no parser, default or flag from this class.
            AzimuthAttribute = attributeTable["azimuth"];
            CueAfterAttribute = attributeTable["cue-after"];
            CueBeforeAttribute = attributeTable["cue-before"];
            ElevationAttribute = attributeTable["elevation"];
            PauseAfterAttribute = attributeTable["pause-after"];
            PauseBeforeAttribute = attributeTable["pause-before"];
            PitchAttribute = attributeTable["pitch"];
            PitchRangeAttribute = attributeTable["pitch-range"];
            PlayDuringAttribute = attributeTable["play-during"];
            RichnessAttribute = attributeTable["richness"];
            SpeakAttribute = attributeTable["speak"];
            SpeakHeaderAttribute = attributeTable["speak-header"];
            SpeakNumeralAttribute = attributeTable["speak-numeral"];
            SpeakPunctuationAttribute = attributeTable["speak-punctuation"];
            SpeechRateAttribute = attributeTable["speech-rate"];
            StressAttribute = attributeTable["stress"];
            VoiceFamilyAttribute = attributeTable["voice-family"];
            VolumeAttribute = attributeTable["volume"];
            // The background shorthand has a parser but a null default. The component entries that
            // follow use the four-argument indexer, whose second and third arguments are this
            // entry and a slot name from BackgroundAttributes. This line must therefore run first;
            // otherwise they would receive null as their parent.
            BackgroundAttribute = attributeTable["background", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BackgroundAttributes.ParseBackground), null, false)];
            // For example, background-attachment is looked up with BackgroundAttribute as its
            // parent and BackgroundAttributes.AttachmentName as its slot. Its value is parsed by
            // ParseAttachment, its default is XmlEnum(1) and its flag is false. The other
            // background components differ only in slot, parser and default.
            BackgroundAttachmentAttribute = attributeTable["background-attachment", BackgroundAttribute, Dalronia.Xml.FO.Attributes.BackgroundAttributes.AttachmentName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BackgroundAttributes.ParseAttachment), new XmlEnum(1), false)];
            // The default is a ColorAttribute built from four zero components, whereas the color
            // property further down uses the three-argument ColorAttribute constructor with zeros.
            BackgroundColorAttribute = attributeTable["background-color", BackgroundAttribute, Dalronia.Xml.FO.Attributes.BackgroundAttributes.ColorName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BackgroundAttributes.ParseColor), new ColorAttribute(0d, 0d, 0d, 0d), false)];
            BackgroundImage = attributeTable["background-image", BackgroundAttribute, Dalronia.Xml.FO.Attributes.BackgroundAttributes.ImageName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BackgroundAttributes.ParseImage), new XmlEnum(7), false)];
            BackgroundRepeatAttribute = attributeTable["background-repeat", BackgroundAttribute, Dalronia.Xml.FO.Attributes.BackgroundAttributes.RepeatName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BackgroundAttributes.ParseRepeat), new XmlEnum(3), false)];
            BackgroundPositionHorizontalAttribute = attributeTable["background-position-horizontal", BackgroundAttribute, Dalronia.Xml.FO.Attributes.BackgroundAttributes.PositionHorizontalName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BackgroundAttributes.ParseHorizontalPosition), Dalronia.Xml.FO.Attributes.BackgroundAttributes.LeftValue, false)];
            BackgroundPositionVerticalAttribute = attributeTable["background-position-vertical", BackgroundAttribute, Dalronia.Xml.FO.Attributes.BackgroundAttributes.PositionVerticalName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BackgroundAttributes.ParseVerticalPosition), Dalronia.Xml.FO.Attributes.BackgroundAttributes.LeftValue, false)];
            // '#'-named flags with no descriptor. They cannot be spelled in an XML document, so
            // only code holding these fields sets or reads them.
            HasBordersAttribute = attributeTable["#has-borders"];
            HasPaddingsAttribute = attributeTable["#has-paddings"];
            // The eleven border shorthands, from border through border-insidev, share
            // BorderAttribute.ParseBorderShorthand with a null default and a false flag. All of
            // them must be assigned before the component groups below, which name them as parents.
            BorderAttribute = attributeTable["border", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseBorderShorthand), null, false)];
            BorderBottomAttribute = attributeTable["border-bottom", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseBorderShorthand), null, false)];
            BorderLeftAttribute = attributeTable["border-left", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseBorderShorthand), null, false)];
            BorderRightAttribute = attributeTable["border-right", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseBorderShorthand), null, false)];
            BorderTopAttribute = attributeTable["border-top", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseBorderShorthand), null, false)];
            BorderBeforeAttribute = attributeTable["border-before", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseBorderShorthand), null, false)];
            BorderAfterAttribute = attributeTable["border-after", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseBorderShorthand), null, false)];
            BorderStartAttribute = attributeTable["border-start", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseBorderShorthand), null, false)];
            BorderEndAttribute = attributeTable["border-end", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseBorderShorthand), null, false)];
            BorderInsideHAttribute = attributeTable["border-insideh", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseBorderShorthand), null, false)];
            BorderInsideVAttribute = attributeTable["border-insidev", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseBorderShorthand), null, false)];
            // Each side or inside direction gets four components in the order color, style, width
            // and width.conditionality, each linked to that side's shorthand and to a slot name
            // from BorderAttribute. The color default here is a
            // PropertyDescriptor2.AttributeFactory delegate wrapping GetColorAttribute, so it is
            // computed rather than stored. In every group, style, width and conditionality default
            // to XmlEnum(0), XmlEnum(11) and XmlEnum(14).
            BorderInsideHColorAttribute = attributeTable["border-insideh-color", BorderInsideHAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ColorName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseColor), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.GetColorAttribute), false)];
            // Two delegate types share the simple name AttributeFactory. The ElementTree one wraps
            // the parser, and the PropertyDescriptor2 one, used only for computed defaults such as
            // the color above, wraps a default-producing method.
            BorderInsideHStyleAttribute = attributeTable["border-insideh-style", BorderInsideHAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.StyleName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseStyle), new XmlEnum(0), false)];
            BorderInsideHWidthAttribute = attributeTable["border-insideh-width", BorderInsideHAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.WidthName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseWidth), new XmlEnum(11), false)];
            BorderInsideHWidthConditionalityAttribute = attributeTable["border-insideh-width.conditionality", BorderInsideHAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseConditionality), new XmlEnum(14), false)];
            BorderInsideVColorAttribute = attributeTable["border-insidev-color", BorderInsideVAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ColorName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseColor), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.GetColorAttribute), false)];
            BorderInsideVStyleAttribute = attributeTable["border-insidev-style", BorderInsideVAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.StyleName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseStyle), new XmlEnum(0), false)];
            BorderInsideVWidthAttribute = attributeTable["border-insidev-width", BorderInsideVAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.WidthName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseWidth), new XmlEnum(11), false)];
            BorderInsideVWidthConditionalityAttribute = attributeTable["border-insidev-width.conditionality", BorderInsideVAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseConditionality), new XmlEnum(14), false)];
            // Before, after, start and end come next, then top, bottom, left and right. All ten
            // groups use the same four slot names, so a component is told apart from its
            // counterparts by its parent entry, not by its slot.
            BorderBeforeColorAttribute = attributeTable["border-before-color", BorderBeforeAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ColorName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseColor), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.GetColorAttribute), false)];
            BorderBeforeStyleAttribute = attributeTable["border-before-style", BorderBeforeAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.StyleName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseStyle), new XmlEnum(0), false)];
            BorderBeforeWidthAttribute = attributeTable["border-before-width", BorderBeforeAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.WidthName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseWidth), new XmlEnum(11), false)];
            BorderBeforeWidthConditionalityAttribute = attributeTable["border-before-width.conditionality", BorderBeforeAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseConditionality), new XmlEnum(14), false)];
            BorderAfterColorAttribute = attributeTable["border-after-color", BorderAfterAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ColorName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseColor), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.GetColorAttribute), false)];
            BorderAfterStyleAttribute = attributeTable["border-after-style", BorderAfterAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.StyleName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseStyle), new XmlEnum(0), false)];
            BorderAfterWidthAttribute = attributeTable["border-after-width", BorderAfterAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.WidthName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseWidth), new XmlEnum(11), false)];
            BorderAfterWidthConditionalityAttribute = attributeTable["border-after-width.conditionality", BorderAfterAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseConditionality), new XmlEnum(14), false)];
            BorderStartColorAttribute = attributeTable["border-start-color", BorderStartAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ColorName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseColor), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.GetColorAttribute), false)];
            BorderStartStyleAttribute = attributeTable["border-start-style", BorderStartAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.StyleName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseStyle), new XmlEnum(0), false)];
            BorderStartWidthAttribute = attributeTable["border-start-width", BorderStartAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.WidthName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseWidth), new XmlEnum(11), false)];
            BorderStartWidthConditionalityAttribute = attributeTable["border-start-width.conditionality", BorderStartAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseConditionality), new XmlEnum(14), false)];
            BorderEndColorAttribute = attributeTable["border-end-color", BorderEndAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ColorName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseColor), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.GetColorAttribute), false)];
            BorderEndStyleAttribute = attributeTable["border-end-style", BorderEndAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.StyleName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseStyle), new XmlEnum(0), false)];
            BorderEndWidthAttribute = attributeTable["border-end-width", BorderEndAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.WidthName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseWidth), new XmlEnum(11), false)];
            BorderEndWidthConditionalityAttribute = attributeTable["border-end-width.conditionality", BorderEndAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseConditionality), new XmlEnum(14), false)];
            BorderTopColorAttribute = attributeTable["border-top-color", BorderTopAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ColorName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseColor), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.GetColorAttribute), false)];
            BorderTopStyleAttribute = attributeTable["border-top-style", BorderTopAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.StyleName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseStyle), new XmlEnum(0), false)];
            BorderTopWidthAttribute = attributeTable["border-top-width", BorderTopAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.WidthName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseWidth), new XmlEnum(11), false)];
            BorderTopWidthConditionalityAttribute = attributeTable["border-top-width.conditionality", BorderTopAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseConditionality), new XmlEnum(14), false)];
            BorderBottomColorAttribute = attributeTable["border-bottom-color", BorderBottomAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ColorName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseColor), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.GetColorAttribute), false)];
            BorderBottomStyleAttribute = attributeTable["border-bottom-style", BorderBottomAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.StyleName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseStyle), new XmlEnum(0), false)];
            BorderBottomWidthAttribute = attributeTable["border-bottom-width", BorderBottomAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.WidthName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseWidth), new XmlEnum(11), false)];
            BorderBottomWidthConditionalityAttribute = attributeTable["border-bottom-width.conditionality", BorderBottomAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseConditionality), new XmlEnum(14), false)];
            BorderLeftColorAttribute = attributeTable["border-left-color", BorderLeftAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ColorName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseColor), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.GetColorAttribute), false)];
            BorderLeftStyleAttribute = attributeTable["border-left-style", BorderLeftAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.StyleName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseStyle), new XmlEnum(0), false)];
            BorderLeftWidthAttribute = attributeTable["border-left-width", BorderLeftAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.WidthName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseWidth), new XmlEnum(11), false)];
            BorderLeftWidthConditionalityAttribute = attributeTable["border-left-width.conditionality", BorderLeftAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseConditionality), new XmlEnum(14), false)];
            BorderRightColorAttribute = attributeTable["border-right-color", BorderRightAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ColorName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseColor), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.GetColorAttribute), false)];
            BorderRightStyleAttribute = attributeTable["border-right-style", BorderRightAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.StyleName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseStyle), new XmlEnum(0), false)];
            BorderRightWidthAttribute = attributeTable["border-right-width", BorderRightAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.WidthName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseWidth), new XmlEnum(11), false)];
            BorderRightWidthConditionalityAttribute = attributeTable["border-right-width.conditionality", BorderRightAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseConditionality), new XmlEnum(14), false)];
            // The padding shorthand uses ConditionalLength.ParseLengthList with a null default.
            // None of the side entries below names it as their parent.
            PaddingAttribute = attributeTable["padding", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseLengthList), null, false)];
            // padding-before, -after, -start and -end each default to 0pt and have a
            // .conditionality child, linked to that side entry under
            // ConditionalLength.ConditionName. Each child line comes directly after its parent, so
            // the parent field is already set when the child reads it.
            PaddingBeforeAttribute = attributeTable["padding-before", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseConditionalLength), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            // The conditionality child parses with ParseDiscardRetain and defaults to XmlEnum(1).
            // It uses the same shape in all four groups.
            PaddingBeforeConditionalityAttribute = attributeTable["padding-before.conditionality", PaddingBeforeAttribute, Dalronia.Xml.FO.Attributes.ConditionalLength.ConditionName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseDiscardRetain), new XmlEnum(1), false)];
            PaddingAfterAttribute = attributeTable["padding-after", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseConditionalLength), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            PaddingAfterConditionalityAttribute = attributeTable["padding-after.conditionality", PaddingAfterAttribute, Dalronia.Xml.FO.Attributes.ConditionalLength.ConditionName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseDiscardRetain), new XmlEnum(1), false)];
            PaddingStartAttribute = attributeTable["padding-start", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseConditionalLength), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            PaddingStartConditionalityAttribute = attributeTable["padding-start.conditionality", PaddingStartAttribute, Dalronia.Xml.FO.Attributes.ConditionalLength.ConditionName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseDiscardRetain), new XmlEnum(1), false)];
            PaddingEndAttribute = attributeTable["padding-end", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseConditionalLength), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            PaddingEndConditionalityAttribute = attributeTable["padding-end.conditionality", PaddingEndAttribute, Dalronia.Xml.FO.Attributes.ConditionalLength.ConditionName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseDiscardRetain), new XmlEnum(1), false)];
            // padding-top, -bottom, -left and -right use the same conditional-length parser and
            // 0pt default as the other four sides, but get no .conditionality child.
            PaddingTopAttribute = attributeTable["padding-top", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseConditionalLength), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            PaddingBottomAttribute = attributeTable["padding-bottom", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseConditionalLength), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            PaddingLeftAttribute = attributeTable["padding-left", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseConditionalLength), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            PaddingRightAttribute = attributeTable["padding-right", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalLength.ParseConditionalLength), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            // The font shorthand uses ParseFont with a null default and a false flag. The eight
            // components below all name Font as their parent and all pass true as the descriptor
            // flag.
            Font = attributeTable["font", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FontAttributeSet.ParseFont), null, false)];
            // font-family and font-size have null defaults. The other six components have XmlEnum
            // defaults, with stretch, style, variant and weight all using XmlEnum(16), selection
            // strategy XmlEnum(34) and size-adjust XmlEnum(35).
            FontFamily = attributeTable["font-family", Font, Dalronia.Xml.FO.Attributes.FontAttributeSet.FamilyName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FontAttributeSet.ParseFamily), null, true)];
            FontSelectionStrategyAttribute = attributeTable["font-selection-strategy", Font, Dalronia.Xml.FO.Attributes.FontAttributeSet.SelectionStrategyName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FontAttributeSet.ParseSelectionStrategy), new XmlEnum(34), true)];
            FontSize = attributeTable["font-size", Font, Dalronia.Xml.FO.Attributes.FontAttributeSet.SizeName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FontAttributeSet.ParseSize), null, true)];
            FontStretchAttribute = attributeTable["font-stretch", Font, Dalronia.Xml.FO.Attributes.FontAttributeSet.StretchName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FontAttributeSet.ParseStretch), new XmlEnum(16), true)];
            FontSizeAdjustAttribute = attributeTable["font-size-adjust", Font, Dalronia.Xml.FO.Attributes.FontAttributeSet.SizeAdjustName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FontAttributeSet.ParseSizeAdjust), new XmlEnum(35), true)];
            FontStyle = attributeTable["font-style", Font, Dalronia.Xml.FO.Attributes.FontAttributeSet.StyleName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FontAttributeSet.ParseStyle), new XmlEnum(16), true)];
            FontVariantAttribute = attributeTable["font-variant", Font, Dalronia.Xml.FO.Attributes.FontAttributeSet.VariantName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FontAttributeSet.ParseVariant), new XmlEnum(16), true)];
            FontWeightAttribute = attributeTable["font-weight", Font, Dalronia.Xml.FO.Attributes.FontAttributeSet.WeightName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FontAttributeSet.ParseWeight), new XmlEnum(16), true)];
            // '#locale' has no descriptor of its own but acts as the parent of country, language
            // and script here, and of xml:lang much further down. It must be assigned before all
            // four.
            LocaleAttribute = attributeTable["#locale"];
            // country, language and script share LanguageSet.Parse and a true flag. Each defaults
            // to its own new ElementTree.String holding "none" and uses a different slot name from
            // LanguageSet.
            CountryAttribute = attributeTable["country", LocaleAttribute, Dalronia.Xml.FO.Attributes.LanguageSet.CountryName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LanguageSet.Parse), new Dalronia.Xml.ElementTree.String("none"), true)];
            LanguageAttribute = attributeTable["language", LocaleAttribute, Dalronia.Xml.FO.Attributes.LanguageSet.LanguageName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LanguageSet.Parse), new Dalronia.Xml.ElementTree.String("none"), true)];
            ScriptAttribute = attributeTable["script", LocaleAttribute, Dalronia.Xml.FO.Attributes.LanguageSet.ScriptName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LanguageSet.Parse), new Dalronia.Xml.ElementTree.String("none"), true)];
            // All four hyphenation entries are flagged true. hyphenate defaults to XmlEnum(2),
            // hyphenation-character has no default, and the push and remain counts default to the
            // unitless length 2 via AutoLengthParser.
            HyphenateAttribute = attributeTable["hyphenate", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ToggleParser.Parse), new XmlEnum(2), true)];
            HyphenationCharacterAttribute = attributeTable["hyphenation-character", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FreeTextParser.Parse), null, true)];
            HyphenationPushCharacterCountAttribute = attributeTable["hyphenation-push-character-count", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(2d, LengthValue.LengthUnit.None), true)];
            HyphenationRemainCharacterCountAttribute = attributeTable["hyphenation-remain-character-count", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(2d, LengthValue.LengthUnit.None), true)];
            // margin-top, -bottom, -left and -right use AutoKeywordParser.ParseWithDefault with a
            // 0pt default. The margin shorthand registered near the end uses
            // AutoKeywordParser.Parse instead, and none of these four names it as their parent.
            MarginTopAttribute = attributeTable["margin-top", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoKeywordParser.ParseWithDefault), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            MarginBottomAttribute = attributeTable["margin-bottom", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoKeywordParser.ParseWithDefault), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            MarginLeftAttribute = attributeTable["margin-left", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoKeywordParser.ParseWithDefault), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            MarginRightAttribute = attributeTable["margin-right", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoKeywordParser.ParseWithDefault), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            // space-before is the first of four space shorthands (before, after, end, start). Each
            // parses with LengthRangeAttribute2.Parse, has a null default and a false flag, and
            // gets five components, all linked to it through LengthRangeAttribute2's slot names.
            SpaceBeforeAttribute = attributeTable["space-before", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.Parse), null, false)];
            // Minimum, optimum and maximum all use ParseIntoSlot with a 0pt default. Which part of
            // the range each one fills is set by the slot name passed as the third index argument,
            // not by a different parser.
            SpaceBeforeMinimumAttribute = attributeTable["space-before.minimum", SpaceBeforeAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MinimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            SpaceBeforeOptimumAttribute = attributeTable["space-before.optimum", SpaceBeforeAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.OptimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            SpaceBeforeMaximumAttribute = attributeTable["space-before.maximum", SpaceBeforeAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MaximumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            // Precedence defaults to a unitless 0 rather than a point length, and conditionality,
            // two lines down, defaults to XmlEnum(1). The same defaults repeat in all four space
            // groups.
            SpaceBeforePrecedenceAttribute = attributeTable["space-before.precedence", SpaceBeforeAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.PrecedenceName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParsePrecedence), (object)new LengthValue(0d, LengthValue.LengthUnit.None), false)];
            SpaceBeforeConditionalityAttribute = attributeTable["space-before.conditionality", SpaceBeforeAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseConditionality), new XmlEnum(1), false)];
            SpaceAfterAttribute = attributeTable["space-after", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.Parse), null, false)];
            SpaceAfterMinimumAttribute = attributeTable["space-after.minimum", SpaceAfterAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MinimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            SpaceAfterOptimumAttribute = attributeTable["space-after.optimum", SpaceAfterAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.OptimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            SpaceAfterMaximumAttribute = attributeTable["space-after.maximum", SpaceAfterAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MaximumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            SpaceAfterPrecedenceAttribute = attributeTable["space-after.precedence", SpaceAfterAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.PrecedenceName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParsePrecedence), (object)new LengthValue(0d, LengthValue.LengthUnit.None), false)];
            SpaceAfterConditionalityAttribute = attributeTable["space-after.conditionality", SpaceAfterAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseConditionality), new XmlEnum(1), false)];
            // start-indent and end-indent stand alone between the space-after and space-end
            // groups, using InheritDefaultParser.ParseDefault with a null default and a false
            // flag.
            StartIndentAttribute = attributeTable["start-indent", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.InheritDefaultParser.ParseDefault), null, false)];
            EndIndentAttribute = attributeTable["end-indent", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.InheritDefaultParser.ParseDefault), null, false)];
            SpaceEndAttribute = attributeTable["space-end", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.Parse), null, false)];
            SpaceEndMinimumAttribute = attributeTable["space-end.minimum", SpaceEndAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MinimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            SpaceEndOptimumAttribute = attributeTable["space-end.optimum", SpaceEndAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.OptimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            SpaceEndMaximumAttribute = attributeTable["space-end.maximum", SpaceEndAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MaximumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            SpaceEndPrecedenceAttribute = attributeTable["space-end.precedence", SpaceEndAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.PrecedenceName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParsePrecedence), (object)new LengthValue(0d, LengthValue.LengthUnit.None), false)];
            SpaceEndConditionalityAttribute = attributeTable["space-end.conditionality", SpaceEndAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseConditionality), new XmlEnum(1), false)];
            SpaceStartAttribute = attributeTable["space-start", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.Parse), null, false)];
            SpaceStartMinimumAttribute = attributeTable["space-start.minimum", SpaceStartAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MinimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            SpaceStartOptimumAttribute = attributeTable["space-start.optimum", SpaceStartAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.OptimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            SpaceStartMaximumAttribute = attributeTable["space-start.maximum", SpaceStartAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MaximumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            SpaceStartPrecedenceAttribute = attributeTable["space-start.precedence", SpaceStartAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.PrecedenceName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParsePrecedence), (object)new LengthValue(0d, LengthValue.LengthUnit.None), false)];
            SpaceStartConditionalityAttribute = attributeTable["space-start.conditionality", SpaceStartAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseConditionality), new XmlEnum(1), false)];
            // relative-position, alignment-adjust, alignment-baseline, baseline-shift and
            // dominant-baseline are flagged false, while display-align and relative-align are
            // flagged true. All seven default to XmlEnum(1), and three of them use different entry
            // points of AlignmentParser.
            RelativePositionAttribute = attributeTable["relative-position", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.PositionParser.Parse), new XmlEnum(1), false)];
            AlignmentAdjustAttribute = attributeTable["alignment-adjust", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AlignmentParser.ParseAlignmentOrLookup), new XmlEnum(1), false)];
            AlignmentBaselineAttribute = attributeTable["alignment-baseline", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AlignmentParser.ParseAlignmentStrict), new XmlEnum(1), false)];
            BaselineShiftAttribute = attributeTable["baseline-shift", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BaselineShiftParser.Parse), new XmlEnum(1), false)];
            DisplayAlignAttribute = attributeTable["display-align", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AlignmentAttribute.Parse), new XmlEnum(1), true)];
            DominantBaselineAttribute = attributeTable["dominant-baseline", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AlignmentParser.ParseAlignmentWithScript), new XmlEnum(1), false)];
            RelativeAlignAttribute = attributeTable["relative-align", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.DisplayAlignParser.Parse), new XmlEnum(1), true)];
            // allowed-height-scale and allowed-width-scale share ListAttributeParser.Parse,
            // default XmlEnum(1) and a true flag.
            AllowedHeightScaleAttribute = attributeTable["allowed-height-scale", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ListAttributeParser.Parse), new XmlEnum(1), true)];
            AllowedWidthScaleAttribute = attributeTable["allowed-width-scale", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ListAttributeParser.Parse), new XmlEnum(1), true)];
            // block-progression-dimension uses LengthRangeAttribute rather than
            // LengthRangeAttribute2. Its components therefore name MinimumKey, OptimumKey and
            // MaximumKey and parse with SetValue, and each defaults to XmlEnum(1), unlike the 0pt
            // defaults of the space components.
            BlockProgressionDimensionAttribute = attributeTable["block-progression-dimension", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute.Parse), null, false)];
            BlockProgressionDimensionMinimumAttribute = attributeTable["block-progression-dimension.minimum", BlockProgressionDimensionAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute.MinimumKey, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute.SetValue), new XmlEnum(1), false)];
            BlockProgressionDimensionOptimumAttribute = attributeTable["block-progression-dimension.optimum", BlockProgressionDimensionAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute.OptimumKey, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute.SetValue), new XmlEnum(1), false)];
            BlockProgressionDimensionMaximumAttribute = attributeTable["block-progression-dimension.maximum", BlockProgressionDimensionAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute.MaximumKey, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute.SetValue), new XmlEnum(1), false)];
            // content-height and content-width share ScaleParser. height and width share
            // AutoNoneKeywordParser with default XmlEnum(1), while the max-/min- height and width
            // entries use the same parser with a null default.
            ContentHeightAttribute = attributeTable["content-height", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ScaleParser.Parse), new XmlEnum(1), false)];
            ContentWidthAttribute = attributeTable["content-width", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ScaleParser.Parse), new XmlEnum(1), false)];
            Height = attributeTable["height", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoNoneKeywordParser.Parse), new XmlEnum(1), false)];
            // inline-progression-dimension repeats the block-progression-dimension pattern entry
            // for entry, with the same keys, parser and defaults.
            InlineProgressionDimensionAttribute = attributeTable["inline-progression-dimension", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute.Parse), null, false)];
            InlineProgressionDimensionMinimumAttribute = attributeTable["inline-progression-dimension.minimum", InlineProgressionDimensionAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute.MinimumKey, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute.SetValue), new XmlEnum(1), false)];
            InlineProgressionDimensionOptimumAttribute = attributeTable["inline-progression-dimension.optimum", InlineProgressionDimensionAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute.OptimumKey, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute.SetValue), new XmlEnum(1), false)];
            InlineProgressionDimensionMaximumAttribute = attributeTable["inline-progression-dimension.maximum", InlineProgressionDimensionAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute.MaximumKey, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute.SetValue), new XmlEnum(1), false)];
            MaxHeightAttribute = attributeTable["max-height", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoNoneKeywordParser.Parse), null, false)];
            MaxWidthAttribute = attributeTable["max-width", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoNoneKeywordParser.Parse), null, false)];
            MinHeightAttribute = attributeTable["min-height", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoNoneKeywordParser.Parse), null, false)];
            MinWidthAttribute = attributeTable["min-width", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoNoneKeywordParser.Parse), null, false)];
            ScalingAttribute = attributeTable["scaling", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.UniformityParser.Parse), new XmlEnum(1), false)];
            ScalingMethodAttribute = attributeTable["scaling-method", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ImageScalingParser.Parse), new XmlEnum(1), false)];
            Width = attributeTable["width", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoNoneKeywordParser.Parse), new XmlEnum(1), false)];
            // hyphenation-keep and hyphenation-ladder-count sit away from the other hyphenation
            // entries but are flagged true like them.
            HyphenationKeepAttribute = attributeTable["hyphenation-keep", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoColumnPageParser.Parse), new XmlEnum(1), true)];
            HyphenationLadderCountAttribute = attributeTable["hyphenation-ladder-count", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NoLimitParser.Parse), new XmlEnum(1), true)];
            // last-line-end-indent uses the same parser as start-indent and end-indent, but unlike
            // them it has a 0pt default and a true flag.
            LastLineEndIndentAttribute = attributeTable["last-line-end-indent", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.InheritDefaultParser.ParseDefault), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), true)];
            // line-height parses with SpacePropertySetParser.Parse and has a null default, yet its
            // components reuse LengthRangeAttribute2's slot names and parsers. Their defaults
            // differ from the space groups: XmlEnum(1) for minimum, optimum and maximum,
            // XmlEnum(2) for conditionality and XmlEnum(3) for precedence, all flagged true.
            LineHeightAttribute = attributeTable["line-height", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.SpacePropertySetParser.Parse), null, true)];
            LineHeightMinimumAttribute = attributeTable["line-height.minimum", LineHeightAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MinimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), new XmlEnum(1), true)];
            LineHeightOptimumAttribute = attributeTable["line-height.optimum", LineHeightAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.OptimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), new XmlEnum(1), true)];
            LineHeightMaximumAttribute = attributeTable["line-height.maximum", LineHeightAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MaximumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), new XmlEnum(1), true)];
            LineHeightConditionalityAttribute = attributeTable["line-height.conditionality", LineHeightAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseConditionality), new XmlEnum(2), true)];
            LineHeightPrecedenceAttribute = attributeTable["line-height.precedence", LineHeightAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.PrecedenceName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParsePrecedence), new XmlEnum(3), true)];
            LineHeightShiftAdjustmentAttribute = attributeTable["line-height-shift-adjustment", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ShiftsParser.Parse), new XmlEnum(1), true)];
            LineStackingStrategyAttribute = attributeTable["line-stacking-strategy", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LineHeightParser.Parse), new XmlEnum(1), true)];
            // The white-space shorthand is flagged false. Its four components (linefeed-treatment,
            // white-space-treatment, white-space-collapse and wrap-option) are flagged true and
            // registered in two runs with the text-align entries in between. The split does not
            // affect the links, since each component only needs WhiteSpaceAttribute to be assigned
            // already.
            WhiteSpaceAttribute = attributeTable["white-space", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.WhiteSpaceProperties.Parse), null, false)];
            LinefeedTreatmentAttribute = attributeTable["linefeed-treatment", WhiteSpaceAttribute, Dalronia.Xml.FO.Attributes.WhiteSpaceProperties.LinefeedTreatment, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.WhiteSpaceProperties.ParseLinefeedTreatment), new XmlEnum(3), true)];
            WhiteSpaceTreatmentAttribute = attributeTable["white-space-treatment", WhiteSpaceAttribute, Dalronia.Xml.FO.Attributes.WhiteSpaceProperties.WhiteSpaceTreatment, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.WhiteSpaceProperties.ParseWhiteSpaceTreatment), new XmlEnum(5), true)];
            // text-align and text-align-last use two methods of AlignmentParser2, with defaults
            // XmlEnum(1) and XmlEnum(9).
            TextAlign = attributeTable["text-align", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AlignmentParser2.Parse), new XmlEnum(1), true)];
            TextAlignLastAttribute = attributeTable["text-align-last", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AlignmentParser2.ParseWithRelative), new XmlEnum(9), true)];
            // text-indent uses the same parser, 0pt default and true flag as last-line-end-indent.
            TextIndentAttribute = attributeTable["text-indent", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.InheritDefaultParser.ParseDefault), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), true)];
            WhiteSpaceCollapseAttribute = attributeTable["white-space-collapse", WhiteSpaceAttribute, Dalronia.Xml.FO.Attributes.WhiteSpaceProperties.WhiteSpaceCollapse, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.WhiteSpaceProperties.ParseWhiteSpaceCollapse), new XmlEnum(9), true)];
            WrapOptionAttribute = attributeTable["wrap-option", WhiteSpaceAttribute, Dalronia.Xml.FO.Attributes.WhiteSpaceProperties.WrapOption, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.WhiteSpaceProperties.ParseWrapOption), new XmlEnum(10), true)];
            // Registered by name only, in the property table. The element of the same name is held
            // in the element table through CharacterElement.
            CharacterAttribute = attributeTable["character"];
            // Unlike the space and line-height shorthands, letter-spacing has a non-null default,
            // XmlEnum(1), parsed with ParseNormalOrValue. Its components follow the
            // LengthRangeAttribute2 slot pattern with XmlEnum defaults and a true flag, with
            // precedence defaulting to XmlEnum(3). word-spacing below is registered the same way.
            LetterSpacingAttribute = attributeTable["letter-spacing", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.SpacePropertySetParser.ParseNormalOrValue), new XmlEnum(1), true)];
            LetterSpacingMinimumAttribute = attributeTable["letter-spacing.minimum", LetterSpacingAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MinimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), new XmlEnum(1), true)];
            LetterSpacingOptimumAttribute = attributeTable["letter-spacing.optimum", LetterSpacingAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.OptimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), new XmlEnum(1), true)];
            LetterSpacingMaximumAttribute = attributeTable["letter-spacing.maximum", LetterSpacingAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MaximumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), new XmlEnum(1), true)];
            LetterSpacingConditionalityAttribute = attributeTable["letter-spacing.conditionality", LetterSpacingAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseConditionality), new XmlEnum(1), true)];
            LetterSpacingPrecedenceAttribute = attributeTable["letter-spacing.precedence", LetterSpacingAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.PrecedenceName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParsePrecedence), new XmlEnum(3), true)];
            SuppressAtLineBreakAttribute = attributeTable["suppress-at-line-break", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.SpaceRetentionParser.Parse), new XmlEnum(1), false)];
            TextDecorationAttribute = attributeTable["text-decoration", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.TextDecorationParser.Parse), null, true)];
            TextShadowAttribute = attributeTable["text-shadow", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ShadowAttribute.Parse), new XmlEnum(1), true)];
            TextTransformAttribute = attributeTable["text-transform", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.TextTransformParser.Parse), new XmlEnum(1), true)];
            TreatAsWordSpaceAttribute = attributeTable["treat-as-word-space", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BooleanAutoParser.Parse), new XmlEnum(1), false)];
            WordSpacingAttribute = attributeTable["word-spacing", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.SpacePropertySetParser.ParseNormalOrValue), new XmlEnum(1), true)];
            WordSpacingMinimumAttribute = attributeTable["word-spacing.minimum", WordSpacingAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MinimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), new XmlEnum(1), true)];
            WordSpacingOptimumAttribute = attributeTable["word-spacing.optimum", WordSpacingAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.OptimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), new XmlEnum(1), true)];
            WordSpacingMaximumAttribute = attributeTable["word-spacing.maximum", WordSpacingAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.MaximumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseIntoSlot), new XmlEnum(1), true)];
            WordSpacingConditionalityAttribute = attributeTable["word-spacing.conditionality", WordSpacingAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ConditionalityName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParseConditionality), new XmlEnum(1), true)];
            WordSpacingPrecedenceAttribute = attributeTable["word-spacing.precedence", WordSpacingAttribute, Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.PrecedenceName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeAttribute2.ParsePrecedence), new XmlEnum(3), true)];
            // color defaults to a ColorAttribute built with the three-argument constructor from
            // zeros, and is flagged true.
            Color = attributeTable["color", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ColorParser.Parse), new ColorAttribute(0d, 0d, 0d), true)];
            ColorProfileNameAttribute = attributeTable["color-profile-name", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NumberParser.Parse), null, false)];
            RenderingIntentAttribute = attributeTable["rendering-intent", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ColorProfileParser.Parse), new XmlEnum(1), false)];
            // clear and float both default to XmlEnum(8) but parse with different classes.
            // ref-parent and intrusion-displace sit between them and have their own defaults.
            Clear = attributeTable["clear", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalityParser.Parse), new XmlEnum(8), false)];
            RefParentAttribute = attributeTable["ref-parent", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.PageReferenceParser.Parse), new XmlEnum(2), false)];
            FloatAttribute = attributeTable["float", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.SideAttribute.Parse), new XmlEnum(8), false)];
            IntrusionDisplaceAttribute = attributeTable["intrusion-displace", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LineIndentBlockParser.Parse), new XmlEnum(1), true)];
            // break-after and break-before share PageBreakParser.Parse with default XmlEnum(1).
            BreakAfterAttribute = attributeTable["break-after", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.PageBreakParser.Parse), new XmlEnum(1), false)];
            BreakBeforeAttribute = attributeTable["break-before", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.PageBreakParser.Parse), new XmlEnum(1), false)];
            // keep-together, keep-with-next and keep-with-previous each have a null-default
            // shorthand parsed by ConditionalSpacingSet.Parse, with three components for line,
            // column and page. All components parse with ParseScoped, default to XmlEnum(1) and
            // are flagged false.
            KeepTogetherAttribute = attributeTable["keep-together", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.Parse), null, false)];
            KeepTogetherWithinLineAttribute = attributeTable["keep-together.within-line", KeepTogetherAttribute, Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.WithinLineName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.ParseScoped), new XmlEnum(1), false)];
            KeepTogetherWithinColumnAttribute = attributeTable["keep-together.within-column", KeepTogetherAttribute, Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.WithinColumnName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.ParseScoped), new XmlEnum(1), false)];
            KeepTogetherWithinPageAttribute = attributeTable["keep-together.within-page", KeepTogetherAttribute, Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.WithinPageName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.ParseScoped), new XmlEnum(1), false)];
            KeepWithNextAttribute = attributeTable["keep-with-next", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.Parse), null, false)];
            KeepWithNextWithinLineAttribute = attributeTable["keep-with-next.within-line", KeepWithNextAttribute, Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.WithinLineName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.ParseScoped), new XmlEnum(1), false)];
            KeepWithNextWithinColumnAttribute = attributeTable["keep-with-next.within-column", KeepWithNextAttribute, Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.WithinColumnName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.ParseScoped), new XmlEnum(1), false)];
            KeepWithNextWithinPageAttribute = attributeTable["keep-with-next.within-page", KeepWithNextAttribute, Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.WithinPageName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.ParseScoped), new XmlEnum(1), false)];
            KeepWithPreviousAttribute = attributeTable["keep-with-previous", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.Parse), null, false)];
            KeepWithPreviousWithinLineAttribute = attributeTable["keep-with-previous.within-line", KeepWithPreviousAttribute, Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.WithinLineName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.ParseScoped), new XmlEnum(1), false)];
            KeepWithPreviousWithinColumnAttribute = attributeTable["keep-with-previous.within-column", KeepWithPreviousAttribute, Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.WithinColumnName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.ParseScoped), new XmlEnum(1), false)];
            KeepWithPreviousWithinPageAttribute = attributeTable["keep-with-previous.within-page", KeepWithPreviousAttribute, Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.WithinPageName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ConditionalSpacingSet.ParseScoped), new XmlEnum(1), false)];
            // orphans and widows share LookupValueParser.Parse, default to the unitless length 2
            // and are flagged true.
            OrphansAttribute = attributeTable["orphans", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LookupValueParser.Parse), (object)new LengthValue(2d, LengthValue.LengthUnit.None), true)];
            WidowsAttribute = attributeTable["widows", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LookupValueParser.Parse), (object)new LengthValue(2d, LengthValue.LengthUnit.None), true)];
            Clip = attributeTable["clip", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ClipRectAttribute.Parse), new XmlEnum(1), false)];
            OverflowAttribute = attributeTable["overflow", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.OverflowVisibilityParser.Parse), new XmlEnum(6), false)];
            // reference-orientation defaults to a unitless 0 rather than a point length, the same
            // default form as glyph-orientation-horizontal.
            ReferenceOrientationAttribute = attributeTable["reference-orientation", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.RotationParser.Parse), (object)new LengthValue(0d, LengthValue.LengthUnit.None), false)];
            SpanAttribute = attributeTable["span", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.VisibilityPolicyParser.Parse), new XmlEnum(2), false)];
            LeaderAlignmentAttribute = attributeTable["leader-alignment", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ReferenceAreaPageParser.Parse), new XmlEnum(1), true)];
            LeaderPatternAttribute = attributeTable["leader-pattern", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LeaderPatternParser.Parse), new XmlEnum(1), true)];
            LeaderPatternWidthAttribute = attributeTable["leader-pattern-width", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FontMetricsParser2.Parse), new XmlEnum(1), true)];
            // The leader-length shorthand has a null default. Its components have three different
            // defaults: minimum 0pt, optimum 12pt and maximum 100 with LengthUnit.Percent. All are
            // flagged true and parsed by LengthRangeSet.ParseSingle.
            LeaderLengthAttribute = attributeTable["leader-length", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeSet.Parse), null, true)];
            LeaderLengthMinimumAttribute = attributeTable["leader-length.minimum", LeaderLengthAttribute, Dalronia.Xml.FO.Attributes.LengthRangeSet.MinimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeSet.ParseSingle), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), true)];
            LeaderLengthOptimumAttribute = attributeTable["leader-length.optimum", LeaderLengthAttribute, Dalronia.Xml.FO.Attributes.LengthRangeSet.OptimumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeSet.ParseSingle), (object)new LengthValue(12d, LengthValue.LengthUnit.Point), true)];
            LeaderLengthMaximumAttribute = attributeTable["leader-length.maximum", LeaderLengthAttribute, Dalronia.Xml.FO.Attributes.LengthRangeSet.MaximumName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LengthRangeSet.ParseSingle), (object)new LengthValue(100d, LengthValue.LengthUnit.Percent), true)];
            // rule-style defaults to XmlEnum(4) and rule-thickness to 1pt. Both are flagged true.
            RuleStyleAttribute = attributeTable["rule-style", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderStyleParser.Parse), new XmlEnum(4), true)];
            RuleThicknessAttribute = attributeTable["rule-thickness", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ValueParser.Parse), (object)new LengthValue(1d, LengthValue.LengthUnit.Point), true)];
            // Most link and multi-state entries are name-only. The three with descriptors are
            // external-destination, internal-destination and starting-state.
            ActiveStateAttribute = attributeTable["active-state"];
            AutoRestoreAttribute = attributeTable["auto-restore"];
            CaseNameAttribute = attributeTable["case-name"];
            CaseTitleAttribute = attributeTable["case-title"];
            DestinationPlacementOffsetAttribute = attributeTable["destination-placement-offset"];
            ExternalDestinationAttribute = attributeTable["external-destination", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.StringAttributes.ParseDelegated), null, false)];
            IndicateDestinationAttribute = attributeTable["indicate-destination"];
            InternalDestinationAttribute = attributeTable["internal-destination", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.StringAttributes.ParseString), new Dalronia.Xml.ElementTree.String(""), false)];
            ShowDestinationAttribute = attributeTable["show-destination"];
            StartingStateAttribute = attributeTable["starting-state", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.VisibilityParser2.Parse), new XmlEnum(1), false)];
            SwitchToAttribute = attributeTable["switch-to"];
            TargetPresentationContextAttribute = attributeTable["target-presentation-context"];
            TargetProcessingContextAttribute = attributeTable["target-processing-context"];
            TargetStylesheetAttribute = attributeTable["target-stylesheet"];
            IndexClassAttribute = attributeTable["index-class"];
            IndexKeyAttribute = attributeTable["index-key"];
            // page-number-treatment and the three merge-* properties are flagged true. The merge
            // properties share SeparationModeParser.Parse and default XmlEnum(1).
            PageNumberTreatmentAttribute = attributeTable["page-number-treatment", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LinkParser.Parse), new XmlEnum(2), true)];
            MergeRangesAcrossIndexKeyReferencesAttribute = attributeTable["merge-ranges-across-index-key-references", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.SeparationModeParser.Parse), new XmlEnum(1), true)];
            MergeSequentialPageNumbersAttribute = attributeTable["merge-sequential-page-numbers", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.SeparationModeParser.Parse), new XmlEnum(1), true)];
            MergePagesAcrossIndexKeyReferencesAttribute = attributeTable["merge-pages-across-index-key-references", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.SeparationModeParser.Parse), new XmlEnum(1), true)];
            RefIndexKeyAttribute = attributeTable["ref-index-key"];
            // marker-class-name and retrieve-class-name share NamedValueParser.Parse with a null
            // default. The boundary and position properties each come as a plain and a
            // within-table variant, using two entry points of the same parser class.
            MarkerClassNameAttribute = attributeTable["marker-class-name", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NamedValueParser.Parse), null, false)];
            RetrieveBoundaryWithinTableAttribute = attributeTable["retrieve-boundary-within-table", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BreakScopeParser.ParseTableBreakScope), new XmlEnum(4), false)];
            RetrieveClassNameAttribute = attributeTable["retrieve-class-name", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NamedValueParser.Parse), null, false)];
            RetrievePositionAttribute = attributeTable["retrieve-position", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.KeepOverlapParser.Parse), new XmlEnum(1), false)];
            RetrieveBoundaryAttribute = attributeTable["retrieve-boundary", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BreakScopeParser.Parse), new XmlEnum(2), false)];
            RetrievePositionWithinTableAttribute = attributeTable["retrieve-position-within-table", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.KeepOverlapParser.ParseWithinTable), new XmlEnum(1), false)];
            // format and grouping-separator share LetterValue.Parse with ElementTree.String
            // defaults. format defaults to "1". grouping-size parses with ParseValue and
            // letter-value with ParseLetterValue.
            Format = attributeTable["format", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LetterValue.Parse), new Dalronia.Xml.ElementTree.String("1"), false)];
            GroupingSeparatorAttribute = attributeTable["grouping-separator", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LetterValue.Parse), new Dalronia.Xml.ElementTree.String(""), false)];
            // The default 2.147483647e+09 equals Int32.MaxValue, stored as a unitless LengthValue.
            GroupingSizeAttribute = attributeTable["grouping-size", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LetterValue.ParseValue), (object)new LengthValue(2.147483647e+09, LengthValue.LengthUnit.None), false)];
            LetterValueAttribute = attributeTable["letter-value", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LetterValue.ParseLetterValue), new XmlEnum(1), false)];
            BlankOrNotBlankAttribute = attributeTable["blank-or-not-blank", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.EmptyConditionParser.Parse), new XmlEnum(3), false)];
            // column-count defaults to a unitless 1, column-gap to 12pt and extent to 0pt, all via
            // AutoLengthParser.Parse.
            ColumnCountAttribute = attributeTable["column-count", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(1d, LengthValue.LengthUnit.None), false)];
            ColumnGapAttribute = attributeTable["column-gap", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(12d, LengthValue.LengthUnit.Point), false)];
            ExtentAttribute = attributeTable["extent", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), false)];
            // flow-name, master-name and master-reference are name values parsed by
            // NamedValueParser.Parse with no default.
            FlowNameAttribute = attributeTable["flow-name", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NamedValueParser.Parse), null, false)];
            ForcePageCountAttribute = attributeTable["force-page-count", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ForcePageCount.Parse), new XmlEnum(1), false)];
            InitialPageNumberAttribute = attributeTable["initial-page-number", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoEvenOddParser.Parse), new XmlEnum(1), false)];
            MasterNameAttribute = attributeTable["master-name", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NamedValueParser.Parse), null, false)];
            MasterReferenceAttribute = attributeTable["master-reference", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NamedValueParser.Parse), null, false)];
            MaximumRepeatsAttribute = attributeTable["maximum-repeats", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NoLimitParser2.Parse), new XmlEnum(1), false)];
            MediaUsageAttribute = attributeTable["media-usage", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.OverflowModeParser.Parse), new XmlEnum(1), false)];
            OddOrEvenAttribute = attributeTable["odd-or-even", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ParityParser.Parse), new XmlEnum(3), false)];
            // page-height and page-width share IndefiniteParser.Parse with default XmlEnum(2).
            // precedence, two lines down, reuses ToggleParser, the parser also used by hyphenate,
            // ends-row, starts-row and score-spaces.
            PageHeight = attributeTable["page-height", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.IndefiniteParser.Parse), new XmlEnum(2), false)];
            PagePositionAttribute = attributeTable["page-position", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.PageSelectorParser.Parse), new XmlEnum(5), false)];
            PageWidth = attributeTable["page-width", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.IndefiniteParser.Parse), new XmlEnum(2), false)];
            PrecedenceAttribute = attributeTable["precedence", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ToggleParser.Parse), new XmlEnum(2), false)];
            // The default here is a PropertyDescriptor2.AttributeFactory delegate wrapping
            // RegionNameParser.GetRegionName, so it is produced by a method rather than stored as
            // a value, the same arrangement as the border colors.
            RegionNameAttribute = attributeTable["region-name", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NamedValueParser.Parse), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.RegionNameParser.GetRegionName), false)];
            FlowMapNameAttribute = attributeTable["flow-map-name", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NamedValueParser.Parse), null, false)];
            FlowMapReferenceAttribute = attributeTable["flow-map-reference", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NamedValueParser.Parse), null, false)];
            FlowNameReferenceAttribute = attributeTable["flow-name-reference", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NamedValueParser.Parse), null, false)];
            RegionNameReferenceAttribute = attributeTable["region-name-reference", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NamedValueParser.Parse), null, false)];
            // The four border-*-precedence entries share TableParser.Parse and a computed default
            // from the TableParser.GetTableLevel delegate. They are split around border-collapse
            // and border-separation.
            BorderAfterPrecedenceAttribute = attributeTable["border-after-precedence", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.TableParser.Parse), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.TableParser.GetTableLevel), false)];
            BorderBeforePrecedenceAttribute = attributeTable["border-before-precedence", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.TableParser.Parse), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.TableParser.GetTableLevel), false)];
            BorderCollapseAttribute = attributeTable["border-collapse", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderCollapseParser.Parse), new XmlEnum(1), true)];
            BorderEndPrecedenceAttribute = attributeTable["border-end-precedence", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.TableParser.Parse), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.TableParser.GetTableLevel), false)];
            // border-separation is a shorthand with a null default and a false flag. Its two
            // direction components default to 0pt and are flagged true.
            BorderSeparationAttribute = attributeTable["border-separation", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.DirectionAttribute.Parse), null, false)];
            BorderSeparationBlockProgressionDirectionAttribute = attributeTable["border-separation.block-progression-direction", BorderSeparationAttribute, Dalronia.Xml.FO.Attributes.DirectionAttribute.BlockProgressionName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.DirectionAttribute.ParseDirectionProperty), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), true)];
            BorderSeparationInlineProgressionDirectionAttribute = attributeTable["border-separation.inline-progression-direction", BorderSeparationAttribute, Dalronia.Xml.FO.Attributes.DirectionAttribute.InlineProgressionName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.DirectionAttribute.ParseDirectionProperty), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), true)];
            BorderStartPrecedenceAttribute = attributeTable["border-start-precedence", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.TableParser.Parse), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.TableParser.GetTableLevel), false)];
            CaptionSideAttribute = attributeTable["caption-side", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.DirectionalSideParser.Parse), new XmlEnum(1), true)];
            // column-number and column-width default to a unitless -1, while
            // number-columns-repeated, number-columns-spanned and number-rows-spanned default to a
            // unitless 1. All five use AutoLengthParser.Parse.
            ColumnNumberAttribute = attributeTable["column-number", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(-1d, LengthValue.LengthUnit.None), false)];
            ColumnWidthAttribute = attributeTable["column-width", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(-1d, LengthValue.LengthUnit.None), false)];
            EmptyCellsAttribute = attributeTable["empty-cells", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.VisibilityAttribute.Parse), new XmlEnum(1), true)];
            // ends-row, starts-row and the two table-omit-*-at-break properties share
            // ToggleParser.Parse with default XmlEnum(2) and a false flag.
            EndsRowAttribute = attributeTable["ends-row", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ToggleParser.Parse), new XmlEnum(2), false)];
            NumberColumnsRepeatedAttribute = attributeTable["number-columns-repeated", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(1d, LengthValue.LengthUnit.None), false)];
            NumberColumnsSpannedAttribute = attributeTable["number-columns-spanned", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(1d, LengthValue.LengthUnit.None), false)];
            NumberRowsSpannedAttribute = attributeTable["number-rows-spanned", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(1d, LengthValue.LengthUnit.None), false)];
            StartsRowAttribute = attributeTable["starts-row", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ToggleParser.Parse), new XmlEnum(2), false)];
            TableLayoutAttribute = attributeTable["table-layout", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.TableLayoutParser.Parse), new XmlEnum(1), false)];
            TableOmitFooterAtBreakAttribute = attributeTable["table-omit-footer-at-break", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ToggleParser.Parse), new XmlEnum(2), false)];
            TableOmitHeaderAtBreakAttribute = attributeTable["table-omit-header-at-break", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ToggleParser.Parse), new XmlEnum(2), false)];
            TableFormatAttribute = attributeTable["table-format", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.RendererTargetParser.Parse), new XmlEnum(1), true)];
            // Writing-direction properties. direction defaults to XmlEnum(3),
            // glyph-orientation-horizontal to a unitless 0, and writing-mode alone has a null
            // default.
            DirectionAttribute = attributeTable["direction", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.DirectionAttribute2.Parse), new XmlEnum(3), true)];
            GlyphOrientationHorizontalAttribute = attributeTable["glyph-orientation-horizontal", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ReferenceOrientation.ParseAngleValue), (object)new LengthValue(0d, LengthValue.LengthUnit.None), true)];
            GlyphOrientationVerticalAttribute = attributeTable["glyph-orientation-vertical", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ReferenceOrientation.ParseAngle), new XmlEnum(1), true)];
            TextAltitudeAttribute = attributeTable["text-altitude", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FontMetricsParser.Parse), new XmlEnum(1), false)];
            TextDepthAttribute = attributeTable["text-depth", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FontMetricsParser.Parse), new XmlEnum(1), false)];
            UnicodeBidiAttribute = attributeTable["unicode-bidi", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.UnicodeBidiParser.Parse), new XmlEnum(1), false)];
            WritingModeAttribute = attributeTable["writing-mode", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.WritingModeParser.Parse), null, true)];
            // The change-bar properties are name-only entries with no descriptor.
            ChangeBarClassAttribute = attributeTable["change-bar-class"];
            ChangeBarColorAttribute = attributeTable["change-bar-color"];
            ChangeBarOffsetAttribute = attributeTable["change-bar-offset"];
            ChangeBarPlacementAttribute = attributeTable["change-bar-placement"];
            ChangeBarStyleAttribute = attributeTable["change-bar-style"];
            ChangeBarWidthAttribute = attributeTable["change-bar-width"];
            // content-type uses FreeTextParser.ParseAutoOrText, a second entry point of the parser
            // behind hyphenation-character.
            ContentType = attributeTable["content-type", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.FreeTextParser.ParseAutoOrText), new XmlEnum(1), false)];
            // id and ref-id both use NameParser, id through Parse and ref-id through
            // ParseNameOnly. Neither has a default.
            IdAttribute = attributeTable["id", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NameParser.Parse), null, false)];
            // intrinsic-scale-value defaults to 100 percent, and the two provisional list
            // distances default to 6pt and 24pt. All three are flagged true.
            IntrinsicScaleValueAttribute = attributeTable["intrinsic-scale-value", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(100d, LengthValue.LengthUnit.Percent), true)];
            PageCitationStrategyAttribute = attributeTable["page-citation-strategy", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.WhitespaceParser.Parse), new XmlEnum(1), false)];
            ProvisionalLabelSeparationAttribute = attributeTable["provisional-label-separation", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(6d, LengthValue.LengthUnit.Point), true)];
            ProvisionalDistanceBetweenStartsAttribute = attributeTable["provisional-distance-between-starts", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), (object)new LengthValue(24d, LengthValue.LengthUnit.Point), true)];
            RefIdAttribute = attributeTable["ref-id", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.NameParser.ParseNameOnly), null, false)];
            ScaleOptionAttribute = attributeTable["scale-option", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.SizeBasisParser.Parse), new XmlEnum(1), true)];
            ScoreSpacesAttribute = attributeTable["score-spaces", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ToggleParser.Parse), new XmlEnum(1), true)];
            SrcAttribute = attributeTable["src", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.UrlSourceAttribute.ParseSource), null, false)];
            VisibilityAttribute = attributeTable["visibility", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.VisibilityParser.Parse), new XmlEnum(1), true)];
            ZIndexAttribute = attributeTable["z-index", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), new XmlEnum(1), false)];
            // Registered late but linked to BackgroundAttribute, which was assigned long before,
            // under slot PositionName with a null default.
            BackgroundPositionAttribute = attributeTable["background-position", BackgroundAttribute, Dalronia.Xml.FO.Attributes.BackgroundAttributes.PositionName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BackgroundAttributes.ParsePosition), null, false)];
            // border-color, border-style and border-width attach to BorderAttribute under the same
            // ColorName, StyleName and WidthName slots that the per-side components use, but they
            // parse lists. border-color keeps the GetColorAttribute delegate default, while style
            // and width have none.
            BorderColorAttribute = attributeTable["border-color", BorderAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.ColorName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseColorList), new Dalronia.Xml.FO.Attributes.PropertyDescriptor2.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.GetColorAttribute), false)];
            BorderStyle = attributeTable["border-style", BorderAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.StyleName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseStyleList), null, false)];
            // border-spacing is name-only.
            BorderSpacingAttribute = attributeTable["border-spacing"];
            BorderWidthAttribute = attributeTable["border-width", BorderAttribute, Dalronia.Xml.FO.Attributes.BorderAttribute.WidthName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BorderAttribute.ParseWidthList), null, false)];
            CueAttribute = attributeTable["cue"];
            // The margin shorthand uses AutoKeywordParser.Parse with a null default, and no
            // components are linked to it.
            MarginAttribute = attributeTable["margin", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoKeywordParser.Parse), null, false)];
            PageBreakAfterAttribute = attributeTable["page-break-after", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BreakParsers.ParseBreakBefore), null, false)];
            PageBreakBeforeAttribute = attributeTable["page-break-before", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BreakParsers.ParseBreakAfter), null, false)];
            PageBreakInsideAttribute = attributeTable["page-break-inside", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.BreakParsers.ParseBreakInside), null, false)];
            PauseAttribute = attributeTable["pause"];
            // position uses PositionAttributes.ParseOffsetPosition, the same class whose Parse
            // handles absolute-position.
            Position = attributeTable["position", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.PositionAttributes.ParseOffsetPosition), null, false)];
            Size = attributeTable["size"];
            // vertical-align uses AlignmentParser.ParseBaselineShorthand, another entry point of
            // the class behind alignment-adjust, alignment-baseline and dominant-baseline.
            VerticalAlignAttribute = attributeTable["vertical-align", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AlignmentParser.ParseBaselineShorthand), null, false)];
            // The fourth child of LocaleAttribute, with slot XmlLangName. Unlike its siblings it
            // has a null default rather than "none", and its prefixed name is used as written.
            XmlLangAttribute = attributeTable["xml:lang", LocaleAttribute, Dalronia.Xml.FO.Attributes.LanguageSet.XmlLangName, (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.LanguageSet.Parse), null, true)];
            // Internal '#'-named entries with no descriptors. None of them can be matched from a
            // document.
            TableStructureAttribute = attributeTable["#table-structure"];
            FormatterDataAttribute = attributeTable["#formatter-data"];
            TableColumnWidthAttribute = attributeTable["#table-column-width"];
            NominalFontAttribute = attributeTable["#nominal-font"];
            FontDefAttribute = attributeTable["#font-def"];
            InitialPropSetAttribute = attributeTable["#initial-prop-set"];
            SourceContentsAttribute = attributeTable["#source-contents"];
            FontAttribute = attributeTable["#font"];
            NumberInDocumentAttribute = attributeTable["#number-in-document"];
            HasMarkersAttribute = attributeTable["#has-markers"];
            HasRetrieveMarkersAttribute = attributeTable["#has-retrieve-markers"];
            HasRetrieveTableMarkersAttribute = attributeTable["#has-retrieve-table-markers"];
            MarkersAttribute = attributeTable["#markers"];
            AlignmentBlockedAttribute = attributeTable["#alignment-blocked"];
            // name, value and description are name-only.
            Name = attributeTable["name"];
            Value = attributeTable["value"];
            DescriptionAttribute = attributeTable["description"];
            // z-index-level uses AutoLengthParser.Parse with a null default, unlike z-index, which
            // defaults to XmlEnum(1).
            ZIndexLevelAttribute = attributeTable["z-index-level", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.AutoLengthParser.Parse), null, false)];
            LevelNameAttribute = attributeTable["level-name"];
            // The default is a new ViewPrintAttribute instance created here, rather than an
            // XmlEnum or LengthValue.
            ShowStateAttribute = attributeTable["show-state", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ViewPrintAttribute.Parse), new Dalronia.Xml.FO.Attributes.ViewPrintAttribute(), false)];
            VarAttribute = attributeTable["var"];
            // Parsed by ToggleLengthParser, defaults to 0pt and is flagged true.
            UseKerningAttribute = attributeTable["dalronia:use-kerning", (object)new Dalronia.Xml.FO.Attributes.PropertyDescriptor2(new Dalronia.Xml.ElementTree.AttributeFactory(Dalronia.Xml.FO.Attributes.ToggleLengthParser.Parse), (object)new LengthValue(0d, LengthValue.LengthUnit.Point), true)];
            // Runs only after every field above has been set. The value FilterMatrix.Get returns
            // is not kept.
            Dalronia.Xml.FO.Formatting.Elements.FilterMatrix.Get(BlockElement, BlockElement);
            // These calls run inside the static constructor. If either one reads members of this
            // class on the same thread, it sees every entry already assigned, because all the
            // assignments have run by this point.
            Dalronia.Xml.FO.Elements.Tabs.TabsAttribute.Load();
            Dalronia.Xml.FO.Formatting.Elements.RepeatElement.Load();
        }
        /// <summary>
        /// Private and empty, so no instance can be created outside this class. All access goes
        /// through the static members.
        /// </summary>
        private XslFoSchema() {
        }
        /// <summary>
        /// Returns the element table itself, not a copy, so callers work on the same registry the
        /// static constructor filled. Reading this property runs the static constructor first if it
        /// has not run yet.
        /// </summary>
        public static AreaRegistry ElementTable {
            get {
                return elementTable;
            }
        }
        /// <summary>
        /// Returns the property table itself, not a copy, filled by the static constructor before
        /// the first read.
        /// </summary>
        public static AreaRegistry AttributeTable {
            get {
                return attributeTable;
            }
        }
        /// <summary>
        /// Looks up the name in the element table, stores an ElementHandler built from the entry
        /// alone in its Value and returns the entry for the caller to keep in a field. Any Value
        /// already on that entry is replaced.
        /// </summary>
        private static Area Register(string name) {
            Area entry = elementTable[name];
            entry.Value = new ElementHandler(entry);
            return entry;
        }
        /// <summary>
        /// Stores the given handler object in the entry unchanged. No ElementHandler is created, so
        /// any flags or factories come from that object.
        /// </summary>
        private static Area Register(string name, ElementHandlerBase factory) {
            Area entry = elementTable[name];
            entry.Value = factory;
            return entry;
        }
        /// <summary>
        /// Passes UnitKind.None and null for both factories, so only the block and inline flags
        /// come from the caller.
        /// </summary>
        private static Area Register(string name, bool isBlock, bool isInline) {
            Area entry = elementTable[name];
            entry.Value = new ElementHandler(entry, isBlock, isInline, Dalronia.Unicode.UnitKind.None, (ElementHandler.AreaFilter)null, (ElementHandler.InlineFilter)null);
            return entry;
        }
        /// <summary>
        /// Fixes the unit kind at UnitKind.None and forwards both factories as given, nulls
        /// included.
        /// </summary>
        private static Area Register(string name, bool isBlock, bool isInline, ElementHandler.AreaFilter areaFilter, ElementHandler.InlineFilter inlineFilter) {
            Area entry = elementTable[name];
            entry.Value = new ElementHandler(entry, isBlock, isInline, Dalronia.Unicode.UnitKind.None, areaFilter, inlineFilter);
            return entry;
        }
        /// <summary>
        /// The only public Register and the full form, so code outside this class can register
        /// element entries with any unit kind. Since it is a static member, calling it from outside
        /// first runs the static constructor, so those registrations land after the built-in ones.
        /// If the table returns the existing entry for a name, that entry's handler is replaced.
        /// </summary>
        public static Area Register(string name, bool isBlock, bool isInline, Dalronia.Unicode.UnitKind unitKind, ElementHandler.AreaFilter areaFilter, ElementHandler.InlineFilter inlineFilter) {
            Area entry = elementTable[name];
            entry.Value = new ElementHandler(entry, isBlock, isInline, unitKind, areaFilter, inlineFilter);
            return entry;
        }
    }
}
