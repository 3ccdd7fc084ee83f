/*
 * Mutable struct of five public int fields, each zero in a default instance.
 */
namespace Dalronia.Filters {
    internal struct DctParameters {
        public int Width;

        public int Height;

        public int InputComponents;

        public int Quality;

        public int ColorTransform;
    }
}
