/*
 * A per-character record that packs marker flags and small counters into one BitVector32. It reads
 * Unicode properties of its character from Unicode.CharacterTable.n02A7. Next holds the array
 * index of the following entry, so entries stored in an array form a linked chain that ends with
 * -1.
 */
namespace Dalronia.Text {
    using System.Collections.Specialized;
	internal struct CharEntry {
		// required for BitVector32 usage
		private const int MarkedMask = 1; // 00000000000000000000000000000001
		private const int VisitedMask = 2; // 00000000000000000000000000000010

		// bit sections for each property
		private static readonly System.Collections.Specialized.BitVector32.Section markedSection =
			BitVector32.CreateSection(1);
		private static readonly System.Collections.Specialized.BitVector32.Section visitedSection =
			BitVector32.CreateSection(1, markedSection);
		private static readonly System.Collections.Specialized.BitVector32.Section modeSection =
			BitVector32.CreateSection(3, visitedSection);
		private static readonly System.Collections.Specialized.BitVector32.Section scoreSection =
			BitVector32.CreateSection(61, modeSection);
		private static readonly System.Collections.Specialized.BitVector32.Section slotSection =
			BitVector32.CreateSection(18, scoreSection);

		private char character;
		private int depth;
		private BitVector32 bits;
		private float weight;
		private object tag;
		private int next;

		public int Next {
			get {
				return next;
			}
			set {
				next = value;
			}
		}

		public bool IsMarked {
			get {
				return bits[MarkedMask];
			}
			set {
				bits[MarkedMask] = value;
			}
		}

		public bool IsVisited {
			get {
				return bits[VisitedMask];
			}
			set {
				bits[VisitedMask] = value;
			}
		}

		public int Mode {
			get {
				return bits[modeSection];
			}
			set {
				bits[modeSection] = value;
			}
		}

		public int Score {
			get {
				return bits[scoreSection];
			}
			set {
				bits[scoreSection] = value;
			}
		}

		public int Slot {
			get {
				return bits[slotSection];
			}
			set {
				bits[slotSection] = value;
			}
		}

		public char Character {
			get {
				return character;
			}
			set {
				character = value;
			}
		}
		public int Depth {
			get {
				return depth;
			}
			set {
				depth = value;
			}
		}

		public CharEntry(int code) {
			// The cast keeps only the low 16 bits of code, so 0x1F600 is stored as 0xF600. Next
			// starts at -1, the same end marker EntryTable uses.
			character = (char)code;
			depth = 0;
			bits = new BitVector32(0);
			weight = 0.0f;
			tag = new object();
			next = -1;
		}

		public int BidiClass {
			get {
				return ( ( int ) Unicode.CharacterTable.n02A7[ character ].n48B2 );
			}
		}

		public int LineBreak {
			get {
				return ( ( int ) Unicode.CharacterTable.n02A7[ character ].n4955 );
			}
		}

		public int Casing {
			get {
				return ( ( int ) Unicode.CharacterTable.n02A7[ character ].n4957 );
			}
		}

		public int NumericValue {
			get {
				return ( ( int ) Unicode.CharacterTable.n02A7[ character ].n4959 );
			}
		}

		/// <summary>
		/// Raw values 0, 4 and 0x22 report 27. Raw value 0x21 reports 3 when n495B equals n495D or
		/// n495E, and 27 otherwise. Any other raw value is returned unchanged.
		/// </summary>
		public int Category {
			get {
				switch ( Unicode.CharacterTable.n02A7[ character ].n0A1A ) {
				case ( 0 ):
				case ( 4 ):
				case ( 0x22 ):
					return 27;
				case ( 0x21 ):
					if ( ( Unicode.CharacterTable.n02A7[ character ].n495B == Unicode.CharCategory.n495D ) || ( Unicode.CharacterTable.n02A7[ character ].n495B == Unicode.CharCategory.n495E ) ) {
						return 3;
					}
					return 27;
				}
				return ( ( int ) Unicode.CharacterTable.n02A7[ character ].n0A1A );
			}
		}
	}
}
