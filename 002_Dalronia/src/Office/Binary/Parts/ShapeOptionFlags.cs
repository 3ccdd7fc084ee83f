/*
 * Splits a 32-bit flag word into eight booleans taken from bits 0–3 and bits 16–19; all other bits
 * are ignored.
 */
using Office.Binary.Common;

namespace Office.Binary.Parts
{
    internal class ShapeOptionFlags
    {
        public bool OptionBit1;
        public bool OptionBit2;
        public bool OptionBit3;
        public bool OptionBit4;
        public bool OptionBit5;
        public bool OptionBit6;
        public bool OptionBit7;
        public bool OptionBit8;
        public ShapeOptionFlags(uint flags)
        {
            this.OptionBit1 = Utils.IsBitSet(flags, 0x00000001);
            this.OptionBit2 = Utils.IsBitSet(flags, 0x00000002);
            this.OptionBit3 = Utils.IsBitSet(flags, 0x00000004);
            this.OptionBit4 = Utils.IsBitSet(flags, 0x00000008);
            // The masks jump from 0x8 to 0x10000, so bits 4–15 are skipped; for example, flags
            // 0x00010001 set only OptionBit1 and OptionBit5.
            this.OptionBit5 = Utils.IsBitSet(flags, 0x00010000);
            this.OptionBit6 = Utils.IsBitSet(flags, 0x00020000);
            this.OptionBit7 = Utils.IsBitSet(flags, 0x00040000);
            this.OptionBit8 = Utils.IsBitSet(flags, 0x00080000);
        }
    }
}
