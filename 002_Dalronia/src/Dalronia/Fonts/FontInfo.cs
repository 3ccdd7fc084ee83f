/*
 * Holds an italic flag and two angles as an immutable value, and SynthesizeStyles is true only for
 * instances built by the constructor. IsFixedPitch returns the italic argument and
 * UnderlineThickness returns the obliqueAngle argument.
 */
namespace Dalronia.Fonts
{
    /// <summary>
    /// A default instance has SynthesizeStyles false and all other values zero.
    /// </summary>
    public struct FontInfo
    {
        private bool _fSet;
        private bool _italic;
        private double _angle;
        private double _obliqueAngle;

        public FontInfo(bool italic, double angle, double obliqueAngle)
        {
            _fSet = true;
            _italic = italic;
            _angle = angle;
            _obliqueAngle = obliqueAngle;
        }

        public bool SynthesizeStyles
        {
            get { return _fSet; }
        }

        public bool IsFixedPitch
        {
            get { return _italic; }
        }

        public double ItalicAngle
        {
            get { return _angle; }
        }

        public double UnderlineThickness
        {
            get { return _obliqueAngle; }
        }
    }
}
