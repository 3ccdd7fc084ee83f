/*
 * Static helpers for binary search over a sorted list, null-aware equality and hashing of values
 * and arrays, filling arrays, the signed angle between two vectors, and writing doubles as decimal
 * text into a StringBuilder. The array forms of Equals and GetHashCode call the single-value forms
 * for each element. AppendDoubleArray calls AppendDouble for each item and puts the separator only
 * between items.
 */
namespace Dalronia
{
    using System;
    using System.Text;
    using System.Collections.Generic;

    internal static partial class Utils
    {
        /// <summary>
        /// Takes a list sorted ascending and returns the index of the last element not greater than
        /// value. It returns -1 when the list is empty, when value is below the first element, or
        /// when value is above the last element. Example: for [1, 3, 5] and 4, middle is 1 (3 is
        /// not greater, so low becomes 1), then middle is 2 (5 is greater, so high becomes 1), and
        /// the result is 1.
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
                // The +1 rounds the midpoint up. Without it, when high is low + 1, low = middle
                // would leave low unchanged and the loop would never end.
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
        /// The signed angle in radians from (ux, uy) to (vx, vy). The sign is the sign of the cross
        /// product, and a zero cross product counts as negative, so (1, 0) to (-1, 0) gives -π. (1,
        /// 0) to (0, 1) gives +π/2. A zero-length first vector gives 0.
        /// </summary>
        public static double GetAngle(double ux, double uy, double vx, double vy)
        {
            if (ux * ux + uy * uy == 0.0)
            {
                return 0.0;
            }
            double cosine = (ux * vx + uy * vy) / (Math.Sqrt(ux * ux + uy * uy) * Math.Sqrt(vx * vx + vy * vy));
            // The clamp keeps rounding error from pushing the cosine outside [-1, 1], where Acos
            // returns NaN.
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

        public static int GetHashCode<T>(T[] array)
        {
            if (ReferenceEquals(array, null))
            {
                return 0;
            }
            // XOR ignores element order, and equal pairs cancel: [a, a] hashes to 1, the same as
            // an empty array.
            int hash = 1;
            for (int i = 0; i < array.Length; i++)
            {
                hash ^= GetHashCode((object) array[i]);
            }
            return hash;
        }

        public static bool Equals<T>(T first, T second) where T : IEquatable<T>
        {
            if (ReferenceEquals(first, null))
            {
                return ReferenceEquals(second, null);
            }
            return first.Equals(second);
        }

        /// <summary>
        /// Writes invariant digits whatever the culture. The fraction gets decimals + 1 digits, and
        /// then trailing zeros are trimmed, along with the point if nothing is left after it.
        /// Example: 2.5 with 2 decimals is written as "2.500" and trimmed to "2.5". 0.0 is written
        /// as "0".
        /// </summary>
        public static void AppendDouble(double value, StringBuilder builder, int decimals)
        {
            value = Math.Round(value, decimals + 1);
            if (value < 0.0)
            {
                builder.Append('-');
                value = -value;
            }
            int digitCount = 0;
            int digit = (int) value;
            // The 1E-06 nudge keeps truncating casts from dropping a digit that lies just below a
            // whole value. It also keeps value above zero, so the fraction branch always runs when
            // decimals > 0.
            value = (value - digit) + 1E-06;
            while (digit > 0)
            {
                // Integer digits come out least significant first and are reversed in place below.
                builder.Append((char) (0x30 + (digit % 10)));
                digitCount++;
                digit /= 10;
            }
            if (digitCount > 0)
            {
                int left = builder.Length - digitCount;
                int right = builder.Length - 1;
                while (left < right)
                {
                    char ch = builder[left];
                    builder[left] = builder[right];
                    builder[right] = ch;
                    left++;
                    right--;
                }
            }
            else
            {
                builder.Append('0');
            }
            if ((value > 0.0) && (decimals > 0))
            {
                builder.Append('.');
                for (int i = 0; i < decimals; i++)
                {
                    value *= 10.0;
                    digit = (int) value;
                    builder.Append((char) (0x30 + (digit % 10)));
                }
                value *= 10.0;
                // The extra digit is rounded instead of truncated.
                digit = (int) Math.Round(value);
                builder.Append((char) (0x30 + (digit % 10)));
                int position = builder.Length - 1;
                // Scans back from the end. It stops at the point written here, so earlier builder
                // text is never touched.
                while (position >= 0)
                {
                    switch (builder[position])
                    {
                        case '0':
                            position--;
                            break;

                        case '.':
                            builder.Remove(position, builder.Length - position);
                            position = -1;
                            break;

                        default:
                            position++;
                            builder.Remove(position, builder.Length - position);
                            position = -1;
                            break;
                    }
                }
            }
        }

        public static void AppendDoubleArray(double[] array, StringBuilder builder, string separator, int decimals)
        {
            if (array == null)
            {
                return;
            }
            for (int i = 0; i < array.Length; i++)
            {
                AppendDouble(array[i], builder, decimals);
                if (i != array.Length - 1)
                {
                    builder.Append(separator);
                }
            }
        }

        public static byte[] StringToBytes(string text)
        {
            byte[] buffer = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                // Keeps only the low 8 bits of each char.
                buffer[i] = (byte) text[i];
            }
            return buffer;
        }
    }
}
