using Dalronia.Collections;

namespace Dalronia.Components {
  public partial class ComponentSet {
    /// <summary>
    /// The Word 2003 XML document's root, w:wordDocument. Its namespace shares the code of the Word 2007 main
    /// namespace, so its children (w:body, w:styles ...) are the main part's, found through that root.
    /// </summary>
    internal ComponentSet(TagTable tags, Dalronia.Components.ComponentGroup names) {
      marker = tags.Register("http://schemas.microsoft.com/office/word/2003/wordml", 29 << 24);
      Target = new Dalronia.Components.ForwardingElement(marker, tags.Intern("wordDocument"), names.Component01, null);
      // This set is larger than 8 KB, and Target and marker lie past its first 8 KB: Mono's collector on ARM64
      // misses a young object stored there unless a card of those first 8 KB is marked too, and leaves both fields
      // pointing at where their objects were before it moved them. Slot1, within them, holds the root as well.
      Slot1 = Target;
    }
  }
}
