/*
 * Base class for length values. The operators combine lengths into unevaluated
 * LengthBinaryOperation trees, which an IAttributeEvaluator later reduces to a number.
 * ToLinearForm rewrites a length as an absolute part, a percentage part and, optionally, a
 * proportional part. It does this by evaluating the length several times through a private
 * ProbeEvaluator, changing two probe fields between the calls. The probe answers
 * percentage-to-absolute and proportional-to-absolute conversions itself and forwards every other
 * request to the wrapped evaluator.
 */
using System;

namespace Dalronia.Xml.Attributes
{
	using ValueWriter = Dalronia.TextBuilder;
    public abstract class LengthAttribute : IAttribute, IEquatable<IAttribute>, IEquatable<LengthAttribute>
    {
        protected LengthAttribute() { }

        public abstract double GetLength(AttributeKind kind, IAttributeEvaluator evaluator, object context);

        public abstract double GetValue(out AttributeKind kind, IAttributeEvaluator evaluator, object context);

        public abstract void ToString(ValueWriter writer);

        public abstract bool Equals(LengthAttribute other);

        /// <summary>Splits the length into its absolute, percentage and (optionally) proportional parts.</summary>
        public LengthAttribute ToLinearForm(IAttributeEvaluator evaluator, object context, bool withProportional)
        {
            // Both probe fields start at 0, so this first evaluation counts percentage and
            // proportional terms as zero and yields the absolute part.
            ProbeEvaluator probe = new ProbeEvaluator(evaluator);
            double absolute = GetLength(AttributeKind.Absolute2, probe, context);
            probe.PercentBase = 100d;
            // With a base of 100 a percentage converts at factor 1, so the difference is the
            // percentage amount. A length of 10 + 20% gives 10 above and 30 here, so relative is
            // 20.
            double relative = GetLength(AttributeKind.Absolute2, probe, context) - absolute;
            double proportional = double.NaN;
            if (withProportional)
            {
                probe.ProportionalFactor = 1d;
                // PercentBase is still 100 here, so both earlier parts are subtracted to isolate
                // the proportional amount.
                proportional = GetLength(AttributeKind.Absolute2, probe, context) - relative - absolute;
            }

            LengthAttribute result = new LengthValue(absolute, AttributeKind.Absolute2);
            // A NaN base turns the result into NaN only when a percentage is converted, so the
            // relative term is added only then.
            probe.PercentBase = double.NaN;
            if (double.IsNaN(GetLength(AttributeKind.Absolute2, probe, context)))
                result += new LengthValue(relative, AttributeKind.Relative2);

            // The same NaN test is applied to the proportional term, with the percentage base back
            // at 0 so the percentage conversion stays finite.
            probe.PercentBase = 0d;
            probe.ProportionalFactor = double.NaN;
            if (withProportional && double.IsNaN(GetLength(AttributeKind.Absolute2, probe, context)))
                result += new LengthValue(proportional, AttributeKind.Proportional);

            return result;
        }

        public virtual double GetCoefficient(AttributeKind kind)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// An argument that is not a length becomes null before it reaches Equals(LengthAttribute).
        /// </summary>
        public bool Equals(IAttribute other)
        {
            return Equals(other as LengthAttribute);
        }

        /// <summary>
        /// Always -1 for lengths; PairValueProperty tests for this value when it decides how to
        /// read a second position value.
        /// </summary>
        public int Type
        {
            get { return -1; }
        }

        public static LengthAttribute operator +(LengthAttribute left, LengthAttribute right)
        {
            return new LengthBinaryOperation(left, FillRule.Add, right);
        }

        public static LengthAttribute operator -(LengthAttribute left, LengthAttribute right)
        {
            return new LengthBinaryOperation(left, FillRule.Subtract, right);
        }

        public static LengthAttribute operator *(LengthAttribute left, LengthAttribute right)
        {
            return new LengthBinaryOperation(left, FillRule.Multiply, right);
        }

        public static LengthAttribute operator /(LengthAttribute left, LengthAttribute right)
        {
            return new LengthBinaryOperation(left, FillRule.Divide, right);
        }

        public static LengthAttribute operator *(double left, LengthAttribute right)
        {
            return new LengthBinaryOperation(new LengthValue(left), FillRule.Multiply, right);
        }

        public override string ToString()
        {
            ValueWriter writer = new ValueWriter();
            ToString(writer);
            return writer.ToString();
        }

        private class ProbeEvaluator : IAttributeEvaluator
        {
            private IAttributeEvaluator evaluator;
            public double ProportionalFactor;
            public double PercentBase;

            public ProbeEvaluator(IAttributeEvaluator evaluator)
            {
                this.evaluator = evaluator;
            }

            /// <summary>
            /// Percentages convert at PercentBase / 100, so a base of 100 gives factor 1 and NaN
            /// poisons the result; proportional units convert at ProportionalFactor.
            /// </summary>
            public double GetLength3(AttributeKind from, AttributeKind to, object context)
            {
                if (from == AttributeKind.Relative2 && to == AttributeKind.Absolute2)
                    return PercentBase / 100d;
                if (from == AttributeKind.Proportional && to == AttributeKind.Absolute2)
                    return ProportionalFactor;
                return evaluator.GetLength3(from, to, context);
            }

            public double GetLength2(AttributeKind left, AttributeKind right, FillRule operation, out AttributeKind resultKind, object context)
            {
                return evaluator.GetLength2(left, right, operation, out resultKind, context);
            }

            /// <summary>
            /// proportional-column-width with one length argument becomes that length times
            /// ProportionalFactor, so the probe sees it as a proportional term.
            /// </summary>
            public IAttribute ResolveAttribute(IAttribute[] arguments, Tag function, object context)
            {
                if (function.Name == "proportional-column-width" && arguments.Length == 1)
                {
                    LengthAttribute length = arguments[0] as LengthAttribute;
                    if (length != null)
                        return new LengthValue(length.GetLength(AttributeKind.None, this, context) * ProportionalFactor, AttributeKind.Absolute2);
                }
                return evaluator.ResolveAttribute(arguments, function, context);
            }
        }
    }
}
