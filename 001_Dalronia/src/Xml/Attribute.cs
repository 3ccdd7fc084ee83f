namespace Dalronia.Xml {
  using System;
  using System.Globalization;
  using Dalronia.Core;
  using Dalronia.Drawing;
  using Dalronia.Drawing.Colors;

  using Dalronia.Xml.n00D4;

  /// <summary>
  /// Color given against a named color profile, with CMYK and grayscale handled as special cases.
  /// When a warning is set, Create reports it and falls back to plain RGB.
  /// </summary>
  internal class ProfileColor : ColorAttribute
  {
    private string warning;
    private string name;
    private Factory factory;

    protected double[] components;
    protected string colorSpace;

    public ProfileColor(double alpha, double r, double g, double b, string colorSpace, params double[] components)
        : base(alpha, r, g, b)
    {
      // The array is cloned, so later changes to the caller's array do not alter this color.
      this.components = components.Clone() as double[];
      this.colorSpace = colorSpace;
    }

    public ProfileColor(double r, double g, double b, string warning)
      : base (r, g, b)
    {
      this.warning = warning;
    }

    public ProfileColor(string warning) : base(1, 0, 0,0)
    {
      this.warning = warning;
    }

    public ProfileColor(double r, double g, double b, string colorSpace, params double[] components)
        : base(r, g, b)
    {
      // The array is cloned, so later changes to the caller's array do not alter this color.
      this.components = components.Clone() as double[];
      this.colorSpace = colorSpace;
    }

    public override IColor Create(FontProvider provider)
    {
      // This check must stay first. The warning constructors leave colorSpace null, so reaching
      // the ToLower calls below would throw.
      if (warning != null)
      {
        provider.Context.Warnings.Add(new Dalronia.Core.Warning(warning, "FO", null));
        return new RgbColor(R, G, B);
      }
      // The name is lowercased before an ordinal compare, so "#CMYK" also matches. With fewer than
      // four components the RGB fallback is used.
      if (string.Equals(this.colorSpace.ToLower(), "#cmyk", StringComparison.Ordinal))
      {
        if (this.Components.Length >= 4)
        {
          return new CmykColor(this.Components[0], this.Components[1], this.Components[2], this.Components[3]);
        }

        return new RgbColor(R, G, B);
      }

      // Only the first component is used as the gray level. With no components the RGB fallback is
      // used.
      if (string.Equals(colorSpace.ToLower(), "#grayscale", StringComparison.Ordinal))
      {
        if (Components.Length >= 1)
        {
          return new GrayColor(components[0]);
        }

        return new RgbColor(R, G, B);
      }

      // Any other color-space name is treated as a profile. SourceText is passed along to look the
      // profile up.
      return new IccColor(new RgbColor(R, G, B, A), colorSpace, provider.GetCmykProfile(SourceText, colorSpace),
                              Components);
    }

    /// <summary>
    /// A found name is cached in the field. When there is no factory or no shared entry, an empty
    /// string is returned and the lookup is repeated on the next call.
    /// </summary>
    public string SourceText
    {
      get
      {
        if (name == null)
        {
          if (factory != null && factory.SharedData[colorSpace] != null)
          {
            if ((name = (factory.SharedData[colorSpace] as Source).Name) != null)
            {
              return name;
            }
          }
          return string.Empty;
        }
        return name;
      }
    }

    public Factory Factory
    {
      get
      {
        return factory;
      }

      set
      {
        factory = value;
      }
    }

    public double[] Components
    {
        get
        {
            return components;
        }
    }

    public string ColorSpace
    {
        get
        {
            return colorSpace;
        }
    }
  }

  /// <summary>
  /// Number with a unit. Type -1 marks it as a length for callers that switch on Type.
  /// </summary>
  internal struct LengthValue : FO.IAttributeValue
  {
    private LengthUnit unit;
    private double amount;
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
        return -1;
      }
    }

    public FO.IAttributeValue Resolve(IContext context)
    {
      // The struct is passed by reference to the context and the result is boxed. With no context
      // the value comes back unchanged.
      return (FO.IAttributeValue)(context != null ? context.Resolve(ref this) : this);
    }

    public LengthValue ToLength(IContext context, double reference)
    {
      // Points and percentages are resolved here. Other units go to the context, and with no
      // context they return unconverted, so the result may not be in points.
      switch(Unit)
      {
      case LengthUnit.Point:
        return new LengthValue(amount, LengthUnit.Point);
      case LengthUnit.Percent:
        // For example, 50% against a reference of 200 gives 100pt.
        return new LengthValue(amount*reference/100, LengthUnit.Point);
      }

      return context != null ? context.Resolve(ref this) : this;
    }

    public LengthValue ToLength(IContext context, PropertyName reference)
    {
      switch (Unit)
      {
        case LengthUnit.Point:
          return new LengthValue(amount, LengthUnit.Point);
        case LengthUnit.Percent:
          // NaN is the default, so a percentage with no context gives NaN rather than 0.
          double d = double.NaN;
          if (context != null)
            d = context.GetReferenceLength(reference);
          return new LengthValue(amount * d / 100, LengthUnit.Point);
      }

      return context != null ? context.Resolve(ref this) : this;
    }

    LengthValue FO.IAttributeValue.ToLength(IContext context, PropertyName reference, PropertyName name)
    {
      switch (Unit)
      {
        case LengthUnit.Point:
          return new LengthValue(amount, LengthUnit.Point);
        case LengthUnit.Percent:
          double d = double.NaN;
          if (context != null)
            d = context.GetReferenceLength(reference);
          return new LengthValue(amount * d / 100, LengthUnit.Point);
      }

      return context != null ? context.Resolve(ref this) : this;
    }

    /// <summary>
    /// Returns NaN whenever the value cannot end up in points.
    /// </summary>
    public double GetAbsolute(IContext context, PropertyName reference)
    {
      switch (Unit)
      {
        case LengthUnit.Point:
          return amount;
        case LengthUnit.Percent:
          double d = double.NaN;
          if (context != null)
            d = context.GetReferenceLength(reference);
          return amount * d / 100;
      }

      if(context == null)
        return double.NaN;

      LengthValue resolved = context.Resolve(ref this);

      return resolved.Unit == LengthUnit.Point
               ? resolved.Value
               : double.NaN;
    }

    /// <summary>
    /// No conversion is done here. Any unit other than points gives NaN.
    /// </summary>
    public double GetPoints()
    {
      if(Unit == LengthUnit.Point)
        return Value;

      return double.NaN;
    }

    static LengthValue()
    {
      // The separator is fixed to '.', so output does not depend on the current culture. For
      // example, 2.5 in points prints as "2.5pt".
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
        default:
          return amount.ToString(format);
      }
    }

    /// <summary>
    /// Only a unitless value counts as a plain number.
    /// </summary>
    public double ToNumber(IContext context)
    {
      if(unit == LengthUnit.None)
        return Value;
      return double.NaN;
    }
    
    /// <summary>
    /// Compares units only, not amounts. Any value that is not a length gives false.
    /// </summary>
    public bool HasSameUnit(FO.IAttributeValue other)
    {
      if (other is LengthValue)
        return ((LengthValue)other).Unit == unit;

      return false;
    }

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

  /// <summary>
  /// Spot (separation) color. It keeps an RGB equivalent plus a shade name and amount.
  /// </summary>
  internal class ExtendedColorValue : ColorAttribute
  {
    private string name;
    private Factory factory;

    protected double[] components;
    protected string colorSpace;
    protected string shadeName;
    protected double shadeAmount;

    public ExtendedColorValue(double alpha, double r, double g, double b, string shadeName, double shadeAmount, string colorSpace, 
                  params double[] components)
        : base(alpha, r, g, b)
    {
      this.shadeName = shadeName;
      this.shadeAmount = shadeAmount;
      // Cloned so the caller's array stays independent of this color.
      this.components = components.Clone() as double[];
      this.colorSpace = colorSpace;
    }

    public ExtendedColorValue(double r, double g, double b, string shadeName, double shadeAmount, string colorSpace,
                  params double[] components)
        : base(r, g, b)
    {
      this.shadeName = shadeName;
      this.shadeAmount = shadeAmount;
      this.components = components.Clone() as double[];
      this.colorSpace = colorSpace;
    }

    public override IColor Create(FontProvider provider)
    {
      // Always builds a separation color, with the RGB value carried as the alternate.
      return new SeparationColor(new RgbColor(R, G, B, A), ShadeName, ShadeAmount, ColorSpace,
                              Components);
    }

    public string SourceText
    {
      get
      {
        if (name == null)
        {
          if (factory != null && factory.SharedData[colorSpace] != null)
          {
            if ((name = (factory.SharedData[colorSpace] as Source).Name) != null)
            {
              return name;
            }
          }
          return string.Empty;
        }
        return name;
      }
    }

    public Factory Factory
    {
      get
      {
        return factory;
      }

      set
      {
        factory = value;
      }
    }

    public double[] Components
    {
        get
        {
            return components;
        }
    }

    public string ColorSpace
    {
        get
        {
            return colorSpace;
        }
    }

    public string ShadeName
    {
      get
      {
        return shadeName;
      }
    }

    public double ShadeAmount
    {
      get
      {
        return shadeAmount;
      }
    }
  }
  

}
