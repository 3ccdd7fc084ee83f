/*
 * Scores one font face against a requested weight, style and stretch so that faces can be ranked.
 * The constructors start from a base score and take 25 off when the family does not match. They
 * then add a penalty built from the FontScoreWeights values. Rank combines the base score, the
 * penalty and the face's Quality. CompareTo orders candidates from highest to lowest Rank, so
 * List.Sort puts the best candidate first.
 */
using System;

using Dalronia.Publisher.Configuration;

namespace Dalronia.Fonts.Cache
{
	internal class FontCandidate : IComparable<FontCandidate>
    {
        private double baseScore;
        private double penalty;

        private FontFace record;

        /// <summary>
        /// When this constructor is used alone, penalty stays at zero, so Rank is the base score,
        /// less 25 on a family mismatch, plus the face's Quality.
        /// </summary>
        public FontCandidate(double baseScore, FontFace record, bool familyMatches)
        {
            this.baseScore = baseScore;
            if (!familyMatches)
            {
                this.baseScore -= 25;
            }
            this.record = record;
        }

        public FontCandidate(double baseScore, FontFace record,
            FontScoreWeights weights, int weight, FontStyle style, double stretch,
            bool familyMatches)
            : this(baseScore, record, familyMatches)
        {
            // A face lighter than requested is charged WeightDownPenalty and a heavier one
            // WeightUpPenalty, each scaled by the distance over 800. With the defaults, asking for
            // 700 and getting 400 costs 300 * 120 / 800 = 45, while asking for 400 and getting 700
            // costs 300 * 1400 / 800 = 525.
            if (record.Weight != weight)
            {
                if (record.Weight < weight)
                {
                    penalty += (weight - record.Weight) * weights.WeightDownPenalty / 800;
                }
                else
                {
                    penalty += (record.Weight - weight) * weights.WeightUpPenalty / 800;
                }
            }

            double f;
            // A normal face asked for any slant takes ItalicStylePenalty. Slanted faces asked for
            // a different style group take all or half of BoldStylePenalty. Italic and oblique
            // count as one group, so a match within a group adds nothing.
            switch (record.Style)
            {
                case FontStyle.Normal:
                    switch (style)
                    {
                        case FontStyle.Italic:
                        case FontStyle.Oblique:
                        case FontStyle.Backslant:
                            penalty += weights.ItalicStylePenalty;
                            break;
                    }
                    break;
                case FontStyle.Italic:
                case FontStyle.Oblique:
                    switch (style)
                    {
                        case FontStyle.Normal:
                            penalty += weights.BoldStylePenalty * 0.5f;
                            break;
                        case FontStyle.Backslant:
                            penalty += weights.BoldStylePenalty;
                            break;
                    }
                    break;
                case FontStyle.Backslant:
                    switch (style)
                    {
                        case FontStyle.Italic:
                        case FontStyle.Oblique:
                            penalty += weights.BoldStylePenalty;
                            break;
                        case FontStyle.Normal:
                            penalty += weights.BoldStylePenalty * 0.5f;
                            break;
                    }
                    break;
            }

            // f is 0 when the stretches are equal and grows toward 1 as they differ, in either
            // direction. A face at 100 with a request of 125 gives 1 - 0.8 = 0.2, which costs 0.2
            // * 40 = 8 with the default NormalStretchPenalty.
            f = 1d - Math.Min(record.Stretch / stretch,
                stretch / record.Stretch);
            if (record.Stretch == 100)
            {
                penalty += f * weights.NormalStretchPenalty;
            }
            else
            {
                penalty += f * weights.NonNormalStretchPenalty;
            }
        }

        public double BaseScore
        {
            get
            {
                return baseScore;
            }
        }
        
        public FontFace Record
        {
            get
            {
                return record;
            }
        }

        public Font Font
        {
            get
            {
                return record.Font;
            }
        }

        public double Rank
        {
            get
            {
                return baseScore - penalty + record.Quality;
            }
        }

        public void PenalizeScore()
        {
            baseScore -= 10;
        }

        public int CompareTo(FontCandidate other)
        {
            return other.Rank.CompareTo(Rank);
        }
    }
}
