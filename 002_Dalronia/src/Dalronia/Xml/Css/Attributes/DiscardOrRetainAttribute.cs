/*
 * Parses a property whose value is one of two keywords, "discard" or "retain", and leaves the
 * matching to ReadKeyword in the base class.
 */
using System;

using Dalronia.Xml.Collections;
using Dalronia.Xml.Styles;
using System.Xml;

namespace Dalronia.Xml.Css.Attributes {
	using ElementNode = Dalronia.Xml.IXmlNode;
	/// <summary>
	/// Represents a property with the discard or retain value.
	/// </summary>
	public class DiscardOrRetainAttribute : ValueListProperty {
		///<summary>Discard property.</summary>
		public const int Discard = 1;

		///<summary>Retain property.</summary>
		public const int Retain = 2;

		private readonly KeywordValueCollection keywords = new KeywordValueCollection();

		public DiscardOrRetainAttribute(Tag name, Tag alias, Boolean allowEmpty, KeywordMode flagGroup)
			: base(name, alias, allowEmpty, flagGroup) {
			// The keyword values 1 and 2 match the Discard and Retain constants. Each instance
			// fills its own table here, and Read passes that table to ReadKeyword.
			keywords.Add("discard", 1);
			keywords.Add("retain", 2);
		}

		protected internal override Boolean Read(ParseContext context, ref Int32 position, ref Int32 end, Boolean strict, ElementNode element, out IAttribute value) {
			return ReadKeyword(context, ref position, ref end, strict, out value, keywords);
		}
	}
}
