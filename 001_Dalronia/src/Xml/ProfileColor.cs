/*
 * Holds parsed color attributes that turn into drawing colors on demand. ProfileColor picks the
 * result by color space in Create: a stored warning is reported and falls back to RGB, "#cmyk" and
 * "#grayscale" become device colors built from the components, and any other space becomes an ICC
 * color whose profile comes from the font provider. ExtendedColorValue always becomes a separation
 * color. Both resolve SourceText through the attached Factory's shared data.
 */
namespace Dalronia.Xml {
  using System;
  using System.Globalization;
  using Dalronia.Core;
  using Dalronia.Drawing;
  using Dalronia.Drawing.Colors;

  using Dalronia.Xml.ElementTree;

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
      // Clone gives the color its own copy of the components, so later writes to the caller's
      // array do not change it.
      this.components = components.Clone() as double[];
      this.colorSpace = colorSpace;
    }

    public ProfileColor(double r, double g, double b, string warning)
      : base (r, g, b)
    {
      this.warning = warning;
    }

    /// <summary>
    /// Passes 1, 0, 0, 0 to the four-argument base constructor, the one whose first argument is
    /// alpha. components and colorSpace stay null, and Create returns on the warning before reading
    /// them.
    /// </summary>
    public ProfileColor(string warning) : base(1, 0, 0,0)
    {
      this.warning = warning;
    }

    public ProfileColor(double r, double g, double b, string colorSpace, params double[] components)
        : base(r, g, b)
    {
      this.components = components.Clone() as double[];
      this.colorSpace = colorSpace;
    }

    public override IColor Create(FontProvider provider)
    {
      if (warning != null)
      {
        provider.Resolver.Warnings.Add(new Dalronia.Core.Warning(warning, "FO", null));
        return new RgbColor(R, G, B);
      }
      // The comparison uses the lower-cased name, so "#CMYK" matches too. Fewer than four
      // components falls back to the RGB values.
      if (string.Equals(this.colorSpace.ToLower(), "#cmyk", StringComparison.Ordinal))
      {
        if (this.Components.Length >= 4)
        {
          return new CmykColor(this.Components[0], this.Components[1], this.Components[2], this.Components[3]);
        }

        return new RgbColor(R, G, B);
      }

      if (string.Equals(colorSpace.ToLower(), "#grayscale", StringComparison.Ordinal))
      {
        if (Components.Length >= 1)
        {
          return new GrayColor(components[0]);
        }

        return new RgbColor(R, G, B);
      }

      // The RgbColor here keeps alpha, unlike the fallbacks above. The profile is looked up by
      // SourceText, which is empty when no factory data exists for this space.
      return new IccColor(new RgbColor(R, G, B, A), colorSpace, provider.GetOrCreateColor(SourceText, colorSpace),
                              Components);
    }

    public string SourceText
    {
      get
      {
        // name is cached only once a non-null Text is found. Misses are looked up again on each
        // call, and a later change of Factory does not affect a name already cached.
        if (name == null)
        {
          if (factory != null && factory.SharedData[colorSpace] != null)
          {
            if ((name = (factory.SharedData[colorSpace] as Source).Text) != null)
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
      // Unlike ProfileColor, no color space is special-cased and there is no warning path; the
      // shade name and amount go straight into the separation color.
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
            if ((name = (factory.SharedData[colorSpace] as Source).Text) != null)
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
