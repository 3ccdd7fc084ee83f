/*
 * Holds a pair of length attributes, X and Y, that stands either for a position or for a size. The
 * Compute methods each evaluate one of the two as a Scale length against the given evaluator,
 * choosing the viewport dimension by what the caller asks for. Equals compares both coordinates,
 * and ToString writes them comma-separated.
 */
using Dalronia.Charting.Attributes;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing;
using System;
using System.Collections.Generic;

namespace Dalronia.Charting.Attributes
{
    using IAttribute = Dalronia.Xml.IAttribute;
    using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    #region PointAttribute

    internal class PointAttribute : IAttribute, IEquatable<IAttribute>
    {
        /// <summary>
        /// Readonly, so a point never changes after construction. The parameterless constructor
        /// leaves both null.
        /// </summary>
        public readonly LengthAttribute X, Y;

        public PointAttribute()
        {}

        public PointAttribute(LengthAttribute p0, LengthAttribute p1)
        {
            X = p0;
            Y = p1;
        }

        /// <summary>
        /// Plain numbers are wrapped as NumberAttribute so they go through the same GetLength
        /// evaluation as any other length.
        /// </summary>
        public PointAttribute(double p0, double p1)
        {
            X = new NumberAttribute(p0);
            Y = new NumberAttribute(p1);
        }

        public double ComputeX(IAttributeEvaluator context)
        {
            // The X and Y coordinates and the width and height share these two values. Only the
            // viewport dimension passed on differs, so a size point is scaled as width and height.
            return X.GetLength(AttributeKind.Scale, context, ViewportBase.CoordinateType.X);
        }

        public double ComputeY(IAttributeEvaluator context)
        {
            return Y.GetLength(AttributeKind.Scale, context, ViewportBase.CoordinateType.Y);
        }

        public double ComputeWidth(IAttributeEvaluator context)
        {
            return X.GetLength(AttributeKind.Scale, context, ViewportBase.CoordinateType.Width);
        }

        public double ComputeHeight(IAttributeEvaluator context)
        {
            return Y.GetLength(AttributeKind.Scale, context, ViewportBase.CoordinateType.Height);
        }

        public int Type
        {
            get { return -5; }
        }

        /// <summary>
        /// Appends the text of X, a comma, then the text of Y, with no spaces or brackets.
        /// </summary>
        public void ToString(TextBuilder stringBuilder)
        {
            stringBuilder.Append(X.ToString());
            stringBuilder.Append(',');
            stringBuilder.Append(Y.ToString());
        }

        public bool Equals(IAttribute o)
        {
            // The as-cast yields null both for a null argument and for any other attribute type,
            // so either is never equal.
            PointAttribute y = o as PointAttribute;
            if (y == null) return false;
            // The non-short-circuit & evaluates both coordinate comparisons even when the first is
            // false.
            return X.Equals(y.X) & Y.Equals(y.Y);
        }
    }
    #endregion
}
