/*
 * A case-insensitive view of an inclusive character range within a string, so ranges can be
 * compared and hashed without making substrings. Hashing and equality both lowercase each
 * character, so slices that are equal have the same hash.
 */
namespace Dalronia.Text
{
    internal struct StringSlice
    {
        public string String;
        /// <summary>
        /// End is inclusive; for an empty string the one-argument constructor sets End to -1,
        /// giving an empty range.
        /// </summary>
        public int Start, End;

        public StringSlice(string s)
        {
            String = s;
            Start = 0;
            End = s.Length - 1;
        }

        public StringSlice(string s, int start, int end)
        {
            String = s;
            Start = start;
            End = end;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            for (int i = Start; i <= End; i++)
            {
                // XOR of lowercased characters ignores their order, so "ab" and "BA" hash alike;
                // Equals still tells them apart.
                hash ^= char.ToLower(String[i]);
            }

            return hash;
        }

        public override bool Equals(object obj)
        {
            if ((obj != null) && (obj is StringSlice))
            {
                StringSlice other = (StringSlice)obj;
                // Equal lengths are required before the per-character comparison, which uses
                // char.ToLower under the current culture.
                if ((End - Start) == (other.End - other.Start))
                {
                    int i1 = Start, i2 = other.Start;
                    while (i1 <= End)
                    {
                        if (char.ToLower(String[i1]) != char.ToLower(other.String[i2]))
                        {
                            return false;
                        }

                        i1++;
                        i2++;
                    }

                    return true;
                }

                return false;
            }

            return false;
        }
    }
}
