using Dalronia.Xml.FO.Formatting.Elements;

namespace Dalronia.Xml.FO.Flow.Iterators
{
	#region +LayoutCursor
	internal class LayoutCursor : ContentCursor
	{
		protected FoElement element;
		private bool consumed;

		public LayoutCursor(FoElement foElement)
		{
			element = foElement;
		}

		public bool Consumed
		{
			get
			{
				return consumed;
			}
			set
			{
				consumed = value;
			}
		}

		void ContentCursor.Reset()
		{
			consumed = true;
		}

		public static ContentCursor CreateBasic(FoElement foElement, ContentCursor previous, LayoutState layout)
		{
			return new LayoutCursor(foElement);
		}

		public static ContentCursor CreateFor(FoElement foElement, ContentCursor previous, LayoutState layout)
		{
			// A positional predecessor is continued as a block iterator. Otherwise this element
			// gets a fresh cursor.
			if (previous != null && previous.IsPositioned)
				return new BlockIterator(previous.Element, previous as ContentIterator, layout);
			return new LayoutCursor(foElement);
		}

		public virtual bool IsPositioned
		{
			get
			{
				// A cursor is positional exactly when its element is block-level. Subclasses may
				// override this.
				return element.IsBlockLevel;
			}
		}

		public virtual bool HasNext()
		{
			// A cursor yields its element once. As for the other cursors (ContentIterator,
			// Text.Position), IsFinished tells that content is left and HasNext that the cursor
			// has moved on: once consumed, IsFinished is false and HasNext true; Skip consumes it.
			return consumed;
		}

		void ContentCursor.Skip()
		{
			consumed = true;
		}

		bool ContentCursor.IsFinished()
		{
			return !consumed;
		}

		public virtual ContentCursor Next(LayoutState layout)
		{
			return null;
		}

		public virtual AlignmentContext CreateBox(AlignmentContext parent, LayoutState layout)
		{
			return element.CreateBox(parent, layout);
		}

		public virtual ContentCursor Clone(ContentCursor parent)
		{
			// The copy keeps the consumed state of the source.
			LayoutCursor copy = new LayoutCursor(element);
			copy.consumed = consumed;
			return copy;
		}

		public FoElement Element
		{
			get
			{
				return element;
			}
		}

		void ContentCursor.SetElement(FoElement foElement)
		{
			element = foElement;
		}
	}
	#endregion
}
