/*
 * Two edges numbered from 1, which leaves zero without a name.
 */
namespace Dalronia.Pdf {
    internal enum Edge {
        TopEdge = 1,
        BottomEdge = 2,
    }
}
