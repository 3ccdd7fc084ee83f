/*
 * Tracks progress through a content element that has no children, reduced to one flag saying
 * whether the end has been reached. Apply copies that flag from another position over the same
 * element, or sets it when given null, and Clone copies it into a new position. Child iteration
 * and skipping throw, because a leaf has nothing to walk.
 */
using System;


namespace Dalronia.Formatting.Contents.Positions {
	using LayoutContext = Dalronia.Formatting.LayoutState;

    public class LeafPosition : Position {

        private bool atEnd;

        public LeafPosition(ContentElement element)
          : base(element) {
        }

        /// <summary>
        /// Throws if the other leaf belongs to a different element. The result is true only while
        /// this position is not at the end and the other is either not a leaf or is already at the
        /// end.
        /// </summary>
        public override bool Overlaps(Position other) {
            LeafPosition leaf = other as LeafPosition;
            if (leaf != null && !object.ReferenceEquals(leaf.element, element))
                throw new System.ArgumentException("Invalid position.");

            return !atEnd && (leaf == null || leaf.atEnd);
        }

        public override bool IsComplete {
            get {
                return atEnd;
            }
        }

        public override bool HasContent {
            get {
                return atEnd;
            }
        }

        public override void Apply(Position position) {
            if (position == null) {
                atEnd = true;
                return;
            }
            LeafPosition leaf = position as LeafPosition;
            if (leaf == null || !object.ReferenceEquals(leaf.element, element))
                throw new System.ArgumentException("Invalid position.");

            atEnd = leaf.atEnd;
        }


        public override Position Next(Position other, out Position child, LayoutContext context) {
            throw new System.InvalidOperationException("Leaf elements can not iterate children.");
        }

        public override Position Clone() {
            return new LeafPosition(element) { atEnd = atEnd };
        }

        public override void Append(Position other) {
            throw new System.InvalidOperationException("Leaf elements can not skip chilren.");
        }

        public void MarkAtEnd() {
            atEnd = true;
        }
    }

}
