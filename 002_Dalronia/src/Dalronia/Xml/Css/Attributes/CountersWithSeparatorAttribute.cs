/*
 * Holds a CSS counters() value with a counter name, a separator string and a list style, and
 * writes it as text. The separator goes between the name and the style. Decimal leaves the style
 * out because it is the CSS default, and a style not listed writes nothing. Equality requires the
 * same type and matching name, separator and style.
 */
using System;
using Dalronia;
using Dalronia.Xml;

namespace Dalronia.Xml.Css.Attributes
{
	using ValueWriter = Dalronia.TextBuilder;
	using IStyleAttribute = Dalronia.Xml.IAttribute;
	using ColumnType = Dalronia.Xml.Css.Attributes.CounterStyle;
	public class CountersWithSeparatorAttribute : IStyleAttribute, IEquatable<IStyleAttribute>
	{
		readonly string counterName;
		readonly ColumnType listStyle;
		/// <summary>
		/// Written exactly as stored, so any quotes the CSS needs must already be part of the
		/// string.
		/// </summary>
		readonly string separator;

		internal CountersWithSeparatorAttribute(string counterName, string separator, ColumnType listStyle)
		{
			this.counterName = counterName;
			this.listStyle = listStyle;
			this.separator = separator;
		}

		public bool Equals(IStyleAttribute other)
		{
			// Anything that is not a CountersWithSeparatorAttribute, including null, is unequal;
			// the strings are compared by value.
			if (!(other is CountersWithSeparatorAttribute)) return false;
			CountersWithSeparatorAttribute attr = (CountersWithSeparatorAttribute)other;
			if (attr.counterName == this.counterName && attr.listStyle == this.listStyle && attr.separator == this.separator) return true;
			return false;
		}

		/// <summary>
		/// 8 marks this attribute kind, next to 7 for CountersAttribute.
		/// </summary>
		public int Type { get { return 8; } }

		public void ToString(ValueWriter writer)
		{
			// For example, the name item, the separator "." (quotes included) and UpperAlpha give
			// counters(item, ".", upper-alpha); with Decimal the result is counters(item, ".").
			switch (listStyle)
			{
			default:
				return;
			case ColumnType.Decimal:
				writer.Append(String.Format("counters({0}, {1})", counterName, separator));
				break;
			case ColumnType.Armenian:
				writer.Append(String.Format("counters({0}, {1}, armenian)", counterName, separator));
				break;
			case ColumnType.Circle:
				writer.Append(String.Format("counters({0}, {1}, circle)", counterName, separator));
				break;
			case ColumnType.DecimalLeadingZero:
				writer.Append(String.Format("counters({0}, {1}, decimal-leading-zero)", counterName, separator));
				break;
			case ColumnType.Disc:
				writer.Append(String.Format("counters({0}, {1}, disc)", counterName, separator));
				break;
			case ColumnType.Georgian:
				writer.Append(String.Format("counters({0}, {1}, georgian)", counterName, separator));
				break;
			case ColumnType.LowerAlpha:
				writer.Append(String.Format("counters({0}, {1}, lower-alpha)", counterName, separator));
				break;
			case ColumnType.LowerGreek:
				writer.Append(String.Format("counters({0}, {1}, lower-greek)", counterName, separator));
				break;
			case ColumnType.LowerLatin:
				writer.Append(String.Format("counters({0}, {1}, lower-latin)", counterName, separator));
				break;
			case ColumnType.LowerRoman:
				writer.Append(String.Format("counters({0}, {1}, lower-roman)", counterName, separator));
				break;
			case ColumnType.None:
				writer.Append(String.Format("counters({0}, {1}, none)", counterName, separator));
				break;
			case ColumnType.Square:
				writer.Append(String.Format("counters({0}, {1}, square)", counterName, separator));
				break;
			case ColumnType.UpperAlpha:
				writer.Append(String.Format("counters({0}, {1}, upper-alpha)", counterName, separator));
				break;
			case ColumnType.UpperLatin:
				writer.Append(String.Format("counters({0}, {1}, upper-latin)", counterName, separator));
				break;
			case ColumnType.UpperRoman:
				writer.Append(String.Format("counters({0}, {1}, upper-roman)", counterName, separator));
				break;
			}
		}

		public String CounterName { get { return this.counterName; } }

		public String Separator { get { return this.separator; } }

		public ColumnType ListStyle { get { return this.listStyle; } }
	}
}
