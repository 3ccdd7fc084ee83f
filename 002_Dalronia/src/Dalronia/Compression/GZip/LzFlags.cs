/*
 * Holds integer constants: a FlagsMask value and five single-bit flags, Bit0 to Bit4, valued 1
 * through 16. The class cannot be instantiated.
 */
namespace Dalronia.Compression.GZip
{
    using System.Runtime.CompilerServices;
    public sealed class LzFlags
    {
        public const int FlagsMask = 0x1f8b;
        public const int Bit0 = 1;
        public const int Bit1 = 2;
        public const int Bit2 = 4;
        public const int Bit3 = 8;
        public const int Bit4 = 0x10;
        private LzFlags()
        {
        }
    }
}
