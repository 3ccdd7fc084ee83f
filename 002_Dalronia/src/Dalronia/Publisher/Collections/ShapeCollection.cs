/*
 * Holds the BookmarkItem objects built for one publishing context. Every Add path ends in the full
 * Add, which builds the item with the context given to the constructor and appends it. Enumeration
 * walks the same list in insertion order.
 */
using System.Collections;
using System.Collections.Generic;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Layout;
using Dalronia.Publisher.Layout;

namespace Dalronia.Publisher.Collections
{
	using ConstraintContext = Dalronia.Publisher.Rendering.PublishingContext;
	using FontStyle2 = Dalronia.Drawing.Destinations.FontStyle2;
	public class ShapeCollection : IEnumerable<BookmarkItem>
	{
		private readonly ConstraintContext doc;
		private readonly List<BookmarkItem> items = new List<BookmarkItem>();

		internal ShapeCollection( ConstraintContext doc )
		{
			this.doc = doc;
		}

		/// <summary>
		/// Returns the backing list itself, not a copy, so items added or removed through it are
		/// what enumeration sees.
		/// </summary>
		public List<BookmarkItem> Items
		{
			get { return items; }
		}

		public BookmarkItem Add( string name, FontStyle2 style, ColorValue defaultColor, PageBuilder source, IStyled profile, bool isAlternate )
		{
			BookmarkItem item = new BookmarkItem( name, style, defaultColor, source, profile, isAlternate, doc );
			Items.Add( item );

			return item;
		}

		public BookmarkItem Add( string name, PageBuilder source, IStyled link )
		{
			return Add( name, FontStyle2.Normal, doc.Colors.Black, source, link, false );
		}

		/// <summary>
		/// The explicit cast throws InvalidCastException when CreateImage returns something that is
		/// not IStyled.
		/// </summary>
		public BookmarkItem AddByName( string name, FontStyle2 style, ColorValue defaultColor, PageBuilder source, string link )
		{
			return Add( name, style, defaultColor, source, (IStyled)doc.Fonts.CreateImage( link, source ), false );
		}

		IEnumerator<BookmarkItem> IEnumerable<BookmarkItem>.GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}
}
