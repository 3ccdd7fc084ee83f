using System;

namespace Imaging.Records
{
  /// <summary>
  /// Only classes can carry this attribute.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Class)]
  public class ShapeTypeAttribute : System.Attribute
  {
    /// <summary>
    /// Corresponding shape ID.
    /// </summary>
    public uint Code;

    /// <summary>
    /// Code stays 0 with this constructor; the shape classes pass their ID through the uint
    /// overload.
    /// </summary>
    public ShapeTypeAttribute() : base()
    {
      
    }

    /// <summary>
    /// Constructor with shape ID parameter.
    /// </summary>
    /// <param name="id">Shape ID</param>
    public ShapeTypeAttribute(uint id)
      : base()
    {
      Code = id;
    }
  }
}
