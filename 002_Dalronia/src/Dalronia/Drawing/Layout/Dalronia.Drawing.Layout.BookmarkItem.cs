/*
 * Holds one section's fixed settings (title, font style, color, lock flag, style group and owning
 * page builder) together with its own shape collection. Identity comes from a number drawn from
 * the publishing context at construction. Equality and hashing use only that number, and the
 * string form is the title.
 */
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Collections;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;
using FontStyle2 = Dalronia.Drawing.Destinations.FontStyle2;

namespace Dalronia.Drawing.Layout
{
	public class BookmarkItem : System.IEquatable<BookmarkItem>
	{
		private readonly ShapeCollection items;
		private readonly bool isLocked;
		private readonly string title;
		private readonly ColorValue color;
		private readonly FontStyle2 style;
		private readonly PageBuilder owner;
		/// <summary>
		/// Sequence number taken from the context at construction; Equals and GetHashCode use no
		/// other field.
		/// </summary>
		private readonly int id;
		private readonly IStyled group;

		/// <summary>
		/// The item and its shape collection are both bound to the same context passed in here.
		/// </summary>
		internal BookmarkItem(string title, FontStyle2 style, ColorValue color, PageBuilder owner, IStyled group, bool isLocked, PublishingContext context)
		{
			this.title = title;
			this.color = color;
			this.style = style;
			this.owner = owner;
			this.group = group;
			this.isLocked = isLocked;
			// The post-increment hands out the counter's current value and then advances it, so
			// items built in turn from one context get 0, 1, 2 and so on.
			id = context.SectionCount++;
			items = new ShapeCollection(context);
		}

		public string Title
		{
			get
			{
				return title;
			}
		}

		/// <summary>
		/// Возвращает цвет раздела.
		/// </summary>
		public ColorValue Color
		{
			get
			{
				return color;
			}
		}

		/// <summary>
		/// Возвращает стиль.
		/// </summary>
		public FontStyle2 Style
		{
			get
			{
				return style;
			}
		}

		public bool IsLocked
		{
			get
			{
				return isLocked;
			}
		}

		public IStyled Group
		{
			get
			{
				return group;
			}
		}

		/// <summary>
		/// Возвращает элементы данного раздела.
		/// </summary>
		public ShapeCollection Items
		{
			get
			{
				return items;
			}
		}

		public PageBuilder Owner
		{
			get
			{
				return owner;
			}
		}

		/// <summary>
		/// Определяет равенство двух элементов.
		/// </summary>
		/// <param name="other">Второй элемент.</param>
		public bool Equals(BookmarkItem other)
		{
			// A null argument is never equal. Two items with the same title but different ids are
			// unequal.
			if (object.ReferenceEquals(other, null))
			{
				return false;
			}
			return id == other.id;
		}

		/// <summary>
		/// Определяет равенство двух объектов.
		/// </summary>
		/// <param name="obj">Объект для сравнения.</param>
		public override bool Equals(object obj)
		{
			return Equals(obj as BookmarkItem);
		}

		public override int GetHashCode()
		{
			return id;
		}

		public override string ToString()
		{
			return title;
		}
	}
}
