/*
 * Turns length attributes into clamped double coordinates, building on PathBuilder's point
 * tracking. Each Map method asks a LengthExpression for its value in AttributeKind.Absolute2,
 * passing this resolver and a LengthProperty, and sends the result through the replaceable
 * converter and then ClampLength. As an IAttributeEvaluator the resolver also supplies conversion
 * factors through GetLength3, which draws them from unitFactors, customFactors, a percentage base,
 * the parent length or UnitMath depending on the context.
 */
using System.Collections.Generic;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using LengthExpression = Dalronia.Xml.Attributes.LengthAttribute;

namespace Dalronia.Drawing
{
    public abstract partial class UnitResolverBase : PathBuilder, IPathConverter<LengthExpression,
        double>, IAttributeEvaluator
    {
        /// <summary>
        /// Bounds shared by ClampLength and ClampPair.
        /// </summary>
        private const double MaxLength = 100000000d;
        private const double MinLength = -100000000d;
        /// <summary>
        /// Factors keyed by source kind, read by GetLength3 for every context except Auto;
        /// Absolute2, the kind all the Map methods except MapNegate request, has factor 1.0.
        /// </summary>
        protected IDictionary<AttributeKind, double> unitFactors;
        /// <summary>
        /// Read by GetLength3 only when the context is LengthProperty.Auto.
        /// </summary>
        protected IDictionary<AttributeKind, double> customFactors;
        /// <summary>
        /// Applied to every converted length before clamping; IdentityMapping.Instance is the
        /// default and a derived class can assign another mapping.
        /// </summary>
        protected IPathConverter<double, double> converter = IdentityMapping.Instance;

        /// <summary>
        /// Registers seven kinds in unitFactors; None and Absolute3 share one factor.
        /// </summary>
        public UnitResolverBase()
        {
            unitFactors = new Dictionary<AttributeKind, double>();
            unitFactors.Add(AttributeKind.Millimeter, 2.834645669291339);
            unitFactors.Add(AttributeKind.Relative, 28.346456692913385);
            unitFactors.Add(AttributeKind.Absolute2, 1.0);
            unitFactors.Add(AttributeKind.None, 0.74430000000000007);
            unitFactors.Add(AttributeKind.Absolute3, 0.74430000000000007);
            unitFactors.Add(AttributeKind.Inch, 72.0);
            unitFactors.Add(AttributeKind.Pica, 12.0);
        }

        public void AddUnitFactor(AttributeKind kind, double factor)
        {
            // Dictionary.Add throws ArgumentException for a kind that is already present,
            // including the seven the constructor registers, so an existing factor is never
            // overwritten.
            unitFactors.Add(kind, factor);
        }

        /// <summary>
        /// Requests Absolute2 with LengthProperty.X, maps through converter.MapX, then clamps;
        /// MapY, MapDeltaX, MapDeltaY and MapSize keep this order with Y, Width, Height and Radius.
        /// </summary>
        public double MapX(LengthExpression value)
        {
            return ClampLength(converter.MapX(value.GetLength(AttributeKind.Absolute2, 
                                this, LengthProperty.X)));
        }

        public double MapY(LengthExpression value)
        {
            return ClampLength(converter.MapY( value.GetLength(AttributeKind.Absolute2,
                                        this, LengthProperty.Y)));
        }

        public double MapDeltaX(LengthExpression value)
        {
            return ClampLength(converter.MapDeltaX(value.GetLength(AttributeKind.Absolute2, this, 
                                    LengthProperty.Width)));
        }

        public double MapDeltaY(LengthExpression value)
        {
            return ClampLength(converter.MapDeltaY(value.GetLength( AttributeKind.Absolute2, 
                        this, LengthProperty.Height)));
        }

        public double MapSize(LengthExpression value)
        {
            return ClampLength(converter.MapSize(value.GetLength(AttributeKind.Absolute2, this, 
                                    LengthProperty.Radius)));
        }

        /// <summary>
        /// Unlike the other Map methods this requests AttributeKind.Degree with the Auto context,
        /// which GetLength3 answers from customFactors, and its result is not clamped.
        /// </summary>
        public virtual double MapNegate(LengthExpression value)
        {
            return converter.MapNegate(value.GetLength(AttributeKind.Degree, this, 
                                LengthProperty.Auto));
        }

        public bool MapFlag(bool value)
        {
            return converter.MapFlag(value);
        }

        /// <summary>
        /// Limits a length to MinLength through MaxLength, so 2.5e8 becomes 1e8; NaN passes through
        /// unchanged because every comparison with NaN is false.
        /// </summary>
        protected double ClampLength(double length)
        {
            if (length > MaxLength)
            {
                length = MaxLength;
            }
            if (length < MinLength)
            {
                length = MinLength;
            }
            return length;
        }

        /// <summary>
        /// Clamps x and y in place, each on its own, to the same range as ClampLength.
        /// </summary>
        protected void ClampPair(ref double x, ref double y)
        {
            if (x > MaxLength)
            {
                x = MaxLength;
            }
            if (x < MinLength)
            {
                x = MinLength;
            }
            if (y > MaxLength)
            {
                y = MaxLength;
            }
            if (y < MinLength)
            {
                y = MinLength;
            }
        }

        /// <summary>
        /// Returns the factor that turns sourceKind into targetKind, or NaN if it is unknown. With
        /// a null context the UnitMath table is used.
        /// </summary>
        public virtual double GetLength3(AttributeKind sourceKind, AttributeKind targetKind, object context)
        {
            // The factor stays 1.0 whenever source and target kinds match, even for Em and
            // Relative2.
            double result = 1.0;
            if (context != null)
            {
                // Unboxing requires a non-null context to be a boxed LengthProperty; any other
                // object throws InvalidCastException.
                LengthProperty property = (LengthProperty)context;
                if (property == LengthProperty.Auto)
                {
                    // TryGetValue leaves result at 0 when the kind is missing, so NaN is set
                    // explicitly to mark an unknown conversion instead of returning a zero factor.
                    if (sourceKind != targetKind && !customFactors.TryGetValue(sourceKind, out result))
                    {
                        result = double.NaN;
                    }
                    return result;
                }
                if (sourceKind != targetKind)
                {
                    if (sourceKind == AttributeKind.Relative2)
                    {
                        // A percentage becomes a fraction of the base: a base of 200 gives a
                        // factor of 2.0. The base class returns NaN, so the factor is NaN unless
                        // GetPercentageBase is overridden.
                        result = (GetPercentageBase((UnitResolverBase.LengthProperty)context) / 100.0);
                    }
                    else if (sourceKind == AttributeKind.Em)
                    {
                        // The factor is the parent length itself, so a parent length of 12 gives a
                        // factor of 12.
                        result = (GetParentLength());
                    }
                    else if (!unitFactors.TryGetValue(sourceKind, out result))
                    {
                        result = double.NaN;
                    }
                }
                return result;
            }
            // Without a context neither table nor GetPercentageBase nor GetParentLength is
            // consulted.
            return UnitMath.GetFactor(sourceKind, targetKind);
        }

        /// <summary>
        /// The length an Em refers to (the parent's font size); each renderer supplies it.
        /// </summary>
        protected abstract double GetParentLength();

        // IAttributeEvaluator under the names the expression attributes call: the scale factor is
        // GetLength3, the operand conversion GetLength2, and a function call is evaluated the way
        // the layout box does it.
        public double GetScaledValue(AttributeKind sourceKind, AttributeKind targetKind, object context)
        {
            return GetLength3(sourceKind, targetKind, context);
        }

        public double GetOperandValue(AttributeKind sourceKind, AttributeKind targetKind, FillRule fillRule, out AttributeKind resultKind, object context)
        {
            return GetLength2(sourceKind, targetKind, fillRule, out resultKind, context);
        }

        public virtual IAttribute SelectAttribute(IAttribute[] arguments, Tag tag, object context)
        {
            return UnitMath.EvaluateFunction(arguments, tag, this, context);
        }

        /// <summary>
        /// Default base of NaN, which makes every Relative2 factor in GetLength3 NaN until a
        /// subclass supplies a base for the given property.
        /// </summary>
        protected virtual double GetPercentageBase(UnitResolverBase.LengthProperty property)
        {
            return double.NaN;
        }

        public double GetLength2(AttributeKind sourceKind, AttributeKind targetKind,
            FillRule fillRule, out AttributeKind resultKind, object context)
        {
            // Delegates entirely to UnitMath.Convert with null as the fifth argument; neither of
            // this resolver's factor tables is read here.
            return UnitMath.Convert(sourceKind, targetKind, fillRule, out resultKind, 
                              null, context);
        }

        /// <summary>
        /// Passed boxed as the context object; GetLength3 hands it to GetPercentageBase, and Auto
        /// selects the customFactors path.
        /// </summary>
        public enum LengthProperty
        {
            X,
            Y,
            Width,
            Height,
            Radius,
            Auto
        }
    }
}
