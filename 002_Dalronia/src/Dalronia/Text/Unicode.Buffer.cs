using System;
using System.Collections.Generic;
using Dalronia.Collections;

namespace Dalronia.Text
{
  /// <summary>
  /// The TextBuffer layout's steps (TextLayout.ApplyOptions: Classify, ApplyRules, ResolveLevels, Reorder), the twins of the
  /// TextLine steps TextLayoutBuilder.ApplyBidiLayout runs (MarkRuleBreaks, ApplyBreakOverrides, HyphenateWord and the
  /// mirroring of SetLevel). Each runs the same tables and passes over a line made of the buffer's characters and writes the
  /// results back into the elements. The element's flags keep the line's break states on the same bits: ForcedBreak 8 =
  /// MandatoryBreak, BreakAllowed 16 = BreakOpportunity, NoBreak 32, SoftHyphen 64 = HyphenBreak (FixedBreak).
  /// </summary>
  internal partial class Unicode
  {
    /// <summary>A break rule of one code point (TextLayout.FallbackFonts), as BreakOverride is for the TextLine steps.</summary>
    public enum FallbackEntry
    {
      Prohibit = 0,
      Permit,
    }

    /// <summary>
    /// A line of the buffer's characters: hidden elements are removed runs, skipped ones (preserved line feeds) break runs.
    /// </summary>
    private static TextLine CreateLine(GrowableList<TextBuffer.TextElement> elements)
    {
      ItemList<TextLine.TextRun> runs = new ItemList<TextLine.TextRun>();
      for (int i = 0; i < elements.Count; i++)
      {
        TextLine.TextRun run = new TextLine.TextRun(elements.Items[i].Character);
        run.IsRemoved = elements.Items[i].IsHidden;
        run.IsBreak = elements.Items[i].IsSkipped;
        runs.Add(run);
      }
      return new TextLine(runs);
    }

    /// <summary>
    /// Marks the elements that start a word (WordStart): the runs MarkRuleBreaks gives a word boundary.
    /// </summary>
    public static void Classify(GrowableList<TextBuffer.TextElement> elements)
    {
      if (elements.Count == 0) return;
      TextLine line = CreateLine(elements);
      MarkRuleBreaks(line.Runs);
      for (int i = 0; i < elements.Count; i++)
        if ((line.Runs.Items[i].BreakFlags & TextOptions.WordBoundary) != 0)
          elements.Items[i].Flags |= TextFlags.WordStart;
    }

    /// <summary>
    /// Gives each element the line-break state after it (ApplyBreakOverrides over the line); an element that carries a soft
    /// hyphen keeps it (FixedBreak), and the overrides prohibit or permit breaks at their code points.
    /// </summary>
    public static void ApplyRules(GrowableList<TextBuffer.TextElement> elements, ChainedDictionary<int, FallbackEntry> overrides)
    {
      if (elements.Count == 0) return;
      TextLine line = CreateLine(elements);
      for (int i = 0; i < elements.Count; i++)
        if ((elements.Items[i].Flags & TextFlags.SoftHyphen) != 0)
          line.Runs.Items[i].BreakFlags |= TextOptions.FixedBreak;
      TagMap<int, BreakOverride> breakOverrides = null;
      if (overrides != null)
      {
        breakOverrides = new TagMap<int, BreakOverride>();
        foreach (KeyValuePair<int, FallbackEntry> entry in overrides)
          breakOverrides.Add(entry.Key, entry.Value == FallbackEntry.Prohibit ? BreakOverride.Prohibit : BreakOverride.Permit);
      }
      ApplyBreakOverrides(line.Runs, breakOverrides);
      for (int i = 0; i < elements.Count; i++)
      {
        TextFlags state;
        switch (line.Runs.Items[i].BreakFlags & TextOptions.LineBreakMask)
        {
          case TextOptions.MandatoryBreak:
            state = TextFlags.ForcedBreak;
            break;
          case TextOptions.BreakOpportunity:
            state = TextFlags.BreakAllowed;
            break;
          case TextOptions.NoBreak:
            state = TextFlags.NoBreak;
            break;
          case TextOptions.HyphenBreak:
            state = TextFlags.SoftHyphen;
            break;
          default:
            state = TextFlags.None;
            break;
        }
        elements.Items[i].Flags = (elements.Items[i].Flags & ~TextFlags.BreakMask) | state;
      }
    }

    /// <summary>
    /// Resolves the bidi levels of the buffer (HyphenateWord's three passes) into its Markers list: one entry per level change,
    /// the element where a change starts carrying GrowFlags bit 1, and each element's Level. Bidi controls become hidden.
    /// </summary>
    public static void ResolveLevels(TextBuffer buffer, int baseLevel)
    {
      GrowableList<TextBuffer.TextElement> elements = buffer.Elements;
      if (elements.Count == 0) return;
      TextLine line = CreateLine(elements);
      ItemList<int> levels = line.LevelChanges = new ItemList<int>();
      levels.Add(baseLevel);
      line.Runs.Items[line.Runs.GetCount()].ChangeMask |= 1;
      int currentLevel = 0;
      ResolveExplicitLevels(line, baseLevel, levels, ref currentLevel);
      ResolveWeakTypes(line, baseLevel, levels, ref currentLevel);
      ResolveMarkerLevels(line, baseLevel, levels, ref currentLevel);

      GrowableList<int> markers = buffer.Markers = new GrowableList<int>();
      for (int k = 0; k < line.LevelChanges.Count; k++)
        markers.Add(line.LevelChanges.Items[k]);
      for (int i = 0; i < elements.Count; i++)
      {
        if ((line.Runs.Items[i].ChangeMask & 1) != 0)
          elements.Items[i].GrowFlags |= 1;
        else
          elements.Items[i].GrowFlags &= ~1;
        elements.Items[i].Level = line.ValueAt(line.LevelChanges, TextLine.LevelChanged, i, baseLevel);
        if (line.Runs.Items[i].IsRemoved)
          elements.Items[i].IsHidden = true;
      }
    }

    /// <summary>
    /// At odd (right-to-left) levels a character with a mirror offset is replaced by its mirrored code, as SetLevel does for a
    /// line; the buffer's fonts are chosen afterwards, so only the character changes.
    /// </summary>
    public static void Reorder(TextBuffer buffer, bool mirror)
    {
      if (!mirror) return;
      GrowableList<TextBuffer.TextElement> elements = buffer.Elements;
      for (int i = 0; i < elements.Count; i++)
      {
        if (elements.Items[i].Level % 2 == 0) continue;
        short mirrorDelta = CharacterInfo.GetInfo(elements.Items[i].Character).mirrorDelta;
        if (mirrorDelta != 0)
          elements.Items[i].Character -= mirrorDelta;
      }
    }

    /// <summary>
    /// SetLevel without the glyph: records a level change in levels (at index 0 it overwrites the base entry) and marks the run
    /// where a new level begins with change bit 1.
    /// </summary>
    private static void SetMarkerLevel(int level, TextLine line, int index, ItemList<int> levels, ref int currentLevel)
    {
      if (level != currentLevel)
      {
        if (index == 0) line.LevelChanges.Items[0] = level;
        else
        { levels.Add(level);
          line.Runs.Items[index].ChangeMask |= 1;
        }
        currentLevel = level;
      }
      else
        line.Runs.Items[index].ChangeMask &= 1;
    }

    /// <summary>
    /// ResolveLevels (the third pass) for a line of a buffer: the same resolution, recording levels with SetMarkerLevel.
    /// </summary>
    private static void ResolveMarkerLevels(TextLine line, int baseLevel, ItemList<int> levels, ref int currentLevel)
    {
      int lastType = (baseLevel % 2 == 0) ? 0 : 3;
      int previousLevel = baseLevel;

      TextEnumerator position = new TextEnumerator(line.GetFirstCursor());
      TextCursor bound = null; int maxCount = 65535;
      position.MoveNext(bound, maxCount);

      int parity = position.Level % 2;
      currentLevel = position.Level;
      
      do
      {
        if (position.Level != previousLevel)
        { int f = (System.Math.Max(position.Level, previousLevel) % 2 == 0) ? 0 : 3;
          lastType = f;
          previousLevel = position.Level;
          parity = position.Level % 2;
        }

        int type = (position.Current.IsCharacter) ? position.ResolvedType : lastType;

        switch (type)
        { case 0:
            SetMarkerLevel(position.Level + parity, line, position.Index, levels, ref currentLevel);
            lastType = 0;
            break;

          case 3:
            SetMarkerLevel(position.Level + ((parity + 1) % 2), line, position.Index, levels, ref currentLevel);
            lastType = 3;
            break;
          case 8: case 11:
            SetMarkerLevel(position.Level + ((parity + 1) % 2) + 1, line, position.Index, levels, ref currentLevel);
            lastType = 3;
            break;

          case 15:
          case 16:
          case 17:
          case 18:

            // Neutral runs (types 15 to 18) are handled as one same-level sequence. A 17 that is
            // later closed by a 15 or 16 has its span set to the previous level.
            TextCursor quoteStart = (type == 17) ? position.Clone() : null,
                quoteEnd = null;
            TextEnumerator scan = new TextEnumerator(position.Clone());

            bool found;
            while ((found = scan.MoveNext(bound, maxCount)) && scan.Level == position.Level
                && (scan.ResolvedType == 15 || scan.ResolvedType == 16 || scan.ResolvedType == 17 || scan.ResolvedType == 18))
              switch (scan.ResolvedType)
              {
                case 15: case 16:
                  if (quoteStart != null)
                  {
                    var marker = new TextEnumerator(quoteStart);
                    quoteEnd = scan.Clone();
                    do
                    {
                      marker.Level = previousLevel;
                    } while (marker.MoveNext(quoteEnd, maxCount));
                    quoteStart = null;
                  }
                  break;

                case 18:
                  quoteStart = null;
                  break;

                case 17:
                  if (quoteStart == null) quoteStart = scan.Clone();
                  break;
              }
            bool resumeAtQuote;
            int nextType;
            TextCursor limit;
            // nextType is the strong direction after the sequence. At a level boundary or the end
            // of the line it is the direction of the higher level or the base level.
            if (found)
            { scan.StepBack(line.GetFirstCursor(), maxCount);
              limit = scan.Clone();
              scan.MoveNext(line.GetFirstCursor(), maxCount);
              if (scan.Level == position.Level)
                nextType = (scan.ResolvedType == 0) ? 0 : 3;
              else
                nextType = (System.Math.Max(scan.Level, position.Level) % 2 == 0) ? 0 : 3;
            }
            else
            { limit = line.GetLastCursor();
              nextType = (baseLevel % 2 == 0) ? 0 : 3;
            }
            resumeAtQuote = false;
            int resumeLevel = position.Level;
            if (found && quoteStart != null)
            {
              int scanLevel = scan.Level;

              do
              { if (scan.Level != scanLevel)
                { resumeLevel = scanLevel;
                  scanLevel = scan.Level;
                }
                switch (scan.ResolvedType)
                {
                  case 15: case 16:
                    {
                      var cleared = new TextEnumerator(quoteStart); quoteEnd = scan.Clone();
                      // Positions marked -1 here are given baseLevel in the loop below, and
                      // resolution continues from quoteEnd.
                      do { cleared.Level = -1; } while (cleared.MoveNext(quoteEnd, maxCount));
                      quoteStart = null; resumeAtQuote = true;
                      limit = quoteEnd.Clone();
                    }
                    break;

                  case 17:
                    break;

                  default:
                    quoteStart = null;
                    break;
                }
                if (quoteStart == null) break;
              }
              while ((found = scan.MoveNext(bound, maxCount)) && (scan.ResolvedType == 15 || scan.ResolvedType == 16 || scan.ResolvedType == 17));
            }

            do
            {
              if (position.Level != -1)
              {
                // A neutral takes the surrounding direction when both sides agree. Otherwise it
                // takes the direction of its own level.
                if (nextType == lastType) position.ResolvedType = nextType;
                else position.ResolvedType = (parity == 0) ? 0 : 3;

                if (position.ResolvedType == 0)
                  SetMarkerLevel(position.Level + parity, line, position.Index, levels, ref currentLevel);
                else 
                  SetMarkerLevel(position.Level + ((parity + 1) % 2), line, position.Index, levels, ref currentLevel);
              }
              else
                SetMarkerLevel(baseLevel, line, position.Index, levels, ref currentLevel);

              // ResolvedType is reset to 0 after each position is used.
              position.ResolvedType = 0;

            } while (position.MoveNext(limit, maxCount));

            if (resumeAtQuote)
            { 
              position = new TextEnumerator(quoteEnd);
              previousLevel = resumeLevel;
            }
            else position = new TextEnumerator(limit);
            break;

          case 9:
          case 10:
          case 12:
          case 13:
          case 14:
            break;
        }
        if (position.Index != -1) position.ResolvedType = 0;
      }
      while (position.MoveNext(bound, maxCount));
    }
  }
}
