/*
 * Parses a semicolon-separated list into n1C75Attribute items that can be counted, indexed or
 * enumerated. ToString lists each item on its own line.
 */
using System;
using System.Collections;

using Dalronia.Xml;


namespace Dalronia.SVG {
internal class ValueListAttribute: XmlAttribute {

		private ArrayList items;

			public ValueListAttribute(ParseContext context)
				: base(context) {
					;
			}

			public ValueListAttribute(ParseContext context, string value)
				: base(context, value) {
					;
			}

        protected override void Parse (string value) {

				// Parse replaces any earlier list, so a parse never appends to older items.
				SetDefault ();

				if (value != null && value.Length != 0) {
					int index = 0;

					// The remaining text is trimmed before each search, so each item loses its
					// leading spaces but keeps its trailing ones. For example, "a; b ;c" gives
					// "a", "b " and "c". A trailing semicolon adds no empty item, but ";;" inside
					// the text does.
					while (value.Length > 0 && index != -1) {

						value = value.Trim();
						index = value.IndexOf (";");

						if (index == -1) {
							items.Add(new n1C75Attribute (n274A, value));
						} else {
							items.Add(new n1C75Attribute (n274A, value.Substring (0, index)));
							value = value.Remove(0, index+1);
						}
					}     
				} else {
					// Null or empty input throws, and the list left by SetDefault is empty.
					throw new AttributeParseException ("Bad string for parsing");
				}
			}

        protected override void SetDefault() {
				items = new ArrayList ();
			}

			public bool HasItems () {
				// Returns false both before any list exists and when the list is empty.
				if (items == null || ItemCount () == 0) {
					return false;
				}

				return true;
			}	 

			public IEnumerator GetItemEnumerator () {
				return items.GetEnumerator();
			}

			public int ItemCount() {
				return items.Count;
			}

			public n1C75Attribute GetItem(int position) {
				return (n1C75Attribute) items[position];
			}

		public override string ToString () {
			string result = "\n    values: ";

			if (HasItems()) {
				for (int index = 0; index < ItemCount(); index++) {
					result += "\n\t"+GetItem(index).ToString();
				}
			}

			return result;
		}
	}
}
