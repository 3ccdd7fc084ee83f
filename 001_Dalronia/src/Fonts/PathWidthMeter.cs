/*
 * Captures only the advance width passed to Begin and ignores every path and hint call, giving a
 * glyph's width without building or measuring its outline.
 */
namespace Dalronia.Fonts
{
    internal class PathWidthMeter : CharStringSink
    {
        private int width;

        public int Width { get { return width; } }

        public override void RMoveTo(int dx, int dy) { ; }

        public override void MoveTo(int x, int y) { ; }

        public override void RLineTo(int dx, int dy) { ; }

        public override void RCurveTo(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3) { ; }

        public override void CurveTo(int dx1, int dy1, int dx2, int dy2) { ; }

        public override void ClosePath() { ; }

        public override void ClosePathMarker() { ; }

        public override void Begin(int width, int[] bounds) { this.width = width; }

        public override void Begin(int width) { this.width = width; }

        /// <summary>
        /// Begin without a width reports 0, and every Begin overwrites the value left by the
        /// previous glyph.
        /// </summary>
        public override void Begin() { width = 0; }

        public override void EndChar() { ; }

        public override void HStem(int y, int dy) { ; }

        public override void VStem(int x, int dx) { ; }

        public override void HintMask(byte[] mask, byte length) { ; }

        public override void CounterMask(byte[] mask, byte length) { ; }

        public override void Restore() { ; }

        public override void Save() { ; }
    }
}
