/*
 * Picks a font for a descriptor and a code point by trying the descriptor's families in order.
 * Each family's candidates from the ITableSource are scored, and the first candidate that passes
 * IsAcceptable is returned. While families are scanned, one best-scoring candidate per source face
 * is collected. If no family yields a font, that collection is sorted and the first acceptable
 * entry is used. Resolved faces are kept in a cache keyed by face. Each result is derived from
 * that cache entry under a lock on the resolver.
 */
using System;
using System.Collections.Generic;

namespace Dalronia.Fonts.Matching
{
    internal class FontResolver
    {
        private readonly ITableSource source;
        internal readonly Dalronia.Publisher.Configuration.PublisherSettings Settings;
        private readonly FontMatchingOptions matchingOptions;

        private readonly Dictionary<TrueTypeFontLoader, Font> cache = new Dictionary<TrueTypeFontLoader, Font>();
        /// <summary>
        /// A null filter lets every font through IsAcceptable. The default filter passes only
        /// fixed-pitch fonts.
        /// </summary>
        public FontFilter Filter = DefaultFilter;

        public FontResolver(Dalronia.Publisher.Configuration.PublisherSettings settings, ITableSource fontSource)
        {
            this.source = fontSource;
            this.Settings = settings;
            this.matchingOptions = settings.FontMatching;
        }

        /// <summary>
        /// A font is rejected if it is null or the filter refuses it. Otherwise the glyph test
        /// decides, unless skipGlyphCheck is set.
        /// </summary>
        private bool IsAcceptable(Font font, bool skipGlyphCheck, int codePoint)
        {
            if (font == null)
                return false;

            if (this.Filter != null && !this.Filter(font))
                return false;

            if (skipGlyphCheck)
                return true;

            return font.HasGlyph(codePoint);
        }

        public ICollection<Font> CachedFonts
        {
            // This returns the dictionary's live value collection, which holds the cached base
            // fonts rather than the derived ones.
            get { return cache.Values; }
        }

        /// <summary>
        /// The cache holds one base font per face: an Original font is stored itself, and any other
        /// kind is cloned first. A new derived font for the requested weight, style and stretch is
        /// made on every call.
        /// </summary>
        private Font GetOrCreateFont(int weight, FontStyle style, double stretch, FontCandidate candidate)
        {
            Font cached;
            Font derived;

            lock (this)
            {
                if (!cache.TryGetValue(candidate.Face, out cached))
                {
                    cached = candidate.Font.Kind == FontKind.Original ? candidate.Font : candidate.Font.Clone();
                    cache.Add(candidate.Face, cached);
                }

                derived = cached.DeriveFont(weight, style, stretch, this.Settings);
            }

            return derived;
        }

        /// <summary>
        /// This scores the faces for one family of the descriptor and returns a font as soon as one
        /// clears the threshold. Otherwise it merges its scores into the shared candidates list and
        /// returns null with a score of 0.
        /// </summary>
        private Font FindInFamily(FontDescriptor descriptor, int familyIndex, int codePoint, List<FontCandidate> candidates, ref double bestScore, out double score)
        {
            // Later families are penalised 50 points per position, so the third family (index 2)
            // loses 100.
            int familyPenalty = familyIndex * 50;
            FontFamily family = descriptor.Families[familyIndex];
            int weight = descriptor.Weight;
            FontStyle style = descriptor.Style;
            double stretch = descriptor.Stretch;

            bool singleFamily = descriptor.Families.Count == 1;

            if (!family.IsGeneric)
            {
                FontNameParser nameParser = new FontNameParser(family.Name);
                // Style words in the family name may change the weight, style and stretch used for
                // this family.
                FontNameParser.ApplyStyle(nameParser, ref weight, ref style, ref stretch);

                // This normalising divisor doubles with each parsed name part. Three parts give
                // 400, so a match score of 400 maps to 1000 below.
                double maxRawScore = (double)100 * System.Math.Pow(2, nameParser.Count - 1);
                int index = 0;

                List<FontCandidate> matches = source.FindCandidates(nameParser);
                FontCandidate best = null;
                List<FontCandidate> ranked = new List<FontCandidate>();

                Dictionary<TrueTypeFontLoader, double> rawScores = new Dictionary<TrueTypeFontLoader, double>();

                foreach (FontCandidate match in matches)
                {
                    // Raw scores are stored for every match, even one without a font, so that the
                    // scan over all faces can reuse them.
                    rawScores[match.Face] = match.RawScore;

                    if (match.Font != null)
                    {
                        FontCandidate candidate = new FontCandidate((1000 * match.Score) / maxRawScore - familyPenalty, match.Face, this.matchingOptions,
                            weight, style, stretch, family.Name.ToLower() == match.Font.FontFamily.ToLower());

                        ranked.Add(candidate);

                        if (best == null || candidate.Score > best.Score)
                        {
                            best = candidate;

                            // A near-perfect match is returned at once if acceptable. Otherwise it
                            // is demoted and the scan continues.
                            if (best.Score >= 990 - familyPenalty)
                            {
                                if (this.IsAcceptable(best.Font, descriptor.SkipGlyphCheck, codePoint))
                                {
                                    score = candidate.Score;
                                    return this.GetOrCreateFont(weight, style, stretch, best);
                                }
                                else
                                    best.Demote();
                            }
                        }
                    }
                }


                // With only one family there is no later family to fall back on. The ranked name
                // matches are therefore sorted and tried here, stopping at the first non-positive
                // score.
                if (singleFamily)
                {
                    ranked.Sort();

                    foreach (FontCandidate match in ranked)
                    {
                        if (match.Score <= 0)
                            break;

                        if (this.IsAcceptable(match.Font, descriptor.SkipGlyphCheck, codePoint))
                        {
                            score = match.Score;
                            return this.GetOrCreateFont(weight, style, stretch, match);
                        }
                    }

                    ranked.Clear();
                }

                if (best != null)
                    bestScore = System.Math.Max(bestScore, best.Score);


                // Every face in the source gets a candidate. Faces that did not match the name
                // keep a raw score of 0 before the penalty.
                foreach (TrueTypeFontLoader face in source.Fonts)
                {
                    double rawScore;

                    if (rawScores.TryGetValue(face, out rawScore))
                        rawScore = (1000 * rawScore) / maxRawScore;

                    rawScore = rawScore - familyPenalty;

                    FontCandidate candidate = new FontCandidate(rawScore, face, this.matchingOptions, weight, style, stretch, true);
                    // For a single family, any face scoring above -0.1 is returned if it passes
                    // the filter and has the glyph.
                    if (singleFamily && candidate.Score > -0.1)
                    {
                        if (this.IsAcceptable(candidate.Font, false, codePoint))
                        {
                            score = candidate.Score;
                            return this.GetOrCreateFont(weight, style, stretch, candidate);
                        }
                    }

                    // The first family appends one candidate per face. Later families overwrite
                    // the entry at the same index only if they score higher. This relies on
                    // source.Fonts listing the same faces in the same order on every call.
                    if (familyPenalty == 0)
                        candidates.Add(candidate);
                    else
                    {
                        FontCandidate previous = candidates[index];
                        if (candidate.Score > previous.Score)
                            candidates[index] = candidate;
                    }

                    index++;
                }
            }
            else
            {
                int index = 0;
                foreach (TrueTypeFontLoader face in source.Fonts)
                {
                    // Generic families are scored from the face's rating for that generic kind
                    // times 10. A rating of 99 with no penalty gives 990, which triggers the early
                    // return below.
                    double genericScore = (10 * face.Generic[family.Generic]) - familyPenalty;

                    FontCandidate candidate;

                    // For cursive, an italic or oblique face keeps its own style instead of the
                    // requested one.
                    if (family.Generic == GenericFamilyKind.Cursive && (face.Style == FontStyle.Italic || face.Style == FontStyle.Oblique))
                        candidate = new FontCandidate(genericScore, face, this.matchingOptions,
                        weight, face.Style, stretch, true);
                    else
                        candidate = new FontCandidate(genericScore, face, this.matchingOptions,
                            weight, style, stretch, true);

                    if (candidate.Score >= 990)
                    {
                        if (this.IsAcceptable(candidate.Font, false, codePoint))
                        {
                            score = candidate.Score;
                            return this.GetOrCreateFont(weight, style, stretch, candidate);
                        }
                    }

                    if (familyPenalty == 0)
                        candidates.Add(candidate);
                    else
                    {
                        FontCandidate previous = candidates[index];
                        if (candidate.Score > previous.Score)
                            candidates[index] = candidate;
                    }

                    index++;
                }
            }

            // Reaching here means no face cleared a threshold for this family.
            score = 0;
            return null;
        }

        private static bool DefaultFilter(Font font)
        {
            return font.IsFixedPitch;
        }

        public static bool AcceptAll(Font font)
        {
            return true;
        }

        public static bool IsOriginalOrEmbedded(Font font)
        {
            // This accepts fonts of kind Original and also any fixed-pitch font.
            return font.Kind == FontKind.Original || font.IsFixedPitch;
        }

        public static bool IsOriginal(Font font)
        {
            return font.Kind == FontKind.Original;
        }

        /// <summary>
        /// Families are tried in order, and the first one to return a font wins. After that, the
        /// merged per-face candidates are sorted and the first acceptable one is used.
        /// </summary>
        public Font FindFont(FontDescriptor descriptor, int codePoint, out double score)
        {
            List<FontCandidate> candidates = new List<FontCandidate>();

            double bestScore = double.NegativeInfinity;
            for (int i = 0; i < descriptor.Families.Count; i++)
            {
                Font font = FindInFamily(descriptor, i, codePoint, candidates, ref bestScore, out score);
                if (font != null)
                    return font;
            }

            candidates.Sort();

            for (int i = 0; i < candidates.Count; i++)
            {
                FontCandidate candidate = candidates[i];

                if (IsAcceptable(candidate.Font, false, codePoint))
                {
                    score = candidate.Score;
                    // This fallback derives the font from the descriptor's own weight, style and
                    // stretch, not the values adjusted from a family name.
                    return GetOrCreateFont(descriptor.Weight, descriptor.Style, descriptor.Stretch, candidate);
                }
            }

            // When no candidate passes the filter and glyph check, the result is null with a score
            // of 0.
            score = 0;
            return null;
        }
    }
}
