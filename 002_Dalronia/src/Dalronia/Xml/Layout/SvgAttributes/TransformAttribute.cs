/*
 * Parses an SVG transform list such as "translate(10 20) scale(2)" into a list of TransformStep
 * values and stores it on the node. Parse starts ParseTransformList at position 0.
 * ParseTransformList looks up each step name in TransformNames, reads the numeric arguments
 * between the parentheses, and wraps each name and its arguments in a TransformStep.
 * ParseUnitSuffix recognises the unit suffix after a number and advances past it.
 */
using System;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using AttributeValueList = Dalronia.Xml.Attributes.ListAttribute;
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using Dalronia.Xml.Css.Attributes;
	using Dalronia.Xml.Svg;

	internal partial class TransformAttribute : StyleAttributeBase
	{
		#region Constructor

		internal TransformAttribute(Tag tag, Tag parentTag) : base(tag, parentTag) { }
		#endregion
		#region Overrides

		public override void Parse(ParseContext value, ElementNode node, IXmlLineInfo lineInfo, ParseSettings settings)
		{
			int position = 0;
			AttributeValueList list = ParseTransformList(value, ref position, node);
			// A null list means no step was read, and a position short of the end means trailing
			// text was left over; either way the whole value is rejected, not just its unread
			// tail.
			if (list == null || position < value.Length)
			{
				ReportInvalidValue(value, node, lineInfo, settings);
				return;
			}
			// The attribute itself is the key, so a later successful parse on the same node
			// replaces the earlier list.
			node.Attributes[this] = list;
		}

		/// <summary>
		/// On a match, position moves past the suffix, so "deg" read at position 5 leaves it at 8.
		/// With no match it returns None and leaves position unchanged.
		/// </summary>
		protected override AttributeKind ParseUnitSuffix(ParseContext value, ref int position)
		{
			switch (value[position])
			{
				case 'p':
					switch (value[position + 1])
					{
						case 't':
							position += 2;
							return AttributeKind.Absolute2;
						case 'x':
							position += 2;
							return AttributeKind.Absolute3;
						case 'c':
							position += 2;
							return AttributeKind.Pica;
					}
					break;
				case 'm':
					if (value[position + 1] == 'm')
					{
						position += 2;
						return AttributeKind.Millimeter;
					}
					break;
				case 'c':
					if (value[position + 1] == 'm')
					{
						position += 2;
						return AttributeKind.Relative;
					}
					break;
				case 'i':
					if (value[position + 1] == 'n')
					{
						position += 2;
						return AttributeKind.Inch;
					}
					break;
				// Only '%' is a single character, so it advances by one.
				case '%':
					position++;
					return AttributeKind.Relative2;
				case 'e':
					switch (value[position + 1])
					{
						case 'm':
							position += 2;
							return AttributeKind.Em;
						case 'x':
							position += 2;
							return AttributeKind.Ex;
					}
					break;
				case 'd':
					if (value[position + 1] == 'e' && value[position + 2] == 'g')
					{
						position += 3;
						return AttributeKind.Degree;
					}
					break;
				case 'g':
					if (value[position + 1] == 'r' && value[position + 2] == 'a' && value[position + 3] == 'd')
					{
						position += 4;
						return AttributeKind.Grad;
					}
					break;
				case 'r':
					if (value[position + 1] == 'a' && value[position + 2] == 'd')
					{
						position += 3;
						return AttributeKind.Radian;
					}
					break;
			}
			return AttributeKind.None;
		}
		#endregion

		/// <summary>
		/// The array alternates a type number and a name; the numbers are the same as the Matrix
		/// through SkewY constants, so InnerType can be compared against them.
		/// </summary>
		private static readonly StringKeyDictionary<IAttributeValue> TransformNames =
			AttributeFactory.CreateAttributeMap(new object[] {
				1, "matrix", 
				2, "translate", 
				3, "scale", 
				4, "rotate", 
				5, "skewX",
				6, "skewY"
			});

		/// <summary>
		/// Matrix = 1;
		/// Translate = 2;
		/// Scale = 3;
		/// Rotate = 4;
		/// SkewX = 5;
		/// SkewY = 6;
		/// </summary>
		public const int Matrix = 1;
		public const int Translate = 2;
		public const int Scale = 3;
		public const int Rotate = 4;
		public const int SkewX = 5;
		public const int SkewY = 6;

		public partial class TransformStep : IAttributeValue, IEquatable<IAttributeValue>
		{
			/// <summary>
			/// The table entry found for the step's name; its Type is what InnerType returns.
			/// </summary>
			private readonly IAttributeValue transform;
			private readonly AttributeValueList arguments;

			public TransformStep(IAttributeValue transform, AttributeValueList arguments)
			{
				this.transform = transform;
				this.arguments = arguments;
			}

			/// <summary>
			/// Matrix = 1;
			/// Translate = 2;
			/// Scale = 3;
			/// Rotate = 4;
			/// SkewX = 5;
			/// SkewY = 6;
			/// </summary>
			public int InnerType
			{
				get { return transform.Type; }
			}

			public AttributeValueList Transforms
			{
				get { return arguments; }
			}

			public LengthValue this[int index]
			{
				// Casts each argument to LengthValue, so a non-number item in the list throws on
				// access.
				get { return (LengthValue)arguments.Items[index]; }
			}

			#region IAttributeValue Members

			public int Type
			{
				// Every step returns the same fixed -5 here; the kind of transform is given by
				// InnerType instead.
				get { return -5; }
			}
			#endregion
		}
		public AttributeValueList ParseTransformList(ParseContext value, ref int position, ElementNode node)
		{
			AttributeValueList result = new AttributeValueList(10, value);
			// Saved so that a failed parse can put position back where the caller had it.
			int start = position;
			while (value.SkipWhitespace(ref position))
			{
				IAttributeValue transform = CssValueParser.ReadTableValue(value, ref position, node, TransformNames);
				// Breaking keeps the steps already collected, but position may now sit partway
				// through a step.
				if (transform == null || !value.SkipSeparator('(', ref position))
					break;
				AttributeValueList arguments;
				// The argument list must be followed directly by ')'; anything else there ends the
				// loop.
				if ((arguments = ReadNumericList(value, ref position, node)) == null || value[position] != ')')
					break;
				position++;
				result.Items.Add(new TransformStep(transform, arguments));
			}
			// Worked case: "scale(2) x" yields one step and returns it, with position left short
			// of the end, so Parse still rejects it; "rotate(" yields none, position is reset to
			// start, and the method returns null.
			if (result.Items.Count > 0)
				return result;
			position = start;
			return null;
		}
	}
}
