/*
 * Turns a sequence of glyph-drawing calls into Type 2 charstring bytes. A charstring interpreter
 * drives a CharStringSink through hint calls, a Begin/EndChar pair and path calls (moves, lines,
 * curves). The base class keeps the current point and an Emitting flag that Save and Restore
 * toggle, so a run of calls can move the pen without producing output. CharStringEncoder scales
 * every incoming coordinate by its scale factor and keeps the current point in scaled units. It
 * picks the shortest move or line operator and writes each operand through WriteNumber ahead of
 * the operator byte.
 */
using System.IO;

#pragma warning disable 1591,1573

namespace Dalronia.Fonts
{
    /**
    * Receiver of the path and hint operators produced while a charstring is executed.
    */
    internal abstract class CharStringSink
    {
        public bool Emit;
        /// <summary>
        /// When false, drawing calls still advance the current point but write nothing. The
        /// constructor and Restore set it to true, and Save sets it to false.
        /// </summary>
        internal bool Emitting;
        /**
        * Saved point x coordinate
        */
        protected int SavedX;
        /**
        * Saved point y coordinate
        */
        protected int SavedY;
        /**
        * Current point x coordinate
        */
        protected int CurrentX;
        /**
        * Current point y coordinate
        */
        protected int CurrentY;

        /// <summary>
        /// The relative calls take deltas from the current point, while MoveTo takes an absolute
        /// position.
        /// </summary>
        public abstract void RMoveTo(int dx, int dy);
        public abstract void MoveTo(int x, int y);
        public abstract void RLineTo(int dx, int dy);
        public abstract void RCurveTo(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3);
        public abstract void CurveTo(int dx1, int dy1, int dx2, int dy2);
        public abstract void ClosePath();
        public abstract void ClosePathMarker();
        public abstract void Begin(int width, int[] bounds);
        public abstract void Begin(int width);
        public abstract void Begin();
        public abstract void EndChar();
        public abstract void HStem(int y, int dy);
        public abstract void VStem(int x, int dx);
        public abstract void HintMask(byte[] mask, byte length);
        public abstract void CounterMask(byte[] mask, byte length);
        public CharStringSink()
        {
            Emitting = true;
        }
        public virtual int GetCurrentX()
        {
            return CurrentX;
        }
        public virtual int GetCurrentY()
        {
            return CurrentY;
        }
        /// <summary>
        /// Undoes Save: it returns the current point to the saved one and turns output back on. Any
        /// calls made between the two therefore move the pen only temporarily and leave no bytes.
        /// </summary>
        public virtual void Restore()
        {
            CurrentX = SavedX;
            CurrentY = SavedY;
            Emitting = true;
        }
        public virtual void Save()
        {
            SavedX = CurrentX;
            SavedY = CurrentY;
            Emitting = false;
        }
        /// <summary>
        /// Shifts the current point directly and writes nothing, whatever the state of Emitting.
        /// </summary>
        internal void Offset(int dx, int dy)
        {
            CurrentX += dx;
            CurrentY += dy;
        }
    }

    /**
    * Writes the received operators as Type 2 charstring bytes to a stream.
    */
    internal class CharStringEncoder : CharStringSink
    {
        /// <summary>
        /// Only the Begin overloads check this flag, to decide whether the width operand is
        /// written. Stem and mask calls ignore it.
        /// </summary>
        private bool emitHints;
        /// <summary>
        /// Multiplier applied to every incoming coordinate before it is stored or written. The
        /// current point is held in scaled units, and GetCurrentX/GetCurrentY divide the scale back
        /// out.
        /// </summary>
        private double scale;
        private int startX;
        private int startY;
        /// <summary>
        /// True until the first MoveTo after construction or after EndChar. That MoveTo records
        /// startX/startY and clears the flag.
        /// </summary>
        private bool newPath;
        private Stream output;

        public CharStringEncoder(Stream stream)
        {
            output = stream;
            CurrentX = 0;
            CurrentY = 0;
            newPath = true;
            scale = 1.0;
            emitHints = true;
        }

        public CharStringEncoder(Stream stream, double scale)
        {
            output = stream;
            CurrentX = 0;
            CurrentY = 0;
            newPath = true;
            this.scale = scale;
            emitHints = true;
        }

        public void SetEmitHints(bool value)
        {
            emitHints = value;
        }

        public void SetOutput(Stream stream)
        {
            output = stream;
        }

        public override void RMoveTo(int dx, int dy)
        {
            // The cast truncates toward zero. With scale 0.5, dx 3 becomes 1 and dx -3 becomes -1.
            dx = (int)(dx * scale);
            dy = (int)(dy * scale);
            // The point advances before the Emitting check, so suppressed moves still move the
            // pen.
            CurrentX += dx;
            CurrentY += dy;
            if (!Emitting)
            {
                return;
            }
            byte[] op = new byte[1];
            // A zero component lets a one-operand operator replace rmoveto. (0, 40) writes 40 then
            // vmoveto, and (40, 0) writes 40 then hmoveto. When both are zero, the vmoveto branch
            // is taken with operand 0.
            if (dx == 0)
            {
                WriteNumber(dy);
                op[0] = 4; //vmoveto
                output.Write(op, 0, 1);
                return;
            }
            if (dy == 0)
            {
                WriteNumber(dx);
                op[0] = 22; //hmoveto
                output.Write(op, 0, 1);
                return;
            }
            WriteNumber(dx);
            WriteNumber(dy);
            op[0] = 21; //rmoveto
            output.Write(op, 0, 1);
        }

        public override void RLineTo(int dx, int dy)
        {
            dx = (int)(dx * scale);
            dy = (int)(dy * scale);
            CurrentX += dx;
            CurrentY += dy;
            if (!Emitting)
            {
                return;
            }
            byte[] op = new byte[1];
            // Picks between vlineto, hlineto and rlineto by the same rule as RMoveTo, so a purely
            // vertical or horizontal line costs one operand.
            if (dx == 0)
            {
                WriteNumber(dy);
                op[0] = 7; //vlineto
                output.Write(op, 0, 1);
                return;
            }
            if (dy == 0)
            {
                WriteNumber(dx);
                op[0] = 6; //hlineto
                output.Write(op, 0, 1);
                return;
            }
            WriteNumber(dx);
            WriteNumber(dy);
            op[0] = 5; //rlineto
            output.Write(op, 0, 1);
        }

        public override void EndChar()
        {
            if (!Emitting)
            {
                return;
            }
            // Writes endchar and sets newPath, so the next MoveTo records a fresh start point.
            output.WriteByte((byte)14);
            newPath = true;
        }

        public override void MoveTo(int x, int y)
        {
            x = (int)(x * scale);
            y = (int)(y * scale);
            // Unlike the relative calls, MoveTo returns before updating the current point when
            // output is off.
            if (!Emitting)
            {
                return;
            }
            // The absolute target becomes an rmoveto delta from the current point. At (100, 50)
            // and scale 1, MoveTo(120, 50) writes 20 and 0, then rmoveto.
            WriteNumber(x - CurrentX);
            WriteNumber(y - CurrentY);
            byte[] op = new byte[1];
            op[0] = 21; //rmoveto
            output.Write(op, 0, 1);
            CurrentX = x;
            CurrentY = y;
            if (newPath)
            {
                startX = x;
                startY = y;
                newPath = false;
            }
        }

        /// <summary>
        /// Writes nothing, so no width operand is produced.
        /// </summary>
        public override void Begin()
        {
        }

        public override void Begin(int width)
        {
            if (!Emitting)
            {
                return;
            }
            if (emitHints)
            {
                // The width goes out as a bare operand with no operator of its own. It therefore
                // becomes the leading argument of the first stem, mask or move operator that
                // follows.
                WriteNumber((int)(width * scale));
            }
        }

        /// <summary>
        /// The bounds array is ignored, so the output is the same as Begin(width).
        /// </summary>
        public override void Begin(int width, int[] bounds)
        {
            if (!Emitting)
            {
                return;
            }
            if (emitHints)
            {
                WriteNumber((int)(width * scale));
            }
        }

        public override void VStem(int x, int dx)
        {
            if (!Emitting)
            {
                return;
            }
            // Stem operands are scaled but do not change the current point.
            WriteNumber((int)(x * scale));
            WriteNumber((int)(dx * scale));
            byte[] op = new byte[1];
            op[0] = 3; //vstem
            output.Write(op, 0, 1);
        }

        public override void HStem(int y, int dy)
        {
            if (!Emitting)
            {
                return;
            }
            WriteNumber((int)(y * scale));
            WriteNumber((int)(dy * scale));
            byte[] op = new byte[1];
            op[0] = 1; //hstem
            output.Write(op, 0, 1);
        }

        public override void HintMask(byte[] mask, byte length)
        {
            if (!Emitting)
            {
                return;
            }
            byte[] op = new byte[1];
            op[0] = 19; //hintmask
            output.Write(op, 0, 1);
            // Exactly length mask bytes follow the operator byte. The caller supplies a count that
            // matches the declared stems.
            output.Write(mask, 0, (int)length);
        }

        public override void CounterMask(byte[] mask, byte length)
        {
            if (!Emitting)
            {
                return;
            }
            byte[] op = new byte[1];
            op[0] = 20; //cntrmask
            output.Write(op, 0, 1);
            output.Write(mask, 0, (int)length);
        }

        public override void RCurveTo(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3)
        {
            dx1 = (int)(dx1 * scale);
            dy1 = (int)(dy1 * scale);
            dx2 = (int)(dx2 * scale);
            dy2 = (int)(dy2 * scale);
            dx3 = (int)(dx3 * scale);
            dy3 = (int)(dy3 * scale);
            // The point advances by the sum of the three deltas, which is the curve's end point.
            CurrentX += dx1 + dx2 + dx3;
            CurrentY += dy1 + dy2 + dy3;
            if (!Emitting)
            {
                return;
            }
            WriteNumber(dx1);
            WriteNumber(dy1);
            WriteNumber(dx2);
            WriteNumber(dy2);
            WriteNumber(dx3);
            WriteNumber(dy3);
            byte[] op = new byte[1];
            op[0] = 8; //rrcurveto
            output.Write(op, 0, 1);
        }

        public override void CurveTo(int dx1, int dy1, int dx2, int dy2)
        {
            // Raises a quadratic segment, given as two control deltas, to a cubic. The cubic
            // deltas are 2/3 of the first, 1/3 of their sum, and 2/3 of the second. restX/restY
            // gather what integer division drops, so the three deltas still add up to dx1 + dx2.
            // Example: dx1 = 10 and dx2 = 5 give 6, 5 and 3 with a remainder of 1. The third delta
            // becomes 4, and the total stays 15.
            int restX = dx1 + dx2 - 2 * dx1 / 3 - (dx1 + dx2) / 3 - 2 * dx2 / 3;
            int restY = dy1 + dy2 - 2 * dy1 / 3 - (dy1 + dy2) / 3 - dy2 * 2 / 3;
            RCurveTo(2 * dx1 / 3, 2 * dy1 / 3, (dx1 + dx2) / 3, (dy1 + dy2) / 3, 2 * dx2 / 3 + restX, 2 * dy2 / 3 + restY);
        }

        /// <summary>
        /// Type 2 charstrings close each subpath implicitly at the next move, so nothing is
        /// written.
        /// </summary>
        public override void ClosePath()
        {
        }

        public override void ClosePathMarker()
        {
        }

        /// <summary>
        /// Places the current point without writing anything. The values are stored as given, which
        /// means they are already in scaled units.
        /// </summary>
        public void SetCurrentPoint(int x, int y)
        {
            CurrentX = x;
            CurrentY = y;
        }

        public void SetScale(double value)
        {
            scale = value;
        }

        /// <summary>
        /// Encodes an integer operand in the shortest Type 2 charstring number format. Values from
        /// -107 to 107 take one byte (value + 139, so 0 becomes 139). Values 108..1131 and
        /// -1131..-108 take two bytes: 200 gives 247, 92 and -200 gives 251, 92. Other 16-bit
        /// values are byte 28 followed by the big-endian two's-complement word.
        /// </summary>
        private void WriteNumber(int value)
        {
            byte[] buffer = new byte[5];
            if (value >= -107 && value <= 107)
            {
                buffer[0] = (byte)(value + 139);
                output.Write(buffer, 0, 1);
                return;
            }
            if (value >= 108 && value <= 1131)
            {
                buffer[0] = (byte)((value - 108) / 256 + 247);
                buffer[1] = (byte)((value - 108) % 256);
                output.Write(buffer, 0, 2);
                return;
            }
            if (value >= -1131 && value <= -108)
            {
                buffer[0] = (byte)(-(value + 108) / 256 + 251);
                buffer[1] = (byte)(-(value + 108) % 256);
                output.Write(buffer, 0, 2);
                return;
            }
            if (value >= -32768 && value <= 32767)
            {
                ushort word = (ushort)value;
                buffer[0] = 28;
                output.Write(buffer, 0, 1);
                buffer[0] = (byte)(word / 256);
                buffer[1] = (byte)(word % 256);
                output.Write(buffer, 0, 2);
                return;
            }
            // Values outside 16 bits are clamped. The extreme 5-byte form is written, positive or
            // negative depending on the sign.
            buffer[0] = 255;
            if (value > 0)
            {
                buffer[1] = 127;
                buffer[2] = 255;
                buffer[3] = 255;
                buffer[4] = 255;
            }
            else
            {
                buffer[1] = 128;
                buffer[2] = 0;
                buffer[3] = 0;
                buffer[4] = 0;
            }
            output.Write(buffer, 0, 5);
        }

        public Stream OutputStream
        {
            get
            {
                return output;
            }
            set
            {
                output = value;
            }
        }

        public override int GetCurrentX()
        {
            // Divides by scale to report the point in unscaled units. Truncation can lose a unit
            // on a round trip.
            return (int)(CurrentX / scale);
        }

        public override int GetCurrentY()
        {
            return (int)(CurrentY / scale);
        }
    }

    /// <summary>
    /// An outline point with a flag telling whether it lies on the curve or off it.
    /// </summary>
    internal struct CharPoint
    {
        public int X;
        public int Y;
        public bool OnCurve;
        public CharPoint(int x, int y, bool onCurve)
        {
            X = x;
            Y = y;
            OnCurve = onCurve;
        }
    }
}
