namespace Dalronia.Formatting
{
    using CellOffset = Dalronia.Vector;
    using CellRange = Dalronia.Formatting.Layout.Direction;

    /// <summary>
    /// A box edge of the box model (BoxModel's content, padding and border boxes): a length per side
    /// measured outward from the box's origin. The content box is the edge itself (EdgeValues); the
    /// padding and border boxes are OffsetBoxes that read through to the box inside them.
    /// </summary>
    internal interface IPositionTrack : ISideValues<double>
    {
        /// <summary>The extent across the axis of a side: the side's length plus its opposite's.</summary>
        double GetExtent(Side side);

        /// <summary>The length of one side (the indexer, under the names the box layout reads it by).</summary>
        double Get(Side side);
        double GetValue(Side side);
        double GetSide(Side side);

        /// <summary>The rectangle of the edge around the origin, its sides named through the direction.</summary>
        BoundingBox ToRectangle(CellOffset origin, CellRange edges);

        /// <summary>A copy of the current lengths.</summary>
        EdgeValues ToSides();
    }
}
