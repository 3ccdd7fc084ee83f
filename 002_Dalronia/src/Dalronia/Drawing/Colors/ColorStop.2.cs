namespace Dalronia.Drawing.Colors
{
    /// <summary>
    /// Offset along the gradient, with separate colours before and after it so a stop can mark a
    /// hard change.
    /// </summary>
    public class ColorStop
    {
        private double offset;
        private ColorValue startColor;
        private ColorValue endColor;

        public ColorStop(double offset, ColorValue startColor, ColorValue endColor)
        {
            this.offset = offset;
            this.startColor = startColor;
            this.endColor = endColor;
        }

        public double Offset
        {
            get { return offset; }
            // Settable so merged stops can be moved, as the normalizer does for the last stop.
            set { offset = value; }
        }

        public ColorValue StartColor
        {
            get { return startColor; }
            set { startColor = value; }
        }

        public ColorValue EndColor
        {
            get { return endColor; }
            set { endColor = value; }
        }

        /// <summary>
        /// The offset, under the name the renderers read it by.
        /// </summary>
        public double Position
        {
            get { return offset; }
            set { offset = value; }
        }

        /// <summary>
        /// The colour leaving this stop, under the name the renderers read it by.
        /// </summary>
        public ColorValue Out
        {
            get { return endColor; }
            set { endColor = value; }
        }
    }
}
