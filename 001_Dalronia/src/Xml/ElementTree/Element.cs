/*
 * Base node of the element tree. It keeps the element's name, the owning document context, the
 * parent, a child list, an attribute collection and the source position. Children are set directly
 * through Contents or through SetContents. IXmlElement.CreateElement forwards to SetContents, so
 * an override of SetContents also changes what CreateElement returns.
 */
using System.Collections;
using System.Xml;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Unicode;

namespace Dalronia.Xml.ElementTree
{
	using ElementName = Dalronia.Xml.PropertyName;
	using ContentNode = Dalronia.Xml.IDocumentElement;

	internal class Element: IXmlElement, IXmlLineInfo
	{
		public Element(ElementName name, IXmlElement parentElement, ContentNode context, IXmlLineInfo lineInfo)
		{
			parent = parentElement;
			elementContext = context;
			elementName = name;
			// When lineInfo is null or reports no position, line and column keep their default of
			// 0.
			if(lineInfo != null && lineInfo.HasLineInfo())
			{
				line = lineInfo.LineNumber;
				column = lineInfo.LinePosition;
			}
		}
        public ElementName Name { get { return elementName; } }
		public ContentNode Context{get{return elementContext;}}
        public IXmlElement Parent{get{return parent;}}

		public IList Contents{get{return contents;} set{contents = value;}}

		/// <summary>
		/// Empty in the base class; derived elements override it to decide whether to add
		/// themselves to list.
		/// </summary>
		public virtual void Load(IList list, Element parentElement, object state, Dalronia.Xml.Parsing.IParserContext loader)
		{}
		public virtual IAttributeCollection Attributes{get{return attributeSet;} set{attributeSet = value;}}
		
		public virtual IXmlElement SetContents(IAttributeCollection attributes, IList items, Dalronia.Core.ProgressTracker progress)
		{
			contents = items;
			return this;
		}

		IDocumentElement IXmlElement.Owner{get{return elementContext;}}
		IXmlElement IXmlElement.CreateElement(IAttributeCollection attributes, IList items, Dalronia.Core.ProgressTracker progress)
		{
			return SetContents(attributes, items, progress);
		}

		public int LineNumber{get{return line;}}
		public int LinePosition{get{return column;}}
		public bool HasLineInfo(){return true;}

		protected ElementName elementName;
		protected ContentNode elementContext;
		protected IXmlElement parent;
		protected IList contents;
		protected IAttributeCollection attributeSet;
		protected int line, column;
	}
}
