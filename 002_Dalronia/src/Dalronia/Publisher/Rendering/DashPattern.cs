using System;

namespace Dalronia.Drawing
{
    /// <summary>
    /// The dash lengths of a stroke, as given (a null or empty list draws a solid line). The
    /// writers read Dashes and split off the dash offset themselves. Two patterns are equal when
    /// their lengths are equal one by one.
    /// </summary>
    public class DashPattern : IEquatable<DashPattern>
    {
        private readonly double[] dashes;

        public DashPattern()
        {
            this.dashes = null;
        }

        public DashPattern(double[] dashes)
        {
            this.dashes = dashes;
        }

        public double[] Dashes
        {
            get { return dashes; }
        }

        public bool Equals(DashPattern other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(dashes, other.dashes))
                return true;
            if (dashes == null || other.dashes == null || dashes.Length != other.dashes.Length)
                return false;
            for (int i = 0; i < dashes.Length; i++)
                if (dashes[i] != other.dashes[i])
                    return false;
            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DashPattern);
        }

        public override int GetHashCode()
        {
            int hash = 0;
            if (dashes != null)
                foreach (double d in dashes)
                    hash = hash * 31 + d.GetHashCode();
            return hash;
        }
    }
}
