/*
 * Parses the clip property and defines ShapeFunction, an attribute value made of a name and
 * numbers. Parse first accepts the keywords inherit or auto. Otherwise it expects rect( or
 * inset-rect( followed by four arguments and a closing parenthesis. It builds a list whose first
 * item records which form was used and stores that list on the element, and reports any other text
 * as invalid. ShapeFunction keeps a function name and numeric arguments, writes them as text and
 * compares them argument by argument.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	/// <summary>
	/// <code>Свойство clip: задаёт прямоугольную область отсечения</code>
	/// </summary>
    public class ClipProperty2 : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
		/// <summary>
		///	значение наследуется
		/// </summary>
		public const int Inherit = 0;
		/// <summary>
		///	значение auto
		/// </summary>
		public const int Auto = 1;
        /// <summary>
        /// The same map is used inside the rect forms, so auto or inherit may stand as an argument
        /// in place of a number.
        /// </summary>
        private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "auto"
		);
        public ClipProperty2(Tag tag, Tag parentTag)
            : base(tag, parentTag)
        {
        }
        public override void Parse(ParseContext source, ElementNode av, IXmlLineInfo li, ErrorHandler errorHandler)
        {
            if (!TryReadKeyword(source, av, keywords))
            {
                int m_Index = 0;
                // When SkipWhitespace returns false, the function forms are not tried and the
                // value is reported as invalid.
                if (source.SkipWhitespace(ref m_Index))
                {
                    Dalronia.Xml.Attributes.ListAttribute value = new Dalronia.Xml.Attributes.ListAttribute(5, source);
                    if (source.StartsWith("rect(", m_Index))
                    {
                        // 5 and 11 are the lengths of "rect(" and "inset-rect(", so the index
                        // lands on the first argument.
                        m_Index += 5;
                        // The first item tags the form: 0 for rect here, 1 for inset-rect below.
                        value.Items.Add(new IntegerValue(0));
                    }
                    else if (source.StartsWith("inset-rect(", m_Index))
                    {
                        m_Index += 11;
                        value.Items.Add(new IntegerValue(1));
                    }
                    else
                    {
                        ReportInvalidValue(source, av, li, errorHandler);
                        return;
                    }
                    // Each pass reads one argument, trying a number first and then a keyword from
                    // the map. The loop stops at the first text that is neither, leaving m_Index
                    // on it.
                    while (m_Index < source.Length)
                    {
                        ValueAttribute item = ReadNumber(source, ref m_Index, av);
                        if (item == null)
                            item = ReadKeyedValue(source, ref m_Index, av, keywords);

                        if (item != null)
                        {
                            value.Items.Add(item);
                            continue;
                        }
                        break;
                    }
                    // Five items means the form tag plus exactly four arguments; for example, rect
                    // with four numbers yields 0 followed by those four. Other counts, or anything
                    // other than ')' where the loop stopped, lead to the error report.
                    if (value.Items.Count == 5 && source[m_Index] == ')')
                    {
                        ++m_Index;
                        // After the ')', the list is stored only when SkipWhitespace returns
                        // false. Otherwise control falls through to the error report.
                        if (!source.SkipWhitespace(ref m_Index))
                        {
                            av.Attributes[this] = value;
                            return;
                        }
                    }
                }
                ReportInvalidValue(source, av, li, errorHandler);
            }
        }
    }
    /// <summary>
    /// 	Значение-функция формы.
    /// </summary>
    public class ShapeFunction : ValueAttribute
    {
        private Xml.Attributes.StringAttribute name;
        private List<double> values;
        /// <summary>
        /// 	Создает экземпляр функции формы.
        /// </summary>
        /// <param name="name"> Имя функции. </param>
        /// <param name="rect"> Значения аргументов функции. </param>
        internal ShapeFunction(Xml.Attributes.StringAttribute name, List<double> rect)
        {
            this.name = name;
            values = rect;
        }
		/// <summary>
		/// 	Получает имя функции.
		/// </summary>
		public Xml.Attributes.StringAttribute Name
        {
            get { return name; }
        }
		/// <summary>
		/// 	Получает значения аргументов функции.
		/// </summary>
		public List<double> Values
        {
            get { return values; }
        }
		/// <summary>
		/// 	Получает тип атрибута.
		/// </summary>
		public int Type
        {
            get { return -5; }
        }

		/// <summary>
		/// 	Writes the function back as name(a, b, ...).
		/// </summary>
		public void ToString(TextBuilder builder)
        {
            name.ToString(builder);
            builder.Append('(');
            // The separator is written only before the second and later arguments, so values 1 and
            // 2 give name(1, 2) and an empty list gives name().
            for (int i = 0; i < values.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(", ");
                }
                builder.Append(values[i]);
            }
            builder.Append(')');
        }

		/// <summary>
		/// 	Two shape functions are equal when their names and argument values are.
		/// </summary>
		public bool Equals(ValueAttribute other)
        {
            ShapeFunction shape = other as ShapeFunction;
            // A null or non-ShapeFunction argument becomes null after the as cast and yields
            // false. Different names or argument counts also fail before any values are compared.
            if (ReferenceEquals(shape, null) || !name.Equals(shape.name) || values.Count != shape.values.Count)
            {
                return false;
            }
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i] != shape.values[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
