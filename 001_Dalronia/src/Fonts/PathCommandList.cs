/*
 * Stores a glyph outline as a doubly linked list of opcodes with boxed arguments, and plays it
 * back into any CharStringSink by mapping each opcode to one sink call. A recorder fills the list
 * through Append, and Scale can then rewrite the coordinates in place. Normalize rebuilds the list
 * into a fixed order: Begin and HintX entries first, then HintY entries, then the path. In the
 * path, runs of moves are merged into one relative move, and drawn runs are opened with BeginDraw,
 * carry a generated mask where only some hints are new, and close with EndDraw at the next move or
 * End. ReplayFlattened and ReplayFromStream normalize first and then replay into an encoder
 * writing to a stream.
 */
namespace Dalronia.Fonts
{
    using System;
    using System.IO;

    /// <summary>
    /// One list entry. Replay casts Arguments back to exact boxed types, ints for coordinates and
    /// bytes after slot 0 for mask runs, and Arguments may be null for opcodes that take none.
    /// </summary>
    internal class CommandNode
    {
        public CommandNode Next;
        public CommandNode Previous;
        public PathCommandList.PathOpcode Opcode;
        public object[] Arguments;

        public CommandNode()
        {
            Next = null;
            Previous = null;
        }
    }

    internal class PathCommandList
    {
        /// <summary>
        /// Replay maps these to sink calls: BeginDraw to ClosePath, EndDraw to ClosePathMarker, End
        /// to EndChar, BitRun to HintMask, ByteRun to CounterMask, HintX to HStem and HintY to
        /// VStem.
        /// </summary>
        public enum PathOpcode
        {
            MoveBy = 0,
            MoveTo = 1,
            LineBy = 2,
            CurveBy = 3,
            QuadBy = 4,
            BeginDraw = 5,
            EndDraw = 6,
            Begin = 7,
            End = 8,
            HintX = 9,
            HintY = 10,
            BitRun = 11,
            ByteRun = 12
        }

        /// <summary>
        /// Both are null for an empty list; tail lets Append add a node in constant time.
        /// </summary>
        private CommandNode head = null;
        private CommandNode tail = null;

        /// <summary>
        /// Kept beside the nodes rather than in the Begin arguments; Replay passes this array to
        /// the sink's Begin, and Scale scales it.
        /// </summary>
        public int[] Bounds;
        public int Width;

        public PathCommandList()
        {
            Bounds = new int[4];
        }

        /// <summary>
        /// Stores the arguments array by reference, so Scale's in-place edits show through wherever
        /// else that array is held.
        /// </summary>
        public void Append(PathCommandList.PathOpcode opcode, object[] arguments)
        {
            if (head == null)
            {
                head = new CommandNode();
                head.Opcode = opcode;
                head.Arguments = arguments;

                tail = head;
            }
            else
            {
                tail.Next = new CommandNode();
                tail.Next.Previous = tail;

                tail = tail.Next;

                tail.Opcode = opcode;
                tail.Arguments = arguments;
            }
        }

        /// <summary>
        /// Walks from head to tail once. Unboxing needs the exact boxed type, so an argument stored
        /// as anything but int (or byte in the mask runs) throws InvalidCastException here.
        /// </summary>
        public void Replay(CharStringSink sink)
        {
            int i0;
            byte[] temp;

            for (CommandNode node = head; node != null; node = node.Next)
            {
                switch (node.Opcode)
                {
                    case PathCommandList.PathOpcode.MoveBy:
                        {
                            sink.RMoveTo((int)node.Arguments[0], (int)node.Arguments[1]);
                            break;
                        }
                    case PathCommandList.PathOpcode.MoveTo:
                        {
                            sink.MoveTo((int)node.Arguments[0], (int)node.Arguments[1]);
                            break;
                        }
                    case PathCommandList.PathOpcode.LineBy:
                        {
                            sink.RLineTo((int)node.Arguments[0], (int)node.Arguments[1]);
                            break;
                        }
                    case PathCommandList.PathOpcode.CurveBy:
                        {
                            sink.RCurveTo((int)node.Arguments[0], (int)node.Arguments[1], (int)node.Arguments[2], (int)node.Arguments[3], (int)node.Arguments[4], (int)node.Arguments[5]);
                            break;
                        }
                    case PathCommandList.PathOpcode.QuadBy:
                        {
                            sink.CurveTo((int)node.Arguments[0], (int)node.Arguments[1], (int)node.Arguments[2], (int)node.Arguments[3]);
                            break;
                        }
                    case PathCommandList.PathOpcode.Begin:
                        {
                            // The Begin node holds only the width; the bounds come from this
                            // list's Bounds field.
                            sink.Begin((int)node.Arguments[0], Bounds);
                            break;
                        }
                    case PathCommandList.PathOpcode.HintX:
                        {
                            sink.HStem((int)node.Arguments[0], (int)node.Arguments[1]);
                            break;
                        }
                    case PathCommandList.PathOpcode.HintY:
                        {
                            sink.VStem((int)node.Arguments[0], (int)node.Arguments[1]);
                            break;
                        }
                    case PathCommandList.PathOpcode.BitRun:
                        {
                            // Slot 0 of a mask run holds its byte count and is skipped. The length
                            // handed to the sink is the array size minus one, not the value stored
                            // in slot 0.
                            temp = new byte[i0 = (node.Arguments.Length - 1)];
                            for (int i = 0; i < i0; i++)
                            {
                                temp[i] = (byte)(node.Arguments[i + 1]);
                            }

                            sink.HintMask(temp, (byte)i0);
                            break;
                        }
                    case PathCommandList.PathOpcode.ByteRun:
                        {
                            temp = new byte[i0 = (node.Arguments.Length - 1)];
                            for (int i = 0; i < i0; i++)
                            {
                                temp[i] = (byte)(node.Arguments[i + 1]);
                            }

                            sink.CounterMask(temp, (byte)i0);
                            break;
                        }
                    case PathCommandList.PathOpcode.BeginDraw:
                        {
                            sink.ClosePath();
                            break;
                        }
                    case PathCommandList.PathOpcode.EndDraw:
                        {
                            sink.ClosePathMarker();
                            break;
                        }
                    case PathCommandList.PathOpcode.End:
                        {
                            sink.EndChar();
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Multiplies every coordinate by factor in place and truncates each result to int. For
        /// relative values, the dropped fraction is carried into the next value on the same axis.
        /// flag is 0 at the start and after BeginDraw or EndDraw, 1 after a move and 2 after a
        /// segment pair. A pair takes the carry only when it follows a pair of its own kind: move
        /// after move, or segment pair after segment pair, including the later pairs of the same
        /// curve.
        /// </summary>
        public void Scale(double factor)
        {
            CommandNode temp = head;
            int flag = 0;
            int i, j = 0;
            double left = 0, top = 0, remainder;

            for (; temp != null; temp = temp.Next)
            {
                switch (temp.Opcode)
                {
                    case PathCommandList.PathOpcode.MoveBy:
                        if (flag == 1)
                        {
                            temp.Arguments[0] = (int)(remainder = ((int)temp.Arguments[0] * factor + left));
                            left = remainder - (int)temp.Arguments[0];

                            temp.Arguments[1] = (int)(remainder = ((int)temp.Arguments[1] * factor + top));
                            top = remainder - (int)temp.Arguments[1];
                        }
                        else
                        {
                            // A move that starts the list or follows a segment or draw boundary
                            // drops the pending fractions instead of adding them.
                            temp.Arguments[0] = (int)(remainder = ((int)temp.Arguments[0] * factor));
                            left = remainder - (int)temp.Arguments[0];

                            temp.Arguments[1] = (int)(remainder = ((int)temp.Arguments[1] * factor));
                            top = remainder - (int)temp.Arguments[1];

                            flag = 1;
                        }
                        break;
                    case PathCommandList.PathOpcode.MoveTo:
                        {
                            // An absolute move never takes a carry; the fraction it drops becomes
                            // the carry for a following MoveBy.
                            temp.Arguments[0] = (int)(remainder = ((int)temp.Arguments[0] * factor));
                            left = remainder - (int)temp.Arguments[0];

                            temp.Arguments[1] = (int)(remainder = ((int)temp.Arguments[1] * factor));
                            top = remainder - (int)temp.Arguments[1];

                            flag = 1;

                            break;
                        }
                    case PathCommandList.PathOpcode.LineBy:
                    case PathCommandList.PathOpcode.CurveBy:
                    case PathCommandList.PathOpcode.QuadBy:
                        {
                            // j is the number of x,y pairs: three for a cubic, two for a
                            // quadratic, one for a line.
                            if (temp.Opcode == PathCommandList.PathOpcode.CurveBy) j = 3;
                            else if (temp.Opcode == PathCommandList.PathOpcode.QuadBy) j = 2;
                            else j = 1;

                            for (i = 0; i < j * 2; i += 2)
                            {
                                if (flag == 2)
                                {
                                    // Example with factor 0.5: LineBy 3 then LineBy 3 gives 1.5,
                                    // stored as 1 with 0.5 carried, then 1.5 + 0.5 = 2.0, stored
                                    // as 2. The two steps sum to 3, as 6·0.5 does.
                                    temp.Arguments[i] = (int)(remainder = ((int)temp.Arguments[i] * factor + left));
                                    left = remainder - (int)temp.Arguments[i];

                                    temp.Arguments[i + 1] = (int)(remainder = ((int)temp.Arguments[i + 1] * factor + top));
                                    top = remainder - (int)temp.Arguments[i + 1];
                                }
                                else
                                {
                                    // The cast truncates toward zero, so a negative value leaves a
                                    // negative carry, for example -1.5 stored as -1 with -0.5
                                    // carried.
                                    temp.Arguments[i] = (int)(remainder = ((int)temp.Arguments[i] * factor));
                                    left = remainder - (int)temp.Arguments[i];

                                    temp.Arguments[i + 1] = (int)(remainder = ((int)temp.Arguments[i + 1] * factor));
                                    top = remainder - (int)temp.Arguments[i + 1];

                                    flag = 2;
                                }
                            }

                            j = 0;

                            break;
                        }
                    case PathCommandList.PathOpcode.Begin:
                        {
                            // Width and Bounds are truncated with no carry, and Bounds is scaled
                            // each time a Begin node is met.
                            temp.Arguments[0] = (int)((int)temp.Arguments[0] * factor);
                            for (int k = 0; k < 4; k++)
                            {
                                Bounds[k] = (int)(Bounds[k] * factor);
                            }
                            break;
                        }
                    case PathCommandList.PathOpcode.HintX:
                    case PathCommandList.PathOpcode.HintY:
                        {
                            // Both hint values are scaled and truncated on their own, with no
                            // carry.
                            temp.Arguments[0] = (int)((int)temp.Arguments[0] * factor);
                            temp.Arguments[1] = (int)((int)temp.Arguments[1] * factor);
                            break;
                        }
                    case PathCommandList.PathOpcode.BeginDraw:
                    case PathCommandList.PathOpcode.EndDraw:
                        {
                            // A draw boundary clears the state, so the next move or segment starts
                            // without a carry.
                            flag = 0;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Counts BeginDraw nodes with a full walk on every read.
        /// </summary>
        public int DrawCount
        {
            get
            {
                CommandNode temp = head;
                int count = 0;
                for (; temp != null; temp = temp.Next)
                    if (temp.Opcode == PathCommandList.PathOpcode.BeginDraw) count++;
                return count;
            }
        }

        /// <summary>
        /// Drops the nodes only; Bounds and Width keep their values.
        /// </summary>
        public void Reset()
        {
            head = tail = null;
        }

        /// <summary>
        /// Rebuilds the list in three passes over the old chain. The first pass copies Begin and
        /// HintX nodes in order, and the second copies HintY nodes. The third rewrites the path:
        /// original BeginDraw and EndDraw nodes are dropped and regenerated, moves are merged, and
        /// hint entries only advance counters. Moves with no segment after them are never written
        /// out.
        /// </summary>
        public void Normalize()
        {
            CommandNode temp;
            CommandNode nextTemp = head;

            // Only head is cleared. Append then starts a new chain, and the old nodes stay linked
            // through nextTemp, so the passes can walk them while new nodes are added.
            head = null;
            bool isPathBegun = false;
            // The totals count all hints of each kind. hintXCount and hintYCount count those seen
            // so far in the third pass, and the last values mark where the previous drawn run
            // began.
            int hintXTotal = 0, hintYTotal = 0;
            int hintXCount = 0, hintYCount = 0;
            int lastHintXCount = 0, lastHintYCount = 0;
            // maxx and maxy track the current point from 0,0; minx and miny hold the point where
            // the current run of moves began.
            int minx = 0, miny = 0, maxx = 0, maxy = 0;
            bool IsStartPath = false;
            int i, i0, i1;
            byte bit;
            byte[] mask;

            for (temp = nextTemp; temp != null; temp = temp.Next)
            {
                switch (temp.Opcode)
                {
                    case PathCommandList.PathOpcode.Begin:
                        {
                            Append(temp.Opcode, temp.Arguments);
                            break;
                        }
                    case PathCommandList.PathOpcode.HintX:
                        {
                            Append(temp.Opcode, temp.Arguments);
                            hintXTotal++;
                            break;
                        }
                }
            }

            temp = nextTemp;
            for (; temp != null; temp = temp.Next)
            {
                switch (temp.Opcode)
                {
                    case PathCommandList.PathOpcode.HintY:
                        {
                            Append(temp.Opcode, temp.Arguments);
                            hintYTotal++;
                            break;
                        }
                }
            }

            temp = nextTemp;

            for (; temp != null; temp = temp.Next)
            {
                switch (temp.Opcode)
                {
                    case PathCommandList.PathOpcode.MoveBy:
                        {
                            if (isPathBegun) { Append(PathCommandList.PathOpcode.EndDraw, null); isPathBegun = false; }

                            // Only the first move of a run records its start, so consecutive moves
                            // collapse into one. Example: at (10, 0), MoveBy(5, 5) and MoveBy(-2,
                            // 1) leave start (10, 0) and point (13, 6), so the next segment gets a
                            // single MoveBy(3, 6).
                            if (!IsStartPath)
                            {
                                miny = maxy;
                                minx = maxx;
                                IsStartPath = true;
                            }

                            maxx += (int)temp.Arguments[0];
                            maxy += (int)temp.Arguments[1];
                            break;
                        }
                    case PathCommandList.PathOpcode.MoveTo:
                        {
                            if (isPathBegun) { Append(PathCommandList.PathOpcode.EndDraw, null); isPathBegun = false; }

                            if (!IsStartPath)
                            {
                                miny = maxy;
                                minx = maxx;
                                IsStartPath = true;
                            }

                            // An absolute move only sets the point; the merged output is still a
                            // relative MoveBy from the run's start.
                            maxx = (int)temp.Arguments[0];
                            maxy = (int)temp.Arguments[1];
                            break;
                        }
                    case PathCommandList.PathOpcode.LineBy:
                        {
                            // The pending move is written only when a segment follows, so a path
                            // that starts with a segment and no move gets no MoveBy.
                            if (IsStartPath)
                            {
                                object[] o1 = new object[2];
                                o1[0] = (maxx - minx);
                                o1[1] = (maxy - miny);
                                Append(PathCommandList.PathOpcode.MoveBy, o1);

                                IsStartPath = false;
                            }

                            if (!isPathBegun)
                            {
                                Append(PathCommandList.PathOpcode.BeginDraw, null);
                                isPathBegun = true;

                                // A mask is added when the X or Y hints newly seen since the last
                                // run are some but not all of that kind. When each kind is either
                                // entirely new or not new at all, no mask is written.
                                if ((hintYCount - lastHintYCount) != hintYTotal && (hintYCount - lastHintYCount) != 0 ||
                                    ((hintXCount - lastHintXCount) != hintXTotal && (hintXCount - lastHintXCount) != 0))
                                {
                                    // The mask has one bit per hint, X hints first then Y, highest
                                    // bit first, after a leading byte that holds the count of mask
                                    // bytes. For example, 5 hints need ceil(5/8) = 1 byte, so the
                                    // array is 2 long with slot 0 set to 1.
                                    mask = new byte[i0 = (int)Math.Ceiling((hintXTotal + hintYTotal) / 8.0) + 1];
                                    mask[0] = (byte)(i0 - 1);
                                    for (i1 = 1; i1 < i0; i1++) mask[i1] = 0;

                                    bit = 128;
                                    for (i = 0; i < hintXTotal; i++)
                                    {
                                        if (i % 8 == 0) bit = 128;
                                        // Example: with 3 X and 2 Y hints, where X hints 1 and 2
                                        // and Y hint 0 are new, bits 64, 32 and 16 are set, so
                                        // mask[1] is 112.
                                        if (i >= lastHintXCount && i < hintXCount)
                                            mask[i / 8 + 1] |= bit;
                                        bit /= 2;
                                    }

                                    // bit is reset only at multiples of 8, so the Y bits continue
                                    // right after the last X bit within the same byte.
                                    for (i = hintXTotal; i < hintXTotal + hintYTotal; i++)
                                    {
                                        if (i % 8 == 0) bit = 128;
                                        if (i >= lastHintYCount + hintXTotal && i < hintYCount + hintXTotal)
                                            mask[i / 8 + 1] |= bit;
                                        bit /= 2;
                                    }

                                    // Boxed as bytes, which is the type Replay casts mask entries
                                    // back to.
                                    object[] o = new object[mask.Length];
                                    for (i1 = 0; i1 < mask.Length; i1++)
                                        o[i1] = mask[i1];

                                    Append(PathCommandList.PathOpcode.BitRun, o);
                                }
                                // Hints counted up to here belong to this run; the next run's mask
                                // covers only those that come after.
                                lastHintXCount = hintXCount;
                                lastHintYCount = hintYCount;
                            }

                            Append(temp.Opcode, temp.Arguments);

                            maxx += (int)temp.Arguments[0];
                            maxy += (int)temp.Arguments[1];

                            break;
                        }
                    case PathCommandList.PathOpcode.CurveBy:
                        {
                            if (IsStartPath)
                            {
                                object[] o1 = new object[2];
                                o1[0] = (maxx - minx);
                                o1[1] = (maxy - miny);
                                Append(PathCommandList.PathOpcode.MoveBy, o1);

                                IsStartPath = false;
                            }

                            if (!isPathBegun)
                            {
                                Append(PathCommandList.PathOpcode.BeginDraw, null);
                                isPathBegun = true;

                                if ((hintYCount - lastHintYCount) != hintYTotal && (hintYCount - lastHintYCount) != 0 ||
                                    ((hintXCount - lastHintXCount) != hintXTotal && (hintXCount - lastHintXCount) != 0))
                                {
                                    mask = new byte[i0 = (int)Math.Ceiling((hintXTotal + hintYTotal) / 8.0) + 1];
                                    mask[0] = (byte)(i0 - 1);
                                    for (i1 = 1; i1 < i0; i1++) mask[i1] = 0;

                                    bit = 128;
                                    for (i = 0; i < hintXTotal; i++)
                                    {
                                        if (i % 8 == 0) bit = 128;
                                        if (i >= lastHintXCount && i < hintXCount)
                                            mask[i / 8 + 1] |= bit;
                                        bit /= 2;
                                    }

                                    for (i = hintXTotal; i < hintXTotal + hintYTotal; i++)
                                    {
                                        if (i % 8 == 0) bit = 128;
                                        if (i >= lastHintYCount + hintXTotal && i < hintYCount + hintXTotal)
                                            mask[i / 8 + 1] |= bit;
                                        bit /= 2;
                                    }

                                    object[] o = new object[mask.Length];
                                    for (i1 = 0; i1 < mask.Length; i1++)
                                        o[i1] = mask[i1];

                                    Append(PathCommandList.PathOpcode.BitRun, o);
                                }
                                lastHintXCount = hintXCount;
                                lastHintYCount = hintYCount;
                            }

                            Append(temp.Opcode, temp.Arguments);

                            // Advances the tracked point by the sum of the three relative pairs,
                            // reaching the curve's end.
                            maxx += (int)temp.Arguments[0] + (int)temp.Arguments[2] + (int)temp.Arguments[4];
                            maxy += (int)temp.Arguments[1] + (int)temp.Arguments[3] + (int)temp.Arguments[5];
                            break;
                        }
                    case PathCommandList.PathOpcode.QuadBy:
                        {
                            if (IsStartPath)
                            {
                                object[] o1 = new object[2];
                                o1[0] = (maxx - minx);
                                o1[1] = (maxy - miny);
                                Append(PathCommandList.PathOpcode.MoveBy, o1);

                                IsStartPath = false;
                            }

                            if (!isPathBegun)
                            {
                                Append(PathCommandList.PathOpcode.BeginDraw, null);
                                isPathBegun = true;

                                // Unlike lines and cubics, a quadratic writes a mask whenever
                                // either kind is not entirely new. This includes a mask with no
                                // bits set when hints exist but none are new.
                                if ((hintYCount - lastHintYCount) != hintYTotal || (hintXCount - lastHintXCount) != hintXTotal)
                                {
                                    mask = new byte[i0 = (int)Math.Ceiling((hintXTotal + hintYTotal) / 8.0) + 1];
                                    mask[0] = (byte)(i0 - 1);
                                    for (i1 = 1; i1 < i0; i1++) mask[i1] = 0;

                                    bit = 128;
                                    for (i = 0; i < hintXTotal; i++)
                                    {
                                        if (i % 8 == 0) bit = 128;
                                        if (i >= lastHintXCount && i < hintXCount)
                                            mask[i / 8 + 1] |= bit;
                                        bit /= 2;
                                    }

                                    for (i = hintXTotal; i < hintXTotal + hintYTotal; i++)
                                    {
                                        if (i % 8 == 0) bit = 128;
                                        if (i >= lastHintYCount + hintXTotal && i < hintYCount + hintXTotal)
                                            mask[i / 8 + 1] |= bit;
                                        bit /= 2;
                                    }

                                    object[] o = new object[mask.Length];
                                    for (i1 = 0; i1 < mask.Length; i1++) o[i1] = mask[i1];
                                    Append(PathCommandList.PathOpcode.BitRun, o);
                                }

                                lastHintXCount = hintXCount;
                                lastHintYCount = hintYCount;
                            }

                            Append(temp.Opcode, temp.Arguments);

                            maxx += (int)temp.Arguments[0] + (int)temp.Arguments[2];
                            maxy += (int)temp.Arguments[1] + (int)temp.Arguments[3];

                            break;
                        }
                    case PathCommandList.PathOpcode.BitRun:
                    case PathCommandList.PathOpcode.ByteRun:
                        {
                            // An existing mask run opens a drawn run if none is open, so it always
                            // lands after a BeginDraw.
                            if (!isPathBegun) { Append(PathCommandList.PathOpcode.BeginDraw, null); isPathBegun = true; }
                            Append(temp.Opcode, temp.Arguments);
                            break;
                        }
                    case PathCommandList.PathOpcode.End:
                        {
                            // Any open run is closed with EndDraw before the End node, which is
                            // written with null arguments.
                            if (isPathBegun) Append(PathCommandList.PathOpcode.EndDraw, null);

                            Append(PathCommandList.PathOpcode.End, null);

                            break;
                        }
                    case PathCommandList.PathOpcode.HintX:
                        {
                            // Hint nodes were already copied in the first two passes; here they
                            // only count toward the next run's mask.
                            hintXCount++;
                            break;
                        }
                    case PathCommandList.PathOpcode.HintY:
                        {
                            hintYCount++;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Normalizes the list in place, so it stays normalized after this call; a null stream
        /// returns before anything changes.
        /// </summary>
        public void ReplayFlattened(Stream stream)
        {
            if (stream == null) return;

            Normalize();

            PathEncoder temp = new PathEncoder(stream, 1.0, false);
            Replay(temp);
        }

        /// <summary>
        /// Same steps as ReplayFlattened, but the normalized list is replayed through a
        /// CharStringEncoder.
        /// </summary>
        public void ReplayFromStream(Stream stream)
        {
            if (stream == null) return;

            Normalize();

            CharStringEncoder temp = new CharStringEncoder(stream);
            Replay(temp);
        }
    }
}
