/*
 * Loads a text list of code points, given either one per line or as inclusive first-last pairs,
 * each in decimal or in hex after an x prefix, and answers HasGlyph from it. The constructor
 * parses the whole file once into two arrays, and HasGlyph checks the ranges first and then the
 * single values.
 */
namespace Dalronia.Drawing.Text
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Collections.Generic;

    internal class IdeographSet : ICharacterSupport
    {
        int[] codePoints;
		Range[] codeRanges;

		public IdeographSet(String path)
		{
			List<int> list = new List<int>();
			List<Range> ranges = new List<Range>();
			// Anchored pattern: a whole trimmed line must be one number or two numbers separated
			// by whitespace; IgnoreCase lets both the x prefix and the hex digits be either case.
			Regex rxLine = new Regex(@"^(?<first>(x[0-9A-F]+|\d+))(\s+(?<second>(x[0-9A-F]+|\d+)))?$", RegexOptions.IgnoreCase);
			string[] lines = File.ReadAllLines(path);

			for (int index = 0; index < lines.Length; index++)
			{
				string line = lines[index].Trim();
				
				if (string.IsNullOrEmpty(line) || line.StartsWith("#")) 
				{
					continue;
                }

				Match match = rxLine.Match(line);
				if (match.Success)
				{
                    try
                    {
				        // For example "x4E00" is read as hex and gives 19968, while "19968" is
				        // read as decimal; a value too large for int throws and becomes the
				        // ApplicationException below.
				        int numb = match.Groups["first"].Value.StartsWith("x", StringComparison.InvariantCultureIgnoreCase) ? Convert.ToInt32(match.Groups["first"].Value.Substring(1), 16) : Convert.ToInt32(match.Groups["first"].Value, 10);

				        if (match.Groups["second"].Success)
				        {
				            int db = match.Groups["second"].Value.StartsWith("x", StringComparison.InvariantCultureIgnoreCase) ? Convert.ToInt32(match.Groups["second"].Value.Substring(1), 16) : Convert.ToInt32(match.Groups["second"].Value, 10);
        
				            // First is not checked against Last, so a pair written high-to-low
				            // matches no code point in HasGlyph.
				            ranges.Add(
				                new Range
				                    {
				                        First = numb,
				                        Last = db
				                    }
				                );
				        }
				        else
				        {
                            list.Add(numb);
				        }
                    }
                    catch (Exception)
                    {
                        throw new ApplicationException(string.Format("Invalid ideograph config file, line {0}.", index));
                    }
				}
				else
                {
                    // The reported line is the zero-based array index, and any bad line stops
                    // loading entirely.
                    throw new ApplicationException(string.Format("Invalid ideograph config file, line {0}.", index));
                }
			}

			codePoints = list.ToArray();
			codeRanges = ranges.ToArray();
		}

        public bool HasGlyph(int codePoint)
        {
			for (int index = 0; index < codeRanges.Length; index++)
			{
				if (codeRanges[index].First <= codePoint && codePoint <= codeRanges[index].Last) 
				{
                    return true;
                }
			}

            return (Array.IndexOf<int>(codePoints, codePoint) != -1);
        }

        private struct Range
        {
            public int First { get; set; }
            public int Last { get; set; }
        }
    }
}
