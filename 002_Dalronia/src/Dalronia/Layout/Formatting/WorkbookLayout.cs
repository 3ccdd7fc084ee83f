/*
 * Turns an Xlsx package into paged layout content. The constructor finds the workbook part,
 * collects print areas from defined names, reads shared strings, and creates one CellGrid for each
 * accepted sheet entry, then loads each from XML. Prepare must run next: it builds the shared text
 * and border builders (PrepareText) and the stylesheet (LoadStyles). Then, for each sheet with
 * rows, it builds page templates with optional header and footer areas and turns every page-sized
 * cell range into a fixed-layout table of styled cell contents plus positioned images. Styling is
 * written into each node's ElementStyle, and the layout callbacks (Flags, CreateText, LayoutBox,
 * GetLayoutContext) read it back from there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalronia.Charting;
using Dalronia.Collections;
using Dalronia.Configuration;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Fonts;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Formatting.Descriptors;
using Dalronia.Formatting.Layout;
using Dalronia.IO;
using Dalronia.Numbering;
using Dalronia.Packaging;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Rendering;
using Dalronia.Styling;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;
using Alignment2 = Dalronia.Numbering.Alignment2;
using Border = Dalronia.Formatting.Border;
using BorderStyle = Dalronia.Formatting.BorderStyle;
using Style = Dalronia.Numbering.Style;
using FontFamilyList = Dalronia.Fonts.FontStack;
using StyleBorder = Dalronia.Styling.Border;
using StyleFont = Dalronia.Styling.Font;
using ValueType = Dalronia.Spreadsheet.Formulas.ValueType;


namespace Dalronia.Layout.Formatting
{
    using CellGrid = Dalronia.Charting.Xlsx.Formatting.CellGrid;
    using Geometry = Dalronia.TextData;
    using Alignment2 = Dalronia.Numbering.Alignment2;
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
    using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
    using Border2 = Dalronia.Xml.Styles.Style;
    using Brush2 = Dalronia.Drawing.Graphics.ClipRegion;
    using ElementNode = Dalronia.Numbering.StyledElement;
    using ContentKind = Dalronia.Formatting.Layout.ContentKind;
    using LayoutBox = Dalronia.Formatting.Layout.LayoutBox;
    using LayoutContext = Dalronia.Formatting.Layout.Direction;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    using Resource = Dalronia.IO.DataSource;
    using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
    using PublisherContext = Dalronia.Publisher.DocumentPublisher;
    using DocumentFormat = Dalronia.Components.ComponentGroup;
	using Cell = Dalronia.Formatting.Contents.Cell;
	using BorderRule = Dalronia.Xml.Styles.StyleLayer;
	/// <summary>
	/// Lays out an Xlsx workbook.
	/// </summary>
	internal class WorkbookLayout : ContentFormatter
	{
		/// <summary>
		/// Passed to the FontResolver that LoadStyles creates, so the value held when Prepare runs
		/// is the one used.
		/// </summary>
		public DocumentFormat Resources;
		/// <summary>
		/// Shared string nodes keyed by index. This stays null when the package has no shared
		/// strings relationship, yet cells of type 4 index into it by their parsed value.
		/// </summary>
		internal Dictionary<int, ElementNode> NodesById;
		/// <summary>
		/// Created in the constructor; CreateCellContent uses it to build content for shared string
		/// cells.
		/// </summary>
		private ContentFactory contentFactory;
		/// <summary>
		/// Null until LoadStyles runs inside Prepare; Flags uses it to resolve fonts for nodes with
		/// local name id 4510.
		/// </summary>
		private FontResolver fontResolver;
		/// <summary>
		/// Interns the area names ("body" and the header and footer names) that key areas, markers
		/// and area contents.
		/// </summary>
		private readonly TagTable tags = new TagTable(1, true) { AssignCodes = true };
		/// <summary>
		/// Holds an empty instance until LoadStyles replaces it, so Template returns that
		/// instance's Theme before Prepare.
		/// </summary>
		private StyleSheet styleSheet = new StyleSheet();
		/// <summary>
		/// Sheets in the order of the workbook's sheets element. Prepare, IsEmpty and
		/// FirstPrintedSheet all walk this order.
		/// </summary>
		private readonly List<CellGrid> sheets = new List<CellGrid>();

		#region Initialization

		/// <summary>
		/// Creates a Xlsx document from the xlsx file.
		/// </summary>
		/// <param name="source">Source of the document</param>
		/// <param name="options">Publisher context</param>
		/// <param name="renderer">Render context</param>
		/// <param name="document">Package part of the workbook</param>
		/// <param name="context">Bounds</param>
		public WorkbookLayout(Resource source, PublisherContext options, IRenderContext renderer, PackagePart document, BoundingBox context)
			: base(source, options, renderer, document, context)
		{
			// Takes the first root relationship of the office document type; any later match is
			// ignored.
			PackagePart workbookPart = null;
			foreach (KeyValuePair<string, PackageRelationship> pair in document.Package.RootRelationships)
			{
				if (pair.Value.Type == RelationshipType.OfficeDocument)
				{
					workbookPart = pair.Value.GetTargetPart();
					break;
				}
			}
			if (workbookPart == null)
			{
				throw new InvalidOperationException("Invalid document: workbook.xml not found.");
			}

			// These stay null when the element is missing or has no children, so an empty
			// definedNames element is treated like an absent one.
			IXmlNode nodeDefinedNames = null;
			IXmlNode nodeSheets = null;

			foreach (IXmlNode node in workbookPart.XmlContent.Children)
			{
				switch (node.Name.HashKey)
				{
					case 184550820: //definedNames
						if (node.Children != null && node.Children.Count > 0)
						{
							nodeDefinedNames = node;
						}
						break;
					case 184554143: //sheets
						if (node.Children != null && node.Children.Count > 0)
						{
							nodeSheets = node;
						}
						break;
				}
			}

			// A workbook without a non-empty sheets element is rejected before any sheet is
			// created.
			if (nodeSheets == null)
			{
				throw new InvalidOperationException("Invalid document: no <sheets> node");
			}

			// Maps a sheet name to the range text of its print area; sheets without one get no
			// entry.
			TagMap<string, string> printedRanges = new TagMap<string, string>();
			if (nodeDefinedNames != null)
			{
				foreach (IXmlNode node in nodeDefinedNames.Children)
				{
					// Only entries whose attribute 3537 reads _xlnm.Print_Area and that have
					// exactly one child are used, and that child must be a FlaggedElement not
					// marked as a single cell.
					if (node.Name.HashKey == 184550819 && node.Attributes.Get(3537).ToString() == "_xlnm.Print_Area" && node.Children.Count == 1)
					{
						var ex = node.Children[0] as FlaggedElement;
						if (ex != null && ex.SingleCell == false)
						{
							// Example: "'Q1 Data'!$A$1:$F$40" splits into "'Q1 Data'" and
							// "$A$1:$F$40"; the quotes are stripped, so the key is Q1 Data. Text
							// that splits into other than two parts is ignored.
							var pp = ex.Text.Split(new char[] { '!' });
							if (pp.Length == 2)
							{
								if (pp[0][0] == '\'' && pp[0][pp[0].Length - 1] == '\'')
									printedRanges[pp[0].Substring(1, pp[0].Length - 2)] = pp[1];
								else
									printedRanges[pp[0]] = pp[1];
							}
						}
					}
				}
			}

			// The loop does not break, so if several shared strings relationships exist the last
			// one wins.
			ElementNode sharedStrings = null;
			foreach (KeyValuePair<string, PackageRelationship> pair in document.Relationships)
			{
				if (pair.Value.Type == RelationshipType.SpreadsheetTypes.SharedStrings)
				{
					sharedStrings = (ElementNode)pair.Value.GetTargetPart().XmlContent;
				}
			}

			// NodesById keeps its previous value, null for a new instance, when no shared strings
			// part was found.
			var parser = new SharedStringReader();
			if (sharedStrings != null)
				NodesById = parser.Read(sharedStrings);

			contentFactory = new ContentFactory(this);

			foreach (IXmlNode node in nodeSheets.Children)
			{
				if (node.Name.HashKey == 184554130)
				{
					// A sheet entry is accepted when attribute 5119 is missing or its Type is 2;
					// every other entry is skipped.
					var attr = node.Attributes.Get(5119);
					if (attr == null || attr.Type == 2)
					{
						string sheetName = node.Attributes.Get(3537).ToString();
						string relationId = node.Attributes.Get(285215287).ToString();
						PackagePart sheetPart = null;
						// The relationship key must equal the entry's relation id and point to a
						// worksheet part; an entry with no such target adds no sheet.
						foreach (KeyValuePair<string, PackageRelationship> pair in workbookPart.Relationships)
						{
							if (pair.Key == relationId && pair.Value.Type == RelationshipType.SpreadsheetTypes.Worksheet)
							{
								sheetPart = pair.Value.GetTargetPart();
							}
						}
						if (sheetPart != null)
						{
							string printedRange;
							// TryGetValue leaves printedRange null for a sheet with no print area,
							// and CellGrid receives that null.
							printedRanges.TryGetValue(sheetName, out printedRange);
							sheets.Add(new CellGrid(sheetName, sheetPart, printedRange, this));
						}
					}
				}
			}

			// Loading starts only after every CellGrid has been created, one sheet after another
			// in list order.
			foreach (CellGrid sheet in sheets)
			{
				sheet.LoadFromXml();
			}
		}

		/// <summary>
		/// Returns the first sheet whose LastRow is above -1, which is the value for a sheet with
		/// no rows. Returns null when no sheet has rows.
		/// </summary>
		public CellGrid FirstPrintedSheet()
		{
			foreach (CellGrid sheet in sheets)
			{
				if (sheet.LastRow > -1)
				{
					return sheet;
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the same LastRow test as FirstPrintedSheet, so it returns true exactly when that
		/// method returns null.
		/// </summary>
		public bool IsEmpty()
		{
			foreach (CellGrid sheet in sheets)
			{
				if (sheet.LastRow > -1)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// NoWrap is set by ApplyAlignment as the inverse of WrapText, so a break before is allowed
		/// unless the cell format turns wrapping off.
		/// </summary>
		public override bool CanBreakBefore(ContentElement content)
		{
			return !((ElementNode)content.SourceNode).ElementStyle.Get<bool>(Keys.NoWrap);
		}

		/// <summary>
		/// Returns the ShrinkToFit flag that ApplyAlignment copies from the cell format.
		/// </summary>
		public override bool CanBreakAfter(ContentElement content)
		{
			return ((ElementNode)content.SourceNode).ElementStyle.Get<bool>(ExtendedKeys.ShrinkToFit);
		}

		#endregion

		/// <summary>
		/// These local name ids are the ones Flags marks Skipped and the parents under which a 4877
		/// node becomes an open Container.
		/// </summary>
		protected override bool IsStaticContent(ContentElement content)
		{
			if (content.SourceNode != null)
			{
				switch (content.SourceNode.Name.LocalNameId)
				{
					case 1895:
					case 1896:
					case 2081:
					case 2082:
					case 3728:
					case 3729:
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Before LoadStyles runs, this is the Theme of the empty StyleSheet made by the field
		/// initializer.
		/// </summary>
		public override ThemeColors Template
		{
			get { return styleSheet.Theme; }
		}

		/// <summary>
		/// Returns the text contained in the content.
		/// </summary>
		/// <param name="info">The content from which we receive the text.</param>
		/// <returns>The text contained in the content.</returns>
		protected internal override string GetSourceText(ContentElement info)
		{
			// Returns text only for local name ids 5302 and 5854, and only when the first child is
			// an XmlText. Any other case yields an empty string, which IsRightToLeft then scans as
			// having no characters.
			if (info.SourceNode == null)
			{
				return "";
			}
			int id = info.SourceNode.Name.LocalNameId;
			if (id == 5302 || id == 5854)
			{
				if (info.SourceNode.Children.Count > 0 && info.SourceNode.Children[0] is XmlText)
				{
					return ((XmlText)info.SourceNode.Children[0]).Text;
				}
			}
			return "";
		}

		#region Prepare()

		/// <summary>
		/// Processes all the xlsx data.
		/// </summary>
		public override void Prepare()
		{
			// Throws when no sheet has rows, so at least one section is produced below.
			if (IsEmpty())
			{
				throw new ArgumentException("workbook is empty!");
			}

			// PrepareText builds the Layout builder that CreateCellBorder uses. LoadStyles builds
			// the styleSheet whose CellFormats ApplyStyles indexes. Both must therefore run before
			// any cell content is created in the loop.
			PrepareText();
			LoadStyles();

			foreach (CellGrid sheet in sheets)
			{
				// Sheets without rows produce no section at all.
				if (sheet.LastRow == -1)
				{
					continue;
				}

				// contentSheet is the root of this sheet's page templates. zeroContent gathers one
				// Placeholder per kept page range plus the images, and is registered as the body
				// area's content.
				ContentElement contentSheet = new ContentElement(null, this, null, new List<ContentElement>(), ContentKind.None, ContentState.Open);
				ContentElement zeroContent = new ContentElement(null, this, null, new List<ContentElement>(), ContentKind.None, ContentState.Skipped);

				ReferenceList<ContentPage.Reference> references = new ReferenceList<ContentPage.Reference>(0, int.MaxValue);
				ContentPage.Reference reference = new ContentPage.Reference();
				List<FlowMarker> markers = new List<FlowMarker>();
				TagMap<Tag, ContentSource> areas = new TagMap<Tag, ContentSource>();
				EdgeValues rect;
				// With no scale the sheet margins are used as they are. At a scale of 100 the
				// formulas reduce to right = leftMargin + pageRight − pageLeft and bottom =
				// bottomMargin.
				if (double.IsNaN(sheet.Layout.Scale))
				{
					rect = sheet.Layout.Margins;
				}
				else
				{
					double right = sheet.Layout.Margins[Side.Left] + sheet.Layout.Page.Get(Side.Right) - sheet.Layout.Page.Get(Side.Left) * 100d / sheet.Layout.Scale;
					double bottom = sheet.Layout.Margins[Side.Bottom] + sheet.Layout.Page.Get(Side.Bottom) - sheet.Layout.Page.Get(Side.Bottom) * 100d / sheet.Layout.Scale;
					rect = new EdgeValues(sheet.Layout.Margins[Side.Left], bottom, right, sheet.Layout.Margins[Side.Top]);
				}
				// The body is docked Fill, which is the only dock for which GetDrawingSurface adds
				// a clip rectangle.
				ContentSource body = new ContentSource(tags.Intern("body"), rect, Edges.Fill);
				TagMap<Tag, ContentElement> areaContents = new TagMap<Tag, ContentElement>(7);
				markers.Add(new FlowMarker(tags.Intern("body"), body));
				areas.Add(tags.Intern("body"), body);

				// Page templates are built with zero margins; the sheet margins are already in the
				// body rectangle.
				CreatePages(sheet, contentSheet, reference, markers, new EdgeValues(0d, 0d), tags, areaContents, areas);
				// The single reference covers every page index up to int.MaxValue.
				references.AddRange(int.MaxValue, reference);
				ContentGroups sheetData = new ContentGroups(this, contentSheet, references);
				foreach (KeyValuePair<Tag, ContentElement> pair in areaContents)
				{
					sheetData.Areas.Add(pair.Key, pair.Value);
				}
				// The body area is added after the header and footer areas that CreatePages
				// collected.
				sheetData.Areas.Add(tags.Intern("body"), zeroContent);

				Sections.Add(sheetData);

				// Stores the scale as a fraction, e.g. 75 becomes 0.75. The value is left unset
				// when the scale is NaN.
				if (!double.IsNaN(sheet.Layout.Scale))
					contentSheet.Data = sheet.Layout.Scale / 100d;

				foreach (CellGrid.CellRangeEnumerator range in sheet.SplitIntoPages())
				{
					double offsetX, offsetY;
					GetRangeOffset(range, sheet, out offsetX, out offsetY);
					// RowIndex is taken from FirstColumn and ColumnNumber from FirstRow.
					// SetupTable repeats this same crossed assignment, so the two places must be
					// changed together.
					LayoutBox.CellPosition position = new LayoutBox.CellPosition
					{
						RowIndex = range.FirstColumn,
						OffsetLeft = offsetX,
						ColumnNumber = range.FirstRow,
						OffsetTop = offsetY
					};
					TableContent table = new TableContent
					{
						FixedLayout = true,
						Position = position,
						IsDoubleSized = sheet.IsDoubleSized
					};
					// The page names zeroContent as its parent but is only added to zeroContent's
					// children further down, once the table proves non-empty.
					ContentElement page = new ContentElement(null, this, zeroContent, table, ContentKind.Placeholder, ContentState.Open);

					// Images are appended to zeroContent before the page itself, and even when the
					// range turns out to have no cells.
					AddImages(zeroContent, sheet.GetShapesInRange(range), table);
					StyleProperties.SetAttribute(page, new AttributeValue(1, "page"));
					// GetLayoutContext reads this flag back and gives the page Centered
					// justification when the sheet is right-to-left.
					StyleProperties.SetVisible(page, sheet.RightToLeft);
					table.SetMode(Dalronia.Formatting.Contents.ContentLayout.Body);
					// Opens the first row before any cell is placed.
					table.BeginRow(null);

					int lastRow = -1;
					foreach (Cell cell in range)
					{
						// RowsSkipped, read at each cell, is the number of extra rows opened
						// before placing it, e.g. 2 gives two BeginRow calls.
						for (int i = 0; i < range.RowsSkipped; i++)
						{
							table.BeginRow(null);
						}
						if (cell == null)
						{
							table.AddEmptyCell();
						}
						else
						{
							// Tracks the lowest row a vertical span reaches. Example: CurrentRow 3
							// with RowSpan 4 gives 6, and the loop after the cells opens rows
							// until CurrentRow reaches 6.
							if (cell.RowSpan > 1)
							{
								lastRow = Math.Max(lastRow, table.CurrentRow + cell.RowSpan - 1);
							}
							ContentElement cellContent = CreateCellContent(cell, sheet, page);
							table.AddCell(cellContent, cell.RowSpan, cell.ColumnSpan);
						}
					}
					while (table.CurrentRow < lastRow)
					{
						table.BeginRow(null);
					}
					table.Flush();

					// A range is kept only if it has cells or shapes. SetupTable runs only for
					// kept ranges.
					if (table.Count != 0 || sheet.GetShapesInRange(range).Count != 0)
					{
						zeroContent.Children3.Add(page);
						SetupTable(table, range, sheet);
					}
				}

				// Runs after every range is built. ApplyBorders replaces the default CellBorders
				// that SetupTable gave cells with source nodes, and fills every null cell with
				// empty borders.
				foreach (ContentElement content in zeroContent.Children3)
				{
					if (content.Kind == ContentKind.Placeholder)
					{
						ApplyBorders((TableContent)content.Children3);
					}
				}
			}
		}

		private void CreatePages(CellGrid sheet, ContentElement contentSheet, ContentPage.Reference reference, List<FlowMarker> markers, EdgeValues margins, TagTable tags, TagMap<Tag, ContentElement> areaContents, TagMap<Tag, ContentSource> areas)
		{
			// Without a header/footer node there is one default page template for all pages.
			ElementNode headerFooter = (ElementNode)sheet.Layout.HeaderFooter;
			ContentPage defaultPage = new ContentPage(sheet.Layout.Page, margins, areas, markers) { Root = contentSheet };
			if (headerFooter == null)
			{
				reference.Add(null, null, null, null, null, null, defaultPage);
				return;
			}

			ElementNode firstHeader = headerFooter.SelectSingleNode(new int[] { 184551458 });
			ElementNode firstFooter = headerFooter.SelectSingleNode(new int[] { 184551457 });
			ElementNode oddHeader = headerFooter.SelectSingleNode(new int[] { 184553105 });
			ElementNode oddFooter = headerFooter.SelectSingleNode(new int[] { 184553104 });
			ElementNode evenHeader = headerFooter.SelectSingleNode(new int[] { 184551272 });
			ElementNode evenFooter = headerFooter.SelectSingleNode(new int[] { 184551271 });

			// A first-page template is added when a first header or first footer exists; the third
			// argument true selects it.
			if (firstHeader != null || firstFooter != null)
			{
				ContentPage firstPage = new ContentPage(sheet.Layout.Page, margins, areas, markers) { Root = contentSheet };
				Tag headerTag = tags.Intern("first-header");
				Tag footerTag = tags.Intern("first-footer");
				AddHeaderFooter(markers, areaContents, areas, firstHeader, firstFooter, headerTag, footerTag);
				reference.Add(null, null, true, null, null, null, firstPage);
			}

			Tag oddHeaderTag = tags.Intern("odd-header");
			Tag oddFooterTag = tags.Intern("odd-footer");
			// AddHeaderFooter does nothing for a null header or footer, so calling it
			// unconditionally is harmless.
			AddHeaderFooter(markers, areaContents, areas, oddHeader, oddFooter, oddHeaderTag, oddFooterTag);

			// With an even header or footer there are two templates, chosen by the first argument
			// true or false, and the method returns before the plain default is added.
			if (evenHeader != null || evenFooter != null)
			{
				ContentPage evenPage = new ContentPage(sheet.Layout.Page, margins, areas, markers) { Root = contentSheet };
				Tag headerTag = tags.Intern("first-header");
				Tag footerTag = tags.Intern("first-footer");
				AddHeaderFooter(markers, areaContents, areas, evenHeader, evenFooter, headerTag, footerTag);
				reference.Add(true, null, null, null, null, null, evenPage);
				reference.Add(false, null, null, null, null, null, defaultPage);
				return;
			}
			reference.Add(null, null, null, null, null, null, defaultPage);
		}

		private void AddHeaderFooter(List<FlowMarker> markers, TagMap<Tag, ContentElement> areaContents, TagMap<Tag, ContentSource> areas, ElementNode header, ElementNode footer, Tag headerTag, Tag footerTag)
		{
			// The header area is docked Top and the footer area Bottom; their EdgeValues mirror
			// each other, with −100 on the opposite side.
			if (header != null)
			{
				EdgeValues area = new EdgeValues(0d, -100d, 0d, 0d);
				AddArea(markers, areaContents, areas, headerTag, area, header, Edges.Top);
			}
			if (footer != null)
			{
				EdgeValues area = new EdgeValues(0d, 0d, 0d, -100d);
				AddArea(markers, areaContents, areas, footerTag, area, footer, Edges.Bottom);
			}
		}

		private void AddArea(List<FlowMarker> markers, TagMap<Tag, ContentElement> areaContents, TagMap<Tag, ContentSource> areas, Tag tag, EdgeValues area, ElementNode node, Edges dock)
		{
			// Registers one ContentSource under the tag in both areas and markers, then stores the
			// built content under the same tag for Prepare to copy into the section.
			ContentSource source = new ContentSource(tag, area, dock);
			areas.Add(tag, source);
			markers.Add(new FlowMarker(tag, source));
			ContentElement content = CreateAreaContent(node);
			areaContents.Add(tag, content);
		}

		private ContentElement CreateAreaContent(ElementNode node)
		{
			ContentElement content = new ContentElement(node, this, null, new List<ContentElement>(), ContentKind.Group, ContentState.Open);
			// Each child is cast to ElementNode, so a child of any other node type throws
			// InvalidCastException here.
			foreach (ElementNode child in node.Children)
			{
				BuildTree(child, content, (List<ContentElement>)content.Children3, false);
			}
			// Styles the whole built subtree once, after all children have been attached.
			ApplyStyles(content);
			return content;
		}

		private void AddImages(ContentElement page, IEnumerable<ImageItem> images, TableContent table)
		{
			foreach (ImageItem image in images)
			{
				// Converts the image position to one relative to the table's origin. Example:
				// image.Left 300 with OffsetLeft 250 gives left 50.
				double left = image.Left - table.Position.OffsetLeft;
				double top = image.Top - table.Position.OffsetTop;
				if (image.Content != null)
				{
					ElementNode node = null;
					// Only content whose local name id is 2366 or 4023 and which is an ElementNode
					// becomes an Image element; all other shapes are skipped.
					if (image.Content.Name.LocalName.Id == 2366 || image.Content.Name.LocalName.Id == 4023)
					{
						node = image.Content as ElementNode;
					}
					if (node != null)
					{
						ContentElement content = new ContentElement(node, this, page, new List<ContentElement>(), ContentKind.Image, ContentState.Open);
						page.Children3.Add(content);
						// Writes the image size into the source node's attributes, changing the
						// XML node itself.
						node.Attributes[AttributeNames.Width] = new NumberAttribute(image.Width);
						node.Attributes[AttributeNames.Height] = new NumberAttribute(image.Height);
						StyleProperties.SetSpacing(content, GetImageSize(image));
						StyleProperties.SetSize(content, left, top);
					}
				}
			}
		}

		private IMutableSideValues<Interval> GetImageSize(ImageItem image)
		{
			// Only the Right and Bottom entries carry the width and height; every other side stays
			// NaN.
			SideMap<Interval> size = new SideMap<Interval>(new Interval(double.NaN), new Interval(double.NaN));
			size[Side.Right].Value = image.Width;
			size[Side.Bottom].Value = image.Height;
			return size;
		}

		/// <summary>
		/// Sums the sizes of the columns and rows before the range. Example: FirstColumn 2 with
		/// widths 64 and 80 gives offsetX 144.
		/// </summary>
		private static void GetRangeOffset(CellGrid.CellRangeEnumerator range, CellGrid sheet, out double offsetX, out double offsetY)
		{
			offsetX = 0d;
			for (int i = 0; i < range.FirstColumn; i++)
				offsetX += sheet.ColumnWidths[i];
			offsetY = 0d;
			for (int i = 0; i < range.FirstRow; i++)
				offsetY += sheet.RowHeights[i];
		}

		#endregion

		#region Borders

		private static void ApplyBorders(TableContent table)
		{
			double width = 0d;
			SRgbColorSpace colorSpace = SRgbColorSpace.Instance;
			// A zero-width, all-zero colour border of style Empty stands in for every missing
			// side.
			Border borderEmpty = new Border(width, new ColorValue(colorSpace, new double[3]), BorderStyle.Empty, false);
			for (int i = 0; i < table.RowCount; i++)
			{
				for (int j = 0; j < table.Columns; j++)
				{
					if (table[i, j] == null)
					{
						table.CellBorders[i, j] = new TableContent.CellBorder(new SideMap<Border>(borderEmpty, borderEmpty));
					}
					else
					{
						// Each side is read from the cell's style, where ApplyBorder stored it.
						// Sides that are not set fall back to the empty border.
						Style locStyle = ((ElementNode)table[i, j].Element.SourceNode).ElementStyle;

						Border borderT = (Border)locStyle.Get<BorderLine>(Keys.BorderTopStyle);
						Border borderB = (Border)locStyle.Get<BorderLine>(Keys.BorderBottomStyle);
						Border borderR = (Border)locStyle.Get<BorderLine>(Keys.BorderRightStyle);
						Border borderL = (Border)locStyle.Get<BorderLine>(Keys.BorderLeftStyle);

						borderT = borderT ?? borderEmpty;
						borderB = borderB ?? borderEmpty;
						borderR = borderR ?? borderEmpty;
						borderL = borderL ?? borderEmpty;

						SideMap<Border> border = new SideMap<Border>(borderT, borderB, borderR, borderL);

						table.CellBorders[i, j] = new TableContent.CellBorder(border);
					}
				}
			}
		}

		// Flags never gives a node ContentKind.Placeholder: the sheet tables are built in Prepare
		// (BeginRow/AddCell, then SetupTable and ApplyBorders), not from a table element.
		protected override void BuildTable(ContentElement element, TableContent table)
		{
			throw new NotSupportedException();
		}

		private void SetupTable(TableContent table, CellGrid.CellRangeEnumerator range, CellGrid sheet)
		{
			// Replaces the Position set in Prepare with a new one whose offsets are summed again
			// here, using the same rule as GetRangeOffset.
			table.ColumnState = new LayoutBox.ColumnLayoutState { ColumnIndex = table.RowCount };
			table.InitializeColumns();
			table.Position = new LayoutBox.CellPosition { ColumnNumber = range.FirstRow, RowIndex = range.FirstColumn };
			for (int i = 0; i < range.FirstColumn; i++)
			{
				table.Position.OffsetLeft += sheet.ColumnWidths[i];
			}
			for (int i = 0; i < range.FirstRow; i++)
			{
				table.Position.OffsetTop += sheet.RowHeights[i];
			}
			for (int i = 0; i < table.Columns; i++)
			{
				// Table column i takes the width of sheet column FirstColumn + i.
				table.ColumnWidths[i] = sheet.ColumnWidths[i + range.FirstColumn];
			}

			double width = 0d;
			SRgbColorSpace colorSpace = SRgbColorSpace.Instance;
			Border borderEmpty = new Border(width, new ColorValue(colorSpace, new double[3]), BorderStyle.Empty, false);
			IMutableSideValues<Border> borders = new SideMap<Border>(borderEmpty, borderEmpty);
			for (int i = 0; i < table.RowCount; i++)
			{
				for (int j = 0; j < table.Columns; j++)
				{
					if (table[i, j] != null && table[i, j].Element.SourceNode != null)
					{
						// Cells without a source node keep whatever vertical alignment and borders
						// they already had.
						Style vel = ((ElementNode)table[i, j].Element.SourceNode).ElementStyle;
						table[i, j].VerticalAlignment = MapAlignment(vel.Get<Underline2>(Keys.VerticalDock));
						// Stores the sheet row height under Keys.Ratio, the key GetCellSpacing
						// reads as bottom spacing, and also as left spacing for DownRotated text.
						vel.Set<double>(Keys.Ratio, sheet.RowHeights[range.FirstRow + i]);
						table.CellBorders[i, j] = new TableContent.CellBorder(borders);
					}
				}
			}

			// Row i of the table takes the height of sheet row FirstRow + i, and every row gets
			// the same shared empty borders.
			for (int i = 0; i < table.RowCount; i++)
			{
				table.RowHeights[i] = sheet.RowHeights[i + range.FirstRow];
				table.Rows[i] = new TableContent.ColumnEntry(borders, double.NaN, double.NaN, null);
			}
			table.DefaultBorders = borders;
		}

		#endregion

		#region Styles

		private void ApplyStyles(ContentElement content)
		{
			ApplyStyles(content, 0, 0);
		}

		/// <summary>
		/// columnSpan and rowSpan reach only the top element; recursion into children passes 0 for
		/// both.
		/// </summary>
		private void ApplyStyles(ContentElement content, int columnSpan, int rowSpan)
		{
			if (content.SourceNode != null)
			{
				ElementNode node = (ElementNode)content.SourceNode;
				StyleProperties.SetStyle(content, node.ElementStyle);
				// Attribute 4556 holds an index into CellFormats, e.g. "3" applies CellFormats[3].
				// A value that parses as NaN skips the format.
				if (content.SourceNode.Attributes[4556] != null)
				{
					double styleIndex = NodeValues.GetNumber(node, 4556);
					if (!double.IsNaN(styleIndex))
					{
						ApplyCellStyle(node.ElementStyle, (ParagraphSettings)styleSheet.CellFormats[(int)styleIndex], styleSheet, columnSpan, rowSpan);
					}
				}
				// For a 4877 Container, attribute 2540's Type selects the horizontal alignment: 6
				// Left, 7 Right, 8 Center. Any other type sets nothing.
				if (content.SourceNode.Name.LocalNameId == 4877 && content.Kind == ContentKind.Container)
				{
					switch (content.SourceNode.Attributes[2540].Type)
					{
						case 6:
							node.ElementStyle.Set<Alignment2>(Keys.Alignment, Alignment2.Left);
							break;
						case 7:
							node.ElementStyle.Set<Alignment2>(Keys.Alignment, Alignment2.Right);
							break;
						case 8:
							node.ElementStyle.Set<Alignment2>(Keys.Alignment, Alignment2.Center);
							break;
					}
				}
				// Resolve runs after all Set calls on this node.
				node.ElementStyle.Resolve();
			}
			// Only Container elements get a border layout and cell spacing; every other kind gets
			// null and all-NaN spacing.
			StyleProperties.SetLayout(content, GetBorderLayout(content));
			StyleProperties.SetSpacing(content, GetMarginRange(content));
			if (content.Children3 != null)
			{
				foreach (ContentElement child in content.Children3)
				{
					if (child != null)
					{
						ApplyStyles(child);
					}
				}
			}
		}

		private IMutableSideValues<Interval> GetMarginRange(ContentElement content)
		{
			ContentKind kind = content.Kind;
			if (kind == ContentKind.Container)
			{
				return GetCellSpacing(content);
			}
			return new SideMap<Interval>(new Interval(double.NaN), new Interval(double.NaN));
		}

		private IMutableSideValues<Interval> GetCellSpacing(ContentElement content)
		{
			SideMap<Interval> spacing = new SideMap<Interval>(new Interval(double.NaN), new Interval(double.NaN));
			Style style = ((ElementNode)content.SourceNode).ElementStyle;
			// Example: a Ratio of 15 gives bottom spacing 15, and left spacing 15 as well when the
			// text is DownRotated.
			double ratio = style.Get<double>(Keys.Ratio);
			spacing[Side.Bottom].Value = ratio;
			if (style.Get<CollapseMode>(Keys.ListStyle) == CollapseMode.DownRotated)
			{
				spacing[Side.Left].Value = ratio;
			}
			return spacing;
		}

		private Border2 GetBorderLayout(ContentElement content)
		{
			ContentKind kind = content.Kind;
			if (kind == ContentKind.Container)
			{
				return CreateCellBorder(content);
			}
			return null;
		}

		public override bool TryIsEmpty(ContentElement element, out bool isEmpty)
		{
			// Climbs exactly three Parent3 levels, so the element must be nested at least that
			// deep or a NullReferenceException follows. A 4877 Container at that level is always
			// reported empty.
			ContentElement ancestor = element.Parent3.Parent3.Parent3;
			if (ancestor.SourceNode != null && ancestor.SourceNode.Name.LocalNameId == 4877 && ancestor.Kind == ContentKind.Container)
			{
				isEmpty = true;
				return true;
			}
			return base.TryIsEmpty(element, out isEmpty);
		}

		public override string GetDisplayName(ContentElement element)
		{
			// element.Data selects which child holds the text, defaulting to the first.
			XmlText textNode = element.SourceNode.Children[(int)(element.Data ?? 0)] as XmlText;
			if (textNode != null)
			{
				string text = textNode.Text;
				StringBuilder result = new StringBuilder();
				for (int i = 0; i < text.Length; i++)
				{
					// Handles the '&' codes: &P gives CurrentPage.Index + 1, &N gives Pages.Count
					// + 1, &D gives today's short date, and &Z is dropped with its letter. For &O
					// and any other letter only the '&' is dropped and the letter is kept.
					// Example: "Page &P" on page index 0 gives "Page 1".
					if (text[i] == '&')
					{
						if (i < text.Length - 1)
						{
							switch (text[i + 1])
							{
								case 'O':
									continue;
								case 'P':
									result.Append(CurrentPage.Index + 1);
									i++;
									continue;
								case 'N':
									result.Append(Pages.Count + 1);
									i++;
									continue;
								case 'Z':
									i++;
									continue;
								case 'D':
									result.Append(DateTime.Now.Date.ToShortDateString());
									i++;
									continue;
								default:
									continue;
							}
						}
						// A '&' that is the last character is kept as written.
						result.Append(text[i]);
					}
					else
					{
						result.Append(text[i]);
					}
				}
				return result.ToString();
			}
			return base.GetDisplayName(element);
		}

		private Border2 CreateCellBorder(ContentElement content)
		{
			Style style = ((ElementNode)content.SourceNode).ElementStyle;
			// The OutlineColor key holds the fill colour that ApplyCellStyle stored; it goes into
			// the shared Layout builder made in PrepareText before Create is called.
			Layout.SetColor(style.Get<ColorValue>(Keys.OutlineColor), 0);
			return Layout.Create();
		}

		public static void ApplyCellStyle(Style style, ParagraphSettings format, StyleSheet styleSheet, int columnSpan, int rowSpan)
		{
			if (format == null)
			{
				return;
			}
			// A referenced cell style (Level not −1) is applied first, so this format's own
			// settings are applied after it.
			if (format.Level != -1)
			{
				ApplyCellStyle(style, styleSheet.GetCellStyle(format.Level), styleSheet, 0, 0);
			}
			// Each part of the format applies only when its flag is set and its index is not −1.
			// Without alignment data only the default bottom vertical dock is set.
			if (format.Wrap && format.Alignment != null)
			{
				ApplyAlignment(format, style);
			}
			else
			{
				ApplyDefaultAlignment(format, style);
			}
			if (format.Hyphenate && format.MinLines != -1)
			{
				// Copies the referenced stylesheet border before applying it.
				StyleBorder border = new StyleBorder((StyleBorder)styleSheet.Borders[format.MinLines]);
				ApplyBorder(style, border);
			}
			if (format.KeepTogether && format.Columns != -1)
			{
				StyleFont font = (StyleFont)styleSheet.Fonts[format.Columns];
				ApplyFont(style, font);
			}
			if (format.Justify && format.MaxLines != -1)
			{
				ColorValue fill = (ColorValue)styleSheet.Fills[format.MaxLines];
				if (fill != null)
				{
					style.Set<ColorValue>(Keys.OutlineColor, fill);
				}
			}
			// Uses the stylesheet number format for format.Number. When none is found it stores a
			// new NumberedText carrying only that number.
			if (format.KeepWithNext)
			{
				NumberedText numberFormat = styleSheet.GetNumberFormat(format.Number);
				if (numberFormat != null)
				{
					style.Set<NumberedText>(ExtendedKeys.NumberFormat, numberFormat);
					return;
				}
				style.Set<NumberedText>(ExtendedKeys.NumberFormat, new NumberedText { Number = format.Number });
			}
		}

		public override void GetDrawingSurface(out Brush2 clip, Vector offset, LayoutBox box)
		{
			base.GetDrawingSurface(out clip, offset, box);
			// Only frames docked Fill, such as the sheet body, get an extra rectangle clip; header
			// and footer frames keep the base clip.
			if (((FormatElement)box.GetParent(ContentKind.Frame)).Dock != Edges.Fill)
			{
				return;
			}
			// Creates a clip when the base returned none, so the rectangle can always be added.
			if (clip == null)
			{
				clip = new Brush2();
			}
			ClipPath<double> path = new ClipPath<double>();
			BoundingBox bounds = box.Offsets.content.Clone().ToRectangle(offset, box.Edges);
			path.Rect(bounds.Left, bounds.Bottom, bounds.Right, bounds.Top);
			clip.Items.Add(path);
		}

		public override int GetLevel(ContentElement content)
		{
			Style style = ((ElementNode)content.SourceNode).ElementStyle;
			if (style != null)
			{
				// Maps Left to 0, Center to 1 and Right to 2; an unset or other alignment also
				// gives 0. The base is used only when the style is null.
				switch (style.Get<Alignment2>(Keys.Alignment))
				{
					case Alignment2.Left:
						return 0;
					case Alignment2.Right:
						return 2;
					case Alignment2.Center:
						return 1;
					default:
						return 0;
				}
			}
			return base.GetLevel(content);
		}

		private static void ApplyDefaultAlignment(ParagraphSettings format, Style style)
		{
			// Sets only the bottom vertical dock and leaves horizontal alignment unset, so
			// CreateCellContent can choose it from the value type.
			style.Set<Underline2>(Keys.VerticalDock, Underline2.Bottom);
		}

		private static void ApplyAlignment(ParagraphSettings format, Style style)
		{
			style.Set<Alignment2>(Keys.Alignment, format.Alignment.Horizontal);
			style.Set<Underline2>(Keys.VerticalDock, format.Alignment.Vertical);

			CollapseMode textRotation = CollapseMode.Horizontal;
			// Only rotations of 0, 90 and −90 are mapped; any other value stays Horizontal.
			switch (format.Alignment.TextRotation)
			{
				case 0:
					textRotation = CollapseMode.Horizontal;
					break;
				case 90:
					textRotation = CollapseMode.DownRotated;
					break;
				case -90:
					textRotation = CollapseMode.UpRotated;
					break;
			}

			style.Set<CollapseMode>(Keys.ListStyle, textRotation);
			style.Set<bool>(Keys.NoWrap, !format.Alignment.WrapText);
			style.Set<bool>(ExtendedKeys.ShrinkToFit, format.Alignment.ShrinkToFit);
		}

		private static void ApplyBorder(Style style, StyleBorder border)
		{
			style.Set<BorderLine>(Keys.BorderLeftStyle, border.Top);
			style.Set<BorderLine>(Keys.BorderTopStyle, border.Left);
			style.Set<BorderLine>(Keys.BorderRightStyle, border.Right);
			style.Set<BorderLine>(Keys.BorderBottomStyle, border.Bottom);
		}

		private static void ApplyFont(Style style, StyleFont font)
		{
			style.Set<StyleFont>(ExtendedKeys.Font, font);
		}

		/// <summary>
		/// Values 1 and 5 give Double, 3 and 4 give Accounting, and 2 or any other value gives
		/// None.
		/// </summary>
		private static BorderStyle2 GetDecorationStyle(int underline)
		{
			switch (underline)
			{
				case 5:
					return BorderStyle2.Double;
				case 1:
					return BorderStyle2.Double;
				case 2:
					return BorderStyle2.None;
				case 3:
					return BorderStyle2.Accounting;
				case 4:
					return BorderStyle2.Accounting;
				default:
					return BorderStyle2.None;
			}
		}

		private void LoadStyles()
		{
			ElementNode stylesNode = null;
			ElementNode themeNode = null;
			// The loop does not break, so the last styles and theme relationships win; themeNode
			// stays null when no theme part exists.
			foreach (KeyValuePair<string, PackageRelationship> pair in Document2.Relationships)
			{
				if (pair.Value.Type == RelationshipType.Styles)
				{
					stylesNode = (ElementNode)pair.Value.GetTargetPart().XmlContent;
				}
				if (pair.Value.Type == RelationshipType.Theme)
				{
					themeNode = (ElementNode)pair.Value.GetTargetPart().XmlContent;
				}
			}

			ThemeReader themeReader = new ThemeReader();
			// Replaces the stylesheet; FontResolver.Load is then given the styles node and this
			// new instance.
			styleSheet = new StyleSheet();
			styleSheet.Theme = themeReader.ReadThemeColors(themeNode);
			fontResolver = new FontResolver(Resources);
			fontResolver.Load(stylesNode, styleSheet);
		}

		#endregion

		#region Cells

		private ContentElement CreateCellContent(Cell cell, CellGrid sheet, ContentElement parent)
		{
			// Builds Container (cell.Content), then a Block2 child, then text or shared-string
			// content. An empty cell is styled and returned without a block.
			ContentElement content = new ContentElement(cell.Content, this, parent, new List<ContentElement>(), ContentKind.Container, ContentState.Open);
			if (cell.Content.Children.Count == 0)
			{
				ApplyStyles(content, cell.ColumnSpan, cell.RowSpan);
				return content;
			}

			ContentElement block = new ContentElement(null, this, content, new List<ContentElement>(), ContentKind.Block2, ContentState.Open);
			content.Children3.Add(block);

			ElementNode valueNode = cell.Content.SelectSingleNode(new int[] { 184555230 });
			ValueType valueType = ValueType.None;
			// Without an XmlText value, the cell keeps an empty block and is styled.
			if (valueNode == null || valueNode.Children.Count == 0 || !(valueNode.Children[0] is XmlText))
			{
				ApplyStyles(content, cell.ColumnSpan, cell.RowSpan);
				return content;
			}

			XmlText valueText = (XmlText)valueNode.Children[0];
			string text = valueText.Text;
			var typeAttribute = cell.Content.Attributes[5302];
			// Attribute 5302's Type selects the cell kind and defaults to 1 when missing. Any type
			// not handled below leaves the block empty and skips ApplyStyles.
			int cellType = typeAttribute == null ? 1 : typeAttribute.Type;
			switch (cellType)
			{
				case 1:
				case 5:
					AddTextContent(valueNode, block);
					ApplyStyles(content, cell.ColumnSpan, cell.RowSpan);
					// FormatValue runs after ApplyStyles has applied the cell format, and its
					// result overwrites the value text in place.
					valueText.Text = FormatValue(cell, valueNode, text, out valueType);
					break;
				case 4:
					// The value text is a shared string index, e.g. "7" gives NodesById[7]. A
					// non-numeric text or a missing key throws.
					ContentElement shared = contentFactory.Create(NodesById[int.Parse(text)]);
					shared.Parent3 = block;
					block.Children3.Add(shared);
					((ElementNode)shared.SourceNode).Parent = cell.Content;
					ApplyStyles(content, cell.ColumnSpan, cell.RowSpan);
					break;
				case 6:
					AddTextContent(valueNode, block);
					ApplyStyles(content, cell.ColumnSpan, cell.RowSpan);
					text = FormatValue(cell, valueNode, text, out valueType);
					if (sheet.IsDoubleSized)
					{
						valueText.Text = text;
					}
					else
					{
						// Outside double-sized sheets, the formatted text "True" is shown as TRUE
						// and any other text as FALSE.
						valueText.Text = text == "True" ? "TRUE" : "FALSE";
					}
					break;
			}

			Style cellStyle = cell.Content.ElementStyle;
			// An explicit alignment from the cell format is kept; otherwise double-sized sheets
			// align left. Other sheets align by value type: strings left, numbers right, booleans
			// and errors center. Type None leaves it unset, as on the shared-string path.
			if (!cellStyle.ContainsKey<Alignment2>(Keys.Alignment))
			{
				if (sheet.IsDoubleSized)
				{
					cellStyle.Set<Alignment2>(Keys.Alignment, Alignment2.Left);
				}
				else
				{
					switch (valueType)
					{
						case ValueType.String:
						case ValueType.InlineString:
							cellStyle.Set<Alignment2>(Keys.Alignment, Alignment2.Left);
							break;
						case ValueType.Number:
							cellStyle.Set<Alignment2>(Keys.Alignment, Alignment2.Right);
							break;
						case ValueType.Boolean:
						case ValueType.Error:
							cellStyle.Set<Alignment2>(Keys.Alignment, Alignment2.Center);
							break;
					}
				}
			}
			return content;
		}

		private ContentElement AddTextContent(ElementNode valueNode, ContentElement block)
		{
			ContentElement textContent = new ContentElement(valueNode, this, null, new List<ContentElement>(), ContentKind.Text, ContentState.Closed);
			// The parent is set after construction because the constructor was given null.
			textContent.Parent3 = block;
			block.Children3.Add(textContent);
			return textContent;
		}

		private static string FormatValue(Cell cell, ElementNode valueNode, string text, out ValueType valueType)
		{
			NumberedText numberFormat = valueNode.ElementStyle.Get<NumberedText>(ExtendedKeys.NumberFormat);
			FormulaToken token;
			// A parsed cell.Value token is preferred; otherwise a token is created from the raw
			// text. Each call uses a fresh FormulaContext.
			if (!ReferenceEquals(cell.Value, null))
			{
				token = cell.Value;
			}
			else
			{
				token = FormulaToken.Create(text);
			}
			return FormatConverter.Format(token, numberFormat, new FormulaContext(), out valueType);
		}

		#endregion

		#region Formatting

		protected override void Flags(
			IXmlNode schemaNode, ContentElement parent,
			bool isAppendable,
			out bool CreateNewPage,
			out ContentState type, out ContentKind typeComposite,
			out bool isOver_write, out bool isOut_write,
			out bool isBreakAvoid)
		{
			isBreakAvoid = false;
			// The static ids are skipped. 5302 is a closed Text. 2789 and 4254 are closed Groups
			// that start a new page. 4877 is an open Container under a static parent and a closed
			// Group elsewhere. Any other id is skipped.
			switch (schemaNode.Name.LocalNameId)
			{
				case 1895:
				case 1896:
				case 2081:
				case 2082:
				case 3728:
				case 3729:
					CreateNewPage = false;
					type = ContentState.Skipped;
					typeComposite = ContentKind.None;
					isOver_write = true;
					isOut_write = false;
					break;
				case 2789:
					CreateNewPage = true;
					type = ContentState.Closed;
					typeComposite = ContentKind.Group;
					isOver_write = false;
					isOut_write = false;
					break;
				case 5302:
					CreateNewPage = false;
					type = ContentState.Closed;
					typeComposite = ContentKind.Text;
					isOver_write = false;
					isOut_write = true;
					break;
				case 4254:
					CreateNewPage = true;
					type = ContentState.Closed;
					typeComposite = ContentKind.Group;
					isOver_write = false;
					isOut_write = false;
					break;
				case 4877:
					switch (schemaNode.Parent.Name.LocalNameId)
					{
						case 1895:
						case 1896:
						case 2081:
						case 2082:
						case 3728:
						case 3729:
							CreateNewPage = false;
							type = ContentState.Open;
							typeComposite = ContentKind.Container;
							isOver_write = false;
							isOut_write = false;
							break;
						default:
							CreateNewPage = true;
							type = ContentState.Closed;
							typeComposite = ContentKind.Group;
							isOver_write = false;
							isOut_write = false;
							break;
					}
					break;
				case 4510:
					CreateNewPage = true;
					type = ContentState.Closed;
					typeComposite = ContentKind.None;
					isOver_write = true;
					isOut_write = true;
					// Besides setting flags, this case writes the resolved font into the parent
					// node's style.
					StyleFont font = fontResolver.ResolveFont((ElementNode)schemaNode);
					ApplyFont(((ElementNode)schemaNode.Parent).ElementStyle, font);
					break;
				default:
					CreateNewPage = false;
					type = ContentState.Skipped;
					typeComposite = ContentKind.None;
					isOver_write = true;
					isOut_write = true;
					break;
			}
		}

		protected internal override void PrepareText()
		{
			// Runs its body only once; later calls return because textBuilder is already set.
			if (textBuilder != null)
			{
				return;
			}

			Set<Geometry.SimpleFuzzy> frames = new Set<Geometry.SimpleFuzzy>();
			frames.Add((Geometry.SimpleFuzzy)Geometry.Empty);

			Set<Geometry.Data> setData = new Set<Geometry.Data>();
			setData.Add(Geometry.DefaultBoxData);

			Set<FontFamilyList> familyBlock = new Set<FontFamilyList>();
			Set<FontDescriptor> descriptorBlock = new Set<FontDescriptor>();
			Set<TextStyle> styleBlock = new Set<TextStyle>();

			Style = new Geometry.SimpleFuzzy.SimpleBuilder(new Geometry.Data.TriangularBuilder(setData, new Geometry.Data(0d, int.MaxValue)), frames, (Geometry.SimpleFuzzy)Geometry.Create(0d, int.MaxValue, false));
			Layout = new Border2.ElementStyleBuilder(null, new Set<Border2>(), null, new Set<BorderRule>());

			FontDescriptor.FontDescriptorBuilder descriptorBuilder = new FontDescriptor.FontDescriptorBuilder(descriptorBlock, new FontFamilyList.Builder(familyBlock));
			Geometry.Data.TriangularBuilder dataBuilder = new Geometry.Data.TriangularBuilder(setData, new Geometry.Data(double.NaN, int.MaxValue));
			Geometry.SimpleFuzzy.SimpleBuilder frameBuilder = new Geometry.SimpleFuzzy.SimpleBuilder(dataBuilder, frames, new Geometry.SimpleFuzzy(dataBuilder.Initial, false));

			// Defaults are Calibri at 11.04, weight 400, normal style and no decoration.
			// textSource built from them becomes the BaseStyle before the builder is reset.
			textBuilder = new TextStyle.StyleBuilder(styleBlock, null, frameBuilder, descriptorBuilder, (PublisherFontSettings)Renderer.Factory.Settings[PageSetting.Margins], 0.7443);
			textBuilder.FontDescriptor.Families.Add("Calibri");
			textBuilder.FontSize = 11.04;
			textBuilder.ExplicitLength = double.NaN;
			textBuilder.FontDescriptor.Size = 100d;
			textBuilder.FontDescriptor.Style = FontStyle.Normal;
			textBuilder.FontDescriptor.Smoothing = FontSmoothing.Normal;
			textBuilder.FontDescriptor.Weight = 400;
			textBuilder.Width = TextDirection.Start;
			textBuilder.Decoration = TextDecoration.None;
			textBuilder.HasOutline = true;
			textBuilder.IsFlagged = false;
			textBuilder.Variant = TextAlignment2.Start2;
			textBuilder.IsSynthetic = false;
			textSource = textBuilder.Create();
			textBuilder.BaseStyle = textSource;
			textBuilder.Reset();
		}

		protected internal override TextStyle CreateText(ContentElement content, TextStyle inherited)
		{
			if (content.SourceNode != null)
			{
				ElementNode infoNode = (ElementNode)content.SourceNode;
				Style nsty = infoNode.ElementStyle;
				StyleFont theirStyle = null;
				if (nsty.ContainsKey<StyleFont>(ExtendedKeys.Font))
				{
					theirStyle = nsty.Get<StyleFont>(ExtendedKeys.Font);
				}
				// Overrides are written onto the shared textBuilder, and nothing here resets it
				// before they are applied.
				if (theirStyle != null)
				{
					if (!double.IsNaN(theirStyle.Size))
					{
						textBuilder.FontSize = theirStyle.Size;
					}
					bool? bold = theirStyle.Bold;
					// Only an explicit true sets weight 700 or italic; false and null change
					// nothing.
					if (bold.GetValueOrDefault() && bold.HasValue)
					{
						textBuilder.FontDescriptor.Weight = 700;
					}
					bool? italic = theirStyle.Italic;
					if (italic.GetValueOrDefault() && italic.HasValue)
					{
						textBuilder.FontDescriptor.Style = FontStyle.Italic;
					}
					string nameFont = string.Empty;
					if (!string.IsNullOrEmpty(theirStyle.Name))
					{
						nameFont = theirStyle.Name;
					}
					if (!string.IsNullOrEmpty(nameFont))
					{
						// A non-empty font name replaces the whole family list with that one
						// family.
						textBuilder.FontDescriptor.Families.Reset();
						textBuilder.FontDescriptor.Families.Add(new FontFamily(nameFont));
					}
					// Colour, visibility and underline are stored as style keys on the node rather
					// than on the builder; the underline type is mapped through
					// GetDecorationStyle.
					if (theirStyle.Color != null)
					{
						nsty.Set<ColorValue>(Keys.BackColor, theirStyle.Color);
					}
					bool? visible = theirStyle.Visible;
					if (visible.HasValue)
					{
						nsty.Set<bool>(Keys.Selectable, theirStyle.Visible.Value);
					}
					if (theirStyle.Pitch != null)
					{
						nsty.Set<BorderStyle2>(Keys.TextDecoration, GetDecorationStyle(theirStyle.Pitch.Type));
					}
				}
				return textBuilder.Create();
			}
			// Without a source node, uses the inherited style, or the builder's inherited style
			// when that is null.
			return inherited ?? textBuilder.InheritedStyle;
		}

		protected override bool TryAbsorb(ContentElement content, bool CreateNewPage)
		{
			// Never absorbs content, whatever CreateNewPage holds.
			return false;
		}

		public override BoxModel BuildFormatResult(IXmlNode schemaNode, FormatElement box, bool DisableWordLevelBreaks, bool CreateNewPage, bool JustItFitNotSplit, bool KeepContentTogether, bool BreakAvoid, ContextState state)
		{
			if (schemaNode != null && schemaNode.Name != null)
			{
				var id = schemaNode.Name.LocalNameId;
				// Local name id 677 gets the padded image box; every other node uses the base.
				if (id == 677)
				{
					return BuildImageBox(schemaNode, box, DisableWordLevelBreaks, CreateNewPage, JustItFitNotSplit, KeepContentTogether, BreakAvoid, state);
				}
			}
			return base.BuildFormatResult(schemaNode, box, DisableWordLevelBreaks, CreateNewPage, JustItFitNotSplit, KeepContentTogether, BreakAvoid, state);
		}

		private BoxModel BuildImageBox(IXmlNode schemaNode, FormatElement box, bool DisableWordLevelBreaks, bool CreateNewPage, bool JustItFitNotSplit, bool KeepContentTogether, bool BreakAvoid, ContextState state)
		{
			Margin zeroMarginTopBottom = new LengthMargin(0d, false, false);
			IMutableSideValues<Margin> margin = new SideMap<Margin>(zeroMarginTopBottom, zeroMarginTopBottom);
			IMutableSideValues<Border> border = BoxModel.EmptyBorders;
			IMutableSideValues<Padding> padding = null;
			double height = MeasureHeight((ContentElement)schemaNode);
			double ratio = 5.8;
			// Padding is height / 5.8, e.g. a height of 29 gives 5. Margins are zero and borders
			// empty.
			Padding paddingLR = new Padding(height / ratio, false);
			padding = new SideMap<Padding>(paddingLR, paddingLR);

			BoxModel result = new FramedCellLayout(box, new EdgeValues(), margin, border, padding);
			return result;
		}

		public override LayoutBox LayoutBox(ContentElement content, LayoutBox parent, ContextState state, ContentPosition position, ContentKind kind)
		{
			if (content != null)
			{
				// Kinds not listed here, and null content, fall through; they get a Placeholder
				// only at a LineContentPosition and otherwise throw.
				switch (kind)
				{
					case ContentKind.Block:
						return new FormatElement(this, WmlElementDescriptor.InlineGroup, parent, content, GetLayoutContext(parent.Edges, content, state), state);
					case ContentKind.Ancestor:
						return new FormatElement(this, WmlElementDescriptor.SpacerStart, parent, content, (IXmlNode)content, parent.Edges, state);
					case ContentKind.Cell:
						return new FormatElement(this, WmlElementDescriptor.SpacerEnd, parent, content, (IXmlNode)content, parent.Edges, state);
					case ContentKind.Group:
						// An open Group lays out as InlineGroup and a closed one as FloatingGroup.
						if (!content.Style.IsClosed)
						{
							return new FormatElement(this, WmlElementDescriptor.InlineGroup, parent, content, GetLayoutContext(parent.Edges, content, state), state);
						}
						return new FormatElement(this, WmlElementDescriptor.FloatingGroup, parent, content, GetLayoutContext(parent.Edges, content, state), state);
					case ContentKind.Block2:
						return new FormatElement(this, WmlElementDescriptor.InlineShape, parent, content, GetLayoutContext(parent.Edges, content, state), state);
					case ContentKind.Image:
						return new FormatElement(this, WmlElementDescriptor.ImageDeferred, parent, content, GetLayoutContext(parent.Edges, content, state), state);
					case ContentKind.Text:
						return new FormatElement(this, WmlElementDescriptor.Text, parent, content, GetLayoutContext(parent.Edges, content, state), state);
					case ContentKind.Placeholder:
						return new FormatElement(this, WmlElementDescriptor.NoContent, parent, content, GetLayoutContext(parent.Edges, content, state), state);
					case ContentKind.Container:
						// A 4877 Container becomes a DeferredFrame and any other Container an
						// InlineContainer.
						if (content.SourceNode.Name.LocalNameId == 4877)
						{
							return new FormatElement(this, WmlElementDescriptor.DeferredFrame, parent, content, GetLayoutContext(parent.Edges, content, state), state);
						}
						return new FormatElement(this, WmlElementDescriptor.InlineContainer, parent, content, GetLayoutContext(parent.Edges, content, state), state);
					case ContentKind.Tab:
						return new FormatElement(this, WmlElementDescriptor.Tab, parent, content, GetLayoutContext(parent.Edges, content, state), state);
				}
			}

			if (position is LineContentPosition)
			{
				return new FormatElement(this, WmlElementDescriptor.Placeholder, parent, content, GetLayoutContext(parent.Edges, content, state), state);
			}
			throw new InvalidOperationException();
		}

		private LayoutContext GetLayoutContext(LayoutContext format, ContentElement content, ContextState state)
		{
			if (content == null)
				return format;

			// A closed Group inside an open parent is centered when any nested Word holds
			// right-to-left text.
			if (content.Kind == ContentKind.Group && content.Style.IsClosed && content.Parent3.Style.IsOpen)
				return LayoutContext.Create(format.Orientation, ContainsRightToLeft(content) ? Justification.Centered : Justification.Unspecified);

			if (content.Kind == ContentKind.Word && content.Style.IsClosed)
			{
				if (IsRightToLeft(content))
				{
					return LayoutContext.Create(format.Orientation, Justification.Centered);
				}
				return LayoutContext.Create(format.Orientation, Justification.Unspecified);
			}

			// A Placeholder is centered only when its visible flag is true; Prepare sets that flag
			// from the sheet's RightToLeft.
			if (content.Kind == ContentKind.Placeholder)
			{
				bool? visible = StyleProperties.GetVisible(content);
				if (visible.GetValueOrDefault() && visible.HasValue)
				{
					return LayoutContext.Create(format.Orientation, Justification.Centered);
				}
			}

			// A 677 Container is turned by ±90 degrees for DownRotated or UpRotated text, the
			// value that ApplyAlignment stored.
			if (content.Kind == ContentKind.Container)
			{
				var id = content.SourceNode.Name.LocalNameId;
				if (id == 677)
				{
					Style styleTXT = StyleProperties.GetStyle(content);
					if (styleTXT != null && styleTXT.ContainsKey<CollapseMode>(Keys.ListStyle))
					{
						switch (styleTXT.Get<CollapseMode>(Keys.ListStyle))
						{
							case CollapseMode.Horizontal:
								return LayoutContext.Create(format.Orientation, format.Axis);
							case CollapseMode.DownRotated:
								return LayoutContext.Create(format.Orientation + 90, format.Axis);
							case CollapseMode.UpRotated:
								return LayoutContext.Create(format.Orientation - 90, format.Axis);
						}
					}
				}
			}

			return format;
		}

		private bool ContainsRightToLeft(ContentElement content)
		{
			// Searches nested Groups depth-first and stops at the first right-to-left Word.
			foreach (ContentElement element in content.Children3)
			{
				if (element.Kind == ContentKind.Group && ContainsRightToLeft(element))
				{
					return true;
				}
				if (element.Kind == ContentKind.Word && IsRightToLeft(element))
				{
					return true;
				}
			}
			return false;
		}

		private bool IsRightToLeft(ContentElement content)
		{
			// A Word is tested on its ToString text; anything else uses GetSourceText.
			string cell = content.Kind == ContentKind.Word ? content.ToString() : GetSourceText(content);

			foreach (char ch in cell)
			{
				// Tests for characters in the Unicode Arabic block, U+0600 to U+06FF.
				if ('\u0600' <= ch && ch <= '\u06FF')
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		/// <summary>
		/// Returns the internal list itself, not a copy, so changes made by callers affect Prepare.
		/// </summary>
		public List<CellGrid> SheetList
		{
			get { return sheets; }
		}
	}
}
