/*
 * Builds a tree of content elements from an XML source, regroups the inline and block children of
 * each element, then lays the sections out page by page and hands finished pages to the processing
 * host. BuildNodes walks the source recursively and classifies each node through the overridable
 * Flags hook, while GroupChildren trims edge inline children and wraps inline runs so a block
 * holds either blocks or anonymous paragraphs. Layout runs LayoutSection over every section, twice
 * when IsFirstPass is set; NextPage fetches or creates each page, ApplyRegions fills it, and
 * CompletePage routes it to printing, the pending list or the deferred list. The fields
 * currentPage, pageIndex, isDeferring and the two page lists carry state between these calls, so
 * they depend on the order Layout sets. SaveAsXml writes the element tree out as indented XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Dalronia.Formatting.Contents {
	using PageBounds = Dalronia.BoundingBox;
	using LayoutContent = Dalronia.Formatting.EdgeValues;
	using Offset = Dalronia.Vector;
	using GridContext = Dalronia.Formatting.Layout.Direction;
	using BorderSides = Dalronia.SideHelper;
	using BorderSide = Dalronia.Side;
	using LayoutContext = Dalronia.Formatting.LayoutState;
	using LayoutPage = Dalronia.Formatting.Contents.ContentItem;
	/// <exclude/>
	public abstract partial class ContentFormatter : Dalronia.Publisher.Layout.PageBuilder {
		/// <exclude/>
		protected internal Dalronia.Text.TextFormat.StyleBuilder Builder;
		/// <exclude/>
		protected internal Dalronia.Text.TextFormat Output;
		/// <exclude/>
		public Dalronia.TextData.SimpleFuzzy.SimpleBuilder Options;
		internal bool IsLayoutDirty;
		internal int columnIndex;
		internal int pageNumber;
		/// <exclude/>
		[Dalronia.CodeMarkers.Tracked]
		protected internal readonly Dalronia.Publisher.Rendering.IProcessingContext Host;
		/// <exclude/>
		protected PageBounds Context;
		/// <summary>
		/// Index into Blocks of the next page NextPage hands out; it is advanced on each new page
		/// and reset to 0 after the first pass, so the second pass reuses the recorded pages in the
		/// same order.
		/// </summary>
		private int pageIndex;
		private readonly bool hasResolver;
		/// <exclude/>
		public bool IsFirstPass;
		/// <exclude/>
		public bool IsReflowing;
		/// <summary>
		/// Set by CompletePage when it first defers a page; while it is set, every later closed
		/// page is forced to the Deferred state as well.
		/// </summary>
		private bool isDeferring;
		/// <exclude/>
		protected LayoutPage currentPage;
		/// <summary>
		/// Handed to ResolvePage for each deferred page at the end of Layout, then set back to
		/// null.
		/// </summary>
		[Dalronia.CodeMarkers.Untracked]
		private Positions.CompositePosition deferredPosition;
		/// <exclude/>
		public readonly Dalronia.Publisher.DocumentPublisher Document3;
		/// <exclude/>
		public LayoutPage CurrentPage;
		/// <exclude/>
		public Dalronia.Publisher.Configuration.DocumentConfiguration Configuration;
		/// <exclude/>
		protected Dalronia.Formatting.Layout.CellLayout LayoutState;

		/// <exclude/>
		protected abstract bool IsStaticContent(ContentElement element);
		/// <exclude/>
		public abstract void Prepare();
		/// <exclude/>
		protected abstract bool TryAddFlow(ContentElement element, bool fromEnd);
		/// <exclude/>
		protected internal abstract void EnsureLayout();
		/// <exclude/>
		[Dalronia.CodeMarkers.Tracked]
		public abstract Dalronia.Formatting.Layout.CellLayout BuildLayout(ContentElement element, Dalronia.Formatting.Layout.CellLayout parent, LayoutContext context, Positions.Position position, Dalronia.Formatting.Layout.ElementKind kind);
		/// <exclude/>
		protected abstract Dalronia.Formatting.Layout.CellLayout CreateContext(ContentBuilder builder, ContentRegions regions);
		/// <exclude/>
		protected abstract Dalronia.Formatting.Layout.CellLayout CreateLayoutBox(Dalronia.Formatting.Layout.CellLayout page, FormatContent region);
		/// <exclude/>
		protected abstract void LayoutTable(ContentElement element, TableContent table);

		internal Dalronia.Collections.Cache<object> Objects = new Dalronia.Collections.Cache<object>();
		internal Dalronia.Collections.Cache<bool> FlagStack = new Dalronia.Collections.Cache<bool>();
		/// <exclude/>
		public Dalronia.Collections.Cache<PathCommandKind> Items = new Dalronia.Collections.Cache<PathCommandKind>();
		internal Dalronia.Collections.Cache<KeyValuePair<int, int>> Ranges = new Dalronia.Collections.Cache<KeyValuePair<int, int>>();
		internal Dalronia.Collections.Cache<bool> Markers = new Dalronia.Collections.Cache<bool>();
		internal Dalronia.Collections.ChainedDictionary<string, LayoutPage> PagesByName = new Dalronia.Collections.ChainedDictionary<string, LayoutPage>();
		internal Dalronia.Collections.ChainedDictionary<string, LayoutPage> StylesByName = new Dalronia.Collections.ChainedDictionary<string, LayoutPage>();
		/// <exclude/>
		[Dalronia.CodeMarkers.Tracked]
		protected List<ContentBuilder> sectionList = new List<ContentBuilder>();
		/// <summary>
		/// Closed pages that were still unresolved when no resolver was present; FlushPages
		/// validates them again and prints those that have since resolved.
		/// </summary>
		private readonly List<LayoutPage> pendingPages = new List<LayoutPage>();
		internal Dalronia.Text.Unicode.HyphenationWork Normalizer = new Dalronia.Text.Unicode.HyphenationWork();
		/// <summary>
		/// Pages that CompletePage has released and set aside; Layout passes each one to
		/// ResolvePage after all sections are laid out.
		/// </summary>
		private readonly List<LayoutPage> deferredPages = new List<LayoutPage>();

		/// <exclude/>
		protected ContentFormatter(Dalronia.IO.DataSource source, Dalronia.Publisher.Rendering.IProcessingContext host, PageBounds context, Dalronia.Publisher.DocumentPublisher document)
			: base(source) {
			Host = host;
			Context = context;
			Document3 = document;
			// Whether the publishing context has its document writer (the destination the pages are
			// written to) is fixed at construction and decides whether unresolved pages are queued or
			// deferred.
			hasResolver = host.Factory.CurrentPage != null;
			// The as cast leaves Configuration null when the host setting is missing or is not a
			// DocumentConfiguration.
			Configuration = host.Factory.Settings[Dalronia.Configuration.PageSetting.DocumentConfiguration] as Dalronia.Publisher.Configuration.DocumentConfiguration;
		}

		/// <exclude/>
		public virtual ContentElement CreateNode(ContentElement parent) {
			// Produces a blank Row element with no source node and an empty child list, placed
			// under the given parent.
			return new ContentElement((Dalronia.Xml.IXmlNode)null, this, parent, new List<ContentElement>(), Dalronia.Formatting.Layout.ElementKind.Row, ContentKind.Default);
		}
		/// <exclude/>
		[Dalronia.CodeMarkers.Tracked]
		protected internal virtual ContentElement CopyNode(ContentElement source) {
			return new ContentElement(source);
		}
		/// <exclude/>
		protected internal virtual Dalronia.Text.TextFormat CreateOutput(ContentElement element, Dalronia.Text.TextFormat parentOverride) {
			// EnsureLayout runs before Builder is used. ParentFormat is written to the shared
			// Builder, so the override stays in place after this call until the next one replaces
			// it.
			EnsureLayout();
			Builder.ParentFormat = parentOverride;
			return Builder.Create();
		}
		/// <exclude/>
		protected internal virtual string GetSourceText(ContentElement source) {
			// Only elements built from a source node can be passed here; SaveAsXml checks
			// SourceNode before it calls this.
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			return source.SourceNode.ToString();
		}
		/// <exclude/>
		protected internal Positions.PositionInfo CreatePosition(ContentElement element) {
			// Bundles the element with its child list and with the subclass's verdict on whether
			// it is static content.
			return new Positions.PositionInfo(element, (List<ContentElement>)element.Children2, IsStaticContent(element));
		}

		/// <exclude/>
		protected virtual void Flags(Dalronia.Xml.IXmlNode node, ContentElement parent, bool inline, out bool childrenInline, out ContentKind options, out Dalronia.Formatting.Layout.ElementKind kind, out bool transparent, out bool isLeaf, out bool isHidden) {
			// By default every node becomes a visible, non-transparent, non-leaf element of
			// Unknown kind whose children are inline; subclasses override this to classify nodes.
			childrenInline = true;
			options = ContentKind.Default;
			kind = Dalronia.Formatting.Layout.ElementKind.Unknown;
			transparent = false;
			isLeaf = false;
			isHidden = false;
		}
		/// <exclude/>
		public virtual void BuildNodes(Dalronia.Xml.IXmlNode source, ContentElement parent, List<ContentElement> nodes, bool inline) {
			bool childrenInline;
			ContentKind options;
			Dalronia.Formatting.Layout.ElementKind kind;
			bool transparent, isLeaf, isHidden;
			Flags(source, parent, inline, out childrenInline, out options, out kind, out transparent, out isLeaf, out isHidden);
			// A transparent node adds no element of its own. Its children are built straight into
			// the caller's list, under the same parent and with the caller's inline flag, and a
			// transparent leaf adds nothing at all.
			if (transparent) {
				if (!isLeaf) {
					foreach (Dalronia.Xml.IXmlNode child in source.Children) {
						BuildNodes(child, parent, nodes, inline);
					}
				}
				return;
			}
			// Fixed-kind nodes are tables: LayoutTable fills the TableContent, which then serves
			// as the element's child collection.
			if (kind == Dalronia.Formatting.Layout.ElementKind.Fixed) {
				TableContent table = new TableContent();
				ContentElement tableElement = new ContentElement(source, this, parent, table, kind, options);
				LayoutTable(tableElement, table);
				// A caption is laid out as a block just above its table.
				if (table.Caption != null) {
					nodes.Add(table.Caption);
				}
				// A table with no head, body or foot rows (0 + 0 + 0) is dropped, although its
				// caption, if it has one, was already added above.
				if (table.HeadEnd + table.BodyEnd + table.FootEnd == 0) {
					return;
				}
				nodes.Add(tableElement);
				return;
			}
			ContentElement element;
			// A leaf has a null child collection, which is why later code checks Children2 for
			// null before using it.
			if (isLeaf) {
				element = new ContentElement(source, this, parent, (ICollection<ContentElement>)null, kind, options);
				nodes.Add(element);
			} else {
				// Children are built into a separate list using the childrenInline flag from
				// Flags. FinalizeGroup may change that flag, and GroupChildren then decides what
				// reaches nodes: the element itself, split copies of it, or its regrouped
				// children.
				element = new ContentElement(source, this, parent, new List<ContentElement>(), kind, options);
				List<ContentElement> children = new List<ContentElement>();
				foreach (Dalronia.Xml.IXmlNode child in source.Children) {
					BuildNodes(child, element, children, childrenInline);
				}
				FinalizeGroup(element, children, ref childrenInline);
				GroupChildren(nodes, element, children, childrenInline);
			}
			// The label is built as a block under this element and replaced by the first element
			// it produces; if it produces none, labelNodes[0] throws ArgumentOutOfRangeException.
			if (options.Label != null) {
				List<ContentElement> labelNodes = new List<ContentElement>();
				BuildNodes(options.Label, element, labelNodes, false);
				options.Label = labelNodes[0];
			}
		}
		/// <exclude/>
		protected virtual void FinalizeGroup(ContentElement element, List<ContentElement> children, ref bool inline) {
		}
		/// <exclude/>
		protected void GroupChildren(List<ContentElement> nodes, ContentElement element, List<ContentElement> children, bool inline) {
			// With KeepChildren set, the children are attached as they are, in order, with no
			// trimming or wrapping.
			if (element.Options.KeepChildren) {
				foreach (ContentElement child in children) {
					element.Children2.Add(child);
				}
				nodes.Add(element);
				return;
			}
			// The first pass walks backwards and offers trailing inline children to TryAddFlow
			// with fromEnd true, dropping the ones it accepts. Plain blocks do not stop this
			// trimming; an inline child that is refused stops it, and a block break starts it
			// again. For a non-inline group [a, B, c], c is offered, B is kept, and then a is
			// offered too.
			if (children.Count != 0) {
				List<ContentElement> reversed = new List<ContentElement>();
				bool trimming = !inline;
				for (int i = children.Count - 1; i > -1; i--) {
					if (children[i].Options.IsInline) {
						if (trimming) {
							if (TryAddFlow(children[i], true)) {
								continue;
							}
							trimming = false;
						}
					} else if (children[i].Options.IsBlockBreak) {
						trimming = true;
					}
					reversed.Add(children[i]);
				}
				// The second pass walks the reversed list so the original order comes back, and
				// applies the same rule to leading inline children with fromEnd false.
				children.Clear();
				bool leading = !inline;
				for (int j = reversed.Count - 1; j > -1; j--) {
					if (reversed[j].Options.IsInline) {
						if (leading) {
							if (TryAddFlow(reversed[j], false)) {
								continue;
							}
							leading = false;
						}
					} else if (reversed[j].Options.IsBlockBreak) {
						leading = true;
					} else {
						reversed[j].Options = new ContentKind(reversed[j].Options.Label, leading, !leading, false) { Transparent = true };
						if (reversed[j].Children2 != null && reversed[j].Children2.Count > 0) {
							List<ContentElement> groupItems = new List<ContentElement>(reversed[j].Children2);
							reversed[j].Children2.Clear();
							GroupChildren(children, reversed[j], groupItems, !leading);
							continue;
						}
					}
					children.Add(reversed[j]);
				}
			}
			// Inline grouping splits the element around its block children. Each run of inline
			// children goes to a target, which is the element itself the first time and a copy
			// sharing its source, parent, kind and options after that. For [a, B, c] the result is
			// element{a}, B, copy{c}.
			if (inline) {
				List<ContentElement> run = new List<ContentElement>();
				ContentElement previous = null;
				ContentElement target = element;
				foreach (ContentElement child in children) {
					if (child.Options.IsInline) {
						run.Add(child);
					} else {
						FlushRun(element, nodes, run, ref previous, ref target);
						nodes.Add(child);
					}
				}
				FlushRun(element, nodes, run, ref previous, ref target);
				return;
			}
			{
				List<ContentElement> pending = new List<ContentElement>();
				foreach (ContentElement child in children) {
					if (child.Options.IsInline) {
						pending.Add(child);
					} else {
						WrapInline(element, pending);
						child.AttachTo(element);
					}
				}
				WrapInline(element, pending);
				nodes.Add(element);
			}
		}
		private void WrapInline(ContentElement element, List<ContentElement> run) {
			if (run.Count > 0) {
				// The run is copied because the caller's list is cleared and reused for the next
				// run.
				ContentElement paragraph = new ContentElement((Dalronia.Xml.IXmlNode)null, this, element, new List<ContentElement>(run), Dalronia.Formatting.Layout.ElementKind.Field, ContentKind.Anonymous);
				paragraph.AttachTo(element);
				run.Clear();
			}
		}
		private void FlushRun(ContentElement element, List<ContentElement> nodes, List<ContentElement> run, ref ContentElement previous, ref ContentElement target) {
			// An empty run is emitted only when nothing has been emitted yet, so with [B] the
			// element still appears once (empty) before B. After the first flush target is null,
			// so any later run gets a new copy.
			if (run.Count != 0 || previous == null) {
				target = target ?? new ContentElement(element.SourceNode, this, element.ParentElement, new List<ContentElement>(), element.Kind, element.Options);
				foreach (ContentElement item in run) {
					item.AttachTo(target);
				}
				run.Clear();
				previous = target;
				nodes.Add(target);
				target = null;
			}
		}

		/// <exclude/>
		public void SaveAsXml(string path, System.Text.Encoding encoding, string nameAttribute) {
			// Writes an XML declaration, indents three spaces per level, and delegates the content
			// to the XmlWriter overload.
			using (XmlTextWriter doc = new XmlTextWriter(path, encoding)) {
				doc.Formatting = System.Xml.Formatting.Indented;
				doc.IndentChar = ' ';
				doc.Indentation = 3;
				doc.WriteStartDocument();
				SaveAsXml(doc, nameAttribute);
				doc.WriteEndDocument();
			}
		}
		/// <exclude/>
		public void SaveAsXml(XmlWriter writer, string nameAttribute) {
			// Writes one section element per section, with the section source's attributes on it.
			// When that source has children, each tagged flow is written beneath it as
			// static-content or flow, named by its tag.
			writer.WriteStartElement("document");
			foreach (ContentBuilder section in sectionList) {
				writer.WriteStartElement("section");
				write(section.source, writer, nameAttribute, null);
				if (section.source.Children2 != null) {
					foreach (KeyValuePair<Tag, ContentElement> flow in section.tagMap) {
						SaveAsXml(flow.Value, writer, nameAttribute, IsStaticContent(flow.Value) ? "static-content" : "flow", flow.Key.ToString());
					}
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Text-kind elements that have a source node get no name, area-layout or attribute values
		/// here. Attribute values are computed per element through their factory, and null results
		/// are skipped.
		/// </summary>
		private void write(ContentElement element, XmlWriter writer, string nameAttribute, string flowName) {
			if (!string.IsNullOrEmpty(flowName)) {
				writer.WriteAttributeString("flow-name", flowName);
			}
			if (element.SourceNode != null && element.Kind != Dalronia.Formatting.Layout.ElementKind.Text) {
				writer.WriteAttributeString(nameAttribute, element.SourceNode.Name.LocalName.ToString());
			}
			if (element.SourceNode == null || element.Kind != Dalronia.Formatting.Layout.ElementKind.Text) {
				writer.WriteAttributeString("area-layout", element.Options.ToString());
			}
			Dalronia.Xml.Collections.AttributeCollection2 attrs = element.Attributes;
			if (attrs != null && element.Kind != Dalronia.Formatting.Layout.ElementKind.Text) {
				foreach (KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute> attr in attrs) {
					Dalronia.Xml.IAttribute value = attr.Key.GetValue(element, attr.Value);
					TextBuilder sw = new TextBuilder();
					if (value != null) {
						value.ToString(sw);
						writer.WriteAttributeString(attr.Key.ToString(), sw.ToString());
					}
				}
			}
		}
		/// <summary>
		/// Kinds that have no case here, such as Text, open no element of their own, so their
		/// output, including text values, lands inside the enclosing element.
		/// </summary>
		private void SaveAsXml(ContentElement element, XmlWriter writer, string nameAttribute, string elementName, string flowName) {
			if (elementName == null) {
				switch (element.Kind) {
				case Dalronia.Formatting.Layout.ElementKind.Container:
					elementName = "container";
					break;
				case Dalronia.Formatting.Layout.ElementKind.Row:
					elementName = "group";
					break;
				case Dalronia.Formatting.Layout.ElementKind.Image:
					elementName = "image";
					break;
				case Dalronia.Formatting.Layout.ElementKind.Field:
					elementName = "paragraph";
					break;
				case Dalronia.Formatting.Layout.ElementKind.Space:
					elementName = "space";
					break;
				case Dalronia.Formatting.Layout.ElementKind.Fixed:
					elementName = "table";
					break;
				case Dalronia.Formatting.Layout.ElementKind.Tab:
					elementName = "tab";
					break;
				case Dalronia.Formatting.Layout.ElementKind.Unknown:
					elementName = "unknown";
					break;
				case Dalronia.Formatting.Layout.ElementKind.Span:
					elementName = "span";
					break;
				}
			}
			if (elementName != null) {
				writer.WriteStartElement(elementName);
			}
			write(element, writer, nameAttribute, flowName);
			// A table is written as head, body and foot rows. A cell is written only at its own
			// origin, so a cell spanning columns 0 and 1 reports Column 0 when e is 1 and is not
			// written a second time.
			if (element.Kind == Dalronia.Formatting.Layout.ElementKind.Fixed) {
				TableContent table = element.Children2 as TableContent;
				if (table == null) {
					return;
				}
				for (int k = 0; k < table.HeadEnd; k++) {
					writer.WriteStartElement("table-row");
					writer.WriteAttributeString("row-type", "head");
					for (int e = 0; e < table.Columns; e++) {
						TableContent.Cell cell = table.GetHeadCell(k, e);
						if (cell.Column == e && cell.Row == k) {
							SaveAsXml(cell.Content, writer, nameAttribute, null, null);
						}
					}
					writer.WriteEndElement();
				}
				for (int j = 0; j < table.BodyEnd; j++) {
					writer.WriteStartElement("table-row");
					writer.WriteAttributeString("row-type", "body");
					for (int f = 0; f < table.Columns; f++) {
						if (table[j, f].Column == f && table[j, f].Row == j) {
							SaveAsXml(table[j, f].Content, writer, nameAttribute, null, null);
						}
					}
					writer.WriteEndElement();
				}
				for (int row = 0; row < table.FootEnd; row++) {
					writer.WriteStartElement("table-row");
					writer.WriteAttributeString("row-type", "foot");
					for (int l = 0; l < table.Columns; l++) {
						TableContent.Cell cell = table.GetFootCell(row, l);
						if (cell.Column == l && cell.Row == row) {
							SaveAsXml(cell.Content, writer, nameAttribute, null, null);
						}
					}
					writer.WriteEndElement();
				}
			}
			if (element.Children2 != null) {
				foreach (ContentElement child in element.Children2) {
					SaveAsXml(child, writer, nameAttribute, null, null);
				}
			}
			// A text element's source text is written as the element's value; because Text opens
			// no element, this becomes text content of its parent.
			if (element.SourceNode != null && element.Kind == Dalronia.Formatting.Layout.ElementKind.Text) {
				writer.WriteValue(GetSourceText(element));
			}
			if (elementName != null) {
				writer.WriteEndElement();
			}
		}

		/// <exclude/>
		public List<ContentBuilder> Sections {
			get {
				// Returns the live list, so callers that add to it change what Layout and
				// SaveAsXml process.
				return sectionList;
			}
		}

		/// <exclude/>
		public void Layout() {
			// In a first pass, pages are recorded in Blocks (IsReflowing with IsFirstPass lets
			// LayoutSection add them) and printed without closing them on the host. pageIndex is
			// then reset so the next pass reuses those pages in order.
			if (IsFirstPass) {
				IsReflowing = true;
				foreach (ContentBuilder section in sectionList) {
					LayoutSection(section);
				}
				ResolveCurrentPage();
				IsFirstPass = false;
				pageIndex = 0;
			}
			foreach (ContentBuilder section in sectionList) {
				LayoutSection(section);
			}
			ResolveCurrentPage();
			// Deferred pages are handled only after every section is laid out; the list and the
			// position are cleared afterwards, which ends the loop.
			while (deferredPages.Count > 0) {
				Positions.CompositePosition position = deferredPosition;
				foreach (LayoutPage page in deferredPages) {
					ResolvePage(page, position);
				}
				deferredPosition = null;
				deferredPages.Clear();
			}
			// This final flush throws if any pending page is still unresolved.
			FlushPages(true);
		}
		/// <exclude/>
		protected void ResolvePage(LayoutPage page, Positions.CompositePosition position) {
		}
		/// <exclude/>
		protected void FlushPages(bool final) {
			// Each pending page is validated again. A Resolved page is restored on the host under
			// its number and printed, an Unresolved page is kept unless this is the final flush,
			// and any other state throws. If nothing printed, every entry was unresolved and the
			// list already holds exactly those pages.
			if (pendingPages.Count > 0) {
				List<LayoutPage> unresolved = new List<LayoutPage>();
				bool printed = false;
				foreach (LayoutPage page in pendingPages) {
					page.Validate(final);
					switch (page.State) {
					case ContentFit.Resolved:
						Host.Restore((int)page.Number, page);
						printed = true;
						PrintPage(page);
						break;
					case ContentFit.Unresolved:
						if (final) {
							throw new InvalidOperationException("Page must be resolved");
						}
						unresolved.Add(page);
						break;
					default:
						throw new InvalidOperationException("Invalid state of page after resolve.");
					}
				}
				if (printed) {
					pendingPages.Clear();
					pendingPages.AddRange(unresolved);
				}
			}
		}
		/// <exclude/>
		public void LayoutSection([Dalronia.CodeMarkers.Tracked] ContentBuilder builder) {
			// Pages are requested while the position reports overlap, and also while no page has
			// been recorded and none is open, which forces at least one page. pageCount counts
			// only distinct new pages, and it is the index passed to NextPage for choosing the
			// layout.
			Positions.CompositePosition position = builder.CreatePositions();
			int pageCount = 0;
			while (position.Overlaps(null) || (Blocks.Count == 0 && currentPage == null)) {
				LayoutPage page = NextPage(position, pageCount);
				bool isNew = page != currentPage;
				ApplyRegions(position, null, page);
				if (!page.IsOpen) {
					// Closed pages are recorded only during the pass that matches the mode. With
					// IsReflowing still true after the first pass, later passes record nothing and
					// only reuse pages.
					if (IsReflowing ? IsFirstPass : !IsFirstPass) {
						Blocks.Add(page);
					}
				}
				CompletePage(page);
				if (isNew) {
					pageCount++;
				}
			}
			// Gives pending pages a chance to resolve after each section; this flush is not final,
			// so unresolved pages stay pending.
			FlushPages(false);
		}
		/// <summary>
		/// An open page stays current for the next NextPage call. Once closed, the host numbers it
		/// (outside the first pass); then a resolved page prints, an unresolved page waits in
		/// pendingPages when there is no resolver and nothing is deferring, and every other
		/// unresolved or deferred page is released and deferred.
		/// </summary>
		private void CompletePage(LayoutPage page) {
			if (page.IsOpen) {
				currentPage = page;
				return;
			}
			currentPage = null;
			if (!IsFirstPass) {
				page.Number = Host.Open(page.DefaultValue, page);
			}
			if (isDeferring) {
				page.State = ContentFit.Deferred;
			}
			switch (page.State) {
			case ContentFit.Resolved:
				PrintPage(page);
				return;
			case ContentFit.Unresolved:
				if (!hasResolver && !isDeferring) {
					pendingPages.Add(page);
					return;
				}
				break;
			case ContentFit.Deferred:
				break;
			default:
				return;
			}
			page.Release();
			isDeferring = true;
			deferredPages.Add(page);
		}
		/// <exclude/>
		protected internal void PrintPage(LayoutPage page) {
			// CurrentPage is set while the page prints. A first pass processes the root at the
			// origin and releases the page without telling the host. Later passes process it only
			// when the host has a source, then close it under its number, reset it and release it.
			CurrentPage = page;
			if (IsFirstPass) {
				page.Root.Process(new Offset(0d, 0d), GridContext.Default);
				page.State = ContentFit.Printed;
				page.Release();
			} else {
				if (Host.Source != null) {
					page.Root.Process(new Offset(0d, 0d), GridContext.Default);
					page.State = ContentFit.Printed;
				}
				Host.Close((int)page.Number);
				page.Reset();
				page.Release();
			}
			CurrentPage = null;
		}
		/// <exclude/>
		public virtual bool IsWhiteSpace(ContentElement element) {
			// Default hooks that answer no: nothing is white space or collapsible, and no node has
			// text.
			return false;
		}
		/// <exclude/>
		public virtual bool IsCollapsible(ContentElement element, out bool collapse) {
			collapse = false;
			return false;
		}
		/// <exclude/>
		public virtual string GetNodeText(ContentElement element) {
			return null;
		}
		/// <exclude/>
		public void ApplyRegions([Dalronia.CodeMarkers.Tracked] Positions.CompositePosition position, [Dalronia.CodeMarkers.Untracked] Positions.CompositePosition previous, [Dalronia.CodeMarkers.Tracked] LayoutPage page) {
			// Regions are normalized before they are walked. The body forced-break check runs over
			// all regions before any region is filled, so nothing from the flow is placed on that
			// page.
			CurrentPage = page;
			page.Regions.Normalize();
			Positions.PositionInfo info, previousInfo;
			// A forced break pending on the body flow (a break to an even or odd page) takes the
			// whole page, left blank; the flag is cleared so the next page lays the flow out.
			foreach (TaggedRegion region in page.Regions.Entries) {
				if (region.Tag.Name == "body" && position.Children.TryGetValue(region.Tag, out info) && info.ForceBreak) {
					info.ForceBreak = false;
					page.State = ContentFit.Resolved;
					CurrentPage = null;
					return;
				}
			}
			// Regions without an entry in the position are left empty. A wrapping entry is cloned,
			// so what is laid out does not advance the shared position, and it is laid out without
			// a previous position.
			foreach (TaggedRegion region in page.Regions.Entries) {
				if (position.Children.TryGetValue(region.Tag, out info)) {
					previousInfo = null;
					if (previous != null) {
						previous.Children.TryGetValue(region.Tag, out previousInfo);
					}
					if (info.Wrap) {
						info = (Positions.PositionInfo)info.Clone();
						previousInfo = null;
					}
					ApplyRegion(region.Region, page.Root, position.builder, info, previousInfo, page);
				}
			}
			page.State = ContentFit.Resolved;
			CurrentPage = null;
		}
		/// <exclude/>
		protected void ResolveCurrentPage() {
			// Closes the open page; during the first pass it is also recorded in Blocks, and the
			// Contains check keeps it from being recorded twice.
			if (currentPage != null) {
				if (IsFirstPass && !Blocks.Contains(currentPage)) {
					Blocks.Add(currentPage);
				}
				currentPage.IsOpen = false;
				CompletePage(currentPage);
				currentPage = null;
			}
		}
		/// <exclude/>
		[Dalronia.CodeMarkers.Tracked]
		protected LayoutPage NextPage([Dalronia.CodeMarkers.Tracked] Positions.CompositePosition position, int index) {
			LayoutPage page;
			// A new page is taken when the builder is dirty or no page is open; otherwise the open
			// page is continued. Recorded pages from Blocks are reused before new ones are built,
			// and either way the page gets a fresh root.
			if (position.builder.IsDirty || currentPage == null) {
				ResolveCurrentPage();
				ContentRegions regions;
				if (pageIndex < Blocks.Count) {
					page = (LayoutPage)Blocks[pageIndex++];
					regions = page.Regions;
				} else {
					regions = GetPageLayout(index, pageIndex, false, position.IsLocked, position.builder);
					page = new LayoutPage(this, regions.StartOffsets.ToBounds(new Offset(0d, 0d), GridContext.Default), position.builder.publisherInfo[pageIndex++], regions);
				}
				page.Root = CreateContext(position.builder, regions);
				// pageIndex has already been advanced, so the root takes the entry after the
				// page's: starting from 0, the page gets publisherInfo[0] and its root gets
				// publisherInfo[1].
				page.Root.Position = position.builder.publisherInfo[pageIndex];
				// The root's content values are the regions measured relative to their start
				// offsets.
				page.Root.Extents.ContentValues = regions.SubtractOrigin(regions.StartOffsets);
			} else {
				page = currentPage;
			}
			return page;
		}
		/// <exclude/>
		protected ContentRegions GetPageLayout(int index, int number, bool isLast, bool isLocked, ContentBuilder builder) {
			// Picks the segment by index, then asks it for the region layout for that position,
			// page number, last-page flag and lock state.
			return builder.contentSegments[index, true][index, number, isLast, isLocked];
		}
		private void ApplyRegion([Dalronia.CodeMarkers.Tracked] FormatContent region, [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Layout.CellLayout root, ContentBuilder builder, [Dalronia.CodeMarkers.Tracked] Positions.PositionInfo info, [Dalronia.CodeMarkers.Untracked] Positions.PositionInfo previous, LayoutPage page) {
			// The LayoutState field holds the box only during this call. The first time a region
			// name is seen on a root, a box is created and each side's extent is set to the
			// transformed edge minus margin, inset and padding: an edge of 100 with 10, 2 and 5
			// gives 83. It is then registered so later calls reuse it.
			if (!root.PageElement.TryGetValue(region.Name, out LayoutState)) {
				LayoutState = CreateLayoutBox(root, region);
				LayoutContent content = region.Transform(root.Extents.Bounds);
				foreach (BorderSide side in BorderSides.All) {
					LayoutState.Extents[side] = content[side] - ((LengthMargin)LayoutState.Extents.MarginItems[side]).Length - LayoutState.Extents.GetInsets(side).Length - LayoutState.Extents.GetPadding(side).Length;
				}
				root.PageElement.Add(region.Name, LayoutState);
			} else if (LayoutState.RenderState.IsComplete || LayoutState.RenderState.IsSuspended) {
				return;
			}
			LayoutState.RenderState.Builder = builder;
			LayoutState.RenderState.Page = page;
			LayoutState.ArrangePositions(region, info, previous);
			LayoutState = null;
		}
		/// <exclude/>
		public Dalronia.Text.HyphenationDictionary Locales {
			get {
				return Document3.Locales;
			}
		}
		/// <exclude/>
		public virtual List<Dalronia.Formatting.Layout.CellLayout.SlotInfo> GetSpans(Dalronia.Formatting.Layout.CellLayout layout, Positions.PositionInfo position) {
			// By default a layout has a single slot, starting at 0 and extending as far as the
			// parent's bounds reach at the end of the layout's span.
			return new List<Dalronia.Formatting.Layout.CellLayout.SlotInfo>() { new Dalronia.Formatting.Layout.CellLayout.SlotInfo(0d, layout.Parent.Extents.Bounds.GetExtent(layout.Span.End)) };
		}
		/// <exclude/>
		public virtual Dalronia.Text.TextLayout CreateTextBuffer() {
			return new Dalronia.Text.TextLayout();
		}

		/// <summary>
		/// Names of the XML elements SaveAsXml writes, matching the literals it uses.
		/// </summary>
		private class ElementNames {
			public const string Document = "document";
			public const string SectionName = "section";
			public const string FlowName = "flow";
			public const string Container = "container";
			public const string GroupName = "group";
			public const string Image = "image";
			public const string ParagraphName = "paragraph";
			public const string SpaceName = "space";
			public const string TableName = "table";
			public const string SpanName = "span";
			public const string StaticContentName = "static-content";
			public const string Tab = "tab";
		}
	}
}
