/*
 * Parses the values of several CSS-style properties into attributes on an element. The
 * CssAttributeParser subclasses override Parse: they try a keyword (or just inherit) first, then
 * any richer form, and then either store the result through element.Attributes[this] or call
 * ReportInvalidValue. Where a Parse method stores a value itself, it does so only when
 * SkipWhitespace reports false after the read. NoneKeywordProperty also acts as a reader for
 * TwoPartProperty, which runs two such readers over one shared position and mark. The
 * ValueListProperty subclasses instead override Read and hand their keyword collections to the
 * base keyword, item and list readers.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Collections;

using IXmlLineInfo = System.Xml.IXmlLineInfo;

namespace Dalronia.Xml.Css.Attributes
{
	using StyleAttribute = Dalronia.Xml.IAttribute;
	using IStyleInheritance = Dalronia.Xml.Css.CompoundReader;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	/// <summary>
	/// Summary description for VisibilityProperty.
	/// </summary>
	public class VisibilityProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Inherit = 0;
		public const int Visible = 1;
		public const int Hidden = 2;
		public const int Collapse = 3;

		/// <summary>
		/// Keyword codes paired with their spellings; Parse accepts only these four words and
		/// reports anything else as invalid.
		/// </summary>
		private readonly StringKeyDictionary<StyleAttribute> keywords =
			AttributeName.CreateAttributeMapFromPairs
			(
				(int)Inherit, "inherit",
				Visible, "visible",
				Hidden, "hidden",
				Collapse, "collapse"
			);

		private StyleAttribute defaultValue;

		public VisibilityProperty(Tag name, Tag alias)
			: base(name, alias)
		{
			// Taken from the map rather than built anew, so the default is the same attribute the
			// map holds for "visible"; this lookup string must match the spelling in the map.
			defaultValue = keywords["visible"];
		}

		public override bool Inherited
		{
			get
			{
				return true;
			}
		}

		protected override StyleAttribute DefaultValue
		{
			get { return defaultValue; }
		}

		public override void Parse(ParseContext context, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
		{
			if (TryReadKeyword(context, element, keywords))
			{
				return;
			}
			ReportInvalidValue(context, element, lineInfo, errorHandler);
		}
	}

	/// <summary>
	/// Summary description for ColorProperty.
	/// </summary>
	public class ColorProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		/// <summary>
		/// These codes become the Type of the matching attributes in keywords, which is how
		/// GetEffectiveValue recognises inherit and currentColor.
		/// </summary>
		public const int Inherit = 0; // inherit
		public const int None = 1;
		public const int CurrentColor = 2;

		private readonly StringKeyDictionary<StyleAttribute> keywords =
			AttributeFactory.CreateAttributeMap((int)Inherit, "inherit",
			(int)None, "none",
			(int)CurrentColor, "currentColor"
		);

		private readonly StyleAttribute defaultValue;

		/// <summary>
		/// Attribute read from the element whenever that element's own value is currentColor.
		/// </summary>
		private AttributeName colorSource;

		public ColorProperty(Tag name, Tag alias, StyleAttribute defaultValue, AttributeName colorSource)
			: base(name, alias)
		{
			// A null default falls back to the attribute mapped to "none".
			this.defaultValue = defaultValue ?? keywords["none"];
			this.colorSource = colorSource;
		}

		public override bool Inherited
		{
			get
			{
				return true;
			}
		}

		protected override StyleAttribute DefaultValue
		{
			get { return defaultValue; }
		}

		/// <summary>
		/// Walks from the element along its NextSibling chain. An inherit value, or no value while
		/// Inherited is true, moves on to the next sibling; currentColor returns that element's
		/// colorSource attribute; any other value is returned as it is. When the chain ends, or a
		/// missing value is not to be inherited, DefaultValue is returned. Example: if the first
		/// element holds inherit and its next sibling holds none, the sibling's none attribute
		/// comes back.
		/// </summary>
		public override StyleAttribute GetEffectiveValue(ElementNode element)
		{
			do
			{
				StyleAttribute value = element.Attributes.Get((AttributeName)this);
				bool useNext;
				if (value != null)
				{
					if (value.Type == (int)Inherit)
					{
						// inherit
						useNext = true;
					}
					else if (value.Type == (int)CurrentColor)
					{
						// currentColor is resolved on the element where it was found, not on the
						// element the walk started from.
						return element.Attributes[colorSource];
					}
					else
					{
						return value;
					}
				}
				else
				{
					// A missing value follows Inherited, which this class fixes to true, so the
					// loop keeps going until it finds a value or the chain ends.
					useNext = Inherited;
				}
				if (!useNext)
				{
					break;
				}
				element = element.NextSibling;
			} while (element != null);
			return DefaultValue;
		}

		/// <summary>
		/// Accepts, in order, a keyword, a value that ReadColorWithIcc takes on its own, or a url
		/// or string. The url or string is stored alone, or as a two-item list when a keyword or a
		/// ReadColorWithIcc value follows it.
		/// </summary>
		public override void Parse(ParseContext context, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
		{
			if (TryReadKeyword(context, element, keywords))
			{
				return;
			}
			// One position is shared by every reader below, so each one continues where the
			// previous read stopped.
			Int32 position = 0;
			StyleAttribute iccColor = ReadColorWithIcc(context, ref position, element);
			if (iccColor != null)
			{
				// The value is stored only on a false result; otherwise the same value with
				// something after it is reported as invalid.
				if (!context.SkipWhitespace(ref position))
				{
					element.Attributes[this] = iccColor;
					return;
				}
				ReportInvalidValue(context, element, lineInfo, errorHandler);
				return;
			}
			StyleAttribute rawValue = ReadUrlOrString(context, ref position, true, null, element);
			if (rawValue != null)
			{
				if (!context.SkipWhitespace(ref position))
				{
					element.Attributes[this] = rawValue;
					return;
				}
				// The second slot is added as null first so that each fallback read can assign
				// Items[1] in place.
				ListAttribute list = new ListAttribute(2, context);
				list.Items.Add(rawValue);
				list.Items.Add(null);
				// A keyword after the url is tried first. If that fails or more text follows,
				// ReadColorWithIcc is tried next from wherever the keyword attempt left the
				// position.
				if ((list.Items[1] = ReadKeyedValue(context, ref position, element, keywords)) != null &&
					!context.SkipWhitespace(ref position))
				{
					element.Attributes[this] = list;
					return;
				}
				if ((list.Items[1] = ReadColorWithIcc(context, ref position, element)) != null)
				{
					if (!context.SkipWhitespace(ref position))
					{
						element.Attributes[this] = list;
						return;
					}
					ReportInvalidValue(context, element, lineInfo, errorHandler);
					return;
				}
			}
			else
			{
				// Nothing at the start matched a keyword, a ReadColorWithIcc value, a url or a
				// string.
				ReportInvalidValue(context, element, lineInfo, errorHandler);
			}
		}
	}

	/// <summary>
	/// Summary description for NoneKeywordProperty.
	/// </summary>
	public class NoneKeywordProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser, IStyleInheritance
	{
		/// <summary>
		/// Besides a url or string, these are the only keywords Parse and Read accept.
		/// </summary>
		public const int Inherit = 0;
		public const int None = 1;

		private readonly StringKeyDictionary<StyleAttribute> keywords =
			AttributeFactory.CreateAttributeMap(Inherit, "inherit",
			None, "none"
		);

		internal NoneKeywordProperty(Tag name, Tag alias)
			: base(name, alias)
		{
		}

		/// <summary>
		/// Parse accepts a keyword or whatever TryReadUriOrData takes; anything else is reported.
		/// </summary>
		public override void Parse(ParseContext context, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
		{
			if (TryReadKeyword(context, element, keywords))
			{
				return;
			}
			if (!TryReadUriOrData(context, element))
			{
				ReportInvalidValue(context, element, lineInfo, errorHandler);
			}
		}

		/// <summary>
		/// Reader used when this property is one part of a compound value, as in TwoPartProperty.
		/// It advances the shared position and mark, tries a keyword and then a url or string, and
		/// returns null when neither matches, leaving any error reporting to the caller.
		/// </summary>
		public StyleAttribute Read(ParseContext context, ref Int32 position, ref Int32 mark, ElementNode element)
		{
			StyleAttribute value = ReadKeyedValue(context, ref position, ref mark, element, keywords);

			if (value == null)
			{
				value = ReadUrlOrString(context, ref position, true, null, element);
			}

			return (value);
		}
	}

	/// <summary>
	/// Summary description for TwoPartProperty.
	/// </summary>
	public class TwoPartProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		/// <summary>
		/// Parse reads indices 0 and 1, so at least two readers must be supplied.
		/// </summary>
		private readonly IStyleInheritance[] readers;

		internal TwoPartProperty(Tag name, Tag alias, params IStyleInheritance[] readers)
			: base(name, alias)
		{
			this.readers = readers;
		}

		public override void Parse(ParseContext context, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
		{
			if (TryReadInherit(context, element))
			{
				return;
			}
			// position starts at 0 and mark at -1, and both readers share them, so each read
			// continues where the last one stopped.
			Int32 position = 0;
			Int32 mark = -1;
			ListAttribute list = new ListAttribute(2, context);
			StyleAttribute first = readers[0].Read(context, ref position, ref mark, element);
			StyleAttribute second = readers[1].Read(context, ref position, ref mark, element);
			// If readers[0] found nothing at the start, it is tried once more after readers[1] has
			// read, so its part can come second in the text; the list still stores the readers[0]
			// result first.
			if (first == null)
			{
				first = readers[0].Read(context, ref position, ref mark, element);
			}
			// Both parts are required; if either is missing the value is reported rather than
			// stored.
			if (first == null || second == null)
			{
				ReportInvalidValue(context, element, lineInfo, errorHandler);
				return;
			}
			list.Items.Add(first);
			list.Items.Add(second);
			if (!context.SkipWhitespace(ref position))
			{
				element.Attributes[this] = list;
				return;
			}
			ReportInvalidValue(context, element, lineInfo, errorHandler);
		}
	}

	/// <summary>
	/// Summary description for DisplayProperty.
	/// </summary>
	public class DisplayProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		/// <summary>
		/// Codes 0 to 18, one for each display keyword in the map below.
		/// </summary>
		public const int Inherit = 0; // inherit
		public const int None = 1;
		public const int Block = 2;
		public const int Inline = 3;
		public const int ListItem = 4;
		public const int RunIn = 5;
		public const int Compact = 6;
		public const int TableRow = 7;
		public const int TableCell = 8;
		public const int TableRowGroup = 9;
		public const int TableHeaderGroup = 10;
		public const int TableFooterGroup = 11;
		public const int TableColumn = 12;
		public const int TableColumnGroup = 13;
		public const int TableCaption = 14;
		public const int RubyText = 15;
		public const int RubyBase = 16;
		public const int RubyBaseGroup = 17;
		public const int RubyTextGroup = 18;

		private readonly StringKeyDictionary<StyleAttribute> keywords =
			AttributeFactory.CreateAttributeMap((int)Inherit, "inherit",
			(int)None, "none",
			(int)Block, "block",
			(int)Inline, "inline",
			(int)ListItem, "list-item",
			(int)RunIn, "run-in",
			(int)Compact, "compact",
			(int)TableRow, "table-row",
			(int)TableCell, "table-cell",
			(int)TableRowGroup, "table-row-group",
			(int)TableHeaderGroup, "table-header-group",
			(int)TableFooterGroup, "table-footer-group",
			(int)TableColumn, "table-column",
			(int)TableColumnGroup, "table-column-group",
			(int)TableCaption, "table-caption",
			(int)RubyText, "ruby-text",
			(int)RubyBase, "ruby-base",
			(int)RubyBaseGroup, "ruby-base-group",
			(int)RubyTextGroup, "ruby-text-group"
		);

		internal DisplayProperty(Tag name, Tag alias)
			: base(name, alias)
		{
		}

		/// <summary>
		/// Only a keyword from the map is accepted; anything else is reported.
		/// </summary>
		public override void Parse(ParseContext context, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
		{
			if (TryReadKeyword(context, element, keywords))
			{
				return;
			}
			ReportInvalidValue(context, element, lineInfo, errorHandler);
		}
	}

	/// <summary>
	/// Summary description for DisplayInsideProperty.
	/// </summary>
	public class DisplayInsideProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Inherit = 0; // inherit
		public const int InlineInside = 1;
		public const int BlockInside = 2;
		public const int Table = 3;
		public const int Ruby = 4;

		private readonly StringKeyDictionary<StyleAttribute> keywords =
			AttributeFactory.CreateAttributeMap((int)Inherit, "inherit",
			(int)InlineInside, "inline-inside",
			(int)BlockInside, "block-inside",
			(int)Table, "table",
			(int)Ruby, "ruby"
		);

		internal DisplayInsideProperty(Tag name, Tag alias)
			: base(name, alias)
		{
		}

		public override void Parse(ParseContext context, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
		{
			if (TryReadKeyword(context, element, keywords))
			{
				return;
			}
			ReportInvalidValue(context, element, lineInfo, errorHandler);
		}
	}

	/// <summary>
	/// Summary description for BorderStyleProperty.
	/// </summary>
	public class BorderStyleProperty : ValueListProperty
	{
		/// <summary>
		/// Codes start at 1, and this list has no inherit code. Add below pairs each spelling with
		/// its constant, so the order of the Add calls does not affect the codes.
		/// </summary>
		public const int None = 1;
		public const int Hidden = 2;
		public const int Dotted = 3;
		public const int DotDot = 4;
		public const int DotDotDash = 5;
		public const int Wave = 6;
		public const int Dashed = 7;
		public const int Solid = 8;
		public const int Double = 9;
		public const int Groove = 10;
		public const int Ridge = 11;
		public const int Inset = 12;
		public const int Outset = 13;

		private readonly KeywordValueCollection keywords = new KeywordValueCollection();

		public BorderStyleProperty(Tag name, Tag alias)
			: base(name, alias, false, KeywordMode.Delegating)
		{
			// Whatever Add returns for "none" is kept as the base class's fallback.
			fallback = keywords.Add("none", None);
			keywords.Add("hidden", Hidden);
			keywords.Add("dotted", Dotted);
			keywords.Add("dashed", Dashed);
			keywords.Add("solid", Solid);
			keywords.Add("double", Double);
			keywords.Add("dot-dot", DotDot);
			keywords.Add("dot-dot-dash", DotDotDash);
			keywords.Add("wave", Wave);
			keywords.Add("groove", Groove);
			keywords.Add("ridge", Ridge);
			keywords.Add("inset", Inset);
			keywords.Add("outset", Outset);
		}

		/// <summary>
		/// Reads a single keyword from the collection; ReadKeyword advances position and mark.
		/// </summary>
		protected internal override Boolean Read(ParseContext context, ref Int32 position, ref Int32 mark, Boolean isItem, ElementNode element, out StyleAttribute value)
		{
			return ReadKeyword(context, ref position, ref mark, isItem, out value, keywords);
		}
	}

	/// <summary>
	/// Summary description for AutoRoundProperty.
	/// </summary>
	internal class AutoRoundProperty : ValueListProperty
	{
		/// <summary>
		/// These constants double as the slot indices that ReadMultiItem receives: 0 and 1 take a
		/// length or auto, and 2 takes round.
		/// </summary>
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Round = 2;

		private readonly KeywordValueCollection autoKeywords = new KeywordValueCollection();
		private readonly KeywordValueCollection roundKeywords = new KeywordValueCollection();

		internal AutoRoundProperty(Tag name, Tag alias)
			: base(name, alias, false, KeywordMode.Keywords)
		{
			// auto and round sit in separate collections so that each slot matches only its own
			// keyword; the auto entry becomes the fallback.
			fallback = autoKeywords.Add("auto", Auto);
			roundKeywords.Add("round", Round);
		}

		/// <summary>
		/// At the top level this reads a comma-separated list. A single item goes to ReadItem,
		/// which passes a count of 3 to ReadMultiValue.
		/// </summary>
		protected internal override Boolean Read(ParseContext context, ref Int32 position, ref Int32 mark, Boolean isItem, ElementNode element, out StyleAttribute value)
		{
			if (isItem)
			{
				return ReadItem(context, ref position, ref mark, isItem, element, out value);
			}
			return ReadList(context, ref position, ref mark, isItem, element, out value, ',');
		}

		/// <summary>
		/// Each index picks what may appear in that slot, and a length is tried before auto. Any
		/// index other than 0, 1 or 2 throws InvalidOperationException.
		/// </summary>
		protected override Boolean ReadMultiItem(ParseContext context, ref Int32 position, ref Int32 mark, Boolean isItem, ElementNode element, out StyleAttribute value, int index)
		{
			switch (index)
			{
				case Inherit:
				case Auto:
					return ReadLengthValue(context, ref position, ref mark, true, out value) ||
						ReadKeyword(context, ref position, ref mark, isItem, out value, autoKeywords);
				case Round:
					return ReadKeyword(context, ref position, ref mark, isItem, out value, roundKeywords);
				default:
					throw new InvalidOperationException();
			}
		}

		protected override Boolean ReadItem(ParseContext context, ref Int32 position, ref Int32 mark, Boolean isItem, ElementNode element, out StyleAttribute value)
		{
			return ReadMultiValue(context, ref position, ref mark, true, element, out value, 3);
		}
	}

	/// <summary>
	/// Summary description for NoneOrListProperty.
	/// </summary>
	internal class NoneOrListProperty : ValueListProperty
	{
		public const int None = 1;
		private readonly KeywordValueCollection keywords = new KeywordValueCollection();

		internal NoneOrListProperty(Tag name, Tag alias)
			: base(name, alias, false, KeywordMode.Keywords)
		{
			fallback = keywords.Add("none", None);
		}

		/// <summary>
		/// "none" is the only keyword, and it is always tried first: inside an item it comes before
		/// a raw value, and at the top level it comes before a comma-separated list.
		/// </summary>
		protected internal override Boolean Read(ParseContext context, ref Int32 position, ref Int32 mark, Boolean isItem, ElementNode element, out StyleAttribute value)
		{
			if (isItem)
			{
				return ReadKeyword(context, ref position, ref mark, isItem, out value, keywords) ||
					ReadRawValue(context, ref position, ref mark, true, out value, element);
			}
			return ReadKeyword(context, ref position, ref mark, isItem, out value, keywords) ||
				ReadList(context, ref position, ref mark, isItem, element, out value, ',');
		}

		protected override Boolean ReadItem(ParseContext context, ref Int32 position, ref Int32 mark, Boolean isItem, ElementNode element, out StyleAttribute value)
		{
			return ReadRawValue(context, ref position, ref mark, true, out value, element);
		}
	}

	/// <summary>
	/// Summary description for PassthroughProperty.
	/// </summary>
	internal class PassthroughProperty : ValueListProperty
	{
		public PassthroughProperty(Tag name, Tag alias)
			: base(name, alias, false, KeywordMode.Keywords)
		{
		}

		/// <summary>
		/// Hands the whole read to ReadNamedValue, with no keyword collection of its own.
		/// </summary>
		protected internal override Boolean Read(ParseContext context, ref Int32 position, ref Int32 mark, Boolean isItem, ElementNode element, out StyleAttribute value)
		{
			return ReadNamedValue(context, ref position, ref mark, isItem, out value);
		}
	}
}
