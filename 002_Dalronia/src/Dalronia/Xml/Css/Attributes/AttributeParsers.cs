/*
 * Parses two CSS-style property values into list attributes stored on the node.
 * QuotedStringsAttribute collects a run of quoted strings. TransformAttribute reads a sequence of
 * transform calls such as rotate(45), naming each call through a keyword map. Each parser keeps
 * its list only when the input fits its shape; otherwise the raw value goes to the base class's
 * Set.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using IXmlLineInfo = System.Xml.IXmlLineInfo;


namespace Dalronia.Xml.Css.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using PropertyKey = Dalronia.Xml.AttributeFactory;
	using ErrorCallback = Dalronia.Xml.XmlTree;
	using StyleNode = Dalronia.Xml.IXmlNode;
	using ValueReader = Dalronia.Xml.ParseContext;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class QuotedStringsAttribute : CssAttributeParser
	{
		public QuotedStringsAttribute(Tag tag, Tag parent) : base(tag, parent)
		{
		}

		public override void Parse(ValueReader value, StyleNode context, IXmlLineInfo info, ErrorCallback writer)
		{
			int n = 0;
			ListAttribute array = new ListAttribute(4);
			while(n < value.Length)
			{
				// The loop ends at the first token that does not open with a single or double
				// quote, even if text remains after it.
				if (!value.SkipWhitespace(ref n) || (value[n] != '\'' && value[n] != '"'))
				{
					break;
				}

				array.Items.Add(ReadString(value, ref n));
			}
			// Only two or four strings are accepted, so three quoted strings fall through to Set,
			// as does a value with no strings.
			if (array.Items.Count == 4 || array.Items.Count == 2)
			{
				context.Attributes[this] = array;
				context.Flags |= 0x4000;
				return;
			}
			Set(value, context, info, writer);
		}
	}

	internal class TransformAttribute : CssAttributeParser
	{
		public const int Matrix = 1;
		public const int Translate = 2;
		public const int Scale = 3;
		public const int Rotate = 4;
		public const int SkewX = 5;
		public const int SkewY = 6;
		private static readonly StringKeyDictionary<ValueAttribute> Keywords = PropertyKey.CreateMap(
			1, "matrix",
			2, "translate",
			3, "scale",
			4, "rotate",
			5, "skewX",
			6, "skewY");

		public TransformAttribute(Tag tag, Tag parent) : base(tag, parent)
		{
		}

		public override void Parse(ValueReader value, StyleNode context, IXmlLineInfo info, ErrorCallback writer)
		{
			int n = 0;
			ListAttribute array = ReadFunctions(value, ref n, context);
			// A value with no readable function, or with trailing text after the last complete
			// call, is handed to Set whole.
			if (array == null || n < value.Length)
			{
				Set(value, context, info, writer);
				return;
			}
			context.Attributes[this] = array;
		}

		/// <summary>
		/// Matches a unit suffix at n and advances n past it; for example "deg" moves n by 3 and
		/// returns Degrees. An unmatched suffix leaves n unchanged and returns None.
		/// </summary>
		protected AttributeKind Read(ValueReader value, ref int n)
		{
			switch (value[n])
			{
			case 'p':
				switch (value[n + 1])
				{
				case 't':
					n += 2;
					return AttributeKind.Scale;
				case 'x':
					n += 2;
					return AttributeKind.Factor;
				case 'c':
					n += 2;
					return AttributeKind.Picas;
				}
				break;
			case 'm':
				if (value[n + 1] == 'm')
				{
					n += 2;
					return AttributeKind.Millimeters;
				}
				break;
			case 'c':
				if (value[n + 1] == 'm')
				{
					n += 2;
					return AttributeKind.Centimeters;
				}
				break;
			case 'i':
				if(value[n + 1] == 'n')
				{
					n += 2;
					return AttributeKind.Inches;
				}
				break;
			case '%':
				n++;
				return AttributeKind.Percent;
			case 'e':
				switch (value[n + 1])
				{
				case 'm':
					n += 2;
					return AttributeKind.Em;
				case 'x':
					n += 2;
					return AttributeKind.Ex;
				}
				break;
			case 'd':
				if (value[n + 1] == 'e' && value[n + 2] == 'g')
				{
					n += 3;
					return AttributeKind.Degrees;
				}
				break;
			case 'g':
				if (value[n + 1] == 'r' && value[n + 2] == 'a' && value[n + 3] == 'd')
				{
					n += 4;
					return AttributeKind.Grads;
				}
				break;
			case 'r':
				if (value[n + 1] == 'a' && value[n + 2] == 'd')
				{
					n += 3;
					return AttributeKind.Radians;
				}
				break;
			}
			return AttributeKind.None;
		}

		/// <summary>
		/// Reads calls one at a time and stops at the first malformed call, keeping those already
		/// read. On success, n rests just after the last ')'.
		/// </summary>
		public ListAttribute ReadFunctions(ValueReader value, ref int n, StyleNode context)
		{
			var functions = new ListAttribute(10, value);
			int start = n;
			while (value.SkipSeparator(',', ref n))
			{
				var name = CssAttributeParser.ReadKeyedValue(value, ref n, context, Keywords);

				if (name == null || !value.SkipTo('(', ref n))
				{
					break;
				}

				var arguments = ReadNumericList(value, ref n, context);

				// The argument list must be followed directly by ')'; anything else ends the scan.
				if (arguments == null || value[n] != ')')
				{
					break;
				}

				n++;
				functions.Items.Add(new Function(name, arguments));
			}
			if (functions.Items.Count > 0)
			{
				return functions;
			}
			// The cursor is restored, so a caller sees nothing consumed when null is returned.
			n = start;
			return null;
		}

		/// <summary>
		/// Pairs a keyword value from the map with its numeric arguments.
		/// </summary>
		public class Function : ValueAttribute, IEquatable<ValueAttribute>
		{
			private readonly ValueAttribute name;
			private readonly ListAttribute arguments;

			public Function(ValueAttribute name, ListAttribute arguments)
			{
				this.name = name;
				this.arguments = arguments;
			}

			public int FunctionType => name.Type;
			public ListAttribute Arguments => arguments;
			/// <summary>
			/// The cast throws if an argument is not a NumberAttribute.
			/// </summary>
			public NumberAttribute this[int index] => (NumberAttribute)arguments.Items[index];
			public int Type => -5;
		}
	}
}
