/*
 * Tracks placement of a leaf content node with a single flag, `ended`, which drives both `IsEmpty`
 * and `IsComplete`. Another position reports itself as done by passing null to `AssignFrom` or by
 * calling `MarkEnded`. `CanAdvanceFrom` compares two positions of the same element by that flag. A
 * leaf has no children, so `Next` and `SkipChildren` always throw.
 */
namespace Dalronia.Formatting.Contents.Positions
{
    using System;

    internal class ImagePosition : CellPlacer
    {
        private bool ended;

        #region Construction

        /// <summary>
        /// Creates an instance of ImagePosition.
        /// </summary>
        /// <param name="element">Element.</param>
        public ImagePosition(ContentNode element)
            : base(element)
        {
        }

        #endregion Construction

        public override bool CanAdvanceFrom(CellPlacer position)
        {
            var other = position as ImagePosition;

            // A position of a different placer type casts to null and is accepted here. Only an
            // `ImagePosition` whose element is a different object is rejected.
            if (other != null && !ReferenceEquals(other.Element, Element))
                throw new ArgumentException("Invalid position.");

            // True only when this position has not ended and the other is absent or has ended. For
            // example, this open and other ended gives true, while both open gives false.
            return !ended && (other == null || other.ended);
        }

        #region Properties

        public override bool IsEmpty
        {
            get { return ended; }
        }

        public override bool IsComplete
        {
            get { return ended; }
        }

        #endregion Properties

        public override void AssignFrom(CellPlacer source)
        {
            // A null source means "past the end", so the position is marked ended rather than
            // rejected.
            if (source == null)
                ended = true;
            else
            {
                var other = source as ImagePosition;

                // Unlike `CanAdvanceFrom`, a non-image source is an error here.
                if (other == null || !ReferenceEquals(other.Element, Element))
                    throw new ArgumentException("Invalid position.");

                ended = other.ended;
            }
        }

        public override CellPlacer Next(CellPlacer position, out CellPlacer child, LayoutOptions options)
        {
            throw new InvalidOperationException("Leaf elements can not iterate children.");
        }

        public override CellPlacer Clone()
        {
            // The copy shares the same element reference, so it stays compatible with `AssignFrom`
            // and `CanAdvanceFrom` on the original.
            return new ImagePosition(Element) { ended = ended };
        }

        public override void SkipChildren(CellPlacer position)
        {
            throw new InvalidOperationException("Leaf elements can not skip chilren.");
        }

        public void MarkEnded()
        {
            ended = true;
        }

        public override string ToString()
        {
            if (Element != null)
                return string.Format("LeafCP: {0}", Element);
            else
                return string.Format("LeafContentPosition");
        }
    }
}
