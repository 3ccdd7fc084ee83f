/*
 * Represents one element in the parsed tree, holding its qualified name, attributes, child nodes,
 * parent link and owning tree. It records the source line and column at the moment it is built.
 * WriteTo writes the element, its attributes and, recursively, its children to an XmlWriter,
 * taking prefixes from a namespace-to-prefix map the caller supplies. Depth is stored in the index
 * field and is set from outside.
 */
using System.Collections.Generic;
using System.Xml;
using Dalronia.Xml.Collections;

namespace Dalronia.Xml
{
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using AttributeValue = Dalronia.Xml.IAttribute;
	internal class XmlElementNode : IXmlNode, IXmlLineInfo
	{
		protected readonly ElementDefinition qualifiedName;

		protected int index;

		protected readonly AttributeCollection attributeMap;

		protected readonly IList<IXmlNode> childList;

		protected IXmlNode parentNode;

		protected readonly XmlTree tree;

		private readonly int lineNumber;

		private readonly int linePosition;

		public ElementDefinition Name
		{
			get
			{
				return qualifiedName;
			}
		}

		public int Flags { get; set; }

		public int Depth
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}

		public AttributeCollection Attributes
		{
			get
			{
				return attributeMap;
			}
		}

		public IList<IXmlNode> Children
		{
			get
			{
				return childList;
			}
		}

		public IXmlNode Parent
		{
			get
			{
				return parentNode;
			}
			set
			{
				parentNode = value;
			}
		}

		public IXmlNode Document
		{
			get
			{
				return parentNode;
			}
		}

		public XmlTree Tree
		{
			get
			{
				return tree;
			}
		}

		public string BaseURI
		{
			get
			{
				return Tree.Source.Location;
			}
		}

		public XmlElementNode(ElementDefinition qualifiedName, IXmlNode parentNode, XmlTree tree)
		{
			this.qualifiedName = qualifiedName;
			this.parentNode = parentNode;
			this.tree = tree;
			attributeMap = new AttributeCollection(this);
			childList = new List<IXmlNode>();
			// The tree's current reader position is copied now, because the parser clears the
			// tree's line info once parsing ends. Without line info, both values become -1.
			if (tree.HasLineInfo())
			{
				lineNumber = tree.LineNumber;
				linePosition = tree.LinePosition;
			}
			else
			{
				lineNumber = (linePosition = -1);
			}
		}

		public virtual void WriteTo(XmlWriter writer, IDictionary<string, string> prefixes)
		{
			string value;
			// With no namespace, or a namespace that is not in the map, the element is written
			// with an empty prefix.
			if (qualifiedName.Namespace == null || !prefixes.TryGetValue(qualifiedName.Namespace.Name, out value))
			{
				value = "";
			}
			writer.WriteStartElement(value, qualifiedName.LocalName.Name, (qualifiedName.Namespace != null) ? qualifiedName.Namespace.Name : null);
			foreach (KeyValuePair<AttributeName, AttributeValue> item in attributeMap)
			{
				TextBuilder textBuilder = new TextBuilder();
				item.Value.ToString(textBuilder);
				// An attribute whose namespace id is above zero is written only when the map has a
				// prefix for its namespace; otherwise it is left out of the output.
				if (item.Key.Namespace != null && item.Key.Namespace.Id > 0)
				{
					if (prefixes.TryGetValue(item.Key.Namespace.Name, out value))
					{
						writer.WriteAttributeString(value, item.Key.LocalName.Name, item.Key.Namespace.Name, textBuilder.ToString());
					}
				}
				else
				{
					writer.WriteAttributeString(item.Key.LocalName.Name, textBuilder.ToString());
				}
			}
			// Each child writes itself, so a text child writes only its text.
			foreach (IXmlNode item2 in childList)
			{
				item2.WriteTo(writer, prefixes);
			}
			writer.WriteEndElement();
		}

		public Dalronia.Publisher.Events.LogLevel MessageLevel
		{
			get
			{
				return Dalronia.Publisher.Events.LogLevel.Element2;
			}
		}

		public bool HasLineInfo()
		{
			return true;
		}

		public int LineNumber
		{
			get
			{
				return lineNumber;
			}
		}

		public int LinePosition
		{
			get
			{
				return linePosition;
			}
		}
	}
}
