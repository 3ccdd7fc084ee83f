/*
 * Reads a Windows Metafile record by record and replays its drawing records onto a
 * StateTrackingCanvas. Parse checks the header, sizes the object table and then loops over the
 * records. Each record's function number selects a handler from a table filled in the constructor,
 * and whatever the handler leaves unread is skipped. Handlers share Reader, recordSize and
 * recordEnd for the current record, the objects table that creation and selection records index
 * into, and the window extent and flip flags. Those flags, together with Canvas.BBox, control how
 * ToScreenX and ToScreenY map every later coordinate, so the window and header records must come
 * before the drawing records they affect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dalronia.Drawing;
using Dalronia.Drawing.Metafiles.Utils;
using Dalronia.Text;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Publisher.Rendering;
using WmfPoint = Dalronia.Vector;
using WmfRect = Dalronia.BoundingBox;

namespace Dalronia.Drawing.Codes
{
    /// <summary>
    /// A parser for Windows MetaFiles (WMF)
    /// </summary>
    internal class WmfParser
    {
        /// <summary>
        /// Signature of every record handler: it takes no arguments and reads its own fields from
        /// Reader, relying on recordSize and recordEnd having been set by Parse for the current
        /// record.
        /// </summary>
        protected delegate void RecordHandler();

        /// <summary>
        /// Canvas that receives all drawing calls; Parse replaces it on each call, and the
        /// coordinate mapping reads its BBox.
        /// </summary>
        public StateTrackingCanvas Canvas
        {
            get { return canvas; }
            set { canvas = value; }
        }

        /// <summary>
        /// Font used by both text records; none of this class's methods assign it, so it must hold
        /// a font before a TextOut or ExtTextOut record is reached, because both read
        /// font.FontSize.
        /// </summary>
        public TextStyle TextFont
        {
            get { return textFont; }
            set { textFont = value; }
        }

        /// <summary>
        /// Binary reader over the metafile stream; Parse creates a new one for each stream.
        /// </summary>
        public WmfReader Reader
        {
            get { return reader; }
            set { reader = value; }
        }

        private StateTrackingCanvas canvas;
        private TextStyle textFont;
        private WmfReader reader;
        /// <summary>
        /// Size of the current record in 16-bit words, including the size and function fields.
        /// </summary>
        private int recordSize;
        /// <summary>
        /// Object table that holds the pens, brushes, fonts, regions and placeholders that records
        /// create; its capacity comes from the object count in the metafile header, and records
        /// refer to its slots by index.
        /// </summary>
        private FixedSlotList objects;
        private double windowOriginX;
        private double windowOriginY;
        private bool flipX;
        private int textColor;
        private int textCharExtra;
        /// <summary>
        /// Byte position just past the current record, computed in Parse before the handler runs;
        /// handlers use it to skip trailing data or to measure how much is left.
        /// </summary>
        private int recordEnd;

        /// <summary>
        /// Maps each record function number to its handler; Dictionary.Add throws on a duplicate
        /// key, so every function number registered below must be distinct.
        /// </summary>
        private Dictionary<int, RecordHandler> handlers = new Dictionary<int, RecordHandler>();
        /// <summary>
        /// Record function numbers of the WMF format; Parse compares the 16-bit function word of
        /// each record against them through the handlers table.
        /// </summary>
        private static int RecordAnimatePalette = 1078;
        private static int RecordArc = 2071;
        private static int RecordBitBlt = 2338;
        private static int RecordChord = 2096;
        private static int RecordCreateBrushIndirect = 764;
        private static int RecordCreateFontIndirect = 763;
        private static int RecordCreatePalette = 247;
        private static int RecordCreatePatternBrush = 505;
        private static int RecordCreatePenIndirect = 762;
        private static int RecordSetLayout = 329;
        private static int RecordCreateRegion = 1791;
        private static int RecordDeleteObject = 496;
        private static int RecordDibBitBlt = 2368;
        private static int RecordDibCreatePatternBrush = 322;
        private static int RecordDibStretchBlt = 2881;
        private static int RecordEllipse = 1048;
        private static int RecordEscape = 1574;
        private static int RecordExcludeClipRect = 1045;
        private static int RecordExtFloodFill = 1352;
        private static int RecordExtTextOut = 2610;
        private static int RecordFillRegion = 552;
        private static int RecordFloodFill = 1049;
        private static int RecordFrameRegion = 1065;
        private static int RecordIntersectClipRect = 1046;
        private static int RecordInvertRegion = 298;
        private static int RecordLineTo = 531;
        private static int RecordMoveTo = 532;
        private static int RecordOffsetClipRegion = 544;
        private static int RecordOffsetViewportOrg = 529;
        private static int RecordOffsetWindowOrg = 527;
        private static int RecordPaintRegion = 299;
        private static int RecordPatBlt = 1565;
        private static int RecordPie = 2074;
        private static int RecordPolygon = 804;
        private static int RecordPolyline = 805;
        private static int RecordPolyPolygon = 1336;
        private static int RecordRealizePalette = 53;
        private static int RecordRectangle = 1051;
        private static int RecordResizePalette = 313;
        private static int RecordRestoreDC = 295;
        private static int RecordRoundRect = 1564;
        private static int RecordSaveDC = 30;
        private static int RecordScaleViewportExt = 1042;
        private static int RecordScaleWindowExt = 1040;
        private static int RecordSelectClipRegion = 300;
        private static int RecordSelectObject = 301;
        private static int RecordSelectPalette = 564;
        private static int RecordSetBkColor = 513;
        private static int RecordSetBkMode = 258;
        private static int RecordSetDibToDev = 3379;
        private static int RecordSetMapMode = 259;
        private static int RecordSetMapperFlags = 561;
        private static int RecordSetPalEntries = 55;
        private static int RecordSetPixel = 1055;
        private static int RecordSetPolyFillMode = 262;
        private static int RecordSetRop2 = 260;
        private static int RecordSetStretchBltMode = 263;
        private static int RecordSetTextAlign = 302;
        private static int RecordSetTextCharExtra = 264;
        private static int RecordSetTextColor = 521;
        private static int RecordSetTextJustification = 522;
        private static int RecordSetViewportExt = 526;
        private static int RecordSetViewportOrg = 525;
        private static int RecordSetWindowExt = 524;
        private static int RecordSetWindowOrg = 523;
        private static int RecordStretchBlt = 2851;
        private static int RecordStretchDib = 3907;
        private static int RecordTextOut = 1313;
        /// <summary>
        /// Option bits of an ExtTextOut record; if either is set, the record carries a rectangle
        /// that OnExtTextOut reads past.
        /// </summary>
        private static int ExtTextOutOpaque = 2;
        private static int ExtTextOutClipped = 4;
        private static int TextAlignLeft = 0;
        private static int TextAlignTop = 0;
        private static int DefaultStretchBltMode = 2;
        private static int PolyFillAlternate = 1;
        private static int Rop2CopyPen = 13;
        /// <summary>
        /// Metafile units per inch used by every length conversion; it defaults to 1440 and is
        /// replaced by the value from a placeable header when one is present.
        /// </summary>
        public int twipsPerInch = 1440;

        /// <summary>
        /// Window extent in converted length units; it starts at 1 and is set by OnSetWindowExt.
        /// </summary>
        private double windowExtentX = 1;
        private double windowExtentY = 1;
        /// <summary>
        /// Y is mirrored by default, and OnSetWindowExt changes this from the sign of the window
        /// height.
        /// </summary>
        private bool flipY = true;

        private int textAlign = TextAlignLeft | TextAlignTop;
        private int polyFillMode = PolyFillAlternate;
        private int rop2Mode = Rop2CopyPen;
        private int stretchBltMode = DefaultStretchBltMode;

        /// <summary>
        /// Builds the function-number table once, so one parser can run Parse several times with
        /// the same handlers.
        /// </summary>
        public WmfParser()
        {
            RegisterHandlers();
        }

        private void RegisterHandlers()
        {
            handlers.Add(RecordAnimatePalette, OnAnimatePalette);
            handlers.Add(RecordArc, OnArc);
            handlers.Add(RecordBitBlt, OnBitBlt);
            handlers.Add(RecordChord, OnChord);
            handlers.Add(RecordCreateBrushIndirect, OnCreateBrushIndirect);

            handlers.Add(RecordCreateFontIndirect, OnCreateFontIndirect);

            handlers.Add(RecordCreatePalette, OnCreatePalette);
            handlers.Add(RecordCreatePatternBrush, OnCreatePatternBrush);
            handlers.Add(RecordCreatePenIndirect, OnCreatePenIndirect);
            handlers.Add(RecordSetLayout, OnSetLayout);
            handlers.Add(RecordCreateRegion, OnCreateRegion);
            handlers.Add(RecordDeleteObject, OnDeleteObject);
            handlers.Add(RecordDibBitBlt, OnDibBitBlt);
            handlers.Add(RecordDibCreatePatternBrush, OnDibCreatePatternBrush);
            handlers.Add(RecordDibStretchBlt, OnDibStretchBlt);
            handlers.Add(RecordEllipse, OnEllipse);
            handlers.Add(RecordEscape, OnEscape);
            handlers.Add(RecordExcludeClipRect, OnExcludeClipRect);
            handlers.Add(RecordExtFloodFill, OnExtFloodFill);

            handlers.Add(RecordExtTextOut, OnExtTextOut);

            handlers.Add(RecordFillRegion, OnFillRegion);
            handlers.Add(RecordFloodFill, OnFloodFill);
            handlers.Add(RecordFrameRegion, OnFrameRegion);
            handlers.Add(RecordIntersectClipRect, OnIntersectClipRect);
            handlers.Add(RecordInvertRegion, OnInvertRegion);
            handlers.Add(RecordLineTo, OnLineTo);
            handlers.Add(RecordMoveTo, OnMoveTo);
            handlers.Add(RecordOffsetClipRegion, OnOffsetClipRegion);
            handlers.Add(RecordOffsetViewportOrg, OnOffsetViewportOrg);
            handlers.Add(RecordOffsetWindowOrg, OnOffsetWindowOrg);
            handlers.Add(RecordPaintRegion, OnPaintRegion);
            handlers.Add(RecordPatBlt, OnPatBlt);
            handlers.Add(RecordPie, OnPie);
            handlers.Add(RecordPolygon, OnPolygon);
            handlers.Add(RecordPolyline, OnPolyline);
            handlers.Add(RecordPolyPolygon, OnPolyPolygon);
            handlers.Add(RecordRealizePalette, OnRealizePalette);
            handlers.Add(RecordRectangle, OnRectangle);
            handlers.Add(RecordResizePalette, OnResizePalette);
            handlers.Add(RecordRestoreDC, OnRestoreDC);
            handlers.Add(RecordRoundRect, OnRoundRect);
            handlers.Add(RecordSaveDC, OnSaveDC);
            handlers.Add(RecordScaleViewportExt, OnScaleViewportExt);
            handlers.Add(RecordScaleWindowExt, OnScaleWindowExt);
            handlers.Add(RecordSelectClipRegion, OnSelectClipRegion);
            handlers.Add(RecordSelectObject, OnSelectObject);
            handlers.Add(RecordSelectPalette, OnSelectPalette);

            handlers.Add(RecordSetBkColor, OnSetBkColor);
            handlers.Add(RecordSetBkMode, OnSetBkMode);
            handlers.Add(RecordSetDibToDev, OnSetDibToDev);

            handlers.Add(RecordSetMapMode, OnSetMapMode);
            handlers.Add(RecordSetMapperFlags, OnSetMapperFlags);
            handlers.Add(RecordSetPalEntries, OnSetPalEntries);
            handlers.Add(RecordSetPixel, OnSetPixel);
            handlers.Add(RecordSetPolyFillMode, OnSetPolyFillMode);
            handlers.Add(RecordSetRop2, OnSetRop2);
            handlers.Add(RecordSetStretchBltMode, OnSetStretchBltMode);
            handlers.Add(RecordSetTextAlign, OnSetTextAlign);
            handlers.Add(RecordSetTextCharExtra, OnSetTextCharExtra);
            handlers.Add(RecordSetTextColor, OnSetTextColor);
            handlers.Add(RecordSetTextJustification, OnSetTextJustification);
            handlers.Add(RecordSetViewportExt, OnSetViewportExt);
            handlers.Add(RecordSetViewportOrg, OnSetViewportOrg);
            handlers.Add(RecordSetWindowExt, OnSetWindowExt);
            handlers.Add(RecordSetWindowOrg, OnSetWindowOrg);

            handlers.Add(RecordStretchBlt, OnStretchBlt);

            handlers.Add(RecordStretchDib, OnStretchDib);

            handlers.Add(RecordTextOut, OnTextOut);
        }

        /// <summary>
        /// Parse a Windows MetaFile
        /// </summary>
        /// <param name="strFileName">The path of the file</param>
        public void Parse(string strFileName, StateTrackingCanvas canvas)
        {
            // Opens the file read-only and disposes of the stream when parsing ends, also when
            // Parse throws.
            using (FileStream stream = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
            {
                Parse(stream, canvas);
            }
        }

        /// <summary>
        /// Parse a Windows MetaFile out of a stream
        /// </summary>
        public void Parse(Stream onInput, StateTrackingCanvas canvas)
        {
            // Reader and Canvas are replaced on every call; the canvas parameter is stored through
            // the property that the handlers use.
            Reader = new WmfReader(onInput); // Source stream
            Canvas = canvas;

            int nVis = 0;
            int nDec = 0;

            // The first 32-bit value is either the placeable-header signature or the first two
            // words of the standard header, read as one little-endian value.
            long nFileID = Reader.ReadUInt32();

            if (nFileID == 0x9AC6CDD7)
            { // A placeable header precedes the metafile header
                // Reads the placeable header, which sets twipsPerInch and the canvas box, then
                // reads the two standard-header words that follow it.
                ReadPlaceableHeader();

                nVis = Reader.ReadUInt16();
                nDec = Reader.ReadUInt16();

            }
            else
            { // It has the header build in
                // Splits the value already read into its two words: for example, 0x00090001 gives
                // nVis = 1 and nDec = 9, which is the only pair the check below accepts.
                nVis = (int)(nFileID & 0xffff);
                nDec = (int)((nFileID & 0xffff0000) >> 16);
            }

            Reader.ReadUInt16(); // always 0
            Reader.ReadUInt32(); // only used with memory MetaFiles
            // The header's object count sizes the table that creation records fill and that select
            // and delete records index into.
            int unObjects = Reader.ReadUInt16();
            objects = new FixedSlotList(unObjects);
            Reader.ReadUInt32(); // always 0
            Reader.ReadUInt16(); // always 0

            // Only a header whose first word is 1 and whose second word is 9 is accepted; any
            // other file stops here before any record is read.
            if (nVis != 1 || nDec != 9)
                throw new Exception("WMF parse error");

            // Counts records whose function number has no handler; each such record is skipped
            // whole by the step at the end of the loop body.
            int nLargestRecord = 0;
            while (true)
            {
                long nRecordWords = Reader.ReadUInt32();
                // Rejects a record that claims more bytes than the whole stream holds, so a
                // corrupt size cannot drive a huge skip.
                if (nRecordWords < 0 || nRecordWords * 2 > Reader.BaseStream.Length)
                    throw new Exception("WMF parse error");
                recordSize = (int)nRecordWords;
                // The word count covers the 4-byte size field that has just been read, so 4 is
                // subtracted. For a 5-word record at offset 100, Position is 104 after the size
                // read, and recordEnd = 104 + 10 - 4 = 110, the first byte of the next record.
                recordEnd = Reader.Position + recordSize * 2 - 4;
                uint nFunction = Reader.ReadUInt16();
                // A function number of 0 marks the end record and ends the loop, so the file must
                // contain one.
                if (nFunction == 0)
                    break;

                if (handlers.ContainsKey((int)nFunction))
                    handlers[(int)nFunction]();
                else
                    nLargestRecord++;
                // Skips whatever the handler left unread, so a handler needs to consume only the
                // fields it uses. Handlers that already skipped to recordEnd make nRest zero.
                int nRest = recordEnd - Reader.Position;
                Reader.ReadBytes(nRest); // Skip the rest of the record
            }

            // Rebuilds the canvas box with Bottom passed second and Top passed fourth, the reverse
            // of the left, top, right, bottom order that ReadPlaceableHeader passes.
            Canvas.BBox = new WmfRect(Canvas.BBox.Left, Canvas.BBox.Bottom, Canvas.BBox.Right, Canvas.BBox.Top);
        }

        /// <summary>
        /// Converts a pair of raw values to lengths without mirroring; it is used for the header
        /// bounds, not for drawing coordinates.
        /// </summary>
        private WmfPoint ToLength(int nX, int nY)
        {
            return new WmfPoint(DrawingHelpers.ToPoints(nX, twipsPerInch), DrawingHelpers.ToPoints(nY, twipsPerInch));
        }

        /// <summary>
        /// Calculate size from metafile to PDF.
        /// </summary>
        public double ToLength(int a)
        {
            // Converts a raw size to a length with the current twipsPerInch and no mirroring, so
            // widths, radii and extents keep their magnitude.
            return DrawingHelpers.ToPoints(a, twipsPerInch);
        }

        /// <summary>
        /// Convert X coordinate from metafile to PDF.
        /// </summary>
        public double ToScreenX(int nX)
        {
            // When flipX is set, x is mirrored across the box's horizontal middle: with Left 0 and
            // Right 100, a converted x of 30 becomes 70.
            double x = DrawingHelpers.ToPoints(nX, twipsPerInch);
            if (flipX)
                x = Canvas.BBox.Left + Canvas.BBox.Right - x;

            return x;
        }

        /// <summary>
        /// Convert Y corordinate from metafile to the upper left coordinate system of PDF.
        /// </summary>
        public double ToScreenY(int nY)
        {
            double y = DrawingHelpers.ToPoints(nY, twipsPerInch);
            // Mirrors y inside the canvas box: with Bottom 0 and Top 200, a converted y of 50
            // becomes 150. The result depends on Canvas.BBox at the time of the call, so records
            // drawn after a window change are mapped against the new box.
            if (flipY)
                y = Canvas.BBox.Bottom - y + Canvas.BBox.Top;

            return y;
        }

        /// <summary>
        /// Maps a raw coordinate pair through both the X and Y mapping; the polygon handlers call
        /// it once per point.
        /// </summary>
        public WmfPoint MapPoint(int nX, int nY)
        {
            return new WmfPoint(ToScreenX(nX), ToScreenY(nY));
        }

        #region Parser functions

        private void ReadPlaceableHeader()
        {
            // The placeable header's fields come in this fixed order; each read advances the
            // stream to the next one.
            Reader.ReadInt16(); // Handle

            int nMetaLeft = Reader.ReadInt16();
            int nMetaTop = Reader.ReadInt16();
            int nMetaRight = Reader.ReadInt16();
            int nMetaBottom = Reader.ReadInt16();
            // Metafile units per inch; it is read unsigned and becomes twipsPerInch below.
            int nMetaInch = Reader.ReadUInt16();

            Reader.ReadUInt32(); // Reserved
            // The checksum is read past without being verified.
            Reader.ReadUInt16(); // Short int - Checksum

            // Must be set before the ToLength calls below, because they convert the bounds with
            // this units-per-inch value.
            twipsPerInch = nMetaInch;

            WmfPoint lt = ToLength(nMetaLeft, nMetaTop);
            WmfPoint br = ToLength(nMetaRight, nMetaBottom);
            // The header bounds become the initial canvas box, which ToScreenX and ToScreenY
            // mirror against until a window record changes it.
            Canvas.BBox = new WmfRect(lt.X, lt.Y, br.X, br.Y);
        }

        private void OnAnimatePalette()
        {
        }

        private void OnArc()
        {
            // Arc parameters are read and discarded; the arc is not drawn.
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();

            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnBitBlt()
        {
            // Bitmap transfer records are consumed without drawing: the fixed fields are read and
            // the bitmap data up to recordEnd is skipped.
            Reader.ReadUInt32(); // Unknown
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();

            Reader.ReadBytes(recordEnd - Reader.Position);
        }

        private void OnChord()
        {
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnCreateBrushIndirect()
        {
            // A brush record is one 16-bit style, a 32-bit color and a 16-bit hatch; the parsed
            // brush goes into the next object slot.
            uint nStyle = Reader.ReadUInt16();
            int nColor = Reader.ReadInt32();
            uint nBrushHatch = Reader.ReadUInt16();

            objects.Add(new AlphaColorOperation((int)nStyle, nColor, (int)nBrushHatch, this));
        }

        private void OnCreateFontIndirect()
        {
            // The fixed font fields take five words plus eight bytes, which is nine words.
            int nTop = Reader.ReadInt16();
            int nLeft = Reader.ReadInt16();
            int nBottom = Reader.ReadInt16();
            int nRight = Reader.ReadInt16();

            int nEllWidth = Reader.ReadInt16();
            bool blnItalic = Reader.ReadByte() == 1;
            bool blnUnderlined = Reader.ReadByte() == 1;
            bool blnStrikeOut = Reader.ReadByte() == 1;
            int nCharSet = Reader.ReadByte();
            int nOutPrecision = Reader.ReadByte();
            int nClipPrecision = Reader.ReadByte();
            int nQuality = Reader.ReadByte();
            int nPitchAndFamily = Reader.ReadByte();

            // The face-name bytes fill the rest of the record: 3 words of record header plus 9
            // fixed words make 12, so a 20-word record gives 2 * (20 - 12) = 16 name bytes.
            byte[] strName = Reader.ReadBytes(2 * (recordSize - 12));

            Selectable n = new FontSetOperation(nTop, nLeft, nBottom, nRight, nEllWidth, blnItalic, blnUnderlined, blnStrikeOut, nCharSet, nOutPrecision, nClipPrecision, nQuality, nPitchAndFamily, strName, this);
            objects.Add(n);
        }

        private void OnCreatePalette()
        {
            // Adds a placeholder so that every creation record occupies a slot and later object
            // indices still line up; the base Activate does nothing when it is selected.
            objects.Add(new Selectable());
        }

        private void OnCreatePatternBrush()
        {
            objects.Add(new Selectable());
        }

        private void OnCreatePenIndirect()
        {
            // The first word is stored as nColor and the second as nWidth, the third is skipped,
            // and a 32-bit value becomes nStyle; the pen operation also gets the parser.
            int nColor = Reader.ReadUInt16();
            int nWidth = Reader.ReadInt16();
            Reader.ReadInt16();
            int nStyle = Reader.ReadInt32();

            objects.Add(new ScaledColorOperation(nColor, nWidth, nStyle, this));
        }

        private void OnSetLayout()
        {
            Reader.ReadUInt32(); // Layout
        }

        private void OnCreateRegion()
        {
            // Regions are added as a RectangleGroup built from the parser only; no region data is
            // read here, and the loop skips the record body.
            objects.Add(new RectangleGroup(this));
        }

        private void OnDeleteObject()
        {
            // Frees the slot at the given index, so a later creation record can reuse it and a
            // later select of this index finds whatever was placed there.
            int nObjectIndex = (int)Reader.ReadUInt16() & 0xFFFF;
            objects.RemoveAt(nObjectIndex);
        }

        private void OnDibBitBlt()
        {
            // Set when the command word is 0 and the real command follows in the next word; in
            // either branch, the data left before recordEnd is skipped, here or by the loop in
            // Parse.
            bool blnInMetaFileFormat = false;

            Reader.ReadUInt32();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            int nByCommand = Reader.ReadInt16();
            if (nByCommand == 0)
            {
                nByCommand = Reader.ReadInt16();
                blnInMetaFileFormat = true;
            }
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();

            if (blnInMetaFileFormat)
                return;

            Reader.ReadBytes(recordEnd - Reader.Position);
        }

        private void OnDibCreatePatternBrush()
        {
            Reader.ReadInt32();
            // Skips the pattern bitmap and adds a plain object, which keeps the slot numbering
            // aligned; it is not a Selectable, so OnSelectObject ignores it.
            Reader.ReadBytes(recordEnd - Reader.Position);
            objects.Add(new object());
        }

        private void OnDibStretchBlt()
        {
            Reader.ReadUInt32();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadBytes(recordEnd - Reader.Position);
        }

        private void OnEllipse()
        {
            int top = Reader.ReadInt16();
            int left = Reader.ReadInt16();
            int bottom = Reader.ReadInt16();
            int right = Reader.ReadInt16();
            // The centre is the integer average of the bounds and each radius is half the absolute
            // span. For left 10 and right 31, the centre is 41 / 2 = 20 and the radius is 21 / 2 =
            // 10. Only the centre is mirrored; the radii go through ToLength so they stay
            // positive.
            Canvas.Ellipse(ToScreenX((right + left) / 2), ToScreenY((top + bottom) / 2),
                ToLength(Math.Abs(right - left) / 2), ToLength(Math.Abs(top - bottom) / 2));
            Canvas.FillAndStrokePath();
        }

        private void OnEscape()
        {
        }

        private void OnExcludeClipRect()
        {
            // Clip exclusion is not applied; its four words are only consumed.
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnExtFloodFill()
        {
            Reader.ReadUInt16();
            Reader.ReadInt32();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnExtTextOut()
        {
            // Coordinates are stored y before x. The length is a byte count of the string, and the
            // option bits decide whether a clip or opaque rectangle follows.
            int y = Reader.ReadInt16();
            int x = Reader.ReadInt16();
            int length = Reader.ReadInt16();
            int option = Reader.ReadUInt16();
            if ((option & (ExtTextOutOpaque | ExtTextOutClipped)) > 0)
            {
                Reader.ReadInt16();
                Reader.ReadInt16();
                Reader.ReadInt16();
                Reader.ReadInt16();
            }

            byte[] str = Reader.ReadBytes(length);
            // Strings are padded to a whole word, so an odd length has one pad byte to skip before
            // the spacing array.
            if (length % 2 == 1)
                Reader.ReadByte();
            int[] charSpacing = null;
            // Any words left before recordEnd are read as per-character spacing values: 6
            // remaining bytes give three entries.
            if (recordEnd > Reader.Position)
            {
                charSpacing = new int[(recordEnd - Reader.Position) / 2];
                for (int i = 0; i < charSpacing.Length; i++)
                {
                    charSpacing[i] = Reader.ReadInt16();
                }
            }

            // Saves the canvas state so that the fill color set for the text is undone by
            // RestoreTo afterwards.
            int brush = Canvas.Save();
            // This record always draws in black sRGB; unlike OnTextOut, it does not use textColor.
            Canvas.SetFillColor(new ColorValue((ColorSpace)SRgbColorSpace.Instance, new[] { 0.0, 0, 0 }));
            TextStyle font = TextFont;
            TextLayoutBuilder tt = new TextLayoutBuilder();

            TextCursor start;
            TextCursor end;
            start = tt.Cursor;
            // The bytes are decoded as ASCII and appended with the current TextFont between two
            // cursors, which mark the range that DrawText draws.
            tt.AppendText(System.Text.Encoding.ASCII.GetString(str), font);
            end = tt.Cursor;
            tt.Build(0, false, Canvas.Context.Resources.n1F6F);

            // The mapped y is reduced by the font size before drawing, so the given point is
            // offset by one font height; this record uses Stretched justification.
            Canvas.DrawText(new TextRange(start, end), ToScreenX(x), ToScreenY(y) - font.FontSize, Justification.Stretched);
            Canvas.RestoreTo(brush);
        }

        private void OnFillRegion()
        {
            // The first index names a slot that is cast to RectangleGroup and the second a slot
            // that is cast to AlphaColorOperation; the region draws itself onto Canvas with that
            // brush.
            int nIndexPen = Reader.ReadInt16();
            int nIndexBrush = Reader.ReadInt16();

            (objects[nIndexPen] as RectangleGroup).Draw((objects[nIndexBrush] as AlphaColorOperation), Canvas);
        }

        private void OnFloodFill()
        {
            Reader.ReadInt32();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnFrameRegion()
        {

        }

        private void OnIntersectClipRect()
        {
            // Parameters are stored in reverse order, bottom first; the four mapped corners form a
            // rectangle that narrows the canvas clip.
            int bottom = Reader.ReadInt16();
            int right = Reader.ReadInt16();
            int top = Reader.ReadInt16();
            int left = Reader.ReadInt16();
            ClipPath<double> rectangle = new ClipPath<double>();
            rectangle.Rect(ToScreenX(right), ToScreenY(bottom), ToScreenX(left), ToScreenY(top));
            Canvas.IntersectClip(rectangle);
        }

        private void OnInvertRegion()
        {

        }

        private void OnLineTo()
        {
            int y = Reader.ReadInt16();
            int x = Reader.ReadInt16();
            // Strokes the segment immediately, then starts a new path at its end point so that a
            // following LineTo record continues from there.
            Canvas.LineTo(ToScreenX(x), ToScreenY(y));
            Canvas.StrokePath();
            Canvas.MoveTo(ToScreenX(x), ToScreenY(y));
        }

        private void OnMoveTo()
        {
            // Only sets the current point; nothing is drawn until a LineTo.
            int y = Reader.ReadInt16();
            int x = Reader.ReadInt16();
            Canvas.MoveTo(ToScreenX(x), ToScreenY(y));
        }

        private void OnOffsetClipRegion()
        {
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnOffsetViewportOrg()
        {
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnOffsetWindowOrg()
        {
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnPaintRegion()
        {
            // do nothing
        }

        private void OnPatBlt()
        {
            // do nothing
        }

        private void OnPie()
        {
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnPolygon()
        {
            // Polygon
            int nCount = Reader.ReadInt16();
            // Points are pairs of words. C# evaluates arguments left to right, so the first word
            // of each pair is X and the second is Y.
            WmfPoint[] points = new WmfPoint[nCount];
            for (int i = 0; i < nCount; i++)
            {
                points[i] = MapPoint(Reader.ReadInt16(), Reader.ReadInt16());
            }
            Canvas.MoveTo(points[0]);
            for (int i = 1; i < nCount; i++)
            {
                Canvas.LineTo((points[i]));
            }
            // The outline is closed back to the first point, then filled and stroked.
            Canvas.ClosePath();
            Canvas.FillAndStrokePath();
        }

        private void OnPolyline()
        {
            // Polyline
            int nCount = (int)Reader.ReadInt16();
            WmfPoint[] points = new WmfPoint[nCount];
            for (int i = 0; i < nCount; i++)
            {
                points[i] = MapPoint(Reader.ReadInt16(), Reader.ReadInt16());
            }
            Canvas.MoveTo(points[0]);
            for (int i = 1; i < nCount; i++)
            {
                Canvas.LineTo((points[i])); // Draw a line to the next point
            }
            // Unlike OnPolygon, the path is left open and only stroked.
            Canvas.StrokePath();
        }

        private void OnPolyPolygon()
        {
            // PolyPolygon
            int nPolys = (int)Reader.ReadInt16();
            // Each polygon has a 2-byte point count, so nPolys counts must fit in the bytes left
            // before recordEnd; long arithmetic keeps the product from overflowing.
            if (nPolys < 0 || nPolys * 2L > recordEnd - Reader.Position)
                throw new Exception("WMF parse error");
            WmfPoint[][] points = new WmfPoint[nPolys][];
            // Bytes left for point data once all the counts are read; each point takes 4 bytes.
            long nAvailable = recordEnd - Reader.Position - nPolys * 2L;
            long nTotalPoints = 0;
            for (int i = 0; i < points.Length; i++)
            {
                int nCount = (int)Reader.ReadInt16();
                nTotalPoints += nCount;
                // The running total is checked after each count. With 30 bytes left and nPolys =
                // 2, nAvailable is 26: counts of 3 and 3 need 24 bytes and pass, while counts of 3
                // and 4 need 28 and throw.
                if (nCount < 0 || nTotalPoints * 4 > nAvailable)
                    throw new Exception("WMF parse error");
                points[i] = new WmfPoint[nCount];
            }
            for (int i = 0; i < points.Length; i++)
            {
                for (int j = 0; j < points[i].Length; j++)
                {
                    points[i][j] = MapPoint(Reader.ReadInt16(), Reader.ReadInt16());
                }
            }
            // All polygons are added as closed subpaths of one path and then filled and stroked
            // together; Save and RestoreTo bracket the drawing.
            int brush = Canvas.Save();
            for (int i = 0; i < points.Length; i++)
            {
                Canvas.MoveTo(points[i][0]);
                for (int j = 1; j < points[i].Length; j++)
                {
                    Canvas.LineTo((points[i][j])); // Draw a line to the next point
                }
                Canvas.ClosePath();
            }
            Canvas.EndPath();
            Canvas.FillAndStrokePath();
            Canvas.RestoreTo(brush);
        }

        private void OnRealizePalette()
        {
        }

        private void OnRectangle()
        {
            // Rectangle
            int bottom = Reader.ReadInt16();
            int right = Reader.ReadInt16();
            int top = Reader.ReadInt16();
            int left = Reader.ReadInt16();
            // Reads bottom, right, top and left in that stored order, then builds the rectangle
            // from the mapped corners and fills and strokes it.
            Canvas.Rect(ToScreenX(right), ToScreenY(bottom), ToScreenX(left), ToScreenY(top));
            Canvas.FillAndStrokePath();
        }

        private void OnResizePalette()
        {
            Reader.ReadUInt16();
        }

        private void OnRestoreDC()
        {
        }

        private void OnRoundRect()
        {
            // Rounded rectangles are not drawn; their six words are only consumed.
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnSaveDC()
        {
        }

        private void OnScaleViewportExt()
        {
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnScaleWindowExt()
        {
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnSelectClipRegion()
        {
            Reader.ReadUInt16();
        }

        private void OnSelectObject()
        {
            // Looks up the slot by its 16-bit index and activates it only if it holds a
            // Selectable; slots holding a plain object are passed over.
            int nIndex = (int)Reader.ReadUInt16() & 0xFFFF;
            Selectable selectable = objects[nIndex] as Selectable;
            if (selectable != null)
                selectable.Activate();
        }

        private void OnSelectPalette()
        {
            Reader.ReadInt16();

            if ((recordSize * 2 - Reader.BaseStream.Length) > 0)
            {
                Reader.ReadUInt16();
            }
        }

        private void OnSetBkColor()
        {
            // Background color, background mode, map mode and similar settings are read and
            // discarded; the loop in Parse would skip them either way.
            Reader.ReadInt32();
        }

        private void OnSetBkMode()
        {
            Reader.ReadInt16();
        }

        private void OnSetDibToDev()
        {
            Reader.ReadUInt16();
            Reader.ReadUInt16();
            Reader.ReadUInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadBytes(recordEnd - Reader.Position);
        }

        private void OnSetMapMode()
        {
            Reader.ReadInt16();
        }

        private void OnSetMapperFlags()
        {
            Reader.ReadUInt32();
        }

        private void OnSetPalEntries()
        {
        }

        private void OnSetPixel()
        {
            Reader.ReadInt32(); // Colour value
            Reader.ReadInt16(); // Y axis
            Reader.ReadInt16(); // X axis
        }

        private void OnSetPolyFillMode()
        {
            int nAlignment = (int)Reader.ReadInt16();
            // Recorded in polyFillMode; the path calls in this class do not pass it to the canvas.
            polyFillMode = nAlignment;
        }

        private void OnSetRop2()
        {
            int nAlignment = (int)Reader.ReadInt16();
            rop2Mode = nAlignment;
        }

        private void OnSetStretchBltMode()
        {
            int nAlignment = (int)Reader.ReadInt16();
            stretchBltMode = nAlignment;
        }

        private void OnSetTextAlign()
        {
            int nSpace = (int)Reader.ReadInt16();
            textAlign = nSpace;
        }

        private void OnSetTextCharExtra()
        {
            int nTextAlignment = Reader.ReadInt16();
            textCharExtra = nTextAlignment;
        }

        private void OnSetTextColor()
        {
            // Set Text Color
            int nColor = Reader.ReadInt32();
            // Stored color that OnTextOut converts with DrawingHelpers.CreateColor for its fill.
            textColor = nColor;
        }

        private void OnSetTextJustification()
        {
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnSetViewportExt()
        {
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnSetViewportOrg()
        {
            Reader.ReadInt16();
            Reader.ReadInt16();
        }

        private void OnSetWindowExt()
        {
            // Set window extent
            int cy = Reader.ReadInt16();
            int cx = Reader.ReadInt16();

            // compute window extent
            windowExtentX = ToLength(cx);
            windowExtentY = ToLength(cy);

            // Keeps the box's current corner and sets the opposite corner to it plus the new
            // extent.
            Canvas.BBox = new WmfRect(Canvas.BBox.Left, Canvas.BBox.Bottom, windowExtentX + Canvas.BBox.Left, windowExtentY + Canvas.BBox.Bottom);

            // compute left handed or bottom to top coordinate switch
            if (cy < 0)
                flipY = false;
            else
                flipY = true;

            if (cx < 0)
                flipX = true;
            else
                flipX = false;
        }

        private void OnSetWindowOrg()
        {
            // Window origin
            int y = Reader.ReadInt16();
            int x = Reader.ReadInt16();

            // Stored origin in converted units; the canvas box below is moved to it.
            windowOriginX = ToLength(x);
            windowOriginY = ToLength(y);

            // Moves the box so that its corner sits at the new origin while keeping its current
            // Width and Height.
            Canvas.BBox = new WmfRect(windowOriginX, windowOriginY, Canvas.BBox.Width + windowOriginX, Canvas.BBox.Height + windowOriginY);
        }

        private void OnStretchBlt()
        {
            // Stretched bitmap records are consumed without drawing, up to recordEnd.
            Reader.ReadUInt32();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadInt16();
            Reader.ReadBytes(recordEnd - Reader.Position);
        }

        private void OnStretchDib()
        {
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
            Reader.ReadBytes(recordEnd - Reader.Position);
        }

        private void OnTextOut()
        {
            // Unlike ExtTextOut, the string comes first and the y and x words follow it, after the
            // pad byte that keeps odd-length strings word aligned.
            int nLength = Reader.ReadInt16();
            byte[] text = Reader.ReadBytes(nLength);
            if (nLength % 2 == 1)
                Reader.ReadByte();
            int nY = Reader.ReadInt16();
            int nX = Reader.ReadInt16();

            int brush = Canvas.Save();
            // Fills with the color from the last SetTextColor record; textColor is 0 if none has
            // been seen yet.
            Canvas.SetFillColor(DrawingHelpers.CreateColor(textColor));

            TextStyle font = TextFont;

            TextLayoutBuilder tt = new TextLayoutBuilder();

            TextCursor start = tt.Cursor;

            tt.AppendText(System.Text.Encoding.ASCII.GetString(text), font);

            TextCursor end = tt.Cursor;

            tt.Build(0, false, Canvas.Context.Resources.n1F6F);

            // Drawn at the mapped point raised by one font size, with Justified justification, and
            // the saved canvas state is restored afterwards.
            Canvas.DrawText(new TextRange(start, end), ToScreenX(nX), ToScreenY(nY) - font.FontSize, Justification.Justified);
            Canvas.RestoreTo(brush);
        }

        #endregion
    }

    /// <summary>
    /// Base for objects that can be selected into the device context
    /// </summary>
    internal class Selectable
    {
        /// <summary>
        /// Called by OnSelectObject when a slot is selected; this base version does nothing, so
        /// placeholders for palettes and pattern brushes can be selected without effect.
        /// </summary>
        public virtual void Activate()
        {
        }
    }
}
