/*
 * Builds an XmlTree from an XML source by walking an XmlReader through QualifiedName definitions
 * that say which children, attributes and text each element takes. Parse finds the root definition
 * from the root's name and namespace tag ids, then either lets a self-parsing root read the
 * document or descends with the recursive ParseElement; ReadRootElement does only the root lookup.
 * The reader, tree, log and default-namespace state sit in fields for the length of one call, and
 * Close clears them. Unknown child elements are logged, counted in a static table and skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Dalronia.Collections;
using Dalronia.IO;

#pragma warning disable

namespace Dalronia.Xml
{
	using NameComparer = Dalronia.Utils;
	using IXmlNodeParser = Dalronia.Xml.IXmlParser;
	using ParseException = global::Parsing.Errors.ParseException;
	public class XmlTreeParser
	{
		private XmlTree tree;

		/// <summary>
		/// Filled with keys from each root's GetHashCode, yet looked up with the local-name tag id
		/// plus the namespace tag id, so a root is found only when those two numbers agree.
		/// </summary>
		private readonly ChainedDictionary<int, QualifiedName> rootNodes;

		private readonly TagTable tags;

		private XmlReader reader;

		private readonly Tag pcdataTag;

		private Log log;

		/// <summary>
		/// Static, so it is shared by every parser instance and never cleared here: for each
		/// unknown child name, a count per parent definition.
		/// </summary>
		public static Dictionary<QualifiedName, Dictionary<QualifiedName, int>> elementChildCounts = new Dictionary<QualifiedName, Dictionary<QualifiedName, int>>();

		public static Dictionary<AttributeFactory, Dictionary<QualifiedName, int>> attributeChildCounts = new Dictionary<AttributeFactory, Dictionary<QualifiedName, int>>();

		private readonly ChainedDictionary<Tag, Tag> defaultNamespaces;

		private Tag currentDefaultNamespace;

		/// <summary>
		/// Once set, ResolveNamespace gives each element without a namespace the value of
		/// currentDefaultNamespace; ParseElement saves and restores both fields around each child.
		/// </summary>
		private bool hasDefaultNamespace;

		private readonly ParseContext.ValueWriter valueContext = new ParseContext.ValueWriter();

		private readonly Xml.Styles.StyleSheet styleSheet;

		private readonly Xml.Styles.CssParser cssParser;

		/// <summary>
		/// True only when both properties and propertyNames were given, which is also when
		/// cssParser and styleSheet exist.
		/// </summary>
		private readonly bool parseStyles;

		public XmlTreeParser(IEnumerable<QualifiedName> rootTags, TagTable tags, ChainedDictionary<Tag, Tag> defaultNamespaces, TagTable propertyNames, ChainedDictionary<int, AttributeFactory> properties)
		{
			if (rootTags == null)
			{
				throw new ArgumentNullException("rootTags");
			}
			if (tags == null)
			{
				throw new ArgumentNullException("tags");
			}
			this.rootNodes = new ChainedDictionary<int, QualifiedName>();
			foreach (QualifiedName rootTag in rootTags)
			{
				this.rootNodes.Add(rootTag.GetHashCode(), rootTag);
			}
			this.tags = tags;
			this.defaultNamespaces = defaultNamespaces;
			// Text is handed to a child definition named by this tag, so an element keeps text
			// only when its definition lists a #PCDATA child.
			pcdataTag = tags.Register("#PCDATA", 1);
			if (properties != null && propertyNames != null)
			{
				cssParser = new Xml.Styles.CssParser(propertyNames, tags, properties);
				styleSheet = new Xml.Styles.StyleSheet();
				parseStyles = true;
			}
			else
			{
				parseStyles = false;
			}
		}

		public XmlTreeParser(IEnumerable<QualifiedName> rootTags, TagTable tags, ChainedDictionary<Tag, Tag> defaultNamespaces) : this(rootTags, tags, defaultNamespaces, null, null)
		{
		}

		/// <summary>
		/// Creates the node for the element under the reader, parses the attributes its definition
		/// knows (others are ignored), then reads content up to its own end tag. It returns the
		/// result of the Read past that end tag, which is false at end of input; a false result
		/// from a nested call stops the loop and makes this call return false as well.
		/// </summary>
		private bool ParseElement(QualifiedName definition, IXmlNode parent)
		{
			IXmlNode node = definition.CreateNode(parent, tree.LineInfo, tree);
			if (tree.Element == null)
			{
				tree.Element = node;
			}
			if (reader.MoveToFirstAttribute())
			{
				node.Attributes.EnsureCapacity(reader.AttributeCount);
				do
				{
					Tag attributeName = tags.Intern(reader.LocalName);
					Tag attributeNamespace = tags.Intern(reader.NamespaceURI);
					valueContext.SetValue(reader.Value);
					AttributeFactory attribute = definition.FindAttribute(attributeName, attributeNamespace);
					if (attribute != null)
					{
						attribute.Parse(valueContext, node, tree.LineInfo, tree);
					}
				}
				while (reader.MoveToNextAttribute());
				// Back on the element, so IsEmptyElement below describes the element and not the
				// last attribute.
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
							Tag localName = tags.Intern(reader.LocalName);
							Tag namespaceTag = tags.Intern(reader.NamespaceURI);
							bool savedHasDefaultNamespace = hasDefaultNamespace;
							Tag savedNamespace = currentDefaultNamespace;
							// Called only while a default is on, so here ResolveNamespace keeps an
							// explicit namespace or applies the current default; its lookup by
							// local name is reached only from the root.
							if (hasDefaultNamespace)
							{
								namespaceTag = ResolveNamespace(localName, namespaceTag);
							}
							QualifiedName child = definition.FindChild(localName, namespaceTag);
							if (child != null)
							{
								// The recursive call has already read past the child's end tag, so
								// its result becomes flag with no extra Read.
								flag = this.ParseElement(child, node);
							}
							else
							{
								// A second unknown <foo> under definition P raises
								// elementChildCounts[foo][P] from 1 to 2.
								QualifiedName unknown = new QualifiedName(namespaceTag, localName, null);
								if (!elementChildCounts.TryGetValue(unknown, out var value))
								{
									elementChildCounts.Add(unknown, value = new Dictionary<QualifiedName, int>());
								}
								if (value.TryGetValue(definition, out var count))
								{
									value[definition] = count + 1;
								}
								else
								{
									value.Add(definition, 1);
								}
								if (tree.LineInfo != null && tree.LineInfo.HasLineInfo())
								{
									log.Warning(node.EventKind, "Unknown child", string.Format("{0} in {1} at line {2} pos {3}", reader.Name, definition, tree.LineInfo.LineNumber, tree.LineInfo.LinePosition));
								}
								else
								{
									log.Warning(node.EventKind, "Unknown child", string.Format("{0} in {1}", reader.Name, definition));
								}
								// Skip leaves the reader on the child's end tag, or on the child
								// itself if it is empty, so this Read moves past it.
								Skip();
								flag = reader.Read();
							}
							hasDefaultNamespace = savedHasDefaultNamespace;
							currentDefaultNamespace = savedNamespace;
							break;
						}
						// Nested elements consume their own end tags, so this end tag closes the
						// current element, and reading past it gives the return value.
						case XmlNodeType.EndElement:
							return reader.Read();
						case XmlNodeType.Text:
						case XmlNodeType.CDATA:
							// When style parsing is on, text inside the element whose local-name
							// tag id is 769 goes to the CSS parser and the shared style sheet
							// instead of into the node.
							if (definition.LocalName.Id == 769 && parseStyles)
							{
								cssParser.Parse(styleSheet, reader.Value, tree, Xml.Styles.PrintFlags.All);
							}
							else
							{
								// Otherwise text is kept only if the definition has a #PCDATA
								// child, and is dropped without a warning if it does not.
								QualifiedName child = definition.FindChild(pcdataTag, null);
								if (child != null)
								{
									child.AddText(reader.Value, isWhiteSpace: false, node, tree.LineInfo, tree);
								}
							}
							flag = reader.Read();
							break;
						case XmlNodeType.Whitespace:
						case XmlNodeType.SignificantWhitespace:
						{
							QualifiedName child = definition.FindChild(pcdataTag, null);
							if (child != null)
							{
								child.AddText(reader.Value, isWhiteSpace: true, node, tree.LineInfo, tree);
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
			return false;
		}

		/// <summary>
		/// A tag with a nonzero id is kept; otherwise an active default is used, then a default
		/// looked up by local name, which also switches the default on for the rest of the parse;
		/// with none of these, the given tag is returned.
		/// </summary>
		private Tag ResolveNamespace(Tag localName, Tag namespaceUri)
		{
			if (namespaceUri.Id != 0)
			{
				return namespaceUri;
			}
			if (hasDefaultNamespace)
			{
				return currentDefaultNamespace;
			}
			if (defaultNamespaces.TryGetValue(localName, out var value))
			{
				hasDefaultNamespace = true;
				currentDefaultNamespace = value;
				return value;
			}
			return namespaceUri;
		}

		/// <summary>
		/// Moves the reader over the current element's subtree, recursing into nested elements, and
		/// stops on its end tag; an empty element needs no read, and end of input also ends the
		/// loop.
		/// </summary>
		private void Skip()
		{
			if (reader.IsEmptyElement)
			{
				return;
			}
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					Skip();
					continue;
				}
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					break;
				}
			}
		}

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

		/// <summary>
		/// Returns null when the input has no element or the reader fails before reaching one; an
		/// unknown root throws ParseException after Close.
		/// </summary>
		public XmlTree Parse(DataSource source, Log log)
		{
			XmlReaderSettings settings = new XmlReaderSettings
			{
				XmlResolver = new DtdBlockingResolver(),
				ProhibitDtd = false
			};
			System.Xml.NameTable nameTable = new System.Xml.NameTable();
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(nameTable);
			nsmgr.AddNamespace("svg", "http://www.w3.org/2000/svg");
			nsmgr.AddNamespace("xlink", "http://www.w3.org/1999/xlink");
			XmlParserContext context = new XmlParserContext(nameTable, nsmgr, "", XmlSpace.None)
			{
				BaseURI = source.Location
			};
			reader = XmlReader.Create(source.GetStream(), settings, context);
			if (parseStyles)
			{
				styleSheet.Clear();
			}
			this.log = log;
			hasDefaultNamespace = false;
			currentDefaultNamespace = null;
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
			tree = new XmlTree(source, this.log, NameComparer.GetLineInfo(reader));
			Tag tag = tags.Intern(reader.LocalName);
			Tag namespaceTag = tags.Intern(reader.NamespaceURI);
			int key = tag.Id + namespaceTag.Id;
			// With no match, or with an unprefixed root even when it matched, the namespace is
			// resolved and the lookup is repeated; this second lookup overwrites value, and for an
			// unprefixed root it can switch on a default namespace for the whole document.
			if (!rootNodes.TryGetValue(key, out var value) || string.IsNullOrEmpty(reader.Prefix))
			{
				namespaceTag = ResolveNamespace(tag, namespaceTag);
				key = tag.Id + namespaceTag.Id;
				rootNodes.TryGetValue(key, out value);
			}
			if (value == null)
			{
				Close();
				throw new ParseException("Unknown root tag.");
			}
			if (value is IXmlNodeParser)
			{
				IXmlNode root = ((IXmlNodeParser)value).Parse(reader);
				if (tree.Element == null)
				{
					tree.Element = root;
				}
			}
			else
			{
				try
				{
					this.ParseElement(value, null);
				}
				catch
				{
					Close();
					// After closing, a failure under the root whose tag id is 348 yields null; any
					// other failure is rethrown.
					if (tag.Id == 348)
					{
						return null;
					}
					throw;
				}
			}
			// The line info comes from the reader that Close is about to close, so it is dropped
			// from the returned tree.
			tree.LineInfo = null;
			XmlTree result = tree;
			Close();
			if (parseStyles)
			{
				// A clone is stored because this parser's styleSheet is cleared and refilled by
				// the next Parse.
				result.Owner = styleSheet.Clone();
			}
			return result;
		}

		/// <summary>
		/// Performs the same opening and root lookup as Parse but builds no tree; returns the
		/// matching root definition, or null instead of throwing when none matches, and leaves the
		/// style sheet alone.
		/// </summary>
		public QualifiedName ReadRootElement(DataSource source, Log log)
		{
			XmlReaderSettings settings = new XmlReaderSettings
			{
				XmlResolver = new DtdBlockingResolver(),
				ProhibitDtd = false
			};
			System.Xml.NameTable nameTable = new System.Xml.NameTable();
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(nameTable);
			nsmgr.AddNamespace("svg", "http://www.w3.org/2000/svg");
			nsmgr.AddNamespace("xlink", "http://www.w3.org/1999/xlink");
			XmlParserContext context = new XmlParserContext(nameTable, nsmgr, "", XmlSpace.None)
			{
				BaseURI = source.Location
			};
			reader = XmlReader.Create(source.GetStream(), settings, context);
			this.log = log;
			hasDefaultNamespace = false;
			currentDefaultNamespace = null;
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
			Tag tag = tags.Intern(reader.LocalName);
			Tag namespaceTag = tags.Intern(reader.NamespaceURI);
			int key = tag.Id + namespaceTag.Id;
			if (!rootNodes.TryGetValue(key, out var value) || string.IsNullOrEmpty(reader.Prefix))
			{
				namespaceTag = ResolveNamespace(tag, namespaceTag);
				key = tag.Id + namespaceTag.Id;
				if (!rootNodes.TryGetValue(key, out value))
				{
					Close();
					return null;
				}
			}
			Close();
			return value;
		}
	}
}
