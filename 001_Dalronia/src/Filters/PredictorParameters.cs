namespace Dalronia.Filters {
    /// <summary>
    /// Predictor defaults to 0, which no PredictorType member names.
    /// </summary>
    internal struct PredictorParameters {
        public PredictorType Predictor;
        public int Columns;
        public int Colors;
        public int BitsPerComponent;
    }
}
