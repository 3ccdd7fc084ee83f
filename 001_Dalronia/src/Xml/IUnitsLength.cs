/*
 * Declares length units, a context that converts and combines units, and arithmetic operators.
 */
namespace Dalronia.XML {
    enum LengthUnit {        
        None = 0,
        Pixel = 1,
        Point = 2,
        Pica = 3,
        Inch = 4,
        Centimeter = 5,
        Millimeter = 6,
        Em = 7,
        Ex = 8,
        Percent = 9,
        Ratio = 10,
        Degree = 11,
        Radian = 12,
        /// <summary>
        /// Number has the same value as None (0), so a unitless number and no unit are the same
        /// value.
        /// </summary>
        Number = None,
        FixedDecimal = 14,
    }

    interface ILengthContext {
        double ConvertUnit(LengthUnit source, LengthUnit dest);
        /// <summary>
        /// Returns the result and gives the unit of that result through dest.
        /// </summary>
        double Calculate(LengthUnit left, LengthUnit right, ArithmeticOp operation, out LengthUnit dest);
        IXmlValue ResolveValue(IXmlValue[] values, Tag name);
    }

    enum ArithmeticOp {
        None = 0,
        Add = 1,
        Subtract = 2,
        Multiply = 3,
        Divide = 4,
    }

}
