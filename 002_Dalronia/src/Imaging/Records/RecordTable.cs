/*
 * Parses a binary record that holds a table of fixed-size entry headers followed by optional
 * variable-length payloads. The constructor first reads every 6-byte header. It then reads
 * payloads in entry order for the entries flagged as having one, caps each at the bytes left in
 * the record, and finally seeks to the record's end. The nested enums name entry kinds and other
 * value sets, and the constructor itself uses only EntryKind.
 */
using System.IO;

using Toolkit.Core.Files;

namespace Imaging.Records
{
	[BlockTag(new ushort[]{61451, 61729, 61730})]  
	public class RecordTable: BinaryRecord
	{
		// Holds one element per header, in stream order. Payload stays null for entries without
		// the payload flag.
		public RecordTable.Entry[] Entries;
		// Bounds are measured from the stream position left after the base constructor runs, and
		// the body spans size bytes from there. count is the number of entry headers to read.
		public RecordTable(System.IO.BinaryReader reader, uint size, uint instance, uint version, uint count): base(reader, size, instance, version, count)
		{
			long position;
			position = Reader.BaseStream.Position;
			long end;
			end = position + size;
			// Each header takes 6 bytes (a UInt16 then a UInt32), so the headers alone need
			// count*6 bytes. The product is formed in ulong so a large count cannot wrap. Example:
			// count 3 needs 18 bytes, so size 17 throws EndOfStreamException before anything is
			// read.
			if ((ulong)count * 6UL > (ulong)size)
			{
				throw new EndOfStreamException();
			}
			// The array length equals count, and the check above keeps count at most size/6.
			Entries = new RecordTable.Entry[(long)count];
			for (int index = 0; index < (long)(ulong)count; index = index + 1)
			{
				RecordTable.Entry op_val;
				op_val = new RecordTable.Entry();
				ushort b;
				// The header word is split by three masks: 16383 covers bits 0 to 13 for the kind,
				// 16384 is bit 14 (compressed) and 32768 is bit 15 (payload present). Example:
				// 32773 has bit 15 set and 5 under the low mask, so it gives kind 5 with a payload
				// and no compression.
				b = Reader.ReadUInt16();
				// The cast accepts any 14-bit value, including values that have no named member in
				// EntryKind.
				op_val.Kind = (RecordTable.EntryKind)BitTests.GetBits(b, 16383);
				op_val.IsCompressed = BitTests.IsSet((int)b, 16384);
				op_val.HasPayload = BitTests.IsSet((int)b, 32768);
				// The declared payload length is read even when the payload flag is clear.
				op_val.Size = Reader.ReadUInt32();
				Entries[index] = op_val;
			}
			// Payloads are read only after all headers, back to back in entry order, so they must
			// lie contiguously after the header block.
			for (int payloadIndex = 0; payloadIndex < (long)(ulong)count; payloadIndex = payloadIndex + 1)
			{
				if (Entries[payloadIndex].HasPayload)
				{
					long remaining;
					// These are the bytes left before the record end. The value goes negative only
					// if the stream has already passed end, and it is then treated as zero so that
					// nothing more is read.
					remaining = end - Reader.BaseStream.Position;
					if (remaining < 0)
					{
						remaining = 0;
					}
					long length;
					// The declared size is capped by the bytes left, so a payload never reads past
					// the record. Example: Size 100 with 40 bytes left reads 40 bytes, and any
					// later payload then gets 0 bytes and an empty array.
					length = System.Math.Min((long)Entries[payloadIndex].Size, remaining);
					// BinaryReader.ReadBytes returns fewer bytes than requested if the underlying
					// stream ends first.
					Entries[payloadIndex].Payload = Reader.ReadBytes((int)length);
				}
			}
			// Seeking to the computed end leaves the reader at the following record whatever was
			// consumed, including payloads cut short or bytes that no header accounts for.
			Reader.BaseStream.Seek(position + size, System.IO.SeekOrigin.Begin);
		}
        // Holds the decoded header of one table entry together with its payload bytes, if any.
        public struct Entry
		{
			public RecordTable.EntryKind Kind;
			/// <summary>
			/// These two flags come from bits 14 and 15 of the header word.
			/// </summary>
			public bool IsCompressed;
			public bool HasPayload;
			/// <summary>
			/// This is the length declared in the header, and Payload can be shorter after
			/// clamping.
			/// </summary>
			public uint Size;
			public byte[] Payload;
		}

        // Entry kinds as carried under the 16383 mask of the header word. Values not listed here
        // can still appear in Kind.
        public enum EntryKind: int
		{
			Left = 0,
			Top = 1,
			Right = 2,
			Bottom = 3,
			Rotation = 4,
			Property5 = 5,
			Property61 = 61,
			Property62 = 62,
			Property63 = 63,
			Property118 = 118,
			Property119 = 119,
			Property120 = 120,
			Property121 = 121,
			Property122 = 122,
			Property123 = 123,
			Property124 = 124,
			Property125 = 125,
			Property126 = 126,
			Property127 = 127,
			Property128 = 128,
			Property129 = 129,
			Property130 = 130,
			Property131 = 131,
			Property132 = 132,
			Property133 = 133,
			Property134 = 134,
			Property135 = 135,
			Property136 = 136,
			Property137 = 137,
			Property138 = 138,
			Property139 = 139,
			Property140 = 140,
			Property141 = 141,
			Property187 = 187,
			Property188 = 188,
			Property189 = 189,
			Property190 = 190,
			Property191 = 191,
			Property192 = 192,
			Property193 = 193,
			Property194 = 194,
			Property195 = 195,
			Property196 = 196,
			Property197 = 197,
			Property198 = 198,
			Property240 = 240,
			Property241 = 241,
			Property242 = 242,
			Property243 = 243,
			Property244 = 244,
			Property245 = 245,
			Property246 = 246,
			Property247 = 247,
			Property248 = 248,
			Property249 = 249,
			Property250 = 250,
			Property251 = 251,
			Property252 = 252,
			Property253 = 253,
			Property254 = 254,
			Property255 = 255,
			Property256 = 256,
			Property257 = 257,
			Property258 = 258,
			Property259 = 259,
			Property260 = 260,
			Property261 = 261,
			Property262 = 262,
			Property263 = 263,
			Property264 = 264,
			Property265 = 265,
			Property266 = 266,
			Property267 = 267,
			Property268 = 268,
			Property269 = 269,
			Property270 = 270,
			Property271 = 271,
			Property272 = 272,
			Property273 = 273,
			Property274 = 274,
			Property282 = 282,
			Property313 = 313,
			Property314 = 314,
			Property315 = 315,
			Property317 = 317,
			Property318 = 318,
			Property319 = 319,
			Property320 = 320,
			Property321 = 321,
			Property322 = 322,
			Property323 = 323,
			Property324 = 324,
			Property325 = 325,
			Property326 = 326,
			Property327 = 327,
			Property328 = 328,
			Property329 = 329,
			Property330 = 330,
			Property331 = 331,
			Property332 = 332,
			Property333 = 333,
			Property334 = 334,
			Property335 = 335,
			Property336 = 336,
			Property337 = 337,
			Property338 = 338,
			Property339 = 339,
			Property340 = 340,
			Property341 = 341,
			Property342 = 342,
			Property343 = 343,
			Property344 = 344,
			Property345 = 345,
			Property377 = 377,
			Property378 = 378,
			Property379 = 379,
			Property380 = 380,
			Property381 = 381,
			Property382 = 382,
			Property383 = 383,
			Property384 = 384,
			Property385 = 385,
			Property386 = 386,
			Property387 = 387,
			Property388 = 388,
			Property389 = 389,
			Property390 = 390,
			Property391 = 391,
			Property392 = 392,
			Property393 = 393,
			Property394 = 394,
			Property395 = 395,
			Property396 = 396,
			Property397 = 397,
			Property398 = 398,
			Property399 = 399,
			Property400 = 400,
			Property401 = 401,
			Property402 = 402,
			Property403 = 403,
			Property404 = 404,
			Property405 = 405,
			Property406 = 406,
			Property407 = 407,
			Property408 = 408,
			Property409 = 409,
			Property410 = 410,
			Property411 = 411,
			Property412 = 412,
			Property441 = 441,
			Property442 = 442,
			Property443 = 443,
			Property444 = 444,
			Property445 = 445,
			Property446 = 446,
			Property447 = 447,
			Property448 = 448,
			Property449 = 449,
			Property450 = 450,
			Property451 = 451,
			Property452 = 452,
			Property453 = 453,
			Property454 = 454,
			Property455 = 455,
			Property456 = 456,
			Property457 = 457,
			Property458 = 458,
			Property459 = 459,
			Property460 = 460,
			Property461 = 461,
			Property462 = 462,
			Property463 = 463,
			Property464 = 464,
			Property465 = 465,
			Property466 = 466,
			Property467 = 467,
			Property468 = 468,
			Property469 = 469,
			Property470 = 470,
			Property471 = 471,
			Property505 = 505,
			Property506 = 506,
			Property507 = 507,
			Property508 = 508,
			Property509 = 509,
			Property510 = 510,
			Property511 = 511,
			Property512 = 512,
			Property513 = 513,
			Property514 = 514,
			Property515 = 515,
			Property516 = 516,
			Property517 = 517,
			Property518 = 518,
			Property519 = 519,
			Property520 = 520,
			Property521 = 521,
			Property522 = 522,
			Property523 = 523,
			Property524 = 524,
			Property525 = 525,
			Property526 = 526,
			Property527 = 527,
			Property528 = 528,
			Property529 = 529,
			Property574 = 574,
			Property575 = 575,
			Property576 = 576,
			Property577 = 577,
			Property578 = 578,
			Property579 = 579,
			Property580 = 580,
			Property581 = 581,
			Property582 = 582,
			Property583 = 583,
			Property584 = 584,
			Property585 = 585,
			Property586 = 586,
			Property587 = 587,
			Property639 = 639,
			Property640 = 640,
			Property641 = 641,
			Property642 = 642,
			Property643 = 643,
			Property644 = 644,
			Property645 = 645,
			Property646 = 646,
			Property647 = 647,
			Property648 = 648,
			Property700 = 700,
			Property701 = 701,
			Property702 = 702,
			Property703 = 703,
			Property704 = 704,
			Property705 = 705,
			Property706 = 706,
			Property707 = 707,
			Property708 = 708,
			Property709 = 709,
			Property710 = 710,
			Property711 = 711,
			Property712 = 712,
			Property713 = 713,
			Property714 = 714,
			Property715 = 715,
			Property716 = 716,
			Property717 = 717,
			Property718 = 718,
			Property719 = 719,
			Property720 = 720,
			Property721 = 721,
			Property722 = 722,
			Property723 = 723,
			Property724 = 724,
			Property725 = 725,
			Property726 = 726,
			Property727 = 727,
			Property728 = 728,
			Property729 = 729,
			Property730 = 730,
			Property763 = 763,
			Property764 = 764,
			Property765 = 765,
			Property766 = 766,
			Property767 = 767,
			Property769 = 769,
			Property771 = 771,
			Property772 = 772,
			Property773 = 773,
			Property774 = 774,
			Property775 = 775,
			Property777 = 777,
			Property778 = 778,
			Property779 = 779,
			Property780 = 780,
			Property822 = 822,
			Property823 = 823,
			Property824 = 824,
			Property825 = 825,
			Property827 = 827,
			Property828 = 828,
			Property829 = 829,
			Property830 = 830,
			Property831 = 831,
			Property832 = 832,
			Property833 = 833,
			Property834 = 834,
			Property835 = 835,
			Property836 = 836,
			Property837 = 837,
			Property889 = 889,
			Property890 = 890,
			Property891 = 891,
			Property892 = 892,
			Property893 = 893,
			Property894 = 894,
			Property895 = 895,
			Property896 = 896,
			Property897 = 897,
			Property898 = 898,
			Property899 = 899,
			Property900 = 900,
			Property901 = 901,
			Property902 = 902,
			Property903 = 903,
			Property904 = 904,
			Property905 = 905,
			Property906 = 906,
			Property907 = 907,
			Property908 = 908,
			Property909 = 909,
			Property910 = 910,
			Property911 = 911,
			Property912 = 912,
			Property913 = 913,
			Property914 = 914,
			Property915 = 915,
			Property916 = 916,
			Property917 = 917,
			Property918 = 918,
			Property919 = 919,
			Property920 = 920,
			Property921 = 921,
			Property922 = 922,
			Property923 = 923,
			Property924 = 924,
			Property925 = 925,
			Property926 = 926,
			Property927 = 927,
			Property928 = 928,
			Property929 = 929,
			Property930 = 930,
			Property932 = 932,
			Property933 = 933,
			Property934 = 934,
			Property936 = 936,
			Property937 = 937,
			Property938 = 938,
			Property944 = 944,
			Property945 = 945,
			Property946 = 946,
			Property947 = 947,
			Property948 = 948,
			Property949 = 949,
			Property950 = 950,
			Property951 = 951,
			Property952 = 952,
			Property959 = 959,
			Property1026 = 1026,
			Property1027 = 1027,
			Property1028 = 1028,
			Property1029 = 1029,
			Property1030 = 1030,
			Property1031 = 1031,
			Property1032 = 1032,
			Property1033 = 1033,
			Property1034 = 1034,
			Property1035 = 1035,
			Property1036 = 1036,
			Property1037 = 1037,
			Property1038 = 1038,
			Property1039 = 1039,
			Property1086 = 1086,
			Property1280 = 1280,
			Property1281 = 1281,
			Property1284 = 1284,
			Property1285 = 1285,
			Property1286 = 1286,
			Property1287 = 1287,
			Property1288 = 1288,
			Property1289 = 1289,
			Property1338 = 1338,
			Property1339 = 1339,
			Property1340 = 1340,
			Property1341 = 1341,
			Property1342 = 1342,
			Property1343 = 1343,
			Property1664 = 1664,
			Property1665 = 1665,
			Property1666 = 1666,
			Property1667 = 1667,
			Property1727 = 1727,
			Property1728 = 1728,
			Property1729 = 1729,
			Property1730 = 1730,
			Property1790 = 1790,
			Property1791 = 1791,
			Property1792 = 1792,
			Property1852 = 1852,
			Property1853 = 1853,
			Property1854 = 1854,
			Property1855 = 1855,
			Property1921 = 1921,
			Property192Alias = 192,
			Property1923 = 1923,
			Property1924 = 1924,
			Property1925 = 1925,
			Property1926 = 1926,
			Property1927 = 1927,
			Property1928 = 1928,
			Property1980 = 1980,
			Property1981 = 1981,
			Property1982 = 1982,
			Property1983 = 1983,
			Property1984 = 1984,
			Property1985 = 1985,
			Property1986 = 1986,
			Property1987 = 1987,
			Property1988 = 1988,
			Property1989 = 1989,
			Property1990 = 1990,
			Property1991 = 1991,
		}

        // Further value sets nested in the record type. The constructor does not assign any of
        // them.
        public enum SizeMode: int
		{
			Mode1 = 1,
			Mode2 = 2,
			Mode3 = 3,
			Mode4 = 4,
			Mode5 = 5,
			Mode6 = 6,
		}

        public enum Justify: int
		{
			Style0 = 0,
			Style1 = 1,
			Style2 = 2,
			Style3 = 3,
		}

        public enum FillMode : int
		{
			Mode1 = 1,
			Mode2 = 2,
			Mode3 = 3,
			Mode4 = 4,
			Mode5 = 5,
			Mode6 = 6,
		}

		
        public enum WrapMode: int
		{
			Mode0 = 0,
			Mode1 = 1,
			Mode2 = 2,
			Mode3 = 3,
		}
	}
}
