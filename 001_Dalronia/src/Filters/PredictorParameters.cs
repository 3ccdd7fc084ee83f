namespace Dalronia.Filters {
    /// <summary>
    /// Format defaults to 0, which no PredictorType member names.
    /// </summary>
    internal struct PredictorParameters {
        public PredictorType Format;
        public int Columns;
        public int Colors;
        public int Rows;
    }
}
