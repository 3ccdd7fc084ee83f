/*
 * Parses a side attribute string into one of four integer constants (Left, Right, LeftOverlap,
 * RightOverlap) and records whether the input was recognised. A null or empty value goes to
 * InitDefaults. Any other string that matches none of the four keywords is flagged unknown, falls
 * back to Right and is logged as a warning at the parser's location.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.MathML
{
    internal class AccentAttribute : XmlEnumAttribute
    {
        public const int Left = 0;
        public const int Right = 1;
        public const int LeftOverlap = 2;
        public const int RightOverlap = 3;

        internal bool UnknownValue;

        public AccentAttribute(MathMlParser context) : base(context)
        {
        }

        public AccentAttribute(MathMlParser context, string value) : base(context, value)
        {
        }

        public AccentAttribute(MathMlParser context, string value, string name) : base(context, value, name)
        {
        }

        protected override void Parse(string value)
        {
            if (value == null || value.Length == 0)
            {
                InitDefaults();
                return;
            }

            // After trimming, matching is exact and case-sensitive: " left " gives Left, but
            // "Left" falls through to the unknown path.
            value = value.Trim();

            UnknownValue = false;

            switch (value)
            {
                case "left":
                    enumValue = Left;
                    return;
                case "right":
                    enumValue = Right;
                    return;
                case "leftoverlap":
                    enumValue = LeftOverlap;
                    return;
                case "rightoverlap":
                    enumValue = RightOverlap;
                    return;
            }

            UnknownValue = true;
            enumValue = Right;

            context.Log.Warnings.Add(new Dalronia.Core.Warning("Unknown side value",
                "Dalronia.Xml", XmlErrorLocation.Create(context, value)));
        }

        public bool IsUnknown
        {
            get { return UnknownValue; }
        }

        /// <summary>
        /// Empty input ends up in the same state as an unrecognised word (Right, flagged unknown),
        /// but no warning is logged.
        /// </summary>
        protected override void InitDefaults()
        {
            UnknownValue = true;
            enumValue = Right;
        }
    }
}
