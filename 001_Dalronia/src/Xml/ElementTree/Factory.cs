using System.Collections;
using System.Xml;

namespace Dalronia.Xml.ElementTree
{
	using ElementName = Dalronia.Xml.PropertyName;
	using ContentNode = Dalronia.Xml.IDocumentElement;
	using ResolveContext = Dalronia.Xml.ElementTree.LengthContext;
	using ElementCreator = Dalronia.Xml.ElementTree.ElementFactory;
	using AttributeCreator = Dalronia.Xml.ElementTree.AttributeFactory;

	/// <summary>
	/// Реализует базовый функционал создания и разбора элементов xml-документа
	/// </summary>
	internal class Factory : Dalronia.Xml.Parsing.IParserContext
	{
		#region Конструкторы
		
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="attributeNames">таблица имён атрибутов</param>
		/// <param name="elementNames">таблица имён элементов</param>
		/// <param name="reader">ридер xml-потока</param>
		public Factory(NameTable attributeNames, NameTable elementNames, System.Xml.XmlReader reader)
		{
			// A null table is replaced by a new empty one, so the name lookups below never need a
			// null check.
			AttributeNameTable = attributeNames == null ? new NameTable() : attributeNames;
			ElementNameTable = elementNames == null ? new NameTable() : elementNames;
			xmlReader = reader;
			if (reader != null)
			{
				// Line info comes from the reader itself or, for a validating reader, from the
				// reader it wraps. It stays null when neither provides it, and elements are then
				// built without positions.
				lineInfo = (reader is System.Xml.IXmlLineInfo) ?
					reader as System.Xml.IXmlLineInfo :
					((reader is System.Xml.XmlValidatingReader) ?
						((reader as System.Xml.XmlValidatingReader).Reader as System.Xml.IXmlLineInfo) : null);
			}
		}

		#endregion

		#region Интерфейсные свойства
		/// <summary>
		/// Возвращает таблицу имён
		/// </summary>
        public NameTable NameTable
		{
			// This table is separate from the element and attribute tables. Names looked up here
			// do not resolve to element or attribute handlers.
			get { return _namespaces; }
		}

		/// <summary>
		/// Возвращает или задает исходные данные
		/// </summary>
		public Dalronia.Core.Source CurrentSource
		{
			get { return _src; }
			set { _src = value; }
		}

		/// <summary>
		/// Возвращает общие данные разбора
		/// </summary>
        public System.Collections.Hashtable SharedData
		{
			get { return ids; }
		}

		/// <summary>
		/// Возвращает ридер
		/// </summary>
		public System.Xml.XmlReader Reader
		{
			get { return xmlReader; }
		}

		/// <summary>
		/// Возвращает информацию о позиции в исходном тексте XML-документа
		/// </summary>
        public System.Xml.IXmlLineInfo LineInfo
		{
			get { return lineInfo; }
		}

		/// <summary>
		/// Возвращает разобранную структуру исходного XML-документа
		/// </summary>
        public ContentNode CurrentRoot
		{
			get { return Root; }
		}

		/// <summary>
		/// Выводит сообщение об ошибке в журнал
		/// </summary>
		///<param name="source">Ссылка на объект-источник ошибки</param>
		/// <param name="message">текст сообщения</param>
        public virtual void OnWarning(object source, string message)
		{
		}

		/// <summary>
		/// Создает XML-элемент, разбирая входящий поток
		/// </summary>
		/// <param name="name">имя элемента</param>
		/// <param name="parent">родительский элемент</param>
		/// <param name="state">состояние разбора</param>
		/// <returns>Разобранную структуру xml-элемента</returns>
		public virtual IXmlElement CreateElement(ElementName name, IXmlElement parent, object state)
		{
			// The element is created before its content is read so that attribute and child
			// parsers already see their parent.
			Element result = new Element(name, parent, Root, lineInfo);
			return ParseElementContent(result, parent, state);
		}

        /// <summary>
        /// The reader must be on the element's start tag. On return it has moved past the element's
        /// end tag, or past the empty tag.
        /// </summary>
        public IXmlElement ParseElementContent(IXmlElement element, IXmlElement parent, object state)
		{
			IAttributeCollection attrs = null;
			// Attributes is left null when the element has none. An attribute whose parser returns
			// null is dropped, and a repeated name keeps the last value.
			if (xmlReader.MoveToFirstAttribute())
			{
                attrs = new AttributeCollection2(AttributeNameTable);
				ElementName name = AttributeNameTable[xmlReader.Name];
                FO.IAttributeValue attr = ParseAttribute(name, element, attrs, xmlReader.Value);
				if (attr != null)
				{
					attrs[name] = attr;
				}
			
				while (xmlReader.MoveToNextAttribute())
				{
					name = AttributeNameTable[xmlReader.Name];
					attr = ParseAttribute(name, element, attrs, xmlReader.Value);
					if (attr != null) attrs[name] = attr;
				}
				// This puts the reader back on the element node. Without it, IsEmptyElement and
				// NodeType below would describe the last attribute instead of the element.
				xmlReader.MoveToElement();
			}
			else
			{
				attrs = null;
			}
			element.Attributes = attrs;

			System.Collections.IList contents = null;

			// For an empty tag such as <a/> no child loop runs: one Read moves past it and the
			// contents stay null.
			if (!xmlReader.IsEmptyElement && xmlReader.NodeType != System.Xml.XmlNodeType.EndElement)
			{
				contents = new System.Collections.ArrayList();
				xmlReader.Read();

				// The element branch does not call Read itself. The child parser must consume the
				// child up to and past its end tag, or this loop will not move forward.
				while (xmlReader.NodeType != System.Xml.XmlNodeType.EndElement)
				{
					switch(xmlReader.NodeType) 
					{
						case System.Xml.XmlNodeType.Element :
							IXmlElement ch = ParseChildElement(element, state);
							if (ch != null) 
							{
								ch.Load(contents, element as Element, state, this);
							}
						break;

						case System.Xml.XmlNodeType.Text :
						case System.Xml.XmlNodeType.CDATA :
						case System.Xml.XmlNodeType.Whitespace :
						case System.Xml.XmlNodeType.SignificantWhitespace :
							IXmlElement text = CreateTextNode(element, state);
							if (text != null) 
							{	
								text.Load(contents, element as Element, state, this);
							}
							// Text nodes are advanced here because CreateTextNode only reads the
							// current value.
							xmlReader.Read();
						break;
						// Comments, processing instructions and other node kinds are skipped and
						// never added to the contents.
						default:
							xmlReader.Read();
						break;
					}
				}
				//инициализация чтения следующего элемента
				try
				{
					// This moves past this element's end tag. Exceptions from this read are
					// ignored for the root element, so a read that fails at the end of the input
					// does not discard the parsed element.
					xmlReader.Read();
				}
				catch
				{
					if (parent != null) throw;
				}
			}
			else
			{
				xmlReader.Read();
				contents = null;
			}
			
			// SetContents may return a different element or null, and that result is what the
			// caller receives.
			return element.CreateElement(attrs, contents, ParseContext);
		}

		/// <summary>
		/// Возвращает таблицу имён обрабатываемых элементов
		/// </summary>
        public NameTable ElementNames
		{
			get { return ElementNameTable; }
		}

		/// <summary>
		/// Возвращает или задает контекст разрешения значений
		/// </summary>
        public ResolveContext Resolver
		{
			get { return _resolver; }
			set { _resolver = value; }
		}

		/// <summary>
		/// Возвращает таблицу имён обрабатываемых атрибутов
		/// </summary>
		public NameTable AttributeNames
		{
			get { return AttributeNameTable; }
		}
		/// <summary>
		/// Возвращает контекст разбора
		/// </summary>
		public Dalronia.Core.ProgressTracker Context
		{
			get { return this.ParseContext; }
		}
		#endregion

		/// <summary>
		/// Разбирает xml-документ
		/// </summary>
		/// <returns>структуру исходного документа</returns>
        public virtual ContentNode Parse(Dalronia.Core.ProgressTracker progress)
		{
			this.ParseContext = progress;

			//переходим к первому элементу документа
			do{ } while (xmlReader.NodeType != System.Xml.XmlNodeType.Element && xmlReader.Read());

			if (this.xmlReader.NodeType == System.Xml.XmlNodeType.Element) {
				ElementName key = this.ElementNameTable[this.xmlReader.LocalName];

				
				// A handler registered for the root name replaces the default root parsing
				// completely. Root and the contents loop are then left to that handler.
				if (this.ElementHandlers != null)
				{
					object o = this.ElementHandlers[key];
					if (o != null) 
					{
						ElementCreator xf = o as ElementCreator;
						if (xf != null) 
						{
							return xf.Invoke(key, this.xmlReader, this, null, null, this.lineInfo) as ContentNode;
						}
						else 
						{
							Dalronia.Xml.Parsing.ElementBuilder ff = o as Dalronia.Xml.Parsing.ElementBuilder;
							if (ff != null) 
							{
								return ff.Invoke(key, null, this, null) as ContentNode;
							}
						}
					}
				}
				
				this.Root = new FactoryElement(key, this.lineInfo, this);
				ParseElementContent(this.Root as Element, null, null);

				return this.Root;
			}
			return null;
		}

        public virtual IXmlElement ParseChildElement(IXmlElement parent, object state)
		{
			// The local name is used, so a namespace prefix does not affect which handler or table
			// entry is chosen.
			ElementName key = this.ElementNameTable[this.xmlReader.LocalName];
			object fac = key.Value;

			if (fac != null) 
			{
				ElementCreator xf = fac as ElementCreator;
				if (xf != null) 
				{
					return xf.Invoke(key, this.xmlReader, this, parent, this.Root, this.lineInfo); 
				}
				else 
				{
					Dalronia.Xml.Parsing.ElementBuilder ff = fac as Dalronia.Xml.Parsing.ElementBuilder;
					if (ff != null) 
					{
						return ff.Invoke(key, parent, this, state); 
					}
				}
			}
			
			return this.CreateElement(key, parent, state);
		}

        public virtual IXmlElement CreateTextNode(IXmlElement parent, object state)
		{
			// Text nodes are keyed by the reader's Name, whereas elements above use LocalName.
			ElementName key = this.ElementNameTable[this.xmlReader.Name];
			object fac = key.Value;

			if (fac != null) 
			{
				ElementCreator xf = fac as ElementCreator;
				if (xf != null) 
				{
                    return xf.Invoke(key, this.xmlReader, this, parent, this.Root, this.lineInfo);
				}
				else 
				{
                    Dalronia.Xml.Parsing.ElementBuilder ff = fac as Dalronia.Xml.Parsing.ElementBuilder;
					if (ff != null) 
					{
						return ff.Invoke(key, parent, this, state); 
					}
				}
			}
			
			// The default text node takes the reader's current value and has no attributes or
			// children.
			TextElement text = new TextElement(key, parent, this.Root, this.lineInfo, this.xmlReader.Value);
			text.SetContents(null, null, this.ParseContext);
			return text;
		}

        /// <summary>
        /// A handler registered in AttributeHandlers takes precedence. Otherwise the raw value is
        /// stored as a string attribute.
        /// </summary>
        public virtual FO.IAttributeValue ParseAttribute(ElementName name, IXmlElement element, IAttributeCollection attributes, string value)
		{
			if (this.AttributeHandlers != null) 
			{
			
                AttributeCreator xf = this.AttributeHandlers[name] as AttributeCreator;
				if (xf != null) 
				{
					return xf.Invoke(name, element, this, attributes, value); 
				}
			}

			return CreateStringAttribute(name, element, this, attributes, value, this.lineInfo);
		}

		/// <summary>
		/// Представляет значение атрибута в виде строки
		/// </summary>
		/// <param name="attr">имя атрибута</param>
		/// <param name="value">значение атрибута</param>
		public static FO.IAttributeValue CreateStringAttribute(ElementName attr, IXmlElement element, Factory factory, IAttributeCollection attrsCollection, string value, System.Xml.IXmlLineInfo lineInfo)
		{
			// Only the value is kept. The name, element, collection and position are ignored.
			return new String(value);
		}

        #region Поля
        /// <summary>
		/// Исходные данные
		/// </summary>
		private Dalronia.Core.Source _src;

		/// <summary>
		/// Ридер документа
		/// </summary>
		protected System.Xml.XmlReader xmlReader;
		
		/// <summary>
		/// Информация о позиции в исходном тексте документа
		/// </summary>
		protected System.Xml.IXmlLineInfo lineInfo;

		protected ContentNode Root;//корневой элемент документа

		/// <summary>
		/// Таблица имён обрабатываемых атрибутов
		/// </summary>
		protected readonly NameTable AttributeNameTable;

		/// <summary>
		/// Таблица имён обрабатываемых элементов
		/// </summary>
		protected readonly NameTable ElementNameTable;
		
		/// <summary>
		/// Таблица фабрик элементов, специфичных для разбираемого документа
		/// </summary>
		protected System.Collections.IDictionary ElementHandlers;
		
		/// <summary>
		/// Таблица фабрик атрибутов, специфичных для разбираемого документа
		/// </summary>
		protected System.Collections.IDictionary AttributeHandlers;

        /// <summary>
        /// Общие данные разбора
        /// </summary>
        private System.Collections.Hashtable ids = new System.Collections.Hashtable();

		/// <summary>
		/// Контекст разбора
		/// </summary>
		protected Dalronia.Core.ProgressTracker ParseContext = null;
		/// <summary>
		/// This table is created per factory instance and is not shared with the schema tables.
		/// </summary>
		private NameTable _namespaces = new NameTable();

		/// <summary>
		/// Контекст разрешения значений
		/// </summary>
		private ResolveContext _resolver = new LengthContext();
        
		#endregion

    }
}
