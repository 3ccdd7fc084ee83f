namespace Dalronia.XML
{
  using System.Collections;
  using System.Xml;
  using Dalronia.XML;

  /// <summary>
  /// The XmlTreeElement class represents an element of an XML tree.
  /// </summary>
  internal class XmlTreeElement: IXmlNode
  {
    private IXmlNode parent = null;
    private QualifiedName name;
    private Dalronia.XML.Css.CssStyle style = null;

    /// <summary>
    /// Set by the constructor and exposed as Kind.
    /// </summary>
    protected internal ElementInfo TreeDocument;
    NodeList children = new NodeList();
    ValueCollection attributes = new ValueCollection();
    
    /// <summary>
    /// Every element starts with an empty CssStyle, so Style is never null unless a caller sets it
    /// to null.
    /// </summary>
    public XmlTreeElement(QualifiedName name, IXmlNode parent, ElementInfo tree) 
    { 
      this.name = name;
      this.parent = parent;
      this.TreeDocument = tree;
      this.style = new Dalronia.XML.Css.CssStyle();
    }
    
    /// <summary>
    /// Constructs an element from the parts of its name, a pointer to its parent and the
    /// tree containing it.
    /// </summary>
    /// <param name="elementPrefix">Prefix of the element name</param>
    /// <param name="elementLocalName">Part of the name following the prefix</param>
    /// <param name="elementName">Concatenated element name</param>
    /// <param name="parent">Reference of the parent entity</param>
    /// <param name="tree">Reference of the tree containing this entity</param>
    public XmlTreeElement(Tag elementPrefix, Tag elementLocalName, string elementName, 
		 IXmlNode parent, ElementInfo tree)
      : this(new QualifiedName(elementPrefix, elementLocalName, elementName), parent, tree) { }
	  
    /// <summary>
    /// Constructor
    /// </summary>
    public XmlTreeElement()
    {
    }
    
    /// <summary>
    /// Returns the name of this element.
    /// </summary>
    public QualifiedName Name 
    {
      get
      {
	return name;
      }
    }
    
    public virtual ValueCollection Attributes
    {
      get
      {
	return this.attributes;
      }
    }
    
    public virtual NodeList Children
    {
      get
      {
	return this.children;
      }
    }

    public IXmlNode Parent
    {
      get
      {
	return this.parent;
      }
      set
      {
	this.parent = value;
      }
    }

    public Dalronia.XML.Css.CssStyle Style
    {
      get
      {
	return style;
      }
      set
      {
	style = value;
      }
    }

    public ElementInfo Kind
    {
      get 
      {
	return this.TreeDocument;
      }
    }
    
    /// <summary>
    /// Serialize the contents of this entity to an XmlWriter.
    /// </summary>
    /// <param name="writer">XML serializer object</param>
    public void WriteTo(System.Xml.XmlWriter writer)
    {
      writer.WriteStartElement(this.name.Prefix, 
	       this.name.LocalName.ToString(),
	       this.name.NamespaceURI == null ? null : this.name.NamespaceURI.ToString());

      QualifiedName attributeName;

      foreach (DictionaryEntry entry in attributes)
	{
	  attributeName = (QualifiedName)entry.Key;
	  writer.WriteAttributeString(attributeName.Prefix,
	    attributeName.LocalName.ToString(), 
	    attributeName.NamespaceURI == null ? null : attributeName.NamespaceURI.ToString(),
	    entry.Value.ToString());
	}
      
      foreach(IXmlNode child in this.children)
	{
	  child.WriteTo(writer);
	}

      writer.WriteEndElement();
    }

    public void AddChild(IXmlNode child) 
    { 
      children.Add(child); 
    }

    /// <summary>
    /// Goes through the virtual Attributes property, so a subclass that overrides it receives the
    /// attribute.
    /// </summary>
    public void AddAttribute(QualifiedName attributeName, IXmlValue valueEntity) 
    { 
      Attributes.Add(attributeName, valueEntity); 
    }

    /// <summary>
    /// Returns null when the attribute is missing, because the Hashtable indexer returns null for
    /// an absent key.
    /// </summary>
    public IXmlValue GetAttribute(QualifiedName attributeName)
    {
        return (IXmlValue)attributes[attributeName];
    }
  }
} // namespace
