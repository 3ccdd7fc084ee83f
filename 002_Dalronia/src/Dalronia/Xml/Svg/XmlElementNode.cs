/*
 * Represents an element in an XML tree. It records the element's name, parent, owning tree,
 * attributes and children, takes the tree's current line position when it is built, and writes
 * itself and all its children recursively to an XmlWriter, looking up namespace prefixes in a
 * dictionary the caller supplies.
 */
using System;
using System.Xml;
using System.Collections.Generic;


using System.Security.Permissions;
using Dalronia.Collections;
using XmlAttributeCollection = Dalronia.Xml.Collections.AttributeCollection2;
namespace Dalronia.Xml.Svg
{
	using ValueWriter = Dalronia.TextBuilder;
	internal class XmlElementNode : IXmlNode
	{
	    public static SvgSchema Schema = null;

		private readonly QualifiedName name;

		private int depth = 0;

		private readonly Dalronia.Xml.Collections.AttributeCollection2 attributes;

		private readonly IList<IXmlNode> children;
		private readonly IXmlNode parent;
		private IXmlNode nextSibling;

		private readonly XmlTree tree;

		private readonly int lineNumber = -1;

		private readonly int linePosition = -1;

		internal XmlElementNode(QualifiedName name, IXmlNode parent, XmlTree tree)
		{
			this.name = name;
			this.parent = parent;
			
			this.tree = tree;

			attributes = new Dalronia.Xml.Collections.AttributeCollection2(this);

			children = new List<IXmlNode>();

			// The line info is whatever the tree reports at the moment of construction, or -1 for
			// both values when the tree has none.
			if(tree.HasLineInfo())
			{
				lineNumber = tree.LineNumber;
				linePosition = tree.LinePosition;
			}
			else
			{
				lineNumber = linePosition = -1;
			}
		}

		public QualifiedName Name
		{
		    get { return name; }
		}

		public int Flags { get; set; }

		public int Depth
		{
		    get { return depth; }
		    set { depth = value; }
		}

		public Dalronia.Xml.Collections.AttributeCollection2 Attributes {
		    get { return attributes; }
		}

		public IList<IXmlNode> Children {
		    get { return children; }
		}

		public IXmlNode Parent {
		    get { return parent; }
		}

		public virtual IXmlNode NextSibling {
		    // When no sibling has been set, the parent is returned instead, so a walk forward from
		    // the last child climbs back up to its parent.
		    get { return nextSibling ?? parent; }
		    set { nextSibling = value; }
		}

		/// <summary>
		/// Matching uses only the local name id and ignores namespaces. The first match is
		/// returned, or null when that match is not an XmlElementNode.
		/// </summary>
		public XmlElementNode FindChild(QualifiedName childName)
		{
			foreach(var node in children)
			{
				if(node.Name.LocalNameId == childName.LocalNameId)
				{
					return node as XmlElementNode;
				}
			}

			return null;
		}


		public XmlTree Content
		{
			get { return tree; }
		}

		public int LineNumber
		{
			get { return lineNumber; }
		}

		public int LinePosition
		{
			get { return linePosition; }
		}

		/// <summary>
		/// Dump the .NET XML tree.
		/// </summary>
		public virtual void WriteTo(XmlWriter writer, IDictionary<string,string> prefixes)
		{
			string prefix;

			// A null namespace, or a namespace missing from the dictionary, is written with an
			// empty prefix.
			if(name.Namespace == null || !prefixes.TryGetValue(name.Namespace.Name, out prefix))
			{
				prefix = "";
			}

			writer.WriteStartElement(prefix, name.LocalName.Name, name.Namespace == null ? null : name.Namespace.Name);
			// Write out the attributes
			foreach(var kvp in attributes)
			{
				var value = new ValueWriter();
				kvp.Value.ToString(value);
				
				// A namespaced attribute is written only if its namespace has a prefix in the
				// dictionary. An attribute without a namespace is written unprefixed.
				if(kvp.Key.Namespace != null && kvp.Key.Namespace.Length > 0)
				{
					if(prefixes.TryGetValue(kvp.Key.Namespace.Name, out prefix))
	                {
						writer.WriteAttributeString(prefix, kvp.Key.LocalName.Name, kvp.Key.Namespace.Name, value.ToString());
                    }
				}
				else
				{
					writer.WriteAttributeString(kvp.Key.LocalName.Name, value.ToString());
				}
			}

			// Write out its children

			foreach(var child in children)
			{
				child.WriteTo(writer, prefixes);
			}
						
			// Close the startTag

			writer.WriteEndElement();
		}

		public Dalronia.Publisher.Events.LogLevel EventKind
		{
			get
			{
				return Dalronia.Publisher.Events.LogLevel.Element2;
			}
		}

        public static UnitConverter Converter = new UnitConverter();
	}
}
