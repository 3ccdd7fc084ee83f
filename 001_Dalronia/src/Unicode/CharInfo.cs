using System;

namespace Dalronia.Unicode {

	internal class CharInfo {
		public CharInfo ( ) {
		}
		// What the readers take each field for (Data/Unicode.dat is written so): Category the script
		// (ScriptTags order), Block the bidi class, GeneralCategory the line-break class (the
		// LineBreakTables numbers; 0 to 4 are the mandatory breaks IsLetter tests), BidiClass the
		// word-break class, CombiningClass the grapheme-break class, Digit and DecimalDigit the
		// offset to the ASCII digit of the same value, Flags the mirror offset.
		public ScriptCode Block;
		public short DecimalDigit;
		public short Digit;
		public short NumericValue;
		public short Flags;
		public Dalronia.Core.BaselineMode Category;
		public byte GeneralCategory;
		public byte BidiClass;
		public byte CombiningClass;
		public bool IsWhiteSpace;
		public byte LineBreak;
		// The bidi resolver reads the block as the script and the last table field (Flags) as the
		// offset to the mirrored character (32767: none in the plane).
		public ScriptCode Script { get { return Block; } }
		public short MirrorOffset { get { return Flags; } }
		private static ushort[] infoIndices;
		private static CharInfo[] infos;
		public bool IsLetter {
			get {
				return GeneralCategory<=4;
			}
		}
		static CharInfo ( ) {
			infoIndices = new ushort[1114110];
			System.IO.Stream stream = null;
			foreach(string resourceName in System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames()) 
				if(resourceName.EndsWith("Unicode.Unicode.dat")) {
					stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
					break;
				}
			// A missing resource is not reported here; the failure only surfaces at the first
			// lookup.
			if(stream!=null) {
				RangeTableReader reader = new RangeTableReader();
				reader.Load(stream, ref infoIndices, ref infos);
			}
		}
		public static CharInfo GetInfo ( int codePoint ) {
			// Two-step lookup: the code point selects an index, and many code points share one
			// record. Code points outside 0 to 1114109 throw, and so does any call when no
			// resource ended in "Unicode.Unicode.dat", because infos then stays null.
			return infos[infoIndices[codePoint]];
		}
		public static Dalronia.Core.BaselineMode GetCategory ( int codePoint ) {
			return infos[infoIndices[codePoint]].Category;
		}
	}

}
