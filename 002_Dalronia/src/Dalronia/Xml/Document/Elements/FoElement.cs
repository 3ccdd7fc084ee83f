/*
 * Writes an FO element to an XmlWriter and finds child elements by qualified name. WriteTo picks
 * each prefix from a map keyed by namespace name and passes the same map down to every child. Each
 * instance also takes a distinct Id from a shared counter and holds footnote and linked-element
 * lists.
 */
using System.Collections.Generic;
using System.Xml;

namespace Dalronia.Xml.Document.Elements
{
	using ValueBuilder = Dalronia.TextBuilder;
	using FoNode = Dalronia.Xml.ElementNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class FoElement : FoNode
	{
		public FoElement(QualifiedName context, IXmlNode parent, XmlTree document)
			: base(context, parent, document)
		{
		}

		public override void WriteTo(XmlWriter writer, IDictionary<string, string> prefixes)
		{
			string name;
			// The "fo" prefix is used when the element has no namespace or its namespace is
			// missing from the map.
			if (elementName.Namespace == null || !prefixes.TryGetValue(elementName.Namespace.Name, out name))
			{
				name = "fo";
			}
			writer.WriteStartElement(name, elementName.LocalName.Name, elementName.Namespace == null ? null : elementName.Namespace.Name);

			ValueBuilder sb;
			foreach (KeyValuePair<AttributeName, AttributeValue> pair in attributeMap)
			{
				// A fresh builder for each attribute keeps one value's text from running into the
				// next.
				sb = new ValueBuilder();
				pair.Value.ToString(sb);
				// An empty namespace counts as no namespace, so the attribute is written without a
				// prefix. A namespaced attribute is written only when the map has a prefix for it,
				// and otherwise it is skipped.
				if (pair.Key.Namespace != null && pair.Key.Namespace.Length > 0)
				{
					if (prefixes.TryGetValue(pair.Key.Namespace.Name, out name))
					{
						writer.WriteAttributeString(name, pair.Key.LocalName.Name, pair.Key.Namespace.Name, sb.ToString());
					}
				}
				else
				{
					writer.WriteAttributeString(pair.Key.LocalName.Name, sb.ToString());
				}
			}
			foreach (IXmlNode child in children)
			{
				child.WriteTo(writer, prefixes);
			}
			writer.WriteEndElement();
		}

        /// <summary>
        /// Looks only at direct children that are FoElement. Each one is compared with the name
        /// using ==, and every child is scanned. A second match throws at once. For example, two
        /// children with the same name throw at the second one, and no match throws "not found".
        /// </summary>
        public FoElement this[QualifiedName name]
        {
            get 
            {
                FoElement bd = null;
                foreach (IXmlNode c in children)
                {
                    FoElement n = c as FoElement;
                    if (n != null && n.elementName == name)
                    {
                        if (bd == null)
                        {
                            bd = n;
                        }
                        else
                        { 
                            throw new XmlException(string.Format("Child {0} is duplicated", name));
                        }
                    }
                } 
                if (bd != null) return bd;
                throw new XmlException(string.Format("Child {0} is not found", name));
            }
        }

        public int NameLength
        {
            get { return Name.LocalName.Length; }
        }

        public override string ToString()
        {
            return string.Format("fo:{0}", elementName.LocalName);
        }

        private static int lastId;
        /// <summary>
        /// Interlocked.Increment on the shared static counter gives each instance its own number,
        /// even when instances are built on several threads. The first instance gets 1.
        /// </summary>
        private readonly int id = System.Threading.Interlocked.Increment(ref lastId);

        /// <summary>
        /// A number that tells this element from every other (the key of the cross-reference maps).
        /// </summary>
        public int Id
        {
            get { return id; }
        }

        /// <summary>
        /// The footnotes collected under this element (the nearest open ancestor of a footnote).
        /// </summary>
        public List<IXmlNode> Footnotes { get; set; }

        /// <summary>
        /// Elements whose references are registered when this element's box is placed.
        /// </summary>
        public List<IXmlNode> LinkedElements { get; set; }

        internal bool HasAttributes
        {
            // True only when the attribute map exists and bit value 8 of depth is set.
            get { return attributeMap != null && (depth & 8) != 0; }
        }
    }
}
