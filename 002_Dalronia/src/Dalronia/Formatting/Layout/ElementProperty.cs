namespace Dalronia.Formatting.Layout
{
    /// <summary>
    /// The token of a layout data key (DataKey): which property of a layout element the stored
    /// value holds. A key's equality and hash use the token; two keys may share one token when
    /// their value types differ.
    /// </summary>
    internal enum ElementProperty
    {
        TextAlignment,
        Mode,
        TextStyle,
        Fill,
        AutoSize,
        Margin,
        Wrapping,
        Position,
        Children,
        Spacing,
        Anchor,
        Direction,
        Visible,
        Padding,
        Border,
        Font,
        Justification,
        Extent,
        RenderState,
        Offset,
        LineAlignment,
        Tabs,
        Columns,
        Scale,
        Clip,
        Owner,
        Height,
        Leading,
        StartPosition,
        MaxExtent,
        Measured,
        Overflow,
        Zoom,
        LineSpacing,
        SpaceSpacing,
        HyphenSpacing,
        HorizontalScale
    }
}
