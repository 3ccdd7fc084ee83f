/*
 * Parses a combined alignment string into one of five position constants plus an integer offset.
 * The first keyword found as a substring, checked in the order top, bottom, center, baseline,
 * axis, sets the constant and is removed. The text left over is parsed as a number. If that parse
 * fails, a warning is logged and the value becomes Axis with offset 0. Null or empty input goes to
 * InitDefaults, which gives Axis and sets the unknown flag.
 */
using System;

using Dalronia.Xml;

namespace Dalronia.MathML
{
    internal class VariantAttribute : XmlEnumAttribute
    {
        public const int Top = 0;
        public const int Bottom = 1;
        public const int Center = 2;
        public const int Baseline = 3;
        public const int Axis = 4;

        internal int OffsetValue;
        internal bool UnknownValue;

        public VariantAttribute(MathMlParser context) : base(context)
        {
        }

        public VariantAttribute(MathMlParser context, string value) : base(context, value)
        {
        }

        public VariantAttribute(MathMlParser context, string value, string name) : base(context, value, name)
        {
        }

        protected override void Parse(string value)
        {
            if (value == null || value.Length == 0)
            {
                InitDefaults();
                return;
            }

            UnknownValue = false;

            value = value.Trim();

            // Keywords match anywhere in the string and only one is consumed. For example, "top 2"
            // gives Top and leaves " 2", which becomes Offset 2. A string with no keyword leaves
            // enumValue as it was and is parsed entirely as a number.
            if (value.IndexOf("top") != -1)
            {
                enumValue = Top;
                value = value.Replace("top", "");
            }
            else if (value.IndexOf("bottom") != -1)
            {
                enumValue = Bottom;
                value = value.Replace("bottom", "");
            }
            else if (value.IndexOf("center") != -1)
            {
                enumValue = Center;
                value = value.Replace("center", "");
            }
            else if (value.IndexOf("baseline") != -1)
            {
                enumValue = Baseline;
                value = value.Replace("baseline", "");
            }
            else if (value.IndexOf("axis") != -1)
            {
                enumValue = Axis;
                value = value.Replace("axis", "");
            }

            value = value.Trim();

            if (value.Length > 0)
            {
                try
                {
                    // float.Parse follows the current culture, and Math.Round rounds halves to
                    // even: "2.5" gives 2 and "-1.6" gives -2.
                    OffsetValue = (int)Math.Round(float.Parse(value));
                }
                catch (Exception)
                {
                    // Any exception from parsing lands here, including text with a second keyword
                    // such as "top bottom", which leaves "bottom" to parse.
                    context.Log.Warnings.Add(new Dalronia.Core.Warning("Unknown tablealign value",
                        "Dalronia.Xml", XmlErrorLocation.Create(context, value)));
                    enumValue = Axis;
                    OffsetValue = 0;
                }
            }
        }

        public int Offset
        {
            get { return OffsetValue; }
        }

        public bool IsUnknown
        {
            get { return UnknownValue; }
        }

        /// <summary>
        /// OffsetValue is not reset here, so it keeps whatever an earlier parse set.
        /// </summary>
        protected override void InitDefaults()
        {
            UnknownValue = true;
            enumValue = Axis;
        }
    }
}
