/*
 * Computes per-character text attributes for a shared array of entries: grapheme-cluster breaks,
 * word breaks, line-break codes and bidirectional embedding levels. It then reshapes a tree of
 * text-run nodes to match the resolved levels. Rule matrices built once in the static constructor
 * drive the grapheme, word and line passes, and each of those passes writes one flag or code per
 * entry over a segment's index range. Analyze runs the passes in order and then ProcessSegment,
 * which resolves explicit levels with a SegmentCursor walking the segment's nested runs, then weak
 * types, neutral types and implicit levels, and finally builds run nodes. Nested types load
 * hyphenation dictionaries and per-code-point Unicode properties from embedded resources.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.IO;
using System.Xml;
using Dalronia.Collections;
using NameTable = Dalronia.Collections.NameTable;

namespace Dalronia.Text
{
	//
	// Class aimed to obtain attributes of each character in Unicode string
	//
	partial class Unicode
	{
		//
		// Grapheme cluster classes
		//
		public const byte GraphemeAny = 0;
		public const byte GraphemeLF = 1;
		public const byte Control = 2;
		public const byte GraphemeExtend = 3;
		public const byte GraphemeL = 4;
		public const byte GraphemeV = 5;
		public const byte GraphemeT = 6;
		public const byte GraphemeLV = 7;
		public const byte GraphemeLVT = 8;
		/// <summary>
		/// The ten grapheme classes run from 0 to 9 and index both dimensions of graphemeBreaks.
		/// graphemeSection in CharProperties is created with a maximum of 9, so adding a class
		/// means raising the 10 in the static constructor and widening that section.
		/// </summary>
		public const byte GraphemeCR = 9;

		//
		// Word segmentation classes
		//
		public const byte WordAny = 0;
		public const byte WordKatakana = 1;
		public const byte WordALetter = 2;
		public const byte WordMidLetter = 3;
		public const byte WordMidNum = 4;
		public const byte WordNumeric = 5;
		public const byte WordExtendNumLet = 6;
		/// <summary>
		/// WordCR, WordLF and WordExtend are produced by GetWordClass from the grapheme class, not
		/// from stored word data; LoadWordBreak maps no name to any of them.
		/// </summary>
		public const byte WordCR = 7;
		public const byte WordLF = 8;
		public const byte WordExtend = 9;
		public const byte Format = 10;
		/// <summary>
		/// WordStart and WordEnd never come from character data: GetWordClass returns them for
		/// positions before the first entry and after the last, which is why wordRules is 13 by 13.
		/// </summary>
		public const byte WordStart = 11;
		public const byte WordEnd = 12;

		//
		// Line breaking classes
		//
		public const byte LineXX = 0;
		public const byte LineCR = 1;
		public const byte LineLF = 2;
		public const byte LineCM = 3;
		public const byte LineSG = 4;
		public const byte LineGL = 5;
		public const byte LineCB = 6;
		public const byte LineSP = 7;
		public const byte LineZW = 8;
		public const byte LineNL = 9;
		public const byte LineWJ = 10;
		public const byte LineJL = 11;
		public const byte LineJV = 12;
		public const byte LineJT = 13;
		public const byte LineH2 = 14;
		public const byte LineH3 = 15;
		public const byte LineBK = 16;
		public const byte LineOP = 17;
		public const byte LineCL = 18;
		public const byte LineQU = 19;
		public const byte LineNS = 20;
		public const byte LineEX = 21;
		public const byte LineSY = 22;
		public const byte LineIS = 23;
		public const byte LinePR = 24;
		public const byte LinePO = 25;
		public const byte LineNU = 26;
		public const byte LineAL = 27;
		public const byte LineID = 28;
		public const byte LineIN = 29;
		public const byte LineHY = 30;
		public const byte LineBB = 31;
		public const byte LineBA = 32;
		public const byte LineSA = 33;
		public const byte LineAI = 34;
		public const byte LineB2 = 35;
		/// <summary>
		/// LineStart and LineEnd are returned by GetLineClass for positions outside the entries
		/// array and have no data name, which is why lineRules is 38 by 38 while lineBreakSection
		/// only holds up to 35.
		/// </summary>
		public const byte LineStart = 36;
		public const byte LineEnd = 37;

		//
		// Character bidi types
		//
		public const byte BidiL = 0;
		public const byte BidiLRE = 1;
		public const byte BidiLRO = 2;
		public const byte R = 3;
		public const byte BidiAL = 4;
		public const byte BidiRLE = 5;
		public const byte BidiRLO = 6;
		public const byte PDF = 7;
		public const byte BidiEN = 8;
		public const byte BidiES = 9;
		public const byte BidiET = 10;
		public const byte BidiAN = 11;
		public const byte BidiCS = 12;
		public const byte BidiNSM = 13;
		public const byte BidiBN = 14;
		public const byte B = 15;
		public const byte BidiS = 16;
		public const byte BidiWS = 17;
		/// <summary>
		/// BidiON, 18, is the largest bidi type and the maximum given to the bidi section of
		/// CharProperties.
		/// </summary>
		public const byte BidiON = 18;

		#region Class variables
		/// <summary>
		/// graphemeBreaks[prev][next] is true when a cluster boundary falls between a character of
		/// grapheme class prev and one of class next.
		/// </summary>
		static bool[][] graphemeBreaks;
		/// <summary>
		/// wordRules[prev][next] holds an action code read by IsWordBreak: 0 breaks, 1 joins, 2
		/// judges by the character before, and 3 to 6 scan ahead or back past Format and Extend.
		/// </summary>
		static byte[][] wordRules;
		/// <summary>
		/// lineRules[prev][next] holds a code read by GetLineBreak: 1 for pairs kept together, 2
		/// after BK, CR, LF and NL and before LineEnd, 0 elsewhere, and 3 or 4 for pairs resolved
		/// by looking back.
		/// </summary>
		static byte[][] lineRules;
		#endregion

		#region Static constructor
		/// <summary>
		/// Fills the three matrices in a fixed sequence in which later whole-row and whole-column
		/// loops overwrite cells set by earlier ones. Moving a block changes the resulting rules
		/// even when the block itself is unchanged.
		/// </summary>
		static Unicode()
		{
			graphemeBreaks = new bool[10][];
			for (int i = 0; i < 10; ++i)
				graphemeBreaks[i] = new bool[10];
			// Start from a break between every pair, then clear the pairs that stay in one
			// cluster.
			for (int i = 0; i < 10; ++i)
				for (int j = 0; j < 10; ++j)
					graphemeBreaks[i][j] = true;
			// No cluster break before an Extend character, whatever precedes it.
			for (int i = 0; i < 10; ++i)
				graphemeBreaks[i][GraphemeExtend] = false;
			// Hangul sequences stay together: L may be followed by L, V, LV or LVT; V or LV by V
			// or T; LVT or T by T.
			graphemeBreaks[GraphemeLVT][GraphemeT] = false;
			graphemeBreaks[GraphemeT][GraphemeT] = false;
			graphemeBreaks[GraphemeLV][GraphemeV] = false;
			graphemeBreaks[GraphemeLV][GraphemeT] = false;
			graphemeBreaks[GraphemeV][GraphemeV] = false;
			graphemeBreaks[GraphemeV][GraphemeT] = false;
			graphemeBreaks[GraphemeL][GraphemeL] = false;
			graphemeBreaks[GraphemeL][GraphemeV] = false;
			graphemeBreaks[GraphemeL][GraphemeLV] = false;
			graphemeBreaks[GraphemeL][GraphemeLVT] = false;
			// Runs after the Extend and Hangul rules, so a break falls before and after Control,
			// CR and LF even where a cell had been cleared, as in
			// graphemeBreaks[GraphemeCR][GraphemeExtend].
			for (int i = 0; i < 10; ++i) {
				graphemeBreaks[i][Control] = true;
				graphemeBreaks[i][GraphemeCR] = true;
				graphemeBreaks[i][GraphemeLF] = true;
				graphemeBreaks[Control][i] = true;
				graphemeBreaks[GraphemeCR][i] = true;
				graphemeBreaks[GraphemeLF][i] = true;
			}
			// The one exception to the loop above: CR followed by LF is a single cluster.
			graphemeBreaks[GraphemeCR][GraphemeLF] = false;

			// Cells default to 0, a break; the assignments below mark joined pairs with 1 and
			// pairs that need context with the higher codes.
			wordRules = new byte[13][];
			for (int i = 0; i < 13; ++i)
				wordRules[i] = new byte[13];
			for (int i = 0; i < 13; ++i)
				for (int j = 0; j < 13; ++j)
					wordRules[i][j] = 0;
			// ExtendNumLet joins with letters, digits, Katakana and itself on either side, and
			// Katakana joins Katakana.
			wordRules[WordExtendNumLet][WordALetter] = 1;
			wordRules[WordExtendNumLet][WordNumeric] = 1;
			wordRules[WordExtendNumLet][WordKatakana] = 1;
			wordRules[WordALetter][WordExtendNumLet] = 1;
			wordRules[WordNumeric][WordExtendNumLet] = 1;
			wordRules[WordExtendNumLet][WordExtendNumLet] = 1;
			wordRules[WordKatakana][WordExtendNumLet] = 1;
			wordRules[WordKatakana][WordKatakana] = 1;
			// A MidNum between digits holds only with a digit on its far side. Numeric then MidNum
			// gets 6, so IsWordBreak looks ahead past the MidNum, and MidNum then Numeric gets 5,
			// so it looks back. For digit, MidNum, digit both pairs stay joined; with a letter in
			// place of the last digit the first pair breaks.
			wordRules[WordNumeric][WordMidNum] = 6;
			wordRules[WordMidNum][WordNumeric] = 5;
			wordRules[WordNumeric][WordALetter] = 1;
			wordRules[WordALetter][WordNumeric] = 1;
			wordRules[WordNumeric][WordNumeric] = 1;
			// MidLetter works the same way between letters: ALetter then MidLetter gets 3 (look
			// ahead for a letter) and MidLetter then ALetter gets 4 (look back).
			wordRules[WordMidLetter][WordALetter] = 4;
			wordRules[WordALetter][WordMidLetter] = 3;
			wordRules[WordALetter][WordALetter] = 1;
			// The bound 11 covers the stored classes 0 to 10 but not WordStart or WordEnd. An
			// Extend or Format on the left gets 2, so the pair is judged by the character before
			// it; on the right it gets 1, so no break falls before it.
			for (int i = 0; i < 11; ++i) {
				wordRules[WordExtend][i] = 2;
				wordRules[Format][i] = 2;
				wordRules[i][WordExtend] = 1;
				wordRules[i][Format] = 1;
			}
			// Overwrites four cells the loop just set to 2, so runs of Extend and Format
			// characters never break inside.
			wordRules[WordExtend][WordExtend] = 1;
			wordRules[WordExtend][Format] = 1;
			wordRules[Format][WordExtend] = 1;
			wordRules[Format][Format] = 1;
			// Clears every CR and LF row and column, including cells the Extend loop set, so
			// IsWordBreak reports a break next to CR or LF; only the CR LF pair is restored to 1
			// below.
			for (int i = 0; i < 13; ++i) {
				wordRules[WordLF][i] = 0;
				wordRules[WordCR][i] = 0;
				wordRules[i][WordCR] = 0;
				wordRules[i][WordLF] = 0;
			}
			wordRules[WordCR][WordLF] = 1;

			// Cells default to 0; later whole-row and whole-column loops overwrite earlier single
			// cells, so the order of the blocks below matters.
			lineRules = new byte[38][];
			for (int i = 0; i < 38; ++i)
				lineRules[i] = new byte[38];
			for (int i = 0; i < 38; ++i)
				for (int j = 0; j < 38; ++j)
					lineRules[i][j] = 0;
			// Pairwise rules among letters, numbers, brackets, prefix and postfix classes,
			// followed by the Hangul jamo and syllable classes JL, JV, JT, H2 and H3.
			lineRules[LineAL][LineOP] = 1;
			lineRules[LineNU][LineOP] = 1;
			lineRules[LineCL][LineAL] = 1;
			lineRules[LineCL][LineNU] = 1;
			lineRules[LineIS][LineAL] = 1;
			lineRules[LineAL][LineAL] = 1;
			lineRules[LineJL][LineIN] = 1;
			lineRules[LineJV][LineIN] = 1;
			lineRules[LineJT][LineIN] = 1;
			lineRules[LineH2][LineIN] = 1;
			lineRules[LineH3][LineIN] = 1;
			lineRules[LineJL][LinePO] = 1;
			lineRules[LineJV][LinePO] = 1;
			lineRules[LineJT][LinePO] = 1;
			lineRules[LineH2][LinePO] = 1;
			lineRules[LineH3][LinePO] = 1;
			lineRules[LinePR][LineJL] = 1;
			lineRules[LinePR][LineJV] = 1;
			lineRules[LinePR][LineJT] = 1;
			lineRules[LinePR][LineH2] = 1;
			lineRules[LinePR][LineH3] = 1;
			lineRules[LineJL][LineJL] = 1;
			lineRules[LineJL][LineJV] = 1;
			lineRules[LineJL][LineH2] = 1;
			lineRules[LineJL][LineH3] = 1;
			lineRules[LineJV][LineJV] = 1;
			lineRules[LineJV][LineJT] = 1;
			lineRules[LineH2][LineJV] = 1;
			lineRules[LineH2][LineJT] = 1;
			lineRules[LineJT][LineJT] = 1;
			lineRules[LineH3][LineJT] = 1;
			lineRules[LineCL][LinePO] = 1;
			lineRules[LineCL][LinePR] = 1;
			lineRules[LineNU][LinePO] = 1;
			lineRules[LineNU][LinePR] = 1;
			lineRules[LinePO][LineOP] = 1;
			lineRules[LinePO][LineNU] = 1;
			lineRules[LinePR][LineOP] = 1;
			lineRules[LinePR][LineNU] = 1;
			lineRules[LineHY][LineNU] = 1;
			lineRules[LineIS][LineNU] = 1;
			lineRules[LineNU][LineNU] = 1;
			lineRules[LineSY][LineNU] = 1;
			lineRules[LinePR][LineID] = 1;
			lineRules[LinePR][LineAL] = 1;
			lineRules[LinePO][LineAL] = 1;
			lineRules[LineID][LinePO] = 1;
			lineRules[LineAL][LineNU] = 1;
			lineRules[LineNU][LineAL] = 1;
			lineRules[LineAL][LineIN] = 1;
			lineRules[LineID][LineIN] = 1;
			lineRules[LineIN][LineIN] = 1;
			lineRules[LineNU][LineIN] = 1;
			// No break before BA, HY or NS, nor after BB.
			for (int i = 0; i < 38; ++i) {
				lineRules[i][LineBA] = 1;
				lineRules[i][LineHY] = 1;
				lineRules[i][LineNS] = 1;
				lineRules[LineBB][i] = 1;
			}
			// Clears CB in both directions, undoing the BB row and the BA, HY and NS columns for
			// CB; the QU, OP and later loops still set some CB cells again.
			for (int i = 0; i < 38; ++i) {
				lineRules[i][LineCB] = 0;
				lineRules[LineCB][i] = 0;
			}
			// QU keeps both of its neighbours.
			for (int i = 0; i < 38; ++i) {
				lineRules[i][LineQU] = 1;
				lineRules[LineQU][i] = 1;
			}
			lineRules[LineB2][LineB2] = 1;
			lineRules[LineCL][LineNS] = 1;
			lineRules[LineQU][LineOP] = 1;
			// No break after OP; of this row only the LineEnd column is later changed, to 2.
			for (int i = 0; i < 38; ++i)
				lineRules[LineOP][i] = 1;
			// Every pair starting with a space gets 3, so GetLineBreak decides it from what
			// precedes the spaces; the loops below still overwrite some columns of this row with 1
			// or 2.
			for (int i = 0; i < 38; ++i)
				lineRules[LineSP][i] = 3;
			// No break before CL, EX, IS or SY, even after a space, because this runs after the SP
			// row was set.
			for (int i = 0; i < 38; ++i) {
				lineRules[i][LineCL] = 1;
				lineRules[i][LineEX] = 1;
				lineRules[i][LineIS] = 1;
				lineRules[i][LineSY] = 1;
			}
			// GL glues both neighbours; the skip leaves [LineSP][LineGL] at 3, and
			// [LineGL][LineSP] is set on its own next.
			for (int i = 0; i < 38; ++i) {
				if (i == LineSP)
					continue;
				lineRules[i][LineGL] = 1;
				lineRules[LineGL][i] = 1;
			}
			lineRules[LineGL][LineSP] = 1;
			// WJ glues both neighbours, spaces included.
			for (int i = 0; i < 38; ++i) {
				lineRules[i][LineWJ] = 1;
				lineRules[LineWJ][i] = 1;
			}
			// A CM on the left gets 4, so GetLineBreak judges the pair by the character the marks
			// attach to; the column loops below still overwrite the SP, ZW and break columns of
			// this row.
			for (int i = 0; i < 38; ++i)
				lineRules[LineCM][i] = 4;
			// After ZW a break is allowed (0); the column loops below still set the SP, ZW and
			// break cells of this row.
			for (int i = 0; i < 38; ++i)
				lineRules[LineZW][i] = 0;
			// No break before a space or ZW.
			for (int i = 0; i < 38; ++i) {
				lineRules[i][LineSP] = 1;
				lineRules[i][LineZW] = 1;
			}
			// No break before BK, CR, NL or LF; the break falls after them instead.
			for (int i = 0; i < 38; ++i) {
				lineRules[i][LineBK] = 1;
				lineRules[i][LineCR] = 1;
				lineRules[i][LineNL] = 1;
				lineRules[i][LineLF] = 1;
			}
			// After LF, CR or NL every pair gets 2, overriding the column loops above; CR LF is
			// set back to 1 next.
			for (int i = 0; i < 38; ++i) {
				lineRules[LineLF][i] = 2;
				lineRules[LineCR][i] = 2;
				lineRules[LineNL][i] = 2;
			}
			lineRules[LineCR][LineLF] = 1;
			// BK gets 2 in every column, including BK, CR, NL and LF.
			for (int i = 0; i < 38; ++i)
				lineRules[LineBK][i] = 2;
			// Every pair ending at LineEnd gets 2 and every pair starting at LineStart gets 1. The
			// pass with i = LineStart sets [LineStart][LineEnd] to 2, and the later pass with i =
			// LineEnd sets it back to 1, so the whole LineStart row ends up 1.
			for (int i = 0; i < 38; ++i) {
				lineRules[i][LineEnd] = 2;
				lineRules[LineStart][i] = 1;
			}
		}
		#endregion

		#region Word segmentation
		/// <summary>
		/// Maps a position to a word class. Below 0 gives WordStart and past the array gives
		/// WordEnd, so the look-ahead and look-back scans in IsWordBreak meet a class that stops
		/// them. Inside the array the grapheme class in FirstAttribute takes precedence: Extend, CR
		/// and LF become WordExtend, WordCR and WordLF, and any other character uses its stored
		/// word class in SecondAttribute.
		/// </summary>
		static int GetWordClass(int index, CharEntry[] entries)
		{
			if (index < 0)
				return WordStart;
			else if (index >= entries.Length)
				return WordEnd;
			else
				switch (entries[index].FirstAttribute) {
				case GraphemeExtend:
					return WordExtend;
				case GraphemeCR:
					return WordCR;
				case GraphemeLF:
					return WordLF;
				default:
					return entries[index].SecondAttribute;
			}
		}

		/// <summary>
		/// Looks up the wordRules code for the pair; positions refer to the whole entries array, so
		/// a pair at a segment's edge can consult characters outside the segment.
		/// </summary>
		static byte GetWordRule(int first, int second, CharEntry[] entries)
		{
			return wordRules[GetWordClass(first, entries)][GetWordClass(second, entries)];
		}

		/// <summary>
		/// Returns true when a word boundary falls between first and second, acting on the rule
		/// code: 0 breaks, 1 joins, 2 drops the left character and retries with the one before it,
		/// and 3 to 6 scan past Format and Extend. Example: for letter, Extend, letter the second
		/// pair has code 2, the retried pair (letter, letter) has 1, so no break.
		/// </summary>
		static bool IsWordBreak(int first, int second, CharEntry[] entries)
		{
			switch (GetWordRule(first, second, entries)) {
			case 0:
				return true;
			case 1:
				return false;
			case 2:
				return IsWordBreak(first - 1, second, entries);
			case 3:
				// Case 3, ALetter then MidLetter: join only if the next class after second,
				// skipping Format and Extend, is ALetter; any other class, including WordEnd past
				// the array, means a break.
				for (int i = second; ; ++i) {
					if (GetWordClass(i + 1, entries) == WordALetter)
						return false;
					if (GetWordClass(i + 1, entries) != Format && GetWordClass(i + 1, entries) != WordExtend)
						return true;
				}
			case 4:
				// Case 4, MidLetter then ALetter: the mirror of case 3, scanning left from first;
				// WordStart before index 0 ends the scan with a break.
				for (int i = first; ; --i) {
					if (GetWordClass(i - 1, entries) == WordALetter)
						return false;
					if (GetWordClass(i - 1, entries) != Format && GetWordClass(i - 1, entries) != WordExtend)
						return true;
				}
			// Cases 6 and 5 repeat cases 3 and 4 with WordNumeric in place of WordALetter, for a
			// MidNum between digits.
			case 6:
				for (int i = second; ; ++i) {
					if (GetWordClass(i + 1, entries) == WordNumeric)
						return false;
					if (GetWordClass(i + 1, entries) != Format && GetWordClass(i + 1, entries) != WordExtend)
						return true;
				}
			case 5:
				for (int i = first; ; --i) {
					if (GetWordClass(i - 1, entries) == WordNumeric)
						return false;
					if (GetWordClass(i - 1, entries) != Format && GetWordClass(i - 1, entries) != WordExtend)
						return true;
				}
			default:
				return true;
			}
		}
		#endregion

		#region Line breaking
		/// <summary>
		/// Line class of a position: LineStart below 0, LineEnd past the array, otherwise the
		/// stored Classification. The LineStart value is what stops the backward scans in
		/// GetLineBreak at the start of the text.
		/// </summary>
		static int GetLineClass(int index, CharEntry[] entries)
		{
			if (index < 0)
				return LineStart;
			else if (index >= entries.Length)
				return LineEnd;
			else
				return entries[index].Classification;
		}

		/// <summary>
		/// Returns 0, 1 or 2 for the pair (first, second), the value ComputeSpacing stores as
		/// CodeKind. Codes 0 to 2 come straight from lineRules; codes 3 and 4 are first resolved
		/// into one of them by scanning backwards.
		/// </summary>
		static byte GetLineBreak(int first, int second, CharEntry[] entries)
		{
			switch (lineRules[GetLineClass(first, entries)][GetLineClass(second, entries)]) {
			case 0:
				return 0;
			case 1:
				return 1;
			case 2:
				return 2;
			// Code 3 has a space on the left. The scan steps back over spaces and returns 1 only
			// if they follow the class the right character needs: OP or QU before OP, B2 before
			// B2, CL before NS, and OP before anything else. Example: CL, SP, SP, NS returns 1,
			// while AL, SP, NS returns 0.
			case 3:
				switch (GetLineClass(second, entries)) {
				case LineOP:
					for (int index = first; ; --index) {
						if (GetLineClass(index - 1, entries) == LineOP
								|| GetLineClass(index - 1, entries) == LineQU)
							return 1;
						if (GetLineClass(index - 1, entries) != LineSP)
							return 0;
					}
				case LineB2:
					for (int index = first; ; --index) {
						if (GetLineClass(index - 1, entries) == LineB2)
							return 1;
						if (GetLineClass(index - 1, entries) != LineSP)
							return 0;
					}
				case LineNS:
					for (int index = first; ; --index) {
						if (GetLineClass(index - 1, entries) == LineCL)
							return 1;
						if (GetLineClass(index - 1, entries) != LineSP)
							return 0;
					}
				default:
					for (int index = first; ; --index) {
						if (GetLineClass(index - 1, entries) == LineOP)
							return 1;
						if (GetLineClass(index - 1, entries) != LineSP)
							return 0;
					}
				}
			// Code 4 has a combining mark on the left. The scan skips back over further marks; a
			// CR, LF, SP, ZW, NL or BK base makes the marks count as AL, and any other base is
			// re-evaluated in place of the marks. Example: AL, CM, AL is judged as AL, AL. At the
			// start of text the base is LineStart, whose row is all 1.
			case 4:
				for (int index = first; ; --index) {
					switch (GetLineClass(index - 1, entries)) {
					case LineCM:
						continue;
					case LineCR:
					case LineLF:
					case LineSP:
					case LineZW:
					case LineNL:
					case LineBK:
						return lineRules[LineAL][GetLineClass(second, entries)];
					default:
						return GetLineBreak(index - 1, second, entries);
					}
				}
			default:
				return 0;
			}
		}
		#endregion

		#region ResolveWeakTypes
		/// <summary>
		/// Rewrites the bidi types in CodeSubgroup for start..end while CodeGroup holds each
		/// entry's embedding level. AL becomes R, and NSM, EN, ES, CS and ET are resolved from
		/// neighbours and from the last strong type. Explicit codes and BN are passed over through
		/// SkipExplicit. L, R, AN and the neutrals keep their types here for ResolveNeutralTypes
		/// and AssignLevels.
		/// </summary>
		static void ResolveWeakTypes(CharEntry[] entries, int start, int end)
		{
			// sor is the direction at the run's start: the parity of the higher of this level and
			// the level of the nearest earlier entry with a different level, or of this level
			// alone if there is none. Example: level 1 after level 2 gives L; level 1 after level
			// 0 gives R.
			byte sor;
			if (entries[start].CodeGroup % 2 == 0)
				sor = BidiL;
			else
				sor = R;

			for (int i = start - 1; i >= 0; --i) {
				if (entries[i].CodeGroup > entries[start].CodeGroup) {
					if (entries[i].CodeGroup % 2 == 0)
						sor = BidiL;
					else
						sor = R;
					break;
				} else if (entries[i].CodeGroup < entries[start].CodeGroup) {
					if (entries[start].CodeGroup % 2 == 0)
						sor = BidiL;
					else
						sor = R;
					break;
				}
			}
			// previous records, per case below, the type later ES, CS and ET decisions compare
			// against; lastStrong holds the last L, R or AL before rewriting. Both start as sor.
			int previous = sor;
			int lastStrong = sor;
			for (int i = start; i <= end; ++i) {
				// SkipExplicit moves i past explicit codes and BN, so each case acts on the next
				// ordinary entry.
				switch (SkipExplicit(entries, ref i, end)) {
				case BidiL:
				case R:
					lastStrong = entries[i].CodeSubgroup;
					previous = entries[i].CodeSubgroup;
					break;
				case BidiAL:
					// lastStrong keeps AL so later digits can become AN, while the entry itself
					// becomes R.
					lastStrong = entries[i].CodeSubgroup;
					entries[i].CodeSubgroup = R;
					previous = entries[i].CodeSubgroup;
					break;
				// An NSM takes the type before it, and --i makes the loop process the same entry
				// again under that type. At index 0 or after a level change it gets L or R from
				// level parity instead.
				case BidiNSM:
					entries[i].CodeSubgroup = GetPreviousType(entries, i);
					--i;
					break;
				// previous stays EN even when the entry is rewritten, so a following ES, CS or ET
				// still sees a number. After AL the digit becomes AN; after L it becomes L.
				case BidiEN:
					previous = entries[i].CodeSubgroup;
					if (lastStrong == BidiAL)
						entries[i].CodeSubgroup = BidiAN;
					else if (lastStrong == BidiL)
						entries[i].CodeSubgroup = BidiL;
					break;
				// An ES with L or EN before it and EN after it joins the number when previous is
				// EN: it becomes L if the last strong type is L, otherwise EN. Every other ES
				// becomes ON. Example with lastStrong L: EN ES EN, as in 1+2, ends as L L L.
				case BidiES:
					if ((GetPreviousType(entries, i) == BidiL
							|| GetPreviousType(entries, i) == BidiEN)
							&& GetNextType(entries, i) == BidiEN) {
						if (previous == BidiEN) {
							if (lastStrong == BidiL) {
								entries[i].CodeSubgroup = BidiL;
								// previous is set to EN rather than ES here, so a following ET
								// still counts as following a number.
								previous = BidiEN;
								break;
							}
							entries[i].CodeSubgroup = BidiEN;
						} else {
							entries[i].CodeSubgroup = BidiON;
						}
					} else {
						entries[i].CodeSubgroup = BidiON;
					}
					previous = BidiES;
					break;
				// A CS with L or EN before it and EN after it is treated like the ES above when
				// previous is EN. A CS between AN and AN, or between AN and EN after AL, becomes
				// AN. A CS matching neither neighbour pattern becomes ON.
				case BidiCS:
					if ((GetPreviousType(entries, i) == BidiEN
							|| GetPreviousType(entries, i) == BidiL)
							&& GetNextType(entries, i) == BidiEN) {
						if (previous == BidiEN) {
							if (lastStrong == BidiL) {
								entries[i].CodeSubgroup = BidiL;
								previous = BidiEN;
								break;
							}
							entries[i].CodeSubgroup = BidiEN;
						}
					} else if (GetPreviousType(entries, i) == BidiAN) {
						if (GetNextType(entries, i) == BidiAN)
							entries[i].CodeSubgroup = BidiAN;
						else if (GetNextType(entries, i) == BidiEN && lastStrong == BidiAL)
							entries[i].CodeSubgroup = BidiAN;
						else
							entries[i].CodeSubgroup = BidiON;
					} else {
						entries[i].CodeSubgroup = BidiON;
					}
					previous = BidiCS;
					break;
				// An ET right after an EN, as resolved so far, takes the number's type: L when the
				// last strong type is L, otherwise EN. The second test catches an ET whose
				// preceding EN was already rewritten to L.
				case BidiET:
					if (GetPreviousType(entries, i) == BidiEN) {
						if (lastStrong == BidiL)
							entries[i].CodeSubgroup = BidiL;
						else
							entries[i].CodeSubgroup = BidiEN;
						previous = BidiET;
						break;
					}
					if (GetPreviousType(entries, i) == BidiL
							&& (previous == BidiEN || previous == BidiET)) {
						if (lastStrong == BidiL)
							entries[i].CodeSubgroup = BidiL;
						else
							entries[i].CodeSubgroup = BidiEN;
						previous = BidiET;
						break;
					}
					// Otherwise the ET looks ahead through a run of ETs for an EN. If one follows,
					// the ET becomes L, R or EN by the last strong type (R after AL); if not, it
					// becomes ON. Example: ET ET EN with lastStrong R turns the first ET into EN.
					bool found = false;
					for (int j = i; j < end; ++j) {
						if (GetNextType(entries, j) == BidiEN) {
							if (lastStrong == BidiL)
								entries[i].CodeSubgroup = BidiL;
							else if (lastStrong == BidiAL)
								entries[i].CodeSubgroup = R;
							else
								entries[i].CodeSubgroup = BidiEN;
							previous = BidiET;
							found = true;
							break;
						}
						if (GetNextType(entries, j) != BidiET)
							break;
					}
					if (!found)
						entries[i].CodeSubgroup = BidiON;
					break;
				case BidiAN:
					previous = entries[i].CodeSubgroup;
					break;
				}
			}
		}
		#endregion

		#region ResolveNeutralTypes
		/// <summary>
		/// Gives each B, S, WS and ON entry a strong type. A neutral with R-like sides (R, AN or
		/// EN, as GetPreviousStrong and GetNextStrong count them) becomes R, one with L on both
		/// sides becomes L, and any other takes its level's direction, L when even and R when odd.
		/// Example: R WS AN gives R for the space; L WS R at level 0 gives L.
		/// </summary>
		static void ResolveNeutralTypes(CharEntry[] entries, int start, int end)
		{
			for (int i = start; i <= end; ++i) {
				// Only the neutral types reach the resolution below; every other type continues
				// the loop unchanged.
				switch (SkipExplicit(entries, ref i, end)) {
				case B:
				case BidiS:
				case BidiWS:
				case BidiON:
					break;
				default:
					continue;
				}

				if (GetPreviousStrong(entries, i) == R
					&& GetNextStrong(entries, i) == R)
					entries[i].CodeSubgroup = R;
				else if (GetPreviousStrong(entries, i) == BidiL && GetNextStrong(entries, i) == BidiL)
					entries[i].CodeSubgroup = BidiL;
				else if (entries[i].CodeGroup % 2 == 0)
					entries[i].CodeSubgroup = BidiL;
				else
					entries[i].CodeSubgroup = R;
			}
		}
		#endregion

		#region AssignLevels
		/// <summary>
		/// Raises CodeGroup from the embedding level to the final level by type. On an even level R
		/// adds 1 and EN or AN add 2; on an odd level L, EN and AN add 1. Example: an AN at level 0
		/// ends at 2, and an L at level 1 ends at 2. Other types leave the level as it is.
		/// </summary>
		static void AssignLevels(CharEntry[] entries, int start, int end)
		{
			for (int i = start; i <= end; ++i) {
				if (entries[i].CodeGroup % 2 == 0) {
					switch (entries[i].CodeSubgroup) {
					case BidiL:
						break;
					case R:
						entries[i].CodeGroup += 1;
						break;
					case BidiEN:
					case BidiAN:
						entries[i].CodeGroup += 2;
						break;
					}
				} else {
					switch (entries[i].CodeSubgroup) {
					case R:
						break;
					case BidiL:
					case BidiEN:
					case BidiAN:
						entries[i].CodeGroup += 1;
						break;
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Advances index by reference past LRE, LRO, RLE, RLO, PDF and BN entries and returns the
		/// type of the first other entry, so the caller's loop carries on from there.
		/// </summary>
		static int SkipExplicit(CharEntry[] entries, ref int index, int end)
		{
			switch (entries[index].CodeSubgroup) {
			case BidiLRE:
			case BidiLRO:
			case BidiRLE:
			case BidiRLO:
			case PDF:
			case BidiBN:
				++index;
				return SkipExplicit(entries, ref index, end);
			default:
				return entries[index].CodeSubgroup;
			}
		}

		/// <summary>
		/// Type of the entry before index as the weak rules see it. At index 0 it is L or R from
		/// the entry's own level parity; where the level changes it comes from the parity of the
		/// higher of the two levels. Otherwise it is the neighbour's CodeSubgroup, stepping further
		/// back over explicit codes and BN. Example: levels 2 then 1 give L for the second entry.
		/// </summary>
		static int GetPreviousType(CharEntry[] entries, int index)
		{
			if (index == 0) {
				if (entries[index].CodeGroup % 2 == 0)
					return BidiL;
				else
					return R;
			} else {
				if (entries[index].CodeGroup > entries[index - 1].CodeGroup) {
					if (entries[index].CodeGroup % 2 != 0)
						return R;
					else
						return BidiL;
				} else if (entries[index].CodeGroup < entries[index - 1].CodeGroup) {
					if (entries[index - 1].CodeGroup % 2 != 0)
						return R;
					else
						return BidiL;
				} else {
					switch (entries[index - 1].CodeSubgroup) {
					case BidiLRE:
					case BidiLRO:
					case BidiRLE:
					case BidiRLO:
					case PDF:
					case BidiBN:
						return GetPreviousType(entries, index - 1);
					default:
						return entries[index - 1].CodeSubgroup;
					}
				}
			}
		}

		/// <summary>
		/// Mirror of GetPreviousType looking right; the last entry of the array uses its own
		/// level's parity.
		/// </summary>
		static int GetNextType(CharEntry[] entries, int index)
		{
			if (index == entries.Length - 1) {
				if (entries[index].CodeGroup % 2 == 0)
					return BidiL;
				else
					return R;
			} else {
				if (entries[index].CodeGroup > entries[index + 1].CodeGroup) {
					if (entries[index].CodeGroup % 2 != 0)
						return R;
					else
						return BidiL;
				} else if (entries[index].CodeGroup < entries[index + 1].CodeGroup) {
					if (entries[index + 1].CodeGroup % 2 != 0)
						return R;
					else
						return BidiL;
				} else {
					switch (entries[index + 1].CodeSubgroup) {
					case BidiLRE:
					case BidiLRO:
					case BidiRLE:
					case BidiRLO:
					case PDF:
					case BidiBN:
						return GetNextType(entries, index + 1);
					default:
						return entries[index + 1].CodeSubgroup;
					}
				}
			}
		}

		/// <summary>
		/// Scans left from index for the nearest strong direction: R, AN and EN count as R, L
		/// counts as L, and other types are passed over. A level change stops the scan with the
		/// higher level's direction, and reaching the start of the array gives the direction of the
		/// entry's own level.
		/// </summary>
		static byte GetPreviousStrong(CharEntry[] entries, int index)
		{
			for (int i = index - 1; i >= 0; --i) {
				if (entries[index].CodeGroup > entries[i].CodeGroup) {
					if (entries[index].CodeGroup % 2 == 0)
						return BidiL;
					else
						return R;
				} else if (entries[index].CodeGroup < entries[i].CodeGroup) {
					if (entries[i].CodeGroup % 2 == 0)
						return BidiL;
					else
						return R;
				} else {
					if (entries[index].CodeGroup == entries[i].CodeGroup) {
						if (entries[i].CodeSubgroup == R
							|| entries[i].CodeSubgroup == BidiAN
							|| entries[i].CodeSubgroup == BidiEN)
							return R;
						else if (entries[i].CodeSubgroup == BidiL)
							return BidiL;
					}
				}
			}
			if (entries[index].CodeGroup % 2 == 0)
				return BidiL;
			else
				return R;
		}

		/// <summary>
		/// Mirror of GetPreviousStrong, scanning right to the end of the array.
		/// </summary>
		static byte GetNextStrong(CharEntry[] entries, int index)
		{
			for (int i = index + 1; i < entries.Length; ++i) {
				if (entries[index].CodeGroup > entries[i].CodeGroup) {
					if (entries[index].CodeGroup % 2 == 0)
						return BidiL;
					else
						return R;
				} else if (entries[index].CodeGroup < entries[i].CodeGroup) {
					if (entries[i].CodeGroup % 2 == 0)
						return BidiL;
					else
						return R;
				} else {
					if (entries[index].CodeGroup == entries[i].CodeGroup) {
						if (entries[i].CodeSubgroup == R
							|| entries[i].CodeSubgroup == BidiAN
							|| entries[i].CodeSubgroup == BidiEN)
							return R;
						else if (entries[i].CodeSubgroup == BidiL)
							return BidiL;
					}
				}
			}
			if (entries[index].CodeGroup % 2 == 0)
				return BidiL;
			else
				return R;
		}

		#region Explicit levels
		/// <summary>
		/// Returns the bidi code the explicit-level pass sees at index. When cursor.Compare reports
		/// no node transition, this is the character's own class in FourthAttribute. At a
		/// transition, a node being entered acts as LRE or RLE (Open) or LRO or RLO (Close2) by its
		/// Script, and leaving a node acts as PDF. Nodes of kind None are stepped over by moving
		/// the cursor and asking again.
		/// </summary>
		static int GetExplicitCode(CharEntry[] entries, ref SegmentCursor cursor, ref int index)
		{
			if (!cursor.Compare(index))
				return entries[index].FourthAttribute;
			if (cursor.inside) {
				if (cursor.current.Direction == SegmentKind.None) {
					cursor.MoveNext(ref index);
					return GetExplicitCode(entries, ref cursor, ref index);
				}
				if (cursor.current.Direction == SegmentKind.Open && cursor.current.Script == Side.Left)
					return BidiLRE;
				if (cursor.current.Direction == SegmentKind.Open && cursor.current.Script == Side.Right)
					return BidiRLE;
				if (cursor.current.Direction == SegmentKind.Close2 && cursor.current.Script == Side.Left)
					return BidiLRO;
				if (cursor.current.Direction == SegmentKind.Close2 && cursor.current.Script == Side.Right)
					return BidiRLO;
			} else {
				if (cursor.current.Direction == SegmentKind.None) {
					cursor.MoveNext(ref index);
					return GetExplicitCode(entries, ref cursor, ref index);
				}
				return PDF;
			}
			// 100 matches none of the explicit cases in ResolveExplicitLevels, so the caller
			// handles the position as an ordinary character.
			return 100;
		}

		/// <summary>
		/// Assigns embedding levels by recursion. Each embedding or override code moves the cursor
		/// on and calls itself with the next higher odd level (RLE, RLO) or even level (LRE, LRO),
		/// and a PDF returns to the caller. Ordinary entries get CodeGroup set to the current level
		/// and CodeSubgroup set to L or R under an override, or to their own class otherwise.
		/// Example: from level 0, RLE opens level 1 and LRE opens level 2; from level 1, RLE opens
		/// 3.
		/// </summary>
		static void ResolveExplicitLevels(CharEntry[] entries, ITextNode segment,
				ref SegmentCursor cursor, ref int index, byte level, Side side)
		{
			Side currentSide = side;
			while (cursor.Compare(segment.End) || index <= segment.End) {
				switch (GetExplicitCode(entries, ref cursor, ref index)) {
				case BidiRLE:
					// Nesting only opens below 61, so the deepest level reachable is 62, from 60
					// by LRE or LRO; a code past the limit only clears this level's override side.
					if (level < 61) {
						cursor.MoveNext(ref index);
						if (level % 2 == 0)
							ResolveExplicitLevels(entries, segment, ref cursor, ref index, (byte)(level + 1), Side.None);
						else
							ResolveExplicitLevels(entries, segment, ref cursor, ref index, (byte)(level + 2), Side.None);
					} else {
						currentSide = Side.None;
					}
					break;
				case BidiLRE:
					if (level < 61) {
						cursor.MoveNext(ref index);
						if (level % 2 == 1)
							ResolveExplicitLevels(entries, segment, ref cursor, ref index, (byte)(level + 1), Side.None);
						else
							ResolveExplicitLevels(entries, segment, ref cursor, ref index, (byte)(level + 2), Side.None);
					} else {
						currentSide = Side.None;
					}
					break;
				case BidiRLO:
					if (level < 61) {
						cursor.MoveNext(ref index);
						if (level % 2 == 0)
							ResolveExplicitLevels(entries, segment, ref cursor, ref index, (byte)(level + 1), Side.Right);
						else
							ResolveExplicitLevels(entries, segment, ref cursor, ref index, (byte)(level + 2), Side.Right);
					} else {
						currentSide = Side.None;
					}
					break;
				case BidiLRO:
					if (level < 61) {
						cursor.MoveNext(ref index);
						if (level % 2 == 1)
							ResolveExplicitLevels(entries, segment, ref cursor, ref index, (byte)(level + 1), Side.Left);
						else
							ResolveExplicitLevels(entries, segment, ref cursor, ref index, (byte)(level + 2), Side.Left);
					} else {
						cursor.MoveNext(ref index);
						currentSide = Side.None;
					}
					break;
				case PDF:
					return;
				case BidiBN:
					cursor.MoveNext(ref index);
					break;
				default:
					switch (currentSide) {
					case Side.None:
						entries[index].CodeSubgroup = (byte)entries[index].FourthAttribute;
						break;
					case Side.Left:
						entries[index].CodeSubgroup = BidiL;
						break;
					case Side.Right:
						entries[index].CodeSubgroup = R;
						break;
					}
					entries[index].CodeGroup = level;
					break;
				}
				// Every case ends with one more MoveNext, which also consumes the PDF that ended a
				// nested call.
				cursor.MoveNext(ref index);
			}
			// Leaves index just past the segment for the caller.
			index = segment.End + 1;
		}
		#endregion

		#region Building runs
		/// <summary>
		/// Turns the resolved levels of start..end into run nodes under segment. level must not
		/// exceed any entry's level in the range, or an exception is thrown; ProcessSegment passes
		/// the minimum. Each stretch of higher levels goes to BuildLevel, then the whole range is
		/// split at the base level.
		/// </summary>
		static void BuildRuns(int start, int end, int level, CharEntry[] entries,
				ITextNode segment, SegmentFactory factory)
		{
			int index = start;
			int tmp = entries[index].CodeGroup;
			for (; index <= end; ++index) {
				tmp = entries[index].CodeGroup;
				if (tmp > level) {
					// BuildLevel leaves index on the first entry below level + 1, or just past
					// end, and the loop's ++index then moves past it.
					BuildLevel(level + 1, ref index, end, entries, segment, factory);
				} else if (tmp < level) {
					throw new Exception();
				}
			}

			SplitRuns(segment, start, end, level, level, factory);
		}

		/// <summary>
		/// Handles one contiguous stretch whose levels are all at least level, recursing for inner
		/// stretches one level higher, then calls SplitRuns so the stretch gets its own node and
		/// direction. Example: levels 0 1 2 1 0 give a stretch for the single 2 and an enclosing
		/// stretch for 1 2 1.
		/// </summary>
		static void BuildLevel(int level, ref int index, int end, CharEntry[] entries,
				ITextNode segment, SegmentFactory factory)
		{
			int first = index;
			while (index <= end) {
				int current = entries[index].CodeGroup;

				if (current > level) {
					BuildLevel(level + 1, ref index, end, entries, segment, factory);
					// Cancels the ++index below, so the entry that ended the inner stretch is
					// examined at this level.
					--index;
				} else if (current < level) {
					break;
				}
				++index;
			}
			// end becomes the last index of this stretch; it is a local copy, so the caller's end
			// is not changed.
			if (end >= index) {
				end = index - 1;
			}

			// firstLevel is the level of the stretch's first entry; SplitRuns only marks an
			// existing exact-fit node when it equals level.
			SplitRuns(segment, first, end, level, entries[first].CodeGroup, factory);
		}

		/// <summary>
		/// Returns the first direct child whose range covers start..end, or segment itself when
		/// none does; SplitRuns uses the self-return to stop descending.
		/// </summary>
		static ITextNode FindChild(ITextNode segment, int start, int end)
		{
			for (int i = 0; i < segment.Runs.Count; ++i) {
				if (((ITextNode)segment.Runs[i]).Start <= start
					&& end <= ((ITextNode)segment.Runs[i]).End) {
					return ((ITextNode)segment.Runs[i]);
				}
			}
			return segment;
		}

		/// <summary>
		/// Makes the tree under segment hold a node spanning start..end, marked Left for an even
		/// level or Right for an odd one. It descends to the deepest node covering the range and
		/// marks it if it fits exactly. Otherwise it splits leaves with Contains and groups the
		/// covered pieces under a new node made by factory, or by a SegmentNode when factory is
		/// null.
		/// </summary>
		static void SplitRuns(ITextNode segment, int start, int end, int level,
				int firstLevel, SegmentFactory factory)
		{
			ITextNode node = segment;
			// Stops at a leaf or at a node none of whose children covers the whole range.
			while (!(node.Runs == null | node.Runs.Count == 0)) {
				if (node == FindChild(node, start, end)) {
					break;
				}
				node = FindChild(node, start, end);
			}

			if ((node.Start == start) && (node.End == end)) {
				if (firstLevel == level) {
					if (level % 2 == 0)
						node.Script = Side.Left;
					else
						node.Script = Side.Right;
					return;
				}
			} else {
				if (segment != node) {
					// The deepest node is a leaf below segment. It is wrapped in a copy of itself,
					// so splitting it with Contains changes the wrapper's run list. Example: leaf
					// 0..9 and range 3..5 give a wrapper holding 0..2, 3..5 and 6..9, and the
					// middle piece is marked.
					if (node.Runs == null | node.Runs.Count == 0) {
						ITextNode newNode;
						if (factory == null)
							newNode = new SegmentNode(node.Start, node.End, node.Script,
									node.Direction);
						else
							newNode = factory(node.Start, node.End, node.Script,
									node.Direction);
						newNode.Runs.Add(node);
						int position = node.Parent.Runs.IndexOf(node);
						node.Parent.Runs.RemoveAt(position);
						node.Parent.Runs.Insert(position, newNode);
						newNode.Parent = node.Parent;
						node.Parent = newNode;
						// Splits after end first; only the next call's result decides which piece
						// covers the range.
						node.Contains(end);
						// A split before start makes the covered piece the second run; with no
						// split, start is the leaf's first index and the covered piece is the
						// first run.
						if (node.Contains(start - 1)) {
							if (level % 2 == 0)
								((ITextNode)newNode.Runs[1]).Script = Side.Left;
							else
								((ITextNode)newNode.Runs[1]).Script = Side.Right;
						} else {
							if (level % 2 == 0)
								((ITextNode)newNode.Runs[0]).Script = Side.Left;
							else
								((ITextNode)newNode.Runs[0]).Script = Side.Right;
						}

					} else {

						// The deepest node below segment has children. The children holding start
						// and end are split at the range edges when they straddle them, and
						// splitStart and splitEnd count those splits for the index arithmetic of
						// the removal loops below.
						int first = 0;
						int last = 0;
						int splitEnd = 0;
						int splitStart = 0;
						for (first = 0; first < node.Runs.Count; ++first) {
							if (((ITextNode)node.Runs[first]).Start <= start
								&& start <= ((ITextNode)node.Runs[first])
								.End) {
								if (((ITextNode)node.Runs[first])
										.Start == start) {
									for (last = first; last
											< node.Runs.Count;
											++last) {
										if (((ITextNode)node.Runs[last])
											.Start <= end
											&& end <=
											((ITextNode)node.Runs[last])
											.End) {
											if (end < ((ITextNode)node.Runs[last])
												.End) {
												((ITextNode)node.Runs[last])
													.Contains(end);
												++splitEnd;
											}
											++last;
											break;
										}
									}
									--last;
								} else {
									((ITextNode)node.Runs[first])
									.Contains(start - 1);
									++splitStart;
									for (last = first; last
											< node.Runs.Count;
											++last) {
										if (((ITextNode)node.Runs[last])
											.Start <= end
											&& end <=
											((ITextNode)node.Runs[last])
											.End) {
											if (end < ((ITextNode)node.Runs[last])
												.End) {
												((ITextNode)node.Runs[last])
													.Contains(end);
												++splitEnd;
											}
											++last;
											break;
										}
									}

									--last;
								}

								break;
							}
						}
						// tmp spans start..end. It receives a copy of node's child list, then node
						// loses the covered children and tmp loses the ones outside the range, and
						// tmp is inserted where the covered children were.
						ITextNode tmp;
						if (factory == null)
							tmp = new SegmentNode(start, end);
						else
							tmp = factory(start, end,
									Side.None,
									SegmentKind.None);

						for (int k = 0; k < node.Runs.Count; ++k) {
							tmp.Runs.Add(node.Runs[k]);
						}

						for (int k = 0;
								k < last - first + splitStart + splitEnd;
								++k) {
							node.Runs.RemoveAt(first + splitStart);
						}

						for (int k = 0; k < first + splitStart; ++k) {
							tmp.Runs.RemoveAt(0);
						}

						for (int k = tmp.Runs.Count - (last - first
									+ splitStart + splitEnd), j = 0; j < k;
								++j) {
							tmp.Runs.RemoveAt(last - first + 1 - splitStart);
						}

						node.Runs.Insert(first + splitStart, tmp);
						tmp.Parent = node;

						// Both the new group and its last child are marked with the level's
						// direction.
						if (level % 2 == 0) {
							tmp.Script = Side.Left;
							((ITextNode)tmp.Runs[tmp.Runs.Count - 1])
							.Script = Side.Left;
						} else {
							tmp.Script = Side.Right;
							((ITextNode)tmp.Runs[tmp.Runs.Count - 1])
							.Script = Side.Right;
						}
					}
				} else {

					// The deepest node is segment itself and has no children: a copy of segment
					// becomes its only child and is split at end and before start, as in the leaf
					// case above.
					if (segment.Runs == null | segment.Runs.Count == 0) {
						ITextNode tmp;
						if (factory == null)
							tmp = new SegmentNode(segment.Start,
									segment.End, segment.Script,
									segment.Direction);
						else
							tmp = factory(segment.Start,
									segment.End, segment.Script,
									segment.Direction);

						segment.Runs.Add(tmp);
						tmp.Parent = segment;
						tmp.Contains(end);
						if (tmp.Contains(start - 1)) {

							if (level % 2 == 0)
								((ITextNode)segment.Runs[1]).Script = Side.Left;
							else
								((ITextNode)segment.Runs[1]).Script = Side.Right;
						} else {

							if (level % 2 == 0)
								((ITextNode)segment.Runs[0]).Script = Side.Left;
							else
								((ITextNode)segment.Runs[0]).Script = Side.Right;
						}


					} else {
						// segment has children but none covers the range. The child holding start
						// is split before it, the child holding end is split after it, and the
						// covered children are regrouped under tmp as in the branch above.
						int first = 0;
						int last = 0;
						for (first = 0; first < node.Runs.Count; ++first) {
							if (((ITextNode)node.Runs[first]).Start < start
									&& start <= ((ITextNode)node.Runs[
										first]).End) {
								((ITextNode)node.Runs[first]).Contains(start - 1);
								last = first;
								for (; last < node.Runs.Count; ++last) {
									if (((ITextNode)node.Runs[last])
										.Start <= end
										&& end < ((ITextNode)node.Runs[last])
										.End) {
										((ITextNode)node.Runs[last])
											.Contains(end);
										++last;
										break;
									}
								}
								--last;
								break;
							}
						}
						// The child after the split at start and the child at last are marked
						// before they are moved under tmp.
						if (level % 2 == 0) {
							((ITextNode)node.Runs[first + 1]).Script = Side.Left;
							((ITextNode)node.Runs[last]).Script = Side.Left;
						} else {
							((ITextNode)node.Runs[first + 1]).Script = Side.Right;
							((ITextNode)node.Runs[last]).Script = Side.Right;
						}

						ITextNode tmp;
						if (factory == null)
							tmp = new SegmentNode(start, end);
						else
							tmp = factory(start, end,
									Side.None,
									SegmentKind.None);

						for (int k = 0; k < node.Runs.Count; ++k) {
							tmp.Runs.Add(node.Runs[k]);
						}

						int count = node.Runs.Count - last + 1;
						for (int k = 0; k < count; ++k) {
							node.Runs.RemoveAt(first + 1);
						}
						for (int k = 0; k < first + 1; ++k) {
							tmp.Runs.RemoveAt(0);
						}

						count = tmp.Runs.Count - last + first;
						for (int k = 0; k < count; ++k) {
							tmp.Runs.RemoveAt(last - first);
						}
						node.Runs.Insert(first + 1, tmp);

						if (level % 2 == 0)
							tmp.Script = Side.Left;
						else
							tmp.Script = Side.Right;
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns a plain SegmentNode covering start..end with Side.None and SegmentKind.None, the
		/// same kind of node SplitRuns creates when no factory is given.
		/// </summary>
		public static ITextNode CreateSegment(int start, int end)
		{
			return new SegmentNode(start, end);
		}

		#region SetShapedOrNotShapedFlags
		/// <summary>
		/// Sets FirstFlag on each entry to whether a grapheme cluster starts there, using the
		/// grapheme classes of the entry and the one before it. The loop covers Start + 1 to End -
		/// 1; Start is always marked as a cluster start, and the entry at End keeps its flag.
		/// </summary>
		public static void ComputeGraphemeBreaks(EntryTable table, ITextNode segment)
		{
			for (int i = segment.Start + 1; i < segment.End; ++i)
				table.entries[i].FirstFlag =
					graphemeBreaks[table.entries[i - 1].FirstAttribute][
					table.entries[i].FirstAttribute];
			table.entries[segment.Start].FirstFlag = true;
		}
		#endregion

		#region SetWordBreakFlags
		/// <summary>
		/// Sets SecondFlag where a word starts, pairing each entry with the one before it through
		/// IsWordBreak; the look-ahead and look-back rules may read entries outside the segment.
		/// ApplyHyphenation finds word starts through SecondFlag.
		/// </summary>
		public static void ComputeWordBreaks(EntryTable table, ITextNode segment)
		{
			for (int i = segment.Start + 1; i < segment.End; ++i)
				table.entries[i].SecondFlag =
					IsWordBreak(i - 1, i, table.entries);
			table.entries[segment.Start].SecondFlag = true;
		}
		#endregion

		#region SetLineBreakKinds
		/// <summary>
		/// Stores in CodeKind the GetLineBreak code (0, 1 or 2) for the pair ending at each entry
		/// from Start + 1 to End - 1; the entry at Start gets no code here.
		/// </summary>
		public static void ComputeSpacing(EntryTable table, ITextNode segment)
		{
			for (int i = segment.Start + 1; i < segment.End; ++i)
				table.entries[i].CodeKind =
					GetLineBreak(i - 1, i, table.entries);
		}
		#endregion

		#region SetLevels
		/// <summary>
		/// Runs the bidi steps for the segment: explicit levels, weak types, neutral types,
		/// implicit levels, then run building from the lowest resulting level. Each step reads what
		/// the previous one wrote into CodeGroup and CodeSubgroup, so the order is fixed.
		/// </summary>
		public static void ProcessSegment(EntryTable table, ITextNode segment, SegmentFactory factory)
		{
			// segment.Level gives the base level before the adjustment below.
			byte level = (byte)segment.Level;
			SegmentCursor cursor = new SegmentCursor(segment);
			int index = 0;
			// With no preset direction, the first strong character fixes the base level. R or AL
			// makes it odd by adding 1 to an even level, and L makes it even by setting an odd
			// level to 0. Example: base 0 with first strong R gives 1; base 3 with first strong L
			// gives 0.
			if (segment.Script == Side.None) {
				for (int i = segment.Start; i <= segment.End; ++i) {
					if (table.entries[i].FourthAttribute == BidiAL ||
						table.entries[i].FourthAttribute == R) {
						if (level % 2 == 1)
							break;
						++level;
						break;
					}
					if (table.entries[i].FourthAttribute == BidiL) {
						if (level % 2 == 0)
							break;
						level = 0;
						break;
					}
				}
			}
			ResolveExplicitLevels(table.entries, segment, ref cursor, ref index, level, segment.Script);

			ResolveWeakTypes(table.entries, segment.Start, segment.End);
			ResolveNeutralTypes(table.entries, segment.Start, segment.End);
			AssignLevels(table.entries, segment.Start, segment.End);

			// BuildRuns needs the smallest level in the range as its base.
			int lowest = table.entries[segment.Start].CodeGroup;
			for (int i = segment.Start; i <= segment.End; ++i) {
				if (table.entries[i].CodeGroup < lowest)
					lowest = table.entries[i].CodeGroup;
			}
			BuildRuns(segment.Start, segment.End, lowest,
				table.entries, segment, factory);
		}
		#endregion

		#region CompleteStep
		/// <summary>
		/// The three break passes read only stored class attributes and write separate fields
		/// (FirstFlag, SecondFlag, CodeKind), so none depends on another. ProcessSegment then
		/// rewrites CodeGroup and CodeSubgroup and may add run nodes to segment.
		/// </summary>
		public static void Analyze(EntryTable table, ITextNode segment,
				SegmentFactory factory)
		{
			ComputeGraphemeBreaks(table, segment);
			ComputeWordBreaks(table, segment);
			ComputeSpacing(table, segment);
			ProcessSegment(table, segment, factory);
		}
		#endregion

		#region Hyphenation
		/// <summary>
		/// Walks the linked entries from index 0 along Next until -1, gathering each word as the
		/// symbols from one SecondFlag entry up to the next one. Words of at least leftMin +
		/// rightMin symbols are passed to Hyphenator.Hyphenate, and the returned points are stepped
		/// through along the same links. Example: with leftMin 2 and rightMin 3, a word needs 5
		/// symbols.
		/// </summary>
		public static void
		ApplyHyphenation(EntryTable table, IEnumerable languages, int leftMin, int rightMin)
		{
			int index = 0;
			int next = 0;
			do {
				StringBuilder sb = new StringBuilder();
				// An entry without SecondFlag is passed over until a word start is found.
				if (table.entries[index].SecondFlag) {
					next = index;
					do {
						sb.Append(table.entries[next].Symbol);
						next = table.entries[next].Next;
					} while (next != -1
							&& !table.entries[next].SecondFlag);
					string word = sb.ToString();
					if (rightMin + leftMin <= word.Length) {
						int[] points = Hyphenator.Hyphenate(
							word, languages, leftMin, rightMin);
						int position = index;
						int pointIndex = 0;
						int count = 0;
						if (points != null && points.Length != 0) {
							do {
								if (count == points[pointIndex] - 1) {
									position =
										table.entries[position].Next;
									position =
										table.entries[position].Next;
									++count;
									++pointIndex;
								} else {
									++count;
									position =
										table.entries[position].Next;
								}

							} while (pointIndex != points.Length);
						}
					}
					// The next word begins at the entry that ended this one; if that was -1 the
					// walk stops.
					index = next;
				} else
					index = table.entries[index].Next;
			} while (index != -1);
		}
		#endregion

		//
		// Text run node
		//
		private class SegmentNode : ITextNode
		{
			/// <summary>
			/// side and kind are the direction and explicit kind given at construction; Script
			/// falls back to the parent when side is None.
			/// </summary>
			private Side side;
			private SegmentKind kind;
			private int start;
			private int end;
			/// <summary>
			/// Child nodes in index order; an empty list marks a leaf.
			/// </summary>
			private IList runs;
			private ITextNode parent;

			/// <summary>
			/// Every constructor creates an empty run list, so Runs is non-null on a freshly made
			/// node.
			/// </summary>
			public SegmentNode(Side side, SegmentKind kind)
			{
				this.side = side;
				this.kind = kind;
				runs = new System.Collections.ArrayList();
			}

			public SegmentNode(Side side, int start)
			{
				this.start = start;
				this.side = side;
				runs = new System.Collections.ArrayList();
			}

			public SegmentNode(int start, int end)
			{
				this.start = start;
				this.end = end;
				runs = new System.Collections.ArrayList();
			}

			public SegmentNode(int start, int end, Side side, SegmentKind kind)
			{
				this.start = start;
				this.end = end;
				this.side = side;
				this.kind = kind;
				runs = new System.Collections.ArrayList();
			}

			/// <summary>
			/// Splits a range at index when Start &lt;= index &lt; End, so the first piece ends at
			/// index and the second starts at index + 1, and returns true; otherwise it returns
			/// false and changes nothing. A leaf is split in its parent's run list, so parent must
			/// be set. A node with children first splits the child covering index, and children
			/// after it move to the second piece. Example: a parent holding 0..9 gets 0..4 and 5..9
			/// from Contains(4).
			/// </summary>
			public bool Contains(int index)
			{
				if (start <= index
						&& end > index) {
					if (runs.Count == 0 || runs == null) {
						for (int i = 0; i < parent.Runs.Count; ++i) {
							if (((ITextNode)parent.Runs[i]).End > index) {
								int tmp2 = ((ITextNode)parent.Runs[i]).End;
								((ITextNode)parent.Runs[i]).End = index;
								// Detach makes a shallow copy, so the new piece starts with the
								// same field values and then gets its own bounds.
								parent.Runs.Insert(i + 1, ((ITextNode)parent.Runs[i]).Detach());
								((ITextNode)parent.Runs[i + 1]).Start = ((ITextNode)parent.Runs[i]).End + 1;
								((ITextNode)parent.Runs[i + 1]).End = tmp2;

								break;
							}
						}
					} else {
						int index_to_break = 0;
						for (; index_to_break < runs.Count; ++index_to_break) {
							if (((ITextNode)runs[index_to_break]).End >= index) {
								((ITextNode)runs[index_to_break]).Contains(index);
								break;
							}
						}

						for (int i = 0; i < parent.Runs.Count; ++i) {
							if (((ITextNode)parent.Runs[i]).End >= index) {
								int tmp2 = ((ITextNode)parent.Runs[i]).End;
								((ITextNode)parent.Runs[i]).End = index;
								// The second piece gets a fresh run list below, so the two halves
								// do not share one child list.
								parent.Runs.Insert(i + 1, ((ITextNode)parent.Runs[i]).Detach());
								((ITextNode)parent.Runs[i + 1]).Start = ((ITextNode)parent.Runs[i]).End + 1;
								((ITextNode)parent.Runs[i + 1]).End = tmp2;

								((ITextNode)parent.Runs[i + 1]).Runs = new System.Collections.ArrayList();
								for (int k = 0; k < ((ITextNode)parent.Runs[i]).Runs.Count; ++k) {
									((ITextNode)parent.Runs[i + 1]).Runs.Add(((ITextNode)parent.Runs[i]).Runs[k]);
								}

								// The first piece keeps the children up to index_to_break and the
								// second keeps those after it.
								for (int k = 0, n = ((ITextNode)parent.Runs[i]).Runs.Count - index_to_break - 1; k < n; ++k) {
									((ITextNode)parent.Runs[i]).Runs.RemoveAt(index_to_break + 1);
								}

								for (int k = 0; k < index_to_break + 1; ++k) {
									((ITextNode)parent.Runs[i + 1]).Runs.RemoveAt(0);
								}

								break;
							}
						}
					}
				} else {
					return false;
				}
				return true;
			}

			/// <summary>
			/// Returns a shallow copy made by MemberwiseClone; the copy shares runs and parent with
			/// this node until one of them is replaced.
			/// </summary>
			public ITextNode Detach()
			{
				return (ITextNode)this.MemberwiseClone();
			}

			public ITextNode Parent
			{
				get {
					return parent;
				}
				set {
					parent = value;
				}
			}
			public IList Runs
			{
				get {
					return runs;
				}
				set {
					runs = value;
				}
			}
			/// <summary>
			/// An unset side (None) inherits the parent's Script, so marking a group also marks its
			/// unmarked descendants.
			/// </summary>
			public Side Script
			{
				get
				{
					if (side != Side.None)
						return side;
					else if (parent != null)
						return parent.Script;
					else
						return Side.None;
				}
				set
				{
					side = value;
				}
			}
			public int Start
			{
				get
				{
					return start;
				}
				set
				{
					start = value;
				}
			}
			public int End
			{
				get
				{
					return end;
				}
				set
				{
					end = value;
				}
			}
			/// <summary>
			/// The setter ignores the value; kind is fixed at construction.
			/// </summary>
			public SegmentKind Direction
			{
				get
				{
					return kind;
				}
				set
				{
				}
			}

			/// <summary>
			/// Always 0, and the setter ignores the value, so ProcessSegment starts a SegmentNode
			/// at base level 0.
			/// </summary>
			public int Level
			{
				get
				{
					return 0;
				}
				set
				{
				}
			}
			public void Insert(ITextNode node)
			{
				runs.Add(node);
			}

			/// <summary>
			/// Returns the last child itself, not a copy; with no children the ArrayList index of
			/// -1 throws.
			/// </summary>
			public ITextNode Clone()
			{
				return ((ITextNode)runs[runs.Count - 1]);
			}
		}

		//
		// Hyphenation dictionaries
		//
		public abstract class Hyphenator
		{
			/// <summary>
			/// Language name to HyphenationDictionary, filled once by the static constructor.
			/// </summary>
			public static Hashtable Dictionaries;

			private Hyphenator() {}

			/// <summary>
			/// Registers each embedded resource whose name ends in .hyph under the last
			/// dot-separated part before the extension, so Res.de.hyph is registered as de.
			/// Resources whose root is not a non-empty hyphenation-info element are skipped.
			/// Patterns are not read here; Parse only records the resource name for LoadPatterns.
			/// </summary>
			static Hyphenator()
			{
				Dictionaries = new Hashtable();
				Assembly assembly = Assembly.GetExecutingAssembly();
				foreach (string name in assembly.GetManifestResourceNames()) {
					if (name.EndsWith(".hyph")) {
						string language = name.Remove(name.Length - 5, 5);
						int lastdot = language.LastIndexOf('.');
						if (lastdot >= 0)
							language = language.Substring(lastdot + 1);
						HyphenationDictionary info = HyphenationDictionary.Parse(assembly, name);
						if (info != null)
							Dictionaries[language] = info;
					}
				}
			}

			/// <summary>
			/// Tries the languages in order and returns the first non-null result from a registered
			/// dictionary, or null when languages is null or none yields one. Unregistered names
			/// are passed over because the Hashtable indexer gives null for a missing key.
			/// </summary>
			public static int[]
			Hyphenate(string word, IEnumerable languages, int leftMin, int rightMin)
			{
				if (languages == null)
					return null;

				int[] result = null;
				foreach (string language in languages) {
					HyphenationDictionary info = Dictionaries[language] as HyphenationDictionary;
					if (info != null) {
						result = info.Process(word, leftMin, rightMin);
						if (result != null)
							break;
					}
				}
				return result;
			}

			/// <summary>
			/// Returns the hyphen character of the first registered language in the collection, or
			/// U+2010 when there is none.
			/// </summary>
			public static int GetHyphenChar(ICollection languages)
			{
				if (languages == null)
					return 8208; // Unicode HYPHEN
				foreach (string language in languages) {
					HyphenationDictionary info = Dictionaries[language] as HyphenationDictionary;
					if (info != null)
						return info.hyphenChar;
				}
				return 8208; // Unicode HYPHEN
			}

			/// <summary>
			/// Copies, for every registered language, the string of class representatives built by
			/// ParseClasses.
			/// </summary>
			public static Hashtable GetLanguageClasses()
			{
				Hashtable table = new Hashtable();
				foreach (DictionaryEntry de in Dictionaries)
					table[de.Key] = ((HyphenationDictionary)de.Value).classes;
				return table;
			}

			// Hyphenation engine
			private class HyphenationDictionary
			{
				/// <summary>
				/// Letter sequence to its digit values, filled lazily by LoadPatterns.
				/// </summary>
				internal Hashtable patterns;
				/// <summary>
				/// Non-null while patterns and exceptions are still to be read from this resource;
				/// LoadPatterns clears it once done.
				/// </summary>
				internal string resourceName;
				/// <summary>
				/// Maps each letter the dictionary accepts to the first letter of its class group.
				/// </summary>
				internal Hashtable classMap;
				internal string classes;

				/// <summary>
				/// Reads the dictionary header: it skips to the first element, which must be a
				/// non-empty hyphenation-info, then reads its direct children up to the closing
				/// tag. hyphen-char and hyphen-min set the hyphen character and the minimum letters
				/// before and after a break, classes is parsed at once, and patterns is skipped but
				/// marks the dictionary for lazy loading. Returns null when the root does not
				/// match.
				/// </summary>
				public static HyphenationDictionary
				Parse(Assembly assembly, string resourceName)
				{
					using (Stream s = assembly.GetManifestResourceStream(resourceName))
					{
						XmlTextReader reader =
							new XmlTextReader(s);
						// With no resolver the reader does not fetch external resources the
						// document refers to.
						reader.XmlResolver = null;

						while (reader.NodeType != XmlNodeType.Element)
							if (!reader.Read())
								break;

						if (reader.NodeType == XmlNodeType.Element &&
							reader.LocalName == "hyphenation-info" &&
							!reader.IsEmptyElement)
						{
							HyphenationDictionary result = new HyphenationDictionary();
							bool found = reader.Read();

							while (found)
							{
								switch (reader.NodeType)
								{
									case XmlNodeType.Element :
										switch (reader.LocalName)
										{
											case "hyphen-char" :
											{
												string hyphenCharValue =
													reader.GetAttribute("value");
												if (hyphenCharValue != null)
													result.hyphenChar = hyphenCharValue[0];
											}
												break;

											case "hyphen-min" :
											{
												string before =
													reader.GetAttribute("before");
												if (before != null)
													result.leftMin = int.Parse(before);
												string after =
													reader.GetAttribute("after");
												if (after != null)
													result.rightMin = int.Parse(after);
											}
												break;

											case "classes" :
												// ReadString has already moved the reader, so the
												// loop reads on and continues without the Skip
												// below.
												result.ParseClasses(reader.ReadString());
												found = reader.Read();
												continue;

											case "patterns" :
												result.resourceName = resourceName;
												reader.Skip();
												found = reader.Read();
												continue;
										}

										if (!reader.IsEmptyElement)
											reader.Skip();

										found = reader.Read();
										break;
									case XmlNodeType.EndElement :
										found = false;
										reader.Read();
										break;
									default :
										found = reader.Read();
										break;
								}
							}
							return result;
						}
					}
					return null;
				}

				/// <summary>
				/// Whole words with fixed break positions, keyed by the bare word and holding the
				/// same kind of positions Process returns.
				/// </summary>
				internal Hashtable exceptions = new Hashtable();

				/// <summary>
				/// Returns break positions for word, each the number of characters before a
				/// permitted break. An exception entry is returned as stored. Otherwise the word is
				/// wrapped in dots, a character outside classMap gives null, pattern values are
				/// computed, and each odd value between the minimums is a break. Example: a
				/// 7-letter word with both minimums 2 yields values for gaps 0 to 7, and only gaps
				/// 2 to 5 are tested.
				/// </summary>
				public int[]
				Process(string word, int leftMin, int rightMin)
				{
					LoadPatterns();

					PatternKey tmp = new PatternKey(word);

					int[] result = exceptions[tmp] as int[];
					if (result != null)
						return result;

					StringBuilder sb = new StringBuilder(".");

					foreach (char c in word)
						if (classMap.ContainsKey(c))
							sb.Append(c);
						else
							return null;

					sb.Append('.');
					word = sb.ToString();
					tmp = new PatternKey(word);

					// The caller's minimums can be raised to the dictionary's but never lowered
					// below them.
					leftMin = Math.Max(leftMin, this.leftMin);
					rightMin = Math.Max(rightMin, this.rightMin);
					int[] values = ComputeValues(word, tmp);

					int count = 0;
					for (int i = leftMin; i < values.Length - rightMin; ++i)
						if ((values[i] % 2) == 1)
							++count;

					result = new int[count];

					count = 0;
					for (int i = leftMin; i < values.Length - rightMin; ++i)
						if ((values[i] % 2) == 1)
							result[count++] = i;
					return result;
				}

				/// <summary>
				/// Slides key over the dotted word, looking up every substring at every start
				/// position and keeping the largest value for each gap. result[k] is the gap before
				/// letter k of the undotted word, so a pattern at position p writes its value i to
				/// result[p - 1 + i]; gaps outside the two dots fail the bounds check. key is
				/// changed in place, so no substrings are allocated.
				/// </summary>
				private int[]
				ComputeValues(string word, PatternKey key)
				{
					int[] result =
						new int[word.Length - 1];

					while (key.position < word.Length)
					{
						key.length = 1;
						while (
							key.length <= word.Length - key.position)
						{
							int[] pattern = patterns[key] as int[];
							if (pattern != null)
							{
								for (int i = 0; i <= key.length; ++i)
									if (key.position - 1 + i >= 0
										&& key.position - 1 + i < word.Length - 1)
									{
										result[key.position - 1 + i]
											= Math.Max(result[key.position - 1 + i], pattern[i]);
									}
							}
							++key.length;
						}
						++key.position;
					}
					return result;
				}

				/// <summary>
				/// Loads patterns and exceptions the first time Process runs. resourceName is
				/// checked again inside the lock so only one thread loads, and it is cleared at the
				/// end to mark the dictionary as loaded.
				/// </summary>
				private void
				LoadPatterns()
				{
					if (resourceName != null)
						lock (this)
							// Double check
							if (resourceName != null) {
								using (Stream s = Assembly.
										GetExecutingAssembly().GetManifestResourceStream(resourceName))
								{
									XmlTextReader reader =
										new XmlTextReader(s);
									reader.XmlResolver = null;

									while (reader.NodeType != XmlNodeType.Element)
										if (!reader.Read())
											break;

									if (reader.NodeType == XmlNodeType.Element &&
										reader.LocalName == "hyphenation-info" &&
										!reader.IsEmptyElement)
									{
										bool found = reader.Read();

										while (found)
										{
											switch (reader.NodeType)
											{
												case XmlNodeType.Element :
													switch (reader.LocalName)
													{
														case "patterns" :
															ParsePatterns(reader.ReadString());
															found = reader.Read();
															continue;

														// Exception words are separated by whitespace; a
														// hyphenChar inside a word, or a hyphen element,
														// records a break at the number of letters read so
														// far. Example: ta-ble with hyphenChar '-' stores
														// table with the single point 2. A word is stored
														// only when whitespace follows it, and holds at most
														// 100 letters and 100 points.
														case "exceptions" :
															{
																char[] chars = new char[100];
																int charCount = 0;
																int[] points = new int[100];
																int pointCount = 0;

																if (!reader.IsEmptyElement)
																{
																	found = reader.Read();

																	while (found)
																	{
																		switch (reader.NodeType)
																		{
																			case XmlNodeType.Text :
																			case XmlNodeType.CDATA :
																			case XmlNodeType.Whitespace :
																			case XmlNodeType.SignificantWhitespace :
																			{
																				string text = reader.Value;

																				for (int i = 0; i < text.Length; ++i)
																				{
																					char c = text[i];

																					if (c == '\t' || c == '\n' || c == '\r' || c == ' ')
																					{
																						if (charCount > 0)
																						{
																							int[] result =
																								new int[pointCount];
																							Buffer.BlockCopy(points, 0, result, 0, 4 * pointCount);
																							exceptions[new PatternKey(new string(chars, 0, charCount))] = result;
																						}

																						charCount = pointCount = 0;
																						continue;
																					}
																					if (c == hyphenChar)
																						points[pointCount++] = charCount;
																					else
																						chars[charCount++] = c;
																				}
																				found = reader.Read();
																			}
																				break;

																			case XmlNodeType.Element :
																				if (reader.LocalName == "hyphen")
																					points[pointCount++] = charCount;

																				if (!reader.IsEmptyElement)
																					reader.Skip();
																				found = reader.Read();
																				break;

																			case XmlNodeType.EndElement :
																				found = false;
																				break;

																			default :
																				found = reader.Read();
																				break;
																		}
																		if (!found)
																			break;
																	}
																}
																found = reader.Read();
															}
															break;

														default :
															if (!reader.IsEmptyElement)
																reader.Skip();
															found = reader.Read();
															break;
													}
													break;

												case XmlNodeType.EndElement :
													found = false;
													reader.Read();
													break;

												default :
													found = reader.Read();
													break;
											}
										}
									}
								}
								resourceName = null;
							}
				}

				/// <summary>
				/// Parses patterns in which digits sit between letters, storing for each letter
				/// sequence one value per gap, both ends included, with 0 where no digit is
				/// written. Example: a1b gives ab with 0 1 0, and .ab4 gives .ab with 0 0 0 4.
				/// Letters are classMap members and '.', so classes must already be parsed; any
				/// other character ends a pattern, which is stored only then, and a pattern holds
				/// at most 20 letters.
				/// </summary>
				private void ParsePatterns(string source)
				{
					if (source == null)
						return;
					patterns = new Hashtable();

					int[] values = new int[20];
					int count = 0;
					char[] chars = new char[20];
					int charsCount = 0;
					bool lastIsValue = true;

					foreach (char c in source)
						if (IsDigit(c))
						{
							values[count++] = (c - '0');
							lastIsValue = false;
						}
						else if (IsLetter(c))
						{
							// lastIsValue is true when no digit has followed the latest letter, so
							// a 0 is supplied for that gap before the next letter.
							if (lastIsValue)
								values[count++] = 0;
							lastIsValue = true;
							chars[charsCount++] = c;
						}
						else
						{
							if (charsCount > 0)
							{
								if (lastIsValue)
									values[count++] = 0;
								int[] result = new int[count];
								Buffer.BlockCopy(values, 0, result, 0, 4 * count);

								patterns[new PatternKey(new string(chars, 0, charsCount))] = result;
							}
							count = 0;
							charsCount = 0;
							lastIsValue = true;
						}
				}

				/// <summary>
				/// Reads whitespace-separated groups of up to four characters; each character in a
				/// group maps to the group's first character, and those first characters are joined
				/// into classes. Example: aA bB maps a and A to a, b and B to b, and gives classes
				/// ab. A group is taken only when whitespace follows it.
				/// </summary>
				private void ParseClasses(string source)
				{
					if (source == null)
						return;
					classMap = new Hashtable();

					StringBuilder names = new StringBuilder();
					char[] group = new char[4];
					int groupCount = 0;
					foreach (char c in source)
						switch (c)
						{
							case '\t' :
							case '\n' :
							case '\r' :
							case ' ' :
								if (groupCount > 0)
								{
									for (int i = 0; i < groupCount; ++i)
										classMap[group[i]] = group[0];
									names.Append(group[0]);
									groupCount = 0;
								}
								break;
							default :
								group[groupCount++] = c;
								break;
						}

					classes = names.ToString();
				}

				/// <summary>
				/// '.' counts as a letter so the word-edge markers in patterns are kept as part of
				/// the key.
				/// </summary>
				private bool IsLetter(char c)
				{
					return classMap.ContainsKey(c) || c == '.';
				}

				private static bool IsDigit(char c)
				{
					return c >= '0' && c <= '9';
				}

				internal int leftMin = 2;
				internal int rightMin = 2;
				internal char hyphenChar = '-';

				/// <summary>
				/// A view of text from position for length characters, compared by the characters
				/// it covers, so one mutable key can probe the Hashtable for any substring.
				/// </summary>
				private class PatternKey
				{
					private string text;
					internal int position = 0;
					internal int length = 0;

					public PatternKey(string text)
					{
						this.text = text;
						this.length = text.Length;
					}

					public PatternKey(string text, int position, int length)
					{
						this.text = text;
						this.position = position;
						this.length = length;
					}

					/// <summary>
					/// XOR of the character hashes ignores order, so ab and ba share a hash; Equals
					/// still compares the characters in order.
					/// </summary>
					public override int GetHashCode()
					{
						int result = 0;

						for (int i = 0; i < length; ++i)
							result ^= text[position + i].GetHashCode();
						return result;
					}

					/// <summary>
					/// Keys must have exactly the same runtime type and length to be equal.
					/// </summary>
					public override bool Equals(object obj)
					{
						if (obj == null || obj.GetType() != GetType())
							return false;

						PatternKey comparer = obj as PatternKey;

						if (comparer.length == length) {
							for (int i = 0; i < length; ++i) {
								if (text[position + i] != comparer.text[comparer.position + i])
									return false;
							}
							return true;
						}

						return false;
					}

					public override string ToString()
					{
						return text.Substring(position, length);
					}
				}
			}
		}

		/// <summary>
		/// A node paired with an index, the entries SegmentCursor pushes as it descends.
		/// </summary>
		private class StackEntry
		{
			public ITextNode segment;
			public int index;
			public StackEntry(ITextNode segment, int index)
			{
				this.segment = segment;
				this.index = index;
			}
		}

		//
		// Walks the nested runs of a segment
		//
		private class SegmentCursor
		{
			/// <summary>
			/// position is one past the end of the last leaf reached; while index is below it,
			/// MoveNext only steps index forward.
			/// </summary>
			public int position;
			/// <summary>
			/// inside is true while the cursor is entering current and false once current's range
			/// has been walked.
			/// </summary>
			public bool inside;
			public Stack stack;
			public ITextNode current;
			/// <summary>
			/// Starts inside the root node with an empty stack, so the first code seen is the
			/// root's own transition.
			/// </summary>
			public SegmentCursor(ITextNode node)
			{
				current = node;
				position = 0;
				inside = true;
				stack = new Stack();
			}
			/// <summary>
			/// Advances either the character index or the node walk. Within a leaf's range it
			/// increments index. Entering a node with children descends to its first child, and
			/// entering a leaf records position past its end and switches to leaving. Leaving pops
			/// the stack to reach the next node or an enclosing one. Since index does not move at a
			/// transition, several node codes can be reported at the same index.
			/// </summary>
			public void MoveNext(ref int index)
			{
				if (index < position) {
					++index;
				} else {
					if (inside) {
						if (this.current.Runs.Count != 0) {
							stack.Push(new StackEntry((ITextNode)this.current.Runs[0], 0));
							current = (ITextNode)this.current.Runs[0];
						} else {
							position = this.current.End + 1;
							inside = false;
						}
					} else {
						if (stack != null) {
							if (stack.Count != 0) {
								int next = ((StackEntry)stack.Pop()).index + 1;
								if (next < ((StackEntry)(stack.Peek())).segment.Runs.Count) {
									current = (ITextNode)((StackEntry)stack.Peek()).segment.Runs[next - 1];
									stack.Push(new StackEntry(((StackEntry)stack.Peek()).segment, next - 1));
									inside = true;
								} else {
									current = ((StackEntry)stack.Pop()).segment;
								}
							} else {
								position = this.current.End + 1;
							}
						}
					}
				}
			}
			/// <summary>
			/// True while the cursor is entering a node, or when index lies beyond position;
			/// GetExplicitCode then treats the index as a node transition.
			/// </summary>
			public bool Compare(int index)
			{
				if (position < index)
					return true;
				if (inside)
					return true;
				return false;
			}
		}

		#region CharacterAttributes
		/// <summary>
		/// Packs one code point's properties into two 32-bit vectors and a short. Each section is
		/// sized by its maximum value: 10, 9, 35 and 18 take 4, 4, 6 and 5 bits of lowBits, and 29,
		/// 9, 66 and 5 take 5, 4, 7 and 3 bits of highBits, 19 bits in each. An enum value above a
		/// section's maximum needs that section widened.
		/// </summary>
		public struct CharProperties
		{
			private BitVector32 lowBits;
			private short mirrorOffset;
			private BitVector32 highBits;

			/// <summary>
			/// Each section is created after the previous one so the fields sit side by side in
			/// lowBits; categorySection starts a second chain for highBits.
			/// </summary>
			private static readonly BitVector32.Section wordBreakSection =
				BitVector32.CreateSection(10);
			private static readonly BitVector32.Section graphemeSection =
				BitVector32.CreateSection(9, wordBreakSection);
			private static readonly BitVector32.Section lineBreakSection =
				BitVector32.CreateSection(35, graphemeSection);
			private static readonly BitVector32.Section bidiSection =
				BitVector32.CreateSection(18, lineBreakSection);
			private static readonly BitVector32.Section categorySection =
				BitVector32.CreateSection(29);
			private static readonly BitVector32.Section sentenceSection =
				BitVector32.CreateSection(9, categorySection);
			private static readonly BitVector32.Section scriptSection =
				BitVector32.CreateSection(66, sentenceSection);
			private static readonly BitVector32.Section widthSection =
				BitVector32.CreateSection(5, scriptSection);

			//
			// Character attributes index
			//
			public static CharProperties[] Table =
				new CharProperties[0x110000];

			/// <summary>
			/// Table holds one entry per code point from 0 to 0x10FFFF. Because CharProperties is a
			/// struct, Table[i].WordBreak = v writes into the array element itself; setting a
			/// property on a copied local would not.
			/// </summary>
			public int WordBreak
			{
				get
				{
					return lowBits[wordBreakSection];
				}
				set
				{
					lowBits[wordBreakSection] = value;
				}
			}
			public int GraphemeBreak
			{
				get
				{
					return lowBits[graphemeSection];
				}
				set
				{
					lowBits[graphemeSection] = value;
				}
			}
			public int LineBreak
			{
				get
				{
					return lowBits[lineBreakSection];
				}
				set
				{
					lowBits[lineBreakSection] = value;
				}
			}
			public int BidiClass
			{
				get
				{
					return lowBits[bidiSection];
				}
				set
				{
					lowBits[bidiSection] = value;
				}
			}
			public Unicode.GeneralCategory Category
			{
				get
				{
					return (Unicode.GeneralCategory)
						(this.highBits[categorySection]);
				}
				set
				{
					this.highBits[categorySection] = (int)value;
				}
			}
			public Unicode.SentenceBreak SentenceProperty
			{
				get
				{
					return (Unicode.SentenceBreak)
						(this.highBits[sentenceSection]);
				}
				set
				{
					this.highBits[sentenceSection] = (int)value;
				}
			}
			public Unicode.Script ScriptValue
			{
				get
				{
					return (Unicode.Script)
						(this.highBits[scriptSection]);
				}
				set
				{
					this.highBits[scriptSection] = (int)value;
				}
			}
			public Unicode.EastAsianWidth WidthClass
			{
				get
				{
					return (Unicode.EastAsianWidth)
						(this.highBits[widthSection]);
				}
				set
				{
					this.highBits[widthSection] = (int)value;
				}
			}
			/// <summary>
			/// Difference between this code point and its mirror, so the mirror is the code point
			/// minus the offset; 0 where no mirror was loaded.
			/// </summary>
			public short MirrorOffset
			{
				get
				{
					return mirrorOffset;
				}
				set
				{
					mirrorOffset = value;
				}
			}

			//
			// Loads character attributes from the embedded Unicode data files
			//
			public static void Load()
			{
				// Each embedded resource is matched by the end of its name and fed to one loader.
				// Each loader writes its own fields of Table, so resource order does not matter,
				// and resources matching no suffix are ignored.
				foreach (string file in
						Assembly.GetExecutingAssembly().GetManifestResourceNames()) {
					if (file.EndsWith("LineBreak.txt"))
						using (Stream s =
								Assembly.GetExecutingAssembly().GetManifestResourceStream(file))
							LoadLineBreak(s);
					else if (file.EndsWith("GraphemeBreakProperty.txt"))
						using (Stream s =
								Assembly.GetExecutingAssembly().GetManifestResourceStream(file))
							LoadGraphemeBreak(s);
					else if (file.EndsWith("WordBreakProperty.txt"))
						using (Stream s =
								Assembly.GetExecutingAssembly().GetManifestResourceStream(file))
							LoadWordBreak(s);
					else if (file.EndsWith("SentenceBreakProperty.txt"))
						using (Stream s =
								Assembly.GetExecutingAssembly().GetManifestResourceStream(file))
							LoadSentenceBreak(s);
					else if (file.EndsWith("Scripts.txt"))
						using (Stream s =
								Assembly.GetExecutingAssembly().GetManifestResourceStream(file))
							LoadScripts(s);
					else if (file.EndsWith("DerivedBidiClass.txt"))
						using (Stream s =
								Assembly.GetExecutingAssembly().GetManifestResourceStream(file))
							LoadBidiClass(s);
					else if (file.EndsWith("DerivedEastAsianWidth.txt"))
						using (Stream s =
								Assembly.GetExecutingAssembly().GetManifestResourceStream(file))
							LoadEastAsianWidth(s);
					else if (file.EndsWith("DerivedGeneralCategory.txt"))
						using (Stream s =
								Assembly.GetExecutingAssembly().GetManifestResourceStream(file))
							LoadCategory(s);
					else if (file.EndsWith("BidiMirroring.txt"))
						using (Stream s =
								Assembly.GetExecutingAssembly().GetManifestResourceStream(file))
							LoadMirroring(s);
				}
			}
			/// <summary>
			/// Reads lines of two hex code points and stores start minus mirror. Example: 0028
			/// paired with 0029 stores -1, and 0x28 - (-1) gives back 0x29.
			/// </summary>
			static void LoadMirroring(Stream stream)
			{
				int start;
				short offset;

				while (ReadMirrorLine(out start, out offset, stream))
					Table[start].MirrorOffset = offset;

				stream.Close();
			}
			/// <summary>
			/// Only the eight names listed are mapped; CR, LF and Extend are derived from grapheme
			/// classes by GetWordClass.
			/// </summary>
			static void LoadWordBreak(Stream stream)
			{
				int start, end;
				Tag tag;
				StringBuilder sb = new StringBuilder();
				NameTable mapping = new NameTable();
				mapping.Add("ALetter",      WordALetter);
				mapping.Add("Any",          WordAny);
				mapping.Add("ExtendNumLet", WordExtendNumLet);
				mapping.Add("Format",       Format);
				mapping.Add("Katakana",     WordKatakana);
				mapping.Add("MidLetter",    WordMidLetter);
				mapping.Add("MidNum",       WordMidNum);
				mapping.Add("Numeric",      WordNumeric);

				while (ReadLine(out start, out end, stream, out tag, mapping, sb))
					for (int i = start; i <= end; ++i)
						Table[i].WordBreak = (byte)(tag.Id);

				stream.Close();
			}
			static void LoadGraphemeBreak(Stream stream)
			{
				int start, end;
				Tag tag;
				StringBuilder sb = new StringBuilder();
				NameTable mapping = new NameTable();
				mapping.Add("Any",     GraphemeAny);
				mapping.Add("Control", Control);
				mapping.Add("CR",      GraphemeCR);
				mapping.Add("Extend",  GraphemeExtend);
				mapping.Add("L",       GraphemeL);
				mapping.Add("LF",      GraphemeLF);
				mapping.Add("LV",      GraphemeLV);
				mapping.Add("LVT",     GraphemeLVT);
				mapping.Add("V",       GraphemeV);
				mapping.Add("T",       GraphemeT);

				while (ReadLine(out start, out end, stream, out tag, mapping, sb))
					for (int i = start; i <= end; ++i)
						Table[i].GraphemeBreak = (byte)(tag.Id);

				stream.Close();
			}
			static void LoadSentenceBreak(Stream stream)
			{
				int start, end;
				Tag tag;
				StringBuilder sb = new StringBuilder();
				NameTable mapping = new NameTable();
				mapping.Add("Any",     (int)SentenceBreak.Any);
				mapping.Add("Close",   (int)SentenceBreak.Close);
				mapping.Add("Format",  (int)SentenceBreak.Format);
				mapping.Add("Lower",   (int)SentenceBreak.Lower);
				mapping.Add("Numeric", (int)SentenceBreak.Numeric);
				mapping.Add("OLetter", (int)SentenceBreak.OLetter);
				mapping.Add("Sep",     (int)SentenceBreak.Sep);
				mapping.Add("Sp",      (int)SentenceBreak.Sp);
				mapping.Add("Sterm",   (int)SentenceBreak.Sterm);
				mapping.Add("Upper",   (int)SentenceBreak.Upper);

				while (ReadLine(out start, out end, stream, out tag, mapping, sb))
					for (int i = start; i <= end; ++i)
						Table[i].SentenceProperty = (SentenceBreak)(tag.Id);

				stream.Close();
			}
			/// <summary>
			/// Maps a name to each of the 36 stored classes 0 to 35; LineStart and LineEnd have no
			/// name because they never come from data.
			/// </summary>
			static void LoadLineBreak(Stream stream)
			{
				int start, end;
				Tag tag;
				StringBuilder sb = new StringBuilder();
				NameTable mapping = new NameTable();
				mapping.Add("AI",    LineAI);
				mapping.Add("AL",    LineAL);
				mapping.Add("B2",    LineB2);
				mapping.Add("BA",    LineBA);
				mapping.Add("BB",    LineBB);
				mapping.Add("BK",    LineBK);
				mapping.Add("CB",    LineCB);
				mapping.Add("CL",    LineCL);
				mapping.Add("CM",    LineCM);
				mapping.Add("CR",    LineCR);
				mapping.Add("EX",    LineEX);
				mapping.Add("GL",    LineGL);
				mapping.Add("H2",    LineH2);
				mapping.Add("H3",    LineH3);
				mapping.Add("HY",    LineHY);
				mapping.Add("ID",    LineID);
				mapping.Add("IN",    LineIN);
				mapping.Add("IS",    LineIS);
				mapping.Add("JL",    LineJL);
				mapping.Add("JT",    LineJT);
				mapping.Add("JV",    LineJV);
				mapping.Add("LF",    LineLF);
				mapping.Add("NL",    LineNL);
				mapping.Add("NS",    LineNS);
				mapping.Add("NU",    LineNU);
				mapping.Add("OP",    LineOP);
				mapping.Add("PO",    LinePO);
				mapping.Add("PR",    LinePR);
				mapping.Add("QU",    LineQU);
				mapping.Add("SA",    LineSA);
				mapping.Add("SG",    LineSG);
				mapping.Add("SP",    LineSP);
				mapping.Add("SY",    LineSY);
				mapping.Add("WJ",    LineWJ);
				mapping.Add("XX",    LineXX);
				mapping.Add("ZW",    LineZW);

				while (ReadLine(out start, out end, stream, out tag, mapping, sb))
					for (int i = start; i <= end; ++i)
						Table[i].LineBreak = (byte)tag.Id;

				stream.Close();
			}
			/// <summary>
			/// Names map to Script values; the enum's declaration order, not this list's order,
			/// decides the stored numbers.
			/// </summary>
			static void LoadScripts(Stream stream)
			{
				int start, end;
				Tag tag;
				StringBuilder sb = new StringBuilder();
				NameTable mapping = new NameTable();
				mapping.Add("Arabic",   (int)Script.Arabic);
				mapping.Add("Armenian", (int)Script.Armenian);
				mapping.Add("Balinese", (int)Script.Balinese);
				mapping.Add("Bengali",  (int)Script.Bengali);
				mapping.Add("Bopomofo",  (int)Script.Bopomofo);
				mapping.Add("Braille",  (int)Script.Braille);
				mapping.Add("Buginese",  (int)Script.Buginese);
				mapping.Add("Buhid",    (int)Script.Buhid);
				mapping.Add("Canadian_Aboriginal",  (int)Script.Canadian_Aboriginal);
				mapping.Add("Cherokee",  (int)Script.Cherokee);
				mapping.Add("Common",   (int)Script.Common);
				mapping.Add("Coptic",   (int)Script.Coptic);
				mapping.Add("Cuneiform",   (int)Script.Cuneiform);
				mapping.Add("Cypriot",   (int)Script.Cypriot);
				mapping.Add("Cyrillic", (int)Script.Cyrillic);
				mapping.Add("Deseret",  (int)Script.Deseret);
				mapping.Add("Devanagari", (int)Script.Devanagari);
				mapping.Add("Ethiopic", (int)Script.Ethiopic);
				mapping.Add("Georgian", (int)Script.Georgian);
				mapping.Add("Glagolitic",   (int)Script.Glagolitic);
				mapping.Add("Gothic",   (int)Script.Gothic);
				mapping.Add("Greek",    (int)Script.Greek);
				mapping.Add("Gujarati", (int)Script.Gujarati);
				mapping.Add("Gurmukhi", (int)Script.Gurmukhi);
				mapping.Add("Han",      (int)Script.Han);
				mapping.Add("Hangul",   (int)Script.Hangul);
				mapping.Add("Hanunoo",  (int)Script.Hanunoo);
				mapping.Add("Hebrew",   (int)Script.Hebrew);
				mapping.Add("Hiragana", (int)Script.Hiragana);
				mapping.Add("Inherited",(int)Script.Inherited);
				mapping.Add("Kannada",  (int)Script.Kannada);
				mapping.Add("Katakana", (int)Script.Katakana);
				mapping.Add("Kharoshthi", (int)Script.Kharoshthi);
				mapping.Add("Khmer",    (int)Script.Khmer);
				mapping.Add("Lao",      (int)Script.Lao);
				mapping.Add("Latin",    (int)Script.Latin);
				mapping.Add("Limbu",    (int)Script.Limbu);
				mapping.Add("Linear_B",    (int)Script.Linear_B);
				mapping.Add("Malayalam",(int)Script.Malayalam);
				mapping.Add("Mongolian",(int)Script.Mongolian);
				mapping.Add("Myanmar",  (int)Script.Myanmar);
				mapping.Add("New_Tai_Lue",  (int)Script.New_Tai_Lue);
				mapping.Add("Nko",      (int)Script.Nko);
				mapping.Add("Ogham",    (int)Script.Ogham);
				mapping.Add("Old_Italic", (int)Script.Old_Italic);
				mapping.Add("Old_Persian",   (int)Script.Old_Persian);
				mapping.Add("Oriya",    (int)Script.Oriya);
				mapping.Add("Osmanya",  (int)Script.Osmanya);
				mapping.Add("Phags_Pa",    (int)Script.Phags_Pa);
				mapping.Add("Phoenician",    (int)Script.Phoenician);
				mapping.Add("Runic",    (int)Script.Runic);
				mapping.Add("Shavian",  (int)Script.Shavian);
				mapping.Add("Sinhala",  (int)Script.Sinhala);
				mapping.Add("Syloti_Nagri",    (int)Script.Syloti_Nagri);
				mapping.Add("Syriac",   (int)Script.Syriac);
				mapping.Add("Tagalog",  (int)Script.Tagalog);
				mapping.Add("Tagbanwa", (int)Script.Tagbanwa);
				mapping.Add("Tai_Le",   (int)Script.Tai_Le);
				mapping.Add("Tamil",    (int)Script.Tamil);
				mapping.Add("Telugu",   (int)Script.Telugu);
				mapping.Add("Thaana",   (int)Script.Thaana);
				mapping.Add("Thai",     (int)Script.Thai);
				mapping.Add("Tibetan",  (int)Script.Tibetan);
				mapping.Add("Tifinagh",  (int)Script.Tifinagh);
				mapping.Add("Ugaritic", (int)Script.Ugaritic);
				mapping.Add("Yi",       (int)Script.Yi);
				mapping.Add("Zzzz",     (int)Script.Zzzz);

				while (ReadLine(out start, out end, stream, out tag, mapping, sb))
					for (int i = start; i <= end; ++i)
						Table[i].ScriptValue = (Script)(tag.Id);

				stream.Close();
			}
			static void LoadEastAsianWidth(Stream stream)
			{
				int start, end;
				Tag tag;
				StringBuilder sb = new StringBuilder();
				NameTable mapping = new NameTable();
				mapping.Add("A",    (int)EastAsianWidth.Ambiguous);
				mapping.Add("F",    (int)EastAsianWidth.Fullwidth);
				mapping.Add("H",    (int)EastAsianWidth.Halfwidth);
				mapping.Add("N",    (int)EastAsianWidth.Neutral);
				mapping.Add("Na",   (int)EastAsianWidth.Narrow);
				mapping.Add("W",    (int)EastAsianWidth.Wide);

				while (ReadLine(out start, out end, stream, out tag, mapping, sb))
					for (int i = start; i <= end; ++i)
						Table[i].WidthClass = (EastAsianWidth)(tag.Id);

				stream.Close();
			}
			/// <summary>
			/// Maps the 19 bidi type names to the constants 0 to 18.
			/// </summary>
			static void LoadBidiClass(Stream stream)
			{
				int start, end;
				Tag tag;
				StringBuilder sb = new StringBuilder();
				NameTable mapping = new NameTable();
				mapping.Add("AL",   BidiAL);
				mapping.Add("AN",   BidiAN);
				mapping.Add("B",    B);
				mapping.Add("BN",   BidiBN);
				mapping.Add("CS",   BidiCS);
				mapping.Add("EN",   BidiEN);
				mapping.Add("ES",   BidiES);
				mapping.Add("ET",   BidiET);
				mapping.Add("L",    BidiL);
				mapping.Add("LRE",  BidiLRE);
				mapping.Add("LRO",  BidiLRO);
				mapping.Add("NSM",  BidiNSM);
				mapping.Add("ON",   BidiON);
				mapping.Add("PDF",  PDF);
				mapping.Add("R",    R);
				mapping.Add("RLE",  BidiRLE);
				mapping.Add("RLO",  BidiRLO);
				mapping.Add("S",    BidiS);
				mapping.Add("WS",   BidiWS);

				while (ReadLine(out start, out end, stream, out tag, mapping, sb))
					for (int i = start; i <= end; ++i)
						Table[i].BidiClass = (byte)tag.Id;

				stream.Close();

				// After the data file is read, ASCII letters, digits and some punctuation are set
				// to their Unicode bidi classes: letters L, digits EN, brackets, braces, caret and
				// tilde ON.
				for (int i = 'a'; i <= 'z'; ++i) {
					Table[i].BidiClass = BidiL;
				}
				for (int i = 'A'; i <= 'Z'; ++i) {
					Table[i].BidiClass = BidiL;
				}
				for (int i = '0'; i <= '9'; ++i) {
					Table[i].BidiClass = BidiEN;
				}
				Table['['].BidiClass = BidiON;
				Table['{'].BidiClass = BidiON;
				Table[']'].BidiClass = BidiON;
				Table['}'].BidiClass = BidiON;
				Table['^'].BidiClass = BidiON;
				Table['~'].BidiClass = BidiON;
			}
			/// <summary>
			/// Two-letter category names map to GeneralCategory values, whose declaration order
			/// decides the stored number.
			/// </summary>
			static void LoadCategory(Stream stream)
			{
				int start, end;
				Tag tag;
				StringBuilder sb = new StringBuilder();
				NameTable mapping = new NameTable();
				mapping.Add("Cc",   (int)GeneralCategory.Control);
				mapping.Add("Cf",   (int)GeneralCategory.Format);
				mapping.Add("Cn",   (int)GeneralCategory.Unassigned);
				mapping.Add("Co",   (int)GeneralCategory.PrivateUse);
				mapping.Add("Cs",   (int)GeneralCategory.Surrogate);
				mapping.Add("Ll",   (int)GeneralCategory.LowercaseLetter);
				mapping.Add("Lm",   (int)GeneralCategory.ModifierLetter);
				mapping.Add("Lo",   (int)GeneralCategory.OtherLetter);
				mapping.Add("Lt",   (int)GeneralCategory.TitlecaseLetter);
				mapping.Add("Lu",   (int)GeneralCategory.UppercaseLetter);
				mapping.Add("Mc",   (int)GeneralCategory.SpacingMark);
				mapping.Add("Me",   (int)GeneralCategory.EnclosingMark);
				mapping.Add("Mn",   (int)GeneralCategory.NonSpacingMark);
				mapping.Add("Nd",   (int)GeneralCategory.DecimalNumber);
				mapping.Add("Nl",   (int)GeneralCategory.LetterNumber);
				mapping.Add("No",   (int)GeneralCategory.OtherNumber);
				mapping.Add("Pc",   (int)GeneralCategory.ConnectorPunctuation);
				mapping.Add("Pd",   (int)GeneralCategory.DashPunctuation);
				mapping.Add("Pe",   (int)GeneralCategory.ClosePunctuation);
				mapping.Add("Pf",   (int)GeneralCategory.FinalQuotePunctuation);
				mapping.Add("Pi",   (int)GeneralCategory.InitialQuotePunctuation);
				mapping.Add("Po",   (int)GeneralCategory.OtherPunctuation);
				mapping.Add("Ps",   (int)GeneralCategory.OpenPunctuation);
				mapping.Add("Sc",   (int)GeneralCategory.CurrencySymbol);
				mapping.Add("Sk",   (int)GeneralCategory.ModifierSymbol);
				mapping.Add("Sm",   (int)GeneralCategory.MathSymbol);
				mapping.Add("So",   (int)GeneralCategory.OtherSymbol);
				mapping.Add("Zl",   (int)GeneralCategory.LineSeparator);
				mapping.Add("Zp",   (int)GeneralCategory.ParagraphSeparator);
				mapping.Add("Zs",   (int)GeneralCategory.SpaceSeparator);

				while (ReadLine(out start, out end, stream, out tag, mapping, sb))
					for (int i = start; i <= end; ++i)
						Table[i].Category = (GeneralCategory)(tag.Id);

				stream.Close();
			}
			/// <summary>
			/// Accepts only digits and upper-case A to F; any other byte gives -1, which callers
			/// use both to reject a line and to end a number.
			/// </summary>
			static int HexValue(int c)
			{
				switch (c) {
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						return c - '0';
					case 'A':
					case 'B':
					case 'C':
					case 'D':
					case 'E':
					case 'F':
						return c - 'A' + 10;
					default:
						return -1;
				}
			}
			/// <summary>
			/// c is the current byte on entry and, on return, the first byte after the number.
			/// Example: for 00C0..00D6 the first call returns 0xC0 and leaves c on the first '.'.
			/// </summary>
			static int ReadHex(Stream stream, ref int c)
			{
				int num = 0;
				while (true) {
					int value = HexValue(c);
					if (value < 0) break;
					num = 16 * num + value;
					c = stream.ReadByte();
				}
				return num;
			}
			/// <summary>
			/// Consumes bytes through the next line feed, starting from the byte already in c.
			/// </summary>
			static void SkipLine(Stream stream, int c)
			{
				while (c != '\x0A') c = stream.ReadByte();
			}
			/// <summary>
			/// Returns the next data line's start and offset, skipping lines that do not begin with
			/// a hex digit, such as comments. After the first number it discards two bytes, taken
			/// to be the ';' and a space, before reading the second number.
			/// </summary>
			static bool ReadMirrorLine(out int start, out short offset, Stream stream)
			{
				start = 0;
				offset = 0;
				int c;
				while ((c = stream.ReadByte()) >= 0) {
					if (HexValue(c) < 0) {
						SkipLine(stream, c);
						continue;
					}
					start = ReadHex(stream, ref c);
					c = stream.ReadByte();
					c = stream.ReadByte();
					offset = (short)ReadHex(stream, ref c);
					offset = (short)(start - offset);
					SkipLine(stream, c);
					return true;
				}
				return false;
			}
			/// <summary>
			/// Parses one data line of the form start or start..end, then ';', optional spaces and
			/// a property name. Lines not starting with a hex digit are skipped, and false is
			/// returned at end of stream. The name must be followed by a space, since reading it
			/// stops only at one.
			/// </summary>
			static bool ReadLine(out int start, out int end,
				Stream stream, out Tag tag, NameTable names,
				StringBuilder buffer)
			{
				buffer.Length = 0;
				start = end = 0;
				tag = null;
				int c;
				while ((c = stream.ReadByte()) >= 0) {
					if (HexValue(c) < 0) {
						SkipLine(stream, c);
						continue;
					}

					start = ReadHex(stream, ref c);
					// After a range's first number c is the first '.', so one more byte is
					// discarded before the second number.
					if (c == '.') {
						stream.ReadByte(); // '.'
						c = stream.ReadByte();
						end = ReadHex(stream, ref c);
					}
					else
						end = start;

					while (c != ';')
						c = stream.ReadByte();
					do {
						c = stream.ReadByte();
					} while (c == ' ');
					do {
						buffer.Append((char)c);
						c = stream.ReadByte();
					} while (c != ' ');
					// The name is looked up in the mapping; an unmapped name gets a tag with id 0.
					tag = names.GetName(buffer, 0, buffer.Length);
					SkipLine(stream, c);
					return true;
				}
				return false;
			}
		}
		#endregion

		//
		// Embedding direction of a run
		//
		public enum Side
		{
			/// <summary>
			/// None leaves the direction to an enclosing node or to the text's first strong
			/// character; Left and Right are set on runs of even and odd levels.
			/// </summary>
			None = 0,
			Left = 1,
			Right = 2
		}

		//
		// Kind of an explicit run
		//
		public enum SegmentKind
		{
			/// <summary>
			/// GetExplicitCode turns Open into an embedding code and Close2 into an override code,
			/// steps over None, and gives Mixed no code on entry.
			/// </summary>
			None = 0,
			Open = 1,
			Close2 = 2,
			Mixed = 3
		}

		/// <summary>
		/// Builds the nodes SplitRuns inserts; when the factory passed is null, a SegmentNode is
		/// made instead.
		/// </summary>
		public delegate ITextNode SegmentFactory(int start, int end,
				Side side,
				SegmentKind kind);

		//
		// Character category types
		//
		public enum GeneralCategory
		{
			/// <summary>
			/// Declaration order gives the stored values 0 to 29, the maximum of categorySection.
			/// </summary>
			Unassigned, UppercaseLetter, LowercaseLetter, TitlecaseLetter, ModifierLetter,
			OtherLetter, NonSpacingMark, EnclosingMark, SpacingMark, DecimalNumber,
			LetterNumber, OtherNumber, SpaceSeparator, LineSeparator, ParagraphSeparator,
			Control, Format, PrivateUse, Surrogate, DashPunctuation, OpenPunctuation,
			ClosePunctuation, ConnectorPunctuation, OtherPunctuation, MathSymbol,
			CurrencySymbol, ModifierSymbol, OtherSymbol, InitialQuotePunctuation,
			FinalQuotePunctuation
		}

		//
		// Character sentence attributes
		//
		public enum SentenceBreak
		{
			/// <summary>
			/// Values 0 to 9 fit sentenceSection's maximum of 9.
			/// </summary>
			Sep, Format, Sp, Lower, Upper, OLetter, Numeric, Sterm, Close, Any
		}

		//
		// Script string symbols
		//
		public enum Script {
			/// <summary>
			/// Zzzz, the last value at 66, sets scriptSection's maximum.
			/// </summary>
			Common, Latin, Greek, Cyrillic, Armenian, Hebrew, Arabic, Syriac, Thaana, Devanagari,
			Bengali, Gurmukhi, Gujarati, Oriya, Tamil, Telugu, Kannada, Malayalam, Sinhala, Thai,
			Lao, Tibetan, Myanmar, Georgian, Hangul, Ethiopic, Cherokee, Canadian_Aboriginal, Ogham,
			Runic, Khmer, Mongolian, Hiragana, Katakana, Bopomofo, Han, Yi, Old_Italic, Gothic, Deseret,
			Inherited, Tagalog, Hanunoo, Buhid, Tagbanwa, Limbu, Tai_Le, Linear_B, Ugaritic, Shavian,
			Osmanya, Cypriot, Braille, Buginese, Coptic, New_Tai_Lue, Glagolitic, Tifinagh, Syloti_Nagri,
			Old_Persian, Kharoshthi, Balinese, Cuneiform, Phoenician, Phags_Pa, Nko, Zzzz
		}

		//
		// Character EastAsianWidth property
		//
		public enum EastAsianWidth {
			/// <summary>
			/// Values 0 to 5 fit widthSection's maximum of 5.
			/// </summary>
			Neutral, Ambiguous, Halfwidth, Wide, Fullwidth, Narrow
		}
	}
}
