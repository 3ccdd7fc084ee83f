namespace Dalronia.Filters {
    /// <summary>
    /// Value type; every field starts at zero until it is set.
    /// </summary>
    internal struct DctParameters {
        public int Left;

        public int Top;

        public int Right;

        public int Bottom;

        public int Padding;
    }
}
