/*
 * Mutable struct of five public fields, each zero or false in a default instance.
 */
namespace Dalronia.Filters {
    internal struct CcittFaxParams {
        public int Columns;
        public bool EncodedByteAlign;
        public bool BlackIs1;
        public int Rows;
        public int K;
    }
}
