/*
 * Defines a flow container that is laid out through a Position cursor, which walks the container's
 * content starting from its first child. The cursor can build a fresh container for the same
 * element through CreateBox. Copying a cursor copies its child index and clones its child cursor.
 */
using AreaKindType = Dalronia.Xml.PropertyName;
using FormatState = Dalronia.Xml.FO.Flow.Iterators.LayoutState;
using AreaIterator = Dalronia.Xml.FO.Flow.Iterators.ContentCursor;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Flow.Iterators;

namespace Dalronia.Xml.FO.IndexRanges
{
    using AreaKind = Dalronia.Xml.FO.Formatting.AreaClasses;
	class PositionNodes :
		FlowContainer
	{
		public PositionNodes(
			Area parent,
			Dalronia.Xml.FO.Formatting.Elements.FoElement element,
			Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer) :
			base(parent, element, renderer)
		{
		}

		public override AreaKindType Display { get { return AreaKind.BeforeFloat; } }
		public override IAreaBehavior Behavior { get { return BreakKind.Medium; } }

		protected override FlowContainer Clone()
		{
			// The copy reuses the same parent and element, and passes tracker.Context as the
			// renderer argument.
			return new PositionNodes(parent, element, tracker.Context);
		}

		#region Position
		/// <summary>
		/// Returns null whenever CanBreak is true. Otherwise the container must have at least one
		/// child, or it throws. Only children[0] gets a cursor, parented to the new Position, so
		/// iteration always begins at the first child.
		/// </summary>
		public override AreaIterator CreateCursor(FormatState state, AreaIterator parent)
		{
			if (CanBreak)
				return null;

			AreaIterator position = new Position(element);
			if (Children.Count > 0)
			{
				AreaIterator child = (children[0] as Area).CreateCursor(state, position);
				if (position is ContentIterator)
					((ContentIterator)position).SetChild(child, (children[0] as Area).Element);
				else
					throw new System.Exception("Invalid fo position");

				return position;
			}
			else
				throw new System.Exception("Not first area doesn't contains kids");
		}

		public class Position : ContentIterator
		{
			public Position(Dalronia.Xml.FO.Formatting.Elements.FoElement element) : base(element)
			{
			}

			/// <summary>
			/// Builds a new container for the same element and takes the renderer from state.State.
			/// </summary>
			public override Area CreateBox(Area parent, FormatState state)
			{
				return new PositionNodes(
					parent,
					ContentElement,
					state.State);
			}

			public override AreaIterator Clone(AreaIterator parent)
			{
				// The copy keeps the same ChildIndex. The child cursor is cloned with the copy as
				// its parent, so the cloned child refers back to the copy rather than to this
				// cursor.
				PositionNodes.Position position = new Position(ContentElement);
				position.ChildIndex = this.ChildIndex;
				if (this.ChildIterator != null)
					position.ChildIterator = this.ChildIterator.Clone(position);

				return position;
			}
		}
		#endregion
	}
}
