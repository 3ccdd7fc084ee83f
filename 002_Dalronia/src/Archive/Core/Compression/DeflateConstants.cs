/*
 * Constants and per-level tuning tables for a Deflate compressor: block types, window and match
 * limits, flush modes, and arrays indexed by compression level 0 to 9.
 */
namespace Archive.Core.Compression
{
    public class DeflateConstants
    {
        public const bool Disabled = false;
        public const int StoredBlock = 0;
        public const int StaticTrees = 1;
        public const int DynamicTrees = 2;
        public const int DistanceCodeLimit = 32;
        public const int DeflateMethod = 8;
        public const int MaxMatch = 258;
        public const int MinMatch = 3;
        public const int MaxWindowBits = 15;
        public const int WindowSize = 32768;
        /// <summary>
        /// Equals WindowSize minus one, so an index ANDed with it wraps into the 32768-byte window.
        /// </summary>
        public const int WindowMask = 32767;
        public const int DefaultWindowBits = 15;
        public const int MaxWindowSize = 32768;
        public const int MaxWindowMask = 32767;
        public const int HashShift = 5;
        /// <summary>
        /// Equals MaxMatch plus MinMatch plus one: 258 + 3 + 1 = 262.
        /// </summary>
        public const int MinLookahead = 262;
        /// <summary>
        /// WindowSize minus MinLookahead: 32768 - 262 = 32506.
        /// </summary>
        public const int MaxDistance = 32506;
        public const int LiteralBufferSize = 65536;
        public const int NoFlush = 0;
        public const int PartialFlush = 1;
        public const int SyncFlush = 2;

        /// <summary>
        /// Evaluates to 0xFFFB (65531), the smaller of the two operands.
        /// </summary>
        public static int MaxStoredBlockSize = System.Math.Min(0x0000FFFF, 0x0000FFFB);

        /* Per compression level 0..9 */
        public static int[] GoodLengths = { 0, 4, 4, 4, 4, 8, 8, 8, 32, 32 };
        public static int[] MaxLazyLengths = { 0, 4, 5, 6, 4, 16, 16, 32, 128, 258 };
        public static int[] NiceLengths = { 0, 8, 16, 32, 16, 32, 128, 128, 258, 258 };
        public static int[] MaxChainLengths = { 0, 4, 8, 32, 16, 32, 128, 256, 1024, 4096 };
        public static int[] ConfigFunctions = { 0, 1, 1, 1, 1, 2, 2, 2, 2, 2 };
    }
}
