/*
 * Turns a parsed XSL-FO tree into the page masters, content trees and styles that the
 * ContentLayoutBase engine lays out, and answers that engine's questions about single elements.
 * Prepare reads the declarations and the layout-master-set into simple page masters (size,
 * margins, regions) and page-sequence masters, all keyed by Tags from one shared table. It then
 * builds one ContentGroups per page-sequence; Flags, BuildTable and TryAbsorb are the overrides
 * that decide how each FO node becomes content. During layout the base class calls back into
 * LayoutBox, CreateBlockBox, CreateInlineBox, the length-constraint methods, GetLineBreaks and the
 * page-number text methods. PrepareText lazily creates the shared text, margin, padding and border
 * builders, so anything that uses them must call it first or run after it.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Destinations;
using Dalronia.Fonts;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Formatting.Layout;
using Dalronia.Formatting.Layout.Nodes;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Events;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Rendering.Collections;
using Dalronia.Publisher.Rendering.Metadata;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;
using Dalronia.Xml.Formatting.Attributes;
using Dalronia.Xml.PageLayout.Elements;

namespace Dalronia.Xml.Layout.Formatting
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using FoText = Dalronia.Xml.Document.Elements.TextNode;
	using Sides = Dalronia.SideHelper;
	using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
	using LayoutContext = Dalronia.Formatting.Layout.Direction;
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
	using FoElement = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using AttributeBase = Dalronia.Xml.IAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using Border2 = Dalronia.Xml.Styles.Style;
	using Geometry = Dalronia.TextData;
	using Document2 = Dalronia.Publisher.Rendering.PublishingContext;
	using ContentKind = Dalronia.Formatting.Layout.ContentKind;
	using AttributeNames2 = Dalronia.Xml.Fo.XslFoSchema;
	using PageInstance = Dalronia.Formatting.Contents.FlowDirection2;
	using PublisherContext = Dalronia.Publisher.DocumentPublisher;
	using FoInputElement = Dalronia.Publisher.Configuration.FoInput;
	using Bounds = Dalronia.Text.CharacterGroup;
	using FontFamilyList = Dalronia.Fonts.FontStack;
	using BreakOverride = Dalronia.Text.Unicode.BreakOverride;
	using Alignment2 = Dalronia.Formatting.Contents.ContentLayout;
	using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
	using PositionInfo = Dalronia.Formatting.Contents.Positions.Fo.PositionInfo;
	using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
	using ContentNode = Dalronia.Drawing.Layout.BookmarkItem;
	using StyleCollection = Dalronia.Publisher.Collections.ShapeCollection;
	using DrawingFactory = Dalronia.Drawing.Layout.IStyled;
    internal partial class XslFoFormatter : ContentLayoutBase
    {
        /// <summary>
        /// Negative codes mark a value that is a typed attribute rather than a keyword. Wherever
        /// these codes are tested, a LengthType value is cast to LengthAttribute, an IntegerType
        /// value to IntegerAttribute and a StringType value to StringAttribute.
        /// </summary>
        private const int LengthType = -1;
        private const int StringType = -2;
        private const int IntegerType = -3;

        /// <summary>
        /// The fo root. Prepare walks its children for declarations, the layout-master-set and page
        /// sequences, and OnBeginRender walks them for the bookmark tree.
        /// </summary>
        private readonly FoElement rootElement;
        internal readonly AttributeNames2 Names2;
        internal readonly bool StrictMode;
        internal readonly FoInputElement Configuration2;
        /// <summary>
        /// Set only by FormatWithLog. BuildTable sends its empty-table warning here only when the
        /// log is not null, so calling Prepare directly formats the document without that warning.
        /// </summary>
        private Log log;

        /// <summary>
        /// Holds data for the table being built: each zero-based table-column position maps to the
        /// value code of that column's attribute 5935, for columns that carry it. BuildTable
        /// replaces the map for each table, and BuildTableRow looks cells up in it by its own
        /// column counter.
        /// </summary>
        private Dictionary<int, int> columnModes;

        /// <summary>
        /// Borders, Paddings, marginParser and StyleBuilder are created by PrepareText and stay
        /// null until then. This is why CreateBlockBox, CreateInlineBox and GetPageMargins call
        /// PrepareText before they use them.
        /// </summary>
        internal Dalronia.Formatting.Border.BorderParser Borders;
        internal Dalronia.Formatting.Padding.PaddingReader Paddings;
        private Dalronia.Formatting.Margin.MarginParser marginParser;
        internal Border2.ElementStyleBuilder StyleBuilder;

        /// <summary>
        /// Filled from declarations by ReadNamedValue. It stays null until an entry with a valid
        /// value has been read, so anything that reads it must check for null.
        /// </summary>
        public Dictionary<string, string> NamedValues;
        /// <summary>
        /// Set by Flags the first time a retrieve-marker or retrieve-table-marker is classified,
        /// and never reset in this class. IsTransparent returns it.
        /// </summary>
        private bool retrievesMarkers;
        /// <summary>
        /// Set in the constructor from configuration.LineGap. Both factors are 0 unless that string
        /// selects one of them or both.
        /// </summary>
        internal double DepthFactor, AltitudeFactor;
        internal bool UseFontMetrics, RequiresLayoutPass;

        /// <summary>
        /// One table interns the names of masters, regions, flows and flow maps. Because of this,
        /// the Tag keys of the TagMaps built in Prepare and FormatPageSequence match whenever two
        /// elements spell the same name.
        /// </summary>
        internal TagTable Tags = new TagTable(10, true) { AssignCodes = true };
        /// <summary>
        /// Keyed by the integer id read in ReadPageSequenceInfo. Both dictionaries are filled
        /// together with Add, so a repeated id throws ArgumentException.
        /// </summary>
        internal Dictionary<int, string> PageSequenceNames = new Dictionary<int, string>();
        internal Dictionary<int, bool> PageSequenceFlags = new Dictionary<int, bool>();
        /// <summary>
        /// Used by Flags to find the marker content a retrieve-marker shows, given the current page
        /// number and the ancestor index.
        /// </summary>
        internal CrossReferenceIndex Resolver = new CrossReferenceIndex();

        /// <summary>
        /// Only copies the configuration and picks the line-gap factors. The style builders are
        /// created later by PrepareText, and the page structures by Prepare.
        /// </summary>
        public XslFoFormatter(FoElement rootElement, AttributeNames2 names, FoInputElement configuration, PublisherContext context, IProcessingContext renderer, BoundingBox bounds)
            : base(rootElement.Content.Source, renderer, bounds, context)
        {
            this.rootElement = rootElement;
            this.Names2 = names;
            this.Configuration2 = configuration;
            this.StrictMode = configuration.ExtendedDimensions;

            // 'depth' sets only DepthFactor to 1, 'altitude' sets only AltitudeFactor to 1, and
            // 'both' sets each to 0.5. For each of the three known values the two factors
            // therefore add up to 1. Any other string, null included, leaves both factors at 0.
            switch (configuration.LineGap)
            {
                case "depth":
                    DepthFactor = 1;
                    break;
                case "altitude":
                    AltitudeFactor = 1;
                    break;
                case "both":
                    AltitudeFactor = DepthFactor = 0.5;
                    break;
            }

            UseFontMetrics = configuration.AdjustStdType1;

            // needsResolve is inherited from the base class. When it is on, ComputeLengthRange
            // lowers its minimum by the content's Length and ComputeInlineConstraints sets its
            // minimum from that Length. ComputeInlineConstraints also stops returning
            // Geometry.Empty early.
            needsResolve = configuration.FitText;
        }

        /// <summary>
        /// Checks a master-name on a simple-page-master or a page-sequence-master. A missing or
        /// non-string value, or a name already in masters, returns false with a null tag, and the
        /// caller skips the element. Simple masters are added in Prepare's first pass and sequence
        /// masters in its second. So a sequence master cannot reuse the name of any simple master
        /// or of an earlier sequence master.
        /// </summary>
        private bool TryGetMasterName(FoElement element, TagMap<Tag, ReferenceList<ContentPage.Reference>> masters, out Tag masterName)
        {
            StringAttribute a = Names2.MasterName.GetEffectiveValue(element) as StringAttribute;
            if (a == null)
            {
                ReportIgnoredAttribute(element, Names2.MasterName, "Ignore master element");
                masterName = null;
                return false;
            }
            masterName = Tags.Intern(a.Value);
            if (masters.ContainsKey(masterName))
            {
                ReportInvalidAttribute(element, Names2.MasterName, "Master with given name already declared", "Ignore master element");
                masterName = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads master-reference; when that attribute is absent, it falls back to master-name and
        /// logs a warning. The name is only interned here. Whether it names a declared master is
        /// left to the caller: either the overload below or FormatPageSequence.
        /// </summary>
        private bool TryGetMasterReference(FoElement element, out Tag masterName)
        {
            StringAttribute a = Names2.MasterReference.GetEffectiveValue(element) as StringAttribute;
            if (a == null)
            {
                a = Names2.MasterName.GetEffectiveValue(element) as StringAttribute;
                if (a != null)
                {
                    Renderer.Log.Warning(LogLevel.LayoutAttribute, "Attribute 'master-reference' must be specified. Use value of 'master-name' attribute instead.", element);
                }
                else
                {
                    ReportIgnoredAttribute(element, Names2.MasterReference, "Ignore element");
                    masterName = null;
                    return false;
                }
            }
            masterName = Tags.Intern(a.Value);
            return true;
        }

        /// <summary>
        /// Resolves the reference against simple page masters only. A single or repeatable
        /// reference inside a page-sequence-master therefore cannot point at another
        /// page-sequence-master. An unknown name is reported and returns false with a null page.
        /// </summary>
        private bool TryGetMasterReference(FoElement element, TagMap<Tag, ContentPage> pages, out ContentPage page)
        {
            Tag masterName;
            if (TryGetMasterReference(element, out masterName))
            {
                if (pages.TryGetValue(masterName, out page))
                {
                    return true;
                }
                ReportInvalidAttribute(element, Names2.MasterReference, "Reference to undeclared <fo:simple-page-master../>", "Ignore element");
            }

            page = null;
            return false;
        }

        /// <summary>
        /// A positive integer is returned as given; for example, a maximum-repeats of 3 gives 3. A
        /// value that is not an IntegerAttribute gives int.MaxValue. So does a value of 0 or less,
        /// after it has been reported.
        /// </summary>
        private int GetMaximumRepeats(FoElement element)
        {
            IntegerAttribute a = Names2.MaximumRepeats.GetEffectiveValue(element) as IntegerAttribute;
            if (a != null)
            {
                if (a.Value <= 0)
                {
                    ReportInvalidAttribute(element, Names2.MaximumRepeats, "Must be positive integer", "Use 'no-limit'");
                }
                else
                {
                    return a.Value;
                }
            }
            return int.MaxValue;
        }

        /// <summary>
        /// Turns the blank-or-not-blank, odd-or-even and page-position values of a
        /// conditional-page-master-reference into the six nullable conditions that
        /// ContentPage.Reference.Add takes.
        /// </summary>
        private void GetPageConditions(FoElement element, out bool? isBlank, out bool? isOdd, out bool? isEven, out bool? isFirst, out bool? isLast, out bool? isRest)
        {
            // Conditions left null mean "any" (the codes are OddOrEvenAttribute's and ScopeAttribute's).
            isBlank = isOdd = isEven = isFirst = isLast = isRest = null;
            switch (Names2.BlankOrNotBlank.GetEffectiveValue(element).Type)
            {
                case 2:
                    isBlank = false;
                    break;
                case 1:
                    isBlank = true;
                    break;
            }
            // Odd-or-even sets at most one of isOdd and isEven. The other one stays null rather
            // than becoming false.
            switch (Names2.OddOrEven.GetEffectiveValue(element).Type)
            {
                case 1:
                    isOdd = true;
                    break;
                case 2:
                    isEven = true;
                    break;
            }
            // Page-position code 1 sets isFirst and isLast together, and codes 2, 3 and 4 set one
            // flag each. Any other code leaves isFirst, isLast and isRest all null.
            switch (Names2.PagePosition.GetEffectiveValue(element).Type)
            {
                case 1:
                    isFirst = isLast = true;
                    break;
                case 2:
                    isFirst = true;
                    break;
                case 3:
                    isLast = true;
                    break;
                case 4:
                    isRest = true;
                    break;
            }
        }

        /// <summary>
        /// A missing value and code 1 both become 2. A code outside the range 2 to 4 makes
        /// GetPageSize throw ArgumentException.
        /// </summary>
        private int GetMediaUsage(FoElement element)
        {
            AttributeValue a = Names2.MediaUsage.GetEffectiveValue(element);
            if (a == null || a.Type == 1)
            {
                return 2;
            }
            return a.Type;
        }

        /// <summary>
        /// Returns the page box in the left, bottom, right, top order that GetPageMargins also
        /// uses. Left and top are 0, bottom is the height and right is the width, so a 595 by 842
        /// page gives (0, 842, 595, 0). A dimension may come back as positive infinity when the
        /// media-usage allows it to be indefinite.
        /// </summary>
        private EdgeValues GetPageSize(FoElement element, int mediaUsage, LayoutContext layoutContext)
        {
            double width, height;
            switch (mediaUsage)
            {
                case 2:
                    width = GetPageDimension(element, Names2.PageWidth, true, false);
                    height = GetPageDimension(element, Names2.PageHeight, true, false);
                    break;
                // With a horizontal layout context the width is read first, otherwise the height,
                // and this first dimension may be indefinite. If it comes back infinite, the other
                // dimension may not be indefinite and falls back to the auto size. If it is
                // finite, the other may not be a length: a width of 500pt makes a height of 300pt
                // be reported and turned into infinity.
                case 3:
                    if (layoutContext.IsHorizontal)
                    {
                        width = GetPageDimension(element, Names2.PageWidth, false, false);
                        height = GetPageDimension(element, Names2.PageHeight, double.IsPositiveInfinity(width), !double.IsPositiveInfinity(width));
                    }
                    else
                    {
                        height = GetPageDimension(element, Names2.PageHeight, false, false);
                        width = GetPageDimension(element, Names2.PageWidth, double.IsPositiveInfinity(height), !double.IsPositiveInfinity(height));
                    }
                    break;
                // Here neither dimension may be a length. A length is reported and turned into
                // infinity, while 'auto' still gives the context or configuration size.
                case 4:
                    width = GetPageDimension(element, Names2.PageWidth, false, true);
                    height = GetPageDimension(element, Names2.PageHeight, false, true);
                    break;
                default:
                    throw new ArgumentException("Unknown media-usage", "mediaUsage");
            }

            return new EdgeValues(0, height, width, 0);
        }

        /// <summary>
        /// Code 1 is resolved through GetAutoDimension and code 2 through GetIndefiniteDimension. A
        /// length is converted with GetLength and, when valid, clamped into the PageSettings range.
        /// Any other value, or a length that converts to NaN, is reported and takes the auto size.
        /// noIndefinite and noLength come from GetPageSize, which forbids one kind or the other
        /// depending on media-usage.
        /// </summary>
        private double GetPageDimension(FoElement element, AttributeName key, bool noIndefinite, bool noLength)
        {
            AttributeValue a = key.GetEffectiveValue(element);
            switch (a.Type)
            {
                case 1:
                    return GetAutoDimension(key);
                case 2:
                    return GetIndefiniteDimension(element, key, noIndefinite);
                case LengthType:
                    if (noLength)
                    {
                        ReportInvalidAttribute(element, key, "Can not use <length> value with specified media-usage", "Use 'indefinite' value");
                        return GetIndefiniteDimension(element, key, noIndefinite);
                    }
                    double length = ((LengthAttribute)a).GetLength(AttributeKind.Scale, null, null);
                    if (double.IsNaN(length))
                    {
                        ReportInvalidAttribute(element, key, "Invalid length", "Use 'auto' value");
                        return GetAutoDimension(key);
                    }
                    // Clamped rather than rejected: a value below MinPageSize becomes MinPageSize
                    // and one above MaxPageSize becomes MaxPageSize, each after a report that
                    // names the bound.
                    if (length < PageSettings.MinPageSize)
                    {
                        ReportInvalidAttribute(element, key, "Must be non less than {0}", "Use '{0}pt' value", PageSettings.MinPageSize);
                        length = PageSettings.MinPageSize;
                    }
                    if (length > PageSettings.MaxPageSize)
                    {
                        ReportInvalidAttribute(element, key, "Must be non greater than {0}", "Use '{0}pt' value", PageSettings.MaxPageSize);
                        length = PageSettings.MaxPageSize;
                    }
                    return length;
                default:
                    ReportInvalidAttribute(element, key, "Invalid length", "Use 'auto' value");
                    return GetAutoDimension(key);
            }
        }

        /// <summary>
        /// Indefinite is positive infinity, which GetPageSize tests to decide what the second
        /// dimension may be. When indefinite is forbidden, it is reported and replaced by the auto
        /// size.
        /// </summary>
        private double GetIndefiniteDimension(FoElement element, AttributeName key, bool noIndefinite)
        {
            if (noIndefinite)
            {
                ReportInvalidAttribute(element, key, "Can not use 'indefinite' value with specified media-usage", "Use 'auto' value");
                return GetAutoDimension(key);
            }
            return double.PositiveInfinity;
        }

        /// <summary>
        /// Chooses by the reference identity of the attribute key: PageWidth gives a width, and
        /// every other key gives a height. The base Context's size is used instead of the
        /// configured page size whenever Context is set.
        /// </summary>
        private double GetAutoDimension(AttributeName key)
        {
            if (ReferenceEquals(key, Names2.PageWidth))
            {
                return Context != null ? Context.Width : Configuration2.Page.Width;
            }
            return Context != null ? Context.Height : Configuration2.Page.Height;
        }

        /// <summary>
        /// Builds a node's direction from its parent's. When the state has text, a writing mode
        /// stored in Items under the element's Id takes precedence; otherwise a writing-mode set on
        /// the node itself is mapped, or the parent's is kept. A reference-orientation on the node
        /// is added to the parent's orientation, so a parent at 90 with a child value of 90 passes
        /// 180 to Create.
        /// </summary>
        private LayoutContext GetLayoutContext(IXmlNode node, LayoutContext parentContext, ContextState state)
        {
            // (Justification)(-1) marks that no writing mode has been chosen yet; later steps test
            // for it.
            Justification writingMode = (Justification)(-1);
            // TryGetValue must assign its out argument even when the Id is missing, so the
            // sentinel is put back after a failed lookup.
            if (state != null && state.text != null && node is ContentElement && !Items.TryGetValue(((ContentElement)node).Id, out writingMode))
            {
                writingMode = (Justification)(-1);
            }
            // A node without attributes keeps the parent's orientation and takes either the stored
            // writing mode or the whole parent context.
            if (node == null || node.Attributes == null)
            {
                if (writingMode != (Justification)(-1))
                {
                    return LayoutContext.Create(parentContext.Orientation, writingMode);
                }
                return parentContext;
            }

            // Read with Attributes.Get, so only a value written on this node rotates it. A missing
            // or non-integer value adds 0.
            var writingRotation = node.Attributes.Get(Names2.ReferenceOrientation) as IntegerAttribute;
            if (writingMode == (Justification)(-1))
            {
                // writing-mode is mapped only when it is present on this node itself, although its
                // value is then taken through GetEffectiveValue.
                AttributeValue writingModeAttribute = node.Attributes.Get(Names2.WritingMode);
                if (writingModeAttribute != null)
                {
                    // Several value codes map in pairs to the same Justification member. An
                    // unlisted code is reported, and the parent's writing mode is kept.
                    switch (Names2.WritingMode.GetEffectiveValue(node).Type)
                    {
                        case 5:
                            writingMode = Justification.Stretched;
                            break;
                        case 6:
                            writingMode = Justification.Distributed;
                            break;
                        case 1:
                        case 14:
                            writingMode = Justification.Unspecified;
                            break;
                        case 7:
                            writingMode = Justification.Justified;
                            break;
                        case 2:
                        case 15:
                            writingMode = Justification.Centered;
                            break;
                        case 8:
                            writingMode = Justification.Leading;
                            break;
                        case 3:
                        case 16:
                            writingMode = Justification.Trailing;
                            break;
                        case 4:
                            writingMode = Justification.Scaled;
                            break;
                        default:
                            ReportWritingModeFallback(node, Names2.WritingMode, "Use parent writing-mode");
                            writingMode = parentContext.WritingMode;
                            break;
                    }
                }
                else
                {
                    writingMode = parentContext.WritingMode;
                }
            }
            return LayoutContext.Create(parentContext.Orientation + (writingRotation == null ? 0 : writingRotation.Value), writingMode);
        }

        /// <summary>
        /// Starts from the configured page margins in left, bottom, right, top order. When the
        /// master element has any attribute at all, all four sides are replaced by what the margin
        /// parser returns, and the configured values are not used for that master.
        /// </summary>
        private EdgeValues GetPageMargins(FoElement element, EdgeValues pageSize)
        {
            var margins = new EdgeValues(Configuration2.Page.LeftMargin, Configuration2.Page.BottomMargin, Configuration2.Page.RightMargin, Configuration2.Page.TopMargin);

            if (((Dalronia.Xml.Document.Elements.FoElement)element).HasAttributes)
            {
                // marginParser only exists after PrepareText has run.
                PrepareText();
                // A throwaway parent box whose content box is the page size, plus a child box for
                // the master, give the margin parser boxes to resolve against. Neither box is
                // kept.
                var parent = new LayoutBox(this, ElementFormatter.Page, null, null, null, LayoutContext.Default, null);
                parent.Offsets.ContentBox = pageSize;

                AttributeNode node = new LayoutBox(this, ElementFormatter.Page, parent, null, null, LayoutContext.Default, null);
                SideMap<Dalronia.Formatting.Margin> parsed = marginParser.Parse(element, node, LayoutContext.Default, false, false, false);

                margins = new EdgeValues();
                foreach (Side side in Sides.All)
                {
                    margins[side] = ((LengthMargin)parsed[side]).Length;
                }
            }

            return margins;
        }

        /// <summary>
        /// A missing extent gives 0. Otherwise the extent is resolved with the page margin on the
        /// region's own side as GetLength's reference value. A NaN result is reported and also
        /// gives 0.
        /// </summary>
        private double GetRegionExtent(FoElement region, EdgeValues margins, Edges edge)
        {
            var extent = Names2.Extent.GetEffectiveValue(region) as LengthAttribute;
            if (extent == null)
            {
                return 0;
            }

            var length = extent.GetLength(AttributeKind.Scale, null, margins.Get(Sides.FromEdge(edge)));
            if (double.IsNaN(length))
            {
                ReportInvalidAttribute(region, Names2.Extent, "Invalid value", "Ignore attribute");
                return 0;
            }

            return length;
        }

        /// <summary>
        /// Region-body (Edges.Fill) gets zero offsets. Any other region gets its negated extent on
        /// the side opposite its edge, so a region-before on the top edge with extent 36 gets -36
        /// on the bottom side. Each accepted region is stored under its name and also added to
        /// page.Flows, so flows can target it by that name unless a flow map later replaces the
        /// page's flow list.
        /// </summary>
        private void AddRegion(ContentPage page, FoElement region, Edges edge, string defaultName)
        {
            var offsets = new EdgeValues(0, 0, 0, 0);
            if (edge != Edges.Fill)
            {
                var extent = GetRegionExtent(region, page.Margins, edge);
                offsets[Sides.Opposite(Sides.FromEdge(edge))] = -extent;
            }

            Tag regionTag;
            var regionName = Names2.RegionName.GetEffectiveValue(region) as StringAttribute;
            // A region-name made only of whitespace counts as missing, and the fixed default name
            // for that kind of region is used instead. Names are trimmed before they are interned.
            if (regionName != null && !string.IsNullOrEmpty(regionName.Value.Trim()))
            {
                regionTag = Tags.Intern(regionName.Value.Trim());
            }
            else
            {
                regionTag = Tags.Intern(defaultName);
            }

            // A second region with the same name on one master, whether the name is explicit or
            // the default, is reported and dropped. The first region keeps its place.
            if (page.Regions.ContainsKey(regionTag))
            {
                ReportInvalidAttribute(region, Names2.RegionName, "Region with given name is already declared", "Ignore element");
                return;
            }

            // The region's own writing-mode and reference-orientation apply relative to the page's
            // layout context.
            var source = new ContentSource(regionTag, offsets, edge) { LayoutContext = GetLayoutContext(region, page.LayoutContext, null), Element = region };
            page.Regions.Add(regionTag, source);
            page.Flows.Add(new FlowMarker(regionTag, source));
        }

        /// <summary>
        /// Reads flow-name from a flow or static-content child. A missing value, or a name already
        /// in flowNames, returns false with a null tag, and FormatPageSequence then leaves that
        /// child out of the groups.
        /// </summary>
        private bool TryGetFlowName(IXmlNode flow, Set<Tag> flowNames, out Tag flowName)
        {
            flowName = null;
            StringAttribute name = Names2.FlowName.GetEffectiveValue(flow) as StringAttribute;
            if (name == null)
            {
                ReportIgnoredAttribute(flow, Names2.FlowName, "Ignore element");
                return false;
            }
            flowName = Tags.Intern(name.Value);
            if (flowNames.ContainsKey(flowName))
            {
                flowName = null;
                ReportInvalidAttribute(flow, Names2.FlowName, "Flow element with given 'flow-name' already exists", "Ignore element");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Activation for the line-height conditionality attribute, registered in PrepareText. Code
        /// 1 sets the layout data's negated flag and code 2 clears it, both at priority 1. Other
        /// codes leave the builder unchanged.
        /// </summary>
        private void ApplyLayoutConditionality(TextStyle.StyleBuilder builder, KeyValuePair<AttributeName, AttributeValue> attribute, IXmlNode node)
        {
            AttributeValue value = attribute.Value;
            if (value != null)
            {
                switch (value.Type)
                {
                    case 1:
                        builder.LayoutData.UpdateNegated(true, 1);
                        break;
                    case 2:
                        builder.LayoutData.UpdateNegated(false, 1);
                        break;
                }
            }
        }

        /// <summary>
        /// Activation for the line-height precedence attribute. Code 1 gives rank int.MaxValue and
        /// an integer value gives its number, both at priority 1. Other codes leave the rank
        /// unchanged.
        /// </summary>
        private void ApplyLayoutPrecedence(TextStyle.StyleBuilder builder, KeyValuePair<AttributeName, AttributeValue> attribute, IXmlNode node)
        {
            AttributeValue value = attribute.Value;
            if (value != null)
            {
                switch (value.Type)
                {
                    case 1:
                        builder.LayoutData.Data.UpdateRank(int.MaxValue, 1);
                        break;
                    case IntegerType:
                        builder.LayoutData.Data.UpdateRank(((IntegerAttribute)value).Value, 1);
                        break;
                }
            }
        }

        /// <summary>
        /// Activation for FlaggedMode: code 2 sets IsFlagged, code 1 clears it, and code 0 copies
        /// the inherited style's flag. IsFlagged also feeds ComputeLengthRange, where a flagged
        /// text gets the container's width as its maximum.
        /// </summary>
        private void ApplyFlagged(TextStyle.StyleBuilder builder, KeyValuePair<AttributeName, AttributeValue> attribute, IXmlNode node)
        {
            AttributeValue value = attribute.Value;
            if (value != null)
            {
                switch (value.Type)
                {
                    case 2:
                        builder.IsFlagged = true;
                        break;
                    case 1:
                        builder.IsFlagged = false;
                        break;
                    case 0:
                        builder.IsFlagged = builder.InheritedStyle.IsFlagged;
                        break;
                }
            }
        }

        /// <summary>
        /// Activation for hyphenate: code 1 clears the Hyphenation bit and code 2 sets it. Code 0
        /// only ORs in the inherited bit, so a bit already set on the builder is kept even when the
        /// inherited style lacks it.
        /// </summary>
        private void ApplyHyphenation(TextStyle.StyleBuilder builder, KeyValuePair<AttributeName, AttributeValue> attribute, IXmlNode node)
        {
            AttributeValue value = attribute.Value;
            if (value != null)
            {
                switch (value.Type)
                {
                    case 1:
                        builder.Flags &= ~TextFlags.Hyphenation;
                        break;
                    case 2:
                        builder.Flags |= TextFlags.Hyphenation;
                        break;
                    case 0:
                        builder.Flags |= builder.InheritedStyle.Flags & TextFlags.Hyphenation;
                        break;
                }
            }
        }

        /// <summary>
        /// Activation for AlignmentVariant. Codes 1 to 5 map onto TextAlignment2 members, and code
        /// 0 copies the inherited variant. TryAbsorb also reads this attribute's code 5.
        /// </summary>
        private void ApplyVariant(TextStyle.StyleBuilder builder, KeyValuePair<AttributeName, AttributeValue> attribute, IXmlNode node)
        {
            AttributeValue value = attribute.Value;
            if (value != null)
            {
                switch (value.Type)
                {
                    case 1:
                        builder.Variant = TextAlignment2.Auto2;
                        break;
                    case 4:
                        builder.Variant = TextAlignment2.End2;
                        break;
                    case 3:
                        builder.Variant = TextAlignment2.Center2;
                        break;
                    case 5:
                        builder.Variant = TextAlignment2.Default2;
                        break;
                    case 2:
                        builder.Variant = TextAlignment2.Start2;
                        break;
                    case 0:
                        builder.Variant = builder.InheritedStyle.Variant;
                        break;
                }
            }
        }

        /// <summary>
        /// Activation for DirectionMode; the result is stored in the builder's Width. Codes 1 to 4
        /// each pick a TextDirection member, and code 0 copies the inherited Width. TryAbsorb reads
        /// this attribute's codes 1 and 3.
        /// </summary>
        private void ApplyDirection(TextStyle.StyleBuilder builder, KeyValuePair<AttributeName, AttributeValue> attribute, IXmlNode node)
        {
            AttributeValue value = attribute.Value;
            if (value != null)
            {
                switch (value.Type)
                {
                    case 1:
                        builder.Width = TextDirection.Auto;
                        break;
                    case 2:
                        builder.Width = TextDirection.Reverse;
                        break;
                    case 3:
                        builder.Width = TextDirection.Normal;
                        break;
                    case 4:
                        builder.Width = TextDirection.Vertical;
                        break;
                    case 0:
                        builder.Width = builder.InheritedStyle.Width;
                        break;
                }
            }
        }

        /// <summary>
        /// Activation for OutlineMode: code 2 sets HasOutline, code 1 clears it, and code 0 copies
        /// the inherited value. Like IsFlagged, HasOutline makes ComputeLengthRange use the
        /// container's width as the maximum.
        /// </summary>
        private void ApplyOutline(TextStyle.StyleBuilder builder, KeyValuePair<AttributeName, AttributeValue> attribute, IXmlNode node)
        {
            AttributeValue value = attribute.Value;
            if (value != null)
            {
                switch (value.Type)
                {
                    case 2:
                        builder.HasOutline = true;
                        break;
                    case 1:
                        builder.HasOutline = false;
                        break;
                    case 0:
                        builder.HasOutline = builder.InheritedStyle.HasOutline;
                        break;
                }
            }
        }

        /// <summary>
        /// Value code 1 falls back to the font: GetDescentRatio times the font size, so a Descent2
        /// of -200 in 1000 units at 10pt gives 2. Any other value is cast to LengthAttribute and
        /// resolved with the font size as reference. A NaN result is reported and takes the same
        /// font fallback.
        /// </summary>
        internal double ComputeDescentLength(ContentElement element, Font font, double fontSize)
        {
            var value = element[Names2.TextDepth];
            if (value.Type != 1)
            {
                double length = ((LengthAttribute)value).GetLength(AttributeKind.Scale, null, fontSize);
                if (!double.IsNaN(length))
                {
                    return length;
                }
                ReportInvalidAttribute(element, Names2.TextDepth, "Unknown value", "Use font-metrics.");
            }
            return GetDescentRatio(font) * fontSize;
        }

        /// <summary>
        /// Follows the same pattern as ComputeDescentLength for the space above the baseline. Code
        /// 1, or an unreadable length, gives GetAscentRatio times the size, so an Ascent2 of 800 in
        /// 1000 units at 10pt gives 8.
        /// </summary>
        internal double ComputeAscentLength(ContentElement element, Font font, double fontSize)
        {
            var value = element[Names2.TextAltitude];
            if (value.Type != 1)
            {
                double length = ((LengthAttribute)value).GetLength(AttributeKind.Scale, null, fontSize);
                if (!double.IsNaN(length))
                {
                    return length;
                }
                ReportInvalidAttribute(element, Names2.TextAltitude, "Unknown value", "Use font-metrics.");
            }
            return GetAscentRatio(font) * fontSize;
        }

        /// <summary>
        /// The font's descent below the baseline as a part of the font size (positive), from its
        /// font-dictionary metrics: a Descent2 of -200 in 1000 units per em gives 0.2.
        /// </summary>
        internal double GetDescentRatio(Font font)
        {
            return -font.Descent2 / (double)font.UnitsPerEm;
        }

        /// <summary>
        /// The font's ascent above the baseline as a part of the font size: an Ascent2 of 800 in
        /// 1000 units per em gives 0.8.
        /// </summary>
        internal double GetAscentRatio(Font font)
        {
            return font.Ascent2 / (double)font.UnitsPerEm;
        }

        /// <summary>
        /// The gap the FO block adds above and below an inline by the altitude and depth factors, as a
        /// part of the font size: the font's x-height, as the gen-B twin (Xml/Formatting/LayoutBox.cs
        /// OnAlignmentChanged, GetXHeightRatio) takes it: an XHeight of 500 in 1000 units per em gives 0.5.
        /// </summary>
        internal double GetLineGapRatio(Font font)
        {
            return font.XHeight / (double)font.UnitsPerEm;
        }

        /// <summary>
        /// Builds the box model of a block. Paddings and borders are read first, because the start
        /// and end margin accumulators are seeded from them before the margins are parsed. When
        /// both come back as the shared BoxModel empty objects, a plain BoxModel is returned;
        /// otherwise a FramedCellLayout carries the borders and paddings as well.
        /// </summary>
        internal BoxModel CreateBlockBox(ContentElement element, LayoutBox box, bool isFirst, bool isLast)
        {
            PrepareText();

            var paddings = Paddings.Read(element, box, false);

            var borders = Borders.Parse(element, box, false);

            var adjust = false;
            if (box.Style.AcceptsChildren && element != null)
            {
                adjust = true;
                // Seeds each inline-edge margin with minus its padding plus border, so a padding
                // of 6 and a border of 1 on the start edge give -7. The seed uses priority 0,
                // below the priority 1 that CreateInlineBox uses, and adjust tells the parser that
                // seeds are present.
                marginParser.Accumulators[box.Parent.Edges.Start].SetIfPriority(-paddings[box.Parent.Edges.Start].Length - borders[box.Parent.Edges.Start].Length, 0);
                marginParser.Accumulators[box.Parent.Edges.End].SetIfPriority(-paddings[box.Parent.Edges.End].Length - borders[box.Parent.Edges.End].Length, 0);
            }

            SideMap<Dalronia.Formatting.Margin> margins = marginParser.Parse(element, box, box.Parent.Edges, isFirst, isLast, adjust);

            // These are reference checks: the frame is left out only when Read and Parse hand back
            // those exact shared objects. An equal but separate object still yields a
            // FramedCellLayout.
            if (ReferenceEquals(borders, BoxModel.EmptyBorders) && ReferenceEquals(paddings, BoxModel.EmptyPaddings))
            {
                return new BoxModel(box, new EdgeValues(), margins);
            }
            return new FramedCellLayout(box, new EdgeValues(), (IMutableSideValues<Dalronia.Formatting.Margin>)margins, borders, paddings);
        }

        /// <summary>
        /// Builds the box model of an inline-level or container box from margins, borders and
        /// paddings, each with special cases. Margins may be seeded from the layout state. A
        /// container directly inside a placeholder gets dotted before and after borders. Children
        /// of a list-item copy paddings from the list-block, and a list-block placeholder's star
        /// margins lose its own border and padding. The withMargins, withBorders and withPaddings
        /// flags replace each part with its default or empty value.
        /// </summary>
        internal BoxModel CreateInlineBox(IXmlNode node, LayoutBox box, bool isFirst, bool isLast, bool withMargins, bool withBorders, bool withPaddings, ContextState state)
        {
            PrepareText();

            var adjust = false;

            // Seeding happens only for a box that accepts children, has a non-placeholder parent,
            // and has state.mode 0. state must not be null whenever box and node pass the earlier
            // checks.
            if (box.Style.AcceptsChildren
                && node != null
                && box.Parent != null
                && box.Parent.Style.Kind != ContentKind.Placeholder
                && (int)state.mode == 0)
            {
                adjust = true;
                // When the parent's content style node is this box's content, offsets are measured
                // from the grandparent's content box; otherwise they are measured from the
                // parent's. Each seed is the state reference minus that offset, at priority 1, so
                // a reference start of 72 with a content start of 80 gives -8.
                if (ReferenceEquals(box.Parent.Content2.Style.Node, box.Content2))
                {
                    marginParser.Accumulators[box.Parent.Edges.Start].SetIfPriority(state.Reference[box.Parent.Edges.Start] - box.Parent.Parent.Offsets.content[box.Parent.Edges.Start], 1);
                    marginParser.Accumulators[box.Parent.Edges.End].SetIfPriority(state.Reference[box.Parent.Edges.End] - box.Parent.Parent.Offsets.content[box.Parent.Edges.End], 1);
                }
                else
                {
                    marginParser.Accumulators[box.Parent.Edges.Start].SetIfPriority(state.Reference[box.Parent.Edges.Start] - box.Parent.Offsets.content[box.Parent.Edges.Start], 1);
                    marginParser.Accumulators[box.Parent.Edges.End].SetIfPriority(state.Reference[box.Parent.Edges.End] - box.Parent.Offsets.content[box.Parent.Edges.End], 1);
                }
            }

            // Without margins, CreateDefault still receives isFirst, isLast and the parent's
            // edges. A box with no parent passes null edges.
            var margins = withMargins
                ? marginParser.Parse(node, box, box.Parent != null ? box.Parent.Edges : null, isFirst, isLast, adjust)
                : marginParser.CreateDefault(isFirst, box.Parent != null ? box.Parent.Edges : null, isLast);

            IMutableSideValues<Dalronia.Formatting.Border> borders;
            // A container directly inside a placeholder, when the state holds a previous element,
            // gets dotted before and after borders. Their widths are the differences between the
            // previous and current elements on those edges, so 20 and 12 on the before edge give
            // 8. The builders are preset at priority 1 and then parsed with a null node.
            if (box.Style.Kind == ContentKind.Container
                && box.Parent.Style.Kind == ContentKind.Placeholder
                && state.previousElement != null)
            {
                var edges = box.Parent.Edges;
                Borders.Builders[edges.Before].SetLength(state.previousElement[edges.Before] - state.currentElement[edges.Before], 1);
                Borders.Builders[edges.Before].SetStyle(Dalronia.Formatting.BorderStyle.Dotted, 1);
                Borders.Builders[edges.After].SetLength(state.previousElement[edges.After] - state.currentElement[edges.After], 1);
                Borders.Builders[edges.After].SetStyle(Dalronia.Formatting.BorderStyle.Dotted, 1);
                borders = Borders.Parse(null, box, true);
            }
            else
            {
                borders = withBorders
                    ? Borders.Parse(node, box, false)
                    : BoxModel.EmptyBorders;
            }

            IMutableSideValues<Dalronia.Formatting.Padding> paddings;
            // A child of a list-item (the list-item-label or list-item-body) reads its own
            // paddings. It also reads the paddings of the list-block two levels up, using the
            // grandparent box.
            if (node != null
                && node.Name != null
                && node.Parent.Name != null
                && node.Parent.Name.Id == 455) // list-item
            {
                paddings = Paddings.Read(node, box, true);
                var parentPaddings = Paddings.Read(node.Parent.Parent, (AttributeNode)box.Parent.Parent, false);

                if (node.Name.Id == 457) // list-item-label
                {
                    // The label's end padding becomes the provisional-label-separation, resolved
                    // against this box with the flag value shown, and its start padding is the
                    // list-block's. The body instead takes the list-block's end padding.
                    var separation = ((LengthAttribute)Names2.ProvisionalLabelSeparation.GetEffectiveValue(node)).GetLength(AttributeKind.Scale, box, 2304 | (int)box.Edges.End);
                    paddings[box.Edges.End] = new Dalronia.Formatting.Padding(separation, false);
                    paddings[box.Edges.Start] = parentPaddings[box.Edges.Start];
                }
                else if (node.Name.Id == 456) // list-item-body
                {
                    paddings[box.Edges.End] = parentPaddings[box.Edges.End];
                }

                // Siblings are all children of the list-block source node, not only list-items.
                // The item counts as first or last only if it is the same object as the first or
                // last of them. It then takes the list-block's before or after padding, or both
                // when it is the only child.
                var siblings = ((ContentElement)node).SourceNode.Parent.Parent.Children;
                var isFirstItem = ReferenceEquals(siblings[0], ((ContentElement)node).SourceNode.Parent);
                var isLastItem = ReferenceEquals(siblings[siblings.Count - 1], ((ContentElement)node).SourceNode.Parent);

                if (isFirstItem || isLastItem)
                {
                    if (isFirstItem)
                    {
                        paddings[box.Edges.Before] = parentPaddings[box.Edges.Before];
                    }
                    if (isLastItem)
                    {
                        paddings[box.Edges.After] = parentPaddings[box.Edges.After];
                    }
                }
            }
            else
            {
                paddings = withPaddings
                    ? Paddings.Read(node, box, false)
                    : BoxModel.EmptyPaddings;
            }

            // A list-block placeholder whose start or end margin is a star margin has that margin
            // reduced by its own border and padding on the same edge. A star margin of 20 with a
            // border of 1 and a padding of 4 is rebuilt as 15; a side that is not a star margin is
            // left alone.
            if (box.Style.Kind == ContentKind.Placeholder
                && box.Content2.SourceNode.Name.Id == 454 // list-block
                && box.Parent != null
                && (((LengthMargin)margins[box.Parent.Edges.Start]).IsStar || ((LengthMargin)margins[box.Parent.Edges.End]).IsStar))
            {
                var starBorders = Borders.Parse(node, box, false);
                var starPaddings = Paddings.Read(node, box, false);

                if (((LengthMargin)margins[box.Parent.Edges.Start]).IsStar)
                {
                    margins[box.Parent.Edges.Start] = new LengthMargin(((LengthMargin)margins[box.Parent.Edges.Start]).Length - starBorders[box.Parent.Edges.Start].Length - starPaddings[box.Parent.Edges.Start].Length, true, false);
                }
                if (((LengthMargin)margins[box.Parent.Edges.End]).IsStar)
                {
                    margins[box.Parent.Edges.End] = new LengthMargin(((LengthMargin)margins[box.Parent.Edges.End]).Length - starBorders[box.Parent.Edges.End].Length - starPaddings[box.Parent.Edges.End].Length, true, false);
                }
            }

            if (ReferenceEquals(borders, BoxModel.EmptyBorders)
                && ReferenceEquals(paddings, BoxModel.EmptyPaddings))
            {
                return new BoxModel(box, new EdgeValues(), margins);
            }
            return new FramedCellLayout(box, new EdgeValues(), (IMutableSideValues<Dalronia.Formatting.Margin>)margins, borders, paddings);
        }

        /// <summary>
        /// Sets the break flag for ComputeLengthRange and ComputeInlineConstraints. Code 2 clears
        /// the negated flag and code 1 sets it, at priority 2 rather than the priority 0 used for
        /// the defaults before the ancestor walk. Other codes change nothing.
        /// </summary>
        internal void ApplyBreakFlag(Geometry.SimpleFuzzy.SimpleBuilder builder, KeyValuePair<AttributeName, AttributeValue> attribute)
        {
            switch (attribute.Value.Type)
            {
                case 2:
                    builder.UpdateNegated(false, 2);
                    break;
                case 1:
                    builder.UpdateNegated(true, 2);
                    break;
            }
        }

        /// <summary>
        /// Code 1 sets the rank to int.MaxValue and an integer sets its own value, both at priority
        /// 2. Other codes change nothing.
        /// </summary>
        internal void ApplyLineLimit(Geometry.SimpleFuzzy.SimpleBuilder builder, KeyValuePair<AttributeName, AttributeValue> attribute)
        {
            switch (attribute.Value.Type)
            {
                case 1:
                    builder.Data.UpdateRank(int.MaxValue, 2);
                    break;
                case IntegerType:
                    builder.Data.UpdateRank(((IntegerAttribute)attribute.Value).Value, 2);
                    break;
            }
        }

        /// <summary>
        /// Writes one length into the chosen points of the range builder. min, optimum and max say
        /// which of the three points are set, and priority says at which level. Code 1 writes
        /// defaultLength itself, so a default of 3 stays 3, while a resolved value of 1.5 gives
        /// 4.5. Any code other than 1 or a length leaves the builder unchanged.
        /// </summary>
        internal void ApplyLengthConstraint(Geometry.SimpleFuzzy.SimpleBuilder builder, KeyValuePair<AttributeName, AttributeValue> attribute, ContentElement element, LayoutBox box, bool min, bool optimum, bool max, int priority, double defaultLength, double referenceLength)
        {
            switch (attribute.Value.Type)
            {
                case 1:
                    builder.Data.Set(defaultLength, min, optimum, max, priority);
                    break;
                case LengthType:
                    {
                        // Lengths are resolved with this resolution flag against the box and
                        // added to the default (a word space's own width). Unreadable values are
                        // reported and leave the builder unchanged.
                        double length = ((LengthAttribute)attribute.Value).GetLength(AttributeKind.Scale, box, 1536);
                        if (!double.IsNaN(length))
                        {
                            builder.Data.Set(defaultLength + length, min, optimum, max, priority);
                            break;
                        }
                        ReportInvalidAttribute(element, attribute);
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds the stretch range of a length at priority 0, then lets the nearest marked
        /// ancestor override it. The minimum is the length, or the length minus the content's
        /// Length when needsResolve is on (3 and 5 give -2). The optimum is the length. The maximum
        /// is the length unless the text is flagged or outlined, in which case it is the
        /// container's content-box extent at the end edge.
        /// </summary>
        internal Geometry.Data ComputeLengthRange(ContentElement element, LayoutBox box, double length)
        {
            var inherit = true;
            Style.Data.UpdateLow(needsResolve ? length - box.Content2.Length : length, 0);
            Style.Data.UpdateMode(length, 0);
            var isFixed = !box.Content2.Layout.IsFlagged && !box.Content2.Layout.HasOutline;
            Style.Data.UpdateHigh(isFixed ? length : box.Container.Offsets.ContentBox.Get(box.Edges.End), 0);
            Style.Data.UpdateRank(int.MaxValue, 0);
            Style.UpdateNegated(true, 0);
            var min = element.Length;
            // Walks up through Parent3 and stops after the first element with Depth bit 256 that
            // carries any of the attributes 870 to 875. Every matching attribute of that element
            // is applied: id 870 to all three points at priority 1, and each of the others to a
            // single point or setting at priority 2.
            for (; inherit && element != null; element = element.Parent3)
            {
                if ((element.Depth & 256) != 0)
                {
                    foreach (KeyValuePair<AttributeName, AttributeValue> attribute in element.Attributes)
                    {
                        switch (attribute.Key.Id)
                        {
                            case 870:
                                ApplyLengthConstraint(Style, attribute, element, box, true, true, true, 1, length, min);
                                inherit = false;
                                break;
                            case 873:
                                ApplyLengthConstraint(Style, attribute, element, box, true, false, false, 2, length, min);
                                inherit = false;
                                break;
                            case 874:
                                ApplyLengthConstraint(Style, attribute, element, box, false, true, false, 2, length, min);
                                inherit = false;
                                break;
                            case 872:
                                ApplyLengthConstraint(Style, attribute, element, box, false, false, true, 2, length, min);
                                inherit = false;
                                break;
                            case 875:
                                ApplyLineLimit(Style, attribute);
                                inherit = false;
                                break;
                            case 871:
                                ApplyBreakFlag(Style, attribute);
                                inherit = false;
                                break;
                        }
                    }
                }
            }
            return Style.Create().Data;
        }

        /// <summary>
        /// Has the same shape as ComputeLengthRange, for ids 432 to 437, with a default of 0. When
        /// no ancestor carries any of them and needsResolve is off, Geometry.Empty is returned
        /// without creating a value. Otherwise the built value is fed back through UpdateFrom and
        /// created again. Like ComputeLengthRange, it relies on PrepareText having created Style.
        /// </summary>
        internal Geometry ComputeInlineConstraints(ContentElement element, LayoutBox box)
        {
            var inherit = true;
            Style.Data.Set(0d, true, true, true, 0);
            if (needsResolve)
            {
                // With needsResolve on, only the minimum is overwritten, with minus the content's
                // Length: a content Length of 5 gives a minimum of -5, while optimum and maximum
                // stay 0.
                Style.Data.Set(-box.Content2.Length, true, false, false, 0);
            }
            Style.Data.UpdateRank(int.MaxValue, 0);
            Style.UpdateNegated(true, 0);
            for (; inherit && element != null; element = element.Parent3)
            {
                if ((element.Depth & 256) != 0)
                {
                    foreach (KeyValuePair<AttributeName, AttributeValue> attribute in element.Attributes)
                    {
                        switch (attribute.Key.Id)
                        {
                            case 432:
                                ApplyLengthConstraint(Style, attribute, element, box, true, true, true, 1, 0, double.NaN);
                                inherit = false;
                                break;
                            case 435:
                                ApplyLengthConstraint(Style, attribute, element, box, true, false, false, 2, 0, double.NaN);
                                inherit = false;
                                break;
                            case 436:
                                ApplyLengthConstraint(Style, attribute, element, box, false, true, false, 2, 0, double.NaN);
                                inherit = false;
                                break;
                            case 434:
                                ApplyLengthConstraint(Style, attribute, element, box, false, false, true, 2, 0, double.NaN);
                                inherit = false;
                                break;
                            case 437:
                                ApplyLineLimit(Style, attribute);
                                inherit = false;
                                break;
                            case 433:
                                ApplyBreakFlag(Style, attribute);
                                inherit = false;
                                break;
                        }
                    }
                }
            }

            if (inherit && !needsResolve)
            {
                return Geometry.Empty;
            }
            // Each glyph takes this spacing on both sides, so it is half the letter spacing.
            Style.UpdateFrom(Style.Create(), 0, 0d, 0.5d);
            return Style.Create();
        }

        /// <summary>
        /// Scratch list for BuildTree. The built element is taken from the end and removed at once,
        /// so the list returns to its earlier length after each list-item part or table cell.
        /// </summary>
        private readonly List<ContentElement> buildBuffer = new List<ContentElement>();

        /// <summary>
        /// At the start of a flow whose source element has a retrieve-marker below it, the content
        /// tree is rebuilt before layout so that Flags can resolve the markers against CurrentPage.
        /// isDirty stays on during the rebuild, which stops citations in the new tree from setting
        /// IsPreliminary. Layout then starts at the children of the rebuilt element.
        /// </summary>
        protected override void LayoutFlow(ContentSource source, Dalronia.Formatting.Layout.LayoutBox tabPage, ContentGroups groups, PositionInfo start, PositionInfo end, PageInstance page)
        {
            if (start.IsStart)
            {
                var element = start.Element.SourceNode as FoElement;
                if ((element.Flags & FoElementFlags.HasRetrieveMarker) != 0)
                {
                    var items = new List<ContentElement>();
                    isDirty = true;
                    BuildTree(element, start.Element.Parent3, items, false);
                    start = new PositionInfo(items[0], start.Groups, (List<ContentElement>)items[0].Children3, true);
                    isDirty = false;
                }
            }
            base.LayoutFlow(source, tabPage, groups, start, end, page);
        }

        /// <summary>
        /// Returns 1 unless Depth bit 64 is set. Absolute-position codes 3 and 2 then give 4 and 3.
        /// Any other absolute-position falls through to float, where codes 3 and 4 are returned
        /// unchanged and everything else gives 1. LayoutBox and Flags treat 3 and 4 alike.
        /// </summary>
        internal int GetAxisOrientation(IXmlNode node)
        {
            if ((node.Depth & 64) == 0)
            {
                return 1;
            }
            switch (Names2.AbsolutePosition.GetEffectiveValue(node).Type)
            {
                case 3:
                    return 4;
                case 2:
                    return 3;
                default:
                    switch (Names2.Float.GetEffectiveValue(node).Type)
                    {
                        case 3:
                            return 3;
                        case 4:
                            return 4;
                        default:
                            return 1;
                    }
            }
        }

        /// <summary>
        /// Picks the ElementFormatter for the element's content kind. Most kinds compute their own
        /// direction with GetLayoutContext, while Ancestor, Cell and Tab boxes reuse the parent's
        /// edges. An element of an unlisted kind, or a null element, gets a Footer box with the
        /// parent's edges at a LineContentPosition, and otherwise throws InvalidOperationException.
        /// </summary>
        public override Dalronia.Formatting.Layout.LayoutBox LayoutBox(ContentElement element, Dalronia.Formatting.Layout.LayoutBox parentBox, ContextState state, ContentPosition position, ContentKind kind)
        {
            if (element != null)
            {
                switch (kind)
                {
                    case ContentKind.Block:
                        return new LayoutBox(this, ElementFormatter.GroupStart, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                    case ContentKind.Ancestor:
                        return new LayoutBox(this, ElementFormatter.ContentBlock, (LayoutBox)parentBox, element, element, parentBox.Edges, state);
                    case ContentKind.Cell:
                        return new LayoutBox(this, ElementFormatter.ContentRow, (LayoutBox)parentBox, element, element, parentBox.Edges, state);
                    case ContentKind.Group:
                        // If the parent has a style node, a new Group element with no source node
                        // is appended to the grandparent's children, unless the grandparent is
                        // closed or of kind Block2, and the group is laid out as GroupFlow.
                        // Without such a parent, a closed group gets GroupEnd and an open one gets
                        // GroupStart.
                        if (element.Parent3.Style.Node != null)
                        {
                            var grandParent = element.Parent3.Parent3;
                            if (grandParent != null && !grandParent.Style.IsClosed && grandParent.Kind != ContentKind.Block2)
                            {
                                grandParent.Children3.Add(new ContentElement(null, this, grandParent, null, ContentKind.Group, new ContentState(null, true, false, false)));
                            }
                            return new LayoutBox(this, ElementFormatter.GroupFlow, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                        }
                        if (element.Style.IsClosed)
                        {
                            return new LayoutBox(this, ElementFormatter.GroupEnd, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                        }
                        return new LayoutBox(this, ElementFormatter.GroupStart, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                    case ContentKind.Block2:
                        return new LayoutBox(this, ElementFormatter.LinkedContent, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                    case ContentKind.Image:
                        if (element.Style.IsClosed)
                        {
                            return new LayoutBox(this, ElementFormatter.Image, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                        }
                        return new LayoutBox(this, ElementFormatter.ImageOverlay, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                    case ContentKind.Tab:
                        return new LayoutBox(this, ElementFormatter.Tab, (LayoutBox)parentBox, element, element, parentBox.Edges, state);
                    case ContentKind.Text:
                        return new LayoutBox(this, ElementFormatter.Text, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                    case ContentKind.Placeholder:
                        return new LayoutBox(this, ElementFormatter.Fragment, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                    case ContentKind.Container:
                        // Footnote bodies (IsSpecial) take the floating container formatter before
                        // the closed check and the axis check, so their absolute-position and
                        // float codes are not consulted here.
                        if (IsSpecial(element))
                        {
                            return new LayoutBox(this, ElementFormatter.ContainerFloating, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                        }
                        if (element.Style.IsClosed)
                        {
                            return new LayoutBox(this, ElementFormatter.ContainerInline, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                        }
                        switch (GetAxisOrientation(element))
                        {
                            case 3:
                            case 4:
                                return new LayoutBox(this, ElementFormatter.ContainerOverlay, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                            default:
                                return new LayoutBox(this, ElementFormatter.ContainerEmbedded, (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                        }
                    case ContentKind.Section:
                        return new LayoutBox(this, new ElementFormatter(true, false, kind), (LayoutBox)parentBox, element, element, GetLayoutContext(element, parentBox.Edges, state), state);
                }
            }
            if (position is LineContentPosition)
            {
                return new LayoutBox(this, ElementFormatter.Footer, (LayoutBox)parentBox, element, element, parentBox.Edges, state);
            }
            throw new InvalidOperationException("Invalid type.");
        }

        /// <summary>
        /// The page's root box has no parent, takes the sequence's root element as content, and
        /// takes its direction from the page master.
        /// </summary>
        protected override Dalronia.Formatting.Layout.LayoutBox CreateBox(ContentGroups groups, ContentPage page)
        {
            return new LayoutBox(this, ElementFormatter.Page, null, groups.Root, groups.Root, page.LayoutContext, null);
        }

        /// <summary>
        /// One box per region source on a page. The content stays the page box's content, the
        /// element is the region, and the direction is the one AddRegion stored.
        /// </summary>
        protected override Dalronia.Formatting.Layout.LayoutBox CreateBoxFor(Dalronia.Formatting.Layout.LayoutBox tabPage, ContentSource source)
        {
            return new LayoutBox(this, ElementFormatter.Section, (LayoutBox)tabPage, tabPage.Content2, source.Element, source.LayoutContext, null);
        }

        /// <summary>
        /// Compared by reference to the static-content name held in Names2, so only nodes whose
        /// name is that same object match.
        /// </summary>
        protected override bool IsStaticContent(ContentElement element)
        {
            return element.SourceNode != null && ReferenceEquals(element.SourceNode.Name, Names2.StaticContent);
        }

        /// <summary>
        /// Only the first bookmark-tree child of the root is used; a missing tree, or one with no
        /// children, leaves the styles untouched. Each child is passed to CreateLayoutNode, which
        /// skips anything that is not a bookmark.
        /// </summary>
        protected override void OnBeginRender(Document2 document, StyleCollection styles)
        {
            IXmlNode bookmarkTree = null;
            foreach (IXmlNode child in rootElement.Children)
            {
                if (child.Name.Id == 77) // bookmark-tree
                {
                    bookmarkTree = child;
                    break;
                }
            }
            if (bookmarkTree == null || bookmarkTree.Children == null)
            {
                return;
            }
            foreach (IXmlNode bookmark in bookmarkTree.Children)
            {
                CreateLayoutNode(document, bookmark, styles);
            }
        }

        /// <summary>
        /// Builds one bookmark node and, recursively, its nested bookmarks. The title is the text
        /// of the last bookmark-title child whose first child is a text node, or empty. A bookmark
        /// without external-destination returns null, and none of its children are built. The node
        /// is added to items, when given, before its own children, which go into node.Items.
        /// </summary>
        protected ContentNode CreateLayoutNode(Document2 document, IXmlNode bookmark, StyleCollection items)
        {
            if (bookmark.Name.Id != 75) // bookmark
            {
                return null;
            }
            string title = string.Empty;
            if (bookmark.Children != null)
            {
                foreach (IXmlNode child in bookmark.Children)
                {
                    if (child.Name.LocalName.Code == 76 && child.Children.Count >= 1 && child.Children[0] is FoText) // bookmark-title
                    {
                        title = ((FoText)child.Children[0]).Text;
                    }
                }
            }

            AttributeValue destinationAttribute = Names2.ExternalDestination.GetEffectiveValue(bookmark);
            if (destinationAttribute == null)
            {
                return null;
            }
            DrawingFactory destination = new Dalronia.Drawing.Markup.Fragments.ImageResource(document.Styles[destinationAttribute.ToString(), this], this);

            // The bookmark is open only when attribute 5102 is present with code 2. The colour
            // passed next is zero in each sRGB component, and the font style is the default.
            bool isOpen = bookmark.Attributes[5102] != null && bookmark.Attributes[5102].Type == 2;
            var node = new ContentNode(title, default(FontStyle2), new ColorValue(SRgbColorSpace.Instance, new double[3]), this, destination, isOpen, document);
            if (items != null)
            {
                items.Items.Add(node);
            }
            if (bookmark.Children != null)
            {
                foreach (IXmlNode child in bookmark.Children)
                {
                    if (child.Name.LocalName.Code == 75) // bookmark
                    {
                        CreateLayoutNode(document, child, node.Items);
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// Sets the log before Prepare, so that BuildTable's empty-table warnings have somewhere to
        /// go while the page sequences are built.
        /// </summary>
        public void FormatWithLog(Log log)
        {
            this.log = log;
            Prepare();
        }

        /// <summary>
        /// Reads the document in four passes over the root's children and the master set:
        /// declarations and the single layout-master-set, then flow maps and simple page masters,
        /// then page-sequence masters, then page sequences. Because simple masters are read in an
        /// earlier pass, a page-sequence-master can reference one declared after it.
        /// </summary>
        public override void Prepare()
        {
            // The root ContentElement has no kind (-1) and stays open; wrappers and page sequences
            // hang below it.
            var root = new ContentElement(rootElement, this, null, new List<ContentElement>(), (ContentKind)(-1), ContentState.Open);

            // media-usage is read once, from the root, and applies to every simple-page-master.
            var mediaUsage = GetMediaUsage(rootElement);

            FoElement masterSet = null;
            foreach (FoElement element in rootElement.Children)
            {
                if (element.Name.Id == 420) // layout-master-set
                {
                    // Only the first layout-master-set is used; later ones are reported and
                    // ignored.
                    if (masterSet != null)
                    {
                        Error(element, "More than one <fo:layout-master-set../> declared");
                    }
                    else
                    {
                        masterSet = element;
                    }
                }

                if (element.Name.Id == 203) // declarations
                {
                    ProcessDeclarations(element);
                }
            }

            // Without a layout-master-set no page can be made, so preparation stops with
            // InvalidDataException after the error is reported.
            if (masterSet == null)
            {
                Error(rootElement, "Child <fo:layout-master-set../> must be declared.");
                throw new System.IO.InvalidDataException("Child <fo:layout-master-set../> must be declared.");
            }

            var masters = new TagMap<Tag, ReferenceList<ContentPage.Reference>>();
            var pageMasters = new TagMap<Tag, ContentPage>();
            var flowMaps = new TagMap<Tag, List<KeyValuePair<List<Tag>, List<Tag>>>>();
            foreach (FoElement master in masterSet.Children)
            {
                switch (master.Name.Id)
                {
                    // A flow map becomes a list of (sources, targets) pairs, one per
                    // flow-assignment, in document order. Only flow-assignment children count. A
                    // specifier without its name attribute is skipped, so a pair may hold empty
                    // lists. The map is stored under its name before its entries are read.
                    case 279: // flow-map
                        {
                            var flowMapName = Names2.FlowMapName.GetEffectiveValue(master);
                            if (flowMapName == null)
                            {
                                ReportIgnoredAttribute(master, Names2.FlowMapName, "Ignore flow map");
                                break;
                            }
                            var flowMapTag = Tags.Intern(flowMapName.ToString());

                            var entries = new List<KeyValuePair<List<Tag>, List<Tag>>>();
                            flowMaps[flowMapTag] = entries;
                            foreach (FoElement entry in master.Children)
                            {
                                if (entry.Name.Id != 278) // flow-assignment
                                {
                                    continue;
                                }

                                var sources = new List<Tag>();
                                var targets = new List<Tag>();
                                foreach (FoElement part in entry.Children)
                                {
                                    switch (part.Name.Id)
                                    {
                                        case 285: // flow-source-list
                                            foreach (FoElement item in part.Children)
                                            {
                                                if (item.Name.Id == 284) // flow-name-specifier
                                                {
                                                    var flowName = Names2.FlowNameReference.GetEffectiveValue(item);
                                                    if (flowName != null)
                                                    {
                                                        sources.Add(Tags.Intern(flowName.ToString()));
                                                    }
                                                }
                                            }
                                            break;

                                        case 286: // flow-target-list
                                            foreach (FoElement item in part.Children)
                                            {
                                                if (item.Name.Id == 646) // region-name-specifier
                                                {
                                                    var regionName = Names2.RegionNameReference.GetEffectiveValue(item);
                                                    if (regionName != null)
                                                    {
                                                        targets.Add(Tags.Intern(regionName.ToString()));
                                                    }
                                                }
                                            }
                                            break;
                                    }
                                }
                                entries.Add(new KeyValuePair<List<Tag>, List<Tag>>(sources, targets));
                            }
                            break;
                        }

                    case 700: // simple-page-master
                        {
                            Tag masterName;
                            if (!TryGetMasterName(master, masters, out masterName))
                            {
                                break;
                            }

                            // The master's own writing-mode and reference-orientation are taken
                            // relative to the default context. This context then sizes the page
                            // and places the regions other than the body.
                            var layoutContext = GetLayoutContext(master, LayoutContext.Default, null);

                            var pageSize = GetPageSize(master, mediaUsage, layoutContext);

                            var pageMargins = GetPageMargins(master, pageSize);

                            var page = new ContentPage(pageSize, pageMargins);

                            // Before, after, start and end regions go on the physical edge that
                            // the master's context gives for that direction, so under a rotated or
                            // vertical context region-before need not be at the top. Other
                            // children are ignored.
                            foreach (FoElement region in master.Children)
                            {
                                switch (region.Name.Id)
                                {
                                    case 642: // region-body
                                        AddRegion(page, region, Edges.Fill, "xsl-region-body");
                                        break;
                                    case 641: // region-before
                                        AddRegion(page, region, Sides.ToEdge(layoutContext.Before), "xsl-region-before");
                                        break;
                                    case 640: // region-after
                                        AddRegion(page, region, Sides.ToEdge(layoutContext.After), "xsl-region-after");
                                        break;
                                    case 647: // region-start
                                        AddRegion(page, region, Sides.ToEdge(layoutContext.Start), "xsl-region-start");
                                        break;
                                    case 643: // region-end
                                        AddRegion(page, region, Sides.ToEdge(layoutContext.End), "xsl-region-end");
                                        break;
                                }
                            }

                            // Runs after all regions are in, since the corners can only be settled
                            // once both the top or bottom regions and the side regions are known.
                            AdjustCornerRegions(page.Regions);

                            pageMasters.Add(masterName, page);

                            // A simple master is also stored as a one-reference sequence, so a
                            // page-sequence can name it directly, just as it names a
                            // page-sequence-master.
                            var reference = new ContentPage.Reference(page);

                            var sequence = new ReferenceList<ContentPage.Reference>(0, reference);
                            masters.Add(masterName, sequence);
                            break;
                        }
                }
            }

            foreach (FoElement master in masterSet.Children)
            {
                Tag sequenceName;
                // Only page-sequence-masters with a usable name that is not yet taken are read
                // here. The simple masters added in the previous pass are already in masters, so
                // names may not clash with them.
                if (master.Name.Id != 593 || !TryGetMasterName(master, masters, out sequenceName)) // page-sequence-master
                {
                    continue;
                }

                // Each reference child appends a range to this list: a single reference repeats
                // once, and a repeatable reference repeats GetMaximumRepeats times.
                var sequence = new ReferenceList<ContentPage.Reference>(0, int.MaxValue);

                foreach (FoElement reference in master.Children)
                {
                    ContentPage page;
                    switch (reference.Name.Id)
                    {
                        case 701: // single-page-master-reference
                            if (TryGetMasterReference(reference, pageMasters, out page))
                            {
                                sequence.AddRange(1, new ContentPage.Reference(page));
                            }
                            break;

                        case 653: // repeatable-page-master-reference
                            if (TryGetMasterReference(reference, pageMasters, out page))
                            {
                                sequence.AddRange(GetMaximumRepeats(reference), new ContentPage.Reference(page));
                            }
                            break;

                        case 652: // repeatable-page-master-alternatives
                            // All valid conditional-page-master-reference children go into one
                            // Reference, with their conditions, in document order. If none is
                            // valid, the alternatives element is reported and adds no range.
                            var alternatives = new ContentPage.Reference();
                            var count = 0;
                            foreach (FoElement alternative in reference.Children)
                            {
                                if (alternative.Name.Id == 183 && TryGetMasterReference(alternative, pageMasters, out page)) // conditional-page-master-reference
                                {
                                    bool? isBlank, isOdd, isEven, isFirst, isLast, isRest;
                                    GetPageConditions(alternative, out isBlank, out isOdd, out isEven, out isFirst, out isLast, out isRest);
                                    alternatives.Add(isFirst, isLast, isOdd, isRest, isEven, isBlank, page);
                                    count++;
                                }
                            }

                            if (count == 0)
                            {
                                ReportIgnoredReference(reference, Names2.ConditionalPageMasterReference, "Ignore master-reference element");
                            }
                            else
                            {
                                sequence.AddRange(GetMaximumRepeats(reference), alternatives);
                            }
                            break;
                    }
                }

                masters.Add(sequenceName, sequence);
            }

            // Page sequences are formatted in document order, whether they sit directly under the
            // root or inside a page-sequence-wrapper, whose own ContentElement then becomes their
            // parent. Other root children are skipped.
            foreach (FoElement element in rootElement.Children)
            {
                switch (element.Name.Id)
                {
                    case 594: // page-sequence-wrapper
                        var wrapper = new ContentElement(element, this, root, new List<ContentElement>(), (ContentKind)(-1), ContentState.Open);
                        foreach (FoElement sequence in element.Children)
                        {
                            if (sequence.Name.Id == 592) // page-sequence
                            {
                                FormatPageSequence(sequence, wrapper, masters, flowMaps);
                            }
                        }
                        break;

                    case 592: // page-sequence
                        FormatPageSequence(element, root, masters, flowMaps);
                        break;
                }
            }
        }

        /// <summary>
        /// Records the last region found on each physical edge. The top and bottom regions then
        /// settle their corners with the left and right ones. Regions on an edge that is not one of
        /// the four sides, such as the body, are not considered.
        /// </summary>
        private void AdjustCornerRegions(TagMap<Tag, ContentSource> regions)
        {
            ContentSource right = null;
            ContentSource bottom = null;
            ContentSource left = null;
            ContentSource top = null;

            foreach (var region in regions.Values)
            {
                switch (region.Edge)
                {
                    case Edges.Top:
                        top = region;
                        break;
                    case Edges.Right:
                        right = region;
                        break;
                    case Edges.Bottom:
                        bottom = region;
                        break;
                    case Edges.Left:
                        left = region;
                        break;
                }
            }

            AdjustRegionExtents(top, left, right);
            AdjustRegionExtents(bottom, left, right);
        }

        /// <summary>
        /// When the region's precedence has code 2, each side region's extent on the region's edge
        /// is reduced by the region's extent on the opposite side. Otherwise the region's own
        /// extents on the side regions' edges are reduced by those regions' opposite-side extents.
        /// For example, in the first case a top region whose bottom extent is -36 raises a left
        /// region's top extent by 36.
        /// </summary>
        private void AdjustRegionExtents(ContentSource region, ContentSource first, ContentSource second)
        {
            if (region == null)
            {
                return;
            }

            if (Names2.Precedence.GetEffectiveValue(region.Element).Type == 2)
            {
                if (first != null)
                {
                    var extents = first.Extents;
                    var side = Sides.FromEdge(region.Edge);
                    extents[side] = extents[side] - region.Extents[Sides.Opposite(Sides.FromEdge(region.Edge))];
                }
                if (second != null)
                {
                    var extents = second.Extents;
                    var side = Sides.FromEdge(region.Edge);
                    extents[side] = extents[side] - region.Extents[Sides.Opposite(Sides.FromEdge(region.Edge))];
                }
            }
            else
            {
                if (first != null)
                {
                    var extents = region.Extents;
                    var side = Sides.FromEdge(first.Edge);
                    extents[side] = extents[side] - first.Extents[Sides.Opposite(Sides.FromEdge(first.Edge))];
                }
                if (second != null)
                {
                    var extents = region.Extents;
                    var side = Sides.FromEdge(second.Edge);
                    extents[side] = extents[side] - second.Extents[Sides.Opposite(Sides.FromEdge(second.Edge))];
                }
            }
        }

        /// <summary>
        /// Sends each declarations child, by element id, to one of three readers; children with any
        /// other id are ignored.
        /// </summary>
        private void ProcessDeclarations(FoElement declarations)
        {
            foreach (IXmlNode child in declarations.Children)
            {
                switch (child.Name.Id)
                {
                    case 1629:
                        ReadDocumentInfo(child);
                        break;
                    case 953:
                        ReadNamedValue(child);
                        break;
                    case 6115:
                        ReadPageSequenceInfo(child);
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the value of attribute 5071 under the trimmed value of attribute 954. A missing
        /// value, or one that Utils.IsValidName rejects, is skipped. A later entry with the same
        /// key replaces the earlier one.
        /// </summary>
        private void ReadNamedValue(IXmlNode node)
        {
            var value = node.Attributes[5071];
            if (value == null)
            {
                return;
            }

            var text = value.ToString();
            if (!Utils.IsValidName(text))
            {
                return;
            }

            if (NamedValues == null)
            {
                NamedValues = new Dictionary<string, string>();
            }

            NamedValues[node.Attributes[954].ToString().Trim()] = text;
        }

        /// <summary>
        /// Copies string values of attribute 5866 into the renderer's metadata. Four element ids
        /// set Title, Author, Subject and Keywords, and a later element with the same id overwrites
        /// the earlier one. Id 1227 adds a custom pair keyed by attribute 3537. Metadata and its
        /// Custom dictionary are created the first time a value is stored, and values of any other
        /// type are ignored.
        /// </summary>
        private void ReadDocumentInfo(IXmlNode node)
        {
            foreach (var child in node.Children)
            {
                switch (child.Name.Id)
                {
                    case 5592:
                        {
                            var value = child.Attributes[5866];
                            if (value != null && value.Type == StringType)
                            {
                                if (Renderer.Factory.Metadata == null)
                                {
                                    Renderer.Factory.Metadata = new DocumentInfo();
                                }
                                Renderer.Factory.Metadata.Title = ((StringAttribute)value).Value;
                            }
                            break;
                        }

                    case 293:
                        {
                            var value = child.Attributes[5866];
                            if (value != null && value.Type == StringType)
                            {
                                if (Renderer.Factory.Metadata == null)
                                {
                                    Renderer.Factory.Metadata = new DocumentInfo();
                                }
                                Renderer.Factory.Metadata.Author = ((StringAttribute)value).Value;
                            }
                            break;
                        }

                    case 5226:
                        {
                            var value = child.Attributes[5866];
                            if (value != null && value.Type == StringType)
                            {
                                if (Renderer.Factory.Metadata == null)
                                {
                                    Renderer.Factory.Metadata = new DocumentInfo();
                                }
                                Renderer.Factory.Metadata.Subject = ((StringAttribute)value).Value;
                            }
                            break;
                        }

                    case 2885:
                        {
                            var value = child.Attributes[5866];
                            if (value != null && value.Type == StringType)
                            {
                                if (Renderer.Factory.Metadata == null)
                                {
                                    Renderer.Factory.Metadata = new DocumentInfo();
                                }
                                Renderer.Factory.Metadata.Keywords = ((StringAttribute)value).Value;
                            }
                            break;
                        }
                    case 1227:
                        {
                            var value = child.Attributes[5866];
                            var key = child.Attributes[3537];
                            if (key != null
                                && key.Type == StringType
                                && value != null
                                && value.Type == StringType)
                            {
                                if (Renderer.Factory.Metadata == null)
                                {
                                    Renderer.Factory.Metadata = new DocumentInfo();
                                }
                                if (Renderer.Factory.Metadata.Custom == null)
                                {
                                    Renderer.Factory.Metadata.Custom = new Dictionary<string, string>();
                                }
                                // Dictionary.Add throws ArgumentException when a custom key
                                // repeats.
                                Renderer.Factory.Metadata.Custom.Add(((StringAttribute)key).Value, ((StringAttribute)value).Value);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Reads the integer id, the name from attribute 3021, and a flag that is true for code 1
        /// of attribute 4861, then adds them to PageSequenceNames and PageSequenceFlags.
        /// </summary>
        private void ReadPageSequenceInfo(IXmlNode node)
        {
            var id = ((IntegerAttribute)node.Attributes[6114]).Value;
            var name = node.Attributes[3021].ToString();
            var flag = node.Attributes[4861].Type == 1;

            PageSequenceNames.Add(id, name);
            PageSequenceFlags.Add(id, flag);
        }

        /// <summary>
        /// Fills a TableContent from a list-block or a table. A list-block becomes one body part,
        /// with one row per list-item. A table adds its header and body sections in document order
        /// and its footer last, wherever the footer appears, and records table-column modes for
        /// BuildTableRow.
        /// </summary>
        protected override void BuildTable(ContentElement element, TableContent table)
        {
            if (element.SourceNode.Name.LocalName.Code == 454) // list-block
            {
                table.SwitchPart(Alignment2.Body);
                foreach (var child in element.SourceNode.Children)
                {
                    if (child.Name.LocalName.Code == 455) // list-item
                    {
                        BuildListItem(child, element, table);
                    }
                }
                table.Flush();
                return;
            }

            IXmlNode footer = null;

            var omitHeader = element.SourceNode.Attributes[Names2.TableOmitHeaderAtBreak];
            var omitFooter = element.SourceNode.Attributes[Names2.TableOmitFooterAtBreak];

            var headerAlignment = Alignment2.Head;

            var footerAlignment = Alignment2.Foot;

            // An omit attribute with code 2 makes the header or footer be built into the body part
            // instead of the head or foot part.
            if (omitHeader != null && omitHeader.Type == 2)
            {
                headerAlignment = Alignment2.Body;
            }

            if (omitFooter != null && omitFooter.Type == 2)
            {
                footerAlignment = Alignment2.Body;
            }

            // A new map for each table. The column index counts every table-column, whether or not
            // it has the mode attribute.
            columnModes = new Dictionary<int, int>();

            var columnIndex = 0;
            foreach (var child in element.SourceNode.Children)
            {
                switch (child.Name.LocalName.Code)
                {
                    case 782: // table-body
                        BuildTableSection(child, element, table, Alignment2.Body);
                        break;
                    case 786: // table-footer
                        footer = child;
                        break;
                    case 787: // table-header
                        BuildTableSection(child, element, table, headerAlignment);
                        break;
                    case 785: // table-column
                        if (child.Attributes[5935] != null)
                        {
                            columnModes.Add(columnIndex, child.Attributes[5935].Type);
                        }
                        columnIndex++;
                        break;
                }
            }
            // The footer is added only after all other children, and only the last table-footer
            // seen is built.
            if (footer != null)
            {
                BuildTableSection(footer, element, table, footerAlignment);
            }

            table.Flush();

            if (table.RowCount == 0 && log != null)
            {
                log.Warning(LogLevel.Element2, string.Format("No rows in fo:table({0}:{1}). See http://www.w3.org/TR/xsl/#fo_table", element.LineNumber, element.LinePosition), null);
            }
        }

        /// <summary>
        /// A list-item becomes one row of two 1x1 cells, label then body. Only the last label child
        /// and the last body child count, and an item missing either one is skipped before any row
        /// is begun.
        /// </summary>
        private void BuildListItem(IXmlNode item, ContentElement parent, TableContent table)
        {
            var itemElement = new ContentElement(item, this, parent, null, (ContentKind)(-1), ContentState.Open);

            IXmlNode label = null;
            IXmlNode body = null;
            foreach (var child in item.Children)
            {
                switch (child.Name.LocalName.Code)
                {
                    case 457: // list-item-label
                        label = child;
                        break;
                    case 456: // list-item-body
                        body = child;
                        break;
                }
            }

            if (label == null || body == null)
            {
                return;
            }

            table.BeginRow(item);

            BuildTree(label, itemElement, buildBuffer, false);
            var labelElement = buildBuffer[buildBuffer.Count - 1];
            buildBuffer.RemoveAt(buildBuffer.Count - 1);
            table.AddCell(labelElement, 1, 1);

            BuildTree(body, itemElement, buildBuffer, false);
            var bodyElement = buildBuffer[buildBuffer.Count - 1];
            buildBuffer.RemoveAt(buildBuffer.Count - 1);
            table.AddCell(bodyElement, 1, 1);
        }

        /// <summary>
        /// Adds a header, body or footer to the current part. table-row children are built by
        /// BuildTableRow, while loose table-cells are grouped into rows here. A new row starts at
        /// the first cell after a table-row, at a cell with starts-row code 2, and after a cell
        /// with ends-row code 2.
        /// </summary>
        private void BuildTableSection(IXmlNode section, ContentElement parent, TableContent table, Alignment2 alignment)
        {
            var sectionElement = new ContentElement(section, this, parent, null, (ContentKind)(-1), ContentState.Open);

            table.SwitchPart(alignment);
            var newRow = true;
            foreach (var child in section.Children)
            {
                if (IsTableRow(child))
                {
                    newRow = true;
                    table.BeginRow(child);
                    BuildTableRow(child, sectionElement, table);
                }
                else if (IsTableCell(child))
                {
                    var startsRow = child.Attributes[Names2.StartsRow].Type == 2;
                    if (startsRow)
                    {
                        table.BeginRow(null);
                    }
                    else if (newRow)
                    {
                        table.BeginRow(null);
                    }
                    newRow = false;

                    // Spans are rounded, and any NaN value or value below 1 becomes 1, so 2.6
                    // spans 3 and 0 spans 1. A positive column-number moves the table's current
                    // column to its zero-based position, so column-number 3 gives CurrentColumn 2.
                    var rowSpan = Math.Round(((LengthAttribute)child.Attributes[Names2.NumberRowsSpanned]).GetLength(AttributeKind.None, null, null));
                    var columnSpan = Math.Round(((LengthAttribute)child.Attributes[Names2.NumberColumnsSpanned]).GetLength(AttributeKind.None, null, null));
                    if (double.IsNaN(rowSpan) || rowSpan < 1)
                    {
                        rowSpan = 1;
                    }
                    if (double.IsNaN(columnSpan) || columnSpan < 1)
                    {
                        columnSpan = 1;
                    }
                    var columnNumber = child.Attributes[Names2.ColumnNumber];
                    if (columnNumber != null)
                    {
                        var number = Math.Round(((LengthAttribute)columnNumber).GetLength(AttributeKind.None, null, null));
                        if (!double.IsNaN(number) && number > 0)
                        {
                            table.CurrentColumn = (int)number - 1;
                        }
                    }

                    BuildTree(child, sectionElement, buildBuffer, false);
                    var cellElement = buildBuffer[buildBuffer.Count - 1];
                    buildBuffer.RemoveAt(buildBuffer.Count - 1);

                    table.AddCell(cellElement, (int)rowSpan, (int)columnSpan);

                    var endsRow = child.Attributes[Names2.EndsRow].Type == 2;
                    if (endsRow)
                    {
                        newRow = true;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the cells of one table-row, with the same span and column-number handling as loose
        /// cells. The local column counter drives the lookup in columnModes. It moves by each
        /// cell's column span from the start of the row and is not moved by column-number, so spans
        /// of 2 then 1 look up columns 0 and 2.
        /// </summary>
        private void BuildTableRow(IXmlNode row, ContentElement parent, TableContent table)
        {
            var column = 0;

            var rowElement = new ContentElement(row, this, parent, null, (ContentKind)(-1), ContentState.Open);

            foreach (var child in row.Children)
            {
                if (IsTableCell(child))
                {
                    var rowSpan = Math.Round(((LengthAttribute)child.Attributes[Names2.NumberRowsSpanned]).GetLength(AttributeKind.None, null, null));
                    var columnSpan = Math.Round(((LengthAttribute)child.Attributes[Names2.NumberColumnsSpanned]).GetLength(AttributeKind.None, null, null));
                    if (double.IsNaN(rowSpan) || rowSpan < 1)
                    {
                        rowSpan = 1;
                    }
                    if (double.IsNaN(columnSpan) || columnSpan < 1)
                    {
                        columnSpan = 1;
                    }
                    var columnNumber = child.Attributes[Names2.ColumnNumber];
                    if (columnNumber != null)
                    {
                        var number = Math.Round(((LengthAttribute)columnNumber).GetLength(AttributeKind.None, null, null));
                        if (!double.IsNaN(number) && number > 0)
                        {
                            table.CurrentColumn = (int)number - 1;
                        }
                    }

                    // columnModes is saved and restored around BuildTree, so whatever building the
                    // cell's content does to the field, this row keeps reading its own table's
                    // map.
                    var savedModes = columnModes;
                    BuildTree(child, rowElement, buildBuffer, false);
                    columnModes = savedModes;
                    var cellElement = buildBuffer[buildBuffer.Count - 1];
                    buildBuffer.RemoveAt(buildBuffer.Count - 1);
                    var columnsSpanned = (int)columnSpan;
                    // For a column with a recorded mode, code 3 adds the cell with its children
                    // cleared only if it had children, and code 2 adds it with its children
                    // cleared. Any other mode adds no cell.
                    if (columnModes.Count != 0 && columnModes.ContainsKey(column))
                    {
                        switch (columnModes[column])
                        {
                            case 3:
                                if (cellElement.Children3 != null)
                                {
                                    cellElement.Children3 = null;
                                    table.AddCell(cellElement, (int)rowSpan, (int)columnSpan);
                                }
                                break;
                            case 2:
                                cellElement.Children3 = null;
                                table.AddCell(cellElement, (int)rowSpan, (int)columnSpan);
                                break;
                        }
                    }
                    else
                    {
                        table.AddCell(cellElement, (int)rowSpan, columnsSpanned);
                    }

                    if (columnSpan > 1)
                    {
                        column += (int)columnSpan;
                    }
                    else
                    {
                        column++;
                    }
                }
            }
        }

        private static bool IsTableRow(IXmlNode node)
        {
            return node.Name.LocalName.Code == 791; // table-row
        }

        private static bool IsTableCell(IXmlNode node)
        {
            return node.Name.LocalName.Code == 784; // table-cell
        }

        /// <summary>
        /// Runs in only one pass: while resolving, only during the preliminary pass, and otherwise
        /// only outside it. An integer initial-page-number from 1 to 9999 sets the offset to that
        /// number minus the pages already made, so 1 after 5 pages gives -4. Code 3 adds 1 to the
        /// offset when the page count is even, and code 2 when it is odd.
        /// </summary>
        protected override void OnBeginSection(ContentGroups groups)
        {
            if (IsResolving ? !IsPreliminary : IsPreliminary)
            {
                return;
            }

            var initialPageNumber = Names2.InitialPageNumber.GetEffectiveValue(groups.Element);
            switch (initialPageNumber.Type)
            {
                case IntegerType:
                    {
                        var number = ((IntegerAttribute)initialPageNumber).Value;
                        if (number > 0 && number < 10000)
                        {
                            groups.Numbering.Offset = number - Pages.Count;
                        }
                    }
                    return;
                case 3:
                    if (Pages.Count % 2 != 0)
                    {
                        return;
                    }
                    groups.Numbering.Offset += 1;
                    return;
                case 2:
                    if (Pages.Count % 2 != 1)
                    {
                        return;
                    }
                    groups.Numbering.Offset += 1;
                    return;
            }
        }

        /// <summary>
        /// Builds the page-number style from the sequence's format and grouping attributes. The
        /// format is split into a prefix (the leading run of non-alphanumeric characters), a token
        /// (the alphanumeric run after it) and a suffix (everything after that). So '(i).' gives
        /// '(', 'i' and ').'. With no alphanumeric run, the token becomes '1'.
        /// </summary>
        private Dalronia.Publisher.PageNumber.NumberStyle CreateNumberGenerator(IXmlNode sequence)
        {
            string format = "1";

            string groupingSeparator = "";
            int groupingSize = 0;

            foreach (KeyValuePair<AttributeName, AttributeValue> attribute in sequence.Attributes)
            {
                switch (attribute.Key.Id)
                {
                    case 311:
                        format = attribute.Key.GetEffectiveValue(sequence, attribute.Value).ToString();
                        break;
                    case 328: // grouping-separator
                        groupingSeparator = attribute.Key.GetEffectiveValue(sequence, attribute.Value).ToString();
                        break;
                    case 329: // grouping-size
                        groupingSize = ((IntegerAttribute)attribute.Key.GetEffectiveValue(sequence, attribute.Value)).Value;
                        break;
                    case 438: // letter-value
                        _ = attribute.Key.GetEffectiveValue(sequence, attribute.Value).Type;
                        break;
                }
            }

            string prefix = string.Empty;
            string suffix = string.Empty;

            // An empty format also takes this path and ends with the token '1', so format[0] below
            // has a character to read.
            if (format != "1")
            {
                var start = 0;
                while (start < format.Length && !char.IsLetterOrDigit(format[start]))
                {
                    start = start + 1;
                }
                var end = start;
                while (end < format.Length && char.IsLetterOrDigit(format[end]))
                {
                    end = end + 1;
                }
                if (start > 0)
                {
                    prefix = format.Substring(0, start);
                }
                if (end < format.Length)
                {
                    suffix = format.Substring(end);
                }
                if (end == start)
                {
                    format = "1";
                }
                else
                {
                    format = format.Substring(start, end - start);
                }
            }

            // A token of '1' with optional leading zeros gives a decimal style padded to the
            // token's length, with the grouping settings, so '001' pads to 3. 'I' or 'i' alone
            // gives upper- or lower-case roman. Anything else, such as '10' or 'A', falls back to
            // plain decimal with the same prefix and suffix but no grouping.
            switch (format[0])
            {
                case '1':
                case '0':
                    if (format.TrimStart(new char[] { '0' }) == "1")
                    {
                        return new Dalronia.Publisher.PageNumber.DecimalStyle(1, prefix, suffix, groupingSize, groupingSeparator, format.Length);
                    }
                    break;
                case 'I':
                    if (format.Length == 1)
                    {
                        return new Dalronia.Publisher.PageNumber.RomanStyle(1, prefix, suffix, true);
                    }
                    break;
                case 'i':
                    if (format.Length == 1)
                    {
                        return new Dalronia.Publisher.PageNumber.RomanStyle(1, prefix, suffix, false);
                    }
                    break;
            }

            return new Dalronia.Publisher.PageNumber.DecimalStyle(1, prefix, suffix);
        }

        /// <summary>
        /// Turns one page-sequence into a ContentGroups with its master references, numbering and
        /// flows. The master-reference may name a simple master or a sequence master, since both
        /// are in masters. A known flow-map gives the sequence its own copies of the pages, with
        /// the flows re-targeted. Flow children are built and regrouped by span, static-content
        /// children are built as they are, and each built child with a valid flow-name is then
        /// added to the groups.
        /// </summary>
        protected void FormatPageSequence(FoElement sequence, ContentElement parent, TagMap<Tag, ReferenceList<ContentPage.Reference>> masters, TagMap<Tag, List<KeyValuePair<List<Tag>, List<Tag>>>> flowMaps)
        {
            Tag masterName;
            if (!TryGetMasterReference(sequence, out masterName))
            {
                return;
            }

            ReferenceList<ContentPage.Reference> references;
            if (!masters.TryGetValue(masterName, out references))
            {
                ReportInvalidAttribute(sequence, Names2.MasterReference, "Reference to undeclared page-sequence-master.", "Ignore element");
                return;
            }

            // An unknown flow-map name leaves the references as they were, and nothing is
            // reported.
            var flowMapName = Names2.FlowMapReference.GetEffectiveValue(sequence);
            if (flowMapName != null)
            {
                var flowMapTag = Tags.Intern(flowMapName.ToString());
                List<KeyValuePair<List<Tag>, List<Tag>>> flowMap;
                if (flowMaps.TryGetValue(flowMapTag, out flowMap))
                {
                    // Each distinct page is cloned once, keyed by the original. Its flows are
                    // replaced by one FlowMarker for each pair of source flow and target region
                    // where that region exists on the page. Every reference gets a copy whose
                    // entries point at the cloned pages, and the ranges are rebuilt with the same
                    // counts.
                    var mappedReferences = new ReferenceList<ContentPage.Reference>(references.Minimum, references.Maximum);
                    var referenceCopies = new TagMap<ContentPage.Reference, ContentPage.Reference>();
                    var pageCopies = new TagMap<ContentPage, ContentPage>();
                    foreach (var reference in references.Items)
                    {
                        var referenceCopy = new ContentPage.Reference();
                        foreach (var entry in reference.Entries)
                        {
                            ContentPage pageCopy;
                            if (!pageCopies.TryGetValue(entry.Page, out pageCopy))
                            {
                                pageCopy = entry.Page.Clone();
                                pageCopy.Flows.Clear();
                                foreach (var mapping in flowMap)
                                {
                                    foreach (var regionName in mapping.Value)
                                    {
                                        ContentSource region;
                                        if (pageCopy.Regions.TryGetValue(regionName, out region))
                                        {
                                            foreach (var flowName in mapping.Key)
                                            {
                                                pageCopy.Flows.Add(new FlowMarker(flowName, region));
                                            }
                                        }
                                    }
                                }
                                pageCopies.Add(entry.Page, pageCopy);
                            }

                            var entryCopy = new ContentPage.Reference.Entry(entry);
                            entryCopy.Page = pageCopy;
                            referenceCopy.Entries.Add(entryCopy);
                        }
                        referenceCopies.Add(reference, referenceCopy);
                    }
                    foreach (var range in references.Ranges)
                    {
                        mappedReferences.AddRange(range.Count, referenceCopies[range.value]);
                    }
                    references = mappedReferences;
                }
            }

            var children = new List<ContentElement>();
            var sequenceElement = new ContentElement(sequence, this, parent, children, (ContentKind)(-1), ContentState.Open);

            var groups = new ContentGroups(this, sequenceElement, references);

            groups.Numbering = CreateNumberGenerator(sequenceElement);

            sections.Add(groups);

            foreach (FoElement child in sequence.Children)
            {
                switch (child.Name.Id)
                {
                    case 277: // flow
                        BuildTree(child, sequenceElement, children, false);

                        var flow = children[children.Count - 1];

                        var blocks = flow.Children3 as List<ContentElement>;
                        if (blocks != null)
                        {
                            var spanning = false;
                            var spanGroups = new List<ContentElement>();
                            var start = 0;
                            // Splits the flow's blocks into groups wherever span changes. Code 2
                            // opens a spanning run, code 1 ends one, and other codes change
                            // nothing; the extra pass at blocks.Count closes the last group.
                            // Blocks A, B, C and D with span codes 1, 2, 2 and 1 become [A], [B,
                            // C] and [D]. An empty flow still yields one empty Block group.
                            for (var index = 0; index <= blocks.Count; index++)
                            {
                                var split = false;
                                if (index == blocks.Count)
                                {
                                    split = true;
                                }
                                else
                                {
                                    switch (Names2.Span.GetEffectiveValue(blocks[index]).Type)
                                    {
                                        case 2:
                                            split = !spanning && index > start;
                                            spanning = true;
                                            break;
                                        case 1:
                                            split = spanning && index > start;
                                            spanning = false;
                                            break;
                                    }
                                }
                                if (split)
                                {
                                    var block = new ContentElement(null, this, flow, blocks.GetRange(start, index - start), ContentKind.Block, ContentState.Open);
                                    spanGroups.Add(block);
                                    start = index;
                                }
                            }
                            blocks.Clear();
                            blocks.AddRange(spanGroups);
                        }
                        break;

                    case 748: // static-content
                        BuildTree(child, sequenceElement, children, false);
                        break;
                }
            }

            // Static-content children are in this list too, so they are registered by flow-name
            // just as flows are. A child without a usable flow-name is left out of the groups.
            var flowNames = new Set<Tag>();
            foreach (var flow in children)
            {
                Tag flowName;
                if (TryGetFlowName(flow.SourceNode, flowNames, out flowName))
                {
                    groups.AddFlow(flow, flowName);
                }
            }
        }

        /// <summary>
        /// Makes columns for a region whose column-count is above 1, unless the next element spans;
        /// for a span group with no source node, the span of its first block decides. Each column
        /// is (width - (count - 1) * gap) / count wide and starts at index * (columnWidth + gap).
        /// So a width of 500 with 3 columns and a gap of 10 gives columns 160 wide at 0, 170 and
        /// 340. Every other case goes to the base class.
        /// </summary>
        public override List<Dalronia.Formatting.Layout.LayoutBox.Column> GetLineBreaks(Dalronia.Formatting.Layout.LayoutBox box, PositionInfo position)
        {
            if (position.Children.Count > 0)
            {
                var element = position.Children[position.Index];
                if (element != null && element.Children3 != null && element.Children3.Count > 0)
                {
                    if (Names2.Span.GetEffectiveValue(element.SourceNode == null ? ((List<ContentElement>)element.Children3)[0] : element).Type != 2)
                    {
                        var region = box.Parent.RenderContextOwner.Source.Element;
                        var columnCount = 1;
                        var attribute = Names2.ColumnCount.GetEffectiveValue(region);
                        if (attribute != null && attribute.Type == IntegerType)
                        {
                            // A column-count below 1 counts as 1, which means no columns are made
                            // here.
                            columnCount = Math.Max(1, ((IntegerAttribute)attribute).Value);
                        }
                        if (columnCount > 1)
                        {
                            attribute = Names2.ColumnGap.GetEffectiveValue(region);

                            // The width is the parent box's content extent at the end edge, which
                            // is also GetLength's reference value for column-gap.
                            var width = box.Parent.Offsets.content.Get(box.Edges.End);
                            var gap = ((LengthAttribute)attribute).GetLength(AttributeKind.Scale, null, width);
                            // The negated test also catches NaN, so an unreadable or negative
                            // column-gap becomes 12.
                            if (!(gap >= 0))
                            {
                                gap = 12;
                            }

                            var columnWidth = (width - (columnCount - 1) * gap) / columnCount;

                            var columns = new List<Dalronia.Formatting.Layout.LayoutBox.Column>();
                            for (int i = 0; i < columnCount; i++)
                            {
                                columns.Add(new Dalronia.Formatting.Layout.LayoutBox.Column(i * (columnWidth + gap), columnWidth));
                            }
                            return columns;
                        }
                    }
                }
            }
            return base.GetLineBreaks(box, position);
        }

        /// <summary>
        /// A text element is absorbed when its direction mode has code 1, or when it is whitespace
        /// text whose alignment variant has code 5 and whose direction mode has code 3. All other
        /// elements are kept.
        /// </summary>
        protected override bool TryAbsorb(ContentElement element, bool force)
        {
            if (element.Kind == ContentKind.Text)
            {
                var text = element.SourceNode as FoText;
                var direction = Names2.DirectionMode.GetEffectiveValue(element);
                if ((text != null && text.IsWhiteSpace && Names2.AlignmentVariant.GetEffectiveValue(element).Type == 5 && direction.Type == 3) || direction.Type == 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Classifies each FO node by its content kind, whether it is a leaf, whether its state is
        /// open, closed or skipped, and whether it is transparent or deferred. Some cases also
        /// rewrite the node's children (characters, leaders, page numbers) or mark its ancestors.
        /// Unknown elements, and a character without text, end up as transparent closed leaves with
        /// no kind.
        /// </summary>
        protected override void Flags(IXmlNode node, ContentElement parent, bool allowClosed, out bool isLeaf, out ContentState state, out ContentKind kind, out bool isTransparent, out bool isDeferred, out bool isFloating)
        {
            isTransparent = isDeferred = isFloating = false;
            switch (node.Name.LocalName.Code)
            {
                // Code 1 is the text node, as in the wrapper case below, which casts such a child
                // to FoText.
                case 1:
                    kind = ContentKind.Text;
                    isLeaf = true;
                    state = ContentState.Closed;
                    return;
                case 58: // basic-link
                case 64: // bidi-override
                case 377: // inline
                    kind = ContentKind.Group;
                    isLeaf = true;
                    state = ContentState.Closed;
                    return;
                case 378: // inline-container
                    kind = ContentKind.Container;
                    isLeaf = false;
                    state = ContentState.Closed;
                    return;
                case 67: // block
                    kind = ContentKind.Group;
                    isLeaf = false;
                    state = ContentState.Open;
                    return;
                case 68: // block-container
                    kind = ContentKind.Container;
                    isLeaf = false;
                    state = ContentState.Open;
                    return;
                case 142: // change-bar-begin
                case 145: // change-bar-end
                    kind = ContentKind.Group;
                    isLeaf = false;
                    state = ContentState.Skipped;
                    return;
                // A non-empty character value replaces the node's children with one text node
                // holding that value, and the node is built as a closed leaf group around it.
                case 151: // character
                    {
                        var character = Names2.Character.GetEffectiveValue(node);
                        if (character != null)
                        {
                            var text = character.ToString();
                            if (!string.IsNullOrEmpty(text))
                            {
                                kind = ContentKind.Group;
                                isLeaf = true;
                                state = ContentState.Closed;
                                node.Children.Clear();
                                node.Children.Add(new FoText(Names2.PcData, node, node.Content, text, false));
                                return;
                            }
                        }
                        ReportIgnoredAttribute(node, Names2.Character, "Ignore fo:character");
                        break;
                    }
                // Leaders are Tab leaves. Pattern codes 1 and 2 drop the content, and code 3
                // replaces it with a single '.'. Code 4 keeps real content; with no content, or
                // only whitespace, it clears the children and resets leader-pattern to its initial
                // value.
                case 421: // leader
                    kind = ContentKind.Tab;
                    isLeaf = true;
                    state = ContentState.Closed;
                    switch (Names2.LeaderPattern.GetEffectiveValue(node).Type)
                    {
                        case 1:
                            node.Children.Clear();
                            break;
                        case 2:
                            node.Children.Clear();
                            break;
                        case 3:
                            node.Children.Clear();
                            node.Children.Add(new FoText(Names2.PcData, node, node.Content, ".", false));
                            break;
                        case 4:
                            if (node.Children.Count != 0
                                && (node.Children.Count != 1 || !(node.Children[0] is FoText) || !((FoText)node.Children[0]).IsWhiteSpace))
                            {
                                return;
                            }
                            node.Children.Clear();
                            node.Attributes[Names2.LeaderPattern] = Names2.LeaderPattern.InitialValue;
                            node.Children.Clear();
                            break;
                    }
                    return;
                case 241: // external-graphic
                case 385: // instream-foreign-object
                    kind = ContentKind.Image;
                    // With axis orientation 3 or 4 the graphic is open and not a leaf; otherwise
                    // it is a closed leaf.
                    switch (GetAxisOrientation(node))
                    {
                        case 3:
                        case 4:
                            isLeaf = false;
                            state = ContentState.Open;
                            return;
                        default:
                            isLeaf = true;
                            state = ContentState.Closed;
                            return;
                    }
                case 587: // page-number
                    kind = ContentKind.Group;
                    isLeaf = true;
                    state = ContentState.Closed;
                    // The node is its own target, so FillPageNumber finds its enclosing
                    // page-sequence and takes that sequence's folio prefix and suffix.
                    FillPageNumber(node, node);
                    return;
                case 588: // page-number-citation
                case 589: // page-number-citation-last
                    // A citation's number is known only after layout, and GetDisplayName shows 'x'
                    // while the layout is preliminary. So the first build marks it preliminary,
                    // while a rebuild from LayoutFlow, with isDirty on, leaves the flag as it is.
                    if (!isDirty)
                    {
                        IsPreliminary = true;
                    }
                    kind = ContentKind.Group;
                    isLeaf = true;
                    state = ContentState.Closed;
                    FillPageNumber(node, FindReferencedElement(node));
                    return;
                case 287: // folio-prefix
                case 288: // folio-suffix
                    // When allowClosed is set, a folio prefix or suffix is a closed group leaf;
                    // otherwise it is transparent and has no kind.
                    if (allowClosed)
                    {
                        kind = ContentKind.Group;
                    }
                    else
                    {
                        isTransparent = true;
                        kind = (ContentKind)(-1);
                    }
                    isLeaf = true;
                    state = ContentState.Closed;
                    return;
                case 454: // list-block
                case 780: // table
                    kind = ContentKind.Placeholder;
                    isLeaf = false;
                    state = ContentState.Open;
                    return;
                case 456: // list-item-body
                case 457: // list-item-label
                case 784: // table-cell
                    kind = ContentKind.Container;
                    isLeaf = false;
                    state = ContentState.Open;
                    return;
                case 455: // list-item
                case 791: // table-row
                    kind = ContentKind.Group;
                    isLeaf = false;
                    state = ContentState.Open;
                    return;
                case 295: // float
                    {
                        // The second time a deferred float is built, its own node is the parent's
                        // SourceNode. It is then built as an open group, and the parent's
                        // SourceNode is cleared. On first sight the float is deferred, with the
                        // node held in its ContentState, unless its float side has it built at
                        // once.
                        if (ReferenceEquals(parent.SourceNode, node))
                        {
                            isLeaf = false;
                            kind = ContentKind.Group;
                            state = ContentState.Open;
                            parent.SourceNode = null;
                            return;
                        }
                        var side = Names2.Float.GetEffectiveValue(node).Type;
                        // float="before" (1) and "none" (8) build the content at once. Every
                        // other side defers it.
                        if (side == 1 || side == 8)
                        {
                            isLeaf = false;
                            kind = ContentKind.Group;
                            state = ContentState.Open;
                            return;
                        }
                        isLeaf = false;
                        kind = ContentKind.Group;
                        isDeferred = true;
                        state = new ContentState(node, false, false, true);
                        return;
                    }
                case 304: // footnote
                    // A footnote always marks the layout preliminary, even during a rebuild,
                    // unlike the citations.
                    kind = ContentKind.Group;
                    isLeaf = true;
                    state = ContentState.Closed;
                    IsPreliminary = true;
                    return;
                case 305: // footnote-body
                    // Follows the same two-stage pattern as float: the body is deferred on first
                    // sight and built as an open container when it comes back as its parent's
                    // SourceNode.
                    if (ReferenceEquals(parent.SourceNode, node))
                    {
                        isLeaf = false;
                        kind = ContentKind.Container;
                        state = ContentState.Open;
                        parent.SourceNode = null;
                        return;
                    }
                    isDeferred = true;
                    isLeaf = true;
                    kind = ContentKind.Group;
                    state = new ContentState(node, false, false, true);
                    return;
                case 468: // marker
                    {
                        // A marker is deferred and skipped where it stands.
                        kind = ContentKind.Group;
                        isDeferred = true;
                        isLeaf = false;
                        state = ContentState.Skipped;

                        var isFirstOpen = true;
                        // The nearest open ancestor owns the marker (its box registers it when
                        // placed), and every ancestor is flagged as having one.
                        for (var ancestor = parent; ancestor != null; ancestor = ancestor.Parent3)
                        {
                            if (ancestor.SourceNode != null)
                            {
                                ((FoElement)ancestor.SourceNode).Flags |= FoElementFlags.HasMarker;
                            }

                            if (isFirstOpen && ancestor.Style.IsOpen)
                            {
                                isFirstOpen = false;
                                if (ancestor.SourceNode != null)
                                {
                                    var owner = (Dalronia.Xml.Document.Elements.FoElement)ancestor.SourceNode;
                                    if (owner.LinkedElements == null)
                                    {
                                        owner.LinkedElements = new List<FoElement>();
                                    }
                                    owner.LinkedElements.Add((FoElement)node);
                                }
                            }
                        }
                        return;
                    }
                case 663: // retrieve-marker
                case 666: // retrieve-table-marker
                    {
                        kind = ContentKind.Group;
                        // With no current page yet, the retrieval is deferred and the layout is
                        // marked preliminary. With a page, Resolver looks up the marker for this
                        // page and ancestor index, and that marker's child nodes are added to this
                        // node in place of its own. When nothing is found, the children are left
                        // as they were.
                        if (CurrentPage == null)
                        {
                            isDeferred = true;
                            IsPreliminary = true;
                        }
                        else
                        {
                            var reference = Resolver.Resolve(node, Names2, CurrentPage.PageNumber.Value, CrossReferenceIndex.FindAncestorIndex(parent));
                            if (reference != null)
                            {
                                node.Children.Clear();
                                foreach (var child in reference.Element.Children)
                                {
                                    node.Children.Add(child);
                                }
                            }
                        }

                        // Every ancestor with a source node gets HasRetrieveMarker, which makes
                        // LayoutFlow rebuild the flow that contains it.
                        for (var ancestor = parent; ancestor != null; ancestor = ancestor.Parent3)
                        {
                            if (ancestor.SourceNode != null)
                            {
                                ((FoElement)ancestor.SourceNode).Flags |= FoElementFlags.HasRetrieveMarker;
                            }
                        }
                        retrievesMarkers = true;
                        isLeaf = true;
                        state = ContentState.Skipped;
                        return;
                    }
                case 277: // flow
                case 748: // static-content
                    kind = (ContentKind)(-1);
                    state = ContentState.Open;
                    isLeaf = false;
                    return;
                case 877: // wrapper
                    kind = ContentKind.Group;
                    state = null;
                    isLeaf = false;
                    // A wrapper takes its form from its first child that is not whitespace text:
                    // text or an inline-level element makes it a closed leaf, and anything else
                    // makes it an open element. With only whitespace, or no children, allowClosed
                    // decides.
                    for (var i = 0; i < node.Children.Count && state == null; i++)
                    {
                        var child = node.Children[i];
                        switch (child.Name.Id)
                        {
                            case 1:
                                if (((FoText)child).IsWhiteSpace)
                                {
                                    continue;
                                }
                                state = ContentState.Closed;
                                isLeaf = true;
                                break;
                            case 58: // basic-link
                            case 64: // bidi-override
                            case 151: // character
                            case 241: // external-graphic
                            case 377: // inline
                            case 378: // inline-container
                            case 385: // instream-foreign-object
                            case 421: // leader
                            case 587: // page-number
                            case 588: // page-number-citation
                            case 589: // page-number-citation-last
                            case 686: // scaling-value-citation
                                state = ContentState.Closed;
                                isLeaf = true;
                                break;
                            default:
                                state = ContentState.Open;
                                isLeaf = false;
                                break;
                        }
                    }
                    if (state != null)
                    {
                        return;
                    }
                    isLeaf = allowClosed;
                    state = allowClosed ? ContentState.Closed : ContentState.Open;
                    return;
                case 6129:
                case 6130:
                case 6131:
                case 6132:
                case 6133:
                    kind = ContentKind.Group;
                    state = ContentState.Closed;
                    isLeaf = true;
                    return;
                case 686: // scaling-value-citation
                    // Like the page-number citations, this marks the first build preliminary; the
                    // node is also transparent and deferred.
                    if (!isDirty)
                    {
                        IsPreliminary = true;
                    }
                    kind = ContentKind.Group;
                    isLeaf = true;
                    state = ContentState.Closed;
                    isTransparent = true;
                    isDeferred = true;
                    return;
                case 6128:
                    kind = ContentKind.Section;
                    isLeaf = false;
                    state = ContentState.Open;
                    return;
            }

            isTransparent = true;
            kind = (ContentKind)(-1);
            isLeaf = true;
            state = ContentState.Closed;
        }

        /// <summary>
        /// Looks the ref-id up in the document's id table. A missing attribute or an unknown id
        /// gives null, and FillPageNumber then adds only the placeholder text.
        /// </summary>
        private IXmlNode FindReferencedElement(IXmlNode node)
        {
            var refId = Names2.RefId.GetEffectiveValue(node);
            if (refId != null)
            {
                IXmlNode target;
                if (node.Content.Ids.TryGetValue(refId.ToString(), out target))
                {
                    return target;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the children with a '?' text node, placed between the first folio-prefix and
        /// the first folio-suffix children of the target's enclosing page-sequence, when those
        /// exist. Those prefix and suffix nodes are the sequence's own child objects.
        /// GetDisplayName supplies the number for text elements under page-number and citation
        /// nodes.
        /// </summary>
        private void FillPageNumber(IXmlNode node, IXmlNode target)
        {
            node.Children.Clear();

            IXmlNode sequence = target;
            while (sequence != null && sequence.Name.Id != 592) // page-sequence
            {
                sequence = sequence.Parent;
            }
            if (sequence != null)
            {
                IXmlNode prefix = null;
                IXmlNode suffix = null;

                foreach (var child in sequence.Children)
                {
                    if (child.Name.Id == 287) // folio-prefix
                    {
                        if (prefix == null)
                        {
                            prefix = child;
                        }
                    }
                    else if (child.Name.Id == 288) // folio-suffix
                    {
                        if (suffix == null)
                        {
                            suffix = child;
                        }
                    }
                }
                if (prefix != null)
                {
                    node.Children.Add(prefix);
                }
                node.Children.Add(new FoText(Names2.PcData, node, node.Content, "?", false));
                if (suffix != null)
                {
                    node.Children.Add(suffix);
                }
            }
            else
            {
                node.Children.Add(new FoText(Names2.PcData, node, node.Content, "?", false));
            }
        }

        public override bool IsWhiteSpace(ContentElement element)
        {
            var text = element.SourceNode as FoText;
            return text != null && text.IsWhiteSpace;
        }

        /// <summary>
        /// Returns the number text for a text element under page-number, page-number-citation or
        /// page-number-citation-last, the same three parents for which TryIsEmpty returns true. Any
        /// other element throws InvalidOperationException, so callers must check TryIsEmpty first.
        /// </summary>
        public override string GetDisplayName(ContentElement element)
        {
            if (element.Parent3 != null && element.Parent3.SourceNode != null)
            {
                switch (element.Parent3.SourceNode.Name.Id)
                {
                    case 587: // page-number
                        return CurrentPage.PageNumber.ToString();
                    case 588: // page-number-citation
                        {
                            // While the layout is preliminary, or when the ref-id is missing or
                            // not in pageMap, a citation shows 'x'.
                            if (!IsPreliminary)
                            {
                                var refId = Names2.RefId.GetEffectiveValue(element.Parent3.SourceNode);
                                if (refId != null)
                                {
                                    PageInstance page;
                                    if (pageMap.TryGetValue(refId.ToString(), out page))
                                    {
                                        return page.PageNumber.ToString();
                                    }
                                }
                            }
                            return "x";
                        }
                    case 589: // page-number-citation-last
                        {
                            if (!IsPreliminary)
                            {
                                var refId = Names2.RefId.GetEffectiveValue(element.Parent3.SourceNode);
                                if (refId != null)
                                {
                                    PageInstance page;
                                    IXmlNode target;
                                    // The last-page citation looks in namedPages first. Failing
                                    // that, if the ref-id names the document's last node, it uses
                                    // the last page made; otherwise it shows 'x'. A citation-last
                                    // without a ref-id shows the page count.
                                    if (!namedPages.TryGetValue(refId.ToString(), out page)
                                        && element.Parent3.SourceNode.Content.Ids.TryGetValue(refId.ToString(), out target)
                                        && ReferenceEquals(target, element.Parent3.SourceNode.Content.LastNode))
                                    {
                                        page = (PageInstance)Pages[Pages.Count - 1];
                                    }
                                    if (page != null)
                                    {
                                        return page.PageNumber.ToString();
                                    }
                                }
                                else
                                {
                                    return Pages.Count.ToString();
                                }
                            }
                            return "x";
                        }
                }
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Returns true for text directly under page-number or either citation, with isPageNumber
        /// set only for page-number. GetDisplayName handles exactly these parents.
        /// </summary>
        public override bool TryIsEmpty(ContentElement element, out bool isPageNumber)
        {
            isPageNumber = false;
            if (element.Parent3 != null && element.Parent3.SourceNode != null)
            {
                switch (element.Parent3.SourceNode.Name.Id)
                {
                    case 587: // page-number
                        isPageNumber = true;
                        return true;
                    case 588: // page-number-citation
                    case 589: // page-number-citation-last
                        return true;
                }
            }

            return false;
        }

        protected internal override string GetSourceText(ContentElement element)
        {
            var text = element.SourceNode as FoText;
            if (text != null)
            {
                return text.Text;
            }

            return null;
        }

        /// <summary>
        /// Builds a text style with the override as the inherited style: inherited attributes are
        /// applied first, then the node's own attributes, then its language.
        /// </summary>
        protected internal override TextStyle CreateText(ContentElement element, TextStyle overrideStyle)
        {
            PrepareText();

            textBuilder.InheritedStyle = overrideStyle;
            textBuilder.ApplyInherited(element.SourceNode);
            textBuilder.ApplyAttributes(element.SourceNode);

            ApplyLanguage(element, textBuilder);

            return textBuilder.Create();
        }

        /// <summary>
        /// Sets Paint to the locale found for the node's language. A node without a source, without
        /// a language, or with a language the locale list does not find keeps whatever Paint the
        /// builder already has.
        /// </summary>
        private void ApplyLanguage(ContentElement element, TextStyle.StyleBuilder builder)
        {
            if (element.SourceNode == null)
            {
                return;
            }
            var language = Names2.Language.GetEffectiveValue(element.SourceNode);
            if (language == null)
            {
                return;
            }

            Bounds culture = Names2.Publisher.Locales.Find(((StringAttribute)language).Value);
            if (culture != null)
            {
                builder.Paint = culture;
            }
        }

        /// <summary>
        /// Creates all the shared builders once; later calls return at once because textBuilder is
        /// already set. Style, the line-height builder and the four margin builders share one
        /// frames set and one data set, each seeded with its empty value. The text builder's
        /// defaults are turned into textSource, which becomes its BaseStyle before Reset.
        /// </summary>
        protected internal override void PrepareText()
        {
            if (textBuilder != null)
            {
                return;
            }

            var frames = new Set<Geometry.SimpleFuzzy>
                        {
                            Geometry.Empty
                        };
            var data = new Set<Geometry.Data>
                        {
                            Geometry.EmptyData
                        };
            var families = new Set<FontFamilyList>();
            var descriptors = new Set<FontDescriptor>();
            var styles = new Set<TextStyle>();

            Style = new Geometry.SimpleFuzzy.SimpleBuilder(new Geometry.Data.TriangularBuilder(data, Geometry.EmptyData),
                              frames,
                              Geometry.Empty);

            var fontBuilder = new FontDescriptor.FontDescriptorBuilder(descriptors, new FontFamilyList.Builder(families));

            var layoutDataBuilder = new Geometry.Data.TriangularBuilder(data, new Geometry.Data(double.NaN, int.MaxValue));

            var layoutBuilder = new Geometry.SimpleFuzzy.SimpleBuilder(layoutDataBuilder, frames, new Geometry.SimpleFuzzy(layoutDataBuilder.Initial, false));

            // The last argument converts pixels to points at 72 points per inch, so 96 pixels per
            // inch gives 0.75.
            textBuilder = new TextStyle.StyleBuilder(styles, null, layoutBuilder, fontBuilder, new PublisherFontSettings { DefaultFont = Configuration2.OwnerInput.DefaultFont, DefaultFontSize = Configuration2.OwnerInput.DefaultFontSize, FontSizeScale = Configuration2.OwnerInput.DefaultFontSizeScale }, 72d / Configuration.PixelsPerInch);
            textBuilder.LineHeightFactor = Configuration2.LineHeight;
            textBuilder.SetAttributeActivation(Names2.LineHeightConditionality.Id, ApplyLayoutConditionality);
            textBuilder.SetAttributeActivation(Names2.LineHeightPrecedence.Id, ApplyLayoutPrecedence);
            textBuilder.SetAttributeActivation(Names2.FlaggedMode.Id, ApplyFlagged);
            textBuilder.SetAttributeActivation(Names2.AlignmentVariant.Id, ApplyVariant);
            textBuilder.SetAttributeActivation(Names2.Hyphenate.Id, ApplyHyphenation);
            textBuilder.SetAttributeActivation(Names2.DirectionMode.Id, ApplyDirection);
            textBuilder.SetAttributeActivation(Names2.OutlineMode.Id, ApplyOutline);

            // Times is the family used when no default font is configured.
            if (string.IsNullOrEmpty(Configuration2.OwnerInput.DefaultFont))
            {
                textBuilder.FontDescriptor.Families.Add("Times");
            }
            else
            {
                textBuilder.FontDescriptor.Families.Add(Configuration2.OwnerInput.DefaultFont);
            }

            textBuilder.Paint = Names2.Publisher.Locales.Find("en", GlyphCode.Latin, "US");
            textBuilder.FontSize = Configuration2.OwnerInput.DefaultFontSize;
            textBuilder.ExplicitLength = double.NaN;
            textBuilder.FontDescriptor.Size = 100;
            textBuilder.FontDescriptor.Style = Dalronia.Fonts.FontStyle.Normal;
            textBuilder.FontDescriptor.Smoothing = FontSmoothing.Normal;
            textBuilder.FontDescriptor.Weight = 400;
            textBuilder.Width = TextDirection.Normal;
            textBuilder.Decoration = TextDecoration.None;
            textBuilder.HasOutline = true;
            textBuilder.IsFlagged = true;
            textBuilder.Variant = TextAlignment2.Default2;
            // The default line height is the configured line-height factor times the default font
            // size, at priority 1, so 1.2 and 12pt give 14.4.
            textBuilder.LayoutData.Data.Set(Configuration2.LineHeight * Configuration2.OwnerInput.DefaultFontSize, true, true, true, 1);

            textSource = textBuilder.Create();

            textBuilder.BaseStyle = textSource;

            textBuilder.Reset();

            // Each side gets its own margin accumulator, with its own data builder over the shared
            // sets. CreateBlockBox and CreateInlineBox seed these accumulators through
            // marginParser.Accumulators before parsing.
            Geometry.Data defaultData = Geometry.EmptyData;
            Geometry.SimpleFuzzy defaultFrame = Geometry.Empty;

            // Margin
            marginParser = new Dalronia.Formatting.Margin.MarginParser(new SideMap<Dalronia.Formatting.Margin.MarginAccumulator>(new Dalronia.Formatting.Margin.MarginAccumulator(new Geometry.SimpleFuzzy.SimpleBuilder(new Geometry.Data.TriangularBuilder(data, defaultData), frames, defaultFrame)),
                                                                        new Dalronia.Formatting.Margin.MarginAccumulator(new Geometry.SimpleFuzzy.SimpleBuilder(new Geometry.Data.TriangularBuilder(data, defaultData), frames, defaultFrame)),
                                                                        new Dalronia.Formatting.Margin.MarginAccumulator(new Geometry.SimpleFuzzy.SimpleBuilder(new Geometry.Data.TriangularBuilder(data, defaultData), frames, defaultFrame)),
                                                                        new Dalronia.Formatting.Margin.MarginAccumulator(new Geometry.SimpleFuzzy.SimpleBuilder(new Geometry.Data.TriangularBuilder(data, defaultData), frames, defaultFrame))));

            // All four padding builders share one set seeded with Padding.Empty.
            var paddingSet = new Set<Dalronia.Formatting.Padding>();
            paddingSet.Add(Dalronia.Formatting.Padding.Empty);
            SideMap<Dalronia.Formatting.Padding.PaddingBuilder> paddingBuilders = new SideMap<Dalronia.Formatting.Padding.PaddingBuilder>(
                new Dalronia.Formatting.Padding.PaddingBuilder(paddingSet),
                new Dalronia.Formatting.Padding.PaddingBuilder(paddingSet),
                new Dalronia.Formatting.Padding.PaddingBuilder(paddingSet),
                new Dalronia.Formatting.Padding.PaddingBuilder(paddingSet));
            Paddings = new Dalronia.Formatting.Padding.PaddingReader(paddingBuilders);

            // Border
            var borderSet = new Set<Dalronia.Formatting.Border>();
            borderSet.Add(Dalronia.Formatting.Border.Empty);
            // The builder for every side takes the configured medium width, and the parser also
            // gets the thin, medium and thick widths.
            var mediumWidth = Configuration2.BorderMedium;
            var borderBuilders = new SideMap<Dalronia.Formatting.Border.BorderBuilder>(
                new Dalronia.Formatting.Border.BorderBuilder(borderSet, mediumWidth),
                new Dalronia.Formatting.Border.BorderBuilder(borderSet, mediumWidth),
                new Dalronia.Formatting.Border.BorderBuilder(borderSet, mediumWidth),
                new Dalronia.Formatting.Border.BorderBuilder(borderSet, mediumWidth));
            Borders = new Dalronia.Formatting.Border.BorderParser(borderBuilders);
            Borders.thinLength = Configuration2.BorderThin;
            Borders.mediumLength = Configuration2.BorderMedium;
            Borders.thickLength = Configuration2.BorderThick;

            // StyleBuilder's base style is its own first result, with the padding origin at 0.
            // CreateSchema returns this same builder.
            StyleBuilder = new Border2.ElementStyleBuilder(null, null, null, null);
            StyleBuilder.SetOrigin(Region2.Padding, 0);
            StyleBuilder.SetBaseStyle(StyleBuilder.Create());
        }

        /// <summary>
        /// Adds break overrides on top of the base metrics: every character of CantBreakBefore maps
        /// to BreakOverride.Permit, and every character of CantBreakAfter maps to Prohibit. The
        /// second loop runs last, so a character in both strings ends as Prohibit. With both
        /// strings empty, GlyphMapping is left as the base class set it.
        /// </summary>
        public override TextLayoutBuilder CreateMetrics()
        {
            var metrics = base.CreateMetrics();

            var cantBreakBefore = Configuration2.CantBreakBefore;
            var cantBreakAfter = Configuration2.CantBreakAfter;

            if (!string.IsNullOrEmpty(cantBreakBefore) || !string.IsNullOrEmpty(cantBreakAfter))
            {
                metrics.GlyphMapping = new TagMap<int, BreakOverride>();
            }

            if (!string.IsNullOrEmpty(cantBreakBefore))
            {
                foreach (var character in cantBreakBefore)
                {
                    metrics.GlyphMapping[character] = BreakOverride.Permit;
                }
            }
            if (!string.IsNullOrEmpty(cantBreakAfter))
            {
                foreach (var character in cantBreakAfter)
                {
                    metrics.GlyphMapping[character] = BreakOverride.Prohibit;
                }
            }

            return metrics;
        }

        /// <summary>
        /// Returns the builder that PrepareText made, or null before PrepareText has run.
        /// </summary>
        public override Border2.ElementStyleBuilder CreateSchema()
        {
            return StyleBuilder;
        }

        /// <summary>
        /// True once any retrieve-marker has been classified by Flags.
        /// </summary>
        public override bool IsTransparent
        {
            get { return retrievesMarkers; }
        }

        /// <summary>
        /// Only footnote-body elements are special; LayoutBox gives them the floating container
        /// formatter.
        /// </summary>
        public override bool IsSpecial(ContentElement element)
        {
            return element != null && element.SourceNode != null && element.SourceNode.Name.LocalName.Code == 305; // footnote-body
        }

        #region Log

        internal void ReportIgnoredAttribute(IXmlNode node, AttributeName key, string action)
        {
        }

        internal void ReportIgnoredReference(IXmlNode node, ElementDefinition element, string action)
        {
        }

        internal void ReportInvalidAttribute(IXmlNode node, AttributeName key, string message, string action)
        {
        }

        internal void ReportWritingModeFallback(IXmlNode node, AttributeName key, string action)
        {
        }

        internal void ReportInvalidAttribute(IXmlNode node, AttributeName key, string message, string action, double value)
        {
        }

        internal void Error(IXmlNode node, string message)
        {
        }

        private void ReportInvalidAttribute(IXmlNode node, KeyValuePair<AttributeName, AttributeValue> attribute)
        {
        }

        #endregion

    }
}
