namespace Dalronia.Formatting
{
    /// <summary>
    /// The pass a cell layout runs in (LayoutState.mode; CellLayout calls it LayoutAction). Default,
    /// the initial value, is the ordinary layout pass: in it a state copy clones the reference run
    /// instead of sharing it. Format is set where content is laid out for output; Measure and
    /// Arrange are the two measuring passes MeasureExtent accepts.
    /// </summary>
    public enum ContentFormatMode
    {
        Default,
        // Gen A's twin (FormatOption: Format = None = 0) and the cell layout's `mode == 0` tests (ArrangeBlock opens its
        // track only then) make the output pass the initial one.
        Format = Default,
        Measure,
        Arrange
    }
}
