/*
 * Builds a list of Glyph records from a tree of text units and then shapes that list in place. The
 * constructor passes each unit to Add, which pushes the unit's format on containerStack and turns
 * its prefix, text and suffix into one glyph per code. For each glyph, Add applies whitespace and
 * line-feed rules, break and joining state from LineBreakTables, digit substitution, and a font
 * lookup that reuses cached and fallback fonts. After bidiResolver regroups the units,
 * ResolveVisualOrder fills a visual order and per-glyph directions, which drive contextual forms,
 * ligatures and pair kerning. ReplaceElement rebuilds one unit's glyphs, and ShapeRange finds
 * hyphenation points in the words around a position.
 */
namespace Dalronia.Unicode
{
    /// <summary>
    /// Contains shaper engine.
    /// </summary>
    internal class TextShaper
    {
        private const char HighSurrogateMin = '\ud800'; 
        private const char SurrogateSplit = '\udb80'; 
        private const char HighSurrogateMax = '\udbff'; 
        /// <summary>
        /// Subtracted in Add(string, ...) after the two UTF-16 units of a pair are combined into
        /// one integer code.
        /// </summary>
        private const int SurrogateOffset = 56613888; 

        /// <summary>
        /// Orientation passed to the constructor: its StartDirection picks how unit ranges map into
        /// the visual order, and its IsVertical value is the starting value of bidiIsRtL in Add.
        /// </summary>
        protected Dalronia.Core.Orientation runContext;
        /// <summary>
        /// Scale passed to the constructor, handed to ITextUnit.Measure each time PushContainer
        /// derives a child format.
        /// </summary>
        protected double baseFontSize;

        /// <summary>
        /// Holds the input list while bidiResolver.Resolve runs and the resolver's output list
        /// afterwards; Elements and ReplaceElement read it.
        /// </summary>
        protected FlowNodeList resultElements;
        /// <summary>
        /// Format of the innermost unit being added; PushContainer and PopContainer swap it through
        /// containerStack, and each new glyph records it as its Container.
        /// </summary>
        protected TextFormat currentContainer;

        /// <summary>
        /// Whitespace state carried from one Add call to the next: atLineStart is set by codes
        /// whose category reports IsLetter and cleared by other codes, and spacePending marks that
        /// a space or tab was just seen so later ones can collapse.
        /// </summary>
        private bool atLineStart;
        private bool spacePending;

        /// <summary>
        /// cachedFont is the first font found by a full lookup and is reused while glyphs stay in
        /// one container with no break after them; fallbackFont keeps the first FindFont result so
        /// it is tried before asking the provider again.
        /// </summary>
        protected Dalronia.Drawing.Fonts.IFont cachedFont;
        protected Dalronia.Drawing.Fonts.IFont fallbackFont;

        /// <summary>
        /// the class represents character's combination of static parameters
        /// </summary>
        public class Glyph
        {
            /// <summary>
            /// Gets or sets font used for the character.
            /// </summary>
            public Dalronia.Drawing.Fonts.IFont Font;

            /// <summary>
            /// Gets or sets the class of character in accordance with Unicode.
            /// </summary>
            public CharInfo Category;

            /// <summary>
            /// Gets or sets character code.
            /// </summary>
            public int CodePoint;

            /// <summary>
            /// Gets or sets character identifier within the <see cref="Font"/>.
            /// </summary>
            public int GlyphIndex;

            /// <summary>
            /// Gets or sets value indicating whether the character is separator.
            /// </summary>
            public bool BreakAfter;

            /// <summary>
            /// Gets or sets value indicating whether the character participate
            /// in linebreaking algorithm.
            /// </summary>
            public bool CanBreak;

            /// <summary>
            /// Gets or sets spacing applied between this character and following character.
            /// </summary>
            public double Kerning;

            /// <summary>
            /// Gets or sets font size used.
            /// </summary>
            public double FontSize;

            /// <summary>
            /// Set from ITextUnit.HitTest in Add; an odd level counts as right-to-left, which swaps
            /// the metric used in Width, GetOrigin and MeasureAdvance and flips bidiIsRtL for font
            /// lookup.
            /// </summary>
            public byte BidiLevel;
            /// <summary>
            /// Format active when the glyph was added; gives access to the owning unit through
            /// Element and to KerningEnabled, WhiteSpaceMode and the font query.
            /// </summary>
            public TextFormat Container;
            /// <summary>
            /// Flags holds the joining state chosen in Add from LineBreakTables.JoiningPairs (0, 2
            /// or 3, or 1 once joined), which CanBreakAt and IsJoined read.
            /// </summary>
            public Dalronia.Core.FloatBounds Metrics = new Dalronia.Core.FloatBounds(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);

            /// <summary>
            /// Leaves Font null and GlyphIndex 0; Add and CreateTrailingGlyph fill in the fields
            /// afterwards.
            /// </summary>
            public Glyph()
            { 
            }

            /// <summary>
            /// Used only to build Empty; any index other than 65535 leaves GlyphIndex at 0.
            /// </summary>
            private Glyph(int index)
            {
                if (index == 65535) GlyphIndex = 65535; 
            }

            /// <summary>
            /// Single shared instance that Get returns past the end of the list; because it is
            /// shared, any change made to it is seen by every later caller of Get.
            /// </summary>
            public static Glyph Empty = new Glyph(65535);

            /// <summary>
            /// A glyph counts as drawable only with a font and an index other than 65535; ligature
            /// components, soft hyphens, some marked codes and Empty all carry 65535.
            /// </summary>
            public bool HasGlyph()
            {
                return !object.ReferenceEquals(Font, null) && !(GlyphIndex == 65535); 
            }

            /// <summary>
            /// Flags 3 allows a break whatever the level. Flags 1 uses -1 as its lower bound when
            /// allowJoined is set and float.MaxValue when it is not; Flags 2 uses float.MaxValue
            /// and other flags use negative infinity. Each of these cases also needs Metrics
            /// unlocked and level above Metrics.Threshold. Example: Flags 1, allowJoined true,
            /// unlocked, Threshold -2, level 0 gives true.
            /// </summary>
            public bool CanBreakAt(float level, bool allowJoined) 
            {
                switch (Metrics.Flags)
                {
                    case 3: 
                        return true;
                    case 1:
                        if (!allowJoined)
                        {
                            return
                                !Metrics.IsLocked
                                && level > float.MaxValue
                                && level > Metrics.Threshold; 
                        }
                        return
                            !Metrics.IsLocked
                            && level > -1
                            && level > Metrics.Threshold; 
                    case 2: 
                        return
                            !Metrics.IsLocked
                            && level > float.MaxValue
                            && level > Metrics.Threshold; 
                    default: 
                        return
                            !Metrics.IsLocked
                            && level > float.NegativeInfinity
                            && level > Metrics.Threshold; 
                }
            }

            /// <summary>
            /// True only while Flags is 1; the setter only turns Flags 2 into 1, so assigning false
            /// or assigning to a glyph with any other flag leaves it unchanged.
            /// </summary>
            public bool IsJoined
            {
                get{
                    return Metrics.Flags == 1;
                }
                set
                {
                    if (value && Metrics.Flags == 2)
                    {
                        Metrics.Flags = 1;
                    }
                }
            }

            /// <summary>
            /// An even level on horizontal text, or an odd level on vertical text, uses the font's
            /// Width; the other two cases use Height. Kerning is subtracted before scaling, so
            /// FontSize 12, width 0.5 and Kerning 0.02 give 12 × 0.48 = 5.76. Font must be set,
            /// because its metrics are indexed by GlyphIndex.
            /// </summary>
            public double Width(bool vertical)
            { 
                return FontSize * (
                    ((BidiLevel%2==0)^vertical)
                    ? Font.Metrics[GlyphIndex].Width - Kerning 
                    : Font.Metrics[GlyphIndex].Height - Kerning
                    ); 
            }

            /// <summary>
            /// An Unknown baseline falls back to the baseline category of the character; the flag
            /// passed to GetBox is true when the level is odd or the orientation is vertical, but
            /// not both.
            /// </summary>
            public Dalronia.Drawing.Fonts.MetricKey GetOrigin(
                Dalronia.Core.BaselineMode baseline,
                Dalronia.Core.Orientation orientation)
            {
                if (baseline == Dalronia.Core.BaselineMode.Unknown)
                { 
                    baseline = Category.Category; 
                }
                return Font.Metrics.GetBox(
                    baseline,
                    ( !(BidiLevel%2==0))^orientation.IsVertical
                );
            }

            /// <summary>
            /// Uses the same baseline fallback and direction flag as GetOrigin, and scales the
            /// font's distance from key by FontSize.
            /// </summary>
            public double MeasureAdvance(
                Dalronia.Drawing.Fonts.MetricKey key,
                Dalronia.Core.BaselineMode baseline,
                Dalronia.Core.Orientation orientation)
            {
                if (baseline == Dalronia.Core.BaselineMode.Unknown)
                {
                    baseline = Category.Category;
                }
                return FontSize * Font.Metrics.GetDistance(
                    key,
                    baseline,
                    ( !(BidiLevel%2==0))^orientation.IsVertical
                );
            }
        }


        /// <summary>
        /// Last glyph appended while Add runs, used for the pair-table lookups; after construction
        /// the kerning pass leaves it on the last glyph in visual order.
        /// </summary>
        private TextShaper.Glyph previous;

        /// <summary>
        /// Glyphs in logical order; Add and ReplaceElement keep glyphCount equal to the list's
        /// Count.
        /// </summary>
        protected System.Collections.ArrayList glyphs;
        protected int  glyphCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextShaper"/> class
        /// for the given sequence of elements with a given parameters.
        /// </summary>
        /// <param name="elements">Sequence of elements to process.</param>
        /// <param name="format">Default format from which will be derived
        /// formats for individual elements.
        /// </param>
        /// <param name="fontProvider">Font resolver used by element selector.</param>
        /// <param name="orientation">The <see cref="Dalronia.Core.Orientation">text orientation</see>.</param>
        /// <param name="runFactory">The information about direction and text alignment.</param>
        /// <param name="scale">The conversion scale as MT per unit.</param>
        public TextShaper(
            FlowNodeList elements,
            TextFormat format,
            Dalronia.Drawing.FontProvider fontProvider,
            Dalronia.Core.Orientation orientation,
            BidiRunResolver.RunFactory runFactory,
            double scale)
        {
            baseFontSize = scale;
            atLineStart = true;
            bidiResolver = new BidiRunResolver();
            bidiResolver.Shaper = orientation;
            // Level 1 is used when the text starts in direction Left2, and level 0 for every other
            // direction.
            bidiResolver.BaseLevel = (orientation.StartDirection == Dalronia.Core.FlowDirection.Left2) ? 1 : 0; 
            currentContainer = format;
            runContext = orientation;

            glyphs = new System.Collections.ArrayList();
            glyphCount = 0;

            // Each top-level unit is added recursively, so glyphs and unit StartIndex and EndIndex
            // values follow document order.
            foreach (ITextUnit element in elements)
            {
                Add(element, fontProvider);
            }

            {
                // Clears BreakAfter from index 1 forward until the first glyph that can break and
                // whose BidiClass is not 1; index 0 is never touched. Example: if glyphs 1 and 2
                // cannot break and glyph 3 can with class 2, only glyphs 1 and 2 lose BreakAfter.
                for (int i = 1; i < glyphCount; i++)
                {
                    TextShaper.Glyph glyph = (TextShaper.Glyph)glyphs[i];
                    if (glyph.CanBreak && glyph.Category.BidiClass != 1) break;
                    glyph.BreakAfter = false;
                }

                // Does the same from the last glyph backward, stopping before index 0.
                for (int i = glyphCount - 1; i > 0; i--)
                {
                    TextShaper.Glyph glyph = (TextShaper.Glyph)glyphs[i];
                    if (glyph.CanBreak && glyph.Category.BidiClass != 1) break;
                    glyph.BreakAfter = false;
                }
            }

            // Elements returns the input list while Resolve runs and the resolver's regrouped list
            // afterwards; every later pass walks that regrouped list.
            resultElements = elements;
            FlowNodeList parent = new FlowNodeList();
            bidiResolver.Resolve(this, elements, parent, runFactory, fontProvider);
            resultElements = parent;

            // With fewer than two glyphs there is nothing to order, join, ligate or kern.
            if (glyphs == null || glyphCount < 2) return;

            // order[v] is the logical index of the glyph shown at visual position v, and
            // directions[i] is the resolved direction of logical glyph i.
            int[] order = new int[glyphCount];
            Dalronia.Core.FlowDirection[] directions = new Dalronia.Core.FlowDirection[glyphCount];

            // For Right2 and Up, each top unit keeps its logical range in the visual order;
            // otherwise the range is mirrored around the last index. Example: with 10 glyphs, a
            // unit covering 2..4 fills visual positions 5..7.
            switch (runContext.StartDirection)
            {
                case Dalronia.Core.FlowDirection.Right2:
                case Dalronia.Core.FlowDirection.Up:
                    foreach (ITextUnit element in resultElements)
                    {
                        ResolveVisualOrder(element, orientation.StartDirection, order, directions, element.StartIndex, element.EndIndex);
                    }
                    break;

                default:
                    {
                        int last = glyphCount-1;
                        foreach (ITextUnit element in resultElements)
                        {
                            ResolveVisualOrder(element, orientation.StartDirection, order, directions, last - element.EndIndex, last - element.StartIndex);
                        }
                    }
                    break;
            }

            {
                // In Right2 order, found means a boundary comes before the glyph and split means
                // one comes after it; Left2 swaps the two roles because its visual order runs
                // against the logical order. A boundary is the end of the list, a BreakAfter
                // glyph, or a change of direction. Both set means an isolated glyph, which is
                // skipped; found alone gives "init", split alone gives "fina", and neither gives
                // "medi".
                bool found = true;
                bool split = true;

                for (int i = 0; i < glyphCount; i++)
                {
                    // Glyphs in any other direction are skipped before found and split are
                    // updated, so they do not count as boundaries.
                    switch (directions[order[i]])
                    {
                        case Dalronia.Core.FlowDirection.Right2:
                            found = split;
                            split = (i == glyphCount-1) 
                                || ((TextShaper.Glyph)glyphs[order[i + 1]]).BreakAfter
                                || (directions[order[i]] != directions[order[i + 1]]);
                            break;

                        case Dalronia.Core.FlowDirection.Left2:
                            split = found;
                            found = (i == glyphCount-1) 
                                || ((TextShaper.Glyph)glyphs[order[i]]).BreakAfter
                                || (directions[order[i]] != directions[order[i + 1]]);
                            break;

                        default:
                            continue;
                    }

                    var item = (TextShaper.Glyph)glyphs[order[i]];

                    // Only FontFile fonts are changed here; the later casts of Metrics to
                    // FontFile2 depend on such fonts carrying FontFile2 metrics.
                    if ( ! (item.Font is Dalronia.Fonts.FontFile))
                    { continue; }
                    // Hidden glyphs and glyphs whose code was marked 65535 keep their index.
                    if (item.GlyphIndex == 65535 || item.CodePoint == 65535)
                    {continue;}

                    string form = "medi";

                    if (found)
                    { if (split) continue; form = "init";}
                    else if (split) form = "fina";


                    // When the font has a different glyph for the form, the glyph takes the new
                    // index, the font maps the code back to it with MapCode, and AddGlyph
                    // registers the glyph.
                    int newGid = ((Dalronia.Fonts.FontFile2)(item.Font.Metrics)).GetContextualForm(
                        item.GlyphIndex, 
                        form, 
                        item.Category.Category);

                    if (newGid != item.GlyphIndex)
                    {
                        item.GlyphIndex = newGid;
                        (item.Font as Dalronia.Fonts.FontFile).MapCode(newGid, item.CodePoint);
                        ((Dalronia.Fonts.FontFile2)item.Font.Metrics).AddGlyph(newGid);
                    }
                }
            }

            // Ligature pass: a glyph is considered when the direction entry at its loop position
            // is Right2, Left2 or Up, and when its font and index qualify as in the forms pass.
            for (int i = 0; i < glyphCount; i++)
            {
                switch (directions[i])
                {
                    case Dalronia.Core.FlowDirection.Right2:
                    case Dalronia.Core.FlowDirection.Left2:
                    case Dalronia.Core.FlowDirection.Up:
                        break;
                    default:
                        continue;
                }

                var item = (TextShaper.Glyph)glyphs[order[i]];

                if ( ! (item.Font is Dalronia.Fonts.FontFile))
                { continue; }
                if (item.GlyphIndex == 65535 || item.CodePoint == 65535)
                { continue; }

                // Each candidate is a list whose item 0 is the ligature glyph and whose later
                // items are the indices that must follow the current glyph in visual order; null
                // means the font has no ligature starting with it.
                var glyphPairs = ((Dalronia.Fonts.FontFile2)(item.Font.Metrics)).GetLigatures(item.GlyphIndex, item.Category.Category);
                if (glyphPairs == null)
                { continue; }

                // The first candidate that matches wins, so the order of the font's list decides
                // preference.
                for (int j = 0; j < glyphPairs.Count; j++)
                {
                    var glyphPair = (System.Collections.ArrayList)glyphPairs[j];

                    bool collect = true;
                    for (int k = 1; k < glyphPair.Count; k++)
                    {
                        // A match fails when the sequence would run past the end, when an index
                        // differs, or when a following glyph uses a different font object.
                        if (i + k >= glyphCount || (int)glyphPair[k] != ((TextShaper.Glyph)glyphs[order[i + k]]).GlyphIndex
                            || !object.ReferenceEquals(
                                item.Font,
                                ((TextShaper.Glyph)glyphs[order[i + k]]).Font))
                        {
                            collect = false;
                            break;
                        }
                    }
                    if (collect)
                    {
                        // Collects the code points of every component so the font can map the
                        // ligature glyph back to the text. The trailing components get index 65535
                        // so HasGlyph hides them. Example: candidate [L, b, c] at position i sets
                        // glyph i to L, hides i+1 and i+2, and the loop resumes at i+3.
                        var codes = new System.Collections.ArrayList();
                        codes.Add(item.CodePoint);

                        for (int k = 1; k < glyphPair.Count; k++)
                        {
                            var k1 = (TextShaper.Glyph)glyphs[order[i + k]];
                            k1.GlyphIndex = 65535;
                            codes.Add(k1.CodePoint);
                        }

                        var gid = (int)glyphPair[0];
                        item.GlyphIndex = gid;
                        ((Dalronia.Fonts.FontFile)item.Font).MapCodeToGlyphs(gid, codes);
                        ((Dalronia.Fonts.FontFile2)item.Font.Metrics).AddGlyph(gid);

                        // Skips the consumed components; together with the loop increment, i lands
                        // on the first glyph after the ligature.
                        i += glyphPair.Count - 1;
                        break;
                    }
                }
            }

            // Kerning runs in visual order over neighbouring pairs that are not spaces, are not
            // hidden, and share font object, size and enabled kerning. The result is stored on the
            // left glyph as the negated pair value, and Width subtracts Kerning: a pair value of
            // -0.05 gives Kerning 0.05, so the advance shrinks by 0.05 before scaling.
            previous = (TextShaper.Glyph)glyphs[order[0]];
            for (int i = 1; i < glyphCount; i++)
            {
                var item = (TextShaper.Glyph)glyphs[order[i]];

                if (
                    previous.CodePoint != 0x0020
                    && item.CodePoint != 0x0020
                    && item.GlyphIndex != 65535
                    && previous.GlyphIndex != 65535
                    && object.ReferenceEquals(item.Font, previous.Font)
                    && item.Font != null
                    && item.FontSize == previous.FontSize
                    && previous.Container.KerningEnabled && item.Container.KerningEnabled
                    )
                {
                    previous.Kerning = -(previous.Font.Metrics.GetKerning(previous.GlyphIndex, item.GlyphIndex));
                }

                previous = item;
            }
        }

        /// <summary>
        /// Process elements together with all child elements and
        /// build items list.
        /// </summary>
        /// <param name="unit">Element to process.</param>
        protected void PushContainer(ITextUnit unit)
        {
            // Measure derives the unit's format from the current one and baseFontSize; the old
            // format goes on containerStack, and Element is set so glyphs and ShapeRange can reach
            // the owning unit. Each call must be matched by PopContainer.
            TextFormat format;
            format = unit.Measure(currentContainer, baseFontSize);
            
            containerStack.Push(currentContainer);
            currentContainer = format;
            currentContainer.Element = unit;
        }

        /// <summary>
        /// Restore parent element's context.
        /// </summary>
        protected void PopContainer()
        {
            // Restores the format that was current before the matching PushContainer.
            currentContainer = containerStack.Pop() as TextFormat; 
        }

        /// <summary>
        /// Appends one glyph for code, or returns early when whitespace or line-feed rules drop it.
        /// The steps run in this order: code rewriting, break state, joining state, digit shaping,
        /// font lookup, index and size. previous must hold the last glyph for the pair-table steps
        /// to work.
        /// </summary>
        protected void Add(int code, ITextUnit unit, Dalronia.Drawing.FontProvider fontProvider)
        {
            TextShaper.Glyph glyph;
            glyph = new TextShaper.Glyph();
            glyph.Container = currentContainer;
            // Looked up again whenever the code is rewritten below, so later steps see the
            // category of the final code.
            glyph.Category = CharInfo.GetInfo(code);

            // A code whose category reports IsLetter sets atLineStart, removes collapsible spaces
            // before it, and then goes through the container's LinefeedMode.
            if (glyph.Category.IsLetter)
            {
                bool wasLineStart = atLineStart;
                atLineStart = true;

                // Removes trailing code-32 glyphs in WhiteSpaceMode 3 or 5 unless the previous
                // code already set line start. When the space belongs to another unit, that unit's
                // EndIndex and this unit's StartIndex both move back by one. previous is then
                // reset to the new last glyph, or to a blank with index 65535 when the list is
                // empty.
                while (glyphCount > 0)
                {
                    TextShaper.Glyph last = (TextShaper.Glyph)glyphs[glyphCount - 1];
                    if ((! wasLineStart) && last.CodePoint == 32 && (last.Container.WhiteSpaceMode == 3 || last.Container.WhiteSpaceMode == 5))
                    {
                        if ((!object.ReferenceEquals(last.Container.Element, null)) &&
                            (! object.ReferenceEquals(last.Container.Element, unit)))
                        {
                            last.Container.Element.EndIndex--;
                            if (!object.ReferenceEquals(unit, null))
                                unit.StartIndex--;
                        }

                        glyphCount--;
                        glyphs.RemoveAt(glyphCount);


                        if (glyphCount > 0)
                        {
                            previous = (TextShaper.Glyph) glyphs[glyphCount - 1];
                        }
                        else
                        {
                            previous = new Glyph();
                            previous.GlyphIndex = 65535;
                        }

                        continue;
                    }

                    break;
                }
                // LinefeedMode 2 drops the code, 3 turns it into a space (dropped when spaces
                // collapse and one is pending), and 4 turns it into code 8203; any other mode
                // keeps the code as it is.
                switch (currentContainer.LinefeedMode)
                {
                    default:
                        break;
                    case 2:
                        return;
                    case 3:
                        code = 32;

                        if (currentContainer.CollapseSpaces && spacePending)
                            return;

                        glyph.Category = CharInfo.GetInfo(code);
                        spacePending = true;
                        break;
                    case 4:
                        code = 8203;
                        glyph.Category = CharInfo.GetInfo(code);
                        spacePending = true;
                        break;
                }
            }
            else if (code == 32 || code == 9)
            {
                if (spacePending && currentContainer.CollapseSpaces)
                    return;
                spacePending = true;

                switch (currentContainer.WhiteSpaceMode)
                {
                    case 1:
                        if (code != 32)
                        {
                            code = 32;
                            glyph.Category = CharInfo.GetInfo(code);
                        }
                        break;

                    case 2:
                        return;

                    case 4:
                    case 5:
                        if (atLineStart)
                            return;
                        break;

                    default:
                        break;
                }
                atLineStart = false;
            }
            else 
            {
                // Any other code ends both the line start and a pending space.
                atLineStart = false;
                spacePending = false; 
            }

            // A glyph may break and break after unless the pair tables below say otherwise; the
            // first glyph keeps these values.
            glyph.CanBreak = true;
            glyph.BreakAfter = true;

            //update break policy
            if (glyphCount > 0)
            {
                // A false entry for the previous and current CombiningClass binds the two glyphs
                // together, so the new glyph takes no part in breaking.
                if (!LineBreakTables.PairBreaks[(int)previous.Category.CombiningClass][(int)glyph.Category.CombiningClass])
                {
                    
                    glyph.CanBreak = false;
                    glyph.BreakAfter = false;
                }
                else
                {
                    // The state starts as the glyph's BidiClass, or as the BidiPairs entry for
                    // this class after the previous one when the previous glyph can break. State 0
                    // allows a break after the glyph and state 10 forbids it; any other state
                    // needs more context from further back.
                    byte state = glyph.Category.BidiClass;

                    if (previous.CanBreak)
                    {
                        state = LineBreakTables.BidiPairs[(int)glyph.Category.BidiClass][(int)previous.Category.BidiClass];
                    }

                    if (state == 0)
                    {
                        glyph.BreakAfter = true;
                    }
                    else if (state == 10)
                    {
                        glyph.BreakAfter = false;
                    }
                    else
                    {
                        // Walks back over breakable glyphs, feeding each one's class through
                        // BidiPairs until the state becomes 0 or 10. If a glyph decides it, the
                        // new glyph and every breakable glyph after that one take the decision,
                        // except BidiClass 1 glyphs, which get false. If none decides, BreakAfter
                        // stays true.
                        int i = glyphCount - 2;
                        for (; i >= 0; i--)
                        {
                            TextShaper.Glyph before = (TextShaper.Glyph)glyphs[i];
                            if (before.CanBreak)
                            {
                                state = LineBreakTables.BidiPairs[(int)state][(int)before.Category.BidiClass];
                                if (state == 10 || state == 0)
                                {
                                    break;
                                }
                            }
                        }
                        if (i >= 0)
                        {
                            glyph.BreakAfter = (state != 10 ? true : false);
                            for (int j = i + 1; j < glyphCount; j++)
                            {
                                TextShaper.Glyph other = (TextShaper.Glyph)glyphs[j];
                                if (other.CanBreak)
                                {
                                    if (other.Category.BidiClass != 1)
                                    {
                                        other.BreakAfter = (state != 10 ? true : false);
                                    }
                                    else
                                    {
                                        other.BreakAfter = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // JoiningPairs on the general categories of the previous and current glyph gives 42
            // for Flags 3, 41 for Flags 2 and 0 for Flags 0; other values need the glyphs further
            // back. The first glyph keeps Flags as Metrics was constructed.
            if (glyphCount > 0)
            {
                switch (LineBreakTables.JoiningPairs[(int)previous.Category.GeneralCategory, (int)glyph.Category.GeneralCategory])
                {
                    case 42:
                        glyph.Metrics.Flags = 3;
                        break;

                    case 41:
                        glyph.Metrics.Flags = 2;
                        break;

                    case 0:
                        glyph.Metrics.Flags = 0;
                        break;
                    
                    default:
                        // The glyph two back sets a provisional value: 2 when its general category
                        // is 20, otherwise 0. When there is no such glyph, Flags is 0.
                        int index = glyphCount - 2;
                        if (index >= 0)
                        {
                            TextShaper.Glyph f = (TextShaper.Glyph)glyphs[index];
                            if (f.Category.GeneralCategory == 20)
                            {
                                glyph.Metrics.Flags = 2;
                            }
                            else
                            {
                                glyph.Metrics.Flags = 0;
                            }

                            byte flags = LineBreakTables.JoiningPairs[(int)previous.Category.GeneralCategory, (int)glyph.Category.GeneralCategory];

                            // For pair value 40, the scan skips category 11 glyphs back to index
                            // 1; the first other glyph gives 2 if its category is 20 and 0
                            // otherwise. If every glyph skipped is category 11, the provisional
                            // value stands.
                            if (flags == 40)
                            {
                                for (; index > 0; index--)
                                {
                                    f = (TextShaper.Glyph)glyphs[index];
                                    if (f.Category.GeneralCategory != 11)
                                    {
                                        if (f.Category.GeneralCategory == 20)
                                        {
                                            glyph.Metrics.Flags = 2;
                                        }
                                        else
                                        {
                                            glyph.Metrics.Flags = 0;
                                        }
                                        break;
                                    }
                                }
                                break;
                            }

                            // Otherwise the pair value is fed backward through JoiningPairs with
                            // each glyph's category until it reaches 41, 42, 0 or 40; 41 then
                            // gives Flags 2, 42 gives 3, and anything else gives 0.
                            for (; index >= 0; index--)
                            {
                                f = (TextShaper.Glyph)glyphs[index];
                                flags = LineBreakTables.JoiningPairs[(int)f.Category.GeneralCategory, (int)flags];

                                if (flags == 41 || flags == 42 || flags == 0 || flags == 40)
                                {
                                    break;
                                }
                            }

                            switch (flags)
                            {
                                case 41:
                                    glyph.Metrics.Flags = 2;
                                    break;

                                case 42:
                                    glyph.Metrics.Flags = 3;
                                    break;

                                default:
                                    glyph.Metrics.Flags = 0;
                                    break;
                            }

                        }
                        else
                        {
                            glyph.Metrics.Flags = 0;
                        }
                        break;
                }
            }

            // DigitShaping adds a per-character delta from the category to the code and reads the
            // category again: mode 3 uses DecimalDigit and mode 2 uses Digit. Mode 4 uses
            // NumericValue when the glyph breaks after and DecimalDigit when it does not. Example:
            // a delta of d turns code c into c + d. Mode 1 and unknown modes keep the code.
            switch (currentContainer.DigitShaping)
            {
                case 1: 
                    break;

                case 3:
                    if (glyph.Category.DecimalDigit != 0)
                    {
                        code += (int)glyph.Category.DecimalDigit;
                        glyph.Category = CharInfo.GetInfo(code);
                    }
                    break;

                case 2:
                    if (glyph.Category.Digit != 0)
                    {
                        code += glyph.Category.Digit;
                        glyph.Category = CharInfo.GetInfo(code);
                    }
                    break;

                case 4:
                    if (glyph.BreakAfter)
                    {
                        if (glyph.Category.NumericValue != 0)
                        {
                            code += glyph.Category.NumericValue;
                            glyph.Category = CharInfo.GetInfo(code);
                        }
                    }
                    else
                    {
                        if (glyph.Category.DecimalDigit != 0)
                        {
                            code += glyph.Category.DecimalDigit;
                            glyph.Category = CharInfo.GetInfo(code);
                        }
                    }
                    break;
            }
            {
                // Categories in these blocks get index 65535, which skips the font lookup below;
                // such a glyph then reaches the index step without a font and ends with index 0.
                switch (glyph.Category.Block)
                {
                    case ScriptCode.Latin:
                    case ScriptCode.Armenian:
                    case ScriptCode.Greek:
                    case ScriptCode.Hebrew:
                    case ScriptCode.PDF:
                        glyph.GlyphIndex = 65535;
                        break;

                    default:
                        break;
                }
            }

      

            // Starts from the orientation's vertical flag and flips for an odd bidi level; the
            // result is only passed to FindFont.
            bool bidiIsRtL = runContext.IsVertical; 
            bool scaleSize = false;
            bool registerFont = false;

            if (fontProvider != null && code != 10 && code != 13 && glyph.GlyphIndex != 65535)
            {
                // With an embeddable query, a code with a Digit delta but no DecimalDigit delta is
                // shifted by Digit, and its size is later scaled by ascent over descent.
                if (currentContainer.FontQuery.IsEmbeddable &&
                    glyph.Category.DecimalDigit == 0 &&
                    glyph.Category.Digit != 0)
                {
                    code += glyph.Category.Digit;
                    scaleSize = true;
                }

                if (!object.Equals(unit, null))
                {
                    // The unit decides the glyph's bidi level; prefix and suffix glyphs also reach
                    // here only when a provider is given.
                    glyph.BidiLevel = unit.HitTest(runContext, glyph);
                    if (glyph.BidiLevel % 2 != 0)
                    { bidiIsRtL = ! bidiIsRtL; } 
                }

                // Cached and fallback fonts carry over only between consecutive glyphs of one
                // container when the new glyph does not break after; a change of container or a
                // break clears both.
                if ( glyphCount > 0 )
                {
                    if (!System.Object.ReferenceEquals(previous.Container, glyph.Container))
                    {
                        if (!object.ReferenceEquals(cachedFont, null))
                        {
                            if (!(cachedFont.Compare(currentContainer.FontQuery)))
                            {
                                cachedFont = null;
                            }
                        }
                    }

                    if (!System.Object.ReferenceEquals(previous.Container, glyph.Container) 
                        || glyph.BreakAfter)
                    {
                        cachedFont = null;
                        fallbackFont = null;
                    }
                }

                // Lookup order: the container's ResolvedFont, then cachedFont, then the query's
                // Entries in order, then fallbackFont, then fontProvider.FindFont. A match in
                // Entries, or a FindFont call that sets registerFont, makes the candidate the
                // container's ResolvedFont when it had none.
                var resolvedFont = currentContainer.ResolvedFont;
                Dalronia.Drawing.Fonts.IFont candidate = null;

                if (resolvedFont == null || (!resolvedFont.HasGlyph(code, true)))
                {
                    if (cachedFont == null || (!cachedFont.HasGlyph(code, true)))
                    {
                        var query = currentContainer.FontQuery;
                        if (query.Entries != null)
                        {
                            foreach (Dalronia.Drawing.Fonts.IFont entry in query.Entries)
                            {
                                if (entry.HasGlyph(code, true))
                                {
                                    registerFont = true;
                                    candidate = entry;
                                    break;
                                }
                            }
                        }
                        if (candidate == null)
                        {
                            if (fallbackFont != null && fallbackFont.HasGlyph(code, true))
                            {
                                candidate = fallbackFont;
                            }
                            if (candidate == null)
                            {
                                // FindFont may set registerFont through the ref argument, which
                                // adds the result to Entries and lets it become the ResolvedFont.
                                candidate = fontProvider.FindFont(query, code, bidiIsRtL, ref registerFont);
                                if (fallbackFont == null)
                                {
                                    fallbackFont = candidate;
                                }
                            }
                            if (registerFont && query.Entries != null)
                            {
                                query.Entries.Add(candidate);
                            }
                        }
                        if (registerFont && resolvedFont == null)
                        {
                            currentContainer.ResolvedFont = candidate;
                        }

                        if (candidate != null)
                        {
                            if (cachedFont == null)
                            {
                                cachedFont = candidate;
                            }
                            glyph.Font = candidate;
                        }
                        else
                        {
                            // When every lookup failed, the provider is asked again with code 0 so
                            // the glyph still gets a font.
                            glyph.Font = fontProvider.FindFont(currentContainer.FontQuery, 0, bidiIsRtL, ref registerFont);
                        }
                    }
                    else
                    {
                        glyph.Font = cachedFont;
                    }
                }
                else
                {
                    glyph.Font = resolvedFont;
                }
            }
            // Stores the code after line-feed, digit and embeddable rewrites, not the code that
            // was passed in.
            glyph.CodePoint = code;
            if (!System.Object.ReferenceEquals(glyph.Font, null))
            {
                // Glyphs maps a code to a boxed index; a code missing from the map, or a glyph
                // with no font (prefix and suffix have none), gets index 0.
                object index = glyph.Font.Glyphs[code];
                if (!System.Object.ReferenceEquals(index, null))
                    glyph.GlyphIndex = (int)index;
                else
                    glyph.GlyphIndex = 0;
            }
            else
            {
                glyph.GlyphIndex = 0;
            }
            glyph.Kerning = 0.0d;

            if (glyph.Font != null)
            {
                // Example of the adjust step: size 10, FontSizeAdjust 0.5 and ascent 0.8 give 10 ×
                // 0.5 / 0.8 = 6.25. It applies only when the container already has a ResolvedFont.
                if (scaleSize)
                {
                    glyph.FontSize = currentContainer.FontSize * glyph.Font.Metrics.GetAscent() / glyph.Font.Metrics.GetDescent();
                }
                else
                {
                    glyph.FontSize = currentContainer.FontSize;
                }

                if ((!double.IsNaN(currentContainer.FontSizeAdjust)) && (!object.ReferenceEquals(currentContainer.ResolvedFont, null)))
                {
                    glyph.FontSize *= currentContainer.FontSizeAdjust / glyph.Font.Metrics.GetAscent();
                }
            }
            // These two code points still take a slot, so unit indices stay valid, but 65535 in
            // both fields hides them and keeps them out of ligatures and kerning.
            glyphCount++;
            if (glyph.CodePoint == 8207 || glyph.CodePoint == 8206)
            {
                glyph.CodePoint = 65535;
                glyph.GlyphIndex = 65535;
            }

            glyphs.Add(glyph);
            // The next call compares its glyph with this one in the pair tables.
            previous = glyph;
        }

        protected void Add(string text, ITextUnit unit, Dalronia.Drawing.FontProvider fontProvider)
        {
            if (text == null)
                return; 

            int length = text.Length;
            for (int position = 0; position < length; position++)
            {
                char high = text[position];

                if (high >= '\ud800' && high <= '\udbff')
                {
                    if (high < '\udb80' && length != position + 1)
                    {
                        position++;
                        char low = text[position];
                        if (low >= '\udb80' && high <= '\udbff')
                        {
                            Add((high << 10) + low - SurrogateOffset, unit, fontProvider);
                        }
                        else
                        {
                            Add(high, unit, fontProvider);
                            Add(low, unit, fontProvider);
                        }
                    }
                    else
                    {
                        Add(high, unit, fontProvider);
                    }
                }
                else
                {
                    Add(high, unit, fontProvider);
                }
            }
        }

        /// <summary>
        /// Reconstruct items list after element's drop.
        /// </summary>
        /// <param name="unit">Element to process.</param>
        /// <param name="fontProvider">Font resolver used by element selector.</param>
        public void ReplaceElement(ITextUnit unit, Dalronia.Drawing.FontProvider fontProvider)
        {
            // Rebuilds one unit's glyphs in place: glyphs after its end are saved, everything from
            // its start is removed, the unit is added again and the saved glyphs are appended.
            // Example: with 10 glyphs and a unit at 3..5, glyphs 6..9 are saved; if the unit now
            // yields 5 glyphs it ends at 7, the list holds 12 glyphs and later units shift by 2.
            // Only the list and the indices change here; the constructor's order, form, ligature
            // and kerning passes are not repeated.
            if (unit.EndIndex >= glyphCount)
                return; 

            System.Array tail = new TextShaper.Glyph[glyphCount - unit.EndIndex - 1];
            glyphs.CopyTo(unit.EndIndex + 1, tail, 0, tail.Length);
            int shift = unit.EndIndex;
            glyphs.RemoveRange(unit.StartIndex, glyphCount - unit.StartIndex);
            glyphCount = glyphs.Count;

            // Add sets StartIndex to the current count, which equals the old StartIndex because
            // the list was cut there.
            Add(unit, fontProvider);

            glyphs.AddRange(tail);
            glyphCount = glyphs.Count;

            shift = (unit.EndIndex - shift);
            if (shift == 0)
                return; 

            foreach (ITextUnit element in resultElements)
            {
                ShiftIndices(element, unit, shift);
            }
        }

        private void ShiftIndices(ITextUnit unit, ITextUnit changed, int delta)
        {
            // The rebuilt unit already got new indices from Add and must not be shifted again.
            if ((object)unit == (object)changed)
                return; 

            // Only elements that end at or after the changed element's start can be affected.
            // Their end always moves, and their start moves only when it lies after the changed
            // element's start. Children are visited only under an affected parent, so an untouched
            // subtree is skipped as a whole.
            if (unit.EndIndex >= changed.StartIndex)
            {
                unit.EndIndex += delta;
                if (unit.StartIndex > changed.StartIndex)
                {
                    unit.StartIndex += delta;
                }

                if (unit.Contents != null)
                {
                    foreach (ITextUnit child in unit.Contents)
                    {
                        ShiftIndices(child, changed, delta);
                    }
                }
            }
        }

        /// <summary>
        /// Adds element and all child elements from it to shape tree.
        /// </summary>
        /// <param name="unit">Element to process.</param>
        /// <param name="fontProvider">Font resolver used by element selector.</param>
        protected void Add(ITextUnit unit, Dalronia.Drawing.FontProvider fontProvider)
        {
            // Reset2 runs before StartIndex is taken from the current count, so the unit's range
            // covers exactly the glyphs added below.
            unit.Reset2();
            unit.StartIndex = glyphCount;

            PushContainer(unit);
            // Prefix and suffix are added without a provider, so their glyphs get no font and
            // index 0 but still count in the unit's range.
            Add(currentContainer.Prefix, unit, null);

            switch (unit.Type)
            {
                case UnitKind.Text:
                case UnitKind.Space:
                    if (unit.Text != null)
                    {
                        Add(unit.Text, unit, fontProvider);
                    }
                    break;

                case UnitKind.Image:
                    // An image with no text still takes one glyph, using "_", so it has a position
                    // in the line.
                    Add(unit.Text != null ? unit.Text : "_", unit, fontProvider);
                    break;
                // A LineBreak unit with no contents is reported to the resolver as it is. With
                // contents and an explicit direction, unless BidiOverride is 1, its children are
                // wrapped in opening and closing markers: Latin or Armenian when BidiOverride is
                // 2, Greek or Hebrew otherwise, chosen by left-to-right, and PDF to close.
                case UnitKind.LineBreak:
                    if (unit.Contents == null)
                    {
                        bidiResolver.Add(
                            this,
                            unit,
                            ScriptCode.None);
                        break;
                    }
                    else
                    {
                        if (
                                unit.Direction != BidiClass.Inherited
                            && unit.Direction != BidiClass.Whitespace
                            && currentContainer.BidiOverride != 1
                            )
                        {
                            if (currentContainer.BidiOverride == 2)
                            {
                                bidiResolver.Add(
                                    null,
                                    unit,
                                    unit.Direction == BidiClass.LeftToRight ? ScriptCode.Latin : ScriptCode.Armenian
                                    );
                            }
                            else
                            {
                                bidiResolver.Add(
                                    null,
                                    unit,
                                    unit.Direction == BidiClass.LeftToRight ? ScriptCode.Greek : ScriptCode.Hebrew
                                    );
                            }

                            foreach (ITextUnit child in unit.Contents)
                            {
                                Add(child, fontProvider);
                            }

                            bidiResolver.Add(
                                null,
                                unit,
                                ScriptCode.PDF);
                        }
                        else
                        {
                            foreach (ITextUnit child in unit.Contents)
                            {
                                Add(child, fontProvider);
                            }
                        }
                    }
                    break;

            }

            // Marks the unit's direction as used once its glyphs exist; ResolveVisualOrder later
            // reads this field.
            unit.Direction = BidiClass.Whitespace;

            Add(currentContainer.Suffix, unit, null);
            // An empty unit ends one before its start, so loops over StartIndex..EndIndex do
            // nothing.
            unit.EndIndex = glyphCount - 1;
            unit.Font2 = currentContainer.ResolvedFont;
            PopContainer();

            // LineBreak units were already reported above, so only other kinds are reported here,
            // after their format is popped.
            if (unit.Type != UnitKind.LineBreak)
            {
                bidiResolver.Add(
                    this,
                    unit,
                    ScriptCode.None);
            }
        }

        /// <summary>
        /// Fills order and directions for unit within visual slots first..last. Layout runs first,
        /// and an Inherit or Auto direction takes the parent's direction. Leaf glyphs going Right2
        /// or Up fill slots forward from first; all others fill them backward from last. Example: a
        /// leaf at 4..6 with slots 0..2 places a backward glyph 4 at slot 2.
        /// </summary>
        protected void ResolveVisualOrder(
            ITextUnit unit,
            Dalronia.Core.FlowDirection inherited,
            int[] order,
            Dalronia.Core.FlowDirection[] directions,
            int first,
            int last)
        {
            unit.Layout(this);
            Dalronia.Core.FlowDirection direction = (Dalronia.Core.FlowDirection)unit.Direction;
            if (direction == Dalronia.Core.FlowDirection.Inherit || direction == Dalronia.Core.FlowDirection.Auto)
            {
                direction = inherited;
            }
            System.Collections.IEnumerator enumerator;
            Dalronia.Core.FlowDirection resolved;

            if (unit.Type != UnitKind.LineBreak)
            {
                int start = unit.StartIndex;
                int end = unit.EndIndex;
                for (int i = start; i <= end; i++)
                {
                    directions[i] = resolved = Dalronia.Core.Orientation.ResolveDirection(
                        direction,
                        ((TextShaper.Glyph)glyphs[i]).BidiLevel); 

                    switch (resolved)
                    {
                        case Dalronia.Core.FlowDirection.Right2:
                        case Dalronia.Core.FlowDirection.Up:
                            order[i - start + first] = i;
                            break;

                        default:
                            order[last - i + start] = i;
                            break;
                    }
                }
                return;
            }

            if (unit.Contents == null)
                return;

            // Children of a container keep their relative offsets for Right2 and Up; otherwise
            // their ranges are mirrored. Example: a container at 10..14 with slots 0..4 places a
            // mirrored child at 10..11 into slots 3..4.
            switch (direction)
            {
                case Dalronia.Core.FlowDirection.Right2:
                case Dalronia.Core.FlowDirection.Up:
                    int offset = first - unit.StartIndex;
                    for (enumerator = unit.Contents.GetEnumerator(); enumerator.MoveNext();)
                    {
                        ITextUnit child = ((ITextUnit) enumerator.Current);
                        ResolveVisualOrder(
                            child,
                            direction,
                            order,
                            directions,
                            child.StartIndex + offset, child.EndIndex + offset);
                    }
                    break;

                default:
                    for (enumerator = unit.Contents.GetEnumerator(); enumerator.MoveNext();)
                    {
                        ITextUnit child = ((ITextUnit)enumerator.Current);
                        ResolveVisualOrder(
                            child,
                            direction,
                            order,
                            directions,
                            (last + unit.StartIndex) - child.EndIndex, (last + unit.StartIndex) - child.StartIndex);
                    }
                    break;
            }
        }
    
        /// <summary>
        /// Exposes the live list, so changes made through it are seen by the shaper.
        /// </summary>
        public System.Collections.ArrayList GlyphList
        {
            get { return glyphs; }
        }

        public int Count
        {
            get { return glyphCount; }
        }

        /// <summary>
        /// Unlike Get, neither accessor checks the index against Count.
        /// </summary>
        public Glyph this[int index]
        {
            get { return (Glyph)glyphs[index]; }
            set { glyphs[index] = value; }
        }

        /// <summary>
        /// An index at or past Count returns the shared Empty glyph instead of throwing.
        /// </summary>
        public Glyph Get(int index)
        {
            if (index >= glyphCount)
            { return Glyph.Empty; }

            return glyphs[index] as Glyph;
        }

        /// <summary>
        /// Builds a hyphen glyph for the end of a line without adding it to the list. Its code
        /// comes from the element's Width, or from Hyphenator when Width is -1. It uses the source
        /// glyph's font when that font has the code; otherwise FindFont is tried, and if that finds
        /// nothing the code becomes 45 and FindFont is asked again.
        /// </summary>
        public TextShaper.Glyph CreateTrailingGlyph(
            TextShaper.Glyph source,
            Dalronia.Drawing.FontProvider fontProvider, 
            Dalronia.Drawing.Fonts.IFontQuery query)
        {
            TextShaper.Glyph hyphen = new TextShaper.Glyph();
            ITextUnit element = source.Container.Element;

            hyphen.Container = source.Container;

            int code = element.Width;
            if (code == -1)
            {
                code = Hyphenator.GetHyphenChar(element.GetAttributes().Keys);
            }
            hyphen.CodePoint = code;
            hyphen.FontSize = source.FontSize;

            // A source glyph without a font, such as prefix or suffix text, leaves the choice of
            // the hyphen's font to the provider.
            if ((source.Font != null) && source.Font.HasGlyph(code, true))
            {
                hyphen.Font = source.Font;
            }

            else
            {
                bool registerFont = false;
                if ((hyphen.Font = fontProvider.FindFont(query, code, false, ref registerFont)) == null)
                {
                    code = 45;
                    hyphen.CodePoint = code;
                    hyphen.Font = fontProvider.FindFont(query, code, false, ref registerFont); 
                }
            }
            if (hyphen.Font != null)
            {
                object index = hyphen.Font.Glyphs[code];
                if (!System.Object.ReferenceEquals(index, null))
                {
                    hyphen.GlyphIndex = (int)index;
                }
                else
                {
                    hyphen.GlyphIndex = 0;
                }
            }
            else
            {
                hyphen.GlyphIndex = 0;
            }

            hyphen.Kerning = 0.0d;
            hyphen.Category = CharInfo.GetInfo(hyphen.CodePoint);
            return hyphen;
        }

        /// <summary>
        /// Same as the overload above, for the glyph at index in the list.
        /// </summary>
        public TextShaper.Glyph CreateTrailingGlyph(
            int index,
            Dalronia.Drawing.FontProvider fontProvider,
            Dalronia.Drawing.Fonts.IFontQuery query)
        {
            TextShaper.Glyph hyphen = new TextShaper.Glyph();
            TextShaper.Glyph source = (TextShaper.Glyph)glyphs[index];
            ITextUnit element = source.Container.Element;

            hyphen.Container = source.Container;
            int code = element.Width;
            if (code == -1)
            {
                code = Hyphenator.GetHyphenChar(element.GetAttributes().Keys);
            }

            hyphen.CodePoint = code;
            hyphen.FontSize = source.FontSize;

            if ((source.Font != null) && source.Font.HasGlyph(code, true))
            {
                hyphen.Font = source.Font;
            }

            else
            {
                bool registerFont = false;
                if ((hyphen.Font = fontProvider.FindFont(query, code, false, ref registerFont)) == null)
                {
                    code = 45;
                    hyphen.CodePoint = code;
                    hyphen.Font = fontProvider.FindFont(query, code, false, ref registerFont);
                }
            }

            if (hyphen.Font != null)
            {
                object glyphIndex = hyphen.Font.Glyphs[code];
                if (!System.Object.ReferenceEquals(glyphIndex, null))
                {
                    hyphen.GlyphIndex = (int)glyphIndex;
                }
                else
                {
                    hyphen.GlyphIndex = 0;
                }
            }
            else
            {
                hyphen.GlyphIndex = 0;
            }
            hyphen.Kerning = 0.0d;
            hyphen.Category = CharInfo.GetInfo(hyphen.CodePoint);
            return hyphen;
        }

        ///<summary>Gets broken shaper instance.</summary>
        public FlowNodeList Elements
        {
            // Returns the list built by bidiResolver once construction finishes.
            get
            { return resultElements;
            }
        }

        /// <summary>
        /// Collects the word around start and then walks forward, marking break points word by word
        /// until a word reaches end. The backward loop gathers glyphs from start down to and
        /// including the first glyph with BreakAfter; each glyph's code is cast to char, so codes
        /// above 16 bits are truncated. languages keeps only the attribute keys shared by every
        /// element in the word, and the height and baseline take the largest value. Returns true on
        /// every path.
        /// </summary>
        public bool ShapeRange(int start, int end)
        {
            int position = start;
            int maxHeight = 0;
            int maxBaseline = 0;
            string word = "";
            int length = 0;

            System.Collections.ArrayList languages = null;
            System.Collections.ArrayList softHyphens = null;
            bool hasSoftHyphen  = false; 

            ITextUnit element = null;
            while (position >= 0)
            {
                TextShaper.Glyph item = (TextShaper.Glyph)glyphs[position];

                if (!System.Object.ReferenceEquals(item.Container.Element, element))
                {
                    element = item.Container.Element;

                    int value = element.Baseline;
                    if (value > maxBaseline)
                    {
                        maxBaseline = value;
                    }

                    value = element.Height;
                    if (value > maxHeight)
                    {
                        maxHeight = value;
                    }

                    var attributes = element.GetAttributes();

                    if (languages == null)
                    {
                        languages = new System.Collections.ArrayList(attributes.Keys);
                    }
                    else
                    { 
                        for (int k = 0; k < languages.Count; k++)
                        {
                            if (!attributes.ContainsKey(languages[k]))
                            {
                                languages.RemoveAt(k);
                                k--;
                            }
                        }
                    }
                }

                word = ((char)item.CodePoint).ToString() + word;

                if (item.CodePoint == 0xad)
                {
                    hasSoftHyphen = true; 
                    if (softHyphens == null)
                    {
                        softHyphens = new System.Collections.ArrayList();
                    }
                    softHyphens.Add(position);
                }

                length++; 
                position--;

                if (item.BreakAfter)
                    break;
            }
            // Moves position to start + 1 whichever way the backward loop ended. Example: start 5
            // with a break at 3 collects 5, 4 and 3, leaving position 2 and length 3, so position
            // becomes 6.
            position += length + 1;

            bool done = false; 
            bool lastWord = false;

            while (!done)
            {
                if (position >= end)
                {
                    lastWord = true;
                }
                TextShaper.Glyph next = new TextShaper.Glyph();
                if (position < glyphCount)
                {
                    next = (TextShaper.Glyph)glyphs[position];
                }
                

                // At a word boundary, the word covers position - length up to position - 1. Soft
                // hyphens, when present, are hidden with index 0xffff and mark the glyph after
                // them as joined. Otherwise each Hyphenator break, given relative to the word,
                // marks its glyph as joined when the glyph's element IsEmpty.
                if (position >= glyphCount || next.BreakAfter)
                {
                    if (hasSoftHyphen)
                    {
                        for (int i = position - length; i < position; i++)
                        {
                            if (softHyphens.Contains(i))
                            {
                                TextShaper.Glyph item = ((TextShaper.Glyph)glyphs[i]);
                                item.GlyphIndex = 0xffff;
                                item = ((TextShaper.Glyph)glyphs[i + 1]);
                                item.IsJoined = true;
                            }
                        }
                    }
                    else
                    { 
                        int[] breaks = Hyphenator.Hyphenate(word, languages, maxHeight, maxBaseline);
                        if (breaks != null)
                        {
                            foreach (int index in breaks)
                            {
                                TextShaper.Glyph item = ((TextShaper.Glyph)glyphs[index + position - length]);
                                if (item.Container.Element.IsEmpty)
                                {
                                    item.IsJoined = true;
                                }
                            }
                        }
                    }

                    if (lastWord)
                    {
                        done = true;
                        break;
                    }

                    // Resets the accumulators so the glyph that triggered the boundary becomes the
                    // first glyph of the next word.
                    maxHeight = 0;
                    maxBaseline = 0;
                    word = "";
                    length = 0;
                    languages = null;
                    softHyphens = null;
                    hasSoftHyphen = false;

                    element = null;
                }

                TextShaper.Glyph item2 = next;

                if (!System.Object.ReferenceEquals(item2.Container.Element, element))
                {
                    element = item2.Container.Element;

                    int value = element.Baseline;
                    if (value > maxBaseline)
                    {
                        maxBaseline = value;
                    }

                    value = element.Height;
                    if (value > maxHeight)
                    {
                        maxHeight = value;
                    }

                    var attributes = element.GetAttributes();

                    if (languages == null)
                    {
                        languages = new System.Collections.ArrayList(attributes.Keys);
                    }
                    else
                    {
                        for (int k = 0; k < languages.Count; k++)
                        {
                            if (!attributes.ContainsKey(languages[k]))
                            {
                                languages.RemoveAt(k);
                                k--;
                            }
                        }
                    }
                }

                word += ((char)item2.CodePoint).ToString();

                if (item2.CodePoint == 0xad)
                {
                    hasSoftHyphen = true; 
                    if (softHyphens == null)
                    {
                        softHyphens = new System.Collections.ArrayList();
                    }
                    softHyphens.Add(position);
                }

                length++; 
                position++;
            }

            return true; 
        }

        /// <summary>
        /// Formats saved by PushContainer and restored by PopContainer, one entry for each unit
        /// still being added.
        /// </summary>
        protected System.Collections.Stack containerStack = new System.Collections.Stack();
        /// <summary>
        /// Created in the constructor; Add(unit) reports units and embedding markers to it, and
        /// Resolve turns them into the list that Elements returns.
        /// </summary>
        private BidiRunResolver bidiResolver;
    }
}
