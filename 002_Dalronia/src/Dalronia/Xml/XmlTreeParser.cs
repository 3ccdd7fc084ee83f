/*
 * Builds an XmlTree from an XML resource by walking an XmlReader against a grammar of element
 * definitions. The root element is matched to one of the registered root definitions, then
 * ParseElement recurses, asking each definition which attributes and children it allows. Unknown
 * children are logged and skipped. Text goes to a pcdata child definition, or, for one element
 * kind, into a shared style sheet when style properties were given. An element with no namespace
 * may take a default namespace chosen by its own or an ancestor's local name, and that choice
 * lasts only for that subtree. Parse and FindRootNode share the reader and tree fields, so one
 * instance handles one document at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Dalronia.Collections;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Xml.Css;

namespace Dalronia.Xml
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	internal class XmlTreeParser
	{
		private XmlTree tree;

		/// <summary>
		/// Root definitions keyed by an int; the lookups below use localName.Id + namespace.Id as
		/// the key.
		/// </summary>
		private readonly TagMap<int, ElementDefinition> rootElements;

		private readonly TagTable tags;

		private XmlReader reader;

		private readonly Tag pcdataTag;

		private Log log;

		private readonly TagMap<Tag, Tag> defaultNamespaces;

		private Tag currentNamespace;

		/// <summary>
		/// When true, a child whose namespace tag has id 0 takes currentNamespace instead of
		/// looking up a default.
		/// </summary>
		private bool namespaceInherited;

		private readonly StyleSheet styleSheet;

		private readonly ContentParser contentParser;

		private readonly bool hasStyles;

		private readonly PublisherContext context;

		private readonly ParseInput.ValueBuffer valueBuffer = new ParseInput.ValueBuffer();

		public XmlTreeParser(IEnumerable<ElementDefinition> rootTags, TagTable tags, PublisherContext context, TagMap<Tag, Tag> defaultNamespaces, TagMap<int, AttributeName> styleProperties)
		{
			if (rootTags == null)
			{
				throw new ArgumentNullException("rootTags");
			}
			if (tags == null)
			{
				throw new ArgumentNullException("tags");
			}
			rootElements = new TagMap<int, ElementDefinition>();
			foreach (ElementDefinition item in rootTags)
			{
				rootElements.Add(item.GetHashCode(), item);
			}
			this.tags = tags;
			this.defaultNamespaces = defaultNamespaces;
			this.context = context;
			// Pseudo-tag under which definitions declare their text children; ParseElement uses it
			// to find how text is handled.
			pcdataTag = tags.Define("zzz-pcdata", 1);
			if (styleProperties != null)
			{
				contentParser = new ContentParser(tags, styleProperties);
				styleSheet = new StyleSheet();
				hasStyles = true;
			}
		}

		public XmlTreeParser(IEnumerable<ElementDefinition> rootTags, TagTable tags, PublisherContext context, TagMap<Tag, Tag> defaultNamespaces)
			: this(rootTags, tags, context, defaultNamespaces, null)
		{
		}

		/// <summary>
		/// Creates the node for the reader's current element, then consumes its attributes and
		/// content up to and past its end tag. It returns the result of the Read after the end tag,
		/// or after an empty element, so true means more input remains. False means the input ran
		/// out, which stops every enclosing loop.
		/// </summary>
		private bool ParseElement(ElementDefinition definition, IXmlNode parentNode)
		{
			IXmlNode node = definition.CreateNode(parentNode, tree.LineInfo, tree);
			// The first node created becomes the root, so the tree has a root even if a later step
			// throws.
			if (tree.RootNode == null)
			{
				tree.RootNode = node;
			}
			if (reader.MoveToFirstAttribute())
			{
				node.Attributes.EnsureCapacity(reader.AttributeCount);
				do
				{
					Tag tag = tags.Lookup(reader.LocalName);
					Tag tag2 = tags.Lookup(reader.NamespaceURI);
					valueBuffer.Set(reader.Value);
					// An attribute the definition does not know is ignored without a warning.
					AttributeName attribute = definition.FindAttribute(tag, tag2);
					if (attribute != null)
					{
						attribute.Parse(valueBuffer, node, tree.LineInfo, tree);
					}
				}
				while (reader.MoveToNextAttribute());
				// Moves back to the element, so that IsEmptyElement and the following Read work
				// from the element rather than from its last attribute.
				reader.MoveToElement();
			}
			if (!reader.IsEmptyElement)
			{
				bool flag = reader.Read();
				while (flag)
				{
					switch (reader.NodeType)
					{
					case XmlNodeType.Element:
					{
						Tag tag3 = tags.Lookup(reader.LocalName);
						Tag tag4 = tags.Lookup(reader.NamespaceURI);
						// The namespace state is saved before the child and restored after it,
						// including when the child is skipped. This keeps a default namespace
						// taken inside one subtree from spreading to its siblings.
						bool savedInherited = namespaceInherited;
						Tag savedNamespace = currentNamespace;
						// Resolution applies only once a default namespace has been taken. For
						// example, a child whose namespace tag has id 0 then gets
						// currentNamespace.
						if (namespaceInherited)
						{
							tag4 = ResolveNamespace(tag3, tag4);
						}
						ElementDefinition child = definition.FindChild(tag3, tag4);
						if (child != null)
						{
							flag = ParseElement(child, node);
						}
						else
						{
							if (tree.LineInfo != null && tree.LineInfo.HasLineInfo())
							{
								log.Warning(node.MessageLevel, "Unknown child", (object)string.Format("{0} in {1} at line {2} pos {3}", new object[4]
								{
									reader.Name,
									definition,
									tree.LineInfo.LineNumber,
									tree.LineInfo.LinePosition
								}));
							}
							else
							{
								log.Warning(node.MessageLevel, "Unknown child", (object)string.Format("{0} in {1}", (object)reader.Name, (object)definition));
							}
							// Skip leaves the reader on the unknown element's end tag, or on the
							// element itself if it is empty, so one more Read moves past it.
							Skip();
							flag = reader.Read();
						}
						namespaceInherited = savedInherited;
						currentNamespace = savedNamespace;
						break;
					}
					case XmlNodeType.EndElement:
						return reader.Read();
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
						// When styles are enabled, text inside the element whose local-name id is
						// 5203 is parsed into the shared style sheet. Other text is kept only if
						// the definition allows a pcdata child, and is dropped otherwise.
						if (definition.LocalName.Id == 5203 && hasStyles)
						{
							contentParser.Parse(styleSheet, reader.Value, tree, ParseScope.All);
						}
						else
						{
							ElementDefinition textDefinition = definition.FindChild(pcdataTag, null);
							if (textDefinition != null)
							{
								textDefinition.AddText(reader.Value, false, node, tree.LineInfo, tree);
							}
						}
						flag = reader.Read();
						break;
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
					{
						ElementDefinition whitespaceDefinition = definition.FindChild(pcdataTag, null);
						if (whitespaceDefinition != null)
						{
							whitespaceDefinition.AddText(reader.Value, true, node, tree.LineInfo, tree);
						}
						flag = reader.Read();
						break;
					}
					default:
						flag = reader.Read();
						break;
					}
				}
			}
			else
			{
				return reader.Read();
			}
			// Reached only when Read returned false before this element's end tag.
			return false;
		}

		/// <summary>
		/// An explicit namespace wins, then an inherited one. Otherwise the default namespace
		/// registered for the local name is used, which also turns on inheritance for the rest of
		/// the current scope. If none is registered, the original tag is returned.
		/// </summary>
		private Tag ResolveNamespace(Tag localName, Tag namespaceTag)
		{
			if (namespaceTag.Id != 0)
			{
				return namespaceTag;
			}
			if (namespaceInherited)
			{
				return currentNamespace;
			}
			Tag value;
			if (defaultNamespaces.TryGetValue(localName, out value))
			{
				namespaceInherited = true;
				currentNamespace = value;
				return value;
			}
			return namespaceTag;
		}

		/// <summary>
		/// Consumes the current element's subtree, recursing into nested elements so that an inner
		/// end tag does not end the outer skip.
		/// </summary>
		private void Skip()
		{
			if (!reader.IsEmptyElement)
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
					case XmlNodeType.Element:
						Skip();
						break;
					case XmlNodeType.EndElement:
						return;
					}
				}
			}
		}

		/// <summary>
		/// Clears the per-document fields so that the next Parse or FindRootNode starts fresh.
		/// </summary>
		private void Close()
		{
			if (reader != null)
			{
				reader.Close();
			}
			reader = null;
			tree = null;
			log = null;
		}

		public XmlTree Parse(Resource resource, Log log)
		{
			XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
			// DTDs are processed, but with no XmlResolver, external references are not loaded.
			xmlReaderSettings.XmlResolver = null;
			xmlReaderSettings.DtdProcessing = DtdProcessing.Parse;
			XmlReaderSettings settings = xmlReaderSettings;
			NameTable nameTable = new NameTable();
			XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(nameTable);
			// Declaring the svg and xlink prefixes here lets documents use them without their own
			// xmlns declarations.
			xmlNamespaceManager.AddNamespace("svg", "http://www.w3.org/2000/svg");
			xmlNamespaceManager.AddNamespace("xlink", "http://www.w3.org/1999/xlink");
			XmlParserContext parserContext = new XmlParserContext(nameTable, xmlNamespaceManager, "", XmlSpace.None)
			{
				BaseURI = resource.Location
			};
			reader = XmlReader.Create(resource.GetContentStream(), settings, parserContext);
			if (hasStyles)
			{
				styleSheet.Clear();
			}
			this.log = log;
			namespaceInherited = false;
			currentNamespace = null;
			try
			{
				// Any exception, or the end of input, before the first element gives null rather
				// than an exception.
				while (reader.NodeType != XmlNodeType.Element)
				{
					if (!reader.Read())
					{
						Close();
						return null;
					}
				}
			}
			catch
			{
				Close();
				return null;
			}
			// The tree uses the reader as its line info, so nodes created during the parse record
			// their positions.
			tree = new XmlTree(resource, this.log, Utils.AsLineInfo(reader));
			tree.AttachedData.Add(NodeKind.PublisherContext, context);
			Tag localName = tags.Lookup(reader.LocalName);
			Tag tag = tags.Lookup(reader.NamespaceURI);
			int num = localName.Id + tag.Id;
			ElementDefinition rootDefinition;
			// A second lookup is made when the direct key misses or the root has no prefix. For
			// example, an unprefixed root whose namespace tag has id 0 gets the default namespace
			// registered for its local name, and the key becomes localName.Id plus that
			// namespace's id. Inheritance is then on for the whole document.
			if (!rootElements.TryGetValue(num, out rootDefinition) || string.IsNullOrEmpty(reader.Prefix))
			{
				tag = ResolveNamespace(localName, tag);
				num = localName.Id + tag.Id;
				rootElements.TryGetValue(num, out rootDefinition);
			}
			if (rootDefinition == null)
			{
				Close();
				throw new XmlParseException("Unknown root tag.");
			}
			IXmlNode root;
			// A definition that is itself an IXmlParser reads the document from the reader on its
			// own. Its result becomes the root only if no root was set during that read.
			if (rootDefinition is IXmlParser)
			{
				root = ((IXmlParser)rootDefinition).Parse(reader);
				if (tree.RootNode == null)
				{
					tree.RootNode = root;
				}
			}
			else
			{
				try
				{
					ParseElement(rootDefinition, null);
				}
				catch
				{
					Close();
					// A parse failure gives null when the root's local-name id is 2579. For any
					// other root, the exception propagates after the reader is closed.
					if (localName.Id == 2579)
					{
						return null;
					}
					throw;
				}
			}
			// Detaches the reader before Close disposes of it; from here on, the tree reports no
			// line info.
			tree.LineInfo = null;
			XmlTree result = tree;
			Close();
			if (hasStyles)
			{
				// The returned tree gets a clone of the style sheet rather than the shared sheet,
				// which is cleared at the start of each Parse.
				result.Store = styleSheet.Clone();
			}
			return result;
		}

		/// <summary>
		/// Reads only as far as the root element and returns its definition without building a
		/// tree. Unlike Parse, an unknown root gives null instead of an exception, and the style
		/// sheet is left as it is.
		/// </summary>
		public ElementDefinition FindRootNode(Resource resource, Log log)
		{
			XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
			xmlReaderSettings.XmlResolver = null;
			xmlReaderSettings.DtdProcessing = DtdProcessing.Parse;
			XmlReaderSettings settings = xmlReaderSettings;
			NameTable nameTable = new NameTable();
			XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(nameTable);
			xmlNamespaceManager.AddNamespace("svg", "http://www.w3.org/2000/svg");
			xmlNamespaceManager.AddNamespace("xlink", "http://www.w3.org/1999/xlink");
			XmlParserContext parserContext = new XmlParserContext(nameTable, xmlNamespaceManager, "", XmlSpace.None)
			{
				BaseURI = resource.Location
			};
			reader = XmlReader.Create(resource.GetContentStream(), settings, parserContext);
			this.log = log;
			namespaceInherited = false;
			currentNamespace = null;
			try
			{
				while (reader.NodeType != XmlNodeType.Element)
				{
					if (!reader.Read())
					{
						Close();
						return null;
					}
				}
			}
			catch
			{
				Close();
				return null;
			}
			Tag localName = tags.Lookup(reader.LocalName);
			Tag tag = tags.Lookup(reader.NamespaceURI);
			int num = localName.Id + tag.Id;
			ElementDefinition rootDefinition;
			if (!rootElements.TryGetValue(num, out rootDefinition) || string.IsNullOrEmpty(reader.Prefix))
			{
				tag = ResolveNamespace(localName, tag);
				num = localName.Id + tag.Id;
				if (!rootElements.TryGetValue(num, out rootDefinition))
				{
					Close();
					return null;
				}
			}
			Close();
			return rootDefinition;
		}
	}
}
