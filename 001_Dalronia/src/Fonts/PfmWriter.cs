/*
 * Writes a fixed-layout binary metrics file from an AfmMetrics object: a header block of fixed and
 * derived fields, three NUL-terminated names, then a width table. The constructor that takes an
 * AFM stream may read a menu name from it. If it does not, WriteTo falls back to the full name and
 * then to the PostScript name, and it computes the header offsets from the lengths of those names.
 * Save writes either to a new file or to a stream the caller supplies.
 */
using System;
using System.IO;

namespace Dalronia.Fonts
{

  internal class PfmWriter
  {
    private AfmMetrics metrics;
    /// <summary>
    /// Empty means no menu name was read. WriteTo fills the field in on first use, so later saves
    /// reuse that choice.
    /// </summary>
    private string menuName = "";

    public PfmWriter( AfmMetrics fontMetrics )
    {
      metrics = fontMetrics;
    }	

    public PfmWriter( AfmMetrics fontMetrics, Stream afmStream )
    {
      metrics = fontMetrics;
      Dalronia.Core.AfmReader reader = new Dalronia.Core.AfmReader( afmStream );
      // When the key is found, the next token read is taken as the menu name.
      if( reader.FindKey( "MSMenuName" ) )
      {
        object value = new object();
        reader.NextToken( ref value );
        // A non-string token leaves menuName empty, so WriteTo falls back to the other names.
        menuName = (value as string) ?? "";
      }
    }

    private void WriteTo( Stream stream )
    {
      string fontScript="PostScript", postScriptName = metrics.FontName;

      if (menuName == "")
        menuName = metrics.FullName;
      if (menuName == "")
        menuName = postScriptName;

      // The offsets grow with the name lengths plus their NUL bytes. Example: a 3-character menu
      // name and a 5-character PostScript name give metricsOffset 16+194+4 = 214, headerOffset
      // 214+6 = 220 and fileSize 220+448 = 668.
      int metricsOffset = 0x10 + 194 + menuName.Length + 1;
      int headerOffset = metricsOffset + postScriptName.Length + 1;
      int fileSize = headerOffset + 0x01c0;
      string copyright = metrics.Notice;
      // The notice is cut to 59 characters and padded with zeros to 60 bytes below, so the field
      // always ends with at least one zero byte.
      if (copyright.Length > 0x3b)
        copyright = copyright.Substring(0, 0x3b);
      int fontAscent = (int)metrics.Ascent;
      // An ascent of 0 falls back to index 3 of FontBBox.
      if (fontAscent == 0)
        fontAscent = (int)metrics.FontBBox[3];
      // Descent is derived from ascent minus the metrics' descent minus 1000, clamped at zero.
      int fontDescent = Math.Max(0, (int)(fontAscent - metrics.Descent - 1000.0));
      // Any weight name that contains "bold" in any case, such as "SemiBold", gives 700; every
      // other name gives 400.
      int weight = metrics.Weight.ToLower().IndexOf("bold") == -1 ? 400 : 700;
      int italic = 0;
      int capHeight = 0x41;
      // Despite their names, xMin, yMin, xMax and yMax hold the cap height, x-height, ascent and
      // descent, and they are written in that order below.
      int xMin = (int)metrics.CapHeight;
      int yMin = (int)metrics.XHeight;
      int xMax = fontAscent;
      int yMax = (int)metrics.Descent;
      bool isFixedPitch = false;
      
      StreamWriter.WriteUInt16( stream, 0x100, true );
      StreamWriter.WriteUInt32( stream, (uint) fileSize, true );
      // Each character is written as one byte, the low 8 bits of its UTF-16 code; the names below
      // are written the same way.
      for (int j = 0; j < copyright.Length; j++)
      {
        stream.WriteByte((byte) copyright[j]);
      }
      for (int k = copyright.Length; k < 60; k++)
      {
        stream.WriteByte(0);
      }
      StreamWriter.WriteUInt16( stream, 0x81, true );
      StreamWriter.WriteUInt16( stream, 10, true );
      StreamWriter.WriteUInt16( stream, 300, true );
      StreamWriter.WriteUInt16( stream, 300, true );
      StreamWriter.WriteInt16( stream, fontAscent, true );
      StreamWriter.WriteUInt16( stream, (uint) fontDescent, true );
      StreamWriter.WriteUInt16( stream, 196, true );
      // The italic flag byte comes from metrics.IsItalic, while the italic variable written later
      // is always 0.
      if (metrics.IsItalic)
        stream.WriteByte( 1 );
      else
        stream.WriteByte( 0 );
      for (int m = 0; m < 2; m++)
      {
        stream.WriteByte( 0 );
      }
      StreamWriter.WriteUInt16( stream, (uint) weight, true );
      stream.WriteByte((byte) italic);
      StreamWriter.WriteUInt16( stream, 0, true );
      StreamWriter.WriteUInt16( stream, 1000, true );
      stream.WriteByte((byte) capHeight);
      StreamWriter.WriteUInt16( stream, 500, true );
      StreamWriter.WriteUInt16( stream, 1000, true );
      stream.WriteByte( 0x20 );
      stream.WriteByte( 0xff );
      for (int n = 0; n < 4; n++)
      {
        stream.WriteByte( 0 );
      }
      StreamWriter.WriteUInt32( stream, 0xc7, true );
      StreamWriter.WriteUInt32( stream, 210, true );
      for (int i = 0; i < 8; i++)
      {
        stream.WriteByte( 0 );
      }
      StreamWriter.WriteUInt16( stream, 30, true );
      StreamWriter.WriteUInt32( stream, 0x93, true );
      StreamWriter.WriteUInt32( stream, (uint) headerOffset, true );
      for (int i = 0; i < 12; i++)
      {
        stream.WriteByte( 0 );
      }
      StreamWriter.WriteUInt32( stream, (uint) metricsOffset, true );
      for (int i = 0; i < 4; i++)
      {
        stream.WriteByte( 0 );
      }
      StreamWriter.WriteUInt16( stream, 0x34, true );
      StreamWriter.WriteUInt16( stream, 240, true );
      StreamWriter.WriteUInt16( stream, 0, true );
      StreamWriter.WriteUInt16( stream, 1000, true );
      StreamWriter.WriteUInt16( stream, 3, true );
      StreamWriter.WriteUInt16( stream, 1000, true );
      StreamWriter.WriteUInt16( stream, 1000, true );
      StreamWriter.WriteUInt16( stream, (uint) xMin, true );
      StreamWriter.WriteUInt16( stream, (uint) yMin, true );
      StreamWriter.WriteUInt16( stream, (uint) xMax, true );
      StreamWriter.WriteUInt16( stream, (uint) yMax, true );
      StreamWriter.WriteUInt16( stream, 0, true );
      StreamWriter.WriteInt16( stream, -500, true );
      StreamWriter.WriteUInt16( stream, 250, true );
      StreamWriter.WriteUInt16( stream, 500, true );
      StreamWriter.WriteUInt16( stream, 500, true );
      if (isFixedPitch)
      {
        for (int i = 0; i < 12; i++)
        {
          stream.WriteByte( 0 );
        }
      }
      else
      {
        StreamWriter.WriteUInt16( stream, 100, true );
        StreamWriter.WriteUInt16( stream, 50, true );
        StreamWriter.WriteUInt16( stream, 50, true );
        StreamWriter.WriteUInt16( stream, 100, true );
        StreamWriter.WriteUInt16( stream, 25, true );
        StreamWriter.WriteUInt16( stream, 25, true );
      }
      StreamWriter.WriteUInt16( stream, 0x195, true );
      StreamWriter.WriteUInt16( stream, 50, true );
      for (int i = 0; i < 4; i++)
      {
        stream.WriteByte( 0 );
      }
      // The three strings follow in order, each ended by a zero byte.
      for (int i = 0; i < fontScript.Length; i++)
      {
        stream.WriteByte( (byte) fontScript[i] );
      }
      stream.WriteByte( 0 );
      for (int i = 0; i < menuName.Length; i++)
      {
        stream.WriteByte( (byte) menuName[i] );
      }
      stream.WriteByte( 0 );
      for (int i = 0; i < postScriptName.Length; i++)
      {
        stream.WriteByte( (byte) postScriptName[i] );
      }
      stream.WriteByte( 0 );
      // Writes 224 widths, for codes 32 through 255, so CharWidths needs at least 256 entries; a
      // zero width is written as 500.
      for (int code = 0x20; code < 0x100; code++)
      {
        int width = (metrics.CharWidths[code] == 0) ? 500 : metrics.CharWidths[code];
        StreamWriter.WriteUInt16( stream, (uint) width, true );
      }
      stream.Flush();
    }

    public void Save( string path )
    {
      // FileMode.Create replaces any existing file.
      FileStream fileStream = new FileStream( path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read );
      WriteTo( fileStream );
      fileStream.Close();
    }

    /// <summary>
    /// Writes from the stream's current position and leaves the stream open for the caller.
    /// </summary>
    public void Save( Stream stream )
    {
      WriteTo( stream );
    }

  }
}
