/*
 * Defines three colour spaces: the subtractive four-component device CMYK space as one shared
 * instance, plus calibrated RGB and calibrated gray spaces that hold a white point, a black point
 * and gamma values, with the RGB space also holding a matrix. Each one passes its component ranges
 * to the base constructor as min/max pairs, 0 to 1 for every component. Each one also reports its
 * component count, whether it is additive, and its NamedColor type. Device CMYK spaces are equal
 * by type alone. The calibrated spaces compare their parameters through ArrayHelper, and each hash
 * code is built from the same fields its Equals compares.
 */
using ArrayHelper = Dalronia.Utils;
namespace Dalronia.Drawing.Colors {
  public class DeviceCmykColorSpace : ColorSpace {
    /// <summary>
    /// Created on the first read of Instance and returned on every later read.
    /// </summary>
    private static DeviceCmykColorSpace instance;

    /// <summary>
    /// The private constructor makes Instance the only way to get one; the array is four (min, max)
    /// pairs, each 0 to 1.
    /// </summary>
    private DeviceCmykColorSpace() : base(new double[] { 0d, 1d, 0d, 1d, 0d, 1d, 0d, 1d }) {
    }

    public static DeviceCmykColorSpace Instance {
      get {
        if (instance == null) {
          instance = new DeviceCmykColorSpace();
        }
        return instance;
      }
    }

    public override int ComponentCount { get { return 4; } }
    public override bool IsAdditive { get { return false; } }
    public override NamedColor Type { get { return NamedColor.DeviceCmyk; } }

    /// <summary>
    /// Any DeviceCmykColorSpace is equal to this one, and null or any other space type is not.
    /// </summary>
    public override bool Equals(ColorSpace other) {
      DeviceCmykColorSpace cmyk = other as DeviceCmykColorSpace;
      if (object.ReferenceEquals(cmyk, null)) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// A constant hash matches the rule that all instances are equal.
    /// </summary>
    public override int GetHashCode() {
      return 5456451;
    }
  }
  public class CalRgbColorSpace : IndexedMapping {
    private readonly double[] whitePoint;
    private readonly double[] blackPoint;
    private readonly double[] gamma;
    private readonly double[] matrix;

    /// <summary>
    /// The arrays are stored as passed, not copied; the three range pairs give each component 0 to
    /// 1.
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
    public override bool IsAdditive { get { return true; } }
    public override NamedColor Type { get { return NamedColor.CalRgb; } }

    public override bool Equals(ColorSpace other) {
      CalRgbColorSpace calRgb = other as CalRgbColorSpace;
      if (object.ReferenceEquals(calRgb, null)) {
        return false;
      }
      // Returns early for the same object before the four array comparisons.
      if (object.ReferenceEquals(calRgb, this)) {
        return true;
      }
      // All four parameter arrays must match for two spaces to be equal.
      return ArrayHelper.Equals<double>(whitePoint, calRgb.whitePoint) && ArrayHelper.Equals<double>(blackPoint, calRgb.blackPoint) && ArrayHelper.Equals<double>(gamma, calRgb.gamma) && ArrayHelper.Equals<double>(matrix, calRgb.matrix);
    }

    public override int GetHashCode() {
      // Combines the same four arrays that Equals compares.
      return ArrayHelper.GetHashCode<double>(whitePoint) ^ ArrayHelper.GetHashCode<double>(blackPoint) ^ ArrayHelper.GetHashCode<double>(gamma) ^ ArrayHelper.GetHashCode<double>(matrix);
    }
  }
  /// <summary>
  /// The one-component calibrated space (PDF CalGray): the writers read its white point, black point
  /// and gamma (PdfResources, AltWriter).
  /// </summary>
  public class CalGrayColorSpace : IndexedMapping {
    private readonly double[] whitePoint;
    private readonly double[] blackPoint;
    private readonly double gamma;

    /// <summary>
    /// A single (min, max) pair, 0 to 1, for the one component.
    /// </summary>
    public CalGrayColorSpace(double[] whitePoint, double[] blackPoint, double gamma) : base(new double[] { 0d, 1d }) {
      this.whitePoint = whitePoint;
      this.blackPoint = blackPoint;
      this.gamma = gamma;
    }

    public double[] WhitePoint { get { return whitePoint; } }
    public double[] BlackPoint { get { return blackPoint; } }
    public double Gamma { get { return gamma; } }
    public override int ComponentCount { get { return 1; } }
    public override bool IsAdditive { get { return true; } }
    public override NamedColor Type { get { return NamedColor.CalGray; } }

    public override bool Equals(ColorSpace other) {
      CalGrayColorSpace calGray = other as CalGrayColorSpace;
      if (object.ReferenceEquals(calGray, null)) {
        return false;
      }
      if (object.ReferenceEquals(calGray, this)) {
        return true;
      }
      // The scalar gamma is compared first with ==, so a NaN gamma never matches here, and such a
      // space equals only itself through the reference check above.
      return gamma == calGray.gamma && ArrayHelper.Equals<double>(whitePoint, calGray.whitePoint) && ArrayHelper.Equals<double>(blackPoint, calGray.blackPoint);
    }

    public override int GetHashCode() {
      // XORs the two array hashes with the gamma hash, using the fields Equals compares.
      return ArrayHelper.GetHashCode<double>(whitePoint) ^ ArrayHelper.GetHashCode<double>(blackPoint) ^ gamma.GetHashCode();
    }
  }
}
