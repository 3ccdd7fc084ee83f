/*
 * Provides a shared lookup from TrueType instruction opcodes to their mnemonics, built once by the
 * static constructor before first use. Opcodes whose low bits carry flags or a count all map to
 * the same base name. The table therefore tells which instruction an opcode is, but not which
 * variant. Lookups go through the Hashtable indexer, which returns null for an opcode that is not
 * listed.
 */
using System;
using System.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;

namespace Dalronia.Fonts
{
	class InstructionNames
	{
		/// <summary>
		/// Keys are boxed int values, so a lookup must use an int. A boxed byte with the same value
		/// is a different key and finds nothing.
		/// </summary>
		static Hashtable opcodeNames;
		static InstructionNames()
		{
			opcodeNames = new Hashtable ();
			opcodeNames[0x7F] = "AA";
			opcodeNames[0x64] = "ABS";
			opcodeNames[0x60] = "ADD";
			opcodeNames[0x27] = "ALIGNPTS";
			opcodeNames[0x3C] = "ALIGNRP";
			opcodeNames[0x5A] = "AND";
			opcodeNames[0x2B] = "CALL";
			opcodeNames[0x67] = "CEILING";
			opcodeNames[0x25] = "CINDEX";
			opcodeNames[0x22] = "CLEAR";
			opcodeNames[0x73] = "DELTAC1";
			opcodeNames[0x74] = "DELTAC2";
			opcodeNames[0x75] = "DELTAC3";
			opcodeNames[0x24] = "DEPTH";
			opcodeNames[0x62] = "DIV";
			opcodeNames[0x20] = "DUP";
			opcodeNames[0x59] = "EIF";
			opcodeNames[0x1B] = "ELSE";
			opcodeNames[0x2D] = "ENDF";
			opcodeNames[0x54] = "EQ";
			opcodeNames[0x2C] = "FDEF";
			opcodeNames[0x4E] = "FLIPOFF";
			opcodeNames[0x4D] = "FLIPON";
			opcodeNames[0x66] = "FLOOR";
			// GC[a]: the low bit chooses the current coordinate (0x46) or the original one (0x47).
			opcodeNames[0x46] = "GC";
			opcodeNames[0x47] = "GC";
			opcodeNames[0x88] = "GETINFO";
			opcodeNames[0x0D] = "GFV";
			opcodeNames[0x0C] = "GPV";
			opcodeNames[0x52] = "GT";
			opcodeNames[0x53] = "GTEQ";
			opcodeNames[0x58] = "IF";
			opcodeNames[0x39] = "IP";
			opcodeNames[0x8E] = "INSTCTRL";
			// IUP[a]: 0x30 interpolates along y and 0x31 along x.
			opcodeNames[0x30] = "IUP";
			opcodeNames[0x31] = "IUP";
			opcodeNames[0x1C] = "JMPR";
			opcodeNames[0x79] = "JROF";
			opcodeNames[0x78] = "JROT";
			opcodeNames[0x50] = "LT";
			opcodeNames[0x51] = "LTEQ";
			opcodeNames[0x8B] = "MAX";
			// MIAP[a]: setting the low bit turns rounding on.
			opcodeNames[0x3E] = "MIAP";
			opcodeNames[0x3F] = "MIAP";
			opcodeNames[0x8C] = "MIN";
			opcodeNames[0x26] = "MINDEX";
			// MIRP[abcde] spans 0xE0 to 0xFF. Its five low bits are flags for setting rp0, keeping
			// the minimum distance, rounding and choosing the distance type.
			opcodeNames[0xE0] = "MIRP";
			opcodeNames[0xE1] = "MIRP";
			opcodeNames[0xE2] = "MIRP";
			opcodeNames[0xE3] = "MIRP";
			opcodeNames[0xE4] = "MIRP";
			opcodeNames[0xE5] = "MIRP";
			opcodeNames[0xE6] = "MIRP";
			opcodeNames[0xE7] = "MIRP";
			opcodeNames[0xE8] = "MIRP";
			opcodeNames[0xE9] = "MIRP";
			opcodeNames[0xEA] = "MIRP";
			opcodeNames[0xEB] = "MIRP";
			opcodeNames[0xEC] = "MIRP";
			opcodeNames[0xED] = "MIRP";
			opcodeNames[0xEE] = "MIRP";
			opcodeNames[0xEF] = "MIRP";
			opcodeNames[0xF0] = "MIRP";
			opcodeNames[0xF1] = "MIRP";
			opcodeNames[0xF2] = "MIRP";
			opcodeNames[0xF3] = "MIRP";
			opcodeNames[0xF4] = "MIRP";
			opcodeNames[0xF5] = "MIRP";
			opcodeNames[0xF6] = "MIRP";
			opcodeNames[0xF7] = "MIRP";
			opcodeNames[0xF8] = "MIRP";
			opcodeNames[0xF9] = "MIRP";
			opcodeNames[0xFA] = "MIRP";
			opcodeNames[0xFB] = "MIRP";
			opcodeNames[0xFC] = "MIRP";
			opcodeNames[0xFD] = "MIRP";
			opcodeNames[0xFE] = "MIRP";
			opcodeNames[0xFF] = "MIRP";
			opcodeNames[0x4C] = "MPS";
			opcodeNames[0x63] = "MUL";
			opcodeNames[0x65] = "NEG";
			opcodeNames[0x55] = "NEQ";
			opcodeNames[0x5C] = "NOT";
			// NPUSHB and NPUSHW take their count from the byte that follows the opcode.
			opcodeNames[0x40] = "NPUSHB";
			opcodeNames[0x41] = "NPUSHW";
			opcodeNames[0x5B] = "OR";
			opcodeNames[0x21] = "POP";
			// PUSHB 0xB0 to 0xB7 pushes (low three bits + 1) bytes, so 0xB2 pushes three.
			opcodeNames[0xB0] = "PUSHB";
			opcodeNames[0xB1] = "PUSHB";
			opcodeNames[0xB2] = "PUSHB";
			opcodeNames[0xB3] = "PUSHB";
			opcodeNames[0xB4] = "PUSHB";
			opcodeNames[0xB5] = "PUSHB";
			opcodeNames[0xB6] = "PUSHB";
			opcodeNames[0xB7] = "PUSHB";
			// PUSHW 0xB8 to 0xBF does the same with 16-bit words, so 0xB8 pushes one.
			opcodeNames[0xB8] = "PUSHW";
			opcodeNames[0xB9] = "PUSHW";
			opcodeNames[0xBA] = "PUSHW";
			opcodeNames[0xBB] = "PUSHW";
			opcodeNames[0xBC] = "PUSHW";
			opcodeNames[0xBD] = "PUSHW";
			opcodeNames[0xBE] = "PUSHW";
			opcodeNames[0xBF] = "PUSHW";
			opcodeNames[0x7D] = "RDTG";
			opcodeNames[0x7A] = "ROFF";
			opcodeNames[0x8A] = "ROLL";
			opcodeNames[0x43] = "RS";
			opcodeNames[0x3D] = "RTDG";
			opcodeNames[0x18] = "RTG";
			opcodeNames[0x19] = "RTHG";
			opcodeNames[0x7C] = "RUTG";
			opcodeNames[0x7E] = "SANGW";
			opcodeNames[0x85] = "SCANCTRL";
			opcodeNames[0x8D] = "SCANTYPE";
			opcodeNames[0x48] = "SCFS";
			opcodeNames[0x1D] = "SCVTCI";
			opcodeNames[0x5E] = "SDB";
			opcodeNames[0x5F] = "SDS";
			opcodeNames[0x0B] = "SFVFS";
			// For SFVTCA, SPVTCA and SVTCA the low bit picks the axis: 0 for y, 1 for x.
			opcodeNames[0x04] = "SFVTCA";
			opcodeNames[0x05] = "SFVTCA";
			opcodeNames[0x0E] = "SFVTPV";
			opcodeNames[0x17] = "SLOOP";
			opcodeNames[0x1A] = "SMD";
			opcodeNames[0x0A] = "SPVFS";
			opcodeNames[0x02] = "SPVTCA";
			opcodeNames[0x03] = "SPVTCA";
			opcodeNames[0x10] = "SRP0";
			opcodeNames[0x11] = "SRP1";
			opcodeNames[0x12] = "SRP2";
			opcodeNames[0x1F] = "SSW";
			opcodeNames[0x1E] = "SSWCI";
			opcodeNames[0x61] = "SUB";
			opcodeNames[0x00] = "SVTCA";
			opcodeNames[0x01] = "SVTCA";
			opcodeNames[0x23] = "SWAP";
			opcodeNames[0x13] = "SZP0";
			opcodeNames[0x14] = "SZP1";
			opcodeNames[0x15] = "SZP2";
			opcodeNames[0x16] = "SZPS";
			opcodeNames[0x70] = "WCVTF";
			opcodeNames[0x44] = "WCVTP";
			opcodeNames[0x42] = "WS";
		}

		/// <summary>
		/// Returns the one shared table, so any change a caller makes is seen by every later
		/// lookup.
		/// </summary>
		public static Hashtable OpcodeNames
		{
			get
			{
				return opcodeNames;
			}
		}
	}
}
