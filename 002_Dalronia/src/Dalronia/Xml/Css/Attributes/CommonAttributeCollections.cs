/*
 * Defines CSS-style attribute types for the XML layout tree, where TextCursor, ParseContext,
 * XmlNode and KeywordValue are the local aliases declared below. CssAttribute splits a raw value
 * into a url(...), quoted or whitespace-free token and stores the result in node.Attributes under
 * the attribute itself. It resolves an effective value by walking up node.Parent while inheritance
 * applies, falling back to DefaultValue. Each subclass builds a fixed keyword map with
 * AttributeFactory.CreateAttributeMap and sets its default and inheritance. Its Parse tries
 * readers in a fixed order and calls ReportInvalidValue when all of them fail.
 */
using System;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using KeywordValue = Dalronia.Xml.Attributes.StringAttribute;
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using TextCursor = Dalronia.Xml.ParseContext;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	public class CssAttribute : AttributeBase
	{
		/// <summary>
		/// GetDefaultValue returns this field. It stays null in subclasses that never assign it,
		/// such as KeepTogetherAttribute and LayoutFlagAttribute.
		/// </summary>
		public IAttribute DefaultValue;
		/// <summary>
		/// False unless a subclass constructor sets it. When false, the upward search stops at the
		/// first node that has no value.
		/// </summary>
		protected bool inheritsFromParent;

		protected CssAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{ }

		/// <summary>
		/// Only values starting with url( or a quote go through ParseValue, and everything else is
		/// stored whole as one keyword. It returns false only when ParseValue yields null, and text
		/// after the parsed token is not checked.
		/// </summary>
		protected bool TryParseValue(TextCursor value, XmlNode node)
		{
			int position = 0;
			IAttribute result;
			if (value.StartsWith("url(", position) || value[position] == '\'' || value[position] == '"')
				result = ParseValue(value, ref position, node);
			else
				result = new KeywordValue(value.ToString());

			if (result == null)
				return false;

			node.Attributes[this] = result;
			return true;
		}

		/// <summary>
		/// Leading whitespace is skipped first. On success position ends just past the token, and
		/// on failure it is restored to the token start and null is returned.
		/// </summary>
		protected internal static IAttribute ParseValue(TextCursor value, ref int position, XmlNode node)
		{
			value.SkipWhitespace(ref position);
			int start = position;
			char first = value[position];
			switch (first)
			{
				case '\'':
				case '"':
					// For 'a b' c, start is 0 and SkipQuoted leaves position at 5, so the token is
					// 'a b' with its quotes.
					SkipQuoted(value, ref position, first);
					break;
				case 'u':
					if (!value.StartsWith("url(", position))
						break;

					// Skips the four characters of url( and any whitespace. A quoted argument is
					// skipped whole, while an unquoted one runs up to the first ')'.
					position += 4;
					value.SkipWhitespace(ref position);
					char quote = value[position];
					if (quote == '"' || quote == '\'')
					{
						SkipQuoted(value, ref position, quote);
						value.SkipWhitespace(ref position);
					}
					else
					{
						while (position < value.Length && value[position] != ')')
							position++;
					}

					// The returned token runs from the start through the ')' and any whitespace
					// after it.
					if (value[position] == ')')
					{
						position++;
						value.SkipWhitespace(ref position);
						return new KeywordValue(value.ToString(start, position - start));
					}
					position = start;
					return null;
				default:
					while (position < value.Length && !char.IsWhiteSpace(value[position]))
						position++;
					break;
			}

			// After an unclosed quote position is Length + 1, so this check fails and null is
			// returned. For example, 'ab of length 3 ends at 4.
			if (position > start && position <= value.Length)
				return new KeywordValue(value.ToString(start, position - start));

			position = start;
			return null;
		}

		/// <summary>
		/// Position must be on the opening quote. It ends one past the closing quote, or at Length
		/// + 1 when there is none.
		/// </summary>
		private static void SkipQuoted(TextCursor value, ref int position, char quote)
		{
			do
			{
				position++;
			}
			while (position < value.Length && value[position] != quote);
			position++;
		}

		/// <summary>
		/// A value with a Type other than 0 is returned at once. A Type-0 value always continues to
		/// the parent, while a missing value continues only when inheritsFromParent is set.
		/// </summary>
		public override IAttribute GetEffectiveValue(XmlNode node)
		{
			do
			{
				if (node.Attributes != null)
				{
					IAttribute value = node.Attributes.Get(this);
					if (value != null && value.Type != 0)
						return value;
					if (value == null && !inheritsFromParent)
						break;
				}
				else if (!inheritsFromParent)
				{
					break;
				}
				node = node.Parent;
			}
			while (node != null);

			// When the walk passes the root, node is null here. The base GetDefaultValue ignores
			// its argument.
			return GetDefaultValue(node);
		}

		/// <summary>
		/// Same walk as the other overload, except the passed value stands in for the first node's
		/// stored one. After each step up it is reset so parents are read from their attributes.
		/// </summary>
		public override IAttribute GetEffectiveValue(XmlNode node, IAttribute value)
		{
			while (true)
			{
				if (value == null && node.Attributes != null)
					value = node.Attributes.Get(this);

				if (value != null)
				{
					if (value.Type != 0)
						return value;
				}
				else if (!inheritsFromParent)
				{
					break;
				}

				if ((node = node.Parent) == null)
					break;
				value = null;
			}
			return GetDefaultValue(node);
		}

		protected virtual IAttribute GetDefaultValue(XmlNode node)
		{
			return DefaultValue;
		}
	}

	#region Value list attributes

	/// <summary>
	/// Its map holds only "any", so inherit is read separately by TryReadInherit. It inherits by
	/// default and defaults to "any".
	/// </summary>
	internal class ValueListAttribute : CssAttribute
	{
		public const Int32 Inherit = 0, Any = 1;
		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(Any, "any");

		internal ValueListAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			DefaultValue = values["any"];
			inheritsFromParent = true;
		}

		/// <summary>
		/// Reads a space-free sequence of percentages or "any" keywords into one ListAttribute.
		/// </summary>
		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (TryReadInherit(value, node))
				return;

			Dalronia.Xml.Attributes.ListAttribute attr = new Dalronia.Xml.Attributes.ListAttribute();

			int index = 0;
			while (index < value.Length)
			{
				IAttribute item;
				// Each item is read as a percentage first, then as a keyword; if neither matches, the
				// loop stops.
				if ((item = ReadPercentage(value, ref index, node)) == null)
					if ((item = ReadKeyedValue(value, ref index, node, values)) == null)
						break;
				attr.Items.Add(item);
			}
			// Accepted only if the whole text was consumed and at least one item was read, so an
			// empty value is reported as invalid.
			if (index == value.Length && attr.Items.Count > 0)
				node.Attributes[this] = attr;
			else
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	/// <summary>
	/// Defaults to "any" and does not inherit, because inheritsFromParent keeps its false default.
	/// </summary>
	internal class BlankStateAttribute : CssAttribute
	{
		public const Int32 Inherit = 0, Blank = 1, NotBlank = 2, Any = 3;

		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(Inherit, "inherit", Blank, "blank", NotBlank, "not-blank", Any, "any");

		internal BlankStateAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			DefaultValue = values["any"];
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	#endregion

	#region Bool attributes

	/// <summary>
	/// Its map has no "inherit" entry, and the default comes from the constructor argument.
	/// </summary>
	internal class BooleanAttribute : CssAttribute
	{
		public const Int32 False = 1, True = 2;

		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(False, "false", True, "true");

		internal BooleanAttribute(Tag tag, Tag aliasTag, Boolean defaultValue, Boolean inherits)
			: base(tag, aliasTag)
		{
			this.inheritsFromParent = inherits;
			this.DefaultValue = values[defaultValue ? "true" : "false"];
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	/// <summary>
	/// Same as BooleanAttribute but also accepts "inherit", whose constant is 0.
	/// </summary>
	internal class TriStateBooleanAttribute : CssAttribute
	{
		public const Int32 Inherit = 0, False = 1, True = 2;

		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(Inherit, "inherit", False, "false", True, "true");

		internal TriStateBooleanAttribute(Tag tag, Tag aliasTag, Boolean defaultValue, Boolean inherits)
			: base(tag, aliasTag)
		{
			this.inheritsFromParent = inherits;
			this.DefaultValue = values[defaultValue ? "true" : "false"];
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	#endregion

	#region Keyword attributes

	/// <summary>
	/// Defaults to "collapse" and inherits from the parent.
	/// </summary>
	internal class BorderCollapseAttribute : CssAttribute
	{
		public const Int32 Inherit = 0, Collapse = 1, CollapseWithPrecedence = 2, Separate = 3;

		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(Inherit, "inherit", Collapse, "collapse", CollapseWithPrecedence, "collapse-with-precedence", Separate, "separate");

		internal BorderCollapseAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			this.DefaultValue = values["collapse"];
			inheritsFromParent = true;
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	/// <summary>
	/// Sets no DefaultValue, so an unresolved lookup returns null.
	/// </summary>
	internal class KeepTogetherAttribute : CssAttribute
	{
		public const Int32 Inherit = 0, Force = 1;

		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(Inherit, "inherit", Force, "force");

		internal KeepTogetherAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{ }

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			// Tries a plain number first, then a keyword.
			if (!TryReadNumberOnly(value, node) && !TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	/// <summary>
	/// A length or inherit is accepted, and either one ORs the flag into node.Flags, keeping its
	/// other bits.
	/// </summary>
	internal class LayoutFlagAttribute : CssAttribute
	{
		public LayoutFlagAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{ }

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			if (TryReadLength(value, node) || TryReadInherit(value, node))
				ApplyFlags(node);
			else
				ReportInvalidValue(value, node, lineInfo, context);
		}

		public override void ApplyFlags(XmlNode node)
		{
			// Bit 2 of node.Flags is set for any value that parses, length or string.
			node.Flags |= 2;
		}
	}

	/// <summary>
	/// Defaults to "auto" and does not inherit, and an integer is also accepted before the keywords
	/// are tried.
	/// </summary>
	internal class ImageScalingAttribute : CssAttribute
	{
		public const Int32 Inherit = 0, Auto = 1, ScaleToFit = 2, ScaleDownToFit = 3, ScaleUpToFit = 4;

		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
			Inherit, "inherit", Auto, "auto", ScaleToFit, "scale-to-fit", ScaleDownToFit, "scale-down-to-fit", ScaleUpToFit, "scale-up-to-fit");

		internal ImageScalingAttribute(Tag tag, Tag aliasTag)
			: base(tag, aliasTag)
		{
			this.DefaultValue = values["auto"];
		}

		public override void Parse(TextCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			// Tries an integer first, then a keyword.
			if (!TryReadInteger(value, node) && !TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}

	#endregion
}
