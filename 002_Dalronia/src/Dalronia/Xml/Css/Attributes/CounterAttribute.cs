/*
 * A value object for a counter reference made of an identifier and a CounterStyle, reporting Type
 * 7. Equals matches only another CounterAttribute with the same identifier text and style.
 * ToString writes counters() text into a TextBuilder.
 */
using System;

using Dalronia.Xml.Css;

namespace Dalronia.Xml.Css.Attributes
{
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class CounterAttribute : ValueAttribute, IEquatable<ValueAttribute>
	{
		private readonly string identifier;
		/// <summary>
		/// Chooses the style suffix that ToString writes.
		/// </summary>
		private readonly CounterStyle style;

		internal CounterAttribute(string identifier, CounterStyle style)
		{
			this.identifier = identifier;
			this.style = style;
		}

		/// <summary>
		/// The identifier is compared with string ==, so equality is by content and case-sensitive.
		/// </summary>
		public bool Equals(ValueAttribute other)
		{
			CounterAttribute attribute = other as CounterAttribute;
			if (attribute == null) return false;
			if (attribute.identifier == identifier && attribute.style == style) return true;

			return false;
		}

		/// <summary>
		/// Constant 7 for every instance; CounterSeparatorAttribute uses 8.
		/// </summary>
		public int Type
		{
			get
			{
				return 7;
			}
		}

		public void ToString(TextBuilder builder)
		{
			// Decimal writes only the identifier, so identifier item gives counters(item); the
			// other listed styles add their name, so LowerRoman gives counters(item, lower-roman).
			// A style not listed appends nothing.
			switch (style)
			{
				case CounterStyle.Decimal:
					// The identifier is inserted as it is, without quoting or escaping.
					builder.Append(String.Format("counters({0})", identifier));
					break;

				case CounterStyle.Armenian:
					builder.Append(String.Format("counters({0}, armenian)", identifier));
					break;

				case CounterStyle.Circle:
					builder.Append(String.Format("counters({0}, circle)", identifier));
					break;

				case CounterStyle.DecimalLeadingZero:
					builder.Append(String.Format("counters({0}, decimal-leading-zero)", identifier));
					break;

				case CounterStyle.Disc:
					builder.Append(String.Format("counters({0}, disc)", identifier));
					break;

				case CounterStyle.Georgian:
					builder.Append(String.Format("counters({0}, georgian)", identifier));
					break;

				case CounterStyle.LowerAlpha:
					builder.Append(String.Format("counters({0}, lower-alpha)", identifier));
					break;
				
				case CounterStyle.LowerGreek:
					builder.Append(String.Format("counters({0}, lower-greek)", identifier));
					break;

				case CounterStyle.LowerLatin:
					builder.Append(String.Format("counters({0}, lower-latin)", identifier));
					break;

				case CounterStyle.LowerRoman:
					builder.Append(String.Format("counters({0}, lower-roman)", identifier));
					break;

				case CounterStyle.None:
					builder.Append(String.Format("counters({0}, none)", identifier));
					break;

				case CounterStyle.Square:
					builder.Append(String.Format("counters({0}, square)", identifier));
					break;

				case CounterStyle.UpperAlpha:
					builder.Append(String.Format("counters({0}, upper-alpha)", identifier));
					break;

				case CounterStyle.UpperLatin:
					builder.Append(String.Format("counters({0}, upper-latin)", identifier));
					break;

				case CounterStyle.UpperRoman:
					builder.Append(String.Format("counters({0}, upper-roman)", identifier));
					break;
			}
		}

		public string Identifier
		{
			get { return identifier; }
		}

		public CounterStyle Style
		{
			get { return style; }
		}
	}
}
