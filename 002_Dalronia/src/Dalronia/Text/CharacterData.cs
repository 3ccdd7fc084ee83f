/*
 * Keeps a per-code-point table of Unicode properties, indexed by code point. It is filled once, in
 * the static constructor, from the first embedded resource whose name ends in Text.Unicode.dat.
 * Lookups such as IsSeparator read that table through GetInfo. ExportRanges builds its own table
 * instead, groups runs of code points whose GetKey strings are equal, and writes each key followed
 * by its ranges.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace Dalronia.Text {
  public class CharacterData {
      public byte Direction;
      public short UpperOffset;
      public short LowerOffset;
      public short TitleOffset;
      public short NumericValue;
      public GlyphCode Group;
      public byte GeneralCategory;
      public byte Combining;
      public byte Mirrored;
      public byte Decomposition;
      public byte CharSet;

      /// <summary>
      /// 0x110000 entries, one for each code point from U+0000 to U+10FFFF.
      /// </summary>
      private const int CodePointCount = 1114112;

      public static CharacterData[] Table = new CharacterData[CodePointCount];

      static CharacterData() {
          Stream stream = null;
          string[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();

          for (int i = 0; i < names.Length; ++i) {
              string name = names[i];
              // The first resource whose name ends with Text.Unicode.dat is used.
              if (name.EndsWith("Text.Unicode.dat")) {
                  stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
                  break;
              }
          }

          // If no resource matches, every Table entry stays null, so GetInfo returns null and
          // IsSeparator throws.
          if (stream != null) {
            new UnicodeTableReader().ReadTable(stream, ref Table);
          }
      }

      public static void ExportRanges(string filename) {
        StreamWriter sw = new StreamWriter(filename);
        CharacterData[] DUMMYTD = new CharacterData[CodePointCount];

        int i;
        for (i = 0; i < CodePointCount; i++) {
            DUMMYTD[i] = new CharacterData();
        }
        UnicodeTableReader.LoadTables(DUMMYTD);

        Dictionary<string, List<CodeRange>> hash = new Dictionary<string, List<CodeRange>>();

        int start = 0;
        string key = DUMMYTD[0].GetKey();
        string tmpKey = "";
        // The loop runs up to CodePointCount so that the last run is flushed. For keys A, A, B at
        // code points 0, 1 and 2, A receives the range 0000-0001 when j is 2, and start moves to
        // 2. A key whose runs are not next to each other collects several ranges.
        for (int j = 1; j <= CodePointCount; j++) {
            if (j == CodePointCount || !(tmpKey = DUMMYTD[j].GetKey()).Equals(key)) {
                if (!hash.ContainsKey(key)) {
                    hash[key] = new List<CodeRange>();
                }
                hash[key].Add(new CodeRange(start, j-1));
                key = tmpKey;
                start = j;
            }
        }

        foreach (string s in hash.Keys) {
            sw.Write(s + ':');
            foreach (CodeRange n in hash[s]) {
                sw.Write(n.ToString());
            }
            sw.Write("\r");
        }

        sw.Close();
      }

      /// <summary>
      /// Concatenates hex fields. Each signed short is written as a sign digit, 0 or 1, followed by
      /// four hex digits of its absolute value, so a LowerOffset of 32 gives "00020" and -32 gives
      /// "10020". Equal properties therefore give equal strings.
      /// </summary>
      public string GetKey() {
        string sb = 
          ((short)Group).ToString("X3") + 
          Direction.ToString("X2") + 
          GeneralCategory.ToString("X2") +
          Combining.ToString("X2") +
          Mirrored.ToString("X2") +
          Decomposition.ToString("X1") + 
          (NumericValue >= 0 ? "0" + NumericValue.ToString("X4") : "1" + (-NumericValue).ToString("X4")) +
          (LowerOffset >= 0 ? "0" + LowerOffset.ToString("X4") : "1" + (-LowerOffset).ToString("X4")) +
          (UpperOffset >= 0 ? "0" + UpperOffset.ToString("X4") : "1" + (-UpperOffset).ToString("X4")) +
          (TitleOffset >= 0 ? "0" + TitleOffset.ToString("X4") : "1" + (-TitleOffset).ToString("X4")) +
          CharSet.ToString("X2");
        return sb;
      }
      
      public static CharacterData GetInfo(int code) {
        return Table[code];
      }

      /// <summary>
      /// Only tab and space count; newline and other Unicode spaces return false.
      /// </summary>
      public static bool IsWhiteSpace(int code) {
        return code == 0x0009 || code == 0x0020;
      }

      public static bool IsSeparator(int code) {
        CharacterData key = CharacterData.GetInfo(code);
        // Returns true only when the category byte is 1, 2, 9 or 16.
        switch (key.GeneralCategory) {
            case 1:
            case 2:
            case 9:
            case 16:
              return true;
        }
        return false;
      }

      /// <summary>
      /// A class which represents a contiguous range of unicode chars,
      /// which have identical character info.
      /// </summary>
      public class CodeRange {
        public int Start;
        public int End;

        public CodeRange(int start, int end) {
          this.Start = start;
          this.End = end;
        }

        /// <summary>
        /// Start 0x41 and End 0x5A give "0041-005A;", while a single code point gives "0041;".
        /// </summary>
        public override string ToString() {
          return Start.ToString("X4") + (Start != End ? '-' + End.ToString("X4") : "") + ';';
        }
      }
  }
}
