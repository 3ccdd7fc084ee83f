/*
 * Declares a node whose style attribute text is a settable TextSlice.
 */
namespace Dalronia.XML {
    internal interface IStyledNode {
        Dalronia.Core.TextSlice StyleAttribute { get; set; }
    }
}
