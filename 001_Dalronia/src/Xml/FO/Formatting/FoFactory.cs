/*
 * Specializes the generic XML element-tree factory for XSL-FO. It uses the schema's name tables,
 * builds FoElement nodes that share an ElementContext root, and sends attribute values to the
 * property descriptors attached to their names. Child elements and text nodes are dropped when
 * FilterMatrix disallows them under their parent, and whitespace becomes flagged text elements.
 * Parse must run first: it sets ParseContext and FlowRoot, which the other methods rely on. It
 * accepts only a document whose first element has the local name "root", and it turns any
 * exception into an Error entry and a null result.
 */
using ContentNode = Dalronia.Xml.IDocumentElement;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using ElementName = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
using System;
using System.Collections;
using System.Xml;

using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Formatting
{
	/// <summary>
	/// Фабрика элементов FO-документа
	/// </summary>
	internal class FoFactory : Dalronia.Xml.ElementTree.Factory
	{
		public readonly System.Collections.Hashtable FlowObjectRegistry = new System.Collections.Hashtable();
		/// <summary>
		/// A font match cache built over the given font query and exposed as AreaTreeBuilder.
		/// </summary>
		private Dalronia.Drawing.Fonts.FontMatchCache _skf;
		private Dalronia.Drawing.Fonts.IFontQuery fontQuery;
		#region Конструкторы
		/// <summary>
		/// Инициализирует экземпляр фабрики
		/// </summary>
		/// <param name="reader">Ридер xml-потока</param>
		/// <param name="fonts">источник шрифтов</param>
        public FoFactory(XmlReader reader, Dalronia.Drawing.Fonts.IFontQuery fonts)
			: base(Dalronia.Xml.FO.Formatting.XslFoSchema.AttributeTable, Dalronia.Xml.FO.Formatting.XslFoSchema.ElementTable, reader)
		{
			fontQuery = fonts;
			_skf = new Dalronia.Drawing.Fonts.FontMatchCache(fonts);
		}
		#endregion

		#region Интерфейсные свойства
		public Dalronia.Drawing.Fonts.FontMatchCache AreaTreeBuilder
		{
			get { return _skf; }
		}
		#endregion

		#region Интерфейсные методы
		/// <summary>
		/// Выводит сообщение об ошибке в журнал
		/// </summary>
		/// <param name="message">текст сообщения</param>
		///<param name="source">Ссылка на объект-источник ошибки</param>
		public override void OnWarning(object source, string message)
		{
			// Needs ParseContext, which is set only by Parse, so warnings can be recorded only
			// once parsing has begun.
			this.ParseContext.Warnings.Add(new Dalronia.Core.Warning(message, "FO", source));
		}

        public override IAttributeValue ParseAttribute(ElementName name, IXmlElement element, IAttributeCollection attributes, string value)
		{
			// The value is trimmed before any handler sees it, including the base string fallback.
			// For example, " 12pt " arrives as "12pt".
			value = value.Trim();
			// The schema attribute table attaches a property descriptor to a name through its
			// Value. When there is none, the base handler table is tried, then a plain string.
			Dalronia.Xml.FO.Attributes.PropertyDescriptor2 atf = name.Value as Dalronia.Xml.FO.Attributes.PropertyDescriptor2;

			if (atf != null) 
			{
				return atf.Definition(name, element, this, attributes, value);
			}

			return base.ParseAttribute(name, element, attributes, value);
		}

		/// <summary>
		/// Создает XML-элемент, разбирая входящий поток
		/// </summary>
		/// <returns>структуру XML-элемента</returns>
		public override IXmlElement CreateElement(ElementName name, IXmlElement parent, object state)
		{
			if (parent != null) 
			{
				// FilterMatrix decides whether this child name is allowed under the parent's name.
				// If not, Skip moves the reader past the whole child subtree, and the null result
				// means the base loop adds nothing to the parent's contents.
				Elements.Filter lookup = Elements.FilterMatrix.Get(parent.Name, name);
				if (lookup == Elements.Filter.None) 
				{
					xmlReader.Skip();
					return null;
				}
			}

			// The root has a null parent, so it is never filtered. Every element receives FlowRoot
			// as its shared context.
			Dalronia.Xml.ElementTree.Element element = new Dalronia.Xml.FO.Formatting.Elements.FoElement(name, parent, FlowRoot, lineInfo); 
			return ParseElementContent(element, parent, state);
		}

		/// <summary>
		/// Null until Parse creates the root context.
		/// </summary>
		protected Dalronia.Xml.FO.Formatting.Elements.ElementContext FlowRoot;

		/// <summary>
		/// Разбирает xml-документ
		/// </summary>
		/// <returns>структуру исходного документа</returns>
        public override ContentNode Parse(Dalronia.Core.ProgressTracker progress)
		{
			this.ParseContext = progress;
			progress.StartStage("Parsing FO",0);
			try
			{
				//переходим к узлу <root> - корневому элементу основного namespace xslfo
				do{ } while (xmlReader.NodeType != System.Xml.XmlNodeType.Element && xmlReader.Read());

				if (this.xmlReader.NodeType == System.Xml.XmlNodeType.Element) 
				{
					// Only the local name is compared, so any prefix or namespace with the local
					// name "root" is accepted.
					if (xmlReader.LocalName!="root")
					{
						throw new Exception("fo:root is not top node.");
					}
					ElementName key = this.ElementNameTable[this.xmlReader.LocalName];
				
					if (this.ElementHandlers != null)
					{
						// A handler registered for the root name takes over the whole parse, and
						// FlowRoot is then not set by this method.
						object o = this.ElementHandlers[key];
						if (o != null) 
						{
							IElementFactory xf = o as IElementFactory;
							if (xf != null) 
							{
								return xf.Parse(key, this.xmlReader, this, null, null,this.lineInfo) as ContentNode;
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
				
					// The root context carries the progress tracker and this factory. It is also
					// stored in Root so that base-class code sees the same node.
					this.FlowRoot = new Dalronia.Xml.FO.Formatting.Elements.ElementContext(key, null, this.lineInfo, progress, this);
					this.Root = this.FlowRoot;
					ParseElementContent(this.FlowRoot, null, null);
					progress.EndStage();
					return this.FlowRoot;
				}
				progress.EndStage();
				return null;
			}
			catch (Exception ex)
			{
				// Any failure, including the non-root check above, ends the stage and is logged as
				// an Error in the warnings list. The caller gets null rather than an exception.
				progress.EndStage();
				progress.Warnings.Add(new Dalronia.Core.Error("Invalid fo file : "+ex.Message,"FO"));
				return null;
			}
		}

        public virtual IXmlElement CreateTextNode(IXmlElement parent, string value, object state)
		{
			// Unlike the override below, this overload takes the text explicitly and applies
			// neither the filter check nor the whitespace handling.
			Dalronia.Xml.FO.Formatting.Elements.TextElement text = new Dalronia.Xml.FO.Formatting.Elements.TextElement(parent, this.FlowRoot, this.lineInfo, value, 10);
			text.SetContents(null, null, this.ParseContext);
			return text;
		}

        public override IXmlElement ParseChildElement(IXmlElement parent, object state)
		{
            ElementName key = this.ElementNameTable[this.xmlReader.LocalName];
			object fac = key.Value;
			if (fac != null) 
			{
				IElementFactory xf = fac as IElementFactory;
				if (xf != null) 
				{
					// Follows the base dispatch, but hands the handler the parent as FoElement and
					// FlowRoot as the context. Names without a handler fall through to
					// CreateElement, where filtering happens.
					return xf.Parse(key, this.xmlReader, this, parent as Dalronia.Xml.FO.Formatting.Elements.FoElement, this.FlowRoot, this.lineInfo); 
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

        public override IXmlElement CreateTextNode(IXmlElement parent, object state)
		{
			// Text that the filter disallows is dropped by returning null. No Skip is needed,
			// because the base content loop calls Read after every text node.
			if (Dalronia.Xml.FO.Formatting.Elements.FilterMatrix.Get(parent.Name, Dalronia.Xml.FO.Formatting.XslFoSchema.TextElement) == Elements.Filter.None) 
			{
				return null;
			}

			Dalronia.Xml.FO.Formatting.Elements.TextElement text;

			if (this.xmlReader.NodeType == XmlNodeType.Whitespace || this.xmlReader.NodeType == XmlNodeType.SignificantWhitespace)
			{
				Dalronia.Xml.FO.Formatting.Elements.FoElement pa = parent as Dalronia.Xml.FO.Formatting.Elements.FoElement;
				bool preserveSpace = false;
				if (pa != null) 
				{
					// Whitespace is preserved unless the parent's white-space-treatment value has
					// Type 2. A parent that is not an FoElement leaves preserveSpace false.
					preserveSpace = !(pa[Dalronia.Xml.FO.Formatting.XslFoSchema.WhiteSpaceTreatmentAttribute].Type == 2);
				}

				text = new Dalronia.Xml.FO.Formatting.Elements.FlaggedTextElement(parent, this.FlowRoot, this.lineInfo, this.xmlReader.Value, preserveSpace, 10);
			}
			else
			{
				text = new Dalronia.Xml.FO.Formatting.Elements.TextElement(parent, this.FlowRoot, this.lineInfo, this.xmlReader.Value, 10);
			}
			// Text nodes have no attributes or children, so both arguments are null.
			text.SetContents(null, null, this.ParseContext);
			return text;
		}
		#endregion
	}
}
