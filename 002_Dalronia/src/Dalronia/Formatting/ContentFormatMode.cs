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
        Format,
        Measure,
        Arrange
    }
}
