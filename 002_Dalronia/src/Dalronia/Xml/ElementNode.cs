/*
 * Element node of the in-memory XML tree. It holds its qualified name, parent, owning tree, an
 * attribute collection and a list of child nodes, and records the source line and column when it
 * is constructed. WriteTo serializes the node and its whole subtree through an XmlWriter, using
 * the supplied dictionary to map namespace names to prefixes for the element and for each
 * attribute.
 */
using System.Collections.Generic;
using Dalronia.Xml.Collections;

namespace Dalronia.Xml
{
	using ElementEventKind = Dalronia.Publisher.Events.LogLevel;
	using ValueWriter = Dalronia.TextBuilder;
	public class ElementNode: IXmlNode, System.Xml.IXmlLineInfo
	{
		public ElementNode(QualifiedName elementName, IXmlNode parentNode, XmlTree lineInfo)
		{
			this.elementName = elementName;
			this.parentNode = parentNode;
			this.lineInfo = lineInfo;
			attributeMap = new AttributeCollection2(this);
			children = new List<IXmlNode>();
			// Line and column are copied from the tree once, at construction. When the tree has no
			// line info, both are stored as -1.
			if (lineInfo.HasLineInfo())
			{
				lineNumber = lineInfo.LineNumber;
				linePosition = lineInfo.LinePosition;
			}
			else
				lineNumber = linePosition = -1;
		}

		public QualifiedName Name
		{
			get { return elementName; }
		}
		public int Flags { get { return depth; } set { depth = value; } }

		public int Depth
		{
			get { return depth; }
			set { depth = value; }
		}
		public AttributeCollection2 Attributes
		{
			get { return attributeMap; }
		}

		public IList<IXmlNode> Children
		{
			get { return children; }
		}

		public IXmlNode Parent
		{
			get { return parentNode; }
		}

		public IXmlNode NextSibling
		{
			get { return parentNode; }
		}

		public XmlTree Content
		{
			get { return lineInfo; }
		}

		public virtual void WriteTo(System.Xml.XmlWriter writer, IDictionary<string, string> prefixes)
		{
			string prefix;
			// An element with no namespace, or whose namespace has no entry in prefixes, is
			// written with an empty prefix. The namespace name is still passed to
			// WriteStartElement when there is one.
			if (elementName.Namespace == null || !prefixes.TryGetValue(elementName.Namespace.Name, out prefix))
				prefix = "";
			writer.WriteStartElement(prefix, elementName.LocalName.Name, elementName.Namespace == null ? null : elementName.Namespace.Name);
			foreach(KeyValuePair<AttributeFactory, IAttribute> pair in attributeMap)
			{
				// Each attribute value is rendered into a fresh TextBuilder and written as a
				// string.
				ValueWriter builder = new ValueWriter();
				pair.Value.ToString(builder);
				// A namespaced attribute is written only when its namespace name has a prefix in
				// the dictionary; otherwise it is left out of the output. Attributes with a null
				// or empty namespace are written unqualified.
				if ((pair.Key.Namespace != null) && (pair.Key.Namespace.Name.Length > 0))
				{
					if (prefixes.TryGetValue(pair.Key.Namespace.Name, out prefix))
						writer.WriteAttributeString(prefix, pair.Key.LocalName.Name, pair.Key.Namespace.Name, builder.ToString());
				}
				else
					writer.WriteAttributeString(pair.Key.LocalName.Name, builder.ToString());
			}

			// Children are written recursively, in list order, between the start and end tags.
			foreach(IXmlNode child in children)
			{
				child.WriteTo(writer, prefixes);
			}
			writer.WriteEndElement();
		}
		#region IInfoSource Members

		public ElementEventKind EventKind
		{
			get { return ElementEventKind.Element2; }
		}

		#endregion
		#region IXmlLineInfo Members

		public bool HasLineInfo()
		{
			return true;
		}

		public int LineNumber
		{
			get { return lineNumber; }
		}

		public int LinePosition
		{
			get { return linePosition; }
		}
		#endregion

		protected readonly Collections.AttributeCollection2 attributeMap;
		protected readonly QualifiedName elementName;
		protected int depth;
		protected readonly IList<IXmlNode> children;
		protected readonly IXmlNode parentNode;
		protected readonly XmlTree lineInfo;
		readonly int lineNumber;
		readonly int linePosition;
	}
}
