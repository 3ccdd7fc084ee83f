/*
 * Defines style filters that each test one XML node against a pseudo-class or pseudo-element
 * condition. Each filter reports its kind through BorderStyle2, answers Matches for a node and
 * rebuilds its selector text in ToString. NthSelector finds the node's position among its parent's
 * children and applies the an+b rule, and NotSelector inverts another filter. LangSelector
 * compares one attribute's hyphen-separated parts with a language string, and the pseudo-element
 * and alt-link filters return fixed answers or check a name and an attribute. Four of the five
 * constructors throw on an unsupported state or on null or empty input.
 */
using System;
using System.Collections.Generic;
using Dalronia.Xml;

namespace Dalronia.Xml.Styles
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class NthSelector : IStyleFilter
	{
		private readonly PseudoState pseudoClass;
		/// <summary>
		/// step and offset are the a and b of an+b; an index matches when it equals offset plus a
		/// non-negative multiple of step.
		/// </summary>
		private readonly int step;
		private readonly int offset;

		internal NthSelector(PseudoState pseudoClass, int step, int offset)
		{
			PseudoState state = pseudoClass;
			switch (state)
			{
			case PseudoState.NthChild:
			case PseudoState.NthLastChild:
			case PseudoState.NthLastOfType:
			case PseudoState.NthOfType:
				this.pseudoClass = pseudoClass;
				break;
			default:
				throw new ArgumentException("paramPseudoClass");
			}
			this.step = step;
			this.offset = offset;
		}

		public BorderStyle2 Kind
		{
			get
			{
				return BorderStyle2.Nth;
			}
		}

		public PseudoState PseudoClass
		{
			get
			{
				return this.pseudoClass;
			}
		}

		/// <summary>
		/// With step 2 and offset 1, index 5 gives diff 4; 4 % 2 is 0 and 4 / 2 is 2, so it
		/// matches. A negative step counts down: step -1 and offset 3 accept 3, 2 and 1, while 4
		/// gives the quotient 1 / -1, which is -1. Step 0 accepts only the index equal to offset.
		/// </summary>
		public bool IsMatchingIndex(int index)
		{
			if (this.step == 0)
			{
				return index == this.offset;
			}
			int diff = index - this.offset;
			return diff % this.step == 0 && diff / this.step >= 0;
		}

		public bool Matches(IXmlNode node)
		{
			if (node == null)
			{
				return false;
			}
			int num;
			PseudoState state = this.pseudoClass;
			switch (state)
			{
			case PseudoState.NthChild:
				if (ReferenceEquals(node.Parent, null))
				{
					return false;
				}
				// IndexOf is 0-based, so 1 is added to compare with the 1-based an+b index.
				num = node.Parent.Children.IndexOf(node);
				return this.IsMatchingIndex(num + 1);
			case PseudoState.NthLastChild:
				if (ReferenceEquals(node.Parent, null))
				{
					return false;
				}
				// Count minus the 0-based index gives the 1-based position from the end: with 5
				// children, the one at index 1 is 4th from last.
				num = node.Parent.Children.Count - node.Parent.Children.IndexOf(node);
				return this.IsMatchingIndex(num);
			case PseudoState.NthLastOfType:
				if (ReferenceEquals(node.Parent, null))
				{
					return false;
				}
				int sameNameCount = 0;
				int val = 0;
				foreach (IXmlNode child in node.Parent.Children)
				{
					// Local names are compared with ReferenceEquals, so two names count as the
					// same type only when they are the same object; children whose Name is null
					// are skipped.
					if (!ReferenceEquals(child.Name, null) && ReferenceEquals(child.Name.LocalName, node.Name.LocalName))
					{
						sameNameCount++;
						if (ReferenceEquals(child, node))
						{
							val = sameNameCount;
						}
					}
				}
				// val is the node's 1-based position among same-named siblings, and sameNameCount is their
				// total. With 4 such siblings and the node second, 4 - 2 + 1 = 3 from the end.
				return this.IsMatchingIndex(sameNameCount - val + 1);
			case PseudoState.NthOfType:
			{
				if (ReferenceEquals(node.Parent, null))
				{
					return false;
				}
				num = 0;
				// Counting stops at the node itself, so num is its 1-based position among
				// same-named siblings.
				foreach (IXmlNode child in node.Parent.Children)
				{
					if (!ReferenceEquals(child.Name, null) && ReferenceEquals(child.Name.LocalName, node.Name.LocalName))
					{
						num++;
						if (ReferenceEquals(child, node))
						{
							break;
						}
					}
				}
				return this.IsMatchingIndex(num);
			}
			}
			return false;
		}

		public override string ToString()
		{
			string str;
			// An offset of 0 prints only the step, as in 2n, and a step of 0 prints only the
			// offset.
			if (this.offset == 0)
			{
				str = string.Format("{0}n", this.step);
			}
			else if (this.step == 0)
			{
				str = string.Format("{0}", this.offset);
			}
			else
			{
				str = string.Format("{0}n+{1}", this.step, this.offset);
			}
			switch (this.pseudoClass)
			{
			case PseudoState.NthChild:
				return string.Format("nth-child({0})", str);
			case PseudoState.NthLastChild:
				return string.Format("nth-last-child({0})", str);
			case PseudoState.NthLastOfType:
				return string.Format("nth-last-of-type({0})", str);
			case PseudoState.NthOfType:
				return string.Format("nth-of-type({0})", str);
			}
			return ":nth(#ERR)";
		}
	}
	public class PseudoElementSelector : IStyleFilter
	{
		private readonly PseudoState pseudoElement;

		internal PseudoElementSelector(PseudoState pseudoElement)
		{
			PseudoState state = pseudoElement;
			switch (state)
			{
			case PseudoState.After:
			case PseudoState.Before:
			case PseudoState.FirstLetter:
			case PseudoState.FirstLine:
			case PseudoState.Selection:
				break;
			default:
				throw new ArgumentException("pseudoClass");
			}
			this.pseudoElement = pseudoElement;
		}

		public BorderStyle2 Kind
		{
			get
			{
				return BorderStyle2.PseudoElement;
			}
		}

		public PseudoState PseudoElement
		{
			get
			{
				return this.pseudoElement;
			}
		}

		public bool Matches(IXmlNode node)
		{
			if (node == null)
			{
				return false;
			}
			// The result depends only on the pseudo-element kind, not on the node: after, before
			// and first-line match every non-null node, and first-letter and selection match none.
			switch (this.pseudoElement)
			{
			case PseudoState.After:
				return true;
			case PseudoState.Before:
				return true;
			case PseudoState.FirstLine:
				return true;
			case PseudoState.FirstLetter:
				return false;
			case PseudoState.Selection:
				return false;
			default:
				throw new NotImplementedException("pseudoElement");
			}
		}

		public override string ToString()
		{
			switch (this.pseudoElement)
			{
			case PseudoState.After:
				return "::after";
			case PseudoState.Before:
				return "::before";
			case PseudoState.FirstLine:
				return "::first-line";
			case PseudoState.FirstLetter:
				return "::first-letter";
			case PseudoState.Selection:
				return "::selection";
			}
			return "::ERR";
		}
	}
	public class NotSelector : IStyleFilter
	{
		private readonly IStyleFilter selector;
		internal NotSelector(IStyleFilter selector)
		{
			if (ReferenceEquals(selector, null))
			{
				throw new ArgumentNullException("selector");
			}
			// Combinators, pseudo-elements and other negations are refused, so a negation cannot
			// nest.
			switch (selector.Kind)
			{
			case BorderStyle2.Combinator:
			case BorderStyle2.PseudoElement:
			case BorderStyle2.Not:
				throw new ArgumentException("selector has invalid ItemType");
			default:
				this.selector = selector;
				return;
			}
		}

		public IStyleFilter InnerSelector
		{
			get
			{
				return this.selector;
			}
		}

		public BorderStyle2 Kind
		{
			get
			{
				return BorderStyle2.Not;
			}
		}

		public BorderStyle2 NegatedKind
		{
			get
			{
				return this.selector.Kind;
			}
		}

		public bool Matches(IXmlNode node)
		{
			// The inner result is negated as is, so where the inner filter returns false for a
			// null node, as NthSelector does, this returns true.
			return !this.selector.Matches(node);
		}

		public override string ToString()
		{
			return string.Format(":not({0})", this.selector);
		}
	}
	public class LangSelector : IStyleFilter
	{
		private readonly string language;
		internal LangSelector(string language)
		{
			if (string.IsNullOrEmpty(language))
			{
				throw new ArgumentNullException("lang");
			}
			this.language = language;
		}

		public BorderStyle2 Kind
		{
			get
			{
				return BorderStyle2.Lang;
			}
		}

		public string Language
		{
			get
			{
				return this.language;
			}
		}

		public bool Matches(IXmlNode node)
		{
			if (node == null)
			{
				return false;
			}
			bool result;
			// Only the node's own attributes are examined, and the first one whose local name code
			// is 417 decides the result; with no such attribute the match fails.
			foreach (KeyValuePair<AttributeFactory, AttributeValue> current in node.Attributes)
			{
				if (current.Key.LocalName.Code == 417)
				{
					// Every hyphen-separated part of the attribute value must occur in the
					// selector's language as a whole hyphen-separated segment. For example, parts
					// "en" and "us" both occur in "en-us".
					string[] parts = current.Value.ToString().Split(new char[]
					{
						'-'
					});
					if (parts.Length > 0)
					{
						for (int i = 0; i < parts.Length; i++)
						{
							string pattern = parts[i];
							// Regex.Escape makes each part match literally, and the four
							// alternatives accept it at the start, in the middle, at the end or as
							// the whole language string, always bounded by hyphens or string ends.
							System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(string.Format("(^{0}-)|(-{0}-)|(-{0}$)|(^{0}$)", System.Text.RegularExpressions.Regex.Escape(pattern)));
							if (!regex.IsMatch(this.language))
							{
								result = false;
								return result;
							}
						}
						result = true;
						return result;
					}
					result = false;
					return result;
				}
			}
			return false;
		}

		public override string ToString()
		{
			return string.Format(":lang({0})", this.language);
		}
	}
	public class AltLinkSelector : IStyleFilter
	{
		internal AltLinkSelector()
		{
		}

		public BorderStyle2 Kind
		{
			get
			{
				return BorderStyle2.AltLink;
			}
		}

		public bool Matches(IXmlNode node)
		{
			// The element name id and the attribute code must both be equal to the numbers here.
			// node.Name is assumed to be non-null.
			return node != null && node.Name.LocalNameId == 2 && node.Attributes.Get(345) != null;
		}

		public override string ToString()
		{
			return "$alt-link";
		}
	}
}
