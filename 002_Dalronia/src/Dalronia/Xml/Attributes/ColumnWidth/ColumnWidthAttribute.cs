/*
 * Gives a column width whose value comes from a function, such as proportional-column-width, by
 * evaluating the function's items only when a length is asked for. GetLength converts the result
 * of GetLengthWithUnit into the requested kind. GetLengthWithUnit resolves the value either
 * through an evaluator or, without one, through UnitMath.EvaluateFunction, and gives NaN when
 * neither yields a value.
 */
using System;
namespace Dalronia.Xml.Attributes.ColumnWidth
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using NumericAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using FunctionAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using ValueWriter = Dalronia.TextBuilder;
    internal class ColumnWidthAttribute : NumericAttribute
    {
        /// <summary>
        /// Shared table registering the function name proportional-column-width under code 1;
        /// filled once by the static constructor.
        /// </summary>
        public static global::Dalronia.Collections.TagTable ProportionalWidthTable;
        private readonly FunctionAttribute function;
        private readonly global::Dalronia.Tag tag;
        public ColumnWidthAttribute(
            FunctionAttribute function,
            global::Dalronia.Tag tag)
        {
            this.function = function;
            this.tag = tag;
        }

        static ColumnWidthAttribute()
        {
            ProportionalWidthTable = new global::Dalronia.Collections.TagTable(
                false,
                new global::Dalronia.Collections.CacheSegment<global::Dalronia.Tag>[0]);
            ProportionalWidthTable.Register(
                "proportional-column-width",
                1);
        }

        /// <summary>
        /// Multiplies the raw number by the factor between its own unit and the requested kind: a
        /// value of 2 whose unit converts with factor 3 gives 6, and an unresolved NaN stays NaN.
        /// </summary>
        public override double GetLength(
            AttributeKind kind,
            IAttributeEvaluator evaluator,
            object state)
        {
            AttributeKind valueKind;
            return GetLengthWithUnit(
                out valueKind,
                evaluator,
                state) * UnitMath.Convert(
                valueKind,
                kind,
                evaluator,
                state);
        }

        public override double GetLengthWithUnit(
            out AttributeKind kind,
            IAttributeEvaluator evaluator,
            object state)
        {
            // With an evaluator, the attribute it selects from the function's items is resolved in
            // turn with the same evaluator; a result that is not a NumericAttribute falls through
            // to NaN.
            if (evaluator != null)
            {
                NumericAttribute resolved = evaluator.SelectAttribute(
                    function.Items.ToArray(),
                    tag,
                    state) as NumericAttribute;
                if (resolved != null)
                {
                    return resolved.GetLengthWithUnit(
                        out kind,
                        evaluator,
                        state);
                }
            }
            else
            {
                // Without an evaluator, UnitMath evaluates the function directly and a
                // NumberAttribute result supplies both the value and its unit.
                NumberAttribute length = UnitMath.EvaluateFunction(
                    function.Items.ToArray(),
                    tag,
                    null,
                    state) as NumberAttribute;
                if (length != null)
                {
                    kind = length.Unit;
                    return length.Number;
                }
            }
            // Unresolved input gives NaN with kind None.
            kind = AttributeKind.None;
            return double.NaN;
        }

        /// <summary>
        /// Throws InvalidOperationException on every call, as Equals below does.
        /// </summary>
        public override void ToString(ValueWriter writer)
        {
            throw new System.InvalidOperationException();
        }

        public override bool Equals(NumericAttribute other)
        {
            throw new System.InvalidOperationException();
        }
    }
}
