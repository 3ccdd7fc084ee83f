/*
 * Holds a ten-byte font classification and exposes each byte as a typed property. Every property
 * reads or writes one fixed index, 0 through 9, by casting between the byte and its enum, so the
 * array is the only state. Value hands out that same array rather than a copy, so changes made
 * through it and through the properties are shared.
 */
namespace Dalronia.Fonts
{
  internal class Panose
  {
    /// <summary>
    /// Defaults to ten zero bytes, so a new instance reads Any for every property.
    /// </summary>
    private byte[] values = new byte[10];
    
    public Panose()
    {
    }
    
    /// <summary>
    /// Keeps the caller's array itself. With an array shorter than ten, the properties past its end
    /// throw IndexOutOfRangeException, and with a null array every property throws.
    /// </summary>
    public Panose(byte[] value)
    {
      values = value;
    }
    
    public byte[] Value
    {
      get       
      {
        return values;
      }
    }

    /// <summary>
    /// The cast does not check range: a stored byte with no matching member, such as 9 here, comes
    /// back as an unnamed enum value.
    /// </summary>
    public PanoseFamily FamilyType
    {
      get { return (PanoseFamily)values[0]; }
      // The setter stores the member's number as a byte; every member in these enums is under 256,
      // so none is cut.
      set { values[0] = (byte)value; }
    }
    
    /// <summary>
    /// Members are numbered from 0 in declaration order, so Any is 0 and NoFit is 1 in this enum
    /// and in every enum below.
    /// </summary>
    public enum PanoseFamily
    {
      Any,
      NoFit,
      TextAndDisplay,
      Script,
      Decorative,
      Pictorial
    }
    
    public PanoseSerifStyle SerifStyle
    {
      get { return (PanoseSerifStyle)values[1]; }
      set { values[1] = (byte)value; }
    }
    
    public enum PanoseSerifStyle
    {
      Any,
      NoFit,
      Cove,
      ObtuseCove,
      SquareCove,
      ObtuseSquareCove,
      Square,
      Thin,
      Oval,
      Exaggerated,
      Triangle,
      NormalSans,
      ObtuseSans,
      PerpendicularSans,
      Flared,
      Rounded
    }
    
    public PanoseWeight Weight
    {
      get { return (PanoseWeight)values[2]; }
      set { values[2] = (byte)value; }
    }
    
    /// <summary>
    /// Worked example: a stored 8 at index 2 reads as Bold, and setting Light stores 3.
    /// </summary>
    public enum PanoseWeight
    {
      Any,
      NoFit,
      VeryLight,
      Light,
      Thin,
      Book,
      Medium,
      Demi,
      Bold,
      Heavy,
      Black,
      ExtraBlack
    }
    
    public PanoseProportion Proportion
    {
      get { return (PanoseProportion)values[3]; }
      set { values[3] = (byte)value; }
    }
    
    public enum PanoseProportion
    {
      Any,
      NoFit,
      OldStyle,
      Modern,
      EvenWidth,
      Extended,
      Condensed,
      VeryExtended,
      VeryCondensed,
      Monospaced
    }
    
    public PanoseContrast Contrast
    {
      get { return (PanoseContrast)values[4]; }
      set { values[4] = (byte)value; }
    }
    
    public enum PanoseContrast
    {
      Any,
      NoFit,
      None,
      VeryLow,
      Low,
      MediumLow,
      Medium,
      MediumHigh,
      High,
      VeryHigh
    }

    public PanoseStrokeVariation StrokeVariation
    {
      get { return (PanoseStrokeVariation)values[5]; }
      set { values[5] = (byte)value; }
    }
    
    public enum PanoseStrokeVariation
    {
      Any,
      NoFit,
      NoVariation,
      GradualDiagonal,
      GradualTransitional,
      GradualVertical,
      GradualHorizontal,
      RapidVertical,
      RapidHorizontal,
      InstantVertical,
      InstantHorizontal
    }
    
    public PanoseArmStyle ArmStyle
    {
      get { return (PanoseArmStyle)values[6]; }
      set { values[6] = (byte)value; }
    }
    
    public enum PanoseArmStyle
    {
      Any,
      NoFit,
      StraightHorizontal,
      StraightWedge,
      StraightVertical,
      StraightSingleSerif,
      StraightDoubleSerif,
      NonStraightHorizontal,
      NonStraightWedge,
      NonStraightVertical,
      NonStraightSingleSerif,
      NonStraightDoubleSerif
    }
    
    public PanoseLetterform Letterform
    {
      get { return (PanoseLetterform)values[7]; }
      set { values[7] = (byte)value; }
    }
    
    public enum PanoseLetterform
    {
      Any,
      NoFit,
      NormalContact,
      NormalWeighted,
      NormalBoxed,
      NormalFlattened,
      NormalRounded,
      NormalOffCenter,
      NormalSquare,
      ObliqueContact,
      ObliqueWeighted,
      ObliqueBoxed,
      ObliqueFlattened,
      ObliqueRounded,
      ObliqueOffCenter,
      ObliqueSquare
    }

    public PanoseMidline Midline
    {
      get { return (PanoseMidline)values[8]; }
      set { values[8] = (byte)value; }
    }
    
    public enum PanoseMidline
    {
      Any,
      NoFit,
      StandardTrimmed,
      StandardPointed,
      StandardSerifed,
      HighTrimmed,
      HighPointed,
      HighSerifed,
      ConstantTrimmed,
      ConstantPointed,
      ConstantSerifed,
      LowTrimmed,
      LowPointed,
      LowSerifed
    }
    
    /// <summary>
    /// XHeight uses the last slot, index 9, so this property is the one that needs the full
    /// ten-byte array.
    /// </summary>
    public PanoseXHeight XHeight
    {
      get { return (PanoseXHeight)values[9]; }
      set { values[9] = (byte)value; }
    }
    
    public enum PanoseXHeight
    {
      Any,
      NoFit,
      Constant,
      Small,
      Standard,
      Large,
      Tall,
      Extended
    }
  }
}
