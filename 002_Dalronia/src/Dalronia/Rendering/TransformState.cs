/*
 * Pairs a bounding box with an affine transform. Both are set once by the constructor and only
 * read afterwards.
 */
using Dalronia.Drawing;
using AffineTransform = Dalronia.Drawing.Matrix2;
using ExportOptions = Dalronia.BoundingBox;

namespace Dalronia.Rendering
{
    /// <summary>
    /// Holds a bounding area together with its transformation.
    /// </summary>
    internal class TransformState
    {
        private ExportOptions _bounds;
        private AffineTransform _transform;

        /// <summary>
        /// Stores both references as given, without checking for null.
        /// </summary>
        public TransformState(ExportOptions bounds, AffineTransform transform)
        {
            _bounds = bounds;
            _transform = transform;
        }

        public ExportOptions Bounds
        {
            get { return _bounds; }
        }

        public AffineTransform Transform
        {
            get { return _transform; }
        }
    }
}
