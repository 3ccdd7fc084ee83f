/*
 * Picks a font for one code point of a text request by walking the request's families in order and
 * scoring the available faces against each. ChooseFont calls ChooseFromFamily once per family. A
 * family returns a font at once when a candidate clears its threshold and passes Accepts;
 * otherwise it adds to or raises a shared fallback list holding one entry per face. If no family
 * returns early, the fallbacks are sorted and the first accepted one is used. Every returned font
 * goes through GetFont, which caches a base font per face key and derives the requested variant
 * from it.
 */
using FontRequest = Dalronia.Fonts.FontSpec;
using FontSourceKind = Dalronia.Fonts.FontTableTag;
using GenericFamilyKind = Dalronia.Fonts.FontCharset;
using FontFilter = Dalronia.Fonts.Cache.FontFilter;
#region using

using System.Collections.Generic;
using System;
using Dalronia.Publisher.Configuration;

#endregion

namespace Dalronia.Fonts.Callbacks
{

    public class FontResolver
    {
        readonly FaceOptions options;
        internal readonly FontSettings Config;
        readonly PageLayout layout;
        /// <summary>
        /// Base fonts keyed by face, filled lazily by GetFont; this class only adds entries and
        /// never removes them.
        /// </summary>
        readonly Dictionary<FontKey, Font> cache = new Dictionary<FontKey, Font>();
        /// <summary>
        /// Public and replaceable; a null filter makes Accepts skip filtering. The default keeps
        /// only italic fonts.
        /// </summary>
        public FontFilter Filter = DefaultFilter;

        public FontResolver(FontSettings config, FaceOptions faceOptions)
        {
            options = faceOptions;
            this.Config = config;
            // The layout from the settings is passed to every FontRunScore built during scoring.
            layout = config.Source;
        }

        /// <summary>
        /// Checks the filter first, then glyph coverage; when skipGlyphCheck is true, a font that
        /// passes the filter is accepted whatever codePoint is.
        /// </summary>
        bool Accepts(Font font, bool skipGlyphCheck, int codePoint)
        {
            // A null font is rejected before the filter runs, so no filter is given one.
            if (font == null)
            {
                return false;
            }
            if (this.Filter != null && !this.Filter(font))
            {
                return false;
            }
            if (skipGlyphCheck)
            {
                return true;
            }
            return font.HasGlyph(codePoint);
        }

        public ICollection<Font> CachedFonts
        {
            get
            {
                // This is a live view, so entries added by later GetFont calls appear in a
                // collection that was already returned.
                return cache.Values;
            }
        }

        /// <summary>
        /// The cache holds the underived base font under the candidate's face key. Embedded fonts
        /// are stored as they are, and other fonts are cloned first. Each call, whether it hits or
        /// misses the cache, returns Derive applied to that base with the request and Config.
        /// </summary>
        Font GetFont(FontRequest request, FontRunScore candidate)
        {
            Font font;
            if (!cache.TryGetValue(candidate.Run, out font))
            {
                if (candidate.Font.Kind2 == FontSourceKind.Embedded)
                {
                    font = candidate.Font;
                } else
                {
                    font = candidate.Font.Clone();
                }
                cache.Add(candidate.Run, font);
            }
            return font.Derive(request, Config);
        }

        private Font ChooseFromFamily(FontRequest request, int familyIndex, int codePoint, List<FontRunScore> fallbacks, ref double bestScore, out double score)
        {
            // Later families start lower: index 1 loses 50 points and index 2 loses 100, so an
            // equal match in an earlier family scores higher.
            int penalty = familyIndex * 50;
            FontFamily family = request.Families[familyIndex];
            int weight = request.Weight;
            FontStyle style = request.Style;
            double size = request.Size;
            bool singleFamily = request.Families.Count == 1;
            if (!family.IsGeneric)
            {
                FontFamilyChain chain = new FontFamilyChain(family.FamilyName);
                // ApplyTokens works on local copies of weight, style and size, so the request
                // object itself is left as it was.
                FontFamilyChain.ApplyTokens(chain, ref weight, ref style, ref size);
                // Each extra link in the family chain doubles the divisor, so match scores are
                // scaled to 0..1000: the best score of a two-link chain is 200, and 150 on it
                // becomes 750 (1000 * 150 / 200).
                double scale = 100 * (float)Math.Pow(2d, chain.Count - 1);
                int index = 0;
                List<FontRunScore> matches = options.GetScores(chain);
                FontRunScore best = null;
                List<FontRunScore> candidates = new List<FontRunScore>();
                Dictionary<FontKey, double> positions = new Dictionary<FontKey, double>();
                foreach (FontRunScore match in matches)
                {
                    // Keeps each matched face's raw position for the fallback pass below, where a
                    // face with no match reads 0.
                    positions[match.Run] = match.Position;
                    FontRunScore candidate = new FontRunScore(1000 * match.Score / scale - penalty, match.Run, layout, weight, style, size, family.FamilyName.ToLower() == match.Font.FontFamily.ToLower());
                    if (best == null || candidate.Score > best.Score)
                    {
                        best = candidate;
                        // The early-exit bar moves with the penalty: at index 1, a scaled score of
                        // 945 clears 940 and returns if Accepts agrees. An oblique request skips
                        // the glyph check here.
                        if (best.Score >= 990 - penalty)
                        {
                            if (Accepts(best.Font, request.IsOblique, codePoint))
                            {
                                score = candidate.Score;
                                return GetFont(request, best);
                            } else
                            {
                                best.ShiftLeft();
                            }
                        }
                    }
                    candidates.Add(candidate);
                }
                // With only one family there is no later family to consult. The candidates are
                // tried in FontRunScore's sort order, and the loop stops at the first one whose
                // score is not above zero.
                if (singleFamily)
                {
                    candidates.Sort();
                    foreach (FontRunScore ranked in candidates)
                    {
                        if (!(ranked.Score > 0))
                        {
                            break;
                        }
                        if (Accepts(ranked.Font, request.IsOblique, codePoint))
                        {
                            score = ranked.Score;
                            return GetFont(request, ranked);
                        }
                    }
                    candidates.Clear();
                }
                if (best != null)
                {
                    bestScore = Math.Max(bestScore, best.Score);
                }
                // Builds one fallback per face in options.Faces order. The index must line up with
                // the entries added by family 0, so every pass relies on Faces yielding the same
                // keys in the same order.
                foreach (FontKey key in options.Faces)
                {
                    double position;
                    if (positions.TryGetValue(key, out position))
                    {
                        // Only matched positions are scaled. An unmatched face keeps 0 before the
                        // penalty, so it ends at -50 for family index 1.
                        position = 1000 * position / scale;
                    }
                    position -= penalty;
                    FontRunScore fallback = new FontRunScore(position, key, layout, weight, style, size, true);
                    // In the single-family case, the -0.1 bar lets a zero-scored fallback through,
                    // but only with the glyph check enforced.
                    if (singleFamily && fallback.Score > -0.1 && Accepts(fallback.Font, false, codePoint))
                    {
                        score = fallback.Score;
                        return GetFont(request, fallback);
                    }
                    // Family 0 creates the list entries; later families only replace an entry when
                    // they score that face higher.
                    if (penalty == 0)
                    {
                        fallbacks.Add(fallback);
                    } else
                    {
                        FontRunScore previous = fallbacks[index];
                        if (fallback.Score > previous.Score)
                        {
                            fallbacks[index] = fallback;
                        }
                    }
                    index++;
                }
            } else
            {
                int index = 0;
                foreach (FontKey key in options.Faces)
                {
                    // A generic family scores each face by that face's affinity for the generic
                    // kind, times 10: an affinity of 99 gives 990 at index 0.
                    double genericScore = 10 * key.Generic[family.Generic] - penalty;
                    FontRunScore candidate;
                    // For a serif generic, italic and oblique faces are scored with their own
                    // style rather than the requested one.
                    if (family.Generic == GenericFamilyKind.Serif && (key.Style == FontStyle.Italic || key.Style == FontStyle.Oblique))
                    {
                        candidate = new FontRunScore(genericScore, key, layout, weight, key.Style, size, true);
                    } else
                    {
                        candidate = new FontRunScore(genericScore, key, layout, weight, style, size, true);
                    }
                    // Unlike the named branch, this bar is not lowered by the penalty. At index 1,
                    // an affinity of 99 yields 940 and goes only to the fallback list.
                    if (candidate.Score >= 990 && Accepts(candidate.Font, false, codePoint))
                    {
                        score = candidate.Score;
                        return GetFont(request, candidate);
                    }
                    if (penalty == 0)
                    {
                        fallbacks.Add(candidate);
                    } else
                    {
                        FontRunScore previous = fallbacks[index];
                        if (candidate.Score > previous.Score)
                        {
                            fallbacks[index] = candidate;
                        }
                    }
                    index++;
                }
            }
            // No early pick here; the caller moves on to the next family or to the fallbacks.
            score = 0;
            return null;
        }

        static bool DefaultFilter(Font font)
        {
            return font != null && font.IsItalic;
        }

        public static bool AcceptAll(Font font)
        {
            return true;
        }

        /// <summary>
        /// Expects a non-null font, which Accepts ensures before any filter runs.
        /// </summary>
        public static bool AcceptEmbeddedOrPreferred(Font font)
        {
            return font.Kind2 == FontSourceKind.Embedded || font.IsItalic;
        }

        public static bool AcceptEmbedded(Font font)
        {
            return font.Kind2 == FontSourceKind.Embedded;
        }

        /// <summary>
        /// Returns null with score 0 when no family picks early and no fallback passes Accepts.
        /// That includes a request with no families, where the fallback list stays empty.
        /// </summary>
        public Font ChooseFont(FontRequest request, int codePoint, out double score)
        {
            List<FontRunScore> fallbacks = new List<FontRunScore>();
            double bestScore = double.NegativeInfinity;
            for (int i = 0; i < request.Families.Count; i++)
            {
                Font font = ChooseFromFamily(request, i, codePoint, fallbacks, ref bestScore, out score);
                if (font != null)
                {
                    return font;
                }
            }
            // Fallbacks are tried in FontRunScore order and always with the glyph check, even for
            // oblique requests.
            fallbacks.Sort();
            for (int i = 0; i < fallbacks.Count; i++)
            {
                FontRunScore fallback = fallbacks[i];
                if (Accepts(fallback.Font, false, codePoint))
                {
                    score = fallback.Score;
                    return GetFont(request, fallback);
                }
            }
            score = 0;
            return null;
        }
    }
}
