/*
 * Picks a concrete font for a descriptor and a code point by scoring cached faces with
 * FontCandidate. FindFont tries the descriptor's families in order, scoring each 50 lower than the
 * one before. FindInFamily returns at once when a candidate ranks high enough and passes
 * IsAcceptable; otherwise it merges one candidate per cached face into a shared fallback list.
 * When no family returns a font, the fallbacks are sorted by rank and the first acceptable one is
 * used. GetResolvedFont caches one base Font per face and derives the requested variant from it.
 */
using System;
using System.Collections.Generic;

using Dalronia.Publisher.Configuration;

namespace Dalronia.Fonts.Cache
{
    using FontTableTag = Dalronia.Fonts.FontTableTag;
    using StyleKey = Dalronia.Fonts.StyleKey;

	internal class FontResolver
    {
        private readonly FontCache cache;
        internal readonly PublisherFontSettings settings;
        private readonly FontScoreWeights weights;
        
        private readonly Dictionary<FontFace, Font> resolvedFonts =
            new Dictionary<FontFace, Font>();

        /// <summary>
        /// An extra test every chosen font must pass. The default accepts only fonts whose
        /// Selection allows embedding; setting it to null leaves only the glyph test.
        /// </summary>
        public FontFilter filter = new FontFilter(DefaultFilter);

        public FontResolver(PublisherFontSettings settings, FontCache fontCache)
        {
            cache=fontCache;
            this.settings = settings;
            weights = settings.ScoringWeights;
        }

        /// <summary>
        /// Returns false for a null font. acceptAnyGlyph skips HasGlyph, and FindInFamily sets it
        /// for symbolic descriptors.
        /// </summary>
        private bool IsAcceptable(Font font, bool acceptAnyGlyph, int codePoint)
        {
            if (font == null)
            {
                return false;
            }

            if (this.filter != null &&
                !this.filter(font))
            {
                return false;
            }

            return ((acceptAnyGlyph) || (font.HasGlyph(codePoint)));
        }

        public ICollection<Font> ResolvedFonts
        {
            get { return resolvedFonts.Values; }
        }

        /// <summary>
        /// Locks on this so that concurrent lookups share one cached Font per face. An OpenType
        /// font is stored as is, and any other kind is cloned once. Each call then derives, from
        /// the stored font, a font with the requested weight, style and stretch and with normal
        /// width and quality.
        /// </summary>
        private Font GetResolvedFont(int weight, FontStyle style,
            double stretch, FontCandidate candidate)
        {
            
            lock (this)
            {
                Font font;
                if (!resolvedFonts.TryGetValue(candidate.Record, out font))
                {
                    if (candidate.Font.Kind2 == FontTableTag.OpenType)
                    {
                        font = candidate.Font;
                    }
                    else
                    {
                        font = candidate.Font.Clone();
                    }
                    resolvedFonts.Add(candidate.Record, font);
                }
                return font.Derive(new FontSpec(new FontStack(font.FontFamily), weight, style, stretch, FontWidth.Normal, FontQuality.Normal, false), new FontSettings());
            }
        }

        /// <summary>
        /// rank receives the returned candidate's rank, or 0 when nothing is returned. bestRank is
        /// raised to the best named-family candidate's rank. fallbacks is filled by the first
        /// family and updated by later ones.
        /// </summary>
        private Font FindInFamily(FontDescriptor descriptor, int familyIndex,
            int codePoint, List<FontCandidate> fallbacks, ref double bestRank, out double rank)
        {
            // Scores drop by 50 for each preceding family. In the merged fallback list, an earlier
            // family's candidate therefore beats an equal one from a later family.
            int dr = familyIndex * 50;
            FontFamily lowerCasedFamily = descriptor.Families[familyIndex];
            int weight = descriptor.Weight;
            FontStyle style = descriptor.Style;
            // The descriptor's Size is used as the requested stretch.
            double stretch = descriptor.Size;
            bool isSingleFamily = descriptor.Families.Count == 1;
            if (lowerCasedFamily.IsGeneric)
            {
                int index = 0;

                // Each face starts from its Generic entry for this family times 10, so an entry of
                // 100 gives 1000 before penalties and the family offset.
                foreach (FontFace face in cache.AllFaces)
                {
                    if (settings.UsePostScriptFonts ||
                        ((face.Font.Kind2 != FontTableTag.Type1) &&
                        (face.Font.Kind2 != FontTableTag.Type3) &&
                        (face.Font.Kind2 != FontTableTag.OpenType)))
                    {
                        FontCandidate candidate;
                        double score = 10 * face.Generic[lowerCasedFamily.Generic] - dr;
                        // For cursive, an italic or oblique face is scored against its own style,
                        // so it takes no style penalty.
                        if ((GenericFamily)lowerCasedFamily.Generic == GenericFamily.Cursive &&
                            (face.Style == FontStyle.Italic || face.Style == FontStyle.Oblique))
                        {

                            candidate = new FontCandidate(score, face,
                                weights, weight, face.Style, stretch,
                                true);
                        }
                        else
                        {
                            candidate = new FontCandidate(score, face,
                                weights, weight, style, stretch,
                                true);
                        }

                        // A rank of 990 or more, with the glyph present, ends the search at once.
                        if (candidate.Rank >= 990 &&
                            IsAcceptable(candidate.Font, false, codePoint))
                        {
                            rank = candidate.Rank;
                            return GetResolvedFont(weight, style, stretch, candidate);
                        }

                        // The first family appends one candidate per face; later families replace
                        // the entry at the same index only when they rank strictly higher. This
                        // relies on AllFaces and the kind filter giving the same faces in the same
                        // order on every pass, so that index i always names the same face.
                        if (dr == 0)
                        {
                            fallbacks.Add(candidate);
                        }
                        else
                        {
                            FontCandidate existing = fallbacks[index];
                            if (candidate.Rank > existing.Rank)
                            {
                                fallbacks[index] = candidate;
                            }
                        }
                        index++;
                    }
                }
            }
            else
            {
                // ExtractStyle may change weight, style and stretch through its ref parameters.
                // The changed values are used for all scoring in this branch.
                StyleKey key = new StyleKey(lowerCasedFamily.FamilyName);
                StyleKey.ExtractStyle(key, ref weight,
                    ref style, ref stretch);

                // Cache ranks are scaled by the key's Count: Count 1 gives 100 and Count 2 gives
                // 200. An entry ranked 100 therefore scores 1000 * 100 / 100 = 1000 for a one-part
                // key and 500 for a two-part key, before the family offset.
                double f = 100 * (float)Math.Pow(2, key.Count - 1);
                int index = 0;

                List<FontCandidate> entries = cache.GetEntries(key);
                FontCandidate best = null;
                List<FontCandidate> candidates = new List<FontCandidate>();
                // Keeps each entry's base score so that the later pass over all faces can reuse it
                // for faces that matched the key.
                Dictionary<FontFace, double> baseScores = new Dictionary<FontFace, double>();
                foreach (FontCandidate entry in entries)
                {
                    baseScores[entry.Record] = entry.BaseScore;
                    
                    Font font = entry.Font;
                    if (font != null)
                    {
                        if (settings.UsePostScriptFonts ||
                            (((font.Kind2 != FontTableTag.Type1) &&
                            (font.Kind2 != FontTableTag.Type3)) &&
                            (font.Kind2 != FontTableTag.OpenType)))
                        {
                            // Both family names are lowercased before comparing, so the 25-point
                            // mismatch cut applies only when the names differ in more than case.
                            FontCandidate candidate = new FontCandidate(1000 * entry.Rank
                                / f - dr,
                                entry.Record,
                                weights, weight, style, stretch,
                                lowerCasedFamily.FamilyName.ToLower() ==
                                font.FontFamily.ToLower());

                            if (best == null ||
                                candidate.Rank > best.Rank)
                            {
                                best = candidate;
                                // The threshold moves with dr, so it is the same test for every
                                // family. If the new best is not acceptable, it loses 10. The same
                                // object is added to candidates, so the lower rank also applies in
                                // the sort below.
                                if (best.Rank >= 988 - dr)
                                {
                                    if (IsAcceptable(best.Font,
                                        descriptor.IsSymbolic, codePoint))
                                    {
                                        rank = candidate.Rank;
                                        return GetResolvedFont(weight, style,
                                            stretch, best);
                                    }
                                    else
                                    {
                                        best.PenalizeScore();
                                    }
                                }
                            }
                            candidates.Add(candidate);
                        }
                    }
                }
                // With a single family, the candidates are tried from best to worst. The first
                // acceptable one with a positive rank wins.
                if (isSingleFamily)
                {
                    candidates.Sort();
                    foreach (FontCandidate candidate in candidates)
                    {
                        if (candidate.Rank <= 0)
                        {
                            break;
                        }
                        if (IsAcceptable(candidate.Font, descriptor.IsSymbolic, codePoint))
                        {
                            rank = candidate.Rank;
                            return GetResolvedFont(weight, style, stretch, candidate);
                        }
                    }
                    candidates.Clear();
                }

                if (best != null)
                {
                    bestRank = Math.Max(bestRank, best.Rank);
                }

                // Faces that matched the key keep their scaled base score. Other faces start from
                // 0, because TryGetValue leaves score at 0 on a miss.
                foreach (FontFace face in cache.AllFaces)
                {
                    if (settings.UsePostScriptFonts ||
                        (((face.Font.Kind2 != FontTableTag.Type1) &&
                        (face.Font.Kind2 != FontTableTag.Cff)) &&
                        (face.Font.Kind2 != FontTableTag.OpenType)))
                    {
                        double score;
                        if (baseScores.TryGetValue(face, out score))
                        {
                            score = 1000 * score / f;
                        }

                        score -= dr;
                        FontCandidate candidate = new FontCandidate(score,
                                face,
                                weights, weight, style, stretch, true);

                        // With a single family, the first face in cache order whose rank exceeds
                        // -0.1 and which has the glyph is returned, before later faces are scored.
                        if (isSingleFamily &&
                            candidate.Rank > -0.1 &&
                            IsAcceptable(candidate.Font, false,
                                codePoint))
                        {
                            rank = candidate.Rank;
                            return GetResolvedFont(weight, style,
                                stretch, candidate);
                        }

                        if (dr == 0)
                        {
                            fallbacks.Add(candidate);
                        }
                        else
                        {
                            FontCandidate existing = fallbacks[index];
                            if (candidate.Rank > existing.Rank)
                            {
                                fallbacks[index] = candidate;
                            }
                        }
                        index++;
                    }
                }
            }
            rank = 0;
            return null;
        }

        /// <summary>
        /// Used as the initial filter: a font passes when its Selection allows embedding.
        /// </summary>
        private static bool DefaultFilter(Font font)
        {
            return font.Selection.EmbeddingAllowed;
        }

        /// <summary>
        /// Accepts every font. It can be assigned to filter in place of the default.
        /// </summary>
        public static bool AcceptAnyFont(Font font)
        {
            return true;
        }

        public static bool AcceptAllFonts(Font font)
        {
            return true;
        }

        /// <summary>
        /// Only Type1 and TrueType fonts whose Selection allows embedding pass; every other kind is
        /// rejected.
        /// </summary>
        public static bool IsUsableOutlineFont(Font font)
        {
            switch (font.Kind2)
            {
                case FontTableTag.Type1:
                case FontTableTag.TrueType:
                    return font.Selection.EmbeddingAllowed;
                default:
                    return false;
            }
        }

        /// <summary>
        /// OpenType fonts pass whatever their embedding flag; other kinds need embedding allowed.
        /// </summary>
        public static bool IsPreferredFont(Font font)
        {
            return (font.Kind2 == FontTableTag.OpenType) || font.Selection.EmbeddingAllowed;
        }

        public static bool IsPreferredOrUsable(Font font)
        {
            return (font.Kind2 == FontTableTag.OpenType) || font.Selection.EmbeddingAllowed;
        }

        public static bool IsOpenTypeFont(Font font)
        {
            return font.Kind2 == FontTableTag.OpenType;
        }

        /// <summary>
        /// Returns null with rank 0 when neither a family nor a fallback yields an acceptable font.
        /// </summary>
        public Font FindFont(FontDescriptor descriptor, int codePoint,
            out double rank)
        {
            double bestRank = double.NegativeInfinity;
            List<FontCandidate> fallbacks = new List<FontCandidate>();

            for (int familyIndex = 0;
                familyIndex < descriptor.Families.Count; ++familyIndex)
            {
                Font result = FindInFamily(descriptor, familyIndex,
                    codePoint, fallbacks, ref bestRank, out rank);
                if (result != null)
                {
                    return result;
                }
            }
            // CompareTo sorts the highest rank first. Fallbacks are resolved with the descriptor's
            // own weight, style and Size, not with values ExtractStyle may have changed.
            fallbacks.Sort();
            for (int index = 0; index < fallbacks.Count; ++index)
            {
                FontCandidate candidate = fallbacks[index];
                if (IsAcceptable(candidate.Font, false, codePoint))
                {
                    rank = candidate.Rank;
                    return GetResolvedFont(descriptor.Weight, descriptor.Style,
                        descriptor.Size, candidate);
                }
            }
            rank = 0;
            return null;
        }
    }
}
