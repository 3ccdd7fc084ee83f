/*
 * Defines the CSS-side attribute parsers. Each class names its keywords with integer codes and
 * builds a keyword map from code and keyword pairs. Its constructor may set a DefaultValue and
 * turn on inheritsFromParent. Each overrides Parse to try one or more CssAttribute readers in a
 * fixed order: the first reader that succeeds ends the attempt, and when all fail,
 * ReportInvalidValue records the problem against the node and line. Only BreakBeforeAttribute also
 * changes the node, setting a flag bit once a keyword is read.
 */
using System;
using System.Xml;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;
using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using TextCursor = Dalronia.Xml.ParseContext;
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using LengthUnit = Dalronia.Xml.Attributes.AttributeKind;
	using PropertyGroup = Dalronia.Xml.Styles.CssColorTable;
	/// <summary>
	/// For each keyword class here, a value is either one of the listed keywords or it is reported
	/// through n34C3.
	/// </summary>
	internal class LinkStateAttribute : CssAttribute
	{
		/// <summary>
		/// Inherit takes 0 and the link states follow from 1. No DefaultValue or inheritance is set
		/// for this attribute.
		/// </summary>
		public const int Inherit = 0, Link = 1, Visited = 2, Active = 3, Hover = 4, Focus = 5;

		/// <summary>
		/// The arguments alternate code and keyword, so each code sits right before its text.
		/// </summary>
		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
			Inherit, "inherit", Link, "link", Visited, "visited", Active, "active", Hover, "hover", Focus, "focus");

		internal LinkStateAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{ }

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	internal class BreakBeforeAttribute : CssAttribute
	{
		public const Int32 Inherit = 0, Auto = 1, Column = 2, Page = 3, EvenPage = 4, OddPage = 5;

		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
			Inherit, "inherit", Auto, "auto", Column, "column", Page, "page", EvenPage, "even-page", OddPage, "odd-page");

		internal BreakBeforeAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			// Unlike the position attributes below, this one does not inherit, so an unset node
			// falls back to "auto".
			this.DefaultValue = values["auto"];
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadKeyword(value, node, values))
			{
				ReportInvalidValue(value, node, lineInfo, context);
				return;
			}

			// The layout flag is set only after a keyword parses; invalid values leave node.Flags
			// unchanged.
			ApplyFlags(node);
		}

		public override void ApplyFlags(XmlNode node)
		{
			// Bit 32 marks the node for break handling. It is ORed, so other flags stay set.
			node.Flags |= 32;
		}
	}

	internal class BreakPositionAttribute : CssAttribute
	{
		/// <summary>
		/// The physical sides top, bottom, left and right sit next to the relative before, after,
		/// start and end, with codes 5 to 8.
		/// </summary>
		public const Int32 Inherit = 0, Before = 1, After = 2, Start = 3, End = 4, Top = 5, Bottom = 6, Left = 7, Right = 8;

		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
			Inherit, "inherit", Before, "before", After, "after", Start, "start", End, "end", Top, "top",
			Bottom, "bottom", Left, "left", Right, "right");

		internal BreakPositionAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			// The default is taken from the map by its keyword text, giving the same code 1 that
			// parsing "before" gives.
			this.DefaultValue = values["before"];
			// Inherits, so an unset value comes from the nearest ancestor before the "before"
			// default applies.
			inheritsFromParent = true;
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}
	
	internal class PlacementAttribute : CssAttribute
	{
		/// <summary>
		/// There is no "inherit" entry and no 0 code; the codes start at 1.
		/// </summary>
		public const Int32 Start = 1, End = 2, Left = 3, Right = 4, Inside = 5, Outside = 6, Alternate = 7;

		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
			Start, "start", End, "end", Left, "left", Right, "right", Inside, "inside", Outside, "outside",
			Alternate, "alternate");

		internal PlacementAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			// An unset value is inherited first and otherwise gives "start", code 1.
			this.DefaultValue = values["start"];
			inheritsFromParent = true;
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	internal class BorderStyleAttribute : CssAttribute
	{
		/// <summary>
		/// There is no "inherit" keyword; inheritance is handled by inheritsFromParent instead.
		/// </summary>
		public const Int32 None = 1, Hidden = 2, Dotted = 3, Dashed = 4, Solid = 5, Double = 6, Groove = 7, Ridge = 8, Inset = 9, Outset = 10;

		/// <summary>
		/// Ten styles are coded 1 to 10; "none" is 1 and is also the default set below.
		/// </summary>
		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
			None, "none", Hidden, "hidden", Dotted, "dotted", Dashed, "dashed", Solid, "solid", Double, "double",
			Groove, "groove", Ridge, "ridge", Inset, "inset", Outset, "outset");

		internal BorderStyleAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			this.DefaultValue = values["none"];
			inheritsFromParent = true;
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	internal class BorderWidthAttribute : CssAttribute
	{
		public const Int32 Thin = 1, Medium = 2, Thick = 3;

		private readonly StringKeyDictionary<IAttribute> values =
			AttributeFactory.CreateAttributeMap(Thin, "thin", Medium, "medium", Thick, "thick");

		internal BorderWidthAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			// The default is the keyword "medium", code 2, not a length, so a value of this
			// attribute may be either kind.
			this.DefaultValue = values["medium"];
			inheritsFromParent = true;
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			// Tries a length first, then a keyword, so "medium" and "2pt" are both accepted.
			if (!TryReadLength(value, node) && !TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	#region Common Attributes

	/// <summary>
	/// Only inheritance is turned on here; no DefaultValue is set.
	/// </summary>
	internal class FlagAttribute : CssAttribute
	{
		public FlagAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			inheritsFromParent = true;
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			// Accepts a colour of the CSS colour table; anything else is reported.
			if (!TryReadColorComplete(value, node, PropertyGroup.Colors))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	internal class DefaultWidthAttribute : CssAttribute
	{
		public DefaultWidthAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			// Defaults to 6 points and is inherited when unset.
			DefaultValue = new LengthValue(6d, LengthUnit.Absolute2);
			inheritsFromParent = true;
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadLength(value, node))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	/// <summary>
	/// Accepts only what TryReadNumber reads; no default and no inheritance are set.
	/// </summary>
	internal class NumericAttribute : CssAttribute
	{
		public NumericAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{ }

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadNumber(value, node))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	internal class ClearAttribute : CssAttribute
	{
		public const Int32 Inherit = 0, Start = 1, End = 2, Left = 3, Right = 4, Inside = 5, Outside = 6, Both = 7, None = 8;

		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
			Inherit, "inherit", Start, "start", End, "end", Left, "left", Right, "right", Inside, "inside",
			Outside, "outside", Both, "both", None, "none");

		internal ClearAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			// inheritsFromParent is not turned on here, so an unset value falls to "none", code 8.
			DefaultValue = values["none"];
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	/// <summary>
	/// Accepts what TryReadInherit reads, then what TryReadNumber reads; no default or inheritance
	/// is set.
	/// </summary>
	internal class StringOrNumberAttribute : CssAttribute
	{
		public StringOrNumberAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{ }

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			// Tries a string first, then a number.
			if (!TryReadInherit(value, node) && !TryReadNumber(value, node))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	internal class LineWidthAttribute : CssAttribute
	{
		public LineWidthAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			// A LengthValue with no explicit unit.
			DefaultValue = new LengthValue(1d);
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			// A bare number is tried before inherit, so "inherit" reaches the second reader only
			// after the number read fails.
			if (!TryReadNumberOnly(value, node) && !TryReadInherit(value, node))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	/// <summary>
	/// This is the only public class in this file. Its default is 12 in LengthUnit.Absolute2, and
	/// inheritance is not turned on here.
	/// </summary>
	public class FontSizeAttribute : CssAttribute
	{
		public FontSizeAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			DefaultValue = new LengthValue(12d, LengthUnit.Absolute2);
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			// Tries an integer first, then inherit, in that order.
			if (!TryReadInteger(value, node) && !TryReadInherit(value, node))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	internal class LengthOrNoneAttribute : CssAttribute
	{
		public LengthOrNoneAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{ }

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			// Any value TryParseValue accepts is kept; this class has no keyword map and no
			// default.
			if (!TryParseValue(value, node))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	/// <summary>
	/// Accepts only what TryReadInteger reads; no default and no inheritance are set.
	/// </summary>
	internal class IntegerAttribute : CssAttribute
	{
		public IntegerAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{ }

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadInteger(value, node))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	#endregion
}
