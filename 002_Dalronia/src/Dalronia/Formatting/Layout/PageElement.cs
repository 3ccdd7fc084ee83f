using System.Collections.Generic;
using Dalronia.Drawing;

namespace Dalronia.Formatting.Layout
{
    /// <summary>
    /// Представляет палитру свойств.
    /// </summary>
	public class PageElement : EmptyEnumerable
	{
		#region Поля.
		/// <summary>
		/// Maps each Tag to its CellLayout.
		/// </summary>
		[Dalronia.CodeMarkers.Tracked]
		private Dalronia.Collections.ChainedDictionary<Tag, CellLayout> items;
		#endregion
		#region Создание объекта.
		/// <summary>
		/// Инициализирует экземпляр объекта.
		/// </summary>
		public PageElement()
		{
			items = new Dalronia.Collections.ChainedDictionary<Tag, CellLayout>();
		}
		#endregion
		#region Реализация интерфейса EmptyEnumerable.
		/// <summary>
		/// Возвращает итератор для перебора элементов коллекции.
		/// </summary>
		/// <returns>Итератор.</returns>
		[Dalronia.CodeMarkers.Tracked]
		public override IEnumerator<CellLayout> GetEnumerator()
		{
			// Enumeration yields only the layouts, not their tags.
			return items.Values.GetEnumerator();
		}
		#endregion
		#region Методы.
		/// <summary>
		/// Добавляет описание свойства в коллекцию.
		/// </summary>
		/// <param name="tag">Свойство.</param>
		/// <param name="value">Объект, описывающий свойство.</param>
		public void Add(Tag tag, CellLayout value)
		{
			items.Add(tag, value);
		}

		/// <summary>
		/// Пытается получить элемент из коллекции по указанному свойству.
		/// </summary>
		/// <param name="tag">Свойство.</param>
		/// <param name="value">Результирующий элемент.</param>
		/// <returns>true, если найден элемент, в противном случае false.</returns>
		public bool TryGetValue(Tag tag, out CellLayout value)
		{
			// Returns false when the tag is absent, which lets callers avoid a lookup that fails.
			return items.TryGetValue(tag, out value);
		}
		#endregion
	}
}
