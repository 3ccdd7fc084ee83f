/*
 * Builds a tree of content elements from an XML source, lays that tree out page by page for each
 * section, sends finished pages to the renderer, and can write the tree out as indented XML.
 * BuildTree walks the source recursively and asks Flags how to treat each node. MergeChildren then
 * trims closed children at block edges and groups runs of inline children. LayoutPages drives
 * LayoutSection over the sections. Each loop step takes a page from GetNextPage, fills its flows
 * through ResolveFlows and LayoutFlow, and passes it to QueuePage, which prints it, parks it as
 * pendingPage, or holds it for FlushPages. pageIndex, pendingPage, isStarted, deferredPages and
 * resolvingPages carry state between these calls, so the order of the calls matters.
 */
using System;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Formatting.Layout;
using Dalronia.Publisher;
using Dalronia.Text;
using Dalronia.IO;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.CodeMarkers;
using Dalronia.Xml;
using Dalronia.Xml.Collections;

namespace Dalronia.Formatting.Contents
{
	using Dimension = Dalronia.Formatting.Layout.Direction;
	using Measure = Dalronia.SideHelper;
	using CellOffset = Dalronia.Vector;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
	using Include = Dalronia.CodeMarkers.UntrackedAttribute;
	using HyphenationWork = Dalronia.Text.Unicode.HyphenationWork;
	using Resource = Dalronia.IO.DataSource;
	using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
	using PositionInfo = Dalronia.Formatting.Contents.Positions.Fo.PositionInfo;
	using AttributeSet = Dalronia.Xml.Collections.AttributeCollection2;
	/// <summary>
	/// The source of areas for formatting contents.
	/// </summary>
	internal abstract partial class ContentLayoutBase : Publisher.Layout.PageBuilder
	{
#region .Internal Classes.................................................................................................

		/// <summary>
		/// Element names that WriteDocument and WriteElement use when they serialise the content
		/// tree.
		/// </summary>
		private class Names
		{
			public const string Document = "document";
			public const string SectionTag = "section";
			public const string FlowTag = "flow";
			public const string Container = "container";
			public const string Group = "group";
			public const string Image = "image";
			public const string ParagraphTag = "paragraph";
			public const string SpaceTag = "space";
			public const string TableTag = "table";
			public const string SpanTag = "span";
			public const string StaticContentTag = "static-content";
			public const string Tab = "tab";
		}

#endregion

#region .Static Fields....................................................................................................

		private static int P;

#endregion

#region .Fields...........................................................................................................

		/// <summary>
		/// The constructor reads its page factory, and each page's item is opened, closed and
		/// restored through it by ItemId.
		/// </summary>
		[Buffer] 
		protected internal readonly Publisher.Rendering.IProcessingContext Renderer;

		protected BoundingBox Context;

		protected internal TextStyle.StyleBuilder textBuilder;

		protected internal TextStyle textSource;

		public Dalronia.TextData.SimpleFuzzy.SimpleBuilder Style;

		/// <summary>
		/// Index into Pages of the next page to reuse, and into the section's PageNumbers.
		/// GetNextPage advances it, LayoutSection steps it back once for a last-page template, and
		/// LayoutPages resets it to 0 after the preliminary pass.
		/// </summary>
		int pageIndex;

		/// <summary>
		/// QueuePage reads this. When it is false and no page has been released yet, unresolved
		/// pages wait in deferredPages instead of being released.
		/// </summary>
		protected readonly bool hasDestination;

		/// <summary>
		/// When set, LayoutPages runs an extra pass first. In that pass pages are not opened in the
		/// renderer, and PrintPage only processes and releases them.
		/// </summary>
		public bool IsPreliminary;

		/// <summary>
		/// LayoutPages sets this before the preliminary pass. LayoutSection combines it with
		/// IsPreliminary to decide which pass adds pages to Pages.
		/// </summary>
		public bool IsResolving;

		/// <summary>
		/// Once one page has been released for resolving, QueuePage marks every later page
		/// Deferred, so all of them follow it into resolvingPages in order.
		/// </summary>
		protected bool isStarted;

		/// <summary>
		/// A deferred page that GetNextPage hands back again instead of making a new one. This
		/// lasts until a section starts a new page or FinishPending queues it.
		/// </summary>
		protected FlowDirection2 pendingPage;

		/// <summary>
		/// LayoutPages passes this cursor to ResolvePage for each resolving page and then sets it
		/// to null.
		/// </summary>
		[Include]
		PositionCursor resumeCursor;

		public readonly Publisher.DocumentPublisher Options;

#endregion

#region .Layout State......................................................................................................

		internal bool needsResolve;

		internal Collections.BoundsMap<object> pendingObjects = new Collections.BoundsMap<object>();

		internal Collections.BoundsMap<bool> pendingFlags = new Collections.BoundsMap<bool>();

		internal int pendingCount;

		internal int resolveDepth;

		public Collections.BoundsMap<Justification> Items = new Collections.BoundsMap<Justification>();

		internal bool isDirty;

		public FlowDirection2 CurrentPage;

		internal Collections.BoundsMap<System.Collections.Generic.KeyValuePair<int, int>> spans = new Collections.BoundsMap<System.Collections.Generic.KeyValuePair<int, int>>();

		internal Collections.BoundsMap<bool> pendingStates = new Collections.BoundsMap<bool>();

		internal Collections.TagMap<string, FlowDirection2> pageMap = new Collections.TagMap<string, FlowDirection2>();

		internal Collections.TagMap<string, FlowDirection2> namedPages = new Collections.TagMap<string, FlowDirection2>();

		public Dalronia.Publisher.Configuration.DocumentConfiguration Configuration;

		protected Dalronia.Formatting.Layout.LayoutBox resolvedBox;

		/// <summary>
		/// The laid-out pages (the builder's Blocks) under the name the page loop gives them.
		/// </summary>
		public System.Collections.Generic.List<Publisher.Layout.PropertyBinding> Pages
		{
			get { return Blocks; }
		}

#endregion

#region .Abstract Members..................................................................................................

		/// <summary>
		/// Decides whether a flow is written as static-content, and whether CreatePosition marks
		/// its position static. ResolveFlows clones static positions, so each page starts them
		/// again.
		/// </summary>
		protected abstract bool IsStaticContent(Fo.ContentElement element);

		public abstract void Prepare();

		/// <summary>
		/// MergeChildren calls this on closed children at an edge of a block. Returning true drops
		/// the child. fromEnd is true while trailing children are trimmed.
		/// </summary>
		protected abstract bool TryAbsorb(Fo.ContentElement element, bool fromEnd);

		/// <summary>
		/// Must leave textBuilder ready, because CreateText uses it straight after this call.
		/// </summary>
		protected internal abstract void PrepareText();

#endregion

#region .Line Breaking.....................................................................................................

		internal HyphenationWork lineBreaker = new HyphenationWork();

#endregion

#region .Collections and Constructor.......................................................................................

		/// <summary>
		/// Sections in document order. LayoutPages lays them out and WriteDocument serialises them
		/// in this order.
		/// </summary>
		[Dalronia.CodeMarkers.Tracked]
		protected System.Collections.Generic.List<ContentGroups> sections = new System.Collections.Generic.List<ContentGroups>();

		/// <summary>
		/// Unresolved pages held while there is no destination. FlushPages resolves them again and
		/// prints those that become Resolved.
		/// </summary>
		protected readonly System.Collections.Generic.List<FlowDirection2> deferredPages = new System.Collections.Generic.List<FlowDirection2>();

		/// <summary>
		/// Pages released by QueuePage. LayoutPages passes each one to ResolvePage and then empties
		/// the list.
		/// </summary>
		protected readonly System.Collections.Generic.List<FlowDirection2> resolvingPages = new System.Collections.Generic.List<FlowDirection2>();

		/// <summary>
		/// hasDestination is fixed at construction from whether the document has a writer (its current page).
		/// </summary>
		protected ContentLayoutBase(Resource source, Publisher.Rendering.IProcessingContext Renderer, BoundingBox Context, Publisher.DocumentPublisher Options) : base(source)
		{
			this.Renderer = Renderer;
			this.Context = Context;
			this.Options = Options;

			hasDestination = (Renderer.Factory.CurrentPage != null);
			// The cast uses as, so Configuration is null when that setting holds some other type.
			Configuration = Renderer.Factory.Configuration[Dalronia.Configuration.PageSetting.Spacing] as Dalronia.Publisher.Configuration.DocumentConfiguration;
		}

#endregion

#region .Content Members...................................................................................................

		[Buffer]
		public abstract Dalronia.Formatting.Layout.LayoutBox LayoutBox(Fo.ContentElement node, Dalronia.Formatting.Layout.LayoutBox parentBox, ContextState state, ContentPosition position, Dalronia.Formatting.Layout.ContentKind kind);

		protected abstract Dalronia.Formatting.Layout.LayoutBox CreateBox(ContentGroups groups, ContentPage page);
		protected abstract Dalronia.Formatting.Layout.LayoutBox CreateBoxFor(Dalronia.Formatting.Layout.LayoutBox parent, ContentSource source);
		protected abstract void BuildTable(Fo.ContentElement element, Fo.TableContent table);

		protected internal virtual TextStyle CreateText(Fo.ContentElement node, TextStyle parentStyle)
		{
			// PrepareText runs first so textBuilder exists. The parent style is set as the
			// inherited style before the builder creates the new style.
			PrepareText();
			textBuilder.InheritedStyle = parentStyle;
			return textBuilder.Create();
		}

		protected internal virtual string GetSourceText(Fo.ContentElement source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			// The returned text is the source node's ToString, so a text element with no source
			// node throws here.
			return source.SourceNode.ToString();
		}

#endregion

#region .Public Methods....................................................................................................

		/// <summary>
		/// A root is an empty, closed Group with no source node and an empty child list, under the
		/// given parent.
		/// </summary>
		public virtual Fo.ContentElement CreateRoot(Fo.ContentElement parent)
		{
			return new Fo.ContentElement(null, this, parent, new System.Collections.Generic.List<Fo.ContentElement>(), Dalronia.Formatting.Layout.ContentKind.Group, ContentState.Closed);
		}

		[Buffer]
		protected internal virtual Fo.ContentElement CloneNode(Fo.ContentElement original)
		{
			return new Fo.ContentElement(original);
		}

		protected internal PositionInfo CreatePosition(Fo.ContentElement element, ContentGroups section)
		{
		    // Children3 is cast to List, so this works only for elements whose children are a
		    // plain list and not table content.
		    return new PositionInfo(element, section, (System.Collections.Generic.List<Fo.ContentElement>) element.Children3, IsStaticContent(element));
		}

		public virtual void BeginRender(Publisher.Rendering.PublishingContext document, Publisher.Collections.ShapeCollection styles)
		{
			OnBeginRender(document, styles);
		}

		protected virtual void OnBeginRender(Publisher.Rendering.PublishingContext document, Publisher.Collections.ShapeCollection styles)
		{
		}

		/// <summary>
		/// Default classification: every node becomes a closed Unknown element that is neither
		/// transparent nor a leaf, with inline children. Derived formatters override this.
		/// </summary>
		protected virtual void Flags(IXmlNode node, Fo.ContentElement parent, bool inline, out bool childInline, out ContentState state, out Dalronia.Formatting.Layout.ContentKind kind, out bool transparent, out bool isLeaf, out bool extraFlag)
		{
			childInline = true;
			state = ContentState.Closed;
			kind = Dalronia.Formatting.Layout.ContentKind.Unknown;
			transparent = false;
			isLeaf = false;
			extraFlag = false;
		}

		public virtual void BuildTree(IXmlNode source, Fo.ContentElement parent, System.Collections.Generic.List<Fo.ContentElement> target, bool inline)
		{
			bool childInline;
			ContentState state;
			Dalronia.Formatting.Layout.ContentKind kind;
			bool transparent, isLeaf, extraFlag;

			Flags(source, parent, inline, out childInline, out state, out kind, out transparent, out isLeaf, out extraFlag);
			// A transparent node adds no element of its own. Its children are built straight into
			// the parent's target list with the same inline flag, and a transparent leaf adds
			// nothing.
			if (transparent)
			{
				if (!isLeaf)
				{
					foreach (IXmlNode child in source.Children)
					{
						BuildTree(child, parent, target, inline);
					}
				}

				return;
			}

			Fo.TableContent table;
			Fo.ContentElement tableElement;

			// A Placeholder becomes a table element that BuildTable fills. It is added to target
			// only when the table has at least one entry, so an empty table is dropped.
			if (kind == Dalronia.Formatting.Layout.ContentKind.Placeholder)
			{
				table = new Fo.TableContent();
				tableElement = new Fo.ContentElement(source, this, parent, table, kind, state);
				BuildTable(tableElement, table);
				if (table.Count > 0)
				{
					target.Add(tableElement);
				}

				return;
			}

			Fo.ContentElement element;

			if (isLeaf)
			{
				// A leaf element has null children, which WriteElement and MergeChildren both test
				// for.
				element = new Fo.ContentElement(source, this, parent, null, kind, state);
				target.Add(element);
			}
			else
			{
				element = new Fo.ContentElement(source, this, parent, new System.Collections.Generic.List<Fo.ContentElement>(), kind, state);

				System.Collections.Generic.List<Fo.ContentElement> children;

				// Children are built into a separate list, not into the element's own list, so
				// that MergeChildren decides where each child ends up.
				children = new System.Collections.Generic.List<Fo.ContentElement>();

				for (int i = 0; i < source.Children.Count; i++)
				{
					BuildTree(source.Children[i], element, children, childInline);
				}

				// Hook that may edit the built children and the inline flag before they are
				// merged.
				OnResolveGroup(element, children, ref childInline);
				MergeChildren(target, element, children, childInline);
			}

			// A node attached to the element's state is built as its own subtree under the
			// element, not inline, and the first element built replaces that node.
			if (state.Node != null)
			{
				System.Collections.Generic.List<Fo.ContentElement> built = new System.Collections.Generic.List<Fo.ContentElement>();
				BuildTree(state.Node, element, built, false);
				state.Node = built[0];
			}
		}

		protected virtual void OnResolveGroup(Fo.ContentElement node, System.Collections.Generic.List<Fo.ContentElement> children, ref bool inline)
		{
		}

		/// <summary>
		/// Rebuilds an element from its source node under the same parent, in block context, and
		/// returns the first element built. An element without a source node is returned unchanged.
		/// </summary>
		public virtual Fo.ContentElement ResolveNode(Fo.ContentElement node)
		{
			System.Collections.Generic.List<Fo.ContentElement> built = new System.Collections.Generic.List<Fo.ContentElement>();

			if (node.SourceNode != null)
			{
				BuildTree(node.SourceNode, node.Parent3, built, false);
				return built[0];
			}

			return node;
		}

		protected void MergeChildren(System.Collections.Generic.List<Fo.ContentElement> target, Fo.ContentElement node, System.Collections.Generic.List<Fo.ContentElement> children, bool inline)
		{
			// A skipped node keeps all of its children as they are and is added once, with no
			// trimming or grouping.
			if (node.Style.IsSkipped)
			{
				foreach (Fo.ContentElement child in children)
				{
					node.Children3.Add(child);
				}

				target.Add(node);
				return;
			}

			// Two passes run here. The backward pass trims closed children at the end, and the
			// forward pass trims them at the start. Example in block context with TryAbsorb always
			// false and children [A closed, B open, C closed]: the backward pass keeps C, then B
			// sets trimEnd, then A is kept, giving reversed [C, B, A]. If TryAbsorb always
			// returned true, only B would survive.
			if (children.Count != 0)
			{
				System.Collections.Generic.List<Fo.ContentElement> reversed = new System.Collections.Generic.List<Fo.ContentElement>();
				// Trimming at the end starts only in block context. An open child turns trimming
				// back on for the closed children before it, even in inline content.
				bool trimEnd = !inline;
				for (int i = children.Count - 1; i > -1; i--)
				{
					if (children[i].Style.IsClosed)
					{
						if (trimEnd)
						{
							if (TryAbsorb(children[i], true))
							{
								continue;
							}

							trimEnd = false;
						}
					}
					else if (children[i].Style.IsOpen)
					{
						trimEnd = true;
					}

					reversed.Add(children[i]);
				}

				// children is cleared and then refilled in the original order by the forward pass.
				children.Clear();

				bool trimStart = !inline;

				for (int j = reversed.Count - 1; j > -1; j--)
				{
					if (reversed[j].Style.IsClosed)
					{
						if (trimStart)
						{
							if (TryAbsorb(reversed[j], false))
							{
								continue;
							}

							trimStart = false;
						}
					}
					else if (reversed[j].Style.IsOpen)
					{
						trimStart = true;
					}
					else
					{
						// A child that is neither closed nor open is marked handled, with flags
						// set from trimStart. If it has children, they are copied out and merged
						// recursively, and that call places the child into children in its place.
						reversed[j].Style = new ContentState(reversed[j].Style.Node, trimStart, !trimStart, false) { IsHandled = true };

						if (reversed[j].Children3 != null && reversed[j].Children3.Count > 0)
						{
							// The copy is needed because Children3 is cleared before the recursive
							// merge.
							System.Collections.Generic.List<Fo.ContentElement> nested =
								new System.Collections.Generic.List<Fo.ContentElement>(reversed[j].Children3);
							reversed[j].Children3.Clear();
							MergeChildren(children, reversed[j], nested, !trimStart);
							continue;
						}
					}

					children.Add(reversed[j]);
				}
			}

			// Inline context: runs of closed children go into groups, and every other child goes
			// into target between the groups. The first group is node itself; later groups are
			// copies of node. Example: [a closed, B open, c closed] gives node(a), B, copy(c).
			// With [B] alone the result is node (empty), then B, so node is always emitted once.
			if (inline)
			{
				System.Collections.Generic.List<Fo.ContentElement> pending = new System.Collections.Generic.List<Fo.ContentElement>();
				Fo.ContentElement last = null;
				Fo.ContentElement current = node;

				foreach (Fo.ContentElement child in children)
				{
					if (child.Style.IsClosed)
					{
						pending.Add(child);
					}
					else
					{
						FlushGroup(node, target, pending, ref last, ref current);
						target.Add(child);
					}
				}

				FlushGroup(node, target, pending, ref last, ref current);
			}
			else
			{
				// Block context: each run of closed children is wrapped in a new paragraph under
				// node, and other children are set directly under node. node is added to target
				// once.
				System.Collections.Generic.List<Fo.ContentElement> inlines = new System.Collections.Generic.List<Fo.ContentElement>();

				foreach (Fo.ContentElement child in children)
				{
					if (child.Style.IsClosed)
					{
						inlines.Add(child);
					}
					else
					{
						WrapInlines(node, inlines);
						child.SetParent(node);
					}
				}

				WrapInlines(node, inlines);
				target.Add(node);
			}
		}

		/// <summary>
		/// Does nothing for an empty run. Otherwise it makes an open Block2 paragraph holding a
		/// copy of the run, points each inline's Parent3 at it, and clears the list so the next run
		/// starts fresh.
		/// </summary>
		private void WrapInlines(Fo.ContentElement node, System.Collections.Generic.List<Fo.ContentElement> inlines)
		{
			if (inlines.Count > 0)
			{
				Fo.ContentElement paragraph = new Fo.ContentElement(null, this, node, new System.Collections.Generic.List<Fo.ContentElement>(inlines), Dalronia.Formatting.Layout.ContentKind.Block2,
					ContentState.Open);
				paragraph.SetParent(node);

				foreach (Fo.ContentElement inlineElement in inlines)
				{
					inlineElement.Parent3 = paragraph;
				}

				inlines.Clear();
			}
		}

		private void FlushGroup(Fo.ContentElement node, System.Collections.Generic.List<Fo.ContentElement> target, System.Collections.Generic.List<Fo.ContentElement> pending,
			ref Fo.ContentElement last, ref Fo.ContentElement current)
		{
			// Emits a group only when closed children are waiting or nothing has been emitted yet.
			// current starts as node, and after the first flush a new element copying node's
			// source, parent, kind and style is made.
			if (pending.Count != 0 || last == null)
			{
				current = current ?? new Fo.ContentElement(node.SourceNode, this, node.Parent3, new System.Collections.Generic.List<Fo.ContentElement>(),
					        node.Kind, node.Style);

				foreach (Fo.ContentElement child in pending)
				{
					child.SetParent(current);
				}

				pending.Clear();
				last = current;
				target.Add(current);
				current = null;
			}
		}

		/// <summary>
		/// Writes the whole tree as an indented XML file with three-space indentation. The using
		/// block closes the writer even when writing throws.
		/// </summary>
		public void SaveXml(string fileName, System.Text.Encoding encoding, string nameAttribute)
		{
			using (XmlTextWriter writer = new XmlTextWriter(fileName, encoding))
			{
				writer.Formatting = System.Xml.Formatting.Indented;
				writer.IndentChar = ' ';
				writer.Indentation = 3;

				writer.WriteStartDocument();
				WriteDocument(writer, nameAttribute);
				writer.WriteEndDocument();
			}
		}

		public void WriteDocument(XmlWriter writer, string nameAttribute)
		{
			// Writes a document element with one section element per section. Flows are written
			// only when the section element has children, each with its tag as flow-name.
			writer.WriteStartElement(Names.Document);

			foreach (ContentGroups section in sections)
			{
				writer.WriteStartElement(Names.SectionTag);
				WriteAttributes(section.Section, writer, nameAttribute, null);

				if (section.Section.Children3 != null)
				{
					foreach (System.Collections.Generic.KeyValuePair<Tag, Fo.ContentElement> flow in section.Flows)
					{
						WriteElement(flow.Value, writer, nameAttribute, IsStaticContent(flow.Value) ? Names.StaticContentTag : Names.FlowTag, flow.Key.ToString());
					}
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		void WriteAttributes(Fo.ContentElement node, XmlWriter writer, string nameAttribute, string flowName)
		{
			// flow-name is written only when it is given. The caller-chosen name attribute holds
			// the source element's local name for non-text elements.
			if (!String.IsNullOrEmpty(flowName))
			{
				writer.WriteAttributeString("flow-name", flowName);
			}

			if (node.SourceNode != null && node.Kind != Dalronia.Formatting.Layout.ContentKind.Text)
			{
				writer.WriteAttributeString(nameAttribute, node.SourceNode.Name.LocalName.ToString());
			}

			// area-layout holds the style text. It is written for every element except a text
			// element that has a source node.
			if (node.SourceNode == null || node.Kind != Dalronia.Formatting.Layout.ContentKind.Text)
			{
				writer.WriteAttributeString("area-layout", node.Style.ToString());
			}

			AttributeSet attributes = node.Attributes;
			if (attributes != null && node.Kind != Dalronia.Formatting.Layout.ContentKind.Text)
			{
				foreach (System.Collections.Generic.KeyValuePair<AttributeName, AttributeValue> attribute in attributes)
				{
					// Each attribute value comes from the key's GetValue for this node. Null
					// values are skipped, so an attribute can be left out of the output.
					AttributeValue value = attribute.Key.GetValue(node, attribute.Value);
					TextBuilder text = new TextBuilder();

					if (value != null)
					{
						value.ToString(text);
						writer.WriteAttributeString(attribute.Key.ToString(), text.ToString());
					}
				}
			}
		}

		void WriteElement(Fo.ContentElement node, XmlWriter writer, string nameAttribute, string elementName, string flowName)
		{
			// When no name is given, the name comes from the element's kind. Text is not in the
			// switch, so text elements get no wrapper and their text lands inside the parent
			// element.
			if (elementName == null)
			{
				switch (node.Kind)
				{
					case Dalronia.Formatting.Layout.ContentKind.Container:
						elementName = Names.Container;
						break;
					case Dalronia.Formatting.Layout.ContentKind.Group:
						elementName = Names.Group;
						break;
					case Dalronia.Formatting.Layout.ContentKind.Image:
						elementName = Names.Image;
						break;
					case Dalronia.Formatting.Layout.ContentKind.Block2:
						elementName = Names.ParagraphTag;
						break;
					case Dalronia.Formatting.Layout.ContentKind.LineBreak:
						elementName = Names.SpaceTag;
						break;
					case Dalronia.Formatting.Layout.ContentKind.Placeholder:
						elementName = Names.TableTag;
						break;
					case Dalronia.Formatting.Layout.ContentKind.Block:
						elementName = Names.SpanTag;
						break;
					case Dalronia.Formatting.Layout.ContentKind.Tab:
						elementName = Names.Tab;
						break;
					case Dalronia.Formatting.Layout.ContentKind.Unknown:
						elementName = "unknown";
						break;
				}
			}
			if (elementName != null)
			{
				writer.WriteStartElement(elementName);
			}

			// Only non-text elements get an id and attributes.
			if (node.Kind != Dalronia.Formatting.Layout.ContentKind.Text)
			{
				writer.WriteAttributeString("id", node.Id.ToString());
				WriteAttributes(node, writer, nameAttribute, flowName);
			}

			// A table writes its header, body and footer rows. A cell is written only at its
			// origin, where StartColumn equals the column and Column equals the row, so a cell
			// that spans several columns or rows appears once.
			if (node.Kind == Dalronia.Formatting.Layout.ContentKind.Placeholder)
			{
				Fo.TableContent table = node.Children3 as Fo.TableContent;
				if (table == null)
				{
					return;
				}

				for (int row = 0; row < table.HeaderRowCount; row++)
				{
					writer.WriteStartElement("table-row");
					writer.WriteAttributeString("row-type", "head");

					for (int column = 0; column < table.Columns; column++)
					{
						Fo.TableContent.TableCell cell = table.GetCell(row, column, ContentLayout.Header);

						if (cell.StartColumn == column && cell.Column == row)
						{
							WriteElement(table[row, column].Element, writer, nameAttribute, null, null);
						}
					}

					writer.WriteEndElement();
				}

				for (int row = 0; row < table.BodyRowCount; row++)
				{
					writer.WriteStartElement("table-row");
					writer.WriteAttributeString("row-type", "body");

					for (int column = 0; column < table.Columns; column++)
					{
						if (table[row, column] != null && table[row, column].StartColumn == column && table[row, column].Column == row)
						{
							WriteElement(table[row, column].Element, writer, nameAttribute, null, null);
						}
					}

					writer.WriteEndElement();
				}

				for (int row = 0; row < table.FooterRowCount; row++)
				{
					writer.WriteStartElement("table-row");
					writer.WriteAttributeString("row-type", "foot");

					for (int column = 0; column < table.Columns; column++)
					{
						Fo.TableContent.TableCell cell = table.GetCell(row, column, ContentLayout.Footer);

						if (cell.StartColumn == column && cell.Column == row)
						{
							WriteElement(table[row, column].Element, writer, nameAttribute, null, null);
						}
					}

					writer.WriteEndElement();
				}
			}

			// Ordinary children are then written recursively, and each child's name comes from its
			// kind.
			if (node.Children3 != null)
			{
				foreach (Fo.ContentElement child in node.Children3)
				{
					WriteElement(child, writer, nameAttribute, null, null);
				}
			}

			// A text element with a source writes its source text as the element value.
			if (node.SourceNode != null && node.Kind == Dalronia.Formatting.Layout.ContentKind.Text)
			{
				writer.WriteValue(GetSourceText(node));
			}

			if (elementName != null)
			{
				writer.WriteEndElement();
			}
		}

#endregion

#region .Layout Methods....................................................................................................

		public System.Collections.Generic.List<ContentGroups> Sections
		{
			get
			{
				return sections;
			}
		}

		/// <summary>
		/// When IsPreliminary is set, a first pass with IsResolving on lays out every section. Then
		/// IsPreliminary is cleared and pageIndex is reset, so the second pass reuses the pages
		/// already collected in Pages, starting from the first.
		/// </summary>
		public void LayoutPages()
		{
			if (IsPreliminary)
			{
				IsResolving = true;

				foreach (ContentGroups section in sections)
				{
					LayoutSection(section);
				}

				FinishPending();

				IsPreliminary = false;
				pageIndex = 0;
			}

			foreach (ContentGroups section in sections)
			{
				LayoutSection(section);
			}

			FinishPending();

			// Each page waiting in resolvingPages is resolved from resumeCursor, and then both are
			// cleared.
			while (resolvingPages.Count > 0)
			{
				PositionCursor cursor = resumeCursor;

				foreach (FlowDirection2 page in resolvingPages)
				{
					ResolvePage(page, cursor);
				}

				resumeCursor = null;
				resolvingPages.Clear();
			}

			// The final flush throws if any held page is still unresolved.
			FlushPages(true);
		}

		protected void ResolvePage(FlowDirection2 page, PositionCursor cursor)
		{
		}

		protected void FlushPages(bool final)
		{
			if (deferredPages.Count > 0)
			{
				System.Collections.Generic.List<FlowDirection2> remaining = new System.Collections.Generic.List<FlowDirection2>();
				bool printed = false;

				foreach (FlowDirection2 page in deferredPages)
				{
					// Resolved pages are restored in the renderer by ItemId and printed.
					// Unresolved pages are kept, except on the final flush, which throws. A
					// Printed or unknown state always throws.
					page.Resolve(final);

					switch (page.State)
					{
						case ContentFit.Resolved:
							Renderer.Restore((int) page.ItemId, page);
							printed = true;
							PrintPage(page);
							break;
						case ContentFit.Unresolved:
							if (final)
							{
								throw new InvalidOperationException("Page must be resolved");
							}
							remaining.Add(page);
							break;
						case ContentFit.Printed:
						default:
							throw new InvalidOperationException("Invalid state of page after resolve.");
					}
				}

				// The held list is rebuilt only when at least one page was printed.
				if (printed)
				{
					deferredPages.Clear();
					deferredPages.AddRange(remaining);
				}
			}
		}

		public void LayoutSection([Buffer] ContentGroups section)
		{
			PositionCursor cursor = section.GetCursor();
			int pageNumber = 0;
			OnBeginSection(section);
			FlowDirection2 lastPage = null;

			// Runs while the cursor has content. It also runs once for empty content when there
			// are no pages and no pending page, so at least one page is produced.
			while (cursor.HasMore(null) || (Pages.Count == 0 && pendingPage == null))
			{
				bool templateChanged = false;
				FlowDirection2 page = GetNextPage(cursor, pageNumber, out templateChanged, false);
				lastPage = page;

				bool forced;
				bool hasMore;
				// The cursor is saved before layout. If the content ends and the last-page
				// template differs, the page is laid out again from the same position using that
				// template.
				PositionCursor saved = (PositionCursor) cursor.Clone();
				hasMore = ResolveFlows(cursor, null, page, out forced);
				if (!cursor.HasMore(null))
				{
					if (templateChanged)
					{
						// The last-page template takes the index of the page it replaces.
						cursor = saved;
						pageIndex--;
						page = GetNextPage(cursor, pageNumber, out templateChanged, true);
						hasMore = ResolveFlows(cursor, null, page, out forced);
					}
				}

				// pageNumber advances only for a page that was not a forced break and is not the
				// pending page being handed back.
				bool advance = !forced && page != pendingPage;

				// The loop stops before this page is added or queued when no flow has more content
				// and the section's page masters report more.
				if (!hasMore && HasMorePages(cursor.Section))
				{
					break;
				}

				if (!page.IsDeferred)
				{
					// Cases: resolving and preliminary adds the page; resolving but no longer
					// preliminary does not, because the pages are already in Pages and are reused;
					// neither flag set adds the page; preliminary without resolving does not.
					// IndexOf stops duplicates.
					if (IsResolving ? IsPreliminary : !IsPreliminary)
					{
						if (Pages.IndexOf(page) == -1)
						{
							Pages.Add(page);
						}
					}
				}

				QueuePage(page);
				if (advance)
				{
					pageNumber++;
				}
			}

			// Padding runs only in the final pass, and only when the cursor element carries that
			// attribute.
			if (!IsPreliminary)
			{
				if (cursor.Element != null && cursor.Element.Attributes != null && cursor.Element.Attributes.Get(2246) != null)
				{
					PadPages(cursor.Element.Attributes.Get(2246), lastPage, pageNumber);
				}
			}

			FlushPages(false);
		}

		void PadPages(AttributeValue attribute, FlowDirection2 page, int pageNumber)
		{
			// Repeats the last page to pad the section. Types 1 and 2 add one page when pageNumber
			// is odd, and type 3 when it is even. Types 4 and 5 test the parity of Pages.Count
			// instead.
			switch (attribute.Type)
			{
				case 1:
				case 2:
					if (pageNumber % 2 == 1)
					{
						Pages.Add(page);
						QueuePage(page);
					}

					break;
				case 3:
					if (pageNumber % 2 == 0)
					{
						Pages.Add(page);
						QueuePage(page);
					}

					break;
				case 4:
					if (Pages.Count % 2 == 1)
					{
						Pages.Add(page);
						QueuePage(page);
					}

					break;
				case 5:
					if (Pages.Count % 2 == 0)
					{
						Pages.Add(page);
						QueuePage(page);
					}

					break;
			}

			int modulus = 0;
			// The modulus is Type minus 6, so only types 7 to 15 pass the test below. Example:
			// type 8 gives a modulus of 2, and at pageNumber 5 one page is added to reach 6. Types
			// 6 and lower give 0 or less and are skipped.
			int sectionModulus = attribute.Type - 7 + 1;
			modulus = sectionModulus;

			if (sectionModulus > 0 && modulus < 10)
			{
				for (; pageNumber % modulus != 0; pageNumber++)
				{
					Pages.Add(page);
					QueuePage(page);
				}
			}

			// The modulus is Type minus 16, so types 17 to 25 pad Pages.Count up to a multiple of
			// 1 to 9. For those types the section modulus above is 11 or more and is skipped.
			int totalModulus = attribute.Type - 17 + 1;
			modulus = totalModulus;

			if (totalModulus > 0 && modulus < 10)
			{
				while (Pages.Count % modulus != 0)
				{
					Pages.Add(page);
					QueuePage(page);
					pageNumber++;
				}
			}
		}

		protected virtual void OnBeginSection(ContentGroups section)
		{
		}

		protected virtual void QueuePage(FlowDirection2 page)
		{
			// A deferred page only becomes the pending page. It is not opened, printed or held.
			if (page.IsDeferred)
			{
				pendingPage = page;
				return;
			}

			pendingPage = null;

			if (!IsPreliminary)
			{
				// The renderer item is opened outside the preliminary pass only. Its ItemId is
				// used later by Close and Restore.
				page.ItemId = Renderer.Open(page.Value, page);
			}

			if (isStarted)
			{
				page.State = ContentFit.Deferred;
			}

			switch (page.State)
			{
				case ContentFit.Resolved:
					PrintPage(page);
					break;
				case ContentFit.Unresolved:
				case ContentFit.Deferred:
					// An unresolved page waits in deferredPages when there is no destination and
					// nothing has been released yet. Otherwise the page is released, isStarted is
					// set, and it joins resolvingPages. A page in any other state is left as is.
					if (page.State == ContentFit.Unresolved && !hasDestination && !isStarted)
					{
						deferredPages.Add(page);
						break;
					}

					page.Release();
					isStarted = true;
					resolvingPages.Add(page);
					break;
			}
		}

		/// <summary>
		/// CurrentPage points at the page only while it is printed. In the preliminary pass the box
		/// is processed at the origin, marked Printed and released without renderer calls.
		/// Otherwise the box is processed only when the renderer has a source, and the renderer
		/// item is always closed before the page is completed and released.
		/// </summary>
		protected internal void PrintPage(FlowDirection2 page)
		{
			CurrentPage = page;

			if (IsPreliminary)
			{
				page.Box.Process(new CellOffset(0, 0), Dimension.Default);
				page.State = ContentFit.Printed;
				page.Release();
			}
			else
			{
				if (Renderer.Source != null)
				{
					page.Box.Process(new CellOffset(0, 0), Dimension.Default);
					page.State = ContentFit.Printed;
				}

				Renderer.Close((int) page.ItemId);
				page.Complete();
				page.Release();
			}

			CurrentPage = null;
		}

		public virtual bool IsWhiteSpace(Fo.ContentElement element)
		{
			return false;
		}

		/// <summary>
		/// The base gives no answer: it returns false and reports the element as not empty.
		/// </summary>
		public virtual bool TryIsEmpty(Fo.ContentElement element, out bool isEmpty)
		{
			isEmpty = false;
			return false;
		}

		public virtual string GetDisplayName(Fo.ContentElement element)
		{
			return null;
		}

		public virtual TextLayoutBuilder CreateMetrics()
		{
			return new TextLayoutBuilder();
		}

		public virtual Dalronia.Xml.Styles.Style.ElementStyleBuilder CreateSchema()
		{
			return null;
		}

		public virtual string GetLabel(Fo.ContentElement element)
		{
			// The base label is always "A". Derived formatters supply real labels.
			return "A";
		}

		public virtual int GetLevel(Fo.ContentElement node)
		{
			return 0;
		}

		/// <summary>
		/// The base allows a break before any element and never after one.
		/// </summary>
		public virtual bool CanBreakBefore(Fo.ContentElement element)
		{
			return true;
		}

		public virtual bool CanBreakAfter(Fo.ContentElement element)
		{
			return false;
		}

		public virtual bool IsTransparent
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsSpecial(Fo.ContentElement node)
		{
			return false;
		}

		/// <summary>
		/// The side a cell's text is aligned to when it spills into its empty neighbours
		/// (LayoutBox's cell spill): 0 start, 1 centre, 2 end. A formatter whose tables let
		/// text spill tells it; the base aligns to the start.
		/// </summary>
		public virtual int GetTextAlign(Fo.ContentElement element)
		{
			return 0;
		}

		/// <summary>
		/// True when a cell's content is clipped at the cell: it neither needs nor takes spill room.
		/// </summary>
		public virtual bool IsClipped(Fo.ContentElement element)
		{
			return false;
		}

		/// <summary>
		/// True when a cell's content stays in the cell: it widens by its need but draws no spill extent.
		/// </summary>
		public virtual bool IsContained(Fo.ContentElement element)
		{
			return false;
		}

		public bool ResolveFlows([Buffer] PositionCursor cursor, [Include] PositionCursor previous, [Buffer] FlowDirection2 page, out bool forced)
		{
			// CurrentPage is set for the duration of layout and cleared before every return. The
			// template is reset so its markers start over for this page.
			CurrentPage = page;

			page.Template.Reset();

			bool found = false;
			bool hasMore = false;
			forced = false;

			// A forced break on the body flow consumes the flag and marks the page resolved
			// without laying anything out. It returns true with forced set, so LayoutSection does
			// not advance pageNumber.
			foreach (FlowMarker marker in page.Template.Markers)
			{
				PositionInfo position;
				if (marker.FlowTag.Name == "body" && cursor.Positions.TryGetValue(marker.FlowTag, out position) && position.ForcePageBreak)
				{
					forced = true;
					position.ForcePageBreak = false;
					page.State = ContentFit.Resolved;
					CurrentPage = null;
					return true;
				}
			}

			// Each template flow that has a position in the cursor is laid out. The matching
			// position from previous, when there is one, bounds where the layout stops.
			foreach (FlowMarker flow in page.Template.Markers)
			{
				PositionInfo start;
				if (cursor.Positions.TryGetValue(flow.FlowTag, out start))
				{
					found = true;
					PositionInfo end = null;

					if (previous != null)
					{
						previous.Positions.TryGetValue(flow.FlowTag, out end);
					}

					// A static position is cloned, so the cursor's copy is not advanced, and it
					// has no end bound. Only non-static flows with remaining content set hasMore.
					if (start.IsStatic)
					{
						start = (PositionInfo) start.Clone();
						end = null;
					}
					else if (start.HasMore(null))
					{
						hasMore = true;
					}

					LayoutFlow(flow.Region, page.Box, cursor.Section, start, end, page);
				}
			}

			// Throws when none of the template's flows had a position in the cursor.
			if (!found)
			{
				throw new InvalidOperationException("Invalid file: no flow associations.");
			}

			page.State = ContentFit.Resolved;
			CurrentPage = null;

			return hasMore;
		}

		protected void FinishPending()
		{
			if (pendingPage != null)
			{
				// In the preliminary pass the parked page is added to Pages if it is not there
				// yet. IsDeferred is cleared so QueuePage handles the page instead of parking it
				// again.
				if (IsPreliminary)
				{
					if (!Pages.Contains(pendingPage))
					{
						Pages.Add(pendingPage);
					}
				}

				pendingPage.IsDeferred = false;
				QueuePage(pendingPage);
				pendingPage = null;
			}
		}

		[Buffer]protected FlowDirection2 GetNextPage([Buffer] PositionCursor cursor, int pageNumber, out bool templateChanged, bool isLast)
		{
			templateChanged = false;
			FlowDirection2 page;

			// The pending page is handed back unless the section starts a new page. Otherwise any
			// pending page is queued first, and then a page is reused from Pages or a new one is
			// made.
			if (cursor.Section.StartsNewPage || pendingPage == null)
			{
				FinishPending();

				ContentPage template, lastTemplate;

				// Пробуем повторно использовать страницы размещения.
				if (pageIndex < Pages.Count)
				{
					page = (FlowDirection2) Pages[pageIndex++];
					template = page.Template;
				}
				else
				{
					// Создаем новую целевую страницу.
					template = GetResolvedPage(pageNumber, pageIndex, isLast, cursor.IsBlank, cursor.Section);

					// Templates are compared for "this is the last page" against "it is not". When
					// they differ and the content ends on this page, LayoutSection steps pageIndex
					// back so the second GetNextPage call receives the same index.
					if (!isLast)
					{
						lastTemplate = GetResolvedPage(pageNumber, pageIndex, true, cursor.IsBlank, cursor.Section);
						templateChanged = template != lastTemplate;
					}

					// A new page takes its number from PageNumbers at the current index, and
					// pageIndex and the section's page counter both advance.
					page = new FlowDirection2(this, template.Region.ToBounds(new CellOffset(0, 0), Dimension.Default),
						cursor.Section.PageNumbers[pageIndex++], template, cursor.Section.PageCounter++);
				}

				// A fresh box is made for every page returned here, including a reused one, and
				// its content offsets come from the template region.
				page.Box = CreateBox(cursor.Section, template);
				page.Box.ItemNumber = cursor.Section.PageNumbers[pageIndex];
				page.Box.Offsets.ContentBox = template.GetOffsets(template.Region);
			}
			else page = pendingPage;

			return page;
		}

		protected ContentPage GetResolvedPage(int pageNumber, int pageIndex, bool isLast, bool isBlank, ContentGroups section)
		{
		    // The section's PageMasters pick a master by pageNumber, and that master picks the
		    // template by number, index, last-page flag and blank flag.
		    return section.PageMasters[pageNumber, true][pageNumber, pageIndex, isLast, isBlank];
		}

		protected int GetPageCount(int pageNumber, int pageIndex, bool isLast, bool isBlank, ContentGroups section)
		{
			return section.PageMasters.GetCount(pageNumber, true);
		}

		protected bool HasMorePages(ContentGroups section)
		{
			return section.PageMasters.HasMore;
		}

		/// <summary>
		/// One box per region name is made per page and stored in PageView. A box that already
		/// exists is laid out again only when its owner is neither finished nor busy.
		/// </summary>
		protected virtual void LayoutFlow([Buffer] ContentSource region, [Buffer] LayoutBox page, ContentGroups section, [Buffer] PositionInfo start, 
			[Include] PositionInfo end, FlowDirection2 owner)
		{
			if (!page.PageView.TryGetValue(region.Name, out resolvedBox))
			{
				resolvedBox = CreateBoxFor(page, region);

				EdgeValues edges = region.GetEdges(page.Offsets.ContentBox);

				foreach (Side side in Measure.All)
				{
					// Each side's offset is the region edge minus margin, border and padding, so
					// the content sits inside the edge. Example: edge 20, margin 5, border 1,
					// padding 4 gives 10. Margins must be LengthMargin, or the cast throws.
					resolvedBox.Offsets[side] = edges[side] - ((LengthMargin)resolvedBox.Offsets.Margins[side]).Length - resolvedBox.Offsets.GetBorder(side).Length -
					                 resolvedBox.Offsets.GetPadding(side).Length;
				}

				page.PageView.Add(region.Name, resolvedBox);
			}
			else if (resolvedBox.RenderContextOwner.IsFinished || resolvedBox.RenderContextOwner.IsBusy) return;

			resolvedBox.RenderContextOwner.Section = section;
			resolvedBox.RenderContextOwner.Page = owner;

			resolvedBox.Layout(region, start, end);

			// The field is cleared so the next call looks the box up again.
			resolvedBox = null;
		}

		public Dalronia.Text.HyphenationDictionary TextResources
		{
			get
			{
				return Options.Locales;
			}
		}

		public virtual System.Collections.Generic.List<LayoutBox.Column> GetLineBreaks(LayoutBox box, PositionInfo position)
		{
			// The base gives one column that starts at 0 and spans the parent's content extent at
			// the box's end edge.
			return new System.Collections.Generic.List<LayoutBox.Column> { new LayoutBox.Column(0, box.Parent.Offsets.ContentBox.GetExtent(box.Edges.End)) };
		}

#endregion
	}
}
