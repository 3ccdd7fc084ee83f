using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Xml.Css
{
	using Rule = Dalronia.Xml.Styles.NodeDescriptor;
	using PropertyName = Dalronia.Xml.AttributeFactory;
	using AttributeValue = Dalronia.Xml.IAttribute;
    /// <summary>
    /// Raised when a property value of a node changes.
    /// </summary>
    internal delegate void AttributeChangedHandler(IXmlNode node, PropertyName property, AttributeValue value);

	/// <summary>
	/// Outcome of matching a selector against a node; Pending means the result is not yet known.
	/// </summary>
	internal enum MatchResult
	{
		Unknown,
		Matched,
		NotMatched,
		Pending
	}

	/// <summary>
	/// Describes the properties of the element.
	/// </summary>
	[Flags]
	public enum AttributeFlags
	{
		/// <summary>
		/// The element is empty: it has no child elements and no child nodes.
		/// </summary>
		Empty = 0x01,

		/// <summary>
		/// The element must not be empty (if it is empty the reader must throw an error).
		/// </summary>
		NonEmpty = 0x02,

		/// <summary>
		/// The element is attribute-less.
		/// </summary>
		AttributeLess = 0x04,

		/// <summary>
		/// All element children of the element are attributes.
		/// </summary>
		AttributeChildren = 0x08,

		/// <summary>
		/// The element cannot have any nodes: text, whitespace or CDATA or comment nodes.
		/// </summary>
		NoNodes = 0x10,

		/// <summary>
		/// The element cannot have any child elements (no elements).
		/// </summary>
		NoChildElements = 0x20,

		/// <summary>
		/// Element with custom handling.
		/// </summary>
		Custom = 0x40,

		/// <summary>
		/// The element cannot have any attribute child elements (no elements that are attributes; but node elements are allowed).
		/// </summary>
		NoAttributeElements = 0x80,

		/// <summary>
		/// All child elements are attributes: do not treat attributes as separate children of the element.
		/// </summary>
		ChildrenAsAttributes = 0x100,

		/// <summary>
		/// All non-attribute child elements are wrapped in an additional element.
		/// </summary>
		WrapElements = 0x200,

		/// <summary>
		/// All attribute child elements are wrapped in an additional element.
		/// </summary>
		WrapAttributes = 0x400,

		/// <summary>
		/// All group child elements are wrapped in one additional element for each element.
		/// </summary>
		WrapGroups = 0x800,

		/// <summary>
		/// Text nodes and attribute values require trimming.
		/// </summary>
		Trim = 0x1000,

		/// <summary>
		/// The element is reserved.
		/// </summary>
		Reserved = 0x2000,

		/// <summary>
		/// Element with mixed content.
		/// </summary>
		Mixed = 0x4000,

		/// <summary>
		/// Text nodes and attribute are concatenated.
		/// </summary>
		Concatenate = 0x8000,

        /// <summary>
        /// The element is marker.
        /// </summary>
		Marker = 0x10000
	}

	/// <summary>
	/// How content that overflows its box is treated.
	/// </summary>
	internal enum OverflowMode
	{
		None,
		Hidden,
		Scroll,
		Auto
	}

	/// <summary>
	/// How an element box is positioned.
	/// </summary>
	internal enum PositionKind
	{
		None,
		// Absolute
		Absolute,
		// Relative
		Relative,
		// Static
		Static
	}

	/// <summary>
	/// The box layer an area refers to.
	/// </summary>
	internal enum Region2
	{
		None,
		// box element
		Border,
		// padding around content
		Padding,
		// content box
		Content,
		Margin
	}

	/// <summary>
	/// How a box size is given.
	/// </summary>
	internal enum SizeMode
	{
		None,
		// Absolute
		Absolute,
		Relative,
		Auto
	}

	/// <summary>
	/// Specifies the element box size.
	/// </summary>
	internal enum ClipMode
	{
		None,
		/// <summary>
		/// Padding affects the total width or height of an element, by inreasing the width or height if it is not fixed (set)
		/// </summary>
		Border,
		/// <summary>
		/// Padding does not affect the width or height of its element if they are set (fixed), but decrease the content size
		/// </summary>
		Padding
	}

	/// <summary>
	/// Predefined conversions used by the inline elements and commands.
	/// </summary>
	[Flags]
	internal enum AttributeKind
	{
		/// <summary>
		/// No special conversion.
		/// </summary>
		None,
		/// <summary>
		/// Use @marginSide attribute element to custom size the margins.
		/// </summary>
		Margin = 0x100,
		/// <summary>
		/// Use @paddingSide attribute element to custom size the margins.
		/// </summary>
		Padding = 0x200,
		/// <summary>
		/// Use @width, @height attribute elements.
		/// </summary>
		Border = 0x300,
		/// <summary>
		/// Use @height attribute element.
		/// </summary>
		Indent = 0x400,
		/// <summary>
		/// Size through Bottom are plain counts in the 0x100 step, so unlike Margin and Padding
		/// they are not independent bits despite the Flags attribute: Border (0x300) equals Margin
		/// | Padding and Right (0xF00) sets every bit from 0x100 to 0x800.
		/// </summary>
		Size = 0x500,
		Position = 0x600,
		Offset = 0x700,
		Extent = 0x800,
		Width = 0x900,
		Height = 0xa00,
		Top = 0xb00,
		Left = 0xC00,
		Right = 0xF00,
		Bottom = 0x1000,
		// Kinds only the box layout's evaluators test (AttributeNode.ResolveLengthValue); Unknown is what a state that is no packed int decodes to.
		Unknown = -1,
		FontSize = 0x1100,
		LineHeight = 0x1200,
		ParentSize = 0x1300,
		// The FO box's percentage bases (Xml/Layout/Formatting/LayoutBox.ResolveLengthValue): the nearest block's width, and its size along a side.
		BlockWidth = 0x1400,
		BlockInlineSize = 0x1500,
		BlockSize = 0x1600,
		Default = None
	}

	/// <summary>
	/// Maintains list counters for numbered elements.
	/// </summary>
	internal interface IListNumbering
	{
		/// <summary>
		/// Recomputes list numbering from the rules over the given tags.
		/// </summary>
		void UpdateListNumbering(List<Rule> rules, Dalronia.Collections.TagTable tags);

		/// <summary>
		/// Applies the computed counter values to the element attributes.
		/// </summary>
		void ApplyCounterAttributes();
	}

	/// <summary>
	/// Derived-size conversions for a box; values start at 1, not 0.
	/// </summary>
	internal enum BoxConversion
	{
		/// <summary>
		/// no conversion
		/// </summary>
		None = 1,

		/// <summary>
		/// content height will equal to the width
		/// </summary>
		HeightFromWidth = 2,

		/// <summary>
		/// content width will equal to the height
		/// </summary>
		WidthFromHeight = 3,

		/// <summary>
		/// padding size will be set to the height of the content
		/// </summary>
		PaddingFromHeight = 4,

		/// <summary>
		/// padding size will be set to the width of the content
		/// </summary>
		PaddingFromWidth = 5,

		/// <summary>
		/// border size will be set to the height of the content
		/// </summary>
		BorderFromHeight = 6,

		/// <summary>
		/// bordeer size will be set to the width of the content
		/// </summary>
		BorderFromWidth = 7,

		/// <summary>
		/// set left-top indent (padding) size to the width of box content, margin = 0
		/// </summary>
		LeftTopIndent = 8,

		/// <summary>
		/// set left-bottom indent (padding) size to the height of box content, margin = 0 
		/// </summary>
		LeftBottomIndent = 9,

		/// <summary>
		/// set right-top indent (padding) size to the width of box content, margin = 0 
		/// </summary>
		RightTopIndent = 10,

		/// <summary>
		/// set right-bottom indent (padding) size to the height of box content, margin = 0
		/// </summary>
		RightBottomIndent = 11,

		/// <summary>
		/// set top-left indent (padding) size to the height of box content, margin = 0
		/// </summary>
		TopLeftIndent = 12,

		/// <summary>
		/// set top-right indent (padding) size to the height of box content, margin = 0
		/// </summary>
		TopRightIndent = 13,

		/// <summary>
		/// set bottom-left indent (padding) size to the height of box content, margin = 0
		/// </summary>
		BottomLeftIndent = 14,

		/// <summary>
		/// set bottom-right indent (padding) size to the height of box content, margin = 0 
		/// </summary>
		BottomRightIndent = 15,

		/// <summary>
		/// set the border size to the height of extent
		/// </summary>
		BorderFromExtent = 16
	}

	/// <summary>
	/// Which pages a page rule applies to; values start at 1.
	/// </summary>
	internal enum PageSelector
	{
		All = 1,
		First = 2,
		Left = 3,
		Right = 4
	}

	/// <summary>
	/// Specifies the media types.
	/// </summary>
	[Flags]
	internal enum ParseScope
	{
		/// <summary>
		/// All page layouts.
		/// </summary>
		AllPages = 0x01,
		/// <summary>
		/// First page layouts.
		/// </summary>
		FirstPage = 0x02,
		/// <summary>
		/// Left even page layouts.
		/// </summary>
		LeftPage = 0x04,
		/// <summary>
		/// Right odd page layouts.
		/// </summary>
		RightPage = 0x08,
		/// <summary>
		/// Printed page layouts.
		/// </summary>
		Print = 0x010,
		/// <summary>
		/// Handheld media layouts.
		/// </summary>
		Handheld = 0x20,
		/// <summary>
		/// Screen media layouts.
		/// </summary>
		Screen = 0x40,
		/// <summary>
		/// Layouts for test.
		/// </summary>
		Test = 0x80,
		/// <summary>
		/// Layouts for proportional-space devices such as typewriter.
		/// </summary>
		Typewriter = 0x100,
		/// <summary>
		/// Layouts for official forms.
		/// </summary>
		Forms = 0x200,
		/// <summary>
		/// All media types.
		/// </summary>
		All = 0x3ff
	}
	/// <summary>
	/// Reads a compound attribute value from the input, advancing the position and end indexes.
	/// </summary>
	public interface CompoundReader
    {
        /// <summary>
        /// position and end are passed by reference so the caller continues after the consumed
        /// text.
        /// </summary>
        Dalronia.Xml.IAttribute Read(ParseContext input, ref int position, ref int end, Dalronia.Xml.IXmlNode node);
	}

    /// <summary>
    /// Pseudo-classes known to the selector parser; values start at 1.
    /// </summary>
    internal enum PseudoClass
    {
        /// <summary>Matches the anchor.</summary>
        Anchor = 1,//any
        Active = 2,//CSS
        After = 3,//Xsl
        Checked = 4,//css
        Disabled = 5,//any
        Empty = 6,//css
        Enabled = 7,//Css
        FirstChild = 8,//Xsl any
        FirstOfType = 9,//Xsl any
        FirstPage = 10,//Xsl any
        FirstLine = 11,//Xsl any
        Focus = 12,//CSS
        Hover = 13,//XSL
        Indeterminate = 14,//CSS
        Lang = 15,
        LastChild = 16,//XSL
        LastOfType = 17,//XSL any
        Link = 18,
        Not = 19,//any
        NthChild = 20,//XSL
        NthLastChild = 21,//XSL
        NthOfType = 22,//XSL
        NthLastOfType = 23,//XSL
        OnlyChild = 24,//Xsl any
        OnlyOfType = 25,//XSl any
        Root = 26,//CSS
        Target = 27,//xsl
        Visited = 28,//any
        Before = 29//XSL any
    }

	/// <summary>
	/// A compiled selector that can test a node.
	/// </summary>
	internal interface ISelector
	{
		/// <summary>
		/// The selector kind.
		/// </summary>
		SelectorKind Kind { get; }

		/// <summary>
		/// True when the node satisfies this selector.
		/// </summary>
		bool Matches(IXmlNode node);
	}

	/// <summary>
	/// Syntax features found in a selector; None is 0x1 here, not zero.
	/// </summary>
	[Flags]
	internal enum SelectorSyntax
	{
		None = 0x1,
		Universal = 0x2,
		Active = 0x4,
		After = 0x8,
		Pseudo = 0x10
	}

	/// <summary>
	/// Kinds of simple and combined selectors.
	/// </summary>
	internal enum SelectorKind
	{
		Type,
		Class,
		Id,
		Attribute,
		Descendant,
		Child,
		Adjacent,
		Sibling,
		PseudoClass,
		PseudoElement,
		Group
	}

	/// <summary>
	/// What a selector part is tested against.
	/// </summary>
	internal enum MatchTarget
	{
		None,
		Tag,
		Attribute
	}

	// Represents the rule how to compare two attribute values.
	internal enum ValueComparison
	{
		// Requests checking the value for correspondence by equality.
		Equal,

		// Requests checking the first value for the occurrence of the second value.
		Contains,

		// Requests checking the value for belong to a space-delimited list of words.
		WordList,

		// Requests checking the value for starting by the second value followed by '-' character.
		DashMatch,

		// Requests checking the value for containing of the substring.
		Substring,

		// Requests checking the value for ending up with the substring.
		EndsWith,

		// Requests checking the value for starting with the substring.
		StartsWith
	}
}
