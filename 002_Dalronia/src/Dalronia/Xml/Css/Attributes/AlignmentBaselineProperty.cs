/*
 * Defines keyword-based properties for alignment baseline, dominant baseline, baseline shift and
 * retention, each built on ValueListProperty. Every constructor fills its own keyword collection,
 * and the first three keep the value returned for their first keyword in the base field fallback.
 * Read is the parse hook: it tries keywords and, where allowed, a length in that order, advancing
 * position and tokenStart by reference. GetEffectiveValue resolves a node's value at lookup time
 * from the node's own attribute first, then from attribute 854 when the node has none.
 */
using System;
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using DefaultValue2 = Dalronia.Xml.Attributes.IntegerAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	/// <summary>
	/// Alignment baseline property whose value is a keyword from the list below or, failing that, a
	/// length.
	/// </summary>
	public class AlignmentBaselineProperty : ValueListProperty
	{
		public const int Inherit = 0;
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
		/// Maps keyword text to value attributes; GetEffectiveValue indexes it by text, so a mapped
		/// result is whatever this collection holds for that text.
		/// </summary>
		private readonly KeywordValueCollection keywords = new KeywordValueCollection();

		internal AlignmentBaselineProperty(Tag ownerTag, Tag valueTag)
				: base(ownerTag, valueTag, false, KeywordMode.AlignmentBaseline)
		{
			// Add returns the value it stores, so fallback here is the auto keyword.
			fallback = keywords.Add("auto", Auto);
			keywords.Add("baseline", Baseline);
			keywords.Add("before-edge", BeforeEdge);
			keywords.Add("text-before-edge", TextBeforeEdge);
			keywords.Add("central", Central);
			keywords.Add("middle", Middle);
			keywords.Add("after-edge", AfterEdge);
			keywords.Add("text-after-edge", TextAfterEdge);
			keywords.Add("ideographic", Ideographic);
			keywords.Add("alphabetic", Alphabetic);
			keywords.Add("hanging", Hanging);
			keywords.Add("mathematical", Mathematical);
			keywords.Add("top", Top);
			keywords.Add("bottom", Bottom);
			keywords.Add("text-top", TextTop);
			keywords.Add("text-bottom", TextBottom);
		}

		/// <summary>
		/// Short-circuit order: a length is read only when no keyword matched at this position.
		/// </summary>
		protected internal override bool Read(ParseInput input, ref int position, ref int tokenStart, bool strict, IXmlNode node, out ValueAttribute value)
		{
			return ReadKeyword(input, ref position, ref tokenStart, strict, out value, keywords) 
					|| ReadLengthValue(input, ref position, ref tokenStart, strict, out value);
		}

		/// <summary>
		/// Without the 0x80 Depth bit the node is not considered, and the default is returned.
		/// Otherwise an explicit value wins. Failing that, a vertical-align (854) keyword maps to
		/// the edge or baseline it aligns to (top to before-edge, text-top to text-before-edge,
		/// bottom to after-edge, text-bottom to text-after-edge, middle, central); a length is
		/// returned as it is.
		/// </summary>
		public override ValueAttribute GetEffectiveValue(IXmlNode node)
		{
			// A null node takes the same early exit as a node without the bit, so both yield auto.
			if (node == null || (node.Depth & 0x80) == 0) return fallback;
			ValueAttribute value = node.Attributes.Get(this);
			if (value != null) return value;
			// Reached only when the node has no value of its own; 854 is read from the same node,
			// not from a parent.
			ValueAttribute reference = node.Attributes.Get(854);
			if (reference == null) return fallback;

			// Trace: with no own value and an 854 attribute of Type 7, the result is before-edge;
			// Type 10 or any other unlisted Type falls through to auto.
			switch (reference.Type)
			{
				// Type -1 is the case that hands back the 854 attribute object itself.
				case -1: return reference;
				case 7: return keywords["before-edge"];
				case 5: return keywords["text-before-edge"];
				case 9: return keywords["central"];
				case 2: return keywords["middle"];
				case 8: return keywords["after-edge"];
				case 6: return keywords["text-after-edge"];
			}
			return fallback;
		}
	}

	/// <summary>
	/// Dominant baseline, read from keywords only. Its effective value can come from
	/// vertical-align (854).
	/// </summary>
	internal class DominantBaselineProperty : ValueListProperty
	{
		/// <summary>
		/// Same codes as AlignmentBaselineProperty, so a stored code names the same keyword in
		/// both.
		/// </summary>
		public const int Inherit = 0;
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

		private readonly KeywordValueCollection keywords = new KeywordValueCollection();

		/// <summary>
		/// Builds the same sixteen keywords with auto as fallback and also passes
		/// KeywordMode.AlignmentBaseline to the base.
		/// </summary>
		internal DominantBaselineProperty(Tag ownerTag, Tag valueTag)
				: base(ownerTag, valueTag, false, KeywordMode.AlignmentBaseline)
		{
			fallback = keywords.Add("auto", Auto);
			keywords.Add("baseline", Baseline);
			keywords.Add("before-edge", BeforeEdge);
			keywords.Add("text-before-edge", TextBeforeEdge);
			keywords.Add("central", Central);
			keywords.Add("middle", Middle);
			keywords.Add("after-edge", AfterEdge);
			keywords.Add("text-after-edge", TextAfterEdge);
			keywords.Add("ideographic", Ideographic);
			keywords.Add("alphabetic", Alphabetic);
			keywords.Add("hanging", Hanging);
			keywords.Add("mathematical", Mathematical);
			keywords.Add("top", Top);
			keywords.Add("bottom", Bottom);
			keywords.Add("text-top", TextTop);
			keywords.Add("text-bottom", TextBottom);
		}

		/// <summary>
		/// No length reader follows, so text that is not a keyword fails here.
		/// </summary>
		protected internal override bool Read(ParseInput input, ref int position, ref int tokenStart, bool strict, IXmlNode node, out ValueAttribute value)
		{
			return ReadKeyword(input, ref position, ref tokenStart, strict, out value, keywords);
		}

		/// <summary>
		/// If there is no explicit value, the Type of vertical-align (854) is mapped to a baseline
		/// keyword. For example, Type 9 gives central. Unlisted types fall to baseline.
		/// </summary>
		public override ValueAttribute GetEffectiveValue(IXmlNode node)
		{
			// A missing node, a missing 0x80 bit or a missing 854 attribute yields auto, while an
			// 854 attribute of an unlisted Type yields baseline.
			if (node == null || (node.Depth & 0x80) == 0) return fallback;
			ValueAttribute value = node.Attributes.Get(this);
			if (value != null) return value;
			ValueAttribute reference = node.Attributes.Get(854);
			if (reference == null) return fallback;
			
			switch(reference.Type)
			{
				// Types 7, 5, 9, 2, 8 and 6 map as in AlignmentBaselineProperty; there is no -1
				// case, so Type -1 also ends at baseline.
				case 7: return keywords["before-edge"];
				case 5: return keywords["text-before-edge"];
				case 9: return keywords["central"];
				case 2: return keywords["middle"];
				case 8: return keywords["after-edge"];
				case 6: return keywords["text-after-edge"];
				case 10: return keywords["baseline"];
			}

			return keywords["baseline"];
		}
	}

	/// <summary>
	/// Baseline shift property: keyword baseline, sub or super with codes 1 to 3, or else a length.
	/// </summary>
	public class BaselineShiftProperty : ValueListProperty
	{
		public const int Inherit = 0;
		public const int Baseline = 1;
		public const int Sub = 2;
		public const int Super = 3;
		
		private readonly KeywordValueCollection keywords = new KeywordValueCollection();

		public BaselineShiftProperty(Tag ownerTag, Tag valueTag)
				: base(ownerTag, valueTag, false, KeywordMode.BaselineShift)
		{
			// Here the fallback is baseline, not auto.
			fallback = keywords.Add("baseline", Baseline);
			keywords.Add("sub", Sub);
			keywords.Add("super", Super);
		}

		/// <summary>
		/// Type 0 means inherit. The loop climbs through node.NextSibling until it finds a non-inherit
		/// value, or returns the default once the chain ends.
		/// </summary>
		public override ValueAttribute GetEffectiveValue(IXmlNode node)
		{
		    if (node == null || (node.Depth & 0x80) == 0) return fallback;
		    ValueAttribute value = node.Attributes.Get(this);
		    if (value != null)
		    {
		        // An explicit Type 0 starts a walk; any other explicit value is returned as is.
		        if (value.Type == 0)
		        {
		            // The first pass re-reads the starting node, whose value is Type 0, so the
		            // search really begins at NextSibling. Example: node Type 0, next sibling
		            // without a value, the one after that sub, gives sub.
		            while (node != null)
		            {
		                value = node.Attributes.Get(this);
		                if (value != null && value.Type != 0) return value;
		                // The walk ends when NextSibling is null and does not check any sibling's
		                // 0x80 bit.
		                node = node.NextSibling;
		            }
		            return fallback;
		        }
		        return value;
		    }
		    // If there is no explicit value, a vertical-align (854) Type of 3 maps to sub and a Type
		    // of 4 maps to super. Other types give baseline.
		    ValueAttribute reference = node.Attributes.Get(854);
		    if (reference == null) return fallback;

		    switch (reference.Type)
		    {
		        case 3: return keywords["sub"];
		        case 4: return keywords["super"];
		        case 10: return keywords["baseline"];
		    }

		    return keywords["baseline"];
		}

		protected internal override bool Read(ParseInput input, ref int position, ref int tokenStart, bool strict, IXmlNode node, out ValueAttribute value)
		{
			return ReadKeyword(input, ref position, ref tokenStart, strict, out value, keywords)
					|| ReadLengthValue(input, ref position, ref tokenStart, strict, out value);
		}
	}

	/// <summary>
	/// Keywords discard and retain only; the caller supplies isRequired and the keyword mode, and
	/// no fallback is assigned here.
	/// </summary>
	internal class RetentionProperty : ValueListProperty
	{
		public const int Discard = 1;
		public const int Retain = 2;

		private readonly KeywordValueCollection keywords = new KeywordValueCollection();

		public RetentionProperty(Tag ownerTag, Tag valueTag, bool isRequired, KeywordMode flags)
				: base(ownerTag, valueTag, isRequired, flags)
		{
			keywords.Add("discard", Discard);
			keywords.Add("retain", Retain);
		}

		protected internal override bool Read(ParseInput input, ref int position, ref int tokenStart, bool strict, IXmlNode node, out ValueAttribute value)
		{
			return ReadKeyword(input, ref position, ref tokenStart, strict, out value, keywords);
		}
	}
}
