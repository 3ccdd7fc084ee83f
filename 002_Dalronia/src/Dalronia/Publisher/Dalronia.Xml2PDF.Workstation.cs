namespace Dalronia.Publisher {
  using PageBounds = Dalronia.BoundingBox;
  public class ElementPublisher {
    private readonly Dalronia.Publisher.Rendering.PublishingContext context;
    private readonly Dalronia.Publisher.DocumentPublisher publisher;
    private readonly Dalronia.Fonts.Callbacks.FontResolver resolver;
    private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Publisher.Layout.PageBuilder> cache;

    public ElementPublisher(Dalronia.Publisher.Rendering.PublishingContext context, Dalronia.Publisher.DocumentPublisher publisher) {
      this.context = context;
      this.publisher = publisher;
      // The font settings entry is cast directly, so it must hold a FontSettings value.
      resolver = new Dalronia.Fonts.Callbacks.FontResolver((Dalronia.Publisher.Configuration.FontSettings)context.configuration[Dalronia.Configuration.PageSetting.FontSettings], publisher.Pipeline);
      cache = new Dalronia.Collections.StringKeyDictionary<Dalronia.Publisher.Layout.PageBuilder>(false, new Dalronia.Collections.CacheSegment<Dalronia.Publisher.Layout.PageBuilder>[0]);
    }

    public Dalronia.Fonts.Callbacks.FontResolver Resolver { get { return resolver; } }

    public Dalronia.Publisher.Layout.PageBuilder GetOrAppend(Dalronia.IO.DataSource source, Log log, PageBounds bounds) {
      Dalronia.Publisher.Layout.PageBuilder cached;
      // A null source skips the cache lookup and always builds a new page.
      if (source != null && cache.TryGetValue(source.Key, out cached)) {
        return cached;
      }
      Dalronia.Publisher.Rendering.ImageLayout layout = new Dalronia.Publisher.Rendering.ImageLayout(bounds, context, log);
      return Append(source, (Dalronia.Publisher.Rendering.IProcessingContext)layout, log, bounds);
    }

    public Dalronia.Publisher.Layout.PageBuilder GetOrAppend(Dalronia.Xml.IXmlNode node, Dalronia.Xml.Styles.StyleSheet styleSheet, Log log, PageBounds bounds, Dalronia.Publisher.Layout.PageBuilder parent) {
      // The key is the node's source URI, line and position joined by '#', so a node at line 12,
      // column 5 of "a.xml" maps to "a.xml#12#5". Two nodes at the same place in the same source
      // share one cached page.
      string key = string.Format("{0}#{1}#{2}", node.Content.Source.Uri, node.LineNumber, node.LinePosition);
      Dalronia.Publisher.Layout.PageBuilder cached;
      if (cache.TryGetValue(key, out cached)) {
        return cached;
      }
      Dalronia.Publisher.Rendering.ImageLayout layout = new Dalronia.Publisher.Rendering.ImageLayout(bounds, context, log);
      // The parent is set before Append so the layout can refer to it while the node is laid out.
      layout.Parent = parent;
      Dalronia.Publisher.Layout.PageBuilder page = publisher.Append(node, styleSheet, (Dalronia.Publisher.Rendering.IProcessingContext)layout, log, bounds);
      // Only pages built from XML nodes are stored here. Later calls with the same key return this
      // same instance.
      cache[key] = page;
      return page;
    }

    internal Dalronia.Publisher.Layout.PageBuilder Append(Dalronia.IO.DataSource source, string format, Dalronia.Publisher.Layout.PageSourceAdapter adapter, Log log, PageBounds bounds) {
      return publisher.Append(source, format, (Dalronia.Publisher.Rendering.IProcessingContext)adapter, log, bounds);
    }

    public Dalronia.Publisher.Layout.PageBuilder Append(Dalronia.IO.DataSource source, Dalronia.Publisher.Rendering.IProcessingContext processingContext, Log log, PageBounds bounds) {
      return publisher.Append(source, processingContext, log, bounds);
    }

    public bool IsCached(string format) {
      return publisher.HasMimeFormat(format);
    }
  }
}
namespace Dalronia.Drawing.Colors {
  public class DeviceCmykColorSpace : ColorSpace {
    private static DeviceCmykColorSpace instance;

    /// <summary>
    /// The array holds four 0 to 1 ranges, one for each of C, M, Y and K.
    /// </summary>
    private DeviceCmykColorSpace() : base(new double[] { 0d, 1d, 0d, 1d, 0d, 1d, 0d, 1d }) {
    }

    public static DeviceCmykColorSpace Instance {
      get {
        // The instance is created on first use and then reused.
        if (instance == null) {
          instance = new DeviceCmykColorSpace();
        }
        return instance;
      }
    }

    public override int ComponentCount { get { return 4; } }
    public override bool IsCalibrated { get { return false; } }
    public override NamedColor Type { get { return NamedColor.DeviceCmyk; } }

    /// <summary>
    /// Every CMYK space has the same fixed ranges and no parameters, so any instance of this type
    /// counts as equal.
    /// </summary>
    public override bool Equals(ColorSpace other) {
      DeviceCmykColorSpace cmyk = other as DeviceCmykColorSpace;
      if (object.ReferenceEquals(cmyk, null)) {
        return false;
      }
      return true;
    }

    public override int GetHashCode() {
      // This is a constant because all instances compare equal.
      return 5456451;
    }
  }
  public class CalRgbColorSpace : IndexedMapping {
    private readonly double[] whitePoint;
    private readonly double[] blackPoint;
    private readonly double[] gamma;
    private readonly double[] matrix;

    /// <summary>
    /// The array holds three 0 to 1 ranges, one per RGB component. The calibration arrays are kept
    /// as given, not copied.
    /// </summary>
    public CalRgbColorSpace(double[] whitePoint, double[] blackPoint, double[] gamma, double[] matrix) : base(new double[] { 0d, 1d, 0d, 1d, 0d, 1d }) {
      this.whitePoint = whitePoint;
      this.blackPoint = blackPoint;
      this.gamma = gamma;
      this.matrix = matrix;
    }

    public double[] WhitePoint { get { return whitePoint; } }
    public double[] BlackPoint { get { return blackPoint; } }
    public double[] Gamma { get { return gamma; } }
    public double[] Matrix { get { return matrix; } }
    public override int ComponentCount { get { return 3; } }
    public override bool IsCalibrated { get { return true; } }
    public override NamedColor Type { get { return NamedColor.CalRgb; } }

    public override bool Equals(ColorSpace other) {
      CalRgbColorSpace calRgb = other as CalRgbColorSpace;
      if (object.ReferenceEquals(calRgb, null)) {
        return false;
      }
      if (object.ReferenceEquals(calRgb, this)) {
        return true;
      }
      // Two instances are equal when all four arrays match element by element, even if they are
      // different objects.
      return ArrayHelper.Equals<double>(whitePoint, calRgb.whitePoint) && ArrayHelper.Equals<double>(blackPoint, calRgb.blackPoint) && ArrayHelper.Equals<double>(gamma, calRgb.gamma) && ArrayHelper.Equals<double>(matrix, calRgb.matrix);
    }

    public override int GetHashCode() {
      // XOR-ing the four array hashes keeps equal instances at equal hash codes, as Equals
      // requires.
      return ArrayHelper.GetHashCode<double>(whitePoint) ^ ArrayHelper.GetHashCode<double>(blackPoint) ^ ArrayHelper.GetHashCode<double>(gamma) ^ ArrayHelper.GetHashCode<double>(matrix);
    }
  }
}
