namespace Dalronia.Layout.Attributes
{
  using Dalronia.Xml;
  using Dalronia.Xml.Attributes;

  /// <summary>
  /// Reads the coordinates of a VML path (PathDataAttribute.Parse): a number, with optional sign,
  /// fraction and exponent, after white space.
  /// </summary>
  internal static class PathValueReader
  {
    /// <summary>
    /// The number at position as a unitless length, position moved past it; null, position
    /// unchanged, when no number starts there.
    /// </summary>
    public static Dalronia.Xml.Attributes.LengthAttribute ReadCoordinate(ParseContext context, ref int position)
    {
      int start = position;
      double value;
      if (!context.TryReadDouble(ref position, out value))
      {
        position = start;
        return null;
      }
      return new Dalronia.Xml.Attributes.NumberAttribute(value);
    }
  }
}
