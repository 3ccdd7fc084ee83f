/*
 * A length whose value comes from a proportional-column-width call, kept as its argument list and
 * worked out only when asked. With an evaluator, the evaluator's SelectAttribute chooses the
 * resulting length. Without one, UnitMath.EvaluateFunction evaluates the arguments to a number.
 * GetLength converts that number to the requested kind using the factor from UnitMath.Convert.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Attributes.Functions
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	internal class ProportionalWidthFunction : LengthAttribute
	{
		public static TagTable KnownFunctions;
		private readonly ListAttribute arguments;
		private readonly Tag tag;
		public ProportionalWidthFunction(ListAttribute arguments, Tag tag)
		{
			this.arguments = arguments;
			this.tag = tag;
		}
		/// <summary>
		/// Registers the function name in the shared KnownFunctions table once per type.
		/// </summary>
		static ProportionalWidthFunction()
		{
			KnownFunctions = new TagTable(false, new CacheSegment<Tag>[0]);
			KnownFunctions.Register("proportional-column-width", 1);
		}
		public override double GetLength(AttributeKind kind, IAttributeEvaluator evaluator, object state)
		{
			AttributeKind unit;
			double number = GetLengthWithUnit(out unit, evaluator, state);
			return number * UnitMath.Convert(unit, kind, evaluator, state);
		}
		public override double GetLengthWithUnit(out AttributeKind kind, IAttributeEvaluator evaluator, object state)
		{
			if (evaluator != null)
			{
				LengthAttribute attr = evaluator.SelectAttribute(arguments.Items.ToArray(), tag, state) as LengthAttribute;
				if (attr != null)
				{
					return attr.GetLengthWithUnit(out kind, evaluator, state);
				}
			}
			else
			{
				NumberAttribute result = UnitMath.EvaluateFunction(arguments.Items.ToArray(), tag, null, state) as NumberAttribute;
				if (result != null)
				{
					kind = result.Unit;
					return result.Number;
				}
			}
			// A NaN with kind None also makes GetLength return NaN, whatever the conversion
			// factor.
			kind = AttributeKind.None;
			return double.NaN;
		}

		public override void ToString(TextBuilder builder)
		{
			throw new System.InvalidOperationException();
		}

		public override bool Equals(LengthAttribute other)
		{
			throw new System.InvalidOperationException();
		}
	}
}
