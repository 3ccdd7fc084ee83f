/*
 * Parses attribute value strings into typed attribute values, with one parser class per value
 * grammar, each deriving from CssAttributeParser and overriding Parse. Keyword sets are built with
 * AttributeFactory.CreateAttributeMap from pairs of integer code and keyword text, and most
 * classes repeat those codes as public int constants for callers to compare against. Simple
 * parsers try base-class readers in a fixed order and call ReportInvalidValue when none accepts
 * the input. List parsers gather several values into a ListAttribute and store it in
 * node.Attributes keyed by the parser itself. Most classes override DefaultValue, supplying a
 * fixed object, a keyword looked up by its text, or a value passed to the constructor.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Alignment.ValueParsers
{
	using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	/// <summary>
	/// Accepts a number or the keyword "auto". Of its three constants, only Auto has a matching
	/// entry in the keyword map.
	/// </summary>
	internal class AutoLengthAttribute : CssAttributeParser
	{
		public const int Unset = 1;
		public const int Auto = 2;
		public const int Fit = 3;

		/// <summary>
		/// Maps the text "auto" to a value carrying code 2, which is the same code as the Auto
		/// constant.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			2, "auto");

		public AutoLengthAttribute() {}

		internal AutoLengthAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Because && short-circuits, the keyword reader runs only when the number reader
			// fails. Input is reported as invalid only when both readers fail.
			if (!TryReadNumber(input, node)
				&&
				!
				TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				// Looks up the default by keyword text, so the string must match the map entry
				// exactly. The result is the value stored under code 2.
				return keywords["auto"];
			}
		}
	}

	/// <summary>
	/// Accepts only an integer, and its default is the integer 10.
	/// </summary>
	internal class SpacingAttribute : CssAttributeParser
	{
		/// <summary>
		/// Created once per parser instance and returned as is by DefaultValue on every request.
		/// </summary>
		private readonly ValueAttribute defaultValue = new IntegerAttribute(10);

		public SpacingAttribute() {}

		internal SpacingAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// There is no keyword fallback, so anything the integer reader rejects is reported as
			// invalid.
			if (!TryReadInteger(input, node))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
	}

	/// <summary>
	/// Accepts only one of the two keywords "false" (code 1) or "true" (code 2). When no value is
	/// given, the default is "false".
	/// </summary>
	internal class BooleanFlagAttribute : CssAttributeParser
	{
		public const int False = 1;
		public const int True = 2;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "false",
			2, "true");

		public BooleanFlagAttribute() {}

		internal BooleanFlagAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords)) {
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return keywords["false"];
			}
		}
	}

	/// <summary>
	/// Accepts one of four keywords. The codes 1 to 4 are listed in the same order in the constants
	/// and in the map.
	/// </summary>
	internal class OpenClosedAttribute : CssAttributeParser
	{
		public const int Open = 1;
		public const int Closed = 2;
		public const int OpenClosed = 3;
		public const int ClosedOpen = 4;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "open",
			2, "closed",
			3, "open-closed",
			4, "closed-open");

		public OpenClosedAttribute() {}

		internal OpenClosedAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords)) {
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				// The default is "closed", which is code 2 and matches the Closed constant.
				return keywords["closed"];
			}
		}
	}

	/// <summary>
	/// Accepts a single alignment keyword. Unlike most classes in this file, it has no
	/// parameterless constructor, so it can only be built with the tag pair.
	/// </summary>
	internal class SimpleAlignmentAttribute : CssAttributeParser
	{
		public const int Center = 1;
		public const int Left = 2;
		public const int Right = 3;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "center",
			2, "left",
			3, "right");

		public SimpleAlignmentAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return keywords["center"];
			}
		}
	}

	/// <summary>
	/// Uses the same three keywords as SimpleAlignmentAttribute, but reads them through
	/// ReadKeyedList. The result may therefore hold more than one keyword.
	/// </summary>
	internal class AlignmentWithLengthAttribute : CssAttributeParser
	{
		public const int Center = 1;
		public const int Left = 2;
		public const int Right = 3;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "center",
			2, "left",
			3, "right");

		public AlignmentWithLengthAttribute() {}

		public AlignmentWithLengthAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Reading starts at position 0, and ReadKeyedList advances index past whatever it
			// consumed. The SkipWhitespace check below then resumes from where the list reader
			// stopped.
			int index = 0;
			var v = ReadKeyedList(input, ref index, node, keywords);
			// The list is stored only when one was read and SkipWhitespace returns false from the
			// reader's end position. If v is null, short-circuiting skips the whitespace call and
			// the value goes straight to ReportInvalidValue.
			if (v != null && !input.SkipWhitespace(ref index))
			{
				// This is the only place in the method that writes node.Attributes. Invalid input
				// therefore leaves any existing entry for this parser unchanged.
				node.Attributes[this] = v;
			}
			else
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return keywords["center"];
			}
		}
	}

	/// <summary>
	/// Parses a list of line style keywords with the same read-then-check pattern as
	/// AlignmentWithLengthAttribute. Its default is "none" (code 1).
	/// </summary>
	internal class LineStyleAttribute : CssAttributeParser
	{
		public const int None = 1;
		public const int Solid = 2;
		public const int Dashed = 3;
		
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "none",
			2, "solid",
			3, "dashed");

		public LineStyleAttribute() {}
        
		public LineStyleAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			int index = 0;
			var v = ReadKeyedList(input, ref index, node, keywords);
			if (v != null && !input.SkipWhitespace(ref index))
			{
				node.Attributes[this] = v;
			}
			else
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return keywords["none"];
			}
		}
	}

	/// <summary>
	/// Parses a sequence whose items are each either a length or the keyword "namedspace",
	/// collected into one ListAttribute.
	/// </summary>
	internal class NamedSpaceListAttribute : CssAttributeParser
	{
		public const int NamedSpace = 1;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "namedspace");

		/// <summary>
		/// When no value is given, the default is a single 0.8 em length, not a list.
		/// </summary>
		private readonly NumberAttribute defaultValue = new NumberAttribute(0.8, AttributeKind.Em);

		public NamedSpaceListAttribute() {}

		internal NamedSpaceListAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			var index = 0;
			var attributes = new ListAttribute(10);
			// Each pass tries a length first and falls back to the keyword only when ReadLength
			// returns null. The loop ends when index reaches input.Length or when neither reader
			// matches.
			while (index < input.Length)
			{
				var unit = ReadLength(input, ref index);
				if (unit != null)
				{
					attributes.Items.Add(unit);
				}
				else
				{
					var keyword = ReadKeyedValue(input, ref index, node, keywords);
					if (keyword != null)
					{
						attributes.Items.Add(keyword);
					}
					else
					{
						// Leaves the loop with index at the unmatched position. The SkipWhitespace
						// check then decides between storing the items read so far and reporting
						// the whole value as invalid.
						break;
					}
				}
			}

			// The list is stored even when it holds no items, as long as SkipWhitespace returns
			// false.
			if (!input.SkipWhitespace(ref index))
			{
				node.Attributes[this] = attributes;
			}
			else
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
	}

	/// <summary>
	/// Accepts an integer, with a default of 1. Its only constructor takes the tag pair.
	/// </summary>
	internal class UnitAttribute : CssAttributeParser
	{
		private readonly ValueAttribute defaultValue = new IntegerAttribute(1);

		internal UnitAttribute(Tag tag, Tag parentTag) : base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadInteger(input, node))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
	}

	/// <summary>
	/// Uses the same loop as NamedSpaceListAttribute but accepts three keywords: namedspace, auto
	/// and fit. Each item in the list is either a length or one of these keywords.
	/// </summary>
	internal class SpaceAutoListAttribute : CssAttributeParser
	{
		public const int NamedSpace = 1;
		public const int Auto = 2;
		public const int Fit = 3;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "namedspace",
			2, "auto",
			3, "fit");

		public SpaceAutoListAttribute() {}

		internal SpaceAutoListAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}
				
		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			var index = 0;
			var attributes = new ListAttribute(10);
			while (index < input.Length)
			{
				var unit = ReadLength(input, ref index);
				if (unit != null)
				{
					attributes.Items.Add(unit);
				} else
				{
					var keyword = ReadKeyedValue(input, ref index, node, keywords);
					if (keyword != null)
					{
						attributes.Items.Add(keyword);
					} else
					{
						break;
					}
				}
			}

			if (!input.SkipWhitespace(ref index))
			{
				node.Attributes[this] = attributes;
			} else
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}
		
		protected override ValueAttribute DefaultValue
		{
			get
			{
				// The default is the single keyword "auto" (code 2), even though a parsed value is
				// always a ListAttribute.
				return keywords["auto"];
			}
		}
	}

	/// <summary>
	/// Accepts "block" (code 1) or "inline" (code 2), with "inline" as the default.
	/// </summary>
	internal class DisplayModeAttribute : CssAttributeParser
	{
		public const int Block = 1;
		public const int Inline = 2;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "block",
			2, "inline");

		public DisplayModeAttribute() {}

		internal DisplayModeAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return keywords["inline"];
			}
		}
	}

	/// <summary>
	/// Accepts only "false" or "true". Unlike BooleanFlagAttribute, it does not override
	/// DefaultValue, so the base class decides the default.
	/// </summary>
	internal class InheritableBooleanAttribute : CssAttributeParser
	{
		public const int False = 1;
		public const int True = 2;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "false",
			2, "true");

		public InheritableBooleanAttribute() {}

		internal InheritableBooleanAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		/// <summary>
		/// Always returns true, which marks this attribute as inherited for the base parser's
		/// logic.
		/// </summary>
		public override bool Inherited
		{
			get { return true; }
		}
	}

	/// <summary>
	/// Reads a value through TryReadNumberOnly instead of TryReadNumber. The default is whatever
	/// NumberAttribute the creator passes in.
	/// </summary>
	internal class LengthValueAttribute : CssAttributeParser
	{
		private readonly NumberAttribute defaultValue;

		internal LengthValueAttribute(Tag tag, Tag parentTag, NumberAttribute defaultValue) : base(tag, parentTag)
		{
			// The caller controls this default, so two instances for different tags can carry
			// different defaults.
			this.defaultValue = defaultValue;
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadNumberOnly(input, node))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
	}

	/// <summary>
	/// Accepts "left" (code 1) or "right" (code 2), with "left" as the default.
	/// </summary>
	internal class SideAttribute : CssAttributeParser
	{
		public const int Left = 1;
		public const int Right = 2;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "left",
			2, "right");

		public SideAttribute() {}

		internal SideAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return keywords["left"];
			}
		}
	}

	/// <summary>
	/// Accepts one of prefix, infix or postfix, with codes 1 to 3. It does not override
	/// DefaultValue.
	/// </summary>
	internal class OperatorFormAttribute : CssAttributeParser
	{
		public const int Prefix = 1;
		public const int Infix = 2;
		public const int Postfix = 3;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "prefix",
			2, "infix",
			3, "postfix");

		public OperatorFormAttribute() {}

		internal OperatorFormAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Accepts the same keywords as LineStyleAttribute but reads exactly one keyword through
	/// TryReadKeyword instead of a keyed list. The default is "none".
	/// </summary>
	internal class BorderStyleAttribute : CssAttributeParser
	{
		public const int None = 1;
		public const int Solid = 2;
		public const int Dashed = 3;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "none",
			2, "solid",
			3, "dashed");

		public BorderStyleAttribute() {}

		public BorderStyleAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return keywords["none"];
			}
		}
	}

	/// <summary>
	/// Parses exactly two items, each either a length or the keyword "namedspace", into a two-item
	/// ListAttribute.
	/// </summary>
	internal class SpacePairAttribute : CssAttributeParser
	{
		public const int NamedSpace = 1;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "namedspace");

		/// <summary>
		/// This field is assigned only by the tag constructor. An instance made with the
		/// parameterless constructor keeps it null, and DefaultValue returns that null.
		/// </summary>
		private readonly ListAttribute defaultValue;

		public SpacePairAttribute() {}

		internal SpacePairAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
			// The default pair is 0.4 em followed by 0.5 em, in that order.
			defaultValue = new ListAttribute(2);
			defaultValue.Items.Add(new NumberAttribute(0.4, AttributeKind.Em));
			defaultValue.Items.Add(new NumberAttribute(0.5, AttributeKind.Em));
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			var index = 0;
			var attributes = new ListAttribute(2);
			// The loop runs exactly twice, with no early exit on success. Both slots must each
			// match a length or the keyword.
			for (var i = 0; i < 2; i++)
			{
				var unit = ReadLength(input, ref index);
				if (unit != null)
				{
					attributes.Items.Add(unit);
				} else
				{
					var keyword = ReadKeyedValue(input, ref index, node, keywords);
					if (keyword != null)
					{
						attributes.Items.Add(keyword);
					} else
					{
						// A slot that matches neither reader reports the whole value and returns
						// at once. Nothing is stored, even when the first slot succeeded.
						ReportInvalidValue(input, node, lineInfo, tree);
						return;
					}
				}
			}
			
			// This check runs after the second item. Any leftover input that SkipWhitespace
			// reports makes the pair invalid.
			if (!input.SkipWhitespace(ref index))
			{
				node.Attributes[this] = attributes;
			} else
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
	}

	/// <summary>
	/// Accepts one column alignment keyword out of four, with "left" (code 1) as the default.
	/// </summary>
	internal class ColumnAlignAttribute : CssAttributeParser
	{
		public const int Left = 1;
		public const int Right = 2;
		public const int Center = 3;
		public const int DecimalPoint = 4;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "left",
			2, "right",
			3, "center",
			4, "decimalpoint");

		public ColumnAlignAttribute() {}
		
		public ColumnAlignAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return keywords["left"];
			}
		}
	}

	/// <summary>
	/// Parses a brace-wrapped list of column alignment keywords, for example "{left right}". The
	/// result is a ListAttribute.
	/// </summary>
	internal class ColumnAlignListAttribute : CssAttributeParser
	{
		public const int Left = 1;
		public const int Right = 2;
		public const int Center = 3;
		public const int DecimalPoint = 4;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "left",
			2, "right",
			3, "center",
			4, "decimalpoint");

		private readonly ListAttribute defaultValue;

		public ColumnAlignListAttribute() {}

		public ColumnAlignListAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
			// The default is a one-item list holding the "left" entry from the map. As in
			// SpacePairAttribute, only this constructor sets it.
			defaultValue = new ListAttribute(1);
			defaultValue.Items.Add(keywords["left"]);
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			var index = 0;
			// Leading whitespace is skipped before the opening-brace test. Its return value is
			// ignored here because the brace check that follows decides validity.
			input.SkipWhitespace(ref index);

			// The value must start with '{'. Otherwise it is reported as invalid, and the method
			// returns before any list is read.
			if (input[index] != '{')
			{
				ReportInvalidValue(input, node, lineInfo, tree);
				return;
			}

			// Moves past '{' so that ReadKeyedList starts at the first keyword.
			++index;
			var attributes = ReadKeyedList(input, ref index, node, keywords);
			input.SkipWhitespace(ref index);

			// After the keyword list and any whitespace, the next character must be '}'. This
			// check comes before the null test on attributes.
			if (input[index] != '}')
			{
				ReportInvalidValue(input, node, lineInfo, tree);
				return;
			}

			++index;
			// Moves past '}' and stores the list only when one was read and nothing follows the
			// closing brace by SkipWhitespace's test.
			if (attributes != null && !input.SkipWhitespace(ref index))
			{
				node.Attributes[this] = attributes;
			} else
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
	}

	/// <summary>
	/// Accepts an integer. The default IntegerAttribute is supplied by the caller through the tag
	/// constructor and is null for the parameterless one.
	/// </summary>
	internal class NumericDefaultAttribute : CssAttributeParser
	{
		private readonly IntegerAttribute defaultValue;

		public NumericDefaultAttribute() {}

		internal NumericDefaultAttribute(Tag tag, Tag parentTag, IntegerAttribute defaultValue)
			: base(tag, parentTag)
		{
			this.defaultValue = defaultValue;
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadInteger(input, node))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
	}

	/// <summary>
	/// Accepts one of six line-break keywords, with codes 1 to 6 in the same order as the
	/// constants. The default is "auto".
	/// </summary>
	internal class LineBreakAttribute : CssAttributeParser
	{
		public const int Auto = 1;
		public const int NewLine = 2;
		public const int IndentingNewLine = 3;
		public const int NoBreak = 4;
		public const int GoodBreak = 5;
		public const int BadBreak = 6;
		
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "auto",
			2, "newline", 
			3, "indentingnewline",
			4, "nobreak",
			5, "goodbreak",
			6, "badbreak");

		public LineBreakAttribute() {}

		internal LineBreakAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return keywords["auto"];
			}
		}
	}

	/// <summary>
	/// Accepts a length, a plain number, or one of thin, medium or thick. The default is the number
	/// 1.0 of kind Scale.
	/// </summary>
	internal class ThicknessAttribute : CssAttributeParser
	{
		public const int Thin = 1;
		public const int Medium = 2;
		public const int Thick = 3;

		private NumberAttribute defaultValue = new NumberAttribute(1.0, AttributeKind.Scale);

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "thin",
			2, "medium",
			3, "thick");
				
		internal ThicknessAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			var index = 0;
			// First it tries a length from position 0. A length is stored only when SkipWhitespace
			// returns false after it.
			var u1 = ReadLength(input, ref index);
			ValueAttribute unit = u1;
			if (unit != null && !input.SkipWhitespace(ref index))
			{
				node.Attributes[this] = unit;
			}

			// This step runs whether or not a length was stored. The method returns without an
			// error when either the number-only reader or the keyword reader succeeds.
			if (TryReadNumberOnly(input, node) || TryReadKeyword(input, node, keywords))
			{
				return;
			}

			// Reached only when both the number-only reader and the keyword reader fail. That can
			// happen even after a length was written above.
			ReportInvalidValue(input, node, lineInfo, tree);
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
	}

	/// <summary>
	/// Accepts a number or the keyword "namedspace", trying the number first. It does not override
	/// DefaultValue.
	/// </summary>
	internal class NamedSpaceAttribute : CssAttributeParser
	{
		public const int NamedSpace = 1;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "namedspace");

		public NamedSpaceAttribute() {}

		internal NamedSpaceAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadNumber(input, node)
				&&
				!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Accepts a number or one of small, normal or big, trying the number first. It has no
	/// DefaultValue override.
	/// </summary>
	internal class ScaleAttribute : CssAttributeParser
	{
		public const int Small = 1;
		public const int Normal = 2;
		public const int Big = 3;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "small",
			2, "normal",
			3, "big");

		public ScaleAttribute() {}

		public ScaleAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadNumber(input, node)
				&&
				!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Accepts exactly one of fourteen variant keywords. Each constant equals the code listed next
	/// to the same text in the map.
	/// </summary>
	internal class MathVariantAttribute : CssAttributeParser
	{
		public const int Normal = 1;
		public const int Bold = 2;
		public const int Italic = 3;
		public const int BoldItalic = 4;
		public const int DoubleStruck = 5;
		public const int BoldFraktur = 6;
		public const int Script = 7;
		public const int BoldScript = 8;
		public const int Fraktur = 9;
		public const int SansSerif = 10;
		public const int BoldSansSerif = 11;
		public const int SansSerifItalic = 12;
		public const int SansSerifBoldItalic = 13;
		public const int Monospace = 14;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "normal",
			2, "bold",
			3, "italic",
			4, "bold-italic",
			5, "double-struck",
			6, "bold-fraktur",
			7, "script",
			8, "bold-script",
			9, "fraktur",
			10, "sans-serif",
			11, "bold-sans-serif",
			12, "sans-serif-italic",
			13, "sans-serif-bold-italic",
			14, "monospace");

		public MathVariantAttribute() {}

		internal MathVariantAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				// The default is "normal", which is code 1.
				return keywords["normal"];
			}
		}
	}

	/// <summary>
	/// Accepts a number or one of its keywords, trying the number first.
	/// </summary>
	internal class MaxSizeAttribute : CssAttributeParser
	{
		public const int NamedSpace = 1;
		public const int Infinity = 1;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "namedspace",
			1, "infinity");

		public MaxSizeAttribute() {}

		internal MaxSizeAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadNumber(input, node) && !TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				// The default is looked up by the text "infinity".
				return keywords["infinity"];
			}
		}
	}

	/// <summary>
	/// Accepts a number or the keyword "namedspace".
	/// </summary>
	internal class SpaceWidthAttribute : CssAttributeParser
	{
		public const int NamedSpace = 1;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "namedspace");

		private readonly NumberAttribute defaultValue;

		public SpaceWidthAttribute() {}

		internal SpaceWidthAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
			// The default of 0.8 em is created here, so the parameterless constructor leaves
			// DefaultValue null.
			defaultValue = new NumberAttribute(0.8, AttributeKind.Em);
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadNumber(input, node)
				&&
				!
				TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
	}

	/// <summary>
	/// Accepts a number or "namedspace", in that order. It does not override DefaultValue.
	/// </summary>
	internal class SpaceNameAttribute : CssAttributeParser
	{
		public const int NamedSpace = 1;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "namedspace");

		public SpaceNameAttribute() {}

		internal SpaceNameAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadNumber(input, node)
				&&
				!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Accepts an integer, or the keyword "nary" when the integer reader fails. It has no
	/// DefaultValue override.
	/// </summary>
	internal class NaryAttribute : CssAttributeParser
	{
		public const int Nary = 1;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "nary");

		public NaryAttribute() {}

		internal NaryAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadInteger(input, node)
				&&
				!
				TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Uses TryReadNumber, while LengthValueAttribute uses TryReadNumberOnly. The default is the
	/// NumberAttribute passed to the tag constructor.
	/// </summary>
	internal class LengthDefaultAttribute : CssAttributeParser
	{
		private readonly NumberAttribute defaultValue;

		public LengthDefaultAttribute() {}

		internal LengthDefaultAttribute(Tag tag, Tag parentTag, NumberAttribute defaultValue)
			: base(tag, parentTag)
		{
			this.defaultValue = defaultValue;
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadNumber(input, node))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
	}

	/// <summary>
	/// Accepts only keywords, with no numeric fallback.
	/// </summary>
	internal class FunctionFormAttribute : CssAttributeParser
	{
		public const int Prefix = 1;
		public const int Infix = 1;
		public const int FunctionModel = 1;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "prefix",
			1, "infix",
			1, "function-model");

		public FunctionFormAttribute() {}

		internal FunctionFormAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				// The default is looked up by the text "function-model".
				return keywords["function-model"];
			}
		}
	}

	/// <summary>
	/// Accepts "lexicographic" (code 1) or "numeric" (code 2), with "numeric" as the default.
	/// </summary>
	internal class SortOrderAttribute : CssAttributeParser
	{
		public const int Lexicographic = 1;
		public const int Numeric = 2;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "lexicographic",
			2, "numeric");

		public SortOrderAttribute() {}

		internal SortOrderAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				return keywords["numeric"];
			}
		}
	}

	/// <summary>
	/// Accepts one of top, bottom, center, baseline or axis, with codes 1 to 5. Its only
	/// constructor takes the tag pair.
	/// </summary>
	internal class VerticalAlignAttribute : CssAttributeParser
	{
		public const int Top = 1;
		public const int Bottom = 2;
		public const int Center = 3;
		public const int Baseline = 4;
		public const int Axis = 5;
		
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			1, "top",
			2, "bottom",
			3, "center",
			4, "baseline",
			5, "axis");

		public VerticalAlignAttribute(Tag tag, Tag parentTag) : base(tag, parentTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
			{
				ReportInvalidValue(input, node, lineInfo, tree);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				// The default is "baseline", which is code 4 and matches the Baseline constant.
				return keywords["baseline"];
			}
		}
	}
}
