/*
 * Reads and writes the 36-byte horizontal or vertical metrics header through one base class, since
 * both share the same layout. The base constructor loads every field from fixed offsets, and Save
 * writes them back in order. The two derived classes only expose the shared fields under
 * horizontal or vertical names. The horizontal class adds setters, which together with its
 * parameterless constructor let a header be built in memory before saving. On the vertical class,
 * SetNumberOfMetrics is the only way to change the metric count.
 */
using System;
using System.IO;

namespace Dalronia.Fonts {
  internal abstract class MetricsHeaderBase : IFontWriter {
    protected double version;
    protected int metricDataFormat, numberOfMetrics;
    /// <summary>
    /// These horizontal names serve both directions. The vertical class exposes advanceMax, the two
    /// bearing fields and xMaxExtent as the maximum advance height, the top and bottom bearings and
    /// the y extent.
    /// </summary>
    protected int ascent, descent, lineGap, advanceMax, minLeftSideBearing, minRightSideBearing, xMaxExtent, caretSlopeRise, caretSlopeRun, caretOffset;

    public MetricsHeaderBase(Stream source) {
      byte[] table = new byte[36];
      // Offsets 24 to 31 of the buffer are not read into any field.
      source.Read(table, 0, 36);
      version = BigEndianReader.ReadFixed(table);
      ascent = BigEndianReader.ReadInt16(table, 4);
      descent = BigEndianReader.ReadInt16(table, 6);
      lineGap = BigEndianReader.ReadInt16(table, 8);
      advanceMax = (int)BigEndianReader.ReadUInt16(table, 10);
      minLeftSideBearing = BigEndianReader.ReadInt16(table, 12);
      minRightSideBearing = BigEndianReader.ReadInt16(table, 14);
      xMaxExtent = BigEndianReader.ReadInt16(table, 16);
      caretSlopeRise = BigEndianReader.ReadInt16(table, 18);
      caretSlopeRun = BigEndianReader.ReadInt16(table, 20);
      caretOffset = BigEndianReader.ReadInt16(table, 22);
      metricDataFormat = BigEndianReader.ReadInt16(table, 32);
      numberOfMetrics = (int)BigEndianReader.ReadUInt16(table, 34);
    }

    /// <summary>
    /// Leaves every field at zero, so Save on an unset header writes version 0 and zero metrics.
    /// </summary>
    public MetricsHeaderBase() {
    }

    public void SetNumberOfMetrics(int value) {
      numberOfMetrics = value;
    }

    public void Save(System.IO.Stream stream, IFontStamp font) {

      BigEndianWriter.WriteFixed(stream, version);
      BigEndianWriter.WriteInt16(stream, ascent);
      BigEndianWriter.WriteInt16(stream, descent);
      BigEndianWriter.WriteInt16(stream, lineGap);
      BigEndianWriter.WriteUInt16(stream, (uint)advanceMax);
      BigEndianWriter.WriteInt16(stream, minLeftSideBearing);
      BigEndianWriter.WriteInt16(stream, minRightSideBearing);
      BigEndianWriter.WriteInt16(stream, xMaxExtent);
      BigEndianWriter.WriteInt16(stream, caretSlopeRise);
      BigEndianWriter.WriteInt16(stream, caretSlopeRun);
      BigEndianWriter.WriteInt16(stream, caretOffset);
      // Ten zero bytes after the caret offset at 22 put the metric count at offset 34, as on read,
      // so the output is 36 bytes.
      byte[] reserved = new byte[10];
      stream.Write(reserved, 0, 10);
      BigEndianWriter.WriteUInt16(stream, (uint)numberOfMetrics);
    }
    public double Version { get { return version; } }
  }

  internal class HorizontalMetricsHeader : MetricsHeaderBase {
    #region Fields and properties
    /// <summary>
    /// Hides the base read-only Version to add a setter that writes the same protected field.
    /// </summary>
    [CffMember] public new double Version { set { version = value; } get { return base.Version; } }
    [CffMember] public int Ascent { set { ascent = value; } get { return ascent; } }
    [CffMember] public int Descent { set { descent = value; } get { return descent; } }
    [CffMember] public int LineGap { set { lineGap = value; } get { return lineGap; } }
    [CffMember] public int AdvanceWidthMax { set { advanceMax = value; } get { return advanceMax; } }
    [CffMember] public int MinLeftSideBearing { set { minLeftSideBearing = value; } get { return minLeftSideBearing; } }
    [CffMember] public int MinRightSideBearing { set { minRightSideBearing = value; } get { return minRightSideBearing; } }
    [CffMember] public int XMaxExtent { set { xMaxExtent = value; } get { return xMaxExtent; } }
    [CffMember] public int CaretSlopeRise { set { caretSlopeRise = value; } get { return caretSlopeRise; } }
    [CffMember] public int CaretSlopeRun { set { caretSlopeRun = value; } get { return caretSlopeRun; } }
    [CffMember] public int CaretOffset { set { caretOffset = value; } get { return caretOffset; } }
    [CffMember] public int MetricDataFormat { set { metricDataFormat = value; } get { return metricDataFormat; } }
    [CffMember] public int NumberOfMetrics { set { numberOfMetrics = value; } get { return numberOfMetrics; } }
    #endregion

    #region Constructors

    public HorizontalMetricsHeader(Stream source)
      : base(source) {
    }

    public HorizontalMetricsHeader(): base() {
    }
    #endregion

  }

  internal class VerticalMetricsHeader : MetricsHeaderBase {
    #region Fields and properties
    /// <summary>
    /// Unlike the horizontal class, these properties are read-only, so their values come only from
    /// the source stream.
    /// </summary>
    [CffMember] public new double Version { get { return base.Version; } }
    [CffMember] public int Ascent { get { return ascent; } }
    [CffMember] public int Descent { get { return descent; } }
    [CffMember] public int LineGap { get { return lineGap; } }
    [CffMember] public int AdvanceHeightMax { get { return advanceMax; } }
    [CffMember] public int MinTopSideBearing { get { return minLeftSideBearing; } }
    [CffMember] public int MinBottomSideBearing { get { return minRightSideBearing; } }
    [CffMember] public int YMaxExtent { get { return xMaxExtent; } }
    [CffMember] public int CaretSlopeRise { get { return caretSlopeRise; } }
    [CffMember] public int CaretSlopeRun { get { return caretSlopeRun; } }
    [CffMember] public int CaretOffset { get { return caretOffset; } }
    [CffMember] public int MetricDataFormat { get { return metricDataFormat; } }
    [CffMember] public int NumberOfMetrics { get { return numberOfMetrics; } }
    #endregion

    #region Constructors
    public VerticalMetricsHeader(Stream source) : 
      base(source) {
    }
    #endregion
  }
}
