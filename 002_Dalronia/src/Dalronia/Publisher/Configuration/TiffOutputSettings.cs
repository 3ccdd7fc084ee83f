/*
 * Keeps the TIFF compression setting as one configurable choice that is stored as a string name,
 * and converts between that name and the GDI+ EncoderValue. Reads go through
 * compressionOption.GetValue(this) and then ParseCompression. Writes go through ToCompressionName
 * and then SetValue, so only the five supported values can round-trip. Both Properties and
 * PropertyList return the same one-element array.
 */
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Xml.Serialization;

namespace Dalronia.Publisher.Configuration
{
  internal class TiffOutputSettings : ConfigurableBase
  {
    public TiffOutputSettings(): base("tiff-output") {}
    public TiffOutputSettings(ConfigurableBase parent): 
      base("tiff-output", parent) {}

    /// <summary>
    /// One static option is shared by all instances, and each access passes the owning instance.
    /// Its default and every choice are built with ToCompressionName, so any stored choice parses
    /// back.
    /// </summary>
    private static readonly ConfigurableBase.ChoiceOption compressionOption = new ConfigurableBase.ChoiceOption(
      "compression",
      0,
      ToCompressionName(EncoderValue.CompressionNone)
    )
    {
      DisplayName = "Compression",
      Description = "Compression",
      Category = "TIFF output options",
      Choices = new String [ ]
      {
        ToCompressionName(EncoderValue.CompressionNone),
        ToCompressionName(EncoderValue.CompressionLZW),
        ToCompressionName(EncoderValue.CompressionRle),
        ToCompressionName(EncoderValue.CompressionCCITT3),
        ToCompressionName(EncoderValue.CompressionCCITT4)
      }
    };

    public EncoderValue Compression
    {
      get
      {
        return ParseCompression(compressionOption.GetValue(this));
      }
      set
      {
        compressionOption.SetValue(this, ToCompressionName(value));
      }
    }

    /// <summary>
    /// Static fields initialize in textual order, so compressionOption is already set here. If this
    /// line moved above it, the array would hold null.
    /// </summary>
    private static readonly ConfigurableProperty [ ] properties = new ConfigurableProperty [ ] { compressionOption };

    public static String ToCompressionName(EncoderValue value)
    {
      switch (value)
      {
        case EncoderValue.CompressionNone: return "None";
        case EncoderValue.CompressionLZW: return "LZW";
        case EncoderValue.CompressionRle: return "Rle";
        case EncoderValue.CompressionCCITT3: return "CCITT3";
        case EncoderValue.CompressionCCITT4: return "CCITT4";
        // Any other EncoderValue, such as a colour-depth value, is rejected here rather than
        // stored.
        default: throw new ArgumentOutOfRangeException("compression");
      }
    }

    public static EncoderValue ParseCompression(String name)
    {
      if (name == "None") return EncoderValue.CompressionNone;
      if (name == "LZW") return EncoderValue.CompressionLZW;
      if (name == "Rle") return EncoderValue.CompressionRle;
      if (name == "CCITT3") return EncoderValue.CompressionCCITT3;
      if (name == "CCITT4") return EncoderValue.CompressionCCITT4;

      // Matching is exact and case-sensitive, so "lzw", an empty string or null all end here.
      throw new ArgumentOutOfRangeException("");
    }

    protected override ConfigurableProperty [ ] Properties
    {
      get
      {
        return properties;
      }
    }

    protected override ConfigurableProperty [ ] PropertyList
    {
      get
      {
        return properties;
      }
    }
  }
}
