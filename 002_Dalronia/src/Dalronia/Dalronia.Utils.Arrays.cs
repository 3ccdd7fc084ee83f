namespace Dalronia
{
    using System;
    using System.Collections.Generic;

    internal static partial class Utils
    {
        /// <summary>
        /// Returns the index of the last element that compares less than or equal to value. It
        /// returns -1 for an empty list or a value outside [first, last]. The list must be sorted
        /// ascending. Example: [1, 3, 5] with value 4 gives 1.
        /// </summary>
        public static int BinarySearchIndex<V, TKey>(IList<V> list, TKey value) where V : IComparable<TKey>
        {
            if (list.Count == 0)
            {
                return -1;
            }
            int low = 0;
            int high = list.Count - 1;
            if (list[high].CompareTo(value) < 0)
            {
                return -1;
            }
            if (list[low].CompareTo(value) > 0)
            {
                return -1;
            }
            if (list[high].CompareTo(value) == 0)
            {
                return high;
            }
            while (low != high)
            {
                // middle is rounded up so that `low = middle` always moves forward. Rounding down
                // would loop forever when high == low + 1.
                int middle = (low + high + 1) / 2;
                if (list[middle].CompareTo(value) > 0)
                {
                    high = middle - 1;
                }
                else
                {
                    low = middle;
                }
            }
            return low;
        }

        public static int GetHashCode(object value)
        {
            if (ReferenceEquals(value, null))
            {
                return 0;
            }
            return value.GetHashCode();
        }

        public static T[] CreateFilledArray<T>(int length, T value)
        {
            T[] result = new T[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = value;
            }
            return result;
        }

        public static void FillArray<T>(T[] array, T value)
        {
            int index = 0;
            while (index < array.Length)
            {
                array[index] = value;
                index++;
            }
        }

        /// <summary>
        /// Returns the signed angle from u to v in (-π, π], with positive meaning
        /// counter-clockwise. The cosine is clamped, because rounding can push it just outside [-1,
        /// 1] and Acos would then return NaN. A zero-length u gives 0.
        /// </summary>
        public static double GetAngle(double ux, double uy, double vx, double vy)
        {
            if (ux * ux + uy * uy == 0.0)
            {
                return 0.0;
            }
            double cosine = (ux * vx + uy * vy) / (Math.Sqrt(ux * ux + uy * uy) * Math.Sqrt(vx * vx + vy * vy));
            return (ux * vy - uy * vx > 0.0 ? 1 : -1) * Math.Acos(Math.Min(1.0, Math.Max(-1.0, cosine)));
        }

        public static bool Equals<T>(T[] first, T[] second) where T : IEquatable<T>
        {
            if (ReferenceEquals(first, null))
            {
                return ReferenceEquals(second, null);
            }
            if ((second == null) || (first.Length != second.Length))
            {
                return false;
            }
            for (int i = 0; i < first.Length; i++)
            {
                if (!Equals<T>(first[i], second[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// XOR over element hashes, starting from 1. The order of elements does not matter, and two
        /// equal elements cancel each other out.
        /// </summary>
        public static int GetHashCode<T>(T[] array)
        {
            if (ReferenceEquals(array, null))
            {
                return 0;
            }
            int hash = 1;
            for (int i = 0; i < array.Length; i++)
            {
                hash ^= GetHashCode((object) array[i]);
            }
            return hash;
        }

        /// <summary>
        /// Two nulls count as equal, while a null and a non-null value are not equal.
        /// </summary>
        public static bool Equals<T>(T first, T second) where T : IEquatable<T>
        {
            if (ReferenceEquals(first, null))
            {
                return ReferenceEquals(second, null);
            }
            return first.Equals(second);
        }
    }
}
