using ImageMarker = Dalronia.Xml.INamedAttribute;
using ElementName = Dalronia.Xml.PropertyName;
using System.Collections;
using Dalronia.Xml.FO.Formatting;

namespace Dalronia.Xml.FO.Core.PageMasters
{
	/// <summary>
	/// Карта регионов для страницы определённого типа
	/// определяет размещаемые регионы документа (наборы flow-объектов)
	/// </summary>
	internal class FlowMap
	{
        private IDictionary flows;

		private Dalronia.Xml.FO.Formatting.Elements.FoElement pageSequence;

		/// <summary>
		/// This constructor leaves flows null. It is only used by Clone, which fills flows straight
		/// after.
		/// </summary>
		private FlowMap(Dalronia.Xml.FO.Formatting.Elements.FoElement pageSequence)
		{
			this.pageSequence=pageSequence;
		}

		/// <summary>
		/// Инициализирует экземпляр объекта
		/// </summary>
		/// <param name="pageSequence">элемент, содержащий flow-регионы</param>
		public FlowMap(Dalronia.Xml.FO.Formatting.Elements.FoElement pageSequence, Dalronia.Core.ProgressTracker progress)
		{
			this.pageSequence = pageSequence;

			flows = new Hashtable();
			if (this.pageSequence != null && this.pageSequence.Contents != null )
			{
				// Every child of the page sequence is cast to FoElement, so any other kind of
				// child makes the loop throw.
				foreach(Dalronia.Xml.FO.Formatting.Elements.FoElement flowElement in this.pageSequence.Contents)
				{
					ImageMarker flowNameAttr = flowElement[XslFoSchema.FlowNameAttribute] as ImageMarker;
					// A flow without a flow-name is registered under the shared default name key.
					ElementName flowName = flowNameAttr == null ? pageSequence.Context.Factory.NameTable[""] : flowNameAttr.Name;

					// For duplicate flow names, the first flow is kept and later ones are only
					// reported.
					if (flows.Contains(flowName)) 
					{
						progress.Warnings.Add(new Dalronia.Core.Warning("Flow object with such flow-name already exists in page-sequence.", "FO", Dalronia.Xml.FO.ErrorLocation.Create(flowElement)));
						continue;					
					}
					MarkerState flow = MarkerState.Create(flowElement);
					// Flows for which no state can be created are not registered, so lookups
					// return null for them.
					if (flow != null) 
					{
						flows[flowName] = flow;
					}
				}
			}
		}

		/// <summary>
		/// Проверяет, что настоящая карта не содержит ни одного из перечисленных аккумуляторов
		/// </summary>
		/// <returns>Значение true, если такие аккумуляторы отсутствуют; в противном случае - значение false</returns>
		public bool IsSatisfied(FoDocumentRenderer renderer, System.Collections.ICollection assignments)
		{
			// The result is true only when every non-empty assignment names at least one flow that
			// should stop. An empty collection gives true. A missing flow counts as not stopping.
			bool res = false;
			foreach(FlowAssignment assignment in assignments)
			{
				foreach(ElementName flowName in assignment.FlowNames)
				{
					res = true;
					MarkerState fo = this[flowName];
					if (fo!=null && fo.ShouldStop(renderer))
					{
						res = false;
						break;
					}
				}
				if (res)
				{
					break;
				}
			}
			return !res;
		}

		/// <summary>
		/// Запускает обработку карты регионов 
		/// </summary>
		public void ResetFlows(FoDocumentRenderer renderer)
		{
			// Flows are advanced in hashtable order, which is unspecified.
			foreach(MarkerState flow in flows.Values) 
			{
				flow.Advance(renderer);
			}
		}

		/// <summary>
		/// Возвращает flow-регион - набор flow-объектов определённого назначения
		/// </summary>
		public MarkerState this[ElementName name]
		{
			get
			{
				// An unknown name gives null rather than an exception.
				return this.flows[name] as MarkerState;
			}
		}

		public Dalronia.Xml.FO.Formatting.Elements.FoElement PageSequence
		{
			get
			{
				return this.pageSequence;
			}
		}

		/// <summary>
		/// Проверяет, что настоящая карта содержит flow-объекты, ассоциированные с данным аккумулятором
		/// </summary>
		public bool HasContent(FoDocumentRenderer renderer) 
		{
			foreach(MarkerState flow in flows.Values) 
			{
				if (flow.HasPendingContent(renderer))
				{
					return true;
				}
			}
			return false;
		}

		public FlowMap Clone()
		{
			// The page sequence is shared with the original, while each flow state is cloned so
			// that advancing the copy leaves the original unchanged.
			FlowMap res = new FlowMap(pageSequence);
			res.flows = new Hashtable();
			foreach (DictionaryEntry e in flows)
			{
				res.flows[e.Key] = (e.Value as MarkerState).Clone();
			}
			return res;
		}
	}
}
