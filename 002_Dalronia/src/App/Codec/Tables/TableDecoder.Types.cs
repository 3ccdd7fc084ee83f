/*
 * Defines the fixed-width records and state enums the table decoder uses; each record type reads
 * itself from a flat array where every record takes three consecutive elements.
 */
namespace App.Codec.Tables
{
    internal partial class TableDecoder : TableDecoderBase
    {
        struct TripleShort
        {
            public short First;
            public short Second;
            public short Third;

            public TripleShort(short first, short second, short third)
            {
                First = first;
                Second = second;
                Third = third;
            }

            /// <summary>
            /// Record index maps to element index*3, so index 2 reads data[6], data[7] and data[8];
            /// an index without a full triple behind it throws IndexOutOfRangeException.
            /// </summary>
            public static TableDecoder.TripleShort ReadAt(short[] data, int index)
            {
                int offset = index * 3;
                return new TableDecoder.TripleShort(data[offset], data[offset + 1], data[offset + 2]);
            }
        }

        struct StateEntry
        {
            public byte State;
            public byte Width;
            public int Param;

            public StateEntry(byte state, byte width, int param)
            {
                State = state;
                Width = width;
                Param = param;
            }

            public static TableDecoder.StateEntry ReadAt(int[] data, int index)
            {
                int offset = index * 3;
                // In the default unchecked context the byte casts keep only the low eight bits, so
                // 300 becomes 44, while Param keeps the full int.
                return new TableDecoder.StateEntry((byte)data[offset], (byte)data[offset + 1], data[offset + 2]);
            }
        }

        enum Decoder
        {
            Initial,
            Literal,
            Match,
            Finish
        }

        enum Mode
        {
            Plain,
            Packed
        }
    }
}
