using System;

namespace Dalronia.Drawing
{
    /// <summary>
    /// How a path or text is painted. Fill and Stroke are separate bits that the painters test
    /// and clear one by one (a paint of none turns its bit off); EvenOdd fills with the even-odd
    /// rule; Clip makes the path a clip instead of painting it. Default paints both.
    /// </summary>
    [Flags]
    public enum PenStyle
    {
        None = 0,
        Fill = 1,
        Stroke = 2,
        FillStroke = Fill | Stroke,
        EvenOdd = Fill | 4,
        Clip = 8,
        Default = FillStroke,
        Default2 = FillStroke
    }
}
