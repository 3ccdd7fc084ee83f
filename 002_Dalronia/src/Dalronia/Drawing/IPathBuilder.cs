namespace Dalronia.Drawing
{
    /// <summary>
    /// A path target with an origin (the start of the subpath) and a current point: SetOrigin
    /// starts a subpath, MoveTo draws a line to a point, SetLastPoint a cubic curve ending at
    /// (x, y), ResetToOrigin closes back to the origin.
    /// </summary>
    public interface IPathBuilder<T>
    {
        void SetOrigin(T x, T y);

        void MoveTo(T x, T y);

        void LineTo(T x1, T y1, T x2, T y2);

        void SetLastPoint(T controlX1, T controlY1, T controlX2, T controlY2, T x, T y);

        void ResetToOrigin();

        T LastX { get; set; }

        T LastY { get; set; }

        T OriginX { get; set; }

        T OriginY { get; set; }
    }
}
