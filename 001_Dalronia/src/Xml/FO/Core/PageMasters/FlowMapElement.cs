/*
 * Represents the flow-map element of an FO document, which supplies the list of FlowAssignment
 * objects used to fill a page. An explicit flow-map is parsed through FlowMapParser: the parser
 * builds the element, and the factory's ParseElementContent reads its attributes and children.
 * SetContents stores the children as the assignment list and takes the target flow name from the
 * flow-map-name attribute. ImplicitFlowMapElement stores nothing and builds its assignments on
 * demand from the page-sequence's flow and static-content children. GetMappings is the single
 * entry point for both kinds.
 */
using ImageMarker = Dalronia.Xml.INamedAttribute;
using ElementName = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
using System.Collections;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Flow.Iterators;

namespace Dalronia.Xml.FO.Core.PageMasters
{
	/// <summary>
	/// Элемент flow-map FO-документа - карта region'ов для заданного типа страницы
	/// </summary>
	internal class FlowMapElement : Dalronia.Xml.FO.Formatting.Elements.FoElement
	{
		/// <summary>
		/// Set only by SetContents, and only when the flow-map-name attribute is present; otherwise
		/// it stays null.
		/// </summary>
		private ElementName targetFlowName;

		/// <summary>
		/// Срабатывает по умолчанию и задаёт карту flow, по которой заполняется очередная страница FO-документа
		/// </summary>
        public class ImplicitFlowMapElement : FlowMapElement
        {
			/// <summary>
			/// Has no parent, context or line info. The ImplicitFlowMap property creates a new
			/// instance on each read.
			/// </summary>
			public ImplicitFlowMapElement() : base(XslFoSchema.FlowMapElement, null, null, null)
			{
			}

            /// <summary>
            /// Ignores the stored contents and rebuilds the list on every call. All flow children
            /// are added before any static-content children, whatever their order in the document.
            /// </summary>
            public override System.Collections.ICollection GetMappings(Dalronia.Xml.FO.Formatting.Elements.FoElement pageSequence)
			{
				System.Collections.IList l = new System.Collections.ArrayList();

				if (pageSequence.Contents != null) 
				{
					//формируем аккумуляторы для main регионов
					foreach(Dalronia.Xml.FO.Formatting.Elements.FoElement flowElement in pageSequence.Contents) 
					{
						if (flowElement.Name==XslFoSchema.FlowElement) 
						{
							ImageMarker flowNameAttr = flowElement[XslFoSchema.FlowNameAttribute] as ImageMarker;
							// A flow with no flow-name attribute gets the key for the empty string
							// in the name table, so every unnamed flow shares one key.
							ElementName flowName = flowNameAttr == null ? pageSequence.Context.Factory.NameTable[""] : flowNameAttr.Name;
							// Both arrays passed to FlowAssignment hold the same single flow name.
							l.Add(new FlowAssignment(new ElementName[]{flowName}, new ElementName[]{flowName}));
						}
					}
					//добавляем аккумуляторы для before/after-регионов
					foreach(Dalronia.Xml.FO.Formatting.Elements.FoElement flowElement in pageSequence.Contents) 
					{
						if (flowElement.Name==XslFoSchema.StaticContentElement) 
						{
							ImageMarker flowNameAttr = flowElement[XslFoSchema.FlowNameAttribute] as ImageMarker;
							ElementName flowName = flowNameAttr == null ? pageSequence.Context.Factory.NameTable[""] : flowNameAttr.Name;
							l.Add(new FlowAssignment(new ElementName[]{flowName}, new ElementName[]{flowName}));
						}
					}
				}
				return l;
			}
        }

		/// <summary>
		/// GetMappings returns these assignments unchanged.
		/// </summary>
		public FlowMapElement(FlowAssignment[] assignments) : base(XslFoSchema.FlowMapElement, null, null, null)
		{
			contents = assignments;
		}

		public FlowMapElement(ElementName name, IXmlElement parent, Dalronia.Xml.FO.Formatting.Elements.ElementContext context, System.Xml.IXmlLineInfo lineInfo) : base(name, parent, context, lineInfo)
		{
		}

		/// <summary>
		/// Формирует аккумуляторы flow-объектов в соответствии с картой регионов
		/// </summary>
		/// <param name="pageSequence">данный элемент карты регионов</param>
		/// <returns>Аккумуляторы flow-объектов</returns>
		public virtual System.Collections.ICollection GetMappings(Dalronia.Xml.FO.Formatting.Elements.FoElement pageSequence)
		{
			// Returns whatever SetContents or the array constructor stored, which can be null.
			return contents;
		}

		/// <summary>
		/// Задаёт карту flow-объектов для page-master
		/// </summary>
		/// <param name="attrs">атрибуты элемента карты flow-объектов</param>
		public override IXmlElement SetContents(IAttributeCollection attrs, System.Collections.IList items, Dalronia.Core.ProgressTracker progress)
		{
			// The items are stored before any check, so a rejected element still keeps them.
			contents = items;
			if (items == null || items.Count == 0) 
			{
				// No children means no usable mapping: a warning is logged and null is returned
				// instead of this element.
				progress.Warnings.Add(new Dalronia.Core.Warning("Invalid flow-map specified - using default implicit mapping.", "FO", Dalronia.Xml.FO.ErrorLocation.Create(this)));
				return null;
			}

			ImageMarker flowNameAttr = this[XslFoSchema.FlowMapNameAttribute] as ImageMarker;
			if (flowNameAttr != null) 
			{
				targetFlowName = flowNameAttr.Name;
			
			}	
			else 
			{
				// A missing flow-map-name attribute also yields null, but without a warning.
				return null;
			}
			return this;
		}

		public ElementName TargetFlowName
		{
			get{return targetFlowName;}
		}

		public static FlowMapElement ImplicitFlowMap
		{
			get{return new ImplicitFlowMapElement();}
		}

		public static IElementFactory Parser
		{
			// Each read creates a new parser instance.
			get{return new FlowMapParser();}
		}

		private class FlowMapParser : IElementFactory
		{
			FoElement IElementFactory.Parse(ElementName name, System.Xml.XmlReader reader, FoFactory factory, FoElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo)
			{
				// Builds the element itself and then lets the factory parse its attributes and
				// child content from the reader's current position.
				return factory.ParseElementContent(new FlowMapElement(name, parent, context, lineInfo), parent, null) as FoElement; 
			}

			AlignmentContext IElementFactory.CreateBox(FoElement element, AlignmentContext parentContext, LayoutState state)
			{
				// A flow-map takes no part in layout. It yields no box and no cursor, has no unit
				// kind, and is neither block-level nor inline-level.
				return
					null;
			}

			ContentCursor IElementFactory.CreateCursor(FoElement element, ContentCursor cursor, LayoutState state)
			{
				return null;
			}

			Dalronia.Unicode.UnitKind IElementFactory.GetUnitKind(FoElement element)
			{
				return Dalronia.Unicode.UnitKind.None;
			}

            bool IElementFactory.IsBlockLevel(FoElement element)
			{
				return false;
			}

            bool IElementFactory.IsInlineLevel(FoElement element)
			{
				return false;
			}

			ElementName IElementFactory.ElementName
			{
				get
				{
					return XslFoSchema.FlowMapElement;
				}
			}
		}
	}
}
