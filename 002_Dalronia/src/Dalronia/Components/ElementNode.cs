/*
 * Represents one element of a parsed XML tree: a qualified name, an attribute collection, an
 * ordered child list, a parent link and a style, plus the line position taken from the tree when
 * the node is built. Lookup helpers search the child list by name or by name id, and
 * SelectSingleNode chains FindChild along a path. WriteTo serializes the element and its children
 * recursively through an XmlWriter, using a namespace-to-prefix map that the caller supplies.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Collections;
using Dalronia.Publisher;
using Dalronia.IO;


namespace Dalronia.Components
{
	using ElementEventKind = Dalronia.Publisher.Events.LogLevel;
	using FormatBuilder = Dalronia.TextBuilder;
	using AttributeParserBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	/// <summary>
	/// Specifies an element
	/// </summary>
	/// <remarks>An element may have: 
	/// <list type="bullet">
	/// <term>attributes</term>
	/// <term>child elements</term>
	/// <term>text</term>
	/// </list>
	/// </remarks>
	public class ElementNode :
		IXmlNode
	{
		private readonly Dalronia.Xml.QualifiedName name;
		private int depth;
		private readonly Dalronia.Xml.Collections.AttributeCollection2 attributes;
		private readonly IList<IXmlNode> children;
		private readonly IXmlNode parent;
		internal Dalronia.Document.Styling.Style style;

		private readonly int lineNumber;
		private readonly int linePosition;
		private readonly XmlTree tree;
		
		internal ElementNode(QualifiedName name,IXmlNode parent,XmlTree tree)
		{
			this.name=name;
			this.parent=parent;
			this.tree=tree;
			
			this.attributes=new Dalronia.Xml.Collections.AttributeCollection2(this);
			this.children=new List<IXmlNode>();
			
			style=new Dalronia.Document.Styling.Style(this);
			
			// Line info is read from the tree during construction, so the node records wherever
			// the tree is positioned at that moment; without line info both values are -1.
			if (tree.HasLineInfo())
			{
				this.lineNumber=tree.LineNumber;
				this.linePosition=tree.LinePosition;
			}
			else
			{
				this.lineNumber=this.linePosition=-1;
			}
		}
		
		public  Dalronia.Xml.QualifiedName Name
		{
			get { return name; }
		}
		
		public int Flags { get; set; }

		public int Depth
		{
			get { return depth; }
			set { depth=value; }
		}
		
		public  Dalronia.Xml.Collections.AttributeCollection2 Attributes
		{
			get { return attributes; }
		}
		
		public  IList<IXmlNode> Children
		{
			get { return children; }
		}
		
		public IXmlNode Parent
		{
			get { return parent; }
		}
		
		public double GetLength(AttributeFactory key)
		{
			// The explicit cast throws InvalidCastException if the attribute under this key is not
			// a LengthAttribute; a missing attribute yields NaN rather than zero.
			Dalronia.Xml.Attributes.LengthAttribute attr=
				(Dalronia.Xml.Attributes.LengthAttribute)Attributes[key];
			
			if (attr==null)
				return Double.NaN;
			
			return attr.GetLength(AttributeKind.None,null,null);
		}
		
		public IXmlNode NextSibling{get{return this.parent;}}
		public XmlTree Content{get{return this.tree;}}
		public int LineNumber{get{return lineNumber;}}
		public int LinePosition{get{return linePosition;}}
		
		public virtual void WriteTo(XmlWriter writer,
			IDictionary<string,string> namespacePrefixes)
		{
			// An element named emptyTag writes nothing, not even its children; one named
			// emptyTagAlpha writes only its children, so its own tag is absent from the output.
			if (name.LocalName.Name=="emptyTag")
				return;
			
			if (name.LocalName.Name=="emptyTagAlpha")
			{
				foreach (IXmlNode c in children)
				{
					c.WriteTo(writer,namespacePrefixes);
				}
				return;
			}

			string prefix;
			
			// With no namespace, or no prefix mapped for it, the element is written with an empty
			// prefix.
			if (name.Namespace==null || !namespacePrefixes.TryGetValue(name.Namespace.Name,out prefix))
				prefix="";
			
			writer.WriteStartElement(prefix,name.LocalName.Name,
				name.Namespace==null?null:name.Namespace.Name);
			
			foreach(KeyValuePair<Dalronia.Xml.AttributeFactory,IAttribute> pair in attributes)
			{
				FormatBuilder builder=new FormatBuilder();
				pair.Value.ToString(builder);
				
				if (pair.Key.LocalName.Name!="emptyTag")
				{
					// An attribute in a namespace with a positive id is written only when the map
					// holds a prefix for that namespace; otherwise it is dropped silently. All
					// other attributes are written unqualified.
					if (pair.Key.Namespace!=null &&
						pair.Key.Namespace.Id>0)
					{
						if (namespacePrefixes.TryGetValue(pair.Key.Namespace.Name,out prefix))
						{
							writer.WriteAttributeString(prefix,
								pair.Key.LocalName.Name,
								pair.Key.Namespace.Name,
								builder.ToString());
						}
					}
					else writer.WriteAttributeString(pair.Key.LocalName.Name,builder.ToString());
				}
			}
			
			foreach (IXmlNode nn in children)
			{
				nn.WriteTo(writer,namespacePrefixes);
			}

			writer.WriteEndElement();
		}
		
		public ElementEventKind EventKind
		{
			get{return ElementEventKind.Element2;}
		}
		
		public int NameId
		{
			get{return Name.LocalName.Id;}
		}


		public Dalronia.Document.Styling.Style CurrentStyle
		{
			get { return style; }
			set { style = value; }
		}

		public AttributeValue this[AttributeParserBase key]
		{
			get { return (AttributeValue)key.GetEffectiveValue(this); }
		}
		
		public override string ToString()
		{
			// For local-name id 1378 the text is the concatenation of the children's ToString
			// results, so children giving "a" and "b" produce "ab"; any other element returns its
			// local name.
			if (this.name.LocalName.Id==1378)
			{
				StringBuilder sb=new StringBuilder();
				
				foreach (IXmlNode node in children)
				{
					sb.Append(node.ToString());
				}
				
				return sb.ToString();
			}
			else return name.LocalName.Name;
		}

		//selects a childElement based on it's name
		public ElementNode FindChild(QualifiedName childName)
		{
			foreach (IXmlNode c in children)
			{
				if (c.Name==childName)
				{
					// The first child with a matching name ends the search; if that child is not
					// an ElementNode the result is null, even when a later child would match.
					return c as ElementNode;
				}
			}
			
			return null;
		}
		
		internal Dalronia.Packaging.PackagePart ResolveStylesheet(Dalronia.Packaging.OpcPackage layout)
		{
			// A context set on the tree takes precedence; otherwise the walk climbs from this node
			// through its parents to the first node with local-name id 4575, and the layout part
			// named by that node's MasterName attribute is returned.
			if (Content.Context!=null)
				return (Dalronia.Packaging.PackagePart)Content.Context;
			
			Dalronia.Xml.IXmlNode node=this;
			while (node.Name.LocalName.Id!=4575)
			{
				node=node.Parent;
			}
			
			string masterName=node.Attributes[layout.Names.MasterName].ToString();
			
			return layout[masterName];
		}
		
		//select a child node to the left containinig a certain tag name
		public ElementNode FindLastChild(int nameId)
		{
			// Searching from the end returns the last matching child rather than the first.
			for (int q=children.Count-1;q>=0;q--)
			{
				if (children[q].Name.LocalName.Id==nameId)
				{
					return children[q] as ElementNode;
				}
			}
			
			return null;
		}
				
		//node1/node2/node3
		public ElementNode SelectSingleNode(params QualifiedName[] path)
		{
			ElementNode current=this;
			
			// An empty path returns this element; a missing step stops the walk and returns null.
			foreach (QualifiedName part in path)
			{
				current=current.FindChild(part);
				
				if (current==null)
				{
					break;
				}
			}
			
			return current;
		}
	}
}
