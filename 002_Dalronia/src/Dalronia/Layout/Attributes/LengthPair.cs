/*
 * Holds two lengths as a single attribute value with type code -5, and resolves either one to an
 * absolute number through an attribute evaluator. Both constructors end with the same pair of
 * length attributes; the double overload wraps each number in a NumberAttribute.
 */
using System;
using Dalronia.Drawing;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Layout.Attributes
{
    using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
    class LengthPair : AttributeValue, IEquatable<AttributeValue>
    {
        public readonly LengthAttribute X;
        public readonly LengthAttribute Y;

        public LengthPair(LengthAttribute x, LengthAttribute y) : base(-5, null)
        {
            X = x;
            Y = y;
        }

        public LengthPair(double x, double y) : base(-5, null)
        {
            X = new LengthValue(x);
            Y = new LengthValue(y);
        }

        /// <summary>
        /// All four getters resolve as Absolute2 and differ only in which length and which
        /// LengthProperty they pass. So X serves both the x position and the width, and Y both the
        /// y position and the height.
        /// </summary>
        public double GetXLength(IAttributeEvaluator uc)
        {
            return X.GetLength(AttributeKind.Absolute2, uc, UnitResolverBase.LengthProperty.X);
        }

        public double GetYLength(IAttributeEvaluator uc)
        {
            return Y.GetLength(AttributeKind.Absolute2, uc, UnitResolverBase.LengthProperty.Y);
        }

        public double GetWidth(IAttributeEvaluator uc)
        {
            return X.GetLength(AttributeKind.Absolute2, uc, UnitResolverBase.LengthProperty.Width);
        }

        public double GetHeight(IAttributeEvaluator uc)
        {
            return Y.GetLength(AttributeKind.Absolute2, uc, UnitResolverBase.LengthProperty.Height);
        }

        /// <summary>
        /// Hides the base member with new and returns the same -5 that was given to the base
        /// constructor.
        /// </summary>
        new public int Type
        {
            get { return -5; }
        }

        /// <summary>
        /// Writes the pair as X, a comma, then Y, with no spaces.
        /// </summary>
        new public void ToString(FormatBuilder writer)
        {
            writer.Append(X.ToString());
            writer.Append(',');
            writer.Append(Y.ToString());
        }

        #region IEquatable<AttributeValue> Members

        public bool Equals(AttributeValue other)
        {
            LengthPair other2 = other as LengthPair;
            if (other2 == null) return false;
            // Values that are not a LengthPair, including null, are never equal; & evaluates both
            // comparisons even when the first one fails.
            return X.Equals(other2.X) & Y.Equals(other2.Y);
        }

        #endregion
    }
}
