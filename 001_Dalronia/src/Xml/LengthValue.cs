/*
 * Pairs an amount with a length unit and serves as an FO attribute value. Points are returned as
 * they are. Percentages become points by multiplying by a reference, which is either given
 * directly or read from the context by property name. Every other unit is handed to the context's
 * Resolve, and with no context it either keeps its unit or gives NaN. ToString writes the amount
 * with a dot separator, followed by the unit suffix.
 */
namespace Dalronia.Xml {
  using System;
  using System.Globalization;
  using Dalronia.Core;
  using Dalronia.Drawing;
  using Dalronia.Drawing.Colors;

  using Dalronia.Xml.ElementTree;

  internal struct LengthValue : FO.IAttributeValue
  {
    private LengthUnit unit;
    private double amount;
    /// <summary>
    /// This is shared by all instances. The static constructor fixes a dot as the decimal
    /// separator, so the text does not depend on the current culture.
    /// </summary>
    private static NumberFormatInfo format;

    public LengthValue(double amount, LengthUnit unit)
    {
      this.unit = unit;
      this.amount = amount;
    }

    public LengthUnit Unit
    {
      get
      {
        return unit;
      }

      set
      {
        unit = value;
      }
    }

    public double Value
    {
      get
      {
        return amount;
      }

      set
      {
        amount = value;
      }
    }

    public int Type
    {
      get
      {
        return ObjectKind.Length;
      }
    }

    public FO.IAttributeValue Resolve(IContext context)
    {
      // The context receives this struct by reference and may return a converted length. With no
      // context, the value comes back unchanged, boxed as the interface.
      return (FO.IAttributeValue)(context != null ? context.Resolve(ref this) : this);
    }

    public LengthValue ToLength(IContext context, double reference)
    {
      switch(Unit)
      {
      case LengthUnit.Point:
        return new LengthValue(amount, LengthUnit.Point);
      case LengthUnit.Percent:
        // For example, 50% against a reference of 12 gives 50 × 12 / 100 = 6pt.
        return new LengthValue(amount*reference/100, LengthUnit.Point);
      }

      // Units other than point and percent, including None, go to the context. With a null context
      // the value is returned in its own unit, so the result is not guaranteed to be in points.
      return context != null ? context.Resolve(ref this) : this;
    }

    public LengthValue ToLength(IContext context, PropertyName reference)
    {
      switch (Unit)
      {
        case LengthUnit.Point:
          return new LengthValue(amount, LengthUnit.Point);
        case LengthUnit.Percent:
          // NaN stays in place when there is no context, so a percentage then becomes NaN points
          // rather than zero.
          double d = double.NaN;
          if (context != null)
            d = context.GetNumber(reference);
          // For example, 150% with the referenced property at 10 gives 150 × 10 / 100 = 15pt.
          return new LengthValue(amount * d / 100, LengthUnit.Point);
      }

      return context != null ? context.Resolve(ref this) : this;
    }

    /// <summary>
    /// This explicit interface form gives the same result as the two-argument overload above.
    /// </summary>
    LengthValue FO.IAttributeValue.ToLength(IContext context, PropertyName reference, PropertyName name)
    {
      switch (Unit)
      {
        case LengthUnit.Point:
          return new LengthValue(amount, LengthUnit.Point);
        case LengthUnit.Percent:
          double d = double.NaN;
          if (context != null)
            d = context.GetNumber(reference);
          return new LengthValue(amount * d / 100, LengthUnit.Point);
      }

      return context != null ? context.Resolve(ref this) : this;
    }

    public double GetAbsolute(IContext context, PropertyName reference)
    {
      switch (Unit)
      {
        case LengthUnit.Point:
          return amount;
        case LengthUnit.Percent:
          double d = double.NaN;
          if (context != null)
            d = context.GetNumber(reference);
          return amount * d / 100;
      }

      // Without a context, a length in any unit other than point or percent cannot be converted,
      // so NaN signals the failure.
      if(context == null)
        return double.NaN;

      LengthValue resolved = context.Resolve(ref this);

      // If the context cannot bring the length to points, NaN is returned rather than an amount in
      // another unit.
      return resolved.Unit == LengthUnit.Point
               ? resolved.Value
               : double.NaN;
    }

    public double GetPoints()
    {
      // No context is consulted, so any unit but point, percent included, gives NaN.
      if(Unit == LengthUnit.Point)
        return Value;

      return double.NaN;
    }

    static LengthValue()
    {
      // A new NumberFormatInfo starts from invariant settings; only the decimal separator and
      // digit count are set here.
      format = new NumberFormatInfo();
      format.NumberDecimalSeparator = ".";
      format.NumberDecimalDigits = 5;
    }
    
    public override string ToString()
    {
      switch (unit)
      {
        case LengthUnit.Point:
          return amount.ToString(format) + "pt";
        case LengthUnit.Inch:
          return amount.ToString(format) + "in";
        case LengthUnit.Centimeter:
          return amount.ToString(format) + "cm";
        case LengthUnit.Millimeter:
          return amount.ToString(format) + "mm";
        case LengthUnit.Pixel:
          return amount.ToString(format) + "px";
        case LengthUnit.Pica:
          return amount.ToString(format) + "pc";
        case LengthUnit.Em:
          return amount.ToString(format) + "em";
        case LengthUnit.Ex:
          return amount.ToString(format) + "ex";
        case LengthUnit.Percent:
          return amount.ToString(format) + "%";
        // A value with unit None prints as the bare number.
        default:
          return amount.ToString(format);
      }
    }

    public double ToNumber(IContext context)
    {
      // Only a unitless value counts as a number: 3 with unit None gives 3, while 3pt gives NaN.
      if(unit == LengthUnit.None)
        return Value;
      return double.NaN;
    }
    
    public bool HasSameUnit(FO.IAttributeValue other)
    {
      if (other is LengthValue)
        return ((LengthValue)other).Unit == unit;

      return false;
    }

    /// <summary>
    /// None is 0, so a default LengthValue is 0 with no unit.
    /// </summary>
    public enum LengthUnit
    {
      None,
      Centimeter,
      Millimeter,
      Inch,
      Point,
      Pica,
      Pixel,
      Em,
      Ex,
      Percent
    }
  }

}
