/*
 * Describes a calibrated RGB color space that has three components, each ranging from 0 to 1. The
 * constructor stores four calibration arrays: white point, black point, gamma and matrix. The
 * properties expose those arrays, and equality and hashing are built from them.
 */
using System;

namespace Dalronia.Drawing.Colors
{
    /// <summary>
    /// Specifies additional calibration information to use when interpreting the components color values.
    /// </summary>
    internal class CalRGB : CieBasedColorSpace
    {
        private readonly double[] whitePoint;
        private readonly double[] blackPoint;
        private readonly double[] gamma;
        private readonly double[] matrix;

        /// <summary>
        /// The base receives one min/max pair of 0 and 1 for each component. The arrays are stored
        /// as given and not copied, so later changes by the caller also alter this color space and
        /// its hash.
        /// </summary>
        public CalRGB(double[] whitePoint, double[] blackPoint, double[] gamma, double[] matrix)
            : base(new double[] { 0, 1, 0, 1, 0, 1 })
        {
            this.whitePoint = whitePoint;
            this.blackPoint = blackPoint;
            this.gamma = gamma;
            this.matrix = matrix;
        }

        public override bool IsSupported { get { return true; } }

        public override int NumberOfComponents { get { return 3; } }

        public override ColorSpace3 Type { get { return ColorSpace3.CalRGB; } }

        public override bool Equals(ColorSpace2 other)
        {
            CalRGB color = other as CalRGB;
            if (ReferenceEquals(color, null))
                return false;
            if (ReferenceEquals(color, this))
                return true;
            // Two CalRGB spaces match only when all four arrays match through Utils.Equals. A
            // different color space type gives false.
            return Utils.Equals(whitePoint, color.whitePoint) &&
                Utils.Equals(blackPoint, color.blackPoint) &&
                Utils.Equals(gamma, color.gamma) &&
                Utils.Equals(matrix, color.matrix);
        }

        public override int GetHashCode()
        {
            // The four array hashes are combined with XOR.
            return Utils.GetHashCode(whitePoint) ^
                Utils.GetHashCode(blackPoint) ^
                Utils.GetHashCode(gamma) ^
                Utils.GetHashCode(matrix);
        }

        public double[] WhitePoint { get { return whitePoint; } }
        public double[] BlackPoint { get { return blackPoint; } }
        public double[] Gamma { get { return gamma; } }
        public double[] Matrix { get { return matrix; } }
    }
}
