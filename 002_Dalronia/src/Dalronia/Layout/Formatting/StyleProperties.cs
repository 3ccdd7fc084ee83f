/*
 * Stores typed values on a ContentElement's Properties bag, one integer key per value, and reads
 * them back with a cast. Each getter expects the value written by its own setter, and on a null
 * element or a missing key it returns a default: null for objects and the nullable flag,
 * String.Empty for text, zero for sizes, false for the flag and true for enabled. SetStyle,
 * SetLayout, SetSpacing, SetText, SetSize, SetVisible and SetEnabled do not check the element for
 * null.
 */
using System;
using Dalronia.Numbering;
using Dalronia.Formatting.Contents;
using Dalronia.Xml.Css;
using Dalronia.Xml.Attributes;

namespace Dalronia.Layout.Formatting
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using Border2 = Dalronia.Xml.Styles.Style;
    using LayoutContext = Dalronia.Formatting.Layout.Direction;
    internal static class StyleProperties
    {
        /// <summary>
        /// Keys 1 to 10 share one bag, so each must stay distinct; a reused number would make one
        /// getter read another setter's value and fail its cast.
        /// </summary>
        private const int Style = 1;
        private const int LayoutKey = 2;
        private const int SpacingKey = 3;
        private const int FlagKey = 4;
        private const int AttributeKey = 5;
        private const int TextKey = 6;
        private const int WidthKey = 7;
        private const int HeightKey = 8;
        private const int RightToLeft = 9;
        private const int EnabledKey = 10;

        public static Style GetStyle(ContentElement element)
        {
            if (element == null)
            {
                return null;
            }
            if (element.Properties.ContainsKey(Style))
            {
                return (Style)element.Properties.Get(Style);
            }
            return null;
        }
        public static void SetStyle(ContentElement element, Style style)
        {
            element.Properties.Set(Style, style);
        }
        public static Border2 GetLayout(ContentElement element)
        {
            if (element == null)
            {
                return null;
            }
            if (element.Properties.ContainsKey(LayoutKey))
            {
                return (Border2)element.Properties.Get(LayoutKey);
            }
            return null;
        }

        public static void SetLayout(ContentElement element, Border2 layout)
        {
            element.Properties.Set(LayoutKey, layout);
        }

        /// <summary>
        /// Merges the spacing stored by SetSpacing into target one side at a time; a null element
        /// or no stored spacing leaves target unchanged.
        /// </summary>
        public static void ApplySpacing(ContentElement element, IMutableSideValues<Interval> target, LayoutContext context)
        {
            if (element == null)
            {
                return;
            }
            if (element.Properties.ContainsKey(SpacingKey))
            {
                IMutableSideValues<Interval> spacing = (IMutableSideValues<Interval>)element.Properties.Get(SpacingKey);
                ApplyInterval(target[Side.Left], spacing[Side.Left]);
                ApplyInterval(target[Side.Right], spacing[Side.Right]);
                ApplyInterval(target[Side.Bottom], spacing[Side.Bottom]);
                ApplyInterval(target[Side.Top], spacing[Side.Top]);
            }
        }

        /// <summary>
        /// NaN in source means "not set", so only non-NaN Value and min are written into target;
        /// for example a source with Value NaN and min 2 keeps target's Value and sets its min to
        /// 2.
        /// </summary>
        private static void ApplyInterval(Interval target, Interval source)
        {
            if (!Double.IsNaN(source.Value))
            {
                target.Value = source.Value;
            }
            if (!Double.IsNaN(source.min))
            {
                target.min = source.min;
            }
        }

        public static void SetSpacing(ContentElement element, IMutableSideValues<Interval> spacing)
        {
            element.Properties.Set(SpacingKey, spacing);
        }

        /// <summary>
        /// A missing key reads as false, so false cannot be told apart from never set.
        /// </summary>
        public static bool GetFlag(ContentElement element)
        {
            return element != null && element.Properties.ContainsKey(FlagKey) && (bool)element.Properties.Get(FlagKey);
        }

        /// <summary>
        /// Does nothing for a null element, unlike SetStyle or SetText.
        /// </summary>
        public static void SetFlag(ContentElement element, bool flag)
        {
            if (element != null)
            {
                element.Properties.Set(FlagKey, flag);
            }
        }

        public static AttributeValue GetAttribute(ContentElement element)
        {
            if (element != null && element.Properties.ContainsKey(AttributeKey))
            {
                return (AttributeValue)element.Properties.Get(AttributeKey);
            }
            return null;
        }

        public static void SetAttribute(ContentElement element, AttributeValue value)
        {
            if (element != null)
            {
                element.Properties.Set(AttributeKey, value);
            }
        }

        public static void SetText(ContentElement element, string text)
        {
            element.Properties.Set(TextKey, text);
        }

        public static string GetText(ContentElement element)
        {
            if (element != null && element.Properties.ContainsKey(TextKey))
            {
                return (string)element.Properties[TextKey];
            }
            return String.Empty;
        }

        /// <summary>
        /// Width and height go under separate keys, so GetWidth and GetHeight read them
        /// independently.
        /// </summary>
        public static void SetSize(ContentElement element, double width, double height)
        {
            element.Properties.Set(WidthKey, width);
            element.Properties.Set(HeightKey, height);
        }

        /// <summary>
        /// Returns zero when nothing was stored, the same as an explicit width of zero.
        /// </summary>
        public static double GetWidth(ContentElement element)
        {
            if (element != null && element.Properties.ContainsKey(WidthKey))
            {
                return (double)element.Properties[WidthKey];
            }
            return 0d;
        }

        public static double GetHeight(ContentElement element)
        {
            if (element != null && element.Properties.ContainsKey(HeightKey))
            {
                return (double)element.Properties[HeightKey];
            }
            return 0d;
        }

        /// <summary>
        /// Stored under the key named RightToLeft; GetVisible reads the same key, so the two must
        /// change together.
        /// </summary>
        public static void SetVisible(ContentElement element, Nullable<bool> visible)
        {
            element.Properties.Set(RightToLeft, visible);
        }

        public static Nullable<bool> GetVisible(ContentElement element)
        {
            if (element != null && element.Properties.ContainsKey(RightToLeft))
            {
                return (Nullable<bool>)element.Properties.Get(RightToLeft);
            }
            return default(Nullable<bool>);
        }

        public static void SetEnabled(ContentElement element, bool enabled)
        {
            element.Properties.Set(EnabledKey, enabled);
        }

        /// <summary>
        /// Defaults to true: a null element or a missing key counts as enabled, and only a stored
        /// false disables.
        /// </summary>
        public static bool IsEnabled(ContentElement element)
        {
            return element == null || !element.Properties.ContainsKey(EnabledKey) || (bool)element.Properties.Get(EnabledKey);
        }
    }
}
