/*
 * Records every sink call as a node in Commands, keeping relative offsets as given, while tracking
 * the pen and a box over every point it passes, curve control points included. A Bézier curve lies
 * inside the hull of its control points, so this box encloses the drawn segments but can be wider
 * than the true extent. Each Begin resets the pen to 0,0 and sets First again. EndChar appends End
 * and then copies the box and width into Commands, so Commands must be assigned before any call
 * and its Bounds are current only after EndChar.
 */
namespace Dalronia.Fonts
{
    using System.Linq;

    internal class PathRecorder2 : CharStringSink
    {
        /// <summary>
        /// Must be set by the caller; no member here creates it.
        /// </summary>
        public PathCommandList Commands;

        /// <summary>
        /// First is set at the start of each glyph, so the bounds are seeded from the first
        /// recorded point.
        /// </summary>
        private bool First = true;
        private int Width = 0;
        /// <summary>
        /// Stored as [minX, minY, maxX, maxY]. It carries over between glyphs until First seeds it
        /// again.
        /// </summary>
        private int[] bounds;

        public PathRecorder2()
        {
            bounds = new int[4];
        }

        /// <summary>
        /// Moves only shift the pen; the point they reach enters the box when a segment starts from
        /// it.
        /// </summary>
        public override void RMoveTo(int dx, int dy)
        {
            CurrentX += dx;
            CurrentY += dy;
            Commands.Append(PathCommandList.PathOpcode.MoveBy, new object[] { dx, dy });
        }

        public override void MoveTo(int x, int y)
        {
            CurrentX = x;
            CurrentY = y;
            Commands.Append(PathCommandList.PathOpcode.MoveTo, new object[] { x, y });
        }

        public override void RLineTo(int dx, int dy)
        {
            if (First)
            {
                First = false;
                bounds[0] = bounds[2] = CurrentX;
                bounds[1] = bounds[3] = CurrentY;
            }
            else
            {
                // Folds in the start point, which a preceding move may have placed outside the
                // box.
                if (CurrentX < bounds[0]) bounds[0] = CurrentX;
                if (CurrentX > bounds[2]) bounds[2] = CurrentX;
                if (CurrentY < bounds[1]) bounds[1] = CurrentY;
                if (CurrentY > bounds[3]) bounds[3] = CurrentY;
            }

            CurrentX += dx;
            CurrentY += dy;

            if (CurrentX < bounds[0]) bounds[0] = CurrentX;
            if (CurrentX > bounds[2]) bounds[2] = CurrentX;
            if (CurrentY < bounds[1]) bounds[1] = CurrentY;
            if (CurrentY > bounds[3]) bounds[3] = CurrentY;

            Commands.Append(PathCommandList.PathOpcode.LineBy, new object[] { dx, dy });
        }

        public override void RCurveTo(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3)
        {
            if (First)
            {
                First = false;
                bounds[0] = bounds[2] = CurrentX;
                bounds[1] = bounds[3] = CurrentY;
            }
            else
            {
                if (CurrentX < bounds[0]) bounds[0] = CurrentX;
                if (CurrentX > bounds[2]) bounds[2] = CurrentX;
                if (CurrentY < bounds[1]) bounds[1] = CurrentY;
                if (CurrentY > bounds[3]) bounds[3] = CurrentY;
            }

            // Each control point is folded in as the pen steps through it, so the box holds the
            // whole control polygon, not just the curve.
            CurrentX += dx1;
            CurrentY += dy1;

            if (CurrentX < bounds[0]) bounds[0] = CurrentX;
            if (CurrentX > bounds[2]) bounds[2] = CurrentX;
            if (CurrentY < bounds[1]) bounds[1] = CurrentY;
            if (CurrentY > bounds[3]) bounds[3] = CurrentY;

            CurrentX += dx2;
            CurrentY += dy2;

            if (CurrentX < bounds[0]) bounds[0] = CurrentX;
            if (CurrentX > bounds[2]) bounds[2] = CurrentX;
            if (CurrentY < bounds[1]) bounds[1] = CurrentY;
            if (CurrentY > bounds[3]) bounds[3] = CurrentY;

            CurrentX += dx3;
            CurrentY += dy3;

            if (CurrentX < bounds[0]) bounds[0] = CurrentX;
            if (CurrentX > bounds[2]) bounds[2] = CurrentX;
            if (CurrentY < bounds[1]) bounds[1] = CurrentY;
            if (CurrentY > bounds[3]) bounds[3] = CurrentY;

            Commands.Append(PathCommandList.PathOpcode.CurveBy, new object[] { dx1, dy1, dx2, dy2, dx3, dy3 });
        }

        public override void CurveTo(int dx1, int dy1, int dx2, int dy2)
        {
            if (First)
            {
                First = false;
                bounds[0] = bounds[2] = CurrentX;
                bounds[1] = bounds[3] = CurrentY;
            }
            else
            {
                if (CurrentX < bounds[0]) bounds[0] = CurrentX;
                if (CurrentX > bounds[2]) bounds[2] = CurrentX;
                if (CurrentY < bounds[1]) bounds[1] = CurrentY;
                if (CurrentY > bounds[3]) bounds[3] = CurrentY;
            }

            CurrentX += dx1;
            CurrentY += dy1;
            if (CurrentX < bounds[0]) bounds[0] = CurrentX;
            if (CurrentX > bounds[2]) bounds[2] = CurrentX;
            if (CurrentY < bounds[1]) bounds[1] = CurrentY;
            if (CurrentY > bounds[3]) bounds[3] = CurrentY;

            CurrentX += dx2;
            CurrentY += dy2;
            if (CurrentX < bounds[0]) bounds[0] = CurrentX;
            if (CurrentX > bounds[2]) bounds[2] = CurrentX;
            if (CurrentY < bounds[1]) bounds[1] = CurrentY;
            if (CurrentY > bounds[3]) bounds[3] = CurrentY;

            // The two relative pairs are stored in order; Normalize and Replay read them back as
            // QuadBy arguments.
            Commands.Append(PathCommandList.PathOpcode.QuadBy, new object[] { dx1, dy1, dx2, dy2 });
        }

        public override void ClosePath()
        {
            Commands.Append(PathCommandList.PathOpcode.BeginDraw, null);
        }

        public override void ClosePathMarker()
        {
            Commands.Append(PathCommandList.PathOpcode.EndDraw, null);
        }

        /// <summary>
        /// Starts a glyph at the origin. The Begin node stores only the width, because
        /// PathCommandList keeps bounds in its own field.
        /// </summary>
        public override void Begin(int width, int[] bounds)
        {
            First = true;
            CurrentX = 0;
            CurrentY = 0;

            Width = width;

            Commands.Append(PathCommandList.PathOpcode.Begin, new object[] { width });
        }

        public override void Begin(int width)
        {
            First = true;
            CurrentX = 0;
            CurrentY = 0;

            Width = width;

            Commands.Append(PathCommandList.PathOpcode.Begin, new object[] { width });
        }

        public override void Begin()
        {
            First = true;
            CurrentX = 0;
            CurrentY = 0;

            Width = 0;

            Commands.Append(PathCommandList.PathOpcode.Begin, new object[] { 0 });
        }

        /// <summary>
        /// Copies the box by value into Commands.Bounds, so later changes to this recorder's box
        /// reach the list only at the next EndChar.
        /// </summary>
        public override void EndChar()
        {
            Commands.Append(PathCommandList.PathOpcode.End, null);

            for (int i = 0; i < 4; i++)
            {
                Commands.Bounds[i] = bounds[i];
            }
            Commands.Width = Width;
        }

        public override void HStem(int y, int dy)
        {
            Commands.Append(PathCommandList.PathOpcode.HintX, new object[] { y, dy });
        }

        public override void VStem(int x, int dx)
        {
            Commands.Append(PathCommandList.PathOpcode.HintY, new object[] { x, dx });
        }

        /// <summary>
        /// Slot 0 gets the length as a boxed byte, followed by the first length bytes of mask, so
        /// mask must hold at least that many.
        /// </summary>
        public override void HintMask(byte[] mask, byte length)
        {
            object[] o = new object[length + 1];
            for (int i = 1; i <= length; i++)
                o[i] = mask[i - 1];

            o[0] = length;

            Commands.Append(PathCommandList.PathOpcode.BitRun, o);
        }

        public override void CounterMask(byte[] mask, byte length)
        {
            object[] o = new object[length + 1];
            for (int i = 1; i <= length; i++)
                o[i] = mask[i - 1];

            o[0] = length;

            Commands.Append(PathCommandList.PathOpcode.ByteRun, o);
        }

        /// <summary>
        /// Only the pen and Emitting are saved and restored; commands are still appended between
        /// Save and Restore.
        /// </summary>
        public override void Restore()
        {
            CurrentX = SavedX;
            CurrentY = SavedY;
            Emitting = true;
        }

        public override void Save()
        {
            SavedX = CurrentX;
            SavedY = CurrentY;
            Emitting = false;
        }
    }
}
