/*
 * Read-only views of the set: its Target as a one-element array, and its marker.
 */
using ElementSlot = Dalronia.Xml.QualifiedName;

namespace Dalronia.Components {
  public partial class ComponentSet {
    public ElementSlot[] Nodes {
      get {
        // A new array is built on every read, so callers editing it leave Target unchanged.
        return new ElementSlot[] {
          this.Target
        };
      }
    }
    public Tag Marker {
      get {
        return this.marker;
      }
    }
  }
}
