/*
 * Turns a parsed markup document into the content tree, text styles and layout boxes used by the
 * page formatter, and builds a PDF outline from its headings. Prepare builds the tree under the
 * first document child with name code 512 and cuts it wherever an element's page attribute names a
 * page declared in the style sheet. It then normalizes each piece and adds it to sections together
 * with the page reference it should be laid out on. Flags decides, node by node, the content kind,
 * the open or closed state and what is skipped; it also loads images and embedded content as a
 * side effect. CreateText and CreateBox share the text, margin, padding and border builders that
 * PrepareText creates once. The table members reuse instance lists between calls, so one instance
 * must not be used from two threads.
 */
using System;
using System.Collections.Generic;

using Dalronia.Collections;
using Dalronia.Configuration;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Destinations;
using Dalronia.Fonts;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Formatting.Descriptors;
using Dalronia.Formatting.Layout;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Rendering.Collections;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Alignment.Attributes;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Html;

namespace Dalronia.Xml.Formatting
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using XmlParseException = Dalronia.XML.XmlParseException;
	using Resource = Dalronia.IO.Resource;
	using CssAttribute = Dalronia.Xml.IAttribute;
	using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
	using AttributeNameTable = Dalronia.Xml.Styles.PropertyRegistry;
	using LayoutContext = Dalronia.Formatting.Layout.Direction;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using HtmlNode = Dalronia.Xml.IXmlNode;
	using Border2 = Dalronia.Xml.Styles.Style;
	using Geometry = Dalronia.TextData;
	using Document2 = Dalronia.Publisher.Rendering.Document2;
	using ContentKind = Dalronia.Formatting.Layout.ContentKind;
	using NodeBase = Dalronia.Formatting.EdgeValues;
	using ElementNode2 = Dalronia.Xml.Elements.ElementNode2;
	/// <summary>
	///     Provides formatting algorithms that convert the structured content into the layout model.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	internal class DocumentFormatter
		: ContentLayoutBase
	{
		/// <summary>
		/// Span counts of the table's column-group children, only those with span of at least 1;
		/// cleared at the start of every BuildTable call.
		/// </summary>
		private readonly List<int> columnGroups = new List<int>();
		/// <summary>
		/// Cells added with a column span of zero. AddRowGroup places them again at the start of
		/// each later row of the same group, and AddRow grows their RowSpan by one per row. The
		/// list is emptied at the start of BuildTable and at the end of each row group, so such a
		/// cell never reaches past its own group.
		/// </summary>
		private readonly List<TableContent.Cell> spanningCells = new List<TableContent.Cell>();
		/// <summary>
		/// Null until PrepareText runs. CreateSchema hands out this same instance.
		/// </summary>
		internal Border2.ElementStyleBuilder StyleBuilder;
		/// <summary>
		/// Holds one border builder per side. CreateBox presets values on these builders before
		/// Parse reads the node, so a preset only takes effect through the Parse call that follows
		/// it.
		/// </summary>
		internal Border.BorderParser Borders;
		private readonly TagTable tags = new TagTable(7, true);
		/// <summary>
		/// Scratch output list for BuildTree when one caption or cell is built. The caller takes
		/// the last element added and removes it right away, so the list goes back to its earlier
		/// length after each use.
		/// </summary>
		private readonly List<ContentElement> buffer = new List<ContentElement>();
		/// <summary>
		/// Created in PrepareText; CreateBox presets cellpadding lengths on its builders before
		/// Read.
		/// </summary>
		private Padding.PaddingReader paddingReader;
		/// <summary>
		/// Created in PrepareText; CreateBox adds cellspacing and border amounts to its
		/// accumulators before Parse.
		/// </summary>
		private Margin.MarginParser marginParser;
		private readonly ElementNode2 document;
		private readonly RenderContext2 context;
		private readonly AttributeNameTable attributeNames;
		private readonly HtmlInputSettings htmlSettings;

		/// <summary>
		///     Initializes a new instance of <see cref="DocumentFormatter" />.
		/// </summary>
		public DocumentFormatter(
			ElementNode2 document,
			RenderContext2 context,
			AttributeNameTable attributeNames,
			PublisherContext options,
			IRenderContext renderer,
			BoundingBox bounds
			)
			: base(document.SourceInfo.OutputIntent, renderer, bounds, options)
		{
			this.document = document;
			this.context = context;
			this.attributeNames = attributeNames;
			// The configuration entry stored under PageSetting.Footer is cast to
			// HtmlInputSettings, so any other type stored there throws InvalidCastException here.
			// The settings supply the page size, the page margins and the default border width.
			htmlSettings = (HtmlInputSettings)renderer.Target.Configuration[PageSetting.Footer];
		}

		/// <summary>
		///     Sets default values to the internal members of the <see cref="DocumentFormatter" />
		///     class.
		/// </summary>
		protected internal override void PrepareText()
		{
			// A non-null textBuilder marks that every builder below already exists, so repeated
			// calls from CreateText and CreateBox only pay for the check. All of the fields are
			// set in this one pass.
			if (textBuilder != null)
			{
				return;
			}
			// These sets are passed to several builders below, so the builders share them; the
			// first two start with the empty geometry values.
			Set<Geometry.SimpleFuzzy> border = new Set<Geometry.SimpleFuzzy> { Geometry.Empty };
			Set<Geometry.Data> dash = new Set<Geometry.Data> { Geometry.EmptyData };
			Set<FontFamilyList> fontFamilies = new Set<FontFamilyList>();
			Set<FontDescriptor> namedFonts = new Set<FontDescriptor>();
			Set<TextStyle> patterns = new Set<TextStyle>();
			Style = new Geometry.SimpleFuzzy.SimpleBuilder(new Geometry.Data.TriangularBuilder(dash, Geometry.EmptyData), border, Geometry.Empty);
			FontDescriptor.FontDescriptorBuilder fontDescriptor = new FontDescriptor.FontDescriptorBuilder(namedFonts, new FontFamilyList.FontFamilyBuilder(fontFamilies));
			Geometry.Data.TriangularBuilder _data = new Geometry.Data.TriangularBuilder(dash, new Geometry.Data(double.NaN, Int32.MaxValue));
			Geometry.SimpleFuzzy.SimpleBuilder _style = new Geometry.SimpleFuzzy.SimpleBuilder(_data, border, new Geometry.SimpleFuzzy(_data.Initial, false));
			// The last argument converts pixels to points as 72 divided by the default DPI. If
			// DefaultDpi were 96, the factor would be 0.75.
			textBuilder = new TextStyle.StyleBuilder(
				patterns,
				null,
				_style,
				fontDescriptor,
				(PublisherFontSettings)Renderer.Target.Configuration[PageSetting.Margins],
				72d / Configuration.DefaultDpi
				);
			// The settings from here to the call to Create are the document's root text defaults:
			// the Times family, an en-US locale, size 10, normal style and weight 400.
			textBuilder.FontDescriptor.Families.Add("Times");
			textBuilder.Paint = Locale.Create("en", CharacterCode.Latin, "US");
			textBuilder.FontSize = 10d;
			textBuilder.ExplicitLength = double.NaN;
			textBuilder.FontDescriptor.Size = 100d;
			textBuilder.FontDescriptor.Style = FontStyle.Normal;
			textBuilder.FontDescriptor.Smoothing = FontSmoothing.Normal;
			textBuilder.FontDescriptor.Weight = 400;
			textBuilder.Width = TextDirection.Default;
			textBuilder.Decoration = TextDecoration.None;
			textBuilder.HasOutline = true;
			textBuilder.IsFlagged = true;
			textBuilder.Variant = TextAlignment2.Auto;
			textBuilder.LayoutData.Data.Set(11.47, true, true, true, 1);
			// The root style is created first and then made the BaseStyle. Reset runs after that,
			// so every later Create call in CreateText starts from these defaults and not from
			// whatever an earlier element left in the builder.
			textSource = textBuilder.Create();
			textBuilder.BaseStyle = textSource;
			textBuilder.Reset();
			Geometry.Data _data2 = Geometry.EmptyData;
			Geometry.SimpleFuzzy style = Geometry.Empty;
			// One margin accumulator per side, each with its own builder. Only the second one
			// passed to SideMap is marked IsExplicit.
			marginParser = new Margin.MarginParser(
				new SideMap<Margin.MarginAccumulator>(
					new Margin.MarginAccumulator(new Geometry.SimpleFuzzy.SimpleBuilder(new Geometry.Data.TriangularBuilder(dash, _data2), border, style)),
					new Margin.MarginAccumulator(new Geometry.SimpleFuzzy.SimpleBuilder(new Geometry.Data.TriangularBuilder(dash, _data2), border, style)) { IsExplicit = true },
					new Margin.MarginAccumulator(new Geometry.SimpleFuzzy.SimpleBuilder(new Geometry.Data.TriangularBuilder(dash, _data2), border, style)),
					new Margin.MarginAccumulator(new Geometry.SimpleFuzzy.SimpleBuilder(new Geometry.Data.TriangularBuilder(dash, _data2), border, style))
					)
				);
			// All four padding builders share one set that is seeded with Padding.Empty.
			Set<Padding> paddings = new Set<Padding> { Padding.Empty };
			paddingReader = new Padding.PaddingReader(
				new SideMap<Padding.PaddingBuilder>(
					new Padding.PaddingBuilder(paddings),
					new Padding.PaddingBuilder(paddings),
					new Padding.PaddingBuilder(paddings),
					new Padding.PaddingBuilder(paddings)
					)
				);
			Set<Border> border2 = new Set<Border>();
			border2.Add(Border.Empty);
			// Every side starts with the same default width, taken from
			// HtmlInputSettings.BorderMedium.
			double lineWidth = htmlSettings.BorderMedium;
			SideMap<Border.BorderBuilder> border3 = new SideMap<Border.BorderBuilder>(
				new Border.BorderBuilder(border2, lineWidth),
				new Border.BorderBuilder(border2, lineWidth),
				new Border.BorderBuilder(border2, lineWidth),
				new Border.BorderBuilder(border2, lineWidth)
				);
			Borders = new Border.BorderParser(border3);
			// The element style builder is created with all four arguments null and then applies a
			// style it creates itself. CreateSchema returns this builder.
			StyleBuilder = new Border2.ElementStyleBuilder(null, null, null, null);
			StyleBuilder.Apply(StyleBuilder.Create());
		}

		/// <summary>
		/// Builds the margin, padding and border model of one box. Each of the three parts is
		/// either parsed from the node, with values preset for certain name codes, or taken as a
		/// default. When the borders and paddings are both the shared empty instances, a plain
		/// BoxModel with margins only is returned; otherwise the result is a FramedCellLayout. Call
		/// order matters: presets are written into the shared builders just before the Parse or
		/// Read call that picks them up.
		/// </summary>
		internal BoxModel CreateBox(
			HtmlNode node, TableCellBox box, bool _needMarginTop, bool keepMarginBottom, bool withMargins, bool withBorders, bool withPaddings, ContextState state)
		{
			PrepareText();
			// Attribute numbers are pixel counts, so they are scaled to points. If DefaultDpi were
			// 96, a cellspacing of 4 would add 4 × 0.75 = 3 points to each side.
			double px2pt_coef = 72d / Configuration.DefaultDpi;
			SideMap<Margin> border1;
			if (withMargins)
			{
				bool hasTableBorder2 = false;
				if (node.Name != null)
				{
					var _lid = node.Name.Code;
					// For name codes 2666 and 3708, a positive attribute 2576 adds margin on the
					// left and right, and any number in attribute 5964 is added on the top and
					// bottom, zero included. Either one sets the flag that is passed to Parse.
					if (_lid == 2666 || _lid == 3708)
					{
						NumberAttribute _border = node.Attributes.Get(5964) as NumberAttribute;
						NumberAttribute cellspacing = node.Attributes.Get(2576) as NumberAttribute;
						if (cellspacing != null && cellspacing.Number > 0)
						{
							marginParser.Accumulators[box.Edges.Left].AddValue(cellspacing.Number*px2pt_coef, 0);
							marginParser.Accumulators[box.Edges.Right].AddValue(cellspacing.Number*px2pt_coef, 0);
							hasTableBorder2 = true;
						}
						if (_border != null)
						{
							marginParser.Accumulators[box.Edges.Top].AddValue(_border.Number*px2pt_coef, 0);
							marginParser.Accumulators[box.Edges.Bottom].AddValue(_border.Number*px2pt_coef, 0);
							hasTableBorder2 = true;
						}
					}
				}
				// The parser resolves margins against the parent's edges and honours the keep-top
				// and keep-bottom requests of the caller.
				border1 = marginParser.Parse(node, box, box.Parent.Edges, _needMarginTop, keepMarginBottom, hasTableBorder2);
			}
			else
				border1 = marginParser.CreateDefault(_needMarginTop, box.Parent.Edges, keepMarginBottom);
			IMutableSideValues<Padding> border2;
			if (withPaddings)
			{
				var hasTableBorder2 = false;
				if (node.Name != null)
				{
					var _lid = node.Name.Code;
					// For name codes 5446 and 5544, which IsCell also matches, the loop walks up
					// to the nearest ancestor with name code 5310. That ancestor's attribute 761
					// sets one padding length on all four sides. Without such an ancestor, or
					// without the attribute, the padding comes from the node alone.
					if (_lid == 5446 || _lid == 5544)
					{
						HtmlNode table = node.Parent;
						while (table != null && table.Name.Code != 5310)
							table = table.Parent;
						if (table != null)
						{
							NumberAttribute cellpadding = table.Attributes.Get(761) as NumberAttribute;
							if (cellpadding != null)
							{
								paddingReader.Builders[box.Edges.Left].SetLength(cellpadding.Number*px2pt_coef, 0);
								paddingReader.Builders[box.Edges.Right].SetLength(cellpadding.Number*px2pt_coef, 0);
								paddingReader.Builders[box.Edges.Top].SetLength(cellpadding.Number*px2pt_coef, 0);
								paddingReader.Builders[box.Edges.Bottom].SetLength(cellpadding.Number*px2pt_coef, 0);
								hasTableBorder2 = true;
							}
						}
					}
				}
				border2 = paddingReader.Read(node, box, hasTableBorder2);
			}
			else
				border2 = BoxModel.EmptyPaddings;
			IMutableSideValues<Border> border;
			// A container inside a placeholder that has a previous element gets dotted borders on
			// its Before and After sides. Each length is the previous element's value minus the
			// current one; for example, Before values of 12 and 10 give a length of 2. Parse is
			// given null in place of a node.
			if (box.Style.Kind == ContentKind.Container &&
				box.Parent.Style.Kind == ContentKind.Placeholder &&
				state.previousElement != null)
			{
				LayoutContext direction = box.Parent.Edges;
				Borders.Builders[direction.Before].SetLength(state.previousElement[direction.Before] - state.currentElement[direction.Before], 1);
				Borders.Builders[direction.Before].SetStyle(Dalronia.Formatting.BorderStyle.Dotted, 1);
				Borders.Builders[direction.After].SetLength(state.previousElement[direction.After] - state.currentElement[direction.After], 1);
				Borders.Builders[direction.After].SetStyle(Dalronia.Formatting.BorderStyle.Dotted, 1);
				border = Borders.Parse(null, box, true);
			}
			else if (withBorders)
			{
				var hasTableBorder2 = false;
				if (node.Name != null)
				{
					var _lid = node.Name.Code;
					if (_lid == 2666 || _lid == 3708)
					{
						// For name codes 2666 and 3708, a positive attribute 540 gives a solid
						// border of that width in points, in black (a zero sRGB triple). Failing
						// that, a box of type Container gets a one-pixel light gray border (0.7 on
						// each channel).
						NumberAttribute _border = node.Attributes.Get(540) as NumberAttribute;

						Double _border_length = Double.NaN;
						ColorValue border_color = null;
						if (_border != null && _border.Number > 0)
						{
							_border_length = _border.Number * px2pt_coef;
							border_color = new ColorValue(SRgbColorSpace.Instance, new double[3]);
						}
						else if (box.Style.Type == ContentKind.Container)
						{
							_border_length = px2pt_coef;
							border_color = new ColorValue(SRgbColorSpace.Instance, new Double[] { 0.7, 0.7, 0.7 });
						}


						// NaN means no preset was chosen. Only with a preset are all four sides
						// given the same style, color and width, and the flag passed to Parse set.
						if (!Double.IsNaN(_border_length))
						{
							hasTableBorder2 = true;

							Borders.Builders[Side.Top].SetStyle(Dalronia.Formatting.BorderStyle.Solid, 0);
							Borders.Builders[Side.Top].SetColor(border_color, 0);
							Borders.Builders[Side.Top].SetLength(_border_length, 0);

							Borders.Builders[Side.Bottom].SetStyle(Dalronia.Formatting.BorderStyle.Solid, 0);
							Borders.Builders[Side.Bottom].SetColor(border_color, 0);
							Borders.Builders[Side.Bottom].SetLength(_border_length, 0);

							Borders.Builders[Side.Left].SetStyle(Dalronia.Formatting.BorderStyle.Solid, 0);
							Borders.Builders[Side.Left].SetColor(border_color, 0);
							Borders.Builders[Side.Left].SetLength(_border_length, 0);

							Borders.Builders[Side.Right].SetStyle(Dalronia.Formatting.BorderStyle.Solid, 0);
							Borders.Builders[Side.Right].SetColor(border_color, 0);
							Borders.Builders[Side.Right].SetLength(_border_length, 0);
						}
					}
				}
				border = Borders.Parse(node, box, hasTableBorder2);
			}
			else
				border = BoxModel.EmptyBorders;
			// ReferenceEquals checks for the shared empty instances, so a model without a frame is
			// returned only when neither part was parsed. An empty result that a parser built as a
			// new object still leads to a FramedCellLayout.
			if (object.ReferenceEquals(border, BoxModel.EmptyBorders) &&
					object.ReferenceEquals(border2, BoxModel.EmptyPaddings))
				return new BoxModel(box, new NodeBase(), border1);
			else
				return new FramedCellLayout(
					box,
					new NodeBase(),
					border1,
					border,
					border2
					);
		}

		/// <summary>
		///     Creates style for the specified element using the given parent style.
		/// </summary>
		/// <param name="element">Processing element.</param>
		/// <param name="parentStyle">Parent style.</param>
		/// <returns>Formatting style.</returns>
		protected internal override TextStyle CreateText(ContentElement element, TextStyle parentStyle)
		{
			// The parent style becomes the inherited base, and inheritable values from the source
			// node are applied first. Some name codes then get adjustments both before and after
			// the node's own attributes are applied.
			PrepareText();
			textBuilder.InheritedStyle = parentStyle;
			textBuilder.ApplyInherited(element.SourceNode);
			if (element.SourceNode != null)
			{
				switch (element.SourceNode.Name.LocalName.Code)
				{
					// Name code 2164: each font-family item is added in list order. Types 1 to 5
					// map to the generic families, type -2 is a named family whose string value is
					// added, and items of any other type are skipped.
					case 2164:
						ListAttribute cssFontName = element.SourceNode.Attributes[Context2.FontFamily] as ListAttribute;
						if (cssFontName != null)
						{
							foreach (CssAttribute item in cssFontName.Items)
							{
								switch (item.Type)
								{
									case 3:
										textBuilder.FontDescriptor.Families.Add(GenericFamily.Monospace);
										break;
									case 4:
										textBuilder.FontDescriptor.Families.Add(GenericFamily.SansSerif);
										break;
									case 5:
										textBuilder.FontDescriptor.Families.Add(GenericFamily.Serif);
										break;
									case 2:
										textBuilder.FontDescriptor.Families.Add(GenericFamily.Cursive);
										break;
									case 1:
										textBuilder.FontDescriptor.Families.Add(GenericFamily.Fantasy);
										break;
									case -2:
										textBuilder.FontDescriptor.Families.Add(new FontFamily(((StringAttribute)item).Value));
										break;
								}
							}
						}
						break;
					// Name code 2328 with flag 4096, which NormalizeContent sets on the anchor
					// nodes it creates: flagging is turned off, the variant becomes Start2, and a
					// zero text indent is written onto the source node and flag 16 set. These
					// changes stay on the node after this call.
					case 2328:
						if ((element.SourceNode.Flags & 4096) != 0)
						{
							textBuilder.IsFlagged = false;
							textBuilder.Variant = TextAlignment2.Start2;
							element.SourceNode.Attributes[attributeNames.TextIndent] = new NumberAttribute(0d, AttributeKind.Scale);
							element.SourceNode.Flags |= 16;
						}
						break;
				}
			}
			// Node attributes are applied after the adjustments above, so explicit attributes can
			// override them.
			textBuilder.ApplyAttributes(element.SourceNode);
			if (element.SourceNode != null)
			{
				switch (element.SourceNode.Name.LocalName.Code)
				{
					case 2164:
						// Name code 2164: a two-item list picks a size step from 1 to 7. A value
						// of 0 always gives 3. If item 0 has type 1, the value is relative to 3;
						// otherwise it is taken as is. For example, relative +2 gives 5 and then
						// font size value 6. Relative -4 gives -1, which is clamped to the value
						// 2.
						ListAttribute _text_direction = element.SourceNode.Attributes[context.Direction] as ListAttribute;
						if (_text_direction == null)
							break;
						IntegerAttribute dir = (IntegerAttribute)_text_direction.Items[1];
						int fin;
						if (dir.Value == 0)
						{
							fin = 3;
						}
						else
						{
							if (_text_direction.Items[0].Type == 1)
								fin = 3 + dir.Value;
							else
								fin = dir.Value;
						}
						// Steps 1 to 7 map to font size values 2 to 7, and steps 6 and 7 both give
						// 7. Steps outside the range are clamped to the nearest end.
						switch (fin)
						{
							case 1:
								textBuilder.ApplyFontSize(new AttributeValue(2, null));
								break;
							case 2:
								textBuilder.ApplyFontSize(new AttributeValue(3, null));
								break;
							case 3:
								textBuilder.ApplyFontSize(new AttributeValue(4, null));
								break;
							case 4:
								textBuilder.ApplyFontSize(new AttributeValue(5, null));
								break;
							case 5:
								textBuilder.ApplyFontSize(new AttributeValue(6, null));
								break;
							case 6:
								textBuilder.ApplyFontSize(new AttributeValue(7, null));
								break;
							case 7:
								textBuilder.ApplyFontSize(new AttributeValue(7, null));
								break;
							default:
								if (fin < 1)
									// too small - same as the first value
									textBuilder.ApplyFontSize(new AttributeValue(2, null));
								else if (fin > 7)
									// too large - same as the last value
									textBuilder.ApplyFontSize(new AttributeValue(7, null));
								break;
						}
						break;
					// Name code 627 only changes the Width setting. Name code 4098 also clears
					// outline and flagging and uses the Start2 variant.
					case 627:
						textBuilder.Width = TextDirection.Start;
						break;
					case 4098:
						textBuilder.Width = TextDirection.Start;
						textBuilder.HasOutline = false;
						textBuilder.IsFlagged = false;
						textBuilder.Variant = TextAlignment2.Start2;
						break;
				}
			}
			// Create builds a new style from the builder's current values for this element.
			return textBuilder.Create();
		}

		private TagMap<Tag, ReferenceList<ContentPage.Reference>> GetPageReferences(HtmlNode body)
		{
			// Returns null when the style sheet declares no page rules. Prepare passes that null
			// to Split, which then never splits.
			if (document.SourceInfo.StyleSheet.Pages.Count == 0)
			{
				return null;
			}
			// Every named page uses the whole page size and margins from HtmlInputSettings, with a
			// single flow source rooted at the given body node.
			NodeBase pageArea = new NodeBase(0d, 0d, htmlSettings.Page.Width, htmlSettings.Page.Height);
			NodeBase margins = htmlSettings.Page.Margins;
			Tag bodyTag = tags.Get("body");
			ContentSource source = new ContentSource(bodyTag, new NodeBase(), Dalronia.Edges.Fill) { Root = body };
			List<FlowMarker> markers = new List<FlowMarker> { new FlowMarker(bodyTag, source) };
			TagMap<Tag, ContentSource> sources = new TagMap<Tag, ContentSource> { { source.Name, source } };
			TagMap<Tag, ReferenceList<ContentPage.Reference>> references = new TagMap<Tag, ReferenceList<ContentPage.Reference>>();
			foreach (Page2 page in document.SourceInfo.StyleSheet.Pages)
			{
				// Unnamed page rules are ignored. When a name is declared more than once, only its
				// first declaration creates a reference.
				if (page.Name != null && !references.ContainsKey(page.Name))
				{
					ContentPage.Reference reference = CreatePageReference(pageArea, margins, sources, markers);
					references.Add(page.Name, new ReferenceList<ContentPage.Reference>(0, reference));
				}
			}
			return references;
		}

		private ReferenceList<ContentPage.Reference> GetBodyReference(HtmlNode body)
		{
			// Without page rules, a single ContentPage is used. With page rules, the body gets the
			// same three-entry reference that CreatePageReference builds for named pages, so this
			// first reference is replaced.
			ContentPage.Reference reference = new ContentPage.Reference();
			NodeBase pageArea = new NodeBase(0d, 0d, htmlSettings.Page.Width, htmlSettings.Page.Height);
			NodeBase margins = htmlSettings.Page.Margins;
			Tag bodyTag = tags.Get("body");
			ContentSource source = new ContentSource(bodyTag, new NodeBase(), Dalronia.Edges.Fill) { Root = body };
			List<FlowMarker> markers = new List<FlowMarker> { new FlowMarker(bodyTag, source) };
			TagMap<Tag, ContentSource> sources = new TagMap<Tag, ContentSource> { { source.Name, source } };
			// The area and margins are cloned, so each page owns its own copies; the sources and
			// markers are shared.
			if (document.SourceInfo.StyleSheet.Pages.Count == 0)
				reference.Add(new ContentPage(pageArea.Clone(), margins.Clone(), sources, markers));
			else
				reference = CreatePageReference(pageArea, margins, sources, markers);
			return new ReferenceList<ContentPage.Reference>(0, reference);
		}

		private ContentPage.Reference CreatePageReference(
			NodeBase pageArea,
			NodeBase margins,
			TagMap<Tag, ContentSource> sources,
			List<FlowMarker> markers)
		{
			// Adds three page variants that all share sources and markers and each get cloned
			// geometry. The first two differ only in the first argument (true, then false). The
			// third leaves the first argument null and passes true as the third and fourth.
			ContentPage.Reference reference = new ContentPage.Reference();
			reference.Add(true, null, null, null, null, null, new ContentPage(pageArea.Clone(), margins.Clone(), sources, markers));
			reference.Add(false, null, null, null, null, null, new ContentPage(pageArea.Clone(), margins.Clone(), sources, markers));
			reference.Add(null, null, true, true, null, null, new ContentPage(pageArea.Clone(), margins.Clone(), sources, markers));
			return reference;
		}

		/// <summary>
		///     Returns the edges of the element, turned by the rotation given in its transform.
		/// </summary>
		private LayoutContext GetRotatedEdges(ContentElement element, Dalronia.Formatting.Layout.LayoutBox parent, ContextState state)
		{
			// Rotation is found only among transform functions of type 4. Each numeric argument
			// that matches a quarter turn overwrites the rotation, so the last match wins; angles
			// that match nothing leave the earlier value in place.
			if (element != null && element.Attributes != null)
			{
				int rotation = 0;
				ListAttribute transform = element.Attributes.Get(attributeNames.Transform) as ListAttribute;
				if (transform != null)
				{
					foreach (Functions.Function function in transform.Items)
					{
						if (function.FunctionType != 4)
							continue;
						foreach (NumberAttribute number in function.Arguments.Items)
						{
							switch (number.Kind)
							{
								case AttributeKind.Degree:
									// The cast truncates, and % keeps the sign. So 450 degrees
									// gives 90, which becomes -90, and -90 degrees becomes -270.
									// Other angles, such as 45, leave the rotation unchanged.
									int degrees = (int)number.Number % 360;
									if (degrees == 90 || degrees == -270)
										rotation = -90;
									else if (degrees == 180 || degrees == -180)
										rotation = -180;
									else if (degrees == 270 || degrees == -90)
										rotation = -270;
									break;
								case AttributeKind.Grad:
									// Grads work the same way, with 400 to a full turn: 100 gives
									// -90, and -100 gives -270.
									int gradians = (int)number.Number % 400;
									if (gradians == 100 || gradians == -300)
										rotation = -90;
									else if (gradians == 200 || gradians == -200)
										rotation = -180;
									else if (gradians == 300 || gradians == -100)
										rotation = -270;
									break;
								case AttributeKind.Turn:
									// Only the fraction of the turns is kept, and it is compared
									// exactly. So 1.25 turns gives 0.25 and a rotation of -90,
									// while 0.2501 matches nothing.
									double turns = number.Number;
									turns -= (int)turns;
									if (turns == 0.25 || turns == -0.75)
										rotation = -90;
									else if (turns == 0.5 || turns == -0.5)
										rotation = -180;
									else if (turns == 0.75 || turns == -0.25)
										rotation = -270;
									break;
								case AttributeKind.Radian:
									// Whole multiples of 2π are removed (truncated toward zero),
									// and the rest is matched within 0.1 radian. For example, 7.85
									// minus 6.283 gives 1.567, which is close to π/2, so the
									// rotation is -90.
									double tolerance = 0.1;
									double radians = number.Number;
									radians -= (int)(radians / (2 * Math.PI)) * 2 * Math.PI;
									if (Math.Abs(radians - Math.PI / 2) < tolerance || Math.Abs(radians + 3 * Math.PI / 2) < tolerance)
										rotation = -90;
									else if (Math.Abs(radians - Math.PI) < tolerance || Math.Abs(radians + Math.PI) < tolerance)
										rotation = -180;
									else if (Math.Abs(radians + Math.PI / 2) < tolerance || Math.Abs(radians - 3 * Math.PI / 2) < tolerance)
										rotation = -270;
									break;
							}
						}
					}
				}
				// New edges are returned only with a state that holds text, or for a container
				// element, and only when an alignment is stored for the element's id or a rotation
				// was found. A missing alignment is taken from the parent, and the rotation is
				// added to the parent's orientation.
				if (state != null &&
					(state.text != null || element.Kind == ContentKind.Container))
				{
					Justification alignment;
					bool found = Items.TryGetValue(element.Id, out alignment);
					if (found || rotation != 0)
					{
						if (!found)
							alignment = parent.Edges.Alignment;
						return LayoutContext.Create(parent.Edges.Orientation + rotation, alignment);
					}
				}
			}
			return parent.Edges;
		}

		/// <summary>
		///     Creates the layout box for the specified content element.
		/// </summary>
		public override Dalronia.Formatting.Layout.LayoutBox LayoutBox(ContentElement element, Dalronia.Formatting.Layout.LayoutBox parent, ContextState state, ContentPosition position, ContentKind kind)
		{
			// Picks the layout policy and the edges for the box of one element. Text, closed
			// groups, containers and deferred boxes get rotated edges; the rest reuse the parent's
			// edges.
			if (element != null)
			{
				// When the parent's state carries a node, the element gets a terminal box. The
				// grandparent first gets a new empty open Group child if it is not closed and not
				// of kind Block2, and this is added again on each such call.
				if (element.Parent3.Style.Node != null)
				{
					ContentElement ancestor = element.Parent3.Parent3;
					if (ancestor != null && !ancestor.Style.IsClosed && ancestor.Kind != ContentKind.Block2)
					{
						ancestor.Children3.Add(new ContentElement(null, this, ancestor, null, ContentKind.Group, new ContentState(null, true, false, false)));
					}
					return new TableCellBox(this, new ElementLayoutPolicy(true, false, element.Kind) { IsTerminal = true }, parent, element, element, parent.Edges, state);
				}
				// GetSpanKind returns only 1, 3 or 4, so this branch is taken for 3 or 4 on an
				// element that is not closed and whose parent is not a container. Such elements
				// get a deferred box.
				int spanKind = GetSpanKind(element);
				if (spanKind != 1 && spanKind != 2 && !element.Style.IsClosed && element.Parent3.Kind != ContentKind.Container)
				{
					return new TableCellBox(this, new ElementLayoutPolicy(element.Style.IsOpen, element.Style.IsClosed, element.Kind) { IsDeferred = true }, parent, element, element, GetRotatedEdges(element, parent, state), state);
				}
				switch (kind)
				{
					case ContentKind.Block:
						return new TableCellBox(this, ElementLayoutPolicy.GroupFlow, parent, element, parent.Edges, state);
					case ContentKind.Ancestor:
						return new TableCellBox(this, ElementLayoutPolicy.Header, parent, element, element, parent.Edges, state);
					case ContentKind.Cell:
						return new TableCellBox(this, ElementLayoutPolicy.Footer, parent, element, element, parent.Edges, state);
					case ContentKind.Group:
						// Closed groups fit their content with rotated edges, while open groups
						// flow with the parent's edges. Images and containers choose fit or flow
						// from their state in the same way.
						if (element.Style.IsClosed)
							return new TableCellBox(this, ElementLayoutPolicy.GroupFit, parent, element, GetRotatedEdges(element, parent, state), state);
						return new TableCellBox(this, ElementLayoutPolicy.GroupFlow, parent, element, parent.Edges, state);
					case ContentKind.Block2:
						return new TableCellBox(this, ElementLayoutPolicy.Inline, parent, element, parent.Edges, state);
					case ContentKind.Image:
						return new TableCellBox(this, element.Style.IsClosed ? ElementLayoutPolicy.ImageFit : ElementLayoutPolicy.ImageFlow, parent, element, parent.Edges, state);
					case ContentKind.Text:
						return new TableCellBox(this, ElementLayoutPolicy.Text, parent, element, GetRotatedEdges(element, parent, state), state);
					case ContentKind.Placeholder:
						return new TableCellBox(this, ElementLayoutPolicy.Fragment, parent, element, parent.Edges, state);
					case ContentKind.Container:
						return new TableCellBox(this, element.Style.IsOpen ? ElementLayoutPolicy.ContainerFlow : ElementLayoutPolicy.ContainerFit, parent, element, GetRotatedEdges(element, parent, state), state);
				}
			}
			// A null element, or a kind not listed above, gets an overlay box only at a line
			// position. Every other case throws InvalidOperationException.
			if (position is LineContentPosition)
			{
				return new TableCellBox(this, ElementLayoutPolicy.Overlay, parent, element, parent.Edges, state);
			}
			throw new InvalidOperationException();
		}

		/// <summary>
		///     Builds the content tree of the element and wraps sized elements into a container.
		/// </summary>
		public override void BuildTree(HtmlNode node, ContentElement parent, List<ContentElement> items, bool needsParentBorder)
		{
			// The item count taken before the base call shows whether the base build added
			// anything for this node.
			int itemsBefore = items.Count;
			base.BuildTree(node, parent, items, needsParentBorder);
			// For name code 1593 with an align or valign attribute, and a width or height that
			// resolves to a number, the last element added is wrapped in a new open Container for
			// the same node. For example, if items held 3 and the base added one, then items[3]
			// becomes the wrapper and the old element becomes its only child.
			if (node.Name.LocalName.Code == 1593 && items.Count > itemsBefore)
			{
				if (node.Attributes.Get(context.Align) != null || node.Attributes.Get(context.VAlign) != null)
				{
					LengthAttribute width = node.Attributes.Get(5996) as LengthAttribute;
					LengthAttribute height = node.Attributes.Get(2486) as LengthAttribute;
					if (width != null && !double.IsNaN(width.GetLength(AttributeKind.Scale, null, 0d)) ||
						height != null && !double.IsNaN(height.GetLength(AttributeKind.Scale, null, 0d)))
					{
						ContentElement last = items[items.Count - 1];
						ContentElement wrapper = new ContentElement(node, this, parent, new List<ContentElement>(), ContentKind.Container, new ContentState(null, true, false, false));
						last.Parent3 = wrapper;
						wrapper.Children3.Add(last);
						items[items.Count - 1] = wrapper;
					}
				}
			}
		}

		/// <summary>
		///     Generates the structured content for the formatting model based on the element containers
		///     hierarchy.
		/// </summary>
		public override void Prepare()
		{
			// The root stands for the document, and content is its only child, which has no node.
			// Both are open and have kind -1.
			ContentElement root = new ContentElement(
				document,
				this,
				null,
				new List<ContentElement>(),
				(ContentKind)(-1),
				ContentState.Open
				);
			ContentElement content = new ContentElement(
				null,
				this,
				root,
				new List<ContentElement>(),
				(ContentKind)(-1),
				ContentState.Open
				);
			HtmlNode bookmark = null;
			// Only the first child with name code 512 is built, and it also becomes the root of
			// the page flows. If there is none, the content stays empty and bookmark stays null.
			foreach (HtmlNode item in document.Children)
			{
				if (item.Name.LocalName.Code == 512)
				{
					bookmark = item;
					BuildTree(item, content, (List<ContentElement>)content.Children3, false);
					break;
				}
			}
			var _page2Ref = GetPageReferences(bookmark);
			var _pageBodyRef = GetBodyReference(bookmark);
			// stack holds the pieces that follow each cut and are still waiting to be attached.
			// stackRef holds the page reference for the piece being handled, starting with the
			// body reference.
			var stack = new Stack<ContentElement>();
			var stackRef = new Stack<ReferenceList<ContentPage.Reference>>();
			stackRef.Push(_pageBodyRef);
			while (content != null)
			{
				ContentElement content1, content2;
				Tag reference;
				// After a cut, the piece before the cut is attached with the current reference.
				// The piece after it is pushed for later, and the named page's reference is
				// pushed. content now keeps only the element that starts the page; Split flagged
				// it, so the next pass goes past it and attaches content under the named page.
				// Trace: [body] becomes [body, X]; X is attached and popped; then the after piece
				// is attached with body.
				if (Split(content, out content1, out content2, _page2Ref, out reference))
				{
					if (content2 != null)
						stack.Push(content2);
					// Only a piece with exactly one top-level child is attached. It is normalized
					// first with a fresh isFirst flag and then attached to the "body" flow.
					if (content1 != null && content1.Children3.Count == 1)
					{
						ContentGroups groups = new ContentGroups(
							this,
							content1,
							stackRef.Peek()
							);
						bool bud = true;
						NormalizeContent(((List<ContentElement>)content1.Children3)[0], ref bud);
						groups.Attach(((List<ContentElement>)content1.Children3)[0], tags.Get("body"));
						sections.Add(groups);
					}
					stackRef.Push(_page2Ref[reference]);
				}
				else
				{
					if (content.Children3.Count == 1)
					{
						ContentGroups groups = new ContentGroups(this, content, stackRef.Peek());
						bool bud = true;
						NormalizeContent(((List<ContentElement>)content.Children3)[0], ref bud);
						groups.Attach(((List<ContentElement>)content.Children3)[0], tags.Get("body"));
						sections.Add(groups);
					}
					// The next piece waiting is taken and its reference popped. When both stacks
					// are empty, content becomes null and the loop ends.
					content = stack.Count > 0 ? stack.Pop() : null;
					stackRef.Pop();
				}
			}
		}
		/// <summary>
		///     Drops the leading margin of the first open element and inserts the anchor
		///     text of anchored elements.
		/// </summary>
		/// <param name="element">Processed element.</param>
		/// <param name="isFirst">Whether no open element has been met yet.</param>
		private void NormalizeContent(ContentElement element, ref bool isFirst)
		{
			// While isFirst is true, margin-top is removed from each open element without a state
			// node met on the way down. isFirst is cleared once the first such element has
			// finished its whole subtree, so only the leading nested chain loses its top margin.
			if (isFirst && element.Style.IsOpen && element.Style.Node == null &&
				element.Attributes != null)
				element.Attributes.Remove(attributeNames.MarginTop);
			CssAttribute href = null;
			CssAttribute bookmark = null;
			if (element != null && element.Attributes != null)
			{
				href = attributeNames.Display.Get(element);
				bookmark = element.Attributes.Get(3103);
			}

			// When the display type is 3 and attribute 3103 is present, a new anchor node is
			// created, with flag 4096 when attribute 3124 has type 1. Its text comes from the
			// string form of attribute 3103, and it is wrapped in a closed Group with a single
			// Text child.
			if (href != null && href.Type == 3 &&
				bookmark != null)
			{
				HtmlNode img = new ElementNode2(Context2.AnchorDefinition, element.SourceNode, element.SourceNode.SourceInfo);
				if (element.Attributes.Get(3124) != null && element.Attributes.Get(3124).Type == 1)
					img.Flags = 4096;
				List<ContentElement> children = new List<ContentElement>(1);
				ContentElement container = new ContentElement(img, this, element, children, ContentKind.Group, ContentState.Closed);
				Context2.Builder.AppendText(bookmark.ToString(), false, img, null, element.SourceNode.SourceInfo);
				ContentElement a2 = new ContentElement(img.Children[0], this, container, new List<ContentElement>(1), ContentKind.Text, ContentState.Closed);
				children.Add(a2);
				ContentElement textcontent = null;
				List<ContentElement> items = (List<ContentElement>)element.Children3;
				if (element.Children3 == null)
					items = new List<ContentElement>(1);
				// The anchor group goes first into the first Block2 found down the first-child
				// chain. If there is no such Block2, a new open Block2 holding it is inserted at
				// position 0 of the element's own children.
				if (items.Count > 0)
					textcontent = FindInlineContent(items[0]);
				if (textcontent == null)
					items.Insert(0, new ContentElement(null, this, element, new List<ContentElement>() { container }, ContentKind.Block2, ContentState.Open));
				else
				{
					items = (List<ContentElement>)(textcontent.Children3);
					items.Insert(0, container);
				}
			}

			// Children are handled in order and share isFirst. Any anchor group inserted above is
			// itself visited here.
			if (element != null && element.Children3 != null)
			{
				foreach (ContentElement item in element.Children3)
				{
					NormalizeContent(item, ref isFirst);
				}
			}
			if (isFirst && element.Style.IsOpen && element.Style.Node == null)
				isFirst = false;
			// The subtree held by the state node is normalized separately, with its own isFirst
			// that starts as true.
			if (element != null && element.Style.Node != null)
			{
				Boolean a = true;
				NormalizeContent((ContentElement)element.Style.Node, ref a);
			}
		}
		/// <summary>
		///     Finds the first inline content inside the specified element.
		/// </summary>
		/// <param name="element">Content element.</param>
		/// <returns>Found inline content or <b>null</b>.</returns>
		private static ContentElement FindInlineContent(ContentElement element)
		{
			// Follows only the first child at each level. An Image or Placeholder ends the search
			// with null, and a Block2 is the result.
			switch (element.Kind)
			{
				case ContentKind.Image:
					return null;
				case ContentKind.Block2:
					return element;
				case ContentKind.Inline:
					break;
				case ContentKind.Placeholder:
					return null;
			}
			List<ContentElement> _content = element.Children3 as List<ContentElement>;
			return _content != null && _content.Count > 0
					? FindInlineContent(_content[0])
					: null;
		}
		protected override bool IsStaticContent(ContentElement element)
		{
			// Always false, so no content element is treated as static here.
			return false;
		}
		/// <summary>
		///     Splits the element in front of and behind the first element that starts a named page.
		/// </summary>
		private bool Split(
			 ContentElement element,
			 out ContentElement before,
			 out ContentElement after,
			 IDictionary<Tag, ReferenceList<ContentPage.Reference>> pages,
			 out Tag pageName
		)
		{
			// The method returns true as soon as an element's page attribute (type other than 1)
			// names a page in pages. The matched element gets flag 1024 and is returned with both
			// parts null, and the flag stops the same element from matching again on later passes.
			before = after = null;
			pageName = null;
			Boolean besplit = false;
			if (element.SourceNode != null)
			{
				CssAttribute _page2RefAttr = element.SourceNode.Attributes[attributeNames.Page];
				if (_page2RefAttr.Type != 1)
				{
					besplit = true;
				}
				if (besplit)
				{
					pageName = tags.Get(((StringAttribute)_page2RefAttr).Value);
					if (pages != null && pages.ContainsKey(pageName))
					{
						if ((element.SourceNode.Flags & 1024) == 0)
						{// only one split per element
							element.SourceNode.Flags |= 1024;
							return true;
						}
					}
				}
			}

			// Placeholders are never searched for page cuts.
			if (element.Kind == ContentKind.Placeholder)
			{
				return false;
			}
			List<ContentElement> children = element.Children3 as List<ContentElement>;
			if (children == null)
			{
				return false;
			}
			for (var fin = 0; fin < children.Count; fin++)
			{
				var item = children[fin];
				ContentElement left, right;
				if (Split(item, out left, out right, pages, out pageName))
				{
					// Earlier siblings and the left part go into a clone of this element and are
					// removed from the children, so the matched child moves to index 0. Later
					// siblings and the right part go into a second clone in the same way. Example:
					// [a, b, X, c] gives before {a, b}, after {c}, and this element keeps [X].
					if (left != null || fin > 0)
					{
						before = element.Clone(new List<ContentElement>(fin + 1));
						for (var t = 0; t < fin; t++)
							children[t].SetParent(before);
						if (left != null)
							left.SetParent(before);
						if (fin > 0)
						{
							children.RemoveRange(0, fin);
						}
						fin = 0;
					}
					if (right != null || fin < children.Count - 1)
					{
						after = element.Clone(new List<ContentElement>(children.Count - fin));
						if (right != null)
							right.SetParent(after);
						for (var t = fin + 1; t < children.Count; t++)
							children[t].SetParent(after);
						if (fin < children.Count - 1)
						{
							children.RemoveRange(fin + 1, children.Count - fin - 1);
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		///     Returns a value indicating whether a whitespace text element can be absorbed.
		/// </summary>
		/// <param name="element">Element.</param>
		/// <param name="fill">Need fill.</param>
		protected override bool TryAbsorb(ContentElement element, bool fill)
		{
			// Only whitespace text nodes are absorbed, and only when their background color,
			// background image and outline attributes all have type 1.
			FlaggedElement _text = element.SourceNode as FlaggedElement;
			if (_text != null && _text.IsWhitespace &&
				attributeNames.BackgroundColor.Get(element).Type == 1 &&
				attributeNames.BackgroundImage.Get(element).Type == 1 &&
				attributeNames.Outline.Get(element).Type == 1)
				return true;
			return false;
		}

		/// <summary>
		///     Keeps a closed group whose children are all skipped.
		/// </summary>
		/// <param name="element">Checked element.</param>
		/// <param name="children">Child elements.</param>
		/// <param name="remove">Whether the group is removed.</param>
		protected override void OnResolveGroup(ContentElement element, List<ContentElement> children, ref Boolean remove)
		{
			// A closed group with at least one child that is not skipped stays as it is. When
			// every child is skipped, or there are none, the group is kept and gets a new state
			// that carries its node.
			if (element.Style.IsClosed && element.Kind == ContentKind.Group)
			{
				foreach (var item in children)
				{
					if (!item.Style.IsSkipped)
						return;
				}
				remove = false;
				element.Style = new ContentState(element.Style.Node, false, false, true);
			}
		}

		/// <summary>
		///     Determines how an element of the source document takes part in the layout.
		/// </summary>
		/// <param name="node">Source element.</param>
		/// <param name="parent">Parent content element.</param>
		/// <param name="needsParentBorder">Needs parent border.</param>
		/// <param name="isClosed">Whether the element is laid out as a closed block.</param>
		/// <param name="state">Content state of the element.</param>
		/// <param name="kind">Content kind of the element.</param>
		/// <param name="skipElement">Whether the element itself is left out.</param>
		/// <param name="skipChildren">Whether the children of the element are left out.</param>
		/// <param name="skipBottom">Whether the bottom edge is left out.</param>
		protected override void Flags(
			HtmlNode node,
			ContentElement parent,
			Boolean needsParentBorder,
			out Boolean isClosed,
			out ContentState state,
			out ContentKind kind,
			out Boolean skipElement,
			out Boolean skipChildren,
			out Boolean skipBottom
			)
		{
			skipElement = false;
			skipBottom = false;
			skipChildren = false;
			state = null;
			kind = (ContentKind)(-1);
			isClosed = false;
			// The display attribute is checked first. Types 1 and 2 only set the closed or open
			// state and go on to the name rules. Types 4, 5, 6, 8 and 17 return at once: type 8
			// makes a closed Placeholder, and type 17 skips the element and its children. Other
			// types go on with no state set.
			CssAttribute page2RefAttr = attributeNames.Display.Get(node);
			if (page2RefAttr != null)
			{
				bool split = true;
				switch (page2RefAttr.Type)
				{
					case 2:
						split = false;
						state = ContentState.Open;
						break;
					case 1:
						split = false;
						isClosed = true;
						state = ContentState.Closed;
						break;

					case 5:
						state = ContentState.Open;
						break;

					case 8:
						kind = ContentKind.Placeholder;
						state = ContentState.Closed;
						break;

					case 6:
						state = ContentState.Open;
						break;

					case 4:
						state = ContentState.Open;
						break;

					case 17:
						skipElement = true;
						skipChildren = true;
						state = ContentState.Open;
						break;

					default:
						split = false;
						break;
				}
				if (split)
					return;
			}
			CssAttribute _display = attributeNames.Positioning.Get(node);
			CssAttribute _flow = attributeNames.Flow.Get(node);
			Int32 hasTrueImg = 0;
			bool tableFloat = false;
			if (_display != null)
			{
				// Positioning types 3 and 4 set tableFloat. With visibility type 2, the element
				// and its children are skipped before any name rule runs.
				switch (_display.Type)
				{
					case 3:
					case 4:
						tableFloat = true;

						var _table_disabled = attributeNames.Visibility.Get(node);
						if (_table_disabled != null &&
							_table_disabled.Type == 2)
						{
							skipElement = true;
							skipChildren = true;
							state = ContentState.Open;
							return;
						}
						break;
				}
			}

			// Unless tableFloat is set, flow types 1 and 2 are kept in hasTrueImg and turn a
			// Closed state into Open. A nonzero value changes the result after the switch.
			if (_flow != null && !tableFloat)
			{
				switch (_flow.Type)
				{
					case 1:
					case 2:
						hasTrueImg = _flow.Type;
						if (object.ReferenceEquals(state, ContentState.Closed))
						{
							state = ContentState.Open;
							isClosed = false;
						}
						break;
				}
			}

			// isClosed is set to match the state by identity with ContentState.Closed, so only
			// that shared instance counts as closed.
			if (state != null)
			{
				isClosed = object.ReferenceEquals(state, ContentState.Closed);
			}

			// Each name code sets kind and state. Most groups keep a state that the display
			// attribute set earlier and only fill in a default. Codes that are not listed are
			// skipped themselves but keep their children, and they return before the flow handling
			// at the end.
			switch (node.Name.LocalName.Code)
			{
				case 59:
				case 504:
				case 776:
				case 1593:
				case 2015:
				case 2252:
				case 3615:
				case 5633:
					kind = ContentKind.Group;
					// These names become open groups unless the state is already closed, in which
					// case they stay closed.
					if (state == null || state.IsOpen)
					{
						state = ContentState.Open;
						isClosed = false;
					}
					break;

				case 512:
					kind = ContentKind.Group;
					state = ContentState.Open;
					break;

				// These names are always open groups, whatever the display attribute said.
				case 715:
				case 2424:
				case 2425:
				case 2426:
				case 2427:
				case 2428:
				case 2429:
				case 3874:
				case 4098:
					kind = ContentKind.Group;
					state = ContentState.Open;
					isClosed = false;
					break;

				case 2280:
				case 2290:
					state = ContentState.Open;
					isClosed = false;
					break;

				// Name code 2328 is closed by default but keeps an open state that was set
				// earlier.
				case 2328:
					if (state == null)
					{
						state = ContentState.Closed;
						isClosed = true;
					}
					kind = ContentKind.Group;
					break;

				case 2629:
					isClosed = true;
					state = ContentState.Closed;
					skipElement = true;
					skipChildren = true;
					break;

				// Only the state changes to open here; isClosed keeps the value it got from the
				// display handling.
				case 2560:
					kind = ContentKind.Group;
					if (state == null || state.IsOpen)
					{
						state = ContentState.Open;
					}
					break;

				case 664:
				case 2467:
				case 2801:
				case 3589:
				case 3822:
				case 3825:
				case 3947:
				case 4616:
				case 5461:
					// The element and all its children are left out, and any state set earlier is
					// kept.
					skipElement = true;
					skipChildren = true;
					break;

				// Only the element itself is dropped, so its children still take part.
				case 3233:
					skipElement = true;
					state = ContentState.Open;
					isClosed = false;
					break;

				case 257:
					// An open state, or none, makes a container; a closed state makes a group
					// instead.
					kind = ContentKind.Container;
					if (state != null && !state.IsOpen)
					{
						kind = ContentKind.Group;
					}
					else
					{
						state = ContentState.Open;
						isClosed = false;
					}
					break;

				case 5446:
				case 5544:
					kind = ContentKind.Container;
					// Same as name code 257, but any flow value is cleared first, so these cells
					// never take the flow handling at the end.
					hasTrueImg = 0;
					if (state != null && !state.IsOpen)
					{
						kind = ContentKind.Group;
					}
					else
					{
						state = ContentState.Open;
						isClosed = false;
					}
					break;

				case 3:
				case 37:
				case 361:
				case 407:
				case 421:
				case 464:
				case 854:
				case 916:
				case 1461:
				case 1503:
				case 1775:
				case 2164:
				case 2603:
				case 2734:
				case 2851:
				case 2897:
				case 3000:
				case 4230:
				case 4556:
				case 4559:
				case 4923:
				case 5018:
				case 5160:
				case 5197:
				case 5221:
				case 5253:
				case 5673:
				case 5701:
				case 5878:
					kind = ContentKind.Group;
					// These names are closed groups unless the state is already open.
					if (state == null || state.IsClosed)
					{
						isClosed = true;
						state = ContentState.Closed;
					}
					break;

				case 2:
					kind = ContentKind.Group;
					if (state == null || state.IsClosed)
					{
						// Name code 2 is closed by default but open when tableFloat is set.
						if (tableFloat)
						{
							isClosed = false;
							state = ContentState.Open;
						}
						else
						{
							isClosed = true;
							state = ContentState.Closed;
						}
					}
					break;

				case 1:
				case 627:
					// Name codes 1 and 627 are always closed Text elements; GetSourceText gives
					// their text.
					kind = ContentKind.Text;
					isClosed = true;
					state = ContentState.Closed;
					break;

				case 1389:
				case 1534:
				case 1603:
				case 1719:
				case 3365:
				case 3742:
				case 5719:
					kind = ContentKind.Group;
					if (state == null)
					{
						state = ContentState.Open;
						isClosed = false;
					}
					break;

				case 3022:
					kind = ContentKind.Group;
					hasTrueImg = 0;
					if (state == null)
					{
						state = ContentState.Open;
						isClosed = false;
					}
					break;

				case 5310:
					// May set a list decoration value from attribute 90, which then takes the flow
					// handling at the end.
					hasTrueImg = GetListDecoration(node, hasTrueImg, tableFloat);
					kind = ContentKind.Placeholder;
					if (state == null)
					{
						state = ContentState.Open;
					}
					break;

				case 2732:
				case 4659:
					{
						// On success the resolved source is stored on the node, vertical alignment
						// is set to middle, flag 128 is set, and the element becomes a closed
						// image. On failure only the element is skipped. Its children are skipped
						// in both cases.
						ContentSourceAttribute _monolit = EmbeddedContent.Resolver.Resolve(node,
													Options,
													Source,
													Renderer.Log,
													Renderer.Target.Resources
													);
						if (_monolit != null)
						{
							node.Attributes[Context2.ContentSource] = _monolit;
							node.Attributes[Options.AttributeNames.VerticalAlign] = new AttributeValue(2, "middle");
							node.Flags |= 128;
							state = ContentState.Closed;
							kind = ContentKind.Image;
						}
						else
							skipElement = true;
						skipChildren = true;
						break;
					}

				case 3708:
					{
						hasTrueImg = GetListDecoration(node, hasTrueImg, tableFloat);
						// A source already stored under attribute 5071 makes the element a closed
						// image at once.
						ContentSourceAttribute _strucelem = node.Attributes.Get(5071) as ContentSourceAttribute;
						if (_strucelem != null)
						{
							kind = ContentKind.Image;
							if (state == null)
							{
								state = ContentState.Closed;
							}
							skipChildren = true;
							break;
						}

						// The URL comes from attribute 1287, or else from 857; the media attribute
						// (5695 or 920) is chosen to match. The image is loaded only for supported
						// media, with a size box only when both a width and a height are given.
						// After loading, orgPath holds the raw attribute value, not the resolved
						// URI.
						Boolean style = false;
						UriAttribute _image_src = node.Attributes.Get(1287) as UriAttribute;
						if (_image_src != null)
						{
							style = true;
						}
						else
							_image_src = node.Attributes.Get(857) as UriAttribute;

						PageSet _image = null;
						String orgPath = string.Empty;
						if (_image_src != null)
						{
							orgPath = Resource.ResolveUri(_image_src.Value, _image_src.Location).OriginalString;

							var media = String.Empty;
							var mediaobj = style ?
									node.Attributes.Get(5695) :
									node.Attributes.Get(920);
							if (mediaobj != null)
							{
								media = mediaobj.ToString();
							}
							if (Renderer.Target.Resources.IsSupportedMedia(media))
							{
								var img = Resource.TryCreate(orgPath, media, Source, _image_src.Id, Options.ResourceLoader, Renderer.Log);
								var width = node.Attributes.Get(5996) as LengthAttribute;
								var height = node.Attributes.Get(2486) as LengthAttribute;
								BoundingBox ar = null;
								if (width != null && height != null)
								{
									ar = new BoundingBox(0d, 0d,
											width.GetLength(AttributeKind.Scale, null, null),
											height.GetLength(AttributeKind.Scale, null, null));
								}
								if (img != null)
								{
									_image = Renderer.Target.Resources.Load(img, Renderer.Log, ar);
								}
								orgPath = _image_src.Value;
							}
						}

						// Without an image the element is skipped and the flow value is cleared.
						// Children are not skipped here.
						if (_image == null)
						{
							skipElement = true;
							hasTrueImg = 0;
							break;
						}
						node.Attributes[Context2.ContentSource] = new ContentSourceAttribute(
								_image.Pages[0],
								orgPath,
								true
								);
						// With a flow value the kind stays as it is and skipChildren stays false;
						// the handling at the end of the method decides the rest.
						if (hasTrueImg != 0)
						{
							break;
						}
						kind = ContentKind.Image;
						if (state == null)
						{
							state = ContentState.Closed;
						}
						skipChildren = true;
						break;
					}

				case 3292:
				case 5274:
					{
						hasTrueImg = GetListDecoration(node, hasTrueImg, tableFloat);
						ContentSourceAttribute _strucelem = node.Attributes.Get(5071) as ContentSourceAttribute;
						if (_strucelem != null)
						{
							kind = ContentKind.Image;
							if (state == null)
							{
								state = ContentState.Closed;
							}
							skipChildren = true;
							break;
						}

						// Nodes without children are skipped. The image is loaded from the node
						// itself.
						if (node.Children == null || node.Children.Count == 0)
						{
							skipElement = true;
							skipChildren = true;
							hasTrueImg = 0;
							break;
						}
						PageSet _image = Renderer.Target.Resources.Load(node, null, Renderer.Log, null, null);
						if (_image == null)
						{
							skipElement = true;
							skipChildren = true;
							hasTrueImg = 0;
							break;
						}
						node.Attributes[Context2.ContentSource] = new ContentSourceAttribute(
								_image.Pages[0],
								String.Format("{0}#{1}#{2}", node.BaseURI, node.LineNumber, node.LinePosition),
								true
								);
						if (hasTrueImg != 0)
						{
							break;
						}
						kind = ContentKind.Image;
						if (state == null)
						{
							state = ContentState.Closed;
						}
						skipChildren = true;
						break;
					}

				case 2666:
					{
						hasTrueImg = GetListDecoration(node, hasTrueImg, tableFloat);
						ContentSourceAttribute source = node.Attributes.Get(5071) as ContentSourceAttribute;
						// An embedded source makes an image, and a non-embedded one makes a
						// container.
						if (source != null)
						{
							if (source.IsEmbedded)
							{
								kind = ContentKind.Image;
								skipChildren = true;
							}
							else
								kind = ContentKind.Container;
							if (state == null)
							{
								state = ContentState.Closed;
								isClosed = true;
							}
							break;
						}
						// Attribute 5071 is read again, this time as a URI, and loaded with empty
						// media.
						UriAttribute data = node.Attributes.Get(5071) as UriAttribute;
						PageSet _image = null;
						String orgPath = string.Empty;
						if (data != null)
						{
							orgPath = Resource.ResolveUri(data.Value, data.Location).OriginalString;
							Resource resource = Resource.TryCreate(orgPath, string.Empty, Source, data.Id, Options.ResourceLoader, Renderer.Log);
							orgPath = data.Value;
							_image = resource != null ? Renderer.Target.Resources.Load(resource, Renderer.Log, null) : null;
						}
						// When loading fails, attribute 142 is used as alternative text. Without
						// it the element is skipped. With it, the node's children are replaced by
						// one text node, and the source is marked "#alt" and not embedded, so the
						// element becomes a closed container.
						if (_image == null)
						{
							kind = ContentKind.Container;
							state = ContentState.Closed;
							CssAttribute alternative = node.Attributes.Get(142);
							if (alternative == null)
							{
								skipElement = true;
								skipChildren = true;
								hasTrueImg = 0;
								break;
							}
							node.Children.Clear();
							node.Children.Add(new ElementNode(Context2.Builder, node, node.SourceInfo, alternative.ToString(), false));
							source = new ContentSourceAttribute(null, "#alt", false);
						}
						else
							source = new ContentSourceAttribute(_image.Pages[0], orgPath, true);
						node.Attributes[Context2.ContentSource] = source;
						if (hasTrueImg != 0)
						{
							break;
						}
						if (source.IsEmbedded)
						{
							kind = ContentKind.Image;
							skipChildren = true;
						}
						else
							kind = ContentKind.Container;
						if (state == null)
						{
							state = ContentState.Closed;
						}
						break;
					}

				case 1776:
					{
						hasTrueImg = GetListDecoration(node, hasTrueImg, tableFloat);
						ContentSourceAttribute _strucelem = node.Attributes.Get(5071) as ContentSourceAttribute;
						if (_strucelem != null)
						{
							kind = ContentKind.Image;
							if (state == null)
							{
								state = ContentState.Closed;
							}
							skipChildren = true;
							break;
						}
						// Without a URI in attribute 5071 the element is skipped. Otherwise it is
						// loaded only for the media named in attribute 5695, and the resource is
						// disposed after loading.
						UriAttribute data = node.Attributes.Get(5071) as UriAttribute;
						if (data == null)
						{
							skipElement = true;
							skipChildren = true;
							hasTrueImg = 0;
							break;
						}
						PageSet _image = null;
						String orgPath = Resource.ResolveUri(data.Value, data.Location).OriginalString;
						var media = String.Empty;
						var mediaobj = node.Attributes.Get(5695);
						if (mediaobj != null)
						{
							media = mediaobj.ToString();
						}
						var width = node.Attributes.Get(5996) as NumberAttribute;
						var height = node.Attributes.Get(2486) as NumberAttribute;
						BoundingBox ar = null;
						if (width != null && height != null)
						{
							ar = new BoundingBox(0d, 0d,
									width.GetLength(AttributeKind.Scale, null, null),
									height.GetLength(AttributeKind.Scale, null, null));
						}
						if (Renderer.Target.Resources.IsSupportedMedia(media))
						{
							var resource = Resource.TryCreate(orgPath, media, Source, data.Id, Options.ResourceLoader, Renderer.Log);
							if (resource != null)
							{
								_image = Renderer.Target.Resources.Load(resource, Renderer.Log, ar);
								resource.Dispose();
							}
							else
								_image = null;
							orgPath = data.Value;
						}
						if (_image == null)
						{
							skipElement = true;
							skipChildren = true;
							hasTrueImg = 0;
							break;
						}
						node.Attributes[Context2.ContentSource] = new ContentSourceAttribute(_image.Pages[0], orgPath, true);
						if (hasTrueImg != 0)
						{
							break;
						}
						kind = ContentKind.Image;
						if (state == null)
						{
							state = ContentState.Closed;
						}
						skipChildren = true;
						break;
					}

				default:
					skipElement = true;
					state = ContentState.Open;
					return;
			}

			// A nonzero flow or list decoration value is handled here. If the parent was created
			// for this very node, only that parent's node link is cleared. Otherwise the element
			// becomes a group whose children are skipped, and its new state carries the node.
			if (hasTrueImg != 0)
			{
				if (object.ReferenceEquals(parent.SourceNode, node))
				{
					// the outer container was created for this element only -
					// it is wrapped by another container
					isClosed = false;
					parent.SourceNode = null;
				}
				else
				{
					isClosed = false;
					kind = ContentKind.Group;
					skipChildren = true;
					state = new ContentState(node, false, false, true);
				}
			}
		}

		/// <summary>
		///     Returns the list decoration of the element, unless one is already set.
		/// </summary>
		private static int GetListDecoration(HtmlNode node, int decoration, bool tableFloat)
		{
			// Attribute 90 of type 1 or 2 is used only when no value is set yet and tableFloat is
			// off; in every other case the value passed in is returned unchanged.
			CssAttribute _decoration = node.Attributes.Get(90);
			if (_decoration != null && decoration == 0 && !tableFloat)
			{
				switch (_decoration.Type)
				{
					case 1:
						return 1;
					case 2:
						return 2;
				}
			}
			return decoration;
		}

		/// <summary>
		///     Returns the source text of the specified element.
		/// </summary>
		protected internal override String GetSourceText(ContentElement element)
		{
			// Name code 1 returns the node's text, and the cast throws if the node is not a
			// FlaggedElement. Name code 627 returns a line break, and every other name returns an
			// empty string.
			switch (element.SourceNode.Name.LocalName.Code)
			{
				case 1:
					return ((FlaggedElement)element.SourceNode).Text;

				case 627:
					return "\n";
				default:
					return String.Empty;
			}
		}
		internal int GetSpanKind(HtmlNode node)
		{
			// Without flag 64 the result is 1. Otherwise positioning types 3 and 4 are passed
			// through and everything else gives 1, so only 1, 3 and 4 can be returned.
			if ((node.Flags & 64) == 0)
				return 1;
			switch (attributeNames.Positioning.Get(node).Type)
			{
				case 4:
					return 4;
				case 3:
					return 3;
				default:
					return 1;
			}
		}
		/// <summary>
		///     Builds the document outline from the headings when bookmarks are enabled.
		/// </summary>
		/// <param name="target">Rendered document.</param>
		/// <param name="outline">Outline items to fill.</param>
		protected override void OnBeginRender(Document2 target, StyleCollection outline)
		{
			// The entry under PageSetting.Padding is cast to PdfOutputOptions; with bookmarks off,
			// no outline is built.
			if (!((PdfOutputOptions)Renderer.Target.Configuration[PageSetting.Padding]).UseBookmarks)
			{
				return;
			}
			List<HtmlNode> list = new List<HtmlNode>();
			HtmlInputSettings settings = (HtmlInputSettings)Renderer.Target.Configuration[PageSetting.Footer];
			int i = 0;
			// Bit n stands for heading level n, and bit 0 is never used. For example, enabling H1
			// and H3 gives 2 | 8 = 10.
			if (settings.IncludeH1) i |= (1 << 1);
			if (settings.IncludeH2) i |= (1 << 2);
			if (settings.IncludeH3) i |= (1 << 3);
			if (settings.IncludeH4) i |= (1 << 4);
			if (settings.IncludeH5) i |= (1 << 5);
			if (settings.IncludeH6) i |= (1 << 6);
			CollectHeadings(document, list, i);
			BuildOutline(list, target, outline);
		}

		/// <summary>
		///     Collects the H1-H6 elements of the specified document.
		/// </summary>
		/// <param name="node">Processed element.</param>
		/// <param name="headings">Collected headings.</param>
		/// <param name="mask">Heading level mask.</param>
		private void CollectHeadings(HtmlNode node, ICollection<HtmlNode> headings, Int32 mask)
		{
			// A pre-order, depth-first walk, so headings are collected in document order.
			if (node == null)
			{
				return;
			}
			Int32 level = GetHeadingLevel(node);
			if (level > 0 && (mask & (1 << level)) != 0)
			{
				headings.Add(node);
			}
			if (node.Children != null)
			{
				foreach (HtmlNode childElement in node.Children)
				{
					CollectHeadings(childElement, headings, mask);
				}
			}
		}

		/// <summary>
		/// Pairs an outline item collection with the heading level that owns it; the document root
		/// uses level 0.
		/// </summary>
		private struct LevelEntry
		{
			public StyleCollection Items;
			public int Level;

			public LevelEntry(StyleCollection items, int level)
			{
				Level = level;
				Items = items;
			}
		}

		/// <summary>
		///     Creates the outline and adds it to <paramref name="outline" />.
		/// </summary>
		/// <param name="headings">Headings h1-h6 in a flat list.</param>
		/// <param name="target">Rendered document.</param>
		/// <param name="outline">Outline items of the document.</param>
		private void BuildOutline(IEnumerable<HtmlNode> headings, Document2 target, StyleCollection outline)
		{
			// The root at level 0 is never popped, because every heading level is at least 1.
			// Seven slots cover the root plus six levels.
			Stack<LevelEntry> levels = new Stack<LevelEntry>(7);
			levels.Push(new LevelEntry(outline, 0));
			foreach (HtmlNode heading in headings)
			{
				Int32 level = GetHeadingLevel(heading);
				// Entries at the same or a deeper level are closed before a heading is added. For
				// h1, h3, h2: h3 goes under h1, then h2 pops h3 and also goes under h1.
				while (levels.Peek().Level >= level)
				{
					levels.Pop();
				}
				String text = GetTitle(heading);
				// A heading with an empty title is neither added nor pushed, so deeper headings
				// after it attach to the nearest heading above it that was shown.
				if (!String.IsNullOrEmpty(text))
				{
					String id = GetHeadingId(heading);
					DrawingFactory destination = Renderer.Target.ContentCache.GetDestination(id, this);
					// Each outline item is black and points to the destination stored under the
					// heading's id.
					ContentNode child = new ContentNode(text, FontStyle2.Normal, new ColorValue(SRgbColorSpace.Instance, new double[3]), this, destination, false, target);
					levels.Peek().Items.Items.Add(child);
					levels.Push(new LevelEntry(child.Items, level));
				}
			}
		}

		/// <summary>
		///     Returns the heading level of the element.
		/// </summary>
		/// <param name="node">Element.</param>
		/// <returns>Level of the h-element.</returns>
		private Int32 GetHeadingLevel(HtmlNode node)
		{
			if (node == null)
			{
				return -1;
			}
			// Name keys 2424 to 2429 map to levels 1 to 6. Every other node, and null, gives -1,
			// which CollectHeadings ignores.
			switch (node.Name.Key)
			{
				case 2424:
					return 1;
				case 2425:
					return 2;
				case 2426:
					return 3;
				case 2427:
					return 4;
				case 2428:
					return 5;
				case 2429:
					return 6;
			}
			return -1;
		}

		/// <summary>
		///     Returns the identifier of the element, assigning a new one where it has none.
		/// </summary>
		/// <param name="node">Element.</param>
		/// <returns>Key.</returns>
		private String GetHeadingId(HtmlNode node)
		{
			// A node without attribute 2615 gets a new GUID string stored on it, so its outline
			// destination has an id to point at.
			CssAttribute id = node.Attributes.Get(2615);
			if (id == null)
			{
				String newId = Guid.NewGuid().ToString();
				node.Attributes[context.Id] = new StringAttribute(newId);
				return newId;
			}
			return id.ToString();
		}

		/// <summary>
		///     Получает значение заглавия в указанном объекте.
		/// </summary>
		/// <param name="node">Объект.</param>
		/// <returns>Заглавие.</returns>
		private String GetTitle(HtmlNode node)
		{
			// Follows the first-child chain down to the first text node. Only that node's text is
			// used; a whitespace node or a chain without text gives an empty string.
			while (node.Children != null && node.Children.Count > 0)
			{
				FlaggedElement text = node.Children[0] as FlaggedElement;
				if (text != null)
				{
					if (text.IsWhitespace)
					{
						return String.Empty;
					}
					return text.ToString();
				}
				node = node.Children[0];
			}
			return String.Empty;
		}

		public override Border2.ElementStyleBuilder CreateSchema()
		{
			// Returns null until PrepareText has run.
			return StyleBuilder;
		}
		#region OnDemandManagedExtension

		/// <summary>
		///     Выполняет размещение содержимого верхнего уровня.
		/// </summary>
		/// <param name="groups">Исходное представление.</param>
		/// <param name="page">Целевое представление.</param>
		protected override Dalronia.Formatting.Layout.LayoutBox CreateBox(ContentGroups groups, ContentPage page)
		{
			// A page-level box with no parent and no state, laid out with the page's own edges.
			return new TableCellBox(
				this,
				ElementLayoutPolicy.Page,
				null,
				groups.Element,
				page.Layout,
				null
				);
		}

		/// <summary>
		///     Выполняет размещение вложенного элемента.
		/// </summary>
		/// <param name="container">Контейнер.</param>
		/// <param name="source">Исходное представление.</param>
		/// <returns>Целевое представление.</returns>
		protected override Dalronia.Formatting.Layout.LayoutBox CreateBoxFor(Dalronia.Formatting.Layout.LayoutBox container, ContentSource source)
		{
			// A detached box for a flow source's root inside the given container, with no state.
			return new TableCellBox(this, ElementLayoutPolicy.Detached, container, container.Content2, source.Root, source.Layout, null);
		}

		#endregion

		#region ISchemaExtension members

		/// <summary>
		///     Создает содержимое таблицы.
		/// </summary>
		/// <param name="table">Таблица.</param>
		/// <param name="content">Таблица в формате.</param>
		protected override void BuildTable(ContentElement table, TableContent content)
		{
			// The instance lists are cleared so that nothing carries over from an earlier table.
			columnGroups.Clear();
			spanningCells.Clear();
			Boolean hasRows = false;
			HtmlNode footer = null;
			Boolean hasHeader = false;
			foreach (HtmlNode child in table.SourceNode.Children)
			{
				switch (child.Name.LocalName.Code)
				{
					// A row group ends any run of loose rows. The next loose row then opens a new
					// Body section.
					case 5435:
						AddRowGroup(child, table, content, GetSectionKind(child));
						hasRows = false;
						break;
					case 5633:
						// Loose rows open a Body section at the first row of each run, and their
						// parent element is the table itself.
						if (!hasRows)
						{
							hasRows = true;
							content.BeginSection(Alignment2.Body);
						}
						content.BeginRow(child);
						AddRow(child, table, content);
						break;
					case 5541:
						// A footer is only remembered here and added after every other child, so
						// it ends up last wherever it appears in the source. A second footer
						// throws.
						if (footer != null)
						{
							throw new XmlParseException(
								$"Multiple footer in table line:{child.LineNumber}, position:{child.LinePosition}");
						}
						footer = child;
						break;
					case 5545:
						// A second header throws, and its line and position are included in the
						// message.
						if (hasHeader)
						{
							throw new XmlParseException(
								$"Multiple header in table line:{child.LineNumber}, position:{child.LinePosition}");
						}
						AddRowGroup(child, table, content, GetSectionKind(child));
						hasRows = false;
						hasHeader = true;
						break;
					case 929:
						// The span attribute is cast to IntegerAttribute, and only values of 1 or
						// more are recorded.
						var cols = ((IntegerAttribute)child.Attributes[context.Span]).Value;
						if (cols >= 1)
							columnGroups.Add(cols);
						break;
					case 715:
						// The caption is built into the scratch buffer, taken out, and set on the
						// table content.
						int captionStart = buffer.Count;
						BuildTree(child, table, buffer, false);
						if (buffer.Count > captionStart)
						{
							content.Caption = buffer[buffer.Count - 1];
							buffer.RemoveAt(buffer.Count - 1);
						}
						break;
				}
			}
			if (footer != null)
			{
				AddRowGroup(footer, table, content, GetSectionKind(footer));
			}
			// Flush runs after the footer has been added, so the footer is part of the flushed
			// table.
			content.Flush();
		}

		/// <summary>
		///     Returns the section kind of the table row group.
		/// </summary>
		/// <param name="node">Checked element.</param>
		/// <returns>Section kind of the table.</returns>
		private Alignment2 GetSectionKind(HtmlNode node)
		{
			// The section kind comes only from the display attribute. Type 17 drops the group,
			// types 10 and 11 give header and footer, and everything else is Body.
			CssAttribute displayAttribute = attributeNames.Display.Get(node);
			if (displayAttribute != null)
			{
				switch (displayAttribute.Type)
				{
					case 17:
						return Alignment2.None;
					case 10:
						return Alignment2.Header;
					case 11:
						return Alignment2.Footer;
				}
			}
			return Alignment2.Body;
		}

		/// <summary>
		///     Формирует группу строк таблицы, обладающую общим стилем.
		/// </summary>
		/// <param name="node">Процессируемый тег.</param>
		/// <param name="parent">Родительский элемент.</param>
		/// <param name="content">Таблица формата.</param>
		/// <param name="kind">Тип секции таблицы.</param>
		private void AddRowGroup(HtmlNode node, ContentElement parent, TableContent content, Alignment2 kind)
		{
			// A dropped group adds no section and no rows.
			if (kind == Alignment2.None)
			{
				return;
			}
			// This element serves only as the parent of the group's rows; it starts with no
			// children list.
			ContentElement group = new ContentElement(
				node,
				this,
				parent,
				null,
				(ContentKind)(-1),
				ContentState.Open
				);
			content.BeginSection(kind);
			foreach (HtmlNode row in node.Children)
			{
				// Only children that IsRow accepts become rows. Before each row, the zero-span
				// cells from earlier rows are placed again at their start column.
				if (IsRow(row))
				{
					content.BeginRow(row);
					// Обеспечение корректности расчета кратных строк.
					foreach (TableContent.Cell item in spanningCells)
					{
						content[item.Column] = item;
					}
					AddRow(row, group, content);
				}
			}
			spanningCells.Clear();
		}

		/// <summary>
		///     Формирует строку таблицы.
		/// </summary>
		/// <param name="node">Процессируемый тег.</param>
		/// <param name="parent">Родительский элемент.</param>
		/// <param name="content">Таблица формата.</param>
		private void AddRow(HtmlNode node, ContentElement parent, TableContent content)
		{
			ContentElement row = new ContentElement(
				node,
				this,
				parent,
				null,
				(ContentKind)(-1),
				ContentState.Open
				);
			// Each zero-span cell from an earlier row grows its RowSpan by one and fills its
			// columns from Column up to, but not including, EndColumn.
			if (spanningCells.Count > 0)
			{
				foreach (TableContent.Cell item in spanningCells)
				{
					item.RowSpan += 1;
					for (Int32 i = item.Column; i < item.EndColumn; i++)
					{
						content[i] = item;
					}
				}
			}
			foreach (HtmlNode cell in node.Children)
			{
				if (IsCell(cell))
				{
					// Both attributes are cast to IntegerAttribute. When both are 0, they become 1
					// × 1. Otherwise a rowspan of 0 or less becomes 1 and a negative colspan
					// becomes 1, while a colspan of 0 is kept. For example, rowspan 2 with colspan
					// 0 stays at colspan 0.
					var rowspan =
						((IntegerAttribute)cell.Attributes[context.RowSpan]).Value;
					var colspan =
						((IntegerAttribute)cell.Attributes[context.ColSpan]).Value;
					if (rowspan == 0 && colspan == 0)
					{
						rowspan = 1;
						colspan = 1;
					}
					else
					{
						if (rowspan <= 0)
							rowspan = 1;
						if (colspan < 0)
							colspan = 1;
					}
					var before = buffer.Count;
					BuildTree(cell, row, buffer, false);
					// A cell that BuildTree skipped adds nothing to the buffer, so no table cell
					// is created for it.
					if (buffer.Count != before)
					{
						ContentElement a2 = buffer[buffer.Count - 1];
						buffer.RemoveAt(buffer.Count - 1);
						TableContent.Cell tableCell = content.AddCell(a2, colspan, rowspan);
						// A zero-span cell is tracked in spanningCells with RowSpan reset to 1.
						// AddRow then raises it for each later row in the same group.
						if (colspan == 0)
						{
							// Для корректной обработки шапки.
							spanningCells.Add(tableCell);
							tableCell.RowSpan = 1;
						}
					}
				}
			}
		}

		/// <summary>
		///     Позволяет определить, является ли контейнер строкой таблицы.
		/// </summary>
		/// <param name="node">Контейнер.</param>
		/// <returns>Значение, определяющее, является ли контейнер строкой таблицы.</returns>
		private static Boolean IsRow(HtmlNode node)
		{
			// Name code 5633, which is also the loose-row case in BuildTable.
			return node.Name.LocalName.Code == 5633;
		}

		/// <summary>
		///     Позволяет определить, является ли контейнер ячейкой таблицы.
		/// </summary>
		/// <param name="node">Контейнер.</param>
		/// <returns>Значение, определяющее, является ли контейнер ячейкой таблицы.</returns>
		private static Boolean IsCell(HtmlNode node)
		{
			// The same two codes that CreateBox uses to look up padding from the ancestor with
			// code 5310.
			return node.Name.LocalName.Code == 5544 || node.Name.LocalName.Code == 5446;
		}

		/// <summary>
		///     Gets the render context.
		/// </summary>
		public RenderContext2 Context2 => context;

		/// <summary>
		///     Gets the attribute name table.
		/// </summary>
		public AttributeNameTable AttributeNames => attributeNames;

		#endregion
	}
}
