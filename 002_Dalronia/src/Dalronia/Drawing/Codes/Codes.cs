/*
 * Parses and paints a region made of horizontal bands of rectangles read from a metafile stream,
 * and also supplies a fixed-capacity slot list. RectangleGroup reads a header through
 * parser.Reader and then one RectangleRow per scan. Each row converts its coordinates to screen
 * space as it reads them. Both types add up the bytes they consume into ByteLength, so a caller
 * can tell how much of the record was used. Drawing goes from group to rows: the group saves the
 * canvas state, activates its fill colour, lets every row fill its rectangles, then restores the
 * state.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Dalronia.Fonts;
using Dalronia.Drawing;
using WmfPoint = Dalronia.Vector;
using WmfRect = Dalronia.BoundingBox;

namespace Dalronia.Drawing.Codes
{
    /// <summary>
    /// Array-backed IList in which a null entry marks a free slot. Capacity is fixed at
    /// construction, and an item keeps its index until it is removed.
    /// </summary>
    internal class FixedSlotList : IList, ICollection, IEnumerable
    {
        private object[] slots;

        public FixedSlotList(int capacity)
        {
            slots = new object[capacity];
        }

        #region IList Members

        /// <summary>
        /// Stores the value in the lowest free slot and returns that index, so indices freed by
        /// RemoveAt are reused first. Adding null writes null, which leaves the slot counted as
        /// free. A full list throws NotSupportedException.
        /// </summary>
        public int Add(object value)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i] == null)
                {
                    slots[i] = value;
                    return i;
                }
            }
            throw new NotSupportedException("Not enough space to hold all the objects");
        }

        public void Clear()
        {
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = null;
            }
        }

        /// <summary>
        /// Compares with == on object, so this is reference equality, not Equals.
        /// </summary>
        public bool Contains(object value)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i] == value)
                {
                    return true;
                }
            }
            return false;
        }

        public int IndexOf(object value)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i] == value)
                {
                    return i;
                }
            }
            return -1;
        }

        public void Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public bool IsFixedSize
        {
            get { return true; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Remove(object value)
        {
            var index = IndexOf(value);
            if (index != -1)
            {
                RemoveAt(index);
            }
        }

        /// <summary>
        /// Only clears the slot; later items do not shift down, so their indices stay valid.
        /// </summary>
        public void RemoveAt(int index)
        {
            slots[index] = null;
        }

        public object this[int index]
        {
            get
            {
                return slots[index];
            }
            set
            {
                slots[index] = value;
            }
        }

        #endregion

        #region ICollection Members

        public void CopyTo(System.Array array, int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Counts the occupied slots on each call by scanning the whole array, so the cost grows
        /// with capacity, not with the number of items.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                for (int i = 0; i < slots.Length; i++)
                {
                    if (slots[i] != null)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public bool IsSynchronized
        {
            get { throw new NotSupportedException(); }
        }

        public object SyncRoot
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Enumerates every slot in index order, empty ones included as null.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return slots.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// One region record: a fixed header followed by scanCount rows, which are read eagerly in the
    /// constructor.
    /// </summary>
    internal class RectangleGroup
    {
        private int nextInChain;
        private int objectType;
        private int objectCount;
        private int regionSize;
        private int scanCount;
        private int maxScan;
        private WmfRect boundingRectangle;
        private List<RectangleRow> scans;
        private int byteLength;

        public RectangleGroup(WmfParser parser)
        {
            nextInChain = parser.Reader.ReadInt16();
            objectType = parser.Reader.ReadInt16();
            objectCount = parser.Reader.ReadInt32();
            regionSize = parser.Reader.ReadInt16();
            scanCount = parser.Reader.ReadInt16();
            // The five header fields read so far take 2+2+4+2+2 = 12 bytes.
            byteLength += 12;
            scans = new List<RectangleRow>(scanCount);
            maxScan = parser.Reader.ReadInt16();
            boundingRectangle = new WmfRect(parser.Reader.ReadInt16(), parser.Reader.ReadInt16(),
                parser.Reader.ReadInt16(), parser.Reader.ReadInt16());
            // maxScan plus the four bounding-box values are five Int16 reads, which makes 10
            // bytes.
            byteLength += 10;
            for (int i = 0; i < scanCount; i++)
            {
                RectangleRow row = new RectangleRow(parser);
                scans.Add(row);
                byteLength += row.ByteLength;
            }
        }

        public int ByteLength
        {
            get
            {
                return byteLength;
            }
        }

        public void Draw(AlphaColorOperation color, Dalronia.Publisher.Rendering.StateTrackingCanvas canvas)
        {
            // Saving first lets RestoreTo undo the fill colour that color.Activate sets on the
            // canvas, so it does not leak into later drawing.
            int state = canvas.Save();
            color.Activate();
            for (int i = 0; i < scanCount; i++)
            {
                scans[i].Draw(canvas);
            }
            canvas.RestoreTo(state);
        }
    }

    /// <summary>
    /// One scan band: a shared top and bottom, plus pairs of X values, each pair giving the left
    /// and right edge of a filled rectangle.
    /// </summary>
    internal class RectangleRow
    {
        private int count;
        private double top;
        private double bottom;
        private List<WmfPoint> scanLines;
        private int count2;
        private int byteLength;

        public int ByteLength
        {
            get
            {
                return byteLength;
            }
        }

        public RectangleRow(WmfParser parser)
        {
            count = parser.Reader.ReadInt16();
            byteLength += 2;
            // count counts single coordinates, so count / 2 pairs are read; with integer division
            // a count of 5 reads 2 pairs.
            scanLines = new List<WmfPoint>(count / 2);
            top = parser.ToScreenY(parser.Reader.ReadInt16());
            bottom = parser.ToScreenY(parser.Reader.ReadInt16());
            byteLength += 4;
            for (int i = 0; i < count / 2; i++)
            {
                // Both values of a pair go through ToScreenX. The point's X holds the left edge
                // and its Y holds the right edge, not a vertical value.
                scanLines.Add(new WmfPoint(parser.ToScreenX(parser.Reader.ReadInt16()), parser.ToScreenX(parser.Reader.ReadInt16())));
            }
            count2 = parser.Reader.ReadInt16();
            // Total size is 2 + 4 + 4 per pair + 2. For example, count 4 gives 2 pairs and 2 + 4 +
            // 8 + 2 = 16 bytes.
            byteLength += (count / 2) * 4 + 2;
        }

        public void Draw(Dalronia.Publisher.Rendering.StateTrackingCanvas canvas)
        {
            // Each pair becomes a rectangle from (left, top) to (right, bottom), and each one is
            // filled on its own.
            for (int i = 0; i < count / 2; i++)
            {
                canvas.Rect(new WmfRect(scanLines[i].X, top, scanLines[i].Y, bottom));
                canvas.FillPath();
            }
        }
    }
}
