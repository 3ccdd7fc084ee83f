/*
 * Consumes a soft hyphen without writing anything. Reading only returns the reader to the element
 * node, and neither writer is used.
 */
namespace Dalronia.WordML {
	internal class SoftHyphenWriter {
		public SoftHyphenWriter(WordMlReader reader, FoWriter auxWriter, FoWriter writer) {
			Initialize();
			Read(reader, auxWriter, writer);
		}
		protected void Read(WordMlReader reader, FoWriter auxWriter, FoWriter writer) {
			reader.MoveToElement();
		}
		protected void Initialize() { }
	}
}
