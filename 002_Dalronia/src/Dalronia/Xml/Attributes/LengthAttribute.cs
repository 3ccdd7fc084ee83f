/*
 * Abstract length value that can report itself in a requested unit kind or in its own unit.
 * Arithmetic operators build BinaryExpressionAttribute trees instead of computing numbers.
 * DistributeLength breaks an expression into its fixed, percent and proportional parts. It does
 * this by re-evaluating the expression through a ScaledContext that replaces the percent and
 * proportional factors with chosen values.
 */
using System;
using Dalronia.Xml.Attributes.Functions;
using Dalronia.Xml.Collections;

namespace Dalronia.Xml.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
	using ConversionMode = Dalronia.Xml.Attributes.FillRule;
	using ExpressionAttribute = Dalronia.Xml.Attributes.BinaryExpressionAttribute;
	public abstract class LengthAttribute : PropertyValue, System.IEquatable<PropertyValue>, System.IEquatable<LengthAttribute>
	{
		public abstract double GetLength(AttributeKind kind, IAttributeEvaluator evaluator, object state);
		public abstract double GetLengthWithUnit(out AttributeKind kind, IAttributeEvaluator evaluator, object state);
		public abstract void ToString(TextBuilder builder);
		public abstract bool Equals(LengthAttribute other);
		/// <summary>
		/// Evaluates the expression several times with different factors. Percent 0 and Value 0
		/// give the fixed part. Percent 100 gives fixed plus percent. Value 1 adds the proportional
		/// part. For "10pt + 20%" (taking points as converting directly to Scale), this gives fixed
		/// 10 and percent 20. NaN factors then test which kinds the expression uses at all, and
		/// only those parts are summed into the result. The result is null when nothing applies.
		/// </summary>
		public LengthAttribute DistributeLength(IAttributeEvaluator evaluator, object state, bool includeProportional)
		{
			// Value and Percent start at 0, so this first evaluation counts only fixed lengths.
			ScaledContext scaled = new ScaledContext(evaluator);
			double fixedPart = GetLength(AttributeKind.Scale, scaled, state);
			scaled.Percent = 100.0;
			double percentPart = GetLength(AttributeKind.Scale, scaled, state) - fixedPart;
			double proportionalPart = double.NaN;
			if (includeProportional)
			{
				scaled.Value = 1.0;
				// Percent is still 100 here, so the percent and fixed parts must both be
				// subtracted.
				proportionalPart = GetLength(AttributeKind.Scale, scaled, state) - percentPart - fixedPart;
			}
			LengthAttribute value = null;
			// A fixed part of zero or less is left out.
			if (fixedPart > 0.0)
			{
				value = new NumberAttribute(fixedPart, AttributeKind.Scale);
			}
			// A NaN factor shows whether the expression depends on percent at all, so "0%" still
			// yields a percent term.
			scaled.Percent = double.NaN;
			if (double.IsNaN(GetLength(AttributeKind.Scale, scaled, state)))
			{
				if (value == null)
				{
					value = new NumberAttribute(percentPart, AttributeKind.Percent);
				}
				else
				{
					value += new NumberAttribute(percentPart, AttributeKind.Percent);
				}
			}
			scaled.Percent = 0.0;
			scaled.Value = double.NaN;
			if (includeProportional && double.IsNaN(GetLength(AttributeKind.Scale, scaled, state)))
			{
				if (value == null)
				{
					value = new NumberAttribute(proportionalPart, AttributeKind.Proportional);
				}
				else
				{
					value += new NumberAttribute(proportionalPart, AttributeKind.Proportional);
				}
			}
			return value;
		}

		public virtual double GetUnitLength(AttributeKind kind)
		{
			throw new System.InvalidOperationException();
		}

		/// <summary>
		/// Evaluator wrapper that overrides only the Percent-to-Scale and Proportional-to-Scale
		/// factors and proportional-column-width; everything else goes to the wrapped evaluator.
		/// </summary>
		private class ScaledContext : IAttributeEvaluator
		{
			private readonly IAttributeEvaluator evaluator;
			public double Value;
			public double Percent;
			public ScaledContext(IAttributeEvaluator evaluator)
			{
				this.evaluator = evaluator;
			}

			public double GetScaledValue(AttributeKind source, AttributeKind target, object state)
			{
				if (source == AttributeKind.Percent && target == AttributeKind.Scale)
				{
					return Percent / 100.0;
				}
				if (source == AttributeKind.Proportional && target == AttributeKind.Scale)
				{
					return Value;
				}
				return evaluator.GetScaledValue(source, target, state);
			}
			public double GetOperandValue(AttributeKind left, AttributeKind right, ConversionMode mode, out AttributeKind target, object state)
			{
				return evaluator.GetOperandValue(left, right, mode, out target, state);
			}
			public PropertyValue SelectAttribute(PropertyValue[] arguments, Tag tag, object state)
			{
				if (tag.Name == "proportional-column-width" && arguments.Length == 1)
				{
					if (arguments[0] is LengthAttribute)
					{
						// The column-width argument, read in kind None, is multiplied by Value, so
						// proportional-column-width(2) with Value 1 gives 2.
						return new NumberAttribute((arguments[0] as LengthAttribute).GetLength(AttributeKind.None, this, state) * Value, AttributeKind.Scale);
					}
				}
				return evaluator.SelectAttribute(arguments, tag, state);
			}
		}

		public int Type
		{
			get
			{
				return -1;
			}
		}

		/// <summary>
		/// These operators only build expression nodes; nothing is computed until GetLength is
		/// called.
		/// </summary>
		public static LengthAttribute operator +(LengthAttribute left, LengthAttribute right)
		{
			return new ExpressionAttribute(left, ConversionMode.Add, right);
		}
		public static LengthAttribute operator -(LengthAttribute left, LengthAttribute right)
		{
			return new ExpressionAttribute(left, ConversionMode.Subtract, right);
		}
		public static LengthAttribute operator *(LengthAttribute left, LengthAttribute right)
		{
			return new ExpressionAttribute(left, ConversionMode.Multiply, right);
		}
		public static LengthAttribute operator /(LengthAttribute left, LengthAttribute right)
		{
			return new ExpressionAttribute(left, ConversionMode.Divide, right);
		}
		/// <summary>
		/// The double operand is wrapped as a NumberAttribute so it can join the expression tree.
		/// </summary>
		public static LengthAttribute operator *(double left, LengthAttribute right)
		{
			return new ExpressionAttribute(new NumberAttribute(left), ConversionMode.Multiply, right);
		}

		/// <summary>
		/// A non-length argument becomes null and is passed to the subclass's
		/// Equals(LengthAttribute).
		/// </summary>
		public bool Equals(PropertyValue other)
		{
			return Equals(other as LengthAttribute);
		}

		public override string ToString()
		{
			TextBuilder builder = new TextBuilder();
			ToString(builder);
			return builder.ToString();
		}
	}
}
