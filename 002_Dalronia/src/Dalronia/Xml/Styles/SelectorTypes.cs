using System;

namespace Dalronia.Xml.Styles
{
	/// <summary>
	/// The kind of a selector part; Selector.Weight counts ids, class-like parts and element names.
	/// </summary>
	public enum BorderStyle2
	{
		Element,
		Id,
		Class,
		Attribute,
		PseudoClass,
		Structural,
		PseudoElement,
		Not,
		Nth,
		Lang,
		AltLink,
		Combinator
	}

	/// <summary>
	/// How an attribute selector compares the attribute's value ([a], [a=v], [a~=v], [a|=v], [a^=v], [a$=v], [a*=v]).
	/// The parser's names Exact and StartsWith are the matcher's Equal and BeginsWith.
	/// </summary>
	public enum SelectorOperator
	{
		Exists,
		Equal,
		Includes,
		DashMatch,
		BeginsWith,
		EndsWith,
		Contains,
		Exact = Equal,
		StartsWith = BeginsWith
	}

	/// <summary>
	/// The combinator between two compound selectors (E F, E &gt; F, E + F, E ~ F).
	/// The parser's names AdjacentSibling and GeneralSibling are Adjacent and Sibling.
	/// </summary>
	public enum TextDirection
	{
		Descendant,
		Child,
		Adjacent,
		Sibling,
		AdjacentSibling = Adjacent,
		GeneralSibling = Sibling
	}

	/// <summary>
	/// Pseudo-classes and pseudo-elements known to the selector parser.
	/// </summary>
	public enum PseudoState
	{
		Active,
		After,
		Before,
		Checked,
		Disabled,
		Empty,
		Enabled,
		FirstChild,
		FirstLetter,
		FirstLine,
		FirstOfType,
		Focus,
		Hover,
		Indeterminate,
		Lang,
		LastChild,
		LastOfType,
		Link,
		NthChild,
		NthLastChild,
		NthLastOfType,
		NthOfType,
		OnlyChild,
		OnlyOfType,
		Root,
		Selection,
		Target,
		Visited
	}

	/// <summary>
	/// Pseudo-elements and dynamic pseudo-classes a selector carries; the parser ORs them together.
	/// </summary>
	[Flags]
	public enum BorderFlags
	{
		None = 0x1,
		Dynamic = 0x2,
		Before = 0x4,
		After = 0x8,
		FirstLetter = 0x10,
		// The names the style resolver and the declarations give them: rules with a dynamic
		// pseudo-class are ignored in print, and the fourth pseudo-element set is the marker's.
		Ignored = Dynamic,
		Marker = FirstLetter
	}

	/// <summary>
	/// Which pages an @page rule applies to: every page, or the :left, :right or :first pages.
	/// </summary>
	public enum TextAlignMode
	{
		All,
		Left,
		Right,
		First
	}

	/// <summary>
	/// The namespace condition of an element selector: |E (no namespace), *|E (any namespace) or ns|E (that namespace).
	/// </summary>
	public enum SelectorKind
	{
		None,
		Any,
		Tag
	}
}
