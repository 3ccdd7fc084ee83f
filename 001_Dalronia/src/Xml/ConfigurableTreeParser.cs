/*
 * Parses an XML reader into an ElementInfo by calling handlers that the Add methods register with
 * the XmlTreeParser base, keyed by name and parent ids. Both constructors switch the shared name
 * table to case-insensitive matching. Names and namespaces are registered through AddName and
 * AddNamespace. Parse then skips to the first element and hands it to the root handler.
 */
namespace Dalronia.XML
{
	using System;
	using System.Collections;
	using System.Xml;

	internal class ConfigurableTreeParser : XmlTreeParser
	{
		public ConfigurableTreeParser(XmlTreeParser.HandlerMode mode, Dalronia.Collections.NameTable names, int capacity) : 
				base(mode, names, capacity)
		{
			this.Names.IgnoreCase = true;
		}

		public ConfigurableTreeParser(XmlTreeParser.HandlerMode mode, Dalronia.Collections.NameTable names) : 
				base(mode, names)
		{
			this.Names.IgnoreCase = true;
		}

		protected override ElementInfo Parse(XmlReaderBase xml)
		{
			if (xml == null)
			{
				throw new ArgumentNullException("xml");
			}

			// The reader's tag cache is created on first use and kept for later calls with the
			// same reader.
			if(object.ReferenceEquals(xml.TagCache, null))
			{
				xml.TagCache = new Hashtable();
			}

			// Non-element nodes before the root are skipped; a reader that ends before any element
			// yields null rather than an empty ElementInfo.
			while(xml.NodeType != XmlNodeType.Element)
			{
				if (!xml.Read())
				{
					return null;
				}
			}

			ElementInfo info = new ElementInfo();

			QualifiedName name = xml.Element;

			GetElementHandler(null, name).Invoke(xml, info, null);
			return info;	
		}
		
		public void AddName(string name, int id)
		{
			Names.Add(name, id);
		}

		public void AddProperties(int elementId, int parentId, params int[] childIds)
		{
			SetElementHandlers(elementId, parentId, new XmlTreeParser.ElementParseHandler(ParseElement), childIds);
		}

		public void AddProperties(int namespaceId, int nameId, int parentNamespaceId, int parentNameId)
		{
			SetElementHandler(namespaceId, nameId, parentNamespaceId, parentNameId, new XmlTreeParser.ElementParseHandler(ParseElement));
		}

		public void AddValues(int elementId, int parentId, params int[] valueIds)
		{
			SetAttributeHandlers(elementId, parentId, new XmlTreeParser.AttributeParseHandler(ParseAttribute), valueIds);
		}

		public void AddValues(int namespaceId, int nameId, int parentNamespaceId, int parentNameId)
		{
			SetAttributeHandler(namespaceId, nameId, parentNamespaceId, parentNameId, new XmlTreeParser.AttributeParseHandler(ParseAttribute));
		}

		public void AddProperty(int elementId, int parentId)
		{
			// Namespace ids of 0 are passed for both the element and its parent.
			SetElementHandler(0, elementId, 0, parentId, new XmlTreeParser.ElementParseHandler(ParseElement));
		}

		public void AddValueList(int parentId, params int[] valueIds)
		{
			foreach (int valueId in valueIds)
			{
				SetElementHandler(valueId, Depth, parentId, 0, new XmlTreeParser.ElementParseHandler(ParseText));
			}
		}

		public void AddNamespace(string uri, int id)
		{
			RegisterNamespace(uri, id);
		}
	}
}
