/*
 * A value object for a counter reference that also carries a separator string, reporting Type 8.
 * Equals matches another CounterSeparatorAttribute only when identifier, separator and style are
 * all equal. ToString writes counters(identifier, separator) into a TextBuilder and appends the
 * style name for every listed style except Decimal.
 */
using System;

using Dalronia.Xml.Css;

namespace Dalronia.Xml.Css.Attributes
{
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class CounterSeparatorAttribute : ValueAttribute, IEquatable<ValueAttribute>
	{
		private readonly string identifier;
		private readonly CounterStyle style;
		private readonly string separator;

		/// <summary>
		/// Arguments come as identifier, separator, style, which is not the field order; swapping
		/// the two strings still compiles but changes the output.
		/// </summary>
		internal CounterSeparatorAttribute(string identifier, string separator, CounterStyle style)
		{
			this.identifier = identifier;
			this.style = style;
			this.separator = separator;
		}

		public bool Equals(ValueAttribute other)
		{
			CounterSeparatorAttribute attribute = other as CounterSeparatorAttribute;
			if (attribute == null) return false;
			// Strings compare by content with ==, and a null separator equals only another null.
			if (attribute.identifier == identifier && attribute.style == style && attribute.separator == separator) return true;
			return false;
		}

		/// <summary>
		/// Constant 8 tells it apart from CounterAttribute's 7.
		/// </summary>
		public int Type
		{
			get
			{
				return 8;
			}
		}

		public void ToString(TextBuilder builder)
		{
			// Example: identifier item, separator '.', UpperRoman gives counters(item, .,
			// upper-roman); Decimal gives counters(item, .). An unlisted style appends nothing.
			switch (style)
			{
				case CounterStyle.Decimal:
					// The separator is written raw, so any quotes must already be part of the
					// string.
					builder.Append(String.Format("counters({0}, {1})", identifier, separator));
					break;

				case CounterStyle.Armenian:
					builder.Append(String.Format("counters({0}, {1}, armenian)", identifier, separator));
					break;

				case CounterStyle.Circle:
					builder.Append(String.Format("counters({0}, {1}, circle)", identifier, separator));
					break;

				case CounterStyle.DecimalLeadingZero:
					builder.Append(String.Format("counters({0}, {1}, decimal-leading-zero)", identifier, separator));
					break;

				case CounterStyle.Disc:
					builder.Append(String.Format("counters({0}, {1}, disc)", identifier, separator));
					break;

				case CounterStyle.Georgian:
					builder.Append(String.Format("counters({0}, {1}, georgian)", identifier, separator));
					break;

				case CounterStyle.LowerAlpha:
					builder.Append(String.Format("counters({0}, {1}, lower-alpha)", identifier, separator));
					break;

				case CounterStyle.LowerGreek:
					builder.Append(String.Format("counters({0}, {1}, lower-greek)", identifier, separator));
					break;

				case CounterStyle.LowerLatin:
					builder.Append(String.Format("counters({0}, {1}, lower-latin)", identifier, separator));
					break;

				case CounterStyle.LowerRoman:
					builder.Append(String.Format("counters({0}, {1}, lower-roman)", identifier, separator));
					break;

				case CounterStyle.None:
					builder.Append(String.Format("counters({0}, {1}, none)", identifier, separator));
					break;

				case CounterStyle.Square:
					builder.Append(String.Format("counters({0}, {1}, square)", identifier, separator));
					break;

				case CounterStyle.UpperAlpha:
					builder.Append(String.Format("counters({0}, {1}, upper-alpha)", identifier, separator));
					break;

				case CounterStyle.UpperLatin:
					builder.Append(String.Format("counters({0}, {1}, upper-latin)", identifier, separator));
					break;

				case CounterStyle.UpperRoman:
					builder.Append(String.Format("counters({0}, {1}, upper-roman)", identifier, separator));
					break;
			}
		}

		public string Identifier
		{
			get { return identifier; }
		}

		public string Separator
		{
			get { return separator; }
		}

		public CounterStyle Style
		{
			get { return style; }
		}
	}
}
