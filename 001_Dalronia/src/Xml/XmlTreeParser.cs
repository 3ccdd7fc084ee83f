/*
 * Builds a tree of element and text nodes from an XML reader, looking up a handler delegate for
 * each element, text run and attribute. Handlers sit in hashtables under a 64-bit key, with the
 * parent or owning element id in the upper 32 bits and the child or attribute id in the lower
 * bits. Subclasses register handlers through the Set methods; a lookup that finds nothing falls
 * back to the handler chosen by the HandlerMode given to the constructor. ParseChildren drives the
 * walk and requires each element handler to leave the reader past the element it handled.
 * ParseElement meets that rule by recursing through ParseAttributes and ParseChildren.
 * Parse(Stream) opens a reader over the shared name table and passes it to the subclass's Parse.
 */
namespace Dalronia.XML
{
  using System;
  using System.Collections;
  using System.IO;
  using System.Xml;
  using System.Xml.Xsl;
  using Dalronia.Collections;
  using NameTable = Dalronia.Collections.NameTable;
  using Dalronia.XML;
  using Dalronia.XML.Css;

	/// <summary>
  /// Base class of XML parser which are specific for each type of XML application.
	/// </summary>
  internal abstract class XmlTreeParser
  {
    #region Enums

    /// <summary>
    /// Chooses the fallbacks used when no handler is registered. Strict throws for unknown
    /// elements, attributes and also text. Lenient skips elements, drops text and ignores
    /// attributes. Any other value builds elements, text nodes and attributes into the tree.
    /// </summary>
    public enum HandlerMode
    {
      Default, 
      Lenient,
      Strict
    } 
    #endregion

    #region Delegates

    public delegate void AttributeParseHandler(XmlReaderBase xml,
				       ElementInfo tree,
				       IXmlNode parent);
    public delegate void ElementParseHandler(XmlReaderBase xml,
				     ElementInfo tree,
				     IXmlNode parent);
    #endregion

    protected ElementParseHandler ElementHandler;
    protected AttributeParseHandler AttributeHandler;
    protected ElementParseHandler DefaultElementHandler;
    /// <summary>
    /// Used only as the lower half of text-handler keys, not as a running nesting count; it is
    /// fixed at construction and is 1 through the two-argument constructor.
    /// </summary>
    private int depth;
    /// <summary>
    /// Passed to the reader created in Parse(Stream), so registrations and lookups go through the
    /// same table.
    /// </summary>
    protected NameTable Names;
    /// <summary>
    /// Each table maps a 64-bit key to a delegate; registering the same key again replaces the
    /// earlier handler.
    /// </summary>
    private Hashtable elementHandlers  = new Hashtable();
    private Hashtable attributeHandlers  = new Hashtable();

    protected abstract ElementInfo Parse(XmlReaderBase xml);

    protected XmlTreeParser(HandlerMode mode, NameTable names, int depth)
    {
      switch (mode)
      {
        case HandlerMode.Strict:
          this.ElementHandler = new ElementParseHandler(ThrowUnknownElement);
          this.DefaultElementHandler = new ElementParseHandler(ThrowUnknownElement);
          break;
        case HandlerMode.Lenient:
          this.ElementHandler = new ElementParseHandler(SkipElement);
          this.DefaultElementHandler = new ElementParseHandler(SkipElement);
          break;
        default:
          this.ElementHandler = new ElementParseHandler(this.ParseElement);
          this.DefaultElementHandler = new ElementParseHandler(ParseText);
          break;
      }
      switch (mode)
      {
        case HandlerMode.Strict:
          this.AttributeHandler = new AttributeParseHandler(ThrowUnknownAttribute);
          break;
        case HandlerMode.Lenient:
          this.AttributeHandler = new AttributeParseHandler(IgnoreAttribute);
          break;
        default:
          this.AttributeHandler = new AttributeParseHandler(ParseAttribute);
          break;
      }
      // A null table means the parser works with a new, empty one of its own.
      if (names == null)
      {
        this.Names = new NameTable();
      }
      else
      {
        this.Names = names;
      }
      this.depth = depth;
    }
    
    protected XmlTreeParser(HandlerMode mode,  NameTable names) : this(mode, names, 1)  
    {
    }

    public virtual ElementInfo Parse(Stream stream)
    {
      XmlReaderBase xml = XmlReaderBase.Create(stream, this.Names);
      ElementInfo tree = this.Parse(xml);

      return tree;
    }

    protected void SetElementHandler(int parent, int child,
				  int parentOffset, int childOffset,
				  ElementParseHandler handler)
    {
      // Example: parent 3 and child 5 with offsets 0 give (3 << 32) + 5 = 12884901893. The lookups
      // below add no offsets, so a registration is found only when id plus offset equals the Id on
      // the QualifiedName being looked up.
      long key = 
	(((long) (parent + parentOffset)) << 32) +
	(child + childOffset);
      this.elementHandlers[key] = handler; 
    }

    protected void SetAttributeHandler(int element, int attribute, 
			   int elementOffset, int attributeOffset,
			   AttributeParseHandler handler)
    {
      long key = 
	(((long) (element + elementOffset)) << 32) +
	(attribute + attributeOffset);
      this.attributeHandlers[key] = handler; 
    }

    protected void SetElementHandlers(int child, int namespaceId, ElementParseHandler handler, params int[] parents)
    {
      foreach (int parent in parents)
        this.SetElementHandler(parent, child, namespaceId, namespaceId, handler);
    }

    /// <summary>
    /// Registers a text handler for each parent. The lower half of the key is the Depth value
    /// rather than an element id, matching the key GetTextHandler builds.
    /// </summary>
    protected void SetDefaultElementHandler(ElementParseHandler handler, int namespaceId, params int[] parents)
    {
      foreach (int parent in parents)
        this.SetElementHandler(parent, this.depth, namespaceId, 0, handler);
    }

    protected void SetAttributeHandlers(int element, int namespaceId, AttributeParseHandler handler, params int[] attributes)
    {
      foreach (int attribute in attributes)
        this.SetAttributeHandler(element, attribute, namespaceId, namespaceId, handler);
    }

    /// <summary>
    /// Lets the attribute take a different offset from its element. GetAttributeHandler adds the
    /// attribute's namespace id to its local id, so this offset has to equal that namespace id.
    /// </summary>
    protected void SetAttributeHandlers(int element, int elementNamespaceId, AttributeParseHandler handler, int attributeNamespaceId, params int[] attributes)
    {
      foreach (int attribute in attributes)
        this.SetAttributeHandler(element, attribute, elementNamespaceId, attributeNamespaceId, handler);
    }
    
    protected ElementParseHandler GetElementHandler(QualifiedName parentName, QualifiedName elementName)
    {
      // With no parent, the key is the element id alone, which matches only handlers registered
      // with parent plus offset equal to 0.
      long key = (long) elementName.Id;
      if (!object.ReferenceEquals(parentName, null))
      {
        // IntPtr.Zero converts to 0, so the multiplier is 0x100000000, the same as the 32-bit
        // shift used when registering.
        key += (long) (((long) parentName.Id) * ((long) IntPtr.Zero + 0x100000000));
      }
      ElementParseHandler handler = this.elementHandlers[key] as ElementParseHandler;
      if (handler != null)
      {
        return handler;
      }
      return this.ElementHandler;
    }


    protected ElementParseHandler GetTextHandler(QualifiedName parentName)
    {
      // The key is the parent id times 2^32 plus Depth, as written by SetDefaultElementHandler;
      // parentName must not be null here.
      ElementParseHandler handler = this.elementHandlers[((long) (((long) parentName.Id) * ((long) IntPtr.Zero + 0x100000000))) + this.Depth] as ElementParseHandler;
      if (handler != null)
      {
        return handler;
      }
      return this.DefaultElementHandler;
    }
    

    protected AttributeParseHandler GetAttributeHandler(QualifiedName elementName, QualifiedName attributeName)
    {
      // Example: local id 10 in a namespace with id 256 gives 266 in the lower half. That matches
      // an attribute registered as 10 with attributeOffset 256.
      int attribute = attributeName.LocalName.Id;
      if (!object.ReferenceEquals(attributeName.NamespaceURI, null))
      {
        attribute += attributeName.NamespaceURI.Id;
      }
      long key = ((long) (((long) elementName.Id) * ((long) IntPtr.Zero + 0x100000000))) + (long) attribute;
      AttributeParseHandler handler = this.attributeHandlers[key] as AttributeParseHandler;
      if (handler != null)
      {
        return handler;
      }
      return this.AttributeHandler;
    }

    protected void RegisterNamespace(string uri, int id)
    {
      this.Names.Add(uri, id); 
    }

    #region Properties
    protected int Depth
    {
      get { return this.depth; }
    }
    #endregion

    /// <summary>
    /// Expects the reader on the parent's start tag. It returns with the reader on the node after
    /// the parent's end tag, or after the empty tag.
    /// </summary>
    public void ParseChildren(XmlReaderBase xml, ElementInfo tree, IXmlNode parent)
    {

      if (xml == null)
      {
        throw new ArgumentNullException("xml");
      }
      if (tree == null)
      {
        throw new ArgumentNullException("tree");
      }
      if (parent == null)
      {
        throw new ArgumentNullException("parent");
      }
      // An empty tag has no children and no end tag, so one Read moves past it.
      if (xml.IsEmptyElement)
      {
        xml.Read();
      }
      else
      {
        bool reading = xml.Read();
        while (reading)
        {
          switch (xml.NodeType)
          {
            case XmlNodeType.Element:
              QualifiedName elementName = xml.Element;
              QualifiedName parentName = parent.Name;
              // The handler must move the reader past the whole element, because reading is not
              // updated in this case. ParseElement does so through its nested ParseChildren, and
              // SkipElement through Skip.
              ElementParseHandler handler = this.GetElementHandler(parentName, elementName);
              handler(xml, tree, parent);
              break;

            case XmlNodeType.EndElement:
              // This end tag belongs to parent; reading past it leaves the caller on the next
              // sibling.
              reading = false;
              xml.Read();
              break;

            case XmlNodeType.Text:
            case XmlNodeType.CDATA:
              ElementParseHandler textHandler;
              textHandler = this.GetTextHandler(parent.Name);

              textHandler(xml, tree, parent);
              reading = xml.Read();
              break;

            // Attribute nodes and every other node type are stepped over without a handler.
            case XmlNodeType.Attribute:
            default:
              reading = xml.Read();
              break;
          }
        }
      }
    }

    static private void SkipNode(XmlReaderBase xml)
    {
      xml.Skip();
    }

    /// <summary>
    /// The first element seen without an XmlTreeElement parent becomes the tree's owner, and a
    /// second such element throws. Attributes are read while the reader is still on the start tag;
    /// ParseChildren then consumes the content and the end tag.
    /// </summary>
    protected void ParseElement(XmlReaderBase xml, ElementInfo tree, IXmlNode parent)
    {
      XmlTreeElement element = new XmlTreeElement(xml.Element, parent, tree);
      XmlTreeElement parentElement = parent as XmlTreeElement;

      if (parentElement == null)
	{
	  if (tree.Owner == null)
	    {
	      tree.SetOwner(element);
	    }
	  else
	    {
	      throw new XmlParseException("Try resetting of root element in XMLTree");
	    }
	}
      else
	{
	  parentElement.AddChild(element);
	}
      this.ParseAttributes(xml, tree, element);
      ParseChildren(xml, tree, element);
    }

    /// <summary>
    /// Adds a TextNode flagged as CDATA or not. parent must be an XmlTreeElement, or the cast
    /// throws InvalidCastException.
    /// </summary>
    protected static void ParseText(XmlReaderBase xml, ElementInfo tree, IXmlNode parent)
    {
      if (xml == null)
      {
        throw new ArgumentNullException("xml");
      }
      if (tree == null)
      {
        throw new ArgumentNullException("tree");
      }
      if (parent == null)
      {
        throw new ArgumentNullException("parent");
      }
      if (xml.NodeType == XmlNodeType.CDATA)
      {
        ((XmlTreeElement)parent).AddChild(new TextNode(xml.Prefix, parent, tree, true));
      }
      else
      {
        ((XmlTreeElement)parent).AddChild(new TextNode(xml.Prefix, parent, tree, false));
      }
    }

    /// <summary>
    /// Strict mode uses this both as the element fallback and as the text fallback, so unregistered
    /// text throws too.
    /// </summary>
    private static void ThrowUnknownElement(XmlReaderBase xml, ElementInfo tree, IXmlNode parent)
    {
      if (parent != null)
      {
        throw new XmlParseException(xml.Element + " - " + "unknown attribute in " + parent.Name + " element!");
      }
      throw new XmlParseException(xml.Element + " - unknown element!");
    }

    /// <summary>
    /// Does nothing on a text or CDATA node, so in Lenient mode unregistered text is dropped and
    /// ParseChildren reads past it.
    /// </summary>
    private static void SkipElement(XmlReaderBase xml, ElementInfo tree, IXmlNode parent)
    {
      if (xml.NodeType == XmlNodeType.Element)
      {
        SkipNode(xml);
      }
    }

    public void ParseAttributes(XmlReaderBase xml, ElementInfo tree, IXmlNode parent)
    {
      if (xml == null)
      {
        throw new ArgumentNullException("xml");
      }
      if (tree == null)
      {
        throw new ArgumentNullException("tree");
      }
      if (parent == null)
      {
        throw new ArgumentNullException("parent");
      }
      // Each attribute's handler is looked up by the owning element's name and the attribute's
      // tag; an element with no attributes calls nothing.
      if (xml.MoveToFirstAttribute())
      {
        do
        {
          AttributeParseHandler handler;
          handler = GetAttributeHandler(parent.Name, xml.CurrentAttributeTag);
          handler(xml, tree, parent);
        }
        while (xml.MoveToNextAttribute());
      }
    }

    /// <summary>
    /// Stores the value wrapped in an IdentifierValue under xml.Element. The same XmlTreeElement
    /// cast rule as in ParseText applies.
    /// </summary>
    protected static void ParseAttribute(XmlReaderBase xml, ElementInfo tree, IXmlNode parent) 
    {	
      if (xml == null)
      {
        throw new ArgumentNullException("xml");
      }
      if (tree == null)
      {
        throw new ArgumentNullException("tree");
      }
      if (parent == null)
      {
        throw new ArgumentNullException("parent");
      }

      ((XmlTreeElement)parent).AddAttribute(xml.Element, new IdentifierValue(xml.AttributeValue));
    }

    /// <summary>
    /// Lenient fallback: the attribute is left out of the tree.
    /// </summary>
    private static void IgnoreAttribute(XmlReaderBase xml, ElementInfo tree, IXmlNode parent) 
    {
    }

    private static void ThrowUnknownAttribute(XmlReaderBase xml, ElementInfo tree, IXmlNode parent)
    {
      if (parent != null)
      {
        throw new XmlParseException(xml.Element + " - unknown attribute in " + parent.Name + " element!");
      }
      throw new XmlParseException(xml.Element + " - unknown attribute!");
    }
  }
} // namespace
