namespace Dalronia.Filters {
    /// <summary>
    /// Mutable value type: assignments copy it, and fields start at zero or false.
    /// </summary>
    internal struct CcittFaxParams {
        public int Width;
        public bool IsVisible;
        public bool IsEnabled;
        public int Height;
        public int Depth;
    }
}
