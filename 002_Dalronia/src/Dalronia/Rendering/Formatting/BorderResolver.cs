/*
 * Classifies each XML format node met during content collection, telling the base renderer whether
 * it becomes a leaf, whether it is block or inline, what content kind it gets, whether it is
 * skipped and whether its children are visited. Flags does this with one switch on the node's
 * local-name id. Some cases also change the tree or shared state as they go: they copy property
 * elements into the parent's Properties, append text nodes, wrap a node in a new group element,
 * register fields with ActiveFields, or load and format embedded objects into elementObjects.
 * ActiveFields builds its field collection lazily, and the private helpers at the end back
 * individual Flags cases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Fields;
using Dalronia.Formatting.Layout;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Documents;
using Dalronia.Publisher.n2259;
using Dalronia.Rendering.Formatting.n647C;
using Dalronia.Styling;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Stream = System.IO.Stream;

namespace Dalronia.Rendering.Formatting
{
	internal partial class BorderResolver : FormattedContentRenderer
	{
		private readonly List<ContentNode> contentList = new List<ContentNode>();
		private readonly Hashtable SourceMap = new Hashtable();
		private readonly NameTable Names = new NameTable(7, true) { IgnoreCase = true };

		internal PaginationEngine Markers;
		public Dictionary<int, StyleInfo> StyleMap = new Dictionary<int, StyleInfo>();
		internal StyleSheetLoader Columns;
		internal ContentParser Layout;
		private FieldCollection fields;
		/// <summary>
		/// Passed to every ShapeConverter that Flags creates, so all conversions in one renderer
		/// work on this one state object.
		/// </summary>
		internal ConversionState Context = new ConversionState();

		/// <summary>
		/// Handed to each ShapeConverter through EmbeddedStreams and exposed again by Streams, so
		/// both share this one dictionary instance.
		/// </summary>
		private Dictionary<string, Stream> embeddedStreams = new Dictionary<string, Stream>();

		private int autoNumber;

		private XmlNode pageNumberNode;

		private Dictionary<string, XmlNode> importedNodes = new Dictionary<string, XmlNode>();

		private Dictionary<int, string> bookmarkIds = new Dictionary<int, string>();
		private Dictionary<int, string> ElementNames = new Dictionary<int, string>();
		private FormatElement currentElement;

		private Dictionary<string, List<ContentNode>> ContentsByName = new Dictionary<string, List<ContentNode>>();

		private List<int> Numbers = new List<int>();
		private List<ContentNode> RootContents = new List<ContentNode>();
		private Dictionary<ContentNode, string> annotationMap = new Dictionary<ContentNode, string>();

		private readonly ColorValue borderColor = new ColorValue(ColorPalette.Instance, new double[3]);

		/// <summary>
		/// Both constructors only forward to the base renderer; every field of this class is set by
		/// its own declaration.
		/// </summary>
		public BorderResolver(InputFile input, PublishContext2 context, IPublisherCanvas canvas, n60E9.ContentItem root, ExportOptions options)
			: base(input, context, canvas, root, options)
		{
		}


		public BorderResolver(InputFile input, PublishContext2 context, IPublisherCanvas canvas, ExportOptions options, PackageContext packageContext) : base(input, context, canvas, options, packageContext)
		{
		}

		/// <summary>
		/// Creates the field collection on first read, then returns that same instance on every
		/// later read.
		/// </summary>
		internal FieldCollection ActiveFields
		{
			get
			{
				if (fields == null)
				{
					fields = new FieldCollection(documentContext, pageConfiguration, this);
					DateTime dateTime;
					// The fixed date is read from the session's date-settings section; when it is
					// empty or DateTime.TryParse rejects it under the current culture, the clock's
					// current time is used instead.
					string text = ((Dalronia.Publisher.Configuration.DateSettings)base.canvas.Session.Settings[Dalronia.Configuration.SectionKeys.DateSettings]).FixedDate;
					if (string.IsNullOrEmpty(text) || !DateTime.TryParse(text, out dateTime))
					{
						dateTime = DateTime.Now;
					}
					// fields is already assigned at this point, so reading ActiveFields here
					// returns the new collection instead of starting again.
					ActiveFields.CurrentDate = dateTime;
				}
				return fields;
			}
		}

		/// <summary>
		/// Gives access to the same dictionary object that the 3673 case of Flags passes to
		/// ShapeConverter.
		/// </summary>
		protected Dictionary<string, Stream> Streams { get { return embeddedStreams; } }

		public Dictionary<string, string> Headers { get { return this.nameValues; } }

		/// <summary>
		/// Returns true only for ids 1784 and 1918; id 428 and all other ids give false. Flags
		/// skips these same two ids, and a great-grandparent with either key turns off text
		/// wrapping for image-like nodes.
		/// </summary>
		protected override bool IsMarker(ContentNode content)
		{
			switch (content.Node.Name.LocalName.Id)
			{
				case 428:
					return false;
				case 1784:
				case 1918:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Every case sets all five of the remaining out values; isFloating is set to false once
		/// before the switch and no case changes it.
		/// </summary>
		protected override void Flags(XmlNode node, ContentNode container, bool allowBlock, out bool isLeaf, out ContentState state, out ContentKind kind, out bool skip, out bool descend, out bool isFloating)
		{
			isFloating = false;
			switch (node.Name.LocalName.Id)
			{
				case 1:
				case 3928:
				case 4195:
				{
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.Text;
					skip = false;
					descend = true;
				}
					break;
				// The field reference is expanded before classification. The node itself is then
				// skipped and its children are not visited.
				case 124:
				{
					ExpandFieldReference(node);
					state = ContentState.Inline;
					isLeaf = false;
					descend = false;
					skip = true;
					kind = ContentKind.Group;
				}
					break;
				case 1784:
				case 1918:
				{
					state = ContentState.Block;
					isLeaf = false;
					descend = false;
					skip = true;
					kind = ContentKind.None;
				}
					break;
				case 3038:
				{
					// The paragraph base style is applied before the branch is chosen, so it is in
					// place on every path below, including the wrapped one.
					if (Columns.TypedStyles.ContainsKey(StyleType.Paragraph))
					{
						((FormatElement)node).Properties.BaseStyle = Columns.TypedStyles[StyleType.Paragraph];
					}

					// When the container's parent still points at this node, the node becomes an
					// inline paragraph leaf. That reference is then cleared, so a later visit
					// cannot match this branch again.
					if (container.Parent != null && container.Parent.Node == node)
					{
						isLeaf = true;
						descend = false;
						kind = ContentKind.Paragraph;
						state = ContentState.Inline;
						skip = false;
						container.Parent.Node = null;
					}
					else if (NeedsGroupWrapper(node))
					{
						isLeaf = false;
						kind = ContentKind.Group;
						descend = true;
						skip = false;
						// The paragraph is made the child of a new group element, and the group
						// state is built around that wrapper rather than around the paragraph.
						FormatElement wrapper = new FormatElement(DocumentContext.GroupName, null, node.OwnerDocument);
						wrapper.ChildNodes.Add(node);
						state = new ContentState(wrapper, true, false, false);
					}
					else
					{
						isLeaf = true;
						skip = false;
						descend = false;
						kind = ContentKind.Paragraph;
						state = ContentState.Inline;
					}
				}
					break;
				case 3354:
				{
					// The |= keeps hasFields true once any registration has returned true.
					hasFields |= ActiveFields.Register(node);
					skip = false;
					state = ContentState.Block;
					isLeaf = true;
					kind = ContentKind.Group;
					descend = false;
				}
					break;
				case 3318:
				case 4210:
				{
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.Tab;
					skip = false;
					descend = false;
					// Property values are copied from the enclosing paragraph before the
					// one-character text child is added, so the tab has visible text that carries
					// that formatting.
					InheritParentFormatting(node);
					node.ChildNodes.Add(new TextNode(DocumentContext.TextName, node, node.OwnerDocument, new string('·', 1), n627A.FontSlot.Default));
				}
					break;
				case 3567:
				case 4603:
				{
					skip = true;
					descend = false;
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.None;
					// Run properties are read into the parent element's Properties, then the
					// back-reference and Update are applied. The same three steps recur in the
					// 3224, 4279, 4300 and 4446 cases; each one casts node.Parent to
					// FormatElement.
					Columns.ReadRunProperties(node, ((FormatElement)node.Parent).Properties);
					((FormatElement)node.Parent).Properties.Element = (FormatElement)node.Parent;
					((FormatElement)node.Parent).Properties.Update();
				}
					break;
				case 1454:
				case 1455:
				{
					skip = false;
					descend = true;
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.Text;
				}
					break;
				case 1452:
				{
					skip = false;
					descend = false;
					isLeaf = false;
					state = ContentState.Inline;
					kind = ContentKind.Group;
				}
					break;
				case 3224:
				{
					skip = true;
					descend = false;
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.None;
					Columns.ReadParagraphProperties(node, container, ((FormatElement)node.Parent).Properties);
					((FormatElement)node.Parent).Properties.Element = (FormatElement)node.Parent;
					((FormatElement)node.Parent).Properties.Update();
				}
					break;
				case -8349:
				case 2270:
				case 3163:
				case 3295:
				case 3316:
				case 4271:
				{
					skip = true;
					descend = false;
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.None;
				}
					break;
				case 1000:
				case 1859:
				case 2073:
				case 2356:
				case 3025:
				case 3214:
				case 3401:
				case 3544:
				case 3736:
				{
					// When the container already points at this node, it becomes an inline image
					// and the reference is cleared, so the next visit goes through the checks
					// below.
					if (container.Node == node)
					{
						isLeaf = false;
						descend = true;
						kind = ContentKind.Image;
						state = ContentState.Inline;
						skip = false;
						container.Node = null;
						break;
					}

					bool hidden = false;
					// Only id 3401 reaches the width test. A width attribute of type 2 that
					// resolves to length 0 hides the node. So does the presence of attribute
					// 520095703, but that is checked only inside the same type-2 branch.
					if (node.Name.LocalName.Id != 2899 && node.Name.LocalName.Id == 3401)
					{
						NodeAttribute widthAttribute = node.Attributes[520095695];
						if (widthAttribute != null && widthAttribute.Type == 2)
						{
							NodeAttribute width = publishContext.Styles.Units.ResolveWidth(node);
							if (((LengthAttribute)width).GetLength(LengthUnit.None, null, null) == 0d)
							{
								hidden = true;
							}
							if (node.Attributes[520095703] != null)
							{
								hidden = true;
							}
						}
					}

					// The object is loaded at most once per node, with elementObjects as the
					// cache. Only the first page's text boxes are processed: each FormatElement
					// content is collected, formatted, styled and then replaces the box's content
					// as a ContentNode.
					if (!hidden && !elementObjects.ContainsKey(node))
					{
						RenderOptions rendered = canvas.Session.Resources.LoadObject(node, node.OwnerDocument.BaseUri, canvas.Log, null, this);
						elementObjects.Add(node, rendered);
						foreach (TextBox textBox in rendered.Pages[0].TextBoxes)
						{
							FormatElement boxElement = textBox.Content as FormatElement;
							if (boxElement != null)
							{
								ContentNode boxContent = new ContentNode(boxElement, this, container, new List<ContentNode>(), ContentKind.Container, ContentState.Inline);
								List<ContentNode> children = new List<ContentNode>();
								CollectContents(boxElement, boxContent, children, false);
								foreach (ContentNode child in children)
								{
									FormatNode(child, false);
									boxContent.Children.Add(child);
								}
								ApplyStyleRecursive(boxContent);
								textBox.Content = boxContent;
							}
						}
					}

					bool wrap = false;
					FormatElement shape = ((FormatElement)node).SelectSingleNode(new int[] { 553652856 });
					if (shape != null && shape.Attributes[4472] != null)
					{
						// Wrap type 1, 3 or 4 turns wrapping on. For example, type 4 gives wrap =
						// true, unless the great-grandparent check below clears it.
						int wrapType = shape.Attributes[4472].Type;
						if (wrapType == 1 || wrapType == 4 || wrapType == 3)
						{
							wrap = true;
						}
					}
					// A great-grandparent keyed 1784 or 1918, the ids IsMarker reports, always
					// forces block-image handling whatever the wrap type is.
					if (node.Parent.Parent.Parent.Name.Key == 1784 || node.Parent.Parent.Parent.Name.Key == 1918)
					{
						wrap = false;
					}

					if (wrap)
					{
						isLeaf = false;
						kind = ContentKind.Group;
						descend = true;
						skip = false;
						// A wrapping object becomes a group whose state is built from the node
						// itself, with the fourth flag set; otherwise it becomes a block image.
						state = new ContentState(node, false, false, true);
					}
					else
					{
						isLeaf = false;
						skip = false;
						descend = true;
						kind = ContentKind.Image;
						state = ContentState.Block;
					}
				}
					break;
				case 3705:
				{
					isLeaf = false;
					skip = false;
					descend = true;
					kind = ContentKind.Group;
					state = ContentState.Inline;
				}
					break;
				case 1353:
				{
					if (container.Node == node)
					{
						isLeaf = false;
						descend = true;
						kind = ContentKind.Image;
						state = ContentState.Inline;
						skip = false;
						container.Node = null;
						break;
					}

					// Same pattern as the case above, but wrapping is decided by the child keys of
					// the selected shape element: any child keyed 4736, 4739, 4740 or 4741 turns
					// it on.
					bool wrap = false;
					FormatElement shape = ((FormatElement)node).SelectSingleNode(new int[] { 268435596 });
					if (shape != null)
					{
						foreach (FormatElement child in shape.ChildNodes)
						{
							switch (child.Name.Key)
							{
								case 4736:
								case 4739:
								case 4740:
								case 4741:
									wrap = true;
									break;
							}
						}
					}
					if (node.Parent.Parent.Parent.Name.Key == 1784 || node.Parent.Parent.Parent.Name.Key == 1918)
					{
						wrap = false;
					}

					if (wrap)
					{
						isLeaf = false;
						kind = ContentKind.Group;
						descend = true;
						skip = false;
						state = new ContentState(node, false, false, true);
					}
					else
					{
						isLeaf = false;
						skip = false;
						descend = true;
						kind = ContentKind.Image;
						state = ContentState.Block;
					}
				}
					break;
				case 528:
				{
					skip = false;
					descend = true;
					isLeaf = true;
					// A missing attribute 486543736, or one of type 2, gives block text. Any other
					// type gives an inline group.
					if (node.Attributes[486543736] == null ||
						node.Attributes[486543736].Type == 2)
					{
						state = ContentState.Block;
						kind = ContentKind.Text;
					}
					else
					{
						state = ContentState.Inline;
						kind = ContentKind.Group;
						// While clipped, and only where CanAddPlaceholder allows it, an empty text
						// node marked with the hidden key is appended to the parent.
						if (isClipped && this.CanAddPlaceholder(node))
						{
							TextNode placeholder = new TextNode(DocumentContext.TextName,
								node.Parent, node.OwnerDocument, "", n627A.FontSlot.Default);
							placeholder.Attributes[documentContext.HiddenKey] = new NumberAttribute(1.0d);
							node.Parent.ChildNodes.Add(placeholder);
						}
					}
				}
					break;
				case 3685:
				{
					skip = false;
					descend = true;
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.None;
				}
					break;
				case 1650:
				{
					// The result of sequence registration is folded into hasFields. The node is
					// skipped, but it is still recorded with kind Text.
					hasFields |= ActiveFields.RegisterSequence(node);
					skip = true;
					descend = false;
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.Text;
				}
					break;
				case 3673:
				{
					// Each node gets its own converter, which shares this renderer's Context and
					// embeddedStreams; the node itself is skipped afterwards.
					new ShapeConverter(Context, DocumentContext) { EmbeddedStreams = embeddedStreams }.Convert(node);
					skip = true;
					descend = false;
					isLeaf = false;
					state = ContentState.Inline;
					kind = ContentKind.Container;
				}
					break;
				case 1970:
				case 3674:
				case 4461:
				{
					skip = true;
					descend = false;
					isLeaf = false;
					state = ContentState.Inline;
					kind = ContentKind.Container;
				}
					break;
				case 2902:
				{
					skip = true;
					descend = false;
					isLeaf = false;
					state = ContentState.Inline;
					kind = ContentKind.Group;
				}
					break;
				case 2150:
				{
					// Skipped but still descended, so its children are classified even though this
					// node yields no content.
					skip = true;
					hasFields |= ActiveFields.Register(node);
					descend = true;
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.None;
				}
					break;
				case 1646:
				{
					skip = true;
					hasFields |= ActiveFields.Register(node);
					descend = false;
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.None;
				}
					break;
				case 1566:
				case 1648:
				{
					skip = true;
					ActiveFields.Register(node);
					descend = true;
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.None;
				}
					break;
				case 2025:
				{
					skip = false;
					descend = false;
					// With allowBlock this is a block leaf; without it, an inline non-leaf. The
					// same switch appears in the 3910, 441/443 and 164/2854 cases.
					isLeaf = allowBlock;
					state = allowBlock ? ContentState.Block : ContentState.Inline;
					kind = ContentKind.Group;
				}
					break;
				case 3676:
				case 3745:
				{
					skip = true;
					descend = true;
					isLeaf = false;
					state = ContentState.Inline;
					kind = ContentKind.Container;
				}
					break;
				case 387:
				case 952:
				{
					skip = true;
					descend = true;
					isLeaf = false;
					state = ContentState.Block;
					kind = ContentKind.None;
				}
					break;
				case 3910:
				{
					skip = true;
					descend = false;
					isLeaf = allowBlock;
					state = allowBlock ? ContentState.Block : ContentState.Inline;
					kind = ContentKind.None;
				}
					break;
				case 441:
				case 443:
				{
					skip = false;
					descend = true;
					isLeaf = allowBlock;
					state = allowBlock ? ContentState.Block : ContentState.Inline;
					kind = ContentKind.Group;
				}
					break;
				case 2899:
				{
					skip = false;
					descend = true;
					isLeaf = false;
					state = ContentState.Block;
					kind = ContentKind.Image;
				}
					break;
				case 164:
				case 2854:
				{
					skip = true;
					descend = false;
					isLeaf = allowBlock;
					state = allowBlock ? ContentState.Block : ContentState.Inline;
					kind = ContentKind.Group;
				}
					break;
				case 4207:
				{
					// When a TOC field has been registered, each direct text child is tagged with
					// "TOC" before the skip test below, so tagged children count as content there.
					if (ActiveFields.Contains("TOC"))
					{
						foreach (FormatElement child in node.ChildNodes)
						{
							TextNode text = child as TextNode;
							if (text != null)
							{
								text.Tags.Add("TOC");
							}
						}
					}
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.Text;
					skip = false;
					descend = true;

					// A hidden attribute of any type other than 1 ends classification here,
					// keeping the node as an unskipped block text leaf.
					if(((FormatElement)node).GetHiddenAttribute() != null && ((FormatElement)node).GetHiddenAttribute().Type != 1)
					{
						break;
					}

					// The empty-content test runs only for nodes inside a group container that
					// lack the document hidden key.
					if(container.Kind != ContentKind.Group || node.Attributes[DocumentContext.HiddenKey] != null)
					{
						break;
					}

					// The node is skipped unless some text child has text left after trimming
					// spaces and tabs, or carries at least one tag. For example, children holding
					// only " \t" and no tags give skip = true; the same children tagged "TOC"
					// above give skip = false.
					skip = true;
					foreach (FormatElement child in node.ChildNodes)
					{
						TextNode text = child as TextNode;
						if (text != null)
						{
							if (text.Text.Trim(new char[] { ' ', '\t' }).Length != 0 || (text.Tags != null && text.Tags.Count > 0))
							{
								skip = false;
								break;
							}
						}
					}
				}
					break;
				case 4279:
				{
					skip = true;
					descend = false;
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.None;
					Columns.ReadStyleProperties(((FormatElement)node.Parent).Properties, node, false);
					((FormatElement)node.Parent).Properties.Element = (FormatElement)node.Parent;
					((FormatElement)node.Parent).Properties.Update();
				}
					break;
				case 4300:
				{
					Columns.ReadSpacingProperties(node, ((FormatElement)node.Parent).Properties);
					((FormatElement)node.Parent).Properties.Element = (FormatElement)node.Parent;
					((FormatElement)node.Parent).Properties.Update();
					skip = true;
					descend = false;
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.None;
				}
					break;
				case 4446:
				{
					Columns.ReadPageProperties(node, ((FormatElement)node.Parent).Properties);
					((FormatElement)node.Parent).Properties.Element = (FormatElement)node.Parent;
					((FormatElement)node.Parent).Properties.Update();
					skip = true;
					descend = false;
					isLeaf = true;
					state = ContentState.Block;
					kind = ContentKind.None;
				}
					break;
				case 4266:
				{
					// When the container points at this node, it becomes inline embedded content
					// and the reference is cleared. Otherwise an empty block becomes a group built
					// on the node, and anything else becomes inline embedded content.
					if (container.Node == node)
					{
						isLeaf = false;
						descend = true;
						kind = ContentKind.Embedded;
						state = ContentState.Inline;
						skip = false;
						container.Node = null;
					}
					else if (IsEmptyBlock((FormatElement)node))
					{
						isLeaf = false;
						kind = ContentKind.Group;
						descend = true;
						skip = false;
						state = new ContentState(node, true, false, false);
					}
					else
					{
						isLeaf = false;
						skip = false;
						descend = true;
						kind = ContentKind.Embedded;
						state = ContentState.Inline;
					}
				}
					break;
				case 4295:
				{
					skip = false;
					descend = false;
					isLeaf = false;
					state = ContentState.Inline;
					kind = ContentKind.Container;
				}
					break;
				case 4425:
				{
					skip = true;
					descend = false;
					isLeaf = false;
					state = ContentState.Inline;
					kind = ContentKind.None;
				}
					break;
				case 4732:
				{
					isLeaf = false;
					skip = false;
					descend = false;
					kind = ContentKind.Container;
					state = ContentState.Inline;
				}
					break;
				default:
				{
					// Object-named nodes are skipped without descending, with the leaf and block
					// choice following allowBlock. Any other unknown node is skipped but
					// descended, so its children are still classified.
					if (node.Name is ObjectName)
					{
						skip = true;
						descend = false;
						isLeaf = allowBlock;
						state = allowBlock ? ContentState.Block : ContentState.Inline;
						kind = ContentKind.None;
					}
					else
					{
						skip = true;
						descend = true;
						isLeaf = true;
						state = ContentState.Block;
						kind = ContentKind.None;
					}
				}
					break;
			}
		}
		#region Miscelaneous
		/// <summary>
		/// Returns true when the node has no parent, when the parent has no parent, or when the
		/// grandparent's child found for id 3354 is the parent itself. Otherwise it returns false.
		/// Both ancestors are cast to FormatElement.
		/// </summary>
		private bool CanAddPlaceholder(XmlNode node)
		{
			FormatElement _parent = (FormatElement)node.Parent;
			if (_parent == null)
			{
				return true;
			}
			else
			{
				FormatElement _gParent = (FormatElement)_parent.Parent;
				if (_gParent == null)
				{
					return true;
				}
				if (_gParent.FindChild(3354) == _parent)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when the two-id selection path finds any node beneath the given element.
		/// </summary>
		public bool HasNestedDrawing(FormatElement node)
		{
			return (node.SelectSingleNode(new int[] { 486543543, 486543542 }) != null);
		}

		/// <summary>
		/// Acts only when the grandparent is keyed 3038, the paragraph id in Flags, and has a
		/// descendant keyed 486542488. The node's own Properties are updated first, and then every
		/// value of that descendant except font name and bold is copied over them.
		/// </summary>
		private static void InheritParentFormatting(XmlNode node)
		{
			FormatElement parent = null;
			if (node.Parent != null)
			{
				if ((parent = (FormatElement)node.Parent.Parent) != null)
				{
					if (node.Parent.Parent.Name.Key == 3038)
					{
						if ((parent = parent.FindDescendant(486542488)) != null)
						{
							((FormatElement)node).Properties.Update();
							foreach (KeyValuePair<int, object> pair in parent.Properties.Values)
							{
								if (pair.Key != Dalronia.Styling.Keys.FontName.Id
									&& pair.Key != Dalronia.Styling.Keys.Bold.Id)
								{
									((FormatElement)node).Properties.Values.Set(pair.Key, pair.Value);
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// True when the two-id path finds a node under the paragraph, unless the paragraph's
		/// parent is keyed 4295, the id Flags classifies as an inline container.
		/// </summary>
		private static bool NeedsGroupWrapper(XmlNode node)
		{
			if (((FormatElement)node).SelectSingleNode(new int[]{486542488,486541041}) != null)
			{
				return (node.Parent.Name.Key != 4295);
			}
			return false;
		}
		#endregion
	}
}
