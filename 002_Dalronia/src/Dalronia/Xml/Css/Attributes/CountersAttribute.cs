/*
 * Holds a CSS counters() value made of a counter name and a list style, and writes it as text.
 * ToString writes counters(name) for Decimal, which is the CSS default, and counters(name, style)
 * with the CSS keyword for each other listed style. A style not listed writes nothing. Two values
 * are equal only when both are CountersAttribute with the same name and style.
 */
using System;
using Dalronia;
using Dalronia.Xml;

namespace Dalronia.Xml.Css.Attributes
{
	using ValueWriter = Dalronia.TextBuilder;
	using IStyleAttribute = Dalronia.Xml.IAttribute;
	using ColumnType = Dalronia.Xml.Css.Attributes.CounterStyle;
	public class CountersAttribute : IStyleAttribute, IEquatable<IStyleAttribute>
	{
		readonly string counterName;
		readonly ColumnType listStyle;

		internal CountersAttribute(string counterName, ColumnType listStyle)
		{
			this.counterName = counterName;
			this.listStyle = listStyle;
		}

		public bool Equals(IStyleAttribute other)
		{
			// Anything that is not a CountersAttribute, including null, is unequal; names are
			// compared by string value.
			if (!(other is CountersAttribute)) return false;
			CountersAttribute attr = (CountersAttribute)other;
			if (attr.counterName == this.counterName && attr.listStyle == this.listStyle) return true;
			return false;
		}

		/// <summary>
		/// 7 marks this attribute kind; CountersWithSeparatorAttribute uses 8.
		/// </summary>
		public int Type { get { return 7; } }

		public void ToString(ValueWriter writer)
		{
			// For example, the name item with LowerRoman gives counters(item, lower-roman), and
			// with Decimal gives counters(item).
			switch (listStyle)
			{
			default:
				return;
			case ColumnType.Decimal:
				writer.Append(String.Format("counters({0})", counterName));
				break;
			case ColumnType.Armenian:
				writer.Append(String.Format("counters({0}, armenian)", counterName));
				break;
			case ColumnType.Circle:
				writer.Append(String.Format("counters({0}, circle)", counterName));
				break;
			case ColumnType.DecimalLeadingZero:
				writer.Append(String.Format("counters({0}, decimal-leading-zero)", counterName));
				break;
			case ColumnType.Disc:
				writer.Append(String.Format("counters({0}, disc)", counterName));
				break;
			case ColumnType.Georgian:
				writer.Append(String.Format("counters({0}, georgian)", counterName));
				break;
			case ColumnType.LowerAlpha:
				writer.Append(String.Format("counters({0}, lower-alpha)", counterName));
				break;
			case ColumnType.LowerGreek:
				writer.Append(String.Format("counters({0}, lower-greek)", counterName));
				break;
			case ColumnType.LowerLatin:
				writer.Append(String.Format("counters({0}, lower-latin)", counterName));
				break;
			case ColumnType.LowerRoman:
				writer.Append(String.Format("counters({0}, lower-roman)", counterName));
				break;
			case ColumnType.None:
				writer.Append(String.Format("counters({0}, none)", counterName));
				break;
			case ColumnType.Square:
				writer.Append(String.Format("counters({0}, square)", counterName));
				break;
			case ColumnType.UpperAlpha:
				writer.Append(String.Format("counters({0}, upper-alpha)", counterName));
				break;
			case ColumnType.UpperLatin:
				writer.Append(String.Format("counters({0}, upper-latin)", counterName));
				break;
			case ColumnType.UpperRoman:
				writer.Append(String.Format("counters({0}, upper-roman)", counterName));
				break;
			}
		}

		public String CounterName { get { return this.counterName; } }

		public ColumnType ListStyle { get { return this.listStyle; } }
	}
}
