/*
 * Provides per-code-point character data and a tool that writes that data out as grouped ranges. A
 * static constructor fills CharacterInfo.Table, with one slot per code point from 0 to 0x10FFFF,
 * from an embedded resource through CharacterInfoReader, and GetInfo indexes that table directly.
 * SaveTable loads a separate copy in which every slot is filled and turns each entry into a hex
 * key with GetKey. It then merges consecutive code points that have equal keys into ranges and
 * writes one line per key. Category only defines numbered byte constants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Dalronia.Text
{
	internal sealed class Category
	{
		public const byte Group1Code0 = 0;
		public const byte Group1Code1 = 1;
		public const byte Group1Code2 = 2;
		public const byte Group1Code3 = 3;
		public const byte Group1Code4 = 4;
		public const byte Group1Code5 = 5;
		public const byte Group1Code6 = 6;
		public const byte Group1Code7 = 7;
		public const byte Group1Code8 = 8;
		public const byte Group1Code9 = 9;

		public const byte Group2Code0 = 0;
		public const byte Group2Code1 = 1;
		public const byte Group2Code2 = 2;
		public const byte Group2Code3 = 3;
		public const byte Group2Code4 = 4;
		public const byte Group2Code5 = 5;
		public const byte Group2Code6 = 6;
		public const byte Group2Code7 = 7;
		public const byte Group2Code8 = 8;
		public const byte Group2Code9 = 9;
		public const byte Group2Code10 = 10;
		public const byte Group2Code11 = 11;
		public const byte Group2Code12 = 12;

		public const byte Group3Code0 = 0;
		public const byte Group3Code1 = 1;
		public const byte Group3Code2 = 2;
		public const byte Group3Code3 = 3;
		public const byte Group3Code4 = 4;
		public const byte Group3Code5 = 5;
		public const byte Group3Code6 = 6;
		public const byte Group3Code7 = 7;
		public const byte Group3Code8 = 8;
		public const byte Group3Code9 = 9;
		public const byte Group3Code10 = 10;
		public const byte Group3Code11 = 11;
		public const byte Group3Code12 = 12;
		public const byte Group3Code13 = 13;
		public const byte Group3Code14 = 14;
		public const byte Group3Code15 = 15;
		public const byte Group3Code16 = 16;
		public const byte Group3Code17 = 17;
		public const byte Group3Code18 = 18;
		public const byte Group3Code19 = 19;
		public const byte Group3Code20 = 20;
		public const byte Group3Code21 = 21;
		public const byte Group3Code22 = 22;
		public const byte Group3Code23 = 23;
		public const byte Group3Code24 = 24;
		public const byte Group3Code25 = 25;
		public const byte Group3Code26 = 26;
		public const byte Group3Code27 = 27;
		public const byte Group3Code28 = 28;
		public const byte Group3Code29 = 29;
		public const byte Group3Code30 = 30;
		public const byte Group3Code31 = 31;
		public const byte Group3Code32 = 32;
		public const byte Group3Code33 = 33;
		public const byte Group3Code34 = 34;
		public const byte Group3Code35 = 35;
		public const byte Group3Code36 = 36;
		public const byte Group3Code37 = 37;

		public const byte Group4Code0 = 0;
		public const byte Group4Code1 = 1;
		public const byte Group4Code2 = 2;
		public const byte Group4Code3 = 3;
		public const byte Group4Code4 = 4;
		public const byte Group4Code5 = 5;
		public const byte Group4Code6 = 6;
		public const byte Group4Code7 = 7;
		public const byte Group4Code8 = 8;
		public const byte Group4Code9 = 9;
		public const byte Group4Code10 = 10;
		public const byte Group4Code11 = 11;
		public const byte Group4Code12 = 12;
		public const byte Group4Code13 = 13;
		public const byte Group4Code14 = 14;
		public const byte Group4Code15 = 15;
		public const byte Group4Code16 = 16;
		public const byte Group4Code17 = 17;
		public const byte Group4Code18 = 18;

		public const byte Group5Code0 = 0;
		public const byte Group5Code1 = 1;
		public const byte Group5Code2 = 2;
		public const byte Group5Code3 = 3;
		public const byte Group5Code4 = 4;
		public const byte Group5Code5 = 5;
	}

	internal class CharacterInfo
	{
		/// <summary>
		/// One past the highest code point, 0x10FFFF, so the table has 1,114,112 slots.
		/// </summary>
		private const int maxUnicode = 0x10FFFF + 1;

		public byte flags;
		public short upperDelta;
		public short lowerDelta;
		public short titleDelta;
		public short mirrorDelta;
		public CharacterCode Category;
		public byte bidiClass;
		public byte script;
		public byte block;
		public byte plane;
		public byte CharSet;

		/// <summary>
		/// Indexed by code point; entries the reader does not fill stay null.
		/// </summary>
		public static CharacterInfo[] Table;

		/// <summary>
		/// Loads the first embedded resource whose name ends in "Text.Unicode.dat". Without one, every
		/// entry stays null and GetInfo returns null.
		/// </summary>
		static CharacterInfo()
		{
			Table = new CharacterInfo[maxUnicode];

			Stream fileStream = null;
			// The loop stops at the first name that ends in the suffix; the stream is handed to
			// the reader without being closed here.
			foreach (string resName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
			{
					if(resName.EndsWith("Text.Unicode.dat")==true)
					{
						fileStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName);
						break;
					}
			}

			if (fileStream != null)
			{
				CharacterInfoReader reader = new CharacterInfoReader();
				reader.ReadTable(fileStream, ref Table);
			}
		}

		public static void SaveTable(string aFile)
		{
			StreamWriter output = new StreamWriter(aFile);
			CharacterInfo[] dataCopy = new CharacterInfo[maxUnicode];
   
			// Every slot gets an object before LoadResources runs, so each code point has one for
			// GetKey.
			for (int i = 0; i < maxUnicode; i++)
			{
				dataCopy[i] = new CharacterInfo();
			}
   
			CharacterInfoReader.LoadResources(dataCopy);
   
			Dictionary<string, List<Range>> rangesInfo = new Dictionary<string, List<Range>>();
   
			int start = 0;
   
			string prevString = dataCopy[0].GetKey();

			string newString = "";
   
			// The loop runs one step past the last code point, and that extra step only closes the
			// open range. Example: if code points 0x41 to 0x5A share a key and 0x5B differs,
			// reaching 0x5B records Range(0x41, 0x5A) under that key and starts a new range at
			// 0x5B.
			for (int i = 1; i <= maxUnicode; i++)
			{
				if (i == maxUnicode)
				{
					if (rangesInfo.ContainsKey(prevString) == false)
						rangesInfo[prevString] = new List<Range>();

					rangesInfo[prevString].Add(new Range(start, i - 1));
   
					prevString = newString;
					start = i;
				}
				else
				{										 
					newString = dataCopy[i].GetKey();

					if (newString.Equals(prevString) == false)
					{
						if (rangesInfo.ContainsKey(prevString) == false)
							rangesInfo[prevString] = new List<Range>();
   
						rangesInfo[prevString].Add(new Range(start, i - 1));
   
						prevString = newString;
						start = i;
					}
				}
			}
   
			// Each line is the key, a colon and the key's ranges, ended by a lone carriage return.
			// Dictionary enumeration order is not guaranteed to follow code points.
			foreach (string value in rangesInfo.Keys)
			{
				output.Write(value + ':');
   
				foreach (Range range in rangesInfo[value])
				{
					output.Write(range.ToString());
				}

				output.Write('\r');
			}
   
			output.Close();
		}
   
		public class Range
		{
			public int Start;
			public int End;
			public Range(int start, int end)
			{
				Start = start;
				End = end;
			}
			public override string ToString()
			{
				// Prints Start as at least four hex digits, adds -End when the range covers more
				// than one code point, and ends with a semicolon. For example, Range(0x41, 0x5A)
				// gives 0041-005A; and Range(0x20, 0x20) gives 0020;.
				return Start.ToString("X4") +
					(Start != End ? "" + '-' + End.ToString("X4") : "") + ';';
			}
		}        

		public string GetKey()
		{
			// Joins the fields as hex in a fixed order. Category uses at least three digits;
			// flags, bidi class, script and block use two; plane uses one. Then come the mirror,
			// lower, upper and title deltas, each as a sign digit plus at least four digits of its
			// magnitude, and CharSet last in two digits. Example: a lowerDelta of -32 gives 10020
			// and one of 32 gives 00020.
			string result = ((short)Category).ToString("X3") +
						   flags.ToString("X2") +
						   bidiClass.ToString("X2") +
						   script.ToString("X2") +
						   block.ToString("X2") +
						   plane.ToString("X1") +

						   (this.mirrorDelta >= 0 ?
							"0" + this.mirrorDelta.ToString("X4") :
							"1" + (-this.mirrorDelta).ToString("X4")) +
   
						   (this.lowerDelta >= 0 ?
							"0" + this.lowerDelta.ToString("X4") :
							"1" + (-this.lowerDelta).ToString("X4")) +

						   (this.upperDelta >= 0 ?
							"0" + this.upperDelta.ToString("X4") :
							"1" + (-this.upperDelta).ToString("X4")) +

						   (this.titleDelta >= 0 ?
							"0" + this.titleDelta.ToString("X4") :
							"1" + (-this.titleDelta).ToString("X4")) +

						   CharSet.ToString("X2");

			return result;

		}
		
		/// <summary>
		/// ch must lie in 0 to 0x10FFFF or the array index throws; the result is null for any slot
		/// the reader did not fill.
		/// </summary>
		public static CharacterInfo GetInfo(int ch)
		{
			return Table[ch];
		}
   
		public static bool IsWhiteSpace(int c)
		{
			// Only tab and space count here; other Unicode spaces and line breaks return false.
			if(c == (int) '\u0009' || c == (int) '\u0020')
				return true;
			else 
				return false;
		}

		public static bool IsSeparator(int c)
		{
			// Reads bidiClass straight from GetInfo, so the entry for c must have been loaded.
			byte bidi = GetInfo(c).bidiClass;
			
			// Four bidi class codes count as separators; all others return false.
			if(bidi == 1 || 
				bidi == 2 ||
				bidi == 9 ||
				bidi == 16)
				return true;
			
			return false;
		}
	}
}
