/*
 * Turns XML elements into tree nodes and splits their text into runs by character class. An
 * element's children are found by name, and unmatched names in most namespaces get a
 * ForwardingElement, which sends its own lookups back to the enclosing container. Nodes are added
 * to the parent's Children as they are made, in document order.
 */
namespace Dalronia.Components {
	public class TextRunContainer : Dalronia.Xml.QualifiedName {
		private readonly LayoutCallback nodeFactory;
		public TextRunContainer(Tag nameTag, Tag namespaceTag, Dalronia.Collections.Cache<Dalronia.Xml.AttributeFactory> attributeCache, LayoutCallback nodeFactory) : base(nameTag, namespaceTag, attributeCache) {
			// A null factory falls back to CreateElementNode, so nodeFactory is never null.
			this.nodeFactory = nodeFactory ?? new LayoutCallback(CreateElementNode);
		}
		public TextRunContainer(Tag nameTag, Tag namespaceTag, Dalronia.Collections.Cache<Dalronia.Xml.AttributeFactory> attributeCache) : base(nameTag, namespaceTag, attributeCache) {
			nodeFactory = new LayoutCallback(CreateElementNode);
		}
		static private ElementNode CreateElementNode(Dalronia.Xml.QualifiedName name, Dalronia.Xml.IXmlNode parent, Dalronia.Xml.XmlTree tree) {
			return new ElementNode(name, parent, tree);
		}
		/// <summary>
		/// The factory receives this name object, so a custom LayoutCallback decides the node type.
		/// The node is attached only when a parent exists.
		/// </summary>
		public override Dalronia.Xml.IXmlNode CreateNode(Dalronia.Xml.IXmlNode parent, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree) {
			Dalronia.Xml.IXmlNode element = nodeFactory(this, parent, tree);
			if (parent != null)
				parent.Children.Add(element);
			return element;
		}
		/// <summary>
		/// Text must be non-empty, because text[0] is read before any check. Each maximal run of
		/// same-class characters becomes one TextNode. For example, "héllo" gives "h" (Ascii), "é"
		/// (NonAscii) and "llo" (Ascii).
		/// </summary>
		public override void AddText(string text, bool preserve, Dalronia.Xml.IXmlNode parent, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree) {
			CharClass currentClass = Classify(text[0]);
			System.Text.StringBuilder run = new System.Text.StringBuilder();
			run.Append(text[0]);
			for (int i = 1;i < text.Length;i++) {
				// A class change ends the current run: it is emitted, and a new builder starts
				// with the current character.
				if (Classify(text[i]) != currentClass) {
					Dalronia.Xml.IXmlNode node = new TextNode(this, parent, tree, run.ToString(), currentClass);
					if (parent != null)
						parent.Children.Add(node);
					run = new System.Text.StringBuilder();
					currentClass = Classify(text[i]);
					run.Append(text[i]);
				}
				else {
					run.Append(text[i]);
				}
			}
			// The loop emits a run only when the class changes, so the final run is emitted here.
			if (run.Length != 0) {
				Dalronia.Xml.IXmlNode lastNode = new TextNode(this, parent, tree, run.ToString(), currentClass);
				if (parent != null)
					parent.Children.Add(lastNode);
			}
		}
		/// <summary>
		/// Characters with code 0 through 127 count as Ascii, and everything else counts as
		/// NonAscii.
		/// </summary>
		private CharClass Classify(char c) {
			if ('\0' <= c && c <= 127)
				return CharClass.Ascii;
			else
				return CharClass.NonAscii;
		}
		public enum CharClass {
			Ascii,
			NonAscii,
			Mixed,
			Other,
		}
		public override Dalronia.Xml.QualifiedName FindChild(Tag namespaceTag, Tag nameTag) {
			Dalronia.Xml.QualifiedName child = base.FindChild(namespaceTag, nameTag);
			// A failed lookup outside namespace Id 1 yields a ForwardingElement that has this as
			// its parent and no attribute cache, instead of null.
			if (child == null && namespaceTag.Id != 1)
				child = new ForwardingElement(nameTag, namespaceTag, this, null);
			return child;
		}
	}
	public class ForwardingElement : TextRunContainer {
		/// <summary>
		/// This is the enclosing name object that receives every child lookup.
		/// </summary>
		private Dalronia.Xml.QualifiedName parent;
		public ForwardingElement(Tag nameTag, Tag namespaceTag, Dalronia.Xml.QualifiedName parent, Dalronia.Collections.Cache<Dalronia.Xml.AttributeFactory> attributeCache, LayoutCallback nodeFactory) : base(nameTag, namespaceTag, attributeCache, nodeFactory) {
			this.parent = parent;
		}
		public ForwardingElement(Tag nameTag, Tag namespaceTag, Dalronia.Xml.QualifiedName parent, Dalronia.Collections.Cache<Dalronia.Xml.AttributeFactory> attributeCache) : base(nameTag, namespaceTag, attributeCache) {
			this.parent = parent;
		}
		/// <summary>
		/// Lookups skip this element's own base lookup. A nested unknown element therefore resolves
		/// its children as the nearest non-forwarding ancestor would.
		/// </summary>
		public override Dalronia.Xml.QualifiedName FindChild(Tag namespaceTag, Tag nameTag) {
			return parent.FindChild(namespaceTag, nameTag);
		}
	}
}
namespace Docx.Packaging {
	/// <summary>
	/// These are shared string constants for package element, attribute and part names.
	/// </summary>
	public class DocxNames {
		public DocxNames() {
		}
		public const string Target = "Target";
		public const string Override = "Override";
		public const string PartName = "PartName";
		public const string ContentType = "ContentType";
		public const string Types = "Types";
		public const string Extension = "Extension";
		public const string Relationship = "Relationship";
		public const string Relationships = "Relationships";
		public const string Id = "Id";
		public const string Type = "Type";
		public const string FontsPart = "fonts";
		public const string EndnotesPart = "endnotes";
		public const string FooterPart = "ftr";
		public const string HeaderPart = "hdr";
		public const string FootnotesPart = "footnotes";
		public const string NumberingPart = "numbering";
		public const string WebSettingsPart = "webSettings";
		public const string StylesPart = "styles";
		public const string Document = "document";
		public const string Default = "Default";
		public const string BinDataName = "binData";
		public const string NameAttribute = "name";
		public const string ImageDataName = "imagedata";
		public const string ShapeName = "shape";
		public const string Fill = "fill";
		public const string StylesName = "styles";
		public const string RFontsName = "rFonts";
	}
}
