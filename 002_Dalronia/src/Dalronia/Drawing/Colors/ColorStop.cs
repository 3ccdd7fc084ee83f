/*
 * Holds a position on a gradient with the color arriving at that point and the color leaving it.
 * Because the two colors are separate, a stop can mark a sharp change.
 */
namespace Dalronia.Drawing.Colors
{
    internal class ColorStop
    {
        private double position;
        private ColorValue startColor;
        private ColorValue endColor;

        public ColorStop(double position, ColorValue startColor, ColorValue endColor)
        {
            this.position = position;
            this.startColor = startColor;
            this.endColor = endColor;
        }

        public double Position
        {
            get { return position; }
            set { position = value; }
        }

        public ColorValue StartColor
        {
            get { return startColor; }
            set { startColor = value; }
        }

        /// <summary>
        /// Out reads and writes the leaving color, which is stored in endColor.
        /// </summary>
        public ColorValue Out
        {
            get { return endColor; }
            set { endColor = value; }
        }
    }
}
