/*
 * Fills table-of-contents content blocks with copies of prepared entries. Each content element
 * that references a known TOC body by attribute first loses the heading elements that hold no TOC
 * field. A tab with a dot text node is then put at the front. Finally a copy of every body entry
 * is inserted ahead of that tab, in the body's order. Nothing changes unless the settings ask for
 * fields to be updated before printing.
 */
using System.Collections.Generic;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Numbering;
using Dalronia.Publisher;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Formatting.Toc {
	internal class TocInserter {
		public static void InsertTocEntries(ConverterContext context, List<ContentElement> elements,Dictionary<string,List<ContentElement>> tocBodies,
		                         Publisher.Configuration.WordInputSettings settings) {

			foreach (var element in elements) {

				InsertTocEntry(context,element,tocBodies, settings);
			}
		}

		private static void InsertTocEntry(ConverterContext context,ContentElement content, Dictionary<string, List<ContentElement>> tocBodies,
		                          Publisher.Configuration.WordInputSettings settings) {

			//insert TOC headings if required
			if (!settings.UpdateFieldsBeforePrinting) {
				return;
			}

			List<ContentElement> tocbody = null;
			// Elements without the reference attribute, or whose reference is not a key of
			// tocBodies, are left unchanged.
			if (content.SourceNode.Attributes[486539426] != null) {

				var refid = content.SourceNode.Attributes[486539426].ToString();

				if (!tocBodies.ContainsKey(refid)) {
					return;
				}

				tocbody = tocBodies[refid];
			} else {
				return;
			}

			// Children3 must be a List<ContentElement>, because entries are inserted and removed
			// by index.
			var sdtcontent = (List<ContentElement>) content.Children3;

			// A body whose items all lack children adds nothing, and empty headings are kept in
			// that case too.
			if (!HasNonEmptyItems(tocbody)) {
				return;
			}

			//delete empty TOC headings
			for (var i = sdtcontent.Count - 1; i >= 0; i--) {
				var element = sdtcontent[i];

				// The backward walk lets RemoveAt drop an item without shifting the ones still to
				// be checked. An element with code 4254 is removed unless at least one of its
				// children holds a TOC field instruction.
				if (element.SourceNode.Name.LocalName.n342A == 4254) {
					var isempty = true;

					foreach (var child in element.Children3) {
						if (!IsNotTocField(child)) {
							isempty = false;
							break;
						}
					}

					if (isempty) {
						sdtcontent.RemoveAt(i);
					}
				}
			}

			//insert a tab with a dot leader before the entries
			IXmlNode tabNode = new StyledElement(context.n7ACA, content.SourceNode, content.SourceNode.Tree);
			// The dot is parented to the tab in the content tree by SetParent, and in the source
			// tree by tabNode.Children.Add.
			var dotNode = new TextNode(context.n7C57, tabNode, tabNode.Tree, ".", FormatDefaults.n2062.n7ABD);
			var tab = new ContentElement(tabNode, content.Context, content, new List<ContentElement>(), ContentKind.Tab, ContentState.Closed);
			var dot = new ContentElement(dotNode, content.Context, tab, new List<ContentElement>(), ContentKind.Text, ContentState.Closed);
			dot.SetParent(tab);
			tabNode.Children.Add(dotNode);
			sdtcontent.Insert(0, tab);

			//insert TOC headings
			for (var i = tocbody.Count - 1; i >= 0; i--) {
				// Each entry is inserted at index 0 while the body is walked backwards, so the
				// final order matches the body. For body [A, B], B goes in first and A lands
				// before it, giving [A, B, tab, ...].
				var entryNode = new StyledElement(tocbody[i].SourceNode.Name, content.SourceNode, content.SourceNode.Tree);
				var entry = new ContentElement(entryNode, content.Context, content, new List<ContentElement>(), ContentKind.Group, ContentState.Closed);

				entryNode.n77A3 = ((StyledElement)tocbody[i].SourceNode).n77A3.Clone();
				entryNode.n77A3.Element = entryNode;
				// The entry keeps the body entry's cloned formatting, except the tab-stop list,
				// which is cleared.
				entryNode.n77A3.Set<TabStopCollection>(Keys.ItemList, null);
				entryNode.n77A3.n1DED();

				// When an entry has exactly three items, the first item whose name code is 5305 is
				// left out. With any other count, every item is copied.
				var skipFirst = tocbody[i].Children3.Count == 3;

				foreach (ContentElement item in tocbody[i].Children3) {
					if (item.SourceNode.Name.n52FE == 5305 && skipFirst) {
						skipFirst = false;
					} else {
						StyledElement copy;

						if (item.SourceNode is TextNode) {
							copy = new TextNode(item.SourceNode.Name, entryNode, content.SourceNode.Tree, ((TextNode)item.SourceNode).Text, ((TextNode)item.SourceNode).n011B);
						} else {
							copy = new StyledElement(item.SourceNode.Name, entryNode, content.SourceNode.Tree);
						}

						// The original child nodes are added to the copy; they are not cloned
						// here.
						foreach (StyledElement node in item.SourceNode.Children) {
							copy.Children.Add(node);
						}

						var copyContent = new ContentElement(copy, content.Context, entry, new List<ContentElement>(), item.Kind, item.Style);

						copy.n77A3 = ((StyledElement)item.SourceNode).n77A3.Clone();
						copy.n77A3.Element = copy;
						copy.n77A3.n1DED();

						entryNode.Children.Add(copy);
						entry.Children3.Add(copyContent);
					}
				}

				sdtcontent.Insert(0, entry);
			}
		}

		/// <summary>
		/// determines whether any of the items has children
		/// </summary>
		/// <param name="items">The items.</param>
		/// <returns>
		/// 	<c>true</c> if any item has children; otherwise, <c>false</c>.
		/// </returns>
		private static bool HasNonEmptyItems(List<ContentElement> items) {

			// An empty list gives false, and every item is checked without stopping early.
			var containsNonEmptyElements = false;

			foreach (var item in items) {

				if (item.Children3.Count > 0) {
					containsNonEmptyElements = true;
				}
			}

			return containsNonEmptyElements;
		}

		/// <summary>
		/// Determines whether the element holds no TOC field instruction
		/// </summary>
		/// <param name="item">The element.</param>
		/// <returns>
		/// 	<c>false</c> if the element holds a TOC field instruction; otherwise, <c>true</c>.
		/// </returns>
		private static bool IsNotTocField(ContentElement item) {

			// Only elements with code 5302 are inspected, and all their children are cast to
			// TextNode. Any other element counts as not holding a TOC field.
			if (item.SourceNode.Name.LocalName.n342A == 5302) {
				foreach (TextNode instr in item.SourceNode.Children) {

					if (instr.n7C2B(string.Empty)) {
						if (instr.n7C2B("TOC")) {
							return false;
						}
					}

				}

				return true;
			}

			return true;
		}
	}
}
