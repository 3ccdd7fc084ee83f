namespace Dalronia.Formatting
{
    using SideNames = Dalronia.Formatting.Layout.Direction;

    /// <summary>
    /// A box edge as a length per side measured outward from the box's origin, read through (the
    /// content edge itself, or an edge offset from another one by paddings or borders, as
    /// OffsetCoordinates does). What the cell layout's box model hands out as its content, padded
    /// and bordered edges.
    /// </summary>
    public interface IColorSource
    {
        double this[Side side] { get; }

        double GetValue(Side side);

        /// <summary>A snapshot of the edge as lengths (later changes to its sources are not seen).</summary>
        EdgeValues ToValues();

        /// <summary>
        /// The extent across the axis of a side: the side's length plus its opposite's (EdgeValues'
        /// GetSize; the cell layout calls it by both names).
        /// </summary>
        double GetSize(Side side);

        double SizeAt(Side side);

        /// <summary>The rectangle of the edge around the origin, its sides named through the direction.</summary>
        BoundingBox GetBoundingBox(PointD origin, SideNames direction);

        BoundingBox ToBounds(Dalronia.Vector origin, SideNames edges);
    }
}
