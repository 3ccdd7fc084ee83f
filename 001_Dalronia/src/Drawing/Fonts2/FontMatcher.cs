/*
 * Picks a font for one character code by scoring every font the provider lists against a list of
 * requested families. It returns the first font whose character check succeeds, wrapped in a
 * decoration when its settings ask for one. FindFont resets per-call flags and walks the families
 * through MatchFamily with a score offset that grows by 50 per family. MatchFamily either returns
 * a font at once or folds each font's best candidate into a shared ranked list. When no family
 * yields a font, that list is sorted and tried from best to worst, first with glyph checks and
 * then with embedding alone. FontCandidate holds the score and penalty whose difference orders
 * every list, and ApplyDecoration is the last step on every successful path.
 */
using System;
using System.Collections;
using Dalronia.Drawing.Fonts;
using Dalronia.Core;
namespace Dalronia.Drawing.Fonts2
{
    
    /// <summary>
    /// Holds three flags that FindFont sets and ApplyDecoration reads later in the same call, plus
    /// a one-time sort marker that persists across calls on the instance.
    /// </summary>
    internal class FontMatcher
    {
        
        /// <summary>
        /// Cleared after the first FindFont sorts provider.Fonts, so later calls on this instance
        /// skip the sort even if the provider's font list changes.
        /// </summary>
        private bool needsSort = true;
        
        /// <summary>
        /// When set, ApplyDecoration keeps the font's own UnitsPerEm instead of the requested
        /// weight, giving a weight ratio of 1. FindFont seeds it from query.HasOutlines, and
        /// MatchFamily clears it when a family-name word fixes the weight.
        /// </summary>
        private bool useFontWeight;
        
        /// <summary>
        /// When set, ApplyDecoration keeps the font's own style. Seeded from query.IsSymbolic and
        /// cleared by the style words -2 and -12 in a family name.
        /// </summary>
        private bool useFontStyle;
        
        /// <summary>
        /// When set, ApplyDecoration keeps the font's own Size, giving a size ratio of 1. Seeded
        /// from query.HasBitmaps and cleared by any stretch word in a family name.
        /// </summary>
        private bool useFontSize;
        
        /// <summary>
        /// Prepares a chosen font for use. When settings.Filled is set, it may wrap the font in a
        /// DecoratedFont that scales weight and size and adjusts style toward the requested values.
        /// Every path of FindFont and MatchFamily that returns a font ends here.
        /// </summary>
        private IFont ApplyDecoration(IFont font, ConfigNode config, FontStyle style, int weight, float size, int charCode, bool fixedPitch, DecorationSettings settings, FontProvider provider)
        {
            // These two flags can only be turned off here: each stays true only if the matching
            // provider property is also true.
            font.IsSubset &= provider.AllowOverflow;
            font.IsEmbedded &= provider.ClipToPage;
            bool prototyping = settings.Filled;
            // Subsetting and the pitch flag are applied before any decoration, so a returned
            // DecoratedFont wraps the already prepared font.
            font.Subset(charCode);
            font.IsFixedPitch = fixedPitch;
            // Raised only for fixed-pitch requests, and before the decoration decision, so
            // listeners receive the undecorated font.
            if (fixedPitch)
            {
                provider.RaiseRenderCompleted(font);
            }
            // Without Filled, the prepared font is returned unchanged whatever the mismatch in
            // weight, size or style.
            if (prototyping)
            {
				// Both values here are integers, so the 0.01 tolerance means weight must equal
				// UnitsPerEm. Size may differ by up to 1; for example, 12.5 against 12 passes.
				if (System.Math.Abs(weight - font.UnitsPerEm) <= 0.01 && System.Math.Abs(size - font.Size) <= 1)
				{
					// An exact style match needs no decoration, and neither does a Bold request
					// met by an Italic font or the reverse. Any other style mismatch falls through
					// to DecoratedFont.
					if (style == font.Style)
					{
						return font;
					}
					else if (style == FontStyle.Bold && font.Style == FontStyle.Italic
						|| font.Style == FontStyle.Bold && style == FontStyle.Italic)
					{
						return font;
					} 
				}

				// Starts from the requested values and replaces each with the font's own value
				// where its flag is still set. A replaced weight or size gives a ratio of 1 below,
				// and a replaced style leaves the font's style as it is.
				FontStyle styleToAlter = style;
                int stemVDelta = weight;
                float capHeightDelta = size;
                if (useFontWeight)
                {
                    stemVDelta = font.UnitsPerEm;
                }
                if (useFontSize)
                {
                    capHeightDelta = font.Size;
                }
                if (useFontStyle)
                {
                    styleToAlter = font.Style;
                }

				// The style's lowest bit moves to the second bit and the second bit moves to the
				// lowest, dropping any higher bits: 1 becomes 2, 2 becomes 1, and 3 stays 3. Each
				// ratio is requested over actual; for example, weight 700 on UnitsPerEm 400 gives
				// 1.75, and size 12 on Size 10 gives 1.2.
				return new DecoratedFont(font, (System.Drawing.FontStyle)((((int)styleToAlter & 1) << 1) | (((int)styleToAlter & 2) >> 1)), (float) stemVDelta / (float) font.UnitsPerEm, capHeightDelta / font.Size, settings);
			}
            return font;
        }
        
        /// <summary>
        /// Decides whether charCode can be drawn with the font. When checkGlyphs is set it looks in
        /// the glyph table first, then falls back to Embed for fonts that are not bold. A bold font
        /// that the glyph table does not settle is rejected.
        /// </summary>
        private bool IsCharAvailable(IFont font, int charCode, bool exactMatch, bool exactStyle, FontProvider provider, bool checkGlyphs)
        {
            // Code 0 is accepted for every font without any lookup.
            if (charCode == 0)
            {
                return true;
            }
            if (checkGlyphs && font.Glyphs.ContainsKey(charCode))
            {
                // The glyph table is consulted only for bold fonts or when exactStyle is off. A
                // non-bold font with exactStyle set goes on to Embed even when the code is listed.
                if (font.IsBold || !exactStyle)
                {
                    // A listed code whose entry is 0 counts as missing, and this rejection is
                    // final: Embed is not tried.
                    if ((int) font.Glyphs[charCode] == 0)
                    {
                        return false;
					}
					return true;
                }

            }
            // Reached when the glyph table was skipped, lacks the code, or was bypassed because of
            // exactStyle. Bold fonts always fail here.
            if (!font.IsBold && font.Embed(charCode, exactMatch, exactStyle))
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Scores every allowed font against one family. It returns a decorated font as soon as a
        /// good enough one has the character, or else records candidates for FindFont; offset
        /// lowers all scores for later families. Each slot in ranked belongs to one allowed font,
        /// in the order of provider.Fonts.Values. The first family (offset 0) appends, and later
        /// ones replace a slot only with a higher-quality candidate. That order and the
        /// RaiseFontRequested answers must therefore stay the same for the whole FindFont call.
        /// </summary>
        private IFont MatchFamily(float requestedStretch, FontStyle requestedStyle, ushort requestedWeight, FontProvider provider, FontFamily family, ArrayList ranked, ArrayList familyMatches, float offset, bool fixedPitch, ref float bestQuality, int charCode, ref bool exact, ref bool singleFamily, ref bool fallbackAdded, ArrayList Families)
        {
            float stretch = requestedStretch;
            FontStyle style = requestedStyle;
            ushort weight = requestedWeight;

            // Kind 0 is a named family matched word by word. Any other kind is scored from each
            // font's Properties entry for that kind.
            if (family.Kind == 0)
            {
                // The family name becomes a sequence of word codes. Negative codes set weight,
                // style or stretch and are left out of the key used for matching.
                FontInfo.WordKey key = new FontInfo.WordKey(family.Name);
                bool afterDemi = false;
                bool afterExtra = false;
                bool afterUltra = false;
                bool afterSemi = false;
                // Each since counter is bumped at the top of every word and reset to 0 by its
                // modifier. The word right after a modifier therefore sees 1, and any later word
                // sees more.
                int sinceDemi = 0;
                int sinceExtra = 0;
                int sinceUltra = 0;
                int sinceSemi = 0;
                int keptMask = 0;
                // bit marks the position of the current word, and keptMask collects the positions
                // of words that match no case below.
                int bit = 1;
                foreach (int word in key)
                {
                    int wordBit = bit;
                    bit = bit << 1;
                    sinceDemi++;
                    sinceSemi++;
                    sinceExtra++;
                    sinceUltra++;
                    switch (word)
                    {
                        // -15 is dropped from the key without changing any request value.
                        case -15:
                            continue;
                        // Gives 600 when the directly preceding word was -7, otherwise 700. A -7
                        // two words back no longer counts, because sinceDemi is then 2.
                        case -1:
                            if (afterDemi && (sinceDemi == 1))
                            {
                                weight = 600;
                            }
                            else
                            {
                                weight = 700;
                            }
                            this.useFontWeight = false;
                            continue;
                        case -2:
                            style = FontStyle.Italic;
                            this.useFontStyle = false;
                            continue;
                        case -3:
                            weight = 900;
                            this.useFontWeight = false;
                            continue;
                        case -4:
                            weight = 400;
                            this.useFontWeight = false;
                            continue;
                        case -5:
                            weight = 200;
                            this.useFontWeight = false;
                            continue;
                        case -6:
                            weight = 600;
                            this.useFontWeight = false;
                            continue;
                        case -7:
                            afterDemi = true;
                            sinceDemi = 0;
                            continue;
                        case -8:
                            weight = 800;
                            this.useFontWeight = false;
                            continue;
                        case -9:
                            weight = 500;
                            this.useFontWeight = false;
                            continue;
                        // Stretch below 100 depends on the directly preceding modifier, tested in
                        // the order -22, -11, -13: these give 87.5, 62.5 or 50. Without such a
                        // modifier the result is 75.
                        case -10:
                            if (afterSemi && (sinceSemi == 1))
                            {
                                stretch = 87.5f;
                            }
                            else if (afterExtra && (sinceExtra == 1))
                            {
                                stretch = 62.5f;
                            }
                            else if (afterUltra && (sinceUltra == 1))
                            {
                                stretch = 50f;
                            }
                            else
                            {
                                stretch = 75f;
                            }
                            this.useFontSize = false;
                            continue;
                        case -11:
                            afterExtra = true;
                            sinceExtra = 0;
                            continue;
                        case -12:
                            style = FontStyle.Bold;
                            this.useFontStyle = false;
                            continue;
                        case -13:
                            afterUltra = true;
                            sinceUltra = 0;
                            continue;
                        case -14:
                            // Same pattern above 100: -22, -11 or -13 directly before give 112.5,
                            // 150 or 200, and 125 otherwise.
                            if (afterSemi && (sinceSemi == 1))
                            {
                                stretch = 112.5f;
                            }
                            else if (afterExtra && (sinceExtra == 1))
                            {
                                stretch = 150f;
                            }
                            else if (afterUltra && (sinceUltra == 1))
                            {
                                stretch = 200f;
                            }
                            else
                            {
                                stretch = 125f;
                            }
                            this.useFontSize = false;
                            continue;
                        case -16:
                            stretch = 50f;
                            this.useFontSize = false;
                            continue;
                        case -17:
                            stretch = 62.5f;
                            this.useFontSize = false;
                            continue;
                        case -18:
                            stretch = 87.5f;
                            this.useFontSize = false;
                            continue;
                        case -19:
                            stretch = 112.5f;
                            this.useFontSize = false;
                            continue;
                        case -20:
                            stretch = 150f;
                            this.useFontSize = false;
                            continue;
                        case -21:
                            stretch = 200f;
                            this.useFontSize = false;
                            continue;
                        case -22:
                            afterSemi = true;
                            sinceSemi = 0;
                            continue;
                        case -23:
                            stretch = 75f;
                            this.useFontSize = false;
                            continue;
                    }
                    // Only codes that no case handles reach this line, including all non-negative
                    // ones, because every case above ends in continue.
                    keptMask |= wordBit;
                }
                key = new FontInfo.WordKey(key, keptMask);
                // capHeight is 100 times 2 to the power of the rebuilt key's part count minus 1:
                // 100 for one part, 200 for two, 400 for three. It divides the match count, so
                // with two parts a count of 150 scores 1000 * 150 / 200 = 750 before the offset is
                // subtracted.
                float capHeight = 100f * ((float) System.Math.Pow(2, key.parts.Count - 1));
                int rankIndex = 0;
                // Only fonts in this table have a match count for the key. All others are scored
                // from -offset in the loop over every font below.
                Hashtable hashtable = provider.Fonts.CountMatches(key);
                FontCandidate best = new FontCandidate();
                bool anyAllowed = false;
                foreach (DictionaryEntry entry in hashtable)
                {
                    if (provider.RaiseFontRequested(entry.Key as FontInfo))
                    {
                        anyAllowed = true;
                        FontCandidate candidate = new FontCandidate(entry.Key as FontInfo, stretch, weight, style);
                        candidate.score = (1000 * ((int)entry.Value)) / capHeight - offset;
                        // best tracks the highest quality seen so far in this family. A font whose
                        // quality reaches 990 minus offset is tried immediately.
                        if ((best.Entry == null) || (candidate.Quality > best.Quality))
                        {
                            best = candidate;
                            if (best.Quality >= (990f - offset))
                            {

								IFont metrics = best.Entry.CreateFont(fixedPitch);
                                // A score above 900 turns on both exact matching and exact style
                                // in the character check.
                                if (metrics != null && this.IsCharAvailable(metrics, charCode, best.score > 900, best.score > 900, provider, true))
                                {
                                    exact = true;
                                    PseudoFontSettings settings = best.Entry.Settings;
                                    DecorationSettings decoration = new DecorationSettings(settings.BoldThickness, settings.ItalicAngle, settings.BackslantAngle, settings.BoldShift, settings.UsePseudo);
									return this.ApplyDecoration(metrics, provider.Config, style, weight, stretch, charCode, fixedPitch, decoration, provider);
                                }
                                // On failure, only best's copy drops to -1000 so later fonts can
                                // replace it. The candidate added to familyMatches keeps its real
                                // score.
                                best.score = -1000;
                            }
                        }
                        familyMatches.Add(candidate);
                    }
                }
                // With a single requested family, every allowed candidate of that family is tried
                // from highest to lowest quality before any fallback. Trying stops at the first
                // quality of 0 or less.
                if (singleFamily)
                {
                    familyMatches.Sort();
                    for (int i = 0; i < familyMatches.Count; i++)
                    {
                        // Sort is ascending by Quality, so reading from the end tries the best
                        // first.
                        FontCandidate candidate = (FontCandidate) familyMatches[familyMatches.Count - 1 - i];
                        if (candidate.Quality <= 0)
                        {
                            break;
                        }
                        IFont font = candidate.Entry.CreateFont(fixedPitch);
                        if (font != null && this.IsCharAvailable(font, charCode, candidate.score > 900, candidate.score > 900, provider, true))
                        {
                            // Here exact means this candidate's quality is within 0.1 of best. If
                            // best was dropped to -1000, any candidate reaching this point
                            // qualifies.
                            exact = candidate.Quality > (best.Quality - 0.1);
                            PseudoFontSettings settings = candidate.Entry.Settings;
                            DecorationSettings decoration = new DecorationSettings(settings.BoldThickness, settings.ItalicAngle, settings.BackslantAngle, settings.BoldShift, settings.UsePseudo);
							return this.ApplyDecoration(font, provider.Config, 
								style, weight, stretch, charCode, fixedPitch, decoration, provider);
                        }
                    }
                    // Emptied so the next family starts with a fresh list.
                    familyMatches.Clear();
                }

                if (best.Entry != null)
                    bestQuality = System.Math.Max(bestQuality, best.Quality);

                // The fallback is added at most once per FindFont call, and only for a
                // single-family request. It records a warning, turns single-family mode off and
                // appends the configured default family. FindFont's loop then visits that family
                // with the default stretch, style and weight.
                if (!fallbackAdded)
                {
                    if (singleFamily)
                    {
                        if (!anyAllowed)
                        {
                            // anyAllowed separates a family with no permitted match at all from
                            // one whose matches lacked the character.
                            provider.Resolver.Warnings.Add(new Warning("Can not find font with given family ", "", family.Name));
                        }
                        else
                        {
                            provider.Resolver.Warnings.Add(new Warning("Can not find font with given family " + family.Name + " for given charcode", "", charCode));
                        }
                        singleFamily = false;
                        fallbackAdded = true;
                        FontConfig defaultConfig = provider.Config.GetChild("font") as FontConfig;
                        FontFamily defaultFamily = defaultConfig.FontFamily;
                        Families.Add(defaultFamily);
                    }
                }

                // Every allowed font gets a candidate scored from its match count, or from -offset
                // when it had none. Priority is then added before the candidate is ranked.
                foreach (FontInfo info in provider.Fonts.Values)
                {
                    if (!provider.RaiseFontRequested(info))
                    {
                        continue;
                    }
                    FontCandidate candidate = new FontCandidate(info, stretch, weight, style);
                    object matchCount = hashtable[info];
                    if (matchCount != null)
                    {
                        candidate.score = (1000 * ((int)matchCount)) / capHeight - offset;
                    }
                    else
                    {
                        candidate.score = -offset;
                    }
                    if ((singleFamily && (candidate.Quality > -0.1)))
                    {
                        IFont font = candidate.Entry.CreateFont(fixedPitch);
                        if (font != null && this.IsCharAvailable(font, charCode, candidate.score > 900, candidate.score > 900, provider, true))
                        {
                            exact = best.Entry == null;
                            PseudoFontSettings ptfConfiguration = candidate.Entry.Settings;
                            DecorationSettings decoration = new DecorationSettings(ptfConfiguration.BoldThickness, ptfConfiguration.ItalicAngle, ptfConfiguration.BackslantAngle, ptfConfiguration.BoldShift, ptfConfiguration.UsePseudo);
							return this.ApplyDecoration(font, provider.Config, style, weight, stretch, charCode, fixedPitch, decoration, provider);
                        }
                    }
                    // Priority is added only after the check above, so it affects FindFont's
                    // ranking but not that check.
                    candidate.score = candidate.score + info.Priority;
                    // The first family fills ranked. Later families depend on rankIndex reaching
                    // the same font at the same slot.
                    if (offset == 0f)
                    {
                        ranked.Add(candidate);
                    }
                    else
                    {
                        // Keeps, for each font, the better of its candidates across families.
                        // Later families start lower by their larger offset.
                        FontCandidate previous = (FontCandidate) ranked[rankIndex];
                        if (candidate.Quality > previous.Quality)
                        {
                            ranked[rankIndex] = candidate;
                        }
                    }
                    rankIndex++;
                }
            }
            else
            {
                int rankIndex = 0;
                foreach (FontInfo info in provider.Fonts.Values)
                {
                    if (!provider.RaiseFontRequested(info))
                    {
                        continue;
                    }
                    FontCandidate candidate;
                    // For kind 3, an italic or bold font is scored as if its own style had been
                    // requested, so it gets no style penalty.
                    if ((family.Kind == 3) && (info.Style == FontStyle.Italic || info.Style == FontStyle.Bold))
                    {
                        candidate = new FontCandidate(info, stretch, weight, info.Style);
                    }
                    else
                    {
                        candidate = new FontCandidate(info, stretch, weight, style);
                    }
                    // Properties[kind] is scaled by 10, so an entry of 100 gives 1000 at offset 0
                    // and 950 for the second family.
                    candidate.score = (10 * ((int)info.Properties[family.Kind])) - offset;
                    // Unlike the named-family branch, this threshold ignores offset, and the
                    // character check uses neither exact matching nor exact style.
                    if ((candidate.Quality >= 990f))
                    {
                        IFont font = info.CreateFont(fixedPitch);
                        if (font != null && this.IsCharAvailable(font, charCode, false, false, provider, true))
                        {
                            exact = true;

                            PseudoFontSettings ptfConfiguration = info.Settings;
                            DecorationSettings decoration = new DecorationSettings(ptfConfiguration.BoldThickness, ptfConfiguration.ItalicAngle, ptfConfiguration.BackslantAngle, ptfConfiguration.BoldShift, ptfConfiguration.UsePseudo);
                            return this.ApplyDecoration(font, provider.Config, style, weight, stretch, charCode, fixedPitch, decoration, provider);
                        }
                    }
                    // Same slot rule as the named-family branch.
                    if (offset == 0f)
                    {
                        ranked.Add(candidate);
                    }
                    else
                    {
                        FontCandidate previous = (FontCandidate) ranked[rankIndex];
                        if (candidate.Quality > previous.Quality)
                        {
                            ranked[rankIndex] = candidate;
                        }
                    }
                    rankIndex++;
                }
            }
            // null tells FindFont to move on to the next family.
            return null;
        }
        
        /// <summary>
        /// Returns a font able to show charCode, or null. It tries the requested families in order,
        /// then every ranked font by quality. exact is set by whichever path finds the font and is
        /// false when null is returned.
        /// </summary>
        public IFont FindFont(IFontQuery query, int charCode, bool fixedPitch, FontProvider provider, ref bool exact)
        {
            // Reset on every call because MatchFamily clears these flags for family names that
            // state a weight, style or stretch.
            this.useFontWeight = query.HasOutlines;
            this.useFontStyle = query.IsSymbolic;
            this.useFontSize = query.HasBitmaps;
            // Fonts are loaded on every call, but the sort happens only on this instance's first
            // call.
            provider.Fonts.Load(provider.Config);
            if (this.needsSort)
            {
                provider.Fonts.Sort();
                this.needsSort = false;
            }
            ArrayList ranked = new ArrayList();
            ArrayList familyMatches = new ArrayList();
            int count = query.Families.Length;
            // singleFamily enables the per-family retry and the default-family fallback in
            // MatchFamily. MatchFamily turns it off once the fallback is added.
            bool singleFamily = query.Families.Length == 1;
            // offset grows by 50 per family, so a font reached through a later family ranks below
            // the same match reached through an earlier one.
            float offset = 0;
            float bestQuality = float.NegativeInfinity;
            IFont result = null;
            // A copy of the requested families, so MatchFamily can append the default family
            // without touching the query. The loop below re-reads Count on each pass and so visits
            // the appended family too.
            ArrayList families = new ArrayList();
            for (int i = 0; i < count; i++)
            {
                families.Add(query.Families[i]);
            }

            bool fallbackAdded = false;
            // The default stretch, style and weight are used only for the entry past the requested
            // families.
            FontConfig defaultConfig = provider.Config.GetChild("font") as FontConfig;
            float defaultStretch = defaultConfig.Stretch;
            FontStyle defaultStyle = defaultConfig.FontStyle;
            ushort defaultWeight = defaultConfig.Weight;

            for (int i = 0; i < families.Count; i++)
            {
                // Index count can only be the appended default family. Requested families use the
                // query's own values.
                if (i != count)
                {
                    result = MatchFamily(query.Size2, query.Style, query.UnitsPerEm, provider, (FontFamily)families[i], ranked, familyMatches, offset, fixedPitch, ref bestQuality, charCode, ref exact, ref singleFamily, ref fallbackAdded, families);
                }
                else
                {
                    result = MatchFamily(defaultStretch, defaultStyle, defaultWeight, provider, (FontFamily)families[i], ranked, familyMatches, offset, fixedPitch, ref bestQuality, charCode, ref exact, ref singleFamily, ref fallbackAdded, families);
                }

                if (result != null)
                {
                    return result;
                }
                offset += 50;
            }

            // Sorted ascending, so both loops below read from the end to try the highest quality
            // first.
            ranked.Sort();
            // exact stays true only while every candidate tried so far scored at least 900 and no
            // more than 11 have been tried. Once false, it stays false.
            exact = true;
            for (int i = 0; i < ranked.Count; i++)
            {
                FontCandidate candidate = (FontCandidate) ranked[ranked.Count - 1 - i];
                if (candidate.score < 900 || i > 10) exact = false;
                IFont fManager = candidate.Entry.CreateFont(fixedPitch);
                if (fManager != null && this.IsCharAvailable(fManager, charCode, candidate.score > 900, candidate.score > 900, provider, true))
                {
                    PseudoFontSettings ptfConfiguration = candidate.Entry.Settings;
                    DecorationSettings decoration = new DecorationSettings(ptfConfiguration.BoldThickness, ptfConfiguration.ItalicAngle, ptfConfiguration.BackslantAngle, ptfConfiguration.BoldShift, ptfConfiguration.UsePseudo);
                    // Decoration uses the style, weight and size stored in the candidate, which
                    // come from the family that produced it.
                    return this.ApplyDecoration(fManager, provider.Config, candidate.Style, candidate.Weight, candidate.Size, charCode, fixedPitch, decoration, provider);
                }
            }
            // The second pass skips the glyph table and asks Embed for exact matching and style,
            // so only non-bold fonts can succeed. Its result is never reported as exact.
            exact = false;
            for (int i = 0; i < ranked.Count; i++)
            {
                FontCandidate candidate = (FontCandidate) ranked[ranked.Count - 1 - i];
                IFont fManager = candidate.Entry.CreateFont(fixedPitch);
                if (fManager != null && this.IsCharAvailable(fManager, charCode, true, true, provider, false))
                {
                    PseudoFontSettings ptfConfiguration = candidate.Entry.Settings;
                    DecorationSettings decoration = new DecorationSettings(ptfConfiguration.BoldThickness, ptfConfiguration.ItalicAngle, ptfConfiguration.BackslantAngle, ptfConfiguration.BoldShift, ptfConfiguration.UsePseudo);
                    return this.ApplyDecoration(fManager, provider.Config, candidate.Style, candidate.Weight, candidate.Size, charCode, fixedPitch, decoration, provider);
                }
            }

            // null when no allowed font passes either check, including when no font was allowed at
            // all.
            return null;
        }

        /// <summary>
        /// One font scored against one request. score comes from the caller, penalty is built in
        /// the constructor from weight, style and stretch differences, and Quality is score minus
        /// penalty. Lists sort and compare candidates by Quality, while equality and hashing depend
        /// on Entry alone.
        /// </summary>
        private struct FontCandidate : System.IComparable
        {
            public FontInfo Entry;
            public FontStyle Style;
            public ushort Weight;
            public float Size;
            public float penalty;
            public float score;

            /// <summary>
            /// size is the requested stretch value, which is compared below with the font's Rank.
            /// </summary>
            public FontCandidate(FontInfo fontInfo, float size, ushort weight, FontStyle requestedStyle)
            {
                this.Entry = fontInfo;
                this.penalty = 0;
                this.score = 0;
                this.Weight = weight;
                this.Style = requestedStyle;
                this.Size = size;
        
                // Each unit of weight distance costs its setting divided by 800, with separate
                // settings for fonts lighter or bolder than requested. For example, requesting 700
                // from a 400 font with PenaltyWeightLighter 80 adds 300 * 80 / 800 = 30.
                if (fontInfo.Weight != weight)
                {
                    if (fontInfo.Weight < weight)
                    {
                        this.penalty += (weight - fontInfo.Weight) * fontInfo.Settings.PenaltyWeightLighter / 800;
                    }
                    else
                    {
                        this.penalty += (fontInfo.Weight - weight) * fontInfo.Settings.PenaltyWeightBolder / 800;
                    }
                }

                // A normal font asked for any other style pays PenaltyStyleNormal. An italic or
                // bold font asked for normal pays half of PenaltyStyleOther and pays all of it for
                // BoldItalic, while italic for bold or the reverse costs nothing. A BoldItalic
                // font pays the full amount for a single style and half for normal.
                FontStyle style = fontInfo.Style;
                switch (style)
                {
                    case FontStyle.Normal:
                        switch (requestedStyle)
                        {
                            case FontStyle.Italic:
                            case FontStyle.Bold:
                            case FontStyle.BoldItalic:
                                this.penalty += fontInfo.Settings.PenaltyStyleNormal;
                                break;
                        }
                        break;

                    case FontStyle.Italic:
                    case FontStyle.Bold:
                        switch (requestedStyle)
                        {
                            case FontStyle.Normal:
                                this.penalty += (fontInfo.Settings.PenaltyStyleOther * 0.5f);
                                break;

                            case FontStyle.BoldItalic:
                                this.penalty += fontInfo.Settings.PenaltyStyleOther;
                                break;
                        }
                        break;


                    case FontStyle.BoldItalic:
                        switch (requestedStyle)
                        {
                            case FontStyle.Italic:
                            case FontStyle.Bold:
                                this.penalty += fontInfo.Settings.PenaltyStyleOther;
                                break;

                            case FontStyle.Normal:
                                this.penalty += (fontInfo.Settings.PenaltyStyleOther * 0.5f);
                                break;
                        }
                        break;
                }

                // ratio is 0 when Rank equals size and grows toward 1 as they diverge: Rank 100
                // against 125 gives 1 - 0.8 = 0.2. With a positive Rank and size 0, the ratio is
                // 1. A Rank of exactly 100 uses the normal stretch penalty, and any other Rank
                // uses the other one.
                float ratio = 1f - Math.Min((float)fontInfo.Rank / size, (float)size / fontInfo.Rank);
                if (fontInfo.Rank == 100)
                {
                    this.penalty += ratio * fontInfo.Settings.PenaltyStretchNormal;
                }
                else
                {
                    this.penalty += ratio * fontInfo.Settings.PenaltyStretchOther;
                }
            }

            public float Quality
            {
                get
                {
                    return (this.score - this.penalty);
                }
            }

            /// <summary>
            /// Orders ascending by Quality. other must be a FontCandidate, or the cast throws.
            /// </summary>
            public int CompareTo(object other)
            {
                float quality = this.Quality;
                return quality.CompareTo(((FontCandidate)other).Quality);
            }

            /// <summary>
            /// Two candidates for the same font are equal whatever their scores.
            /// </summary>
            public override int GetHashCode()
            {
                return this.Entry.GetHashCode();
            }

            public override bool Equals(object other)
            {
                return this.Entry.Equals(((FontCandidate) other).Entry);
            }
        }
    }
}
