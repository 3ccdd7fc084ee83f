/*
 * Plays back a Windows Metafile (WMF) stream onto a GraphicsContext. Parse reads the optional
 * placeable header and the standard header, then walks the record list, looking up each record
 * type in a dictionary of handler methods filled by the constructor. Every handler reads its
 * parameters from the shared Reader, and the loop then skips to the record end stored in
 * recordEnd, so a handler may read all, part or none of its record. Create records add entries to
 * an object table that select, delete and fill records later address by index. State records such
 * as text color are kept in fields for the drawing records that follow.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing;
using RecordList = Dalronia.Drawing.Commands.FixedSizeList;
using ObjectRegion = Dalronia.Drawing.Commands.PolyPolygonRecord;
using Dalronia.Publisher.Rendering;
using Dalronia.Text;


namespace Dalronia.Drawing.Commands
{
    using DrawingHelpers = Dalronia.Drawing.Metafiles.Utils.DrawingHelpers;
    using PointD = Dalronia.PointD;
    using BoundingBox = Dalronia.BoundingBox;
    /// <summary>
    /// An instance keeps per-parse state in fields such as the object table, record bounds, text
    /// color and modes, and it does not reset them between calls. UnitsPerInch and the mode fields
    /// therefore carry over from one Parse to the next on the same instance, while the object table
    /// is rebuilt each time.
    /// </summary>
    public class WmfParser
    {
        /// <summary>
        /// Metafile units per inch
        /// </summary>
        public int UnitsPerInch = 1440;
        /// <summary>
        /// Record type numbers used as keys in handlers. Each value must be distinct, because
        /// Dictionary.Add in RegisterHandlers throws ArgumentException on a duplicate key and the
        /// constructor would then fail.
        /// </summary>
        private static int AnimatePaletteRecord = 1078;
        private static int ArcRecord = 2071;
        private static int BitBltRecord = 2338;
        private static int ChordRecord = 2096;
        private static int CreateBrushIndirectRecord = 764;
        private static int CreateFontIndirectRecord = 763;
        private static int CreatePaletteRecord = 247;
        private static int CreatePatternBrushRecord = 505;
        private static int CreatePenIndirectRecord = 762;
        private static int SetLayoutRecord = 329;
        private static int CreateRegionRecord = 1791;
        private static int DeleteObjectRecord = 496;
        private static int DibBitBltRecord = 2368;
        private static int DibCreatePatternBrushRecord = 322;
        private static int DibStretchBltRecord = 2881;
        private static int EllipseRecord = 1048;
        private static int EscapeRecord = 1574;
        private static int ExcludeClipRectRecord = 1045;
        private static int ExtFloodFillRecord = 1352;
        private static int ExtTextOutRecord = 2610;
        private static int FillRegionRecord = 552;
        private static int FloodFillRecord = 1049;
        private static int FrameRegionRecord = 1065;
        private static int IntersectClipRectRecord = 1046;
        private static int InvertRegionRecord = 298;
        private static int LineToRecord = 531;
        private static int MoveToRecord = 532;
        private static int OffsetClipRgnRecord = 544;
        private static int OffsetViewportOrgRecord = 529;
        private static int OffsetWindowOrgRecord = 527;
        private static int PaintRegionRecord = 299;
        private static int PatBltRecord = 1565;
        private static int PieRecord = 2074;
        private static int PolygonRecord = 804;
        private static int PolylineRecord = 805;
        private static int PolyPolygonRecord = 1336;
        private static int RealizePaletteRecord = 53;
        private static int RectangleRecord = 1051;
        private static int ResizePaletteRecord = 313;
        private static int RestoreDCRecord = 295;
        private static int RoundRectRecord = 1564;
        private static int SaveDCRecord = 30;
        private static int ScaleViewportExtRecord = 1042;
        private static int ScaleWindowExtRecord = 1040;
        private static int SelectClipRegionRecord = 300;
        private static int SelectObjectRecord = 301;
        private static int SelectPaletteRecord = 564;
        private static int SetBkColorRecord = 513;
        private static int SetBkModeRecord = 258;
        private static int SetDibToDevRecord = 3379;
        private static int SetMapModeRecord = 259;
        private static int SetMapperFlagsRecord = 561;
        private static int SetPalEntriesRecord = 55;
        private static int SetPixelRecord = 1055;
        private static int SetPolyFillModeRecord = 262;
        private static int SetRop2Record = 260;
        private static int SetStretchBltModeRecord = 263;
        private static int SetTextAlignRecord = 302;
        private static int SetTextCharExtraRecord = 264;
        private static int SetTextColorRecord = 521;
        private static int SetTextJustificationRecord = 522;
        private static int SetViewportExtRecord = 526;
        private static int SetViewportOrgRecord = 525;
        private static int SetWindowExtRecord = 524;
        private static int SetWindowOrgRecord = 523;
        private static int StretchBltRecord = 2851;
        private static int StretchDibRecord = 3907;
        private static int TextOutRecord = 1313;
        /// <summary>
        /// Placeable metafile key
        /// </summary>
        private static uint PlaceableKey = 2596720087;
        /// <summary>
        /// Initial values for the text, fill, raster and stretch mode fields below. TextAlignTop
        /// and TextAlignLeft are both zero, so their OR in textAlign starts at zero.
        /// </summary>
        private static int TextAlignTop = 0;
        private static int TextAlignLeft = 0;
        private static int PolyFillAlternate = 1;
        private static int Rop2CopyPen = 13;
        private static int DefaultStretchMode = 2;

        /// <summary>
        /// Maps a record type to the method that reads it and is filled once by the constructor.
        /// Record types missing here are still passed over by Parse, which moves past their bytes
        /// without calling anything.
        /// </summary>
        private Dictionary<int, RecordHandler> handlers = new Dictionary<int, RecordHandler>();

        /// <summary>
        /// Target of all drawing. Parse assigns it before reading the header because
        /// ReadPlaceableHeader writes Canvas.Bounds.
        /// </summary>
        private Dalronia.Publisher.Rendering.GraphicsContext canvas;
        public Dalronia.Publisher.Rendering.GraphicsContext Canvas
        {
            get { return canvas; }
            set { canvas = value; }
        }

        /// <summary>
        /// Text format used by OnTextOut for layout and for the baseline shift. Parse never assigns
        /// it, so it must be set before parsing a metafile with text records, or reading Font.Size
        /// throws NullReferenceException.
        /// </summary>
        private Dalronia.Text.TextFormat font;
        public Dalronia.Text.TextFormat Font
        {
            get { return font; }
            set { font = value; }
        }

        /// <summary>
        /// Shared by Parse and every handler. All reads advance the same stream position, which is
        /// how handlers and the loop agree on record boundaries. It is replaced on each Parse.
        /// </summary>
        private System.IO.BinaryReader reader;
        public System.IO.BinaryReader Reader
        {
            get { return reader; }
            set { reader = value; }
        }

        /// <summary>
        /// Length of the current record in 16-bit words, counting its 4-byte size field and 2-byte
        /// type field. OnCreateFontIndirect and OnExtTextOut derive the length of their variable
        /// fields from it.
        /// </summary>
        private int recordSize;

        /// <summary>
        /// Absolute stream position of the byte after the current record. Handlers that consume
        /// trailing data read up to it, and Parse skips to it after each handler returns.
        /// </summary>
        private int recordEnd;

        /// <summary>
        /// Object table sized from the header's object count. Create records add to it, and select,
        /// delete and fill-region records index into it.
        /// </summary>
        private RecordList objects;

        /// <summary>
        /// Raw 32-bit value from the last SetTextColor record, zero until one is seen. OnTextOut
        /// turns it into a fill color.
        /// </summary>
        private int textColor;

        private int textCharExtra;
        private int textAlign = TextAlignTop | TextAlignLeft;
        private int polyFillMode = PolyFillAlternate;
        private int rop2 = Rop2CopyPen;
        private int stretchBltMode = DefaultStretchMode;

        /// <summary>
        /// Handlers take no arguments. They read parameters from Reader and use recordSize and
        /// recordEnd, which Parse sets just before the call.
        /// </summary>
        protected delegate void RecordHandler();
      
        public WmfParser()
        {
            // The handler table is built once per instance, so repeated Parse calls reuse it.
            RegisterHandlers();
        }

        private void RegisterHandlers()
        {
            handlers.Add(AnimatePaletteRecord, OnAnimatePalette);
            handlers.Add(ArcRecord, OnArc);
            handlers.Add(BitBltRecord, OnBitBlt);
            handlers.Add(ChordRecord, OnChord);
            handlers.Add(CreateBrushIndirectRecord, OnCreateBrushIndirect);
            handlers.Add(CreateFontIndirectRecord, OnCreateFontIndirect);
            handlers.Add(CreatePaletteRecord, OnCreatePalette);
            handlers.Add(CreatePatternBrushRecord, OnCreatePatternBrush);
            handlers.Add(CreatePenIndirectRecord, OnCreatePenIndirect);
            handlers.Add(SetLayoutRecord, OnSetLayout);
            handlers.Add(CreateRegionRecord, OnCreateRegion);
            handlers.Add(DeleteObjectRecord, OnDeleteObject);
            handlers.Add(DibBitBltRecord, OnDibBitBlt);
            handlers.Add(DibCreatePatternBrushRecord, OnDibCreatePatternBrush);
            handlers.Add(DibStretchBltRecord, OnDibStretchBlt);
            handlers.Add(EllipseRecord, OnEllipse);
            handlers.Add(EscapeRecord, OnEscape);
            handlers.Add(ExcludeClipRectRecord, OnExcludeClipRect);
            handlers.Add(ExtFloodFillRecord, OnExtFloodFill);
            handlers.Add(ExtTextOutRecord, OnExtTextOut);
            handlers.Add(FillRegionRecord, OnFillRegion);
            handlers.Add(FloodFillRecord, OnFloodFill);
            handlers.Add(FrameRegionRecord, OnFrameRegion);
            handlers.Add(IntersectClipRectRecord, OnIntersectClipRect);
            handlers.Add(InvertRegionRecord, OnInvertRegion);
            handlers.Add(LineToRecord, OnLineTo);
            handlers.Add(MoveToRecord, OnMoveTo);
            handlers.Add(OffsetClipRgnRecord, OnOffsetClipRgn);
            handlers.Add(OffsetViewportOrgRecord, OnOffsetViewportOrg);
            handlers.Add(OffsetWindowOrgRecord, OnOffsetWindowOrg);
            handlers.Add(PaintRegionRecord, OnPaintRegion);
            handlers.Add(PatBltRecord, OnPatBlt);
            handlers.Add(PieRecord, OnPie);
            handlers.Add(PolygonRecord, OnPolygon);
            handlers.Add(PolylineRecord, OnPolyline);
            handlers.Add(PolyPolygonRecord, OnPolyPolygon);
            handlers.Add(RealizePaletteRecord, OnRealizePalette);
            handlers.Add(RectangleRecord, OnRectangle);
            handlers.Add(ResizePaletteRecord, OnResizePalette);
            handlers.Add(RestoreDCRecord, OnRestoreDC);
            handlers.Add(RoundRectRecord, OnRoundRect);
            handlers.Add(SaveDCRecord, OnSaveDC);
            handlers.Add(ScaleViewportExtRecord, OnScaleViewportExt);
            handlers.Add(ScaleWindowExtRecord, OnScaleWindowExt);
            handlers.Add(SelectClipRegionRecord, OnSelectClipRegion);
            handlers.Add(SelectObjectRecord, OnSelectObject);
            handlers.Add(SelectPaletteRecord, OnSelectPalette);
            handlers.Add(SetBkColorRecord, OnSetBkColor);
            handlers.Add(SetBkModeRecord, OnSetBkMode);
            handlers.Add(SetDibToDevRecord, OnSetDibToDev);
            handlers.Add(SetMapModeRecord, OnSetMapMode);
            handlers.Add(SetMapperFlagsRecord, OnSetMapperFlags);
            handlers.Add(SetPalEntriesRecord, OnSetPalEntries);
            handlers.Add(SetPixelRecord, OnSetPixel);
            handlers.Add(SetPolyFillModeRecord, OnSetPolyFillMode);
            handlers.Add(SetRop2Record, OnSetRop2);
            handlers.Add(SetStretchBltModeRecord, OnSetStretchBltMode);
            handlers.Add(SetTextAlignRecord, OnSetTextAlign);
            handlers.Add(SetTextCharExtraRecord, OnSetTextCharExtra);
            handlers.Add(SetTextColorRecord, OnSetTextColor);
            handlers.Add(SetTextJustificationRecord, OnSetTextJustification);
            handlers.Add(SetViewportExtRecord, OnSetViewportExt);
            handlers.Add(SetViewportOrgRecord, OnSetViewportOrg);
            handlers.Add(SetWindowExtRecord, OnSetWindowExt);
            handlers.Add(SetWindowOrgRecord, OnSetWindowOrg);
            handlers.Add(StretchBltRecord, OnStretchBlt);
            handlers.Add(StretchDibRecord, OnStretchDib);
            handlers.Add(TextOutRecord, OnTextOut);
        }


        /// <summary>
        /// Metafile(.wmf) convert into graphics
        /// </summary>
        /// <param name="path">Metafile path</param>
        /// <param name="canvas">Graphics to convert</param>
        public void Parse(string path, Dalronia.Publisher.Rendering.GraphicsContext canvas)
        {
            // Opens the file read-only and hands the stream to the stream overload. That overload
            // closes the stream through Reader.Close once the terminating record is reached.
            Parse((Stream)(new FileStream(path, FileMode.Open, FileAccess.Read)), canvas);
        }


        /// <summary>
        /// Metafile(.wmf) convert into graphics
        /// </summary>
        /// <param name="stream">Convert stream</param>
        /// <param name="canvas">Graphics to convert</param>
        public void Parse(Stream stream, Dalronia.Publisher.Rendering.GraphicsContext canvas)
        {
            Reader = new BinaryReader(stream);
            Canvas = canvas;

            //1. Header
            int fileType, headerSize;
            // The first four bytes are either the placeable key or the standard header's type and
            // size fields. With the key, a placeable header comes first and the standard header's
            // type and size follow it.
            long key = Reader.ReadUInt32();
            if (key == PlaceableKey)
            {
                ReadPlaceableHeader();
                fileType = Reader.ReadUInt16();
                headerSize = Reader.ReadUInt16();
            }
            else
            {
                // BinaryReader reads little-endian, so the first 16-bit field lands in the low
                // half of key and the second in the high half.
                fileType = (int)(key & 0xFFFF);
                headerSize = (int)((key & 0xFFFF0000) >> 16);
            }

            // Discards the header fields Parse does not use. Only the object count is kept, and it
            // sizes the object table before any record is read.
            Reader.ReadUInt16();
            Reader.ReadUInt32();
            int objectCount = Reader.ReadUInt16();
            objects = new RecordList(objectCount);
            Reader.ReadUInt32();
            Reader.ReadUInt16();

            // Only file type 1 with header size 9 is accepted, and anything else throws before any
            // record is played. For a placeable file, Canvas.Bounds has already been set by this
            // point.
            if (fileType != 1 || headerSize != 9)
            {
                throw new System.Exception("WMF parse error");
            }

            // Each pass reads one record: a 32-bit size in words, then a 16-bit type, then the
            // parameters. A file that ends without a record of type 0 makes the next ReadUInt32
            // throw EndOfStreamException.
            while (true)
            {
                int recordType;
                long size = Reader.ReadUInt32();
                // Position is already past the 4-byte size field, so the end is position plus
                // size*2 bytes minus those 4. For size 5 read at offset 96, position is 100 and
                // end is 100+10-4 = 106. The type word brings the reader to 102, and two 16-bit
                // parameters bring it to 106.
                long end = Reader.BaseStream.Position + size * 2 - 4;
                // Three words is the smallest record, covering only the size and type fields. A
                // smaller size, or one whose end lies past the stream length, throws.
                if (size < 3 || end > Reader.BaseStream.Length)
                {
                    throw new System.Exception("WMF parse error");
                }
                recordSize = (int)size;
                recordEnd = (int)end;
                recordType = Reader.ReadUInt16();
                // Type 0 ends the record list, and the loop stops without skipping that record's
                // remaining bytes.
                if (recordType == 0)
                {
                    break;
                }
                // Types without a handler fall through to the skip below and are ignored.
                if (handlers.ContainsKey(recordType))
                {
                    handlers[recordType]();
                }
                // Skipping to recordEnd lets handlers read only the parameters they need. If a
                // handler has read past recordEnd, rest is negative and ReadBytes throws
                // ArgumentOutOfRangeException.
                int rest = (int)(recordEnd - Reader.BaseStream.Position);
                Reader.ReadBytes(rest);
            }
            // Closing the reader also closes the stream it wraps, including the FileStream opened
            // by the path overload.
            Reader.Close();
        }


        /// <summary>
        /// Converts both coordinates with the current UnitsPerInch, so the result depends on
        /// whether a placeable header has set it.
        /// </summary>
        private PointD ToPoints(int x, int y)
        {
            return new PointD(DrawingHelpers.ToPoints(x, UnitsPerInch), DrawingHelpers.ToPoints(y, UnitsPerInch));
        }


        /// <summary>
        /// Converts one metafile length with the current UnitsPerInch. Every coordinate and extent
        /// the handlers pass to Canvas goes through this method.
        /// </summary>
        public double ToPoints(int value)
        {
            return DrawingHelpers.ToPoints(value, UnitsPerInch);
        }


        /// <summary>
        /// Reads placeable header
        /// </summary>
        private void ReadPlaceableHeader()
        {
            // Discards the leading 16-bit field. The four signed values that follow give the
            // picture's bounding box in metafile units.
            Reader.ReadInt16();
            int left = Reader.ReadInt16();
            int top = Reader.ReadInt16();
            int right = Reader.ReadInt16();
            int bottom = Reader.ReadInt16();
            int unitsPerInch = Reader.ReadUInt16();   //Inch factor
            // Discards the remaining 32-bit and 16-bit fields, leaving the reader at the start of
            // the standard header. Counting the key, the placeable header takes 22 bytes.
            Reader.ReadUInt32();
            Reader.ReadUInt16();
            // UnitsPerInch is set before the corners are converted so that the bounds use this
            // file's units. The value stays in force for every record that follows.
            UnitsPerInch = unitsPerInch;
            PointD topLeft = ToPoints(left, top);
            PointD bottomRight = ToPoints(right, bottom);
            // The corners are passed as read, left and top first, and are not reordered.
            Canvas.Bounds = new BoundingBox(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnAnimatePalette()
        {
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnArc()
        {
            // Reads the eight 16-bit parameters and discards them, so nothing is drawn.
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnBitBlt()
        {
            // Reads a 32-bit value and seven 16-bit values, then consumes the rest of the record
            // up to recordEnd. This leaves the parse loop nothing to skip.
            Reader.ReadUInt32();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadBytes((int)(recordEnd - Reader.BaseStream.Position));
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnChord()
        {
            // Reads and discards eight 16-bit parameters, so nothing is drawn.
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Creates brush
        /// </summary>
        private void OnCreateBrushIndirect()
        {
            // Reads style, a 32-bit color and hatch in record order. The three values and this
            // parser are handed to a new SelectCommand added to the object table.
            int style = Reader.ReadUInt16();
            int color = Reader.ReadInt32();
            int hatch = Reader.ReadUInt16();
            this.objects.Add(new SelectCommand(style, color, hatch, this));
        }


        /// <summary>
        /// Creates font
        /// </summary>
        private void OnCreateFontIndirect()
        {
            // The fixed part is five 16-bit values and eight single bytes, nine words in all.
            int height = Reader.ReadInt16();
            int width = Reader.ReadInt16();
            int escapement = Reader.ReadInt16();
            int orientation = Reader.ReadInt16();
            int weight = Reader.ReadInt16();
            // Only a byte value of exactly 1 counts as true for italic, underline and strike-out.
            bool italic = Reader.ReadByte() == 1;
            bool underline = Reader.ReadByte() == 1;
            bool strikeOut = Reader.ReadByte() == 1;
            int charSet = Reader.ReadByte();
            int outPrecision = Reader.ReadByte();
            int clipPrecision = Reader.ReadByte();
            int quality = Reader.ReadByte();
            int pitchAndFamily = Reader.ReadByte();
            // The face name fills the rest of the record: recordSize minus 3 header words and 9
            // fixed words, times 2 bytes. For recordSize 28 this reads 32 bytes. A recordSize
            // below 12 gives a negative count, and ReadBytes throws.
            byte[] faceName = Reader.ReadBytes(2 * (recordSize - 12));
            // The face-name bytes are passed undecoded to DrawTextCommand, together with all fixed
            // fields and this parser.
            Selectable command = new DrawTextCommand(height, width, escapement, orientation, weight, italic, underline, strikeOut, charSet, outPrecision, clipPrecision, quality, pitchAndFamily, faceName, this);
            this.objects.Add(command);
        }


        /// <summary>
        /// Creates palette
        /// </summary>
        private void OnCreatePalette()
        {
            // Palette data is not read, but an entry is still added so that this record takes a
            // place in the object table like every other create record, and later object indexes
            // count it.
            objects.Add(new Selectable());
        }


        /// <summary>
        /// Creates pattern brush
        /// </summary>
        private void OnCreatePatternBrush()
        {
            // Same placeholder entry as for a palette. The pattern data is left for the parse loop
            // to skip.
            objects.Add(new Selectable());
        }


        /// <summary>
        /// Creates pen
        /// </summary>
        private void OnCreatePenIndirect()
        {
            // Reads style and width, discards the next 16-bit value, then reads the 32-bit color.
            // The three values go to a new PositionCommand in the object table.
            int style = Reader.ReadUInt16();
            int width = Reader.ReadInt16();
            Reader.ReadInt16();
            int color = Reader.ReadInt32();
            objects.Add(new PositionCommand(style, width, color, this));
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSetLayout()
        {
            // Reads and discards two 16-bit values.
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Creates region
        /// </summary>
        private void OnCreateRegion()
        {
            // ObjectRegion is the alias for the PolyPolygonRecord type, which inside this class
            // would otherwise resolve to the int field of that name. The region data itself is not
            // read here and is skipped by the loop.
            objects.Add(new ObjectRegion(this));
        }


        /// <summary>
        /// Delete pen, brush or font
        /// </summary>
        private void OnDeleteObject()
        {
            // The index comes straight from the record and is passed unchecked to RemoveAt.
            int index = Reader.ReadUInt16();
            objects.RemoveAt(index);
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnDibBitBlt()
        {
            // The fourth 16-bit value decides the layout. When it is zero, the record carries no
            // bitmap, and one extra 16-bit value follows and takes its place as height.
            bool noBitmap = false;
            Reader.ReadUInt32();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            int height = Reader.ReadInt16();
            if (height == 0)
            {
                height = Reader.ReadInt16();
                noBitmap = true;
            }
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            // Without a bitmap the handler returns at this point, and the parse loop skips
            // whatever remains. With a bitmap, the bitmap bytes are consumed here up to recordEnd.
            if (noBitmap)
            {
                return;
            }
            Reader.ReadBytes((int)(recordEnd - Reader.BaseStream.Position));
        }


        /// <summary>
        /// Creates DIB pattern brush
        /// </summary>
        private void OnDibCreatePatternBrush()
        {
            // Reads a 32-bit value and consumes the pattern bytes to recordEnd. A placeholder
            // object is then added so the table gains an entry for this brush.
            Reader.ReadInt32();
            Reader.ReadBytes((int)(recordEnd - Reader.BaseStream.Position));
            objects.Add(new Selectable());
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnDibStretchBlt()
        {
            // Reads a 32-bit value and eight 16-bit values, then consumes the bitmap bytes up to
            // recordEnd.
            Reader.ReadUInt32();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadBytes((int)(recordEnd - Reader.BaseStream.Position));
        }


        /// <summary>
        /// Draws ellipse
        /// </summary>
        private void OnEllipse()
        {
            // The parameters arrive as bottom, right, top, left, the reverse of a
            // left-top-right-bottom box.
            int bottom = Reader.ReadInt16();
            int right = Reader.ReadInt16();
            int top = Reader.ReadInt16();
            int left = Reader.ReadInt16();

            // Center and half-extents are computed in integer metafile units before conversion, so
            // odd spans truncate: left 100 and right 301 give center 200 and half-width 100.
            // Math.Abs keeps the half-extents non-negative when the corners are given swapped.
            this.Canvas.AddRectangle(ToPoints((right + left) / 2), ToPoints((bottom + top) / 2), ToPoints(Math.Abs(right - left) / 2), ToPoints(Math.Abs(bottom - top) / 2));
            // The shape is filled with the even-odd rule right after it is added.
            Canvas.FillEvenOdd();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnEscape()
        {
            // The escape data is consumed unread up to recordEnd.
            Reader.ReadBytes((int)(recordEnd - Reader.BaseStream.Position));
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnExcludeClipRect()
        {
            // Reads and discards four 16-bit values, leaving the clip unchanged.
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnExtFloodFill()
        {
            // Reads and discards a 16-bit value, a 32-bit value and two 16-bit values.
            Reader.ReadUInt16();
            Reader.ReadInt32();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnExtTextOut()
        {
            // words counts the parameter words left after the 3-word record header. It is reduced
            // as each part is read, so what remains gives the number of 16-bit entries at the end
            // of the record.
            int words = recordSize - 3;
            Reader.ReadInt16();
            Reader.ReadInt16();
            int length = Reader.ReadInt16();
            int options = Reader.ReadUInt16();
            // Four words cover the two coordinates, the length and the options.
            words -= 4;
            // When options has either bit of 6 set, four more 16-bit values follow before the
            // string.
            if ((options & 6) > 0)
            {
                Reader.ReadInt16();
                Reader.ReadInt16();
                Reader.ReadInt16();
                Reader.ReadInt16();
                words -= 4;
            }
            // The string is padded to an even byte count, so an odd length has one more byte to
            // skip.
            Reader.ReadBytes(length);
            if (length % 2 == 1)
            {
                Reader.ReadByte();
            }
            // (length + 1) / 2 is the padded string size in words, so length 3 uses 2 words. With
            // recordSize 12 and no extra rectangle, 9 - 4 - 2 leaves 3 entries.
            words -= (length + 1) / 2;
            int[] iIndexTableL = null;
            // The remaining words are read as 16-bit values, and nothing from this record is
            // drawn.
            if (words > 0)
            {
                iIndexTableL = new int[words];
                for (int i = 0; i < iIndexTableL.Length; i++)
                {
                    iIndexTableL[i]=Reader.ReadInt16();
                }
            }
        }


        /// <summary>
        /// Fills region with brush
        /// </summary>
        private void OnFillRegion()
        {
            // Reads the region index, then the brush index. The region entry must be an
            // ObjectRegion, because the as cast gives null otherwise and calling Play on null
            // throws NullReferenceException. The brush is passed as a SelectCommand, or as null
            // when the entry is another type.
            int regionIndex = Reader.ReadInt16();
            int brushIndex = Reader.ReadInt16();
            (objects[regionIndex] as ObjectRegion).Play(objects[brushIndex] as SelectCommand, this.Canvas);
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnFloodFill()
        {
            // Reads and discards a 32-bit value and two 16-bit values.
            Reader.ReadInt32();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnFrameRegion()
        {
        }


        /// <summary>
        /// Intersects clipping region with rectangle
        /// </summary>
        private void OnIntersectClipRect()
        {
            // The corners arrive in reverse order, bottom first. The four converted values go to
            // ClipPath.LineTo as right, bottom, left, top, and the resulting path is intersected
            // with the canvas clip.
            int bottom = Reader.ReadInt16();
            int right = Reader.ReadInt16();
            int top = Reader.ReadInt16();
            int left = Reader.ReadInt16();
            Dalronia.Drawing.Graphics.ClipPath<double> clip = new Dalronia.Drawing.Graphics.ClipPath<double>();
            clip.LineTo(ToPoints(right), ToPoints(bottom), ToPoints(left), ToPoints(top));
            this.Canvas.IntersectClip(clip);
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnInvertRegion()
        {
        }


        /// <summary>
        /// Draws line
        /// </summary>
        private void OnLineTo()
        {
            // y is read before x, as in every point record here. The converted point goes to
            // Canvas.MoveTo, and the path is stroked at once.
            int y = Reader.ReadInt16();
            int x = Reader.ReadInt16();
            this.Canvas.MoveTo(ToPoints(x), ToPoints(y));
            this.Canvas.StrokePath();
        }


        /// <summary>
        /// Moves current position
        /// </summary>
        private void OnMoveTo()
        {
            // y is read before x. The converted point is passed to Canvas.SetOrigin.
            int y = Reader.ReadInt16();
            int x = Reader.ReadInt16();
            this.Canvas.SetOrigin(ToPoints(x), ToPoints(y));
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnOffsetClipRgn()
        {
            // Reads and discards two 16-bit values.
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnOffsetViewportOrg()
        {
            // Reads and discards two 16-bit values.
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnOffsetWindowOrg()
        {
            // Reads and discards two 16-bit values.
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnPaintRegion()
        {
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnPatBlt()
        {
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnPie()
        {
            // Reads and discards eight 16-bit parameters, so nothing is drawn.
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Draws polygon
        /// </summary>
        private void OnPolygon()
        {
            // count is signed. A negative value makes the array allocation throw
            // OverflowException, and zero makes points[0] throw IndexOutOfRangeException below.
            int count = Reader.ReadInt16();
            PointD[] points = new PointD[count];
            for (int i = 0; i < count; i++)
            {
                // Each point is stored x then y. C# evaluates the arguments left to right, so the
                // first ReadInt16 is x.
                points[i] = new PointD(ToPoints(Reader.ReadInt16()), ToPoints(Reader.ReadInt16()));
            }
            // The first point starts the path and each later point extends it. The path is then
            // filled with the even-odd rule.
            Canvas.MoveTo(points[0]);
            for (int i = 1; i < count; i++)
            {
                Canvas.LineTo(points[i]);
            }
            Canvas.ResetToOrigin();
            Canvas.FillEvenOdd();
        }


        /// <summary>
        /// Draws polyline
        /// </summary>
        private void OnPolyline()
        {
            // Reads points the same way as the polygon record and behaves the same on a zero or
            // negative count.
            int count = Reader.ReadInt16();
            PointD[] points = new PointD[count];
            for (int i = 0; i < count; i++)
            {
                points[i] = new PointD(ToPoints(Reader.ReadInt16()), ToPoints(Reader.ReadInt16()));
            }
            Canvas.MoveTo(points[0]);
            for (int i = 1; i < count; i++)
            {
                Canvas.LineTo(points[i]);
            }
            // The path is stroked here, where the polygon record fills it.
            Canvas.StrokePath();
        }


        /// <summary>
        /// Draws polygons
        /// </summary>
        private void OnPolyPolygon()
        {
            // The counts are checked against recordEnd before any array is allocated. polygonCount
            // 16-bit counts must fit in what is left of the record, and a negative count fails the
            // same check.
            int polygonCount = Reader.ReadInt16();
            if (polygonCount < 0 || (long)polygonCount * 2 > recordEnd - Reader.BaseStream.Position)
            {
                throw new System.Exception("WMF parse error");
            }
            PointD[][] polygons = new PointD[polygonCount][];
            long pointCount = 0;
            for (int i = 0; i < polygons.Length; i++)
            {
                int count = Reader.ReadInt16();
                pointCount += count;
                // pointCount is the running total of points, each taking 4 bytes, and is compared
                // with the bytes still left. With 30 bytes left after polygonCount 2, a first
                // count of 3 leaves 28 bytes against 12 needed. A second count of 4 then leaves 26
                // bytes against 28 needed, and the check throws.
                if (count < 0 || pointCount * 4 > recordEnd - Reader.BaseStream.Position)
                {
                    throw new System.Exception("WMF parse error");
                }
                polygons[i] = new PointD[count];
            }

            // All counts come before all points, so the points are read in a second pass once
            // every array has been sized.
            for (int i = 0; i < polygons.Length; i++)
            {
                for (int j = 0; j < polygons[i].Length; j++)
                {
                    polygons[i][j] = new PointD(ToPoints(Reader.ReadInt16()), ToPoints(Reader.ReadInt16()));
                }
            }
            // Each polygon gets its own path and its own fill. A polygon with zero points makes
            // polygons[i][0] throw IndexOutOfRangeException.
            for (int i = 0; i < polygons.Length; i++)
            {
                Canvas.MoveTo(polygons[i][0]);
                for (int j = 1; j < polygons[i].Length; j++)
                {
                    Canvas.LineTo(polygons[i][j]);
                }
                Canvas.ResetToOrigin();
                Canvas.FillEvenOdd();
            }
        }
        

        /// <summary>
        /// Not supported
        /// </summary>
        private void OnRealizePalette()
        {
        }


        /// <summary>
        /// Draws rectangle
        /// </summary>
        private void OnRectangle()
        {
            // The corners arrive in reverse order, bottom first. They go to Canvas.LineTo as
            // right, bottom, left, top, the same order the clip rectangle handler uses, and the
            // shape is then filled.
            int bottom = Reader.ReadInt16();
            int right = Reader.ReadInt16();
            int top = Reader.ReadInt16();
            int left = Reader.ReadInt16();
            Canvas.LineTo(ToPoints(right), ToPoints(bottom), ToPoints(left), ToPoints(top));
            Canvas.FillEvenOdd();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnResizePalette()
        {
            // Reads and discards one 16-bit value.
            Reader.ReadUInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnRestoreDC()
        {
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnRoundRect()
        {
            // Reads and discards six 16-bit values, so nothing is drawn.
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSaveDC()
        {
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnScaleViewportExt()
        {
            // Reads and discards four 16-bit values.
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnScaleWindowExt()
        {
            // Reads and discards four 16-bit values.
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSelectClipRegion()
        {
            // Reads and discards one 16-bit value, leaving the clip unchanged.
            Reader.ReadUInt16();
        }


        /// <summary>
        /// Selects pen, brush or font
        /// </summary>
        private void OnSelectObject()
        {
            // The indexed entry must be a Selectable, because the as cast gives null for anything
            // else and Execute then throws NullReferenceException. The object applies itself
            // through its own Execute.
            int index = Reader.ReadUInt16();
            (objects[index] as Selectable).Execute();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSelectPalette()
        {
            Reader.ReadInt16();
            if (recordSize * 2 - Reader.BaseStream.Length > 0)
            {
                Reader.ReadUInt16();
            }
        }


        /// <summary>
        /// Not supported
        /// </summary>        
        private void OnSetBkColor()
        {
            // Reads and discards one 32-bit value.
            Reader.ReadInt32();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSetBkMode()
        {
            // Reads and discards one 16-bit value.
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSetDibToDev()
        {
            // Reads three unsigned and six signed 16-bit values, then consumes the bitmap bytes up
            // to recordEnd.
            Reader.ReadUInt16();
            Reader.ReadUInt16();
            Reader.ReadUInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadBytes((int)(recordEnd - Reader.BaseStream.Position));
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSetMapMode()
        {
            // Reads and discards one 16-bit value.
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>        
        private void OnSetMapperFlags()
        {
            // Reads and discards one 32-bit value.
            Reader.ReadUInt32();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSetPalEntries()
        {
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSetPixel()
        {
            // Reads a 32-bit value and two 16-bit coordinates and discards them all, so no pixel
            // is drawn.
            Reader.ReadInt32();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Sets polygon fill mode
        /// </summary>
        private void OnSetPolyFillMode()
        {
            // The value is stored as read, with no check against a set of known values.
            int value = Reader.ReadInt16();
            polyFillMode = value;
        }


        /// <summary>
        /// Sets raster operation
        /// </summary>
        private void OnSetRop2()
        {
            // The value is stored as read, with no check.
            int value = Reader.ReadInt16();
            rop2 = value;
        }


        /// <summary>
        /// Sets stretching mode
        /// </summary>
        private void OnSetStretchBltMode()
        {
            // The value is stored as read, with no check.
            int value = Reader.ReadInt16();
            stretchBltMode = value;
        }


        /// <summary>
        /// Sets text alignment
        /// </summary>
        private void OnSetTextAlign()
        {
            // The value is stored as read, replacing the initial zero.
            int value = Reader.ReadInt16();
            textAlign = value;
        }


        /// <summary>
        /// Sets character spacing
        /// </summary>
        private void OnSetTextCharExtra()
        {
            // The value is stored as read.
            int value = Reader.ReadInt16();
            textCharExtra = value;
        }


        /// <summary>
        /// Sets text color
        /// </summary>
        private void OnSetTextColor()
        {
            // The value is stored as the raw 32-bit integer. OnTextOut converts it with
            // DrawingHelpers.CreateColor each time text is drawn, so a later SetTextColor affects
            // only text that comes after it.
            int value = Reader.ReadInt32();
            textColor = value;
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSetTextJustification()
        {
            // Reads and discards two 16-bit values.
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSetViewportExt()
        {
            // Reads and discards two 16-bit values.
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSetViewportOrg()
        {
            // Reads and discards two 16-bit values.
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnSetWindowExt()
        {
            // Reads and discards two 16-bit values.
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary> 
        private void OnSetWindowOrg()
        {
            // Reads and discards two 16-bit values.
            Reader.ReadInt16();
            Reader.ReadInt16();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnStretchBlt()
        {
            // Reads a 32-bit value and eight 16-bit values, then consumes the bitmap bytes up to
            // recordEnd.
            Reader.ReadUInt32();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadBytes((int)(recordEnd - Reader.BaseStream.Position));
        }


        /// <summary>
        /// Not supported
        /// </summary>
        private void OnStretchDib()
        {
            // Reads a 32-bit value, one unsigned and eight signed 16-bit values, then consumes the
            // bitmap bytes up to recordEnd.
            Reader.ReadUInt32();
            Reader.ReadUInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadBytes((int)(recordEnd - Reader.BaseStream.Position));
        }


        /// <summary>
        /// Draw text
        /// </summary>
        private void OnTextOut()
        {
            // The string comes first, padded to an even byte count, and the y, x position follows
            // it.
            int length = Reader.ReadInt16();
            // A negative length makes ReadBytes throw ArgumentOutOfRangeException.
            byte[] iBytes=Reader.ReadBytes(length);
            if (length % 2 == 1)
            {
                Reader.ReadByte();
            }
            int y = Reader.ReadInt16();
            int x = Reader.ReadInt16();
            // The canvas state is saved before the fill color changes and is restored with
            // RestoreDepth at the end, so the text color is set only for this drawing.
            int iState = Canvas.SaveState();
            Canvas.SetFillColor(DrawingHelpers.CreateColor(textColor));
            Dalronia.Text.TextFormat iFont = Font;
            Dalronia.Text.TextLayout iText = new Dalronia.Text.TextLayout();

            // Cursor positions taken before and after AppendText bound exactly the appended text,
            // which becomes the TextRange drawn below.
            TextCursor iCursorBegin = iText.Cursor;
            // ASCII decoding turns any byte above 127 into a question mark.
            iText.AppendText(System.Text.Encoding.ASCII.GetString(iBytes), iFont);
            TextCursor iCursorEnd = iText.Cursor;
            // The resolver is reached through Canvas.Host, so the canvas must have a host when
            // text is drawn.
            iText.Layout(0, false, this.Canvas.Host.Resources.Resolver);
            // The converted y position is moved up by Font.Size, and Font must be set because its
            // Size is read here.
            Canvas.DrawText(new Dalronia.Text.TextRange(iCursorBegin, iCursorEnd), ToPoints(x), ToPoints(y) - Font.Size, PathCommandKind.Horizontal);
            Canvas.RestoreDepth(iState);
        }


    }
}
