/*
 * Lays out shape text and tables from source XML into paged layout boxes, on top of
 * ContentFormatter. A caller first runs InitializeDocument to create the page with its single
 * "body" flow and the bodyElement root. It then feeds shapes through BuildFromSource or
 * AddContentFromSource, which build content elements, attach and resolve styles, and insert
 * list-label groups. Flags and LayoutBox choose each node's content kind and FormatElement
 * descriptor, and BuildFormatResult picks margins and paddings by node name. After layout,
 * IndexPageContainers records the named boxes of a page so ProcessNamedContainer can place one at
 * given bounds.
 */
using System;
using System.Collections.Generic;
using Dalronia.Charting;
using Dalronia.Collections;
using Dalronia.Configuration;
using Dalronia.Drawing.Colors;
using Dalronia.Fonts;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Formatting.Layout;
using Dalronia.IO;
using Dalronia.Layout.Formatting;
using Dalronia.Numbering;
using Dalronia.Packaging;
using Dalronia.PresentationExport;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Rendering;
using Dalronia.Publishing.Content.Keys;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;

namespace Dalronia.PageLayout.Formatting
{
    using Border2 = Dalronia.Xml.Styles.Style;
    using n7AE6 = Dalronia.Formatting.Contents.FlowDirection2;
    using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    using ContentFormatter = Dalronia.Layout.Formatting.ContentFormatter;
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
    using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
    using Sentinels = Dalronia.TextData;
    using XmlElement = Dalronia.Numbering.StyledElement;
    using NodeBase = Dalronia.Formatting.EdgeValues;
    using ContentKind = Dalronia.Formatting.Layout.ContentKind;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    using LayoutContext = Dalronia.Formatting.Layout.Direction;
    using Resource = Dalronia.IO.DataSource;
    using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
    using PublisherContext = Dalronia.Publisher.DocumentPublisher;
    using DocumentFormat = Dalronia.Components.ComponentGroup;
    using NumberGenerator = Dalronia.Publisher.PageNumber.NumberStyle;
    using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
    using DecimalGenerator = Dalronia.Publisher.PageNumber.DecimalStyle;
    using RomanGenerator = Dalronia.Publisher.PageNumber.RomanStyle;
    using LetterGenerator = Dalronia.Publisher.PageNumber.RepeatedLetterStyle;
    using PageState = Dalronia.Formatting.Contents.ContentFit;
    using ParseTracker = Dalronia.Components.SectionProperties;
    using Alignment2 = Dalronia.Formatting.Contents.ContentLayout;
	/// <summary>
	/// Formatter for shape content. Table handling goes through a TableBuilder, which only the
	/// constructor taking a PresentationDocument creates, so table and list methods need an
	/// instance built that way.
	/// </summary>
	internal class PageFormatter : ContentFormatter
	{
		#region Fields

		/// <summary>
		/// Root element of the "body" flow, set in InitializeDocument. Every shape tree, table and
		/// page marker is appended under it, so InitializeDocument must run before BuildFromSource,
		/// AddContentFromSource or AppendRootPage.
		/// </summary>
		private ContentElement bodyElement;
		/// <summary>
		/// Tree of the most recently built source shape. AppendRootPage uses it to create the page
		/// marker element.
		/// </summary>
		public XmlTree document;
		/// <summary>
		/// Theme passed to the latest BuildFromSource or AddContentFromSource call. GetListStyles
		/// reads its primary and secondary list styles.
		/// </summary>
		private ThemeProcessor themeProcessor;
		private Dictionary<int, Style> orderedStyles;
		private TableBuilder tableBuilder;
		private PresentationDocument presentation;
		/// <summary>
		/// Interns flow names. Every lookup of "body" goes through it, so the tag registered in
		/// InitializeDocument matches the one read back in IndexPageContainers.
		/// </summary>
		private readonly TagTable tags = new TagTable(1, true) { AssignCodes = true };
		/// <summary>
		/// Named layout boxes per page index, keyed by the name found in IndexPageContainers and
		/// read by ProcessNamedContainer.
		/// </summary>
		private Dictionary<int, Dictionary<string, LayoutBox>> namedContainers = new Dictionary<int, Dictionary<string, LayoutBox>>();

		#endregion Fields

		public PageFormatter(
			Resource resource,
			IRenderContext renderer,
			BoundingBox context,
			PublisherContext options)
			: base(resource, renderer, context, options)
		{
			// Pulls the column and font settings out of the renderer factory settings. Each cast
			// assumes the stored object has exactly that type, and throws otherwise.
			RuleConfig = (WordInputSettings)renderer.Factory.Settings[PageSetting.Columns];
			PageConfig = (WordMetadataOptions)renderer.Factory.Settings[PageSetting.Font];
		}

		public PageFormatter(
			Resource resource,
			PublisherContext options,
			IRenderContext renderer,
			PackagePart part,
			BoundingBox context)
			: base(resource, options, renderer, part, context)
		{
		}

		public PageFormatter(
			Resource resource,
			PublisherContext options,
			IRenderContext renderer,
			BoundingBox context,
			DocumentFormat format,
			PresentationDocument presentation)
			: base(resource, options, renderer, context, format)
		{
			this.presentation = presentation;
			// Builds the TableBuilder before any table or list code can reach it. This is the only
			// path that sets tableBuilder.
			Initialize();
		}

		private void Initialize()
		{
			tableBuilder = new TableBuilder(this);
			PrepareText();
		}

		/// <summary>
		/// Reads the theme from the presentation, so a presentation must be set first, through the
		/// constructor or Settings2.
		/// </summary>
		public override ThemeColors Template { get { return presentation.theme; } }

		protected override bool IsStaticContent(ContentElement element)
		{
			// Marks no element as static content, so every element goes through normal flow
			// formatting.
			return false;
		}

		public override void Prepare()
		{
			// Starts a fresh tracker each time preparation runs.
			Tracker = new ParseTracker();
		}

		protected override bool TryAbsorb(ContentElement element, bool force)
		{
			// Never absorbs an element into its neighbour.
			return false;
		}

		protected override void BuildTable(ContentElement element, TableContent table)
		{
			// When the table source has the child with key 620762412, its content and the table
			// style go to the TableBuilder before any rows are added.
			var columns = ((XmlElement)element.SourceNode).FindChildByKey(620762412);
			if (columns != null)
			{
				tableBuilder.n7A89(columns, ((XmlElement)element.SourceNode).Style);
			}

			// First pass over the table's children: it counts the row elements (name id 5633) and
			// collects a width for each column child of the element with name id 5412. Each width
			// is the column's attribute 5970 divided by 12700, so 1270000 becomes 100. AddCell and
			// GetCellFlags need the complete counts before any row is built.
			List<double> columnWidths = new List<double>();
			int rowCount = 0;
			foreach (var child in element.SourceNode.Children)
			{
				if (child.Name.LocalName.Id == 5633)
				{
					rowCount++;
				}
				if (child.Name.LocalName.Id == 5412)
				{
					foreach (var column in child.Children)
					{
						columnWidths.Add((column.Attributes[5970] as NumberAttribute).Number / 12700.0);
					}
				}
			}

			table.n7838(Alignment2.n7235);

			// Second pass: adds rows in source order. Children other than rows were only used for
			// measurement above.
			foreach (var child in element.SourceNode.Children)
			{
				if (child.Name.LocalName.Id == 5633)
				{
					AddRow(child, element, table, columnWidths, rowCount);
				}
			}

			// Flushes the table once every row has been added.
			table.Flush();
		}

		private void AddRow(IXmlNode row, ContentElement element, TableContent table, List<double> columnWidths, int rowCount)
		{
			// The row goes to the TableBuilder and to the table before its cells, so the table's
			// current row and column values refer to this row when AddCell reads them.
			tableBuilder.n7A8B((XmlElement)row);
			table.n783A(row);

			foreach (var cellNode in row.Children)
			{
				// Only children with name id 5436 become cells; other children of the row are
				// ignored.
				if (cellNode.Name.LocalName.Id == 5436)
				{
					AddCell(element, cellNode, table, columnWidths, rowCount);
				}
			}
		}

		private void AddCell(ContentElement element, IXmlNode cellNode, TableContent table, List<double> columnWidths, int rowCount)
		{
			// A cell that has attribute 2533 or attribute 5950 is skipped entirely. It gets no
			// content element and takes no table slot.
			if (cellNode.Attributes[2533] != null)
			{
				return;
			}
			if (cellNode.Attributes[5950] != null)
			{
				return;
			}
			// The cell becomes an open Container element whose children are built from the cell's
			// own source subtree.
			var cell = new ContentElement(cellNode, this, element, new List<ContentElement>(), ContentKind.Container, ContentState.Open);
			BuildTree(cellNode, cell, (List<ContentElement>)cell.Children3, false);

			var cellSource = (XmlElement)cellNode;
			cellSource.Style.Resolve();
			// Stores position flags under Keys.Importance. The table's n310F is used as the row
			// and its n7A91 as the column.
			cellSource.Style.Set<int>(Keys.Importance, GetCellFlags(table.n310F, table.n7A91, rowCount, columnWidths.Count));

			// Spans default to 1. Attribute 2383 gives the column span and attribute 4508 the row
			// span, each truncated to an int.
			int columnSpan = 1, rowSpan = 1;
			if (cellNode.Attributes[2383] != null)
			{
				columnSpan = (int)(cellNode.Attributes[2383] as NumberAttribute).Number;
			}
			if (cellNode.Attributes[4508] != null)
			{
				rowSpan = (int)(cellNode.Attributes[4508] as NumberAttribute).Number;
			}
			// Adds up the widths of the columns the cell spans, stopping at the last known column.
			// Example: widths [72, 100, 50], column 1, span 3 gives 100 + 50 = 150. GetCellExtents
			// later reads this value back from Keys.ImageAttribute.
			double width = 0.0;
			for (int i = 0; i < columnSpan && table.n7A91 + i < columnWidths.Count; i++)
			{
				width += columnWidths[table.n7A91 + i];
			}
			cellSource.Style.Set<LengthAttribute>(Keys.ImageAttribute, new NumberAttribute(width, AttributeKind.Scale));
			table.n783F(cell, rowSpan, columnSpan);
		}

		/// <summary>
		/// Builds a bit set describing where a cell sits: 0x0800 first row, 0x0400 last row, 0x0200
		/// first column, 0x0100 last column, 0x0080 or 0x0040 for an even or odd column, 0x0020 or
		/// 0x0010 for an even or odd row. Example: row 0, column 2 of 3 columns, 4 rows gives
		/// 0x0800 | 0x0100 | 0x0080 | 0x0020 = 0x09A0. With one row or one column, both first and
		/// last bits are set.
		/// </summary>
		private int GetCellFlags(int row, int column, int rowCount, int columnCount)
		{
			int result = 0;
			if (row == 0) { result |= 0x0800; }
			if (row == rowCount - 1) { result |= 0x0400; }
			if (column == 0) { result |= 0x0200; }
			if (column == columnCount - 1) { result |= 0x0100; }
			if (column % 2 == 0) { result |= 0x0080; } else { result |= 0x0040; }
			if (row % 2 == 0) { result |= 0x0020; } else { result |= 0x0010; }
			return result;
		}

		/// <summary>
		/// Maps the content kind chosen in Flags to a FormatElement descriptor. An element whose
		/// kind is not listed falls through to the line-position check below.
		/// </summary>
		public override LayoutBox LayoutBox(ContentElement element, LayoutBox parent, ContextState state, ContentPosition position, ContentKind kind)
		{
			if (element != null)
			{
				FormatElement formatElement;
				switch (kind)
				{
					case ContentKind.Block:
						return new FormatElement(this, WmlElementDescriptor.InlineGroup, parent, element, GetAvailableSize(parent.Edges, element, state), state);
					// Ancestor and Cell kinds pass the element itself as the node together with
					// the parent edges, unlike the other kinds, which go through GetAvailableSize.
					case ContentKind.Ancestor:
						return new FormatElement(this, WmlElementDescriptor.SpacerStart, parent, element, (IXmlNode)element, parent.Edges, state);
					case ContentKind.Cell:
						return new FormatElement(this, WmlElementDescriptor.SpacerEnd, parent, element, (IXmlNode)element, parent.Edges, state);
					case ContentKind.Group:
						// A closed group becomes a floating group; an open one stays inline.
						if (element.Style.IsClosed)
						{
							return new FormatElement(this, WmlElementDescriptor.FloatingGroup, parent, element, GetAvailableSize(parent.Edges, element, state), state);
						}
						else
						{
							return new FormatElement(this, WmlElementDescriptor.InlineGroup, parent, element, GetAvailableSize(parent.Edges, element, state), state);
						}
					case ContentKind.Block2:
						return new FormatElement(this, WmlElementDescriptor.InlineShape, parent, element, GetAvailableSize(parent.Edges, element, state), state);
					case ContentKind.Image:
						return new FormatElement(this, WmlElementDescriptor.Image, parent, element, GetAvailableSize(parent.Edges, element, state), state);
					case ContentKind.Text:
						formatElement = new FormatElement(this, WmlElementDescriptor.Text, parent, element, GetAvailableSize(parent.Edges, element, state), state);
						return formatElement;
					case ContentKind.Placeholder:
						return new FormatElement(this, WmlElementDescriptor.NoContent, parent, element, GetAvailableSize(parent.Edges, element, state), state);
					case ContentKind.Container:
						return new FormatElement(this, WmlElementDescriptor.InlineContainer, parent, element, GetAvailableSize(parent.Edges, element, state), state);
					case ContentKind.Tab:
						return new FormatElement(this, WmlElementDescriptor.Tab, parent, element, GetAvailableSize(parent.Edges, element, state), state);
				}
			}
			// With no usable element, only a line position yields a box, a placeholder one. Any
			// other case throws NotSupportedException.
			if (position is LineContentPosition)
			{
				return new FormatElement(this, WmlElementDescriptor.Placeholder, parent, element, GetAvailableSize(parent.Edges, element, state), state);
			}
			throw new NotSupportedException();
		}

		public override BoxModel BuildFormatResult(IXmlNode node, FormatElement formatElement, bool isFirst, bool isLast, bool keepStart, bool keepEnd, bool isBreak, ContextState state)
		{
			// Picks the box model by source name key: 3874 gets positioned margins, 5680 a framed
			// box with paddings, 5407 an image box. Every other node, and a node without a name,
			// uses the base result.
			if (node != null && node.Name != null)
			{
				switch (node.Name.Key)
				{
					case 3874:
						return BuildPositionedBox((ContentElement)node, formatElement, isFirst, isLast, keepStart, keepEnd, isBreak, state);
					case 5680:
						return BuildLayerBox((ContentElement)node, formatElement, isFirst, isLast, keepStart, keepEnd, isBreak, state);
					case 5407:
						return BuildImageBox((ContentElement)node, formatElement, isFirst, isLast, keepStart, keepEnd, isBreak, state);
				}
			}

			return base.BuildFormatResult(node, formatElement, isFirst, isLast, keepStart, keepEnd, isBreak, state);
		}

		private BoxModel BuildImageBox(ContentElement element, FormatElement formatElement, bool isFirst, bool isLast, bool keepStart, bool keepEnd, bool isBreak, ContextState state)
		{
			// The image and layer boxes use the same margins: zero on the start side and a zero
			// stacked margin on the end side.
			Margin start = new LengthMargin(0, false, false);
			Margin end = new StackedMargin(Sentinels.Create(0, 1, false));
			IMutableSideValues<Margin> margins = new SideMap<Margin>(start, end);

			return new BoxModel(formatElement, new NodeBase(), margins);
		}

		private BoxModel BuildLayerBox(ContentElement element, FormatElement formatElement, bool isFirst, bool isLast, bool keepStart, bool keepEnd, bool isBreak, ContextState state)
		{
			Margin start = new LengthMargin(0, false, false);
			Margin end = new StackedMargin(Sentinels.Create(0, 1, false));
			IMutableSideValues<Margin> margins = new SideMap<Margin>(start, end);

			return new FramedCellLayout(formatElement, new NodeBase(), margins, BoxModel.EmptyBorders, GetLayerPaddings(element, formatElement));
		}

		private IMutableSideValues<Padding> GetLayerPaddings(ContentElement element, FormatElement formatElement)
		{
			// A layer whose source has attribute 6032 gets no padding at all.
			if (((XmlElement)element.SourceNode).Attributes[6032] != null)
			{
				return BoxModel.EmptyPaddings;
			}

			var source = (XmlElement)element.SourceNode;
			double bottom = source.Style.Get<double>(Keys.BottomOffset), right = source.Style.Get<double>(Keys.RightOffset), left = source.Style.Get<double>(Keys.LeftOffset), top = source.Style.Get<double>(Keys.TopOffset);

			// Each offset the style does not define comes back as NaN and is treated as 0, so
			// missing offsets never reach the padding values.
			bottom = double.IsNaN(bottom) ? 0 : bottom;
			left = double.IsNaN(left) ? 0 : left;
			right = double.IsNaN(right) ? 0 : right;
			top = double.IsNaN(top) ? 0 : top;

			// Builds the paddings relative to the parent's edges. Bottom and top are flagged true,
			// left and right false.
			return SideMap<Padding>.FromBottomLeft(formatElement.Parent.Edges, new Padding(bottom, true), new Padding(left, false), new Padding(top, true), new Padding(right, false));
		}

		private BoxModel BuildPositionedBox(ContentElement element, FormatElement formatElement, bool isFirst, bool isLast, bool keepStart, bool keepEnd, bool isBreak, ContextState state)
		{
			var margins = GetPositionMargins(element, formatElement, isFirst, isLast, keepStart, keepEnd, isBreak, state);

			return new BoxModel(formatElement, new NodeBase(), margins);
		}

		private IMutableSideValues<Margin> GetPositionMargins(ContentElement element, FormatElement formatElement, bool isFirst, bool isLast, bool keepStart, bool keepEnd, bool isBreak, ContextState state)
		{
			var margins = new SideMap<Margin>();

			var style = ((XmlElement)element.SourceNode).Style;

			// Left and right margins take the X and Y offsets from the style. Top and bottom start
			// at zero stacked margins and may be replaced below.
			margins[Side.Left] = new LengthMargin(style.Get<double>(Keys.OffsetX), true, false);
			margins[Side.Right] = new LengthMargin(style.Get<double>(Keys.OffsetY), true, false);
			margins[Side.Top] = new StackedMargin(Sentinels.Create(0, 1, false));
			margins[Side.Bottom] = new StackedMargin(Sentinels.Create(0, 1, false));

			// An explicit Height wins over MinHeight. MinHeight is a factor of the element's
			// measured height: 1.5 with a measured 12 gives 18.
			if (style.ContainsKey<double>(Keys.Height))
			{
				margins[Side.Top] = new StackedMargin(Sentinels.Create(style.Get<double>(Keys.Height), 1, false));
			}
			else if (style.ContainsKey<double>(Keys.MinHeight))
			{
				margins[Side.Top] = new StackedMargin(Sentinels.Create(style.Get<double>(Keys.MinHeight) * MeasureHeight(element), 1, false));
			}

			// The bottom margin follows the same rule as the top one: an explicit Width, otherwise
			// ContentWidth multiplied by the measured height of the element.
			if (style.ContainsKey<double>(Keys.Width))
			{
				margins[Side.Bottom] = new StackedMargin(Sentinels.Create(style.Get<double>(Keys.Width), 1, false));
			}
			else if (style.ContainsKey<double>(Keys.ContentWidth))
			{
				margins[Side.Bottom] = new StackedMargin(Sentinels.Create(style.Get<double>(Keys.ContentWidth) * MeasureHeight(element), 1, false));
			}
			return margins;
		}

		private LayoutContext GetAvailableSize(LayoutContext available, ContentElement element, ContextState state)
		{
			// Returns the parent's edges unchanged, so every box gets the full space of its
			// parent.
			return available;
		}

		public TableBuilder Tables { get { return tableBuilder; } }

		/// <summary>
		/// Sets the area the formatter lays out into (the bounds the constructor took): a linked slide drawn onto a
		/// canvas takes the canvas box, as its slide and page do (ShapeRenderer).
		/// </summary>
		public void SetBounds(BoundingBox bounds)
		{
			Context = bounds;
		}

		/// <summary>
		/// Gives direct access to the presentation that Template, GetListStyles and
		/// ApplyNamedColors read.
		/// </summary>
		public PresentationDocument Settings2
		{
			get { return presentation; }
			set { presentation = value; }
		}

		protected override void Flags(
			IXmlNode node,
			ContentElement parent,
			bool isRoot,
			out bool isLeaf,
			out ContentState state,
			out ContentKind kind, out bool isSkipped, out bool isIgnored, out bool isBreak)
		{
			// Classifies a node by name key. A non-null node is always fully handled here, and
			// only a null node goes to the base class.
			if (node != null)
			{
				isBreak = false;
				switch (node.Name.Key)
				{
					// Nested 5680 elements alternate kinds: one directly under a Container becomes
					// a Group, any other becomes a Container.
					case 5680:
						isLeaf = false; state = ContentState.Open;
						if (parent.Kind == ContentKind.Container) { kind = ContentKind.Group; } else { kind = ContentKind.Container; }
						isSkipped = false; isIgnored = false; return;
					case 4254:
						isLeaf = true; state = ContentState.Closed; kind = ContentKind.Group; isSkipped = false; isIgnored = false; return;
					case 3874:
						isLeaf = true; state = ContentState.Open; kind = ContentKind.Block2; isSkipped = false; isIgnored = false; return;
					case 627:
						isLeaf = true; state = ContentState.Closed; kind = ContentKind.Text; isSkipped = false; isIgnored = false; return;
					case 5302:
						isLeaf = true; state = ContentState.Closed; kind = ContentKind.Text; isSkipped = false; isIgnored = false; return;
					// Nodes 4095, 5441 and 4510 produce no content. They are marked skipped and
					// ignored, and their data goes to the TableBuilder together with the parent's
					// style.
					case 4095:
						isLeaf = false; state = ContentState.Skipped; kind = (ContentKind)(-1); isSkipped = true; isIgnored = true;
						tableBuilder.n7AA5((XmlElement)node, ((XmlElement)node.Parent).Style); return;
					case 5441:
						isLeaf = false; state = ContentState.Skipped; kind = (ContentKind)(-1); isSkipped = true; isIgnored = true;
						tableBuilder.n7AA6((XmlElement)node, ((XmlElement)node.Parent).Style); return;
					case 4510:
						isLeaf = false; state = ContentState.Skipped; kind = (ContentKind)(-1); isSkipped = true; isIgnored = true;
						tableBuilder.n78BB((XmlElement)node, ((XmlElement)node.Parent).Style); return;
					default:
						// Any other name is a skipped leaf, but not ignored.
						isLeaf = true; state = ContentState.Skipped; kind = (ContentKind)(-1); isSkipped = true; isIgnored = false; return;
				}
			}

			base.Flags(node, parent, isRoot, out isLeaf, out state, out kind, out isSkipped, out isIgnored, out isBreak);
		}

		/// <summary>
		/// Walks up through parents until the name hash matches. Returns null when no ancestor
		/// matches.
		/// </summary>
		private IXmlNode FindAncestor(IXmlNode node, int nameId)
		{
			while ((node != null) && (node.Name.HashKey != nameId))
			{
				node = node.Parent;
			}

			return node;
		}

		protected internal override TextStyle CreateText(ContentElement element, TextStyle inherited)
		{
			if (element.SourceNode != null)
			{
				// Only names 5302 and 627, the two kinds Flags marks as Text, get a style built
				// here. For every other element the inherited style is kept, or the base style
				// when nothing is inherited.
				int nameId = element.SourceNode.Name.Key;

				if (nameId == 5302 || nameId == 627)
				{
					var source = (XmlElement)element.SourceNode;
					var style = source.Style;

					if (style.ContainsKey<double>(Keys.Spacing))
					{
						// Font size is Spacing scaled by CustomKeys.Scale: Spacing 18 with Scale
						// 0.5 gives 9.
						textBuilder.FontSize = style.Get<double>(Keys.Spacing) * style.Get<double>(CustomKeys.Scale);
					}

					// The outline is turned off when the nearest 536876592 ancestor has a
					// 620757506 child whose attribute 6029 reads "none".
					var container = FindAncestor(source, 536876592) as XmlElement;
					XmlElement outlineElement = null;
					if (container != null)
					{
						outlineElement = container.FindChildByKey(620757506);
					}

					IAttribute outlineAttribute = null;
					if (outlineElement != null)
					{
						outlineAttribute = outlineElement.Attributes[6029];
					}
					if (outlineAttribute != null && outlineAttribute.ToString() == "none")
					{
						textBuilder.HasOutline = false;
					}

					if (style.Get<bool>(Keys.Pinned))
					{
						textBuilder.Decoration = TextDecoration.Underline;
					}

					if (style.Get<bool>(Keys.Enabled))
					{
						textBuilder.FontDescriptor.Smoothing = FontSmoothing.Antialiased;
					}

					if (style.Get<bool>(Keys.Bold))
					{
						textBuilder.FontDescriptor.Weight = 700;
					}

					if (style.Get<bool>(Keys.Italic))
					{
						textBuilder.FontDescriptor.Style = FontStyle.Italic;
					}

					// The font family comes from the string stored under Keys.Hyperlink.
					// AddListLabel copies that key into label groups, so labels can use the
					// paragraph's font. An empty or missing value keeps the current families.
					string fontName = string.Empty;

					if (source.Style.ContainsKey<string>(Keys.Hyperlink))
					{
						fontName = source.Style.Get<string>(Keys.Hyperlink);
					}

					if (!string.IsNullOrEmpty(fontName))
					{
						textBuilder.FontDescriptor.Families.Reset();
						textBuilder.FontDescriptor.Families.Add(new FontFamily(fontName));
					}

					// Builds the style from everything set on textBuilder above.
					return textBuilder.Create();
				}

			}
			return inherited ?? textBuilder.BaseStyle;
		}

		protected internal override string GetSourceText(ContentElement element)
		{
			if (element.SourceNode == null)
			{
				// Elements without a source contribute no text.
				return "";
			}
			int nameId = element.SourceNode.Name.Key;

			if (nameId == 627)
			{
				// Name 627 always stands for a line break; name 5302 contributes its node text.
				return "\n";
			}
			else if (nameId == 5302)
			{
				return element.SourceNode.ToString();
			}

			return base.GetSourceText(element);
		}

		/// <summary>
		/// Children are styled first, so a whole subtree is done before its root. For each source
		/// element, the shape's style for the element's Index level is attached, then the styles of
		/// each inherited shape up the chain, then the matching list style, and only then is the
		/// style resolved. Shape may be null, as AddPageMarker passes, and the chain loop then does
		/// nothing.
		/// </summary>
		private void ApplyStyles(ContentElement element, ShapeElement shape)
		{
			if (element.Children3 != null)
			{
				foreach (var child in element.Children3)
				{
					if (child != null) { ApplyStyles(child, shape); }
				}
			}

			if (element.SourceNode != null)
			{
				var style = ((XmlElement)element.SourceNode).Style;
				StyleProperties.SetStyle(element, style);

				for (var current = shape; current != null; current = current.inheritedShape)
				{
					if (current.Styles.ContainsKey(style.Get<int>(Keys.Index)))
					{
						style.Children.Add(current.Styles[style.Get<int>(Keys.Index)]);
					}
				}

				var listStyles = GetListStyles((XmlElement)element.SourceNode, shape);
				if (listStyles != null && listStyles.ContainsKey(style.Get<int>(Keys.Index)))
				{
					style.Children.Add(listStyles[style.Get<int>(Keys.Index)]);
				}

				style.Resolve();
			}

			// Layout and spacing are set even for elements without a source node.
			StyleProperties.SetLayout(element, BuildOutlineBorder(element));

			StyleProperties.SetSpacing(element, GetCellExtents(element));
		}

		private Border2 BuildOutlineBorder(ContentElement element)
		{
			// Only children of a Placeholder element get an outline border. Table cells qualify,
			// since AddCell creates them under the Placeholder table element from
			// AddContentFromSource. Without an OutlineColor, no border is set.
			if (element.Parent3.Kind == ContentKind.Placeholder)
			{
				var color = ((XmlElement)element.SourceNode).Style.Get<ColorValue>(Keys.OutlineColor);
				if (color != null)
				{
					Layout.SetColor(color, 1);

					return Layout.Create();
				}
			}

			return null;
		}

		private IMutableSideValues<Interval> GetCellExtents(ContentElement element)
		{
			// Both intervals start as NaN. Only cells (token 5436) get values: the left side takes
			// the width AddCell stored, and the top side takes the Ratio of the enclosing row
			// (name 5633), when that row has one.
			var extents = new SideMap<Interval>(new Interval(double.NaN), new Interval(double.NaN));

			var source = (XmlElement)element.SourceNode;
			if (source != null && source.TokenId == 5436)
			{
				if (source.Style.ContainsKey<LengthAttribute>(Keys.ImageAttribute))
				{
					extents[Side.Left].Value = (source.Style.Get<LengthAttribute>(Keys.ImageAttribute) as NumberAttribute).Number;
				}

				while (source != null && source.Name.LocalName.Id != 5633)
				{
					source = (XmlElement)source.Parent;
				}
				if (source != null && source.Style.ContainsKey<double>(Keys.Ratio))
				{
					extents[Side.Top].Value = source.Style.Get<double>(Keys.Ratio);
				}
			}

			return extents;
		}

		private Dictionary<int, Style> GetListStyles(XmlElement element, ShapeElement shape)
		{
			// Elements outside a 536875900 ancestor use no list styles.
			XmlElement list = FindElementAncestor(element, 536875900);
			if (list == null)
			{
				return null;
			}

			// The list type comes from the first shape in the inheritance chain that defines one.
			// If none does, it stays -1 and the presentation's numbered styles are used.
			int listType = GetListType(shape.Element);
			ShapeElement current = shape;
			while (listType == -1)
			{
				current = current.inheritedShape;
				if (current == null)
				{
					break;
				}
				listType = GetListType(current.Element);
			}

			switch (listType)
			{
				case 13:
				case 16:
					return themeProcessor.SecondaryStyles;
				case 3:
				case 15:
					return themeProcessor.PrimaryStyles;
				default:
					return presentation.NumberedStyles;
			}
		}

		private int GetListType(XmlElement element)
		{
			// Follows the fixed three-step child path and returns the Type of attribute 5695, or
			// -1 when the path or the attribute is missing.
			var paragraph = element.SelectSingleNode(new int[] { 536874616, 536874615, 536874926 });
			if (paragraph != null && paragraph.Attributes[5695] != null)
			{
				return paragraph.Attributes[5695].Type;
			}
			return -1;
		}

		private XmlElement FindElementAncestor(XmlElement element, int nameId)
		{
			var current = element;
			while ((current != null) && (current.Name.HashKey != nameId))
			{
				current = (XmlElement)current.Parent;
			}

			return current;
		}

		internal void BuildFromSource(StrokedShape shape, ThemeProcessor theme)
		{
			// BuildTree appends the shape's tree under bodyElement, and the last child is then
			// taken as this shape's root. The order below matters. ExpandBulletLists marks empty
			// paragraphs so that AddListLabels skips them, and AddListLabels runs after
			// ApplyStyles has attached and resolved the paragraph styles it reads.
			BuildTree(shape.styleNode, bodyElement, (List<ContentElement>)bodyElement.Children3, false);

			this.document = shape.styleNode.Tree;
			themeProcessor = theme;
			var slide = ((List<ContentElement>)bodyElement.Children3)[bodyElement.Children3.Count - 1];
			ExpandBulletLists(slide);
			ApplyStyles(slide, shape);
			AddListLabels(slide, shape);

			// Tags the root with the shape id and gives it the shape's width and height as spacing
			// extents. IndexPageContainers later looks boxes up by this text.
			StyleProperties.SetText(slide, shape.Id);
			StyleProperties.SetSpacing(slide, GetBoundsExtents(shape.Bounds));
		}

		internal void AddContentFromSource(ShapeElement shape, ThemeProcessor theme)
		{
			// A table shape becomes a Placeholder element. BuildTable fills it, and its cells then
			// get outline borders in ApplyStyles.
			var table = new ContentElement(shape.hyperlinkNode, this, bodyElement, new TableContent(), ContentKind.Placeholder, ContentState.Open);
			bodyElement.Children3.Add(table);
			BuildTable(table, (TableContent)table.Children3);

			this.document = shape.hyperlinkNode.Tree;
			themeProcessor = theme;
			ApplyStyles(table, shape);

			StyleProperties.SetText(table, shape.Id);
		}

		private void ExpandBulletLists(ContentElement root)
		{
			foreach (var paragraph in root.Children3)
			{
				// Only Block2 paragraphs (name 3874) with no closed child, including those with no
				// children at all, get an empty label.
				if (paragraph.Kind == ContentKind.Block2 && this.HasNoClosedChildren(paragraph))
				{
					this.AddEmptyLabel(paragraph);
				}
			}
		}

		/// <summary>
		/// Adds a closed group holding one empty text run, then sets IsPrinted on the paragraph so
		/// that AddListLabel leaves it alone.
		/// </summary>
		private void AddEmptyLabel(ContentElement paragraph)
		{
			var group = new XmlElement(Context3.n6703, paragraph.SourceNode, paragraph.SourceNode.Content);
			XmlElement text = new XmlText(Context3.n7ABC, group, group.Tree, "", FormatDefaults.ScriptKind.Ascii);
			var groupElement = new ContentElement(group, this, paragraph, new List<ContentElement>(), ContentKind.Group, ContentState.Closed);
			var textElement = new ContentElement(text, this, groupElement, new List<ContentElement>(), ContentKind.Text, ContentState.Closed);

			group.Children.Add(text);
			groupElement.Children3.Add(textElement);
			paragraph.Children3.Add(groupElement);
			((XmlElement)paragraph.SourceNode).Style.Set<bool>(CustomKeys.IsPrinted, true);
		}

		private bool HasNoClosedChildren(ContentElement paragraph)
		{
			foreach (var child in paragraph.Children3)
			{
				if (child.Style.IsClosed)
				{
					return false;
				}
			}

			return true;
		}

		private void AddListLabels(ContentElement root, StrokedShape shape)
		{
			foreach (var paragraph in root.Children3)
			{
				if (paragraph.Kind == ContentKind.Block2)
				{
					this.AddListLabel(paragraph, shape);
				}
			}
		}

		/// <summary>
		/// Prepends a label group (text plus tab) to a paragraph. Paragraphs without a source,
		/// those already marked IsPrinted and those whose Label is "none" are left unchanged.
		/// </summary>
		private void AddListLabel(ContentElement paragraph, StrokedShape shape)
		{
			if (paragraph.SourceNode == null)
			{
				return;
			}
			if (((XmlElement)paragraph.SourceNode).Style.Get<bool>(CustomKeys.IsPrinted))
			{
				return;
			}
			var style = ((XmlElement)paragraph.SourceNode).Style;
			var children = (List<ContentElement>)paragraph.Children3;
			// The first child with a source supplies the text style the label copies from. When no
			// child has a source, the paragraph style is used.
			var firstStyle = GetFirstStyle(children) ?? style;

			var group = new XmlElement(Context3.n6703, paragraph.SourceNode, paragraph.SourceNode.Content);
			string label = style.Get<string>(CustomKeys.Label);
			if (label == "none") { return; }

			// The original children are saved in children before this list is replaced. They are
			// added back after the label group, so the label always comes first.
			paragraph.Children3 = new List<ContentElement>();

			NumberingSpec numbering = default(NumberingSpec);
			if (style.ContainsKey<NumberingSpec>(CustomKeys.Path))
			{
				numbering = style.Get<NumberingSpec>(CustomKeys.Path);
			}

			// A numbering spec with a type replaces the fixed label with a generated number for
			// the paragraph's Index level.
			if (numbering.Type != null)
			{
				label = this.GetNumberLabel(numbering, shape, style.Get<int>(Keys.Index));
			}

			XmlElement text = new XmlText(Context3.n7ABC, group, group.Tree, label, FormatDefaults.ScriptKind.Ascii);
			var tab = new XmlElement(Context3.n7ACA, group, group.Tree);

			// Label size: MinWidth times the first run's Spacing (0.8 × 20 = 16), otherwise
			// MinHeight as given, otherwise the first run's Spacing. IsClipped forces the first
			// run's Spacing over all of these.
			if (style.ContainsKey<double>(CustomKeys.MinWidth))
			{
				group.Style.Set<double>(Keys.Spacing, style.Get<double>(CustomKeys.MinWidth) * firstStyle.Get<double>(Keys.Spacing));
			}
			else if (style.ContainsKey<double>(CustomKeys.MinHeight))
			{
				group.Style.Set<double>(Keys.Spacing, style.Get<double>(CustomKeys.MinHeight));
			}
			else if (firstStyle != null)
			{
				group.Style.Set<double>(Keys.Spacing, firstStyle.Get<double>(Keys.Spacing));
			}
			if (style.Get<bool>(CustomKeys.IsClipped) && firstStyle != null)
			{
				group.Style.Set<double>(Keys.Spacing, firstStyle.Get<double>(Keys.Spacing));
			}
			// The font comes from Caption, but IsLocked makes it take the first run's font
			// instead. For colour, the first run's BackColor is overridden by FillColor, and
			// IsHidden restores the first run's colour.
			if (style.ContainsKey<string>(CustomKeys.Caption))
			{
				group.Style.Set<string>(Keys.Hyperlink, style.Get<string>(CustomKeys.Caption));
			}
			if (style.ContainsKey<bool>(CustomKeys.IsLocked) && firstStyle != null)
			{
				group.Style.Set<string>(Keys.Hyperlink, firstStyle.Get<string>(Keys.Hyperlink));
			}
			if (firstStyle != null && firstStyle.ContainsKey<ColorValue>(Keys.BackColor))
			{
				group.Style.Set<ColorValue>(Keys.BackColor, firstStyle.Get<ColorValue>(Keys.BackColor));
			}
			if (style.ContainsKey<ColorValue>(CustomKeys.FillColor))
			{
				group.Style.Set<ColorValue>(Keys.BackColor, style.Get<ColorValue>(CustomKeys.FillColor));
			}
			if (style.ContainsKey<bool>(CustomKeys.IsHidden) && firstStyle != null)
			{
				group.Style.Set<ColorValue>(Keys.BackColor, firstStyle.Get<ColorValue>(Keys.BackColor));
			}
			// IsSelected marks this as a label group. GetLineSpacing leaves such groups out when
			// measuring line height.
			group.Style.Set<bool>(CustomKeys.IsSelected, true);
			group.Children.Add(text);
			group.Children.Add(tab);

			var groupElement = new ContentElement(group, this, paragraph, new List<ContentElement>(), ContentKind.Group, ContentState.Closed);
			var textElement = new ContentElement(text, this, groupElement, new List<ContentElement>(), ContentKind.Text, ContentState.Closed);
			var tabElement = new ContentElement(tab, this, groupElement, new List<ContentElement>(), ContentKind.Tab, ContentState.Closed);

			groupElement.Children3.Add(textElement);

			// The tab is added only for a non-null label. The text run is always added.
			if (label != null)
			{
				groupElement.Children3.Add(tabElement);
			}

			StyleProperties.SetFlag(tabElement, true);
			StyleProperties.SetEnabled(tabElement, false);

			// The label group's styles go through the same attachment and resolution as the
			// paragraph content.
			this.ApplyStyles(groupElement, shape);

			paragraph.Children3.Add(groupElement);

			foreach (var child in children)
			{
				paragraph.Children3.Add(child);
			}
		}

		private string GetNumberLabel(NumberingSpec numbering, StrokedShape shape, int index)
		{
			Dalronia.PresentationExport.Document2 shapeDocument = GetShapeDocument(shape);
			var generator = CreateNumberGenerator(numbering);

			if (generator != null)
			{
				// Reads the current counter for this level and advances it, then formats counter +
				// 1. A counter of 2 yields the string for 3. A numbering type without a generator
				// gives an empty label and leaves the counter unchanged.
				var count = shapeDocument.Resources[index];

				shapeDocument.Resources.Advance(index);

				return generator.GetString(count + 1);
			}

			return "";
		}

		private Dalronia.PresentationExport.Document2 GetShapeDocument(StrokedShape shape)
		{
			return (Dalronia.PresentationExport.Document2)shape.document;
		}

		public override double GetLineSpacing(ContentElement element, ChildCollection children)
		{
			var style = ((XmlElement)element.SourceNode).Style;

			// An explicit Tolerance is used as given. Otherwise the height is Scale × the tallest
			// group or text child that is not a label × 1.18: Scale 1 and height 20 give 23.6.
			if (style.ContainsKey<double>(Keys.Tolerance))
			{
				return style.Get<double>(Keys.Tolerance);
			}
			else
			{
				double maxHeight = 0;

				foreach (var box in children)
				{
					if (box.Style.Type == ContentKind.Group || box.Style.Type == ContentKind.Text)
					{
						if ((box.Content2 != null) && (box.Content2.SourceNode != null) && !((XmlElement)box.Content2.SourceNode).Style.Get<bool>(CustomKeys.IsSelected))
						{
							maxHeight = Math.Max(maxHeight, MeasureHeight(box.Content2));
						}
					}
				}

				return style.Get<double>(Keys.Scale) * maxHeight * 1.18;
			}
		}

		private NumberGenerator CreateNumberGenerator(NumberingSpec numbering)
		{
			// Picks a generator by numbering type. Every one starts at the spec's Start with an
			// empty prefix and a "." suffix; 34 and 31 differ only in the flag passed. Unknown
			// types return null.
			switch (numbering.Type.Type)
			{
				case 12:
					return new DecimalGenerator(numbering.Start, "", ".");
				case 34:
					return new RomanGenerator(numbering.Start, "", ".", true);
				case 31:
					return new RomanGenerator(numbering.Start, "", ".", false);
				case 5:
					return new LetterGenerator(numbering.Start, "", ".", "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
				case 2:
					return new LetterGenerator(numbering.Start, "", ".", "abcdefghijklmnopqrstuvwxyz");
				default:
					return null;
			}
		}

		private Style GetFirstStyle(List<ContentElement> elements)
		{
			foreach (var child in elements)
			{
				if (child != null && child.SourceNode != null)
				{
					return ((XmlElement)child.SourceNode).Style;
				}
			}

			return null;
		}

		private IMutableSideValues<Interval> GetBoundsExtents(BoundingBox bounds)
		{
			// Width goes in as the left value and height as the bottom minimum; the other sides
			// stay NaN.
			var extents = new SideMap<Interval>(new Interval(double.NaN), new Interval(double.NaN));

			extents[Side.Left].Value = bounds.Width;
			extents[Side.Bottom].min = bounds.Height;

			return extents;
		}

		internal void RefreshStyle(XmlElement element)
		{
			// Does nothing unless the element has a 620757506 child. Otherwise the style is
			// resolved before it is passed on, along with that child, to the TableBuilder.
			var child = element.SelectSingleNode(new int[] { 620757506 });
			if (child != null)
			{
				element.Style.Resolve();
				tableBuilder.n7ADD(child, element.Style);
			}
		}

		public void AddPageMarker(ICollection<ContentElement> elements, XmlTree tree)
		{
			// The marker is an open Group with no source parent, tagged with attribute value
			// "page". It is styled with no shape, so only its own style applies.
			var page = new XmlElement(Settings.n7AE0, null, tree);
			var pageElement = new ContentElement(page, this, bodyElement, new List<ContentElement>(), ContentKind.Group, ContentState.Open);
			StyleProperties.SetAttribute(pageElement, new AttributeValue(1, "page"));

			elements.Add(pageElement);
			ApplyStyles(pageElement, null);
		}

		internal void InitializeDocument(BoundingBox area)
		{
			// Creates the page root and the skipped body element that all later content hangs
			// under.
			var pageRoot = new ContentElement(null, this, null, new List<ContentElement>(), (ContentKind)(-1), ContentState.Open);
			bodyElement = new ContentElement(null, this, null, new List<ContentElement>(), (ContentKind)(-1), ContentState.Skipped);

			// One page reference is registered over the range up to int.MaxValue. The page covers
			// the given area and owns a single "body" flow marker.
			var references = new ReferenceList<ContentPage.Reference>(0, int.MaxValue);
			var reference = new ContentPage.Reference();

			var markers = new List<FlowMarker>();
			var sources = new TagMap<Tag, ContentSource>();
			var page = new ContentPage(new NodeBase(area.Left, area.Bottom, area.Right, area.Top), new NodeBase(0, 0, 0, 0), sources, markers) { n7844 = pageRoot };
			var bodies = new TagMap<Tag, ContentElement>(7);
			var bodySource = new ContentSource(tags.Intern("body"), new NodeBase(0, 0, 0, 0), Edges.Fill);

			bodies.Add(tags.Intern("body"), bodyElement);
			markers.Add(new FlowMarker(tags.Intern("body"), bodySource));
			reference.Add(default(bool?), default(bool?), default(bool?), default(bool?), default(bool?), default(bool?), page);
			references.AddRange(int.MaxValue, reference);

			// Registers the body element as the "body" flow of a new section group.
			var groups = new ContentGroups(this, pageRoot, references);
			groups.Flows.Add(tags.Intern("body"), bodyElement);

			Sections.Add(groups);
		}

		internal void AppendRootPage()
		{
			// Adds a page marker to the body, using the tree of the last built shape.
			AddPageMarker(bodyElement.Children3, this.document);
		}

		protected override void QueuePage(n7AE6 page)
		{
			// A page flagged n7AE7 is only held as pending and not processed yet.
			if (page.n7AE7)
			{
				pendingPage = page;

				return;
			}

			pendingPage = null;
			// Once any page has started, every later page is forced to state n7AEB and so is
			// always resolved.
			if (isStarted)
			{
				page.n2F66 = PageState.n7AEB;
			}
			switch (page.n2F66)
			{
				// An n7AEC page waits in deferredPages until there is a destination or a page has
				// started. Pages in states n37FC and n9E0F are dropped.
				case PageState.n7AEC:
					if (!hasDestination && !isStarted)
					{
						deferredPages.Add(page);
						break;
					}
					page.n7AEF();
					isStarted = true;
					resolvingPages.Add(page);
					break;
				case PageState.n7AEB:
					page.n7AEF();
					isStarted = true;
					resolvingPages.Add(page);
					break;
				case PageState.n37FC:
				case PageState.n9E0F:
					break;
			}
		}

		public void IndexPageContainers(int pageIndex)
		{
			// Dictionary.Add throws if this page index was indexed before, or if one page holds
			// two boxes with the same name.
			namedContainers.Add(pageIndex, new Dictionary<string, LayoutBox>());

			var page = (n7AE6)Pages[pageIndex];
			LayoutBox body = null;
			// Aligns the body box of the page, then walks its sections, columns and boxes, three
			// levels deep.
			page.n0451.PageView.TryGetValue(tags.Intern("body"), out body);
			body.ApplyAlignment(body.RenderContextOwner);
			foreach (var section in body.Children)
			{
				foreach (var column in section.Children)
				{
					foreach (var box in column.Children)
					{
						// Only Container and Placeholder boxes with non-empty text are recorded.
						// BuildFromSource and AddContentFromSource set that text to the shape id.
						if (box.Style.Kind == ContentKind.Container || box.Style.Kind == ContentKind.Placeholder)
						{
							string name = null;
							if (!string.IsNullOrEmpty(name = StyleProperties.GetText(box.Content2)))
							{
								namedContainers[pageIndex].Add(name, box);
							}
						}
					}
				}
			}
		}

		public void ProcessNamedContainer(BoundingBox bounds, int pageIndex, string name)
		{
			// An unknown page, an empty name or an unknown name does nothing.
			if (namedContainers.ContainsKey(pageIndex) && !string.IsNullOrEmpty(name) && namedContainers[pageIndex].ContainsKey(name))
			{
				var box = namedContainers[pageIndex][name];
				// The callback always returns the top-left corner of bounds. The origin is cleared
				// before the box is processed there.
				box.LayoutCallback = new LayoutBox.BlockBuilder(new AreaOriginProvider(bounds).ComputeOrigin);
				box.Origin = new Vector(0, 0);
				box.Process(new Vector(bounds.Left, bounds.Top), LayoutContext.Default);
			}
		}

		internal void ApplyNamedColors(ThemeProcessor theme)
		{
			// For every numbered style with an Anchor, a theme colour stored under the anchor's
			// text becomes its BackColor. Anchors with no matching colour are left unchanged.
			foreach (var entry in presentation.NumberedStyles)
			{
				var anchor = entry.Value.Get<AttributeValue>(Keys.Anchor);
				if (anchor != null)
				{
					var key = anchor.ToString();
					if (theme.Colors.ContainsKey(key))
					{
						entry.Value.Set<ColorValue>(Keys.BackColor, theme.Colors[key]);
					}
				}
			}
		}

		/// <summary>
		/// Supplies a fixed origin for ProcessNamedContainer.
		/// </summary>
		private class AreaOriginProvider
		{
			private BoundingBox bounds;

			public AreaOriginProvider(BoundingBox bounds)
			{
				this.bounds = bounds;
			}

			public Vector ComputeOrigin(LayoutBox box, Vector origin, LayoutContext context)
			{
				// Ignores the box, the origin and the context, and always returns the top-left
				// corner of the stored bounds.
				return new Vector(bounds.Left, bounds.Top);
			}
		}
	}
}
