/*
 * Parses and resolves a baseline alignment property. A keyword table maps each accepted word to
 * one of the numeric constants, and Read falls back to a length when no keyword matches.
 * GetEffectiveValue returns the element's own value, otherwise the entry under 854 when its Type
 * is -1, otherwise the auto fallback.
 */
using System;
using Dalronia.Xml.Collections;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class AlignmentBaselineAttribute : ValueListProperty
	{
		public const int None = 0;
		public const int Auto = 1;
		public const int Baseline = 2;
		public const int BeforeEdge = 3;
		public const int TextBeforeEdge = 4;
		public const int Central = 5;
		public const int Middle = 6;
		public const int AfterEdge = 7;
		public const int TextAfterEdge = 8;
		public const int Ideographic = 9;
		public const int Alphabetic = 10;
		public const int Hanging = 11;
		public const int Mathematical = 12;
		public const int Top = 13;
		public const int Bottom = 14;
		public const int TextTop = 15;
		public const int TextBottom = 16;

		/// <summary>
		/// Each instance builds its own table; None has no keyword, so it cannot be parsed from
		/// text.
		/// </summary>
		private readonly KeywordValueCollection keywords = new KeywordValueCollection();

		internal AlignmentBaselineAttribute(Tag tag, Tag relatedTag)
			: base(tag, relatedTag, false, KeywordMode.AlignmentBaseline)
		{
			// The auto entry is also kept as the fallback, which is returned whenever no value
			// resolves.
			this.fallback = this.keywords.Add("auto", Auto);
			this.keywords.Add("baseline", Baseline);
			this.keywords.Add("before-edge", BeforeEdge);
			this.keywords.Add("text-before-edge", TextBeforeEdge);
			this.keywords.Add("central", Central);
			this.keywords.Add("middle", Middle);
			this.keywords.Add("after-edge", AfterEdge);
			this.keywords.Add("text-after-edge", TextAfterEdge);
			this.keywords.Add("ideographic", Ideographic);
			this.keywords.Add("alphabetic", Alphabetic);
			this.keywords.Add("hanging", Hanging);
			this.keywords.Add("mathematical", Mathematical);
			this.keywords.Add("top", Top);
			this.keywords.Add("bottom", Bottom);
			this.keywords.Add("text-top", TextTop);
			this.keywords.Add("text-bottom", TextBottom);
		}

		protected internal override bool Read(ParseContext source, ref int position, ref int end, bool important, ElementNode element, out IAttribute value)
		{
			// The length reader runs only when no keyword matched, and its result replaces the
			// value from the failed keyword read.
			return ReadKeyword(source, ref position, ref end, important, out value, this.keywords)
				|| ReadLengthValue(source, ref position, ref end, important, out value);
		}

		public override IAttribute GetEffectiveValue(ElementNode element)
		{
			// Elements without bit 128 set in Depth get the fallback at once, with no attribute
			// lookups.
			if (element == null || (element.Depth & 128) == 0)
				return this.fallback;

			IAttribute value = element.Attributes.Get((AttributeName)this);
			if (value != null)
				return value;

			IAttribute inherited = element.Attributes.Get(854);
			if (inherited == null)
				return this.fallback;
			// The entry under 854 is used only when its Type is -1; any other type, or no entry,
			// gives auto.
			if (inherited.Type == -1)
				return inherited;
			return this.fallback;
		}
	}
}
