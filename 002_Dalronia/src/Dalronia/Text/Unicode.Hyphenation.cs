/*
 * Finds hyphenation points in words using Liang-style letter patterns and per-language exception
 * lists read from embedded XML resources whose names end in ".hyph". The static constructor parses
 * each resource's header once (hyphen character, minimum lengths, letter classes). Patterns and
 * exceptions are read later, when a language first hyphenates a word. A caller fills a
 * HyphenationWork with a word framed by dots and hands it through ProcessWithLanguage to the
 * owner's table, which adds each break as the count of letters before it. Reset readies the same
 * work object for the next word.
 */
using System;
using Dalronia.Collections;
using System.Collections.Generic;
using Dalronia.Publisher.Rendering;
using Dalronia.Fonts;

namespace Dalronia.Text
{
  // The hyphenation tables of Unicode (moved unchanged out of Unicode.cs, so that CharacterGroup and
  // HyphenationDictionary need not wait on the line-breaking half). The owner of a text span is its
  // CharacterGroup (TextSpan's SourceNode), whose Table is the language's hyphenation table.
  using Bounds = Dalronia.Text.CharacterGroup;

  internal partial class Unicode
  {
    #region Nested Types

    /// <summary>
    /// Holds the registered languages by key; the private constructor leaves it usable only through
    /// its static members.
    /// </summary>
    public abstract class HyphenationRegistry
    {
      private HyphenationRegistry()
      {
      }

      static HyphenationRegistry()
      {
        Languages = new Dictionary<string, HyphenationLanguage>();
        System.Reflection.Assembly ass = System.Reflection.Assembly.GetExecutingAssembly();
        foreach (string resourceName in ass.GetManifestResourceNames())
        { if (resourceName.EndsWith(".hyph"))
          { string name = resourceName.Remove(resourceName.Length - 5, 5);
            int dot = name.LastIndexOf('.');
            if (dot >= 0) name = name.Substring(dot + 1);
            var x = HyphenationLanguage.Parse(ass, resourceName);
            if (x != null) 
              Languages[name] = x;
          }
        }
      }

      /// <summary>
      /// Does nothing when there is no owner or the owner has no table, so the work's positions
      /// stay unchanged.
      /// </summary>
      public static void ProcessWithLanguage(HyphenationWork work, Bounds owner, int leftMin, int rightMin)
      {
        if (owner == null) return;
        if (owner.HasTable) owner.Table.Process(work, leftMin, rightMin);
      }

      private static Dictionary<string, HyphenationLanguage> Languages;

      /// <summary>
      /// Without a language list, or when none of its names is registered, the result is the
      /// Unicode hyphen '‐'; otherwise the first registered name in the list's order supplies its
      /// HyphenChar.
      /// </summary>
      public static int GetHyphenChar(ICollection<string> languages)
      {
        if (languages == null) return (int) '‐';
        foreach (string name in languages)
        { HyphenationLanguage language;
          if (Languages.TryGetValue(name, out language) && language != null) return language.HyphenChar;
        }
        return (int) '‐';
      }

      /// <summary>
      /// Maps each language key to the representatives of its letter classes; a resource without a
      /// classes element maps to null.
      /// </summary>
      public static Dictionary<string, string> GetLanguageClasses()
      {
        var x = new Dictionary<string, string>();
        foreach (string key in Languages.Keys)
          x[key] = Languages[key].ClassesText;
        return x;
      }

      internal class HyphenationLanguage
      {
        /// <summary>
        /// Null until LoadPatterns reads the patterns element; keys may include the '.' word
        /// boundary.
        /// </summary>
        internal KeywordMap<int[]> Patterns;

        internal string ResourceName;
        /// <summary>
        /// Maps each letter to the first letter of its class group; its keys also decide which
        /// characters count as pattern letters and which words can be hyphenated.
        /// </summary>
        internal System.Collections.Generic.Dictionary<char, char> LetterClasses;
        /// <summary>
        /// Keys are exception words framed by dots, as in ".hyphen.", and values are break
        /// positions as letter counts.
        /// </summary>
        internal KeywordMap<int[]> Exceptions = new KeywordMap<int[]>();
        internal int LeftMin = 2;
        internal int RightMin = 2;
        internal char HyphenChar = '-';
        internal string ClassesText;

        public static HyphenationLanguage Parse(System.Reflection.Assembly assembly, string resourceName)
        {
          using (var stream = assembly.GetManifestResourceStream(resourceName))
          {
            var p = new System.Xml.XmlTextReader(stream);
            // A null resolver keeps the reader from fetching external entities or DTDs named in
            // the resource.
            p.XmlResolver = null;
            while (p.NodeType != System.Xml.XmlNodeType.Element)
              if (!p.Read()) break;

            // Only a non-empty hyphenation-info root yields a language; any other root makes Parse
            // return null.
            if (p.NodeType == System.Xml.XmlNodeType.Element && p.LocalName == "hyphenation-info" &&
                !p.IsEmptyElement)
            {
              HyphenationLanguage cInst = new HyphenationLanguage();
              for (bool xContinue = p.Read(); xContinue;)
                switch (p.NodeType)
                {
                  case System.Xml.XmlNodeType.Element:
                    switch (p.LocalName)
                    { case "hyphen-char":
                        {
                          // Only the first character of the value attribute is kept.
                          var x = p.GetAttribute("value");
                          if (x != null) 
                            cInst.HyphenChar = x[0];
                        }
                        break;
                      case "hyphen-min":
                        {
                          string x;
                          if ((x = p.GetAttribute("before")) != null)
                            cInst.LeftMin = Int32.Parse(x);
                          if ((x = p.GetAttribute("after" )) != null)
                            cInst.RightMin = Int32.Parse(x);

                        }
                        break;
                      // Classes are read in this first pass so that LetterClasses exists before
                      // LoadPatterns uses IsLetter, whatever order the elements have in the file.
                      case "classes":
                        cInst.ParseClasses(p.ReadString());
                        xContinue = p.Read();
                        continue;

                      // Storing the resource name marks the patterns as not yet loaded;
                      // LoadPatterns rereads the resource under this name and then clears it.
                      case "patterns":
                        cInst.ResourceName = resourceName;
                        p.Skip(); // patterns are loaded on first use
                        xContinue = p.Read();
                        continue;
                    }
                    // Elements not handled above, including hyphen-char and hyphen-min once their
                    // attributes are read, have their content skipped.
                    if (!p.IsEmptyElement) p.Skip();
                    xContinue = p.Read();
                    break;

                  // The first end element at this level closes the root and ends the pass.
                  case System.Xml.XmlNodeType.EndElement:
                    xContinue = false;
                    p.Read();
                    break;

                  default:
                    xContinue = p.Read();
                    break;
                }
              return cInst;
            }
          }
          return null;
        }

        public void Process(HyphenationWork work, int leftMin, int rightMin)
        {
          // Loads patterns and exceptions on the first call only; later calls return at once.
          this.LoadPatterns();
          TextBuilder word = work.Word;

          // Returns without adding positions if any character between the framing dots has no
          // letter class, so words containing digits or unlisted symbols stay unbroken.
          for (var i = 1; i < word.Length - 1; ++i)
          { if (!LetterClasses.ContainsKey(word.Buffer[i])) return; }

          int[] s;
          // An exception entry takes precedence over the patterns and is copied as is, without the
          // leftMin and rightMin limits.
          if (Exceptions.TryGetValue(word.Buffer, 0, word.Length, out s))
          { work.HyphenPositions.AddRange(s);
            return;
          }
          ComputeLevels(work, word, leftMin, rightMin);
        }

        /// <summary>
        /// Levels[m] holds the highest pattern value for the gap between Buffer[m] and Buffer[m +
        /// 1]. A pattern matched at start i with j letters carries j + 1 values, x[k] being the gap
        /// before its k-th letter, so it lands on index i - 1 + k; gaps before the leading dot or
        /// after the last letter are dropped.
        /// </summary>
        private void ComputeLevels(HyphenationWork work, TextBuilder word, int leftMin, int rightMin)
        {
          // Levels grows to the word length and is reused across words; Reset clears the entries
          // this method may have raised.
          for (int k = work.Levels.Count; k < work.Word.Length; ++k)
            work.Levels.Add(0);

          // Every substring of the framed word, dots included, is looked up, so patterns anchored
          // with '.' match only at the word edges.
          for (int i = 0; i < work.Word.Length; ++i)
            for (int j = 1; j <= (work.Word.Length - i); ++j)
            { 
              int[] x;
              if (Patterns.TryGetValue(word.Buffer, i, j, out x))
                for (int k = 0; k <= j; ++k)
                { 
                  if (((i - 1) + k >= 0) && 
                      ((i - 1) + k < (work.Word.Length - 1)))
                    work.Levels[(i - 1) + k] = System.Math.Max(work.Levels[(i - 1) + k], x[k]);
                }
            }
          // An odd level marks a break, and l is the number of letters before it. For ".hyphen."
          // (length 8) with leftMin 2 and rightMin 2, l runs from 2 to 4, from "hy|phen" to
          // "hyph|en", leaving at least two letters on each side.
          for (int l = leftMin; l < (work.Word.Length - rightMin - 1); ++l)
            if ((work.Levels[l] % 2) == 1)
              work.HyphenPositions.Add(l);
        }

        /// <summary>
        /// Checks ResourceName both outside and inside the lock, so concurrent first calls load the
        /// data only once.
        /// </summary>
        private void LoadPatterns()
        {
          if (ResourceName != null)
          {
            System.Threading.Monitor.Enter(this);
            try
            {
              if (ResourceName != null)
              {
                using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName))
                {
                  var p = new System.Xml.XmlTextReader(stream);
                  p.XmlResolver = null;
                  while (p.NodeType != System.Xml.XmlNodeType.Element)
                    if (!p.Read()) break;

                  if (p.NodeType == System.Xml.XmlNodeType.Element && p.LocalName == "hyphenation-info" &&
                      !p.IsEmptyElement)
                    for (bool xContinue = p.Read(); xContinue;)
                      switch (p.NodeType)
                      {
                        case System.Xml.XmlNodeType.Element:
                          switch (p.LocalName)
                          { case "patterns":
                              ParsePatterns(p.ReadString());
                              xContinue = p.Read();
                              continue;

                          // Exception words are separated by whitespace and collected after a
                          // leading dot; each hyphen character or hyphen element records the
                          // letter count so far, so "hy-phen" is stored under ".hyphen." with
                          // position 2.
                          case "exceptions":
                            TextBuilder word = new TextBuilder();
                            word.Append(".");
                            // One exception word holds at most 100 break positions.
                            int[] positions = new int[100];
                            int count = 0;
                            char ch;

                            if (p.IsEmptyElement)
                            { 
                            xContinue = p.Read();
                            continue;
                            }
                            xContinue = p.Read();
                        while(xContinue)
                        {
                          switch (p.NodeType)
                          {
                            case System.Xml.XmlNodeType.CDATA:
                            case System.Xml.XmlNodeType.SignificantWhitespace:
                            case System.Xml.XmlNodeType.Text:
                            case System.Xml.XmlNodeType.Whitespace:
                            
                              string x = p.Value;
                              for(int i = 0; i < x.Length; ++i)
                              {
                                ch = x[i];
                                switch(ch)
                                {
                                  case '\t':
                                  case '\n':
                                  case '\r':
                                  case ' ':
                                    // A word with at least one letter gets its closing dot, and
                                    // its positions are copied into an array of exact size before
                                    // it is stored, replacing any earlier entry for the same word.
                                    if (word.Length > 1)
                                    { 
                                      int[] txt = new int[count];
                                      System.Buffer.BlockCopy(positions, 0, txt, 0, sizeof(int) * count);
                                      word.Append('.');
                                      Exceptions[word.ToString()] = txt;
                                    }
                                    word.Length = 1;
                                    count = 0;
                                    continue;
                              
                                  default:
                                    if (ch == HyphenChar)
                                      positions[count++] = word.Length - 1;
                                    else
                                      word.Append(ch);
                                    break;
                                }
                              }
                              xContinue = p.Read();
                              break;
                            
                            case System.Xml.XmlNodeType.Element:
                              if (p.LocalName == "hyphen")
                                positions[count++] = word.Length - 1;
                              if (!p.IsEmptyElement) p.Skip();
                              xContinue = p.Read();
                              break;
                            
                            case System.Xml.XmlNodeType.EndElement:
                              xContinue = false;
                              break;
                            
                            default:
                              xContinue = p.Read();
                              break;
                          }
                        }
                          xContinue = p.Read();
                          break;
                          }
                          if (!p.IsEmptyElement) p.Skip();
                              xContinue = p.Read();
                          break;

                        case System.Xml.XmlNodeType.EndElement:
                          xContinue = false;
                          p.Read();
                          break;

                        default:
                          xContinue = p.Read();
                          break;
                      }
                }
                // Set even when no patterns element was found, so the resource is not read again.
                ResourceName = null;
              }
            }
            finally
            {
              System.Threading.Monitor.Exit(this);
            }
          }
        }

        /// <summary>
        /// Digits stand in the gaps between letters, and each gap gets one value, 0 where no digit
        /// is given. For "a1b": 'a' adds 0, '1' adds 1, 'b' follows a digit and adds nothing, and
        /// the separator adds a closing 0, giving "ab" mapped to [0, 1, 0]. The buffers hold at
        /// most 20 letters and 20 values per pattern.
        /// </summary>
        private void ParsePatterns(string text)
        {
          if (text == null) return;
          Patterns = new KeywordMap<int[]>();
          int[] values = new int[20];
          int valueCount = 0;
          char[] letters = new char[20];
          int letterCount = 0;
          // True when the last thing read was a letter or nothing, so the next letter or the
          // pattern end needs an implicit 0.
          bool afterLetter = true;
          for (int i = 0; i < text.Length; ++i)
          { 
            char c = text[i];
            if (IsDigit(c))
            {
              values[valueCount++] = c - '0';
              afterLetter = false;
            }
            else if (IsLetter(c))
            { if (afterLetter) values[valueCount++] = 0;
              afterLetter = true;
              letters[letterCount++] = c;
            }
            else
            { if (letterCount > 0)
              { if (afterLetter) values[valueCount++] = 0;
                int[] x = new int[valueCount];
                System.Buffer.BlockCopy(values, 0, x, 0, sizeof(int) * valueCount);
                Patterns[new string(letters, 0, letterCount)] = x;
              }
              valueCount = 0;
              letterCount = 0;
              afterLetter = true;
            }
          }
        }


        /// <summary>
        /// Reads whitespace-separated groups of up to four characters and maps every character of a
        /// group to its first one, so "aA bB" maps a and A to a, and b and B to b, with ClassesText
        /// "ab".
        /// </summary>
        private void ParseClasses(string text)
        {
          if (text == null) return;
          LetterClasses = new System.Collections.Generic.Dictionary<char, char>();
          System.Text.StringBuilder x = new System.Text.StringBuilder();
          char[] group = new char[4];
          int groupCount = 0;
          char c;
          for (int i = 0; i < text.Length; ++i)
          {
            c = text[i];
            switch (c)
            {
              case '\t':
              case '\n':
              case '\r':
              case ' ':
                if (groupCount > 0)
                {
                  for (int j = 0; j < groupCount; ++j) LetterClasses[group[j]] = group[0];
                  x.Append(group[0]);
                  groupCount = 0;
                }
            continue;
            }
            group[groupCount++] = c;
          }
          ClassesText = x.ToString();
        }

        private bool IsLetter(char c)
        {
          // The boundary dot counts as a pattern letter even though it has no class.
          return LetterClasses.ContainsKey(c) || c == '.';
        }

        private static bool IsDigit(char c)
        {
          return ('0' <= c) && (c <= '9');
        }
      }
    }

    /// <summary>
    /// Reusable per-word scratch state: Word starts with the leading boundary dot, and Levels keeps
    /// its length between words.
    /// </summary>
    public class HyphenationWork
    {
      internal List<int> HyphenPositions = new List<int>();
      internal TextBuilder Word = new TextBuilder();
      internal List<int> Levels = new List<int>();
      
      public HyphenationWork()
      {
        this.Word.Append(".");
      }

      public void Reset()
      {
        // ComputeLevels can only have raised the first Word.Length - 1 levels, so only those are
        // zeroed before Word is cut back to the leading dot.
        for(int i = 0; i < (this.Word.Length - 1) && i < this.Levels.Count; ++i)
          this.Levels[i] = 0;
        this.Word.Length = 1;
        this.HyphenPositions.Clear();
      }
    }

    public enum BreakOverride
    {
      Prohibit = 0,
      Permit,
    }

    private enum HyphenState
    {
      Normal = 0,
      Suppressed,
      Restricted,
    }

    #endregion
  }

}
