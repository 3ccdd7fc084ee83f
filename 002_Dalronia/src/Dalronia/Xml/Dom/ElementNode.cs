/*
 * Holds one element of a styled markup tree: its name, attributes, children, parent and source
 * position, and can write the whole subtree back out through an XmlWriter. ApplyStyles takes
 * matched style descriptors and builds generated before/after children from their content lists.
 * For an element with flag bit 65536 whose attribute 217 has type 3, it also numbers the element
 * through an "#item" counter kept on the parent and stores a label and a position attribute. Named
 * counters live in each element's counters dictionary, and every lookup walks up the parent chain
 * to the nearest element that defines the name, so a value set on an ancestor is only visible once
 * that ancestor has been processed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Dalronia.Publisher;

using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Collections;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Dom {
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using TreeNode2 = Dalronia.Xml.IXmlNode;
	using NodeName = Dalronia.Xml.QualifiedName;
	using LineInfo = Dalronia.Xml.XmlTree;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	using ElementEventKind = Dalronia.Publisher.Events.LogLevel;
	using ColumnType = Dalronia.Xml.Css.Attributes.CounterStyle;
	using NumberStyle = Dalronia.Publisher.PageNumber.NumberStyle;
	using TextBuffer = Dalronia.TextBuilder;

	public class ElementNode : TreeNode2, IStyleContainer {

        /// <summary>
        /// Line number and position are copied only when lineInfo reports them; otherwise both are
        /// -1.
        /// </summary>
        internal ElementNode(NodeName name, TreeNode2 parent, LineInfo lineInfo) {
            this.name = name;
            this.parent = parent;
            this.lineInfo = lineInfo;
            attributes = new AttributeCollection2(this);
            children = new List<TreeNode2>();
            if (lineInfo.HasLineInfo()) {
                lineNumber = lineInfo.LineNumber;
                linePosition = lineInfo.LinePosition;
            } else {
                lineNumber = linePosition = -1;
            }
        }

		public NodeName Name {
			get {
				return name;
			}
		}

		public int Flags {
			get {
				return flags;
			}
			set {
				flags = value;
			}
		}

		public AttributeCollection2 Attributes {
			get {
				return attributes;
			}
		}

		public IList<TreeNode2> Children {
			get {
				return children;
			}
		}

		public TreeNode2 Parent {
			get {
				return parent;
			}
		}

		public TreeNode2 ParentNode {
			get {
				return parent;
			}
		}

		public LineInfo LineInfo {
			get {
				return lineInfo;
			}
		}

		// The tree node's members under the interface's names: the element's tree, its flag bits
		// (the Depth bits the attribute parsers set) and, as the core element answers it, the parent.
		XmlTree Dalronia.Xml.IXmlNode.Content {
			get {
				return lineInfo;
			}
		}

		int Dalronia.Xml.IXmlNode.Depth {
			get {
				return flags;
			}
			set {
				flags = value;
			}
		}

		TreeNode2 Dalronia.Xml.IXmlNode.NextSibling {
			get {
				return parent;
			}
		}

		public int LineNumber {
			get {
				return lineNumber;
			}
		}

		public int LinePosition {
			get {
				return linePosition;
			}
		}

		/// <summary>
		/// The element prefix is looked up by namespace name and falls back to an empty prefix when
		/// there is no namespace or no mapping. An attribute whose namespace has an Id above 0 is
		/// written only if that namespace has a prefix and is skipped otherwise; attributes with no
		/// namespace or Id 0 are written unqualified. Children then write themselves recursively
		/// before the end tag.
		/// </summary>
		public virtual void WriteTo(XmlWriter writer, IDictionary<string, string> prefixes) {
			string ns;
			if (name.Namespace == null || !prefixes.TryGetValue(name.Namespace.Name, out ns)) {
				ns = "";
			}
			writer.WriteStartElement(ns, name.LocalName.Name, name.Namespace == null ? null : name.Namespace.Name);
			TextBuffer buffer;
			foreach (KeyValuePair<AttributeName, ValueAttribute> kvp in attributes) {
				buffer = new TextBuffer();
				kvp.Value.ToString(buffer);
				if (kvp.Key.Namespace != null && kvp.Key.Namespace.Id > 0) {
					if (prefixes.TryGetValue(kvp.Key.Namespace.Name, out ns)) {
						writer.WriteAttributeString(ns, kvp.Key.LocalName.Name, kvp.Key.Namespace.Name, buffer.ToString());
					}
				} else {
					writer.WriteAttributeString(kvp.Key.LocalName.Name, buffer.ToString());
				}
			}
			foreach (TreeNode2 node in children) {
				node.WriteTo(writer, prefixes);
			}
			writer.WriteEndElement();
		}

		public ElementEventKind EventKind {
			get {
				return ElementEventKind.Element2;
			}
		}

		public override string ToString() {
			return name.LocalName.Name;
		}

		/// <summary>
		/// Descriptors are handled in list order: an After result is appended, while a Before
		/// result is inserted at index 0. With two Before descriptors, the later one therefore ends
		/// up first. Other origins are ignored here.
		/// </summary>
		public void ApplyStyles(List<NodeDescriptor> descriptors) {
        	foreach (NodeDescriptor node in descriptors) {
				switch (node.Selector.Origin) {
				case BorderFlags.After:
                    TreeNode2 after = CreatePseudoElement(node);
					if (after != null) {
						children.Add(after);
					}
					break;
				case BorderFlags.Before:
                    TreeNode2 before = CreatePseudoElement(node);
					if (before != null) {
						children.Insert(0, before);
					}
					break;
				}
			}
			// The numbering step expects attribute 217 to be present and the parent to be an
			// ElementNode, because both are used without a null or type check.
			if ((flags & 65536) != 0 && attributes.Get(217).Type == 3) {
				ElementNode list = (ElementNode)parent;
				if (list.counters == null) {
					list.counters = new Dictionary<string, int>();
				}
				int index;
				// The parent's "#item" counter starts at 1. The current value becomes this
				// element's index and the stored value then advances, so siblings get 1, 2, 3 in
				// the order ApplyStyles reaches them.
				if (list.counters.ContainsKey("#item")) {
					index = list.counters["#item"];
				} else {
					list.counters["#item"] = index = 1;
				}
				list.counters["#item"] = list.counters["#item"] + 1;
				ValueAttribute typeValue = null;
				ValueAttribute shorthand = null;
                // Starting at the parent, attribute 931 with a nonzero type is checked before 928
                // on the same ancestor, and the first ancestor that has either one ends the
                // search. When 928 is chosen, its first list item's type gives the style. When
                // neither is found, Disc is used.
                for (TreeNode2 ancestor = parent; ancestor != null; ancestor = ancestor.Parent) {
                    typeValue = ancestor.Attributes.Get(931);
                    if (typeValue != null && typeValue.Type != 0) {
						break;
					}
					shorthand = ancestor.Attributes.Get(928);
					if (shorthand != null && shorthand.Type != 0) {
						break;
					}
				}
				ColumnType style;
				if (typeValue != null && typeValue.Type != 0) {
					style = (ColumnType)typeValue.Type;
				} else if (shorthand != null && shorthand.Type != 0 && ((ListAttribute)shorthand).Items[0] != null) {
					style = (ColumnType)((ListAttribute)shorthand).Items[0].Type;
				} else {
					style = ColumnType.Disc;
				}
				// GetString receives index - 1. If it throws InvalidOperationException, the plain
				// index is used instead. Disc, Square and Circle are followed by two spaces, and
				// every other style by a period and two spaces, so index 3 falling back gives "3.
				// ".
				if (style != ColumnType.None) {
					NumberStyle numberStyle = CreateNumberStyle(style);
					StringBuilder label = new StringBuilder();
					try {
						label.Append(numberStyle.GetString(index - 1));
					} catch (InvalidOperationException) {
						label.Append(index.ToString());
					}
					if (style == ColumnType.Disc || style == ColumnType.Square || style == ColumnType.Circle) {
						label.Append("  ");
					} else {
						label.Append(".  ");
					}
					ValueAttribute position = null;
					// This lookup starts at the element itself, unlike the style lookup, which
					// starts at the parent. A missing value or type 1 gives "outside" (code 1);
					// anything else gives "inside" (code 2).
					for (TreeNode2 current = this; current != null; current = current.Parent) {
						position = current.Attributes.Get(930);
						if (position != null && position.Type != 0) {
							break;
						}
					}
					// lineInfo.UserData must hold the HtmlSchema, because it supplies the
					// attribute names written here.
					HtmlSchema schema = (HtmlSchema)lineInfo.UserData;
					this.Attributes[schema.ListItemLabel] = new StringAttribute(label.ToString());
					if (position == null || position.Type == 1) {
						this.Attributes[schema.ListStylePosition] = new AttributeValue(1, "outside");
					} else {
						this.Attributes[schema.ListStylePosition] = new AttributeValue(2, "inside");
					}
				}
			}
		}

		/// <summary>
		/// The generated child's flags are the descriptor's Depth with bit 0x1000 cleared. Normal
		/// properties are copied first and important ones after, so an important value overwrites a
		/// normal one of the same name. With bit 0x2000 set, counter resets and increments run
		/// before the content is built, so counter items below see the updated values.
		/// </summary>
		private TreeNode2 CreatePseudoElement(NodeDescriptor node) {
			ElementNode child = new ElementNode(((HtmlSchema)lineInfo.UserData).GeneratedElement, this, lineInfo) { Flags = node.Depth & ~0x1000 };
			if (node.Properties != null) {
				foreach (KeyValuePair<AttributeName, ValueAttribute> kvp in node.Properties) {
					child.Attributes[kvp.Key] = kvp.Value;
				}
			}

			if (node.ImportantProperties != null) {
				foreach (KeyValuePair<AttributeName, ValueAttribute> kvp in node.ImportantProperties) {
					child.Attributes[kvp.Key] = kvp.Value;
				}
			}

			if ((child.Flags & 0x2000) != 0) {
				UpdateCounters(child);
			}
			// Attribute 184 must be a non-empty list; if it is not, or if any item has type 1 or
			// 2, no child is produced.
			ListAttribute attr = child.Attributes.Get(184) as ListAttribute;
			if (attr == null || attr.Items.Count == 0) {
				return null;
			}
			StringBuilder b = new StringBuilder();
            ValueAttribute value;
            ElementNode image;
            // String items (-2), items of type 10 that reference one of this element's attributes
            // by tag, counter items (7, 8) and quote items (3, 4) all accumulate into one text
            // run. A type -7 item first flushes the pending text into a text node and then adds an
            // image element with that item as its source attribute.
            foreach (ValueAttribute a in attr.Items) {
                switch (a.Type) {
                case 1:
                case 2:
                    return null;
                case -7:
                    if (b.Length > 0) {
                        ((HtmlSchema)lineInfo.UserData).TextContent.AppendText(b.ToString(), false, child, null, lineInfo);
                        b.Remove(0, b.Length);
                    }
                    image = new ElementNode(((HtmlSchema)lineInfo.UserData).ImageElement, child, lineInfo);
                    image.Attributes[((HtmlSchema)lineInfo.UserData).SourceAttribute] = a;
                    child.Name.AppendNode(image, null, lineInfo);
                    break;
                case 10:
                    value = this.Attributes.Get(((AttributeReference)a).Tag, (Tag)null);
                    if (value != null) {
                        b.Append(value.ToString());
                    }
                    break;
                case -2:
                    b.Append(((StringAttribute)a).Value);
                    break;
                case 7:
                    b.Append(FormatCounter((CountersAttribute)a, child));
                    break;
                case 8:
                    b.Append(FormatCounters((CountersWithSeparatorAttribute)a, child));
                    break;
				// Bit 0x8000 is set on this element after the lookup, so later quotes under it are
				// treated as nested. A nested quote with a four-item list takes the inner opening
				// mark at index 2; otherwise it takes index 0. With no list at all, a straight
				// double quote is used.
				case 3: {
					bool t1;
					ListAttribute fa = FindQuotes(child, out t1);
					Flags |= 0x8000;
					if (fa != null) {
						if (t1 && fa.Items.Count == 4) {
							b.Append(fa.Items[2]);
						} else {
							b.Append(fa.Items[0]);
						}
					} else {
						b.Append('"');
					}
					break;
				}
                // The closing quote clears this element's 0x8000 bit before the lookup, so the
                // matching opening quote on this element does not count as nesting, and then sets
                // the bit again. Indexes 3 and 1 mirror the opening case.
                case 4: {
						Flags &= ~0x8000;
						bool t2;
						ListAttribute fa = FindQuotes(child, out t2);
						Flags |= 0x8000;
						if (fa != null) {
							if (t2 && fa.Items.Count == 4) {
								b.Append(fa.Items[3]);
							} else {
								b.Append(fa.Items[1]);
							}
						} else {
							b.Append('"');
						}
					}
					break;
				}
			}
			// Any remaining text is flushed. The child is returned only if it holds at least one
			// child node after the appends.
			if (b.Length > 0) {
				((HtmlSchema)lineInfo.UserData).TextContent.AppendText(b.ToString(), false, child, null, lineInfo);
			}
			if (child.Children.Count > 0) {
				return child;
			}
			return null;
		}

		/// <summary>
		/// Walks from node up to the root. The quotes list comes from attribute 1478 on the nearest
		/// node with bit 0x4000, and nested turns true at the nearest node with bit 0x8000. The
		/// walk stops as soon as both are known; otherwise it returns whatever was found, which may
		/// be null.
		/// </summary>
		private static ListAttribute FindQuotes(TreeNode2 node, out bool nested) {
			ListAttribute quotes = null;
			nested = false;
			while (node != null) {
				if (quotes == null && (node.Flags & 0x4000) != 0) {
					quotes = node.Attributes.Get(1478) as ListAttribute;
					if (nested) {
						return quotes;
					}
				}
				if (!nested && (node.Flags & 0x8000) != 0) {
					nested = true;
					if (quotes != null) {
						return quotes;
					}
				}
				node = node.Parent;
			}
			return quotes;
		}

		/// <summary>
		/// Uses the value from the nearest element, itself or an ancestor, whose counters define
		/// the name. If none does, the counter is created at 0 on the element itself. GetString
		/// receives value - 1 and falls back to plain digits on InvalidOperationException. A null
		/// element or a None style yields an empty string.
		/// </summary>
		private static string FormatCounter(CountersAttribute counter, ElementNode element) {
			if (element == null || counter.ListStyle == ColumnType.None) {
				return string.Empty;
			}
			int value = 0;
			bool found = false;
			ElementNode current = element;
			while (current != null && !found) {
				if (current.counters != null && current.counters.ContainsKey(counter.CounterName)) {
					value = current.counters[counter.CounterName];
					found = true;
				} else {
					current = current.parent as ElementNode;
				}
			}

			if (!found) {
				if (element.counters == null) {
					element.counters = new Dictionary<string, int>();
				}
				element.counters[counter.CounterName] = 0;
				value = 0;
			}

			NumberStyle style = CreateNumberStyle(counter.ListStyle);
			try {
				return style.GetString(value - 1);
			} catch (InvalidOperationException) {
				return value.ToString();
			}
		}

		/// <summary>
		/// Every element up the chain that defines the name pushes its value, so popping yields the
		/// outermost value first. For example, with separator ".", an outer value 2 and an inner
		/// value 5 give "2.5" under the digit fallback. If no element defines the name, it is
		/// created at 0 on the element.
		/// </summary>
		private static string FormatCounters(CountersWithSeparatorAttribute counter, ElementNode element) {
			if (element == null || counter.ListStyle == ColumnType.None) {
				return string.Empty;
			}
			Stack<int> values = new Stack<int>();
			ElementNode current = element;
			while (current != null) {
				if (current.counters != null && current.counters.ContainsKey(counter.CounterName)) {
					values.Push(current.counters[counter.CounterName]);
				}
				current = current.parent as ElementNode;
			}
			if (values.Count == 0) {
				if (element.counters == null) {
					element.counters = new Dictionary<string, int>();
				}
				element.counters[counter.CounterName] = 0;
				values.Push(0);
			}
			NumberStyle style = CreateNumberStyle(counter.ListStyle);
			StringBuilder b = new StringBuilder();
			int value;
			// The last value is handled after the loop so that no trailing separator is appended.
			while (values.Count != 1) {
				value = values.Pop();
				try {
					b.Append(style.GetString(value - 1));
				} catch (InvalidOperationException) {
					b.Append(value.ToString());
				}
				b.Append(counter.Separator);
			}
			value = values.Pop();
			try {
				b.Append(style.GetString(value - 1));
			} catch (InvalidOperationException) {
				b.Append(value.ToString());
			}
			return b.ToString();
		}

        /// <summary>
        /// Both Decimal and DecimalLeadingZero share PageNumber.Decimal, and each letter pair
        /// (LowerLatin/LowerAlpha, UpperLatin/UpperAlpha, LowerGreek/UpperGreek) uses the same
        /// letter string. Any other value, None included, throws ArgumentException, so callers
        /// check for None first.
        /// </summary>
        private static NumberStyle CreateNumberStyle(ColumnType type) {
            switch (type) {
            case ColumnType.LowerGreek:
                return new PageNumber.AlphabetStyle(1, string.Empty, string.Empty, "XIDCDLMVUABYETROFJQPSNKHWZG");
            case ColumnType.UpperGreek:
                return new PageNumber.AlphabetStyle(1, string.Empty, string.Empty, "XIDCDLMVUABYETROFJQPSNKHWZG");
            case ColumnType.Circle:
                return new PageNumber.LiteralStyle(0, string.Empty, string.Empty, "○");
            case ColumnType.Disc:
                return new PageNumber.LiteralStyle(0, string.Empty, string.Empty, "●");
            case ColumnType.Decimal:
                return PageNumber.Decimal;
            case ColumnType.DecimalLeadingZero:
                return PageNumber.Decimal;
            case ColumnType.LowerLatin:
                return new PageNumber.AlphabetStyle(1, string.Empty, string.Empty, "abcdefghijklmnopqrstuvwxyz");
            case ColumnType.Thai:
                return new PageNumber.RepeatedLetterStyle(1, string.Empty, string.Empty, "มิ?\u0E48?\u0E49?\u0E4A?\u0E4B?\u0E45?\u0E4C?\u0E4D?\u0E4E?\u0E4F");
            case ColumnType.LowerAlpha:
                return new PageNumber.AlphabetStyle(1, string.Empty, string.Empty, "abcdefghijklmnopqrstuvwxyz");
            case ColumnType.LowerRoman:
                return new PageNumber.RomanStyle(1, string.Empty, string.Empty, false);
            case ColumnType.UpperRoman:
                return new PageNumber.RomanStyle(1, string.Empty, string.Empty, true);
            case ColumnType.UpperLatin:
                return new PageNumber.AlphabetStyle(1, string.Empty, string.Empty, "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
            case ColumnType.UpperAlpha:
                return new PageNumber.AlphabetStyle(1, string.Empty, string.Empty, "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
            case ColumnType.Square:
                return new PageNumber.LiteralStyle(0, string.Empty, string.Empty, "■");
            default:
                throw new ArgumentException("type");
            }
        }

		/// <summary>
		/// Resets from attribute 913 run first: each string item names a counter, an optional
		/// integer right after it gives the start value (default 0), and the result is stored on
		/// this element. Unless attribute 217 has type 17, increments from attribute 912 then add a
		/// step (default 1) to the nearest element defining the name. For example, [item, 2] raises
		/// an ancestor's item from 4 to 6, and a name defined nowhere is created on this element
		/// with the step as its value.
		/// </summary>
		private static void UpdateCounters(TreeNode2 node) {
			int index;
			ElementNode element = (ElementNode)node;
			string counterName;
			ListAttribute list = node.Attributes.Get(913) as ListAttribute;
			if (list != null) {
				for (index = 0; index < list.Items.Count; index++) {
					if (list.Items[index].Type == -2) {
						int initial = 0;
						counterName = ((StringAttribute)list.Items[index]).Value;
						// An integer right after a name is consumed by advancing the index, so it
						// is never read as a name.
						if (index + 1 < list.Items.Count && list.Items[index + 1].Type == -3) {
							initial = ((IntegerValue)list.Items[index + 1]).Value;
							index++;
						}
						if (element.counters == null) {
							element.counters = new Dictionary<string, int>();
						}
						element.counters[counterName] = initial;
					}
				}
			}
			ValueAttribute display = node.Attributes.Get(217);
			if (display != null && display.Type == 17) {
				return;
			}
			list = node.Attributes.Get(912) as ListAttribute;
			if (list != null) {
				for (int i = 0; i < list.Items.Count; i++) {
					if (list.Items[i].Type == -2) {
						int inc = 1;
						counterName = ((StringAttribute)list.Items[i]).Value;
						if (i + 1 < list.Items.Count && list.Items[i + 1].Type == -3) {
							inc = ((IntegerValue)list.Items[i + 1]).Value;
							i++;
						}
						ElementNode parent = element;
						bool done = false;
						while (parent != null && !done) {
							if (parent.counters != null && parent.counters.ContainsKey(counterName)) {
								parent.counters[counterName] = parent.counters[counterName] + inc;
								done = true;
							} else {
                                parent = parent.parent as ElementNode;
							}
						}
						if (!done) {
							if (element.counters == null) {
								element.counters = new Dictionary<string, int>();
							}
							element.counters[counterName] = inc;
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs the same reset-then-increment pass on this element outside of styling.
		/// </summary>
		public void Reset() {
			UpdateCounters(this);
		}

		private readonly NodeName name;

		/// <summary>
		/// Shared with the interface's Depth property; bits 0x1000, 0x2000, 0x4000, 0x8000 and
		/// 65536 are the ones this class reads or changes.
		/// </summary>
		private int flags;

		private readonly AttributeCollection2 attributes;

		private readonly IList<TreeNode2> children;

		private readonly TreeNode2 parent;

		private readonly LineInfo lineInfo;

		private readonly int lineNumber;

		private readonly int linePosition;

		/// <summary>
		/// Created lazily. Null means this element defines no counters, and lookups then continue
		/// at the parent. On a parent it also holds "#item".
		/// </summary>
		private Dictionary<string, int> counters;

	}
}
