/*
 * Parses single tokens of a guide formula into lengths and resolves them against the current shape
 * size. ParseLength turns a plain number into a NumberAttribute and anything else into a
 * PresetLengthAttribute, whose code comes from the preset-name table or is Named for an unknown
 * name. GetLength returns fixed values for angle and edge codes, and otherwise reads w, h or the
 * named key from a dictionary chosen by the evaluator and scale phase.
 */
using System;
using System.Collections.Generic;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Collections;

namespace Dalronia.Diagrams.Shapes.Attributes
{
	class PresetLengthAttribute : LengthAttribute
	{
		/// <summary>
		/// Maps preset tokens to the code constants below; tokens missing here are kept as Named
		/// lookups.
		/// </summary>
		private static readonly TagTable EmbeddedStringLengths = GetEmbeddedStringLengthsHash();

		public const int
			Named					= 0,
			ThreeQuarterAngle		= 3,
			ThreeEighthAngle		= 4,
			FiveEighthAngle			= 5,
			SevenEighthAngle		= 6,
			Bottom					= 7,
			HalfAngle				= 8,
			QuarterAngle			= 9,
			EighthAngle				= 10,
			Height					= 11,
			HeightCenter			= 12,
			HalfHeight				= 13,
			ThirdHeight				= 36,
			QuarterHeight			= 14,
			FifthHeight				= 15,
			SixthHeight				= 16,
			EighthHeight			= 17,
			Left					= 18,
			LongerSide				= 19,
			Right					= 20,
			ShorterSide				= 21,
			HalfShorterSide			= 22,
			QuarterShorterSide		= 23,
			SixthShorterSide		= 24,
			EighthShorterSide		= 25,
			SixteenthShorterSide	= 37,
			ThirtySecondShorterSide	= 38,
			Top						= 26,
			VerticalCenter			= 27,
			Width					= 28,
			HalfWidth				= 29,
			ThirdWidth				= 30,
			QuarterWidth			= 31,
			FifthWidth				= 32,
			SixthWidth				= 33,
			EighthWidth				= 34,
			TenthWidth				= 35,
			ThirtySecondWidth		= 39;
		
		/// <summary>
		/// Keeps the token text, used as the dictionary key for Named codes and written back by
		/// ToString.
		/// </summary>
		internal readonly string lookupKey;
		internal readonly int code;

		private static TagTable GetEmbeddedStringLengthsHash()
		{
			TagTable hash = new TagTable(43, false);

			hash.Add("3cd4", 3);
			hash.Add("3cd8", 4);
			hash.Add("5cd8", 5);
			hash.Add("7cd8", 6);
			hash.Add("b", 7);
			hash.Add("cd2", 8);
			hash.Add("cd4", 9);
			hash.Add("cd8", 10);
			hash.Add("h", 11);
			hash.Add("hc", 12);
			hash.Add("hd2", 13);
			hash.Add("hd3", PresetLengthAttribute.ThirdHeight);
			hash.Add("hd4", 14);
			hash.Add("hd5", 15);
			hash.Add("hd6", 16);
			hash.Add("hd8", 17);
			hash.Add("l", PresetLengthAttribute.Left);
			hash.Add("ls", PresetLengthAttribute.LongerSide);
			hash.Add("r", PresetLengthAttribute.Right);
			hash.Add("ss", PresetLengthAttribute.ShorterSide);
			hash.Add("ssd2", 22);
			hash.Add("ssd4", 23);
			hash.Add("ssd6", 24);
			hash.Add("ssd8", 25);
			hash.Add("ssd16", 37);
			hash.Add("ssd32", 38);
			hash.Add("t", 26);
			hash.Add("vc", 27);
			hash.Add("w", 28);
			hash.Add("wd2", 29);
			hash.Add("wd3", 30);
			hash.Add("wd4", 31);
			hash.Add("wd5", 32);
			hash.Add("wd6", 33);
			hash.Add("wd8", PresetLengthAttribute.EighthWidth);
			hash.Add("wd10", PresetLengthAttribute.TenthWidth);
			hash.Add("wd32", PresetLengthAttribute.ThirtySecondWidth);

			return hash;
		}


        /// <summary>
        /// Private, so instances come only from ParseLength.
        /// </summary>
        private PresetLengthAttribute(int code, string lookupKey)
		{
			this.code = code;
			this.lookupKey = lookupKey;
		}


        /// <summary>
        /// Consumes one token starting at index and returns null when neither a number nor a name
        /// is found.
        /// </summary>
        internal static LengthAttribute ParseLength(CompositeFormat sb, ref int index)
        {
            sb.SkipWhitespace(ref index);
            int start = index;
            double num;
            // A number counts only if it ends the text or is followed by a space; 12 becomes a
            // NumberAttribute, while 3cd4 fails here and is handled as a name.
            if (sb.GetFloat(ref index, out num) && (index == sb.Length ||
                sb[index] == ' '))
            {
                return new NumberAttribute(num);
            }
            // The token length is the printed length of the parsed number plus the name length
            // after it: for 3cd4 that is 1 for the 3 plus 3 for cd4, giving 4.
            int len = (double.IsNaN(num) ?
                0 : num.ToString().Length) + sb.GetFunctionNameLength(index);
            if (len > 0)
            {
                string embed = sb.ToString(start, len);
                index = start + len;

                // A known token takes the table entry's UniqueIndex as its code; an unknown one,
                // such as a guide name, becomes Named.
                Tag e = EmbeddedStringLengths.GetEntry(embed, 0, embed.Length);
                if (e != null)
                {
                    return new PresetLengthAttribute(e.UniqueIndex, embed);
                }
                else
                {
                    return new PresetLengthAttribute(PresetLengthAttribute.Named, embed);
                }
            }
            else
                return null;
        }

        public override double GetLength(AttributeKind dimen, IAttributeEvaluator obj, object arg)
        {
            // Only kind 0 has a value; any other kind gives NaN.
            if (dimen != 0)
                return double.NaN;

            Dictionary<string, double> hash;
            ShapeRenderer rv;
            switch (code)
            {
                // Angle codes and the Left and Top edges are constants that need no dictionary;
                // for example, HalfAngle is 10800000, twice QuarterAngle.
                case (ThreeQuarterAngle):
                    return 16200000;
                case (ThreeEighthAngle):
                    return 8100000;
                case (FiveEighthAngle):
                    return 13500000;
                case (SevenEighthAngle):
                    return 18900000;
                case (HalfAngle):
                    return 10800000;
                case (QuarterAngle):
                    return 5400000;
                case (EighthAngle):
                    return 2700000;
                case (Left):
                case (Top):
                    return 0;

            }

            hash = null;
            // A ShapeRenderer supplies guideValues in the Outer phase and derivedValues in the
            // Inner phase, and any other phase throws ArgumentException; other evaluators must
            // pass the dictionary itself as arg.
            if (obj is ShapeRenderer)
            {
                rv = obj as ShapeRenderer;
                switch ((ShapeRenderer.ScalePhase)arg)
                {
                    case ShapeRenderer.ScalePhase.Outer:
                        hash = rv.Layout.guideValues;
                        break;
                    case ShapeRenderer.ScalePhase.Inner:
                        hash = rv.Layout.derivedValues;
                        break;
                    default:
                        throw new ArgumentException("arg");
                }
            }
            else
                hash = arg as Dictionary<string, double>;
            switch (code)
            {
                case (Named):
                    // The dictionary indexer throws KeyNotFoundException when the name, w or h is
                    // absent.
                    return hash[lookupKey];
                case (Bottom):
                case (Height):
                    return hash["h"];
                case (Right):
                case (Width):
                    return hash["w"];
                // HeightCenter and HalfWidth both return half of w.
                case (HeightCenter):
                case (HalfWidth):
                    return hash["w"] / 2;
                case (HalfHeight):
                case (VerticalCenter):
                    return hash["h"] / 2;
                case (ThirdHeight):
                    return hash["h"] / 3;
                case (QuarterHeight):
                    return hash["h"] / 4;
                case (FifthHeight):
                    return hash["h"] / 5;
                case (SixthHeight):
                    return hash["h"] / 6;
                case (EighthHeight):
                    return hash["h"] / 8;
                case (ThirdWidth):
                    return hash["w"] / 3;
                case (QuarterWidth):
                    return hash["w"] / 4;
                case (FifthWidth):
                    return hash["w"] / 5;
                case (SixthWidth):
                    return hash["w"] / 6;
                case (EighthWidth):
                    return hash["w"] / 8;
                case (TenthWidth):
                    return hash["w"] / 10;
                case (ThirtySecondWidth):
                    return hash["w"] / 32;
                case (LongerSide):
                    // With w = 200 and h = 100, LongerSide is 200, ShorterSide 100,
                    // HalfShorterSide 50 and QuarterShorterSide 25.
                    return Math.Max(hash["w"], hash["h"]);
                case (ShorterSide):
                    return Math.Min(hash["w"], hash["h"]);
                case (HalfShorterSide):
                    return Math.Min(hash["w"], hash["h"]) / 2;
                case (QuarterShorterSide):
                    return Math.Min(hash["w"], hash["h"]) / 4;
                case (SixthShorterSide):
                    return Math.Min(hash["w"], hash["h"]) / 6;
                case (EighthShorterSide):
                    return Math.Min(hash["w"], hash["h"]) / 8;
                case (SixteenthShorterSide):
                    return Math.Min(hash["w"], hash["h"]) / 16;
                case (ThirtySecondShorterSide):
                    return Math.Min(hash["w"], hash["h"]) / 32;
                // Any other code gives NaN.
                default:
                    return Double.NaN;

            }
        }

        public override double GetLengthWithUnit(out AttributeKind dimen, IAttributeEvaluator obj, object arg)
        {
            // Reports kind None and evaluates with that kind.
            dimen = AttributeKind.None;

            return this.GetLength(dimen, obj, arg);
        }

        /// <summary>
        /// Named values and preset codes both write their key text.
        /// </summary>
        public override void ToString(TextBuilder sb)
        {
            // Every code writes lookupKey, so a parsed token is written back as its original text.
            switch (code)
            {
                case (Named):
                default:
                    sb.Append(lookupKey);
                    break;
            }
        }
    }
}
