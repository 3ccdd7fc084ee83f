namespace App.Compression.Tables
{
    internal partial class DecoderTables : DecoderBase
    {
        /// <summary>
        /// Group of three short values read from a flat table
        /// </summary>
        private struct ShortTriplet
        {
            /// <summary>
            /// The three fields keep the order in which they appear in the flat table.
            /// </summary>
            public short First;
            public short Second;
            public short Third;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="first">First value</param>
            /// <param name="second">Second value</param>
            /// <param name="third">Third value</param>
            public ShortTriplet(short first, short second, short third)
            {
                First = first;
                Second = second;
                Third = third;
            }

            /// <summary>
            /// Read a ShortTriplet from a short[] buffer
            /// </summary>
            /// <param name="source">The data source buffer</param>
            /// <param name="index">The triplet index</param>
            /// <returns>The triplet at the given index</returns>
            public static ShortTriplet FromArray(short[] source, int index)
            {

                // Calculate source buffer index, knowing that
                // the structure is made up by 3 members
                int i = index * 3;

                // Entries are packed back to back with no header, so entry 2 reads source[6],
                // source[7] and source[8]; the array length must be at least 3 * (index + 1), or
                // indexing throws.
                return new ShortTriplet(
                    source[i],
                    source[i + 1],
                    source[i + 2]);
            }
        }

        /// <summary>
        /// State table entry: in order to decode a generic input stream
        /// we need a simple finite state machine
        /// </summary>
        private struct StateEntry
        {
            /// <summary>
            /// Index of the next state-table entry the machine moves to, limited to 0..255 by the
            /// byte type.
            /// </summary>
            public byte State;
            /// <summary>
            /// Width is held in a byte, so it stays within 0..255.
            /// </summary>
            public byte Width;
            /// <summary>
            /// Stored as a full int because it is copied from the table without narrowing.
            /// </summary>
            public int Param;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="newState">State value</param>
            /// <param name="newWidth">Width value</param>
            /// <param name="newParam">Parameter value</param>
            public StateEntry(byte newState, byte newWidth, int newParam)
            {
                State = newState;
                Width = newWidth;
                Param = newParam;
            }

            /// <summary>
            /// Read a StateEntry from an int[] buffer
            /// </summary>
            /// <param name="source">Source buffer</param>
            /// <param name="index">Current index</param>
            /// <returns>The entry at the given index</returns>
            public static StateEntry FromArray(int[] source, int index)
            {
                // Calculate source buffer index, knowing that
                // the structure is made up by 3 members
                int i = index * 3;

                // Only the low 8 bits of the state and width values survive these casts, so table
                // values above 255 wrap silently; the third value is kept as a full int.
                return new StateEntry(
                    (byte)source[i],
                     (byte)source[i + 1],
                     source[i + 2]);
            }
        }

        /// <summary>
        /// Decoder states
        /// </summary>
        private enum Decoder
        {
            /// <summary>
            /// Members take the default values 0 through 3 in the order listed, so reordering them
            /// changes their numeric values.
            /// </summary>
            Idle,
            Reading,
            Writing,
            Done
        }

        /// <summary>
        /// Direction
        /// </summary>
        private enum Direction
        {
            /// <summary>
            /// Forward is 0, so a Direction left at its default value is Forward.
            /// </summary>
            Forward,
            Reverse
        }
    }
}
