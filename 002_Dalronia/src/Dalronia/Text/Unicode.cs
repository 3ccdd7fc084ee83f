/*
 * Builds three fixed lookup tables when the type loads and uses them to flag break opportunities
 * on a line's runs. Word starts come from a block-by-block table. Word boundaries come from a
 * pair-class table whose actions can look past neighbouring runs. Line-break states come from a
 * class table whose codes pick a direct, indirect or no break, or a backward scan. HyphenateWord
 * runs three passes in a fixed order, each reading the types the one before wrote, and ends in
 * SetLevel, which swaps mirrored characters on odd levels and records level changes. Prepare and
 * HyphenateRun gather the characters between word boundaries into a HyphenationWork and turn its
 * hyphen positions into HyphenBreak flags.
 */
using System;
using Dalronia.Collections;
using System.Collections.Generic;
using Dalronia.Publisher.Rendering;
using Dalronia.Fonts;

namespace Dalronia.Text
{
  using GlyphLayout = Dalronia.Fonts.GlyphLayout;

  /// <summary>
  /// Break and bidi tables are built once, by the static initialiser (BuildTables), and only read afterwards, so
  /// every method here can be called from any thread without locking.
  /// </summary>
  internal partial class Unicode
  {
    /// <summary>
    /// Ceiling for the level counter in ResolveExplicitLevels. A raise that would pass it is undone
    /// and pushes nothing onto the stacks, so the next case-7 pop restores an outer saved level
    /// instead.
    /// </summary>
    private const int MaxLevel = 61;

    /// <summary>
    /// Indexed [block of the previous run][block of the current run], 10 by 10. True means the
    /// current run starts a word, so every Category.block value read here must lie between 0 and 9.
    /// </summary>
    private static bool[][] WordBreaks;
    /// <summary>
    /// Indexed by the GetPairClass values of the runs before and after, 13 by 13. Values 0 to 6
    /// select the cases of IsPairBreak.
    /// </summary>
    private static byte[][] PairActions;
    /// <summary>
    /// Indexed by the GetLineClass values of the runs before and after, 38 by 38. Values 0 to 4
    /// select the cases of GetLineBreak.
    /// </summary>
    private static byte[][] LineBreaks;

    /// <summary>
    /// Order matters throughout this method: later loops overwrite cells set earlier, so
    /// moving a block changes the final tables.
    /// </summary>
    private static readonly bool tablesBuilt = BuildTables();

    /// <summary>
    /// Returns true only so that it can initialise tablesBuilt, which makes it run during type
    /// initialisation before any table is read.
    /// </summary>
    private static bool BuildTables()
    {
      WordBreaks = new bool[10][];
      for (int i = 0; i < 10; ++i)
        WordBreaks[i] = new bool[10];
      // Every pair starts out as a word start, and the lines below clear particular pairs.
      for (int j = 0; j < 10; ++j)
      for (int k = 0; k < 10; ++k) WordBreaks[j][k] = true;

      // After any block, block 3 continues the word, except after blocks 2, 9 and 1, whose rows
      // the later loop sets back to true.
      for (int j = 0; j < 10; ++j) WordBreaks[j][3] = false;
      WordBreaks[8][6] = false; WordBreaks[6][6] = false;
      WordBreaks[7][5] = false; WordBreaks[7][6] = false;
      WordBreaks[5][5] = false; WordBreaks[5][6] = false;
      WordBreaks[4][4] = false; WordBreaks[4][5] = false;
      WordBreaks[4][7] = false; WordBreaks[4][8] = false;
      // These column and row loops run after the cleared pairs, so blocks 1, 2 and 9 start a word
      // and end one whatever their neighbour is.
      for (int j = 0; j < 10; ++j)
      { WordBreaks[j][2] = true;
        WordBreaks[j][9] = true;
        WordBreaks[j][1] = true;
      }
      for (int j = 0; j < 10; ++j)
      { WordBreaks[2][j] = true;
        WordBreaks[9][j] = true;
        WordBreaks[1][j] = true;
      }
      // Written last because both loops set this cell to true: a block 9 run followed by a block 1
      // run stays in one word.
      WordBreaks[9][1] = false;

      PairActions = new byte[13][];
      for (int i = 0; i < 13; ++i)
        PairActions[i] = new byte[13];
      // Every cell not set below keeps action 0, which IsPairBreak reads as a break.
      for (int j = 0; j < 13; ++j)
      for (int k = 0; k < 13; ++k) PairActions[j][k] = 0;

      PairActions[6][2] = 1;
      PairActions[6][5] = 1;
      PairActions[6][1] = 1;

      PairActions[2][6] = 1;
      PairActions[5][6] = 1;
      PairActions[6][6] = 1;
      PairActions[1][6] = 1;

      PairActions[1][1] = 1;

      // Actions 5 and 6 make IsPairBreak look backward or forward for class 5, skipping runs of
      // classes 9 and 10.
      PairActions[5][4] = 6;
      PairActions[4][5] = 5;

      PairActions[5][2] = 1;

      PairActions[2][5] = 1;
      
      PairActions[5][5] = 1;

      // Actions 3 and 4 do the same search for class 2, forward for 3 and backward for 4.
      PairActions[3][2] = 4;

      PairActions[2][3] = 3;

      PairActions[2][2] = 1;

      // The loop stops at 11, so columns 11 and 12 (line start and end in GetPairClass) keep 0 in
      // rows 9 and 10. Rows 9 and 10 get action 2, which retries with the run before; columns 9
      // and 10 get action 1. Statement order matters: at j = 10, cell [9][10] ends as 2.
      for (int j = 0; j < 11; ++j)
      { PairActions[9][j] = 2;
        PairActions[10][j] = 2;
        PairActions[j][9] = 1;
        PairActions[j][10] = 1;
      }
      // Pins the four 9/10 pairs to 1. Only [9][10] changes here, since the loop left it at 2.
      PairActions[9][9] = 1;
      PairActions[9][10] = 1;
      PairActions[10][9] = 1;
      PairActions[10][10] = 1;
      // Classes 7 and 8 (blocks 9 and 1 in GetPairClass) get action 0 on both sides. This
      // overwrites everything set above, including the 9/10 rows, so class 7 followed by class 8
      // has to be restored on the next line.
      for (int j = 0; j < 13; ++j) { 
        PairActions[8][j] = 0; 
        PairActions[7][j] = 0; 
        PairActions[j][7] = 0; 
        PairActions[j][8] = 0; 
      }
      PairActions[7][8] = 1;
      
      LineBreaks = new byte[38][];
      for (int i = 0; i < 38; ++i)
        LineBreaks[i] = new byte[38];
      // Cells not set below stay 0, which GetLineBreak returns as DirectBreak.
      for (int j = 0; j < 38; ++j)
      for (int k = 0; k < 38; ++k) LineBreaks[j][k] = 0;
      LineBreaks[27][17] = 1;
      LineBreaks[26][17] = 1;
      LineBreaks[18][27] = 1;
      LineBreaks[18][26] = 1;
      LineBreaks[23][27] = 1;
      LineBreaks[27][27] = 1;
      LineBreaks[11][29] = 1;
      LineBreaks[12][29] = 1;
      LineBreaks[13][29] = 1;
      LineBreaks[14][29] = 1;
      LineBreaks[15][29] = 1;
      LineBreaks[11][25] = 1;
      LineBreaks[12][25] = 1;
      LineBreaks[13][25] = 1;
      LineBreaks[14][25] = 1;
      LineBreaks[15][25] = 1;
      LineBreaks[24][11] = 1;
      LineBreaks[24][12] = 1;
      LineBreaks[24][13] = 1;
      LineBreaks[24][14] = 1;
      LineBreaks[24][15] = 1;
      LineBreaks[11][11] = 1;
      LineBreaks[11][12] = 1;
      LineBreaks[11][14] = 1;
      LineBreaks[11][15] = 1;
      LineBreaks[12][12] = 1;
      LineBreaks[12][13] = 1;
      LineBreaks[14][12] = 1;
      LineBreaks[14][13] = 1;
      LineBreaks[13][13] = 1;
      LineBreaks[15][13] = 1;
      LineBreaks[18][25] = 1;
      LineBreaks[18][24] = 1;
      LineBreaks[26][25] = 1;
      LineBreaks[26][24] = 1;
      LineBreaks[25][17] = 1;
      LineBreaks[25][26] = 1;
      LineBreaks[24][17] = 1;
      LineBreaks[24][26] = 1;
      LineBreaks[30][26] = 1;
      LineBreaks[23][26] = 1;
      LineBreaks[26][26] = 1;
      LineBreaks[22][26] = 1;
      LineBreaks[24][28] = 1;
      LineBreaks[24][27] = 1;
      LineBreaks[25][27] = 1;
      LineBreaks[28][25] = 1;
      LineBreaks[27][26] = 1;
      LineBreaks[26][27] = 1;
      LineBreaks[27][29] = 1;
      LineBreaks[28][29] = 1;
      LineBreaks[29][29] = 1;
      LineBreaks[26][29] = 1;

      // No break before classes 32, 30 and 20, and none after class 31.
      for (int j = 0; j < 38; ++j) { LineBreaks[j][32] = 1;
                                     LineBreaks[j][30] = 1;
                                     LineBreaks[j][20] = 1;
                                     LineBreaks[31][j] = 1;
                                     }
      // Class 6 on either side goes back to 0, undoing for example [31][6] and [6][32] from the
      // loop above.
      for (int j = 0; j < 38; ++j) { LineBreaks[j][6] = 0;
                                     LineBreaks[6][j] = 0;
                                     }
      // Class 19 on either side gets 1 after the class-6 reset, so [6][19] and [19][6] end as 1.
      for (int j = 0; j < 38; ++j) { LineBreaks[j][19] = 1;
                                     LineBreaks[19][j] = 1;
                                   }
      
      LineBreaks[35][35] = 1;
      LineBreaks[18][20] = 1;
      LineBreaks[19][17] = 1;
      
      // Row 17 becomes all 1. Row 7 becomes all 3, and 3 appears nowhere else in the table, so
      // case 3 of GetLineBreak is reached only when the earlier run has class 7.
      for (int j = 0; j < 38; ++j) LineBreaks[17][j] = 1;
      for (int j = 0; j < 38; ++j) LineBreaks[7][j] = 3;
      // These columns are set after row 7, so [7][18], [7][21], [7][22] and [7][23] end as 1
      // rather than 3.
      for (int j = 0; j < 38; ++j) { LineBreaks[j][18] = 1;  
      LineBreaks[j][21] = 1;
      LineBreaks[j][23] = 1;
      LineBreaks[j][22] = 1;
      }
      
      // The two loops skip j = 7, and only [5][7] is then set, so [7][5] keeps the 3 from row 7.
      for (int j = 0; j < 7; ++j) { LineBreaks[j][5] = 1; LineBreaks[5][j] = 1; }
      for (int j = 8; j < 38; ++j) { LineBreaks[j][5] = 1; LineBreaks[5][j] = 1; }
      LineBreaks[5][7] = 1;
      // Class 10 on either side gets 1. Coming after row 7, this overrides [7][10].
      for (int j = 0; j < 38; ++j) { LineBreaks[j][10] = 1; LineBreaks[10][j] = 1; }
      
      // Row 3 becomes all 4, the only place 4 appears, so case 4 of GetLineBreak is reached only
      // when the earlier run has class 3.
      for (int j = 0; j < 38; ++j) LineBreaks[3][j] = 4;
      
      for (int j = 0; j < 38; ++j) LineBreaks[8][j] = 0;
      
      // Placed after rows 3 and 8, so [3][7], [3][8], [8][7] and [8][8] end as 1.
      for (int j = 0; j < 38; ++j) { LineBreaks[j][7] = 1; LineBreaks[j][8] = 1; }
      
      for (int j = 0; j < 38; ++j) { LineBreaks[j][16] = 1; LineBreaks[j][1] = 1; LineBreaks[j][9] = 1; LineBreaks[j][2] = 1; }
      
      // These rows come after the column loop above, so for example [2][2] ends as 2
      // (IndirectBreak) and not 1.
      for (int j = 0; j < 38; ++j) { LineBreaks[2][j] = 2; LineBreaks[1][j] = 2; LineBreaks[9][j] = 2; }
      
      LineBreaks[1][2] = 1;
      
      for (int j = 0; j < 38; ++j) LineBreaks[16][j] = 2;
      
      // Column 37 (past the last run) is 2 for every row, but row 36 (before the first run) is
      // written afterwards, so [36][37] ends as 1.
      for (int j = 0; j < 38; ++j) { LineBreaks[j][37] = 2; LineBreaks[36][j] = 1; }
      return true;
    }


    /// <summary>
    /// Both passes only OR flags in, so flags already on the runs are kept. Neither pass reads the
    /// flags the other one sets.
    /// </summary>
    public static void MarkBreakOpportunities(ItemList<TextLine.TextRun> runs)
    {
      MarkPairBreaks(runs);
      MarkRuleBreaks(runs);
    }

    protected static void MarkPairBreaks(ItemList<TextLine.TextRun> runs)
    {
      int previous, current;

      previous = current = runs.GetCount();
      // The first run visited always starts a word. Each later run is tested against the run
      // visited just before it.
      runs.Items[previous].BreakFlags |= TextOptions.WordStart;
      while ((current = runs.GetOffset(current)) != -1)
      {
        if (WordBreaks[(int) runs.Items[previous].Category.block][(int) runs.Items[current].Category.block])
          runs.Items[current].BreakFlags |= TextOptions.WordStart;
        previous = current;
      }
    }

    protected static void MarkRuleBreaks(ItemList<TextLine.TextRun> runs)
    {
      int previous, current;

      previous = current = runs.GetCount();
      // As in MarkPairBreaks, the first run is always a boundary. IsPairBreak then decides each
      // later run by its pair with the previous one.
      runs.Items[previous].BreakFlags |= TextOptions.WordBoundary;
      while ((current = runs.GetOffset(current)) != -1)
      {
        if (IsPairBreak(previous, current, runs))
          runs.Items[current].BreakFlags |= TextOptions.WordBoundary;
        previous = current;
      }
    }

    private static bool IsPairBreak(int before, int after, 
                                ItemList<TextLine.TextRun> runs)
    {
      int index, pairClass;
      
      // Action 2 recurses with the run before 'before'. Only rows 9 and 10 hold action 2, so the
      // recursion continues only while that earlier run is of class 9 or 10.
      switch (GetPairAction(before, after, runs))
      { case 0:
          return true;
        case 1:
          return false;
        case 2:
          return IsPairBreak(runs.GetEnd(before), after, runs);
        case 3:
          // Scans forward from 'after' over runs of classes 10 and 9. Finding class 2 means no
          // break, and any other class ends the scan with a break.
          index = after;
          do
          {
            index = runs.GetOffset(index);
            // The end of the list (-1) is changed to Int32.MaxValue so that GetPairClass reports
            // 12 (after the end) rather than 11 (before the start), and the scan stops.
            if (index == -1) index = Int32.MaxValue;
            pairClass = GetPairClass(index, runs);
            if (pairClass == 2) return false;
          }
          while (pairClass == 10 || pairClass == 9);
          return true;
        case 4:
          // Same search as case 3, but it steps backward from 'before' with GetEnd. An
          // out-of-range index classifies as 11 or 12 and ends the loop.
          index = before;
          do
          {
            index = runs.GetEnd(index);
            pairClass = GetPairClass(index, runs);
            if (pairClass == 2) return false;
          }
          while (pairClass == 10 || pairClass == 9);
          return true;
        case 6:
          // Cases 6 and 5 mirror cases 3 and 4, looking for class 5 instead of class 2.
          index = after;
          do
          {
            index = runs.GetOffset(index);
            if (index == -1) index = Int32.MaxValue;
            pairClass = GetPairClass(index, runs);
            if (pairClass == 5) return false;
          }
          while (pairClass == 10 || pairClass == 9);
          return true;
        case 5:
          index = before;
          do
          {
            index = runs.GetEnd(index);
            pairClass = GetPairClass(index, runs);
            if (pairClass == 5) return false;
          }
          while (pairClass == 10 || pairClass == 9);
          return true;
      }
      return true;
    }

    private static int GetPairClass(int index, ItemList<TextLine.TextRun> runs)
    {
      // Blocks 3, 9 and 1 map to classes 9, 7 and 8. Any other run uses its script value, which
      // must be below 13 to index PairActions. For example, a run of block 9 followed by one of
      // block 1 gives PairActions[7][8], which is 1, so no break.
      if (index < 0) return 11;
      else if (runs.Items.Length <= index) return 12;
      else switch (runs.Items[index].Category.block)
      { case 3:
          return 9;
        case 9:
          return 7;
        case 1:
          return 8;
      }
      return runs.Items[index].Category.script;
    }

    private static byte GetPairAction(int before, int after,
                                ItemList<TextLine.TextRun> runs)
    {
      return PairActions[GetPairClass(before, runs)][GetPairClass(after, runs)];
    }

    public static void ApplyBreakOverrides(ItemList<TextLine.TextRun> runs, 
                              TagMap<int, BreakOverride> overrides)
    {
      int previous, current;

      // Each pair's result is ORed into the earlier run, so the last run gets nothing from this
      // loop. Runs flagged FixedBreak keep their bits.
      previous = current = runs.GetCount();
      // The two loops differ only in the override lookup, which is skipped when there is no map.
      if (overrides == null)
      {
        while ((current = runs.GetOffset(current)) != -1)
        {
          if ((runs.Items[previous].BreakFlags & TextOptions.FixedBreak) == 0)
            runs.Items[previous].BreakFlags |= GetLineBreak(previous, current, runs);
          previous = current;
        }
        return;
      }
      while ((current = runs.GetOffset(current)) != -1)
      {
        if ((runs.Items[previous].BreakFlags & TextOptions.FixedBreak) == 0)
          runs.Items[previous].BreakFlags |= GetLineBreak(previous, current, runs);
        BreakOverride breakOverride;
        // Overrides are looked up by the current run's character code. A matching override
        // replaces the four break bits of one run: the current run for Prohibit, and the previous
        // run, already flagged above, for Permit.
        if (overrides.TryGetValue(runs.Items[current].CharCode, out breakOverride))
          switch (breakOverride)
          { case BreakOverride.Prohibit:
              runs.Items[current].BreakFlags &= ~(TextOptions.IndirectBreak | TextOptions.DirectBreak | TextOptions.NoBreak | TextOptions.FixedBreak);
              runs.Items[current].BreakFlags |= TextOptions.NoBreak;
              break;
            case BreakOverride.Permit:
              runs.Items[previous].BreakFlags &= ~(TextOptions.IndirectBreak | TextOptions.DirectBreak | TextOptions.NoBreak | TextOptions.FixedBreak);
              runs.Items[previous].BreakFlags |= TextOptions.NoBreak;
              break;
          }
        previous = current;
      }
    }

    private static TextOptions GetLineBreak(int before, int after, 
                                ItemList<TextLine.TextRun> runs)
    {
      int index, lineClass;
      // Cases 3 and 4 only come from rows 7 and 3 (see BuildTables), so they can assume the class
      // of 'before'.
      byte action = LineBreaks[GetLineClass(before, runs)][GetLineClass(after, runs)];
      switch (action)
      { case 0:
          return TextOptions.DirectBreak;
        case 1:
          return TextOptions.NoBreak;
        case 2:
          return TextOptions.IndirectBreak;
        case 3:
          // The earlier run has class 7. The scan steps back with GetEnd past further class-7 runs
          // and gives NoBreak if it meets the class this 'after' class pairs with (17 for 17 and
          // for the default case, 35 for 35, 18 for 20). Any other class gives DirectBreak.
          switch (GetLineClass(after, runs))
          { case 17:
              index = before;
              do
              {
                index = runs.GetEnd(index);
                lineClass = GetLineClass(index, runs);
                if (lineClass == 17) return TextOptions.NoBreak;
              }
              while (lineClass == 7);
              return TextOptions.DirectBreak;
            case 35:
              index = before;
              do
              {
                index = runs.GetEnd(index);
                lineClass = GetLineClass(index, runs);
                if (lineClass == 35) return TextOptions.NoBreak;
              }
              while (lineClass == 7);
              return TextOptions.DirectBreak;
            case 20:
              index = before;
              do
              {
                index = runs.GetEnd(index);
                lineClass = GetLineClass(index, runs);
                if (lineClass == 18) return TextOptions.NoBreak;
              }
              while (lineClass == 7);
              return TextOptions.DirectBreak;
            default:
              index = before;
              do
              {
                index = runs.GetEnd(index);
                lineClass = GetLineClass(index, runs);
                if (lineClass == 17) return TextOptions.NoBreak;
              }
              while (lineClass == 7);
              return TextOptions.DirectBreak;
          }
        case 4:
          // The earlier run has class 3. This steps back by plain index through class-3 runs. If a
          // run of class 1, 2, 7, 8, 9 or 16 is found, the result is taken from row 27 against
          // 'after'. Otherwise the pair is re-evaluated with that earlier run. For example, at
          // index 0, i - 1 is -1, which classifies as 36, and row 36 is all 1, so the result is
          // NoBreak.
          for (var i = before; ; --i)
          {
            switch (GetLineClass(i - 1, runs))
            {
              case 3:
                continue;
              case 1: case 2: case 7: case 8: case 9: case 16:
                switch (LineBreaks[27][GetLineClass(after, runs)])
                {
                  case 1: return TextOptions.NoBreak; 
                  case 2: return TextOptions.IndirectBreak; 
                  default: return TextOptions.DirectBreak; 
                }
              default: return GetLineBreak(i - 1, after, runs);
            }
          }
      }
      return TextOptions.DirectBreak;
    }

    private static int GetLineClass(int index, ItemList<TextLine.TextRun> runs)
    {
      // -1 and indexes past the end map to 36 and 37, the before-start and after-end classes. Any
      // other run's bidiClass must be below 38 to index LineBreaks.
      if (index < 0) return 36;
      else if (runs.Items.Length <= index) return 37;
      else return runs.Items[index].Category.bidiClass;
    }

    public static void HyphenateWord(TextLine line, int baseLevel)
    {
      // LevelChanges gets a fresh list whose entry 0 is baseLevel, and the first run's change bit
      // is set to match it. SetLevel later overwrites entry 0 or appends further entries.
      ItemList<int> levels = line.LevelChanges = new ItemList<int>();
      levels.Add(baseLevel);
      line.Runs.Items[line.Runs.GetCount()].ChangeMask |= 1;
      int currentLevel = 0;
      // Order is required: the second pass reads the ResolvedType values the first writes, and the
      // third reads what the second rewrote.
      ResolveExplicitLevels(line, baseLevel, levels, ref currentLevel);
      ResolveWeakTypes(line, baseLevel, levels, ref currentLevel);
      ResolveLevels(line, baseLevel, levels, ref currentLevel);
    }

    private static void ResolveExplicitLevels(TextLine line, int baseLevel, ItemList<int> levels, ref int currentLevel)
    {
      // The two stacks are pushed and popped together, so each saved level is paired with the
      // state that was current before the raise.
      Stack<int> savedLevels = new Stack<int>();
      Stack<HyphenState> savedStates = new Stack<HyphenState>();
      int level = baseLevel;
      HyphenState state = HyphenState.Normal;
      int previousLevel;

      int index = line.Runs.GetCount();
      while (index != -1)
      { 
        switch (line.Runs.Items[index].BidiType)
        { case 1:
          case 2:
          case 5:
          case 6:
          case 7:
          case 14:
            previousLevel = level;

            switch (line.Runs.Items[index].BidiType)
            { 
              case 5:
                // Codes 5 and 6 raise the level to the next odd number, and codes 1 and 2 to the
                // next even one. For example, from 0, code 5 gives 1 and code 1 gives 2; from 1,
                // code 5 gives 3.
                level += (level % 2 == 0) ? 1 : 2;
                if (level <= MaxLevel) { savedLevels.Push(previousLevel); savedStates.Push(state); state = HyphenState.Normal; }
                else level = previousLevel;
                break;

              case 1:
                level += (level % 2 == 0) ? 2 : 1;
                if (level <= MaxLevel) { savedLevels.Push(previousLevel); savedStates.Push(state); state = HyphenState.Normal; }
                else level = previousLevel;
                break;

              case 6:
                level += (level % 2 == 0) ? 1 : 2;
                if (level <= MaxLevel) { savedLevels.Push(previousLevel); savedStates.Push(state); state = HyphenState.Restricted; }
                else level = previousLevel;
                break;

              case 2:
                level += (level % 2 == 0) ? 2 : 1;
                if (level <= MaxLevel) { savedLevels.Push(previousLevel); savedStates.Push(state); state = HyphenState.Suppressed; }
                else level = previousLevel;
                break;

              case 7:
                // A pop with empty stacks leaves both level and state as they are.
                if (savedLevels.Count > 0 && savedStates.Count > 0)
                {
                  level = savedLevels.Pop();
                  state = savedStates.Pop();
                }
                break;
            }

            // Each control run (codes 1, 2, 5, 6, 7 and 14) is flagged IsRemoved unless it is
            // marked IsRetained. Code 14 changes nothing else.
            if (!(line.Runs.Items[index].IsRetained))
              line.Runs.Items[index].IsRemoved = true;

            index = line.Runs.GetStart(index);
            break;

          default:
            // Every other run gets its ResolvedType from the current state: Suppressed forces 0,
            // Restricted forces 3, and Normal copies the run's own BidiType.
            switch (state)
            { case HyphenState.Suppressed:
                line.Runs.Items[index].ResolvedType = 0;
                break;
              case HyphenState.Restricted:
                line.Runs.Items[index].ResolvedType = 3;
                break;
              default:
                line.Runs.Items[index].ResolvedType = line.Runs.Items[index].BidiType;
                break;
            }
            index = line.Runs.GetOffset(index);
            break;
        }
      }
    }

    private static void ResolveWeakTypes(TextLine line, int baseLevel, ItemList<int> levels, ref int currentLevel)
    {
      // strongType holds the last of types 0, 3 or 4 seen, and lastType the last type handled.
      // Both start from the parity of baseLevel.
      int strongType = (baseLevel % 2 == 0) ? 0 : 3, lastType = strongType;
      int previousLevel = baseLevel;
      TextEnumerator position = new TextEnumerator(line.GetFirstCursor());
      TextCursor bound = null;
      int maxCount = 65535;
      bool repeat = false;

      for (; repeat || position.MoveNext(bound, maxCount); )
      { repeat = false;

        if (position.Level != previousLevel)
        { int f = (System.Math.Max(position.Level, previousLevel) % 2 == 0) ? 0 : 3;
          strongType = lastType = f;
          previousLevel = position.Level;
        }
        if (!position.Current.IsCharacter) continue;

        int type = position.ResolvedType;
        switch (type)
        { case 0:
          case 3:
            strongType = type;
            lastType = type;
            continue;

          case 4:
            strongType = type;
            // Type 4 is remembered as 4 in strongType but written as 3.
            position.ResolvedType = 3;
            lastType = type;
            continue;

          case 13:
            // Type 13 takes the previous type, and repeat makes the switch run again on this same
            // position without MoveNext. lastType is never 13, so this repeats only once.
            position.ResolvedType = lastType;
            repeat = true;
            continue;

          case 8:
            lastType = type;
            // After a strong 4, type 8 becomes 11. After a strong 0, it becomes 0. Otherwise it
            // stays 8, and lastType records it either way.
            if (strongType == 4)
            { lastType = 11;
              position.ResolvedType = lastType;
              continue;
            }
            if (strongType != 0) continue;
            position.ResolvedType = 0;
            continue;

          case 11:
            lastType = type;
            continue;
            
          case 9: case 12:
            bool isNeutral = true;
            // A 9 between two 8s, or a 12 between two 8s or two 11s, takes that type, but only
            // when the next position is on the same level. The next position's 8 counts as 11
            // after a strong 4. Any other 9 or 12 becomes 18.
            if (type == 9 && lastType == 8 || 
                type == 12 && (lastType == 11 || lastType == 8)) 
            {
              var lookahead = new TextEnumerator(position.Clone());
              if (lookahead.MoveNext(bound, maxCount) && 
                  lookahead.Level == position.Level)
              { int lookaheadType = lookahead.ResolvedType;
                if (lookaheadType == 8 && strongType == 4) lookaheadType = 11;
                if (lastType == lookaheadType) 
                {
                 position.ResolvedType = lastType; isNeutral = false; 
                 if (position.ResolvedType == 8 && strongType == 0)
                   position.ResolvedType = 0;
                }
              }
            }
            if (isNeutral)
              position.ResolvedType = 18;
            lastType = type;
            continue;

          case 10:
            break;

          default:
            continue;
        }
        // Finds the end of a run of type-10 positions on the same level. The enumerator stops one
        // position past it, so StepBack makes the limit the last type-10 position.
        var next = new TextEnumerator(position.Clone());
        bool hasNext;
        do
        { 
          hasNext = next.MoveNext(bound, maxCount);
        }
        while (hasNext && (next.Level == position.Level && next.ResolvedType == 10));
        
        TextCursor limit;
        if (hasNext)
        { next.StepBack(line.GetFirstCursor(), maxCount);
          limit = next.Clone();
        }
        else limit = line.GetLastCursor();

        bool neutral;
        // The run stays 18 unless an 8 comes just before it, or, when the strong type is not 4,
        // just after it. In that case it becomes 0 after a strong 0, and 8 otherwise.
        neutral = (lastType != 8);
        if (hasNext && next.ResolvedType == 8 && strongType != 4)
          neutral = false;
        lastType = neutral ? 18 : 10;

        next = new TextEnumerator(position.Clone());

        // do/while, so the current position is rewritten too, along with everything up to and
        // including limit.
        do { if (neutral) next.ResolvedType = 18;
        else if (strongType == 0) next.ResolvedType = 0;
        else next.ResolvedType = 8; }

        while (next.MoveNext(limit, maxCount));

        // Jumps to the last rewritten position so that the loop's MoveNext continues after the
        // run.
        position.MoveTo(limit);
      }
    }

    private static void ResolveLevels(TextLine line, int baseLevel, ItemList<int> levels, ref int currentLevel)
    {
      // lastType follows the last direction applied (0 or 3). parity is the current position's
      // level mod 2.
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

        // Non-character positions reuse lastType, so they take the level of the preceding
        // direction.
        int type = (position.Current.IsCharacter) ? position.ResolvedType : lastType;

        switch (type)
        { case 0:
            SetLevel(position.Level + parity, line, position.Index, levels, ref currentLevel);
            lastType = 0;
            break;

          case 3:
            SetLevel(position.Level + ((parity + 1) % 2), line, position.Index, levels, ref currentLevel);
            lastType = 3;
            break;
          case 8: case 11:
            SetLevel(position.Level + ((parity + 1) % 2) + 1, line, position.Index, levels, ref currentLevel);
            lastType = 3;
            break;

          case 15:
          case 16:
          case 17:
          case 18:

            // A type-17 position opens a pending span in quoteStart. A later 15 or 16 on the same
            // level closes it, and the span's levels are set to previousLevel. An 18 drops the
            // pending span.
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
            // limit is the last position of the 15–18 run. nextType is the direction that follows
            // it: 0 or 3 from the next position on the same level, from the parity of the higher
            // level across a level change, or from baseLevel's parity at the end of the line.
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
            // If a span is still open when the run ends, scanning continues through types 15, 16
            // and 17. A closing 15 or 16 marks the span's levels as -1, moves limit to it, and
            // makes the outer loop resume there.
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
                // A position takes nextType when it matches the direction before the run, and
                // otherwise the direction of its own level's parity. Positions marked -1 are given
                // baseLevel.
                if (nextType == lastType) position.ResolvedType = nextType;
                else position.ResolvedType = (parity == 0) ? 0 : 3;

                if (position.ResolvedType == 0)
                  SetLevel(position.Level + parity, line, position.Index, levels, ref currentLevel);
                else 
                  SetLevel(position.Level + ((parity + 1) % 2), line, position.Index, levels, ref currentLevel);
              }
              else
                SetLevel(baseLevel, line, position.Index, levels, ref currentLevel);

              // ResolvedType is cleared after each position in the span is leveled.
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
        // Clears the type of the position just handled (or of the limit, after a 15–18 run) before
        // moving on.
        if (position.Index != -1) position.ResolvedType = 0;
      }
      while (position.MoveNext(bound, maxCount));
    }

    private static void SetLevel(int level, TextLine line, int index, ItemList<int> levels, ref int currentLevel)
    {
      // Only odd levels mirror. The character code is shifted by its mirrorDelta, and the glyph is
      // replaced only when the font's encoding maps the new code to an id above 0. Otherwise the
      // old glyph is kept.
      if (level % 2 != 0)
      { 
        short mirrorDelta = CharacterInfo.GetInfo(line.Runs.Items[index].CharCode).mirrorDelta;

        if (mirrorDelta != 0)
        { 
          line.Runs.Items[index].CharCode -= mirrorDelta;
          GlyphLayout glyph = line.Runs.Items[index].Glyph;
          int glyphId = glyph.font.Encoding.GetCodeByUnicode(line.Runs.Items[index].CharCode);
          if (glyphId > 0) line.Runs.Items[index].Glyph = glyph.font.GetGlyphCell(glyphId);
        }
      }

      if (level != currentLevel)
      {
        // A change at index 0 overwrites the entry that HyphenateWord seeded. Every other change
        // appends an entry and sets bit 1 of the run's ChangeMask.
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

    public static void MarkTrailingBreaks(TextLine line, bool includeOptional)
    {
      // Planes 3 and 4 always get TrailingBreak, plane 1 only when includeOptional is set. Planes
      // 0 and 5, and any value not listed, are left unchanged.
      for (int index = line.Runs.GetCount(); index != -1; index = line.Runs.GetOffset(index))
        switch (line.Runs.Items[index].Category.plane)
        {
          case 0: 
          case 5: 
            continue;

          case 3: 
          case 4:
            line.Runs.Items[index].BreakFlags |= TextOptions.TrailingBreak;
            continue;

          case 1:
            if (includeOptional) 
              line.Runs.Items[index].BreakFlags |= TextOptions.TrailingBreak;
            continue;
        }
    }

    /// <summary>
    /// Returns false, without moving, once index has reached end. Otherwise it steps with GetStart, and returns false
    /// when that steps past the last run (-1: a range that ends with the line, whose end is -1).
    /// </summary>
    private static bool MoveNext(ref int index, int end, IIndexedCollection runs)
    {
      if (index == end) return false;
      index = runs.GetStart(index);
      return index != -1;
    }

    /// <summary>
    /// HyphenateRun over the cell layout's text, whose cursors stand in a TextBuffer (its publishing context and text
    /// format stand where the box layout passes its document and text style; neither is read). As the buffer's other
    /// Unicode steps (Unicode.Buffer.cs) do, it runs over a line made of the buffer's characters: the elements' break
    /// states are the line's (same bits), the word boundaries are marked (MarkRuleBreaks; Classify marked the word
    /// starts), and each element the pass gives a hyphen break gets the buffer's SoftHyphen state.
    /// </summary>
    public static void Prepare(TextRange range, TextSpan span, HyphenationWork work, PublishingContext document,
      TextFormat style)
    {
      GrowableList<TextBuffer.TextElement> elements = range.StartCursor.Buffer.Elements;
      // An empty range (a flush at the line's end) has nothing to prepare, as FormatBlock's call site skips it.
      if (elements.Count == 0 || range.IsEmpty) return;
      // The loops index runs and elements by the same i, so run i stands for element i.
      TextLine line = CreateLine(elements);
      for (int i = 0; i < elements.Count; i++)
        line.Runs.Items[i].BreakFlags |= (TextOptions) (int) (elements.Items[i].Flags & TextFlags.BreakMask);
      MarkRuleBreaks(line.Runs);
      HyphenateRun(new TextRange(new TextCursor(range.StartCursor.Index, line), new TextCursor(range.EndCursor.Index, line)),
        span, work, null, null);
      // Only runs whose line-break bits are exactly HyphenBreak are copied back. Their break bits
      // become SoftHyphen, and the element's other flags are kept.
      for (int i = 0; i < elements.Count; i++)
        if ((line.Runs.Items[i].BreakFlags & TextOptions.LineBreakMask) == TextOptions.HyphenBreak)
          elements.Items[i].Flags = (elements.Items[i].Flags & ~TextFlags.BreakMask) | TextFlags.SoftHyphen;
    }

    public static void HyphenateRun(TextRange range, TextSpan span, HyphenationWork work, PublishingContext document, 
      TextStyle style)
    {
      ItemList<TextLine.TextRun> runs = range.StartCursor.Line.Runs;

      int index, wordStart;
      // Moves from the start with GetSpan until it reaches a WordBoundary run. This loop has no
      // end test, so a boundary must exist along that path.
      for (index = runs.GetStart(range.StartCursor.Index); 
           (runs.Items[index].BreakFlags & TextOptions.WordBoundary) == 0; 
           index = runs.GetSpan(index)) ;
      int end = range.EndCursor.Index;
      // A range that ends with the line (-1) keeps -1. Otherwise the end is moved to the run
      // GetSpan gives from the next WordBoundary run found by GetStart.
      if (end != -1)
      { 
        do { end = runs.GetStart(end); }
        while (end != -1 && (runs.Items[end].BreakFlags & TextOptions.WordBoundary) == 0);
        end = runs.GetSpan(end);
      }
      while (index != end)
      {
        if ((runs.Items[index].BreakFlags & TextOptions.WordBoundary) != 0)
        { 
          work.Reset();
          wordStart = index;
          int i = 0;
          // A soft hyphen (173) is not added to the word. Its run count i is recorded as a hyphen
          // position instead. Other codes are appended as a single char.
          do
          {
            if (runs.Items[index].CharCode == 173)
              work.HyphenPositions.Add(i);
            else
              work.Word.Append((char) runs.Items[index].CharCode);
            ++i;
          }
          while (MoveNext(ref index, end, runs) && (runs.Items[index].BreakFlags & TextOptions.WordBoundary) == 0);
          work.Word.Append(".");
          // The registry is asked only when the word has no soft hyphens and is at least
          // span.Start + span.End long, counting the appended '.'. For example, with 2 and 2,
          // "abc." (4) qualifies but "ab." (3) does not.
          if (work.HyphenPositions.Count == 0 && (span.End + span.Start <= work.Word.Length))
            HyphenationRegistry.ProcessWithLanguage(work, span.Source, span.Start, span.End);

          // Positions must ascend, because i and wordStart are not reset between them. Position p
          // advances wordStart to the word's run p - 1, counting from 0. For example, position 3
          // flags the third run, the one before the hyphen point, and its break bits are replaced
          // by HyphenBreak.
          i = 0;
          foreach (int position in work.HyphenPositions)
          { for (; i < (position - 1); ++i)
              wordStart = runs.GetStart(wordStart);
            runs.Items[wordStart].BreakFlags &= ~(TextOptions.IndirectBreak | TextOptions.DirectBreak | TextOptions.NoBreak | TextOptions.FixedBreak);
            runs.Items[wordStart].BreakFlags |= TextOptions.HyphenBreak;
          }
        }
        else if (!MoveNext(ref index, end, runs)) break;
      }
    }
  }

}
